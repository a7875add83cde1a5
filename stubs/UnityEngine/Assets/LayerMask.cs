// Stand-in for Unity's LayerMask (UnityEngine), written for this project's scripts: the mask value and layer names.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public struct LayerMask
    {
        private const int LayerCount = 32;
        private const string TagManagerPath = "ProjectSettings/TagManager.asset";

        // Unity fixes these whatever the project's settings say.
        private static readonly string[] BuiltinLayers =
        {
            "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI"
        };

        private static readonly object _namesLock = new object();
        private static string[] _layerNames;

        private int _mask;

        public int value
        {
            get => _mask;
            set => _mask = value;
        }

        public static implicit operator int(LayerMask mask)
        {
            return mask._mask;
        }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask._mask = intVal;
            return mask;
        }

        /// <summary>
        /// Returns -1 for an empty or undefined name, as Unity does.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
            {
                return -1;
            }

            var names = LayerNames();
            for (var i = 0; i < names.Length; i++)
            {
                if (string.Equals(names[i], layerName, StringComparison.Ordinal))
                {
                    return i;
                }
            }
            return -1;
        }

        private static string[] LayerNames()
        {
            lock (_namesLock)
            {
                if (_layerNames == null)
                {
                    _layerNames = ReadLayerNames();
                }
                return _layerNames;
            }
        }

        private static string[] ReadLayerNames()
        {
            var names = new string[LayerCount];
            Array.Copy(BuiltinLayers, names, BuiltinLayers.Length);

            var path = FindTagManager();
            if (path == null)
            {
                return names;
            }

            var userLayers = ParseLayers(File.ReadAllLines(path));
            // The file repeats the built-in names; only the slots Unity leaves to the user are taken.
            for (var i = 0; i < LayerCount && i < userLayers.Count; i++)
            {
                if (names[i] == null && !string.IsNullOrEmpty(userLayers[i]))
                {
                    names[i] = userLayers[i];
                }
            }
            return names;
        }

        private static string FindTagManager()
        {
            // The build puts a copy beside the program; walking up also finds the project's own
            // file when the program runs from elsewhere in the repository.
            var starts = new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() };
            foreach (var start in starts)
            {
                var directory = string.IsNullOrEmpty(start) ? null : new DirectoryInfo(start);
                while (directory != null)
                {
                    var candidate = Path.Combine(directory.FullName, TagManagerPath);
                    if (File.Exists(candidate))
                    {
                        return candidate;
                    }
                    directory = directory.Parent;
                }
            }
            return null;
        }

        /// <summary>
        /// Reads the `layers:` sequence of the YAML TagManager: one `- name` item a line, an empty
        /// item for an unused slot.
        /// </summary>
        private static List<string> ParseLayers(string[] lines)
        {
            var layers = new List<string>();
            var inLayers = false;
            var listIndent = -1;
            foreach (var rawLine in lines)
            {
                var line = rawLine.TrimEnd('\r');
                var trimmed = line.TrimStart();
                var indent = line.Length - trimmed.Length;
                if (!inLayers)
                {
                    if (trimmed == "layers:")
                    {
                        inLayers = true;
                        listIndent = indent;
                    }
                    continue;
                }

                // Unity writes the items at the key's own indentation, so anything else at that
                // depth or above ends the list.
                if (trimmed.Length == 0)
                {
                    continue;
                }
                if (indent < listIndent || !(trimmed == "-" || trimmed.StartsWith("- ", StringComparison.Ordinal)))
                {
                    break;
                }
                layers.Add(Unquote(trimmed.Substring(1).Trim()));
            }
            return layers;
        }

        private static string Unquote(string text)
        {
            if (text.Length >= 2
                && ((text[0] == '"' && text[text.Length - 1] == '"') || (text[0] == '\'' && text[text.Length - 1] == '\'')))
            {
                return text.Substring(1, text.Length - 2);
            }
            return text;
        }
    }
}
