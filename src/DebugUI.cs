/*
 * Wires the panel's two buttons to clear the log and close the debug window through UIMgr.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugUI : MonoBehaviour
{
    private void Awake()
    {
        transform.Find("Button").GetComponent<Button>().onClick.AddListener(UIMgr.Instance.ClearLog);
        transform.Find("Button (1)").GetComponent<Button>().onClick.AddListener(UIMgr.Instance.CloseDebugWindow);
    }
}
