// Stand-in for UnityEngine.Events, UnityEngine.UI and TextMeshPro: events, buttons, images, sliders and texts
// hold their state; nothing is drawn.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public abstract class UnityEventBase { }

    public class UnityEvent : UnityEventBase
    {
        private readonly List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => _listeners.Add(call);
        public void RemoveListener(UnityAction call) => _listeners.Remove(call);
        public void RemoveAllListeners() => _listeners.Clear();

        public void Invoke()
        {
            foreach (var l in _listeners.ToArray()) l();
        }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public sealed class Image : Graphic
    {
        public Sprite sprite;
    }

    public abstract class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public sealed class Button : Selectable
    {
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public class ButtonClickedEvent : UnityEvent { }
    }

    public sealed class Slider : Selectable
    {
        public float minValue;
        public float maxValue = 1f;
        private float _value;

        public float value
        {
            get => _value;
            // Setting value only clamps it; Unity's Slider also fires onValueChanged and rounds
            // when wholeNumbers is set.
            set => _value = Mathf.Clamp(value, minValue, maxValue);
        }
    }
}

namespace TMPro
{
    public abstract class TMP_Text : UnityEngine.UI.Graphic
    {
        public string text = "";
    }

    public sealed class TextMeshProUGUI : TMP_Text { }

    public sealed class TextMeshPro : TMP_Text { }
}
