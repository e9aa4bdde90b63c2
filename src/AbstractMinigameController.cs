/*
 * Base class for the penguin minigame scenes. Subclasses assign minigameMusicSource and call
 * InitializeMinigame, which raises the minigameInitialized flag that their Update loops read. The
 * music methods here follow the user's penguinMusic setting, while the water ambiance runs either
 * way.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AbstractMinigameController : MonoBehaviour
{
	[SerializeField]
	protected Animator startButtonAnimator;
	[SerializeField]
	protected GameObject[] otherAudioSourcesObjectsToActivate;
	[SerializeField]
	protected AudioSource ambianceWaterSound;
	
	/// <summary>
	/// Not serialized, so each subclass must assign it in Start before any music method runs.
	/// </summary>
	protected AudioSource minigameMusicSource;

	protected bool minigameInitialized;

	public virtual void InitializeMinigame()
	{
		minigameInitialized = true;

		foreach (GameObject objectToActivate in otherAudioSourcesObjectsToActivate)
		{
			objectToActivate.SetActive(true);
			// Each listed object must carry an AudioSource, because the GetComponent result is
			// played directly.
			objectToActivate.GetComponent<AudioSource>().Play();
		}

		GoogleAnalyticsSingleton.Instance.LogScreen("Penguin Scene " + gameObject.name);
	}

	public virtual void PenguinEvent(PenguinTouch eventPenguin)
	{
	}

	public virtual void PenguinTouched(PenguinTouch touchedPenguin)
	{
	}
	
	public virtual void PlayMinigameMusic()
	{
		if (AccountManager.Instance.user.penguinMusic)
		{
			minigameMusicSource.volume = 1.0f;
			minigameMusicSource.Play();
			ambianceWaterSound.volume = 1.0f;
			ambianceWaterSound.Play();
		}
		else
		{
			ambianceWaterSound.volume = 1.0f;
			ambianceWaterSound.Play();
			// With music turned off only the ambiance plays, and the music source is stopped in
			// case it was already playing.
			minigameMusicSource.Stop();
		}
	}
	
	public virtual void StopMinigameMusic()
	{
		minigameMusicSource.Stop();
		ambianceWaterSound.Stop();
	}

	public virtual void FadeOutMinigameMusic()
	{
		if (AccountManager.Instance.user.penguinMusic)
		{
			StartCoroutine(FadeOutMusicCoroutine());
		}
		else
		{
			ambianceWaterSound.Stop();
		}
	}

	/// <summary>
	/// Lowers both volumes linearly to zero over timeTillMute seconds and then stops both sources.
	/// With the default 1.5 s, at 0.75 s the volume is (1.5 - 0.75) / 1.5 = 0.5.
	/// </summary>
	private IEnumerator FadeOutMusicCoroutine(float timeTillMute = 1.5f)
	{
		float timePassed = 0;
		while (timePassed < timeTillMute)
		{
			minigameMusicSource.volume = (timeTillMute - timePassed) / timeTillMute;
			ambianceWaterSound.volume = (timeTillMute - timePassed) / timeTillMute;
			yield return Yielders.EndOfFrame;
			timePassed += Time.deltaTime;
		}

		minigameMusicSource.volume = 0;
		ambianceWaterSound.volume = 0;
		StopMinigameMusic();

	}
}
