/*
 * Runs the penguin feeding round. At start-up it registers itself with three penguins. Each
 * initialization unlocks and wakes them and puts every fish back at its start point. The sequence
 * completes once all three penguins are in a food coma.
 */
using UnityEngine;

public class FeedingMinigameController : AbstractMinigameController
{   
    public PenguinTouch penguinOne = null;
    public PenguinTouch penguinTwo = null;
    public PenguinTouch penguinThree = null;
    
    public FeedingFish[] allFish = null;
    public Transform[] allFishInitialTransform = null;


    // Start is called before the first frame update
    void Start()
    {
        penguinOne.SetMinigameController(this);
        penguinTwo.SetMinigameController(this);
        penguinThree.SetMinigameController(this);
        minigameMusicSource = GetComponentInParent<AudioSource>();
    }
    
    public override void InitializeMinigame()
    {
        penguinOne.IsLock = false;
        penguinTwo.IsLock = false;
        penguinThree.IsLock = false;

        if (penguinOne.isInFoodComa)
        {
            penguinOne.isInFoodComa = false;
            penguinOne.DeactivateSleepingParticles();
            penguinOne.OpenMouthShortly();
        }

        if (penguinTwo.isInFoodComa)
        {
            penguinTwo.isInFoodComa = false;
            penguinTwo.DeactivateSleepingParticles();
            penguinTwo.OpenMouthShortly();
        }

        if (penguinThree.isInFoodComa)
        {
            penguinThree.isInFoodComa = false;
            penguinThree.DeactivateSleepingParticles();
            penguinThree.OpenMouthShortly();
        }

        // Fish and start transforms are matched by index, so allFishInitialTransform needs at
        // least as many entries as allFish.
        for (int i = 0; i < allFish.Length; ++i)
        {
            allFish[i].gameObject.SetActive(true);
            allFish[i].transform.position = allFishInitialTransform[i].position;
        }
        minigameMusicSource.Play();
    }

    public override void PenguinEvent(PenguinTouch eventPenguin)
    {
        // Any penguin event re-checks all three, so the sequence completes on whichever feeding
        // puts the last penguin to sleep.
        if (penguinOne.isInFoodComa && penguinTwo.isInFoodComa && penguinThree.isInFoodComa)
        {
            ShapeAndColorGameManager.Instance.CompleteMinigameSequence();
        }
    }

    public override void PenguinTouched(PenguinTouch touchedPenguin)
    {
        // Touching a sleeping penguin does nothing.
        if (!touchedPenguin.isInFoodComa)
        {
            touchedPenguin.OpenMouthShortly();
        }
    }
}
