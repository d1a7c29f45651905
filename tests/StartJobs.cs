/*
 * xUnit tests of the path from splash to life: consent and loading, start-page links,
 * anti-addiction callbacks, talent picking, failed server replies, escape-to-quit with visit
 * posts, the debug window, and the gyroscope cloud. Each test builds its own Play in a using
 * block, drives it with Play's helpers, and checks the state, the active pages, lines in Play.Log
 * and the requests in Server.Log. Static data such as MsgInfo and TalentHttpData is shared across
 * games and is reset by Play's constructor, and the assembly attribute in Play.cs runs the tests
 * one at a time.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tools;
using Kit = AntiAddiction.OpenSource.AntiAddiction;

public class StartJobs
{
    /// <summary>
    /// Group is the exact log line expected each time the group link is opened.
    /// </summary>
    const string Consent = Play.Advice + "/info_2/tips/", Tips = Play.UI + "/TalentTips", Hint = Play.UI + "/QuitText",
        Window = Play.UI + "/DebugWindow", Group = "[open url] https://qun.example/join/100001", Next = Play.TalentPage + "/NextBtn";

    static string Row(int n) => Play.Row(Play.Talents, "TalentPre(Clone)", n) + "/Button";
    /// <summary>
    /// Ids of the chosen talents in selection order; the tests show that row i carries id i + 1.
    /// </summary>
    static int[] Picked() => MsgInfo._talentData.Select(t => t._id).ToArray();
    static int Children(Play p, string path) => p.Find(path).transform.childCount;

    static void OnlyPage(Play p, GameStates state)
    {
        Assert.Equal(state, p.State);
        // Relies on GamePage index i matching the GameStates value, and checks that among the
        // first six pages only that one is active.
        Assert.Equal(new[] { (int)state }, Enumerable.Range(0, 6).Where(i => p.Game.GamePage[i].activeSelf));
    }

    [Fact]
    public void SplashWithPermissionsLoadsTheCatalogue()
    {
        using (Play p = new Play())
        {
            // With permissions granted, the splash shows info_1 on the Advice page.
            p.Frames(1.5f);
            OnlyPage(p, GameStates.Advice);
            Assert.True(p.Active(Play.Advice + "/info_1"));
            Assert.True(p.Until(() => p.State == GameStates.Loading, 1));
            p.Frames(1);
            OnlyPage(p, GameStates.Loading);
            // One second into loading, the slider is near the middle.
            Assert.InRange(p.Find("Canvas/LoadingPage/Loding/Slider").GetComponent<Slider>().value, 0.4f, 0.6f);
            // Exactly one catalogue request is made, and its log entry reports 8 talents.
            Assert.Contains("-> 8 talents", Assert.Single(p.Requests("/app/talent")));
            Assert.Equal("天生神力", TalentHttpData.data[0].name);
            Assert.Equal(8, TalentHttpData.data.Count);
            Assert.True(p.Until(() => p.State == GameStates.Start, 2.5f));
            p.Frame();
            OnlyPage(p, GameStates.Start);
            Assert.False(p.Active(Play.Advice + "/info_2"));
            Assert.True(ADMgr.Instance.isLoad);
        }
    }

    [Fact]
    public void ConsentPanelLinksExitAndAccept()
    {
        // With permissions not granted, the consent panel info_2 shows instead of info_1.
        using (Play p = new Play(false))
        {
            p.Frames(2.2f);
            Assert.True(p.Active(Play.Advice + "/info_2") && !p.Active(Play.Advice + "/info_1"));
            Assert.Equal(GameStates.Advice, p.State);
            p.Click(Consent + "btn_1");
            p.Click(Consent + "btn_2");
            Assert.Equal(1, p.Logged("[web view] https://docs.example/ysjyhxy222.html"));
            Assert.Equal(1, p.Logged("[web view] https://docs.example/ysjyszc222.html"));
            // The two link clicks leave three children under WebViewClass; after accepting, only
            // one remains.
            Assert.Equal(3, Children(p, Play.Advice + "/WebViewClass"));
            // Exit requests a quit, but the panel still accepts the submit that follows.
            p.Click(Consent + "ctr/exit");
            Assert.True(Host.QuitRequested);
            p.Click(Consent + "ctr/sumbit");
            Assert.Equal(GameStates.Loading, p.State);
            Assert.Equal(1, Children(p, Play.Advice + "/WebViewClass"));
            p.ToStartPage();
            Assert.True(ADMgr.Instance.isLoad);
        }
    }

    [Fact]
    public void StartPageLinksPagesAndFlower()
    {
        using (Play p = new Play())
        {
            p.ToStartPage();
            Transform left = p.Find(Play.Start + "/Start/left").transform, right = p.Find(Play.Start + "/Start/right").transform;
            Assert.True(left.localPosition.x < 0 && right.localPosition.x > 0);
            Assert.True(left.localScale.x > 1 && right.localScale.x > 1);
            // Each of the two text buttons opens its own page once.
            p.Click(Play.Start + "/TextBox/Ctrl/AgrBtn");
            p.Click(Play.Start + "/TextBox/Ctrl/PriBtn");
            Assert.Equal(1, p.Logged("[web view] https://portal.example/privacy/index?id=21"));
            Assert.Equal(1, p.Logged("[web view] https://portal.example/privacy/index?id=20"));
            p.Click(Play.Start + "/Cinstell");
            Assert.Equal(1, p.Logged(Group));
            // Opening the group link also makes one request carrying the device id.
            Assert.Contains("device=" + Player.Scene.DeviceId + " -> url", Assert.Single(p.Requests("/app/qqurl")));
            p.Click(Play.Start + "/Strengthen");
            Assert.True(p.Active(Play.Exper));
            // The first press logs the real-name login and stays on Start; the second press
            // reaches Talent.
            p.Click(Play.Start + "/Button");
            Assert.Equal(1, p.Logged("[real-name] login " + Player.Scene.DeviceId));
            Assert.Equal(GameStates.Start, p.State);
            p.Click(Play.Start + "/Button");
            p.Frame();
            OnlyPage(p, GameStates.Talent);
            Assert.Equal(1, Children(p, Play.Start + "/webClass"));
            Assert.False(Host.QuitRequested);
        }
    }

    [Fact]
    public void SecondVisitToStartPageOpensTheGroupOncePerClick()
    {
        using (Play p = new Play())
        {
            p.ToPropertyPage();
            p.EnterLife();
            p.LiveToEnd();
            // Btn_2 of the end view leads back towards Start, and one click there still logs the
            // group link only once.
            p.Click(Play.Life + "/Content/EndView/Btn_2");
            p.ToStartPage();
            p.Click(Play.Start + "/Cinstell");
            Assert.Equal(1, p.Logged(Group));
            p.Click(Play.Start + "/Button");
            Assert.Equal(GameStates.Talent, p.State);
        }
    }

    [Fact]
    public void RealNameStatusPerCallbackCode()
    {
        using (Play p = new Play())
        {
            p.Frame();
            Assert.True(Kit.Config.useSdkRealName && !Kit.Config.useSdkPaymentLimit && !Kit.Config.useSdkOnlineTimeLimit && !Kit.Config.showSwitchAccountButton);
            int raised = 0;
            // Play cleared EventSystem's static fields, so this handler is the only subscriber to
            // the event.
            EventSystem.AntiAddictionKit += () => raised++;
            AAkitMgr kit = AAkitMgr.Instance;
            // Each code maps to one status string; the unlisted code 7 gives a generic status that
            // ends with the code.
            foreach (var (code, status) in new[] { (1000, "点击切换账号"), (1010, "实名成功"), (1015, "实名失败"), (1020, "付费不受限制"),
                (1025, "付费受限：m"), (1030, "游戏时长已达限制"), (1060, "打开实名窗口"), (1080, "聊天无限制"), (1500, "用户类型变更"),
                (2000, "SDK窗口弹出"), (2500, "SDK窗口消失"), (7, "onAntiAddictionHandler7") })
            {
                kit.onAntiAddictionResult(code, "m");
                Assert.Equal(status, kit.callbackStatus);
                // Each status is logged exactly once, right when its code arrives.
                Assert.Equal(1, p.Logged(status));
            }
            // None of the callback codes raise the event; only the login below does.
            Assert.Equal(0, raised);
            Kit.login("someone", 0);
            Assert.Equal("进入游戏成功", kit.callbackStatus);
            Assert.Equal(1, raised);
        }
    }

    [Fact]
    public void NonAdultQuitsUnlessRealNameIsSkipped()
    {
        using (Play p = new Play())
        {
            p.ToStartPage();
            // With user type 1 set for this device, Start requests a quit and stays put until
            // skipRealName is set.
            Kit.SetUserType(Player.Scene.DeviceId, 1);
            p.Click(Play.Start + "/Button");
            Assert.True(Host.QuitRequested);
            Assert.Equal(GameStates.Start, p.State);
            p.Game.skipRealName = true;
            p.Click(Play.Start + "/Button");
            Assert.Equal(GameStates.Talent, p.State);
        }
    }

    [Fact]
    public void TalentRowsLookByRarityAndThreeLeadOn()
    {
        using (Play p = new Play())
        {
            p.ToTalentPage();
            Assert.Equal(8, Children(p, Play.Talents));
            Assert.Equal("天生神力(力量+2)", p.Text(Row(0) + "/Text"));
            for (int i = 0; i < 8; i++)
            {
                // i / 2 pairs the rows: rows 0–1 use border 0, 2–3 border 1, 4–5 border 2, 6–7
                // border 3; animators run only on rows 4–7.
                Assert.Same(p.Game.TalentBorder[i / 2], p.Find(Row(i)).GetComponent<Image>().sprite);
                Assert.Equal(i >= 4, p.Find(Row(i)).GetComponent<Animator>().enabled);
            }
            foreach (int i in new[] { 0, 3, 6 }) p.Click(Row(i));
            // Rows 0, 3 and 6 give ids 1, 4 and 7.
            Assert.Equal(new[] { 1, 4, 7 }, Picked());
            // A selected row switches to TalentBorder[4] and white text.
            Assert.Same(p.Game.TalentBorder[4], p.Find(Row(3)).GetComponent<Image>().sprite);
            Assert.Equal(Color.white, p.Find(Row(3) + "/Text").GetComponent<Text>().color);
            p.Click(Next);
            p.Frame();
            OnlyPage(p, GameStates.Property);
        }
    }

    [Fact]
    public void AtMostThreeTalentsAndNextNeedsThree()
    {
        using (Play p = new Play())
        {
            p.ToTalentPage();
            foreach (int i in new[] { 0, 1, 2 }) p.Click(Row(i));
            Assert.False(p.Active(Tips));
            // A fourth pick only shows the tips; the selection stays 1, 2, 3.
            p.Click(Row(3));
            Assert.True(p.Active(Tips));
            Assert.Equal(new[] { 1, 2, 3 }, Picked());
            // 32 frames are enough for the tips to hide again.
            p.Frames(1.6f);
            Assert.False(p.Active(Tips));
            // Clicking a picked row removes it, and the row gets its rarity border back (row 1 →
            // index 0).
            p.Click(Row(1));
            Assert.Equal(new[] { 1, 3 }, Picked());
            Assert.Same(p.Game.TalentBorder[0], p.Find(Row(1)).GetComponent<Image>().sprite);
            // Two picks are not enough: Next shows the tips and the state stays Talent.
            p.Click(Next);
            Assert.True(p.Active(Tips));
            Assert.Equal(GameStates.Talent, p.State);
            p.Click(Row(3));
            p.Click(Next);
            Assert.Equal(GameStates.Property, p.State);
        }
    }

    [Fact]
    public void FailedOrEmptyRepliesLeaveNoTalentsAndNoGroupLink()
    {
        // null leaves no server at all, "" gives an empty body, and the third body carries code 0.
        foreach (string body in new[] { null, "", "{\"code\":0,\"msg\":\"签名错误\"}" })
            using (Play p = new Play())
            {
                // Disposed before any request, so the catalogue and group-link requests fail or
                // get the ReplyWith body.
                p.Server.Dispose();
                if (body != null) p.ReplyWith(body);
                p.ToStartPage();
                p.Click(Play.Start + "/Cinstell");
                // No URL of any kind is opened when the reply has no link.
                Assert.Equal(0, p.Logged("[open url] http"));
                p.ToTalentPage();
                Assert.Equal(0, Children(p, Play.Talents));
                p.Click(Next);
                Assert.True(p.Active(Tips));
                Assert.Equal(GameStates.Talent, p.State);
            }
    }

    [Fact]
    public void GameFramePagesPerState()
    {
        using (Play p = new Play())
        {
            p.Frame();
            OnlyPage(p, GameStates.Advice);
            p.ToStartPage();
            OnlyPage(p, GameStates.Start);
            p.ToPropertyPage();
            OnlyPage(p, GameStates.Property);
            p.EnterLife();
            OnlyPage(p, GameStates.Playing);
        }
    }

    [Fact]
    public void EscapeTwiceQuitsAndVisitsArePosted()
    {
        using (Play p = new Play())
        {
            p.Frame();
            // Sign-in is logged on the first frame, and MemoryTime.txt is written in the data
            // folder.
            Assert.Equal(1, p.Logged("[analytics] sign in " + Player.Scene.DeviceId));
            Assert.Equal("1634486400", File.ReadAllText(Path.Combine(Play.Data, "MemoryTime.txt")));
            Host.KeyDown(KeyCode.Escape);
            p.Frame();
            // After the first Escape, the hint is visible at 37 frames (1.85 s) and hidden by 43
            // frames (2.15 s).
            Assert.Equal("再次点击退出", p.Text(Hint));
            p.Frames(1.8f);
            Assert.True(p.Active(Hint));
            p.Frames(0.3f);
            Assert.False(p.Active(Hint));
            // An Escape after the hint has gone only shows it again; a second Escape while it
            // shows quits.
            Host.KeyDown(KeyCode.Escape);
            p.Frame();
            Assert.True(p.Active(Hint) && !Host.QuitRequested);
            Host.KeyDown(KeyCode.Escape);
            p.Frame();
            Assert.True(Host.QuitRequested);

            // Resuming posts nothing, pausing posts one visit, and quitting posts a second one;
            // both carry the device id and end "-> ok".
            Host.Pause(false);
            p.Frame();
            Assert.Empty(p.Requests("/app/uservisitors"));
            Host.Pause(true);
            p.Frame();
            Assert.EndsWith("-> ok", Assert.Single(p.Requests("/app/uservisitors")));
            Host.Quit();
            p.Frame();
            Assert.Equal(2, p.Requests("/app/uservisitors").Count(l => l.Contains("device=" + Player.Scene.DeviceId) && l.EndsWith("-> ok")));
            Assert.Equal(1, p.Logged("[analytics] sign off " + Player.Scene.DeviceId));
        }
    }

    [Fact]
    public void DebugWindowShowsClearsAndCloses()
    {
        using (Play p = new Play())
        {
            p.Frame();
            // The window starts with the storage line logged; Button clears it, and later
            // Debug.Log lines are appended, each ending with a newline.
            Assert.Contains("存储：", p.Text(Window + "/Log"));
            p.Click(Window + "/Button");
            Assert.DoesNotContain("存储：", p.Text(Window + "/Log"));
            UnityEngine.Debug.Log("after clear");
            Assert.EndsWith("after clear\n", p.Text(Window + "/Log"));
            p.Click(Window + "/Button (1)");
            Assert.False(p.Active(Window));
        }
    }

    [Fact]
    public void CloudFollowsTheGyroscopeWithin80()
    {
        using (Play p = new Play())
        {
            p.Frame();
            Transform cloud = p.Find("Canvas/Sky/Cloud").transform;
            float x0 = cloud.localPosition.x;
            // Frames(0.15) runs 3 frames, and at this rate the cloud moves 24 in total, 8 per
            // frame.
            Host.GyroRate = new Vector3(0, 10, 0);
            p.Frames(0.15f);
            Assert.Equal(24, cloud.localPosition.x - x0, 3);
            // On the band's edge and outside it, the tilt reverses: the cloud still comes back.
            Assert.True(p.Until(() => cloud.localPosition.x - x0 >= 80, 5));
            Host.GyroRate = new Vector3(0, -10, 0);
            // Over 40 frames at the reversed rate the offset never leaves ±80, and it ends within
            // one 8-step of the lower edge.
            for (int i = 0; i < 40; i++)
            {
                p.Frame();
                Assert.InRange(cloud.localPosition.x - x0, -80.01f, 80.01f);
            }
            Assert.InRange(cloud.localPosition.x - x0, -80.01f, -71.99f);
        }
    }
}
