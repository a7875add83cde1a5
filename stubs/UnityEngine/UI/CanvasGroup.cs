// Stand-in for Unity's CanvasGroup (UnityEngine), written for this project's scripts.
namespace UnityEngine
{
    /// <summary>
    /// Holds values only; unlike Unity's, it fades and blocks nothing itself.
    /// </summary>
    public sealed class CanvasGroup : Behaviour
    {
        private float _alpha = 1f;
        private bool _interactable = true;
        private bool _blocksRaycasts = true;
        private bool _ignoreParentGroups;

        public float alpha
        {
            get => _alpha;
            set => _alpha = Mathf.Clamp01(value);
        }

        public bool interactable
        {
            get => _interactable;
            set => _interactable = value;
        }

        public bool blocksRaycasts
        {
            get => _blocksRaycasts;
            set => _blocksRaycasts = value;
        }

        public bool ignoreParentGroups
        {
            get => _ignoreParentGroups;
            set => _ignoreParentGroups = value;
        }
    }
}
