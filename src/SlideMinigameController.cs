/*
 * Two-penguin slide minigame. InitializeMinigame unlocks both penguins, idles one, puts the other
 * to sleep and plays the music found on a parent. Touching the sliding penguin locks it and makes
 * it slide. Its event knocks the sleeper off the platform, and the sleeper's event completes the
 * minigame sequence. Start must run first so that the music source is set.
 */
using UnityEngine;

public class SlideMinigameController : AbstractMinigameController
{
    public PenguinTouch slidingPenguin;
    public PenguinTouch sleepingPenguin;

    private void Start()
    {
        slidingPenguin.SetMinigameController(this);
        sleepingPenguin.SetMinigameController(this);
        minigameMusicSource = GetComponentInParent<AudioSource>();
    }

    public override void InitializeMinigame()
    {
        slidingPenguin.IsLock = false;
        sleepingPenguin.IsLock = false;
        slidingPenguin.Idle();
        sleepingPenguin.FallAsleep();
        minigameMusicSource.Play();
    }

    public override void PenguinEvent(PenguinTouch eventPenguin)
    {
        if (eventPenguin == slidingPenguin)
        {
            sleepingPenguin.HitOffPlatform();
        }
        else if (eventPenguin == sleepingPenguin)
        {
            ShapeAndColorGameManager.Instance.CompleteMinigameSequence();
        }
    }

    public override void PenguinTouched(PenguinTouch touchedPenguin)
    {
        if (touchedPenguin == slidingPenguin)
        {
            slidingPenguin.IsLock = true;
            slidingPenguin.Slide();
        }
    }
}
