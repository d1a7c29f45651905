/*
 * Drives the like and dislike controls of one message entry. Awake builds the HTTP callback and
 * finds the author panel, the count labels and the button that swaps the collapsed view for that
 * panel. Start restores this device's earlier vote from islike and isdislike before wiring the
 * toggles. Any toggle change posts a vote carrying the entry id and the device id. A reply with
 * code 1 refreshes both counts and locks every toggle; any other code shows the server's message.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class MsgClassBtnCtrl : MonoBehaviour
{
    #region 定义变量
    [HideInInspector]
    public GameObject _author;
    [HideInInspector]
    public GameObject _has;
    [HideInInspector]
    public Text _authorText;
    [HideInInspector]
    public Text _disLikeNum;
    [HideInInspector]
    public Text _likeNum;
    public Toggle[] Toggles;
    [HideInInspector]
    public int _id;
    /// <summary>
    /// Lists of device identifiers that already voted; ShowIsLikeOrDisLike compares them with this
    /// device's identifier.
    /// </summary>
    [HideInInspector]
    public List<string> islike;
    [HideInInspector]
    public List<string> isdislike;
    private Action<bool, string> HttpCallback;
    private int _liketype;

    #endregion

    #region Unity周期
    void Awake()
    {
        // The callback is created before any request can be sent.
        CallBackFunc();
        _has = transform.Find("Has").gameObject;
        _author = transform.Find("ForAuthor").gameObject;
        _has.transform.Find("Button").GetComponent<Button>().onClick.AddListener(ClickDropDown);
        _authorText = _author.transform.Find("Text").GetComponent<Text>();
        _disLikeNum = _author.transform.Find("Ctrl/Cai/DisLike/Label").GetComponent<Text>();
        _likeNum = _author.transform.Find("Ctrl/Zan/Like/Label").GetComponent<Text>();
    }

    void Start()
    {
        // Restoring isOn before the listeners are added means the restored state posts no vote.
        ShowIsLikeOrDisLike();
        foreach (var item in Toggles)
        {
            item.onValueChanged.AddListener((bool ifselect) =>
            {
                OnToggleValueChanged(item, ifselect);
            });
        }
    }


    #endregion

    #region Toggle多选框回调

    public void ClickDropDown()
    {
        _has.SetActive(false);
        _author.SetActive(true);
    }

    /// <summary>
    /// Toggle值改变回调
    /// </summary>
    /// <param name="ifselect"></param>
    private void OnToggleValueChanged(Toggle item, bool ifselect)
    {

        // The toggle's GameObject name picks the vote: "DisLike" gives -1 and "Like" gives 1,
        // whether it was switched on or off. A toggle with any other name posts the previous
        // _liketype.
        if (item.name == "DisLike" & ifselect)
        {
            Debug.Log("踩了");
            _liketype = -1;
        }
        else if (item.name == "DisLike" && !ifselect)
        {
            Debug.Log("不踩了");
            _liketype = -1;
        }
        else if (item.name == "Like" & ifselect)
        {
            Debug.Log("赞了");
            _liketype = 1;
        }
        else if (item.name == "Like" && !ifselect)
        {
            Debug.Log("不赞了");
            _liketype = 1;
        }

        //请求
        HttpPost();
    }

    /// <summary>
    /// 回显判断是否赞过或者踩过
    /// </summary>
    private void ShowIsLikeOrDisLike()
    {
        if (islike.Count > 0 && islike.Contains(SystemInfo.deviceUniqueIdentifier))
        {
            _author.transform.Find("Ctrl/Zan/Like").GetComponent<Toggle>().isOn = true;
        }
        if (isdislike.Count > 0 && isdislike.Contains(SystemInfo.deviceUniqueIdentifier))
        {
            _author.transform.Find("Ctrl/Cai/DisLike").GetComponent<Toggle>().isOn = true;
        }
    }
    #endregion

    #region 网络请求点赞踩

    private void HttpPost()
    {
        HttpDataLike httpData = new HttpDataLike();
        httpData.id = _id;
        httpData.deviceId = SystemInfo.deviceUniqueIdentifier;
        httpData.liketype = _liketype;
        httpData.time = Tools.GetTimeStamps();
        // The signature is computed from the same timestamp that is sent in the payload.
        httpData.sign = Tools.UserMd5(httpData.time);
        HttpRequest.Instance.HttpPost("https://game-service.example/app/like", httpData, HttpCallback);
    }

    private void CallBackFunc()
    {
        HttpCallback = (bool isError, string res) =>
       {
           Debug.Log(res);
           if (!isError)
           {

               // Code 1 is treated as success: the counts come from data.like and data.dislike.
               if (int.Parse(JsonMapper.ToObject(res)["code"].ToString()) == 1)
               {
                   _likeNum.text = JsonMapper.ToObject(res)["data"]["like"].ToString();
                   _disLikeNum.text = JsonMapper.ToObject(res)["data"]["dislike"].ToString();
                   StartCoroutine(ShowMsg("您只能点击一次"));
                   // Locking all toggles after one successful vote allows only a single vote per
                   // entry view.
                   foreach (var item in Toggles)
                   {
                       item.interactable = false;
                   }
               }
               else
               {
                   StartCoroutine(ShowMsg(JsonMapper.ToObject(res)["msg"].ToString()));
               }
           }
           else
           {
               Debug.Log(res);
           }
       };
    }
    private float _cd = 0;
    private bool _cdFlag = false;
    private void Update()
    {
        ClickCd();
    }

    private void ClickCd()
    {
        // _cdFlag turns true once more than 3 seconds have accumulated since this component
        // started updating, and is never reset here.
        _cd += Time.deltaTime;
        if (_cd > 3f)
        {
            _cdFlag = true;
        }
    }
    private IEnumerator ShowMsg(string str)
    {
        // The message stays up for 1.5 seconds, then this coroutine closes it.
        UIMgr.Instance.ShowQuitText(str, Color.white, 24, 150f, 1f);
        yield return new WaitForSeconds(1.5f);
        UIMgr.Instance.CloseQuitText();
    }


    #endregion
}
