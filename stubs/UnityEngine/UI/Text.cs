// Stand-in for Unity's legacy Text (UnityEngine.UI) and its enums (UnityEngine), written for this project's scripts.
namespace UnityEngine
{
    /// <summary>
    /// Unity also defines upper anchors 0 to 2 and lower anchors 6 to 8; only its middle row, 3 to
    /// 5, exists here.
    /// </summary>
    public enum TextAnchor
    {
        MiddleLeft = 3,
        MiddleCenter = 4,
        MiddleRight = 5
    }

    public enum FontStyle
    {
        Normal = 0,
        Bold = 1
    }

    public enum HorizontalWrapMode
    {
        Wrap = 0,
        Overflow = 1
    }

    public enum VerticalWrapMode
    {
        Overflow = 1
    }
}

namespace UnityEngine.UI
{
    public class Text : Graphic
    {
        private string _text = string.Empty;
        private Font _font;
        private int _fontSize = 14;
        private FontStyle _fontStyle;
        private TextAnchor _alignment;
        private HorizontalWrapMode _horizontalOverflow;
        private VerticalWrapMode _verticalOverflow;
        private bool _resizeTextForBestFit;
        private float _lineSpacing = 1f;

        public string text
        {
            get => _text;
            set => _text = value ?? string.Empty;
        }

        public Font font
        {
            get => _font;
            set => _font = value;
        }

        public int fontSize
        {
            get => _fontSize;
            set => _fontSize = value;
        }

        public FontStyle fontStyle
        {
            get => _fontStyle;
            set => _fontStyle = value;
        }

        public TextAnchor alignment
        {
            get => _alignment;
            set => _alignment = value;
        }

        public HorizontalWrapMode horizontalOverflow
        {
            get => _horizontalOverflow;
            set => _horizontalOverflow = value;
        }

        public VerticalWrapMode verticalOverflow
        {
            get => _verticalOverflow;
            set => _verticalOverflow = value;
        }

        public bool resizeTextForBestFit
        {
            get => _resizeTextForBestFit;
            set => _resizeTextForBestFit = value;
        }

        public float lineSpacing
        {
            get => _lineSpacing;
            set => _lineSpacing = value;
        }
    }
}
