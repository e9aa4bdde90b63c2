/*
 * Practice mode: the practice menu's cards (locked without the full version, the kid's mastery on
 * each), its two tabs, and the five practice levels played by dragging, back to the practice menu.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Tests.Play;

namespace Tests
{
    public class PracticeTests
    {
        /// <summary>
        /// Path of the practice menu's content as the commands name it; the two tabs are reached as
        /// Menu + "/ColorsTab" and Menu + "/ShapesTab".
        /// </summary>
        private const string Menu = "Canvas/Dashboard/SpecificContent/ShapeAndColor";

        [Fact]
        public void OnlyThreeShapesAndThreeColoursArePlayableWithoutTheFullVersion()
        {
            Play.Launch();
            OpenPracticeMenu();
            // Cards() includes inactive cards, so all 22 are counted whichever tab is showing, and
            // the playable ones come in hierarchy order.
            Assert.Equal(22, Cards().Count);
            Assert.Equal(new[] { "Square", "Triangle", "Circle", "Red", "Blue", "Yellow" }, Cards().Where(Playable).Select(Item));
            ShapeAndColorNotion star = Cards().First(c => c.associatedShape == ShapeType.Star);
            Assert.Equal("Full version", star.transform.Find("Locked").GetComponent<Text>().text);
            // Both listeners are fired with UnityEvent.Invoke, which ignores the button's
            // interactable flag, so still being on MainMenu half a second later shows that neither
            // listener left the scene for a locked card.
            star.notionButton.onClick.Invoke();
            star.GetComponent<Button>().onClick.Invoke();
            Play.Run(0.5f);
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);

            // Bought through the store: every card is playable from the next launch on.
            StoreStandIn.approvePurchases = true;
            try
            {
                FullVersionIAP.Instance.RequestToBuyFullVersion(null);
                Play.Run(0.5f);
            }
            finally
            {
                // Reset in finally so a throwing purchase cannot leave later tests with a store
                // that approves everything.
                StoreStandIn.approvePurchases = false;
            }
            // Relaunch keeps the data folder but clears the static singletons, so the unlock has
            // to come from state that outlives them.
            Play.Relaunch();
            OpenPracticeMenu();
            Assert.All(Cards(), c => Assert.True(Playable(c)));
        }

        [Fact]
        public void CardsShowTheKidsMasteryTranslated()
        {
            Play.Launch();
            KidState state = AccountManager.Instance.CurrentKid.state;
            // Circle and Red each get ShapeMasteryRequirement increments, Red one more and Square
            // one. Worked example with requirement N: Circle at N reads "Learning", Red at N+1
            // reads "Learned!", Square at 1 "Learning", Triangle at 0 "Not yet".
            for (int i = 0; i < GameLogicConstants.ShapeMasteryRequirement; i++)
            {
                state.IncrementShapeMastery(ShapeType.Circle);
                state.IncrementColorMastery(ShapeColor.Red);
            }
            state.IncrementColorMastery(ShapeColor.Red);
            state.IncrementShapeMastery(ShapeType.Square);
            OpenPracticeMenu();
            Assert.Equal(new[] { "Learning", "Not yet", "Learning" }, new[] { "Circle", "Triangle", "Square" }.Select(Acquisition));
            Assert.Equal(new[] { "Learned!", "Not yet" }, new[] { "Red", "Blue" }.Select(Acquisition));

            Play.Do("tap Canvas/Home/LanguageButton");
            Assert.Equal("En cours", Acquisition("Circle"));
            // The colour cards' French text is read only after their tab is opened.
            Play.Do("tap " + Menu + "/ColorsTab");
            Assert.Equal(new[] { "Acquis !", "Pas encore" }, new[] { "Red", "Blue" }.Select(Acquisition));
        }

        [Fact]
        public void TabsSwitchBetweenShapesAndColours()
        {
            Play.Launch();
            OpenPracticeMenu();
            ContentMenuShapeAndColor menu = Play.Find<ContentMenuShapeAndColor>();
            Play.Do("tap " + Menu + "/ColorsTab");
            // The tab sections are checked by activeSelf, each shown and the other hidden.
            Assert.True(menu.colorConceptSection.activeSelf && !menu.shapeConceptSection.activeSelf);
            // After ColorsTab the label of button 0 is white, and after ShapesTab that of button
            // 1; only those two labels are checked.
            Assert.Equal(Color.white, menu.sectionButtons[0].GetComponentInChildren<Text>().color);
            Play.Do("tap " + Menu + "/ShapesTab");
            Assert.True(menu.shapeConceptSection.activeSelf && !menu.colorConceptSection.activeSelf);
            Assert.Equal(Color.white, menu.sectionButtons[1].GetComponentInChildren<Text>().color);
        }

        [Fact]
        public void CirclePracticePlaysFiveLevelsThenReopensThePracticeMenu()
        {
            Play.Launch();
            OpenPracticeMenu();
            // Reseeded just before the card is tapped, so the five levels get the same layouts on
            // every run, whatever the menu drew.
            Random.InitState(8);
            // PathOf adds "#k" when several cards share a name, so the tap reaches this card and
            // not its first namesake.
            Play.Do("tap " + Play.PathOf(Cards().First(c => c.associatedShape == ShapeType.Circle).gameObject));
            Play.Run(1);
            Assert.Equal("GameScene", SceneManager.GetActiveScene().name);
            // Holes per level; their sum, 1+2+2+2+3 = 10, is the Circle mastery expected after the
            // fifth level.
            int[] holes = { 1, 2, 2, 2, 3 };
            for (int level = 0; level < 5; level++)
            {
                // This file's Shapes() also counts shapes still falling, so the counts below wait
                // until every one has landed.
                Play.RunUntil(() => Shapes().All(s => s.OnGround), 10);
                Assert.Equal(level, Play.Find<ShapeAndColorGameManager>().currentLevel);
                Assert.Equal(holes[level], Holes().Count);
                Assert.All(Holes(), h => Assert.Equal(ShapeType.Circle, h.shape));
                // Levels 3 to 5 add one, two and two shapes of another shape, with no hole.
                Assert.Equal(new[] { 0, 0, 1, 2, 2 }[level], Shapes().Count(s => s.shape != ShapeType.Circle));
                PlayLevel();
            }
            // After the fifth level the game goes back to MainMenu; the extra second lets the
            // practice menu open before its tab and cards are read.
            Play.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu", 10);
            Play.Run(1);
            Assert.Equal(10, AccountManager.Instance.CurrentKid.state.GetShapeMastery(ShapeType.Circle));
            Assert.True(Play.Find<ContentMenuShapeAndColor>().shapeConceptSection.activeSelf);
            Assert.Equal("Learned!", Acquisition("Circle"));
        }

        [Fact]
        public void ColourPracticeRaisesTheColourAndReturnsToTheColourSection()
        {
            Play.Launch();
            OpenPracticeMenu();
            Play.Do("tap " + Menu + "/ColorsTab");
            Random.InitState(8);
            // Taps the card's PlayButton child, where the circle test taps the card itself.
            Play.Do("tap " + Play.PathOf(Cards().First(c => c.associatedPracticeMode == PracticeMode.Color && c.associatedColor == ShapeColor.Yellow).gameObject) + "/PlayButton");
            Play.Run(1);
            for (int level = 0; level < 5; level++)
            {
                Play.RunUntil(() => Shapes().All(s => s.OnGround), 10);
                Assert.All(Holes(), h => Assert.Equal(ShapeColor.Yellow, h.color));
                Assert.Equal(new[] { 1, 2, 2, 2, 3 }[level], Holes().Count);
                Assert.Equal(new[] { 0, 0, 1, 2, 2 }[level], Shapes().Count(s => s.color != ShapeColor.Yellow));
                PlayLevel();
            }
            Play.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu", 10);
            Play.Run(1);
            KidState state = AccountManager.Instance.CurrentKid.state;
            Assert.Equal(10, state.GetColorMastery(ShapeColor.Yellow));
            // A colour practice leaves every shape type's mastery at zero.
            Assert.All(EnumHelper.EnumToList<ShapeType>(), s => Assert.Equal(0, state.GetShapeMastery(s)));
            ContentMenuShapeAndColor menu = Play.Find<ContentMenuShapeAndColor>();
            Assert.True(menu.colorConceptSection.activeSelf && !menu.shapeConceptSection.activeSelf);
        }

        // ---- helpers

        private static void OpenPracticeMenu()
        {
            Play.Run(1);
            Play.Do("tap Canvas/Home/PracticeButton");
            Play.Run(1);
        }

        /// <summary>
        /// Passing true includes inactive cards, so cards on the hidden tab can still be counted
        /// and found.
        /// </summary>
        private static List<ShapeAndColorNotion> Cards()
        {
            return Play.Find<ContentMenuShapeAndColor>().GetComponentsInChildren<ShapeAndColorNotion>(true).ToList();
        }

        private static bool Playable(ShapeAndColorNotion card)
        {
            // Both conditions are needed: an interactable button whose Locked child is still
            // showing counts as locked.
            return card.notionButton.interactable && !card.transform.Find("Locked").gameObject.activeSelf;
        }

        private static string Item(ShapeAndColorNotion card)
        {
            // A card's name is its shape or colour enum name, chosen by its practice mode, so
            // Acquisition("Red") finds the colour card.
            return card.associatedPracticeMode == PracticeMode.Shape ? card.associatedShape.ToString() : card.associatedColor.ToString();
        }

        private static string Acquisition(string item)
        {
            return Cards().First(c => Item(c) == item).transform.Find("Acquisition").GetComponent<Text>().text;
        }

        private static List<Shape> Shapes()
        {
            return Object.FindObjectsOfType<Shape>().ToList();
        }

        /// <summary>Drags each shape into its hole, round any hole of its shape and another colour, then waits for the next level.</summary>
        private static void PlayLevel()
        {
            // Remembered so the final wait can tell the next level from this one.
            int level = Play.Find<ShapeAndColorGameManager>().currentLevel;
            List<Shape> free = Shapes();
            foreach (ObjectiveHole hole in Holes())
            {
                // First throws when no free shape matches, which fails the test; removing the
                // shape stops two equal holes from taking the same one.
                Shape shape = free.First(s => s.shape == hole.shape && s.color == hole.color);
                free.Remove(shape);
                Vector3 from = shape.transform.position, to = hole.transform.position;
                // The target is set to the shape's height so the path stays flat.
                to.y = from.y;
                List<Vector3> points = new List<Vector3> { to };
                Vector3 side = Vector3.Cross(to - from, Vector3.up).normalized * 3f, middle = (from + to) / 2f;
                foreach (ObjectiveHole trap in Holes().Where(h => h.shape == shape.shape && h.color != shape.color))
                {
                    Vector3 t = trap.transform.position;
                    // The trap is projected onto the segment from-to, clamped to its ends.
                    // Example: from (0,0,0) to (6,0,0) with a trap at (3,0,1) gives 0.5, closest
                    // point (3,0,0), distance 1 < 1.5, so a detour is added.
                    if (Vector3.Distance(t, Vector3.Lerp(from, to, Mathf.Clamp01(Vector3.Dot(t - from, to - from) / (to - from).sqrMagnitude))) < 1.5f)
                    {
                        // The detour point lies 3 units to one side of the midpoint, on whichever
                        // side is farther from the trap, and goes before the hole. Only the first
                        // trap in the way is handled.
                        points.Insert(0, Vector3.Distance(middle + side, t) > Vector3.Distance(middle - side, t) ? middle + side : middle - side);
                        break;
                    }
                }
                // Unlike Play.Swipe and Lift, nothing waits between legs or before the release.
                Play.Do(Point("press", from));
                foreach (Vector3 point in points)
                {
                    for (int i = 1; i <= 10; i++)
                    {
                        Play.Do(Point("move", Vector3.Lerp(from, point, i / 10f)));
                    }
                    from = point;
                }
                Play.Do("release");
                // Gives the shape time to drop in before the next hole is played.
                Play.Run(1.5f);
            }
            // Ends when the level number changes or, after the last level, when the game leaves
            // GameScene; more than 15 seconds fails the test.
            Play.RunUntil(() => SceneManager.GetActiveScene().name != "GameScene" || Play.Find<ShapeAndColorGameManager>().currentLevel != level, 15);
        }
    }
}
