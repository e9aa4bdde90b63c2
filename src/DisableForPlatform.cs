/*
 * Deactivates or destroys its game object in Awake when the running platform matches a checked
 * flag; the branches are exclusive, so Disable runs at most once.
 */
using UnityEngine;

public class DisableForPlatform : MonoBehaviour
{
    public bool disableIfAndroid;
    public bool disableIfiOS;
    public bool disableIfOldiOS;

    public bool destroyInsteadOfDisable;

    void Awake()
    {
        if (Application.platform == RuntimePlatform.Android && disableIfAndroid)
        {
            Disable();
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer && disableIfiOS)
        {
            Disable();
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer && disableIfOldiOS)
        {
            bool isRecentIphone = false;

            if (!isRecentIphone)
            {
                Disable();
            }
        }
    }

    /// <summary>
    /// Destroy is deferred to the end of the frame, while SetActive(false) takes effect at once and
    /// keeps the object for later reactivation.
    /// </summary>
    private void Disable()
    {
        if (destroyInsteadOfDisable)
        {
            Destroy(gameObject);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
