// Stand-in for Unity's Sprite and SpriteMeshType (UnityEngine), written for this project's scripts.
using System;

namespace UnityEngine
{
    public enum SpriteMeshType
    {
        FullRect = 0,
        Tight = 1,
    }

    public sealed class Sprite : Object
    {
        private Rect _rect;
        // In pixels from the rect's bottom-left corner, as in Unity.
        private Vector2 _pivot;
        private float _pixelsPerUnit;

        private Sprite()
        {
        }

        // Local bounds in world units, centred relative to the pivot.
        public Bounds bounds
        {
            get
            {
                Vector3 size = new Vector3(_rect.width / _pixelsPerUnit, _rect.height / _pixelsPerUnit, 0f);
                Vector3 center = new Vector3(
                    (_rect.width * 0.5f - _pivot.x) / _pixelsPerUnit,
                    (_rect.height * 0.5f - _pivot.y) / _pixelsPerUnit,
                    0f);
                return new Bounds(center, size);
            }
        }

        // pivot is normalized (0..1 of the rect), as in Unity.
        public static Sprite Create(
            Texture2D texture,
            Rect rect,
            Vector2 pivot,
            float pixelsPerUnit = 100f,
            uint extrude = 0,
            SpriteMeshType meshType = SpriteMeshType.Tight)
        {
            if (texture == null)
            {
                Debug.LogError("Sprite.Create: texture is null");
                return null;
            }

            if (rect.x < 0f || rect.y < 0f || rect.xMax > texture.width || rect.yMax > texture.height)
            {
                throw new ArgumentException(
                    "Sprite.Create: rect " + rect + " is outside the " + texture.width + "x" + texture.height + " texture");
            }

            if (pixelsPerUnit <= 0f)
            {
                throw new ArgumentException("Sprite.Create: pixelsPerUnit must be positive");
            }

            var sprite = new Sprite
            {
                _rect = rect,
                _pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                _pixelsPerUnit = pixelsPerUnit,
            };
            return sprite;
        }
    }
}
