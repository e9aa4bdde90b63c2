/*
 * Fades a CanvasGroup's alpha, together with scale, through an iTween value tween that calls
 * UpdateAnim each step, going 0 to 1 for FadeIn and 1 to 0 for FadeOut. Each fade first stops any
 * tween on the object, so a new fade replaces a running one. With manageIsActive set, FadeIn
 * activates the object and a finished FadeOut deactivates it.
 */
using UnityEngine;

/// <summary>
/// Handle fade in and fade at an element
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class UIFade : UnityEngine.MonoBehaviour
{
	// if true fade is completely closed at start
	public bool closedAtStart;

	public float fadeInSpeed = 0.25f;
	public float fadeOutSpeed = 0.25f;
	public float fadeInScale = 1f;
	public float fadeOutScale = 1f;

    public bool manageIsActive = true;

	private CanvasGroup canvasGroup;

	private float currentScaleAnim;

	// Use this for initialization
	void Start()
	{
		if (closedAtStart)
        {
			gameObject.SetActive(false);
		}
	}

	// Get CanvasGroup
	public CanvasGroup CanvaGroup
	{
		get
		{
			if (canvasGroup == null)
            {
				canvasGroup = GetComponent<CanvasGroup>();
			}

			return canvasGroup;
		}
	}

	public void FadeIn()
    {
		FadeIn (fadeInSpeed, fadeInScale);
	}

	public void FadeIn(
        float pDuration,
        float pScaleFrom = 1f)
    {
		iTween.Stop(gameObject);

        if (manageIsActive)
        {
			gameObject.SetActive(true);
		}

		iTween.ValueTo(gameObject,
			iTween.Hash(
			"from",
			0,
			"to",
			1,
			"onupdate",
			"UpdateAnim",
			"time",
			pDuration,
			"EaseType",
			iTween.EaseType.linear));

		currentScaleAnim = pScaleFrom;

		// Applying the start value at once avoids a frame at the old alpha and scale before the
		// tween's first update.
		UpdateAnim(0);
	}

	public void FadeOut()
    {
		FadeOut (fadeOutSpeed, fadeOutScale);
	}

	public void FadeOut(
        float pDuration)
    {
		FadeOut(pDuration, 1);
	}

	public void FadeOut(
        float pDuration,
        float pScaleTo)
    {
		iTween.Stop(gameObject);

		iTween.ValueTo(gameObject,
			iTween.Hash(
			"from",
			1,
			"to",
			0,
			"onupdate",
			"UpdateAnim",
			"time",
			pDuration,
			"EaseType",
			iTween.EaseType.linear,
			"oncomplete",
			"FadeOutCompleted"));
		
		currentScaleAnim = pScaleTo;
		
		UpdateAnim(1);
	}

	void FadeOutCompleted ()
    {
        if(manageIsActive )
        {
			gameObject.SetActive(false);
        }
	}
	
	/// <summary>
	/// The tween hashes refer to this method by its name string, so renaming it stops the tweens
	/// from updating.
	/// </summary>
	public void UpdateAnim(
        float pValue)
    {
		CanvaGroup.alpha = pValue;
		// Scale goes linearly from currentScaleAnim at value 0 to 1 at value 1. With fadeOutScale
		// 0.5, a value of 0.5 gives a scale of 0.75.
		float lScale = currentScaleAnim + ((1 - currentScaleAnim) * pValue);
		transform.localScale = new Vector3(lScale, lScale, lScale);
	}

	public float GetAlpha()
    {
		return CanvaGroup.alpha;
	}

	public void Activate(bool pActivate)
    {
		gameObject.SetActive(pActivate);
		
		if (pActivate)
        {
			// Only alpha is set; scale stays wherever the last tween left it.
			CanvaGroup.alpha = 1f;
		}
	}
}
