// Stand-in for the Pangle (ByteDance.Union) ad SDK: ads load at once, a shown reward ad is watched to the end, banners are shown, clicked and destroyed by the host.
using System.Collections.Generic;
using UnityEngine;

namespace ByteDance.Union
{
    public interface IRewardVideoAdListener
    {
        void OnError(int code, string message);
        void OnRewardVideoAdLoad(RewardVideoAd ad);
    }

    public interface IRewardAdInteractionListener
    {
        void OnAdShow();
        void OnAdClose();
        void OnRewardVerify(bool rewardVerify, int rewardAmount, string rewardName);
    }

    public interface IExpressAdListener
    {
        void OnError(int code, string message);
        void OnExpressAdLoad(List<ExpressAd> ads);
    }

    public interface IExpressAdInteractionListener
    {
        void OnAdClicked(ExpressAd ad);
    }

    public static class SDK
    {
        public static AdNative CreateAdNative() { return new AdNative(); }
    }

    public class AdNative
    {
        public void LoadRewardVideoAd(string codeId, IRewardVideoAdListener listener)
        {
            listener.OnRewardVideoAdLoad(new RewardVideoAd());
        }

        public void LoadExpressBannerAd(string codeId, IExpressAdListener listener)
        {
            listener.OnExpressAdLoad(new List<ExpressAd> { NativeAdManager.Instance().Create() });
        }
    }

    public class RewardVideoAd
    {
        IRewardAdInteractionListener listener;
        public void SetRewardAdInteractionListener(IRewardAdInteractionListener l) { listener = l; }

        public void ShowRewardVideoAd()
        {
            Debug.Log("[ad] reward video shown");
            listener?.OnAdShow();
            listener?.OnRewardVerify(true, 1, "reward");
            listener?.OnAdClose();
        }
    }

    public class ExpressAd
    {
        public int handle;
        internal IExpressAdInteractionListener listener;
        public void SetExpressInteractionListener(IExpressAdInteractionListener l) { listener = l; }
    }

    public class NativeAdManager
    {
        static NativeAdManager instance = new NativeAdManager();
        readonly Dictionary<int, ExpressAd> ads = new Dictionary<int, ExpressAd>();
        int next;
        // Handles of the banners on screen.
        public readonly List<int> Showing = new List<int>();

        public static NativeAdManager Instance() { return instance; }

        internal ExpressAd Create()
        {
            ExpressAd ad = new ExpressAd { handle = ++next };
            ads[ad.handle] = ad;
            return ad;
        }

        public void ShowExpressBannerAd(int handle)
        {
            if (ads.ContainsKey(handle) && !Showing.Contains(handle)) Showing.Add(handle);
            Debug.Log("[ad] banner " + handle + " shown");
        }

        public void DestoryExpressAd(int handle)
        {
            Showing.Remove(handle);
            ads.Remove(handle);
            Debug.Log("[ad] banner " + handle + " destroyed");
        }

        // Host side: the player taps a banner on screen.
        public void Click(int handle)
        {
            if (Showing.Contains(handle)) ads[handle].listener?.OnAdClicked(ads[handle]);
        }

        public static void Reset() { instance = new NativeAdManager(); }
    }
}
