/*
 * Plays the game's short sounds (clicks, collisions, spoken shape and colour names, the success and
 * failure jingles) through one AudioSource, unless the parent turned the sound off in the settings.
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

            if (instance == null)
            {
                instance = new GameObject("SoundManager").AddComponent<SoundManager>();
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
        DontDestroyOnLoad(gameObject);
    }

    private AudioSource Source
    {
        get
        {
            if (audioSource == null)
            {
                audioSource = GetComponent<AudioSource>();
                if (audioSource == null)
                {
                    audioSource = gameObject.AddComponent<AudioSource>();
                }
            }

            return audioSource;
        }
    }

    public void PlaySound(AudioClip pClip)
    {
        PlaySound(pClip, 1f);
    }

    public void PlaySound(AudioClip pClip, float pVolume)
    {
        if (pClip == null || !AccountManager.Instance.Sound())
        {
            return;
        }

        Source.PlayOneShot(pClip, pVolume);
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
        Source.spatialBlend = 0f;
        PlaySound(pClip);
    }
}
