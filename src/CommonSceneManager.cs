using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Manager to check, load, ... scenes
/// </summary>
public class CommonSceneManager : MonoBehaviour
{
    /// <summary>
    /// Start a new game using the Level Sequence Mode and the Escape Mode
    /// </summary>
    public static void LoadGameScene(GameModes gameMode)
    {
        GameModeStateManager.Instance.currentGameMode = gameMode;

        SceneManager.LoadScene("GameScene");
    }

    /// <summary>
    /// Start a new game using the Practice Mode for a specific shape
    /// </summary>
    public static void LoadPracticeGameScene(ShapeType practiceShape)
    {
        GameModeStateManager.Instance.currentGameMode = GameModes.Practice;

        GameModeStateManager.Instance.currentPracticeMode = PracticeMode.Shape;

        GameModeStateManager.Instance.practiceModeShape = practiceShape;

        SceneManager.LoadScene("GameScene");
    }

    /// <summary>
    /// Start a new game using the Practice Mode for a specific color
    /// </summary>
    /// <param name="practiceColor"></param>
    public static void LoadPracticeGameScene(ShapeColor practiceColor)
    {
        GameModeStateManager.Instance.currentGameMode = GameModes.Practice;

        GameModeStateManager.Instance.currentPracticeMode = PracticeMode.Color;

        GameModeStateManager.Instance.practiceModeColor = practiceColor;

        SceneManager.LoadScene("GameScene");
    }

    /// <summary>
    /// Reload the current game scene
    /// </summary>
    public static void ReloadGameScene()
    {
        SceneManager.LoadScene("GameScene");
    }

    /// <summary>
    /// Load the Main Menu
    /// </summary>
    public static void LoadMainMenu()
    {
        SceneManager.LoadScene("MainMenu");
    }

    public static bool InGame()
    {
        return SceneManager.GetActiveScene().name == "GameScene";
    }
}
