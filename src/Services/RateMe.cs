/*
 * Opens the rate-me dialog after a completed mission whose reference enables the trigger, unless
 * an earlier check blocks it.
 */
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;

namespace Services
{
	public class RateMe : Service
	{
		public RateMe()
		{
		}

		public void TryToShow()
		{
			if(TutorialProps.EliteModeTutorialInProgress && !Env.eliteModeTutorial.CanShowDialogs)
			{
				return;
			}
			
			if(Env.play.rules.gameState.RatedOrDenied)
			{
				return;
			}

			if(!Env.staticData.LastMissionCompleted)
			{
				return;
			}

			if(Env.staticData.RateMeShowed)
			{
				return;
			}

			MissionRef lastCompleatedMission = Env.play.reference.Get<MissionRef>(Env.play.rules.gameState.LastPlayedMissionID);
			if(!lastCompleatedMission.rate_me_trigger)
			{
				return;
			}

			RateMeDialog.Create();
			// Setting the flag stops later calls from opening the dialog again while it stays set.
			Env.staticData.RateMeShowed = true;
		}
	}
}
