// Stand-in for Unity's Object.Instantiate (UnityEngine), written for this project's scripts.
using System;

namespace UnityEngine
{
    public partial class Object
    {
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return InstantiateCopy(original, parent, worldPositionStays, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return InstantiateCopy(original, null, false, position, rotation);
        }

        private static T InstantiateCopy<T>(
            T original,
            Transform parent,
            bool worldPositionStays,
            Vector3? position,
            Quaternion? rotation)
            where T : Object
        {
            if (!IsAlive(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }

            // A component is copied with its whole GameObject, and the copy's matching component
            // is returned.
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            // This stub copies only GameObjects and components and throws for any other Object,
            // such as a ScriptableObject, which Unity itself would instantiate.
            if (source == null)
            {
                throw new NotSupportedException($"Instantiate copies GameObjects and components here, not {original.GetType().Name}.");
            }

            GameObject root = HierarchyCopier.Copy(source, parent, worldPositionStays, position, rotation, false, out var copies);
            return original is GameObject ? (T)(Object)root : (T)copies[original];
        }
    }
}
