/// <summary>
/// Handle fade in and fade at an element
/// </summary>
public class UIImageFade : UnityEngine.MonoBehaviour
{
	// if true fade is completely closed at start
	public bool closedAtStart;

    public bool manageIsActive = true;
    
    /// <summary>
    /// Fetched in Awake, so it is ready before any other script's Start asks for a fade.
    /// </summary>
    private UnityEngine.UI.Image image;
	
	private float currentScaleAnim;

	// Use this for initialization
	void Awake()
	{
		image = GetComponent<UnityEngine.UI.Image>();
		
		if (closedAtStart)
        {
			// Hiding only disables the Image, so the GameObject and its children stay active.
			image.enabled = false;
		}
	}

	/// <summary>
	/// Stops any tween on this object first, so a fade in progress is replaced by this one.
	/// </summary>
	public void FadeIn(float pDuration, float pScaleFrom = 1)
	{
		iTween.Stop(gameObject);
        
        if (manageIsActive)
        {
			image.enabled = true;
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
		
		UpdateAnim(0);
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
	
	private void FadeOutCompleted ()
	{
        if(manageIsActive)
		{
			image.enabled = false;
		}
	}

	public void UpdateAnim(
		float pValue)
	{
		// Only the alpha changes; the image's red, green and blue are kept.
		image.color = new UnityEngine.Color(image.color.r, image.color.g, image.color.b, pValue);
		// With pScaleFrom 0.8, a fade-in grows from scale 0.8 to 1 as alpha reaches 1.
		float lScale = currentScaleAnim + ((1 - currentScaleAnim) * pValue);
		transform.localScale = new UnityEngine.Vector3(lScale, lScale, lScale);
	}

	public float GetAlpha()
	{
		return image.color.a;
	}
}
