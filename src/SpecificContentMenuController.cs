/*
 * Wraps a sliding panel and its translated title. Setting Title stores the text id and translates
 * it again, SetVisibility slides the panel in or out, and DelayHide exposes the slide-out
 * duration.
 */
using UnityEngine;

public class SpecificContentMenuController : MonoBehaviour
{
	public UISlide uiSlide;
	public TranslatedText lblTitle;

	public string Title
	{
		get
		{
			return lblTitle.textId;
		}
		set
		{
			lblTitle.textId = value;
			lblTitle.Translate();
		}
	}

	public float DelayHide
	{
		get
		{
			return uiSlide.animationDurationOut;
		}
	}

	public void SetVisibility(bool pIsShown)
	{
		if (pIsShown)
        {
			uiSlide.SlideIn();
		}
        else
        {
			uiSlide.SlideOut();
		}
	}
}
