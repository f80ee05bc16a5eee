/*
 * Holds a list of AIController scripts under a static instance set in Awake.
 */
using System.Collections.Generic;
using UnityEngine;

public class NPCPoolController : MonoBehaviour
{
    public static NPCPoolController instance;

    public List<AIController> enableAIList = new List<AIController>();

    private void Awake()
    {
        instance = this;
    }
}
