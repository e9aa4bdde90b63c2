/*
 * The full version: the paywall after the last free level, the grown-up gate before a purchase, the
 * store stand-in's declined purchase in game and in the main menu, and an approved purchase (test
 * code only) that unlocks the full version for good.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each test drives the game through Play commands addressed by hierarchy path and reads the
    /// log in Host.Output; StoreStandIn makes purchases fail unless approvePurchases is set, which
    /// only the last test does, resetting it in a finally block so the static flag does not carry
    /// into the other tests.
    /// </summary>
    public class PurchaseTests
    {
        private const string Wall = "Canvas/PayWall";
        private const string Popup = "Canvas/InAppPurchasePopup";

        [Fact]
        public void PaywallFollowsTheLastFreeLevelAndCloseRestartsFromLevelOneSaved()
        {
            // Starting one level below MaxFreePlayLevelNumber: with N for that constant, finishing
            // level N - 1 loads level N, the last free one, and no paywall appears yet.
            Play.Enter(GameModes.Shapes, GameLogicConstants.MaxFreePlayLevelNumber - 1);
            Play.FinishLevel();
            Play.Run(5);
            Assert.False(Interface.IsPaywallActive());
            Assert.Equal(GameLogicConstants.MaxFreePlayLevelNumber, Game.currentLevel);

            // Finishing level N itself shows the paywall in purchase mode instead of loading N +
            // 1.
            Play.FinishLevel();
            Play.Run(1);
            Assert.True(Interface.IsPaywallActive() && Interface.purchaseModeActive);
            // The show dump of the wall must hold the store's localized price in quotes.
            Assert.Contains("Price \"" + StoreStandIn.localizedPriceString + "\"", Play.Do("show " + Wall));
            BlurOptimized blur = Camera.main.GetComponent<BlurOptimized>();
            // The camera is blurred at size 4 behind the wall; the main menu test checks that the
            // size goes back to 0 on close.
            Assert.True(blur.enabled && blur.blurSize == 4f);
            Play.Run(3);
            Assert.Equal(GameLogicConstants.MaxFreePlayLevelNumber, Game.currentLevel); // held behind the paywall

            // Close does not keep the player at level N: the mode restarts at level 0, and the
            // relaunch shows that 0 was saved for Shapes, not only set in memory.
            Play.Do("tap " + Wall + "/Close");
            Play.Run(1);
            Assert.Equal(0, Game.currentLevel);
            Assert.False(Interface.IsPaywallActive());
            Play.Relaunch();
            Assert.Equal(0, AccountManager.Instance.CurrentKid.state.GetCurrentLevel(GameModes.Shapes));
        }

        [Fact]
        public void GateBuysNothingOnAWrongAnswerAndTheDeclinedPurchaseOffersToBuyAgain()
        {
            ReachPaywall();
            // Buy opens the age gate. A wrong answer shows its error, and 1.5 seconds later the
            // gate is closed with no purchase started, since no log line begins with Purchasing
            // product. The wall stays in purchase mode.
            Play.Do("tap " + Wall + "/Buy");
            Play.Answer(false);
            Assert.True(Player.Commands.Find("Canvas/MenuEquation/Popup/Error").activeSelf);
            Play.Run(1.5f);
            Assert.False(Player.Commands.Find(Wall + "/AgeVerification").activeSelf);
            Assert.DoesNotContain(Host.Output, line => line.StartsWith("Purchasing product"));
            Assert.True(Interface.purchaseModeActive);

            // The right answer logs InGamePurchaseAgeVerified and starts the purchase, which
            // fails.
            Play.Do("tap " + Wall + "/Buy");
            Play.Answer();
            Play.Run(1.5f);
            Assert.Contains("InGamePurchaseAgeVerified", Host.Output);
            Assert.Contains(Host.Output, line => line.StartsWith("OnPurchaseFailed"));
            // On failure the wall swaps its IAPMessage text for BadConnection.
            string wall = Play.Do("show " + Wall);
            Assert.Contains("BadConnection", wall);
            Assert.DoesNotContain("IAPMessage", wall);
            Animator animator = Player.Commands.Find(Wall).GetComponent<Animator>();
            // The exact trigger list fixes the order: ShowInApp when the wall opened, Shake on the
            // failure, then ShowInApp again.
            Assert.Equal(new[] { "ShowInApp", "Shake", "ShowInApp" }, animator.triggers);
            // Wait mode and StandBy are off again, so the wall takes taps; the full version stays
            // locked and the level does not move.
            Assert.True(Interface.purchaseModeActive && !Interface.waitModeActive && !animator.GetBool("StandBy"));
            Assert.False(AccountManager.Instance.InApp());
            Play.Run(3);
            Assert.True(Interface.IsPaywallActive());
            Assert.Equal(GameLogicConstants.MaxFreePlayLevelNumber, Game.currentLevel);
            // Each new Buy goes through the age gate again; a failed attempt does not skip it.
            Play.Do("tap " + Wall + "/Buy");
            Assert.True(Player.Commands.Find(Wall + "/AgeVerification").activeSelf);
        }

        [Fact]
        public void MainMenuPurchaseIsDeclinedWithTheShakeAndRetryCloseAndRestoreAnswer()
        {
            Play.Launch();
            Play.Run(1);
            // Without the full version the tunnel button is not interactable; the end of the test
            // checks that it stayed so.
            Button tunnel = Player.Commands.Find("Canvas/Home/TunnelButton").GetComponent<Button>();
            Assert.False(tunnel.interactable);
            // A wrong gate answer keeps the purchase popup closed.
            Play.Do("tap Canvas/Home/BuyButton");
            Play.Answer(false);
            Play.Run(1.5f);
            Assert.False(Player.Commands.Find(Popup).activeSelf);

            Play.Do("tap Canvas/Home/BuyButton");
            Play.Answer();
            Play.Run(2);
            Assert.Contains("IAPMessage", Play.Do("show " + Popup));
            Assert.True(Camera.main.GetComponent<BlurOptimized>().enabled);
            // The purchase fails within half a second; the popup then shows BadConnection and its
            // last animator trigger is Shake.
            Play.Do("tap " + Popup + "/Buy");
            Play.Run(0.5f);
            Assert.Contains(Host.Output, line => line.StartsWith("OnPurchaseFailed"));
            Assert.Contains("BadConnection", Play.Do("show " + Popup));
            Animator animator = Player.Commands.Find(Popup).GetComponent<Animator>();
            Assert.Equal("Shake", animator.triggers.Last());

            // Retry returns the popup to its IAPMessage text with no gate in between.
            Play.Do("tap " + Popup + "/Retry");
            Assert.Contains("IAPMessage", Play.Do("show " + Popup));
            // Restore is answered only by the Android failure line carried in the tap's output,
            // and the home RestoreMessage stays hidden.
            Assert.Contains("RestorePurchases FAIL. Not supported on this platform. Current = Android", Play.Do("tap " + Popup + "/Restore"));
            Assert.False(Player.Commands.Find("Canvas/Home/RestoreMessage").activeSelf);
            // Closing hides the popup and removes the blur, with blurSize back to 0; the Buy
            // button stays and the tunnel stays locked.
            Play.Do("tap " + Popup + "/Close");
            Play.Run(1);
            BlurOptimized blur = Camera.main.GetComponent<BlurOptimized>();
            Assert.False(Player.Commands.Find(Popup).activeSelf || blur.enabled || blur.blurSize != 0f);
            Assert.True(Player.Commands.Find("Canvas/Home/BuyButton").activeSelf && !tunnel.interactable);
            Assert.False(AccountManager.Instance.InApp());
        }

        [Fact]
        public void ApprovedPurchaseUnlocksTheFullVersionForGood()
        {
            ReachPaywall();
            Play.Do("tap " + Wall + "/Buy");
            // The flag is set after Buy and before the answer, as the purchase starts on the right
            // answer; the finally block puts it back even when the run throws.
            StoreStandIn.approvePurchases = true;
            try
            {
                Play.Answer();
                Play.Run(2);
            }
            finally
            {
                StoreStandIn.approvePurchases = false;
            }
            // An approved purchase marks the account in app, completes FullVersionIAP and stores
            // the ComputeIAPHash value under the PlayerPrefs key IAP.
            Assert.True(AccountManager.Instance.InApp() && FullVersionIAP.Instance.purchaseCompleted);
            Assert.Equal(FullVersionIAP.ComputeIAPHash(), PlayerPrefs.GetString("IAP"));
            // The wall then goes away by itself and the level after the last free one loads.
            Play.Run(4);
            Assert.False(Interface.IsPaywallActive());
            Assert.Equal(GameLogicConstants.MaxFreePlayLevelNumber + 1, Game.currentLevel);

            // Back home the tunnel is unlocked and Buy is hidden, and the unlock survives a
            // relaunch.
            Play.Do("tap Canvas/HomeButton");
            Play.Run(1);
            Assert.True(Player.Commands.Find("Canvas/Home/TunnelButton").GetComponent<Button>().interactable);
            Assert.False(Player.Commands.Find("Canvas/Home/BuyButton").activeSelf);
            Play.Relaunch();
            Play.Run(1);
            Assert.True(AccountManager.Instance.InApp());
            Assert.True(Player.Commands.Find("Canvas/Home/TunnelButton").GetComponent<Button>().interactable);
        }

        /// <summary>
        /// Getters rather than stored fields: each read fetches the current singleton, so a read
        /// after a relaunch sees whatever instance is current then.
        /// </summary>
        private static ShapeAndColorGameManager Game { get { return ShapeAndColorGameManager.Instance; } }
        private static GameSceneInterfaceManager Interface { get { return GameSceneInterfaceManager.Instance; } }

        /// <summary>
        /// Enters straight at the last free level, so a single finish shows the wall.
        /// </summary>
        private static void ReachPaywall()
        {
            Play.Enter(GameModes.Shapes, GameLogicConstants.MaxFreePlayLevelNumber);
            Play.FinishLevel();
            Play.Run(1);
            Assert.True(Interface.IsPaywallActive());
        }
    }
}
