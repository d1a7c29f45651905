// Stand-in for the Unity scene and prefabs, which are not in the sources: builds in code the objects and inspector fields that the game's scripts look up.
using System;
using System.Collections.Generic;
using System.Linq;
using Coffee.UIEffects;
using UnityEngine;
using UnityEngine.Android;
using UnityEngine.UI;

namespace Player
{
    public static class Scene
    {
        /// <summary>
        /// Every run reports this same device id, where each real device reports its own.
        /// </summary>
        public const string DeviceId = "device-0001";

        // Creates the object at path below parent (the missing ones on the way too) and adds the components.
        static GameObject Node(Transform parent, string path, params Type[] components)
        {
            Transform t = parent;
            foreach (string name in path.Split('/'))
            {
                Transform child = t == null ? null : t.Find(name);
                if (child == null)
                {
                    child = new GameObject(name).transform;
                    if (t != null) child.SetParent(t, false);
                }
                t = child;
            }
            foreach (Type c in components) t.gameObject.AddComponent(c);
            return t.gameObject;
        }

        static T Add<T>(Transform parent, string path) where T : Component
        {
            return Node(parent, path, typeof(T)).GetComponent<T>();
        }

        static Text Label(Transform parent, string path, string text)
        {
            Text label = Add<Text>(parent, path);
            label.text = text;
            return label;
        }

        static Button Btn(Transform parent, string path, string text = null)
        {
            Button button = Node(parent, path, typeof(Image), typeof(Button)).GetComponent<Button>();
            if (text != null) Label(button.transform, "Text", text);
            return button;
        }

        static GameObject Inactive(GameObject go)
        {
            go.SetActive(false);
            return go;
        }

        static GameObject Prefab(string name, params Type[] components)
        {
            GameObject go = Node(null, name, components);
            Host.Prefab(go);
            return go;
        }

        static Sprite[] Sprites(string name, int count)
        {
            // These sprites carry only a name and no image, unlike Unity sprites; Sprites("QR", 3)
            // gives QR0, QR1 and QR2.
            return Enumerable.Range(0, count).Select(i => new Sprite(name + i)).ToArray();
        }

        static GameObject Resource(string path, params Type[] components)
        {
            // Registers the object under its full path so that Resources.Load finds it in memory,
            // where Unity loads assets from Resources folders; "Prefabs/Prop/PropIcon" gives an
            // object named PropIcon.
            GameObject go = Prefab(path.Substring(path.LastIndexOf('/') + 1), components);
            Host.AddResource(path, go);
            return go;
        }

        /// <summary>Builds the scene, sets the device and loads the scene (Awake and OnEnable run).</summary>
        public static GameMgr Build(string server, string dataPath, bool grant, IEnumerable<string> installed)
        {
            Host.Reset();
            Host.PersistentDataPath = dataPath;
            Host.DeviceId = DeviceId;
            if (grant) Host.GrantedPermissions.UnionWith(new[] { Permission.FineLocation, Permission.ExternalStorageWrite, "android.permission.READ_PHONE_STATE" });
            // Only the packages named with --installed count as installed: the emulated
            // getLaunchIntentForPackage returns an intent for these and null for any other, where
            // Android asks the real package manager.
            Host.InstalledPackages.UnionWith(installed);

            foreach (string world in new[] { "Fantast", "Xiuxian", "City" }) Resource("Prefabs/Effects/Bubble/" + world + "/Bubble");
            foreach (string icon in new[] { "FantastIocn", "XiuxianIcon", "CityIcon" }) Resource("Prefabs/Worlds/Icon/" + icon, typeof(SpriteRenderer), typeof(SquareBezierObj));
            Resource("Prefabs/Prop/PropIcon", typeof(Image), typeof(PropBezierObj));
            Resource("Prefabs/LingYuan/AbsorbsAnim/Absorb", typeof(Animator));
            Resource("Prefabs/LingYuan/Icon/LingYuanIcon", typeof(Image), typeof(PropBezierObj));

            GameObject mgr = new GameObject("GameMgr");
            mgr.AddComponent<HttpRequest>().serverUrl = server;
            mgr.AddComponent<ADMgr>();
            mgr.AddComponent<UmengMgr>();
            mgr.AddComponent<AAkitMgr>();
            mgr.AddComponent<ExperienceMgr>();
            mgr.AddComponent<ShareMgr>();
            GameMgr game = mgr.AddComponent<GameMgr>();
            game.eventSystem = mgr.AddComponent<UnityEngine.EventSystems.EventSystem>();
            game.TalentBorder = Sprites("TalentBorder", 5);

            Transform canvas = new GameObject("Canvas").transform;
            game.gra = canvas.gameObject.AddComponent<GraphicRaycaster>();
            GameObject webView = Prefab("WebView", typeof(UniWebView));
            game.GamePage = new[] { AdvicePage(canvas, webView), LoadingPage(canvas), StartPage(canvas, webView), TalentPage(canvas), PropertyPage(canvas), PlayingPage(canvas) };
            for (int i = 1; i < game.GamePage.Length; i++) game.GamePage[i].SetActive(false);
            game.HuManWin = Inactive(Node(canvas, "HuManWin", typeof(Image)));
            game.HuManLose = Inactive(Node(canvas, "HuManLose", typeof(Image)));
            CutToUi cutTo = Add<CutToUi>(canvas, "CutToPage");
            cutTo.CutToObj = new[] { Prefab("CutTo_City"), Prefab("CutTo_Fantasy"), Prefab("CutTo_XiuXian") };
            cutTo.PlayingObj = PlayingPrefab();
            game.CutToPage = Inactive(cutTo.gameObject);
            Node(canvas, "Sky/Cloud", typeof(Image));
            canvas.Find("Sky").gameObject.AddComponent<GyroscopeX>();
            GameObject exper = Inactive(ExperiencePage(canvas));

            UIMgr ui = Add<UIMgr>(canvas, "UI");
            ui.QuitText = Add<Text>(ui.transform, "QuitText");
            Inactive(ui.QuitText.gameObject);
            ui.LoadingPage = Inactive(Label(ui.transform, "Loading/Text", "加载中...").transform.parent.gameObject);
            ui.TalentTips = Inactive(Label(ui.transform, "TalentTips/Text", "请选择三个灵根").transform.parent.gameObject);
            ui.ExperPage = exper;
            ui.DebugWindow = Node(ui.transform, "DebugWindow", typeof(DebugUI));
            ui.LogText = Add<Text>(ui.DebugWindow.transform, "Log");
            Btn(ui.DebugWindow.transform, "Button", "清空");
            Btn(ui.DebugWindow.transform, "Button (1)", "关闭");
            ui.ModalPrefab = ModalPrefab();

            Host.LoadScene();
            return game;
        }

        static GameObject AdvicePage(Transform canvas, GameObject webView)
        {
            AdvicePageUI page = Add<AdvicePageUI>(canvas, "AdvicePage");
            page._webViewPrefab = webView;
            Transform t = page.transform;
            Node(t, "info_1", typeof(Image));
            Inactive(Node(t, "info_2"));
            Label(t, "info_2/tips/Text", "我们需要位置、存储和设备信息权限，请阅读并同意《用户协议》和《隐私政策》");
            Btn(t, "info_2/tips/btn_1", "《用户协议》");
            Btn(t, "info_2/tips/btn_2", "《隐私政策》");
            Btn(t, "info_2/tips/ctr/exit", "退出");
            Btn(t, "info_2/tips/ctr/sumbit", "同意");
            Node(t, "WebViewClass/Bg");
            return page.gameObject;
        }

        static GameObject LoadingPage(Transform canvas)
        {
            GameObject page = Node(canvas, "LoadingPage", typeof(LoadingUI));
            Add<Slider>(page.transform, "Loding/Slider");
            return page;
        }

        static GameObject StartPage(Transform canvas, GameObject webView)
        {
            LoginUI page = Add<LoginUI>(canvas, "StartPage");
            page._webViewPrefeb = webView;
            Transform t = page.transform;
            Btn(t, "Start/left", "开始人生");
            Btn(t, "Start/right", "人生重开");
            foreach (var (name, text) in new[] { ("Button", "生命之花"), ("Strengthen", "修仙"), ("Cinstell", "加群") })
            {
                Btn(t, name, text).GetComponent<Image>().color = new Color(1, 1, 1, 0);
            }
            Btn(t, "TextBox/Ctrl/AgrBtn", "用户协议");
            Btn(t, "TextBox/Ctrl/PriBtn", "隐私政策");
            Node(t, "webClass/Bg");
            return page.gameObject;
        }

        static GameObject TalentPrefab(string name)
        {
            GameObject row = Prefab(name);
            Node(row.transform, "Button", typeof(Image), typeof(Button), typeof(Animator), typeof(UIShiny));
            Add<Text>(row.transform, "Button/Text");
            return row;
        }

        static GameObject TalentPage(Transform canvas)
        {
            TalentUI page = Add<TalentUI>(canvas, "TalentPage");
            page.TalentPre = TalentPrefab("TalentPre");
            Node(page.transform, "Mask/TalentList/Viewport/Content");
            Btn(page.transform, "NextBtn", "下一步");
            return page.gameObject;
        }

        static GameObject PropertyPage(Transform canvas)
        {
            AttributeUI page = Add<AttributeUI>(canvas, "PropertyPage");
            page.TalentPreAll = TalentPrefab("TalentPreAll");
            Transform t = page.transform;
            Btn(t, "IntoLife/IntoLifeBtn", "投入人生");
            Btn(t, "Title/Back", "返回");
            Btn(t, "Attribute/AttributeBg/CanAttribute/Im_right/RandomAttBtn", "随机分配");
            Btn(t, "Attribute/AttributeBg/CanAttribute/Im_right/WatchAbsBtn", "看广告得属性点");
            Add<Text>(t, "Attribute/AttributeBg/CanAttribute/Im_lift/CanAttT");
            foreach (string icon in new[] { "Icon_power", "Icon_wit", "Icon_magic", "Icon_fam" })
            {
                string at = "Attribute/AttributeBg/Attribute/" + icon + "/Im_right/";
                Add<Text>(t, at + "NumBg/Num_Text/Text");
                Node(t, at + "Btn_min/MinBtn", typeof(Image), typeof(ButtonLongPress));
                Node(t, at + "Btn_add/AddBtn", typeof(Image), typeof(ButtonLongPress));
            }
            Node(t, "Mask/TalentList/Viewport/Content");
            return page.gameObject;
        }

        static GameObject PlayingPage(Transform canvas)
        {
            GameObject page = Node(canvas, "PlayingPage");
            Node(page.transform, "StartPoint").transform.localPosition = new Vector3(0, -600, 0);
            Node(page.transform, "CurvePoint").transform.localPosition = new Vector3(0, 200, 0);
            return page;
        }

        static GameObject MsgPrefab(string name)
        {
            GameObject card = Prefab(name);
            Transform t = card.transform;
            Add<Text>(t, "Text/Title");
            Add<Text>(t, "Text/Content");
            Btn(Inactive(Node(t, "Has")).transform, "Button", "作者");
            Add<Text>(Inactive(Node(t, "ForAuthor")).transform, "Text");
            Toggle like = Add<Toggle>(t, "ForAuthor/Ctrl/Zan/Like");
            Toggle dislike = Add<Toggle>(t, "ForAuthor/Ctrl/Cai/DisLike");
            Add<Text>(like.transform, "Label");
            Add<Text>(dislike.transform, "Label");
            card.AddComponent<MsgClassBtnCtrl>().Toggles = new[] { like, dislike };
            return card;
        }

        static GameObject PlayingPrefab()
        {
            GameObject root = Prefab("PlayingUI");
            Transform t = root.transform;
            foreach (string stat in new[] { "str", "wit", "mag", "fam", "phy", "lick", "agi", "charm" }) Add<Text>(t, "Title/" + stat + "/Num");
            Node(t, "Content/ScrollView", typeof(ScrollRect));
            Node(t, "Content/ScrollView/Viewport/Content");
            GameObject end = Inactive(Node(t, "Content/EndView"));
            Btn(end.transform, "Btn_1", "人生总结");
            Btn(end.transform, "Btn_2", "再来一次");
            Label(Node(t, "Clcik_bg", typeof(Image)).transform, "Text", "点击继续");
            PlayingUI playing = root.AddComponent<PlayingUI>();
            playing._msgClass = MsgPrefab("MsgClass");
            playing._msgClass_btn = MsgPrefab("MsgClass_Btn");
            Transform choice = playing._msgClass_btn.transform;
            Btn(choice, "Ctrl/Yes_Btn", "");
            Btn(choice, "Ctrl/No_Btn", "");
            Label(Inactive(Node(choice, "Clicked_Text")).transform, "Text", "");
            playing._overGame = OverGamePrefab();
            playing.iconFly = Sprites("IconFly", 8);
            playing._worldBg = Sprites("WorldBg", 3);
            playing._worldReturn = Sprites("WorldReturn", 3);
            return root;
        }

        static GameObject OverGamePrefab()
        {
            GameObject root = Prefab("OverGame");
            OverGameSc over = root.AddComponent<OverGameSc>();
            over.QRs = Sprites("QR", 3);
            over.QRtext = Sprites("QRText", 3);
            Transform bg = Node(root.transform, "OverBg", typeof(Image)).transform;
            Node(bg, "WinIm", typeof(Image));
            Add<Text>(Node(bg, "LoseIm", typeof(Image)).transform, "DeathAge");
            Add<Text>(bg, "OverText");
            Btn(bg, "ReturnBtn", "返回");
            Node(bg, "QR/QRText", typeof(Image));
            bg.Find("QR").gameObject.AddComponent<Image>();
            Add<Text>(Inactive(Node(bg, "ShareText")).transform, "Text");
            Btn(bg, "Box/WechatBtn", "微信");
            Btn(bg, "Box/QQBtn", "QQ");
            return root;
        }

        static GameObject ExperiencePage(Transform canvas)
        {
            GameObject page = Node(canvas, "ExperiencePage");
            Transform t = page.transform;
            Btn(t, "Title/ReturnUpBtn", "返回");
            Add<Text>(t, "Title/UnusedExperience");
            Add<Text>(t, "Title/UsedAttribute/Text");
            Add<Text>(t, "BodyAndAttribute/BodyImAndAni/Garde/Text");
            Node(t, "BodyAndAttribute/BodyImAndAni/InstantiateAni");
            foreach (string name in new[] { "PowerButton", "WisdomButton", "PhysiqueButton", "FamilyButton" }) Btn(t, "BodyAndAttribute/" + name, "");
            Add<Slider>(t, "ProgressBarAndText/ProgressBar");
            Add<Text>(t, "ProgressBarAndText/ProgressBar/ShowText");
            Add<Text>(t, "ProgressBarAndText/ResetText/Image/Text");
            Add<Text>(t, "ProgressBarAndText/ResetText/Text");
            Btn(t, "UnderButton/ResetExperience", "重置");
            Btn(t, "UnderButton/SoulAttBtn", "灵魂天赋");
            Node(t, "UnderButton/UpgradeExpBtn", typeof(Image), typeof(ButtonLongPress));
            page.AddComponent<ExperienceUI>();
            return page;
        }

        static GameObject ModalPrefab()
        {
            GameObject root = Prefab("Modal");
            Transform t = root.transform;
            Node(t, "Bg", typeof(Image));
            Node(t, "Bg/Title", typeof(Text), typeof(Outline));
            Add<Text>(t, "Bg/Content");
            Node(t, "Bg/Content/Image", typeof(Image));
            Btn(t, "Bg/LeftBtn", "领取");
            Btn(t, "Bg/RightBtn", "三倍领取");
            ModlUI modal = root.AddComponent<ModlUI>();
            modal._citySprites = Sprites("City", 3).ToList();
            modal._fantasySprites = Sprites("Fantasy", 3).ToList();
            modal._xiuXianSprites = Sprites("XiuXian", 3).ToList();
            modal._mulSprites = Sprites("Mul", 3).ToList();
            return root;
        }
    }
}
