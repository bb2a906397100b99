// Stand-in for Unity's UI event system (UnityEngine.EventSystems; can't be had here): EventSystem.current is the
// last enabled EventSystem, and selecting an object calls OnDeselect on the old selection's handlers and
// OnSelect on the new one's. Pointer events come only from the host (it calls the handlers itself).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }
        public InputButton button { get; set; }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public class EventSystem : MonoBehaviour
    {
        static readonly List<EventSystem> enabledSystems = new List<EventSystem>();
        public static EventSystem current => enabledSystems.Count > 0 ? enabledSystems[enabledSystems.Count - 1] : null;

        GameObject m_Selected;
        bool selecting;
        public GameObject currentSelectedGameObject => m_Selected;

        public void SetSelectedGameObject(GameObject selected)
        {
            if (selecting) { Debug.LogError("Attempting to select " + selected + " while already selecting an object."); return; }
            if (selected == m_Selected) return;
            selecting = true;
            try
            {
                var data = new BaseEventData(this);
                if (m_Selected != null)
                    foreach (var h in Handlers<IDeselectHandler>(m_Selected)) h.OnDeselect(data);
                m_Selected = selected;
                if (selected != null)
                    foreach (var h in Handlers<ISelectHandler>(selected)) h.OnSelect(data);
            }
            finally { selecting = false; }
        }

        // As Unity's ExecuteEvents: only the active and enabled components of the object.
        static IEnumerable<T> Handlers<T>(GameObject go)
        {
            if (!go.activeInHierarchy) yield break;
            foreach (var h in go.GetComponents<T>())
                if (!(h is Behaviour b) || b.enabled) yield return h;
        }

        void OnEnable() { enabledSystems.Remove(this); enabledSystems.Add(this); }
        void OnDisable() => enabledSystems.Remove(this);
    }
}
