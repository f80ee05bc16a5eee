/// <summary>
/// Player action states: no weapon, weapon not aimed, or aiming.
/// </summary>
public enum PlayerActionState
{
    NoWeaponState,
    NoAimState,
    InAimState
}
