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
        [SerializeField] protected Text m_TextComponent;
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();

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

        // The Text that shows the field's text, as Unity keeps it up to date.
        public Text textComponent
        {
            get { return m_TextComponent; }
            set
            {
                m_TextComponent = value;
                if (m_TextComponent != null)
                    m_TextComponent.text = m_Text;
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
                if (m_TextComponent != null)
                    m_TextComponent.text = m_Text;
                onValueChanged.Invoke(m_Text);
            }
        }
    }
}
