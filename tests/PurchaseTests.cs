/*
 * The full version: the paywall after the last free level, the grown-up gate before a purchase, the
 * store stand-in's declined purchase in game and in the main menu, and an approved purchase (test
 * code only) that unlocks the full version for good.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Xunit;

namespace Tests
{
    public class PurchaseTests
    {
        private const string Wall = "Canvas/PayWall";
        private const string Popup = "Canvas/InAppPurchasePopup";

        [Fact]
        public void PaywallFollowsTheLastFreeLevelAndCloseRestartsFromLevelOneSaved()
        {
            StartShapes(GameLogicConstants.MaxFreePlayLevelNumber - 1);
            CompleteLevel();
            Play.Run(5);
            Assert.False(Interface.IsPaywallActive());
            Assert.Equal(GameLogicConstants.MaxFreePlayLevelNumber, Game.currentLevel);

            CompleteLevel();
            Play.Run(1);
            Assert.True(Interface.IsPaywallActive() && Interface.purchaseModeActive);
            Assert.Contains("Price \"" + StoreStandIn.localizedPriceString + "\"", Play.Do("show " + Wall));
            BlurOptimized blur = Camera.main.GetComponent<BlurOptimized>();
            Assert.True(blur.enabled && blur.blurSize == 4f);
            Play.Run(3);
            Assert.Equal(GameLogicConstants.MaxFreePlayLevelNumber, Game.currentLevel); // held behind the paywall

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
            Play.Do("tap " + Wall + "/Buy");
            Play.Answer(false);
            Assert.True(Player.Commands.Find("Canvas/MenuEquation/Popup/Error").activeSelf);
            Play.Run(1.5f);
            Assert.False(Player.Commands.Find(Wall + "/AgeVerification").activeSelf);
            Assert.DoesNotContain(Host.Output, line => line.StartsWith("Purchasing product"));
            Assert.True(Interface.purchaseModeActive);

            Play.Do("tap " + Wall + "/Buy");
            Play.Answer();
            Play.Run(1.5f);
            Assert.Contains("InGamePurchaseAgeVerified", Host.Output);
            Assert.Contains(Host.Output, line => line.StartsWith("OnPurchaseFailed"));
            string wall = Play.Do("show " + Wall);
            Assert.Contains("BadConnection", wall);
            Assert.DoesNotContain("IAPMessage", wall);
            Animator animator = Player.Commands.Find(Wall).GetComponent<Animator>();
            Assert.Equal(new[] { "ShowInApp", "Shake", "ShowInApp" }, animator.triggers);
            Assert.True(Interface.purchaseModeActive && !Interface.waitModeActive && !animator.GetBool("StandBy"));
            Assert.False(AccountManager.Instance.InApp());
            Play.Run(3);
            Assert.True(Interface.IsPaywallActive());
            Assert.Equal(GameLogicConstants.MaxFreePlayLevelNumber, Game.currentLevel);
            Play.Do("tap " + Wall + "/Buy");
            Assert.True(Player.Commands.Find(Wall + "/AgeVerification").activeSelf);
        }

        [Fact]
        public void MainMenuPurchaseIsDeclinedWithTheShakeAndRetryCloseAndRestoreAnswer()
        {
            Play.Launch();
            Play.Run(1);
            Button tunnel = Player.Commands.Find("Canvas/Home/TunnelButton").GetComponent<Button>();
            Assert.False(tunnel.interactable);
            Play.Do("tap Canvas/Home/BuyButton");
            Play.Answer(false);
            Play.Run(1.5f);
            Assert.False(Player.Commands.Find(Popup).activeSelf);

            Play.Do("tap Canvas/Home/BuyButton");
            Play.Answer();
            Play.Run(2);
            Assert.Contains("IAPMessage", Play.Do("show " + Popup));
            Assert.True(Camera.main.GetComponent<BlurOptimized>().enabled);
            Play.Do("tap " + Popup + "/Buy");
            Play.Run(0.5f);
            Assert.Contains(Host.Output, line => line.StartsWith("OnPurchaseFailed"));
            Assert.Contains("BadConnection", Play.Do("show " + Popup));
            Animator animator = Player.Commands.Find(Popup).GetComponent<Animator>();
            Assert.Equal("Shake", animator.triggers.Last());

            Play.Do("tap " + Popup + "/Retry");
            Assert.Contains("IAPMessage", Play.Do("show " + Popup));
            Assert.Contains("RestorePurchases FAIL. Not supported on this platform. Current = Android", Play.Do("tap " + Popup + "/Restore"));
            Assert.False(Player.Commands.Find("Canvas/Home/RestoreMessage").activeSelf);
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
            Assert.True(AccountManager.Instance.InApp() && FullVersionIAP.Instance.purchaseCompleted);
            Assert.Equal(FullVersionIAP.ComputeIAPHash(), PlayerPrefs.GetString("IAP"));
            Play.Run(4);
            Assert.False(Interface.IsPaywallActive());
            Assert.Equal(GameLogicConstants.MaxFreePlayLevelNumber + 1, Game.currentLevel);

            Play.Do("tap Canvas/HomeButton");
            Play.Run(1);
            Assert.True(Player.Commands.Find("Canvas/Home/TunnelButton").GetComponent<Button>().interactable);
            Assert.False(Player.Commands.Find("Canvas/Home/BuyButton").activeSelf);
            Play.Relaunch();
            Play.Run(1);
            Assert.True(AccountManager.Instance.InApp());
            Assert.True(Player.Commands.Find("Canvas/Home/TunnelButton").GetComponent<Button>().interactable);
        }

        private static ShapeAndColorGameManager Game { get { return ShapeAndColorGameManager.Instance; } }
        private static GameSceneInterfaceManager Interface { get { return GameSceneInterfaceManager.Instance; } }

        /// <summary>A new user whose kid is saved at that Shapes level (rewards off), in the game.</summary>
        private static void StartShapes(int level)
        {
            Play.Launch();
            AccountManager.Instance.user.levelsBetweenRewards = ContentMenuSettings.PENGUIN_FREQUENCY_MAX;
            AccountManager.Instance.CurrentKid.state.InitGameStateModes();
            AccountManager.Instance.CurrentKid.state.UpdateGameModeState(level, GameModes.Shapes);
            Play.Do("tap Canvas/Home/ShapesButton");
            Play.Run(3);
            Assert.Equal(level, Game.currentLevel);
        }

        private static void ReachPaywall()
        {
            StartShapes(GameLogicConstants.MaxFreePlayLevelNumber);
            CompleteLevel();
            Play.Run(1);
            Assert.True(Interface.IsPaywallActive());
        }

        /// <summary>Drags each shape of the current ground's level into its hole.</summary>
        private static void CompleteLevel()
        {
            float top = Object.FindObjectsOfType<GroundColliderManager>().Max(g => g.transform.position.y);
            foreach (ObjectiveHole hole in Object.FindObjectsOfType<ObjectiveHole>().Where(h => h.transform.parent.position.y == top).ToList())
            {
                Shape shape = Object.FindObjectsOfType<Shape>().First(s => s.shape == hole.shape && s.color == hole.color && Mathf.Abs(s.transform.position.y - top) < 5f);
                Play.Do("drag " + PathOf(shape.gameObject) + " " + PathOf(hole.gameObject));
                Play.Run(1);
            }
        }

        /// <summary>The path the Player's commands name the object by.</summary>
        private static string PathOf(GameObject go)
        {
            Transform parent = go.transform.parent;
            List<GameObject> siblings = parent == null ? Player.Commands.Roots() : Enumerable.Range(0, parent.childCount).Select(i => parent.GetChild(i).gameObject).ToList();
            int before = siblings.Take(siblings.IndexOf(go)).Count(o => o.name == go.name);
            string name = before == 0 ? go.name : go.name + "#" + (before + 1);
            return parent == null ? name : PathOf(parent.gameObject) + "/" + name;
        }
    }
}
