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

        private static string[] _layerNames;

        private int _mask;

        public int value => _mask;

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

            var names = _layerNames ??= ReadLayerNames();
            for (var i = 0; i < names.Length; i++)
            {
                if (string.Equals(names[i], layerName, StringComparison.Ordinal))
                {
                    return i;
                }
            }
            return -1;
        }

        private static string[] ReadLayerNames()
        {
            var names = new string[LayerCount];
            Array.Copy(BuiltinLayers, names, BuiltinLayers.Length);

            // The build puts a copy beside the program.
            var path = Path.Combine(AppContext.BaseDirectory, TagManagerPath);
            if (!File.Exists(path))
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

        /// <summary>
        /// Reads the `layers:` sequence of the YAML TagManager: one `- name` item a line, an empty
        /// item for an unused slot.
        /// </summary>
        private static List<string> ParseLayers(string[] lines)
        {
            var layers = new List<string>();
            var inLayers = false;
            var listIndent = -1;
            foreach (var line in lines)
            {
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
                if (indent < listIndent || !(trimmed == "-" || trimmed.StartsWith("- ", StringComparison.Ordinal)))
                {
                    break;
                }
                layers.Add(trimmed.Substring(1).Trim());
            }
            return layers;
        }
    }
}
