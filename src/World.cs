/*
 * Holds the shared game world (player accounts, continents, super regions, regions, NPC
 * descriptors, tactical units and primary-key counters) and saves it as world.dat plus
 * regions.dat. A load clears the old game, reads the metadata, adds each region through AddRegion,
 * which rebuilds the coordinate index and per-category region lists, then runs the pre-continent
 * upgrade, data patchup, version upgrades and repairs in that order. During play it grants enchant
 * items from pooled points, builds continents batch by batch, floods wind-shelter distances and
 * vortex blocking over the region grid, and keeps chunks alive on timers. Many paths branch on
 * Game.Instance.ProcessMode.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Object=UnityEngine.Object;
using UnityEngine;

public class World {
    /// <summary>
    /// Methods here read state both as Instance.X and as plain X; these name the same fields only
    /// when the method is called on Instance itself.
    /// </summary>
    public static readonly World Instance = new World();

    /// <summary>
    /// Value NextAttackAtEscalation holds on a new World and after ClearAllState; it is saved with
    /// the world and read back from version 46 on.
    /// </summary>
    private const int STARTING_NEXT_ATTACK_AT_ESCALATION = 2000;
    /// <summary>
    /// A player can take an enchant while TotalCollectedEnchantPoints minus that player's
    /// SpentEnchantPoints is at least 133, and each granted item adds 133 to SpentEnchantPoints
    /// unless the grant is free.
    /// </summary>
    private const int ENCHANT_COST = 133;
    /// <summary>
    /// Static scratch lists shared by every World and refilled on each enchant roll; the Fill
    /// methods clear them before filling and CheckForGrantingEnchant clears them after use, so they
    /// hold nothing meaningful between calls.
    /// </summary>
    private static readonly List<InventoryItemTypeData> temp_EligibleEnchantItemTypes = new List<InventoryItemTypeData>();
    private static readonly List<OngoingConditionTypeData> temp_EligibleEnchantConditionTypes = new List<OngoingConditionTypeData>();
    /// <summary>
    /// Condition types that failed their availability roll while one enchant item is built; it is
    /// cleared before and after each item's bonus picks, so a failed roll excludes a type only for
    /// the rest of that item.
    /// </summary>
    private static readonly List<OngoingConditionType> temp_ExcludedByRandomEnchantConditionTypes = new List<OngoingConditionType>();

    #region public member variables
    #region serialized
    /// <summary>
    /// Fields from here to the not-serialized group are written by SerializeWorldMetadataTo and
    /// read back by DeserializeWorldMetadataFrom, except AllRegions, whose regions go to
    /// regions.dat or follow the metadata in the network form, and the coordinate lookup, which
    /// AddRegion rebuilds.
    /// </summary>
    public readonly List<PlayerAccount> AllPlayerAccounts = new List<PlayerAccount>();
    public readonly List<Continent> AllContinents = new List<Continent>();
    public readonly List<SuperRegion> AllSuperRegions = new List<SuperRegion>();
    public readonly List<Region> AllRegions = new List<Region>();
    //so that these are unique and consecutive, these should not have access outside the world class
    private readonly ZenmevelSparseLookup<int, ZenmevelSparseLookup<int, Region>> RegionLookupByColumnAndRow = ZenmevelSparseLookup<int, ZenmevelSparseLookup<int, Region>>.Create();
    
    /// <summary>
    /// Enchant points pooled for the whole world; each PlayerAccount keeps its own
    /// SpentEnchantPoints against this total.
    /// </summary>
    public int TotalCollectedEnchantPoints = 0;
	/// <summary>
	/// Saved with the world and read from version 46 on; ClearAllState sets it back to 0.
	/// </summary>
	public int CurrentEscalation = 0;
	public int NextAttackAtEscalation = STARTING_NEXT_ATTACK_AT_ESCALATION;
	
	/// <summary>
	/// Defaults for new worlds; ClearAllState restores these three values, and worlds older than
	/// version 33 load with the combat and strategic ones.
	/// </summary>
	public CombatDifficultyLevel CombatDifficulty = CombatDifficultyLevel.d3_Adept;
	public PlatformingDifficultyLevel PlatformingDifficulty = PlatformingDifficultyLevel.d3_ICanJumpThankYou;
	public StrategicDifficultyLevel StrategicDifficulty = StrategicDifficultyLevel.d3_Wily;
    
    public readonly List<NPCStateDescriptor> NPCStateDescriptors = new List<NPCStateDescriptor>();
    public GameStartType GameStartType = global::GameStartType.Normal;
    /// <summary>
    /// Forced back to false on load unless Game.Instance.IsDeveloperMode; a test world skips
    /// AddDefaultStartingWorldEvents when a world older than version 26 is upgraded.
    /// </summary>
    public bool IsTestWorld = false;
    public bool HasSeededInitialWorldEvents = false;
    /// <summary>
    /// Last game-entity key handed out per ID stamp, indexed by the stamp: slot 0 for servers,
    /// single player and clients during GameStart, slot SlotOnServer + 1 for other clients. Each
    /// entry counts up on its own, and the stamp in the high bits keeps the resulting IDs apart.
    /// </summary>
    public long[] GlobalLastGameEntityPrimaryKeyID = new long[MAX_SLOTS_ON_SERVER];
    /// <summary>
    /// Each of these counters holds the last key issued; the matching GetNext method pre-increments
    /// it, so after ClearAllState the first key issued is 1.
    /// </summary>
    public int GlobalLastChunkPrimaryKeyID = 0;
    public int GlobalLastRegionPrimaryKeyID = 0;
    public int GlobalLastDungeonPrimaryKeyID = 0;
    public int GlobalLastSuperRegionPrimaryKeyID = 0;
    public int GlobalLastPlayerPrimaryKeyID = 0;
    public int GlobalLastMacrogameLocationPrimaryKeyID = 0;
    public int GlobalLastTacticalUnitPrimaryKeyID = 0;
    public int GlobalLastContinentPrimaryKeyID = 0; 
    public int GlobalLastMissionPrimaryKeyID = 0; 
    public int GlobalLastMacrogameEnvironmentalThreatPrimaryKeyID = 0; 
    public readonly List<TacticalUnit> TacticalUnits = new List<TacticalUnit>();
    /// <summary>
    /// Drives CurrentTimeOfDay, seasons, node dates and GetWorldEventTimestamp; worlds older than
    /// version 83 copy it into WorldSecondActuallyPlayed on load.
    /// </summary>
    public long WorldSecondForDateTimePurposes = 0;       
    public long WorldSecondActuallyPlayed = 0;
    /// <summary>
    /// One flag per UnlockConditionType value, indexed by the enum's integer value; saved as a
    /// count followed by the indexes that are true, and indexes outside this range are skipped on
    /// load.
    /// </summary>
    public bool[] UnlockedConditionStates = new bool[Enum.GetValues(typeof(UnlockConditionType)).Length];
    /// <summary>
    /// Written only to disk saves, never in the network form of the metadata.
    /// </summary>
    public readonly List<int> BannedCustomerIDs = new List<int>();
    /// <summary>
    /// Written only to disk saves, the first two read from version 95, the CP flag from 96 and the
    /// difficulty flag from 98; a network load leaves all four at their current values.
    /// </summary>
    public bool DefaultUseGlyphTransplantPermission = true;
    public bool DefaultUseGuardianScrollPermission = true;
    public bool DefaultIncreaseCPPermission = true;
    public bool DefaultChangeDifficultyPermission = true;
    #endregion

    #region not serialized
    /// <summary>
    /// Chunks loaded into memory, each with a keepalive timer that CheckForChunksNeedingSavedToDisk
    /// counts down; expired chunks are saved and dropped from this list.
    /// </summary>
    public readonly List<Chunk> ChunksInMemory = new List<Chunk>();
    /// <summary>
    /// AddRegion fills these category lists from each region's locations as regions load or are
    /// generated, and RemoveRegion takes regions out again; in this class RegionsWithFriendlyNPCs
    /// is filled only by PerformPostWorldDeserializationDataPatchup.
    /// </summary>
    public readonly List<Region> RegionsWithHumanUsableSites = new List<Region>();
    public readonly List<Region> RegionsWithSettlements = new List<Region>();
    public readonly List<Region> RegionsWithEvilOutposts = new List<Region>();
    public readonly List<Region> RegionsWithEvilOverlords = new List<Region>();
    public readonly List<Region> RegionsWithFriendlyNPCs = new List<Region>();
    public readonly List<Region> RegionsWithVortexPylons = new List<Region>();
    /// <summary>
    /// World-map coordinates that a living pylon pair blocks but where no region exists yet;
    /// AddRegion sets BlockedByVortex on a region that appears at one of these and drops that
    /// coordinate.
    /// </summary>
    private readonly List<ZenmevelPoint> RegionsThatWillBeBlockedByVortexWhenTheyExist = new List<ZenmevelPoint>();

    /// <summary>
    /// Reset to 0 by ClearAllState together with AccumulatedPartialElapsedSeconds.
    /// </summary>
    public float SecondsSinceLastEventTick;
    /// <summary>
    /// Reused result list for FindNPCs; every caller gets this same instance back.
    /// </summary>
    private readonly List<NPCStateDescriptor> tempList_FindNPCs = new List<NPCStateDescriptor>();
    public float AccumulatedPartialElapsedSeconds = 0f;
    
    /// <summary>
    /// Folder name under Worlds/ that saves write to and the lock path is built from;
    /// LoadWorldFromDisk sets it before its existence checks.
    /// </summary>
    public string WorldFilename = "";
    
    /// <summary>
    /// non-sim as it is ONLY for the client to know that it can abdandon an in-use chunk
    /// </summary>
    public int IDOfLastChunkDumpedFromMemoryAsClientNonSim = -999;

    public System.DateTime StartedPlayingAt = DateTime.MinValue;
    /// <summary>
    /// Reset to DateTime.Now by ClearAllState.
    /// </summary>
    public System.DateTime LastWorldSaveSecond = DateTime.Now;
    #endregion
    #endregion

    /// <summary>
    /// A day is 600 world seconds and the clock is offset by 200, so second 0 gives (200 % 600) /
    /// 600 * 24 = 8.0 hours and second 400 gives 0.0, the start of the next day.
    /// </summary>
    public float CurrentTimeOfDay {
        get {
            return ((200+WorldSecondForDateTimePurposes) % 600) / 600f * 24f; //start at tick 200 in, and 600 ticks is a day long
        }
    }

    /// <summary>
    /// Both this and GetCurrentNodeDate convert Instance's WorldSecondForDateTimePurposes through
    /// Configuration, not this object's own field.
    /// </summary>
    public int CurrentSeason {
        get {
            return Configuration.SecondsToCurrentSeason(Instance.WorldSecondForDateTimePurposes);
        }
    }

    public NodeDate GetCurrentNodeDate() {
        return Configuration.SecondsToNodeDate(Instance.WorldSecondForDateTimePurposes);
    }

    /// <summary>
    /// Same 200-second offset and 600-second day as CurrentTimeOfDay, counted from 1: second 0
    /// gives 200 / 600 + 1 = 1, and second 400 gives 600 / 600 + 1 = 2, the moment CurrentTimeOfDay
    /// wraps to 0.
    /// </summary>
    public int GetWorldEventTimestamp() {
        //today this is the current journey day
        return (int)((200+WorldSecondForDateTimePurposes) / 600) + 1;
    }
    
    /// <summary>
    /// Returns the settlement name of the first continent in AllContinents, or the placeholder
    /// "???" when there are no continents or that continent has no settlement.
    /// </summary>
    public string GetNameOfFirstSettlement() {
        string Result = "???";
        if (Instance.AllContinents.Count > 0) {
            Continent Continent = Instance.AllContinents[0];
            MacrogameLocation Settlement = Continent.GetSettlement();
            if (Settlement != null) Result = Settlement.Name;
        }
        return Result;
    }

    #region save & load
    /// <summary>
    /// Writes the metadata as delimited values in an order DeserializeWorldMetadataFrom must read
    /// back field for field; a new field here needs a matching read there, gated on a raised
    /// WORLD_SERIALIZATION_VERSION. The network form adds the region count and all regions and
    /// leaves out banned IDs and default permissions.
    /// </summary>
    public void SerializeWorldMetadataTo(ZenmevelSerializationBuffer OutputBuffer, bool IsForSendingOverNetwork) {
        // A game version of 1000 comes first; the reader throws on any larger value, so a file
        // from a newer game is refused.
        OutputBuffer.Add(1000);
        OutputBuffer.AddDelimiterAnd(WORLD_SERIALIZATION_VERSION);
        OutputBuffer.AddDelimiterAnd(GlobalLastPlayerPrimaryKeyID);
        OutputBuffer.AddDelimiterAnd(GlobalLastSuperRegionPrimaryKeyID);
        OutputBuffer.AddDelimiterAnd(GlobalLastRegionPrimaryKeyID);
        OutputBuffer.AddDelimiterAnd(GlobalLastDungeonPrimaryKeyID);
        OutputBuffer.AddDelimiterAnd(GlobalLastChunkPrimaryKeyID);
        // One counter per server slot, MAX_SLOTS_ON_SERVER values, read back the same way for
        // version 53 and later.
        for (int i = 0; i < GlobalLastGameEntityPrimaryKeyID.Length; i++) {
            OutputBuffer.AddDelimiterAnd(GlobalLastGameEntityPrimaryKeyID[i]);
        }
        OutputBuffer.AddDelimiterAnd(GlobalLastMacrogameLocationPrimaryKeyID);
        OutputBuffer.AddDelimiterAnd(GlobalLastTacticalUnitPrimaryKeyID);
        OutputBuffer.AddDelimiterAnd(GlobalLastContinentPrimaryKeyID);
        OutputBuffer.AddDelimiterAnd(GlobalLastMissionPrimaryKeyID);
        OutputBuffer.AddDelimiterAnd(GlobalLastMacrogameEnvironmentalThreatPrimaryKeyID);
        OutputBuffer.AddDelimiterAnd(IsTestWorld);
        OutputBuffer.AddDelimiterAnd((int)this.GameStartType);
        OutputBuffer.AddDelimiterAnd(HasSeededInitialWorldEvents);
        // Player count sits between the flags and the difficulties; for versions before 70 the
        // reader also skips two retired values after it.
        OutputBuffer.AddDelimiterAnd(AllPlayerAccounts.Count);
        OutputBuffer.AddDelimiterAnd((int)CombatDifficulty);
        OutputBuffer.AddDelimiterAnd((int)StrategicDifficulty);
        OutputBuffer.AddDelimiterAnd((int)PlatformingDifficulty);
        OutputBuffer.AddDelimiterAnd(AllContinents.Count);
        OutputBuffer.AddDelimiterAnd(AllSuperRegions.Count);
        // Written only for the network, since disk saves keep regions in regions.dat; the reader
        // takes this value only when IsFromTheNetwork.
        if (IsForSendingOverNetwork) OutputBuffer.AddDelimiterAnd(AllRegions.Count);
        OutputBuffer.AddDelimiterAnd(NPCStateDescriptors.Count);

        // Each record starts on a new line, and the counts above tell the reader how many of each
        // follow, in this order: players, continents, super regions, NPC descriptors.
        for (int i = 0; i < AllPlayerAccounts.Count; i++) {
            OutputBuffer.AddNewLineDelimiter();
            AllPlayerAccounts[i].SerializeTo(OutputBuffer, IsForSendingOverNetwork);
        }
        for (int i = 0; i < AllContinents.Count; i++) {
            OutputBuffer.AddNewLineDelimiter();
            AllContinents[i].SerializeTo(OutputBuffer);
        }
        for (int i = 0; i < AllSuperRegions.Count; i++) {
            OutputBuffer.AddNewLineDelimiter();
            AllSuperRegions[i].SerializeTo(OutputBuffer);
        }
        for (int i = 0; i < NPCStateDescriptors.Count; i++) {
            OutputBuffer.AddNewLineDelimiter();
            NPCStateDescriptors[i].SerializeTo(OutputBuffer, IsForSendingOverNetwork);
        }
        // Tactical units carry their own count here rather than in the header.
        OutputBuffer.AddNewLineDelimiter();
        OutputBuffer.Add(TacticalUnits.Count);
        for (int i = 0; i < TacticalUnits.Count; i++) {
            OutputBuffer.AddNewLineDelimiter();
            TacticalUnits[i].SerializeTo(OutputBuffer);
        }
        // The two clock values follow the last tactical unit on the same line.
        OutputBuffer.AddDelimiterAnd(WorldSecondForDateTimePurposes);
        OutputBuffer.AddDelimiterAnd(WorldSecondActuallyPlayed);
        
        OutputBuffer.AddNewLineDelimiter();
        // Unlocked condition flags are stored sparsely: the number of true entries, then the index
        // of each.
        int Count = 0;
        for (int i = 0; i < UnlockedConditionStates.Length; i++) {
            if (UnlockedConditionStates[i]) Count++;
        }
        OutputBuffer.Add(Count);
        for (int i = 0; i < UnlockedConditionStates.Length; i++) {
            if (UnlockedConditionStates[i]) {
                OutputBuffer.AddDelimiterAnd(i);
            }
        }
        OutputBuffer.AddNewLineDelimiter();
        // Two passes over the unlock data: passing null only counts the types that have data to
        // write, and the second pass writes them, so the count precedes the records the reader
        // loops over.
        UnlockConditionTypeData Data;
         Count = 0;
        for (int i = 0; i < UnlockConditionTypeData.Lookup.Length; i++) {
            Data = UnlockConditionTypeData.Lookup[i];
            if (Data == null) continue;
            if (Data.SerializeIfNotUnlockedAndHasData(null)) Count++;
        }
        OutputBuffer.Add(Count);
        for (int i = 0; i < UnlockConditionTypeData.Lookup.Length; i++) {
            Data = UnlockConditionTypeData.Lookup[i];
            if (Data == null) continue;
            Data.SerializeIfNotUnlockedAndHasData(OutputBuffer);
        }

        OutputBuffer.AddNewLineDelimiter();
        // CalculateWorkingUnlockedClues fills Mystery.WorkingUnlockedClues, which is written as
        // type and index pairs and then cleared so the shared list is empty after the save.
        Mystery.CalculateWorkingUnlockedClues();
        OutputBuffer.Add(Mystery.WorkingUnlockedClues.Count);
        for (int i = 0; i < Mystery.WorkingUnlockedClues.Count; i++) {
            MysteryEntry Entry = Mystery.WorkingUnlockedClues[i];
            OutputBuffer.AddDelimiterAnd((int)Entry.MysteryType);
            OutputBuffer.AddDelimiterAnd(Entry.Index);
        }
        Mystery.WorkingUnlockedClues.Clear();
        
        // Enchant points and the two escalation values follow the clues; the reader takes them
        // from versions 73 and 46 on.
        OutputBuffer.AddDelimiterAnd(TotalCollectedEnchantPoints);
        OutputBuffer.AddDelimiterAnd(CurrentEscalation);
        OutputBuffer.AddDelimiterAnd(NextAttackAtEscalation);
        
        // Banned IDs and the four default permission flags stay out of the network form, and the
        // reader skips them when IsFromTheNetwork.
        if (!IsForSendingOverNetwork) {
            OutputBuffer.AddDelimiterAnd(BannedCustomerIDs.Count);
            for (int i = 0; i < BannedCustomerIDs.Count; i++) OutputBuffer.AddDelimiterAnd(BannedCustomerIDs[i]);
        }

        if (!IsForSendingOverNetwork)
        {
            OutputBuffer.AddDelimiterAnd(DefaultUseGlyphTransplantPermission);
            OutputBuffer.AddDelimiterAnd(DefaultUseGuardianScrollPermission);
            OutputBuffer.AddDelimiterAnd(DefaultIncreaseCPPermission);
            OutputBuffer.AddDelimiterAnd(DefaultChangeDifficultyPermission);
        }
        
        // Regions come only in the network form, preceded by their own serialization version for
        // Region.DeserializeFrom on the receiving side.
        if (IsForSendingOverNetwork) {
            OutputBuffer.AddDelimiterAnd(52); //region serialization version
            for (int i = 0; i < AllRegions.Count; i++) {
                OutputBuffer.AddNewLineDelimiter();
                AllRegions[i].SerializeTo(OutputBuffer, IsForSendingOverNetwork);
            }
        }
    }

    /// <summary>
    /// Reads fields in the order SerializeWorldMetadataTo writes them and appends to the lists
    /// already on this object, so they must be empty beforehand or old entries remain. Fields added
    /// at a given version are read only when the stored version is at least that number, and fields
    /// later dropped are still read and discarded for older files. Returns the stored version for
    /// the upgrade and repair steps.
    /// </summary>
    public int DeserializeWorldMetadataFrom(ZenmevelDeserializationBuffer InputBuffer, bool IsFromTheNetwork) {
        int GameVersion = InputBuffer.ReadInt32();
        // The message names 1000 as the current game version, the same value the writer puts
        // first.
        if (GameVersion > 1000) throw new Exception("Error, current Game.GameVersion is " + 1000 + " and trying to load world of version " + GameVersion);
        // The world serialization version, compared throughout the rest of this method and
        // returned to the caller.
        int Version = InputBuffer.ReadInt32();
        this.GlobalLastPlayerPrimaryKeyID = InputBuffer.ReadInt32();
        this.GlobalLastSuperRegionPrimaryKeyID = InputBuffer.ReadInt32();
        this.GlobalLastRegionPrimaryKeyID = InputBuffer.ReadInt32();
        this.GlobalLastDungeonPrimaryKeyID = InputBuffer.ReadInt32();
        this.GlobalLastChunkPrimaryKeyID = InputBuffer.ReadInt32();
		// Before version 53 there was one entity key counter, which goes into slot 0; later
		// versions store one per slot.
		if (Version < 53) {
			this.GlobalLastGameEntityPrimaryKeyID[0] = InputBuffer.ReadInt64();
		} else {
			for (int i = 0; i < GlobalLastGameEntityPrimaryKeyID.Length; i++) GlobalLastGameEntityPrimaryKeyID[i] = InputBuffer.ReadInt64();
		}
        this.GlobalLastMacrogameLocationPrimaryKeyID = InputBuffer.ReadInt32();
        // Versions before 93 and before 92 hold three and four retired values in these places;
        // they are read only to keep the buffer position in step.
        if (Version < 93) {
            InputBuffer.ReadInt32();
            InputBuffer.ReadInt32();
            InputBuffer.ReadInt32();
        }
        this.GlobalLastTacticalUnitPrimaryKeyID = InputBuffer.ReadInt32();
        if (Version < 92) {
            InputBuffer.ReadInt32();
            InputBuffer.ReadInt32();
            InputBuffer.ReadInt32();
            InputBuffer.ReadInt32();
        }
        // Counters added later (continents at 56, missions at 58, threats at 65) keep their
        // current values when loading older worlds.
        if (Version >= 56) {
            this.GlobalLastContinentPrimaryKeyID = InputBuffer.ReadInt32(); 
        }
        if (Version >= 58) {
            this.GlobalLastMissionPrimaryKeyID = InputBuffer.ReadInt32(); 
        }
        if (Version >= 65) {
            this.GlobalLastMacrogameEnvironmentalThreatPrimaryKeyID = InputBuffer.ReadInt32();
        }
        this.IsTestWorld = InputBuffer.ReadBool();
        if (Version >= 89) this.GameStartType = (GameStartType)InputBuffer.ReadInt32();
        // Test-world status survives a load only in developer mode.
        if (!Game.Instance.IsDeveloperMode) IsTestWorld = false;
        // Versions 21 to 29 hold a boolean here that is read and discarded; versions before 21
        // have none and load with HasSeededInitialWorldEvents false.
        if (Version >= 21) {
            if (Version >= 30) this.HasSeededInitialWorldEvents = InputBuffer.ReadBool();
            else InputBuffer.ReadBool();
        } else HasSeededInitialWorldEvents = false;
        int TotalNumPlayers = InputBuffer.ReadInt32();
        if (Version < 70) {
            InputBuffer.ReadInt32(); //MaxPlayers
            InputBuffer.ReadInt32(); //BaseClientSpawnCount
        }
        // Worlds before version 33 get the default combat and strategic levels, and worlds before
        // 91 copy the combat level's integer value into the platforming level.
        if (Version >= 33) {
            CombatDifficulty = (CombatDifficultyLevel)InputBuffer.ReadInt32();
            StrategicDifficulty = (StrategicDifficultyLevel)InputBuffer.ReadInt32();
        } else {
            CombatDifficulty = CombatDifficultyLevel.d3_Adept;
            StrategicDifficulty = StrategicDifficultyLevel.d3_Wily;
        }
        if (Version >= 91) PlatformingDifficulty = (PlatformingDifficultyLevel)InputBuffer.ReadInt32();
        else PlatformingDifficulty = (PlatformingDifficultyLevel)CombatDifficulty;
        // Continents arrived in version 56; older worlds load none here, and
        // UpgradeOldWorlds_FromBeforeContinents later builds one around the loaded super regions.
        int AllContinentsCount = 0;
        if (Version >= 56) {
            AllContinentsCount = InputBuffer.ReadInt32();
        }
        int AllSuperRegionsCount = InputBuffer.ReadInt32();
        // Matches the writer, which includes the region count only in the network form.
        int AllRegionsCount = IsFromTheNetwork ? InputBuffer.ReadInt32() : 0;
        int AllNPCStateDescriptorsCount = (Version >= 3) ? InputBuffer.ReadInt32() : 0;
        
        // Records follow in the header's order, and each DeserializeFrom receives the stored
        // version so it can read its own older layouts.
        for (int i = 0; i < TotalNumPlayers; i++) AllPlayerAccounts.Add(PlayerAccount.DeserializeFrom(InputBuffer, Version, IsFromTheNetwork));
        if (Version >= 56) {
            for (int i = 0; i < AllContinentsCount; i++) {
                AllContinents.Add(Continent.DeserializeFrom(InputBuffer, Version, GameVersion));
            }
        }
        for (int i = 0; i < AllSuperRegionsCount; i++) AllSuperRegions.Add(SuperRegion.DeserializeFrom(InputBuffer, Version));
        for (int i = 0; i < AllNPCStateDescriptorsCount; i++) NPCStateDescriptors.Add(NPCStateDescriptor.DeserializeFrom(InputBuffer, Version, IsFromTheNetwork));

        //tactical
        int TacticalUnitCount = InputBuffer.ReadInt32();
        for (int i = 0; i < TacticalUnitCount; i++) TacticalUnits.Add(TacticalUnit.DeserializeFrom(InputBuffer, Version, true));
        // Versions before 92 store battlefields, text scenarios and a story web here, handed to
        // Configuration's deserializers with the stored version; the count variable is reused for
        // each.
        if (Version < 92) {
            TacticalUnitCount = InputBuffer.ReadInt32();
            for (int i = 0; i < TacticalUnitCount; i++) Configuration.DeserializeTacticalBattlefield(InputBuffer, Version);
            TacticalUnitCount = InputBuffer.ReadInt32();
            for (int i = 0; i < TacticalUnitCount; i++) Configuration.DeserializeTextScenario(InputBuffer, Version);
            Configuration.DeserializeStoryWeb(InputBuffer, Version);
        }
        // Worlds before version 15 keep the clock at its current value, 0 after ClearAllState, and
        // worlds before 83 count all elapsed world time as played time.
        if (Version >= 15) WorldSecondForDateTimePurposes = InputBuffer.ReadInt64();
        if (Version >= 83) {
            WorldSecondActuallyPlayed = InputBuffer.ReadInt64();
        } else {
            WorldSecondActuallyPlayed = WorldSecondForDateTimePurposes;
        }
        // Versions 23 to 65 store a value here that is read and discarded.
        if (Version >= 23 && Version < 66) InputBuffer.ReadInt32(); //NumFaithPoints

        if (Version < 56) {
            //used to be the regionMetadata table was in the world file in this era; now it is a seperate db
            int DummyCount = InputBuffer.ReadInt32();
            for (int i = 0; i < DummyCount; i++) {
                InputBuffer.ReadInt32();
                InputBuffer.ReadInt32();
                InputBuffer.ReadInt32();
                InputBuffer.ReadInt32();
            }
        }

        // Versions 26 to 84 store world events, which are handed to
        // Configuration.DeserializeWorldEvent.
        if (Version >= 26 && Version < 85) {
            int NumEvents = InputBuffer.ReadInt32();
            for (int i = 0; i < NumEvents; i++) Configuration.DeserializeWorldEvent(InputBuffer, Version);
        }

        // Versions 32 to 67 store discovered time periods, replayed through
        // AddDiscoveredSettlementTimePeriod with the generation flag raised so each goes through
        // Unlock with a null result; the previous flag value is restored even if that throws.
        // Version 68 and later store the unlock flags and unlock data the writer emits.
        if (Version >= 32 && Version < 68) {
            int NumTPDiscovered = InputBuffer.ReadInt32();
            bool OldValue = Game.Instance.IsInInitialWorldRegionGenerationOrWorldUpgrade;
            Game.Instance.IsInInitialWorldRegionGenerationOrWorldUpgrade = true;
            try {
                for (int i = 0; i < NumTPDiscovered; i++) AddDiscoveredSettlementTimePeriod((TimePeriod)InputBuffer.ReadInt32(), false, null);
            } finally {
                Game.Instance.IsInInitialWorldRegionGenerationOrWorldUpgrade = OldValue;
            }
        }
        else if (Version >= 68) {
            int NumThatAreUnlocked = InputBuffer.ReadInt32();
            for (int i = 0; i < NumThatAreUnlocked; i++) {
                int UnlockedIndex = InputBuffer.ReadInt32();
                // Indexes outside the enum's current range are skipped instead of throwing.
                if (UnlockedIndex < 0 || UnlockedIndex >= UnlockedConditionStates.Length) continue;
                UnlockedConditionStates[UnlockedIndex] = true;
            }
            int NumWithData = InputBuffer.ReadInt32();
            for (int i = 0; i < NumWithData; i++) UnlockConditionTypeData.DeSerialize(InputBuffer);
        }

        // Clues from version 94 on are restored through Mystery.SilentUnlockMysteryClueByIndex by
        // type and index.
        if (Version >= 94) {
            int NumClues = InputBuffer.ReadInt32();
            for (int i = 0; i < NumClues; i++) {
                MysteryType Type = (MysteryType)InputBuffer.ReadInt32();
                int Index = InputBuffer.ReadInt32();
                Mystery.SilentUnlockMysteryClueByIndex(Type, Index);
            }
        }
        
        UnlockConditionTypeData.PostWorldLoadCleanup();//done after loading it, since the data is all deserialized already

        // Worlds before version 73 keep the current enchant total, 0 after a clear.
        if (Version >= 73) TotalCollectedEnchantPoints = InputBuffer.ReadInt32();
        if (Version >= 46) {
            CurrentEscalation = InputBuffer.ReadInt32();
            NextAttackAtEscalation = InputBuffer.ReadInt32();
        }
        if (Version >= 49 && Version < 70) InputBuffer.ReadInt32(); //MusicLevel

        // Disk-only fields: banned customer IDs from version 93, two default permissions from 95,
        // the CP permission from 96 and the difficulty permission from 98; ones not present keep
        // their current values.
        if (!IsFromTheNetwork && Version >= 93) {
            int Count = InputBuffer.ReadInt32();
            for (int i = 0; i < Count; i++) this.BannedCustomerIDs.Add(InputBuffer.ReadInt32());
        }

        if (!IsFromTheNetwork && Version >= 95)
        {
            this.DefaultUseGlyphTransplantPermission = InputBuffer.ReadBool();
            this.DefaultUseGuardianScrollPermission = InputBuffer.ReadBool();
            if (Version >= 96)
            {
                this.DefaultIncreaseCPPermission = InputBuffer.ReadBool();
            }
            if (Version >= 98)
            {
                this.DefaultChangeDifficultyPermission = InputBuffer.ReadBool();
            }
        }

        // Network form only: regions use the region version read just before them, and AddRegion
        // registers each in the coordinate lookup and category lists.
        if (IsFromTheNetwork) {
            int OtherVersion = InputBuffer.ReadInt32();
            for (int i = 0; i < AllRegionsCount; i++) AddRegion(Region.DeserializeFrom(InputBuffer, OtherVersion, IsFromTheNetwork));
        }
        
        return Version;
    }

    /// <summary>
    /// Rebuilds state that is derived rather than saved and needs the regions already added:
    /// tactical units re-resolve their regions, RegionsWithFriendlyNPCs is refilled from friendly
    /// NPCs, continents are told to recompute, and wind-shelter distances are recalculated.
    /// </summary>
    public void PerformPostWorldDeserializationDataPatchup() {
        //make sure all tactical units are pointing to real stuff
        for (int i = 0; i < Instance.TacticalUnits.Count; i++) {
            TacticalUnit Unit = Instance.TacticalUnits[i];
            // Passing the unit's own RegionID back in re-runs SetRegionID against the loaded
            // regions.
            Unit.SetRegionID(Unit.RegionID, IsForInitialWorldDeserialization: false);
        }
        for (int i = 0; i < Instance.NPCStateDescriptors.Count; i++) {
            NPCStateDescriptor NPC = Instance.NPCStateDescriptors[i];
            // Only friendly NPCs with a known region count, and the Contains check keeps one entry
            // per region.
            if (!NPC.GetIsFriendlyNPC()) continue;
            Region Region = NPC.GetRegion();
            if (Region == null) continue;
            if (!Instance.RegionsWithFriendlyNPCs.Contains(Region)) Instance.RegionsWithFriendlyNPCs.Add(Region);
        }

        for (int i = 0; i < Instance.AllContinents.Count; i++) {
            Continent Continent = Instance.AllContinents[i];
            Continent.PostWorldDeserialization_NotifyOfNeedToRecompute();
        }

        Instance.CalculateDistancesFromWindShelterNetwork();
    }

    /// <summary>
    /// Runs after UpgradeOldWorlds. Each block fixes data written by versions older than the one it
    /// checks against.
    /// </summary>
    private void PerformPostWorldDeserializationRepair(int LoadedWorldSerializationVersion) {
        // Settlements in worlds before version 50 adopt as residents the NPCs standing on the
        // region's outermost ground-level chunk; regions where that chunk ID is -1 are skipped.
        // The generation flag is true during the loop and false afterwards.
        if (LoadedWorldSerializationVersion < 50) {
            Game.Instance.IsInInitialWorldRegionGenerationOrWorldUpgrade = true;
            try {
                for (int i = 0; i < Instance.RegionsWithSettlements.Count; i++) {
                    Region Region = Instance.RegionsWithSettlements[i];
                    MacrogameLocation Settlement = Region.GetSettlement();
                    int OutermostChunkID = Region.GetOutermostGroundLevelChunkID(false);
                    if (OutermostChunkID == -1) continue;
                    for (int j = 0; j < Instance.NPCStateDescriptors.Count; j++) {
                        NPCStateDescriptor Descriptor = Instance.NPCStateDescriptors[j];
                        if (Descriptor.RegionID != Region.RegionPrimaryKeyID) continue;
                        if (Descriptor.ChunkID != OutermostChunkID) continue;
                        // Residents already listed are not added twice.
                        if (Settlement.ContainsResidentNPCID(Descriptor.Entity.PrimaryKeyID)) continue;
                        Settlement.AddResidentNPCID(Descriptor.Entity.PrimaryKeyID);
                    }
                }
            } finally {
                Game.Instance.IsInInitialWorldRegionGenerationOrWorldUpgrade = false;
            }
        }
        // Before version 51, vengeful ghosts that belong to no tactical unit are killed: stamina
        // set to zero and location set to Dead.
        if (LoadedWorldSerializationVersion < 51) {
            for (int i = 0; i < Instance.NPCStateDescriptors.Count; i++) {
                NPCStateDescriptor Descriptor = Instance.NPCStateDescriptors[i];
                if (Descriptor.Entity.TypeData.Category != GameEntityCategory.Actor || !Descriptor.Entity.TypeData.ActorSubData.IsVengefulGhost) continue;
                if (Instance.FindTacticalUnitContainingEntity(Descriptor.Entity.PrimaryKeyID) != null) continue;
                Descriptor.Entity.SetStaminaToZero();
                Descriptor.LocationType = NPCLocationType.Dead;
            }
        }
        // Before version 52, an outpost not yet destroyed is marked destroyed when no evil
        // lieutenant unit with a living member stands on the region's world-map coordinates.
        if (LoadedWorldSerializationVersion < 52) {
            for (int i = 0; i < Instance.RegionsWithEvilOutposts.Count; i++) {
                Region Region = Instance.RegionsWithEvilOutposts[i];
                MacrogameLocation Outpost = Region.FindFirstMacrogameLocationOfType(MacrogameLocationType.EvilOutpost);
                if (Outpost.HasBeenDestroyed) continue;
                bool HasLivingLieutenant = false;
                for (int j = 0; j < Instance.TacticalUnits.Count; j++) {
                    TacticalUnit Unit = Instance.TacticalUnits[j];
                    // Units are matched to the outpost by world-map coordinates, not by region ID.
                    if (Unit.CurrentRegionWorldMapCoordinates.X != Region.WorldMapCoordinateX) continue;
                    if (Unit.CurrentRegionWorldMapCoordinates.Y != Region.WorldMapCoordinateY) continue;
                    if (!Unit.IsEvilLieutenantUnit) continue;
                    if (Unit.GetFirstLivingUnit() == null) continue;
                    HasLivingLieutenant = true;
                    break;
                }
                if (HasLivingLieutenant) continue;
                Outpost.AcceptMarkAsDestroyedFromPreWorldDeserializationVersion52Repair();
            }
        }
        // Before version 75, actors whose type cannot be an NPC lose any guardian power
        // profession; descriptors without an entity are skipped.
        if (LoadedWorldSerializationVersion < 75) {
            for (int i = 0; i < Instance.NPCStateDescriptors.Count; i++) {
                NPCStateDescriptor Descriptor = Instance.NPCStateDescriptors[i];
                if (Descriptor.Entity == null || Descriptor.Entity.TypeData.Category != GameEntityCategory.Actor) continue;
                if (Descriptor.Entity.TypeData.ActorSubData.GetCanBeNPC(true, true)) continue;
                Descriptor.GuardianPowerProfessionType = GuardianPowerProfessionType.None;
            }
        }
    }

    #region upgrading old worlds
    /// <summary>
    /// Named versions for the upgrade blocks below; a block fixes worlds saved before its version,
    /// except the check against VERSION_WithMoreTimePeriods, which uses &lt;= and so includes
    /// worlds saved at 82.
    /// </summary>
    private const int VERSION_FirstVersionWithWorldUpgrades = 26;
    private const int VERSION_WithDiscoveredTimePeriodsInSettlements = 42;
    private const int VERSION_WithContinentsAndPorts = 58;
    private const int VERSION_WithGeneratedNPCsInForests = 62;
    private const int VERSION_WithSpellGemsCollectableAgainOnContinents = 63;
    private const int VERSION_WithThreatsCheck = 65;
    private const int VERSION_WithNewTimePeriodsAndUnlocks = 74;
    private const int VERSION_WithTwoItemElements = 79;
    private const int VERSION_WithMoreTimePeriods = 82;
    private const int VERSION_WithItemTierChange = 90;
    private const int VERSION_WithEvilLtFix = 97;
    //individual upgrade functions take the loaded world version, but the world serialization version is also available here for easier comparison
    private void UpgradeOldWorlds(int WorldDeserializationVersion) {
        if (WorldDeserializationVersion < VERSION_FirstVersionWithWorldUpgrades) {
            // AddDefaultStartingWorldEvents has an empty body, so this step changes nothing.
            if (!IsTestWorld) AddDefaultStartingWorldEvents();
        }
        // Trims resident lists saved before version 42, keeping only NPCs that are alive, are in a
        // chunk or waiting to migrate into one, and, for regions a human has entered, stand on the
        // chunk of the ground-level dungeon's first node. Residents with no descriptor are dropped
        // too.
        if (WorldDeserializationVersion < VERSION_WithDiscoveredTimePeriodsInSettlements) {
            for (int i = 0; i < RegionsWithSettlements.Count; i++) {
                Region Region = RegionsWithSettlements[i];
                MacrogameLocation Settlement = Region.GetSettlement();
                if (Settlement == null || Settlement.ResidentNPCIDs == null) continue;

                //ok, before this migration, this contained ALL settlements
                //now, we need to pare it down
                int ChunkIDForPrimaryEntityHolder = -1;
                // For regions no human has entered, the chunk filter stays -1 and lets any chunk
                // through.
                if (Region.HasBeenEnteredByHumanPlayer) {
                    DungeonMetadata Dungeon = Region.GetGroundLevelDungeon(true);
                    if (Dungeon != null && Dungeon.DungeonNodeList.Count > 0) {
                        DungeonNode Node = Dungeon.DungeonNodeList[0];
                        ChunkIDForPrimaryEntityHolder = Node.ChunkID;
                    }
                }
                for (int j = 0; j < Settlement.ResidentNPCIDs.Count; j++) {
                    NPCStateDescriptor Descriptor = Instance.FindDescriptorForNPC(Settlement.ResidentNPCIDs[j]);
                    if (Descriptor == null) { 
                        // RemoveAt followed by j-- keeps the loop on the entry that shifted into
                        // this index.
                        Settlement.ResidentNPCIDs.RemoveAt(j);
                        j--;
                        continue;
                    }
                    if (Descriptor.Entity.CurrentStamina > 0 //dead ones are always erased
                        && (ChunkIDForPrimaryEntityHolder == -1 || ChunkIDForPrimaryEntityHolder == Descriptor.ChunkID)
                        && (Descriptor.LocationType == NPCLocationType.WillMigrateToChunkOnNextLoad ||
                            Descriptor.LocationType == NPCLocationType.InChunk)) {
                        continue; //do not upgrade
                    }
                    //else remove them
                    Settlement.ResidentNPCIDs.RemoveAt(j);
                    j--;
                    // Both the region and the world are marked dirty so the trimmed list is saved.
                    Region.MarkAsNeedingToBeSavedToDisk();
                    MarkAsNeedingToBeSavedToDisk();
                }
            }
        }
        // Removes every structure of a deprecated type from settlements in worlds up to and
        // including version 82, with the same RemoveAt and j-- step.
        if (WorldDeserializationVersion <= VERSION_WithMoreTimePeriods) {
            for (int i = 0; i < RegionsWithSettlements.Count; i++) {
                Region Region = RegionsWithSettlements[i];
                MacrogameLocation Settlement = Region.GetSettlement();
                if (Settlement == null || Settlement.CitySubData == null) continue;
                for (int j = 0; j < Settlement.CitySubData.Structures.Count; j++) {
                    CityStructure Structure = Settlement.CitySubData.Structures[j];
                    switch (Structure.TypeData.Type)
                    {
                        case CityStructureType.Deprecated_DoNotRemove_House:
                        case CityStructureType.Deprecated_DoNotRemove_Farm:
                        case CityStructureType.Deprecated_DoNotRemove_WoodcuttersGuild:
                        case CityStructureType.Deprecated_DoNotRemove_LumberMill:
                        case CityStructureType.Deprecated_DoNotRemove_Tree:
                        case CityStructureType.Deprecated_DoNotRemove_Grave:
                        case CityStructureType.Deprecated_DoNotRemove_Library:
                        case CityStructureType.Deprecated_DoNotRemove_Warehouse:
                        case CityStructureType.Deprecated_DoNotRemove_Well:
                        case CityStructureType.Deprecated_DoNotRemove_HouseII:
                        case CityStructureType.Deprecated_DoNotRemove_HouseIII:
                        case CityStructureType.Deprecated_DoNotRemove_HouseIV:
                        case CityStructureType.Deprecated_DoNotRemove_HouseV:
                        case CityStructureType.Deprecated_DoNotRemove_GravePlot:
                        case CityStructureType.Deprecated_DoNotRemove_QuarriersGuild:
                        case CityStructureType.Deprecated_DoNotRemove_StonecuttingShop:
                        case CityStructureType.Deprecated_DoNotRemove_FurnitureShop:
                        case CityStructureType.Deprecated_DoNotRemove_Boulder:
                            Settlement.CitySubData.Structures.RemoveAt(j);
                            j--;
                            Instance.MarkAsNeedingToBeSavedToDisk();
                            break;
                    }
                }
            }
        }
        // Settlements in worlds before version 45 get 200 of each of the five consciousness shard
        // materials.
        if (WorldDeserializationVersion < 45) {
            for (int i = 0; i < RegionsWithSettlements.Count; i++) {
                Region Region = RegionsWithSettlements[i];
                MacrogameLocation Settlement = Region.GetSettlement();
                if (Settlement == null || Settlement.CitySubData == null) continue;
                Settlement.CitySubData.AddToStockpile(MaterialType.ConsciousnessShardGreen, 200);
                Settlement.CitySubData.AddToStockpile(MaterialType.ConsciousnessShardPurple, 200);
                Settlement.CitySubData.AddToStockpile(MaterialType.ConsciousnessShardRed, 200);
                Settlement.CitySubData.AddToStockpile(MaterialType.ConsciousnessShardWhite, 200);
                Settlement.CitySubData.AddToStockpile(MaterialType.ConsciousnessShardYellow, 200);
            }
        }
        // Continents in pre-58 worlds generate missions now, with the generation flag raised.
        if (WorldDeserializationVersion < VERSION_WithContinentsAndPorts) {
            //ok, the higher version worlds already have the continents defined, so we just want to reinitialize that list
            Game.Instance.IsInInitialWorldRegionGenerationOrWorldUpgrade = true;
            try {
                for (int i = 0; i < AllContinents.Count; i++) {
                    Continent Continent = AllContinents[i];
                    Continent.GenerateNewMissionsIfNeeded(null);
                }
            } finally {
                Game.Instance.IsInInitialWorldRegionGenerationOrWorldUpgrade = false;
            }
        }
        // Before version 61, player-held items whose base material may only go into a settlement
        // stockpile are moved: one unit of that material is deposited per slot holding such an
        // item, and the slot is cleared. Players without an entity, inventory, continent or
        // settlement are skipped.
        if (WorldDeserializationVersion < 61) {
            for (int i = 0; i < Instance.AllPlayerAccounts.Count; i++) {
                PlayerAccount Account = Instance.AllPlayerAccounts[i];
                GameEntity Entity = Account.CurrentlyControlledEntity;
                if (Entity == null) continue;
                if (Entity.Inventory == null) continue;
                Continent Continent = Entity.GetContinentIAmOnEvenIfNotInChunk();
                if (Continent == null) continue;
                MacrogameLocation Settlement = Continent.GetSettlement();
                if (Settlement == null || Settlement.CitySubData == null) continue;
                for (int j = 0; j < Entity.Inventory.AllInventoryLists.Count; j++) {
                    List<InventorySlot[]> RowList = Entity.Inventory.AllInventoryLists[j];
                    for (int k = 0; k < RowList.Count; k++) {
                        InventorySlot[] SlotRow = RowList[k];
                        for (int lcv = 0; lcv < SlotRow.Length; lcv++) {
                            InventorySlot Slot = SlotRow[lcv];
                            if (Slot.Item == null) continue;
                            if (Slot.Item.BaseMaterialType == MaterialType.None) continue;
                            MaterialTypeData Data = MaterialTypeData.Lookup[(int)Slot.Item.BaseMaterialType];
                            if (!Data.IsMaterialThatCanOnlyBePutInTheSettlementStockpileForCrafting) continue;
                            //ok, we're going to move due specific items into the settlement
                            Entity.DepositItemInAppropriateSettlementStockpile(Slot.Item.BaseMaterialType, 1);
                            Slot.FromUpgradOldWorldsMovingItemsToSettlementStockpile_Clear();
                        }
                    }
                }
            }
        }
        // Before version 62, typeless human-usable sites are removed from every region, then
        // friendly NPC descriptors are dropped unless a typed human-usable site in their own
        // region lists them as residents.
        if (WorldDeserializationVersion < VERSION_WithGeneratedNPCsInForests) {
            for (int lcv = 0; lcv < AllRegions.Count; lcv++) {
                Region Region = AllRegions[lcv];
                if (Region.MacrogameLocations == null) continue;
                for (int i = 0; i < Region.MacrogameLocations.Count; i++) {
                    MacrogameLocation MacrogameLocation = Region.MacrogameLocations[i];
                    if (MacrogameLocation.TypeData.Type != MacrogameLocationType.HumanUsableSite) continue;
                    if (MacrogameLocation.HumanSiteType != HumanSiteType.None) continue;
                    Region.MacrogameLocations.RemoveAt(i);
                    i--;
                    continue;
                }
            }
            for (int i = 0; i < NPCStateDescriptors.Count; i++) {
                NPCStateDescriptor Descriptor = NPCStateDescriptors[i];
                if (!Descriptor.GetIsFriendlyNPC()) continue;

                bool Success = false;
                Region Region = Descriptor.GetRegion();
                if (Region != null && Region.MacrogameLocations != null) {
                    for (int j = 0; j < Region.MacrogameLocations.Count; j++) {
                        MacrogameLocation Site = Region.MacrogameLocations[j];
                        if (Site.TypeData.Type != MacrogameLocationType.HumanUsableSite) continue;
                        if (Site.HumanSiteType == HumanSiteType.None) continue;
                        if (!Site.ContainsResidentNPCID(Descriptor.Entity.PrimaryKeyID)) continue;
                        Success = true;
                        break;
                    }
                }

                if (true == Success) continue;
                // The descriptor leaves Instance's list, so i-- keeps the index on the next entry.
                Instance.NPCStateDescriptors.RemoveAt(i);
                i--;
                continue;
            }
        }
        // Before version 63, each craftable spell gem a player holds whose ability is not free at
        // tier 1 unlocks tier 1 of that ability on every continent for every player who has no
        // tier of its base type there yet.
        if (WorldDeserializationVersion < VERSION_WithSpellGemsCollectableAgainOnContinents) {
            for (int i = 0; i < Instance.AllPlayerAccounts.Count; i++)
            {
                PlayerAccount Account = Instance.AllPlayerAccounts[i];
                GameEntity Entity = Account.CurrentlyControlledEntity;
                if (Entity == null) continue;
                if (Entity.Inventory == null) continue;
                for (int j = 0; j < Entity.Inventory.AllInventoryLists.Count; j++)
                {
                    List<InventorySlot[]> RowList = Entity.Inventory.AllInventoryLists[j];
                    for (int k = 0; k < RowList.Count; k++)
                    {
                        InventorySlot[] SlotRow = RowList[k];
                        for (int lcv = 0; lcv < SlotRow.Length; lcv++)
                        {
                            InventorySlot Slot = SlotRow[lcv];
                            InventoryItem Item = Slot.Item;
                            if (Item == null) continue;
                            if (Item.TypeData.Type != InventoryItemType.SpellGem) continue;
                            if (Item.CanBeUsedToPerformAbility == AbilityType.None) continue;
                            AbilityTypeData Data = AbilityTypeData.Lookup[(int)Item.CanBeUsedToPerformAbility];
                            if (!Data.CanBeCrafted) continue;
                            if (Data.IsTier1UnlockedForFree) continue;
                            for (int ContinentID = 0; ContinentID < AllContinents.Count; ContinentID++)
                            {
                                Continent Continent = AllContinents[ContinentID];
                                for (int PlayerID = 0; PlayerID < AllPlayerAccounts.Count; PlayerID++)
                                {
                                    if (Continent.GetHighestTierUnlockedForAbilityType(AllPlayerAccounts[PlayerID], Data.BaseType, Data.IsTier1UnlockedForFree) > 0) continue;
                                    Continent.SetAvailableTierForAbilityType(AllPlayerAccounts[PlayerID], Item.CanBeUsedToPerformAbility, 1);
                                }
                            }
                        }
                    }
                }
            }
        }
        //there is no upgrade needed for 64
        if (WorldDeserializationVersion < VERSION_WithThreatsCheck) {
            // Continents in worlds before version 65 check for environmental threats as during
            // creation.
            for (int i = 0; i < Instance.AllContinents.Count; i++) Instance.AllContinents[i].CheckForAddingMacrogameEnvironmentalThreatsDuringCreationOrOldWorldUpgrade();
        }
        // Before version 74, every actor that can be an NPC has its profession and desired
        // buildings initialised with no forced profession, using the permanent random stream.
        if (WorldDeserializationVersion < VERSION_WithNewTimePeriodsAndUnlocks) {
            for (int i = 0; i < Instance.NPCStateDescriptors.Count; i++) {
                NPCStateDescriptor NPC = Instance.NPCStateDescriptors[i];
                if (NPC.Entity == null) continue;
                if (NPC.Entity.TypeData.Category != GameEntityCategory.Actor) continue;
                if (!NPC.Entity.TypeData.ActorSubData.GetCanBeNPC(true, true)) continue;
                NPC.InitializeProfessionAndDesiredBuildings(GuardianPowerProfessionType.None, Configuration.PermanentRandom);
            }
        }
        // Before version 79, midsize light-emitting enchants in on-hand usable slots are withdrawn
        // and added to the player's general inventory.
        if (WorldDeserializationVersion < VERSION_WithTwoItemElements) {
            for (int lcv2 = 0; lcv2 < Instance.AllPlayerAccounts.Count; lcv2++)
            {
                PlayerAccount Account = Instance.AllPlayerAccounts[lcv2];
                if (Account.CurrentlyControlledEntity == null) continue;
                Inventory Inventory = Account.CurrentlyControlledEntity.Inventory;
                if (Inventory == null) continue;
                for (int j = 0; j < Inventory.OnHandUsablesSlotRows.Count; j++)
                {
                    InventorySlot[] Row = Inventory.OnHandUsablesSlotRows[j];
                    for (int i = 0; i < Row.Length; i++)
                    {
                        InventorySlot Slot = Row[i];
                        InventoryItem Item = Slot.Item;
                        if (Item == null) continue;
                        if (Item.TypeData.Type == InventoryItemType.MidsizeLightEmittingEnchant)
                        {
                            for (int j2 = 0; j2 < Slot.NumberOfItems; j2++)
                                Account.CurrentlyControlledEntity.AddItemToInventory(Slot.Withdraw());
                        }
                    }
                }
            }
        }
        // Before version 81, a head item stored in the EquipmentSlotType.None slot is equipped in
        // the Head slot and the None slot emptied.
        if (WorldDeserializationVersion < 81) {
            for (int lcv2 = 0; lcv2 < Instance.AllPlayerAccounts.Count; lcv2++)
            {
                PlayerAccount Account = Instance.AllPlayerAccounts[lcv2];
                if (Account.CurrentlyControlledEntity == null) continue;
                if (Account.CurrentlyControlledEntity.CharacterInstanceSubData == null) continue;
                if (Account.CurrentlyControlledEntity.CharacterInstanceSubData.EquipmentSlots == null) continue;
                EquipmentSlot Slot = Account.CurrentlyControlledEntity.CharacterInstanceSubData.EquipmentSlots[(int)EquipmentSlotType.None];
                if (Slot == null) continue;
                InventoryItem Item = Slot.EquippedItem;
                if (Item == null) continue;
                if (Item.TypeData.MayBeEquippedInSlotType != EquipmentSlotType.Head) continue;
                Account.CurrentlyControlledEntity.EquipItemInSlot(Item, EquipmentSlotType.Head);
                Slot.EquippedItem = null;
            }
        }
        // Before version 90, each settlement gets a Lumbermancy, Stonebinding or Aquaurgy NPC it
        // lacks, and its city data gets any missing residential tower and the three profession
        // structures.
        if (WorldDeserializationVersion < VERSION_WithItemTierChange) {
            for (int i = 0; i < Instance.AllContinents.Count; i++) {
                Continent Continent = Instance.AllContinents[i];
                MacrogameLocation Settlement = Continent.GetSettlement();
                if (Settlement != null) {
                    if (!Settlement.GetHasNPCWithProfession(GuardianPowerProfessionType.Lumbermancy)) UpgradeOldWorldsOnly_AddNPCToSettlement(Continent, Settlement, GuardianPowerProfessionType.Lumbermancy);
                    if (!Settlement.GetHasNPCWithProfession(GuardianPowerProfessionType.Stonebinding)) UpgradeOldWorldsOnly_AddNPCToSettlement(Continent, Settlement, GuardianPowerProfessionType.Stonebinding);
                    if (!Settlement.GetHasNPCWithProfession(GuardianPowerProfessionType.Aquaurgy)) UpgradeOldWorldsOnly_AddNPCToSettlement(Continent, Settlement, GuardianPowerProfessionType.Aquaurgy);

                    if (Settlement.CitySubData != null) {
                        if (!Settlement.CitySubData.GetHasStructureOfOneOfTheseTypes(CityStructureType.ResidentialAndStorageTower)) Settlement.CitySubData.AddObject(CityStructure.CreateBrandNew(CityStructureType.ResidentialAndStorageTower));
                        if (!Settlement.CitySubData.GetHasStructureOfOneOfTheseTypes(CityStructureType.LumbermancyFocalStation)) Settlement.CitySubData.AddObject(CityStructure.CreateBrandNew(CityStructureType.LumbermancyFocalStation));
                        if (!Settlement.CitySubData.GetHasStructureOfOneOfTheseTypes(CityStructureType.StonebinderTriTower)) Settlement.CitySubData.AddObject(CityStructure.CreateBrandNew(CityStructureType.StonebinderTriTower));
                        if (!Settlement.CitySubData.GetHasStructureOfOneOfTheseTypes(CityStructureType.AquaurgistsWell)) Settlement.CitySubData.AddObject(CityStructure.CreateBrandNew(CityStructureType.AquaurgistsWell));
                    }
                }
            }
        }
        // Before version 97, the first living member of an overlord or lieutenant unit whose
        // descriptor has no region is given the unit's region.
        if (WorldDeserializationVersion < VERSION_WithEvilLtFix) {
            for (int i = 0; i < Instance.TacticalUnits.Count; i++) {
                TacticalUnit Unit = Instance.TacticalUnits[i];
                if (Unit == null) continue;
                if (!Unit.IsEvilOverlordUnit && !Unit.IsEvilLieutenantUnit) continue;
                NPCStateDescriptor Descriptor = Unit.GetFirstLivingUnit();
                if (Descriptor == null || Descriptor.Entity == null) continue;
                if (null != Descriptor.GetRegion()) continue;
                Region Region = Instance.GetRegionByPrimaryKeyID(Unit.RegionID);
                if (Region == null) continue;
                Descriptor.SetRegionID(Region.RegionPrimaryKeyID);
            }
        }
        // Runs on every load: each available mission's instance data is reinitialised and each
        // continent rechecks its missions' rewards, with the generation flag raised and cleared
        // afterwards.
        if (AllContinents != null) {
            Game.Instance.IsInInitialWorldRegionGenerationOrWorldUpgrade = true;
            try
            {
                for (int c = 0; c < AllContinents.Count; c++)
                {
                    Continent Continent = AllContinents[c];
                    if (Continent.AvailableMissions != null)
                    {
                        for (int i = 0; i < Continent.AvailableMissions.Count; i++)
                        {
                            Mission Mission = Continent.AvailableMissions[i];
                            Mission.InitilizeOrReinitializeInstanceDataForRegion(false, null);
                        }
                    }

                    Continent.RecheckAllAvailableMissionsForUnnecessaryStructureProducingGuardianPowerRewards(true);
                }
            }
            finally
            {
                Game.Instance.IsInInitialWorldRegionGenerationOrWorldUpgrade = false;
            }
        }
    }

    /// <summary>
    /// Lava rise rate grows with platforming difficulty, from 30 for d1 to 320 for d6; any other
    /// value also gets 320.
    /// </summary>
    public float GetRateOfLavaRise() {
        switch (Instance.PlatformingDifficulty) {
            case PlatformingDifficultyLevel.d1_IHaveNoDesireToBeTheGuy: return 30f;
            case PlatformingDifficultyLevel.d2_IAmAfraidOfHeights: return 50f;
            case PlatformingDifficultyLevel.d3_ICanJumpThankYou: return 70f;
            case PlatformingDifficultyLevel.d4_TheyMistakeMeForACertainPlumber: return 100f;
            case PlatformingDifficultyLevel.d5_IAmNotTheGuyButIAmClose: return 160f;
            case PlatformingDifficultyLevel.d6_IAmAlreadyTheGuy: return 320f;
            default: return 320;
        }
    }

    /// <summary>
    /// Places one new NPC with the given profession on the chunk of the ground-level settlement
    /// node of the continent's settlement region and registers it as a resident. Returns early when
    /// the dungeon, node, chunk or chunk metadata is missing.
    /// </summary>
    private static void UpgradeOldWorldsOnly_AddNPCToSettlement(Continent Continent, MacrogameLocation Settlement, GuardianPowerProfessionType OverridingProfessionType) {
        //so, we don't have anything generic enough to just say "place a new NPC on this spot"
        Region Region = Continent.GetSettlementRegion();
        DungeonMetadata Dungeon = Region.GetGroundLevelDungeon(false);
        if (Dungeon == null) return;

        DungeonNode Node = Dungeon.FindFirstNodeByType(DungeonNodeType.GroundLevelSettlement, true);
        if (Node == null) return;
        // Loaded with keepalive so the chunk is held in ChunksInMemory while the NPC is added.
        Chunk Chunk = Instance.GetChunkByPrimaryKeyID(Node.ChunkID, Region.RegionPrimaryKeyID, true);
        if (Chunk == null) return;
        ChunkMetadata Metadata = Chunk.Metadata;
        if (Metadata == null) return;

        MersenneTwister Random = Configuration.PermanentRandom;
        //find location
        ZenmevelPoint Location;
        int Retries;
        GameEntityType TypeToMake;
        List<GameEntityType> DefaultNPCTypes = GameEntityTypeActorSubData.AllNPCTypesByTimePeriod[(int)Region.TypeData.FromTimePeriod];
        GameEntity NPC;
        SortMethod LocationSortMethod = SortMethod.Random;
        NPC = null;
        TypeToMake = GameEntityType.None;
        Retries = 0;
        while (true) {
            // Each attempt draws a type from the region's time-period NPC list; with a null or
            // empty list TypeToMake stays None.
            if (DefaultNPCTypes != null && DefaultNPCTypes.Count > 0) TypeToMake = DefaultNPCTypes[Random.Next(0, DefaultNPCTypes.Count)];

            Location = Chunk.GetRandomLocationForNewEntityOfType(TypeToMake, FindLocationType.ForBossORNPC, CollisionFlags.None, PlayerCollisionType.None, 500, true, LocationSortMethod, Override.None, Random);
            // A negative X means no location was found; after more than 100 such misses a log line
            // is written and nothing is placed.
            if (Location.X < 0) {
                Retries++;
                if (Retries > 100) {
                    UnityEngine.Debug.Log("Excessive collisions when picking location: Failed to honor upgrade-old-world request for entity type:" + TypeToMake);
                    break;
                }
                continue;
            }
            // One placement ends the loop whether AddNewEntity returned an entity or null.
            NPC = Chunk.ResultGenerationOnly_AddNewEntity(TypeToMake, Location, 1.0f, OverridingProfessionType, Random);
            if (NPC != null) {
                // The generation flag is raised while the resident is added and then restored to
                // its previous value.
                bool OldValue = Game.Instance.IsInInitialWorldRegionGenerationOrWorldUpgrade;
                Game.Instance.IsInInitialWorldRegionGenerationOrWorldUpgrade = true;
                Settlement.AddResidentNPCID(NPC.PrimaryKeyID);
                Game.Instance.IsInInitialWorldRegionGenerationOrWorldUpgrade = OldValue;
            }
            break;
        }
    }

    /// <summary>
    /// Applies only to a world that loaded no continents, as worlds before version 56 do: wraps
    /// every loaded super region into one new continent at the origin, generates region batches
    /// until it reports enough landmass (at most 10001 batches), then adds a port region.
    /// </summary>
    private void UpgradeOldWorlds_FromBeforeContinents() {
        if (Instance.AllContinents.Count > 0) return; //doesn't apply

        Continent FirstContinent = Continent.CreateBrandNew(ZenmevelPoint.ZeroZeroPoint, SuperRegionType.IceAgeGeneral);
        for (int i = 0; i < Instance.AllSuperRegions.Count; i++) {
            SuperRegion SR = Instance.AllSuperRegions[i];
            FirstContinent.AddSuperRegion(SR);
        }
        Game.Instance.IsInInitialWorldRegionGenerationOrWorldUpgrade = true;
        try {
            int NumBatches = 0;
            while (FirstContinent.CalculateDoesContinentNeedMoreLandmass()) {
                GenerateBatchOfRegions(FirstContinent, SuperRegionType.None, null);
                NumBatches++;
                if (NumBatches > 10000) {
                    break;
                }
            }
        } finally {
            Game.Instance.IsInInitialWorldRegionGenerationOrWorldUpgrade = false;
        }

        Game.Instance.IsInInitialWorldRegionGenerationOrWorldUpgrade = true;
        try {
            FirstContinent.GeneratePortRegion(false, null);
        } finally {
            Game.Instance.IsInInitialWorldRegionGenerationOrWorldUpgrade = false;
        }
    }
    #endregion
    #endregion

    #region default setup
    /// <summary>
    /// Empty body: calling this adds no events.
    /// </summary>
    public void AddDefaultStartingWorldEvents() {
    }
    #endregion

    #region pickers
    /// <summary>
    /// Walks NPCStateDescriptors forward among entries eligible for the region and returns the
    /// first one after CurrentNPC, matched by entity PrimaryKeyID. Returns null when CurrentNPC is
    /// null, is the last eligible entry, or is not among the eligible ones; there is no wraparound.
    /// </summary>
    public NPCStateDescriptor GetNextNPCInSettlementOrNull(NPCStateDescriptor CurrentNPC, int MustBeInRegionID) {
        if (CurrentNPC == null) return null;
        bool FoundFirstNPC = false;
        for (int i = 0; i < NPCStateDescriptors.Count; i++) {
            NPCStateDescriptor NPCStateDescriptor = NPCStateDescriptors[i];
            if (!NPCStateDescriptor.GetIsEligibleForInclusionInStrategyOrCityNPCList(MustBeInRegionID)) continue;

            if (NPCStateDescriptor.Entity.PrimaryKeyID == CurrentNPC.Entity.PrimaryKeyID) //this is us
            {
                FoundFirstNPC = true;
                continue;
            }

            if (FoundFirstNPC) return NPCStateDescriptor;
        }
        return null;
    }

    /// <summary>
    /// Mirror of GetNextNPCInSettlementOrNull walking backward: returns the eligible entry before
    /// CurrentNPC, or null at the front.
    /// </summary>
    public NPCStateDescriptor GetPreviousNPCInSettlementOrNull(NPCStateDescriptor CurrentNPC, int MustBeInRegionID) {
        if (CurrentNPC == null) return null;
        bool FoundFirstNPC = false;
        for (int i = NPCStateDescriptors.Count-1; i >= 0; i--) {
            NPCStateDescriptor NPCStateDescriptor = NPCStateDescriptors[i];
            if (!NPCStateDescriptor.GetIsEligibleForInclusionInStrategyOrCityNPCList(MustBeInRegionID)) continue;

            if (NPCStateDescriptor.Entity.PrimaryKeyID == CurrentNPC.Entity.PrimaryKeyID) //this is us
            {
                FoundFirstNPC = true;
                continue;
            }

            if (FoundFirstNPC) return NPCStateDescriptor;
        }
        return null;
    }

    /// <summary>
    /// Among units in the region, a pillaging one is returned as soon as it is seen; otherwise the
    /// last guarding unit in list order is returned, or null when neither exists.
    /// </summary>
    public TacticalUnit GetTacticalUnitToShowForRegionOrNull(int RegionID)
    {
        TacticalUnit ArmyResult = null;
        for (int i = 0; i < TacticalUnits.Count; i++)
        {
            TacticalUnit Unit = TacticalUnits[i];
            if (Unit.RegionID != RegionID) continue;

            if (Unit.WorldStatus != TacticalUnitWorldStatus.Guarding && Unit.WorldStatus != TacticalUnitWorldStatus.Pillaging) continue;
            if (Unit.WorldStatus == TacticalUnitWorldStatus.Pillaging) //this trumps an army
                return Unit;

            ArmyResult = Unit;
        }
        return ArmyResult;
    }

    /// <summary>
    /// Returns the first guarding unit in the region in list order; the only test besides region is
    /// the Guarding status.
    /// </summary>
    public TacticalUnit GetHostileTacticalUnitGuardingRegionOrNull(int RegionID)
    {
        for (int i = 0; i < TacticalUnits.Count; i++) {
            TacticalUnit Unit = TacticalUnits[i];
            if (Unit.RegionID != RegionID) continue;
            if (Unit.WorldStatus != TacticalUnitWorldStatus.Guarding) continue;
            return Unit; //go for it
        }
        return null;
    }

    public Region GetSettlementRegionByID(int RegionID)
    {
        for (int i = 0; i < RegionsWithSettlements.Count; i++)
        {
            Region Region = RegionsWithSettlements[i];
            if (Region.RegionPrimaryKeyID != RegionID) continue;
            return Region;
        }
        return null;
    }

    /// <summary>
    /// Returns the entered settlement region nearest to (X, Y) by Manhattan distance, the earlier
    /// entry winning ties, or null when no settlement region has been entered. Example: from (0,
    /// 0), regions at (2, 1) and (-1, -1) are 3 and 2 away, so the second is chosen.
    /// </summary>
    public Region GetSettlementRegionLinkedToNodeAt(int X, int Y) {
        bool FoundOne = false;
        Region ResultRegion = null;
        int ResultDistance = 0;
        for (int i = 0; i < Instance.RegionsWithSettlements.Count; i++)
        {
            Region Region = Instance.RegionsWithSettlements[i];

            if (!Region.HasBeenEnteredByHumanPlayer) continue;
            int Distance = Mat.ManhattanDistance(Region.WorldMapCoordinateX, Region.WorldMapCoordinateY, X, Y);
            if (!FoundOne || Distance < ResultDistance) {
                FoundOne = true;
                ResultRegion = Region;
                ResultDistance = Distance;
            }
        }
        return ResultRegion;
    }

    /// <summary>
    /// True in every process mode except MultiplayerClient.
    /// </summary>
    public bool GetShouldMacrogrameBePrimarySimmedByThisProcess()
    {
        return Game.Instance.ProcessMode != ProcessMode.MultiplayerClient;
    }
    #endregion

    #region enchants
    /// <summary>
    /// Adds points to the pooled total, marks the world for saving, shows progress toward the next
    /// enchant outside a dedicated server, then lets CheckForGrantingEnchant hand out any enchants
    /// now affordable. Expects an ability that can have macrogame consequences to be in processing;
    /// otherwise an assertion failure is reported through ZenmevelDebugging.
    /// </summary>
    public void GrantEnchantPoints(int NumberToGrant, PlayerAccount PlayerCausingGrant, AbilityUseResult Result) {
        if (Game.Instance.IsInAbilityDeserializationOrProcessing == null) ZenmevelDebugging.ProcessAssertionFailure("World.GrantEnchantPoints called while Game.Instance.IsInAbilityDeserializationOrProcessing == null!");
        if (Game.Instance.IsInAbilityDeserializationOrProcessing.Ability.TypeData.CanHaveMacrogameConsequences == false) ZenmevelDebugging.ProcessAssertionFailure("World.GrantEnchantPoints called while !Game.Instance.IsInAbilityDeserializationOrProcessing.CanHaveMacrogameConsequences! (" + Game.Instance.IsInAbilityDeserializationOrProcessing.Ability.TypeData.RawType + ")");

        // Zero or negative grants change nothing, not even the progress message.
        if (NumberToGrant <= 0) return;
        Instance.TotalCollectedEnchantPoints += NumberToGrant;
        // Same effect as MarkAsNeedingToBeSavedToDisk.
        Game.Instance.NeedToSaveWorldToDisk = true;
            
        // The message shows the local player's progress, not PlayerCausingGrant's.
        if (Game.Instance.ProcessMode != ProcessMode.MultiplayerServer) ZenmevelGUIManager.Instance.AddLocalMessage(string.Format(Language.Current.GetValue("GainEnchantPoints"), 
            Game.Instance.LocalPlayerAccount.GetPercentProgressTowardsNextEnchant().ToString("0.#")), ColorMath.Gold);
        
        // No forced elite count, and points are deducted as usual.
        CheckForGrantingEnchant(PlayerCausingGrant, false, 0, Result);
    }

    /// <summary>
    /// On the process generating the ability result, rolls new enchant items for PlayerCausingGrant
    /// while enough unspent points remain, or once when GrantWithoutDeducingPoints, adding each to
    /// inventory and recording it in Result. On any other process, the items in Result's drop list
    /// are given instead and points are charged per item the same way.
    /// </summary>
    public void CheckForGrantingEnchant(PlayerAccount PlayerCausingGrant, bool GrantWithoutDeducingPoints, int ForceAtLeastThisManyEliteEffects, AbilityUseResult Result) {
        //we need to do this UNLESS we are 100% sure that we are generating here
        //and that also goes for if we are not the generator. but only those two cases, because ONLY THEN does this happen twice
        if (Result.IsBeingGeneratedByThisProcess) {
            if (PlayerCausingGrant != null) {
                // Example: total 300 and spent 133 leave 167, enough for one enchant; afterwards
                // spent is 266, leaving 34 < 133, so the loop ends. With
                // GrantWithoutDeducingPoints the condition is always true, and the break at the
                // bottom stops it after one pass.
                while (GrantWithoutDeducingPoints || Instance.TotalCollectedEnchantPoints - PlayerCausingGrant.SpentEnchantPoints >= ENCHANT_COST) {
                    
                    // Eligible item types are rebuilt on every pass because each type's
                    // availability chance is rolled inside FillEligibleEnchantItemTypesList.
                    FillEligibleEnchantItemTypesList(PlayerCausingGrant);
                    bool SkipBecauseInventoryWasFull = false;

                    if (temp_EligibleEnchantItemTypes.Count > 0) {
                        int MaxTries = 100;
                        // Both the added and the full-inventory paths end this loop with a break,
                        // so one item is built per pass.
                        while (MaxTries > 0) {
                            MaxTries--;
                            InventoryItemTypeData NewItemTypeData = temp_EligibleEnchantItemTypes[Configuration.PermanentRandom.Next(0, temp_EligibleEnchantItemTypes.Count)];
                            int MaxQualityTier = NewItemTypeData.GetEffectiveQualityTierFor(PlayerCausingGrant);

	                        InventoryItem NewEnchantItem = InventoryItem.Create(NewItemTypeData);
	                        NewEnchantItem.EnchantActualConditionTypes = new List<OngoingConditionType>();

                            //add the mandatory effect
	                        if (NewItemTypeData.EnchantGeneration_MandatoryOngoingConditionTypes.Count > 0) {
		                        for (int i = 0; i < NewItemTypeData.EnchantGeneration_MandatoryOngoingConditionTypes.Count; i++) {
			                        NewEnchantItem.EnchantActualConditionTypes.Add(NewItemTypeData.EnchantGeneration_MandatoryOngoingConditionTypes[i]);
		                        }
	                        }
	                        // Bonus effects follow the quality tier: tier 3 gives 2, raised to
	                        // ForceAtLeastThisManyEliteEffects if that is higher and capped at the
	                        // type's maximum tier minus one.
	                        int DesiredBonusEffects = MaxQualityTier - 1;
                            if (DesiredBonusEffects < ForceAtLeastThisManyEliteEffects) DesiredBonusEffects = ForceAtLeastThisManyEliteEffects;
                            if (DesiredBonusEffects > NewItemTypeData.GetMaxQualityTier()-1) DesiredBonusEffects = NewItemTypeData.GetMaxQualityTier()-1;
	                        int DesiredElites = 0;

                            // Each else-if rolls afresh: with 4 or more bonus effects there is a
                            // 2% chance of 4 elites, then 3% of 3, 4% of 2 and 5% of 1, each tried
                            // only after the earlier rolls failed; with exactly 2 only the last
                            // two rolls apply. The result is then raised to the forced minimum and
                            // capped at the bonus count.
                            if (DesiredBonusEffects >= 4 && Configuration.PermanentRandom.NextInclus(1, 100) <= 2) DesiredElites = 4;
                            else if (DesiredBonusEffects >= 3 && Configuration.PermanentRandom.NextInclus(1, 100) <= 3) DesiredElites = 3;
                            else if (DesiredBonusEffects >= 2 && Configuration.PermanentRandom.NextInclus(1, 100) <= 4) DesiredElites = 2;
                            else if (DesiredBonusEffects >= 1 && Configuration.PermanentRandom.NextInclus(1, 100) <= 5) DesiredElites = 1;
                            if (DesiredElites < ForceAtLeastThisManyEliteEffects) DesiredElites = ForceAtLeastThisManyEliteEffects;
                            if (DesiredElites > DesiredBonusEffects) DesiredElites = DesiredBonusEffects;

	                        temp_ExcludedByRandomEnchantConditionTypes.Clear();
	                        // The first DesiredElites picks draw from the elite pool and the rest
	                        // from the normal pool; once a pool has no eligible condition left, no
	                        // further bonus effects are added.
	                        for (int i = 0; i < DesiredBonusEffects; i++) {
		                        bool PickEliteEffect;
		                        if (DesiredElites > 0) {
			                        PickEliteEffect = true;
			                        DesiredElites--;
		                        } else PickEliteEffect = false;
		                        FillEligibleEnchantOptionalConditionTypes(NewItemTypeData, NewEnchantItem, PickEliteEffect);

		                        if (temp_EligibleEnchantConditionTypes.Count == 0) { //no more options
			                        break;
		                        }

		                        // One condition is picked at random, and the list is cleared at
		                        // once because it belongs to this pick only.
		                        OngoingConditionTypeData NewCondition = temp_EligibleEnchantConditionTypes[Configuration.PermanentRandom.Next(0, temp_EligibleEnchantConditionTypes.Count)];
		                        temp_EligibleEnchantConditionTypes.Clear();

		                        NewEnchantItem.EnchantActualConditionTypes.Add(NewCondition.Type);
	                        }
	                        temp_ExcludedByRandomEnchantConditionTypes.Clear();

	                        // Mandatory conditions sort ahead of optional ones and each group
	                        // follows the enum's own order, so two items with the same conditions
	                        // get the same list.
	                        NewEnchantItem.EnchantActualConditionTypes.Sort((LeftItem, RightItem) => {
                                if (NewEnchantItem.TypeData.EnchantGeneration_MandatoryOngoingConditionTypes.Contains(LeftItem) &&
                                    !NewEnchantItem.TypeData.EnchantGeneration_MandatoryOngoingConditionTypes.Contains(RightItem)) return -1;
                                if (NewEnchantItem.TypeData.EnchantGeneration_MandatoryOngoingConditionTypes.Contains(RightItem) &&
                                    !NewEnchantItem.TypeData.EnchantGeneration_MandatoryOngoingConditionTypes.Contains(LeftItem)) return 1;
                                
                                return LeftItem.CompareTo(RightItem);
                            });

	                        // On success the item is recorded in Result, announced to the local
	                        // player outside a dedicated server, charged ENCHANT_COST unless free,
	                        // and logged on the account by base type and rarity. A full inventory
	                        // ends granting for this call without charging points.
	                        if (PlayerCausingGrant.CurrentlyControlledEntity.AddItemToInventory( NewEnchantItem )) {
		                        Result.AddNewlyGeneratedItem(NewEnchantItem);
		                        if (Game.Instance.ProcessMode != ProcessMode.MultiplayerServer && PlayerCausingGrant.PlayerPrimaryKeyID == Game.Instance.LocalPlayerAccount.PlayerPrimaryKeyID) ZenmevelGUIManager.Instance.AddLocalMessage(string.Format(Language.Current.GetValue("GainEnchantItem"), 
                                NewEnchantItem.TypeData.Name), ColorMath.Gold);
		                        if (!GrantWithoutDeducingPoints) PlayerCausingGrant.SpentEnchantPoints += ENCHANT_COST;
                                PlayerCausingGrant.RecordReceivedEnchantOfBaseType(NewEnchantItem.TypeData.Type, NewEnchantItem.GetRarity());
                            } else {
		                        SkipBecauseInventoryWasFull = true;
		                        if (Game.Instance.ProcessMode != ProcessMode.MultiplayerServer && PlayerCausingGrant.PlayerPrimaryKeyID == Game.Instance.LocalPlayerAccount.PlayerPrimaryKeyID) ZenmevelGUIManager.Instance.AddLocalMessage(string.Format(Language.Current.GetValue("EnchantInventoryFull")), ColorMath.Gold);
		                        break; //we don't want it to keep trying
	                        }
                            break;
	                    }
                    }
                    temp_EligibleEnchantItemTypes.Clear();

                    if (SkipBecauseInventoryWasFull) break; //nothing else to do for this person
                    if (GrantWithoutDeducingPoints) break; //this was just a single grant, we're done
                }
            }
        } else {
            //when we're not generating, we really just want to get the itemsToDrop from AbilityUseResult
            if (PlayerCausingGrant != null) {
                // A copy of Result's drop list; each item is added to inventory, announced and
                // charged like a generated one.
                List<InventoryItem> ItemsToDrop = Result.GetCopyOfItemsToDropListOrNull();
                if (ItemsToDrop != null && ItemsToDrop.Count > 0)
                {
                    for (int i = 0; i < ItemsToDrop.Count; i++)
                    {
                        InventoryItem Item = ItemsToDrop[i];
                        PlayerCausingGrant.CurrentlyControlledEntity.AddItemToInventory(Item);
                        if (PlayerCausingGrant.PlayerPrimaryKeyID == Game.Instance.LocalPlayerAccount.PlayerPrimaryKeyID) ZenmevelGUIManager.Instance.AddLocalMessage(string.Format(Language.Current.GetValue("GainEnchantItem"),
                            Item.TypeData.Name), ColorMath.Gold);
                        if (!GrantWithoutDeducingPoints) PlayerCausingGrant.SpentEnchantPoints += ENCHANT_COST;
                        PlayerCausingGrant.RecordReceivedEnchantOfBaseType(Item.TypeData.Type, Item.GetRarity());
                    }
                }
                else if (Instance.TotalCollectedEnchantPoints - PlayerCausingGrant.SpentEnchantPoints < ENCHANT_COST) { }
                else if (PlayerCausingGrant.PlayerPrimaryKeyID == Game.Instance.LocalPlayerAccount.PlayerPrimaryKeyID)
                    ZenmevelGUIManager.Instance.AddLocalMessage(string.Format(Language.Current.GetValue("EnchantInventoryFull")), ColorMath.Gold);
            }
        }
    }
    
    /// <summary>
    /// Collects item types that have any mandatory or normal optional conditions, are unlocked when
    /// they need an unlock, and pass their availability roll: a chance of 100 or more always
    /// passes, 0 or less never does, and 30 passes when a 1 to 100 draw is at most 30.
    /// </summary>
    private void FillEligibleEnchantItemTypesList(PlayerAccount ForPlayerAccount) {
	    temp_EligibleEnchantItemTypes.Clear();
	    for (int i = 0; i < InventoryItemTypeData.Lookup.Length; i++) {
		    InventoryItemTypeData NewItemTypeData = InventoryItemTypeData.Lookup[i];
		    if (NewItemTypeData.EnchantGeneration_MandatoryOngoingConditionTypes.Count <= 0 &&
		        NewItemTypeData.EnchantGeneration_NormalOptionalOngoingConditionTypes.Count <= 0) {
			    //if there is nothing we can do with it, skip
			    continue;
		    }
		    if (NewItemTypeData.MustBeUnlockedBy != UnlockConditionType.None && !Instance.GetIsConditionUnlocked(NewItemTypeData.MustBeUnlockedBy)) continue;
		    int Chance = NewItemTypeData.GetEffectiveChanceOutOf100OfBeingAvailableWhenEligible(ForPlayerAccount);
            if (Chance <= 0) continue;
            if (Chance < 100 && Chance < Configuration.PermanentRandom.NextInclus(1, 100)) continue; //not rolling one for this time

		    temp_EligibleEnchantItemTypes.Add(NewItemTypeData);
	    }
    }

    /// <summary>
    /// This one isn't public and doesn't return a value because the items it fills into the given temp
    /// list should NEVER be used outside of the method that calls it.
    /// </summary>
    private void FillEligibleEnchantOptionalConditionTypes(InventoryItemTypeData NewItemTypeData, InventoryItem NewItem, bool PickEliteEffect) {
        // Chooses the elite or normal optional pool; a condition qualifies when its chance is
        // above zero, the item does not already carry it, it has not failed a roll earlier for
        // this item, and it passes a fresh roll now, with chances of 100 or more skipping the
        // roll.
        List<OngoingConditionType> PossibleConditionTypes = PickEliteEffect ? NewItemTypeData.EnchantGeneration_EliteOptionalOngoingConditionTypes : NewItemTypeData.EnchantGeneration_NormalOptionalOngoingConditionTypes;
	    temp_EligibleEnchantConditionTypes.Clear();
	    for (int i = 0; i < PossibleConditionTypes.Count; i++) {
		    OngoingConditionTypeData NewConditionData = OngoingConditionTypeData.Lookup[(int)PossibleConditionTypes[i]];
		    if (NewConditionData.ChanceOutOfOneHundredOfBeingAvailableWhenEligible <= 0) continue;
		    if (NewItem.EnchantActualConditionTypes.Contains(NewConditionData.Type)) continue; //already have it
		    if (temp_ExcludedByRandomEnchantConditionTypes.Contains(NewConditionData.Type)) continue;
		    // A failed roll adds the type to the exclusion list, so later picks for the same item
		    // skip it instead of rolling again.
		    if (NewConditionData.ChanceOutOfOneHundredOfBeingAvailableWhenEligible < 100 && NewConditionData.ChanceOutOfOneHundredOfBeingAvailableWhenEligible < Configuration.PermanentRandom.NextInclus(1, 100)) {
			    temp_ExcludedByRandomEnchantConditionTypes.Add(NewConditionData.Type);
			    continue;
		    }

		    temp_EligibleEnchantConditionTypes.Add(NewConditionData);
	    }
    }
    #endregion
    
    #region asking for instances of things
    /// <summary>
    /// Linear search of ChunksInMemory only; players' chunks and the disk are not consulted.
    /// </summary>
    public Chunk GetChunkOnlyIfItIsAlreadyInMemory(int ChunkID) {
        for (int i = 0; i < ChunksInMemory.Count; i++) {
            Chunk Chunk = ChunksInMemory[i];
            if (Chunk.ChunkPrimaryKeyID != ChunkID) continue;
            return Chunk;
        }
        return null;
    }

    /// <summary>
    /// Resolves the region by ID first, and a missing region is passed on as null.
    /// </summary>
    public Chunk GetChunkByPrimaryKeyID(int ChunkPrimaryKeyID, int RegionID, bool Keepalive) {
        Region Region = GetRegionByPrimaryKeyID(RegionID);
        return GetChunkByPrimaryKeyID(ChunkPrimaryKeyID, Region, Keepalive);
    }

    /// <summary>
    /// With Keepalive, a found chunk is put into ChunksInMemory if needed and its keepalive timer
    /// refreshed.
    /// </summary>
    public Chunk GetChunkByPrimaryKeyID(int ChunkPrimaryKeyID, Region Region, bool Keepalive) {
        Chunk Result = GetChunkByPrimaryKeyIDInner(ChunkPrimaryKeyID, Region);
        if (Result != null && Keepalive) Result.EnsureIsInChunksInMemoryListAndRefreshKeepalive();
        return Result;
    }

    /// <summary>
    /// On servers and single player the lookup order is a valid chunk a player stands on, then
    /// ChunksInMemory, then Chunk.TryToLoadFromDisk. A multiplayer client never loads from disk: it
    /// accepts only a chunk flagged as just received from the server or, when RunStatus is not
    /// GameStart, the chunk its local player stands on, and otherwise returns null.
    /// </summary>
    private Chunk GetChunkByPrimaryKeyIDInner(int ChunkPrimaryKeyID, Region Region) {
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerClient)
        {
            for (int i = 0; i < ChunksInMemory.Count; i++)
            {
                Chunk Chunk = ChunksInMemory[i];
                // Other in-memory chunks on a client are passed over unless flagged as just
                // received.
                if (Chunk.WasJustReceivedFromServerAndShouldBeKeptForProcessChunkSwitch == false) continue;
                if (Chunk.ChunkPrimaryKeyID != ChunkPrimaryKeyID) continue;
                return Chunk;
            }
            // If game is not started, we need to skip this
            // Additionally, the players may not have spawned yet on the client
            if (Game.Instance.RunStatus != RunStatus.GameStart && 
                Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity != null && 
                Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk != null && 
                Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk.ChunkPrimaryKeyID == ChunkPrimaryKeyID)
                return Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk;

            return null;
        }

        // Player chunks are checked before ChunksInMemory, so a chunk a player stands on is found
        // even when it is not in that list.
        for (int i = 0; i < AllPlayerAccounts.Count; i++)
        {
            PlayerAccount WorldPlayerAccount = AllPlayerAccounts[i];
            if (WorldPlayerAccount.CurrentlyControlledEntity == null) continue;
            if (WorldPlayerAccount.CurrentlyControlledEntity.CurrentChunk == null) continue;
            // Chunks flagged invalid are passed over here and may still be found by the later
            // steps.
            if (WorldPlayerAccount.CurrentlyControlledEntity.CurrentChunk.IsChunkIsInvalid) continue;
            if (WorldPlayerAccount.CurrentlyControlledEntity.CurrentChunk.ChunkPrimaryKeyID != ChunkPrimaryKeyID) continue;
            return WorldPlayerAccount.CurrentlyControlledEntity.CurrentChunk;
        }
        for (int i = 0; i < ChunksInMemory.Count; i++)
        {
            Chunk Chunk = ChunksInMemory[i];
            if (Chunk.ChunkPrimaryKeyID != ChunkPrimaryKeyID) continue;
            return Chunk;
        }
        // May be null when the chunk is not on disk either; the Keepalive path of the public
        // overload puts a freshly loaded chunk into ChunksInMemory.
        Chunk Result = Chunk.TryToLoadFromDisk(ChunkPrimaryKeyID, Region);
        return Result; 
    }

    /// <summary>
    /// This and the next two lookups scan AllPlayerAccounts and return the first account whose
    /// field matches, or null.
    /// </summary>
    public PlayerAccount GetPlayerAccountByPrimaryID(int PlayerAccountPrimaryID)
    {
        for (int i = 0; i < AllPlayerAccounts.Count; i++)
        {
            PlayerAccount PlayerAccount = AllPlayerAccounts[i];
            if (PlayerAccount.PlayerPrimaryKeyID != PlayerAccountPrimaryID) continue;
            return PlayerAccount;
        }
        return null;
    }

    public PlayerAccount GetPlayerAccountByConnectionIndex(int ConnectionIndex)
    {
        for (int i = 0; i < AllPlayerAccounts.Count; i++)
        {
            PlayerAccount PlayerAccount = AllPlayerAccounts[i];
            if (PlayerAccount.CurrentConnectionIndex != ConnectionIndex) continue;
            return PlayerAccount;
        }
        return null;
    }

    public PlayerAccount GetPlayerAccountBySlotOnServer(int SlotOnServer)
    {
        for (int i = 0; i < AllPlayerAccounts.Count; i++)
        {
            PlayerAccount PlayerAccount = AllPlayerAccounts[i];
            if (PlayerAccount.SlotOnServer != SlotOnServer) continue;
            return PlayerAccount;
        }
        return null;
    }

    /// <summary>
    /// Both CustomerID and Username must match; a call on a multiplayer client reports an assertion
    /// failure.
    /// </summary>
    public PlayerAccount FindPlayerAccountByCustomerIDAndUsername(int CustomerID, string Username) {
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerClient) ZenmevelDebugging.ProcessAssertionFailure("World.FindPlayerAccountByCustomerIDAndUsername() called on MultiplayerClient!");
        for (int i = 0; i < AllPlayerAccounts.Count; i++) {
            PlayerAccount PlayerAccount = AllPlayerAccounts[i];
            if (PlayerAccount.CustomerID != CustomerID) continue;
            if (PlayerAccount.Username != Username) continue;
            return PlayerAccount;
        }
        return null;
    }

    /// <summary>
    /// Returns a new list of (CustomerID, Username) pairs; with
    /// IgnoreCustomerIDFilterForDebugPurposes every account is included.
    /// </summary>
    public List<Pair<int, string>> FindIDUsernamePairsByCustomerID(int CustomerID, bool IgnoreCustomerIDFilterForDebugPurposes) {
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerClient) ZenmevelDebugging.ProcessAssertionFailure("World.FindIDUsernamePairsByCustomerID() called on MultiplayerClient!");
        List<Pair<int, string>> Result = new List<Pair<int,string>>();
        for (int i = 0; i < AllPlayerAccounts.Count; i++) {
            PlayerAccount PlayerAccount = AllPlayerAccounts[i];

            if (IgnoreCustomerIDFilterForDebugPurposes || PlayerAccount.CustomerID == CustomerID)
                Result.Add(Pair<int, string>.Create(PlayerAccount.CustomerID, PlayerAccount.Username));
        }
        return Result;
    }

    /// <summary>
    /// A null entity gives null; otherwise the match is by the entity's PrimaryKeyID.
    /// </summary>
    public PlayerAccount GetPlayerControllingEntity(GameEntity Entity) {
        if (Entity == null) return null;

        return GetPlayerControllingEntityID(Entity.PrimaryKeyID);
    }
    public PlayerAccount GetPlayerControllingEntityID(long EntityID) {
        for (int i = 0; i < AllPlayerAccounts.Count; i++) {
            PlayerAccount PlayerAccount = AllPlayerAccounts[i];
            if (PlayerAccount.CurrentlyControlledEntity == null) continue;
            if (PlayerAccount.CurrentlyControlledEntity.PrimaryKeyID != EntityID) continue;
            return PlayerAccount;
        }
        return null;
    }

    public NPCStateDescriptor FindDescriptorForNPC(long EntityID) {
        for (int i = 0; i < NPCStateDescriptors.Count; i++) {
            NPCStateDescriptor Descriptor = NPCStateDescriptors[i];
            if (Descriptor.Entity.PrimaryKeyID == EntityID) return Descriptor;
        }
        return null;
    }

    /// <summary>
    /// Searches every location of every region and returns the first match in AllRegions order.
    /// </summary>
    public MacrogameLocation FindMacrogameLocationByID(int MacrogameLocationID) {
        for (int i = 0; i < AllRegions.Count; i++) {
            Region Region = AllRegions[i];
            if (Region.MacrogameLocations == null) continue;
            for (int j = 0; j < Region.MacrogameLocations.Count; j++) {
                MacrogameLocation Location = Region.MacrogameLocations[j];
                if (Location.MacrogameLocationID == MacrogameLocationID) return Location;
            }
        }
        return null;
    }

    /// <summary>
    /// Counts every NPC descriptor assigned to the chunk, whatever its location type.
    /// </summary>
    public int GetLaborAvailableForChunkID(int ChunkID) {
        int Labor = 0;
        for (int i = 0; i < NPCStateDescriptors.Count; i++) {
            NPCStateDescriptor Descriptor = NPCStateDescriptors[i];
            if (Descriptor.ChunkID == ChunkID) Labor++;
        }
        return Labor;
    }

    public TacticalUnit GetTacticalUnitByID(int ID) {
        for (int i = 0; i < TacticalUnits.Count; i++) {
            TacticalUnit Unit = TacticalUnits[i];
            if (Unit.TacticalUnitID == ID) return Unit;
        }
        return null;
    }

    public TacticalUnit FindTacticalUnit(int SuperRegionID, TacticalUnitWorldStatus WorldStatus) {
        for (int i = 0; i < TacticalUnits.Count; i++) {
            TacticalUnit Unit = TacticalUnits[i];
            if (Unit.SuperRegionID != SuperRegionID) continue;
            if (Unit.WorldStatus != WorldStatus) continue;
            return Unit;
        }
        return null;
    }

    public TacticalUnit FindTacticalUnitByRegion(int RegionID, TacticalUnitWorldStatus WorldStatus) {
        for (int i = 0; i < TacticalUnits.Count; i++) {
            TacticalUnit Unit = TacticalUnits[i];
            if (Unit.RegionID != RegionID) continue;
            if (Unit.WorldStatus != WorldStatus) continue;
            return Unit;
        }
        return null;
    }

    /// <summary>
    /// Units whose GameEntityIDs list is null are skipped.
    /// </summary>
    public TacticalUnit FindTacticalUnitContainingEntity(long EntityID) {
        for (int i = 0; i < TacticalUnits.Count; i++) {
            TacticalUnit Unit = TacticalUnits[i];
            if (Unit.GameEntityIDs == null) continue;
            if (!Unit.GameEntityIDs.Contains(EntityID)) continue;
            return Unit;
        }
        return null;
    }

    private MacrogameLocation FindSettlementWhereNPCResides(long EntityID) {
        for (int i = 0; i < RegionsWithSettlements.Count; i++) {
            Region Region = RegionsWithSettlements[i];
            MacrogameLocation Settlement = Region.GetSettlement();
            if (Settlement == null) continue;
            if (!Settlement.ContainsResidentNPCID(EntityID)) continue;
            return Settlement;
        }
        return null;
    }

    /// <summary>
    /// Clears a dead NPC out of world bookkeeping: removes it from its tactical unit, removes it
    /// from its settlement's residents, then deletes the descriptor for micro- and minibosses or
    /// keeps it with location Dead. Unknown IDs are ignored.
    /// </summary>
    public void ProcessNPCDeath(long EntityID, AbilityUseResult Result) {
        NPCStateDescriptor Descriptor = FindDescriptorForNPC(EntityID);
        if (Descriptor == null) return;

        TacticalUnit Unit = FindTacticalUnitContainingEntity(EntityID);
        if (Unit != null) {
            // Only the first unit listing the entity is updated, and a unit left with no members
            // runs DoPreRemovalLogic and is removed.
            Unit.GameEntityIDs.Remove(EntityID);
            if (Unit.GameEntityIDs.Count <= 0) {
                Unit.DoPreRemovalLogic();
                TacticalUnits.Remove(Unit);
            }
            MarkAsNeedingToBeSavedToDisk();
        }

        MacrogameLocation Settlement = FindSettlementWhereNPCResides(EntityID);
        if (Settlement != null) {
            if (Settlement.ResidentNPCIDs != null) Settlement.ResidentNPCIDs.Remove(EntityID);
            // CalculateRegion gives the settlement's region so its changed resident list is saved
            // too.
            Settlement.CalculateRegion().MarkAsNeedingToBeSavedToDisk();
            MarkAsNeedingToBeSavedToDisk();
        }

        bool WasRemoved = false;
        if (Descriptor.Entity.CharacterInstanceSubData != null && Descriptor.Entity.CharacterInstanceSubData.BossType != BossType.None) {
            switch (Descriptor.Entity.CharacterInstanceSubData.BossType) {
                case BossType.MicroBoss:
                case BossType.Miniboss:
                case BossType.MinibossThatActsLikeMicroBoss:
                    //lesser bosses are not kept around once dead
                    NPCStateDescriptors.Remove(Descriptor);
                    MarkAsNeedingToBeSavedToDisk();
                    WasRemoved = true;
                    break;
            }
        }
        if (!WasRemoved) {
            Descriptor.LocationType = NPCLocationType.Dead;
            MarkAsNeedingToBeSavedToDisk();
        }
    }

    /// <summary>
    /// Returns the shared tempList_FindNPCs, cleared and refilled on each call, so a caller must
    /// finish with it before calling again; a filter of -1 matches every chunk.
    /// </summary>
    public List<NPCStateDescriptor> FindNPCs(int ChunkIDFilter) {
        List<NPCStateDescriptor> Result = tempList_FindNPCs;
        Result.Clear();
        for (int i = 0; i < NPCStateDescriptors.Count; i++) {
            NPCStateDescriptor Descriptor = NPCStateDescriptors[i];
            if (ChunkIDFilter != -1 && Descriptor.ChunkID != ChunkIDFilter) continue;
            Result.Add(Descriptor);
        }
        return Result;
    }

    /// <summary>
    /// Players' controlled entities are checked before NPC descriptors.
    /// </summary>
    public GameEntity FindWorldLevelGameEntityByID(long EntityID) {
        for (int i = 0; i < AllPlayerAccounts.Count; i++) {
            PlayerAccount PlayerAccount = AllPlayerAccounts[i];
            if (PlayerAccount.CurrentlyControlledEntity != null && PlayerAccount.CurrentlyControlledEntity.PrimaryKeyID == EntityID) return PlayerAccount.CurrentlyControlledEntity;
        }
        NPCStateDescriptor Descriptor = FindDescriptorForNPC(EntityID);
        if (Descriptor != null && Descriptor.Entity != null) return Descriptor.Entity;
        return null;
    }
    #endregion

    #region missions
    /// <summary>
    /// Scans every continent's AvailableMissions; missions outside those lists are not found.
    /// </summary>
    public Mission FindMissionOnAnyContinentByID(int MissionID) {
        for (int i = 0; i < AllContinents.Count; i++) {
            Continent Continent = AllContinents[i];
            for (int j = 0; j < Continent.AvailableMissions.Count; j++)
            {
                Mission Mission = Continent.AvailableMissions[j];
                if (Mission.MissionID != MissionID) continue;
                return Mission;
            }
        }
        return null;
    }
    #endregion

    #region send
    /// <summary>
    /// Sends the same buffer to every account with a connection index of 0 or more; negative
    /// indexes are treated as not connected.
    /// </summary>
    public void ServerOnlySendToAllPlayers(NetworkMessageType NetworkMessageType, ZenmevelSerializationBuffer OutputBuffer)
    {
        for (int i = 0; i < Instance.AllPlayerAccounts.Count; i++)
        {
            PlayerAccount Account = Instance.AllPlayerAccounts[i];
            if (Account.CurrentConnectionIndex < 0) continue;

            Account.ServerOnlySendMessageToThisAccount(NetworkMessageType, OutputBuffer);
        }
    }

    /// <summary>
    /// Like ServerOnlySendToAllPlayers, also skipping accounts whose connection index is in
    /// ConnectionIndexesToExclude; a null array excludes none.
    /// </summary>
    public void ServerOnlySendToAllPlayersExcept(NetworkMessageType NetworkMessageType, ZenmevelSerializationBuffer OutputBuffer, params int[] ConnectionIndexesToExclude) {
        for (int i = 0; i < Instance.AllPlayerAccounts.Count; i++)
        {
            PlayerAccount Account = Instance.AllPlayerAccounts[i];
            if (Account.CurrentConnectionIndex < 0) continue;
            if (ConnectionIndexesToExclude != null && ZenmevelArrayMethods.Contains(ConnectionIndexesToExclude, Account.CurrentConnectionIndex)) continue;

            Account.ServerOnlySendMessageToThisAccount(NetworkMessageType, OutputBuffer);
        }
    }
    #endregion

    #region continents
    /// <summary>
    /// A new continent is made only when no continent still has an overlord lair, and never in
    /// trial mode once one continent exists, except on a multiplayer client. The do-while repeats
    /// GenerateNewContinent until it returns true: the generating side returns false after a failed
    /// layout, and the receiving side returns false until a continent appears in Result.
    /// </summary>
    public void GenerateNewContinentIfNeeded(AbilityUseResult Result) {
	    //checks for whether we need a new continent due to the overlord dying
	    for (int i = 0; i < Instance.AllContinents.Count; i++) {
		    if (Instance.AllContinents[i].GetOverlordLairOrNullIfDestroyedOrMissing() != null) return; //not needed
	    }

        //Trial mode cap
        if (Instance.AllContinents.Count > 0 && Game.Instance.IsTrialModeEffective && Game.Instance.ProcessMode != ProcessMode.MultiplayerClient) return;

	    //if we got this far, we need a new region
        do {
	    } while (GenerateNewContinent(Result) == false);
    }

    public bool GenerateNewContinent(AbilityUseResult Result) {
        // Example: with one continent already made, Trial is 2, or 3 for the later start types;
        // both branches pass it to UnlockConditionTypeData.LogGenerationOfNewContinent.
        int Trial = Instance.AllContinents.Count + 1;
        // Trial is the number of the continent being made; it counts one higher when the game
        // start type is Expert_SecondContinent or later.
        if (Instance.GameStartType >= GameStartType.Expert_SecondContinent) Trial++;
        // Generating branch, taken during initial generation or upgrade or when this process
        // generates the result. The first continent starts at (0, 0) as IceAgeGeneral; later ones
        // start at the default coordinates with a random type.
        if (Game.Instance.IsInInitialWorldRegionGenerationOrWorldUpgrade || Result.IsBeingGeneratedByThisProcess) {
            UnlockConditionTypeData.LogGenerationOfNewContinent(Trial, Result);

			// Region count before generation, compared at the end to see whether anything was
			// added.
			int StartingRegionCount = Instance.AllRegions.Count;

            Continent Continent;
            if (Instance.AllContinents.Count == 0) {
                Continent = Continent.CreateBrandNew(ZenmevelPoint.ZeroZeroPoint, SuperRegionType.IceAgeGeneral);
            } else {
                SuperRegionType RandomIceAgeOrGrasslandType;
                // Next(0, 3) yields 0, 1 or 2, the upper bound being exclusive as the port count
                // below shows, so one of the three types is picked.
                switch (Configuration.PermanentRandom.Next(0, 3)) {
                    case 0:  RandomIceAgeOrGrasslandType = SuperRegionType.IceAgeGeneral;break;
                    case 1:  RandomIceAgeOrGrasslandType = SuperRegionType.IceAgeThawing; break;
                    case 2:  RandomIceAgeOrGrasslandType = SuperRegionType.Grassland; break;
                    default: RandomIceAgeOrGrasslandType = SuperRegionType.None; break;
                }
                
                Continent = Continent.CreateBrandNew(Continent.DefaultFirstRegionWorldCoordinatesForContinentAfterTheFirstBeforeRecentering, RandomIceAgeOrGrasslandType);
            }

            int NumBatches = 0;
            // Grows the continent until it reports enough landmass, stopping after at most 1001
            // batches.
            while (Continent.CalculateDoesContinentNeedMoreLandmass()) {
                GenerateBatchOfRegions(Continent, SuperRegionType.None, Result);
                NumBatches++;
                if (NumBatches > 1000) {
                    //this indicates a failure and prevents a freeze
                    break;
                }
            }

            int n;
            //now we have our mix of cold and temperate, time to make the ocean, which is a 2x pass
            for (n = 0; n < 2; n++) GenerateBatchOfRegions(Continent, SuperRegionType.Ocean, Result);
            //from here on out we should have some land to work with, so let's do the other types
            for (SuperRegionType t = SuperRegionType.Grassland; t < SuperRegionType.Length; t++) {
                // Types are walked by enum value from Grassland up to Length, each getting one
                // batch when the continent reports needing it.
                if (Continent.CalculateDoesContinentNeedSuperRegionsOfThisTypeToGenerate(t)) GenerateBatchOfRegions(Continent, t, Result);
            }

            //now that a general layout has been created, we want to add some ports!
            int desiredTotalPortRegions = Configuration.PermanentRandom.Next(3, 7); //yields 3,4,5,6
            // Ports are added one at a time up to the random target of 3 to 6; the first failure
            // stops the loop and keeps what was made, and the flag passed in tells
            // GeneratePortRegion whether an earlier port succeeded.
            bool AtLeastOnePortGenerationSuccess = false;
            for (n = 0; n < desiredTotalPortRegions; n++) {
                if (Continent.GeneratePortRegion(AtLeastOnePortGenerationSuccess, Result)) AtLeastOnePortGenerationSuccess = true;
                else break; //hit a snag, just go with whatever we have done
            }

            // With no port at all the continent is discarded: every super region tagged with its
            // ID is removed along with its regions, RemoveRegion also clearing the category lists
            // and coordinate lookup, and false makes the caller try again.
            if (!AtLeastOnePortGenerationSuccess) {
                //kill it all; something is wrong.
                for (n = 0; n < Instance.AllSuperRegions.Count; n++) {
                    SuperRegion SR = Instance.AllSuperRegions[n];
                    if (SR.ContinentID != Continent.ContinentPrimaryKeyID) continue;
                    //basically same method from SR except it works locally
                    for (int i = 0; i < Instance.AllRegions.Count; i++) {
                        Region Reg = Instance.AllRegions[i];
                        if (Reg.ParentSuperRegionPrimayKeyID != SR.SuperRegionPrimaryKeyID) continue;
                        // RemoveRegion takes the region out of AllRegions, so i-- revisits the
                        // index that shifted down.
                        Instance.RemoveRegion(Reg);
                        i--;
                    }
                    // RemoveAt with n-- keeps the super-region loop on the shifted entry.
                    Instance.AllSuperRegions.RemoveAt(n);
                    n--;
                }
                //continent only gets added to this list near the end, so this will be enough
                Instance.AllContinents.Remove(Continent);

                return false; //didn't do this
            }

            // Outside initial generation the new continent goes into Result for the receiving
            // branch below; then it is recentred near existing continents, finished and given
            // missions. Wind-shelter distances are recalculated only if regions were added.
            if (!Game.Instance.IsInInitialWorldRegionGenerationOrWorldUpgrade) Result.AddNewContinentResult(Continent);
            Continent.PostRegionCreation_RecenterNearExistingContinents();
            Continent.DoPostRegionCreationAndRecenteringLogic(Result);
            Continent.GenerateNewMissionsIfNeeded(Result);

			int NumNewRegions = Instance.AllRegions.Count-StartingRegionCount;
            if (NumNewRegions > 0) {
				ZenmevelDebugging.ZenmevelDebugLog("Generated New Regions x" + NumNewRegions);
                Instance.CalculateDistancesFromWindShelterNetwork();
            }
            return true; //yay, it happened UH-MAZING
        } else {
			// Receiving branch: the continent, its super regions, regions not already known, new
			// NPCs and tactical units are taken from Result in that order; returning false while
			// no continent is present tells the caller to keep waiting.
			Continent Continent = Result.GetNextNewContinentResult();
			if (Continent == null) return false; //continue waiting
            UnlockConditionTypeData.LogGenerationOfNewContinent(Trial, Result);

            Instance.AllContinents.Add(Continent);
			SuperRegion SR;
			while ((SR = Result.GetNextNewSuperRegionResult()) != null) Instance.AllSuperRegions.Add(SR);
			Region Updated, Existing;
			// Regions already present by ID are left untouched, and only unknown ones go through
			// AddRegion.
			while ((Updated = Result.GetNextUpdatedRegionData()) != null) {
				Existing = Instance.GetRegionByPrimaryKeyID(Updated.RegionPrimaryKeyID);
                if (Existing == null) Instance.AddRegion(Updated);
			}
			//NOTE: no modifications are being made to existing NPCs, so we can just SKIP THIS STEP
			NPCStateDescriptor NPCStateDescriptor;
			do {
				// The call adds each NPC to the world and chunk itself; the loop only drains
				// Result until it returns null.
				NPCStateDescriptor = Result.GetNextNewlyCreatedNPCAndAddToWorldAndChunkIfNotNull(null);
			} while (NPCStateDescriptor != null);
			TacticalUnit Unit;
			while ((Unit = Result.GetNewlyCreatedTacticalUnit()) != null) Instance.TacticalUnits.Add(Unit);
			return true; //yay, it is here UH-MAZING
		}
    }

    /// <summary>
    /// Does nothing unless this process is generating or the generation flag is raised. A continent
    /// with no super regions first gets its initial region at the stored first coordinates; then
    /// the first region of this continent in AllRegions order that lacks a neighbour gets one
    /// generated to its north, south, east or west, checked in that order, and the loop stops.
    /// </summary>
    private void GenerateBatchOfRegions(Continent Continent, SuperRegionType ForcedSuperRegionType, AbilityUseResult Result) {
        if (!Game.Instance.IsInInitialWorldRegionGenerationOrWorldUpgrade && !Result.IsBeingGeneratedByThisProcess) return;

        if (Continent.GetNumberOfSuperRegions() == 0) {
            //first region needs special handling
            MapGenerator.Instance.GenerateRegion(ForcedSuperRegionType, Continent.OnlySetDuringIntialGeneration_FirstRegionWorldCoordinates.X, Continent.OnlySetDuringIntialGeneration_FirstRegionWorldCoordinates.Y, Continent, Result);
        }

        //every batched region can just use a loop to get generated
        // NOTE: This is written to dynamcially check the regions, you go from north, south, east and west by
        // order of checking against regions in the RegionList. Once a region passes a check, it generates its 
        // count and then we break from the loop once all regions are filled in. 
        for (int i = 0; i < AllRegions.Count; i++) { 
            Region Region = AllRegions[i];
            if (Region.SuperRegion.ContinentID != Continent.ContinentPrimaryKeyID) continue;
			// Neighbour links are recalculated first so regions made by earlier batches count as
			// neighbours.
			Region.CalculateAdjacentRegions();
            // North is Y-1 and south Y+1 on the world map.
            if (Region.RegionToNorth == null) {
                MapGenerator.Instance.GenerateRegion(ForcedSuperRegionType, Region.WorldMapCoordinateX, Region.WorldMapCoordinateY-1, Continent, Result);
                break;
            }
            if (Region.RegionToSouth == null) {
                MapGenerator.Instance.GenerateRegion(ForcedSuperRegionType, Region.WorldMapCoordinateX, Region.WorldMapCoordinateY+1, Continent, Result);
                break;
            }
            if (Region.RegionToEast == null) {
                MapGenerator.Instance.GenerateRegion(ForcedSuperRegionType, Region.WorldMapCoordinateX+1, Region.WorldMapCoordinateY, Continent, Result);
                break;
            }
            if (Region.RegionToWest == null) {
                MapGenerator.Instance.GenerateRegion(ForcedSuperRegionType, Region.WorldMapCoordinateX-1, Region.WorldMapCoordinateY, Continent, Result);
                break;
            }
        }
    }
    #endregion
    
    #region region lookup stuff
    /// <summary>
    /// Resets every region's distance to -1, then floods out from (X, Y): the start region gets
    /// DistanceToCalculateFrom and each step to a neighbouring region one less, down to 0. Example:
    /// from 3, a region two steps away gets 1. The flood stops at coordinates without a region, so
    /// it does not cross gaps.
    /// </summary>
    public void CalculateDistancesFromLocalCharacter(int X, int Y, int DistanceToCalculateFrom) {
        for (int i = 0; i < AllRegions.Count; i++) AllRegions[i].DistanceFromLocalCharacterNonSim = -1;

        CalculateDistancesFromLocalCharacterInner(X, Y, DistanceToCalculateFrom);
    }
    private void CalculateDistancesFromLocalCharacterInner(int X, int Y, int DistanceToCalculateFrom) {
        Region Reg = FindRegionAtWorldMapLocation(X, Y);
        if (Reg != null) {
            // A region already holding an equal or larger value was reached by a path at least as
            // short, so this branch stops, which also ends the back-and-forth between neighbours.
            if (Reg.DistanceFromLocalCharacterNonSim >= DistanceToCalculateFrom) return; //we're done traversing
            Reg.DistanceFromLocalCharacterNonSim = DistanceToCalculateFrom;
        } else {
            return;
        }

        // At 0 the budget is spent: the region keeps its value but does not spread further.
        if (DistanceToCalculateFrom <= 0) return;

        CalculateDistancesFromLocalCharacterInner(X-1, Y, DistanceToCalculateFrom-1);
        CalculateDistancesFromLocalCharacterInner(X+1, Y, DistanceToCalculateFrom-1);
        CalculateDistancesFromLocalCharacterInner(X, Y-1, DistanceToCalculateFrom-1);
        CalculateDistancesFromLocalCharacterInner(X, Y+1, DistanceToCalculateFrom-1);
    }

    /// <summary>
    /// Sets each region's step distance from the nearest region with a usable wind shelter or road:
    /// 0 on the network, 1 to 4 within four steps, 8 otherwise. Unlike the character flood, steps
    /// may cross empty coordinates. Every region is told to recheck its wind event, and regions
    /// whose distance changed are marked for saving.
    /// </summary>
    public void CalculateDistancesFromWindShelterNetwork() {
        Region Reg;
        for (int i = 0; i < AllRegions.Count; i++) {
            Reg = AllRegions[i];
            Reg.CalculateAdjacentRegions(); //just in case
            // The old value is kept so only regions whose distance changed are marked for saving
            // at the end.
            Reg.OldDistanceFromWindShelterNetworkSim = Reg.DistanceFromWindShelterNetworkSim;
            // The flood writes only values 1 to 4, so a region left at 8 was not reached within
            // four steps.
            Reg.DistanceFromWindShelterNetworkSim = 8;
            if (Reg.GetHasUsableWindShelterOrRoad(false)) Reg.DistanceFromWindShelterNetworkSim = 0; //it starts at zero
        }
        for (int i = 0; i < AllRegions.Count; i++) {
            Reg = AllRegions[i];
            // Seeds the flood from each network region's four neighbours at distance 1, passing
            // bare coordinates where no region exists.
            if (Reg.DistanceFromWindShelterNetworkSim == 0 && Reg.GetHasUsableWindShelterOrRoad(false)) {
                if (Reg.RegionToNorth != null) CalculateDistancesFromWindShelterNetworkInner(Reg.RegionToNorth, 1);
                else CalculateDistancesFromWindShelterNetworkInner(ZenmevelPoint.Create(Reg.WorldMapCoordinateX, Reg.WorldMapCoordinateY-1), 1);

                if (Reg.RegionToSouth != null) CalculateDistancesFromWindShelterNetworkInner(Reg.RegionToSouth, 1);
                else CalculateDistancesFromWindShelterNetworkInner(ZenmevelPoint.Create(Reg.WorldMapCoordinateX, Reg.WorldMapCoordinateY+1), 1);

                if (Reg.RegionToEast != null) CalculateDistancesFromWindShelterNetworkInner(Reg.RegionToEast, 1);
                else CalculateDistancesFromWindShelterNetworkInner(ZenmevelPoint.Create(Reg.WorldMapCoordinateX+1, Reg.WorldMapCoordinateY), 1);

                if (Reg.RegionToWest != null) CalculateDistancesFromWindShelterNetworkInner(Reg.RegionToWest, 1);
                else CalculateDistancesFromWindShelterNetworkInner(ZenmevelPoint.Create(Reg.WorldMapCoordinateX-1, Reg.WorldMapCoordinateY), 1);
            }
        }
        for (int i = 0; i < AllRegions.Count; i++) {
            Reg = AllRegions[i];
            // Regions that pass the check with true are set to 0 after the flood, without
            // spreading from them; their neighbours keep the values from the false pass.
            if (Reg.GetHasUsableWindShelterOrRoad(true)) Reg.DistanceFromWindShelterNetworkSim = 0;
            Reg.NotifyOfNeedToRecalculateIsHavingWindEvent();
            if (Reg.DistanceFromWindShelterNetworkSim != Reg.OldDistanceFromWindShelterNetworkSim) Reg.MarkAsNeedingToBeSavedToDisk();
        }
    }
    /// <summary>
    /// A region already below CurrentCycleToCheckFor is left alone; an equal or larger value is
    /// overwritten and expanded. A region set to 4 is not expanded further, and missing neighbours
    /// are passed on as coordinates.
    /// </summary>
    private void CalculateDistancesFromWindShelterNetworkInner(Region R, int CurrentCycleToCheckFor) {
        if (R.DistanceFromWindShelterNetworkSim < CurrentCycleToCheckFor) return;

        R.DistanceFromWindShelterNetworkSim = CurrentCycleToCheckFor;

        if (CurrentCycleToCheckFor >= 4) return;

        if (R.RegionToNorth != null) CalculateDistancesFromWindShelterNetworkInner(R.RegionToNorth, CurrentCycleToCheckFor+1);
        else CalculateDistancesFromWindShelterNetworkInner(ZenmevelPoint.Create(R.WorldMapCoordinateX, R.WorldMapCoordinateY-1), CurrentCycleToCheckFor+1);

        if (R.RegionToSouth != null) CalculateDistancesFromWindShelterNetworkInner(R.RegionToSouth, CurrentCycleToCheckFor+1);
        else CalculateDistancesFromWindShelterNetworkInner(ZenmevelPoint.Create(R.WorldMapCoordinateX, R.WorldMapCoordinateY+1), CurrentCycleToCheckFor+1);

        if (R.RegionToEast != null) CalculateDistancesFromWindShelterNetworkInner(R.RegionToEast, CurrentCycleToCheckFor+1);
        else CalculateDistancesFromWindShelterNetworkInner(ZenmevelPoint.Create(R.WorldMapCoordinateX+1, R.WorldMapCoordinateY), CurrentCycleToCheckFor+1);

        if (R.RegionToWest != null) CalculateDistancesFromWindShelterNetworkInner(R.RegionToWest, CurrentCycleToCheckFor+1);
        else CalculateDistancesFromWindShelterNetworkInner(ZenmevelPoint.Create(R.WorldMapCoordinateX-1, R.WorldMapCoordinateY), CurrentCycleToCheckFor+1);
    }
    /// <summary>
    /// A coordinate without a region gets no value but passes the flood on to its four neighbours
    /// one step further, as long as the step is below 4.
    /// </summary>
    private void CalculateDistancesFromWindShelterNetworkInner(ZenmevelPoint WorldMapPoint, int CurrentCycleToCheckFor) {
        Region Reg = FindRegionAtWorldMapLocation(WorldMapPoint);
        if (Reg != null) CalculateDistancesFromWindShelterNetworkInner(Reg, CurrentCycleToCheckFor);
        else {
            if (CurrentCycleToCheckFor >= 4) return;

            CalculateDistancesFromWindShelterNetworkInner(ZenmevelPoint.Create(WorldMapPoint.X, WorldMapPoint.Y-1), CurrentCycleToCheckFor+1);
            CalculateDistancesFromWindShelterNetworkInner(ZenmevelPoint.Create(WorldMapPoint.X, WorldMapPoint.Y+1), CurrentCycleToCheckFor+1);
            CalculateDistancesFromWindShelterNetworkInner(ZenmevelPoint.Create(WorldMapPoint.X+1, WorldMapPoint.Y), CurrentCycleToCheckFor+1);
            CalculateDistancesFromWindShelterNetworkInner(ZenmevelPoint.Create(WorldMapPoint.X-1, WorldMapPoint.Y), CurrentCycleToCheckFor+1);
        }
    }

    /// <summary>
    /// Returns whether MadeUpAStar.FindPath, called with true and false, found a path.
    /// </summary>
    public bool GetDoesASafeTravelPathExist(Region StartingRegion, Region EndingRegion) {
        return MadeUpAStar.FindPath(StartingRegion, EndingRegion, true, false).PathFound;
    }

    /// <summary>
    /// Nearest evil-overlord region by Mat.ApproxDistanceBetweenPointsFast, the earlier entry
    /// winning ties; with an empty list it returns null and Distance is 100000.
    /// </summary>
    public Region GetNearestRegionWithEvilOverlord(int SearchX, int SearchY, out int Distance) {
        int BestDistance = 100000;
        Region BestRegion = null;
        for (int i = 0; i < RegionsWithEvilOverlords.Count; i++) {
            Region Reg = RegionsWithEvilOverlords[i];
            int CurrentDistance = Mat.ApproxDistanceBetweenPointsFast(SearchX, SearchY, Reg.WorldMapCoordinateX, Reg.WorldMapCoordinateY, 100000);
            if (BestRegion == null || CurrentDistance < BestDistance) {
                BestRegion = Reg;
                BestDistance = CurrentDistance;
            }
        }
        Distance = BestDistance;
        return BestRegion;
    }

    /// <summary>
    /// Same search as above over RegionsWithEvilOutposts; the next two do the same for human-usable
    /// sites and settlements.
    /// </summary>
    public Region GetNearestRegionWithEvilOutpost(int SearchX, int SearchY, out int Distance) {
        int BestDistance = 100000;
        Region BestRegion = null;
        for (int i = 0; i < RegionsWithEvilOutposts.Count; i++) {
            Region Reg = RegionsWithEvilOutposts[i];
            int CurrentDistance = Mat.ApproxDistanceBetweenPointsFast(SearchX, SearchY, Reg.WorldMapCoordinateX, Reg.WorldMapCoordinateY, 100000);
            if (BestRegion == null || CurrentDistance < BestDistance) {
                BestRegion = Reg;
                BestDistance = CurrentDistance;
            }
        }
        Distance = BestDistance;
        return BestRegion;
    }

    public Region GetNearestRegionWithHumanUsableSite(int SearchX, int SearchY, out int Distance) {
        int BestDistance = 100000;
        Region BestRegion = null;
        for (int i = 0; i < RegionsWithHumanUsableSites.Count; i++) {
            Region Reg = RegionsWithHumanUsableSites[i];
            int CurrentDistance = Mat.ApproxDistanceBetweenPointsFast(SearchX, SearchY, Reg.WorldMapCoordinateX, Reg.WorldMapCoordinateY, 100000);
            if (BestRegion == null || CurrentDistance < BestDistance) {
                BestRegion = Reg;
                BestDistance = CurrentDistance;
            }
        }
        Distance = BestDistance;
        return BestRegion;
    }

    public Region GetNearestRegionWithSettlement(int SearchX, int SearchY, out int Distance) {
        int BestDistance = 100000;
        Region BestRegion = null;
        for (int i = 0; i < RegionsWithSettlements.Count; i++) {
            Region Reg = RegionsWithSettlements[i];
            int CurrentDistance = Mat.ApproxDistanceBetweenPointsFast(SearchX, SearchY, Reg.WorldMapCoordinateX, Reg.WorldMapCoordinateY, 100000);
            if (BestRegion == null || CurrentDistance < BestDistance) {
                BestRegion = Reg;
                BestDistance = CurrentDistance;
            }
        }
        Distance = BestDistance;
        return BestRegion;
    }
    #endregion

    #region timing and discovery
    /// <summary>
    /// Time periods without an unlock entry count as discovered.
    /// </summary>
    public bool HasDiscoveredSettlementTimePeriod(TimePeriod TimePeriod) {
        UnlockConditionTypeData Unlock = UnlockConditionTypeData.UnlocksByTimePeriod[(int)TimePeriod];
        if (Unlock == null) return true; //if there is no unlock, we always unlocked
        return Unlock.GetHasBeenUnlockedInCurrentWorld();
    }

    /// <summary>
    /// Does nothing for periods with no unlock entry or already unlocked. Otherwise it may show a
    /// notice, then unlocks directly during initial generation or upgrade or on the generating
    /// process, and elsewhere applies the unlocks recorded in Result.
    /// </summary>
    public void AddDiscoveredSettlementTimePeriod(TimePeriod DiscoveredTimePeriod, bool AllowNoticesAboutDiscovery, AbilityUseResult Result) {
        UnlockConditionTypeData Unlock = UnlockConditionTypeData.UnlocksByTimePeriod[(int)DiscoveredTimePeriod];
        if (Unlock == null) return; //if there is no unlock, we always unlocked
        if (Unlock.GetHasBeenUnlockedInCurrentWorld()) return;
        if (AllowNoticesAboutDiscovery) {
            ZenmevelGUIManager.Instance.AddLocalMessage(string.Format(Language.Current.GetValue("UnlockedNPCsFromTimePeriod"), TimePeriodData.Lookup[(int)DiscoveredTimePeriod].Name), ColorMath.Gold);
        }

        if (!Game.Instance.IsInInitialWorldRegionGenerationOrWorldUpgrade && !Result.IsBeingGeneratedByThisProcess) UnlockConditionTypeData.ProcessUnlocksFromResult(Result);
        else Unlock.Unlock(Result);
        
    }
    #endregion
    
    
    #region region tracking
    /// <summary>
    /// Appends the region to AllRegions, indexes it by world coordinates and adds it to each
    /// category list it qualifies for without duplicates. A new pylon region blocks the lines to
    /// nearby pylons, and a coordinate queued as blocked before this region existed is applied now
    /// and taken off the queue, which is how blocking reaches regions loaded or generated after
    /// their pylons.
    /// </summary>
    public void AddRegion(Region Region)
    {
        AllRegions.Add(Region);
        AddRegionToCoordinateLookup(Region);
        
        if (Region.GetHasSettlement() && !RegionsWithSettlements.Contains(Region)) RegionsWithSettlements.Add(Region);
        if (Region.GetHasMacrogameLocationType(MacrogameLocationType.HumanUsableSite) && !RegionsWithHumanUsableSites.Contains(Region)) RegionsWithHumanUsableSites.Add(Region);
        if (Region.GetHasMacrogameLocationType(MacrogameLocationType.EvilOutpost) && !RegionsWithEvilOutposts.Contains(Region)) RegionsWithEvilOutposts.Add(Region);
        if (Region.GetHasMacrogameLocationType(MacrogameLocationType.EvilOverlord) && !RegionsWithEvilOverlords.Contains(Region)) RegionsWithEvilOverlords.Add(Region);
        if (Region.GetHasMacrogameLocationType(MacrogameLocationType.VortexPylon) && !RegionsWithVortexPylons.Contains(Region)) {
            RegionsWithVortexPylons.Add(Region);
            UpdateRegionBlockedByVortexFlagsForNewPylonRegion(Region);
        }

        //check for association with already-destroyed vortex pylons that we know. this handles things like loading games
        ZenmevelPoint Coordinate;
        for (int i = 0; i < RegionsThatWillBeBlockedByVortexWhenTheyExist.Count; i++) {
            Coordinate = RegionsThatWillBeBlockedByVortexWhenTheyExist[i];
            if (Coordinate.X != Region.WorldMapCoordinateX) continue;
            if (Coordinate.Y != Region.WorldMapCoordinateY) continue;

            Region.BlockedByVortex = true;
            RegionsThatWillBeBlockedByVortexWhenTheyExist.RemoveAt(i);
            break;
        }
    }
	/// <summary>
	/// Undoes AddRegion; a pylon region also clears blocking around it and re-applies the blocking
	/// of living pylons nearby.
	/// </summary>
	public void RemoveRegion(Region Region)
	{
        AllRegions.Remove(Region);
		RemoveRegionFromCoordinateLookup(Region);
        
        if (Region.GetHasSettlement() && RegionsWithSettlements.Contains(Region)) RegionsWithSettlements.Remove(Region);
        if (Region.GetHasMacrogameLocationType(MacrogameLocationType.HumanUsableSite) && RegionsWithHumanUsableSites.Contains(Region)) RegionsWithHumanUsableSites.Remove(Region);
        if (Region.GetHasMacrogameLocationType(MacrogameLocationType.EvilOutpost) && RegionsWithEvilOutposts.Contains(Region)) RegionsWithEvilOutposts.Remove(Region);
        if (Region.GetHasMacrogameLocationType(MacrogameLocationType.EvilOverlord) && RegionsWithEvilOverlords.Contains(Region)) RegionsWithEvilOverlords.Remove(Region);
        if (Region.GetHasMacrogameLocationType(MacrogameLocationType.VortexPylon)) {
            if (RegionsWithVortexPylons.Contains(Region)) RegionsWithVortexPylons.Remove(Region);

            // Called after the region is out of RegionsWithVortexPylons, so its own pylon is not
            // re-applied.
            UpdateRegionBlockedByVortexFlagsForDestroyedPylonInRegion(Region);
        }
	}
    /// <summary>
    /// Removes whatever is indexed at the old coordinates, then indexes this region at its current
    /// ones; needed after a region's coordinates change.
    /// </summary>
    public void UpdateRegionInCoordinateLookup(int OldX, int OldY, Region Region) {
        ZenmevelSparseLookup<int, Region> ColumnLookup = RegionLookupByColumnAndRow.GetItemForKey(OldY);
        if (ColumnLookup != null) {
            if (ColumnLookup.GetItemForKey(OldX) != null) ColumnLookup.RemovePairByKey(OldX);
        }
        AddRegionToCoordinateLookup(Region);
    }
    /// <summary>
    /// Two-level sparse index: the outer key is world-map Y, the inner key X.
    /// </summary>
    private void AddRegionToCoordinateLookup(Region Region) {
        ZenmevelSparseLookup<int, Region> ColumnLookup = RegionLookupByColumnAndRow.GetItemForKey(Region.WorldMapCoordinateY);
	    if (ColumnLookup == null) {
		    ColumnLookup = ZenmevelSparseLookup<int, Region>.Create();
		    RegionLookupByColumnAndRow.SetItemForKey(Region.WorldMapCoordinateY, ColumnLookup);
	    }
	    ColumnLookup.SetItemForKey(Region.WorldMapCoordinateX, Region);
    }
    
    /// <summary>
    /// Removes the entry at the region's coordinates; the inner lookup for that Y stays in place
    /// even when empty.
    /// </summary>
    private void RemoveRegionFromCoordinateLookup(Region Region) {
        ZenmevelSparseLookup<int, Region> ColumnLookup = RegionLookupByColumnAndRow.GetItemForKey(Region.WorldMapCoordinateY);
        if (ColumnLookup == null) return;
        ColumnLookup.RemovePairByKey(Region.WorldMapCoordinateX);
    }

    /// <summary>
    /// Links the region's living pylon to every other living pylon on the same continent within
    /// Manhattan distance 13 and blocks each region on the straight line between them, endpoints
    /// excluded; coordinates with no region yet are queued. A destroyed or missing pylon links
    /// nothing.
    /// </summary>
    private void UpdateRegionBlockedByVortexFlagsForNewPylonRegion(Region Region) {
        MacrogameLocation Pylon = Region.FindFirstMacrogameLocationOfType(MacrogameLocationType.VortexPylon);
        if (Pylon == null || Pylon.HasBeenDestroyed) return;

        List<Region> LinkedPylonRegions = null;
        List<ZenmevelPoint> PointsOnLine = null;
        for (int i = 0; i < RegionsWithVortexPylons.Count; i++) {
            Region OtherRegion = RegionsWithVortexPylons[i];
            if (OtherRegion.RegionPrimaryKeyID == Region.RegionPrimaryKeyID) continue;
            if (OtherRegion.SuperRegion.ContinentID != Region.SuperRegion.ContinentID) continue;
            // Pylons farther apart than 13 are not linked; (0, 0) and (7, 7) are 14 apart.
            if (Mat.ManhattanDistance(Region.WorldMapCoordinateX, Region.WorldMapCoordinateY, OtherRegion.WorldMapCoordinateX, OtherRegion.WorldMapCoordinateY) > 13) continue;
            MacrogameLocation OtherPylon = OtherRegion.FindFirstMacrogameLocationOfType(MacrogameLocationType.VortexPylon);
            if (OtherPylon == null || OtherPylon.HasBeenDestroyed) continue;

            if (LinkedPylonRegions == null) {
                LinkedPylonRegions = new List<Region>();
                LinkedPylonRegions.Add(Region);
            }
            LinkedPylonRegions.Add(OtherRegion);

            if (PointsOnLine == null) PointsOnLine = new List<ZenmevelPoint>();
            else PointsOnLine.Clear();
            //always walk the line in the same direction for a given pair of pylons
            if (Region.RegionPrimaryKeyID < OtherRegion.RegionPrimaryKeyID) Mat.GetAllPointsOnLineExcludingEndpoints(Region.WorldMapCoordinateX, Region.WorldMapCoordinateY, OtherRegion.WorldMapCoordinateX, OtherRegion.WorldMapCoordinateY, PointsOnLine);
            else Mat.GetAllPointsOnLineExcludingEndpoints(OtherRegion.WorldMapCoordinateX, OtherRegion.WorldMapCoordinateY, Region.WorldMapCoordinateX, Region.WorldMapCoordinateY, PointsOnLine);
            for (int j = 0; j < PointsOnLine.Count; j++) EnsureRegionIsBlockedByVortexOrWillBeWhenItExists(PointsOnLine[j]);
        }

        // When at least one link was made, each linked pylon, the new one included, also blocks
        // one region farther from the origin on each axis: a pylon at (-3, 5) blocks (-4, 5) and
        // (-3, 6), and an axis coordinate of 0 adds nothing on that axis.
        if (LinkedPylonRegions != null) {
            //also block the region just outward of each linked pylon
            for (int i = 0; i < LinkedPylonRegions.Count; i++) {
                Region Linked = LinkedPylonRegions[i];
                if (Linked.WorldMapCoordinateX < 0) EnsureRegionIsBlockedByVortexOrWillBeWhenItExists(Linked.WorldMapCoordinateX - 1, Linked.WorldMapCoordinateY);
                else if (Linked.WorldMapCoordinateX > 0) EnsureRegionIsBlockedByVortexOrWillBeWhenItExists(Linked.WorldMapCoordinateX + 1, Linked.WorldMapCoordinateY);
                if (Linked.WorldMapCoordinateY < 0) EnsureRegionIsBlockedByVortexOrWillBeWhenItExists(Linked.WorldMapCoordinateX, Linked.WorldMapCoordinateY - 1);
                else if (Linked.WorldMapCoordinateY > 0) EnsureRegionIsBlockedByVortexOrWillBeWhenItExists(Linked.WorldMapCoordinateX, Linked.WorldMapCoordinateY + 1);
            }
        }
    }

    /// <summary>
    /// Clears BlockedByVortex and queued coordinates over the rectangle that starts 13 regions left
    /// of and above the pylon and is 27 wide and high, then re-runs the linking for every living
    /// pylon within Manhattan distance 27 so lines between surviving pairs are blocked again.
    /// </summary>
    public void UpdateRegionBlockedByVortexFlagsForDestroyedPylonInRegion(Region Region) {
        ZenmevelRectangle Area = new ZenmevelRectangle();
        Area.X = Region.WorldMapCoordinateX - 13;
        Area.Y = Region.WorldMapCoordinateY - 13;
        Area.Width = 27;
        Area.Height = 27;

        //clear everything within reach of this pylon
        for (int X = Area.X; X <= Area.Right; X++) {
            for (int Y = Area.Y; Y <= Area.Bottom; Y++) {
                Region Reg = FindRegionAtWorldMapLocation(X, Y);
                if (Reg != null) Reg.BlockedByVortex = false;
                else {
                    // Only the first queued match is removed, and
                    // EnsureRegionIsBlockedByVortexOrWillBeWhenItExists never queues a coordinate
                    // twice.
                    for (int i = 0; i < RegionsThatWillBeBlockedByVortexWhenTheyExist.Count; i++) {
                        ZenmevelPoint Coordinate = RegionsThatWillBeBlockedByVortexWhenTheyExist[i];
                        if (Coordinate.X != X) continue;
                        if (Coordinate.Y != Y) continue;
                        RegionsThatWillBeBlockedByVortexWhenTheyExist.RemoveAt(i);
                        break;
                    }
                }
            }
        }

        //then re-apply the blocking of any living pylons nearby
        for (int i = 0; i < RegionsWithVortexPylons.Count; i++) {
            Region OtherRegion = RegionsWithVortexPylons[i];
            // The 27 range covers every pylon within two link steps (13 + 13 = 26) of the
            // destroyed one.
            if (Mat.ManhattanDistance(Region.WorldMapCoordinateX, Region.WorldMapCoordinateY, OtherRegion.WorldMapCoordinateX, OtherRegion.WorldMapCoordinateY) > 27) continue;
            MacrogameLocation OtherPylon = OtherRegion.FindFirstMacrogameLocationOfType(MacrogameLocationType.VortexPylon);
            if (OtherPylon == null || OtherPylon.HasBeenDestroyed) continue;
            UpdateRegionBlockedByVortexFlagsForNewPylonRegion(OtherRegion);
        }
    }

    private void EnsureRegionIsBlockedByVortexOrWillBeWhenItExists(int X, int Y) {
        EnsureRegionIsBlockedByVortexOrWillBeWhenItExists(ZenmevelPoint.Create(X, Y));
    }

    private void EnsureRegionIsBlockedByVortexOrWillBeWhenItExists(ZenmevelPoint WorldCoordinate) {
        Region Reg = Instance.FindRegionAtWorldMapLocation(WorldCoordinate);
        if (Reg != null) Reg.BlockedByVortex = true;
        else if (!RegionsThatWillBeBlockedByVortexWhenTheyExist.Contains(WorldCoordinate)) RegionsThatWillBeBlockedByVortexWhenTheyExist.Add(WorldCoordinate);
    }
    #endregion

    #region world unlock state
    /// <summary>
    /// Indexes the flags array by the enum's integer value.
    /// </summary>
    public bool GetIsConditionUnlocked(UnlockConditionType Type) {
	    bool Result = UnlockedConditionStates[(int)Type];
	    return Result;
    }
    public void ClearAllUnlockedConditionStates() {
        for (int i = 0; i < UnlockedConditionStates.Length; i++) UnlockedConditionStates[i] = false;
    }
    #endregion

    #region save & load
    /// <summary>
    /// A world counts as loaded once it has at least one region.
    /// </summary>
    public bool GetIsLoaded() {
        return AllRegions.Count > 0;
    }
    
    /// <summary>
    /// On a dedicated server every connected player is handled as disconnected first; then world
    /// metadata, regions, every pending region interior, every chunk in memory and statistics are
    /// written.
    /// </summary>
    public void SaveEverythingRightNow() {
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerServer) {
            //disconnect everyone
            //on normal exit to menu this won't happen, but we want to save in the exit+save case
            PlayerAccount Player;
            for (int i = 0; i < Instance.AllPlayerAccounts.Count; i++) {
                Player = Instance.AllPlayerAccounts[i];
                if (!Player.IsConnected) continue;
                Player.HandleAccountHasDisconnected();
            }
        }
        SaveWorldToDisk();
        SaveRegionsToDisk();
        Instance.CheckForRegionInteriorsNeedingSavedToDisk(true, SaveEverythingPendingRegardlessOfPerformanceImpact: true);
        Instance.CheckForChunksNeedingSavedToDisk(true, SaveAllActiveToDiskRegardlessOfPerformanceImpact: true);
        StatisticSet.SaveAllSetsToDisk();
    }
    
    public void MarkAsNeedingToBeSavedToDisk() {
        Game.Instance.NeedToSaveWorldToDisk = true;
    }

    /// <summary>
    /// Writes world.dat to a temporary file and replaces the old file only once that write
    /// succeeded, so a failed write leaves the old file. The failure is caught, and the world is
    /// marked dirty so the save is tried again.
    /// </summary>
    public void SaveWorldToDisk() {
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerClient) return; //the client does not handle this
        // A forced garbage collection runs first when GC.GetTotalMemory reports more than
        // 419430400 bytes (400 MiB).
        if (GC.GetTotalMemory(false) > 419430400L) GC.Collect();

        string WorldDirectory = Configuration.CurrentDirectory + "Worlds/";
        // Missing Worlds/ and world folders are created so the first save of a new world can be
        // written.
        if (!Directory.Exists(WorldDirectory)) Directory.CreateDirectory(WorldDirectory);
        string FullDir = WorldDirectory + WorldFilename + "/";
        if (!Directory.Exists(FullDir)) Directory.CreateDirectory(FullDir);

        ZenmevelSerializationBuffer OutputBuffer = new ZenmevelSerializationBuffer();
        // Disk form: no regions, but banned IDs and default permissions are included.
        SerializeWorldMetadataTo(OutputBuffer, false);

        string FilePath = FullDir + "world.dat";
        try {
            Configuration.ReplaceFileWithText(FilePath, OutputBuffer.ToString());
            Game.Instance.NeedToSaveWorldToDisk = false;
        } catch (Exception e) {
            UnityEngine.Debug.Log(e);
            ZenmevelGUIManager.Instance.AddLocalMessage(Language.Current.GetValue("CouldNotSaveWorldFile"), ColorMath.LightRed);
            MarkAsNeedingToBeSavedToDisk();
        }
    }

    /// <summary>
    /// Copies the world folder into WorldBackups/ under a name of the current ticks, an underscore
    /// and the folder name. A missing world folder, or failure to create the backup folder, skips
    /// the backup without a message.
    /// </summary>
    public void BackupWorldFromDisk(string WorldFolder) {
        string WorldDirectory = Configuration.CurrentDirectory + "Worlds/";
        if (!Directory.Exists(WorldDirectory)) return;
        string FullDir = WorldDirectory + WorldFolder + "/";
        if (!Directory.Exists(FullDir)) return;

        string BackupDirectory = Configuration.CurrentDirectory + "WorldBackups/";
        if (!Directory.Exists(BackupDirectory)) {
            try {
                Directory.CreateDirectory(BackupDirectory);
            } catch {
                return;
            }
        }

        //only keep a limited number of backups around
        string[] ExistingBackups = Directory.GetDirectories(BackupDirectory);
        string FirstBackup = "";
        int NumBackups = 0;
        for (int i = 0; i < ExistingBackups.Length; i++) {
            // Folders ending in .svn are neither counted nor chosen for deletion.
            if (ExistingBackups[i].EndsWith(".svn")) continue;
            if (FirstBackup == "") FirstBackup = ExistingBackups[i];
            NumBackups++;
        }
        // With ten or more backups, the first folder Directory.GetDirectories returned is deleted
        // before the new copy, so a folder holding ten stays at ten.
        if (FirstBackup != "" && NumBackups >= 10) Directory.Delete(FirstBackup, true);

        // DateTime.Now.Ticks prefixes the backup name with the current time.
        string BackupPath = BackupDirectory + DateTime.Now.Ticks + "_" + WorldFolder;
        Configuration.CopyDirectory(FullDir, BackupPath, true);
        ZenmevelGUIManager.Instance.AddLocalMessage(string.Format(Language.Current.GetValue("BackupSuccessful"), BackupPath), ColorMath.White);
    }

    /// <summary>
    /// Returns false, with only WorldFilename changed, when the folder or world.dat is missing.
    /// Otherwise clears the existing game, reads metadata and regions, re-links locations and runs
    /// the upgrade and repair steps in a fixed order.
    /// </summary>
    public bool LoadWorldFromDisk(string WorldFilename, bool BackupWorldFolder) {
        this.WorldFilename = WorldFilename;
        string WorldDirectory = Configuration.CurrentDirectory + "Worlds/";
        if (!Directory.Exists(WorldDirectory)) return false;
        string FullDir = WorldDirectory + this.WorldFilename + "/";
        if (!Directory.Exists(FullDir)) return false;
        string WorldFile = FullDir + "world.dat";
        if (!File.Exists(WorldFile)) return false;

        // The backup copies the folder before anything is cleared or read.
        if (BackupWorldFolder) BackupWorldFromDisk(WorldFilename);
        Game.Instance.ClearAllTraceOfExistingGame();

        ZenmevelDeserializationBuffer InputBuffer = ZenmevelDeserializationBuffer.Create(File.ReadAllText(WorldFile));
        int LoadedVersion = DeserializeWorldMetadataFrom(InputBuffer, false);

        // Worlds before version 38 stored one region.dat per region folder: each is read with
        // region version -1, marked so its interior and region data are saved again, and its file
        // deleted, so the next save writes the regions.dat layout.
        if (LoadedVersion < 38) {
            //older worlds kept each region in its own folder
            for (int i = 0; i < AllSuperRegions.Count; i++) {
                SuperRegion SuperRegion = AllSuperRegions[i];
                for (int j = 0; j < SuperRegion.RegionMappings.Count; j++) {
                    RegionIDToCoordinateMapping Mapping = SuperRegion.RegionMappings[j];
                    string RegionDir = FullDir + "Region_" + Mapping.RegionPrimaryKeyID + "/";
                    if (!Directory.Exists(RegionDir)) continue;
                    string RegionFile = RegionDir + "region.dat";
                    if (!File.Exists(RegionFile)) continue;
                    // The same buffer is reused for each region file.
                    InputBuffer.ClearAndSwitchTo(File.ReadAllText(RegionFile));
                    Region LoadedRegion = Region.DeserializeFrom(InputBuffer, -1, false);
                    AddRegion(LoadedRegion);
                    LoadedRegion.HasInteriorEverBeenSavedToDisk = false;
                    LoadedRegion.MarkInteriorAsNeedingToBeSavedToDisk();
                    LoadedRegion.MarkRegionAsNeedingToBeSavedToDisk();
                    File.Delete(RegionFile);
                }
            }
        } else {
            InputBuffer.ClearAndSwitchTo(File.ReadAllText(FullDir + "regions.dat"));
            LoadRegionsFromDisk(InputBuffer);
        }

        // Wind shelters set roads from their region, and each location takes in resident NPCs that
        // need migrating to it; both need every region already added.
        for (int i = 0; i < AllRegions.Count; i++) {
            Region Region = AllRegions[i];
            if (Region.MacrogameLocations == null) continue;
            for (int j = 0; j < Region.MacrogameLocations.Count; j++) {
                MacrogameLocation Location = Region.MacrogameLocations[j];
                if (Location.TypeData.Type == MacrogameLocationType.HumanUsableSite && Location.HumanSiteType == HumanSiteType.WindShelter) Region.SetRoadsFromWindShelter();
                Location.CheckForResidentNPCsNeedingToBeMigratedHere(Region);
            }
        }

        // The pre-continent upgrade runs first so the patchup and later steps see a continent even
        // in worlds that had none.
        UpgradeOldWorlds_FromBeforeContinents();
        PerformPostWorldDeserializationDataPatchup();
        UpgradeOldWorlds(LoadedVersion);
        PerformPostWorldDeserializationRepair(LoadedVersion);
        return true;
    }

    /// <summary>
    /// Writes every region to regions.dat after a region version of 52, the same version sent with
    /// regions over the network. Only an UnauthorizedAccessException is caught; it is reported and
    /// the regions stay flagged for another save.
    /// </summary>
    public void SaveRegionsToDisk() {
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerClient) return; //the client does not handle this
        // Same memory threshold as SaveWorldToDisk.
        if (GC.GetTotalMemory(false) > 419430400L) GC.Collect();

        ZenmevelSerializationBuffer OutputBuffer = new ZenmevelSerializationBuffer();
        string FullDir = Configuration.CurrentDirectory + "Worlds/" + WorldFilename + "/";
        if (!Directory.Exists(FullDir)) Directory.CreateDirectory(FullDir);
        string FilePath = FullDir + "regions.dat";

        OutputBuffer.Clear();
        OutputBuffer.Add(52); //region serialization version
        OutputBuffer.AddDelimiterAnd(AllRegions.Count);
        for (int i = 0; i < AllRegions.Count; i++) {
            OutputBuffer.AddNewLineDelimiter();
            AllRegions[i].SerializeTo(OutputBuffer, false);
        }

        try {
            Configuration.ReplaceFileWithText(FilePath, OutputBuffer.ToString());
            Game.Instance.NeedToSaveRegionsToDisk = false;
        } catch (UnauthorizedAccessException e) {
            ZenmevelDebugging.ProcessAssertionFailure("The operating system is preventing the game from writing to " + FilePath + "!" + Environment.NewLine + "Reason given: " + e.Message);
            Game.Instance.NeedToSaveRegionsToDisk = true;
        }
    }

    /// <summary>
    /// Reads the version and count written by SaveRegionsToDisk and registers each region through
    /// AddRegion.
    /// </summary>
    public void LoadRegionsFromDisk(ZenmevelDeserializationBuffer InputBuffer) {
        int RegionVersion = InputBuffer.ReadInt32();
        int NumRegions = InputBuffer.ReadInt32();
        for (int i = 0; i < NumRegions; i++) AddRegion(Region.DeserializeFrom(InputBuffer, RegionVersion, false));
    }

    /// <summary>
    /// Creates an empty lock.dat in the world folder and returns true, or returns false if one
    /// already exists; the existence check and the create are separate steps.
    /// </summary>
    public bool ClaimFilesystemLock(string WorldFolderName) {
        string LockPath = GetWhatTheLockPathWouldBe(WorldFolderName);
        if (File.Exists(LockPath)) return false;
        Configuration.AppendTextToFile(LockPath, "");
        return true;
    }

    /// <summary>
    /// Builds the path from the current WorldFilename, so it releases the lock of whichever world
    /// that names at the time of the call.
    /// </summary>
    public void ReleaseFilesystemLock() {
        string LockPath = GetWhatTheLockPathWouldBe(WorldFilename);
        if (File.Exists(LockPath)) File.Delete(LockPath);
    }

    public string GetWhatTheLockPathWouldBe(string WorldFolderName) {
        return Configuration.CurrentDirectory + "Worlds/" + WorldFolderName + "/lock.dat";
    }

    /// <summary>
    /// Counts every in-memory chunk's keepalive down by GameDeltaTime and refreshes the chunks
    /// players stand on. When saving is allowed, saves flagged chunks, or all chunks when forced,
    /// and drops expired ones after their pre- and post-drop logic.
    /// </summary>
    public void CheckForChunksNeedingSavedToDisk(bool CanSaveToDiskThisCall, bool SaveAllActiveToDiskRegardlessOfPerformanceImpact) {
        Chunk Chunk;

        for (int i = 0; i < ChunksInMemory.Count; i++) {
            Chunk = ChunksInMemory[i];
            Chunk.SecondsToKeepAlive -= Game.Instance.GameDeltaTime;
        }
		//we do this because their current chunk might not be one of the ones that has interactors, and we don't want their
        //chunk dumped just because they happen to be on a chunk that has few interactors listed
        for (int i = 0; i < AllPlayerAccounts.Count; i++) {
            PlayerAccount Account = AllPlayerAccounts[i];
            // On a client only the local player's chunk is refreshed.
            if (Game.Instance.ProcessMode == ProcessMode.MultiplayerClient && Account != Game.Instance.LocalPlayerAccount) continue;

            //make sure the player and their portal chunks are alive too
            if (Account.CurrentlyControlledEntity == null) continue;
            Chunk = Account.CurrentlyControlledEntity.CurrentChunk;
            if (Chunk !=  null) Chunk.EnsureIsInChunksInMemoryListAndRefreshKeepalive();
        }
        if (CanSaveToDiskThisCall || SaveAllActiveToDiskRegardlessOfPerformanceImpact) {
			// Walks backward so RemoveAt does not skip the next chunk; an expiring chunk is saved
			// again even if it was saved just above.
			for (int i = ChunksInMemory.Count-1; i >= 0; i--) {
				Chunk = ChunksInMemory[i];
                if (Chunk.NeedsToBeSavedToDiskASAP || SaveAllActiveToDiskRegardlessOfPerformanceImpact) Chunk.SaveToDisk();
                if (Chunk.SecondsToKeepAlive <= 0) {
					//went out of scope!
                    Chunk.PerformPreDropToDiskLogic();
                    Chunk.SaveToDisk();
                    Chunk.PerformPostDropToDiskLogic();
					ChunksInMemory.RemoveAt(i);
				}
			}
        }
    }
    /// <summary>
    /// Unless its keepalive is still running and OverrideKeepalive is false, removes the chunk from
    /// ChunksInMemory and detaches every player and NPC entity whose current chunk it is. Chunks
    /// with an ID of 0 or more are flagged ShouldBeDumpedFromMemory, and a client records that ID.
    /// </summary>
    public void DumpChunkFromMemory(Chunk Chunk, bool OverrideKeepalive) {
        if (Chunk.SecondsToKeepAlive > 0 && !OverrideKeepalive) return;
        if (ChunksInMemory.Contains(Chunk)) ChunksInMemory.Remove(Chunk);
        for (int i = 0; i < Instance.AllPlayerAccounts.Count; i++)
        {
            PlayerAccount WorldPlayerAccount = Instance.AllPlayerAccounts[i];
            if (WorldPlayerAccount.CurrentlyControlledEntity == null) continue;
            if (WorldPlayerAccount.CurrentlyControlledEntity.CurrentChunk != Chunk) continue;
            WorldPlayerAccount.CurrentlyControlledEntity.SetCurrentChunk(null, false, false);
        }
        for (int i = 0; i < Instance.NPCStateDescriptors.Count; i++)
        {
            NPCStateDescriptor NPC = Instance.NPCStateDescriptors[i];
            if (NPC.Entity == null) continue;
            if (NPC.Entity.CurrentChunk != Chunk) continue;
            NPC.Entity.SetCurrentChunk(null, false, false);
        }
        if (Chunk.ChunkPrimaryKeyID >= 0) {
            Chunk.ShouldBeDumpedFromMemory = true;
            if (Game.Instance.ProcessMode == ProcessMode.MultiplayerClient) IDOfLastChunkDumpedFromMemoryAsClientNonSim = Chunk.ChunkPrimaryKeyID;
        }
    }

    /// <summary>
    /// Deletes the world folder, trying once more if the first attempt throws, and sleeps one
    /// second after success. A missing folder returns !FailsOnMissing, and only a missing world
    /// folder with FailsOnMissing true is logged to ClearWorldFileErrors.txt.
    /// </summary>
    public bool DeleteWorldAtLocation(string WorldFile, bool FailsOnMissing)
    {
        string WorldDirectory = Configuration.CurrentDirectory + "Worlds/";

        if (!Directory.Exists(WorldDirectory)) return !FailsOnMissing; //"failure" to delete a dir that does not exist is the desired behavior

        string FullDir = WorldDirectory + WorldFile + "/";
        if (!Directory.Exists(FullDir))
        {
            if (FailsOnMissing)
                Configuration.WriteToErrorFile("ClearWorldFileErrors.txt", "Could not delete file: " + FullDir, "Could not find directory!");
            return !FailsOnMissing;
        }
        try
        {
            Directory.Delete(FullDir, true);
        }
        catch
        {
            try
            {
                Directory.Delete(FullDir, true); //trying again, because sometimes the window explorer being open causes an error
            }
            catch (Exception e)
            {
                Configuration.WriteToErrorFile("ClearWorldFileErrors.txt", "Could not delete file: " + FullDir, e.ToString());
                return false;
            }
        }
        System.Threading.Thread.Sleep(1000); //don't want to spam file system, and want to make sure that the file is fully deleted
        return true;
    }

    
	/// <summary>
	/// Saves at most MAX_REGIONS_TO_SAVE_TO_DISK_PER_CHECK interiors per call in AllRegions order
	/// unless told to save everything; clients and calls with CanSaveToDiskThisTime false do
	/// nothing.
	/// </summary>
	public void CheckForRegionInteriorsNeedingSavedToDisk(bool CanSaveToDiskThisTime, bool SaveEverythingPendingRegardlessOfPerformanceImpact) {
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerClient) return; //the client does not handle this
        if (!CanSaveToDiskThisTime) return;
        int Max = MAX_REGIONS_TO_SAVE_TO_DISK_PER_CHECK;
        for (int i = 0; i < AllRegions.Count; i++) {
            Region R = AllRegions[i];
            if (!R.NeedsInteriorToBeSavedToDisk) continue;
            R.SaveInteriorDataToDisk();
            if (!SaveEverythingPendingRegardlessOfPerformanceImpact) {
                Max--;
                if (Max <= 0) break;
            }
        }
	}

    /// <summary>
    /// Resets the world to an empty state: outside a dedicated server, when RunStatus is not
    /// GameStart, the local player is released; Game's world-clock counters reset; every list,
    /// lookup and counter, the clock, escalation, difficulties and enchant points return to their
    /// starting values. WorldFilename and the four default permission flags keep their values.
    /// </summary>
    public void ClearAllState() {
        if (Game.Instance.ProcessMode != ProcessMode.MultiplayerServer) {
            if (Game.Instance.RunStatus != RunStatus.GameStart) {
                //every player will be switching to the main menu
                if (Game.Instance.LocalPlayerAccount != null) Game.Instance.LocalPlayerAccount.SetCurrentlyControlledEntity(null);
                Game.Instance.SetLocalPlayerAccount(null);
            }
        }

        Game.Instance.SecondsSinceThisClientHasSentHeartbeatMessageToServerWhileOnWorldMap = 0;
        Game.Instance.SecondsSinceProcessHasProcessedAnAbilityThatKeepsTheWorldClockGoing = 0;
        Game.Instance.WorldClockShouldBeRunning = true;

        AllPlayerAccounts.Clear();
        AllContinents.Clear();
        AllSuperRegions.Clear();
        AllRegions.Clear();
        // The coordinate lookup and category lists are cleared together with AllRegions, since
        // AddRegion fills them together.
        RegionLookupByColumnAndRow.Clear();
        RegionsWithSettlements.Clear();
        RegionsWithEvilOutposts.Clear();
        RegionsWithEvilOverlords.Clear();
        RegionsWithFriendlyNPCs.Clear();
        RegionsWithHumanUsableSites.Clear();
        RegionsWithVortexPylons.Clear();
        RegionsThatWillBeBlockedByVortexWhenTheyExist.Clear();
        ChunksInMemory.Clear();
        BannedCustomerIDs.Clear();
        IsTestWorld = false;
        HasSeededInitialWorldEvents = false;
		NPCStateDescriptors.Clear();
        TacticalUnits.Clear();
		ClearAllUnlockedConditionStates();
        UnlockConditionTypeData.ClearAllWorldData();
        // Unlock and mystery data held outside this object are cleared too, so a loaded world does
        // not inherit them.
        Mystery.ClearAllWorldData();

        GlobalLastPlayerPrimaryKeyID = 0;
        GlobalLastSuperRegionPrimaryKeyID = 0;
        GlobalLastRegionPrimaryKeyID = 0;
        GlobalLastDungeonPrimaryKeyID = 0;
        GlobalLastChunkPrimaryKeyID = 0;
		for (int i = 0; i < GlobalLastGameEntityPrimaryKeyID.Length; i++) GlobalLastGameEntityPrimaryKeyID[i] = 0;
        GlobalLastMacrogameLocationPrimaryKeyID = 0;
        GlobalLastTacticalUnitPrimaryKeyID = 0;
        GlobalLastContinentPrimaryKeyID = 0;
        GlobalLastMissionPrimaryKeyID = 0;
        GlobalLastMacrogameEnvironmentalThreatPrimaryKeyID = 0;
        WorldSecondForDateTimePurposes = 0;
        WorldSecondActuallyPlayed = 0;

        Game.Instance.currentIncomingDamageResultQueue.Clear();
        tempList_FindNPCs.Clear();

        CurrentEscalation = 0;
        NextAttackAtEscalation = STARTING_NEXT_ATTACK_AT_ESCALATION;
        CombatDifficulty = CombatDifficultyLevel.d3_Adept;
        PlatformingDifficulty = PlatformingDifficultyLevel.d3_ICanJumpThankYou;
        StrategicDifficulty = StrategicDifficultyLevel.d3_Wily;

		LastWorldSaveSecond = DateTime.Now;
		SecondsSinceLastEventTick = 0;
		AccumulatedPartialElapsedSeconds = 0;

        IDOfLastChunkDumpedFromMemoryAsClientNonSim = -999;
        TotalCollectedEnchantPoints = 0;

        ChunkNonGUIHUD.lastSeenCivilizationProgressContinentID = -1;
    }

    #region ID lookup
    /// <summary>
    /// Entity IDs are 64-bit: bits 0 to 54 hold the per-slot counter and bits 55 to 62 the 8-bit
    /// stamp; bit 63, the sign bit, is left clear.
    /// </summary>
    private const int GAME_ENTITY_ID_STAMP_BITS = 8;
    /// <summary>
    /// Length of GlobalLastGameEntityPrimaryKeyID, one counter per stamp value.
    /// </summary>
    public const int MAX_SLOTS_ON_SERVER = 256;
    private static readonly long ID_STAMP_MASK;
    private static readonly long ID_UNSTAMPED_VALUE_MASK;
    private const int GAME_ENTITY_ID_VALUE_BITS = 55;
    /// <summary>
    /// Written with every world save; the loader gates each field on the version at which it was
    /// added.
    /// </summary>
    public const int WORLD_SERIALIZATION_VERSION = 99;
    public static bool debugging_GetNextGameEntityPrimaryKeyID = false;

    private const int MAX_REGIONS_TO_SAVE_TO_DISK_PER_CHECK = 10;
    /// <summary>
    /// Builds the masks once: ID_UNSTAMPED_VALUE_MASK sets bits 0 through 54 and ID_STAMP_MASK bits
    /// 55 through 62.
    /// </summary>
    static World() {
        //done once to avoid building it every time
        ID_STAMP_MASK = 0;
        ID_UNSTAMPED_VALUE_MASK = 0;
        // NOTE: See the constant GAME_ENTITY_ID_VALUE_BITS, if this value needs to change. It needs to
        // be the number of bits that do NOT belong to the stamp.
        int HalfOfBitsAvailable = GAME_ENTITY_ID_VALUE_BITS;

        for (int i = 0; i < HalfOfBitsAvailable; i++) ID_UNSTAMPED_VALUE_MASK += (1L << i);
        for (int i = HalfOfBitsAvailable; i < 63; i++) ID_STAMP_MASK += (1L << i);
    }

    /// <summary>
    /// Actors are made either by the server or by clients, depending on their multiplayer model. A
    /// process that is not allowed to make the ID throws. Other entity types can be made anywhere.
    /// </summary>
    public long GetNextGameEntityPrimaryKeyID(GameEntityType Type)
    {
        // Non-actor types may be generated by any process. Actors whose model spawns on the server
        // may be generated only by the server, other actors only by clients, and in any other
        // process mode neither is refused.
        bool AllowGenerationByClient = true;
        bool AllowGenerationByServer = true;
        GameEntityTypeData TypeData = GameEntityTypeData.Lookup[(int)Type];
        if (TypeData.Category == GameEntityCategory.Actor) {
            if (TypeData.ActorSubData.MultiplayerModelType == EntityMultiplayerModelType.MustBeSpawnedOnServerSimmedOnEachClient || TypeData.ActorSubData.MultiplayerModelType == EntityMultiplayerModelType.MustBeSpawnedOnServerAIOnServerCollidedOnEachClient || TypeData.ActorSubData.MultiplayerModelType == EntityMultiplayerModelType.MustBeSpawnedOnServerAIOnServerCollidedOnEachClientAndOnServer) {
                AllowGenerationByClient = false;
                AllowGenerationByServer = true;
            } else {
                AllowGenerationByClient = true;
                AllowGenerationByServer = false;
            }
        }

        // The stamp is 0 for servers, single player and a client during GameStart, and
        // SlotOnServer + 1 for other clients. Example: slot 2 gives stamp 3, and if counter 3 was
        // 41 the result is 42 + (3 << 55).
        long UsedSlotNumber;
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerClient) {
            if (!AllowGenerationByClient) throw new Exception("GetNextGameEntityPrimaryKeyID called on client when !allowIDGenerationByClient (" + Type + ", " + TypeData.ActorSubData.MultiplayerModelType + ")!");
            if (Game.Instance.RunStatus == RunStatus.GameStart) {
                UsedSlotNumber = 0;
            } else {
                // A client with a negative server slot throws instead of stamping IDs with it.
                if (Game.Instance.LocalPlayerAccount.SlotOnServer < 0) throw new Exception("GetNextGameEntityPrimaryKeyID called on client where SlotOnServer < 0: " + Game.Instance.LocalPlayerAccount.SlotOnServer + "!");
                UsedSlotNumber = Game.Instance.LocalPlayerAccount.SlotOnServer + 1;
                // Debug trace: builds the same ID, splits it back through both masks and reports
                // every intermediate value.
                if (debugging_GetNextGameEntityPrimaryKeyID) {
                    long debugUnstampedID = GlobalLastGameEntityPrimaryKeyID[UsedSlotNumber] + 1;
                    long debugShiftedStamp = UsedSlotNumber << GAME_ENTITY_ID_VALUE_BITS;
                    long debugStampedID = debugUnstampedID + debugShiftedStamp;
                    long debugSecondUnstampedID = debugStampedID & ID_UNSTAMPED_VALUE_MASK;
                    long debugSecondShiftedStamp = debugStampedID & ID_STAMP_MASK;
                    long debugSecondStamp = debugSecondShiftedStamp >> GAME_ENTITY_ID_VALUE_BITS;
                    ZenmevelDebugging.TellTheDeveloper("debugging_GetNextGameEntityPrimaryKeyID"
                        + "\n debugUnstampedID:" + debugUnstampedID
                        + "\n stamp:" + UsedSlotNumber
                        + "\n debugShiftedStamp:" + debugShiftedStamp
                        + "\n debugStampedID:" + debugStampedID
                        + "\n debugSecondUnstampedID:" + debugSecondUnstampedID
                        + "\n debugSecondShiftedStamp:" + debugSecondShiftedStamp
                        + "\n debugSecondStamp:" + debugSecondStamp
                        + "\n ID_UNSTAMPED_VALUE_MASK:" + ID_UNSTAMPED_VALUE_MASK
                        + "\n ID_STAMP_MASK:" + ID_STAMP_MASK
                        );
                }
            }
        } else {
            if (Game.Instance.ProcessMode == ProcessMode.MultiplayerServer && AllowGenerationByServer == false) throw new Exception("GetNextGameEntityPrimaryKeyID called on server when !AllowGenerationByServer (" + Type + ")!");
            UsedSlotNumber = 0;
        }

        // Each stamp has its own counter, incremented before use, so IDs within a stamp start at
        // 1.
        GlobalLastGameEntityPrimaryKeyID[UsedSlotNumber]++;
        return GlobalLastGameEntityPrimaryKeyID[UsedSlotNumber] + (UsedSlotNumber << GAME_ENTITY_ID_VALUE_BITS);
    }

    /// <summary>
    /// Strips the stamp: 42 + (3 &lt;&lt; 55) gives 42.
    /// </summary>
    public long GetGameEntityIDWithoutStamp(long EntityID) {
		return (EntityID & ID_UNSTAMPED_VALUE_MASK);
	}

	/// <summary>
	/// Returns the stamp: 42 + (3 &lt;&lt; 55) gives 3.
	/// </summary>
	public int GetStampFromGameEntityID(long EntityID) {
		return (int)((EntityID & ID_STAMP_MASK) >> GAME_ENTITY_ID_VALUE_BITS);
	}

    /// <summary>
    /// These key generators throw on a multiplayer client, where issuing keys locally would desync;
    /// elsewhere each pre-increments its counter, so the first key after a reset is 1.
    /// </summary>
    public int GetNextChunkPrimaryKeyID()
    {
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerClient) throw new Exception("Desync will be caused -- GetNextChunkPrimaryKeyID called on client!");
        GlobalLastChunkPrimaryKeyID++;
        return GlobalLastChunkPrimaryKeyID;
    }

    public int GetNextDungeonPrimaryKeyID()
    {
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerClient) throw new Exception("Desync will be caused -- GetNextDungeonPrimaryKeyID called on client!");
        GlobalLastDungeonPrimaryKeyID++;
        return GlobalLastDungeonPrimaryKeyID;
    }

    public int GetNextRegionPrimaryKeyID()
    {
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerClient) throw new Exception("Desync will be caused -- GetNextRegionPrimaryKeyID called on client!");
        GlobalLastRegionPrimaryKeyID++;
        return GlobalLastRegionPrimaryKeyID;
    }

    public int GetNextSuperRegionPrimaryKeyID()
    {
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerClient) throw new Exception("Desync will be caused -- GetNextSuperRegionPrimaryKeyID called on client!");
        GlobalLastSuperRegionPrimaryKeyID++;
        return GlobalLastSuperRegionPrimaryKeyID;
    }

    public int GetNextPlayerPrimaryKeyID()
    {
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerClient) throw new Exception("Desync will be caused -- GetNextPlayerPrimaryKeyID called on client!");
        GlobalLastPlayerPrimaryKeyID++;
        return GlobalLastPlayerPrimaryKeyID;
    }

    public int GetNextMacrogameLocationPrimaryKeyID()
    {
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerClient) throw new Exception("Desync will be caused -- GetNextMacrogameLocationPrimaryKeyID called on client!");
        GlobalLastMacrogameLocationPrimaryKeyID++;
        return GlobalLastMacrogameLocationPrimaryKeyID;
    }

    public int GetNextTacticalUnitPrimaryKeyID()
    {
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerClient) throw new Exception("Desync will be caused -- GetNextTacticalUnitPrimaryKeyID called on client!");
        GlobalLastTacticalUnitPrimaryKeyID++;
        return GlobalLastTacticalUnitPrimaryKeyID;
    }

    public int GetNextContinentPrimaryKeyID() {
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerClient) throw new Exception("Desync will be caused -- GetNextContinentPrimaryKeyID called on client!");
        GlobalLastContinentPrimaryKeyID++;
        return GlobalLastContinentPrimaryKeyID;
    }

    public int GetNextMissionPrimaryKeyID() {
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerClient) throw new Exception("Desync will be caused -- GetNextMissionPrimaryKeyID called on client!");
        GlobalLastMissionPrimaryKeyID++;
        return GlobalLastMissionPrimaryKeyID;
    }
    
    public int GetNextMacrogameEnvironmentalThreatPrimaryKeyID() {
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerClient) throw new Exception("Desync will be caused -- GetNextMacrogameEnvironmentalThreatPrimaryKeyID called on client!");
        GlobalLastMacrogameEnvironmentalThreatPrimaryKeyID++;
        return GlobalLastMacrogameEnvironmentalThreatPrimaryKeyID;
    }

	/// <summary>
	/// This and the next two lookups are linear scans by primary key that return null when nothing
	/// matches.
	/// </summary>
	public Continent GetContinentByPrimaryKeyID(int ContinentPrimaryKeyID) {
		for (int i = 0; i < AllContinents.Count; i++) {
			Continent Continent = AllContinents[i];
			if (Continent.ContinentPrimaryKeyID != ContinentPrimaryKeyID) continue;
			return Continent;
		}
		return null;
	}

	public SuperRegion GetSuperRegionByPrimaryKeyID(int SuperRegionPrimaryKeyID)
    {
        for (int i = 0; i < AllSuperRegions.Count; i++)
        {
            SuperRegion SuperRegion = AllSuperRegions[i];
            if (SuperRegion.SuperRegionPrimaryKeyID != SuperRegionPrimaryKeyID) continue;
            return SuperRegion;
        }
        return null;
    }
    
    /// <summary>
    /// Linear scan of AllRegions; FindRegionAtWorldMapLocation below uses the coordinate index
    /// instead.
    /// </summary>
    public Region GetRegionByPrimaryKeyID(int RegionPrimaryKeyID) {
        for (int i = 0; i < AllRegions.Count; i++) {
            Region Region = AllRegions[i];
            if (Region.RegionPrimaryKeyID != RegionPrimaryKeyID) continue;
            return Region;
        }
        return null;
    }

	public Region FindRegionAtWorldMapLocation(int X, int Y) {
        return FindRegionAtWorldMapLocation(ZenmevelPoint.Create(X, Y));
    }

    /// <summary>
    /// Null when nothing is indexed at the coordinates; regions enter the index only through
    /// AddRegion and UpdateRegionInCoordinateLookup.
    /// </summary>
    public Region FindRegionAtWorldMapLocation(ZenmevelPoint WorldMapLocation) {
        ZenmevelSparseLookup<int, Region> ColumnLookup = RegionLookupByColumnAndRow.GetItemForKey(WorldMapLocation.Y);
        if (ColumnLookup == null) return null;

        return ColumnLookup.GetItemForKey(WorldMapLocation.X);
    }
    #endregion
    #endregion
}
