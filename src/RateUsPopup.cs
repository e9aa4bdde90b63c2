using UnityEngine;

public class RateUsPopup : MonoBehaviour
{
	public UIFade panClickOut;
	public UISlide panRateUs;

	// Use this for initialization
	void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.F12))
		{
			IsVisible = true;
		}
		
		// Android : get back button
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			IsVisible = false;
		}
	}
	
	public bool IsVisible
	{
		set
		{
			if (value)
			{
				panRateUs.SlideIn();
				panClickOut.FadeIn();
				AccountManager.Instance.HasSeenRateUsPopup = true;
			}
			else
			{
				panRateUs.SlideOut();
				panClickOut.FadeOut();
			}
		}
	}
}
