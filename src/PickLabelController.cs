using UnityEngine;
using UnityEngine.UI;

/// <summary>On GameUI/PickUP_tips: the label that shows what was picked up, for a while.</summary>
public class PickLabelController : MonoBehaviour
{
    public Text label;
    public float showTime = 2f;

    public void Reset(ITEMTYPE type, int amount, Vector3 position)
    {
        CancelInvoke("HideLabel");
        label.transform.position = position;
        label.text = (type == ITEMTYPE.MONEY ? "$" : "") + "+" + amount;
        label.gameObject.SetActive(true);
        Invoke("HideLabel", showTime);
    }

    void HideLabel()
    {
        label.gameObject.SetActive(false);
    }
}
