// Stand-in for Unity's UnityEngine.MonoBehaviour and coroutines: StartCoroutine/StopCoroutine,
// Invoke/InvokeRepeating, and the yield instructions (WaitForSeconds, WaitForEndOfFrame,
// WaitForFixedUpdate, WaitUntil/WaitWhile, CustomYieldInstruction, nested IEnumerator or Coroutine).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, live, started;

        public bool useGUILayout { get; set; }

        public Coroutine StartCoroutine(IEnumerator routine) => Begin(routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = GetType().GetMethods(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)
                .FirstOrDefault(x => x.Name == methodName && typeof(IEnumerator).IsAssignableFrom(x.ReturnType));
            if (m == null) { Host.Print("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            object[] args = m.GetParameters().Length == 0 ? null : new[] { value };
            return Begin((IEnumerator)m.Invoke(this, args), methodName);
        }

        Coroutine Begin(IEnumerator routine, string methodName)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (destroyed || !go.activeInHierarchy)
            {
                Host.Print("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = this, root = routine, methodName = methodName };
            c.stack.Push(routine);
            World.coroutines.Add(c);
            c.Advance();
            return c;
        }

        public void StopCoroutine(IEnumerator routine) { foreach (Coroutine c in Mine()) if (c.root == routine) c.done = true; }
        public void StopCoroutine(Coroutine routine) { if (routine != null && routine.owner == this) routine.done = true; }
        public void StopCoroutine(string methodName) { foreach (Coroutine c in Mine()) if (c.methodName == methodName) c.done = true; }
        IEnumerable<Coroutine> Mine() => World.coroutines.Where(c => c.owner == this).ToList();

        public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, -1f);
        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            World.invokes.Add(new World.Invocation { target = this, method = methodName, at = Time.now + time, repeat = repeatRate, frame = Time.frameCount });
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingFor;
        internal double waitUntil;
        internal int yieldFrame;
        internal long yieldTick;
        internal bool done;

        internal bool Alive => !done && !owner.destroyed && owner.go != null && owner.go.activeInHierarchy;

        // Runs the routine until it yields something to wait for, or ends.
        internal void Advance()
        {
            while (true)
            {
                if (!Alive) { done = true; return; }
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Host.LogException(e); done = true; return; }
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) { done = true; return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { stack.Push(nested); continue; }
                waitingFor = y;
                yieldFrame = Time.frameCount;
                yieldTick = World.tick;
                if (y is WaitForSeconds w) waitUntil = Time.now + w.seconds;
                return;
            }
        }

        // Whether the yielded instruction lets the routine go on at this point of the frame.
        internal bool Ready(World.Phase phase)
        {
            object y = waitingFor;
            if (yieldTick >= World.tick) return false;
            switch (y)
            {
                case WaitForFixedUpdate _: return phase == World.Phase.Fixed;
                case WaitForEndOfFrame _: return phase == World.Phase.EndOfFrame;
            }
            if (phase != World.Phase.Update || yieldFrame >= Time.frameCount) return false;
            switch (y)
            {
                case WaitForSeconds _: return Time.now >= waitUntil - 1e-6;
                case Coroutine c: return c.done;
                case CustomYieldInstruction cy: return !cy.keepWaiting;
                case IYieldDone d: return d.Done;
                default: return true;
            }
        }
    }

    // Anything that a coroutine may yield and that finishes on its own (WWW, AsyncOperation).
    internal interface IYieldDone { bool Done { get; } }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly double until;
        public WaitForSecondsRealtime(float time) { until = Time.unscaledNow + time; }
        public override bool keepWaiting => Time.unscaledNow < until - 1e-6;
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => predicate();
    }
}
