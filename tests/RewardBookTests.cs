/*
 * The reward book: after every levelsBetweenRewards levels (never at the settings' maximum) a
 * penguin minigame opens, after a mode's last level the final penguins; finishing one closes the
 * book and the game goes on. RewardBookManager picks the minigame at random: the tests give it only
 * the one they play (its own minigameControllers field).
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each test launches afresh and seeds UnityEngine.Random with 7 so the random picks repeat
    /// from run to run. Most enter through Enter, which sets one level between books so the first
    /// finished level opens the book with the chosen minigame.
    /// </summary>
    public class RewardBookTests
    {
        private const string Feed = "RewardBook/FeedingMinigame/";
        private const string Settings = "Canvas/Dashboard/SpecificContent/Settings/";

        [Fact]
        public void SlideTapKnocksTheSleeperOffThenTheBookClosesFadingItsMusicAndTheNextLevelStarts()
        {
            // The book opens after level 0 with the slide minigame and its music playing.
            ShapeAndColorGameManager game = Enter(1, typeof(SlideMinigameController));
            SlideMinigameController slide = Play.Find<SlideMinigameController>();
            AudioSource music = slide.GetComponent<AudioSource>();
            Assert.True(Book().minigameIsActive && music.isPlaying);
            Play.Do("tap RewardBook/SlideMinigame/SleepingPenguin"); // only the sliding one reacts
            // Four seconds after the sleeper is tapped the book is still open: that tap completes
            // nothing.
            Play.Run(4);
            Assert.True(Book().minigameIsActive);

            Play.Do("tap RewardBook/SlideMinigame/SlidingPenguin");
            Play.Do("tap RewardBook/SlideMinigame/SlidingPenguin"); // locked while it slides
            Play.RunUntil(() => !Book().minigameIsActive, 5);
            // A single Slide trigger proves that the second tap was ignored; the slide knocks the
            // sleeper off with HitOffPlatform, which ends the minigame.
            Assert.Equal(1, slide.slidingPenguin.GetComponent<Animator>().triggers.Count(t => t == "Slide"));
            Assert.Contains("HitOffPlatform", slide.sleepingPenguin.GetComponent<Animator>().triggers);
            // 3.2 seconds after the end, level 1 is running, the music has faded to volume 0 and
            // stopped, and the book object is inactive.
            Play.Run(3.2f);
            Assert.Equal(1, game.currentLevel);
            Assert.Equal((0f, false), (music.volume, music.isPlaying));
            Assert.False(Player.Commands.Find("RewardBook").activeSelf);
        }

        [Fact]
        public void FeedingEachPenguinAFishCompletesButNotAFishLetGoElsewhereOrOnASleeper()
        {
            // With penguinMusic false the minigame's AudioSource never starts.
            ShapeAndColorGameManager game = Enter(1, typeof(FeedingMinigameController), false);
            FeedingMinigameController feeding = Play.Find<FeedingMinigameController>();
            AudioSource music = feeding.GetComponent<AudioSource>();
            Assert.False(music.isPlaying); // penguin music off: the water only
            // A fish dropped on the start button feeds nobody, so Fish1 can still feed penguin
            // one. Fish2 dropped on penguin one, now asleep, is refused and stays active, while
            // the eaten Fish1 is hidden.
            Play.Do("drag " + Feed + "Fish1 " + Feed + "StartButton");
            Play.Do("drag " + Feed + "Fish1 " + Feed + "Penguin1");
            Play.Do("drag " + Feed + "Fish2 " + Feed + "Penguin1");
            Assert.True(feeding.penguinOne.isInFoodComa && feeding.allFish[1].gameObject.activeSelf && !feeding.allFish[0].gameObject.activeSelf);
            // Two fed penguins are not enough: two seconds later the book is still open.
            Play.Do("drag " + Feed + "Fish2 " + Feed + "Penguin2");
            Play.Run(2);
            Assert.True(Book().minigameIsActive && feeding.penguinTwo.isInFoodComa);

            // The third fish ends the minigame and level 1 starts within two seconds.
            Play.Do("drag " + Feed + "Fish3 " + Feed + "Penguin3");
            Play.RunUntil(() => game.currentLevel == 1, 2);
            Assert.Equal(1f, music.volume); // no fade without the music
        }

        [Fact]
        public void AnimatedStartsOnATouchOrByItselfAndItsEndCompletes()
        {
            ShapeAndColorGameManager game = Enter(1, typeof(AnimatedMinigameController));
            Animator animator = Play.Find<AnimatedMinigameController>().GetComponent<Animator>();
            // A press and release at the screen centre after half a second starts the animation.
            // 4.5 seconds on, the Start trigger is set and the book is still open. Its end
            // completes the book within two more seconds.
            Play.Run(0.5f);
            Play.Do("press 960 540");
            Play.Do("release");
            Play.Run(4.5f);
            Assert.True(Book().minigameIsActive && animator.triggers.Contains("Start"));
            Play.RunUntil(() => game.currentLevel == 1, 2);

            // Enter left two references to the same controller, so the next book opens the
            // animated minigame again. Five untouched seconds bring no new Start; it then starts
            // by itself, and level 2 loads at most seven seconds later.
            Play.FinishLevel(); // the next book, untouched
            Play.Run(5f);
            Assert.Single(animator.triggers, t => t == "Start");
            Play.RunUntil(() => game.currentLevel == 2, 7);
            Assert.Equal(2, animator.triggers.Count(t => t == "Start"));
        }

        [Fact]
        public void FinalPenguinsAfterTheLastLevelStartOnATouchAndStartTheModeAgain()
        {
            Play.Launch();
            UnityEngine.Random.InitState(7);
            Play.Buy();
            Play.Do("tap Canvas/Home/ShapesButton");
            Play.Run(1);
            ShapeAndColorGameManager game = ShapeAndColorGameManager.Instance;
            // The level before the last: the next level loaded is the mode's last one.
            game.currentLevel = Resources.Load<LevelList>("Levels/ShapeLevels").levelList.Count - 2;
            // With a list of 40 levels, level 38 is finished to load 39, the last, and no book
            // opens; finishing 39 opens the book.
            Play.FinishLevel();
            Assert.False(Book().minigameIsActive);
            Play.FinishLevel();
            Assert.True(Book().minigameIsActive);
            // FindObjectsOfType returns active objects only, so the single active controller is
            // the final penguins.
            Assert.IsType<FinalPenguinsController>(Assert.Single(Object.FindObjectsOfType<AbstractMinigameController>()));
            Play.Run(8); // waits for a touch
            Assert.True(Book().minigameIsActive);

            // A touch starts them. The manager compares equal to null once Unity destroys it with
            // the scene, and the reloaded GameScene starts Shapes at level 0, which is saved as
            // well.
            Play.Do("press 960 540");
            Play.Do("release");
            Play.RunUntil(() => game == null, 9);
            Play.Run(1);
            Assert.Equal("GameScene", SceneManager.GetActiveScene().name);
            Assert.Equal(0, ShapeAndColorGameManager.Instance.currentLevel);
            Assert.Equal(0, AccountManager.Instance.CurrentKid.state.GetCurrentLevel(GameModes.Shapes));
        }

        [Fact]
        public void BookOpensAfterEveryNthLevelAndNeverAtTheMaximum()
        {
            Play.Launch();
            UnityEngine.Random.InitState(7);
            // One tap on minus shows 2 on the label: the book then skips the first finished level
            // and opens after the second.
            Assert.Equal("2", Frequency("FrequencyMinus", 1));
            Play.Do("tap Canvas/Home/ShapesButton");
            Play.Run(1);
            Play.FinishLevel();
            Assert.False(Book().minigameIsActive);
            Play.FinishLevel();
            Assert.True(Book().minigameIsActive);

            Play.Relaunch(); // back at the second level
            // Fifteen taps on plus reach the maximum, shown as
            // PENGUIN_FREQUENCY_MAX_REPRESENTATION and stored as PENGUIN_FREQUENCY_MAX in
            // levelsBetweenRewards.
            Assert.Equal(ContentMenuSettings.PENGUIN_FREQUENCY_MAX_REPRESENTATION, Frequency("FrequencyPlus", 15));
            Assert.Equal(ContentMenuSettings.PENGUIN_FREQUENCY_MAX, AccountManager.Instance.user.levelsBetweenRewards);
            Play.Do("tap Canvas/Home/ShapesButton");
            Play.Run(1);
            Assert.Null(Player.Commands.Find("RewardBook/PressIndicator"));
            ShapeAndColorGameManager game = ShapeAndColorGameManager.Instance;
            // At the maximum, finishing the second level loads level 2 and no book opens.
            Play.FinishLevel();
            Assert.False(Book().minigameIsActive);
            Assert.Equal(2, game.currentLevel);
        }

        /// <summary>A new user with this many levels between books plays the first shapes level; the book opens with the one minigame given.</summary>
        private static ShapeAndColorGameManager Enter(int frequency, System.Type minigame, bool penguinMusic = true)
        {
            Play.Launch();
            // The seed is set before the mode is entered so the book's random choices repeat.
            UnityEngine.Random.InitState(7);
            // Both settings are written on the user before Shapes is entered.
            AccountManager.Instance.user.levelsBetweenRewards = frequency;
            AccountManager.Instance.user.penguinMusic = penguinMusic;
            Play.Do("tap Canvas/Home/ShapesButton");
            Play.Run(1);
            AbstractMinigameController page = (AbstractMinigameController)Object.FindObjectOfType(minigame);
            // minigameControllers is private and read by reflection; if it is renamed, GetField
            // returns null and the test fails on the GetValue call.
            FieldInfo pages = typeof(RewardBookManager).GetField("minigameControllers", BindingFlags.Instance | BindingFlags.NonPublic);
            foreach (AbstractMinigameController other in (AbstractMinigameController[])pages.GetValue(Book()))
            {
                other.gameObject.SetActive(other == page); // as each opening leaves them
            }
            // Twice: the manager never picks the same index two books in a row.
            pages.SetValue(Book(), new[] { page, page });
            // With one level between books, finishing level 0 opens the book; activeInHierarchy
            // also needs the book's parents to be active.
            Play.FinishLevel();
            Assert.True(Book().minigameIsActive && page.gameObject.activeInHierarchy);
            return ShapeAndColorGameManager.Instance;
        }

        private static RewardBookManager Book()
        {
            // Looked up afresh on each call rather than kept.
            return Play.Find<RewardBookManager>();
        }

        /// <summary>Through the parents' gate to the settings: taps the frequency button n times; returns the label.</summary>
        private static string Frequency(string button, int n)
        {
            // The parents' button needs a right gate answer and two seconds before the dashboard's
            // settings can be reached.
            Play.Do("tap Canvas/Home/ParentsButton");
            Play.Run(1);
            Play.Answer();
            Play.Run(2);
            Play.Do("tap Canvas/Dashboard/MainMenu/Bottom/Normal/SettingsButton");
            Play.Run(1);
            for (int i = 0; i < n; i++)
            {
                Play.Do("tap " + Settings + button);
            }
            // The label is read before leaving; back and close return to the home menu, where the
            // caller taps next.
            string label = Player.Commands.Find(Settings + "FrequencyLabel").GetComponent<Text>().text;
            Play.Do("tap Canvas/Dashboard/SpecificContent/BackButton");
            Play.Run(2);
            Play.Do("tap Canvas/Dashboard/MainMenu/Top/CloseButton");
            Play.Run(2);
            return label;
        }

    }
}
