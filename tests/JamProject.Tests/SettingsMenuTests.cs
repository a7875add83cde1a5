/*
 * UI tests for the settings panel, the main menu that loads it, and the chase trigger's ambient
 * audio. BuildView assembles a canvas with the named rows, exit button and eye hierarchy that
 * SettingsMenuView finds by name. HostUI and HostInput then drive it: HostUI.Slide and
 * HostUI.Click return null when the gesture got through, and a value when something blocked it.
 * Other tests start MainMenuBootstrap with its warning delays zeroed, with and without a panel
 * made by SettingsSystemGenerator, and check saved PlayerPrefs volumes, logged errors, and the
 * cricket clip loaded by MonsterChaseSequence.
 */
using System.Collections.Generic;
using System.Linq;
using JamProject.Features.Audio.Settings.Editor;
using JamProject.Features.Audio.Settings.View;
using JamProject.Features.Gameplay.Monster.Bootstrap;
using JamProject.Features.UI.Menu;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.UI;
using UnityEngine.UI;
using Xunit;

namespace JamProject.Tests
{
    public sealed class SettingsMenuTests : EngineTest
    {
        /// <summary>
        /// Row object names; each holds a "Slider" and a "Value" child, and the volume events and
        /// PlayerPrefs keys follow the same order.
        /// </summary>
        private static readonly string[] Rows = { "MasterRow", "MusicRow", "EffectsRow" };

        private static GameObject Child(string name, Transform parent)
        {
            // Every child gets a RectTransform so it lays out as UI; SetParent with false keeps
            // its local values.
            var child = new GameObject(name, typeof(RectTransform));
            child.transform.SetParent(parent, false);
            return child;
        }

        // The least the view looks up by name, on an overlay canvas with a working event system.
        private static SettingsMenuView BuildView()
        {
            SettingsMenuView view;
            using (EngineHost.DeferWake())
            {
                // AssignDefaultActions gives the UI module bindings, so HostUI pointer gestures
                // reach the widgets.
                new GameObject("EventSystem", typeof(EventSystem)).AddComponent<InputSystemUIInputModule>().AssignDefaultActions();
                var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
                GameObject panel = Child("Panel", canvas.transform);
                view = panel.AddComponent<SettingsMenuView>();
                foreach (string row in Rows)
                {
                    Transform rowTransform = Child(row, panel.transform).transform;
                    Child("Slider", rowTransform).AddComponent<Slider>();
                    Child("Value", rowTransform).AddComponent<Text>();
                }

                Child("Exit Button", panel.transform).AddComponent<Button>();
                Transform eye = Child("Watching Eye", panel.transform).transform;
                Child("Pupil", Child("Iris", Child("Sclera", eye).transform).transform);
            }

            // Initialize returns true only when the view found what it needs, so a missing name
            // fails here first.
            Assert.True(view.Initialize());
            return view;
        }

        private static MainMenuBootstrap StartMenu()
        {
            MainMenuBootstrap menu;
            using (EngineHost.DeferWake())
            {
                menu = new GameObject("Main Menu").AddComponent<MainMenuBootstrap>();
                // Zeroing both warning delays stops the menu's startup warning from holding the
                // tests up.
                Set(menu, "_warningDelay", 0f);
                Set(menu, "_warningButtonDelay", 0f);
            }

            return menu;
        }

        private static Slider RowSlider(Component panel, string row) =>
            panel.transform.Find(row).GetComponentInChildren<Slider>(true);

        [Fact]
        public void Drag_RaisesItsRowsVolumeEventAndShowsPercent()
        {
            SettingsMenuView view = BuildView();
            var heard = new List<(string, float)>();
            view.MasterVolumeChanged += value => heard.Add(("Master", value));
            view.MusicVolumeChanged += value => heard.Add(("Music", value));
            view.EffectsVolumeChanged += value => heard.Add(("Effects", value));

            // A null result means the drag reached the slider; a value would mean it was blocked.
            Assert.Null(HostUI.Slide("MasterRow", 0.25f));
            Assert.Null(HostUI.Slide("MusicRow", 0.5f));
            Assert.Null(HostUI.Slide("EffectsRow", 0.736f));

            Assert.Equal(new[] { ("Master", 0.25f), ("Music", 0.5f), ("Effects", 0.736f) }, heard);
            // Values shown as whole percents, rounded: 0.736 reads as "74%".
            Assert.Equal(new[] { "25%", "50%", "74%" },
                Rows.Select(row => view.transform.Find(row + "/Value").GetComponent<Text>().text));
        }

        [Fact]
        public void ExitClick_RaisesExitRequested()
        {
            SettingsMenuView view = BuildView();
            int exits = 0;
            view.ExitRequested += () => exits++;

            Assert.Null(HostUI.Click("Exit Button"));

            Assert.Equal(1, exits);
        }

        [Fact]
        public void NonInteractableGroup_LetsNoClickOrDragThrough()
        {
            SettingsMenuView view = BuildView();
            int events = 0;
            view.ExitRequested += () => events++;
            view.MusicVolumeChanged += _ => events++;
            // A CanvasGroup with interactable false makes both gestures report a block.
            view.gameObject.AddComponent<CanvasGroup>().interactable = false;

            Assert.NotNull(HostUI.Click("Exit Button"));
            Assert.NotNull(HostUI.Slide("MusicRow", 0.5f));

            Assert.Equal(0, events);
            // The music slider keeps its starting value of 0.
            Assert.Equal(0f, RowSlider(view, "MusicRow").value);
        }

        [Fact]
        public void Pupil_MovesTowardPointer()
        {
            SettingsMenuView view = BuildView();
            var pupil = (RectTransform)view.transform.Find("Watching Eye/Sclera/Iris/Pupil");

            // The eye sits at the screen's centre, (960, 540).
            HostInput.SetMousePosition(new Vector2(1900f, 540f));
            // One second lets the pupil settle.
            EngineHost.RunSeconds(1f);
            // The pointer is 940 px right of the eye, yet the pupil stops at 13, and at -13 for
            // the pointer straight below; 13 is the limit both far-off pointers reach.
            Assert.Equal(13f, pupil.anchoredPosition.x, 1);
            Assert.Equal(0f, pupil.anchoredPosition.y, 1);

            HostInput.SetMousePosition(new Vector2(960f, 0f));
            EngineHost.RunSeconds(1f);
            Assert.Equal(0f, pupil.anchoredPosition.x, 1);
            Assert.Equal(-13f, pupil.anchoredPosition.y, 1);
        }

        [Fact]
        public void GeneratedPanel_IsLoadedByMenuAndItsSlidersStartAtSavedVolumes()
        {
            // Volumes are saved before the panel is generated, so the menu has stored values to
            // apply.
            PlayerPrefs.SetFloat("JamProject.Audio.Master", 0.3f);
            PlayerPrefs.SetFloat("JamProject.Audio.Music", 0.6f);
            PlayerPrefs.SetFloat("JamProject.Audio.Effects", 0.2f);
            PlayerPrefs.Save();
            SettingsSystemGenerator.Generate();

            StartMenu();
            SettingsMenuView view = Object.FindObjectOfType<SettingsMenuView>();
            Assert.Equal("Audio Settings Panel", view.name);
            Assert.True(view.Initialize());
            // One step lets the loaded view apply the saved values to its sliders.
            EngineHost.Step();

            Assert.Equal(new[] { 0.3f, 0.6f, 0.2f }, Rows.Select(row => RowSlider(view, row).value));
        }

        [Fact]
        public void WithoutGeneratedPanel_MenuLogsErrorAndSettingsDoesNothing()
        {
            var logs = new List<(string Text, LogType Type)>();
            Application.LogCallback capture = (text, _, type) => logs.Add((text, type));
            // The handler is removed in finally so a failed step does not leave it collecting logs
            // for later tests.
            Application.logMessageReceived += capture;
            try
            {
                StartMenu();
                // 1.5 s lets the warning with its Understood button appear before it is clicked.
                EngineHost.RunSeconds(1.5f);
                Assert.Null(HostUI.Click("Understood Button"));
                // The TV-off pause and the menu intro, after which the buttons unlock.
                EngineHost.RunSeconds(7f);
                Assert.Null(HostUI.Click("Settings Button"));
                EngineHost.Step();
            }
            finally
            {
                Application.logMessageReceived -= capture;
            }

            Assert.Contains(logs, log => log.Type == LogType.Error && log.Text.Contains("allow SettingsSystemGenerator to create it"));
            Assert.Contains(logs, log => log.Type == LogType.Error && log.Text.Contains("settings menu is not available"));
            // The missing panel must show up only as logged errors, never as a thrown exception.
            Assert.DoesNotContain(logs, log => log.Type == LogType.Exception);
            Assert.Null(Object.FindObjectOfType<SettingsMenuView>());
        }

        [Fact]
        public void ChaseSequence_LoadsCricketsFromResourcesAndStartsThem()
        {
            MonsterChaseSequence chase;
            using (EngineHost.DeferWake())
            {
                chase = new GameObject("Chase Trigger").AddComponent<MonsterChaseSequence>();
            }

            // 0.2 s of frames lets the sequence load and start its clip.
            EngineHost.RunSeconds(0.2f);

            // Single requires exactly one of the object's AudioSources to hold a clip.
            AudioSource crickets = chase.GetComponents<AudioSource>().Single(source => source.clip != null);
            Assert.Equal("night-crickets", crickets.clip.name);
            Assert.True(crickets.isPlaying);
        }
    }
}
