// Stand-in for Unity's UI, Events, EventSystems and SceneManagement parts. Not Unity: a plain
// replacement written from the game's calls.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public abstract class UnityEventBase
    {
        internal readonly List<UnityAction> listeners = new List<UnityAction>();
        public void RemoveAllListeners() { listeners.Clear(); }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { listeners.Add(call); }

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray())
            {
                try { call(); }
                catch (System.Exception e) { Engine.Report(e); }
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }
    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The scene is swapped at the end of the frame.</summary>
        public static void LoadScene(string sceneName) { Engine.LoadScene(sceneName); }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : Behaviour
    {
        public virtual Color color { get; set; } = Color.white;
    }

    public class Text : Graphic
    {
        public virtual string text { get; set; } = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class Selectable : Behaviour { }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        internal override void OnCloned()
        {
            base.OnCloned();
            onClick = new ButtonClickedEvent();
        }
    }

    public class Slider : Selectable
    {
        private float current, min = 0f, max = 1f;
        public float minValue { get { return min; } set { min = value; this.value = current; } }
        public float maxValue { get { return max; } set { max = value; this.value = current; } }
        public virtual float value { get { return current; } set { current = Mathf.Clamp(value, minValue, maxValue); } }
    }

    public class Toggle : Selectable
    {
        public bool isOn { get; set; }
    }

    public class Dropdown : Selectable
    {
        private Text caption;
        public int value { get; set; }

        /// <summary>The label showing the chosen option; a blank child until set.</summary>
        public Text captionText
        {
            // Unity's captionText is null until assigned, but this stub falls back to the Text on
            // a child named Label.
            get { return caption ?? (caption = transform.Find("Label").GetComponent<Text>()); }
            set { caption = value; }
        }
    }

    public class InputField : Selectable
    {
        public string text { get; set; } = "";
    }
}
