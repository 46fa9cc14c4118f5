/*
 * A modal HUD panel that announces the next round: the round number, the weapon to use and the
 * target score, with an OK prompt. The constructor builds the fixed layout once and starts hidden.
 * Show() fills in the round data and makes the panel visible at 110% scale. DoUpdate() then
 * shrinks it back to full size, and after a delay shows the prompt and waits for the menu interact
 * input. That input hides the panel and raises OnConfirm. The owner must call Show() before each
 * round, because the constructor only puts in placeholder text and the pistol image.
 */
using System;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Quasar;
using Quasar.Elements;
using Quasar.GameUtils.Template;
using FiringRange.Logic.Stage;
using Quasar.GameUtils.Meshes;
using Quasar.Meshes.Text;
using Quasar.Global;
using LayoutData = Quasar.Global.Layout2D.LayoutData;
using Quasar.Tweening;
using static Quasar.Global.Timer;
using Quasar.Elements.Cameras;
using Quasar.Shaders;
using Quasar.Meshes;
using static FiringRange.Logic.Stage.Weapon;
using Quasar.Textures;
using Quasar.Scenes;
using Quasar.Input;
using Quasar.Language;
using Quasar.Audios;

namespace FiringRange.Items.Game.HUD
{
    class RoundDetailsItem : RenderItem
    {
        /// <summary>
        /// Read in Show() for the current round index and its description, so each call reflects
        /// the round the TargetManager is on at that moment.
        /// </summary>
        private Stage stage;
        private TextBoxMesh roundText;
        private Sized2DRectangleMesh weapon;
        private TextBoxMesh goalScore;

        private RenderItem buttons;

        private SimpleAudio appearSound;
        /// <summary>
        /// Timer value taken in Show(). DoUpdate measures the prompt delay from this value.
        /// </summary>
        private long showTime;

        public event Action OnConfirm;

        public RoundDetailsItem(Stage stage)
        {
            this.stage = stage;

            // The whole panel covers 60% of the pseudo back buffer in each dimension. Every other
            // rectangle is carved out of this one.
            var allRect = new LayoutData(new Vector2(Camera2D.PseudoBackBufferWidth * 0.6f, Camera2D.PseudoBackBufferHeight * 0.6f));
            var allRectMesh = new HUDRectangle(allRect);
            this.addMesh(allRectMesh);

            //Create layout

            LayoutData totalInside;
            Layout2D.InsideBorderLayout(allRect, 15f, out totalInside);
            LayoutData buttonsData, contentData;
            // Splits the bordered area into a buttons strip and a content area, with 40 as the
            // fixed size. The buttons strip is later inset and holds only the OK prompt.
            Layout2D.VerticalFloatFixedLayout(totalInside, 40f, 0, out buttonsData, out contentData);
            LayoutData contentInside;
            Layout2D.InsideBorderLayout(contentData, 15f, out contentInside);
            LayoutData roundTextData, boxesData;
            Layout2D.VerticalFixedFloatLayout(contentInside, 80f, 0, out roundTextData, out boxesData);
            LayoutData weaponBoxData;
            // Both boxes come from boxesData, split into two columns with a 20-unit gap. Column
            // 0 holds the weapon and column 1 holds the goal.
            Layout2D.GridLayout(boxesData, 2, 1, 20f, 0, out weaponBoxData);
            LayoutData goalBoxData;
            Layout2D.GridLayout(boxesData, 2, 1, 20f, 1, out goalBoxData);

            // Both boxes are forced to a 1.5 aspect ratio within their grid cells, so they stay
            // the same shape whatever size the panel ends up.
            Layout2D.KeepAspectRatio(weaponBoxData, 1.5f, out weaponBoxData);
            Layout2D.KeepAspectRatio(goalBoxData, 1.5f, out goalBoxData);

            LayoutData weaponBoxInside, goalBoxInside;
            Layout2D.InsideBorderLayout(weaponBoxData, 15f, out weaponBoxInside);
            Layout2D.InsideBorderLayout(goalBoxData, 15f, out goalBoxInside);

            LayoutData weaponTitleData, weaponAreaData, goalTitleData;
            Layout2D.VerticalFixedFloatLayout(weaponBoxInside, 60, 0, out weaponTitleData, out weaponAreaData);
            LayoutData goalScoreData;
            Layout2D.VerticalFixedFloatLayout(goalBoxInside, 60, 0, out goalTitleData, out goalScoreData);
            LayoutData weaponImgData;
            Layout2D.InsideBorderLayout(weaponAreaData, 15, out weaponImgData);
            // Trims 10 units off the left and right of the score and button areas, so their
            // right-aligned text sits inside the box edges.
            Layout2D.InsideHorizontalBorderLayout(goalScoreData, 10, out goalScoreData);
            Layout2D.InsideHorizontalBorderLayout(buttonsData, 10, out buttonsData);

            //Create columns

            var contentMesh = new HUDDetailRectangle(contentData);
            this.addMesh(contentMesh);

            var weaponBoxMesh = new HUDDetailRectangle(weaponBoxData);
            this.addMesh(weaponBoxMesh);

            var goalBoxMesh = new HUDDetailRectangle(goalBoxData);
            this.addMesh(goalBoxMesh);

            //Create text stuff

            roundText = new TextBoxMesh(
                GameTemplate.TitleFont,
                new TextBoxDrawProperties(HorizontalAlignment.Center, roundTextData, 1, VerticalAlignment.Center), 
                50, 
                true);
            // Placeholder only; Show() overwrites this through the StringBuilder with the
            // translated word and the round number.
            roundText.Text = "ROUND";
            this.addMesh(roundText);

            var weaponText = new TextBoxMesh(
                GameTemplate.TitleFont,
                new TextBoxDrawProperties(HorizontalAlignment.Center, weaponTitleData, 0.8f, VerticalAlignment.Center),
                100,
                false);
            weaponText.Text = "WEAPON".Translate();
            this.addMesh(weaponText);

            var goalScoreText = new TextBoxMesh(
                GameTemplate.TitleFont,
                new TextBoxDrawProperties(HorizontalAlignment.Center, goalTitleData, 0.8f, VerticalAlignment.Center),
                100,
                false);
            goalScoreText.Text = "GOAL_SCORE".Translate();
            this.addMesh(goalScoreText);

            goalScore = new TextBoxMesh(
                GameTemplate.TitleFont,
                new TextBoxDrawProperties(HorizontalAlignment.Right, goalScoreData, 1, VerticalAlignment.Center),
                40,
                true);
            this.addMesh(goalScore);

            var buttonText = new TextBoxMesh(
                GameTemplate.StandardFont, 
                new TextBoxDrawProperties(HorizontalAlignment.Right, buttonsData, 1, VerticalAlignment.Center),
                50, 
                false);
            // The prompt text is built once here from the current Accept input glyph and the
            // translated OK.
            buttonText.Text = InputManager.GetInputGlyph(InputManager.MenuInputCodes.Accept) + " " + "OK".Translate();
            
            this.buttons = new RenderItem(buttonText);
            // Kept hidden until DoUpdate decides the delay has passed, so the prompt never appears
            // before input is accepted.
            this.buttons.Visible = false;
            this.addChild(this.buttons);

            // Keeps the weapon image at the same 1.5 ratio as its box, inside the 15-unit border.
            Layout2D.KeepAspectRatio(weaponImgData, 1.5f, out weaponImgData);

            weapon = new Sized2DRectangleMesh(weaponImgData, TextureManager.Textures["Weapon_Pistol"]);
            this.addMesh(weapon);

            this.appearSound = new SimpleAudio(SoundEffectManager.SoundEffects["WindowAppearSound"]);
            // The panel starts hidden and does nothing in DoUpdate until Show() is called.
            this.Visible = false;
        }

        public void Show()
        {
            this.appearSound.Start();

            // Starting at 1.1 gives the pop-in effect that DoUpdate eases back to 1.
            this.Transform.Scale = new Vector3(1.1f);
            this.Visible = true;
            // Hides the prompt again when the panel is shown a second time, so the one-second
            // delay restarts.
            this.buttons.Visible = false;

            // Clearing the builder's length reuses the same buffer instead of assigning a new
            // string each round.
            this.roundText.StringBuilder.Length = 0;
            this.roundText.StringBuilder.Append("ROUND".Translate());
            this.roundText.StringBuilder.Append(" ");
            // CurrentRound is used as zero-based here, so round index 0 is shown as "ROUND 1".
            this.roundText.StringBuilder.AppendNumber(this.stage.TargetManager.CurrentRound + 1);

            this.goalScore.StringBuilder.Length = 0;
            goalScore.StringBuilder.AppendNumber(this.stage.TargetManager.CurrentRoundDescription.TargetScore, AppendNumberOptions.ForceTwoDigits);
            
            // Resets the reference point for the prompt delay in DoUpdate.
            this.showTime = DefaultTimer.TotalTime;

            // Only these three weapon types change the image. Any other value leaves whatever
            // texture was shown last, which is the pistol set in the constructor on first use.
            switch (this.stage.TargetManager.CurrentRoundDescription.Weapon)
            {
                case WeaponTypes.AssaultRifle:
                    this.weapon.Texture = TextureManager.Textures["Weapon_AssaultRifle"];
                    break;
                case WeaponTypes.Pistol:
                    this.weapon.Texture = TextureManager.Textures["Weapon_Pistol"];
                    break;
                case WeaponTypes.SMG: 
                    this.weapon.Texture = TextureManager.Textures["Weapon_SMG"];
                    break;
            }
        }

        protected override void DoUpdate()
        {
            if (this.Visible)
            {
                // Eases the scale toward 1 at a rate of 8 per second. At 60 frames per second the
                // interval is about 0.0167, so the factor is about 0.133 and 1.1 becomes about
                // 1.087 after the first frame.
                this.Transform.Scale = Vector3.Lerp(this.Transform.Scale, Vector3.One, DefaultTimer.LastIntervalSeconds * 8.0f);

                // Input is ignored until more than 1000 has passed on DefaultTimer since Show(). A
                // press made as the panel appears therefore does not confirm it at once.
                if(DefaultTimer.TimeSince(this.showTime) > 1000)
                {
                    this.buttons.Visible = true;

                    if(InputManager.MenuInteract())
                    {
                        // The panel hides itself before raising the event, so a handler can call
                        // Show() again and the panel stays visible.
                        this.Visible = false;
                        
                        if(this.OnConfirm != null)
                        {
                            this.OnConfirm();
                        }
                    }
                }
            }

            base.DoUpdate();
        }

        public override void Dispose()
        {
            // Setting the field to null after disposing makes a second Dispose() call skip the
            // sound.
            if (this.appearSound != null)
            {
                this.appearSound.Dispose();
                this.appearSound = null;
            }

            base.Dispose();
        }
    }
}
