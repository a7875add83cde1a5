/*
 * Integration tests that run real physics frames through EngineHost with the player and monster
 * bootstraps fed serialized fields by reflection. Helpers build a wide ground box, a player with
 * its config, view and input actions, and a monster with a sprite child; each test creates its
 * scene inside DeferWake and then advances time. Keys are pressed through HostInput for one step,
 * and results are read from Rigidbody2D state, bootstrap properties, private fields or objects
 * that appear in the scene. The cases cover landing and jumping, the fall cap, crowbar pickup,
 * torch safety, monster contact and platform pass-through.
 */
using System;
using System.IO;
using JamProject.Features.Gameplay.Monster.Bootstrap;
using JamProject.Features.Gameplay.Monster.Config;
using JamProject.Features.Gameplay.Monster.View;
using JamProject.Features.Gameplay.Player.Bootstrap;
using JamProject.Features.Gameplay.Player.Config;
using JamProject.Features.Gameplay.Player.View;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

namespace JamProject.Tests
{
    public sealed class PhysicsTests : EngineTest
    {
        // The ground's top is at y 0; the player's capsule is 1 high, so it stands at y 0.5.
        private static void Ground()
        {
            // A 200-wide box, so no test walks off its ends.
            var ground = new GameObject("Ground", typeof(BoxCollider2D));
            ground.transform.position = new Vector3(0f, -0.5f, 0f);
            ground.GetComponent<BoxCollider2D>().size = new Vector2(200f, 1f);
        }

        private static PlayerBootstrap Player(float x, float y)
        {
            var player = new GameObject("Player", typeof(PlayerMovementView));
            player.transform.position = new Vector3(x, y, 0f);
            var bootstrap = player.AddComponent<PlayerBootstrap>();
            // Set writes each serialized field by name, as the Inspector would, before the
            // bootstrap wakes.
            Set(bootstrap, "_movementConfig", ScriptableObject.CreateInstance<PlayerMovementConfig>());
            Set(bootstrap, "_movementView", player.GetComponent<PlayerMovementView>());
            // The input actions are read from a file copied beside the test binaries.
            Set(bootstrap, "_inputActions", InputActionAsset.FromJson(File.ReadAllText(
                Path.Combine(AppContext.BaseDirectory, "Gameplay/Player/Input/PlayerControls.inputactions"))));
            return bootstrap;
        }

        private static MonsterBootstrap Monster(float x)
        {
            var monster = new GameObject("Monster", typeof(MonsterMovementView));
            // y 0.5 matches the player's standing height on the ground.
            monster.transform.position = new Vector3(x, 0.5f, 0f);
            new GameObject("Sprite", typeof(SpriteRenderer)).transform.SetParent(monster.transform, false);
            var bootstrap = monster.AddComponent<MonsterBootstrap>();
            Set(bootstrap, "_config", ScriptableObject.CreateInstance<MonsterConfig>());
            Set(bootstrap, "_view", monster.GetComponent<MonsterMovementView>());
            return bootstrap;
        }

        // Three frames hold at least two fixed steps.
        private static void Settle() => EngineHost.RunSeconds(0.05f);

        /// <summary>
        /// The key is down for exactly one engine step and then released; Settle lets the fixed
        /// steps that follow pick up what the press started.
        /// </summary>
        private static void Press(string key)
        {
            HostInput.SetKey(key, true);
            EngineHost.Step();
            HostInput.SetKey(key, false);
            Settle();
        }

        [Fact]
        public void Player_LandsOnBoxAndJumpsOnlyWhenGrounded()
        {
            PlayerBootstrap player;
            using (EngineHost.DeferWake())
            {
                Ground();
                player = Player(0f, 3f);
            }

            var body = player.GetComponent<Rigidbody2D>();
            // After one step the player, placed at y 3, is still in the air.
            EngineHost.Step();
            Assert.False(player.IsGrounded);
            // A jump pressed while airborne is ignored, so the body keeps falling.
            Press("space");
            Assert.True(body.linearVelocity.y < 0f);

            EngineHost.RunSeconds(1.5f);
            Assert.True(player.IsGrounded);
            // Standing height is 0.5: the ground top at 0 plus half of the 1-high capsule.
            Assert.Equal(0.5f, player.transform.position.y, 2);

            Press("space");
            // Once grounded, the same key gives an upward velocity above 5.
            Assert.True(body.linearVelocity.y > 5f);
            EngineHost.RunSeconds(0.2f);
            Assert.False(player.IsGrounded);
            Assert.True(player.transform.position.y > 1.5f);
        }

        [Fact]
        public void Player_FallSpeedIsCapped()
        {
            PlayerBootstrap player;
            using (EngineHost.DeferWake())
            {
                // No ground is built, so the player falls for the whole run.
                player = Player(0f, 100f);
            }

            // At about 29.4 units/s² of gravity, 20 is passed after roughly 0.7 s, well within 1.5
            // s.
            EngineHost.RunSeconds(1.5f);

            // Capped at 20 by the presenter, then one fixed step of gravity (3 x 9.81 x 0.02).
            Assert.InRange(player.GetComponent<Rigidbody2D>().linearVelocity.y, -20.6f, -20f);
        }

        [Fact]
        public void CrowbarTrigger_TellsPlayerItIsNearAndForgetsItOnExit()
        {
            PlayerBootstrap player;
            GameObject crowbar;
            using (EngineHost.DeferWake())
            {
                Ground();
                player = Player(0f, 0.5f);
                // CircleCollider2D comes with CrowbarPickup and is made a trigger so the player
                // overlaps it rather than colliding.
                crowbar = new GameObject("Crowbar", typeof(CrowbarPickup));
                crowbar.transform.position = new Vector3(4f, 0.5f, 0f);
                crowbar.GetComponent<CircleCollider2D>().isTrigger = true;
            }

            Settle();
            // Moving onto the crowbar and then away again enters and exits its trigger.
            player.transform.position = new Vector3(4f, 0.5f, 0f);
            Settle();
            player.transform.position = new Vector3(-4f, 0.5f, 0f);
            Settle();
            // After the exit the press finds no crowbar nearby and nothing is picked up.
            Press("e");
            Assert.False(player.HasCrowbar);

            player.transform.position = new Vector3(4f, 0.5f, 0f);
            Settle();
            Press("e");
            Assert.True(player.HasCrowbar);
            // Unity's overloaded == makes a destroyed object compare equal to null, so this checks
            // that pickup destroyed the crowbar.
            Assert.True(crowbar == null);
        }

        [Fact]
        public void Torch_MakesPlayerSafeOnEntryAndUnsafeOnExit()
        {
            PlayerBootstrap player;
            MonsterBootstrap monster;
            using (EngineHost.DeferWake())
            {
                Ground();
                player = Player(0f, 0.5f);
                // The monster is at -20, far from the player and the torch, so contact plays no
                // part.
                monster = Monster(-20f);
                new GameObject("Torch", typeof(TorchBootstrap)).transform.position = new Vector3(10f, 0.5f, 0f);
            }

            Settle();
            // The torch's trigger writes the player's safety into this monster field: false before
            // entry, true inside, false again after exit.
            Assert.False(Get<bool>(monster, "_playerIsSafe"));
            player.transform.position = new Vector3(10f, 0.5f, 0f);
            Settle();
            Assert.True(Get<bool>(monster, "_playerIsSafe"));
            player.transform.position = new Vector3(0f, 0.5f, 0f);
            Settle();
            Assert.False(Get<bool>(monster, "_playerIsSafe"));
        }

        [Fact]
        public void MonsterTouchingPlayer_StartsDeathOnlyWhilePlayerIsUnsafe()
        {
            PlayerBootstrap player;
            MonsterBootstrap monster;
            using (EngineHost.DeferWake())
            {
                Ground();
                player = Player(0f, 0.5f);
                // The monster at 0.5 overlaps the player at 0 from the start.
                monster = Monster(0.5f);
            }

            var playerBody = player.GetComponent<Rigidbody2D>();
            monster.SetPlayerSafe(true);
            EngineHost.RunSeconds(0.5f);
            Assert.True(playerBody.simulated);
            // While safe, half a second of contact leaves the player simulated and no Canvas is
            // created.
            Assert.Null(UnityEngine.Object.FindFirstObjectByType<Canvas>());

            monster.SetPlayerSafe(false);
            Settle();
            // Once unsafe, contact turns off the player's body simulation and a Canvas appears.
            Assert.False(playerBody.simulated);
            Assert.NotNull(UnityEngine.Object.FindFirstObjectByType<Canvas>());
        }

        [Fact]
        public void IgnoreCollisionsWithPlatforms_LetsMonsterPassGroupAndPassThroughLayer()
        {
            MonsterBootstrap monster;
            using (EngineHost.DeferWake())
            {
                Ground();
                var barrier = new GameObject("Barrier", typeof(BoxCollider2D));
                // The barrier is parented under a group object with this exact name, and the wall
                // is put on the MonsterPassThrough layer, so each blocker is set up for a
                // different pass rule.
                barrier.transform.SetParent(new GameObject("14 - CHOICE 1 - UP IS CORRECT").transform, false);
                barrier.transform.position = new Vector3(3f, 0.5f, 0f);
                var wall = new GameObject("Wall", typeof(BoxCollider2D));
                wall.transform.position = new Vector3(5f, 0.5f, 0f);
                wall.layer = LayerMask.NameToLayer("MonsterPassThrough");
                var target = new GameObject("Target");
                target.transform.position = new Vector3(8f, 0.5f, 0f);
                monster = Monster(0f);
                monster.SetTarget(target.transform);
            }

            // Pass-through is set up before pursuit starts, so the monster's path to x 8 crosses
            // the barrier at 3 and the wall at 5.
            monster.IgnoreCollisionsWithPlatforms();
            monster.SetThreatActive(true);
            EngineHost.RunSeconds(2f);

            // Reaching x 8 within 2 s shows neither blocker stopped the monster.
            Assert.Equal(8f, monster.transform.position.x, 1);
        }
    }
}
