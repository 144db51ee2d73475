using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The parts gathered towards crafting or evolving an item: a bar (the parts held now, and
	/// with the parts to come) and "title: found/needed".
	/// </summary>
	public class CraftProgressPlate : MonoBehaviour
	{
		private const string RESOURCE_PATH = "GUI/Menu/Prefabs/CraftProgressPlate";

		public UISlider Progress;
		public UISlider NextProgress;
		public LabelLocalization Title;
		public LabelLocalization Count;

		public static CraftProgressPlate Create(Transform root)
		{
			GameObject go = Utils.LoadAndInstantiate(RESOURCE_PATH);
			go.PlaceUnderAndApplyLayer(root);
			return go.GetComponent<CraftProgressPlate>();
		}

		/// <summary>
		/// The item's recipe: its parts held out of those needed; hidden for an item without one.
		/// </summary>
		public void Init(StoreItemRef item)
		{
			CraftRecipeRef recipe = item.craftRecipe;
			gameObject.SetActive(recipe != null);
			if (recipe == null)
				return;
			long needed = 0;
			long found = 0;
			foreach (var ingredient in recipe.GetIngredients())
			{
				needed += ingredient.Value;
				found += System.Math.Min(ingredient.Value, Env.play.rules.gameState.Inventory.GetCount(ingredient.Key));
			}
			float ratio = needed == 0 ? 1f : (float)found / needed;
			ChangeProgress(ratio, ratio);
			ChangeInfo(Strings.GetString("LID_CRAFT_PARTS_FOUND"), found, found, needed);
		}

		public void ChangeProgress(float progress, float nextProgress)
		{
			Progress.value = progress;
			NextProgress.value = nextProgress;
		}

		public void ChangeInfo(string title, long count, long nextCount, long required)
		{
			Title.nonLocalizedText = title;
			Count.nonLocalizedText = nextCount + "/" + required;
		}
	}
}
