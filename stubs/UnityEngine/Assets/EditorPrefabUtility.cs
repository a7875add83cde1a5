// Stand-in for Unity's PrefabUtility (UnityEditor), written for this project's editor tool.
using System;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    public static class PrefabUtility
    {
        /// <summary>
        /// Keeps a detached copy of the hierarchy as the asset at <paramref name="assetPath"/>
        /// (replacing an earlier one) and returns the asset's root. The copy never gets messages and
        /// is not part of any scene; the given root is left as it is.
        /// </summary>
        public static GameObject SaveAsPrefabAsset(GameObject instanceRoot, string assetPath)
        {
            if (instanceRoot == null)
            {
                throw new ArgumentNullException(nameof(instanceRoot));
            }

            var path = AssetStore.NormalizePath(assetPath);
            if (!path.StartsWith("Assets/", StringComparison.OrdinalIgnoreCase)
                || !string.Equals(Path.GetExtension(path), ".prefab", StringComparison.OrdinalIgnoreCase))
            {
                Debug.LogError($"Can't save prefab to '{assetPath}': the path must be inside Assets and end in .prefab.");
                return null;
            }

            var asset = HierarchyCopier.Copy(instanceRoot, null, false, null, null, true, out _);
            // An asset is named after its file, not "(Clone)".
            asset.name = Path.GetFileNameWithoutExtension(path);
            AssetStore.Saved[path] = asset;
            return asset;
        }
    }
}
