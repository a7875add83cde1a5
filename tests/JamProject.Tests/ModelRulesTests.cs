/*
 * Unit tests for the player and monster movement models and for the presenter that drives a
 * monster body from its model. The player tests feed a current velocity, an input direction, a
 * time step and a sprint flag, and check one integration step. The monster tests move the model
 * through Dormant, Pursuing, Retreating, Escaping and Hidden with SetThreatActive,
 * SetTargetAvailable and BeginEscape, then step positions with CalculateNextPosition. The
 * presenter tests build a real engine object and read back the Rigidbody2D velocity, the sprite
 * flip and the enabled flags that Tick sets.
 */
using JamProject.Features.Gameplay.Monster.Controller;
using JamProject.Features.Gameplay.Monster.Model;
using JamProject.Features.Gameplay.Monster.View;
using JamProject.Features.Gameplay.Player.Model;
using UnityEngine;
using Xunit;
using NVector2 = System.Numerics.Vector2;

namespace JamProject.Tests
{
    public sealed class ModelRulesTests : EngineTest
    {
        // Speed 5, acceleration 45, deceleration 55, jump 9, fall cap 20, sprint 1.5.
        private static PlayerMovementModel Player(float sprint = 1.5f) => new PlayerMovementModel(5f, 45f, 55f, 9f, 20f, sprint);

        [Fact]
        public void Player_AcceleratesTowardInputSpeedWithoutOvershootIncludingReversal()
        {
            PlayerMovementModel model = Player();

            // One step from rest gains acceleration times dt: 45 x 0.02 = 0.9.
            Assert.Equal(0.9f, model.CalculateHorizontalVelocity(0f, 1f, 0.02f, false), 4);
            // 4.5 + 0.9 would be 5.4, so the result is clamped to the target speed of 5.
            Assert.Equal(5f, model.CalculateHorizontalVelocity(4.5f, 1f, 0.02f, false), 4);
            // Reversing input moves by the acceleration step, not the deceleration step: 5 - 0.9 =
            // 4.1.
            Assert.Equal(4.1f, model.CalculateHorizontalVelocity(5f, -1f, 0.02f, false), 4);
        }

        [Fact]
        public void Player_DeceleratesToRestWithoutInput()
        {
            PlayerMovementModel model = Player();

            // With no input the deceleration step applies: 5 - 55 x 0.02 = 3.9.
            Assert.Equal(3.9f, model.CalculateHorizontalVelocity(5f, 0f, 0.02f, false), 4);
            // A step of 1.1 from -0.5 stops at zero instead of crossing to the other side.
            Assert.Equal(0f, model.CalculateHorizontalVelocity(-0.5f, 0f, 0.02f, false), 4);
        }

        [Fact]
        public void Player_SprintRaisesTargetSpeedAndNeverLowersIt()
        {
            // With dt 1 the acceleration step exceeds any target, so each result equals the target
            // speed itself: 5 x 1.5 = 7.5 when sprinting.
            Assert.Equal(7.5f, Player().CalculateHorizontalVelocity(0f, 1f, 1f, true), 4);
            Assert.Equal(5f, Player().CalculateHorizontalVelocity(0f, 1f, 1f, false), 4);
            // A sprint factor below 1 (0.5) still gives 5, so sprinting never brings the target
            // below the base speed.
            Assert.Equal(5f, Player(0.5f).CalculateHorizontalVelocity(0f, 1f, 1f, true), 4);
        }

        [Fact]
        public void Player_FallSpeedIsCappedButUpwardSpeedIsNot()
        {
            PlayerMovementModel model = Player();

            Assert.Equal(-20f, model.LimitFallSpeed(-25f));
            Assert.Equal(-12f, model.LimitFallSpeed(-12f));
            // Only negative velocities below -20 are clamped; upward velocity passes through
            // unchanged.
            Assert.Equal(25f, model.LimitFallSpeed(25f));
        }

        [Fact]
        public void Monster_PursuesOnlyWithThreatAndTargetAndStopsAtTarget()
        {
            var model = new MonsterModel(4f, 2f, 5f);
            // A threat alone does not start pursuit; a target must also be available.
            model.SetThreatActive(true);
            Assert.Equal(MonsterState.Dormant, model.State);

            model.SetTargetAvailable(true);
            Assert.Equal(MonsterState.Pursuing, model.State);
            // The first value, 4, acts as pursuit speed: 4 x 0.5 = 2 along x only, while y stays
            // at 1.
            Assert.Equal(new NVector2(2f, 1f), model.CalculateNextPosition(new NVector2(0f, 1f), new NVector2(10f, 0f), 0.5f));
            // The step of 2 toward -1 would overshoot, so the position stops on the target's x.
            Assert.Equal(new NVector2(-1f, 1f), model.CalculateNextPosition(new NVector2(0f, 1f), new NVector2(-1f, 0f), 0.5f));

            model.SetTargetAvailable(false);
            Assert.Equal(MonsterState.Dormant, model.State);
        }

        [Fact]
        public void Monster_RetreatsAwayUntilRetreatDistanceThenStaysDormant()
        {
            var model = new MonsterModel(4f, 2f, 5f);
            model.SetTargetAvailable(true);
            model.SetThreatActive(true);
            // Switching the threat off after pursuit began gives Retreating rather than Dormant.
            model.SetThreatActive(false);
            Assert.Equal(MonsterState.Retreating, model.State);

            // Retreat moves away from the target at the second value, 2: 8 - 2 x 0.5 = 7.
            NVector2 position = model.CalculateNextPosition(new NVector2(8f, 0f), new NVector2(10f, 0f), 0.5f);
            Assert.Equal(7f, position.X);
            Assert.Equal(MonsterState.Retreating, model.State);

            // A step of 10 would reach -3, but retreat stops 5 from the target at 10, giving x 5
            // and then Dormant.
            position = model.CalculateNextPosition(position, new NVector2(10f, 0f), 5f);
            Assert.Equal(5f, position.X);
            Assert.Equal(MonsterState.Dormant, model.State);
            Assert.Equal(position, model.CalculateNextPosition(position, new NVector2(10f, 0f), 1f));
        }

        [Fact]
        public void Monster_EscapesFromOriginToHiddenAndHiddenNeverLeaves()
        {
            var model = new MonsterModel(4f, 2f, 5f);
            model.SetTargetAvailable(true);
            model.SetThreatActive(true);
            // The escape starts from the origin (0, 0) and ends 3 away from it.
            model.BeginEscape(new NVector2(0f, 0f), 3f);
            Assert.Equal(MonsterState.Escaping, model.State);

            // The escape moves left at 2 x 0.5 = 1, away from both the origin and the target at 5.
            NVector2 position = model.CalculateNextPosition(new NVector2(-1f, 0f), new NVector2(5f, 0f), 0.5f);
            Assert.Equal(-2f, position.X);
            // A step of 2 would reach -4 but stops at -3, three from the origin, and the state
            // turns Hidden.
            position = model.CalculateNextPosition(position, new NVector2(5f, 0f), 1f);
            Assert.Equal(-3f, position.X);
            Assert.Equal(MonsterState.Hidden, model.State);

            // Once Hidden, target and threat changes do not change the state, and the position
            // stays put.
            model.SetTargetAvailable(false);
            model.SetTargetAvailable(true);
            model.SetThreatActive(true);
            Assert.Equal(MonsterState.Hidden, model.State);
            Assert.Equal(position, model.CalculateNextPosition(position, new NVector2(5f, 0f), 1f));
        }

        /// <summary>
        /// Builds a monster whose model pursues at 5, with a sprite child, and returns the parts
        /// the presenter writes to.
        /// </summary>
        private static (MonsterPresenter Presenter, Rigidbody2D Body, SpriteRenderer Sprite, Collider2D Collider) Monster()
        {
            GameObject monster, sprite;
            // Both objects are built in one EngineHost.DeferWake scope, which ends only after the
            // sprite is parented under the monster.
            using (EngineHost.DeferWake())
            {
                monster = new GameObject("Monster", typeof(MonsterMovementView));
                sprite = new GameObject("Sprite", typeof(SpriteRenderer));
                sprite.transform.SetParent(monster.transform, false);
            }

            // Only MonsterMovementView was added, so the Rigidbody2D and Collider2D read here come
            // with that view.
            var body = monster.GetComponent<Rigidbody2D>();
            // Gravity is zeroed so the body's velocity is only what the presenter sets.
            body.gravityScale = 0f;
            var presenter = new MonsterPresenter(new MonsterModel(5f, 2f, 4f), monster.GetComponent<MonsterMovementView>());
            return (presenter, body, sprite.GetComponent<SpriteRenderer>(), monster.GetComponent<Collider2D>());
        }

        [Fact]
        public void Presenter_DrivesBodyVelocityAndFacingTowardTargetOnlyWhilePursuing()
        {
            var (presenter, body, sprite, _) = Monster();
            presenter.SetTarget(-10f, 0f);
            presenter.SetThreatActive(true);
            presenter.Tick(0.02f);
            // The presenter writes the model's pursuit speed of 5 as velocity, with the sign
            // toward the target, and flips the sprite for leftward motion.
            Assert.Equal(-5f, body.linearVelocity.x, 3);
            Assert.True(sprite.flipX);

            presenter.SetTarget(10f, 0f);
            presenter.Tick(0.02f);
            Assert.Equal(5f, body.linearVelocity.x, 3);
            Assert.False(sprite.flipX);

            presenter.ClearTarget();
            presenter.Tick(0.02f);
            // Without a target the model is Dormant and the body is stopped.
            Assert.Equal(0f, body.linearVelocity.x);
        }

        [Fact]
        public void Presenter_HidesSpriteAndColliderOnceEscapeEndsHidden()
        {
            var (presenter, body, sprite, collider) = Monster();
            presenter.SetTarget(10f, 0f);
            presenter.SetThreatActive(true);
            // The escape starts from x -1 and ends 3 away, at x 2.
            presenter.BeginEscape(-1f, 0f, 3f);
            presenter.Tick(0.25f);
            // The velocity is the escape speed of 2, rightward, away from the escape origin.
            Assert.Equal(2f, body.linearVelocity.x, 3);
            Assert.True(sprite.enabled && collider.enabled);

            // Moved to 1.5, the next tick of 0.25 at speed 2 reaches 2.0, three from -1, so the
            // model turns Hidden and the presenter disables sprite and collider and stops the
            // body.
            body.position = new Vector2(1.5f, 0f);
            presenter.Tick(0.25f);
            Assert.False(sprite.enabled);
            Assert.False(collider.enabled);
            Assert.Equal(0f, body.linearVelocity.x);
        }
    }
}
