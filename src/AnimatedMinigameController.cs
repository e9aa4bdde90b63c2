/*
 * Runs an animated minigame. InitializeMinigame resets the animator and starts the music. Update
 * then fires the Start trigger on the first touch after a short delay, or by itself if no touch
 * arrives. EndMinigameSequence hands control back to the game manager.
 */
using UnityEngine;

public class AnimatedMinigameController : AbstractMinigameController
{
	private Animator minigameAnimator;

	private float minigameInitializationDelay;

	private bool minigameActivated;

	void Start()
	{
		minigameInitializationDelay = 5.0f;
		minigameAnimator = GetComponent<Animator>();
		minigameMusicSource = GetComponentInParent<AudioSource>();
	}

	public override void InitializeMinigame()
	{
		base.InitializeMinigame();

		minigameMusicSource.Play();
		// The delay keeps falling in Update, so it has to be reset here; a value already below -5
		// would start the animation on the very next frame. After this call a touch is accepted
		// from 0.25 s, and the automatic start comes at about 5.25 s.
		minigameInitializationDelay = 0.25f;
		minigameAnimator.SetTrigger("Reset");

		// Because you can't CrossFade on a bool state, you need to call it before the animation start
		if (startButtonAnimator != null)
		{
			startButtonAnimator.CrossFade("Loop", 0);
		}
	}

	void Update()
	{
		minigameInitializationDelay -= Time.deltaTime;
		
		if (Input.touchCount > 0 && minigameInitializationDelay < 0 && minigameInitialized == true)
		{
			StartTheMinigameAnimation();
		}
		else if (minigameInitializationDelay < -5.0f && minigameInitialized == true)
		{
			//	In case the touch is missed...
			StartTheMinigameAnimation();
		}
	}

	void StartTheMinigameAnimation()
	{
		minigameAnimator.SetTrigger("Start");

		if (startButtonAnimator != null)
		{
			startButtonAnimator.SetTrigger("Start");
		}

		minigameInitialized = false;
	}

	public void EndMinigameSequence()
	{
		ShapeAndColorGameManager.Instance.CompleteMinigameSequence();
	}
}
