// Stand-in for UnityEngine.Shader (Unity engine): stable ids per property name and stored global values.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        private static readonly Dictionary<int, object> globals = new Dictionary<int, object>();

        public bool isSupported
        {
            // Always true here; Unity checks the shader against the hardware.
            get { return true; }
        }

        /// <summary>A blank shader with the requested name.</summary>
        public static Shader Find(string name)
        {
            // Any name gives a new shader here; Unity gives null for a shader it cannot find.
            return new Shader { name = name };
        }

        /// <summary>The same id for the same name for the whole run; distinct names get distinct ids.</summary>
        public static int PropertyToID(string name)
        {
            lock (ids)
            {
                int id;
                if (!ids.TryGetValue(name, out id))
                {
                    id = ids.Count + 1;
                    ids[name] = id;
                }
                return id;
            }
        }

        public static void SetGlobalColor(int nameID, Color value)
        {
            globals[nameID] = value;
        }

        public static void SetGlobalFloat(int nameID, float value)
        {
            globals[nameID] = value;
        }

        public static void SetGlobalFloatArray(int nameID, float[] values)
        {
            globals[nameID] = (float[])values.Clone();
        }

        public static void SetGlobalTexture(string name, Texture value)
        {
            SetGlobalTexture(PropertyToID(name), value);
        }

        public static void SetGlobalTexture(int nameID, Texture value)
        {
            globals[nameID] = value;
        }

        public static void SetGlobalVector(string name, Vector4 value)
        {
            SetGlobalVector(PropertyToID(name), value);
        }

        public static void SetGlobalVector(int nameID, Vector4 value)
        {
            globals[nameID] = value;
        }
    }
}
