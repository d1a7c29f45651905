/*
 * Moves its object along a quadratic Bézier curve from starPos to enPos over one second and then
 * destroys it. Start randomizes the control point around curvPos, so callers set all three public
 * positions before Start runs.
 */
using UnityEngine;
using static Tools;

public class PropBezierObj : MonoBehaviour
{
    [HideInInspector]
    public Vector3 starPos,curvPos,enPos;
    private float startTime;
    private float time;
    private Vector3 curvePos;
    // Start is called before the first frame update
    void Start(){
        startTime = 0;
        time =1f;
        curvePos = InsCurPos(curvPos);
    }
    // Update is called once per frame
    void Update(){
        Show();
    }

    private void Show()
    {
        startTime += Time.deltaTime;
        // t is the elapsed time divided by one second. At 0.5 s the position is 0.25·start +
        // 0.5·control + 0.25·end.
        Vector3 pos = Bezier(starPos, curvePos, enPos, startTime / time);
        transform.localPosition = pos;
        if (Vector3.Distance(transform.localPosition, enPos) <= 0 || startTime > time)
        {
            startTime = 0;
            Destroy(this.gameObject);
        }
    }

    Vector3 Bezier(Vector3 startP, Vector3 curveP, Vector3 endP, float t)
    {
        Vector3 p0 = (1 - t) * startP + t * curveP;
        Vector3 p1 = (1 - t) * curveP + t * endP;
        return (1 - t) * p0 + t * p1;
    }

    private Vector3 InsCurPos(Vector3 curvePos)
    {
        // The control point's x is spread by up to ¾ of the screen width either side, and its y is
        // raised by up to ⅛ of the screen height. The fractions use integer math: a width of 1080
        // gives ±810.
        return new Vector3(Random.Range(curvePos.x - Screen.width * 3 / 4, curvePos.x + Screen.width * 3 / 4), Random.Range(curvePos.y, curvePos.y + Screen.height / 8), curvePos.z);
    }
}
