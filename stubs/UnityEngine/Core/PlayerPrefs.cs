// Stand-in for Unity's PlayerPrefs (UnityEngine): values live in a JSON file at
// EngineHost.PlayerPrefsPath, written by Save.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, float> _floats;

        public static float GetFloat(string key, float defaultValue)
        {
            return Values.TryGetValue(key, out float value) ? value : defaultValue;
        }

        public static void SetFloat(string key, float value)
        {
            Values[key] = value;
        }

        public static void Save()
        {
            string path = EngineHost.PlayerPrefsPath;
            string folder = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }

            File.WriteAllText(path, JsonSerializer.Serialize(Values));
        }

        private static Dictionary<string, float> Values
        {
            get
            {
                // Read lazily so a host reset followed by a new path behaves like a fresh run.
                if (_floats == null)
                {
                    string path = EngineHost.PlayerPrefsPath;
                    _floats = File.Exists(path)
                        ? JsonSerializer.Deserialize<Dictionary<string, float>>(File.ReadAllText(path))
                        : new Dictionary<string, float>();
                }

                return _floats;
            }
        }

        internal static void Forget()
        {
            _floats = null;
        }
    }
}
