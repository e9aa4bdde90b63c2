// Stand-in for the Unity player loop, Time and Screen. `Host` is the host's side (the Player and the
// tests): it runs frames, feeds the touch screen, keys and project settings, and collects printed lines.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Host
    {
        public const float FrameTime = 1f / 30f;
        public static List<string> Output = new List<string>();
        static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        static readonly Dictionary<int, string> layerNames = new Dictionary<int, string>
        {
            { 0, "Default" }, { 1, "TransparentFX" }, { 2, "Ignore Raycast" }, { 4, "Water" }, { 5, "UI" },
        };

        public static void Print(string line)
        {
            lock (Output) Output.Add(line);
            Console.Out.WriteLine(line);
        }
        internal static void LogException(Exception e) => Print(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);

        public static void Post(Action action) => posted.Enqueue(action);
        private static readonly FrameContext frameContext = new FrameContext();
        private sealed class FrameContext : System.Threading.SynchronizationContext
        {
            public override void Post(System.Threading.SendOrPostCallback d, object state) => Host.Post(() => d(state));
        }
        public static void Press(Vector2 screenPixels) => Input.HostPress(screenPixels);
        public static void Move(Vector2 screenPixels) => Input.HostMove(screenPixels);
        public static void Release() => Input.HostRelease();
        public static void Key(KeyCode key) => Input.HostKey(key);

        // The phone's app switch: OnApplicationPause(paused) to the scripts of every active object.
        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour mb in World.behaviours.ToArray())
                if (!mb.destroyed && mb.go.activeInHierarchy) Messages.Call(mb, "OnApplicationPause", paused);
        }

        public static void SetLayerName(int layer, string name) => layerNames[layer] = name;
        internal static int LayerOf(string name) => layerNames.Where(p => p.Value == name).Select(p => p.Key).DefaultIfEmpty(-1).First();

        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
            for (int i = 0; i < frames; i++) Frame();
        }

        public static void Frame()
        {
            World.inFrame = true;
            // As Unity's main thread: work posted to its synchronization context runs on the frame loop.
            System.Threading.SynchronizationContext.SetSynchronizationContext(frameContext);
            try
            {
                Time.BeginFrame();
                while (posted.TryDequeue(out Action a)) Guard(a);
                Input.BeginFrame();
                World.RunStarts();
                Time.fixedAccumulator += Time.deltaTime;
                while (Time.fixedAccumulator >= Time.fixedDeltaTime - 1e-6)
                {
                    Time.fixedAccumulator -= Time.fixedDeltaTime;
                    Time.inFixedStep = true;
                    Time.fixedNow += Time.fixedDeltaTime;
                    World.CallAll("FixedUpdate");
                    Physics.Step(Time.fixedDeltaTime);
                    Time.inFixedStep = false;
                    World.ResumeCoroutines(World.Phase.Fixed);
                }
                World.RunStarts();
                World.CallAll("Update");
                World.RunInvokes();
                World.ResumeCoroutines(World.Phase.Update);
                World.CallAll("LateUpdate");
                World.ResumeCoroutines(World.Phase.EndOfFrame);
                World.RunDestroys();
                SceneManagement.SceneManager.RunPendingLoad();
            }
            finally { World.inFrame = false; }
        }

        static void Guard(Action a)
        {
            try { a(); } catch (Exception e) { LogException(e); }
        }

        public static void Reset()
        {
            foreach (GameObject go in World.objects.ToArray()) if (go.transform.parentField == null) World.DestroyNow(go);
            World.objects.Clear(); World.behaviours.Clear(); World.coroutines.Clear(); World.invokes.Clear(); World.pendingDestroys.Clear();
            while (posted.TryDequeue(out _)) { }
            SceneManagement.SceneManager.ResetAll();
            Time.ResetAll();
            Input.ResetAll();
            Physics.ResetAll();
            Screen.width = 1920; Screen.height = 1080;
            PlayerPrefs.ResetCache();
            AudioListener.volume = 1f;
            lock (Output) Output.Clear();
        }
    }

    // The live objects and the parts of the player loop that walk them.
    internal static class World
    {
        internal enum Phase { Fixed, Update, EndOfFrame }
        internal struct Invocation { public MonoBehaviour target; public string method; public double at; public float repeat; public int frame; }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<KeyValuePair<Object, double>> pendingDestroys = new List<KeyValuePair<Object, double>>();
        internal static bool inFrame, building;
        internal static long tick;

        // The object became active in the hierarchy (or got a component): Awake/OnEnable as in Unity.
        internal static void Activate(GameObject go)
        {
            if (building || go.destroyed || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
            {
                if (c.destroyed || c.go != go || !go.activeInHierarchy) continue;
                if (c is MonoBehaviour mb)
                {
                    if (!mb.awoken) { mb.awoken = true; Messages.Call(mb, "Awake"); }
                    if (mb.enabledField && !mb.live && !mb.destroyed && go.activeInHierarchy) { mb.live = true; Messages.Call(mb, "OnEnable"); }
                }
                else
                {
                    if (!c.engineAwoken) { c.engineAwoken = true; c.EngineAwake(); }
                    if (!c.engineLive && (!(c is Behaviour eb) || eb.enabledField)) { c.engineLive = true; c.EngineEnable(); }
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
                if (child.go.activeSelfField) Activate(child.go);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    foreach (Coroutine co in coroutines) if (co.owner == mb) co.done = true;
                    if (mb.live) { mb.live = false; Messages.Call(mb, "OnDisable"); }
                }
                else if (c.engineLive) { c.engineLive = false; c.EngineDisable(); }
            }
            foreach (Transform child in go.transform.children.ToArray())
                if (child.go.activeSelfField) Deactivate(child.go);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b is MonoBehaviour mb)
            {
                if (!mb.awoken) return;
                if (mb.enabledField && !mb.live) { mb.live = true; Messages.Call(mb, "OnEnable"); }
                else if (!mb.enabledField && mb.live) { mb.live = false; Messages.Call(mb, "OnDisable"); }
            }
            else if (b.engineAwoken && b.enabledField != b.engineLive)
            {
                b.engineLive = b.enabledField;
                if (b.engineLive) b.EngineEnable(); else b.EngineDisable();
            }
        }

        internal static void DestroyNow(Object o)
        {
            if ((object)o == null || o.destroyed) return;
            if (o is GameObject go)
            {
                if (go.activeInHierarchy) Deactivate(go);
                DestroyTree(go);
                go.transform.parentField?.children.Remove(go.transform);
                go.transform.parentField = null;
            }
            else if (o is Transform) Host.Print("Destroying the transform component is not allowed.");
            else if (o is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    if (mb.live) { mb.live = false; Messages.Call(mb, "OnDisable"); }
                    if (mb.awoken) Messages.Call(mb, "OnDestroy");
                    behaviours.Remove(mb);
                }
                else
                {
                    if (c.engineLive) { c.engineLive = false; c.EngineDisable(); }
                    c.EngineDestroy();
                }
                c.destroyed = true;
                c.go.RemoveComponent(c);
            }
            else
            {
                Messages.Call(o, "OnDisable");
                Messages.Call(o, "OnDestroy");
                o.destroyed = true;
            }
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    if (mb.awoken) Messages.Call(mb, "OnDestroy");
                    behaviours.Remove(mb);
                }
                else c.EngineDestroy();
                c.destroyed = true;
            }
            foreach (Transform child in go.transform.children.ToArray()) DestroyTree(child.go);
            go.destroyed = true;
            objects.Remove(go);
        }

        internal static bool Runs(MonoBehaviour mb) => mb.live && !mb.destroyed && mb.go.activeInHierarchy;

        internal static void RunStarts()
        {
            tick++;
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (!mb.started && Runs(mb)) { mb.started = true; Messages.Call(mb, "Start"); }
        }

        internal static void CallAll(string message)
        {
            tick++;
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.started && Runs(mb) && Messages.Has(mb, message)) Messages.Call(mb, message);
        }

        internal static void RunInvokes()
        {
            tick++;
            foreach (Invocation inv in invokes.ToArray())
            {
                if (inv.target.destroyed) { invokes.Remove(inv); continue; }
                if (inv.frame >= Time.frameCount || Time.now < inv.at - 1e-6 || !inv.target.go.activeInHierarchy) continue;
                int index = invokes.IndexOf(inv);
                if (index < 0) continue;                        // cancelled meanwhile
                if (inv.repeat > 0) invokes[index] = new Invocation { target = inv.target, method = inv.method, at = inv.at + inv.repeat, repeat = inv.repeat, frame = inv.frame };
                else invokes.RemoveAt(index);
                if (!Messages.Call(inv.target, inv.method))
                    Host.Print("Trying to Invoke method: " + inv.target.GetType().Name + "." + inv.method + " couldn't be called.");
            }
        }

        internal static void ResumeCoroutines(Phase phase)
        {
            tick++;
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (!c.Alive) { c.done = true; continue; }
                if (c.Ready(phase)) c.Advance();
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void RunDestroys()
        {
            foreach (KeyValuePair<Object, double> d in pendingDestroys.ToArray())
                if (Time.now >= d.Value - 1e-6) { pendingDestroys.Remove(d); DestroyNow(d.Key); }
        }
    }

    public static class Time
    {
        internal static double now, unscaledNow, fixedNow, levelStart, fixedAccumulator;
        // A scene loaded since the last frame: its level time starts with the next frame, as in Unity.
        private static bool levelPending;
        internal static bool inFixedStep;
        static float m_deltaTime, m_unscaledDeltaTime;

        public static float deltaTime => inFixedStep ? fixedDeltaTime : m_deltaTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        /// <summary>
        /// Any value is stored here, negatives too. Unity logs an out-of-range error for a negative
        /// time scale.
        /// </summary>
        public static float timeScale { get; set; } = 1f;
        public static float time => inFixedStep ? (float)fixedNow : (float)now;
        public static float timeSinceLevelLoad => (float)(now - levelStart);
        public static int frameCount { get; private set; }

        internal static void BeginFrame()
        {
            frameCount++;
            // Every frame is exactly one thirtieth of a second of unscaled time. A Unity player's
            // frame length varies from frame to frame.
            m_unscaledDeltaTime = Host.FrameTime;
            m_deltaTime = Host.FrameTime * timeScale;
            now += m_deltaTime;
            unscaledNow += m_unscaledDeltaTime;
            if (levelPending) { levelStart = now; levelPending = false; }
        }
        internal static void LevelLoaded() { levelStart = now; levelPending = true; }
        internal static void ResetAll()
        {
            now = unscaledNow = fixedNow = levelStart = fixedAccumulator = 0; levelPending = false;
            frameCount = 0; m_deltaTime = m_unscaledDeltaTime = 0;
            timeScale = 1; fixedDeltaTime = 0.02f;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// These are plain writable fields set by the host, and Reset restores 1920 by 1080.
        /// Unity's Screen.width and Screen.height are read-only properties that give the real
        /// display size.
        /// </summary>
        public static int width = 1920;
        public static int height = 1080;
    }
}
