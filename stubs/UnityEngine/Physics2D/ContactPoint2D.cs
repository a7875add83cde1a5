// Stand-in for Unity's ContactPoint2D (UnityEngine), written for this project's scripts.
namespace UnityEngine
{
    public struct ContactPoint2D
    {
        private Vector2 _point;
        private Vector2 _normal;

        internal ContactPoint2D(Vector2 point, Vector2 normal)
        {
            _point = point;
            _normal = normal;
        }

        public Vector2 point => _point;

        // Points from the other collider toward the collider whose contacts were asked for.
        public Vector2 normal => _normal;
    }
}
