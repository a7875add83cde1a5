// Blank placeholder assets for the scenes: silent clips of a given length and plain-coloured sprites.
using UnityEngine;

namespace JamProject.Example
{
    public static class Placeholders
    {
        private const int Frequency = 44100;
        private const float PixelsPerUnit = 32f;

        public static AudioClip Clip(string name, float seconds)
        {
            AudioClip clip = AudioClip.Create(name, Mathf.RoundToInt(seconds * Frequency), 1, Frequency, false);
            clip.name = name;
            return clip;
        }

        // A white sprite of the given world size; the renderer's colour tints it.
        public static Sprite Sprite(string name, float width, float height)
        {
            int pixelsWide = Mathf.Max(1, Mathf.RoundToInt(width * PixelsPerUnit));
            int pixelsHigh = Mathf.Max(1, Mathf.RoundToInt(height * PixelsPerUnit));
            var texture = new Texture2D(pixelsWide, pixelsHigh);
            var pixels = new Color[pixelsWide * pixelsHigh];
            for (int i = 0; i < pixels.Length; i++)
            {
                pixels[i] = Color.white;
            }

            texture.SetPixels(pixels);
            texture.Apply();
            texture.name = name;
            UnityEngine.Sprite sprite = UnityEngine.Sprite.Create(
                texture,
                new Rect(0f, 0f, pixelsWide, pixelsHigh),
                new Vector2(0.5f, 0.5f),
                PixelsPerUnit);
            sprite.name = name;
            return sprite;
        }

        public static SpriteRenderer AddSprite(GameObject target, string spriteName, float width, float height, Color color)
        {
            SpriteRenderer renderer = target.AddComponent<SpriteRenderer>();
            renderer.sprite = Sprite(spriteName, width, height);
            renderer.color = color;
            return renderer;
        }
    }
}
