// The `look` command: what a player would see and hear at this moment.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace JamProject.Example
{
    public static class Look
    {
        public static void Print()
        {
            Console.WriteLine($"scene {SceneManager.GetActiveScene().name}, time {N(Time.time)} s"
                + (Time.timeScale != 1f ? $" (time scale {N(Time.timeScale)})" : string.Empty));

            foreach (Text text in HostUI.VisibleTexts())
            {
                float alpha = HostUI.EffectiveAlpha(text);
                Console.WriteLine($"  text \"{OneLine(text.text)}\"" + (alpha < 0.995f ? $" (alpha {Alpha(alpha)})" : string.Empty));
            }

            List<Selectable> reachable = HostUI.Reachable().ToList();
            foreach (Button button in reachable.OfType<Button>())
            {
                Console.WriteLine($"  button {HostUI.PathOf(button.transform)}");
            }

            foreach (Slider slider in Object.FindObjectsByType<Slider>(FindObjectsSortMode.InstanceID))
            {
                if (HostUI.GroupAlpha(slider.transform) > 0.001f)
                {
                    Console.WriteLine($"  slider {HostUI.PathOf(slider.transform)} = {N(slider.value)}"
                        + (reachable.Contains(slider) ? string.Empty : " (can't be dragged now)"));
                }
            }

            Camera camera = Camera.main;
            if (camera != null)
            {
                Console.WriteLine($"  camera at ({N(camera.transform.position.x)}, {N(camera.transform.position.y)})");
            }

            foreach (SpriteRenderer sprite in Object.FindObjectsByType<SpriteRenderer>(FindObjectsSortMode.InstanceID))
            {
                if (!sprite.enabled || sprite.sprite == null || sprite.color.a <= 0f)
                {
                    continue;
                }

                Vector3 position = sprite.transform.position;
                Console.WriteLine($"  sprite {HostUI.PathOf(sprite.transform)} at ({N(position.x)}, {N(position.y)})"
                    + (sprite.flipX ? " flipped" : string.Empty)
                    + (sprite.color.a < 0.995f ? $" (alpha {Alpha(sprite.color.a)})" : string.Empty)
                    + (camera != null && !OnScreen(camera, sprite.bounds) ? " (off screen)" : string.Empty));
            }

            foreach (AudioSource source in Object.FindObjectsByType<AudioSource>(FindObjectsSortMode.InstanceID))
            {
                string path = HostUI.PathOf(source.transform);
                string muted = source.mute ? " (muted)" : string.Empty;
                if (source.isPlaying)
                {
                    Console.WriteLine($"  sound {path}: \"{source.clip.name}\" volume {N(source.volume)}, at {N(source.time)} of {N(source.clip.length)} s"
                        + (source.loop ? ", looping" : string.Empty) + muted);
                }

                if (!source.isActiveAndEnabled)
                {
                    continue;
                }

                foreach (PlayingOneShot shot in source.PlayingOneShots)
                {
                    Console.WriteLine($"  sound {path}: one-shot \"{shot.Clip.name}\" volume {N(source.volume)}, at {N(shot.Time)} of {N(shot.Clip.length)} s" + muted);
                }
            }

            Console.WriteLine($"  listener volume {N(AudioListener.volume)}");
        }

        private static bool OnScreen(Camera camera, Bounds bounds)
        {
            Vector3 min = camera.WorldToViewportPoint(bounds.min);
            Vector3 max = camera.WorldToViewportPoint(bounds.max);
            return max.x >= 0f && min.x <= 1f && max.y >= 0f && min.y <= 1f;
        }

        private static string OneLine(string text)
        {
            return string.Join(" / ", text.Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries));
        }

        // A fade's last frames keep a little alpha; two decimals would show it as 0.
        private static string Alpha(float value)
        {
            return value.ToString("0.###", CultureInfo.InvariantCulture);
        }

        private static string N(float value)
        {
            return value.ToString("0.##", CultureInfo.InvariantCulture);
        }
    }
}
