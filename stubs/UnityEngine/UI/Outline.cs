// Stand-in for Unity's Outline effect (UnityEngine.UI), written for this project's scripts.
namespace UnityEngine.UI
{
    /// <summary>
    /// Stores settings only; Unity's Outline also adds outline copies to the mesh.
    /// </summary>
    public class Outline : MonoBehaviour
    {
        private Color _effectColor = new Color(0f, 0f, 0f, 0.5f);
        private Vector2 _effectDistance = new Vector2(1f, -1f);
        private bool _useGraphicAlpha = true;

        public Color effectColor
        {
            get => _effectColor;
            set => _effectColor = value;
        }

        public Vector2 effectDistance
        {
            get => _effectDistance;
            set => _effectDistance = value;
        }

        public bool useGraphicAlpha
        {
            get => _useGraphicAlpha;
            set => _useGraphicAlpha = value;
        }
    }
}
