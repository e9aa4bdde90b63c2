using UnityEngine;

public class DashboardController : MonoBehaviour
{
    public MenuEquation menuEquation;
    public ContentMenuMain mainMenu;
    public ContentMenuLoginAndKids loginAndKidsMenu;
    public AudioClip clickAudio;
    public CurrentKidWidget currentKidWidget;
    public AbstractContentMenu practiceMenu;
    public UISlide specificContentSlider;

    private bool practiceModeIsOpened;

    private bool practiceOnlyMode;

    //유니티 메뉴 컨트롤러
    private AbstractContentMenu currentMenu;

    void Start()
    {
#if (FINGERPRINTPLAY_SERVEUR_DEV || FINGERPRINTPLAY_SERVEUR_PREPROD || FINGERPRINTPLAY_SERVEUR_PROD)
        if (GameModeStateManager.FingerprintPlayBuild)
        {
            AccountManager.Instance.SetInApp(true);
            AccountManager.Instance.SaveUserData();
        }
#endif

        FullVersionIAP.Instance.AddRestorePurchaseCompletedObserver(Back);
    }

    void OnDestroy()
    {
        FullVersionIAP.Instance.RemoveRestorePurchaseCompletedObserver(Back);
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Back();
        }
    }

    public void RequestToOpenDashboard()
    {
        menuEquation.Show(ShowDashboardOnEquationSuccess);
    }

    //유니티 메인메뉴(대쉬보드) 보여주기
    private void ShowDashboardOnEquationSuccess()
    {
        bool firstTime = AccountManager.Instance.user.nbTimesEnteredDashboard == 0;
        AccountManager.Instance.user.nbTimesEnteredDashboard++;
        AccountManager.Instance.SaveUserData();

        GoogleAnalyticsSingleton.Instance.LogScreen("Dashboard");

        SetCurrentMenu(mainMenu);
        if (firstTime && !AccountManager.Instance.IsConnected())
        {
            mainMenu.ShowCreateAccountTipAfterDelay();
        }
        else if (!firstTime && !AccountManager.Instance.HasSeenRateUsPopup
#if (FINGERPRINTPLAY_SERVEUR_DEV || FINGERPRINTPLAY_SERVEUR_PREPROD || FINGERPRINTPLAY_SERVEUR_PROD)
                  && !GameModeStateManager.FingerprintPlayBuild
#endif
            )
        {
            StartCoroutine(mainMenu.ShowRateUsPopupAfterDelay());
        }
    }

    public void OpenPracticeMenu()
    {
        if (!practiceModeIsOpened)
        {
            GoogleAnalyticsSingleton.Instance.LogScreen("PracticeMenu");
            SetCurrentMenu(practiceMenu);
            practiceOnlyMode = true;
            practiceModeIsOpened = true;
        }
    }

    public void OpenPracticeMenuInstant()
    {
        if (!practiceModeIsOpened)
        {
            GoogleAnalyticsSingleton.Instance.LogScreen("PracticeMenu");
            specificContentSlider.animationDurationIn = 0;
            SetCurrentMenu(practiceMenu);
            practiceOnlyMode = true;
            practiceModeIsOpened = true;
        }
    }

    public void ShowDashboardToConnect()
    {
        SetCurrentMenu(mainMenu);
        StartCoroutine(mainMenu.ChangeKidAfterDelay(1f));
    }

    //유니티 콘텐츠 메뉴(해당되는 게임) 보여주기
    public void SetCurrentMenu(AbstractContentMenu pNewMenu)
    {
        if (currentMenu != null)
        {
            currentMenu.SetVisibility(false);
        }

        if (pNewMenu != null)
        {
            pNewMenu.SetVisibility(true);
        }

        currentMenu = pNewMenu;
    }

    public void Back()
    {

        if (practiceOnlyMode && currentMenu == practiceMenu)
        {
            specificContentSlider.animationDurationIn = 1;
            SetCurrentMenu(null);
            practiceModeIsOpened = false;
            practiceOnlyMode = false;
            currentKidWidget.Refresh();
        }
        
        if (currentMenu == mainMenu)
        {
            SetCurrentMenu(null);
            currentKidWidget.Refresh();
        }
        else if (currentMenu != null)
        {
            SetCurrentMenu(mainMenu);
        }
    }

    public void PlayClickSound()
    {
        SoundManager.Instance.PlaySound(clickAudio);
    }
}
