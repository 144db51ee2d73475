namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Follows the objective of the mission being played: once it has a result, the in-mission
	/// hints are finalised and the mission's or the duel's end (won on a success) goes to the
	/// server through Play.
	/// </summary>
	public class ObjectiveController
	{
		private Objective _objective;

		public Objective Objective
		{
			get { return _objective; }
			set
			{
				if (_objective != null)
					_objective.resultSet -= OnObjectiveResult;
				_objective = value;
				if (_objective != null)
					_objective.resultSet += OnObjectiveResult;
			}
		}

		private void OnObjectiveResult(Objective objective)
		{
			objective.resultSet -= OnObjectiveResult;
			Env.contextualTutorial.FinishMission();
			bool win = objective.Result == ObjectiveResult.Success;
			bool offerVideo = Env.videoAds.IsVideosAvailable();
			if (PrototypeGame.Mission != null && PrototypeGame.Mission.IsPVP)
				Env.play.FinishDuel(win, offerVideo, 0f);
			else
				Env.play.FinishMission(win, offerVideo, 0f);
		}
	}
}
