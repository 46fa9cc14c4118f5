// Stand-in for part of the Quasar engine: namespaces the game imports but takes no type from. A
// `using` needs a namespace that holds a type, so each gets one empty marker.
namespace Quasar.Awards
{
    public static class QuasarAwardsMarker
    {
    }
}

namespace Quasar.Globals
{
    public static class QuasarGlobalsMarker
    {
    }
}

namespace Quasar.GameUtils.Logic.Common
{
    public static class LogicCommonMarker
    {
    }
}

namespace Quasar.GameUtils.XBLIG.Scores
{
    public static class XBLIGScoresMarker
    {
    }
}

namespace Quasar.GameUtils.XBLIG.Net
{
    public static class XBLIGNetMarker
    {
    }
}
