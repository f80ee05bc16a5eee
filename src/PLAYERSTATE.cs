/// <summary>
/// What the player is doing: on foot, holding either gun, or driving.
/// </summary>
public enum PLAYERSTATE
{
    NORMAL,
    HANDGUN,
    MACHINEGUN,
    CAR
}
