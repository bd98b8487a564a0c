// Stand-in for the Unity engine, written to run the game's scripts here: the UI components, button
// events and scene loading.
using System;

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        Action _listeners;
        public void AddListener(Action listener) { _listeners += listener; }
        public void Invoke() { _listeners?.Invoke(); }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Image : Behaviour
    {
        public Color color = Color.white;
    }

    public struct ColorBlock
    {
        public Color disabledColor;
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
        public ColorBlock colors;
        public Events.UnityEvent onClick = new Events.UnityEvent();
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The scene at that build index replaces the current one at the end of the frame.</summary>
        public static void LoadScene(int sceneBuildIndex) { Engine.pending = sceneBuildIndex; }
    }
}
