namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// What a mission asks of the player; the data names it.
	/// </summary>
	public enum ObjectiveType
	{
		KillAll,
		PlantBomb,
		DestroyObject,
		KillBoss,
		KillBossOnly,
		KillMinionsThenBoss,
		KillBossThenMinions,
		KillBossWithHeadshot,
	}
}
