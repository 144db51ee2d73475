/*
 * Data record that links an entry to a chapter id.
 */
using Zenmetor.StringInterning;
namespace Zenmetor.ContractKiller3.Model
{
  public class EarlyUnlockItemRef : EntityRef
  {
    public InternedString chapter_id { get; set; }
  }
}
