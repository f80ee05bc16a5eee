// Stand-in for the RiseSdk ad SDK: it prints what was asked for and grants no reward.
public class RiseSdk
{
    public static RiseSdk Instance { get; } = new RiseSdk();

    public void ShowAd(string tag) => UnityEngine.Debug.Log("[ad] ShowAd " + tag);
}
