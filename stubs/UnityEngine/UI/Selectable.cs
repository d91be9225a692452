// Stand-in for Unity's UI Selectable, Button, Toggle and Slider: state holders; a press selects, a click presses or toggles.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, IPointerDownHandler
    {
        /// <summary>
        /// Only stored here, while Unity's default transition tints this graphic as the
        /// selectable's state changes.
        /// </summary>
        public Graphic targetGraphic { get; set; }
        public bool interactable { get; set; } = true;

        // As in Unity, a CanvasGroup above that is not interactable blocks the selectable, up to one that ignores its parents.
        public virtual bool IsInteractable()
        {
            if (!interactable)
                return false;
            for (Transform t = transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled)
                {
                    if (!group.interactable)
                        return false;
                    if (group.ignoreParentGroups)
                        break;
                }
            }
            return true;
        }

        public virtual void Select()
        {
            if (EventSystem.current != null)
                EventSystem.current.SetSelectedGameObject(gameObject);
        }

        /// <summary>
        /// Unity also skips the selection when the navigation mode is None, and there is no
        /// navigation setting in this stub.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable())
                Select();
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
                return;
            if (IsActive() && IsInteractable())
                onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        public Graphic graphic;
        public ToggleEvent onValueChanged = new ToggleEvent();

        [SerializeField] private bool m_IsOn;

        /// <summary>
        /// The graphic field is never touched here, while Unity fades it in or out to match isOn.
        /// </summary>
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value)
                    return;
                m_IsOn = value;
                onValueChanged.Invoke(m_IsOn);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
                return;
            if (IsActive() && IsInteractable())
                isOn = !isOn;
        }
    }

    /// <summary>
    /// No handle or fill rect and no drag handling here, while Unity's slider moves its handle and
    /// takes pointer drags.
    /// </summary>
    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private bool m_WholeNumbers;
        [SerializeField] protected float m_Value;
        [SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

        public SliderEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        public float minValue
        {
            get { return m_MinValue; }
            set { m_MinValue = value; Set(m_Value); }
        }

        public float maxValue
        {
            get { return m_MaxValue; }
            set { m_MaxValue = value; Set(m_Value); }
        }

        public bool wholeNumbers
        {
            get { return m_WholeNumbers; }
            set { m_WholeNumbers = value; Set(m_Value); }
        }

        public virtual float value
        {
            get { return m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; }
            set { Set(value); }
        }

        // Clamped to the range (rounded for whole numbers); listeners hear of a change only.
        protected virtual void Set(float input)
        {
            float newValue = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (m_WholeNumbers)
                newValue = Mathf.Round(newValue);
            if (m_Value == newValue)
                return;
            m_Value = newValue;
            m_OnValueChanged.Invoke(newValue);
        }
    }
}
