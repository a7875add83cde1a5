// Stand-in for Unity's scene management (UnityEngine.SceneManagement): scenes are the host's
// registered builders in build order; a load asked for by a script happens at the end of the frame.
namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Only Single is defined here; Unity's LoadSceneMode also has Additive.
    /// </summary>
    public enum LoadSceneMode
    {
        Single
    }

    public struct Scene
    {
        private readonly string _path;

        internal Scene(int buildIndex, string path)
        {
            this.buildIndex = buildIndex;
            _path = path;
        }

        public int buildIndex { get; }
        public string name => EngineHost.SceneName(_path);
    }

    public static class SceneManager
    {
        public static int sceneCountInBuildSettings => EngineHost.SceneCount;

        public static Scene GetActiveScene()
        {
            return EngineHost.ActiveScene;
        }

        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            // The mode argument is not read, so every load replaces the scene as Single would.
            int index = EngineHost.FindSceneIndex(sceneName);
            if (index < 0)
            {
                Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings.");
                return;
            }

            EngineHost.RequestSceneLoad(index);
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= EngineHost.SceneCount)
            {
                Debug.LogError($"Scene with build index {sceneBuildIndex} couldn't be loaded because it has not been added to the build settings.");
                return;
            }

            EngineHost.RequestSceneLoad(sceneBuildIndex);
        }
    }

    public static class SceneUtility
    {
        public static string GetScenePathByBuildIndex(int buildIndex)
        {
            return EngineHost.ScenePath(buildIndex);
        }
    }
}
