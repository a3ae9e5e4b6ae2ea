/*
 * Holds one configuration record per game entity type, plus the shared static tables built from
 * those records. Initialize runs three phases in a fixed order. First it constructs a record for
 * every enum value; each constructor picks the Actor or StaticObject category through a large
 * switch and lets the matching sub-data initialize the type. Next it overlays collision sizes,
 * image offsets, entrances and weakspots read from a versioned text file under Configuration/.
 * Last it applies derived rules and builds the Goodies and DeployableItems lists. The finished
 * records answer collision, unlock, seeding, drop and spell-speed questions, load and unload
 * images by following related types, and have their scrolling underlays advanced each frame by
 * UpdateNonSim.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Each instance describes one GameEntityType and is stored at Lookup[(int)Type]. Most public
/// fields are defaults that the constructor, the category sub-data and the disk file can overwrite,
/// and several are adjusted again by FinalizeInitializationAfterAllLoading. A value read before
/// that call may therefore not be its final value.
/// </summary>
public class GameEntityTypeData {
  /// <summary>
  /// Format number written as the first value of the external configuration file. The reader
  /// compares the file's number against this and against thresholds 2 through 9, and reads the
  /// spell collision offsets only when the file's number is at least this value. A new field
  /// therefore needs this number raised and a matching gate in
  /// DeserializeExternalConfigurationDataFrom.
  /// </summary>
  private const int EXTERNAL_CONFIGURATION_DATA_SERIALIZATION_VERSION = 10;

  public string TypeAsString = "";
  /// <summary>
  /// Starts as the enum name; the constructor replaces it with the localized "GameEntityType_Name_"
  /// value for every type except None and Length.
  /// </summary>
  public string Name = "";

  public GameEntityType Type; //this is retained merely to facilitate some caching operations
  public GameEntityType TypeForUnlockComparisons; //if not the same as the Type, this will be used when comparing ID numbers for locking/unlocking

  public GameEntityCategory Category = GameEntityCategory.None;
  public OngoingConditionType AutomaticallyHasOngoingCondition = OngoingConditionType.None;

  public bool IsSerializedToDisk = true;
  public bool IsDeadPlayer = false;

  /// <summary>
  /// Static, so it is shared by every type. After the first vengeful-ghost actor writes its health
  /// line in developer mode, later vengeful ghosts are skipped, while other scaled monsters are
  /// always written.
  /// </summary>
  private static bool MH_HasWrittenVengefulGhost = false;
  /// <summary>
  /// Created fresh in the constructor with entity collision and seed-spot seeding set. The
  /// constructor, FinalizeInitializationAfterAllLoading and CollidesWith all read or set flags on
  /// it.
  /// </summary>
  public CollisionProfile CollisionProfile; 

  public GameEntityType GetsReplacedByIfUnlocked = GameEntityType.None;

  public bool SelfDestructsIfNotStandingOnSolidGround = false;

  public float MinimumScaleMultiplier = 1f;
  public float MaximumScaleMultiplier = 1f;

  public float StartingScaleWhenCreatedByNotNull = 1f;
  public float StartingScaleRegardlessOfCreatedBy = -1f;

  
  public GameEntityTypeStaticObjectSubData StaticObjectSubData = null;
  public GameEntityTypeActorSubData ActorSubData = null;
  
  public bool CanShowHealthBar = true;
  public bool CanBeDestroyed = false;
  /// <summary>
  /// Defaults to true, but actors clear it in the constructor. Finalization also clears it for
  /// indestructible types whose collision depth is not Central, and sets
  /// CountsAsLightShadingOnMinimap for them instead.
  /// </summary>
  public bool CountsAsBlockedOnMinimapIfNotCanBeDestroyed = true;
  public bool CountsAsLightShadingOnMinimap = false;
  public bool IsTransmogrifiedEntity = false;

  public AbilityType MustHaveInfiniteUseAbilityObjectOfTypeInInventoryIfPlayer = AbilityType.None;
  public AbilityType MustHaveInfiniteUseAbilityObjectOfTypeInInventoryIfPlayer_PenaltyAbility = AbilityType.None;

  public float OffensiveValuesMultiplier = -1f;

  public float LightSourceIntensity = 0;
  public float DarknessIntensity = 0;

  public List<InventoryItem> AlwaysDropsOnDeath = null;
  public ZenmevelRandomDrawBag<DropPattern> RandomlyDropsOnDeath = null;
  /// <summary>
  /// Overwritten by AddAlwaysDropsOnDeath, AddNonMonsterDeathDropTypes and the standard and boss
  /// monster drop helpers, so the last of these helpers called decides the type.
  /// </summary>
  public GameEntityType DeathDropsType = GameEntityType.ItemDroppedOnDeath;

  public PlayerInteractionInterfaceType PlayerInteractionInterfaceType = PlayerInteractionInterfaceType.None;
  public GameEntityType CanReceivePlaceableBuilding = GameEntityType.None;
  public GameEntityType TransformsIntoUponPlayerInteraction = GameEntityType.None;
  public string MessageToShowAboutTransformationUponPlayerInteraction = "";
  public AbilityType AbilityTypeToUseWhenTransforming = AbilityType.None;
  
  public bool CountsAsSwitchForSwitchRoom = false;

  public bool IsSeededFromTopOfCell = false;
  public bool IsSeededAsGoodie = false;
  /// <summary>
  /// Checked against World.Instance by GetHasBeenUnlockedInCurrentWorld and
  /// GetIsEligibleForSpawningAsMonsterOrMinion. AddAlwaysDropsOnDeath copies a dropped material's
  /// condition into it only while it is still None.
  /// </summary>
  public UnlockConditionType MustBeUnlockedBy = UnlockConditionType.None;
  public bool ShouldBeDisplayedInUnlockListEvenIfStaticObject = false;
  /// <summary>
  /// Raised by AddAlwaysDropsOnDeath to the highest MinimumTierForBeingDropped among commodity
  /// drops. GetHasBeenUnlockedInCurrentWorld returns false for any tier below it.
  /// </summary>
  public int MinimumTierForSeeding = 0;
  
  public AnchorLocation RotationAnchorType = AnchorLocation.Down;
  public AnchorLocation RotationAnchorTypeWhenFacingWest = AnchorLocation.Length;

  public DrawFrom DrawFrom = DrawFrom.BottomCenterGameUnits;

  /// <summary>
  /// Both actor groups switch this to WithWorldFlexible in the constructor; static objects keep
  /// WithWorldNoOverlap.
  /// </summary>
  public CollisionType WithWorldStartingCollisionType = CollisionType.WithWorldNoOverlap;
  
  public DeathEffect DeathEffect = DeathEffect.Shrink;

  public bool SetEntityDescriptionForCraftingAndInventory = false;
  public string EntityDescriptionForCraftingAndInventory = "";
  public string WhereToFindDescription = "";

  /// <summary>
  /// Raised to 50 for both actor groups in the constructor; static objects keep 10.
  /// </summary>
  public int NumberPositionRechecksAllowed = 10;

  /// <summary>
  /// The constructor sets all four to 512 through SetBaseViewportCullingDistance. Finalization
  /// raises all four together when North is below the collision height plus 500.
  /// </summary>
  public int ViewportCullingDistanceWest = 0;
  public int ViewportCullingDistanceEast = 0;
  public int ViewportCullingDistanceNorth = 0;
  public int ViewportCullingDistanceSouth = 0;

  /// <summary>
  /// When IsDeployableItem is set during construction, loaded from "ItemIcons/" plus the enum name
  /// at size 32 with clamped wrapping. PreloadAllImages asks it to load if needed.
  /// </summary>
  public GameImage DeployableIcon = null;

  //This is for things that are not inventory itmes, but that you generally still want to have
  // 1 of in your immediate backpack for QoL management purposes
  public int NumberOfHighPriorityDeployableItemsToHave = 0;
  public int NumberOfLowPriorityDeployableItemsToHave = 0;

  /// <summary>
  /// Each entry's TypeData is preloaded whenever PreloadAllImages runs for this record.
  /// </summary>
  public List<OngoingCondition> StartingConditions = null;
  public List<AbilityTypeData> OtherRelatedAbilities = null;

  public bool IsImmuneToHostileTerrain = false;

  public int SuppressesMonsterSpawnersAtRange = 0;
  public bool MustBeVisibleToPlayer = false;

  public int AmountToBobUpAndDown = 0;
  public float SpeedToBobUpAndDown = 1f;

  public bool SkipsAllCollisionsFromSelf = false;
  public bool SkipsAllCollisionsWhenCreatedOnly = false;

  public int OffsetAboveTileLevelWhenSeeding = 1;

  public bool CanBeDirectlyTargetedByRangedSpells = true;

  public string[] IntermittentSoundEffects = null;
  public float MinTimeBetweenIntermittentSoundEffects = 0;
  public float MaxTimeBetweenIntermittentSoundEffects = 0;

  /// <summary>
  /// Used by CollidesWith when the caller passes Unknown depth. Finalization forces DeepBackground1
  /// for entrance-bearing types that have an interior generator.
  /// </summary>
  public GameEntityDepth EntityCollisionDepth = GameEntityDepth.DeepBackground1;
  /// <summary>
  /// Unknown means the same as the collision depth; FinalizeInitializationAfterAllLoading copies
  /// EntityCollisionDepth into it at that point.
  /// </summary>
  public GameEntityDepth EntityDrawDepth = GameEntityDepth.Unknown;

  /// <summary>
  /// Both lists are assigned by reference from ParticlePatternData, so they are shared with that
  /// pattern's data and with every other type that takes the same pattern. PreloadAllImages and
  /// UnloadAllImages walk each entry's TypeData.
  /// </summary>
  public List<NonSimEffectSpawningProfile> PerFrameNonSimEffectSpawningProfiles = null;
  public List<NonSimEffectSpawningProfile> OnDeathNonSimEffectSpawningProfiles = null;

  /// <summary>
  /// Used as the health basis in the developer-mode MonsterHealth.txt report written during
  /// finalization.
  /// </summary>
  public float InherentMaxStamina = 15;

  public bool CanCollideWithCreator = true;
  public bool CanCollideWithActorsOfTheSameAllegianceAsTheCreator = true;

  public Color MinimapBlipColor = ColorMath.White;
  public bool ShowMinimapBlip = false;
  public bool ShowHalfSizeMinimapBlip = false;
  public bool ShowMinimapBlipEvenIfNotExplored = false;

  public string SoundToPlayOnDeath = "";

  public AbilityType DeathShrapnelAbility = AbilityType.None;
  public float DeathShrapnelMagnitude = 0;

  public bool SkipsWithWorldFirstCollisionsWithTileBehaviors = false;
  //Note that this will only ever remove sand, dirt, water, and lava, nothing else
  public bool ClearsAnyTopSolidTilesBehindSelf = false;

  //If the type doesn't match the string, for example if we are using the same string twice
  public string StringToLoadTypeName = "";

  public AbilityType DeploymentMethod = AbilityType.DeployItem;

  public int DeploymentHeightOffset = 0;

  public Color DeploymentSoftOutlineColor = ColorMath.Transparent;

  /// <summary>
  /// When this is true after sub-data initialization, the constructor loads the icon and the
  /// description strings, and Initialize adds the record to DeployableItems.
  /// </summary>
  public bool IsDeployableItem = false;

  public bool DoNotRenderOrInteractAtAll = false;

  public bool HealthShouldScaleWithLargestNumberOfPlayersInChunkAtOnce = false;

  public GameEntityType[] SubExtraPieces = null;
  public bool NotAbleToMoveWithoutAppropriateChildEntity = false;
  public bool IsVisibleToPauseMenuHover = true;

  /// <summary>
  /// When this is true at the end of the constructor, CannotBeMovedAsResultOfCollision is forced
  /// true as well.
  /// </summary>
  public bool IsExtraPiece = false; //must start true for all extra pieces
  public int ThisExtraPieceChanceOfBeingAdded = 100;//for when we add debris around explosions
  public bool IfPresentAllowsParentToMove = false;
  public bool DrawsBeforeParent = false;

  public float ExtraPieceMinimumRotationSpeed = 0;

  public bool PassesAllHealthChangesToParentEntity = false;
  public bool IgnoresDamageBecauseParentTakesIt = false;
  public bool CannotBeMovedAsResultOfCollision = false;

  public bool DoesNotBlockPiercingShotsWhenHitDespiteBeingForeground = false;
  public bool DoesNotBlockPowerfulPiercingShotsWhenHit = false;
  public bool ShouldNotHealWhenDeserializingFromDisk = false;

  /// <summary>
  /// Read from the configuration file. GetMainImageOffsetX negates X for west-facing entities.
  /// </summary>
  public ZenmevelPoint MainImageOffset = ZenmevelPoint.ZeroZeroPoint;
  public int MaxNumberPerChunk = -1;

  /// <summary>
  /// When set, the two collision size values in this type's file record are still consumed but
  /// discarded, and a local message names the type.
  /// </summary>
  public bool ShouldSkipReadingCollisionsFromFile = false;

  /// <summary>
  /// Half width and height of the base collision box used by GetCollisionRectangle. They are loaded
  /// from the configuration file, then raised to at least 5 and 10 during finalization.
  /// </summary>
  public int BaseCollisionWithActorHeight = 0;
  public int BaseCollisionWithActorHalfWidth = 0;

  /// <summary>
  /// Amounts subtracted from the half width and height when either party is a spell. They are read
  /// from the file only at format 10 and later, so older files leave them at 0.
  /// </summary>
  public int CollisionWithSpellOffsetHeight = 0;
  public int CollisionWithSpellOffsetHalfWidth = 0;

  /// <summary>
  /// Default to 10 each, but every actor is reset to 0 during finalization, which runs after the
  /// file is read. File values therefore only survive for non-actors.
  /// </summary>
  public int CollisionWithWorldOffsetEast = 10;
  public int CollisionWithWorldOffsetWest = 10;

  /// <summary>
  /// Read from the file at format 9 and later, or for static objects at any format.
  /// </summary>
  public int ThisExtraPieceLocationOffsetX = 0;
  public int ThisExtraPieceLocationOffsetY = 0;
  public int BaseRotationDegrees = 0;
  public float MaxAdditionalRandomRotationDegrees = 0;
  public bool RotateThroughMaxInsteadOfReversing = false;

  public float MinRandomRotationSpeed = 0;
  public float MaxRandomRotationSpeed = 0;
  public bool RotationSpeedBasedOffParentMovementSpeed = false;
  public bool NoRotationIfParentCannotFly = false;

  /// <summary>
  /// Set by AddStandardMonsterDeathDropTypes and AddBossMonsterDeathDropTypes. If either flag is
  /// already set, a second call to either helper reports to the developer.
  /// </summary>
  public bool HasAddedStandardMonsterDeathDropTypes = false;
  public bool HasAddedBossMonsterDeathDropTypes = false;

  /// <summary>
  /// UpdateThisNonSim advances and wraps its UV offsets each frame once its texture is loaded; it
  /// is asked to load by PreloadAllImages.
  /// </summary>
  public GameImage ScrollingUnderlay = null;
  public float ScrollingUnderlayWidth = 0;
  public float ScrollingUnderlayHeight = 0;
  public float ScrollingUnderlayUVX = 0;
  public float ScrollingUnderlayUVY = 0;
  public float ScrollingUnderlayUVXSpeed = 0;
  public float ScrollingUnderlayUVYSpeed = 0;
  public FadeType ScrollingUnderlayFadeType = FadeType.None;

  /// <summary>
  /// When true, finalization preloads every image and UnloadAllImages returns without doing
  /// anything, so the images stay resident.
  /// </summary>
  public bool LoadImagesImmediatelyAndNeverUnload = false;

  /// <summary>
  /// Per-record guard for PreloadAllImages. The static unload sweeps only touch records where it is
  /// true, and UnloadAllImages clears it.
  /// </summary>
  private bool haveImagesBeenPreloaded = false;

  /// <summary>
  /// Indexed by (int)GameEntityType and sized by Length, so every enum value below Length has a
  /// slot. Initialize fills it and must run before other code dereferences its entries.
  /// </summary>
  public static readonly GameEntityTypeData[] Lookup = new GameEntityTypeData[(int)GameEntityType.Length];
  /// <summary>
  /// Filled in Lookup order during Initialize with the types whose IsSeededAsGoodie is true after
  /// finalization.
  /// </summary>
  public static readonly List<GameEntityTypeData> Goodies = new List<GameEntityTypeData>();
  /// <summary>
  /// Filled in Lookup order during Initialize with the types whose IsDeployableItem is true after
  /// finalization.
  /// </summary>
  public static readonly List<GameEntityTypeData> DeployableItems = new List<GameEntityTypeData>();

  public static readonly List<GameEntityTypeData> MissionAvailability_Battlefield = new List<GameEntityTypeData>();

  /// <summary>
  /// Builds the record for one type: enum-name defaults, a fresh CollisionProfile and 512 culling,
  /// then the category switch and sub-data initialization, then the localized strings. The language
  /// keys use StringToLoadTypeName as it stands after sub-data initialization, so a change made
  /// there redirects which keys are read. For example, Fireball with no such change reads
  /// "GameEntityType_Name_Fireball".
  /// </summary>
  public GameEntityTypeData( GameEntityType Type ) {
    this.Type = Type;
    TypeForUnlockComparisons = Type;
    this.TypeAsString = this.Type.ToString();
    this.StringToLoadTypeName = this.TypeAsString;
    this.Name = this.TypeAsString;

    this.CollisionProfile = new CollisionProfile();
    this.CollisionProfile.IsEntityForCollisions = true;
    this.CollisionProfile.SeedingType = EntitySeedingType.InteractiveEntitySurfaceOrUndergroundSeedSpotOnly;
    this.CollisionProfile.CollidesWithTopSolidDuringWorldSeedingOnly = true;
        
    this.SetBaseViewportCullingDistance( 512 );

    // False only for None and Length, which skip the localized name and keep the enum name.
    bool loadGuaranteedStrings = true;
    //this MUST be kept in sync with the other declaration of GameEntityType!
    //otherwise stuff will break in weird ways!
    switch ( this.Type ) {
      // None and Length get category None, so SetCategory creates neither sub-data object and both
      // InitializeType branches below are skipped.
      case GameEntityType.None:
      case GameEntityType.Length:
        loadGuaranteedStrings  = false;
        this.SetCategory( GameEntityCategory.None );
        break;
      // Non-spell actors get the non-spell actor collision flag, flexible world collision, 50
      // position rechecks, and an ActorSubData created by SetCategory.
      case GameEntityType.NeutralSkelebot:
      case GameEntityType.Skelebot:
      case GameEntityType.BearTrap:
      case GameEntityType.PlayerItemBag:
      case GameEntityType.PlayerItemBagB:
      case GameEntityType.PlayerItemBagC:
      case GameEntityType.ItemDroppedOnDeath:
      case GameEntityType.PlayerGhost:
      case GameEntityType.PlayerBonesGameNotYetPaused:
      case GameEntityType.Richard2:
      case GameEntityType.MoonLamp:
      case GameEntityType.PlayerJustCreatedAccountIntermediateState:
      case GameEntityType.Valeria:
      case GameEntityType.SkelebotSniper:
      case GameEntityType.Esper:
      case GameEntityType.Bat:
      case GameEntityType.FireBat:
      case GameEntityType.IceBat:
      case GameEntityType.DesertBurrower:
      case GameEntityType.MonsterNest:
      case GameEntityType.BallOfLight:
      case GameEntityType.BlueSapphireGuardianStone:
      case GameEntityType.GreenJadeGuardianStone:
      case GameEntityType.PurpleDispersiaGuardianStone:
      case GameEntityType.RedRubyGuardianStone:
      case GameEntityType.WhiteOpalGuardianStone:
      case GameEntityType.YellowCitrineGuardianStone:
      case GameEntityType.Rhino:
      case GameEntityType.SummonedRhino:
      case GameEntityType.DeprecatedDoNotRemove_WoodPlatformLarge:
      case GameEntityType.WoodPlatform:
      case GameEntityType.DeprecatedDoNotRemove_WoodPlatformSmall:
      case GameEntityType.PlayerBat:
      case GameEntityType.Jack:
      case GameEntityType.Jack2:
      case GameEntityType.Richard:
      case GameEntityType.Valeria2:
      case GameEntityType.Lin:
      case GameEntityType.Lin2:
      case GameEntityType.Darrell:
      case GameEntityType.Darrell2:
      case GameEntityType.Dave:
      case GameEntityType.Dave2:
      case GameEntityType.Marie:
      case GameEntityType.Marie2:
      case GameEntityType.SnowsuitFemale:
      case GameEntityType.SnowsuitMale:
      case GameEntityType.HeatsuitFemale:
      case GameEntityType.HeatsuitMale:
      case GameEntityType.IcicleLeaper:
      case GameEntityType.DecoyFireworks:
      case GameEntityType.MiasmaBlob:
      case GameEntityType.DouseMonsterNest:
      case GameEntityType.Justin:
      case GameEntityType.Justin2:
      case GameEntityType.Dylan:
      case GameEntityType.Dylan2:
      case GameEntityType.Samantha:
      case GameEntityType.Samantha2:
      case GameEntityType.Roxie:
      case GameEntityType.Roxie2:
      case GameEntityType.Lawrie:
      case GameEntityType.Lawrie2:
      case GameEntityType.Raya:
      case GameEntityType.Raya2:
      case GameEntityType.Thomas:
      case GameEntityType.Thomas2:
      case GameEntityType.Boris:
      case GameEntityType.Boris2:
      case GameEntityType.Melody:
      case GameEntityType.Melody2:
      case GameEntityType.Amoeba:
      case GameEntityType.GiantAmoeba:
      case GameEntityType.SkelebotGiant:
      case GameEntityType.ItemPickupWithBlacklist:
      case GameEntityType.MonsterNest2:
      case GameEntityType.HangingTrap:
      case GameEntityType.MagmaBlob:
      case GameEntityType.BlueSapphireNeutralIlariStone:
      case GameEntityType.GreenJadeNeutralIlariStone:
      case GameEntityType.PurpleDispersiaNeutralIlariStone:
      case GameEntityType.RedRubyNeutralIlariStone:
      case GameEntityType.WhiteOpalNeutralIlariStone:
      case GameEntityType.YellowCitrineNeutralIlariStone:
      case GameEntityType.SkelebotDwarf:
      case GameEntityType.JackGhost:
      case GameEntityType.Jack2Ghost:
      case GameEntityType.RichardGhost:
      case GameEntityType.Richard2Ghost:
      case GameEntityType.ValeriaGhost:
      case GameEntityType.Valeria2Ghost:
      case GameEntityType.LinGhost:
      case GameEntityType.Lin2Ghost:
      case GameEntityType.DarrellGhost:
      case GameEntityType.Darrell2Ghost:
      case GameEntityType.DaveGhost:
      case GameEntityType.Dave2Ghost:
      case GameEntityType.MarieGhost:
      case GameEntityType.Marie2Ghost:
      case GameEntityType.JustinGhost:
      case GameEntityType.Justin2Ghost:
      case GameEntityType.DylanGhost:
      case GameEntityType.Dylan2Ghost:
      case GameEntityType.SamanthaGhost:
      case GameEntityType.Samantha2Ghost:
      case GameEntityType.RoxieGhost:
      case GameEntityType.Roxie2Ghost:
      case GameEntityType.LawrieGhost:
      case GameEntityType.Lawrie2Ghost:
      case GameEntityType.RayaGhost:
      case GameEntityType.Raya2Ghost:
      case GameEntityType.ThomasGhost:
      case GameEntityType.Thomas2Ghost:
      case GameEntityType.BorisGhost:
      case GameEntityType.Boris2Ghost:
      case GameEntityType.MelodyGhost:
      case GameEntityType.Melody2Ghost:
      case GameEntityType.CrippledDragon:
      case GameEntityType.DragonBreath:
      case GameEntityType.GiantShadowBat:
      case GameEntityType.RedAmoeba:
      case GameEntityType.GiantRedAmoeba:
      case GameEntityType.UnderwaterMonsterNest:
      case GameEntityType.ItemAttractiveDroppedOnDeath:
      case GameEntityType.Eagle:
      case GameEntityType.EagleDiver:
      case GameEntityType.MonsterNestBird:
      case GameEntityType.MinorHealingAttractiveDrop:
      case GameEntityType.DeprecatedDoNotRemove_MinorMagicRestorationAttractiveDrop:
      case GameEntityType.GreenFairy:
      case GameEntityType.GreenFairyTiny:
      case GameEntityType.RedFairy:
      case GameEntityType.RedFairyTiny:
      case GameEntityType.ExperiencePointsContainer:
      case GameEntityType.UnlimitedItemCoffer:
      case GameEntityType.MessageTombstone:
      case GameEntityType.RedSlime:
      case GameEntityType.MinorLivingFire:
      case GameEntityType.WaterEsper:
      case GameEntityType.RedYellowSlime:
      case GameEntityType.Utahraptor:
      case GameEntityType.SkelebotCenturion:
      case GameEntityType.SkelebotOverlord:
      case GameEntityType.ItemPickupThatDoesNotUseWhitelistOrBlacklist:
      case GameEntityType.SummonedTornado:
      case GameEntityType.UrbanPredatorExhaust:
      case GameEntityType.UrbanPredatorMissile:
      case GameEntityType.UrbanPredator:
      case GameEntityType.UrbanCrawlerWheel:
      case GameEntityType.UrbanCrawler:
      case GameEntityType.UrbanCrawlerFlakTurret:
      case GameEntityType.UrbanCrawlerTopArmorPlate:
      case GameEntityType.UrbanPredatorLeftMissileBay:
      case GameEntityType.UrbanPredatorRightMissileBay:
      case GameEntityType.UrbanPredatorTopMissileBay:
      case GameEntityType.UrbanCrawlerWheelDestroyed:
      case GameEntityType.CrippledDragonFlying:
      case GameEntityType.ClockworkProbeWheel:
      case GameEntityType.ClockworkProbe:
      case GameEntityType.GiantGreenAmoeba:
      case GameEntityType.GreenAmoeba:
      case GameEntityType.WillOTheWisp:
      case GameEntityType.MiasmaMissile:
      case GameEntityType.CrashedLandspeederRobot:
      case GameEntityType.EnemyMissionBase:
      case GameEntityType.NeutralSkelebotMale:
      case GameEntityType.AllyMissionBase:
      case GameEntityType.AllyMinionRobotSmall:
      case GameEntityType.AllyMinionRobotLarge:
      case GameEntityType.PlayerCrate:
      case GameEntityType.AllyMissionTower:
      case GameEntityType.EnemyMissionTower_RedFire:
      case GameEntityType.EnemyMissionTower_GreenEarth:
      case GameEntityType.EnemyMissionTower_BlueWater:
      case GameEntityType.EnemyMissionTower_YellowAir:
      case GameEntityType.EnemyMissionTower_WhiteLight:
      case GameEntityType.EnemyMissionTower_PurpleEntropy:
      case GameEntityType.Carp:
      case GameEntityType.WhaleBlue:
      case GameEntityType.WhaleBlueSpawn:
      case GameEntityType.WhaleBlack:
      case GameEntityType.WhaleBlackSpawn:
      case GameEntityType.MessageSignpost:
      case GameEntityType.HeatsuitAdvancedFemale:
      case GameEntityType.HeatsuitAdvancedMale:
      case GameEntityType.RareEnchantContainer:
      case GameEntityType.AntiAirRoboticTower:
      case GameEntityType.AntiAirRoboticTower2:
      case GameEntityType.AntiAirRoboticTower3:
      case GameEntityType.AntiAirMissile:
      case GameEntityType.PlayerBonesGamePaused:
      case GameEntityType.EnemyScout:
      case GameEntityType.BattlefieldCommandFlare:
      case GameEntityType.DraconiteOverlord:
      case GameEntityType.Draconite:
      case GameEntityType.InvincibleMonsterNest:
      case GameEntityType.WaterSpinAttack:
      case GameEntityType.Jellyfish:
      case GameEntityType.MajorLivingFire:
      case GameEntityType.GiantJellyfish:
      case GameEntityType.FastWaterSpinAttack:
      case GameEntityType.SeaWorm:
      case GameEntityType.PuzzlePlanetRed:
      case GameEntityType.PuzzlePlanetBlue:
      case GameEntityType.SummonedDireButterfly:
      case GameEntityType.InsanityBurstCanister:
      case GameEntityType.Octopus:
      case GameEntityType.NeutralDraconite:
      case GameEntityType.NeutralDraconiteGhost:
      case GameEntityType.CatchupEnchantContainer:
      case GameEntityType.ClingingFetor:
        this.CollisionProfile.IsNonSpellActorForCollisions = true;
        this.WithWorldStartingCollisionType = CollisionType.WithWorldFlexible;
        this.NumberPositionRechecksAllowed = 50;
        this.SetCategory( GameEntityCategory.Actor );
        break;
      // Spell actors get the same settings as the group above, except that the collision flag
      // marks them as spell actors. That flag later clears top-solid seeding collision in this
      // constructor and enables the acceleration check in finalization.
      case GameEntityType.Fireball:
      case GameEntityType.EnergySlice:
      case GameEntityType.ShrinkShot:
      case GameEntityType.LightningCloudAttack:
      case GameEntityType.FlamePulse:
      case GameEntityType.TeleportTracer:
      case GameEntityType.BallLightning:
      case GameEntityType.FireBurst:
      case GameEntityType.SeizeShot:
      case GameEntityType.LightSnake:
      case GameEntityType.TidalPulse:
      case GameEntityType.CreepingDeath:
      case GameEntityType.ForestRage:
      case GameEntityType.IceBurst:
      case GameEntityType.SummonedRock:
      case GameEntityType.WaterCrossAttack:
      case GameEntityType.WaveFanAttack:
      case GameEntityType.NPCSniperShot:
      case GameEntityType.MonsterExplosiveBurst:
      case GameEntityType.SummonedMeteor:
      case GameEntityType.FireCrossAttack:
      case GameEntityType.FireFanAttack:
      case GameEntityType.DeathRingBurst:
      case GameEntityType.SplashBack:
      case GameEntityType.WaterDrillAttack:
      case GameEntityType.InsectBurst:
      case GameEntityType.MiasmaWhip:
      case GameEntityType.PlasmaBolt:
      case GameEntityType.MonsterMeteor:
      case GameEntityType.GoldBoomerang:
      case GameEntityType.IcePirateShot:
      case GameEntityType.SmallFireballShrapnel:
      case GameEntityType.PlasmaBoltFanAttack:
      case GameEntityType.UrbanCrawlerMainCannonShot:
      case GameEntityType.UrbanCrawlerFlakShrapnel:
      case GameEntityType.UrbanCrawlerFlakCanister:
      case GameEntityType.GiantFireballShrapnel:
      case GameEntityType.StormySineAttack:
      case GameEntityType.GiantGreenAmoebaShotShrapnel:
      case GameEntityType.GiantGreenAmoebaShotCanister:
      case GameEntityType.LuminanceSineAttack:
      case GameEntityType.SmallMiasmaShrapnel:
      case GameEntityType.HealingBurst:
      case GameEntityType.StormFist:
      case GameEntityType.MeteorStormShot:
      case GameEntityType.Flare:
      case GameEntityType.FlareShrapnel:
      case GameEntityType.AllyMinionAirShot:
      case GameEntityType.AllyMinionFireShot:
      case GameEntityType.InsanityBurstShrapnel:
      case GameEntityType.SummonedIceBlock:
      case GameEntityType.LeafyWhip:
      case GameEntityType.CleftSmoglet:
      case GameEntityType.Flameout:
      case GameEntityType.EnergyOrb:
        this.CollisionProfile.IsSpellActorForCollisions = true;
        this.WithWorldStartingCollisionType = CollisionType.WithWorldFlexible;
        this.NumberPositionRechecksAllowed = 50;
        this.SetCategory( GameEntityCategory.Actor );
        break;
      // Static objects. These labels share the default branch, so any enum value not named in the
      // two actor groups also becomes a StaticObject, including values added to the enum later.
      case GameEntityType.Background:
      case GameEntityType.BackgroundBlocker:
      case GameEntityType.PlanetTile:
      case GameEntityType.Wall:
      case GameEntityType.BasicWall:
      case GameEntityType.BasicSquishWall:
      case GameEntityType.BasicWallShootThrough:
      case GameEntityType.BasicSquishWallShootThrough:
      case GameEntityType.WoodWall:
      case GameEntityType.WoodSquishWall:
      case GameEntityType.WoodWallShootThrough:
      case GameEntityType.WoodSquishWallShootThrough:
      case GameEntityType.InvisibleWall:
      case GameEntityType.InvisibleSquishWall:
      case GameEntityType.WoodParallax:
      case GameEntityType.Hole:
      case GameEntityType.Hole2:
      case GameEntityType.UndergroundBridge:
      case GameEntityType.PostSquare:
      case GameEntityType.PostSquareOverhang:
      case GameEntityType.PostCross:
      case GameEntityType.PostPlus:
      case GameEntityType.RopeFence:
      case GameEntityType.WoodCabinFence:
      case GameEntityType.BrickFence:
      case GameEntityType.WoodTableSmall:
      case GameEntityType.WoodTableLarge:
      case GameEntityType.WoodenBench:
      case GameEntityType.SignpostTrafficLight:
      case GameEntityType.BasicExit:
      case GameEntityType.BasicExitNonActing:
      case GameEntityType.InitialSpawnPoint:
      case GameEntityType.DeploymentSpawnPoint:
      case GameEntityType.CastleWindow1:
      case GameEntityType.CastleWall1:
      case GameEntityType.SingleLeverDoor:
      case GameEntityType.DoubleLeverDoor:
      case GameEntityType.TripleLeverDoor:
      case GameEntityType.QuadLeverDoor:
      case GameEntityType.RedKeyDoor:
      case GameEntityType.OrangeKeyDoor:
      case GameEntityType.YellowKeyDoor:
      case GameEntityType.GreenKeyDoor:
      case GameEntityType.PurpleKeyDoor:
      case GameEntityType.DungeonKeyLargeGem:
      case GameEntityType.DungeonKeySmallGem:
      case GameEntityType.PlayerHouseKey:
      case GameEntityType.DungeonKeyMedallion:
      case GameEntityType.PlayerCar:
      case GameEntityType.SecurityCamera:
      case GameEntityType.HoleOverflowInterDown:
      case GameEntityType.HoleOverflowInterUp:
      case GameEntityType.Hole2OverflowInterDown:
      case GameEntityType.Hole2OverflowInterUp:
      case GameEntityType.SecretSpot:
      case GameEntityType.TriangleSpot:
      case GameEntityType.PotentialWindShelterSite:
      case GameEntityType.WindShelter:
      case GameEntityType.DeprecatedDoNotRemove_WorkbenchOutfitter:
      case GameEntityType.DeprecatedDoNotRemove_WorkbenchCrestsmith:
      case GameEntityType.DeprecatedDoNotRemove_WorkbenchDisenchant:
      case GameEntityType.DeprecatedDoNotRemove_WorkbenchEnchant:
      case GameEntityType.DeprecatedDoNotRemove_WorkbenchScrollmaker:
      case GameEntityType.DeprecatedDoNotRemove_WorkbenchSocketing:
      case GameEntityType.WorkbenchSpellgem:
      case GameEntityType.DeprecatedDoNotRemove_WorkbenchSpellshaping:
      case GameEntityType.DoorInteriorWhiteToExterior:
      case GameEntityType.DoorInteriorWhite2ToExterior:
      case GameEntityType.DoorInteriorWhite3ToExterior:
      case GameEntityType.DoorInteriorWoodToExterior:
      case GameEntityType.DoorInteriorWood2ToExterior:
      case GameEntityType.DoorInteriorWood3ToExterior:
      case GameEntityType.DoorInteriorWood4ToExterior:
      case GameEntityType.DoorInteriorWood5ToExterior:
      case GameEntityType.DoorInteriorWood6ToExterior:
      case GameEntityType.DoorInteriorWood7ToExterior:
      case GameEntityType.DoorInteriorWood8ToExterior:
      case GameEntityType.DoorInteriorWood9ToExterior:
      case GameEntityType.Tent:
      case GameEntityType.Tent2:
      case GameEntityType.Tent3:
      case GameEntityType.Tent4:
      case GameEntityType.Tent5:
      case GameEntityType.WindShelterTurbine:
      case GameEntityType.ChainLamp:
      case GameEntityType.Chandelier:
      case GameEntityType.Chandelier2:
      case GameEntityType.ChineseLantern:
      case GameEntityType.ChineseLantern2:
      case GameEntityType.ChineseLantern3:
      case GameEntityType.ChineseLantern4:
      case GameEntityType.HangingLamp:
      case GameEntityType.StallSpice:
      case GameEntityType.StallMeat:
      case GameEntityType.StallFruit:
      case GameEntityType.StallFish:
      case GameEntityType.StallBread:
      case GameEntityType.Bookcase:
      case GameEntityType.Fireplace:
      case GameEntityType.CoveredBridge:
      case GameEntityType.EvilOutpost:
      case GameEntityType.EvilOverlordKeep:
      case GameEntityType.FarloHouse4:
      case GameEntityType.FarloHouse5:
      case GameEntityType.RareCommodityTower:
      case GameEntityType.Switch:
      case GameEntityType.SwitchActivated:
      case GameEntityType.InvisibleSingleTileNearBackground2Blocker:
      case GameEntityType.WoodCrate:
      case GameEntityType.WoodCrate2:
      case GameEntityType.MetalCrate:
      case GameEntityType.MetalCrate2:
      case GameEntityType.SmallTable:
      case GameEntityType.RoundBackChair:
      case GameEntityType.FuturisticTable:
      case GameEntityType.FuturisticBarstool:
      case GameEntityType.OfficeLamp:
      case GameEntityType.Plunger:
      case GameEntityType.RoundTable:
      case GameEntityType.RoundTable2:
      case GameEntityType.DonutChair:
      case GameEntityType.DonutChair2:
      case GameEntityType.SmallChest:
      case GameEntityType.Toilet:
      case GameEntityType.TableAndChairs:
      case GameEntityType.FourPostBed:
      case GameEntityType.VictorianEndtable:
      case GameEntityType.VictorianEndtable2:
      case GameEntityType.WoodenPicnicTable:
      case GameEntityType.Toilet2:
      case GameEntityType.WoodenPicnicTable2:
      case GameEntityType.BarrelWooden:
      case GameEntityType.BarrelWooden2:
      case GameEntityType.DeskWithHutch:
      case GameEntityType.DeskWithHutch2:
      case GameEntityType.FourPostBed2:
      case GameEntityType.FuturisticBed:
      case GameEntityType.FuturisticBed2:
      case GameEntityType.FuturisticOfficeChair:
      case GameEntityType.FuturisticOfficeChair2:
      case GameEntityType.FuturisticOfficeChair3:
      case GameEntityType.FuturisticOfficeChair4:
      case GameEntityType.MedievalChair:
      case GameEntityType.MedievalChair2:
      case GameEntityType.Clock:
      case GameEntityType.Clock2:
      case GameEntityType.Clock3:
      case GameEntityType.Clock4:
      case GameEntityType.Clock5:
      case GameEntityType.Clock6:
      case GameEntityType.Couch:
      case GameEntityType.Couch2:
      case GameEntityType.Couch3:
      case GameEntityType.Couch4:
      case GameEntityType.Cupboard:
      case GameEntityType.Desk:
      case GameEntityType.Desk2:
      case GameEntityType.Desk3:
      case GameEntityType.DeskWithHutch3:
      case GameEntityType.DeskWithHutch4:
      case GameEntityType.Dresser:
      case GameEntityType.FilingCabnet:
      case GameEntityType.FilingCabnet2:
      case GameEntityType.FuturisticArmchair:
      case GameEntityType.FuturisticArmchair2:
      case GameEntityType.FuturisticBarstool2:
      case GameEntityType.FuturisticRockingChair:
      case GameEntityType.FuturisticRockingChair2:
      case GameEntityType.FuturisticTable2:
      case GameEntityType.FuturisticTable3:
      case GameEntityType.GrandfatherClock:
      case GameEntityType.HallTable:
      case GameEntityType.Nightstand:
      case GameEntityType.Nightstand2:
      case GameEntityType.Oven:
      case GameEntityType.Oven2:
      case GameEntityType.TowelBar:
      case GameEntityType.VictorianDresser:
      case GameEntityType.VictorianDresser2:
      case GameEntityType.IceAgeBridgeHouseTutorialA:
      case GameEntityType.Armchair:
      case GameEntityType.Armchair2:
      case GameEntityType.Bathtub:
      case GameEntityType.Bathtub2:
      case GameEntityType.Bed:
      case GameEntityType.Bed2:
      case GameEntityType.CandleSconce:
      case GameEntityType.CeilingFan:
      case GameEntityType.CeilingFan2:
      case GameEntityType.Clock7:
      case GameEntityType.Clock8:
      case GameEntityType.CoffeeTable:
      case GameEntityType.FuturisticCouch:
      case GameEntityType.FuturisticCouch2:
      case GameEntityType.FuturisticLoveseat:
      case GameEntityType.FuturisticTable4:
      case GameEntityType.FuturisticToilet:
      case GameEntityType.FuturisticToilet2:
      case GameEntityType.FuturisticWoodenTable:
      case GameEntityType.FuturisticWoodenTable2:
      case GameEntityType.IceAgeFence:
      case GameEntityType.IceAgeStreetLamp:
      case GameEntityType.MissionEntranceBrokenGate:
      case GameEntityType.MissionEntranceBrokenDoor:
      case GameEntityType.MissionExit:
      case GameEntityType.EvilLooseStones:
      case GameEntityType.NastyVirus:
      case GameEntityType.BlueFungus:
      case GameEntityType.BurningMoss:
      case GameEntityType.GlueVines:
      case GameEntityType.RockyEarth:
      case GameEntityType.CrateRubble:
      case GameEntityType.WoodenScaffold:
      case GameEntityType.PlaceholderHidingFence:
      case GameEntityType.VerticalPlaceholderHidingFence:
      case GameEntityType.ElectricPole01:
      case GameEntityType.ElectricPole02:
      case GameEntityType.PineTree:
      case GameEntityType.Shrub:
      case GameEntityType.StingingNettles:
      case GameEntityType.StingingNettles2:
      case GameEntityType.StingingNettles3:
      case GameEntityType.Armchair3:
      case GameEntityType.Armchair4:
      case GameEntityType.Bathtub3:
      case GameEntityType.Bathtub4:
      case GameEntityType.FuturisticOfficeChair5:
      case GameEntityType.Hydrant:
      case GameEntityType.Lockers:
      case GameEntityType.WoodenBench2:
      case GameEntityType.CookingUtensils:
      case GameEntityType.LongPipe:
      case GameEntityType.Podium:
      case GameEntityType.Podium2:
      case GameEntityType.RoadCone:
      case GameEntityType.CookingPot:
      case GameEntityType.MarbleStand:
      case GameEntityType.Mask:
      case GameEntityType.WallSconce:
      case GameEntityType.WallLamp:
      case GameEntityType.WallLamp2:
      case GameEntityType.WallSconce2:
      case GameEntityType.Painting:
      case GameEntityType.RoundTable3:
      case GameEntityType.Television:
      case GameEntityType.Television2:
      case GameEntityType.Television3:
      case GameEntityType.TorchLamp:
      case GameEntityType.Washer:
      case GameEntityType.Washer2:
      case GameEntityType.Vase:
      case GameEntityType.Vase2:
      case GameEntityType.Vase3:
      case GameEntityType.Vase4:
      case GameEntityType.Vase5:
      case GameEntityType.Vase6:
      case GameEntityType.MedievalChair3:
      case GameEntityType.MedievalChair4:
      case GameEntityType.Nightstand3:
      case GameEntityType.TrashCan6:
      case GameEntityType.TrashCan7:
      case GameEntityType.TrashCan8:
      case GameEntityType.WaterBottle:
      case GameEntityType.WoodenBench3:
      case GameEntityType.WoodenBench4:
      case GameEntityType.SecretMissionEntrance:
      case GameEntityType.MissionExplanationSign:
      case GameEntityType.WarpGateNoWater:
      case GameEntityType.InteriorFastTravelExit:
      case GameEntityType.WarpGateWaterOrNon:
      case GameEntityType.InvisibleNPCSeedSpot:
      case GameEntityType.CardboardCrate:
      case GameEntityType.OneShotSecretMissionEntrance:
      case GameEntityType.SupplyDepotMissionCrate:
      case GameEntityType.MissionVictoryExitActivated:
      case GameEntityType.MissionVictoryExitUnactivated:
      case GameEntityType.DoorInteriorWarpGateToExterior:
      case GameEntityType.WarpGateWaterOnly:
      default:
        this.SetCategory( GameEntityCategory.StaticObject );
        break;
    }
    
    // The sub-data object exists here because SetCategory created it for exactly this category.
    // IsDeployableItem, StringToLoadTypeName, IsSeededAsGoodie and IsExtraPiece are read only
    // after InitializeType returns, so any values it assigns to them are honoured.
    if ( this.Category == GameEntityCategory.StaticObject ) {
      this.StaticObjectSubData.InitializeType(this);
      
    } else if ( this.Category == GameEntityCategory.Actor ) {
      this.ActorSubData.InitializeType(this);
      
      //Monsters that are not destructible should not show up on the minimap by default. This allows us to then
      //have specific ones that do, multilayer chokepoints that were otherwise difficult to make required
      //monsters to show up, and simply don't show up in other cases
      this.CountsAsBlockedOnMinimapIfNotCanBeDestroyed = false;      
    }

    //we do this after subtypes to make sure all image sets are loaded (take advantage of cache when possible)
    if (this.IsDeployableItem) {
      // Deployables always get a description, which the localized lookup below then fills.
      this.SetEntityDescriptionForCraftingAndInventory = true;
      // The icon path uses the enum name, while the where-to-find text uses StringToLoadTypeName;
      // the two differ when the load name has been changed.
      this.DeployableIcon = Game.Instance.LoadImage("ItemIcons/" + this.Type.ToString(), 32, CompressionType.OptionalCompressed, TextureWrapMode.Clamp);
      this.WhereToFindDescription = Language.Current.GetValue("GameEntityType_WhereToFind_" + StringToLoadTypeName);
    }

    if ( loadGuaranteedStrings ) {
      this.Name = Language.Current.GetValue("GameEntityType_Name_" + StringToLoadTypeName );
    }
    if ( this.SetEntityDescriptionForCraftingAndInventory )
      this.EntityDescriptionForCraftingAndInventory = Language.Current.GetValue("GameEntityType_Desc_" + StringToLoadTypeName );

    // Goodies and spell actors do not collide with top-solid tiles during world seeding.
    if ( IsSeededAsGoodie || this.CollisionProfile.IsSpellActorForCollisions )
      this.CollisionProfile.CollidesWithTopSolidDuringWorldSeedingOnly = false;

    if ( IsExtraPiece )
      CannotBeMovedAsResultOfCollision = true;

  }

  /// <summary>
  /// Records the category and creates only the matching sub-data object; None and Length create
  /// neither. Code that reaches StaticObjectSubData or ActorSubData must check Category or null
  /// first.
  /// </summary>
  private void SetCategory( GameEntityCategory Category ) {
    this.Category = Category;
    switch ( this.Category ) {
      case GameEntityCategory.None:
      case GameEntityCategory.Length:
        break;
      case GameEntityCategory.StaticObject:
        this.StaticObjectSubData = new GameEntityTypeStaticObjectSubData();
        break;
      case GameEntityCategory.Actor:
        this.ActorSubData = new GameEntityTypeActorSubData();
        break;
    }
  }
  
  //Since inits can run -a fair bit- after the constructor (due to file / string loading), this is a handy thing to override
  //to include what happens after that is ALL done
  public void FinalizeInitializationAfterAllLoading() {

    //the equivalent of putting MustBeVisibleToPlayer in code for all of the above abilities, but without
    //spamming the list
    if ( this.PlayerInteractionInterfaceType != PlayerInteractionInterfaceType.None )
      this.MustBeVisibleToPlayer = true;

    // Entrances may come from the configuration file, which Initialize reads before this runs.
    // Types with entrances default to inter-dungeon doors, ignore top-solid tiles during seeding
    // and clear top-solid tiles behind themselves.
    if ( this.StaticObjectSubData != null ) {
      
      if ( this.StaticObjectSubData.EntranceDefinitions != null &&
          this.StaticObjectSubData.EntranceDefinitions.Length > 0) {
      
        
        if ( this.StaticObjectSubData.InteriorGen != null ) {
          this.EntityCollisionDepth = GameEntityDepth.DeepBackground1;
        }
        if ( this.StaticObjectSubData.DoorType == DoorType.None ) {
          this.StaticObjectSubData.DoorType = DoorType.InterDungeon;
        }

        this.CollisionProfile.CollidesWithTopSolidDuringWorldSeedingOnly = false;
        this.ClearsAnyTopSolidTilesBehindSelf = true;


        //Check for case where we have more entrances than exits
        if ( this.StaticObjectSubData.EntranceDefinitions.Length > 1 &&
            this.StaticObjectSubData.InteriorGen != null &&
            ( this.StaticObjectSubData.InteriorGen.DungeonGeneration.ExtraExitsByFloor == null ||
            this.StaticObjectSubData.InteriorGen.DungeonGeneration.ExtraExitsByFloor.Count <
              this.StaticObjectSubData.EntranceDefinitions.Length - 1 ) ) {
          // Each entrance beyond the first needs one ExtraExitsByFloor entry, so three entrances
          // need at least two. Having too few only reports to the developer; initialization
          // continues.
          ZenmevelDebugging.TellTheDeveloper( this.Type + " has multiple entrances defined, but too few ExtraExitsByFloor." );
        }

      }
    }

    // Static objects, and actors with a MaximumMovementRate at or below 0, become immobile for
    // collision. Among these, a collision height of 70 or more also grants immunity to angled
    // collisions.
    if ( this.StaticObjectSubData != null ||
        ( this.ActorSubData != null && this.ActorSubData.MaximumMovementRate <= 0 ) ) {
      //static objects, plus actors that can't move, are immovable
      this.CollisionProfile.IsImmobileObjectForCollisions = true;
      if ( this.BaseCollisionWithActorHeight >= 70 ) //and super tall things are immune to collisions from behind, as extra stuff
        this.CollisionProfile.IsImmuneToAngledForCollisions = true;
    }

    // Indestructible types are marked invincible in the collision profile.
    if ( !this.CanBeDestroyed ) {
      this.CollisionProfile.IsInvincibleEntityForCollisions = true;
    }

    //only actors should use something other than 0, because of how the subtypes mess with things
    if ( this.ActorSubData != null ) this.SetBaseCollisionWithWorldOffset(0);
    
    // These minimums keep every collision box non-empty: a half width of 3 becomes 5 and a height
    // of 4 becomes 10, which also makes HasCollisionRectangle true.
    if ( this.BaseCollisionWithActorHalfWidth < 5 ) this.BaseCollisionWithActorHalfWidth = 5;
    if ( this.BaseCollisionWithActorHeight < 10 )
      this.BaseCollisionWithActorHeight = 10;

    // North culling must reach the collision height plus 500, and all four sides are raised
    // together. A height of 120 needs 620, so a North of 512 becomes 620 on every side. The clamp
    // above runs first, so the height here is at least 10.
    if ( this.ViewportCullingDistanceNorth < this.BaseCollisionWithActorHeight + 500 )
      this.SetBaseViewportCullingDistance( this.BaseCollisionWithActorHeight + 500 );
    // Copies the collision depth only when no draw depth was chosen by construction or sub-data
    // setup.
    if ( this.EntityDrawDepth == GameEntityDepth.Unknown ) 
      this.EntityDrawDepth = this.EntityCollisionDepth;

    // Indestructible types off the Central depth stop counting as blocked on the minimap and are
    // shaded instead. Types whose blocked flag is already off, as the constructor leaves actors,
    // are not changed.
    if ( this.EntityCollisionDepth != GameEntityDepth.Central &&
        CountsAsBlockedOnMinimapIfNotCanBeDestroyed && !CanBeDestroyed ) {
      this.CountsAsBlockedOnMinimapIfNotCanBeDestroyed = false;
      this.CountsAsLightShadingOnMinimap = true;
    }

    // Runs after the file read and the earlier finalization steps, so the preload sees this
    // record's settled fields.
    if (LoadImagesImmediatelyAndNeverUnload) {
      this.PreloadAllImages();
    }

    if ( ActorSubData != null ) {

      // Moving spell actors must either set MovementAcceleration to at least 1000000 or set
      // IsOkayUsingReallyLowAndOddAcceleration. Otherwise a light red local message shows the type
      // and its acceleration, and initialization continues.
      if ( CollisionProfile.IsSpellActorForCollisions &&
          ActorSubData.MaximumMovementRate > 0 &&
          !ActorSubData.IsOkayUsingReallyLowAndOddAcceleration &&
          ActorSubData.MovementAcceleration < 1000000 )
      //we want them to set this to some arbitrarily huge amount, so that we express that they
      //-really- want the full MaximumMovementRate to always be applied, and never want to have acceleration
      //-or- they specifically say it is okay if they use a lower value for acceleration, like
      //rocks or other things that need to delay before their second bounce
        ZenmevelGUIManager.Instance.AddLocalMessage( "" + this.Type + " has acceleration " + this.ActorSubData.MovementAcceleration, ColorMath.LightRed );

    }

    // Developer-mode report for scaled monsters. Each value is the difficulty's health multiplier
    // times InherentMaxStamina, divided by a reference damage: 1000 for tier 1 and
    // Configuration.GetDamageForTier(1000, 2) for tier 2. With the default stamina of 15 and a
    // multiplier of 2, the tier 1 value is 2 * 15 / 1000 = 0.03.
    if ( ActorSubData != null && ActorSubData.MonsterScale > 0 && Game.Instance.IsDeveloperMode &&
        ( !ActorSubData.IsVengefulGhost || MH_HasWrittenVengefulGhost == false )
        ) {
      // Set before any later record is checked, so only the first vengeful ghost passes the
      // condition above.
      MH_HasWrittenVengefulGhost = true;
      float tier1AvgBoss = 1000f;
      float tier2AvgBoss = Configuration.GetDamageForTier( (int) tier1AvgBoss, 2 );
      float health1_1 = (Configuration.GetMonsterHealthMultiplierForCombatDifficulty( CombatDifficultyLevel.d1_Featherweight )
        * this.InherentMaxStamina ) / tier1AvgBoss;
      float health2_1 = (Configuration.GetMonsterHealthMultiplierForCombatDifficulty( CombatDifficultyLevel.d2_Apprentice )
        * this.InherentMaxStamina ) / tier1AvgBoss;
      float health3_1 = (Configuration.GetMonsterHealthMultiplierForCombatDifficulty( CombatDifficultyLevel.d3_Adept )
       * this.InherentMaxStamina ) / tier1AvgBoss;
      float health4_1 = (Configuration.GetMonsterHealthMultiplierForCombatDifficulty( CombatDifficultyLevel.d4_Skilled )
        * this.InherentMaxStamina ) / tier1AvgBoss;
      float health5_1 = (Configuration.GetMonsterHealthMultiplierForCombatDifficulty( CombatDifficultyLevel.d5_Hero )
        * this.InherentMaxStamina ) / tier1AvgBoss;
      float health6_1 = (Configuration.GetMonsterHealthMultiplierForCombatDifficulty( CombatDifficultyLevel.d6_MasterHero )
        * this.InherentMaxStamina ) / tier1AvgBoss;
      float health7_1 = (Configuration.GetMonsterHealthMultiplierForCombatDifficulty( CombatDifficultyLevel.d7_TheChosenOne )
        * this.InherentMaxStamina ) / tier1AvgBoss;
      float health1_2 = (Configuration.GetMonsterHealthMultiplierForCombatDifficulty( CombatDifficultyLevel.d1_Featherweight )
        * this.InherentMaxStamina ) / tier2AvgBoss;
      float health2_2 = (Configuration.GetMonsterHealthMultiplierForCombatDifficulty( CombatDifficultyLevel.d2_Apprentice )
        * this.InherentMaxStamina ) / tier2AvgBoss;
      float health3_2 = (Configuration.GetMonsterHealthMultiplierForCombatDifficulty( CombatDifficultyLevel.d3_Adept )
       * this.InherentMaxStamina ) / tier2AvgBoss;
      float health4_2 = (Configuration.GetMonsterHealthMultiplierForCombatDifficulty( CombatDifficultyLevel.d4_Skilled )
        * this.InherentMaxStamina ) / tier2AvgBoss;
      float health5_2 = (Configuration.GetMonsterHealthMultiplierForCombatDifficulty( CombatDifficultyLevel.d5_Hero )
        * this.InherentMaxStamina ) / tier2AvgBoss;
      float health6_2 = (Configuration.GetMonsterHealthMultiplierForCombatDifficulty( CombatDifficultyLevel.d6_MasterHero )
        * this.InherentMaxStamina ) / tier2AvgBoss;
      float health7_2 = (Configuration.GetMonsterHealthMultiplierForCombatDifficulty( CombatDifficultyLevel.d7_TheChosenOne )
        * this.InherentMaxStamina ) / tier2AvgBoss;
      // Writes one entry per type to MonsterHealth.txt: the stamina, then the seven difficulties
      // for tier 1 and the seven for tier 2 on separate lines.
      Configuration.WriteToErrorFileSingleLine( "MonsterHealth.txt",
        this.Type.ToString(),
        "  IHealth: " + InherentMaxStamina + 
        "\r\nd1_1: " + health1_1 +
        "  d2_1: " + health2_1 +
        "  d3_1: " + health3_1 +
        "  d4_1: " + health4_1 +
        "  d5_1: " + health5_1 +
        "  d6_1: " + health6_1 +
        "  d7_1: " + health7_1 +
        "\r\nd1_2: " + health1_2 +
        "  d2_2: " + health2_2 +
        "  d3_2: " + health3_2 +
        "  d4_2: " + health4_2 +
        "  d5_2: " + health5_2 +
        "  d6_2: " + health6_2 +
        "  d7_2: " + health7_2 +
        "\r\n"
        );
    }
  }

  /// <summary>
  /// Returns null rather than throwing for non-static types, for types without entrances, and for
  /// an index outside 0 to Length-1. For example, with two entrances, index 2 gives null.
  /// </summary>
  public EntranceDefinition GetEntranceDefinitionByIndex( int EntranceIndex ) {
    if ( this.Category != GameEntityCategory.StaticObject ||
        this.StaticObjectSubData.EntranceDefinitions == null ||
        EntranceIndex < 0 || EntranceIndex >= this.StaticObjectSubData.EntranceDefinitions.Length )
      return null;
    return this.StaticObjectSubData.EntranceDefinitions[EntranceIndex];
  }


  /// <summary>
  /// Appends the ability's shared Lookup record, creating the list on first use. An ability added
  /// twice appears twice, and PreloadAllImages preloads every entry.
  /// </summary>
  public void AddOtherRelatedAbility( AbilityType Type ) {
    if ( this.OtherRelatedAbilities == null ) this.OtherRelatedAbilities = new List<AbilityTypeData>();
    // Depends on AbilityTypeData.Lookup already holding this ability's record.
    AbilityTypeData atd = AbilityTypeData.Lookup[(int)Type];
    this.OtherRelatedAbilities.Add( atd );
  }

  /// <summary>
  /// Related types come first: particle profile types, starting conditions and related abilities
  /// are visited on every call, even after this record is marked, so their own guards decide
  /// whether they reload. This record's own images load only once, until UnloadAllImages clears the
  /// flag.
  /// </summary>
  public void PreloadAllImages() {
    
    int i;
    if ( this.PerFrameNonSimEffectSpawningProfiles != null ) {
      for ( i = 0; i < PerFrameNonSimEffectSpawningProfiles.Count; i++ )
        PerFrameNonSimEffectSpawningProfiles[i].TypeData.PreloadAllImages();
    }

    if ( this.OnDeathNonSimEffectSpawningProfiles != null ) {
      for ( i = 0; i < OnDeathNonSimEffectSpawningProfiles.Count; i++ )
        OnDeathNonSimEffectSpawningProfiles[i].TypeData.PreloadAllImages();
    }

    if ( this.StartingConditions != null ) {
      for ( i = 0; i < StartingConditions.Count; i++  ) 
        StartingConditions[ i ].TypeData.PreloadAllImages();
    }

    if ( this.OtherRelatedAbilities != null ) {
      for ( i = 0; i < OtherRelatedAbilities.Count; i++  ) 
        OtherRelatedAbilities[ i ].PreloadAllImages();
    }

    if ( this.haveImagesBeenPreloaded ) return;
    
    // Marked before recursing into changed forms below. A chain of ChangesIntoForm types that
    // leads back here therefore stops at this guard instead of recursing without end.
    this.haveImagesBeenPreloaded = true;

    if ( DeployableIcon != null )
      DeployableIcon.CheckIfNeedsToLoad();

    // Actor images cover the base image set, the melee and ranged attack images of each behavior
    // pattern, the types of conditions applied to melee targets, the forms the actor changes into,
    // and the two held and not-held background images.
    if ( ActorSubData != null ) {
      ActorSubData.ImageSet.PreloadAllImages();
      
      if (ActorSubData.BehaviorPatterns != null)
      {
            BehaviorPattern behaviorPattern = null;
            for (i = 0; i < ActorSubData.BehaviorPatterns.Count; i++)
            {
                behaviorPattern = ActorSubData.BehaviorPatterns[i];
                if (behaviorPattern.MeleeAttack != null) behaviorPattern.MeleeAttack.PreloadAllImages();
                if (behaviorPattern.RangedAttack != null) behaviorPattern.RangedAttack.PreloadAllImages();
            }
      }

      if ( ActorSubData.ConditionsAppliedToMeleeTargets != null ) {
        for ( i = 0; i < ActorSubData.ConditionsAppliedToMeleeTargets.Count; i++  )
          ActorSubData.ConditionsAppliedToMeleeTargets[ i ].TypeData.PreloadAllImages();
      }

      if ( ActorSubData.BehaviorPatterns != null ) {
        BehaviorPattern behaviorPattern;
        for ( i = 0; i < ActorSubData.BehaviorPatterns.Count; i++  ) {
          behaviorPattern = ActorSubData.BehaviorPatterns[i];
          // Follows the form through Lookup, which must already be filled; None means no change of
          // form.
          if ( behaviorPattern.ChangesIntoForm != GameEntityType.None )
            GameEntityTypeData.Lookup[ (int) behaviorPattern.ChangesIntoForm ].PreloadAllImages();
        }
      }

      if ( ActorSubData.DrawsImageAsBackgroundWhenItemHeld != null ) 
        ActorSubData.DrawsImageAsBackgroundWhenItemHeld.CheckIfNeedsToLoad();

      if ( ActorSubData.DrawsImageAsBackgroundWhenItemNotHeld != null )
        ActorSubData.DrawsImageAsBackgroundWhenItemNotHeld.CheckIfNeedsToLoad();

    }
    if ( ScrollingUnderlay != null )
      ScrollingUnderlay.CheckIfNeedsToLoad();
    
    // Static objects load each animator and, if present, the destroyed door image.
    if ( StaticObjectSubData != null ) {
      if ( StaticObjectSubData.Animators != null ) {
        for ( i = 0; i < StaticObjectSubData.Animators.Length; i++ )
          StaticObjectSubData.Animators[i].PreloadAllImages();
      }
      if ( StaticObjectSubData.DestroyedDoorImage != null )
        StaticObjectSubData.DestroyedDoorImage.CheckIfNeedsToLoad();
    }

    // Each always-dropped item preloads its own images.
    if ( AlwaysDropsOnDeath != null ) {
      for ( i = 0; i < AlwaysDropsOnDeath.Count; i++ )
        AlwaysDropsOnDeath[ i ].PreloadAllImages();
    }
  }

  /// <summary>
  /// Does nothing for never-unload types. Otherwise it clears the preload flag so the next
  /// PreloadAllImages loads again, then unloads the actor image set, the attack images and the
  /// static animators. Particle profile types are unloaded only when UnloadParticles is true.
  /// </summary>
  public void UnloadAllImages( bool UnloadParticles ) {
    if ( this.LoadImagesImmediatelyAndNeverUnload ) return;

    this.haveImagesBeenPreloaded = false;

    int i;
    if ( UnloadParticles ) {
      if ( this.PerFrameNonSimEffectSpawningProfiles != null ) {
        for ( i = 0; i < PerFrameNonSimEffectSpawningProfiles.Count; i++ )
          PerFrameNonSimEffectSpawningProfiles[i].TypeData.UnloadAllImages();
      }
      if ( this.OnDeathNonSimEffectSpawningProfiles != null ) {
        for ( i = 0; i < OnDeathNonSimEffectSpawningProfiles.Count; i++ )
          OnDeathNonSimEffectSpawningProfiles[i].TypeData.UnloadAllImages();
      }
    }
    if ( this.ActorSubData != null ) {
      this.ActorSubData.ImageSet.UnloadAllImages();
      if (this.ActorSubData.BehaviorPatterns != null)
      {
        BehaviorPattern behaviorPattern = null;
        for (i = 0; i < ActorSubData.BehaviorPatterns.Count; i++)
        {
            behaviorPattern = ActorSubData.BehaviorPatterns[i];
            if (behaviorPattern.MeleeAttack != null) behaviorPattern.MeleeAttack.UnloadAllImages();
            if (behaviorPattern.RangedAttack != null) behaviorPattern.RangedAttack.UnloadAllImages();
        }
      }
    }
    if ( this.StaticObjectSubData != null ) {
      if ( this.StaticObjectSubData.Animators != null ) {
        for ( i = 0; i < StaticObjectSubData.Animators.Length; i++ )
          StaticObjectSubData.Animators[i].UnloadAllImages();
      }
    }
  }
    
  /// <summary>
  /// Unloads every static object type that has been preloaded, keeping particle images. It
  /// dereferences every Lookup slot, so Initialize must have filled the table.
  /// </summary>
  public static void UnloadAllStaticObjectImages() {
    GameEntityTypeData gedt;
    for ( int i = 0; i < GameEntityTypeData.Lookup.Length; i++ ) {
      gedt = GameEntityTypeData.Lookup[ i ];
      if ( gedt.haveImagesBeenPreloaded && gedt.StaticObjectSubData != null ) {
        gedt.UnloadAllImages( false );
      }
    }
  }

  /// <summary>
  /// Unloads each preloaded type except the one the local player currently controls, keeping
  /// particle images. On a multiplayer server, or with no controlled entity, the exclusion stays
  /// None, so every preloaded type other than None is unloaded.
  /// </summary>
  public static void UnloadAllNonLocalPlayerEntityTypeImages() {
    GameEntityType localPlayerEntityType = GameEntityType.None;
    if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerServer &&
        Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity != null )
      localPlayerEntityType = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.TypeData.Type;

    GameEntityTypeData gedt;
    for ( int i = 0; i < GameEntityTypeData.Lookup.Length; i++ ) {
      gedt = GameEntityTypeData.Lookup[ i ];
      if ( gedt.haveImagesBeenPreloaded
        && gedt.Type != localPlayerEntityType )
      {
        gedt.UnloadAllImages( false );
      }
    }
  }

  /// <summary>
  /// Scrolls the underlay's UV offsets by speed times GameDeltaTime and wraps them back into 0 to
  /// size. For example, width 64, X at 60, speed 20 and delta 0.5 give 70, which wraps to 6. A size
  /// of 0 skips wrapping, which keeps the while loops from running forever on a negative value.
  /// </summary>
  void UpdateThisNonSim() {
    if ( ScrollingUnderlay != null && ScrollingUnderlay.Texture != null ) {
      if ( ScrollingUnderlayUVXSpeed != 0 ) {
        int width = ScrollingUnderlay.SpriteWidth;
        ScrollingUnderlayUVX += ScrollingUnderlayUVXSpeed * Game.Instance.GameDeltaTime;
        if ( width > 0 ) {
          while ( ScrollingUnderlayUVX < 0 ) ScrollingUnderlayUVX += width;
          while ( ScrollingUnderlayUVX > width ) ScrollingUnderlayUVX -= width;
        }
      }
      if ( ScrollingUnderlayUVYSpeed != 0 ) {
        int height = ScrollingUnderlay.SpriteHeight;
        ScrollingUnderlayUVY += ScrollingUnderlayUVYSpeed * Game.Instance.GameDeltaTime;
        if ( height > 0 ) {
          while ( ScrollingUnderlayUVY < 0 ) ScrollingUnderlayUVY += height;
          while ( ScrollingUnderlayUVY > height ) ScrollingUnderlayUVY -= height;
        }
      }
    }
  }

  /// <summary>
  /// Called for every type; null slots are skipped, so calling it before Initialize fills Lookup
  /// does nothing.
  /// </summary>
  public static void UpdateNonSim() {
    GameEntityTypeData gedt;
    for (GameEntityType Type = GameEntityType.None; Type < GameEntityType.Length; Type++) {
      gedt = GameEntityTypeData.Lookup[ (int)Type ];
      if ( gedt != null )
        gedt.UpdateThisNonSim();
    }
  }

  private static bool HasInitialized = false;
  /// <summary>
  /// Runs once; later calls return immediately. Every type is constructed before the file is read,
  /// because reading dereferences Lookup by type number. Finalization then runs for all records
  /// after the read, so its clamps and derived flags see the loaded values. The Goodies and
  /// DeployableItems lists are built last, from the finalized flags.
  /// </summary>
  public static void Initialize() {
    if ( HasInitialized ) return;

    HasInitialized = true;

    GameEntityType Type;
    GameEntityTypeData gedt;

    for (Type = GameEntityType.None; Type < GameEntityType.Length; Type++) {
      gedt = new GameEntityTypeData( Type );
      GameEntityTypeData.Lookup[(int)Type] = gedt;
    }

    GameEntityTypeData.ReadAllExternalConfigurationDataFromDisk();

    for ( int i = 0; i < GameEntityTypeData.Lookup.Length; i++ ) {
      gedt = GameEntityTypeData.Lookup[i];
      if ( gedt != null ) {
        // Finalization and list building share one pass, so Goodies and DeployableItems follow
        // enum order.
        gedt.FinalizeInitializationAfterAllLoading();
        if ( gedt.IsSeededAsGoodie )
          GameEntityTypeData.Goodies.Add( gedt );
        if ( gedt.IsDeployableItem )
          GameEntityTypeData.DeployableItems.Add( gedt );
      }
    }
  }

  /// <summary>
  /// Writes the format number and the type count, then one newline-separated record per Lookup slot
  /// in enum order, so the count matches the records written. The existing .dat is first moved to
  /// .bak, replacing any older backup, so the append below starts from an absent file. A write
  /// failure is logged and reported as an assertion failure rather than thrown.
  /// </summary>
  public static void SaveAllExternalConfigurationDataToDisk() {
    ZenmevelSerializationBuffer Buffer = new ZenmevelSerializationBuffer();
    Buffer.Add( GameEntityTypeData.EXTERNAL_CONFIGURATION_DATA_SERIALIZATION_VERSION );
    Buffer.AddDelimiterAnd( (int) GameEntityType.Length );

    for ( int i = 0; i < GameEntityTypeData.Lookup.Length; i++ ) {
      Buffer.AddNewLineDelimiter();
      GameEntityTypeData.Lookup[i].SerializeExternalConfigurationDataTo( Buffer );
    }
    
    //create the directory if it doesn't already exist
    string DirName = Configuration.CurrentDirectory + "Configuration/";
    // Creates Configuration/ under the current directory when it is absent, so the write below has
    // a folder.
    if ( !System.IO.Directory.Exists( DirName ) )
      System.IO.Directory.CreateDirectory( DirName );

    string FileName = DirName + "GameEntityTypeDataExternalConfiguration.dat";
    string BackupFileName = DirName + "GameEntityTypeDataExternalConfiguration.bak";
    //if the original file currently exists, then we need to back it up first
    if ( System.IO.File.Exists( FileName ) ) {
      if ( System.IO.File.Exists( BackupFileName ) )
        System.IO.File.Delete( BackupFileName );
      // The move runs only when the backup path is free, which the delete just above ensures.
      if ( !System.IO.File.Exists( BackupFileName ) )
        System.IO.File.Move( FileName, BackupFileName );
      if ( System.IO.File.Exists( FileName ) )
        System.IO.File.Delete( FileName );
    }
    
    try {
      Configuration.AppendTextToFile( FileName, Buffer.ToString() );
    } catch ( System.Exception e ) {
      UnityEngine.Debug.Log( e );
      ZenmevelDebugging.ProcessAssertionFailure("Unable to save CityStructureTypeData external config data!");
    }
  }

  /// <summary>
  /// With no directory or no file it returns quietly, leaving the constructor values in place.
  /// Otherwise it reads the format number and record count written by the save, then, for each
  /// record, the type number followed by that type's fields. The temporary buffer is released in
  /// finally, so a parse exception still frees it before propagating.
  /// </summary>
  private static void ReadAllExternalConfigurationDataFromDisk() {
    string DirName = Configuration.CurrentDirectory + "Configuration/";
    if ( !System.IO.Directory.Exists( DirName ) )
      return; //if no directory, no file, therefore nothing to do! this is expected
    string FileName = DirName + "GameEntityTypeDataExternalConfiguration.dat";
    
    if ( !System.IO.File.Exists( FileName ) ) {
      return; //no file, nothing to do, just end now without complaining (expected, in cases where a patch has updated this)
    }

    ZenmevelDeserializationBuffer Buffer = ZenmevelDeserializationBuffer.AcquireTemporaryBuffer();
    try {
      // The whole file is loaded as text into the temporary buffer and parsed sequentially from
      // the start.
      Buffer.ClearAndSwitchTo( System.IO.File.ReadAllText( FileName ) );
      int ConfigVersion = Buffer.ReadInt32();
      int RecordCount = Buffer.ReadInt32();//(int) GameEntityType.Length for now

      for ( int i = 0; i < RecordCount; i++ ) {
        int TypeInt = Buffer.ReadInt32();
        // Type numbers outside the current enum range are skipped with continue instead of
        // indexing Lookup.
        if ( TypeInt < 0 || TypeInt >= GameEntityTypeData.Lookup.Length ) {
          continue; //if a type got removed from the game in a patch, then we have to not try to read the data for it to avoid crashing
        }

        GameEntityTypeData gedt = GameEntityTypeData.Lookup[ TypeInt ];

        gedt.DeserializeExternalConfigurationDataFrom( Buffer, ConfigVersion );
      }
    } finally {
      ZenmevelDeserializationBuffer.ReleaseTemporaryBuffer();
    }
  }
  
  /// <summary>
  /// The field order here must match DeserializeExternalConfigurationDataFrom exactly for the
  /// current format. The order is: type, image offset, collision half width and height, spell
  /// offsets, world offsets west then east, entrance count with four footprint values each,
  /// extra-piece offsets, then for actors the weakspots and emission point, and finally the enum
  /// name.
  /// </summary>
  private void SerializeExternalConfigurationDataTo( ZenmevelSerializationBuffer Buffer ) {
    Buffer.Add( (int) this.Type );
    Buffer.AddDelimiterAnd( this.MainImageOffset.X );
    Buffer.AddDelimiterAnd( this.MainImageOffset.Y );
    Buffer.AddDelimiterAnd( this.BaseCollisionWithActorHalfWidth );
    Buffer.AddDelimiterAnd( this.BaseCollisionWithActorHeight );
    Buffer.AddDelimiterAnd( this.CollisionWithSpellOffsetHalfWidth );
    Buffer.AddDelimiterAnd( this.CollisionWithSpellOffsetHeight );

    Buffer.AddDelimiterAnd( this.CollisionWithWorldOffsetWest );
    Buffer.AddDelimiterAnd( this.CollisionWithWorldOffsetEast );

    if ( this.Category != GameEntityCategory.StaticObject || this.StaticObjectSubData.EntranceDefinitions == null ) {
      Buffer.AddDelimiterAnd( '0' );
    } else {
      Buffer.AddDelimiterAnd( this.StaticObjectSubData.EntranceDefinitions.Length );
      for ( int i = 0; i < this.StaticObjectSubData.EntranceDefinitions.Length; i++ ) {
        EntranceDefinition ed = this.StaticObjectSubData.EntranceDefinitions[i];
        Buffer.AddDelimiterAnd( ed.RelativeFootprint.X );
        Buffer.AddDelimiterAnd( ed.RelativeFootprint.Y );
        Buffer.AddDelimiterAnd( ed.RelativeFootprint.Width );
        Buffer.AddDelimiterAnd( ed.RelativeFootprint.Height );
      }
    }

    // Written for every type, and read back for every type at format 9 and later.
    Buffer.AddDelimiterAnd( this.ThisExtraPieceLocationOffsetX );
    Buffer.AddDelimiterAnd( this.ThisExtraPieceLocationOffsetY );

    // Only actors write weakspots and the emission offset, matching the reader's Actor block.
    if ( this.Category == GameEntityCategory.Actor ) {
      Buffer.AddDelimiterAnd( this.ActorSubData.Weakspots.Count );
      for ( int i = 0; i < this.ActorSubData.Weakspots.Count; i++ ) {
        Buffer.AddDelimiter();
        this.ActorSubData.Weakspots[i].SerializeTo( Buffer );
      }

      Buffer.AddDelimiterAnd(this.ActorSubData.BaseMagicEmissionPointOffset.X);
      Buffer.AddDelimiterAnd(this.ActorSubData.BaseMagicEmissionPointOffset.Y);
    }

    Buffer.AddDelimiterAnd( this.Type.ToString() ); //this is not used in deserialization. it's just for information purposes in the output file
  }

  /// <summary>
  /// Reads one record in the order the save writes it, with gates that consume fields found only at
  /// certain formats. Every read must stay paired with its write, or every later field and record
  /// shifts. For example, a format 4 file has no spell offsets, so those keep their current values,
  /// and a format 5 file carries one extra value before and one after each entrance footprint.
  /// </summary>
  private void DeserializeExternalConfigurationDataFrom( ZenmevelDeserializationBuffer InputBuffer, int DeserializationVersion ) {

    // The type number was already consumed by ReadAllExternalConfigurationDataFromDisk, so reading
    // starts at the image offset.
    this.MainImageOffset.X = InputBuffer.ReadInt32();
    this.MainImageOffset.Y = InputBuffer.ReadInt32();
    // Formats below 5 store two extra values after the image offset; they are read and discarded.
    if ( DeserializationVersion < 5 ) {
      InputBuffer.ReadInt32(); //for a time, we have extra writing floats here for the offsets to X and Y. we don't use them though, and got rid of them so this is just to advance the ptr past them
      InputBuffer.ReadInt32();
    }

    // Collision sizes are still consumed when skipped, so the buffer stays aligned with the fields
    // that follow.
    if ( this.ShouldSkipReadingCollisionsFromFile ) {
      InputBuffer.ReadInt32(); //read them anyway for deserialization purposes, but then don't apply them
      InputBuffer.ReadInt32(); //2nd 1
      ZenmevelGUIManager.Instance.AddLocalMessage( "Skipped reading width/height for " + this.TypeAsString, ColorMath.White );
    } else {
      this.BaseCollisionWithActorHalfWidth = InputBuffer.ReadInt32();
      this.BaseCollisionWithActorHeight = InputBuffer.ReadInt32();

      //north-south-adjacent gates should NEVER be under 100 high, since they need to line up with walls
      if ( this.Category == GameEntityCategory.StaticObject &&
        (this.StaticObjectSubData.IsInteriorSideEntrance || this.StaticObjectSubData.IsInteriorSideExit )
        && this.BaseCollisionWithActorHeight < 100
        )
        this.BaseCollisionWithActorHeight = 100;


      //previously had some collision validity checks here, but they caused many many issues with collision profiles due to misalignment,
      //as well the actors that simply couldn't collide with anything ever AGAIN. Best to get rid of that for now.
    }

    // Spell offsets are present only from format 10, the current format.
    if ( DeserializationVersion >= GameEntityTypeData.EXTERNAL_CONFIGURATION_DATA_SERIALIZATION_VERSION ) {
      this.CollisionWithSpellOffsetHalfWidth = InputBuffer.ReadInt32();
      this.CollisionWithSpellOffsetHeight = InputBuffer.ReadInt32();
    }

    // Formats below 4 carry two values before the world offsets and four after them; all are read
    // and discarded.
    if ( DeserializationVersion < 4 ) {
      InputBuffer.ReadInt32(); //for a time, we had these here, but we moved to having these serialized with the RocketPatterns themselves, so we don't need them here any more, we just need to read past them
      InputBuffer.ReadInt32();
    }

    this.CollisionWithWorldOffsetWest = InputBuffer.ReadInt32();
    this.CollisionWithWorldOffsetEast = InputBuffer.ReadInt32();

    if ( DeserializationVersion < 4 ) {
      InputBuffer.ReadInt32(); //see comment in the "DeserializationVersion < 4" reader above
      InputBuffer.ReadInt32();
      InputBuffer.ReadInt32(); //the spell versions of these are now, obviously, handled elsewhere
      InputBuffer.ReadInt32();
    }

    // A positive count replaces any existing entrance array. A non-static type with entrances
    // throws, which aborts the whole read through the caller's finally.
    int LengthEntranceDefinitions = InputBuffer.ReadInt32();
    if ( LengthEntranceDefinitions > 0 ) {
      if ( this.Category != GameEntityCategory.StaticObject )
        throw new Exception( "GameEntityTypeData.DeserializeExternalConfigurationDataFrom: encountered record claiming to have " + LengthEntranceDefinitions +
          " entrances for non-static entityType " + this.Type + "!" );
      this.StaticObjectSubData.EntranceDefinitions = new EntranceDefinition[LengthEntranceDefinitions];
      for ( int i = 0; i < LengthEntranceDefinitions; i++ ) {
        if ( DeserializationVersion < 6 ) {
          InputBuffer.ReadInt32(); //used to be writing the index of the entrance, but this is now all handled by the order of the array
        }
        // C# evaluates arguments left to right, so these reads take X, Y, width and height in the
        // order the save writes them.
        EntranceDefinition ed = EntranceDefinition.Create( ZenmevelRectangle.Create( InputBuffer.ReadInt32(),
              InputBuffer.ReadInt32(), InputBuffer.ReadInt32(), InputBuffer.ReadInt32() ) );
        if ( DeserializationVersion < 6 ) {
          InputBuffer.ReadInt32(); //used to be writing the DepthType of the entrance, but this is now all handled by the downstream type
        }
        this.StaticObjectSubData.EntranceDefinitions[i] = ed;
      }
    }

    // Extra-piece offsets are read for every type from format 9, and for static objects at any
    // format.
    if ( DeserializationVersion >= 9 || this.Category == GameEntityCategory.StaticObject ) {
      this.ThisExtraPieceLocationOffsetX = InputBuffer.ReadInt32();
      this.ThisExtraPieceLocationOffsetY = InputBuffer.ReadInt32();
    }

    if ( this.Category == GameEntityCategory.StaticObject ) {

      // Formats 2 and 3 carry four extra values for static objects; they are read and discarded.
      if ( DeserializationVersion >= 2 && DeserializationVersion < 4 ) {
        InputBuffer.ReadInt32(); //these are now part of the Rocket Pattern, which is its own thing
        InputBuffer.ReadInt32();
        InputBuffer.ReadInt32();
        InputBuffer.ReadInt32();
      }

    } //end StaticObject specific config data

    if ( this.Category == GameEntityCategory.Actor ) {
      if ( DeserializationVersion >= 7 ) {
        // Weakspots are appended to the existing list rather than replacing it. Formats 7 and
        // later store them, and each weakspot reads itself using the file's format number.
        int WeakspotsCount = InputBuffer.ReadInt32();
        for ( int i = 0; i < WeakspotsCount; i++ )
          this.ActorSubData.Weakspots.Add( Weakspot.DeserializeFrom( InputBuffer, DeserializationVersion ) );
      }
      if ( DeserializationVersion >= 8 ) {
        this.ActorSubData.BaseMagicEmissionPointOffset.X = InputBuffer.ReadInt32();
        this.ActorSubData.BaseMagicEmissionPointOffset.Y = InputBuffer.ReadInt32();
      }
    } //end Actor specific config data
    
    // Formats 3 and later end each record with the enum name, which is read and discarded; type
    // identity comes from the number at the start of the record.
    if ( DeserializationVersion >= 3 ) {
      InputBuffer.ReadString();
    } //else just skip it
  }

  /// <summary>
  /// Looks up the name without regard to case. Any parse failure shows a light red local message,
  /// logs it and returns None. Enum.Parse also accepts numeric strings, so a number parses to the
  /// enum value with that number without any message.
  /// </summary>
  public static GameEntityType ParseFromString(string Value) {
    try {
      return (GameEntityType)Enum.Parse(typeof(GameEntityType), Value, true);
    } catch {
      ZenmevelGUIManager.Instance.AddLocalMessage("Unknown GameEntityType '" + Value + "'",ColorMath.LightRed);
      UnityEngine.Debug.Log("Unknown GameEntityType '" + Value + "'");
      return GameEntityType.None;
    }
  }

  /// <summary>
  /// Depth is checked before the profile, and Unknown on either side means that type's
  /// EntityCollisionDepth. When the depths differ, the result is false unless at least one side
  /// collides with all layers; a side whose all-layer collision has the WithWorldFlexible exception
  /// does not count during WithWorldFlexible checks. Otherwise the answer comes from
  /// CollisionProfile.CollidesWithLeastSpecific, with the normal display side and
  /// TileLayerFunction.Length.
  /// </summary>
  public bool CollidesWith( GameEntityTypeData Other,
    GameEntityDepth ThisEffectiveEntityDepth, GameEntityDepth OtherEffectiveEntityDepth,
    bool IsThisFallingFromAbove, bool IsThisRisingFromBelow,
    CollisionType CollisionType, CollisionFlags CollisionFlags,
    PlayerCollisionType PlayerCollisionType ) {

    if ( ThisEffectiveEntityDepth == GameEntityDepth.Unknown ) ThisEffectiveEntityDepth = this.EntityCollisionDepth;
    if ( OtherEffectiveEntityDepth == GameEntityDepth.Unknown )
      OtherEffectiveEntityDepth = Other.EntityCollisionDepth;

    //drastically sloppy! We really should use ThisEffectiveEntityDepth better these days, instead of checking Category directly
    if ( OtherEffectiveEntityDepth != ThisEffectiveEntityDepth &&
      ( !Other.CollisionProfile.CollidesWithAllLayers
        || ( Other.CollisionProfile.CollidesWithAllLayersExceptDuringWithWorldFlexible
            && CollisionType == CollisionType.WithWorldFlexible )
      )
      && (
        !this.CollisionProfile.CollidesWithAllLayers
        || ( this.CollisionProfile.CollidesWithAllLayersExceptDuringWithWorldFlexible
             && CollisionType == CollisionType.WithWorldFlexible )
        ) ) {
      return false; //only things not on an explicit layer are checked for collision outside of that fact
    }

    bool becauseOfLeastSpecificity;
    bool result = this.CollisionProfile.CollidesWithLeastSpecific( Other.CollisionProfile, DisplaySideType.Normal, TileLayerFunction.Length,
          IsThisFallingFromAbove, IsThisRisingFromBelow,
          CollisionType, CollisionFlags, PlayerCollisionType,
          out becauseOfLeastSpecificity );
    if ( becauseOfLeastSpecificity ) {
      //whenever that actually happens, we might need to take action..
    }
    return result;
  }

  /// <summary>
  /// True once both sizes are positive. After finalization's minimums it holds for every record,
  /// unless a size is later set to zero or less.
  /// </summary>
  public bool HasCollisionRectangle {
    get {
      return this.BaseCollisionWithActorHalfWidth > 0 &&
             this.BaseCollisionWithActorHeight > 0;
    }
  }

  /// <summary>
  /// Same as the full overload with no extra buffer.
  /// </summary>
  public ZenmevelRectangle GetCollisionRectangle( int BaseX, int BaseY,
      float CurrentScale, float HeightOnlyScale,
      CollisionType CollisionType, CollisionFlavor CollisionFlavor ) {
    return this.GetCollisionRectangle( BaseX, BaseY, CurrentScale, HeightOnlyScale, CollisionType, CollisionFlavor, 0 );
  }

  /// <summary>
  /// Builds a box whose base point is its bottom center: it spans the half width on each side of
  /// BaseX and the height above BaseY, grown by per-side buffers. Buffers depend on the collision
  /// type, a positive ExtraBuffer replaces all four, and negative buffers become 0. For example,
  /// BaseX 100, BaseY 200, half width 10, height 40, scale 1 and no buffers give x 90, y 160, width
  /// 20, height 40.
  /// </summary>
  public ZenmevelRectangle GetCollisionRectangle( int BaseX, int BaseY,
      float CurrentScale, float HeightOnlyScale,
      CollisionType CollisionType, CollisionFlavor CollisionFlavor, int ExtraBuffer ) {

    int CollisionBufferNorth = 0;
    int CollisionBufferSouth = 0;
    int CollisionBufferEast = 0;
    int CollisionBufferWest = 0;

    switch (CollisionType) {
      case CollisionType.WithWorldNoOverlap:
        CollisionBufferEast = this.CollisionWithWorldOffsetEast;
        CollisionBufferWest = this.CollisionWithWorldOffsetWest;
        break;
      // Explosion dereferences ActorSubData without a check, so it requires an actor type.
      case CollisionType.Explosion:
        CollisionBufferNorth = this.ActorSubData.ExplosionHalfRadius;
        CollisionBufferSouth = this.ActorSubData.ExplosionHalfRadius;
        CollisionBufferEast = this.ActorSubData.ExplosionHalfRadius;
        CollisionBufferWest = this.ActorSubData.ExplosionHalfRadius;
        break;
      case CollisionType.SmallExtraBorder:
        CollisionBufferNorth = 20;
        CollisionBufferSouth = 20;
        CollisionBufferEast = 20;
        CollisionBufferWest = 20;
        break;
      // A type without ActorSubData leaves all four buffers at 0 here.
      case CollisionType.SlowingWhenInContactWithType:
        if ( ActorSubData != null ) {
          CollisionBufferNorth = ActorSubData.SlowingWhenInContactWithTypeBuffer;
          CollisionBufferSouth = ActorSubData.SlowingWhenInContactWithTypeBuffer;
          CollisionBufferEast = ActorSubData.SlowingWhenInContactWithTypeBuffer;
          CollisionBufferWest = ActorSubData.SlowingWhenInContactWithTypeBuffer;
        }
        break;
    }

    // Replaces rather than adds: a type buffer of 20 with an ExtraBuffer of 5 gives 5 on each
    // side.
    if ( ExtraBuffer > 0 ) {
      CollisionBufferNorth = ExtraBuffer;
      CollisionBufferSouth = ExtraBuffer;
      CollisionBufferEast = ExtraBuffer;
      CollisionBufferWest = ExtraBuffer;
    }

    if ( CollisionBufferNorth < 0 ) CollisionBufferNorth = 0;
    if ( CollisionBufferSouth < 0 ) CollisionBufferSouth = 0;
    if ( CollisionBufferEast < 0 ) CollisionBufferEast = 0;
    if ( CollisionBufferWest < 0 ) CollisionBufferWest = 0;

    int ActualActorOrObjectWidth = this.BaseCollisionWithActorHalfWidth;
    int ActualActorOrObjectHeight = this.BaseCollisionWithActorHeight;
    // When either party is a spell, positive spell offsets shrink the box, so a half width of 20
    // with a spell offset of 5 becomes 15. The shrink happens before scaling, so the reduced size
    // is scaled too.
    switch ( CollisionFlavor ) {
      case CollisionFlavor.EitherPartyIsASpell:
        if ( this.CollisionWithSpellOffsetHalfWidth > 0 )
          ActualActorOrObjectWidth -= this.CollisionWithSpellOffsetHalfWidth;
        if ( this.CollisionWithSpellOffsetHeight > 0 )
          ActualActorOrObjectHeight -= this.CollisionWithSpellOffsetHeight;
        break;
      default:
        //this is just default behavior, so no special indication of such
        break;
    }

    // Scale applies to both sizes, then HeightOnlyScale to the height only, with each step
    // rounded. A height of 40 with scale 1.5 and height scale 0.5 becomes 60, then 30. Buffers are
    // not scaled.
    if ( CurrentScale != 1 ) {
      ActualActorOrObjectWidth = Mathf.RoundToInt( ActualActorOrObjectWidth * CurrentScale );
      ActualActorOrObjectHeight = Mathf.RoundToInt( ActualActorOrObjectHeight * CurrentScale );
    }
    if ( HeightOnlyScale != 1 )
      ActualActorOrObjectHeight = Mathf.RoundToInt( ActualActorOrObjectHeight * HeightOnlyScale );

    // Width is twice the half width plus the east and west buffers. Height spans the north and
    // south buffers, and the top edge is BaseY minus the height minus the north buffer.
    return ZenmevelRectangle.Create(
      BaseX - ActualActorOrObjectWidth - CollisionBufferWest,
      BaseY - ActualActorOrObjectHeight - CollisionBufferNorth,
      ActualActorOrObjectWidth + ActualActorOrObjectWidth + CollisionBufferEast + CollisionBufferWest,
      ActualActorOrObjectHeight + CollisionBufferNorth + CollisionBufferSouth );
  }

  /// <summary>
  /// Returns 1 for anything that is not a monster spell. Monster spells scale with the world's
  /// combat difficulty, from 0.4 at the lowest level to 1.4 at the highest, and an unlisted
  /// difficulty falls back to 1.
  /// </summary>
  public float CalculateMonsterSpellSpeedPercent() {
        if ( this.ActorSubData == null || !this.ActorSubData.IsMonsterSpell )
            return 1;
        switch ( World.Instance.CombatDifficulty ) {
            case CombatDifficultyLevel.d1_Featherweight: return 0.4f;
            case CombatDifficultyLevel.d2_Apprentice: return 0.6f;
            case CombatDifficultyLevel.d3_Adept: return 0.8f;
            case CombatDifficultyLevel.d4_Skilled: return 0.9f;
            case CombatDifficultyLevel.d5_Hero: return 1f;
            case CombatDifficultyLevel.d6_MasterHero: return 1.2f;
            case CombatDifficultyLevel.d7_TheChosenOne: return 1.4f;
        }
        return 1;
    }

  /// <summary>
  /// Sets all four directions to one value; the constructor uses it for 512 and finalization uses
  /// it to raise culling.
  /// </summary>
  public void SetBaseViewportCullingDistance(int Amount) {
    this.ViewportCullingDistanceEast = Amount;
    this.ViewportCullingDistanceWest = Amount;
    this.ViewportCullingDistanceNorth = Amount;
    this.ViewportCullingDistanceSouth = Amount;
  }

  /// <summary>
  /// Sets both sides to one value; finalization uses it to zero the world offsets of actors.
  /// </summary>
  public void SetBaseCollisionWithWorldOffset(int Amount) {
    this.CollisionWithWorldOffsetEast = Amount;
    this.CollisionWithWorldOffsetWest = Amount;
  }

  /// <summary>
  /// Follows GetsReplacedByIfUnlocked while each replacement is unlocked for the tier, and returns
  /// the last unlocked type in the chain. If A is replaced by B, B is unlocked, and B is replaced
  /// by a locked C, the result is B.
  /// </summary>
  public GameEntityType GetEffectiveEntityTypeToSeed( int ForTier ) {
    if ( this.GetsReplacedByIfUnlocked != GameEntityType.None &&
      GameEntityTypeData.Lookup[ (int)this.GetsReplacedByIfUnlocked ].GetHasBeenUnlockedInCurrentWorld( ForTier ) ) {
      return GameEntityTypeData.Lookup[ (int)this.GetsReplacedByIfUnlocked ].GetEffectiveEntityTypeToSeed( ForTier );
    } else {
      return this.Type;
    }
  }
    
  /// <summary>
  /// Mirrors the horizontal image offset for west-facing entities: an X of 6 gives -6 facing west
  /// and 6 otherwise.
  /// </summary>
  public int GetMainImageOffsetX( ActorFacingDirection Facing ) {
    if ( Facing == ActorFacingDirection.West ) 
      return -this.MainImageOffset.X;
    else
      return this.MainImageOffset.X;
  }

  /// <summary>
  /// A null array returns before DeathDropsType changes. Each commodity with a base material can
  /// tighten this type's seeding: its unlock condition is copied only if none is set yet, and its
  /// minimum drop tier raises MinimumTierForSeeding if higher. The whole item list is then appended
  /// CountToAdd times, so CountToAdd 2 with items a and b gives a, b, a, b; a count of 0 or less
  /// adds nothing.
  /// </summary>
  public void AddAlwaysDropsOnDeath( int CountToAdd, GameEntityType DeathDropType, params InventoryItem[] Items ) {
    if ( Items == null ) return;

    this.DeathDropsType = DeathDropType;
    
    //first check for invalid custom types in the drops
    InventoryItem Item;
    MaterialTypeData MTD;
    for ( int i = 0; i < Items.Length; i++ ) {
      Item = Items[i];
      // Only commodity items are inspected; other item types leave the seeding limits unchanged.
      switch (Item.TypeData.Type) {
        case InventoryItemType.Commodity:
          if ( Item.BaseMaterialType == MaterialType.None ) continue;
          MTD = MaterialTypeData.Lookup[(int)Item.BaseMaterialType];
          if ( MTD.MustBeUnlockedBy != UnlockConditionType.None && this.MustBeUnlockedBy == UnlockConditionType.None )
            this.MustBeUnlockedBy = MTD.MustBeUnlockedBy; //make sure we are locked at least as much as the most restrictive drop
          if ( MTD.MinimumTierForBeingDropped > this.MinimumTierForSeeding )
            this.MinimumTierForSeeding = MTD.MinimumTierForBeingDropped; //again, use whichever drop is the most restrictive
          break;
      }
    }

    if ( this.AlwaysDropsOnDeath == null ) this.AlwaysDropsOnDeath = new List<InventoryItem>();
    for ( int d = 0; d < CountToAdd; d++ ) {
      for ( int i = 0; i < Items.Length; i++ ) 
        this.AlwaysDropsOnDeath.Add( Items[i] );
    }
  }
    
  /// <summary>
  /// Creates the draw bag on first use and passes the pattern to it with CountToAdd. A null pattern
  /// is reported to the developer.
  /// </summary>
  public void AddRandomlyDropsOnDeath( int CountToAdd, DropPattern Pattern ) {
    if ( Pattern == null ) ZenmevelDebugging.TellTheDeveloper( "Null pattern for " + this.Type + "!" );
    if ( this.RandomlyDropsOnDeath == null ) this.RandomlyDropsOnDeath = ZenmevelRandomDrawBag<DropPattern>.Create();
    this.RandomlyDropsOnDeath.AddItem( Pattern, CountToAdd );
  }

  /// <summary>
  /// Switches the drop entity to ItemPickupThatDoesNotUseWhitelistOrBlacklist and adds one pattern
  /// with the given drop count range, holding one commodity item per material passed. An empty
  /// material list still adds an empty pattern.
  /// </summary>
  public void AddNonMonsterDeathDropTypes( int MinimumNumberOfDrops, int MaximumNumberOfDrops, params MaterialType[] CommodityDrops ) {
    this.DeathDropsType = GameEntityType.ItemPickupThatDoesNotUseWhitelistOrBlacklist;
    
    DropPattern Pattern = new DropPattern( MinimumNumberOfDrops, MaximumNumberOfDrops );
    for ( int i = 0; i < CommodityDrops.Length; i++ )
      Pattern.Drops.AddItems( 1, InventoryItem.CreateWithBaseMaterial( InventoryItemType.Commodity, CommodityDrops[i] ) );

    this.AddRandomlyDropsOnDeath( 1, Pattern );

  }

  /// <summary>
  /// Reports to the developer if standard or boss drops were already added, but still sets the flag
  /// and DeathDropsType.
  /// </summary>
  public void AddStandardMonsterDeathDropTypes() {
    if ( this.HasAddedStandardMonsterDeathDropTypes ||
        this.HasAddedBossMonsterDeathDropTypes )
      ZenmevelDebugging.TellTheDeveloper( "Already added StandardMonsterDeathDropTypes for " + this.Type + "!" );

    this.HasAddedStandardMonsterDeathDropTypes = true; //to avoid double calls
    this.DeathDropsType = GameEntityType.MinorHealingAttractiveDrop;
  }
  /// <summary>
  /// Works like the standard helper but marks the boss flag. Both set MinorHealingAttractiveDrop,
  /// so the flags are the only difference between them.
  /// </summary>
  public void AddBossMonsterDeathDropTypes() {
    if ( this.HasAddedStandardMonsterDeathDropTypes ||
        this.HasAddedBossMonsterDeathDropTypes )
      ZenmevelDebugging.TellTheDeveloper( "Already added BossMonsterDeathDropTypes for " + this.Type + "!" );

    this.HasAddedBossMonsterDeathDropTypes = true; //to avoid double calls
    this.DeathDropsType = GameEntityType.MinorHealingAttractiveDrop;
  }
    
  /// <summary>
  /// Copies both list references from the pattern's data. A null entry for the pattern leaves the
  /// current lists unchanged.
  /// </summary>
  public void AddNonSimEffectSpawningProfileListsFromParticlePattern( ParticlePattern Pattern ) {
    ParticlePatternData ppd = ParticlePatternData.Lookup[ (int)Pattern ];
    if ( ppd == null ) return;
    PerFrameNonSimEffectSpawningProfiles = ppd.PerFrameNonSimEffectSpawningProfiles;
    OnDeathNonSimEffectSpawningProfiles = ppd.OnDeathNonSimEffectSpawningProfiles;
  }
  
  /// <summary>
  /// With DeathOnly, the per-frame list already on this type is kept and only the death list is
  /// taken.
  /// </summary>
  public void AddNonSimEffectSpawningProfileListsFromParticlePattern( ParticlePattern Pattern, bool DeathOnly ) {
    ParticlePatternData ppd = ParticlePatternData.Lookup[ (int)Pattern ];
    if ( ppd == null ) return;
    if ( !DeathOnly )
      PerFrameNonSimEffectSpawningProfiles = ppd.PerFrameNonSimEffectSpawningProfiles;
    OnDeathNonSimEffectSpawningProfiles = ppd.OnDeathNonSimEffectSpawningProfiles;
  }

  /// <summary>
  /// Tier is checked before the unlock, so MinimumTierForSeeding 3 with tier 2 gives false whatever
  /// the unlock state. With no unlock condition, any tier at or above the minimum gives true.
  /// </summary>
  public bool GetHasBeenUnlockedInCurrentWorld( int ForLocalTier ) {
    if ( this.MinimumTierForSeeding > ForLocalTier ) return false;
    if ( this.MustBeUnlockedBy == UnlockConditionType.None ) return true;
    return World.Instance.GetIsConditionUnlocked( this.MustBeUnlockedBy );
  }
    
  /// <summary>
  /// Rejects, in order: non-actors, locations the actor cannot be seeded in, boss mismatches,
  /// locked unlocks, and mission-specific availability. Boss rank must match both ways:
  /// miniboss-or-higher requests take only actors marked at least miniboss, and lower requests only
  /// actors not so marked. Overlord requests need overlord-only actors, while other requests
  /// exclude them. Microboss requests skip actors flagged as unable to be microbosses.
  /// </summary>
  public bool GetIsEligibleForSpawningAsMonsterOrMinion( bool IsForSurface, bool IsForUnderground, bool IsForInterior,
    BossType ForBossTypeIfAny, MissionTypeData MissionTypeData ) {

    if ( this.Category != GameEntityCategory.Actor ) return false;
    if ( !this.ActorSubData.CanBeSeededOnSurface && IsForSurface ) return false;
    if ( !this.ActorSubData.CanBeSeededInUndergrounds && IsForUnderground ) return false;
    if ( !this.ActorSubData.CanBeSeededInInteriors && IsForInterior ) return false;
    if ( ( ForBossTypeIfAny >= BossType.Miniboss ) != this.ActorSubData.IsAtLeastMiniboss ) return false;
    if ( ( ForBossTypeIfAny == BossType.Overlord ) != this.ActorSubData.IsOverlordOnly ) return false;
    if ( ( ForBossTypeIfAny == BossType.MicroBoss ) && this.ActorSubData.CannotBeMicrobossEvenThoughNotAtLeastAMiniboss ) return false;

    if ( this.MustBeUnlockedBy != UnlockConditionType.None &&
      !World.Instance.GetIsConditionUnlocked( this.MustBeUnlockedBy ) ) return false;

    // Only the supply depot and anachronism missions filter here; other mission types and a null
    // mission accept the actor.
    if ( MissionTypeData != null ) {
      switch ( MissionTypeData.Type ) {
        case MissionType.SurfaceSupplyDepotMeteorStormMission:
          if (!this.ActorSubData.MissionAvailability_SupplyDepot) return false;
          break;
        case MissionType.FixTheAnachronismsInterior:
        case MissionType.FixTheAnachronismsUnderground:
          if ( !ActorSubData.MissionAvailability_Anachronism) return false;
          break;
      }
    }

    return true;
  }
    
  /// <summary>
  /// Delegates to the unlock condition's own record with the caller's list. A null Lookup entry for
  /// this type's condition returns false.
  /// </summary>
  public bool GetDoesExplicitlyOrImplicitlyRequireUnlockOrHaveRecursiveCycle( List<UnlockConditionType> Unlocks ) {
    UnlockConditionTypeData mustBeUnlockedBy = UnlockConditionTypeData.Lookup[ (int)this.MustBeUnlockedBy ];
    if ( mustBeUnlockedBy == null ) return false;
    return mustBeUnlockedBy.GetDoesExplicitlyOrImplicitlyRequireUnlockOrHaveRecursiveCycle( Unlocks );
  }

}
