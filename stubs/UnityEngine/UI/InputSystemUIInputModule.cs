// Stand-in for the Input System's UI input module (UnityEngine.InputSystem.UI), written for this project's scripts.
using UnityEngine.EventSystems;

namespace UnityEngine.InputSystem.UI
{
    public class InputSystemUIInputModule : BaseInputModule
    {
        // A new module has no actions; without them pointer input never reaches the UI.
        private bool _hasActions;

        public void AssignDefaultActions()
        {
            _hasActions = true;
        }

        internal override bool CanDeliver => _hasActions;
    }
}
