// Stand-in for Unity's serialization-based copying (UnityEngine), written for this project's
// scripts: the engine side of Object.Instantiate and of saving a prefab asset.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Copies a GameObject hierarchy the way Unity serializes it: game scripts keep only the fields
    /// Unity would write to a scene (public or [SerializeField]), stand-in components every field
    /// not marked [NonSerialized]. Values of primitive, enum, string, struct and Object types are
    /// copied (the kinds the project's components hold); other fields keep what the copy's
    /// constructor gave them. References into the copied hierarchy are pointed at the copies.
    /// </summary>
    internal static class HierarchyCopier
    {
        private const BindingFlags DeclaredInstanceFields =
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static readonly Assembly EngineAssembly = typeof(Object).Assembly;

        private sealed class CopyContext
        {
            // Source object (GameObject or Component) to its copy; the values that get remapped.
            public readonly Dictionary<Object, Object> Objects = new Dictionary<Object, Object>();
            public readonly List<(GameObject Source, GameObject Copy)> GameObjects = new List<(GameObject, GameObject)>();
            public readonly List<(Component Source, Component Copy)> Components = new List<(Component, Component)>();
            public bool AsAsset;
        }

        /// <summary>
        /// Copies the hierarchy under <paramref name="original"/>. With a position the copy is placed
        /// there in world space; otherwise its local values are kept under <paramref name="parent"/>,
        /// or its world pose when <paramref name="worldPositionStays"/> is set. An asset copy is
        /// marked before any component is added, so nothing in it ever wakes.
        /// </summary>
        internal static GameObject Copy(
            GameObject original,
            Transform parent,
            bool worldPositionStays,
            Vector3? position,
            Quaternion? rotation,
            bool asAsset,
            out Dictionary<Object, Object> copies)
        {
            var context = new CopyContext { AsAsset = asAsset };
            GameObject root;
            // Awake and OnEnable wait until every field of every copied component is in place.
            using (EngineHost.DeferWake())
            {
                root = CreateGameObject(original, context);
                root.name = original.name + "(Clone)";
                if (parent != null)
                {
                    root.transform.SetParent(parent, false);
                }

                // The transforms' own fields hold the local pose and rect data; parent and
                // children are not serialized, the hierarchy above was rebuilt instead.
                foreach (var (source, copy) in context.GameObjects)
                {
                    CopyComponentFields(source.transform, copy.transform, context);
                }
                PlaceRoot(original.transform, root.transform, parent, worldPositionStays, position, rotation);

                foreach (var (source, copy) in context.GameObjects)
                {
                    CreateComponents(source, copy, context);
                }

                foreach (var (source, copy) in context.Components)
                {
                    CopyComponentFields(source, copy, context);
                }

                foreach (var (source, copy) in context.Components)
                {
                    if (source is Behaviour sourceBehaviour && copy is Behaviour copyBehaviour)
                    {
                        copyBehaviour.enabled = sourceBehaviour.enabled;
                    }
                }
            }

            copies = context.Objects;
            return root;
        }

        private static GameObject CreateGameObject(GameObject source, CopyContext context)
        {
            var sourceTransform = source.transform;
            var copy = sourceTransform is RectTransform
                ? new GameObject(source.name, typeof(RectTransform))
                : new GameObject(source.name);
            copy.isAsset = context.AsAsset;
            // Deactivated before any component exists, so components added later wake only when
            // the copy is activated.
            copy.SetActive(source.activeSelf);
            copy.layer = source.layer;
            copy.tag = source.tag;

            context.Objects[source] = copy;
            context.Objects[sourceTransform] = copy.transform;
            context.GameObjects.Add((source, copy));

            for (var i = 0; i < sourceTransform.childCount; i++)
            {
                var child = CreateGameObject(sourceTransform.GetChild(i).gameObject, context);
                child.transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        private static void PlaceRoot(
            Transform source,
            Transform copy,
            Transform parent,
            bool worldPositionStays,
            Vector3? position,
            Quaternion? rotation)
        {
            if (position.HasValue)
            {
                copy.position = position.Value;
                copy.rotation = rotation ?? Quaternion.identity;
                return;
            }

            if (worldPositionStays && parent != null)
            {
                copy.position = source.position;
                copy.rotation = source.rotation;
                var sourceScale = source.lossyScale;
                var parentScale = parent.lossyScale;
                copy.localScale = new Vector3(
                    Divide(sourceScale.x, parentScale.x),
                    Divide(sourceScale.y, parentScale.y),
                    Divide(sourceScale.z, parentScale.z));
            }
        }

        private static float Divide(float value, float by)
        {
            return by == 0f ? value : value / by;
        }

        // Components in the source's order, so one that an earlier one requires is already there
        // when that one is added.
        private static void CreateComponents(GameObject source, GameObject copy, CopyContext context)
        {
            foreach (var component in source.Components)
            {
                if (component is Transform || !Object.IsAlive(component))
                {
                    continue;
                }

                var match = copy.AddComponent(component.GetType());
                context.Objects[component] = match;
                context.Components.Add((component, match));
            }
        }

        /// <summary>
        /// Component, Behaviour, MonoBehaviour and Object hold engine bookkeeping (the owner, the
        /// wake flags), so the walk up the type stops there; enabled is copied through its
        /// property so its messages are honoured.
        /// </summary>
        private static void CopyComponentFields(Component source, Component copy, CopyContext context)
        {
            var serializeAll = source.GetType().Assembly == EngineAssembly;
            for (var type = source.GetType();
                type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component);
                type = type.BaseType)
            {
                foreach (var field in type.GetFields(DeclaredInstanceFields))
                {
                    if (IsSerialized(field, serializeAll) && TryCopyValue(field.GetValue(source), context, out var value))
                    {
                        field.SetValue(copy, value);
                    }
                }
            }
        }

        private static bool IsSerialized(FieldInfo field, bool serializeAll)
        {
            if (field.IsDefined(typeof(NonSerializedAttribute), false))
            {
                return false;
            }

            if (serializeAll)
            {
                return true;
            }

            var type = field.FieldType;
            return (field.IsPublic || field.IsDefined(typeof(SerializeField), false))
                && !field.IsInitOnly
                && (type.IsPrimitive
                    || type.IsEnum
                    || type == typeof(string)
                    || typeof(Object).IsAssignableFrom(type)
                    || (type.IsValueType && (type.Assembly == EngineAssembly || type.IsDefined(typeof(SerializableAttribute), false))));
        }

        private static bool TryCopyValue(object value, CopyContext context, out object copy)
        {
            switch (value)
            {
                case null:
                case string _:
                    copy = value;
                    return true;
                case Object reference:
                    // Outside references (assets, scene objects) stay as they are.
                    copy = context.Objects.TryGetValue(reference, out var copied) ? copied : reference;
                    return true;
                default:
                    // Primitives, enums and structs: GetValue already handed out a copy.
                    copy = value;
                    return value.GetType().IsValueType;
            }
        }
    }
}
