/*
 * Holds one evolve level's item count and two prices with their currencies. Each getter returns
 * the reference's override for this id when present, otherwise the field.
 */
namespace Zenmetor.ContractKiller3.Model
{
  public class EvolveRef : EntityRef, IOverridableRef
  {
    public int level;
    public int itemsCount;

    public string mainPriceCurrency;
    public string secondaryPriceCurrency;
    public long mainPrice;

    public long secondaryPrice;

    /// <summary>
    /// Override keys come from nameof, so renaming a field also changes the key its overrides must
    /// use.
    /// </summary>
    public string GetMainPriceCurrency()
    {
      return GetOverrideOrDefault(nameof(mainPriceCurrency), mainPriceCurrency);
    }

    public string GetSecondaryPriceCurrency()
    {
      return GetOverrideOrDefault(nameof(secondaryPriceCurrency), secondaryPriceCurrency);
    }
    public long GetMainPrice()
    {
      return GetOverrideOrDefault(nameof(mainPrice), mainPrice);
    }
    public long GetSecondaryPrice()
    {
      return GetOverrideOrDefault(nameof(secondaryPrice), secondaryPrice);
    }
    public int Get_itemsCount()
    {
      return GetOverrideOrDefault(nameof(itemsCount), itemsCount);
    }

    public void Refresh()
    {
    }
  }
}
