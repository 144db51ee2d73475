using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// A craft recipe, named by the store item it makes: the parts it takes, "id=count,id=count".
	/// </summary>
	public class CraftRecipeRef : EntityRef
	{
		public string ingredients;

		/// <summary>
		/// Each part's id with the count needed; a part with no count needs one.
		/// </summary>
		public Dictionary<string, int> GetIngredients()
		{
			var result = new Dictionary<string, int>();
			if (string.IsNullOrEmpty(ingredients))
				return result;
			foreach (string entry in ingredients.Split(','))
			{
				string[] pair = entry.Split('=');
				int count;
				result[pair[0]] = pair.Length > 1 && int.TryParse(pair[1], out count) ? count : 1;
			}
			return result;
		}
	}
}
