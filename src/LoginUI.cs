/*
 * Drives the login screen: an entry button, two side buttons with looping tweens, links to the
 * user agreement and privacy pages, and a link button whose address comes from a server request.
 * Awake builds the response callback, stores the device identifier as the user account, binds
 * children and hooks up the agreement and privacy buttons. Each enable asks the server for the
 * link, preloads a reward ad and fades in three buttons, which only take clicks once their fade is
 * done. Disabling the screen removes the web views that the agreement and privacy buttons opened.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;
using LitJson;
/// <summary>
///  登录界面脚本
/// </summary>
public class LoginUI : MonoBehaviour
{
    private Transform _left_start;
    private Transform _right_start;
    private Transform _webClass;
    private Tween _left_tween_scale;
    private Tween _left_tween_move;
    private Tween _right_tween_scale;
    private Tween _right_tween_move;
    private Button _agrBtn;
    private Button _priBtn;
    private GameObject _button;
    private GameObject _strengthen;
    private GameObject _cinstell;
    private System.Action<bool, string> actionRes;
    private string _qqUrl;
    public GameObject _webViewPrefeb;
    void Awake()
    {
        // Init has to run before OnEnable calls PostQQUrl; Unity runs Awake first, so actionRes is
        // set by the time the request goes out.
        Init();
        AAkitMgr.Instance._userAccount = SystemInfo.deviceUniqueIdentifier;
        //获取tween
        _left_start = transform.Find("Start/left");
        _right_start = transform.Find("Start/right");

        _button = transform.Find("Button").gameObject;
        _strengthen = transform.Find("Strengthen").gameObject;
        _cinstell = transform.Find("Cinstell").gameObject;
        _agrBtn = transform.Find("TextBox/Ctrl/AgrBtn").GetComponent<Button>();
        _priBtn = transform.Find("TextBox/Ctrl/PriBtn").GetComponent<Button>();


        _agrBtn.onClick.AddListener(AgrBtnFunc);
        _priBtn.onClick.AddListener(PriBtnFunc);
        _webClass = transform.Find("webClass");
        // When this event fires, IsAuthentication closes the app unless the user type is 4.
        EventSystem.AntiAddictionKit += IsAuthentication;
    }
    private void OnEnable()
    {
        PostQQUrl();
        ADMgr.Instance.LoadExpressRewardAd();
        ShowBtn();
    }
    void Start()
    {
        LeftStartFunc();
        RightStartFunc();
    }

    private void OnDisable()
    {
        // Child 0 is kept and every later child is destroyed. Destroy takes effect at the end of
        // the frame, so childCount stays the same during the loop and each index stays valid.
        for (int i = 0; i < _webClass.childCount; i++)
        {
            if (i == 0)
            {
                continue;
            }
            else
            {
                Destroy(_webClass.GetChild(i).gameObject);

            }

        }
    }

    /// <summary>
    /// Shows the message for three seconds, hides it, waits another half second and then quits,
    /// about 3.5 seconds in all.
    /// </summary>
    private IEnumerator ShowTipsQuit(string msg, Color color, int fontSize, float Ypos)
    {
        UIMgr.Instance.ShowQuitText(msg, color, fontSize, Ypos, 1f);
        yield return new WaitForSeconds(3f);
        UIMgr.Instance.CloseQuitText();
        yield return new WaitForSeconds(0.5f);
        Application.Quit();
    }
    /// <summary>
    /// 点击生命花重启展示UI
    /// </summary>
    void ShowBtn()
    {
        // The listener is attached only after the fade finishes, so taps during the fade-in do
        // nothing. The listener of an earlier visit is removed first, so a click runs it once.
        _button.GetComponent<Image>().DOFade(1, 1.5f).OnComplete(() =>
        {
            _button.GetComponent<Button>().onClick.RemoveAllListeners();
            _button.GetComponent<Button>().onClick.AddListener(() =>
            {
                // User type 4, or the skipRealName flag, goes straight to the Talent state; any
                // other user is sent to the kit's login first.
                if (AAkitMgr.Instance.GetAAkitUserType() == 4 || GameMgr.Instance.skipRealName)
                {
                    GameMgr.Instance._gameStates = Tools.GameStates.Talent;
                }
                else
                    AAkitMgr.Instance.AAkitLogin();
            });
        });
        _strengthen.GetComponent<Image>().DOFade(1, 1.5f).OnComplete(() =>
        {
            _strengthen.GetComponent<Button>().onClick.RemoveAllListeners();
            _strengthen.GetComponent<Button>().onClick.AddListener(() =>
            {
                UIMgr.Instance.OpenExperPage();
            });
        });
        _cinstell.GetComponent<Image>().DOFade(1, 1.5f).OnComplete(() =>
        {
            _cinstell.GetComponent<Button>().onClick.RemoveAllListeners();
            _cinstell.GetComponent<Button>().onClick.AddListener(() =>
            {


                // _qqUrl is only set when the server answers with code "1", so before that it
                // holds whatever it had, null at first.
                Application.OpenURL(_qqUrl);
            });
        });
    }

    /// <summary>
    /// 提示信息
    /// </summary>
    private IEnumerator ShowTips(string str, Color color)
    {
        // Fixed style: font size 28 at height 600, shown for two seconds.
        UIMgr.Instance.ShowQuitText(str, color, 28, 600, 0.6f);
        yield return new WaitForSeconds(2f);
        UIMgr.Instance.CloseQuitText();


    }
    private void IsAuthentication()
    {
        if (AAkitMgr.Instance.GetAAkitUserType() == 4)
        {
        }
        else
        {
            Application.Quit();
        }
    }


    /// <summary>
    /// 右按钮的大小变化旋转
    /// </summary>
    private void RightStartFunc()
    {
        // The scale pulse repeats every 0.7 seconds, while the sideways drift to x = 79 takes 15
        // seconds each way; both loop until killed.
        _right_tween_scale = _right_start.DOScale(new Vector3(1.01f, 1.01f, 1.01f), 0.7f).SetLoops(-1, LoopType.Yoyo);
        _right_tween_move = _right_start.DOLocalMoveX(79f, 15, false).SetLoops(-1, LoopType.Yoyo);
    }
    /// <summary>
    /// 左按钮的大小变化旋转
    /// </summary>
    private void LeftStartFunc()
    {
        // Mirrors the right side, drifting to x = -23 over 15 seconds.
        _left_tween_scale = _left_start.DOScale(new Vector3(1.01f, 1.01f, 1.01f), 0.7f).SetLoops(-1, LoopType.Yoyo);
        _left_tween_move = _left_start.DOLocalMoveX(-23f, 15, false).SetLoops(-1, LoopType.Yoyo);
    }
    /// <summary>
    /// 用户协议按钮事件
    /// </summary>
    private void AgrBtnFunc()
    {
        Debug.Log("用户协议");
        // Every click makes a new web view under _webClass, so repeated clicks stack them up until
        // OnDisable clears them.
        GameObject webView = Instantiate(_webViewPrefeb, _webClass);
        webView.GetComponent<UniWebView>().url = "https://portal.example/privacy/index?id=21";
    }
    /// <summary>
    /// 隐私按钮事件
    /// </summary>
    private void PriBtnFunc()
    {
        Debug.Log("隐私");
        GameObject webView = Instantiate(_webViewPrefeb, _webClass);
        webView.GetComponent<UniWebView>().url = "https://portal.example/privacy/index?id=20";
    }

    /// <summary>
    /// 委托实例化
    /// </summary>
    private void Init()
    {
        actionRes = (isError, str) =>
        {
            if (!isError)
            {
                Debug.Log(str);
                // The reply must carry a "code" field and, on success, data.url; the code is
                // compared as the string "1".
                JsonData jsonObject = JsonMapper.ToObject(str);
                if (jsonObject["code"].ToString() == "1")
                {

                    _qqUrl = jsonObject["data"]["url"].ToString();
                }

            }
            else
            {
                Debug.Log("请求异常:" + str);
            }
        };
    }

    /// <summary>
    /// 请求QQ链接
    /// </summary>
    void PostQQUrl()
    {
        HttpDataYears httpData = new HttpDataYears();
        httpData.deviceId = SystemInfo.deviceUniqueIdentifier;
        httpData.time = Tools.GetTimeStamps();
        // The signature is built from the same time value that is sent, so the server can check
        // the two together.
        httpData.sign = Tools.UserMd5(httpData.time);
        HttpRequest.Instance.HttpPost("https://portal.example/app/qqurl", httpData, actionRes);
    }
}
