/*
 * Holds whether a boss fight is on, reached through a static instance set in Awake.
 */
using UnityEngine;

public class BossController : MonoBehaviour
{
    public static BossController Instance;

    public bool IsInBoss;                                                   //是否在Boss战中

    private void Awake()
    {
        Instance = this;
    }
}
