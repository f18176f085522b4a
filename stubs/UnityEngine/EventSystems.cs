// Stand-in for UnityEngine.EventSystems (Unity UI): EventSystem with a geometric raycast over UI graphics, the standalone input module, EventTrigger, pointer event data and handlers.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

    public abstract class UIBehaviour : MonoBehaviour { }

    public class BaseEventData { }

    public class PointerEventData : BaseEventData
    {
        /// <summary>
        /// The event system is dropped here, while Unity's BaseEventData keeps the one it is given.
        /// </summary>
        public PointerEventData(EventSystem eventSystem) { }
        public Vector2 position { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (h, e) => h.OnPointerClick((PointerEventData)e);

        /// <summary>Sends the event to the target's enabled handlers; true when there was one.</summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null) return false;
            T[] handlers = target.GetComponents<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToArray();
            foreach (T handler in handlers)
            {
                try { functor(handler, eventData); }
                catch (Exception e) { Debug.LogException(e); }
            }
            return handlers.Length > 0;
        }

        /// <summary>Sends the event to the first object up the hierarchy from root that handles it, and returns that object.</summary>
        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            for (Transform t = root != null ? root.transform : null; t != null; t = t.parent)
                if (Execute(t.gameObject, eventData, callbackFunction)) return t.gameObject;
            return null;
        }
    }

    public enum EventTriggerType
    {
        /// <summary>
        /// Only PointerClick exists here; Unity's EventTriggerType also has PointerEnter,
        /// PointerDown, Drag and other values.
        /// </summary>
        PointerClick
    }

    public class EventSystem : UIBehaviour
    {
        static EventSystem _current;
        /// <summary>The one set, else the first active and enabled EventSystem; null when none is enabled.</summary>
        public static EventSystem current
        {
            get { return _current != null && _current.isActiveAndEnabled ? _current : FindObjectsOfType<EventSystem>().FirstOrDefault(e => e.enabled); }
            set { _current = value; }
        }

        /// <summary>Host entry point, what the input module does for a tap on the target: nothing when event systems exist and none is enabled,
        /// or when the target is inactive; else the click goes to the first handler up the hierarchy.
        /// True when a click handler got it.</summary>
        public static bool Click(GameObject target)
        {
            if (target == null || !target.activeInHierarchy) return false;
            if (current == null && FindObjectOfType<EventSystem>() != null) return false;
            PointerEventData data = new PointerEventData(current) { position = target.transform.position };
            return (object)ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerClickHandler) != null; // the handler may have loaded a scene and so destroyed it
        }

        /// <summary>The raycast-target graphics of active objects whose rectangle holds the point, topmost (drawn last) first.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            List<Graphic> hits = new List<Graphic>();
            foreach (Transform root in Transform.roots.ToArray()) Collect(root, eventData.position, hits);
            for (int i = hits.Count - 1; i >= 0; i--)
                raycastResults.Add(new RaycastResult { gameObject = hits[i].gameObject });
        }

        static void Collect(Transform t, Vector2 point, List<Graphic> hits)
        {
            if (!t.gameObject.activeInHierarchy) return;
            Graphic g = t.GetComponent<Graphic>();
            // Only enabled is checked, so a Graphic with raycastTarget off is still hit here,
            // unlike Unity's GraphicRaycaster, which skips it.
            if (g != null && g.enabled && t is RectTransform rt)
            {
                Rect r = rt.rect;
                Vector3 min = rt.TransformPoint(new Vector3(r.xMin, r.yMin)), max = rt.TransformPoint(new Vector3(r.xMax, r.yMax));
                if (point.x >= Math.Min(min.x, max.x) && point.x <= Math.Max(min.x, max.x) && point.y >= Math.Min(min.y, max.y) && point.y <= Math.Max(min.y, max.y)) hits.Add(g);
            }
            foreach (Transform child in t.children.ToArray()) Collect(child, point, hits);
        }
    }

    /// <summary>The input module Unity's EventSystem needs to receive pointer input; here the host's clicks reach the handlers without it.</summary>
    public class StandaloneInputModule : UIBehaviour { }

    /// <summary>Runs the callbacks of its entries whose eventID matches the pointer event received.</summary>
    public class EventTrigger : MonoBehaviour, IPointerClickHandler
    {
        [Serializable] public class TriggerEvent : UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        [SerializeField] List<Entry> m_Delegates;
        public List<Entry> triggers { get { return m_Delegates ??= new List<Entry>(); } set { m_Delegates = value; } }

        void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (Entry entry in triggers.ToArray()) if (entry.eventID == id) entry.callback?.Invoke(eventData);
        }
        public virtual void OnPointerClick(PointerEventData eventData) { Execute(EventTriggerType.PointerClick, eventData); }
    }
}
