// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.Events): buttons, images and texts. A text
// that changes on a shown object is printed.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveAllListeners() => listeners.Clear();
        public void Invoke() { foreach (var call in listeners.ToArray()) call(); }
    }
}

namespace UnityEngine.UI
{
    public class Button : Behaviour
    {
        public Events.UnityEvent onClick = new Events.UnityEvent();
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
    }

    public class Text : Behaviour
    {
        string value = "";

        public string text
        {
            get => value;
            set
            {
                if (this.value == value) return;
                // Null is kept as null in this stub, unlike Unity's Text, which stores an empty
                // string.
                this.value = value;
                if (gameObject != null && gameObject.inScene && gameObject.activeInHierarchy) EngineLoop.Screen(EngineLoop.Path(transform) + ": " + value);
            }
        }
    }
}
