// Stand-in for Unity's Texture2D and TextureFormat (UnityEngine), written for this project's scripts.
using System;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGBA32 = 4,
    }

    public class Texture2D : Texture
    {
        private readonly int _width;
        private readonly int _height;
        private readonly Color[] _pixels;

        public Texture2D(int width, int height)
            : this(width, height, TextureFormat.RGBA32, true)
        {
        }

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

        public override int width => _width;

        public override int height => _height;

        public void SetPixel(int x, int y, Color color)
        {
            _pixels[Index(x, y)] = color;
        }

        public Color GetPixel(int x, int y)
        {
            return _pixels[Index(x, y)];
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

        // There is no GPU copy here: the pixels set above are already what every reader sees.
        public void Apply()
        {
        }

        // Out-of-range coordinates wrap or clamp by wrapMode, as Unity's SetPixel/GetPixel do.
        private int Index(int x, int y)
        {
            return WrapCoordinate(y, _height) * _width + WrapCoordinate(x, _width);
        }

        private int WrapCoordinate(int value, int size)
        {
            if (wrapMode == TextureWrapMode.Clamp)
            {
                return value < 0 ? 0 : value >= size ? size - 1 : value;
            }

            int wrapped = value % size;
            return wrapped < 0 ? wrapped + size : wrapped;
        }
    }
}
