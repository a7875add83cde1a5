using JamProject.Features.Audio.Settings.View;
using UnityEditor;
using UnityEngine;
using UnityEngine.UI;

namespace JamProject.Features.Audio.Settings.Editor
{
    /// <summary>
    /// Builds the audio settings panel and saves it as the prefab that MainMenuBootstrap loads from
    /// Resources. SettingsMenuView finds its controls by child name, so the names used here must
    /// stay in step with its lookups.
    /// </summary>
    public static class SettingsSystemGenerator
    {
        private const string MenuPath = "Tools/Jam Project/Settings System Generator";
        private const string ResourcesFolder = "Assets/Resources";
        // Resources.Load takes the path below the Resources folder without the extension, so the
        // menu asks for "AudioSettingsPanel".
        private const string PrefabPath = ResourcesFolder + "/AudioSettingsPanel.prefab";
        private const string FontName = "LegacyRuntime.ttf";

        private static readonly Vector2 PanelSize = new(860f, 760f);
        private static readonly Vector2 RowSize = new(760f, 70f);
        // Unity's default slider layout: the handle slides inside an area inset by half its width
        // on each side, so at 0 and 1 it still sits on the track.
        private const float HandleWidth = 20f;

        // The main menu's palette, so the panel reads as part of the same screen.
        private static readonly Color PanelColor = new(0.025f, 0.035f, 0.055f, 0.98f);
        private static readonly Color BackgroundColor = new(0.008f, 0.010f, 0.014f, 1f);
        private static readonly Color AccentColor = new(0.58f, 0.075f, 0.11f, 1f);
        private static readonly Color TextColor = new(0.91f, 0.89f, 0.86f, 1f);
        private static readonly Color SubtleTextColor = new(0.91f, 0.89f, 0.86f, 0.62f);
        private static readonly Color TrackColor = new(0.12f, 0.13f, 0.15f, 1f);

        [MenuItem(MenuPath)]
        public static void Generate()
        {
            if (!AssetDatabase.IsValidFolder(ResourcesFolder))
                AssetDatabase.CreateFolder("Assets", "Resources");

            var root = BuildPanel();
            try
            {
                var prefab = PrefabUtility.SaveAsPrefabAsset(root, PrefabPath);
                if (prefab == null)
                {
                    Debug.LogError($"SettingsSystemGenerator could not save {PrefabPath}.");
                    return;
                }

                Debug.Log($"Settings panel saved to {PrefabPath}.");
            }
            finally
            {
                // The scene object was only the template; the menu instantiates the prefab.
                Object.DestroyImmediate(root);
            }
        }

        private static GameObject BuildPanel()
        {
            var root = new GameObject("AudioSettingsPanel", typeof(RectTransform));
            var rootRect = root.GetComponent<RectTransform>();
            SetCenteredRect(rootRect, Vector2.zero, PanelSize);

            var background = root.AddComponent<Image>();
            background.color = PanelColor;
            // The panel itself takes raycasts, so a click between its controls does not fall
            // through to the menu underneath.
            background.raycastTarget = true;
            // The menu and the controller show and hide the panel through this group.
            root.AddComponent<CanvasGroup>();
            root.AddComponent<SettingsMenuView>();

            // Sizes match SettingsMenuView.ApplyReadableTextStyle, so the prefab already looks as
            // it will after Initialize.
            var title = CreateText("Title", rootRect, "НАСТРОЙКИ", 48, TextColor, TextAnchor.MiddleCenter);
            SetCenteredRect(title.rectTransform, new Vector2(0f, 300f), new Vector2(520f, 70f));
            var subtitle = CreateText("Subtitle", rootRect, "Tab - открыть или закрыть", 21, SubtleTextColor, TextAnchor.MiddleCenter);
            SetCenteredRect(subtitle.rectTransform, new Vector2(0f, 245f), new Vector2(520f, 36f));
            var section = CreateText("Section", rootRect, "ГРОМКОСТЬ", 24, AccentColor, TextAnchor.MiddleCenter);
            SetCenteredRect(section.rectTransform, new Vector2(0f, 175f), new Vector2(RowSize.x, 40f));

            CreateVolumeRow("MasterRow", "ОБЩАЯ", rootRect, 85f);
            CreateVolumeRow("MusicRow", "МУЗЫКА", rootRect, -5f);
            CreateVolumeRow("EffectsRow", "ЭФФЕКТЫ", rootRect, -95f);
            CreateExitButton(rootRect);
            CreateWatchingEye(rootRect);
            return root;
        }

        /// <summary>
        /// A label on the left, the slider in the middle and the percentage on the right. The view
        /// takes the first Slider below the row and the child named "Value".
        /// </summary>
        private static void CreateVolumeRow(string rowName, string label, Transform parent, float y)
        {
            var row = CreateUIObject(rowName, parent);
            SetCenteredRect(row.GetComponent<RectTransform>(), new Vector2(0f, y), RowSize);

            var labelText = CreateText("Label", row.transform, label, 27, TextColor, TextAnchor.MiddleLeft);
            SetEdgeRect(labelText.rectTransform, 0f, new Vector2(230f, RowSize.y));

            CreateSlider(row.transform, new Vector2(60f, 0f), new Vector2(380f, 28f));

            // Every saved volume starts at full, so the label starts at 100% like the slider.
            var valueText = CreateText("Value", row.transform, "100%", 23, TextColor, TextAnchor.MiddleRight);
            SetEdgeRect(valueText.rectTransform, 1f, new Vector2(110f, RowSize.y));
        }

        private static void CreateSlider(Transform parent, Vector2 position, Vector2 size)
        {
            var sliderObject = CreateUIObject("Slider", parent);
            SetCenteredRect(sliderObject.GetComponent<RectTransform>(), position, size);

            var background = CreateImage("Background", sliderObject.transform, TrackColor);
            SetTrackBand(background.rectTransform, Vector2.zero, Vector2.zero);

            var fillArea = CreateUIObject("Fill Area", sliderObject.transform);
            // Shifted and shortened so the fill's end lines up with the handle's centre.
            SetTrackBand(fillArea.GetComponent<RectTransform>(), new Vector2(-HandleWidth * 0.25f, 0f), new Vector2(-HandleWidth, 0f));
            var fill = CreateImage("Fill", fillArea.transform, AccentColor);
            fill.rectTransform.sizeDelta = new Vector2(HandleWidth * 0.5f, 0f);

            var handleArea = CreateUIObject("Handle Slide Area", sliderObject.transform);
            var handleAreaRect = handleArea.GetComponent<RectTransform>();
            Stretch(handleAreaRect);
            handleAreaRect.sizeDelta = new Vector2(-HandleWidth, 0f);
            var handle = CreateImage("Handle", handleArea.transform, TextColor);
            handle.rectTransform.sizeDelta = new Vector2(HandleWidth, 0f);

            // The slider places the fill's and the handle's anchors from its value.
            var slider = sliderObject.AddComponent<Slider>();
            slider.fillRect = fill.rectTransform;
            slider.handleRect = handle.rectTransform;
            slider.value = 1f;
        }

        private static void CreateExitButton(Transform parent)
        {
            var buttonObject = CreateUIObject("Exit Button", parent);
            SetCenteredRect(buttonObject.GetComponent<RectTransform>(), new Vector2(0f, -250f), new Vector2(330f, 76f));

            var image = buttonObject.AddComponent<Image>();
            image.color = AccentColor;
            image.raycastTarget = true;

            var button = buttonObject.AddComponent<Button>();
            button.targetGraphic = image;
            ConfigureButtonColors(button, AccentColor);

            // Closes the panel rather than quitting, hence "back" and not the menu's "exit".
            var label = CreateText("Exit Label", buttonObject.transform, "НАЗАД", 27, TextColor, TextAnchor.MiddleCenter);
            Stretch(label.rectTransform);
        }

        /// <summary>
        /// The view moves only the pupil, up to 13 units from the iris centre, so the iris is wide
        /// enough to keep a 20-unit pupil inside it. The socket's size sets how far the pointer must
        /// go for the full turn.
        /// </summary>
        private static void CreateWatchingEye(Transform parent)
        {
            var socket = CreateUIObject("Watching Eye", parent);
            var socketRect = socket.GetComponent<RectTransform>();
            // Top right corner, clear of the centred title.
            socketRect.anchorMin = Vector2.one;
            socketRect.anchorMax = Vector2.one;
            socketRect.pivot = Vector2.one;
            socketRect.anchoredPosition = new Vector2(-40f, -40f);
            socketRect.sizeDelta = new Vector2(112f, 72f);
            socketRect.localScale = Vector3.one;

            var sclera = CreateImage("Sclera", socket.transform, TextColor);
            Stretch(sclera.rectTransform);
            var iris = CreateImage("Iris", sclera.transform, AccentColor);
            SetCenteredRect(iris.rectTransform, Vector2.zero, new Vector2(48f, 48f));
            var pupil = CreateImage("Pupil", iris.transform, BackgroundColor);
            SetCenteredRect(pupil.rectTransform, Vector2.zero, new Vector2(20f, 20f));
        }

        /// <summary>
        /// Same values as the main menu's buttons: lighter when highlighted, darker when pressed,
        /// and no grey while disabled.
        /// </summary>
        private static void ConfigureButtonColors(Button button, Color baseColor)
        {
            var colors = button.colors;
            colors.normalColor = baseColor;
            colors.highlightedColor = Color.Lerp(baseColor, Color.white, 0.14f);
            colors.pressedColor = Color.Lerp(baseColor, Color.black, 0.22f);
            colors.selectedColor = colors.highlightedColor;
            colors.disabledColor = baseColor;
            colors.colorMultiplier = 1f;
            button.colors = colors;
        }

        private static Text CreateText(string objectName, Transform parent, string content, int fontSize, Color color, TextAnchor alignment)
        {
            var text = CreateUIObject(objectName, parent).AddComponent<Text>();
            text.font = Resources.GetBuiltinResource<Font>(FontName);
            text.fontSize = fontSize;
            text.fontStyle = FontStyle.Bold;
            text.color = color;
            text.alignment = alignment;
            text.horizontalOverflow = HorizontalWrapMode.Wrap;
            text.verticalOverflow = VerticalWrapMode.Overflow;
            text.resizeTextForBestFit = false;
            // Texts never take raycasts, so clicks reach the sliders and the button.
            text.raycastTarget = false;
            text.text = content;
            return text;
        }

        private static Image CreateImage(string objectName, Transform parent, Color color)
        {
            var image = CreateUIObject(objectName, parent).AddComponent<Image>();
            image.color = color;
            // Off by default; the view turns it on for the slider handles, the button sets its own.
            image.raycastTarget = false;
            return image;
        }

        private static GameObject CreateUIObject(string objectName, Transform parent)
        {
            var uiObject = new GameObject(objectName, typeof(RectTransform));
            // worldPositionStays is false so the object keeps its local layout values.
            uiObject.transform.SetParent(parent, false);
            return uiObject;
        }

        private static void Stretch(RectTransform rect)
        {
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.offsetMin = Vector2.zero;
            rect.offsetMax = Vector2.zero;
            rect.localScale = Vector3.one;
        }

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
        /// Pins the rect to the left (0) or right (1) edge of its parent, vertically centred.
        /// </summary>
        private static void SetEdgeRect(RectTransform rect, float edge, Vector2 size)
        {
            rect.anchorMin = new Vector2(edge, 0.5f);
            rect.anchorMax = new Vector2(edge, 0.5f);
            rect.pivot = new Vector2(edge, 0.5f);
            rect.anchoredPosition = Vector2.zero;
            rect.sizeDelta = size;
            rect.localScale = Vector3.one;
        }

        /// <summary>
        /// The middle half of the slider's height across its full width, as the track is drawn.
        /// </summary>
        private static void SetTrackBand(RectTransform rect, Vector2 position, Vector2 sizeDelta)
        {
            rect.anchorMin = new Vector2(0f, 0.25f);
            rect.anchorMax = new Vector2(1f, 0.75f);
            rect.anchoredPosition = position;
            rect.sizeDelta = sizeDelta;
            rect.localScale = Vector3.one;
        }
    }
}
