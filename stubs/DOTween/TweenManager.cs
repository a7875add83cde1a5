// Stand-in for DOTween's tween manager and its hidden updater (DG.Tweening), written for this project's scripts.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Holds the top-level tweens (nested ones are driven by their sequence) and advances them
    /// once a frame from a hidden object that survives scene loads.
    /// </summary>
    internal static class TweenManager
    {
        private static readonly List<Tween> _tweens = new List<Tween>();
        private static TweenRunner _runner;

        static TweenManager()
        {
            EngineHost.ResetState += Clear;
        }

        internal static void Add(Tween tween)
        {
            // Unity null: not created yet, or destroyed (e.g. by EngineHost.Reset).
            if (_runner == null)
            {
                var runnerObject = new GameObject("[DOTween]");
                _runner = runnerObject.AddComponent<TweenRunner>();
                UnityEngine.Object.DontDestroyOnLoad(runnerObject);
            }

            _tweens.Add(tween);
        }

        internal static void Update(float scaledDelta, float unscaledDelta)
        {
            // Tweens created by callbacks during this pass start on the next frame.
            Tween[] snapshot = _tweens.ToArray();
            foreach (Tween tween in snapshot)
            {
                if (!tween._active || tween._parent != null)
                {
                    continue;
                }

                if (tween.LinkDead || tween.TargetDead)
                {
                    tween._active = false;
                    continue;
                }

                tween.MoveForward(tween._unscaled ? unscaledDelta : scaledDelta, true);
                if (tween._lost || tween._isComplete)
                {
                    tween._active = false;
                }
            }

            _tweens.RemoveAll(tween => !tween._active || tween._parent != null);
        }

        internal static int Kill(object target, bool complete)
        {
            if (target == null)
            {
                return 0;
            }

            int killed = 0;
            foreach (Tween tween in _tweens.ToArray())
            {
                if (tween._active && tween._parent == null && ReferenceEquals(tween._target, target))
                {
                    tween.KillNow(complete);
                    killed++;
                }
            }

            return killed;
        }

        private static void Clear()
        {
            foreach (Tween tween in _tweens)
            {
                tween._active = false;
            }

            _tweens.Clear();
            _runner = null;
        }
    }

    internal sealed class TweenRunner : MonoBehaviour
    {
        private void Update()
        {
            TweenManager.Update(Time.deltaTime, Time.unscaledDeltaTime);
        }
    }
}
