/*
 * Holds menu button handlers that load game or practice scenes from integer indices cast to enums.
 * It also opens the purchase popup once the age gate reports a correct age.
 */
using UnityEngine;

public class MainMenuInterface : MonoBehaviour 
{
    [SerializeField]
    private AgeVerification ageVerificationGate;
    [SerializeField]
    private GameObject inAppPurchasePopup;

    void Start()
    {
        ageVerificationGate.AddCorrectAgeObserver(OpenInAppPurchasePopup);
    }

    /// <summary>
    /// The cast does not check range, so the button's integer must be a valid GameModes value; the
    /// same holds for the two practice loaders.
    /// </summary>
    public void GoToGameScene(int mode)
    {
        CommonSceneManager.LoadGameScene((GameModes)mode);
    }

    public void GoToShapePractice(int shape)
    {
        CommonSceneManager.LoadPracticeGameScene((ShapeType)shape);
    }

    public void GoToColorPractice(int color)
    {
        CommonSceneManager.LoadPracticeGameScene((ShapeColor)color);
    }

    public void ResetProgress()
    {
        GameModeStateManager.Instance.ResetCurrentUserProgress();
    }

    private void OpenInAppPurchasePopup()
    {
        // The gate panel closes before the popup is shown.
        ageVerificationGate.ClosePanel();
        inAppPurchasePopup.SetActive(true);
    }
}
