/*
 * Holds the player's state and links to its animation, camera, car and gun mounts, under a static
 * instance set in Awake. OnGetOnCarMoveDone sets the CAR state before calling PlayerMovementCtl,
 * so the state is already CAR during that call.
 */
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    public static PlayerController instance;

    public PLAYERSTATE curState = PLAYERSTATE.NORMAL;
    public AIController fireTarget;                                         //锁定的射击目标
    public Transform handGunPos;                                            //手枪，在GunPos下
    public Transform machineGunPos;                                         //机枪，在GunPos下
    public PlayerAnimationCtl animaCtl;
    public CamRotate cam;
    public CarController car;                                               //当前的车

    private void Awake()
    {
        instance = this;
    }

    /// <summary>The player is seated: from now on the player drives.</summary>
    public void OnGetOnCarMoveDone()
    {
        curState = PLAYERSTATE.CAR;
        PlayerMovementCtl.Instance.SetGetCarOnorOff(true);
    }
}
