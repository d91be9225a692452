using UnityEngine;
using UnityEngine.EventSystems;

namespace YoukiaUnity.GUI.AorUI.Components.Assets
{
    /// <summary>
    /// An item of a ScrollList: shows one entry of the list's data (_data, drawn by drawListItem); id is its place in
    /// the list. A click on it is the list's item click.
    /// </summary>
    public class ListItem : MonoBehaviour, IPointerClickHandler
    {
        public int id;
        protected object _data;
        private ScrollList _list;

        public T getData<T>() where T : class
        {
            return _data as T;
        }

        internal void SetData(ScrollList list, int index, object data)
        {
            _list = list;
            id = index;
            _data = data;
            drawListItem();
        }

        protected virtual void Awake()
        {
            OnAwake();
        }

        public virtual void OnAwake()
        {
        }

        private void Start()
        {
            Initialization();
        }

        protected virtual void Initialization()
        {
        }

        protected virtual void drawListItem()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (_list != null)
            {
                _list.OnItemClicked(gameObject, eventData);
            }
        }
    }
}
