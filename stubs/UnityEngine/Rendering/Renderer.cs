// Stand-in for Unity's Renderer (UnityEngine), written for this project's scripts.
namespace UnityEngine
{
    // A Behaviour here (Unity's Renderer has its own enabled flag) so enabling follows the core's rules.
    public class Renderer : Behaviour
    {
        [SerializeField]
        private int _sortingOrder;

        public int sortingOrder
        {
            get => _sortingOrder;
            set => _sortingOrder = value;
        }

        // World-space axis-aligned box the renderer covers.
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        // True when an enabled renderer on an active object lies at least partly inside the view
        // of an enabled camera on an active object.
        public bool isVisible
        {
            get
            {
                if (!isActiveAndEnabled)
                {
                    return false;
                }

                Camera[] cameras = FindObjectsByType<Camera>(FindObjectsSortMode.None);
                for (int i = 0; i < cameras.Length; i++)
                {
                    if (cameras[i] != null && cameras[i].isActiveAndEnabled && cameras[i].Sees(bounds))
                    {
                        return true;
                    }
                }

                return false;
            }
        }
    }
}
