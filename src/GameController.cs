/*
 * Holds the current game mode, NORMAL by default, through a static instance set in Awake.
 */
using UnityEngine;

public class GameController : MonoBehaviour
{
    public static GameController instance;

    public GAMEMODE curGameMode = GAMEMODE.NORMAL;

    private void Awake()
    {
        instance = this;
    }
}
