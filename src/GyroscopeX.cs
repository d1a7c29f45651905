using UnityEngine;

public class GyroscopeX : MonoBehaviour
{
    bool isgy;
    Gyroscope gy;
    Vector3 initPos;
    Vector3 angGy;
    GameObject gyObj;
    // Start is called before the first frame update
    void Start()
    {
//检测是否支持陀螺仪
        isgy = SystemInfo.supportsGyroscope;
 
//启动陀螺仪
        gy = Input.gyro;
        gy.enabled = true;
 
        gyObj = transform.Find("Cloud").gameObject;
        initPos = gyObj.transform.localPosition;
    }
 
    // Update is called once per frame
    void Update()
    {
        if (isgy)
        {
            angGy = gy.rotationRateUnbiased;
            // While the cloud stays within 80 units of its start it follows the y rotation rate;
            // outside that band it moves back toward its start, whatever the sign of the rate.
            if (gyObj.transform.localPosition.x > (initPos.x - 80) && gyObj.transform.localPosition.x < (initPos.x + 80))
            { 
                gyObj.transform.localPosition += new Vector3(angGy.y*0.8f, 0, 0);
            }
            else
            {      
                float back = gyObj.transform.localPosition.x > initPos.x ? -1 : 1;
                gyObj.transform.localPosition += new Vector3(back*Mathf.Abs(angGy.y)*0.8f, 0, 0);
            }
        }
    }
}
