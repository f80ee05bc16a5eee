/*
 * Tracks the current Father Christmas under a static instance set in Awake. DisableFatherChristmas
 * only forgets it, while DestroyFatherChristmas destroys whatever object is passed.
 */
using UnityEngine;

public class FatherChristmasController : MonoBehaviour
{
    public static FatherChristmasController instance;

    public GameObject curFatherChristmas;                                   //当前的圣诞老人

    private void Awake()
    {
        instance = this;
    }

    public void DestroyFatherChristmas(GameObject fatherChristmas)
    {
        Destroy(fatherChristmas);
    }

    public void DisableFatherChristmas()
    {
        curFatherChristmas = null;
    }
}
