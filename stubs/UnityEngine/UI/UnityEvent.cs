// Stand-in for Unity's UnityEvent, UnityEvent<T> and UnityAction (UnityEngine.Events), written for this project's scripts.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>
    /// Unity's UnityEvent also has serialized persistent listeners and RemoveAllListeners; this
    /// stub keeps only listeners added at runtime.
    /// </summary>
    public class UnityEvent
    {
        private readonly List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            _listeners.Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            _listeners.RemoveAll(listener => listener == call);
        }

        public void Invoke()
        {
            // A listener may add or remove listeners while the event runs.
            var snapshot = _listeners.ToArray();
            for (var i = 0; i < snapshot.Length; i++)
            {
                snapshot[i]();
            }
        }
    }

    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            _listeners.Add(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            _listeners.RemoveAll(listener => listener == call);
        }

        public void Invoke(T0 arg0)
        {
            var snapshot = _listeners.ToArray();
            for (var i = 0; i < snapshot.Length; i++)
            {
                snapshot[i](arg0);
            }
        }
    }
}
