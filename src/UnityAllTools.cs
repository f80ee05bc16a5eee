using UnityEngine;

public static class UnityAllTools
{
    /// <summary>The signed yaw from one direction to the other, -180..180.</summary>
    public static float Angle(Vector3 from, Vector3 to)
    {
        return Mathf.DeltaAngle(Mathf.Atan2(from.x, from.z) * Mathf.Rad2Deg, Mathf.Atan2(to.x, to.z) * Mathf.Rad2Deg);
    }
}
