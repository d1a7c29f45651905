/*
 * Central scene singleton that shows one page at a time according to _gameStates and reports how
 * long the session lasted. Awake records a start timestamp, and Start signs in the profile on
 * UmengMgr and writes the MemoryTime file. Every frame, Update handles a double press of Escape to
 * quit and activates exactly one of GamePage[0..5] for the current state. When the app pauses or
 * quits, it posts the difference between the current and the start timestamps, together with a
 * signature and the device id.
 */
using Coffee.UIEffects;
using UnityEngine;
using UnityEngine.UI;
using static Tools;

public class GameMgr : MonoBehaviour
{

    private static GameMgr Inst;
    public bool skipRealName = false;
    public bool isBanan = false;
    public GameStates _gameStates = GameStates.Advice;
    [HideInInspector] public BranYearsList BranYearsList = new BranYearsList();
    public int AllList = 0;
    /// <summary>
    /// OverGameSc reads this value to choose its QR sprites, and it has cases only for 1, 2 and 3.
    /// </summary>
    public int WorldIndex = 0;
    public int BannerAdShow = 0;
    public int comingIndex = 0;
    public int _startTime,_endTime;
    public Sprite[] TalentBorder;
    public GameObject[] GamePage;
    public UnityEngine.EventSystems.EventSystem eventSystem;
    public GraphicRaycaster gra;
    public GameObject HuManWin;
    public GameObject HuManLose;
    public GameObject CutToPage;
    public static GameMgr Instance
    {
        get{
            return Inst;
        }
    }

    private void Awake() {
        Inst = this;
        // int.Parse throws unless Tools.GetTimeStamps returns a whole number within int range.
        _startTime = int.Parse(Tools.GetTimeStamps());
    }
    // Start is called before the first frame update
    void Start()
    {
        UmengMgr.Instance.ProfileSignIn();
        MemoryTime.SecMemoryTxt();
    }
    //退出游戏
    bool IsTiming = false;
    /// <summary>
    /// A value of 0 means no first press is pending. Otherwise it holds the Time.time of the first
    /// Escape press.
    /// </summary>
    float CountDown;
    private void OnDoubleClickQuit()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // The first press arms a window and shows a prompt, and a second press while armed
            // quits. For example, a first press at t = 10.0 followed by a second at 11.5 quits,
            // while with no second press the window closes on the first frame after t = 12.0.
            if (CountDown == 0)
            {
                CountDown = Time.time;
                IsTiming = true;
                UIMgr.Instance.ShowQuitText("再次点击退出", Color.white, 24, 100, 1);
            }
            else
            {
                Application.Quit();
            }
        }
        if (IsTiming)
        {
            // When the window expires, CountDown returns to 0 so the next press starts over as a
            // first press.
            if ((Time.time - CountDown) > 2)
            {
                CountDown = 0;
                IsTiming = false;
                UIMgr.Instance.CloseQuitText();
            }
        }
    }    // Update is called once per frame
    void Update()
    {
        OnDoubleClickQuit();

        // Each case activates only the page that matches the state, so GamePage needs at least six
        // entries. A state without a case leaves the pages as they are.
        switch (_gameStates){
            case GameStates.Advice:
                GamePage[0].SetActive(true);
                GamePage[1].SetActive(false);
                GamePage[2].SetActive(false);
                GamePage[3].SetActive(false);
                GamePage[4].SetActive(false);
                GamePage[5].SetActive(false);
                break;
            case GameStates.Loading:
                GamePage[0].SetActive(false);
                GamePage[1].SetActive(true);
                GamePage[2].SetActive(false);
                GamePage[3].SetActive(false);
                GamePage[4].SetActive(false);
                GamePage[5].SetActive(false);
                break;
            case GameStates.Start:
                GamePage[0].SetActive(false);
                GamePage[1].SetActive(false);
                GamePage[2].SetActive(true);
                GamePage[3].SetActive(false);
                GamePage[4].SetActive(false);
                GamePage[5].SetActive(false);
                break;
            case GameStates.Talent:
                GamePage[0].SetActive(false);
                GamePage[1].SetActive(false);
                GamePage[2].SetActive(false);
                GamePage[3].SetActive(true);
                GamePage[4].SetActive(false);
                GamePage[5].SetActive(false);
                break;
            case GameStates.Property:
                GamePage[0].SetActive(false);
                GamePage[1].SetActive(false);
                GamePage[2].SetActive(false);
                GamePage[3].SetActive(false);
                GamePage[4].SetActive(true);
                GamePage[5].SetActive(false);
                break;
            case GameStates.Playing:
                GamePage[0].SetActive(false);
                GamePage[1].SetActive(false);
                GamePage[2].SetActive(false);
                GamePage[3].SetActive(false);
                GamePage[4].SetActive(false);
                GamePage[5].SetActive(true);
                break;
        }
    }

    private void OnApplicationQuit() {
        _endTime = int.Parse(Tools.GetTimeStamps());

        // _startTime is set only in Awake, so the total runs from scene load even after earlier
        // pauses and resumes.
        int _alltime = _endTime - _startTime;
        AppQuitData QuitApp = new AppQuitData();
        QuitApp.time = Tools.GetTimeStamps();
        // The signature is derived from the same time string that is sent in the payload.
        QuitApp.sign = Tools.UserMd5(QuitApp.time);
        QuitApp.deviceId = SystemInfo.deviceUniqueIdentifier;
        QuitApp.alltime = _alltime;
        QuitApp.endtime = _endTime;

        HttpRequest.Instance.HttpPost("https://visits.example/app/uservisitors", QuitApp, null);
        UmengMgr.Instance.ProfileSignOff();
    }

    private void OnApplicationPause(bool pause)
    {
        // Only entering pause sends a report. Resuming sends nothing and leaves _startTime as it
        // was.
        if (pause)
        {
            _endTime = int.Parse(Tools.GetTimeStamps());
            int _alltime = _endTime - _startTime;
            AppQuitHttpPost(_alltime, _endTime);
        }
    }

    /// <summary>
    /// Builds the same payload as OnApplicationQuit. The _endTime parameter hides the field of the
    /// same name.
    /// </summary>
    void AppQuitHttpPost(int _alltime,int _endTime){
        AppQuitData QuitApp = new AppQuitData();
        QuitApp.time = Tools.GetTimeStamps();
        QuitApp.sign = Tools.UserMd5(QuitApp.time);
        QuitApp.deviceId = SystemInfo.deviceUniqueIdentifier;
        QuitApp.alltime = _alltime;
        QuitApp.endtime = _endTime;

        HttpRequest.Instance.HttpPost("https://visits.example/app/uservisitors", QuitApp, null);
    }
}
