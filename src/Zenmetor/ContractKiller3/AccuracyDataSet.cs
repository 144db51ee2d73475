namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A weapon's spread in one view: the base dispersion and the most that firing can add up to.
	/// </summary>
	public class AccuracyDataSet
	{
		public float dispersion;
		public float maxDispersion;
	}
}
