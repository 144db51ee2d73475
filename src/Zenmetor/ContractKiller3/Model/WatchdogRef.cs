/*
 * Holds a single duration value for a watchdog record.
 */
namespace Zenmetor.ContractKiller3.Model
{
  public class WatchdogRef : EntityRef
  {
    public float duration;
  }
}
