// Stand-in for Unity's UnityEngine.Input on a handheld Android phone: the host's finger (Host.Press/
// Move/Release) is touch 0 and mouse button 0 at once; Host.Key gives GetKeyDown for one frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        /// <summary>
        /// This is always 1 here, while Unity counts quick repeated taps at the same spot.
        /// </summary>
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        Mouse0 = 323, Menu = 319,
    }

    public static class Input
    {
        // What the host did since the last frame, turned into this frame's state by BeginFrame.
        static bool fingerDown, pressedSinceFrame, releasedSinceFrame;
        static Vector2 fingerPos, lastFramePos;
        static readonly HashSet<KeyCode> keysQueued = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>();
        static bool touching, began, ended;
        static Touch[] current = new Touch[0];

        /// <summary>
        /// This is stored but unused. The host drives a single finger, so touchCount is never more
        /// than one, whatever this is set to.
        /// </summary>
        public static bool multiTouchEnabled { get; set; } = true;
        public static int touchCount => current.Length;
        public static Touch[] touches => (Touch[])current.Clone();
        public static Touch GetTouch(int index) => current[index];
        public static Vector3 mousePosition => new Vector3(fingerPos.x, fingerPos.y, 0);

        public static bool GetMouseButton(int button) => button == 0 && (touching || began);
        public static bool GetMouseButtonDown(int button) => button == 0 && began;
        public static bool GetMouseButtonUp(int button) => button == 0 && ended;
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);

        internal static void HostPress(Vector2 p) { fingerDown = true; pressedSinceFrame = true; fingerPos = p; }
        internal static void HostMove(Vector2 p) { if (fingerDown) fingerPos = p; }
        internal static void HostRelease() { if (fingerDown || pressedSinceFrame) releasedSinceFrame = true; fingerDown = false; }
        internal static void HostKey(KeyCode key) { keysQueued.Add(key); }

        internal static void BeginFrame()
        {
            keysDown.Clear();
            keysDown.UnionWith(keysQueued);
            keysQueued.Clear();
            began = pressedSinceFrame;
            // A press and release between two frames still shows as Began this frame, Ended the next.
            ended = releasedSinceFrame && !began;
            pressedSinceFrame = false;
            if (ended) releasedSinceFrame = false;
            touching = fingerDown || began;
            if (began || touching || ended)
            {
                Vector2 delta = began ? Vector2.zero : fingerPos - lastFramePos;
                TouchPhase phase = began ? TouchPhase.Began : ended ? TouchPhase.Ended
                    : delta.sqrMagnitude > 0 ? TouchPhase.Moved : TouchPhase.Stationary;
                current = new[] { new Touch { fingerId = 0, position = fingerPos, deltaPosition = delta, deltaTime = Time.deltaTime, tapCount = 1, phase = phase } };
                if (ended) touching = false;
            }
            else current = new Touch[0];
            lastFramePos = fingerPos;
        }

        internal static void ResetAll()
        {
            fingerDown = pressedSinceFrame = releasedSinceFrame = touching = began = ended = false;
            fingerPos = lastFramePos = Vector2.zero;
            keysQueued.Clear(); keysDown.Clear();
            current = new Touch[0];
        }
    }
}
