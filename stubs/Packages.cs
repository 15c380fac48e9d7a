// A stand-in for Unity's scene manager, Input System, UI and TextMeshPro: only what is called.
using System;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
        public int buildIndex;
    }

    public static class SceneManager
    {
        // The build settings' scenes, in order.
        public static string[] scenesInBuild;
        /// <summary>
        /// Handlers get only the Scene, unlike Unity, which also passes a LoadSceneMode.
        /// </summary>
        public static event Action<Scene> sceneLoaded;
        static Scene active;
        static Scene? pending;

        public static Scene GetActiveScene() => active;

        // As in the engine, the scene changes as the next frame begins.
        public static void LoadScene(string sceneName) => pending = new Scene { name = sceneName, buildIndex = Array.IndexOf(scenesInBuild, sceneName) };

        public static void LoadScene(int sceneBuildIndex) => LoadScene(scenesInBuild[sceneBuildIndex]);

        internal static void load_pending()
        {
            if (pending is Scene scene)
            {
                pending = null;
                Engine.objects.Clear();
                Engine.doomed.Clear();
                active = scene;
                // Throws when no handler is subscribed, unlike Unity.
                sceneLoaded(scene);
            }
        }
    }
}

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// Performed is the default here, unlike Unity.
    /// </summary>
    public enum InputActionPhase { Performed }

    public class InputAction
    {
        public struct CallbackContext
        {
            public InputActionPhase phase;
            public object value;
            public T ReadValue<T>() => (T)value;
        }
    }

    public class PlayerInput : MonoBehaviour { }
}

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Color color;
        public float fillAmount;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Component
    {
        public UnityEngine.Color color;
        public string text;
    }
}
