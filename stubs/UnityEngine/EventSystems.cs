// Stand-in for UnityEngine.EventSystems: EventSystem with its selection, pointer handlers, UIBehaviour.
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

    public abstract class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    // The first enabled EventSystem becomes current. Input reaches it through Device (see Input.cs).
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        static EventSystem() { EngineLoop.Resetting += () => current = null; }

        GameObject m_CurrentSelected;
        public GameObject currentSelectedGameObject => m_CurrentSelected;

        /// <summary>
        /// Only stores it; Unity also sends deselect and select events.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected) { m_CurrentSelected = selected; }

        void OnEnable()
        {
            if (current == null) current = this;
        }

        void OnDisable()
        {
            // Leaves no current system; Unity makes another enabled one current.
            if (current == this) current = null;
        }
    }
}
