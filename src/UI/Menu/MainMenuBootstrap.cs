/*
 * Builds the whole main menu in code on one GameObject and runs its screens with DOTween sequences
 * on unscaled time. Awake creates the audio sources, a scaled overlay canvas, the backdrop, an
 * EventSystem if none exists, and every screen hidden, then starts the warning coroutine. Flow
 * goes warning, dismissal, staggered menu intro, then either the settings panel (through the
 * controller's Opened and Closed events) or the story choice, optional story text, and a fade to
 * black that loads the gameplay scene. Screens swap by CanvasGroup alpha, interactable and
 * blocksRaycasts, and three bool latches stop repeated clicks from restarting a step.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem.UI;
using DG.Tweening;
using System.Collections;
using JamProject.Features.Audio.Settings.Service;
using JamProject.Features.Audio.Settings.View;

namespace JamProject.Features.UI.Menu
{
    public sealed class MainMenuBootstrap : MonoBehaviour
    {
        /// <summary>
        /// Passed once to the backdrop view in BuildMenuBackground; changing it after Awake has no
        /// effect here.
        /// </summary>
        [SerializeField, Range(0f, 1f)] private float _backgroundMusicVolume = 0.45f;
        [SerializeField] private AudioClip _whiteNoiseClip;
        [SerializeField] private AudioClip _turnOffTvClip;
        [SerializeField] private AudioClip _backgroundMusicClip;
        /// <summary>
        /// Duration handed to the backdrop's Reveal once the warning has closed; the Min of 0.1
        /// keeps the fade from being instant.
        /// </summary>
        [SerializeField, Min(0.1f)] private float _backgroundFadeDuration = 1.8f;
        /// <summary>
        /// Real-time wait before the warning fades in and the white noise starts.
        /// </summary>
        [SerializeField, Min(0f)] private float _warningDelay = 0.9f;
        /// <summary>
        /// Counted from the end of the 0.55 s warning fade, so with defaults the button starts
        /// rising 0.9 + 0.55 + 5 = 6.45 s after Awake.
        /// </summary>
        [SerializeField, Min(0f)] private float _warningButtonDelay = 5f;
        /// <summary>
        /// Checked for blank text before the fade starts and again before loading, so an empty name
        /// logs an error instead of loading.
        /// </summary>
        [SerializeField] private string _gameplaySceneName = "SampleScene";

        private AudioSettingsController _audioSettings;
        private AudioSource _whiteNoiseSource;
        private AudioSource _turnOffTvSource;
        private Canvas _canvas;
        private MainMenuBackdropView _menuBackdrop;
        private GameObject _warningRoot;
        private RectTransform _warningRect;
        private CanvasGroup _warningGroup;
        private RectTransform _understoodRect;
        private CanvasGroup _understoodGroup;
        private Button _understoodButton;
        private CanvasGroup _mainMenuGroup;
        private AnimatedMenuItem _titleItem;
        private AnimatedMenuItem _playItem;
        private AnimatedMenuItem _settingsItem;
        private AnimatedMenuItem _exitItem;
        private Button _playButton;
        private Button _settingsButton;
        private Button _exitButton;
        private GameObject _storyChoiceRoot;
        private CanvasGroup _storyChoiceGroup;
        private RectTransform _storyChoicePanelRect;
        private AnimatedMenuItem _storyChoiceYesItem;
        private AnimatedMenuItem _storyChoiceNoItem;
        private GameObject _storyScreenRoot;
        private CanvasGroup _storyScreenGroup;
        private CanvasGroup _storyTextGroup;
        private AnimatedMenuItem _journeyItem;
        private GameObject _transitionRoot;
        private CanvasGroup _transitionGroup;
        /// <summary>
        /// One-way latch: once set, every play-flow handler returns early, so the fade and the
        /// scene load run only once.
        /// </summary>
        private bool _gameplayTransitionStarted;
        private GameObject _settingsRoot;
        private CanvasGroup _settingsGroup;
        private RectTransform _settingsPanelRect;
        private SettingsMenuController _settingsMenuController;
        /// <summary>
        /// Set on the first click of the understood button; it also stops the delayed button reveal
        /// if the warning is already closing.
        /// </summary>
        private bool _warningIsClosing;
        /// <summary>
        /// Mirrors the settings controller's Opened and Closed events so each handler acts only on
        /// a real change of state.
        /// </summary>
        private bool _settingsIsOpen;

        /// <summary>
        /// Fill colour of the full-screen image placed first under the canvas, behind every screen.
        /// </summary>
        private static readonly Color BackgroundColor = new(0.008f, 0.010f, 0.014f, 1f);
        /// <summary>
        /// Shared by the warning button, the play button, the Yes button and the journey button.
        /// </summary>
        private static readonly Color AccentColor = new(0.58f, 0.075f, 0.11f, 1f);
        private static readonly Color TextColor = new(0.91f, 0.89f, 0.86f, 1f);

        private void Awake()
        {
            // Resets time scale in case the previous scene left it paused; the tweens and waits
            // here use unscaled time anyway.
            Time.timeScale = 1f;

            // Adds a listener only when this object has none, so the menu's audio sources can be
            // heard.
            if (GetComponent<AudioListener>() == null)
            {
                gameObject.AddComponent<AudioListener>();
            }

            // Order matters: the canvas must exist before any Build method, since each parents to
            // _canvas.transform, and later children draw above earlier ones, so the fade-to-black
            // screen built last covers everything.
            InitializeAudio();
            CreateCanvas();
            BuildMenuBackground();
            CreateEventSystem();
            BuildWarningScreen();
            BuildMainMenu();
            BuildSettingsScreen();
            BuildPlayFlowScreens();
            // Kept running as a coroutine on this component, so it stops if the object is disabled
            // or destroyed.
            StartCoroutine(ShowWarningSequence());
        }

        /// <summary>
        /// Stops the looping noise and detaches both settings handlers so the controller keeps no
        /// reference to this object.
        /// </summary>
        private void OnDestroy()
        {
            if (_whiteNoiseSource != null)
            {
                _whiteNoiseSource.Stop();
            }

            if (_settingsMenuController != null)
            {
                // The controller is added to this same GameObject, so it is destroyed with it;
                // unsubscribing still keeps the order of teardown from mattering.
                _settingsMenuController.Opened -= HandleSettingsOpened;
                _settingsMenuController.Closed -= HandleSettingsClosed;
            }
        }

        private void InitializeAudio()
        {
            // Reuses an existing AudioSettingsController if Instance returns one, otherwise
            // creates a new GameObject carrying the component.
            _audioSettings = AudioSettingsController.Instance;
            if (_audioSettings == null)
            {
                GameObject controllerObject = new("Audio Settings Controller");
                _audioSettings = controllerObject.AddComponent<AudioSettingsController>();
            }

            // Both sources are built in every case; a missing clip only logs a warning and later
            // Play calls check the clip first.
            _whiteNoiseSource = CreateEffectAudioSource(
                "Warning White Noise",
                _whiteNoiseClip,
                loop: true,
                baseVolume: 0.46f);
            _turnOffTvSource = CreateEffectAudioSource(
                "TV Turn Off",
                _turnOffTvClip,
                loop: false,
                baseVolume: 0.85f);
        }

        /// <summary>
        /// Creates a child GameObject with a non-spatial AudioSource set to the given base volume,
        /// plus an AudioSourceSettingsBinding set to the Effects channel with the same base volume.
        /// </summary>
        private AudioSource CreateEffectAudioSource(
            string objectName,
            AudioClip clip,
            bool loop,
            float baseVolume)
        {
            GameObject sourceObject = new(objectName);
            // Passing false keeps the child's local transform, so it sits at this object's
            // position.
            sourceObject.transform.SetParent(transform, false);

            AudioSource source = sourceObject.AddComponent<AudioSource>();
            source.clip = clip;
            source.loop = loop;
            source.playOnAwake = false;
            // 0 makes the sound fully 2D, so listener position has no effect on loudness.
            source.spatialBlend = 0f;
            source.volume = baseVolume;

            AudioSourceSettingsBinding binding = sourceObject.AddComponent<AudioSourceSettingsBinding>();
            binding.SetChannel(AudioChannel.Effects);
            binding.SetBaseVolume(baseVolume);

            // The source is still returned with a null clip; callers skip Play when the clip field
            // is null.
            if (clip == null)
            {
                Debug.LogWarning($"Menu audio clip is not assigned: {objectName}", this);
            }

            return source;
        }

        /// <summary>
        /// Creates a screen-space overlay canvas that scales against 1920×1080, weighting width and
        /// height equally, and fills it with the background colour.
        /// </summary>
        private void CreateCanvas()
        {
            GameObject canvasObject = new(
                "Main Menu Canvas",
                typeof(RectTransform),
                typeof(Canvas),
                typeof(CanvasScaler),
                typeof(GraphicRaycaster));
            canvasObject.transform.SetParent(transform, false);

            _canvas = canvasObject.GetComponent<Canvas>();
            _canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            _canvas.pixelPerfect = true;
            // Sorting order 0 puts this canvas under any overlay canvas with a higher order.
            _canvas.sortingOrder = 0;

            CanvasScaler scaler = canvasObject.GetComponent<CanvasScaler>();
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            scaler.referenceResolution = new Vector2(1920f, 1080f);
            scaler.screenMatchMode = CanvasScaler.ScreenMatchMode.MatchWidthOrHeight;
            // 0.5 blends width and height matching, so a 2560×1080 screen scales by about the
            // geometric mean of 2560/1920 and 1080/1080 rather than by either alone.
            scaler.matchWidthOrHeight = 0.5f;

            Image background = CreateImage("Screen Background", canvasObject.transform, BackgroundColor);
            // The background is created first, so every later canvas child renders above it.
            Stretch(background.rectTransform);
        }

        private void CreateEventSystem()
        {
            // Keeps an existing EventSystem from another object, since two active ones would
            // conflict.
            if (FindObjectOfType<EventSystem>() != null)
            {
                return;
            }

            GameObject eventSystemObject = new(
                "EventSystem",
                typeof(EventSystem));
            eventSystemObject.transform.SetParent(transform, false);
            // Uses the Input System UI module with its default actions, so pointer and navigation
            // input reach the buttons.
            eventSystemObject.AddComponent<InputSystemUIInputModule>().AssignDefaultActions();
        }

        /// <summary>
        /// Adds the backdrop as a component on this object and hands it the canvas, the music clip
        /// and the volume; it is revealed only after the warning closes.
        /// </summary>
        private void BuildMenuBackground()
        {
            _menuBackdrop = gameObject.AddComponent<MainMenuBackdropView>();
            _menuBackdrop.Initialize(
                _canvas.transform,
                _backgroundMusicClip,
                _backgroundMusicVolume);
        }

        /// <summary>
        /// Creates a full-screen black warning layer with heading, message and a hidden button; it
        /// starts transparent but already blocks raycasts, so nothing underneath can be clicked
        /// during the intro.
        /// </summary>
        private void BuildWarningScreen()
        {
            _warningRoot = CreateUIObject("Player Warning", _canvas.transform);
            _warningRect = _warningRoot.GetComponent<RectTransform>();
            Stretch(_warningRect);

            Image blackout = _warningRoot.AddComponent<Image>();
            blackout.color = Color.black;
            blackout.raycastTarget = true;

            _warningGroup = _warningRoot.AddComponent<CanvasGroup>();
            _warningGroup.alpha = 0f;
            // Interactable stays false until ShowWarningSequence starts the fade-in.
            _warningGroup.interactable = false;
            _warningGroup.blocksRaycasts = true;

            Text heading = CreateText(
                "Warning Heading",
                _warningRoot.transform,
                44,
                TextColor);
            // Centred anchors place the heading 282 units above the middle of the reference
            // canvas.
            SetCenteredRect(heading.rectTransform, new Vector2(0f, 282f), new Vector2(1450f, 86f));
            heading.fontStyle = FontStyle.Bold;
            heading.text = "ДОРОГОЙ ИГРОК";

            Text message = CreateText(
                "Warning Message",
                _warningRoot.transform,
                30,
                TextColor);
            SetCenteredRect(message.rectTransform, new Vector2(0f, -10f), new Vector2(1510f, 455f));
            message.fontStyle = FontStyle.Normal;
            message.lineSpacing = 1.35f;
            message.text = "В целях безопасности и комфорта геймплея я сделал это предупреждение"
                + "\n\nВ игре есть громкие звуки. Если вы чувствительный человек или у вас проблемы со здоровьем - рекомендую понизить звук в настройках."
                + "\n\nДа не угаснет свет вашей души";

            // CreateAnimatedButton already returns the button hidden and disabled; the lines below
            // repeat that so the reveal in ShowWarningSequence is the only thing that turns it on.
            AnimatedMenuItem understoodItem = CreateAnimatedButton(
                "Understood Button",
                "ПОНЯЛ",
                _warningRoot.transform,
                new Vector2(0f, -430f),
                new Vector2(330f, 76f),
                AccentColor);
            _understoodRect = understoodItem.Rect;
            _understoodGroup = understoodItem.Group;
            _understoodButton = understoodItem.Button;
            _understoodGroup.alpha = 0f;
            _understoodGroup.interactable = false;
            _understoodGroup.blocksRaycasts = false;
            _understoodButton.interactable = false;
            _understoodButton.onClick.AddListener(HandleUnderstood);
        }

        /// <summary>
        /// Waits the warning delay, starts the noise, fades the warning in over 0.55 s, waits the
        /// fade plus the button delay, then slides the button up into place and enables it.
        /// </summary>
        private IEnumerator ShowWarningSequence()
        {
            // Real-time waits keep this timing independent of Time.timeScale.
            yield return new WaitForSecondsRealtime(_warningDelay);

            if (_whiteNoiseSource != null && _whiteNoiseClip != null)
            {
                _whiteNoiseSource.Play();
            }

            _warningGroup.interactable = true;
            // SetUpdate(true) runs the tween on unscaled time, matching the real-time waits.
            _warningGroup.DOFade(1f, 0.55f).SetUpdate(true);

            yield return new WaitForSecondsRealtime(0.55f + _warningButtonDelay);
            // If the player already dismissed the warning during the wait, the reveal is skipped
            // so the button does not animate on a hidden screen.
            if (_warningIsClosing)
            {
                yield break;
            }

            // Starts the button 105 units below and tilted by 6 degrees; with the built position
            // of y = −430 it starts at −535 and the sequence brings it back to −430 upright.
            _understoodRect.anchoredPosition += new Vector2(0f, -105f);
            _understoodRect.localRotation = Quaternion.Euler(0f, 0f, -6f);

            // The fade (0.28 s), the move (0.62 s) and the rotation (0.52 s) all start together,
            // so the sequence ends after 0.62 s.
            Sequence reveal = DOTween.Sequence().SetUpdate(true);
            reveal.Append(_understoodGroup.DOFade(1f, 0.28f));
            reveal.Join(_understoodRect
                .DOAnchorPos(new Vector2(0f, -430f), 0.62f)
                .SetEase(Ease.OutBack));
            reveal.Join(_understoodRect
                .DOLocalRotate(Vector3.zero, 0.52f)
                .SetEase(Ease.OutBack));
            reveal.OnComplete(() =>
            {
                // The button is enabled only after the motion ends, so it cannot be clicked while
                // moving; the null check uses Unity's overloaded comparison, which also treats a
                // destroyed button as null.
                if (_understoodButton != null)
                {
                    _understoodButton.interactable = true;
                    _understoodGroup.interactable = true;
                    _understoodGroup.blocksRaycasts = true;
                }
            });
        }

        /// <summary>
        /// Dismisses the warning once: stops the noise, plays the turn-off sound, collapses the
        /// warning, then after a 3 s total pause reveals the backdrop and starts the menu intro.
        /// </summary>
        private void HandleUnderstood()
        {
            // A second click during the close animation returns here, so the sequence and the
            // sound are not started twice.
            if (_warningIsClosing)
            {
                return;
            }

            _warningIsClosing = true;
            _understoodButton.interactable = false;
            _warningGroup.interactable = false;

            if (_whiteNoiseSource != null)
            {
                _whiteNoiseSource.Stop();
            }

            if (_turnOffTvSource != null && _turnOffTvClip != null)
            {
                _turnOffTvSource.Play();
            }

            Sequence close = DOTween.Sequence().SetUpdate(true);
            close.Append(_warningGroup.DOFade(0f, 0.22f));
            // Scaling Y to 0.015 squashes the full-screen layer to a thin horizontal line while it
            // fades out over the same 0.22 s.
            close.Join(_warningRect
                .DOScale(new Vector3(1f, 0.015f, 1f), 0.22f)
                .SetEase(Ease.InQuad));
            // Deactivates the root right as the fade ends, so the invisible layer no longer blocks
            // raycasts.
            close.InsertCallback(0.22f, () => _warningRoot.SetActive(false));
            // Adds a silent gap: 0.22 s of animation plus 2.78 s of black gives 3.00 s before
            // OnComplete runs.
            close.AppendInterval(2.78f);
            close.OnComplete(() =>
            {
                if (_menuBackdrop != null)
                {
                    _menuBackdrop.Reveal(_backgroundFadeDuration);
                }

                PlayMainMenuIntro();
            });
        }

        /// <summary>
        /// Builds the title and three buttons under one group that is visible but not interactive;
        /// each item is hidden by its own group until the intro animates it in.
        /// </summary>
        private void BuildMainMenu()
        {
            GameObject menuRoot = CreateUIObject("Main Menu Content", _canvas.transform);
            Stretch(menuRoot.GetComponent<RectTransform>());

            _mainMenuGroup = menuRoot.AddComponent<CanvasGroup>();
            // Alpha stays 1 because each item fades through its own group; this group only gates
            // input and is faded out in ShowStoryScreen.
            _mainMenuGroup.alpha = 1f;
            _mainMenuGroup.interactable = false;
            _mainMenuGroup.blocksRaycasts = false;

            _titleItem = CreateAnimatedText(
                "Game Title",
                "НЕ ДАЙ ПОГАСНУТЬ",
                menuRoot.transform,
                new Vector2(0f, -78f),
                new Vector2(1600f, 118f),
                68,
                TextColor);

            RectTransform titleRect = _titleItem.Rect;
            // Re-anchors the title to the top centre after SetCenteredRect, so its y of −78 counts
            // down from the top edge instead of from the middle.
            titleRect.anchorMin = new Vector2(0.5f, 1f);
            titleRect.anchorMax = new Vector2(0.5f, 1f);

            _playItem = CreateAnimatedButton(
                "Play Button",
                "ИГРАТЬ",
                menuRoot.transform,
                new Vector2(0f, 35f),
                new Vector2(430f, 78f),
                AccentColor);
            _playButton = _playItem.Button;
            // Play does not load the game directly; it opens the story choice overlay first.
            _playButton.onClick.AddListener(OpenStoryChoice);

            _settingsItem = CreateAnimatedButton(
                "Settings Button",
                "НАСТРОЙКИ",
                menuRoot.transform,
                new Vector2(0f, -75f),
                new Vector2(430f, 78f),
                new Color(0.12f, 0.13f, 0.15f, 1f));
            _settingsButton = _settingsItem.Button;
            _settingsButton.onClick.AddListener(OpenSettings);

            _exitItem = CreateAnimatedButton(
                "Exit Button",
                "ВЫХОД",
                menuRoot.transform,
                new Vector2(0f, -185f),
                new Vector2(430f, 78f),
                new Color(0.09f, 0.10f, 0.12f, 1f));
            _exitButton = _exitItem.Button;
            _exitButton.onClick.AddListener(ExitGame);

            // Keeps the buttons off until PlayMainMenuIntro finishes.
            SetMenuButtonsInteractable(false);
        }

        /// <summary>
        /// Plays the items one after another, each taking 0.66 s, with gaps of 0.18, 0.16 and 0.16
        /// s, so the intro lasts 4 × 0.66 + 0.5 = 3.14 s before input is enabled.
        /// </summary>
        private void PlayMainMenuIntro()
        {
            Sequence introSequence = DOTween.Sequence().SetUpdate(true);
            AppendMenuItem(introSequence, _titleItem);
            introSequence.AppendInterval(0.18f);
            AppendMenuItem(introSequence, _playItem);
            introSequence.AppendInterval(0.16f);
            AppendMenuItem(introSequence, _settingsItem);
            introSequence.AppendInterval(0.16f);
            AppendMenuItem(introSequence, _exitItem);
            // Group and buttons are enabled only at the end, so nothing can be clicked while items
            // are still moving.
            introSequence.OnComplete(() =>
            {
                _mainMenuGroup.interactable = true;
                _mainMenuGroup.blocksRaycasts = true;
                SetMenuButtonsInteractable(true);
            });
        }

        /// <summary>
        /// Puts the item 165 units below its target, tilted −7 degrees and transparent, right away,
        /// then appends a sub-sequence that brings it back; because every item is reset at build
        /// time, items still waiting their turn stay hidden.
        /// </summary>
        private static void AppendMenuItem(Sequence sequence, AnimatedMenuItem item)
        {
            Vector2 targetPosition = item.TargetPosition;
            item.Rect.anchoredPosition = targetPosition + new Vector2(0f, -165f);
            item.Rect.localRotation = Quaternion.Euler(0f, 0f, -7f);
            item.Group.alpha = 0f;

            // This sub-sequence sets no update mode of its own; it is played by the outer
            // sequence, which the caller sets to unscaled time.
            Sequence itemSequence = DOTween.Sequence();
            // Fade (0.26 s), move (0.66 s) and rotation (0.58 s) run together, so each item takes
            // 0.66 s in the outer sequence.
            itemSequence.Append(item.Group.DOFade(1f, 0.26f));
            itemSequence.Join(item.Rect
                .DOAnchorPos(targetPosition, 0.66f)
                .SetEase(Ease.OutBack));
            itemSequence.Join(item.Rect
                .DOLocalRotate(Vector3.zero, 0.58f)
                .SetEase(Ease.OutBack));

            sequence.Append(itemSequence);
        }

        /// <summary>
        /// Sets all three menu buttons and their groups on or off together; called on every change
        /// between menu, settings and play flow.
        /// </summary>
        private void SetMenuButtonsInteractable(bool interactable)
        {
            SetMenuButtonInteractable(_playItem, _playButton, interactable);
            SetMenuButtonInteractable(_settingsItem, _settingsButton, interactable);
            SetMenuButtonInteractable(_exitItem, _exitButton, interactable);
        }

        /// <summary>
        /// Both the button and its group are toggled, since a disabled group alone would leave the
        /// button's own state unchanged for later use, and an enabled button under a non-raycasting
        /// group could not be clicked.
        /// </summary>
        private static void SetMenuButtonInteractable(
            AnimatedMenuItem item,
            Button button,
            bool interactable)
        {
            // The null checks let this run before the buttons exist or for items that have no
            // Button.
            if (button != null)
            {
                button.interactable = interactable;
            }

            if (item != null && item.Group != null)
            {
                item.Group.interactable = interactable;
                item.Group.blocksRaycasts = interactable;
            }
        }

        /// <summary>
        /// Instantiates the settings panel from Resources, makes sure it has a hidden CanvasGroup,
        /// and hands it to a SettingsMenuController added on this object; any failure logs and
        /// leaves the controller null.
        /// </summary>
        private void BuildSettingsScreen()
        {
            GameObject panelPrefab = Resources.Load<GameObject>("AudioSettingsPanel");
            // Returning here leaves _settingsMenuController null, which OpenSettings reports
            // instead of throwing.
            if (panelPrefab == null)
            {
                Debug.LogError(
                    "Audio settings panel prefab is missing. Open Unity Editor and allow SettingsSystemGenerator to create it.",
                    this);
                return;
            }

            // False keeps the prefab's local layout under the canvas instead of preserving its
            // world position.
            _settingsRoot = Instantiate(panelPrefab, _canvas.transform, false);
            _settingsRoot.name = "Audio Settings Panel";
            // Puts the panel above the screens built before it; the play-flow screens built
            // afterwards still sit above it.
            _settingsRoot.transform.SetAsLastSibling();

            SettingsMenuView view = _settingsRoot.GetComponent<SettingsMenuView>();
            if (view == null)
            {
                Debug.LogError(
                    "Audio settings panel prefab has no SettingsMenuView.",
                    _settingsRoot);
                // Destroy takes effect at the end of the frame, so the field is cleared now to
                // keep later code from using the dying object.
                Destroy(_settingsRoot);
                _settingsRoot = null;
                return;
            }

            _settingsPanelRect = _settingsRoot.GetComponent<RectTransform>();
            // Reuses a CanvasGroup from the prefab when one exists and adds one otherwise, so the
            // fade code always has a group.
            _settingsGroup = _settingsRoot.GetComponent<CanvasGroup>();
            if (_settingsGroup == null)
            {
                _settingsGroup = _settingsRoot.AddComponent<CanvasGroup>();
            }

            // Starts hidden and ignoring input; only HandleSettingsOpened brings it up.
            _settingsGroup.alpha = 0f;
            _settingsGroup.interactable = false;
            _settingsGroup.blocksRaycasts = false;

            _settingsMenuController = gameObject.AddComponent<SettingsMenuController>();
            _settingsMenuController.Configure(_settingsRoot, view, _audioSettings);
            // Visual changes happen in these handlers, not in OpenSettings, so any open or close
            // the controller itself triggers is animated the same way.
            _settingsMenuController.Opened += HandleSettingsOpened;
            _settingsMenuController.Closed += HandleSettingsClosed;
        }

        /// <summary>
        /// Only asks the controller to open; the menu is locked and the panel animated when the
        /// controller raises Opened.
        /// </summary>
        private void OpenSettings()
        {
            if (_settingsMenuController == null)
            {
                Debug.LogError("The audio settings menu is not available.", this);
                return;
            }

            _settingsMenuController.Open();
        }

        /// <summary>
        /// Locks the main menu and pops the panel in from 94% scale while fading it in over 0.22 s;
        /// a repeated Opened event is ignored.
        /// </summary>
        private void HandleSettingsOpened()
        {
            if (_settingsIsOpen)
            {
                return;
            }

            _settingsIsOpen = true;
            _mainMenuGroup.interactable = false;
            _mainMenuGroup.blocksRaycasts = false;
            SetMenuButtonsInteractable(false);

            // Scale and alpha are reset before the tween so reopening always starts from the same
            // pose.
            _settingsPanelRect.localScale = Vector3.one * 0.94f;
            _settingsGroup.alpha = 0f;
            // Targets the group, so the DOKill in HandleSettingsClosed also ends the fade nested here.
            Sequence open = DOTween.Sequence().SetTarget(_settingsGroup).SetUpdate(true);
            open.Append(_settingsGroup.DOFade(1f, 0.22f));
            open.Join(_settingsPanelRect
                .DOScale(Vector3.one, 0.34f)
                .SetEase(Ease.OutBack));
        }

        /// <summary>
        /// Hides the panel at once with no animation and gives input back to the main menu; a
        /// Closed event when already closed is ignored.
        /// </summary>
        private void HandleSettingsClosed()
        {
            if (!_settingsIsOpen)
            {
                return;
            }

            _settingsIsOpen = false;
            _settingsGroup.DOKill();
            // Alpha is set after DOKill so a fade stopped halfway cannot leave the panel partly
            // visible.
            _settingsGroup.alpha = 0f;
            _settingsGroup.interactable = false;
            _settingsGroup.blocksRaycasts = false;
            _mainMenuGroup.interactable = true;
            _mainMenuGroup.blocksRaycasts = true;
            SetMenuButtonsInteractable(true);
        }

        /// <summary>
        /// Builds three hidden overlays: the story choice dialog, the story text screen with its
        /// journey button, and a black layer for the gameplay fade.
        /// </summary>
        private void BuildPlayFlowScreens()
        {
            _storyChoiceRoot = CreateUIObject("Story Choice Screen", _canvas.transform);
            Stretch(_storyChoiceRoot.GetComponent<RectTransform>());

            Image choiceBackdrop = _storyChoiceRoot.AddComponent<Image>();
            // Semi-transparent black dims the menu behind the dialog while its raycast target
            // catches clicks meant for the menu.
            choiceBackdrop.color = new Color(0f, 0f, 0f, 0.72f);
            choiceBackdrop.raycastTarget = true;

            _storyChoiceGroup = _storyChoiceRoot.AddComponent<CanvasGroup>();
            _storyChoiceGroup.alpha = 0f;
            _storyChoiceGroup.interactable = false;
            _storyChoiceGroup.blocksRaycasts = false;

            GameObject choicePanel = CreateUIObject(
                "Story Choice Panel",
                _storyChoiceRoot.transform);
            _storyChoicePanelRect = choicePanel.GetComponent<RectTransform>();
            SetCenteredRect(
                _storyChoicePanelRect,
                Vector2.zero,
                new Vector2(760f, 340f));
            // Starts slightly shrunk so the open animation in OpenStoryChoice can scale it up to
            // full size.
            _storyChoicePanelRect.localScale = Vector3.one * 0.94f;
            choicePanel.AddComponent<Image>().color =
                new Color(0.025f, 0.035f, 0.055f, 0.98f);
            Outline choiceOutline = choicePanel.AddComponent<Outline>();
            choiceOutline.effectColor = new Color(0.45f, 0.075f, 0.1f, 0.9f);
            choiceOutline.effectDistance = new Vector2(2f, 2f);
            choiceOutline.useGraphicAlpha = false;

            Text prompt = CreateText(
                "Story Choice Prompt",
                _storyChoicePanelRect,
                36,
                TextColor);
            SetCenteredRect(
                prompt.rectTransform,
                new Vector2(0f, 76f),
                new Vector2(690f, 100f));
            prompt.fontStyle = FontStyle.Bold;
            prompt.text = "Хотите посмотреть краткий сюжет?";

            _storyChoiceYesItem = CreateAnimatedButton(
                "Story Choice Yes Button",
                "ДА",
                _storyChoicePanelRect,
                new Vector2(-178f, -104f),
                new Vector2(250f, 72f),
                AccentColor);
            // The button's own group is made opaque because the whole dialog fades through
            // _storyChoiceGroup; input is still gated per button when the dialog opens.
            _storyChoiceYesItem.Group.alpha = 1f;
            _storyChoiceYesItem.Button.onClick.AddListener(ShowStoryScreen);

            _storyChoiceNoItem = CreateAnimatedButton(
                "Story Choice No Button",
                "НЕТ",
                _storyChoicePanelRect,
                new Vector2(178f, -104f),
                new Vector2(250f, 72f),
                new Color(0.12f, 0.13f, 0.15f, 1f));
            _storyChoiceNoItem.Group.alpha = 1f;
            // Choosing No skips the story and goes straight to the fade into gameplay.
            _storyChoiceNoItem.Button.onClick.AddListener(BeginGameplayTransition);

            _storyScreenRoot = CreateUIObject("Story Screen", _canvas.transform);
            Stretch(_storyScreenRoot.GetComponent<RectTransform>());
            Image storyBackdrop = _storyScreenRoot.AddComponent<Image>();
            // Only partly opaque, so the backdrop drawn behind the canvas children still shows
            // through the story.
            storyBackdrop.color = new Color(0.002f, 0.004f, 0.009f, 0.48f);
            storyBackdrop.raycastTarget = true;

            _storyScreenGroup = _storyScreenRoot.AddComponent<CanvasGroup>();
            _storyScreenGroup.alpha = 0f;
            _storyScreenGroup.interactable = false;
            _storyScreenGroup.blocksRaycasts = false;

            Text storyText = CreateText(
                "Story Text",
                _storyScreenRoot.transform,
                31,
                TextColor);
            SetCenteredRect(
                storyText.rectTransform,
                new Vector2(0f, 24f),
                new Vector2(1510f, 520f));
            storyText.fontStyle = FontStyle.Normal;
            storyText.lineSpacing = 1.42f;
            storyText.text = "Деревня уже вторую неделю страдает от кошмаров после того, как маяк потух. "
                + "Все твердят одно и то же - что слышат скрежет чьих-то когтей и тихие стоны ночью. "
                + "Двое мужчин отправились проверить причину нарушаемого покоя людей, но оба бесследно исчезли. "
                + "Настала ваша очередь рискнуть и узнать, что происходит ночью. Зажгите маяк и избавьте деревню от кошмаров.";
            // A separate group lets the text fade in after the screen itself is visible.
            _storyTextGroup = storyText.gameObject.AddComponent<CanvasGroup>();
            _storyTextGroup.alpha = 0f;
            _storyTextGroup.interactable = false;
            _storyTextGroup.blocksRaycasts = false;

            _journeyItem = CreateAnimatedButton(
                "Journey Button",
                "В ПУТЬ",
                _storyScreenRoot.transform,
                new Vector2(0f, -432f),
                new Vector2(390f, 78f),
                AccentColor);
            // The journey button stays hidden and disabled until ShowJourneyButtonAfterDelay
            // reveals it.
            _journeyItem.Button.onClick.AddListener(BeginGameplayTransition);

            // Built last so it is the top canvas child and covers every other screen when faded
            // in.
            _transitionRoot = CreateUIObject("Gameplay Fade To Black", _canvas.transform);
            Stretch(_transitionRoot.GetComponent<RectTransform>());
            Image blackout = _transitionRoot.AddComponent<Image>();
            blackout.color = Color.black;
            blackout.raycastTarget = true;

            _transitionGroup = _transitionRoot.AddComponent<CanvasGroup>();
            _transitionGroup.alpha = 0f;
            _transitionGroup.interactable = false;
            _transitionGroup.blocksRaycasts = false;
        }

        /// <summary>
        /// Locks the main menu, closes settings if they are open, and pops the dialog in; Yes and
        /// No are enabled only after the animation, so a click during it cannot start two flows.
        /// </summary>
        private void OpenStoryChoice()
        {
            if (_gameplayTransitionStarted)
            {
                return;
            }

            if (_settingsIsOpen && _settingsMenuController != null)
            {
                // Closing settings first keeps its panel from staying over the menu while the
                // dialog opens.
                _settingsMenuController.Close();
            }

            SetMenuButtonsInteractable(false);
            _mainMenuGroup.interactable = false;
            _mainMenuGroup.blocksRaycasts = false;

            // Kills any fade still running on the dialog group before the reset values below are
            // applied.
            _storyChoiceGroup.DOKill();
            _storyChoiceGroup.alpha = 0f;
            _storyChoicePanelRect.localScale = Vector3.one * 0.94f;
            // The dialog group takes input and blocks raycasts right away, while the buttons
            // inside stay off until OnComplete.
            _storyChoiceGroup.interactable = true;
            _storyChoiceGroup.blocksRaycasts = true;
            _storyChoiceYesItem.Button.interactable = false;
            _storyChoiceYesItem.Group.interactable = false;
            _storyChoiceYesItem.Group.blocksRaycasts = false;
            _storyChoiceNoItem.Button.interactable = false;
            _storyChoiceNoItem.Group.interactable = false;
            _storyChoiceNoItem.Group.blocksRaycasts = false;

            Sequence open = DOTween.Sequence().SetUpdate(true);
            open.Append(_storyChoiceGroup.DOFade(1f, 0.24f));
            // The scale tween (0.38 s) outlasts the fade (0.24 s), so the buttons are enabled 0.38
            // s after opening.
            open.Join(_storyChoicePanelRect
                .DOScale(Vector3.one, 0.38f)
                .SetEase(Ease.OutBack));
            open.OnComplete(() =>
            {
                _storyChoiceYesItem.Button.interactable = true;
                _storyChoiceYesItem.Group.interactable = true;
                _storyChoiceYesItem.Group.blocksRaycasts = true;
                _storyChoiceNoItem.Button.interactable = true;
                _storyChoiceNoItem.Group.interactable = true;
                _storyChoiceNoItem.Group.blocksRaycasts = true;
            });
        }

        /// <summary>
        /// Fades out both the dialog and the main menu over 0.22 s, then fades the story screen in
        /// over 0.9 s, the text over 8 s, and finally starts the 10 s wait for the journey button.
        /// </summary>
        private void ShowStoryScreen()
        {
            if (_gameplayTransitionStarted)
            {
                return;
            }

            _storyChoiceGroup.interactable = false;
            _storyChoiceGroup.blocksRaycasts = false;
            _storyChoiceYesItem.Button.interactable = false;
            _storyChoiceNoItem.Button.interactable = false;
            _mainMenuGroup.interactable = false;
            _mainMenuGroup.blocksRaycasts = false;
            // Stops any tween on the menu group before starting its fade out, so two fades do not
            // fight over alpha.
            _mainMenuGroup.DOKill();

            Sequence transition = DOTween.Sequence().SetUpdate(true);
            transition.Append(_storyChoiceGroup.DOFade(0f, 0.22f));
            transition.Join(_mainMenuGroup.DOFade(0f, 0.22f));
            transition.Join(_storyChoicePanelRect
                .DOScale(Vector3.one * 0.96f, 0.22f)
                .SetEase(Ease.InQuad));
            transition.OnComplete(() =>
            {
                // The dialog is deactivated rather than left transparent, so it no longer takes
                // raycasts.
                _storyChoiceRoot.SetActive(false);
                _storyScreenGroup.alpha = 0f;
                // The story screen blocks raycasts from the start of its fade, so the menu below
                // cannot be clicked while the story is shown.
                _storyScreenGroup.interactable = true;
                _storyScreenGroup.blocksRaycasts = true;
                _storyTextGroup.alpha = 0f;
                _storyScreenGroup
                    .DOFade(1f, 0.9f)
                    .SetEase(Ease.InOutSine)
                    .SetUpdate(true)
                    .OnComplete(() =>
                    {
                        _storyTextGroup
                            .DOFade(1f, 8f)
                            .SetEase(Ease.Linear)
                            .SetUpdate(true)
                            .OnComplete(() =>
                            {
                                // Started from a tween callback, so the 10 s wait begins only
                                // after the 8 s text fade ends, about 19 s after Yes is pressed.
                                StartCoroutine(ShowJourneyButtonAfterDelay());
                            });
                    });
            });
        }

        /// <summary>
        /// Waits 10 s in real time, then slides the journey button up 115 units from tilted and
        /// transparent into place and enables it when the motion ends; it does nothing if the
        /// gameplay fade has started.
        /// </summary>
        private IEnumerator ShowJourneyButtonAfterDelay()
        {
            yield return new WaitForSecondsRealtime(10f);
            // Covers the case where the scene transition began during the wait, so the button does
            // not appear over the fade.
            if (_gameplayTransitionStarted || _journeyItem == null)
            {
                yield break;
            }

            // With the built target of (0, −432) the button starts at (0, −547) and rises back to
            // the target.
            _journeyItem.Rect.anchoredPosition = _journeyItem.TargetPosition + new Vector2(0f, -115f);
            _journeyItem.Rect.localRotation = Quaternion.Euler(0f, 0f, -6f);
            _journeyItem.Group.alpha = 0f;

            Sequence reveal = DOTween.Sequence().SetUpdate(true);
            reveal.Append(_journeyItem.Group.DOFade(1f, 0.28f));
            reveal.Join(_journeyItem.Rect
                .DOAnchorPos(_journeyItem.TargetPosition, 0.62f)
                .SetEase(Ease.OutBack));
            reveal.Join(_journeyItem.Rect
                .DOLocalRotate(Vector3.zero, 0.52f)
                .SetEase(Ease.OutBack));
            reveal.OnComplete(() =>
            {
                _journeyItem.Button.interactable = true;
                _journeyItem.Group.interactable = true;
                _journeyItem.Group.blocksRaycasts = true;
            });
        }

        /// <summary>
        /// Starts the fade to gameplay once: disables every input path, fades the black layer in
        /// over 1.35 s while the backdrop fades its music over the same time, then loads the scene.
        /// </summary>
        private void BeginGameplayTransition()
        {
            if (_gameplayTransitionStarted)
            {
                return;
            }

            // The name is checked before the latch is set, so a missing name logs and leaves the
            // menu usable instead of locking it.
            if (string.IsNullOrWhiteSpace(_gameplaySceneName))
            {
                Debug.LogError("Gameplay scene name is not configured.", this);
                return;
            }

            _gameplayTransitionStarted = true;
            SetMenuButtonsInteractable(false);
            // HandleSettingsClosed turns the menu buttons back on, so if Close raises Closed they
            // are disabled again right after.
            if (_settingsIsOpen && _settingsMenuController != null)
            {
                _settingsMenuController.Close();
                SetMenuButtonsInteractable(false);
            }
            _storyChoiceGroup.interactable = false;
            _storyChoiceGroup.blocksRaycasts = false;
            _storyScreenGroup.interactable = false;
            _storyScreenGroup.blocksRaycasts = false;
            _journeyItem.Button.interactable = false;
            _journeyItem.Group.interactable = false;
            _journeyItem.Group.blocksRaycasts = false;
            _transitionGroup.alpha = 0f;
            // The black layer takes raycasts from the first frame of the fade, so no click reaches
            // the screens under it during the 1.35 s.
            _transitionGroup.interactable = true;
            _transitionGroup.blocksRaycasts = true;
            Sequence fadeOut = DOTween.Sequence().SetUpdate(true);
            fadeOut.Append(_transitionGroup
                .DOFade(1f, 1.35f)
                .SetEase(Ease.InOutSine));

            if (_menuBackdrop != null)
            {
                _menuBackdrop.FadeOutMusic(1.35f);
            }

            // The scene loads only when the fade reaches full black, hiding the load behind a
            // black frame.
            fadeOut.OnComplete(LoadGameplay);
        }

        /// <summary>
        /// Loads the gameplay scene by name with LoadScene's default single mode, which unloads
        /// this menu scene and its objects.
        /// </summary>
        private void LoadGameplay()
        {
            if (string.IsNullOrWhiteSpace(_gameplaySceneName))
            {
                Debug.LogError("Gameplay scene name is not configured.", this);
                return;
            }

            SceneManager.LoadScene(_gameplaySceneName);
        }

        /// <summary>
        /// Application.Quit does nothing in the editor, so the log line is what shows the button
        /// worked there.
        /// </summary>
        private static void ExitGame()
        {
            Application.Quit();
            Debug.Log("Application quit requested.");
        }

        /// <summary>
        /// Builds a centred text item under its own hidden, non-interactive group and returns it
        /// with no Button; TargetPosition records the rest position the intro animates back to.
        /// </summary>
        private AnimatedMenuItem CreateAnimatedText(
            string objectName,
            string text,
            Transform parent,
            Vector2 position,
            Vector2 size,
            int fontSize,
            Color color)
        {
            GameObject root = CreateUIObject(objectName, parent);
            RectTransform rect = root.GetComponent<RectTransform>();
            SetCenteredRect(rect, position, size);

            CanvasGroup group = root.AddComponent<CanvasGroup>();
            group.alpha = 0f;
            group.interactable = false;
            group.blocksRaycasts = false;

            Text label = root.AddComponent<Text>();
            // ConfigureText resets fontStyle to Normal, so Bold is set after it.
            ConfigureText(label, fontSize, color, TextAnchor.MiddleCenter);
            label.fontStyle = FontStyle.Bold;
            label.text = text;

            return new AnimatedMenuItem
            {
                Rect = rect,
                Group = group,
                TargetPosition = position
            };
        }

        /// <summary>
        /// Builds a centred button with an image, a dark red outline, a state tint and a stretched
        /// label, all under a hidden group with the button disabled; callers decide when and how it
        /// appears.
        /// </summary>
        private AnimatedMenuItem CreateAnimatedButton(
            string objectName,
            string label,
            Transform parent,
            Vector2 position,
            Vector2 size,
            Color color)
        {
            GameObject root = CreateUIObject(objectName, parent);
            RectTransform rect = root.GetComponent<RectTransform>();
            SetCenteredRect(rect, position, size);

            CanvasGroup group = root.AddComponent<CanvasGroup>();
            group.alpha = 0f;
            group.interactable = false;
            group.blocksRaycasts = false;

            Image image = root.AddComponent<Image>();
            image.color = color;

            Outline outline = root.AddComponent<Outline>();
            outline.effectColor = new Color(0.45f, 0.075f, 0.1f, 1f);
            outline.effectDistance = new Vector2(1.5f, 1.5f);
            // With useGraphicAlpha off the outline keeps its own alpha instead of taking the
            // image's.
            outline.useGraphicAlpha = false;

            Button button = root.AddComponent<Button>();
            ConfigureButtonColors(button, color);
            // The image is the tint target, since the label text is not a raycast target.
            button.targetGraphic = image;
            button.interactable = false;

            Text text = CreateText(
                "Label",
                root.transform,
                27,
                TextColor);
            Stretch(text.rectTransform);
            text.fontStyle = FontStyle.Bold;
            text.text = label;

            return new AnimatedMenuItem
            {
                Rect = rect,
                Group = group,
                Button = button,
                TargetPosition = position
            };
        }

        /// <summary>
        /// Derives hover and press tints from the base colour; for AccentColor red is 0.58, so
        /// highlighted is 0.58 + (1 − 0.58) × 0.14 ≈ 0.639 and pressed is 0.58 × 0.78 ≈ 0.452.
        /// </summary>
        private static void ConfigureButtonColors(Button button, Color baseColor)
        {
            ColorBlock colors = button.colors;
            colors.normalColor = baseColor;
            colors.highlightedColor = Color.Lerp(baseColor, Color.white, 0.14f);
            colors.pressedColor = Color.Lerp(baseColor, Color.black, 0.22f);
            // Selected reuses the highlight so a button focused by navigation looks the same as
            // one under the pointer.
            colors.selectedColor = colors.highlightedColor;
            // Disabled uses the base colour, so a disabled button looks the same as an enabled one
            // and only its group alpha hides it.
            colors.disabledColor = baseColor;
            colors.colorMultiplier = 1f;
            button.colors = colors;
        }

        /// <summary>
        /// Creates a centred text child with the shared font settings; callers set its size,
        /// position and content.
        /// </summary>
        private static Text CreateText(
            string objectName,
            Transform parent,
            int fontSize,
            Color color)
        {
            GameObject textObject = CreateUIObject(objectName, parent);
            Text text = textObject.AddComponent<Text>();
            ConfigureText(text, fontSize, color, TextAnchor.MiddleCenter);
            return text;
        }

        /// <summary>
        /// Applies the shared text setup: built-in legacy font, wrapping horizontally but
        /// overflowing vertically, no best-fit, and no raycast target so labels never intercept
        /// clicks.
        /// </summary>
        private static void ConfigureText(
            Text text,
            int fontSize,
            Color color,
            TextAnchor alignment)
        {
            text.font = Resources.GetBuiltinResource<Font>("LegacyRuntime.ttf");
            text.fontSize = fontSize;
            text.fontStyle = FontStyle.Normal;
            text.color = color;
            text.alignment = alignment;
            text.horizontalOverflow = HorizontalWrapMode.Wrap;
            text.verticalOverflow = VerticalWrapMode.Overflow;
            text.resizeTextForBestFit = false;
            text.raycastTarget = false;
        }

        /// <summary>
        /// Creates an image child that ignores raycasts, so it never blocks input to the layers
        /// above or below.
        /// </summary>
        private static Image CreateImage(string objectName, Transform parent, Color color)
        {
            GameObject imageObject = CreateUIObject(objectName, parent);
            Image image = imageObject.AddComponent<Image>();
            image.color = color;
            image.raycastTarget = false;
            return image;
        }

        /// <summary>
        /// Creates a GameObject that has a RectTransform from the start and parents it with
        /// worldPositionStays false, so its local layout values are not recalculated.
        /// </summary>
        private static GameObject CreateUIObject(string objectName, Transform parent)
        {
            GameObject uiObject = new(objectName, typeof(RectTransform));
            uiObject.transform.SetParent(parent, false);
            return uiObject;
        }

        /// <summary>
        /// Anchors to all four corners with zero offsets, so the rect always fills its parent
        /// whatever the screen size.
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
        /// Anchors and pivots at the parent's centre, so position is an offset from that centre and
        /// size is the absolute width and height.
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

        /// <summary>
        /// Bundles the parts the animation code needs for one item; Button is null for text items,
        /// which SetMenuButtonInteractable allows for.
        /// </summary>
        private sealed class AnimatedMenuItem
        {
            public RectTransform Rect;
            public CanvasGroup Group;
            public Button Button;
            /// <summary>
            /// The rest position recorded at creation; reveal animations move the rect back to it
            /// after putting it below.
            /// </summary>
            public Vector2 TargetPosition;
        }
    }
}
