// Stand-in for Unity's coroutines and yield instructions (UnityEngine): a coroutine runs to its
// first yield when started and resumes in the frame phase its yield names.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float _endTime;

        public WaitForSecondsRealtime(float time)
        {
            // The wait is timed on Time.unscaledTime, both here and in keepWaiting, where Unity's
            // WaitForSecondsRealtime reads Time.realtimeSinceStartup.
            _endTime = Time.unscaledTime + time;
        }

        public override bool keepWaiting => Time.unscaledTime < _endTime;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour Owner;
        internal readonly Stack<IEnumerator> Routines = new Stack<IEnumerator>();
        internal bool Done;
        internal object Waiting;
        internal bool WaitsForFixedUpdate;
        internal int EarliestFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Owner = owner;
            Routines.Push(routine);
        }
    }

    internal static class Coroutines
    {
        private static readonly List<Coroutine> _running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine(owner, routine);
            _running.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        internal static void Stop(Coroutine coroutine)
        {
            if (coroutine != null)
            {
                coroutine.Done = true;
                _running.Remove(coroutine);
            }
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine coroutine in _running.ToArray())
            {
                if (ReferenceEquals(coroutine.Owner, owner))
                {
                    Stop(coroutine);
                }
            }
        }

        internal static void Clear()
        {
            _running.Clear();
        }

        internal static void ResumeAfterFixedUpdate()
        {
            foreach (Coroutine coroutine in _running.ToArray())
            {
                if (!coroutine.Done && coroutine.WaitsForFixedUpdate)
                {
                    coroutine.WaitsForFixedUpdate = false;
                    Advance(coroutine);
                }
            }
        }

        internal static void ResumeFrame()
        {
            foreach (Coroutine coroutine in _running.ToArray())
            {
                if (!coroutine.Done && !coroutine.WaitsForFixedUpdate && coroutine.EarliestFrame <= Time.frameCount && IsReady(coroutine))
                {
                    Advance(coroutine);
                }
            }
        }

        private static bool IsReady(Coroutine coroutine)
        {
            switch (coroutine.Waiting)
            {
                case CustomYieldInstruction custom:
                    return !custom.keepWaiting;
                case Coroutine other:
                    return other.Done;
                default:
                    return true;
            }
        }

        private static void Advance(Coroutine coroutine)
        {
            coroutine.Waiting = null;
            while (!coroutine.Done)
            {
                if (!Object.IsAlive(coroutine.Owner) || !coroutine.Owner.gameObject.activeInHierarchy)
                {
                    Stop(coroutine);
                    return;
                }

                IEnumerator routine = coroutine.Routines.Peek();
                bool moved;
                try
                {
                    moved = routine.MoveNext();
                }
                catch (System.Exception exception)
                {
                    Debug.LogException(exception);
                    Stop(coroutine);
                    return;
                }

                if (!moved)
                {
                    coroutine.Routines.Pop();
                    if (coroutine.Routines.Count == 0)
                    {
                        Stop(coroutine);
                        return;
                    }

                    continue;
                }

                object yielded = routine.Current;
                coroutine.EarliestFrame = Time.frameCount + 1;
                switch (yielded)
                {
                    case WaitForFixedUpdate _:
                        coroutine.WaitsForFixedUpdate = true;
                        return;
                    case CustomYieldInstruction custom:
                        if (!custom.keepWaiting)
                        {
                            continue;
                        }

                        coroutine.Waiting = custom;
                        return;
                    case Coroutine other:
                        if (other.Done)
                        {
                            continue;
                        }

                        coroutine.Waiting = other;
                        return;
                    case IEnumerator nested:
                        coroutine.Routines.Push(nested);
                        continue;
                    default:
                        return;
                }
            }
        }
    }
}
