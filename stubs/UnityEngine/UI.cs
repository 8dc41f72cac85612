// Stand-in for the Unity engine: events, UI components and pointer events (state only, nothing drawn).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    [Serializable]
    public abstract class UnityEventBase
    {
        protected readonly List<Delegate> listeners = new List<Delegate>();
        public void RemoveAllListeners() => listeners.Clear();
        protected IEnumerable<T> Snapshot<T>() => listeners.ToList().Cast<T>();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.Remove(call);
        /// <summary>
        /// Only listeners added in code are called; there are no listeners set up in the Inspector
        /// as Unity's events also call.
        /// </summary>
        public void Invoke() { foreach (var l in Snapshot<UnityAction>()) l(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => listeners.Remove(call);
        public void Invoke(T0 arg0) { foreach (var l in Snapshot<UnityAction<T0>>()) l(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) => listeners.Add(call);
        public void RemoveListener(UnityAction<T0, T1, T2> call) => listeners.Remove(call);
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) { foreach (var l in Snapshot<UnityAction<T0, T1, T2>>()) l(arg0, arg1, arg2); }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        public Color color { get => m_Color; set => m_Color = value; }
    }

    public class Image : Graphic
    {
        [SerializeField] private Sprite m_Sprite;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
    }

    public class Text : Graphic
    {
        [SerializeField] private string m_Text = "";
        public string text { get => m_Text; set => m_Text = value ?? ""; }
    }

    public class RawImage : Graphic
    {
        [SerializeField] private Texture m_Texture;
        public Texture texture { get => m_Texture; set => m_Texture = value; }
    }

    public class Selectable : MonoBehaviour
    {
        [SerializeField] private bool m_Interactable = true;
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        /// <summary>
        /// Canvas groups are not consulted, where Unity also treats a selectable as not
        /// interactable under a canvas group that disallows interaction.
        /// </summary>
        protected bool IsInteractable() => m_Interactable && isActiveAndEnabled;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick => m_OnClick;
        /// <summary>
        /// The pointer button is not checked, so any click counts, where Unity's button reacts only
        /// to the left button.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData) { if (IsInteractable()) m_OnClick.Invoke(); }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        [SerializeField] private bool m_IsOn;
        [SerializeField] private ToggleGroup m_Group;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public ToggleGroup group { get => m_Group; set => m_Group = value; }

        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value) return;
                if (!value && m_Group && !m_Group.allowSwitchOff && m_Group.IsOnlyOn(this)) return;
                m_IsOn = value;
                if (value && m_Group) m_Group.NotifyToggleOn(this);
                onValueChanged.Invoke(value);
            }
        }

        /// <summary>
        /// As with Button, the pointer button is not checked here, where Unity toggles only on a
        /// left click.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData) { if (IsInteractable()) isOn = !isOn; }
    }

    /// <summary>Keeps one toggle of the group on.</summary>
    public class ToggleGroup : MonoBehaviour
    {
        public bool allowSwitchOff;
        private IEnumerable<Toggle> Toggles => Engine.objects.SelectMany(o => o.GetComponents<Toggle>()).Where(t => t.group == this);
        internal bool IsOnlyOn(Toggle toggle) => Toggles.All(t => t == toggle || !t.isOn);
        internal void NotifyToggleOn(Toggle toggle)
        {
            foreach (Toggle other in Toggles.Where(t => t != toggle && t.isOn).ToList())
            {
                bool switchOff = allowSwitchOff;
                allowSwitchOff = true;
                other.isOn = false;
                allowSwitchOff = switchOff;
            }
        }
    }

    public class Dropdown : Selectable
    {
        [Serializable] public class DropdownEvent : UnityEvent<int> { }
        [Serializable] public class OptionData { public string text; public OptionData() { } public OptionData(string text) { this.text = text; } }
        [SerializeField] private int m_Value;
        public List<OptionData> options = new List<OptionData>();
        public DropdownEvent onValueChanged = new DropdownEvent();

        public int value
        {
            get => m_Value;
            set
            {
                // There is no caption label to refresh, unlike Unity's dropdown, which shows the
                // newly chosen option's text when its value is set.
                value = Math.Clamp(value, 0, Math.Max(0, options.Count - 1));
                if (m_Value == value) return;
                m_Value = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}

namespace UnityEngine.Networking
{
    /// <summary>Only named by a using of the scripts.</summary>
    internal static class NamespaceMarker { }
}

namespace TMPro
{
    /// <summary>The text package: only named by a using of the scripts.</summary>
    internal static class NamespaceMarker { }
}

namespace QlmLicenseLib
{
    /// <summary>The licence library: only named by a using of the scripts.</summary>
    internal static class NamespaceMarker { }
}
