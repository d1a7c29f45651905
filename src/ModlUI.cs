/*
 * Shows a reward dialog that lets the player take a point amount once, or three times through a
 * rewarded ad, then animates the reward and applies it. Awake finds the child widgets, hides the
 * object and skins it for the current world. OpenModal and CloseModal scale the background in and
 * out. A button click sets _newValue and oneOrThree, then either plays the animation at once or
 * waits until the ad path sets isMain, so that Update plays it. PlayingAni spawns flying icons,
 * adds the points to the experience store and starts JumpNumber, which counts the label up and
 * then closes the dialog.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ModlUI : MonoBehaviour
{
    #region 定义变量

    private GameObject _bg;
    private GameObject _titleComponent;
    private GameObject _contentComponent;
    private GameObject _mulImage;
    private GameObject _leftBtn;
    private GameObject _rightBtn;
    private Image _mul;

    public List<Sprite> _citySprites;
    public List<Sprite> _fantasySprites;
    public List<Sprite> _xiuXianSprites;
    public List<Sprite> _mulSprites;

    /// <summary>
    /// Set these before the object is first activated, because Start copies them into the labels;
    /// _contentValue must parse as an integer or the button handlers throw.
    /// </summary>
    [HideInInspector]
    public string _titleValue;
    [HideInInspector]
    public string _contentValue;
    /// <summary>
    /// The amount to grant, fixed by a button click: the parsed _contentValue for the single
    /// choice, three times it for the triple choice.
    /// </summary>
    private int _newValue;



    private GameObject prop;
    //生成点
    private Vector3 startPos;
    //手里的点
    private Vector3 curvePos;
    //飞到这里的点
    private Vector3 endPos;
    //视频单倍或者三倍
    private bool oneOrThree;
    /// <summary>
    /// The value currently shown while JumpNumber counts up.
    /// </summary>
    private int result = 0;
    #endregion

    #region unity生命周期
    private void Awake()
    {
        Init();
        // Both subscriptions last until OnDisable.
        EventSystem.ScoreChange += AdCallBackFunc;
        EventSystem.PlayingAni += CloseReturnAdv;

    }

    void Start()
    {
        _titleComponent.GetComponent<Text>().text = this._titleValue;
        _contentComponent.GetComponent<Text>().text = this._contentValue + "点";
    }



    /// <summary>
    /// CloseReturnAdv sets this flag, and the next Update plays the 15-icon animation. The flag is
    /// cleared first, so one call gives one playback.
    /// </summary>
    bool isMain = false;
    private void Update()
    {
        if (isMain)
        {
            isMain = false;
            PlayingAni(15);
        }

        if (Input.GetKeyDown(KeyCode.K))
        {
          
            PlayingAni(15);
        }
    }
    /// <summary>
    /// CloseModal deactivates the object, so a closed dialog stops reacting to either event here.
    /// </summary>
    private void OnDisable()
    {
        EventSystem.ScoreChange -= AdCallBackFunc;
        EventSystem.PlayingAni -= CloseReturnAdv;
    }
    #endregion

    #region 初始化

    private void Init()
    {
        _bg = transform.Find("Bg").gameObject;
        _titleComponent = transform.Find("Bg/Title").gameObject;
        _contentComponent = transform.Find("Bg/Content").gameObject;
        _leftBtn = transform.Find("Bg/LeftBtn").gameObject;
        _rightBtn = transform.Find("Bg/RightBtn").gameObject;
        _mulImage = transform.Find("Bg/Content/Image").gameObject;
        _mul = _mulImage.GetComponent<Image>();
        this.prop = Resources.Load<GameObject>("Prefabs/Prop/PropIcon");
        _leftBtn.GetComponent<Button>().onClick.AddListener(LeftBtnListener);
        _rightBtn.GetComponent<Button>().onClick.AddListener(RightBtnListener);
        // Starting inactive with a zero background scale lets OpenModal's tween grow the panel
        // from nothing.
        gameObject.SetActive(false);
        _bg.transform.localScale = new Vector3(0, 0, 0);
        ChangeOfWorld(GameMgr.Instance.WorldIndex);
    }

    #endregion

    #region 根据世界切换UI风格

    /// <summary>
    /// In worlds 1 to 3, the left button, right button and background sprites come from indices 0,
    /// 1 and 2 of that world's list, and each world uses its own _mulSprites entry. Any other index
    /// leaves the prefab's look unchanged.
    /// </summary>
    private void ChangeOfWorld(int index)
    {
        //1-玄幻 2：修仙3-都市
        switch (index)
        {
            case 1:
                _leftBtn.GetComponent<Image>().sprite = _fantasySprites[0];
                _rightBtn.GetComponent<Image>().sprite = _fantasySprites[1];
                _bg.GetComponent<Image>().sprite = _fantasySprites[2];
                _mulImage.GetComponent<Image>().sprite = _mulSprites[1];
                Color color;
                ColorUtility.TryParseHtmlString("#876435", out color);
                _contentComponent.GetComponent<Text>().color = color;

                Color color2;
                ColorUtility.TryParseHtmlString("#403E3E", out color2);
                _titleComponent.GetComponent<Outline>().effectColor = color2;
                break;

            case 2:
                _leftBtn.GetComponent<Image>().sprite = _xiuXianSprites[0];
                _rightBtn.GetComponent<Image>().sprite = _xiuXianSprites[1];
                _bg.GetComponent<Image>().sprite = _xiuXianSprites[2];
                _mulImage.GetComponent<Image>().sprite = _mulSprites[2];
                Color color3;
                ColorUtility.TryParseHtmlString("#876435", out color3);
                _contentComponent.GetComponent<Text>().color = color3;
                // Unlike worlds 1 and 3, this world turns off the title outline instead of
                // recolouring it.
                _titleComponent.GetComponent<Outline>().enabled = false;
                break;

            case 3:
                _leftBtn.GetComponent<Image>().sprite = _citySprites[0];
                _rightBtn.GetComponent<Image>().sprite = _citySprites[1];
                _bg.GetComponent<Image>().sprite = _citySprites[2];
                _mulImage.GetComponent<Image>().sprite = _mulSprites[0];
                Color itcolor;
                ColorUtility.TryParseHtmlString("#FFFFFF", out itcolor);
                _contentComponent.GetComponent<Text>().color = itcolor;
                Color itcolor1;
                ColorUtility.TryParseHtmlString("#415F90", out itcolor1);
                _titleComponent.GetComponent<Outline>().effectColor = itcolor1;
                break;
        }
    }
    #endregion

    #region 按钮功能

    private void LeftBtnListener()
    {
        Debug.Log("单倍按钮");
        // Both buttons are disabled so the reward can only be chosen once.
        _leftBtn.GetComponent<Button>().interactable = false;
        _rightBtn.GetComponent<Button>().interactable = false;
        this.oneOrThree = true;
        _newValue = int.Parse(_contentValue);//单倍经验值

        // The single choice needs no ad, so 5 icons fly immediately.
        PlayingAni(5);

    }

    private void RightBtnListener()
    {
        // For example, a _contentValue of "40" gives 120.
        _newValue = int.Parse(_contentValue) * 3;   //三倍经验值
        _leftBtn.GetComponent<Button>().interactable = false;
        _rightBtn.GetComponent<Button>().interactable = false;

        // With an ad loaded, the animation waits for the PlayingAni event, which runs
        // CloseReturnAdv. Otherwise CloseReturnAdv runs directly, so the triple amount is still
        // granted.
        if (ADMgr.Instance.isLoad)
        {
            Debug.Log("三倍按钮");
            this.oneOrThree = false;
            ADMgr.Instance.ShowExpressRewardAd();
        }
        else
        {
            this.oneOrThree = false;
            CloseReturnAdv();
        }

    }

    #endregion

    #region 广告返回方法
    private void AdCallBackFunc()
    {
        Debug.Log("广告回调");
    }
    #endregion

    #region 模态框显示和关闭



    public void OpenModal()//执行动画
    {
        // Activating also triggers Start on the first open, which fills the labels.
        gameObject.SetActive(true);
        _bg.transform.DOScale(new Vector3(1, 1, 1), 0.5f);
    }

    public void CloseModal()//执行动画
    {
        // The object is only deactivated after the shrink tween completes.
        _bg.transform.DOScale(new Vector3(0, 0, 0), 0.5f).OnComplete(() =>
        {
            gameObject.SetActive(false);
        });
    }

    public void DestroyModal(float time = 0f)
    {
        // The object is removed after time seconds; the default 0 removes it at the end of the
        // frame.
        Destroy(this.gameObject, time);
    }
    #endregion

    #region 广告窗口关闭回调执行方法

    private void CloseReturnAdv()
    {
        Debug.Log("广告窗口已关闭");
        isMain = true;

    }
    #endregion


    #region 播放动画

    /// <summary>
    /// 播放动画
    /// </summary>
    private void PlayingAni(int value)
    {

        // Each icon is parented to this dialog and gets start, control and end points in its local
        // space, which PropBezierObj uses for its flight.
        for (int i = 0; i < value; i++)
        {
            //1、生成道具
            GameObject temp = GameObject.Instantiate(prop, this.transform);
            PosLoad();
            temp.transform.localPosition = startPos;
            //2、给道具赋值
            PropBezierObj obj = temp.GetComponent<PropBezierObj>();
            obj.starPos = startPos;
            obj.curvPos = curvePos;
            obj.enPos = endPos;
        }

        Debug.Log("动画播放完毕");

        //数字跳动
        StartCoroutine(JumpNumber(int.Parse(_contentValue), _newValue, 6));
        int newExp = 0;
        // With no loaded property list, or one of a single entry, the stored Exp value is the
        // base; otherwise index 5 of the list is used.
        if (ExperienceMgr.Instance.Properties == null || ExperienceMgr.Instance.Properties.Count == 1)
        {
            // The new experience total is the chosen base plus _newValue, stored as a string.
            newExp = int.Parse(ExperienceMgr.Instance.Exp) + _newValue;
        }
        else
        {
            newExp = int.Parse(ExperienceMgr.Instance.Properties[5]) + _newValue;
        }
        ExperienceMgr.Instance.SetExp(newExp.ToString());

    }

    //计算三个坐标点
    private void PosLoad()//计算坐标
    {
        // Icons launch from whichever button was pressed.
        if (this.oneOrThree)
        {
            startPos = ChangePosition(transform.Find("Bg/LeftBtn").position);
        }
        else
        {
            startPos = ChangePosition(transform.Find("Bg/RightBtn").position);
        }

        // The curve bends through the dialog's own origin and ends on the Content label.
        curvePos = ChangePosition(transform.position);

        endPos = ChangePosition(transform.Find("Bg/Content").position);
    }
    /// <summary>
    /// 把世界坐标转换为本地坐标
    /// </summary>
    /// <param name="worldPosition"></param>
    /// <returns></returns>
    private Vector3 ChangePosition(Vector3 worldPosition)
    {

        // Converting into this transform's space matches the localPosition that PlayingAni assigns
        // to child icons.
        return transform.InverseTransformPoint(worldPosition);

    }
    #endregion

    #region 数字跳动
    /// <summary>
    /// 数字跳动，具体思路为执行的过程中让数字在原有基础上跳动，当执行完毕的时候设为最终值，然后执行关闭模态框
    /// </summary>
    /// <param name="start"></param>
    /// <param name="end"></param>
    /// <param name="jump"></param>
    /// <returns></returns>
    IEnumerator JumpNumber(int start, int end, int jump = 6)
    {
        yield return new WaitForSeconds(1f);
        //如果点击了右侧按钮，也就是三倍按钮，放大闪动效果
        if (!this.oneOrThree)
        {
            // Only the triple choice tweens the multiplier image to full size.
            _mulImage.transform.DOScale(new Vector3(1, 1, 1), 0.5f);
        }

        // Integer steps: for start 100, end 300 and jump 6, delta is 33, so the label shows 133,
        // 166 and so on up to 298.
        int delta = (end - start) / jump;
        result = start;
        for (int i = 0; i < jump; i++)
        {
            result += delta;
            _contentComponent.GetComponent<Text>().text = result.ToString() + "点";
            yield return new WaitForSeconds(0.1f);
        }
        // Integer division can leave a remainder, so the label is forced to the exact end value
        // (300 in the example above).
        result = end;
        _contentComponent.GetComponent<Text>().text = result.ToString() + "点";

        //数字停顿1s之后再关闭
        yield return new WaitForSeconds(1f);
        StopCoroutine(JumpNumber(start, end, jump));
        // The dialog closes about one second after the final number is shown.
        CloseModal();
    }
    #endregion
}
