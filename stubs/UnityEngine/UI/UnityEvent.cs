// Stand-in for Unity's UnityEvent, UnityEvent<T> and UnityAction (UnityEngine.Events), written for this project's scripts.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        // Only runtime listeners exist here; they are never copied by Instantiate.
        [NonSerialized]
        private List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            if (call == null)
            {
                return;
            }
            Listeners().Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            Listeners().RemoveAll(listener => listener == call);
        }

        public void RemoveAllListeners()
        {
            Listeners().Clear();
        }

        public void Invoke()
        {
            // A listener may add or remove listeners while the event runs.
            var snapshot = Listeners().ToArray();
            for (var i = 0; i < snapshot.Length; i++)
            {
                snapshot[i]();
            }
        }

        private List<UnityAction> Listeners()
        {
            return _listeners ??= new List<UnityAction>();
        }
    }

    public class UnityEvent<T0>
    {
        [NonSerialized]
        private List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            if (call == null)
            {
                return;
            }
            Listeners().Add(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            Listeners().RemoveAll(listener => listener == call);
        }

        public void RemoveAllListeners()
        {
            Listeners().Clear();
        }

        public void Invoke(T0 arg0)
        {
            var snapshot = Listeners().ToArray();
            for (var i = 0; i < snapshot.Length; i++)
            {
                snapshot[i](arg0);
            }
        }

        private List<UnityAction<T0>> Listeners()
        {
            return _listeners ??= new List<UnityAction<T0>>();
        }
    }
}
