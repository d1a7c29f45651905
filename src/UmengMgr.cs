using Umeng;
using UnityEngine;

/// <summary>
/// 友盟统计：以设备号登录、退出时登出
/// </summary>
public class UmengMgr : MonoBehaviour
{
    private static UmengMgr Inst;
    public static UmengMgr Instance
    {
        get
        {
            return Inst;
        }
    }

    private void Awake()
    {
        Inst = this;
    }

    public void ProfileSignIn()
    {
        GA.ProfileSignIn(SystemInfo.deviceUniqueIdentifier);
    }

    public void ProfileSignOff()
    {
        GA.ProfileSignOff();
    }
}
