/*
 * Drives the popup that sells the full version. It shows the localised price, shows either a
 * purchase message or a bad-connection message, and plays open, shake, stand-by and close states
 * on an animator. In the menu, a buy request goes straight to FullVersionIAP. In game, the age
 * gate opens first, and its success callback puts the popup in stand-by, requests the purchase and
 * sets the game interface to wait mode. Observers added in Start are removed in OnDestroy, and a
 * completed purchase closes the popup.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class InAppPurchasePopup : MonoBehaviour
{
    public Animator animator;
    public BlurManager blurManager;
    public Text priceText;
    public GameObject badConnectionMessage;
    public GameObject IAPMessage;
    public AudioClip clickAudio;
    [SerializeField]
    private AgeVerification ageVerificationGate;

    private Canvas canvas;

	void Start()
    {
        priceText.text = FullVersionIAP.Instance.GetLocalisedPrice();
        FullVersionIAP.Instance.AddPurchaseCompletedObserver(Close);
        
        // The age gate only feeds a purchase from here when in game, and the gate field may be
        // left unset.
        if (CommonSceneManager.InGame() && ageVerificationGate != null)
        {
            ageVerificationGate.AddCorrectAgeObserver(InGamePurchaseAgeVerified);
        }

        canvas = GetComponent<Canvas>();
        // The canvas renders through whichever camera is main at Start.
        canvas.worldCamera = Camera.main;
	}

    private void OnDestroy()
    {
        FullVersionIAP.Instance.RemovePurchaseCompletedObserver(Close);

        if (CommonSceneManager.InGame() && ageVerificationGate != null)
        {
            ageVerificationGate.RemoveCorrectAgeObserver(InGamePurchaseAgeVerified);
        }
    }

    void OnEnable()
    {
        priceText.text = FullVersionIAP.Instance.GetLocalisedPrice();

        // Exactly one of the two messages is visible, chosen by the current connection state.
        badConnectionMessage.SetActive(!FullVersionIAP.Instance.IsConnected());
        IAPMessage.SetActive(FullVersionIAP.Instance.IsConnected());

        if (CommonSceneManager.InGame())
        {
            GoogleAnalyticsSingleton.Instance.LogEvent("IAP", "Buy Popup Ouvert: In Game", "");
        }
        else
        {
            GoogleAnalyticsSingleton.Instance.LogEvent("IAP", "Buy Popup Ouvert: Menu Principal", "");
        }

        // IsOpen stays true until Close clears it.
        animator.SetBool("IsOpen", true);
        animator.SetTrigger("ShowInApp");
    }

    public void Retry()
    {
        priceText.text = FullVersionIAP.Instance.GetLocalisedPrice();

        // Retry shakes the popup while still offline, then refreshes the price and the messages.
        if (!FullVersionIAP.Instance.IsConnected())
        {
            animator.SetTrigger("Shake");
        }

        badConnectionMessage.SetActive(!FullVersionIAP.Instance.IsConnected());
        IAPMessage.SetActive(FullVersionIAP.Instance.IsConnected());
    }

    public void TryAndBuy()
    {
        if (FullVersionIAP.Instance.IsConnected())
        {
            // Outside the game, the purchase is requested directly with the shake-and-message
            // failure callback. In game, only the age gate is shown, and the request waits for
            // InGamePurchaseAgeVerified.
            if (CommonSceneManager.InGame() == false)
            {
                FullVersionIAP.Instance.RequestToBuyFullVersion(FailureCallbackConnectionError);
            }
            else
            {
                ageVerificationGate.gameObject.SetActive(true);
            }
        }
        else
        {
            animator.SetTrigger("Shake");
            badConnectionMessage.SetActive(true);
            IAPMessage.SetActive(false);
        }
    }

    private void FailureCallbackConnectionError()
    {
        animator.SetTrigger("Shake");
        badConnectionMessage.SetActive(true);
        IAPMessage.SetActive(false);
    }

    public void CloseButton()
    {
        // In game, closing hands control to the game manager's paywall restart instead of only
        // animating the popup shut.
        if (CommonSceneManager.InGame())
        {
            ShapeAndColorGameManager.Instance.RestartFromPaywall();
        }
        else
        {
            Close();
        }
    }

    public void Close()
    {
        animator.SetBool("IsOpen", false);
    }

    /// <summary>
    /// Unity also calls a MonoBehaviour method named Reset in the editor when the component is
    /// reset or added.
    /// </summary>
    public void Reset()
    {
        gameObject.SetActive(false);
    }

    public void InGamePurchaseAgeVerified()
    {
        Debug.Log("InGamePurchaseAgeVerified");
        // StandBy holds the animator in waiting until ShowInAppFromStandBy clears it.
        animator.SetBool("StandBy", true);
        FullVersionIAP.Instance.RequestToBuyFullVersion(FailureCallbackConnectionError);
        GameSceneInterfaceManager.Instance.SetToWaitMode();
    }

    public void ShowInAppFromStandBy()
    {
        animator.SetBool("StandBy", false);
        animator.SetTrigger("ShowInApp");
        GameSceneInterfaceManager.Instance.SetToPurchaseMode();
    }

    public void PlayClickSound()
    {
        SoundManager.Instance.PlaySound(clickAudio);
    }
}
