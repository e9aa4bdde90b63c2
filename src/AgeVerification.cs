/*
 * The grown-up gate before a purchase: the scene's MenuEquation asks its multiplication. A right
 * answer tells the observers (who open the purchase) and closes the gate; once the equation hides
 * without it (a wrong answer, the back button, a tap outside) the gate closes without telling anyone.
 * Activating the object asks a new question.
 */
using UnityEngine;

public class AgeVerification : MonoBehaviour
{
    public delegate void StatusUpdateCorrectAge();
    private event StatusUpdateCorrectAge OnCorrectAge;

    public MenuEquation menuEquation;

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
        menuEquation.Show(CorrectAge);
    }

    private void Update()
    {
        if (!menuEquation.IsShown())
        {
            ClosePanel();
        }
    }

    private void CorrectAge()
    {
        if (OnCorrectAge != null)
        {
            OnCorrectAge.Invoke();
        }

        ClosePanel();
    }

    public void ClosePanel()
    {
        gameObject.SetActive(false);
    }
}
