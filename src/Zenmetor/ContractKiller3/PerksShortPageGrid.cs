using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A clan member's personal contribution; shown only for a player in a clan.
	/// </summary>
	[RequireComponent(typeof(LabelLocalization))]
	public class PerksShortPageGrid : MonoBehaviour
	{
		public void Init()
		{
			gameObject.SetActive(false);
		}

		public void Init(IUserProfileData profileData, bool inClan)
		{
			gameObject.SetActive(inClan);
			GetComponent<LabelLocalization>().nonLocalizedText = UIUtil.ToShortString(profileData.GetPersonalContributionExp());
		}
	}
}
