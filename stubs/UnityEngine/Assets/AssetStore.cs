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

        internal static void Save(string path, Object asset)
        {
            path = NormalizePath(path);
            Saved[path] = asset;
            // Writing an asset leaves its folder in place.
            var slash = path.LastIndexOf('/');
            if (slash > 0)
            {
                AddFolder(path.Substring(0, slash));
            }
        }

        internal static void AddFolder(string path)
        {
            path = NormalizePath(path);
            while (path.Length > 0 && Folders.Add(path))
            {
                var slash = path.LastIndexOf('/');
                path = slash > 0 ? path.Substring(0, slash) : string.Empty;
            }
        }

        internal static bool IsFolder(string path)
        {
            path = NormalizePath(path);
            return string.Equals(path, "Assets", StringComparison.OrdinalIgnoreCase) || Folders.Contains(path);
        }

        /// <summary>
        /// The name Resources.Load knows an asset by: its path below a Resources folder, without
        /// the extension; null when the asset is not inside one.
        /// </summary>
        internal static string ResourcesName(string path)
        {
            path = NormalizePath(path);
            const string folder = "Resources/";
            int start;
            if (path.StartsWith(folder, StringComparison.OrdinalIgnoreCase))
            {
                start = folder.Length;
            }
            else
            {
                var index = path.IndexOf("/" + folder, StringComparison.OrdinalIgnoreCase);
                if (index < 0)
                {
                    return null;
                }
                start = index + folder.Length + 1;
            }

            var name = path.Substring(start);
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
