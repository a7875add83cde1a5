// Stand-in for Unity's Graphic (UnityEngine.UI), written for this project's scripts.
namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(CanvasRenderer))]
    [DisallowMultipleComponent]
    public abstract class Graphic : MonoBehaviour
    {
        private Color _color = Color.white;
        private bool _raycastTarget = true;

        public Color color
        {
            get => _color;
            // Only stores it; Unity also marks the vertices dirty to redraw.
            set => _color = value;
        }

        public bool raycastTarget
        {
            get => _raycastTarget;
            set => _raycastTarget = value;
        }

        public RectTransform rectTransform => transform as RectTransform;
    }
}
