// Stand-in for Unity's 2D physics world (UnityEngine): the plain box simulation behind
// Rigidbody2D, Collider2D and Physics2D, run once per fixed step.
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class PhysicsWorld2D
    {
        internal struct ContactRecord
        {
            public Collider2D Other;
            public Vector2 Point;
            public Vector2 Normal;
            public bool IsTrigger;
        }

        // Boxes closer than this count as touching, so a body resting on the ground keeps its
        // contact although float rounding may leave a hair's gap.
        private const float TouchGap = 0.005f;

        // Penetration up to this much is only touching: it neither blocks sideways movement nor
        // gets pushed out.
        private const float Penetration = 0.001f;

        private const int DepenetrationPasses = 4;

        /// <summary>
        /// This is fixed here, whereas Unity reads Physics2D.gravity, which starts at this value
        /// but can be set.
        /// </summary>
        private static readonly Vector2 Gravity = new Vector2(0f, -9.81f);

        private static bool _hooked;
        private static readonly HashSet<(Collider2D, Collider2D)> _ignoredPairs = new HashSet<(Collider2D, Collider2D)>();
        private static readonly bool[,] _ignoredLayers = new bool[32, 32];
        private static HashSet<(Collider2D, Collider2D)> _collisionPairs = new HashSet<(Collider2D, Collider2D)>();
        private static HashSet<(Collider2D, Collider2D)> _triggerPairs = new HashSet<(Collider2D, Collider2D)>();
        private static List<(Collider2D, Collider2D)> _triggerOrder = new List<(Collider2D, Collider2D)>();
        private static readonly List<Collider2D> _collidersWithContacts = new List<Collider2D>();

        internal static void EnsureHooked()
        {
            if (_hooked)
            {
                return;
            }

            _hooked = true;
            EngineHost.PhysicsStep += Step;
            EngineHost.ResetState += ResetState;
        }

        private static void ResetState()
        {
            _ignoredPairs.Clear();
            System.Array.Clear(_ignoredLayers, 0, _ignoredLayers.Length);
            _collisionPairs = new HashSet<(Collider2D, Collider2D)>();
            _triggerPairs = new HashSet<(Collider2D, Collider2D)>();
            _triggerOrder = new List<(Collider2D, Collider2D)>();
            ClearContacts();
        }

        internal static void SetPairIgnored(Collider2D a, Collider2D b, bool ignore)
        {
            if (!Object.IsAlive(a) || !Object.IsAlive(b))
            {
                return;
            }

            var key = Key(a, b);
            if (ignore)
            {
                _ignoredPairs.Add(key);
            }
            else
            {
                _ignoredPairs.Remove(key);
            }
        }

        internal static void SetLayersIgnored(int layer1, int layer2, bool ignore)
        {
            if (layer1 < 0 || layer1 > 31 || layer2 < 0 || layer2 > 31)
            {
                throw new System.ArgumentOutOfRangeException(nameof(layer1), "Layer numbers must be in the range 0 to 31.");
            }

            _ignoredLayers[layer1, layer2] = ignore;
            _ignoredLayers[layer2, layer1] = ignore;
        }

        // Whether the collider takes part in physics now: alive, enabled, active, not an asset,
        // and its body (if any) simulated.
        internal static bool IsInWorld(Collider2D collider)
        {
            if (!Object.IsAlive(collider) || !collider.enabled)
            {
                return false;
            }

            GameObject owner = collider.gameObject;
            if (owner.isAsset || !owner.activeInHierarchy)
            {
                return false;
            }

            Rigidbody2D body = collider.FindAttachedRigidbody();
            return body == null || body.simulated;
        }

        private static (Collider2D, Collider2D) Key(Collider2D a, Collider2D b)
        {
            return a.GetInstanceID() <= b.GetInstanceID() ? (a, b) : (b, a);
        }

        private static bool IsIgnored(Collider2D a, Collider2D b)
        {
            return _ignoredLayers[a.gameObject.layer, b.gameObject.layer] || _ignoredPairs.Contains(Key(a, b));
        }

        private static void Step()
        {
            float deltaTime = Time.fixedDeltaTime;
            _ignoredPairs.RemoveWhere(pair => !Object.IsAlive(pair.Item1) || !Object.IsAlive(pair.Item2));

            var world = new List<Collider2D>();
            foreach (Collider2D collider in Object.FindObjectsByType<Collider2D>(FindObjectsSortMode.InstanceID))
            {
                if (!collider.enabled || collider.gameObject.isAsset)
                {
                    continue;
                }

                Rigidbody2D body = collider.FindAttachedRigidbody();
                if (body != null && !body.simulated)
                {
                    continue;
                }

                collider.StepBody = body;
                collider.GetWorldBox(out collider.StepMin, out collider.StepMax);
                world.Add(collider);
            }

            foreach (Rigidbody2D body in Object.FindObjectsByType<Rigidbody2D>(FindObjectsSortMode.InstanceID))
            {
                if (body.gameObject.isAsset || !body.simulated)
                {
                    continue;
                }

                MoveBody(body, world, deltaTime);
            }

            FindContactsAndSendMessages(world);
        }

        private static void MoveBody(Rigidbody2D body, List<Collider2D> world, float deltaTime)
        {
            var own = new List<Collider2D>();
            foreach (Collider2D collider in world)
            {
                if (ReferenceEquals(collider.StepBody, body))
                {
                    own.Add(collider);
                }
            }

            Vector2 velocity = body.linearVelocity;
            // Every simulated body gets gravity, and no mass or linearDamping is applied. In Unity
            // only dynamic bodies fall, and a linearDamping above zero slows them.
            velocity += Gravity * (body.gravityScale * deltaTime);

            float dx = Sweep(body, own, world, 0, velocity.x * deltaTime, out bool blockedX);
            Shift(own, new Vector2(dx, 0f));
            // A hit stops motion on that axis outright, with no bounce or friction, whatever
            // physics material Unity would apply.
            if (blockedX)
            {
                velocity.x = 0f;
            }

            float dy = Sweep(body, own, world, 1, velocity.y * deltaTime, out bool blockedY);
            Shift(own, new Vector2(0f, dy));
            if (blockedY)
            {
                velocity.y = 0f;
            }

            Vector2 moved = new Vector2(dx, dy);
            // Overlap is pushed out completely within this one step, whereas Unity's solver
            // removes it only a limited amount per step.
            moved += Depenetrate(body, own, world, ref velocity);

            body.linearVelocity = velocity;
            if (moved.x != 0f || moved.y != 0f)
            {
                // Only the position changes, so bodies never turn here, while Unity rotates
                // dynamic bodies on contact unless their rotation is frozen.
                Vector3 position = body.transform.position;
                body.transform.position = new Vector3(position.x + moved.x, position.y + moved.y, position.z);
            }
        }

        private static void Shift(List<Collider2D> own, Vector2 delta)
        {
            foreach (Collider2D collider in own)
            {
                collider.StepMin += delta;
                collider.StepMax += delta;
            }
        }

        private static float Get(Vector2 v, int axis)
        {
            return axis == 0 ? v.x : v.y;
        }

        private static bool IsSolidFor(Rigidbody2D body, Collider2D own, Collider2D other)
        {
            return !other.isTrigger
                && !ReferenceEquals(other.StepBody, body)
                && !IsIgnored(own, other);
        }

        // How far the body may move along the axis before one of its solid colliders meets a
        // solid collider it is not already inside. Checking the whole path keeps fast bodies
        // from passing through thin ground.
        private static float Sweep(Rigidbody2D body, List<Collider2D> own, List<Collider2D> world, int axis, float delta, out bool blocked)
        {
            blocked = false;
            if (delta == 0f)
            {
                return 0f;
            }

            int cross = 1 - axis;
            float allowed = delta;
            foreach (Collider2D mover in own)
            {
                if (mover.isTrigger)
                {
                    continue;
                }

                foreach (Collider2D other in world)
                {
                    if (!IsSolidFor(body, mover, other))
                    {
                        continue;
                    }

                    float crossOverlap = Mathf.Min(Get(mover.StepMax, cross), Get(other.StepMax, cross))
                        - Mathf.Max(Get(mover.StepMin, cross), Get(other.StepMin, cross));
                    if (crossOverlap <= Penetration)
                    {
                        continue;
                    }

                    if (delta > 0f)
                    {
                        float gap = Get(other.StepMin, axis) - Get(mover.StepMax, axis);
                        if (gap >= -Penetration && gap < allowed)
                        {
                            allowed = gap;
                            blocked = true;
                        }
                    }
                    else
                    {
                        float gap = Get(other.StepMax, axis) - Get(mover.StepMin, axis);
                        if (gap <= Penetration && gap > allowed)
                        {
                            allowed = gap;
                            blocked = true;
                        }
                    }
                }
            }

            return allowed;
        }

        // Pushes a body that ended up inside a solid collider (spawned or placed there) out along
        // the shallower axis.
        private static Vector2 Depenetrate(Rigidbody2D body, List<Collider2D> own, List<Collider2D> world, ref Vector2 velocity)
        {
            Vector2 total = Vector2.zero;
            for (int pass = 0; pass < DepenetrationPasses; pass++)
            {
                bool pushed = false;
                foreach (Collider2D mover in own)
                {
                    if (mover.isTrigger)
                    {
                        continue;
                    }

                    foreach (Collider2D other in world)
                    {
                        if (!IsSolidFor(body, mover, other))
                        {
                            continue;
                        }

                        float overlapX = Mathf.Min(mover.StepMax.x, other.StepMax.x) - Mathf.Max(mover.StepMin.x, other.StepMin.x);
                        float overlapY = Mathf.Min(mover.StepMax.y, other.StepMax.y) - Mathf.Max(mover.StepMin.y, other.StepMin.y);
                        if (overlapX <= Penetration || overlapY <= Penetration)
                        {
                            continue;
                        }

                        float moverCenterX = (mover.StepMin.x + mover.StepMax.x) * 0.5f;
                        float otherCenterX = (other.StepMin.x + other.StepMax.x) * 0.5f;
                        float moverCenterY = (mover.StepMin.y + mover.StepMax.y) * 0.5f;
                        float otherCenterY = (other.StepMin.y + other.StepMax.y) * 0.5f;
                        Vector2 push;
                        if (overlapY <= overlapX)
                        {
                            float sign = moverCenterY >= otherCenterY ? 1f : -1f;
                            push = new Vector2(0f, sign * overlapY);
                            if (velocity.y * sign < 0f)
                            {
                                velocity.y = 0f;
                            }
                        }
                        else
                        {
                            float sign = moverCenterX >= otherCenterX ? 1f : -1f;
                            push = new Vector2(sign * overlapX, 0f);
                            if (velocity.x * sign < 0f)
                            {
                                velocity.x = 0f;
                            }
                        }

                        Shift(own, push);
                        total += push;
                        pushed = true;
                    }
                }

                if (!pushed)
                {
                    break;
                }
            }

            return total;
        }

        private static void ClearContacts()
        {
            foreach (Collider2D collider in _collidersWithContacts)
            {
                collider.Contacts.Clear();
            }

            _collidersWithContacts.Clear();
        }

        private static void FindContactsAndSendMessages(List<Collider2D> world)
        {
            ClearContacts();

            var collisions = new List<(Collider2D, Collider2D)>();
            var collisionSet = new HashSet<(Collider2D, Collider2D)>();
            var triggers = new List<(Collider2D, Collider2D)>();
            var triggerSet = new HashSet<(Collider2D, Collider2D)>();

            for (int i = 0; i < world.Count; i++)
            {
                Collider2D a = world[i];
                for (int j = i + 1; j < world.Count; j++)
                {
                    Collider2D b = world[j];
                    if (a.StepBody != null && ReferenceEquals(a.StepBody, b.StepBody))
                    {
                        continue;
                    }

                    float gapX = Mathf.Max(a.StepMin.x, b.StepMin.x) - Mathf.Min(a.StepMax.x, b.StepMax.x);
                    float gapY = Mathf.Max(a.StepMin.y, b.StepMin.y) - Mathf.Min(a.StepMax.y, b.StepMax.y);
                    if (gapX > TouchGap || gapY > TouchGap || IsIgnored(a, b))
                    {
                        continue;
                    }

                    // Every body is dynamic, so a pair counts when one of the two has a body.
                    if (a.StepBody == null && b.StepBody == null)
                    {
                        continue;
                    }

                    bool isTrigger = a.isTrigger || b.isTrigger;
                    if (isTrigger)
                    {
                        triggers.Add(Key(a, b));
                        triggerSet.Add(Key(a, b));
                    }
                    else
                    {
                        collisions.Add(Key(a, b));
                        collisionSet.Add(Key(a, b));
                    }

                    AddContacts(a, b, gapX, gapY, isTrigger);
                }
            }

            HashSet<(Collider2D, Collider2D)> previousCollisions = _collisionPairs;
            HashSet<(Collider2D, Collider2D)> previousTriggers = _triggerPairs;
            List<(Collider2D, Collider2D)> previousTriggerOrder = _triggerOrder;
            _collisionPairs = collisionSet;
            _triggerPairs = triggerSet;
            _triggerOrder = triggers;

            // Only Enter and Stay are sent for collisions. Unity also sends OnCollisionExit2D when
            // a pair stops touching, which never happens here.
            foreach ((Collider2D a, Collider2D b) in collisions)
            {
                string message = previousCollisions.Contains((a, b)) ? "OnCollisionStay2D" : "OnCollisionEnter2D";
                SendCollision(a, b, message);
                SendCollision(b, a, message);
            }

            foreach ((Collider2D a, Collider2D b) in previousTriggerOrder)
            {
                if (!triggerSet.Contains((a, b)))
                {
                    SendTrigger(a, b, "OnTriggerExit2D");
                    SendTrigger(b, a, "OnTriggerExit2D");
                }
            }

            // Unity also sends OnTriggerStay2D on each step a trigger pair keeps touching; here
            // only Enter and Exit are sent.
            foreach ((Collider2D a, Collider2D b) in triggers)
            {
                if (!previousTriggers.Contains((a, b)))
                {
                    SendTrigger(a, b, "OnTriggerEnter2D");
                    SendTrigger(b, a, "OnTriggerEnter2D");
                }
            }
        }

        // One contact on the shared edge (the middle of where the boxes meet), with each side's
        // normal pointing from the other collider toward it.
        private static void AddContacts(Collider2D a, Collider2D b, float gapX, float gapY, bool isTrigger)
        {
            Vector2 point;
            Vector2 normalForA;
            // This makes one contact per pair, where Unity's box-on-box contact usually has two
            // points along the shared edge.
            if (gapY >= gapX)
            {
                bool aAbove = a.StepMin.y + a.StepMax.y >= b.StepMin.y + b.StepMax.y;
                float edgeY = aAbove ? (a.StepMin.y + b.StepMax.y) * 0.5f : (a.StepMax.y + b.StepMin.y) * 0.5f;
                float middleX = (Mathf.Max(a.StepMin.x, b.StepMin.x) + Mathf.Min(a.StepMax.x, b.StepMax.x)) * 0.5f;
                point = new Vector2(middleX, edgeY);
                normalForA = aAbove ? new Vector2(0f, 1f) : new Vector2(0f, -1f);
            }
            else
            {
                bool aRight = a.StepMin.x + a.StepMax.x >= b.StepMin.x + b.StepMax.x;
                float edgeX = aRight ? (a.StepMin.x + b.StepMax.x) * 0.5f : (a.StepMax.x + b.StepMin.x) * 0.5f;
                float middleY = (Mathf.Max(a.StepMin.y, b.StepMin.y) + Mathf.Min(a.StepMax.y, b.StepMax.y)) * 0.5f;
                point = new Vector2(edgeX, middleY);
                normalForA = aRight ? new Vector2(1f, 0f) : new Vector2(-1f, 0f);
            }

            AddContact(a, new ContactRecord { Other = b, Point = point, Normal = normalForA, IsTrigger = isTrigger });
            AddContact(b, new ContactRecord { Other = a, Point = point, Normal = -normalForA, IsTrigger = isTrigger });
        }

        private static void AddContact(Collider2D collider, ContactRecord record)
        {
            if (collider.Contacts.Count == 0)
            {
                _collidersWithContacts.Add(collider);
            }

            collider.Contacts.Add(record);
        }

        // Unity sends the message to the collider's object and, when it differs, its body's object.
        private static void SendCollision(Collider2D self, Collider2D other, string message)
        {
            if (!Object.IsAlive(self))
            {
                return;
            }

            var collision = new Collision2D(other, other.StepBody);
            Send(self, self.StepBody, message, collision);
        }

        private static void SendTrigger(Collider2D self, Collider2D other, string message)
        {
            if (!Object.IsAlive(self))
            {
                return;
            }

            Send(self, self.FindAttachedRigidbody(), message, other);
        }

        private static void Send(Collider2D self, Rigidbody2D body, string message, object argument)
        {
            GameObject owner = self.gameObject;
            if (Object.IsAlive(owner))
            {
                EngineHost.SendMessage(owner, message, argument);
            }

            if (Object.IsAlive(body) && !ReferenceEquals(body.gameObject, owner) && Object.IsAlive(body.gameObject))
            {
                EngineHost.SendMessage(body.gameObject, message, argument);
            }
        }
    }
}
