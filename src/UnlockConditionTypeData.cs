/*
 * Holds one object per unlock condition type and the static tables that route game events to those
 * objects. Initialize builds every entry of Lookup. Each constructor derives its style and
 * thresholds from its type, loads text and an icon by style, and registers itself in the per-event
 * list for that style. The Log* methods run when events happen: in the process that generates a
 * result they advance per-world counters, record those increments in the AbilityUseResult and
 * unlock conditions, and other processes replay the recorded increments through
 * ProcessUnlocksFromResult. Unlock flags live in World; the progress counters live on these shared
 * objects and are saved, loaded and reconciled after a load.
 */
using System;
using System.Collections.Generic;

public class UnlockConditionTypeData
{
    /// <summary>
    /// Scratch list reused by every call of GetDescriptionOfWhatIsActuallyUnlocked so no list is
    /// allocated per call. It is cleared before and after use, so its contents mean something only
    /// during one call.
    /// </summary>
    private static readonly List<GameEntityType> tempStatic_DistinctGameEntityType = new List<GameEntityType>();
    /// <summary>
    /// Display names already written in the current description. Two entity types with the same
    /// localized name produce only one line.
    /// </summary>
    private static readonly List<String> tempStatic_DistinctGameEntityTypeNames = new List<String>();

    //Here are lists of all of the types that have these styles. Basically each one is
    //a necessary table.
    public static List<UnlockConditionTypeData> UnlocksRelatingToChunkEntry = new List<UnlockConditionTypeData>();
    /// <summary>
    /// Filled only by DestroyAllMonstersInSurfaceChunkOfRegionTypeOfTier conditions, which are
    /// checked on every death whatever entity died.
    /// </summary>
    public static List<UnlockConditionTypeData> UnlocksBasedOnAnyEntityDeath = new List<UnlockConditionTypeData>();
    /// <summary>
    /// Indexed by GameEntityType. A slot stays null until the constructor registers the first kill
    /// condition for that entity, so readers must null-check. For example, both Bat conditions (50
    /// and 100 kills) share the Bat slot, and each bat death advances both.
    /// </summary>
    public static List<UnlockConditionTypeData>[] UnlocksBasedOnSpecificEntityDeath = new List<UnlockConditionTypeData>[(int)GameEntityType.Length];
    /// <summary>
    /// Holds only UnlockedWhenContinentCountReachesX conditions, checked each time a continent is
    /// generated.
    /// </summary>
    public static List<UnlockConditionTypeData> UnlocksBasedOnContinentGeneration = new List<UnlockConditionTypeData>();
    /// <summary>
    /// Holds both the plain mission-count conditions and the mission-of-type conditions.
    /// LogMissionCompletion tells them apart by Style.
    /// </summary>
    public static List<UnlockConditionTypeData> UnlocksBasedOnMissionCompletion = new List<UnlockConditionTypeData>();
    /// <summary>
    /// One condition per time period, written by the constructor. If two condition types named the
    /// same period, the one constructed later would replace the earlier. Initialize reports any
    /// period left empty.
    /// </summary>
    public static UnlockConditionTypeData[] UnlocksByTimePeriod = new UnlockConditionTypeData[(int)TimePeriod.Length];

    /// <summary>
    /// Indexed by the integer value of UnlockConditionType. Entries that Initialize never
    /// constructs stay null, which is why the loops over Lookup skip nulls.
    /// </summary>
    public static UnlockConditionTypeData[] Lookup = new UnlockConditionTypeData[(int)UnlockConditionType.Length];
    /// <summary>
    /// Guards Initialize. A second run would construct every condition again and add duplicates to
    /// the static lists.
    /// </summary>
    private static bool HasInitialized = false;

    public UnlockConditionType Type;
    /// <summary>
    /// Always set from Type by the constructor's first switch. Every other method branches on Style
    /// rather than on Type.
    /// </summary>
    public UnlockConditionStyle Style;

    /// <summary>
    /// Localized format strings keyed by style name, with {0}, {1}… filled by GetName and
    /// GetDescription. Both stay null for ImpossibleToUnlock, whose text is a fixed literal.
    /// </summary>
    private String BaseName;
    private String BaseDescription;
    public GameImage Image;

    /// <summary>
    /// Resets only this world's progress counters. Unlock flags are kept in World and are not
    /// touched here.
    /// </summary>
    private void ClearWorldData()
    {
        World_NumberKilledSoFar = 0;
        World_NumberWonSoFar = 0;
    }

    /// <summary>
    /// Minimum effective chunk tier, compared against Chunk.GetEffectiveChunkTier by kill-of-tier,
    /// stash and destroy-all conditions. It stays 0 for styles that ignore tier.
    /// </summary>
    public int RequiredChunkTier = 0;
    public int DepthThatMustBeReached = 0;
    /// <summary>
    /// Each threshold field is meaningful only for the style that sets it in the constructor; the
    /// others remain 0.
    /// </summary>
    public int NumberToKill = 0;
    public int NumberOfContinentsThatMustBeReached = 0;
    public int NumberOfMissionsThatMustBeWon = 0;
    /// <summary>
    /// Resolved from the lookup tables in the constructor's second switch. Which of these fields
    /// are non-null depends on the style. GetName and GetDescription dereference them without null
    /// checks for their style.
    /// </summary>
    public GameEntityTypeData RelatedGameEntityTypeData = null;
    public TimePeriodData RelatedTimePeriodData = null;
    public RegionTypeData RelatedRegionTypeData = null;
    public SuperRegionTypeData RelatedSuperRegionTypeData = null;
    public MissionTypeData RelatedMissionTypeData = null;
    /// <summary>
    /// Suppresses the chat-log announcement and the sound when the condition unlocks. It is set for
    /// ImpossibleToUnlock and for the Modern9th_IceAge period.
    /// </summary>
    public bool IsHiddenUnlock = false;
    /// <summary>
    /// Read only through GetShouldAppearOnThingsToDoList. It is false for impossible and
    /// continent-count conditions.
    /// </summary>
    private bool ShouldAppearOnThingsToDoList = true;
    /// <summary>
    /// While not None, the condition stays off the to-do list until that other condition is
    /// unlocked in the current world.
    /// </summary>
    public UnlockConditionType HiddenFromThingsToDoListUntilUnlockedBy = UnlockConditionType.None;
    /// <summary>
    /// Progress in the current world. It is only advanced while the condition is still locked,
    /// saved by SerializeIfNotUnlockedAndHasData, and realigned by PostWorldLoadCleanup.
    /// </summary>
    public int World_NumberKilledSoFar = 0;
    public int World_NumberWonSoFar = 0;

    /// <summary>
    /// Construction runs in two passes. The first switch turns the type into a style plus
    /// thresholds and related enum values. The second switch turns those enums into data objects
    /// and registers the condition in the static event tables. The lookup tables of
    /// GameEntityTypeData, TimePeriodData, RegionTypeData, SuperRegionTypeData and MissionTypeData
    /// must already be filled, along with Language.Current and Game.Instance.
    /// </summary>
    public UnlockConditionTypeData(UnlockConditionType Type)
    {
        this.Type = Type;

        // The related enums default to None so that styles not using them still index entry None
        // of their table safely in the second switch.
        GameEntityType RelatedGameEntityType = GameEntityType.None;
        TimePeriod RelatedTimePeriod = TimePeriod.None;
        RegionType RelatedRegionType = RegionType.None;
        SuperRegionType RelatedSuperRegionType = SuperRegionType.None;
        MissionType RelatedMissionType = MissionType.None;

        // Cleared only for the impossible styles, which have no localized base text or icon.
        bool UseBaseText = true;

        switch (this.Type)
        {
            // Both types share the impossible style, so the second switch hides them and keeps
            // them off the to-do list.
            case UnlockConditionType.Unused1:
            case UnlockConditionType.ImpossibleToUnlock:
                Style = UnlockConditionStyle.ImpossibleToUnlock;
                UseBaseText = false;
                break;

            // Every KillEnemy case follows one pattern. For example, KillEnemy_GiantAmoeba_8
            // yields Style KillEnemy, entity GiantAmoeba and NumberToKill 8, and later joins the
            // GiantAmoeba slot of UnlocksBasedOnSpecificEntityDeath.
            case UnlockConditionType.KillEnemy_GiantAmoeba_8:
                Style = UnlockConditionStyle.KillEnemy;
                RelatedGameEntityType = GameEntityType.GiantAmoeba;
                NumberToKill = 8;
                break;
            case UnlockConditionType.KillEnemy_GiantAmoeba_12:
                Style = UnlockConditionStyle.KillEnemy;
                RelatedGameEntityType = GameEntityType.GiantAmoeba;
                NumberToKill = 12;
                break;
            case UnlockConditionType.KillEnemy_GiantRedAmoeba_8:
                Style = UnlockConditionStyle.KillEnemy;
                RelatedGameEntityType = GameEntityType.GiantRedAmoeba;
                NumberToKill = 8;
                break;
            case UnlockConditionType.KillEnemy_SkelebotGiant_5:
                Style = UnlockConditionStyle.KillEnemy;
                RelatedGameEntityType = GameEntityType.SkelebotGiant;
                NumberToKill = 5;
                break;
            case UnlockConditionType.KillEnemy_GiantShadowBat_16:
                Style = UnlockConditionStyle.KillEnemy;
                RelatedGameEntityType = GameEntityType.GiantShadowBat;
                NumberToKill = 16;
                break;
            case UnlockConditionType.KillEnemy_GreenFairy_40:
                Style = UnlockConditionStyle.KillEnemy;
                RelatedGameEntityType = GameEntityType.GreenFairy;
                NumberToKill = 40;
                break;
            case UnlockConditionType.KillEnemy_Bats_100:
                Style = UnlockConditionStyle.KillEnemy;
                RelatedGameEntityType = GameEntityType.Bat;
                NumberToKill = 100;
                break;
            case UnlockConditionType.KillEnemy_Bats_50:
                Style = UnlockConditionStyle.KillEnemy;
                RelatedGameEntityType = GameEntityType.Bat;
                NumberToKill = 50;
                break;
            case UnlockConditionType.KillEnemy_SkelebotCenturion_30:
                Style = UnlockConditionStyle.KillEnemy;
                RelatedGameEntityType = GameEntityType.SkelebotCenturion;
                NumberToKill = 30;
                break;
            case UnlockConditionType.KillEnemy_Skelebots_80:
                Style = UnlockConditionStyle.KillEnemy;
                RelatedGameEntityType = GameEntityType.Skelebot;
                NumberToKill = 80;
                break;
            case UnlockConditionType.KillEnemy_Utahraptor_5:
                Style = UnlockConditionStyle.KillEnemy;
                RelatedGameEntityType = GameEntityType.Utahraptor;
                NumberToKill = 5;
                break;
            case UnlockConditionType.KillEnemy_Utahraptor_100:
                Style = UnlockConditionStyle.KillEnemy;
                RelatedGameEntityType = GameEntityType.Utahraptor;
                NumberToKill = 100;
                break;
            case UnlockConditionType.KillEnemy_Utahraptor_500:
                Style = UnlockConditionStyle.KillEnemy;
                RelatedGameEntityType = GameEntityType.Utahraptor;
                NumberToKill = 500;
                break;
            case UnlockConditionType.KillEnemy_Amoebas_100:
                Style = UnlockConditionStyle.KillEnemy;
                RelatedGameEntityType = GameEntityType.Amoeba;
                NumberToKill = 100;
                break;
            case UnlockConditionType.KillEnemy_Eagles_10:
                Style = UnlockConditionStyle.KillEnemy;
                RelatedGameEntityType = GameEntityType.Eagle;
                NumberToKill = 10;
                break;
            case UnlockConditionType.KillEnemy_EagleDivers_10:
                Style = UnlockConditionStyle.KillEnemy;
                RelatedGameEntityType = GameEntityType.EagleDiver;
                NumberToKill = 10;
                break;
            case UnlockConditionType.KillEnemy_Espers_40:
                Style = UnlockConditionStyle.KillEnemy;
                RelatedGameEntityType = GameEntityType.Esper;
                NumberToKill = 40;
                break;
            case UnlockConditionType.KillEnemy_SkelebotSniper_150:
                Style = UnlockConditionStyle.KillEnemy;
                RelatedGameEntityType = GameEntityType.SkelebotSniper;
                NumberToKill = 150;
                break;
            case UnlockConditionType.KillEnemy_WaterEsper_40:
                Style = UnlockConditionStyle.KillEnemy;
                RelatedGameEntityType = GameEntityType.WaterEsper;
                NumberToKill = 40;
                break;
            case UnlockConditionType.KillEnemy_DesertBurrower_80:
                Style = UnlockConditionStyle.KillEnemy;
                RelatedGameEntityType = GameEntityType.DesertBurrower;
                NumberToKill = 80;
                break;
            case UnlockConditionType.KillEnemy_IceBat_200:
                Style = UnlockConditionStyle.KillEnemy;
                RelatedGameEntityType = GameEntityType.IceBat;
                NumberToKill = 200;
                break;
            case UnlockConditionType.KillEnemy_Esper_60:
                Style = UnlockConditionStyle.KillEnemy;
                RelatedGameEntityType = GameEntityType.Esper;
                NumberToKill = 60;
                break;
            case UnlockConditionType.KillEnemy_WaterEsper_60:
                Style = UnlockConditionStyle.KillEnemy;
                RelatedGameEntityType = GameEntityType.WaterEsper;
                NumberToKill = 60;
                break;
            case UnlockConditionType.KillEnemy_SeaWorm_4:
                Style = UnlockConditionStyle.KillEnemy;
                RelatedGameEntityType = GameEntityType.SeaWorm;
                NumberToKill = 4;
                break;
            case UnlockConditionType.KillEnemy_WillOTheWisp_100:
                Style = UnlockConditionStyle.KillEnemy;
                RelatedGameEntityType = GameEntityType.WillOTheWisp;
                NumberToKill = 100;
                break;
            case UnlockConditionType.KillEnemy_WillOTheWisp_500:
                Style = UnlockConditionStyle.KillEnemy;
                RelatedGameEntityType = GameEntityType.WillOTheWisp;
                NumberToKill = 500;
                break;

            // Tiered kills count only in chunks whose effective tier is at least
            // RequiredChunkTier. For example, a SkelebotSniper killed in a tier 4 chunk advances
            // KillEnemy_SkelebotSniper_150 but not this tier 5 condition.
            case UnlockConditionType.KillEnemy_SkelebotSniper_30_Tier5:
                Style = UnlockConditionStyle.KillEnemyOfTier;
                RelatedGameEntityType = GameEntityType.SkelebotSniper;
                NumberToKill = 30;
                RequiredChunkTier = 5;
                break;
            case UnlockConditionType.KillEnemy_SkelebotDwarves_30_Tier3:
                Style = UnlockConditionStyle.KillEnemyOfTier;
                RelatedGameEntityType = GameEntityType.SkelebotDwarf;
                NumberToKill = 30;
                RequiredChunkTier = 3;
                break;
            case UnlockConditionType.KillEnemy_UrbanCrawler_30_Tier5:
                Style = UnlockConditionStyle.KillEnemyOfTier;
                RelatedGameEntityType = GameEntityType.UrbanCrawler;
                NumberToKill = 30;
                RequiredChunkTier = 5;
                break;

            // This case sets a region type while the other depth cases set a super region type.
            // GetName, GetDescription and LogEntryToChunk choose the region when its type is not
            // None and otherwise fall back to the super region.
            case UnlockConditionType.ReachDepthInRegionType_OceanShallows_3:
                Style = UnlockConditionStyle.ReachDepthInRegionType;
                RelatedRegionType = RegionType.OceanShallows;
                DepthThatMustBeReached = 3;
                break;
            case UnlockConditionType.ReachDepthInRegionType_DeciduousForest_4:
                Style = UnlockConditionStyle.ReachDepthInRegionType;
                RelatedSuperRegionType = SuperRegionType.TemperateForestDeciduous;
                DepthThatMustBeReached = 4;
                break;
            case UnlockConditionType.ReachDepthInRegionType_DeciduousForest_6:
                Style = UnlockConditionStyle.ReachDepthInRegionType;
                RelatedSuperRegionType = SuperRegionType.TemperateForestDeciduous;
                DepthThatMustBeReached = 6;
                break;
            case UnlockConditionType.ReachDepthInRegionType_Desert_2:
                Style = UnlockConditionStyle.ReachDepthInRegionType;
                RelatedSuperRegionType = SuperRegionType.Desert;
                DepthThatMustBeReached = 2;
                break;
            case UnlockConditionType.ReachDepthInRegionType_Desert_4:
                Style = UnlockConditionStyle.ReachDepthInRegionType;
                RelatedSuperRegionType = SuperRegionType.Desert;
                DepthThatMustBeReached = 4;
                break;
            case UnlockConditionType.ReachDepthInRegionType_SmallTown_2:
                Style = UnlockConditionStyle.ReachDepthInRegionType;
                RelatedSuperRegionType = SuperRegionType.SmallTown;
                DepthThatMustBeReached = 2;
                break;
            case UnlockConditionType.ReachDepthInRegionType_SmallTown_4:
                Style = UnlockConditionStyle.ReachDepthInRegionType;
                RelatedSuperRegionType = SuperRegionType.SmallTown;
                DepthThatMustBeReached = 4;
                break;
            case UnlockConditionType.ReachDepthInRegionType_Swamp_10:
                Style = UnlockConditionStyle.ReachDepthInRegionType;
                RelatedSuperRegionType = SuperRegionType.Swamp;
                DepthThatMustBeReached = 10;
                break;
            case UnlockConditionType.ReachDepthInRegionType_EvergreenForest_2:
                Style = UnlockConditionStyle.ReachDepthInRegionType;
                RelatedSuperRegionType = SuperRegionType.TemperateForestEvergreen;
                DepthThatMustBeReached = 2;
                break;

            // Continent thresholds are compared against the count that will exist after a new
            // continent is generated. For example, generating the second continent unlocks
            // UnlockedWhenContinentCountReaches_2.
            case UnlockConditionType.UnlockedWhenContinentCountReaches_2:
                Style = UnlockConditionStyle.UnlockedWhenContinentCountReachesX;
                NumberOfContinentsThatMustBeReached = 2;
                break;
            case UnlockConditionType.UnlockedWhenContinentCountReaches_3:
                Style = UnlockConditionStyle.UnlockedWhenContinentCountReachesX;
                NumberOfContinentsThatMustBeReached = 3;
                break;
            case UnlockConditionType.UnlockedWhenContinentCountReaches_4:
                Style = UnlockConditionStyle.UnlockedWhenContinentCountReachesX;
                NumberOfContinentsThatMustBeReached = 4;
                break;

            // All plain mission-count conditions advance on every won mission, so they share one
            // effective count, which PostWorldLoadCleanup relies on.
            case UnlockConditionType.WinNumberOfMissions_2:
                Style = UnlockConditionStyle.WinNumberOfMissions;
                NumberOfMissionsThatMustBeWon = 2;
                break;
            case UnlockConditionType.WinNumberOfMissions_3:
                Style = UnlockConditionStyle.WinNumberOfMissions;
                NumberOfMissionsThatMustBeWon = 3;
                break;
            case UnlockConditionType.WinNumberOfMissions_4:
                Style = UnlockConditionStyle.WinNumberOfMissions;
                NumberOfMissionsThatMustBeWon = 4;
                break;
            case UnlockConditionType.WinNumberOfMissions_6:
                Style = UnlockConditionStyle.WinNumberOfMissions;
                NumberOfMissionsThatMustBeWon = 6;
                break;
            case UnlockConditionType.WinNumberOfMissions_10:
                Style = UnlockConditionStyle.WinNumberOfMissions;
                NumberOfMissionsThatMustBeWon = 10;
                break;
            case UnlockConditionType.WinNumberOfMissions_12:
                Style = UnlockConditionStyle.WinNumberOfMissions;
                NumberOfMissionsThatMustBeWon = 12;
                break;
            case UnlockConditionType.WinNumberOfMissions_16:
                Style = UnlockConditionStyle.WinNumberOfMissions;
                NumberOfMissionsThatMustBeWon = 16;
                break;
            case UnlockConditionType.WinNumberOfMissions_20:
                Style = UnlockConditionStyle.WinNumberOfMissions;
                NumberOfMissionsThatMustBeWon = 20;
                break;
            case UnlockConditionType.WinNumberOfMissions_24:
                Style = UnlockConditionStyle.WinNumberOfMissions;
                NumberOfMissionsThatMustBeWon = 24;
                break;
            case UnlockConditionType.WinNumberOfMissions_28:
                Style = UnlockConditionStyle.WinNumberOfMissions;
                NumberOfMissionsThatMustBeWon = 28;
                break;
            case UnlockConditionType.WinNumberOfMissions_30:
                Style = UnlockConditionStyle.WinNumberOfMissions;
                NumberOfMissionsThatMustBeWon = 30;
                break;
            case UnlockConditionType.WinNumberOfMissions_34:
                Style = UnlockConditionStyle.WinNumberOfMissions;
                NumberOfMissionsThatMustBeWon = 34;
                break;
            case UnlockConditionType.WinNumberOfMissions_38:
                Style = UnlockConditionStyle.WinNumberOfMissions;
                NumberOfMissionsThatMustBeWon = 38;
                break;
            case UnlockConditionType.WinNumberOfMissions_42:
                Style = UnlockConditionStyle.WinNumberOfMissions;
                NumberOfMissionsThatMustBeWon = 42;
                break;
            case UnlockConditionType.WinNumberOfMissions_46:
                Style = UnlockConditionStyle.WinNumberOfMissions;
                NumberOfMissionsThatMustBeWon = 46;
                break;
            case UnlockConditionType.WinNumberOfMissions_50:
                Style = UnlockConditionStyle.WinNumberOfMissions;
                NumberOfMissionsThatMustBeWon = 50;
                break;
            case UnlockConditionType.WinNumberOfMissions_54:
                Style = UnlockConditionStyle.WinNumberOfMissions;
                NumberOfMissionsThatMustBeWon = 54;
                break;
            case UnlockConditionType.WinNumberOfMissions_58:
                Style = UnlockConditionStyle.WinNumberOfMissions;
                NumberOfMissionsThatMustBeWon = 58;
                break;
            case UnlockConditionType.WinNumberOfMissions_60:
                Style = UnlockConditionStyle.WinNumberOfMissions;
                NumberOfMissionsThatMustBeWon = 60;
                break;

            // Only wins whose mission type's TypeForUnlockComparisons matches the related mission
            // type's value advance these conditions.
            case UnlockConditionType.WinNumberOfMissions_BossTower_3:
                Style = UnlockConditionStyle.WinNumberOfMissionsOfType;
                RelatedMissionType = MissionType.BossTower;
                NumberOfMissionsThatMustBeWon = 3;
                break;
            case UnlockConditionType.WinNumberOfMissions_BossTower_10:
                Style = UnlockConditionStyle.WinNumberOfMissionsOfType;
                RelatedMissionType = MissionType.BossTower;
                NumberOfMissionsThatMustBeWon = 10;
                break;
            case UnlockConditionType.WinNumberOfMissions_Battleground_3:
                Style = UnlockConditionStyle.WinNumberOfMissionsOfType;
                RelatedMissionType = MissionType.Battleground;
                NumberOfMissionsThatMustBeWon = 3;
                break;
            case UnlockConditionType.WinNumberOfMissions_UmbraVortex_3:
                Style = UnlockConditionStyle.WinNumberOfMissionsOfType;
                RelatedMissionType = MissionType.UmbraVortexUnderground;
                NumberOfMissionsThatMustBeWon = 3;
                break;
            case UnlockConditionType.WinNumberOfMissions_UmbraVortex_5:
                Style = UnlockConditionStyle.WinNumberOfMissionsOfType;
                RelatedMissionType = MissionType.UmbraVortexUnderground;
                NumberOfMissionsThatMustBeWon = 5;
                break;
            case UnlockConditionType.WinNumberOfMissions_UmbraVortex_20:
                Style = UnlockConditionStyle.WinNumberOfMissionsOfType;
                RelatedMissionType = MissionType.UmbraVortexUnderground;
                NumberOfMissionsThatMustBeWon = 20;
                break;
            case UnlockConditionType.WinNumberOfMissions_UmbraVortex_30:
                Style = UnlockConditionStyle.WinNumberOfMissionsOfType;
                RelatedMissionType = MissionType.UmbraVortexUnderground;
                NumberOfMissionsThatMustBeWon = 30;
                break;
            case UnlockConditionType.WinNumberOfMissions_JourneyToPerfection_5:
                Style = UnlockConditionStyle.WinNumberOfMissionsOfType;
                RelatedMissionType = MissionType.JourneyToPerfectionSurface;
                NumberOfMissionsThatMustBeWon = 5;
                break;

            case UnlockConditionType.WinNumberOfMissions_LavaEscape_10:
                Style = UnlockConditionStyle.WinNumberOfMissionsOfType;
                RelatedMissionType = MissionType.LavaEscapeInterior;
                NumberOfMissionsThatMustBeWon = 10;
                break;

            // A stash condition needs the building entity the chunk's dungeon is based in, a
            // minimum tier and, for display, the super region. The super region is not checked
            // when entering a chunk.
            case UnlockConditionType.FindStashIn_Pyramid_Tier3:
                Style = UnlockConditionStyle.FindStashRoomInTypeOfBuildingOfTier;
                RelatedGameEntityType = GameEntityType.Pyramid;
                RequiredChunkTier = 3;
                RelatedSuperRegionType = SuperRegionType.Desert;
                break;

            case UnlockConditionType.FindStashIn_Pyramid_Tier4:
                Style = UnlockConditionStyle.FindStashRoomInTypeOfBuildingOfTier;
                RelatedGameEntityType = GameEntityType.Pyramid;
                RequiredChunkTier = 4;
                RelatedSuperRegionType = SuperRegionType.Desert;
                break;
            case UnlockConditionType.FindStashIn_LavaTower_Tier3:
                Style = UnlockConditionStyle.FindStashRoomInTypeOfBuildingOfTier;
                RelatedGameEntityType = GameEntityType.LavaTower;
                RequiredChunkTier = 3;
                RelatedSuperRegionType = SuperRegionType.LavaFlats;
                break;
            case UnlockConditionType.FindStashIn_DeepHouse_Tier5:
                Style = UnlockConditionStyle.FindStashRoomInTypeOfBuildingOfTier;
                RelatedGameEntityType = GameEntityType.WoodHouseDeep;
                RequiredChunkTier = 5;
                RelatedSuperRegionType = SuperRegionType.TheDeep;
                break;
            case UnlockConditionType.FindStashIn_IceAgeBuilding_Tier4:
                Style = UnlockConditionStyle.FindStashRoomInTypeOfBuildingOfTier;
                RelatedGameEntityType = GameEntityType.IceAgeBuilding;
                RequiredChunkTier = 4;
                RelatedSuperRegionType = SuperRegionType.IceAgeGeneral;
                break;
            case UnlockConditionType.FindStashIn_Townhouse_Tier1:
                Style = UnlockConditionStyle.FindStashRoomInTypeOfBuildingOfTier;
                RelatedGameEntityType = GameEntityType.Townhouse;
                RequiredChunkTier = 1;
                RelatedSuperRegionType = SuperRegionType.SmallTown;
                break;

            // These conditions leave RelatedRegionType as None, so matching uses the super region.
            case UnlockConditionType.DestroyAll_Grasslands_2:
                Style = UnlockConditionStyle.DestroyAllMonstersInSurfaceChunkOfRegionTypeOfTier;
                RelatedSuperRegionType = SuperRegionType.Grassland;
                RequiredChunkTier = 2;
                break;
            case UnlockConditionType.DestroyAll_SmallTown_3:
                Style = UnlockConditionStyle.DestroyAllMonstersInSurfaceChunkOfRegionTypeOfTier;
                RelatedSuperRegionType = SuperRegionType.SmallTown;
                RequiredChunkTier = 3;
                break;
            case UnlockConditionType.DestroyAll_Desert_2:
                Style = UnlockConditionStyle.DestroyAllMonstersInSurfaceChunkOfRegionTypeOfTier;
                RelatedSuperRegionType = SuperRegionType.Desert;
                RequiredChunkTier = 2;
                break;

            // Each time period maps to exactly one discovery condition through
            // UnlocksByTimePeriod.
            case UnlockConditionType.TimePeriod_Ancient4th_BronzeAge:
                Style = UnlockConditionStyle.DiscoverSettlementFromTimePeriod;
                RelatedTimePeriod = TimePeriod.Ancient4th_BronzeAge;
                break;
            case UnlockConditionType.TimePeriod_Ancient3rd_TimeOfMagic:
                Style = UnlockConditionStyle.DiscoverSettlementFromTimePeriod;
                RelatedTimePeriod = TimePeriod.Ancient3rd_TimeOfMagic;
                // Stays off the to-do list until the three-continent condition is unlocked, even
                // though it can be met earlier.
                HiddenFromThingsToDoListUntilUnlockedBy = UnlockConditionType.UnlockedWhenContinentCountReaches_3;
                break;
            case UnlockConditionType.TimePeriod_Ancient1st_Medieval:
                Style = UnlockConditionStyle.DiscoverSettlementFromTimePeriod;
                RelatedTimePeriod = TimePeriod.Ancient1st_Medieval;
                HiddenFromThingsToDoListUntilUnlockedBy = UnlockConditionType.UnlockedWhenContinentCountReaches_2;
                break;
            case UnlockConditionType.TimePeriod_Modern4th_PreIndustrial:
                Style = UnlockConditionStyle.DiscoverSettlementFromTimePeriod;
                RelatedTimePeriod = TimePeriod.Modern4th_PreIndustrial;
                break;
            case UnlockConditionType.TimePeriod_Modern5th_IndustrialRevolution:
                Style = UnlockConditionStyle.DiscoverSettlementFromTimePeriod;
                RelatedTimePeriod = TimePeriod.Modern5th_IndustrialRevolution;
                break;
            case UnlockConditionType.TimePeriod_Modern6th_Contemporary:
                Style = UnlockConditionStyle.DiscoverSettlementFromTimePeriod;
                RelatedTimePeriod = TimePeriod.Modern6th_Contemporary;
                break;
            case UnlockConditionType.TimePeriod_Modern9th_IceAge:
                Style = UnlockConditionStyle.DiscoverSettlementFromTimePeriod;
                RelatedTimePeriod = TimePeriod.Modern9th_IceAge;
                // This condition unlocks silently: no chat-log lines and no sound.
                IsHiddenUnlock = true;
                break;
            case UnlockConditionType.TimePeriod_Modern30th_AfterPeople:
                Style = UnlockConditionStyle.DiscoverSettlementFromTimePeriod;
                RelatedTimePeriod = TimePeriod.Modern30th_AfterPeople;
                break;

            // An unknown type only reports to the developer. Style keeps its default enum value,
            // and the rest of construction proceeds with it.
            default:
                ZenmevelDebugging.TellTheDeveloper("No switch statement for UnlockConditionType " + this.Type);
                break;
        }

        // The style's enum name becomes the suffix of the text keys and the icon path. For
        // KillEnemy these are "UnlockConditionStyle_Name_KillEnemy" and "UnlockIcons/KillEnemy",
        // so every condition of one style shares text and icon.
        String Name = Style.ToString();
        if (UseBaseText)
        {
            BaseName = Language.Current.GetValue("UnlockConditionStyle_Name_" + Name);
            BaseDescription = Language.Current.GetValue("UnlockConditionStyle_Desc_" + Name);
            // Loads a 64-pixel, uncompressed icon with clamped wrap mode.
            Image = Game.Instance.LoadImage("UnlockIcons/" + Name, 64, CompressionType.None, UnityEngine.TextureWrapMode.Clamp, false);
        }

        // Second pass: resolves related data objects and registers the condition in the table for
        // the event that can satisfy it.
        switch (Style)
        {
            #region Impossible To Unlock
            case UnlockConditionStyle.ImpossibleToUnlock:
                {
                    // Impossible conditions are hidden and never listed.
                    IsHiddenUnlock = true;
                    ShouldAppearOnThingsToDoList = false;
                }
                break;
            #endregion
            #region Kill Enemy
            case UnlockConditionStyle.KillEnemy:
            case UnlockConditionStyle.KillEnemyOfTier:
                {
                    // Both kill styles share one per-entity list. LogEntityDeathIfNeededForUnlock
                    // separates them again by checking the tier only for KillEnemyOfTier.
                    RelatedGameEntityTypeData = GameEntityTypeData.Lookup[(int)RelatedGameEntityType];
                    // The slot is created on first use, so entities with no kill condition keep a
                    // null slot.
                    if (UnlocksBasedOnSpecificEntityDeath[(int)RelatedGameEntityType] == null)
                        UnlocksBasedOnSpecificEntityDeath[(int)RelatedGameEntityType] = new List<UnlockConditionTypeData>();
                    UnlocksBasedOnSpecificEntityDeath[(int)RelatedGameEntityType].Add(this);
                }
                break;
            #endregion
            #region Discover Settlement From Time Period
            case UnlockConditionStyle.DiscoverSettlementFromTimePeriod:
                {
                    RelatedTimePeriodData = TimePeriodData.Lookup[(int)RelatedTimePeriod];
                    // Written by index, so this records the single condition for the period.
                    UnlocksByTimePeriod[(int)RelatedTimePeriod] = this;
                }
                break;
            #endregion
            #region Reach Depth
            case UnlockConditionStyle.ReachDepthInRegionType:
                {
                    // Both data objects are resolved even though only one of them is meaningful.
                    // The RegionType check in the display and matching code relies on the region
                    // table's None entry being present.
                    RelatedRegionTypeData = RegionTypeData.Lookup[(int)RelatedRegionType];
                    RelatedSuperRegionTypeData = SuperRegionTypeData.Lookup[(int)RelatedSuperRegionType];
                    UnlocksRelatingToChunkEntry.Add(this);
                }
                break;
            #endregion
            #region Find Stash
            case UnlockConditionStyle.FindStashRoomInTypeOfBuildingOfTier:
                {
                    RelatedGameEntityTypeData = GameEntityTypeData.Lookup[(int)RelatedGameEntityType];
                    // Stash conditions are checked on chunk entry, in the same list as depth
                    // conditions.
                    UnlocksRelatingToChunkEntry.Add(this);

                    // Unlike the depth and destroy-all cases, the super region here is resolved
                    // only when one was given, so it may stay null.
                    if (RelatedSuperRegionType != SuperRegionType.None)
                        RelatedSuperRegionTypeData = SuperRegionTypeData.Lookup[(int)RelatedSuperRegionType];
                }
                break;
            #endregion
            #region Destroy All Monsters
            case UnlockConditionStyle.DestroyAllMonstersInSurfaceChunkOfRegionTypeOfTier:
                {
                    RelatedRegionTypeData = RegionTypeData.Lookup[(int)RelatedRegionType];
                    RelatedSuperRegionTypeData = SuperRegionTypeData.Lookup[(int)RelatedSuperRegionType];

                    // Registered for any-death checks, since killing the last monster in a chunk
                    // can happen on any death.
                    UnlocksBasedOnAnyEntityDeath.Add(this);
                }
                break;
            #endregion
            #region Reach Continent Count
            case UnlockConditionStyle.UnlockedWhenContinentCountReachesX:
                {
                    UnlocksBasedOnContinentGeneration.Add(this);
                    // Continent-count conditions never show on the to-do list. Other conditions
                    // can still wait on them through HiddenFromThingsToDoListUntilUnlockedBy.
                    ShouldAppearOnThingsToDoList = false; //Not yet!
                }
                break;
            #endregion
            #region Win Number Of Missions
            case UnlockConditionStyle.WinNumberOfMissions:
                {
                    // Plain mission counts need no related data; any win counts.
                    UnlocksBasedOnMissionCompletion.Add(this);
                }
                break;
            #endregion
            #region Win Number of Missions of Type
            case UnlockConditionStyle.WinNumberOfMissionsOfType:
                {
                    // The related mission data supplies both the display name and the comparison
                    // type used in LogMissionCompletion.
                    RelatedMissionTypeData = MissionTypeData.Lookup[(int)RelatedMissionType];
                    UnlocksBasedOnMissionCompletion.Add(this);
                }
                break;
            #endregion
            // Reached only if the first switch produced a style not handled here. The condition is
            // then in no event table and can never be met by events.
            default:
                ZenmevelDebugging.TellTheDeveloper("No switch statement for UnlockConditionStyle " + Style);
                break;
        }
    }

    /// <summary>
    /// Returns false for conditions flagged off the list, and for conditions whose gating condition
    /// is still locked in the current world. For example, TimePeriod_Ancient1st_Medieval stays
    /// hidden until UnlockedWhenContinentCountReaches_2 is unlocked.
    /// </summary>
    public Boolean GetShouldAppearOnThingsToDoList()
    {
        if (!ShouldAppearOnThingsToDoList) return false;
        if (HiddenFromThingsToDoListUntilUnlockedBy != UnlockConditionType.None)
        {
            // Indexes Lookup by the gating type, so that type must have been constructed by
            // Initialize.
            if (!Lookup[(int)HiddenFromThingsToDoListUntilUnlockedBy].GetHasBeenUnlockedInCurrentWorld())
                return false;
        }
        return true;
    }

    /// <summary>
    /// True when this condition gates at least one material, super region, time period, item type,
    /// item quality tier, mission type or mystery. Every table scan starts at index 1, so entry 0
    /// of each table is never considered. Unlike the description builder, entities, city
    /// structures, guardian powers and game mechanics are not consulted here.
    /// </summary>
    public Boolean IsPositiveUnlockableOfImportance()
    {
        for (Int32 i = 1; i < MaterialTypeData.Lookup.Length; i++)
        {
            MaterialTypeData MTD = MaterialTypeData.Lookup[i];
            if (MTD.MustBeUnlockedBy != Type) continue;
            return true;
        }
        for (Int32 i = 1; i < SuperRegionTypeData.Lookup.Length; i++)
        {
            SuperRegionTypeData SRTD = SuperRegionTypeData.Lookup[i];
            if (SRTD.MustBeUnlockedBy != Type) continue;
            return true;
        }
        // Every period-discovery condition counts as important because it gates playable
        // characters from that period.
        if (RelatedTimePeriodData != null) return true;
        for (Int32 i = 1; i < InventoryItemTypeData.Lookup.Length; i++)
        {
            InventoryItemTypeData ITD = InventoryItemTypeData.Lookup[i];
            if (ITD.MustBeUnlockedBy != Type) continue;
            return true;
        }
        for (Int32 i = 1; i < InventoryItemTypeData.Lookup.Length; i++)
        {
            InventoryItemTypeData ITD = InventoryItemTypeData.Lookup[i];
            // A positive value means this condition gates some quality tier of the item; 0 or less
            // means it does not.
            Int32 QualityTierThatRequiresUnlock = ITD.GetQualityTierThatRequiresUnlock(Type);
            if (QualityTierThatRequiresUnlock <= 0) continue;
            return true;
        }
        for (Int32 i = 1; i < MissionTypeData.Lookup.Length; i++)
        {
            MissionTypeData MTD = MissionTypeData.Lookup[i];
            // Either kind of mission gate makes the condition important.
            if (MTD.MustBeUnlockedByBeforeCanSeedAtAll != Type && MTD.MustBeUnlockedByBeforeCanSeedOnWorldMap != Type) continue;
            return true;
        }
        for (Int32 i = 1; i < Mystery.Lookup.Length; i++)
        {
            Mystery Mystery = Mystery.Lookup[i];
            if (Mystery.MustBeUnlockedBy != Type) continue;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Short form without progress, used for chat-log headers.
    /// </summary>
    public String GetName()
    {
        return GetName(false);
    }
    /// <summary>
    /// Formats BaseName with the values for the style. For counter styles it can add a second line
    /// with how many are left, clamped at zero.
    /// </summary>
    public String GetName(Boolean IncludeRemainingStatusOnSecondLine)
    {
        switch (Style)
        {
            #region Impossible To Unlock
            case UnlockConditionStyle.ImpossibleToUnlock:
                {
                    return "Internal use only: Impossible to unlock.";
                }
            #endregion
            #region Kill Enemy
            case UnlockConditionStyle.KillEnemy:
                {
                    // Argument order {0} count and {1} entity name must match the localized format
                    // string; KillEnemyOfTier adds {2} as the tier.
                    String ToReturn = String.Format(BaseName, NumberToKill, RelatedGameEntityTypeData.Name);
                    if (IncludeRemainingStatusOnSecondLine)
                    {
                        // Example: KillEnemy_Bats_100 with 30 kills gives 70 on the second line.
                        // Negative values are clamped to 0.
                        Int32 Remaining = NumberToKill - World_NumberKilledSoFar;
                        if (Remaining < 0) Remaining = 0;
                        // Once unlocked the counter stops advancing, and a silent unlock in
                        // PostWorldLoadCleanup can leave it below the target. For example, Bats_50
                        // unlocked at a count of 40 would otherwise show 10 left, so unlocked
                        // conditions always show 0.
                        if (GetHasBeenUnlockedInCurrentWorld()) Remaining = 0;
                        ToReturn += "\n" + String.Format(Language.Current.GetValue("UnlockConditionStyle_RemainingToKill"), Remaining);
                    }
                    return ToReturn;
                }
            case UnlockConditionStyle.KillEnemyOfTier:
                {
                    String ToReturn = String.Format(BaseName, NumberToKill, RelatedGameEntityTypeData.Name, RequiredChunkTier);
                    if (IncludeRemainingStatusOnSecondLine)
                    {
                        Int32 Remaining = NumberToKill - World_NumberKilledSoFar;
                        if (Remaining < 0) Remaining = 0;
                        if (GetHasBeenUnlockedInCurrentWorld()) Remaining = 0;
                        ToReturn += "\n" + String.Format(Language.Current.GetValue("UnlockConditionStyle_RemainingToKill"), Remaining);
                    }
                    return ToReturn;
                }
            #endregion
            #region Discover Settlement From Time Period
            case UnlockConditionStyle.DiscoverSettlementFromTimePeriod:
                {
                    // The name uses the period's ShortName, while GetDescription uses its full
                    // Name.
                    return String.Format(BaseName, RelatedTimePeriodData.ShortName);
                }
            #endregion
            #region Reach Depth
            case UnlockConditionStyle.ReachDepthInRegionType:
                {
                    // Prefers the specific region when one is set (the OceanShallows case) and
                    // otherwise names the super region.
                    if (RelatedRegionTypeData.Type != RegionType.None)
                        return String.Format(BaseName, DepthThatMustBeReached, RelatedRegionTypeData.Name);
                    return String.Format(BaseName, DepthThatMustBeReached, RelatedSuperRegionTypeData.Name);
                }
            #endregion
            #region Find Stash
            case UnlockConditionStyle.FindStashRoomInTypeOfBuildingOfTier:
                {
                    // Stash names take {0} building name and {1} tier; unlike kill names, no
                    // count.
                    return String.Format(BaseName, RelatedGameEntityTypeData.Name, RequiredChunkTier);
                }
            #endregion
            #region Destroy All Monsters
            case UnlockConditionStyle.DestroyAllMonstersInSurfaceChunkOfRegionTypeOfTier:
                {
                    if (RelatedRegionTypeData.Type != RegionType.None)
                        return String.Format(BaseName, RelatedRegionTypeData.Name, RequiredChunkTier);
                    return String.Format(BaseName, RelatedSuperRegionTypeData.Name, RequiredChunkTier);
                }
            #endregion
            #region Reach Continent Count
            case UnlockConditionStyle.UnlockedWhenContinentCountReachesX:
                {
                    // Continent names show only the target count, with no progress line.
                    return String.Format(BaseName, NumberOfContinentsThatMustBeReached);
                }
            #endregion
            #region Win Number Of Missions
            case UnlockConditionStyle.WinNumberOfMissions:
                {
                    // Mission progress uses the shared "RemainingToWin" text. Example:
                    // WinNumberOfMissions_10 with 7 won gives 3.
                    String ToReturn = String.Format(BaseName, NumberOfMissionsThatMustBeWon);
                    if (IncludeRemainingStatusOnSecondLine)
                    {
                        Int32 Remaining = NumberOfMissionsThatMustBeWon - World_NumberWonSoFar;
                        if (Remaining < 0) Remaining = 0;
                        if (GetHasBeenUnlockedInCurrentWorld()) Remaining = 0;
                        ToReturn += "\n" + String.Format(Language.Current.GetValue("UnlockConditionStyle_RemainingToWin"), Remaining);
                    }
                    return ToReturn;
                }
            #endregion
            #region Win Number of Missions of Type
            case UnlockConditionStyle.WinNumberOfMissionsOfType:
                {
                    // Uses the mission type's BaseName as {1}.
                    String ToReturn = String.Format(BaseName, NumberOfMissionsThatMustBeWon, RelatedMissionTypeData.BaseName);
                    if (IncludeRemainingStatusOnSecondLine)
                    {
                        Int32 Remaining = NumberOfMissionsThatMustBeWon - World_NumberWonSoFar;
                        if (Remaining < 0) Remaining = 0;
                        if (GetHasBeenUnlockedInCurrentWorld()) Remaining = 0;
                        ToReturn += "\n" + String.Format(Language.Current.GetValue("UnlockConditionStyle_RemainingToWin"), Remaining);
                    }
                    return ToReturn;
                }
            #endregion
            // An unhandled style returns an empty name after reporting.
            default:
                ZenmevelDebugging.TellTheDeveloper("No GetName switch statement for UnlockConditionStyle " + Style);
                return "";
        }
    }

    /// <summary>
    /// An already-unlocked condition gets a fixed "already unlocked" text regardless of style.
    /// Otherwise the style's description is formatted with what is still left. The list of rewards
    /// can be appended after a blank line in either case.
    /// </summary>
    public String GetDescription(Boolean IncludeListOfWhatIsActuallyUnlocked)
    {
        String ToReturn;
        // Because of this check, the else branch below only runs for locked conditions.
        if (GetHasBeenUnlockedInCurrentWorld())
        {
            ToReturn = Language.Current.GetValue("UnlockConditionStyle_Desc_AlreadyUnlocked");
        }
        else
        {
            switch (Style)
            {
                #region Impossible To Unlock
                case UnlockConditionStyle.ImpossibleToUnlock:
                    {
                        ToReturn = "Use this when you want something to never be unlockable in the current build of the game.";
                        break;
                    }
                #endregion
                #region Kill Enemy
                case UnlockConditionStyle.KillEnemy:
                    {
                        // The description is formatted with the remaining count, not the target.
                        // For example, Bats_100 with 30 kills formats {0} as 70 and {1} as the
                        // bat's name.
                        Int32 Remaining = NumberToKill - World_NumberKilledSoFar;
                        if (Remaining < 0) Remaining = 0;
                        if (GetHasBeenUnlockedInCurrentWorld()) Remaining = 0;
                        ToReturn = String.Format(BaseDescription, Remaining, RelatedGameEntityTypeData.Name);
                        break;
                    }
                case UnlockConditionStyle.KillEnemyOfTier:
                    {
                        Int32 Remaining = NumberToKill - World_NumberKilledSoFar;
                        if (Remaining < 0) Remaining = 0;
                        if (GetHasBeenUnlockedInCurrentWorld()) Remaining = 0;
                        ToReturn = String.Format(BaseDescription, Remaining, RelatedGameEntityTypeData.Name, RequiredChunkTier);
                        break;
                    }
                #endregion
                #region Discover Settlement From Time Period
                case UnlockConditionStyle.DiscoverSettlementFromTimePeriod:
                    {
                        // Uses the full period Name, where GetName uses ShortName.
                        ToReturn = String.Format(BaseDescription, RelatedTimePeriodData.Name);
                        break;
                    }
                #endregion
                #region Reach Depth
                case UnlockConditionStyle.ReachDepthInRegionType:
                    {
                        if (RelatedRegionTypeData.Type != RegionType.None)
                            ToReturn = String.Format(BaseDescription, DepthThatMustBeReached, RelatedRegionTypeData.Name);
                        else
                            ToReturn = String.Format(BaseDescription, DepthThatMustBeReached, RelatedSuperRegionTypeData.Name);
                        break;
                    }
                #endregion
                #region Find Stash
                case UnlockConditionStyle.FindStashRoomInTypeOfBuildingOfTier:
                    {
                        ToReturn = String.Format(BaseDescription, RelatedGameEntityTypeData.Name, RequiredChunkTier);
                        break;
                    }
                #endregion
                #region Destroy All Monsters
                case UnlockConditionStyle.DestroyAllMonstersInSurfaceChunkOfRegionTypeOfTier:
                    {
                        if (RelatedRegionTypeData.Type != RegionType.None)
                            ToReturn = String.Format(BaseDescription, RelatedRegionTypeData.Name, RequiredChunkTier);
                        else
                            ToReturn = String.Format(BaseDescription, RelatedSuperRegionTypeData.Name, RequiredChunkTier);
                        break;
                    }
                #endregion
                #region Reach Continent Count
                case UnlockConditionStyle.UnlockedWhenContinentCountReachesX:
                    {
                        ToReturn = String.Format(BaseDescription, NumberOfContinentsThatMustBeReached);
                        break;
                    }
                #endregion
                #region Win Number Of Missions
                case UnlockConditionStyle.WinNumberOfMissions:
                    {
                        Int32 Remaining = NumberOfMissionsThatMustBeWon - World_NumberWonSoFar;
                        if (Remaining < 0) Remaining = 0;
                        if (GetHasBeenUnlockedInCurrentWorld()) Remaining = 0;
                        // Formats the remaining wins as {0}. Example: WinNumberOfMissions_4 with 1
                        // won gives 3.
                        ToReturn = String.Format(BaseDescription, Remaining);
                        break;
                    }
                #endregion
                #region Win Number of Missions of Type
                case UnlockConditionStyle.WinNumberOfMissionsOfType:
                    {
                        Int32 Remaining = NumberOfMissionsThatMustBeWon - World_NumberWonSoFar;
                        if (Remaining < 0) Remaining = 0;
                        if (GetHasBeenUnlockedInCurrentWorld()) Remaining = 0;
                        ToReturn = String.Format(BaseDescription, Remaining, RelatedMissionTypeData.BaseName);
                        break;
                    }
                #endregion
                default:
                    ZenmevelDebugging.TellTheDeveloper("No GetDescription switch statement for UnlockConditionStyle " + Style);
                    ToReturn = "";
                    break;
            }
        }
        // The reward list is built in UI form (with its header and static objects included) rather
        // than in chat-log form.
        if (IncludeListOfWhatIsActuallyUnlocked)
            ToReturn += "\n\n" + GetDescriptionOfWhatIsActuallyUnlocked(false);
        return ToReturn;
    }
    /// <summary>
    /// Builds one colored line per thing this condition gates: entities, materials, region types,
    /// the period's characters, city structures, guardian powers, item types and quality tiers,
    /// game mechanics, mission types and mysteries, in that order. Each line is a gray category
    /// label followed by a white value. In chat-log form the header and static-object entities are
    /// left out.
    /// </summary>
    private String GetDescriptionOfWhatIsActuallyUnlocked(Boolean IsForChatLogDisplay)
    {
        String ToReturn;

        // The shared temporary buffer must be released after use; the finally block releases it
        // even if building the text throws.
        ZenmevelCharacterBuffer Buffer = ZenmevelCharacterBuffer.AcquireTemporaryBuffer();
        try
        {
            // The header is left out in chat-log form because AddUnlockItemsToChatLog posts its
            // own header line.
            if (!IsForChatLogDisplay)
                Buffer.Add(Language.Current.GetValue("UnlockConditionTypeDescription_UnlocksHeader"));

            // First entity pass: collect distinct entity types gated by this condition.
            tempStatic_DistinctGameEntityType.Clear();
            for (Int32 i = 1; i < GameEntityTypeData.Lookup.Length; i++)
            {
                GameEntityTypeData GETD = GameEntityTypeData.Lookup[i];
                if (GETD.MustBeUnlockedBy != Type) continue;
                //If we're for the chat log display, we don't want to include any statics that are unlocked by
                //things like cities. This is kind of a bad hack honestly but good enough to get shipped
                if (IsForChatLogDisplay && GETD.Category == GameEntityCategory.StaticObject) continue;
                // Skips repeated entity types in the collection pass.
                if (tempStatic_DistinctGameEntityType.Contains(GETD.Type)) continue;
                tempStatic_DistinctGameEntityType.Add(GETD.Type);
            }
            // Sorts by enum value so the entity lines have a fixed order regardless of table
            // order.
            tempStatic_DistinctGameEntityType.Sort();
            tempStatic_DistinctGameEntityTypeNames.Clear();
            for (Int32 i = 0; i < tempStatic_DistinctGameEntityType.Count; i++)
            {
                GameEntityTypeData GETD = GameEntityTypeData.Lookup[(Int32)tempStatic_DistinctGameEntityType[i]];
                // Second level of deduplication: distinct types that share a localized name
                // produce a single line.
                if (tempStatic_DistinctGameEntityTypeNames.Contains(GETD.Name))
                    continue;
                Buffer.Add("\n[#999999]");
                // Picks the label from the entity data: no actor data gives "object", an actor
                // with any MonsterScale other than None gives "monster", and any other actor gives
                // "entity".
                if (GETD.ActorSubData == null)
                {
                    Buffer.Add(Language.Current.GetValue("UnlockResult_Object"));
                }
                else if (GETD.ActorSubData.MonsterScale != MonsterScale.None)
                {
                    Buffer.Add(Language.Current.GetValue("UnlockResult_Monster"));
                }
                else
                {
                    Buffer.Add(Language.Current.GetValue("UnlockResult_Entity"));
                }
                // Add returns the buffer, so label and value chain onto one line.
                Buffer.Add(": [#ffffff]").Add(GETD.Name);
                tempStatic_DistinctGameEntityTypeNames.Add(GETD.Name);
            }
            // Cleared again so no entity types remain between calls.
            tempStatic_DistinctGameEntityType.Clear();

            for (Int32 i = 1; i < MaterialTypeData.Lookup.Length; i++)
            {
                MaterialTypeData MTD = MaterialTypeData.Lookup[i];
                if (MTD.MustBeUnlockedBy != Type) continue;
                Buffer.Add("\n[#999999]");
                // Materials of a known class get a class-specific label; any other class falls
                // back to the generic material label.
                if (MTD.Class == MaterialClass.CommonIngredient)
                    Buffer.Add(Language.Current.GetValue("UnlockResult_CommonIngredient"));
                else if (MTD.Class == MaterialClass.ArcaneIngredient)
                    Buffer.Add(Language.Current.GetValue("UnlockResult_ArcaneIngredient"));
                else if (MTD.Class == MaterialClass.BuildingMaterial)
                    Buffer.Add(Language.Current.GetValue("UnlockResult_BuildingMaterial"));
                else
                    Buffer.Add(Language.Current.GetValue("UnlockResult_Material"));
                Buffer.Add(": [#ffffff]").Add(MTD.GetMaterialName());
            }
            for (Int32 i = 1; i < SuperRegionTypeData.Lookup.Length; i++)
            {
                SuperRegionTypeData SRTD = SuperRegionTypeData.Lookup[i];
                if (SRTD.MustBeUnlockedBy != Type) continue;
                // A gated super region lists each of its possible region types rather than the
                // super region itself.
                for (Int32 j = 0; j < SRTD.PossibleRegionTypes.Length; j++)
                {
                    RegionTypeData RTD = RegionTypeData.Lookup[(Int32)SRTD.PossibleRegionTypes[j]];
                    Buffer.Add("\n[#999999]");
                    Buffer.Add(Language.Current.GetValue("UnlockResult_RegionType")).Add(": [#ffffff]");
                    Buffer.Add(RTD.Name);
                }
            }
            // Only period-discovery conditions have this set, and for them it adds the
            // playable-characters line.
            if (RelatedTimePeriodData != null)
            {
                Buffer.Add("\n[#999999]");
                Buffer.Add(Language.Current.GetValue("UnlockResult_PlayableCharactersFromTimePeriod")).Add(": [#ffffff]");
                Buffer.Add(RelatedTimePeriodData.Name);
            }
            for (Int32 i = 1; i < CityStructureTypeData.Lookup.Length; i++)
            {
                CityStructureTypeData CSTD = CityStructureTypeData.Lookup[i];
                if (CSTD.MustBeUnlockedBy != Type) continue;
                Buffer.Add("\n[#999999]");
                Buffer.Add(Language.Current.GetValue("UnlockResult_Structure"));
                Buffer.Add(": [#ffffff]").Add(CSTD.Name);
            }
            for (Int32 i = 1; i < GuardianPowerTypeData.Lookup.Length; i++)
            {
                GuardianPowerTypeData GPTD = GuardianPowerTypeData.Lookup[i];
                if (GPTD.MustBeUnlockedBy != Type) continue;
                Buffer.Add("\n[#999999]");
                Buffer.Add(Language.Current.GetValue("UnlockResult_GuardianPower"));
                Buffer.Add(": [#ffffff]").Add(GPTD.Name);
            }
            for (Int32 i = 1; i < InventoryItemTypeData.Lookup.Length; i++)
            {
                InventoryItemTypeData ITD = InventoryItemTypeData.Lookup[i];
                if (ITD.MustBeUnlockedBy != Type) continue;
                Buffer.Add("\n[#999999]");
                Buffer.Add(Language.Current.GetValue("UnlockResult_ItemType"));
                Buffer.Add(": [#ffffff]").Add(ITD.Name);
            }
            for (Int32 i = 1; i < InventoryItemTypeData.Lookup.Length; i++)
            {
                InventoryItemTypeData ITD = InventoryItemTypeData.Lookup[i];
                Int32 QualityTierThatRequiresUnlock = ITD.GetQualityTierThatRequiresUnlock(Type);
                if (QualityTierThatRequiresUnlock <= 0) continue;
                // Tier 1 is listed as a plain item unlock. Higher tiers use an ordinal key built
                // from tier minus one. For example, tier 3 looks up "OrdinalWithSuffixFor_2" and
                // formats it with the item name.
                if (QualityTierThatRequiresUnlock == 1)
                {
                    Buffer.Add("\n[#999999]");
                    Buffer.Add(Language.Current.GetValue("UnlockResult_ItemType"));
                    Buffer.Add(": [#ffffff]").Add(ITD.Name);
                }
                else
                {
                    Buffer.Add('\n');
                    // Starts with a bare newline, without the gray label color used by the other
                    // lines.
                    Buffer.Add(String.Format(Language.Current.GetValue("UnlockResult_ItemTypeQualityTier"), Language.Current.GetValue("OrdinalWithSuffixFor_" + (QualityTierThatRequiresUnlock - 1)), ITD.Name));
                }
            }
            for (Int32 i = 1; i < GameMechanicTypeData.Lookup.Length; i++)
            {
                GameMechanicTypeData GMTD = GameMechanicTypeData.Lookup[i];
                if (GMTD.MustBeUnlockedBy != Type) continue;
                Buffer.Add("\n[#999999]");
                Buffer.Add(Language.Current.GetValue("UnlockResult_GameMechanic"));
                Buffer.Add(": [#ffffff]").Add(GMTD.Name);
            }
            for (Int32 i = 1; i < MissionTypeData.Lookup.Length; i++)
            {
                MissionTypeData MTD = MissionTypeData.Lookup[i];
                // A mission type can produce two lines when this condition gates both seeding at
                // all and seeding on the world map.
                if (MTD.MustBeUnlockedByBeforeCanSeedAtAll == Type)
                {
                    Buffer.Add("\n[#999999]");
                    Buffer.Add(Language.Current.GetValue("UnlockResult_MissionType"));
                    Buffer.Add(": [#ffffff]").Add(MTD.BaseName);
                }
                if (MTD.MustBeUnlockedByBeforeCanSeedOnWorldMap == Type)
                {
                    Buffer.Add("\n[#999999]");
                    Buffer.Add(String.Format(Language.Current.GetValue("UnlockResult_MissionTypeOnWorldMap"),MTD.BaseName));
                }
            }
            for (Int32 i = 1; i < Mystery.Lookup.Length; i++)
            {
                Mystery Mystery = Mystery.Lookup[i];
                if (Mystery.MustBeUnlockedBy != Type) continue;
                Buffer.Add("\n[#999999]");
                Buffer.Add(Language.Current.GetValue("UnlockResult_Mystery"));
                Buffer.Add(": [#ffffff]").Add(Mystery.MysteryTypeName);
            }

            // The text is copied out before the finally block hands the buffer back.
            ToReturn = Buffer.ToString();
        }
        finally
        {
            ZenmevelCharacterBuffer.ReleaseTemporaryBuffer();
        }
        return ToReturn;
    }

    /// <summary>
    /// Reads the flag from World, so the answer is per world and changes when a different world is
    /// loaded.
    /// </summary>
    public Boolean GetHasBeenUnlockedInCurrentWorld()
    {
        return World.Instance.GetIsConditionUnlocked(Type);
    }

    //Handles the whole chat log thing and the message etc.
    public static void AddUnlockItemsToChatLog(String Name, String DescriptionOfWhatIsUnlocked)
    {
        // Posts one chat message per non-empty line of the description, walking the lines from
        // last to first, and then posts the header naming the condition. A null or empty
        // description posts only the header.
        if (DescriptionOfWhatIsUnlocked != null && DescriptionOfWhatIsUnlocked.Length > 0)
        {
            // The reward text separates entries with newlines, so splitting yields one entry per
            // message. Blank pieces, including the one before the first newline, are skipped.
            String[] Split = DescriptionOfWhatIsUnlocked.Split('\n');
            String Trimmed = "";
            for (Int32 i = Split.Length - 1; i >= 0; i--)
            {
                Trimmed = Split[i];
                if (Trimmed == "" || Trimmed == null) continue;
                ZenmevelGUIManager.Instance.AddLocalMessage(String.Format(Language.Current.GetValue("NewUnlockItem"), Trimmed), ColorMath.White);
            }
        }
        // Posted after the item lines, so the header is the last message added.
        ZenmevelGUIManager.Instance.AddLocalMessage(String.Format(Language.Current.GetValue("NewUnlockHeader"), Name), ColorMath.White);
    }

    /// <summary>
    /// Marks the condition unlocked in World and flags the world for saving. This is accepted only
    /// during initial world generation or upgrade, or when this process is generating Result; any
    /// other call only reports to the developer. Outside initial generation the unlock is also
    /// recorded in Result for replay elsewhere, and a first, non-hidden unlock is announced.
    /// </summary>
    public void Unlock(AbilityUseResult Result)
    {
        if (Game.Instance.IsInInitialWorldRegionGenerationOrWorldUpgrade
            || Result.IsBeingGeneratedByThisProcess)
        {
            // Captured before the flag is set so a repeat unlock is not announced twice.
            Boolean WasNew = !World.Instance.GetIsConditionUnlocked(Type);
            World.Instance.UnlockedConditionStates[(Int32)Type] = true;
            World.Instance.MarkAsNeedingToBeSavedToDisk();
            // During initial generation or upgrade nothing is recorded or announced; the flag is
            // just set quietly.
            if (!Game.Instance.IsInInitialWorldRegionGenerationOrWorldUpgrade)
            {
                Result.AddNewlyUnlockedUnlockResult(Type);
                // Hidden unlocks still set the flag and are recorded; they only skip the
                // announcement.
                if (WasNew && !IsHiddenUnlock)
                {
                    AddUnlockItemsToChatLog(GetName(), GetDescriptionOfWhatIsActuallyUnlocked(true));
                    // A multiplayer server plays no interface sound.
                    if (Game.Instance.ProcessMode != ProcessMode.MultiplayerServer)
                        Game.Instance.PlaySound("CivilizationLevelUp", SoundType.Interface);
                }
            }
        }
        else
        {
            // Reached when a process that is not generating the result tries to unlock directly;
            // such processes apply unlocks through ProcessUnlocksFromResult instead.
            ZenmevelDebugging.TellTheDeveloper("Called UnlockConditionTypeData.Unlock when neither Game.Instance.IsInInitialWorldRegionGenerationOrWorldUpgrade || Result.IsBeingGeneratedByThisProcess");
        }
    }

    /// <summary>
    /// Replays in this process what another process recorded in Result: mission-win increments,
    /// kill increments, then newly unlocked conditions. Each queue is drained until it yields None.
    /// Returns the smallest positive number of kills still needed among the replayed kill
    /// increments, or -1 if none. Example: increments leaving Bats_100 at 60 left and GiantAmoeba_8
    /// at 3 left return 3.
    /// </summary>
    public static Int32 ProcessUnlocksFromResult(AbilityUseResult Result)
    {
        Int32 SoonestConditionFromResult = -1;

        UnlockConditionType UnlockType;

        // Increments for conditions already unlocked in this world are dropped, so counters stop
        // at the unlock point.
        while ((UnlockType = Result.GetNextUnlockMissionWonIncrementResult()) != UnlockConditionType.None)
        {
            if (World.Instance.GetIsConditionUnlocked(UnlockType)) continue;
            UnlockConditionTypeData UCTD = Lookup[(Int32)UnlockType];
            UCTD.World_NumberWonSoFar++;
        }

        // Kill increments also feed the returned soonest-remaining value; mission increments do
        // not.
        while ((UnlockType = Result.GetNextUnlockMonsterKilledIncrementResult()) != UnlockConditionType.None)
        {
            if (World.Instance.GetIsConditionUnlocked(UnlockType)) continue;
            UnlockConditionTypeData UCTD = Lookup[(Int32)UnlockType];
            UCTD.World_NumberKilledSoFar++;
            Int32 Remaining = UCTD.NumberToKill - UCTD.World_NumberKilledSoFar;
            // A condition reaching 0 left is not counted, since it is about to be unlocked by the
            // third queue.
            if (Remaining > 0 && (SoonestConditionFromResult == -1 || Remaining < SoonestConditionFromResult))
                SoonestConditionFromResult = Remaining;
        }

        // Newly unlocked entries set the flag directly rather than calling Unlock, whose
        // generation-mode check would reject them here. Unlike Unlock, this loop does not flag the
        // world for saving.
        while ((UnlockType = Result.GetNextNewlyUnlockedUnlockResult()) != UnlockConditionType.None)
        {
            UnlockConditionTypeData UCTD = Lookup[(Int32)UnlockType];
            Boolean WasNew = !World.Instance.GetIsConditionUnlocked(UnlockType);
            World.Instance.UnlockedConditionStates[(Int32)UnlockType] = true;
            if (WasNew && !UCTD.IsHiddenUnlock)
            {
                AddUnlockItemsToChatLog(UCTD.GetName(), UCTD.GetDescriptionOfWhatIsActuallyUnlocked(true));
                if (Game.Instance.ProcessMode != ProcessMode.MultiplayerServer)
                    Game.Instance.PlaySound("CivilizationLevelUp", SoundType.Interface);
            }
        }
        return SoonestConditionFromResult;
    }
    /// <summary>
    /// Unlocks and announces like Unlock, but without the generation-mode check and without
    /// recording anything in a result.
    /// </summary>
    public void DebugOnly_Unlock()
    {
        Boolean WasNew = !World.Instance.GetIsConditionUnlocked(Type);
        World.Instance.UnlockedConditionStates[(Int32)Type] = true;
        if (WasNew && !IsHiddenUnlock)
        {
            AddUnlockItemsToChatLog(GetName(), GetDescriptionOfWhatIsActuallyUnlocked(true));
            if (Game.Instance.ProcessMode != ProcessMode.MultiplayerServer)
                Game.Instance.PlaySound("CivilizationLevelUp", SoundType.Interface);
        }
        World.Instance.MarkAsNeedingToBeSavedToDisk();
    }
    /// <summary>
    /// Sets the flag and flags the world for saving, with no announcement, sound or result record.
    /// PostWorldLoadCleanup uses it to settle counters quietly.
    /// </summary>
    public void UpgradeOnly_SilentUnlock()
    {
        World.Instance.UnlockedConditionStates[(Int32)Type] = true;
        World.Instance.MarkAsNeedingToBeSavedToDisk();
    }

    /// <summary>
    /// Entry point for an entity death in chunk C. A process not generating Result replays the
    /// recorded increments. Otherwise the chunk-wide destroy-all check runs first, then every kill
    /// condition for this entity type advances and may unlock. Returns the smallest positive number
    /// of kills still needed, or -1. When the specific-entity list is missing, the any-death result
    /// is returned.
    /// </summary>
    public static Int32 LogEntityDeathIfNeededForUnlock(Chunk C, GameEntityType EntityType, AbilityUseResult Result)
    {
        Int32 SoonestConditionFromResult = -1;

        // The same gate appears in every Log* method: only initial generation or the process
        // generating the result evaluates conditions; all others replay.
        if (!Game.Instance.IsInInitialWorldRegionGenerationOrWorldUpgrade
            && !Result.IsBeingGeneratedByThisProcess)
        {
            SoonestConditionFromResult = ProcessUnlocksFromResult(Result);
        }
        else
        {
            // Its return value is only a starting point; this method's result otherwise tracks the
            // kill conditions below.
            SoonestConditionFromResult = LogAnyEntityDeathIfNeededForUnlock(C, Result);

            List<UnlockConditionTypeData> ListToIterate = UnlocksBasedOnSpecificEntityDeath[(Int32)EntityType];
            // Entity types with no kill condition have a null slot, see the constructor.
            if (ListToIterate == null) return SoonestConditionFromResult;
            for (Int32 i = 0; i < ListToIterate.Count; i++)
            {
                UnlockConditionTypeData UCTD = ListToIterate[i];
                if (UCTD == null) continue;
                if (UCTD.GetHasBeenUnlockedInCurrentWorld()) continue;
                // Plain KillEnemy counts in every chunk. The tiered style skips deaths in chunks
                // whose effective tier is below the requirement.
                if (UCTD.Style == UnlockConditionStyle.KillEnemyOfTier
                    && UCTD.RequiredChunkTier > C.GetEffectiveChunkTier()) continue;
                UCTD.World_NumberKilledSoFar++;
                // Increments are recorded for replay only outside initial generation, matching
                // Unlock, which also records nothing there.
                if (!Game.Instance.IsInInitialWorldRegionGenerationOrWorldUpgrade)
                    Result.AddUnlockMonsterKilledIncrementResult(UCTD.Type);
                // Example: GiantAmoeba_8 at 7 kills reaches 8 on this death and unlocks. It is
                // then left out of the soonest-remaining value.
                if (UCTD.World_NumberKilledSoFar >= UCTD.NumberToKill)
                {
                    UCTD.Unlock(Result);
                    continue;
                }
                // Example: Utahraptor_5 at 2 and Utahraptor_100 at 2 give 3 and 98, so the result
                // becomes 3.
                Int32 Remaining = UCTD.NumberToKill - UCTD.World_NumberKilledSoFar;
                if (Remaining > 0 && (SoonestConditionFromResult == -1 || Remaining < SoonestConditionFromResult))
                    SoonestConditionFromResult = Remaining;
            }
        }
        return SoonestConditionFromResult;
    }
    /// <summary>
    /// Unlocks a destroy-all condition when the chunk C where a death happened now has no monsters
    /// and matches the condition's region or super region, is at ground level, has no parent
    /// mission and meets the tier. Always returns -1 on the generating path; the replay path
    /// returns ProcessUnlocksFromResult's value.
    /// </summary>
    private static Int32 LogAnyEntityDeathIfNeededForUnlock(Chunk C, AbilityUseResult Result)
    {
        Int32 SoonestConditionFromResult = -1;

        if (!Game.Instance.IsInInitialWorldRegionGenerationOrWorldUpgrade
            && !Result.IsBeingGeneratedByThisProcess)
        {
            SoonestConditionFromResult = ProcessUnlocksFromResult(Result);
        }
        else
        {
            for (Int32 i = 0; i < UnlocksBasedOnAnyEntityDeath.Count; i++)
            {
                UnlockConditionTypeData UCTD = UnlocksBasedOnAnyEntityDeath[i];
                switch (UCTD.Style)
                {
                    case UnlockConditionStyle.DestroyAllMonstersInSurfaceChunkOfRegionTypeOfTier:
                        {
                            // Inside this switch, continue moves to the next condition of the
                            // outer loop, while the final break only leaves the switch.
                            if (!C.GetShouldSeedEnemiesInChunk()) continue;
                            if (UCTD.RelatedRegionTypeData.Type != RegionType.None)
                            {
                                if (C.Region.TypeData.Type != UCTD.RelatedRegionTypeData.Type) continue;
                            }
                            else
                            {
                                if (C.Region.SuperRegion.TypeData.Type != UCTD.RelatedSuperRegionTypeData.Type) continue;
                            }
                            //SHouldSeedEnemiesInChunk should be enough for the top one, but let's do it anyways
                            if (!C.Metadata.DungeonNode.Dungeon.IsGroundLevel) continue;
                            //This makes sure there's no mission here
                            if (C.Metadata.DungeonNode.Dungeon.ParentMissionTypeID >= 0) continue;
                            // Example: DestroyAll_Grasslands_2 ignores a grassland chunk of
                            // effective tier 1 and accepts tier 2 or higher.
                            if (C.GetEffectiveChunkTier() < UCTD.RequiredChunkTier) continue;

                            if (UCTD.GetHasBeenUnlockedInCurrentWorld()) continue;

                            // The monster check comes last and is the one tested on every death;
                            // the cheaper filters reject most chunks before it.
                            if (C.GetHasAnyMonsters()) continue;

                            UCTD.Unlock(Result);
                            break;
                        }
                }
            }
        }
        return SoonestConditionFromResult;
    }

    /// <summary>
    /// Unlocks every locked continent-count condition whose threshold is at most the count after
    /// this generation. Example: passing 3 unlocks both the 2 and 3 conditions if they are still
    /// locked, and leaves 4 alone.
    /// </summary>
    public static void LogGenerationOfNewContinent(Int32 NumberOfContinentsThatWillExistAfterThisContinentIsGenerated, AbilityUseResult Result)
    {
        if (!Game.Instance.IsInInitialWorldRegionGenerationOrWorldUpgrade
            && !Result.IsBeingGeneratedByThisProcess)
        {
            ProcessUnlocksFromResult(Result);
        }
        else
        {
            for (Int32 i = 0; i < UnlocksBasedOnContinentGeneration.Count; i++)
            {
                UnlockConditionTypeData UCTD = UnlocksBasedOnContinentGeneration[i];
                switch (UCTD.Style)
                {
                    case UnlockConditionStyle.UnlockedWhenContinentCountReachesX:
                        {
                            if (UCTD.GetHasBeenUnlockedInCurrentWorld()) continue;
                            // Conditions already unlocked were skipped just above, so each unlocks
                            // at most once.
                            if (UCTD.NumberOfContinentsThatMustBeReached > NumberOfContinentsThatWillExistAfterThisContinentIsGenerated) continue;
                            UCTD.Unlock(Result);
                            break;
                        }
                }
            }
        }
    }

    /// <summary>
    /// Advances mission-win conditions on a won mission. Lost or unfinished missions change
    /// nothing. Plain counts advance on every win; typed counts advance only when the mission's
    /// comparison type matches. A condition unlocks as soon as its count reaches the target.
    /// </summary>
    public static void LogMissionCompletion(Mission Mission, Boolean WasWon, Boolean WasLost, AbilityUseResult Result)
    {
        if (!Game.Instance.IsInInitialWorldRegionGenerationOrWorldUpgrade
            && !Result.IsBeingGeneratedByThisProcess)
        {
            ProcessUnlocksFromResult(Result);
        }
        else
        {
            for (Int32 i = 0; i < UnlocksBasedOnMissionCompletion.Count; i++)
            {
                UnlockConditionTypeData UCTD = UnlocksBasedOnMissionCompletion[i];
                switch (UCTD.Style)
                {
                    case UnlockConditionStyle.WinNumberOfMissions:
                        {
                            // Inside this switch, break skips to the next condition; there is no
                            // continue here.
                            if (!WasWon) break;
                            if (UCTD.GetHasBeenUnlockedInCurrentWorld()) break;
                            UCTD.World_NumberWonSoFar++;
                            if (!Game.Instance.IsInInitialWorldRegionGenerationOrWorldUpgrade)
                                Result.AddUnlockMissionWonIncrementResult(UCTD.Type);
                            // Example: WinNumberOfMissions_3 at 2 wins goes to 3 on this win, the
                            // test no longer breaks, and it unlocks.
                            if (UCTD.NumberOfMissionsThatMustBeWon > UCTD.World_NumberWonSoFar) break;
                            UCTD.Unlock(Result);
                            break;
                        }
                    case UnlockConditionStyle.WinNumberOfMissionsOfType:
                        {
                            if (!WasWon) break;
                            // A null mission can still advance plain counts but never typed ones.
                            // Comparing TypeForUnlockComparisons lets mission types that share
                            // that value count toward the same condition.
                            if (Mission == null || Mission.TypeData.TypeForUnlockComparisons != UCTD.RelatedMissionTypeData.TypeForUnlockComparisons) break;
                            if (UCTD.GetHasBeenUnlockedInCurrentWorld()) break;
                            UCTD.World_NumberWonSoFar++;
                            if (!Game.Instance.IsInInitialWorldRegionGenerationOrWorldUpgrade)
                                Result.AddUnlockMissionWonIncrementResult(UCTD.Type);
                            if (UCTD.NumberOfMissionsThatMustBeWon > UCTD.World_NumberWonSoFar) break;
                            UCTD.Unlock(Result);
                            break;
                        }
                }
            }
        }
    }

    /// <summary>
    /// Checks depth and stash conditions when a chunk is entered. A null chunk does nothing on the
    /// generating path. The chunk's containing entity data is looked up once before the loop and
    /// reused by every stash check.
    /// </summary>
    public static void LogEntryToChunk(Chunk C, AbilityUseResult Result)
    {
        if (!Game.Instance.IsInInitialWorldRegionGenerationOrWorldUpgrade
            && !Result.IsBeingGeneratedByThisProcess)
        {
            ProcessUnlocksFromResult(Result);
        }
        else
        {
            if (C == null) return;
            // The entity type the chunk's dungeon belongs to, for example a pyramid or a tower;
            // stash conditions compare its TypeForUnlockComparisons.
            GameEntityTypeData BaseTD = GameEntityTypeData.Lookup[(Int32)C.Metadata.DungeonNode.Dungeon.BaseContainingEntityType];
            for (Int32 i = 0; i < UnlocksRelatingToChunkEntry.Count; i++)
            {
                UnlockConditionTypeData UCTD = UnlocksRelatingToChunkEntry[i];
                switch (UCTD.Style)
                {
                    case UnlockConditionStyle.ReachDepthInRegionType:
                        {
                            if (C.Region == null) break;
                            if (UCTD.RelatedRegionTypeData.Type != RegionType.None)
                            {
                                if (C.Region.TypeData.Type != UCTD.RelatedRegionTypeData.Type) break;
                            }
                            else
                            {
                                if (C.Region.SuperRegion.TypeData.Type != UCTD.RelatedSuperRegionTypeData.Type) break;
                            }

                            // Depth counts only at or below the target and only outside mission
                            // dungeons. Example: Desert_4 unlocks on entering depth 4 or deeper in
                            // a desert super region chunk, but not depth 3.
                            if (UCTD.DepthThatMustBeReached > C.Metadata.DungeonNode.Dungeon.DungeonDepth
                                || C.Metadata.DungeonNode.Dungeon.ParentMissionID >= 0) break;

                            if (UCTD.GetHasBeenUnlockedInCurrentWorld()) break;

                            UCTD.Unlock(Result);
                            break;
                        }
                    case UnlockConditionStyle.FindStashRoomInTypeOfBuildingOfTier:
                        {
                            // Chunks with no region, or below the required tier, are rejected
                            // before the stash check.
                            if (C.Region == null || C.GetEffectiveChunkTier() < UCTD.RequiredChunkTier) break;
                            if (UCTD.RelatedGameEntityTypeData == null || !C.Metadata.DungeonNode.HasStash) break;
                            // Comparing the chunk's base entity through TypeForUnlockComparisons
                            // lets entity variants that share that value count as the same
                            // building. The super region set in the constructor is not checked
                            // here.
                            if (BaseTD.TypeForUnlockComparisons != UCTD.RelatedGameEntityTypeData.Type) break;

                            if (UCTD.GetHasBeenUnlockedInCurrentWorld()) break;

                            UCTD.Unlock(Result);
                            break;
                        }
                    // Only depth and stash styles are registered for chunk entry, so other styles
                    // only report here.
                    default:
                        ZenmevelDebugging.TellTheDeveloper("No LogEntryToChunk switch statement for UnlockConditionStyle " + UCTD.Style);
                        break;
                }
            }
        }
    }
    
    /// <summary>
    /// Writes the type and its progress counter when this is a counter style that is still locked
    /// with positive progress, and returns whether anything applies. A null buffer makes it a pure
    /// check. Unlock flags are not written here.
    /// </summary>
    public Boolean SerializeIfNotUnlockedAndHasData(ZenmevelSerializationBuffer OutputBuffer)
    {
        switch (Style)
        {
            // These styles keep no counter, so they never produce a record.
            case UnlockConditionStyle.DiscoverSettlementFromTimePeriod:
            case UnlockConditionStyle.ImpossibleToUnlock:
            case UnlockConditionStyle.ReachDepthInRegionType:
            case UnlockConditionStyle.FindStashRoomInTypeOfBuildingOfTier:
            case UnlockConditionStyle.DestroyAllMonstersInSurfaceChunkOfRegionTypeOfTier:
            case UnlockConditionStyle.UnlockedWhenContinentCountReachesX:
                return false;
            case UnlockConditionStyle.KillEnemy:
            case UnlockConditionStyle.KillEnemyOfTier:
                {
                    // Zero progress is not saved; after ClearAllWorldData the counter is already
                    // 0, so loading without a record gives the same state.
                    if (World_NumberKilledSoFar <= 0) return false;
                    if (GetHasBeenUnlockedInCurrentWorld()) return false;
                    // Order is type then count; DeSerialize reads the two in that order.
                    if (OutputBuffer != null) OutputBuffer.AddDelimiterAnd((Int32)Type).AddDelimiterAnd(World_NumberKilledSoFar);
                    return true;
                }
            case UnlockConditionStyle.WinNumberOfMissions:
            case UnlockConditionStyle.WinNumberOfMissionsOfType:
                {
                    if (World_NumberWonSoFar <= 0) return false;
                    if (GetHasBeenUnlockedInCurrentWorld()) return false;
                    if (OutputBuffer != null) OutputBuffer.AddDelimiterAnd((Int32)Type).AddDelimiterAnd(World_NumberWonSoFar);
                    return true;
                }
            default:
                ZenmevelDebugging.TellTheDeveloper("No SerializeIfNotUnlockedAndHasData switch statement for UnlockConditionStyle " + Style);
                return false;
        }
    }

    /// <summary>
    /// Reads one record written by SerializeIfNotUnlockedAndHasData and restores the counter that
    /// matches its style. The type decides whether a second integer is read at all, so records must
    /// come only from that writer.
    /// </summary>
    public static void DeSerialize(ZenmevelDeserializationBuffer InputBuffer)
    {
        // The type must index a constructed entry of Lookup, since its Style is read next.
        UnlockConditionType UCT = (UnlockConditionType)InputBuffer.ReadInt32();
        UnlockConditionTypeData UCTD = Lookup[(Int32)UCT];
        switch (UCTD.Style)
        {
            case UnlockConditionStyle.DiscoverSettlementFromTimePeriod:
            case UnlockConditionStyle.ImpossibleToUnlock:
            case UnlockConditionStyle.ReachDepthInRegionType:
            case UnlockConditionStyle.FindStashRoomInTypeOfBuildingOfTier:
            case UnlockConditionStyle.DestroyAllMonstersInSurfaceChunkOfRegionTypeOfTier:
            // The writer never emits these styles, so there is no second integer to consume.
            case UnlockConditionStyle.UnlockedWhenContinentCountReachesX:
                {
                    return;
                }
            case UnlockConditionStyle.KillEnemy:
            case UnlockConditionStyle.KillEnemyOfTier:
                {
                    UCTD.World_NumberKilledSoFar = InputBuffer.ReadInt32();
                    return;
                }
            case UnlockConditionStyle.WinNumberOfMissions:
            case UnlockConditionStyle.WinNumberOfMissionsOfType:
                {
                    UCTD.World_NumberWonSoFar = InputBuffer.ReadInt32();
                    return;
                }
            default:
                ZenmevelDebugging.TellTheDeveloper("No DeSerialize switch statement for UnlockConditionStyle " + UCTD.Style);
                break;
        }
    }


    /// <summary>
    /// Reconciles counters after a load so that conditions counting the same thing agree. For each
    /// group it takes the highest progress (treating an unlocked condition as at least its target),
    /// silently unlocks every locked member whose target is reached, and sets the rest to that
    /// progress. Groups are plain mission wins, wins per mission type, kills per entity, and tiered
    /// kills per entity and tier.
    /// </summary>
    public static void PostWorldLoadCleanup()
    {
        #region Winning Missions
        // Plain mission conditions all count every win, so they form one group.
        Int32 HighestNumWon = 0;
        for (Int32 i = 0; i < Lookup.Length; i++)
        {
            UnlockConditionTypeData UCTD = Lookup[i];
            if (UCTD == null) continue;
            if (UCTD.Style != UnlockConditionStyle.WinNumberOfMissions) continue;
            if (UCTD.World_NumberWonSoFar > HighestNumWon)
                HighestNumWon = UCTD.World_NumberWonSoFar;
            // An unlocked condition proves at least its target was reached even if its counter
            // stopped earlier. Example: WinNumberOfMissions_4 unlocked and WinNumberOfMissions_10
            // at 7 give 7.
            if (UCTD.NumberOfMissionsThatMustBeWon > HighestNumWon && UCTD.GetHasBeenUnlockedInCurrentWorld())
                HighestNumWon = UCTD.NumberOfMissionsThatMustBeWon;
        }
        // Continuing the example with 7: the 2, 3 and 6 conditions, if locked, unlock silently,
        // and 10 and above are set to 7.
        for (Int32 i = 0; i < Lookup.Length; i++)
        {
            UnlockConditionTypeData UCTD = Lookup[i];
            if (UCTD == null) continue;
            if (UCTD.Style != UnlockConditionStyle.WinNumberOfMissions) continue;
            if (!UCTD.GetHasBeenUnlockedInCurrentWorld())
            {
                if (UCTD.NumberOfMissionsThatMustBeWon <= HighestNumWon)
                    UCTD.UpgradeOnly_SilentUnlock();
                else
                    UCTD.World_NumberWonSoFar = HighestNumWon;
            }
        }
        #endregion        
        #region Winning Specific Missions
        // Groups typed mission conditions by the identical RelatedMissionTypeData object. Example:
        // UmbraVortex_3 unlocked, _5 at 4 and _20 at 0 give 4, so _5, _20 and _30 all become 4.
        for (Int32 i = 0; i < Lookup.Length; i++)
        {
            UnlockConditionTypeData UCTD = Lookup[i];
            if (UCTD == null) continue;
            if (UCTD.Style != UnlockConditionStyle.WinNumberOfMissionsOfType) continue;
            if (UCTD.RelatedMissionTypeData == null) continue;
            MissionType MT = UCTD.RelatedMissionTypeData.Type;
            HighestNumWon = 0;
            for (Int32 j = 0; j < Lookup.Length; j++)
            {
                UnlockConditionTypeData Other = Lookup[j];
                if (Other == null) continue;
                if (Other.Style != UCTD.Style) continue;
                // Reference equality works because every condition resolves its data from the same
                // lookup table entry.
                if (Other.RelatedMissionTypeData != UCTD.RelatedMissionTypeData) continue;
                if (HighestNumWon < Other.World_NumberWonSoFar)
                    HighestNumWon = Other.World_NumberWonSoFar;
                if (HighestNumWon < Other.NumberOfMissionsThatMustBeWon && Other.GetHasBeenUnlockedInCurrentWorld())
                    HighestNumWon = Other.NumberOfMissionsThatMustBeWon;
            }
            // The group is recomputed once for each of its members; later passes find the counts
            // already aligned.
            for (Int32 j = 0; j < Lookup.Length; j++)
            {
                UnlockConditionTypeData Other = Lookup[j];
                if (Other == null) continue;
                if (Other.Style != UCTD.Style) continue;
                if (Other.RelatedMissionTypeData != UCTD.RelatedMissionTypeData) continue;
                if (Other.GetHasBeenUnlockedInCurrentWorld()) continue;
                if (Other.NumberOfMissionsThatMustBeWon <= HighestNumWon)
                    Other.UpgradeOnly_SilentUnlock();
                else
                    Other.World_NumberWonSoFar = HighestNumWon;
            }
        }
        #endregion
        #region Killing Specific Enemy Types
        // Groups plain kill conditions by entity. Example: Bats_100 at 70 and Bats_50 locked at 70
        // give 70, so Bats_50 unlocks silently and Bats_100 stays at 70.
        for (Int32 i = 0; i < Lookup.Length; i++)
        {
            UnlockConditionTypeData UCTD = Lookup[i];
            if (UCTD == null) continue;
            if (UCTD.Style != UnlockConditionStyle.KillEnemy) continue;
            if (UCTD.RelatedGameEntityTypeData == null) continue;
            GameEntityType GET = UCTD.RelatedGameEntityTypeData.Type;
            HighestNumWon = 0;
            for (Int32 j = 0; j < Lookup.Length; j++)
            {
                UnlockConditionTypeData Other = Lookup[j];
                if (Other == null) continue;
                if (Other.Style != UCTD.Style) continue;
                if (Other.RelatedGameEntityTypeData != UCTD.RelatedGameEntityTypeData) continue;
                if (HighestNumWon < Other.World_NumberKilledSoFar)
                    HighestNumWon = Other.World_NumberKilledSoFar;
                if (HighestNumWon < Other.NumberToKill && Other.GetHasBeenUnlockedInCurrentWorld())
                    HighestNumWon = Other.NumberToKill;
            }
            for (Int32 j = 0; j < Lookup.Length; j++)
            {
                UnlockConditionTypeData Other = Lookup[j];
                if (Other == null) continue;
                if (Other.Style != UCTD.Style) continue;
                if (Other.RelatedGameEntityTypeData != UCTD.RelatedGameEntityTypeData) continue;
                if (Other.GetHasBeenUnlockedInCurrentWorld()) continue;
                if (Other.NumberToKill <= HighestNumWon)
                    Other.UpgradeOnly_SilentUnlock();
                else
                    Other.World_NumberKilledSoFar = HighestNumWon;
            }
        }
        #endregion
        #region Killing Specific Enemy Types of a Given Tier
        // Runs for each tier from 1 to 5. For tier t, progress is taken from conditions that need
        // tier t or higher and applied to same-entity conditions that need tier t or lower. A kill
        // in a higher-tier chunk also passes a lower tier requirement in
        // LogEntityDeathIfNeededForUnlock.
        for (Int32 tier = 1; tier <= 5; tier++)
        {
            for (Int32 i = 0; i < Lookup.Length; i++)
            {
                UnlockConditionTypeData UCTD = Lookup[i];
                if (UCTD == null) continue;
                if (UCTD.Style != UnlockConditionStyle.KillEnemyOfTier) continue;
                // Only conditions needing at least this tier start a group.
                if (UCTD.RequiredChunkTier < tier) continue;
                if (UCTD.RelatedGameEntityTypeData == null) continue;
                GameEntityType GET = UCTD.RelatedGameEntityTypeData.Type;
                HighestNumWon = 0;
                for (Int32 j = 0; j < Lookup.Length; j++)
                {
                    UnlockConditionTypeData Other = Lookup[j];
                    if (Other == null) continue;
                    if (Other.Style != UCTD.Style) continue;
                    // Sources are limited to conditions needing this tier or higher, whose kills
                    // also meet tier t.
                    if (Other.RequiredChunkTier < tier) continue;
                    if (Other.RelatedGameEntityTypeData != UCTD.RelatedGameEntityTypeData) continue;
                    if (HighestNumWon < Other.World_NumberKilledSoFar)
                        HighestNumWon = Other.World_NumberKilledSoFar;
                    if (HighestNumWon < Other.NumberToKill && Other.GetHasBeenUnlockedInCurrentWorld())
                        HighestNumWon = Other.NumberToKill;
                }
                for (Int32 j = 0; j < Lookup.Length; j++)
                {
                    UnlockConditionTypeData Other = Lookup[j];
                    if (Other == null) continue;
                    if (Other.Style != UCTD.Style) continue;
                    // Targets are limited to conditions needing this tier or lower.
                    if (Other.RequiredChunkTier > tier) continue;
                    if (Other.RelatedGameEntityTypeData != UCTD.RelatedGameEntityTypeData) continue;
                    if (Other.GetHasBeenUnlockedInCurrentWorld()) continue;
                    if (Other.NumberToKill <= HighestNumWon)
                        Other.UpgradeOnly_SilentUnlock();
                    else
                        Other.World_NumberKilledSoFar = HighestNumWon;
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Builds one condition per type from KillEnemy_GiantAmoeba_8 up to the end of the enum,
    /// filling Lookup and the event tables as each constructor registers itself. It then checks
    /// that every time period after AncientUnknown_WildGardenAge has a discovery condition. Types
    /// whose value is below the starting type get no entry and stay null.
    /// </summary>
    public static void Initialize()
    {
        // Runs once; a repeat would add duplicates to the static event lists.
        if (HasInitialized) return;
        HasInitialized = true;

        // Relies on the enum values between the start type and Length being contiguous, since the
        // loop steps with ++.
        for (UnlockConditionType UTD = UnlockConditionType.KillEnemy_GiantAmoeba_8; UTD < UnlockConditionType.Length; UTD++)
            Lookup[(Int32)UTD] = new UnlockConditionTypeData(UTD);

        for (TimePeriod TP = TimePeriod.AncientUnknown_WildGardenAge; TP < TimePeriod.Length; TP++)
        {
            // This period is excluded from the check, so it needs no discovery condition.
            if (TP == TimePeriod.AncientUnknown_WildGardenAge) continue;
            if (UnlocksByTimePeriod[(Int32)TP] == null)
                ZenmevelDebugging.TellTheDeveloper("Missing UnlockConditionStyle for TimePeriod " + TP);
        }
    }

    /// <summary>
    /// Resets every constructed condition's progress counters, for example before another world is
    /// loaded. It does nothing before Initialize, when Lookup is still empty.
    /// </summary>
    public static void ClearAllWorldData()
    {
        // Before Initialize every Lookup entry is null, so there is nothing to clear.
        if (!HasInitialized) return;
        UnlockConditionTypeData UCTD;
        for (Int32 i = 0; i < Lookup.Length; i++)
        {
            UCTD = Lookup[i];
            if (UCTD != null)
                UCTD.ClearWorldData();
        }
    }

    /// <summary>
    /// Walks this condition's dependencies using Unlocks as the visited path. It returns true as
    /// soon as this type is already on the path, or as soon as the related super region or entity
    /// data reports a requirement or cycle. The type is appended even when found, so the list ends
    /// with the repeated entry. The caller must pass a list and owns it.
    /// </summary>
    public Boolean GetDoesExplicitlyOrImplicitlyRequireUnlockOrHaveRecursiveCycle(List<UnlockConditionType> Unlocks)
    {
        // Example: a walk reaching type A again while A is already on the path appends A a second
        // time and stops with true.
        if (Unlocks.Contains(Type))
        {
            Unlocks.Add(Type);
            return true;
        }
        Unlocks.Add(Type);

        // Only the super region and entity links are followed; time period and mission links are
        // not part of this walk.
        if (RelatedSuperRegionTypeData != null)
        {
            if (RelatedSuperRegionTypeData.GetDoesExplicitlyOrImplicitlyRequireUnlockOrHaveRecursiveCycle(Unlocks)) return true;
        }
        if (RelatedGameEntityTypeData != null)
        {
            if (RelatedGameEntityTypeData.GetDoesExplicitlyOrImplicitlyRequireUnlockOrHaveRecursiveCycle(Unlocks)) return true;
        }

        return false;
    }
}
