/// <summary>The shop tips, in the order DailyQuestsController shows them.</summary>
public enum OutAdTips
{
    AD_kitPack = 0,
    AD_Gun = 1,
    AD_CAR = 2,
    AD_Character = 3
}
