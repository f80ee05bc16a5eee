/// <summary>
/// Player actions; Idle is the only value defined.
/// </summary>
public enum PlayerAction2017
{
    Idle
}
