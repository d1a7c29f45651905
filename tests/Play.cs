/*
 * Drives a whole game from a test. The constructor empties a per-process data folder, clears
 * static state left by earlier games, routes host printing into Log and builds the scene against a
 * local Server. Frame advances the host by Dt and then waits for pending requests, and Frames,
 * Until, Click and Tap all move time forward through it. The navigation helpers build on each
 * other in order: ToStartPage, ToTalentPage, ToPropertyPage, EnterLife, then Tap and LiveToEnd on
 * the life page. ReplyWith points requests at a listener that answers every request with one fixed
 * body.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using GameServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A game started as the Player starts it (its scene, the stand-in server on a free loopback port,
/// a temp data folder), driven frame by frame; each request is answered before the next frame.
/// </summary>
public sealed class Play : IDisposable
{
    // One folder for the whole run: MemoryTime keeps the path it first sees.
    public static readonly string Data = Path.Combine(Path.GetTempPath(), "lifegame-tests-" + Environment.ProcessId);
    /// <summary>
    /// Game seconds per Frame; Frames and Until count time in steps of this size.
    /// </summary>
    public const float Dt = 0.05f;
    /// <summary>
    /// Nested paths are built on the page constants; Points ends in a slash so a control path can
    /// be appended to it directly.
    /// </summary>
    public const string Advice = "Canvas/AdvicePage", Start = "Canvas/StartPage", TalentPage = "Canvas/TalentPage",
        Talents = TalentPage + "/Mask/TalentList/Viewport/Content", Property = "Canvas/PropertyPage",
        Points = Property + "/Attribute/AttributeBg/Attribute/", Life = "Canvas/PlayingPage/PlayingUI(Clone)",
        Cards = Life + "/Content/ScrollView/Viewport/Content", Exper = "Canvas/ExperiencePage", UI = "Canvas/UI";
    /// <summary>
    /// Read and written only under a lock on the list itself, as in the constructor's printer and
    /// in Logged.
    /// </summary>
    public readonly List<string> Log = new List<string>();
    /// <summary>
    /// Started on port 0, and its Url is handed to the scene in the constructor.
    /// </summary>
    public readonly Server Server = Server.Start(0);
    public readonly GameMgr Game;
    /// <summary>
    /// Set by ReplyWith and closed by Dispose or by the next ReplyWith.
    /// </summary>
    HttpListener fake;

    /// <summary>
    /// The data folder and the static collections are reset before Build, so the new game starts
    /// with nothing left by an earlier test.
    /// </summary>
    public Play(bool grant = true, params string[] installed)
    {
        // Deleting and recreating keeps the path fixed for the whole run while giving each game an
        // empty folder.
        if (Directory.Exists(Data)) Directory.Delete(Data, true);
        Directory.CreateDirectory(Data);
        MsgInfo._talentData.Clear();
        MsgInfo.resetMsg.Clear();
        TalentListId._talentListId.Clear();
        TalentHttpData.data = new List<TalentItem>();
        OverGameSc.gameOverJudgment = false;
        AntiAddiction.OpenSource.AntiAddiction.Reset();
        ByteDance.Union.NativeAdManager.Reset();
        // Nulls every static non-public field of EventSystem, so subscriptions made during an
        // earlier game, such as a test's AntiAddictionKit handler, do not carry over.
        foreach (FieldInfo f in typeof(EventSystem).GetFields(BindingFlags.Static | BindingFlags.NonPublic)) f.SetValue(null, null);
        // Installed before Build so lines printed while the scene is being built are captured too.
        Host.Print = line => { lock (Log) Log.Add(line); };
        Game = Player.Scene.Build(Server.Url, Data, grant, installed);
    }

    public void Dispose()
    {
        Host.Reset();
        Server.Dispose();
        fake?.Close();
    }

    public void Frame()
    {
        // After the step, this polls every millisecond until Host.PendingRequests is zero, giving
        // up after 5000 ms so a stuck request cannot hang the test.
        Host.Step(Dt);
        Stopwatch sw = Stopwatch.StartNew();
        while (Host.PendingRequests > 0 && sw.ElapsedMilliseconds < 5000) Thread.Sleep(1);
    }

    public void Frames(float seconds)
    {
        // Starting at Dt/2 rounds to the nearest whole frame count and absorbs float drift: 1.6 s
        // gives t = 0.025, 0.075, …, 1.575, which is 32 frames.
        for (float t = Dt / 2; t < seconds; t += Dt) Frame();
    }

    public bool Until(Func<bool> done, float seconds = 30)
    {
        // done is checked before each frame, so no frame runs if it is already true; the default
        // 30 s allows up to 600 frames.
        for (float t = 0; t < seconds && !done(); t += Dt) Frame();
        // Evaluated again so the result reflects the state after the last frame.
        return done();
    }

    public GameObject Find(string path)
    {
        GameObject go = Player.Program.Find(path);
        Assert.True(go != null, "no object at " + path);
        return go;
    }

    public bool Active(string path)
    {
        // Unlike Find, this does not assert, so it can be used on paths that may not exist.
        GameObject go = Player.Program.Find(path);
        return go != null && go.activeInHierarchy;
    }

    public void Click(string path)
    {
        // One Frame follows the click so that its effects and the requests it starts are processed
        // before returning.
        Assert.True(Active(path), path + " is not active");
        Host.Click(Find(path));
        Frame();
    }

    public string Text(string path) => Find(path).GetComponent<Text>().text;
    public Tools.GameStates State => Game._gameStates;
    /// <summary>
    /// Each matching line counts, so tests that expect 1 check that something happened exactly
    /// once.
    /// </summary>
    public int Logged(string part) { lock (Log) return Log.Count(l => l.Contains(part)); }
    /// <summary>
    /// The trailing space stops a path from also matching longer paths that begin with it.
    /// </summary>
    public string[] Requests(string path) { lock (Server.Log) return Server.Log.Where(l => l.StartsWith("POST " + path + " ")).ToArray(); }

    /// <summary>Answers every request from now on with this body, from a listener on a free loopback port.</summary>
    public void ReplyWith(string body)
    {
        // Closing the old listener makes its GetContext throw, and the empty catch then ends that
        // thread.
        fake?.Close();
        int port;
        // A Server started on port 0 is used only to obtain a free port; disposing it frees the
        // port before the listener binds to it.
        using (Server probe = Server.Start(0)) port = probe.Port;
        fake = new HttpListener();
        fake.Prefixes.Add("http://127.0.0.1:" + port + "/");
        fake.Start();
        new Thread(() =>
        {
            try
            {
                while (true)
                {
                    HttpListenerContext ctx = fake.GetContext();
                    // Every request gets the same bytes with the default status, whatever its
                    // method or path.
                    byte[] bytes = Encoding.UTF8.GetBytes(body);
                    ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    ctx.Response.Close();
                }
            }
            catch (Exception) { }
        }) { IsBackground = true }.Start();
        // Only HttpRequest.Instance is redirected; Server keeps running on its own port until
        // disposed.
        HttpRequest.Instance.serverUrl = "http://127.0.0.1:" + port;
    }

    /// <summary>Splash (permissions granted), loading, then the Start page once its buttons have faded in.</summary>
    public void ToStartPage()
    {
        Assert.True(Until(() => State == Tools.GameStates.Start));
        // 32 frames for the buttons to fade in.
        Frames(1.6f);
    }

    public void ToTalentPage()
    {
        ToStartPage();
        Click(Start + "/Button");
        // The first press can leave the game on Start, for example after logging the real-name
        // login, so a second press is made.
        if (State != Tools.GameStates.Talent) Click(Start + "/Button");
        Frame();
    }

    /// <summary>
    /// n = 0 gives ".../TalentPre(Clone)" and n = 2 gives ".../TalentPre(Clone)#2", so the first
    /// row has no suffix.
    /// </summary>
    public static string Row(string list, string name, int n) => list + "/" + name + (n > 0 ? "#" + n : "");

    public void ToPropertyPage(params int[] rows)
    {
        ToTalentPage();
        // With no rows given, rows 0, 1 and 2 are picked, which is enough for Next to pass.
        foreach (int row in rows.Length > 0 ? rows : new[] { 0, 1, 2 }) Click(Row(Talents, "TalentPre(Clone)", row) + "/Button");
        Click(TalentPage + "/NextBtn");
        Frame();
    }

    /// <summary>From the attribute page: power gets `power` points, then into a life, until its page shows.</summary>
    public void EnterLife(int power = 20)
    {
        for (int i = 0; i < power; i++) Click(Points + "Icon_power/Im_right/Btn_add/AddBtn");
        Click(Property + "/IntoLife/IntoLifeBtn");
        // Waits for both the Playing state and an active life page, then 2.5 s (50 frames) before
        // any tapping.
        Assert.True(Until(() => State == Tools.GameStates.Playing && Active(Life)));
        Frames(2.5f);
    }

    public int CardCount => Find(Cards).transform.childCount;

    /// <summary>One tap on the life page after the tap cooldown; a pending choice is answered first.</summary>
    public void Tap(bool yes = true)
    {
        // 6 frames so that the tap cooldown has passed.
        Frames(0.3f);
        // Returns without tapping once the tap background is hidden, for example after the end
        // view has shown.
        if (!Active(Life + "/Clcik_bg")) return;
        Transform cards = Find(Cards).transform;
        // The first card with an active Ctrl is answered, and that answer replaces the tap for
        // this call.
        for (int i = 0; i < cards.childCount; i++)
        {
            Transform ctrl = cards.GetChild(i).Find("Ctrl");
            if (ctrl != null && ctrl.gameObject.activeInHierarchy)
            {
                Host.Click(ctrl.Find(yes ? "Yes_Btn" : "No_Btn").gameObject);
                Frame();
                return;
            }
        }
        Click(Life + "/Clcik_bg");
    }

    /// <summary>Taps until the end view shows (death or victory).</summary>
    public void LiveToEnd(bool yes = true)
    {
        // At most 40 taps; the loop stops as soon as the tap background hides.
        for (int i = 0; i < 40 && Active(Life + "/Clcik_bg"); i++) Tap(yes);
        Assert.True(Active(Life + "/Content/EndView"));
    }
}
