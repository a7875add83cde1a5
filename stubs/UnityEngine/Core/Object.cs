// Stand-in for Unity's Object (UnityEngine): identity, names, Unity's null semantics for destroyed
// objects, destruction at the end of the frame and the Find* queries.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum FindObjectsSortMode
    {
        None,
        InstanceID
    }

    public enum FindObjectsInactive
    {
        Exclude,
        Include
    }

    public partial class Object
    {
        private static int _nextInstanceId;

        [NonSerialized] private readonly int _instanceId = ++_nextInstanceId;
        [NonSerialized] private string _name;
        [NonSerialized] internal bool IsDestroyed;

        /// <summary>
        /// The stored name is still returned after the object is destroyed, unlike Unity, which
        /// throws a MissingReferenceException.
        /// </summary>
        public virtual string name
        {
            get => _name;
            set => _name = value;
        }

        public int GetInstanceID()
        {
            return _instanceId;
        }

        /// <summary>
        /// The text uses the short type name, for example "Player (GameObject)", while Unity prints
        /// the full name, "Player (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString()
        {
            return $"{name} ({GetType().Name})";
        }

        public override bool Equals(object other)
        {
            return ReferenceEquals(this, other) || (other == null && IsDestroyed);
        }

        public override int GetHashCode()
        {
            return _instanceId;
        }

        public static bool operator ==(Object left, Object right)
        {
            bool leftAlive = IsAlive(left);
            bool rightAlive = IsAlive(right);
            if (!leftAlive || !rightAlive)
            {
                return leftAlive == rightAlive;
            }

            return ReferenceEquals(left, right);
        }

        public static bool operator !=(Object left, Object right)
        {
            return !(left == right);
        }

        internal static bool IsAlive(Object target)
        {
            return !ReferenceEquals(target, null) && !target.IsDestroyed;
        }

        public static void Destroy(Object target)
        {
            Destroy(target, 0f);
        }

        public static void Destroy(Object target, float delay)
        {
            if (IsAlive(target))
            {
                EngineHost.ScheduleDestroy(target, delay);
            }
        }

        public static void DestroyImmediate(Object target)
        {
            if (IsAlive(target))
            {
                EngineHost.DestroyNow(target);
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject gameObject = target as GameObject ?? (target as Component)?.gameObject;
            if (gameObject == null)
            {
                return;
            }

            if (gameObject.transform.parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }

            gameObject.KeptAcrossLoads = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsByType<T>(FindObjectsSortMode.None).FirstOrDefault();
        }

        public static T FindFirstObjectByType<T>() where T : Object
        {
            return FindObjectsByType<T>(FindObjectsSortMode.InstanceID).FirstOrDefault();
        }

        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object
        {
            return FindObjectsByType<T>(FindObjectsInactive.Exclude, sortMode);
        }

        public static T[] FindObjectsByType<T>(FindObjectsInactive findObjectsInactive, FindObjectsSortMode sortMode)
            where T : Object
        {
            bool includeInactive = findObjectsInactive == FindObjectsInactive.Include;
            var found = new List<T>();
            foreach (GameObject gameObject in EngineHost.SceneObjects())
            {
                if (!includeInactive && !gameObject.activeInHierarchy)
                {
                    continue;
                }

                if (gameObject is T asGameObject)
                {
                    found.Add(asGameObject);
                    continue;
                }

                foreach (Component component in gameObject.Components)
                {
                    if (component is T match && IsAlive(component))
                    {
                        found.Add(match);
                    }
                }
            }

            if (sortMode == FindObjectsSortMode.InstanceID)
            {
                found.Sort((a, b) => a.GetInstanceID().CompareTo(b.GetInstanceID()));
            }

            return found.ToArray();
        }
    }
}
