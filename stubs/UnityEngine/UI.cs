// Stand-in for the Unity engine's UI: buttons, texts and images on RectTransforms, the pointer-down
// handler the engine's event system calls, TextMesh Pro's UI text, and the scene manager's load.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Button : Behaviour
    {
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        /// <summary>
        /// The handlers a click calls; in a copy they are bound to the copy's own scripts.
        /// </summary>
        public class ButtonClickedEvent : List<Action>
        {
            public void AddListener(Action call)
            {
                Add(call);
            }

            public void Invoke()
            {
                ForEach(call => call());
            }
        }
    }

    public class Text : Behaviour
    {
        public string text = string.Empty;
        public Color color = Color.white;
    }

    public class Image : Behaviour
    {
        public Color color = Color.white;
    }
}

namespace UnityEngine.EventSystems
{
    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public class PointerEventData
    {
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// Ends the loaded scene, lets build make the new one's objects and prefabs, then loads the
        /// roots it returns: every active behaviour gets Awake and OnEnable now, Start before its
        /// first Update. What build makes and does not return stays out of the scene.
        /// </summary>
        public static void LoadScene(Func<IEnumerable<GameObject>> build)
        {
            Engine.LoadScene(build);
        }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Behaviour
    {
        public string text = string.Empty;
    }
}
