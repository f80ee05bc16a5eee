using UnityEngine;

/// <summary>On the player's model, beside its Animator and Rigidbody.</summary>
public class PlayerAnimationCtl : MonoBehaviour
{
    public void OnChangeAimState(bool isAim)
    {
        if (isAim)
        {
            PlayerMovementCtl.Instance.SetAimState();
        }
        else
        {
            PlayerMovementCtl.Instance.CancleAimState();
        }
    }
}
