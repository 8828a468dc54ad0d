// Stand-in for Unity's events, UI components and pointer event interfaces
// (UnityEngine.Events, UnityEngine.UI, UnityEngine.EventSystems).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        protected readonly List<Delegate> calls = new List<Delegate>();

        public void RemoveAllListeners()
        {
            calls.Clear();
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { calls.Add(call); }
        public void RemoveListener(UnityAction call) { calls.Remove(call); }

        public void Invoke()
        {
            foreach (UnityAction call in calls.ToArray()) call();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { calls.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { calls.Remove(call); }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in calls.ToArray()) call(arg0);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position { get; set; }
    }

    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
        /// <summary>
        /// Unset, this stays null, where Unity's Graphic.material returns the default material.
        /// </summary>
        public Material material { get; set; }
    }

    public class Text : Graphic
    {
        public string text { get; set; } = string.Empty;
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public UnityEvent onClick { get; set; } = new UnityEvent();

        public void OnPointerClick(PointerEventData eventData)
        {
            if (interactable) onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        private bool on;

        public ToggleGroup group { get; set; }
        public UnityEvent<bool> onValueChanged { get; set; } = new UnityEvent<bool>();

        public bool isOn
        {
            get { return on; }
            set
            {
                if (on == value) return;
                on = value;
                if (value && group != null) group.TurnOffOthers(this);
                onValueChanged.Invoke(value);
            }
        }

        /// <summary>Flips the toggle, but never turns off the one that is on in its group.</summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            // There is no allowSwitchOff setting: a click never turns off a grouped toggle that is
            // on, as in Unity with allowSwitchOff false.
            if (interactable && !(on && group != null)) isOn = !on;
        }
    }

    public class ToggleGroup : MonoBehaviour
    {
        internal void TurnOffOthers(Toggle turnedOn)
        {
            foreach (Toggle t in GameObject.all.ToArray().SelectMany(go => go.components.OfType<Toggle>()).ToArray())
            {
                // Toggles on inactive or disabled objects are turned off too; Unity's group only
                // holds toggles that are enabled and active.
                if (t.group == this && t != turnedOn) t.isOn = false;
            }
        }
    }

    public class InputField : Selectable
    {
        public string text { get; set; } = string.Empty;
    }
}
