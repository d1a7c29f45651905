using System;

/// <summary>
/// 全局事件：防沉迷回调、广告奖励、广告关闭、横幅点击
/// </summary>
public static class EventSystem
{
    public static event Action AntiAddictionKit;
    public static event Action ScoreChange;
    public static event Action PlayingAni;
    public static event Action BannerClicked;

    //防沉迷进入游戏
    public static void AntiAddictionKitFunc()
    {
        AntiAddictionKit?.Invoke();
    }

    //激励广告奖励到账
    public static void ScoreChangeFunc()
    {
        ScoreChange?.Invoke();
    }

    //激励广告关闭
    public static void PlayingAniFunc()
    {
        PlayingAni?.Invoke();
    }

    //横幅广告被点击
    public static void BannerClickedFunc()
    {
        BannerClicked?.Invoke();
    }
}
