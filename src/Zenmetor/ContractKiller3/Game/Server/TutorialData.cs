namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// The guided tutorial's progress: the step the player has reached.
	/// </summary>
	public class TutorialData
	{
		public enum Step
		{
			None,
			After_Mission_001_WithAssault,
			After_Mission_003_WithUpgrade,
			BaseWithUpgrade,
			Cheat_BeforePVP,
			Cheat_All,
		}

		public Step step;

		public Step GetCurrentStep()
		{
			return step;
		}

		/// <summary>
		/// The tutorial runs until its last step is reached.
		/// </summary>
		public bool InProgress()
		{
			return step != Step.Cheat_All;
		}
	}
}
