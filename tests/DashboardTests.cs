/*
 * The parents' dashboard: the multiplication gate, its main menu (connection, kid, links, rate-us),
 * the settings (language, music, reward frequency), the menus of the shared panel, the more-apps
 * icon and the feedback form.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Exercises the parents' dashboard through typed commands and reads the results back from
    /// scene objects, PlayerPrefs, the user data and the host's output lines. In that output,
    /// opened URLs appear as lines starting "OpenURL " and sounds as lines starting "Sound ".
    /// OpenDashboard passes the gate with a correct answer; Open taps a bottom-menu button and Back
    /// presses Escape, each followed by a wait for the transition. Several tests relaunch to check
    /// that a choice was saved and comes back.
    /// </summary>
    public class DashboardTests
    {
        /// <summary>
        /// Path prefixes for the home screen, the main menu and the shared panel.
        /// </summary>
        private const string Home = "Canvas/Home/", M = "Canvas/Dashboard/MainMenu/", S = "Canvas/Dashboard/SpecificContent/";

        private static GameObject Go(string path) { return Player.Commands.Find(path); }
        /// <summary>
        /// A null from Find counts as hidden, so a missing object makes On false instead of
        /// throwing.
        /// </summary>
        private static bool On(string path) { return Go(path) != null && Go(path).activeInHierarchy; }
        /// <summary>
        /// The language button shows the flag as a sprite; its name tells which language is active.
        /// </summary>
        private static string Flag() { return Go(Home + "LanguageButton").GetComponent<Image>().sprite.name; }
        private static string Txt(string path) { return Go(path).GetComponent<Text>().text; }
        private static string Tr(string id) { return TranslationManager.Instance.Translate(id); }
        /// <summary>
        /// Each host line starting with "OpenURL " yields a URL with its eight-character prefix
        /// removed, in the order the URLs were opened.
        /// </summary>
        private static List<string> Urls() { return Host.Output.Where(l => l.StartsWith("OpenURL ")).Select(l => l.Substring(8)).ToList(); }

        private static void OpenDashboard()
        {
            Play.Do("tap " + Home + "ParentsButton");
            Play.Answer();
            Play.Run(2.5f);
        }

        private static void Open(string button)
        {
            Play.Do("tap " + M + "Bottom/Normal/" + button);
            Play.Run(1f);
        }

        private static void Back()
        {
            Play.Do("key Escape");
            Play.Run(1.5f);
        }

        [Fact]
        public void GateOpensTheDashboardOnlyOnTheRightProduct()
        {
            Play.Launch();
            MenuEquation gate = Play.Find<MenuEquation>();
            // The keypad takes two digits: every question has a two-digit answer.
            for (int i = 0; i < 200; i++)
            {
                // Every Show(null) asks a new question. Two hundred draws check that each product
                // lies between 10 and 99.
                gate.Show(null);
                Assert.InRange(int.Parse(gate.txtNumber1.text) * int.Parse(gate.txtNumber2.text), 10, 99);
            }
            gate.Hide();
            Play.Run(1f);

            Play.Do("tap " + Home + "ParentsButton");
            // A wrong answer shows the error image and plays the failure sound.
            Play.Answer(false);
            Assert.True(gate.imgError.activeSelf);
            Assert.Contains("Sound Failure", Host.Output);
            // Two seconds later the error is gone, the popup is scaled to zero, and the dashboard
            // stayed closed.
            Play.Run(2f);
            Assert.False(gate.imgError.activeSelf);
            Assert.Equal(Vector3.zero, gate.popup.transform.localScale);
            Assert.False(On(M + "Top"));

            Play.Do("tap " + Home + "ParentsButton");
            Play.Run(1f);
            Assert.Equal(Vector3.one, gate.popup.transform.localScale);
            // Escape closes an open gate without answering it, so the dashboard stays closed.
            Play.Do("key Escape");
            Play.Run(1f);
            Assert.Equal(Vector3.zero, gate.popup.transform.localScale);
            Assert.False(On(M + "Top"));

            OpenDashboard();
            Assert.True(On(M + "Top") && On(M + "Bottom"));
            // Only the successful pass counts as an entry; the failed and cancelled attempts do
            // not.
            Assert.Equal(1, AccountManager.Instance.user.nbTimesEnteredDashboard);
        }

        [Fact]
        public void DashboardShowsConnectionKidLinksAndRateUsOnALaterVisit()
        {
            Play.Launch();
            OpenDashboard();
            Assert.True(On(M + "Top/Offline"));
            Assert.False(On(M + "Top/Online"));
            Assert.Equal(AccountManager.Instance.CurrentKid.FirstName, Txt(M + "Top/CurrentKid"));
            // The main menu holds three Ballon objects.
            Assert.Equal(3, Go(M + "AndroidBallons").GetComponentsInChildren<Ballon>().Length);
            // First visit: the create-account tip, no rate-us.
            Assert.True(On(M + "WhyLoginPopup"));
            Assert.False(On(M + "RateUsPopup/Panel"));
            // The links are tapped in this order, so the first three URLs are the configured ones
            // and the fourth is a mailto link.
            foreach (string link in new[] { "Facebook", "Twitter", "Blog", "Mail" })
            {
                Play.Do("tap " + M + "Bottom/Normal/" + link + "Button");
            }
            Assert.Equal(new[] { ContentMenuMain.facebookURL, ContentMenuMain.twitterURL, ContentMenuMain.blogURL }, Urls().Take(3));
            Assert.StartsWith("mailto:", Urls()[3]);
            // The close button hides the top menu after the 1.5-second transition.
            Play.Do("tap " + M + "Top/CloseButton");
            Play.Run(1.5f);
            Assert.False(On(M + "Top"));

            OpenDashboard();
            Play.Run(1f);
            // On the second visit the create-account tip is gone and the rate-us panel shows
            // instead.
            Assert.False(On(M + "WhyLoginPopup"));
            Assert.True(On(M + "RateUsPopup/Panel"));
            Play.Do("tap " + M + "RateUsPopup/Panel/RateButton");
            Assert.StartsWith("market://", Urls().Last());
            Back();
            // A single Escape closes both the rate-us panel and the dashboard.
            Assert.False(On(M + "RateUsPopup/Panel") || On(M + "Top"));

            // Seen once: not asked again.
            OpenDashboard();
            Play.Run(1f);
            Assert.False(On(M + "RateUsPopup/Panel"));
        }

        [Fact]
        public void CountryButtonTranslatesEveryTextSavesTheChoiceAndSwitchesTheVoice()
        {
            Play.Launch();
            Play.Run(0.5f);
            // The English label is kept so the switch back can be checked later.
            string english = Txt(Home + "ColorsButton/Text");
            Assert.Equal("Flag1", Flag());
            OpenDashboard();
            Open("SettingsButton");
            Play.Do("tap " + S + "Settings/Languages/fr");

            // Every visible text follows the new language: the panel title, the home buttons and
            // the main menu title.
            Assert.Equal(Tr("menuSettings"), Txt(S + "Title"));
            Assert.Equal(Tr("playColors"), Txt(Home + "ColorsButton/Text"));
            Assert.NotEqual(english, Txt(Home + "ColorsButton/Text"));
            Assert.Equal(Tr("dashboardTitle"), Txt(M + "Top/Title"));
            // The chosen language's button is fully opaque, while the others are drawn at 0.4
            // alpha.
            Assert.Equal(1f, Go(S + "Settings/Languages/fr").GetComponent<Button>().colors.normalColor.a);
            Assert.Equal(0.4f, Go(S + "Settings/Languages/en").GetComponent<Button>().colors.normalColor.a);
            Assert.Equal("Flag0", Flag());
            // The choice is stored both in PlayerPrefs under "Country" and in the user data.
            Assert.Equal("fr", PlayerPrefs.GetString("Country"));
            Assert.Equal("fr", AccountManager.Instance.user.currentLanguage);
            // The voice follows the language: the clip name is prefixed with "fr_".
            AudioDispatcher.Instance.DispatchShapeAudio(ShapeType.Square);
            Assert.Equal("Sound fr_shape_square", Host.Output.Last());

            Play.Relaunch();
            Play.Run(0.5f);
            // The French text survives the relaunch.
            Assert.Equal(Tr("playColors"), Txt(Home + "ColorsButton/Text"));
            // The flag switches back to the other language.
            Play.Do("tap " + Home + "LanguageButton");
            Assert.Equal(english, Txt(Home + "ColorsButton/Text"));
            Assert.Equal("Flag1", Flag());
        }

        [Fact]
        public void SettingsSaveMusicAndKeepTheRewardFrequencyWithinBounds()
        {
            Play.Launch();
            OpenDashboard();
            Open("SettingsButton");
            // never is the text the label shows at the maximum in place of a number.
            string plus = "tap " + S + "Settings/FrequencyPlus", minus = "tap " + S + "Settings/FrequencyMinus", label = S + "Settings/FrequencyLabel", never = ContentMenuSettings.PENGUIN_FREQUENCY_MAX_REPRESENTATION;
            // One tap on the toggle turns the music off in the user data.
            Play.Do("tap " + S + "Settings/MusicToggle");
            Assert.False(AccountManager.Instance.user.penguinMusic);
            // Twenty taps go past the lower bound, so the value stops at the minimum, which the
            // label shows as "1".
            for (int i = 0; i < 20; i++) Play.Do(minus);
            Assert.Equal(ContentMenuSettings.PENGUIN_FREQUENCY_MIN, AccountManager.Instance.user.levelsBetweenRewards);
            Assert.Equal("1", Txt(label));
            // Twenty taps up stop at the maximum, which the label shows as never.
            for (int i = 0; i < 20; i++) Play.Do(plus);
            Assert.Equal(ContentMenuSettings.PENGUIN_FREQUENCY_MAX, AccountManager.Instance.user.levelsBetweenRewards);
            Assert.Equal(never, Txt(label));
            // One step below the maximum, the label shows the number again: "15".
            Play.Do(minus);
            Assert.Equal("15", Txt(label));
            Play.Do(plus);
            Assert.Equal(never, Txt(label));

            Play.Relaunch();
            OpenDashboard();
            Open("SettingsButton");
            // After the relaunch both the music toggle and the frequency at the maximum come back.
            Assert.False(Go(S + "Settings/MusicToggle").GetComponent<Toggle>().isOn);
            Assert.Equal(never, Txt(label));
        }

        [Fact]
        public void PanelMenusShowTheirTitleAndWebMenusOpenTheirPageInTheCurrentLanguage()
        {
            Play.Launch();
            OpenDashboard();
            Open("PrivacyPolicyButton");
            // Before the switch, the privacy page opens in English.
            Assert.EndsWith("legal-en.html", Urls().Last());
            Back();
            Open("SettingsButton");
            Play.Do("tap " + S + "Settings/Languages/fr");
            Back();
            // Buttons and title keys are paired by index.
            string[] buttons = { "SettingsButton", "PracticeButton", "PrivacyPolicyButton", "MoreAppsButton", "SendFeedbackButton" };
            string[] titles = { "menuSettings", "menuPractice", "menuPrivacyPolicy", "menuMoreApps", "menuFeedback" };
            for (int i = 0; i < buttons.Length; i++)
            {
                Open(buttons[i]);
                Assert.Equal(Tr(titles[i]), Txt(S + "Title"));
                Back();
            }
            // The URLs are [0] the English legal page, [1] the French legal page opened in the
            // loop and [2] the French catalog from more apps. The other menus open no URL, so
            // there are three in all.
            Assert.EndsWith("legal-fr.html", Urls()[1]);
            Assert.Contains("/catalog/fr/", Urls()[2]);
            Assert.Equal(3, Urls().Count);
        }

        [Fact]
        public void MoreAppsIconFetchesCachesAndSlidesInThenOpensTheStoreBehindTheGate()
        {
            List<string> requests = new List<string>();
            try
            {
                // The callback runs on the server's side, so both it and the test lock the list.
                Play.Server.RequestLogged = (method, path, status) => { lock (requests) requests.Add(path); };
                Play.Launch();
                Play.Frames(1);
                Transform panel = Go(Home + "MoreApps").transform;
                Image icon = Go(Home + "MoreApps/Icon").GetComponent<Image>();
                // The panel starts off screen to the right of the screen's width.
                Assert.True(panel.position.x > Screen.width);
                Play.RunUntil(() => icon.sprite != null, 100f);
                Play.Run(1.5f);
                // After sliding in, the panel sits at x 960 + 850, checked to one decimal place.
                Assert.Equal(960f + 850f, panel.position.x, 1);
                // The fetched image is also written to the data folder as MoreApps.png.
                Assert.True(File.Exists(Path.Combine(Play.DataPath, "MoreApps.png")));

                Play.Do("tap " + Home + "MoreApps/Icon");
                // A wrong gate answer opens nothing.
                Play.Answer(false);
                Play.Run(2f);
                Assert.Empty(Urls());
                Play.Do("tap " + Home + "MoreApps/Icon");
                Play.Answer();
                Play.Run(2f);
                // A correct answer opens the store page for the app name.
                Assert.Equal(new[] { "market://details?id=" + AppSettings.appName }, Urls());

                // Next launch: the spot again, the image from the disk.
                lock (requests) requests.Clear();
                Play.Relaunch();
                Play.RunUntil(() => Go(Home + "MoreApps/Icon").GetComponent<Image>().sprite != null, 100f);
                lock (requests)
                {
                    // After the relaunch the spot is requested again, but the image comes from
                    // disk, so no image request is made.
                    Assert.Contains(requests, p => p.StartsWith("/embed/spot/"));
                    Assert.DoesNotContain(requests, p => p.StartsWith("/embed/image/"));
                }
            }
            finally
            {
                // Cleared in finally, so the callback and its list do not outlive this test.
                Play.Server.RequestLogged = null;
            }
        }

        [Fact]
        public void FeedbackNeedsAnEmailAndAMessageThenReachesTheServer()
        {
            Play.Launch();
            OpenDashboard();
            Open("SendFeedbackButton");
            Assert.Contains("Sound Click", Host.Output);
            // The send button lies horizontally inside the screen.
            Assert.InRange(Go(S + "SendFeedback/SendButton").transform.position.x, 0f, Screen.width);
            string form = S + "SendFeedback/Send/", send = "tap " + S + "SendFeedback/SendButton";
            Play.Do("type " + form + "Email parent");
            Play.Do(send);
            // "parent" is not accepted as an email, so the email error shows.
            Assert.True(On(form + "EmailError"));
            // One error at a time: a second try while it shows brings no other.
            Play.Do("type " + form + "Email parent@example.com");
            Play.Do(send);
            Assert.False(On(form + "FeedbackError"));
            // 3.5 seconds later the email error has gone away.
            Play.Run(3.5f);
            Assert.False(On(form + "EmailError"));

            // With a valid email and an empty message, only the message error shows.
            Play.Do(send);
            Assert.True(On(form + "FeedbackError"));
            Assert.False(On(form + "EmailError"));
            Play.Run(3.5f);

            Play.Do("type " + form + "Feedback Loves the penguins");
            Play.Do(send);
            // Once both fields are filled the form is sent, and the server records the email and
            // message pair.
            Play.RunUntil(() => On(S + "SendFeedback/Sent"), 100f);
            Assert.Contains(Play.Server.SupportMessages, m => m.Email == "parent@example.com" && m.Message == "Loves the penguins");
            Play.Run(1f);
            // A second after the Sent view appears, the form is hidden and the email field has
            // been emptied.
            Assert.False(On(S + "SendFeedback/Send"));
            Assert.Equal("", Go(form + "Email").GetComponent<InputField>().text);
        }
    }
}
