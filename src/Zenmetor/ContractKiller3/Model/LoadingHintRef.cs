/*
 * Holds a loading hint with a weight and mission filters, and parses mission_objective into an
 * enum when the reference is cached.
 */
using System;

namespace Zenmetor.ContractKiller3.Model
{
	public class LoadingHintRef : EntityRef
	{
	  [LocalizableField]
    public string lid_hint;

    public float weight;

    public LoadingHintMissionType mission_type;

    public LoadingHintMissionDistanceType mission_distance_type;

    public string mission_objective;
    public ObjectiveType? mission_objective_parsed { get; private set; }

    public override void CacheReference(IReference reference)
    {
      base.CacheReference(reference);

      // Null or empty text gives null. Text naming no ObjectiveType member makes the
      // case-sensitive Enum.Parse throw.
      mission_objective_parsed = string.IsNullOrEmpty(mission_objective) 
                                ? default(ObjectiveType?) 
                                : (ObjectiveType)Enum.Parse(typeof(ObjectiveType), mission_objective);
    }
	}
}
