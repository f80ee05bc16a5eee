/*
 * Exercises the player's movement controller mainly through the animator parameters it writes.
 * Smoothing setters, aim-state gun reparenting, reload and shoot timers, the Z run key and body
 * turning with walk-start buckets are checked by setting fields or sending messages, then
 * advancing time. Further tests cover the car boarding sequence, aim camera steering, upright
 * correction and the signed yaw helper. Every test starts from a fresh Game.Start, so the state
 * left by one never reaches the next.
 */
using UnityEngine;
using Xunit;

public class PlayerMovementTests
{
    static PlayerMovementCtl Movement => PlayerMovementCtl.Instance;
    /// <summary>
    /// animator2018 is the animator that all parameter reads in these tests go through.
    /// </summary>
    static Animator Anim => Movement.animator2018;
    static Transform Player => GameObject.Find("Player").transform;
    static Transform SpeedDirection => Movement.speedDirection;
    static float Float(string name) => Anim.GetFloat(Animator.StringToHash(name));
    static bool Bool(string name) => Anim.GetBool(Animator.StringToHash(name));

    [Fact]
    public void TheAnimatorParametersAreSetForOtherScriptsAndReadBack()
    {
        Game.Start();
        // Called without an argument the setter eases toward InputAngle instead of jumping. Going
        // from 0 toward 40, one call lands strictly between them, while passing a value writes it
        // exactly. The Horizontal setter below behaves the same way.
        Movement.InputAngle = 40;
        Movement.SetInputAngle_p();
        Assert.InRange(Float("InputAngle"), 1f, 39f);
        Movement.SetInputAngle_p(0);
        Assert.Equal(0f, Float("InputAngle"));
        Movement.Horizontal = 1;
        Movement.Vertical = -1;
        Movement.SetHorizontal_p_Vertical();
        Assert.InRange(Movement.GetHorizoatal_p(), 0.01f, 0.99f);
        Movement.SetHorizontal_p_Vertical(1);
        Assert.Equal((1f, -1f), (Movement.GetHorizoatal_p(), Float("Vertical")));
        // The assertion pins the argument order: the first value goes to IsStopLU and the second
        // to IsStopRU.
        Movement.SetIsStopRU_p(true, false);
        Assert.Equal((true, false), (Bool("IsStopLU"), Bool("IsStopRU")));
        // WalkStopAngle reaches the animator only when SetWalkStopAngle_p runs; its value 90 is
        // checked in the batch further down.
        Movement.WalkStopAngle = 90;
        Movement.SetWalkStopAngle_p();
        Movement.SetShoot();
        Movement.SetReload();
        Movement.SetDead(true);
        Movement.SetIsGunState(true);
        Assert.True(Movement.GetShootState() && Movement.GetIsGunState() && Bool("IsReload") && Bool("IsDead"));

        // The same setters are reachable by message. SetGetCarOnorOff maps true to GetOnCar 1 and
        // false to -1.
        Game.Input("send Player SetInputMagnitude_p 0.7", "send Player SetRunning_p true", "send Player SetAim_p true",
            "send Player SetWeaponNum 3", "send Player SetCarType 2", "send Player SetGetCarOnorOff true");
        Assert.Equal((0.7f, 90f, 3f, 2f), (Float("InputMagnitude"), Float("WalkStopAngle"), Movement.GetWeaponNum(), Float("GetOnCarType")));
        Assert.True(Bool("IsRUNNing") && Movement.GetAimState());
        Assert.Equal(1, Anim.GetInteger("GetOnCar"));
        Movement.SetGetCarOnorOff(false);
        Assert.Equal(-1, Anim.GetInteger("GetOnCar"));
    }

    [Fact]
    public void AimStatesMoveTheGunsBetweenTheirAnchors()
    {
        Game.Start();
        var handGun = PlayerController.instance.handGunPos;
        var machineGun = PlayerController.instance.machineGunPos;
        // The hand gun is offset first, so the test can see that aiming resets its local position
        // to zero under GunAimPos.
        handGun.localPosition = new Vector3(1, 1, 1);

        PlayerController.instance.animaCtl.OnChangeAimState(true);
        Assert.Equal(("GunAimPos", "GunAimPos"), (handGun.parent.name, machineGun.parent.name));
        Assert.Equal(0f, handGun.localPosition.sqrMagnitude);
        Assert.Equal(PlayerActionState.InAimState, Movement.CurPlayerState);
        Assert.True(Movement.GetAimState());

        // Leaving aim puts both guns back on GunPos but keeps the gun state. SetNoWeapon after
        // aiming also reparents them and clears both the gun flag and the aim flag.
        PlayerController.instance.animaCtl.OnChangeAimState(false);
        Assert.Equal(("GunPos", "GunPos"), (handGun.parent.name, machineGun.parent.name));
        Assert.Equal(PlayerActionState.NoAimState, Movement.CurPlayerState);
        Assert.True(Movement.GetIsGunState());
        Assert.False(Movement.GetAimState());

        Movement.SetAimState();
        Movement.SetNoWeapon();
        Assert.Equal(("GunPos", "GunPos"), (handGun.parent.name, machineGun.parent.name));
        Assert.Equal(PlayerActionState.NoWeaponState, Movement.CurPlayerState);
        Assert.False(Movement.GetIsGunState() || Movement.GetAimState());
    }

    [Fact]
    public void ReloadAndShootCloseAndAimEndsWithoutATarget()
    {
        Game.Start();
        Movement.SetReload();
        // IsReload holds while the clip on layer 3 plays: still set at 0.7 s and cleared by 0.9 s.
        Anim.Play("Reloading.Rifle_Reload_2", 3);
        Game.Input("wait 0.7");
        Assert.True(Bool("IsReload"));
        Game.Input("wait 0.2");
        Assert.False(Bool("IsReload"));

        // The shoot flag follows the shot button and clears within 0.02 s of release. Aim then
        // lasts until at least 0.92 s and is gone by 1.12 s. With a fire target set, aim persists
        // past 1.5 s.
        GameUIController.instance.player_ShotPressFlag = true;
        Movement.SetAimState();
        Movement.SetShoot();
        Game.Input("wait 0.5");
        Assert.True(Movement.GetShootState());
        GameUIController.instance.player_ShotPressFlag = false;
        Game.Input("wait 0.02");
        Assert.False(Movement.GetShootState());
        Game.Input("wait 0.9");
        Assert.Equal(PlayerActionState.InAimState, Movement.CurPlayerState);
        Game.Input("wait 0.2");
        Assert.Equal(PlayerActionState.NoAimState, Movement.CurPlayerState);

        PlayerController.instance.fireTarget = GameObject.Find("FatherChristmas").GetComponent<AIController>();
        Movement.SetAimState();
        Movement.SetShoot();
        Game.Input("wait 1.5");
        Assert.Equal(PlayerActionState.InAimState, Movement.CurPlayerState);
    }

    [Fact]
    public void TheZKeyRunsWhileHeld()
    {
        Game.Start();
        // playerRunPress mirrors the Z key, so it is true only while the key is held.
        EngineLoop.Press(KeyCode.Z);
        Game.Input("wait 0.1");
        Assert.True(GameUIController.instance.playerRunPress);
        EngineLoop.Release(KeyCode.Z);
        Game.Input("wait 0.02");
        Assert.False(GameUIController.instance.playerRunPress);
    }

    [Fact]
    public void TheBodyTurnsTowardTheInputAndALargeTurnPlaysTheStartWalk()
    {
        Game.Start();
        // Moving clears doubleClickArea, which is shown by its being null after the first turn.
        CitySenceController.instance.doubleClickArea = SpeedDirection.gameObject;
        // With input magnitude 0.5 the body yaw follows speedDirection and reaches 60 within a
        // second.
        Movement.InputMagnitude = 0.5f;
        SpeedDirection.rotation = Quaternion.Euler(0, 60, 0);
        Game.Input("wait 1");
        Assert.Equal(60f, Player.eulerAngles.y, 1f);
        Assert.True(CitySenceController.instance.doubleClickArea == null);

        // Going from 60 to 210 is a 150-degree turn. It falls in the 180 walk-start bucket (at
        // least 130), sets DeltaAngle to 150, the turn cooldown and InTurning, and starts the
        // behaviour tree. DeltaAngle and the cooldown clear by 0.8 s, and WalkStartAngle is back
        // to 0 by 2.3 s while the yaw still reads 60.
        SpeedDirection.rotation = Quaternion.Euler(0, 210, 0);
        string shown = Game.Input("wait 0.02");
        Assert.Contains("[behaviour] Player tree started", shown);
        Assert.Equal(180f, Movement.WalkStartAngle);
        Assert.Equal(150f, Float("DeltaAngle"), 1f);
        Assert.True(Bool("deltaTurnAngleCD") && Movement.InTurning);
        Game.Input("wait 0.8");
        Assert.Equal(0f, Float("DeltaAngle"));
        Assert.False(Bool("deltaTurnAngleCD"));
        Game.Input("wait 1.5");
        Assert.Equal(0f, Movement.WalkStartAngle);
        Assert.Equal(60f, Player.eulerAngles.y, 1f);

        // With InGetOnCarCamMoveDone set, the body ignores the new 90-degree input and stays at
        // 60.
        Movement.InTurning = false;
        PlayerController.instance.cam.InGetOnCarCamMoveDone = true;
        SpeedDirection.rotation = Quaternion.Euler(0, 90, 0);
        Game.Input("wait 0.5");
        Assert.Equal(60f, Player.eulerAngles.y, 1f);
    }

    [Fact]
    public void BoardingSeatsThePlayerAndHandsTheCarOver()
    {
        Game.Start();
        // The car is turned 90 degrees so the seat yaw can be checked.
        Game.Find("Car").transform.rotation = Quaternion.Euler(0, 90, 0);
        var model = PlayerController.instance.animaCtl.GetComponent<Rigidbody>();

        // Boarding freezes the model rigidbody, disables the player collider and gravity, and
        // starts the camera move from idle. Within 0.1 s the player sits at (4, 0.5, 0) facing 90
        // with the camera done, still in NORMAL. By 0.6 s the state is CAR, GetOnCar is 1 and only
        // the rotation Y and position Y/Z locks remain.
        Game.Input("send Player MoveToTarget Seat");
        Assert.Equal(RigidbodyConstraints.FreezeAll, model.constraints);
        Assert.False(Player.GetComponent<Collider>().enabled || Player.GetComponent<Rigidbody>().useGravity);
        Assert.True(CamRotate.Instance.InGetOnCarCamMove);
        Assert.True(Anim.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.No Weapon.Standing.Idle"));

        Game.Input("wait 0.1");
        Assert.Equal(0f, (Player.position - new Vector3(4, 0.5f, 0)).magnitude, 0.01f);
        Assert.Equal(90f, Player.eulerAngles.y, 0.1f);
        Assert.Equal(90f, CamRotate.Instance.target.transform.eulerAngles.y, 0.1f);
        Assert.True(CamRotate.Instance.InGetOnCarCamMoveDone);
        Assert.Equal(PLAYERSTATE.NORMAL, PlayerController.instance.curState);

        Game.Input("wait 0.5");
        Assert.Equal(PLAYERSTATE.CAR, PlayerController.instance.curState);
        Assert.Equal(1, Anim.GetInteger("GetOnCar"));
        Assert.Equal(RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ, model.constraints);
        Assert.False(CamRotate.Instance.InGetOnCarCamMove);
        Game.Input("wait 0.2");
        Assert.False(CamRotate.Instance.InGetOnCarCamMoveDone);

        // ReSetBreakCarOn sent right after MoveToTarget cancels the boarding and lifts the full
        // freeze.
        Game.Input("send Player MoveToTarget Seat", "send Player ReSetBreakCarOn");
        Assert.False(Movement.moveToTargetFlag || CamRotate.Instance.InGetOnCarCamMove);
        Assert.NotEqual(RigidbodyConstraints.FreezeAll, model.constraints);

        // ReSetOffCarAnim sets GetOnCar to -1, raises QuickOnCarToIdle and root motion, and plays
        // Idle. ReSetAnima then zeroes GetOnCar and clears shooting.
        Game.Input("send Player ReSetOffCarAnim");
        Assert.Equal(-1, Anim.GetInteger("GetOnCar"));
        Assert.True(Bool("QuickOnCarToIdle") && Anim.applyRootMotion);
        Assert.True(Anim.GetCurrentAnimatorStateInfo(0).IsName("Idle"));
        Movement.SetShoot();
        Game.Input("send Player ReSetAnima");
        Assert.Equal(0, Anim.GetInteger("GetOnCar"));
        Assert.False(Movement.GetShootState());
    }

    [Fact]
    public void AimingTurnsTheCameraTowardTheTargetAndFadesTheAimLayer()
    {
        Game.Start();
        PlayerController.instance.curState = PLAYERSTATE.HANDGUN;
        PlayerController.instance.fireTarget = GameObject.Find("FatherChristmas").GetComponent<AIController>();
        var camTarget = PlayerController.instance.cam.target.transform;
        Player.rotation = Quaternion.Euler(0, 90, 0);

        // Ten calls bring the camera target to yaw 344 toward the target, fade layer 1 only to
        // 0.1–0.3 and drive HorAimAngle negative.
        for (int i = 0; i < 10; i++) Movement.SetAimGunAngle(30, 0, Anim.GetCurrentAnimatorStateInfo(0));
        Assert.Equal(344f, camTarget.eulerAngles.y, 0.1f);
        Assert.InRange(Anim.GetLayerWeight(1), 0.1f, 0.3f);
        Assert.InRange(Float("HorAimAngle"), -90f, -20f);

        // Turning the body from 90 to 5 barely moves the camera (343.6), because it tracks the
        // target. Passing the Walking Blend Tree state lowers the layer 1 weight.
        Player.rotation = Quaternion.Euler(0, 5, 0);
        Movement.SetAimGunAngle(30, 0, Anim.GetCurrentAnimatorStateInfo(0));
        Assert.Equal(343.6f, camTarget.eulerAngles.y, 0.1f);
        float weight = Anim.GetLayerWeight(1);
        Movement.SetAimGunAngle(30, 0, new AnimatorStateInfo("Base Layer.Walking Blend Tree", 0));
        Assert.Equal(343.4f, camTarget.eulerAngles.y, 0.1f);
        Assert.True(Anim.GetLayerWeight(1) < weight);

        PlayerController.instance.fireTarget = null;
        Anim.SetLayerWeight(1, 0);
        // Without a target, VerAimAngle moves from 0 toward 25 by a factor of 0.2 per call, giving
        // 5, while the layer weight rises a little from 0.
        Movement.SetAimGunAngle(30, 0, Anim.GetCurrentAnimatorStateInfo(0));
        Assert.InRange(Anim.GetLayerWeight(1), 0.001f, 0.3f);
        Assert.Equal(Mathf.Lerp(0, 25, 0.2f), Float("VerAimAngle"), 0.01f);

        PlayerController.instance.curState = PLAYERSTATE.CAR;
        // In the car state the call leaves VerAimAngle at 5.
        Movement.SetAimGunAngle(30, 0, Anim.GetCurrentAnimatorStateInfo(0));
        Assert.Equal(Mathf.Lerp(0, 25, 0.2f), Float("VerAimAngle"), 0.01f);
    }

    [Fact]
    public void TheBodyStaysUpright()
    {
        Game.Start();
        // Within one 0.02 s wait, pitch and roll are cleared while the yaw keeps the 45 of
        // speedDirection.
        SpeedDirection.rotation = Quaternion.Euler(0, 45, 0);
        Player.localEulerAngles = new Vector3(20, 45, 10);
        Game.Input("wait 0.02");
        Assert.Equal(0f, Player.localEulerAngles.x, 0.01f);
        Assert.Equal(0f, Player.localEulerAngles.z, 0.01f);
        Assert.Equal(45f, Player.localEulerAngles.y, 0.5f);
    }

    [Fact]
    public void RulesWalkStartBucketsAndTheSignedYaw()
    {
        Game.Start();
        // At 130 and above the bucket is 180, from 112.5 it is 135, and from 67.5 it is 90. The
        // negative side breaks ties toward zero, so -112.5 gives -90 where +112.5 gives 135, and
        // only values below -130 give -180. The value 250 passes through unchanged.
        var buckets = new (float angle, float bucket)[]
        {
            (130, 180), (129.9f, 135), (112.5f, 135), (112.4f, 90), (67.5f, 90), (22.5f, 45),
            (-130, -135), (-130.1f, -180), (-112.5f, -90), (-67.5f, -45), (250, 250)
        };
        foreach (var (angle, bucket) in buckets)
        {
            Movement.Set_WalkStartAngle(angle);
            Assert.Equal(bucket, Movement.WalkStartAngle);
            Assert.Equal(bucket, Float("WalkStartAngle"));
        }
        // While the angle is nonzero a second call does not replace it: 45 survives -22.5 until it
        // resets to 0 within a second.
        Movement.Set_WalkStartAngle(45);
        Movement.Set_WalkStartAngle(-22.5f);
        Assert.Equal(45f, Movement.WalkStartAngle);
        Game.Input("wait 1");
        Assert.Equal(0f, Movement.WalkStartAngle);

        // The result is a signed yaw: +90 to the right and -90 to the left. Going from 170 to -170
        // wraps to 20, and the y component is ignored, so (0, 5, 1) reads 0.
        Assert.Equal(90f, UnityAllTools.Angle(Vector3.forward, new Vector3(1, 0, 0)), 0.01f);
        Assert.Equal(-90f, UnityAllTools.Angle(Vector3.forward, new Vector3(-1, 0, 0)), 0.01f);
        Assert.Equal(20f, UnityAllTools.Angle(Quaternion.Euler(0, 170, 0) * Vector3.forward, Quaternion.Euler(0, -170, 0) * Vector3.forward), 0.01f);
        Assert.Equal(0f, UnityAllTools.Angle(Vector3.forward, new Vector3(0, 5, 1)), 0.01f);
    }
}
