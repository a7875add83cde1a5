// Stand-in for Unity's Application and Screen (UnityEngine): Quit tells the host to stop; the
// screen is a fixed 1920x1080.
namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static void Quit()
        {
            EngineHost.RequestQuit();
        }

        public static bool CanStreamedLevelBeLoaded(string levelName)
        {
            return EngineHost.FindSceneIndex(levelName) >= 0;
        }

        internal static void RaiseLog(string text, LogType type)
        {
            logMessageReceived?.Invoke(text, string.Empty, type);
        }
    }

    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
    }
}
