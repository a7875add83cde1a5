// Stand-in for Unity's serialization-based copying (UnityEngine), written for this project's
// scripts: the engine side of Object.Instantiate and of saving a prefab asset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Copies a GameObject hierarchy the way Unity serializes it: game scripts keep only the fields
    /// Unity would write to a scene (public or [SerializeField]), stand-in components every field
    /// not marked [NonSerialized]. References into the copied hierarchy are pointed at the copies.
    /// </summary>
    internal static class HierarchyCopier
    {
        private const BindingFlags DeclaredInstanceFields =
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static readonly Assembly EngineAssembly = typeof(Object).Assembly;
        private static readonly Dictionary<(Type, bool), FieldInfo[]> _fieldCache = new Dictionary<(Type, bool), FieldInfo[]>();
        // Returned for a value that is not serialized: the copy keeps what its constructor gave it.
        private static readonly object NotCopied = new object();

        private sealed class CopyContext
        {
            // Source object (GameObject or Component) to its copy; the values that get remapped.
            public readonly Dictionary<Object, Object> Objects = new Dictionary<Object, Object>();
            // Plain class instances already copied, so shared and cyclic references stay shared.
            public readonly Dictionary<object, object> Values = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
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
                root = CreateGameObjects(original, context);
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

        private static GameObject CreateGameObjects(GameObject original, CopyContext context)
        {
            var root = CreateGameObject(original, context);
            root.name = original.name + "(Clone)";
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

        private static void CreateComponents(GameObject source, GameObject copy, CopyContext context)
        {
            var claimed = new HashSet<Component> { copy.transform };
            foreach (var component in source.Components)
            {
                if (component is Transform || !Object.IsAlive(component))
                {
                    continue;
                }

                // A component that an earlier one required may already be on the copy; it is the
                // copy of this one rather than a second instance.
                Component match = null;
                foreach (var existing in copy.Components)
                {
                    if (existing.GetType() == component.GetType() && !claimed.Contains(existing) && Object.IsAlive(existing))
                    {
                        match = existing;
                        break;
                    }
                }

                if (match == null)
                {
                    match = copy.AddComponent(component.GetType());
                }
                if (match == null)
                {
                    continue;
                }

                claimed.Add(match);
                context.Objects[component] = match;
                context.Components.Add((component, match));
            }
        }

        private static void CopyComponentFields(Component source, Component copy, CopyContext context)
        {
            var serializeAll = IsEngineType(source.GetType());
            for (var type = source.GetType(); type != null && !IsEngineBase(type); type = type.BaseType)
            {
                CopyFields(type, source, copy, serializeAll, context);
            }
        }

        private static void CopyFields(Type declaringType, object source, object copy, bool serializeAll, CopyContext context)
        {
            foreach (var field in SerializedFields(declaringType, serializeAll))
            {
                var value = CopyValue(field.GetValue(source), serializeAll, context);
                if (!ReferenceEquals(value, NotCopied))
                {
                    field.SetValue(copy, value);
                }
            }
        }

        private static object CopyElement(object value, bool serializeAll, CopyContext context)
        {
            var copy = CopyValue(value, serializeAll, context);
            return ReferenceEquals(copy, NotCopied) ? null : copy;
        }

        /// <summary>
        /// Component, Behaviour, MonoBehaviour and Object hold engine bookkeeping (the owner, the
        /// wake flags); enabled is copied through its property so its messages are honoured.
        /// </summary>
        private static bool IsEngineBase(Type type)
        {
            return type == typeof(MonoBehaviour)
                || type == typeof(Behaviour)
                || type == typeof(Component)
                || type == typeof(Object)
                || type == typeof(object);
        }

        private static bool IsEngineType(Type type)
        {
            return type.Assembly == EngineAssembly;
        }

        private static FieldInfo[] SerializedFields(Type type, bool serializeAll)
        {
            lock (_fieldCache)
            {
                if (_fieldCache.TryGetValue((type, serializeAll), out var cached))
                {
                    return cached;
                }

                var fields = new List<FieldInfo>();
                foreach (var field in type.GetFields(DeclaredInstanceFields))
                {
                    if (field.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(field.FieldType))
                    {
                        continue;
                    }

                    if (serializeAll)
                    {
                        fields.Add(field);
                        continue;
                    }

                    var marked = field.IsPublic || field.GetCustomAttribute<SerializeField>() != null;
                    if (marked && !field.IsInitOnly && IsUnitySerializable(field.FieldType))
                    {
                        fields.Add(field);
                    }
                }

                var result = fields.ToArray();
                _fieldCache[(type, serializeAll)] = result;
                return result;
            }
        }

        /// <summary>
        /// The field types Unity writes for a game script: primitives, enums, strings, engine and
        /// [Serializable] structs and classes, Object references, and arrays or lists of those.
        /// </summary>
        private static bool IsUnitySerializable(Type type)
        {
            if (type.IsArray)
            {
                return type.GetArrayRank() == 1 && IsUnitySerializableElement(type.GetElementType());
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsUnitySerializableElement(type.GetGenericArguments()[0]);
            }
            return IsUnitySerializableElement(type);
        }

        private static bool IsUnitySerializableElement(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
            {
                return true;
            }
            if (type.IsArray || type.IsAbstract || type.IsInterface || typeof(Delegate).IsAssignableFrom(type))
            {
                return false;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return false;
            }
            if (type.IsValueType)
            {
                return IsEngineType(type) || IsMarkedSerializable(type);
            }
            return IsMarkedSerializable(type) && (IsEngineType(type) || type.Namespace == null || !type.Namespace.StartsWith("System", StringComparison.Ordinal));
        }

        private static bool IsMarkedSerializable(Type type)
        {
            return type.IsDefined(typeof(SerializableAttribute), false);
        }

        private static object CopyValue(object value, bool serializeAll, CopyContext context)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object reference:
                    // Outside references (assets, scene objects) stay as they are.
                    return context.Objects.TryGetValue(reference, out var copy) ? copy : reference;
                case string _:
                    return value;
                case Delegate _:
                    return NotCopied;
            }

            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum)
            {
                return value;
            }
            if (type.IsValueType)
            {
                return CopyStruct(value, type, serializeAll, context);
            }
            if (context.Values.TryGetValue(value, out var known))
            {
                return known;
            }
            if (value is Array array)
            {
                return CopyArray(array, serializeAll, context);
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                context.Values[value] = list;
                foreach (var item in (IList)value)
                {
                    list.Add(CopyElement(item, serializeAll, context));
                }
                return list;
            }
            if (value is IDictionary dictionary && type.GetConstructor(Type.EmptyTypes) != null)
            {
                var copied = (IDictionary)Activator.CreateInstance(type);
                context.Values[value] = copied;
                foreach (DictionaryEntry entry in dictionary)
                {
                    var key = CopyElement(entry.Key, serializeAll, context);
                    if (key != null)
                    {
                        copied[key] = CopyElement(entry.Value, serializeAll, context);
                    }
                }
                return copied;
            }
            return CopyPlainObject(value, type, serializeAll, context);
        }

        private static Array CopyArray(Array array, bool serializeAll, CopyContext context)
        {
            var copy = (Array)array.Clone();
            context.Values[array] = copy;
            var elementType = array.GetType().GetElementType();
            if (elementType.IsPrimitive || elementType.IsEnum || elementType == typeof(string))
            {
                return copy;
            }
            if (array.Rank == 1)
            {
                for (var i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyElement(array.GetValue(i), serializeAll, context), i);
                }
            }
            return copy;
        }

        private static object CopyStruct(object boxed, Type type, bool serializeAll, CopyContext context)
        {
            // GetValue already handed out a boxed copy; only fields that hold references need work.
            for (var current = type; current != null && current != typeof(ValueType); current = current.BaseType)
            {
                foreach (var field in current.GetFields(DeclaredInstanceFields))
                {
                    if (field.IsStatic || !NeedsDeepCopy(field.FieldType))
                    {
                        continue;
                    }
                    var value = CopyValue(field.GetValue(boxed), serializeAll, context);
                    if (!ReferenceEquals(value, NotCopied))
                    {
                        field.SetValue(boxed, value);
                    }
                }
            }
            return boxed;
        }

        private static bool NeedsDeepCopy(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type.IsPointer)
            {
                return false;
            }
            if (!type.IsValueType)
            {
                return true;
            }
            foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (field.FieldType != type && NeedsDeepCopy(field.FieldType))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A plain class is written by value: a fresh instance gets the source's serialized fields.
        /// Its constructor runs first so fields it leaves alone (runtime listeners) start empty.
        /// Other runtime helpers from the base library are not serialized and keep the new value.
        /// </summary>
        private static object CopyPlainObject(object value, Type type, bool serializeAll, CopyContext context)
        {
            if (!IsEngineType(type) && (type.Namespace ?? string.Empty).StartsWith("System", StringComparison.Ordinal))
            {
                return NotCopied;
            }
            if (!serializeAll && !IsUnitySerializableElement(type))
            {
                return NotCopied;
            }

            var constructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            var copy = constructor != null ? constructor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type);
            context.Values[value] = copy;
            for (var current = type; current != null && current != typeof(object); current = current.BaseType)
            {
                CopyFields(current, value, copy, serializeAll, context);
            }
            return copy;
        }
    }
}
