/*
 * Drives the Father Christmas NPC through a scripted game session and checks its behaviour only
 * from outside. Each test restarts the game and pokes fields or sends messages through Game.Input.
 * It then advances time with "wait" commands, or with Game.Until, which must see its condition
 * within the given seconds. Finally it reads animator parameters, transforms and components. The
 * static properties look the NPC up again on every access, so they always see the current object
 * named FatherChristmas.
 */
using UnityEngine;
using Xunit;

public class FatherChristmasTests
{
    static GameObject Santa => Game.Find("FatherChristmas");
    static FatherChristmasAIController AI => Santa.GetComponent<FatherChristmasAIController>();
    static Animator SantaAnimator => AI.fatherChristmasAnimator;
    /// <summary>
    /// Parameters are read by hashed name, so the strings must match the animator controller
    /// exactly.
    /// </summary>
    static bool Bool(string name) => SantaAnimator.GetBool(Animator.StringToHash(name));
    /// <summary>
    /// Straight-line gap to the object named "Player"; at the start of every session it is 8 units.
    /// </summary>
    static float Distance => (Santa.transform.position - GameObject.Find("Player").transform.position).magnitude;

    [Fact]
    public void HeWatchesThePlayerThenRunsWhenAimedAtAndRestsInTurn()
    {
        Game.Start();
        // A large maxDistance lets several run and rest cycles play out, unlike the escape test
        // below.
        AI.maxDistance = 100;
        Assert.Equal(-1f, Santa.transform.forward.z, 0.01f);
        Game.Input("wait 1");
        Assert.Equal(8f, Distance, 0.01f);

        // Becoming the player's fire target starts the flight. Within a second the "xingxing"
        // child shows, "run" is set and he has turned to face +z, having covered roughly 4 units
        // (8 grows to 11.5–12.5).
        PlayerController.instance.fireTarget = Santa.GetComponent<AIController>();
        Game.Input("wait 1");
        Assert.True(Santa.transform.Find("xingxing").gameObject.activeSelf);
        Assert.True(Bool("run"));
        Assert.InRange(Distance, 11.5f, 12.5f);
        Assert.Equal(1f, Santa.transform.forward.z, 0.01f);

        // A run ends in "runstop" within about 4 s. The rest must hold the distance fixed for 1.5
        // s, and the next run must start within 0.6 s more, so the rest lasts 1.5–2.1 s.
        Assert.True(Game.Until(() => Bool("runstop"), 4.1f));
        float restingAt = Distance;
        Game.Input("wait 1.5");
        Assert.Equal(restingAt, Distance, 0.01f);
        Assert.True(Game.Until(() => Bool("run"), 0.6f));
        Game.Input("wait 1");
        Assert.True(Distance > restingAt + 3);
    }

    [Fact]
    public void PlayerFiredStartsHimOnlyWithinRange()
    {
        Game.Start();
        // The threshold is compared with the squared gap: 8 units squared is 64. A value of 50
        // leaves him idle at 8, and 100 starts him running.
        AI.PlayerFiredDistanceSQR = 50;
        Game.Input("send FatherChristmas PlayerFired", "wait 1");
        Assert.False(Bool("run"));
        Assert.Equal(8f, Distance, 0.01f);

        AI.PlayerFiredDistanceSQR = 100;
        Game.Input("send FatherChristmas PlayerFired", "wait 1");
        Assert.True(Bool("run"));
        Assert.True(Distance > 11);
    }

    [Fact]
    public void OnceFarEnoughHeEscapesAndIsGone()
    {
        Game.Start();
        var aiController = Santa.GetComponent<AIController>();
        // While active he is listed in enableAIList. Escaping must remove him there, clear the
        // player's fireTarget, drop the player out of aim and clear curFatherChristmas.
        Assert.Contains(aiController, NPCPoolController.instance.enableAIList);
        // Aim is entered first so the reset to NoAimState on escape can be observed.
        PlayerController.instance.animaCtl.OnChangeAimState(true);
        Game.Input("send FatherChristmas PlayerFired");
        PlayerController.instance.fireTarget = aiController;

        Assert.True(Game.Until(() => Game.Screen.Contains("destroyed FatherChristmas"), 3.5f));

        Assert.DoesNotContain(EngineLoop.Objects, o => o.name == "FatherChristmas");
        Assert.DoesNotContain(aiController, NPCPoolController.instance.enableAIList);
        Assert.True(PlayerController.instance.fireTarget == null);
        Assert.Equal(PlayerActionState.NoAimState, PlayerMovementCtl.Instance.CurPlayerState);
        Assert.True(FatherChristmasController.instance.curFatherChristmas == null);
    }

    [Fact]
    public void HitByACarHeFallsTakesDamageOnceSettledGetsUpAndRunsOn()
    {
        Game.Start();
        var body = AI.body.GetComponent<Rigidbody>();
        var health = Santa.GetComponent<HealthController>();

        // A car hit turns him into a ragdoll: IK, animator, nav agent and capsule are switched
        // off, and the body is non-kinematic and moving faster than 1.
        Game.Input("send FatherChristmas HitByCar");
        float speed = body.velocity.magnitude;
        Assert.False(Santa.GetComponent<RootMotion.FinalIK.FullBodyBipedIK>().enabled);
        Assert.False(SantaAnimator.enabled || Santa.GetComponent<AIController_NavMesh>().agentEnabled || Santa.GetComponent<CapsuleCollider>().enabled);
        Assert.False(body.isKinematic);
        Assert.True(speed > 1);

        // A second hit while he is down adds no speed and costs no health. Damage lands only once
        // the body settles, within 2.2 s, leaving 40 of 100, so one hit costs 60.
        Game.Input("send FatherChristmas HitByCar");
        Assert.True(body.velocity.magnitude < speed);
        Assert.Equal(100f, health.healthVal);

        Assert.True(Game.Until(() => health.healthVal < 100, 2.2f));
        Assert.Equal(40f, health.healthVal);
        Assert.True(body.isKinematic);
        // After settling, the root is moved to the body's x, so the get-up starts where he lay.
        Assert.Equal(Santa.transform.position.x, AI.body.position.x, 0.01f);

        // The animator returns within 2.1 s playing GetUpFromBack. The nav agent comes back only
        // up to 1.3 s later, and then the run resumes with the collider and IK restored.
        Assert.True(Game.Until(() => SantaAnimator.enabled, 2.1f));
        Assert.True(SantaAnimator.GetCurrentAnimatorStateInfo(0).IsName("GetUpFromBack"));
        Assert.False(Santa.GetComponent<AIController_NavMesh>().agentEnabled);
        Assert.True(Game.Until(() => Santa.GetComponent<AIController_NavMesh>().agentEnabled, 1.3f));
        Assert.True(Bool("run"));
        Assert.True(Santa.GetComponent<CapsuleCollider>().enabled && Santa.GetComponent<RootMotion.FinalIK.FullBodyBipedIK>().enabled);

        // A hit that takes the last of his health ends in the death animation, not the get-up.
        Game.Input("send FatherChristmas HitByCar");
        // With 40 left, the next 60-point hit kills him once he settles.
        Assert.True(Game.Until(() => health.isDead, 2.2f));
        Assert.True(Game.Until(() => Bool("dead"), 1.6f));
        Assert.True(SantaAnimator.enabled);
        // No "back" output in the following 0.1 s shows that the get-up was skipped.
        Assert.DoesNotContain("back", Game.Input("wait 0.1"));
    }

    [Fact]
    public void LyingFaceDownHeGetsUpFromTheFace()
    {
        Game.Start();
        Game.Input("send FatherChristmas HitByCar");
        // The spine is flipped before he settles; its orientation then selects the face-down
        // get-up.
        AI.spine.localRotation = Quaternion.Euler(180, 0, 0);
        Assert.True(Game.Until(() => Game.Screen.Contains("face"), 2.2f));
        Assert.DoesNotContain("back", Game.Screen);
    }

    [Fact]
    public void KilledHePaysOutShowsItAndIsDestroyedLater()
    {
        Game.Start();
        // Cash totals are taken first, so the test can check that a full-health kill from Damaged
        // 100 pays exactly 1000 to both totals and saves them to PlayerPrefs within 0.3 s.
        int cash = GlobalInf.cash, earned = GlobalInf.totalCashEarned;
        PlayerController.instance.animaCtl.OnChangeAimState(true);

        string shown = Game.Input("send FatherChristmas Damaged 100", "wait 0.3");

        Assert.Equal((cash + 1000, earned + 1000), (GlobalInf.cash, GlobalInf.totalCashEarned));
        Assert.Equal((GlobalInf.cash, GlobalInf.totalCashEarned), (PlayerPrefs.GetInt("cash"), PlayerPrefs.GetInt("totalCashEarned")));
        Assert.Contains("[sound] pick_cash", shown);
        Assert.Contains("Canvas/GameUI/PickUP_tips/Label: $+1000", shown);
        Assert.Contains("[effect] MoneyEffect(Clone) plays", shown);
        Assert.Contains("hidden FatherChristmas/Icon", shown);
        Assert.Equal(PlayerActionState.NoAimState, PlayerMovementCtl.Instance.CurPlayerState);
        Assert.True(Bool("dead"));
        // He must survive the next 3.4 s yet be destroyed within 0.2 s after that, which pins the
        // removal delay.
        Assert.False(Game.Until(() => Santa == null, 3.4f));
        Assert.Contains("destroyed FatherChristmas", Game.Input("wait 0.2"));
    }

    [Fact]
    public void InACarThePayoutWaitsForTheBodyAndAHitWhileDeadChangesNothing()
    {
        Game.Start();
        int cash = GlobalInf.cash;
        // In the car state the payout is deferred: nothing is paid by 1.4 s, and it arrives by 1.6
        // s.
        PlayerController.instance.curState = PLAYERSTATE.CAR;

        Game.Input("send FatherChristmas Damaged 100", "wait 1.4");
        Assert.Equal(cash, GlobalInf.cash);
        Game.Input("wait 0.2");
        Assert.Equal(cash + 1000, GlobalInf.cash);

        // Hitting the dead body pays nothing more, leaves the animator off, plays no get-up and
        // keeps health at 0.
        string shown = Game.Input("send FatherChristmas HitByCar", "wait 3");
        Assert.Equal(cash + 1000, GlobalInf.cash);
        Assert.False(SantaAnimator.enabled);
        Assert.DoesNotContain("GetUp", shown);
        Assert.Equal(0f, Santa.GetComponent<HealthController>().healthVal);
    }

    [Fact]
    public void LostHeIsPutBehindThePlayerAndBlinks()
    {
        Game.Start();
        var renderer = Santa.transform.Find("GTA_santa claus/GTA_santa claus").GetComponent<SkinnedMeshRenderer>();
        // Far off and below ground, he counts as lost. Within 0.1 s he is placed at z -10 and y 0
        // and starts blinking, the renderer going off within 0.5 s. After 3 s more the renderer is
        // back and blinking has stopped.
        Santa.transform.position = new Vector3(30, -20, 30);

        Game.Input("wait 0.1");
        Assert.Equal(-10f, Santa.transform.position.z, 0.01f);
        Assert.Equal(0f, Santa.transform.position.y, 0.01f);
        Assert.True(AI.isflicker);
        Assert.True(Game.Until(() => !renderer.enabled, 0.5f));
        Game.Input("wait 3");
        Assert.True(renderer.enabled);
        Assert.False(AI.isflicker);
    }
}
