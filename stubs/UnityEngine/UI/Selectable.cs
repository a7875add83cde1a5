// Stand-in for Unity's Selectable and ColorBlock (UnityEngine.UI), written for this project's scripts.
namespace UnityEngine.UI
{
    public struct ColorBlock
    {
        public Color normalColor { get; set; }
        public Color highlightedColor { get; set; }
        public Color pressedColor { get; set; }
        public Color selectedColor { get; set; }
        public Color disabledColor { get; set; }
        public float colorMultiplier { get; set; }
        public float fadeDuration { get; set; }
    }

    [DisallowMultipleComponent]
    public class Selectable : MonoBehaviour
    {
        public enum Transition
        {
            None
        }

        private bool _interactable = true;
        private Graphic _targetGraphic;
        /// <summary>
        /// Defaults to None; Unity's Selectable starts with ColorTint.
        /// </summary>
        private Transition _transition;
        /// <summary>
        /// Starts all zero; Unity's starts as its default block, multiplier 1.
        /// </summary>
        private ColorBlock _colors;

        public bool interactable
        {
            get => _interactable;
            set => _interactable = value;
        }

        public Graphic targetGraphic
        {
            get => _targetGraphic;
            set => _targetGraphic = value;
        }

        public Transition transition
        {
            get => _transition;
            set => _transition = value;
        }

        public ColorBlock colors
        {
            get => _colors;
            set => _colors = value;
        }

        // Interactable only when every enabled CanvasGroup above allows it, up to and including the
        // first one that ignores its parent groups.
        internal bool IsInteractable()
        {
            // Checks groups on every call; Unity caches this when a group above changes.
            if (!_interactable)
            {
                return false;
            }
            for (var current = transform; current != null; current = current.parent)
            {
                var stop = false;
                foreach (var group in current.GetComponents<CanvasGroup>())
                {
                    if (!group.enabled)
                    {
                        continue;
                    }
                    if (!group.interactable)
                    {
                        return false;
                    }
                    stop |= group.ignoreParentGroups;
                }
                if (stop)
                {
                    break;
                }
            }
            return true;
        }
    }
}
