/// <summary>
/// Sound effects; each value is an index into AudioController's clip list.
/// </summary>
public enum AudioType
{
    PICK_CASH
}
