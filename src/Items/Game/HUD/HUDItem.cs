/*
 * Draws the in-round heads-up display: round number, seconds left, goal progress, round score and
 * ammunition, with a clip graphic that empties as bullets are spent, flashing reload and tutorial
 * prompts, and two voice cues. The constructor lays out fixed labels and value meshes around the
 * pseudo back buffer centre and subscribes to the player's weapon shoot event. Dispose removes
 * that subscription and releases the sounds. The shoot handler only raises showReloadMsg, while
 * each DoUpdate hides the item outside playable states, rebuilds every value string in place and
 * drives prompt visibility and sounds.
 */
using Quasar.Language;

namespace FiringRange.Items.Game.HUD
{
    using Logic;
    using Logic.Stage;
    using Microsoft.Xna.Framework;
    using Quasar;
    using Quasar.Audios;
    using Quasar.Elements.Cameras;
    using Quasar.Global;
    using Quasar.Meshes;
    using Quasar.Meshes.Text;
    using Quasar.Textures;
    using Template;

    internal class HUDItem : RenderItem
    {
        /// <summary>
        /// Source of every value shown; the weapon reached through it is both subscribed to and
        /// polled each frame.
        /// </summary>
        private Stage stage;

        private TextMesh round;
        private TextMesh time;
        private TextMesh goal;
        private TextMesh score;
        private TextMesh tutorialText;
        private SimpleAudio reloadSound;
        private SimpleAudio hurryUpSound;
        private RenderItem reloadItem;
        private RenderItem tutorialItem;
        /// <summary>
        /// Raised by the shoot handler when the clip runs dry and lowered in DoUpdate once bullets
        /// return or a reload starts.
        /// </summary>
        private bool showReloadMsg;
        private bool showTutorialMsg;

        private TextMesh clip;
        private Sized2DRectangleMesh clipTex;
        private Sized2DRectangleMesh clipInteriorTex;

        /// <summary>
        /// One-shot latches: true means the cue may play. Each is cleared on the first frame its
        /// condition holds and rearmed when the condition ends, so a sound plays once per
        /// occurrence rather than every frame.
        /// </summary>
        private bool reloadSoundEnabled = true;
        private bool hurryUpSoundEnabled = true;

        public HUDItem(Stage stage) : base()
        {
            this.stage = stage;

            // Labels are built once with translated text and not kept in fields; each value mesh
            // below sits at the same X as its label, offset 50 units further on Y.
            TextMesh text = new TextMesh(ExtendedGameTemplate.HUDFont, new TextDrawProperties(new Vector2(-Camera2D.PseudoBackBufferWidth * 0.45f + 15, Camera2D.PseudoBackBufferHeight * 0.45f - 25), HorizontalAlignment.Left), 16, false);
            text.Text = LanguageExtender.Translate("ROUND_HUD");
            addMesh(text);

            round = new TextMesh(ExtendedGameTemplate.HUDBigFont, new TextDrawProperties(new Vector2(-Camera2D.PseudoBackBufferWidth * 0.45f + 15, Camera2D.PseudoBackBufferHeight * 0.45f - 25 - 50), HorizontalAlignment.Left), 16, true);
            addMesh(round);

            text = new TextMesh(ExtendedGameTemplate.HUDFont, new TextDrawProperties(new Vector2(-Camera2D.PseudoBackBufferWidth * 0.10f, Camera2D.PseudoBackBufferHeight * 0.45f - 25), HorizontalAlignment.Center), 16, false);
            text.Text = LanguageExtender.Translate("TIME_HUD");
            addMesh(text);

            time = new TextMesh(ExtendedGameTemplate.HUDBigFont, new TextDrawProperties(new Vector2(-Camera2D.PseudoBackBufferWidth * 0.10f, Camera2D.PseudoBackBufferHeight * 0.45f - 25 - 50), HorizontalAlignment.Center), 16, true);
            addMesh(time);

            text = new TextMesh(ExtendedGameTemplate.HUDFont, new TextDrawProperties(new Vector2(Camera2D.PseudoBackBufferWidth * 0.10f, Camera2D.PseudoBackBufferHeight * 0.45f - 25), HorizontalAlignment.Center), 16, false);
            text.Text = LanguageExtender.Translate("GOAL_HUD");
            addMesh(text);

            goal = new TextMesh(ExtendedGameTemplate.HUDBigFont, new TextDrawProperties(new Vector2(Camera2D.PseudoBackBufferWidth * 0.10f, Camera2D.PseudoBackBufferHeight * 0.45f - 25 - 50), HorizontalAlignment.Center), 16, true);
            addMesh(goal);

            text = new TextMesh(ExtendedGameTemplate.HUDFont, new TextDrawProperties(new Vector2(Camera2D.PseudoBackBufferWidth * 0.45f - 15, Camera2D.PseudoBackBufferHeight * 0.45f - 25), HorizontalAlignment.Right), 16, false);
            text.Text = LanguageExtender.Translate("SCORE_HUD");
            addMesh(text);

            score = new TextMesh(ExtendedGameTemplate.HUDBigFont, new TextDrawProperties(new Vector2(Camera2D.PseudoBackBufferWidth * 0.45f - 15, Camera2D.PseudoBackBufferHeight * 0.45f - 25 - 50), HorizontalAlignment.Right), 34, true);
            addMesh(score);

            // Reload and tutorial prompts are child items that start hidden; DoUpdate blinks them
            // while their flags are set.
            reloadItem = new RenderItem(new TextMesh(BitmapFontManager.Fonts["Title"], new TextDrawProperties(Vector2.Zero, HorizontalAlignment.Center), 16, false) { Text = LanguageExtender.Translate("RELOAD"), Diffuse = new Vector3(0.85f, 0, 0) });
            reloadItem.Transform.Translation = new Vector3(0, 10, 0);
            reloadItem.Visible = false;
            addChild(reloadItem);

            tutorialText = new TextMesh(BitmapFontManager.Fonts["Title"], new TextDrawProperties(Vector2.Zero, HorizontalAlignment.Center), 36, false) { Text = LanguageExtender.Translate("SHOOT_BULLSEYES"), Diffuse = new Vector3(0.5f, 0.5f, 0.5f) };
            tutorialItem = new RenderItem(tutorialText);
            tutorialItem.Transform.Translation = new Vector3(0, 150, 0);
            tutorialItem.Visible = false;
            addChild(tutorialItem);


            clip = new TextMesh(ExtendedGameTemplate.HUDBigFont, new TextDrawProperties(new Vector2(Camera2D.PseudoBackBufferWidth * 0.45f - 15, -Camera2D.PseudoBackBufferHeight * 0.45f + 30), HorizontalAlignment.Right), 16, true);
            addMesh(clip);

            // The clip outline and its interior share size and position; only the interior is
            // resized each frame to show the fill level.
            clipTex = new Sized2DRectangleMesh(new Vector2(32, 64), new Vector2(Camera2D.PseudoBackBufferWidth * 0.45f - 15 - 190, -Camera2D.PseudoBackBufferHeight * 0.45f + 30 - 5), TextureManager.Textures["HUD/Clip"]);
            addMesh(clipTex);

            clipInteriorTex = new Sized2DRectangleMesh(new Vector2(32, 64), new Vector2(Camera2D.PseudoBackBufferWidth * 0.45f - 15 - 190, -Camera2D.PseudoBackBufferHeight * 0.45f + 30 - 5), TextureManager.Textures["HUD/ClipInterior"]);
            addMesh(clipInteriorTex);

            reloadSound = new SimpleAudio(SoundEffectManager.SoundEffects["Voices/Reload"]);
            hurryUpSound = new SimpleAudio(SoundEffectManager.SoundEffects["Voices/HurryUp"]);
            stage.Player.Weapon.OnWeaponShoot += CurrentWeapon_OnWeaponShoot;
        }

        /// <summary>
        /// Runs after each shot; firing the last bullet leaves RemainingBullets at 0 and requests
        /// the reload prompt.
        /// </summary>
        private void CurrentWeapon_OnWeaponShoot(Weapon weapon)
        {
            if (stage.Player.Weapon.RemainingBullets <= 0)
            {
                showReloadMsg = true;
            }
        }

        /// <summary>
        /// The null checks mean a second Dispose call skips releasing the sounds.
        /// </summary>
        public override void Dispose()
        {
            stage.Player.Weapon.OnWeaponShoot -= CurrentWeapon_OnWeaponShoot;

            if (reloadSound != null)
            {
                reloadSound.Dispose();
                reloadSound = null;
            }

            if (hurryUpSound != null)
            {
                hurryUpSound.Dispose();
                hurryUpSound = null;
            }

            base.Dispose();
        }

        protected override void DoUpdate()
        {
            // Visibility follows the stage every frame; while hidden nothing below runs, so the
            // text keeps its last values.
            Visible = stage.IsInPlayableState;

            if (Visible)
            {
                // Integer percentage capped at 100: RoundScore 1500 against TargetScore 4000 gives
                // 150000 / 4000 = 37, shown as 37%.
                int goalProgress = System.Math.Min(100, stage.TargetManager.RoundScore * 100 / stage.TargetManager.CurrentRoundDescription.TargetScore);
                goal.StringBuilder.Length = 0;
                goal.StringBuilder.AppendNumber(goalProgress, 2, AppendNumberOptions.ZeroPad);
                goal.StringBuilder.Append("%");

                // CurrentRound counts from zero, so the first round is shown as 1.
                int currentRound = stage.TargetManager.CurrentRound + 1;
                round.StringBuilder.Length = 0;
                round.StringBuilder.AppendNumber(currentRound);

                // Rounds milliseconds up to whole seconds: 10001 ms shows 11, 10000 ms shows 10, 1
                // ms shows 1, so 0 appears only at 0 ms.
                int timeLeft = (stage.TargetManager.RoundTimeleft + 999) / 1000;
                if (timeLeft <= 10)
                {
                    // The hurry-up voice plays once on entering the last ten seconds, and only if
                    // the goal is not yet met; the latch rearms once more than ten seconds remain.
                    if (goalProgress < 100 && hurryUpSoundEnabled)
                    {
                        hurryUpSound.Start();
                    }
                    hurryUpSoundEnabled = false;
                    // RoundTimeleft / 500 counts half-seconds, so the time flashes: 9700 ms gives
                    // 19, which is odd, and shows red (UnitX); 9400 ms gives 18 and shows white.
                    if (stage.TargetManager.RoundTimeleft / 500 % 2 == 1)
                    {
                        time.Diffuse = Vector3.UnitX;
                    }
                    else
                    {
                        time.Diffuse = Vector3.One;
                    }
                }
                else
                {
                    hurryUpSoundEnabled = true;
                }
                time.StringBuilder.Length = 0;
                time.StringBuilder.AppendNumber(timeLeft, 2, AppendNumberOptions.ZeroPad);

                int totalScore = stage.TargetManager.RoundScore;
                score.StringBuilder.Length = 0;
                score.StringBuilder.AppendNumber(totalScore, AppendNumberOptions.ThousandsSeparator);

                int clipSize = stage.Player.Weapon.ClipSize;
                int remainingBullets = stage.Player.Weapon.RemainingBullets;
                clip.StringBuilder.Length = 0;
                clip.StringBuilder.AppendNumber(remainingBullets, 2, AppendNumberOptions.ZeroPad);
                clip.StringBuilder.Append("/");
                clip.StringBuilder.AppendNumber(clipSize, 2, AppendNumberOptions.ZeroPad);

                // Fraction of the clip left, for example 3 of 8 bullets gives 0.375.
                float bulletPercent = (float)remainingBullets / clipSize;
                float clipHeight = GameMath.Interpolate(bulletPercent, 0.5f, 0.2f);
                // Setting the minimum V to 1 - clipHeight keeps only the lower part of the
                // texture, so the interior is cropped to the new size rather than squashed. The
                // offset moves it by 32 * (1 - clipHeight), half of the height removed from the
                // 64-unit rectangle.
                clipInteriorTex.UVMinValue = new Vector2(0, 1 - clipHeight);
                clipInteriorTex.Size = new Vector2(32, 64 * clipHeight);
                clipInteriorTex.Offset = new Vector2(clipInteriorTex.Offset.X, -Camera2D.PseudoBackBufferHeight * 0.45f + 30 - 5 - 32 * (1f - clipHeight));

                // A quarter or less turns all three clip meshes red: 2 of 8 bullets gives exactly
                // 0.25 and counts.
                if (bulletPercent <= 0.25f)
                {
                    clip.Diffuse = clipTex.Diffuse = clipInteriorTex.Diffuse = Vector3.UnitX;
                }
                else
                {
                    clip.Diffuse = clipTex.Diffuse = clipInteriorTex.Diffuse = Vector3.One;
                }

                // The tutorial hint shows only in the first round, once under 30 seconds remain,
                // and while no bullseye has been hit.
                if (stage.TargetManager.CurrentRound == 0 && stage.TargetManager.RoundTimeleft < 30 * 1000 && stage.TargetManager.BullseyeHits == 0)
                {
                    showTutorialMsg = true;
                }
                else
                {
                    showTutorialMsg = false;
                }
                // Runs after the shoot handler may have raised the flag, so the prompt clears as
                // soon as ammunition returns or a reload is under way.
                if (remainingBullets > 0 || stage.Player.Weapon.State == Weapon.WeaponState.Reloading)
                {
                    showReloadMsg = false;
                }

                if (!showReloadMsg)
                {
                    reloadItem.Visible = false;
                    reloadSoundEnabled = true;
                }
                else
                {
                    if (reloadSoundEnabled)
                    {
                        reloadSound.Start();
                    }
                    reloadSoundEnabled = false;
                    // Truncating seconds times 9 changes value every 1/9 second; odd values show
                    // the prompt, so it blinks about 4.5 times per second.
                    if (((int)(Timer.DefaultTimer.TotalTimeSeconds * 9) % 2) != 0)
                    {
                        reloadItem.Visible = true;
                    }
                    else
                    {
                        reloadItem.Visible = false;
                    }
                }

                if (!showTutorialMsg)
                {
                    tutorialItem.Visible = false;
                }
                else
                {
                    // Eight steps per second, hidden on one step in six: the hint disappears for
                    // 0.125 s in every 0.75 s.
                    if (((int)(Timer.DefaultTimer.TotalTimeSeconds * 8) % 6) != 0)
                    {
                        tutorialItem.Visible = true;
                    }
                    else
                    {
                        tutorialItem.Visible = false;
                    }
                }
            }
            // The base update runs even while the HUD is hidden.
            base.DoUpdate();
        }
    }
}
