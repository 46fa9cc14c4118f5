/*
 * Tests high score handling: the running game's score list and new-best notice, record exchange
 * between score managers through a peers folder, and the ordering, equality, encoding and position
 * counts of GameHighscore records. Alone gives a test its own HOME subfolder. It also clears
 * GameScoreManager's private static instance field by reflection before and after the body, so the
 * next Instance call builds a manager over the new saves.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using FiringRange.Scores;
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Scores;
using Quasar.GameUtils.XBLIG.Scores;
using Quasar.Global;
using Xunit;

namespace FiringRange.Tests
{
    public class ScoreTests
    {
        /// <summary>
        /// Runs the body with saves in a HOME of its own and a GameScoreManager made for it, so the
        /// records it adds reach no other test.
        /// </summary>
        static void Alone(Action body)
        {
            string home = Environment.GetEnvironmentVariable("HOME");
            // GetField returns null if no such field exists, and SetValue then throws
            // NullReferenceException.
            FieldInfo instance = typeof(GameScoreManager).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static);
            // HOME is read first so it can be restored; the new one sits under the temporary HOME
            // of the test run.
            Environment.SetEnvironmentVariable("HOME", Path.Combine(home, Guid.NewGuid().ToString("N")));
            instance.SetValue(null, null);
            try
            {
                body();
            }
            finally
            {
                Environment.SetEnvironmentVariable("HOME", home);
                instance.SetValue(null, null);
            }
        }

        static XBLIGScoreManager<GameHighscore> NewManager()
        {
            return new XBLIGScoreManager<GameHighscore>(new GameScoreOrganizer());
        }

        [Fact]
        public void FullGameListsStageScoresBestFirstByPeriod()
        {
            Alone(() =>
            {
                string output = GameHarness.Run(() =>
                {
                    PlatformInterface.Instance.IsTrial = false;
                    GameScoreManager.Instance.SetNewScore(PlayerIndex.One, 2, 8100000);
                    GameScoreManager.Instance.SetNewScore(PlayerIndex.One, 3, 9200000);
                }, "Down", "Down", "Down", "A", "", "screen", "RB", "screen", "B", "", "screen");

                string[] screens = output.Split("== ");
                string list = Array.Find(screens, s => s.StartsWith("HighScoresSection"));
                Assert.True(list != null, output);
                Assert.Contains("ALL_TIME", list);
                // Each row prints the rank, the space-grouped score, the gamer and the level. The
                // pattern requires the 9 200 000 row directly before the 8 100 000 one.
                Match rows = Regex.Match(list.Replace("\r", ""), @"\n(\d+)\n9 200 000\nPlayer1\n3\n(\d+)\n8 100 000\nPlayer1\n2\n");
                Assert.True(rows.Success, list);
                // The two ranks must be consecutive, e.g. 1 then 2.
                Assert.Equal(int.Parse(rows.Groups[1].Value) + 1, int.Parse(rows.Groups[2].Value));
                // After RB, the last list printed is the monthly one; after B, the menu follows
                // it.
                Assert.Contains("MONTHLY", Array.FindLast(screens, s => s.StartsWith("HighScoresSection")));
                Assert.StartsWith("MainMenuSection", Array.FindLast(screens, s => s.StartsWith("MainMenuSection") || s.StartsWith("HighScoresSection")));
            });
        }

        [Fact]
        public void NewBestIsAnnouncedUnlocksCarePackageAndIsKept()
        {
            Alone(() =>
            {
                GameHighscore kept = null;
                string output = GameHarness.Run(() =>
                {
                    GameScoreManager.Instance.SetNewScore(PlayerIndex.One, 4, 70000000);
                    GameScoreManager.Instance.SetNewScore(PlayerIndex.One, 1, 60000000);
                    kept = GameScoreManager.Instance.AggregateHighscores(ScorePeriod.AllTime)[0];
                }, "");

                // Only the 70000000 score, set first, is announced; the 60000000 set after it is
                // lower and is not.
                Assert.Contains("to friends of Player1: SCORE_NOTIFY_70000000_4\n", output.Replace("\r", ""));
                Assert.DoesNotContain("SCORE_NOTIFY_60000000", output);
                Assert.Contains("award unlocked: care_package", output);
                // A new manager reads what the game saved when it ended.
                Assert.Contains(kept, NewManager().AggregateHighscores(ScorePeriod.AllTime));
            });
        }

        [Fact]
        public void TwoManagersExchangeRecordsThroughThePeersFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "firingrange-peers-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // The managers find the exchange folder through FIRINGRANGE_PEERS; finally clears it
            // and deletes the folder.
            Environment.SetEnvironmentVariable("FIRINGRANGE_PEERS", folder);
            try
            {
                // off stays disabled, so it neither writes to nor reads from the folder.
                XBLIGScoreManager<GameHighscore> first = NewManager(), second = NewManager(), off = NewManager();
                first.Enabled = second.Enabled = true;
                GameHighscore record = new GameHighscore("Peer", DateTime.Now, 3, 123456789012, true);
                first.SetNewScore(record);
                off.SetNewScore(new GameHighscore("Off", DateTime.Now, 1, 123456789013, true));
                // Swapping the score in an encoded line leaves the rest unchanged, the kind of
                // edit Decode refuses in the encoding test below.
                string forged = new GameHighscore("Forger", DateTime.Now, 1, 5, true).Encode().Replace(";5;", ";999999999999;");
                File.WriteAllLines(Path.Combine(folder, "forged.scores"), new[] { forged });

                // second updates again after a further 5 seconds, by which time first's file is
                // written.
                Timer.DefaultTimer.Clock(5);
                off.Update();
                first.Update();
                second.Update();
                Timer.DefaultTimer.Clock(5);
                second.Update();

                // Three files: the forged one plus one each from first and second; off wrote none.
                Assert.Equal(3, Directory.GetFiles(folder).Length);
                GameHighscore received = Assert.Single(second.AggregateHighscores(ScorePeriod.AllTime), r => r.Gamer == "Peer");
                Assert.True(record.Equals(received));
                Assert.False(received.IsLocal);
                // Only Peer's 123456789012 counts as higher than 123456789011. The forged
                // 999999999999 and Off's 123456789013 are not in second's records.
                Assert.Equal(1, second.ScoreOrganizer.PositionForScore(123456789011));
                Assert.DoesNotContain(off.AggregateHighscores(ScorePeriod.AllTime), r => r.Gamer == "Peer");
            }
            finally
            {
                Environment.SetEnvironmentVariable("FIRINGRANGE_PEERS", null);
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// A negative CompareTo ranks first: 200 at level 1 beats 100 at level 9, and equal scores
        /// fall to the higher level. ReverseOrder flips both cases, so rows 5 and 6 repeat rows 1
        /// and 3 with the opposite sign.
        /// </summary>
        [Theory]
        [InlineData(200, 1, 100, 9, false, -1)]
        [InlineData(100, 9, 200, 1, false, 1)]
        [InlineData(100, 2, 100, 1, false, -1)]
        [InlineData(100, 1, 100, 2, false, 1)]
        [InlineData(200, 1, 100, 9, true, 1)]
        [InlineData(100, 2, 100, 1, true, 1)]
        public void HigherScoreThenHigherLevelRanksFirstUnlessReversed(long score, int level, long otherScore, int otherLevel, bool reverse, int expected)
        {
            DateTime when = new DateTime(2026, 1, 1);
            // ReverseOrder is static and shared by every comparison, so finally restores it. The
            // assembly attribute in GameHarness runs tests one at a time.
            Highscore.ReverseOrder = reverse;
            try
            {
                Assert.Equal(expected, Math.Sign(new GameHighscore("A", when, level, score, true).CompareTo(new GameHighscore("A", when, otherLevel, otherScore, true))));
            }
            finally
            {
                Highscore.ReverseOrder = false;
            }
        }

        [Fact]
        public void EqualRecordsShareGamerDateLevelAndScore()
        {
            DateTime when = new DateTime(2026, 1, 1);
            GameHighscore record = new GameHighscore("A", when, 2, 500, true);
            // IsLocal plays no part in equality.
            Assert.True(record.Equals(new GameHighscore("A", when, 2, 500, false)));
            Assert.False(record.Equals(new GameHighscore("A", when, 2, 501, true)));
            Assert.False(record.Equals(new GameHighscore("A", when, 3, 500, true)));
            Assert.False(record.Equals(new GameHighscore("B", when, 2, 500, true)));
            Assert.False(record.Equals(new GameHighscore("A", when.AddSeconds(1), 2, 500, true)));
            Assert.Equal(0, record.CompareTo(new GameHighscore("A", when, 2, 500, true)));
        }

        [Fact]
        public void EncodedAndWrittenRecordsReadBackAndTamperedOnesAreRefused()
        {
            GameHighscore record = new GameHighscore("Player1", new DateTime(2026, 3, 4, 5, 6, 7), 3, 45678, true);
            string line = record.Encode();

            GameHighscore decoded = new GameHighscore();
            Assert.True(decoded.Decode(line));
            Assert.True(record.Equals(decoded));
            Assert.Equal(3, decoded.Level);
            Assert.Equal(45678, decoded.Score);
            Assert.False(new GameHighscore().Decode(line.Replace(";45678;", ";95678;")));
            Assert.False(new GameHighscore().Decode(line.Replace(";3;", ";4;")));
            // Changing the score, the level or the last field each makes Decode fail.
            Assert.False(new GameHighscore().Decode(line.Substring(0, line.LastIndexOf(';')) + ";1"));

            MemoryStream stream = new MemoryStream();
            record.Write(new BinaryWriter(stream));
            stream.Position = 0;
            GameHighscore read = new GameHighscore();
            Assert.True(read.Read(new BinaryReader(stream)));
            Assert.True(record.Equals(read));
            Assert.Equal(3, read.Level);
            // The binary form keeps IsLocal.
            Assert.True(read.IsLocal);
        }

        [Fact]
        public void PositionForScoreCountsHigherScoresOfThePeriod()
        {
            XBLIGScoreManager<GameHighscore> manager = NewManager();
            const long Base = 500000000000;
            manager.AddScore(new GameHighscore("Today", DateTime.Now, 1, Base + 40, false), false);
            manager.AddScore(new GameHighscore("Week", DateTime.Now.AddDays(-3), 1, Base + 30, false), false);
            manager.AddScore(new GameHighscore("Month", DateTime.Now.AddDays(-20), 1, Base + 20, false), false);
            manager.AddScore(new GameHighscore("Old", DateTime.Now.AddDays(-100), 1, Base + 10, false), false);

            // Base is beaten by 4 records all-time, 3 monthly (the 100-day-old one drops out), 2
            // weekly (today's and the 3-day-old one) and 1 daily. An equal score is not counted,
            // so Base + 40 gives 0 daily. Base + 25 is beaten only by Base + 40 and Base + 30.
            Assert.Equal(4, manager.ScoreOrganizer.PositionForScore(Base));
            Assert.Equal(3, manager.ScoreOrganizer.PositionForScore(Base, ScorePeriod.Monthly));
            Assert.Equal(2, manager.ScoreOrganizer.PositionForScore(Base, ScorePeriod.Weekly));
            Assert.Equal(1, manager.ScoreOrganizer.PositionForScore(Base, ScorePeriod.Daily));
            Assert.Equal(0, manager.ScoreOrganizer.PositionForScore(Base + 40, ScorePeriod.Daily));
            Assert.Equal(2, manager.ScoreOrganizer.PositionForScore(Base + 25));
        }
    }
}
