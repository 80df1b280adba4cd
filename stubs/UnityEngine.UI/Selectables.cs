// Stand-in for the Unity engine (UnityEngine.UI): the controls (Selectable, Button, Toggle, ToggleGroup,
// Slider, InputField, Dropdown). A click (EngineHost.Click) presses a Button or flips a Toggle when it is
// interactable and active; setting a Toggle's or Dropdown's value raises its onValueChanged event.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        [SerializeField] bool m_Interactable = true;
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        /// <summary>
        /// Only this component's own flag counts; Unity's Selectable also requires every enclosing
        /// CanvasGroup to allow interaction.
        /// </summary>
        public bool IsInteractable() => m_Interactable;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();

        public void OnPointerClick(PointerEventData eventData)
        {
            // The event data is ignored, so a press from any pointer button clicks; Unity's Button
            // reacts only to the left button.
            if (isActiveAndEnabled && IsInteractable()) onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }
        [SerializeField] bool m_IsOn = true;
        [SerializeField] ToggleGroup m_Group;
        public ToggleEvent onValueChanged = new ToggleEvent();
        internal static readonly List<Toggle> all = new List<Toggle>();

        public Toggle() { all.Add(this); }

        public ToggleGroup group
        {
            get => m_Group;
            set
            {
                m_Group = value;
                if (m_IsOn && value != null && value.isActiveAndEnabled && isActiveAndEnabled) value.NotifyToggleOn(this);
            }
        }

        // In an active group, turning one on turns the others off; the last one stays on unless the
        // group allows switching off.
        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value) return;
                bool inGroup = m_Group != null && m_Group.isActiveAndEnabled && isActiveAndEnabled;
                if (!value && inGroup && !m_Group.m_AllowSwitchOff && !m_Group.Members().Any(t => t != this && t.isOn)) return;
                m_IsOn = value;
                if (value && inGroup) m_Group.NotifyToggleOn(this);
                onValueChanged.Invoke(m_IsOn);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // As with Button, any pointer button flips the toggle here, where Unity's Toggle takes
            // only the left one.
            if (isActiveAndEnabled && IsInteractable()) isOn = !isOn;
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] internal bool m_AllowSwitchOff;

        internal IEnumerable<Toggle> Members()
        {
            Toggle.all.RemoveAll(t => t.destroyed);
            return Toggle.all.Where(t => t.group == this).ToList();
        }

        internal void NotifyToggleOn(Toggle toggle)
        {
            foreach (var t in Members())
                if (t != toggle && t.isOn) t.isOn = false;
        }

        public void SetAllTogglesOff()
        {
            bool old = m_AllowSwitchOff;
            m_AllowSwitchOff = true;
            foreach (var t in Members()) t.isOn = false;
            m_AllowSwitchOff = old;
        }
    }

    public class Slider : Selectable
    {
        /// <summary>
        /// Unlike Unity's Slider, the value is neither clamped to minValue..maxValue nor reported
        /// through onValueChanged.
        /// </summary>
        public float value { get; set; }
    }

    public class InputField : Selectable
    {
        [SerializeField] string m_Text = "";
        public string text { get => m_Text; set => m_Text = value ?? ""; }
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public OptionData(string text) { this.text = text; }
            public string text { get; }
        }
        public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] Text m_CaptionText;
        [SerializeField] int m_Value;
        [SerializeField] List<OptionData> m_Options = new List<OptionData>();

        public Text captionText { get => m_CaptionText; set { m_CaptionText = value; RefreshShownValue(); } }
        public List<OptionData> options => m_Options;
        public DropdownEvent onValueChanged { get; } = new DropdownEvent();
        /// <summary>
        /// Write-only here; Unity's Dropdown.value can also be read.
        /// </summary>
        public int value
        {
            set
            {
                int v = m_Options.Count == 0 ? 0 : Mathf.Clamp(value, 0, m_Options.Count - 1);
                bool changed = m_Value != v;
                m_Value = v;
                RefreshShownValue();
                if (changed) onValueChanged.Invoke(v);
            }
        }

        void RefreshShownValue()
        {
            if (m_CaptionText != null) m_CaptionText.text = m_Value < m_Options.Count ? m_Options[m_Value].text : "";
        }

        public void AddOptions(List<string> newOptions) { foreach (var s in newOptions) m_Options.Add(new OptionData(s)); RefreshShownValue(); }
    }
}
