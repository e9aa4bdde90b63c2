/*
 * The grown-up gate before a purchase: a multiplication of two digits whose two-digit product is
 * entered on a keypad. A right answer tells the observers (who open the purchase) and closes the
 * gate; a wrong one shows the error for a second and closes the gate without telling anyone.
 * Activating the object asks a new question.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class AgeVerification : MonoBehaviour
{
    public delegate void StatusUpdateCorrectAge();
    private event StatusUpdateCorrectAge OnCorrectAge;

    public Text txtNumber1;
    public Text txtNumber2;
    public Text txtAnswer1;
    public Text txtAnswer2;
    public GameObject imgError;

    private string answer;
    private int cursor;
    private bool answered;

    public void AddCorrectAgeObserver(StatusUpdateCorrectAge pMethode)
    {
        OnCorrectAge += pMethode;
    }

    public void RemoveCorrectAgeObserver(StatusUpdateCorrectAge pMethode)
    {
        OnCorrectAge -= pMethode;
    }

    private void OnEnable()
    {
        int number1 = -1;
        int number2 = -1;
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
        imgError.SetActive(false);
        cursor = 0;
        answered = false;
    }

    private void Update()
    {
        // Android : get back button
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            ClosePanel();
        }
    }

    public void EnterAnswer(int pNumber)
    {
        if (answered)
        {
            return;
        }

        if (cursor == 0)
        {
            txtAnswer1.text = pNumber.ToString();
            cursor++;
        }
        else
        {
            txtAnswer2.text = pNumber.ToString();
            answered = true;

            if (txtAnswer1.text + txtAnswer2.text == answer)
            {
                SoundManager.Instance.PlaySoundSuccess(true);

                if (OnCorrectAge != null)
                {
                    OnCorrectAge.Invoke();
                }

                ClosePanel();
            }
            else
            {
                StartCoroutine(Error());
            }
        }
    }

    IEnumerator Error()
    {
        SoundManager.Instance.PlaySoundSuccess(false);

        imgError.SetActive(true);
        yield return new WaitForSeconds(1f);
        ClosePanel();
    }

    public void ClosePanel()
    {
        gameObject.SetActive(false);
    }
}
