/*
 * Fills a promo icon from a JSON feed, and does nothing in FingerprintPlayBuild mode. Start pushes
 * the panel aside and fetches a platform-specific spotlight entry, reading its image URL and store
 * URL. The image is loaded from the disk cache when PlayerPrefs holds the same URL; otherwise it
 * is downloaded, shown and cached. Either way the panel slides back once the sprite is set. A tap
 * opens the equation popup, and only a correct answer opens the store URL.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class MoreAppsIcon : MonoBehaviour
{
	public GameObject parentPanel;
	public MenuEquation menuEquation;

	private Vector3 parentPos = new Vector3();

    private string appStoreUrl;

	void Start()
	{
		if (GameModeStateManager.FingerprintPlayBuild)
			return;

		parentPos = parentPanel.transform.position;
		// Moves the panel 600 units along its own x axis. It returns to parentPos only after a
		// sprite is set, so if a request fails it stays moved.
		parentPanel.transform.Translate(new Vector2(600, 0));
		StartCoroutine(LoadJSON());
	}

	private void StartLoadJSON()
	{
        Invoke("StartLoadJSON", 2.0f);
    }

    private IEnumerator LoadJSON()
    {
        string urlSpotlight = AppSettings.serverHost + "/embed/spot/en/ipad-hd/" + AppSettings.appName;

        if (Application.platform == RuntimePlatform.Android)
        {
            urlSpotlight = AppSettings.serverHost + "/embed/spot/en/android/" + AppSettings.appName;
        }

        WWW www = new WWW(urlSpotlight);
		yield return www;

		if (www.error == null)
		{
			string jsonString = www.text;
            JSONObject info = new JSONObject(jsonString);
            JSONObject content = info["game"];
            string sUrlImage = content["image"].str;
            appStoreUrl = content["url"].str;

            // The PlayerPrefs key is written only after the PNG is saved, so a matching URL means
            // the cached file was written.
            if (PlayerPrefs.GetString("MoreAppsIcon", string.Empty) != sUrlImage)
			{
				StartCoroutine(LoadImage(sUrlImage));
			}
			else
			{
				// load on disk image
				Texture2D tex = new Texture2D(200, 200);
				tex.LoadImage(File.ReadAllBytes(Application.persistentDataPath + "/MoreApps.png"));
				GetComponent<UnityEngine.UI.Image>().sprite = Sprite.Create(tex, new Rect(0.0f, 0.0f, 200, 200), Vector2.zero);
				iTween.MoveTo(parentPanel, parentPos, 1.0f);
			}
		}
	}

	IEnumerator LoadImage(string url)
	{
		WWW www = new WWW(url);
		yield return www;

		if (www.error == null)
		{
			Texture2D texture = www.texture;
			GetComponent<UnityEngine.UI.Image>().sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0, 0));
			iTween.MoveTo(parentPanel, parentPos, 1.0f);

			// Write image to disk
			byte[] bytes = texture.EncodeToPNG();
			File.WriteAllBytes(Application.persistentDataPath + "/MoreApps.png", bytes);
			PlayerPrefs.SetString("MoreAppsIcon", url);
			PlayerPrefs.Save();
		}
	}

	public void OpenAppStoreUrl()
	{

		if (GameModeStateManager.FingerprintPlayBuild)
			return;

		menuEquation.Show(OnEquationPopupSuccess);
	}

	/// <summary>
	/// The equation popup calls this only after a correct answer.
	/// </summary>
	public void OnEquationPopupSuccess()
	{
		Application.OpenURL(appStoreUrl);
	}
}
