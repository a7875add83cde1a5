/*
 * Builds a bare AudioSettingsController or AudioSettingsModel per test and checks clamping, the
 * source volume rule and saving, reading volumes back from the controller, its registered
 * AudioSource components and AudioListener.volume.
 */
using JamProject.Features.Audio.Settings.Service;
using JamProject.Features.Audio.Settings.View;
using UnityEngine;
using Xunit;

namespace JamProject.Tests
{
    public sealed class AudioSettingsTests : EngineTest
    {
        private static AudioSettingsController Controller() =>
            new GameObject("Audio Settings", typeof(AudioSettingsController)).GetComponent<AudioSettingsController>();

        private static AudioSource Source() => new GameObject("Source", typeof(AudioSource)).GetComponent<AudioSource>();

        [Fact]
        public void Volumes_AreClampedToZeroToOne()
        {
            // Out-of-range values snap to the nearest bound: 1.3 and 2 become 1, -0.2 becomes 0.
            AudioSettingsController controller = Controller();
            controller.SetMusicVolume(1.3f);
            controller.SetEffectsVolume(-0.2f);
            controller.SetMasterVolume(2f);
            Assert.Equal((1f, 0f, 1f), (controller.MusicVolume, controller.EffectsVolume, controller.MasterVolume));

            // The constructor clamps too, taking master, music, effects in that order: -1 gives 0,
            // 1.5 gives 1, and the setter then turns 7 into 1.
            var model = new AudioSettingsModel(-1f, 1.5f, 0.4f);
            model.SetEffectsVolume(7f);
            Assert.Equal((0f, 1f, 1f), (model.MasterVolume, model.MusicVolume, model.EffectsVolume));
        }

        [Fact]
        public void SourceVolume_IsBaseVolumeTimesItsChannelVolume()
        {
            AudioSettingsController controller = Controller();
            AudioSource music = Source();
            AudioSource effect = Source();
            // A source plays at base volume times channel volume: music 0.8 × 0.5 = 0.4, the
            // effect 0.5 × an untouched effects channel of 1 = 0.5.
            controller.SetMusicVolume(0.5f);
            controller.RegisterSource(music, AudioChannel.Music, 0.8f);
            controller.RegisterSource(effect, AudioChannel.Effects, 0.5f);
            Assert.Equal(0.4f, music.volume, 4);
            Assert.Equal(0.5f, effect.volume, 4);

            // Only that channel's sources change: 0.5 × 0.2 = 0.1, while music stays 0.4.
            controller.SetEffectsVolume(0.2f);
            Assert.Equal(0.1f, effect.volume, 4);
            Assert.Equal(0.4f, music.volume, 4);

            // 0.6 × the music channel's 0.5 = 0.3.
            controller.SetSourceBaseVolume(music, 0.6f);
            Assert.Equal(0.3f, music.volume, 4);
        }

        [Fact]
        public void MasterVolume_GoesToListenerOnly()
        {
            AudioSettingsController controller = Controller();
            AudioSource music = Source();
            controller.RegisterSource(music, AudioChannel.Music, 0.8f);

            controller.SetMasterVolume(0.3f);

            Assert.Equal(0.3f, AudioListener.volume, 4);
            Assert.Equal(0.8f, music.volume, 4);
        }

        [Fact]
        public void SavedVolumes_AreReadBackByNewControllerAfterRestart()
        {
            AudioSettingsController controller = Controller();
            controller.SetMasterVolume(0.3f);
            controller.SetMusicVolume(0.6f);
            controller.SetEffectsVolume(0.2f);

            // Reset empties the world and sets the listener back to 1, so what follows can only
            // come from what the first controller saved.
            EngineHost.Reset();
            Assert.Equal(1f, AudioListener.volume);
            controller = Controller();
            AudioSource music = Source();
            controller.RegisterSource(music, AudioChannel.Music, 0.5f);

            Assert.Equal((0.3f, 0.6f, 0.2f), (controller.MasterVolume, controller.MusicVolume, controller.EffectsVolume));
            Assert.Equal(0.3f, AudioListener.volume, 4);
            // The restored music volume reaches sources registered later: 0.5 × 0.6 = 0.3.
            Assert.Equal(0.3f, music.volume, 4);
        }
    }
}
