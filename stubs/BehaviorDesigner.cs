// Stand-in for the Behavior Designer asset's Behavior component: the behaviour tree is only switched
// on and off (no tree runs); a restart is printed.
namespace BehaviorDesigner.Runtime
{
    public class Behavior : UnityEngine.Behaviour
    {
        public void EnableBehavior()
        {
            enabled = true;
            UnityEngine.Debug.Log("[behaviour] " + name + " tree started");
        }

        public void DisableBehavior() => enabled = false;
    }
}
