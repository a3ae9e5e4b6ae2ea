/*
 * Declares only types: enumerations that name fixed sets of integer values, and four delegate
 * types that fix the parameters and return type of callbacks. None of them holds state or runs
 * logic, so there is no order of calls to keep. Most enums take implicit values counting up from 0
 * in declaration order, and many end with a Length member whose value equals the number of members
 * before it. A few set values explicitly instead. The difficulty levels start at 1, and
 * RegionFilterType is a bit set meant to be combined with the | operator.
 */
using System;

#pragma warning disable 1591

/// <summary>
/// Values are positional. Inserting a member anywhere but just before Length shifts the number of
/// every later member. None is 0, so an unassigned field of this type reads as None.
/// </summary>
public enum OptOutType {
    None,
    PlayerJustEnteredRegionWithAWindstorm,
    PlayerJustEnteredOfHigherTierThanContinentAndHigherTierThanPreviousChunk,
    PlayerJustEnteredASettlement,
    PlayerJustEnteredWorldMap,
    PlayerJustGotTierOrb,
    PlayerJustEnteredMissionArea,
    PlayerJustEnteredOceanRegionOnWorldMap,
    PlayerJustReceivedGuardianPowerScroll,
    PlayerJustTalkedToHearthGuardianStoneAboutGuardianPowerScroll,
    PlayerJustOpenedGuardianPowersMenuOnMap,
    PlayerJustOpenedLearnNewSpellMenu,
    PlayerJustEnteredSecretMissionArea,
    PlayerJustEnteredInteriorThatIsNotLieutenantOrOverlord,
    PlayerJustHitAMonsterWithSomethingItHadResistanceAgainstInIntroMission,
    PlayerJustPickedUpLongRangeSpellInIntroMissionOrSettlement,
    PlayerJustWalkedByAGraveInIntroMission,
    PlayerJustGot11thOrMoreInventorySlotInIntroMissionOrSettlementOrStashRoom,
    PlayerJustDied,
    PlayerJustEnteredCompletelyDarkRoomWithNoLightEnchant,

    /// <summary>
    /// Length is a sentinel rather than a real case. Twenty members precede it, so it equals 20,
    /// and a loop from 0 while below Length visits None and all 19 others.
    /// </summary>
    Length
}

/// <summary>
/// Only two members exist. A zero-initialized value is None, so ForceAbsolutelyAnywhere (1) appears
/// only where it is assigned explicitly.
/// </summary>
public enum Override {
    None,
    ForceAbsolutelyAnywhere,
}

/// <summary>
/// Numbering starts at None = 0 and rises by one per member. For example, Fireball is 1, Heal is 27
/// and Flameout is 78.
/// </summary>
public enum ParticlePattern {
    None,
    Fireball,
    FireballNoGlow,
    BallLightning,
    CreepingDeath,
    FireTouch,
    IceBurst,
    DeathRingBurst,
    GenericFireSniperShot,
    EnergyPulseDeath,
    TidalPulse,
    SummonedRockDeath,
    MeteorTrail,
    LightSnake,
    BallOfLight,
    LightningCloudAttack,
    ShrinkShot,
    SeizeShot,
    ItemSparkles,
    DragonBreath,
    MagmaBlob,
    MiasmaBlob,
    DecoyFireworks,
    DesertBurrower,
    IcicleLeaper,
    StandardCharacterDeath,
    StandardMonsterDeath,
    Heal,
    RestoreMagic,
    FireDamageOverTime,
    BasicHit,
    ObjectDustyExplosion,
    RideTheLightning,
    InvisibleLightSource,
    VisuallyFlaming,
    VisuallyIcy,
    VisuallyEsperLightning,
    JustEnteredChunkInvincibility,
    ConcentratingOnSpellCrest,
    FrostSlowing,
    WaterShield,
    FireShield,
    EarthShield,
    AirShield,
    StormDash,
    SplashBack,
    MinorLivingFire,
    WaterDrillAttack,
    HealMinor,
    RestoreMagicMinor,
    InsectBurst,
    MiasmaWhip,
    PlasmaBolt,
    IceShard,
    UrbanPredatorPlasmaShot,
    UrbanPredatorMissileFire,
    LavaWaterfall,
    SmallFireballShrapnel,
    UrbanCrawlerOutOfControl,
    GiantFireballShrapnel,
    UrbanCrawlerMainCannonShot,
    StormySineAttack,
    SmallMiasmaShrapnel,
    InvisibleLightSourceSmall,
    WarpGate,
    HealingTouch,
    StormFist,
    FireFlare,
    BattlefieldCommandFlare,
    PlasmaBoltYellow,
    PlasmaBoltRed,
    WaterSpinAttack,
    LuminanceSineAttack,
    FastWaterSpinAttack,
    EnemyTidalPulse,
    TeleportTracerFlare,
    LeafyWhip,
    ClingingFetor,
    Flameout,

    /// <summary>
    /// Length evaluates to 79, because 79 members from None through Flameout precede it. An array
    /// sized by Length therefore has one slot per pattern, including None.
    /// </summary>
    Length
}

/// <summary>
/// These names reuse suffixes from PercentageBarSize, but the two enums are numbered separately.
/// Here s50_6 is 0, while in PercentageBarSize it is 2. Casting one to the other by integer value
/// would therefore pair different members.
/// </summary>
public enum PercentBarImage {
    s50_6,
    s100_12,
}

/// <summary>
/// This enum has no [Flags] attribute, so its members are plain 0, 1 and 2. OR-ing AllowNegatives
/// (1) with DrawPercentSign (2) gives 3, which matches no member.
/// </summary>
public enum PercentBarType {
    Normal,
    AllowNegatives,
    DrawPercentSign,
}

public enum PercentageBarSize {
    s32_6,
    s40_6,
    s50_6,
    s75_6,
    s75_12,
    s100_12,
}

/// <summary>
/// Values are explicit and run from 1 to 6, matching the digit after the d in each name. No member
/// is 0, so a zero-initialized field of this type holds a value that Enum.IsDefined rejects and no
/// named case of a switch matches.
/// </summary>
public enum PlatformingDifficultyLevel {
    d1_IHaveNoDesireToBeTheGuy = 1,
    d2_IAmAfraidOfHeights = 2,
    d3_ICanJumpThankYou = 3,
    d4_TheyMistakeMeForACertainPlumber = 4,
    d5_IAmNotTheGuyButIAmClose = 5,
    d6_IAmAlreadyTheGuy = 6,
}


/// <summary>
/// None is 0, so a collision value that is never set reads as None rather than as either player
/// source.
/// </summary>
public enum PlayerCollisionType
{
    None,
    FromActivePlayer,
    FromInvinciblePlayer

}

public enum PlayerInteractionInterfaceType {
    None,
    StoryInterface,
    CraftingInterface_Spellgem,
    ChangeDifficultyInterface,
    AdviserGuardianStone,
    GuardianPowerInterface,
    ViewCityStructuresInterface,
    MissionExit,
    ViewMissionDetails,
    InteriorFastTravelExit
}

/// <summary>
/// Closed is 0. A newly created PlayerType array therefore starts with every slot Closed until it
/// is filled.
/// </summary>
public enum PlayerType {
    Closed,
    Open,
    Player,
    AI
}

public enum PlayerWorldMapStatus {
    Normal,
    InDeepSeaShip,
}

/// <summary>
/// SinglePlayer is 0 and is therefore the value of any ProcessMode field that is never assigned.
/// </summary>
public enum ProcessMode {
    SinglePlayer,
    MultiplayerServer,
    MultiplayerClient
}

/// <summary>
/// Any method taking one ZenmevelMouseInput and returning bool fits this delegate. When several
/// handlers are combined into one multicast delegate, invoking it returns only the last handler's
/// result.
/// </summary>
public delegate bool RawGUIMouseEventHandler( ZenmevelMouseInput MouseInput );

public enum RegionDetailWindowEntryType {
    Normal,
    Mission,
}

/// <summary>
/// Each member is a distinct power of two, so any mix fits in one value. For example, HasResources
/// | IsScouted is 8 | 512 = 520, and (value &amp; HasResources) != 0 tests a single bit.
/// HasFlag(None) is always true, so checking for no filters needs == None instead.
/// </summary>
[Flags]
public enum RegionFilterType {
    None = 0,
    IsUnscouted = 1,
    HasMonsterNests = 2,
    /// <summary>
    /// HasMonsterNests (2) and HasNoMonsterNests (4) are separate bits, as are IsUnscouted (1) and
    /// IsScouted (512). The type itself therefore allows both members of a pair to be set in one
    /// value.
    /// </summary>
    HasNoMonsterNests = 4,
    HasResources = 8,
    HasUsableWindShelter = 16,
    IsNotHostileTerrain = 32,
    IsOnSafeTravelNetwork = 64,
    CanBeSeenByCurrentCivLevel = 128,
    IsWithinSameSuperRegion = 256,
    IsScouted = 512,
    HasHearthGuardian = 1024,
    HasBasicShelter = 2048,
    HasAnyGuardian = 4096,

    /// <summary>
    /// Length is 8192, which is 2 to the 13th power and the next bit after HasAnyGuardian (4096).
    /// All thirteen flags together sum to 8191, which is Length minus 1. OR-ed into a filter,
    /// Length would set a bit of its own.
    /// </summary>
    Length = 8192
}

public enum RegionType {
    None,
    IceAgeSnowyPlains,
    JunkyardCrates,
    Grasslands,
    GrasslandsWithTreeClumps,
    IceAgeSnowyWoods,
    IceAgeThawingPlains,
    IceAgeThawingWoods,
    SmallTown,
    LavaFlats,
    Desert,
    TemperateForestEvergreen,
    TemperateForestDeciduous,
    TheDeep,
    Swamp,
    Ocean,
    OceanShallows,
    DeepSeaPort,

    /// <summary>
    /// Length equals 18: None plus seventeen region types.
    /// </summary>
    Length
}


public enum ResponseType {
    Normal,
    Short,
    VeryShort
}

/// <summary>
/// GameStart is 0, so a RunStatus field reads as GameStart until it is changed.
/// </summary>
public enum RunStatus {
    GameStart,
    Running,
    Paused
}

public enum ScrollingDirection {
    None,
    Up,
    Down,
    Left,
    Right,
    /// <summary>
    /// Length is 5, one past Right (4), so it counts None along with the four directions.
    /// </summary>
    Length
}

/// <summary>
/// AccessibleOnly is 0 and is what an unset value of this type holds.
/// </summary>
public enum SeedAvailability{
    AccessibleOnly,
    CanBeSeededOnInaccessible,
}

public enum SeedingBlobType{
    None,
    Even,
    SquishyWaterBaloon,
    /// <summary>
    /// Length is 3 here, counting None, Even and SquishyWaterBaloon.
    /// </summary>
    Length,
}

/// <summary>
/// The members are numbered 0 to 3 in the order written. VALID_LITERAL_IP_ADDRESS is 0, so a result
/// variable that is never assigned reads as that success case rather than as a failure.
/// </summary>
public enum ServerAddressResolutionResultType {
    /// <summary>
    /// Means that the address we passed was actually a literal IP address and it was valid. DNS lookup was not performed.
    /// </summary>
    VALID_LITERAL_IP_ADDRESS,

    /// <summary>
    /// Means that the address we passed was not actually a literal IP address, so it was passed to the DNS system for
    /// lookup, and that lookup returned a valid IP address.
    /// </summary>
    FOUND_IP_ADDRESS_FROM_DNS_LOOKUP,

    /// <summary>
    /// Means that the address we passed was not actually a literal IP address, so it was passed to the DNS system for
    /// lookup, and that lookup returned an error. Most frequently that it was unable to resolve the hostname the player
    /// entered into an IP address. But could also mean a lot of other things if DNS is screwed up somehow.
    /// </summary>
    HOST_NOT_FOUND,

    /// <summary>
    /// Means that the address we passed was not actually a literal IP address, and it was not valid and did not parse
    /// correctly as a legal hostname. This is for if it fails outright on an absurd string.
    /// </summary>
    MALFORMED_SERVER_ADDRESS,
}

/// <summary>
/// Invalid is 0, so a zero-initialized ShaderType holds Invalid rather than Normal.
/// </summary>
public enum ShaderType {
    Invalid,
    Normal,
    Additive,
    PartialBlend,
    Multiplicative,
    InverseAdditive,
    InverseAdditiveWithAlpha,
    AdditiveAffectsLighting,
    Experimental,
    NormalAffectsLighting,
    HSV,
    HSVAdditive,
    NormalImmuneToDiffuseOffsets,
    InvisibleAffectsLighting,
    InverseSubtractive,
}

public enum SkyType {
    None,
    IceAgeSky,
    IceAgeSkyLightSnow,
    ThawingSky,
    ThawingLightSnow,
    JunkyardGreenClouds,
    LavaFlats,
    WarmAreaSunny,
    WarmAreaRainy,
    DesertBurning,
    DesertBlowingSand,
    BlackRain,
    /// <summary>
    /// Length is 12, one past BlackRain (11).
    /// </summary>
    Length,
}

/// <summary>
/// Random is 0 and therefore the default SortMethod.
/// </summary>
public enum SortMethod
{
    Random,
    LowestAvailable,
    HighestAvailable,
    LeftmostAvailable,
    RightmostAvailable,
    LeftmostThird,
    RightmostThird,
    CenterMovingLeft,
    CenterMovingRight,
}

public enum SoundType{
    GeneralSound,
    Interface,
}

public enum SpecialShader {
    None,
    UV,
}

/// <summary>
/// None is 0, and the rest run from d512 = 1 to d128 = 12 in declaration order. Their numbers do
/// not follow the sizes written in the names.
/// </summary>
public enum SpriteDict
{
    None,
    d512,
    d512_512,
    d1024,
    d1024_1024,
    d1024_1024_512,
    d1024_512,
    d1024_1024_1024_1024,
    d1024_1024_256,
    d1024_1024_1024,
    d128_128,
    d64,
    d128
}

/// <summary>
/// Handlers must take the world name, the user name and three settings, in this order.
/// PlatformingDifficultyLevel has no member at 0, so a caller passing default for it hands over an
/// unnamed value.
/// </summary>
public delegate bool StartNewWorldPopupInputDelegate( string WorldName, string Username, GameStartType GameStartType,
                                                     CombatDifficultyLevel CombatDifficultyLevel,
                                                     PlatformingDifficultyLevel PlatformingDifficultyLevel );
/// <summary>
/// Values are explicit, from 1 to 5, and 0 has no member, exactly as with
/// PlatformingDifficultyLevel.
/// </summary>
public enum StrategicDifficultyLevel {
    d1_Forgiving = 1,
    d2_Restless = 2,
    d3_Wily = 3,
    d4_Vicious = 4,
    d5_Absurd = 5,
}

public enum StrategyMapTaskType
{
    None,
    ExploreRegion,
    BuildWindShelter,
    EndTurn,
    MigrateLonerNPC,
    PayOffBandits,
    LinkNode,
    UnlinkNode,
    DestroyPylon,

    /// <summary>
    /// Length is 9, one past DestroyPylon (8).
    /// </summary>
    Length
}

/// <summary>
/// Strategy-prefixed members hold values 0 to 5, and City-prefixed members hold 6 to 12, with
/// CityMenu at 6. A comparison against CityMenu splits the two groups only while new members are
/// added inside the matching block.
/// </summary>
public enum StrategyOrCityElement
{
    StrategyMenu,
    StrategyTaskExplanation,
    StrategyResourceBar,
    StrategyRegion,
    StrategyNPCList,
    StrategyOverview,


    CityMenu,
    CityTaskExplanation,
    CityResourceBar,
    CityCell,
    CityNPCList,
    CityStructureList,
    CityOverview,
}

public enum SummaryIconType
{
    None,
    FixedNonMilitary,
    MobileNonMilitary,
    FixedMilitary,
    MobileMilitary,
}

/// <summary>
/// There is no None here. Rare is 0 and is the default, and Length is 4.
/// </summary>
public enum SuperRegionSeedingType
{
    Rare,
    SemiRare,
    LessCommon,
    Common,

    Length
}

public enum SuperRegionShapeType{
    Blob,
    Horizontal,
    Vertical,
}

public enum SuperRegionType{
    None,
    Grassland,
    IceAgeGeneral,
    Junkyard,
    IceAgeThawing,
    SmallTown,
    LavaFlats,
    Desert,
    TemperateForestEvergreen,
    TemperateForestDeciduous,
    TheDeep,
    Swamp,
    Ocean,
    DeepSeaPort,

    /// <summary>
    /// Length is 14: None plus thirteen super region types. This is not the same count as
    /// RegionType's 18, so the two enums cannot be indexed in parallel.
    /// </summary>
    Length
}

/// <summary>
/// VitalSuppliesYouAreShortOn is 0 and is the default view. The rest follow at 1 to 4 in order.
/// </summary>
public enum SuppliesView
{
    VitalSuppliesYouAreShortOn,
    DeveloperHijinks,
    Reference,
    LessImportantSuppliesToPursue,
    WhereToFind,
}

/// <summary>
/// Guarding is 0, so an unset status reads as Guarding rather than as any of the later states.
/// </summary>
public enum TacticalUnitWorldStatus {
    Guarding,
    Pillaging,
    Destroyed,
    PaidOff,
}

public enum TextureLayerType {
    CopyOver,
    Lerp,
    Diffuse,
    DiffuseLerp,
}

public enum TileBehaviorType {
    Normal,
    WindstormLostAt,
    OutdoorWorldMapEntrance,
    DoNotAlterTilesFurther,
    EntitySeedSurfaceNonInteractiveOnly,
    EntitySeedUndergroundNonInteractiveOnly,
    EntitySeedUndergroundAny,
    EntitySeedSurfaceAny,
    EntitySeedUndergroundGoodies,
    EntitySeedSurfaceOrUndergroundAny,
    OutdoorCrossChunkInward,
    OutdoorCrossChunkOutward,
    EntitySeedInteriorEXPPickup,
    /// <summary>
    /// The numbered goodies run from EntitySpecialGoodie1 = 13 to EntitySpecialGoodie9 = 21, then
    /// EntitySpecialGoodie0 = 22. The digit in each name is not its value, and 0 sorts last.
    /// </summary>
    EntitySpecialGoodie1,
    EntitySpecialGoodie2,
    EntitySpecialGoodie3,
    EntitySpecialGoodie4,
    EntitySpecialGoodie5,
    EntitySpecialGoodie6,
    EntitySpecialGoodie7,
    EntitySpecialGoodie8,
    EntitySpecialGoodie9,
    EntitySpecialGoodie0,
    NormalButDoNotChangeBehaviorType,

    /// <summary>
    /// Length is 24, one past NormalButDoNotChangeBehaviorType (23).
    /// </summary>
    Length
}

public enum TileLayerFunction {
    BG,
    BGForward,
    CenterWater,
    CenterWalls,
    ForegroundMain,

	/// <summary>
	/// Length is 5, matching the five layer functions from BG (0) through ForegroundMain (4).
	/// </summary>
	Length
}

/// <summary>
/// The Unused-named members sit between real layers and hold real positions. For example, Unused5
/// is 2 and Unused7 is 4. Removing or moving any of them renumbers every member after it.
/// </summary>
public enum TileLayerType {
    None,
    BackgroundScrubCanadianBlueJointThawing,
    Unused5,
    WaterDeadSea,
    Unused7,
    Unused8,
    BackgroundScrubCanadianBlueJointGreen,
    ScrubCanadianBlueJointGreen,
    ScrubCanadianBlueJointThawing,
    BackgroundScrubCanadianBlueJointSnow,
    ScrubCanadianBlueJoint,
    BackgroundScrubCanadianBlueJoint,
    SnowPlants,
    ScrubCanadianBlueJointSnow,
    FloorConcrete,
    DeadPlants,
    BackgroundSnowPlants,
    Unused9,
    Unused10,
    Unused11,
    Unused12,
    Unused13,
    Unused14,
    Unused3,
    Unused4,
    BackgroundScrubCanadianBlueJointFire,
    ScrubCanadianBlueJointFire,
    MudDeep,
    Unused2,
    Unused6,
    Unused,
    SandEdge,
    BackgroundSandEdge,
    Unused15,
    Unused16,
    Unused17,
    Unused18,
    ShadowFloorEdgeRocks,
    Unused19,
    ShadowFloorEdgeClouds,
    LavaFlowing,
    LavaFlowing2,
    LavaFlowing3,
    WallWarpGate,
    Mud,
    BackgroundDeadPlants,
    CaveMud,
    Lava,
    Sand,
    Lava2,
    Lava3,
    Lava4,
    Lava5,
    DryGrass,
    DryGrass2,
    DryGrass3,
    PineNeedles,
    PineNeedles2,
    Rocky,
    Snow2,
    Snow3,
    Snow4,
    Snow5,
    ThawingSnow,
    ThawingSnow2,
    Mud2,
    Mud3,
    CaveMud2,
    Sand2,
    Rock,
    Rock2,
    Rocky2,
    GreenGrass,
    Deep,
    Deep2,
    SwampGround,
    Snow3Angled,
    Snow5Angled,
    SwampGroundAngled,
    ThawingSnowAngled,
    DeepAngled,
    Deep2Angled,
    DryGrassAngled,
    DryGrass2Angled,
    DryGrass3Angled,
    GreenGrassAngled,
    Lava3Angled,
    Lava5Angled,
    PineNeedlesAngled,
    PineNeedles2Angled,
    RockAngled,
    Rock2Angled,
    RockyAngled,
    Rocky2Angled,
    SandAngled,
    Sand2Angled,
    WallBathroomTile,
    WallBathroomTile2,
    WallBathroomTile3,
    WallBrick,
    WallBrick2,
    WallBrick3,
    WallBrick4,
    WallBrick5,
    WallBrick6,
    WallBrick7,
    WallBrick8,
    WallBrushedSteel,
    WallCorrodedMetal,
    WallCottage,
    WallCottageDark,
    WallCrustyConcrete,
    WallCrustyConcrete2,
    WallDesert,
    WallDesert2,
    WallFarFuture,
    WallFarFuture2,
    WallFarFuture3,
    WallFarFuture4,
    WallFarFuture5,
    WallFarFuture6,
    WallGreenGrowth,
    WallIceAge,
    WallIceAge2,
    WallIceAge3,
    WallIceAgeBasement,
    WallIceAgeBasement2,
    WallKitchenTile,
    WallKitchenTile2,
    WallLogs,
    WallLogs2,
    WallMarble,
    WallOldBasement,
    WallOpalTile,
    WallPlaster,
    WallPlaster2,
    WallRuralBrown,
    WallRusty,
    WallSilverStucco,
    WallSlime,
    WallSlime2,
    WallStone,
    WallStone2,
    WallStone3,
    WallStoneTile,
    WallWhite,
    WallWhite2,
    WallWhite3,
    WallWood,
    FloorCarpet,
    FloorCarpet2,
    FloorCarpet3,
    FloorCarpet4,
    FloorCarpet5,
    FloorCarpet6,
    FloorCarpet7,
    FloorConcrete2,
    FloorWood,
    FloorWood2,
    FloorWood3,
    FloorWood4,
    FloorWood5,
    FloorWood6,
    FloorWood7,
    FloorWood8,
    FloorCarpetAngled,
    FloorCarpet2Angled,
    FloorCarpet3Angled,
    FloorCarpet4Angled,
    FloorCarpet5Angled,
    FloorCarpet6Angled,
    FloorCarpet7Angled,
    FloorConcreteAngled,
    FloorConcrete2Angled,
    FloorWoodAngled,
    FloorWood2Angled,
    FloorWood3Angled,
    FloorWood4Angled,
    FloorWood5Angled,
    FloorWood6Angled,
    FloorWood7Angled,
    FloorWood8Angled,
    FloorIceAge,
    FloorIceAgeAngled,
    FloorIceAge2,
    FloorIceAge2Angled,
    FloorStoneBlock,
    FloorStoneBlock2,
    FloorStoneBlock3,
    FloorStoneBlock4,
    FloorStoneBlock5,
    FloorStoneBlock6,
    FloorStoneBlock7,
    FloorStoneBlockAngled,
    FloorStoneBlock2Angled,
    FloorStoneBlock3Angled,
    FloorStoneBlock4Angled,
    FloorStoneBlock5Angled,
    FloorStoneBlock6Angled,
    FloorStoneBlock7Angled,
    CopyBGFromTileAbove,
    Inaccessible,
    FloorShadow2Angled,
    ShadowRocks,
    ShadowFloorEdge,
    ShadowFloorEdgeLessDestroyed,
    ShadowFloorEdgePristine,
    ShadowFloorEdgePristine2,
    WallDesert3,
    TopSolidPlatform,
    CopyBGFromTileBelow,
    MudRocky,
    MudRocky2,
    MudRockyAngled,
    WallBrick4Deep,
    MudSwamp,
    CopyCenterWaterFromTileAboveIfWaterOrLava,
    OceanFloor,
    OceanFloor2,
    OceanFloorAngled,
    OceanFloor2Angled,
    WaterOcean,
    OceanBackground,
    BlackPlants,
    BackgroundBlackPlants,
    WaterBlack,
    WallDeepBasement,
    WallDeepPlaster,
    CopyBGFromFirstNonEmptySide,
    Snow6,
    Snow7,
    Snow8,
    RockyBackground,
    RockyBackground2,
    RockyBackground3,
    RockyBackground4,
    RockyBackground5,
    RockyBackground6,
    DesertCrystal,
    DesertCrystal2,
    LavaCrystal,
    LavaCrystal2,
    OceanCrystal,
    OceanCrystal2,
    OceanCrystal3,
    DeepCrystal,
    DeepCrystal2,
    CrystalCave,
    CrystalCave2,
    CrystalCave3,
    CrystalCave4,
    CrystalCave5,
    CrystalCave6,
    CrystalCave7,
    CrystalCave8,
    CrystalCave9,
    CrystalCave10,
    GlassVisible,
    GlassTransparent,

	/// <summary>
	/// Length is 259, one past GlassTransparent (258).
	/// </summary>
	Length
}

public enum TilePointOfInterestType {
    None,
    Explored,
    Unexplored,
}

/// <summary>
/// None is 0 and is the default. XY, X and Y follow at 1, 2 and 3.
/// </summary>
public enum TileType {
    None,
    XY,
    X,
    Y
}

public enum TimePeriod {
	None,
    AncientUnknown_WildGardenAge,
    Ancient4th_BronzeAge,
    Ancient3rd_TimeOfMagic,
    Ancient1st_Medieval,
    Modern4th_PreIndustrial,
    Modern5th_IndustrialRevolution,
    Modern6th_Contemporary,
    Modern9th_IceAge,
    Modern30th_AfterPeople,

    /// <summary>
    /// Length is 10: None plus nine time periods, from AncientUnknown_WildGardenAge (1) to
    /// Modern30th_AfterPeople (9).
    /// </summary>
    Length
}

public enum TooltipAnchoringType {
    None,
    Up,
    RightEdgeOfTheScreenCenteredVertically,
}

public enum TooltipLinePriorityType {
    Normal,
    DropdownItem,
}

public enum UVUseType {
    None,
    Basic,
    ExtendedTiled,
    ExtendedStretched
}

public enum UnitTypeTextLinesType{
    Normal,
    IgnorePlayer,
    Buy,
}

/// <summary>
/// There is no None here, so KillEnemy is 0 and the default style. The values do not line up with
/// UnlockConditionType, where 0 is None and KillEnemy_GiantAmoeba_8 is 1.
/// </summary>
public enum UnlockConditionStyle {
    KillEnemy,
    DiscoverSettlementFromTimePeriod,
    ImpossibleToUnlock,
    ReachDepthInRegionType,
    FindStashRoomInTypeOfBuildingOfTier,
    DestroyAllMonstersInSurfaceChunkOfRegionTypeOfTier,
    KillEnemyOfTier,
    UnlockedWhenContinentCountReachesX,
    WinNumberOfMissions,
    WinNumberOfMissionsOfType,
}

/// <summary>
/// Blank lines separate groups visually but do not affect numbering. Each member's value is its
/// position, counting None as 0.
/// </summary>
public enum UnlockConditionType {
    None,

    KillEnemy_GiantAmoeba_8,
    Unused1,

    TimePeriod_Ancient4th_BronzeAge,
    TimePeriod_Ancient3rd_TimeOfMagic,
    TimePeriod_Ancient1st_Medieval,
    TimePeriod_Modern4th_PreIndustrial,
    TimePeriod_Modern5th_IndustrialRevolution,
    TimePeriod_Modern6th_Contemporary,
    TimePeriod_Modern9th_IceAge,
    TimePeriod_Modern30th_AfterPeople,
    ImpossibleToUnlock,

    ReachDepthInRegionType_OceanShallows_3,
    ReachDepthInRegionType_DeciduousForest_4,
    ReachDepthInRegionType_Desert_2,
    ReachDepthInRegionType_SmallTown_2,

    FindStashIn_Pyramid_Tier3,
    FindStashIn_Pyramid_Tier4,

    ReachDepthInRegionType_EvergreenForest_2,

    FindStashIn_LavaTower_Tier3,
    FindStashIn_DeepHouse_Tier5,

    DestroyAll_Grasslands_2,
    DestroyAll_SmallTown_3,

    FindStashIn_IceAgeBuilding_Tier4,

    KillEnemy_SkelebotSniper_30_Tier5,

    KillEnemy_SkelebotDwarves_30_Tier3,

    KillEnemy_Bats_100,
    KillEnemy_Bats_50,

    KillEnemy_SkelebotCenturion_30,
    KillEnemy_Skelebots_80,

    KillEnemy_Utahraptor_100,

    KillEnemy_Amoebas_100,

    KillEnemy_Eagles_10,
    KillEnemy_EagleDivers_10,

    KillEnemy_Espers_40,

    KillEnemy_SkelebotSniper_150,

    KillEnemy_UrbanCrawler_30_Tier5,

    KillEnemy_WaterEsper_40,
    KillEnemy_DesertBurrower_80,
    KillEnemy_IceBat_200,
    KillEnemy_Esper_60,
    KillEnemy_GiantRedAmoeba_8,
    KillEnemy_SkelebotGiant_5,
    KillEnemy_GiantShadowBat_16,
    KillEnemy_GreenFairy_40,
    KillEnemy_GiantAmoeba_12,

    UnlockedWhenContinentCountReaches_2,
    UnlockedWhenContinentCountReaches_3,

    FindStashIn_Townhouse_Tier1,

    ReachDepthInRegionType_Desert_4,
    ReachDepthInRegionType_SmallTown_4,

    DestroyAll_Desert_2,

    ReachDepthInRegionType_Swamp_10,

    KillEnemy_WaterEsper_60,

    UnlockedWhenContinentCountReaches_4,

    /// <summary>
    /// The number at the end of each name is not the enum value. For example, WinNumberOfMissions_2
    /// is 55 and WinNumberOfMissions_60 is 88.
    /// </summary>
    WinNumberOfMissions_2,
    WinNumberOfMissions_3,
    WinNumberOfMissions_4,
    WinNumberOfMissions_BossTower_3,
    WinNumberOfMissions_Battleground_3,
    WinNumberOfMissions_6,
    WinNumberOfMissions_10,
    WinNumberOfMissions_12,
    WinNumberOfMissions_20,
    WinNumberOfMissions_30,

    KillEnemy_Utahraptor_5,

    WinNumberOfMissions_UmbraVortex_3,
    WinNumberOfMissions_UmbraVortex_5,
    WinNumberOfMissions_UmbraVortex_20,
    WinNumberOfMissions_UmbraVortex_30,
    WinNumberOfMissions_BossTower_10,
    WinNumberOfMissions_16,
    WinNumberOfMissions_JourneyToPerfection_5,
    WinNumberOfMissions_LavaEscape_10,

    KillEnemy_SeaWorm_4,

    KillEnemy_Utahraptor_500,

    ReachDepthInRegionType_DeciduousForest_6,

    KillEnemy_WillOTheWisp_100,
    KillEnemy_WillOTheWisp_500,

    WinNumberOfMissions_24,
    WinNumberOfMissions_28,
    WinNumberOfMissions_34,
    WinNumberOfMissions_38,
    WinNumberOfMissions_42,
    WinNumberOfMissions_46,
    WinNumberOfMissions_50,
    WinNumberOfMissions_54,
    WinNumberOfMissions_58,
    WinNumberOfMissions_60,

    /// <summary>
    /// Length is 89, one past WinNumberOfMissions_60 (88).
    /// </summary>
    Length
}

/// <summary>
/// VitalUnlockablesToPursue is 0 and the default. The two counting views are the last members, at 4
/// and 5.
/// </summary>
public enum UnlockablesView
{
    VitalUnlockablesToPursue,
    DeveloperHijinks,
    ReferenceAll,
    LessImportantUnlockablesToPursue,
    IncompleteCountingOnly,
    CompleteCountingOnly,
}

/// <summary>
/// Because the return type is void, invoking a multicast instance of this delegate runs every
/// subscribed handler in order and yields nothing. Each handler receives the NPC's long ID and a
/// ZenmevelRectangle.
/// </summary>
public delegate void UpdateNPCListZoneDelegate( long NPCID, ZenmevelRectangle ScreenRectangle );
/// <summary>
/// This has the same shape as the NPC list delegate, but it is keyed by a MaterialType value
/// instead of an NPC ID.
/// </summary>
public delegate void UpdateResourceBarZoneDelegate( MaterialType ResourceType, ZenmevelRectangle ScreenRectangle );

/// <summary>
/// Dynamic is 0, and None comes last at 3. Unlike most enums here, a zero-initialized Visibility
/// reads as Dynamic rather than None.
/// </summary>
public enum Visibility{
    Dynamic,
    Static,
    Always,
    None
}

/// <summary>
/// None is 0, so an unset WaterType holds None. AcidWater is 1 and Lava is 2.
/// </summary>
public enum WaterType {
	None,
	AcidWater,
	Lava,
}

public enum WeakspotType {
    None,
    ExtraDamage_100Percent,
    TemporarilySlowMovement,
    TriggerCounterAttack,
    JamAndReduceDamageTo25Percent,
    ReduceDamageTo10Percent,
    IceOnly_TemporarilySlowMovement,
    CounterSpawnGreenAmoebas,

    /// <summary>
    /// Length is 8, counting None and the seven weakspot kinds before it.
    /// </summary>
    Length
}
