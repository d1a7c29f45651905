// Stand-in for the UniWebView plug-in: a web view that prints the page it is given.
using UnityEngine;

public class UniWebView : MonoBehaviour
{
    string _url = "";
    public string url
    {
        get => _url;
        set { _url = value; Host.Print("[web view] " + value); }
    }
}
