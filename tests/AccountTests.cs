/*
 * Accounts and kids with the account server stand-in: login from the dashboard, the kids' list and
 * the home screen's kid widget, the fetch at launch, logout, the events' stores and the request
 * layer's other calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Drives the game through typed UI commands and checks both sides. On the client it reads the
    /// singletons and the saved user data; on the in-process account server it reads accounts,
    /// kids, events and mails through Play.Server. Most tests begin with Start, which launches,
    /// opens the dashboard behind the multiplication gate and logs in with password "pw". Changes
    /// that depend on server replies are awaited with Settle, which waits for a condition and then
    /// for the request queue to stay empty. Send turns a callback-style RequestManager call into a
    /// returned ResponseRequest, so a test can inspect success and error directly.
    /// </summary>
    public class AccountTests
    {
        /// <summary>
        /// Hierarchy paths used as prefixes for the typed commands. The ones ending in a slash get
        /// a child name appended; Back is a complete path.
        /// </summary>
        private const string Login = "Canvas/Dashboard/SpecificContent/LoginAndKids/Login/";
        private const string List = "Canvas/Dashboard/SpecificContent/LoginAndKids/Kids/";
        private const string Editor = "Canvas/KidNameEditor/";
        private const string Widget = "Canvas/Home/CurrentKid/";
        private const string Top = "Canvas/Dashboard/MainMenu/Top/";
        private const string Back = "Canvas/Dashboard/SpecificContent/BackButton";

        /// <summary>
        /// Each read goes through Instance rather than a stored reference, so the tests always
        /// reach whatever instance the game currently holds.
        /// </summary>
        private static AccountManager Account { get { return AccountManager.Instance; } }
        private static RequestManager Requests { get { return RequestManager.Instance; } }

        [Fact]
        public void LoginFromTheDashboardSavesTheTokenAndSendsTheLocalKidWithItsStoredEvents()
        {
            Play.Launch();
            Requests.RequestEventLaunchGame(null); // logged out: stored for the login
            OpenLogin();
            ContentMenuLoginAndKids menu = Play.Find<ContentMenuLoginAndKids>();
            LogIn("ann@example.com", "pw");
            // The token held in memory must equal the one written to the user data file, which is
            // read back through Saved.
            Assert.Equal(Account.TokenAccount(), Saved().token);
            // Login sends the kid created locally at launch. The server account ends up with
            // exactly one kid, named "Kid", and that kid's server id becomes the client's current
            // kid id.
            Server.Kid kid = Kids("ann@example.com").Single();
            Assert.Equal(("Kid", kid.Id), (kid.FirstName, Account.CurrentKid.id));
            // The launch event queued while logged out reaches the server exactly once, under this
            // account.
            Assert.Single(Events("ann@example.com", "launch"));
            // After the login has sent it, no pending not-logged-in kid request is left behind.
            Assert.Null(NonLoggedRequestManager.Instance.GetNonLoggedInKidRequest());
            Assert.True(menu.homeScreenCurrentKidPanel.activeSelf);
            // Back leaves the list for the main menu, whose Online panel then shows the account's
            // email.
            Tap(Back, 1.5f);
            Assert.Contains("Email \"ann@example.com\"", Play.Do("show " + Top + "Online"));
        }

        [Fact]
        public void KidListCreatesRenamesFiltersSelectsAndDeletesKidsOnTheServer()
        {
            string mail = "ben@example.com";
            Start(mail);
            Tap(List + "AddKidButton");
            Name("A");
            // Gives the editor a second to react, so the check below sees it still open after the
            // refusal.
            Play.Run(1);
            Assert.True(Play.Find<KidNameEditor>() != null && Account.user.kids.Count == 1); // one letter: refused
            Name("Lea");
            // Waits until the server holds the login's kid plus Lea. Lea's server id is kept to
            // prove that the rename changes the same kid instead of adding a new one.
            Settle(() => Kids(mail).Count == 2);
            string lea = Kids(mail).Single(k => k.FirstName == "Lea").Id;
            // Item resolves the row's path from its label; Edit is a child button of that row.
            Tap(Item("Lea") + "/Edit");
            Name("Leah");
            Settle(() => Kids(mail).Any(k => k.FirstName == "Leah" && k.Id == lea));

            // Searching "le" leaves only Leah. GetComponentsInChildren skips inactive objects by
            // default, so rows hidden by the filter are not counted.
            Play.Do("type " + List + "Search le");
            Assert.Equal(new[] { "Leah" }, Play.Find<KidManagement>().content.GetComponentsInChildren<KidNameItem>().Select(i => i.lblKidName.text));
            // Clearing the search shows every row again before Leah is tapped.
            Play.Do("type " + List + "Search ");
            Tap(Item("Leah"));
            Settle();
            Assert.Equal("Leah", Saved().currentKid.firstname);
            // Selecting a kid that already has a server id must not send it again as a new kid.
            Assert.Equal(2, Kids(mail).Count); // the selected kid is not created twice

            // The top menu's switch-kid button reopens the list, where the login's kid is edited.
            Tap(Top + "SwitchKidButton", 1.5f);
            Tap(Item("Kid") + "/Edit");
            Tap(Editor + "Delete");
            // The first delete is cancelled with No, so only the second one, confirmed with Yes,
            // may remove the kid.
            Tap(Editor + "ConfirmDelete/No");
            Tap(Editor + "Delete");
            Tap(Editor + "ConfirmDelete/Yes");
            Settle(() => Kids(mail).Count == 1);
            Assert.Equal("Leah", Kids(mail).Single().FirstName);
            // The client's own list must agree with the server once the deletion has settled.
            Assert.Equal(new[] { "Leah" }, Account.ListKids(false).Select(k => k.firstname));
        }

        [Fact]
        public void CurrentKidWidgetAddsRenamesSwitchesAndDeletesBehindTheGate()
        {
            string mail = "cat@example.com";
            Start(mail);
            CurrentKidWidget widget = Play.Find<CurrentKidWidget>();
            // Each widget action first shows the gate, which Gate answers before a name is typed.
            Tap(Widget + "Add");
            Gate();
            Name("Tom");
            Settle(() => Kids(mail).Count == 2);
            Tap(Widget + "Edit");
            Gate();
            Name("Tommy");
            Settle(() => Kids(mail).Any(k => k.FirstName == "Tommy"));
            Assert.Equal("Tommy", widget.lblKid.text);

            // Right moves to the other kid, the login's one. The choice is written at once to the
            // saved data, since no Settle comes before the check.
            Tap(Widget + "Right");
            Assert.Equal("Kid", Saved().currentKid.firstname);
            // Left returns to Tommy, so the label changes back.
            Tap(Widget + "Left");
            Assert.Equal("Tommy", widget.lblKid.text);
            Tap(Widget + "Edit");
            Gate();
            Tap(Editor + "Delete");
            Tap(Editor + "ConfirmDelete/Yes");
            Settle(() => Kids(mail).Count == 1);
            // With Tommy deleted only one kid remains, so the widget shows Kid and hides its Right
            // arrow.
            Assert.Equal(("Kid", false), (widget.lblKid.text, widget.btnRight.activeSelf));
        }

        [Fact]
        public void RelaunchAndAnotherPhoneFetchTheKidsWithTheirProgress()
        {
            Start("dan@example.com");
            KidData kid = Account.CurrentKid;
            // The mode states have to exist before a level's progress can be stored in them.
            kid.state.InitGameStateModes();
            kid.state.UpdateGameModeState(4, GameModes.Colors); // as a won level does
            // The progress reaches the server inside the kid's State string; the check only looks
            // for the progress element's text.
            Settle(() => Kids("dan@example.com").Single().State.Contains("<progress>4</progress>"));
            // Together with the next line, this leaves the saved file and the server disagreeing:
            // progress 0 here, 4 there.
            kid.state.colorModeState.progress = 0; // on this phone only
            Account.SaveUserData();

            Play.Relaunch();
            // After the relaunch the server's 4 has replaced the saved 0.
            Assert.Equal(4, Account.CurrentKid.state.GetProgress(GameModes.Colors));
            Start("dan@example.com"); // another phone
            // The kid is looked up by the same server id in the list fetched at this fresh login.
            Assert.Equal(4, Account.user.kids.Single(k => k.id == kid.id).state.GetProgress(GameModes.Colors));
        }

        [Fact]
        public void LogoutEndsTheSessionAndTheKidsComeBackAtTheNextLogin()
        {
            string mail = "eve@example.com";
            Start(mail);
            Tap(List + "AddKidButton");
            Name("Lea");
            Settle(() => Kids(mail).Count == 2);
            Tap(Back, 1.5f);
            // Logout is reached from the Online panel after Back has returned to the main menu.
            Tap(Top + "Online/LogoutButton");
            Settle();
            // Logging out ends the session and leaves a single local kid named Kid. The home
            // screen's kid widget is then gone.
            Assert.Equal((false, "Kid"), (Account.IsConnected(), Account.user.kids.Single().firstname));
            Assert.Null(Play.Find<CurrentKidWidget>());

            Tap(Top + "Offline/LoginButton", 1.5f);
            // A wrong password shows the translated loginFailed text, which LogIn returns.
            Assert.Equal(TranslationManager.Instance.Translate("loginFailed"), LogIn(mail, "wrong"));
            Assert.False(Account.IsConnected());
            // The email field still holds the address from the failed attempt. Forgot-password
            // uses it to send a forgot_password mail to that address.
            Tap(Login + "ForgotPasswordButton");
            Settle();
            Assert.Contains(Play.Server.Mails, m => m.Kind == "forgot_password" && m.To == mail);
            Assert.Equal(TranslationManager.Instance.Translate("passwordSent"), Play.Find<ContentMenuLoginAndKids>().lblMessage.text);
            // Logging in again brings Lea back from the server, together with her server id.
            LogIn(mail, "pw");
            Assert.NotNull(Account.user.kids.Single(k => k.firstname == "Lea").id);
        }

        [Fact]
        public void EventsAreSentWhileConnectedAndATimedOutOneIsReplayedInTheNextChain()
        {
            Start("fay@example.com");
            string kidId = Account.CurrentKid.id;
            // Send hands over cb as the callback argument. Success means the end-of-level event
            // was recorded under the current kid's id.
            Assert.True(Send(cb => Requests.RequestEventEndGame("square", "s", "e", "Colors", 3, true, false, 1, 0, null, cb, null)).SuccessRequest());
            Assert.Equal(kidId, Events("fay@example.com", "endLevel").Single().KidId);

            AsyncHttpRequest.timeOut = 0; // no reply can come in time
            ResponseRequest reply;
            try
            {
                // With a zero timeout the request fails at once with "timeOut", and the event is
                // kept in the request cache.
                reply = Send(cb => Requests.RequestEventPurchase("full", "menu", "iap", cb));
            }
            finally
            {
                // Restored in finally, so a failing Send cannot leave the static timeout at zero.
                AsyncHttpRequest.timeOut = 20;
            }
            Assert.Equal((false, "timeOut"), (reply.SuccessRequest(), reply.Error()));
            // The failed purchase is cached as exactly one task.
            Assert.Single(CacheRequestManager.Instance.GetCacheRequests().tasks);
            // A chain-only request replays the cached task.
            Assert.True(Send(cb => Requests.RequestChain(cb, RequestChainType.ChainOnly)).SuccessRequest());
            Play.RunUntil(() => Events("fay@example.com", "purchase").Count(e => e.KidId == kidId) == 2, 5); // the late one and its replay
            // Once replayed, the cache is gone entirely (null), not merely empty.
            Assert.Null(CacheRequestManager.Instance.GetCacheRequests());
        }

        [Fact]
        public void RequestLayerReportsErrorsAndReachesEveryRoute()
        {
            Play.Launch();
            // Without a login, the events route answers with an error whose text starts with 401.
            ResponseRequest reply = Send(cb => Requests.RequestCustom(ConstantRequest.URL_API + "/events", "{}", true, "application/json", cb));
            Assert.True(!reply.SuccessRequest() && reply.Error().StartsWith("401"));
            // The spot request fills in the image URL, which is built under the server host's
            // /embed/image/ path.
            Assert.True(Send(cb => Requests.RequestSpot(cb)).SuccessRequest());
            Assert.StartsWith(AppSettings.serverHost + "/embed/image/", Account.GetImageSpotURL());

            // A Facebook login with an id and an email connects the account under that email.
            Assert.True(Send(cb => Requests.RequestFacebookLogin("fb-gus", "gus@example.com", cb)).SuccessRequest());
            Assert.Equal("gus@example.com", Account.GetEmailAccount());
            // The token is kept so it can be passed explicitly to the two mail requests below.
            string token = Account.TokenAccount();
            Account.CreateLocalKid("Max");
            // A kid created locally after the login is sent by a chain that also fetches.
            Assert.True(Send(cb => Requests.RequestChain(cb, RequestChainType.ChainAndFetch)).SuccessRequest());

            Requests.RequestCUTTArSend(token, "gus@example.com");
            Requests.RequestBdlArSend(token, "Maxime", "en");
            // Precedence makes the test (CUTT kind and address) or (detail "Maxime en"), so the
            // count reaches 2 once each mail has arrived.
            Play.RunUntil(() => Play.Server.Mails.Count(m => m.Kind == "cutt/arpdfsend" && m.To == "gus@example.com" || m.Detail == "Maxime en") == 2, 5);
            Assert.True(Send(cb => Requests.RequestLogout(cb)).SuccessRequest());
            Assert.False(Send(cb => Requests.RequestFetch(cb)).SuccessRequest()); // the server forgot the token
        }

        /// <summary>
        /// Taps a hierarchy path, then lets the game run for wait seconds, zero by default.
        /// </summary>
        private static void Tap(string path, float wait = 0)
        {
            Play.Do("tap " + path);
            Play.Run(wait);
        }

        /// <summary>
        /// Answers the multiplication gate correctly and gives the popup 1.5 seconds to close.
        /// </summary>
        private static void Gate()
        {
            Play.Answer();
            Play.Run(1.5f);
        }

        /// <summary>
        /// Goes from the home screen through the parents button and the gate to the offline login
        /// button in the top menu.
        /// </summary>
        private static void OpenLogin()
        {
            Tap("Canvas/Home/ParentsButton");
            Gate();
            Tap(Top + "Offline/LoginButton", 1.5f);
        }

        /// <summary>A new phone whose parent logs in from the dashboard.</summary>
        private static void Start(string email)
        {
            Play.Launch();
            OpenLogin();
            LogIn(email, "pw");
        }

        /// <summary>From the login form; answers the message shown.</summary>
        private static string LogIn(string email, string password)
        {
            Play.Do("type " + Login + "Email " + email);
            Play.Do("type " + Login + "Password " + password);
            // Both fields are typed before the button is tapped. Settle waits until no request is
            // queued, so the message read afterwards is the final one.
            Tap(Login + "LoginButton");
            Settle();
            return Play.Find<ContentMenuLoginAndKids>().lblMessage.text;
        }

        /// <summary>
        /// Types into the kid-name editor and validates without waiting; callers Settle or Run
        /// afterwards.
        /// </summary>
        private static void Name(string name)
        {
            Play.Do("type " + Editor + "Name " + name);
            Tap(Editor + "Validate");
        }

        /// <summary>Until done, then until no request is queued for a while (replies are parsed off the frame).</summary>
        private static void Settle(Func<bool> done = null)
        {
            // Waits at most 30 for the condition; with no condition the first check passes at
            // once.
            Play.RunUntil(done ?? (() => true), 30);
            // quiet counts consecutive frames with no queued task and drops to 0 whenever HaveTask
            // is true, so the loop ends only after 45 idle frames in a row. For example, a task
            // seen at idle frame 30 restarts the count from zero.
            for (int quiet = 0; quiet < 45; quiet = RequestQueue.Instance.HaveTask() ? 0 : quiet + 1)
            {
                Play.Frames(1);
            }
        }

        private static ResponseRequest Send(Action<Action<ResponseRequest>> request)
        {
            ResponseRequest reply = null;
            // The callback only stores the reply; if nothing arrives within 30, Send returns null.
            request(r => reply = r);
            Play.RunUntil(() => reply != null, 30);
            return reply;
        }

        private static UserData Saved()
        {
            // Reads the user data file as written to disk, not the copy held in memory.
            return FileManager.DeserializeData<UserData>(ConstantPath.PATH_USER_DATA);
        }

        private static IReadOnlyList<Server.Kid> Kids(string email)
        {
            // Single throws unless exactly one server account has this email.
            return Play.Server.Accounts.Single(a => a.Email == email).Kids;
        }

        private static IEnumerable<Server.EventRecord> Events(string email, string type)
        {
            return Play.Server.Events.Where(e => e.Email == email && e.Type == type);
        }

        /// <summary>
        /// Builds the path of the row with this label. The first KidNameItem(Clone) has no suffix,
        /// and the n-th child counted from 1 gets "#n", so the second row is
        /// "KidNameItem(Clone)#2". It returns null when no row matches.
        /// </summary>
        private static string Item(string name)
        {
            int n = 0;
            foreach (Transform line in Play.Find<KidManagement>().content)
            {
                n++;
                if (line.GetComponent<KidNameItem>().lblKidName.text == name)
                {
                    return List + "Content/KidNameItem(Clone)" + (n > 1 ? "#" + n : "");
                }
            }
            return null;
        }
    }
}
