/*
 * Registers with FullVersionIAP so that FadeInAndOut runs when a purchase restore completes, and
 * OnDestroy removes the same method again.
 */
using UnityEngine;

public class RestorePurchaseFeedbackMessage : MonoBehaviour
{
	private UIFade _uiFade;

	// Use this for initialization
	void Start ()
	{
		_uiFade = GetComponent<UIFade>();
		FullVersionIAP.Instance.AddRestorePurchaseCompletedObserver(FadeInAndOut);
	}

	void OnDestroy ()
	{
		FullVersionIAP.Instance.RemoveRestorePurchaseCompletedObserver(FadeInAndOut);
	}

	public void FadeInAndOut ()
	{
		_uiFade.FadeIn();
		_uiFade.FadeOut();
	}

}
