/*
 * Holds one ability record: its type, numeric values, localization key and two prefab paths.
 */
using System.Collections.Generic;
namespace Zenmetor.ContractKiller3.Model
{
  public class AbilityRef : EntityRef
  {
    public AbilityType type;
    public List<float> values;

    [LocalizableField]
    public string lid;
    public string prefab;
    public string affectedPrefab;
  }
}
