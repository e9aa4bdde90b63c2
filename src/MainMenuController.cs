/*
 * At Start, caps the frame rate and logs menu analytics. When the saved mode is Practice, it opens
 * the practice menu instantly and switches to the colour section for colour practice.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenuController : MonoBehaviour 
{
    [SerializeField]
    private UISlide specifiqueMenuUISlide;
    [SerializeField]
    private ContentMenuShapeAndColor practiceContentMenu;

	void Start () 
    {
        Application.targetFrameRate = 30;

        GoogleAnalyticsSingleton.Instance.LogScreen(SceneManager.GetActiveScene().name);
        GoogleAnalyticsSingleton.Instance.LogEvent("MainMenu", "MainMenuStarted", "");

        if (GameModeStateManager.Instance.currentGameMode == GameModes.Practice)
        {
            // The slide's closedAtStart flag is cleared before the practice menu opens instantly.
            specifiqueMenuUISlide.closedAtStart = false;
            FindObjectOfType<DashboardController>().OpenPracticeMenuInstant();

            if (GameModeStateManager.Instance.currentPracticeMode == PracticeMode.Color)
            {
                practiceContentMenu.SwitchToColorSection();
            }
        }
	}
}
