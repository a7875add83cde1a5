// Stand-in for Unity's Canvas and RenderMode (UnityEngine), written for this project's scripts.
using UnityEngine.UI;

namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay = 0
    }

    [RequireComponent(typeof(RectTransform))]
    [DisallowMultipleComponent]
    public sealed class Canvas : Behaviour
    {
        private RenderMode _renderMode;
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

        // The scale of a root canvas (the only ones asked), from its CanvasScaler.
        internal float ScaleFactor
        {
            get
            {
                var scaler = GetComponent<CanvasScaler>();
                return scaler != null && scaler.enabled ? scaler.ComputeScaleFactor() : 1f;
            }
        }

        // Sorting order that decides draw order: a nested canvas keeps its parent's unless it overrides.
        internal int EffectiveSortingOrder
        {
            get
            {
                var parentCanvas = ParentCanvas;
                return _overrideSorting || parentCanvas == null ? _sortingOrder : parentCanvas.EffectiveSortingOrder;
            }
        }

        // Every canvas is a screen-space overlay, so a root one drives its rect: the whole screen in canvas units.
        internal bool DrivesOverlayRoot => ParentCanvas == null;

        private Canvas ParentCanvas
        {
            get
            {
                for (var parent = transform.parent; parent != null; parent = parent.parent)
                {
                    var canvas = parent.GetComponent<Canvas>();
                    if (canvas != null)
                    {
                        return canvas;
                    }
                }
                return null;
            }
        }
    }
}
