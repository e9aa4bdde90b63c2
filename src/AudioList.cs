/*
 * Asset holding clips. GetRandomAudio returns one uniformly and throws when the list is empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioList : ScriptableObject
{
    public List<AudioClip> audios = new List<AudioClip>();

    public AudioClip GetRandomAudio()
    {
        return audios[Random.Range(0, audios.Count)];
    }
}
