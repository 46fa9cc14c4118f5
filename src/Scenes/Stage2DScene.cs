/*
 * 2D overlay for a stage, holding a reticle and a target indicator that receives the 3D camera.
 */
using FiringRange.Items.Game;
using Quasar.Elements;
using Quasar.Scenes;
using FiringRange.Logic.Stage;

namespace FiringRange.Scenes
{
  class Stage2DScene : Scene2D
  {
    #region Members

    Stage stage;

    #endregion

    public Stage2DScene(Stage stage, Camera camera)
    {
      this.stage = stage;

      Add(new ReticleItem(stage));

      Add(new TargetIndicatorItem(stage, camera));
    }
  }
}
