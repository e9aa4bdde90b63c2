// Stand-in for Unity's Animator and AnimationEvent: no clips are played; the parameters and states set
// are kept. The host may give an animator events that stand for its clips' animation events
// (AddClipEvent): after the trigger is set, the method is sent to its object after the delay; the
// empty trigger stands for the entry state's clip, which starts each time the animator is enabled.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationEvent
    {
        public float floatParameter;
        public int intParameter;
        public string stringParameter;
    }

    public class Animator : Behaviour
    {
        // Lists, not dictionaries, so that an instantiated copy gets its own.
        private List<KeyValuePair<string, object>> parameters = new List<KeyValuePair<string, object>>();
        private List<KeyValuePair<string, KeyValuePair<string, float>>> clipEvents = new List<KeyValuePair<string, KeyValuePair<string, float>>>();

        /// <summary>Every trigger set, in order (host-side record).</summary>
        public List<string> triggers = new List<string>();

        /// <summary>The state last entered by CrossFade.</summary>
        public string state;

        /// <summary>Host-side: after SetTrigger(trigger), method is sent (SendMessage) to this object after delay seconds.
        /// A trigger written "Name=true" or "Name=false" stands for SetBool(Name) changing to that value; "" for the entry state.</summary>
        public void AddClipEvent(string trigger, string method, float delay)
        {
            clipEvents.Add(new KeyValuePair<string, KeyValuePair<string, float>>(trigger, new KeyValuePair<string, float>(method, delay)));
        }

        public void SetTrigger(string name)
        {
            Set(name, true);
            triggers.Add(name);
            StartClip(name);
        }

        public void ResetTrigger(string name) { Set(name, false); }
        public bool GetBool(string name) { return Get(name) is bool b && b; }

        public void SetBool(string name, bool value)
        {
            bool changed = GetBool(name) != value;
            Set(name, value);
            if (changed)
            {
                StartClip(name + "=" + (value ? "true" : "false"));
            }
        }

        internal override void EngineEnable() { StartClip(""); }

        private void StartClip(string key)
        {
            if (!isActiveAndEnabled)
            {
                return;
            }
            foreach (KeyValuePair<string, KeyValuePair<string, float>> clipEvent in clipEvents)
            {
                if (clipEvent.Key == key)
                {
                    ClipClock clock = GetComponent<ClipClock>() ?? gameObject.AddComponent<ClipClock>();
                    clock.StartCoroutine(clock.Send(clipEvent.Value.Key, clipEvent.Value.Value));
                }
            }
        }

        public void CrossFade(string stateName, float transitionDuration)
        {
            state = stateName;
        }

        private void Set(string name, object value)
        {
            parameters.RemoveAll(p => p.Key == name);
            parameters.Add(new KeyValuePair<string, object>(name, value));
        }

        private object Get(string name)
        {
            foreach (KeyValuePair<string, object> p in parameters)
            {
                if (p.Key == name)
                {
                    return p.Value;
                }
            }
            return null;
        }
    }

    /// <summary>Keeps time for an animator's clip events on the frame loop.</summary>
    internal class ClipClock : MonoBehaviour
    {
        internal IEnumerator Send(string method, float delay)
        {
            yield return new WaitForSeconds(delay);
            gameObject.SendMessage(method);
        }
    }
}
