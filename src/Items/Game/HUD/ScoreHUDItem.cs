/*
 * A HUD panel showing the running total score, the player's one-based leaderboard rank, and the
 * gamer and score just above them, plus a bar showing progress toward that score. Each update it
 * ranks the live score against the cached highscores. If the player would be first, it falls back
 * through lower period values until someone is ahead or none remain.
 */
using Quasar;
using Quasar.Elements.Cameras;
using Quasar.GameUtils.Scores;
using Quasar.Global;
using Quasar.Language;
using Quasar.Meshes.Text;
using FiringRange.Logic.Stage;
using FiringRange.Scores;
using FiringRange.Template;

namespace FiringRange.Items.Game.HUD
{
    class ScoreHUDItem : RenderItem
    {
        private Stage stage;

        private TextMesh rankTitle;
        private TextMesh rank;
        private TextMesh totalScore;
        private TextMesh nextGamer;
        private TextMesh nextScore;

        private NextBar nextBar;

        /// <summary>
        /// This value persists across frames. The loop below only ever lowers it, and nothing in
        /// this class raises it again.
        /// </summary>
        private ScorePeriod lastPeriod = ScorePeriod.Daily;

        public ScoreHUDItem(Stage stage)
        {
            this.stage = stage;

            // This label is fixed text, so it is not kept as a field or updated.
            TextMesh text = new TextMesh(ExtendedGameTemplate.HUDFont, new TextDrawProperties(0.5f, new Microsoft.Xna.Framework.Vector2(-Camera2D.PseudoBackBufferWidth * 0.45f + 15f, -Camera2D.PseudoBackBufferHeight * 0.45f + 145f), HorizontalAlignment.LEFT), 40, false);
            text.Text = LanguageExtender.Translate("TOTAL_SCORE_CAPS");
            addMesh(text);

            totalScore = new TextMesh(ExtendedGameTemplate.HUDFont, new TextDrawProperties(0.5f, new Microsoft.Xna.Framework.Vector2(-Camera2D.PseudoBackBufferWidth * 0.45f + 15f, -Camera2D.PseudoBackBufferHeight * 0.45f + 122f), HorizontalAlignment.LEFT), 40);
            addMesh(totalScore);

            rankTitle = new TextMesh(ExtendedGameTemplate.HUDFont, new TextDrawProperties(0.5f, new Microsoft.Xna.Framework.Vector2(-Camera2D.PseudoBackBufferWidth * 0.45f + 15f, -Camera2D.PseudoBackBufferHeight * 0.45f + 85f), HorizontalAlignment.LEFT), 40, false);
            addMesh(rankTitle);

            rank = new TextMesh(ExtendedGameTemplate.HUDFont, new TextDrawProperties(0.5f, new Microsoft.Xna.Framework.Vector2(-Camera2D.PseudoBackBufferWidth * 0.45f + 15f, -Camera2D.PseudoBackBufferHeight * 0.45f + 62f), HorizontalAlignment.LEFT), 40, true);
            addMesh(rank);

            nextGamer = new TextMesh(ExtendedGameTemplate.HUDFont, new TextDrawProperties(0.5f, new Microsoft.Xna.Framework.Vector2(-Camera2D.PseudoBackBufferWidth * 0.45f + 15f + 5f + 166f, -Camera2D.PseudoBackBufferHeight * 0.45f + 45f), HorizontalAlignment.LEFT), 40, false);
            addMesh(nextGamer);

            nextScore = new TextMesh(ExtendedGameTemplate.HUDFont, new TextDrawProperties(0.5f, new Microsoft.Xna.Framework.Vector2(-Camera2D.PseudoBackBufferWidth * 0.45f + 15f + 5f + 166f, -Camera2D.PseudoBackBufferHeight * 0.45f + 15f), HorizontalAlignment.LEFT), 40);
            addMesh(nextScore);

            nextBar = new NextBar();
            nextBar.Transform.Translation = new Microsoft.Xna.Framework.Vector3(-Camera2D.PseudoBackBufferWidth * 0.45f + 12f, -Camera2D.PseudoBackBufferHeight * 0.45f + 15f, 0f);
            addChild(nextBar);
        }

        protected override void DoUpdate()
        {
            // While the stage is not playable the panel is hidden and none of the text below is
            // refreshed.
            Visible = stage.IsInPlayableState;

            if (Visible)
            {
                Logic.Mode.Arcade.ArcadeGameData data = Quasar.GameUtils.Logic.Mode.GameManager.CurrentGame as Logic.Mode.Arcade.ArcadeGameData;

                totalScore.StringBuilder.Length = 0;

                // Banked game score plus the current round's score. For example, 1200 banked and
                // 300 in the round gives 1500.
                long gameScore = data.Score + stage.TargetManager.RoundScore;

                StringBuilderExtensions.AppendNumber(totalScore.StringBuilder, gameScore, AppendNumberOptions.ExtraDigit);

                // PositionForScore is zero-based here, so adding 1 gives the display rank. An
                // index of 0 means first place.
                int myPlace = GameScoreManager.Instance.ScoreOrganizer.PositionForScore(gameScore, lastPeriod) + 1;

                // While the player would be first and lastPeriod is above 0, drop to the next
                // lower period and re-rank. The loop stops at period 0 or at a period where
                // someone is ahead.
                while(myPlace == 1 && lastPeriod > 0)
                {
                    lastPeriod = (ScorePeriod)(((int)lastPeriod) - 1);
                    myPlace = GameScoreManager.Instance.ScoreOrganizer.PositionForScore(gameScore, lastPeriod) + 1;
                }

                if (myPlace > 1)
                {
                    // The entry just ahead sits at index myPlace - 2. For rank 4 that is index 2,
                    // the third record.
                    GameHighscore next = GameScoreManager.Instance.AggregateHighscores(lastPeriod)[myPlace - 2];

                    nextGamer.Text = next.Gamer;
                    nextScore.StringBuilder.Length = 0;
                    StringBuilderExtensions.AppendNumber(nextScore.StringBuilder, next.Score, AppendNumberOptions.ExtraDigit);

                    long top = next.Score;
                    long bottom = 0;

                    // The record at index myPlace - 1 is the one the player would displace. If the
                    // list is shorter, bottom stays 0.
                    if (GameScoreManager.Instance.AggregateHighscores(lastPeriod).Count >= myPlace)
                    {
                        bottom = GameScoreManager.Instance.AggregateHighscores(lastPeriod)[myPlace - 1].Score;
                    }

                    long range = top - bottom;

                    if (range > 0)
                    {
                        // Example: top 2000, bottom 1000 and score 1500 give a ratio of 0.5. When
                        // top equals bottom the bar is shown full instead of dividing by zero.
                        float ratio = (float)(gameScore - bottom) / range;

                        nextBar.UpdateProgress(ratio);
                    }
                    else
                    {
                        nextBar.UpdateProgress(1);
                    }

                    nextBar.Visible = true;
                }
                else
                {
                    // With no one ahead, the next gamer texts are emptied and the bar is hidden.
                    nextScore.Text = "";
                    nextGamer.Text = "";

                    nextBar.Visible = false;
                }

                // The title follows the period reached after the fallback loop, not the period the
                // frame started with.
                switch (lastPeriod)
                {
                    case ScorePeriod.AllTime:
                        rankTitle.Text = LanguageExtender.Translate("HUD_WORLDPOS");
                        break;
                    case ScorePeriod.Daily:
                        rankTitle.Text = LanguageExtender.Translate("HUD_WORLDPOS_DAILY");
                        break;
                    case ScorePeriod.Monthly:
                        rankTitle.Text = LanguageExtender.Translate("HUD_WORLDPOS_MONTHLY");
                        break;
                    case ScorePeriod.Weekly:
                        rankTitle.Text = LanguageExtender.Translate("HUD_WORLDPOS_WEEKLY");
                        break;
                }

                rank.StringBuilder.Length = 0;
                StringBuilderExtensions.AppendNumber(rank.StringBuilder, myPlace, AppendNumberOptions.ExtraDigit);
                // The rank number is written first, then OrdinalFor appends its suffix to the same
                // builder.
                Quasar.Global.GameMath.OrdinalFor(myPlace, rank.StringBuilder);
            }

            base.DoUpdate();
        }
    }
}
