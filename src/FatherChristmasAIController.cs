/*
 * Drives a fleeing character that the player hunts. Until the player aims at it, fires nearby or
 * hits it with a car, it only turns to face the player. After that it runs through the navmesh
 * controller, switching between run and rest phases on timers. A car hit turns it into a ragdoll,
 * and LateUpdate waits for the body to settle, applies damage and schedules the get-up with
 * Invoke. Death from health reaching zero leads once to KillSuccess, which pays the reward and
 * schedules removal; running beyond maxDistance instead removes it through Escape.
 */
using System.Collections.Generic;
using UnityEngine;

public class FatherChristmasAIController : MonoBehaviour
{
    AIController aiController;
    AIController_NavMesh aIController_NavMesh;
    HealthController healthController;
    PickLabelController pickLableController;
    FatherChristmasRagdoll fatherChristmasRagdoll;
    Rigidbody fatherChristmasRigidbody;
    CapsuleCollider capsuleCollider;
    Rigidbody bodyRigidbody;

    [HideInInspector]
    public SkinnedMeshRenderer fatherChristmasSkinnedMeshRender;
    SkinnedMeshRenderer giftBagSkinnedMeshRenderer;
    /// <summary>
    /// Cleared for five seconds after each car hit in HitByCar, so repeated contacts during one
    /// tumble start only one ragdoll.
    /// </summary>
    bool canBeHit = true;
    public Transform body;
    public Transform spine;
    public Animator fatherChristmasAnimator;
    /// <summary>
    /// Compared with the straight-line distance to the player in Update; once it is exceeded during
    /// a chase, Escape runs.
    /// </summary>
    public float maxDistance = 20f;
    Vector3 orignPosition;
    Quaternion orignRotation;
    Transform bodyParent;
    ShowIconAndDistance fatherChristmasShowIconAndDistance;

    bool isAim;
    bool isHit;
    /// <summary>
    /// Set by SynchronousPosition once a ragdoll settles; while either flag is true, LateUpdate
    /// calls the matching ragdoll-to-animation step every frame, until SetGetUpAnimation clears
    /// both.
    /// </summary>
    bool isFaceRagdollToAnimation;
    bool isBackRagdollToAnimation;
    bool isDead;
    /// <summary>
    /// Latches after KillSuccess so the payout and removal happen once, even though isDead stays
    /// true.
    /// </summary>
    bool dieFlag;
    float dieTimer;
    /// <summary>
    /// While true, LateUpdate blinks both renderers for 3 seconds and then clears the flag.
    /// </summary>
    public bool isflicker;
    float flickerTimer;
    float flickerCycleTimer;
    Transform star;

    public int money;
    public float hitDamage;
    /// <summary>
    /// restCD is the seconds of running before a rest and restTime the seconds of rest before
    /// running resumes; both are counted on restTimer.
    /// </summary>
    public float restCD;
    public float restTime;
    //玩家开枪的时候增加移动速度，在这个范围内
    public float PlayerFiredDistanceSQR;
    /// <summary>
    /// Used by both ground raycasts: RayToGround and the spine ray that tells face-down from
    /// face-up.
    /// </summary>
    public LayerMask layer;
    float hitTimer;
    //父亲圣诞老人是否需要休息了
    bool isRest;
    float restTimer;
    //父亲圣诞老人是否逃跑了
    bool isEscape;
    //是否被玩家击杀成功
    bool isKillSuccess;

    private void Awake()
    {
    }

    private void Start()
    {
        aiController = GetComponent<AIController>();
        aIController_NavMesh = GetComponent<AIController_NavMesh>();
        healthController = GetComponent<HealthController>();
        // KillSuccess uses this pickup label to show the money gained at the body's position.
        pickLableController = GameUIController.instance.transform.parent.Find("GameUI/PickUP_tips").GetComponent<PickLabelController>();
        // Registers with the pool's enabled list; Escape and KillSuccess remove it again.
        NPCPoolController.instance.enableAIList.Add(aiController);
        fatherChristmasRagdoll = GetComponent<FatherChristmasRagdoll>();
        fatherChristmasRigidbody = GetComponent<Rigidbody>();
        capsuleCollider = GetComponent<CapsuleCollider>();
        bodyRigidbody = body.GetComponent<Rigidbody>();
        fatherChristmasShowIconAndDistance = GetComponent<ShowIconAndDistance>();
        star = transform.Find("xingxing");
        fatherChristmasSkinnedMeshRender = transform.Find("GTA_santa claus").Find("GTA_santa claus").GetComponent<SkinnedMeshRenderer>();
        giftBagSkinnedMeshRenderer = transform.Find("GTA_santa claus").Find("liwudai").GetComponent<SkinnedMeshRenderer>();
        isEscape = false;
        isKillSuccess = false;
        restTimer = 0;
        isRest = false;
        orignPosition = body.localPosition;
    }

    private void Update()
    {
        // Clears the root rigidbody's velocity each frame, so any impulse on the root is discarded
        // before it can carry it along.
        fatherChristmasRigidbody.velocity = Vector3.zero;

        if (isAim && !isHit)                //如果正在追玩家
        {
            //不能已经逃跑，不能已经被玩家击杀，距离玩家的距离超过最大距离就开始逃跑
            if (!isEscape && !isKillSuccess && Vector3.Magnitude(PlayerController.instance.transform.position - transform.position) > maxDistance)
            {
                Escape();
            }

            //如果需要休息是动画效果变化
            if (isRest)
            {
                // One timer serves both phases: SetRunAnimation and SetRestAnimation flip isRest,
                // and resetting to zero starts the other phase. With restCD 5 and restTime 2 it
                // runs 5 s, rests 2 s, and repeats.
                restTimer += Time.deltaTime;
                if (restTimer >= restTime)
                {
                    SetRunAnimation();              //这个时候我们开始设置跑动画，休息结束
                    restTimer = 0f;                 //然后计时器归零
                }
            }
            else
            {
                restTimer += Time.deltaTime;
                if (restTimer >= restCD)
                {
                    SetRestAnimation();
                    restTimer = 0f;
                }
            }
        }

        if (!isAim)//如果还没有被玩家发现
        {
            SetDirection();//那么看向玩家
            //如果玩家已经开枪，而且方向瞄向了父亲圣诞老人
            if (PlayerController.instance.fireTarget != null && PlayerController.instance.fireTarget.transform == transform)
            {
                Move();                 //开始移动
                SetRunAnimation();      //设置跑动画
            }
        }

        //如果不是击杀成功状态的崩溃，真正死亡
        if (!isKillSuccess && healthController.isDead)
        {
            // isDead is only ever set to true, so the death branches in LateUpdate keep running
            // until dieFlag latches.
            isDead = true;
        }
    }

    bool RayToGround()
    {
        // Subtracting Vector3.down lifts the origin 0.2 above the pivot, so the 0.5-long ray finds
        // ground up to 0.3 below the pivot.
        Ray ray = new Ray(transform.position - Vector3.down * 0.2f, Vector3.down);
        if (Physics.Raycast(ray, 0.5f, layer))
        {
            return true;
        }
        return false;
    }



    private void LateUpdate()
    {
        if (isflicker)//闪烁
        {
            // Within the 3-second window each cycle is visible below 0.3 s and hidden from 0.3 to
            // 0.6 s, then restarts, giving about five blinks.
            if (flickerTimer < 3f)
            {
                flickerTimer += Time.deltaTime;
                flickerCycleTimer += Time.deltaTime;

                if(flickerCycleTimer < 0.3f)
                {
                    fatherChristmasSkinnedMeshRender.enabled = true;
                    giftBagSkinnedMeshRenderer.enabled = true;
                }
                else if( 0.3f<flickerCycleTimer && flickerCycleTimer< 0.6f)
                {
                    fatherChristmasSkinnedMeshRender.enabled = false;
                    giftBagSkinnedMeshRenderer.enabled = false;
                }
                else if (flickerCycleTimer > 0.6f)
                {
                    flickerCycleTimer = 0;
                }
            }
            else
            {
                // Once the window ends, both renderers are forced back on, so the flicker ends
                // with the character visible.
                fatherChristmasSkinnedMeshRender.enabled = true;
                giftBagSkinnedMeshRenderer.enabled = true;
                flickerTimer = 0;
                isflicker = false;
            }
        }
        //跑出了agent.navmesh区域,掉到不能再掉的地方，传送
        if (transform.position.y > 10 || transform.position.y < -10)
        {
            flickerTimer = 0;
            isflicker = true;
            ResetFatherChristmasPosition();
        }

        if (isHit && !isDead)//如果被击中了
        {
            hitTimer += Time.deltaTime;
            // A squared speed of at most 0.01 means the body moves slower than 0.1 units per
            // second.
            if (bodyRigidbody.velocity.sqrMagnitude <= 0.01f )//速度低于某个值的时候
            {
                if (hitTimer > 2 )//等待一会，如果是penCliff掉到水里的情况就等3秒
                {
                    // After 2 s, ground below lets it proceed; past 3 s it proceeds without
                    // ground, which covers a body that settled off the ground layer.
                    if (RayToGround() || hitTimer > 3)//下面有地面或者计时器大于3秒
                    {
                        if (!isDead)
                        {
                            isHit = false;
                            hitTimer = 0f;
                            //关闭布娃娃系统
                            CloseRagdoll();
                            //同步人物位置和身体位置
                            SynchronousPosition();
                            // Damage is applied only after the ragdoll has settled, so a car hit
                            // costs health once per tumble; at zero health the get-up is skipped,
                            // the animator comes back on and the death branch below takes over.
                            healthController.Damaged(hitDamage);
                            if (healthController.healthVal <= 0)
                            {
                                isFaceRagdollToAnimation = false;
                                isBackRagdollToAnimation = false;
                                // The animator is switched back on so the bools set by
                                // SetDieAnimation take effect when KillSuccess runs.
                                fatherChristmasAnimator.enabled = true;
                                return;
                            }
                            else
                            {
                                //启动动画系统
                                Invoke("SetGetUpAnimation", 2f);
                                //3.2秒之后正常移动
                                Invoke("ResumeFromHitting", 3.2f);
                                // For the next 2 s the face or back flag set by
                                // SynchronousPosition drives the per-frame get-up call;
                                // ResumeFromHitting then follows 1.2 s after the get-up clip
                                // starts.
                                fatherChristmasShowIconAndDistance.ShowIcon();
                            }
                        }
                    }
                }
            }
        }

        if (isDead && !dieFlag)//如果真正死了
        {
            dieTimer += Time.deltaTime;
            // dieTimer keeps counting while the body still moves; death completes at the first
            // frame with squared speed under 1 once 1.5 s have passed.
            if (bodyRigidbody.velocity.sqrMagnitude < 1)
            {
                if (dieTimer > 1.5f)
                {
                    KillSuccess();
                    dieFlag = true;
                    dieTimer = 0;
                }
            }
        }

        //如果死亡调到水里，强行击杀成功
        if (isDead && !dieFlag && PlayerController.instance.curState != PLAYERSTATE.CAR)
        {
            // When the player is not in a car, a nearly still body (speed under about 0.32) ends
            // the death at once, without the 1.5 s wait.
            if (bodyRigidbody.velocity.sqrMagnitude < 0.1f )
            {
                KillSuccess();
                dieFlag = true;
            }
        }

        if (isFaceRagdollToAnimation)//如果需要起身，倒在地上是脸朝下
        {
            fatherChristmasRagdoll.GetUpFromFace_RagdollToAnimation();//起身
            Debug.Log("face");
        }
        else if(isBackRagdollToAnimation)
        {
            fatherChristmasRagdoll.GetUpFromBack_RagdollToAnimation();    
            Debug.Log("back");
        }
    }

    public void ResetFatherChristmasPosition()
    {
        // Places it 10 units behind the player along the player's forward axis, at the player's
        // height.
        transform.position = PlayerController.instance.transform.position - PlayerController.instance.transform.forward * 10;
        Debug.Log("reset");
    }

    //如果被玩家发现的话
    void Move()
    {
        //设置星星特效开启
        if (star != null && !star.gameObject.activeSelf)
        {
            star.gameObject.SetActive(true);
        }
        //启动AI追踪模式
        aIController_NavMesh.SetMove();
        // Setting isAim ends the face-the-player branch in Update and starts the escape and rest
        // checks.
        isAim = true;
    }

    void SynchronousPosition()
    {
        //保存父物体
        bodyParent = body.parent;
        //与自身结合，同步位置
        body.SetParent(transform.parent);
        // With body detached, moving the root does not drag the ragdoll; the root snaps to where
        // the body landed, and body is reattached to its saved parent afterwards.
        transform.position = body.position;
        transform.rotation = Quaternion.identity;
        //设置射线区分面前还是后面
        Ray ray = new Ray(spine.position, spine.up);
        // A hit within 2 units along spine.up means the chest faces the ground. Both branches turn
        // the root to body's yaw plus 90 degrees.
        if (Physics.Raycast(ray, 2f, layer))
        {
            isFaceRagdollToAnimation = true;
            transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, body.localEulerAngles.y + 90, transform.localEulerAngles.z);
        }
        else
        {
            isBackRagdollToAnimation = true;
            transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, body.localEulerAngles.y + 90, transform.localEulerAngles.z);
        }
        //复原父亲圣诞老人的父物体
        body.SetParent(bodyParent);
    }

    //逃跑动作
    void Escape()
    {
        // Setting isEscape first keeps Update from calling Escape again on later frames.
        isEscape = true;
        //从追踪中移除
        NPCPoolController.instance.enableAIList.Remove(aiController);
        //玩家不再先随意瞄准这个东西
        PlayerController.instance.fireTarget = null;
        //摧毁对象
        FatherChristmasController.instance.DestroyFatherChristmas(gameObject);
        //关闭瞄准
        PlayerController.instance.animaCtl.OnChangeAimState(false);
    }

    //击杀成功
    void KillSuccess()
    {
        // The collider is turned off so the dead body no longer blocks or takes hits while the die
        // animation and flicker play.
        isflicker = true;
        Invoke("On_sa_qianParticleSystemPlay", 0.2f);
        capsuleCollider.enabled = false;
        //播放死亡动画
        SetDieAnimation();
        //将金钱添加到总金钱中
        GlobalInf.cash += money;
        //加到赚钱总数中
        GlobalInf.totalCashEarned += money;
        //存储累计赚的钱
        StoreDateController.SetTotalCashEarned(GlobalInf.totalCashEarned);
        //在玩家文档里储存总金额
        StoreDateController.SetCash();
        //播放对应的音效
        AudioController.instance.play(AudioType.PICK_CASH);
        //捡取时的UI显示
        pickLableController.Reset(ITEMTYPE.MONEY, money, transform.position);
        // From here on, Update no longer checks the escape distance or health-based death.
        isKillSuccess = true;
        //隐藏头上的标识
        fatherChristmasShowIconAndDistance.HideIcon();
        NPCPoolController.instance.enableAIList.Remove(aiController);
        PlayerController.instance.fireTarget = null;

        //停止移动
        aIController_NavMesh.StopMove();

        fatherChristmasRigidbody.velocity = Vector3.zero;
        bodyRigidbody.velocity = Vector3.zero;

        // 3.8 s leaves time for the 3 s flicker and for the money particles started 0.2 s in.
        Invoke("DestroyThis", 3.8f);

        //关闭瞄准
        PlayerController.instance.animaCtl.OnChangeAimState(false);
    }

    //播放金钱粒子特效
    void On_sa_qianParticleSystemPlay()
    {
        GameObject go = Instantiate(AllPool_person_car.Instance.moneyParticleSystem);
        // Placed under the body rather than the root, at a fixed height of 0.3; the copy is
        // destroyed after 3 s.
        go.transform.position = new Vector3(body.position.x, 0.3f, body.position.z);
        go.SetActive(true);
        go.GetComponent<ParticleSystem>().Play();
        Destroy(go, 3f);
    }

    void DestroyThis()
    {
        FatherChristmasController.instance.DestroyFatherChristmas(gameObject);
    }

    //只是别汽车撞到的
    public void HitByCar()
    {
        // A car hit also counts as discovery, so it starts fleeing even if it was never aimed at.
        if (!isAim)
        {
            Move();
            SetRunAnimation();
            isAim = true;
        }
        // While canBeHit is false, later car contacts only do the discovery part.
        if (canBeHit)
        {
            Hit();
            canBeHit = false;
            Invoke("SetCanBeHit", 5f);
        }
    }

    void Hit()
    {
        isHit = true;
        // Turns off IK, the agent, the animator and the root collider, and makes the root
        // kinematic, so only the ragdoll bones react to AddForce. ResumeFromHitting restores IK,
        // the kinematic state, the agent and the collider; SetGetUpAnimation re-enables the
        // animator.
        GetComponent<RootMotion.FinalIK.FullBodyBipedIK>().enabled = false;
        fatherChristmasShowIconAndDistance.HideIcon();
        aIController_NavMesh.DisableAgent();
        fatherChristmasAnimator.enabled = false;
        fatherChristmasRigidbody.isKinematic = true;
        fatherChristmasRigidbody.useGravity = false;
        capsuleCollider.enabled = false;
        fatherChristmasRagdoll.SetKinematic(false);
        fatherChristmasRagdoll.AddForce();
    }

    void CloseRagdoll()
    {
        // Freezes the ragdoll bones in their settled pose before SynchronousPosition moves the
        // root to them.
        fatherChristmasRagdoll.SetKinematic(true);
    }

    void ResumeFromHitting()
    {
        GetComponent<RootMotion.FinalIK.FullBodyBipedIK>().enabled = true;
        fatherChristmasRigidbody.isKinematic = false;
        SetRunAnimation();
        aIController_NavMesh.EnableAgent();
        // Restarting restTimer gives a full restCD of running after the get-up.
        restTimer = 0f;
        fatherChristmasShowIconAndDistance.ShowIcon();
        capsuleCollider.enabled = true;
    }

    public void PlayerFired()
    {
        // Only shots within the squared radius wake it; farther shots are ignored.
        if ((PlayerController.instance.transform.position - transform.position).sqrMagnitude < PlayerFiredDistanceSQR)
        {
            Move();
            SetRunAnimation();
        }
    }

    void SetCanBeHit()
    {
        canBeHit = true;
    }

    private void OnDisable()
    {
        // Unity also calls OnDisable when the object is destroyed, so the controller is notified
        // on every removal path.
        FatherChristmasController.instance.DisableFatherChristmas();
    }

    void SetDirection()
    {
        // Runs every frame before discovery, so it keeps turning toward the player.
        transform.LookAt(PlayerController.instance.transform);
    }

    void SetIdleAnimation()
    {
        fatherChristmasAnimator.SetBool("dead", false);
        fatherChristmasAnimator.SetBool("run", false);
        fatherChristmasAnimator.SetBool("runstop", false);
    }

    void SetRunAnimation()
    {
        fatherChristmasAnimator.SetBool("dead", false);
        fatherChristmasAnimator.SetBool("run", true);
        restTimer = 0;
        fatherChristmasAnimator.SetBool("runstop", false);
        // Clearing isRest and resuming the agent lets this method also end a rest phase.
        isRest = false;
        aIController_NavMesh.ResumeMove();
    }

    void SetRestAnimation()
    {
        fatherChristmasAnimator.SetBool("dead", false);
        fatherChristmasAnimator.SetBool("run", false);
        fatherChristmasAnimator.SetBool("runstop", true);
        isRest = true;
        // Stops the agent for the rest phase; SetRunAnimation resumes it.
        aIController_NavMesh.StopMove();
    }

    void SetDieAnimation()
    {
        // Root motion is enabled so the die clip can move the character itself.
        fatherChristmasAnimator.applyRootMotion = true;
        fatherChristmasAnimator.SetBool("dead", true);
        fatherChristmasAnimator.SetBool("run", false);
        fatherChristmasAnimator.SetBool("runstop", false);
    }

    void SetGetUpAnimation()
    {
        // Clearing both flags stops LateUpdate's per-frame ragdoll-to-animation calls before the
        // get-up clip plays.
        isFaceRagdollToAnimation = false;
        isBackRagdollToAnimation = false;
        fatherChristmasAnimator.enabled = true;
        //用射线区分当前是面朝上还是面朝下，播放不同起身动画
        Ray ray = new Ray(spine.position, spine.up);
        // The same 2-unit spine test as in SynchronousPosition, repeated at get-up time to pick
        // the clip.
        if (Physics.Raycast(ray, 2f, layer))
        {
            fatherChristmasAnimator.Play("GetUpFromFace");
            Debug.Log("GetUpFromFace");
        }
        else
        {
            fatherChristmasAnimator.Play("GetUpFromBack");
            Debug.Log("GetUpFromBack");
        }
    }
}
