/*
 * Runs an end-of-level cutscene once a player enters this object's 2D trigger. Player control is
 * taken away, and the character is walked right on every physics step until its collider has left
 * the camera view. A coroutine then fades a runtime-built overlay to black and fades out other
 * active AudioSources. It starts an ending clip through the audio settings controller, dims the
 * overlay, pans the camera and shows the story lines one after another. Last, it builds a final
 * screen whose button loads the MainMenu scene. The canvas is built in Awake, so every later step
 * can use its overlay and text groups, and all tweens run on unscaled time.
 */
using System.Collections;
using DG.Tweening;
using JamProject.Features.Audio.Settings.Service;
using JamProject.Features.Audio.Settings.View;
using JamProject.Features.Gameplay.Player.Bootstrap;
using JamProject.Features.Gameplay.Player.View;
using JamProject.Features.UI.Menu;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem.UI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace JamProject.Features.Gameplay.Ending.Bootstrap
{
    /// <summary>
    /// Needs a 2D collider on this object for OnTriggerEnter2D to fire, but Awake only switches it
    /// to trigger mode when it is a BoxCollider2D.
    /// </summary>
    public sealed class EndTriggerBootstrap : MonoBehaviour
    {
        [Header("Automatic walk")]
        [SerializeField, Min(0.1f)] private float _automaticWalkSpeed = 2.5f;
        /// <summary>
        /// Measured in viewport units, as a fraction of view width. With 0.025, the player's left
        /// edge must pass viewport x 1.025, which is 2.5% of the view width beyond the right
        /// border.
        /// </summary>
        [SerializeField, Min(0f)] private float _viewportExitMargin = 0.025f;

        [Header("Ending audio and camera")]
        [SerializeField] private AudioClip _rainyWindowClip;
        /// <summary>
        /// World coordinates for the pan; the camera keeps its own Z throughout.
        /// </summary>
        [SerializeField] private float _cinematicCameraStartX = 16.59f;
        [SerializeField] private float _cinematicCameraStartY = 2.35f;
        [SerializeField] private float _cinematicCameraEndX = 404.30f;
        [SerializeField] private float _cinematicCameraEndY = 2.35f;
        /// <summary>
        /// Seconds of unscaled time. The four story lines take 4 × (1.2 + 17.6 + 1.2) = 80 s, so
        /// the default pan ends as the last line fades out, and PlayEndingSequence completes it if
        /// it is still running.
        /// </summary>
        [SerializeField, Min(1f)] private float _cameraPanDuration = 80f;
        /// <summary>
        /// Used both for the overlay fade to black and for every audio fade joined into the same
        /// sequence.
        /// </summary>
        [SerializeField, Min(0.1f)] private float _fadeDuration = 2.2f;

        private static readonly Color TextColor = new Color(0.91f, 0.89f, 0.86f, 1f);
        private static readonly Color ButtonColor = new Color(0.58f, 0.075f, 0.11f, 1f);

        /// <summary>
        /// Shown in order by ShowStoryLine, 20 s each.
        /// </summary>
        private static readonly string[] StoryLines =
        {
            "Вскоре, вы успешно добрались до маяка. Поднявшись на маяк, вы зажгли прожектор. Яркий свет озарил деревню, и впервые за 2 недели страшных кошмаров и 2 пропавших душ люди спят спокойно",

            "Монстры подстерегали повсюду, поэтому вы решили переночевать на маяке. Впрочем, здесь было по своему уютно - гул прожектора и свет тысячи звёзд на небе позволили быстро расслабиться после столь напряжённой погони.",

            "Смотря на ночное небо, душу объяли неизъяснимые чувства - спокойствие, тишина... и радость за то, что вы смогли избавить деревню от бессонницы.",

            "Вы шли и верили, что сможете помочь людям. И вы смогли. Потому что вы не дали погаснуть огню в вашем сердце, который направлял вас. Вы верили в себя. И это главное."
        };

        /// <summary>
        /// Also works as a latch: once set, later trigger entries are ignored.
        /// </summary>
        private PlayerBootstrap _player;
        private PlayerMovementView _playerMovementView;
        private Collider2D _playerCollider;
        private Camera _camera;
        /// <summary>
        /// _isWalking is true from capture until the player leaves the view; _sequenceStarted is
        /// set when the coroutine starts; _returningToMenu stops a second scene load.
        /// </summary>
        private bool _isWalking;
        private bool _sequenceStarted;
        private bool _returningToMenu;

        private Canvas _canvas;
        private CanvasGroup _blackOverlayGroup;
        private CanvasGroup _storyTextGroup;
        private Text _storyText;
        /// <summary>
        /// Created only when the ending clip starts. It is skipped by the silencing pass and
        /// unregistered in OnDestroy.
        /// </summary>
        private AudioSource _rainyAudioSource;
        private Tween _cameraPanTween;
        private MainMenuBackdropView _menuBackdrop;

        /// <summary>
        /// Builds the canvas before any trigger can fire, because the sequence code reads its
        /// fields without null checks.
        /// </summary>
        private void Awake()
        {
            var trigger = GetComponent<BoxCollider2D>();

            if (trigger != null)
            {
                trigger.isTrigger = true;
            }

            CreateCanvas();
        }

        /// <summary>
        /// Kills the camera pan and the overlay and text fades without completing them, then
        /// unregisters and stops the ending music source.
        /// </summary>
        private void OnDestroy()
        {
            if (_cameraPanTween != null && _cameraPanTween.IsActive())
            {
                _cameraPanTween.Kill(false);
            }

            if (_blackOverlayGroup != null)
            {
                _blackOverlayGroup.DOKill(false);
            }

            if (_storyTextGroup != null)
            {
                _storyTextGroup.DOKill(false);
            }

            if (_rainyAudioSource != null)
            {
                AudioSettingsController.Instance?.UnregisterSource(_rainyAudioSource);
                _rainyAudioSource.Stop();
            }
        }

        /// <summary>
        /// Ignored once a player is captured or the sequence is running.
        /// </summary>
        private void OnTriggerEnter2D(Collider2D other)
        {
            if (_player != null || _sequenceStarted)
            {
                return;
            }

            // Searched in parents so a collider on a child of the player still counts.
            var player = other.GetComponentInParent<PlayerBootstrap>();

            if (player == null)
            {
                return;
            }

            var movementView = player.GetComponentInChildren<PlayerMovementView>();

            // The player is not captured here, so a later entry can try again.
            if (movementView == null)
            {
                Debug.LogError("End Trigger could not find PlayerMovementView.", this);
                return;
            }

            _player = player;
            _playerMovementView = movementView;
            // The root collider is preferred for the exit test; if it is missing, the collider
            // that entered is used.
            _playerCollider = player.GetComponent<Collider2D>();

            if (_playerCollider == null)
            {
                _playerCollider = other;
            }

            // May be null; then the exit test falls back to a distance check and the camera pan is
            // skipped.
            _camera = Camera.main;

            _player.SetControlsEnabled(false);
            // Facing +1 matches the positive walk speed applied in FixedUpdate.
            _playerMovementView.SetFacingDirection(1f);
            StopCameraFollow();

            _isWalking = true;
        }

        private void FixedUpdate()
        {
            if (!_isWalking || _playerMovementView == null)
            {
                return;
            }

            // Overrides only horizontal velocity on each physics step and keeps the current
            // vertical velocity, so falling still works while walking.
            _playerMovementView.SetVelocity(_automaticWalkSpeed, _playerMovementView.VerticalVelocity);
        }

        /// <summary>
        /// Runs once per capture: clearing _isWalking stops later frames from starting the
        /// coroutine again.
        /// </summary>
        private void Update()
        {
            if (!_isWalking || _playerMovementView == null)
            {
                return;
            }

            if (!HasFullyLeftCameraView())
            {
                return;
            }

            _isWalking = false;
            _sequenceStarted = true;
            _playerMovementView.SetVelocity(0f, 0f);
            StartCoroutine(PlayEndingSequence());
        }

        private bool HasFullyLeftCameraView()
        {
            if (_camera == null)
            {
                // With no camera, the player counts as gone once it is more than 8 world units
                // right of the trigger.
                return _playerMovementView.transform.position.x > transform.position.x + 8f;
            }

            // Fallback is a 1×1×1 box centred on the player's position.
            var bounds = _playerCollider != null
                ? _playerCollider.bounds
                : new Bounds(_playerMovementView.transform.position, Vector3.one);
            // The left edge (min.x) is used so the whole body is off screen before the test
            // passes; the player's own Z feeds WorldToViewportPoint.
            var leftEdge = new Vector3(
                bounds.min.x,
                bounds.center.y,
                _playerMovementView.transform.position.z);
            var viewportPoint = _camera.WorldToViewportPoint(leftEdge);
            return viewportPoint.x > 1f + _viewportExitMargin;
        }

        /// <summary>
        /// Disables both follow components so the camera stays still while the player walks out;
        /// nothing in this class turns them back on.
        /// </summary>
        private void StopCameraFollow()
        {
            if (_camera == null)
            {
                return;
            }

            var vertical = _camera.GetComponent<VerticalCameraFollow2D>();

            if (vertical != null)
            {
                vertical.enabled = false;
            }

            var cursor = _camera.GetComponent<PlayerCursorCameraFollow>();

            if (cursor != null)
            {
                cursor.enabled = false;
            }
        }

        /// <summary>
        /// The steps must run in this order: full black and silence first, then music, then the
        /// overlay lifts only to 0.62 alpha so the panning scene shows dimmed behind the text.
        /// </summary>
        private IEnumerator PlayEndingSequence()
        {
            yield return FadeToBlackAndSilence();
            yield return StartRainyWindowMusic();

            yield return _blackOverlayGroup
                .DOFade(0.62f, 3f)
                .SetEase(Ease.InOutSine)
                .SetUpdate(true)
                .WaitForCompletion();

            StartCameraPan();

            foreach (var line in StoryLines)
            {
                yield return ShowStoryLine(line);
            }

            // Snaps the camera to the pan's end point before the final screen if the story
            // finished first.
            if (_cameraPanTween != null && _cameraPanTween.IsActive())
            {
                _cameraPanTween.Complete();
            }

            ShowFinalScreen();
        }

        private IEnumerator FadeToBlackAndSilence()
        {
            _blackOverlayGroup.blocksRaycasts = true;

            var fade = DOTween.Sequence().SetUpdate(true);
            fade.Append(_blackOverlayGroup.DOFade(1f, _fadeDuration)
                .SetEase(Ease.InOutSine)
                .SetUpdate(true));

            // Finds only active sources; any sound started after this call is not faded.
            var sources = FindObjectsByType<AudioSource>(FindObjectsSortMode.None);
            var settings = AudioSettingsController.Instance;

            for (var i = 0; i < sources.Length; i++)
            {
                var source = sources[i];

                if (source == null || source == _rainyAudioSource)
                {
                    continue;
                }

                // Each source is detached from its settings binding and the controller, and tweens
                // already targeting it are killed before its own fade starts.
                var binding = source.GetComponent<AudioSourceSettingsBinding>();

                if (binding != null)
                {
                    binding.enabled = false;
                }

                settings?.UnregisterSource(source);
                DOTween.Kill(source, false);

                // The getter and setter check for null in case a source is destroyed mid-fade.
                // SetTarget ties the tween to the source so a later DOTween.Kill(source) can find
                // it.
                var audioFade = DOTween.To(
                        () => source != null ? source.volume : 0f,
                        value =>
                        {
                            if (source != null)
                            {
                                source.volume = value;
                            }
                        },
                        0f,
                        _fadeDuration)
                    .SetTarget(source)
                    .SetEase(Ease.InOutSine)
                    .SetUpdate(true)
                    .OnComplete(() =>
                    {
                        if (source != null)
                        {
                            source.Stop();
                        }
                    });

                // Joined fades run alongside the overlay fade, so the whole sequence lasts
                // _fadeDuration.
                fade.Join(audioFade);
            }

            yield return fade.WaitForCompletion();
        }

        private IEnumerator StartRainyWindowMusic()
        {
            // A missing or unloadable clip is logged and the ending goes on in silence.
            if (_rainyWindowClip == null)
            {
                Debug.LogError("Rainy Window Reflections clip is not assigned to End Trigger.", this);
                yield break;
            }

            if (_rainyWindowClip.loadState != AudioDataLoadState.Loaded)
            {
                // Starts loading, then polls once per frame while the state is Loading. A Failed
                // state falls through to the check below.
                _rainyWindowClip.LoadAudioData();

                while (_rainyWindowClip.loadState == AudioDataLoadState.Loading)
                {
                    yield return null;
                }
            }

            if (_rainyWindowClip.loadState != AudioDataLoadState.Loaded)
            {
                Debug.LogError("Rainy Window Reflections could not be loaded.", this);
                yield break;
            }

            var settings = AudioSettingsController.Instance;

            // Creates a controller when none exists so the source has somewhere to register.
            if (settings == null)
            {
                var settingsObject = new GameObject("Audio Settings Controller");
                settings = settingsObject.AddComponent<AudioSettingsController>();
            }

            var musicObject = new GameObject("Ending - Rainy Window Reflections");
            musicObject.transform.SetParent(transform, false);

            _rainyAudioSource = musicObject.AddComponent<AudioSource>();
            _rainyAudioSource.clip = _rainyWindowClip;
            _rainyAudioSource.loop = false;
            _rainyAudioSource.playOnAwake = false;
            _rainyAudioSource.spatialBlend = 0f;
            _rainyAudioSource.panStereo = 0f;
            _rainyAudioSource.dopplerLevel = 0f;
            _rainyAudioSource.ignoreListenerPause = true;
            _rainyAudioSource.mute = false;
            _rainyAudioSource.volume = 0f;

            settings.RegisterSource(_rainyAudioSource, AudioChannel.Music, 0.65f);
            // Volume is set to 0 again after registering so playback starts silent whatever
            // registration did.
            _rainyAudioSource.volume = 0f;
            _rainyAudioSource.Play();

            // At a near-zero music setting the clip plays silently and the fade-in is skipped.
            if (settings.MusicVolume <= 0.001f)
            {
                Debug.LogWarning("Ending music is muted by the Music volume setting.", this);
                yield break;
            }

            // Fades to 0.65 times the music setting; for example, a setting of 0.8 gives 0.52 over
            // 3 s.
            yield return _rainyAudioSource
                .DOFade(0.65f * settings.MusicVolume, 3f)
                .SetEase(Ease.InOutSine)
                .SetUpdate(true)
                .WaitForCompletion();
        }

        /// <summary>
        /// Jumps the camera to the start point, then moves it at constant speed to the end point.
        /// With no camera, _cameraPanTween stays null, which the sequence's checks allow for.
        /// </summary>
        private void StartCameraPan()
        {
            if (_camera == null)
            {
                return;
            }

            var cameraTransform = _camera.transform;
            var cameraPosition = cameraTransform.position;
            cameraTransform.position = new Vector3(
                _cinematicCameraStartX,
                _cinematicCameraStartY,
                cameraPosition.z);

            var target = new Vector3(
                _cinematicCameraEndX,
                _cinematicCameraEndY,
                cameraPosition.z);

            _cameraPanTween = cameraTransform
                .DOMove(target, _cameraPanDuration, false)
                .SetEase(Ease.Linear)
                .SetUpdate(true);
        }

        /// <summary>
        /// Each line takes 1.2 s to fade in, holds for 17.6 s of real time and takes 1.2 s to fade
        /// out. Alpha is reset first so a new line never flashes at full opacity.
        /// </summary>
        private IEnumerator ShowStoryLine(string line)
        {
            _storyText.text = line;
            _storyTextGroup.alpha = 0f;

            yield return _storyTextGroup
                .DOFade(1f, 1.2f)
                .SetEase(Ease.InOutSine)
                .SetUpdate(true)
                .WaitForCompletion();

            yield return new WaitForSecondsRealtime(17.60f);

            yield return _storyTextGroup
                .DOFade(0f, 1.2f)
                .SetEase(Ease.InOutSine)
                .SetUpdate(true)
                .WaitForCompletion();
        }

        private void ShowFinalScreen()
        {
            // The backdrop and the overlay fade-out both use 2.4 s, so the menu art appears as the
            // black lifts.
            _menuBackdrop = _canvas.gameObject.AddComponent<MainMenuBackdropView>();
            _menuBackdrop.Initialize(_canvas.transform, null, 0f);
            _menuBackdrop.Reveal(2.4f);

            _blackOverlayGroup.blocksRaycasts = false;
            _blackOverlayGroup.DOFade(0f, 2.4f)
                .SetEase(Ease.InOutSine)
                .SetUpdate(true);

            // Button clicks need an EventSystem in the scene.
            CreateEventSystem();

            var finalObject = CreateUIObject("Ending Screen", _canvas.transform);
            Stretch(finalObject.GetComponent<RectTransform>());

            var finalGroup = finalObject.AddComponent<CanvasGroup>();
            finalGroup.alpha = 0f;
            finalGroup.interactable = false;
            finalGroup.blocksRaycasts = false;

            var title = CreateText("End Title", finalObject.transform, 76, TextColor);
            title.fontStyle = FontStyle.Bold;
            title.text = "КОНЕЦ";
            var titleRect = title.rectTransform;
            // SetCenteredRect sets the resting layout at y 305, then the title is moved to y 560
            // so the sequence can slide it down into place.
            SetCenteredRect(titleRect, new Vector2(0f, 305f), new Vector2(1500f, 140f));
            titleRect.anchoredPosition = new Vector2(0f, 560f);

            var thanks = CreateText("End Thanks", finalObject.transform, 32, TextColor);
            SetCenteredRect(thanks.rectTransform, new Vector2(0f, 165f), new Vector2(1500f, 110f));
            thanks.text = "Спасибо, что сыграли в мою игру <3";
            // The thanks text starts transparent through its own colour and is faded in by DOFade
            // on the Text.
            thanks.color = new Color(TextColor.r, TextColor.g, TextColor.b, 0f);

            var menuButton = CreateMenuButton(finalObject.transform);
            var buttonRect = menuButton.GetComponent<RectTransform>();
            var buttonGroup = menuButton.GetComponent<CanvasGroup>();
            SetCenteredRect(buttonRect, new Vector2(0f, -260f), new Vector2(360f, 82f));
            // The button starts 130 units below its resting spot and tilted -5°, then springs back
            // in the sequence.
            buttonRect.anchoredPosition = new Vector2(0f, -390f);
            buttonRect.localRotation = Quaternion.Euler(0f, 0f, -5f);
            menuButton.onClick.AddListener(ReturnToMainMenu);

            // Timeline: group fades in over 0–1.2 s, title slides over 0–2.2 s, thanks fades over
            // 0.8–2.1 s, and the button fades, slides and unrotates over 1.7–2.45 s.
            var finalSequence = DOTween.Sequence().SetUpdate(true);
            finalSequence.Append(finalGroup.DOFade(1f, 1.2f).SetEase(Ease.InOutSine));
            finalSequence.Join(titleRect
                .DOAnchorPos(new Vector2(0f, 305f), 2.2f, false)
                .SetEase(Ease.OutCubic)
                .SetUpdate(true));
            finalSequence.Insert(0.8f, thanks.DOFade(1f, 1.3f)
                .SetEase(Ease.InOutSine)
                .SetUpdate(true));
            finalSequence.Insert(1.7f, buttonGroup.DOFade(1f, 0.5f)
                .SetEase(Ease.InOutSine)
                .SetUpdate(true));
            finalSequence.Insert(1.7f, buttonRect
                .DOAnchorPos(new Vector2(0f, -260f), 0.75f, false)
                .SetEase(Ease.OutBack)
                .SetUpdate(true));
            finalSequence.Insert(1.7f, buttonRect
                .DOLocalRotate(Vector3.zero, 0.7f, RotateMode.Fast)
                .SetEase(Ease.OutBack)
                .SetUpdate(true));
            // Input is enabled only after every animation ends, and then an endless punch-rotation
            // wobble starts on the button.
            finalSequence.OnComplete(() =>
            {
                finalGroup.interactable = true;
                finalGroup.blocksRaycasts = true;
                buttonGroup.interactable = true;
                buttonGroup.blocksRaycasts = true;
                menuButton.interactable = true;

                buttonRect.DOPunchRotation(new Vector3(0f, 0f, 3.5f), 0.75f, 8, 0.65f)
                    .SetLoops(-1)
                    .SetUpdate(true);
            });
        }

        /// <summary>
        /// The button starts hidden, non-interactable and unclickable, and ShowFinalScreen turns
        /// these on. Its disabled colour equals its normal colour, so the locked state does not
        /// look greyed out.
        /// </summary>
        private Button CreateMenuButton(Transform parent)
        {
            var buttonObject = CreateUIObject("Menu Button", parent);
            var image = buttonObject.AddComponent<Image>();

            image.color = ButtonColor;

            var outline = buttonObject.AddComponent<Outline>();
            outline.effectColor = new Color(0.45f, 0.075f, 0.10f, 1f);
            outline.effectDistance = new Vector2(1.5f, 1.5f);
            outline.useGraphicAlpha = false;

            var buttonGroup = buttonObject.AddComponent<CanvasGroup>();
            buttonGroup.alpha = 0f;
            buttonGroup.interactable = false;
            buttonGroup.blocksRaycasts = false;

            var button = buttonObject.AddComponent<Button>();
            button.targetGraphic = image;

            var colors = button.colors;
            colors.normalColor = ButtonColor;
            colors.highlightedColor = Color.Lerp(ButtonColor, Color.white, 0.14f);
            colors.pressedColor = Color.Lerp(ButtonColor, Color.black, 0.22f);
            colors.selectedColor = colors.highlightedColor;
            colors.disabledColor = ButtonColor;
            colors.colorMultiplier = 1f;
            button.colors = colors;
            button.interactable = false;

            var buttonText = CreateText("Menu Button Label", buttonObject.transform, 28, TextColor);
            buttonText.fontStyle = FontStyle.Bold;
            Stretch(buttonText.rectTransform);
            buttonText.text = "МЕНЮ";

            return button;
        }

        /// <summary>
        /// Blocks repeat clicks from starting more than one load.
        /// </summary>
        private void ReturnToMainMenu()
        {
            if (_returningToMenu)
            {
                return;
            }

            _returningToMenu = true;
            SceneManager.LoadScene("MainMenu", LoadSceneMode.Single);
        }

        /// <summary>
        /// The canvas draws at sorting order 100 in overlay mode. Its scaler uses a 1920×1080
        /// reference with 0.5 match, so every size and position in this class is in reference
        /// units.
        /// </summary>
        private void CreateCanvas()
        {
            var canvasObject = new GameObject(
                "Ending Canvas",
                typeof(RectTransform),
                typeof(Canvas),
                typeof(CanvasScaler),
                typeof(GraphicRaycaster));

            _canvas = canvasObject.GetComponent<Canvas>();
            _canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            _canvas.pixelPerfect = true;
            _canvas.sortingOrder = 100;

            var scaler = canvasObject.GetComponent<CanvasScaler>();
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            scaler.referenceResolution = new Vector2(1920f, 1080f);
            scaler.screenMatchMode = CanvasScaler.ScreenMatchMode.MatchWidthOrHeight;
            scaler.matchWidthOrHeight = 0.5f;

            // Made before the story text, so the text draws over the blackout; the final screen's
            // objects are added later and draw over both.
            var blackoutObject = CreateUIObject("Ending Blackout", _canvas.transform);
            Stretch(blackoutObject.GetComponent<RectTransform>());

            var blackoutImage = blackoutObject.AddComponent<Image>();
            blackoutImage.color = Color.black;
            blackoutImage.raycastTarget = false;

            _blackOverlayGroup = blackoutObject.AddComponent<CanvasGroup>();
            _blackOverlayGroup.alpha = 0f;
            _blackOverlayGroup.interactable = false;
            _blackOverlayGroup.blocksRaycasts = false;

            var storyObject = CreateUIObject("Ending Story Text", _canvas.transform);
            Stretch(storyObject.GetComponent<RectTransform>());

            _storyTextGroup = storyObject.AddComponent<CanvasGroup>();
            _storyTextGroup.alpha = 0f;
            _storyTextGroup.interactable = false;
            _storyTextGroup.blocksRaycasts = false;

            _storyText = CreateText("Story Text", storyObject.transform, 31, TextColor);
            _storyText.lineSpacing = 1.30f;
            SetCenteredRect(_storyText.rectTransform, Vector2.zero, new Vector2(1460f, 470f));
        }

        /// <summary>
        /// Does nothing if any EventSystem already exists; otherwise it creates one with an Input
        /// System UI module and its default actions.
        /// </summary>
        private static void CreateEventSystem()
        {
            if (FindObjectOfType<EventSystem>() != null)
            {
                return;
            }

            var eventSystemObject = new GameObject(
                "Ending Event System",
                typeof(EventSystem));

            var inputModule = eventSystemObject.AddComponent<InputSystemUIInputModule>();
            inputModule.AssignDefaultActions();
        }

        private static GameObject CreateUIObject(string objectName, Transform parent)
        {
            var gameObject = new GameObject(objectName, typeof(RectTransform));
            gameObject.transform.SetParent(parent, false);
            return gameObject;
        }

        private static Text CreateText(
            string objectName,
            Transform parent,
            int fontSize,
            Color color)
        {
            var textObject = CreateUIObject(objectName, parent);
            var text = textObject.AddComponent<Text>();
            // Uses Unity's built-in runtime font, so no font asset needs to be assigned.
            text.font = Resources.GetBuiltinResource<Font>("LegacyRuntime.ttf");
            text.fontSize = fontSize;
            text.fontStyle = FontStyle.Normal;
            text.color = color;
            text.alignment = TextAnchor.MiddleCenter;
            text.horizontalOverflow = HorizontalWrapMode.Wrap;
            text.verticalOverflow = VerticalWrapMode.Overflow;
            text.resizeTextForBestFit = false;
            text.raycastTarget = false;
            return text;
        }

        /// <summary>
        /// Makes the rect fill its parent exactly.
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
        /// Anchors and pivots the rect at the parent's centre, with the given offset and size.
        /// </summary>
        private static void SetCenteredRect(RectTransform rect, Vector2 position, Vector2 size)
        {
            rect.anchorMin = new Vector2(0.5f, 0.5f);
            rect.anchorMax = new Vector2(0.5f, 0.5f);
            rect.pivot = new Vector2(0.5f, 0.5f);
            rect.anchoredPosition = position;
            rect.sizeDelta = size;
            rect.localScale = Vector3.one;
        }
    }
}
