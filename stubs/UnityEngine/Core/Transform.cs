// Stand-in for Unity's Transform (UnityEngine): the hierarchy, sibling order, and local and world
// position, rotation and scale.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        private Vector3 _localPosition;
        private Quaternion _localRotation = Quaternion.identity;
        private Vector3 _localScale = Vector3.one;
        [NonSerialized] private Transform _parent;
        [NonSerialized] internal readonly List<Transform> Children = new List<Transform>();

        protected Transform()
        {
        }

        public virtual Vector3 localPosition
        {
            get => _localPosition;
            set => _localPosition = value;
        }

        public virtual Quaternion localRotation
        {
            get => _localRotation;
            set => _localRotation = value;
        }

        public virtual Vector3 localScale
        {
            get => _localScale;
            set => _localScale = value;
        }

        public virtual Vector3 position
        {
            get => _parent == null ? localPosition : _parent.TransformPoint(localPosition);
            set => localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => _parent == null ? localRotation : _parent.rotation * localRotation;
            set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        public Vector3 localEulerAngles
        {
            get => localRotation.eulerAngles;
            set => localRotation = Quaternion.Euler(value);
        }

        /// <summary>
        /// Multiplies the scales axis by axis and ignores rotation; Unity derives lossyScale from
        /// the world matrix, so the two differ under a rotated parent with non-uniform scale.
        /// </summary>
        public Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);
        public Vector3 forward => rotation * Vector3.forward;
        public int childCount => Children.Count;

        public Transform parent
        {
            get => _parent;
            set => SetParent(value, true);
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 local = localPosition + localRotation * Vector3.Scale(localScale, point);
            return _parent == null ? local : _parent.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 inParent = _parent == null ? point : _parent.InverseTransformPoint(point);
            Vector3 unrotated = Quaternion.Inverse(localRotation) * (inParent - localPosition);
            Vector3 scale = localScale;
            return new Vector3(
                scale.x == 0f ? 0f : unrotated.x / scale.x,
                scale.y == 0f ? 0f : unrotated.y / scale.y,
                scale.z == 0f ? 0f : unrotated.z / scale.z);
        }

        public virtual void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (ReferenceEquals(newParent, _parent))
            {
                return;
            }

            bool wasActive = gameObject.activeInHierarchy;
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;

            _parent?.Children.Remove(this);
            _parent = newParent;
            _parent?.Children.Add(this);
            EngineHost.OnParentChanged(this);

            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                Vector3 parentScale = _parent == null ? Vector3.one : _parent.lossyScale;
                localScale = new Vector3(
                    parentScale.x == 0f ? 0f : worldScale.x / parentScale.x,
                    parentScale.y == 0f ? 0f : worldScale.y / parentScale.y,
                    parentScale.z == 0f ? 0f : worldScale.z / parentScale.z);
            }

            EngineHost.OnActiveChanged(gameObject, wasActive);
        }

        public Transform GetChild(int index)
        {
            // An index out of range throws ArgumentOutOfRangeException from the list here, where
            // Unity throws a UnityException saying the child is out of bounds.
            return Children[index];
        }

        public int GetSiblingIndex()
        {
            return _parent == null ? EngineHost.RootIndex(this) : _parent.Children.IndexOf(this);
        }

        public void SetAsLastSibling()
        {
            if (_parent == null)
            {
                EngineHost.MoveRootLast(this);
                return;
            }

            _parent.Children.Remove(this);
            _parent.Children.Add(this);
        }

        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in current.Children)
                {
                    if (child.gameObject.name == part)
                    {
                        next = child;
                        break;
                    }
                }

                if (next == null)
                {
                    return null;
                }

                current = next;
            }

            return current;
        }

        /// <summary>
        /// Used when a RectTransform takes this transform's place on its GameObject.
        /// </summary>
        internal virtual void CopyFrom(Transform original)
        {
            _localPosition = original._localPosition;
            _localRotation = original._localRotation;
            _localScale = original._localScale;
            _parent = original._parent;
            if (_parent != null)
            {
                int index = _parent.Children.IndexOf(original);
                _parent.Children[index] = this;
            }

            Children.AddRange(original.Children);
            foreach (Transform child in Children)
            {
                child._parent = this;
            }

            original.Children.Clear();
            original._parent = null;
        }
    }
}
