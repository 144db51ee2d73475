namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// A craft recipe, named by the store item it makes.
	/// </summary>
	public class CraftRecipeRef : EntityRef
	{
	}
}
