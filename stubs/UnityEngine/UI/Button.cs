// Stand-in for Unity's Button (UnityEngine.UI), written for this project's scripts.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Button : Selectable
    {
        // Listeners are added at runtime only, so a copy starts with a fresh event.
        [NonSerialized]
        private readonly UnityEvent _onClick = new UnityEvent();

        public UnityEvent onClick => _onClick;
    }
}
