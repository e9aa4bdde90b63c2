/*
 * Plays the game's short sounds (clicks, collisions, spoken shape and colour names, the success and
 * failure jingles) through its AudioSource; the sound setting mutes the listener (AccountManager).
 * One instance lives across scenes; a second one, brought by a later scene, removes itself.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public AudioClip successClip;
    public AudioClip failureClip;

    private AudioSource audioSource;

    private static SoundManager instance;

    public static SoundManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<SoundManager>();
            }

            return instance;
        }
    }

    private void Awake()
    {
        if (instance != null && instance != this)
        {
            DestroyObject(gameObject);
            return;
        }

        instance = this;
        audioSource = GetComponent<AudioSource>();
        DontDestroyOnLoad(gameObject);
    }

    public void PlaySound(AudioClip pClip)
    {
        PlaySound(pClip, 1f);
    }

    public void PlaySound(AudioClip pClip, float pVolume)
    {
        audioSource.PlayOneShot(pClip, pVolume);
    }

    public void PlaySoundSuccess(bool pSuccess)
    {
        PlaySound(pSuccess ? successClip : failureClip);
    }

    /// <summary>
    /// Plays the clip flat (2D), the same wherever the listener is: the spoken names.
    /// </summary>
    public void PlaySoundEliminateSpatialBlend(AudioClip pClip)
    {
        audioSource.spatialBlend = 0f;
        PlaySound(pClip);
    }
}
