/// <summary>
/// Guardian powers in three runs: building placements, scans and other one-off powers from 2 to 43,
/// then continent-wide buffs from 44 to 95, then dev-only mission spawners from 96 to 106. Every
/// member has an explicit number, so reordering or deleting lines never changes another member's
/// value.
/// </summary>
public enum GuardianPowerType
{
    /// <summary>
    /// None is 0, which is also the value of a field of this type that was never set.
    /// </summary>
    None = 0,
    /// <summary>
    /// Value 1 keeps a name; because numbering is explicit, deleting this line would leave 1
    /// unnamed and would not shift later members.
    /// </summary>
    DeprecatedDoNotRemove_ExtendContinentLifetime_Minor = 1,
    BuildResidentialAndStorageTower = 2,
    /// <summary>
    /// The names of 3 to 8 echo the six GuardianPowerProfessionType members in a different order,
    /// so no fixed offset maps one to the other. For example, Stonebinding is 1 but
    /// BuildStonebinderTriTower is 8.
    /// </summary>
    BuildApothekinesisTower = 3,
    BuildAquaurgistsWell = 4,
    BuildCenterForTechnozoologicalism = 5,
    BuildForgicalArtsWorkshop = 6,
    BuildLumbermancyFocalStation = 7,
    BuildStonebinderTriTower = 8,
    CreateStableTranquilPocket = 9,
    ScanForResources = 10,
    ScanForSurvivors = 11,
    BuildBankingSkyscraper = 12,
    BuildDecorativeLighthouse = 13,
    BuildTownBell = 14,
    BuildAncientGate = 15,
    BuildCityHall = 16,
    BuildTelescope = 17,
    BuildUnfinishedBridge = 18,
    BuildSmallPagoda = 19,
    BuildChateau = 20,
    BuildAcidWaterDerrick = 21,
    BuildMedievalStyleRaisedPersonalLodgings = 22,
    BuildTimeOfMagicStylePersonalLodgings = 23,
    BuildLargePagoda = 24,
    BuildDesertGate = 25,
    BuildSkelebotWatchtower = 26,
    BuildContemporaryOffices = 27,
    BuildCoastalCafe = 28,
    BuildCastle = 29,
    BuildTimeOfMagicFocalTower = 30,
    BuildAbandonedSkelebotFactory = 31,
    BuildSkyscraperWalledGarden = 32,
    BuildAncientDesertTower = 33,
    BuildContemporaryWatchtower = 34,
    BuildContemporaryWarehouseWatchtowerCombo = 35,
    BuildMedievalBellTower = 36,
    BuildAncientMausoleum = 37,
    BuildStratosphericCitadel = 38,
    BuildGroundedSchooner = 39,
    BuildAncientWoodScaffold = 40,
    BuildGroundedShip = 41,
    /// <summary>
    /// PlaceOceanBuoy (42) and OpenPortalToIcePiratePatrolShip (43) end the non-buff range, and the
    /// buffs start right after at 44.
    /// </summary>
    PlaceOceanBuoy = 42,
    OpenPortalToIcePiratePatrolShip = 43,

    /// <summary>
    /// Thirteen buff stats follow, each a run of four values (Minor, Moderate, Major, Potent). Each
    /// run starts at 44 + 4 × stat index, so (value − 44) / 4 gives the stat and (value − 44) % 4
    /// gives the tier. For example, 57 gives 13, which is stat 3, ManaCostReduction, at tier 1,
    /// Moderate.
    /// </summary>
    ContinentWide_JumpIncrease_Minor = 44,
    ContinentWide_JumpIncrease_Moderate = 45,
    ContinentWide_JumpIncrease_Major = 46,
    ContinentWide_JumpIncrease_Potent = 47,

    ContinentWide_MovementSpeedIncrease_Minor = 48,
    ContinentWide_MovementSpeedIncrease_Moderate = 49,
    ContinentWide_MovementSpeedIncrease_Major = 50,
    ContinentWide_MovementSpeedIncrease_Potent = 51,

    ContinentWide_OutgoingDamageIncrease_Minor = 52,
    ContinentWide_OutgoingDamageIncrease_Moderate = 53,
    ContinentWide_OutgoingDamageIncrease_Major = 54,
    ContinentWide_OutgoingDamageIncrease_Potent = 55,

    ContinentWide_ManaCostReduction_Minor = 56,
    ContinentWide_ManaCostReduction_Moderate = 57,
    ContinentWide_ManaCostReduction_Major = 58,
    ContinentWide_ManaCostReduction_Potent = 59,

    ContinentWide_ShotSpeedIncrease_Minor = 60,
    ContinentWide_ShotSpeedIncrease_Moderate = 61,
    ContinentWide_ShotSpeedIncrease_Major = 62,
    ContinentWide_ShotSpeedIncrease_Potent = 63,

    ContinentWide_CooldownReduction_Minor = 64,
    ContinentWide_CooldownReduction_Moderate = 65,
    ContinentWide_CooldownReduction_Major = 66,
    ContinentWide_CooldownReduction_Potent = 67,

    ContinentWide_IncomingDamageReduction_Minor = 68,
    ContinentWide_IncomingDamageReduction_Moderate = 69,
    ContinentWide_IncomingDamageReduction_Major = 70,
    ContinentWide_IncomingDamageReduction_Potent = 71,

    /// <summary>
    /// The six element groups follow MagicElement's order, so an element's Minor value is 72 +
    /// (element − 1) × 4; PurpleEntropy, which is 6, gives 92.
    /// </summary>
    ContinentWide_RedFireOutgoingDamageIncrease_Minor = 72,
    ContinentWide_RedFireOutgoingDamageIncrease_Moderate = 73,
    ContinentWide_RedFireOutgoingDamageIncrease_Major = 74,
    ContinentWide_RedFireOutgoingDamageIncrease_Potent = 75,

    ContinentWide_GreenEarthOutgoingDamageIncrease_Minor = 76,
    ContinentWide_GreenEarthOutgoingDamageIncrease_Moderate = 77,
    ContinentWide_GreenEarthOutgoingDamageIncrease_Major = 78,
    ContinentWide_GreenEarthOutgoingDamageIncrease_Potent = 79,

    ContinentWide_BlueWaterOutgoingDamageIncrease_Minor = 80,
    ContinentWide_BlueWaterOutgoingDamageIncrease_Moderate = 81,
    ContinentWide_BlueWaterOutgoingDamageIncrease_Major = 82,
    ContinentWide_BlueWaterOutgoingDamageIncrease_Potent = 83,

    ContinentWide_YellowAirOutgoingDamageIncrease_Minor = 84,
    ContinentWide_YellowAirOutgoingDamageIncrease_Moderate = 85,
    ContinentWide_YellowAirOutgoingDamageIncrease_Major = 86,
    ContinentWide_YellowAirOutgoingDamageIncrease_Potent = 87,

    ContinentWide_WhiteLightOutgoingDamageIncrease_Minor = 88,
    ContinentWide_WhiteLightOutgoingDamageIncrease_Moderate = 89,
    ContinentWide_WhiteLightOutgoingDamageIncrease_Major = 90,
    ContinentWide_WhiteLightOutgoingDamageIncrease_Potent = 91,

    ContinentWide_PurpleEntropyOutgoingDamageIncrease_Minor = 92,
    ContinentWide_PurpleEntropyOutgoingDamageIncrease_Moderate = 93,
    ContinentWide_PurpleEntropyOutgoingDamageIncrease_Major = 94,
    ContinentWide_PurpleEntropyOutgoingDamageIncrease_Potent = 95,

    /// <summary>
    /// Eleven dev-only spawners sit after the buffs, so the tier arithmetic above holds only for 44
    /// to 95.
    /// </summary>
    DevOnly_SpawnMission_StealthAssassination = 96,
    DevOnly_SpawnMission_BossTower = 97,
    DevOnly_SpawnMission_Battleground = 98,
    DevOnly_SpawnMission_BossGang = 99,
    DevOnly_SpawnMission_LavaEscape = 100,
    DevOnly_SpawnMission_UmbraVortex = 101,
    DevOnly_SpawnMission_SurfaceSupplyDepotMeteorStormMission = 102,
    DevOnly_SpawnMission_FixTheAnachronisms = 103,
    DevOnly_SpawnMission_JourneyToPerfection = 104,
    DevOnly_SpawnMission_ScoutEscape = 105,
    DevOnly_SpawnMission_DraconiteDunk = 106,

    /// <summary>
    /// Length is one past the last spawner, so it equals the member count before it.
    /// </summary>
    Length = 107,
}
