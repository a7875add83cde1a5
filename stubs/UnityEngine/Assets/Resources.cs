// Stand-in for Unity's Resources (UnityEngine), written for this project's scripts: prefabs saved
// under a Resources folder, WAV clips in a Resources folder beside the program, built-in resources.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        private const string BuiltinFontName = "LegacyRuntime.ttf";
        private const string BuiltinSkinFolder = "UI/Skin/";

        /// <summary>
        /// <paramref name="path"/> is relative to any Resources folder and has no extension. Returns
        /// null when nothing of type T is there.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            var name = AssetStore.NormalizePath(path);
            if (name.Length == 0)
            {
                return null;
            }

            foreach (var saved in AssetStore.Saved)
            {
                if (saved.Value is T match
                    && Object.IsAlive(match)
                    && string.Equals(AssetStore.ResourcesName(saved.Key), name, StringComparison.OrdinalIgnoreCase))
                {
                    return match;
                }
            }

            if (typeof(T).IsAssignableFrom(typeof(AudioClip)))
            {
                return LoadClipFile(name) as T;
            }
            return null;
        }

        /// <summary>
        /// Placeholders for the engine's own resources: the legacy UI font and the default UI skin
        /// sprites. The same object comes back for the same name.
        /// </summary>
        public static T GetBuiltinResource<T>(string path) where T : Object
        {
            var key = (typeof(T), path);
            if (AssetStore.Builtins.TryGetValue(key, out var cached) && Object.IsAlive(cached))
            {
                return (T)cached;
            }

            Object resource = null;
            if (typeof(T) == typeof(Font) && path == BuiltinFontName)
            {
                resource = new Font(path);
            }
            else if (typeof(T) == typeof(Sprite) && path.StartsWith(BuiltinSkinFolder, StringComparison.Ordinal))
            {
                resource = CreateSkinSprite(path);
            }

            if (resource == null)
            {
                Debug.LogError($"The resource {path} could not be loaded from the resource file!");
                return null;
            }

            AssetStore.Builtins[key] = resource;
            return (T)resource;
        }

        private static Sprite CreateSkinSprite(string path)
        {
            const int size = 32;
            var texture = new Texture2D(size, size);
            var pixels = new Color[size * size];
            for (var i = 0; i < pixels.Length; i++)
            {
                pixels[i] = Color.white;
            }
            texture.SetPixels(pixels);
            texture.name = path;
            var sprite = Sprite.Create(texture, new Rect(0f, 0f, size, size), new Vector2(0.5f, 0.5f));
            sprite.name = path;
            return sprite;
        }

        /// <summary>
        /// Reads Resources/name.wav beside the program. Like an imported clip without preloaded
        /// data it stays Unloaded until LoadAudioData; the same clip comes back on the next call.
        /// </summary>
        private static AudioClip LoadClipFile(string name)
        {
            if (AssetStore.Loaded.TryGetValue(name, out var cached) && Object.IsAlive(cached))
            {
                return cached as AudioClip;
            }

            var file = Path.Combine(AppContext.BaseDirectory, "Resources", name.Replace('/', Path.DirectorySeparatorChar) + ".wav");
            if (!File.Exists(file))
            {
                return null;
            }

            if (!TryReadWaveHeader(file, out var channels, out var frequency, out var samples))
            {
                Debug.LogError($"Resources: {file} is not a PCM WAV file this loader can read.");
                return null;
            }

            var clipName = name.Substring(name.LastIndexOf('/') + 1);
            var clip = AudioClip.CreateImported(clipName, samples, channels, frequency);
            AssetStore.Loaded[name] = clip;
            return clip;
        }

        /// <summary>
        /// Walks the RIFF chunks for "fmt " (channels, rate, bytes per sample frame) and "data" (its
        /// size), which give the clip's length without reading the samples.
        /// </summary>
        private static bool TryReadWaveHeader(string file, out int channels, out int frequency, out int samples)
        {
            channels = 0;
            frequency = 0;
            samples = 0;
            using var stream = File.OpenRead(file);
            using var reader = new BinaryReader(stream, Encoding.ASCII);
            if (stream.Length < 12 || ReadTag(reader) != "RIFF")
            {
                return false;
            }
            reader.ReadUInt32();
            if (ReadTag(reader) != "WAVE")
            {
                return false;
            }

            var blockAlign = 0;
            long dataSize = -1;
            while (stream.Position + 8 <= stream.Length)
            {
                var id = ReadTag(reader);
                long size = reader.ReadUInt32();
                var next = stream.Position + size + (size & 1);
                if (id == "fmt " && size >= 16)
                {
                    reader.ReadUInt16();
                    channels = reader.ReadUInt16();
                    frequency = (int)reader.ReadUInt32();
                    reader.ReadUInt32();
                    blockAlign = reader.ReadUInt16();
                }
                else if (id == "data")
                {
                    // A writer that never went back to fill in the size leaves the rest of the file.
                    dataSize = Math.Min(size, stream.Length - stream.Position);
                }
                stream.Position = Math.Min(next, stream.Length);
            }

            if (channels <= 0 || frequency <= 0 || blockAlign <= 0 || dataSize <= 0)
            {
                return false;
            }
            samples = (int)(dataSize / blockAlign);
            return samples > 0;
        }

        private static string ReadTag(BinaryReader reader)
        {
            return Encoding.ASCII.GetString(reader.ReadBytes(4));
        }
    }
}
