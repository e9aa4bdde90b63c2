/*
 * Links a touchable penguin to its minigame controller and exposes animator commands. A touch
 * release and the MinigameControllerEvent hook both report this penguin to the controller, so
 * SetMinigameController must run before either fires.
 */
using UnityEngine;

public class PenguinTouch : MultiTouchObject
{
    public bool isInFoodComa;

    public ParticleSystem sleepParticles;

    private Animator penguinAnimator;
    private AbstractMinigameController linkedMinigameController;

    void Start()
    {
        penguinAnimator = GetComponent<Animator>();
    }

    public void SetMinigameController(AbstractMinigameController controller)
    {
        linkedMinigameController = controller;
    }

    public void MinigameControllerEvent()
    {
        linkedMinigameController.PenguinEvent(this);
    }

    public override void OnTouchUp()
    {
        base.OnTouchUp();
        // Base touch handling runs first, then the controller is told which penguin was touched.
        linkedMinigameController.PenguinTouched(this);
    }

    public void Idle()
    {
        penguinAnimator.SetTrigger("Idle");
    }

    public void DeactivateSleepingParticles()
    {
        sleepParticles.Stop();
    }

    public void OpenMouth()
    {
        penguinAnimator.SetBool("MouthIsOpen", true);
    }

    public void CloseMouth()
    {
        penguinAnimator.SetBool("MouthIsOpen", false);
    }

    /// <summary>
    /// Opens the mouth and closes it 0.1 s later through Invoke by method name, so renaming
    /// CloseMouth breaks the close.
    /// </summary>
    public void OpenMouthShortly()
    {
        OpenMouth();
        Invoke("CloseMouth", 0.1f);
    }

    public void HungryHungry()
    {
        // The trigger starts the hungry animation, and the bool keeps it on until NotHungryHungry
        // clears it.
        penguinAnimator.SetTrigger("StartHungryHungry");
        penguinAnimator.SetBool("HungryHungry", true);
    }

    public void NotHungryHungry()
    {
        penguinAnimator.SetBool("HungryHungry", false);
    }

    public void FallAsleep()
    {
        penguinAnimator.SetTrigger("Sleep");
    }

    public void WakeUp()
    {
        penguinAnimator.SetTrigger("WakeUp");
    }

    public void Slide()
    {
        penguinAnimator.SetTrigger("Slide");
    }

    public void HitOffPlatform()
    {
        penguinAnimator.SetTrigger("HitOffPlatform");
    }

    public void UnlockPenguin()
    {
        // IsLock is inherited from MultiTouchObject, and clearing it is the only unlock this class
        // performs.
        IsLock = false;
    }
}
