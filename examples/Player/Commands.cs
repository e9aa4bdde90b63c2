/*
 * The typed commands, the stand-in for the touch screen: one command a line, answered with what
 * the stand-ins printed since the previous command (log lines, addresses opened, clips played)
 * and what the command itself has to say (the tree for show). Paths name objects from a root:
 * "Root/Child/Child", a sibling sharing its name with earlier ones gets "#2", "#3" … Frames run
 * through RunFrames, which the Player paces at 30 per second of real time and tests leave
 * unpaced.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player
{
    public static class Commands
    {
        /// <summary>Runs n frames; the Player replaces it with a paced loop.</summary>
        public static Action<int> RunFrames = delegate (int n)
        {
            for (int i = 0; i < n; i++)
            {
                Frame();
            }
        };

        public static bool QuitRequested;

        private static int seenOutput;

        /// <summary>One frame; an exception escaping it is printed, not thrown.</summary>
        public static void Frame()
        {
            try
            {
                Host.Frame();
            }
            catch (Exception e)
            {
                Host.Print("Exception: " + e);
            }
        }

        /// <summary>Executes one command line and returns what was printed meanwhile and what it said.</summary>
        public static string Execute(string line)
        {
            string said = Perform(line);
            return NewOutput() + said;
        }

        /// <summary>Executes one command line and returns only what the command itself said.</summary>
        public static string Perform(string line)
        {
            StringBuilder said = new StringBuilder();
            string text = (line ?? string.Empty).Trim();
            int space = text.IndexOf(' ');
            string command = (space < 0 ? text : text.Substring(0, space)).ToLowerInvariant();
            string rest = space < 0 ? string.Empty : text.Substring(space + 1).Trim();
            try
            {
                if (command.Length > 0)
                {
                    Run(command, rest, said);
                }
            }
            catch (Exception e)
            {
                said.AppendLine("Exception: " + e);
            }
            return said.ToString();
        }

        /// <summary>The Host.Output lines printed since the previous call.</summary>
        public static string NewOutput()
        {
            StringBuilder text = new StringBuilder();
            lock (Host.Output)
            {
                if (Host.Output.Count < seenOutput)
                {
                    seenOutput = 0;
                }
                for (; seenOutput < Host.Output.Count; seenOutput++)
                {
                    text.AppendLine(Host.Output[seenOutput]);
                }
            }
            return text.ToString();
        }

        private static void Run(string command, string rest, StringBuilder said)
        {
            string[] w = rest.Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
            switch (command)
            {
                case "wait":
                    RunFrames(Math.Max(1, (int)Math.Round(Number(rest, 0) / Host.FrameTime)));
                    break;
                case "tap":
                    Tap(Required(rest), said);
                    break;
                case "type":
                    TypeText(Required(rest).Split(' ')[0], w.Length > 1 ? w[1] : string.Empty, said);
                    break;
                case "press":
                    Host.Press(new Vector2(Number(rest, 0), Number(rest, 1)));
                    RunFrames(1);
                    break;
                case "move":
                    Host.Move(new Vector2(Number(rest, 0), Number(rest, 1)));
                    RunFrames(1);
                    break;
                case "release":
                    Host.Release();
                    RunFrames(1);
                    break;
                case "drag":
                    if (w.Length < 2)
                    {
                        throw new ArgumentException("drag PATH PATH");
                    }
                    Drag(w[0], w[1].Trim(), said);
                    break;
                case "key":
                    Host.Key((KeyCode)Enum.Parse(typeof(KeyCode), Required(rest), true));
                    RunFrames(1);
                    break;
                case "show":
                    Show(rest.Length > 0 ? rest : null, said);
                    break;
                case "quit":
                    QuitRequested = true;
                    break;
                default:
                    said.AppendLine("unknown command: " + command + " (wait S, tap PATH, type PATH TEXT, press X Y, move X Y, release, drag PATH PATH, key NAME, show [PATH], quit)");
                    break;
            }
        }

        private static string Required(string rest)
        {
            if (rest.Length == 0)
            {
                throw new ArgumentException("missing argument");
            }
            return rest;
        }

        private static float Number(string rest, int i)
        {
            string[] all = rest.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (i >= all.Length)
            {
                throw new ArgumentException("missing number");
            }
            return float.Parse(all[i], CultureInfo.InvariantCulture);
        }

        // ---- tap, type, drag

        private static void Tap(string path, StringBuilder said)
        {
            GameObject go = Usable(path, said);
            if (go == null)
            {
                return;
            }
            // As the event system does: every click handler of the object, in component order.
            bool handled = false;
            PointerEventData data = new PointerEventData(EventSystem.current);
            data.position = ScreenPosition(go);
            foreach (Component c in go.GetComponents<Component>())
            {
                Selectable selectable = c as Selectable;
                if (selectable != null && (!selectable.IsInteractable() || !selectable.enabled))
                {
                    said.AppendLine(path + " is not interactable");
                    return;
                }
                if (c is Button)
                {
                    ((Button)c).onClick.Invoke();
                }
                else if (c is Toggle)
                {
                    ((Toggle)c).isOn = !((Toggle)c).isOn;
                }
                else if (c is InputField)
                {
                    Select((InputField)c);
                }
                else if (c is IPointerDownHandler || c is IPointerUpHandler || c is IPointerClickHandler)
                {
                    if (c is IPointerDownHandler) ((IPointerDownHandler)c).OnPointerDown(data);
                    if (c is IPointerUpHandler) ((IPointerUpHandler)c).OnPointerUp(data);
                    if (c is IPointerClickHandler) ((IPointerClickHandler)c).OnPointerClick(data);
                }
                else
                {
                    continue;
                }
                handled = true;
            }
            if (!handled && go.GetComponentInParent<MultiTouchObject>() != null)
            {
                // Objects driven by touches pick them by a raycast from the camera.
                Host.Press(data.position);
                RunFrames(2);
                Host.Release();
                RunFrames(2);
                handled = true;
            }
            if (!handled)
            {
                said.AppendLine("nothing to tap at " + path);
                return;
            }
            said.AppendLine("tapped " + path);
            RunFrames(1);
        }

        private static void Select(InputField input)
        {
            input.OnPointerClick(new PointerEventData(EventSystem.current));
            if (EventSystem.current != null)
            {
                EventSystem.current.SetSelectedGameObject(input.gameObject);
            }
        }

        private static void TypeText(string path, string text, StringBuilder said)
        {
            GameObject go = Usable(path, said);
            if (go == null)
            {
                return;
            }
            InputField input = go.GetComponent<InputField>();
            if (input == null || !input.IsInteractable())
            {
                said.AppendLine(path + (input == null ? " is not an input field" : " is not interactable"));
                return;
            }
            Select(input);
            input.text = text;
            input.onEndEdit.Invoke(text);
            said.AppendLine("typed into " + path);
            RunFrames(1);
        }

        private static void Drag(string from, string to, StringBuilder said)
        {
            GameObject a = Usable(from, said);
            GameObject b = a == null ? null : Usable(to, said);
            if (b == null)
            {
                return;
            }
            Vector2 start = ScreenPosition(a);
            Vector2 end = ScreenPosition(b);
            Host.Press(start);
            RunFrames(1);
            for (int i = 1; i <= 10; i++)
            {
                Host.Move(Vector2.Lerp(start, end, i / 10f));
                RunFrames(1);
            }
            // The Ended frame, then one without the finger, where the game sees it lifted.
            Host.Release();
            RunFrames(2);
            said.AppendLine("dragged " + from + " to " + to);
        }

        /// <summary>Where a finger touches the object: overlay UI is in screen pixels already, the rest goes through the main camera.</summary>
        public static Vector2 ScreenPosition(GameObject go)
        {
            Canvas canvas = go.GetComponentInParent<Canvas>();
            if (go.GetComponent<RectTransform>() != null && canvas != null && canvas.renderMode == RenderMode.ScreenSpaceOverlay)
            {
                return go.transform.position;
            }
            // The camera that sees it: the main one first (the reward book has its own, far off the play field).
            Vector3 world = go.transform.position;
            List<Camera> cameras = new List<Camera>(Camera.allCameras);
            cameras.Remove(Camera.main);
            cameras.Insert(0, Camera.main);
            foreach (Camera camera in cameras)
            {
                Vector3 v = camera == null ? Vector3.zero : camera.WorldToViewportPoint(world);
                if (v.z > 0f && v.x >= 0f && v.x <= 1f && v.y >= 0f && v.y <= 1f)
                {
                    return camera.WorldToScreenPoint(world);
                }
            }
            return Camera.main.WorldToScreenPoint(world);
        }

        private static GameObject Usable(string path, StringBuilder said)
        {
            GameObject go = Find(path);
            if (go == null)
            {
                said.AppendLine("no object at " + path);
            }
            else if (!go.activeInHierarchy)
            {
                said.AppendLine(path + " is inactive");
                go = null;
            }
            return go;
        }

        // ---- paths

        /// <summary>The scene roots: those the builders made (active or not) then any other active one.</summary>
        public static List<GameObject> Roots()
        {
            List<GameObject> roots = new List<GameObject>();
            foreach (GameObject go in Build.Roots())
            {
                roots.Add(go);
            }
            foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
            {
                if (t.parent == null && !roots.Contains(t.gameObject))
                {
                    roots.Add(t.gameObject);
                }
            }
            return roots;
        }

        private static List<GameObject> Children(Transform t)
        {
            List<GameObject> children = new List<GameObject>();
            for (int i = 0; i < t.childCount; i++)
            {
                children.Add(t.GetChild(i).gameObject);
            }
            return children;
        }

        /// <summary>The name of each object in the list, with #k when an earlier sibling has the same name.</summary>
        private static List<string> Names(List<GameObject> siblings)
        {
            Dictionary<string, int> count = new Dictionary<string, int>();
            List<string> names = new List<string>();
            foreach (GameObject go in siblings)
            {
                int k;
                count.TryGetValue(go.name, out k);
                count[go.name] = ++k;
                names.Add(k == 1 ? go.name : go.name + "#" + k);
            }
            return names;
        }

        public static GameObject Find(string path)
        {
            List<GameObject> level = Roots();
            GameObject found = null;
            foreach (string part in path.Trim('/').Split('/'))
            {
                int i = Names(level).IndexOf(part);
                if (i < 0)
                {
                    return null;
                }
                found = level[i];
                level = Children(found.transform);
            }
            return found;
        }

        // ---- show

        private static void Show(string path, StringBuilder said)
        {
            if (path == null)
            {
                List<GameObject> roots = Roots();
                List<string> names = Names(roots);
                for (int i = 0; i < roots.Count; i++)
                {
                    ShowTree(roots[i], names[i], 0, said);
                }
                return;
            }
            GameObject go = Usable(path, said);
            if (go != null)
            {
                int first = said.Length;
                ShowTree(go, path.Trim('/'), 0, said);
                said.Insert(said.ToString().IndexOf('\n', first) + 1, "  = " + Look(go) + Environment.NewLine);
            }
        }

        /// <summary>The one object asked about, as an eye would see it: where it is, its box, its sorting, its alpha.</summary>
        private static string Look(GameObject go)
        {
            string look = "at " + Short(go.transform.position);
            BoxCollider box = go.GetComponent<BoxCollider>();
            if (box != null)
            {
                look += ", box " + Short(box.size) + " around " + Short(box.center);
            }
            Renderer renderer = go.GetComponent<Renderer>();
            if (renderer != null)
            {
                look += ", sorting " + renderer.sortingLayerName + " " + renderer.sortingOrder;
            }
            Graphic graphic = go.GetComponent<Graphic>();
            if (graphic != null)
            {
                look += ", alpha " + Short(graphic.color.a) + (graphic.enabled ? "" : " (hidden)");
            }
            return look;
        }

        private static void ShowTree(GameObject go, string name, int depth, StringBuilder said)
        {
            if (!go.activeInHierarchy)
            {
                return;
            }
            said.Append(' ', depth * 2).Append(name).AppendLine(Describe(go));
            List<GameObject> children = Children(go.transform);
            List<string> names = Names(children);
            for (int i = 0; i < children.Count; i++)
            {
                ShowTree(children[i], names[i], depth + 1, said);
            }
        }

        // Animation helpers: their names say enough.
        private static readonly Type[] presentation = { typeof(UISlide), typeof(UIFade), typeof(UIImageFade), typeof(Ballon) };

        private static string Describe(GameObject go)
        {
            StringBuilder d = new StringBuilder();
            Text text = go.GetComponent<Text>();
            if (text != null && !string.IsNullOrEmpty(text.text))
            {
                d.Append(" \"").Append(text.text.Replace("\n", "\\n").Replace("\r", "")).Append('"');
            }
            // What an eye would notice: the picture shown, and overlay UI shrunk to nothing or moved off the screen.
            Image image = go.GetComponent<Image>();
            if (image != null && image.sprite != null)
            {
                d.Append(" [image ").Append(string.IsNullOrEmpty(image.sprite.name) ? image.sprite.rect.width + "x" + image.sprite.rect.height : image.sprite.name).Append(']');
            }
            // A sprite in the world, e.g. a shape machine section's symbol (lit or not).
            SpriteRenderer sprite = go.GetComponent<SpriteRenderer>();
            if (sprite != null && sprite.sprite != null)
            {
                d.Append(" [sprite ").Append(sprite.sprite.name).Append(']');
            }
            Canvas canvas = go.GetComponentInParent<Canvas>();
            if (go.GetComponent<RectTransform>() != null && canvas != null && canvas.renderMode == RenderMode.ScreenSpaceOverlay && go.GetComponent<Canvas>() == null)
            {
                Vector3 p = go.transform.position;
                if (go.transform.localScale == Vector3.zero)
                {
                    d.Append(" (scale 0)");
                }
                else if (p.x < 0f || p.y < 0f || p.x > Screen.width || p.y > Screen.height)
                {
                    d.Append(" (off screen)");
                }
            }
            Button button = go.GetComponent<Button>();
            if (button != null)
            {
                d.Append(button.interactable ? " [button]" : " [button, not interactable]");
            }
            Toggle toggle = go.GetComponent<Toggle>();
            if (toggle != null)
            {
                d.Append(toggle.isOn ? " [toggle on]" : " [toggle off]");
            }
            InputField input = go.GetComponent<InputField>();
            if (input != null)
            {
                d.Append(" [input \"").Append(input.text).Append("\"]");
            }
            Assembly game = typeof(AccountManager).Assembly;
            foreach (MonoBehaviour c in go.GetComponents<MonoBehaviour>())
            {
                // A TranslatedText's text is shown already.
                if (c == null || c.GetType().Assembly != game || c is TranslatedText)
                {
                    continue;
                }
                d.Append(" {").Append(c.GetType().Name);
                if (Array.IndexOf(presentation, c.GetType()) >= 0)
                {
                    d.Append('}');
                    continue;
                }
                string sep = ": ";
                foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    string value = Short(f.GetValue(c));
                    if (value != null)
                    {
                        d.Append(sep).Append(f.Name).Append('=').Append(value);
                        sep = ", ";
                    }
                }
                d.Append('}');
            }
            return d.ToString();
        }

        /// <summary>A short form of plain values; null for references to other objects, which show leaves out.</summary>
        private static string Short(object value)
        {
            if (value == null || value is UnityEngine.Object || value is Delegate)
            {
                return null;
            }
            if (value is string)
            {
                string s = (string)value;
                return "\"" + (s.Length > 30 ? s.Substring(0, 30) + "…" : s) + "\"";
            }
            if (value is float)
            {
                return ((float)value).ToString("0.##", CultureInfo.InvariantCulture);
            }
            if (value is bool || value is Enum || value.GetType().IsPrimitive)
            {
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            if (value is Vector2 || value is Vector3 || value is Color)
            {
                return value.ToString().Replace(" ", "");
            }
            if (value is ICollection)
            {
                ICollection list = (ICollection)value;
                List<string> items = new List<string>();
                foreach (object item in list)
                {
                    string s = Short(item);
                    if (s == null || items.Count == 6)
                    {
                        return s == null && items.Count == 0 ? null : "[" + list.Count + "]";
                    }
                    items.Add(s);
                }
                return "[" + string.Join(",", items) + "]";
            }
            return null;
        }
    }
}
