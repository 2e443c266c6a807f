// Part of the plain stand-in for the Unity engine (see README): the scene manager, the UI text and
// the Input System's PlayerInput, with only what src/ and a host call.
using System;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        internal static Scene active;
        internal static int? toLoad;

        /// <summary>
        /// Told when a scene has been loaded, for the host to build it.
        /// </summary>
        public static event Action<Scene> sceneLoaded;

        public static Scene GetActiveScene() => active;

        /// <summary>
        /// As in Unity, the load happens at the end of the frame.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex) => toLoad = sceneBuildIndex;

        internal static void Load()
        {
            if (toLoad is int index)
            {
                Engine.Clear(index);
                sceneLoaded?.Invoke(active);
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
    }
}

namespace UnityEngine.InputSystem
{
    public class PlayerInput : Component
    {
        public int playerIndex;
    }

    public class InputAction
    {
        public bool triggered { get; private set; }

        /// <summary>
        /// What PlayerInput hands to a callback under "Invoke Unity Events"; the host makes it with
        /// the control's value.
        /// </summary>
        public struct CallbackContext
        {
            readonly object value;

            public CallbackContext(object value, bool triggered = false)
            {
                this.value = value;
                action = new InputAction { triggered = triggered };
            }

            public InputAction action { get; }

            public T ReadValue<T>() where T : struct => value is T read ? read : default;
        }
    }
}
