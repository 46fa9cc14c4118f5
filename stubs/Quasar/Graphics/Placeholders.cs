// Stand-in for parts of the Quasar engine that Firing Range imports but uses nothing from: each
// namespace holds one empty placeholder type so that the game's `using` lines resolve.

namespace Quasar.Elements.Drawables
{
    public static class NamespacePlaceholder
    {
    }
}

namespace Quasar.GUI.Particles
{
    public static class NamespacePlaceholder
    {
    }
}

namespace Quasar.GameUtils.Logic.Content
{
    public static class NamespacePlaceholder
    {
    }
}

namespace Quasar.GameUtils.Render.Effects.Utils
{
    public static class NamespacePlaceholder
    {
    }
}

namespace Quasar.GameUtils.Render.Shaders.Utils
{
    public static class NamespacePlaceholder
    {
    }
}

namespace Quasar.Global.Telemetry
{
    public static class NamespacePlaceholder
    {
    }
}

namespace Quasar.Graphics.Renderers.SpriteRenderer
{
    public static class NamespacePlaceholder
    {
    }
}

namespace Quasar.InputTracking
{
    public static class NamespacePlaceholder
    {
    }
}

namespace Quasar.Interpolations
{
    public static class NamespacePlaceholder
    {
    }
}

namespace Quasar.Items._2D
{
    public static class NamespacePlaceholder
    {
    }
}

namespace Quasar.Layout.Elements
{
    public static class NamespacePlaceholder
    {
    }
}

namespace Quasar.Lighting
{
    public static class NamespacePlaceholder
    {
    }
}

namespace Quasar.Lights
{
    public static class NamespacePlaceholder
    {
    }
}

namespace Quasar.Meshes.Animations
{
    public static class NamespacePlaceholder
    {
    }
}

namespace Quasar.Meshes.Dynamic
{
    public static class NamespacePlaceholder
    {
    }
}

namespace Quasar.Overlays
{
    public static class NamespacePlaceholder
    {
    }
}

namespace Quasar.RenderEffects
{
    public static class NamespacePlaceholder
    {
    }
}

namespace Quasar.Renders
{
    public static class NamespacePlaceholder
    {
    }
}

namespace Quasar.Scenes.Control
{
    public static class NamespacePlaceholder
    {
    }
}

namespace Quasar.Scenes.PostProcessing
{
    public static class NamespacePlaceholder
    {
    }
}

namespace Quasar.Scrolls
{
    public static class NamespacePlaceholder
    {
    }
}

namespace Quasar.Sounds
{
    public static class NamespacePlaceholder
    {
    }
}

namespace Quasar.Texture
{
    public static class NamespacePlaceholder
    {
    }
}

namespace Quasar.Tweening
{
    public static class NamespacePlaceholder
    {
    }
}
