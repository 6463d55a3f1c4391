// Plain stand-in for the Unity engine (UnityEngine.EventSystems): UIBehaviour, EventSystem, event data and the drag handler interfaces. Not Unity's code; written from how src/ calls it.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
    }

    public class EventSystem : UIBehaviour
    {
        private GameObject _currentSelected;

        public static EventSystem current { get; set; }

        public GameObject currentSelectedGameObject
        {
            get { return _currentSelected; }
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            // Only stores the object; Unity also sends deselect and select events.
            _currentSelected = selected;
        }

        public bool IsPointerOverGameObject()
        {
            // Returns a static value rather than raycasting the pointer as Unity does.
            return Engine.PointerOverUI;
        }

        void OnEnable()
        {
            current = this;
        }

        void OnDisable()
        {
            if (current == this)
                current = null;
        }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }
    }

    public interface IEventSystemHandler
    {
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }
}
