/*
 * Represents one selectable talent entry. Start finds the button and text children, hooks up the
 * click and styles the entry by rarity. Clicks move the entry into and out of the shared
 * MsgInfo._talentData list, which is capped at three: at the cap, an unselected entry only opens a
 * tip, while a selected one can still be turned off. Each frame, Update either disables the button
 * when _isClick is false, or restyles it with the selected look or the rarity look.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Coffee.UIEffects;

public class TalentData : MonoBehaviour
{
    private int Rarity;
    private string Label;
    private int Id;
    private bool IsOn;
    private bool IsClick;
    private GameObject _bg;
    private GameObject _text;
    private Color newColor;
    public int _rarity
    {
        get { return Rarity; }
        set { Rarity = value; }
    }
    public string _label
    {
        get { return Label; }
        set { Label = value; }
    }
    public int _id
    {
        get { return Id; }
        set { Id = value; }
    }
    public bool _isOn
    {
        get { return IsOn; }
        set { IsOn = value; }
    }
    public bool _isClick
    {
        get { return IsClick; }
        set { IsClick = value; }
    }

    // Start is called before the first frame update
    void Start()
    {
        _bg = transform.Find("Button").gameObject;
        _text = transform.Find("Button/Text").gameObject;
        transform.Find("Button").GetComponent<Button>().onClick.AddListener(IsClicked);
        SetLabelData(_rarity); 
    }

    //讲可解锁的词条状态判断
    private void IsClicked()
    {
        // With two entries selected, clicking an unselected one adds it and brings the count to
        // three. After that, clicking a fourth entry only opens the tip.
        if(MsgInfo._talentData.Count >= 3)
        {
            switch (_isOn){
                case false:        //如果当前状态为关闭，弹出提示框
                    UIMgr.Instance.OpenTalentTips();
                    break;
                case true:         //如果当前状态为开启，进行修正操作
                    _isOn = false;  //修改当前状态
                    MsgInfo._talentData.Remove(this);    //移除当前列表
                    break;
            }
        }
        else
        {
            // An add happens only while Count is at most 2, so this path can never push the list
            // past three.
            _isOn = !_isOn;
            if (_isOn)
            {
                MsgInfo._talentData.Add(this);
            }
            else
            {
                MsgInfo._talentData.Remove(this);
            }
            
        }        
    }

    //分为4个阶段，普通，稀有，传奇，史诗
    //有边框==稀有，有扫光==传奇，有动画==史诗
    // Update is called once per frame
    void Update()
    {
        //如果人生不满足解锁条件
        if (!IsClick)
        {
            // Nothing in this class sets interactable back to true.
            _bg.GetComponent<Button>().interactable = false;
        }
        else
        {
            //激活状态时
            if (_isOn)
            {
                // Index 4 is the selected look, so TalentBorder needs at least five sprites.
                _bg.GetComponent<Image>().sprite = GameMgr.Instance.TalentBorder[4];                
                _text.GetComponent<Text>().color = Color.white;
            }
            else
            {
                _text.GetComponent<Text>().color = Color.black;
                // The rarity style is reapplied every frame while the entry is off, which restores
                // its look after deselection. For rarities 0 to 3 this also replaces the black
                // text colour set just above.
                SetLabelData(_rarity);
            }
            
        }
    }

    //按照稀有度进行外观设计
    //0级无边框无动画
    //1级有边框
    //2级有金质光晕动画和按钮动画
    //3级有彩虹光晕动画和按钮动画
    private void SetLabelData(int rarity){
        // Rarities outside 0 to 3 change nothing. Rarities 2 and 3 enable UIShiny and play
        // TalentAnim, while 0 and 1 only switch the Animator off and never touch UIShiny.
        switch (rarity)
        {
            case 0:
                _bg.GetComponent<Image>().sprite = GameMgr.Instance.TalentBorder[0];
                Color color0;
                ColorUtility.TryParseHtmlString("#282626", out color0);
                _text.GetComponent<Text>().color = color0;
                _text.GetComponent<Text>().text = _label;
                _bg.GetComponent<Animator>().enabled = false;
                break;
            case 1:
                _bg.GetComponent<Image>().sprite = GameMgr.Instance.TalentBorder[1];
                _bg.GetComponent<Animator>().enabled = false;
                Color color1;
                ColorUtility.TryParseHtmlString("#282626", out color1);
                _text.GetComponent<Text>().color = color1;
                _text.GetComponent<Text>().text = _label;
                break;
            case 2:
                ColorUtility.TryParseHtmlString("#f2f2f2", out newColor);
                _bg.GetComponent<Image>().sprite = GameMgr.Instance.TalentBorder[2];  //按钮位图
                _bg.GetComponent<UIShiny>().enabled = true; //按钮扫光
                _text.GetComponent<Text>().color = newColor;
                _text.GetComponent<Text>().text = _label;
                _bg.GetComponent<Animator>().Play("TalentAnim");
                break;
            case 3:
                ColorUtility.TryParseHtmlString("#f2f2f2", out newColor);
                _bg.GetComponent<Image>().sprite = GameMgr.Instance.TalentBorder[3];  //按钮位图
                _text.GetComponent<Text>().text = _label;
                _bg.GetComponent<UIShiny>().enabled = true; //按钮扫光
                _text.GetComponent<Text>().color = newColor;
                _bg.GetComponent<Animator>().Play("TalentAnim");
                break;
        }
    }
}
