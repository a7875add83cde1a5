// Stand-in for Unity's Collider2D (UnityEngine), written for this project's scripts.
using System.Collections.Generic;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        private bool _isTrigger;

        // Contacts found in the last physics step, from this collider's side.
        [System.NonSerialized] internal readonly List<PhysicsWorld2D.ContactRecord> Contacts =
            new List<PhysicsWorld2D.ContactRecord>();

        // World box cached by the physics step while it runs.
        [System.NonSerialized] internal Vector2 StepMin;
        [System.NonSerialized] internal Vector2 StepMax;
        [System.NonSerialized] internal Rigidbody2D StepBody;

        protected Collider2D()
        {
            PhysicsWorld2D.EnsureHooked();
        }

        public bool isTrigger
        {
            get => _isTrigger;
            set => _isTrigger = value;
        }

        public Bounds bounds
        {
            get
            {
                GetWorldBox(out Vector2 min, out Vector2 max);
                float z = transform.position.z;
                return new Bounds(
                    new Vector3((min.x + max.x) * 0.5f, (min.y + max.y) * 0.5f, z),
                    new Vector3(max.x - min.x, max.y - min.y, 0f));
            }
        }

        public bool OverlapPoint(Vector2 point)
        {
            return PhysicsWorld2D.IsInWorld(this) && ContainsPoint(point);
        }

        public int GetContacts(ContactFilter2D contactFilter, ContactPoint2D[] contacts)
        {
            if (contacts == null || !PhysicsWorld2D.IsInWorld(this))
            {
                return 0;
            }

            int count = 0;
            foreach (PhysicsWorld2D.ContactRecord record in Contacts)
            {
                if (count >= contacts.Length)
                {
                    break;
                }

                if (!Object.IsAlive(record.Other) || !contactFilter.Accepts(record.Other, record.IsTrigger))
                {
                    continue;
                }

                contacts[count] = new ContactPoint2D(record.Point, record.Normal);
                count++;
            }

            return count;
        }

        // The body the collider moves with: the first Rigidbody2D on this object or a parent.
        internal Rigidbody2D FindAttachedRigidbody()
        {
            Transform current = transform;
            while (current != null)
            {
                Rigidbody2D body = current.GetComponent<Rigidbody2D>();
                if (body != null)
                {
                    return body;
                }

                current = current.parent;
            }

            return null;
        }

        // Centred on the object; rotation is ignored for the shape, as every shape is an
        // axis-aligned box here.
        internal Vector2 WorldCenter()
        {
            return transform.position;
        }

        internal static Vector2 AbsoluteScale(Transform target)
        {
            Vector3 scale = target.lossyScale;
            return new Vector2(Mathf.Abs(scale.x), Mathf.Abs(scale.y));
        }

        // The world box of a box or capsule of this size.
        internal void GetBoxOfSize(Vector2 size, out Vector2 min, out Vector2 max)
        {
            Vector2 center = WorldCenter();
            Vector2 scale = AbsoluteScale(transform);
            Vector2 half = new Vector2(Mathf.Abs(size.x) * scale.x * 0.5f, Mathf.Abs(size.y) * scale.y * 0.5f);
            min = center - half;
            max = center + half;
        }

        internal abstract void GetWorldBox(out Vector2 min, out Vector2 max);

        internal virtual bool ContainsPoint(Vector2 point)
        {
            GetWorldBox(out Vector2 min, out Vector2 max);
            return point.x >= min.x && point.x <= max.x && point.y >= min.y && point.y <= max.y;
        }
    }
}
