// Stand-in for TextMesh Pro: a UI text with a fixed-size glyph layout (one quad per character) and the "screen" print.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    [Flags]
    public enum TMP_VertexDataUpdateFlags
    {
        Colors32 = 16
    }

    /// <summary>
    /// Each glyph is FontSize * 0.5 wide and FontSize high, laid out from the rect's top-left corner
    /// (local x from 0, y from 0 down), wrapping words at the rect's width. Spaces and line breaks
    /// take room but are invisible. Character i owns vertices 4i..4i+3 (bottom-left, top-left, top-right, bottom-right).
    /// </summary>
    public class TMP_Text : MaskableGraphic
    {
        [SerializeField] private string _text = string.Empty;
        private const float FontSize = 36f;
        [NonSerialized] private TMP_TextInfo _textInfo;
        [NonSerialized] private Bounds _textBounds;
        [NonSerialized] private bool _laidOut;
        [NonSerialized] private float _layoutWidth;

        public string text
        {
            get => _text;
            set
            {
                value = value ?? string.Empty;
                if (value == _text)
                    return;
                _text = value;
                _laidOut = false;
                if (value.Length > 0 && gameObject.activeInHierarchy)
                {
                    _shownThisFrame.Remove(this);
                    PrintShown();
                }
            }
        }

        public override Color color
        {
            get => base.color;
            set
            {
                base.color = value;
                if (_laidOut)
                    FillColors();
            }
        }

        public TMP_TextInfo textInfo
        {
            get
            {
                EnsureLayout();
                return _textInfo;
            }
        }

        /// <summary>The box of the visible glyphs, in the text's local space.</summary>
        public Bounds textBounds
        {
            get
            {
                EnsureLayout();
                return _textBounds;
            }
        }

        public void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false)
        {
            Layout();
        }

        /// <summary>Pushes the edited vertex data of textInfo into the mesh.</summary>
        public void UpdateVertexData(TMP_VertexDataUpdateFlags flags)
        {
            var info = textInfo.meshInfo[0];
            if ((flags & TMP_VertexDataUpdateFlags.Colors32) != 0)
                info.mesh.colors32 = info.colors32;
        }

        // A text whose object is shown prints at the end of the frame, so one that gets its text
        // right after being shown prints only that text.
        private static readonly System.Collections.Generic.List<TMP_Text> _shownThisFrame = new System.Collections.Generic.List<TMP_Text>();
        private static bool _hooked;

        private void OnEnable()
        {
            if (!_hooked)
            {
                _hooked = true;
                Host.AfterLateUpdate += PrintShownThisFrame;
            }
            _shownThisFrame.Add(this);
        }

        private static void PrintShownThisFrame()
        {
            foreach (var shown in _shownThisFrame.ToArray())
            {
                if (shown != null && shown.isActiveAndEnabled && shown._text.Length > 0)
                    shown.PrintShown();
            }
            _shownThisFrame.Clear();
        }

        private void PrintShown()
        {
            Host.Print("text: " + _text.Replace("\r", "").Replace('\n', ' '));
        }

        private void EnsureLayout()
        {
            // Laid out again when the text or width changed; a clone made by Instantiate gets its own text info.
            if (!_laidOut || _textInfo == null || _textInfo.textComponent != this || rectTransform.rect.width != _layoutWidth)
                Layout();
        }

        private void Layout()
        {
            if (_textInfo == null || _textInfo.textComponent != this)
                _textInfo = new TMP_TextInfo(this);
            var count = _text.Length;
            var info = _textInfo;
            var mesh = info.meshInfo[0];
            // Arrays only grow, so a reader still holding an older character count stays in range.
            if (info.characterInfo.Length < count)
                Array.Resize(ref info.characterInfo, count);
            if (mesh.vertices.Length < count * 4)
            {
                Array.Resize(ref mesh.vertices, count * 4);
                Array.Resize(ref mesh.colors32, count * 4);
            }
            info.characterCount = count;

            var glyphWidth = FontSize * 0.5f;
            var lineHeight = FontSize;
            _layoutWidth = rectTransform.rect.width;
            var maxWidth = _layoutWidth;
            float x = 0f, right = 0f;
            var line = 0;
            for (var i = 0; i < count; i++)
            {
                var c = _text[i];
                var visible = !char.IsWhiteSpace(c);
                if (visible && maxWidth > 0f && x > 0f)
                {
                    // A word that would cross the right edge moves to the next line; a word wider than
                    // the rect is broken where it crosses.
                    var wordStart = i == 0 || char.IsWhiteSpace(_text[i - 1]);
                    var end = i;
                    while (wordStart && end < count && !char.IsWhiteSpace(_text[end]))
                        end++;
                    var needed = wordStart ? (end - i) * glyphWidth : glyphWidth;
                    if (x + needed > maxWidth + 0.01f && (wordStart || x + glyphWidth > maxWidth + 0.01f))
                    {
                        line++;
                        x = 0f;
                    }
                }
                float top = -line * lineHeight, bottom = top - lineHeight;
                var v = i * 4;
                mesh.vertices[v] = new Vector3(x, bottom, 0f);
                mesh.vertices[v + 1] = new Vector3(x, top, 0f);
                mesh.vertices[v + 2] = new Vector3(x + glyphWidth, top, 0f);
                mesh.vertices[v + 3] = new Vector3(x + glyphWidth, bottom, 0f);
                info.characterInfo[i] = new TMP_CharacterInfo
                {
                    character = c,
                    isVisible = visible,
                    vertexIndex = v
                };
                if (c == '\n')
                {
                    line++;
                    x = 0f;
                    continue;
                }
                x += glyphWidth;
                if (visible)
                    right = Math.Max(right, x);
            }
            var height = count > 0 ? (line + 1) * lineHeight : 0f;
            _textBounds = new Bounds(new Vector3(right / 2f, -height / 2f, 0f), new Vector3(right, height, 0f));
            _laidOut = true;
            FillColors();
            mesh.mesh.vertices = mesh.vertices;
        }

        private void FillColors()
        {
            Color32 c = color;
            var mesh = _textInfo.meshInfo[0];
            for (var i = 0; i < _textInfo.characterCount * 4; i++)
                mesh.colors32[i] = c;
            mesh.mesh.colors32 = mesh.colors32;
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TMP_TextInfo
    {
        public TMP_Text textComponent;
        public int characterCount;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
        public TMP_MeshInfo[] meshInfo = { new TMP_MeshInfo() };

        public TMP_TextInfo(TMP_Text textComponent)
        {
            this.textComponent = textComponent;
        }
    }

    public struct TMP_CharacterInfo
    {
        public char character;
        public bool isVisible;
        public int vertexIndex;
    }

    public class TMP_MeshInfo
    {
        public Mesh mesh = new Mesh();
        public Vector3[] vertices = new Vector3[0];
        public Color32[] colors32 = new Color32[0];
    }
}
