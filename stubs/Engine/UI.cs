// Stand-in for the Unity engine's UI (UnityEngine.UI, UnityEngine.Events): buttons whose clicks the
// host delivers, and images.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void Invoke() { listeners.ForEach(call => call()); }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        /// <summary>The object's transform: UI objects are created with a RectTransform.</summary>
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Button : MonoBehaviour
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }
}
