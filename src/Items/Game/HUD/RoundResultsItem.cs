/*
 * Builds and runs the end-of-round results panel for the arcade stage. The constructor lays out
 * nested regions once and creates every label and value mesh, leaving the panel hidden. Show then
 * fills the values from the stage's target manager, the current arcade game and the score
 * organizer, and starts a delay. DoUpdate waits for that delay, reveals the button hint and turns
 * one menu input into a ResultAction, which Close passes on through OnConfirm. The round's pass or
 * fail state chooses both the hint text and which inputs are accepted.
 */
using System;
using FiringRange.Logic.Mode.Arcade;
using FiringRange.Logic.Stage;
using FiringRange.Scores;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Quasar;
using Quasar.Audios;
using Quasar.Elements.Cameras;
using Quasar.Global;
using Quasar.GameUtils.Logic.Mode;
using Quasar.GameUtils.Meshes;
using Quasar.GameUtils.Template;
using Quasar.Input;
using Quasar.Language;
using Quasar.Meshes.Text;
using Quasar.Meshes;
using LayoutData = Quasar.Global.Layout2D.LayoutData;

namespace FiringRange.Items.Game.HUD {
    internal class RoundResultsItem : RenderItem {
        /// <summary>
        /// Raised from Close with the chosen action, after the panel has already been hidden.
        /// </summary>
        public event Action<ResultAction> OnConfirm;
        
        private FiringRange.Logic.Stage.Stage stage;
        private TextBoxMesh roundText;
        private TextBoxMesh yourScore;
        private TextBoxMesh goalScore;
        private TextBoxMesh totalScore;
        private TextBoxMesh shotsFired;
        private TextBoxMesh reloads;
        private TextBoxMesh accuracy;
        private TextBoxMesh bullseyeAccuracy;
        private TextBoxMesh maxCombo;
        private TextBoxMesh targetsHit;
        private TextBoxMesh targetsMissed;
        private TextBoxMesh friendsRank;
        private TextBoxMesh worldRank;
        private TextBoxMesh buttonsText;
        /// <summary>
        /// Child item that wraps only the button hint, so the hint can stay hidden while the rest
        /// of the panel shows during the input delay.
        /// </summary>
        private RenderItem buttons;

        private SimpleAudio appearSound;

        /// <summary>
        /// Timer.DefaultTimer reading taken in Show; DoUpdate measures the input delay from it.
        /// </summary>
        private long showTime;
        
        public RoundResultsItem(FiringRange.Logic.Stage.Stage stage) {
            this.stage = stage;
            
            // The panel is 65% of the pseudo back buffer in each direction; a 1280×720 buffer, for
            // example, gives 832×468.
            LayoutData root = new LayoutData(new Vector2(Camera2D.PseudoBackBufferWidth * 0.65f, Camera2D.PseudoBackBufferHeight * 0.65f));
            HUDRectangle rect = new HUDRectangle(root);
            addMesh(rect);

            const float margin = 15f;
            
            LayoutData main;            
            Layout2D.InsideBorderLayout(root, margin, out main);
            
            const float buttonBarHeight = 40f;
            
            LayoutData buttonBar;
            LayoutData content;
            // A 40-unit bar holds the button hint; the rest holds the round title, the scores, the
            // stats and the ranks.
            Layout2D.VerticalFloatFixedLayout(main, buttonBarHeight, 0, out buttonBar, out content);
            LayoutData contentInside;
            Layout2D.InsideBorderLayout(content, margin, out contentInside);
            
            const float roundTitleHeight = 80f;
            
            LayoutData roundTitle;
            LayoutData cells;
            // The top 80 units of the inner area are taken by the round title; the cells below are
            // the scores on the left and the stats on the right.
            Layout2D.VerticalFixedFloatLayout(contentInside, roundTitleHeight, 0, out roundTitle, out cells);
            
            //Has only 2 cells
            LayoutData scoresCell;
            // Index 0 and 1 pick the two cells of the same two-by-one grid with a 20-unit gap, so
            // the scores column and the stats column come out the same size.
            Layout2D.GridLayout(cells, 2, 1, 20f, 0, out scoresCell);
            LayoutData statsCell;
            Layout2D.GridLayout(cells, 2, 1, 20f, 1, out statsCell);
            
            LayoutData scores;
            Layout2D.InsideBorderLayout(scoresCell, margin, out scores);
            // After the 15-unit margin, the score column is narrowed by a further 10 units
            // horizontally, then split into three equal slots for your, goal and total score.
            Layout2D.InsideHorizontalBorderLayout(scores, 10, out scores);
            LayoutData scores0;
            Layout2D.GridLayout(scores, 1, 3, 5f, 0, out scores0);
            LayoutData scores1;
            Layout2D.GridLayout(scores, 1, 3, 5f, 1, out scores1);
            LayoutData scores2;
            Layout2D.GridLayout(scores, 1, 3, 5f, 2, out scores2);
           
            LayoutData scores0_label;
            LayoutData scores0_value;
            // Each score slot has a fixed 30-unit label strip at the top and gives the remaining
            // height to the value, with a 2-unit gap between them.
            Layout2D.VerticalFixedFloatLayout(scores0, 30f, 2f, out scores0_label, out scores0_value);
            LayoutData scores1_label;
            LayoutData scores1_value;
            Layout2D.VerticalFixedFloatLayout(scores1, 30f, 2f, out scores1_label, out scores1_value);
            LayoutData scores2_label;
            LayoutData scores2_value;
            Layout2D.VerticalFixedFloatLayout(scores2, 30f, 2f, out scores2_label, out scores2_value);
            
            //stats and ranks
            LayoutData stats;
            LayoutData ranks;
            // A fixed 50-unit strip at the bottom of the right cell holds the world and friends
            // rank rows. The float part above it holds the seven stat rows.
            Layout2D.VerticalFloatFixedLayout(statsCell, 50, 5, out ranks, out stats);
            
            LayoutData stats_container;
            // The stats block is inset by 8 and then by 12 horizontally. It is then cut into seven
            // equal rows, one per stat, each shared by a left-aligned label and a right-aligned
            // value.
            Layout2D.InsideBorderLayout(stats, 8, out stats_container);
            Layout2D.InsideHorizontalBorderLayout(stats_container, 12, out stats_container);
            LayoutData statgrid0;
            Layout2D.GridLayout(stats_container, 1, 7, 5, 0, out statgrid0);
            LayoutData statgrid1;
            Layout2D.GridLayout(stats_container, 1, 7, 5, 1, out statgrid1);
            LayoutData statgrid2;
            Layout2D.GridLayout(stats_container, 1, 7, 5, 2, out statgrid2);
            LayoutData statgrid3;
            Layout2D.GridLayout(stats_container, 1, 7, 5, 3, out statgrid3);
            LayoutData statgrid4;
            Layout2D.GridLayout(stats_container, 1, 7, 5, 4, out statgrid4);
            LayoutData statgrid5;
            Layout2D.GridLayout(stats_container, 1, 7, 5, 5, out statgrid5);
            LayoutData statgrid6;
            Layout2D.GridLayout(stats_container, 1, 7, 5, 6, out statgrid6);

            LayoutData ranks0;
            // The ranks strip is split like the main cells, into a world half (0) and a friends
            // half (1).
            Layout2D.GridLayout(ranks, 2, 1, 20f, 0, out ranks0);
            LayoutData ranks1;
            Layout2D.GridLayout(ranks, 2, 1, 20f, 1, out ranks1);
            
            Layout2D.InsideHorizontalBorderLayout(ranks0, 5, out ranks0);
            Layout2D.InsideHorizontalBorderLayout(ranks1, 5, out ranks1);
            
            LayoutData ranks0_label;
            // Each rank half is split again into two slots, label first and value second. The
            // value slot is then narrowed by 10 horizontally below.
            Layout2D.GridLayout(ranks0, 1, 2, 5f, 0, out ranks0_label);
            LayoutData ranks0_value;
            Layout2D.GridLayout(ranks0, 1, 2, 5f, 1, out ranks0_value);
            LayoutData ranks1_label;
            Layout2D.GridLayout(ranks1, 1, 2, 5f, 0, out ranks1_label);
            LayoutData ranks1_value;
            Layout2D.GridLayout(ranks1, 1, 2, 5f, 1, out ranks1_value);

            Layout2D.InsideHorizontalBorderLayout(ranks0_value, 10, out ranks0_value);
            Layout2D.InsideHorizontalBorderLayout(ranks1_value, 10, out ranks1_value);
            
            // Frames are drawn for the content area, the scores column and the stats block only.
            // The ranks strip and the button bar get no frame of their own.
            HUDDetailRectangle content_bar = new HUDDetailRectangle(content);
            addMesh(content_bar);
            HUDDetailRectangle scores_bar = new HUDDetailRectangle(scoresCell);
            addMesh(scores_bar);
            HUDDetailRectangle stats_bar = new HUDDetailRectangle(stats);
            addMesh(stats_bar);

            // The placeholder text is replaced in Show with the translated word, the round number
            // and the result.
            roundText = new TextBoxMesh(GameTemplate.TitleFont, new TextBoxDrawProperties(HorizontalAlignment.Left, roundTitle, 1f, VerticalAlignment.Center), 50, true);
            roundText.Text = "ROUND";
            addMesh(roundText);
            
            TextBoxMesh yourScoreText = new TextBoxMesh(GameTemplate.TitleFont, new TextBoxDrawProperties(HorizontalAlignment.Left, scores0_label, .5f, VerticalAlignment.Center), 50, false);
            yourScoreText.Text = "YOUR_SCORE".Translate();
            addMesh(yourScoreText);
            
            yourScore = new TextBoxMesh(GameTemplate.TitleFont, new TextBoxDrawProperties(HorizontalAlignment.Right, scores0_value, 0.75f, VerticalAlignment.Center), 50, true);
            addMesh(yourScore);
            
            TextBoxMesh goalScoreText = new TextBoxMesh(GameTemplate.TitleFont, new TextBoxDrawProperties(HorizontalAlignment.Left, scores1_label, .5f, VerticalAlignment.Center), 50, false);
            goalScoreText.Text = "GOAL_SCORE".Translate();
            addMesh(goalScoreText);
            
            goalScore = new TextBoxMesh(GameTemplate.TitleFont, new TextBoxDrawProperties(HorizontalAlignment.Right, scores1_value, 0.75f, VerticalAlignment.Center), 50, true);
            addMesh(goalScore);

            TextBoxMesh totalScoreText = new TextBoxMesh(GameTemplate.TitleFont, new TextBoxDrawProperties(HorizontalAlignment.Left, scores2_label, .5f, VerticalAlignment.Center), 50, false);
            totalScoreText.Text = "TOTAL_SCORE_CAPS".Translate();
            addMesh(totalScoreText);
            
            totalScore = new TextBoxMesh(GameTemplate.TitleFont, new TextBoxDrawProperties(HorizontalAlignment.Right, scores2_value, 0.75f, VerticalAlignment.Center), 50, true);
            addMesh(totalScore);

            TextBoxMesh shotsFiredText = new TextBoxMesh(GameTemplate.StandardFont, new TextBoxDrawProperties(HorizontalAlignment.Left, statgrid0, 1f, VerticalAlignment.Top), 50, false);
            shotsFiredText.Text = "SHOTS_FIRED".Translate();
            addMesh(shotsFiredText);
            
            TextBoxMesh reloadsText = new TextBoxMesh(GameTemplate.StandardFont, new TextBoxDrawProperties(HorizontalAlignment.Left, statgrid1, 1f, VerticalAlignment.Top), 50, false);
            reloadsText.Text = "RELOADS".Translate();
            addMesh(reloadsText);
            
            TextBoxMesh accuracyText = new TextBoxMesh(GameTemplate.StandardFont, new TextBoxDrawProperties(HorizontalAlignment.Left, statgrid2, 1f, VerticalAlignment.Top), 50, false);
            accuracyText.Text = "ACCURACY".Translate();
            addMesh(accuracyText);
            
            TextBoxMesh bullseyeAccuracyText = new TextBoxMesh(GameTemplate.StandardFont, new TextBoxDrawProperties(HorizontalAlignment.Left, statgrid3, 1f, VerticalAlignment.Top), 50, false);
            bullseyeAccuracyText.Text = "BULLSEYE_ACCURACY".Translate();
            addMesh(bullseyeAccuracyText);
            
            TextBoxMesh maxComboText = new TextBoxMesh(GameTemplate.StandardFont, new TextBoxDrawProperties(HorizontalAlignment.Left, statgrid4, 1f, VerticalAlignment.Top), 50, false);
            maxComboText.Text = "MAX_COMBO".Translate();
            addMesh(maxComboText);
            
            TextBoxMesh targetsHitText = new TextBoxMesh(GameTemplate.StandardFont, new TextBoxDrawProperties(HorizontalAlignment.Left, statgrid5, 1f, VerticalAlignment.Top), 50, false);
            targetsHitText.Text = "TARGETS_HIT".Translate();
            addMesh(targetsHitText);
            
            TextBoxMesh targetsMissedText = new TextBoxMesh(GameTemplate.StandardFont, new TextBoxDrawProperties(HorizontalAlignment.Left, statgrid6, 1f, VerticalAlignment.Top), 50, false);
            targetsMissedText.Text = "TARGETS_MISSED".Translate();
            addMesh(targetsMissedText);
            
            // The values start at "0" and keep that only until Show writes the real figures.
            shotsFired = new TextBoxMesh(GameTemplate.StandardFont, new TextBoxDrawProperties(HorizontalAlignment.Right, statgrid0, 1f, VerticalAlignment.Top), 50, true);
            shotsFired.Text = "0";
            addMesh(shotsFired);
            reloads = new TextBoxMesh(GameTemplate.StandardFont, new TextBoxDrawProperties(HorizontalAlignment.Right, statgrid1, 1f, VerticalAlignment.Top), 50, true);
            reloads.Text = "0";
            addMesh(reloads);
            accuracy = new TextBoxMesh(GameTemplate.StandardFont, new TextBoxDrawProperties(HorizontalAlignment.Right, statgrid2, 1f, VerticalAlignment.Top), 50, true);
            accuracy.Text = "0";
            addMesh(accuracy);
            bullseyeAccuracy = new TextBoxMesh(GameTemplate.StandardFont, new TextBoxDrawProperties(HorizontalAlignment.Right, statgrid3, 1f, VerticalAlignment.Top), 50, true);
            bullseyeAccuracy.Text = "0";
            addMesh(bullseyeAccuracy);
            maxCombo = new TextBoxMesh(GameTemplate.StandardFont, new TextBoxDrawProperties(HorizontalAlignment.Right, statgrid4, 1f, VerticalAlignment.Top), 50, true);
            maxCombo.Text = "0";
            addMesh(maxCombo);
            targetsHit = new TextBoxMesh(GameTemplate.StandardFont, new TextBoxDrawProperties(HorizontalAlignment.Right, statgrid5, 1f, VerticalAlignment.Top), 50, true);
            targetsHit.Text = "0";
            addMesh(targetsHit);
            targetsMissed = new TextBoxMesh(GameTemplate.StandardFont, new TextBoxDrawProperties(HorizontalAlignment.Right, statgrid6, 1f, VerticalAlignment.Top), 50, true);
            targetsMissed.Text = "0";
            addMesh(targetsMissed);
            
            TextBoxMesh worldRankText = new TextBoxMesh(GameTemplate.StandardFont, new TextBoxDrawProperties(HorizontalAlignment.Left, ranks0_label, 1f, VerticalAlignment.Top), 50, false);
            worldRankText.Text = "WORLD_RANK".Translate();
            addMesh(worldRankText);
            
            worldRank = new TextBoxMesh(GameTemplate.StandardFont, new TextBoxDrawProperties(HorizontalAlignment.Right, ranks0_value, 1f, VerticalAlignment.Top), 50, true);
            worldRank.Text = "0";
            addMesh(worldRank);
            
            TextBoxMesh friendsRankText = new TextBoxMesh(GameTemplate.StandardFont, new TextBoxDrawProperties(HorizontalAlignment.Left, ranks1_label, 1f, VerticalAlignment.Top), 50, false);
            friendsRankText.Text = "FRIENDS_RANK".Translate();
            addMesh(friendsRankText);
            
            friendsRank = new TextBoxMesh(GameTemplate.StandardFont, new TextBoxDrawProperties(HorizontalAlignment.Right, ranks1_value, 1f, VerticalAlignment.Top), 50, true);
            friendsRank.Text = "0";
            addMesh(friendsRank);
            
            // The button hint is laid out in the 40-unit bar and right-aligned. Both it and the
            // whole panel start hidden, so nothing is seen until Show is called.
            buttonsText = new TextBoxMesh(GameTemplate.StandardFont, new TextBoxDrawProperties(HorizontalAlignment.Right, buttonBar, 1f, VerticalAlignment.Center), 50, true);
            buttons = new RenderItem(buttonsText);
            buttons.Visible = false;
            addChild(buttons);
            Visible = false;
            
            // The sound is looked up by key and owned by this item; Dispose releases it.
            appearSound = new SimpleAudio(SoundEffectManager.SoundEffects["WindowAppearSound"]);
        }

        /// <summary>
        /// Takes a snapshot of the stage at the time of the call, plays the appear sound and makes
        /// the panel visible. Every value is rewritten on each call, so calling it again for a
        /// later round refreshes the whole panel.
        /// </summary>
        public void Show() {
            appearSound.Start();
            Visible = true;
            
            // Clearing each builder first keeps a second Show from appending onto the previous
            // round's text.
            roundText.StringBuilder.Length = 0;
            roundText.StringBuilder.Append("ROUND".Translate());
            roundText.StringBuilder.Append(" ");
            // The stored round is shown plus one, so a CurrentRound of 2 gives the number 3,
            // followed by the completed or failed word.
            roundText.StringBuilder.AppendNumber(stage.TargetManager.CurrentRound + 1);
            roundText.StringBuilder.Append(" ");
            
            if(stage.TargetManager.RoundPassed)
                roundText.StringBuilder.Append("COMPLETED".Translate());
            else
                roundText.StringBuilder.Append("FAILED".Translate());
            
            yourScore.StringBuilder.Length = 0;
            yourScore.StringBuilder.AppendNumber(stage.TargetManager.RoundScore, AppendNumberOptions.AddSpaces);

            goalScore.StringBuilder.Length = 0;
            goalScore.StringBuilder.AppendNumber(stage.TargetManager.CurrentRoundDescription.TargetScore, AppendNumberOptions.AddSpaces);
            ArcadeGameData game = GameManager.CurrentGame as ArcadeGameData;
            // The total adds this round's score to the arcade game's running score, for example
            // 12000 + 3500 = 15500. The ranks are computed for that total, not for the round score
            // alone.
            long total = game.Score + stage.TargetManager.RoundScore;
            totalScore.StringBuilder.Length = 0;
            totalScore.StringBuilder.AppendNumber(total, AppendNumberOptions.AddSpaces);

            // The organizer's position is shown plus one, so a returned 0 is written as 1.
            // OrdinalFor then writes into the same builder for that number, after the digits.
            int worldrank = GameScoreManager.Instance.ScoreOrganizer.PositionForScore(total);
            worldRank.StringBuilder.Length = 0;
            worldRank.StringBuilder.AppendNumber(worldrank + 1);
            GameMath.OrdinalFor(worldrank + 1, worldRank.StringBuilder, true);
            // The friends rank is looked up for the stage player's owner, using the same total as
            // the world rank.
            int friendsrank = GameScoreManager.Instance.ScoreOrganizer.FriendsPositionForScore(stage.Player.Owner, total);
            friendsRank.StringBuilder.Length = 0;
            friendsRank.StringBuilder.AppendNumber(friendsrank + 1);
            GameMath.OrdinalFor(friendsrank + 1, friendsRank.StringBuilder, true);

            int shotsFiredValue = stage.TargetManager.ShotsFired;
            
            shotsFired.StringBuilder.Length = 0;
            shotsFired.StringBuilder.AppendNumber(shotsFiredValue, AppendNumberOptions.AddSpaces);
            reloads.StringBuilder.Length = 0;
            reloads.StringBuilder.AppendNumber(stage.Player.Weapon.Reloads);
            
            // With no shots there is no ratio to show, so both percentages become "--%" instead of
            // dividing by zero.
            if(shotsFiredValue == 0) {
                accuracy.Text = "--%";
                bullseyeAccuracy.Text = "--%";
            } else {
                // Hits are divided by shots fired and scaled to percent; for example, 18 hits over
                // 24 shots gives 0.75, which is written as 75 followed by "%".
                float acc = (float)stage.TargetManager.TargetsHit / shotsFiredValue;
                accuracy.StringBuilder.Length = 0;
                accuracy.StringBuilder.AppendNumber(acc * 100f, 1);
                accuracy.StringBuilder.Append("%");

                // Bullseye accuracy also divides by shots fired, not by hits, so 6 bullseyes over
                // 24 shots shows 25 even when only 18 shots hit.
                float bullseyeacc = (float)stage.TargetManager.BullseyeHits / shotsFiredValue;
                bullseyeAccuracy.StringBuilder.Length = 0;
                bullseyeAccuracy.StringBuilder.AppendNumber(bullseyeacc * 100f, 1);
                bullseyeAccuracy.StringBuilder.Append("%");
            }

            maxCombo.StringBuilder.Length = 0;
            // The combo is written with a leading "x", for example "x7".
            maxCombo.StringBuilder.Append("x");
            maxCombo.StringBuilder.AppendNumber(stage.TargetManager.MaxCombo);
            
            targetsHit.StringBuilder.Length = 0;
            targetsHit.StringBuilder.AppendNumber(stage.TargetManager.TargetsHit);
            
            targetsMissed.StringBuilder.Length = 0;
            targetsMissed.StringBuilder.AppendNumber(stage.TargetManager.TargetsMissed);

            
            // The hint follows the branches in DoUpdate. A passed round offers OK, which
            // continues, and Retry. A failed round offers Retry on the enter action and Exit.
            if(stage.TargetManager.RoundPassed) {
                buttonsText.StringBuilder.Length = 0;
                buttonsText.StringBuilder.Append(InputManager.GetInputGlyph(InputManager.MenuInputCodes.MenuActionEnter));
                buttonsText.StringBuilder.Append(" ");
                buttonsText.StringBuilder.Append("OK".Translate());
                buttonsText.StringBuilder.Append(" ");
                buttonsText.StringBuilder.Append(InputManager.GetInputGlyph(InputManager.MenuInputCodes.MenuActionSecondary));
                buttonsText.StringBuilder.Append(" ");
                buttonsText.StringBuilder.Append("RETRY".Translate());                
            } else {
                buttonsText.StringBuilder.Length = 0;
                buttonsText.StringBuilder.Append(InputManager.GetInputGlyph(InputManager.MenuInputCodes.MenuActionEnter));
                buttonsText.StringBuilder.Append(" ");
                buttonsText.StringBuilder.Append("RETRY".Translate());
                buttonsText.StringBuilder.Append(" ");
                buttonsText.StringBuilder.Append(InputManager.GetInputGlyph(InputManager.MenuInputCodes.MenuActionExit));
                buttonsText.StringBuilder.Append(" ");
                buttonsText.StringBuilder.Append("EXIT".Translate());                
            }

            // Restarting the timer and hiding the hint again makes each Show begin its own delay
            // before input is accepted.
            showTime = Timer.DefaultTimer.TotalTime;
            buttons.Visible = false;
        }

        /// <summary>
        /// Hides the panel before raising OnConfirm. A handler that calls Show again therefore
        /// leaves the panel visible, and is not undone by a later hide.
        /// </summary>
        private void Close(ResultAction action) {
            Visible = false;
            
            if(OnConfirm != null)
                OnConfirm(action);
        }
        
        /// <summary>
        /// Input is only handled while the panel is visible and after more than 1000 timer units
        /// have passed since Show; inputs made earlier are ignored. The else-if chains mean at most
        /// one action is taken per update. Close hides the panel, so later updates do nothing until
        /// the next Show. The base update runs in every case.
        /// </summary>
        protected override void DoUpdate() {
            if(Visible) {
                if(Timer.DefaultTimer.TimeSince(showTime) > 1000) {
                    buttons.Visible = true;
                    // RoundPassed is read again on every update rather than stored at Show, so it
                    // decides which inputs are accepted here.
                    if(stage.TargetManager.RoundPassed) {
                        if(InputManager.MenuInteract()) {
                            Close(ResultAction.Continue);
                        } else if(InputManager.MenuSecondary()) {
                            Close(ResultAction.Retry);
                        }
                    } else {
                        if(InputManager.MenuInteract()) {
                            Close(ResultAction.Retry);
                        } else if(InputManager.MenuCancel()) {
                            Close(ResultAction.Exit);
                        }
                    }
                }
            }
            
            base.DoUpdate();
        }
        
        /// <summary>
        /// The field is set to null after disposal, so a second Dispose call does not dispose the
        /// sound twice.
        /// </summary>
        public override void Dispose() {
            if(appearSound != null) {
                appearSound.Dispose();
                appearSound = null;
            }
            
            base.Dispose();
        }
        
        /// <summary>
        /// Continue is only produced after a passed round and Exit only after a failed one; Retry
        /// can come from either.
        /// </summary>
        public enum ResultAction {
            Continue,
            Retry,
            Exit
        }
    }
}
