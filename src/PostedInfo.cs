/*
 * Marks a button with the numeric id of the attribute it is bound to.
 */
using UnityEngine;

public class PostedInfo : MonoBehaviour
{

    //绑定属性按钮id
    public int id;
}
