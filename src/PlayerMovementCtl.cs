/*
 * Drives the player's Animator and facing from movement and aim input, and places the character on
 * a vehicle seat. Awake sets the static Instance, takes the Animator from animaCtl and hashes the
 * parameter names, and the many small Set and Get wrappers then write those hashed parameters.
 * Each FixedUpdate, unless the camera reports the get-on-car move as done, moves speedDirection
 * onto the player and calls setLerpAngle. That method compares the body's forward with
 * speedDirection and either starts a turn animation or eases the player's yaw. Update lowers the
 * shoot and reload flags once their states have played, and MoveToTarget starts a timed Invoke
 * chain of DelayOnGetOnCarDone, then GetOnCarDone, then DelayFasle.
 */
using UnityEngine;
using System.Collections;
using System;
using BehaviorDesigner.Runtime;

public class PlayerMovementCtl : MonoBehaviour
{
    [HideInInspector]
    public bool disableMoveFlag;
    public GameObject camTarget;
    public GameObject cam;
    public PlayerAnimationCtl animaCtl;
    public PlayerController playerCtl;
    /// <summary>
    /// Its forward is the wanted facing. FixedUpdate keeps its position on the player, and
    /// setLerpAngle measures the body's turn against it.
    /// </summary>
    public Transform speedDirection;
    public float playerFaceAngle;
    public Vector3 movingDirection;
    private Transform m_transform;
    //目标点
    public Transform moveTarget;
    /// <summary>
    /// Set by MoveToTarget, and cleared by DelayOnGetOnCarDone or ReSetBreakCarOn.
    /// </summary>
    public bool moveToTargetFlag = false;

    /// <summary>
    /// Switched by SetAimState, SetNoAimState and SetNoWeapon, and read by FixedUpdate.
    /// </summary>
    public PlayerActionState CurPlayerState;
    public PlayerAction2017 CurStateActionNow = PlayerAction2017.Idle;
    public float CurWeaponID = 1;
    /// <summary>
    /// Written by setLerpAngle, which keeps it within -10..10 in its easing branch; SetInputAngle_p
    /// sends it to the Animator.
    /// </summary>
    public float InputAngle;
    /// <summary>
    /// Either snapped to a 45-degree bucket by Set_WalkStartAngle or eased toward zero by
    /// LerpWalkStartAngle.
    /// </summary>
    public float WalkStartAngle;
    public float Horizontal;
    public float Vertical;
    public bool IsStopRU;
    public bool IsStopLU;
    /// <summary>
    /// setLerpAngle raises it to at least 0.2 when a start-walk state begins, and FixedUpdate tests
    /// it against 0.1.
    /// </summary>
    public float InputMagnitude;
    public float WalkStopAngle;
    public GameObject characterPositionCompass;
    /// <summary>
    /// Only the first Awake assigns it, so any later instance leaves it pointing at the first one.
    /// </summary>
    public static PlayerMovementCtl Instance;
    public Animator animator2018;
    
    //动画控制
    public int AimingShoot_s;
    public int AimingStart_s;
    public int InputAngle_p;
    public int IsReload_p;
    public int WalkStartAngle_p;
    public int Horizontal_p;
    public int Vertical_p;
    public int IsStopRU_p;
    public int IsStopLU_p;
    public int InputMagnitude_p;
    public int HorAimAngle_p;
    public int VerAimAngle_p;
    public int WalkStopAngle_p;
    public int IsDead_p;
    public int WeaponNumber_p;
    public int IsRUNNING_p;
    public int GUNshoot_p;
    public int ISAIM_p;
    public int IsShoot_p;
    public int DeltaAngle_p;
    public int deltaTurnAngleCd_p;
    public int IsSpeedUP_p;
    public int JoyStickMagnitude_p;
    public int Starlerp_p;
    public int Realdirectionmagnitude_p;

    public int AnyState_Box1;
    Vector3 direction;
    float h;
    float v;
    private bool standing = true;
    /// <summary>
    /// True while a start-turn plays. While it is set, setLerpAngle skips the smooth yaw step; it
    /// is cleared only inside the start-walk branch.
    /// </summary>
    public bool InTurning = false;
    /// <summary>
    /// Latch so that InputMagnitude is raised only once for each start-walk state.
    /// </summary>
    private bool StartTurning = false;
    public float turnInAmiFactor = 1.0f;
    public float objInputAngle;
    public float deltaAnglenow = 0;
    public float oldDeltaAnglenow = 0;
    public bool deltaTurnAngleCD = false;

    /// <summary>
    /// Armed by SetShoot and SetReload, and cleared by UpdataCloseAnimator once the matching state
    /// has been seen.
    /// </summary>
    bool setShoot_close = false;
    bool setReload_close = false;
    /// <summary>
    /// The hashed names must match the controller's names exactly, case included. The _s values and
    /// AnyState_Box1 are full-path state or transition hashes, used to compare against state info
    /// and not to set parameters.
    /// </summary>
    void GetAnimatorHash()
    {
        InputAngle_p = Animator.StringToHash("InputAngle");
        IsReload_p = Animator.StringToHash("IsReload");
        WalkStartAngle_p = Animator.StringToHash("WalkStartAngle");
        Horizontal_p = Animator.StringToHash("Horizontal");
        Vertical_p = Animator.StringToHash("Vertical");
        IsStopRU_p = Animator.StringToHash("IsStopRU");
        IsStopLU_p = Animator.StringToHash("IsStopLU");
        InputMagnitude_p = Animator.StringToHash("InputMagnitude");
        HorAimAngle_p = Animator.StringToHash("HorAimAngle");
        VerAimAngle_p = Animator.StringToHash("VerAimAngle");
        WalkStopAngle_p = Animator.StringToHash("WalkStopAngle");
        IsDead_p = Animator.StringToHash("IsDead");
        WeaponNumber_p = Animator.StringToHash("WeaponNumber");
        IsRUNNING_p = Animator.StringToHash("IsRUNNing");
        GUNshoot_p = Animator.StringToHash("GUNshoot");
        ISAIM_p = Animator.StringToHash("ISAIM");
        IsShoot_p = Animator.StringToHash("IsShoot");
        DeltaAngle_p = Animator.StringToHash("DeltaAngle");
        deltaTurnAngleCd_p = Animator.StringToHash("deltaTurnAngleCd");
        IsSpeedUP_p = Animator.StringToHash("IsSpeedUP");
        JoyStickMagnitude_p = Animator.StringToHash("JoyStickMagnitude");
        Starlerp_p = Animator.StringToHash("Starlerp");
        Realdirectionmagnitude_p = Animator.StringToHash("Realdirectionmagnitude");

        AimingShoot_s = Animator.StringToHash("Base Layer.WeaponAiming.Standing.Idle And Rotate Blend Tree");
        AimingStart_s = Animator.StringToHash("AimOffSet.Standing.Aim Blend Tree");

        AnyState_Box1 = Animator.StringToHash("Base Layer.No Weapon.Punching.Any State -> Base Layer.No Weapon.Punching.Idle_Punch_Move_L");
    }


    /// <summary>
    /// Any argument other than -1 writes 0 at once. The default damps toward InputAngle over 0.15 s
    /// of deltaTime.
    /// </summary>
    public void SetInputAngle_p(float idx = -1)
    {
        if (idx != -1)
        {
            animator2018.SetFloat(InputAngle_p, 0);
        }
        else
        {
            animator2018.SetFloat(InputAngle_p, InputAngle, 0.15f, Time.deltaTime);
        }

    }

    /// <summary>
    /// Any argument other than -1 writes both axes at once. The default damps them over 0.25 s.
    /// </summary>
    public void SetHorizontal_p_Vertical(float idx = -1)
    {
        if (idx != -1)
        {
            animator2018.SetFloat(Horizontal_p, Horizontal);
            animator2018.SetFloat(Vertical_p, Vertical);
        }
        else
        {
            animator2018.SetFloat(Horizontal_p, Horizontal, 0.25f, Time.deltaTime);
            animator2018.SetFloat(Vertical_p, Vertical, 0.25f, Time.deltaTime);
        }

    }

    public float GetHorizoatal_p()
    {
        return animator2018.GetFloat(Horizontal_p);
    }

    public void SetIsStopRU_p(bool IsLeft, bool IsRight)
    {
        animator2018.SetBool(IsStopRU_p, IsRight);
        animator2018.SetBool(IsStopLU_p, IsLeft);
    }

    public void SetInputMagnitude_p(float value = 0)
    {
        animator2018.SetFloat(InputMagnitude_p, value);
    }

    public void SetWalkStopAngle_p()
    {
        // Reads the value from Instance rather than from this object. The two are the same while
        // only one controller exists.
        animator2018.SetFloat(WalkStopAngle_p, Instance.WalkStopAngle);
    }

    public void SetRunning_p(bool Is)
    {
        animator2018.SetBool(IsRUNNING_p, Is);
    }

    public void SetAim_p(bool Is)
    {
        animator2018.SetBool(ISAIM_p, Is);
    }

    public bool GetAimState()
    {
        return animator2018.GetBool(ISAIM_p);
    }

    /// <summary>
    /// Moves both gun holders under a "GunAimPos" child found beside handGunPos's current parent,
    /// then zeroes their local pose so each one snaps onto the anchor. machineGunPos finds the
    /// anchor through handGunPos after handGunPos has moved. This works because the new parent
    /// hangs under the same grandparent.
    /// </summary>
    public void SetAimState()
    {
        CurPlayerState = PlayerActionState.InAimState;
        SetAim_p(true);

        //枪加载头部
        PlayerController.instance.handGunPos.parent = PlayerController.instance.handGunPos.parent.parent.Find("GunAimPos");
        PlayerController.instance.handGunPos.localPosition = Vector3.zero;
        PlayerController.instance.handGunPos.localRotation = Quaternion.identity;

        PlayerController.instance.machineGunPos.parent = PlayerController.instance.handGunPos.parent.parent.Find("GunAimPos");
        PlayerController.instance.machineGunPos.localPosition = Vector3.zero;
        PlayerController.instance.machineGunPos.localRotation = Quaternion.identity;
    }

    /// <summary>
    /// Leaves GUNshoot true, so the gun stays drawn, and does not clear ISAIM; CancleAimState
    /// clears ISAIM right after calling this.
    /// </summary>
    public void SetNoAimState()
    {
        CurPlayerState = PlayerActionState.NoAimState;

        animator2018.SetBool(GUNshoot_p, true);

        //枪加载肩膀
        PlayerController.instance.handGunPos.parent = PlayerController.instance.handGunPos.parent.parent.Find("GunPos");
        PlayerController.instance.handGunPos.localPosition = Vector3.zero;
        PlayerController.instance.handGunPos.localRotation = Quaternion.identity;

        PlayerController.instance.machineGunPos.parent = PlayerController.instance.handGunPos.parent.parent.Find("GunPos");
        PlayerController.instance.machineGunPos.localPosition = Vector3.zero;
        PlayerController.instance.machineGunPos.localRotation = Quaternion.identity;
    }

    //收枪
    public void SetNoWeapon()
    {
        // Clears both the gun flag and the aim flag, then puts the holders back at "GunPos" in the
        // same way as SetNoAimState.
        animator2018.SetBool(GUNshoot_p, false);
        SetAim_p(false);
        CurPlayerState = PlayerActionState.NoWeaponState;

        //枪加载肩膀
        PlayerController.instance.handGunPos.parent = PlayerController.instance.handGunPos.parent.parent.Find("GunPos");
        PlayerController.instance.handGunPos.localPosition = Vector3.zero;
        PlayerController.instance.handGunPos.localRotation = Quaternion.identity;

        PlayerController.instance.machineGunPos.parent = PlayerController.instance.handGunPos.parent.parent.Find("GunPos");
        PlayerController.instance.machineGunPos.localPosition = Vector3.zero;
        PlayerController.instance.machineGunPos.localRotation = Quaternion.identity;
    }

    public void SetWeaponNum(int num)
    {
        // The ID is stored even when the Animator is missing, and it is written to the Animator as
        // a float.
        CurWeaponID = num;
        if (animator2018 != null)
        {
            animator2018.SetFloat(WeaponNumber_p, CurWeaponID);
        }

    }

    public float GetWeaponNum()
    {
        return animator2018.GetFloat(WeaponNumber_p);
    }

    public bool GetIsGunState()
    {
        return animator2018.GetBool(GUNshoot_p);
    }

    public void SetIsGunState(bool isgun)
    {
        if (animator2018 != null)
        {
            animator2018.SetBool(GUNshoot_p, isgun);
        }

    }

    //设置射击
    public void SetShoot()
    {
        // Arming this lets UpdataCloseAnimator drop IsShoot once the shoot loop is playing and the
        // button has been released.
        setShoot_close = true;
        animator2018.SetBool(IsShoot_p, true);
    }

    public bool GetShootState()
    {
        return animator2018.GetBool(IsShoot_p);
    }

    //设置换弹
    public void SetReload()
    {
        // UpdataCloseAnimator clears IsReload when the reload clip on layer 3 reaches 80 percent.
        setReload_close = true;
        animator2018.SetBool(IsReload_p, true);
    }

    public void SetDead(bool die)
    {
        animator2018.SetBool(IsDead_p, die);
    }
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }

        m_transform = transform;
        // The Animator comes from the animaCtl object, not from this one, so animaCtl must be
        // assigned before Awake runs.
        animator2018 = animaCtl.GetComponent<Animator>();

        GetAnimatorHash();
    }

    void Update()
    {
        // Runs first in every frame, so the shoot and reload flags are settled before any other
        // input is handled.
        UpdataCloseAnimator();

        //奔跑面板开关
        if (Input.GetKeyDown(KeyCode.Z))
        {
            GameUIController.instance.playerRunPress = true;
        }
        if (Input.GetKeyUp(KeyCode.Z))
        {
            GameUIController.instance.playerRunPress = false;
        }
    }

    void LateUpdate()
    {
        // Zeroes local pitch and roll after each frame and keeps only the yaw, so that tilts from
        // physics or animation do not build up.
        transform.localEulerAngles = new Vector3(0f, transform.localEulerAngles.y, 0f);
    }

    //动画重置
    public void ReSetAnima()
    {
        // Clears the action flags, turns root motion back on and sets QuickOnCarToIdle, so the car
        // states can leave for idle.
        animator2018.SetBool(IsReload_p, false);
        animator2018.SetBool(GUNshoot_p, false);
        animator2018.SetInteger("GetOnCar", 0);
        animator2018.SetBool(IsSpeedUP_p, false);
        animator2018.SetBool(IsShoot_p, false);
        animator2018.SetBool(IsDead_p, false);
        animator2018.applyRootMotion = true;
        animator2018.SetBool("QuickOnCarToIdle", true);
    }

    public void ReSetOnCarAnim()
    {
        // Root motion is turned off so the animation does not move the body while it is being
        // placed on the seat. The Play call forces standing idle at once, without waiting for a
        // transition.
        animator2018.applyRootMotion = false;
        animator2018.SetBool(IsReload_p, false);
        animator2018.SetBool(GUNshoot_p, false);
        animator2018.SetBool(IsSpeedUP_p, false);
        animator2018.SetBool(IsShoot_p, false);
        animator2018.SetBool(IsDead_p, false);
        animator2018.SetBool("QuickOnCarToIdle", false);
        animator2018.SetInteger("GetOnCar", 0);
        animator2018.Play("Base Layer/No Weapon/Standing/Idle");
    }

    public void ReSetOffCarAnim()
    {
        animator2018.applyRootMotion = true;
        animator2018.SetBool("QuickOnCarToIdle", true);
        // GetOnCar is set to -1 (getting off), while the other reset methods set it to 0.
        animator2018.SetInteger("GetOnCar", -1);

        animator2018.SetBool(IsReload_p, false);
        animator2018.SetBool(GUNshoot_p, false);
        animator2018.SetBool(IsSpeedUP_p, false);
        animator2018.SetBool(IsShoot_p, false);
        animator2018.SetBool(IsDead_p, false);
        animator2018.Play("GetOnCAR/Idle");
        animator2018.Play("Base Layer/No Weapon/Standing/Idle");
    }

    public void SetInputAngleValue(float value, bool needlerp = true)
    {
        // Only stores the value in objInputAngle. The needlerp argument does not change the
        // result.
        objInputAngle = value;

    }

    void setLerpAngle()
    {
        // While shooting, no turn is played. DeltaAngle is zeroed and speedDirection is snapped to
        // the player's rotation, so no turn is left pending after firing.
        if (Instance.GetShootState())
        {
            animator2018.SetFloat(DeltaAngle_p, 0);
            speedDirection.rotation = PlayerController.instance.transform.rotation;
            return;
        }

        // Later steps take the sign of this value as the turn direction and its absolute value as
        // the size of the turn.
        deltaAnglenow = UnityAllTools.Angle(transform.forward, speedDirection.forward);
        AnimatorStateInfo currentBaseState = Instance.animator2018.GetCurrentAnimatorStateInfo(0);

        // Either start-walking blend tree counts, with or without a weapon.
        if (currentBaseState.IsName("Base Layer.No Weapon.Walking.Start Walking Blend Tree")||
           (currentBaseState.IsName("Base Layer.WeaponNotAim.Walking.Start Walking Blend Tree")))
        {
            //还没开始
            if (!StartTurning)
            {
                if (Instance.InputMagnitude < 0.2)
                {
                    Instance.InputMagnitude = 0.2f;
                }
                StartTurning = true;
            }
            // Past 96 percent of the clip, the turn ends. Set_WalkStartAngle(0) falls into the
            // middle bucket, so the start angle eases to zero instead of snapping.
            if (currentBaseState.normalizedTime > 0.96f)
            {
                InTurning = false;
                StartTurning = false;
                Set_WalkStartAngle(0);
                animator2018.SetBool("deltaTurnAngleCD", false);
            }
            else
            {
                InTurning = true;
            }
        }
        else
        {
            // InTurning is not cleared by ReSetTurning, so yaw easing stays paused until a
            // start-walk state finishes.
            if(InTurning)
            {
                return;
            }
            //平稳转圈圈的感觉
            if (Mathf.Abs(InputAngle) > 1.0f)
            {
                // The lerp factor divides by the size of deltaAnglenow, so a small difference gives
                // a large step and a large one a small step, for either turn direction. For example,
                // with delta 20 or -20 and deltaTime 0.02 the factor is 0.2. The result is always
                // held to -10..10.
                InputAngle = Mathf.Clamp(Mathf.Lerp(Instance.InputAngle, deltaAnglenow, Time.deltaTime * 200 / Mathf.Abs(deltaAnglenow)), -10f, 10f);}
            else
            {
                // Inputs within 1 degree snap to zero, so the value does not creep toward zero.
                InputAngle = 0;
            }
            //开始
            if (Mathf.Abs(deltaAnglenow) >= 130f)
            {
                // Disabling and then enabling the Behavior restarts the behavior tree on this
                // object when a large turn begins.
                GetComponent<Behavior>().DisableBehavior();
                GetComponent<Behavior>().EnableBehavior();
                Set_WalkStartAngle(deltaAnglenow);
                animator2018.SetFloat(DeltaAngle_p, Mathf.Abs(deltaAnglenow));
                animator2018.SetBool("deltaTurnAngleCD", true);
                InTurning = true;
                // Stopping and then starting by name restarts the 0.8 s timer instead of stacking
                // a second one.
                StopCoroutine("ReSetTurning");
                StartCoroutine("ReSetTurning");
            }
            else
            {
                //设置旋转角度和动画
                animator2018.SetFloat(DeltaAngle_p, Mathf.Abs(deltaAnglenow));

                //直接计算欧拉,效果会好些

                Vector3 newEuleTa;


                // Only the yaw changes. For example, with yaw 90, delta 20 and InputAngle 5, the
                // target is 90 + 16 + 0.5 = 106.5. A lerp of 0.02 * 20 = 0.4 then gives 96.6 for
                // this step.
                newEuleTa = new Vector3(PlayerController.instance.transform.eulerAngles.x, PlayerController.instance.transform.eulerAngles.y + deltaAnglenow * 0.8f + InputAngle / 10.0f, PlayerController.instance.transform.eulerAngles.z);
                PlayerController.instance.transform.eulerAngles = Vector3.Lerp(PlayerController.instance.transform.eulerAngles, newEuleTa, Time.fixedDeltaTime * 20f);

            }
        }
    }

    /// <summary>
    /// Clears the start angle through the easing bucket, and clears DeltaAngle and the Animator's
    /// turn cooldown bool, but leaves InTurning as it is.
    /// </summary>
    IEnumerator ReSetTurning()
    {
        yield return new WaitForSeconds(0.8f);
        Set_WalkStartAngle(0);
        animator2018.SetFloat(DeltaAngle_p, 0);
        animator2018.SetBool("deltaTurnAngleCD", false);
    }


    public void SetdeltaTurnAngleCD()
    {
        // Clears only this field, not the Animator's bool of a similar name.
        deltaTurnAngleCD = false;
    }

    //移动到目标点
    public void MoveToTarget(Transform pos)
    {
        // Freezing the rigidbody, turning off the collider and removing gravity keep anything from
        // pushing the body during the snap. The target's pose is copied at call time, so later
        // movement of pos is ignored. The chain then runs: the snap after 0.1 s, the constraint
        // restore 0.5 s later, and the camera flag clear 0.2 s after that.
        ReSetOnCarAnim();
        animaCtl.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
        GetComponent<Collider>().enabled = false;
        GetComponent<Rigidbody>().useGravity = false;
        moveTarget = pos;
        moveToTargetFlag = true;
        CamRotate.Instance.InGetOnCarCamMove = true;
        tempPersonMovePos = pos.position;
        tempPersonMoveRotation = pos.rotation;
        Invoke("DelayOnGetOnCarDone", 0.1f);
    }

    void DelayOnGetOnCarDone()
    {
        // Uses the pose that was saved when MoveToTarget was called.
        m_transform.position = tempPersonMovePos;
        m_transform.rotation = tempPersonMoveRotation;
        moveToTargetFlag = false;

        CamRotate.Instance.GetOnCaryMoveCam();
        Invoke("GetOnCarDone", 0.5f);
    }

    //主角坐上去帆布车后，移动到目标点后，设置动作
    void GetOnCarDone()
    {
        animaCtl.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
        // This assignment replaces the one above it. The final constraints lock Y rotation and Y
        // and Z position.
        animaCtl.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ;
        CamRotate.Instance.InGetOnCarCamMove = false;
        // playerCtl.OnGetOnCarMoveDone runs only after the constraints have been restored.
        playerCtl.OnGetOnCarMoveDone();
        Invoke("DelayFasle", 0.2f);
    }

    void DelayFasle()
    {
        // FixedUpdate returns early while this flag is set, so turning resumes only after this
        // clear.
        CamRotate.Instance.InGetOnCarCamMoveDone = false;
    }

    Vector3 tempPersonMovePos = Vector3.zero;
    Quaternion tempPersonMoveRotation = Quaternion.identity;

    public void ReSetBreakCarOn()
    {
        // Applies the same constraints and camera flags as the normal end of the chain.
        moveToTargetFlag = false;
        animaCtl.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
        animaCtl.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ;
        CamRotate.Instance.InGetOnCarCamMove = false;
        CamRotate.Instance.InGetOnCarCamMoveDone = false;
    }

    void UpdataCloseAnimator()
    {
        //动画闭合逻辑
        AnimatorStateInfo currentBaseState2 = animator2018.GetCurrentAnimatorStateInfo(2); //LayerId -- 2
        AnimatorStateInfo currentBaseState3 = animator2018.GetCurrentAnimatorStateInfo(3); //LayerId -- 3

        // The reload flag is lowered at 80 percent of Rifle_Reload_2 on layer 3, and only if
        // SetReload armed it.
        if (currentBaseState3.normalizedTime >= 0.8f && setReload_close && currentBaseState3.IsName("Reloading.Rifle_Reload_2"))
        {
            animator2018.SetBool(IsReload_p, false);
            setReload_close = false;
        }

        // The flag is cleared whenever the shoot loop is seen, whether the button is pressed or
        // not. A released button drops IsShoot, and from 80 percent of the loop the aim drop is
        // rescheduled.
        if (setShoot_close && currentBaseState2.IsName("Shoot.Rifle_ShootLoop_Additive"))
        {
            if (!GameUIController.instance.player_ShotPressFlag)
            {
                animator2018.SetBool(IsShoot_p, false);
                if (currentBaseState2.normalizedTime >= 0.8f)
                {
                    // Cancelling first leaves only one CancleAimState pending, so each call
                    // restarts the one-second delay.
                    CancelInvoke("CancleAimState");
                    Invoke("CancleAimState", 1.0f);
                }
            }
            setShoot_close = false;
        }

        // This runs every frame: whenever IsShoot is still set and the button is up, it is
        // lowered. Without a fire target, the aim drop is queued.
        if (!GameUIController.instance.player_ShotPressFlag && GetShootState())
        {
            animator2018.SetBool(IsShoot_p, false);
            if (Instance.playerCtl.fireTarget == null)
            {
                CancelInvoke("CancleAimState");
                Invoke("CancleAimState", 1.0f);
            }
        }
    }

    public void CancleAimState()
    {
        // The fire target is checked again when this runs, so a target found during the one-second
        // delay keeps the aim.
        if (Instance.playerCtl.fireTarget == null)
        {
            SetNoAimState();
            SetAim_p(false);
        }
    }

    void FixedUpdate()
    {
        if (PlayerController.instance.cam.InGetOnCarCamMoveDone)
        {
            return;
        }
        speedDirection.position = PlayerController.instance.transform.position;

        setLerpAngle();

        if (CurPlayerState != PlayerActionState.InAimState && InputMagnitude > 0.1f)
        {
            // Called with null on each fixed step while the player is not aiming and the input
            // magnitude is above 0.1.
            CitySenceController.instance.OnDoubleClickArea(null);
        }
    }

    public void Set_WalkStartAngle(float walkangle)
    {
        // Every range is half-open, [min, max). For example, -100 becomes -90, 125 becomes 135 and
        // -200 becomes -180. A value of 200 or more, or below -200, matches no range and is
        // written unchanged.
        if (BetweenValue(130, 200, walkangle))
        {
            walkangle = 180;
        }
        else if (BetweenValue(-200, -130, walkangle))
        {
            walkangle = -180;
        }
        else if (BetweenValue(-130, -112.5f, walkangle))
        {
            walkangle = -135;
        }
        else if (BetweenValue(112.5f, 130, walkangle))
        {
            walkangle = 135;
        }
        else if (BetweenValue(-112.5f, -67.5f, walkangle))
        {
            walkangle = -90;
        }
        else if (BetweenValue(67.5f, 112.5f, walkangle))
        {
            walkangle = 90;
        }
        else if (BetweenValue(-67.5f, -22.5f, walkangle))
        {
            walkangle = -45;
        }
        else if (BetweenValue(22.5f, 67.5f, walkangle))
        {
            walkangle = 45;
        }
        else if (BetweenValue(-22.5f, 22.5f, walkangle))
        {
            // The ease is stopped and started by name, so only one run writes the parameter, and
            // a snapped angle below is not eased by an earlier run.
            StopCoroutine("LerpWalkStartAngle");
            StartCoroutine("LerpWalkStartAngle");
            return;
        }
        // Stopping the ease here keeps a running coroutine from pulling a freshly snapped angle
        // back toward zero.
        StopCoroutine("LerpWalkStartAngle");
        WalkStartAngle = walkangle;
        animator2018.SetFloat(WalkStartAngle_p, WalkStartAngle);
    }


    IEnumerator LerpWalkStartAngle()
    {
        // The loop runs while the angle is more than 0.1 from 0 on either side. Each frame removes
        // deltaTime*10 of what is left, about 17% at 60 fps.
        while (Mathf.Abs(WalkStartAngle) > 0.1f)
        {
            // The first step waits one frame. The final lines then force an exact 0 after the loop
            // ends.
            yield return null;
            WalkStartAngle = Mathf.Lerp(WalkStartAngle, 0, Time.deltaTime * 10f);
            animator2018.SetFloat(WalkStartAngle_p, WalkStartAngle);
        }
        WalkStartAngle = 0;
        animator2018.SetFloat(WalkStartAngle_p, 0);
        yield return null;
    }

    //上车类型
    public void SetCarType(int carAniType = 0)
    {
        // The type is sent as a float parameter even though the argument is an int.
        animator2018.SetFloat("GetOnCarType", carAniType);
    }

    //上下车
    public void SetGetCarOnorOff(bool on)
    {
        // 1 means getting on and -1 means getting off; the reset methods put the value back to 0.
        if (on)
        {
            animator2018.SetInteger("GetOnCar", 1);
        }
        else
        {
            animator2018.SetInteger("GetOnCar", -1);
        }
    }

    private bool BetweenValue(float Min, float MAX, float value)
    {
        // The lower bound is included and the upper bound is not, so neighbouring buckets never
        // both match a value.
        if (value >= Min && value < MAX)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    float GetDeltaAngle(GameObject go, GameObject goTarget)
    {
        // Yaw is taken from the forward vector with Atan2(x, z), and DeltaAngle gives the signed
        // shortest difference within -180..180. For example, yaws of 350 and 10 give 20.
        Vector3 forward = go.transform.rotation * Vector3.forward;
        Vector3 targetForward = goTarget.transform.rotation * Vector3.forward;

        float yaw = Mathf.Atan2(forward.x, forward.z) * Mathf.Rad2Deg;
        float targetYaw = Mathf.Atan2(targetForward.x, targetForward.z) * Mathf.Rad2Deg;
        return Mathf.DeltaAngle(yaw, targetYaw);
    }

    //设置瞄准
    public void SetAimGunAngle(float Verangle, float Horangle, AnimatorStateInfo anitorState)
    {
        // Only the handgun and machine-gun states aim. Any other state leaves the aim parameters
        // as they are.
        if(playerCtl.curState != PLAYERSTATE.HANDGUN && playerCtl.curState != PLAYERSTATE.MACHINEGUN)
        {
            return;
        }
        if (playerCtl.fireTarget != null)
        {
            // With a fire target, the vertical aim is dropped, and the horizontal angle is
            // measured on the ground plane from the body's forward to the target.
            Verangle = 0;
            Vector3 NowPos = new Vector3(transform.position.x, 0f, transform.position.z);
            Vector3 TargetPos = new Vector3(playerCtl.fireTarget.fireTarget.position.x, 0f, playerCtl.fireTarget.fireTarget.position.z);

            Horangle = UnityAllTools.Angle(transform.forward, TargetPos - NowPos);
            float yawStep = 0f;
            // The sign of the angle picks the direction. Above 20 degrees the camera target turns
            // 1.6 degrees per call, above 10 it turns 0.4, and above 3 it turns 0.4 (0.2 in the
            // walking blend tree). At 3 degrees or less it does not turn.
            if (Horangle > 0f)
            {
                yawStep = 0.8f;
            }
            else
            {
                yawStep = -0.8f;
            }
            if (!anitorState.IsName("Walking Blend Tree"))
            {
                if (Math.Abs(Horangle) > 20)
                {
                    PlayerController.instance.cam.target.transform.eulerAngles += new Vector3(0f, yawStep * 2f, 0f);
                }
                else if (Math.Abs(Horangle) > 10)
                {
                    PlayerController.instance.cam.target.transform.eulerAngles += new Vector3(0f, yawStep / 2f, 0f);
                }
                else if (Math.Abs(Horangle) > 3)
                {
                    PlayerController.instance.cam.target.transform.eulerAngles += new Vector3(0f, yawStep / 2f, 0f);
                }
            }
            else
            {
                if (Math.Abs(Horangle) > 20)
                {
                    PlayerController.instance.cam.target.transform.eulerAngles += new Vector3(0f, yawStep * 2f, 0f);
                }
                else if (Math.Abs(Horangle) > 10)
                {
                    PlayerController.instance.cam.target.transform.eulerAngles += new Vector3(0f, yawStep / 2f, 0f);
                }
                else if (Math.Abs(Horangle) > 3)
                {
                    PlayerController.instance.cam.target.transform.eulerAngles += new Vector3(0f, yawStep / 4f, 0f);
                }
            }
            
            // Beyond 8 degrees, layer 1's weight eases toward 1, and the horizontal aim follows
            // five times faster than the vertical. Within 8 degrees, both aim values ease back to
            // 0 at ten times the frame rate.
            if (Math.Abs(Horangle) > 8f)
            {
                float lw = Instance.animator2018.GetLayerWeight(1);
                lw = Mathf.Lerp(lw, 1f, Time.deltaTime);
                Instance.animator2018.SetLayerWeight(1, lw);
                float verAimAngle = animator2018.GetFloat(VerAimAngle_p);
                verAimAngle = Mathf.Lerp(verAimAngle, Verangle, Time.deltaTime);
                float horAimAngle = animator2018.GetFloat(HorAimAngle_p);
                horAimAngle = Mathf.Lerp(horAimAngle, Horangle, Time.deltaTime*5f);

                animator2018.SetFloat(VerAimAngle_p, verAimAngle);
                animator2018.SetFloat(HorAimAngle_p, horAimAngle);
            }
            else
            {
                float lw = Instance.animator2018.GetLayerWeight(1);
                lw = Mathf.Lerp(lw, 0f, Time.deltaTime);
                Instance.animator2018.SetLayerWeight(1, lw);
                animator2018.SetFloat(VerAimAngle_p, Mathf.Lerp(animator2018.GetFloat(VerAimAngle_p), 0f, Time.deltaTime*10f));
                animator2018.SetFloat(HorAimAngle_p, Mathf.Lerp(animator2018.GetFloat(HorAimAngle_p), 0f, Time.deltaTime * 10f));
            }

        }
        else
        {
            // With no target, layer 1 eases toward 0.3, and the vertical aim goal is (Verangle -
            // 25) * 5, held to -15..80. For example, 35 gives 50, 10 gives -15 and 50 gives 80.
            float lw = Instance.animator2018.GetLayerWeight(1);
            lw = Mathf.Lerp(lw, 0.3f, Time.deltaTime);
            Instance.animator2018.SetLayerWeight(1, lw);
            animator2018.SetFloat(VerAimAngle_p, Mathf.Lerp(animator2018.GetFloat(VerAimAngle_p), Mathf.Clamp((Verangle - 25f) * 5f, -15f, 80f), Time.deltaTime*10f));
            animator2018.SetFloat(HorAimAngle_p, Mathf.Lerp(animator2018.GetFloat(HorAimAngle_p), 0f, Time.deltaTime*10f));
        }
    }
}

/// <summary>
/// Marked Serializable so that Unity can store its two vectors in any serialized field of this
/// type.
/// </summary>
[System.Serializable]
public class PlayerWallInfo
{
    public Vector3 position;
    public Vector3 rotation;
}
