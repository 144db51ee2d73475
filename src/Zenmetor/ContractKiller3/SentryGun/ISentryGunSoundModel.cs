namespace Zenmetor.ContractKiller3.SentryGun
{
	/// <summary>
	/// The turret's sounds, as its states start and stop them.
	/// </summary>
	public interface ISentryGunSoundModel
	{
		void Activate();
		void StartTurning();
		void EndTurning();
		void SpinUp();
		void StartSteadySpin();
		void StopSteadySpin();
		void SpinDown();
		void Die();
	}
}
