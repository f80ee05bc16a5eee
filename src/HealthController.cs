/*
 * Lowers healthVal by each hit, clamps it at zero and marks the object dead; hits after death are
 * ignored.
 */
using UnityEngine;

public class HealthController : MonoBehaviour
{
    public float healthVal = 100f;
    public bool isDead;

    public void Damaged(float damage)
    {
        if (isDead)
        {
            return;
        }
        healthVal -= damage;
        if (healthVal <= 0)
        {
            healthVal = 0;
            isDead = true;
        }
    }
}
