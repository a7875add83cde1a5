/*
 * Plays the defeat sequence after the monster catches the player. Begin stops the player and
 * monster physics, prepares an AudioSource on the host and builds a screen-space overlay with a
 * black background, a monster portrait and a hidden menu panel. A coroutine on the host then plays
 * an optional whisper clip with pauses, plays an optional screech while the portrait grows to fill
 * the screen, hides the portrait and scales the menu panel in. Every wait and animation uses
 * realtime or unscaled time, so Time.timeScale does not affect it. The panel's two buttons either
 * reload the active scene or load a menu scene, falling back through build settings.
 */
using JamProject.Features.Gameplay.Player.Bootstrap;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem.UI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;

namespace JamProject.Features.Gameplay.Monster.View
{
    public sealed class MonsterDeathSequence
    {
        /// <summary>
        /// Only stores references. The host must stay alive for the whole sequence, because both
        /// coroutines run on it.
        /// </summary>
        public MonsterDeathSequence(
            MonoBehaviour coroutineHost,
            SpriteRenderer monsterVisual,
            Rigidbody2D monsterBody,
            Collider2D monsterCollider,
            AudioClip whisperClip,
            AudioClip screechClip,
            string menuSceneName)
        {
            _coroutineHost = coroutineHost;
            _monsterVisual = monsterVisual;
            _monsterBody = monsterBody;
            _monsterCollider = monsterCollider;
            _whisperClip = whisperClip;
            _screechClip = screechClip;
            _menuSceneName = menuSceneName;
        }

        public void Begin(PlayerBootstrap player)
        {
            // Begin runs once. A null player or host returns before the flag is set, so a later
            // call with valid arguments can still start the sequence.
            if (_sequenceStarted || player == null || _coroutineHost == null)
            {
                return;
            }

            _sequenceStarted = true;
            Time.timeScale = 1.0f;

            player.SetControlsEnabled(false);
            // Zeroing velocity and turning off simulation keeps both bodies from moving or
            // colliding behind the overlay.
            Rigidbody2D playerBody = player.GetComponent<Rigidbody2D>();
            if (playerBody != null)
            {
                playerBody.linearVelocity = Vector2.zero;
                playerBody.simulated = false;
            }

            if (_monsterBody != null)
            {
                _monsterBody.linearVelocity = Vector2.zero;
                _monsterBody.simulated = false;
            }

            if (_monsterCollider != null)
            {
                _monsterCollider.enabled = false;
            }

            // An AudioSource already on the host is reused, otherwise one is added. The settings
            // make it non-positional, full volume and non-looping. ignoreListenerPause lets it
            // keep playing while AudioListener.pause is set.
            _audioSource = _coroutineHost.GetComponent<AudioSource>();
            if (_audioSource == null)
            {
                _audioSource = _coroutineHost.gameObject.AddComponent<AudioSource>();
            }

            _audioSource.playOnAwake = false;
            _audioSource.loop = false;
            _audioSource.spatialBlend = 0.0f;
            _audioSource.volume = 1.0f;
            _audioSource.mute = false;
            _audioSource.ignoreListenerPause = true;

            // The overlay has to exist before the coroutine starts, because PlaySequence reads
            // _monsterImage and ShowMenu reads _menuPanel.
            CreateOverlay();
            _coroutineHost.StartCoroutine(PlaySequence());
        }

        private void CreateOverlay()
        {
            GameObject canvasObject = new GameObject(
                "Polzuchiy Defeat Canvas",
                typeof(RectTransform),
                typeof(Canvas),
                typeof(CanvasScaler),
                typeof(GraphicRaycaster));

            Canvas canvas = canvasObject.GetComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            canvas.overrideSorting = true;
            // overrideSorting with a high sortingOrder draws this canvas above canvases with a
            // lower order. The scaler, with match 0.5, blends width and height scaling against
            // 1920x1080.
            canvas.sortingOrder = 32000;

            CanvasScaler scaler = canvasObject.GetComponent<CanvasScaler>();
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            scaler.referenceResolution = new Vector2(1920.0f, 1080.0f);
            scaler.matchWidthOrHeight = 0.5f;

            Image background = CreateImage("Black Background", canvasObject.transform, Color.black);
            Stretch(background.rectTransform);
            // The background is the only raycast target besides the menu, so it stops clicks from
            // reaching UI behind the overlay.
            background.raycastTarget = true;

            _monsterImage = CreateImage("Monster Portrait", canvasObject.transform, Color.white);
            // The portrait shows whatever sprite the monster shows at this moment. If there is no
            // visual it is a blank white square.
            _monsterImage.sprite = _monsterVisual != null ? _monsterVisual.sprite : null;
            _monsterImage.type = Image.Type.Simple;
            _monsterImage.preserveAspect = true;
            _monsterImage.raycastTarget = false;

            RectTransform monsterRect = _monsterImage.rectTransform;
            monsterRect.anchorMin = new Vector2(0.5f, 0.5f);
            monsterRect.anchorMax = new Vector2(0.5f, 0.5f);
            monsterRect.pivot = new Vector2(0.5f, 0.5f);
            monsterRect.anchoredPosition = new Vector2(0.0f, 20.0f);
            monsterRect.sizeDelta = new Vector2(360.0f, 360.0f);

            Outline monsterOutline = _monsterImage.gameObject.AddComponent<Outline>();
            monsterOutline.effectColor = new Color(0.22f, 0.025f, 0.035f, 0.75f);
            monsterOutline.effectDistance = new Vector2(3.0f, 3.0f);
            monsterOutline.useGraphicAlpha = true;

            // The menu is built now but stays inactive until ShowMenu. EnsureEventSystem makes
            // sure its buttons receive input.
            _menuPanel = CreateMenuPanel(canvasObject.transform);
            _menuPanel.SetActive(false);
            EnsureEventSystem();

            if (_monsterVisual != null)
            {
                // The world sprite is hidden so only the portrait is visible.
                _monsterVisual.enabled = false;
            }
        }

        private IEnumerator PlaySequence()
        {
            if (_whisperClip != null)
            {
                _whisperClip.LoadAudioData();
                // The loop waits only while the state is Loading. A clip that fails to load still
                // moves on to Play without waiting.
                while (_whisperClip.loadState == AudioDataLoadState.Loading)
                {
                    yield return null;
                }

                _audioSource.Stop();
                _audioSource.clip = _whisperClip;
                _audioSource.volume = 1.0f;
                _audioSource.Play();

                // Example: for a 1.0 s whisper the waits are 1.0 s, 0.12 s and 2.24 s, so the
                // screech starts 3.36 s after the whisper began. The 0.01 s floor keeps a
                // zero-length clip from producing zero waits.
                float whisperDuration = Mathf.Max(0.01f, _whisperClip.length);
                yield return new WaitForSecondsRealtime(whisperDuration);
                yield return new WaitForSecondsRealtime(WhisperPause);
                yield return new WaitForSecondsRealtime(whisperDuration * 2.0f + 0.24f);
            }

            if (_screechClip != null)
            {
                _screechClip.LoadAudioData();
                while (_screechClip.loadState == AudioDataLoadState.Loading)
                {
                    yield return null;
                }

                _audioSource.Stop();
                _audioSource.clip = _screechClip;
                _audioSource.volume = 1.0f;
                _audioSource.Play();
            }

            if (_monsterImage != null)
            {
                // The portrait growth overlaps the start of the screech. The portrait is then
                // hidden so only the black background remains.
                yield return EnlargeMonster(ScreechGrowTime);
                _monsterImage.gameObject.SetActive(false);
            }

            if (_screechClip != null)
            {
                // The 0.42 s already spent growing is subtracted from the screech length. A 1.5 s
                // screech leaves 1.08 s before the menu appears, and a screech shorter than the
                // growth adds no wait.
                float remainingScreech = Mathf.Max(0.0f, _screechClip.length - ScreechGrowTime);
                if (remainingScreech > 0.0f)
                {
                    yield return new WaitForSecondsRealtime(remainingScreech);
                }
            }

            ShowMenu();
        }

        /// <summary>
        /// Cubic ease-in from the current size to 2200x2200. At t=0.5 the eased value is 0.125,
        /// giving 360 + 0.125 × 1840 = 590 per side. The final assignment snaps to the exact end
        /// size, because the last frame can stop short.
        /// </summary>
        private IEnumerator EnlargeMonster(float duration)
        {
            RectTransform rect = _monsterImage.rectTransform;
            Vector2 initialSize = rect.sizeDelta;
            Vector2 finalSize = new Vector2(2200.0f, 2200.0f);
            float elapsed = 0.0f;

            while (elapsed < duration)
            {
                elapsed += Time.unscaledDeltaTime;
                float t = Mathf.Clamp01(elapsed / duration);
                float eased = t * t * t;
                rect.sizeDelta = Vector2.Lerp(initialSize, finalSize, eased);
                yield return null;
            }

            rect.sizeDelta = finalSize;
        }

        private GameObject CreateMenuPanel(Transform parent)
        {
            GameObject panelObject = new GameObject(
                "Defeat Panel",
                typeof(RectTransform),
                typeof(CanvasRenderer),
                typeof(Image),
                typeof(Outline),
                typeof(CanvasGroup));
            panelObject.transform.SetParent(parent, false);

            RectTransform panelRect = panelObject.GetComponent<RectTransform>();
            // Anchoring to fractions of the canvas with zero offsets makes the panel cover 60% of
            // the width and 68% of the height at any resolution.
            panelRect.anchorMin = new Vector2(0.2f, 0.16f);
            panelRect.anchorMax = new Vector2(0.8f, 0.84f);
            panelRect.offsetMin = Vector2.zero;
            panelRect.offsetMax = Vector2.zero;

            Image panelImage = panelObject.GetComponent<Image>();
            panelImage.sprite = GetUiSprite();
            panelImage.type = Image.Type.Sliced;
            panelImage.color = PanelColor;
            panelImage.raycastTarget = true;

            Outline panelOutline = panelObject.GetComponent<Outline>();
            panelOutline.effectColor = PanelBorderColor;
            panelOutline.effectDistance = new Vector2(3.0f, 3.0f);
            panelOutline.useGraphicAlpha = false;

            CanvasGroup panelGroup = panelObject.GetComponent<CanvasGroup>();
            panelGroup.alpha = 1.0f;
            panelGroup.interactable = true;
            panelGroup.blocksRaycasts = true;

            Text title = CreateText("Title", panelObject.transform, 48, MainTextColor);
            SetAnchors(title.rectTransform, new Vector2(0.08f, 0.70f), new Vector2(0.92f, 0.91f));
            title.alignment = TextAnchor.MiddleCenter;
            title.text = "Свет погас";

            Text subtitle = CreateText("Subtitle", panelObject.transform, 22, SubTextColor);
            SetAnchors(subtitle.rectTransform, new Vector2(0.08f, 0.58f), new Vector2(0.92f, 0.70f));
            subtitle.alignment = TextAnchor.MiddleCenter;
            subtitle.text = "кошмары продолжаются...";

            Image divider = CreateImage("Divider", panelObject.transform, DividerColor);
            SetAnchors(divider.rectTransform, new Vector2(0.09f, 0.535f), new Vector2(0.91f, 0.543f));
            divider.raycastTarget = false;

            // The two buttons split the lower band of the panel with a small gap between them.
            // They call the restart and menu handlers, which run after the sequence has finished.
            CreateMenuButton(
                "Restart Button",
                "Заново",
                panelObject.transform,
                new Vector2(0.11f, 0.24f),
                new Vector2(0.47f, 0.42f),
                RestartCurrentScene);
            CreateMenuButton(
                "Menu Button",
                "Меню",
                panelObject.transform,
                new Vector2(0.53f, 0.24f),
                new Vector2(0.89f, 0.42f),
                ReturnToMenu);

            return panelObject;
        }

        /// <summary>
        /// Builds a Button whose tint colors are set through a ColorBlock copy that is then
        /// assigned back. ColorBlock is a struct, so editing button.colors in place would have no
        /// effect.
        /// </summary>
        private static void CreateMenuButton(
            string objectName,
            string label,
            Transform parent,
            Vector2 anchorMin,
            Vector2 anchorMax,
            UnityAction onClick)
        {
            GameObject buttonObject = new GameObject(
                objectName,
                typeof(RectTransform),
                typeof(CanvasRenderer),
                typeof(Image),
                typeof(Button),
                typeof(Outline));
            buttonObject.transform.SetParent(parent, false);

            RectTransform rect = buttonObject.GetComponent<RectTransform>();
            SetAnchors(rect, anchorMin, anchorMax);

            Image image = buttonObject.GetComponent<Image>();
            image.sprite = GetUiSprite();
            image.type = Image.Type.Sliced;
            image.color = new Color(0.075f, 0.082f, 0.095f, 1.0f);

            Outline outline = buttonObject.GetComponent<Outline>();
            outline.effectColor = new Color(0.30f, 0.045f, 0.055f, 1.0f);
            outline.effectDistance = new Vector2(2.0f, 2.0f);
            outline.useGraphicAlpha = false;

            Button button = buttonObject.GetComponent<Button>();
            button.targetGraphic = image;
            ColorBlock colors = button.colors;
            colors.normalColor = new Color(0.075f, 0.082f, 0.095f, 1.0f);
            colors.highlightedColor = new Color(0.19f, 0.055f, 0.065f, 1.0f);
            colors.pressedColor = new Color(0.31f, 0.055f, 0.07f, 1.0f);
            // Selected looks the same as highlighted, so a button focused by keyboard or gamepad
            // looks like a hovered one.
            colors.selectedColor = colors.highlightedColor;
            colors.disabledColor = new Color(0.075f, 0.082f, 0.095f, 0.45f);
            colors.fadeDuration = 0.08f;
            button.colors = colors;
            button.onClick.AddListener(onClick);

            Text text = CreateText("Label", buttonObject.transform, 25, MainTextColor);
            Stretch(text.rectTransform);
            text.alignment = TextAnchor.MiddleCenter;
            text.text = label;
        }

        /// <summary>
        /// Shows the panel at 78% scale and lets AnimateMenuPanel grow it to full size. The method
        /// does nothing if the overlay was never built.
        /// </summary>
        private void ShowMenu()
        {
            if (_menuPanel == null)
            {
                return;
            }

            _menuPanel.SetActive(true);
            RectTransform panelRect = _menuPanel.GetComponent<RectTransform>();
            panelRect.localScale = Vector3.one * 0.78f;
            _coroutineHost.StartCoroutine(AnimateMenuPanel(panelRect));
        }

        private IEnumerator AnimateMenuPanel(RectTransform rect)
        {
            float elapsed = 0.0f;
            Vector3 initialScale = Vector3.one * 0.78f;

            while (elapsed < MenuAnimationTime)
            {
                elapsed += Time.unscaledDeltaTime;
                float t = Mathf.Clamp01(elapsed / MenuAnimationTime);
                // Cubic ease-out: at t=0.5 the eased value is 0.875, so the scale is 0.78 + 0.875
                // × 0.22 ≈ 0.97. Most of the growth happens early in the animation.
                float eased = 1.0f - Mathf.Pow(1.0f - t, 3.0f);
                rect.localScale = Vector3.Lerp(initialScale, Vector3.one, eased);
                yield return null;
            }

            rect.localScale = Vector3.one;
        }

        /// <summary>
        /// Images are created with raycasts off. Callers turn them on only where the image must
        /// block input, as the background does.
        /// </summary>
        private static Image CreateImage(string objectName, Transform parent, Color color)
        {
            GameObject imageObject = new GameObject(objectName, typeof(RectTransform), typeof(CanvasRenderer), typeof(Image));
            imageObject.transform.SetParent(parent, false);

            Image image = imageObject.GetComponent<Image>();
            image.sprite = GetUiSprite();
            image.type = Image.Type.Sliced;
            image.color = color;
            image.raycastTarget = false;
            return image;
        }

        /// <summary>
        /// Uses the engine's built-in legacy font. Overflow in both directions means text is never
        /// wrapped or clipped by its rect.
        /// </summary>
        private static Text CreateText(string objectName, Transform parent, int fontSize, Color color)
        {
            GameObject textObject = new GameObject(objectName, typeof(RectTransform), typeof(CanvasRenderer), typeof(Text));
            textObject.transform.SetParent(parent, false);

            Text text = textObject.GetComponent<Text>();
            text.font = Resources.GetBuiltinResource<Font>("LegacyRuntime.ttf");
            text.fontSize = fontSize;
            text.fontStyle = FontStyle.Bold;
            text.color = color;
            text.alignment = TextAnchor.MiddleLeft;
            text.horizontalOverflow = HorizontalWrapMode.Overflow;
            text.verticalOverflow = VerticalWrapMode.Overflow;
            text.raycastTarget = false;
            return text;
        }

        /// <summary>
        /// Tries one built-in UI sprite and then a second one. If neither resolves the sprite stays
        /// null, and the Image still draws in its plain color.
        /// </summary>
        private static Sprite GetUiSprite()
        {
            Sprite sprite = Resources.GetBuiltinResource<Sprite>("UI/Skin/Background.psd");
            if (sprite == null)
            {
                sprite = Resources.GetBuiltinResource<Sprite>("UI/Skin/UISprite.psd");
            }

            return sprite;
        }

        /// <summary>
        /// Fills the parent exactly, by anchoring to its corners with zero offsets.
        /// </summary>
        private static void Stretch(RectTransform rect)
        {
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.offsetMin = Vector2.zero;
            rect.offsetMax = Vector2.zero;
        }

        /// <summary>
        /// Places the rect only by anchor fractions of the parent, with no pixel offsets.
        /// </summary>
        private static void SetAnchors(RectTransform rect, Vector2 min, Vector2 max)
        {
            rect.anchorMin = min;
            rect.anchorMax = max;
            rect.offsetMin = Vector2.zero;
            rect.offsetMax = Vector2.zero;
        }

        /// <summary>
        /// Reuses the current EventSystem or creates one. It then removes the legacy
        /// StandaloneInputModule and makes sure an InputSystemUIInputModule with default actions is
        /// present, so UI input goes through the Input System package. Object.Destroy takes effect
        /// at the end of the frame.
        /// </summary>
        private static void EnsureEventSystem()
        {
            EventSystem eventSystem = EventSystem.current;
            if (eventSystem == null)
            {
                GameObject eventSystemObject = new GameObject(
                    "Defeat UI EventSystem",
                    typeof(EventSystem));
                eventSystem = eventSystemObject.GetComponent<EventSystem>();
            }

            StandaloneInputModule legacyInputModule = eventSystem.GetComponent<StandaloneInputModule>();
            if (legacyInputModule != null)
            {
                Object.Destroy(legacyInputModule);
            }

            InputSystemUIInputModule inputSystemModule = eventSystem.GetComponent<InputSystemUIInputModule>();
            if (inputSystemModule == null)
            {
                inputSystemModule = eventSystem.gameObject.AddComponent<InputSystemUIInputModule>();
                inputSystemModule.AssignDefaultActions();
            }
        }

        /// <summary>
        /// Restores normal time before reloading. A scene not listed in build settings has
        /// buildIndex -1, so it is reloaded by name instead.
        /// </summary>
        private void RestartCurrentScene()
        {
            Time.timeScale = 1.0f;
            Scene activeScene = SceneManager.GetActiveScene();
            if (activeScene.buildIndex >= 0)
            {
                SceneManager.LoadScene(activeScene.buildIndex);
                return;
            }

            SceneManager.LoadScene(activeScene.name);
        }

        /// <summary>
        /// Tries, in order: the configured scene name if it can be loaded, then the first build
        /// scene named MainMenu or Menu, then build scene 0 with a warning. If build settings
        /// contain no scenes, the method does nothing.
        /// </summary>
        private void ReturnToMenu()
        {
            Time.timeScale = 1.0f;

            if (!string.IsNullOrWhiteSpace(_menuSceneName) && Application.CanStreamedLevelBeLoaded(_menuSceneName))
            {
                SceneManager.LoadScene(_menuSceneName);
                return;
            }

            int sceneCount = SceneManager.sceneCountInBuildSettings;
            for (int index = 0; index < sceneCount; index++)
            {
                string scenePath = SceneUtility.GetScenePathByBuildIndex(index);
                string sceneName = System.IO.Path.GetFileNameWithoutExtension(scenePath);
                if (sceneName == MenuSceneFallback || sceneName == MenuSceneFallbackShort)
                {
                    SceneManager.LoadScene(index);
                    return;
                }
            }

            if (sceneCount > 0)
            {
                Debug.LogWarning("Сцена MainMenu/Menu не найдена в Build Settings. Загружается первая сцена проекта.", _coroutineHost);
                SceneManager.LoadScene(0);
            }
        }

        /// <summary>
        /// The fallback names are compared with build scene file names without their extension. The
        /// three times are in seconds.
        /// </summary>
        private const string MenuSceneFallback = "MainMenu";
        private const string MenuSceneFallbackShort = "Menu";
        private const float WhisperPause = 0.12f;
        private const float ScreechGrowTime = 0.42f;
        private const float MenuAnimationTime = 0.32f;

        private static readonly Color PanelColor = new Color(0.018f, 0.022f, 0.032f, 0.99f);
        private static readonly Color PanelBorderColor = new Color(0.38f, 0.045f, 0.065f, 1.0f);
        private static readonly Color MainTextColor = new Color(0.90f, 0.89f, 0.87f, 1.0f);
        private static readonly Color SubTextColor = new Color(0.49f, 0.46f, 0.45f, 1.0f);
        private static readonly Color DividerColor = new Color(0.30f, 0.045f, 0.055f, 1.0f);

        private readonly MonoBehaviour _coroutineHost;
        private readonly SpriteRenderer _monsterVisual;
        private readonly Rigidbody2D _monsterBody;
        private readonly Collider2D _monsterCollider;
        private readonly AudioClip _whisperClip;
        private readonly AudioClip _screechClip;
        private readonly string _menuSceneName;

        /// <summary>
        /// Set only by Begin and never cleared, so each instance plays the sequence at most once.
        /// </summary>
        private bool _sequenceStarted;
        private AudioSource _audioSource;
        private Image _monsterImage;
        private GameObject _menuPanel;
    }
}
