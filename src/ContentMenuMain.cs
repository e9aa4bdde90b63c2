/*
 * Drives the dashboard's main menu screen. Showing it slides its top and bottom panels in, shows
 * the balloon decorations and the bottom panel that match
 * GameModeStateManager.FingerprintPlayBuild, then refreshes the account area. Hiding it slides the
 * panels out and hides the balloons. The account area switches between online and offline panels,
 * and between add-kid and switch-kid buttons, from AccountManager state. The other public methods
 * are button handlers that open external pages through Application.OpenURL, show popups, or move
 * the parent DashboardController to contentMenuLoginAndKids.
 */
using UnityEngine;
using System.Collections;
using System;

public class ContentMenuMain : AbstractContentMenu
{
    public static string facebookURL = "https://www.facebook.com/TallavanAcademy/";
    public static string twitterURL = "https://twitter.com/edokiacademy";
    public static string blogURL = "http://www.edokiacademy.com";

    public UISlide panTop;
    public UISlide panBottom;
    public UISlide panWhyLoginPopup;
    public GameObject panOnline;
    public GameObject panOffline;
    public UnityEngine.UI.Text lblEmailConnected;
    public UnityEngine.UI.Text lblCurrentKid;
    public GameObject btnSwitchKid;
    public GameObject btnAddKid;
    public ContentMenuLoginAndKids contentMenuLoginAndKids;
    public RateUsPopup rateUsPopup;


    /// <summary>
    /// Filled lazily on the first show and reused on later shows, so the build flag only picks the
    /// balloon set that first time.
    /// </summary>
    private Ballon[] tabBallons;
    [SerializeField]
    private GameObject appleBallons;
    [SerializeField]
    private GameObject androidBallons;
    [SerializeField]
    private GameObject androidFingerprintBallons;
    [SerializeField]
    private GameObject bottomPanelNormal;
    [SerializeField]
    private GameObject bottomPanelFingerprint;

    public override void SetVisibility(bool pIsShown)
    {
        base.SetVisibility(pIsShown);

        if (pIsShown)
        {
            this.panTop.SlideIn();
            this.panBottom.SlideIn();
            if (this.tabBallons == null)
            {

                // Passing true to GetComponentsInChildren includes inactive children, so balloons
                // under disabled objects are still collected and shown.
                if (!GameModeStateManager.FingerprintPlayBuild)
                {
                    this.tabBallons = androidBallons.GetComponentsInChildren<Ballon>(true);
                }

                else
                {
                    this.tabBallons = androidFingerprintBallons.GetComponentsInChildren<Ballon>(true);
                }

            }
            foreach (Ballon ballon in tabBallons)
            {
                ballon.Show();
            }

            // Exactly one bottom panel is active, chosen by the same build flag as the balloons.
            bottomPanelFingerprint.SetActive(GameModeStateManager.FingerprintPlayBuild);
            bottomPanelNormal.SetActive(!GameModeStateManager.FingerprintPlayBuild);

            RefreshCurrentConnection();
        }
        else
        {
            this.panTop.SlideOut();
            this.panBottom.SlideOut();
            this.panWhyLoginPopup.SlideOut();

            // Hides the balloons collected by the first show.
            foreach (Ballon ballon in tabBallons)
            {
                ballon.Hide();
            }
        }
    }

    private void RefreshCurrentConnection()
    {
        bool isConnect = AccountManager.Instance.IsConnected();
        this.panOnline.SetActive(isConnect);
        this.panOffline.SetActive(!isConnect);

        if (isConnect)
        {
            this.lblEmailConnected.text = AccountManager.Instance.GetEmailAccount();
        }

        // Add-kid shows when offline or when ListKids(false) returns at most one kid. For example,
        // a connected account with 3 kids gives Count 3 > 1, so add-kid is hidden and switch-kid
        // is shown.
        this.btnAddKid.SetActive(!isConnect || AccountManager.Instance.ListKids(false).Count <= 1);
        // Reads the state just set above, so the two buttons alternate while their parent is
        // active.
        this.btnSwitchKid.SetActive(!this.btnAddKid.activeInHierarchy);
        this.lblCurrentKid.text = AccountManager.Instance.CurrentKid.FirstName;
    }

    public void ShowCreateAccountTipAfterDelay()
    {
        // Gives a one second delay before the slide-in. ChangeKidAfterDelay sets delayIn back to
        // 0, so whichever ran last decides the next slide's delay.
        this.panWhyLoginPopup.delayIn = 1f;
        this.panWhyLoginPopup.SlideIn();
    }

    /// <summary>
    /// Coroutine: the 1.5 second wait only happens when it is started with StartCoroutine.
    /// </summary>
    public IEnumerator ShowRateUsPopupAfterDelay()
    {
        yield return new WaitForSeconds(1.5f);
        this.ShowRateUsPopup();

    }

    public void GoFacebook()
    {
        Application.OpenURL(ContentMenuMain.facebookURL);
    }

    public void GoTwitter()
    {
        Application.OpenURL(ContentMenuMain.twitterURL);
    }

    public void GoBlog()
    {
        Application.OpenURL(ContentMenuMain.blogURL);
    }

    public void GoMail()
    {
        string email = "support@edokiacademy.com";
        string subject = "Busy Music";
        string body = string.Empty;
        // Builds a mailto URI with the subject and an empty body by plain concatenation.
        Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
    }

    public void ShowRateUsPopup()
    {
        this.rateUsPopup.IsVisible = true;
    }

    public void GoRateUs()
    {
        string url = "http://www.tallavan.net";

        if (AppSettings.isAmazonBuild)
        {
            url = "http://www.amazon.com/gp/mas/dl/android?p=com.telmelio.zenstudio";
        }
        else
        {
            url = "market://details?id=com.edokiacademy.busyshapesandcolors";
        }

        Application.OpenURL(url);
    }

    public void ChangeKid()
    {
        // Runs the kid-change coroutine with no delay.
        StartCoroutine(this.ChangeKidAfterDelay(0f));
    }

    /// <summary>
    /// A connected account goes straight to the kid selection menu. Offline, after pDelay seconds,
    /// the offline panel gets a punch-scale nudge and the why-login popup slides in with no delay,
    /// unless that popup is already active.
    /// </summary>
    public IEnumerator ChangeKidAfterDelay(float pDelay)
    {
        if (AccountManager.Instance.IsConnected())
        {
            this.GetComponentInParent<DashboardController>().SetCurrentMenu(this.contentMenuLoginAndKids);
        }
        else
        {
            yield return new WaitForSeconds(pDelay);

            iTween.PunchScale(this.panOffline.gameObject, new Vector3(0.5f, 0.5f, 0), 1.5f);

            this.panWhyLoginPopup.delayIn = 0;
            if (!this.panWhyLoginPopup.gameObject.activeInHierarchy)
            {
                this.panWhyLoginPopup.SlideIn();
            }
        }
    }

    public void ShowLoginMenu()
    {
        // Opens the login and kids menu only when the complete version is owned; otherwise the
        // call does nothing.
        if (AccountManager.Instance.HasPurchasedCompleteVersion)
        {
            //Get the Dashboardcontroller then call the Set Current Menu function with the LoginAndKids Scene

            this.GetComponentInParent<DashboardController>().SetCurrentMenu(this.contentMenuLoginAndKids);
        }
        else
        {
        }
    }

    public void Logout()
    {
        // The logout request chain is started before the local account is cleared. The refresh
        // afterwards switches the panels to the offline state.
        RequestManager.Instance.RequestChain(null, RequestChainType.ChainAndLogOut);
        AccountManager.Instance.LogOut();
        this.contentMenuLoginAndKids.homeScreenCurrentKidPanel.SetActive(false);
        RefreshCurrentConnection();
    }
}
