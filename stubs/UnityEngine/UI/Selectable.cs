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

        public static ColorBlock defaultColorBlock => new ColorBlock
        {
            normalColor = new Color(1f, 1f, 1f, 1f),
            highlightedColor = new Color(245f / 255f, 245f / 255f, 245f / 255f, 1f),
            pressedColor = new Color(200f / 255f, 200f / 255f, 200f / 255f, 1f),
            selectedColor = new Color(245f / 255f, 245f / 255f, 245f / 255f, 1f),
            disabledColor = new Color(200f / 255f, 200f / 255f, 200f / 255f, 128f / 255f),
            colorMultiplier = 1f,
            fadeDuration = 0.1f
        };
    }

    [DisallowMultipleComponent]
    public class Selectable : MonoBehaviour
    {
        public enum Transition
        {
            None,
            ColorTint,
            SpriteSwap,
            Animation
        }

        private bool _interactable = true;
        private Graphic _targetGraphic;
        private Transition _transition = Transition.ColorTint;
        private ColorBlock _colors = ColorBlock.defaultColorBlock;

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
        public virtual bool IsInteractable()
        {
            return _interactable && GroupsAllowInteraction();
        }

        private bool GroupsAllowInteraction()
        {
            for (var current = transform; current != null; current = current.parent)
            {
                var groups = current.GetComponents<CanvasGroup>();
                var stop = false;
                for (var i = 0; i < groups.Length; i++)
                {
                    var group = groups[i];
                    if (group == null || !group.enabled)
                    {
                        continue;
                    }
                    if (!group.interactable)
                    {
                        return false;
                    }
                    if (group.ignoreParentGroups)
                    {
                        stop = true;
                    }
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
