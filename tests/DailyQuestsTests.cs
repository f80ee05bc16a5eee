/*
 * Xunit tests that drive the daily-quest feature through the Game harness. Each test starts the
 * game, either fresh or on prefs written by SaveToday, and feeds it inputs: clicks, sent messages,
 * keys and waits. It then checks DailyQuestsController.instance's quest list, the panel under
 * Canvas and the saved PlayerPrefs. Indexes 0 to 7 of DailyQuestInFoList are the quests a day
 * draws four from, and index 8 is the bonus for finishing all four, with a target of 4. Tests that
 * check persistence keep the string Game.Start returns and start again on it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class DailyQuestsTests
{
    /// <summary>
    /// Read afresh on every access, so after a second Game.Start they follow the instance and scene
    /// in place at that point.
    /// </summary>
    static DailyQuestsController Quests => DailyQuestsController.instance;
    static Transform Grid => Game.Find("Canvas/DailyQuestsPanel/Grid").transform;
    static GameObject RedPoint => Game.Find("Canvas/QuestButton/RedPoint");

    /// <summary>Saves today's quests as a previous run would have: quest index and target.</summary>
    static void SaveToday(params (int index, int max)[] quests)
    {
        // A new temporary file on every call, so no test reads prefs that another test wrote.
        PlayerPrefs.FilePath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid() + ".txt");
        // Stamped with the current time in the invariant culture so the saved quests count as
        // today's; the last test dates it yesterday to force a new day.
        PlayerPrefs.SetString("lastTime", DateTime.Now.ToString(CultureInfo.InvariantCulture));
        // The bonus at index 8 is always added with a target of 4, so SaveToday((0, 1), (2, 2))
        // writes isEnable0 = 1, MaxCompleteCount0 = 1, isEnable2 = 1, MaxCompleteCount2 = 2,
        // isEnable8 = 1 and MaxCompleteCount8 = 4.
        foreach (var (index, max) in quests.Append((8, 4)))
        {
            PlayerPrefs.SetInt("isEnable" + index, 1);
            PlayerPrefs.SetInt("MaxCompleteCount" + index, max);
        }
    }

    /// <summary>
    /// The item under Grid that shows the quest at that index.
    /// </summary>
    static GameObject Item(int index) => Quests.DailyQuestInFoList[index].dailyQuest.gameObject;

    [Fact]
    public void ANewDayRollsFourDistinctQuestsAndTheBonusAndShowsThem()
    {
        // Started with no prefs given, and the checks below expect a fresh roll.
        Game.Start();

        var rolled = Quests.DailyQuestInFoList.Take(8).Where(q => q.isEnable).ToList();
        Assert.Equal(4, rolled.Count);
        Assert.All(rolled, q => Assert.InRange(q.MaxCompleteCount, 1, 3));
        Assert.Equal(4, Quests.DailyQuestInFoList[8].MaxCompleteCount);
        // Targets are saved under the quest's type cast to int, the same key that SaveToday writes
        // by index.
        Assert.All(rolled, q => Assert.Equal(q.MaxCompleteCount, PlayerPrefs.GetInt("MaxCompleteCount" + (int)q.type)));
        Assert.Equal(1, PlayerPrefs.GetInt("isEnable8"));

        string shown = Game.Input("click QuestButton");
        Assert.True(Game.Find("Canvas/DailyQuestsPanel").activeSelf);
        // Only the four drawn quests get items in Grid; the bonus has its own AllCompleteItem.
        Assert.Equal(4, Grid.childCount);
        foreach (var q in rolled)
        {
            Assert.Contains(q.questDescription, shown);
            Assert.Equal("0/" + q.MaxCompleteCount, Game.Label(q.dailyQuest.gameObject, "Progress"));
            Assert.Equal(q.questSprite, q.dailyQuest.transform.Find("Icon").GetComponent<UnityEngine.UI.Image>().sprite);
        }
        Assert.Equal("0/4", Game.Label(Game.Find("Canvas/DailyQuestsPanel/AllCompleteItem"), "Progress"));
        Assert.Equal("Cash 5000 Gold 50 HealthKit 2 ToolKit 2", Game.Label(Game.Find("Canvas/DailyQuestsPanel/AllCompleteItem"), "Reward"));
    }

    [Fact]
    public void TheSameDayRestartsWithTheSavedQuestsProgressAndClaims()
    {
        // The day is rolled under one region's calendar and read back under another's.
        var culture = CultureInfo.CurrentCulture;
        // th-TH formats dates in the Thai Buddhist calendar, whose years run 543 ahead of the
        // Gregorian. The restart below therefore keeps the saved state only if the day reads back
        // as the same day under the original culture.
        CultureInfo.CurrentCulture = new CultureInfo("th-TH");
        string prefs = Game.Start();
        CultureInfo.CurrentCulture = culture;
        var rolled = Quests.DailyQuestInFoList.Take(8).Where(q => q.isEnable).Select(q => (int)q.type).ToList();
        // Finishing the first drawn quest as many times as its target completes it, which gives
        // the claim something to take.
        for (int i = 0; i < Quests.DailyQuestInFoList[rolled[0]].MaxCompleteCount; i++) Quests.FinishQuests(rolled[0]);
        Game.Input("click QuestButton", "click ClaimButton");
        // One step on a second quest, so the restart must also restore a partial count.
        Quests.FinishQuests(rolled[1]);
        // A snapshot of every enabled entry, bonus included, compared field by field after the
        // restart.
        var saved = Quests.DailyQuestInFoList.Where(q => q.isEnable).Select(q => (q.isEnable, q.completeCount, q.MaxCompleteCount, q.isComplete, q.isGetReward)).ToList();

        Game.Start(prefs);

        Assert.Equal(saved, Quests.DailyQuestInFoList.Where(q => q.isEnable).Select(q => (q.isEnable, q.completeCount, q.MaxCompleteCount, q.isComplete, q.isGetReward)));
        Assert.True(Quests.DailyQuestInFoList[rolled[0]].isGetReward);
        Assert.Equal(1, Quests.DailyQuestInFoList[rolled[1]].completeCount);
        Assert.Equal(4, Grid.childCount);
        Assert.True(Quests.DailyQuestInFoList[rolled[0]].dailyQuest.transform.Find("Claimed").gameObject.activeSelf);
    }

    [Fact]
    public void FinishingTasksCompletesQuestsAndThenTheBonus()
    {
        SaveToday((0, 1), (2, 2), (5, 3), (6, 1));
        Game.Start(PlayerPrefs.FilePath);

        // Quest 7 was not drawn today, so finishing it changes no count, not even the bonus.
        Quests.FinishQuests(7);
        Assert.All(Quests.DailyQuestInFoList, q => Assert.Equal(0, q.completeCount));

        Game.Input("send DailyQuests FinishQuests 6");
        Assert.True(Quests.DailyQuestInFoList[6].isComplete);
        // A completed quest moves to the top of the grid, and each completion adds one to the
        // bonus.
        Assert.Equal(Item(6).transform, Grid.GetChild(0));
        Assert.Equal(1, Quests.DailyQuestInFoList[8].completeCount);
        Assert.True(RedPoint.activeSelf);

        // The same message, sent by quest name instead of index.
        Game.Input("send DailyQuests FinishQuests GetAway", "send DailyQuests FinishQuests StealCar");
        Assert.Equal(1, Quests.DailyQuestInFoList[2].completeCount);
        Assert.Equal(0, Quests.DailyQuestInFoList[0].completeCount);

        // Three presses take quest 5 from 0 to its target of 3, one step each, and quests 0 and 2
        // reach their targets too; four completions then fill the bonus to 4/4.
        Game.Input("H", "H", "H");
        Assert.All(new[] { 0, 2, 5, 6 }, i => Assert.True(Quests.DailyQuestInFoList[i].isComplete));
        Assert.Equal(3, Quests.DailyQuestInFoList[5].completeCount);
        Assert.True(Quests.DailyQuestInFoList[8].isComplete);
        Assert.Equal("4/4", Game.Label(Game.Find("Canvas/DailyQuestsPanel/AllCompleteItem"), "Progress"));
        Assert.Equal(4, PlayerPrefs.GetInt("completeCount8"));
    }

    [Fact]
    public void ClaimingPaysTheTierMarksTheItemAndSurvivesARestart()
    {
        SaveToday((1, 2), (3, 1), (4, 1), (7, 1));
        string prefs = Game.Start(PlayerPrefs.FilePath);
        // Two steps reach quest 1's target of 2; a target of 2 gives rewardID 1, as the last test
        // checks, and that tier pays the amounts asserted below.
        Quests.FinishQuests(1);
        Quests.FinishQuests(1);
        int cash = GlobalInf.cash, gold = GlobalInf.gold, kits = GlobalInf.healthKitNum, tools = GlobalInf.toolKitNum;
        Assert.True(RedPoint.activeSelf);

        string shown = Game.Input("click QuestButton", "click ClaimButton");

        Assert.Equal((cash + 2000, gold + 10, kits + 1, tools), (GlobalInf.cash, GlobalInf.gold, GlobalInf.healthKitNum, GlobalInf.toolKitNum));
        Assert.Equal(GlobalInf.cash, PlayerPrefs.GetInt("cash"));
        Assert.Equal(GlobalInf.healthKitNum, PlayerPrefs.GetInt("healthKitNum"));
        // The UI stub prints a changed text as its object's path followed by the value, so this
        // finds the refreshed label whose path ends in HealthKitNum.
        Assert.Contains("HealthKitNum: " + GlobalInf.healthKitNum, shown);
        Assert.True(Item(1).transform.Find("Claimed").gameObject.activeSelf);
        Assert.False(Item(1).transform.Find("ClaimButton").gameObject.activeSelf);
        // A claimed item moves to the bottom of the four, the opposite end from where completion
        // put it.
        Assert.Equal(Item(1).transform, Grid.GetChild(3));
        // Quest 1 was the only reward waiting, so the red point goes off.
        Assert.False(RedPoint.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("isGetReward1"));

        // Restarting on the same prefs brings back the claim and the red point as they were.
        Game.Start(prefs);
        Assert.True(Quests.DailyQuestInFoList[1].isGetReward);
        Assert.True(Item(1).transform.Find("Claimed").gameObject.activeSelf);
        Assert.False(RedPoint.activeSelf);
    }

    [Fact]
    public void ThePanelOpensAsksForTheAdWhileARewardWaitsAndCloses()
    {
        SaveToday((0, 1), (1, 1), (2, 1), (3, 1));
        Game.Start(PlayerPrefs.FilePath);

        // With nothing to claim, opening the panel asks for no ad.
        Assert.DoesNotContain("[ad]", Game.Input("click QuestButton"));
        Assert.True(Game.Find("Canvas/DailyQuestsPanel").activeSelf);
        Game.Input("click CloseButton");
        Assert.False(Game.Find("Canvas/DailyQuestsPanel").activeSelf);

        Quests.FinishQuests(0);
        // Once quest 0 reaches its target of 1, opening asks for the passlevel ad unless
        // IsAdFreeAndroid is set.
        Assert.Contains("[ad] ShowAd passlevel", Game.Input("click QuestButton"));
        Game.Input("click CloseButton");
        Platform.IsAdFreeAndroid = true;
        try
        {
            Assert.DoesNotContain("[ad]", Game.Input("click QuestButton"));
        }
        finally
        {
            // Put back in finally because the flag is static and would otherwise carry into later
            // tests.
            Platform.IsAdFreeAndroid = false;
        }
    }

    [Fact]
    public void TipsComeInTurnAndHideAfterTheirTime()
    {
        SaveToday((0, 1), (1, 1), (2, 1), (3, 1));
        Game.Start(PlayerPrefs.FilePath);
        PlayerPrefs.SetInt("HandGunNum1", 1);
        var videoTip = Game.Find("Canvas/VideoTip");
        var shopTip = Game.Find("Canvas/ItemShopTip");
        var guideTip = Game.Find("Canvas/guideTips");

        var shown = new List<string>();
        // Six rounds run the cycle twice in the order video, shop, guide. On the second pass the
        // video tip shows its cash image, and the shop tip shows AD_Gun instead of AD_kitPack.
        for (int i = 0; i < 6; i++)
        {
            // Each round waits up to 3.1 seconds for the next tip to appear.
            Assert.True(Game.Until(() => shopTip.activeSelf || guideTip.activeSelf || videoTip.activeSelf, 3.1f));
            // Read every round, even while the shop tip is hidden: the child of ImageBG at
            // CurADtype is the image for the current type.
            var image = shopTip.transform.Find("ImageBG").GetChild((int)Quests.CurADtype);
            if (shopTip.activeSelf) shown.Add(Quests.CurADtype + " " + image.GetComponent<UnityEngine.UI.Image>().sprite.name + " " + image.gameObject.activeSelf);
            if (videoTip.activeSelf) shown.Add("video cash " + videoTip.transform.Find("ImageBG/CashImage").gameObject.activeSelf);
            if (guideTip.activeSelf) shown.Add("guide");
            // A tip is still up 2.9 seconds later and gone 0.2 seconds after that, so it stays for
            // about 3 seconds.
            Game.Input("wait 2.9");
            Assert.True(shopTip.activeSelf || guideTip.activeSelf || videoTip.activeSelf);
            Game.Input("wait 0.2");
            Assert.False(shopTip.activeSelf || guideTip.activeSelf || videoTip.activeSelf);
        }
        Assert.Equal(new[] { "video cash False", "AD_kitPack shop_0_0 True", "guide", "video cash True", "AD_Gun shop_1_2 True", "guide" }, shown);

        // During a boss fight no tip shows for 7 seconds.
        BossController.Instance.IsInBoss = true;
        Assert.False(Game.Until(() => shopTip.activeSelf || guideTip.activeSelf || videoTip.activeSelf, 7f));
    }

    [Fact]
    public void TipClicksAskForTheVideoShownAndOpenTheShopOnTheItemShown()
    {
        Game.Start();
        // On a fresh start the video tip appears first, and clicking it asks for the FreeGold ad.
        Assert.True(Game.Until(() => Game.Find("Canvas/VideoTip").activeSelf, 3.1f));
        Assert.Contains("[ad] ShowAd FreeGold", Game.Input("click VideoTip"));
        Assert.False(Game.Find("Canvas/VideoTip").activeSelf);

        // The shop tip comes next; clicking it opens the shop at tab 0, item 0.
        Assert.True(Game.Until(() => Game.Find("Canvas/ItemShopTip").activeSelf, 7f));
        Game.Input("click ItemShopTip");
        Assert.True(Game.Find("Canvas/GameUI/ShopPanel").activeSelf);
        Assert.Equal((0, 0), (GameUIController.instance.shopTab, GameUIController.instance.shopItem));
        Assert.False(Game.Find("Canvas/ItemShopTip").activeSelf);
    }

    [Fact]
    public void TheGuideLeadsToTheNearestRolledTaskAndEnds()
    {
        SaveToday((0, 1), (3, 1), (5, 1), (7, 1));
        Game.Start(PlayerPrefs.FilePath);
        var arrow = Game.Find("Player/GuideArrow");
        var carArrow = Game.Find("Car/CarGuideArrow");

        // The guide tip is third in the cycle, so the wait covers the two tips before it.
        Assert.True(Game.Until(() => Game.Find("Canvas/guideTips").activeSelf, 16f));
        Game.Input("click GuideConfirmButton", "wait 2.6");
        Assert.True(Game.Find("Canvas/guidingTips").activeSelf);
        Assert.True(arrow.activeSelf);
        // The arrow's yaw must match UnityAllTools.Angle from world forward to Task0/Near0 within
        // 0.1 degrees.
        var target = Game.Find("DailyQuests/AllTASK_Point/Task0/Near0").transform.position;
        Assert.Equal(UnityAllTools.Angle(Vector3.forward, target), arrow.transform.eulerAngles.y, 0.1f);

        // Getting into a car hands guidance to the car's arrow after 2.6 seconds.
        PlayerMovementCtl.Instance.SetGetCarOnorOff(true);
        Game.Input("wait 2.6");
        Assert.True(carArrow.activeSelf);
        Assert.False(arrow.activeSelf);

        PlayerMovementCtl.Instance.SetGetCarOnorOff(false);
        Game.Input("wait 0.1");
        // With the car's motorFlag set, getting in keeps the player's arrow rather than the car's.
        PlayerController.instance.car.motorFlag = true;
        PlayerMovementCtl.Instance.SetGetCarOnorOff(true);
        Game.Input("wait 0.1");
        Assert.True(arrow.activeSelf);
        Assert.False(carArrow.activeSelf);

        // Reaching the target ends guidance and sends the controller back to searching.
        GameObject.Find("Player").transform.position = target;
        Game.Input("wait 0.1");
        Assert.False(carArrow.activeSelf || Game.Find("Canvas/guidingTips").activeSelf);
        Assert.True(Quests.isSearching);
    }

    [Fact]
    public void TheGuideEndsOutOfRangeOnCancelCloseHideAndDisable()
    {
        SaveToday((0, 1), (3, 1), (5, 1), (7, 1));
        Game.Start(PlayerPrefs.FilePath);
        var guiding = Game.Find("Canvas/guidingTips");
        var tip = Game.Find("Canvas/guideTips");
        var player = GameObject.Find("Player").transform;

        Assert.True(Game.Until(() => tip.activeSelf, 16f));
        Game.Input("click GuideConfirmButton");
        // Far from every task point, guidance stops within 0.1 seconds.
        player.position = new Vector3(-100, 0, 0);
        Game.Input("wait 0.1");
        Assert.False(guiding.activeSelf || Quests.isGuding);

        player.position = Vector3.zero;
        Assert.True(Game.Until(() => tip.activeSelf, 19f));
        // Confirming and then closing ends guidance, just as leaving the range did.
        Game.Input("click GuideConfirmButton", "click GuideCloseButton");
        Assert.False(guiding.activeSelf || Quests.isGuding);

        Assert.True(Game.Until(() => tip.activeSelf, 19f));
        // Cancel hides the tip without starting guidance.
        Game.Input("click GuideCancelButton");
        Assert.False(tip.activeSelf || Quests.isGuding);

        Assert.True(Game.Until(() => tip.activeSelf, 19f));
        // A tip left unanswered hides after 3.1 seconds, and the controller goes back to
        // searching.
        Game.Input("wait 3.1");
        Assert.False(tip.activeSelf);
        Assert.True(Quests.isSearching);

        // DisableGuide keeps the guide tip away until EnableGuide is sent, and ResetDailyGuide
        // ends guidance that is already under way.
        Game.Input("send DailyQuests DisableGuide");
        Assert.False(Game.Until(() => tip.activeSelf, 19f));
        Game.Input("send DailyQuests EnableGuide");
        Assert.True(Game.Until(() => tip.activeSelf, 19f));
        Game.Input("click GuideConfirmButton", "send DailyQuests ResetDailyGuide");
        Assert.False(guiding.activeSelf || Quests.isGuding);
        Assert.True(Quests.isSearching);
    }

    [Fact]
    public void TheGKeyRollsTheDayAfreshAndRebuildsThePanel()
    {
        SaveToday((0, 1), (1, 1), (2, 1), (3, 1));
        Game.Start(PlayerPrefs.FilePath);
        Quests.FinishQuests(0);
        var oldItems = Enumerable.Range(0, 4).Select(i => Grid.GetChild(i).gameObject).ToList();

        // G rolls a new day at once. The old items are destroyed, which the Object stub makes
        // compare equal to null, and every count goes back to zero, the bonus's included.
        Game.Input("G");

        Assert.Equal(4, Grid.childCount);
        Assert.All(oldItems, item => Assert.True(item == null));
        Assert.Equal(4, Quests.DailyQuestInFoList.Take(8).Count(q => q.isEnable));
        Assert.All(Quests.DailyQuestInFoList, q => Assert.Equal(0, q.completeCount));
        Assert.Equal(0, PlayerPrefs.GetInt("completeCount0"));
        // Each drawn quest's reward tier is its target minus one.
        Assert.All(Quests.DailyQuestInFoList.Take(8).Where(q => q.isEnable), q => Assert.Equal(q.MaxCompleteCount - 1, q.rewardID));
    }

    [Fact]
    public void RulesTiersSavedCountsYesterdayAndWhenTipsWait()
    {
        SaveToday((0, 1), (1, 2), (2, 3), (3, 2));
        // A saved count of 5 is above quest 3's target of 2, and the quest loads as complete.
        PlayerPrefs.SetInt("completeCount3", 5);
        string prefs = Game.Start(PlayerPrefs.FilePath);
        // Targets 1, 2 and 3 give rewardID 0, 1 and 2, while the bonus, with its target of 4, has
        // rewardID 0.
        Assert.Equal(new[] { 0, 1, 2, 0 }, new[] { 0, 1, 2, 8 }.Select(i => Quests.DailyQuestInFoList[i].rewardID));
        Assert.True(Quests.DailyQuestInFoList[3].isComplete);

        // A claim is saved under the quest's type, which is its place in the list.
        Game.Input("click QuestButton", "click ClaimButton");
        Assert.Equal(1, PlayerPrefs.GetInt("isGetReward3"));

        // While the player is in a task, no video tip shows for 4 seconds, longer than a first tip
        // needs elsewhere. NewGuide mode holds tips back even after IsInTask is cleared.
        PlayerEXP.Instance.IsInTask = true;
        Assert.False(Game.Until(() => Game.Find("Canvas/VideoTip").activeSelf, 4f));
        GameController.instance.curGameMode = GAMEMODE.NewGuide;
        PlayerEXP.Instance.IsInTask = false;
        Assert.False(Game.Until(() => Game.Find("Canvas/VideoTip").activeSelf, 4f));

        // Dating the save yesterday makes the restart a new day, which clears quest 3's count and
        // its claim.
        PlayerPrefs.SetString("lastTime", DateTime.Now.AddDays(-1).ToString(CultureInfo.InvariantCulture));
        Game.Start(prefs);
        Assert.Equal(0, Quests.DailyQuestInFoList[3].completeCount);
        Assert.False(Quests.DailyQuestInFoList[3].isGetReward);
    }
}
