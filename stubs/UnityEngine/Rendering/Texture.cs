// Stand-in for Unity's Texture, FilterMode and TextureWrapMode (UnityEngine), written for this project's scripts.
namespace UnityEngine
{
    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1,
        Trilinear = 2,
    }

    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1,
    }

    public class Texture : Object
    {
        [SerializeField]
        private FilterMode _filterMode = FilterMode.Bilinear;

        [SerializeField]
        private TextureWrapMode _wrapMode = TextureWrapMode.Repeat;

        protected Texture()
        {
        }

        public virtual int width => 0;

        public virtual int height => 0;

        public FilterMode filterMode
        {
            get => _filterMode;
            set => _filterMode = value;
        }

        public TextureWrapMode wrapMode
        {
            get => _wrapMode;
            set => _wrapMode = value;
        }
    }
}
