/*
 * Scene singleton that launches an installed Android app by its package name. It asks the package
 * manager for the app's launch intent and starts it from the given activity, or from Unity's
 * current activity when none is passed. A package that has no launch intent is only logged.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShareMgr : MonoBehaviour
{
    private static ShareMgr Inst;
    public static ShareMgr Instance{
        get{
            return Inst;
        }
    }
    private void Awake() {
        Inst = this;
    }
    public void OpenPackage(string pkgName,AndroidJavaObject activity = null){
        if (activity == null){
            AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            activity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        }
        using (AndroidJavaObject packageManager = activity.Call<AndroidJavaObject>("getPackageManager")){
		using (AndroidJavaObject intent = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", pkgName)){
	    	if(intent!=null){
				activity.Call("startActivity", intent);
			}
			else{
				Debug.Log("未安装此软件："+pkgName);
			}
		}
       }
    }
}
