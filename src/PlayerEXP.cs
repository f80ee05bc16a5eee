/*
 * Publishes the task template objects and whether a task is under way, through a static instance
 * set in Awake.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerEXP : MonoBehaviour
{
    public static PlayerEXP Instance;

    public List<GameObject> TaskTempList = new List<GameObject>();          //任务模板，各带一个QuestsType
    public bool IsInTask;                                                   //是否正在做任务

    private void Awake()
    {
        Instance = this;
    }
}
