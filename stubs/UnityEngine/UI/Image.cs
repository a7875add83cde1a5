// Stand-in for Unity's Image (UnityEngine.UI), written for this project's scripts.
namespace UnityEngine.UI
{
    public class Image : Graphic
    {
        /// <summary>
        /// Unity also has Tiled and Filled; only these two are here.
        /// </summary>
        public enum Type
        {
            Simple = 0,
            Sliced = 1
        }

        private Sprite _sprite;
        private Type _type;
        private bool _preserveAspect;

        public Sprite sprite
        {
            get => _sprite;
            set => _sprite = value;
        }

        public Type type
        {
            get => _type;
            set => _type = value;
        }

        public bool preserveAspect
        {
            get => _preserveAspect;
            set => _preserveAspect = value;
        }
    }
}
