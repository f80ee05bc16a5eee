/*
 * Shows or hides the marker object; icon must be assigned before either call.
 */
using UnityEngine;

/// <summary>The marker over the head.</summary>
public class ShowIconAndDistance : MonoBehaviour
{
    public GameObject icon;

    public void ShowIcon()
    {
        icon.SetActive(true);
    }

    public void HideIcon()
    {
        icon.SetActive(false);
    }
}
