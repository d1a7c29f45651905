using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 灵根选择界面：每个灵根一行，选满三个进入属性界面
/// </summary>
public class TalentUI : MonoBehaviour
{
    public GameObject TalentPre;
    private Transform _content;

    private void Awake()
    {
        _content = transform.Find("Mask/TalentList/Viewport/Content");
        transform.Find("NextBtn").GetComponent<Button>().onClick.AddListener(NextBtn);
    }

    private void OnEnable()
    {
        //没有灵根行时按列表生成
        if (_content.childCount == 0)
        {
            RenderList();
        }
    }

    void RenderList()
    {
        for (int i = 0; i < TalentHttpData.data.Count; i++)
        {
            TalentData talent = Instantiate(TalentPre, _content).AddComponent<TalentData>();
            talent._id = TalentHttpData.data[i].id;
            talent._rarity = TalentHttpData.data[i].weight;
            talent._label = TalentHttpData.data[i].name + "(" + TalentHttpData.data[i].content + ")";
            talent._isClick = true;
        }
    }

    //下一步：选满三个灵根进入属性界面，否则提示
    void NextBtn()
    {
        if (MsgInfo._talentData.Count == 3)
        {
            GameMgr.Instance._gameStates = Tools.GameStates.Property;
        }
        else
        {
            UIMgr.Instance.OpenTalentTips();
        }
    }

    //清空灵根行，下一局重新生成
    public void ClearUI()
    {
        for (int i = 0; i < _content.childCount; i++)
        {
            Destroy(_content.GetChild(i).gameObject);
        }
    }
}
