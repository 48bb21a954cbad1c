using UnityEngine;
using UnityEngine.SceneManagement;

namespace Start
{
    /// <summary>
    /// What the "startup" scene holds: the application object and the scene objects the code finds
    /// by name (the camera rig FVGPSession looks up, the Google sign-in listener SocialController
    /// looks up). The scene is built again each time "startup" is loaded, as FVApplication's
    /// restart does.
    /// </summary>
    public static class StartupScene
    {
        public const string NAME = "startup";

        static bool s_listening;

        /// <summary>
        /// Builds the scene once and rebuilds it on every later load of "startup".
        /// </summary>
        public static void Load()
        {
            if (!s_listening)
            {
                s_listening = true;
                SceneManager.sceneLoaded += OnSceneLoaded;
            }
            Build();
        }

        static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            if (scene.name == NAME)
            {
                Build();
            }
        }

        /// <summary>
        /// The application object survives scene loads (DontDestroyOnLoad), so a reload finds it
        /// and only the scene objects are made again.
        /// </summary>
        public static void Build()
        {
            if (FVApplication.instance == null)
            {
                new GameObject("FVApplication").AddComponent<FVApplication>();
            }

            GameObject rig = new GameObject("PfCamera");
            GameObject position = new GameObject("Position");
            position.transform.SetParent(rig.transform, false);
            position.transform.localPosition = new Vector3(23.86645f, 20f, -9.674033f);
            position.transform.localRotation = Quaternion.Euler(50f, 0f, 0f);

            GameObject orthographic = new GameObject("OrthographicCamera");
            orthographic.tag = "MainCamera";
            orthographic.transform.SetParent(position.transform, false);
            Camera camera = orthographic.AddComponent<Camera>();
            camera.orthographic = true;

            GameObject mapCamera = new GameObject("OrthographicCamera(Map)");
            mapCamera.transform.SetParent(rig.transform, false);
            mapCamera.transform.localPosition = position.transform.localPosition;
            mapCamera.transform.localRotation = position.transform.localRotation;
            Camera reference = mapCamera.AddComponent<Camera>();
            reference.orthographic = true;
            reference.enabled = false;

            new GameObject("GoogleEventListener").AddComponent<GoogleEventListener>();
        }
    }
}
