/// <summary>
/// Item kinds used by the game; MONEY is the only one.
/// </summary>
public enum ITEMTYPE
{
    MONEY
}
