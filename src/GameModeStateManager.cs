/*
 * Persistent singleton holding the current game and practice mode choices. Instance falls back to
 * a scene search when Awake has not yet assigned it. Awake grants in-app access whenever
 * FingerprintPlayBuild is set.
 */
using UnityEngine;

public class GameModeStateManager : MonoBehaviour {

    

    public GameModes currentGameMode;

    public PracticeMode currentPracticeMode;
    public ShapeType practiceModeShape;
    public ShapeColor practiceModeColor;

    public static bool FingerprintPlayBuild = false;

    static GameModeStateManager instance;
    public static GameModeStateManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<GameModeStateManager>();
            }
            return instance;
        }
    }

    // Use this for initialization
    void Awake () {
        if (FingerprintPlayBuild)
        {
            AccountManager.Instance.SetInApp(true);
            AccountManager.Instance.SaveUserData();
        }
        // The object is kept across scenes before the duplicate check, so an extra copy is still
        // destroyed afterward.
        DontDestroyOnLoad(gameObject);
        Application.targetFrameRate = 60;

        if (instance == null)
        {
            instance = this;
        }
        else
        {
            DestroyObject(gameObject);
        }
	}
    
    public void ResetCurrentUserProgress()
    {
        // Clears saved mode state for the current kid only.
        AccountManager.Instance.CurrentKid.state.ClearAllModeStateData();
    }
}
