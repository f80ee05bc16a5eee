using UnityEngine;

/// <summary>On each task point: which entry of PlayerEXP.TaskTempList it starts.</summary>
public class OnActiveActionCtl : MonoBehaviour
{
    public int taskIndex;
}
