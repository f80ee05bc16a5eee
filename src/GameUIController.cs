/*
 * Awake publishes the instance, and Start writes the kit counts held in GlobalInf into their
 * labels. The OnInit methods can be called again to refresh a label after its count changes. The
 * free-video methods only request the ad of that name. InShopQuick records the requested tab and
 * item before showing the shop panel.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>On GameUI: the in-game buttons' state, the kit labels, the free videos and the shop.</summary>
public class GameUIController : MonoBehaviour
{
    public static GameUIController instance;

    public bool playerRunPress;                                             //奔跑按钮按下
    public bool player_ShotPressFlag;                                       //射击按钮按下
    public Text healthKitNumText;
    public Text toolKitNumText;
    public GameObject shopPanel;
    public int shopTab;
    public int shopItem;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        OnInitHealthKitNum();
        OnInitToolKitNum();
    }

    public void OnInitHealthKitNum()
    {
        healthKitNumText.text = GlobalInf.healthKitNum.ToString();
    }

    public void OnInitToolKitNum()
    {
        toolKitNumText.text = GlobalInf.toolKitNum.ToString();
    }

    public void GoldFreeVideo()
    {
        RiseSdk.Instance.ShowAd("FreeGold");
    }

    public void CashFreeVideo()
    {
        RiseSdk.Instance.ShowAd("FreeCash");
    }

    /// <summary>Opens the shop on that tab and item.</summary>
    public void InShopQuick(int tab, int item)
    {
        shopTab = tab;
        shopItem = item;
        Debug.Log("Shop: tab " + tab + ", item " + item);
        shopPanel.SetActive(true);
    }
}
