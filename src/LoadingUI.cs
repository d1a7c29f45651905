/*
 * Loads talent data while showing a progress bar, then moves the game to its start state. On each
 * enable the slider is reset to zero, a time stamp is taken, the response callback is built and
 * the talent request is posted. Update fills the bar, and once it is full it schedules the state
 * change one second later.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingUI : MonoBehaviour
{
    private System.Action<bool, string> actionRes;
    private TalentHttpData _talentHttpData = new TalentHttpData();
    private HttpData httpData = new HttpData();
    private Slider slider;
    private string _time;
    private string _sign;

    //初始化组件
    void OnEnable()
    {
        slider = transform.Find("Loding/Slider").GetComponent<Slider>();
        slider.value = 0;

        // One time stamp serves as both the request's time field and the input to its signature,
        // so the two always match.
        _time = Tools.GetTimeStamps();
        Init();
        PostTalentList();
    }

    /// <summary>
    /// 跳转下个界面
    /// </summary>
    private void GoToNextPage()
    {
        GameMgr.Instance._gameStates = Tools.GameStates.Start;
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
                try
                {
                    // A body that fails to parse is logged and the exception is rethrown, so it
                    // escapes the callback.
                    _talentHttpData = LitJson.JsonMapper.ToObject<TalentHttpData>(str);
                }
                catch (System.Exception e)
                {
                    Debug.Log(e + "---error");
                    throw;
                }

            }
            else
            {
                Debug.Log("请求异常:" + str);
            }
        };
    }

    /// <summary>
    /// 慢慢加载滑动条
    /// </summary>
    void Update()
    {
        if (slider.value < 1.0f)
        {
            // At 0.5 per second the bar goes from 0 to 1 in about two seconds, so the state change
            // comes roughly three seconds after enable.
            slider.value += Time.deltaTime * 0.5f;
        }
        else
        {
            slider.value = 1;
            // Once the bar is full, this runs every frame, so GoToNextPage is queued only while
            // none is pending.
            if (!IsInvoking("GoToNextPage"))
            {
                Invoke("GoToNextPage", 1);
            }
        }
    }

    /// <summary>
    /// 请求灵根数据
    /// </summary>
    void PostTalentList()
    {
        httpData.id = 1;
        httpData.time = _time;
        httpData.sign = Tools.UserMd5(_time);
        HttpRequest.Instance.HttpPost("https://portal.example/app/talent", httpData, actionRes);
    }
}
