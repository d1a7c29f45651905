/*
 * Drives a Play session through the attribute page, the life that follows and its end screens.
 * Helpers build paths to attribute rows, story cards and author controls, read numbers from texts,
 * and step a life one tap and one frame at a time. Most tests enter through ToPropertyPage and
 * EnterLife. They then check the page and the lines logged for /app/main, /app/like and
 * /app/talent. Faulty replies come from ReplyWith or from a stopped server, and setting serverUrl
 * back to p.Server.Url restores normal replies.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LifeJobs
{
    /// <summary>
    /// Fail is a reply with code 0 and null data. IntoLifeErrorShowsAMessage expects it to be
    /// handled like an empty body or an unreachable server.
    /// </summary>
    const string Pool = Play.Property + "/Attribute/AttributeBg/CanAttribute/", Modal = Play.UI + "/Modal(Clone)",
        Over = Play.Life + "/OverGame(Clone)/OverBg/", ShotDir = "/storage/emulated/0/Camera/screenshot/",
        Fail = "{\"code\":0,\"msg\":\"x\",\"data\":null}";
    static readonly string[] Icons = { "Icon_power", "Icon_wit", "Icon_magic", "Icon_fam" };

    static string Card(int n) => Play.Row(Play.Cards, "MsgClass(Clone)", n);
    static string Author(int n) => Card(n) + "/ForAuthor/Ctrl/";
    static int Num(Play p, string icon) => int.Parse(p.Text(Play.Points + icon + "/Im_right/NumBg/Num_Text/Text"));
    static string Btn(string icon, bool add) => Play.Points + icon + (add ? "/Im_right/Btn_add/AddBtn" : "/Im_right/Btn_min/MinBtn");
    /// <summary>
    /// Counts only direct children of path whose name matches exactly.
    /// </summary>
    static int Named(Play p, string path, string name)
    {
        Transform t = p.Find(path).transform;
        return Enumerable.Range(0, t.childCount).Count(i => t.GetChild(i).name == name);
    }

    static string LastCard(Play p) => p.Find(Play.Cards).transform.GetChild(p.CardCount - 1).Find("Text/Content").GetComponent<Text>().text;

    static void Step(Play p, bool yes = true)
    {
        p.Tap(yes);
        p.Frame();
    }

    /// <summary>
    /// SetExp("0") creates a fresh profile with zero energy, then power and fam are overwritten and
    /// saved. The attribute page treats these values as floors that the minus buttons and random
    /// rolls keep.
    /// </summary>
    static void Bases(string power, string fam)
    {
        ExperienceMgr.Instance.SetExp("0");
        var list = ExperienceMgr.Instance.Properties;
        list[0] = power;
        list[3] = fam;
        ExperienceMgr.Instance.WriteConfig(list);
    }

    /// <summary>
    /// Returns how much the number rose while the add button was held for 2 s of frames. Callers
    /// expect a rise of 6 to 12.
    /// </summary>
    static int Held(Play p, string icon)
    {
        int before = Num(p, icon);
        Host.PointerDown(p.Find(Btn(icon, true)));
        p.Frames(2);
        Host.PointerUp(p.Find(Btn(icon, true)));
        p.Frame();
        return Num(p, icon) - before;
    }

    [Fact]
    public void AttributePageStartsALife()
    {
        using (Play p = new Play())
        {
            // With bases 2 and 1 the page opens at 2, 0, 0, 1. One power click takes a point from
            // the pool, leaving 19.
            Bases("2", "1");
            p.ToPropertyPage(4, 1, 6);
            Assert.Equal(new[] { 2, 0, 0, 1 }, Icons.Select(i => Num(p, i)));
            p.Click(Btn("Icon_power", true));
            Assert.Equal(3, Num(p, "Icon_power"));
            Assert.Equal("可用属性：19", p.Text(Pool + "Im_lift/CanAttT"));
            p.Click(Play.Property + "/Title/Back");
            Assert.Equal(Tools.GameStates.Talent, p.State);
            p.Click(Play.TalentPage + "/NextBtn");
            p.Frame();
            Assert.Equal(3, Num(p, "Icon_power"));
            p.Click(Play.Property + "/IntoLife/IntoLifeBtn");
            p.Frame();
            // Entering the life logs tanlen [5,2,7] for ToPropertyPage(4, 1, 6). Elsewhere,
            // calling it without arguments gives [1,2,3].
            Assert.Contains("id=0 pid=0 mainId=0 years=0 opt=0 jump=null tanlen=[5,2,7] -> id=2001000 ", p.Requests("/app/main").Single());
            Assert.Equal(2, p.Game.WorldIndex);
            Assert.True(p.Game.CutToPage.activeSelf);
            Assert.False(p.Active(Play.UI + "/Loading"));
            Assert.Equal(0, p.Find(Play.Talents).transform.childCount);
        }
    }

    [Fact]
    public void PointsStayBetweenTheBaseAndAnEmptyPool()
    {
        using (Play p = new Play())
        {
            Bases("2", "1");
            p.ToPropertyPage();
            // Minus at the base of 2 does nothing. Twenty wit clicks empty the pool of 20, after
            // which power cannot rise.
            p.Click(Btn("Icon_power", false));
            Assert.Equal(2, Num(p, "Icon_power"));
            for (int i = 0; i < 20; i++) p.Click(Btn("Icon_wit", true));
            p.Click(Btn("Icon_power", true));
            Assert.Equal(2, Num(p, "Icon_power"));
            Assert.Equal(20, Num(p, "Icon_wit"));
            Assert.Equal("可用属性：0", p.Text(Pool + "Im_lift/CanAttT"));
            p.Click(Btn("Icon_wit", false));
            // For each seed, the random button must keep the total at 23 (the bases 2 + 0 + 0 + 1
            // plus the pool of 20). It must also keep each value at or above its base and leave
            // the pool empty.
            for (int seed = 0; seed < 3; seed++)
            {
                UnityEngine.Random.InitState(seed);
                p.Click(Pool + "Im_right/RandomAttBtn");
                int[] v = Icons.Select(i => Num(p, i)).ToArray();
                Assert.Equal(23, v.Sum());
                Assert.True(v[0] >= 2 && v[1] >= 0 && v[2] >= 0 && v[3] >= 1);
                Assert.Equal("可用属性：0", p.Text(Pool + "Im_lift/CanAttT"));
            }
        }
    }

    [Fact]
    public void HeldButtonsRepeatEveryInterval()
    {
        using (Play p = new Play())
        {
            Bases("2", "0");
            p.ToPropertyPage();
            Assert.InRange(Held(p, "Icon_power"), 6, 12);
            Assert.InRange(Held(p, "Icon_wit"), 6, 12);
        }
    }

    [Fact]
    public void RewardAdAddsTheSavedCount()
    {
        using (Play p = new Play())
        {
            string saved = Path.Combine(Play.Data, "MemoryTxt.txt");
            // The saved count starts at 25. The first ad adds 25 to the pool of 20, giving 45, and
            // raises the file to 30. The second ad adds 30 for 75 and leaves 35.
            File.WriteAllText(saved, "25");
            p.ToPropertyPage();
            p.Click(Pool + "Im_right/WatchAbsBtn");
            Assert.Equal("可用属性：45", p.Text(Pool + "Im_lift/CanAttT"));
            Assert.Equal("30", File.ReadAllText(saved));
            p.Click(Pool + "Im_right/WatchAbsBtn");
            Assert.Equal("可用属性：75", p.Text(Pool + "Im_lift/CanAttT"));
            Assert.Equal("35", File.ReadAllText(saved));
            Assert.Equal(2, p.Logged("[ad] reward video shown"));
        }
    }

    [Fact]
    public void IntoLifeErrorShowsAMessage()
    {
        using (Play p = new Play())
        {
            p.ToPropertyPage();
            // Three failures in turn: a reply with code 0, an empty body, and a server disposed
            // right after its URL is stored, so nothing answers there.
            foreach (string body in new[] { Fail, "", null })
            {
                if (body != null) p.ReplyWith(body);
                else using (GameServer.Server gone = GameServer.Server.Start(0)) HttpRequest.Instance.serverUrl = gone.Url;
                // Each failure must show the retry message and Loading. Loading hides after 2.1 s
                // and the message a second later, and the state stays Property with no transition
                // shown.
                p.Click(Play.Property + "/IntoLife/IntoLifeBtn");
                p.Frame();
                Assert.Equal("请求异常，请重试", p.Text(Play.UI + "/QuitText"));
                Assert.True(p.Active(Play.UI + "/Loading"));
                p.Frames(2.1f);
                Assert.False(p.Active(Play.UI + "/Loading"));
                p.Frames(1);
                Assert.False(p.Active(Play.UI + "/QuitText"));
                Assert.Equal(Tools.GameStates.Property, p.State);
                Assert.False(p.Game.CutToPage.activeSelf);
            }
            // Only after serverUrl points back at the test server is the single /app/main line
            // expected.
            HttpRequest.Instance.serverUrl = p.Server.Url;
            p.Click(Play.Property + "/IntoLife/IntoLifeBtn");
            p.Frame();
            Assert.Contains(" tanlen=[1,2,3] -> ", p.Requests("/app/main").Single());
        }
    }

    [Fact]
    public void TransitionOpensThePlayingPage()
    {
        using (Play p = new Play())
        {
            p.ToPropertyPage();
            p.Click(Play.Property + "/IntoLife/IntoLifeBtn");
            p.Frame();
            // The transition art runs while the state is still Property, and Playing must follow
            // within one second. After 2.1 s the cut page is hidden and its children are
            // destroyed.
            Assert.True(p.Active("Canvas/CutToPage/CutTo_Fantasy(Clone)"));
            Assert.Equal(Tools.GameStates.Property, p.State);
            Assert.True(p.Until(() => p.State == Tools.GameStates.Playing, 1));
            p.Frame();
            Assert.True(p.Active(Play.Life));
            Assert.Equal("0岁：", p.Text(Card(0) + "/Text/Title"));
            Assert.Equal("你出生在玄幻大陆，哇哇落地。", p.Text(Card(0) + "/Text/Content"));
            p.Frames(2.1f);
            Assert.False(p.Game.CutToPage.activeSelf);
            Assert.Equal(0, p.Game.CutToPage.transform.childCount);
        }
    }

    [Fact]
    public void ALifeAddsCardsUntilItsEnd()
    {
        using (Play p = new Play())
        {
            p.ToPropertyPage();
            p.EnterLife();
            Assert.Equal(1, p.CardCount);
            Assert.Equal("20", p.Text(Play.Life + "/Title/str/Num"));
            Step(p);
            Assert.Equal("1岁：", p.Text(Card(1) + "/Text/Title"));
            Step(p);
            Assert.Equal(3, p.CardCount);
            Assert.Equal("1", p.Text(Play.Life + "/Title/wit/Num"));
            Assert.True(p.Active(Play.Life + "/CityIcon(Clone)"));
            Assert.True(p.Until(() => p.Active(Play.Life + "/Bubble(Clone)"), 2));
            Step(p);
            string choice = Play.Row(Play.Cards, "MsgClass_Btn(Clone)", 0);
            Assert.True(p.Active(choice + "/Ctrl"));
            // While a choice card waits, tapping the background adds no card: the count stays 4
            // after 0.5 s. Only answering Yes adds the fifth card.
            p.Click(Play.Life + "/Clcik_bg");
            p.Frames(0.5f);
            Assert.Equal(4, p.CardCount);
            p.Click(choice + "/Ctrl/Yes_Btn");
            p.Frame();
            Assert.Equal("是，结伴同行", p.Text(choice + "/Clicked_Text/Text"));
            Assert.Equal(5, p.CardCount);
            // At the end the tap area is gone and the lose art and reward modal show. The modal
            // title is taken from the last card's text.
            p.LiveToEnd();
            p.Frame();
            Assert.False(p.Active(Play.Life + "/Clcik_bg"));
            Assert.True(p.Game.HuManLose.activeSelf);
            Assert.True(p.Active(Modal));
            Assert.Contains(p.Text(Modal + "/Bg/Title"), LastCard(p));
            // Btn_2 returns to Start within 0.5 s and destroys the life page, with /app/talent
            // logged twice by then. The next life starts again from one card.
            p.Click(Play.Life + "/Content/EndView/Btn_2");
            p.Frames(0.5f);
            Assert.Equal(Tools.GameStates.Start, p.State);
            Assert.False(p.Game.HuManLose.activeSelf);
            Assert.Null(Player.Program.Find(Play.Life));
            Assert.Equal(2, p.Requests("/app/talent").Length);
            p.ToPropertyPage();
            p.EnterLife();
            Assert.Equal(1, p.CardCount);
            Step(p);
            Assert.Equal("1岁：", p.Text(Card(1) + "/Text/Title"));
        }
    }

    [Fact]
    public void NextRequestFollowsMainSideAndBranchEnd()
    {
        using (Play p = new Play())
        {
            p.ToPropertyPage();
            p.EnterLife();
            // Three yes taps, a no answer to the choice, then two more taps.
            for (int i = 0; i < 3; i++) Step(p);
            Step(p, false);
            Step(p);
            Step(p);
            string[] r = p.Requests("/app/main");
            // The text after the arrow in each line is the reply. r[4] is answered with 3000045
            // off the main line; r[5] sends jump=branch and gets type 3; r[6] gets ismain=1 back.
            Assert.Contains("id=3001000 pid=0 mainId=0 years=1 opt=0 jump=null ", r[1]);
            Assert.Contains("id=3000010 pid=3000010 mainId=3001000 years=2 opt=0 jump=null ", r[2]);
            Assert.Contains("id=3000030 pid=3000030 mainId=3001000 years=4 opt=32 jump=null tanlen=[1,2,3] -> id=3000045 years=4 type=0 ismain=0", r[4]);
            Assert.Contains("id=3000045 pid=3001000 mainId=3001000 years=4 opt=0 jump=branch tanlen=[1,2,3] -> id=3000045 years=4 type=3", r[5]);
            Assert.Contains("id=3000045 pid=3001000 mainId=3001000 years=5 opt=0 jump=null tanlen=[1,2,3] -> id=3000050 years=5 type=0 ismain=1", r[6]);
            Assert.Equal("否，独自留下", p.Text(Play.Row(Play.Cards, "MsgClass_Btn(Clone)", 0) + "/Clicked_Text/Text"));
            Assert.Equal("4岁：", p.Text(Card(3) + "/Text/Title"));
            Assert.Equal(" ", p.Text(Card(4) + "/Text/Title"));
            Assert.Equal("支线结束，你回到了原来的生活。", p.Text(Card(4) + "/Text/Content"));
            Assert.Equal("5岁：", p.Text(Card(5) + "/Text/Title"));
            Assert.Equal(7, p.CardCount);
            Assert.True(p.Active(Play.Life + "/Clcik_bg"));
        }
    }

    [Fact]
    public void AnEmptyReplyOrANetworkErrorIsAskedForAgainOnTheNextTap()
    {
        using (Play p = new Play())
        {
            p.ToPropertyPage();
            p.EnterLife();
            // After the first step, an empty reply and then an unreachable server each leave the
            // count at 2. The next good tap adds the card, and the third logged request still asks
            // for years=2.
            Step(p);
            p.ReplyWith("");
            Step(p);
            using (GameServer.Server gone = GameServer.Server.Start(0)) HttpRequest.Instance.serverUrl = gone.Url;
            Step(p);
            Assert.Equal(2, p.CardCount);
            HttpRequest.Instance.serverUrl = p.Server.Url;
            Step(p);
            Assert.Equal(3, p.CardCount);
            Assert.Contains(" years=2 ", p.Requests("/app/main")[2]);
        }
    }

    [Fact]
    public void BannersShowAtRandomUntilOneIsClicked()
    {
        using (Play p = new Play())
        {
            p.ToPropertyPage();
            p.EnterLife();
            // With banners on and the seed fixed, one must show within 4 s and hide after 10 s,
            // then show again within 10 s. A click hides it and none returns for 60 s, so two
            // shows are logged in all.
            p.Game.isBanan = true;
            UnityEngine.Random.InitState(325);
            var ads = ByteDance.Union.NativeAdManager.Instance();
            Assert.True(p.Until(() => ads.Showing.Count > 0, 4));
            p.Frames(10.1f);
            Assert.Empty(ads.Showing);
            Assert.True(p.Until(() => ads.Showing.Count > 0, 10));
            ads.Click(ADMgr.Instance.mExpressBannerAd.handle);
            Assert.Empty(ads.Showing);
            p.Frames(60);
            Assert.Empty(ads.Showing);
            Assert.Equal(2, p.Log.Count(l => l.StartsWith("[ad] banner") && l.EndsWith(" shown")));
        }
    }

    [Fact]
    public void VotesOncePerDevice()
    {
        using (Play p = new Play())
        {
            p.ToPropertyPage();
            p.EnterLife();
            Step(p);
            Step(p);
            // Liking card 2 from its author panel sends one /app/like with the device id and
            // liketype 1. It also sets the label to 1 and disables dislike.
            p.Click(Card(2) + "/Has/Button");
            Assert.Equal("来自制作者：作者3", p.Text(Card(2) + "/ForAuthor/Text"));
            p.Click(Author(2) + "Zan/Like");
            p.Frame();
            Assert.Contains("id=3000020 device=device-0001 liketype=1 -> like 1 dislike 0", p.Requests("/app/like").Single());
            Assert.Equal("1", p.Text(Author(2) + "Zan/Like/Label"));
            Assert.False(p.Find(Author(2) + "Cai/DisLike").GetComponent<Toggle>().interactable);
            p.LiveToEnd();
            p.Click(Play.Life + "/Content/EndView/Btn_2");
            p.ToPropertyPage();
            p.EnterLife();
            Step(p);
            Step(p);
            p.Frame();
            Assert.True(p.Find(Author(2) + "Zan/Like").GetComponent<Toggle>().isOn);
            Assert.Single(p.Requests("/app/like"));
            p.Click(Card(2) + "/Has/Button");
            // An empty reply to the dislike shows no message and leaves dislike usable. With the
            // server back, the reply is code 0 already voted: its text is shown and the label
            // stays 0.
            p.ReplyWith("");
            p.Click(Author(2) + "Cai/DisLike");
            p.Frame();
            Assert.False(p.Active(Play.UI + "/QuitText"));
            Assert.True(p.Find(Author(2) + "Cai/DisLike").GetComponent<Toggle>().interactable);
            HttpRequest.Instance.serverUrl = p.Server.Url;
            p.Click(Author(2) + "Cai/DisLike");
            p.Frame();
            Assert.EndsWith("code 0 already voted", p.Requests("/app/like")[1]);
            Assert.Equal("您已经投过票了", p.Text(Play.UI + "/QuitText"));
            Assert.Equal("0", p.Text(Author(2) + "Cai/DisLike/Label"));
        }
    }

    /// <summary>
    /// Plays a life to its end and checks the reward: one point per card plus two more per choice
    /// card, since CardCount includes choice cards. For example, 6 cards with one choice give 6 + 2
    /// = 8. After either button is clicked, both are disabled.
    /// </summary>
    static int Grant(Play p, bool triple)
    {
        p.ToPropertyPage();
        p.EnterLife();
        p.LiveToEnd();
        p.Frame();
        int exp = p.CardCount + 2 * Named(p, Play.Cards, "MsgClass_Btn(Clone)");
        Assert.Equal(exp + "点", p.Text(Modal + "/Bg/Content"));
        p.Click(Modal + (triple ? "/Bg/RightBtn" : "/Bg/LeftBtn"));
        p.Frame();
        Assert.False(p.Find(Modal + "/Bg/LeftBtn").GetComponent<Button>().interactable);
        Assert.False(p.Find(Modal + "/Bg/RightBtn").GetComponent<Button>().interactable);
        return exp;
    }

    [Fact]
    public void RewardModalGrantsTheCardCount()
    {
        using (Play p = new Play())
        {
            // From energy 7 a single grant shows five prop icons and saves 7 + exp. The modal is
            // still up at 1.3 s and gone by 3.3 s, with its text unchanged.
            ExperienceMgr.Instance.SetExp("7");
            int exp = Grant(p, false);
            Assert.Equal(5, Named(p, Modal, "PropIcon(Clone)"));
            Assert.Equal((7 + exp).ToString(), File.ReadAllText(Path.Combine(Play.Data, "Config.txt")).Split(',')[5]);
            p.Frames(1.3f);
            Assert.True(p.Active(Modal));
            p.Frames(2);
            Assert.False(p.Active(Modal));
            Assert.Equal(exp + "点", p.Text(Modal + "/Bg/Content"));
        }
    }

    [Fact]
    public void TripleGrantAfterTheAd()
    {
        using (Play p = new Play())
        {
            // The triple button plays one reward ad, shows 15 icons and stores 3 × exp at once.
            // The text counts up through values strictly between exp and 3 × exp before settling
            // at 3 × exp.
            int exp = Grant(p, true);
            Assert.Equal(1, p.Logged("[ad] reward video shown"));
            Assert.Equal(15, Named(p, Modal, "PropIcon(Clone)"));
            Assert.Equal((3 * exp).ToString(), ExperienceMgr.Instance.Properties[5]);
            Assert.True(p.Until(() => p.Text(Modal + "/Bg/Content") != exp + "点", 2));
            Assert.InRange(int.Parse(p.Text(Modal + "/Bg/Content").TrimEnd('点')), exp + 1, 3 * exp - 1);
            p.Frames(3);
            Assert.Equal(3 * exp + "点", p.Text(Modal + "/Bg/Content"));
            Assert.Equal("5", File.ReadAllText(Path.Combine(Play.Data, "MemoryTxt.txt")));
        }
    }

    [Fact]
    public void SummaryShowsDeathAndSavesAScreenshot()
    {
        // Sets TZ so that the local hour is 15. The offset (15 − UTC hour + 24) % 24 is folded
        // into −9..14, and Etc/GMT names invert the sign. For example, at 20:00 UTC the offset is
        // 19, minus 24 gives −5, written Etc/GMT+5. ClearCachedData then makes TimeZoneInfo.Local
        // read the new TZ.
        string zone = Environment.GetEnvironmentVariable("TZ");
        int off = (15 - DateTime.UtcNow.Hour + 24) % 24;
        if (off > 14) off -= 24;
        Environment.SetEnvironmentVariable("TZ", "Etc/GMT" + (off > 0 ? "-" : "+") + Math.Abs(off));
        TimeZoneInfo.ClearCachedData();
        string shot = null;
        try
        {
            using (Play p = new Play(true, "com.tencent.mm"))
            {
                p.ToPropertyPage();
                p.EnterLife();
                p.LiveToEnd();
                string age = p.Find(Play.Cards).transform.GetChild(p.CardCount - 1).Find("Text/Title").GetComponent<Text>().text.TrimEnd('岁', '：');
                p.Click(Play.Life + "/Content/EndView/Btn_1");
                Assert.True(p.Active(Over + "LoseIm"));
                Assert.False(p.Active(Over + "WinIm"));
                Assert.Equal("享年\n" + age + "岁", p.Text(Over + "LoseIm/DeathAge"));
                Assert.Contains(p.Text(Over + "OverText"), LastCard(p));
                Assert.Equal("WorldBg2", p.Find(Over.TrimEnd('/')).GetComponent<Image>().sprite.name);
                p.Frames(0.7f);
                // 0.7 s after the summary opens, the log must hold one media-scan line.
                // Substring(13) drops its prefix, leaving the screenshot path.
                shot = p.Log.Single(l => l.StartsWith("[media scan] ")).Substring(13);
                Assert.StartsWith(ShotDir, shot);
                // The file must begin with the PNG signature. Characters 8 and 9 of its name must
                // read 13 to 23, a range that holds the forced hour of 15.
                Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(shot).Take(4));
                Assert.InRange(int.Parse(Path.GetFileName(shot).Substring(8, 2)), 13, 23);
                Assert.Equal("截图已保存，请点击分享", p.Text(Over + "ShareText/Text"));
                // The first share button must launch the package given to Play, and the second
                // must report its app as not installed. Return then destroys the summary.
                p.Click(Over + "Box/WechatBtn");
                p.Click(Over + "Box/QQBtn");
                Assert.Equal(1, p.Logged("[start activity] com.tencent.mm"));
                Assert.Equal(1, p.Logged("未安装此软件：com.tencent.mobileqq"));
                p.Click(Over + "ReturnBtn");
                Assert.Null(Player.Program.Find(Play.Life + "/OverGame(Clone)"));
            }
        }
        finally
        {
            if (shot != null) File.Delete(shot);
            Environment.SetEnvironmentVariable("TZ", zone);
            TimeZoneInfo.ClearCachedData();
        }
    }

    [Fact]
    public void VictoryShowsTheWinArt()
    {
        using (Play p = new Play())
        {
            p.ToPropertyPage();
            // An ad first grows the pool before EnterLife(25); this life ends in victory at age
            // 12.
            p.Click(Pool + "Im_right/WatchAbsBtn");
            p.EnterLife(25);
            p.LiveToEnd();
            p.Frame();
            Assert.True(p.Game.HuManWin.activeSelf);
            Assert.Equal("功德圆满，你在修仙界名扬四海。", p.Text(Modal + "/Bg/Title"));
            Assert.Equal("12岁：", p.Find(Play.Cards).transform.GetChild(p.CardCount - 1).Find("Text/Title").GetComponent<Text>().text);
            p.Click(Play.Life + "/Content/EndView/Btn_1");
            Assert.True(p.Active(Over + "WinIm"));
            Assert.False(p.Active(Over + "LoseIm"));
            Assert.Equal("功德圆满，你在修仙界名扬四海。", p.Text(Over + "OverText"));
            Assert.Equal("WorldBg1", p.Find(Over.TrimEnd('/')).GetComponent<Image>().sprite.name);
            // Unlike the loss case, no media-scan line is logged a second after Return.
            p.Click(Over + "ReturnBtn");
            p.Frames(1);
            Assert.Equal(0, p.Logged("[media scan]"));
        }
    }
}
