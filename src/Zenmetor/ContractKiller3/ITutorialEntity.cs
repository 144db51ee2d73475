namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A part of the tutorial that the tutorial switches on and off.
	/// </summary>
	public interface ITutorialEntity
	{
		void Activate();
		void Deactivate();
	}
}
