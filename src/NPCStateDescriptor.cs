/*
 * Holds the saved state of one NPC and writes and reads it in a fixed field order: its entity, its
 * region and chunk position, its location state, and its guardian profession with two desired
 * buildings. Loading reads the entity first, then the position fields. It skips legacy fields for
 * older world versions, and finally switches to the entity a player currently controls. Region
 * changes go through SetRegionID, which caches the Region lookup. It also keeps the world's list
 * of regions holding friendly NPCs in step by scanning every NPC descriptor. Profession tier is
 * worked out from the settlement's structures, which InitializeProfessionAndDesiredBuildings
 * chooses among.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Saved state of an NPC: where it is in the world, and its guardian profession and desired buildings.
/// </summary>
public class NPCStateDescriptor
{
    private GameEntity entity;
    public GameEntity Entity
    {
        get
        {
            return this.entity;
        }
        set
        {
            if (this.entity == value) return;
            this.entity = value;
        }
    }

    /// <summary>
    /// Read only from saves of world version 10 or later; older saves leave it at 0.
    /// </summary>
    public int SuperRegionID;

    /// <summary>
    /// Written only through SetRegionID, so the friendly-region bookkeeping runs on every change.
    /// </summary>
    private int regionID;
    public int ChunkID;
    public ZenmevelPoint LocationWithinChunk;
    public NPCLocationType LocationType;
    public int TargetRegionID;
    public int TargetChunkID;
    /// <summary>
    /// The profession and both desired buildings default to None, and saves older than version 74
    /// keep these defaults.
    /// </summary>
    public GuardianPowerProfessionType GuardianPowerProfessionType = GuardianPowerProfessionType.None;
    public CityStructureType FirstDesiredBuildingTypeForProfessionHighTiers = CityStructureType.None;
    public CityStructureType SecondDesiredBuildingTypeForProfessionHighTiers = CityStructureType.None;

    /// <summary>
    /// Cached result of GetRegion, filled lazily and cleared whenever the region ID changes.
    /// </summary>
    private Region regionReference = null;
    
    /// <summary>
    /// Being private, it limits construction to CreateBrandNew and DeserializeFrom.
    /// </summary>
    private NPCStateDescriptor()//disallowed
    {
    }
    /// <summary>
    /// Returns a descriptor with default fields and a null Entity, so GetIsFriendlyNPC reports
    /// false and SerializeTo cannot run until Entity is assigned.
    /// </summary>
    public static NPCStateDescriptor CreateBrandNew(long GameEntityID)
    {
        NPCStateDescriptor ToReturn = new NPCStateDescriptor();
        return ToReturn;
    }

    /// <summary>
    /// Writes the entity and then eleven delimited ints, with enums cast to int. DeserializeFrom
    /// reads them back in this exact order, so a new field must be added to both, behind a version
    /// check when reading.
    /// </summary>
    public void SerializeTo(ZenmevelSerializationBuffer Buffer, bool IsForSendingOverNetwork)
    {
        this.Entity.SerializeTo(Buffer, IsForSendingOverNetwork);
        Buffer.AddDelimiterAnd(this.SuperRegionID);
        Buffer.AddDelimiterAnd(this.RegionID);
        Buffer.AddDelimiterAnd(this.ChunkID);
        Buffer.AddDelimiterAnd(this.LocationWithinChunk.X);
        Buffer.AddDelimiterAnd(this.LocationWithinChunk.Y);
        Buffer.AddDelimiterAnd((int)this.LocationType);
        Buffer.AddDelimiterAnd(this.TargetRegionID);
        Buffer.AddDelimiterAnd(this.TargetChunkID);

        Buffer.AddDelimiterAnd((int)this.GuardianPowerProfessionType);
        Buffer.AddDelimiterAnd((int)this.FirstDesiredBuildingTypeForProfessionHighTiers);
        Buffer.AddDelimiterAnd((int)this.SecondDesiredBuildingTypeForProfessionHighTiers);
    }
    public static NPCStateDescriptor DeserializeFrom(ZenmevelDeserializationBuffer InputBuffer, int FromWorldSerializationVersion, bool IsFromTheNetwork)
    {
        NPCStateDescriptor ToReturn = new NPCStateDescriptor();
        ZenmevelPoint RawLoc;
        ToReturn.Entity = GameEntity.DeserializeFrom(InputBuffer, null, IsFromTheNetwork, out RawLoc);
        // Saves before version 10 have no super region ID in the stream.
        if (FromWorldSerializationVersion >= 10)
            ToReturn.SuperRegionID = InputBuffer.ReadInt32();
        // Goes through SetRegionID so a loaded friendly NPC adds its region to
        // RegionsWithFriendlyNPCs. Because regionID starts at 0, GetRegion finds no old region and
        // the removal scan is skipped.
        ToReturn.SetRegionID(InputBuffer.ReadInt32());
        ToReturn.ChunkID = InputBuffer.ReadInt32();
        ToReturn.LocationWithinChunk.X = InputBuffer.ReadInt32();
        ToReturn.LocationWithinChunk.Y = InputBuffer.ReadInt32();
        ToReturn.LocationType = (NPCLocationType)InputBuffer.ReadInt32();
        ToReturn.TargetRegionID = InputBuffer.ReadInt32();
        ToReturn.TargetChunkID = InputBuffer.ReadInt32();

        // Versions below 93 stored fields that are now read and discarded only to keep the stream
        // aligned. Example: version 30 skips one int, a bool (22 to 43), two ints (27 and up) and
        // two more ints (29 and up); version 50 skips two ints, then the same four.
        if (FromWorldSerializationVersion < 93)
        {
            InputBuffer.ReadInt32();
            if (FromWorldSerializationVersion >= 44)
                InputBuffer.ReadInt32();
            else if (FromWorldSerializationVersion >= 22)
                InputBuffer.ReadBool();
            if (FromWorldSerializationVersion >= 27)
            {
                InputBuffer.ReadInt32();
                InputBuffer.ReadInt32();
            }

            if (FromWorldSerializationVersion >= 29)
            {
                InputBuffer.ReadInt32();
                InputBuffer.ReadInt32();
            }
        }

        // The profession and desired buildings exist in the stream from version 74 onward.
        if (FromWorldSerializationVersion >= 74)
        {
            ToReturn.GuardianPowerProfessionType = (GuardianPowerProfessionType)InputBuffer.ReadInt32();
            ToReturn.FirstDesiredBuildingTypeForProfessionHighTiers = (CityStructureType)InputBuffer.ReadInt32();
            ToReturn.SecondDesiredBuildingTypeForProfessionHighTiers = (CityStructureType)InputBuffer.ReadInt32();
        }

        // If a player controls the loaded entity, the descriptor switches to that account's
        // currently controlled entity instead of the one just read.
        PlayerAccount Account = World.Instance.GetPlayerControllingEntity(ToReturn.Entity);
        if (Account != null && Account.CurrentlyControlledEntity != null)
            ToReturn.Entity = Account.CurrentlyControlledEntity;

        return ToReturn;
    }

    public int GetMoraleRating(CityManagementSubData CityData, ZenmevelCharacterDoubleBuffer BufferToWriteExplanationTo)
    {
        return 1;
    }
    public int GetHappinessRating(CityManagementSubData CityData, ZenmevelCharacterDoubleBuffer BufferToWriteExplanationTo)
    {
        return 1;
    }

    public int GetFoodNeededPerTurn()
    {
        return 0;
    }
 
    
    /// <summary>
    /// Don't assign to this, ever
    /// </summary>
    public int RegionID
    {
        get
        {
            return regionID;
        }
    }
    /// <summary>
    /// Also keeps World.RegionsWithFriendlyNPCs up to date for friendly NPCs
    /// </summary>
    public void SetRegionID(int NewRegionID)
    {
        // Returns early on no change, so the world-wide scan below runs only on real moves.
        if (this.regionID == NewRegionID) return;
        Region OldRegion = null;
        // The old region must be captured before regionID changes, because GetRegion resolves from
        // regionID and the cache.
        if (this.GetIsFriendlyNPC())
        {
            OldRegion = this.GetRegion();
        }
        this.regionID = NewRegionID;
        // Clearing the cache makes the next GetRegion look up the new ID.
        this.regionReference = null; //unlock
        if (this.GetIsFriendlyNPC())
        {
            if (OldRegion != null)
            {
                // Searches all descriptors for another friendly NPC still in the old region. This
                // descriptor already carries the new ID, so it does not count itself. The old
                // region is removed from the list only if none is found.
                bool FoundAnother = false;
                NPCStateDescriptor NPC;
                for (int i = 0; i < World.Instance.NPCStateDescriptors.Count; i++)
                {
                    NPC = World.Instance.NPCStateDescriptors[i];
                    if (NPC.RegionID != OldRegion.RegionPrimaryKeyID) continue;
                    if (!NPC.GetIsFriendlyNPC()) continue;
                    FoundAnother = true;
                    break;
                }
                if (!FoundAnother && World.Instance.RegionsWithFriendlyNPCs.Contains(OldRegion))
                    World.Instance.RegionsWithFriendlyNPCs.Remove(OldRegion);
            }
            // The new region is null when the ID is 0 or less, so moving to such an ID only
            // removes the old region.
            Region NewRegion = this.GetRegion();
            if (NewRegion != null && !World.Instance.RegionsWithFriendlyNPCs.Contains(NewRegion))
                World.Instance.RegionsWithFriendlyNPCs.Add(NewRegion);
        }
    }
    /// <summary>
    /// A lookup that returns null is not cached, so it is retried on the next call; IDs of 0 or
    /// less return null without any lookup.
    /// </summary>
    public Region GetRegion()
    {
        if (regionReference == null)
        {
            if (this.RegionID <= 0) return null;
            this.regionReference = World.Instance.GetRegionByPrimaryKeyID(this.RegionID);
        }
        return this.regionReference;
    }

    /// <summary>
    /// Keeps only actors in the given settlement region that can be NPCs, have stamina above zero
    /// and sit inside that region's settlement. They must also not be player-controlled and must be
    /// either in a chunk or due to migrate into one.
    /// </summary>
    public bool GetIsEligibleForInclusionInStrategyOrCityNPCList(int SettlementRegionID)
    {
        if (this.RegionID != SettlementRegionID) return false;
        if (this.Entity.TypeData.Category != GameEntityCategory.Actor) return false;
        if (!this.Entity.TypeData.ActorSubData.GetCanBeNPC(true, true)) return false;
        if (this.Entity.CurrentStamina <= 0) return false;
        if (GetRegion().GetSettlementContainingEntityOrNull(Entity.PrimaryKeyID) == null) return false;
        if (World.Instance.GetPlayerControllingEntity(this.Entity) != null) return false; //the player CAN be an NPC, of course, but they can't be in someone's strategy map NPC list.
        // Any other location type, including Dead and migrating out, excludes the NPC.
        switch (this.LocationType)
        {
            case NPCLocationType.InChunk:
            case NPCLocationType.WillMigrateToChunkOnNextLoad:
                break; //KEEP
            case NPCLocationType.WillMigrateFromChunkWhenDroppedToDisk:
            default: return false; //drop
        }

        return true;
    }

    public bool GetIsFriendlyNPC()
    {
        // A null entity counts as not friendly. The GetCanBeNPC arguments differ from those in the
        // eligibility check above.
        return this.Entity != null && this.Entity.TypeData.Category == GameEntityCategory.Actor && this.Entity.TypeData.ActorSubData.GetCanBeNPC(true, false);
    }

    /// <summary>
    /// Sets stamina to zero, starts entity removal and marks the descriptor Dead. The descriptor
    /// stays in World.Instance.NPCStateDescriptors.
    /// </summary>
    public void KillOffButDoNotDelete(AbilityUseResult Result)
    {
        this.Entity.SetStaminaToZero();
        this.Entity.ProcessFirstStageOfRemoval(new RemovalData(this.Entity, false, false), true);
        this.LocationType = NPCLocationType.Dead;
    }

    /// <summary>
    /// Follows the entity to its continent's settlement and uses that city's data, falling back to
    /// tier 1 whenever a link in the chain is missing.
    /// </summary>
    public int GetGuardianPowerProfessionTier(GameEntity Entity)
    {
        if (Entity == null)
            return 1;

        Continent homeContinent = Entity.GetContinentIAmOnEvenIfNotInChunk();
        if (homeContinent == null)
            return 1;
        MacrogameLocation settlement = homeContinent.GetSettlement();
        if (settlement == null)
            return 1;
        return GetGuardianPowerProfessionTier(settlement.CitySubData);
    }

    /// <summary>
    /// Tier 1 applies with no city data, no profession or no ResidentialAndStorageTower. Tier 2
    /// means a tower but not the profession's tier-3 building. Otherwise it is 3 plus one per
    /// desired building present, so 5 at most. Example: tower, tier-3 building, first desired
    /// present, second absent gives 4.
    /// </summary>
    public int GetGuardianPowerProfessionTier(CityManagementSubData CityData)
    {
        if (CityData == null)
            return 1;

        if (GuardianPowerProfessionType == GuardianPowerProfessionType.None)
            return 1;

        if (!CityData.GetHasStructureOfOneOfTheseTypes(CityStructureType.ResidentialAndStorageTower)) return 1; //need tower for tier 2
        GuardianPowerProfessionTypeData ProfessionData = GuardianPowerProfessionTypeData.Lookup[(int)GuardianPowerProfessionType];
        if (!CityData.GetHasStructureOfOneOfTheseTypes(ProfessionData.BuildingRequiredForTier3)) return 2;

        int Tier = 3;
        if (FirstDesiredBuildingTypeForProfessionHighTiers != CityStructureType.None && CityData.GetHasStructureOfOneOfTheseTypes(FirstDesiredBuildingTypeForProfessionHighTiers))
            Tier++;
        if (SecondDesiredBuildingTypeForProfessionHighTiers != CityStructureType.None && CityData.GetHasStructureOfOneOfTheseTypes(SecondDesiredBuildingTypeForProfessionHighTiers))
            Tier++;
        return Tier;
    }

    /// <summary>
    /// Picks the profession in priority order. An explicit override comes first, then the first
    /// continent's missing trio, then a random one of the base three if the settlement has none of
    /// them. Next comes a random profession the settlement lacks, and last any random profession.
    /// Then two desired buildings are drawn.
    /// </summary>
    public void InitializeProfessionAndDesiredBuildings(GuardianPowerProfessionType OverridingProfession, MersenneTwister RandomToUse)
    {
        if (OverridingProfession == GuardianPowerProfessionType.None)
            OverridingProfession = GetOverridingProfessionNeededByFirstContinentSettlement();
        if (OverridingProfession == GuardianPowerProfessionType.None)
            OverridingProfession = GetOverridingProfessionNeededByAnyContinentSettlement(RandomToUse);
        if (OverridingProfession != GuardianPowerProfessionType.None)
            this.GuardianPowerProfessionType = OverridingProfession;
        else
        { //nothing overriding, so just a random profession, but at least prioritize something we need at the moment if possible
            List<GuardianPowerProfessionType> UnfilledProfessions = new List<GuardianPowerProfessionType>();
            Region Region = this.GetRegion();
            if (Region != null)
            {
                Continent MyContinent = Region.SuperRegion.Continent;
                if (MyContinent != null)
                {
                    MacrogameLocation Settlement = MyContinent.GetSettlement();
                    if (Settlement != null)
                    {
                        // Collects every profession from Stonebinding up to, but not including,
                        // Length that no NPC in this settlement holds.
                        for (GuardianPowerProfessionType Type = GuardianPowerProfessionType.Stonebinding; Type < GuardianPowerProfessionType.Length; Type++)
                        {
                            if (Settlement.GetHasNPCWithProfession(Type)) continue; //already one!
                            UnfilledProfessions.Add(Type);
                        }
                    }
                }
            }
            if (UnfilledProfessions.Count > 0)
                this.GuardianPowerProfessionType = UnfilledProfessions[RandomToUse.Next(0, UnfilledProfessions.Count)];
            else
                this.GuardianPowerProfessionType = (GuardianPowerProfessionType)RandomToUse.Next(1, (int)GuardianPowerProfessionType.Length); //note that the 1 must start after the None
        }
        //then the buildings it wants too
        ZenmevelRandomDrawBag<CityStructureType> BuildingsINeedDrawBag = ZenmevelRandomDrawBag<CityStructureType>.Create();
        for (int i = 0; i < CityStructureTypeData.Lookup.Length; i++)
        {
            CityStructureTypeData Type = CityStructureTypeData.Lookup[i];
            if (!Type.MayBeSelectedAsDesiredBuildingByNPC) continue;
            if (Type.MustBeUnlockedBy != UnlockConditionType.None && !World.Instance.GetIsConditionUnlocked(Type.MustBeUnlockedBy)) continue;
            BuildingsINeedDrawBag.AddItem(Type.Type, 1);
        }
        // Both picks come from the same bag, the second drawn after the first is taken.
        this.FirstDesiredBuildingTypeForProfessionHighTiers = BuildingsINeedDrawBag.PickRandomItemAndDoNotReplace(RandomToUse);
        this.SecondDesiredBuildingTypeForProfessionHighTiers = BuildingsINeedDrawBag.PickRandomItemAndDoNotReplace(RandomToUse);
    }

    /// <summary>
    /// Returns a profession only when the settlement has none of Lumbermancy, Stonebinding or
    /// Apothekinesis. It then picks one of the three uniformly via Next(0, 3), and the default case
    /// sends any other value to Apothekinesis.
    /// </summary>
    private GuardianPowerProfessionType GetOverridingProfessionNeededByAnyContinentSettlement(MersenneTwister RandomToUse)
    {
        GuardianPowerProfessionType OverridingProfession = GuardianPowerProfessionType.None;
        Region Region = this.GetRegion();
        if (Region != null)
        {
            Continent MyContinent = Region.SuperRegion.Continent;
            if (MyContinent != null)
            {
                MacrogameLocation Settlement = MyContinent.GetSettlement();
                if (Settlement != null)
                {
                    if (!Settlement.GetHasNPCWithProfession(GuardianPowerProfessionType.Lumbermancy) &&
                        !Settlement.GetHasNPCWithProfession(GuardianPowerProfessionType.Stonebinding) &&
                        !Settlement.GetHasNPCWithProfession(GuardianPowerProfessionType.Apothekinesis))
                    {
                        switch (RandomToUse.Next(0, 3))
                        {
                            case 0: OverridingProfession = GuardianPowerProfessionType.Lumbermancy; break;
                            case 1: OverridingProfession = GuardianPowerProfessionType.Stonebinding; break;
                            case 2: default: OverridingProfession = GuardianPowerProfessionType.Apothekinesis; break;
                        }
                    }
                }
            }
        }

        return OverridingProfession;
    }

    /// <summary>
    /// Applies only on the continent at AllContinents[0] and fills Lumbermancy, then Stonebinding,
    /// then Aquaurgy, one per call. Example: a settlement with a Lumbermancy NPC but no
    /// Stonebinding one yields Stonebinding.
    /// </summary>
    public GuardianPowerProfessionType GetOverridingProfessionNeededByFirstContinentSettlement()
    {
        GuardianPowerProfessionType OverridingProfession = GuardianPowerProfessionType.None;
        Region Region = this.GetRegion();
        if (Region != null)
        {
            Continent MyContinent = Region.SuperRegion.Continent;
            if (MyContinent != null && World.Instance.AllContinents[0].ContinentPrimaryKeyID == MyContinent.ContinentPrimaryKeyID)
            {
                MacrogameLocation Settlement = MyContinent.GetSettlement();
                if (Settlement != null)
                {
                    if (!Settlement.GetHasNPCWithProfession(GuardianPowerProfessionType.Lumbermancy))
                        OverridingProfession = GuardianPowerProfessionType.Lumbermancy;
                    else if (!Settlement.GetHasNPCWithProfession(GuardianPowerProfessionType.Stonebinding))
                        OverridingProfession = GuardianPowerProfessionType.Stonebinding;
                    else if (!Settlement.GetHasNPCWithProfession(GuardianPowerProfessionType.Aquaurgy))
                        OverridingProfession = GuardianPowerProfessionType.Aquaurgy;
                }
            }
        }

        return OverridingProfession;
    }

    /// <summary>
    /// Sets the IDs first so SetRegionID updates the friendly-region list, then moves the entity
    /// into the chunk and refreshes spatial partitioning.
    /// </summary>
    public void PlaceInChunk(Chunk Chunk, ZenmevelPoint NewLocation, bool SkipCollision)
    {
        ChunkID = Chunk.ChunkPrimaryKeyID;
        SetRegionID(Chunk.Region.RegionPrimaryKeyID);
        Entity.SetCurrentChunk(Chunk, false, false);
        Entity.SetCurrentLocation(NewLocation, SkipCollision ? CollisionType.SkipCollision : CollisionType.WithActor, false);
        Entity.RefreshSpatialPartitioning();
        // Copied from the entity rather than from NewLocation, so it records the position
        // SetCurrentLocation produced.
        LocationWithinChunk = Entity.CurrentLocation;
        LocationType = NPCLocationType.InChunk;
    }
}
