// Stand-in for UnityEngine.Material and MaterialPropertyBlock (Unity engine): keep the values set on them; draw nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Shader property values by property id, as materials and property blocks keep them.</summary>
    internal sealed class ShaderProperties
    {
        private readonly Dictionary<int, object> values = new Dictionary<int, object>();

        public void Set(int id, object value)
        {
            values[id] = value;
        }

        public T Get<T>(int id, T fallback)
        {
            object value;
            return values.TryGetValue(id, out value) && value is T t ? t : fallback;
        }

        public void CopyTo(ShaderProperties other)
        {
            other.values.Clear();
            foreach (KeyValuePair<int, object> pair in values)
            {
                other.values[pair.Key] = pair.Value;
            }
        }
    }

    public class Material : Object
    {
        private static readonly int ColorId = Shader.PropertyToID("_Color");
        private static readonly int MainTexId = Shader.PropertyToID("_MainTex");

        [System.NonSerialized] private ShaderProperties properties = new ShaderProperties();
        [System.NonSerialized] private readonly HashSet<string> keywords = new HashSet<string>();
        private Shader shader;
        private int queue = -1;

        public Material(Shader shader)
        {
            this.shader = shader;
            name = string.Empty;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            queue = source.queue;
            source.properties.CopyTo(properties);
            keywords.UnionWith(source.keywords);
        }

        private Material()
        {
        }

        public Color color
        {
            get { return GetColor(ColorId); }
            set { SetColor(ColorId, value); }
        }

        public Texture mainTexture
        {
            get { return properties.Get<Texture>(MainTexId, null); }
            set { SetTexture(MainTexId, value); }
        }

        /// <summary>-1 until set: the shader's own queue (Geometry, 2000).</summary>
        public int renderQueue
        {
            // Whatever the shader, an unset queue reads as 2000 here; Unity gives the queue that
            // the material's shader declares.
            get { return queue < 0 ? 2000 : queue; }
            set { queue = value; }
        }

        public void EnableKeyword(string keyword)
        {
            keywords.Add(keyword);
        }

        public void SetColor(string name, Color value)
        {
            SetColor(Shader.PropertyToID(name), value);
        }

        public void SetColor(int nameID, Color value)
        {
            properties.Set(nameID, value);
        }

        public Color GetColor(string name)
        {
            return GetColor(Shader.PropertyToID(name));
        }

        public Color GetColor(int nameID)
        {
            return properties.Get(nameID, Color.white);
        }

        public void SetFloat(string name, float value)
        {
            SetFloat(Shader.PropertyToID(name), value);
        }

        public void SetFloat(int nameID, float value)
        {
            properties.Set(nameID, value);
        }

        public void SetVector(int nameID, Vector4 value)
        {
            properties.Set(nameID, value);
        }

        public void SetTexture(string name, Texture value)
        {
            SetTexture(Shader.PropertyToID(name), value);
        }

        public void SetTexture(int nameID, Texture value)
        {
            properties.Set(nameID, value);
        }
    }

    public sealed class MaterialPropertyBlock
    {
        internal readonly ShaderProperties properties = new ShaderProperties();

        public void SetColor(int nameID, Color value)
        {
            properties.Set(nameID, value);
        }

        public void SetFloat(int nameID, float value)
        {
            properties.Set(nameID, value);
        }

        public void SetVector(int nameID, Vector4 value)
        {
            properties.Set(nameID, value);
        }
    }
}
