// Stand-in for the Unity engine (UnityEngine.UI): the controls (Selectable, Button, Toggle, ToggleGroup,
// Slider, InputField, Dropdown). A click (EngineHost.Click) presses a Button or flips a Toggle when it is
// interactable and active; setting values raises their onValueChanged events.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        [SerializeField] bool m_Interactable = true;
        [SerializeField] Graphic m_TargetGraphic;
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public Graphic targetGraphic { get => m_TargetGraphic; set => m_TargetGraphic = value; }
        public virtual bool IsInteractable() => m_Interactable;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }
        ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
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
                if (m_IsOn && value != null && value.isActiveAndEnabled && IsActive()) value.NotifyToggleOn(this, true);
            }
        }

        public bool isOn { get => m_IsOn; set => Set(value, true); }
        public void SetIsOnWithoutNotify(bool value) => Set(value, false);

        // In an active group, turning one on turns the others off; the last one stays on unless the
        // group allows switching off.
        void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value) return;
            bool inGroup = m_Group != null && m_Group.isActiveAndEnabled && IsActive();
            if (!value && inGroup && !m_Group.allowSwitchOff && !m_Group.ActiveToggles().Any(t => t != this)) return;
            m_IsOn = value;
            if (value && inGroup) m_Group.NotifyToggleOn(this, sendCallback);
            if (sendCallback) onValueChanged.Invoke(m_IsOn);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] bool m_AllowSwitchOff;
        public bool allowSwitchOff { get => m_AllowSwitchOff; set => m_AllowSwitchOff = value; }

        IEnumerable<Toggle> Members()
        {
            Toggle.all.RemoveAll(t => t.destroyed);
            return Toggle.all.Where(t => t.group == this).ToList();
        }

        internal void NotifyToggleOn(Toggle toggle, bool sendCallback)
        {
            foreach (var t in Members())
            {
                if (t == toggle || !t.isOn) continue;
                if (sendCallback) t.isOn = false; else t.SetIsOnWithoutNotify(false);
            }
        }

        public bool AnyTogglesOn() => Members().Any(t => t.isOn);
        public IEnumerable<Toggle> ActiveToggles() => Members().Where(t => t.isOn);
        public void RegisterToggle(Toggle toggle) { }
        public void UnregisterToggle(Toggle toggle) { }

        public void SetAllTogglesOff(bool sendCallback = true)
        {
            bool old = m_AllowSwitchOff;
            m_AllowSwitchOff = true;
            foreach (var t in Members())
                if (sendCallback) t.isOn = false; else t.SetIsOnWithoutNotify(false);
            m_AllowSwitchOff = old;
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        [SerializeField] float m_MinValue;
        [SerializeField] float m_MaxValue = 1f;
        [SerializeField] bool m_WholeNumbers;
        [SerializeField] float m_Value;
        public SliderEvent onValueChanged = new SliderEvent();

        public float minValue { get => m_MinValue; set { m_MinValue = value; Set(m_Value, true); } }
        public float maxValue { get => m_MaxValue; set { m_MaxValue = value; Set(m_Value, true); } }
        public bool wholeNumbers { get => m_WholeNumbers; set { m_WholeNumbers = value; Set(m_Value, true); } }
        public virtual float value { get => m_Value; set => Set(value, true); }
        public float normalizedValue
        {
            get => Mathf.Approximately(m_MinValue, m_MaxValue) ? 0 : Mathf.InverseLerp(m_MinValue, m_MaxValue, m_Value);
            set => this.value = Mathf.Lerp(m_MinValue, m_MaxValue, value);
        }
        public virtual void SetValueWithoutNotify(float input) => Set(input, false);

        void Set(float input, bool sendCallback)
        {
            float v = Mathf.Clamp(input, Math.Min(m_MinValue, m_MaxValue), Math.Max(m_MinValue, m_MaxValue));
            if (m_WholeNumbers) v = Mathf.Round(v);
            if (m_Value == v) return;
            m_Value = v;
            if (sendCallback) onValueChanged.Invoke(v);
        }
    }

    public class InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string> { }
        public class OnChangeEvent : UnityEvent<string> { }
        [SerializeField] string m_Text = "";
        [SerializeField] int m_CharacterLimit;
        [SerializeField] Text m_TextComponent;
        SubmitEvent m_OnEndEdit = new SubmitEvent();
        OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        public SubmitEvent onEndEdit { get => m_OnEndEdit; set => m_OnEndEdit = value; }
        public OnChangeEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public int characterLimit { get => m_CharacterLimit; set { m_CharacterLimit = Math.Max(0, value); Set(m_Text, true); } }
        public Text textComponent { get => m_TextComponent; set => m_TextComponent = value; }
        public string text { get => m_Text; set => Set(value, true); }
        public void SetTextWithoutNotify(string input) => Set(input, false);

        void Set(string input, bool sendCallback)
        {
            input ??= "";
            if (m_CharacterLimit > 0 && input.Length > m_CharacterLimit) input = input.Substring(0, m_CharacterLimit);
            if (m_Text == input) return;
            m_Text = input;
            if (m_TextComponent != null) m_TextComponent.text = input;
            if (sendCallback) m_OnValueChanged.Invoke(input);
        }
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
            public OptionData(string text, Sprite image) { this.text = text; this.image = image; }
            public string text { get; set; }
            public Sprite image { get; set; }
        }
        public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] Text m_CaptionText;
        [SerializeField] int m_Value;
        [SerializeField] List<OptionData> m_Options = new List<OptionData>();
        DropdownEvent m_OnValueChanged = new DropdownEvent();

        public Text captionText { get => m_CaptionText; set { m_CaptionText = value; RefreshShownValue(); } }
        public List<OptionData> options { get => m_Options; set { m_Options = value ?? new List<OptionData>(); RefreshShownValue(); } }
        public DropdownEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public int value { get => m_Value; set => Set(value, true); }
        public void SetValueWithoutNotify(int input) => Set(input, false);

        void Set(int input, bool sendCallback)
        {
            int v = m_Options.Count == 0 ? 0 : Mathf.Clamp(input, 0, m_Options.Count - 1);
            if (m_Value == v && (m_CaptionText == null || m_CaptionText.text == CaptionFor(v))) return;
            bool changed = m_Value != v;
            m_Value = v;
            RefreshShownValue();
            if (sendCallback && changed) m_OnValueChanged.Invoke(v);
        }

        string CaptionFor(int v) => v >= 0 && v < m_Options.Count ? m_Options[v].text ?? "" : "";

        public void RefreshShownValue()
        {
            if (m_CaptionText != null) m_CaptionText.text = CaptionFor(m_Value);
        }

        public void ClearOptions() { m_Options.Clear(); m_Value = 0; RefreshShownValue(); }
        public void AddOptions(List<OptionData> newOptions) { m_Options.AddRange(newOptions); RefreshShownValue(); }
        public void AddOptions(List<string> newOptions) { foreach (var s in newOptions) m_Options.Add(new OptionData(s)); RefreshShownValue(); }
    }
}
