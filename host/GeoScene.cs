using MinigameGeo;
using UnityEngine;

namespace Host
{
    /// <summary>
    ///     The scene MinigameGeo: the Geo quiz's root script with its sprite sheet, help pages and quiz
    ///     (Resources/Minigames/Geo), and the globe: a sphere collider that carries the answer markers,
    ///     seen by its own camera (under the GUI's) that the player turns by dragging.
    /// </summary>
    public static class GeoScene
    {
        private const string Folder = "Minigames/Geo/";

        // The globe fills most of the view: the camera stands this many radii from its centre.
        private const float CameraDistance = 2.5f;

        public static void Build()
        {
            var earth = new GameObject("Earth").AddComponent<SphereCollider>();
            earth.radius = 1f;

            var camera = new GameObject("EarthCamera").AddComponent<Camera>();
            camera.depth = -1f;
            camera.transform.position = new Vector3(0f, 0f, -CameraDistance);
            var controller = camera.gameObject.AddComponent<CameraController>();
            controller.Target = earth.transform;

            var game = new GameObject("MinigameGeo").AddComponent<SceneMinigameGeo>();
            game.CameraController = controller;
            game.EarthCollider = earth;
            game.Markers = earth.gameObject.AddComponent<EarthMarkers>();
            game.GeoGuiTexture = Resources.Load<Texture2D>(Folder + "gui");
            game.GeoGuiData = Resources.Load<TextAsset>(Folder + "gui");
            game.GeoquizGuiInstruction = Resources.Load<Texture2D>(Folder + "instructions");
            game.GeoquizGuiInstructionData = Resources.Load<TextAsset>(Folder + "instructions");
            game.QuizData = Resources.Load<GeoQuizData>(Folder + "GeoQuiz");
        }
    }
}
