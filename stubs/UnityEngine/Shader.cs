// Stand-in for Unity's Shader: a placeholder that carries its name; Shader.Find gives the same one for a name until Engine.Reset.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_found = new Dictionary<string, Shader>();

        static Shader() { Engine.Resetting += () => s_found.Clear(); }

        Shader() { }

        public static Shader Find(string name)
        {
            Shader shader;
            if (!s_found.TryGetValue(name, out shader) || shader == null) s_found[name] = shader = new Shader { name = name };
            return shader;
        }
    }
}
