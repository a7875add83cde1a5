// Stand-in for Unity's Collision2D (UnityEngine), written for this project's scripts.
namespace UnityEngine
{
    public class Collision2D
    {
        private readonly Collider2D _collider;
        private readonly Rigidbody2D _rigidbody;

        internal Collision2D(Collider2D other, Rigidbody2D otherBody)
        {
            _collider = other;
            _rigidbody = otherBody;
        }

        // As in Unity: the other body's object when it has one, else the other collider's object.
        public GameObject gameObject => _rigidbody != null ? _rigidbody.gameObject : _collider.gameObject;
    }
}
