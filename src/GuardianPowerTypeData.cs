/*
 * Defines every guardian power and answers the gameplay questions about it: can the settlement use
 * it, what happens when it is used, and how often it should be seeded as a mission reward.
 * Initialize builds one instance per GuardianPowerType value. The constructor sets the profession,
 * tier, costs, icon, text and seeding rules from the enum value, and for some powers it parses
 * these out of the enum name. Each Execute method first calls its matching eligibility check and
 * acts only when that check returns AbilityUseResultType.Unknown, which here means that every
 * check passed. A Result made by another process makes the checks replay the failure it recorded
 * instead of testing local state. Static fields carry the details of the last material shortfall
 * from the eligibility helper to GetErrorExplanationMessage, and they also hold a scratch table
 * used for structure statistics.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// One instance exists per GuardianPowerType, built by Initialize and reached through Lookup by
/// casting the enum to int. The readonly fields are fixed by the constructor, and the shown code
/// assigns the public non-readonly fields only in the constructor as well.
/// </summary>
public class GuardianPowerTypeData
{
    /// <summary>
    /// Seeding weight given to a power the settlement lacks entirely, set on three building powers.
    /// It dwarfs the default base weight of 1, so a weighted pick would almost always choose such a
    /// power. GetDoesContinentNeedToSeedAnyCriticalGuardianPowers treats any power whose no-copy
    /// weight is at least this value as critical.
    /// </summary>
    private const int ABSOLUTELY_MUST_SEED_FREQUENCY = 100000;
    /// <summary>
    /// No-copy seeding weights for the other building powers: 30 for four of the profession
    /// buildings and 5 for every personality building. Both are still well above the base weight of
    /// 1.
    /// </summary>
    private const int STRONG_CHANCE_OF_SEEDING_FREQUENCY = 30;
    private const int MODERATE_CHANCE_OF_SEEDING_FREQUENCY = 5;

    /// <summary>
    /// Shared 256-pixel backdrop that Initialize loads before building the entries. Each power's
    /// icon is drawn inside it at IconOffsetWithinBackdrop.
    /// </summary>
    public static IGameImage imgPowerBackdropImage = null;

    /// <summary>
    /// Collects the OngoingConditionType names that RequestConditionType failed to find, with no
    /// duplicates. Initialize clears it before building the entries, reports everything in it as
    /// one assertion after the build, and then clears it again.
    /// </summary>
    private static readonly List<string> duringInitializeOnly_EnchantPossibilitiesRequestedButNotExisting = new List<string>();
    /// <summary>
    /// This is indexed by the (int) value of GuardianPowerType, from None up to but not including
    /// Length.
    /// </summary>
    public static GuardianPowerTypeData[] Lookup = new GuardianPowerTypeData[(int)GuardianPowerType.Length];
    /// <summary>
    /// Set before any entry is built, so a repeated or re-entrant call to Initialize returns at
    /// once and does not replace Lookup entries that are already built.
    /// </summary>
    private static bool HasInitialized = false;

    public readonly GuardianPowerType Type;
    public readonly string Name;
    public readonly string Description;
    public readonly IGameImage Icon;
    /// <summary>
    /// Stays at zero unless the power has an icon, in which case the constructor centres it in the
    /// backdrop. With iconSize 64 the offset is 128 - 32 = 96 on both axes.
    /// </summary>
    public readonly ZenmevelPoint IconOffsetWithinBackdrop = ZenmevelPoint.ZeroZeroPoint;
    public readonly IGameImage OverlayIcon = null;
    public readonly ZenmevelPoint OverlayIconOffsetWithinIcon = ZenmevelPoint.ZeroZeroPoint;

    /// <summary>
    /// The profession that a resident NPC must have for the power to be usable. It is left null for
    /// None, Length and the deprecated value, because their case in the constructor never assigns
    /// it.
    /// </summary>
    public readonly GuardianPowerProfessionTypeData ProfessionTypeData;
    /// <summary>
    /// Minimum profession tier a matching NPC must reach. For continent-wide buffs it comes from
    /// the adjective in the enum name (Minor 2 up to Potent 5). The same value scales the buff's
    /// magnitude and its shard cost.
    /// </summary>
    public readonly int RequiredProfessionTier;
    public readonly bool RequiresTargetWorldMapCoordinates;
    /// <summary>
    /// Materials the settlement stockpile must hold before the power can be used. The eligibility
    /// helper checks them in list order and stops at the first shortfall. The constructor adds the
    /// type-specific entries first and then appends one consciousness-shard entry sized by offset.
    /// </summary>
    public readonly List<GuardianPowerCostEntry> CostEntries = new List<GuardianPowerCostEntry>();
    public readonly CityStructureType ProducesStructure;
    /// <summary>
    /// When set, the power is refused, and is not seeded, in a settlement that already has
    /// ProducesStructure. Every building power sets it.
    /// </summary>
    public readonly bool CannotBeUsedToProduceDuplicateStructure;
    /// <summary>
    /// The seeding tier must be at least this value before
    /// GetPowerSeedingFrequencyForRegionTypeAndTier returns anything but 0. The default is 1, and
    /// the constructor never changes it.
    /// </summary>
    public readonly int MinimumTierForBeingDropped = 1;
    /// <summary>
    /// Unlock condition on the power itself. Only tier 4 and tier 5 continent-wide buffs set it.
    /// Building powers must leave it None, and the constructor warns the developer if one does not;
    /// their unlock comes from the structure's own type data.
    /// </summary>
    public readonly UnlockConditionType MustBeUnlockedBy = UnlockConditionType.None;
    /// <summary>
    /// Candidate missions for a mission-spawning power. ExecuteTargeted picks one uniformly at
    /// random for each region it spawns into. An empty list makes GetIsEligibleToExecuteTargeted
    /// return the exception result.
    /// </summary>
    public readonly List<MissionType> MaySpawnMissionTypes = new List<MissionType>();
    /// <summary>
    /// When true, a successful targeted use also tries the four neighbouring regions. Each
    /// neighbour passes its own full eligibility check and gets its own random mission.
    /// </summary>
    public bool SpawnsMissionsOnTileAndAllValidAdjacentTiles = false;
    /// <summary>
    /// The location type that ExecuteTargeted creates for PlaceOceanBuoy.
    /// MacrogameLocationTypeData.Lookup is indexed by it.
    /// </summary>
    public MacrogameLocationType CreatesMacrogameLocationType = MacrogameLocationType.None;
    /// <summary>
    /// Allowed target region types. An empty list means any region except the DeepSeaPort type,
    /// which GetIsEligibleToExecuteTargeted rejects for every power.
    /// </summary>
    public readonly List<RegionType> MayOnlyBeTargetedAtRegionTypes = new List<RegionType>();

    /// <summary>
    /// Optional per-region override of the base seeding weight. The first entry whose region type
    /// matches replaces BasePowerSeedingFrequency, and later entries for the same region are
    /// ignored.
    /// </summary>
    private RefPair<RegionType, int>[] PowerSeedingFrequencyByRegionType = null;
    private int BasePowerSeedingFrequency = 1;
    /// <summary>
    /// Seeding weight used when the power is absent from the settlement (no structure, no scroll)
    /// and from every non-secret mission's reward list. A value of -1 turns the override off, and
    /// it replaces the base or per-region weight only when it is 0 or more.
    /// </summary>
    private int PowerSeedingFrequencyIfContinentSettlementHasNoneOfTheseAndDoesNotHaveTheBuildingAndNoOtherMissionHasOneOfThese = -1;
    /// <summary>
    /// Groups powers for seeding. A caller that passes a ForceSeedingCategory other than None gets
    /// weight 0 from powers in any other category.
    /// </summary>
    public GuardianPowerSeedingCategory SeedingCategory = GuardianPowerSeedingCategory.None;

    /// <summary>
    /// Sort keys used only for continent-wide buffs: the category segment of the enum name and the
    /// scaled magnitude. For ContinentWide_ShotSpeedIncrease_Moderate these are "ShotSpeedIncrease"
    /// and 25 * 2 = 50.
    /// </summary>
    public string ForSortingOnly_EnchantCategory = "";
    public int ForSortingOnly_EnchantMagnitude = 0;

    /// <summary>
    /// The condition that ExecuteNonTargeted adds to the continent for 300 world seconds. It stays
    /// None when RequestConditionType finds no matching enum value, and then both the
    /// duplicate-buff check and the add are skipped.
    /// </summary>
    public OngoingConditionType CreatesTemporaryContinentWideEffect = OngoingConditionType.None;

    /// <summary>
    /// Dev-only and not-valid powers both get weight 0 from seeding and are skipped by the
    /// critical-seeding scan. Dev-only powers also never count as unlocked.
    /// </summary>
    public bool IsDevOnlyPower = false;
    public bool IsNotValidPower = false;

    /// <summary>
    /// Fills every field from the enum value in one outer switch, grouped by kind of power. An enum
    /// value with no case throws. After the switch it adds the profession-coloured shard cost,
    /// fills Name and Description from language keys or the structure, loads the icon and centres
    /// it in the backdrop, in that order. The switch has to run first because it decides the flags
    /// and the offset that these later steps read.
    /// </summary>
    public GuardianPowerTypeData(GuardianPowerType Type)
    {
        this.Type = Type;

        // Local switches for the steps after the switch. CreateUsingTextFiles looks up Name and
        // Description from language keys. CreateIconYourself loads GuardianPowerIcons/ followed by
        // TypeAsString. AddingIcon centres whatever Icon ends up set. offset is the number of
        // shards added to the cost, 100 unless a case changes it.
        bool CreateUsingTextFiles = true;
        bool CreateIconYourself = true;
        string TypeAsString = this.Type.ToString();
        bool AddingIcon = true;
        int iconSize = 64;
        int offset = 100;

        switch (this.Type)
        {
            // Placeholder values get no text, no icon and no profession, and they are marked not
            // valid. Because ProfessionTypeData stays null, the shard cost step after the switch
            // is skipped as well.
            case GuardianPowerType.None:
            case GuardianPowerType.DeprecatedDoNotRemove_ExtendContinentLifetime_Minor:
            case GuardianPowerType.Length:
                CreateUsingTextFiles = false;
                CreateIconYourself = false;
                AddingIcon = false;
                IsNotValidPower = true;
                break;
            // Profession buildings: not targeted, one copy per settlement, offset 0 so that no
            // automatic shard cost is added. Each inner case gives its own single cost entry, 10
            // Granite or 200 shards of one colour, and its own no-copy seeding weight. Each loads
            // an icon named after its own type.
            case GuardianPowerType.BuildResidentialAndStorageTower:
            case GuardianPowerType.BuildApothekinesisTower:
            case GuardianPowerType.BuildAquaurgistsWell:
            case GuardianPowerType.BuildCenterForTechnozoologicalism:
            case GuardianPowerType.BuildForgicalArtsWorkshop:
            case GuardianPowerType.BuildLumbermancyFocalStation:
            case GuardianPowerType.BuildStonebinderTriTower:
                RequiresTargetWorldMapCoordinates = false;
                CreateIconYourself = true;
                offset = 0;
                CannotBeUsedToProduceDuplicateStructure = true;
                SeedingCategory = GuardianPowerSeedingCategory.CityBuilding;
                switch (this.Type)
                {
                    case GuardianPowerType.BuildResidentialAndStorageTower:
                        ProfessionTypeData = GuardianPowerProfessionTypeData.Lookup[(int)GuardianPowerProfessionType.Stonebinding];
                        RequiredProfessionTier = 1;
                        CostEntries.Add(GuardianPowerCostEntry.Create(MaterialType.Granite, 10));
                        ProducesStructure = CityStructureType.ResidentialAndStorageTower;
                        // The residential tower costs only 10 Granite and uses the must-seed
                        // weight, so a continent whose settlement lacks both the tower and its
                        // scroll counts as needing a critical power.
                        PowerSeedingFrequencyIfContinentSettlementHasNoneOfTheseAndDoesNotHaveTheBuildingAndNoOtherMissionHasOneOfThese = ABSOLUTELY_MUST_SEED_FREQUENCY;
                        break;
                    case GuardianPowerType.BuildApothekinesisTower:
                        ProfessionTypeData = GuardianPowerProfessionTypeData.Lookup[(int)GuardianPowerProfessionType.Stonebinding];
                        RequiredProfessionTier = 3;
                        CostEntries.Add(GuardianPowerCostEntry.Create(MaterialType.ConsciousnessShardWhite, 200));
                        ProducesStructure = CityStructureType.ApothekinesisTower;
                        PowerSeedingFrequencyIfContinentSettlementHasNoneOfTheseAndDoesNotHaveTheBuildingAndNoOtherMissionHasOneOfThese = STRONG_CHANCE_OF_SEEDING_FREQUENCY;
                        break;
                    case GuardianPowerType.BuildAquaurgistsWell:
                        ProfessionTypeData = GuardianPowerProfessionTypeData.Lookup[(int)GuardianPowerProfessionType.Aquaurgy];
                        RequiredProfessionTier = 3;
                        CostEntries.Add(GuardianPowerCostEntry.Create(MaterialType.ConsciousnessShardBlue, 200));
                        ProducesStructure = CityStructureType.AquaurgistsWell;
                        PowerSeedingFrequencyIfContinentSettlementHasNoneOfTheseAndDoesNotHaveTheBuildingAndNoOtherMissionHasOneOfThese = STRONG_CHANCE_OF_SEEDING_FREQUENCY;
                        break;
                    case GuardianPowerType.BuildCenterForTechnozoologicalism:
                        ProfessionTypeData = GuardianPowerProfessionTypeData.Lookup[(int)GuardianPowerProfessionType.Stonebinding];
                        RequiredProfessionTier = 3;
                        CostEntries.Add(GuardianPowerCostEntry.Create(MaterialType.ConsciousnessShardYellow, 200));
                        ProducesStructure = CityStructureType.CenterForTechnozoologicalism;
                        PowerSeedingFrequencyIfContinentSettlementHasNoneOfTheseAndDoesNotHaveTheBuildingAndNoOtherMissionHasOneOfThese = STRONG_CHANCE_OF_SEEDING_FREQUENCY;
                        break;
                    case GuardianPowerType.BuildForgicalArtsWorkshop:
                        ProfessionTypeData = GuardianPowerProfessionTypeData.Lookup[(int)GuardianPowerProfessionType.Aquaurgy];
                        RequiredProfessionTier = 3;
                        CostEntries.Add(GuardianPowerCostEntry.Create(MaterialType.ConsciousnessShardRed, 200));
                        ProducesStructure = CityStructureType.ForgicalArtsWorkshop;
                        PowerSeedingFrequencyIfContinentSettlementHasNoneOfTheseAndDoesNotHaveTheBuildingAndNoOtherMissionHasOneOfThese = STRONG_CHANCE_OF_SEEDING_FREQUENCY;
                        break;
                    case GuardianPowerType.BuildLumbermancyFocalStation:
                        ProfessionTypeData = GuardianPowerProfessionTypeData.Lookup[(int)GuardianPowerProfessionType.Aquaurgy];
                        RequiredProfessionTier = 2;
                        CostEntries.Add(GuardianPowerCostEntry.Create(MaterialType.ConsciousnessShardGreen, 200));
                        ProducesStructure = CityStructureType.LumbermancyFocalStation;
                        PowerSeedingFrequencyIfContinentSettlementHasNoneOfTheseAndDoesNotHaveTheBuildingAndNoOtherMissionHasOneOfThese = ABSOLUTELY_MUST_SEED_FREQUENCY;
                        break;
                    case GuardianPowerType.BuildStonebinderTriTower:
                        ProfessionTypeData = GuardianPowerProfessionTypeData.Lookup[(int)GuardianPowerProfessionType.Stonebinding];
                        RequiredProfessionTier = 2;
                        CostEntries.Add(GuardianPowerCostEntry.Create(MaterialType.ConsciousnessShardPurple, 200));
                        ProducesStructure = CityStructureType.StonebinderTriTower;
                        PowerSeedingFrequencyIfContinentSettlementHasNoneOfTheseAndDoesNotHaveTheBuildingAndNoOtherMissionHasOneOfThese = ABSOLUTELY_MUST_SEED_FREQUENCY;
                        break;
                }
                break;
            // Personality buildings share one icon and a moderate no-copy weight. Each costs 10
            // CedarLogs and 5 Granite, and because offset stays 100 it also costs 100 shards in
            // its profession's colour. BuildTelescope, for example, ends up with CedarLogs 10,
            // Granite 5 and ConsciousnessShardWhite 100.
            case GuardianPowerType.BuildBankingSkyscraper:
            case GuardianPowerType.BuildDecorativeLighthouse:
            case GuardianPowerType.BuildTownBell:
            case GuardianPowerType.BuildAncientGate:
            case GuardianPowerType.BuildCityHall:
            case GuardianPowerType.BuildTelescope:
            case GuardianPowerType.BuildUnfinishedBridge:
            case GuardianPowerType.BuildSmallPagoda:
            case GuardianPowerType.BuildChateau:
            case GuardianPowerType.BuildAcidWaterDerrick:
            case GuardianPowerType.BuildMedievalStyleRaisedPersonalLodgings:
            case GuardianPowerType.BuildTimeOfMagicStylePersonalLodgings:
            case GuardianPowerType.BuildLargePagoda:
            case GuardianPowerType.BuildDesertGate:
            case GuardianPowerType.BuildSkelebotWatchtower:
            case GuardianPowerType.BuildContemporaryOffices:
            case GuardianPowerType.BuildCoastalCafe:
            case GuardianPowerType.BuildCastle:
            case GuardianPowerType.BuildTimeOfMagicFocalTower:
            case GuardianPowerType.BuildAbandonedSkelebotFactory:
            case GuardianPowerType.BuildSkyscraperWalledGarden:
            case GuardianPowerType.BuildAncientDesertTower:
            case GuardianPowerType.BuildContemporaryWatchtower:
            case GuardianPowerType.BuildContemporaryWarehouseWatchtowerCombo:
            case GuardianPowerType.BuildMedievalBellTower:
            case GuardianPowerType.BuildAncientMausoleum:
            case GuardianPowerType.BuildStratosphericCitadel:
            case GuardianPowerType.BuildGroundedSchooner:
            case GuardianPowerType.BuildAncientWoodScaffold:
            case GuardianPowerType.BuildGroundedShip:
                RequiresTargetWorldMapCoordinates = false;
                CreateIconYourself = false;
                // CreateIconYourself is false in this group, so this shared icon is not replaced
                // by a per-type load after the switch.
                Icon = Game.Instance.LoadImage("GuardianPowerIcons/BuildPersonalityBuilding", 64, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false);
                CannotBeUsedToProduceDuplicateStructure = true;
                PowerSeedingFrequencyIfContinentSettlementHasNoneOfTheseAndDoesNotHaveTheBuildingAndNoOtherMissionHasOneOfThese = MODERATE_CHANCE_OF_SEEDING_FREQUENCY;
                SeedingCategory = GuardianPowerSeedingCategory.CityBuilding;
                switch (this.Type)
                {
                    case GuardianPowerType.BuildBankingSkyscraper:
                        ProfessionTypeData = GuardianPowerProfessionTypeData.Lookup[(int)GuardianPowerProfessionType.Technozoology];
                        RequiredProfessionTier = 3;
                        CostEntries.Add(GuardianPowerCostEntry.Create(MaterialType.CedarLogs, 10));
                        CostEntries.Add(GuardianPowerCostEntry.Create(MaterialType.Granite, 5));
                        ProducesStructure = CityStructureType.BankingSkyscraper;
                        break;
                    case GuardianPowerType.BuildDecorativeLighthouse:
                        ProfessionTypeData = GuardianPowerProfessionTypeData.Lookup[(int)GuardianPowerProfessionType.Aquaurgy];
                        RequiredProfessionTier = 3;
                        CostEntries.Add(GuardianPowerCostEntry.Create(MaterialType.CedarLogs, 10));
                        CostEntries.Add(GuardianPowerCostEntry.Create(MaterialType.Granite, 5));
                        ProducesStructure = CityStructureType.DecorativeLighthouse;
                        break;
                    case GuardianPowerType.BuildTownBell:
                        ProfessionTypeData = GuardianPowerProfessionTypeData.Lookup[(int)GuardianPowerProfessionType.Technozoology];
                        RequiredProfessionTier = 3;
                        CostEntries.Add(GuardianPowerCostEntry.Create(MaterialType.CedarLogs, 10));
                        CostEntries.Add(GuardianPowerCostEntry.Create(MaterialType.Granite, 5));
                        ProducesStructure = CityStructureType.TownBell;
                        break;
                    case GuardianPowerType.BuildAncientGate:
                        ProfessionTypeData = GuardianPowerProfessionTypeData.Lookup[(int)GuardianPowerProfessionType.Aquaurgy];
                        RequiredProfessionTier = 3;
                        CostEntries.Add(GuardianPowerCostEntry.Create(MaterialType.CedarLogs, 10));
                        CostEntries.Add(GuardianPowerCostEntry.Create(MaterialType.Granite, 5));
                        ProducesStructure = CityStructureType.AncientGate;
                        break;
                    case GuardianPowerType.BuildCityHall:
                        ProfessionTypeData = GuardianPowerProfessionTypeData.Lookup[(int)GuardianPowerProfessionType.Aquaurgy];
                        RequiredProfessionTier = 3;
                        CostEntries.Add(GuardianPowerCostEntry.Create(MaterialType.CedarLogs, 10));
                        CostEntries.Add(GuardianPowerCostEntry.Create(MaterialType.Granite, 5));
                        ProducesStructure = CityStructureType.CityHall;
                        break;
                    case GuardianPowerType.BuildTelescope:
                        ProfessionTypeData = GuardianPowerProfessionTypeData.Lookup[(int)GuardianPowerProfessionType.Apothekinesis];
                        RequiredProfessionTier = 3;
                        CostEntries.Add(GuardianPowerCostEntry.Create(MaterialType.CedarLogs, 10));
                        CostEntries.Add(GuardianPowerCostEntry.Create(MaterialType.Granite, 5));
                        ProducesStructure = CityStructureType.Telescope;
                        break;
                    case GuardianPowerType.BuildUnfinishedBridge:
                        ProfessionTypeData = GuardianPowerProfessionTypeData.Lookup[(int)GuardianPowerProfessionType.Aquaurgy];
                        RequiredProfessionTier = 3;
                        CostEntries.Add(GuardianPowerCostEntry.Create(MaterialType.CedarLogs, 10));
                        CostEntries.Add(GuardianPowerCostEntry.Create(MaterialType.Granite, 5));
                        ProducesStructure = CityStructureType.UnfinishedBridge;
                        break;
                    case GuardianPowerType.BuildSmallPagoda:
                        ProfessionTypeData = GuardianPowerProfessionTypeData.Lookup[(int)GuardianPowerProfessionType.Stonebinding];
                        RequiredProfessionTier = 3;
                        CostEntries.Add(GuardianPowerCostEntry.Create(MaterialType.CedarLogs, 10));
                        CostEntries.Add(GuardianPowerCostEntry.Create(MaterialType.Granite, 5));
                        ProducesStructure = CityStructureType.SmallPagoda;
                        break;
                    case GuardianPowerType.BuildChateau:
                        ProfessionTypeData = GuardianPowerProfessionTypeData.Lookup[(int)GuardianPowerProfessionType.Aquaurgy];
                        RequiredProfessionTier = 3;
                        CostEntries.Add(GuardianPowerCostEntry.Create(MaterialType.CedarLogs, 10));
                        CostEntries.Add(GuardianPowerCostEntry.Create(MaterialType.Granite, 5));
                        ProducesStructure = CityStructureType.Chateau;
                        break;
                    case GuardianPowerType.BuildAcidWaterDerrick:
                        ProfessionTypeData = GuardianPowerProfessionTypeData.Lookup[(int)GuardianPowerProfessionType.Lumbermancy];
                        RequiredProfessionTier = 3;
                        CostEntries.Add(GuardianPowerCostEntry.Create(MaterialType.CedarLogs, 10));
                        CostEntries.Add(GuardianPowerCostEntry.Create(MaterialType.Granite, 5));
                        ProducesStructure = CityStructureType.AcidWaterDerrick;
                        break;
                    case GuardianPowerType.BuildMedievalStyleRaisedPersonalLodgings:
                        ProfessionTypeData = GuardianPowerProfessionTypeData.Lookup[(int)GuardianPowerProfessionType.Stonebinding];
                        RequiredProfessionTier = 3;
                        CostEntries.Add(GuardianPowerCostEntry.Create(MaterialType.CedarLogs, 10));
                        CostEntries.Add(GuardianPowerCostEntry.Create(MaterialType.Granite, 5));
                        ProducesStructure = CityStructureType.MedievalStyleRaisedPersonalLodgings;
                        break;
                    case GuardianPowerType.BuildTimeOfMagicStylePersonalLodgings:
                        ProfessionTypeData = GuardianPowerProfessionTypeData.Lookup[(int)GuardianPowerProfessionType.Apothekinesis];
                        RequiredProfessionTier = 3;
                        CostEntries.Add(GuardianPowerCostEntry.Create(MaterialType.CedarLogs, 10));
                        CostEntries.Add(GuardianPowerCostEntry.Create(MaterialType.Granite, 5));
                        ProducesStructure = CityStructureType.TimeOfMagicStylePersonalLodgings;
                        break;
                    case GuardianPowerType.BuildLargePagoda:
                        ProfessionTypeData = GuardianPowerProfessionTypeData.Lookup[(int)GuardianPowerProfessionType.Aquaurgy];
                        RequiredProfessionTier = 3;
                        CostEntries.Add(GuardianPowerCostEntry.Create(MaterialType.CedarLogs, 10));
                        CostEntries.Add(GuardianPowerCostEntry.Create(MaterialType.Granite, 5));
                        ProducesStructure = CityStructureType.LargePagoda;
                        break;
                    case GuardianPowerType.BuildDesertGate:
                        ProfessionTypeData = GuardianPowerProfessionTypeData.Lookup[(int)GuardianPowerProfessionType.Aquaurgy];
                        RequiredProfessionTier = 3;
                        CostEntries.Add(GuardianPowerCostEntry.Create(MaterialType.CedarLogs, 10));
                        CostEntries.Add(GuardianPowerCostEntry.Create(MaterialType.Granite, 5));
                        ProducesStructure = CityStructureType.DesertGate;
                        break;
                    case GuardianPowerType.BuildSkelebotWatchtower:
                        ProfessionTypeData = GuardianPowerProfessionTypeData.Lookup[(int)GuardianPowerProfessionType.ForgicalArts];
                        RequiredProfessionTier = 3;
                        CostEntries.Add(GuardianPowerCostEntry.Create(MaterialType.CedarLogs, 10));
                        CostEntries.Add(GuardianPowerCostEntry.Create(MaterialType.Granite, 5));
                        ProducesStructure = CityStructureType.SkelebotWatchtower;
                        break;
                    case GuardianPowerType.BuildContemporaryOffices:
                        ProfessionTypeData = GuardianPowerProfessionTypeData.Lookup[(int)GuardianPowerProfessionType.Aquaurgy];
                        RequiredProfessionTier = 3;
                        CostEntries.Add(GuardianPowerCostEntry.Create(MaterialType.CedarLogs, 10));
                        CostEntries.Add(GuardianPowerCostEntry.Create(MaterialType.Granite, 5));
                        ProducesStructure = CityStructureType.ContemporaryOffices;
                        break;
                    case GuardianPowerType.BuildCoastalCafe:
                        ProfessionTypeData = GuardianPowerProfessionTypeData.Lookup[(int)GuardianPowerProfessionType.Lumbermancy];
                        RequiredProfessionTier = 3;
                        CostEntries.Add(GuardianPowerCostEntry.Create(MaterialType.CedarLogs, 10));
                        CostEntries.Add(GuardianPowerCostEntry.Create(MaterialType.Granite, 5));
                        ProducesStructure = CityStructureType.CoastalCafe;
                        break;
                    case GuardianPowerType.BuildCastle:
                        ProfessionTypeData = GuardianPowerProfessionTypeData.Lookup[(int)GuardianPowerProfessionType.Aquaurgy];
                        RequiredProfessionTier = 3;
                        CostEntries.Add(GuardianPowerCostEntry.Create(MaterialType.CedarLogs, 10));
                        CostEntries.Add(GuardianPowerCostEntry.Create(MaterialType.Granite, 5));
                        ProducesStructure = CityStructureType.Castle;
                        break;
                    case GuardianPowerType.BuildTimeOfMagicFocalTower:
                        ProfessionTypeData = GuardianPowerProfessionTypeData.Lookup[(int)GuardianPowerProfessionType.Apothekinesis];
                        RequiredProfessionTier = 3;
                        CostEntries.Add(GuardianPowerCostEntry.Create(MaterialType.CedarLogs, 10));
                        CostEntries.Add(GuardianPowerCostEntry.Create(MaterialType.Granite, 5));
                        ProducesStructure = CityStructureType.TimeOfMagicFocalTower;
                        break;
                    case GuardianPowerType.BuildAbandonedSkelebotFactory:
                        ProfessionTypeData = GuardianPowerProfessionTypeData.Lookup[(int)GuardianPowerProfessionType.ForgicalArts];
                        RequiredProfessionTier = 3;
                        CostEntries.Add(GuardianPowerCostEntry.Create(MaterialType.CedarLogs, 10));
                        CostEntries.Add(GuardianPowerCostEntry.Create(MaterialType.Granite, 5));
                        ProducesStructure = CityStructureType.AbandonedSkelebotFactory;
                        break;
                    case GuardianPowerType.BuildSkyscraperWalledGarden:
                        ProfessionTypeData = GuardianPowerProfessionTypeData.Lookup[(int)GuardianPowerProfessionType.Technozoology];
                        RequiredProfessionTier = 3;
                        CostEntries.Add(GuardianPowerCostEntry.Create(MaterialType.CedarLogs, 10));
                        CostEntries.Add(GuardianPowerCostEntry.Create(MaterialType.Granite, 5));
                        ProducesStructure = CityStructureType.SkyscraperWalledGarden;
                        break;
                    case GuardianPowerType.BuildAncientDesertTower:
                        ProfessionTypeData = GuardianPowerProfessionTypeData.Lookup[(int)GuardianPowerProfessionType.Aquaurgy];
                        RequiredProfessionTier = 3;
                        CostEntries.Add(GuardianPowerCostEntry.Create(MaterialType.CedarLogs, 10));
                        CostEntries.Add(GuardianPowerCostEntry.Create(MaterialType.Granite, 5));
                        ProducesStructure = CityStructureType.AncientDesertTower;
                        break;
                    case GuardianPowerType.BuildContemporaryWatchtower:
                        ProfessionTypeData = GuardianPowerProfessionTypeData.Lookup[(int)GuardianPowerProfessionType.Technozoology];
                        RequiredProfessionTier = 3;
                        CostEntries.Add(GuardianPowerCostEntry.Create(MaterialType.CedarLogs, 10));
                        CostEntries.Add(GuardianPowerCostEntry.Create(MaterialType.Granite, 5));
                        ProducesStructure = CityStructureType.ContemporaryWatchtower;
                        break;
                    case GuardianPowerType.BuildContemporaryWarehouseWatchtowerCombo:
                        ProfessionTypeData = GuardianPowerProfessionTypeData.Lookup[(int)GuardianPowerProfessionType.Technozoology];
                        RequiredProfessionTier = 3;
                        CostEntries.Add(GuardianPowerCostEntry.Create(MaterialType.CedarLogs, 10));
                        CostEntries.Add(GuardianPowerCostEntry.Create(MaterialType.Granite, 5));
                        ProducesStructure = CityStructureType.ContemporaryWarehouseWatchtowerCombo;
                        break;
                    case GuardianPowerType.BuildMedievalBellTower:
                        ProfessionTypeData = GuardianPowerProfessionTypeData.Lookup[(int)GuardianPowerProfessionType.Technozoology];
                        RequiredProfessionTier = 3;
                        CostEntries.Add(GuardianPowerCostEntry.Create(MaterialType.CedarLogs, 10));
                        CostEntries.Add(GuardianPowerCostEntry.Create(MaterialType.Granite, 5));
                        ProducesStructure = CityStructureType.MedievalBellTower;
                        break;
                    case GuardianPowerType.BuildAncientMausoleum:
                        ProfessionTypeData = GuardianPowerProfessionTypeData.Lookup[(int)GuardianPowerProfessionType.Aquaurgy];
                        RequiredProfessionTier = 3;
                        CostEntries.Add(GuardianPowerCostEntry.Create(MaterialType.CedarLogs, 10));
                        CostEntries.Add(GuardianPowerCostEntry.Create(MaterialType.Granite, 5));
                        ProducesStructure = CityStructureType.AncientMausoleum;
                        break;
                    case GuardianPowerType.BuildStratosphericCitadel:
                        ProfessionTypeData = GuardianPowerProfessionTypeData.Lookup[(int)GuardianPowerProfessionType.Apothekinesis];
                        RequiredProfessionTier = 3;
                        CostEntries.Add(GuardianPowerCostEntry.Create(MaterialType.CedarLogs, 10));
                        CostEntries.Add(GuardianPowerCostEntry.Create(MaterialType.Granite, 5));
                        ProducesStructure = CityStructureType.StratosphericCitadel;
                        break;
                    case GuardianPowerType.BuildGroundedSchooner:
                        ProfessionTypeData = GuardianPowerProfessionTypeData.Lookup[(int)GuardianPowerProfessionType.Lumbermancy];
                        RequiredProfessionTier = 3;
                        CostEntries.Add(GuardianPowerCostEntry.Create(MaterialType.CedarLogs, 10));
                        CostEntries.Add(GuardianPowerCostEntry.Create(MaterialType.Granite, 5));
                        ProducesStructure = CityStructureType.GroundedSchooner;
                        break;
                    case GuardianPowerType.BuildAncientWoodScaffold:
                        ProfessionTypeData = GuardianPowerProfessionTypeData.Lookup[(int)GuardianPowerProfessionType.Stonebinding];
                        RequiredProfessionTier = 3;
                        CostEntries.Add(GuardianPowerCostEntry.Create(MaterialType.CedarLogs, 10));
                        CostEntries.Add(GuardianPowerCostEntry.Create(MaterialType.Granite, 5));
                        ProducesStructure = CityStructureType.AncientWoodScaffold;
                        break;
                    case GuardianPowerType.BuildGroundedShip:
                        ProfessionTypeData = GuardianPowerProfessionTypeData.Lookup[(int)GuardianPowerProfessionType.Lumbermancy];
                        RequiredProfessionTier = 3;
                        CostEntries.Add(GuardianPowerCostEntry.Create(MaterialType.CedarLogs, 10));
                        CostEntries.Add(GuardianPowerCostEntry.Create(MaterialType.Granite, 5));
                        ProducesStructure = CityStructureType.GroundedShip;
                        break;
                }
                break;
            // Strategic powers need world-map coordinates and go through the targeted eligibility
            // and execute methods. Offset stays 100 here, so each one also costs 100 shards in its
            // profession's colour.
            case GuardianPowerType.CreateStableTranquilPocket:
            case GuardianPowerType.ScanForResources:
            case GuardianPowerType.ScanForSurvivors:
            case GuardianPowerType.OpenPortalToIcePiratePatrolShip:
            case GuardianPowerType.DevOnly_SpawnMission_StealthAssassination:
            case GuardianPowerType.DevOnly_SpawnMission_BossTower:
            case GuardianPowerType.DevOnly_SpawnMission_Battleground:
            case GuardianPowerType.DevOnly_SpawnMission_BossGang:
            case GuardianPowerType.DevOnly_SpawnMission_LavaEscape:
            case GuardianPowerType.DevOnly_SpawnMission_UmbraVortex:
            case GuardianPowerType.DevOnly_SpawnMission_SurfaceSupplyDepotMeteorStormMission:
            case GuardianPowerType.DevOnly_SpawnMission_FixTheAnachronisms:
            case GuardianPowerType.DevOnly_SpawnMission_JourneyToPerfection:
            case GuardianPowerType.DevOnly_SpawnMission_ScoutEscape:
            case GuardianPowerType.DevOnly_SpawnMission_DraconiteDunk:
                RequiresTargetWorldMapCoordinates = true;
                SeedingCategory = GuardianPowerSeedingCategory.Strategic;
                switch (this.Type)
                {
                    case GuardianPowerType.CreateStableTranquilPocket:
                        ProfessionTypeData = GuardianPowerProfessionTypeData.Lookup[(int)GuardianPowerProfessionType.Lumbermancy];
                        RequiredProfessionTier = 3;
                        MaySpawnMissionTypes.Add(MissionType.BuildWindShelter);
                        break;
                    case GuardianPowerType.ScanForResources:
                        ProfessionTypeData = GuardianPowerProfessionTypeData.Lookup[(int)GuardianPowerProfessionType.Technozoology];
                        RequiredProfessionTier = 3;
                        // Index 0 is skipped. Every other mission type that can seed randomly on
                        // the world map becomes a candidate, so the list grows whenever such a
                        // mission type is added.
                        for (int i = 1; i < MissionTypeData.Lookup.Length; i++)
                        {
                            MissionTypeData data = MissionTypeData.Lookup[i];
                            if (data.CanSeedRandomlyOnWorldMap)
                                MaySpawnMissionTypes.Add(data.Type);
                        }
                        SpawnsMissionsOnTileAndAllValidAdjacentTiles = true;
                        break;
                    case GuardianPowerType.DevOnly_SpawnMission_StealthAssassination:
                    case GuardianPowerType.DevOnly_SpawnMission_BossTower:
                    case GuardianPowerType.DevOnly_SpawnMission_Battleground:
                    case GuardianPowerType.DevOnly_SpawnMission_BossGang:
                    case GuardianPowerType.DevOnly_SpawnMission_LavaEscape:
                    case GuardianPowerType.DevOnly_SpawnMission_UmbraVortex:
                    case GuardianPowerType.DevOnly_SpawnMission_SurfaceSupplyDepotMeteorStormMission:
                    case GuardianPowerType.DevOnly_SpawnMission_FixTheAnachronisms:
                    case GuardianPowerType.DevOnly_SpawnMission_JourneyToPerfection:
                    case GuardianPowerType.DevOnly_SpawnMission_ScoutEscape:
                    case GuardianPowerType.DevOnly_SpawnMission_DraconiteDunk:
                        IsDevOnlyPower = true;
                        // Dev-only spawners reuse the ScanForResources icon through TypeAsString,
                        // which feeds the icon path after the switch, and they need only a tier-1
                        // Stonebinding NPC.
                        TypeAsString = GuardianPowerType.ScanForResources.ToString();
                        ProfessionTypeData = GuardianPowerProfessionTypeData.Lookup[(int)GuardianPowerProfessionType.Stonebinding];
                        RequiredProfessionTier = 1;
                        // The third underscore segment is matched as a substring against every
                        // mission type name. For DevOnly_SpawnMission_LavaEscape the search text
                        // is "LavaEscape", and each mission whose name contains it is added. If
                        // nothing matches, the list stays empty and the targeted eligibility check
                        // returns the exception result.
                        string[] bits = this.Type.ToString().Split('_'); //format is DevOnly_SpawnMission_CoolThing
                        if (bits.Length >= 3)
                        {
                            string search = bits[2];
                            for (int i = 1; i < MissionTypeData.Lookup.Length; i++)
                            {
                                MissionTypeData data = MissionTypeData.Lookup[i];
                                if (data.Type.ToString().Contains(search))
                                    MaySpawnMissionTypes.Add(data.Type);
                            }
                        }
                        break;
                    case GuardianPowerType.ScanForSurvivors:
                        ProfessionTypeData = GuardianPowerProfessionTypeData.Lookup[(int)GuardianPowerProfessionType.Apothekinesis];
                        RequiredProfessionTier = 3;
                        MaySpawnMissionTypes.Add(MissionType.RescueNPCInterior);
                        MaySpawnMissionTypes.Add(MissionType.RescueNPCUnderground);
                        SpawnsMissionsOnTileAndAllValidAdjacentTiles = true;
                        break;
                    case GuardianPowerType.OpenPortalToIcePiratePatrolShip:
                        ProfessionTypeData = GuardianPowerProfessionTypeData.Lookup[(int)GuardianPowerProfessionType.ForgicalArts];
                        RequiredProfessionTier = 3;
                        MaySpawnMissionTypes.Add(MissionType.SabotageIcePiratePatrolShip);
                        // Marked not valid, which gives it seeding weight 0 and keeps it out of
                        // the critical-seeding scan, although its mission list and cost are still
                        // filled.
                        IsNotValidPower = true;
                        break;
                }
                break;
            // Creates an OceanBuoy location and can target only Ocean regions.
            // GetIsEligibleToExecuteTargeted also refuses any region that already has a macrogame
            // location.
            case GuardianPowerType.PlaceOceanBuoy:
                RequiresTargetWorldMapCoordinates = true;
                SeedingCategory = GuardianPowerSeedingCategory.Strategic;
                switch (this.Type)
                {
                    case GuardianPowerType.PlaceOceanBuoy:
                        ProfessionTypeData = GuardianPowerProfessionTypeData.Lookup[(int)GuardianPowerProfessionType.Lumbermancy];
                        RequiredProfessionTier = 3;
                        CreatesMacrogameLocationType = MacrogameLocationType.OceanBuoy;
                        MayOnlyBeTargetedAtRegionTypes.Add(RegionType.Ocean);
                        break;
                }
                break;
            // Continent-wide buffs are named ContinentWide_<Category>_<Adjective>. Splitting on
            // '_' gives the category in bits[1] and the strength word in bits[2], and these drive
            // the tier, profession, magnitude, icon and text. Every enum name listed here has
            // exactly three segments, so both indexes exist.
            case GuardianPowerType.ContinentWide_JumpIncrease_Minor:
            case GuardianPowerType.ContinentWide_JumpIncrease_Moderate:
            case GuardianPowerType.ContinentWide_JumpIncrease_Major:
            case GuardianPowerType.ContinentWide_JumpIncrease_Potent:
            case GuardianPowerType.ContinentWide_MovementSpeedIncrease_Minor:
            case GuardianPowerType.ContinentWide_MovementSpeedIncrease_Moderate:
            case GuardianPowerType.ContinentWide_MovementSpeedIncrease_Major:
            case GuardianPowerType.ContinentWide_MovementSpeedIncrease_Potent:
            case GuardianPowerType.ContinentWide_OutgoingDamageIncrease_Minor:
            case GuardianPowerType.ContinentWide_OutgoingDamageIncrease_Moderate:
            case GuardianPowerType.ContinentWide_OutgoingDamageIncrease_Major:
            case GuardianPowerType.ContinentWide_OutgoingDamageIncrease_Potent:
            case GuardianPowerType.ContinentWide_ManaCostReduction_Minor:
            case GuardianPowerType.ContinentWide_ManaCostReduction_Moderate:
            case GuardianPowerType.ContinentWide_ManaCostReduction_Major:
            case GuardianPowerType.ContinentWide_ManaCostReduction_Potent:
            case GuardianPowerType.ContinentWide_ShotSpeedIncrease_Minor:
            case GuardianPowerType.ContinentWide_ShotSpeedIncrease_Moderate:
            case GuardianPowerType.ContinentWide_ShotSpeedIncrease_Major:
            case GuardianPowerType.ContinentWide_ShotSpeedIncrease_Potent:
            case GuardianPowerType.ContinentWide_CooldownReduction_Minor:
            case GuardianPowerType.ContinentWide_CooldownReduction_Moderate:
            case GuardianPowerType.ContinentWide_CooldownReduction_Major:
            case GuardianPowerType.ContinentWide_CooldownReduction_Potent:
            case GuardianPowerType.ContinentWide_IncomingDamageReduction_Minor:
            case GuardianPowerType.ContinentWide_IncomingDamageReduction_Moderate:
            case GuardianPowerType.ContinentWide_IncomingDamageReduction_Major:
            case GuardianPowerType.ContinentWide_IncomingDamageReduction_Potent:
            case GuardianPowerType.ContinentWide_RedFireOutgoingDamageIncrease_Minor:
            case GuardianPowerType.ContinentWide_RedFireOutgoingDamageIncrease_Moderate:
            case GuardianPowerType.ContinentWide_RedFireOutgoingDamageIncrease_Major:
            case GuardianPowerType.ContinentWide_RedFireOutgoingDamageIncrease_Potent:
            case GuardianPowerType.ContinentWide_GreenEarthOutgoingDamageIncrease_Minor:
            case GuardianPowerType.ContinentWide_GreenEarthOutgoingDamageIncrease_Moderate:
            case GuardianPowerType.ContinentWide_GreenEarthOutgoingDamageIncrease_Major:
            case GuardianPowerType.ContinentWide_GreenEarthOutgoingDamageIncrease_Potent:
            case GuardianPowerType.ContinentWide_BlueWaterOutgoingDamageIncrease_Minor:
            case GuardianPowerType.ContinentWide_BlueWaterOutgoingDamageIncrease_Moderate:
            case GuardianPowerType.ContinentWide_BlueWaterOutgoingDamageIncrease_Major:
            case GuardianPowerType.ContinentWide_BlueWaterOutgoingDamageIncrease_Potent:
            case GuardianPowerType.ContinentWide_YellowAirOutgoingDamageIncrease_Minor:
            case GuardianPowerType.ContinentWide_YellowAirOutgoingDamageIncrease_Moderate:
            case GuardianPowerType.ContinentWide_YellowAirOutgoingDamageIncrease_Major:
            case GuardianPowerType.ContinentWide_YellowAirOutgoingDamageIncrease_Potent:
            case GuardianPowerType.ContinentWide_WhiteLightOutgoingDamageIncrease_Minor:
            case GuardianPowerType.ContinentWide_WhiteLightOutgoingDamageIncrease_Moderate:
            case GuardianPowerType.ContinentWide_WhiteLightOutgoingDamageIncrease_Major:
            case GuardianPowerType.ContinentWide_WhiteLightOutgoingDamageIncrease_Potent:
            case GuardianPowerType.ContinentWide_PurpleEntropyOutgoingDamageIncrease_Minor:
            case GuardianPowerType.ContinentWide_PurpleEntropyOutgoingDamageIncrease_Moderate:
            case GuardianPowerType.ContinentWide_PurpleEntropyOutgoingDamageIncrease_Major:
            case GuardianPowerType.ContinentWide_PurpleEntropyOutgoingDamageIncrease_Potent:
                RequiresTargetWorldMapCoordinates = false;
                SeedingCategory = GuardianPowerSeedingCategory.TemporaryContinentWideBuff;
                {
                    string typeAsString = this.Type.ToString();
                    string[] bits = typeAsString.Split('_');
                    // The strength word maps to the required tier: Minor 2, Moderate 3, Major 4,
                    // Potent 5. Any other word would leave the tier at 0.
                    switch (bits[2])
                    {
                        case "Minor":
                            RequiredProfessionTier = 2;
                            break;
                        case "Moderate":
                            RequiredProfessionTier = 3;
                            break;
                        case "Major":
                            RequiredProfessionTier = 4;
                            break;
                        case "Potent":
                            RequiredProfessionTier = 5;
                            break;
                    }
                    GuardianPowerProfessionType profType = GuardianPowerProfessionType.None;
                    int mag = 0;
                    InventoryItemType typeToResemble = InventoryItemType.None;
                    // The category picks the profession, the magnitude gained per tier step and
                    // the enchant item whose icon is borrowed. A category with no case here would
                    // keep profession None and magnitude 0.
                    switch ( bits[1] )
                    {
                        case "JumpIncrease":
                            profType = GuardianPowerProfessionType.Apothekinesis;
                            mag = 20;
                            typeToResemble = InventoryItemType.JumpIncreasingEnchant;
                            break;
                        case "MovementSpeedIncrease":
                            profType = GuardianPowerProfessionType.Apothekinesis;
                            mag = 20;
                            typeToResemble = InventoryItemType.MovementIncreasingEnchant;
                            break;
                        case "OutgoingDamageIncrease":
                            profType = GuardianPowerProfessionType.ForgicalArts;
                            mag = 10;
                            typeToResemble = InventoryItemType.OutgoingDamageIncreasingEnchant;
                            break;
                        case "ManaCostReduction":
                            profType = GuardianPowerProfessionType.Aquaurgy;
                            mag = 15;
                            typeToResemble = InventoryItemType.ManaCostReducingEnchant;
                            break;
                        case "ShotSpeedIncrease":
                            profType = GuardianPowerProfessionType.Technozoology;
                            mag = 25;
                            typeToResemble = InventoryItemType.ShotSpeedIncreasingEnchant;
                            break;
                        case "CooldownReduction":
                            profType = GuardianPowerProfessionType.Technozoology;
                            mag = 10;
                            typeToResemble = InventoryItemType.CooldownDecreasingEnchant;
                            break;
                        case "IncomingDamageReduction":
                            profType = GuardianPowerProfessionType.Stonebinding;
                            mag = 10;
                            typeToResemble = InventoryItemType.IncomingDamageDecreasingEnchant;
                            break;
                        case "RedFireOutgoingDamageIncrease":
                            profType = GuardianPowerProfessionType.ForgicalArts;
                            mag = 20;
                            typeToResemble = InventoryItemType.OutgoingRedFireDamageIncreasingEnchant;
                            break;
                        case "GreenEarthOutgoingDamageIncrease":
                            profType = GuardianPowerProfessionType.Lumbermancy;
                            mag = 20;
                            typeToResemble = InventoryItemType.OutgoingGreenEarthDamageIncreasingEnchant;
                            break;
                        case "BlueWaterOutgoingDamageIncrease":
                            profType = GuardianPowerProfessionType.Aquaurgy;
                            mag = 20;
                            typeToResemble = InventoryItemType.OutgoingBlueWaterDamageIncreasingEnchant;
                            break;
                        case "YellowAirOutgoingDamageIncrease":
                            profType = GuardianPowerProfessionType.Technozoology;
                            mag = 20;
                            typeToResemble = InventoryItemType.OutgoingYellowAirDamageIncreasingEnchant;
                            break;
                        case "WhiteLightOutgoingDamageIncrease":
                            profType = GuardianPowerProfessionType.Apothekinesis;
                            mag = 20;
                            typeToResemble = InventoryItemType.OutgoingWhiteLightDamageIncreasingEnchant;
                            break;
                        case "PurpleEntropyOutgoingDamageIncrease":
                            profType = GuardianPowerProfessionType.Stonebinding;
                            mag = 20;
                            typeToResemble = InventoryItemType.OutgoingPurpleEntropyDamageIncreasingEnchant;
                            break;
                    }
                    ProfessionTypeData = GuardianPowerProfessionTypeData.Lookup[(int)profType];
                    // The magnitude scales by the number of tier steps above 1.
                    // OutgoingDamageIncrease_Major gives 10 * (4 - 1) = 30, so
                    // RequestConditionType looks for "OutgoingDamageIncrease_Continent_30".
                    // JumpIncrease_Minor gives 20 * 1 = 20.
                    mag = ( mag ) * ( RequiredProfessionTier - 1 );
                    CreatesTemporaryContinentWideEffect = RequestConditionType(bits[1], mag);
                    // The shard cost doubles with each tier: 10, 20, 40 and then 80 shards.
                    // ManaCostReduction_Moderate, at tier 3 with Aquaurgy, therefore costs 20 blue
                    // shards.
                    switch ( RequiredProfessionTier )
                    {
                        case 2:
                            offset = 10;
                            break;
                        case 3:
                            offset = 20;
                            break;
                        case 4:
                            offset = 40;
                            break;
                        case 5:
                            offset = 80;
                            break;
                    }
                    // Every tier 4 or tier 5 buff must either name an unlock condition or be
                    // marked not valid. Any type that falls to the default branch is marked not
                    // valid and reported as an in-game message, so a new strong buff needs an
                    // entry in this switch.
                    switch ( RequiredProfessionTier )
                    {
                        case 4:
                        case 5:
                            switch ( this.Type )
                            {
                                case GuardianPowerType.ContinentWide_JumpIncrease_Major:
                                    MustBeUnlockedBy = UnlockConditionType.KillEnemy_Utahraptor_100;
                                    break;
                                case GuardianPowerType.ContinentWide_JumpIncrease_Potent:
                                    MustBeUnlockedBy = UnlockConditionType.KillEnemy_Utahraptor_500;
                                    break;
                                case GuardianPowerType.ContinentWide_MovementSpeedIncrease_Major:
                                    MustBeUnlockedBy = UnlockConditionType.ReachDepthInRegionType_DeciduousForest_4;
                                    break;
                                case GuardianPowerType.ContinentWide_MovementSpeedIncrease_Potent:
                                    MustBeUnlockedBy = UnlockConditionType.ReachDepthInRegionType_DeciduousForest_6;
                                    break;
                                case GuardianPowerType.ContinentWide_OutgoingDamageIncrease_Major:
                                    MustBeUnlockedBy = UnlockConditionType.KillEnemy_WillOTheWisp_100;
                                    break;
                                case GuardianPowerType.ContinentWide_OutgoingDamageIncrease_Potent:
                                    MustBeUnlockedBy = UnlockConditionType.KillEnemy_WillOTheWisp_500;
                                    break;
                                case GuardianPowerType.ContinentWide_ManaCostReduction_Major:
                                    IsNotValidPower = true;
                                    break;
                                case GuardianPowerType.ContinentWide_ManaCostReduction_Potent:
                                    IsNotValidPower = true;
                                    break;
                                case GuardianPowerType.ContinentWide_ShotSpeedIncrease_Major:
                                    IsNotValidPower = true;
                                    break;
                                case GuardianPowerType.ContinentWide_ShotSpeedIncrease_Potent:
                                    IsNotValidPower = true;
                                    break;
                                case GuardianPowerType.ContinentWide_CooldownReduction_Major:
                                    IsNotValidPower = true;
                                    break;
                                case GuardianPowerType.ContinentWide_CooldownReduction_Potent:
                                    IsNotValidPower = true;
                                    break;
                                case GuardianPowerType.ContinentWide_IncomingDamageReduction_Major:
                                    IsNotValidPower = true;
                                    break;
                                case GuardianPowerType.ContinentWide_IncomingDamageReduction_Potent:
                                    IsNotValidPower = true;
                                    break;
                                case GuardianPowerType.ContinentWide_RedFireOutgoingDamageIncrease_Major:
                                    IsNotValidPower = true;
                                    break;
                                case GuardianPowerType.ContinentWide_RedFireOutgoingDamageIncrease_Potent:
                                    IsNotValidPower = true;
                                    break;
                                case GuardianPowerType.ContinentWide_GreenEarthOutgoingDamageIncrease_Major:
                                    IsNotValidPower = true;
                                    break;
                                case GuardianPowerType.ContinentWide_GreenEarthOutgoingDamageIncrease_Potent:
                                    IsNotValidPower = true;
                                    break;
                                case GuardianPowerType.ContinentWide_BlueWaterOutgoingDamageIncrease_Major:
                                    IsNotValidPower = true;
                                    break;
                                case GuardianPowerType.ContinentWide_BlueWaterOutgoingDamageIncrease_Potent:
                                    IsNotValidPower = true;
                                    break;
                                case GuardianPowerType.ContinentWide_YellowAirOutgoingDamageIncrease_Major:
                                    IsNotValidPower = true;
                                    break;
                                case GuardianPowerType.ContinentWide_YellowAirOutgoingDamageIncrease_Potent:
                                    IsNotValidPower = true;
                                    break;
                                case GuardianPowerType.ContinentWide_WhiteLightOutgoingDamageIncrease_Major:
                                    IsNotValidPower = true;
                                    break;
                                case GuardianPowerType.ContinentWide_WhiteLightOutgoingDamageIncrease_Potent:
                                    IsNotValidPower = true;
                                    break;
                                case GuardianPowerType.ContinentWide_PurpleEntropyOutgoingDamageIncrease_Major:
                                    IsNotValidPower = true;
                                    break;
                                case GuardianPowerType.ContinentWide_PurpleEntropyOutgoingDamageIncrease_Potent:
                                    IsNotValidPower = true;
                                    break;
                                default:
                                    IsNotValidPower = true;
                                    ZenmevelGUIManager.Instance.AddLocalMessage( this.Type + " is skill 4/5 buff without prereq!", ColorMath.White );
                                    break;
                            }
                            break;
                    }
                    // The icon comes from the resembled enchant item. The text-file and self-load
                    // paths are turned off because Name and Description are built right here from
                    // the split name.
                    Icon = InventoryItemTypeData.Lookup[(int)typeToResemble].BaseIcon;
                    CreateIconYourself = false;
                    CreateUsingTextFiles = false;

                    // Both strings are format templates: the name gets the localised adjective,
                    // and the description gets the scaled magnitude, so a Major outgoing damage
                    // buff shows 30.
                    Name = String.Format( Language.Current.GetValue( "GuardianPowerType_Name_ContinentWide_" + bits[1] ),
                        Language.Current.GetValue( "GuardianPowerAdjective_" + bits[2] ) );
                    Description = String.Format( Language.Current.GetValue( "GuardianPowerType_Description_ContinentWide_" + bits[1] ),
                        mag );
                    ForSortingOnly_EnchantCategory = bits[1];
                    ForSortingOnly_EnchantMagnitude = mag;

                }
                break;
            default:
                // Any GuardianPowerType value without a case stops Initialize, so every new enum
                // value needs a case in this switch.
                throw new Exception("GuardianPowerTypeData.ctor: no switch case defined for GuardianPowerType '" + this.Type + "'!");
        }

        // Adds offset shards in the colour of the profession. The step is skipped when offset is 0
        // (profession buildings) or when no profession was set (placeholders), and a profession
        // outside the six listed adds nothing.
        if ( ProfessionTypeData != null && offset > 0 )
        {
            switch( ProfessionTypeData.Type )
            {
                case GuardianPowerProfessionType.Apothekinesis:
                    CostEntries.Add(GuardianPowerCostEntry.Create(MaterialType.ConsciousnessShardWhite, offset));
                    break;
                case GuardianPowerProfessionType.Aquaurgy:
                    CostEntries.Add(GuardianPowerCostEntry.Create(MaterialType.ConsciousnessShardBlue, offset));
                    break;
                case GuardianPowerProfessionType.ForgicalArts:
                    CostEntries.Add(GuardianPowerCostEntry.Create(MaterialType.ConsciousnessShardRed, offset));
                    break;
                case GuardianPowerProfessionType.Lumbermancy:
                    CostEntries.Add(GuardianPowerCostEntry.Create(MaterialType.ConsciousnessShardGreen, offset));
                    break;
                case GuardianPowerProfessionType.Stonebinding:
                    CostEntries.Add(GuardianPowerCostEntry.Create(MaterialType.ConsciousnessShardPurple, offset));
                    break;
                case GuardianPowerProfessionType.Technozoology:
                    CostEntries.Add(GuardianPowerCostEntry.Create(MaterialType.ConsciousnessShardYellow, offset));
                    break;
            }
        }

        // Building powers take their unlock from CityStructureTypeData, and
        // GetHasBeenUnlockedInCurrentWorld checks that as well. A direct unlock on a building
        // power is only reported to the developer; it is still applied.
        if ( ProducesStructure != CityStructureType.None && MustBeUnlockedBy != UnlockConditionType.None )
            ZenmevelDebugging.TellTheDeveloper("GuardianPowerTypeData.ctor: GuardianPowerType." + this.Type + " has ProducesStructure != CityStructureType.None && MustBeUnlockedBy != UnlockConditionType.None !  If it's a structure-producing power it should have no direct unlock type and instead the unlock type should be set on the building type.");

        // Dev-only powers show their enum name with underscores turned into spaces, and that same
        // text serves as their description. Building powers reuse the structure's description, and
        // everything else uses language keys built from the enum name.
        if (CreateUsingTextFiles)
        {
            if ( IsDevOnlyPower )
                Name = this.Type.ToString().Replace( '_', ' ' );
            else
                Name = Language.Current.GetValue("GuardianPowerType_Name_" + this.Type);

            if ( ProducesStructure != CityStructureType.None )
            {
                CityStructureTypeData structure = CityStructureTypeData.Lookup[(int)ProducesStructure];
                Description = structure.Description;
            }
            else
            {
                if ( IsDevOnlyPower )
                    Description = Name;
                else
                    Description = Language.Current.GetValue("GuardianPowerType_Description_" + this.Type);
            }
        }


        // Uses TypeAsString rather than the type name, so dev-only spawners load the
        // ScanForResources image.
        if ( CreateIconYourself ) {
            Icon = Game.Instance.LoadImage("GuardianPowerIcons/" + TypeAsString, 64,
                CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false);
        }

        // Centres a 64-pixel icon in the 256-pixel backdrop. Only placeholder values skip this
        // step, and it does nothing while Icon is null.
        if ( AddingIcon )
        {
            if ( Icon != null )
            {
                IconOffsetWithinBackdrop = ZenmevelPoint.Create
                    (
                    128 - iconSize / 2,
                    128 - iconSize / 2
                    );
            }
        }
    }

    /// <summary>
    /// Builds "&lt;Category&gt;_Continent_&lt;Magnitude&gt;" and parses it into the enum if a value
    /// of exactly that name is defined. A name that is not found is recorded once for the
    /// Initialize report, and None is returned, which turns off the buff's condition.
    /// </summary>
    private static OngoingConditionType RequestConditionType(string EnchantCategory, int Magnitude)
    {

        string attemptToFindOngoingConditionType = EnchantCategory + "_Continent_" + Magnitude;
        if ( Enum.IsDefined( typeof( OngoingConditionType ), attemptToFindOngoingConditionType ) )
            return (OngoingConditionType)Enum.Parse( typeof( OngoingConditionType ), attemptToFindOngoingConditionType, false );
        if ( !duringInitializeOnly_EnchantPossibilitiesRequestedButNotExisting.Contains( attemptToFindOngoingConditionType ) )
            duringInitializeOnly_EnchantPossibilitiesRequestedButNotExisting.Add( attemptToFindOngoingConditionType );
        return OngoingConditionType.None;
    }

    /// <summary>
    /// Builds Lookup once. The constructor reads the profession, mission, inventory-item and
    /// structure lookups and the current language, so all of those must already be filled when this
    /// runs. Missing condition names are gathered across all entries and reported in a single
    /// assertion.
    /// </summary>
    public static void Initialize()
    {
        if (HasInitialized)
            return;
        HasInitialized = true;

        duringInitializeOnly_EnchantPossibilitiesRequestedButNotExisting.Clear();

        imgPowerBackdropImage = Game.Instance.LoadImage("GuardianPowerIcons/Backdrop", 256,
            CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false);
        // Covers every value from None up to Length - 1, so even placeholder slots hold an
        // instance and Lookup has no null entries after this loop.
        for (GuardianPowerType type = GuardianPowerType.None; type < GuardianPowerType.Length; type++)
            Lookup[(int)type] = new GuardianPowerTypeData( type );

        //Don't change this message! Other tools look for it to find typos in our code.
        if ( duringInitializeOnly_EnchantPossibilitiesRequestedButNotExisting.Count > 0 )
        {
            // The temporary buffer is released in finally, so an exception from the assertion call
            // still returns it.
            ZenmevelCharacterBuffer buffer = ZenmevelCharacterBuffer.AcquireTemporaryBuffer();
            try
            {
                // Header followed by one missing name per line, each ending in a comma, for
                // example "...enum values:\nShotSpeedIncrease_Continent_75,".
                buffer.Add( "Warning:GuardianPowerTypeData.RequestConditionType could not find enum values:" );
                for ( Int32 i = 0; i < duringInitializeOnly_EnchantPossibilitiesRequestedButNotExisting.Count; i++ )
                    buffer.Add( '\n' ).Add( duringInitializeOnly_EnchantPossibilitiesRequestedButNotExisting[i] ).Add( ',' );
                ZenmevelDebugging.ProcessAssertionFailure(buffer.ToString());
            }
            finally
            {
                ZenmevelCharacterBuffer.ReleaseTemporaryBuffer();
            }
        }
        // Cleared again so that the list is empty outside Initialize, as its name requires.
        duringInitializeOnly_EnchantPossibilitiesRequestedButNotExisting.Clear();
    }

    /// <summary>
    /// Checks run in this order: settlement found, scroll in stock, no duplicate structure, no
    /// active copy of the same buff, then NPC tier and costs in the helper. The first failure is
    /// returned. Result null or generated here means local state is tested. A Result from another
    /// process has its recorded failure echoed at the matching step instead. Unknown means every
    /// check passed.
    /// </summary>
    public AbilityUseResultType GetIsEligibleToExecuteNonTargeted( Continent Continent, bool UsingDevDebugOverride, AbilityUseResult Result )
    {
        MacrogameLocation Settlement = Continent.GetSettlement();
        if ( Settlement == null )
            return AbilityUseResultType.FailedDueToNotBeingAbleToFindTargetMacrogameLocation;
        // Replays a remote failure to find the settlement, even when one exists locally, so both
        // processes report the same outcome.
        if ( Result != null && !Result.IsBeingGeneratedByThisProcess &&
            Result.ResultType == AbilityUseResultType.FailedDueToNotBeingAbleToFindTargetMacrogameLocation )
            return AbilityUseResultType.FailedDueToNotBeingAbleToFindTargetMacrogameLocation;


        if ( Result == null || Result.IsBeingGeneratedByThisProcess )
        {
            // The settlement must hold at least one scroll of this power. The dev override skips
            // this requirement.
            if ( !Settlement.CitySubData.GetHasAtLeastOneGuardianPowerScrollOfType( Type ) && !UsingDevDebugOverride )
                return AbilityUseResultType.FailedDueToContinentSettlementDoesNotContainAnyGuardianPowerScrollsOfThatType;
        }
        else
        {
            if ( Result != null && Result.ResultType == AbilityUseResultType.FailedDueToContinentSettlementDoesNotContainAnyGuardianPowerScrollsOfThatType )
                return AbilityUseResultType.FailedDueToContinentSettlementDoesNotContainAnyGuardianPowerScrollsOfThatType;
        }

        //already have one of that structure
        if ( ProducesStructure != CityStructureType.None && CannotBeUsedToProduceDuplicateStructure )
        {
            // The local structure test runs even when a remote Result is being replayed. The
            // remote failure is echoed after it.
            if ( Settlement.CitySubData.GetHasStructureOfOneOfTheseTypes( ProducesStructure ) )
                return AbilityUseResultType.FailedDueToContinentSettlementAlreadyHasThatTypeOfStructure;
            if ( Result != null && !Result.IsBeingGeneratedByThisProcess &&
                Result.ResultType == AbilityUseResultType.FailedDueToContinentSettlementAlreadyHasThatTypeOfStructure )
                return AbilityUseResultType.FailedDueToContinentSettlementAlreadyHasThatTypeOfStructure;
        }

        // Only buffs whose condition resolved to an enum value get this check. Active entries of
        // the same condition block the use, while expired entries, with 0 or fewer seconds left,
        // do not.
        if ( CreatesTemporaryContinentWideEffect != OngoingConditionType.None )
        {
            if ( Result == null || Result.IsBeingGeneratedByThisProcess )
            {
                bool HasFoundMatch = false;
                for ( Int32 i = 0; i < Continent.CurrentContinentWidePlayerConditions.Count; i++ )
                {
                    ContinentWideOngoingConditionEntry condition = Continent.CurrentContinentWidePlayerConditions[i];
                    if ( condition.ConditionType != CreatesTemporaryContinentWideEffect )
                        continue;
                    if ( condition.GetRemainingWorldSeconds() <= 0 )
                        continue;
                    HasFoundMatch = true;
                    break;
                }
                if ( HasFoundMatch )
                    return AbilityUseResultType.FailedDueToThatContinentWideEffectAlreadyBeingPresent;
            }

            if ( Result != null && !Result.IsBeingGeneratedByThisProcess &&
                Result.ResultType == AbilityUseResultType.FailedDueToThatContinentWideEffectAlreadyBeingPresent )
                return AbilityUseResultType.FailedDueToThatContinentWideEffectAlreadyBeingPresent;
        }

        // The remaining checks (NPC tier and stockpile) are shared with the targeted path.
        return GetIsEligibleToExecuteHelper( Settlement, UsingDevDebugOverride, Result );
    }

    /// <summary>
    /// Needs a resident NPC of the power's profession at or above RequiredProfessionTier, and
    /// enough stock for every cost entry. The dev override waives both the NPC and the stock, but a
    /// remote Result's recorded failure is still echoed.
    /// </summary>
    private AbilityUseResultType GetIsEligibleToExecuteHelper( MacrogameLocation Settlement, bool UsingDevDebugOverride,
        AbilityUseResult Result)
    {
        if ( Result == null || Result.IsBeingGeneratedByThisProcess )
        {
            bool HasNPCThatIsHighEnoughTier = false;
            // A settlement with no resident list has no capable NPC, so the check fails unless the
            // dev override is on.
            if ( Settlement.ResidentNPCIDs != null )
            {
                for ( Int32 i = 0; i < Settlement.ResidentNPCIDs.Count; i++ )
                {
                    NPCStateDescriptor npc = World.Instance.FindDescriptorForNPC( Settlement.ResidentNPCIDs[i] );
                    if ( npc.GuardianPowerProfessionType != ProfessionTypeData.Type )
                        continue;
                    // The tier is worked out against this settlement's city data, so the same NPC
                    // may qualify in one settlement and not in another.
                    if ( npc.GetGuardianPowerProfessionTier( Settlement.CitySubData ) >= RequiredProfessionTier )
                    {
                        HasNPCThatIsHighEnoughTier = true;
                        break;
                    }
                }
            }
            if ( !HasNPCThatIsHighEnoughTier && !UsingDevDebugOverride)
                return AbilityUseResultType.FailedDueToNoNPCCapableOfThatGuardianPower;
        }
        else
        {
            if ( Result != null && Result.ResultType == AbilityUseResultType.FailedDueToNoNPCCapableOfThatGuardianPower )
                return AbilityUseResultType.FailedDueToNoNPCCapableOfThatGuardianPower;
        }

        // The first cost entry short in the stockpile is recorded in the static error fields for
        // GetErrorExplanationMessage before the method returns. For BuildTelescope with 3 Granite
        // in stock, CedarLogs passes and then Granite 5 fails, recording Granite and 5.
        for ( Int32 i = 0; i < CostEntries.Count; i++ )
        {
            GuardianPowerCostEntry entry = CostEntries[i];
            if (Settlement.CitySubData.GetAmountInStockpile(null, entry.MaterialType) < entry.Quantity)
            {
                if ( !UsingDevDebugOverride )
                {
                    errorExplanationOnly_LastMaterialTypeFoundLacking = entry.MaterialType;
                    errorExplanationOnly_LastMaterialQuantityFoundLacking = entry.Quantity;
                    return AbilityUseResultType.FailedDueToContinentSettlementStockpileDoesNotContainEnoughOfThatResource;
                }
            }
            // When replaying a remote stockpile failure, the error fields get whichever entry is
            // being examined at that point, which is the first entry that passed the local stock
            // test.
            if ( Result != null && !Result.IsBeingGeneratedByThisProcess &&
                Result.ResultType == AbilityUseResultType.FailedDueToContinentSettlementStockpileDoesNotContainEnoughOfThatResource )
            {
                errorExplanationOnly_LastMaterialTypeFoundLacking = entry.MaterialType;
                errorExplanationOnly_LastMaterialQuantityFoundLacking = entry.Quantity;
                return AbilityUseResultType.FailedDueToContinentSettlementStockpileDoesNotContainEnoughOfThatResource;
            }
        }

        // Unknown is the success value; callers go ahead only when they get it back.
        return AbilityUseResultType.Unknown;
    }

    /// <summary>
    /// Runs the non-targeted eligibility check, then adds the produced structure and/or the
    /// continent-wide buff. Any result other than Unknown is returned without changing anything.
    /// </summary>
    public AbilityUseResultType ExecuteNonTargeted( GameEntity UsingEntity, Continent Continent, bool UsingDevDebugOverride, AbilityUseResult Result )
    {
        AbilityUseResultType isEligible = GetIsEligibleToExecuteNonTargeted( Continent, UsingDevDebugOverride, Result );
        if ( isEligible != AbilityUseResultType.Unknown )
            return isEligible;
        MacrogameLocation Settlement = Continent.GetSettlement();
        Region settlementRegion = Continent.GetSettlementRegion();

        if ( ProducesStructure != CityStructureType.None )
        {
            // Before the structure is added, records the highest professional tier per profession
            // among NPCs that have an entity in the settlement's region. The second pass can then
            // tell which NPCs the new structure raised.
            Int32 largestProfLevelInSettlement = 0;
            nonSim_StatisticsTempSkillLevelByProfessionType.Clear();
            for ( Int32 i = 0; i < World.Instance.NPCStateDescriptors.Count; i++ )
            {
                NPCStateDescriptor npc = World.Instance.NPCStateDescriptors[i];
                if ( npc.GuardianPowerProfessionType == GuardianPowerProfessionType.None )
                    continue;
                if ( npc.Entity == null )
                    continue;
                if ( settlementRegion.RegionPrimaryKeyID != npc.RegionID )
                    continue;
                Int32 tier = npc.GetGuardianPowerProfessionTier( Settlement.CitySubData );
                // Keeps the maximum tier per profession. An NPC whose tier is below the stored
                // value for its profession does not change the table.
                if ( tier < nonSim_StatisticsTempSkillLevelByProfessionType.GetItemForKey( npc.GuardianPowerProfessionType ) )
                    continue;
                nonSim_StatisticsTempSkillLevelByProfessionType.SetItemForKey( npc.GuardianPowerProfessionType, tier );
                if ( tier < largestProfLevelInSettlement )
                    continue;
                largestProfLevelInSettlement = tier;
            }


            // The structure is added before the statistics pass, so the tiers recomputed there
            // include its effect.
            Settlement.CitySubData.AddObject( CityStructure.CreateBrandNew( ProducesStructure ) );
            // Statistics are recorded only on a non-server process, and only when the entity using
            // the power is the local player's controlled entity.
            if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerServer )
            {
                if ( Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID == UsingEntity.PrimaryKeyID )
                {
                    StatisticSet.RecordStructureAddedToSettlement( Settlement.CitySubData.GetTotalNumberOfStatisticsEligibleStructures() );
                    for ( Int32 i = 0; i < World.Instance.NPCStateDescriptors.Count; i++ )
                    {
                        NPCStateDescriptor npc = World.Instance.NPCStateDescriptors[i];
                        if ( npc.GuardianPowerProfessionType == GuardianPowerProfessionType.None )
                            continue;
                        if ( npc.Entity == null )
                            continue;
                        if ( settlementRegion.RegionPrimaryKeyID != npc.RegionID )
                            continue;
                        Int32 tier = npc.GetGuardianPowerProfessionTier( Settlement.CitySubData );
                        // Only tiers strictly above the per-profession maximum recorded before the
                        // build count as raised. If the best Stonebinding NPC was tier 2 and is
                        // now 3, RecordNPCSkillLevelRaised(Stonebinding, 3) fires; an NPC still at
                        // or below 2 does not.
                        if ( tier <= nonSim_StatisticsTempSkillLevelByProfessionType.GetItemForKey( npc.GuardianPowerProfessionType ) )
                            continue;
                        StatisticSet.RecordNPCSkillLevelRaised( npc.GuardianPowerProfessionType, tier );
                    }
                }
            }
        }

        // The buff lasts 300 world seconds from now. The duplicate check in the eligibility method
        // ignores the entry once its remaining seconds reach 0.
        if ( CreatesTemporaryContinentWideEffect != OngoingConditionType.None )
            Continent.CurrentContinentWidePlayerConditions.Add( ContinentWideOngoingConditionEntry.Create( CreatesTemporaryContinentWideEffect, World.Instance.WorldSecondForDateTimePurposes + 300 ) );

        //final word
        return AbilityUseResultType.Unknown;
    }

    /// <summary>
    /// Checks run in this order: settlement, scroll, target region found, not a DeepSeaPort region,
    /// allowed region type, per-type rules, then the shared NPC and cost helper. A remote Result
    /// echoes its recorded failure at the matching step, and Unknown means eligible.
    /// </summary>
    public AbilityUseResultType GetIsEligibleToExecuteTargeted( Continent Continent, ZenmevelPoint TargetWorldMapCoordinates, bool UsingDevDebugOverride, AbilityUseResult Result )
    {
        MacrogameLocation Settlement = Continent.GetSettlement();
        if ( Settlement == null )
            return AbilityUseResultType.FailedDueToNotBeingAbleToFindTargetMacrogameLocation;
        if ( Result != null && !Result.IsBeingGeneratedByThisProcess &&
            Result.ResultType == AbilityUseResultType.FailedDueToNotBeingAbleToFindTargetMacrogameLocation )
            return AbilityUseResultType.FailedDueToNotBeingAbleToFindTargetMacrogameLocation;

        if ( Result == null || Result.IsBeingGeneratedByThisProcess )
        {
            if ( !Settlement.CitySubData.GetHasAtLeastOneGuardianPowerScrollOfType(Type) && !UsingDevDebugOverride)
                return AbilityUseResultType.FailedDueToContinentSettlementDoesNotContainAnyGuardianPowerScrollsOfThatType;
        }
        else
        {
            if ( Result != null && Result.ResultType == AbilityUseResultType.FailedDueToContinentSettlementDoesNotContainAnyGuardianPowerScrollsOfThatType )
                return AbilityUseResultType.FailedDueToContinentSettlementDoesNotContainAnyGuardianPowerScrollsOfThatType;
        }

        // The region is looked up from world-map coordinates. ExecuteTargeted repeats the same
        // lookup, and uses neighbour coordinates when it checks adjacent tiles.
        Region Region = World.Instance.FindRegionAtWorldMapLocation(TargetWorldMapCoordinates);
        if (Region == null)
            return AbilityUseResultType.FailedDueToNotBeingAbleToFindTargetRegion;
        if ( Result != null && !Result.IsBeingGeneratedByThisProcess &&
            Result.ResultType == AbilityUseResultType.FailedDueToNotBeingAbleToFindTargetRegion )
            return AbilityUseResultType.FailedDueToNotBeingAbleToFindTargetRegion;

        if ( Region.TypeData.Type == RegionType.DeepSeaPort )
            return AbilityUseResultType.FailedDueToMayNotExecuteTargetedGuardianPowerInPortRegion;
        if ( Result != null && !Result.IsBeingGeneratedByThisProcess &&
            Result.ResultType == AbilityUseResultType.FailedDueToMayNotExecuteTargetedGuardianPowerInPortRegion )
            return AbilityUseResultType.FailedDueToMayNotExecuteTargetedGuardianPowerInPortRegion;

        // An empty allowed list places no limit here. PlaceOceanBuoy, for example, accepts only
        // Ocean.
        if ( MayOnlyBeTargetedAtRegionTypes.Count > 0 && !MayOnlyBeTargetedAtRegionTypes.Contains( Region.TypeData.Type ) )
            return AbilityUseResultType.FailedDueToTargetRegionNotOfEligibleType;
        if ( Result != null && !Result.IsBeingGeneratedByThisProcess &&
            Result.ResultType == AbilityUseResultType.FailedDueToTargetRegionNotOfEligibleType )
            return AbilityUseResultType.FailedDueToTargetRegionNotOfEligibleType;

        switch ( Type )
        {
            case GuardianPowerType.CreateStableTranquilPocket:
            case GuardianPowerType.ScanForResources:
            case GuardianPowerType.ScanForSurvivors:
            case GuardianPowerType.OpenPortalToIcePiratePatrolShip:
            case GuardianPowerType.DevOnly_SpawnMission_StealthAssassination:
            case GuardianPowerType.DevOnly_SpawnMission_BossTower:
            case GuardianPowerType.DevOnly_SpawnMission_Battleground:
            case GuardianPowerType.DevOnly_SpawnMission_BossGang:
            case GuardianPowerType.DevOnly_SpawnMission_LavaEscape:
            case GuardianPowerType.DevOnly_SpawnMission_UmbraVortex:
            case GuardianPowerType.DevOnly_SpawnMission_SurfaceSupplyDepotMeteorStormMission:
            case GuardianPowerType.DevOnly_SpawnMission_FixTheAnachronisms:
            case GuardianPowerType.DevOnly_SpawnMission_JourneyToPerfection:
            case GuardianPowerType.DevOnly_SpawnMission_ScoutEscape:
            case GuardianPowerType.DevOnly_SpawnMission_DraconiteDunk:
                // Mission-spawning powers need at least one candidate mission. An empty list is
                // reported to the developer and returned as the exception result.
                if ( MaySpawnMissionTypes.Count <= 0 )
                {
                    ZenmevelDebugging.TellTheDeveloper("GuardianPowerTypeData.GetIsEligibleToExecuteTargeted: in mission-spawning case-set but type " + Type + " may not spawn any missions!");
                    return AbilityUseResultType.ExceptionOccurredDoNotEchoUnderAnyCircumstances;
                }
                // A wind shelter needs a target region that has a wind event, plus at least one of
                // its four neighbours that is present, calm and not water.
                if (Type == GuardianPowerType.CreateStableTranquilPocket)
                {
                    if (!Region.GetIsHavingWindEvent())
                        return AbilityUseResultType.FailedDueToNewWindSheltersCanOnlyBeConstructedInAStormyRegion;
                    Region.CalculateAdjacentRegions();
                    if (!GetIsRegionNonStormyForWindShelterSeedingPurposes(Region.RegionToEast) &&
                        !GetIsRegionNonStormyForWindShelterSeedingPurposes(Region.RegionToNorth) &&
                        !GetIsRegionNonStormyForWindShelterSeedingPurposes(Region.RegionToSouth) &&
                        !GetIsRegionNonStormyForWindShelterSeedingPurposes(Region.RegionToWest))
                        return AbilityUseResultType.FailedDueToNewWindSheltersCanOnlyBeConstructedAdjacentToANonStormyRegion;
                }
                // The power is eligible as soon as any candidate mission accepts the region.
                // Otherwise the first specific failure is kept. The softer "not unlocked" results
                // may be replaced by later ones and are finally turned into the generic
                // none-eligible failure. For example, NotYetUnlocked followed by a specific reason
                // returns that reason, while all NotYetUnlocked returns the generic failure.
                bool foundOneThatIsRelevant = false;
                MissionTypeData missionType;
                AbilityUseResultType missionResult;
                AbilityUseResultType bestResultYet = AbilityUseResultType.Unknown;
                for ( Int32 i = 0; i < MaySpawnMissionTypes.Count; i++ )
                {
                    missionType = MissionTypeData.Lookup[(Int32)MaySpawnMissionTypes[i]];
                    missionResult = missionType.GetIsRegionEligibleForThisMissionType( Region, Continent.GetCurrentContinentTier(),
                        MissionCreationType.GuardianPower, Result );
                    if ( missionResult == AbilityUseResultType.Unknown )
                    {
                        foundOneThatIsRelevant = true;
                        break;
                    }
                    switch ( bestResultYet )
                    {
                        case AbilityUseResultType.Unknown:
                        case AbilityUseResultType.FailedDueToMissionTypeNotYetUnlocked:
                        case AbilityUseResultType.FailedDueToTargetRegionNotBeingEligibleForWorldMapMissionsUntilRelevantGameplayMechanicUnlocked:
                            bestResultYet = missionResult;
                            break;
                    }
                }
                switch ( bestResultYet )
                {
                    case AbilityUseResultType.Unknown:
                    case AbilityUseResultType.FailedDueToMissionTypeNotYetUnlocked:
                    case AbilityUseResultType.FailedDueToTargetRegionNotBeingEligibleForWorldMapMissionsUntilRelevantGameplayMechanicUnlocked:
                        bestResultYet = AbilityUseResultType.FailedDueToNoneOfTheMissionsThisPowerCanGeneratedBeingEligibleForSpawningHere;
                        break;
                }
                if ( !foundOneThatIsRelevant )
                    return bestResultYet;
                break;
            case GuardianPowerType.PlaceOceanBuoy:
                // A buoy cannot go into a region that already holds any macrogame location.
                if ( Region.GetHasAnyMacrogameLocations() )
                    return AbilityUseResultType.FailedDueToTargetRegionAlreadyHasAMacrogameLocation;
                if ( Result != null && !Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.FailedDueToTargetRegionAlreadyHasAMacrogameLocation )
                    return AbilityUseResultType.FailedDueToTargetRegionAlreadyHasAMacrogameLocation;
                break;
            default:
                // An unexpected type raises an assertion but still falls through to the helper
                // checks.
                ZenmevelDebugging.ProcessAssertionFailure("GuardianPowerTypeData.GetIsEligibleToExecuteTargeted: unexpected type '" + Type + "'");
                break;
        }
        return GetIsEligibleToExecuteHelper( Settlement, UsingDevDebugOverride, Result );
    }

    /// <summary>
    /// A neighbour counts as a calm anchor for a wind shelter only if it exists, has no wind event
    /// and is not water terrain.
    /// </summary>
    private bool GetIsRegionNonStormyForWindShelterSeedingPurposes(Region Region)
    {
        if (Region == null)
            return false;
        if (Region.GetIsHavingWindEvent())
            return false;
        if (Region.TypeData.IsWaterTerrain)
            return false;
        return true;
    }

    /// <summary>
    /// Re-runs targeted eligibility and acts only on Unknown. The generating process makes new
    /// missions or locations and records them in Result, while another process replays what Result
    /// recorded. Result must not be null on these paths, because both cases read
    /// IsBeingGeneratedByThisProcess.
    /// </summary>
    public AbilityUseResultType ExecuteTargeted(Continent Continent, ZenmevelPoint TargetWorldMapCoordinates, bool UsingDevDebugOverride, AbilityUseResult Result)
    {
        AbilityUseResultType isEligible = GetIsEligibleToExecuteTargeted( Continent, TargetWorldMapCoordinates, UsingDevDebugOverride, Result );
        if ( isEligible != AbilityUseResultType.Unknown )
            return isEligible;

        MacrogameLocation Settlement = Continent.GetSettlement();
        Region Region = World.Instance.FindRegionAtWorldMapLocation( TargetWorldMapCoordinates );

        switch ( Type )
        {
            case GuardianPowerType.CreateStableTranquilPocket:
            case GuardianPowerType.ScanForResources:
            case GuardianPowerType.ScanForSurvivors:
            case GuardianPowerType.OpenPortalToIcePiratePatrolShip:
            case GuardianPowerType.DevOnly_SpawnMission_StealthAssassination:
            case GuardianPowerType.DevOnly_SpawnMission_BossTower:
            case GuardianPowerType.DevOnly_SpawnMission_Battleground:
            case GuardianPowerType.DevOnly_SpawnMission_BossGang:
            case GuardianPowerType.DevOnly_SpawnMission_LavaEscape:
            case GuardianPowerType.DevOnly_SpawnMission_UmbraVortex:
            case GuardianPowerType.DevOnly_SpawnMission_SurfaceSupplyDepotMeteorStormMission:
            case GuardianPowerType.DevOnly_SpawnMission_FixTheAnachronisms:
            case GuardianPowerType.DevOnly_SpawnMission_JourneyToPerfection:
            case GuardianPowerType.DevOnly_SpawnMission_ScoutEscape:
            case GuardianPowerType.DevOnly_SpawnMission_DraconiteDunk:
                if ( Result.IsBeingGeneratedByThisProcess )
                {
                    // Next(0, Count) returns values from 0 to Count - 1, so each candidate has an
                    // equal chance. The target region gets its mission before any neighbour is
                    // checked.
                    MissionTypeData mission = MissionTypeData.Lookup[(Int32)MaySpawnMissionTypes[Configuration.PermanentRandom.Next( 0, MaySpawnMissionTypes.Count )]];
                    Continent.AddMissionToRegion( Region, mission, MissionCreationType.GuardianPower, 0, -1, true, Result );
                    // Neighbours are tried north, south, east, west. Each must pass the full
                    // targeted eligibility check at its own coordinates, including scroll, NPC and
                    // costs, and each gets an independently drawn mission.
                    if ( SpawnsMissionsOnTileAndAllValidAdjacentTiles )
                    {
                        Region.CalculateAdjacentRegions();
                        if ( Region.RegionToNorth != null &&
                            GetIsEligibleToExecuteTargeted( Continent, ZenmevelPoint.Create( Region.RegionToNorth.WorldMapCoordinateX,
                                Region.RegionToNorth.WorldMapCoordinateY ), UsingDevDebugOverride, Result )
                            == AbilityUseResultType.Unknown )
                        {
                            mission = MissionTypeData.Lookup[( Int32 )MaySpawnMissionTypes[Configuration.PermanentRandom.Next( 0, MaySpawnMissionTypes.Count )]];
                            Continent.AddMissionToRegion( Region.RegionToNorth, mission, MissionCreationType.GuardianPower, 0, -1, true, Result );
                        }

                        if ( Region.RegionToSouth != null &&
                            GetIsEligibleToExecuteTargeted( Continent, ZenmevelPoint.Create( Region.RegionToSouth.WorldMapCoordinateX,
                                Region.RegionToSouth.WorldMapCoordinateY ), UsingDevDebugOverride, Result )
                            == AbilityUseResultType.Unknown )
                        {
                            mission = MissionTypeData.Lookup[( Int32 )MaySpawnMissionTypes[Configuration.PermanentRandom.Next( 0, MaySpawnMissionTypes.Count )]];
                            Continent.AddMissionToRegion( Region.RegionToSouth, mission, MissionCreationType.GuardianPower, 0, -1, true, Result );
                        }

                        if ( Region.RegionToEast != null &&
                            GetIsEligibleToExecuteTargeted( Continent, ZenmevelPoint.Create( Region.RegionToEast.WorldMapCoordinateX,
                                Region.RegionToEast.WorldMapCoordinateY ), UsingDevDebugOverride, Result )
                            == AbilityUseResultType.Unknown )
                        {
                            mission = MissionTypeData.Lookup[( Int32 )MaySpawnMissionTypes[Configuration.PermanentRandom.Next( 0, MaySpawnMissionTypes.Count )]];
                            Continent.AddMissionToRegion( Region.RegionToEast, mission, MissionCreationType.GuardianPower, 0, -1, true, Result );
                        }

                        if ( Region.RegionToWest != null &&
                            GetIsEligibleToExecuteTargeted( Continent, ZenmevelPoint.Create( Region.RegionToWest.WorldMapCoordinateX,
                                Region.RegionToWest.WorldMapCoordinateY ), UsingDevDebugOverride, Result )
                            == AbilityUseResultType.Unknown )
                        {
                            mission = MissionTypeData.Lookup[( Int32 )MaySpawnMissionTypes[Configuration.PermanentRandom.Next( 0, MaySpawnMissionTypes.Count )]];
                            Continent.AddMissionToRegion( Region.RegionToWest, mission, MissionCreationType.GuardianPower, 0, -1, true, Result );
                        }
                    }
                }
                else
                {
                    // Drains the missions recorded in Result and adds only those whose ID the
                    // continent does not already have, so replaying the same Result does not
                    // duplicate them.
                    for ( Mission mission = Result.GetNextNewMissionResult(); mission != null; mission = Result.GetNextNewMissionResult() )
                    {
                        if ( Continent.GetMissionByID( mission.MissionID ) == null )
                        {
                            Continent.AvailableMissions.Add( mission );
                            Result.GetNextNewlyCreatedNPCAndAddToWorldAndChunkIfNotNull( null );
                        }
                    }
                }
                break;
            case GuardianPowerType.PlaceOceanBuoy:
                // The generating side creates the buoy, places it and records it in Result. The
                // replaying side adds the next recorded location, and does nothing if none is
                // left.
                if ( Result.IsBeingGeneratedByThisProcess )
                {
                    MacrogameLocationTypeData locationType = MacrogameLocationTypeData.Lookup[(int)CreatesMacrogameLocationType];
                    MacrogameLocation Location = MacrogameLocation.CreateBrandNew(locationType.Type);
                    Region.AddMacrogameLocation(Location);
                    Result.AddNewlyCreatedMacrogameLocation(Location);
                }
                else
                {
                    MacrogameLocation Location = Result.GetNextNewlyCreatedMacrogameLocation();
                    if (Location != null)
                        Region.AddMacrogameLocation(Location);
                }
                break;
            default:
                ZenmevelDebugging.ProcessAssertionFailure("GuardianPowerTypeData.ExecuteTargeted: unexpected type '" + Type + "'");
                break;
        }
        
        //final word
        return AbilityUseResultType.Unknown;
    }


    /// <summary>
    /// Builds the label: the name, tinted light red when the power can't be cast, followed by
    /// "(xN)" with the settlement's stock of this power. The count is added only on a non-server
    /// process after game start, and only when the player's continent and settlement are found. For
    /// example, "Castle (x2)".
    /// </summary>
    public string GetTextForGuardianInterfaceButton( bool IsCastable )
    {
        ZenmevelCharacterBuffer buffer = ZenmevelCharacterBuffer.AcquireTemporaryBuffer();
        try
        {
            if ( !IsCastable )
                buffer.Add( ColorMath.LightRedString );
            buffer.Add( Name );
            if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerServer && Game.Instance.RunStatus != RunStatus.GameStart )
            {
                Continent continent = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.GetContinentIAmOnEvenIfNotInChunk();
                if ( continent != null )
                {
                    MacrogameLocation settlement = continent.GetSettlement();
                    if ( settlement != null )
                    {
                        buffer.Add( " (x" );
                        buffer.Add( settlement.CitySubData.GetAmountInStockpile( Type ) );
                        buffer.Add( ')' );
                    }
                }
            }
            if ( !IsCastable )
                buffer.Add( ColorMath.WhiteString );
            return buffer.ToString();
        }
        finally
        {
            ZenmevelCharacterBuffer.ReleaseTemporaryBuffer();
        }
    }

    /// <summary>
    /// Writes the name (unless skipped), the description, the profession and tier, and then each
    /// cost with its stockpile amount. The stock amount is red when short and green otherwise. The
    /// method writes nothing when the player's continent or settlement can't be found.
    /// </summary>
    public void WriteDescriptionForGuardianPowerInterfaceTooltip( bool SkipPowerName, ZenmevelCharacterDoubleBuffer Buffer )
    {
        Continent c = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.GetContinentIAmOnEvenIfNotInChunk();
        if ( c == null )
            return;
        MacrogameLocation Location = c.GetSettlement();
        if ( Location == null )
            return;
        GuardianPowerTypeData type = Lookup[( Int32 )Type];
        
        if ( !SkipPowerName )
        {
            Buffer.Add( type.Name );
            Buffer.Add( '\n' );
        }
        Buffer.Add( type.Description );

        // The bracketed hex codes switch the text colour: grey for labels and white for values.
        Buffer.Add( "\n\n[#999999]" ).Add( Language.Current.GetValue( "GuardianPowerWriteStatistics_Profession" ) ).Add( ": [#ffffff]" ).Add( type.ProfessionTypeData.Name ).Add( ' ' ).Add( type.RequiredProfessionTier );
        if ( type.CostEntries.Count > 0 )
        {
            Buffer.Add( "\n[#999999]" ).Add( Language.Current.GetValue( "GuardianPowerWriteStatistics_Costs" ) ).Add( ": [#ffffff]" );
            for ( Int32 i = 0; i < type.CostEntries.Count; i++ )
            {
                GuardianPowerCostEntry costEntry = type.CostEntries[i];
                Buffer.Add( '\n' ).Add( costEntry.Quantity ).Add( ' ' ).Add( MaterialTypeData.Lookup[( Int32 )costEntry.MaterialType].GetMaterialName() );
                Int32 hasInStock = Location.CitySubData.GetAmountInStockpile( null, costEntry.MaterialType );
                if ( hasInStock < costEntry.Quantity )
                    Buffer.Add( ColorMath.LightRedString );
                else
                    Buffer.Add( ColorMath.LightGreenString );
                Buffer.Add( " (" ).Add( Language.Current.GetValue( "StockpileHas" ) ).Add( ' ' ).Add( hasInStock ).Add( ')' );
                Buffer.Add( ColorMath.WhiteString );
            }
        }
    }

    /// <summary>
    /// Turns an eligibility failure into localised text using the key
    /// "GuardianPowerInterface_Error_" plus the enum name. The NPC failure is formatted with the
    /// profession name and tier. The stockpile failure uses the shortfall that was last recorded
    /// and then resets it, so that detail is available to one message only.
    /// </summary>
    public String GetErrorExplanationMessage( AbilityUseResultType ErrorType )
    {
        switch ( ErrorType )
        {
            case AbilityUseResultType.FailedDueToNoNPCCapableOfThatGuardianPower:
                return String.Format( Language.Current.GetValue( "GuardianPowerInterface_Error_" + ErrorType.ToString() ),
                    ProfessionTypeData.Name, RequiredProfessionTier );
            case AbilityUseResultType.FailedDueToContinentSettlementStockpileDoesNotContainEnoughOfThatResource:
                string materialName = "";
                // If no shortfall was recorded, the material name stays empty while the quantity
                // is 0.
                if ( errorExplanationOnly_LastMaterialTypeFoundLacking != MaterialType.None )
                    materialName = MaterialTypeData.Lookup[( int )errorExplanationOnly_LastMaterialTypeFoundLacking].GetMaterialName();
                string message = String.Format( Language.Current.GetValue( "GuardianPowerInterface_Error_" + ErrorType.ToString() ), 
                    errorExplanationOnly_LastMaterialQuantityFoundLacking, materialName );
                errorExplanationOnly_LastMaterialTypeFoundLacking = MaterialType.None;
                errorExplanationOnly_LastMaterialQuantityFoundLacking = 0;
                return message;
            case AbilityUseResultType.FailedDueToContinentSettlementDoesNotContainAnyGuardianPowerScrollsOfThatType:
            case AbilityUseResultType.FailedDueToContinentSettlementAlreadyHasThatTypeOfStructure:
            case AbilityUseResultType.FailedDueToTargetRegionNotOfEligibleType:
            default:
                return Language.Current.GetValue( "GuardianPowerInterface_Error_" + ErrorType.ToString() );
        }
    }

    /// <summary>
    /// Scratch table of the highest professional tier per profession, used during
    /// ExecuteNonTargeted. It is static and shared by all instances, and it is cleared at the start
    /// of each use.
    /// </summary>
    private static readonly ZenmevelSparseLookup<GuardianPowerProfessionType, Int32> nonSim_StatisticsTempSkillLevelByProfessionType = ZenmevelSparseLookup<GuardianPowerProfessionType, int>.Create();

    /// <summary>
    /// Shared by every power type. The eligibility helper sets these fields, and
    /// GetErrorExplanationMessage reads and resets them. A later eligibility check on any power can
    /// overwrite them before the message is built.
    /// </summary>
    private static MaterialType errorExplanationOnly_LastMaterialTypeFoundLacking = MaterialType.None;
    private static Int32 errorExplanationOnly_LastMaterialQuantityFoundLacking = 0;

    /// <summary>
    /// Returns a relative seeding weight, with 0 meaning "never". Invalid, dev-only, low-tier,
    /// locked and wrong-category powers get 0, as do continents without a settlement. Otherwise the
    /// base weight or the per-region override is used, then the no-copy weight when the power is
    /// absent everywhere, then the building rules. A personality building absent everywhere goes
    /// from 1 to 5; a buff stays at 1.
    /// </summary>
    public Int32 GetPowerSeedingFrequencyForRegionTypeAndTier( RegionType RegionType, Int32 ForTier,
        Continent ForContinent, MissionCreationType ForCreationType, GuardianPowerSeedingCategory ForceSeedingCategory )
    {
        if ( IsNotValidPower || IsDevOnlyPower )
            return 0;

        if ( ForTier < MinimumTierForBeingDropped )
            return 0;

        if ( !GetHasBeenUnlockedInCurrentWorld() )
            return 0;

        // A ForceSeedingCategory of None accepts every category.
        if ( ForceSeedingCategory != GuardianPowerSeedingCategory.None && ForceSeedingCategory != SeedingCategory )
            return 0;

        if ( ForContinent == null )
            return 0;

        MacrogameLocation Settlement = ForContinent.GetSettlement();
        if ( Settlement == null )
            return 0;

        Int32 PowerSeedingFrequency = BasePowerSeedingFrequency;
        if ( PowerSeedingFrequencyByRegionType != null )
        {
            for ( Int32 i = 0; i < PowerSeedingFrequencyByRegionType.Length; i++ ) {
                RefPair<RegionType, Int32> entry = PowerSeedingFrequencyByRegionType[i];
                if ( entry.LeftItem == RegionType ) {
                    PowerSeedingFrequency = entry.RightItem;
                    break;
                }
            }
        }

        // The no-copy weight needs three things: an override value of 0 or more, neither the
        // structure nor a scroll in the settlement, and no non-secret mission already offering the
        // power.
        if ( PowerSeedingFrequencyIfContinentSettlementHasNoneOfTheseAndDoesNotHaveTheBuildingAndNoOtherMissionHasOneOfThese >= 0 &&
            !GetDoesPowerOrResultingStructureExistInSettlement(ForContinent) &&
            !GetDoesPowerExistInAnyNonSecretMissionRewardList(ForContinent) )
        {
            PowerSeedingFrequency = PowerSeedingFrequencyIfContinentSettlementHasNoneOfTheseAndDoesNotHaveTheBuildingAndNoOtherMissionHasOneOfThese;
        }

        // A building power that is already built, or whose scroll is already in stock, gets weight
        // 0.
        if ( ProducesStructure != CityStructureType.None && CannotBeUsedToProduceDuplicateStructure )
        {
            //we don't want to allow it to seed in anything with this structure
            if ( Settlement.CitySubData.GetHasStructureOfOneOfTheseTypes(ProducesStructure) )
                return 0;
            //we don't want to multi-generate in continents that have the power available
            //in the last mission even if it has not dropped yet in the settlement
            if ( Settlement.CitySubData.GetHasAtLeastOneGuardianPowerScrollOfType(Type) )
                return 0;
            // If this branch is reached, the no-copy weight was not applied, because that needs
            // the power to be absent from non-secret missions. A secret mission therefore gets the
            // base or per-region weight, and any other mission gets 0. The comparison relies on
            // every secret creation type being ordered at or after SecretGeneral.
            if ( GetDoesPowerExistInAnyNonSecretMissionRewardList( ForContinent ) )
            {
                // Only secret missions may offer a structure power again while a main
                // mission already offers it.
                if ( ForCreationType < MissionCreationType.SecretGeneral )
                    return 0;
                else
                    return PowerSeedingFrequency;
            }
        }

        return PowerSeedingFrequency;
    }

    /// <summary>
    /// True when the settlement already has the produced structure or at least one scroll of this
    /// power. It is false when the continent has no settlement.
    /// </summary>
    private bool GetDoesPowerOrResultingStructureExistInSettlement( Continent ForContinent )
    {
        MacrogameLocation Settlement = ForContinent.GetSettlement();
        if ( Settlement != null )
        {
            //we don't want to allow it to seed in anything with this structure
            if ( Settlement.CitySubData.GetHasStructureOfOneOfTheseTypes( ProducesStructure ) )
                return true;
            //we don't want to multi-generate in continents that have the power available
            //in the last mission even if it has not dropped yet in the settlement
            if ( Settlement.CitySubData.GetHasAtLeastOneGuardianPowerScrollOfType( Type ) )
                return true;
        }
        return false;
    }

    /// <summary>
    /// Scans the continent's available missions for this power among their additional reward
    /// powers. Secret missions are told apart by their CreationType sorting at or after
    /// SecretGeneral.
    /// </summary>
    private bool GetDoesPowerExistInAnyNonSecretMissionRewardList( Continent ForContinent )
    {
        for ( Int32 i = 0; i < ForContinent.AvailableMissions.Count; i++ )
        {
            Mission mission = ForContinent.AvailableMissions[i];
            // Secret missions are left out on purpose, so that they can still offer powers
            // that a main mission already has.
            if ( mission.CreationType >= MissionCreationType.SecretGeneral )
                continue;
            if ( mission.AdditionalRewardPowers.Contains( Type ) )
                return true;
        }
        return false;
    }

    /// <summary>
    /// True when at least one valid, unlocked power with the must-seed no-copy weight is missing
    /// from the settlement as both structure and scroll. Unlike the seeding weight, this check does
    /// not look at mission reward lists, so an offer in a mission does not clear the need.
    /// </summary>
    public static bool GetDoesContinentNeedToSeedAnyCriticalGuardianPowers( Continent ForContinent )
    {
        for ( Int32 i = 0; i < Lookup.Length; i++ )
        {
            GuardianPowerTypeData data = Lookup[i];
            if ( data == null )
                continue;
            if ( data.IsNotValidPower || data.IsDevOnlyPower )
                continue;
            if ( !data.GetHasBeenUnlockedInCurrentWorld() )
                continue;
            if ( data.PowerSeedingFrequencyIfContinentSettlementHasNoneOfTheseAndDoesNotHaveTheBuildingAndNoOtherMissionHasOneOfThese < ABSOLUTELY_MUST_SEED_FREQUENCY )
                continue;
            if ( data.GetDoesPowerOrResultingStructureExistInSettlement( ForContinent ) )
                continue;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Dev-only powers never count as unlocked. Otherwise both the power's own unlock condition
    /// and, for building powers, the structure type's unlock condition must be met when they are
    /// set.
    /// </summary>
    public bool GetHasBeenUnlockedInCurrentWorld()
    {
        if ( IsDevOnlyPower )
            return false;

        if ( MustBeUnlockedBy != UnlockConditionType.None && !World.Instance.GetIsConditionUnlocked( MustBeUnlockedBy ) )
            return false;

        if ( ProducesStructure != CityStructureType.None )
        {
            CityStructureTypeData structure = CityStructureTypeData.Lookup[( Int32 )ProducesStructure];
            if ( structure.MustBeUnlockedBy != UnlockConditionType.None && !World.Instance.GetIsConditionUnlocked( structure.MustBeUnlockedBy ) )
                return false;
        }
        return true;
    }
}
