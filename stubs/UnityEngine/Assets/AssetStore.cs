// Stand-in for Unity's asset database at run time (UnityEngine), written for this project's
// scripts: the prefabs the editor stand-in saved, folders it made, and loaded resources.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class AssetStore
    {
        // Paths compare without case, as asset paths do on the platforms the editor runs on.
        internal static readonly Dictionary<string, Object> Saved = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        internal static readonly HashSet<string> Folders = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        internal static readonly Dictionary<string, Object> Loaded = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        internal static readonly Dictionary<(Type, string), Object> Builtins = new Dictionary<(Type, string), Object>();

        static AssetStore()
        {
            EngineHost.ResetState += Clear;
        }

        internal static string NormalizePath(string path)
        {
            return (path ?? string.Empty).Replace('\\', '/').Trim().TrimEnd('/');
        }

        internal static bool IsFolder(string path)
        {
            path = NormalizePath(path);
            return string.Equals(path, "Assets", StringComparison.OrdinalIgnoreCase) || Folders.Contains(path);
        }

        /// <summary>
        /// The name Resources.Load knows a saved asset (its path starts with Assets/) by: its path
        /// below a Resources folder, without the extension; null when the asset is not inside one.
        /// </summary>
        internal static string ResourcesName(string path)
        {
            const string folder = "/Resources/";
            var index = path.IndexOf(folder, StringComparison.OrdinalIgnoreCase);
            if (index < 0)
            {
                return null;
            }

            var name = path.Substring(index + folder.Length);
            var slash = name.LastIndexOf('/');
            var dot = name.LastIndexOf('.');
            return dot > slash ? name.Substring(0, dot) : name;
        }

        private static void Clear()
        {
            Saved.Clear();
            Folders.Clear();
            Loaded.Clear();
            Builtins.Clear();
        }
    }
}
