// Stand-in for Unity's ContactFilter2D (UnityEngine), written for this project's scripts.
namespace UnityEngine
{
    public struct ContactFilter2D
    {
        public bool useTriggers;

        private bool _useLayerMask;
        private int _layerMask;

        public void SetLayerMask(LayerMask layerMask)
        {
            _useLayerMask = true;
            _layerMask = layerMask.value;
        }

        internal bool Accepts(Collider2D other, bool isTriggerContact)
        {
            if (isTriggerContact && !useTriggers)
            {
                return false;
            }

            if (_useLayerMask)
            {
                int layer = other.gameObject.layer;
                return (_layerMask & (1 << layer)) != 0;
            }

            return true;
        }
    }
}
