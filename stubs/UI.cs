// Stand-in for Unity's UI components (Image, Text, Button and its click event), TextMesh Pro's
// TextMeshProUGUI, and the EventSystems and SceneManagement namespaces that the game imports. They
// hold their values; nothing is drawn. StandIn.Host.Click presses a Button.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray())
                call();
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color;
    }

    public class Text : Behaviour
    {
        public string text = string.Empty;
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
        public Events.UnityEvent onClick = new Events.UnityEvent();
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Behaviour
    {
        public string text = string.Empty;
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>Input here comes through Input and StandIn.Host; this only names the namespace.</summary>
    public sealed class EventSystem : Behaviour
    {
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>The stand-in has one scene, built in code; this only names the namespace.</summary>
    public static class SceneManager
    {
    }
}
