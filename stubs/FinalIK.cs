// Stand-in for the FinalIK asset's FullBodyBipedIK: a script that can be enabled and disabled. No IK
// is solved.
namespace RootMotion.FinalIK
{
    public class FullBodyBipedIK : UnityEngine.MonoBehaviour { }
}
