/*
 * Keeps the purchase screen in step with ownership of the full version. This runs on start and
 * whenever a purchase or restore completes. If the version is owned, the listed objects are
 * hidden, the validation panel slides in unless this is a fingerprint play build, and the tunnel
 * play button is enabled. If not, the listed objects are shown. OnDestroy removes the observers so
 * the IAP singleton stops calling this component.
 */
using UnityEngine;
using UnityEngine.UI;

public class SubscriptionButtonDisabler : MonoBehaviour
{
    public bool debugDisabler;
    public GameObject[] objectsToDisabled;
    [SerializeField]
    private UISlide purchaseValidationUISlide;
    [SerializeField]
    private Button tunnelPlayButton;

    private void Start()
    {
        if (AccountManager.Instance.InApp())
        {
            SetUIToValidatedPurchase();
        }
        else
        {
            foreach (GameObject go in objectsToDisabled)
            {
                go.SetActive(true);
            }
        }

        // Registered after the initial check, so only later completions trigger it.
        FullVersionIAP.Instance.AddPurchaseCompletedObserver(CheckToEnableInAnimation);
        FullVersionIAP.Instance.AddRestorePurchaseCompletedObserver(CheckToEnableInAnimation);
    }

    public void CheckToEnableInAnimation()
    {
        if (AccountManager.Instance.InApp())
        {
            SetUIToValidatedPurchase();
        }
        else
        {
            foreach (GameObject go in objectsToDisabled)
            {
                go.SetActive(true);
            }
        }
    }

    private void SetUIToValidatedPurchase()
    {
        foreach (GameObject go in objectsToDisabled)
        {
            go.SetActive(false);
        }

        if(!GameModeStateManager.FingerprintPlayBuild)
        {
            purchaseValidationUISlide.SlideIn();
        }
        
        tunnelPlayButton.interactable = true;
    }

    private void OnDestroy()
    {
        FullVersionIAP.Instance.RemovePurchaseCompletedObserver(CheckToEnableInAnimation);
        FullVersionIAP.Instance.RemoveRestorePurchaseCompletedObserver(CheckToEnableInAnimation);
    }
}
