// Stand-in for Unity's Rigidbody2D (UnityEngine), written for this project's scripts.
namespace UnityEngine
{
    public sealed class Rigidbody2D : Component
    {
        private RigidbodyType2D _bodyType = RigidbodyType2D.Dynamic;
        private RigidbodyConstraints2D _constraints = RigidbodyConstraints2D.None;
        private CollisionDetectionMode2D _collisionDetectionMode = CollisionDetectionMode2D.Discrete;
        private float _gravityScale = 1f;
        private bool _simulated = true;

        // Velocities are not serialized by Unity, so a copy starts at rest.
        [System.NonSerialized] private Vector2 _linearVelocity;
        [System.NonSerialized] private float _angularVelocity;

        public Rigidbody2D()
        {
            PhysicsWorld2D.EnsureHooked();
        }

        // The body's position is its transform's position; the physics step writes it back there.
        public Vector2 position
        {
            get => transform.position;
            // Setting moves the transform at once and keeps its z, unlike Unity, where setting a
            // Rigidbody2D's position moves the body and the Transform follows only after the next
            // physics step.
            set
            {
                Vector3 current = transform.position;
                transform.position = new Vector3(value.x, value.y, current.z);
            }
        }

        public Vector2 linearVelocity
        {
            get => _linearVelocity;
            set => _linearVelocity = value;
        }

        public float angularVelocity
        {
            get => _angularVelocity;
            set => _angularVelocity = value;
        }

        public float gravityScale
        {
            get => _gravityScale;
            set => _gravityScale = value;
        }

        public RigidbodyType2D bodyType
        {
            get => _bodyType;
            set => _bodyType = value;
        }

        public RigidbodyConstraints2D constraints
        {
            get => _constraints;
            set => _constraints = value;
        }

        public CollisionDetectionMode2D collisionDetectionMode
        {
            get => _collisionDetectionMode;
            set => _collisionDetectionMode = value;
        }

        public bool simulated
        {
            get => _simulated;
            set => _simulated = value;
        }
    }
}
