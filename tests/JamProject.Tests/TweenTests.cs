/*
 * Tests for time-driven visual and audio effects: the main menu backdrop's fade, beam sweep, moon
 * texture and music fade, and the player view's run squash. The backdrop tests set Time.timeScale
 * to 0, so only unscaled time moves the fades and sweep. They check alphas at chosen points in the
 * sweep cycle, and read private fields for the canvas groups, runtime textures and music source.
 * The player view tests put a player on the ground, hold its velocity each frame, and watch the
 * scale of the visual child or sprite.
 */
using System.Collections.Generic;
using System.Linq;
using JamProject.Features.Gameplay.Player.View;
using JamProject.Features.UI.Menu;
using UnityEngine;
using Xunit;

namespace JamProject.Tests
{
    public sealed class TweenTests : EngineTest
    {
        private static MainMenuBackdropView Backdrop()
        {
            var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
            var view = new GameObject("Main Menu", typeof(MainMenuBackdropView)).GetComponent<MainMenuBackdropView>();
            // A 30-second mono clip: 44100 × 30 samples at 44100 Hz.
            view.Initialize(canvas.transform, AudioClip.Create("menu music", 44100 * 30, 1, 44100, false), 0.8f);
            return view;
        }

        [Fact]
        public void Reveal_FadesBackdropInOnUnscaledTime()
        {
            MainMenuBackdropView view = Backdrop();
            CanvasGroup backdrop = Get<CanvasGroup>(view, "_canvasGroup");
            // With time scale 0, scaled time stands still, so any motion below comes from unscaled
            // time.
            Time.timeScale = 0f;

            view.Reveal(1f);
            EngineHost.RunSeconds(0.5f);
            // Halfway through a 1 s fade the alpha sits in the middle band; after 1.1 s in total
            // it is fully opaque.
            Assert.InRange(backdrop.alpha, 0.3f, 0.7f);
            EngineHost.RunSeconds(0.6f);

            Assert.Equal(1f, backdrop.alpha);
        }

        [Fact]
        public void Reveal_BeamSweepKeepsLoopingOnUnscaledTime()
        {
            MainMenuBackdropView view = Backdrop();
            CanvasGroup left = Get<CanvasGroup>(view, "_leftBeamGroup");
            CanvasGroup right = Get<CanvasGroup>(view, "_rightBeamGroup");
            Time.timeScale = 0f;

            // One 7 s cycle: left fades out over 2.8 s, hold 0.7 s, fades back over 2.8 s, hold 0.7 s.
            view.Reveal(1f);
            // At 3.2 s the left beam finished fading at 2.8 s and holds until 3.5 s, while the
            // right beam shows the opposite value, 0.6.
            EngineHost.RunSeconds(3.2f);
            AssertAlphas(0f, 0.6f, left, right);
            // At 6.6 s the fade back has ended at 6.3 s and the hold runs to 7 s, so the beams
            // have swapped.
            EngineHost.RunSeconds(3.4f);
            AssertAlphas(0.6f, 0f, left, right);
            // At 8.0 s, one second into the next cycle's fade-out, the left beam is partway down.
            EngineHost.RunSeconds(1.4f);
            Assert.InRange(left.alpha, 0.3f, 0.59f);
            // At 10.2 s the second cycle is in its hold from 9.8 s, the same state as at 3.2 s.
            EngineHost.RunSeconds(2.2f);
            AssertAlphas(0f, 0.6f, left, right);
        }

        [Fact]
        public void Reveal_AgainOrAfterDestroy_LeavesNoSweepRunning()
        {
            MainMenuBackdropView view = Backdrop();
            CanvasGroup left = Get<CanvasGroup>(view, "_leftBeamGroup");
            CanvasGroup right = Get<CanvasGroup>(view, "_rightBeamGroup");

            // The second Reveal restarts the sweep; in its hold no earlier sweep moves the beams.
            view.Reveal(1f);
            EngineHost.RunSeconds(1.4f);
            // Restarted at 1.4 s, the new sweep is in its hold 3.2 s later; the first sweep would
            // then be 4.6 s in and fading the left beam back up.
            view.Reveal(1f);
            EngineHost.RunSeconds(3.2f);
            AssertAlphas(0f, 0.6f, left, right);

            // Only the component is destroyed; one more second would move a surviving sweep into
            // its fade back, so unchanged alphas show it stopped.
            Object.Destroy(view);
            EngineHost.RunSeconds(1f);
            AssertAlphas(0f, 0.6f, left, right);
        }

        [Fact]
        public void Initialize_MoonIsOpaqueInsideItsRimAndClearBeyondIt()
        {
            MainMenuBackdropView view = Backdrop();
            // The moon is found as the 128×128 texture among the runtime textures.
            Texture2D moon = Get<List<Texture2D>>(view, "_runtimeTextures").First(texture => texture.width == 128 && texture.height == 128);
            Color[] pixels = Get<Color[]>(moon, "_pixels");

            // Index 64×128+64 is the centre pixel, row 64, column 64, and index 0 is a corner.
            Assert.Equal(1f, pixels[64 * 128 + 64].a);
            Assert.Equal(0f, pixels[0].a);
        }

        private static void AssertAlphas(float left, float right, CanvasGroup leftGroup, CanvasGroup rightGroup)
        {
            Assert.Equal(left, leftGroup.alpha, 3);
            Assert.Equal(right, rightGroup.alpha, 3);
        }

        [Fact]
        public void FadeOutMusic_BringsMusicToSilenceThenStopsIt()
        {
            MainMenuBackdropView view = Backdrop();
            AudioSource music = Get<AudioSource>(view, "_musicSource");
            // A short reveal is enough to start the music.
            view.Reveal(0.1f);
            Assert.True(music.isPlaying);

            view.FadeOutMusic(1f);
            EngineHost.RunSeconds(0.5f);
            // Halfway through the 1 s fade the volume is in the middle band and the source still
            // plays; after 1.1 s it is silent and stopped.
            Assert.InRange(music.volume, 0.2f, 0.6f);
            Assert.True(music.isPlaying);
            EngineHost.RunSeconds(0.6f);

            Assert.Equal(0f, music.volume);
            Assert.False(music.isPlaying);
        }

        // A player on the ground with a sprite child, handed to its view as the visual root or only
        // as the sprite renderer.
        private static GameObject PlayerOnGround(bool asVisualRoot, out GameObject child)
        {
            using (EngineHost.DeferWake())
            {
                // The ground box is centred at 0 and 1 high, so its top is at 0.5; the player at
                // 1.01 starts just above it.
                new GameObject("Ground", typeof(BoxCollider2D)).GetComponent<BoxCollider2D>().size = new Vector2(200f, 1f);
                var player = new GameObject("Player", typeof(PlayerMovementView));
                player.transform.position = new Vector3(0f, 1.01f, 0f);
                child = new GameObject("Visual", typeof(SpriteRenderer));
                child.transform.SetParent(player.transform, false);
                var view = player.GetComponent<PlayerMovementView>();
                if (asVisualRoot)
                {
                    Set(view, "_visualRoot", child.transform);
                }
                else
                {
                    Set(view, "_spriteRenderer", child.GetComponent<SpriteRenderer>());
                }

                // Returning inside the using block still disposes the DeferWake scope, so the
                // objects wake as the method returns.
                return player;
            }
        }

        [Fact]
        public void PlayerView_LoopsSquashWhileRunningAndReturnsToBaseScaleWhenIdle()
        {
            GameObject player = PlayerOnGround(true, out GameObject visual);
            var body = player.GetComponent<Rigidbody2D>();
            // Half a second on the ground at rest leaves the visual at its base scale.
            EngineHost.RunSeconds(0.5f);
            Assert.Equal(Vector3.one, visual.transform.localScale);

            // The starting min and max sit outside any expected scale, so the first sample
            // replaces both.
            float min = 2f, max = 0f;
            for (int frame = 0; frame < 120; frame++)
            {
                // Velocity is rewritten before every step so the body keeps running at 3 whatever
                // else acts on it.
                body.linearVelocity = new Vector2(3f, body.linearVelocity.y);
                EngineHost.Step();
                float x = visual.transform.localScale.x;
                // Only the second 60 frames are measured, so the loop must still be running after
                // the first.
                if (frame >= 60)
                {
                    min = Mathf.Min(min, x);
                    max = Mathf.Max(max, x);
                }
            }

            // Run squash 0.07 yoyos between the base width 1 and 1.07, also in the second second.
            Assert.InRange(min, 0.999f, 1.01f);
            Assert.InRange(max, 1.06f, 1.0701f);

            // With velocity zero the squash must end and the scale return exactly to one.
            body.linearVelocity = Vector2.zero;
            EngineHost.RunSeconds(0.5f);
            Assert.Equal(Vector3.one, visual.transform.localScale);
        }

        [Fact]
        public void PlayerView_SpriteDirectlyUnderPlayerWithoutVisualRoot_SquashesTheSpriteNotThePlayer()
        {
            GameObject player = PlayerOnGround(false, out GameObject sprite);
            var body = player.GetComponent<Rigidbody2D>();
            float max = 0f;
            for (int frame = 0; frame < 90; frame++)
            {
                body.linearVelocity = new Vector2(3f, body.linearVelocity.y);
                EngineHost.Step();
                max = Mathf.Max(max, sprite.transform.localScale.x);
                // The player root keeps scale one on every frame, so the squash lands only on the
                // sprite handed to the view.
                Assert.Equal(Vector3.one, player.transform.localScale);
            }

            Assert.True(max > 1.05f);
        }
    }
}
