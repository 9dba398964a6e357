// A stand-in for Unity's renderers and sounds and for the Unity packages that the game's scripts
// use (UI, TextMeshPro, EventSystems, Audio, SceneManagement), not Unity itself. Art and sounds are
// blank placeholders with a name; what would be seen or heard is a line of Engine's trace.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = new Color(1, 1, 1, 1);
    }

    public class AudioSource : Component
    {
        public void PlayOneShot(AudioClip clip)
        {
            Engine.Log(gameObject.name + " plays " + clip?.name);
        }
    }

    public class Camera : Component
    {
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> values = new Dictionary<string, float>();

        public bool GetFloat(string name, out float value)
        {
            return values.TryGetValue(name, out value);
        }

        public bool SetFloat(string name, float value)
        {
            values[name] = value;
            return true;
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    /// <summary>
    /// Calls its listeners in the order they were added; those added or removed while it is being
    /// invoked count from the next time.
    /// </summary>
    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            listeners.Remove(call);
        }

        public void Invoke()
        {
            listeners.ToList().ForEach(call => call());
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position;
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }
}

namespace UnityEngine.UI
{
    /// <summary>
    /// What the text components share here: their text, traced when it changes.
    /// </summary>
    public class Graphic : Component
    {
        private string shown = "";

        public string text
        {
            get { return shown; }
            set
            {
                if (value == shown) return;
                shown = value;
                Engine.Log(gameObject.name + " shows \"" + value + "\"");
            }
        }
    }

    public class Text : Graphic
    {
    }

    public class Button : Component
    {
        public UnityEvent onClick = new UnityEvent();
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.UI.Graphic
    {
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// The scene before is disabled and destroyed at the end of the frame; the host builds the
        /// next one.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            Engine.Log("LoadScene " + sceneName);
            Engine.requestedScene = sceneName;
        }
    }
}
