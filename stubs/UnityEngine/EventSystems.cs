// Stand-in for Unity's UnityEngine.EventSystems: EventSystem.current (nothing is ever under a world touch),
// StandaloneInputModule, IPointerDownHandler and the event data; and the UnityEngine.Events namespace, which
// the game imports and uses nothing from.
namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; internal set; }

        void OnEnable() { current = this; }
        void OnDisable() { if (current == this) current = null; }

        public bool IsPointerOverGameObject() { return false; }
        public bool IsPointerOverGameObject(int pointerId) { return false; }
    }

    public class StandaloneInputModule : MonoBehaviour { }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
    }
}

namespace UnityEngine.Events
{
    static class NamespaceOnly { }
}
