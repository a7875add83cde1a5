// Stand-in for DOTween's UI shortcuts on CanvasGroup, Graphic and RectTransform (DG.Tweening), written for this project's scripts.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTweenModuleUI
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return Shortcuts.Create(target, duration, () =>
            {
                float start = target.alpha;
                return progress => target.alpha = start + (endValue - start) * progress;
            });
        }

        /// <summary>Fades only the alpha of the colour; red, green and blue stay as they are.</summary>
        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return Shortcuts.Create(target, duration, () =>
            {
                float start = target.color.a;
                return progress =>
                {
                    Color color = target.color;
                    target.color = new Color(color.r, color.g, color.b, start + (endValue - start) * progress);
                };
            });
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return Shortcuts.Create(target, duration, () =>
            {
                Vector2 start = target.anchoredPosition;
                return progress => target.anchoredPosition = Shortcuts.Snap(start + (endValue - start) * progress, snapping);
            });
        }
    }
}
