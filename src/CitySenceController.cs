/*
 * Keeps the last object passed to OnDoubleClickArea, replaced on each call, under a static
 * instance set in Awake.
 */
using UnityEngine;

public class CitySenceController : MonoBehaviour
{
    public static CitySenceController instance;

    public GameObject doubleClickArea;                                      //玩家双击的区域

    private void Awake()
    {
        instance = this;
    }

    public void OnDoubleClickArea(GameObject area)
    {
        doubleClickArea = area;
    }
}
