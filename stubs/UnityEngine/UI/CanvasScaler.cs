// Stand-in for Unity's CanvasScaler (UnityEngine.UI), written for this project's scripts.
namespace UnityEngine.UI
{
    // Scales with the screen size, matching width or height: the only mode the scripts set.
    [RequireComponent(typeof(Canvas))]
    [DisallowMultipleComponent]
    public class CanvasScaler : MonoBehaviour
    {
        public enum ScaleMode
        {
            ScaleWithScreenSize
        }

        public enum ScreenMatchMode
        {
            MatchWidthOrHeight = 0
        }

        private ScaleMode _uiScaleMode;
        private Vector2 _referenceResolution = new Vector2(800f, 600f);
        private ScreenMatchMode _screenMatchMode;
        private float _matchWidthOrHeight;

        public ScaleMode uiScaleMode
        {
            get => _uiScaleMode;
            set => _uiScaleMode = value;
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
            // Blending in log space makes a half match of a 2x-wide, 1x-high screen
            // give sqrt(2) rather than 1.5.
            var logWidth = System.Math.Log(Screen.width / _referenceResolution.x, 2.0);
            var logHeight = System.Math.Log(Screen.height / _referenceResolution.y, 2.0);
            var logBlend = logWidth + (logHeight - logWidth) * _matchWidthOrHeight;
            return (float)System.Math.Pow(2.0, logBlend);
        }
    }
}
