/*
 * Wraps the anti-addiction SDK in a scene singleton. Awake publishes the instance, subscribes
 * onAntiAddictionHandler to the result delegate and applies the SDK configuration. Start then
 * hands that delegate to the SDK's init. Login and the user-type query both pass _userAccount, so
 * it has to be filled in before AAkitLogin is called. Every SDK result arrives in
 * onAntiAddictionHandler, which turns the code into a status text and, for code 500 only, calls
 * EventSystem.AntiAddictionKitFunc.
 */
using AntiAddiction.OpenSource;
using UnityEngine;

public class AAkitMgr : MonoBehaviour
{
    private static AAkitMgr Inst;
    /// <summary>
    /// Receives every result the SDK reports, as a result code and a message.
    /// </summary>
    [HideInInspector]public System.Action<int,string> onAntiAddictionResult;
    [HideInInspector]public string callbackStatus = "";
    [HideInInspector]public string _userAccount;
    public static AAkitMgr Instance{
        get{
            return Inst;
        }
    }
    

    void Awake()
    {
        Inst = this;
        // The handler must be attached before Init runs in Start. Init passes the delegate's value
        // at that moment, and a handler added afterwards would not be in what the SDK received.
        this.onAntiAddictionResult += this.onAntiAddictionHandler;
        // Awake runs before Start on this object, so the configuration is already applied when
        // init is called.
        BuildSdkConfig();
    }


    // Start is called before the first frame update
    void Start()
    {
        Init();
    }

    private void Init()
    {
        AntiAddiction.OpenSource.AntiAddiction.init(onAntiAddictionResult);
    }

    //配置sdk
    private void BuildSdkConfig()
    {
        AntiAddictionConfig config = new AntiAddictionConfig.Builder()
       // 使用SDK实名认证，开启实名免弹窗
       .UseSdkRealName(true)
       // 使用SDK支付限制
       .UseSdkPaymentLimit(false)
       // 使用SDK游戏时长限制
       .UseSdkOnlineTimeLimit(false)
       // 是否显示切换账号按钮
       .ShowSwitchAccountButton(false)
       // 构建配置对象
       .Build();
        // 应用配置
        AntiAddiction.OpenSource.AntiAddiction.fuctionConfig(config);
    }

//游戏账户登录
    public void AAkitLogin()
    {
        AntiAddiction.OpenSource.AntiAddiction.login(_userAccount, 0);
    }


    //用户登录后，判断是否为未成年人
    public int GetAAkitUserType()
    {
        // Uses the same _userAccount as AAkitLogin, so it only refers to the logged-in user if
        // that field has not changed since login.
        int i = AntiAddiction.OpenSource.AntiAddiction.getUserType(_userAccount);
        return i;
    }


    //登录回调方法，用于确认当前登录状态，游戏是否可以开始
    //进入游戏(code = 500)
    //未成年人进入游戏(code = 500)
    //游戏时间限制到达(code = 1030)
    //防沉迷SDK弹出窗口   (code = 2000)
    //防沉迷SDK弹出窗口关闭  （code = 2500）

    //当未成年人走完实名认证流程后，有16~18岁跟8~16岁两类，然后在具体时间段，遇到特定事件后，会收到登录回调
    //防沉迷sdk弹窗  (code = 2000)、
    //聊天无限制(code = 1080)、
    //实名成功(code = 1010)
    //付费不受限制(code = 1020)
    //打开实名窗口(code = 1060)、
    //防沉迷SDK弹出窗口关闭  （code = 2500）
    //用户类型变更(code = 1500)
    public void onAntiAddictionHandler(int resultCode, string msg)
    {
        // Codes that no branch below matches keep this fallback text, which contains the raw code.
        // For example, 1040 leaves "onAntiAddictionHandler1040".
        callbackStatus = "onAntiAddictionHandler" + resultCode;
        if (resultCode == 500)
        {
            callbackStatus = "进入游戏成功";
            // This is the only branch that does more than set the status text: code 500 is the
            // signal that the game may start.
            EventSystem.AntiAddictionKitFunc();

        }
        else if (resultCode == 1000)
        {
            callbackStatus = "点击切换账号";
        }
        else if (resultCode == 1010)
        {
            callbackStatus = "实名成功";
        }
        else if (resultCode == 1015)
        {
            callbackStatus = "实名失败";
        }
        else if (resultCode == 1020)
        {
            callbackStatus = "付费不受限制";
        }
        else if (resultCode == 1025)
        {
            // Only this branch adds the SDK's message to the status text.
            callbackStatus = "付费受限：" + msg;
        }
        else if (resultCode == 1030)
        {
            callbackStatus = "游戏时长已达限制";
        }
        else if (resultCode == 1060)
        {
            callbackStatus = "打开实名窗口";
        }
        else if (resultCode == 1080)
        {
            callbackStatus = "聊天无限制";
        }
        else if (resultCode == 1500)
        {
            callbackStatus = "用户类型变更";
        }
        else if (resultCode == 2000)
        {
            callbackStatus = "SDK窗口弹出";
        }
        else if (resultCode == 2500)
        {
            callbackStatus = "SDK窗口消失";
        }
        Debug.Log(callbackStatus);
    }
}
