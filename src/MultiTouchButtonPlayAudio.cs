/*
 * Plays one randomly chosen clip from tabClips on each click; the integer Random.Range excludes
 * its upper bound, so every clip can be picked.
 */
using UnityEngine;

public class MultiTouchButtonPlayAudio : MultiTouchButton
{
    public AudioClip[] tabClips;

    protected override void OnClicked()
    {
        SoundManager.Instance.PlaySound(tabClips[Random.Range(0,tabClips.Length)]);
    }
}
