/*
 * Lists mystery box ids for a free spin. CacheReference only stores the reference, and Refresh
 * does nothing.
 */
using System.Collections.Generic;
namespace Zenmetor.ContractKiller3.Model
{
  public class MysteryBoxFreeSpinRef : EntityRef, IAlwaysAddableRef, ICountableRef, IOverridableRef
  {
    public List<string> mystery_box_id;

    public virtual void Refresh()
    {
    }

    public override void CacheReference(IReference iReference)
    {
      reference = iReference;
    }
  }
}
