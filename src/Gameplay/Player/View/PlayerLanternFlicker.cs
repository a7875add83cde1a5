/*
 * Makes the player's lantern flicker off now and then. Awake stores the lantern color, glow color
 * and light intensity as the lit look. It derives a near-black lantern color and a transparent
 * glow color as the dark look, then schedules the first blink after a random delay. Update counts
 * that delay down, then plays a blink of _blinkDuration seconds whose four short pulses lerp the
 * sprites and light toward dark. At the end of a blink it restores the lit look and schedules the
 * next one. Update does nothing unless all three references are assigned.
 */
using UnityEngine;
using UnityEngine.Rendering.Universal;

namespace JamProject.Features.Gameplay.Player.View
{
    public sealed class PlayerLanternFlicker : MonoBehaviour
    {
        [Header("References")]
        [SerializeField] private SpriteRenderer _lanternRenderer;
        [SerializeField] private SpriteRenderer _glowRenderer;
        [SerializeField] private Light2D _light;

        [Header("Blink timing")]
        [SerializeField, Min(0.5f)] private float _minimumBlinkInterval = 3.8f;
        [SerializeField, Min(0.5f)] private float _maximumBlinkInterval = 7.2f;
        [SerializeField, Min(0.1f)] private float _blinkDuration = 0.62f;

        [Header("Blink response")]
        [SerializeField, Range(0f, 1f)] private float _visualFlashStrength = 1f;

        private Color _baseLanternColor;
        private Color _baseGlowColor;
        private Color _lanternOffColor;
        private Color _glowOffColor;
        private float _baseLightIntensity;
        /// <summary>
        /// Seconds left before the next blink; only counted down while _blinkElapsed is negative.
        /// </summary>
        private float _timeUntilBlink;
        /// <summary>
        /// Negative means waiting; zero or more is the time into the current blink.
        /// </summary>
        private float _blinkElapsed = -1f;

        private void Awake()
        {
            if (_lanternRenderer != null)
            {
                _baseLanternColor = _lanternRenderer.color;
            }

            if (_glowRenderer != null)
            {
                _baseGlowColor = _glowRenderer.color;
                _glowOffColor = new Color(_baseGlowColor.r, _baseGlowColor.g, _baseGlowColor.b, 0f);
            }

            if (_lanternRenderer != null)
            {
                // Keeps the lantern's alpha so only its color darkens, whereas the glow fades by
                // alpha alone.
                _lanternOffColor = new Color(0.015f, 0.012f, 0.01f, _lanternRenderer.color.a);
            }

            if (_light != null)
            {
                _baseLightIntensity = _light.intensity;
            }

            ScheduleNextBlink();
            // Pulse 0 puts every renderer and the light at its lit look before the first frame.
            ApplyBlink(0f);
        }

        private void Update()
        {
            if (_lanternRenderer == null || _glowRenderer == null || _light == null)
            {
                return;
            }

            if (_blinkElapsed < 0f)
            {
                _timeUntilBlink -= Time.deltaTime;
                if (_timeUntilBlink <= 0f)
                {
                    // The blink starts here but its first pulse is applied on the next Update,
                    // once elapsed has advanced.
                    _blinkElapsed = 0f;
                }

                return;
            }

            _blinkElapsed += Time.deltaTime;
            ApplyBlink(EvaluateBlinkPulse(_blinkElapsed));

            // The last pulse ends at 0.57 s, so a _blinkDuration below that cuts the pulse train
            // short; the default 0.62 lets all four finish.
            if (_blinkElapsed >= _blinkDuration)
            {
                _blinkElapsed = -1f;
                ApplyBlink(0f);
                ScheduleNextBlink();
            }
        }

        private float EvaluateBlinkPulse(float time)
        {
            // Keep gaps between subpulses so faults flicker instead of holding off constantly.
            float firstPulse = PulseAt(time, 0.07f, 0.055f);
            float secondPulse = PulseAt(time, 0.22f, 0.065f);
            float thirdPulse = PulseAt(time, 0.39f, 0.050f);
            float fourthPulse = PulseAt(time, 0.53f, 0.040f);
            // The pulses do not overlap: they span 0.015–0.125, 0.155–0.285, 0.34–0.44 and
            // 0.49–0.57 s, so the max simply picks whichever is active.
            return Mathf.Max(Mathf.Max(firstPulse, secondPulse), Mathf.Max(thirdPulse, fourthPulse));
        }

        private static float PulseAt(float time, float center, float halfWidth)
        {
            // Triangular pulse: 1 at the centre, falling linearly to 0 at ±halfWidth. Example:
            // time 0.1, centre 0.07, half 0.055 gives 1 - 0.03/0.055 ≈ 0.45.
            return Mathf.Clamp01(1f - Mathf.Abs(time - center) / halfWidth);
        }

        private void ApplyBlink(float pulse)
        {
            if (_lanternRenderer != null)
            {
                // _visualFlashStrength scales only the lantern sprite's darkening; the glow and
                // the light still go fully dark at a pulse peak.
                _lanternRenderer.color = Color.Lerp(_baseLanternColor, _lanternOffColor, pulse * _visualFlashStrength);
            }

            if (_glowRenderer != null)
            {
                _glowRenderer.color = Color.Lerp(_baseGlowColor, _glowOffColor, pulse);
            }

            if (_light != null)
            {
                _light.intensity = Mathf.Lerp(_baseLightIntensity, 0f, pulse);
            }
        }

        private void ScheduleNextBlink()
        {
            // Ordering the two bounds keeps Random.Range valid even if the inspector sets the
            // minimum above the maximum.
            float minimum = Mathf.Min(_minimumBlinkInterval, _maximumBlinkInterval);
            float maximum = Mathf.Max(_minimumBlinkInterval, _maximumBlinkInterval);
            _timeUntilBlink = Random.Range(minimum, maximum);
        }
    }
}
