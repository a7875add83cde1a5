/*
 * Reads a player action map from an Input System asset and turns presses into one-shot requests.
 * The constructor works on a private copy of the asset and fails at once if the map, the move
 * action or the jump action is missing. Enable and Disable subscribe the jump callback and switch
 * the map on or off. UpdateInput latches E and left-click straight from the devices, and each
 * Consume method returns a request once and then clears it. Dispose disables the reader and
 * destroys the copy.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;

namespace JamProject.Features.Gameplay.Player.Services
{
    public sealed class PlayerInputReader
    {
        /// <summary>
        /// This runtime copy belongs to this reader and is destroyed in Dispose or when the
        /// constructor fails.
        /// </summary>
        private readonly InputActionAsset _runtimeActions;
        private readonly InputActionMap _playerActionMap;
        private readonly InputAction _moveAction;
        private readonly InputAction _jumpAction;
        private readonly InputAction _sprintAction;
        private bool _jumpRequested;
        private bool _interactRequested;
        private bool _attackRequested;
        private bool _isEnabled;

        /// <summary>
        /// Only the x axis of the move vector is used.
        /// </summary>
        public float HorizontalInput => _moveAction.ReadValue<Vector2>().x;
        /// <summary>
        /// The sprint action is optional, and a missing one simply means the player never sprints.
        /// </summary>
        public bool IsSprinting => _sprintAction != null && _sprintAction.IsPressed();

        public PlayerInputReader(
            InputActionAsset inputActions,
            string actionMapName,
            string moveActionName,
            string jumpActionName,
            string sprintActionName)
        {
            if (inputActions == null)
            {
                throw new ArgumentNullException(nameof(inputActions));
            }

            // Cloning through JSON gives this reader its own actions, so enabling or disabling
            // them leaves the serialized asset untouched.
            _runtimeActions = InputActionAsset.FromJson(inputActions.ToJson());
            _playerActionMap = _runtimeActions.FindActionMap(actionMapName);

            if (_playerActionMap == null)
            {
                // The copy is destroyed before throwing, so a failed construction does not leave
                // it behind.
                UnityEngine.Object.Destroy(_runtimeActions);
                throw new InvalidOperationException($"Input action map '{actionMapName}' was not found.");
            }

            _moveAction = _playerActionMap.FindAction(moveActionName);
            _jumpAction = _playerActionMap.FindAction(jumpActionName);
            _sprintAction = _playerActionMap.FindAction(sprintActionName);

            if (_moveAction == null || _jumpAction == null)
            {
                UnityEngine.Object.Destroy(_runtimeActions);
                throw new InvalidOperationException($"Player input map must contain '{moveActionName}' and '{jumpActionName}' actions.");
            }
        }

        public void Enable()
        {
            // This guard keeps the jump handler from being subscribed twice.
            if (_isEnabled)
            {
                return;
            }

            _jumpAction.performed += HandleJumpPerformed;
            _playerActionMap.Enable();
            _isEnabled = true;
        }

        public void Disable()
        {
            if (!_isEnabled)
            {
                return;
            }

            _jumpAction.performed -= HandleJumpPerformed;

            _playerActionMap.Disable();
            // Pending requests are dropped here so that presses made before disabling do not fire
            // after re-enabling.
            _jumpRequested = false;
            _interactRequested = false;
            _attackRequested = false;
            _isEnabled = false;
        }

        public void UpdateInput()
        {
            Keyboard keyboard = Keyboard.current;
            Mouse mouse = Mouse.current;
            // Using |= holds a press until it is consumed. Interact and attack read the keyboard
            // and mouse directly instead of through the action map, so they do not need actions in
            // that map.
            _interactRequested |= keyboard != null && keyboard.eKey.wasPressedThisFrame;
            _attackRequested |= mouse != null && mouse.leftButton.wasPressedThisFrame;
        }

        public bool ConsumeInteractRequest()
        {
            // Each Consume method reads and then clears its flag, so it returns true at most once
            // per latched press.
            bool interactRequested = _interactRequested;
            _interactRequested = false;
            return interactRequested;
        }

        public bool ConsumeAttackRequest()
        {
            bool attackRequested = _attackRequested;
            _attackRequested = false;
            return attackRequested;
        }

        public bool ConsumeJumpRequest()
        {
            bool jumpRequested = _jumpRequested;
            _jumpRequested = false;
            return jumpRequested;
        }

        public void Dispose()
        {
            Disable();
            // Disable runs first, so the handler is unsubscribed and the map turned off before the
            // copy is destroyed.
            UnityEngine.Object.Destroy(_runtimeActions);
        }

        private void HandleJumpPerformed(InputAction.CallbackContext context)
        {
            // This flag is set from the Input System callback and cleared by ConsumeJumpRequest
            // during the presenter's fixed step.
            _jumpRequested = true;
        }
    }
}
