/*
 * Slides a UI element between its opened position and a closed position. The opened position is
 * where the element sits on first Initialize; the closed position is offset from it by the
 * element's size times slideCloseDirection. SlideIn activates the object and tweens it in after
 * delayIn. SlideOut tweens it out after delayOut and deactivates it when done. If the object
 * cannot run coroutines, both jump straight to the target position.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UISlide : MonoBehaviour
{
	// Where the element is when not on screen
	public Vector2 slideCloseDirection;

	public float animationDurationIn = 1f;
	public float animationDurationOut = 1f;

	public iTween.EaseType easeTypeIn = iTween.EaseType.linear;
	public iTween.EaseType easeTypeOut = iTween.EaseType.linear;

	public float delayIn;
	public float delayOut;

	// if is at true, will be closed at start SlideIn must be call.
	public bool closedAtStart;

	public bool isLocal;

	private Vector3 openedPosition;

	private Vector3 closedPosition;

	private float startDelay;
	private bool isInitialized;
	private Transform canvasTransform;

	void Start()
	{
		Initialize();

		// Applies only on the scene's first frame, while timeSinceLevelLoad is still zero; objects
		// that start later keep their position.
		if (closedAtStart
			&& Time.timeSinceLevelLoad == 0f)
		{
			transform.position = closedPosition;

			if (isLocal)
			{
				transform.localPosition = closedPosition;
			}

			gameObject.SetActive(false);
		}
	}

	void Initialize()
	{
		// The opened position is captured once, from wherever the element is at that moment, so it
		// must be in its on-screen layout when this first runs.
		if (!isInitialized)
		{
			isInitialized = true;
			RectTransform rectTransform = GetComponent<RectTransform>();
			canvasTransform = GetComponentInParent<Canvas>().transform;

			openedPosition = rectTransform.position;

			Vector3 canvasScale = canvasTransform.localScale;

			if (isLocal)
			{
				openedPosition = rectTransform.localPosition;
				canvasScale = Vector3.one;
			}

			// With a width of 400, a canvas scale of 0.5 and a direction of (1, 0), closed is
			// opened plus (200, 0, 0) in world space. In local mode the canvas scale is ignored
			// and the offset is 400.
			closedPosition = openedPosition + (new Vector3(rectTransform.rect.width * canvasScale.x * slideCloseDirection.x, rectTransform.rect.height * canvasScale.y * slideCloseDirection.y, 0f));
		}
	}

	public void SlideIn()
	{
		gameObject.SetActive(true);

		// An inactive parent keeps the object out of the hierarchy, where it cannot start a
		// coroutine, so the position is set directly instead.
		if (gameObject.activeInHierarchy)
		{
			StartCoroutine(SlideInRoutine());
		}
		else if (isLocal)
		{
			transform.localPosition = openedPosition;
		}
		else
		{
			transform.position = openedPosition;
		}
	}

	IEnumerator SlideInRoutine()
	{
		yield return new WaitForSeconds(delayIn);

		// startDelay is passed as iTween's own delay and comes on top of delayIn; SlideOut does
		// not use it.
		iTween.MoveTo(gameObject,
			iTween.Hash("position",
				openedPosition,
				"time",
				animationDurationIn,
				"isLocal",
				isLocal,
			    "EaseType",
				easeTypeIn,
			    "delay",
			    startDelay
			   ));
	}

	public void SlideOut()
	{

		if (gameObject.activeInHierarchy)
        {
			StartCoroutine(SlideOutRoutine());
		}
        else if (isLocal)
        {
			transform.localPosition = closedPosition;
		}
        else
        {
			transform.position = closedPosition;
		}
	}

	IEnumerator SlideOutRoutine()
	{
		yield return new WaitForSeconds(delayOut);

		iTween.MoveTo(gameObject,
	          iTween.Hash("position",
	          closedPosition,
	          "time", 
	          animationDurationOut,
	          "isLocal",
	          isLocal,
	          "EaseType",
	          easeTypeOut,
	          "oncomplete",
	          "SlideOutCompleted")
	         );
	}

	private void SlideOutCompleted()
	{
		gameObject.SetActive(false);
	}

	public void SetStartDelay(float pDelay)
	{
		startDelay = pDelay;
	}
}
