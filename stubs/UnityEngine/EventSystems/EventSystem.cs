// Stand-in for Unity's EventSystem: holds the current system and the selected GameObject.
namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        public GameObject currentSelectedGameObject { get; private set; }

        public void SetSelectedGameObject(GameObject selected)
        {
            // Only stores it; Unity also sends deselect and select events.
            currentSelectedGameObject = selected;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (current == null)
                current = this;
        }

        protected override void OnDisable()
        {
            if (current == this)
                current = null;
            base.OnDisable();
        }
    }
}
