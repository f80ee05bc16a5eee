using UnityEngine;

/// <summary>
/// The daily quest kinds. Each value is its entry's place in DailyQuestsController.DailyQuestInFoList;
/// AllDailyComplete is the bonus for finishing all of the day's quests.
/// </summary>
public enum QUESTSTYPE
{
    StealCar = 0,
    KillGangster = 1,
    GetAway = 2,
    DeliverCar = 3,
    StreetRace = 4,
    Rampage = 5,
    Taxi = 6,
    Assassinate = 7,
    AllDailyComplete = 8
}


/// <summary>On each task template: the daily quest it counts toward.</summary>
public class QuestsType : MonoBehaviour
{
    public QUESTSTYPE type;
}
