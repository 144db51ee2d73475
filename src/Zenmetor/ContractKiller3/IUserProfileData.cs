using System.Collections.Generic;
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// What a player's profile shows: the equipped weapons with their powers, the base, the body
	/// skin, the support drone and traps. The local player's comes from the game state,
	/// another player's from the server's getPlayerStats reply.
	/// </summary>
	public interface IUserProfileData
	{
		IEnumerable<string> GetEquippedWeaponsIds();
		long GetEquippedWeaponPower(string equippedWeaponId);
		long GetEquippedWeaponEvolvePower(string equippedWeaponId);
		bool IsEquippedWeaponEvolved(string equippedWeaponId);
		UpgradesData GetBaseUpgrades();
		string GetBaseUnitSetId();
		string GetBaseRoomSetId();
		string GetEquippedBodySkinId();
		SupportDroneData64 GetDroneData();
		bool GetBan();
		long GetPersonalContributionExp();
		int GetTrapLevel(string trapId);
	}
}
