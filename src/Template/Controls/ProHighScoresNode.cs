/*
 * A highscores panel drawn from a ProHighscores selector. The constructor builds a fixed 15-row
 * table with column titles, filter and period labels, and button hint texts, scaled to the screen
 * height. Each update copies the selector's current rows and period into the text meshes. The node
 * only reads the selector; paging and period changes come from whatever drives the selector.
 */
using System;
using Quasar;
using Quasar.Elements.Cameras;
using Quasar.GameUtils.Meshes;
using Quasar.GameUtils.Template;
using Quasar.GameUtils.Template.Controls;
using Quasar.GameUtils.Template.Controls.Selectors;
using Quasar.GameUtils.Template.Dialogs;
using FiringRange.Scores;
using Quasar.GameUtils.Scores;
using Quasar.Global;
using Quasar.Language;
using Quasar.Meshes;
using Quasar.Meshes.Text;
using Microsoft.Xna.Framework;
using Quasar.Input;
using Quasar.Content;
using System.Collections.Generic;

namespace FiringRange.Template.Controls
{
    class ProHighScoresNode : RenderItem
    {
        /// <summary>
        /// Assigned at the end of the constructor and read on every DoUpdate for rows, FirstRow and
        /// Period.
        /// </summary>
        private ProHighscores<GameHighscore> selector;

        private TextMesh filterText;
        private TextMesh periodText;

        /// <summary>
        /// Exactly 15 rows are created; DoUpdate asks the selector for that many records.
        /// </summary>
        private List<ProHighScoreEntry> entries = new List<ProHighScoreEntry>();

        public ProHighScoresNode(ProHighscores<GameHighscore> selector)
        {
            Element textHolder = new Element();
            textHolder.Transform.Translation = new Vector3(0, -235, 0);
            addChild(textHolder);

            // Scales with screen height relative to 720. For example, 720 gives 1.0, and 1080
            // gives (490 + 180) / 490, about 1.37.
            float popupScale = (490f + (Camera2D.PseudoBackBufferHeight - 720f) * 0.5f) / 490f;

            RenderItem item = new RenderItem();

            HUDRectangle hud = new HUDRectangle(new Vector2(630 + 70, 490));

            HUDDetailRectangle rowsRect = new HUDDetailRectangle(new Vector2(600 + 60, 400));
            // The rows rectangle is shifted 25 units off centre and the filter strip sits at -201,
            // so they do not overlap inside the outer frame.
            rowsRect.Offset = new Vector2(0, 25);

            HUDDetailRectangle filterRect = new HUDDetailRectangle(new Vector2(600 + 60, 58));
            filterRect.Offset = new Vector2(0, -201);

            item.addMesh(hud);
            item.addMesh(rowsRect);
            item.addMesh(filterRect);

            // Rows run down from y 185 in steps of 24, so the last row is at 185 - 24 × 14 = -151.
            for (int i = 0; i < 15; i++)
            {
                ProHighScoreEntry entry = new ProHighScoreEntry();
                entry.pos = new TextMesh(GameTemplate.StandardFont, new TextDrawProperties(1, new Vector2(-315, 185 - 24 * i), HorizontalAlignment.LEFT), 8);
                entry.score = new TextMesh(GameTemplate.StandardFont, new TextDrawProperties(1, new Vector2(245, 185 - 24 * i), HorizontalAlignment.RIGHT), 40);
                entry.gamertag = new TextMesh(GameTemplate.StandardFont, new TextDrawProperties(1, new Vector2(-250, 185 - 24 * i), HorizontalAlignment.LEFT), 40, false);
                entry.level = new TextMesh(GameTemplate.StandardFont, new TextDrawProperties(1, new Vector2(315, 185 - 24 * i), HorizontalAlignment.RIGHT), 40);
                // All four columns of a row share the 0.7 scale, so they stay the same size.
                entry.pos.Scale = entry.score.Scale = entry.gamertag.Scale = entry.level.Scale = 0.7f;

                entries.Add(entry);

                item.addMesh(entry.pos);
                item.addMesh(entry.score);
                item.addMesh(entry.gamertag);
                item.addMesh(entry.level);
            }

            filterText = new TextMesh(GameTemplate.StandardFont, new TextDrawProperties(0.75f, new Vector2(-325, -180), HorizontalAlignment.LEFT), 20);
            item.addMesh(filterText);

            periodText = new TextMesh(GameTemplate.StandardFont, new TextDrawProperties(0.75f, new Vector2(-325, -212), HorizontalAlignment.LEFT), 20);
            item.addMesh(periodText);

            // The Y and right shoulder texts are labels with input glyphs only; this node handles
            // no input itself.
            TextMesh myBestScoreText = new TextMesh(GameTemplate.StandardFont, new TextDrawProperties(0.75f, new Vector2(-75, -180), HorizontalAlignment.LEFT), 20, false);

            myBestScoreText.Text = String.Format("{0}{1}", InputManager.GetInputGlyph(InputManager.MenuInputCodes.Y), LanguageExtender.Translate("MY_BEST_SCORE"));

            item.addMesh(myBestScoreText);

            TextMesh challengeText = new TextMesh(GameTemplate.StandardFont, new TextDrawProperties(0.75f, new Vector2(-75, -212), HorizontalAlignment.LEFT), 20, false);

            challengeText.Text = String.Format("{0}{1}", InputManager.GetInputGlyph(InputManager.MenuInputCodes.RightShoulder), LanguageExtender.Translate("CHALLENGE"));

            item.addMesh(challengeText);

            TextMesh instructionsText = new TextMesh(GameTemplate.StandardFont, new TextDrawProperties(0.75f, new Vector2(325, -196), HorizontalAlignment.RIGHT), 40, false);

            instructionsText.Text = LanguageExtender.Translate("HIGH_SCORES_INSTRUCTIONS");

            item.addMesh(instructionsText);

            // The title meshes reuse one variable. They sit at y 215, 30 units above the first
            // row, in the same left and right column alignments as the row cells.
            TextMesh columnTitle = new TextMesh(GameTemplate.StandardFont, new TextDrawProperties(1, new Vector2(230, 215), HorizontalAlignment.RIGHT), 40, false);
            columnTitle.Diffuse = GameTemplate.DialogTitleColor;
            columnTitle.Text = LanguageManager.Texts["SCORE"];
            item.addMesh(columnTitle);
            columnTitle = new TextMesh(GameTemplate.StandardFont, new TextDrawProperties(1, new Vector2(315, 215), HorizontalAlignment.RIGHT), 40, false);
            columnTitle.Diffuse = GameTemplate.DialogTitleColor;
            columnTitle.Text = LanguageManager.Texts["LEVEL"];
            item.addMesh(columnTitle);
            columnTitle = new TextMesh(GameTemplate.StandardFont, new TextDrawProperties(1, new Vector2(-315, 215), HorizontalAlignment.LEFT), 40, false);
            columnTitle.Diffuse = GameTemplate.DialogTitleColor;
            columnTitle.Text = "#";
            item.addMesh(columnTitle);
            columnTitle = new TextMesh(GameTemplate.StandardFont, new TextDrawProperties(1, new Vector2(-250, 215), HorizontalAlignment.LEFT), 40, false);
            columnTitle.Diffuse = GameTemplate.DialogTitleColor;
            columnTitle.Text = LanguageManager.Texts["NAME"];
            item.addMesh(columnTitle);

            // The whole panel is moved down 30 and scaled as one, so the row and title offsets
            // above stay in panel units.
            item.Transform.Translation = new Vector3(0, -30, 0);
            item.Transform.Scale = new Vector3(popupScale);

            addChild(item);

            this.selector = selector;
        }

        protected override void DoUpdate()
        {
            // Each row shows the record at FirstRow + row of the selector's period; positions are
            // one-based and rows past the last record stay blank.
            for (int i = 0; i < entries.Count; i++)
            {
                GameHighscore record = selector.RowRecord(i);

                // Every row is cleared each frame, so text from an earlier page does not linger
                // when a record is missing.
                entries[i].pos.StringBuilder.Length = 0;
                entries[i].gamertag.StringBuilder.Length = 0;
                entries[i].score.StringBuilder.Length = 0;
                entries[i].level.StringBuilder.Length = 0;

                if (record != null)
                {
                    // For example, FirstRow 15 and row 0 show "16".
                    entries[i].pos.StringBuilder.AppendNumber(selector.FirstRow + i + 1);
                    entries[i].gamertag.StringBuilder.Append(record.Gamer);
                    // Only the score column is formatted with AddSpaces; position and level are
                    // plain numbers.
                    entries[i].score.StringBuilder.AppendNumber(record.Score, AppendNumberOptions.AddSpaces);
                    entries[i].level.StringBuilder.AppendNumber(record.Level);
                }
            }

            switch (selector.Period)
            {
                case ScorePeriod.AllTime:
                    periodText.Text = LanguageExtender.Translate("ALL_TIME");
                    break;
                case ScorePeriod.Monthly:
                    periodText.Text = LanguageExtender.Translate("MONTHLY");
                    break;
                case ScorePeriod.Weekly:
                    periodText.Text = LanguageExtender.Translate("WEEKLY");
                    break;
                case ScorePeriod.Daily:
                    periodText.Text = LanguageExtender.Translate("DAILY");
                    break;
            }

            // Every record the manager holds is listed: there is one filter.
            filterText.Text = LanguageExtender.Translate("OVERALL");

            base.DoUpdate();
        }

        public override void Dispose()
        {
            base.Dispose();
        }
    }
}
