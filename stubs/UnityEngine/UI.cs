// Stands in for the engine's UI system (UnityEngine.UI, UnityEngine.EventSystems, UnityEngine.Events); it draws nothing.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { _listeners.Add(call); }

        public void Invoke()
        {
            foreach (var call in _listeners.ToArray())
                call();
        }
    }

    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { _listeners.Add(call); }

        public void Invoke(T0 arg0)
        {
            foreach (var call in _listeners.ToArray())
                call(arg0);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }
    }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }
        public int pixelDragThreshold = 5;

        protected override void OnEnable()
        {
            base.OnEnable();
            current = this;
        }
    }

    public class PointerEventData
    {
        /// <summary>
        /// The event system is dropped and nothing is filled in; the engine's keeps the system it
        /// is given.
        /// </summary>
        public PointerEventData(EventSystem eventSystem) { }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField]
        private Color _color = Color.white;
        [SerializeField]
        private Material _material;

        public virtual Color color { get { return _color; } set { _color = value; } }
        public virtual Material material { get { return _material; } set { _material = value; } }

        // Nothing is drawn, so fades and sizes have nothing to act on.
        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { }
        public virtual void SetNativeSize() { }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Text : Graphic
    {
        [SerializeField]
        private string _text = "";

        public virtual string text { get { return _text; } set { _text = value; } }
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField]
        private Graphic _targetGraphic;

        public bool interactable = true;

        public Image image
        {
            get { return _targetGraphic as Image; }
            set { _targetGraphic = value; }
        }

        // As in the engine, the target graphic defaults to the graphic on the same object.
        protected override void Awake()
        {
            base.Awake();
            if (_targetGraphic == null) _targetGraphic = GetComponent<Graphic>();
        }

        /// <summary>
        /// Empty here; the engine's handlers also select the selectable on a press and start its
        /// colour or sprite transition.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
        public virtual void OnPointerEnter(PointerEventData eventData) { }
        public virtual void OnPointerExit(PointerEventData eventData) { }

        // The calls set in a view (the inspector's list for a click or a change): method m_Methods[i] of the object m_Targets[i].
        [SerializeField]
        private Object[] m_Targets = new Object[0];
        [SerializeField]
        private string[] m_Methods = new string[0];

        protected void CallTargets()
        {
            for (var i = 0; i < m_Targets.Length; i++)
                foreach (var c in ((GameObject)m_Targets[i]).GetComponents<Component>())
                    c.GetType().GetMethod(m_Methods[i], System.Type.EmptyTypes)?.Invoke(c, null);
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        // Host: a tap on the button (down, up, click); only an active, enabled, interactable button fires.
        public bool HostClick()
        {
            if (!gameObject.activeInHierarchy || !enabled || !interactable) return false;
            var data = new PointerEventData(EventSystem.current);
            OnPointerDown(data);
            OnPointerUp(data);
            CallTargets();
            onClick.Invoke();
            return true;
        }
    }

    public class Slider : Selectable
    {
        [SerializeField]
        private float _value;

        /// <summary>
        /// Plain fields: changing a bound leaves the value unclamped until it is next set; the
        /// engine's setters clamp it at once.
        /// </summary>
        public float minValue;
        public float maxValue = 1f;

        public virtual float value
        {
            get { return _value; }
            set
            {
                var v = Mathf.Clamp(value, minValue, maxValue);
                if (v == _value) return;
                _value = v;
                // Calls get no argument, unlike the engine's onValueChanged, which passes the new
                // value.
                CallTargets();
            }
        }

        public float normalizedValue
        {
            get { return maxValue == minValue ? 0 : (value - minValue) / (maxValue - minValue); }
            set { this.value = minValue + (maxValue - minValue) * value; }
        }
    }

    public class Toggle : Selectable
    {
        [SerializeField]
        private bool m_IsOn;

        public ToggleGroup group;

        // As in the engine, a change switches the others of its group off and makes the view's calls.
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                // Only toggles under the group's own object go off here; the engine's group
                // reaches every toggle registered to it.
                if (value && group != null)
                    foreach (var t in group.GetComponentsInChildren<Toggle>(true))
                        if (t != this && t.group == group) t.isOn = false;
                CallTargets();
            }
        }

        // Host: a tap on the toggle; one in a group stays on.
        public bool HostClick()
        {
            if (!gameObject.activeInHierarchy || !enabled || !interactable) return false;
            isOn = group != null || !isOn;
            return true;
        }
    }

    /// <summary>
    /// Has no allowSwitchOff, so code can set a group's last toggle off, which the engine's group
    /// keeps on by default.
    /// </summary>
    public class ToggleGroup : UIBehaviour
    {
    }

    public class InputField : Selectable
    {
        public string text = "";
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();

        public class SubmitEvent : UnityEngine.Events.UnityEvent<string>
        {
        }
    }

    public class ScrollRect : UIBehaviour
    {
        public RectTransform content;
        public bool horizontal = true;
        public float horizontalNormalizedPosition;
        public float verticalNormalizedPosition;

        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set
            {
                horizontalNormalizedPosition = value.x;
                verticalNormalizedPosition = value.y;
            }
        }
    }

    public class GridLayoutGroup : UIBehaviour
    {
        public int constraintCount = 2;
    }
}
