using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 界面管理：提示文字、加载遮罩、灵根提示、修仙界面、调试窗口、结算弹窗
/// </summary>
public class UIMgr : MonoBehaviour
{
    private static UIMgr Inst;
    public static UIMgr Instance
    {
        get
        {
            return Inst;
        }
    }

    public Text QuitText;
    public GameObject LoadingPage;
    public GameObject TalentTips;
    public GameObject ExperPage;
    public GameObject DebugWindow;
    public Text LogText;
    public GameObject ModalPrefab;

    private void Awake()
    {
        Inst = this;
        //调试窗口收集日志
        Application.logMessageReceived += AddLog;
    }

    private void AddLog(string condition, string stackTrace, LogType type)
    {
        LogText.text += condition + "\n";
    }

    //显示提示文字，淡入
    public void ShowQuitText(string text, Color color, int fontSize, float y, float time)
    {
        QuitText.gameObject.SetActive(true);
        QuitText.text = text;
        QuitText.fontSize = fontSize;
        QuitText.color = new Color(color.r, color.g, color.b, 0);
        QuitText.transform.localPosition = new Vector3(QuitText.transform.localPosition.x, y, 0);
        QuitText.DOFade(1, time);
    }

    public void CloseQuitText()
    {
        QuitText.gameObject.SetActive(false);
    }

    //修仙界面
    public void OpenExperPage()
    {
        ExperPage.SetActive(true);
    }

    public void CloseExperPage()
    {
        ExperPage.SetActive(false);
    }

    //灵根已选满提示，自动关闭
    public void OpenTalentTips()
    {
        TalentTips.SetActive(true);
        Invoke("CloseTalentTips", 1.5f);
    }

    private void CloseTalentTips()
    {
        TalentTips.SetActive(false);
    }

    //加载遮罩
    public void OpenLoadingPage()
    {
        LoadingPage.SetActive(true);
    }

    public void CloseLoadingPage()
    {
        LoadingPage.SetActive(false);
    }

    //创建结算弹窗
    public ModlUI CreateModal()
    {
        return Instantiate(ModalPrefab, transform).GetComponent<ModlUI>();
    }

    //调试窗口
    public void ClearLog()
    {
        LogText.text = "";
    }

    public void CloseDebugWindow()
    {
        DebugWindow.SetActive(false);
    }
}
