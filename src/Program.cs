using Quasar.Global;
using Quasar.GameUtils.XBLIG.Game;
using Quasar;

namespace FiringRange
{
	#if WINDOWS || XBOX
	static class Program
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		static void Main(string[] args)
		{
			const int IDEAL_WIDTH = 1280, IDEAL_HEIGHT = 720;

			var xnaGame = new SimpleXNAGame(IDEAL_WIDTH, IDEAL_HEIGHT, true, true, true, false);

			XBLIGPlatformInterface.Init(xnaGame);

			xnaGame.Run(new FiringRangeGame());
		}
	}
	#endif
}
