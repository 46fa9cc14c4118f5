/*
 * Shows a centred title line saying a round was completed or failed, fades it in, then hides it
 * after a fixed time. Show builds the text from the stage's target manager and records when it
 * appeared. Each update while the item is visible moves alpha toward 1. Once more than 2000 units
 * of the default timer have passed, the update hides the item and raises OnFinish.
 */
using System;
using Quasar;
using Microsoft.Xna.Framework;
using Quasar.Elements;
using Quasar.Global;
using Quasar.GameUtils.Template;
using Quasar.GUI.Controls;
using Quasar.InputTracking;
using Quasar.Language;
using Quasar.Meshes;
using Quasar.Meshes.Text;
using Quasar.Shaders;
using Quasar.Textures;
using Logic=FiringRange.Logic;
using FiringRange.Logic.Stage;
using FiringRange.Template;

namespace FiringRange.Items.Game.HUD
{
    class RoundEndedItem : RenderItem
    {
        /// <summary>
        /// Raised from DoUpdate when the display time runs out, once per Show; HUDScene uses it to
        /// open the round results.
        /// </summary>
        public event Action OnFinish;

        Logic.Stage.Stage stage;

        TextMesh text;
        /// <summary>
        /// Default-timer time of the last Show call; DoUpdate measures the display period from it.
        /// </summary>
        long appearTime;

        public RoundEndedItem(Logic.Stage.Stage stage)
        {
            this.stage = stage;

            text = new TextMesh(GameTemplate.TitleFont, new TextDrawProperties(HorizontalAlignment.Center), 40, true);
            addMesh(text);

            Transform.Translation = new Vector3(0, 0, 0);

            //Not visible by default!
            Visible = false;
        }

        public void Show()
        {
            Visible = true;
            text.Alpha = 0;

            // Setting the length to zero reuses the builder, so a repeated Show replaces the old
            // message instead of appending to it.
            text.StringBuilder.Length = 0;

            text.StringBuilder.Append(LanguageExtender.Translate(@"ROUND"));
            text.StringBuilder.Append(' ');
            // CurrentRound is shown one-based: round index 0 displays as ROUND 1.
            text.StringBuilder.AppendNumber(stage.TargetManager.CurrentRound + 1);
            text.StringBuilder.Append(' ');

            if (stage.TargetManager.RoundPassed)
            {
                text.StringBuilder.Append(LanguageExtender.Translate(@"COMPLETED"));
                text.Diffuse = Vector3.One;
            }
            else
            {
                text.StringBuilder.Append(LanguageExtender.Translate(@"FAILED"));
                // Passed rounds are drawn white; failed rounds use Vector3.UnitX, which as a
                // diffuse colour is pure red.
                text.Diffuse = Vector3.UnitX;
            }
            
            appearTime = Timer.DefaultTimer.TotalTime;
        }

        protected override void DoUpdate()
        {
            if (Visible)
            {
                if (Timer.DefaultTimer.TimeSince(appearTime) > 2000)
                {
                    // The item is hidden before OnFinish is raised, so a handler that calls Show
                    // again starts a fresh display with a new appear time.
                    Visible = false;

                    if (OnFinish != null)
                        OnFinish();
                }

                // Alpha starts at 0 in Show and is damped toward 1 with a .975 factor on each
                // update, which gives the gradual fade-in.
                text.Alpha = GameMath.Damping(text.Alpha, 1, .975f);
            }
            
            base.DoUpdate();
        }
    }
}
