// Stand-in for Unity's Button (UnityEngine.UI), written for this project's scripts.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        // Listeners are added at runtime only, so a copy starts with a fresh event.
        [NonSerialized]
        private ButtonClickedEvent _onClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get => _onClick ??= new ButtonClickedEvent();
            set => _onClick = value;
        }

        // What a pointer click does once the event system has let it through.
        internal void Press()
        {
            if (!isActiveAndEnabled || !IsInteractable())
            {
                return;
            }
            onClick.Invoke();
        }
    }
}
