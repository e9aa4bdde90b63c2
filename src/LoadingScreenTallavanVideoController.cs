/*
 * Hides the first child, starts the intro movie full screen, then shows the content and waits two
 * frames. It then logs that the app opened, flags the user for a forced update and requests a
 * fetch. Once the fetch callback runs, whatever the response, MainMenu loads asynchronously after
 * 0.5 s.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class LoadingScreenTallavanVideoController : MonoBehaviour
{
    public const string VIDEO_FILE_NAME = "videoIntro.mp4";

    private GameObject content;

    private void videoDidStop()
    {
        StartCoroutine(AfterVideo());
    }

    // Use this for initialization
    void Start ()
    {
        content = transform.GetChild(0).gameObject;
        content.SetActive(false);
        Handheld.PlayFullScreenMovie(VIDEO_FILE_NAME, Color.white, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFill);
        StartCoroutine(AfterVideo());
    }

    public IEnumerator AfterVideo()
    {
        content.SetActive(true);

        // Each yield of 0 waits one frame, so two frames pass with the content active before
        // logging and fetching.
        yield return 0;
        yield return 0;

		GoogleAnalyticsSingleton.Instance.LogEvent("General", "AppOpened", string.Empty);
		AccountManager.Instance.forceUserUpdate = true;
		RequestManager.Instance.RequestFetch(FetchCallback);
    }

	private void FetchCallback(ResponseRequest res)
	{
		StartCoroutine(AsyncLoad());
	}

	private IEnumerator AsyncLoad()
	{
        yield return Yielders.Get(0.5f);
		SceneManager.LoadSceneAsync("MainMenu");
	}
}
