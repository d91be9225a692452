// Stand-in for Unity's UI InputField: holds the text, keeps it within the character limit and reports changes.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] private int m_CharacterLimit;
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        public SubmitEvent onEndEdit
        {
            get { return m_OnEndEdit; }
            set { m_OnEndEdit = value; }
        }

        public OnChangeEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        [Obsolete("onValueChange has been renamed to onValueChanged")]
        public OnChangeEvent onValueChange
        {
            get { return onValueChanged; }
            set { onValueChanged = value; }
        }

        // 0 means no limit; a shorter limit cuts the text.
        public int characterLimit
        {
            get { return m_CharacterLimit; }
            set
            {
                m_CharacterLimit = Math.Max(0, value);
                text = m_Text;
            }
        }

        public string text
        {
            get { return m_Text; }
            set
            {
                string newText = value ?? string.Empty;
                if (m_CharacterLimit > 0 && newText.Length > m_CharacterLimit)
                    newText = newText.Substring(0, m_CharacterLimit);
                if (m_Text == newText)
                    return;
                m_Text = newText;
                m_OnValueChanged.Invoke(m_Text);
            }
        }
    }
}
