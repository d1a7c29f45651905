/*
 * Drives the end-of-game panel. Start finds its children by path, wires the return and share
 * buttons, chooses QR sprites from GameMgr.Instance.WorldIndex and starts a coroutine that takes a
 * screenshot. Other code sets the static result fields, and while gameOverJudgment is true, every
 * frame shows either the win image or the lose image along with the ending text. The screenshot is
 * read from the frame at end of frame, saved as a PNG and passed to Android's media scanner. The
 * two wired share buttons launch another app by package name through ShareMgr.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;
using UnityEngine;
using UnityEngine.UI;

public class OverGameSc : MonoBehaviour
{
    /// <summary>
    /// These statics are shared by every instance and are not reset when the panel is destroyed, so
    /// callers set them for each game over.
    /// </summary>
    public static bool gameOverJudgment;
    public static bool victoryJudgment;
    public static int age{get;set;}
    public static string overGameContent{get;set;}
    private GameObject winIm;
    private GameObject loseIm;
    private Text deathAge;
    private Text overText;
    public Sprite[] QRs;
    public Sprite[] QRtext;
    public Sprite[] OverButton;
    private Button wechatBtn;
    private Button qqBtn;
    private Button ciroffriBtn;
    private Button tiktokBtn;
    private Button weiboBtn;
    private Button returnBtn;
    private GameObject shareTObj;
    private GameObject QRImage;
    private Text shareT;
    private Image _qRtext;

    // Start is called before the first frame update
    void Start()
    {
        // The paths must match the prefab hierarchy. When Find returns null, reading gameObject or
        // calling GetComponent on it throws.
        winIm = this.transform.Find("OverBg/WinIm").gameObject;
        loseIm = this.transform.Find("OverBg/LoseIm").gameObject;
        deathAge = this.transform.Find("OverBg/LoseIm/DeathAge").GetComponent<Text>();
        overText = this.transform.Find("OverBg/OverText").GetComponent<Text>();
        returnBtn = this.transform.Find("OverBg/ReturnBtn").GetComponent<Button>();
        QRImage = this.transform.Find("OverBg/QR").gameObject;
        returnBtn.onClick.AddListener(ReturnBack);

        shareTObj = this.transform.Find("OverBg/ShareText").gameObject;
        shareT = this.transform.Find("OverBg/ShareText/Text").GetComponent<Text>();
        //二维码底图
        _qRtext = this.transform.Find("OverBg/QR/QRText").GetComponent<Image>();
        wechatBtn = this.transform.Find("OverBg/Box/WechatBtn").GetComponent<Button>();
        qqBtn = this.transform.Find("OverBg/Box/QQBtn").GetComponent<Button>();
        wechatBtn.onClick.AddListener(Wechat);
        qqBtn.onClick.AddListener(QQShare);
        // Values other than 1 to 3 keep the prefab's sprites. The text sprite index does not
        // follow the world number: world 1 uses QRtext[1], world 2 uses QRtext[2] and world 3 uses
        // QRtext[0].
        switch (GameMgr.Instance.WorldIndex)
        {
            case 1:
                QRImage.GetComponent<Image>().sprite = QRs[0];
                _qRtext.sprite = QRtext[1];
                break;
            case 2:
                QRImage.GetComponent<Image>().sprite = QRs[1];
                _qRtext.sprite = QRtext[2];
                Color color;
                ColorUtility.TryParseHtmlString("#856236", out color);
                overText.color = color;
                break;
            case 3:
                QRImage.GetComponent<Image>().sprite = QRs[2];
                _qRtext.sprite = QRtext[0];
                break;
        }

        StartCoroutine(ScreenShotD());
    }

    // Update is called once per frame
    void Update()
    {
        if (gameOverJudgment)
            Judgment();
    }

    IEnumerator ScreenShotD()
    {
        // Invoke starts the capture after 0.5 s of scaled time. The message appears at 0.6 s of
        // real time and is hidden 2 s after that.
        Invoke("ScreenShotOnClick", 0.5f);
        yield return new WaitForSecondsRealtime(0.6f);
        shareTObj.SetActive(true);
        shareT.text = "截图已保存，请点击分享";
        yield return new WaitForSecondsRealtime(2f);
        shareTObj.SetActive(false);
    }

    private void Judgment()
    {
        if (victoryJudgment)
        {
            winIm.SetActive(true);
            loseIm.SetActive(false);
            overText.text = overGameContent;
        }
        else
        {
            winIm.SetActive(false);
            loseIm.SetActive(true);
            // The age sits on its own line below the label. For example, age 80 shows the label
            // and then 80 followed by the year unit.
            deathAge.text = "享年\n" + age + "岁";
            overText.text = overGameContent;
        }
    }

    //按钮返回事件
    private void ReturnBack()
    {
        Destroy(this.gameObject);
    }

    //分享按钮事件
    private void Wechat() { ShareMgr.Instance.OpenPackage("com.tencent.mm"); }
    private void QQShare() { ShareMgr.Instance.OpenPackage("com.tencent.mobileqq"); }
    private void CirOfFri() { Debug.Log("朋友圈分享"); }
    private void TikTok() { Debug.Log("抖音分享"); }
    private void Weibo() { Debug.Log("微博分享"); }

    //截屏操作
    private void ScreenShotOnClick()
    {
        StartCoroutine(ScreenShot());
        Debug.Log("按钮按下");
    }

    //截屏保存路径
    public string ScreenShotPath()
    {
        string SSPath = "";
        RuntimePlatform _platform = Application.platform;
        switch (_platform)
        {
            case RuntimePlatform.WindowsEditor:
                break;
            case RuntimePlatform.WindowsPlayer:
                break;
            case RuntimePlatform.Android:
                // Only Android gets a directory; on other platforms the file goes to the working
                // directory.
                SSPath = "/storage/emulated/0/Camera/screenshot/";     //安卓的储存路径
                break;
            case RuntimePlatform.IPhonePlayer:  
                break;
        }
        // An empty path skips this step. CreateDirectory also creates any missing parent folders.
        if (SSPath != "" && !Directory.Exists(SSPath))
        {
            Directory.CreateDirectory(SSPath);
        }
        return SSPath;
    }

    private IEnumerator ScreenShot()
    {
        // The pixels are read only after WaitForEndOfFrame, when rendering of the current frame
        // has finished.
        Texture2D tex = new Texture2D(Screen.width, Screen.height, TextureFormat.RGBA32, true);
        yield return new WaitForEndOfFrame();
        tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0, true);
        tex.Apply();

        // Yielding an object that is not a wait instruction makes the coroutine resume on the next
        // frame.
        yield return tex;

        byte[] byt = tex.EncodeToPNG();
        // The PNG bytes are already encoded, so the texture can be released here.
        Destroy(tex);
        // The name is timestamped to the second, so two captures within the same second write the
        // same file, and the second replaces the first.
        string fileName = DateTime.Now.ToString("yyyyMMddHHmmss") + "OtherWord.png";
        string path = ScreenShotPath() + fileName;
        File.WriteAllBytes(path, byt);

        string[] paths = new string[] { path };

        //最后使用这个函数媒体扫描
        ScanFile(paths);

        yield return new WaitForSecondsRealtime(0.1f);
        Debug.Log("截屏协程完毕");
    }

    private void ScanFile(string[] path)
    {
        // Gets the current activity from UnityPlayer and calls the static
        // MediaScannerConnection.scanFile, so the new PNG is indexed. With null MIME types,
        // Android infers the type from the file extension.
        using (AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            AndroidJavaObject currentActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            using (AndroidJavaObject o = new AndroidJavaObject("android.media.MediaScannerConnection", currentActivity, null))
            {
                o.CallStatic("scanFile", currentActivity, path, null, null);
            }
        }
    }
}
