/*
 * Runs the daily quest system. On a new calendar day it rolls a set of distinct quests with random
 * targets and saves their state in PlayerPrefs; on the same day it reloads that state. It then
 * builds the quest panel and keeps the panel's order and claim badge up to date. Gameplay reports
 * progress through FinishQuests, and a claim press grants the selected reward tier. Each frame
 * ShowTips rotates timed pop-ups between a reward video offer, a shop item and a guide to the
 * nearest unfinished quest point. Once the guide is confirmed, Update points an arrow at that
 * point until the player gets too far away or close enough.
 */
using System.Collections.Generic;
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// Per-quest state. Entries in DailyQuestInFoList are looked up by (int)type throughout, so the
/// entry at position i must hold quest type i.
/// </summary>
[Serializable]
public class DailyQuestsInFo
{
    public QUESTSTYPE type;                                                      //任务类型
    public Sprite questSprite;                                                    //任务icon
    public string questDescription;                                               //任务描述
    public bool isEnable;                                                         //任务是否启用
    public bool isGetReward;                                                      //是否领取奖励
    /// <summary>
    /// Index into RewardList of the tier paid on claim, chosen by GetRewardIndex from the list size
    /// and MaxCompleteCount.
    /// </summary>
    public int rewardID;                                                          //当前可领取序列号
    public DailyQuest dailyQuest;                                                 //任务条目组件
    public bool isComplete;                                                       //任务是否完成
    public int completeCount;                                                     //任务当前完成数量
    /// <summary>
    /// Target count; the quest becomes complete when completeCount reaches it. A freshly rolled
    /// quest gets 1 to 3, and the all-complete entry gets dailyQuestsCount.
    /// </summary>
    public int MaxCompleteCount = 1;                                              //任务最大完成数量
    public List<DailyQuestsReward> RewardList = new List<DailyQuestsReward>();    //任务奖励列表
}

[Serializable]
public class DailyQuestsReward
{
    public int reward_Coin;                                                         //奖励金币
    public int reward_Gold;                                                         //奖励现金
    public int reward_healthkit;                                                    //奖励血包数量
    public int reward_toolkit;                                                      //奖励工具包数量
    public int reward_Exp;                                                          //奖励经验值
    public int InFluence;
}

public class DailyQuestsController : MonoBehaviour
{
    /// <summary>
    /// Set only by the first instance to run Awake; any later instance leaves it pointing at the
    /// first.
    /// </summary>
    public static DailyQuestsController instance;

    [HideInInspector]
    public List<Transform> taskPointsList = new List<Transform>();          //任务点列表
    [HideInInspector]
    public List<Transform> guidePointsList = new List<Transform>();
    [HideInInspector]
    public List<Transform> tempList = new List<Transform>();

    [SerializeField]
    public List<DailyQuestsInFo> DailyQuestInFoList = new List<DailyQuestsInFo>();    //任务列表
    /// <summary>
    /// Today's quests in panel order. The last entry is shown on the fixed all-complete item and is
    /// left out of sorting and the all-done check.
    /// </summary>
    private List<DailyQuestsInFo> DailyQuestList = new List<DailyQuestsInFo>();    //任务列表

    public GameObject guideTips;
    public GameObject ItemShopTip;
    public GameObject VideoTip;
    public GameObject dailyGuidePlayerArrow;                                  //玩家指引箭头
    public GameObject dailyGuideCarArrow;                                     //小车指引箭头

    /// <summary>
    /// Last shop category shown; ShowShopId advances it before each shop tip.
    /// </summary>
    public OutAdTips CurADtype = OutAdTips.AD_Character;//当前显示类型

    private bool isAllDailyQuestsComplete;                                    //所有任务是否完成

    private bool isShowGuide;                                                 //是否显示指引

    private bool isInCar;                                                     //是否处于车辆内
    private bool isInMoto;                                                    //是否处于摩托车内
    private bool isFirstShowGuide = true;                                     //是否第一次显示指引

    /// <summary>
    /// Seconds since the arrow was last updated or the vehicle state changed; after entering a car
    /// or leaving a vehicle, the arrow waits until this reaches 2.5.
    /// </summary>
    private float guideDelayTimer;                                            //指引延迟计时器
    private bool isDelayComplete;                                             //延迟是否完成

    public bool isGuding;                                                     //是否正在指引
    public bool isSearching = true;                                           //是否正在搜索
    public GameObject guidingTips;                                            //指引提示弹出框
    public Button guideConfirmButton;                                         //确认指引按钮
    public Button guideCloseButton;                                           //关闭指引按钮
    public Button guideCancleButton;                                          //取消指引按钮

    public Transform dailyQuestGrid;                                          //任务列表父物体
    public GameObject dailyQuestsPanel;                                       //任务面板
    public GameObject allDailyCompleteQuestItem;                              //所有任务完成领取条目
    public GameObject dailyQuestItem;                                         //任务条目
    public GameObject dailyCompleteRedPoint;                                  //可领取提示

    /// <summary>
    /// Number of ordinary quests rolled each day; it must not exceed the number of quest types
    /// before AllDailyComplete.
    /// </summary>
    public int dailyQuestsCount = 4;                                          //每日任务数量
    public float autoHideTipTime = 3f;                                        //自动提示时间
    private Transform guideTarget;                                            //指引目标位置

    public float dailyQuestWarningTimer = 0;                                  //每日任务提示计时器
    /// <summary>
    /// Squared distance, compared with sqrMagnitude: a value of 400 drops points, and cancels a
    /// shown guide, beyond 20 units from the player.
    /// </summary>
    public float dailyQuestWarningDistanceSQR;//每日任务警告离开最大距离
    public float dailyQuestWarningCD = 3;//每日任务警告间隔
    /// <summary>
    /// Also squared: 20 means the guide ends once the player is within about 4.47 units of the
    /// target.
    /// </summary>
    public float dailyQuestWarningMinDistanceSQR = 20;//每日任务警告离开最小距离

    /// <summary>
    /// Saved date of the last roll; a different calendar date today triggers a new roll in Awake.
    /// </summary>
    private DateTime lastTime;                                                //任务上次完成时间

    /// <summary>
    /// Rotating tip selector, taken modulo 3 in ShowTips and advanced by each Show method.
    /// </summary>
    private int curTipsID;
    private int itemID;
    private int ShopTapID;
    /// <summary>
    /// Flipped on every video tip, so the cash and gold offers alternate, starting with gold.
    /// </summary>
    private bool IsCash = true;
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }

        // The confirm, close and cancel buttons each cancel any pending auto-hide before they
        // change the guide state.
        guideConfirmButton.onClick.AddListener(OnDailyQuestGuideConfirmButtonDown);
        guideCloseButton.onClick.AddListener(OnDailyQuestGuideCloseButtonDown);
        guideCancleButton.onClick.AddListener(OnDailyQuestGuideCancleButtonDown);
        ItemShopTip.GetComponent<Button>().onClick.AddListener(ClickItemTips);
        VideoTip.GetComponent<Button>().onClick.AddListener(ClickADTips);

        taskPointsList = GetTaskPointsList();



        // The saved date defaults to yesterday, so a first run with nothing saved (or a date it
        // can't read) always counts as a new day and rolls fresh quests.
        DateTime timenow = DateTime.Now;
        int nowDay = timenow.Day;
        //上次游戏时间
        lastTime = DateTime.TryParse(PlayerPrefs.GetString("lastTime", ""), CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime saved) ? saved : DateTime.Now.AddDays(-1);
        int lastDay = lastTime.Day;
        // The second test alone catches any change of calendar date; the first catches a
        // day-of-month change.
        if (nowDay != lastDay || timenow.Date != lastTime.Date)
        {
            ResetCompleteTaskCount();
            isAllDailyQuestsComplete = false;
        }

        else
        {
            // Same day: restore the saved flags and counts instead of rolling new quests.
            InitQuests();
            isAllDailyQuestsComplete = false;
            if (isAllQuestsComplete())
            {
                isAllDailyQuestsComplete = true;
            }
        }
        // Runs before the panel is built, because the panel items read rewardID when they load.
        InitRewardIndex();
        dailyQuestWarningTimer = 0;
        UpdateGuidePointsList();
        // tempList is the working copy that GetClosestQuestPoint prunes; it is refilled here so
        // pruning never empties guidePointsList.
        DeepCopy();
        InitDailyQuestsPanel();
        CheckComplete();
    }

    private List<Transform> GetTaskPointsList()
    {
        List<Transform> list = new List<Transform>();

        Transform taskPoint = transform.Find("AllTASK_Point");

        for (int i = 0; i < taskPoint.childCount; i++)
        {
            for (int j = 0; j < taskPoint.GetChild(i).childCount; j++)
            {
                list.Add(taskPoint.GetChild(i).GetChild(j));
            }
        }

        return list;
    }


    private void InitQuests()
    {
        for (int index = 0; index < DailyQuestInFoList.Count; index++)
        {
            DailyQuestInFoList[index].isEnable = PlayerPrefs.GetInt("isEnable" + index, 0) == 1;
            DailyQuestInFoList[index].completeCount = PlayerPrefs.GetInt("completeCount" + index, 0);
            DailyQuestInFoList[index].MaxCompleteCount = PlayerPrefs.GetInt("MaxCompleteCount" + index, 0);
            DailyQuestInFoList[index].isGetReward = PlayerPrefs.GetInt("isGetReward" + index, 0) == 1;
            if (DailyQuestInFoList[index].isEnable)
            {
                DailyQuestList.Add(DailyQuestInFoList[index]);
            }
            if (DailyQuestInFoList[index].completeCount >= DailyQuestInFoList[index].MaxCompleteCount)
            {
                DailyQuestInFoList[index].isComplete = true;
            }
        }
    }

    public void OnQuestButtonDown()
    {
        dailyQuestsPanel.SetActive(true);
        if (!Platform.IsAdFreeAndroid)
        {
            if (dailyCompleteRedPoint.activeSelf)
            {
                RiseSdk.Instance.ShowAd("passlevel");
            }

        }
    }

    public void OnCloseButtonDown()
    {
        dailyQuestsPanel.SetActive(false);
    }

    /// <summary>
    /// Builds one spawned item per quest except the last, then binds the last quest to the fixed
    /// all-complete item. A saved target of 0 on the last configured entry, which is what a missing
    /// PlayerPrefs value reads as, forces a fresh roll first.
    /// </summary>
    private void InitDailyQuestsPanel()
    {
        if (DailyQuestInFoList[DailyQuestInFoList.Count - 1].MaxCompleteCount <= 0)
        {
            ResetCompleteTaskCount();
        }

        for (int i = 0; i < DailyQuestList.Count - 1; i++)
        {
            GameObject obj = Instantiate(dailyQuestItem, dailyQuestGrid);
            DailyQuestList[i].dailyQuest = obj.GetComponent<DailyQuest>();
            DailyQuestList[i].dailyQuest.dailyQuestsInFo = DailyQuestList[i];
            DailyQuestList[i].dailyQuest.InitQuestInfo();
        }

        DailyQuestList[DailyQuestList.Count - 1].dailyQuest = allDailyCompleteQuestItem.GetComponent<DailyQuest>();
        allDailyCompleteQuestItem.GetComponent<DailyQuest>().dailyQuestsInFo = DailyQuestList[DailyQuestList.Count - 1];
        DailyQuestList[DailyQuestList.Count - 1].dailyQuest.InitQuestInfo();
        // Forcing the type makes the all-complete item report as that type, whatever entry ended
        // up last.
        DailyQuestList[DailyQuestList.Count - 1].type = QUESTSTYPE.AllDailyComplete;
        UpdateItemView();
    }

    /// <summary>
    /// Pays the tier picked by rewardID and saves the claimed flag under the quest type's number,
    /// which InitQuests reads back by list position.
    /// </summary>
    public void OnClaimButtonDown(DailyQuestsInFo Info)
    {
        GetReward(Info);
        Info.isGetReward = true;
        PlayerPrefs.SetInt("isGetReward" + ((int)Info.type), 1);
        Info.dailyQuest.ReLoadQuestInfo();
        UpdateItemView();
        CheckComplete();

        Debug.Log((int)Info.type);
        Debug.LogError(Info.RewardList[Info.rewardID].reward_Coin + "---" + Info.RewardList[Info.rewardID].reward_Gold + "----" + Info.RewardList[Info.rewardID].reward_healthkit + "----" + Info.RewardList[Info.rewardID].reward_toolkit);
    }


    /// <summary>
    /// Moves completed but unclaimed items to the top of the grid and claimed ones to the bottom;
    /// other items keep their place.
    /// </summary>
    private void UpdateItemView()
    {
        for (int i = 0; i < DailyQuestList.Count - 1; i++)
        {
            if (DailyQuestList[i].isComplete && !DailyQuestList[i].isGetReward)
            {
                DailyQuestList[i].dailyQuest.transform.SetAsFirstSibling();
            }
            else if (DailyQuestList[i].isGetReward)
            {
                DailyQuestList[i].dailyQuest.transform.SetAsLastSibling();
            }
        }
    }

    /// <summary>
    /// The badge shows while any quest, the all-complete one included, is done but unclaimed. The
    /// loop stops at the first such quest.
    /// </summary>
    private void CheckComplete()
    {
        for (int i = 0; i < DailyQuestList.Count; i++)
        {
            if (DailyQuestList[i].isComplete && !DailyQuestList[i].isGetReward)
            {
                dailyCompleteRedPoint.SetActive(true);
                return;
            }
        }
        dailyCompleteRedPoint.SetActive(false);
    }

    private string DailyQuestsDescription(QUESTSTYPE type)
    {
        return "HAHAHAHAHAHAHHAHAHAHA";
    }

    /// <summary>
    /// Runs after each roll and each restore, since a new target can change the tier index.
    /// </summary>
    private void InitRewardIndex()
    {
        for (int i = 0; i < DailyQuestList.Count; i++)
        {
            // Picks which reward tier applies from the quest's target count. See GetRewardIndex.
            DailyQuestList[i].rewardID = GetRewardIndex(DailyQuestList[i].RewardList.Count, DailyQuestList[i].MaxCompleteCount);
        }
    }

    /// <summary>
    /// 更新导航点列表
    /// </summary>
	private void UpdateGuidePointsList()
    {
        // Each task point's taskIndex selects a GameObject in PlayerEXP's task list. That object's
        // QuestsType gives the quest type, and the type indexes DailyQuestInFoList. A point is
        // kept only while its quest is enabled and incomplete.
        if (guidePointsList.Count > 0)
        {
            guidePointsList.Clear();
        }

        for (int i = 0; i < taskPointsList.Count; i++)
        {
            if (DailyQuestInFoList[(int)PlayerEXP.Instance.TaskTempList[taskPointsList[i].GetComponent<OnActiveActionCtl>().taskIndex].GetComponent<QuestsType>().type].isEnable &&
                !DailyQuestInFoList[(int)PlayerEXP.Instance.TaskTempList[taskPointsList[i].GetComponent<OnActiveActionCtl>().taskIndex].GetComponent<QuestsType>().type].isComplete)
            {
                guidePointsList.Add(taskPointsList[i]);
            }
        }
    }

    /// <summary>
    /// 及时处理玩家操纵状态
    /// </summary>
    public void ChangePlayerStateTimely(PLAYERSTATE state)
    {
    }

    /// <summary>
    /// 任务导航“确认”按钮按下
    /// </summary>
    public void OnDailyQuestGuideConfirmButtonDown()
    {
        // Cancelling the pending auto-hide keeps HideDailyTaskTipsAuto from clearing the guide the
        // player just accepted. isFirstShowGuide makes Update read the vehicle state again on the
        // next frame.
        CancelInvoke("HideDailyTaskTipsAuto");
        guideTips.SetActive(false);
        guidingTips.SetActive(true);
        isGuding = true;
        isShowGuide = true;
        isFirstShowGuide = true;
    }

    /// <summary>
    /// 任务导航“关闭”按钮按下
    /// </summary>
    public void OnDailyQuestGuideCloseButtonDown()
    {
        CancelInvoke("HideDailyTaskTipsAuto");
        isGuding = false;
        isShowGuide = false;
        isSearching = true;

        guidingTips.SetActive(false);
        guideTips.SetActive(false);
        dailyGuidePlayerArrow.SetActive(false);
        dailyGuideCarArrow.SetActive(false);

        dailyQuestWarningTimer = 0;
    }

    /// <summary>
    /// 任务导航“取消”按钮按下
    /// </summary>
    public void OnDailyQuestGuideCancleButtonDown()
    {
        CancelInvoke("HideDailyTaskTipsAuto");
        isGuding = false;
        isShowGuide = false;
        isSearching = true;

        guidingTips.SetActive(false);
        guideTips.SetActive(false);
        dailyGuidePlayerArrow.SetActive(false);
        dailyGuideCarArrow.SetActive(false);

        dailyQuestWarningTimer = 0;
    }

    /// <summary>
    /// 重置日常任务指引
    /// </summary>
    public void ResetDailyGuide()
    {
        isShowGuide = false;
        isSearching = true;
        guidingTips.SetActive(false);
        dailyGuidePlayerArrow.SetActive(false);
        dailyGuideCarArrow.SetActive(false);
        guideTips.SetActive(false);
        isGuding = false;
        dailyQuestWarningTimer = 0;
    }

    /// <summary>
    /// Returns the guide to searching, so a later tip cycle can offer the nearest point again.
    /// </summary>
    public void EnableGuide()
    {
        ResetDailyGuide();
    }

    public void DisableGuide()
    {
        isShowGuide = false;
        // Unlike ResetDailyGuide, this leaves isSearching false, so ShowGuideTip offers no guide
        // until a reset or a close.
        isSearching = false;
        guidingTips.SetActive(false);
        dailyGuidePlayerArrow.SetActive(false);
        dailyGuideCarArrow.SetActive(false);
        guideTips.SetActive(false);
        isGuding = false;
    }

    /// <summary>
    /// 获取最近的日常任务指引点
    /// </summary>
	private Transform GetClosestQuestPoint()
    {
        // Prunes tempList to points within the warning distance, then picks the nearest. Ties go
        // to the later point because the test uses >=. Example: squared distances 50, 900 and 30
        // with a limit of 400 drop the 900 point and return the 30 point.
        Transform closestPoint = null;

        for (int i = 0; i < tempList.Count; i++)
        {
            if ((tempList[i].position - PlayerController.instance.transform.position).sqrMagnitude > dailyQuestWarningDistanceSQR)
            {
                tempList.Remove(tempList[i]);
                // Steps back after a removal so the element that shifted into slot i is still
                // checked.
                --i;
            }
        }

        if (tempList.Count == 0)
        {
            return null;
        }

        closestPoint = tempList[0];

        for (int i = 0; i < tempList.Count; i++)
        {
            if ((closestPoint.position - PlayerController.instance.transform.position).sqrMagnitude >= (tempList[i].position - PlayerController.instance.transform.position).sqrMagnitude)
            {
                closestPoint = tempList[i];
            }
        }

        return closestPoint;
    }

    /// <summary>
    /// 深拷贝引导点列表
    /// </summary>
    private void DeepCopy()
    {
        // Copies only the Transform references, so pruning tempList leaves guidePointsList
        // unchanged.
        tempList.Clear();

        for (int i = 0; i < guidePointsList.Count; i++)
        {
            tempList.Add(guidePointsList[i]);
        }
    }

    /// <summary>
    /// 清空（赋初始值）完成任务数量
    /// </summary>
    private void ResetCompleteTaskCount()
    {
        if (DailyQuestList.Count > 0)
        {
            // The last quest uses the fixed all-complete item, so only the spawned items before it
            // are destroyed.
            for (int i = 0; i < DailyQuestList.Count - 1; i++)
            {
                DailyQuestList[i].dailyQuest.DestroyQuestItem();
            }
        }
        DailyQuestList.Clear();
        for (int i = 0; i < DailyQuestInFoList.Count; i++)
        {
            DailyQuestInFoList[i].completeCount = 0;
            DailyQuestInFoList[i].isComplete = false;
            DailyQuestInFoList[i].isEnable = false;
            DailyQuestInFoList[i].isGetReward = false;
            PlayerPrefs.SetInt("MaxCompleteCount" + i, 0);
            PlayerPrefs.SetInt("isEnable" + i, 0);
            PlayerPrefs.SetInt("completeCount" + i, 0);
            PlayerPrefs.SetInt("isGetReward" + i, 0);
        }

        List<int> ListIndex = new List<int>();
        // Candidate types are the indices below AllDailyComplete. Each pick is removed from the
        // candidates, so the daily quests are always distinct.
        for (int i = 0; i < (int)QUESTSTYPE.AllDailyComplete; i++)
        {
            ListIndex.Add(i);
        }

        for (int i = 0; i < dailyQuestsCount; i++)
        {
            int index = ListIndex[UnityEngine.Random.Range(0, ListIndex.Count)];

            // The integer overload excludes its upper bound, so each target is 1, 2 or 3.
            int maxCount = UnityEngine.Random.Range(1, 4);
            DailyQuestInFoList[index].MaxCompleteCount = maxCount;
            DailyQuestList.Add(DailyQuestInFoList[index]);
            DailyQuestInFoList[index].isEnable = true;
            PlayerPrefs.SetInt("isEnable" + index, 1);
            PlayerPrefs.SetInt("MaxCompleteCount" + index, maxCount);
            ListIndex.Remove(index);
        }

        // The all-complete entry is added last, so it lands at the end of DailyQuestList, where
        // the panel expects it. Its target equals the number of ordinary quests.
        int bonusIndex = (int)QUESTSTYPE.AllDailyComplete;
        DailyQuestInFoList[bonusIndex].isEnable = true;
        DailyQuestInFoList[bonusIndex].MaxCompleteCount = dailyQuestsCount;
        DailyQuestList.Add(DailyQuestInFoList[bonusIndex]);
        PlayerPrefs.SetInt("isEnable" + bonusIndex, 1);
        PlayerPrefs.SetInt("MaxCompleteCount" + bonusIndex, dailyQuestsCount);
        // Saved in the invariant culture's format, which Awake parses back whatever the device's
        // language or region is by then.
        PlayerPrefs.SetString("lastTime", DateTime.Now.ToString(CultureInfo.InvariantCulture));
        isAllDailyQuestsComplete = false;
        // A fresh roll changes the targets, so the reward tiers are picked again.
        InitRewardIndex();
        UpdateGuidePointsList();
        DeepCopy();
    }

    /// <summary>
    /// 完成任务
    /// </summary>
    public void FinishQuests(int taskID)
    {
        // Maps a task index to its quest type, and that type's number to the entry in
        // DailyQuestInFoList.
        GameObject questInfo = PlayerEXP.Instance.TaskTempList[taskID];
        QUESTSTYPE type = questInfo.GetComponent<QuestsType>().type;
        int index = (int)type;
        FinishQuestByDailyQuestListIndex(index);

    }

    public void FinishQuests(QUESTSTYPE type)
    {
        // Only GetAway is counted through this overload; any other type is ignored.
        if (type == QUESTSTYPE.GetAway)
        {
            int index = (int)type;
            FinishQuestByDailyQuestListIndex(index);
        }
    }

    /// <summary>
    /// Each call adds one to an enabled, unfinished quest. Reaching the target marks it complete
    /// and adds one to the all-complete entry, taken as the last entry of DailyQuestInFoList.
    /// Example: with a target of 2, the second call completes it. When every ordinary quest is
    /// done, the all-complete entry is marked complete too.
    /// </summary>
    private void FinishQuestByDailyQuestListIndex(int index)
    {
        if (DailyQuestInFoList[index].isEnable && !DailyQuestInFoList[index].isComplete)
        {
            DailyQuestInFoList[index].completeCount++;
            PlayerPrefs.SetInt("completeCount" + index, DailyQuestInFoList[index].completeCount);
            DailyQuestInFoList[index].dailyQuest.ReLoadQuestInfo();
            if (DailyQuestInFoList[index].completeCount == DailyQuestInFoList[index].MaxCompleteCount)
            {
                DailyQuestInFoList[index].isComplete = true;
                DailyQuestInFoList[DailyQuestInFoList.Count - 1].completeCount++;
                PlayerPrefs.SetInt("completeCount" + (DailyQuestInFoList.Count - 1), DailyQuestInFoList[DailyQuestInFoList.Count - 1].completeCount);
                DailyQuestInFoList[index].dailyQuest.ReLoadQuestInfo();
                DailyQuestInFoList[DailyQuestInFoList.Count - 1].dailyQuest.ReLoadQuestInfo();
                UpdateItemView();
                CheckComplete();
                if (isAllQuestsComplete())
                {
                    isAllDailyQuestsComplete = true;
                    DailyQuestInFoList[DailyQuestInFoList.Count - 1].isComplete = true;
                    DailyQuestInFoList[DailyQuestInFoList.Count - 1].dailyQuest.ReLoadQuestInfo();
                    UpdateItemView();
                    CheckComplete();
                }
            }
        }
        // Runs even when nothing changed, so points of finished quests drop out of the guide
        // candidates.
        UpdateGuidePointsList();
        DeepCopy();
    }


    /// <summary>
    /// Picks a tier from the reward list size. A single tier always gives 0; otherwise a list at
    /// least as long as the target gives target - 1, and a shorter one falls back to 0. Examples: 3
    /// tiers and target 2 give 1; 2 tiers and target 3 give 0.
    /// </summary>
    private int GetRewardIndex(int listCount, int maxCount)
    {
        if (listCount == 1)
        {
            return 0;
        }
        else
        {
            if (listCount >= maxCount)
            {
                return maxCount - 1;
            }
            else
            {
                return 0;
            }
        }
    }


    private void GetReward(DailyQuestsInFo Info)
    {
        // Math.Abs means a negative configured amount still adds to the total.
        GlobalInf.cash += Math.Abs(Info.RewardList[Info.rewardID].reward_Coin);

        StoreDateController.SetCash();
        GlobalInf.gold += Math.Abs(Info.RewardList[Info.rewardID].reward_Gold);
        StoreDateController.SetGold();

        GlobalInf.healthKitNum += Math.Abs(Info.RewardList[Info.rewardID].reward_healthkit);
        StoreDateController.SetHealthKitNum(GlobalInf.healthKitNum);

        GlobalInf.toolKitNum += Math.Abs(Info.RewardList[Info.rewardID].reward_toolkit);
        StoreDateController.SetToolKitNum(GlobalInf.toolKitNum);

        // Refreshes the HUD counters after the store totals are saved.
        GameUIController.instance.OnInitHealthKitNum();
        GameUIController.instance.OnInitToolKitNum();
    }

    private bool isAllQuestsComplete()
    {
        // Skips the last entry, so an empty list or one holding only the all-complete entry counts
        // as all done.
        for (int i = 0; i < DailyQuestList.Count - 1; i++)
        {
            if (!DailyQuestList[i].isComplete)
            {
                return false;
            }
        }
        return true;
    }

    private void Update()
    {
        ShowTips();

        // Both distance checks end the guide: one when the player strays beyond the warning
        // distance, the other when the player is close enough to the target.
        if (isShowGuide)
        {
            //如果远离目标位置，取消指引
            if ((guideTarget.position - PlayerController.instance.transform.position).sqrMagnitude > dailyQuestWarningDistanceSQR)
            {
                isGuding = false;
                isShowGuide = false;
                isSearching = true;
                guidingTips.SetActive(false);
                dailyGuidePlayerArrow.SetActive(false);
                dailyGuideCarArrow.SetActive(false);
                guideTips.SetActive(false);
                dailyQuestWarningTimer = 0;
            }

            if ((guideTarget.position - PlayerController.instance.transform.position).sqrMagnitude < dailyQuestWarningMinDistanceSQR)
            {
                isGuding = false;
                isSearching = true;
                isShowGuide = false;
                guidingTips.SetActive(false);
                dailyGuidePlayerArrow.SetActive(false);
                dailyGuideCarArrow.SetActive(false);
                guideTips.SetActive(false);
                dailyQuestWarningTimer = 0;
            }
        }

        if (isShowGuide)
        {
            guideDelayTimer += Time.deltaTime;

            if (!isDelayComplete && guideDelayTimer >= 2.5f)
            {
                isDelayComplete = true;
            }

            // The first frame after a confirm records whether the player is on foot, in a car or
            // on a motorcycle, and shows the arrow at once.
            if (isFirstShowGuide)
            {
                // A positive GetOnCar animator value means the player is in a vehicle; the car's
                // motorFlag marks a motorcycle.
                if (PlayerMovementCtl.Instance.animaCtl.GetComponent<Animator>().GetInteger("GetOnCar") > 0)
                {
                    if (PlayerController.instance.car.motorFlag)
                    {
                        isFirstShowGuide = false;
                        isInCar = true;
                        isInMoto = true;
                        isDelayComplete = true;
                        guideDelayTimer = 0;
                    }
                    else
                    {
                        isFirstShowGuide = false;
                        isInCar = true;
                        isInMoto = false;
                        isDelayComplete = true;
                        guideDelayTimer = 0;
                    }
                }
                else if (PlayerMovementCtl.Instance.animaCtl.GetComponent<Animator>().GetInteger("GetOnCar") <= 0)
                {
                    isFirstShowGuide = false;
                    isInCar = false;
                    isInMoto = false;
                    isDelayComplete = true;
                    guideDelayTimer = 0;
                }
            }
            else if (!isInCar && (PlayerMovementCtl.Instance.animaCtl.GetComponent<Animator>().GetInteger("GetOnCar") > 0))
            {
                if (PlayerController.instance.car.motorFlag)
                {
                    isInCar = true;
                    isInMoto = true;
                    isDelayComplete = true;
                    guideDelayTimer = 0;
                    dailyGuidePlayerArrow.SetActive(false);
                    dailyGuideCarArrow.SetActive(false);
                }
                else
                {
                    isInCar = true;
                    isInMoto = false;
                    isDelayComplete = false;
                    guideDelayTimer = 0;
                    dailyGuidePlayerArrow.SetActive(false);
                    dailyGuideCarArrow.SetActive(false);
                }
            }
            else if (isInCar && PlayerMovementCtl.Instance.animaCtl.GetComponent<Animator>().GetInteger("GetOnCar") < 0)
            {
                isInMoto = false;
                isInCar = false;
                isDelayComplete = false;
                guideDelayTimer = 0;
                dailyGuidePlayerArrow.SetActive(false);
                dailyGuideCarArrow.SetActive(false);
            }

            // On foot or on a motorcycle the player arrow is used; in a car the car arrow is used.
            // Each arrow is flattened to yaw only so it stays level.
            if (isDelayComplete && !isInCar && guideTarget != null)
            {
                if (dailyGuideCarArrow.activeSelf)
                {
                    dailyGuideCarArrow.SetActive(false);
                }
                if (!dailyGuidePlayerArrow.activeSelf)
                {
                    dailyGuidePlayerArrow.SetActive(true);
                }
                dailyGuidePlayerArrow.transform.LookAt(guideTarget);
                dailyGuidePlayerArrow.transform.localEulerAngles = new Vector3(0, dailyGuidePlayerArrow.transform.localEulerAngles.y, 0);
                guideDelayTimer = 0;
            }
            else if (!isInMoto && isDelayComplete && isInCar && guideTarget != null)
            {
                if (!dailyGuideCarArrow.activeSelf)
                {
                    dailyGuideCarArrow.SetActive(true);
                }
                if (dailyGuidePlayerArrow.activeSelf)
                {
                    dailyGuidePlayerArrow.SetActive(false);
                }
                dailyGuideCarArrow.transform.LookAt(guideTarget);
                dailyGuideCarArrow.transform.localEulerAngles = new Vector3(0, dailyGuideCarArrow.transform.localEulerAngles.y, 0);
                guideDelayTimer = 0;
            }
            else if (isInMoto && isDelayComplete && isInCar && guideTarget != null)
            {
                if (dailyGuideCarArrow.activeSelf)
                {
                    dailyGuideCarArrow.SetActive(false);
                }
                if (!dailyGuidePlayerArrow.activeSelf)
                {
                    dailyGuidePlayerArrow.SetActive(true);
                }
                dailyGuidePlayerArrow.transform.LookAt(guideTarget);
                dailyGuidePlayerArrow.transform.eulerAngles = new Vector3(0, dailyGuidePlayerArrow.transform.eulerAngles.y, 0);
                guideDelayTimer = 0;
            }
        }


        // G rolls new quests and rebuilds the panel; H reports one completion for every task
        // index.
        if (Input.GetKeyDown(KeyCode.G))
        {
            ResetCompleteTaskCount();
            InitDailyQuestsPanel();
        }

        if (Input.GetKeyDown(KeyCode.H))
        {
            for (int i = 0; i < PlayerEXP.Instance.TaskTempList.Count; i++)
            {
                FinishQuests(i);
            }
        }
    }

    /// <summary>
    /// Called once per frame from ShowTips, so the timer grows even while a tip is blocked. It
    /// returns true at most once per dailyQuestWarningCD seconds, and only when no guide is shown,
    /// no boss or task is active and the game is not in the NewGuide mode.
    /// </summary>
    private bool AllCondition()
    {
        dailyQuestWarningTimer += Time.deltaTime;

        if (isShowGuide)
            return false;
        if (BossController.Instance.IsInBoss || PlayerEXP.Instance.IsInTask)
            return false;
        if (GameController.instance.curGameMode == GAMEMODE.NewGuide)
            return false;
        if (dailyQuestWarningTimer > dailyQuestWarningCD)
        {
            dailyQuestWarningTimer = 0;
            return true;
        }

        return false;
    }

    void ShowTips()
    {
        // With the defaults, a Show method resets the timer and its auto-hide resets it again 3 s
        // later, so video and shop tips come about 6 s apart.
        if (AllCondition())
        {
            // Rotates tips: 0 shows a reward video, 1 a shop item and 2 the quest guide. Each Show
            // method advances curTipsID.
            curTipsID %= 3;
            if (curTipsID == 2)
            {
                ShowGuideTip();
            }
            else if (curTipsID == 1)
            {
                ShowItem();
            }
            else
            {
                ShowAD();
            }
        }
    }

    void ShowItem()
    {
        ShowShopId();
        guideTips.SetActive(false);
        VideoTip.SetActive(false);

        dailyQuestWarningTimer = 0;//超时重置计时器
        curTipsID++;
        Invoke("HideShopTipsAuto", autoHideTipTime);
    }


    void ShowAD()
    {
        if (IsCash == true)
        {
            IsCash = false;
        }
        else
        {
            IsCash = true;
        }
        VideoTip.SetActive(true);
        guideTips.SetActive(false);
        ItemShopTip.SetActive(false);
        VideoTip.transform.Find("ImageBG/CashImage").gameObject.SetActive(IsCash);
        VideoTip.transform.Find("ImageBG/GoldImage").gameObject.SetActive(!IsCash);

        dailyQuestWarningTimer = 0;//超时重置计时器
        curTipsID++;
        Invoke("HideAdTipsAuto", autoHideTipTime);
    }

    void ShowGuideTip()
    {
        // Offers a guide only while quests remain and no guide is active or pending. If no point
        // is in range, the turn is simply skipped.
        if (!isAllDailyQuestsComplete && !isGuding && isSearching)
        {
            DeepCopy();
            guideTarget = GetClosestQuestPoint();
            if (guideTarget != null)
            {
                SetDailyTaskTipsShow();
                isSearching = false;
                dailyQuestWarningTimer = 0;
                isGuding = true;
            }
        }

        curTipsID++;
    }

    public void SetDailyTaskTipsShow()
    {
        guideTips.SetActive(true);
        VideoTip.SetActive(false);
        ItemShopTip.SetActive(false);
        // If the player neither confirms nor dismisses within autoHideTipTime,
        // HideDailyTaskTipsAuto resets the guide to searching.
        Invoke("HideDailyTaskTipsAuto", autoHideTipTime);
    }

    void HideDailyTaskTipsAuto()
    {
        isGuding = false;
        isShowGuide = false;
        isSearching = true;
        guidingTips.SetActive(false);
        guideTips.SetActive(false);
        dailyGuidePlayerArrow.SetActive(false);
        dailyGuideCarArrow.SetActive(false);
        dailyQuestWarningTimer = 0;
    }
    void HideShopTipsAuto()
    {
        ItemShopTip.SetActive(false);
        dailyQuestWarningTimer = 0;
    }

    void HideAdTipsAuto()
    {
        VideoTip.SetActive(false);
        dailyQuestWarningTimer = 0;
    }

    void ClickADTips()
    {
        HideAdTipsAuto();

        // IsCash false means the gold image was shown, so the gold video is played.
        if (IsCash == false)
            GameUIController.instance.GoldFreeVideo();
        else
            GameUIController.instance.CashFreeVideo();
    }
    void ClickItemTips()
    {
        HideShopTipsAuto();

        GameUIController.instance.InShopQuick(ShopTapID, itemID);
    }

    void ShowShopId()
    {

        // Wraps from AD_Character back to AD_kitPack and otherwise steps to the next enum value.
        if (CurADtype == OutAdTips.AD_Character)
        {
            CurADtype = OutAdTips.AD_kitPack;
        }
        else
        {
            CurADtype = (OutAdTips)((int)CurADtype + 1);
        }

        if (CurADtype == OutAdTips.AD_kitPack)
        {
            if (PlayerController.instance.curState != PLAYERSTATE.CAR)
            {
                itemID = 0;
            }
            else
            {
                itemID = 1;
            }

            ShopTapID = 0;
        }
        else if (CurADtype == OutAdTips.AD_Gun)
        {
            if (PlayerController.instance.curState == PLAYERSTATE.MACHINEGUN)
            {
                // Picks the first slot, 1 to 4, that the player owns none of. If every slot is
                // owned, itemID stays 0 after the loop.
                for (int i = 1; i < 5; i++)
                {
                    if (StoreDateController.GetMachineGunNum(i) < 1)
                    {
                        itemID = i;
                        break;
                    }
                    itemID = 0;
                }
                ShopTapID = 2;
            }
            else
            {
                for (int i = 1; i < 5; i++)
                {
                    if (StoreDateController.GetHandGunNum(i) < 1)
                    {
                        itemID = i;
                        break;
                    }
                    itemID = 0;
                }
                ShopTapID = 1;
            }
        }
        else if (CurADtype == OutAdTips.AD_CAR)
        {
            for (int i = 1; i < 5; i++)
            {
                if (StoreDateController.GetCarNum(i) < 1)
                {
                    itemID = i;
                    break;
                }
                itemID = 0;
            }
            ShopTapID = 3;
        }
        else if (CurADtype == OutAdTips.AD_Character)
        {
            ShopTapID = 5;
            itemID = 1;
        }

        Transform ImageBG = ItemShopTip.transform.Find("ImageBG");
        for (int i = 0; i < 4; i++)
        {
            ImageBG.GetChild(i).gameObject.SetActive(false);
        }

        // Clamps the category number to 0 to 3, the number of icon slots that are hidden first,
        // and uses it to choose the slot to show.
        int iconIndex = Mathf.Clamp((int)CurADtype, 0, 3);
        ImageBG.GetChild(iconIndex).gameObject.SetActive(true);

        // ShopTapID selects the pool and itemID the sprite within it, so they must fit the pool
        // sizes in AllPool_person_car.
        ImageBG.GetChild(iconIndex).GetComponent<Image>().sprite = AllPool_person_car.Instance.TexPool[ShopTapID].Pool[itemID];

        ItemShopTip.SetActive(true);
    }
}
