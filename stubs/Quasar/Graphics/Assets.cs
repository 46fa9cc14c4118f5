// Stand-in for the Quasar engine's texture and shader managers: no art ships and no graphics
// device exists, so a texture lookup gives an empty placeholder of that name (LoadTexture gives
// null) and a shader lookup a placeholder of that name.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework.Graphics;

namespace Quasar.Textures
{
    /// <summary>
    /// Textures by name; none ship, so a lookup gives an empty texture object that only carries
    /// its name (made without a graphics device, never drawn), so `screen` can say which image a
    /// 2D rectangle shows.
    /// </summary>
    public class TextureManager
    {
        static readonly Dictionary<string, Texture2D> named = new Dictionary<string, Texture2D>();

        private TextureManager()
        {
        }

        public static TextureManager Textures { get; } = new TextureManager();

        public Texture2D this[string name]
        {
            get
            {
                Texture2D texture;
                if (!named.TryGetValue(name, out texture))
                {
                    texture = (Texture2D)RuntimeHelpers.GetUninitializedObject(typeof(Texture2D));
                    System.GC.SuppressFinalize(texture);
                    texture.Name = name;
                    named[name] = texture;
                }
                return texture;
            }
        }

        public static Texture2D LoadTexture(string assetName)
        {
            return null;
        }
    }

    /// <summary>Cube textures by name; none ship, so every lookup gives null.</summary>
    public class CubeTextureManager
    {
        private CubeTextureManager()
        {
        }

        public static CubeTextureManager Textures { get; } = new CubeTextureManager();

        public TextureCube this[string name]
        {
            get { return null; }
        }
    }
}

namespace Quasar.Shaders
{
    /// <summary>A shader placeholder that keeps the name it was looked up by.</summary>
    public class Shader
    {
        internal Shader(string name)
        {
            Name = name;
        }

        internal string Name { get; }
    }

    /// <summary>Shaders by name: each lookup gives a placeholder of that name.</summary>
    public class ShaderManager
    {
        private ShaderManager()
        {
        }

        public static ShaderManager Shaders { get; } = new ShaderManager();

        public Shader this[string name]
        {
            get { return new Shader(name); }
        }
    }
}
