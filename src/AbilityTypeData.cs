/*
 * Holds crafting and display data for one ability type. Crafting costs are stored per tier in
 * CraftingMaterialCostsByTier, where tier N is at index N-1, and an ability counts as craftable
 * only while that array exists. Setup fills the tiers in ascending order so that each tier can
 * inherit flagged materials from the one below it. The query methods turn an entity, chunk or
 * continent into a Continent and ask it for the highest unlocked tier. When there is no continent
 * or account, they fall back to tier 1, or to "known" and "unlocked".
 */
using System.Collections.Generic;
using UnityEngine;

public partial class AbilityTypeData
{
  public AbilityType RawType;

  public bool CanBeCrafted
  {
    get
    {
      return CraftingMaterialCostsByTier != null;
    }
  }

  /// <summary>
  /// Tier 1 is free when the ability is craftable but tier 1 has no cost list or an empty one.
  /// Passing null to SetCraftingCostsForSingleTier leaves tier 1 null, which gives this case.
  /// </summary>
  public bool IsTier1UnlockedForFree
  {
    get
    {
      if (CraftingMaterialCostsByTier == null)
        return false;
      List<MaterialTypeData> tier1Costs = GetCraftingCostsForTier(1);
      return tier1Costs == null || tier1Costs.Count == 0;
    }
  }

  /// <summary>
  /// Always allocates the array, even for null input, so the ability becomes craftable with exactly
  /// one tier.
  /// </summary>
  public void SetCraftingCostsForSingleTier(params MaterialType[] Materials)
  {
    CraftingMaterialCostsByTier = new List<MaterialTypeData>[1];
    if (Materials == null)
      return;
    this.SetCraftingCostsInner(Materials, 1);
  }

  /// <summary>
  /// The CraftingMaterialCostsByTier array must already be allocated with at least ForTier slots,
  /// or the assignment throws. Lower tiers must be set first, or nothing is inherited from them.
  /// Any previous list for this tier is replaced.
  /// </summary>
  public void SetCraftingCostsInner(MaterialType[] AddedMaterials, int ForTier)
  {
    int tierIndex = ForTier - 1;
    this.CraftingMaterialCostsByTier[tierIndex] = new List<MaterialTypeData>();
    List<MaterialTypeData> list = this.CraftingMaterialCostsByTier[tierIndex];
    // Only the tier directly below is scanned; it already holds the flagged materials inherited
    // from the tiers beneath it, so each flagged material appears once.
    for (int lowerTierIndex = System.Math.Max(0, tierIndex - 1); lowerTierIndex < tierIndex; ++lowerTierIndex)
    {
      if (this.CraftingMaterialCostsByTier[lowerTierIndex] != null)
      {
        List<MaterialTypeData> tierCostsOneLess = this.CraftingMaterialCostsByTier[lowerTierIndex];
        for (int costIndex = 0; costIndex < tierCostsOneLess.Count; ++costIndex)
        {
          MaterialTypeData materialTypeData = tierCostsOneLess[costIndex];
          if (materialTypeData.IsAutomaticallyCopiedToHigherCraftingTiers)
            list.Add(materialTypeData);
        }
      }
    }
    if (AddedMaterials != null)
    {
      for (int materialIndex = 0; materialIndex < AddedMaterials.Length; ++materialIndex)
      {
        MaterialTypeData materialTypeData = MaterialTypeData.Lookup[(int) AddedMaterials[materialIndex]];
        if (materialTypeData.IsUsedForSettlementCostsOnly)
          ZenmevelDebugging.TellTheDeveloper("IsUsedForSettlementCostsOnly is set on material " + materialTypeData.Type + " that is used for crafting " + this.RawType);
        // This sets a flag on the shared lookup entry for the material, not on a copy local to
        // this ability.
        materialTypeData.IsUsedForCrafting = true;
        if (materialTypeData.MustBeUnlockedBy == UnlockConditionType.ImpossibleToUnlock)
          ZenmevelDebugging.TellTheDeveloper("MustBeUnlockedBy not correctly set for " + materialTypeData.Type + " that is used by " + this.RawType);
        list.Add(materialTypeData);
      }
    }
    // Tiers 2 through 5 each add their matching orb; tier 1 and tiers above 5 add none.
    switch (ForTier)
    {
      case 2:
        list.Add(MaterialTypeData.Lookup[(int)MaterialType.Tier2Orb]);
        break;
      case 3:
        list.Add(MaterialTypeData.Lookup[(int)MaterialType.Tier3Orb]);
        break;
      case 4:
        list.Add(MaterialTypeData.Lookup[(int)MaterialType.Tier4Orb]);
        break;
      case 5:
        list.Add(MaterialTypeData.Lookup[(int)MaterialType.Tier5Orb]);
        break;
    }
    // The order is by SortIndex, so the position of a material in the result does not depend on
    // whether it was inherited, added or an orb.
    list.Sort((t1, t2) => t1.SortIndex.CompareTo(t2.SortIndex));
  }

  /// <summary>
  /// Tiers are filled as 1, 2, 3 and so on, which meets the order that inheritance in
  /// SetCraftingCostsInner relies on. The highest tier equals MaterialsByTier.Length.
  /// </summary>
  public void SetCraftingCostsAccordingToTier(MaterialType[][] MaterialsByTier)
  {
    this.CraftingMaterialCostsByTier = new List<MaterialTypeData>[MaterialsByTier.Length];
    for (int index = 0; index < MaterialsByTier.Length; ++index)
      this.SetCraftingCostsInner(MaterialsByTier[index], index + 1);
  }

  /// <summary>
  /// Returns null for a non-craftable ability, for a tier outside 1..Length, or for a tier whose
  /// list was never set.
  /// </summary>
  public List<MaterialTypeData> GetCraftingCostsForTier(int Tier)
  {
    if (this.CraftingMaterialCostsByTier == null)
      return null;
    int index = Tier - 1;
    if (index < 0 || index >= this.CraftingMaterialCostsByTier.Length)
      return null;
    else
      return this.CraftingMaterialCostsByTier[index];
  }

  /// <summary>
  /// Any element not listed, including none, gets a transparent outline.
  /// </summary>
  public Color GetSoftOutlineColorByElement()
  {
    switch (this.Element)
    {
      case MagicElement.RedFire:
        return ColorMath.DarkOrange;
      case MagicElement.PurpleEntropy:
        return ColorMath.Purple;
      case MagicElement.BlueWater:
        return ColorMath.Blue;
      case MagicElement.GreenEarth:
        return ColorMath.Green;
      case MagicElement.YellowAir:
        return ColorMath.YellowPlain;
      case MagicElement.WhiteLight:
        return ColorMath.LightCyan;
      default:
        return ColorMath.Transparent;
    }
  }

  /// <summary>
  /// Returns a bracketed hex color tag to put in front of text. Unlisted elements get an empty
  /// string, so prefixing leaves the text unchanged.
  /// </summary>
  public string GetAbilityElementColor()
  {
    switch (this.Element)
    {
      case MagicElement.RedFire:
        return "[#ff6666]";
      case MagicElement.GreenEarth:
        return "[#82ff66]";
      case MagicElement.BlueWater:
        return "[#6682ff]";
      case MagicElement.YellowAir:
        return "[#fffc66]";
      case MagicElement.WhiteLight:
        return "[#b5fdff]";
      case MagicElement.PurpleEntropy:
        return "[#db66ff]";
      default:
        return "";
    }
  }

  /// <summary>
  /// The tier is clamped into 1..highest before it is added to the name. With 3 tiers, ForTier 5
  /// gives "Name 3" and ForTier 0 gives "Name 1". Single-tier abilities get no number at all.
  /// </summary>
  public string GetAbilityName(int ForTier)
  {
    if (this.GetHighestPossibleTier() <= 1)
      return this.BaseAbilityName;
    if (ForTier < 1)
      ForTier = 1;
    if (ForTier > this.GetHighestPossibleTier())
      ForTier = this.GetHighestPossibleTier();
    return this.BaseAbilityName + " " + ForTier;
  }

  public string GetAbilityDescription()
  {
    switch (this.BaseType)
    {
      // The distance grows by 40 per tier from 300, so tier 3 gives 300 + 2*40 = 380. This value
      // fills placeholder {0} of the description.
      case AbilityType.StormDash:
        int tier = this.GetTierOnLocalClientContinent_NonSim();
        int dashDistance = 300 + (tier - 1) * 40;
        return string.Format(this.BaseAbilityDescription, dashDistance);
      case AbilityType.AirShield:
      case AbilityType.WaterShield:
      case AbilityType.FireShield:
      case AbilityType.EarthShield:
        // The strength for the entity the local player controls is formatted with thousands
        // separators and at most one decimal, so 1234.56 becomes "1,234.6".
        return string.Format(this.BaseAbilityDescription, this.GetEffectiveAttackStrengthForEntity(Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity, this.GetTierOnLocalClientContinent_NonSim()).ToString("#,##0.#"));
      default:
        return this.BaseAbilityDescription;
    }
  }

  /// <summary>
  /// A non-craftable ability always counts as known. A missing entity or account counts as not
  /// known.
  /// </summary>
  public bool GetIsAnyTierKnownOnContinent(GameEntity Entity)
  {
    if (!this.CanBeCrafted)
      return true;
    if (Entity == null)
      return false;
    PlayerAccount playerAccount = Entity.GetAssociatedPlayerAccount();
    if (playerAccount == null)
      return false;
    else
      return this.GetIsAnyTierKnownOnContinent(playerAccount, Entity.GetContinentIAmOnEvenIfNotInChunk());
  }

  public bool GetIsAnyTierKnownOnContinent(PlayerAccount ForPlayerAccount, Continent C)
  {
    if (!this.CanBeCrafted)
      return true;
    // A tier of 0 from the continent means nothing is unlocked. A null continent also gives false.
    if (C != null && C.GetHighestTierUnlockedForAbilityType(ForPlayerAccount, this.RawType, this.IsTier1UnlockedForFree) > 0)
      return true;
    else
      return false;
  }

  public bool GetAreAllTiersKnownOnContinent(GameEntity Entity)
  {
    if (Entity == null)
      return false;
    PlayerAccount playerAccount = Entity.GetAssociatedPlayerAccount();
    if (playerAccount == null)
      return false;
    return this.GetAreAllTiersKnownOnContinent(playerAccount, Entity.GetContinentIAmOnEvenIfNotInChunk());
  }

  public bool GetAreAllTiersKnownOnContinent(PlayerAccount ForPlayerAccount, Continent C)
  {
    // A non-craftable ability reports tier 1 and a highest tier of 1, so it counts as fully known
    // for any valid account.
    int possibleTier = this.GetHighestPossibleTier();
    return this.GetTierOnContinent(ForPlayerAccount, C) >= possibleTier;
  }

  public int GetHighestPossibleTier()
  {
    if (!this.CanBeCrafted)
      return 1;
    // The value equals the number of tier slots that were allocated, whether or not each slot
    // holds a list.
    return this.CraftingMaterialCostsByTier == null ? 1 : this.CraftingMaterialCostsByTier.Length;
  }

  public int GetTierOnContinent(GameEntity Entity)
  {
    if (!this.CanBeCrafted)
      return 1;
    if (Entity == null)
      return 1;
    PlayerAccount playerAccount = Entity.GetAssociatedPlayerAccount();
    if (playerAccount == null)
      return 1;
    return this.GetTierOnContinent(playerAccount, Entity.GetContinentIAmOnEvenIfNotInChunk());
  }

  public int GetTierOnContinent(PlayerAccount ForPlayerAccount, Chunk Chunk)
  {
    if (!this.CanBeCrafted)
      return 1;
    // The continent is reached through Chunk.Region.SuperRegion.Continent. Any missing link falls
    // back to tier 1.
    if (Chunk == null || Chunk.Region == null || Chunk.Region.SuperRegion == null)
      return 1;
    if (ForPlayerAccount == null)
      return 1;
    return this.GetTierOnContinent(ForPlayerAccount, Chunk.Region.SuperRegion.Continent);
  }

  public int GetTierOnContinent(PlayerAccount ForPlayerAccount, Continent C)
  {
    if (!this.CanBeCrafted)
      return 1;
    if (C == null)
      return 1;
    return C.GetHighestTierUnlockedForAbilityType(ForPlayerAccount, this.RawType, this.IsTier1UnlockedForFree);
  }

  public int GetTierOnLocalClientContinent_NonSim()
  {
    // In a multiplayer server process, or while the run is at GameStart, this returns 1 without
    // touching the local player account.
    if (Game.Instance.ProcessMode == ProcessMode.MultiplayerServer)
      return 1;
    if (Game.Instance.RunStatus == RunStatus.GameStart)
      return 1;
    return this.GetTierOnContinent(Game.Instance.LocalPlayerAccount, Game.Instance.LocalPlayerAccount.GetLocalContinentEvenIfNotInChunk());
  }

  public bool GetHasPrerequisiteBeenUnlockedOnContinent(GameEntity Entity)
  {
    // Entity-based checks count as unlocked when there is no entity to check.
    if (!this.CanBeCrafted)
      return true;
    if (Entity == null)
      return true;
    PlayerAccount ForPlayerAccount = Entity.GetAssociatedPlayerAccount();
    return this.GetHasPrerequisiteBeenUnlockedOnContinent(ForPlayerAccount, Entity.GetContinentIAmOnEvenIfNotInChunk());
  }

  public bool GetHasPrerequisiteBeenUnlockedOnContinent(PlayerAccount ForPlayerAccount, Chunk Chunk)
  {
    if (!this.CanBeCrafted)
      return true;
    if (Chunk == null || Chunk.Region == null || Chunk.Region.SuperRegion == null)
      return true;
    return this.GetHasPrerequisiteBeenUnlockedOnContinent(ForPlayerAccount, Chunk.Region.SuperRegion.Continent);
  }

  public bool GetHasPrerequisiteBeenUnlockedOnContinent(PlayerAccount ForPlayerAccount, Continent C)
  {
    if (!this.CanBeCrafted)
      return true;
    // The prerequisite uses its own tier-1-free rule, not this ability's rule. For example, if
    // CraftingPrerequisiteTier is 2 and the player has tier 1 of the prerequisite, the result is
    // false.
    if (C == null || this.CraftingPrerequsite == AbilityType.None)
      return true;
    else
      return C.GetHighestTierUnlockedForAbilityType(ForPlayerAccount, this.CraftingPrerequsite, AbilityTypeData.Lookup[(int)this.CraftingPrerequsite].IsTier1UnlockedForFree) >= this.CraftingPrerequisiteTier;
  }

  /// <summary>
  /// Like GetTierOnLocalClientContinent_NonSim, this skips the local account in a server process or
  /// at GameStart, but here it answers true.
  /// </summary>
  public bool GetHasPrerequisiteBeenUnlockedOnContinent_NonSim()
  {
    if (Game.Instance.ProcessMode == ProcessMode.MultiplayerServer)
      return true;
    if (Game.Instance.RunStatus == RunStatus.GameStart)
      return true;
    return this.GetHasPrerequisiteBeenUnlockedOnContinent(Game.Instance.LocalPlayerAccount, Game.Instance.LocalPlayerAccount.GetLocalContinentEvenIfNotInChunk());
  }
}
