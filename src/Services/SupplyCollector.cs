namespace Services
{
	/// <summary>
	/// The supply vault: the most of the vault currency that it holds, from the catalogue's
	/// "max_vault_for_supply".
	/// </summary>
	public class SupplyCollector : Service
	{
		public long maxVaultForSupply
		{
			get { return Env.play.reference.GetCommonValue("max_vault_for_supply", 0L); }
		}
	}
}
