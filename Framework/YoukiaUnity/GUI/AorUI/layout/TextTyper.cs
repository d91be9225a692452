using UnityEngine;
using UnityEngine.UI;

namespace YoukiaUnity.GUI.AorUI.layout
{
    /// <summary>
    /// Types the text of its Text a letter at a time: one each Interval seconds (each frame with Interval 0).
    /// ShowAll ends the typing; with AutoTypingOnEnable the typing starts over when the object is shown again.
    /// </summary>
    public class TextTyper : MonoBehaviour
    {
        public float Interval = 0.05f;
        public bool AutoTypingOnEnable;

        private string _content = "";
        private float _shown;
        private bool _typing;

        public void setTypeData(string content)
        {
            _content = content ?? "";
            _shown = 0;
            _typing = true;
            GetComponent<Text>().text = "";
        }

        public void ShowAll()
        {
            _typing = false;
            GetComponent<Text>().text = _content;
        }

        private void OnEnable()
        {
            if (AutoTypingOnEnable)
            {
                setTypeData(_content);
            }
        }

        private void Update()
        {
            if (!_typing)
            {
                return;
            }
            _shown += Interval > 0 ? Time.deltaTime / Interval : 1f;
            if (_shown >= _content.Length)
            {
                ShowAll();
                return;
            }
            GetComponent<Text>().text = _content.Substring(0, (int)_shown);
        }
    }
}
