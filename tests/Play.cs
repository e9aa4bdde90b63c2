/*
 * Test harness: the data folder is a fresh temporary folder, set before any game class is touched
 * (ConstantPath reads it once) and emptied before each launch; the account server stand-in runs
 * in-process on a free loopback port; the game runs through the Player's scenes and commands,
 * one test at a time. The helpers the tests share are here: the gate's answer, buying, entering a
 * mode, finishing a level, the finger's moves and the paths the commands name objects by.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public static class Play
    {
        public static readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);
        public static Server.AccountServer Server;

        [ModuleInitializer]
        internal static void Init()
        {
            Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", DataPath);
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Environment.SetEnvironmentVariable("SERVER_HOST", "http://127.0.0.1:" + port);
            Server = new Server.AccountServer("http://127.0.0.1:" + port + "/");
            Server.Start();
            Player.Commands.RunFrames = Frames;
        }

        /// <summary>A new user's first launch: empty data folder, then the loading screen until the main menu.</summary>
        public static void Launch()
        {
            Host.Reset();
            if (Directory.Exists(DataPath))
            {
                Directory.Delete(DataPath, true);
            }
            Directory.CreateDirectory(DataPath);
            Relaunch();
        }

        /// <summary>The app started again on the same data folder.</summary>
        public static void Relaunch()
        {
            Host.Reset();
            ResetSingletons();
            Player.Commands.NewOutput();
            Player.Scenes.RegisterAll();
            // The same layouts on every run.
            UnityEngine.Random.InitState(1);
            SceneManager.LoadScene("LoadingScreen");
            RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu", 30);
        }

        /// <summary>Frames stepped faster than real time, slow enough that no request times out.</summary>
        public static void Frames(int n)
        {
            for (int i = 0; i < n; i++)
            {
                Player.Commands.Frame();
                Thread.Sleep(2);
            }
        }

        public static void Run(float seconds)
        {
            Frames((int)Math.Round(seconds / Host.FrameTime));
        }

        public static void RunUntil(Func<bool> done, float seconds)
        {
            for (float t = 0; !done(); t += Host.FrameTime)
            {
                Assert.True(t < seconds, "timed out; output:\n" + string.Join("\n", Host.Output.TakeLast(40)));
                Frames(1);
            }
        }

        /// <summary>A typed command, as in the Player; returns what it printed.</summary>
        public static string Do(string command)
        {
            return Player.Commands.Execute(command);
        }

        /// <summary>The full version bought on the home screen, the store approving it for this purchase only.</summary>
        public static void Buy()
        {
            UnityEngine.Purchasing.StoreStandIn.approvePurchases = true;
            try
            {
                Run(1); // the store answers
                Do("tap Canvas/Home/BuyButton");
                Run(1);
                Answer();
                Run(1.5f);
                Do("tap Canvas/InAppPurchasePopup/Buy");
                Run(1);
            }
            finally
            {
                UnityEngine.Purchasing.StoreStandIn.approvePurchases = false;
            }
            Assert.True(AccountManager.Instance.InApp());
        }

        /// <summary>A new user enters a mode at a saved level (books off), with the full version bought first if asked.</summary>
        public static void Enter(GameModes mode, int level, bool buy = false)
        {
            Launch();
            if (buy)
            {
                Buy();
            }
            AccountManager.Instance.user.levelsBetweenRewards = ContentMenuSettings.PENGUIN_FREQUENCY_MAX;
            AccountManager.Instance.CurrentKid.state.InitGameStateModes();
            AccountManager.Instance.CurrentKid.state.UpdateGameModeState(level, mode);
            Do("tap Canvas/Home/" + mode + "Button");
            Run(2);
            Assert.Equal(level, ShapeAndColorGameManager.Instance.currentLevel);
        }

        /// <summary>Plays the level to its end, each hole getting the shape of its shape and colour (again if it came back),
        /// until the book, the paywall or the next level comes.</summary>
        public static void FinishLevel()
        {
            Run(1); // the level settles
            ShapeAndColorGameManager game = ShapeAndColorGameManager.Instance;
            int level = game.currentLevel;
            for (int i = 0; i < 12 && Holes().Any(h => !h.holeCompleted); i++)
            {
                ObjectiveHole hole = Holes().First(h => !h.holeCompleted);
                Shape shape = Shapes().FirstOrDefault(s => s.shape == hole.shape && s.color == hole.color);
                if (shape != null)
                {
                    Drag(shape, hole);
                }
                Run(1);
            }
            RunUntil(() => Find<RewardBookManager>().minigameIsActive || GameSceneInterfaceManager.Instance.IsPaywallActive() || game.currentLevel != level, 8);
        }

        /// <summary>The path the Player's commands know an object by ("#k" for the k-th of a name among its siblings).</summary>
        public static string PathOf(GameObject go)
        {
            Transform parent = go.transform.parent;
            var siblings = parent == null ? Player.Commands.Roots() : Enumerable.Range(0, parent.childCount).Select(i => parent.GetChild(i).gameObject).ToList();
            int k = siblings.TakeWhile(s => s != go).Count(s => s.name == go.name) + 1;
            return (parent == null ? "" : PathOf(parent.gameObject) + "/") + go.name + (k == 1 ? "" : "#" + k);
        }

        /// <summary>The grown-ups' gate (the scene's MenuEquation) answered on its keys: the product of its two numbers, or a wrong one.</summary>
        public static void Answer(bool right = true)
        {
            MenuEquation gate = Find<MenuEquation>();
            foreach (char digit in (int.Parse(gate.txtNumber1.text) * int.Parse(gate.txtNumber2.text) + (right ? 0 : 1)).ToString())
            {
                Do("tap Canvas/MenuEquation/Popup/Key" + digit);
            }
        }

        public static T Find<T>() where T : UnityEngine.Object
        {
            return UnityEngine.Object.FindObjectOfType<T>();
        }

        /// <summary>The ground of the level being played: the upper one.</summary>
        public static GameObject Ground()
        {
            return new[] { "GroundOne", "GroundTwo" }.Select(Player.Commands.Find).OrderBy(g => -g.transform.position.y).First();
        }

        public static List<ObjectiveHole> Holes()
        {
            return Ground().GetComponentsInChildren<ObjectiveHole>().ToList();
        }

        public static List<Shape> Shapes()
        {
            return Object.FindObjectsOfType<Shape>().Where(s => s.OnGround && Mathf.Abs(s.transform.position.y - Ground().transform.position.y) < 2f).ToList();
        }

        /// <summary>Drags a shape onto a target, by a side when machines, shapes or holes of its shape in another colour are in the way.</summary>
        public static string Drag(Shape shape, Component target)
        {
            return Swipe(shape, Route(shape, target.transform.position, target.transform)) + Lift();
        }

        /// <summary>The points a finger goes through to bring a shape to a place: straight, or by one side within the walls,
        /// away from machines, other shapes and holes of its shape in another colour.</summary>
        public static Vector3[] Route(Shape shape, Vector3 to, params Transform[] targets)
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
        public static string Swipe(Shape shape, params Vector3[] points)
        {
            Vector3 from = shape.transform.position;
            string said = Do(Point("press", from));
            foreach (Vector3 to in points)
            {
                for (int i = 1; i <= 10; i++)
                {
                    said += Do(Point("move", Vector3.Lerp(from, to, i / 10f)));
                }
                said += Do("wait 0.3"); // the shape catches up before the finger turns
                from = to;
            }
            return said;
        }

        /// <summary>The finger held still a moment (the shape catches up), then lifted.</summary>
        public static string Lift()
        {
            return Do("wait 0.1") + Do("release") + Do("wait 0.1");
        }

        /// <summary>A finger command ("press", "move") at the screen point of a place on the ground.</summary>
        public static string Point(string command, Vector3 world)
        {
            Vector3 p = Camera.main.WorldToScreenPoint(world);
            return string.Format(CultureInfo.InvariantCulture, "{0} {1} {2}", command, p.x, p.y);
        }

        /// <summary>Distance on the ground from p to the segment a-b.</summary>
        public static float Distance(Vector3 p, Vector3 a, Vector3 b)
        {
            Vector3 ab = b - a;
            Vector3 d = a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / Mathf.Max(ab.sqrMagnitude, 1e-6f)) - p;
            d.y = 0f;
            return d.magnitude;
        }

        /// <summary>The game's static singletons (the process outlives a launch, the app would not).</summary>
        private static void ResetSingletons()
        {
            foreach (Type type in typeof(AccountManager).Assembly.GetTypes())
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (!field.IsLiteral && !field.IsInitOnly && field.FieldType == type)
                    {
                        field.SetValue(null, null);
                    }
                }
            }
            // The old RequestManager's reply parser, else every reply is parsed once per launch.
            typeof(AsyncHttpRequest).GetField("eventCallbackParser", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        }
    }
}
