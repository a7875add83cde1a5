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
            GetBoxOfSize(_size, out min, out max);
        }
    }
}
