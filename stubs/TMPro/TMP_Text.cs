// Stand-in for TMPro.TMP_Text, TextMeshProUGUI and TextMeshPro (TextMesh Pro): text and its settings as plain state that reads back;
// the laid-out characters are a simple grid (each character half the font size wide), from which the preferred sizes come.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        /// <summary>
        /// Unlike TMP, no glyph metrics are read: a line is 1.2 font sizes tall plus lineSpacing
        /// hundredths of a font size (size 36, spacing 0: 43.2 units).
        /// </summary>
        private const float CharacterWidth = 0.5f;
        private const float LineHeight = 1.2f;
        private static readonly Regex Tags = new Regex("<[^>]*>");

        [SerializeField] protected string m_text = string.Empty;
        [SerializeField] private TMP_FontAsset m_fontAsset;
        [SerializeField] private Material m_fontMaterial;
        [SerializeField] private float m_fontSize = 36f;
        [SerializeField] private float m_lineSpacing;

        [System.NonSerialized] private TMP_TextInfo m_textInfo;
        [System.NonSerialized] private Mesh m_mesh;
        [System.NonSerialized] private bool layoutDirty = true;
        [System.NonSerialized] private float width, height;

        public virtual string text
        {
            get { return m_text; }
            set
            {
                m_text = value ?? string.Empty;
                layoutDirty = true;
            }
        }

        public TMP_FontAsset font
        {
            get { return m_fontAsset; }
            set { m_fontAsset = value; }
        }

        /// <summary>The material set on it, else the graphic's material.</summary>
        public virtual Material fontMaterial
        {
            // Unlike TMP, reading it makes no instance copy of the material.
            get { return m_fontMaterial != null ? m_fontMaterial : material; }
            set { m_fontMaterial = value; }
        }

        public float fontSize
        {
            get { return m_fontSize; }
            set
            {
                m_fontSize = value;
                layoutDirty = true;
            }
        }

        public float lineSpacing
        {
            get { return m_lineSpacing; }
            set
            {
                m_lineSpacing = value;
                layoutDirty = true;
            }
        }

        public float alpha
        {
            get { return color.a; }
            set
            {
                Color c = color;
                c.a = value;
                color = c;
            }
        }

        public TMP_TextInfo textInfo
        {
            get
            {
                UpdateLayout();
                return m_textInfo;
            }
        }

        public Mesh mesh
        {
            get
            {
                UpdateLayout();
                return m_mesh;
            }
        }

        public float preferredWidth
        {
            get
            {
                UpdateLayout();
                return width;
            }
        }

        public float preferredHeight
        {
            get
            {
                UpdateLayout();
                return height;
            }
        }

        /// <summary>
        /// Here it equals preferredHeight, where TMP measures the bounds of the drawn glyphs.
        /// </summary>
        public float renderedHeight
        {
            get { return preferredHeight; }
        }

        public Vector2 GetPreferredValues()
        {
            return new Vector2(preferredWidth, preferredHeight);
        }

        public void ForceMeshUpdate()
        {
            layoutDirty = true;
            UpdateLayout();
        }

        /// <summary>Puts the edited vertices back into the mesh; colours are only kept in the text info.</summary>
        public void UpdateVertexData(TMP_VertexDataUpdateFlags flags)
        {
            if ((flags & TMP_VertexDataUpdateFlags.Vertices) != 0)
            {
                mesh.SetVertices(new List<Vector3>(m_textInfo.meshInfo[0].vertices));
                m_mesh.RecalculateBounds();
            }
        }

        /// <summary>Lays the characters out line by line, a quad of four vertices for each visible one, centred on the pivot.</summary>
        private void UpdateLayout()
        {
            if (!layoutDirty && m_textInfo != null)
            {
                return;
            }
            layoutDirty = false;
            // Every "<...>" run is dropped as a tag, where TMP removes only the rich text tags it
            // knows and shows others as text.
            string plain = Tags.Replace(m_text, string.Empty);
            // Lines break only at '\n'; unlike TMP, nothing wraps to the rect's width.
            string[] lines = plain.Split('\n');
            float charWidth = m_fontSize * CharacterWidth;
            float lineHeight = m_fontSize * LineHeight + m_fontSize * m_lineSpacing / 100f;
            int longest = 0;
            foreach (string line in lines)
            {
                longest = Mathf.Max(longest, line.Length);
            }
            width = plain.Length == 0 ? 0f : longest * charWidth;
            height = plain.Length == 0 ? 0f : lines.Length * lineHeight;

            TMP_TextInfo info = new TMP_TextInfo();
            info.characterInfo = new TMP_CharacterInfo[plain.Length];
            info.lineInfo = new TMP_LineInfo[lines.Length];
            info.lineCount = lines.Length;
            List<Vector3> vertices = new List<Vector3>();
            int index = 0;
            for (int l = 0; l < lines.Length; l++)
            {
                string line = lines[l];
                int count = line.Length + (l < lines.Length - 1 ? 1 : 0);
                TMP_LineInfo lineInfo = new TMP_LineInfo { firstCharacterIndex = index, characterCount = count };
                float top = height / 2f - l * lineHeight;
                for (int c = 0; c < count; c++, index++)
                {
                    char ch = plain[index];
                    bool visible = !char.IsWhiteSpace(ch);
                    info.characterInfo[index] = new TMP_CharacterInfo
                    {
                        isVisible = visible,
                        vertexIndex = vertices.Count,
                        materialReferenceIndex = 0
                    };
                    if (visible)
                    {
                        lineInfo.visibleCharacterCount++;
                        float left = -width / 2f + c * charWidth;
                        vertices.Add(new Vector3(left, top - lineHeight, 0f));
                        vertices.Add(new Vector3(left, top, 0f));
                        vertices.Add(new Vector3(left + charWidth, top, 0f));
                        vertices.Add(new Vector3(left + charWidth, top - lineHeight, 0f));
                    }
                }
                info.lineInfo[l] = lineInfo;
            }
            info.characterCount = plain.Length;
            // As in TMP, the vertex buffer has room for a power of two of quads and only grows, so a shorter text keeps its length.
            int quads = 1;
            while (quads < vertices.Count / 4 + 1)
            {
                quads *= 2;
            }
            int capacity = Mathf.Max(m_textInfo != null ? m_textInfo.meshInfo[0].vertices.Length : 0, quads * 4);
            while (vertices.Count < capacity)
            {
                vertices.Add(Vector3.zero);
            }
            Color tint = color;
            Color32 vertexColor = new Color32(ToByte(tint.r), ToByte(tint.g), ToByte(tint.b), ToByte(tint.a));
            Color32[] colors = new Color32[vertices.Count];
            for (int i = 0; i < colors.Length; i++)
            {
                colors[i] = vertexColor;
            }
            info.meshInfo = new[] { new TMP_MeshInfo { vertices = vertices.ToArray(), colors32 = colors } };
            m_textInfo = info;
            if (m_mesh == null)
            {
                m_mesh = new Mesh();
            }
            m_mesh.SetVertices(vertices);
            m_mesh.RecalculateBounds();
        }

        private static byte ToByte(float channel)
        {
            return (byte)(Mathf.Clamp01(channel) * 255f + 0.5f);
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TextMeshPro : TMP_Text
    {
    }
}
