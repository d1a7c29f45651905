/*
 * Flies its object along a quadratic Bézier curve from startPos to endPos over 1.5 seconds. It
 * then spawns the bubble effect for world under the same parent at endPos, destroys that effect
 * after 0.8 s and destroys itself. Callers set the positions and world before Start, which
 * randomizes the control point around cuPos.
 */
using UnityEngine;
using static Tools;

public class SquareBezierObj: MonoBehaviour
{
    [HideInInspector]
    public Vector3 startPos,endPos,cuPos;
    [HideInInspector]
    public int world = 0;
    private float startTime;
    private float time;
    private Vector3 curvePos;
    // Start is called before the first frame update
    void Start()
    {
        startTime = 0;
        time = 1.5f;
        InsCurPos();
    }

    // Update is called once per frame
    void Update()
    {
        Show(endPos);
    }

    Vector3 Bezier(Vector3 startP, Vector3 curveP, Vector3 endP, float t)
    {
        Vector3 p0 = (1 - t) * startP + t * curveP;
        Vector3 p1 = (1 - t) * curveP + t * endP;
        return (1 - t) * p0 + t * p1;
    }

    Vector3 InsCurPos()
    {
        // x falls within ⅔ of the screen width either side of cuPos, and y falls between ⅝ and ⅜
        // of the screen height below it. For example, a height of 1920 gives y between cuPos.y −
        // 1200 and cuPos.y − 720.
        curvePos = new Vector3(Random.Range(cuPos.x - Screen.width * 2/3, cuPos.x + Screen.width * 2/3), Random.Range(cuPos.y - Screen.height * 5/8, cuPos.y - Screen.height * 3 / 8), cuPos.z);
        return curvePos;
    }

    //分享气泡，归元
    private void Show(Vector3 endPos)
    {
        startTime += Time.deltaTime;
        // t grows from 0 and passes 1 after 1.5 s, at which point the flight ends.
        Vector3 pos = Bezier(startPos, curvePos, endPos, startTime / time);
        transform.localPosition = pos;
        // The distance test is met only by landing exactly on endPos, so in practice the
        // elapsed-time test is what ends the flight.
        if (Vector3.Distance(transform.localPosition, endPos) <= 0 || startTime > time)
        {
            startTime = 0;
            GameObject cell = Instantiate(Judge(world), transform.parent);
            cell.transform.localPosition = endPos;
            Destroy(cell, 0.8f);
            Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// Only worlds 1, 2 and 3 map to a bubble prefab. Any other value returns null.
    /// </summary>
    private GameObject Judge(int world){
        switch (world) {
            case 1:
                return Resources.Load("Prefabs/Effects/Bubble/Fantast/Bubble") as GameObject;
            case 2:
                return Resources.Load("Prefabs/Effects/Bubble/Xiuxian/Bubble") as GameObject;
            case 3:
                return Resources.Load("Prefabs/Effects/Bubble/City/Bubble") as GameObject;
        }
        return null;
    }
}
