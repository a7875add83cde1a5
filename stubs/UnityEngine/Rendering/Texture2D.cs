// Stand-in for Unity's Texture2D, TextureFormat, FilterMode and TextureWrapMode (UnityEngine), written for this project's scripts.
using System;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGBA32 = 4,
    }

    public enum FilterMode
    {
        Bilinear = 1,
    }

    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1,
    }

    public class Texture2D : Object
    {
        private readonly int _width;
        private readonly int _height;
        private readonly Color[] _pixels;

        [SerializeField]
        private FilterMode _filterMode = FilterMode.Bilinear;

        [SerializeField]
        private TextureWrapMode _wrapMode = TextureWrapMode.Repeat;

        public Texture2D(int width, int height)
            : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        /// <summary>
        /// The textureFormat and mipChain arguments are ignored here, unlike Unity, which keeps the
        /// format and builds mip levels; pixels are always held as one Color per texel.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            if (width <= 0 || height <= 0)
            {
                throw new ArgumentException("Texture2D size must be positive: " + width + "x" + height);
            }

            _width = width;
            _height = height;
            _pixels = new Color[width * height];
        }

        public int width => _width;

        public int height => _height;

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

        public void SetPixels(Color[] colors)
        {
            if (colors == null)
            {
                throw new ArgumentNullException(nameof(colors));
            }

            if (colors.Length < _pixels.Length)
            {
                throw new ArgumentException(
                    "SetPixels: array has " + colors.Length + " colors, the texture needs " + _pixels.Length);
            }

            Array.Copy(colors, _pixels, _pixels.Length);
        }

        // There is no GPU copy to upload to: the pixels set above are already the texture's.
        public void Apply()
        {
        }
    }
}
