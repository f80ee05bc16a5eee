/*
 * InitQuestInfo fills the icon, description, reward line and claim handler once. It ends by
 * calling ReLoadQuestInfo, which refreshes only the progress text and the two claim-state
 * children, so it can be called again as the quest advances. dailyQuestsInFo must be set before
 * InitQuestInfo.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The item view of one daily quest: children Icon, Description, Progress, Reward, ClaimButton and
/// Claimed.
/// </summary>
public class DailyQuest : MonoBehaviour
{
    public DailyQuestsInFo dailyQuestsInFo;

    public void InitQuestInfo()
    {
        transform.Find("Icon").GetComponent<Image>().sprite = dailyQuestsInFo.questSprite;
        transform.Find("Description").GetComponent<Text>().text = dailyQuestsInFo.questDescription;

        // rewardID must be a valid index into RewardList, and only that tier is shown.
        DailyQuestsReward reward = dailyQuestsInFo.RewardList[dailyQuestsInFo.rewardID];
        string rewardText = "";
        // Zero amounts are left out and the leading space is trimmed: cash 1000, gold 5 and no
        // kits give "Cash 1000 Gold 5".
        if (reward.reward_Coin != 0) rewardText += " Cash " + reward.reward_Coin;
        if (reward.reward_Gold != 0) rewardText += " Gold " + reward.reward_Gold;
        if (reward.reward_healthkit != 0) rewardText += " HealthKit " + reward.reward_healthkit;
        if (reward.reward_toolkit != 0) rewardText += " ToolKit " + reward.reward_toolkit;
        transform.Find("Reward").GetComponent<Text>().text = rewardText.Trim();

        Button claimButton = transform.Find("ClaimButton").GetComponent<Button>();
        // Clearing first keeps a repeated InitQuestInfo from stacking claim handlers.
        claimButton.onClick.RemoveAllListeners();
        claimButton.onClick.AddListener(() => DailyQuestsController.instance.OnClaimButtonDown(dailyQuestsInFo));
        ReLoadQuestInfo();
    }

    public void ReLoadQuestInfo()
    {
        transform.Find("Progress").GetComponent<Text>().text = dailyQuestsInFo.completeCount + "/" + dailyQuestsInFo.MaxCompleteCount;
        // The claim button shows only between completing the quest and claiming it; after
        // claiming, Claimed shows instead.
        transform.Find("ClaimButton").gameObject.SetActive(dailyQuestsInFo.isComplete && !dailyQuestsInFo.isGetReward);
        transform.Find("Claimed").gameObject.SetActive(dailyQuestsInFo.isGetReward);
    }

    public void DestroyQuestItem()
    {
        Destroy(gameObject);
    }
}
