// Stand-in for Unity's Canvas and RenderMode (UnityEngine), written for this project's scripts.
using UnityEngine.UI;

namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        ScreenSpaceCamera = 1,
        WorldSpace = 2
    }

    [RequireComponent(typeof(RectTransform))]
    [DisallowMultipleComponent]
    public sealed class Canvas : Behaviour
    {
        private RenderMode _renderMode = RenderMode.ScreenSpaceOverlay;
        private int _sortingOrder;
        private bool _overrideSorting;
        private bool _pixelPerfect;

        public RenderMode renderMode
        {
            get => _renderMode;
            set => _renderMode = value;
        }

        public int sortingOrder
        {
            get => _sortingOrder;
            set => _sortingOrder = value;
        }

        public bool overrideSorting
        {
            get => _overrideSorting;
            set => _overrideSorting = value;
        }

        public bool pixelPerfect
        {
            get => _pixelPerfect;
            set => _pixelPerfect = value;
        }

        public bool isRootCanvas
        {
            get
            {
                for (var parent = transform.parent; parent != null; parent = parent.parent)
                {
                    if (parent.GetComponent<Canvas>() != null)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public Canvas rootCanvas
        {
            get
            {
                var root = this;
                for (var parent = transform.parent; parent != null; parent = parent.parent)
                {
                    var canvas = parent.GetComponent<Canvas>();
                    if (canvas != null)
                    {
                        root = canvas;
                    }
                }
                return root;
            }
        }

        // The CanvasScaler on a root canvas decides its scale; nested canvases take the root's.
        public float scaleFactor
        {
            get
            {
                var root = rootCanvas;
                var scaler = root.GetComponent<CanvasScaler>();
                return scaler != null && scaler.enabled ? scaler.ComputeScaleFactor() : 1f;
            }
        }

        // Sorting order that decides draw order: a nested canvas keeps its root's unless it overrides.
        internal int EffectiveSortingOrder
        {
            get
            {
                if (_overrideSorting || isRootCanvas)
                {
                    return _sortingOrder;
                }
                for (var parent = transform.parent; parent != null; parent = parent.parent)
                {
                    var canvas = parent.GetComponent<Canvas>();
                    if (canvas != null)
                    {
                        return canvas.EffectiveSortingOrder;
                    }
                }
                return _sortingOrder;
            }
        }

        // The rect that a root overlay canvas drives: the whole screen in canvas units.
        internal bool DrivesOverlayRoot => isRootCanvas && _renderMode == RenderMode.ScreenSpaceOverlay;
    }
}
