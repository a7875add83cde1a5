// Stand-in for Unity's Bounds (UnityEngine), written for this project's scripts.
namespace UnityEngine
{
    // An axis-aligned box kept as centre and half-size.
    public struct Bounds
    {
        private Vector3 _center;
        private Vector3 _extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            _center = center;
            _extents = size * 0.5f;
        }

        public Vector3 center => _center;
        public Vector3 extents => _extents;
        public Vector3 min => _center - _extents;
        public Vector3 max => _center + _extents;
    }
}
