// Stand-in for Unity's UnityEngine.EventSystems: the current EventSystem (selection, and which UI
// graphics lie under a screen point), pointer event data, and the pointer handler interfaces.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }

    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }

    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position;

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public Vector2 screenPosition;
    }

    public class EventSystem : MonoBehaviour
    {
        private static readonly List<EventSystem> enabledSystems = new List<EventSystem>();

        /// <summary>The last one enabled.</summary>
        public static EventSystem current { get { return enabledSystems.Count > 0 ? enabledSystems[enabledSystems.Count - 1] : null; } }

        public GameObject currentSelectedGameObject { get; private set; }

        private void OnEnable() { enabledSystems.Add(this); }
        private void OnDisable() { enabledSystems.Remove(this); }

        /// <summary>
        /// This only stores the object, and the overload below also ignores its pointer data.
        /// Unity's EventSystem also sends deselect and select events to the old and new selection.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer) { currentSelectedGameObject = selected; }

        /// <summary>The UI graphics (raycast targets, not blocked by a CanvasGroup) whose rectangle holds the point, topmost first.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            List<Graphic> hits = new List<Graphic>();
            // Every Graphic in the scene is tested here directly. Unity finds hits through the
            // raycasters of its canvases, so in this stub a canvas without a GraphicRaycaster
            // still gets hits.
            foreach (Graphic graphic in FindObjectsOfType<Graphic>())
            {
                Canvas canvas = graphic.GetComponentsInParent<Canvas>().LastOrDefault();
                RectTransform rect = graphic.transform as RectTransform;
                if (graphic.raycastTarget && canvas != null && canvas.enabled && rect != null && !Blocked(graphic) && ScreenRect(rect, canvas).Contains(eventData.position))
                {
                    hits.Add(graphic);
                }
            }
            foreach (Graphic graphic in hits.OrderByDescending(g => DrawOrder(g.transform), Comparer<List<int>>.Create(Compare)))
            {
                raycastResults.Add(new RaycastResult { gameObject = graphic.gameObject, screenPosition = eventData.position });
            }
        }

        private static bool Blocked(Graphic graphic)
        {
            // Here any CanvasGroup above the graphic counts. In Unity, a group whose
            // ignoreParentGroups is set stops the groups above it from blocking.
            return graphic.GetComponentsInParent<CanvasGroup>().Any(g => g.enabled && !g.blocksRaycasts);
        }

        /// <summary>The rectangle on screen: overlay UI is in pixels already, other canvases are seen through their camera.</summary>
        private static Rect ScreenRect(RectTransform rectTransform, Canvas canvas)
        {
            Rect local = rectTransform.rect;
            Camera camera = canvas.renderMode == RenderMode.WorldSpace && canvas.worldCamera == null ? Camera.main : canvas.worldCamera;
            bool overlay = canvas.renderMode == RenderMode.ScreenSpaceOverlay || camera == null;
            Vector2 min = new Vector2(float.MaxValue, float.MaxValue), max = new Vector2(float.MinValue, float.MinValue);
            foreach (Vector2 corner in new[] { local.min, local.max, new Vector2(local.xMin, local.yMax), new Vector2(local.xMax, local.yMin) })
            {
                Vector3 world = rectTransform.TransformPoint(corner);
                Vector2 screen = overlay ? (Vector2)world : (Vector2)camera.WorldToScreenPoint(world);
                min = new Vector2(Mathf.Min(min.x, screen.x), Mathf.Min(min.y, screen.y));
                max = new Vector2(Mathf.Max(max.x, screen.x), Mathf.Max(max.y, screen.y));
            }
            return new Rect(min, max - min);
        }

        /// <summary>Root order, then the sibling index at each level: later is drawn over earlier.</summary>
        private static List<int> DrawOrder(Transform t)
        {
            List<int> order = new List<int>();
            for (; t.parent != null; t = t.parent)
            {
                order.Insert(0, t.GetSiblingIndex());
            }
            order.Insert(0, World.objects.IndexOf(t.gameObject));
            return order;
        }

        private static int Compare(List<int> a, List<int> b)
        {
            for (int i = 0; i < a.Count && i < b.Count; i++)
            {
                if (a[i] != b[i])
                {
                    return a[i].CompareTo(b[i]);
                }
            }
            return a.Count.CompareTo(b.Count);
        }
    }
}
