// Stand-in for Unity's BoxCollider2D (UnityEngine), written for this project's scripts.
namespace UnityEngine
{
    public sealed class BoxCollider2D : Collider2D
    {
        private Vector2 _size = new Vector2(1f, 1f);

        public Vector2 size
        {
            get => _size;
            set => _size = value;
        }

        internal override void GetWorldBox(out Vector2 min, out Vector2 max)
        {
            Vector2 center = WorldCenter();
            Vector2 scale = AbsoluteScale(transform);
            Vector2 half = new Vector2(Mathf.Abs(_size.x) * scale.x * 0.5f, Mathf.Abs(_size.y) * scale.y * 0.5f);
            min = center - half;
            max = center + half;
        }
    }
}
