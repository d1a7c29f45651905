/*
 * Drives the splash and consent screen. Start checks three Android permissions (fine location,
 * external storage write and phone state), then fades the splash image out over two seconds. If
 * all three were granted, the ad manager starts at once and the fade ends by moving the game to
 * Loading. Otherwise the consent panel replaces the splash. From there the player can open the
 * agreement or privacy page in a web view, accept (which starts ads and moves to Loading) or quit.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Android;


public class AdvicePageUI : MonoBehaviour
{
    private GameObject _info_1;
    private GameObject _info_2;

    private Transform _webClass;

    public GameObject _webViewPrefab;

    private bool HasAuthorize;

    private void Awake()
    {
        transform.Find("info_2/tips/ctr/exit").GetComponent<Button>().onClick.AddListener(ExitGame);
        transform.Find("info_2/tips/ctr/sumbit").GetComponent<Button>().onClick.AddListener(SubmitGame);
        _webClass = transform.Find("WebViewClass");
        transform.Find("info_2/tips/btn_1").GetComponent<Button>().onClick.AddListener(UserAgreement);
        transform.Find("info_2/tips/btn_2").GetComponent<Button>().onClick.AddListener(Privacy);
    }

    private void Start()
    {
        _info_1 = transform.Find("info_1").gameObject;
        _info_2 = transform.Find("info_2").gameObject;

        GetAuthorize();

        FirstImageClose();
    }

    //关闭游戏启动页
    private void FirstImageClose()
    {
        //开始淡出效果
        _info_1.GetComponent<Image>().DOFade(0, 2f).OnComplete(() =>
         {
             // HasAuthorize was set by GetAuthorize in Start before the fade began, so this choice
             // reflects the permissions held at startup.
             if (HasAuthorize)
             {
                 GameMgr.Instance._gameStates = Tools.GameStates.Loading;
             }
             else
             {
                 _info_2.SetActive(true);
                 _info_1.SetActive(false);
             }
         });


    }

    private void OnDisable()
    {
        // Child 0 of the web view holder is kept; only the views added by the agreement buttons
        // are destroyed. Destroy is deferred to the end of the frame, so the child count stays
        // fixed during the loop.
        for (int i = 0; i < _webClass.childCount; i++)
        {
            if (i == 0)
            {
                continue;
            }
            Destroy(_webClass.GetChild(i).gameObject);
        }
    }

    //用户协议
    void UserAgreement()
    {
        GameObject webUser = Instantiate(_webViewPrefab,_webClass);
        webUser.GetComponent<UniWebView>().url = "https://docs.example/ysjyhxy222.html";
    }

    //隐私政策
    void Privacy()
    {
        GameObject webPir = Instantiate(_webViewPrefab, _webClass);
        webPir.GetComponent<UniWebView>().url = "https://docs.example/ysjyszc222.html";
    }

    //获取用户授权
    void GetAuthorize()
    {
        //检测是否获取到权限
        if (!Permission.HasUserAuthorizedPermission(Permission.FineLocation) || !Permission.HasUserAuthorizedPermission(Permission.ExternalStorageWrite) || !Permission.HasUserAuthorizedPermission("android.permission.READ_PHONE_STATE"))
        {
            // All three permissions must be granted; one missing one sends the player to the
            // consent panel.
            HasAuthorize = false;
        }
        else
        {
            HasAuthorize = true;
            ADMgr.Instance.InitAdMgr();
        }
    }

    //用户点击授权并开始游戏
    private void SubmitGame()
    {
        //授权相关
        ADMgr.Instance.InitAdMgr();

        // Accepting does not request or re-check permissions; it only starts ads and moves to
        // Loading.
        GameMgr.Instance._gameStates = Tools.GameStates.Loading;
    }

    //退出游戏按钮
    private void ExitGame()
    {
        Application.Quit();
    }
}
