using UnityEngine;

public class FallingLetterSounds : MonoBehaviour
{
    public AudioList letterToFloorCollisionSounds;

    /// <summary>
    /// This is the script that plays sounds on the falling letters
    /// we place on top of the machines.
    /// </summary>
    public void PlayCollisionSound()
    {
        SoundManager.Instance.PlaySound(letterToFloorCollisionSounds.GetRandomAudio());
    }
}
