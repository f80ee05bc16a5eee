using UnityEngine;

/// <summary>A car the player can board.</summary>
public class CarController : MonoBehaviour
{
    public bool motorFlag;                                                  //是否是摩托车
}
