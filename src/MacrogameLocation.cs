/*
 * Holds the saved state of one location owned by a world region: its type data, key, destroyed
 * flag, human site kind, resident NPC IDs, connected settlement regions, requested entities,
 * commodity and optional city data. SerializeTo writes these fields in a fixed order, and
 * DeserializeFrom reads them back in that order, reading, skipping or defaulting fields by region
 * serialization version. Methods that change shared world state first run a safety assertion. The
 * owning region is found on demand by scanning every world region and is then cached, and the
 * tooltip and icon methods build display text and images from the type data and the site kind.
 */
using System;
using System.Collections.Generic;
using Lidgren.Network;
using ExcelLibrary.SpreadSheet;
using System.IO;
using Ionic.Zip;
using UnityEngine;

/// <summary>
/// Instances come only from CreateBrandNew or DeserializeFrom, because the constructor is private.
/// </summary>
public class MacrogameLocation
{
    /// <summary>
    /// Shared per-type record taken from MacrogameLocationTypeData.Lookup by type index; it
    /// supplies the name, descriptions and icons.
    /// </summary>
    public MacrogameLocationTypeData TypeData;

    /// <summary>
    /// Unique key. New locations draw it from the world's counter, and loading raises
    /// GlobalLastMacrogameLocationPrimaryKeyID to at least every ID read.
    /// </summary>
    public int MacrogameLocationID;
    /// <summary>
    /// Only ever set to true, by ProcessDestruction, the debug and repair methods, or loading.
    /// </summary>
    private bool hasBeenDestroyed;
    public string Name;
    /// <summary>
    /// Persisted counter; it is read only from saves of version 12 and later, and stays 0
    /// otherwise.
    /// </summary>
    public int TicksSinceLastDidAnything;
    public bool IsBasicShelter;
    /// <summary>
    /// Backing field for HumanSiteType. Change it through the property so the owning region is
    /// re-flagged and marked for saving.
    /// </summary>
    private HumanSiteType humanSiteType;
    /// <summary>
    /// Stays null until the first resident is accepted, so every reader checks for null first.
    /// </summary>
    public List<long> ResidentNPCIDs = null;
    public WindShelterExteriorChallengeType WindShelterExteriorChallengeType = WindShelterExteriorChallengeType.None;
    public WindShelterInteriorChallengeType WindShelterInteriorChallengeType = WindShelterInteriorChallengeType.None;

    /// <summary>
    /// Created on first use by AddRegionIDOfConnectedSettlements, which does not filter duplicates.
    /// </summary>
    public List<int> RegionIDsOfConnectedSettlements = null;

    /// <summary>
    /// Created on first use by AddRequestedEntity.
    /// </summary>
    public List<MacrogameRequestForEntityGeneration> RequestedEntities = null;

    public MaterialType ContainedCommodityType = MaterialType.None;

    /// <summary>
    /// Present only for settlements: it is built when the site kind becomes Settlement, read from
    /// saves whose presence flag is true, or built for pre-27 settlements.
    /// </summary>
    public CityManagementSubData CitySubData = null;

    /// <summary>
    /// True only while DeserializeFrom fills the object. It suppresses the safety assertions and
    /// stops the HumanSiteType setter from creating city data.
    /// </summary>
    private bool isCurrentlyInDeserialization = false;
    /// <summary>
    /// Cache for CalculateRegion; once a region is found it is reused, and nothing in this class
    /// clears it.
    /// </summary>
    private Region rememberedRegion = null;

    private MacrogameLocation() { }

    /// <summary>
    /// Builds a fresh location with the next world key and the type's localized name as its
    /// starting Name; no safety assertion runs here.
    /// </summary>
    public static MacrogameLocation CreateBrandNew(MacrogameLocationType Type)
    {
        MacrogameLocation toReturn = new MacrogameLocation();

        toReturn.TypeData = MacrogameLocationTypeData.Lookup[(int)Type];
        toReturn.MacrogameLocationID = World.Instance.GetNextMacrogameLocationPrimaryKeyID();
        toReturn.Name = toReturn.TypeData.Name;

        return toReturn;
    }
    /// <summary>
    /// Used by deserialization, where the key comes from the save rather than the world counter;
    /// the caller fills Name and the remaining fields.
    /// </summary>
    private static MacrogameLocation CreateWithID(MacrogameLocationType Type, int ID)
    {
        return new MacrogameLocation()
        {
            TypeData = MacrogameLocationTypeData.Lookup[(int)Type],
            MacrogameLocationID = ID
        };
    }
    /// <summary>
    /// Puts a delimiter before every field after the first, in the order DeserializeFrom reads
    /// current versions. Lists are written as a count followed by the items, and a null list writes
    /// '0' where the count goes. IsForNetwork is not consulted, so network and disk output match.
    /// </summary>
    public void SerializeTo(ZenmevelSerializationBuffer Buffer, bool IsForNetwork)
    {
        // The type comes first so DeserializeFrom can return null for None before reading anything
        // else.
        Buffer.Add((int)this.TypeData.Type);
        Buffer.AddDelimiterAnd(MacrogameLocationID);
        Buffer.AddDelimiterAnd(this.Name);
        Buffer.AddDelimiterAnd(hasBeenDestroyed);
        Buffer.AddDelimiterAnd(TicksSinceLastDidAnything);

        Buffer.AddDelimiterAnd(IsBasicShelter);
        Buffer.AddDelimiterAnd((int)this.HumanSiteType);

        if (ResidentNPCIDs == null)
            Buffer.AddDelimiterAnd('0');
        else
        {
            Buffer.AddDelimiterAnd(ResidentNPCIDs.Count);
            for (int i = 0; i < ResidentNPCIDs.Count; i++)
                Buffer.AddDelimiterAnd(ResidentNPCIDs[i]);
        }

        Buffer.AddDelimiterAnd((int)WindShelterExteriorChallengeType);
        Buffer.AddDelimiterAnd((int)WindShelterInteriorChallengeType);

        if (RegionIDsOfConnectedSettlements == null)
            Buffer.AddDelimiterAnd('0');
        else
        {
            Buffer.AddDelimiterAnd(RegionIDsOfConnectedSettlements.Count);
            for (int i = 0; i < RegionIDsOfConnectedSettlements.Count; i++)
                Buffer.AddDelimiterAnd(RegionIDsOfConnectedSettlements[i]);
        }

        if (RequestedEntities == null)
            Buffer.AddDelimiterAnd('0');
        else
        {
            Buffer.AddDelimiterAnd(RequestedEntities.Count);
            for (int i = 0; i < RequestedEntities.Count; i++)
            {
                // Each request writes its own fields, so the delimiter before it is added
                // separately.
                Buffer.AddDelimiter();
                RequestedEntities[i].SerializeTo(Buffer);
            }
        }

        Buffer.AddDelimiterAnd((int)ContainedCommodityType);

        // A boolean presence flag comes before the city data so the reader knows whether to parse
        // it.
        if (CitySubData == null)
            Buffer.AddDelimiterAnd(false);
        else
        {
            Buffer.AddDelimiterAnd(true);
            CitySubData.SerializeTo(Buffer);
        }
    }
    /// <summary>
    /// Returns null when the stored type is None, or when a deprecated type is loaded from disk.
    /// Fields added later are read only when the version is high enough, and dropped fields are
    /// still read and discarded so the buffer position stays aligned. For example, version 40
    /// reads: name, destroyed flag, a discarded bool, ticks, the site block with its discarded
    /// Int32 list, a discarded Int32, commodity, the city flag and data, and a final discarded
    /// bool.
    /// </summary>
    public static MacrogameLocation DeserializeFrom(ZenmevelDeserializationBuffer InputBuffer, int FromRegionSerializationVersion, bool IsFromNetwork)
    {
        MacrogameLocationType type = (MacrogameLocationType)InputBuffer.ReadInt32();
        // None marks an empty slot, so nothing beyond the type is read for it.
        if (type == MacrogameLocationType.None)
            return null;
        // With None handled above, only values below None or at or above Length reach this check,
        // which stops CreateWithID from indexing outside Lookup.
        if (type < MacrogameLocationType.None || type >= MacrogameLocationType.Length)
            throw new Exception("MacrogameLocation.DeserializeFrom: invalid MacrogameLocationType value '" + ((int)type).ToString() + "'!");

        int macrogameLocationID = InputBuffer.ReadInt32();
        MacrogameLocation toReturn = CreateWithID(type, macrogameLocationID);
        // Set before any field is assigned so the Add methods and the HumanSiteType setter skip
        // their assertions, and the setter does not build city data; the finally block clears it
        // even if reading throws.
        toReturn.isCurrentlyInDeserialization = true;
        bool wasInvalidToBeLoadedAndNeedsRemoving = false;
        try
        {
            toReturn.Name = InputBuffer.ReadString();
            // Saves before version 51 stored names with this prefix, which is stripped here.
            if (FromRegionSerializationVersion < 51)
                toReturn.Name = toReturn.Name.Replace("Settlement Of ", "");
            toReturn.hasBeenDestroyed = InputBuffer.ReadBool();
            if (FromRegionSerializationVersion < 43)
                InputBuffer.ReadBool();
            if (FromRegionSerializationVersion >= 12)
                toReturn.TicksSinceLastDidAnything = InputBuffer.ReadInt32();
            // Keeps the world's key counter at or above every loaded ID.
            if (toReturn.MacrogameLocationID > World.Instance.GlobalLastMacrogameLocationPrimaryKeyID)
                World.Instance.GlobalLastMacrogameLocationPrimaryKeyID = toReturn.MacrogameLocationID;

            if (FromRegionSerializationVersion >= 19)
            {
                toReturn.IsBasicShelter = InputBuffer.ReadBool();
                HumanSiteType siteType = (HumanSiteType)InputBuffer.ReadInt32();
                if ((int)siteType < 0 || siteType >= HumanSiteType.Length)
                    throw new Exception("MacrogameLocation.DeserializeFrom: invalid HumanSiteType value '" + ((int)siteType).ToString() + "'!");
                // Assigned through the setter, which marks the owning region only if
                // CalculateRegion can already find it.
                toReturn.HumanSiteType = siteType;

                int count = InputBuffer.ReadInt32();
                for (int i = 0; i < count; i++)
                    toReturn.AddResidentNPCID(InputBuffer.ReadInt64());

                toReturn.WindShelterExteriorChallengeType = (WindShelterExteriorChallengeType)InputBuffer.ReadInt32();
                toReturn.WindShelterInteriorChallengeType = (WindShelterInteriorChallengeType)InputBuffer.ReadInt32();

                count = InputBuffer.ReadInt32();
                for (int i = 0; i < count; i++)
                    toReturn.AddRegionIDOfConnectedSettlements(InputBuffer.ReadInt32());

                // Pre-43 saves carry an extra Int32 list here, which is read and discarded.
                if (FromRegionSerializationVersion < 43)
                {
                    count = InputBuffer.ReadInt32();
                    for (int i = 0; i < count; i++)
                        InputBuffer.ReadInt32();
                }

                count = InputBuffer.ReadInt32();
                for (int i = 0; i < count; i++)
                    toReturn.AddRequestedEntity(MacrogameRequestForEntityGeneration.DeserializeFrom(InputBuffer, FromRegionSerializationVersion));
            }

            // Pre-49 saves have one extra Int32 here, which is discarded.
            if (FromRegionSerializationVersion < 49)
                InputBuffer.ReadInt32();

            if (FromRegionSerializationVersion >= 26)
                toReturn.ContainedCommodityType = (MaterialType)InputBuffer.ReadInt32();

            // From version 27 on, a flag says whether city data follows. Older settlements get
            // fresh city data instead, which throws if this process is not the primary macrogame
            // simulator.
            if (FromRegionSerializationVersion >= 27)
            {
                if (InputBuffer.ReadBool())
                {
                    toReturn.CitySubData = CityManagementSubData.DeserializeFrom(InputBuffer, FromRegionSerializationVersion, toReturn);
                }
            }
            else
            {
                //check to see if they were a settlement without one
                if (toReturn.HumanSiteType == HumanSiteType.Settlement)
                    toReturn.InitializeCitySubData();
            }

            // Versions 34 to 43 stored one extra bool here, which is skipped.
            if (FromRegionSerializationVersion >= 34 && FromRegionSerializationVersion < 44)
                InputBuffer.ReadBool();

            // Deprecated types are fully read so the buffer stays aligned, then dropped from disk
            // loads; network loads keep them.
            if (!IsFromNetwork)
            {
                switch (toReturn.TypeData.Type)
                {
                    case MacrogameLocationType.DeprecatedDoNotRemove_RareCommodityDungeon:
                    case MacrogameLocationType.DeprecatedDoNotRemove_ConsciousnessNode:
                        wasInvalidToBeLoadedAndNeedsRemoving = true;
                        break;
                    default:
                        break;
                }
            }
        }
        finally
        {
            toReturn.isCurrentlyInDeserialization = false;
        }

        return wasInvalidToBeLoadedAndNeedsRemoving ? null : toReturn;
    }

    /// <summary>
    /// Scans World.Instance.AllRegions in order and caches the first region whose
    /// GetMacrogameLocationByID finds this key. A null result is not cached, so later calls scan
    /// again until the location is found.
    /// </summary>
    public Region CalculateRegion()
    {
        if (rememberedRegion == null)
        {
            Region region;
            for (int i = 0; i < World.Instance.AllRegions.Count; i++)
            {
                region = World.Instance.AllRegions[i];
                if (region.MacrogameLocations == null)
                    continue;
                if (region.GetMacrogameLocationByID(this.MacrogameLocationID) == null)
                    continue;
                rememberedRegion = region;
                break;
            }
        }
        return rememberedRegion;
    }

    /// <summary>
    /// Acts only when FromRegion is the primary settlement region of its continent. Each resident
    /// whose descriptor lies in another region is marked WillMigrateToChunkOnNextLoad and pointed
    /// at that region's outermost ground-level chunk, and the world is flagged for saving.
    /// Residents with no descriptor are removed from the list.
    /// </summary>
    public void CheckForResidentNPCsNeedingToBeMigratedHere(Region FromRegion)
    {
        if (FromRegion == null || FromRegion.SuperRegion == null || FromRegion.SuperRegion.Continent == null)
            return;
        if (ResidentNPCIDs != null)
        {
            MacrogameLocation primaryPlayerCityOfItsContinent = FromRegion.SuperRegion.Continent.GetSettlement();
            Region primaryPlayerCityRegionOfItsContinent = FromRegion.SuperRegion.Continent.GetSettlementRegion();
            // Both lookups must succeed and the settlement region must be FromRegion itself;
            // otherwise no resident is touched.
            if (primaryPlayerCityOfItsContinent != null && primaryPlayerCityRegionOfItsContinent != null && primaryPlayerCityRegionOfItsContinent.RegionPrimaryKeyID == FromRegion.RegionPrimaryKeyID)
            {
                NPCStateDescriptor desc;
                for (int i = 0; i < ResidentNPCIDs.Count; i++)
                {
                    desc = World.Instance.FindDescriptorForNPC(ResidentNPCIDs[i]);
                    if (desc != null && desc.RegionID != FromRegion.RegionPrimaryKeyID)
                    {
                        desc.LocationType = NPCLocationType.WillMigrateToChunkOnNextLoad;
                        desc.SetRegionID(primaryPlayerCityRegionOfItsContinent.RegionPrimaryKeyID);
                        desc.ChunkID = primaryPlayerCityRegionOfItsContinent.GetOutermostGroundLevelChunkID(true);
                        Game.Instance.NeedToSaveWorldToDisk = true;
                    }
                    if (desc == null)
                    {
                        //For some reason, the descriptor doesn't even exist, so remove them from the list
                        RemoveResidentNPCID(ResidentNPCIDs[i]);
                        // Removal shifts later items down one place, so the index steps back to
                        // visit the item now at i.
                        i--;
                        continue;
                    }
                }
            }
        }
    }

    public bool HasBeenDestroyed
    {
        get
        {
            return hasBeenDestroyed;
        }
    }

    /// <summary>
    /// Sets the destroyed flag at most once; a repeat call returns after the assertion without
    /// further change.
    /// </summary>
    public void ProcessDestruction(AbilityUseResult Result)
    {
        #region Safety Assertion
        // Outside deserialization, initial generation or world upgrade, the change must happen
        // while an ability is being deserialized or processed, and that ability's type must allow
        // macrogame consequences; otherwise an assertion failure is reported. The other mutators
        // repeat this check.
        if (!isCurrentlyInDeserialization && !Game.Instance.IsInInitialWorldRegionGenerationOrWorldUpgrade)
        {
            if (Game.Instance.IsInAbilityDeserializationOrProcessing == null)
                ZenmevelDebugging.ProcessAssertionFailure("MacrogameLocation.ProcessDestruction: called when Game.Instance.IsInAbilityDeserializationOrProcessing == null!");
            else if (!Game.Instance.IsInAbilityDeserializationOrProcessing.Ability.GetEffectiveTypeData().CanHaveMacrogameConsequences)
                ZenmevelDebugging.ProcessAssertionFailure("MacrogameLocation.ProcessDestruction: called when !Game.Instance.IsInAbilityDeserializationOrProcessing.Ability.TypeData.CanHaveMacrogameConsequences, which is not mp-safe.");
        }
        #endregion

        if (hasBeenDestroyed)
            return;

        hasBeenDestroyed = true;
        if (TypeData.Type == MacrogameLocationType.VortexPylon)
        {
        }
    }

    /// <summary>
    /// Same one-time flag set, without the safety assertion.
    /// </summary>
    public void DebugOnly_ProcessDestruction()
    {
        if (hasBeenDestroyed)
            return;

        hasBeenDestroyed = true;
    }
    /// <summary>
    /// Sets the flag unconditionally, with no assertion or early return.
    /// </summary>
    public void AcceptMarkAsDestroyedFromPreWorldDeserializationVersion52Repair()
    {
        hasBeenDestroyed = true;
    }
    public void AddResidentNPCID(long NPCID)
    {
        #region Safety Assertion
        if (!isCurrentlyInDeserialization && !Game.Instance.IsInInitialWorldRegionGenerationOrWorldUpgrade)
        {
            if (Game.Instance.IsInAbilityDeserializationOrProcessing == null)
                ZenmevelDebugging.ProcessAssertionFailure("MacrogameLocation.AddResidentNPCID: called when Game.Instance.IsInAbilityDeserializationOrProcessing == null!");
            else if (!Game.Instance.IsInAbilityDeserializationOrProcessing.Ability.GetEffectiveTypeData().CanHaveMacrogameConsequences)
                ZenmevelDebugging.ProcessAssertionFailure("MacrogameLocation.AddResidentNPCID: called when !Game.Instance.IsInAbilityDeserializationOrProcessing.Ability.TypeData.CanHaveMacrogameConsequences, which is not mp-safe.");
        }
        #endregion

        // A missing descriptor or an entity with stamina at or below 0 is ignored without error.
        NPCStateDescriptor desc = World.Instance.FindDescriptorForNPC(NPCID);
        if (desc == null)
            return;
        if (desc.Entity.CurrentStamina <= 0)
            return;
        // The two accepted location types create the list on first use and skip duplicates;
        // WillMigrateFromChunkWhenDroppedToDisk and any other value leave the list unchanged.
        switch (desc.LocationType)
        {
            case NPCLocationType.InChunk:
            case NPCLocationType.WillMigrateToChunkOnNextLoad:
                if (this.ResidentNPCIDs == null)
                {
                    this.ResidentNPCIDs = new List<long>();
                }
                if (!this.ResidentNPCIDs.Contains(NPCID))
                {
                    this.ResidentNPCIDs.Add(NPCID);
                }
                break;
            case NPCLocationType.WillMigrateFromChunkWhenDroppedToDisk:
                break;
        }
    }
    public bool ContainsResidentNPCID(long NPCID)
    {
        if (ResidentNPCIDs == null)
            return false;
        return ResidentNPCIDs.Contains(NPCID);
    }
    /// <summary>
    /// A null list or an unknown ID does nothing. Remove drops one occurrence, which is enough
    /// because AddResidentNPCID never adds duplicates.
    /// </summary>
    public void RemoveResidentNPCID(long NPCID)
    {
        if (ResidentNPCIDs == null)
            return;
        if (ResidentNPCIDs.Contains(NPCID))
            ResidentNPCIDs.Remove(NPCID);
    }

    public void AddRegionIDOfConnectedSettlements(int ID)
    {
        #region Safety Assertion
        if (!isCurrentlyInDeserialization && !Game.Instance.IsInInitialWorldRegionGenerationOrWorldUpgrade)
        {
            if (Game.Instance.IsInAbilityDeserializationOrProcessing == null)
                ZenmevelDebugging.ProcessAssertionFailure("MacrogameLocation.AddRegionIDOfConnectedSettlements: called when Game.Instance.IsInAbilityDeserializationOrProcessing == null!");
            else if (!Game.Instance.IsInAbilityDeserializationOrProcessing.Ability.GetEffectiveTypeData().CanHaveMacrogameConsequences)
                ZenmevelDebugging.ProcessAssertionFailure("MacrogameLocation.AddRegionIDOfConnectedSettlements: called when !Game.Instance.IsInAbilityDeserializationOrProcessing.Ability.TypeData.CanHaveMacrogameConsequences, which is not mp-safe.");
        }
        #endregion

        if (this.RegionIDsOfConnectedSettlements == null)
            this.RegionIDsOfConnectedSettlements = new List<int>();
        this.RegionIDsOfConnectedSettlements.Add(ID);
    }

    public void AddRequestedEntity(MacrogameRequestForEntityGeneration RequestedEntity)
    {
        #region Safety Assertion
        if (!isCurrentlyInDeserialization && !Game.Instance.IsInInitialWorldRegionGenerationOrWorldUpgrade)
        {
            if (Game.Instance.IsInAbilityDeserializationOrProcessing == null)
                ZenmevelDebugging.ProcessAssertionFailure("MacrogameLocation.AddRequestedEntity: called when Game.Instance.IsInAbilityDeserializationOrProcessing == null!");
            else if (!Game.Instance.IsInAbilityDeserializationOrProcessing.Ability.GetEffectiveTypeData().CanHaveMacrogameConsequences)
                ZenmevelDebugging.ProcessAssertionFailure("MacrogameLocation.AddRequestedEntity: called when !Game.Instance.IsInAbilityDeserializationOrProcessing.Ability.TypeData.CanHaveMacrogameConsequences, which is not mp-safe.");
        }
        #endregion

        if (this.RequestedEntities == null)
            this.RequestedEntities = new List<MacrogameRequestForEntityGeneration>();
        this.RequestedEntities.Add(RequestedEntity);
    }

    /// <summary>
    /// IconOffset is always zero. Evil types use the destroyed icon only when destroyed and one
    /// exists; human sites use shared images by kind, with Outpost reusing the settlement image and
    /// None returning null; a destroyed VortexPylon returns null. Any other type, including the
    /// deprecated ones, throws.
    /// </summary>
    public IGameImage GetAppropriateIcon(Region Region, out ZenmevelPoint IconOffset)
    {
        IconOffset = ZenmevelPoint.ZeroZeroPoint;
        switch (this.TypeData.Type)
        {
            case MacrogameLocationType.EvilOutpost:
            case MacrogameLocationType.EvilOverlord:
                if (hasBeenDestroyed && TypeData.DestroyedIcon != null)
                    return TypeData.DestroyedIcon;
                else return TypeData.NormalIcon;
            case MacrogameLocationType.HumanUsableSite:
                switch (this.HumanSiteType)
                {
                    case HumanSiteType.Settlement:
                        return MacrogameLocationTypeData.imgSettlement;
                    case HumanSiteType.Outpost:
                        return MacrogameLocationTypeData.imgSettlement;
                    case HumanSiteType.WindShelter:
                        return MacrogameLocationTypeData.imgWindShelter;
                    case HumanSiteType.None:
                    default:
                        return null; //invisible
                }
            case MacrogameLocationType.VortexPylon:
                if (hasBeenDestroyed)
                    return null;
                else return TypeData.NormalIcon;
            case MacrogameLocationType.OceanBuoy:
                return MacrogameLocationTypeData.imgOceanBuoy;
            default:
                throw new Exception("MacrogameLocation.GetAppropriateIcon(): no case defined for MacrogameLocationType." + TypeData.Type.ToString() + "!");
        }
    }
    /// <summary>
    /// Setting the same value returns early with no side effects. A real change re-flags the owning
    /// region and marks it for saving when the region is found. Switching to Settlement outside
    /// deserialization builds fresh city data, replacing any existing CitySubData.
    /// </summary>
    public HumanSiteType HumanSiteType
    {
        get
        {
            return humanSiteType;
        }
        set
        {
            #region Safety Assertion
            if (!isCurrentlyInDeserialization && !Game.Instance.IsInInitialWorldRegionGenerationOrWorldUpgrade)
            {
                if (Game.Instance.IsInAbilityDeserializationOrProcessing == null)
                    ZenmevelDebugging.ProcessAssertionFailure("MacrogameLocation.HumanSiteType_set called while Game.Instance.IsInAbilityDeserializationOrProcessing == null!");
                else if (!Game.Instance.IsInAbilityDeserializationOrProcessing.Ability.GetEffectiveTypeData().CanHaveMacrogameConsequences)
                    ZenmevelDebugging.ProcessAssertionFailure("MacrogameLocation.HumanSiteType_set called while !Game.Instance.IsInAbilityDeserializationOrProcessing.CanHaveMacrogameConsequences! (" + Game.Instance.IsInAbilityDeserializationOrProcessing.Ability.TypeData.RawType + ")");
            }
            #endregion

            if (humanSiteType == value)
                return; //Forget it!

            humanSiteType = value;
            if (CalculateRegion() != null)
            {
                CalculateRegion().MarkAsNeedingToRecalculateMacrogameLocationFlags();
                CalculateRegion().MarkRegionAsNeedingToBeSavedToDisk();
            }

            if (humanSiteType == HumanSiteType.Settlement && !isCurrentlyInDeserialization)
                InitializeCitySubData();
        }
    }

    /// <summary>
    /// Only the process that primary-simulates the macrogame may build city data; anywhere else it
    /// throws before touching state.
    /// </summary>
    private void InitializeCitySubData()
    {
        if (!World.Instance.GetShouldMacrogrameBePrimarySimmedByThisProcess())
            throw new Exception("Called InitializeCitySubData() on MultiplayerClient!");

        #region Safety Assertion
        if (!isCurrentlyInDeserialization && !Game.Instance.IsInInitialWorldRegionGenerationOrWorldUpgrade)
        {
            if (Game.Instance.IsInAbilityDeserializationOrProcessing == null)
                ZenmevelDebugging.ProcessAssertionFailure("MacrogameLocation.InitializeCitySubData: called when Game.Instance.IsInAbilityDeserializationOrProcessing == null!");
            else if (!Game.Instance.IsInAbilityDeserializationOrProcessing.Ability.GetEffectiveTypeData().CanHaveMacrogameConsequences)
                ZenmevelDebugging.ProcessAssertionFailure("MacrogameLocation.InitializeCitySubData: called when !Game.Instance.IsInAbilityDeserializationOrProcessing.Ability.TypeData.CanHaveMacrogameConsequences, which is not mp-safe.");
        }
        #endregion

        CitySubData = CityManagementSubData.Create(this);
    }
    /// <summary>
    /// Uses a shared temporary buffer that the finally block releases, so the text is copied out
    /// with ToString first. Basic wind shelters get a dedicated localized name, None gives an empty
    /// string, settlements show the localized label, ": " and Name, other site kinds use the
    /// per-kind name table, and non-human types show the type name.
    /// </summary>
    public string GetSummaryForRegionTooltip()
    {
        ZenmevelCharacterBuffer sb = ZenmevelCharacterBuffer.AcquireTemporaryBuffer();
        try
        {
            switch (this.TypeData.Type)
            {
                case MacrogameLocationType.HumanUsableSite:
                    if (this.HumanSiteType == HumanSiteType.WindShelter && this.IsBasicShelter)
                    {
                        sb.Add(Language.Current.GetValue("HumanUsableSiteType_Name_BasicShelter"));
                    }
                    else if (HumanSiteType == HumanSiteType.None)
                    {
                        //blank
                    }
                    else if (this.HumanSiteType == HumanSiteType.Settlement)
                    {
                        sb.Add(Language.Current.GetValue("HumanUsableSiteType_Name_Settlement")).Add(": ");
                        sb.Add(Name);
                    }
                    else
                        sb.Add(TypeData.NameByHumanUsableSiteType[(int)this.HumanSiteType]);
                    break;
                default:
                    sb.Add(TypeData.Name);
                    break;
            }

            return sb.ToString();
        }
        finally
        {
            ZenmevelCharacterBuffer.ReleaseTemporaryBuffer();
        }
    }
    /// <summary>
    /// Same buffer pattern as the summary. Human sites use the per-kind description table, with
    /// special text for basic shelters and empty text for None; other types switch to the destroyed
    /// description once destroyed, if one exists.
    /// </summary>
    public string GetDescriptionForRegionTooltip()
    {
        ZenmevelCharacterBuffer sb = ZenmevelCharacterBuffer.AcquireTemporaryBuffer();
        try
        {
            switch (this.TypeData.Type)
            {
                case MacrogameLocationType.HumanUsableSite:
                    if (this.HumanSiteType == HumanSiteType.WindShelter && this.IsBasicShelter)
                    {
                        sb.Add(Language.Current.GetValue("HumanUsableSiteType_Description_BasicShelter"));
                    }
                    else if (HumanSiteType == HumanSiteType.None)
                    {
                        //blank
                    }
                    else
                        sb.Add(TypeData.DescriptionByHumanUsableSiteType[(int)this.HumanSiteType]);
                    break;
                default:
                    if (hasBeenDestroyed && TypeData.DestroyedDescription != null)
                    {
                        sb.Add(TypeData.DestroyedDescription);
                    }
                    else
                    {
                        sb.Add(TypeData.Description);
                    }
                    break;
            }

            return sb.ToString();
        }
        finally
        {
            ZenmevelCharacterBuffer.ReleaseTemporaryBuffer();
        }
    }

    /// <summary>
    /// Returns the first resident in list order whose descriptor and entity exist, whose stamina is
    /// above 0, and who has no associated player account; null if none qualify.
    /// </summary>
    public NPCStateDescriptor GetFirstLivingNPC()
    {
        if (ResidentNPCIDs == null)
            return null;
        NPCStateDescriptor desc;
        for (int i = 0; i < ResidentNPCIDs.Count; i++)
        {
            desc = World.Instance.FindDescriptorForNPC(ResidentNPCIDs[i]);
            if (desc == null || desc.Entity == null || desc.Entity.CurrentStamina <= 0)
                continue;
            if (desc.Entity.GetAssociatedPlayerAccount() != null)
                continue;
            return desc;
        }
        return null;
    }
    /// <summary>
    /// True if any resident with a descriptor has the given profession; stamina and player accounts
    /// are not checked here.
    /// </summary>
    public bool GetHasNPCWithProfession(GuardianPowerProfessionType ProfessionType)
    {
        if (ResidentNPCIDs == null)
            return false;
        NPCStateDescriptor desc;
        for (int i = 0; i < ResidentNPCIDs.Count; i++)
        {
            desc = World.Instance.FindDescriptorForNPC(ResidentNPCIDs[i]);
            if (desc == null)
                continue;
            if (desc.GuardianPowerProfessionType != ProfessionType)
                continue;
            return true;
        }
        return false;
    }
}
