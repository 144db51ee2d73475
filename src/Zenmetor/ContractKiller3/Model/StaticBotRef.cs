/*
 * A bot entry that carries only a name and has no loading logic.
 */
namespace Zenmetor.ContractKiller3.Model
{
    public class StaticBotRef : EntityRef
    {
        public string name;
    }
}
