namespace Zenmetor.ContractKiller3.Model
{
    /// <summary>
    /// Ref to energy object
    /// </summary>
    public class EnergyRef : EntityRef, IAlwaysAddableRef, ICountableRef
    {
        /// <summary>
        /// Amount of energy one unit restores.
        /// </summary>
        public int restored_energy_count;
    }
}
