/*
 * Drives the play screen of a text story game. OnEnable shows the opening record from
 * MsgInfo.resetMsg[0]. After that, each accepted tap in OnPointerClick either resends the last
 * request or calls GetJsonData, which fills the shared request from the opening record or from the
 * last reply and posts it. The callback built in HttpInit parses the reply and passes it to
 * RenderList and RenderToData, which clone a plain or two-choice entry into the scroll list and
 * refresh the eight stat labels; it then appends the reply to MsgInfo.resetMsg and has
 * DataComparison fly an icon toward each stat that changed. _isTouch, _isResend and a 0.25 s
 * cooldown gate the taps, while a death or win reply shows the end view whose buttons lead to
 * EndBtn or AnalyseBtn.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using System;
using ByteDance.Union;
using LitJson;
using UnityEngine.SceneManagement;

public class PlayingUI : MonoBehaviour, IPointerClickHandler
{
    /// <summary>
    /// Template for a plain story entry. Its Text children are written first, then the object is
    /// cloned, so each clone keeps the text it was given.
    /// </summary>
    public GameObject _msgClass;
    /// <summary>
    /// Template for an entry with Yes and No buttons, filled and cloned the same way as _msgClass.
    /// </summary>
    public GameObject _msgClass_btn;

    /// <summary>
    /// Prefab that AnalyseBtn clones under this page and skins by world.
    /// </summary>
    public GameObject _overGame;

    /// <summary>
    /// One sprite per stat, in the order DataComparison passes them: str, wit, mag, fam, phy, lick,
    /// agi, charm map to slots 0 to 7.
    /// </summary>
    public Sprite[] iconFly = new Sprite[8];
    /// <summary>
    /// Indexed by WorldIndex - 1 in AnalyseBtn, so worlds 1 to 3 need at least three entries here
    /// and in _worldReturn.
    /// </summary>
    public Sprite[] _worldBg;
    public Sprite[] _worldReturn;

    GameObject _titleClass;
    GameObject _contentClass;
    GameObject _click_bg;
    ScrollRect _scrollView;
    RectTransform _rectTransform;
    GameObject _endView;
    GameObject _scrollContent;
    GameObject _ctrlView, _clicked_Text;
    Text _msgClass_title;
    Text _msgClass_content;
    Text _msgClass_btn_title;
    Text _msgClass_btn_content;
    Text _msgClass_btn_yes_text;
    Text _msgClass_btn_no_text;
    Text _str, _wit, _mag, _fam, _phy, _luck, _agi, _charm;

    /// <summary>
    /// Last stat values an icon was flown for. InitFirstList seeds them from the opening record,
    /// and DataComparison updates each one when it changes, so an icon flies only for the
    /// difference since the last reply.
    /// </summary>
    int _strD, _witD, _magD, _famD, _phyD, _luckD, _agiD, _charmD;
    //开始位置
    Transform strPos;
    //曲线中心点
    Transform curPos;

    Text _author;
    GameObject _dropDown;

    /// <summary>
    /// Seconds since the last banner roll, reset every 3 s. _isShow stays true while a banner is
    /// up, so only one banner can be running at a time.
    /// </summary>
    float _bannerTime = 0;
    bool _isShow = false;

    /// <summary>
    /// True from OnEnable until the first tap, so only that tap builds the request from the opening
    /// record.
    /// </summary>
    bool isBegin = true;

    /// <summary>
    /// Gate for OnPointerClick. It is cleared while a request is in flight, while a choice is
    /// waiting and after the game ends, and set again by the reply callback or a button click.
    /// </summary>
    bool _isTouch = false;
    /// <summary>
    /// Set when a request fails or its reply can't be used; the next tap sends that request again.
    /// </summary>
    bool _isResend = false;
    /// <summary>
    /// Age expected for the next entry, which is the previous year + 1. RenderToData shows an age
    /// prefix only when a reply's years matches it.
    /// </summary>
    int localYears = 0;
    /// <summary>
    /// Created on each enable and destroyed on disable. RenderList fills and opens it at the end of
    /// a game.
    /// </summary>
    private ModlUI _Modal;

    /// <summary>
    /// HttpInit and TalentCallback run first so both callbacks exist before any request is sent.
    /// The Find paths, including "lick" and "Clcik_bg", must match the child names exactly as
    /// written, or the lookup fails here.
    /// </summary>
    void Awake()
    {
        HttpInit();
        TalentCallback();
        _titleClass = transform.Find("Title").gameObject;
        _contentClass = transform.Find("Content").gameObject;
        _scrollView = _contentClass.transform.Find("ScrollView").GetComponent<ScrollRect>();
        _rectTransform = _contentClass.transform.Find("ScrollView").GetComponent<RectTransform>();
        _scrollContent = _contentClass.transform.Find("ScrollView/Viewport/Content").gameObject;
        _msgClass_title = _msgClass.transform.Find("Text/Title").GetComponent<Text>();
        _msgClass_content = _msgClass.transform.Find("Text/Content").GetComponent<Text>();
        _msgClass_btn_title = _msgClass_btn.transform.Find("Text/Title").GetComponent<Text>();
        _msgClass_btn_content = _msgClass_btn.transform.Find("Text/Content").GetComponent<Text>();
        _msgClass_btn_yes_text = _msgClass_btn.transform.Find("Ctrl/Yes_Btn/Text").GetComponent<Text>();
        _msgClass_btn_no_text = _msgClass_btn.transform.Find("Ctrl/No_Btn/Text").GetComponent<Text>();
        _endView = _contentClass.transform.Find("EndView").gameObject;
        _endView.transform.Find("Btn_2").GetComponent<Button>().onClick.AddListener(EndBtn);
        _endView.transform.Find("Btn_1").GetComponent<Button>().onClick.AddListener(AnalyseBtn);

        _str = _titleClass.transform.Find("str/Num").GetComponent<Text>();
        _wit = _titleClass.transform.Find("wit/Num").GetComponent<Text>();
        _mag = _titleClass.transform.Find("mag/Num").GetComponent<Text>();
        _fam = _titleClass.transform.Find("fam/Num").GetComponent<Text>();
        _phy = _titleClass.transform.Find("phy/Num").GetComponent<Text>();
        _luck = _titleClass.transform.Find("lick/Num").GetComponent<Text>();
        _agi = _titleClass.transform.Find("agi/Num").GetComponent<Text>();
        _charm = _titleClass.transform.Find("charm/Num").GetComponent<Text>();

        _click_bg = transform.Find("Clcik_bg").gameObject;

        list = new List<RaycastResult>();

        // Both points are siblings under the parent. strPos is later replaced by the newest entry
        // so icons start near it, while curPos stays the curve's control point.
        strPos = transform.parent.Find("StartPoint");
        curPos = transform.parent.Find("CurvePoint");
    }

    /// <summary>
    /// Each enable resets the page for a fresh run. This assumes MsgInfo.resetMsg holds the opening
    /// record at index 0.
    /// </summary>
    void OnEnable()
    {
        // Invoke calls the method by name, so renaming OffCutTo would stop the transition page
        // from being hidden without any compile error.
        Invoke("OffCutTo", 2.0f);
        GameMgr.Instance.comingIndex = 0;
        // The opening entry must exist before taps are allowed, so it is rendered before _isTouch
        // is set.
        InitFirstList();
        _isTouch = true;
        isBegin = true;
        EventSystem.BannerClicked += BannerClicked;
        //加载广告
        ADMgr.Instance.LoadExpressBannerAd();
        // Fades the tap hint to zero alpha over 4 seconds.
        _click_bg.transform.Find("Text").GetComponent<Text>().DOFade(0, 4);

        _Modal = UIMgr.Instance.CreateModal();
    }

    /// <summary>
    /// Unsubscribes so a disabled page no longer reacts to banner clicks, and removes the modal
    /// created in OnEnable.
    /// </summary>
    void OnDisable()
    {
        EventSystem.BannerClicked -= BannerClicked;
        _Modal.DestroyModal(0);
    }


    /// <summary>
    /// Tap cooldown: _CdFlag becomes true once _CdValue passes 0.25 s, and an accepted tap resets
    /// both.
    /// </summary>
    bool _CdFlag = false;
    float _CdValue = 0;
    void Update()
    {
        OnPointCdTime();

        // Banners roll only while isBanan is set and no banner click has been counted. After one
        // click BannerAdShow is no longer 0 and rolling stops.
        if (GameMgr.Instance.isBanan)
        {
            if (GameMgr.Instance.BannerAdShow == 0)
            {
                BannerRange();
            }
        }
    }

    /// <summary>
    /// Raising BannerAdShow stops Update from calling BannerRange, then the current banner is
    /// removed.
    /// </summary>
    void BannerClicked()
    {
        GameMgr.Instance.BannerAdShow++;
        NativeAdManager.Instance().DestoryExpressAd(ADMgr.Instance.mExpressBannerAd.handle);
    }


    /// <summary>
    /// Every 3 s it draws 0 to 9 and shows a banner only on 5, about one chance in ten per check.
    /// For example, after 9 s with no hit there have been three draws. The timer resets after each
    /// check whether or not a banner was shown.
    /// </summary>
    void BannerRange()
    {
        _bannerTime += Time.deltaTime;
        if (_bannerTime >= 3)
        {
            int _rNum = UnityEngine.Random.Range(0, 10);
            if (_rNum == 5 && _isShow == false)
            {
                ADMgr.Instance.ShowExpressBannerAd();
                _isShow = true;
                StartCoroutine(DestroyBannerAD());
            }
            _bannerTime = 0;
        }
    }

    /// <summary>
    /// Keeps a shown banner for 10 s, destroys it, reloads after 1 s and then re-arms BannerRange
    /// after another 1 s. If no banner object exists, the coroutine ends at once and _isShow stays
    /// true, so BannerRange shows no more banners.
    /// </summary>
    IEnumerator DestroyBannerAD()
    {
        Debug.Log("卸载广告");

        if (ADMgr.Instance.mExpressBannerAd != null)
        {
            yield return new WaitForSeconds(10);

            NativeAdManager.Instance().DestoryExpressAd(ADMgr.Instance.mExpressBannerAd.handle);

            yield return new WaitForSeconds(1);

            ADMgr.Instance.LoadExpressBannerAd();

            yield return new WaitForSeconds(1);

            _isShow = false;
            _bannerTime = 0;
        }
    }

    /// <summary>
    /// Raycasts the screen point through GameMgr's graphic raycaster and returns the hits in a new
    /// list.
    /// </summary>
    private List<RaycastResult> GraphicRaycaster(Vector2 pos)
    {
        PointerEventData eventdata = new PointerEventData(GameMgr.Instance.eventSystem);
        eventdata.position = pos;
        List<RaycastResult> list = new List<RaycastResult>();
        GameMgr.Instance.gra.Raycast(eventdata, list);
        return list;
    }

    /// <summary>
    /// Scrolls to the bottom at once and again 0.1 s later, after the new entry has enlarged the
    /// content, so the view ends on the newest entry.
    /// </summary>
    IEnumerator UploadCanvas()
    {
        _scrollView.verticalNormalizedPosition = 0;
        yield return new WaitForSeconds(0.1f);
        _scrollView.verticalNormalizedPosition = 0;
    }


    //Http接口
    MainHttpListData _mainHttpListData;
    /// <summary>
    /// One request object reused for every turn. Fields a turn does not set, such as profession
    /// when the reply carries 0, keep their previous value.
    /// </summary>
    MainHttpRequestData _mainHttpRequestData;
    MainHttpListData mainHttpListData;
    /// <summary>
    /// Reply handler built in HttpInit and passed to every post to the main endpoint, including
    /// resends.
    /// </summary>
    Action<bool, string> actionRes;

    /// <summary>
    /// Fills _mainHttpRequestData and posts it. _isTouch stays false until actionRes runs, so no
    /// second request can be started by a tap meanwhile.
    /// </summary>
    public void GetJsonData(bool isBegin = false)
    {
        _isTouch = false;
        if (isBegin)
        {
            #region 初始化
            // The first turn is built from the opening record with optionId 0, since no choice has
            // been made yet.
            _mainHttpRequestData.id = MsgInfo.resetMsg[0].id;
            _mainHttpRequestData.optionId = 0;
            _mainHttpRequestData.time = Tools.GetTimeStamps();
            _mainHttpRequestData.sign = Tools.UserMd5(_mainHttpRequestData.time);
            // The first request asks for the year after the opening record. For example, opening
            // years 0 sends years 1, and localYears becomes 1.
            _mainHttpRequestData.years = MsgInfo.resetMsg[0].years + 1;
            localYears = MsgInfo.resetMsg[0].years + 1;
            _mainHttpRequestData.deviceId = SystemInfo.deviceUniqueIdentifier;
            _mainHttpRequestData.jump = MsgInfo.resetMsg[0].jump;
            _mainHttpRequestData.str = MsgInfo.resetMsg[0].str;
            _mainHttpRequestData.wit = MsgInfo.resetMsg[0].wit;
            _mainHttpRequestData.mag = MsgInfo.resetMsg[0].mag;
            _mainHttpRequestData.fam = MsgInfo.resetMsg[0].fam;
            _mainHttpRequestData.phy = MsgInfo.resetMsg[0].phy;
            _mainHttpRequestData.lick = MsgInfo.resetMsg[0].lick;
            _mainHttpRequestData.agi = MsgInfo.resetMsg[0].agi;
            _mainHttpRequestData.charm = MsgInfo.resetMsg[0].charm;
            _mainHttpRequestData.branYears = GameMgr.Instance.BranYearsList.data;

            // A profession of 0 means none, so the request keeps whatever profession it already
            // had.
            if (MsgInfo.resetMsg[0].profession != 0)
            {
                _mainHttpRequestData.profession = MsgInfo.resetMsg[0].profession;
            }

            // Talent ids collect in the shared static TalentListId._talentListId, and the whole
            // list is sent each turn. EndBtn is what empties it.
            if (MsgInfo.resetMsg[0].istalentId != 0)
            {
                TalentListId._talentListId.Add(MsgInfo.resetMsg[0].istalentId);
            }

            _mainHttpRequestData.tanlen = TalentListId._talentListId;
            #endregion

            HttpRequest.Instance.HttpPost("https://api.lifestory.example/app/main", _mainHttpRequestData, actionRes);
        }
        else
        {
            //回去传职业ID
            if (_mainHttpListData.data.profession != 0)
            {
                _mainHttpRequestData.profession = _mainHttpListData.data.profession;
            }

            // On a main-line reply that is not a side-branch end, a pid of 1 makes the entry its
            // own parent, while any other pid is passed on. A side entry or side-branch end
            // instead takes the opening record's id as pid.
            if (_mainHttpListData.data.ismain == 1 && _mainHttpListData.data.type != 3)
            {
                if (_mainHttpListData.data.pid == 1)
                {
                    _mainHttpRequestData.id = _mainHttpListData.data.id;
                    _mainHttpRequestData.pid = _mainHttpListData.data.id;
                }

                else
                {
                    _mainHttpRequestData.id = _mainHttpListData.data.id;
                    _mainHttpRequestData.pid = _mainHttpListData.data.pid;
                }
            }

            else
            {
                _mainHttpRequestData.id = _mainHttpListData.data.id;
                _mainHttpRequestData.pid = MsgInfo.resetMsg[0].id;
                _mainHttpRequestData.mainId = MsgInfo.resetMsg[0].id;
            }


            _mainHttpRequestData.mainId = MsgInfo.resetMsg[0].id;

            // A main-line reply always advances the request one year, for example 12 to 13. A side
            // reply with a jump reuses the reply's years, so 12 stays 12, while one without a jump
            // sends 12 + 1 = 13.
            if (_mainHttpListData.data.jump != null)
            {
                if (_mainHttpListData.data.ismain == 1)
                {
                    _mainHttpRequestData.years += 1;
                }

                else
                {
                    _mainHttpRequestData.years = _mainHttpListData.data.years;
                }
            }

            else
            {
                if (_mainHttpListData.data.ismain == 1)
                {
                    _mainHttpRequestData.years += 1;
                }

                else
                {
                    _mainHttpRequestData.years = _mainHttpListData.data.years + 1;
                }
            }

            _mainHttpRequestData.jump = _mainHttpListData.data.jump;
            // localYears is always the reply's years + 1, whatever the branch above chose for the
            // request.
            localYears = _mainHttpListData.data.years + 1;
            // After ClickBtnYes or ClickBtnNo this holds the picked option. Otherwise it is
            // whatever the reply itself carried.
            _mainHttpRequestData.optionId = _mainHttpListData.data.optionId;
            _mainHttpRequestData.time = Tools.GetTimeStamps();
            _mainHttpRequestData.sign = Tools.UserMd5(_mainHttpRequestData.time);
            _mainHttpRequestData.deviceId = SystemInfo.deviceUniqueIdentifier;
            _mainHttpRequestData.isProfession = _mainHttpListData.data.isProfession;
            _mainHttpRequestData.branYears = GameMgr.Instance.BranYearsList.data;

            if (_mainHttpListData.data.istalentId!=0)
            {
                TalentListId._talentListId.Add(_mainHttpListData.data.istalentId);
            }



            // The stats sent back are the reply's current ones, so the server continues from them.
            _mainHttpRequestData.tanlen = TalentListId._talentListId;
            _mainHttpRequestData.wit = _mainHttpListData.data.wit;
            _mainHttpRequestData.str = _mainHttpListData.data.str;
            _mainHttpRequestData.mag = _mainHttpListData.data.mag;
            _mainHttpRequestData.fam = _mainHttpListData.data.fam;
            _mainHttpRequestData.phy = _mainHttpListData.data.phy;
            _mainHttpRequestData.lick = _mainHttpListData.data.lick;
            _mainHttpRequestData.agi = _mainHttpListData.data.agi;
            _mainHttpRequestData.charm = _mainHttpListData.data.charm;

            HttpRequest.Instance.HttpPost("https://api.lifestory.example/app/main", _mainHttpRequestData, actionRes);
        }
    }

    /// <summary>
    /// Builds actionRes. On success the order is parse, re-enable taps, render, append to
    /// MsgInfo.resetMsg and then animate stats. A render exception therefore skips the append and
    /// the animation.
    /// </summary>
    private void HttpInit()
    {
        // An empty body, a network error or a reply that fails to parse or render re-enables taps,
        // and the next tap sends the same request again.
        actionRes = (isError, res) =>
        {
            Debug.Log(res);
            // An empty body counts as a failure. The stored request is left untouched so the
            // resend posts it again.
            if (res == "")
            {
                Debug.Log(res + "----------");
                _isResend = true;
                _isTouch = true;
                return;
            }

            if (!isError)
            {
                try
                {
                    _mainHttpListData = JsonMapper.ToObject<MainHttpListData>(res);
                    // Taps are re-enabled before rendering so RenderList and RenderToData can
                    // clear them again for a choice or the end of the game.
                    _isTouch = true;
                    RenderList(_mainHttpListData);
                    // The reply joins the history only after it rendered without throwing.
                    MsgInfo.resetMsg.Add(_mainHttpListData.data);
                    DataComparison(_mainHttpListData);
                }
                catch (Exception e)
                {
                    Debug.Log(e);
                    _isResend = true;
                    _isTouch = true;
                }
            }

            else
            {
                Debug.Log("请求异常");
                _isResend = true;
                _isTouch = true;
            }
        };
    }

    /// <summary>
    /// Dispatches on the reply's type: 0 is a normal entry, 1 is death, 2 is victory and 3 ends a
    /// side branch. Any other value renders nothing, and taps stay enabled.
    /// </summary>
    void RenderList(MainHttpListData data)
    {
        switch (data.data.type)
        {
            case 0:
                RenderToData(data);
                break;
            case 1:
                Debug.Log("玩家死亡，游戏结束");
                // The lose overlay is hidden again by OffHuManEnd 2.5 s later.
                GameMgr.Instance.HuManLose.SetActive(true);
                Invoke("OffHuManEnd", 2.5f);
                RenderToData(data);
                _isTouch = false;
                _endView.SetActive(true);
                _click_bg.SetActive(false);
                // Raises the scroll view's bottom edge to 150 so the end buttons have room below
                // the list.
                _rectTransform.offsetMin = new Vector2(50, 150);
                // Hands the age and ending text to OverGameSc through its static fields for the
                // game-over screen.
                OverGameSc.age = data.data.years;
                OverGameSc.overGameContent = data.data.tag;
                OverGameSc.gameOverJudgment = true;
                OverGameSc.victoryJudgment = false;
                StartCoroutine(UploadCanvas());
                _Modal._titleValue = data.data.tag;
                // The modal shows the ending text as its title and the score from GetExp as its
                // content.
                _Modal._contentValue = GetExp();
                _Modal.OpenModal();
                break;
            // Victory uses the reply's content rather than its tag, and it does not set
            // OverGameSc.age.
            case 2:
                Debug.Log("游戏胜利通过");
                RenderToData(data);
                _isTouch = false;
                GameMgr.Instance.HuManWin.SetActive(true);
                Invoke("OffHuMan", 2.5f);
                _endView.SetActive(true);
                _click_bg.SetActive(false);
                _rectTransform.offsetMin = new Vector2(50, 150);
                OverGameSc.gameOverJudgment = true;
                OverGameSc.victoryJudgment = true;
                OverGameSc.overGameContent = data.data.content;
                StartCoroutine(UploadCanvas());
                _Modal._titleValue = data.data.content;
                _Modal._contentValue = GetExp();
                _Modal.OpenModal();
                break;
            // A side-branch end renders like a normal entry. GetJsonData then uses type 3 to route
            // the next request back under the opening record.
            case 3:
                Debug.Log("支线结束");
                RenderToData(data);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 渲染界面
    /// </summary>
    void RenderToData(MainHttpListData data)
    {
        #region 渲染界面
        // An entry is a choice only when both options are present. If either is null, it renders
        // as a plain entry.
        if (data.data.yes != null && data.data.no != null)
        {
            // The age shows only for the expected year. For example, with localYears 13 a reply of
            // years 13 shows the age, while a reply of 12 leaves the title as a blank space.
            if (data.data.years != localYears)
            {
                _msgClass_btn_title.text = " ";
            }

            else
            {
                _msgClass_btn_title.text = data.data.years.ToString() + "岁：";
            }

            // The texts go on the template before Instantiate, so the clone copies them and the
            // template holds the latest choice.
            _msgClass_btn_content.text = data.data.content.ToString();
            _msgClass_btn_yes_text.text = data.data.yes.content;
            _msgClass_btn_no_text.text = data.data.no.content;
            // Taps stay blocked until a Yes or No button is clicked.
            _isTouch = false;
            GameObject btnGame = Instantiate(_msgClass_btn, _scrollContent.transform);
            MsgClassBtnCtrl btnCtrl = btnGame.GetComponent<MsgClassBtnCtrl>();
            // A non-empty author turns on the like and dislike panel for this node, seeded with
            // its counts and the player's previous votes.
            if (data.data.author != "")
            {
                btnCtrl.islike = data.data.islike;
                btnCtrl.isdislike = data.data.isdislike;
                btnCtrl._has.gameObject.SetActive(true);//节点
                btnCtrl._id = data.data.id; //对应节点剧情
                btnCtrl._authorText.text = "来自制作者：" + data.data.author;
                btnCtrl._disLikeNum.text = data.data.dislike.ToString();
                btnCtrl._likeNum.text = data.data.like.ToString();
            }
            // Icons for this reply start near the newest entry.
            strPos = btnGame.transform;
            btnGame.transform.Find("Ctrl/Yes_Btn").GetComponent<Button>().onClick.AddListener(ClickBtnYes);
            btnGame.transform.Find("Ctrl/No_Btn").GetComponent<Button>().onClick.AddListener(ClickBtnNo);
            // Only the newest card's controls are kept, and ClickBtnYes and ClickBtnNo act on
            // these.
            _ctrlView = btnGame.transform.Find("Ctrl").gameObject;
            _clicked_Text = btnGame.transform.Find("Clicked_Text").gameObject;
            _ctrlView.SetActive(true);
            _clicked_Text.SetActive(false);
        }

        else
        {
            // A plain entry shows its own years when they match the expected age. Otherwise a
            // main-line entry shows the request's years and a side entry shows no age.
            if (data.data.years == localYears)
            {
                _msgClass_title.text = data.data.years.ToString() + "岁：";
            }

            else if (data.data.ismain == 1)
            {
                _msgClass_title.text = _mainHttpRequestData.years.ToString() + "岁：";
            }

            else
            {
                _msgClass_title.text = " ";
            }

            _msgClass_content.text = data.data.content.ToString();
            GameObject Games = Instantiate(_msgClass, _scrollContent.transform);
            MsgClassBtnCtrl commonCtrl = Games.GetComponent<MsgClassBtnCtrl>();
            if (data.data.author != "")
            {
                commonCtrl.islike = data.data.islike;
                commonCtrl.isdislike = data.data.isdislike;
                commonCtrl._has.gameObject.SetActive(true);//节点
                commonCtrl._id = data.data.id; //对应节点剧情
                commonCtrl._authorText.text = "来自制作者：" + data.data.author;
                commonCtrl._disLikeNum.text = data.data.dislike.ToString();
                commonCtrl._likeNum.text = data.data.like.ToString();
            }
            strPos = Games.transform;
        }
        // Labels are set straight from the reply. DataComparison later animates only the values
        // that changed.
        _str.text = data.data.str.ToString();
        _wit.text = data.data.wit.ToString();
        _mag.text = data.data.mag.ToString();
        _fam.text = data.data.fam.ToString();
        _phy.text = data.data.phy.ToString();
        _luck.text = data.data.lick.ToString();
        _agi.text = data.data.agi.ToString();
        _charm.text = data.data.charm.ToString();
        StartCoroutine(UploadCanvas());
        #endregion
    }

    /// <summary>
    /// Renders the opening record as the first plain entry and seeds the stat baselines. It must
    /// run before the first DataComparison call.
    /// </summary>
    void InitFirstList()
    {
        _msgClass_title.text = MsgInfo.resetMsg[0].years.ToString() + "岁：";
        _msgClass_content.text = MsgInfo.resetMsg[0].content.ToString();
        _str.text = MsgInfo.resetMsg[0].str.ToString();
        _wit.text = MsgInfo.resetMsg[0].wit.ToString();
        _mag.text = MsgInfo.resetMsg[0].mag.ToString();
        _fam.text = MsgInfo.resetMsg[0].fam.ToString();
        _phy.text = MsgInfo.resetMsg[0].phy.ToString();
        _luck.text = MsgInfo.resetMsg[0].lick.ToString();
        _agi.text = MsgInfo.resetMsg[0].agi.ToString();
        _charm.text = MsgInfo.resetMsg[0].charm.ToString();

        GameObject Games = Instantiate(_msgClass, _scrollContent.transform);
        MsgClassBtnCtrl commonCtrl = Games.GetComponent<MsgClassBtnCtrl>();
        if (MsgInfo.resetMsg[0].author != "")
        {
            commonCtrl._has.gameObject.SetActive(true);//节点
            commonCtrl._id = MsgInfo.resetMsg[0].id; //对应节点剧情
            commonCtrl._authorText.text = "来自制作者：" + MsgInfo.resetMsg[0].author;
            commonCtrl._disLikeNum.text = MsgInfo.resetMsg[0].dislike.ToString();
            commonCtrl._likeNum.text = MsgInfo.resetMsg[0].like.ToString();
        }

        // Without these baselines, the first reply would animate the full stat values instead of
        // the change.
        _strD = MsgInfo.resetMsg[0].str;
        _witD = MsgInfo.resetMsg[0].wit;
        _magD = MsgInfo.resetMsg[0].mag;
        _famD = MsgInfo.resetMsg[0].fam;
        _phyD = MsgInfo.resetMsg[0].phy;
        _luckD = MsgInfo.resetMsg[0].lick;
        _agiD = MsgInfo.resetMsg[0].agi;
        _charmD = MsgInfo.resetMsg[0].charm;
    }

    /// <summary>
    /// 按钮点击处理
    /// </summary>
    void ClickBtnYes()
    {
        _mainHttpListData.data.optionId = _mainHttpListData.data.yes.optionId;
        _ctrlView.SetActive(false);
        _clicked_Text.SetActive(true);
        _clicked_Text.transform.Find("Text").GetComponent<Text>().text = _mainHttpListData.data.yes.content;
        // GetJsonData clears _isTouch again at once, so taps stay off until the reply arrives.
        _isTouch = true;
        GetJsonData();
    }


    /// <summary>
    /// Same as ClickBtnYes, with the No option.
    /// </summary>
    void ClickBtnNo()
    {
        _mainHttpListData.data.optionId = _mainHttpListData.data.no.optionId;
        _ctrlView.SetActive(false);
        _clicked_Text.SetActive(true);
        _clicked_Text.transform.Find("Text").GetComponent<Text>().text = _mainHttpListData.data.no.content;
        _isTouch = true;
        GetJsonData();
    }

    /// <summary>
    /// Ends the run: it clears the static history and talent caches, destroys the entries and this
    /// page, reports to the talent endpoint, and sets the game state back to Start.
    /// </summary>
    void EndBtn()
    {
        GameMgr.Instance.HuManLose.SetActive(false);
        GameMgr.Instance.HuManWin.SetActive(false);
        //清緩存
        MsgInfo._talentData.Clear();
        MsgInfo.resetMsg.Clear();
        mainHttpListData.data = null;
        TalentListId._talentListId.Clear();
        // Destroy takes effect at the end of the frame, so childCount does not shrink during the
        // loop and every entry gets removed.
        for (int i = 0; i < _scrollContent.transform.childCount; i++)
        {
            Destroy(_scrollContent.transform.GetChild(i).gameObject);
        }

        // The page object is only marked for destruction, so the rest of this method still runs in
        // this frame.
        Destroy(this.gameObject);
        PostTalentList();
        // Run on ADMgr, which outlives this page, so the banner is still destroyed and reloaded.
        ADMgr.Instance.StartCoroutine(DestroyBannerAD());
        // comingIndex is counted up here, while OnEnable resets it to 0.
        GameMgr.Instance.comingIndex++;
        GameMgr.Instance.AllList = 0;
        GameMgr.Instance._gameStates = Tools.GameStates.Start;
    }

    /// <summary>
    /// Posts to the talent endpoint with id 1, a timestamp and the sign derived from that
    /// timestamp. TalentAc handles the reply.
    /// </summary>
    void PostTalentList()
    {
        HttpData _httpData = new HttpData();
        _httpData.id = 1;
        _httpData.time = Tools.GetTimeStamps();
        _httpData.sign = Tools.UserMd5(_httpData.time);
        HttpRequest.Instance.HttpPost("https://api.lifestory.example/app/talent", _httpData, TalentAc);
    }

    Action<bool, string> TalentAc;
    /// <summary>
    /// On success it logs the body and, unless it is empty, parses it into a TalentHttpData. On
    /// failure it logs the error text.
    /// </summary>
    void TalentCallback()
    {
        TalentAc = (isError, str) =>
        {
            if (!isError)
            {
                Debug.Log(str);
                if (str == "")
                {
                    return;
                }

                TalentHttpData talent = JsonMapper.ToObject<TalentHttpData>(str);
                return;
            }

            else
            {
                Debug.Log("请求异常:" + str);
            }
        };
    }

    /// <summary>
    /// Hides both overlays and opens the game-over screen as a child of this page.
    /// </summary>
    void AnalyseBtn()
    {
        GameMgr.Instance.HuManLose.SetActive(false);
        GameMgr.Instance.HuManWin.SetActive(false);
        GameObject _GameOver = Instantiate(_overGame, transform);
        // Worlds 1 to 3 use slots 0 to 2 for the background and return button, and world 2 also
        // turns the text black. Any other WorldIndex keeps the prefab's look.
        switch (GameMgr.Instance.WorldIndex)
        {
            case 1:
                _GameOver.transform.Find("OverBg").GetComponent<Image>().sprite = _worldBg[0];
                _GameOver.transform.Find("OverBg/ReturnBtn").GetComponent<Image>().sprite = _worldReturn[0];
                break;
            case 2:
                _GameOver.transform.Find("OverBg").GetComponent<Image>().sprite = _worldBg[1];
                _GameOver.transform.Find("OverBg/OverText").GetComponent<Text>().color = UnityEngine.Color.black;
                _GameOver.transform.Find("OverBg/ReturnBtn").GetComponent<Image>().sprite = _worldReturn[1];
                break;
            case 3:
                _GameOver.transform.Find("OverBg").GetComponent<Image>().sprite = _worldBg[2];
                _GameOver.transform.Find("OverBg/ReturnBtn").GetComponent<Image>().sprite = _worldReturn[2];
                break;
        }
    }

    //多次点击
    private List<RaycastResult> list;
    /// <summary>
    /// A tap counts only when taps are enabled and the cooldown has passed. After a failure it
    /// posts the stored request as is, with the same timestamp and sign; otherwise it builds the
    /// next one.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if (_isTouch && _CdFlag)
        {
            if (_isResend)
            {
                _isResend = false;
                _isTouch = false;
                HttpRequest.Instance.HttpPost("https://api.lifestory.example/app/main", _mainHttpRequestData, actionRes);
            }
            else
            {
                // isBegin is true only for the first tap after OnEnable, so this builds the
                // opening request once.
                GetJsonData(isBegin);
                isBegin = false;
            }
            _CdFlag = false;
            _CdValue = 0;
        }
    }


    /// <summary>
    /// Called every frame from Update, it re-arms taps after just over 0.25 s. For example, two
    /// taps 0.1 s apart accept only the first.
    /// </summary>
    private void OnPointCdTime()
    {
        if (_CdFlag == false)
        {
            _CdValue += Time.deltaTime;
            if (_CdValue > 0.25f)
            {
                _CdFlag = true;
            }
        }
    }

    /// <summary>
    /// For each changed stat it takes the difference, moves the baseline and flies that stat's icon
    /// to its label. Icon indexes 1 to 8 follow the stat order.
    /// </summary>
    void DataComparison(MainHttpListData dataComparison)
    {
        // Nothing changed, so no icons fly.
        if (_strD == dataComparison.data.str && _witD == dataComparison.data.wit && _magD == dataComparison.data.mag && _famD == dataComparison.data.fam && _phyD == dataComparison.data.phy && _luckD == dataComparison.data.lick && _agiD == dataComparison.data.agi && _charmD == dataComparison.data.charm)
        {
            return;
        }

        if (_strD != dataComparison.data.str)
        {
            // For example, a baseline of 5 and a reply of 8 give 3, the baseline becomes 8 and
            // icon 1 flies to the str label.
            int _valueC = dataComparison.data.str - _strD;
            _strD = dataComparison.data.str;
            Vector3 _endPos = GetEndPos(transform.Find("Title/str/Num").position);
            InsAni(_valueC, _endPos, 1);
        }

        if (_witD != dataComparison.data.wit)
        {
            int _valueC = dataComparison.data.wit - _witD;
            _witD = dataComparison.data.wit;
            Vector3 _endPos = GetEndPos(transform.Find("Title/wit/Num").position);
            InsAni(_valueC, _endPos, 2);
        }

        if (_magD != dataComparison.data.mag)
        {
            int _valueC = dataComparison.data.mag - _magD;
            _magD = dataComparison.data.mag;
            Vector3 _endPos = GetEndPos(transform.Find("Title/mag/Num").position);
            InsAni(_valueC, _endPos, 3);
        }

        if (_famD != dataComparison.data.fam)
        {
            int _valueC = dataComparison.data.fam - _famD;
            _famD = dataComparison.data.fam;
            Vector3 _endPos = GetEndPos(transform.Find("Title/fam/Num").position);
            InsAni(_valueC, _endPos, 4);
        }

        if (_phyD != dataComparison.data.phy)
        {
            int _valueC = dataComparison.data.phy - _phyD;
            _phyD = dataComparison.data.phy;
            Vector3 _endPos = GetEndPos(transform.Find("Title/phy/Num").position);
            InsAni(_valueC, _endPos, 5);
        }

        if (_luckD != dataComparison.data.lick)
        {
            int _valueC = dataComparison.data.lick - _luckD;
            _luckD = dataComparison.data.lick;
            Vector3 _endPos = GetEndPos(transform.Find("Title/lick/Num").position);
            InsAni(_valueC, _endPos, 6);
        }

        if (_agiD != dataComparison.data.agi)
        {
            int _valueC = dataComparison.data.agi - _agiD;
            _agiD = dataComparison.data.agi;
            Vector3 _endPos = GetEndPos(transform.Find("Title/agi/Num").position);
            InsAni(_valueC, _endPos, 7);
        }

        if (_charmD != dataComparison.data.charm)
        {
            int _valueC = dataComparison.data.charm - _charmD;
            _charmD = dataComparison.data.charm;
            Vector3 _endPos = GetEndPos(transform.Find("Title/charm/Num").position);
            InsAni(_valueC, _endPos, 8);
        }
    }

    /// <summary>
    /// Spawns the world's icon prefab from Resources as a child of this page and sets up its curve
    /// from a random start to endPos. Worlds other than 1 to 3 spawn nothing.
    /// </summary>
    void InsAni(int dataC, Vector3 endPos, int iconIndex)
    {
        GameObject _objAni;
        SquareBezierObj _Bezier;
        Vector3 _strPos;
        switch (GameMgr.Instance.WorldIndex)
        {
            case 1:
                _objAni = Instantiate(Resources.Load("Prefabs/Worlds/Icon/FantastIocn") as GameObject, transform);
                _strPos = RandomStrPos();
                _objAni.transform.position = _strPos;
                _Bezier = _objAni.GetComponent<SquareBezierObj>();
                _Bezier.startPos = _strPos;
                _Bezier.endPos = endPos;
                // The curve's control point is the CurvePoint marker's local position, the same
                // for every icon.
                _Bezier.cuPos = curPos.localPosition;
                _Bezier.world = 1;
                // iconFly is indexed by iconIndex - 1, so iconIndex must be 1 to 8 for the eight-slot
                // array.
                _objAni.GetComponent<SpriteRenderer>().sprite = iconFly[iconIndex - 1];
                break;
            case 2:
                _objAni = Instantiate(Resources.Load("Prefabs/Worlds/Icon/XiuxianIcon") as GameObject, transform);
                _strPos = RandomStrPos();
                _objAni.transform.position = _strPos;
                _Bezier = _objAni.GetComponent<SquareBezierObj>();
                _Bezier.startPos = _strPos;
                _Bezier.endPos = endPos;
                _Bezier.cuPos = curPos.localPosition;
                _Bezier.world = 2;
                _objAni.GetComponent<SpriteRenderer>().sprite = iconFly[iconIndex - 1];
                break;
            case 3:
                _objAni = Instantiate(Resources.Load("Prefabs/Worlds/Icon/CityIcon") as GameObject, transform);
                _strPos = RandomStrPos();
                _objAni.transform.position = _strPos;
                _Bezier = _objAni.GetComponent<SquareBezierObj>();
                _Bezier.startPos = _strPos;
                _Bezier.endPos = endPos;
                _Bezier.cuPos = curPos.localPosition;
                _Bezier.world = 3;
                _objAni.GetComponent<SpriteRenderer>().sprite = iconFly[iconIndex - 1];
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// The start keeps the anchor's local y and z and spreads x by a quarter screen width. For
    /// example, with width 1080 and anchor x 0, x falls between -270 and 270. Screen.width / 4 is
    /// integer division.
    /// </summary>
    Vector3 RandomStrPos()
    {
        return new Vector3(UnityEngine.Random.Range(GetStrPos(strPos.position).x - Screen.width / 4, GetStrPos(strPos.position).x + Screen.width / 4), GetStrPos(strPos.position).y, GetStrPos(strPos.position).z);
    }

    /// <summary>
    /// Converts a world position into this page's local space. GetEndPos does the same conversion.
    /// </summary>
    public Vector3 GetStrPos(Vector3 worldStrPos)
    {
        return transform.InverseTransformPoint(worldStrPos);
    }

    public Vector3 GetEndPos(Vector3 worldEndPos)
    {
        return transform.InverseTransformPoint(worldEndPos);
    }

    /// <summary>
    /// Invoked by name 2.5 s after a win, and OffHuManEnd likewise after a death, so renaming
    /// either breaks those Invoke calls.
    /// </summary>
    void OffHuMan()
    {
        GameMgr.Instance.HuManWin.SetActive(false);
    }

    void OffHuManEnd()
    {
        GameMgr.Instance.HuManLose.SetActive(false);
    }

    /// <summary>
    /// Runs 2 s after enable. It hides the transition page and destroys everything placed under it.
    /// </summary>
    void OffCutTo()
    {
        GameMgr.Instance.CutToPage.SetActive(false);
        for (int i = 0; i < GameMgr.Instance.CutToPage.transform.childCount; i++)
        {
            Destroy(GameMgr.Instance.CutToPage.transform.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Scores one point per entry, plus two more for each entry whose name matches one of the three
    /// choice-card clone names. For example, 5 entries with 2 choices give 5 + 4 = 9. Renaming a
    /// choice prefab changes this count.
    /// </summary>
    string GetExp()
    {
        int _ExpValue = 0;
        for (int i = 0; i < _scrollContent.transform.childCount; i++)
        {
            if (_scrollContent.transform.GetChild(i).name == "MsgClass_Btn_XiuXian(Clone)" || _scrollContent.transform.GetChild(i).name == "MsgClass_Btn_City(Clone)" || _scrollContent.transform.GetChild(i).name == "MsgClass_Btn(Clone)")
            {
                _ExpValue += 2;
            }
        }
        _ExpValue += _scrollContent.transform.childCount;
        return _ExpValue.ToString();
    }
}
