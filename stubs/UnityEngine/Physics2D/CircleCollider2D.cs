// Stand-in for Unity's CircleCollider2D (UnityEngine), written for this project's scripts.
namespace UnityEngine
{
    // Collides as its bounding box; only OverlapPoint uses the real circle.
    public sealed class CircleCollider2D : Collider2D
    {
        private float _radius = 0.5f;

        public float radius
        {
            get => _radius;
            set => _radius = value;
        }

        // As in Unity, the radius scales by the larger of the x and y scales.
        private float WorldRadius()
        {
            Vector2 scale = AbsoluteScale(transform);
            return Mathf.Abs(_radius) * Mathf.Max(scale.x, scale.y);
        }

        internal override void GetWorldBox(out Vector2 min, out Vector2 max)
        {
            Vector2 center = WorldCenter();
            float r = WorldRadius();
            min = new Vector2(center.x - r, center.y - r);
            max = new Vector2(center.x + r, center.y + r);
        }

        internal override bool ContainsPoint(Vector2 point)
        {
            float r = WorldRadius();
            return (point - WorldCenter()).sqrMagnitude <= r * r;
        }
    }
}
