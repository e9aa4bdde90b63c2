// Stand-in for the iTween plug-in: a tween is a component added to its target GameObject that
// moves, scales, punches or counts over its time in Update (Time.deltaTime), eased, and sends its
// callbacks by name with SendMessage. Hash keys are case-insensitive, as in the plug-in. A new move,
// scale or punch on an object stops the running one of the same kind; value tweens run side by side.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        easeOutExpo,
        linear,
        easeOutBounce
    }

    private enum Kind
    {
        Value,
        Move,
        Scale,
        Punch
    }

    private Kind kind;
    private Hashtable args;
    private float duration;
    private float delay;
    private EaseType ease;
    private bool isLocal;
    private object from;
    private object to;
    private Vector3 start;
    private float elapsed;
    private bool started;
    private bool stopped;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable table = new Hashtable(args.Length / 2);
        for (int i = 0; i < args.Length - 1; i += 2)
        {
            table.Add(args[i], args[i + 1]);
        }
        return table;
    }

    public static void ValueTo(GameObject target, Hashtable args)
    {
        Hashtable clean = Clean(args);
        Launch(target, Kind.Value, clean, clean["from"], clean["to"]);
    }

    public static void MoveTo(GameObject target, Vector3 position, float time)
    {
        MoveTo(target, Hash("position", position, "time", time));
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        Hashtable clean = Clean(args);
        object position = clean["position"];
        if (position is Transform)
        {
            position = ((Transform)position).position;
        }
        Launch(target, Kind.Move, clean, null, position);
    }

    public static void ScaleTo(GameObject target, Vector3 scale, float time)
    {
        Launch(target, Kind.Scale, Hash("time", time), null, scale);
    }

    public static void PunchScale(GameObject target, Vector3 amount, float time)
    {
        Launch(target, Kind.Punch, Hash("time", time), null, amount);
    }

    /// <summary>Removes every tween on the target (not on its children).</summary>
    public static void Stop(GameObject target)
    {
        foreach (iTween tween in target.GetComponents<iTween>())
        {
            tween.Dispose();
        }
    }

    /// <summary>Lower-cases the keys and turns whole and double numbers into floats.</summary>
    private static Hashtable Clean(Hashtable args)
    {
        Hashtable clean = new Hashtable(args.Count);
        foreach (DictionaryEntry entry in args)
        {
            object value = entry.Value;
            if (value is int || value is double || value is long)
            {
                value = Convert.ToSingle(value);
            }
            clean[entry.Key.ToString().ToLowerInvariant()] = value;
        }
        return clean;
    }

    private static void Launch(GameObject target, Kind kind, Hashtable args, object from, object to)
    {
        if (kind != Kind.Value)
        {
            foreach (iTween other in target.GetComponents<iTween>())
            {
                if (other.kind == kind && !other.stopped)
                {
                    if (kind == Kind.Punch && other.started)
                    {
                        target.transform.localScale = other.start;
                    }
                    other.Dispose();
                }
            }
        }

        iTween tween = target.AddComponent<iTween>();
        tween.kind = kind;
        tween.args = args;
        tween.from = from;
        tween.to = to;
        tween.duration = args.Contains("time") ? Convert.ToSingle(args["time"]) : 1f;
        tween.delay = args.Contains("delay") ? Convert.ToSingle(args["delay"]) : 0f;
        tween.isLocal = args.Contains("islocal") && (bool)args["islocal"];
        object ease = args["easetype"];
        tween.ease = ease is EaseType ? (EaseType)ease
            : ease is string ? (EaseType)Enum.Parse(typeof(EaseType), (string)ease, true)
            : kind == Kind.Value ? EaseType.linear : EaseType.easeOutExpo;
    }

    private void Dispose()
    {
        stopped = true;
        Destroy(this);
    }

    private void Update()
    {
        if (stopped)
        {
            return;
        }
        elapsed += Time.deltaTime;
        if (elapsed < delay)
        {
            return;
        }
        if (!started)
        {
            started = true;
            start = kind == Kind.Move ? (isLocal ? transform.localPosition : transform.position) : transform.localScale;
            Call("onstart", "onstarttarget", null);
        }

        float t = duration <= 0f ? 1f : Mathf.Clamp01((elapsed - delay) / duration);
        Apply(t);
        if (t >= 1f)
        {
            Dispose();
            Call("oncomplete", "oncompletetarget", args["oncompleteparams"]);
        }
    }

    private void Apply(float t)
    {
        float eased = t >= 1f ? 1f : Ease(ease, t);
        switch (kind)
        {
            case Kind.Value:
                Call("onupdate", "onupdatetarget", Lerp(from, to, eased));
                break;
            case Kind.Move:
                Vector3 position = start + ((Vector3)to - start) * eased;
                if (isLocal)
                {
                    transform.localPosition = position;
                }
                else
                {
                    transform.position = position;
                }
                break;
            case Kind.Scale:
                transform.localScale = start + ((Vector3)to - start) * eased;
                break;
            case Kind.Punch:
                transform.localScale = start + (Vector3)to * Punch(t);
                break;
        }
    }

    private void Call(string key, string targetKey, object value)
    {
        string method = args[key] as string;
        if (string.IsNullOrEmpty(method))
        {
            return;
        }
        GameObject receiver = args[targetKey] as GameObject ?? gameObject;
        if (value == null)
        {
            receiver.SendMessage(method, SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            receiver.SendMessage(method, value, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>The value between from and to, of their own type (float, Vector2, Vector3, Color, Rect).</summary>
    private static object Lerp(object from, object to, float t)
    {
        if (from is Vector2)
        {
            Vector2 a = (Vector2)from;
            return a + ((Vector2)to - a) * t;
        }
        if (from is Vector3)
        {
            Vector3 a = (Vector3)from;
            return a + ((Vector3)to - a) * t;
        }
        if (from is Color)
        {
            Color a = (Color)from;
            Color b = (Color)to;
            return new Color(Mix(a.r, b.r, t), Mix(a.g, b.g, t), Mix(a.b, b.b, t), Mix(a.a, b.a, t));
        }
        if (from is Rect)
        {
            Rect a = (Rect)from;
            Rect b = (Rect)to;
            return new Rect(Mix(a.x, b.x, t), Mix(a.y, b.y, t), Mix(a.width, b.width, t), Mix(a.height, b.height, t));
        }
        return Mix(Convert.ToSingle(from), Convert.ToSingle(to), t);
    }

    private static float Mix(float a, float b, float t)
    {
        return a + (b - a) * t;
    }

    private static float Ease(EaseType ease, float t)
    {
        switch (ease)
        {
            case EaseType.easeOutExpo:
                return 1f - Mathf.Pow(2f, -10f * t);
            case EaseType.easeOutBounce:
                if (t < 1f / 2.75f)
                {
                    return 7.5625f * t * t;
                }
                if (t < 2f / 2.75f)
                {
                    t -= 1.5f / 2.75f;
                    return 7.5625f * t * t + 0.75f;
                }
                if (t < 2.5f / 2.75f)
                {
                    t -= 2.25f / 2.75f;
                    return 7.5625f * t * t + 0.9375f;
                }
                t -= 2.625f / 2.75f;
                return 7.5625f * t * t + 0.984375f;
            default:
                return t;
        }
    }

    /// <summary>A shake that dies out: 0 at the start and the end, the full amount early on.</summary>
    private static float Punch(float t)
    {
        if (t <= 0f || t >= 1f)
        {
            return 0f;
        }
        const float period = 0.3f;
        return Mathf.Pow(2f, -10f * t) * Mathf.Sin(t * 2f * Mathf.PI / period);
    }
}
