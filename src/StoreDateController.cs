/*
 * Each setter writes one PlayerPrefs integer: cash and gold are copied from GlobalInf, and the
 * others take the value passed. Each getter reads a count stored per id, with the id appended to
 * the key, so id 3 reads MachineGunNum3. A getter gives 0 when nothing was stored.
 */
using UnityEngine;

/// <summary>Saves the player's wallet and reads what the player owns, through PlayerPrefs.</summary>
public static class StoreDateController
{
    public static void SetCash()
    {
        PlayerPrefs.SetInt("cash", GlobalInf.cash);
    }

    public static void SetGold()
    {
        PlayerPrefs.SetInt("gold", GlobalInf.gold);
    }

    public static void SetHealthKitNum(int num)
    {
        PlayerPrefs.SetInt("healthKitNum", num);
    }

    public static void SetToolKitNum(int num)
    {
        PlayerPrefs.SetInt("toolKitNum", num);
    }

    public static void SetTotalCashEarned(int num)
    {
        PlayerPrefs.SetInt("totalCashEarned", num);
    }

    public static int GetMachineGunNum(int id)
    {
        return PlayerPrefs.GetInt("MachineGunNum" + id, 0);
    }

    public static int GetHandGunNum(int id)
    {
        return PlayerPrefs.GetInt("HandGunNum" + id, 0);
    }

    public static int GetCarNum(int id)
    {
        return PlayerPrefs.GetInt("CarNum" + id, 0);
    }
}
