/*
 * Builds a stage for one player. The single StageLoader instance, created in the static
 * constructor, holds StageParameters that callers set before LoadStage creates a Stage and hands
 * it the chosen player index.
 */
using FiringRange.Logic.Mode;
using Quasar.GameUtils.Logic.Mode;

namespace FiringRange.Logic.Stage
{
    class StageParameters
	{
		Microsoft.Xna.Framework.PlayerIndex playerIndex;

		#region Properties

		public Microsoft.Xna.Framework.PlayerIndex PlayerIndex
		{
			get { return playerIndex; }
			set { playerIndex = value; }
		}
		#endregion Properties
	}

	class StageLoader : IStageLoader
	{
		static StageLoader instance;

		
		StageParameters stageParameters;
		
		#region Properties
		public static StageLoader Instance
		{
			get	{ return instance; }
		}

		public StageParameters StageParameters
		{
			get { return stageParameters; }
			set { stageParameters = value; }
		}
		#endregion Properties


		#region Logic
		/// <summary>
		/// StageParameters must be assigned before this is called, since its PlayerIndex is read
		/// directly; each call returns a new Stage.
		/// </summary>
		public IStage LoadStage()
		{
			var stage = new Stage();

			stage.SetPlayer(stageParameters.PlayerIndex);
			return stage;
		}
		#endregion Logic

		#region Initialization
		static StageLoader()
		{
			instance = new StageLoader();
		}
		#endregion Initialization
	}
}
