namespace Zenmetor.Destructible
{
	/// <summary>
	/// What a hit did to its target.
	/// </summary>
	public enum DamageResult
	{
		None,
		Damaged,
		Destroyed
	}
}
