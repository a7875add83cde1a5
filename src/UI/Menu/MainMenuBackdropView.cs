/*
 * Builds an animated night-sky menu backdrop at runtime, entirely from UI Image objects placed
 * under a given canvas, with every texture generated pixel by pixel. Initialize builds the
 * hierarchy once and leaves it hidden at alpha 0. Reveal then fades it in, starts an endless
 * crossfade between two lighthouse beams and starts the looping music. FadeOutMusic ramps the
 * volume down and stops the track. CreateTexture and CreateSprite record every generated texture
 * and sprite, and OnDestroy kills the tweens, stops the music and destroys those assets. Reveal
 * does nothing until Initialize has succeeded with a canvas.
 */
using System.Collections.Generic;
using DG.Tweening;
using JamProject.Features.Audio.Settings.Service;
using JamProject.Features.Audio.Settings.View;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace JamProject.Features.UI.Menu
{
    /// <summary>
    /// Siblings created later draw on top, so the creation order in Initialize sets the
    /// back-to-front layering of the whole scene.
    /// </summary>
    public sealed class MainMenuBackdropView : MonoBehaviour
    {
        private static readonly Color SkyBottom = new(0.035f, 0.055f, 0.105f, 1f);
        private static readonly Color SkyTop = new(0.006f, 0.012f, 0.035f, 1f);
        /// <summary>
        /// Declared but not read by any code here; the lighthouse glow and windows use their own
        /// inline tints.
        /// </summary>
        private static readonly Color LighthouseGlowColor = new(1f, 0.78f, 0.42f, 1f);
        /// <summary>
        /// Anchor at 77% of the width on the bottom edge. The beam pivot and every lighthouse part
        /// share it, so the lighthouse moves as one piece when the canvas is resized.
        /// </summary>
        private static readonly Vector2 LighthouseAnchor = new(0.77f, 0f);

        /// <summary>
        /// Fade group on the backdrop root. It stays null until Initialize gets past the canvas
        /// check, so Reveal uses it to tell whether anything was built.
        /// </summary>
        private CanvasGroup _canvasGroup;
        /// <summary>
        /// Zero-sized point where both beams start. It is also the target of the beam loop
        /// sequence, so killing tweens on it stops that loop.
        /// </summary>
        private RectTransform _beamPivot;
        private CanvasGroup _leftBeamGroup;
        private CanvasGroup _rightBeamGroup;
        private RectTransform _leftBeamRect;
        private RectTransform _rightBeamRect;
        /// <summary>
        /// These two lists hold every runtime texture and sprite made through CreateTexture and
        /// CreateSprite, so OnDestroy can free them.
        /// </summary>
        private readonly List<Texture2D> _runtimeTextures = new();
        private readonly List<Sprite> _runtimeSprites = new();
        /// <summary>
        /// Stays null when no music clip was supplied; every method that uses it checks for that.
        /// </summary>
        private AudioSource _musicSource;
        /// <summary>
        /// Set only after the canvas check passes, so a call with a null canvas can be retried
        /// later.
        /// </summary>
        private bool _initialized;

        public void Initialize(
            Transform canvasTransform,
            AudioClip backgroundMusicClip,
            float musicBaseVolume)
        {
            // A repeated call returns at once instead of building a second backdrop.
            if (_initialized)
            {
                return;
            }

            if (canvasTransform == null)
            {
                Debug.LogError("Menu backdrop requires a Canvas transform.", this);
                return;
            }

            _initialized = true;

            var root = new GameObject(
                "Night Forest and Lighthouse Background",
                typeof(RectTransform));
            root.transform.SetParent(canvasTransform, false);
            // Puts the backdrop above every child the canvas already has at this moment.
            root.transform.SetAsLastSibling();
            Stretch(root.GetComponent<RectTransform>());

            _canvasGroup = root.AddComponent<CanvasGroup>();
            // The backdrop starts invisible and stays so until Reveal fades it in. It neither
            // takes input nor blocks raycasts, so it never stops clicks from reaching other UI.
            _canvasGroup.alpha = 0f;
            _canvasGroup.interactable = false;
            _canvasGroup.blocksRaycasts = false;

            // A 2×2 white sprite that each Image tints with its own color. It is used for flat
            // shapes such as stars, the shoreline and the lighthouse parts.
            var whiteSprite = CreateSolidSprite(2, 2, Color.white);
            var skySprite = CreateSkySprite();
            var beamSprite = CreateBeamSprite();
            var towerSprite = CreateTowerSprite();
            // Shared by the moon atmosphere and the lighthouse glow. The sprite's warm color is
            // multiplied by each Image tint.
            var glowSprite = CreateRadialSprite(256);
            var moonSprite = CreateMoonSprite(128);

            var skyRect = CreateImage(
                "Deep Night Sky",
                root.transform,
                skySprite,
                Color.white);
            Stretch(skyRect.rectTransform);

            CreateStars(root.transform, whiteSprite);
            // The halo and the moon share an anchor point (16% across, 79% up). The 250 px halo is
            // created first, so the 74 px moon draws over its center.
            CreateAnchoredImage(
                "Moon Atmosphere",
                root.transform,
                glowSprite,
                new Vector2(0.16f, 0.79f),
                new Vector2(0.5f, 0.5f),
                Vector2.zero,
                new Vector2(250f, 250f),
                new Color(0.42f, 0.56f, 0.82f, 0.26f));
            CreateAnchoredImage(
                "Moon",
                root.transform,
                moonSprite,
                new Vector2(0.16f, 0.79f),
                new Vector2(0.5f, 0.5f),
                Vector2.zero,
                new Vector2(74f, 74f),
                new Color(0.78f, 0.84f, 0.91f, 0.96f));

            var shoreline = CreateAnchoredImage(
                "Dark Shoreline",
                root.transform,
                whiteSprite,
                new Vector2(0.5f, 0f),
                new Vector2(0.5f, 0f),
                Vector2.zero,
                new Vector2(1920f, 70f),
                new Color(0.008f, 0.015f, 0.032f, 1f));
            // CreateAnchoredImage only sets a point anchor. Widening the anchors across the bottom
            // edge and setting the width delta to 0 makes the strip span the full canvas width at
            // a fixed 70 px height, whatever width was passed in.
            shoreline.anchorMin = new Vector2(0f, 0f);
            shoreline.anchorMax = new Vector2(1f, 0f);
            shoreline.sizeDelta = new Vector2(0f, 70f);

            BuildLighthouse(
                root.transform,
                whiteSprite,
                beamSprite,
                towerSprite,
                glowSprite);
            // Built after the lighthouse, so the translucent band sits over the tower base. The
            // forest, built next, sits over everything.
            CreateEdgeShade(root.transform, whiteSprite);
            CreateForegroundForest(root.transform);
            // When the clip is null nothing is created, and Reveal and FadeOutMusic then skip the
            // music.
            CreateMusicSource(backgroundMusicClip, musicBaseVolume);
        }

        /// <summary>
        /// The fade time has a floor of 0.1 s, so 0 or a negative value still gives a short fade.
        /// Every tween here uses unscaled time and keeps running while the game is paused.
        /// </summary>
        public void Reveal(float fadeDuration)
        {
            if (_canvasGroup == null)
            {
                return;
            }

            // Stops any fade still running from an earlier call, so repeated Reveals do not stack
            // tweens on the same alpha.
            _canvasGroup.DOKill();
            _canvasGroup
                .DOFade(1f, Mathf.Max(0.1f, fadeDuration))
                .SetEase(Ease.InOutSine)
                .SetUpdate(true);

            // The beams exist only after Initialize. Each Reveal first kills the previous loop and
            // puts the pivot and both beams back to the sequence's starting state: left beam at
            // full length and 0.6 alpha, right beam at 0.6 length and hidden.
            if (_beamPivot != null
                && _leftBeamGroup != null
                && _rightBeamGroup != null)
            {
                _beamPivot.DOKill();
                _beamPivot.anchoredPosition = new Vector2(0f, 454f);
                _beamPivot.localRotation = Quaternion.identity;
                _leftBeamGroup.DOKill();
                _rightBeamGroup.DOKill();
                _leftBeamRect.localScale = Vector3.one;
                _rightBeamRect.localScale = new Vector3(0.6f, 1f, 1f);
                _leftBeamGroup.alpha = 0.6f;
                _rightBeamGroup.alpha = 0f;

                // One cycle lasts 7 s. First a 2.8 s crossfade: the left beam fades out and
                // shrinks to 0.58 length while the right fades in to 0.6 alpha and full length.
                // Then a 0.7 s hold, the mirrored 2.8 s crossfade, another 0.7 s hold, and a
                // restart. SetUpdate(true) keeps the endless loop running while Time.timeScale is
                // 0. Its target is the beam pivot, so the DOKill above and in OnDestroy ends it.
                DOTween
                    .Sequence()
                    .SetTarget(_beamPivot)
                    .SetUpdate(true)
                    .Append(
                        _leftBeamGroup
                            .DOFade(0f, 2.8f)
                            .SetEase(Ease.InOutSine))
                    .Join(
                        _leftBeamRect
                            .DOScaleX(0.58f, 2.8f)
                            .SetEase(Ease.InOutSine))
                    .Join(
                        _rightBeamGroup
                            .DOFade(0.6f, 2.8f)
                            .SetEase(Ease.InOutSine))
                    .Join(
                        _rightBeamRect
                            .DOScaleX(1f, 2.8f)
                            .SetEase(Ease.InOutSine))
                    .AppendInterval(0.7f)
                    .Append(
                        _rightBeamGroup
                            .DOFade(0f, 2.8f)
                            .SetEase(Ease.InOutSine))
                    .Join(
                        _rightBeamRect
                            .DOScaleX(0.58f, 2.8f)
                            .SetEase(Ease.InOutSine))
                    .Join(
                        _leftBeamGroup
                            .DOFade(0.6f, 2.8f)
                            .SetEase(Ease.InOutSine))
                    .Join(
                        _leftBeamRect
                            .DOScaleX(1f, 2.8f)
                            .SetEase(Ease.InOutSine))
                    .AppendInterval(0.7f)
                    .SetLoops(-1, LoopType.Restart);
            }

            // Starts the track only if it is not already playing, so a second Reveal does not
            // restart it from the beginning.
            if (_musicSource != null && !_musicSource.isPlaying)
            {
                _musicSource.Play();
            }
        }

        /// <summary>
        /// Tweens the volume from its current level to 0 over at least 0.1 s, then stops the
        /// source.
        /// </summary>
        public void FadeOutMusic(float duration)
        {
            if (_musicSource == null)
            {
                return;
            }

            // The volume tween uses the source as its target, so this kills an earlier fade before
            // the new one starts.
            DOTween.Kill(_musicSource);
            DOTween
                .To(
                    () => _musicSource != null ? _musicSource.volume : 0f,
                    volume =>
                    {
                        if (_musicSource != null)
                        {
                            _musicSource.volume = volume;
                        }
                    },
                    0f,
                    Mathf.Max(0.1f, duration))
                .SetTarget(_musicSource)
                .SetEase(Ease.InOutSine)
                .SetUpdate(true)
                .OnComplete(() =>
                {
                    if (_musicSource != null)
                    {
                        _musicSource.Stop();
                    }
                });
        }

        /// <summary>
        /// The music object becomes a child of this component's own object, not of the backdrop
        /// root, so the backdrop's CanvasGroup fade has no effect on it.
        /// </summary>
        private void CreateMusicSource(AudioClip clip, float baseVolume)
        {
            if (clip == null)
            {
                return;
            }

            var musicObject = new GameObject("Menu Ambient Music");
            musicObject.transform.SetParent(transform, false);
            _musicSource = musicObject.AddComponent<AudioSource>();
            _musicSource.clip = clip;
            // The source loops with no 3D panning (spatialBlend 0) and does not play on awake,
            // which leaves the start to Reveal.
            _musicSource.loop = true;
            _musicSource.playOnAwake = false;
            _musicSource.spatialBlend = 0f;
            // The starting volume is clamped to 0–1. The settings binding receives the unclamped
            // base volume along with the Music channel.
            _musicSource.volume = Mathf.Clamp01(baseVolume);
            var binding = musicObject.AddComponent<AudioSourceSettingsBinding>();
            binding.SetChannel(AudioChannel.Music);
            binding.SetBaseVolume(baseVolume);
        }

        /// <summary>
        /// Three sprite variants are shared by two rows. The fixed seed gives the same forest on
        /// every run.
        /// </summary>
        private void CreateForegroundForest(Transform parent)
        {
            var treeVariants = new[]
            {
                CreatePineTreeSprite(0),
                CreatePineTreeSprite(1),
                CreatePineTreeSprite(2)
            };
            // Both rows draw from this one generator, so the foreground row's values depend on how
            // many draws the distant row made before it.
            var random = new System.Random(271828);

            // The distant row is built first and so draws behind. Its trees are smaller, raised 12
            // px, slightly lighter and slightly translucent.
            CreatePineTreeRow(
                parent,
                treeVariants,
                treeCount: 18,
                minWidth: 78f,
                maxWidth: 100f,
                verticalOffset: 12f,
                tint: new Color(0.055f, 0.095f, 0.145f, 0.96f),
                random,
                "Distant");
            CreatePineTreeRow(
                parent,
                treeVariants,
                treeCount: 23,
                minWidth: 96f,
                maxWidth: 126f,
                verticalOffset: 0f,
                tint: new Color(0.022f, 0.045f, 0.072f, 1f),
                random,
                "Foreground");
        }

        /// <summary>
        /// Spreads treeCount pines evenly along the bottom edge and gives each one random offset,
        /// size, shape and facing. A count of 0 makes no trees, and a count of 1 puts the single
        /// tree in the center.
        /// </summary>
        private void CreatePineTreeRow(
            Transform parent,
            Sprite[] treeVariants,
            int treeCount,
            float minWidth,
            float maxWidth,
            float verticalOffset,
            Color tint,
            System.Random random,
            string layerName)
        {
            for (var index = 0; index < treeCount; index++)
            {
                // With 18 trees, index 0 maps to 0 and index 17 to 1. Lerping gives anchor x
                // values from 0.018 to 0.982, about 0.057 apart.
                var horizontal = treeCount <= 1
                    ? 0.5f
                    : index / (float)(treeCount - 1);
                var anchorX = Mathf.Lerp(0.018f, 0.982f, horizontal);
                // Each tree makes four random draws in a fixed order: jitter, width, variant and
                // flip. Adding or reordering a draw changes the layout of every later tree and of
                // the next row.
                var jitter = (float)(random.NextDouble() * 18d - 9d);
                var width = Mathf.Lerp(
                    minWidth,
                    maxWidth,
                    (float)random.NextDouble());
                // The 1.8 ratio equals the 160×288 pine texture, so preserveAspect does not shrink
                // the sprite. For example, a width of 100 gives a height of 180.
                var height = width * 1.8f;
                var variantIndex = random.Next(0, treeVariants.Length);
                var tree = CreateAnchoredImage(
                    layerName + " Pine " + (index + 1),
                    parent,
                    treeVariants[variantIndex],
                    new Vector2(anchorX, 0f),
                    new Vector2(0.5f, 0f),
                    new Vector2(jitter, verticalOffset),
                    new Vector2(width, height),
                    tint);
                var image = tree.GetComponent<Image>();
                image.preserveAspect = true;
                image.raycastTarget = false;

                // The pivot is the bottom center, so a −1 x scale mirrors the tree around its
                // trunk without moving it.
                if (random.Next(0, 2) == 0)
                {
                    tree.localScale = new Vector3(-1f, 1f, 1f);
                }
            }
        }

        /// <summary>
        /// Draws a 160×288 pine: six stacked crown tiers over a short trunk. The variant changes
        /// the base color, crown extent, tier width and wave phase.
        /// </summary>
        private Sprite CreatePineTreeSprite(int variant)
        {
            const int width = 160;
            const int height = 288;
            var texture = CreateTexture(width, height);
            var pixels = new Color[width * height];
            var deepColor = variant == 1
                ? new Color(0.028f, 0.072f, 0.105f, 1f)
                : variant == 0
                    ? new Color(0.035f, 0.085f, 0.115f, 1f)
                    : new Color(0.045f, 0.092f, 0.12f, 1f);
            var shadowColor = new Color(0.012f, 0.032f, 0.052f, 1f);
            // For variant 2 the crown runs from row 34 up to row 212, which is shorter than the
            // range for variant 0.
            var crownBottom = 24f + variant * 5f;
            var crownTop = 226f - variant * 7f;
            // 79.5 is the exact middle of columns 0 to 159, so the left and right halves are
            // symmetric.
            var centerX = 79.5f;

            for (var y = 0; y < height; y++)
            {
                // Texture row 0 is the bottom, so crownDepth is 0 at crownTop and 1 at row
                // crownBottom and runs top-down through the crown. For variant 0 the crown spans
                // rows 24 to 226; rows outside it get no crown.
                var crownDepth = (crownTop - y) / (crownTop - crownBottom);
                var inCrown = crownDepth >= 0f && crownDepth <= 1f;
                var tier = inCrown
                    ? Mathf.Clamp(Mathf.FloorToInt(crownDepth * 6f), 0, 5)
                    : -1;
                var crownHalfWidth = 0f;

                if (inCrown)
                {
                    // There are six tiers, with tier 0 at the top. Within a tier tierDepth goes
                    // from 0 to 1 downwards and the half-width grows from 2.5 to tierMax, which
                    // gives the stacked outline. For variant 0, tierMax runs from about 20.8 on
                    // the top tier to 65 on the bottom one.
                    var tierDepth = crownDepth * 6f - tier;
                    var tierMax = Mathf.Lerp(12f, 65f + variant * 3f, (tier + 1) / 6f);
                    var tierHalfWidth = Mathf.Lerp(2.5f, tierMax, tierDepth);
                    // The positive half of this sine adds small bumps along each tier's outline,
                    // up to 3 + 0.4 × tier pixels wide. The tier and variant terms shift the
                    // phase, so neither the tiers nor the variants line up.
                    var wave = Mathf.Sin((tierDepth * 5f + tier * 0.7f + variant)
                        * Mathf.PI);
                    crownHalfWidth = tierHalfWidth + Mathf.Max(0f, wave) * (3f + tier * 0.4f);
                }

                for (var x = 0; x < width; x++)
                {
                    var distance = Mathf.Abs(x - centerX);
                    var edgeDistance = crownHalfWidth - distance;
                    var pixel = Color.clear;

                    // Pixels up to 1.5 px outside the crown edge are still drawn, which softens
                    // the silhouette.
                    if (inCrown && edgeDistance >= -1.5f)
                    {
                        var alpha = Mathf.SmoothStep(0f, 2.5f, edgeDistance + 1.5f);
                        // The highlight is strongest on the center line and is raised by 0.12 on
                        // the left half, so light seems to come from the left. The total is at
                        // most 0.34.
                        var shade = Mathf.Clamp01(
                            (1f - distance / Mathf.Max(1f, crownHalfWidth)) * 0.22f
                            + (x < centerX ? 0.12f : 0f));
                        // The crown darkens toward its base, reaching 72% of the way to the shadow
                        // color on the bottom row.
                        var shaded = Color.Lerp(deepColor, shadowColor, crownDepth * 0.72f);
                        shaded = Color.Lerp(shaded, new Color(0.09f, 0.15f, 0.17f, 1f), shade);
                        pixel = new Color(shaded.r, shaded.g, shaded.b, alpha);
                    }

                    // The trunk occupies rows below 76. It replaces a crown pixel only where it is
                    // more opaque, so the more solid of the two layers wins.
                    if (y < 76)
                    {
                        var trunkWidth = variant == 1 ? 5.5f : 6.5f;
                        if (distance < trunkWidth)
                        {
                            var trunkAlpha = Mathf.SmoothStep(0f, 1.5f, 6.5f - distance);
                            var trunk = new Color(0.045f, 0.052f, 0.062f, trunkAlpha);
                            if (pixel.a < trunk.a)
                            {
                                pixel = trunk;
                            }
                        }
                    }

                    // Rows are stored bottom-up and row-major, which is the layout SetPixels
                    // expects.
                    pixels[y * width + x] = pixel;
                }
            }

            texture.SetPixels(pixels);
            texture.Apply();
            var sprite = CreateSprite(texture);
            sprite.name = "Procedural Night Pine " + variant;
            return sprite;
        }

        /// <summary>
        /// Places the beam pivot, glow, tower and lantern parts, all on the shared lighthouse
        /// anchor. Their y offsets stack the pieces: tower from 62, lantern room 420–462, roof
        /// 463–475, peak 475–483.
        /// </summary>
        private void BuildLighthouse(
            Transform parent,
            Sprite whiteSprite,
            Sprite beamSprite,
            Sprite towerSprite,
            Sprite glowSprite)
        {
            // The beam pivot has zero size and a pivot at its corner, so it acts as a single point
            // 454 px up, level with the lantern.
            _beamPivot = CreateUIObject("Rotating Lighthouse Beams", parent);
            _beamPivot.anchorMin = LighthouseAnchor;
            _beamPivot.anchorMax = LighthouseAnchor;
            _beamPivot.pivot = Vector2.zero;
            _beamPivot.anchoredPosition = new Vector2(0f, 454f);
            _beamPivot.sizeDelta = Vector2.zero;

            // The right beam has no rotation and reaches rightward. The left one is turned 180°
            // and reaches leftward from the same point.
            _rightBeamGroup = CreateBeam(
                "Right Beam",
                _beamPivot,
                beamSprite,
                Vector3.zero,
                out _rightBeamRect);
            _leftBeamGroup = CreateBeam(
                "Left Beam",
                _beamPivot,
                beamSprite,
                new Vector3(0f, 0f, 180f),
                out _leftBeamRect);
            // These starting alphas match the state Reveal resets to before it starts the loop.
            _leftBeamGroup.alpha = 0.6f;
            _rightBeamGroup.alpha = 0f;

            // A center-pivoted glow at the same 454 px height as the beam origin, so the halo
            // surrounds the point the beams come from.
            CreateAnchoredImage(
                "Lighthouse Light Glow",
                parent,
                glowSprite,
                LighthouseAnchor,
                new Vector2(0.5f, 0.5f),
                new Vector2(0f, 454f),
                new Vector2(210f, 210f),
                new Color(1f, 0.72f, 0.32f, 0.42f));

            var tower = CreateAnchoredImage(
                "Lighthouse Tower",
                parent,
                towerSprite,
                LighthouseAnchor,
                new Vector2(0.5f, 0f),
                new Vector2(0f, 62f),
                new Vector2(124f, 390f),
                Color.white);
            // The rect is 124×390 but the texture is 128×384, so preserveAspect keeps the tower
            // from being stretched to the rect's ratio.
            tower.GetComponent<Image>().preserveAspect = true;

            // Created after the tower, so this base plate overlaps and covers the tower's bottom
            // edge.
            CreateAnchoredImage(
                "Lighthouse Base",
                parent,
                whiteSprite,
                LighthouseAnchor,
                new Vector2(0.5f, 0f),
                new Vector2(0f, 55f),
                new Vector2(158f, 18f),
                new Color(0.16f, 0.21f, 0.29f, 1f));
            CreateAnchoredImage(
                "Lighthouse Window Lower",
                parent,
                whiteSprite,
                LighthouseAnchor,
                new Vector2(0.5f, 0f),
                new Vector2(0f, 170f),
                new Vector2(18f, 34f),
                new Color(0.95f, 0.68f, 0.31f, 0.94f));
            CreateAnchoredImage(
                "Lighthouse Window Upper",
                parent,
                whiteSprite,
                LighthouseAnchor,
                new Vector2(0.5f, 0f),
                new Vector2(0f, 300f),
                new Vector2(16f, 30f),
                new Color(0.95f, 0.68f, 0.31f, 0.94f));
            CreateAnchoredImage(
                "Lantern Room",
                parent,
                whiteSprite,
                LighthouseAnchor,
                new Vector2(0.5f, 0f),
                new Vector2(0f, 420f),
                new Vector2(58f, 42f),
                new Color(0.3f, 0.36f, 0.44f, 1f));
            CreateAnchoredImage(
                "Lantern Glass",
                parent,
                whiteSprite,
                LighthouseAnchor,
                new Vector2(0.5f, 0f),
                new Vector2(0f, 425f),
                new Vector2(38f, 30f),
                new Color(1f, 0.88f, 0.58f, 0.95f));
            CreateAnchoredImage(
                "Lantern Roof",
                parent,
                whiteSprite,
                LighthouseAnchor,
                new Vector2(0.5f, 0f),
                new Vector2(0f, 463f),
                new Vector2(86f, 12f),
                new Color(0.1f, 0.15f, 0.22f, 1f));
            CreateAnchoredImage(
                "Lantern Roof Peak",
                parent,
                whiteSprite,
                LighthouseAnchor,
                new Vector2(0.5f, 0f),
                new Vector2(0f, 475f),
                new Vector2(48f, 8f),
                new Color(0.18f, 0.23f, 0.3f, 1f));
        }

        /// <summary>
        /// Each beam starts at its parent point and extends 1040 px along its local x axis, 360 px
        /// tall and centered vertically. The 512×192 beam texture is stretched to that size.
        /// </summary>
        private CanvasGroup CreateBeam(
            string objectName,
            RectTransform parent,
            Sprite beamSprite,
            Vector3 rotation,
            out RectTransform beamRect)
        {
            beamRect = CreateUIObject(objectName, parent);
            beamRect.anchorMin = new Vector2(0f, 0.5f);
            beamRect.anchorMax = new Vector2(0f, 0.5f);
            // The pivot sits on the left edge, so scaling x shortens the beam toward the lamp
            // instead of toward its middle.
            beamRect.pivot = new Vector2(0f, 0.5f);
            beamRect.anchoredPosition = Vector2.zero;
            beamRect.sizeDelta = new Vector2(1040f, 360f);
            beamRect.localRotation = Quaternion.Euler(rotation);

            var image = beamRect.gameObject.AddComponent<Image>();
            image.sprite = beamSprite;
            image.color = Color.white;
            image.raycastTarget = false;

            // Each beam has its own CanvasGroup, so Reveal can fade its alpha without touching the
            // Image color.
            var group = beamRect.gameObject.AddComponent<CanvasGroup>();
            group.alpha = 1f;
            group.interactable = false;
            group.blocksRaycasts = false;
            return group;
        }

        /// <summary>
        /// Places 78 stars relative to the canvas center with a fixed seed, so the star field is
        /// the same on every run.
        /// </summary>
        private void CreateStars(Transform parent, Sprite whiteSprite)
        {
            var random = new System.Random(1729);

            for (var index = 0; index < 78; index++)
            {
                // x falls in [−900, 900) and y in [55, 465), so every star sits above the center
                // line. Sizes run from 1.2 to 3.6 px and alpha from 0.25 to 0.70.
                var x = (float)(random.NextDouble() * 1800d - 900d);
                var y = (float)(random.NextDouble() * 410d + 55d);
                var size = (float)(random.NextDouble() * 2.4d + 1.2d);
                var alpha = (float)(random.NextDouble() * 0.45d + 0.25d);
                CreateAnchoredImage(
                    "Star " + index,
                    parent,
                    whiteSprite,
                    new Vector2(0.5f, 0.5f),
                    new Vector2(0.5f, 0.5f),
                    new Vector2(x, y),
                    new Vector2(size, size),
                    new Color(0.78f, 0.86f, 1f, alpha));
            }
        }

        /// <summary>
        /// Uses the same full-width anchoring as the shoreline. The result is a dark 250 px band at
        /// 22% alpha that starts 70 px up, right on top of the shoreline strip.
        /// </summary>
        private void CreateEdgeShade(Transform parent, Sprite whiteSprite)
        {
            var shade = CreateAnchoredImage(
                "Horizon Vignette",
                parent,
                whiteSprite,
                new Vector2(0.5f, 0f),
                new Vector2(0.5f, 0f),
                new Vector2(0f, 70f),
                new Vector2(1920f, 250f),
                new Color(0.005f, 0.012f, 0.027f, 0.22f));
            shade.anchorMin = new Vector2(0f, 0f);
            shade.anchorMax = new Vector2(1f, 0f);
            shade.sizeDelta = new Vector2(0f, 250f);
        }

        /// <summary>
        /// A 4-pixel-wide vertical gradient. Row 0 is SkyBottom and row 127 is SkyTop. Bilinear
        /// filtering smooths the gradient when it is stretched across the whole screen.
        /// </summary>
        private Sprite CreateSkySprite()
        {
            const int width = 4;
            const int height = 128;
            var texture = CreateTexture(width, height);
            var pixels = new Color[width * height];

            for (var y = 0; y < height; y++)
            {
                var heightRatio = y / (float)(height - 1);
                var color = Color.Lerp(SkyBottom, SkyTop, heightRatio);
                for (var x = 0; x < width; x++)
                {
                    pixels[y * width + x] = color;
                }
            }

            texture.SetPixels(pixels);
            texture.Apply();
            return CreateSprite(texture);
        }

        /// <summary>
        /// Column 0 is the lamp end. The lit span widens from 0.008 to 0.48 of the texture height,
        /// which gives a cone.
        /// </summary>
        private Sprite CreateBeamSprite()
        {
            const int width = 512;
            const int height = 192;
            var texture = CreateTexture(width, height);
            var pixels = new Color[width * height];

            for (var x = 0; x < width; x++)
            {
                var normalized = x / (float)(width - 1);
                var halfSpan = Mathf.Lerp(0.008f, 0.48f, Mathf.Pow(normalized, 0.82f));
                // Brightness falls from 0.18 at the lamp to about 0.119 at the far end.
                var intensity = 0.18f * (1f - normalized * 0.34f);

                for (var y = 0; y < height; y++)
                {
                    var vertical = Mathf.Abs(y / (float)(height - 1) - 0.5f);
                    // Squaring the falloff makes each column brightest on its center line and
                    // faint toward the cone's edge.
                    var falloff = Mathf.Clamp01(1f - vertical / halfSpan);
                    var alpha = intensity
                        * falloff
                        * falloff
                        * Mathf.SmoothStep(0.02f, 0.35f, normalized);
                    pixels[y * width + x] = new Color(1f, 0.86f, 0.57f, alpha);
                }
            }

            texture.SetPixels(pixels);
            texture.Apply();
            return CreateSprite(texture);
        }

        /// <summary>
        /// Draws a tapered tower, 47 px in radius at the bottom and 25 px at the top, centered on
        /// column 63.5. Its color blends from slate at the base to pale at the top.
        /// </summary>
        private Sprite CreateTowerSprite()
        {
            const int width = 128;
            const int height = 384;
            var texture = CreateTexture(width, height);
            var pixels = new Color[width * height];

            for (var y = 0; y < height; y++)
            {
                var taperRatio = y / (float)(height - 1);
                var radius = Mathf.Lerp(47f, 25f, taperRatio);
                for (var x = 0; x < width; x++)
                {
                    var distance = Mathf.Abs(x - 63.5f);
                    var pixel = new Color(0f, 0f, 0f, 0f);

                    if (distance <= radius)
                    {
                        var edge = radius - distance;
                        pixel = Color.Lerp(
                            new Color(0.30f, 0.36f, 0.43f, 1f),
                            new Color(0.77f, 0.80f, 0.78f, 1f),
                            taperRatio);
                        // The outline takes priority: a pixel within 3 px of the edge stays dark
                        // even inside a stripe row. The two red bands cover rows 79–87 and
                        // 243–251.
                        if (edge < 3f)
                        {
                            pixel = new Color(0.10f, 0.15f, 0.23f, 1f);
                        }
                        else if ((y > 78 && y < 88) || (y > 242 && y < 252))
                        {
                            pixel = new Color(0.42f, 0.17f, 0.20f, 1f);
                        }
                    }

                    pixels[y * width + x] = pixel;
                }
            }

            texture.SetPixels(pixels);
            texture.Apply();
            return CreateSprite(texture);
        }

        /// <summary>
        /// dx and dy run from −1 to 1, so alpha is 1 at the center and reaches 0 at the inscribed
        /// circle, leaving the corners transparent. At distance 0.5, for example, alpha is 0.5^2.2
        /// ≈ 0.22.
        /// </summary>
        private Sprite CreateRadialSprite(int resolution)
        {
            var texture = CreateTexture(resolution, resolution);
            var pixels = new Color[resolution * resolution];

            for (var y = 0; y < resolution; y++)
            {
                for (var x = 0; x < resolution; x++)
                {
                    var dx = (x / (float)(resolution - 1) - 0.5f) * 2f;
                    var dy = (y / (float)(resolution - 1) - 0.5f) * 2f;
                    var distance = Mathf.Sqrt(dx * dx + dy * dy);
                    var alpha = Mathf.Pow(Mathf.Clamp01(1f - distance), 2.2f);
                    pixels[y * resolution + x] = new Color(1f, 0.82f, 0.48f, alpha);
                }
            }

            texture.SetPixels(pixels);
            texture.Apply();
            return CreateSprite(texture);
        }

        /// <summary>
        /// Makes a solid disc that is fully opaque out to 0.92 of the radius, then fades smoothly
        /// to 0 by 0.99, which gives an anti-aliased rim.
        /// </summary>
        private Sprite CreateMoonSprite(int resolution)
        {
            var texture = CreateTexture(resolution, resolution);
            var pixels = new Color[resolution * resolution];

            for (var y = 0; y < resolution; y++)
            {
                for (var x = 0; x < resolution; x++)
                {
                    var dx = (x / (float)(resolution - 1) - 0.5f) * 2f;
                    var dy = (y / (float)(resolution - 1) - 0.5f) * 2f;
                    var distance = Mathf.Sqrt(dx * dx + dy * dy);
                    var alpha = 1f - Mathf.SmoothStep(0f, 1f, Mathf.InverseLerp(0.92f, 0.99f, distance));
                    pixels[y * resolution + x] = new Color(0.78f, 0.86f, 0.96f, alpha);
                }
            }

            texture.SetPixels(pixels);
            texture.Apply();
            return CreateSprite(texture);
        }

        private Sprite CreateSolidSprite(int width, int height, Color color)
        {
            var texture = CreateTexture(width, height);
            var pixels = new Color[width * height];
            for (var index = 0; index < pixels.Length; index++)
            {
                pixels[index] = color;
            }

            texture.SetPixels(pixels);
            texture.Apply();
            return CreateSprite(texture);
        }

        /// <summary>
        /// Creates an RGBA32 texture without mipmaps. Clamp wrapping keeps bilinear sampling from
        /// pulling in color from the opposite edge. The texture is recorded for OnDestroy.
        /// </summary>
        private Texture2D CreateTexture(int width, int height)
        {
            var texture = new Texture2D(width, height, TextureFormat.RGBA32, false);
            texture.name = "Runtime Menu Backdrop Texture";
            texture.filterMode = FilterMode.Bilinear;
            texture.wrapMode = TextureWrapMode.Clamp;
            _runtimeTextures.Add(texture);
            return texture;
        }

        private Sprite CreateSprite(Texture2D texture)
        {
            // The sprite has a centered pivot and 100 pixels per unit. FullRect keeps the whole
            // quad instead of a mesh trimmed to the opaque pixels. Each sprite is recorded for
            // OnDestroy.
            var sprite = Sprite.Create(
                texture,
                new Rect(0f, 0f, texture.width, texture.height),
                new Vector2(0.5f, 0.5f),
                100f,
                0,
                SpriteMeshType.FullRect);
            _runtimeSprites.Add(sprite);
            return sprite;
        }

        /// <summary>
        /// Both image helpers turn off raycastTarget, so no piece of the backdrop can intercept
        /// pointer input.
        /// </summary>
        private static Image CreateImage(
            string objectName,
            Transform parent,
            Sprite sprite,
            Color color)
        {
            var gameObject = new GameObject(
                objectName,
                typeof(RectTransform),
                typeof(Image));
            gameObject.transform.SetParent(parent, false);
            var image = gameObject.GetComponent<Image>();
            image.sprite = sprite;
            image.color = color;
            image.raycastTarget = false;
            return image;
        }

        /// <summary>
        /// Setting the same point for both anchors makes sizeDelta an absolute size in pixels. The
        /// method returns the RectTransform, which lets callers stretch the element afterwards.
        /// </summary>
        private static RectTransform CreateAnchoredImage(
            string objectName,
            Transform parent,
            Sprite sprite,
            Vector2 anchor,
            Vector2 pivot,
            Vector2 position,
            Vector2 size,
            Color color)
        {
            var gameObject = new GameObject(
                objectName,
                typeof(RectTransform),
                typeof(Image));
            gameObject.transform.SetParent(parent, false);
            var rect = gameObject.GetComponent<RectTransform>();
            rect.anchorMin = anchor;
            rect.anchorMax = anchor;
            rect.pivot = pivot;
            rect.anchoredPosition = position;
            rect.sizeDelta = size;
            var image = gameObject.GetComponent<Image>();
            image.sprite = sprite;
            image.color = color;
            image.raycastTarget = false;
            return rect;
        }

        private static RectTransform CreateUIObject(string objectName, Transform parent)
        {
            var gameObject = new GameObject(objectName, typeof(RectTransform));
            gameObject.transform.SetParent(parent, false);
            return gameObject.GetComponent<RectTransform>();
        }

        /// <summary>
        /// Fills the parent completely, with zero offsets and unit scale.
        /// </summary>
        private static void Stretch(RectTransform rect)
        {
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.offsetMin = Vector2.zero;
            rect.offsetMax = Vector2.zero;
            rect.localScale = Vector3.one;
        }

        /// <summary>
        /// Kills tweens on every target that could hold one. The beam loop and its nested scale
        /// tweens are targeted at the pivot, so killing the pivot's tweens ends them.
        /// </summary>
        private void OnDestroy()
        {
            if (_canvasGroup != null)
            {
                _canvasGroup.DOKill();
            }

            if (_beamPivot != null)
            {
                _beamPivot.DOKill();
            }

            if (_leftBeamGroup != null)
            {
                _leftBeamGroup.DOKill();
            }

            if (_rightBeamGroup != null)
            {
                _rightBeamGroup.DOKill();
            }

            if (_musicSource != null)
            {
                _musicSource.Stop();
            }

            // Sprites are destroyed before the textures they reference. The null checks skip
            // assets that were already destroyed elsewhere.
            for (var index = 0; index < _runtimeSprites.Count; index++)
            {
                if (_runtimeSprites[index] != null)
                {
                    Object.Destroy(_runtimeSprites[index]);
                }
            }

            for (var index = 0; index < _runtimeTextures.Count; index++)
            {
                if (_runtimeTextures[index] != null)
                {
                    Object.Destroy(_runtimeTextures[index]);
                }
            }
        }
    }
}
