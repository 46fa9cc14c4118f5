using System;
using System.IO;
using System.Runtime.CompilerServices;
using Quasar.GameUtils.Game;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FiringRange.Tests
{
    /// <summary>
    /// Starts the game the way Program does, with a scripted console pad, and gives back what it
    /// printed. Saves go to a temporary HOME made for this test run.
    /// </summary>
    static class GameHarness
    {
        [ModuleInitializer]
        internal static void UseTemporaryHome()
        {
            string home = Path.Combine(Path.GetTempPath(), "firingrange-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(home);
            Environment.SetEnvironmentVariable("HOME", home);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
        }

        /// <summary>Runs <paramref name="atStart"/> when the pad reads its first line, after the game has started.</summary>
        sealed class StartHook : StringReader
        {
            Action atStart;

            public StartHook(Action atStart, string[] lines) : base(string.Join("\n", lines) + "\n") { this.atStart = atStart; }

            public override string ReadLine()
            {
                Action a = atStart;
                atStart = null;
                if (a != null)
                    a();
                return base.ReadLine();
            }
        }

        public static string Run(params string[] lines)
        {
            return Run(null, lines);
        }

        /// <summary>A full game: the test's own call, once the game has started.</summary>
        public static string RunFullGame(params string[] lines)
        {
            return Run(() => PlatformInterface.Instance.IsTrial = false, lines);
        }

        public static string Run(Action atStart, params string[] lines)
        {
            TextReader oldIn = Console.In;
            TextWriter oldOut = Console.Out;
            StringWriter output = new StringWriter();
            try
            {
                Console.SetIn(new StartHook(atStart, lines));
                Console.SetOut(output);
                typeof(FiringRangeGame).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] });
            }
            finally
            {
                Console.SetIn(oldIn);
                Console.SetOut(oldOut);
                PlatformInterface.Instance.IsTrial = true;
            }
            return output.ToString().Replace("\r", "");
        }
    }
}
