/*
 * Drives the reward book. Opening shows the book object, plays its open animation, points the
 * shared MultiTouchInputManager at the book camera and starts one minigame controller. Closing
 * switches input back to the main camera and triggers the close animation; a coroutine then fades
 * the music and hides the book after a delay. OpenBook picks a random controller, never the same
 * index twice in a row, while OpenLastScene always starts evangelionEndingButWithPenguins.
 * currentMinigame and minigameIsActive carry state from the opening calls to the close coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// The manager of the reward book.
/// It's responsible to keep track of the book state and 
/// initialize minigame controllers when required.
/// </summary>
public class RewardBookManager : MonoBehaviour
{
    public GameObject rewardMinigameBook;
    public Animator bookAnimator;

	[SerializeField]
	private Camera mainCamera;
	[SerializeField]
	private Camera bookCamera;

	[SerializeField]
	private MultiTouchInputManager sceneMultiTouchManager;

	[SerializeField]
	private AbstractMinigameController[] minigameControllers;
	[SerializeField]
	private AbstractMinigameController evangelionEndingButWithPenguins;
	/// <summary>
	/// Set only by MinigameControllerInitialization. DesactivateBook fades the music of whichever
	/// controller was started last.
	/// </summary>
	private AbstractMinigameController	currentMinigame;
    
    public bool minigameIsActive;

	[SerializeField]
	private GameObject		firstMinigamePressIndicator;

    /// <summary>
    /// Index of the last random pick made by OpenBook. Its starting value of -1 matches no index,
    /// so the first pick is unrestricted. OpenLastScene leaves it unchanged.
    /// </summary>
    private int lastMinigame = -1;

	void Start ()
    {
        minigameIsActive = false;

		// The hint object is removed at start once the user's levelsBetweenRewards has reached
		// PENGUIN_FREQUENCY_MAX. Otherwise it survives until the first CloseBook.
		if (firstMinigamePressIndicator != null &&	AccountManager.Instance.user.levelsBetweenRewards	>= ContentMenuSettings.PENGUIN_FREQUENCY_MAX)
		{
			Destroy (firstMinigamePressIndicator); firstMinigamePressIndicator = null;
		}
	}
    
    public void PrepareToOpenBook()
    { 
        sceneMultiTouchManager.DisableAllTouches();
    }

    /// <summary>
    /// Opens the book.
    /// </summary>
    public void OpenBook()
    {
        Debug.Log ("Book opened");

        // Every controller, the ending one included, is switched off first, so only the one
        // started below ends up active.
        DeactivateAllMinigameControllers();
        minigameIsActive = true;
        rewardMinigameBook.SetActive(true);
		bookAnimator.SetTrigger("Open Book");

		sceneMultiTouchManager.SetCamera(bookCamera);
        sceneMultiTouchManager.EnableAllTouches();

        int randomMinigameIndex = 0;
        // Redraws until the index differs from the previous one. The integer Random.Range excludes
        // its upper bound, so results run from 0 to Length-1. With two controllers, successive
        // opens alternate between 0 and 1.
        do { 
            randomMinigameIndex = Random.Range(0, minigameControllers.Length);
        } while (lastMinigame == randomMinigameIndex);
        lastMinigame = randomMinigameIndex;
        MinigameControllerInitialization(minigameControllers[randomMinigameIndex]);
    }

    public void OpenLastScene()
    {
        DeactivateAllMinigameControllers();
        minigameIsActive = true;
        rewardMinigameBook.SetActive(true);
        bookAnimator.SetTrigger("Open Book");

        sceneMultiTouchManager.SetCamera(bookCamera);
        sceneMultiTouchManager.EnableAllTouches();
        MinigameControllerInitialization(evangelionEndingButWithPenguins);
    }


    /// <summary>
    /// Closes the book.
    /// </summary>
    public void CloseBook()
    {
        Debug.Log ("Book closed");

		if (firstMinigamePressIndicator != null)
		{
			Destroy (firstMinigamePressIndicator); firstMinigamePressIndicator = null;
		}
        
        bookAnimator.SetTrigger("Close Book");
		// Touches are not disabled here; after this line they keep arriving through the main
		// camera.
		sceneMultiTouchManager.SetCamera (mainCamera);

        StartCoroutine(DesactivateBook());
    }

    /// <summary>
    /// Initializes the minigame controller.
    /// </summary>
    /// <param name="minigameController">Minigame controller.</param>
    private void MinigameControllerInitialization(AbstractMinigameController minigameController)
    {
        minigameController.gameObject.SetActive(true);
        minigameController.InitializeMinigame();
        minigameController.PlayMinigameMusic();
        currentMinigame = minigameController;
    }

    /// <summary>
    /// Desactivates all the minigame controllers.
    /// </summary>
    private void DeactivateAllMinigameControllers()
    {
        foreach (AbstractMinigameController controller in minigameControllers)
        {
            controller.gameObject.SetActive(false);
        }

        evangelionEndingButWithPenguins.gameObject.SetActive(false);
    }

    /// <summary>
    /// Desactivate the book with a little bit of delay.
    /// Gives the player the time of the close animation
    /// before desactivating the book.
    /// </summary>
    /// <returns></returns>
    IEnumerator DesactivateBook()
    {
        // minigameIsActive stays true and the minigame music keeps playing until the first yield
        // ends. The book object stays active until the second yield ends, which leaves time for
        // the close animation.
        yield return Yielders.Get(1f);

        currentMinigame.FadeOutMinigameMusic();
        minigameIsActive = false;

        yield return Yielders.Get(3f);

        rewardMinigameBook.SetActive(false);
    }
}
