/*
 * Machines in a level: a shape machine section turns a shape into its own type and lights up, a
 * colour machine section gives its colour and the two mixable ones their mix, and the help arrow of
 * the first machine level, all by pushing shapes with the finger: the finger's helpers are here
 * (LevelTests' Drag uses them), the level's in LevelTests.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;
using static Tests.LevelTests;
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
            Solve();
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

        /// <summary>The points a finger goes through to bring a shape to a place: straight, or by one side within the walls,
        /// away from machines, other shapes and holes of its shape in another colour.</summary>
        internal static Vector3[] Route(Shape shape, Vector3 to, params Transform[] targets)
        {
            Vector3 from = shape.transform.position;
            List<Vector3> obstacles = Holes().Where(h => h.shape == shape.shape && h.color != shape.color).Select(h => h.transform)
                .Concat(Object.FindObjectsOfType<MonoBehaviour>().Where(m => m is ColorMachineSection || m is ShapeMachineTransformer || (m is Shape && m != shape && Shapes().Contains(m))).Select(m => m.transform))
                .Where(t => !targets.Contains(t)).Select(t => t.position).ToList();
            Func<Vector3[], float> room = points => points.Zip(points.Skip(1), (a, b) => obstacles.Select(p => Distance(p, a, b)).DefaultIfEmpty(9f).Min()).Min();
            Vector3 side = Vector3.Cross(to - from, Vector3.up).normalized;
            Bounds ground = Ground().GetComponentInChildren<Collider>().bounds;
            ground.extents -= Vector3.one; // within the walls
            return new[] { 0f, 2f, -2f, 3.5f, -3.5f, 5f, -5f, 7f, -7f }.Select(k => k == 0f ? new[] { from, to } : new[] { from, ground.ClosestPoint((from + to) / 2f + side * k), to })
                .OrderByDescending(r => Mathf.Min(room(r), 2.5f) - r.Length * 0.01f).First().Skip(1).ToArray();
        }

        /// <summary>A finger pressed on the shape and moved through each point, ten frames a leg.</summary>
        internal static string Swipe(Shape shape, params Vector3[] points)
        {
            Vector3 from = shape.transform.position;
            string said = Play.Do(Point("press", from));
            foreach (Vector3 to in points)
            {
                for (int i = 1; i <= 10; i++)
                {
                    said += Play.Do(Point("move", Vector3.Lerp(from, to, i / 10f)));
                }
                said += Play.Do("wait 0.3"); // the shape catches up before the finger turns
                from = to;
            }
            return said;
        }

        /// <summary>The finger held still a moment (the shape catches up), then lifted.</summary>
        internal static string Lift()
        {
            return Play.Do("wait 0.1") + Play.Do("release") + Play.Do("wait 0.1");
        }

        private static string Point(string command, Vector3 world)
        {
            Vector3 p = Camera.main.WorldToScreenPoint(world);
            return string.Format(CultureInfo.InvariantCulture, "{0} {1} {2}", command, p.x, p.y);
        }

        /// <summary>Distance on the ground from p to the segment a-b.</summary>
        internal static float Distance(Vector3 p, Vector3 a, Vector3 b)
        {
            Vector3 ab = b - a;
            Vector3 d = a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / Mathf.Max(ab.sqrMagnitude, 1e-6f)) - p;
            d.y = 0f;
            return d.magnitude;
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
