// Builds Assets/Scenes/MainMenu.unity as the saved scene holds it: a camera and the menu object;
// MainMenuBootstrap builds everything else itself.
using JamProject.Features.UI.Menu;
using UnityEngine;

namespace JamProject.Example
{
    public static class MainMenuScene
    {
        public const string Path = "Assets/Scenes/MainMenu.unity";

        public static void Build()
        {
            var cameraObject = new GameObject("Main Camera", typeof(Camera));
            cameraObject.tag = "MainCamera";
            cameraObject.transform.position = new Vector3(0f, 0f, -10f);
            Camera camera = cameraObject.GetComponent<Camera>();
            camera.orthographic = true;
            camera.orthographicSize = 5f;
            camera.backgroundColor = Color.black;

            var menuObject = new GameObject("Main Menu");
            MainMenuBootstrap menu = menuObject.AddComponent<MainMenuBootstrap>();
            SceneField.Set(menu, "_whiteNoiseClip", Placeholders.Clip("white noise", 10f));
            SceneField.Set(menu, "_turnOffTvClip", Placeholders.Clip("tv turn off", 1.2f));
            SceneField.Set(menu, "_backgroundMusicClip", Placeholders.Clip("menu music", 120f));
        }
    }
}
