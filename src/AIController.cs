/*
 * Holds the Transform that aiming at this character should target.
 */
using UnityEngine;

public class AIController : MonoBehaviour
{
    public Transform fireTarget;                                            //玩家瞄准的位置
}
