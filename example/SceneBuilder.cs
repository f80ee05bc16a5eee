/*
 * Build first resets the engine loop. It then creates the singleton controllers, the ground, the
 * UI canvas, the player with camera and car, the daily quest system and Father Christmas, and
 * fills each script's fields by hand as an inspector would. Nothing runs while it builds, because
 * Reset leaves the loop not started, so every Awake and Start, and with them the static instance
 * fields, comes only on the first frame the host runs. Children created with active false stay
 * hidden until a script shows them. The quest item and the money effect are kept out of the scene
 * as prefabs.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds in code the objects the game's scene would hold, with their scripts and the values an
/// inspector would set. Art is blank placeholders. Unity is not here: the host runs the frames.
/// </summary>
public static class SceneBuilder
{
    /// <summary>
    /// Layer of the ground collider; Father Christmas's layer mask is built from it as 1 &lt;&lt; 8
    /// = 256, so the two stay in step.
    /// </summary>
    public const int GroundLayer = 8;

    /// <summary>
    /// Indexed by each daily quest's QUESTSTYPE value, 0 to 8; the ninth entry belongs to the extra
    /// quest that has a single reward tier.
    /// </summary>
    static readonly string[] questDescriptions =
    {
        "Steal cars", "Defeat gangsters", "Get away from the police", "Deliver cars",
        "Win street races", "Go on a rampage", "Drive taxi fares", "Finish assassinations", "Complete all daily quests"
    };

    public static void Build()
    {
        // Clears any earlier scene and sets the loop back to not started, so nothing built below
        // is awakened until the first frame runs.
        EngineLoop.Reset();

        new GameObject("GameController").AddComponent<GameController>();
        new GameObject("BossController").AddComponent<BossController>();
        var playerExp = new GameObject("PlayerEXP").AddComponent<PlayerEXP>();
        // Eight hidden templates, one per QUESTSTYPE 0 to 7, so a template's index in TaskTempList
        // equals its quest type.
        for (int i = 0; i < 8; i++)
        {
            var template = Child(playerExp.gameObject, "Task" + i, false);
            template.AddComponent<QuestsType>().type = (QUESTSTYPE)i;
            playerExp.TaskTempList.Add(template);
        }
        new GameObject("NPCPoolController").AddComponent<NPCPoolController>();
        var fatherChristmasController = new GameObject("FatherChristmasController").AddComponent<FatherChristmasController>();
        var audio = new GameObject("AudioController").AddComponent<AudioController>();
        // AudioController.play indexes clips by AudioType, so the clip order must follow the enum:
        // PICK_CASH is 0 and gets this only clip.
        audio.audioSource = audio.gameObject.AddComponent<AudioSource>();
        audio.clips.Add(new AudioClip { name = "pick_cash" });
        new GameObject("CitySenceController").AddComponent<CitySenceController>();
        var pool = new GameObject("AllPool_person_car").AddComponent<AllPool_person_car>();
        // Six shop tabs of five sprites each, with the tab as the TexPool index; the sprite for
        // tab 2, item 3 is named shop_2_3.
        for (int tab = 0; tab < 6; tab++)
        {
            var sprites = new SpritePool();
            for (int item = 0; item < 5; item++) sprites.Pool.Add(new Sprite { name = "shop_" + tab + "_" + item });
            pool.TexPool.Add(sprites);
        }
        pool.moneyParticleSystem = new GameObject("MoneyEffect");
        pool.moneyParticleSystem.AddComponent<ParticleSystem>();
        // Hidden and then made a prefab, so it is out of the scene and its scripts do not run.
        pool.moneyParticleSystem.SetActive(false);
        EngineLoop.MakePrefab(pool.moneyParticleSystem);

        var ground = new GameObject("Ground") { layer = GroundLayer };
        // Centred half a unit down with a height of 1, so the top face of the 2000 by 2000 box
        // lies at y = 0.
        ground.transform.position = new Vector3(0, -0.5f, 0);
        ground.AddComponent<BoxCollider>().size = new Vector3(2000, 1, 2000);

        // The UI.
        var canvas = new GameObject("Canvas");
        var gameUI = Child(canvas, "GameUI").AddComponent<GameUIController>();
        gameUI.healthKitNumText = Child(gameUI.gameObject, "HealthKitNum").AddComponent<Text>();
        gameUI.toolKitNumText = Child(gameUI.gameObject, "ToolKitNum").AddComponent<Text>();
        // The shop panel starts hidden; GameUIController.InShopQuick shows it.
        gameUI.shopPanel = Child(gameUI.gameObject, "ShopPanel", false);
        var pickLabel = Child(gameUI.gameObject, "PickUP_tips").AddComponent<PickLabelController>();
        pickLabel.label = Child(pickLabel.gameObject, "Label", false).AddComponent<Text>();

        var questButton = Child(canvas, "QuestButton").AddComponent<Button>();
        // These panels and tips start hidden and their owners show them; once frames run, showing
        // one prints it with its texts and images.
        var panel = Child(canvas, "DailyQuestsPanel", false);
        var closeButton = Child(panel, "CloseButton").AddComponent<Button>();
        var guideTips = Child(canvas, "guideTips", false);
        var guidingTips = Child(canvas, "guidingTips", false);
        var itemShopTip = Child(canvas, "ItemShopTip", false);
        itemShopTip.AddComponent<Button>();
        var shopImages = Child(itemShopTip, "ImageBG");
        for (int i = 0; i < 4; i++) Child(shopImages, "Image" + i, false).AddComponent<Image>();
        var videoTip = Child(canvas, "VideoTip", false);
        videoTip.AddComponent<Button>();
        var videoImages = Child(videoTip, "ImageBG");
        Child(videoImages, "CashImage", false);
        Child(videoImages, "GoldImage", false);

        // The player, the camera and a car.
        var player = new GameObject("Player");
        var playerCtl = player.AddComponent<PlayerController>();
        player.AddComponent<Rigidbody>();
        player.AddComponent<CapsuleCollider>();
        player.AddComponent<BehaviorDesigner.Runtime.Behavior>();
        var model = Child(player, "Model");
        playerCtl.animaCtl = model.AddComponent<PlayerAnimationCtl>();
        model.AddComponent<Animator>();
        // The model's own rigidbody is kinematic, so physics does not move it.
        model.AddComponent<Rigidbody>().isKinematic = true;
        var gunPos = Child(model, "GunPos");
        Child(model, "GunAimPos");
        // Both gun mounts sit under GunPos, the hand gun and the machine gun side by side at its
        // origin.
        playerCtl.handGunPos = Child(gunPos, "HandGun").transform;
        playerCtl.machineGunPos = Child(gunPos, "MachineGun").transform;
        var camera = new GameObject("Main Camera");
        playerCtl.cam = camera.AddComponent<CamRotate>();
        // The camera target is a separate root object, not a child of the player or of the camera.
        playerCtl.cam.target = new GameObject("CamTarget");
        var car = new GameObject("Car");
        // The car starts four units along x from the player, who is left at the origin; its seat
        // is half a unit above the car's origin.
        car.transform.position = new Vector3(4, 0, 0);
        playerCtl.car = car.AddComponent<CarController>();
        Child(car, "Seat").transform.localPosition = new Vector3(0, 0.5f, 0);
        // Movement is added after the controller and is given the same animation script and camera
        // target, so both scripts act on the same objects.
        var movement = player.AddComponent<PlayerMovementCtl>();
        movement.animaCtl = playerCtl.animaCtl;
        movement.playerCtl = playerCtl;
        movement.camTarget = playerCtl.cam.target;
        movement.cam = camera;
        movement.speedDirection = new GameObject("SpeedDirection").transform;

        // The daily quests.
        var quests = new GameObject("DailyQuests").AddComponent<DailyQuestsController>();
        for (int i = 0; i < 9; i++)
        {
            var info = new DailyQuestsInFo
            {
                type = (QUESTSTYPE)i,
                questDescription = questDescriptions[i],
                questSprite = new Sprite { name = "quest_icon_" + i }
            };
            // Quests 0 to 7 get three tiers, and tier t pays 1000(t+1) cash, 5(t+1) gold, t health
            // kits, t/2 tool kits by integer division and 50(t+1) experience, so tier 2 pays 3000,
            // 15, 2, 1 and 150. Quest 8 has one fixed tier, and since DailyQuest reads
            // RewardList[rewardID], its rewardID can only be 0.
            int tiers = i < 8 ? 3 : 1;
            for (int t = 0; t < tiers; t++)
                info.RewardList.Add(i < 8
                    ? new DailyQuestsReward { reward_Coin = 1000 * (t + 1), reward_Gold = 5 * (t + 1), reward_healthkit = t, reward_toolkit = t / 2, reward_Exp = 50 * (t + 1) }
                    : new DailyQuestsReward { reward_Coin = 5000, reward_Gold = 50, reward_healthkit = 2, reward_toolkit = 2, reward_Exp = 500 });
            quests.DailyQuestInFoList.Add(info);
        }
        var taskPoints = Child(quests.gameObject, "AllTASK_Point");
        // Each task gets a near and a far point, both tagged with the task index; task 2's are at
        // (16, 0, 15) and (320, 0, 300).
        for (int i = 0; i < 8; i++)
        {
            var group = Child(taskPoints, "Task" + i);
            var near = Child(group, "Near" + i);
            near.transform.position = new Vector3(10 + 3 * i, 0, 15);
            near.AddComponent<OnActiveActionCtl>().taskIndex = i;
            var far = Child(group, "Far" + i);
            far.transform.position = new Vector3(300 + 10 * i, 0, 300);
            far.AddComponent<OnActiveActionCtl>().taskIndex = i;
        }
        // A squared distance: 2500 is 50 units. From the origin, task 0's near point is about 18
        // units away and its far point about 424.
        quests.dailyQuestWarningDistanceSQR = 2500;
        quests.guideTips = guideTips;
        quests.guidingTips = guidingTips;
        quests.ItemShopTip = itemShopTip;
        quests.VideoTip = videoTip;
        quests.guideConfirmButton = Child(guideTips, "GuideConfirmButton").AddComponent<Button>();
        quests.guideCancleButton = Child(guideTips, "GuideCancelButton").AddComponent<Button>();
        quests.guideCloseButton = Child(guidingTips, "GuideCloseButton").AddComponent<Button>();
        quests.dailyGuidePlayerArrow = Child(player, "GuideArrow", false);
        quests.dailyGuideCarArrow = Child(car, "CarGuideArrow", false);
        quests.dailyQuestsPanel = panel;
        quests.dailyQuestGrid = Child(panel, "Grid").transform;
        // This item is parented with its world position kept, unlike Child, and stays in the
        // scene, so its script runs. The dailyQuestItem below is made a prefab instead.
        quests.allDailyCompleteQuestItem = QuestItem("AllCompleteItem");
        quests.allDailyCompleteQuestItem.transform.SetParent(panel.transform);
        quests.dailyQuestItem = QuestItem("DailyQuestItem");
        EngineLoop.MakePrefab(quests.dailyQuestItem);
        quests.dailyCompleteRedPoint = Child(questButton.gameObject, "RedPoint", false);
        questButton.onClick.AddListener(quests.OnQuestButtonDown);
        closeButton.onClick.AddListener(quests.OnCloseButtonDown);

        // Father Christmas, some metres from the player.
        var santa = new GameObject("FatherChristmas");
        // Eight units along z from the player at the origin.
        santa.transform.position = new Vector3(0, 0, 8);
        fatherChristmasController.curFatherChristmas = santa;
        var ai = santa.AddComponent<AIController>();
        santa.AddComponent<AIController_NavMesh>();
        santa.AddComponent<HealthController>();
        var ragdoll = santa.AddComponent<FatherChristmasRagdoll>();
        santa.AddComponent<Rigidbody>();
        santa.AddComponent<CapsuleCollider>();
        santa.AddComponent<ShowIconAndDistance>().icon = Child(santa, "Icon");
        santa.AddComponent<RootMotion.FinalIK.FullBodyBipedIK>();
        Child(santa, "xingxing", false);
        var santaModel = Child(santa, "GTA_santa claus");
        Child(santaModel, "GTA_santa claus").AddComponent<SkinnedMeshRenderer>();
        Child(santaModel, "liwudai").AddComponent<SkinnedMeshRenderer>();
        var body = Child(santaModel, "Hips");
        var spine = Child(body, "Spine");
        spine.transform.localPosition = new Vector3(0, 0.5f, 0);
        ai.fireTarget = spine.transform;
        // Only Hips and Spine become ragdoll bones, and both start kinematic. Spine, half a unit
        // above Hips, is also the point shots aim at.
        foreach (var bone in new[] { body, spine })
        {
            var rigidbody = bone.AddComponent<Rigidbody>();
            rigidbody.isKinematic = true;
            ragdoll.bones.Add(rigidbody);
        }
        var santaAI = santa.AddComponent<FatherChristmasAIController>();
        santaAI.fatherChristmasAnimator = santaModel.AddComponent<Animator>();
        santaAI.body = body.transform;
        santaAI.spine = spine.transform;
        santaAI.money = 1000;
        santaAI.hitDamage = 60;
        santaAI.restCD = 5;
        santaAI.restTime = 2;
        // Also squared: 225 is 15 units. The layer mask keeps only the ground layer.
        santaAI.PlayerFiredDistanceSQR = 225;
        santaAI.layer = 1 << GroundLayer;
    }

    /// <summary>The view of one quest, as the quest item prefab holds it.</summary>
    static GameObject QuestItem(string name)
    {
        // The child names match the ones DailyQuest looks up by name; ClaimButton and Claimed
        // start hidden until ReLoadQuestInfo sets them.
        var item = new GameObject(name);
        item.AddComponent<DailyQuest>();
        Child(item, "Icon").AddComponent<Image>();
        Child(item, "Description").AddComponent<Text>();
        Child(item, "Progress").AddComponent<Text>();
        Child(item, "Reward").AddComponent<Text>();
        Child(item, "ClaimButton", false).AddComponent<Button>();
        Child(item, "Claimed", false);
        return item;
    }

    /// <summary>
    /// Parenting with worldPositionStays false keeps the new object's zero local position, so it
    /// sits exactly at its parent; it is active unless told otherwise.
    /// </summary>
    static GameObject Child(GameObject parent, string name, bool active = true)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent.transform, false);
        child.SetActive(active);
        return child;
    }
}
