// Stand-in for Unity's ContactFilter2D (UnityEngine), written for this project's scripts.
namespace UnityEngine
{
    public struct ContactFilter2D
    {
        public bool useTriggers;

        internal bool UseLayerMask;
        internal int LayerMaskValue;

        public void SetLayerMask(LayerMask layerMask)
        {
            UseLayerMask = true;
            LayerMaskValue = layerMask.value;
        }

        internal bool Accepts(Collider2D other, bool isTriggerContact)
        {
            if (isTriggerContact && !useTriggers)
            {
                return false;
            }

            if (UseLayerMask)
            {
                int layer = other.gameObject.layer;
                return (LayerMaskValue & (1 << layer)) != 0;
            }

            return true;
        }
    }
}
