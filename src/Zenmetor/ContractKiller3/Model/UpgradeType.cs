namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// The parameter an upgrade raises: weapon parameters, then base parameters. The data names
	/// them.
	/// </summary>
	public enum UpgradeType
	{
		weapon_parameter_robot_shield_damage,
		weapon_parameter_robot_shield_critical_chance,
		weapon_parameter_robot_shield_critical_damage,
		weapon_parameter_robot_shield_distortion,
		weapon_parameter_robot_shield_bleed_through,
		weapon_parameter_evolution_tier,
		base_parameter_tier,
		base_parameter_player_health
	}
}
