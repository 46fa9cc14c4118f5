/*
 * Shows floating score labels at targets when the stage reports a score. The constructor builds a
 * fixed pool of nine slots, each a parent item holding five stacked copies of one text. The
 * OnTargetScore handler fills, colours and shows one slot and stores where and when it appeared.
 * DoUpdate drifts each visible slot, fades it and hides it when its time is up, so slots are
 * reused rather than created per hit.
 */
using Microsoft.Xna.Framework;
using Quasar.Meshes.Text;
using Quasar.Meshes.Animations;
using Quasar;
using Quasar.Shaders;
using Quasar.Renders;
using Quasar.Items;
using Quasar.Global;
using Microsoft.Xna.Framework.Graphics;

namespace FiringRange.Items.Game {
    internal class HitScoresItem: RenderItem {
        /// <summary>
        /// One pooled label: five text layers under one parent item, plus the time and world point
        /// it was shown at.
        /// </summary>
        private class TextData {
            public TextMesh[] texts;
            public RenderItem item;
            public long showTime;
            public Vector3 startPoint;
        }
        TextData[] texts;
        int nextText;
        public HitScoresItem(Logic.Stage.Stage stage) {
            stage.OnTargetScore+=stage_OnTargetScore;
            texts=new TextData[9];
            for(int i=0; i<9; i++) {
                texts[i]=new TextData();
                texts[i].texts=new TextMesh[5];
                texts[i].item=new RenderItem();
                texts[i].item.Visible=false;
                texts[i].showTime=0;
                for(int j=0; j<5; j++) {
                    texts[i].texts[j]=new TextMesh(BitmapFontManager.Fonts["3DNumbers"], new TextDrawProperties(0.65f, HorizontalAlignment.Centered),50, true);
                    texts[i].texts[j].Scale=0.006125f;
                    texts[i].texts[j].Shader=ShaderManager.Shaders["Simple"];
                    RenderItem ritem=new RenderItem(texts[i].texts[j]);
                    // Each layer sits 0.05 further along -Z than the one before, so the five
                    // copies span 0.2 units.
                    ritem.Transform.Translation=new Vector3(0, 0, -0.05f*j);
                    texts[i].item.addChild(ritem);
                }
                this.addChild(texts[i].item);
            }
        }

        private void stage_OnTargetScore(Logic.Stage.Stage stage, Logic.Stage.Target target, int score, int multiplier) {
            TextData data=texts[nextText];
            for(int j=0; j<data.texts.Length; j++) {
                TextMesh txt=data.texts[j];
                nextText=(nextText+1)%texts.Length;
                txt.StringBuilder.Length=0;
                // A zero score prints no number and a multiplier of 1 or less prints no suffix;
                // score 150 with multiplier 3 gives the formatted 150 followed by "x3".
                if (score != 0) {
                    txt.StringBuilder.AppendNumber(score, AppendNumberOptions.CommaSeparated | AppendNumberOptions.Signed);
                }
                if (multiplier>1) {
                    txt.StringBuilder.Append("x");
                    txt.StringBuilder.AppendNumber(multiplier);
                }
                txt.Alpha=1;
                // Only the front layer (j 0) gets the full colour, white for positive scores and
                // red for zero or negative ones; the back layers get a dim version of it.
                if(score>0) {
                    if(j == 0)
                        txt.Diffuse=txt.Ambient=Vector3.One;
                    else
                        txt.Diffuse=txt.Ambient=new Vector3(0.2f);
                } else {
                    if(j == 0)
                        txt.Diffuse=txt.Ambient=Vector3.UnitX;
                    else
                        txt.Diffuse=txt.Ambient=new Vector3(0.2f, 0, 0);
                }
            }
            data.startPoint=target.WorldPosition;
            data.showTime=Timer.DefaultTimer.TotalTime;
            data.item.Visible=true;
        }
        protected override void DoUpdate() {
            for(int i=0; i<texts.Length; i++) {
                TextData data=texts[i];
                if(data.item.Visible) {
                    // At 1500 the label is hidden; before 750 alpha is pulled toward 1, where the
                    // handler already set it, and after that toward 0.
                    int currentTime=(int)(Quasar.Global.Timer.DefaultTimer.TotalTime-data.showTime);
                    if(currentTime > 1500) {
                        data.item.Visible=false;
                    }else {
                        foreach(TextMesh txt in data.texts) {
                            if (currentTime < 750)
                                txt.Alpha = GameMath.Damping(txt.Alpha, 1, 0.94f);
                            else
                                txt.Alpha = GameMath.Damping(txt.Alpha, 0, 0.92f);
                        }
                        // The label drifts along -Z by 0.001 per time unit, so it is 1.5 units
                        // from its start point when hidden.
                        data.item.Transform.Translation=data.startPoint+new Vector3(0, 0, -currentTime*0.001f);
                    }
                }
            }
            base.DoUpdate();
        }
    }
}
