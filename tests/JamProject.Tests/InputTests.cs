/*
 * Exercises PlayerInputReader against the input actions file read from the test binaries' folder,
 * pressing simulated keys and mouse buttons through HostInput and stepping the engine. The tests
 * fix the reader's contract: held directions and sprint are read as levels on each poll, jump,
 * interact and attack become one-shot requests that only a Consume call clears, Disable drops
 * pending requests, and a missing action map is refused at construction.
 */
using System;
using System.IO;
using JamProject.Features.Gameplay.Player.Services;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

namespace JamProject.Tests
{
    public sealed class InputTests : EngineTest
    {
        private static InputActionAsset ShippedAsset() => InputActionAsset.FromJson(File.ReadAllText(
            Path.Combine(AppContext.BaseDirectory, "Gameplay/Player/Input/PlayerControls.inputactions")));

        private static PlayerInputReader EnabledReader()
        {
            // The map and the Move, Jump and Sprint actions are named here, and a wrong map name
            // already throws in the constructor, before Enable.
            var reader = new PlayerInputReader(ShippedAsset(), "Player", "Move", "Jump", "Sprint");
            reader.Enable();
            return reader;
        }

        // One frame as the player's bootstrap runs it: the input update, then the reader's poll.
        private static void Frame(PlayerInputReader reader)
        {
            EngineHost.Step();
            reader.UpdateInput();
        }

        [Fact]
        public void HeldKeys_MoveRightAsPlusOneAndSprintWhileShiftIsHeld()
        {
            PlayerInputReader reader = EnabledReader();
            HostInput.SetKey("d", true);
            Frame(reader);
            Assert.Equal(1f, reader.HorizontalInput);
            Assert.False(reader.IsSprinting);

            HostInput.SetKey("leftShift", true);
            Frame(reader);
            Assert.True(reader.IsSprinting);
        }

        [Fact]
        public void Jump_IsLatchedOncePerPressAndConsumedOnce()
        {
            PlayerInputReader reader = EnabledReader();
            // The key stays down over both frames, yet only one request results.
            HostInput.SetKey("space", true);
            Frame(reader);
            Frame(reader);

            Assert.True(reader.ConsumeJumpRequest());
            Assert.False(reader.ConsumeJumpRequest());
            // Holding the key is not a new press.
            Frame(reader);
            Assert.False(reader.ConsumeJumpRequest());
        }

        [Fact]
        public void InteractAndAttack_StayLatchedAfterReleaseUntilConsumed()
        {
            // Pressed for one frame, then released for two: the requests survive the release.
            PlayerInputReader reader = EnabledReader();
            HostInput.SetKey("e", true);
            HostInput.SetMouseButton(true);
            Frame(reader);
            HostInput.SetKey("e", false);
            HostInput.SetMouseButton(false);
            Frame(reader);
            Frame(reader);

            // Each request is cleared by its own Consume call, independently of the other.
            Assert.True(reader.ConsumeInteractRequest());
            Assert.True(reader.ConsumeAttackRequest());
            Assert.False(reader.ConsumeInteractRequest());
            Assert.False(reader.ConsumeAttackRequest());
        }

        [Fact]
        public void Disable_ForgetsPendingRequests()
        {
            PlayerInputReader reader = EnabledReader();
            HostInput.SetKey("space", true);
            HostInput.SetKey("e", true);
            HostInput.SetMouseButton(true);
            Frame(reader);

            // A Disable between the press and the Consume calls leaves nothing to consume, even
            // with the keys still down after Enable.
            reader.Disable();
            reader.Enable();

            Assert.False(reader.ConsumeJumpRequest());
            Assert.False(reader.ConsumeInteractRequest());
            Assert.False(reader.ConsumeAttackRequest());
        }

        [Fact]
        public void MissingActionMap_ThrowsInvalidOperation()
        {
            var error = Assert.Throws<InvalidOperationException>(
                () => new PlayerInputReader(ShippedAsset(), "Vehicle", "Move", "Jump", "Sprint"));
            Assert.Contains("Vehicle", error.Message);
        }
    }
}
