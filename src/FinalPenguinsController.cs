/*
 * Controls the final penguin scene. Start shows the iceberg set that suits the screen's aspect
 * ratio. InitializeMinigame starts the music and fireworks and removes the other water object. The
 * first touch after 0.5 s fires the animator's Start trigger, and EndMinigameSequence completes
 * the whole game category instead of a single sequence.
 */
using UnityEngine;

public class FinalPenguinsController : AbstractMinigameController
{
	[SerializeField]
	private AudioSource fireworkAudioSource;
	[SerializeField]
	private Animator minigameAnimator;
	private float minigameInitializationDelay;
	private bool minigameActivated;

	public GameObject[] wideScreenIcebergs;
	public GameObject[] smallScreenIcebergs;

	public GameObject otherWater;

	void Start()
	{
		minigameInitializationDelay = 5.0f;
		minigameMusicSource = GetComponent<AudioSource>();

		//	inWideScreen
		bool inWideScreen = Camera.main.aspect > 1.7f;

		// A 16:9 screen (aspect about 1.78) shows only the wide-screen icebergs, while 4:3 (about
		// 1.33) shows only the small-screen ones.
		foreach (GameObject classicIceberg in smallScreenIcebergs)
		{
			classicIceberg.SetActive(!inWideScreen);
		}
		foreach (GameObject wideScreenIceberg in wideScreenIcebergs)
		{
			wideScreenIceberg.SetActive(inWideScreen);
		}

	}

	public override void InitializeMinigame()
	{
		base.InitializeMinigame();

		minigameMusicSource.Play();
		fireworkAudioSource.Play();
		minigameInitializationDelay = 0.5f;
		otherWater.SetActive(false);
		Destroy(otherWater);
	}

	void Update()
	{
		minigameInitializationDelay -= Time.deltaTime;

		if (Input.touchCount > 0 && minigameInitializationDelay < 0 && minigameInitialized == true)
		{
			minigameAnimator.SetTrigger("Start");
			minigameInitialized = false;
		}
	}

	public void EndMinigameSequence()
	{
		ShapeAndColorGameManager.Instance.CompleteGameCategory();
	}
}
