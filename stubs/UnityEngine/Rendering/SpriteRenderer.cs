// Stand-in for Unity's SpriteRenderer (UnityEngine), written for this project's scripts.
namespace UnityEngine
{
    // A Behaviour here (Unity's Renderer has its own enabled flag) so enabling follows the core's rules.
    public class SpriteRenderer : Behaviour
    {
        [SerializeField]
        private Sprite _sprite;

        [SerializeField]
        private Color _color = Color.white;

        [SerializeField]
        private bool _flipX;

        public Sprite sprite
        {
            get => _sprite;
            set => _sprite = value;
        }

        public Color color
        {
            get => _color;
            set => _color = value;
        }

        public bool flipX
        {
            get => _flipX;
            set => _flipX = value;
        }

        // World-space axis-aligned box: the sprite's local box (mirrored about the pivot when
        // flipped), carried through the transform's position, rotation and scale.
        public Bounds bounds
        {
            get
            {
                if (_sprite == null)
                {
                    return new Bounds(transform.position, Vector3.zero);
                }

                Bounds local = _sprite.bounds;
                Vector3 center = local.center;
                if (_flipX)
                {
                    center.x = -center.x;
                }

                Vector3 extents = local.extents;
                Vector3 min = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
                Vector3 max = new Vector3(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity);
                for (int corner = 0; corner < 4; corner++)
                {
                    Vector3 localCorner = new Vector3(
                        center.x + ((corner & 1) == 0 ? -extents.x : extents.x),
                        center.y + ((corner & 2) == 0 ? -extents.y : extents.y),
                        center.z);
                    Vector3 world = transform.TransformPoint(localCorner);
                    min = new Vector3(Mathf.Min(min.x, world.x), Mathf.Min(min.y, world.y), Mathf.Min(min.z, world.z));
                    max = new Vector3(Mathf.Max(max.x, world.x), Mathf.Max(max.y, world.y), Mathf.Max(max.z, world.z));
                }

                return new Bounds((min + max) * 0.5f, max - min);
            }
        }
    }
}
