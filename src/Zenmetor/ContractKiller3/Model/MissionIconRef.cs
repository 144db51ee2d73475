/*
 * Links a mission type and elite flag to an icon prefab path.
 */
namespace Zenmetor.ContractKiller3.Model
{
	public class MissionIconRef : EntityRef
	{
		public string prefab_path;
		public MissionType mission_type;
		public bool elite;
	}

}
