using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using  UnityEngine.Events;
using DG.Tweening;


/// <summary>
/// 修仙界面控制类
/// </summary>
public class ExperienceUI : MonoBehaviour
{
    /// <summary>
    /// Accumulates every frame; the long-press handler resets it, so while the upgrade button is
    /// held UpgradeBtn fires about once per 0.05 seconds.
    /// </summary>
    private float btnTime = 0;
    private float btnInterval = 0.05f;
    /// <summary>
    /// 存取的数据列表
    /// </summary>
    private List<string> _list = new List<string>();
    /// <summary>
    /// 返回上一个界面按钮
    /// </summary>
    private Button returnUp;
    /// <summary>
    /// 未使用灵元文本
    /// </summary>
    private Text unusedExperienceText;
    /// <summary>
    /// 可用属性点数量的文本
    /// </summary>
    private Text usedAttText;
    /// <summary>
    ///修仙者等级的文本
    /// </summary>
    private Text bodyCenterTxt;
    /// <summary>
    /// 未使用的灵元
    /// </summary>
    private int unExperience;
    /// <summary>
    /// 可用属性点
    /// </summary>
    private int attribute;
    /// <summary>
    /// 修仙者等级
    /// </summary>
    private int nowLevel;
    /// <summary>
    /// 武力属性按钮
    /// </summary>
    private Button powerBtn;
    /// <summary>
    /// 智慧属性按钮
    /// </summary>
    private Button wisdomBtn;
    /// <summary>
    /// 体质属性按钮
    /// </summary>
    private Button physiqueBtn;
    /// <summary>
    /// 家庭属性按钮
    /// </summary>
    private Button familyBtn;
    /// <summary>
    /// 增长武力气泡对象的位置
    /// </summary>
    private GameObject powerObj;
    /// <summary>
    /// 增长智慧气泡对象的位置
    /// </summary>
    private GameObject wisdomObj ;
    /// <summary>
    /// 增长体能气泡对象的位置
    /// </summary>
    private GameObject physiqueObj;
    /// <summary>
    /// 增长家庭气泡对象的位置
    /// </summary>
    private GameObject familyObj;
    /// <summary>
    /// 移动武力气泡补间动画
    /// </summary>
    private Tween powerTween;
    /// <summary>
    /// 移动智慧气泡补间动画
    /// </summary>
    private Tween wisdomTween;
    /// <summary>
    /// 移动体质气泡补间动画
    /// </summary>
    private Tween physiqueTween;
    /// <summary>
    /// 移动家庭气泡补间动画
    /// </summary>
    private Tween familyTween;
    /// <summary>
    /// 武力属性点数量文本
    /// </summary>
    private Text powerTxt;
    /// <summary>
    /// 智慧属性点数量文本
    /// </summary>
    private Text wisdomTxt;
    /// <summary>
    /// 体质属性点数量文本
    /// </summary>
    private Text physiqueTxt;
    /// <summary>
    /// 家庭属性点数量文本
    /// </summary>
    private Text familyTxt;
    /// <summary>
    /// 武力属性点的值
    /// </summary>
    private int powerAtt;
    /// <summary>
    /// 智慧属性点的值
    /// </summary>
    private int wisdomAtt;
    /// <summary>
    /// 体能属性点的值
    /// </summary>
    private int physiqueAtt;
    /// <summary>
    /// 家庭属性点的值
    /// </summary>
    private int familyAtt;
    /// <summary>
    /// 进度条
    /// </summary>
    private Slider progressBar;
    /// <summary>
    /// 进度条上显示文字
    /// </summary>
    private Text progressText;
    /// <summary>
    /// 已使用修仙点数量
    /// </summary>
    private int useProgressExp;
    /// <summary>
    /// 升级所需修仙点数量
    /// </summary>
    private int upgradeProgressExp;
    /// <summary>
    /// 重置次数
    /// </summary>
    private int resetNumber;
    /// <summary>
    /// 重置次数文本
    /// </summary>
    private Text resetNumberTxt;
    /// <summary>
    ///重置次数规则提示
    /// </summary>
    private Text resetText;
    /// <summary>
    /// 灵魂天赋按钮
    /// </summary>
    private Button soulAttBtn;
    /// <summary>
    /// 重置点数按钮
    /// </summary>
    private Button resetBtn;
    /// <summary>
    /// 升级修仙等级的按钮
    /// </summary>
    private ButtonLongPress upgradeBtn;
    /// <summary>
    /// 灵元汇聚修仙者的特效
    /// </summary>
    private GameObject absorb;
    /// <summary>
    ///灵元的小图标
    /// </summary>
    private GameObject lingYuanIcon;
    /// <summary>
    ///最后所使用的时间
    /// </summary>
    private System.DateTime _unUsedTime;
    /// <summary>
    /// 更新次数的时间
    /// </summary>
    private System.DateTime _upDateTime;
    /// <summary>
    /// 计时器
    /// </summary>
    private float AniTime = 0;
    /// <summary>
    /// 修仙者人身上所实例的特效1
    /// </summary>
    private GameObject absorbClone;
    /// <summary>
    /// 修仙者人身上所实例的特效2
    /// </summary>
    private GameObject absorbCloneTwo;
    /// <summary>
    /// 特效飞行起始位置
    /// </summary>
    private Vector3 startPos;
    /// <summary>
    /// 特效飞行曲线控制点
    /// </summary>
    private Vector3 curvePos;
    /// <summary>
    /// 特效飞行终点
    /// </summary>
    private Vector3 endPos;
    /// <summary>
    /// 特效飞行实例位置
    /// </summary>
    private Vector3 staPos;
    void Awake()
    {
        //绑定组件
        BindLoad();
    }
    void Start()
    {
        ButtonClick();
    }
    /// <summary>
    /// 当前脚本激活时开启
    /// </summary> 
    void OnEnable()
    {
        // Subscribed here and removed in OnDisable, so each enable adds exactly one handler.
        // Without the removal, a later ad reward would call WatchAdv once per earlier enable.
        EventSystem.ScoreChange += WatchAdv;
        // ReceiveNumber must run before Initialization, because the else branch there reads the
        // saved values from _list.
        ReceiveNumber();//初始进入面板先接收数据
        Initialization();//初始过后有数据进行赋值
        MovePoPo();//武力智慧体能家庭白色气泡上下移动
    }
    void Update()
    {
        // AniTime is only ever increased here; nothing in this class reads it.
        AniTime += Time.deltaTime;
        UpgradeBtnLongTime();//长按逻辑
      
        // Text and slider are refreshed from the fields every frame, so the click handlers only
        // change numbers and never touch the UI directly.
        TextRender();
        SliderRender();
        //操作后销毁吸引特效
        if (ButtonLongPress.Instance.isOnlyOnClick == 1)
        { Destroy(absorbClone, 3.0f); }
        if (ButtonLongPress.Instance.isOnlyOnClick == 2)       
        { Destroy(absorbClone); }
        if(upgradeBtn.onUp)
        { Destroy(absorbCloneTwo, 3.0f); }
    }
    void OnDisable()
    {
        EventSystem.ScoreChange -= WatchAdv;
        // The bubbles go back to their layout places and their tweens end; OnEnable starts new ones.
        powerTween.Rewind(); powerTween.Kill();
        wisdomTween.Rewind(); wisdomTween.Kill();
        physiqueTween.Rewind(); physiqueTween.Kill();
        familyTween.Rewind(); familyTween.Kill();
        // Saving on disable, quit and pause means the state is written whenever the screen or the
        // app goes away, not only after a level-up.
        DepositNumber();
    }
    void OnApplicationQuit()
    {
        DepositNumber();
    }
    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            DepositNumber();
        }
    }
    /// <summary>
    /// 绑定加载
    /// </summary>
    private void BindLoad()
    {
        //左上角组件绑定
        returnUp = transform.Find("Title/ReturnUpBtn").GetComponent<Button>();
        unusedExperienceText = transform.Find("Title/UnusedExperience").GetComponent<Text>();
        usedAttText = transform.Find("Title/UsedAttribute/Text").GetComponent<Text>();
        //中间身体属性组件绑定
        bodyCenterTxt = transform.Find("BodyAndAttribute/BodyImAndAni/Garde/Text").GetComponent<Text>();
        powerBtn = transform.Find("BodyAndAttribute/PowerButton").GetComponent<Button>();
        wisdomBtn = transform.Find("BodyAndAttribute/WisdomButton").GetComponent<Button>();
        physiqueBtn = transform.Find("BodyAndAttribute/PhysiqueButton").GetComponent<Button>();
        familyBtn = transform.Find("BodyAndAttribute/FamilyButton").GetComponent<Button>();
        powerObj = transform.Find("BodyAndAttribute/PowerButton").gameObject;
        wisdomObj = transform.Find("BodyAndAttribute/WisdomButton").gameObject;
        physiqueObj = transform.Find("BodyAndAttribute/PhysiqueButton").gameObject;
        familyObj = transform.Find("BodyAndAttribute/FamilyButton").gameObject;
        powerTxt = transform.Find("BodyAndAttribute/PowerButton/Text").GetComponent<Text>();
        wisdomTxt = transform.Find("BodyAndAttribute/WisdomButton/Text").GetComponent<Text>();
        physiqueTxt = transform.Find("BodyAndAttribute/PhysiqueButton/Text").GetComponent<Text>();
        familyTxt = transform.Find("BodyAndAttribute/FamilyButton/Text").GetComponent<Text>();
        //进度条进度条下面的文本
        progressBar = transform.Find("ProgressBarAndText/ProgressBar").GetComponent<Slider>();
        progressText = transform.Find("ProgressBarAndText/ProgressBar/ShowText").GetComponent<Text>();
        resetNumberTxt = transform.Find("ProgressBarAndText/ResetText/Image/Text").GetComponent<Text>();
        resetText = transform.Find("ProgressBarAndText/ResetText/Text").GetComponent<Text>();
        //下面的按钮
        resetBtn = transform.Find("UnderButton/ResetExperience").GetComponent<Button>();
        soulAttBtn = transform.Find("UnderButton/SoulAttBtn").GetComponent<Button>();
        upgradeBtn = transform.Find("UnderButton/UpgradeExpBtn").GetComponent<ButtonLongPress>();
        //实例加载资源加载
        absorb = Resources.Load<GameObject>("Prefabs/LingYuan/AbsorbsAnim/Absorb");
        lingYuanIcon = Resources.Load<GameObject>("Prefabs/LingYuan/Icon/LingYuanIcon");
    }
    /// <summary>
    /// 按钮监听事件
    /// </summary>
    private void ButtonClick()
    {
        //返回上一个界面
        returnUp.onClick.AddListener(ReturnUp);
        //基本属性
        powerBtn.onClick.AddListener(PowerBtn);
        wisdomBtn.onClick.AddListener(WisdomBtn);
        physiqueBtn.onClick.AddListener(PhysiqueBtn);
        familyBtn.onClick.AddListener(FamilyBtn);
        //重置属性
        resetBtn.onClick.AddListener(ResetBtn);
        //灵魂属性
        soulAttBtn.onClick.AddListener(SoulAttribute);
        //升级属性
        upgradeBtn.onClick.AddListener(UpgradeBtn);
        upgradeBtn.onLongPress.AddListener(BodyBlingTwo);
    }
    /// <summary>
    ///返回上一个界面
    /// </summary>
    private void ReturnUp()
    {
        UIMgr.Instance.CloseExperPage();
    }
    /// <summary>
    /// 武力属性
    /// </summary>
    void PowerBtn()
    {
        Debug.Log("力量");
        // The points taken from the pool and the points added to an attribute always move
        // together, so attribute plus the four attribute values stays constant between level-ups
        // and resets.
        if (attribute > 0)
        {
            attribute--;
            powerAtt++;
        }

    }
    /// <summary>
    /// 智慧属性
    /// </summary>
    void WisdomBtn()
    {
        Debug.Log("智慧");
        if (attribute > 0)
        {
            attribute--;
            wisdomAtt++;
        }
    }
    /// <summary>
    /// 体质
    /// </summary>
    void PhysiqueBtn()
    {
        Debug.Log("体质");
        if (attribute > 0)
        {
            attribute--;
            physiqueAtt++;
        }
    }
    /// <summary>
    /// 家庭
    /// </summary>
    void FamilyBtn()
    {
        Debug.Log("家庭");
        if (attribute > 0)
        {
            attribute--;
            familyAtt++;
        }
    }
    /// <summary>
    /// 重置
    /// </summary>
    void ResetBtn()
    {
        if (resetNumber > 0)
        {
            resetNumber--;
            // A reset returns every spent point to the pool. For example, 5 free points plus 2, 1,
            // 0 and 3 spent gives 11 free points and all four attributes at 0.
            attribute = attribute + powerAtt + wisdomAtt + physiqueAtt + familyAtt;
            powerAtt = 0; wisdomAtt = 0; physiqueAtt = 0; familyAtt = 0;
            _unUsedTime = System.DateTime.Now;
            // The next reset becomes due at the coming midnight, as in the restore.
            _upDateTime = System.DateTime.Today.AddHours(24);
        }
        else
        {
            // When no reset is left, the ad is shown if it is loaded. Its reward comes back
            // through EventSystem.ScoreChange into WatchAdv, which restores one reset.
            if (ADMgr.Instance.isLoad)
            { ADMgr.Instance.ShowExpressRewardAd(); }
            else
            {
                //广告未加载时直接恢复一次重置次数
                resetNumber = 1;
            }
        }
        // Runs on every click, including a click that only opens the ad, so the reset count is
        // saved at once.
        DepositNumber();
    }
    /// <summary>
    /// 灵魂属性
    /// </summary>
    void SoulAttribute()
    {
        Debug.Log("灵魂天赋按钮方法");
    }
    /// <summary>
    /// 升级修仙等级
    /// </summary>
    private void UpgradeBtn()
    {
        //调用长按，单击一次，播放吸引特效
        if (!upgradeBtn.onPress)
        {
            // A held press calls UpgradeBtn repeatedly through Update, so the single-click effect
            // is spawned only when the button is not held down.
            BodyBling();
        }
        
        if (unExperience > 0)
        {
            // Each call moves at most one hundredth of the level cost into the progress bar. For
            // example, a cost of 250 moves 2 per call, and a cost below 100 moves 0, so energy is
            // not spent at that size.
            if (unExperience < upgradeProgressExp / 100)
            {
                int temp = unExperience;
                unExperience -= unExperience;
                useProgressExp += temp;
            }
            else
            {
                unExperience -= upgradeProgressExp / 100;
                useProgressExp += upgradeProgressExp / 100;
            }
            // A step can overshoot the cost, and the excess is carried into the next level. For
            // example, 251 out of 250 starts the next level at 1.
            if (useProgressExp >= upgradeProgressExp)
            {
                //更新等级方法
                UpdateProgressExp(useProgressExp - upgradeProgressExp);
                DepositNumber();
            }
        }
        else { return; }
        //实例灵元导师状态下方图标，进行飞行的动画
        ExperienceFly();
    }
    /// <summary>
    /// 升级按钮长按逻辑
    /// </summary>
    void UpgradeBtnLongTime()
    {
        btnTime += Time.deltaTime;
        if(upgradeBtn.onPress)
        if (btnTime > btnInterval)
        {
            UpgradeBtn();
            btnTime = 0f;
        }
    }
    /// <summary>
    /// 界面文本渲染
    /// </summary>
    void TextRender()
    {
        //未使用的灵元
        unusedExperienceText.text = "灵元：" + unExperience;
        //可用属性点的文本
        usedAttText.text = "可用属性点：" + attribute;
        //中间的修仙者文本等级
        bodyCenterTxt.text = (nowLevel-1).ToString();
        //属性点文本
        powerTxt.text = "" + powerAtt;
        wisdomTxt.text = "" + wisdomAtt;
        physiqueTxt.text = "" + physiqueAtt;
        familyTxt.text = "" + familyAtt;
        //并下角进度条的文本
        progressText.text = useProgressExp + "/" + upgradeProgressExp;
        resetNumberTxt.text = "重置次数：" + resetNumber + "/1";
        resetText.text = "每天只有一次";
    }
    /// <summary>
    /// 渲染UI界面上进度条
    /// </summary>
    void SliderRender()
    {
        // maxValue is set before value. Otherwise Unity clamps value to the old maximum, and the
        // bar would stick after the cost of a new level rises.
        progressBar.maxValue = upgradeProgressExp;
        progressBar.value = useProgressExp;
    }
    /// <summary>
    /// 更新等级
    /// </summary>
    void UpdateProgressExp(int b)
    {
        //更改最大等级，加1级
        nowLevel++;
        //可用属性点加一
        attribute++;
        //更新升级条上的数值，返回需要修仙点数的值
        upgradeProgressExp = ExperienceMgr.Instance.GetAllExperience(nowLevel);
        //已经使用的修仙点数为b
        useProgressExp = b;
    }
    /// <summary>
    /// 界面数据初始化
    /// </summary>
    void Initialization()
    {
        // A missing or one-entry Properties list is treated as a fresh profile. Anything else must
        // hold the twelve entries in the order DepositNumber writes them, or int.Parse and the
        // indexing will throw.
        if (ExperienceMgr.Instance.Properties == null || ExperienceMgr.Instance.Properties.Count == 1)
        {
            resetNumber = 1;
            nowLevel = 1;
            // This increments the field instead of setting it, so the starting pool is one point
            // on top of whatever the field already held.
            attribute++;
            // The next daily reset becomes due at midnight tonight.
            _upDateTime = System.DateTime.Today.AddHours(24);
            upgradeProgressExp = ExperienceMgr.Instance.GetAllExperience(nowLevel);
            _unUsedTime = System.DateTime.Now;
            // A null Exp gives 0 energy; any other value must be an integer string.
            unExperience = ExperienceMgr.Instance.Exp == null ? 0 : int.Parse(ExperienceMgr.Instance.Exp);
        }
        else
        {            
            powerAtt = int.Parse(_list[0]);
            wisdomAtt = int.Parse(_list[1]);
            physiqueAtt = int.Parse(_list[2]);
            familyAtt = int.Parse(_list[3]);
            nowLevel = int.Parse(_list[4]);
            unExperience = int.Parse(_list[5]);
            useProgressExp = int.Parse(_list[6]);
            upgradeProgressExp = int.Parse(_list[7]);
            attribute = int.Parse(_list[8]);
            resetNumber = int.Parse(_list[9]);
            _unUsedTime = System.Convert.ToDateTime(_list[10]);
            _upDateTime = System.Convert.ToDateTime(_list[11]);
            // A spent reset is restored only once its due time has passed. The next one is then
            // due at the coming midnight.
            if(resetNumber <= 0)
            {
                if (System.DateTime.Now > _upDateTime)
                {
                    _upDateTime = System.DateTime.Today.AddHours(24);
                    resetNumber = 1;
                }
            }
        }
    }
    /// <summary>
    /// 接收数据
    /// </summary>
    void ReceiveNumber()
    {
        if (ExperienceMgr.Instance.Properties == null) { return; }
         // _list now refers to the manager's own list, not a copy, so DepositNumber's Clear and
         // Add edit that list in place before it is handed back to WriteConfig.
         _list = ExperienceMgr.Instance.Properties;

    }
    /// <summary>
    /// 存储数据
    /// </summary>
    void DepositNumber()
    {
        // The write order here is the read order in Initialization: four attributes, level,
        // energy, progress, cost, free points, resets, then the two times. Both places must change
        // together.
        _list.Clear();
        _list.Add(powerAtt.ToString());
        _list.Add(wisdomAtt.ToString());
        _list.Add(physiqueAtt.ToString());
        _list.Add(familyAtt.ToString());
        _list.Add(nowLevel.ToString());
        _list.Add(unExperience.ToString());
        _list.Add(useProgressExp.ToString());
        _list.Add(upgradeProgressExp.ToString());
        _list.Add(attribute.ToString());
        _list.Add(resetNumber.ToString());
        // The dates are written with the current culture's DateTime.ToString and read back with
        // Convert.ToDateTime, so both must run under the same culture.
        _list.Add(_unUsedTime.ToString());
        _list.Add(_upDateTime.ToString());
        ExperienceMgr.Instance.WriteConfig(_list);
    }
    /// <summary>
    /// 看完广告回调后
    /// </summary>
    void WatchAdv()
    {
        resetNumber = 1;        
    }
    /// <summary>
    /// 单击一下，开始出现吸引灵元特效
    /// </summary>
    void BodyBling()
    {
        // A click spawns the effect only with energy left, as BodyBlingTwo does.
        if ((ButtonLongPress.Instance.isOnlyOnClick == 0 || absorb.activeInHierarchy == false) && unExperience != 0)
        {
            absorbClone = Instantiate(absorb, transform.Find("BodyAndAttribute/BodyImAndAni/InstantiateAni"));
            absorbClone.transform.localPosition = ChangePosition(transform.
                Find("BodyAndAttribute/BodyImAndAni/InstantiateAni").position);
        }
    }
    /// <summary>
    ///当长按时，特效继续播放
    /// </summary>
    void BodyBlingTwo()
    {
        if (unExperience != 0)
        {
            absorbCloneTwo = Instantiate(absorb, transform.Find("BodyAndAttribute/BodyImAndAni/InstantiateAni"));
            absorbCloneTwo.transform.localPosition = ChangePosition(transform.
                Find("BodyAndAttribute/BodyImAndAni/InstantiateAni").position);
        }
    }
    /// <summary>
    /// 灵元图标实例，设置好位置后，进行飞线动画
    /// </summary>
    void ExperienceFly()
    {
        // One icon is spawned per upgrade step, so a held press spawns one about every 0.05
        // seconds.
        GameObject tempAim = Instantiate(lingYuanIcon, transform);
        PosLoad();
        tempAim.transform.localPosition = staPos;
        PropBezierObj tempScript = tempAim.GetComponent<PropBezierObj>();
        tempScript.starPos = staPos;
        tempScript.curvPos = curvePos;
        tempScript.enPos = endPos;
    }
    /// <summary>
    /// 赋值位置
    /// </summary>
    void PosLoad()
    {
        startPos = ChangePosition(transform.Find("Title/UnusedExperience").position);
        curvePos = ChangePosition(transform.position);
        endPos = ChangePosition(transform.Find("ProgressBarAndText/ProgressBar/ShowText").position);
        staPos = InsStrPos(startPos);
    }
    /// <summary>
    /// 实例偏移位置
    /// </summary>
    /// <param name="startPos"></param>
    /// <returns></returns>
    Vector3 InsStrPos(Vector3 startPos)
    {
        // The icon starts at a random spot up to a sixth of the screen width to the right of the
        // energy label and up to a twentieth of the screen height below it.
        return new Vector3(Random.Range(startPos.x, startPos.x + Screen.width / 6), Random.Range(startPos.y-Screen.height/20, startPos.y),
            startPos.z);
    }
    /// <summary>
    /// 通过当前物体作为父物体，转换位置
    /// </summary>
    /// <param name="worldPosition"></param>
    /// <returns></returns>
    Vector3 ChangePosition(Vector3 worldPosition)
    {
        // All positions are converted into this panel's local space, because the spawned objects
        // are parented to this panel or below it.
        return transform.InverseTransformPoint(worldPosition);
    }
    void MovePoPo()
    {
        // Each bubble swings back and forth between its layout position and a fixed target
        // until OnDisable ends the tween.
        powerTween = powerObj.transform.DOLocalMove(new Vector3(-260, 140, 0), 1.4f).SetLoops(-1, LoopType.Yoyo);
        wisdomTween = wisdomObj.transform.DOLocalMove(new Vector3(-125f, 340, 0), 1.6f).SetLoops(-1, LoopType.Yoyo);
        physiqueTween = physiqueObj.transform.DOLocalMove(new Vector3(125f, 300, 0), 1.2f).SetLoops(-1, LoopType.Yoyo);
        familyTween = familyObj.transform.DOLocalMove(new Vector3(260, 120, 0), 1.3f).SetLoops(-1, LoopType.Yoyo);
    }
}
