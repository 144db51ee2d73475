namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The player camera's views: from the hip, or zoomed through the scope.
	/// </summary>
	public enum ViewType
	{
		FirstPerson,
		FirstPersonZooming
	}
}
