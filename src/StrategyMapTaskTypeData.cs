/*
 * Builds one type-data entry per strategy map task type, holding its menu visibility, localized
 * name and material costs. It also checks and carries out queued strategy orders. Initialize fills
 * Lookup once, and ExecuteStrategyGameOrder indexes it. Execution first resolves the ordering
 * settlement's region, settlement and city data for the types that need them, then checks the
 * target region, then applies the effect. Each check also fails when a Result produced by another
 * process already records that same failure. A process applying that result therefore stops where
 * the producer stopped even if its own state would pass, and a return of Unknown means no failure.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Type data for the tasks that can be ordered on the strategy map, with their base costs.
/// Also used by the city management screens.
/// </summary>
public class StrategyMapTaskTypeData
{
    /// <summary>
    /// Indexed by the task type's int value; entries stay null until Initialize runs.
    /// </summary>
    public static StrategyMapTaskTypeData[] Lookup = new StrategyMapTaskTypeData[(int)StrategyMapTaskType.Length];

    public StrategyMapTaskType Type;
    public string Name;
    /// <summary>
    /// True unless the constructor clears it for None, Length or EndTurn.
    /// </summary>
    public bool ShouldBeShownOnTasksMenu = true;
    public readonly List<StrategyMapTaskTypeBaseCostEntry> BaseCostEntries = new List<StrategyMapTaskTypeBaseCostEntry>();

    private static bool HasInitialized = false;

    /// <summary>
    /// Every enum value needs a case here, or construction throws. The name is looked up under
    /// "StrategyMapTaskType_Name_" plus the enum name, except for None and Length.
    /// </summary>
    public StrategyMapTaskTypeData(StrategyMapTaskType Type)
    {
        this.Type = Type;
        bool ShouldBeNameInLanguageTables = true;

        switch (this.Type)
        {
            case StrategyMapTaskType.None:                      ShouldBeNameInLanguageTables = false; ShouldBeShownOnTasksMenu = false; break;
            case StrategyMapTaskType.Length:                    ShouldBeNameInLanguageTables = false; ShouldBeShownOnTasksMenu = false; break;

            case StrategyMapTaskType.ExploreRegion:             BaseCostEntries.Add(StrategyMapTaskTypeBaseCostEntry.Create(MaterialType.ConsciousnessShardYellow, 5)); break;
            case StrategyMapTaskType.BuildWindShelter:          break;
            case StrategyMapTaskType.MigrateLonerNPC:           break;
            case StrategyMapTaskType.PayOffBandits:             break;

            case StrategyMapTaskType.EndTurn:
                ShouldBeShownOnTasksMenu = false;
                BaseCostEntries.Add(StrategyMapTaskTypeBaseCostEntry.Create(MaterialType.ConsciousnessShardBlue, 10));
                break;

            case StrategyMapTaskType.LinkNode:
                BaseCostEntries.Add(StrategyMapTaskTypeBaseCostEntry.Create(MaterialType.ConsciousnessShardYellow, 50));
                BaseCostEntries.Add(StrategyMapTaskTypeBaseCostEntry.Create(MaterialType.ConsciousnessShardWhite, 50));
                BaseCostEntries.Add(StrategyMapTaskTypeBaseCostEntry.Create(MaterialType.ConsciousnessShardBlue, 50));
                break;

            case StrategyMapTaskType.UnlinkNode:
                BaseCostEntries.Add(StrategyMapTaskTypeBaseCostEntry.Create(MaterialType.ConsciousnessShardPurple, 50));
                break;

            case StrategyMapTaskType.DestroyPylon:
                BaseCostEntries.Add(StrategyMapTaskTypeBaseCostEntry.Create(MaterialType.ConsciousnessShardRed, 200));
                break;

            default: throw new Exception("StrategyMapTaskTypeData.ctor: no switch case defined for StrategyMapTaskType '" + this.Type.ToString() + "'!");
        }

        if (ShouldBeNameInLanguageTables)
            this.Name = Language.Current.GetValue("StrategyMapTaskType_Name_" + this.Type.ToString());
    }

    public static void Initialize()
    {
        // The flag makes repeated calls no-ops, so Lookup entries are built only once.
        if (HasInitialized) return;
        HasInitialized = true;
        // Builds entries for None through the value just below Length, one per Lookup index.
        for (StrategyMapTaskType Type = StrategyMapTaskType.None; Type < StrategyMapTaskType.Length; Type++)
            Lookup[(int)Type] = new StrategyMapTaskTypeData(Type);
    }

    /// <summary>
    /// Returns the quantity of the first entry for that material, or 0 when there is none. Example:
    /// LinkNode with ConsciousnessShardBlue gives 50, and UnlinkNode with it gives 0.
    /// </summary>
    public int GetAmountOfTypeRequired(MaterialType ResourceType)
    {
        StrategyMapTaskTypeBaseCostEntry CostEntry;
        for (int i = 0; i < this.BaseCostEntries.Count; i++)
        {
            CostEntry = this.BaseCostEntries[i];
            if (CostEntry.MaterialType == ResourceType) return CostEntry.Quantity;
        }
        return 0;
    }

    /// <summary>
    /// Passes a null Result so only the local state checks apply. The enum name is used as the
    /// language key, and null means no problem.
    /// </summary>
    public string GetCannotPerformOnErrorMessageString(CityManagementSubData CityData, Region Region)
    {
        AbilityUseResultType Type = this.GetCannotPerformOnErrorMessageResultType(CityData, Region, null);
        if (Type != AbilityUseResultType.Unknown)
            return Language.Current.GetValue(Type.ToString());
        else return null;
    }

    /// <summary>
    /// Region is dereferenced for BuildWindShelter, DestroyPylon and MigrateLonerNPC, so it must be
    /// non-null for those types.
    /// </summary>
    public AbilityUseResultType GetCannotPerformOnErrorMessageResultType(CityManagementSubData CityData, Region Region, AbilityUseResult Result)
    {
        switch (this.Type)
        {
            case StrategyMapTaskType.ExploreRegion:
                // ExploreRegion has no local check and fails only when a foreign result already
                // reports the region as scouted.
                if (Result != null && !Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.StrategyMap_ThatRegionHasAlreadyBeenScouted) return AbilityUseResultType.StrategyMap_ThatRegionHasAlreadyBeenScouted;
                break;
            case StrategyMapTaskType.BuildWindShelter:
                if (Region.GetHasAnyWindShelterOutpostOrSettlement())
                    return AbilityUseResultType.StrategyMap_ThatRegionAlreadyHasAWindShelter;
                if (Result != null && !Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.StrategyMap_ThatRegionAlreadyHasAWindShelter) return AbilityUseResultType.StrategyMap_ThatRegionAlreadyHasAWindShelter;
                break;
            case StrategyMapTaskType.LinkNode:
                break;
            case StrategyMapTaskType.UnlinkNode:
                break;
            case StrategyMapTaskType.DestroyPylon:
                MacrogameLocation PylonLocation = Region.FindFirstMacrogameLocationOfType(MacrogameLocationType.VortexPylon);
                if (PylonLocation == null)
                    return AbilityUseResultType.StrategyMap_ThatRegionDoesNotHaveAnyPylons;
                if (Result != null && !Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.StrategyMap_ThatRegionDoesNotHaveAnyPylons) return AbilityUseResultType.StrategyMap_ThatRegionDoesNotHaveAnyPylons;

                // Finding a pylon is not enough; one already destroyed is rejected with its own
                // code.
                if (PylonLocation.HasBeenDestroyed) return AbilityUseResultType.StrategyMap_ThatPylonHasAlreadyBeenDestroyed;
                if (Result != null && !Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.StrategyMap_ThatPylonHasAlreadyBeenDestroyed) return AbilityUseResultType.StrategyMap_ThatPylonHasAlreadyBeenDestroyed;
                break;
            case StrategyMapTaskType.MigrateLonerNPC:
                NPCStateDescriptor NPC = Region.GetRescuableNPCOrNull();
                if (NPC == null)
                    return AbilityUseResultType.StrategyMap_ThereAreNoCharactersInThatRegionToMigrate;
                if (Result != null && !Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.StrategyMap_ThereAreNoCharactersInThatRegionToMigrate) return AbilityUseResultType.StrategyMap_ThereAreNoCharactersInThatRegionToMigrate;
                break;
            case StrategyMapTaskType.PayOffBandits:
                break;
        }
        return AbilityUseResultType.Unknown;
    }

    /// <summary>
    /// Dispatches to the entry for the queued task type, which requires Initialize to have run.
    /// </summary>
    public static AbilityUseResultType ExecuteStrategyGameOrder(QueuedAbilityUse QueuedAbilityUse, AbilityUseResult Result)
    {
        return Lookup[(int)QueuedAbilityUse.StrategyOrderTaskType].ExecuteStrategyGameOrderInner(QueuedAbilityUse, Result);
    }

    /// <summary>
    /// Result is dereferenced without a null check on most paths, so callers pass a non-null one.
    /// </summary>
    private AbilityUseResultType ExecuteStrategyGameOrderInner(QueuedAbilityUse QueuedAbilityUse, AbilityUseResult Result)
    {
        Region SourceRegion = null;
        MacrogameLocation SourceLocation = null;
        CityManagementSubData CityData = null;
        // Only BuildWindShelter and MigrateLonerNPC skip the source lookup. Every other type,
        // EndTurn included, needs a source settlement region with a settlement and city data.
        switch (QueuedAbilityUse.StrategyOrderTaskType)
        {
            case StrategyMapTaskType.BuildWindShelter:
            case StrategyMapTaskType.MigrateLonerNPC:
                break;
            default:
                SourceRegion = World.Instance.GetRegionByPrimaryKeyID(QueuedAbilityUse.StrategyOrCityOrderSourceSettlementRegionID);
                if (SourceRegion == null) return AbilityUseResultType.FailedDueToNotBeingAbleToFindTargetRegion;
                if (!Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.FailedDueToNotBeingAbleToFindTargetRegion) return AbilityUseResultType.FailedDueToNotBeingAbleToFindTargetRegion;

                SourceLocation = SourceRegion.GetSettlement();
                if (SourceLocation == null) return AbilityUseResultType.FailedDueToTargetRegionHasNoSettlement;
                if (!Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.FailedDueToTargetRegionHasNoSettlement) return AbilityUseResultType.FailedDueToTargetRegionHasNoSettlement;

                CityData = SourceLocation.CitySubData;
                if (CityData == null) return AbilityUseResultType.FailedDueToSettlementHasNullCityData;
                if (!Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.FailedDueToSettlementHasNullCityData) return AbilityUseResultType.FailedDueToSettlementHasNullCityData;
                break;
        }

        switch (QueuedAbilityUse.StrategyOrderTaskType)
        {
            case StrategyMapTaskType.ExploreRegion:
            case StrategyMapTaskType.PayOffBandits:
            case StrategyMapTaskType.LinkNode:
            case StrategyMapTaskType.UnlinkNode:
            case StrategyMapTaskType.DestroyPylon:
                Region TargetRegion = World.Instance.FindRegionAtWorldMapLocation(QueuedAbilityUse.TargetPoint);
                // Reuses the shared checks with the live Result, so foreign failures recorded in
                // it are honoured here too.
                AbilityUseResultType Response = this.GetCannotPerformOnErrorMessageResultType(CityData, TargetRegion, Result);
                if (Response != AbilityUseResultType.Unknown) return Response;

                switch (QueuedAbilityUse.StrategyOrderTaskType)
                {
                    case StrategyMapTaskType.ExploreRegion:
                        break;
                    case StrategyMapTaskType.LinkNode:
                    case StrategyMapTaskType.UnlinkNode:
                        break;
                    case StrategyMapTaskType.DestroyPylon:
                        // Repeats the pylon lookup with a distinct failure code before destroying
                        // the pylon and marking the region for saving.
                        MacrogameLocation PylonLocation = TargetRegion.FindFirstMacrogameLocationOfType(MacrogameLocationType.VortexPylon);
                        if (PylonLocation == null) return AbilityUseResultType.FailedDueToTargetRegionHavingNoVortexPylon;
                        if (!Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.FailedDueToTargetRegionHavingNoVortexPylon) return AbilityUseResultType.FailedDueToTargetRegionHavingNoVortexPylon;
                        
                        PylonLocation.ProcessDestruction(Result);
                        TargetRegion.MarkRegionAsNeedingToBeSavedToDisk();
                        break;
                    case StrategyMapTaskType.PayOffBandits:
                        break;
                }
                break;
            // Moves a rescuable NPC from the target region to the settlement of that region's
            // continent.
            case StrategyMapTaskType.MigrateLonerNPC:
                TargetRegion = World.Instance.FindRegionAtWorldMapLocation(QueuedAbilityUse.TargetPoint);
                NPCStateDescriptor NPC = TargetRegion.GetRescuableNPCOrNull();
                if (NPC == null) return AbilityUseResultType.FailedDueToTargetRegionHavingNoRescuableNPC;
                if (!Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.FailedDueToTargetRegionHavingNoRescuableNPC) return AbilityUseResultType.FailedDueToTargetRegionHavingNoRescuableNPC;

                MacrogameLocation DestinationLocation = TargetRegion.SuperRegion.Continent.GetSettlement();
                Region RegionToDestinateToo = TargetRegion.SuperRegion.Continent.GetSettlementRegion();

                // This location type keeps the NPC eligible for settlement NPC lists until it is
                // loaded into a chunk.
                NPC.LocationType = NPCLocationType.WillMigrateToChunkOnNextLoad;
                NPC.SetRegionID(RegionToDestinateToo.RegionPrimaryKeyID);

                // Only the generating process picks the chunk. Others take it from Result, so
                // every process stores the same chunk ID.
                if (Result.IsBeingGeneratedByThisProcess)
                    Result.TransitioningToChunkID = RegionToDestinateToo.GetOutermostGroundLevelChunkID(true);
                NPC.ChunkID = Result.TransitioningToChunkID;

                // The resident ID is read from NPC.Entity, so it is added only when the entity is
                // set.
                if (NPC.Entity != null)
                    DestinationLocation.AddResidentNPCID(NPC.Entity.PrimaryKeyID);

                // Stamina is restored and harmful conditions removed, and the entity is detached
                // from any chunk it was in.
                if (NPC.Entity != null)
                {
                    //needs to have full stamina and its harmful conditions cleared
                    NPC.Entity.SetStaminaToTrueMax();
                    NPC.Entity.RemoveAnyHarmfulConditions();
                    if (NPC.Entity.CurrentChunk != null)
                        NPC.Entity.SetCurrentChunk(null, false, false);
                }

                //if this is a meta-unlock, then ping it!
                if (TargetRegion.TypeData.FromTimePeriod != TimePeriod.None)
                {
                    // The generating process performs the unlock through Result. Other processes
                    // instead apply the unlocks recorded in that result.
                    UnlockConditionTypeData Unlock = UnlockConditionTypeData.UnlocksByTimePeriod[(int)TargetRegion.TypeData.FromTimePeriod];
                    if (Unlock != null)
                    {
                        if (Result.IsBeingGeneratedByThisProcess)
                            Unlock.Unlock(Result);
                        else
                            UnlockConditionTypeData.ProcessUnlocksFromResult(Result);
                    }
                }

                // Flags the whole world for saving, since the NPC's region and the settlement's
                // residents changed.
                Game.Instance.NeedToSaveWorldToDisk = true;
                break;
            case StrategyMapTaskType.BuildWindShelter:
                // Repeats the wind-shelter check from GetCannotPerformOnErrorMessageResultType
                // before creating anything.
                TargetRegion = World.Instance.FindRegionAtWorldMapLocation(QueuedAbilityUse.TargetPoint);
                if (TargetRegion.GetHasAnyWindShelterOutpostOrSettlement())
                    return AbilityUseResultType.StrategyMap_ThatRegionAlreadyHasAWindShelter;
                if (Result != null && !Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.StrategyMap_ThatRegionAlreadyHasAWindShelter) return AbilityUseResultType.StrategyMap_ThatRegionAlreadyHasAWindShelter;

                MacrogameLocation NewLocation;
                // The generator creates the location and records it in Result. Others take the
                // next recorded one, so all processes add the same location in the same order.
                if (Result.IsBeingGeneratedByThisProcess)
                {
                    NewLocation = MacrogameLocation.CreateBrandNew(MacrogameLocationType.HumanUsableSite);
                    NewLocation.HumanSiteType = HumanSiteType.WindShelter;
                    Result.AddNewlyCreatedMacrogameLocation(NewLocation);
                }
                else
                {
                    NewLocation = Result.GetNextNewlyCreatedMacrogameLocation();
                }
                TargetRegion.AddMacrogameLocation(NewLocation);
                // Roads are set after the shelter is added to the region, and the region is then
                // marked for saving.
                TargetRegion.SetRoadsFromWindShelter();
                TargetRegion.MarkRegionAsNeedingToBeSavedToDisk();
                break;
            case StrategyMapTaskType.EndTurn:
                break;
        }

        // Unknown signals success to the caller, as in the check method.
        return AbilityUseResultType.Unknown;
    }
}

/// <summary>
/// One material and quantity pair in a task type's base cost.
/// </summary>
public struct StrategyMapTaskTypeBaseCostEntry
{
    public MaterialType MaterialType;
    public int Quantity;

    public static StrategyMapTaskTypeBaseCostEntry Create(MaterialType MaterialType, int Quantity)
    {
        StrategyMapTaskTypeBaseCostEntry ToReturn;
        ToReturn.MaterialType = MaterialType;
        ToReturn.Quantity = Quantity;
        return ToReturn;
    }
}
