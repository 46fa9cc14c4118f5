// Stand-in for the Quasar engine's splash screen and credits roles: the splash screen keeps its
// shader name; credit roles are plain numbers (the game only casts numbers to them).
namespace Quasar
{
    /// <summary>A credits entry's roles; the game gives them as numbers, shown as numbers.</summary>
    public enum CreditsFunctions
    {
    }
}

namespace Quasar.Sections
{
    /// <summary>The engine's splash screen; nothing is drawn, the shader name is kept.</summary>
    public static class SplashScreenSection
    {
        public static string Shader { get; set; }
    }
}
