/*
 * Describes one store item: what it sells, its category, amounts, prices in two currencies, level
 * and clan locks, badges, icons, packs and visibility. Most fields have a Get_ or Get method that
 * asks the reference for an override stored under this id and the field name, and falls back to
 * the field. Reads meant to honour overrides must therefore go through those methods. Refresh
 * needs the reference set by CacheReference. It resolves the sold entity, the optional craft
 * recipe and the visibility enum from the getters, and registers this item with the sold entity
 * when that entity is a weapon upgrade.
 */
using System;
using System.Collections.Generic;
using Zenmetor.StringInterning;
using JetBrains.Annotations;
namespace Zenmetor.ContractKiller3.Model
{
  public class StoreItemRef : SegmentatedEntityRef, ILocRef, IMultiplePacksRef, IOverridableRef, IStoreItemPriceInfoProvider
  {
    public bool disable_auto_sorting;
    public InternedString item_id;
    public InternedString category_id;
    public int order;
    public int amount;

    /// <summary>
    /// Starts at -1; no code in this class assigns it.
    /// </summary>
    public int inventoryIndex = -1;

    [LocalizableField]
    public string lid_amounts;

    [LocalizableField]
    public string lid_info;

    [LocalizableField]
    public string lid_badge_text;
    [LocalizableField]
    public string lid_category_badge_text;
    public string badge_color;
    public string badge_text_color;
    public string category_badge_color;
    public string category_badge_text_color;
    [LocalizableField]
    public string lid_store_badge_text;
    [LocalizableField]
    public string lid_craft_badge_text;
    [LocalizableField]
    public string lid_box_badge_text;
    public int sale_order;
    public int sale_percent;
    public int clan_level_lock;
    public string mainPriceCurrency;
    public string secondaryPriceCurrency;
    /// <summary>
    /// Raw prices paired with the two currency strings; Refresh clears the secondary currency when
    /// secondaryPrice is 0.
    /// </summary>
    public long mainPrice;
    public long secondaryPrice;
    public long newMainPrice;
    public long newSecondaryPrice;
    public int levelLock;
    public int requiredClanLevel;
    public int secondaryPriceClanLevelLock;
    public string icon_large_path;
    public string icon_small_path;

    public bool hidden;
    public bool redirect_enabled;
    public bool redirect_to_campaign;
    public bool coming_soon;
    public string locked_by_chapter;
    public int timer;
    public InternedString recipe_id;
    public int priority;
    public string visibility;
    /// <summary>
    /// Derived by Refresh from visibility, so a direct write is replaced the next time Refresh
    /// runs.
    /// </summary>
    public StoreItemVisibilityType visibilityType;
    public string iap_id;

    /// <summary>
    /// Override keys come from nameof, so renaming a field also renames its key, and overrides
    /// stored under the old name stop applying.
    /// </summary>
    public InternedString Get_item_id()
    {
      return GetOverrideOrDefault(nameof(item_id), item_id);
    }

    public InternedString Get_category_id()
    {
      return GetOverrideOrDefault(nameof(category_id), category_id);
    }
    public int Get_order()
    {
      return GetOverrideOrDefault(nameof(order), order);
    }
    public int Get_amount()
    {
      return GetOverrideOrDefault(nameof(amount), amount);
    }

    /// <summary>
    /// Localization key exposed as a property; Get_lid below applies any override.
    /// </summary>
    [LocalizableField]
    public string lid { get; set; }

    public string Get_lid()
    {
      return GetOverrideOrDefault(nameof(lid), lid);
    }

    public string Get_lid_amounts()
    {
      return GetOverrideOrDefault(nameof(lid_amounts), lid_amounts);
    }

    public string Get_lid_info()
    {
      return GetOverrideOrDefault(nameof(lid_info), lid_info);
    }

    public string Get_lid_badge_text()
    {
      return GetOverrideOrDefault(nameof(lid_badge_text), lid_badge_text);
    }

    public string Get_lid_category_badge_text()
    {
      return GetOverrideOrDefault(nameof(lid_category_badge_text), lid_category_badge_text);
    }

	  /// <summary>
	  /// Color strings are returned as stored; nothing here parses them.
	  /// </summary>
	  public string Get_badge_color()
	  {
		  return GetOverrideOrDefault(nameof(badge_color), badge_color);
	  }

	  public string Get_badge_text_color()
	  {
		  return GetOverrideOrDefault(nameof(badge_text_color), badge_text_color);
	  }

	  public string Get_category_badge_color()
	  {
		  return GetOverrideOrDefault(nameof(category_badge_color), category_badge_color);
	  }

	  public string Get_category_badge_text_color()
	  {
		  return GetOverrideOrDefault(nameof(category_badge_text_color), category_badge_text_color);
	  }

    public string Get_lid_store_badge_text()
    {
      return GetOverrideOrDefault(nameof(lid_store_badge_text), lid_store_badge_text);
    }

    public string Get_lid_craft_badge_text()
    {
      return GetOverrideOrDefault(nameof(lid_craft_badge_text), lid_craft_badge_text);
    }

    public string Get_lid_box_badge_text()
    {
      return GetOverrideOrDefault(nameof(lid_box_badge_text), lid_box_badge_text);
    }

    public int Get_sale_order()
    {
      return GetOverrideOrDefault(nameof(sale_order), sale_order);
    }
    public int Get_sale_percent()
    {
      return GetOverrideOrDefault(nameof(sale_percent), sale_percent);
    }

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

    /// <summary>
    /// The new prices have their own override keys, separate from the main and secondary prices.
    /// </summary>
    public long GetNewMainPrice()
    {
      return GetOverrideOrDefault(nameof(newMainPrice), newMainPrice);
    }

    public long GetNewSecondaryPrice()
    {
      return GetOverrideOrDefault(nameof(newSecondaryPrice), newSecondaryPrice);
    }

    public int GetLevelLock()
    {
      return GetOverrideOrDefault(nameof(levelLock), levelLock);
    }

    public int GetRequiredClanLevel()
    {
      return GetOverrideOrDefault(nameof(requiredClanLevel), requiredClanLevel);
    }

    public int GetSecondaryPriceClanLevelLock()
    {
      return GetOverrideOrDefault(nameof(secondaryPriceClanLevelLock), secondaryPriceClanLevelLock);
    }

    public string Get_icon_large_path()
    {
      return GetOverrideOrDefault(nameof(icon_large_path), icon_large_path);
    }

    public string Get_icon_small_path()
    {
      return GetOverrideOrDefault(nameof(icon_small_path), icon_small_path);
    }

    /// <summary>
    /// Packs have no override getter and are read as set.
    /// </summary>
    public List<InternedString> pack_id { get; set; }

    public InternedString icon_pack_id { get; set; }
    /// <summary>
    /// Unlike pack_id, the icon pack id can be overridden per id.
    /// </summary>
    public InternedString Get_icon_pack_id()
    {
      return GetOverrideOrDefault(nameof(icon_pack_id), icon_pack_id);
    }

    public bool Get_hidden()
    {
      return GetOverrideOrDefault(nameof(hidden), hidden);
    }

    public bool Get_redirect_enabled()
    {
      return GetOverrideOrDefault(nameof(redirect_enabled), redirect_enabled);
    }

    public bool Get_redirect_to_campaign()
    {
      return GetOverrideOrDefault(nameof(redirect_to_campaign), redirect_to_campaign);
    }

    public bool Get_coming_soon()
    {
      return GetOverrideOrDefault(nameof(coming_soon), coming_soon);
    }

    public string Get_locked_by_chapter()
    {
      return GetOverrideOrDefault(nameof(locked_by_chapter), locked_by_chapter);
    }

    public int Get_timer()
    {
      return GetOverrideOrDefault(nameof(timer), timer);
    }

    public InternedString Get_recipe_id()
    {
      return GetOverrideOrDefault(nameof(recipe_id), recipe_id);
    }

    public int Get_priority()
    {
      return GetOverrideOrDefault(nameof(priority), priority);
    }

    public string Get_visibility()
    {
      return GetOverrideOrDefault(nameof(visibility), visibility);
    }

    public string Get_iap_id()
    {
      return GetOverrideOrDefault(nameof(iap_id), iap_id);
    }

    /// <summary>
    /// Must run after CacheReference, since every getter and lookup here goes through reference;
    /// running it again picks up changed overrides.
    /// </summary>
    public override void Refresh()
    {
      // Checks the raw field, not GetSecondaryPrice, so an override that changes the price does
      // not affect this step. An override of the currency still wins through
      // GetSecondaryPriceCurrency.
      if (secondaryPrice == 0)
      {
        secondaryPriceCurrency = null;
      }

      base.Refresh();

      var itemId = Get_item_id();
      // Looks up the sold entity by the possibly overridden item_id, as a plain EntityRef whatever
      // its concrete type.
      item = reference.Get<EntityRef>(itemId);
	  // Each Refresh call repeats this registration, so AddUpgradeStoreItem receives the same
	  // store item again on every refresh.
	  var weaponUpgradeEntityRef = item as WeaponUpgradeEntityRef;
	  if (weaponUpgradeEntityRef != null)
	  {
		  weaponUpgradeEntityRef.AddUpgradeStoreItem(this);
	  }
	  // An empty or missing recipe id leaves craftRecipe null without a lookup.
	  var recipeId = (string) Get_recipe_id();
      craftRecipe = string.IsNullOrEmpty(recipeId) ? null : reference.Get<CraftRecipeRef>(recipeId);

      // Enum.Parse is case sensitive and throws for text that names no StoreItemVisibilityType
      // member. Null or empty gives ALWAYS, for example when the visibility field is unset and has
      // no override.
      var visibility = Get_visibility();
      if (!string.IsNullOrEmpty(visibility))
      {
        visibilityType = (StoreItemVisibilityType)Enum.Parse(typeof (StoreItemVisibilityType), visibility);
      }
      else
      {
        visibilityType = StoreItemVisibilityType.ALWAYS;
      }
    }

    /// <summary>
    /// craftRecipe and item are set only by Refresh and stay null until it first runs.
    /// </summary>
    public CraftRecipeRef craftRecipe { get; private set; }

    public EntityRef item { get; private set; }
  }
}
