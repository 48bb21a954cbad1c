// Stand-in for Unity's SceneManager and Scene: loading a scene destroys everything not marked DontDestroyOnLoad and tells sceneLoaded; the scenes themselves are not written, so nothing else is loaded.
using System;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal Scene(string name) { this.name = name; }
        public string name { get; private set; }
    }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static void LoadScene(string sceneName)
        {
            Console.WriteLine("LoadScene: " + sceneName);
            Player.UnloadScene();
            sceneLoaded?.Invoke(new Scene(sceneName), LoadSceneMode.Single);
        }
    }
}
