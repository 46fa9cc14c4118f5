/*
 * Lazily built singleton 2D scene holding a background rectangle drawn with the MenuBG shader and
 * an ambient smoke particle system. The constructor registers a dispose handler that disposes the
 * scene and clears the instance, so the next access to Instance builds a new one.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Quasar;
using Quasar.Elements;
using Quasar.Elements.Cameras;
using Quasar.Global;
using Quasar.Graphics.Renderers.SpriteRenderer;
using Quasar.Lights;
using Quasar.Meshes;
using Quasar.Particles;
using Quasar.Scenes;
using Quasar.Shaders;
using Quasar.Textures;

namespace FiringRange.Scenes
{
    class BGScene : Scene2D
    {
        static BGScene instance = null;
        ParticleSystem smoke;
        public static BGScene Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new BGScene();
                }
                return instance;
            }
        }

        void OnDispose()
        {
            Dispose();
            instance = null;
        }

        private BGScene()
        {
            Engine.RegisterDisposeHandler(OnDispose);

            Light light = new Light();
            light.Ambient = light.Diffuse = Vector3.One;
            light.Transform.Translation = new Vector3(10, 10, 10);
            addLight(light);

            // The width is 1.7777778 times the pseudo back buffer height, giving a 16:9 rectangle
            // as tall as that buffer.
            Sized2DRectangleMesh bg = new Sized2DRectangleMesh(new Vector2(1.7777778f * Camera2D.PseudoBackBufferHeight, Camera2D.PseudoBackBufferHeight), TextureManager.Textures["GUI/Background"]);
            bg.Shader = ShaderManager.Shaders["MenuBG"];

            Add(new RenderItem(bg));

            smoke = ParticleSystem.Load("MenuAmbientSmoke");
            Add(smoke);
            // The smoke sits at half the pseudo back buffer width and minus half its height.
            smoke.Transform.Translation = new Vector3(Camera2D.PseudoBackBufferSize.X / 2, -Camera2D.PseudoBackBufferSize.Y / 2, 0);
        }

        public override void Update()
        {
            base.Update();
        }
    }
}
