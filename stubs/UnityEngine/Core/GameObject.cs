// Stand-in for Unity's GameObject (UnityEngine): components, activation, layers and tags, with
// the lifecycle messages that activation and AddComponent cause.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> Components = new List<Component>();
        [NonSerialized] internal bool KeptAcrossLoads;
        /// <summary>
        /// An asset (a saved prefab) never gets messages, is never found and survives scene loads.
        /// </summary>
        [NonSerialized] internal bool isAsset;
        [NonSerialized] private bool _activeSelf = true;

        /// <summary>
        /// Any int is accepted here, unlike Unity, which logs an error for a layer outside 0 to 31.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted as a tag, and CompareTag and FindGameObjectWithTag just compare
        /// strings. In Unity, setting a tag that is not defined in the Tag Manager fails with an
        /// error, and an unknown tag given to CompareTag or FindGameObjectWithTag is also an error.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public GameObject(string name) : this(name, Type.EmptyTypes)
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            EngineHost.Register(this);
            AddComponent(typeof(Transform));
            foreach (Type componentType in components)
            {
                AddComponent(componentType);
            }
        }

        public Transform transform => (Transform)Components[0];
        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy
        {
            get
            {
                if (!_activeSelf || IsDestroyed)
                {
                    return false;
                }

                Transform parent = transform.parent;
                return ReferenceEquals(parent, null) || parent.gameObject.activeInHierarchy;
            }
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return EngineHost.SceneObjects().FirstOrDefault(gameObject => gameObject.activeInHierarchy && gameObject.tag == tag);
        }

        public bool CompareTag(string tag)
        {
            return this.tag == tag;
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value)
            {
                return;
            }

            bool wasActive = activeInHierarchy;
            _activeSelf = value;
            EngineHost.OnActiveChanged(this, wasActive);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform) && Components.Count > 0)
            {
                return transform;
            }

            if (typeof(Transform).IsAssignableFrom(componentType) && Components.Count > 0)
            {
                // A RectTransform takes the place of the plain Transform, keeping its hierarchy.
                if (componentType.IsInstanceOfType(transform))
                {
                    return transform;
                }

                var replacement = (Transform)Activator.CreateInstance(componentType, true);
                replacement.Attach(this);
                replacement.CopyFrom(transform);
                Components[0].IsDestroyed = true;
                Components[0] = replacement;
                return replacement;
            }

            foreach (RequireComponent requirement in componentType.GetCustomAttributes<RequireComponent>(true))
            {
                foreach (Type requiredType in requirement.requiredTypes)
                {
                    if (requiredType != null && !requiredType.IsAbstract && GetComponent(requiredType) == null)
                    {
                        AddComponent(requiredType);
                    }
                }
            }

            if (componentType.GetCustomAttribute<DisallowMultipleComponent>(true) != null
                && Components.Any(existing => existing.GetType() == componentType))
            {
                Debug.LogError($"Can't add component '{componentType.Name}' to {name} because such a component is already added to the game object!");
                return null;
            }

            var component = (Component)Activator.CreateInstance(componentType, true);
            component.Attach(this);
            Components.Add(component);
            EngineHost.OnComponentAdded(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component component in Components)
            {
                if (type.IsInstanceOfType(component) && IsAlive(component))
                {
                    return component;
                }
            }

            return null;
        }

        public T[] GetComponents<T>()
        {
            return Components.Where(component => component is T && IsAlive(component)).Cast<T>().ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            CollectInChildren(this, includeInactive, found);
            return found.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            return GetComponentInParent<T>(false);
        }

        public T GetComponentInParent<T>(bool includeInactive)
        {
            for (Transform current = transform; current != null; current = current.parent)
            {
                if (!includeInactive && !current.gameObject.activeInHierarchy)
                {
                    continue;
                }

                T component = current.gameObject.GetComponent<T>();
                if (component != null)
                {
                    return component;
                }
            }

            return default;
        }

        private static void CollectInChildren<T>(GameObject gameObject, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !gameObject.activeInHierarchy)
            {
                return;
            }

            found.AddRange(gameObject.GetComponents<T>());
            foreach (Transform child in gameObject.transform.Children)
            {
                CollectInChildren(child.gameObject, includeInactive, found);
            }
        }
    }
}
