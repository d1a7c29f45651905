using System.Collections.Generic;
using ByteDance.Union;
using UnityEngine;

/// <summary>
/// 穿山甲广告：激励视频与横幅
/// </summary>
public class ADMgr : MonoBehaviour, IRewardVideoAdListener, IRewardAdInteractionListener, IExpressAdListener, IExpressAdInteractionListener
{
    private static ADMgr Inst;
    public static ADMgr Instance
    {
        get
        {
            return Inst;
        }
    }

    public string rewardCodeId;
    public string bannerCodeId;
    [HideInInspector] public bool isLoad = false;
    [HideInInspector] public ExpressAd mExpressBannerAd;
    private AdNative adNative;
    private RewardVideoAd mRewardAd;

    private void Awake()
    {
        Inst = this;
    }

    //初始化广告
    public void InitAdMgr()
    {
        adNative = SDK.CreateAdNative();
    }

    //加载激励视频
    public void LoadExpressRewardAd()
    {
        adNative.LoadRewardVideoAd(rewardCodeId, this);
    }

    //播放激励视频，播放后加载下一个
    public void ShowExpressRewardAd()
    {
        if (mRewardAd == null)
        {
            return;
        }
        RewardVideoAd ad = mRewardAd;
        mRewardAd = null;
        isLoad = false;
        ad.SetRewardAdInteractionListener(this);
        ad.ShowRewardVideoAd();
        LoadExpressRewardAd();
    }

    //加载横幅
    public void LoadExpressBannerAd()
    {
        adNative.LoadExpressBannerAd(bannerCodeId, this);
    }

    public void ShowExpressBannerAd()
    {
        NativeAdManager.Instance().ShowExpressBannerAd(mExpressBannerAd.handle);
    }

    public void OnError(int code, string message)
    {
        Debug.Log("广告错误：" + code + " " + message);
    }

    public void OnRewardVideoAdLoad(RewardVideoAd ad)
    {
        mRewardAd = ad;
        isLoad = true;
    }

    public void OnAdShow()
    {
        Debug.Log("激励视频展示");
    }

    public void OnRewardVerify(bool rewardVerify, int rewardAmount, string rewardName)
    {
        if (rewardVerify)
        {
            EventSystem.ScoreChangeFunc();
        }
    }

    public void OnAdClose()
    {
        EventSystem.PlayingAniFunc();
    }

    public void OnExpressAdLoad(List<ExpressAd> ads)
    {
        mExpressBannerAd = ads[0];
        mExpressBannerAd.SetExpressInteractionListener(this);
    }

    public void OnAdClicked(ExpressAd ad)
    {
        EventSystem.BannerClickedFunc();
    }
}
