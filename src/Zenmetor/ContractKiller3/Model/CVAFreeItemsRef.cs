namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// A video offer that rewards free items, shown in their own reward dialog.
	/// </summary>
	public class CVAFreeItemsRef : CVAOfferRef
	{
	}
}
