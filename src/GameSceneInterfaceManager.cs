/*
 * Holds the game scene's pay wall and purchase UI state. At Start it subscribes to purchase
 * failures from FullVersionIAP, so that singleton must exist first. The failed purchase then
 * reopens the pay wall popup.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GameSceneInterfaceManager : MonoBehaviour
{
    public Text levelText;
    public GameObject payWallPanel = null;
    public GameObject waitForPurchasePanel = null;
    public Text waitForPurchasePanelTranslatedText;

    public bool waitModeActive = false;
    public bool purchaseModeActive = false;
    public BlurManager blurManager = null;

    static GameSceneInterfaceManager instance;
    public static GameSceneInterfaceManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<GameSceneInterfaceManager>();
            }
            return instance;
        }
    }
    // Start is called before the first frame update
    void Start()
    {
        FullVersionIAP.Instance.AddPurchaseFailedObserver(new FullVersionIAP.PurchaseFailed(ShowPurchaseFailure));
    }

    public void ShowPayWall()
    {
        payWallPanel.SetActive(true);
        // Showing the pay wall always switches the flags to purchase mode.
        SetToPurchaseMode();
    }

    public void SetToPurchaseMode()
    {
        purchaseModeActive = true;
        // The two mode flags are always set as a pair, so exactly one is true after either setter.
        waitModeActive = false;
    }

    public void SetToWaitMode()
    {
        purchaseModeActive = false;
        waitModeActive = true;
    }

    public void PayWallRestartButton()
    {
        // The current game mode's saved state is set to 0 before the reload, so the reloaded scene
        // starts from it.
        AccountManager.Instance.CurrentKid.state.UpdateGameModeState(0, GameModeStateManager.Instance.currentGameMode);
        CommonSceneManager.ReloadGameScene();
    }

    public void LeaveToMainMenu()
    {
        // User data is saved before leaving so progress is not lost on the scene change.
        AccountManager.Instance.SaveUserData();
        CommonSceneManager.LoadMainMenu();
    }
    
    public bool IsPaywallActive()
    {
        return payWallPanel.activeSelf;
    }

    public void ShowPurchaseFailure()
    {
        payWallPanel.GetComponent<InAppPurchasePopup>().ShowInAppFromStandBy();
    }
    public void TransactionCompleted()
    {
        payWallPanel.GetComponent<InAppPurchasePopup>().Close();
    }

    private void OnDestroy()
    {
        // A new delegate for the same method and target compares equal, so this removes the
        // handler added in Start.
        FullVersionIAP.Instance.RemovePurchaseFailedObserver(new FullVersionIAP.PurchaseFailed(ShowPurchaseFailure));
    }
    

    IEnumerator GoBackToMainMenu()
    {
        // Waits five seconds before loading the main menu.
        yield return Yielders.Get(5f);
        CommonSceneManager.LoadMainMenu();
    }
}
