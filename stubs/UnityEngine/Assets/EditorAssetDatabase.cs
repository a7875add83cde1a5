// Stand-in for Unity's AssetDatabase (UnityEditor), written for this project's editor tool: an
// in-memory record of asset folders.
using System;
using UnityEngine;

namespace UnityEditor
{
    public static class AssetDatabase
    {
        public static bool IsValidFolder(string path)
        {
            return AssetStore.IsFolder(path);
        }

        /// <summary>
        /// Returns the new folder's GUID, or an empty string when the parent does not exist.
        /// </summary>
        public static string CreateFolder(string parentFolder, string newFolderName)
        {
            if (!AssetStore.IsFolder(parentFolder) || string.IsNullOrEmpty(newFolderName) || newFolderName.IndexOfAny(new[] { '/', '\\' }) >= 0)
            {
                Debug.LogError($"Can't create folder '{newFolderName}' in '{parentFolder}'.");
                return string.Empty;
            }

            AssetStore.Folders.Add(AssetStore.NormalizePath(parentFolder) + "/" + newFolderName);
            return Guid.NewGuid().ToString("N");
        }
    }
}
