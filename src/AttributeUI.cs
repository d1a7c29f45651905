/*
 * Lets the player spread attribute points over power, wit, magic and family before a life starts.
 * Each value has a base taken from ExperienceMgr.Properties, and everyAtt holds the unspent pool.
 * The minus buttons stop at the base and the plus buttons stop when the pool is empty. Update
 * refreshes the labels every frame and repeats held buttons. Entering a life posts the four values
 * and the talent ids to the server. The callback built in Init stores the reply, sets the world
 * index, shows the transition page and clears the talent list.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class AttributeUI : MonoBehaviour
{
    private Button watchAbs;
    private Button enter;
    /// <summary>
    /// Points granted by the next reward; each reward raises it by five and saves it through
    /// MemoryTxt.
    /// </summary>
    private int advInc = 5;
    private Button distributed;
    private Button back;
    private ButtonLongPress powerMin;
    private ButtonLongPress powerAdd;
    private ButtonLongPress witMin;
    private ButtonLongPress witAdd;
    private ButtonLongPress magicMin;
    private ButtonLongPress magicAdd;
    private ButtonLongPress famMin;
    private ButtonLongPress famAdd;
    /// <summary>
    /// Seconds since the last repeat step of any held button; one timer is shared by all eight
    /// buttons.
    /// </summary>
    private float btnInt;
    private float interval;
    private Text canAttNumber;
    private Text powerNumber;
    private Text witNumber;
    private Text magicNumber;
    private Text famNumber;
    private Text addAdvT;
    /// <summary>
    /// Unspent points: raised by minus buttons and rewards, lowered by plus buttons.
    /// </summary>
    private int everyAtt;
    private int power;
    private int wit;
    private int magic;
    private int fam;
    private int intdist;
    /// <summary>
    /// Base values seen on the previous OnEnable, used to shift the current values when a base
    /// changes.
    /// </summary>
    int judP;
    int judW;
    int judM;
    int judF;

    /// <summary>
    /// Base value of each attribute; the matching minus button can't take the value below it.
    /// </summary>
    int expPower;
    int expWisdom;
    int expPhysique;
    int expFamily;

    public int introduction = 0;
    public int startadvInc;

    public GameObject TalentPre;
    public GameObject TalentPreAll;
    private GameObject _temp;
    /// <summary>
    /// Parent of the talent rows; it is found in OnEnable because OnEnable runs before Start on
    /// first activation.
    /// </summary>
    private Transform _content;
    TalentData _talentData;

    System.Action<bool, string> actionRes;

    private string memoryPath;

    private void Awake()
    {
        // Set in Awake so that MemoryTxt and ReadTxt can use the path before Start runs.
        memoryPath = Application.persistentDataPath + "/MemoryTxt.txt";
    }


    void Start()
    {
         enter = transform.Find("IntoLife/IntoLifeBtn").GetComponent<Button>();
         back = transform.Find("Title/Back").GetComponent<Button>();
        distributed = transform.Find("Attribute/AttributeBg/CanAttribute/Im_right/RandomAttBtn").GetComponent<Button>();
        enter.onClick.AddListener(EnterLife);
        back.onClick.AddListener(BackTo);
        distributed.onClick.AddListener(Distributed);
        watchAbs = transform.Find("Attribute/AttributeBg/CanAttribute/Im_right/WatchAbsBtn").GetComponent<Button>();
        watchAbs.onClick.AddListener(WatchAbs);
        ReadTxt();

        canAttNumber = transform.Find("Attribute/AttributeBg/CanAttribute/Im_lift/CanAttT").GetComponent<Text>();
        powerNumber = transform.Find("Attribute/AttributeBg/Attribute/Icon_power/Im_right/NumBg/Num_Text/Text").GetComponent<Text>();
        witNumber = transform.Find("Attribute/AttributeBg/Attribute/Icon_wit/Im_right/NumBg/Num_Text/Text").GetComponent<Text>();
        magicNumber = transform.Find("Attribute/AttributeBg/Attribute/Icon_magic/Im_right/NumBg/Num_Text/Text").GetComponent<Text>();
        famNumber = transform.Find("Attribute/AttributeBg/Attribute/Icon_fam/Im_right/NumBg/Num_Text/Text").GetComponent<Text>();
        powerMin= transform.Find("Attribute/AttributeBg/Attribute/Icon_power/Im_right/Btn_min/MinBtn").GetComponent<ButtonLongPress>();
        powerAdd= transform.Find("Attribute/AttributeBg/Attribute/Icon_power/Im_right/Btn_add/AddBtn").GetComponent<ButtonLongPress>();
        witMin = transform.Find("Attribute/AttributeBg/Attribute/Icon_wit/Im_right/Btn_min/MinBtn").GetComponent<ButtonLongPress>();
        witAdd = transform.Find("Attribute/AttributeBg/Attribute/Icon_wit/Im_right/Btn_add/AddBtn").GetComponent<ButtonLongPress>();
        magicMin = transform.Find("Attribute/AttributeBg/Attribute/Icon_magic/Im_right/Btn_min/MinBtn").GetComponent<ButtonLongPress>();
        magicAdd = transform.Find("Attribute/AttributeBg/Attribute/Icon_magic/Im_right/Btn_add/AddBtn").GetComponent<ButtonLongPress>();
        famMin = transform.Find("Attribute/AttributeBg/Attribute/Icon_fam/Im_right/Btn_min/MinBtn").GetComponent<ButtonLongPress>();
        famAdd = transform.Find("Attribute/AttributeBg/Attribute/Icon_fam/Im_right/Btn_add/AddBtn").GetComponent<ButtonLongPress>();
        powerMin.onClick.AddListener(PowerMin);
        powerAdd.onClick.AddListener(PowerAdd);
        witMin.onClick.AddListener(WitMin);
        witAdd.onClick.AddListener(WitAdd);
        magicMin.onClick.AddListener(MagicMin);
        magicAdd.onClick.AddListener(MagicAdd);
        famMin.onClick.AddListener(FamMin);
        famAdd.onClick.AddListener(FamAdd);
        btnInt = 0.0f;
        interval = 0.15f;

        // The starting pool is set in Start, which runs once, so re-enabling the page does not
        // reset it.
        everyAtt = 20;
    }
    /// <summary>
    /// Runs on every show: it refreshes the bases and moves each value by the amount its base
    /// changed, so points already added stay on top. For example, power 7 over an old base of 2
    /// with a new base of 5 becomes 10.
    /// </summary>
    private void OnEnable()
    {
        EventSystem.ScoreChange += AddDower;
        _content= transform.Find("Mask/TalentList/Viewport/Content");
        // A null list, or a list with one entry, means no base values, so all four bases drop to
        // zero.
        if (ExperienceMgr.Instance.Properties==null || ExperienceMgr.Instance.Properties.Count == 1)
        {
            expPower = 0;
            expWisdom = 0;
            expPhysique = 0;
            expFamily = 0;
        }else
        {
            // The old bases are saved before they are overwritten, so the differences below can be
            // taken.
            judP = expPower;
            judW = expWisdom;
            judM = expPhysique;
            judF = expFamily;
            expPower = int.Parse(ExperienceMgr.Instance.Properties[0]);
            expWisdom = int.Parse(ExperienceMgr.Instance.Properties[1]);
            expPhysique = int.Parse(ExperienceMgr.Instance.Properties[2]);
            expFamily = int.Parse(ExperienceMgr.Instance.Properties[3]);
        }
        //判断体验服数据是否发生改变，若发生改变，则最终属性数值修改
        if (judP != expPower)
        {
            power += expPower - judP;
            judP = expPower;
        }
        if (judW != expWisdom)
        {
            wit += expWisdom - judW;
            judW = expWisdom;
        }
        if (judM != expPhysique)
        {
            magic += expPhysique - judM;
            judM = expPhysique;
        }
        if (judF != expFamily)
        {
            fam += expFamily - judF;
            judF = expFamily;
        }
        Init();
        // AllList equal to 1 lists every talent from TalentHttpData; any other value lists only
        // MsgInfo._talentData.
        if (GameMgr.Instance.AllList==1)
        {
            RenderAllList();
        }else
        {
            RenderList();
        }
    }
    void IncComing()
    {
        advInc++;
        MemoryTxt(advInc);
    }
    void Init()
    {
        // Callback for the main request. A network error, an empty body or a code other than "1"
        // shows a retry message and closes the loading page after a delay.
        actionRes = new Action<bool, string>((isError, str) =>      //新初始化方法
        {
            if (!isError)
            {
                if (str == "")
                {
                    UIMgr.Instance.ShowQuitText("请求异常，请重试", Color.red, 46, 800, 1f);
                    StartCoroutine(CloseWindow());
                }
                else
                {
                    var result = LitJson.JsonMapper.ToObject(str);
                    // Only the code field is read here; the full MainHttpListData mapping happens
                    // once the code is "1".
                    if (result["code"].ToString() == "1")
                    {
                        MainHttpListData returnData = LitJson.JsonMapper.ToObject<MainHttpListData>(str);
                        // The world index is set before the transition page is activated because
                        // CutToUi reads it in its OnEnable.
                        WorldIndex(returnData.data.id);
                        GameMgr.Instance.CutToPage.SetActive(true);
                        MsgInfo.resetMsg.Add(returnData.data);
                        TalentUI talent= transform.parent.Find("TalentPage").GetComponent<TalentUI>();
                        talent.ClearUI();
                        for (int i = 0; i < _content.childCount; i++)
                        {
                            Destroy(_content.GetChild(i).gameObject);
                        }
                        UIMgr.Instance.CloseLoadingPage();
                    }
                    else
                    {
                        UIMgr.Instance.ShowQuitText("请求异常，请重试", Color.red, 32, 500, 1f);
                        StartCoroutine(CloseWindow());
                    }
                }
            }
            else
            {
                Debug.Log("请求异常:" + str);
                UIMgr.Instance.ShowQuitText("请求异常，请重试", Color.red, 46, 800, 1f);
                StartCoroutine(CloseWindow());
            }
        });
    }
    /// <summary>
    /// The world is the millions part of the id by integer division; for example, id 2004017 gives
    /// world 2.
    /// </summary>
    void WorldIndex(int id)
    {
        GameMgr.Instance.WorldIndex = id / 1000000;
    }
    void RenderList()
    {
        for (int i = 0; i < MsgInfo._talentData.Count; i++)
        {
            // Each row is a TalentPreAll instance, with a TalentData added at runtime and filled
            // from the chosen list.
            _temp= Instantiate(TalentPreAll, _content);
            _talentData =_temp.AddComponent<TalentData>();
            _talentData._rarity = MsgInfo._talentData[i]._rarity;
            _talentData._label= MsgInfo._talentData[i]._label;
        }

    }
    void RenderAllList()
    {
        for (int i = 0; i < TalentHttpData.data.Count; i++)
        {
            _temp = Instantiate(TalentPreAll, _content);
            _talentData = _temp.AddComponent<TalentData>();
            _talentData._rarity = TalentHttpData.data[i].weight;
            _talentData._label = TalentHttpData.data[i].name+"("+TalentHttpData.data[i].content+")";
            _talentData._isClick = false;
        }
    }
    /// <summary>
    /// Sends the four chosen values with fixed zeros for the other stats, plus the birth-year data
    /// from GameMgr.
    /// </summary>
    void PostData(int power, int wit, int magic, int fam)
    {
        MainHttpRequestData data = default(MainHttpRequestData);
        data.id = 0;
        data.time = Tools.GetTimeStamps();
        data.sign = Tools.UserMd5(data.time);
        data.deviceId = SystemInfo.deviceUniqueIdentifier;
        data.years = 0;
        data.jump = null;
        data.isProfession = 0;
        data.profession = 0;
        data.str =power;
        data.wit = wit;
        data.mag = magic;
        data.fam = fam;
        data.phy =0;
        data.lick =0;
        data.agi = 0;
        data.charm = 0;
        data.branYears = GameMgr.Instance.BranYearsList.data;
        // The static TalentListId._talentListId is refilled with this life's talent ids, and that
        // same list object is sent as tanlen.
        TalentListId._talentListId.Clear();
        if (GameMgr.Instance.AllList == 1)
        {
            for (int i = 0; i < (TalentHttpData.data.Count); i++)
            {
                TalentListId._talentListId.Add(TalentHttpData.data[i].id);
            }
        }else
        {
            for (int i = 0; i < (MsgInfo._talentData.Count); i++)
            {
                TalentListId._talentListId.Add(MsgInfo._talentData[i]._id);
            }
        }
        data.tanlen = TalentListId._talentListId;
        HttpRequest.Instance.HttpPost("https://api.example/app/main", data, actionRes);
        // The loading page opened here is closed by the callback's success path or by CloseWindow.
        UIMgr.Instance.OpenLoadingPage();
    }

    private void Update()
    {
        canAttNumber.text = "可用属性：" + everyAtt;
        powerNumber.text = "" + power;
        witNumber.text = "" + wit;
        magicNumber.text = "" + magic;
        famNumber.text = "" + fam;

        // A held button steps each time the shared timer passes interval, and then the timer
        // restarts.
        btnInt += Time.deltaTime;
        if (powerMin.onPress)
        {
            if (btnInt > interval)
            {
                PowerMin();
                btnInt = 0.0f;
            }
        }
        if (powerAdd.onPress)
        {
            if (btnInt > interval)
            {
                PowerAdd();
                btnInt = 0.0f;
            }
        }
        if (witMin.onPress)
        {
            if (btnInt > interval)
            {
                WitMin();
                btnInt = 0.0f;
            }
        }
        if (witAdd.onPress)
        {
            if (btnInt > interval)
            {
                WitAdd();
                btnInt = 0.0f;
            }
        }
        if (magicMin.onPress)
        {
            if (btnInt > interval)
            {
                MagicMin();
                btnInt = 0.0f;
            }
        }
        if (magicAdd.onPress)
        {
            if (btnInt > interval)
            {
                MagicAdd();
                btnInt = 0.0f;
            }
        }
        if (famMin.onPress)
        {
            if (btnInt > interval)
            {
                FamMin();
                btnInt = 0.0f;
            }
        }
        if (famAdd.onPress)
        {
            if (btnInt > interval)
            {
                FamAdd();
                btnInt = 0.0f;
            }
        }
    }

    private void OnDisable()
    {
        EventSystem.ScoreChange -= AddDower;
        // Destroy is deferred, so removing by index clears every row; OnEnable builds the rows
        // again.
        for (int i = 0; i < _content.childCount; i++)
        {
            Destroy(_content.GetChild(i).gameObject);
        }
    }

    //获取属性点的奖励
    private void AddDower()
    {
        print("这是获取属性点奖励");
        // Grants advInc points, then raises the next grant by five and saves it. With advInc at 5,
        // the pool gains 5 and the next reward gives 10.
        everyAtt += advInc;
        advInc += 5;
        MemoryTxt(advInc);
    }

    //观看广告后弹出的页面,获取点数按钮
    private void WatchAbs()
    {
        ADMgr.Instance.ShowExpressRewardAd();
        Debug.Log("播放广告");
    }

    //进入人生界面
    private void EnterLife()
    {
        PostData(power,wit,magic,fam);
    }
    private void PowerMin()
    {
        // Values only move by one, so this check stops the value at its base and the point returns
        // to the pool.
        if (power != expPower)
        {
            power--;
            everyAtt += 1;
        }
    }
    private void PowerAdd()
    {
        // A plus button takes one point only while the pool is not empty.
        if (everyAtt!= 0)
        {
            power++;
            everyAtt -= 1;
        }
    }
    private void WitMin()
    {
        if (wit != expWisdom)
        {
            wit--;
            everyAtt += 1;
        }
    }
    private void WitAdd()
    {
        if (everyAtt != 0)
        {
            wit++;
            everyAtt -= 1;
        }
    }
    private void MagicMin()
    {
        if (magic != expPhysique)
        {
            magic--;
            everyAtt += 1;
        }
    }
    private void MagicAdd()
    {
        if (everyAtt != 0)
        {
            magic++;
            everyAtt -= 1;
        }
    }
    private void FamMin()
    {
        if (fam != expFamily)
        {
            fam--;
            everyAtt += 1;
        }
    }
    private void FamAdd()
    {
        if (everyAtt != 0)
        {
            fam++;
            everyAtt -= 1;
        }
    }

    void memoryAtt()
    {
        //剩余属性数量记录
        intdist = everyAtt + power - expPower + wit - expWisdom + magic - expPhysique + fam - expFamily;
    }
    //不知道的属性，随机数分配
    private void Distributed()
    {
        memoryAtt();
        everyAtt = intdist;
        int pNum = UnityEngine.Random.Range(0, everyAtt);
        power = expPower+pNum;
        everyAtt -= pNum;

        int wipNum = UnityEngine.Random.Range(0, everyAtt);
        wit = expWisdom + wipNum;
        everyAtt -= wipNum;

        int mipNum = UnityEngine.Random.Range(0, everyAtt);
        magic = expPhysique + mipNum;
        everyAtt -= mipNum;

        int fpNum = everyAtt;
        fam = expFamily + fpNum;
        everyAtt -= fpNum;

    }

    //存储用户广告次数
    public void MemoryTxt(int advInc)
    {
        // WriteAllText creates or overwrites the file, so the stored count is the same whether or
        // not the file existed.
        if (!File.Exists(memoryPath))
        {
            File.WriteAllText(memoryPath, advInc.ToString());
        }
        else
        {
            File.WriteAllText(memoryPath, advInc.ToString());
        }
    }
    //读取用户广告次数
    public void ReadTxt()
    {
        // When the file is missing it is created from the current advInc; otherwise advInc is
        // loaded from it, and int.Parse throws if the text is not a whole number.
        if (!File.Exists(memoryPath))
        {
            File.WriteAllText(memoryPath, advInc.ToString());
        }
        else
        {
            advInc = int.Parse(File.ReadAllText(memoryPath));
            
        }
        
    }

    void BackTo()
    {
        // Returning hands control back to the talent screen through the game state.
        GameMgr.Instance._gameStates = Tools.GameStates.Talent;
    }

    IEnumerator CloseWindow()
    {
        // Closes the loading page two seconds after the error message appears, then hides the
        // message one second later.
        yield return new WaitForSeconds(2);
        UIMgr.Instance.CloseLoadingPage();
        yield return new WaitForSeconds(1);
        UIMgr.Instance.CloseQuitText();
    }
}
