/*
 * Shows an in-app purchase flag from AccountManager on a button label, flips the flag on each
 * press and writes the new value back.
 */
using UnityEngine;
using UnityEngine.UI;

public class InAppToggler : MonoBehaviour 
{
    private bool toggleValue = false;

	// Use this for initialization
	void Start () 
    {
        toggleValue = AccountManager.Instance.InApp();
        ToggleButtonText();	
	}
	
	public void ToggleInAppPurchases()
    {
        // The flag flips before the label update and the save, so the label and the stored value
        // always agree.
        toggleValue = !toggleValue;
        ToggleButtonText();

        AccountManager.Instance.SetInApp(toggleValue);
    }

    private void ToggleButtonText()
    {
        if (toggleValue)
        {
            GetComponentInChildren<Text>().text = "InApp Purchase: On";
        }
        else
        {
            GetComponentInChildren<Text>().text = "InApp Purchase: Off";
        }
    }
}
