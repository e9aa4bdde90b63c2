/*
 * The main menu: the home screen (play buttons, practice, the parents' gate, the current kid, the
 * language flag, the more-apps icon, the buy button) on an overlay canvas, and the parents'
 * dashboard behind the multiplication gate: its main menu, the login and kids menu, and the
 * specific menus (settings, practice, privacy policy, more apps, feedback) in the shared sliding
 * panel. Each button calls the method the game's scripts offer for it.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using static Player.Build;

namespace Player
{
    public static class MainMenuBuilder
    {
        // Languages the settings offer (translation columns).
        private static readonly string[] languages = { "en", "fr" };
        /// <summary>
        /// This array runs parallel to languages: Settings reads entry i of both in one loop
        /// bounded by languages.Length. It must therefore be at least as long, and the same index
        /// must name the same language.
        /// </summary>
        private static readonly string[] languageIds = { "languageEnglish", "languageFrench" };

        /// <summary>
        /// The order of steps follows the arguments each step needs. The equation, kid editor, age
        /// gate and purchase popup come first because the home buttons and widgets take them. The
        /// specific menus come before DashboardMain, which links a button to each. The final Set
        /// calls come only once every referenced object exists.
        /// </summary>
        public static void Build()
        {
            GameObject camera = Go("MainCamera", null, typeof(Camera), typeof(AudioListener), typeof(BlurOptimized));
            camera.tag = "MainCamera";
            // The blur is added but switched off, so the menu starts sharp. The same component is
            // handed to PurchasePopup.
            camera.GetComponent<BlurOptimized>().enabled = false;
            Go("EventSystem", null, typeof(EventSystem));

            // The three scripts on this object receive their references through the Set calls at
            // the end of Build.
            GameObject menu = Go("Menu", null, typeof(MainMenuController), typeof(MainMenuInterface), typeof(SubscriptionButtonDisabler));
            MainMenuInterface mainInterface = menu.GetComponent<MainMenuInterface>();
            BlurOptimized blur = camera.GetComponent<BlurOptimized>();

            GameObject canvasGo = Ui("Canvas", null, 960f, 540f, 1920f, 1080f, typeof(Canvas));
            canvasGo.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
            Transform canvas = canvasGo.transform;
            // Later siblings of a UI canvas draw over earlier ones. The equation, kid editor, gate
            // and purchase popup are created after Home and Dashboard, so they cover both.
            Transform home = Ui("Home", canvas, 0f, 0f, 1920f, 1080f).transform;
            DashboardController dashboard = Ui("Dashboard", canvas, 0f, 0f, 1920f, 1080f, typeof(DashboardController)).GetComponent<DashboardController>();
            MenuEquation equation = Equation(canvas);
            KidNameEditor kidNameEditor = KidEditor(canvas);
            AgeVerification gate = AgeGate(canvas, equation);
            GameObject purchasePopup = PurchasePopup(canvas, gate, blur);

            // Home screen
            ButtonUi("ColorsButton", home, delegate () { mainInterface.GoToGameScene((int)GameModes.Colors); }, "playColors", -500f, 50f, 400f, 300f);
            ButtonUi("ShapesButton", home, delegate () { mainInterface.GoToGameScene((int)GameModes.Shapes); }, "playShapes", 0f, 50f, 400f, 300f);
            Button tunnel = ButtonUi("TunnelButton", home, delegate () { mainInterface.GoToGameScene((int)GameModes.Tunnel); }, "playTunnel", 500f, 50f, 400f, 300f);
            // The tunnel button starts disabled with its lock image on top. The button and the
            // lock are both handed to SubscriptionButtonDisabler at the end of Build.
            tunnel.interactable = false;
            GameObject tunnelLock = Off(Ui("Lock", tunnel.transform, 150f, 100f, 80f, 80f, typeof(Image)));
            // The buy button opens the age gate rather than the purchase popup. It is one of the
            // objects SubscriptionButtonDisabler receives.
            GameObject buy = Off(ButtonUi("BuyButton", home, delegate () { gate.gameObject.SetActive(true); }, "iapBuy", 0f, -250f, 500f, 100f).gameObject);
            ButtonUi("PracticeButton", home, dashboard.OpenPracticeMenu, "playPractice", -750f, -420f, 300f, 120f);
            ButtonUi("ParentsButton", home, dashboard.RequestToOpenDashboard, "parents", 800f, 440f, 200f, 100f);
            CurrentKidWidget kidWidget = KidWidget(home, equation, kidNameEditor, dashboard);
            LanguageFlag(home);
            MoreAppsIcon(home, equation);
            Scenery(home);
            // The close direction (0, -2) pushes the message down. It starts closed and is handed
            // to SubscriptionButtonDisabler as purchaseValidationUISlide.
            UISlide purchaseValidated = Slide(Ui("PurchaseValidated", home, 0f, -250f, 800f, 150f, typeof(Image)), 0f, -2f, true);
            Label("Text", purchaseValidated.transform, "purchaseValidated", 0f, 0f, 800f, 150f);
            // The message's Start (its observer) runs before the fade's, which puts it away.
            GameObject restored = Fade(Ui("RestoreMessage", home, 0f, 300f, 800f, 150f, typeof(Image), typeof(RestorePurchaseFeedbackMessage)), true);
            Label("Text", restored.transform, "restorePurchaseDone", 0f, 0f, 800f, 150f);

            // Dashboard
            Transform specific = Ui("SpecificContent", dashboard.transform, 0f, 0f, 1920f, 1080f, typeof(Image), typeof(SpecificContentMenuController)).transform;
            // The close direction (1, 0) pushes the shared panel out sideways. It starts closed,
            // and the same slide goes to both the dashboard and MainMenuController.
            UISlide specificSlide = Slide(specific.gameObject, 1f, 0f, true);
            Set(specific.GetComponent<SpecificContentMenuController>(), "uiSlide", specificSlide,
                "lblTitle", Label("Title", specific, "", 0f, 460f, 1000f, 100f).GetComponent<TranslatedText>());
            ButtonUi("BackButton", specific, dashboard.Back, "back", -820f, 460f, 200f, 100f);
            ContentMenuSettings settings = Settings(specific, mainInterface);
            ContentMenuShapeAndColor practice = Practice(specific);
            AbstractContentMenu privacy = SpecificMenu<ContentMenuPrivacyPolicy>(specific, "PrivacyPolicy", "menuPrivacyPolicy");
            AbstractContentMenu moreApps = SpecificMenu<ContentMenuMoreApps>(specific, "MoreApps", "menuMoreApps");
            ContentMenuSendFeedback feedback = Feedback(specific);
            // The home screen's kid widget is passed as a GameObject, so this menu can reach the
            // home panel from inside the dashboard.
            ContentMenuLoginAndKids loginAndKids = LoginAndKids(specific, dashboard, kidNameEditor, kidWidget.gameObject);
            // DashboardMain pairs menus[i] with a fixed name and text id by index and skips index
            // 3 on one panel. This order must therefore stay settings, practice, privacy, more
            // apps, feedback, and an array longer than five throws IndexOutOfRangeException.
            ContentMenuMain dashboardMain = DashboardMain(dashboard, loginAndKids,
                new AbstractContentMenu[] { settings, practice, privacy, moreApps, feedback });

            // The dashboard gets the practice menu and the shared slide directly, as well as the
            // main and login menus. This lets it jump to practice from the home screen's practice
            // button.
            Set(dashboard, "menuEquation", equation, "mainMenu", dashboardMain, "loginAndKidsMenu", loginAndKids,
                "clickAudio", Clip("Click"), "currentKidWidget", kidWidget, "practiceMenu", practice, "specificContentSlider", specificSlide);
            // With includeInactive set to true, buttons under inactive objects also get the click
            // sound, such as the specific menus and the fingerprint panel. Only buttons under
            // Dashboard are reached, and any created after this loop are missed.
            foreach (Button button in dashboard.GetComponentsInChildren<Button>(true))
            {
                button.onClick.AddListener(dashboard.PlayClickSound);
            }
            // MainMenuController receives the same shared slide and practice menu the dashboard
            // got.
            Set(menu.GetComponent<MainMenuController>(), "specifiqueMenuUISlide", specificSlide, "practiceContentMenu", practice);
            Set(mainInterface, "ageVerificationGate", gate, "inAppPurchasePopup", purchasePopup);
            // The buy button and the tunnel lock go in one array. The tunnel button and the
            // purchase message are passed separately.
            Set(menu.GetComponent<SubscriptionButtonDisabler>(), "objectsToDisabled", new GameObject[] { buy, tunnelLock },
                "purchaseValidationUISlide", purchaseValidated, "tunnelPlayButton", tunnel);
        }

        // ---- small parts

        private static UISlide Slide(GameObject go, float closeX, float closeY, bool closedAtStart)
        {
            // Both directions take 0.5 seconds. The direction sets where the panel goes when
            // closed. In this file, (0, -2) is used for pop-ups and messages, (0, 1) and (0, -1)
            // for the dashboard's top and bottom bars, and (1, 0) for the shared panel.
            UISlide slide = go.AddComponent<UISlide>();
            slide.slideCloseDirection = new Vector2(closeX, closeY);
            slide.closedAtStart = closedAtStart;
            slide.animationDurationIn = 0.5f;
            slide.animationDurationOut = 0.5f;
            return slide;
        }

        /// <summary>A full-panel container of the dashboard.</summary>
        private static Transform Panel(string name, Transform parent)
        {
            return Ui(name, parent, 0f, 0f, 1920f, 1080f).transform;
        }

        private static T SpecificMenu<T>(Transform specific, string name, string titleId) where T : AbstractSpecificContentMenu
        {
            // Each menu is offset 60 units down inside the shared panel and starts inactive
            // through Off. Its titleId and the panel's controller are stored on it, so the
            // controller's single title label can serve every menu.
            T menu = Off(Ui(name, specific, 0f, -60f, 1800f, 900f)).AddComponent<T>();
            Set(menu, "titleId", titleId, "specificContentMenuController", specific.GetComponent<SpecificContentMenuController>());
            return menu;
        }

        // ---- home

        private static CurrentKidWidget KidWidget(Transform home, MenuEquation equation, KidNameEditor editor, DashboardController dashboard)
        {
            // Left calls ChangeKid(false) and Right calls ChangeKid(true). The two arrow objects
            // are also stored on the widget as btnLeft and btnRight, separately from their
            // handlers.
            GameObject go = Ui("CurrentKid", home, -650f, 440f, 500f, 100f, typeof(Image));
            CurrentKidWidget widget = go.AddComponent<CurrentKidWidget>();
            Set(widget, "menuEquation", equation, "kidNameEditor", editor, "dashboardController", dashboard,
                "lblKid", Label("KidName", go.transform, null, 0f, 0f),
                "btnLeft", ButtonUi("Left", go.transform, delegate () { widget.ChangeKid(false); }, null, -200f, 0f, 80f, 80f).gameObject,
                "btnRight", ButtonUi("Right", go.transform, delegate () { widget.ChangeKid(true); }, null, 200f, 0f, 80f, 80f).gameObject);
            ButtonUi("Edit", go.transform, widget.EditKid, null, 300f, 0f, 80f, 80f);
            ButtonUi("Add", go.transform, widget.AddKid, null, 400f, 0f, 80f, 80f);
            return widget;
        }

        /// <summary>
        /// The home screen's scenery: an iceberg drifting in (gone when its drift ends), a spider that climbs its thread when tapped,
        /// and the home screen fitted to a notched wide screen (ScaleOnIPhoneX; nothing to scale or swap).
        /// </summary>
        private static void Scenery(Transform home)
        {
            GameObject iceberg = Ui("Iceberg", home, -1000f, -300f, 400f, 200f, typeof(Image), typeof(IcebergMovement), typeof(DestroyAfterDelay));
            // SetAsFirstSibling moves the iceberg behind every other home element. It is removed
            // by DestroyAfterDelay after 10 seconds.
            iceberg.transform.SetAsFirstSibling();
            iceberg.GetComponent<DestroyAfterDelay>().delay = 10f;
            // The thread starts closed. The spider's button calls MoveUp and then fades the thread
            // in over 0.25 seconds, in the order the listeners were added.
            UIImageFade thread = Ui("Thread", home, -880f, 350f, 10f, 300f, typeof(Image), typeof(UIImageFade)).GetComponent<UIImageFade>();
            thread.closedAtStart = true;
            GameObject go = Ui("Spider", home, -880f, 100f, 120f, 120f, typeof(Image), typeof(AudioSource), typeof(SpiderScript), typeof(Button));
            SpiderScript spider = Set(go.GetComponent<SpiderScript>(), "_slideUpClip", Clip("SpiderUp"), "_slideDownClip", Clip("SpiderDown"));
            go.GetComponent<Button>().onClick.AddListener(spider.MoveUp);
            go.GetComponent<Button>().onClick.AddListener(delegate () { thread.FadeIn(0.25f); });
            // One empty array fills all three object fields, and the scale factors are empty too.
            GameObject[] none = new GameObject[0];
            Set(home.gameObject.AddComponent<ScaleOnIPhoneX>(), "m_scaleFactors", new Vector3[0], "m_objectsToScale", none, "m_objectToDisable", none, "m_objectToEnable", none);
        }

        private static void LanguageFlag(Transform home)
        {
            // The button's own Image is the current-language image, and a shadow Image sits 5
            // units below it. The flag sprites and the flag shadow sprites come as two separate
            // sets.
            GameObject go = Ui("LanguageButton", home, 850f, -440f, 120f, 120f, typeof(Image), typeof(Button));
            LangueToggler toggler = go.AddComponent<LangueToggler>();
            go.GetComponent<Button>().onClick.AddListener(toggler.ToggleLanguage);
            Set(toggler, "currentLanguageImage", go.GetComponent<Image>(),
                "currentLanguageImageShadow", Ui("Shadow", go.transform, 0f, -5f, 120f, 120f, typeof(Image)).GetComponent<Image>(),
                "flagImage", SpriteArts("Flag", 21), "flagShadowImage", SpriteArts("FlagShadow", 21));
        }

        private static void MoreAppsIcon(Transform home, MenuEquation equation)
        {
            // The icon sits inside its own panel. The component gets that panel as parentPanel,
            // separately from the button it sits on.
            GameObject panel = Ui("MoreApps", home, 850f, -250f, 200f, 200f);
            GameObject icon = Ui("Icon", panel.transform, 0f, 0f, 200f, 200f, typeof(Image), typeof(Button));
            MoreAppsIcon moreApps = icon.AddComponent<MoreAppsIcon>();
            icon.GetComponent<Button>().onClick.AddListener(moreApps.OpenAppStoreUrl);
            Set(moreApps, "parentPanel", panel, "menuEquation", equation);
        }

        private static KidNameEditor KidEditor(Transform canvas)
        {
            // The editor object also works as its own fade, the same way RestoreMessage does.
            GameObject go = Fade(Ui("KidNameEditor", canvas, 0f, 0f, 1200f, 700f, typeof(Image)), true);
            KidNameEditor editor = go.AddComponent<KidNameEditor>();
            Label("Title", go.transform, "kidNamePlaceholder", 0f, 250f, 1000f, 80f);
            UISlide confirm = Slide(Ui("ConfirmDelete", go.transform, 0f, 0f, 1000f, 500f, typeof(Image)), 0f, -2f, true);
            // Both the Delete button and Yes show the "delete" text. Delete only opens the
            // confirmation, and Yes calls DeleteConfirmed.
            Set(editor, "txtKidName", InputUi("Name", go.transform, 0f, 100f),
                "btnDelete", ButtonUi("Delete", go.transform, editor.Delete, "delete", -300f, -200f).gameObject,
                "panConfirmDelete", confirm,
                "lblDelete", Label("Text", confirm.transform, null, 0f, 100f, 900f, 100f));
            ButtonUi("Yes", confirm.transform, editor.DeleteConfirmed, "delete", -200f, -100f);
            ButtonUi("No", confirm.transform, editor.DeleteCanceled, "cancel", 200f, -100f);
            ButtonUi("Validate", go.transform, editor.Validate, "ok", 300f, -200f);
            ButtonUi("Cancel", go.transform, editor.Hide, "cancel", 0f, -200f);
            // Validate and Cancel were created after the confirmation panel and would draw over
            // it. Moving it last puts it on top of them.
            confirm.transform.SetAsLastSibling();
            return editor;
        }

        private static GameObject PurchasePopup(Transform canvas, AgeVerification gate, BlurOptimized blur)
        {
            // The popup has its own Canvas and Animator and starts inactive. MainMenuInterface
            // receives it as inAppPurchasePopup.
            GameObject go = Off(Ui("InAppPurchasePopup", canvas, 0f, 0f, 1920f, 1080f, typeof(Canvas), typeof(Image), typeof(Animator)));
            InAppPurchasePopup popup = go.AddComponent<InAppPurchasePopup>();
            Label("Title", go.transform, "iapTitle", 0f, 350f, 1200f, 100f);
            Set(popup, "animator", go.GetComponent<Animator>(), "blurManager", PopupClips(go, blur),
                "priceText", Label("Price", go.transform, null, 0f, 0f),
                "badConnectionMessage", Label("BadConnection", go.transform, "iapBadConnection", 0f, 150f, 1200f, 100f).gameObject,
                "IAPMessage", Label("IAPMessage", go.transform, "iapMessage", 0f, 150f, 1200f, 100f).gameObject,
                "clickAudio", Clip("Click"), "ageVerificationGate", gate);
            // Buy, Retry and Close get PlayClickSound as a second listener after their action.
            // Restore gets no click sound.
            ButtonUi("Buy", go.transform, popup.TryAndBuy, "iapBuy", 0f, -200f, 400f, 120f).onClick.AddListener(popup.PlayClickSound);
            ButtonUi("Retry", go.transform, popup.Retry, "iapRetry", 0f, -350f, 300f, 100f).onClick.AddListener(popup.PlayClickSound);
            ButtonUi("Close", go.transform, popup.CloseButton, "close", 850f, 450f, 100f, 100f).onClick.AddListener(popup.PlayClickSound);
            // The delegate reads FullVersionIAP.Instance when clicked, not when the scene is
            // built.
            ButtonUi("Restore", go.transform, delegate () { FullVersionIAP.Instance.RestorePurchases(); }, "restorePurchase", -600f, -400f, 400f, 100f);
            return go;
        }

        // ---- dashboard

        private static ContentMenuMain DashboardMain(DashboardController dashboard, ContentMenuLoginAndKids loginAndKids, AbstractContentMenu[] menus)
        {
            // Active at load, as the panels below close themselves only during the scene's first frame.
            GameObject go = Ui("MainMenu", dashboard.transform, 0f, 0f, 1920f, 1080f);
            ContentMenuMain main = go.AddComponent<ContentMenuMain>();
            // This delegate is shared by the Offline panel's login button and the why-login
            // popup's login button. Both open the login and kids menu through the dashboard.
            UnityEngine.Events.UnityAction toLogin = delegate () { dashboard.SetCurrentMenu(loginAndKids); };

            // The top bar closes upward (0, 1) and the bottom bar downward (0, -1). Both start
            // closed.
            UISlide top = Slide(Ui("Top", go.transform, 0f, 390f, 1920f, 300f), 0f, 1f, true);
            Label("Title", top.transform, "dashboardTitle", -300f, 70f, 600f, 80f);
            ButtonUi("CloseButton", top.transform, dashboard.Back, "back", -820f, 70f, 200f, 100f);
            // The Online and Offline panels share one rectangle and are both active here. They are
            // stored on main as panOnline and panOffline.
            GameObject online = Ui("Online", top.transform, 300f, 50f, 1000f, 200f);
            Label("Connected", online.transform, "connectedAs", 0f, 50f, 800f, 60f);
            Text email = Label("Email", online.transform, null, 0f, -20f, 800f, 60f);
            ButtonUi("LogoutButton", online.transform, main.Logout, "logout", 400f, -20f);
            GameObject offline = Ui("Offline", top.transform, 300f, 50f, 1000f, 200f);
            Label("Text", offline.transform, "notConnected", 0f, 50f, 800f, 60f);
            ButtonUi("LoginButton", offline.transform, toLogin, "login", 0f, -40f);
            Label("CurrentKidLabel", top.transform, "currentKid", -600f, -60f);
            Text kid = Label("CurrentKid", top.transform, null, -300f, -60f);
            // The switch and add buttons share a position and the same ChangeKid handler. Both are
            // stored on main as btnSwitchKid and btnAddKid.
            GameObject switchKid = ButtonUi("SwitchKidButton", top.transform, main.ChangeKid, "switchKid", 0f, -60f).gameObject;
            GameObject addKid = ButtonUi("AddKidButton", top.transform, main.ChangeKid, "addKid", 0f, -60f).gameObject;

            UISlide bottom = Slide(Ui("Bottom", go.transform, 0f, -390f, 1920f, 300f), 0f, -1f, true);
            GameObject normal = Ui("Normal", bottom.transform, 0f, 0f, 1920f, 300f);
            // The fingerprint panel copies the normal panel's rectangle but starts inactive. Main
            // receives both panels.
            GameObject fingerprint = Off(Ui("Fingerprint", bottom.transform, 0f, 0f, 1920f, 300f));
            string[] names = { "SettingsButton", "PracticeButton", "PrivacyPolicyButton", "MoreAppsButton", "SendFeedbackButton" };
            string[] ids = { "settings", "menuPractice", "privacyPolicy", "moreApps", "feedback" };
            // The x position is -760 + 380 * i: -760, -380, 0, 380 and 760. With buttons 340 wide,
            // that leaves a 40-unit gap between them.
            for (int i = 0; i < menus.Length; i++)
            {
                // target is declared inside the loop body, so each delegate captures its own menu.
                // A delegate capturing i would read its final value instead.
                AbstractContentMenu target = menus[i];
                ButtonUi(names[i], normal.transform, delegate () { dashboard.SetCurrentMenu(target); }, ids[i], -760f + 380f * i, 40f, 340f, 100f);
                // Index 3 is the more-apps menu in the order Build passes. The fingerprint panel
                // gets the other four buttons at the same positions, which leaves a gap at x =
                // 380.
                if (i != 3)
                {
                    ButtonUi(names[i], fingerprint.transform, delegate () { dashboard.SetCurrentMenu(target); }, ids[i], -760f + 380f * i, 40f, 340f, 100f);
                }
            }
            Label("FollowUs", normal.transform, "followUs", -550f, -90f);
            ButtonUi("FacebookButton", normal.transform, main.GoFacebook, null, -300f, -90f, 100f, 100f);
            ButtonUi("TwitterButton", normal.transform, main.GoTwitter, null, -150f, -90f, 100f, 100f);
            ButtonUi("BlogButton", normal.transform, main.GoBlog, null, 0f, -90f, 100f, 100f);
            ButtonUi("MailButton", normal.transform, main.GoMail, null, 150f, -90f, 100f, 100f);
            ButtonUi("RateUsButton", normal.transform, main.ShowRateUsPopup, "rateUs", 350f, -90f, 200f, 100f);

            UISlide whyLogin = Slide(Ui("WhyLoginPopup", go.transform, 0f, 0f, 1000f, 500f, typeof(Image)), 0f, -2f, true);
            Label("Text", whyLogin.transform, "whyLogin", 0f, 100f, 900f, 200f);
            ButtonUi("LoginButton", whyLogin.transform, toLogin, "login", -200f, -150f);
            // Later only slides the popup out; it does not touch the top or bottom bars.
            ButtonUi("LaterButton", whyLogin.transform, whyLogin.SlideOut, "later", 200f, -150f);

            // Set returns its first argument, so the Apple balloons' DisableForPlatform can be set
            // to disable on Android and still yield its GameObject. The Android fingerprint
            // balloons start inactive.
            Set(main, "panTop", top, "panBottom", bottom, "panWhyLoginPopup", whyLogin, "panOnline", online, "panOffline", offline,
                "lblEmailConnected", email, "lblCurrentKid", kid, "btnSwitchKid", switchKid, "btnAddKid", addKid,
                "contentMenuLoginAndKids", loginAndKids, "rateUsPopup", RateUs(go.transform, main),
                "appleBallons", Set(Ballons("AppleBallons", go.transform).AddComponent<DisableForPlatform>(), "disableIfAndroid", true).gameObject, "androidBallons", Ballons("AndroidBallons", go.transform),
                "androidFingerprintBallons", Off(Ballons("AndroidFingerprintBallons", go.transform)),
                "bottomPanelNormal", normal, "bottomPanelFingerprint", fingerprint);
            return main;
        }

        private static GameObject Ballons(string name, Transform parent)
        {
            GameObject go = Ui(name, parent, 0f, 0f, 1920f, 1080f);
            // This makes three balloons at x = -700, 0 and 700, all 200 up and all inactive at
            // start.
            for (int i = 0; i < 3; i++)
            {
                Off(Ui("Ballon", go.transform, -700f + 700f * i, 200f, 150f, 200f, typeof(Image), typeof(Ballon)));
            }
            return go;
        }

        private static RateUsPopup RateUs(Transform parent, ContentMenuMain main)
        {
            GameObject go = Ui("RateUsPopup", parent, 0f, 0f, 1920f, 1080f);
            RateUsPopup rateUs = go.AddComponent<RateUsPopup>();
            // The full-screen click-out layer is a fade. Tapping it hides the popup the same way
            // Later does, by setting IsVisible to false.
            GameObject clickOut = Fade(Ui("ClickOut", go.transform, 0f, 0f, 1920f, 1080f, typeof(Image), typeof(Button)), true);
            clickOut.GetComponent<Button>().onClick.AddListener(delegate () { rateUs.IsVisible = false; });
            UISlide panel = Slide(Ui("Panel", go.transform, 0f, 0f, 1000f, 500f, typeof(Image)), 0f, -2f, true);
            Label("Text", panel.transform, "rateUsTitle", 0f, 100f, 900f, 200f);
            ButtonUi("RateButton", panel.transform, main.GoRateUs, "rateUs", -200f, -150f);
            ButtonUi("LaterButton", panel.transform, delegate () { rateUs.IsVisible = false; }, "later", 200f, -150f);
            // Fade leaves a UIFade on the click-out object, which is what panClickOut receives.
            Set(rateUs, "panClickOut", clickOut.GetComponent<UIFade>(), "panRateUs", panel);
            return rateUs;
        }

        private static ContentMenuSettings Settings(Transform specific, MainMenuInterface mainInterface)
        {
            ContentMenuSettings settings = SpecificMenu<ContentMenuSettings>(specific, "Settings", "menuSettings");
            Transform t = settings.transform;
            Label("Music", t, "settingsPenguinMusic", -500f, 300f);
            GameObject music = Ui("MusicToggle", t, -200f, 300f, 100f, 100f, typeof(Image));
            // The button reads the toggle before it flips: the setting takes the value the toggle is about to show.
            music.AddComponent<Button>().onClick.AddListener(settings.OnPenguinMusicSettingPressed);
            Toggle toggle = music.AddComponent<Toggle>();
            Label("Language", t, "settingsLanguage", -500f, 150f);
            Transform flags = Ui("Languages", t, 200f, 150f, 1300f, 100f).transform;
            for (int i = 0; i < languages.Length; i++)
            {
                // The x position is -300 + 600 * i, so English sits at -300 and French at 300.
                // With flags 500 wide, that leaves a 100-unit gap.
                GameObject flag = Ui(languages[i], flags, -300f + 600f * i, 0f, 500f, 90f, typeof(Image), typeof(Button), typeof(CountryButton));
                Label("Text", flag.transform, languageIds[i], 0f, 0f, 500f, 90f);
                // Each flag's CountryButton holds the language code from languages, and its text
                // comes from the matching languageIds entry.
                CountryButton country = Set(flag.GetComponent<CountryButton>(), "menuSettings", settings, "countryCode", languages[i]);
                flag.GetComponent<Button>().onClick.AddListener(country.SelectCountry);
            }
            Label("PenguinFrequency", t, "settingsPenguinFrequency", -500f, 0f);
            ButtonUi("FrequencyMinus", t, settings.DecrementPenguinFrequency, null, -200f, 0f, 100f, 100f);
            // The frequency label has no text id. It is handed to settings as
            // penguinFrequencyLabel, between the minus and plus buttons.
            Text frequency = Label("FrequencyLabel", t, null, 0f, 0f, 150f, 100f);
            ButtonUi("FrequencyPlus", t, settings.IncrementPenguinFrequency, null, 200f, 0f, 100f, 100f);
            // Reset progress goes through MainMenuInterface, and restore goes through
            // FullVersionIAP, not through the settings menu.
            ButtonUi("ResetProgressButton", t, mainInterface.ResetProgress, "resetProgress", -300f, -200f, 400f, 100f);
            ButtonUi("RestorePurchasesButton", t, delegate () { FullVersionIAP.Instance.RestorePurchases(); }, "restorePurchase", 300f, -200f, 400f, 100f);
            Set(settings, "chkMusic", toggle, "penguinFrequencyLabel", frequency);
            return settings;
        }

        private static ContentMenuShapeAndColor Practice(Transform specific)
        {
            ContentMenuShapeAndColor practice = SpecificMenu<ContentMenuShapeAndColor>(specific, "ShapeAndColor", "menuPractice");
            Transform t = practice.transform;
            Button colorsTab = ButtonUi("ColorsTab", t, practice.SwitchToColorSection, "practiceColors", -200f, 380f, 350f, 100f);
            Button shapesTab = ButtonUi("ShapesTab", t, practice.SwitchToShapeSection, "practiceShapes", 200f, 380f, 350f, 100f);
            // Both sections share one rectangle. Shapes starts visible and Colors starts inactive.
            GameObject shapes = Ui("Shapes", t, 0f, -60f, 1800f, 760f);
            GameObject colors = Off(Ui("Colors", t, 0f, -60f, 1800f, 760f));
            // sectionButtons lists the colours tab first and the shapes tab second. Each section
            // gets its own container as a child.
            Set(practice, "sectionButtons", new GameObject[] { colorsTab.gameObject, shapesTab.gameObject },
                "notionPrefab", NotionCard(),
                "shapeNotionIcons", SpriteArts("ShapeIcon", 11), "colorNotionIcons", SpriteArts("ColorIcon", 11),
                "shapeConceptSection", shapes, "colorConceptSection", colors,
                "shapeConceptContainer", Ui("Container", shapes.transform, 0f, 0f, 1800f, 760f),
                "colorConceptContainer", Ui("Container", colors.transform, 0f, 0f, 1800f, 760f));
            return practice;
        }

        /// <summary>The practice card ContentMenuShapeAndColor clones for each shape and colour.</summary>
        private static GameObject NotionCard()
        {
            // The card is built once under PrefabRoot rather than the canvas. Its locked text and
            // locked icon start inactive, while the title and acquisition text and icon start
            // active.
            GameObject card = Ui("Notion", PrefabRoot(), 0f, 0f, 300f, 300f, typeof(Image), typeof(Button), typeof(ShapeAndColorNotion));
            Transform t = card.transform;
            Text title = Label("Title", t, "", 0f, 100f);
            GameObject acquisitionIcon = Ui("AcquisitionIcon", t, -100f, -60f, 40f, 40f, typeof(Image));
            Text acquisition = Label("Acquisition", t, "", 40f, -60f, 200f, 40f);
            // The play button is created with no action. The button itself goes to
            // ShapeAndColorNotion as notionButton.
            Set(card.GetComponent<ShapeAndColorNotion>(),
                "notionButton", ButtonUi("PlayButton", t, null, null, 0f, -110f, 200f, 60f),
                "notionIcon", Ui("Icon", t, 0f, 0f, 150f, 150f, typeof(Image)).GetComponent<Image>(),
                "notionTitleText", title.GetComponent<TranslatedText>(),
                "notioncAcquisitionIcon", acquisitionIcon.GetComponent<Image>(),
                "acquisitionText", acquisition.GetComponent<TranslatedText>(),
                "notionTitleGO", title.gameObject,
                "unlockedTextGO", acquisition.gameObject,
                "unlockedIconGO", acquisitionIcon,
                "lockedTextGO", Off(Label("Locked", t, "locked", 0f, -60f, 200f, 40f).gameObject),
                "lockedIconGO", Off(Ui("LockedIcon", t, 100f, 100f, 60f, 60f, typeof(Image))),
                "lockedMaterial", MaterialArt("Locked"));
            return card;
        }

        private static ContentMenuSendFeedback Feedback(Transform specific)
        {
            ContentMenuSendFeedback feedback = SpecificMenu<ContentMenuSendFeedback>(specific, "SendFeedback", "menuFeedback");
            Transform t = feedback.transform;
            // Send and Sent share one rectangle and are both fades. Sent also starts inactive.
            GameObject send = Fade(Ui("Send", t, 0f, 0f, 1800f, 900f), false);
            Label("EmailLabel", send.transform, "feedbackEmail", -600f, 300f);
            Label("PhoneLabel", send.transform, "feedbackPhone", -600f, 180f);
            Label("FeedbackLabel", send.transform, "feedbackMessage", -600f, 60f);
            GameObject sent = Off(Fade(Ui("Sent", t, 0f, 0f, 1800f, 900f), false));
            Label("Text", sent.transform, "feedbackSent", 0f, 0f, 1000f, 100f);
            // The send button slides down (0, -2) but starts open, and isLocal is set on its
            // slide.
            UISlide sendButton = Slide(ButtonUi("SendButton", t, feedback.SendFeedback, "feedbackSend", 0f, -380f, 300f, 100f).gameObject, 0f, -2f, false);
            sendButton.isLocal = true;
            // The two error labels go in as GameObjects under the fields imgCoordError and
            // imgFeedbackError. The three inputs sit on the Send pane.
            Set(feedback, "panSend", send.GetComponent<UIFade>(), "panSent", sent.GetComponent<UIFade>(), "btnSend", sendButton,
                "txtEmail", InputUi("Email", send.transform, 100f, 300f),
                "txtPhone", InputUi("Phone", send.transform, 100f, 180f),
                "txtFeedback", InputUi("Feedback", send.transform, 100f, -50f, 1000f, 300f),
                "imgCoordError", Label("EmailError", send.transform, "feedbackErrorEmail", 700f, 300f).gameObject,
                "imgFeedbackError", Label("FeedbackError", send.transform, "feedbackErrorMessage", 700f, 60f).gameObject);
            return feedback;
        }

        private static ContentMenuLoginAndKids LoginAndKids(Transform specific, DashboardController dashboard, KidNameEditor editor, GameObject kidWidget)
        {
            ContentMenuLoginAndKids menu = SpecificMenu<ContentMenuLoginAndKids>(specific, "LoginAndKids", "menuLoginAndKids");
            // The Login and Kids panes share one rectangle and are both active here. The menu
            // receives each as panLogin and panKids.
            Transform login = Ui("Login", menu.transform, 0f, 0f, 1800f, 900f).transform;
            Label("Title", login, "loginTitle", 0f, 380f, 1000f, 80f);
            Label("EmailLabel", login, "email", -600f, 250f);
            Label("PasswordLabel", login, "password", -600f, 120f);
            ButtonUi("LoginButton", login, menu.Login, "login", 0f, -50f, 300f, 100f);
            ButtonUi("ForgotPasswordButton", login, menu.ForgotPassword, "forgotPassword", 0f, -200f, 400f, 100f);

            GameObject kids = Ui("Kids", menu.transform, 0f, 0f, 1800f, 900f);
            KidManagement management = kids.AddComponent<KidManagement>();
            Label("Title", kids.transform, "kidsTitle", -500f, 350f, 600f, 80f);
            InputField search = InputUi("Search", kids.transform, 0f, 350f);
            // The listener ignores the typed text. RefreshSearchFilter gets the field through
            // txtSearchField, which is set below.
            search.onValueChanged.AddListener(delegate (string text) { management.RefreshSearchFilter(); });
            ButtonUi("AddKidButton", kids.transform, management.CreateNewKid, "addKid", 600f, 350f, 300f, 100f);
            // kidNameItemPrefab gets the Transform KidItem returns. The Content object's Transform
            // is the container for the list.
            Set(management, "kidNameItemPrefab", KidItem(), "content", Ui("Content", kids.transform, 0f, -100f, 1600f, 700f).transform,
                "kidNameEditor", editor, "dashboardController", dashboard, "txtSearchField", search);

            Set(menu, "panLogin", login.gameObject, "panKids", kids, "homeScreenCurrentKidPanel", kidWidget,
                "txtEmail", InputUi("Email", login, 100f, 250f),
                "txtPassword", InputUi("Password", login, 100f, 120f),
                "lblMessage", Label("Message", login, null, 0f, -330f, 1200f, 80f));
            return menu;
        }

        /// <summary>The line of the kids' list KidManagement clones for each kid.</summary>
        private static Transform KidItem()
        {
            GameObject go = Ui("KidNameItem", PrefabRoot(), 0f, 0f, 800f, 100f, typeof(Image), typeof(KidNameItem));
            KidNameItem item = go.GetComponent<KidNameItem>();
            // The edit button's Image also goes to the item as imgEdit. The row's own Image is its
            // background.
            Button edit = ButtonUi("Edit", go.transform, item.EditKid, null, 350f, 0f, 80f, 80f);
            Set(item, "imgBackground", go.GetComponent<Image>(),
                "imgKid", Ui("Picture", go.transform, -350f, 0f, 80f, 80f, typeof(Image)).GetComponent<Image>(),
                "imgEdit", edit.GetComponent<Image>(),
                "lblKidName", Label("Name", go.transform, null, 0f, 0f, 500f, 80f));
            return go.transform;
        }
    }
}
