/*
 * Plays one-shot sound effects through a single AudioSource, taking the clip whose list position
 * equals the AudioType value.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioController : MonoBehaviour
{
    public static AudioController instance;

    public AudioSource audioSource;
    public List<AudioClip> clips = new List<AudioClip>();                   //按AudioType排列

    private void Awake()
    {
        instance = this;
    }

    public void play(AudioType type)
    {
        audioSource.PlayOneShot(clips[(int)type]);
    }
}
