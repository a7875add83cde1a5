// Stand-in for Unity's Rect (UnityEngine), written for this project's scripts.
namespace UnityEngine
{
    public struct Rect
    {
        private float _x;
        private float _y;
        private float _width;
        private float _height;

        public Rect(float x, float y, float width, float height)
        {
            _x = x;
            _y = y;
            _width = width;
            _height = height;
        }

        /// <summary>
        /// These are read-only here, unlike Unity, where x, y, width and height all have setters.
        /// </summary>
        public float x => _x;
        public float y => _y;
        public float width => _width;
        public float height => _height;

        public Vector2 size => new Vector2(_width, _height);

        public float xMax => _x + _width;
        public float yMax => _y + _height;
    }
}
