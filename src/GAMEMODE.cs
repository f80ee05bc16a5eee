/// <summary>
/// Game modes: normal play or the new-player guide.
/// </summary>
public enum GAMEMODE
{
    NORMAL,
    NewGuide
}
