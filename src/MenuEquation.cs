/*
 * Shows a multiplication popup that guards an action. Show picks two factors and resets the
 * inputs. EnterAnswer takes two digits, and the second digit triggers Validate. A correct product
 * blinks, hides the popup and calls the callback; a wrong one shows the error, clears the inputs
 * and hides it.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class MenuEquation : MonoBehaviour
{
	public delegate void StatusUpdateSuccess();
	public event StatusUpdateSuccess OnSuccess;

	public Text txtNumber1;
	public Text txtNumber2;
	public Text txtAnswer1;
	public Text txtAnswer2;
	public GameObject imgSuccess;
	public GameObject imgError;
	public GameObject popup;
	public UIFade clickOutZone;

	private int number1;
	private int number2;
	private string answer;
	private int cursor;
	private bool isShown;
	private bool answered;

	public void SetSuccessObserver(StatusUpdateSuccess methode)
	{
		// Plain assignment replaces any earlier handler, so only the latest callback runs.
		OnSuccess = methode;
	}

	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
		// Android : get back button
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (gameObject.activeInHierarchy)
			{
				Hide();
			}
		}
	}

	public void EnterAnswer(int pNumber)
	{
		// answered stays true after any check until the next Show, so extra digits after a wrong
		// answer are ignored.
		if (!answered)
		{
			if (cursor == 0)
			{
				txtAnswer1.text = pNumber.ToString();
				cursor++;
			}
			else if (cursor == 1)
			{
				txtAnswer2.text = pNumber.ToString();
				Validate();
			}
		}
	}

	void Validate()
	{
		answered = true;

		// The two digits are joined and compared as text. For 3 × 5, entering 1 then 5 gives "15",
		// which matches.
		if (txtAnswer1.text + txtAnswer2.text == answer)
		{
			StartCoroutine(Success());
		}
		else
		{
			StartCoroutine(Error());
		}
	}

	IEnumerator Success()
	{
		SoundManager.Instance.PlaySoundSuccess(true);

		int compteur = 0;
		while (compteur < 3)
		{
			imgSuccess.SetActive(true);
			yield return new WaitForSeconds(0.2f);
			imgSuccess.SetActive(false);
			yield return new WaitForSeconds(0.2f);
			compteur++;
		}

		Hide();

		if (OnSuccess != null)
		{
			OnSuccess.Invoke();
		}
	}

	IEnumerator Error()
	{
		SoundManager.Instance.PlaySoundSuccess(false);

		cursor = 0;
		imgError.SetActive(true);
		yield return new WaitForSeconds(1f);
		txtAnswer1.text = string.Empty;
		txtAnswer2.text = string.Empty;
		imgError.SetActive(false);
		Hide();
	}

	public void Show(StatusUpdateSuccess pCallback)
	{
		SetSuccessObserver(pCallback);

		gameObject.SetActive(true);
		imgSuccess.SetActive(false);
		imgError.SetActive(false);
		cursor = 0;
		number1 = -1;
		number2 = -1;
		// Starting both at -1 forces at least one draw. Range(1, 10) gives 1 to 9, and requiring a
		// sum of at most 12 and a product above 14 keeps every answer two digits, from 15 to 36.
		// For example, 3 and 5 pass, while 2 and 7 give 14 and are drawn again.
		while (number1 + number2 > 12 || number1 * number2 <= 14)
		{
			number1 = Random.Range(1, 10);
			number2 = Random.Range(1, 10);
		}

		answer = (number1 * number2).ToString();
		txtNumber1.text = number1.ToString();
		txtNumber2.text = number2.ToString();
		txtAnswer1.text = string.Empty;
		txtAnswer2.text = string.Empty;
		isShown = true;
		answered = false;
		iTween.ScaleTo(popup, new Vector3(1f, 1f, 1f), 0.5f);
		clickOutZone.FadeIn();
	}

	public void Hide()
	{
		isShown = false;
		iTween.ScaleTo(popup, new Vector3(0f, 0f, 0f), 0.5f);
		clickOutZone.FadeOut();
	}

	public bool IsShown()
	{
		return isShown;
	}
}
