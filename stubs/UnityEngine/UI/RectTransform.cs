// Stand-in for Unity's RectTransform (UnityEngine), written for this project's scripts.
namespace UnityEngine
{
    // Layout state is kept as anchors, pivot, anchoredPosition and sizeDelta; localPosition is
    // derived from them and the parent's rect each time, so it follows a parent that resizes.
    public sealed class RectTransform : Transform
    {
        private Vector2 _anchorMin = new Vector2(0.5f, 0.5f);
        private Vector2 _anchorMax = new Vector2(0.5f, 0.5f);
        private Vector2 _pivot = new Vector2(0.5f, 0.5f);
        private Vector2 _anchoredPosition;
        private Vector2 _sizeDelta = new Vector2(100f, 100f);
        /// <summary>
        /// Keeps local z apart from the 2D layout; Unity exposes it through anchoredPosition3D,
        /// which this stub lacks.
        /// </summary>
        private float _localZ;

        private RectTransform()
        {
        }

        public Vector2 anchorMin
        {
            get => _anchorMin;
            set => _anchorMin = value;
        }

        public Vector2 anchorMax
        {
            get => _anchorMax;
            set => _anchorMax = value;
        }

        public Vector2 pivot
        {
            get => DrivingCanvas != null ? new Vector2(0.5f, 0.5f) : _pivot;
            set => _pivot = value;
        }

        public Vector2 anchoredPosition
        {
            get => _anchoredPosition;
            set => _anchoredPosition = value;
        }

        public Vector2 sizeDelta
        {
            get
            {
                var canvas = DrivingCanvas;
                return canvas != null ? ScreenSizeIn(canvas) : _sizeDelta;
            }
            set => _sizeDelta = value;
        }

        // Lower-left corner relative to the lower-left anchor.
        public Vector2 offsetMin
        {
            get
            {
                var pivotNow = pivot;
                var size = sizeDelta;
                return new Vector2(_anchoredPosition.x - size.x * pivotNow.x, _anchoredPosition.y - size.y * pivotNow.y);
            }
            set
            {
                var pivotNow = pivot;
                var offset = value - offsetMin;
                _sizeDelta -= offset;
                _anchoredPosition += new Vector2(offset.x * (1f - pivotNow.x), offset.y * (1f - pivotNow.y));
            }
        }

        // Upper-right corner relative to the upper-right anchor.
        public Vector2 offsetMax
        {
            get
            {
                var pivotNow = pivot;
                var size = sizeDelta;
                return new Vector2(_anchoredPosition.x + size.x * (1f - pivotNow.x), _anchoredPosition.y + size.y * (1f - pivotNow.y));
            }
            set
            {
                var pivotNow = pivot;
                var offset = value - offsetMax;
                _sizeDelta += offset;
                _anchoredPosition += new Vector2(offset.x * pivotNow.x, offset.y * pivotNow.y);
            }
        }

        // The rectangle in this transform's own space, its origin at the pivot.
        public Rect rect
        {
            get
            {
                var size = RectSize;
                var pivotNow = pivot;
                return new Rect(-pivotNow.x * size.x, -pivotNow.y * size.y, size.x, size.y);
            }
        }

        public override Vector3 localPosition
        {
            get
            {
                var canvas = DrivingCanvas;
                if (canvas != null)
                {
                    var center = ScreenCenter;
                    return parent == null ? center : parent.InverseTransformPoint(center);
                }
                var reference = AnchorReferencePoint;
                return new Vector3(reference.x + _anchoredPosition.x, reference.y + _anchoredPosition.y, _localZ);
            }
            set
            {
                // A root overlay canvas is placed by the screen; what scripts write is ignored.
                if (DrivingCanvas != null)
                {
                    return;
                }
                var reference = AnchorReferencePoint;
                _anchoredPosition = new Vector2(value.x - reference.x, value.y - reference.y);
                _localZ = value.z;
            }
        }

        public override Vector3 localScale
        {
            get
            {
                var canvas = DrivingCanvas;
                if (canvas == null)
                {
                    return base.localScale;
                }
                var factor = canvas.ScaleFactor;
                var parentScale = parent == null ? Vector3.one : parent.lossyScale;
                return new Vector3(
                    parentScale.x == 0f ? 0f : factor / parentScale.x,
                    parentScale.y == 0f ? 0f : factor / parentScale.y,
                    parentScale.z == 0f ? 0f : factor / parentScale.z);
            }
            set
            {
                if (DrivingCanvas != null)
                {
                    return;
                }
                base.localScale = value;
            }
        }

        internal override void CopyFrom(Transform original)
        {
            var kept = original.localPosition;
            base.CopyFrom(original);
            localPosition = kept;
        }

        // The root canvas of a screen-space overlay drives its own rect, position and scale.
        private Canvas DrivingCanvas
        {
            get
            {
                if (gameObject == null)
                {
                    return null;
                }
                var canvas = gameObject.GetComponent<Canvas>();
                return canvas != null && canvas.DrivesOverlayRoot ? canvas : null;
            }
        }

        private Vector2 RectSize
        {
            get
            {
                var canvas = DrivingCanvas;
                if (canvas != null)
                {
                    return ScreenSizeIn(canvas);
                }
                var parentSize = ParentRect.size;
                return new Vector2(
                    parentSize.x * (_anchorMax.x - _anchorMin.x) + _sizeDelta.x,
                    parentSize.y * (_anchorMax.y - _anchorMin.y) + _sizeDelta.y);
            }
        }

        // Where anchoredPosition is measured from: the point of the anchor box at the pivot's
        // fraction, in the parent's space.
        private Vector2 AnchorReferencePoint
        {
            get
            {
                var parentRect = ParentRect;
                var fractionX = _anchorMin.x + (_anchorMax.x - _anchorMin.x) * _pivot.x;
                var fractionY = _anchorMin.y + (_anchorMax.y - _anchorMin.y) * _pivot.y;
                return new Vector2(
                    parentRect.x + parentRect.width * fractionX,
                    parentRect.y + parentRect.height * fractionY);
            }
        }

        // A parent that is not a RectTransform counts as an empty rect at its origin.
        private Rect ParentRect => parent is RectTransform parentRect ? parentRect.rect : new Rect(0f, 0f, 0f, 0f);

        private static Vector3 ScreenCenter => new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);

        private static Vector2 ScreenSizeIn(Canvas canvas)
        {
            var factor = canvas.ScaleFactor;
            return new Vector2(Screen.width / factor, Screen.height / factor);
        }
    }
}
