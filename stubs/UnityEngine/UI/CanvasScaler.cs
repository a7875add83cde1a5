// Stand-in for Unity's CanvasScaler (UnityEngine.UI), written for this project's scripts.
namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    [DisallowMultipleComponent]
    public class CanvasScaler : MonoBehaviour
    {
        public enum ScaleMode
        {
            ConstantPixelSize,
            ScaleWithScreenSize
        }

        public enum ScreenMatchMode
        {
            MatchWidthOrHeight = 0,
            Expand = 1,
            Shrink = 2
        }

        private ScaleMode _uiScaleMode = ScaleMode.ConstantPixelSize;
        private float _scaleFactor = 1f;
        private Vector2 _referenceResolution = new Vector2(800f, 600f);
        private ScreenMatchMode _screenMatchMode = ScreenMatchMode.MatchWidthOrHeight;
        private float _matchWidthOrHeight;

        public ScaleMode uiScaleMode
        {
            get => _uiScaleMode;
            set => _uiScaleMode = value;
        }

        public float scaleFactor
        {
            get => _scaleFactor;
            set => _scaleFactor = Mathf.Max(0.01f, value);
        }

        public Vector2 referenceResolution
        {
            get => _referenceResolution;
            set => _referenceResolution = value;
        }

        public ScreenMatchMode screenMatchMode
        {
            get => _screenMatchMode;
            set => _screenMatchMode = value;
        }

        public float matchWidthOrHeight
        {
            get => _matchWidthOrHeight;
            set => _matchWidthOrHeight = Mathf.Clamp01(value);
        }

        // Computed on demand from the current screen, so it never lags a frame behind.
        internal float ComputeScaleFactor()
        {
            if (_uiScaleMode != ScaleMode.ScaleWithScreenSize)
            {
                return _scaleFactor;
            }

            float width = Screen.width;
            float height = Screen.height;
            if (_referenceResolution.x <= 0f || _referenceResolution.y <= 0f || width <= 0f || height <= 0f)
            {
                return 1f;
            }

            var widthRatio = width / _referenceResolution.x;
            var heightRatio = height / _referenceResolution.y;
            switch (_screenMatchMode)
            {
                case ScreenMatchMode.Expand:
                    return Mathf.Min(widthRatio, heightRatio);
                case ScreenMatchMode.Shrink:
                    return Mathf.Max(widthRatio, heightRatio);
                default:
                    // Blending in log space makes a half match of a 2x-wide, 1x-high screen
                    // give sqrt(2) rather than 1.5.
                    var logWidth = System.Math.Log(widthRatio, 2.0);
                    var logHeight = System.Math.Log(heightRatio, 2.0);
                    var logBlend = logWidth + (logHeight - logWidth) * _matchWidthOrHeight;
                    return (float)System.Math.Pow(2.0, logBlend);
            }
        }
    }
}
