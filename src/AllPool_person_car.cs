using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class SpritePool
{
    public List<Sprite> Pool = new List<Sprite>();
}

/// <summary>The shop's sprites by tab and item, and the pooled effects.</summary>
public class AllPool_person_car : MonoBehaviour
{
    public static AllPool_person_car Instance;

    public List<SpritePool> TexPool = new List<SpritePool>();
    public GameObject moneyParticleSystem;                                  //金钱粒子特效

    private void Awake()
    {
        Instance = this;
    }
}
