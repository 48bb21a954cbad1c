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

            // The camera rig as FreeFlowCamera reads it: Position untilted, moved by the camera code (it starts at
            // the map's CameraBounds/Start), the 50 degree tilt on the perspective camera under it; the map's
            // reference camera beside it, onto which the camera code copies the main camera's pose and field of view.
            GameObject rig = new GameObject("PfCamera");
            GameObject position = new GameObject("Position");
            position.transform.SetParent(rig.transform, false);
            position.transform.localPosition = new Vector3(0f, 20f, -16.78f);

            GameObject orthographic = new GameObject("OrthographicCamera");
            orthographic.tag = "MainCamera";
            orthographic.transform.SetParent(position.transform, false);
            orthographic.transform.localRotation = Quaternion.Euler(50f, 0f, 0f);
            orthographic.AddComponent<Camera>();

            GameObject mapCamera = new GameObject("OrthographicCamera(Map)");
            mapCamera.transform.SetParent(rig.transform, false);
            Camera reference = mapCamera.AddComponent<Camera>();
            reference.enabled = false;

            new GameObject("GoogleEventListener").AddComponent<GoogleEventListener>();
        }
    }
}
