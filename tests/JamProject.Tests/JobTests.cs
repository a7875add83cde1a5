/*
 * Plays the example end to end: each test starts the game as the example does, advances time
 * through EngineHost, feeds keys, pointer and clicks through HostInput and HostUI, and asserts on
 * what a player could perceive, such as visible texts, reachable buttons, shown sprites, sounding
 * audio sources and positions. The helpers stack, StartGame under ReachMenu under EnterLevel, with
 * TriggerChase played inside a level, so their fixed waits carry the game's timings and must move
 * with them. An EngineHost.Reset inside a test starts a second run.
 */
using System.Collections.Generic;
using System.Linq;
using JamProject.Example;
using JamProject.Features.Audio.Settings.View;
using JamProject.Features.Gameplay.Monster.Bootstrap;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace JamProject.Tests
{
    // One test a job of the design's list, played through the example's scenes as a player would.
    public sealed class JobTests : EngineTest
    {
        /// <summary>
        /// Compared by equality with whole visible strings, so each must be a Text's entire
        /// content; Warning marks the first screen, Defeat the panel shown after being caught.
        /// </summary>
        private const string Warning = "ДОРОГОЙ ИГРОК";
        private const string Defeat = "Свет погас";
        /// <summary>
        /// Height Place uses to stand the player on the ledge near x 24; the camera tests expect
        /// the camera 1.8 above it.
        /// </summary>
        private const float OnLedge = 1.7f;
        /// <summary>
        /// Box centres; the tests walk to their x before hitting, and from x 4 Box1 is out of
        /// reach.
        /// </summary>
        private static readonly Vector3 Box1 = new Vector3(8f, 0.5f, 0f);
        private static readonly Vector3 Box2 = new Vector3(10f, 0.5f, 0f);

        private static void Wait(float seconds) => EngineHost.RunSeconds(seconds);

        /// <summary>
        /// HostUI.Click and Slide give null on success; any other value fails the test and shows in
        /// the assertion message.
        /// </summary>
        private static void Click(string path) => Assert.Null(HostUI.Click(path));

        private static void Slide(string path, float value) => Assert.Null(HostUI.Slide(path, value));

        private static List<string> Texts() => HostUI.VisibleTexts().Select(text => text.text).ToList();

        /// <summary>
        /// Names of buttons the player can reach now, in HostUI's order, which Assert.Equal on
        /// arrays checks; an empty list means no button answers yet.
        /// </summary>
        private static List<string> Buttons() => HostUI.Reachable().OfType<Button>().Select(button => button.name).ToList();

        private static string Scene => SceneManager.GetActiveScene().name;

        // The source with this clip, only when it is heard now unless asked otherwise.
        private static AudioSource Sound(string clip, bool playing = true) =>
            Object.FindObjectsByType<AudioSource>(FindObjectsSortMode.InstanceID)
                .FirstOrDefault(source => source.clip != null && source.clip.name == clip && (source.isPlaying || !playing));

        /// <summary>
        /// True while any active source still lists a one-shot of this clip, so it is checked right
        /// after the step that fired it.
        /// </summary>
        private static bool OneShot(string clip) =>
            Object.FindObjectsByType<AudioSource>(FindObjectsSortMode.InstanceID)
                .Any(source => source.isActiveAndEnabled && source.PlayingOneShots.Any(shot => shot.Clip.name == clip));

        // The world sprite of that name as the player sees it, or null when it isn't shown.
        private static SpriteRenderer Shown(string name) =>
            Object.FindObjectsByType<SpriteRenderer>(FindObjectsSortMode.InstanceID)
                .FirstOrDefault(sprite => sprite.name == name && sprite.enabled && sprite.sprite != null && sprite.color.a > 0f);

        /// <summary>
        /// Strict bounds: a point exactly on the viewport's edge counts as off screen, and only the
        /// transform's position is tested, not the sprite's extent.
        /// </summary>
        private static bool OnScreen(Component thing)
        {
            Vector3 point = Camera.main.WorldToViewportPoint(thing.transform.position);
            return point.x > 0f && point.x < 1f && point.y > 0f && point.y < 1f;
        }

        private static Transform Player => GameObject.FindGameObjectWithTag("Player").transform;

        private static float PlayerX => Player.position.x;

        private static float MonsterX => Shown("Monster Sprite").transform.position.x;

        // Skips ahead: puts the player down there, at rest (y 0.7 stands on the ground).
        private static void Place(float x, float y = 0.7f)
        {
            // The rigidbody is moved and its velocity zeroed so that no earlier run or fall
            // carries on; the 0.1 s wait lets physics settle the player there.
            Rigidbody2D body = Player.GetComponent<Rigidbody2D>();
            body.position = new Vector2(x, y);
            body.linearVelocity = Vector2.zero;
            Wait(0.1f);
        }

        // Runs frames until the condition holds or the time is up; says whether it holds.
        private static bool WaitFor(System.Func<bool> condition, float seconds)
        {
            // The budget counts 60 steps per second: WaitFor(c, 4f) runs at most 240 steps, and
            // the condition is tested once more after the last.
            for (int frame = 0; frame < seconds * 60f && !condition(); frame++)
            {
                EngineHost.Step();
            }

            return condition();
        }

        private static void Press(string key)
        {
            HostInput.SetKey(key, true);
            EngineHost.Step();
            HostInput.SetKey(key, false);
            EngineHost.Step();
        }

        private static void Hold(string key, float seconds)
        {
            // No step follows the release, so the next wait or step is the first to see the key
            // up.
            HostInput.SetKey(key, true);
            Wait(seconds);
            HostInput.SetKey(key, false);
        }

        // Holds d or a until the player is there or stops moving (a box, locked controls).
        private static void WalkTo(float x)
        {
            // The direction is fixed at the start, so the loop stops on reaching or passing x and
            // may end slightly past it.
            string key = x > PlayerX ? "d" : "a";
            HostInput.SetKey(key, true);
            float last = PlayerX;
            // At most 900 steps, 15 s at 60 a second; every tenth step, having moved less than
            // 0.01 since the last check counts as stuck and ends the walk.
            for (int frame = 1; frame < 900 && (key == "d" ? PlayerX < x : PlayerX > x); frame++)
            {
                EngineHost.Step();
                if (frame % 10 == 0)
                {
                    if (Mathf.Abs(PlayerX - last) < 0.01f)
                    {
                        break;
                    }

                    last = PlayerX;
                }
            }

            HostInput.SetKey(key, false);
            // Releasing and waiting 0.3 s lets the player come to rest before the caller measures.
            Wait(0.3f);
        }

        /// <summary>
        /// Converted through the main camera at call time; if the camera moves afterwards the
        /// pointer stays at the same screen point, not on that world point.
        /// </summary>
        private static void PointAt(Vector3 world) => HostInput.SetMousePosition(Camera.main.WorldToScreenPoint(world));

        private static void ClickAt(Vector3 world)
        {
            PointAt(world);
            HostInput.SetMouseButton(true);
            EngineHost.Step();
            HostInput.SetMouseButton(false);
            EngineHost.Step();
        }

        // As the example starts: the scenes, the editor's generator once, then scene 0.
        private static void StartGame(bool cursorCamera = false)
        {
            // The flag selects the level camera that shifts toward the pointer, as Job07 shows;
            // the generator must report success before scene 0 loads.
            Program.RegisterScenes(cursorCamera);
            Assert.True(Program.RunSettingsSystemGenerator());
            EngineHost.LoadScene(0);
        }

        // Through the warning and the menu intro, until the menu's buttons answer.
        private static void ReachMenu(bool cursorCamera = false)
        {
            StartGame(cursorCamera);
            // Per Job01, the Understood button answers by 7.5 s and the menu's buttons 6.5 s after
            // it is clicked.
            Wait(7.5f);
            Click("Understood Button");
            Wait(6.5f);
        }

        // Play, then No to the story.
        private static void EnterLevel(bool cursorCamera = false)
        {
            ReachMenu(cursorCamera);
            Click("Play Button");
            // Per Job05 the story question shows 0.6 s after Play, and answering No loads
            // SampleScene within 2 s.
            Wait(0.6f);
            Click("Story Choice No Button");
            Wait(2f);
            Assert.Equal("SampleScene", Scene);
        }

        /// <summary>
        /// Each ClickAt is one swing; three swings in reach break a box, per Job09.
        /// </summary>
        private static void Hit(Vector3 box, int times)
        {
            for (int hit = 0; hit < times; hit++)
            {
                ClickAt(box);
            }
        }

        // Takes the crowbar, breaks both boxes from beside them, and walks into the chase trigger,
        // where the controls lock.
        private static void TriggerChase()
        {
            // x 4 is the crowbar pickup, x 8 and 10 put the player in reach of each box, and the
            // walk toward 17 ends where the locked controls stop the player.
            WalkTo(4f);
            Press("e");
            WalkTo(8f);
            Hit(Box1, 3);
            WalkTo(10f);
            Hit(Box2, 3);
            WalkTo(17f);
        }

        private static void OpenSettings()
        {
            Click("Settings Button");
            Wait(0.5f);
        }

        [Fact]
        public void Job01_WarningThenMenu_ButtonsUnlockOnlyAfterIntro()
        {
            // Timeline from scene 0: at 1.5 s the warning shows with its noise loop and nothing
            // answers; by 7.5 s only the Understood button does.
            StartGame();
            Wait(1.5f);
            Assert.Contains(Warning, Texts());
            Assert.NotNull(Sound("white noise"));
            Assert.Empty(Buttons());

            Wait(6f);
            Assert.Equal(new[] { "Understood Button" }, Buttons());
            Click("Understood Button");
            Wait(0.3f);
            Assert.Null(Sound("white noise"));
            Assert.NotNull(Sound("tv turn off"));
            Assert.DoesNotContain(Warning, Texts());

            // The 3 s switch-off pause, then the intro is under way.
            Wait(4.2f);
            Assert.NotNull(Sound("menu music"));
            Assert.Contains(HostUI.VisibleTexts(), text => text.name == "Game Title");
            Assert.Empty(Buttons());

            // The three menu buttons answer 6.5 s after the click, listed in this order.
            Wait(2f);
            Assert.Equal(new[] { "Play Button", "Settings Button", "Exit Button" }, Buttons());
        }

        [Fact]
        public void Job02_ExitQuits()
        {
            ReachMenu();
            Assert.False(EngineHost.QuitRequested);
            // The path picks the menu's Exit button; the settings panel has its own with the same
            // name.
            Click("Main Menu Content/Exit Button");
            Assert.True(EngineHost.QuitRequested);
        }

        [Fact]
        public void Job03_Settings_SetVolumesShowPercentPersistAndCloseByExitOrTab()
        {
            ReachMenu();
            OpenSettings();
            Assert.Contains("ОБЩАЯ", Texts());
            Assert.DoesNotContain("Play Button", Buttons());

            // The percent labels show each value as a whole percent, 0.25 as 25%.
            Slide("MasterRow", 0.5f);
            Slide("MusicRow", 0.25f);
            Slide("EffectsRow", 0.2f);
            Assert.Equal(0.5f, AudioListener.volume, 3);
            // Sources keep their own base volumes, 0.45 for the menu music and 0.85 for the
            // switch-off sound, times the channel value; the latter has already finished, hence
            // playing: false.
            Assert.Equal(0.45f * 0.25f, Sound("menu music").volume, 3);
            Assert.Equal(0.85f * 0.2f, Sound("tv turn off", false).volume, 3);
            Assert.Subset(Texts().ToHashSet(), new HashSet<string> { "50%", "25%", "20%" });

            Click("Audio Settings Panel/Exit Button");
            Assert.DoesNotContain("ОБЩАЯ", Texts());
            Assert.Contains("Play Button", Buttons());
            // Tab toggles the same panel: opening needs 0.5 s before it shows, while closing shows
            // at once.
            Press("tab");
            Wait(0.5f);
            Assert.Contains("ОБЩАЯ", Texts());
            Assert.DoesNotContain("Play Button", Buttons());
            Press("tab");
            Assert.DoesNotContain("ОБЩАЯ", Texts());
            Assert.Contains("Play Button", Buttons());

            // A fresh run reads the same PlayerPrefs file.
            EngineHost.Reset();
            ReachMenu();
            Assert.Equal(0.5f, AudioListener.volume, 3);
            Assert.Equal(0.45f * 0.25f, Sound("menu music").volume, 3);
            Assert.Equal(0.85f * 0.2f, Sound("tv turn off", false).volume, 3);
            OpenSettings();
            Assert.Subset(Texts().ToHashSet(), new HashSet<string> { "50%", "25%", "20%" });
        }

        [Fact]
        public void Job04_WatchingEye_FollowsPointer()
        {
            ReachMenu();
            OpenSettings();
            Transform iris = Object.FindObjectOfType<SettingsMenuView>().transform.Find("Watching Eye/Sclera/Iris");
            Transform pupil = iris.Find("Pupil");

            // The iris's position is used directly as a pointer position; 400 to the right should
            // turn the pupil mainly right, over 10 across with a vertical offset under a third of
            // that.
            HostInput.SetMousePosition(new Vector2(iris.position.x + 400f, iris.position.y));
            Wait(0.5f);
            Vector3 look = pupil.position - iris.position;
            Assert.True(look.x > 10f && Mathf.Abs(look.y) < look.x / 3f);

            // Then 400 below: the same test on the other axis.
            HostInput.SetMousePosition(new Vector2(iris.position.x, iris.position.y - 400f));
            Wait(0.5f);
            look = pupil.position - iris.position;
            Assert.True(look.y < -10f && Mathf.Abs(look.x) < -look.y / 3f);
        }

        [Fact]
        public void Job05_Play_YesShowsStoryThenJourneyLoadsLevel_NoLoadsItToo()
        {
            ReachMenu();
            Click("Play Button");
            Wait(0.6f);
            Assert.Contains("Хотите посмотреть краткий сюжет?", Texts());
            Click("Story Choice Yes Button");
            // The story text is up by 10 s but the Journey button does not answer yet; 10.5 s
            // later it does.
            Wait(10f);
            Assert.Contains(Texts(), text => text.StartsWith("Деревня уже вторую неделю"));
            Assert.DoesNotContain("Journey Button", Buttons());

            Wait(10.5f);
            Assert.Contains("В ПУТЬ", Texts());
            Click("Journey Button");
            Wait(1.5f);
            Assert.Equal("SampleScene", Scene);

            EngineHost.Reset();
            EnterLevel();
        }

        [Fact]
        public void Job06_RunSprintJumpOnlyWhenGroundedAndFaceCursor()
        {
            EnterLevel();
            SpriteRenderer sprite = Shown("Visual");
            // Pointing right of the player leaves the sprite unflipped, pointing left flips it.
            PointAt(Player.position + Vector3.right * 3f);
            Wait(0.1f);
            Assert.False(sprite.flipX);
            PointAt(Player.position - Vector3.right * 3f);
            Wait(0.1f);
            Assert.True(sprite.flipX);

            // Speeds over half a second once under way: 5 running, 1.55 times that sprinting.
            HostInput.SetKey("a", true);
            // The first 0.3 s of each phase lets speed build up; 0.5 s at 5 units a second covers
            // 2.5, and sprinting 2.5 × 1.55 ≈ 3.9, checked to one decimal.
            Wait(0.3f);
            float start = PlayerX;
            Wait(0.5f);
            float run = start - PlayerX;
            HostInput.SetKey("leftShift", true);
            Wait(0.3f);
            start = PlayerX;
            Wait(0.5f);
            float sprint = start - PlayerX;
            HostInput.SetKey("leftShift", false);
            HostInput.SetKey("a", false);
            Wait(0.5f);
            Assert.Equal(2.5f, run, 1);
            Assert.Equal(2.5f * 1.55f, sprint, 1);

            // A second press in the air, past the top, does nothing: one jump's height (9² / 2g·3 ≈ 1.38).
            float peak = 0f;
            for (int frame = 0; frame < 90; frame++)
            {
                // Space is down only on steps 0 and 22, so each is a fresh press; with jump speed
                // 9 and gravity 9.81 × 3 the top comes after about 0.31 s, 18 steps, so step 22 is
                // already falling.
                HostInput.SetKey("space", frame == 0 || frame == 22);
                EngineHost.Step();
                peak = Mathf.Max(peak, Player.position.y);
            }

            // Ground height 0.7 plus about 1.38 gives a peak near 2.08; after 90 steps the player
            // is back on the ground.
            Assert.InRange(peak, 1.9f, 2.2f);
            Assert.Equal(0.7f, Player.position.y, 1);
        }

        [Fact]
        public void Job07_CameraFollowsWithinBounds_CursorFollowShiftsWithPointer()
        {
            EnterLevel();
            Transform camera = Camera.main.transform;
            // Left of 0 the camera stops at x 0 and sits 1.8 above the player's 0.7; far right it
            // stops at x 202.
            WalkTo(-3f);
            Wait(1f);
            Assert.Equal(0f, camera.position.x, 2);
            Assert.Equal(0.7f + 1.8f, camera.position.y, 1);

            WalkTo(6f);
            Wait(1f);
            Assert.Equal(PlayerX, camera.position.x, 1);
            Place(24f, OnLedge);
            Wait(1.5f);
            Assert.Equal(24f, camera.position.x, 1);
            Assert.Equal(OnLedge + 1.8f, camera.position.y, 1);
            Place(300f);
            Wait(1.5f);
            Assert.Equal(202f, camera.position.x, 1);

            // Started with `cursor-camera`, the level's camera shifts toward the pointer instead.
            EngineHost.Reset();
            EnterLevel(cursorCamera: true);
            camera = Camera.main.transform;
            // The test takes (960, 540) as the centre; the top-right corner shifts the camera 0.7
            // across and 0.4 up, the left edge 0.7 to the left.
            HostInput.SetMousePosition(new Vector2(960f, 540f));
            Wait(1.5f);
            Vector3 centred = camera.position;
            HostInput.SetMousePosition(new Vector2(1920f, 1080f));
            Wait(1.5f);
            Assert.Equal(centred.x + 0.7f, camera.position.x, 2);
            Assert.Equal(centred.y + 0.4f, camera.position.y, 2);
            HostInput.SetMousePosition(new Vector2(0f, 540f));
            Wait(1.5f);
            Assert.Equal(centred.x - 0.7f, camera.position.x, 2);
            // The shift stays relative to the player: after walking on, the camera keeps 0.7 left
            // of PlayerX.
            WalkTo(6f);
            Wait(1.5f);
            Assert.Equal(PlayerX - 0.7f, camera.position.x, 2);
        }

        [Fact]
        public void Job08_LanternBlinksAndTorchFlickers()
        {
            EnterLevel();
            Light2D lantern = Player.GetComponentInChildren<Light2D>();
            Light2D torch = Object.FindObjectOfType<TorchBootstrap>().GetComponent<Light2D>();
            SpriteRenderer glow = Shown("Lantern Glow");
            var lanternLight = new List<float>();
            var glowAlpha = new List<float>();
            var torchLight = new List<float>();
            // 480 steps, 8 s at 60 steps a second, recording each light on every step.
            for (int frame = 0; frame < 8 * 60; frame++)
            {
                EngineHost.Step();
                lanternLight.Add(lantern.intensity);
                glowAlpha.Add(glow.color.a);
                torchLight.Add(torch.intensity);
            }

            // A blink comes every 3.8 to 7.2 s, goes dark and comes back.
            Assert.True(lanternLight.Min() < 0.1f);
            Assert.True(glowAlpha.Min() < 0.05f);
            // SkipWhile drops the frames before the first dark one, so these prove the lantern
            // returns to exactly 1 and the glow to exactly 0.35 after going dark.
            Assert.Contains(1f, lanternLight.SkipWhile(level => level > 0.1f));
            Assert.Contains(0.35f, glowAlpha.SkipWhile(alpha => alpha > 0.05f));
            // The torch never leaves 1.08 to 1.32 and varies by more than 0.05 over the run.
            Assert.InRange(torchLight.Min(), 1.08f, 1.32f);
            Assert.InRange(torchLight.Max(), 1.08f, 1.32f);
            Assert.True(torchLight.Max() - torchLight.Min() > 0.05f);
        }

        [Fact]
        public void Job09_Crowbar_PickUpWithE_BoxesBreakOnThirdHitInRange_CrowbarGoneAfterLastBox()
        {
            EnterLevel();
            WalkTo(4f);
            // At x 4 the pickup is shown and the held crowbar is not; one E press swaps them.
            Assert.NotNull(Shown("Crowbar Pickup"));
            Assert.Null(Shown("Crowbar"));
            Press("e");
            Assert.Null(Shown("Crowbar Pickup"));
            Assert.NotNull(Shown("Crowbar"));

            // Four units away is out of reach.
            Hit(Box1, 3);
            Assert.False(OneShot("wooden box hit"));

            WalkTo(8f);
            // From x 8 the first hit plays the hit sound, the second leaves the box, the third
            // removes it with the break sound while the crowbar stays for Box2.
            ClickAt(Box1);
            Assert.True(OneShot("wooden box hit"));
            ClickAt(Box1);
            Assert.NotNull(Shown("Wooden Box 1"));
            ClickAt(Box1);
            Assert.Null(Shown("Wooden Box 1"));
            Assert.True(OneShot("wooden box break"));
            Assert.NotNull(Shown("Crowbar"));

            WalkTo(10f);
            Hit(Box2, 3);

            Assert.Null(Shown("Wooden Box 2"));
            Assert.Null(Shown("Crowbar"));
        }

        [Fact]
        public void Job10_Chase_LockedIntroThenPursuitPausesUnderLedgeAndPassesBarrier()
        {
            EnterLevel();
            TriggerChase();
            // The player stands where the locked controls stopped it; a second of holding d moves
            // nothing.
            float lockedAt = PlayerX;
            Hold("d", 1f);
            Assert.Equal(lockedAt, PlayerX, 2);
            Assert.True(OnScreen(Shown("Monster Sprite")));
            Assert.NotNull(Sound("whimsical"));
            float spawnX = MonsterX;

            // The intro holds the monster still; meanwhile the player gets onto the ledge.
            Wait(4f);
            Assert.Equal(spawnX, MonsterX, 2);
            Place(24f, OnLedge);
            Wait(6.5f);
            Assert.NotNull(Sound("chase"));
            // The ?. makes a missing whisper source give null, which compares as false.
            Assert.True(Sound("monster whisper")?.volume > 0f);
            float under = MonsterX;
            // Under the ledge means within 0.6 of the player's x 24, where it then stays for 1.5 s
            // without catching the player.
            Assert.InRange(under, 23.4f, 24.6f);
            Wait(1.5f);
            Assert.Equal(under, MonsterX, 2);
            Assert.DoesNotContain(Defeat, Texts());

            // Down on the other side of the barrier: the monster goes on through it.
            Place(36f);
            Wait(1.2f);
            Assert.True(MonsterX > 31f);

            // Without a threat the whisper loop stops.
            Assert.NotNull(Sound("monster whisper"));
            Object.FindFirstObjectByType<MonsterBootstrap>().SetThreatActive(false);
            Wait(0.5f);
            Assert.Null(Sound("monster whisper"));
        }

        [Fact]
        public void Job11_Torch_PlayerSafe_MonsterScreechesRetreatsAndHides()
        {
            EnterLevel();
            TriggerChase();
            Place(24f, OnLedge);
            Wait(10f);
            Place(40f);
            // By now the chase clip is at least 48 s in, and the crickets are silent while it
            // plays.
            Assert.True(Sound("chase").time >= 48f);
            Assert.Equal(0f, Sound("night-crickets").volume);

            // It follows into the torch's light, screeches short of the player, waits, then flees.
            Assert.True(WaitFor(() => OneShot("monster screech"), 4f));
            float nearest = MonsterX;
            // The player stands at 40, so the monster stops at least 2 units short, holds there
            // 1.5 s, then within 2.5 s more falls over 2 units back before its sprite hides.
            Assert.True(nearest < 38f);
            Wait(1.5f);
            Assert.Equal(nearest, MonsterX, 1);
            Wait(2.5f);
            Assert.True(MonsterX < nearest - 2f);
            Assert.True(WaitFor(() => Shown("Monster Sprite") == null, 6f));
            Assert.DoesNotContain(Defeat, Texts());

            // The final segment runs out, then the crickets come back.
            Assert.True(WaitFor(() => Sound("night-crickets").volume > 0.9f, 10f));
        }

        [Fact]
        public void Job12_Caught_PanelAfterSounds_RestartReloads_MenuLoadsMenu()
        {
            EnterLevel();
            TriggerChase();
            // Caught: the chase music stops and the death sequence's whisper plays.
            Assert.True(WaitFor(() => Sound("monster whisper") != null && Sound("chase") == null, 12f));
            Assert.DoesNotContain(Defeat, Texts());
            // 5.2 s later the screech plays with no panel and no button answering; 2 s after that
            // the defeat text and the two buttons appear, in this order.
            Wait(5.2f);
            Assert.NotNull(Sound("monster screech"));
            Assert.DoesNotContain(Defeat, Texts());
            Assert.Empty(Buttons());
            Wait(2f);
            Assert.Contains(Defeat, Texts());
            Assert.Equal(new[] { "Restart Button", "Menu Button" }, Buttons());

            Click("Restart Button");
            // One step after Restart is enough for the reload: the player is back at x 0 and no
            // monster is shown.
            EngineHost.Step();
            Assert.Equal("SampleScene", Scene);
            Assert.Equal(0f, PlayerX, 1);
            Assert.Null(Shown("Monster Sprite"));

            TriggerChase();
            Assert.True(WaitFor(() => Sound("monster whisper") != null && Sound("chase") == null, 12f));
            // 7.2 s is the 5.2 s and 2 s above, until the panel's Menu button answers.
            Wait(7.2f);
            Click("Defeat Panel/Menu Button");
            EngineHost.Step();
            Assert.Equal("MainMenu", Scene);
        }

        [Fact]
        public void Job13_Ending_WalkOffScreenStoryLinesThenEndScreenButtonLoadsMenu()
        {
            EnterLevel();
            // The walk toward 60 hands the player over to the ending: holding a for a second still
            // leaves it over 2 units further right.
            Place(56f);
            Wait(1f);
            WalkTo(60f);
            float entered = PlayerX;
            Hold("a", 1f);
            Assert.True(PlayerX > entered + 2f);
            // Within 6 s the player's sprite leaves the viewport, and no text is up yet.
            Assert.True(WaitFor(() => !OnScreen(Shown("Visual")), 6f));
            Assert.Empty(Texts());

            var seen = new HashSet<string>();
            // Polls once a second, at most 110 s, until the Menu button answers, collecting every
            // text seen on the way.
            for (int second = 0; second < 110 && !Buttons().Contains("Menu Button"); second++)
            {
                Wait(1f);
                seen.UnionWith(Texts());
            }

            foreach (string start in new[] { "Вскоре, вы", "Монстры подстерегали", "Смотря на ночное", "Вы шли и верили" })
            {
                Assert.Contains(seen, text => text.StartsWith(start));
            }

            Assert.Contains("КОНЕЦ", Texts());
            Assert.NotNull(Sound("rainy window reflections"));
            Click("Ending Screen/Menu Button");
            EngineHost.Step();
            Assert.Equal("MainMenu", Scene);
        }

        [Fact]
        public void Job14_LevelOverlay_TabOpensAndVolumesReachLevelSources()
        {
            EnterLevel();
            Assert.DoesNotContain("ОБЩАЯ", Texts());
            // In the level Tab opens the overlay within 0.2 s; its sliders are reached under
            // Settings Panel.
            Press("tab");
            Wait(0.2f);
            Assert.Contains("ОБЩАЯ", Texts());
            Slide("Settings Panel/MasterRow", 0.6f);
            Slide("Settings Panel/EffectsRow", 0.3f);
            Assert.Equal(0.6f, AudioListener.volume, 3);
            // The crickets end at exactly the effects value 0.3, so their base volume is 1.
            Assert.Equal(0.3f, Sound("night-crickets").volume, 3);
            Assert.Contains("30%", Texts());
            Press("tab");
            Assert.DoesNotContain("ОБЩАЯ", Texts());

            // The whimsical source, which starts with the chase, comes out at 0.3 too, so settings
            // made before it started still reach it.
            TriggerChase();
            Wait(1f);
            Assert.Equal(0.3f, Sound("whimsical").volume, 3);
        }
    }
}
