// Stand-in for Unity's event data (AbstractEventData, BaseEventData, PointerEventData).
namespace UnityEngine.EventSystems
{
    public abstract class AbstractEventData
    {
        protected bool m_Used;

        public virtual bool used { get { return m_Used; } }

        public virtual void Use()
        {
            m_Used = true;
        }
    }

    public class BaseEventData : AbstractEventData
    {
        /// <summary>
        /// The event system argument is dropped; Unity's BaseEventData keeps it for its input
        /// module and selection members.
        /// </summary>
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public int pointerId { get; set; }
        public InputButton button { get; set; }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public Vector2 scrollDelta { get; set; }
        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
    }
}
