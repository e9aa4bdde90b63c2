// Stand-in for Unity's UnityEngine.SceneManagement: scenes are built in code by builders the host
// registers; loading destroys every object not kept by DontDestroyOnLoad, then runs the builder.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction, IYieldDone
    {
        internal bool done;
        public bool isDone => done;
        public float progress => done ? 1f : 0f;
        public bool allowSceneActivation { get; set; } = true;
        bool IYieldDone.Done => done;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal string m_name;
        public string name => m_name;
    }

    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        static readonly List<KeyValuePair<string, Action>> builders = new List<KeyValuePair<string, Action>>();
        static Scene active = new Scene { m_name = "" };
        static string pending;
        static AsyncOperation pendingOp;

        public static int sceneCountInBuildSettings => builders.Count;

        // Host side: the builder creates the scene's objects in code.
        public static void Register(string sceneName, Action build)
        {
            builders.RemoveAll(p => p.Key == sceneName);
            builders.Add(new KeyValuePair<string, Action>(sceneName, build));
        }

        public static Scene GetActiveScene() => active;

        public static void LoadScene(int sceneBuildIndex) => LoadScene(builders[sceneBuildIndex].Key);
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            // As in Unity, a load asked for during a frame happens at its end; the host's own load is immediate.
            if (World.inFrame) { pending = sceneName; pendingOp = null; }
            else Load(sceneName);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            pending = sceneName;
            pendingOp = new AsyncOperation();
            return pendingOp;
        }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(builders[sceneBuildIndex].Key);

        internal static void RunPendingLoad()
        {
            if (pending == null || (pendingOp != null && !pendingOp.allowSceneActivation)) return;
            string name = pending;
            AsyncOperation op = pendingOp;
            pending = null; pendingOp = null;
            Load(name);
            if (op != null) op.done = true;
        }

        static void Load(string sceneName)
        {
            int index = builders.FindIndex(p => p.Key == sceneName);
            if (index < 0) throw new ArgumentException("Scene '" + sceneName + "' couldn't be loaded because it has not been registered by the host.");
            foreach (GameObject go in World.objects.ToArray())
                if (!go.destroyed && go.transform.parentField == null && !go.keep) World.DestroyNow(go);
            World.pendingDestroys.RemoveAll(d => d.Key.destroyed);
            active = new Scene { m_name = sceneName };
            Time.LevelLoaded();
            // As in Unity, every object of the scene exists (fields set) before the first Awake.
            var before = new HashSet<GameObject>(World.objects);
            World.building = true;
            try { builders[index].Value(); }
            finally { World.building = false; }
            foreach (GameObject go in World.objects.ToArray())
                if (!before.Contains(go)) World.Activate(go);
        }

        internal static void ResetAll()
        {
            builders.Clear();
            active = new Scene { m_name = "" };
            pending = null; pendingOp = null;
        }
    }
}
