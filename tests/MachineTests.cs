/*
 * Machines in a level: a shape machine section turns a shape into its own type and lights up, a
 * colour machine section gives its colour and the two mixable ones their mix, and the help arrow of
 * the first machine level, all by pushing shapes with the finger (the finger's helpers are in Play).
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Tests.Play;
using Object = UnityEngine.Object;

namespace Tests
{
    public class MachineTests
    {
        [Fact]
        public void ShapeSectionTurnsAnotherShapeIntoItsTypeLitUntilExitOrForOneAndAHalfSeconds()
        {
            Play.Enter(GameModes.Shapes, 4); // a red star without a hole, a red circle hole, sections Circle Square Triangle
            Shape star = Shapes().Single(s => s.shape == ShapeType.Star);
            ShapeMachineTransformer circle = Object.FindObjectsOfType<ShapeMachineTransformer>().Single(t => t.shapeSymbol.sprite.name == "CircleSymbol");
            Vector3 front = Approach(star, new[] { circle.transform }, out Vector3 at);
            string said = Swipe(star, at) + Play.Do("wait 0.3");
            Assert.Equal(ShapeType.Circle, star.shape);
            Assert.Contains("Sound ShapeTransformation", said);
            Assert.True(Lit(circle));
            Play.Do("wait 1.5"); // still pushed against it
            Assert.False(Lit(circle));
            Play.Do("release");

            said = Swipe(star, front) + Lift() + Swipe(star, at) + Play.Do("wait 0.2");
            Assert.True(Lit(circle));
            Assert.Equal(ShapeType.Circle, star.shape);
            Assert.DoesNotContain("ShapeTransformation", said);
            Play.Do("release");
            Swipe(star, front);
            Assert.False(Lit(circle)); // left it
            Lift();
            Drag(star, Holes().Single(h => h.shape == ShapeType.Circle));
            Play.Run(0.5f);
            Assert.True(Holes().Single(h => h.shape == ShapeType.Circle).holeCompleted);
        }

        [Fact]
        public void ColourSectionGivesItsColourAndTheTwoMixableSectionsTheirMix()
        {
            Play.Enter(GameModes.Colors, 7); // a green square without a hole, an orange square hole; sections Red Yellow Green
            Shape square = Shapes().Single(s => s.shape == ShapeType.Square);
            Transform[] sections = Object.FindObjectsOfType<ColorMachineSection>().Select(c => c.transform).OrderBy(t => t.name).ToArray();
            Assert.Contains("Sound ColorTransformation", Through(square, sections[0]));
            Assert.Equal(ShapeColor.Red, square.color);
            Assert.DoesNotContain("Sound ColorTransformation", Through(square, sections[0]));

            Assert.Contains("Sound ColorTransformation", Through(square, sections[0], sections[1]));
            Assert.Equal(ShapeColor.Orange, square.color);
            Drag(square, Holes().Single(h => h.shape == ShapeType.Square));
            Play.Run(0.5f);
            Assert.Equal(1, AccountManager.Instance.CurrentKid.state.GetColorMastery(ShapeColor.Orange));
        }

        [Fact]
        public void FirstMachineLevelShowsTheHelpArrowUntilAMachineChangesAShape()
        {
            Play.Enter(GameModes.Colors, 3);
            FinishLevel();
            Play.Run(1); // the next level's shapes land
            GameObject arrow = Player.Commands.Find("HelpArrow(Clone)");
            Assert.True(arrow != null && arrow.activeInHierarchy);
            Play.Run(0.5f);
            Vector3 machine = Object.FindObjectOfType<ColorMachine>().transform.position, tip = arrow.transform.position;
            Assert.Contains(Shapes(), s => Mathf.Abs(Vector3.Distance(s.transform.position, tip) - 1.8f) < 0.2f // beside a shape, towards the machine
                && Vector3.Dot((tip - s.transform.position).normalized, (machine - s.transform.position).normalized) > 0.95f);

            Shape yellow = Shapes().Single(s => s.color == ShapeColor.Yellow);
            Through(yellow, Object.FindObjectsOfType<ColorMachineSection>().Single(c => c.sectionColor == ShapeColor.Red).transform);
            Assert.Equal(ShapeColor.Red, yellow.color);
            Assert.True(arrow == null);
        }

        private static bool Lit(ShapeMachineTransformer section)
        {
            float power = section.sectionRenderer.material.GetFloat("_Power");
            Assert.Equal(section.shapeSymbol.sprite.name.EndsWith("Lit"), power > 1f);
            return power > 1f;
        }

        /// <summary>Where a shape stands before the machine sections (one, or between two), facing them: brought there; at is their middle.</summary>
        private static Vector3 Approach(Shape shape, Transform[] sections, out Vector3 at)
        {
            at = sections.Aggregate(Vector3.zero, (sum, t) => sum + t.position) / sections.Length;
            Vector3 front = sections[0].parent.forward * 2f;
            front = at + (Vector3.Dot(shape.transform.position - at, front) < 0f ? -front : front);
            Swipe(shape, Route(shape, front, sections));
            Lift();
            return front;
        }

        /// <summary>Pushes a shape into machine sections from the machine's front, then back out; returns what was printed.</summary>
        private static string Through(Shape shape, params Transform[] sections)
        {
            Vector3 front = Approach(shape, sections, out Vector3 at);
            return Swipe(shape, at) + Lift() + Play.Do("wait 0.6") + Swipe(shape, front) + Lift();
        }
    }
}
