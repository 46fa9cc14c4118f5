// Stand-in for the Quasar engine's 2D and post-process scenes: a 2D scene sees through a camera
// centred on the screen; a post-process scene shows its source through one full-screen mesh.
using Microsoft.Xna.Framework.Graphics;
using Quasar.Elements.Cameras;
using Quasar.Meshes;

namespace Quasar.Scenes
{
    /// <summary>A scene in 2D coordinates centred on the screen, pseudo back buffer units, Y up.</summary>
    public class Scene2D : Scene
    {
        public Scene2D()
        {
            Camera = new Camera2D();
        }
    }

    /// <summary>The mesh and material a post-process scene draws its source with.</summary>
    public class PostProcess
    {
        internal PostProcess(Texture2D source)
        {
            Mesh = new Sized2DRectangleMesh(Camera2D.PseudoBackBufferSize, source);
        }

        public Mesh Mesh { get; }

        public Material Material => Mesh.FirstMaterial;
    }

    /// <summary>A scene that draws a source texture full screen through PostProcess.Mesh.</summary>
    public class PostprocessScene : Scene
    {
        public PostprocessScene(Texture2D source)
        {
            Camera = new Camera2D();
            PostProcess = new PostProcess(source);
            Add(new RenderItem(PostProcess.Mesh));
        }

        public PostProcess PostProcess { get; }
    }
}
