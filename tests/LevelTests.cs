/*
 * Playing a level: each shape dragged into the hole of its shape and colour with the typed commands,
 * the next level, the saved level and mastery, wrong drops, each mode's mastery, the last level,
 * moving, exploding, fake and random shapes. The finger's helpers are in Play.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Tests.Play;

namespace Tests
{
    /// <summary>
    /// Plays levels using Play's typed commands and finger helpers, which are imported with using
    /// static so Shapes, Holes, Drag, Swipe, Lift and FinishLevel read unqualified. The tests check
    /// the game manager's level, the kid's mastery counters, the sounds in the host output and the
    /// saved XML user data. Saved reads that data from the current kid's state element. Relaunches
    /// then check what the saved file brings back.
    /// </summary>
    public class LevelTests
    {
        [Fact]
        public void DraggingEachShapeIntoItsHoleOpensTheNextLevelSavedInTheDataFile()
        {
            Play.Launch();
            Play.Do("tap Canvas/Home/ColorsButton");
            Play.Run(2);
            string show = Play.Do("show");
            Assert.Contains("Shape(Clone) {Shape: shape=Circle, color=Red", show);
            Assert.Contains("  Hole(Clone) {ObjectiveHole: shape=Circle, color=Red}", show);
            // Colors mode opens with one red circle; dropping it into its hole says the colour's
            // name within half a second.
            Assert.Contains("Sound en_color_red", Play.Do("drag Shape(Clone) GroundOne/Hole(Clone)") + Play.Do("wait 0.5"));
            ShapeAndColorGameManager game = ShapeAndColorGameManager.Instance;
            Play.RunUntil(() => game.currentLevel == 1, 5);
            Play.Run(1);
            // Level 1 has a blue and a yellow circle. The names are sorted so that spawn order
            // does not matter.
            Assert.Equal(new[] { "Circle Blue", "Circle Yellow" }, Holes().Select(h => h.shape + " " + h.color).OrderBy(n => n));
            Assert.Equal(new[] { "Circle Blue", "Circle Yellow" }, Shapes().Select(s => s.shape + " " + s.color).OrderBy(n => n));
            XElement saved = Saved();
            Assert.Equal("1", saved.Element("colorModeState").Element("currentLevel").Value);
            // The ColorMasteryTracker elements are indexed by the ShapeColor value, so the Red
            // element holds the one drop just made.
            Assert.Equal("1", saved.Elements("ColorMasteryTracker").ElementAt((int)ShapeColor.Red).Value);

            Play.Relaunch();
            Play.Do("tap Canvas/Home/ColorsButton");
            Play.Run(2);
            // The relaunch resumes at the saved level 1, with its two holes.
            Assert.Equal(1, ShapeAndColorGameManager.Instance.currentLevel);
            Assert.Equal(2, Holes().Count);
        }

        [Fact]
        public void WrongColourRespawnsTheShapeAnotherShapesHoleLeavesItAndTunnelCountsShapeAndColour()
        {
            Play.Enter(GameModes.Tunnel, 3, true); // Oval Purple, Rectangle Red, Oval Blue without a hole
            Assert.Equal(3, Shapes().Count);
            Assert.Equal(2, Holes().Count);
            KidState kid = AccountManager.Instance.CurrentKid.state;
            Shape blue = Shapes().Single(s => s.color == ShapeColor.Blue), rectangle = Shapes().Single(s => s.shape == ShapeType.Rectangle);
            ObjectiveHole oval = Holes().Single(h => h.shape == ShapeType.Oval);
            Vector3 start = blue.transform.position;
            // The blue oval dropped into the purple oval hole has the wrong colour. It falls
            // through, comes back from above and lands where it started in x and z.
            Drag(blue, oval);
            Play.Run(0.6f);
            Assert.True(blue.transform.position.y > start.y + 5f); // through the hole and back from above
            Play.RunUntil(() => blue.OnGround, 5);
            Assert.Equal(new Vector2(start.x, start.z), new Vector2(blue.transform.position.x, blue.transform.position.z));

            // The rectangle swiped onto the oval hole and released stays on the ground near it,
            // without completing it.
            Swipe(rectangle, oval.transform.position);
            Lift();
            Play.Run(1);
            Assert.True(rectangle.OnGround && Distance(oval.transform.position, rectangle.transform.position, oval.transform.position) < 1f);
            Assert.False(oval.holeCompleted);
            // Neither wrong drop moves any mastery counter: the sum is 0.
            Assert.Equal(0, kid.GetColorMastery(ShapeColor.Blue) + kid.GetShapeMastery(ShapeType.Oval) + kid.GetShapeMastery(ShapeType.Rectangle));

            TranslationManager.Instance.SetLanguage("pl"); // a language without its own voice speaks English
            string said = Drag(rectangle, Holes().Single(h => h.shape == ShapeType.Rectangle)) + Play.Do("wait 1");
            // A correct drop counts the colour and the shape once each, and names both in English.
            Assert.Equal((1, 1), (kid.GetColorMastery(ShapeColor.Red), kid.GetShapeMastery(ShapeType.Rectangle)));
            Assert.Contains("Sound en_color_red", said);
            Assert.Contains("Sound en_shape_rectangle", said);
        }

        [Fact]
        public void ShapesCountsTheShapeNotTheColourAndHomeSavesAndReturns()
        {
            Play.Enter(GameModes.Shapes, 0);
            ShapeColor color = Shapes().Single().color;
            FinishLevel();
            KidState kid = AccountManager.Instance.CurrentKid.state;
            // Shapes mode counts the circle's shape but not its colour.
            Assert.Equal((1, 0), (kid.GetShapeMastery(ShapeType.Circle), kid.GetColorMastery(color)));
            Play.Do("tap Canvas/HomeButton");
            Play.Run(1);
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
            // Home returns to the MainMenu scene and saves level 1 for the Shapes mode.
            Assert.Equal("1", Saved().Element("shapeModeState").Element("currentLevel").Value);
        }

        [Fact]
        public void LeavingOnTheLastLevelStartsTheModeAgainFromTheFirst()
        {
            Play.Enter(GameModes.Colors, 12, true); // a white circle and two of four random hearts
            Assert.Equal(3, Holes().Count);
            FinishLevel();
            // Finishing level 12 stores 13 as the current level.
            Assert.Equal(13, AccountManager.Instance.CurrentKid.state.GetCurrentLevel(GameModes.Colors));
            Play.Do("tap Canvas/HomeButton");
            Play.Run(1);
            Play.Do("tap Canvas/Home/ColorsButton");
            Play.Run(2);
            // Entering Colors again after the last level restarts at level 0 with its single red
            // circle.
            Assert.Equal(0, ShapeAndColorGameManager.Instance.currentLevel);
            Assert.Equal("Circle Red", Holes().Select(h => h.shape + " " + h.color).Single());
        }

        [Fact]
        public void MovingShapesMoveAndExplodingOnesExplodeOnTheGroundAndComeBack()
        {
            Play.Enter(GameModes.Colors, 6); // two moving circles and a still one
            Dictionary<Shape, Vector3> before = Shapes().ToDictionary(s => s, s => s.transform.position);
            Play.Run(0.5f);
            // Positions are taken before half a second passes. Sorting the moving shapes first
            // gives moved, moved, unmoved.
            Assert.Equal(new[] { true, true, false }, before.OrderBy(p => p.Key.moving ? 0 : 1).Select(p => p.Key.transform.position != p.Value));

            Play.Enter(GameModes.Shapes, 6); // a moving heart and star: each turns back at what it meets, never standing still
            Shape[] moving = Shapes().Where(s => s.moving).ToArray();
            int[] still = new int[moving.Length];
            // still counts consecutive frames without movement for each shape and resets on any
            // movement. Over 180 frames, ten still frames in a row fail the test.
            for (int frame = 0; frame < 180; frame++)
            {
                Vector3[] last = moving.Select(s => s.transform.position).ToArray();
                Play.Frames(1);
                for (int i = 0; i < moving.Length; i++)
                {
                    still[i] = moving[i].transform.position == last[i] ? still[i] + 1 : 0;
                    Assert.True(still[i] < 10, moving[i].shape + " stands still");
                }
            }
            // A star taken again from the pool as a heart, then turned into a star, collides as its new shape only.
            ShapeFactory factory = Play.Find<ShapeFactory>();
            Shape star = moving.Single(s => s.shape == ShapeType.Star);
            factory.FreeShape(star);
            // Once freed, the star is the very object returned for a heart request, so the pool
            // reuses it.
            Assert.Same(star.gameObject, factory.GetShape(ShapeType.Heart, ShapeColor.Red));
            Assert.Equal((false, true), (star.transform.Find("StarColliders").gameObject.activeSelf, star.transform.Find("HeartColliders").gameObject.activeSelf));
            factory.ModifyCurrentShape(star, ShapeType.Star, star.transform.position);
            Assert.Equal((true, false), (star.transform.Find("StarColliders").gameObject.activeSelf, star.transform.Find("HeartColliders").gameObject.activeSelf));

            Play.Enter(GameModes.Colors, 8); // the blue circle explodes
            Shape circle = Shapes().Single(s => s.exploding);
            Vector3 start = circle.transform.position;
            // The explosion sound must not come before ShapeExplosionTime − 2.5 s, but must come
            // by ShapeExplosionTime − 0.5 s.
            Play.Run(GameLogicConstants.ShapeExplosionTime - 2.5f);
            Assert.DoesNotContain(Host.Output, line => line.StartsWith("Sound Explosion"));
            Play.Run(2f);
            Assert.Contains(Host.Output, line => line.StartsWith("Sound Explosion"));
            // The explosion throws the circle up; it then lands back at its starting x and z.
            Assert.True(circle.transform.position.y > start.y + 5f);
            Play.RunUntil(() => circle.OnGround, 5);
            Assert.Equal(new Vector2(start.x, start.z), new Vector2(circle.transform.position.x, circle.transform.position.z));
        }

        private static XElement Saved()
        {
            // Reads the saved file from disk each time, down to the current kid's state element.
            return XDocument.Load(ConstantPath.PATH_USER_DATA).Root.Element("currentKid").Element("state");
        }
    }
}
