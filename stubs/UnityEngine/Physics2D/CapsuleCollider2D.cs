// Stand-in for Unity's CapsuleCollider2D (UnityEngine), written for this project's scripts.
namespace UnityEngine
{
    // Treated as the box of its size, as the plain physics here uses boxes only.
    public sealed class CapsuleCollider2D : Collider2D
    {
        private Vector2 _size = new Vector2(0.5f, 1f);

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
