using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using YoukiaUnity.GUI.AorUI.Components.Assets;

namespace YoukiaUnity.GUI.AorUI.Components
{
    /// <summary>
    /// A list of ListItems made from TemplateObject, one for each entry of its data, laid out from the top down in the
    /// content of its ScrollRect. index scrolls an item to the top; CheckItemSize moves the items after one by an
    /// offset (to open room under it) or back.
    /// </summary>
    public class ScrollList : MonoBehaviour
    {
        public GameObject TemplateObject;
        public UnityAction<GameObject, PointerEventData> onListItemClicked;

        private readonly List<object> _data = new List<object>();
        private readonly List<ListItem> _items = new List<ListItem>();
        private readonly List<float> _offsets = new List<float>();

        private RectTransform Content
        {
            get { return GetComponent<ScrollRect>().content; }
        }

        private float ItemHeight
        {
            get { return ((RectTransform)TemplateObject.transform).sizeDelta.y; }
        }

        public int index
        {
            set
            {
                RectTransform content = Content;
                content.anchoredPosition = new Vector2(content.anchoredPosition.x, -ItemY(value));
            }
        }

        public object[] GetAllListData()
        {
            return _data.ToArray();
        }

        public void AddListDataRange(object[] data)
        {
            RectTransform content = Content;
            foreach (object entry in data)
            {
                GameObject go = Instantiate(TemplateObject);
                go.transform.SetParent(content, false);
                go.SetActive(true);
                ListItem item = go.GetComponent<ListItem>();
                _data.Add(entry);
                _items.Add(item);
                _offsets.Add(0);
                item.SetData(this, _items.Count - 1, entry);
            }
            Layout();
        }

        public void ListDataClear()
        {
            foreach (ListItem item in _items)
            {
                Destroy(item.gameObject);
            }
            _data.Clear();
            _items.Clear();
            _offsets.Clear();
            Layout();
        }

        public void CheckItemSize(int itemIndex, float offset, bool open)
        {
            _offsets[itemIndex] = open ? offset : 0;
            Layout();
        }

        internal void OnItemClicked(GameObject item, PointerEventData eventData)
        {
            if (onListItemClicked != null)
            {
                onListItemClicked(item, eventData);
            }
        }

        /// <summary>Where the item's top stands, from the top of the content down (y &lt;= 0).</summary>
        private float ItemY(int itemIndex)
        {
            float y = -itemIndex * ItemHeight;
            for (int i = 0; i < itemIndex; i++)
            {
                y += _offsets[i];
            }
            return y;
        }

        private void Layout()
        {
            for (int i = 0; i < _items.Count; i++)
            {
                ((RectTransform)_items[i].transform).anchoredPosition = new Vector2(0, ItemY(i));
            }
            RectTransform content = Content;
            content.sizeDelta = new Vector2(content.sizeDelta.x, _items.Count == 0 ? 0 : _items.Count * ItemHeight);
        }
    }
}
