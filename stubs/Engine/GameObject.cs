// Stand-in for Unity's UnityEngine.GameObject: components, active state, tag, layer, Find, SendMessage.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfField = true;
        internal bool keep;          // DontDestroyOnLoad (meaningful on roots)
        string m_tag = "Untagged";

        public Transform transform { get; internal set; }
        /// <summary>
        /// Any int is kept here. Unity accepts only layers 0 to 31 and logs an error for other
        /// values.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is taken as the tag, and null becomes Untagged. Unity throws when the tag is
        /// not defined in the project's tag list.
        /// </summary>
        public string tag { get => m_tag; set => m_tag = value ?? "Untagged"; }
        public GameObject gameObject => this;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Attach(new Transform());
            World.objects.Add(this);
            foreach (Type t in components) AddComponent(t);
        }

        public bool activeSelf => activeSelfField;
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parentField)
                    if (!t.go.activeSelfField || t.go.destroyed) return false;
                return !destroyed;
            }
        }

        public void SetActive(bool value)
        {
            // A destroyed object silently ignores the call here, whereas Unity throws a
            // MissingReferenceException.
            if (activeSelfField == value || destroyed) return;
            bool was = activeInHierarchy;
            activeSelfField = value;
            bool now = activeInHierarchy;
            if (was != now)
            {
                if (now) World.Activate(this); else World.Deactivate(this);
            }
        }

        /// <summary>
        /// A tag that is not defined simply fails to match here, while Unity logs an error for it.
        /// </summary>
        public bool CompareTag(string t) => m_tag == t;

        // ---- components ----
        internal void Attach(Component c)
        {
            c.go = this;
            if (c is Transform t)
            {
                transform = t;
                components.Insert(0, c);
            }
            else components.Add(c);
            if (c is MonoBehaviour mb) World.behaviours.Add(mb);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type need in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                    if (need != null && GetComponent(need) == null) AddComponent(need);
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type.IsInstanceOfType(transform)) return transform;
                // A RectTransform takes the Transform's place, keeping its values and hierarchy.
                var rt = (Transform)Activator.CreateInstance(type, true);
                Transform old = transform;
                components.Remove(old);
                Attach(rt);
                if (old != null) old.MoveTo(rt);
                return rt;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (activeInHierarchy) World.Activate(this);
            return c;
        }

        internal void RemoveComponent(Component c) => components.Remove(c);

        public T GetComponent<T>()
        {
            foreach (Component c in components) if (c is T t && !c.destroyed) return t;
            return default;
        }
        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        public Component GetComponent(string type) => components.FirstOrDefault(c => c.GetType().Name == type && !c.destroyed);
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }
        public Component[] GetComponents(Type type) => components.Where(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray();

        IEnumerable<GameObject> Below(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (Transform child in transform.children.ToArray())
                foreach (GameObject g in child.go.Below(includeInactive)) yield return g;
        }
        IEnumerable<GameObject> Above(bool includeInactive)
        {
            for (Transform t = transform; t != null; t = t.parentField)
                if (includeInactive || t.go.activeInHierarchy) yield return t.go;
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public Component GetComponentInChildren(Type type) => Below(false).Select(g => g.GetComponent(type)).FirstOrDefault(c => c != null);
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => Below(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();
        public T GetComponentInParent<T>() => Above(false).SelectMany(g => g.GetComponents<T>()).FirstOrDefault();
        public T[] GetComponentsInParent<T>() => GetComponentsInParent<T>(false);
        public T[] GetComponentsInParent<T>(bool includeInactive) => Above(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();

        // ---- messages ----
        public void SendMessage(string methodName) => Send(methodName, null, false, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => Send(methodName, value, true, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => Send(methodName, null, false, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => Send(methodName, value, true, options);
        public void BroadcastMessage(string methodName) => BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void BroadcastMessage(string methodName, object value) => BroadcastMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void BroadcastMessage(string methodName, object value, SendMessageOptions options)
        {
            bool any = false;
            foreach (GameObject g in Below(false).ToArray()) any |= g.Deliver(methodName, value, value != null);
            if (!any && options == SendMessageOptions.RequireReceiver) Host.Print("BroadcastMessage " + methodName + " has no receiver!");
        }

        void Send(string methodName, object value, bool hasArg, SendMessageOptions options)
        {
            if (!Deliver(methodName, value, hasArg) && options == SendMessageOptions.RequireReceiver)
                Host.Print("SendMessage " + methodName + " has no receiver!");
        }

        // Calls the method (private too) on every MonoBehaviour of this object; Unity sends to disabled ones as well.
        internal bool Deliver(string methodName, object value, bool hasArg)
        {
            if (destroyed) return false;
            bool any = false;
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed)
                    any |= hasArg ? Messages.Call(mb, methodName, value) : Messages.Call(mb, methodName);
            return any;
        }

        // ---- finding ----
        public static GameObject Find(string name)
        {
            string[] path = name.Trim('/').Split('/');
            bool rooted = name.StartsWith("/");
            foreach (GameObject go in World.objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy || go.name != path[path.Length - 1]) continue;
                Transform t = go.transform;
                bool ok = true;
                for (int i = path.Length - 2; i >= 0 && ok; i--)
                {
                    t = t.parentField;
                    ok = t != null && t.name == path[i];
                }
                if (ok && (!rooted || t.parentField == null)) return go;
            }
            return null;
        }
        /// <summary>
        /// An undefined tag gives null here and an empty array below, whereas Unity throws a
        /// UnityException for both.
        /// </summary>
        public static GameObject FindWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            World.objects.Where(g => !g.destroyed && g.tag == tag && g.activeInHierarchy).ToArray();
    }

    // Calls Unity's "messages" (Awake, Update, OnCollisionEnter, SendMessage targets...) by name, private too.
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Find(Type type, string name)
        {
            if (cache.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .Where(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition)
                     .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            cache[(type, name)] = m;
            return m;
        }

        internal static bool Has(object target, string name) => Find(target.GetType(), name) != null;
        internal static bool Call(object target, string name) => Invoke(target, name, null, false);
        internal static bool Call(object target, string name, object arg) => Invoke(target, name, arg, true);

        static bool Invoke(object target, string name, object arg, bool hasArg)
        {
            MethodInfo m = Find(target.GetType(), name);
            if (m == null) return false;
            ParameterInfo[] ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null : new[] { hasArg ? arg : (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
            try
            {
                object result = m.Invoke(target, args);
                if (result is System.Collections.IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Host.LogException(e.InnerException); }
            catch (ArgumentException e) { Host.Print("Failed to call " + target.GetType().Name + "." + name + ": " + e.Message); }
            return true;
        }
    }
}
