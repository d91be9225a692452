// Stand-in for Unity's UIBehaviour: the base of the UI components.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }

        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }

        protected virtual void OnRectTransformDimensionsChange() { }

        internal void RectTransformDimensionsChanged()
        {
            OnRectTransformDimensionsChange();
        }
    }
}
