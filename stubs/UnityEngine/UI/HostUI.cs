// Stand-in host API for pointer input reaching the UI (UnityEngine.EventSystems): clicks and slider
// drags by path, and what a player could reach or read now, for the example and the tests.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public static class HostUI
    {
        // Clicks the button at PATH (a name or the tail of a hierarchy path). Returns null when the
        // click was delivered, else why nothing happened.
        public static string Click(string path)
        {
            var noDelivery = CheckEventSystem();
            if (noDelivery != null)
            {
                return noDelivery;
            }

            var buttons = AllLive<Button>()
                .Where(button => Matches(button.transform, path))
                .Cast<Selectable>()
                .ToList();
            if (buttons.Count == 0)
            {
                return $"no such button: {path}";
            }

            return Deliver(buttons, target => ((Button)target).onClick.Invoke());
        }

        // Drags the slider at PATH, or the first slider under it, to value (clamped to its range).
        public static string Slide(string path, float value)
        {
            var noDelivery = CheckEventSystem();
            if (noDelivery != null)
            {
                return noDelivery;
            }

            var sliders = new List<Selectable>();
            foreach (var transform in AllLive<Transform>().Where(candidate => Matches(candidate, path)))
            {
                // Unity's GetComponentInChildren looks at the object itself first.
                var slider = transform.GetComponentInChildren<Slider>(true);
                if (slider != null && !sliders.Contains(slider))
                {
                    sliders.Add(slider);
                }
            }
            if (sliders.Count == 0)
            {
                return $"no such slider: {path}";
            }

            return Deliver(sliders, target => ((Slider)target).value = value);
        }

        // Buttons and sliders that a click or drag would reach now, back to front.
        public static IEnumerable<Selectable> Reachable()
        {
            if (CheckEventSystem() != null)
            {
                return Array.Empty<Selectable>();
            }

            return SortByDrawOrder(AllLive<Selectable>().Where(selectable => WhyUnreachable(selectable) == null));
        }

        // Texts a player would see now: active, under an enabled canvas, with some opacity left
        // after every CanvasGroup above them, back to front.
        public static IEnumerable<Text> VisibleTexts()
        {
            return SortByDrawOrder(AllLive<Text>()
                .Where(text => text.isActiveAndEnabled
                    && !string.IsNullOrEmpty(text.text)
                    && UnderEnabledCanvas(text.transform)
                    && EffectiveAlpha(text) > 0.001f));
        }

        // The graphic's own alpha times that of every CanvasGroup above it.
        public static float EffectiveAlpha(Graphic graphic)
        {
            return graphic.color.a * GroupAlpha(graphic.transform);
        }

        // What every enabled CanvasGroup above it leaves, up to the first that ignores its parents.
        public static float GroupAlpha(Transform transform)
        {
            var alpha = 1f;
            for (var current = transform; current != null; current = current.parent)
            {
                var stop = false;
                foreach (var group in current.GetComponents<CanvasGroup>())
                {
                    if (!group.enabled)
                    {
                        continue;
                    }
                    alpha *= group.alpha;
                    stop |= group.ignoreParentGroups;
                }
                if (stop)
                {
                    break;
                }
            }
            return alpha;
        }

        public static string PathOf(Transform transform)
        {
            var names = new List<string>();
            for (var current = transform; current != null; current = current.parent)
            {
                names.Add(current.gameObject.name);
            }
            names.Reverse();
            return string.Join("/", names);
        }

        private static string CheckEventSystem()
        {
            var eventSystem = EventSystem.current;
            if (eventSystem == null)
            {
                return "no event system";
            }
            if (eventSystem.DeliveringModule == null)
            {
                return "the event system has no input module with actions";
            }
            return null;
        }

        // Several matches: the last drawn of those a pointer could reach takes it.
        private static string Deliver(List<Selectable> candidates, Action<Selectable> deliver)
        {
            var ordered = SortByDrawOrder(candidates).ToList();
            var reachable = ordered.LastOrDefault(candidate => WhyUnreachable(candidate) == null);
            if (reachable == null)
            {
                var shown = ordered.LastOrDefault(candidate => candidate.gameObject.activeInHierarchy) ?? ordered.Last();
                return $"{PathOf(shown.transform)}: {WhyUnreachable(shown)}";
            }

            // As in Unity, a throwing listener is logged and the host goes on.
            try
            {
                deliver(reachable);
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
            }
            return null;
        }

        private static string WhyUnreachable(Selectable selectable)
        {
            if (!selectable.gameObject.activeInHierarchy)
            {
                return "not active";
            }
            if (!selectable.enabled)
            {
                return "disabled";
            }
            if (!selectable.IsInteractable())
            {
                return "not interactable";
            }
            if (!RaycastsReach(selectable.transform))
            {
                return "blocked (a canvas group above it does not block raycasts)";
            }
            return null;
        }

        // Every enabled CanvasGroup up to the first that ignores its parents, or to a canvas that
        // sorts on its own, must let raycasts hit.
        private static bool RaycastsReach(Transform transform)
        {
            for (var current = transform; current != null; current = current.parent)
            {
                var stop = false;
                foreach (var group in current.GetComponents<CanvasGroup>())
                {
                    if (!group.enabled)
                    {
                        continue;
                    }
                    if (!group.blocksRaycasts)
                    {
                        return false;
                    }
                    stop |= group.ignoreParentGroups;
                }
                var canvas = current.GetComponent<Canvas>();
                if (canvas != null && canvas.overrideSorting)
                {
                    stop = true;
                }
                if (stop)
                {
                    break;
                }
            }
            return true;
        }

        private static bool UnderEnabledCanvas(Transform transform)
        {
            var found = false;
            for (var current = transform; current != null; current = current.parent)
            {
                var canvas = current.GetComponent<Canvas>();
                if (canvas != null)
                {
                    if (!canvas.enabled)
                    {
                        return false;
                    }
                    found = true;
                }
            }
            return found;
        }

        private static bool Matches(Transform transform, string path)
        {
            var full = PathOf(transform);
            return full == path || full.EndsWith("/" + path, StringComparison.Ordinal);
        }

        private static IEnumerable<T> AllLive<T>() where T : Component
        {
            return Object.FindObjectsByType<T>(FindObjectsInactive.Include, FindObjectsSortMode.InstanceID);
        }

        private static IEnumerable<T> SortByDrawOrder<T>(IEnumerable<T> components) where T : Component
        {
            return components
                .Select(component => (component, key: DrawKey(component.transform)))
                .OrderBy(entry => entry.key, DrawKeyComparer.Instance)
                .Select(entry => entry.component)
                .ToList();
        }

        // Canvas sorting order first, then hierarchy order (a parent draws before its children,
        // earlier siblings before later ones).
        private static List<int> DrawKey(Transform transform)
        {
            var key = new List<int>();
            for (var current = transform; current != null; current = current.parent)
            {
                key.Add(current.GetSiblingIndex());
            }
            key.Add(SortingOrderOf(transform));
            key.Reverse();
            return key;
        }

        private static int SortingOrderOf(Transform transform)
        {
            for (var current = transform; current != null; current = current.parent)
            {
                var canvas = current.GetComponent<Canvas>();
                if (canvas != null)
                {
                    return canvas.EffectiveSortingOrder;
                }
            }
            return 0;
        }

        private sealed class DrawKeyComparer : IComparer<List<int>>
        {
            public static readonly DrawKeyComparer Instance = new DrawKeyComparer();

            public int Compare(List<int> left, List<int> right)
            {
                var count = Math.Min(left.Count, right.Count);
                for (var i = 0; i < count; i++)
                {
                    var order = left[i].CompareTo(right[i]);
                    if (order != 0)
                    {
                        return order;
                    }
                }
                return left.Count.CompareTo(right.Count);
            }
        }
    }
}
