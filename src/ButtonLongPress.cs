using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// 长按按钮：短按触发onClick，按住超过阈值触发一次onLongPress
/// </summary>
public class ButtonLongPress : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    //最后按下的按钮
    public static ButtonLongPress Instance;
    public float durationThreshold = 0.5f;
    public UnityEvent onClick = new UnityEvent();
    public UnityEvent onLongPress = new UnityEvent();
    //长按中
    [HideInInspector] public bool onPress = false;
    //已抬起
    [HideInInspector] public bool onUp = false;
    //0空闲 1单击 2长按
    [HideInInspector] public int isOnlyOnClick = 0;
    private bool isPointerDown = false;
    private float timePressStarted;

    private void Awake()
    {
        Instance = this;
    }

    private void Update()
    {
        if (isPointerDown && !onPress && Time.time - timePressStarted > durationThreshold)
        {
            onPress = true;
            isOnlyOnClick = 2;
            onLongPress.Invoke();
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        Instance = this;
        timePressStarted = Time.time;
        isPointerDown = true;
        onUp = false;
        isOnlyOnClick = 0;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        isPointerDown = false;
        onUp = true;
        if (onPress)
        {
            onPress = false;
            isOnlyOnClick = 0;
        }
        else
        {
            onClick.Invoke();
            isOnlyOnClick = 1;
        }
    }
}
