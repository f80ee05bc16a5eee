using UnityEngine;

/// <summary>The player's wallet and kits, starting from what StoreDateController saved.</summary>
public static class GlobalInf
{
    public static int cash = PlayerPrefs.GetInt("cash", 0);
    public static int gold = PlayerPrefs.GetInt("gold", 0);
    public static int healthKitNum = PlayerPrefs.GetInt("healthKitNum", 0);
    public static int toolKitNum = PlayerPrefs.GetInt("toolKitNum", 0);
    public static int totalCashEarned = PlayerPrefs.GetInt("totalCashEarned", 0);
}
