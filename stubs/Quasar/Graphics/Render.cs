// Stand-in for the Quasar engine's render passes and processes: no graphics device exists, so
// nothing is rendered and render targets are null; passes keep their sources and settings.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Quasar.Render.Sorters;

namespace Quasar.Render
{
    /// <summary>A pass that would render its source scenes into its render target.</summary>
    public class RenderPass2D
    {
        private readonly List<Scene> sources = new List<Scene>();

        public RenderPass2D(bool flag)
        {
        }

        public static RenderTarget2D CreateRenderTarget()
        {
            return null;
        }

        public static RenderTarget2D CreateRenderTarget(Vector2 size)
        {
            return null;
        }

        public bool MustClearColor { get; set; }

        public Color BackgroundColor { get; set; }

        public bool MustClearDepth { get; set; }

        public RenderTarget2D RenderTarget { get; internal set; }

        /// <summary>Removes the pass's sources.</summary>
        public void Clear()
        {
            sources.Clear();
        }

        public void addSource(Scene scene)
        {
            if (scene != null && !sources.Contains(scene))
            {
                sources.Add(scene);
            }
        }

        public void addSource(Scene scene, SimpleSorter sorter)
        {
            addSource(scene);
        }
    }

    /// <summary>Renders scenes through its final pass.</summary>
    public class RenderProcess
    {
        public RenderProcess(RenderPass2D pass)
        {
            FinalRenderPass = pass;
        }

        public RenderProcess(RenderTarget2D target)
        {
            FinalRenderPass = new RenderPass2D(false);
            FinalRenderPass.RenderTarget = target;
        }

        public RenderPass2D FinalRenderPass { get; }

        public void addSource(Scene scene)
        {
            FinalRenderPass.addSource(scene);
        }
    }
}

namespace Quasar.Render.Passes
{
    /// <summary>A pass with a multisampled target of the given size.</summary>
    public class AntialiasRenderPass : RenderPass2D
    {
        public AntialiasRenderPass(Vector2 size, int samples)
            : base(false)
        {
            RenderTarget = CreateRenderTarget(size);
        }
    }
}

namespace Quasar.Render.Sorters
{
    /// <summary>The plain draw-order sorter.</summary>
    public class SimpleSorter
    {
        private SimpleSorter()
        {
        }

        public static SimpleSorter Instance { get; } = new SimpleSorter();
    }
}

namespace Quasar.GameUtils.Render.Effects
{
    /// <summary>Blurs a source target into its own target; Blur is the strength.</summary>
    public class BlurRenderProcess : Quasar.Render.RenderProcess
    {
        public BlurRenderProcess(RenderTarget2D source)
            : base(new Quasar.Render.RenderPass2D(false))
        {
        }

        public RenderTarget2D RenderTarget => FinalRenderPass.RenderTarget;

        public float Blur { get; set; }

        public void SetRenderTarget(RenderTarget2D target, bool flag)
        {
            FinalRenderPass.RenderTarget = target;
        }
    }
}
