/*
 * Defines the fixed settings for each AbilityType that the rest of the game reads when an ability
 * is used: mana and attack, cooldowns, networking model, sounds, element, crafting materials,
 * icons and texts. The private constructor starts from the field initializers below, and one case
 * of a large switch overwrites only what that type needs. It then clamps the resend window, checks
 * that the case set a model and Cooldowns, derives the all-client flags and loads icons and
 * localized strings. Only after those checks pass does it touch shared state: craftable types are
 * appended to AllCraftingRecipes, and trigger key binds are merged into
 * KeyBindsThatCanDirectlyTriggerAbilities.
 */
using System;
using System.Collections.Generic;

public partial class AbilityTypeData {
  /// <summary>
  /// Assigned near the end of the constructor, either from the localized key "AbilityType_Name_"
  /// plus the enum name or from the bare enum name. If the model or cooldown check fails first, it
  /// keeps this empty default. The crafting developer warnings use it as their label, which is why
  /// they run after the name step.
  /// </summary>
  public string BaseAbilityName = "";
  /// <summary>
  /// Assigned only when the type's case leaves hasAutoPopulatedDescription true, using the key
  /// "AbilityType_Desc_" plus the enum name. Most system, hit and networking types clear that flag,
  /// so their description stays at this default.
  /// </summary>
  private string BaseAbilityDescription = "";
  /// <summary>
  /// Looked up only for supply items, under "AbilityType_WhereToFind_" plus the enum name. In this
  /// constructor those are TogglePlayerBatScroll, ElusionScroll, UpgradeStone,
  /// GlyphTransplantScroll and the three player toggle suits; every other type leaves this at its
  /// default.
  /// </summary>
  public string WhereToFindDescription = "";
  /// <summary>
  /// Every case must assign this, even if only to EmptyCooldownSet; a null value after the switch
  /// asserts and skips all later setup.
  /// </summary>
  public AbilityTypeCooldownEntry[] Cooldowns = null;
  /// <summary>
  /// Only GreenAmoebaAbsorbIntoGiantGreenAmoeba and GiantGreenAmoebaSpawnGreenAmoebas set this
  /// here. The first also uses EmptyCooldownSet, and the second gets a single zero-second
  /// logistical entry, so both bypass cooldowns twice over.
  /// </summary>
  public bool ExplcitlyDoesNotCheckCooldowns = false;// Almost always false; only set this if the cooldown needs to be entirely bypassed (this is extremely rare)
  
  /// <summary>
  /// Player spells in this constructor leave it at 0. Only the ranged monster attacks assign a
  /// value, from .3 seconds for the fire fan, lightning cloud and water drill up to 2 seconds for
  /// the guided missile, the missile salvo and InsanityBurst.
  /// </summary>
  public float TelegraphingTime = 0;// Telegraphing is something like a red circle marking where the effect will appear, or a spiraling wave pattern that slowly expands out to where the spell will effect;  most telegraphing is either red or purple, but yellow would be an OK option as well
  /// <summary>
  /// Overridden to 2 for both teleports, 3 for the three upgrade-stone stat variants and 12 for
  /// GetAllItemsFromContainer; every other type keeps 6.
  /// </summary>
  public float SoftOutlineSpeed = 6;// By default, abilities with a soft outline will use a speed of 6 on the doot
  /// <summary>
  /// Most spells switch this to Magic. The suits, monster melee hits, DeployMediumTrap and
  /// GetAllItemsFromContainer use Hit. Types whose case assigns no stance, such as
  /// RideTheLightning, StormDash, Miniature and the four shields, keep Standing.
  /// </summary>
  public ActorImageStance SoftOutlineStance = ActorImageStance.Standing;// This is the radio-button-selection of which stance to use for soft-outline

  /// <summary>
  /// Every case that sets this also gives a positive high- or low-priority target: 2 low for the
  /// bat scroll and ElusionScroll, 1 low for the toggle suits, 32 high for UpgradeStone, and 2 high
  /// plus 10 low for GlyphTransplantScroll. The same flag decides whether WhereToFindDescription is
  /// looked up.
  /// </summary>
  public bool IsConsideredASupplyItem = false;// Determines if the ability counts as a supply and should be replenished by the supply-refreshment code; if this is set to true, then it is assumed that the ShouldDisplayInventoryQuantityOfAssociatedItemOnAbilityBar is also true
  public int NumberOfHighPrioritySupplyItemsToHave = 0;// This is the number of items of this ability type that is desirable during a mission... the system will refresh the player back to this number if he has that many or fewer items of the high-priority type
  public int NumberOfLowPrioritySupplyItemsToHave = 0;// This is the number of items of this ability type that is desirable during a mission... the system will refresh the player back to this number if he has that many or fewer items of the low-priority type
  
  /// <summary>
  /// Icon, IconAnimator and LargeIcon stay null unless the case leaves hasAutoPopulatedIcons true
  /// and the model and cooldown checks pass. Icon is loaded at 32 pixels, and IconAnimator is
  /// created from that same Icon right after it. LargeIcon is loaded at 256 pixels only when the
  /// case sets isLargeIconUsed.
  /// </summary>
  public GameImage Icon = null;
  public OtherAnimator IconAnimator = null;
  public GameImage LargeIcon = null;

  /// <summary>
  /// Defaults to true, and no case in this constructor sets it false.
  /// AnnounceChangeInWorldMapPosition assigns true again, which leaves the value unchanged.
  /// </summary>
  public bool CountsAsAbilityThatKeepsTheWorldClockGoingIfUsedByPlayerEntity = true;
  
  
  /// <summary>
  /// -1 acts as the "no mana cost" value. The developer DPS report only runs when this is above
  /// zero, so both -1 and the explicit 0 used by shields, warps and the scroll-free bat transform
  /// keep a type out of that report.
  /// </summary>
  private int BaseManaCost = -1;
  
  /// <summary>
  /// Read in two ways here. As a damage figure, it is divided by the longest cooldown in the DPS
  /// report. As a test, any value above zero makes a preprocess-model ability clamp its resend
  /// window. Values range from .5 for the minor heals to 999999 for DebugDestroy; types whose case
  /// assigns nothing keep 0.
  /// </summary>
  private float BaseAttack = 0f;
  /// <summary>
  /// Set for the four healing variants, the four elemental shields and RegenOneTenthPerSecondPulse.
  /// </summary>
  public bool ShouldSkipEntitysAttackStrength = false;
  
  /// <summary>
  /// Set only by the healing group, after its inner switch, so IlariHealCharacter,
  /// AllyMissionBaseHealing and both minor heals all get it. HealingTouch does not set it.
  /// </summary>
  public bool GetsHealingStyleBonus = false;
  
  /// <summary>
  /// For preprocess-model abilities that are craftable or deal damage, the constructor clamps this
  /// to at most .1.
  /// </summary>
  public float ResendThresholdInSeconds = .5f;// How soon (in seconds) the next echo resend of the same type is allowed to take place for this ability
  
  /// <summary>
  /// Cleared only by SelfDestructImmediatelyWithoutExplosions; every other type keeps explosions
  /// and drops on death.
  /// </summary>
  public bool ShouldShowExplosionsAndAllowDropsOnDeath = true;
  
  /// <summary>
  /// Set by every type in the piercing-hit group. That group also forces
  /// SelfDestructsUserImmediately back to false in the same step, so those types never carry both
  /// flags.
  /// </summary>
  public bool SelfDestructsUserImmediatelyOnlyWhenPiercingIsNotAllowed = false;// Forces the caster (the bullet in most cases) to self-destruct immediately, but only when entities for which it would normally fire piercing does not actually pierce this entity
  /// <summary>
  /// Set by every explosion hit, GreenAmoebaAbsorbIntoGiantGreenAmoeba,
  /// SelfDestructImmediatelyFromTimeToLiveExpiration and SelfDestructImmediatelyWithoutExplosions.
  /// </summary>
  public bool SelfDestructsUserImmediately = false;// Forces the caster (the bullet in most cases) to self-destruct immediately
  /// <summary>
  /// Set by the suicidal melee hits (ClingingFetor, MinorLivingFire and TinyFairy), BearTrapSnap,
  /// SelfDestructNonImmediately, EntityStuckAndSelfDestructed and PostOutOfControlSelfDestruct.
  /// </summary>
  public bool SelfDestructsUserNonImmediately = false;// Forces the caster (the mine in most cases) to self-destruct once the spawning profiles are all finished

  /// <summary>
  /// Set for every explosion hit and every piercing hit, and for no other type in this constructor.
  /// </summary>
  public bool ShouldTriggerNearbyShaking = false;// If this is a visible (and/or audible) ability, like an explosion, causes nearby entities to shake

  /// <summary>
  /// Each movement trigger here is claimed by one spell: RideTheLightning sets the double-jump
  /// trigger and StormDash sets the double-tapped direction. No case sets
  /// CanBeTriggeredByDoubleTapDown.
  /// </summary>
  public bool CanBeTriggeredByDoubleJump = false;
  public bool CanBeTriggeredByDoubleTapDirection = false;
  public bool CanBeTriggeredByDoubleTapDown = false;
  /// <summary>
  /// Null means no key bind fires the ability directly. Each list assigned by a case is merged into
  /// the shared KeyBindsThatCanDirectlyTriggerAbilities near the end of the constructor, skipping
  /// binds that are already present.
  /// </summary>
  public List<KeyBind> CanBeTriggeredByKeyBinds = null;

  /// <summary>
  /// Set for GlyphTransplantScroll and BeginRescueOfNPC.
  /// </summary>
  public bool IsUsedToTargetTalkingToNPC = false;
  
  /// <summary>
  /// The constructor body never assigns this field directly; cases pass their materials to
  /// SetCraftingCostsAccordingToTier or SetCraftingCostsForSingleTier instead.
  /// </summary>
  public List<MaterialTypeData>[] CraftingMaterialCostsByTier = null;
  
  /// <summary>
  /// GiantSkelebotMeleeAttack, SummonedTornadoMelee and SplashBackPierce raise this to 7000; no
  /// case lowers it.
  /// </summary>
  public int BaseKnockbackRate = 2400;// The rate at which this ability has to be going to knock back the target
  /// <summary>
  /// Raised to 9000 for the giant skelebot and tornado melee hits. SplashBackPierce sets 5000,
  /// which is only slightly above this default.
  /// </summary>
  public int SpellKnockbackRate = 4800;// The rate at which a spell-knock back has to be going to knock back the target
  /// <summary>
  /// Set to .5 for the giant skelebot and SplashBackPierce and to 2 for SummonedTornadoMelee; all
  /// other types keep 1.
  /// </summary>
  public float KnockbackHeightOffsetMultiplier = 1;
  
  /// <summary>
  /// None is kept only by types whose case never picks an element, such as
  /// DefaultMonsterMeleeAttack or the system and macrogame types. For craftable types this value is
  /// checked at the end of the constructor, and a developer warning is raised if it is still None.
  /// </summary>
  public MagicElement Element = MagicElement.None;
  /// <summary>
  /// Several cases assign a shared sound first and let a variant switch overwrite it, so the last
  /// assignment in the case wins. For example, the NPC suit variants replace "ArmorOff" with
  /// "ArmorOn".
  /// </summary>
  public string SoundEffectOnUse = "";// If this is an ability that makes an immediate effect on button press (such as a spell), plays this sound effect

  /// <summary>
  /// No case in this constructor sets either instant-sound flag, so both stay false for every type.
  /// </summary>
  public bool SoundEffectOnUseIsInstant = false;//it will start playing right at button press, instead of spawning with a telegraphing time
  public bool SoundEffectOnUseIsInstantOneShot = false;//Can occur once per in-game instance (for example, restarting the game, or loading a zone); but additional triggers will not be heard.
  
  /// <summary>
  /// Set by the two NPC suit variants and by the water, lava and ambient heat and cold damage
  /// types.
  /// </summary>
  public bool SoundEffectMustBeOnscreenToPlay = false;//if set to true, the sound effect will only play if the effect happens on screen

  /// <summary>
  /// Set only by SpawnInChunkFromInGame, SpawnInChunkFromMainMenu and
  /// SpawnInChunkWithoutTransitions.
  /// </summary>
  public bool CanOnlyBeUsedFromWorldMap = false;
  /// <summary>
  /// Set by ElusionScroll, both deploy types, UseSpellScroll, UseSingleUseAbilityObject and
  /// UseGrowGem. UseInfiniteAbilityObject assigns false explicitly.
  /// </summary>
  public bool ShouldDisplayInventoryQuantityOfAssociatedItemOnAbilityBar = false;
	/// <summary>
	/// Set only for DeployItem and DeployMediumTrap.
	/// </summary>
	public bool ShouldIgnoreDirectTargetingAndDirectionalTargeting = false;// If this is true than it definitely does not look for targets at all (no automatic targets based on positioning, no directions)

  /// <summary>
  /// Starts null, and the constructor never assigns it directly. The cases that call
  /// AddNonSimEffectSpawningProfileListsFromParticlePattern pass it one pattern: Heal, HealMinor,
  /// BasicHit, FrostSlowing or FireDamageOverTime.
  /// </summary>
  public List<NonSimEffectSpawningProfile> OnTriggerNonSimEffectSpawningProfiles = null;

  /// <summary>
  /// Most main spells set this. IceBurst, StormFist, InsectOrb, the rock, meteor and ice-block
  /// launches, the summons, the teleports, Shrink and Seize do not.
  /// </summary>
  public bool CanBeCastFromWeaponViaSocketedGem = false;// If true, then we will complain if this is set as an Enchant value type in the Upgrades

  /// <summary>
  /// Set by abilities whose effect is an ongoing condition. RideTheLightning and LightningRocket
  /// share the RideTheLightning condition; StormDash, Miniature, the four shields and
  /// BeginConcentratingOnSpellCrest each set their own.
  /// </summary>
  public OngoingConditionType RelatedOngoingConditionType = OngoingConditionType.None;

  /// <summary>
  /// Several types share a spawned entity type. FireTouch and CircleOfFire both use FireBurst,
  /// IceBurst and IceCross use IceBurst, LaunchRock and Rockslide use SummonedRock, and
  /// LaunchMeteor and MeteorShower use SummonedMeteor.
  /// </summary>
  public GameEntityType RelatedGameEntityType = GameEntityType.None;

  /// <summary>
  /// Only SpawnMeteorStormShot sets this, to SupplyDepotMissionCrate.
  /// </summary>
  public GameEntityType AutoTargetsGameEntityType = GameEntityType.None;// If not none, then this ability will be fun on the closest one

  /// <summary>
  /// Must be assigned by the switch case. NotSet is treated as a missing definition and asserts.
  /// </summary>
  private AbilityMultiplayerModelType multiplayerModelType = AbilityMultiplayerModelType.NotSet;

  /// <summary>
  /// Every case that sets this uses MayBeRequestedByClientOrServerProcessOnServerPlaybackOnClients,
  /// one of the three models the later check accepts. These are WarpFromMap, ExitToWorldMapSpell,
  /// ElusionScroll, ExitToWorldMapChunk, the chunk enter and exit types, the spawn-in types and
  /// HandleStepOntoHostileTerrain.
  /// </summary>
  public bool CanQueueProcessChunkSwitchAbilityUse = false;// Indicates if ProcessChunkSwitch can wait until a safe place to process a chunk switch effects of this ability; there are rules, and it is not always true

  /// <summary>
  /// ProcessChunkSwitch and ProcessDisconnectionOfPlayerControllingEntity set this directly. The
  /// constructor also forces it true whenever CanIncreaseCivilizationProgress is set.
  /// </summary>
  public bool CanActuallyChangeWhichChunkAPlayerEntityIsIn = false;// Indicates if this spell could have any macrogame consequences; macrogame triggers when entity actually enters a chunk, notice this is different from the macrogame consequences, which are when a player *agrees* to enter a chunk for the first time, or might be forced 
  /// <summary>
  /// Also forced true at the end of the constructor for any type that sets
  /// CanIncreaseCivilizationProgress.
  /// </summary>
  public bool CanHaveMacrogameConsequences = false;// Indicates if this spell could have any macrogame consequences; implicitly means MustBeProcessedByAllClients
  
  /// <summary>
  /// Set by GlyphTransplantScroll, SelectNewCharacter, Macrogame_ProcessPreDeathConsequences, both
  /// quit types, StartNewCharacterSelection and both ghost-mode switches.
  /// </summary>
  public bool CanResultInLocalPlayerAccountControllingEntityHavingDifferentID = false;//! If true, then this account may not have the same AccountAuthorityAndOriginEntityID immediately before and after processing this... this must be pretty rare, since it means that something "magic" is happening, and it prevents us from doing optimizations
  /// <summary>
  /// Few cases set this directly. The constructor derives it from the macrogame and chunk-change
  /// flags, and then requires every type that carries it to use one of the three server-processed
  /// models.
  /// </summary>
  public bool MustBeProcessedByAllClients = false;//means its consequences need to be processed by local server, all remote clients, and even the local client if that client is sending the command of this type

  /// <summary>
  /// Setting this also turns on CanHaveMacrogameConsequences and
  /// CanActuallyChangeWhichChunkAPlayerEntityIsIn after the switch, so this one flag ends up
  /// forcing MustBeProcessedByAllClients too.
  /// </summary>
  public bool CanIncreaseCivilizationProgress = false;//means this needs to be able to alter CivilizationStats

  /// <summary>
  /// Set only for the two UpdateRegionInteriorData types.
  /// </summary>
  public bool ShouldBeSentToAllPlayersInRegion = false;// If true, then the generating side will -only- process it for itself, and only the consequences will be sent to remote clients.  This is specifically meant for UpdateRegionInteriorData which is sort of weird and special

  public bool ShouldNotBeSentToRemoteClients = false;// Some abilities get processed on the server and client separately, and are ignored by the remote clients

  /// <summary>
  /// Set only for Sunrise and Nightfall.
  /// </summary>
  public bool MustBeUntargeted = false;// Some abilities, like Sunrise and Nightfall, always hit the whole world... but the Nightfall one apparently only targets the object that was clicked when on the world map

  /// <summary>
  /// Zero means no range restriction. MonsterCircleOfFire, for example, uses 300 with a deviance of
  /// 10, and MonsterMeteorShower uses 150 with a deviance of 150.
  /// </summary>
  public int OnlyAttacksIfRangeIs = 0;// This means that the AbilityResult.TargetIsOutOfRange (and thus also TargetMissing) is ignored for this ability... this must be called correctly for results to not be ignored
  private int OnlyAttacksIfRangeIs_AllowedDeviance = 0;// Sometimes the NPC fireball or whatnot doesn't have a reticle yet, but can path... so in this case, allow a little extra responsiveness, so it can path towards you

  /// <summary>
  /// WithdrawFromTimeBeforeChunkTransition, HeartbeatMessageWhilePlayerIsOnWorldMap,
  /// BeginTelegraphingForAbilityType and SelfDestructImmediatelyFromTimeToLiveExpiration set this
  /// directly. It is also forced true for every ProcessOnClientOnly type after the switch.
  /// </summary>
  public bool SuppressRejectedAbilityUseMessages = false;// If true, then AbilityUseGenerationResults that are "rejected" will not appear in the logs for the ability; this exists for particular cases where the ability is both a doer and the damage component, but is only extremely conditionally a doer, also dependent on what the damage component is
  /// <summary>
  /// Set for all the monster melee hits, StingingNettleTouch, MiasmaMissileHit, the two
  /// guided-missile hits, UrbanPredatorExhaustHit, MagmaBlobTouch and IcicleLeaperTouch.
  /// </summary>
  public bool IsMonsterMeleeAttackForNetworkingPurposes = false;// if true, then this is a monster attack that may still be initiated only by the server, but with more relaxed rules, since they exist principally for effect rather than as a result of careful targeting

  /// <summary>
  /// Set for GreenAmoebaAbsorbIntoGiantGreenAmoeba and for every ranged monster attack.
  /// </summary>
  public bool DoesNotRequireTargetingPermissionNetworkingPurposes = false;// If this is true, then the CanThisEntityUseThisAbilityActually system will allow AbilityTypes that would normally throw an assert about not being called from the correct place for the ability model type to still fire... since something weird was happening in targeting land, we needed to set this for a Fireball ability type for multiplayer monsters

  
  
  /// <summary>
  /// Null means no ongoing condition blocks the ability. The bat scroll and the player toggle suits
  /// are blocked by ForcedIntoPlayerBatForm_Mission. The guided missiles, flak turrets, amoeba
  /// shots, the anti-air tower and InsanityBurst are blocked by Jammed.
  /// </summary>
  public List<OngoingConditionType> PreventedByConditionTypes = null;
  /// <summary>
  /// Names the ability, and the tier of it, needed before this one can be crafted. The pairs set
  /// here are Teleport tier 1 for GreaterTeleport, LaunchRock tier 3 for LaunchMeteor and tier 2
  /// for Rockslide, LaunchMeteor tier 2 for MeteorShower, and RideTheLightning tier 3 for
  /// LightningRocket.
  /// </summary>
  public AbilityType CraftingPrerequsite = AbilityType.None;
  public int CraftingPrerequisiteTier = 1;
  
  
  
  
  /// <summary>
  /// Assigned from the constructor argument together with RawType and not changed afterwards. Most
  /// inner switches select variants by BaseType; the world-map message group and the damage group
  /// switch on RawType, which holds the same value throughout.
  /// </summary>
  public AbilityType BaseType = AbilityType.None;
  
  /// <summary>
  /// Both tier types are private defaults, so attack and mana stay fixed across tiers unless a case
  /// picks another TieredStatType. Most offensive spells pick AttackPower_IncreasesWithTier, while
  /// RideTheLightning, LightningRocket and FlashOfLight pick Mana_DecreasesWithTier.
  /// </summary>
  private TieredStatType AttackPowerTierType = TieredStatType.AttackPower_DoesNotChangeWithTier;
  private TieredStatType ManaCostTierType = TieredStatType.Mana_DoesNotChangeWithTier;
  
  
  /// <summary>
  /// Starts empty; the constructor always adds the chunk-relevance result as the first entry.
  /// </summary>
  public List<AbilityUseResultType> ResultTypesThatDoNotRepresentBugsIfPlaybackReturnsThemInsteadOfWhatGenerationReturned = new List<AbilityUseResultType>();
  
  /// <summary>
  /// Set only for SpawnMeteorStormShot.
  /// </summary>
  public bool ContributesToMissionEnvironmentalShotsFiredCounter = false;

  
  /// <summary>
  /// Builds the fixed settings for one AbilityType. The big switch fills in per-type values, and
  /// the checks after it derive flags, load icons and texts, and register crafting recipes and key
  /// binds. Every AbilityType value needs a case here; a value without one hits the default branch,
  /// which asserts and returns before any of the later checks run.
  /// </summary>
  private AbilityTypeData( AbilityType Type ) {
    //This should only ever be called from an AddAbilityData.
    RawType = BaseType = Type;
    
    // Every type accepts this playback result, because chunks can unload between generation and
    // playback.
    ResultTypesThatDoNotRepresentBugsIfPlaybackReturnsThemInsteadOfWhatGenerationReturned.Add( AbilityUseResultType.StoppedExecutionDueToReferencedChunkNotBeingRelevantToLocalProcess );//We always assume that any ability could trip over this, since chunks are capable of getting unloaded if they lost relevance
    
    
    
    
    // These locals only steer the tail of the constructor: whether names, descriptions and icons
    // are looked up, and whether a large icon is loaded. They are not stored on the instance, so
    // clearing one in a case affects only this construction.
    bool hasAutoPopulatedDisplayName = true;//Sometimes we are populating our own
    bool hasAutoPopulatedDescription = true;//Sometimes we are populating our own
    bool hasAutoPopulatedIcons = true;//Sometimes we are processing locally only
    bool isLargeIconUsed = false;
    // Declared without a value. Each case that uses it allocates a fresh array before filling it,
    // so no case can see another case's tiers. Lengths vary: five slots for most spells, three for
    // LaunchMeteor and MeteorShower, and one for FireFlare.
    MaterialType[][] craftingCostsByTier;
    // Each case must set the multiplayer model and Cooldowns. Everything else falls back to the
    // field defaults above.
    switch( RawType ) {
      #region Null Types
      // Listing the retired values here keeps them out of the default branch, which would assert
      // and return before any of the later setup.
      case AbilityType.None:
      case AbilityType.DeprecatedDoNotRemove_Macrogame_IlluminateStoryWebNode:
      case AbilityType.DeprecatedDoNotRemove_HealScroll:
      case AbilityType.DeprecatedDoNotRemove_RestoreMagicPointsScroll:
      case AbilityType.DeprecatedDoNotRemove_EmitLightScroll:
      case AbilityType.DeprecatedDoNotRemove_WarpScroll:
      case AbilityType.DeprecatedDoNotRemove_SummonRhinoScroll:
      case AbilityType.DeprecatedDoNotRemove_MagicPotion:
      case AbilityType.DeprecatedDoNotRemove_WarpPotion:
      case AbilityType.DeprecatedDoNotRemove_BookOfOutfitting:
      case AbilityType.DeprecatedDoNotRemove_BookOfCrests:
      case AbilityType.DeprecatedDoNotRemove_BookOfEnchanting:
      case AbilityType.DeprecatedDoNotRemove_BookOfSpellcasting:
      case AbilityType.DeprecatedDoNotRemove_BookOfSpellscribing:
      case AbilityType.DeprecatedDoNotRemove_BookOfSpellshaping:
      case AbilityType.DeprecatedDoNotRemove_DecoyFireworksScroll:
      case AbilityType.DeprecatedDoNotRemove_WithdrawResourceFromSettlement:
      case AbilityType.DeprecatedDoNotRemove_Macrogame_UnlockTech:
      case AbilityType.DeprecatedDoNotRemove_MinorRestoreMagicFromAttractiveDrop:
      case AbilityType.DeprecatedDoNotRemove_StormDash3:
      case AbilityType.DeprecatedDoNotRemove_LightningRocketScroll:
      case AbilityType.DeprecatedDoNotRemove_InsectOrbScroll:
      case AbilityType.DeprecatedDoNotRemove_IceBurstScroll:
      case AbilityType.DeprecatedDoNotRemove_EmitLight:
      case AbilityType.DeprecatedDoNotRemove_ActivateMission:
      case AbilityType.Length:
        // Placeholder and retired values still need a model and cooldowns so that the checks after
        // the switch pass. They get no name, description or icon lookups.
        MultiplayerModelType = AbilityMultiplayerModelType.NotApplicable;
        hasAutoPopulatedDisplayName = false;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        Cooldowns = EmptyCooldownSet;
        break;
      #endregion 
      #region Unused
      // The unused values get the same treatment as the retired ones: a NotApplicable model,
      // EmptyCooldownSet and no name, description or icon lookups.
      case AbilityType.Unused:
      case AbilityType.Unused1:
        MultiplayerModelType = AbilityMultiplayerModelType.NotApplicable;
        hasAutoPopulatedDisplayName = false;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        Cooldowns = EmptyCooldownSet;
        break;
      #endregion
      
      #region Main Spell Types
      // Fireball lists two cooldowns: the element-specific RedOffensiveSpell at .75 seconds and
      // the shared OffensiveLongRangeSpell at .375. Only the second one counts in the crafting
      // cooldown check at the end, because the element categories have no case there.
      case AbilityType.Fireball:
        MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients;
        BaseManaCost = 38;
        ManaCostTierType = TieredStatType.Mana_DoesNotChangeWithTier;
        BaseAttack = 24;
        AttackPowerTierType = TieredStatType.AttackPower_IncreasesWithTier;
        RelatedGameEntityType = GameEntityType.Fireball;
        // Index 0 is left null here; only tiers 1 to 4 get materials. Other spells also fill index
        // 0.
        craftingCostsByTier = new MaterialType[5][];//1-indexing
        craftingCostsByTier[1] = new MaterialType[]{ MaterialType.RedRuby, MaterialType.Magma };
        craftingCostsByTier[2] = new MaterialType[]{ MaterialType.Clay, MaterialType.Magma };
        craftingCostsByTier[3] = new MaterialType[]{ MaterialType.Clay, MaterialType.Magma };
        craftingCostsByTier[4] = new MaterialType[]{ MaterialType.Clay, MaterialType.Magma };
        SetCraftingCostsAccordingToTier( craftingCostsByTier );
        Cooldowns = new AbilityTypeCooldownEntry[]{ AbilityTypeCooldownEntry.Create( CooldownType.RedOffensiveSpell, .75f ), AbilityTypeCooldownEntry.Create( CooldownType.OffensiveLongRangeSpell, .375f )  };
        SoundEffectOnUse = "Fireball";
        CanBeCastFromWeaponViaSocketedGem = true;
        Element = MagicElement.RedFire;
        SoftOutlineStance = ActorImageStance.Magic;
        
        isLargeIconUsed = true;
        break;
      // Its element cooldown is half of Fireball's, so both entries are .375 and the DPS report
      // divides by .375. If it counts as craftable, the report reads 15 / .375 = 40 DPS, or about
      // 1.14 per point of its 35 mana.
      case AbilityType.PlasmaBolt:
        MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients;
        BaseManaCost = 35;
        ManaCostTierType = TieredStatType.Mana_DoesNotChangeWithTier;
        BaseAttack = 15;
        AttackPowerTierType = TieredStatType.AttackPower_IncreasesWithTier;
        RelatedGameEntityType = GameEntityType.PlasmaBolt;
        craftingCostsByTier = new MaterialType[5][];
        // This spell fills index 0 as well as tiers 1 to 4, so five entries are set.
        craftingCostsByTier[0] = new MaterialType[]{ MaterialType.WhiteOpal, MaterialType.Walnut, MaterialType.QuartzRock, MaterialType.QuartzRock, MaterialType.QuartzRock };
        craftingCostsByTier[1] = new MaterialType[]{ MaterialType.Clay, MaterialType.WelkinGel };
        craftingCostsByTier[2] = new MaterialType[]{ MaterialType.Clay, MaterialType.WelkinGel };
        craftingCostsByTier[3] = new MaterialType[]{ MaterialType.Clay, MaterialType.WelkinGel };
        craftingCostsByTier[4] = new MaterialType[]{ MaterialType.Clay, MaterialType.WelkinGel };
        SetCraftingCostsAccordingToTier( craftingCostsByTier );
        Cooldowns = new AbilityTypeCooldownEntry[]{ AbilityTypeCooldownEntry.Create( CooldownType.WhiteOffensiveSpell, .375f ), AbilityTypeCooldownEntry.Create( CooldownType.OffensiveLongRangeSpell, .375f ) };
        SoundEffectOnUse = "Electric4";
        CanBeCastFromWeaponViaSocketedGem = true;
        Element = MagicElement.WhiteLight;
        SoftOutlineStance = ActorImageStance.Magic;
        isLargeIconUsed = true;
        break;
      // The same material can repeat in one tier's list, as Cherry does three times in tier 1. If
      // it counts as craftable, the DPS line reads 33 / .5 = 66, or 1.1 per point of its 60 mana.
      case AbilityType.MiasmaWhip:
        MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients;
        BaseManaCost = 60;
        ManaCostTierType = TieredStatType.Mana_DoesNotChangeWithTier;
        BaseAttack = 33;
        AttackPowerTierType = TieredStatType.AttackPower_IncreasesWithTier;
        RelatedGameEntityType = GameEntityType.MiasmaWhip;
        craftingCostsByTier = new MaterialType[5][];//1-indexing
        craftingCostsByTier[1] = new MaterialType[]{ MaterialType.PurpleDispersia, MaterialType.Cherry, MaterialType.Cherry, MaterialType.Cherry, MaterialType.IronOre };
        craftingCostsByTier[2] = new MaterialType[]{ MaterialType.IronOre };
        craftingCostsByTier[3] = new MaterialType[]{ MaterialType.IronOre, MaterialType.UmbraEmber };
        craftingCostsByTier[4] = new MaterialType[]{ MaterialType.IronOre, MaterialType.UmbraEmber };
        SetCraftingCostsAccordingToTier( craftingCostsByTier );
        Cooldowns = new AbilityTypeCooldownEntry[]{ AbilityTypeCooldownEntry.Create( CooldownType.PurpleOffensiveSpell, .5f ), AbilityTypeCooldownEntry.Create( CooldownType.OffensiveMeleeSpell, .5f ) };
        SoundEffectOnUse = "MeteorHit";
        CanBeCastFromWeaponViaSocketedGem = true;
        Element = MagicElement.PurpleEntropy;
        SoftOutlineStance = ActorImageStance.Magic;
        
        isLargeIconUsed = true;
        break;
      // The costliest whip in mana (190). If it counts as craftable, the DPS line reads 66 / .5 =
      // 132, or about 0.69 per mana.
      case AbilityType.LeafyWhip:
        MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients;
        BaseManaCost = 190;
        ManaCostTierType = TieredStatType.Mana_DoesNotChangeWithTier;
        BaseAttack = 66;
        AttackPowerTierType = TieredStatType.AttackPower_IncreasesWithTier;
        RelatedGameEntityType = GameEntityType.LeafyWhip;
        craftingCostsByTier = new MaterialType[5][];
        craftingCostsByTier[0] = new MaterialType[]{ MaterialType.GreenJade, MaterialType.Cherry, MaterialType.Cherry, MaterialType.Cherry };
        craftingCostsByTier[1] = new MaterialType[]{ MaterialType.IronOre };
        craftingCostsByTier[2] = new MaterialType[]{ MaterialType.IronOre };
        craftingCostsByTier[3] = new MaterialType[]{ MaterialType.IronOre, MaterialType.UmbraEmber };
        craftingCostsByTier[4] = new MaterialType[]{ MaterialType.IronOre, MaterialType.UmbraEmber };
        SetCraftingCostsAccordingToTier( craftingCostsByTier );
        Cooldowns = new AbilityTypeCooldownEntry[]{ AbilityTypeCooldownEntry.Create( CooldownType.GreenOffensiveSpell, .5f ), AbilityTypeCooldownEntry.Create( CooldownType.OffensiveMeleeSpell, .5f ) };
        SoundEffectOnUse = "LeafyWhipLaunch";
        CanBeCastFromWeaponViaSocketedGem = true;
        Element = MagicElement.GreenEarth;
        SoftOutlineStance = ActorImageStance.Magic;
        isLargeIconUsed = true;
        break;
      // Both cooldowns are .375, so if it counts as craftable the DPS line reads 21 / .375 = 56,
      // or about 1.47 per point of its 38 mana.
      case AbilityType.FireTouch:
        MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients;
        BaseManaCost = 38;
        ManaCostTierType = TieredStatType.Mana_DoesNotChangeWithTier;
        BaseAttack = 21;
        AttackPowerTierType = TieredStatType.AttackPower_IncreasesWithTier;
        RelatedGameEntityType = GameEntityType.FireBurst;
        craftingCostsByTier = new MaterialType[5][];//1-indexing
        craftingCostsByTier[1] = new MaterialType[]{ MaterialType.RedRuby, MaterialType.IronOre };
        craftingCostsByTier[2] = new MaterialType[]{ MaterialType.IronOre };
        craftingCostsByTier[3] = new MaterialType[]{ MaterialType.IronOre, MaterialType.Magma };
        craftingCostsByTier[4] = new MaterialType[]{ MaterialType.IronOre, MaterialType.Magma };
        SetCraftingCostsAccordingToTier( craftingCostsByTier );
        Cooldowns = new AbilityTypeCooldownEntry[]{ AbilityTypeCooldownEntry.Create( CooldownType.RedOffensiveSpell, .375f ), AbilityTypeCooldownEntry.Create( CooldownType.OffensiveMeleeSpell, .375f ) };
        SoundEffectOnUse = "FireTouch";
        CanBeCastFromWeaponViaSocketedGem = true;
        Element = MagicElement.RedFire;
        SoftOutlineStance = ActorImageStance.Magic;
        isLargeIconUsed = true;
        break;
      // Tier 4 swaps UmbraEmber for UmbraMicroVortex; tiers 1 to 3 are identical. If it counts as
      // craftable, the DPS line reads 165 / .5 = 330, or 1.375 per point of its 240 mana.
      case AbilityType.DeathTouch:
        MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients;
        BaseManaCost = 240;
        ManaCostTierType = TieredStatType.Mana_DoesNotChangeWithTier;
        BaseAttack = 165;
        AttackPowerTierType = TieredStatType.AttackPower_IncreasesWithTier;
        RelatedGameEntityType = GameEntityType.DeathRingBurst;
        craftingCostsByTier = new MaterialType[5][];
        craftingCostsByTier[0] = new MaterialType[]{ MaterialType.PurpleDispersia, MaterialType.IronOre };
        craftingCostsByTier[1] = new MaterialType[]{ MaterialType.IronOre, MaterialType.UmbraEmber, MaterialType.Magma};
        craftingCostsByTier[2] = new MaterialType[]{ MaterialType.IronOre, MaterialType.UmbraEmber, MaterialType.Magma};
        craftingCostsByTier[3] = new MaterialType[]{ MaterialType.IronOre, MaterialType.UmbraEmber, MaterialType.Magma};
        craftingCostsByTier[4] = new MaterialType[]{ MaterialType.IronOre, MaterialType.UmbraMicroVortex, MaterialType.Magma};
        SetCraftingCostsAccordingToTier( craftingCostsByTier );
        Cooldowns = new AbilityTypeCooldownEntry[]{ AbilityTypeCooldownEntry.Create( CooldownType.PurpleOffensiveSpell, .5f ), AbilityTypeCooldownEntry.Create( CooldownType.OffensiveMeleeSpell, .5f ) };
        SoundEffectOnUse = "DeathTouch";
        CanBeCastFromWeaponViaSocketedGem = true;
        Element = MagicElement.PurpleEntropy;
        SoftOutlineStance = ActorImageStance.Magic;
        
        isLargeIconUsed = true;
        break;
      // Uses the server-processed MayBeRequested model, so the resend clamp after the switch skips
      // it and ResendThresholdInSeconds stays .5 even though BaseAttack is 33. Its HealingSpell
      // entry has no case in the crafting cooldown check, but the LogisticalSpell entry satisfies
      // it.
      case AbilityType.HealingTouch:
        MultiplayerModelType = AbilityMultiplayerModelType.MayBeRequestedByClientOrServerProcessOnServerPlaybackOnClients;
        RelatedGameEntityType = GameEntityType.HealingBurst;
        BaseManaCost = 38;
        ManaCostTierType = TieredStatType.Mana_DoesNotChangeWithTier;
        BaseAttack = 33;
        AttackPowerTierType = TieredStatType.AttackPower_IncreasesWithTier;
        SetCraftingCostsForSingleTier( new MaterialType[]{ MaterialType.GreenJade, MaterialType.IronOre } );
        Cooldowns = new AbilityTypeCooldownEntry[]{ AbilityTypeCooldownEntry.Create( CooldownType.LogisticalSpell, .75f ), AbilityTypeCooldownEntry.Create( CooldownType.HealingSpell, .75f ) };
        SoundEffectOnUse = "HealSpell";
        CanBeCastFromWeaponViaSocketedGem = true;
        Element = MagicElement.GreenEarth;
        SoftOutlineStance = ActorImageStance.Magic;
        isLargeIconUsed = true;
        break;
      // Not castable from a socketed gem, unlike most spells in this block. If it counts as
      // craftable, the DPS line reads 105 / .5 = 210, or 2.1 per point of its 100 mana.
      case AbilityType.IceBurst:
        MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients;
        BaseManaCost = 100;
        ManaCostTierType = TieredStatType.Mana_DoesNotChangeWithTier;
        BaseAttack = 105;
        AttackPowerTierType = TieredStatType.AttackPower_IncreasesWithTier;
        RelatedGameEntityType = GameEntityType.IceBurst;
        craftingCostsByTier = new MaterialType[5][];
        craftingCostsByTier[0] = new MaterialType[]{ MaterialType.BlueSapphire, MaterialType.IronOre, MaterialType.WhiteWitchHair };
        craftingCostsByTier[1] = new MaterialType[]{ MaterialType.IronOre, MaterialType.WhiteWitchHair };
        craftingCostsByTier[2] = new MaterialType[]{ MaterialType.IronOre, MaterialType.WhiteWitchHair };
        craftingCostsByTier[3] = new MaterialType[]{ MaterialType.IronOre, MaterialType.WhiteWitchHair };
        craftingCostsByTier[4] = new MaterialType[]{ MaterialType.IronOre, MaterialType.WhiteWitchHair };
        SetCraftingCostsAccordingToTier( craftingCostsByTier );
        Cooldowns = new AbilityTypeCooldownEntry[]{ AbilityTypeCooldownEntry.Create( CooldownType.BlueOffensiveSpell, .5f ), AbilityTypeCooldownEntry.Create( CooldownType.OffensiveMeleeSpell, .5f ) };
        SoundEffectOnUse = "Ice";
        Element = MagicElement.BlueWater;
        SoftOutlineStance = ActorImageStance.Magic;
        
        isLargeIconUsed = true;
        break;
      // Carries three cooldowns, including a LogisticalSpell entry, all at .375. If it counts as
      // craftable, the DPS line reads 30 / .375 = 80, or 1.6 per point of its 50 mana.
      case AbilityType.StormFist:
        MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients;
        BaseManaCost = 50;
        ManaCostTierType = TieredStatType.Mana_DoesNotChangeWithTier;
        BaseAttack = 30;
        AttackPowerTierType = TieredStatType.AttackPower_IncreasesWithTier;
        RelatedGameEntityType = GameEntityType.StormFist;
        craftingCostsByTier = new MaterialType[5][];
        craftingCostsByTier[0] = new MaterialType[]{ MaterialType.YellowCitrine, MaterialType.IronOre, MaterialType.CatsEye };
        craftingCostsByTier[1] = new MaterialType[]{ MaterialType.IronOre, MaterialType.CatsEye };
        craftingCostsByTier[2] = new MaterialType[]{ MaterialType.IronOre, MaterialType.CatsEye };
        craftingCostsByTier[3] = new MaterialType[]{ MaterialType.IronOre, MaterialType.CatsEye };
        craftingCostsByTier[4] = new MaterialType[]{ MaterialType.IronOre, MaterialType.CatsEye };
        SetCraftingCostsAccordingToTier( craftingCostsByTier );
        Cooldowns = new AbilityTypeCooldownEntry[]{ AbilityTypeCooldownEntry.Create( CooldownType.YellowOffensiveSpell, .375f ), AbilityTypeCooldownEntry.Create( CooldownType.OffensiveMeleeSpell, .375f ), AbilityTypeCooldownEntry.Create( CooldownType.LogisticalSpell, .375f ) };
        SoundEffectOnUse = "LaunchMeteor";
        Element = MagicElement.YellowAir;
        SoftOutlineStance = ActorImageStance.Magic;
        isLargeIconUsed = true;
        break;
      // The report divides by the longest entry, here the 1.5-second RedOffensiveSpell, not the
      // .75-second melee and area entries. If it counts as craftable, that gives 42 / 1.5 = 28
      // DPS, or about 0.47 per point of its 60 mana.
      case AbilityType.CircleOfFire:
        MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients;
        BaseManaCost = 60;
        ManaCostTierType = TieredStatType.Mana_DoesNotChangeWithTier;
        BaseAttack = 42;
        AttackPowerTierType = TieredStatType.AttackPower_IncreasesWithTier;
        RelatedGameEntityType = GameEntityType.FireBurst;
        craftingCostsByTier = new MaterialType[5][];
        craftingCostsByTier[0] = new MaterialType[]{ MaterialType.RedRuby, MaterialType.Cherry, MaterialType.Cherry, MaterialType.Cherry, MaterialType.Cherry, MaterialType.Cherry };
        craftingCostsByTier[1] = new MaterialType[]{ MaterialType.Magma };
        craftingCostsByTier[2] = new MaterialType[]{ MaterialType.Magma };
        craftingCostsByTier[3] = new MaterialType[]{ MaterialType.Sunstone };
        craftingCostsByTier[4] = new MaterialType[]{ MaterialType.Sunstone };
        SetCraftingCostsAccordingToTier( craftingCostsByTier );
        Cooldowns = new AbilityTypeCooldownEntry[]{ AbilityTypeCooldownEntry.Create( CooldownType.RedOffensiveSpell, 1.5f ), AbilityTypeCooldownEntry.Create( CooldownType.OffensiveMeleeSpell, .75f ), AbilityTypeCooldownEntry.Create( CooldownType.OffensiveAreaOfEffectSpell, .75f ) };
        SoundEffectOnUse = "CircleOfFire";
        CanBeCastFromWeaponViaSocketedGem = true;
        Element = MagicElement.RedFire;
        SoftOutlineStance = ActorImageStance.Magic;
        
        isLargeIconUsed = true;
        break;
      // Tier 0 is a single BlueSapphire, and tier 1 is WelkinGel plus four Cherry. With 1.5 as its
      // longest cooldown, a craftable IceCross reports 24 / 1.5 = 16 DPS, or about 0.13 per point
      // of its 120 mana.
      case AbilityType.IceCross:
        MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients;
        BaseManaCost = 120;
        ManaCostTierType = TieredStatType.Mana_DoesNotChangeWithTier;
        BaseAttack = 24;
        AttackPowerTierType = TieredStatType.AttackPower_IncreasesWithTier;
        RelatedGameEntityType = GameEntityType.IceBurst;
        craftingCostsByTier = new MaterialType[5][];
        craftingCostsByTier[0] = new MaterialType[]{ MaterialType.BlueSapphire };
        craftingCostsByTier[1] = new MaterialType[]{ MaterialType.WelkinGel, MaterialType.Cherry, MaterialType.Cherry, MaterialType.Cherry, MaterialType.Cherry };
        craftingCostsByTier[2] = new MaterialType[]{ MaterialType.Moonstone };
        craftingCostsByTier[3] = new MaterialType[]{ MaterialType.Moonstone };
        craftingCostsByTier[4] = new MaterialType[]{ MaterialType.Moonstone };
        SetCraftingCostsAccordingToTier( craftingCostsByTier );
        Cooldowns = new AbilityTypeCooldownEntry[]{ AbilityTypeCooldownEntry.Create( CooldownType.BlueOffensiveSpell, 1.5f ), AbilityTypeCooldownEntry.Create( CooldownType.OffensiveMeleeSpell, .75f ), AbilityTypeCooldownEntry.Create( CooldownType.OffensiveAreaOfEffectSpell, .75f ) };
        SoundEffectOnUse = "Ice";
        CanBeCastFromWeaponViaSocketedGem = true;
        Element = MagicElement.BlueWater;
        SoftOutlineStance = ActorImageStance.Magic;
        
        isLargeIconUsed = true;
        break;
      // Tiers 1 to 4 match IceCross exactly; only tier 0 differs. If it counts as craftable, the
      // DPS line reads 24 / .75 = 32, or about 0.53 per point of its 60 mana.
      case AbilityType.CleftSmoglet:
        MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients;
        BaseManaCost = 60;
        ManaCostTierType = TieredStatType.Mana_DoesNotChangeWithTier;
        BaseAttack = 24;
        AttackPowerTierType = TieredStatType.AttackPower_IncreasesWithTier;
        RelatedGameEntityType = GameEntityType.CleftSmoglet;
        craftingCostsByTier = new MaterialType[5][];
        craftingCostsByTier[0] = new MaterialType[]{ MaterialType.PurpleDispersia };
        craftingCostsByTier[1] = new MaterialType[]{ MaterialType.WelkinGel, MaterialType.Cherry, MaterialType.Cherry, MaterialType.Cherry, MaterialType.Cherry };
        craftingCostsByTier[2] = new MaterialType[]{ MaterialType.Moonstone };
        craftingCostsByTier[3] = new MaterialType[]{ MaterialType.Moonstone };
        craftingCostsByTier[4] = new MaterialType[]{ MaterialType.Moonstone };
        SetCraftingCostsAccordingToTier( craftingCostsByTier );
        Cooldowns = new AbilityTypeCooldownEntry[]{ AbilityTypeCooldownEntry.Create( CooldownType.PurpleOffensiveSpell, .75f ), AbilityTypeCooldownEntry.Create( CooldownType.OffensiveLongRangeSpell, .375f ) };
        SoundEffectOnUse = "CleftSmogletLaunch";
        CanBeCastFromWeaponViaSocketedGem = true;
        Element = MagicElement.PurpleEntropy;
        SoftOutlineStance = ActorImageStance.Magic;
        isLargeIconUsed = true;
        break;
      // The low BaseAttack of 2.4 against a 3.5-second element cooldown gives a craftable
      // InsectOrb a DPS line of about 0.69, or roughly 0.006 per point of its 120 mana.
      case AbilityType.InsectOrb:
        MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients;
        BaseManaCost = 120;
        ManaCostTierType = TieredStatType.Mana_DoesNotChangeWithTier;
        BaseAttack = 2.4f;
        AttackPowerTierType = TieredStatType.AttackPower_IncreasesWithTier;
        RelatedGameEntityType = GameEntityType.InsectBurst;
        craftingCostsByTier = new MaterialType[5][];
        craftingCostsByTier[0] = new MaterialType[]{ MaterialType.GreenJade, MaterialType.OldGrowthExtract };
        craftingCostsByTier[1] = new MaterialType[]{ MaterialType.OldGrowthExtract };
        craftingCostsByTier[2] = new MaterialType[]{ MaterialType.OldGrowthExtract };
        craftingCostsByTier[3] = new MaterialType[]{ MaterialType.OldGrowthExtract };
        craftingCostsByTier[4] = new MaterialType[]{ MaterialType.OldGrowthExtract };
        SetCraftingCostsAccordingToTier( craftingCostsByTier );
        Cooldowns = new AbilityTypeCooldownEntry[]{ AbilityTypeCooldownEntry.Create( CooldownType.GreenOffensiveSpell, 3.5f ), AbilityTypeCooldownEntry.Create( CooldownType.OffensiveMeleeSpell, 1.88f ), AbilityTypeCooldownEntry.Create( CooldownType.OffensiveAreaOfEffectSpell, 1.88f ) };
        SoundEffectOnUse = "ForestBlast";
        Element = MagicElement.GreenEarth;
        SoftOutlineStance = ActorImageStance.Magic;
        
        isLargeIconUsed = true;
        break;
      // If it counts as craftable, the DPS line reads 41 / 1.125, about 36.4, or about 0.41 per
      // point of its 88 mana.
      case AbilityType.BallLightning:
        MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients;
        BaseManaCost = 88;
        ManaCostTierType = TieredStatType.Mana_DoesNotChangeWithTier;
        BaseAttack = 41;
        AttackPowerTierType = TieredStatType.AttackPower_IncreasesWithTier;
        RelatedGameEntityType = GameEntityType.BallLightning;
        craftingCostsByTier = new MaterialType[5][];//1-indexing
        craftingCostsByTier[1] = new MaterialType[]{ MaterialType.YellowCitrine, MaterialType.CharredAmber };
        craftingCostsByTier[2] = new MaterialType[]{ MaterialType.Clay, MaterialType.CharredAmber };
        craftingCostsByTier[3] = new MaterialType[]{ MaterialType.Clay, MaterialType.CharredAmber };
        craftingCostsByTier[4] = new MaterialType[]{ MaterialType.Clay, MaterialType.CharredAmber };
        SetCraftingCostsAccordingToTier( craftingCostsByTier );
        Cooldowns = new AbilityTypeCooldownEntry[]{ AbilityTypeCooldownEntry.Create( CooldownType.YellowOffensiveSpell, 1.125f ), AbilityTypeCooldownEntry.Create( CooldownType.OffensiveLongRangeSpell, .5f ) };
        SoundEffectOnUse = "BallLightning";
        CanBeCastFromWeaponViaSocketedGem = true;
        Element = MagicElement.YellowAir;
        SoftOutlineStance = ActorImageStance.Magic;
        isLargeIconUsed = true;
        break;
      // If it counts as craftable, the DPS line reads 23 / .375, about 61.3, or about 0.94 per
      // point of its 65 mana.
      case AbilityType.ForestRage:
        MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients;
        BaseManaCost = 65;
        ManaCostTierType = TieredStatType.Mana_DoesNotChangeWithTier;
        BaseAttack = 23;
        AttackPowerTierType = TieredStatType.AttackPower_IncreasesWithTier;
        RelatedGameEntityType = GameEntityType.ForestRage;
        craftingCostsByTier = new MaterialType[5][];//1-indexing
        craftingCostsByTier[1] = new MaterialType[]{ MaterialType.GreenJade, MaterialType.EarthEssence };
        craftingCostsByTier[2] = new MaterialType[]{ MaterialType.Clay, MaterialType.EarthEssence };
        craftingCostsByTier[3] = new MaterialType[]{ MaterialType.Clay, MaterialType.EarthEssence };
        craftingCostsByTier[4] = new MaterialType[]{ MaterialType.Clay, MaterialType.EarthEssence };
        SetCraftingCostsAccordingToTier( craftingCostsByTier );
        Cooldowns = new AbilityTypeCooldownEntry[]{ AbilityTypeCooldownEntry.Create( CooldownType.GreenOffensiveSpell, .375f ), AbilityTypeCooldownEntry.Create( CooldownType.OffensiveLongRangeSpell, .375f ) };
        SoundEffectOnUse = "ForestBlast";
        CanBeCastFromWeaponViaSocketedGem = true;
        Element = MagicElement.GreenEarth;
        SoftOutlineStance = ActorImageStance.Magic;
        isLargeIconUsed = true;
        break;
      // Tiers 3 and 4 swap one CatsEye for Sunstone. If it counts as craftable, the DPS line reads
      // 33 / 1.5 = 22, or about 0.18 per point of its 120 mana.
      case AbilityType.GoldBoomerang:
        MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients;
        BaseManaCost = 120;
        ManaCostTierType = TieredStatType.Mana_DoesNotChangeWithTier;
        BaseAttack = 33;
        AttackPowerTierType = TieredStatType.AttackPower_IncreasesWithTier;
        RelatedGameEntityType = GameEntityType.GoldBoomerang;
        craftingCostsByTier = new MaterialType[5][];
        craftingCostsByTier[0] = new MaterialType[]{ MaterialType.YellowCitrine, MaterialType.CatsEye, MaterialType.CatsEye };
        craftingCostsByTier[1] = new MaterialType[]{ MaterialType.CatsEye, MaterialType.CatsEye };
        craftingCostsByTier[2] = new MaterialType[]{ MaterialType.CatsEye, MaterialType.CatsEye };
        craftingCostsByTier[3] = new MaterialType[]{ MaterialType.CatsEye, MaterialType.Sunstone };
        craftingCostsByTier[4] = new MaterialType[]{ MaterialType.CatsEye, MaterialType.Sunstone };
        SetCraftingCostsAccordingToTier( craftingCostsByTier );
        Cooldowns = new AbilityTypeCooldownEntry[]{ AbilityTypeCooldownEntry.Create( CooldownType.YellowOffensiveSpell, 1.5f ), AbilityTypeCooldownEntry.Create( CooldownType.OffensiveLongRangeSpell, .75f ) };
        SoundEffectOnUse = "BoomerangThrow";
        CanBeCastFromWeaponViaSocketedGem = true;
        Element = MagicElement.YellowAir;
        SoftOutlineStance = ActorImageStance.Magic;
        isLargeIconUsed = true;
        break;
      // The highest-mana spell in this block after Flameout. If it counts as craftable, the DPS
      // line reads 126 / 1.5 = 84, or 0.21 per point of its 400 mana.
      case AbilityType.CreepingDeath:
        MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients;
        BaseManaCost = 400;
        ManaCostTierType = TieredStatType.Mana_DoesNotChangeWithTier;
        BaseAttack = 126;
        AttackPowerTierType = TieredStatType.AttackPower_IncreasesWithTier;
        RelatedGameEntityType = GameEntityType.CreepingDeath;
        craftingCostsByTier = new MaterialType[5][];//1-indexing
        craftingCostsByTier[1] = new MaterialType[]{ MaterialType.PurpleDispersia, MaterialType.Clay };
        craftingCostsByTier[2] = new MaterialType[]{ MaterialType.Clay, MaterialType.UmbraEmber };
        craftingCostsByTier[3] = new MaterialType[]{ MaterialType.Clay, MaterialType.UmbraEmber };
        craftingCostsByTier[4] = new MaterialType[]{ MaterialType.Clay, MaterialType.UmbraEmber };
        SetCraftingCostsAccordingToTier( craftingCostsByTier );
        Cooldowns = new AbilityTypeCooldownEntry[]{ AbilityTypeCooldownEntry.Create( CooldownType.PurpleOffensiveSpell, 1.5f ), AbilityTypeCooldownEntry.Create( CooldownType.OffensiveLongRangeSpell, .75f ) };
        SoundEffectOnUse = "MiasmaBlast";
        CanBeCastFromWeaponViaSocketedGem = true;
        Element = MagicElement.PurpleEntropy;
        SoftOutlineStance = ActorImageStance.Magic;
        
        isLargeIconUsed = true;
        break;
      // Its only cooldown is LogisticalSpell, which satisfies the crafting cooldown check.
      // BaseAttack stays 0, so it never reaches the DPS report.
      case AbilityType.LightSnake:
        MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients;
        // No tier types are assigned, so the mana and attack tier types keep their
        // DoesNotChangeWithTier defaults.
        RelatedGameEntityType = GameEntityType.LightSnake;
        BaseManaCost = 35;
        SetCraftingCostsForSingleTier( new MaterialType[]{ MaterialType.WhiteOpal, MaterialType.WhiteOpal, MaterialType.WhiteOpal } );
        Cooldowns = new AbilityTypeCooldownEntry[]{ AbilityTypeCooldownEntry.Create( CooldownType.LogisticalSpell, 1.125f ) };
        SoundEffectOnUse = "FireHiss";
        CanBeCastFromWeaponViaSocketedGem = true;
        Element = MagicElement.WhiteLight;
        SoftOutlineStance = ActorImageStance.Magic;
        isLargeIconUsed = true;
        CanBeTriggeredByKeyBinds = new List<KeyBind>{ KeyBind.Ingame_UseLightSnake };
        break;
      // BaseAttack is 0 here, so whether its resend window drops to .1 depends only on what
      // CanBeCrafted reports.
      case AbilityType.BallOfLight:
        MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients;
        RelatedGameEntityType = GameEntityType.BallOfLight;
        BaseManaCost = 35;
        // Passing null marks this spell as not craftable.
        SetCraftingCostsForSingleTier( null );//craftingisnotenabled
        Cooldowns = new AbilityTypeCooldownEntry[]{ AbilityTypeCooldownEntry.Create( CooldownType.LogisticalSpell, .75f ) };
        SoundEffectOnUse = "PutDownItem";
        CanBeCastFromWeaponViaSocketedGem = true;
        Element = MagicElement.WhiteLight;
        SoftOutlineStance = ActorImageStance.Magic;
        isLargeIconUsed = true;
        CanBeTriggeredByKeyBinds = new List<KeyBind>{ KeyBind.Ingame_UseBallOfLight};
        break;
      // No crafting cost is set in this case.
      case AbilityType.BattlefieldCommandFlare:
        // BaseAttack stays 0, so, as with BallOfLight, its resend clamp rests on CanBeCrafted
        // alone.
        MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients;
        RelatedGameEntityType = GameEntityType.BattlefieldCommandFlare;
        BaseManaCost = 35;
        Cooldowns = new AbilityTypeCooldownEntry[]{ AbilityTypeCooldownEntry.Create( CooldownType.LogisticalSpell, .75f ) };
        SoundEffectOnUse = "PutDownItem";
        CanBeCastFromWeaponViaSocketedGem = true;
        Element = MagicElement.RedFire;
        SoftOutlineStance = ActorImageStance.Magic;
        isLargeIconUsed = true;
        break;
      // Costs 400 mana and uses a single-tier crafting list with one sapphire and three Plum.
      case AbilityType.DouseMonsterNest:
        MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients;
        RelatedGameEntityType = GameEntityType.DouseMonsterNest;
        BaseManaCost = 400;
        SetCraftingCostsForSingleTier( new MaterialType[]{ MaterialType.BlueSapphire, MaterialType.Plum, MaterialType.Plum, MaterialType.Plum } );
        Cooldowns = new AbilityTypeCooldownEntry[]{ AbilityTypeCooldownEntry.Create( CooldownType.LogisticalSpell, .75f ) };
        SoundEffectOnUse = "Douse";
        CanBeCastFromWeaponViaSocketedGem = true;
        Element = MagicElement.BlueWater;
        SoftOutlineStance = ActorImageStance.Magic;
        isLargeIconUsed = true;
        break;
      #endregion
      #region Enchants
      // MovementSpell is one of the categories the crafting cooldown check accepts, so both
      // teleports pass it with their single entry.
      case AbilityType.Teleport:
      case AbilityType.GreaterTeleport:
        MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients;
        Cooldowns = new AbilityTypeCooldownEntry[]{ AbilityTypeCooldownEntry.Create( CooldownType.MovementSpell, .75f ) };
        SoundEffectOnUse = "ForestSpell1";
        Element = MagicElement.PurpleEntropy;
        SoftOutlineStance = ActorImageStance.Magic;
        SoftOutlineSpeed = 2f;
        isLargeIconUsed = true;
        // Teleport and GreaterTeleport share all of their settings except cost, mana and
        // prerequisite, which are chosen here by BaseType.
        switch( BaseType ) {
          case AbilityType.Teleport:
            BaseManaCost = 70;
            SetCraftingCostsForSingleTier( new MaterialType[]{ MaterialType.PurpleDispersia, MaterialType.UmbraEmber, MaterialType.UmbraEmber } );
            RelatedGameEntityType = GameEntityType.TeleportTracer;
            break;
          case AbilityType.GreaterTeleport:
            // GreaterTeleport can only be crafted after Teleport at tier 1. It has no
            // RelatedGameEntityType of its own.
            CraftingPrerequsite = AbilityType.Teleport;
            CraftingPrerequisiteTier = 1;
            BaseManaCost = 320;
            SetCraftingCostsForSingleTier( new MaterialType[]{ MaterialType.PurpleDispersia, MaterialType.UmbraEmber, MaterialType.UmbraEmber, MaterialType.UmbraMicroVortex, MaterialType.UmbraMicroVortex } );
            break;  
        }
        break;
      // The inner switch below sets only attack and the spawned entity. A variant added to these
      // labels without an inner case would keep BaseAttack 0 and RelatedGameEntityType None. If
      // they count as craftable, EnergyOrb reports 32 / 1 = 32 DPS (0.8 per mana) and EnergySlice
      // reports 16 DPS (0.4 per mana).
      case AbilityType.EnergySlice:
      case AbilityType.EnergyOrb:
        MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients;
        BaseManaCost = 40;
        ManaCostTierType = TieredStatType.Mana_DoesNotChangeWithTier;
        AttackPowerTierType = TieredStatType.AttackPower_IncreasesWithTier;
        // Both energy spells share mana, cooldowns and crafting costs; only attack and the spawned
        // entity differ.
        switch( BaseType ) {
          case AbilityType.EnergySlice:
            BaseAttack = 16;
            RelatedGameEntityType = GameEntityType.EnergySlice;
            break;
          case AbilityType.EnergyOrb:
            BaseAttack = 32;
            RelatedGameEntityType = GameEntityType.EnergyOrb;
            break;
        }
        craftingCostsByTier = new MaterialType[5][];//1-indexing
        craftingCostsByTier[1] = new MaterialType[]{ MaterialType.WhiteOpal, MaterialType.WelkinGel };
        craftingCostsByTier[2] = new MaterialType[]{ MaterialType.Clay, MaterialType.WelkinGel, MaterialType.Coral };
        craftingCostsByTier[3] = new MaterialType[]{ MaterialType.Clay, MaterialType.WelkinGel, MaterialType.Coral };
        craftingCostsByTier[4] = new MaterialType[]{ MaterialType.Clay, MaterialType.WelkinGel, MaterialType.Coral };
        SetCraftingCostsAccordingToTier( craftingCostsByTier );
        Cooldowns = new AbilityTypeCooldownEntry[]{ AbilityTypeCooldownEntry.Create( CooldownType.WhiteOffensiveSpell, 1f ), AbilityTypeCooldownEntry.Create( CooldownType.OffensiveLongRangeSpell, .5f ) };
        SoundEffectOnUse = "Electric6";
        CanBeCastFromWeaponViaSocketedGem = true;
        Element = MagicElement.WhiteLight;
        SoftOutlineStance = ActorImageStance.Magic;
        isLargeIconUsed = true;
        break;
      // If it counts as craftable, the DPS line reads 50 / 1.125, about 44.4, or about 0.37 per
      // point of its 120 mana.
      case AbilityType.LaunchRock:
        MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients;
        BaseManaCost = 120;
        ManaCostTierType = TieredStatType.Mana_DoesNotChangeWithTier;
        BaseAttack = 50;
        AttackPowerTierType = TieredStatType.AttackPower_IncreasesWithTier;
        RelatedGameEntityType = GameEntityType.SummonedRock;
        craftingCostsByTier = new MaterialType[5][];
        craftingCostsByTier[0] = new MaterialType[]{ MaterialType.GreenJade };
        craftingCostsByTier[1] = new MaterialType[]{ MaterialType.IronOre, MaterialType.EarthEssence };
        craftingCostsByTier[2] = new MaterialType[]{ MaterialType.IronOre, MaterialType.EarthEssence };
        craftingCostsByTier[3] = new MaterialType[]{ MaterialType.IronOre, MaterialType.EarthEssence };
        craftingCostsByTier[4] = new MaterialType[]{ MaterialType.IronOre, MaterialType.EarthEssence };
        SetCraftingCostsAccordingToTier( craftingCostsByTier );
        Cooldowns = new AbilityTypeCooldownEntry[]{ AbilityTypeCooldownEntry.Create( CooldownType.GreenOffensiveSpell, 1.125f ), AbilityTypeCooldownEntry.Create( CooldownType.OffensiveLongRangeSpell, .5f ) };
        SoundEffectOnUse = "LaunchRock";
        Element = MagicElement.GreenEarth;
        SoftOutlineStance = ActorImageStance.Magic;
        isLargeIconUsed = true;
        break;
      // If it counts as craftable, the DPS line reads 200 / 2.25, about 88.9, or about 0.74 per
      // point of its 120 mana.
      case AbilityType.LaunchMeteor:
        MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients;
        BaseManaCost = 120;
        ManaCostTierType = TieredStatType.Mana_DoesNotChangeWithTier;
        BaseAttack = 200;
        AttackPowerTierType = TieredStatType.AttackPower_IncreasesWithTier;
        RelatedGameEntityType = GameEntityType.SummonedMeteor;
        // Crafting this requires LaunchRock at tier 3.
        CraftingPrerequsite = AbilityType.LaunchRock;
        CraftingPrerequisiteTier = 3;
        // Only three tier slots (0 to 2), unlike the five used by most spells.
        craftingCostsByTier = new MaterialType[3][];
        craftingCostsByTier[0] = new MaterialType[]{ MaterialType.GreenJade, MaterialType.IronOre, MaterialType.EarthEssence, MaterialType.DeepMagma, MaterialType.DeepMagma };
        craftingCostsByTier[1] = new MaterialType[]{ MaterialType.IronOre, MaterialType.EarthEssence, MaterialType.DeepMagma, MaterialType.DeepMagma };
        craftingCostsByTier[2] = new MaterialType[]{ MaterialType.IronOre, MaterialType.EarthEssence, MaterialType.DeepMagma, MaterialType.DeepMagma };
        SetCraftingCostsAccordingToTier( craftingCostsByTier );
        Cooldowns = new AbilityTypeCooldownEntry[]{ AbilityTypeCooldownEntry.Create( CooldownType.GreenOffensiveSpell, 2.25f ), AbilityTypeCooldownEntry.Create( CooldownType.OffensiveLongRangeSpell, 1.125f ) };
        SoundEffectOnUse = "LaunchMeteor";
        Element = MagicElement.GreenEarth;
        SoftOutlineStance = ActorImageStance.Magic;
        isLargeIconUsed = true;
        break;
      // If it counts as craftable, the DPS line reads 26 / 1.125, about 23.1, or about 0.14 per
      // point of its 160 mana.
      case AbilityType.Rockslide:
        MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients;
        BaseManaCost = 160;
        ManaCostTierType = TieredStatType.Mana_DoesNotChangeWithTier;
        BaseAttack = 26;
        AttackPowerTierType = TieredStatType.AttackPower_IncreasesWithTier;
        RelatedGameEntityType = GameEntityType.SummonedRock;
        CraftingPrerequsite = AbilityType.LaunchRock;
        CraftingPrerequisiteTier = 2;
        craftingCostsByTier = new MaterialType[5][];
        craftingCostsByTier[0] = new MaterialType[]{ MaterialType.GreenJade, MaterialType.IronOre, MaterialType.CometShard, MaterialType.EarthEssence };
        craftingCostsByTier[1] = new MaterialType[]{ MaterialType.IronOre, MaterialType.CometShard, MaterialType.EarthEssence };
        craftingCostsByTier[2] = new MaterialType[]{ MaterialType.IronOre, MaterialType.CometShard, MaterialType.EarthEssence };
        craftingCostsByTier[3] = new MaterialType[]{ MaterialType.IronOre, MaterialType.CometShard, MaterialType.EarthEssence };
        craftingCostsByTier[4] = new MaterialType[]{ MaterialType.IronOre, MaterialType.CometShard, MaterialType.EarthEssence };
        SetCraftingCostsAccordingToTier( craftingCostsByTier );
        Cooldowns = new AbilityTypeCooldownEntry[]{ AbilityTypeCooldownEntry.Create( CooldownType.GreenOffensiveSpell, 1.125f ), AbilityTypeCooldownEntry.Create( CooldownType.OffensiveLongRangeSpell, .5f ), AbilityTypeCooldownEntry.Create( CooldownType.OffensiveAreaOfEffectSpell, .5f ) };
        SoundEffectOnUse = "LaunchRock";
        Element = MagicElement.GreenEarth;
        SoftOutlineStance = ActorImageStance.Magic;
        isLargeIconUsed = true;
        break;
      // Like LaunchMeteor, it has only three tier slots. If it counts as craftable, the DPS line
      // reads 99 / 2.25 = 44, or 0.275 per point of its 160 mana.
      case AbilityType.MeteorShower:
        MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients;
        BaseManaCost = 160;
        ManaCostTierType = TieredStatType.Mana_DoesNotChangeWithTier;
        BaseAttack = 99;
        AttackPowerTierType = TieredStatType.AttackPower_IncreasesWithTier;
        RelatedGameEntityType = GameEntityType.SummonedMeteor;
        CraftingPrerequsite = AbilityType.LaunchMeteor;
        CraftingPrerequisiteTier = 2;
        craftingCostsByTier = new MaterialType[3][];
        craftingCostsByTier[0] = new MaterialType[]{ MaterialType.GreenJade, MaterialType.IronOre, MaterialType.EarthEssence, MaterialType.CometShard, MaterialType.DeepMagma };
        craftingCostsByTier[1] = new MaterialType[]{ MaterialType.IronOre, MaterialType.EarthEssence, MaterialType.CometShard, MaterialType.DeepMagma };
        craftingCostsByTier[2] = new MaterialType[]{ MaterialType.IronOre, MaterialType.EarthEssence, MaterialType.CometShard, MaterialType.DeepMagma };
        SetCraftingCostsAccordingToTier( craftingCostsByTier );
        Cooldowns = new AbilityTypeCooldownEntry[]{ AbilityTypeCooldownEntry.Create( CooldownType.GreenOffensiveSpell, 2.25f ), AbilityTypeCooldownEntry.Create( CooldownType.OffensiveLongRangeSpell, 1.125f ), AbilityTypeCooldownEntry.Create( CooldownType.OffensiveAreaOfEffectSpell, 1.125f ) };
        SoundEffectOnUse = "LaunchMeteor";
        Element = MagicElement.GreenEarth;
        SoftOutlineStance = ActorImageStance.Magic;
        isLargeIconUsed = true;
        break;
      // If it counts as craftable, the DPS line reads 25 / .5 = 50, or about 0.83 per point of its
      // 60 mana.
      case AbilityType.LaunchIceBlock:
        MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients;
        BaseManaCost = 60;
        ManaCostTierType = TieredStatType.Mana_DoesNotChangeWithTier;
        BaseAttack = 25;
        AttackPowerTierType = TieredStatType.AttackPower_IncreasesWithTier;
        RelatedGameEntityType = GameEntityType.SummonedIceBlock;
        craftingCostsByTier = new MaterialType[5][];
        craftingCostsByTier[0] = new MaterialType[]{ MaterialType.BlueSapphire };
        craftingCostsByTier[1] = new MaterialType[]{ MaterialType.IronOre, MaterialType.SeaEssence };
        craftingCostsByTier[2] = new MaterialType[]{ MaterialType.IronOre, MaterialType.SeaEssence };
        craftingCostsByTier[3] = new MaterialType[]{ MaterialType.IronOre, MaterialType.SeaEssence };
        craftingCostsByTier[4] = new MaterialType[]{ MaterialType.IronOre, MaterialType.SeaEssence };
        SetCraftingCostsAccordingToTier( craftingCostsByTier );
        Cooldowns = new AbilityTypeCooldownEntry[]{ AbilityTypeCooldownEntry.Create( CooldownType.BlueOffensiveSpell, .5f ), AbilityTypeCooldownEntry.Create( CooldownType.OffensiveLongRangeSpell, .5f ) };
        SoundEffectOnUse = "LaunchRock";
        Element = MagicElement.BlueWater;
        SoftOutlineStance = ActorImageStance.Magic;
        isLargeIconUsed = true;
        break;
      // The report divides by the .6-second element entry. If it counts as craftable, that gives
      // 26 / .6, about 43.3 DPS, or about 0.54 per point of its 80 mana.
      case AbilityType.TidalPulse:
        MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients;
        BaseManaCost = 80;
        ManaCostTierType = TieredStatType.Mana_DoesNotChangeWithTier;
        BaseAttack = 26;
        AttackPowerTierType = TieredStatType.AttackPower_IncreasesWithTier;
        RelatedGameEntityType = GameEntityType.TidalPulse;
        craftingCostsByTier = new MaterialType[5][];//1-indexing
        craftingCostsByTier[1] = new MaterialType[]{ MaterialType.BlueSapphire, MaterialType.SeaEssence };
        craftingCostsByTier[2] = new MaterialType[]{ MaterialType.Clay, MaterialType.SeaEssence };
        craftingCostsByTier[3] = new MaterialType[]{ MaterialType.Clay, MaterialType.SeaEssence };
        craftingCostsByTier[4] = new MaterialType[]{ MaterialType.Clay, MaterialType.SeaEssence };
        SetCraftingCostsAccordingToTier( craftingCostsByTier );
        Cooldowns = new AbilityTypeCooldownEntry[]{ AbilityTypeCooldownEntry.Create( CooldownType.BlueOffensiveSpell, .6f ), AbilityTypeCooldownEntry.Create( CooldownType.OffensiveLongRangeSpell, .3f ) };
        SoundEffectOnUse = "TidalPulse";
        CanBeCastFromWeaponViaSocketedGem = true;
        Element = MagicElement.BlueWater;
        SoftOutlineStance = ActorImageStance.Magic;
        isLargeIconUsed = true;
        break;
      // Four cooldowns, the longest being 3 seconds. With BaseAttack .6, a craftable SplashBack
      // reports 0.2 DPS, or 0.005 per point of its 40 mana.
      case AbilityType.SplashBack:
        MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients;
        BaseManaCost = 40;
        ManaCostTierType = TieredStatType.Mana_DoesNotChangeWithTier;
        BaseAttack = .6f;
        AttackPowerTierType = TieredStatType.AttackPower_IncreasesWithTier;
        RelatedGameEntityType = GameEntityType.SplashBack;
        craftingCostsByTier = new MaterialType[5][];
        craftingCostsByTier[0] = new MaterialType[]{ MaterialType.BlueSapphire, MaterialType.Walnut, MaterialType.Walnut };
        craftingCostsByTier[1] = new MaterialType[]{ MaterialType.Walnut, MaterialType.SeaEssence };
        craftingCostsByTier[2] = new MaterialType[]{ MaterialType.Walnut, MaterialType.SeaEssence };
        craftingCostsByTier[3] = new MaterialType[]{ MaterialType.Walnut, MaterialType.SeaEssence };
        craftingCostsByTier[4] = new MaterialType[]{ MaterialType.Walnut, MaterialType.SeaEssence };
        SetCraftingCostsAccordingToTier( craftingCostsByTier );
        Cooldowns = new AbilityTypeCooldownEntry[]{ AbilityTypeCooldownEntry.Create( CooldownType.BlueOffensiveSpell, 3 ), AbilityTypeCooldownEntry.Create( CooldownType.LogisticalSpell, 1.5f ), AbilityTypeCooldownEntry.Create( CooldownType.OffensiveAreaOfEffectSpell, 1.5f ), AbilityTypeCooldownEntry.Create( CooldownType.OffensiveMeleeSpell, 1.5f ) };
        SoundEffectOnUse = "TidalPulse";
        CanBeCastFromWeaponViaSocketedGem = true;
        Element = MagicElement.BlueWater;
        SoftOutlineStance = ActorImageStance.Magic;
        isLargeIconUsed = true;
        break;
      // The highest mana cost in this constructor. If it counts as craftable, the DPS line reads
      // 60 / 3 = 20, or about 0.029 per point of its 700 mana.
      case AbilityType.Flameout:
        MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients;
        BaseManaCost = 700;
        ManaCostTierType = TieredStatType.Mana_DoesNotChangeWithTier;
        BaseAttack = 60;
        AttackPowerTierType = TieredStatType.AttackPower_IncreasesWithTier;
        RelatedGameEntityType = GameEntityType.Flameout;
        craftingCostsByTier = new MaterialType[5][];
        craftingCostsByTier[0] = new MaterialType[]{ MaterialType.RedRuby, MaterialType.Walnut, MaterialType.Walnut, MaterialType.CometShard };
        craftingCostsByTier[1] = new MaterialType[]{ MaterialType.Walnut, MaterialType.Magma, MaterialType.CometShard };
        craftingCostsByTier[2] = new MaterialType[]{ MaterialType.Walnut, MaterialType.Magma, MaterialType.CometShard };
        craftingCostsByTier[3] = new MaterialType[]{ MaterialType.Walnut, MaterialType.Magma, MaterialType.CometShard };
        craftingCostsByTier[4] = new MaterialType[]{ MaterialType.Walnut, MaterialType.Magma, MaterialType.CometShard };
        SetCraftingCostsAccordingToTier( craftingCostsByTier );
        Cooldowns = new AbilityTypeCooldownEntry[]{ AbilityTypeCooldownEntry.Create( CooldownType.RedOffensiveSpell, 3 ), AbilityTypeCooldownEntry.Create( CooldownType.OffensiveAreaOfEffectSpell, 1.5f ), AbilityTypeCooldownEntry.Create( CooldownType.OffensiveMeleeSpell, 1.5f ) };
        SoundEffectOnUse = "CircleOfFire";
        CanBeCastFromWeaponViaSocketedGem = true;
        Element = MagicElement.RedFire;
        SoftOutlineStance = ActorImageStance.Magic;
        isLargeIconUsed = true;
        break;
      // The summons set no BaseAttack and use a server-processed model, so neither the resend
      // clamp's damage test nor the DPS report applies to them. The 20-second SummonSpell entry
      // satisfies the crafting cooldown check.
      case AbilityType.SummonRhino:
        MultiplayerModelType = AbilityMultiplayerModelType.MayBeRequestedByClientOrServerProcessOnServerPlaybackOnClients;
        BaseManaCost = 240;
        ManaCostTierType = TieredStatType.Mana_DoesNotChangeWithTier;
        RelatedGameEntityType = GameEntityType.SummonedRhino;
        craftingCostsByTier = new MaterialType[5][];
        craftingCostsByTier[0] = new MaterialType[]{ MaterialType.GreenJade, MaterialType.EarthEssence, MaterialType.QuartzRock, MaterialType.QuartzRock, MaterialType.QuartzRock };
        craftingCostsByTier[1] = new MaterialType[]{ MaterialType.EarthEssence, MaterialType.QuartzRock };
        craftingCostsByTier[2] = new MaterialType[]{ MaterialType.EarthEssence, MaterialType.QuartzRock };
        craftingCostsByTier[3] = new MaterialType[]{ MaterialType.EarthEssence, MaterialType.QuartzRock };
        craftingCostsByTier[4] = new MaterialType[]{ MaterialType.EarthEssence, MaterialType.QuartzRock };
        SetCraftingCostsAccordingToTier( craftingCostsByTier );
        Cooldowns = new AbilityTypeCooldownEntry[]{ AbilityTypeCooldownEntry.Create( CooldownType.GreenOffensiveSpell, 3.75f ), AbilityTypeCooldownEntry.Create( CooldownType.SummonSpell, 20f )  };
        SoundEffectOnUse = "SummonLargeAnimal";
        Element = MagicElement.GreenEarth;
        SoftOutlineStance = ActorImageStance.Magic;
        isLargeIconUsed = true;
        break;
      // Same model, mana and 20-second summon cooldown as SummonRhino. Tiers 2 to 4 switch from
      // CatsEye to Moonstone.
      case AbilityType.SummonTornado:
        MultiplayerModelType = AbilityMultiplayerModelType.MayBeRequestedByClientOrServerProcessOnServerPlaybackOnClients;
        BaseManaCost = 240;
        ManaCostTierType = TieredStatType.Mana_DoesNotChangeWithTier;
        RelatedGameEntityType = GameEntityType.SummonedTornado;
        craftingCostsByTier = new MaterialType[5][];
        craftingCostsByTier[0] = new MaterialType[]{ MaterialType.YellowCitrine, MaterialType.CatsEye, MaterialType.CatsEye };
        craftingCostsByTier[1] = new MaterialType[]{ MaterialType.CatsEye };
        craftingCostsByTier[2] = new MaterialType[]{ MaterialType.Moonstone };
        craftingCostsByTier[3] = new MaterialType[]{ MaterialType.Moonstone };
        craftingCostsByTier[4] = new MaterialType[]{ MaterialType.Moonstone };
        SetCraftingCostsAccordingToTier( craftingCostsByTier );
        Cooldowns = new AbilityTypeCooldownEntry[]{ AbilityTypeCooldownEntry.Create( CooldownType.YellowOffensiveSpell, 3.75f ), AbilityTypeCooldownEntry.Create( CooldownType.SummonSpell, 20f )  };
        SoundEffectOnUse = "SummonLargeAnimal";
        Element = MagicElement.YellowAir;
        SoftOutlineStance = ActorImageStance.Magic;
        isLargeIconUsed = true;
        break;
      // Half the mana and half the summon cooldown of the other two summons: 120 mana and 10
      // seconds.
      case AbilityType.SummonDireButterfly:
        MultiplayerModelType = AbilityMultiplayerModelType.MayBeRequestedByClientOrServerProcessOnServerPlaybackOnClients;
        BaseManaCost = 120;
        ManaCostTierType = TieredStatType.Mana_DoesNotChangeWithTier;
        RelatedGameEntityType = GameEntityType.SummonedDireButterfly;
        craftingCostsByTier = new MaterialType[5][];
        craftingCostsByTier[0] = new MaterialType[]{ MaterialType.GreenJade, MaterialType.EarthEssence, MaterialType.CometShard };
        craftingCostsByTier[1] = new MaterialType[]{ MaterialType.EarthEssence, MaterialType.CometShard };
        craftingCostsByTier[2] = new MaterialType[]{ MaterialType.EarthEssence, MaterialType.CometShard };
        craftingCostsByTier[3] = new MaterialType[]{ MaterialType.EarthEssence, MaterialType.CometShard };
        craftingCostsByTier[4] = new MaterialType[]{ MaterialType.EarthEssence, MaterialType.CometShard };
        SetCraftingCostsAccordingToTier( craftingCostsByTier );
        Cooldowns = new AbilityTypeCooldownEntry[]{ AbilityTypeCooldownEntry.Create( CooldownType.GreenOffensiveSpell, 1.875f ), AbilityTypeCooldownEntry.Create( CooldownType.SummonSpell, 10f )  };
        SoundEffectOnUse = "SummonLargeAnimal";
        Element = MagicElement.GreenEarth;
        SoftOutlineStance = ActorImageStance.Magic;
        isLargeIconUsed = true;
        break;
      // Deals damage (BaseAttack 10) but uses the server-processed model, so its resend window is
      // not clamped. If it counts as craftable, the DPS line reads 10 / .75, about 13.3, or about
      // 0.15 per point of its 88 mana.
      case AbilityType.ClingingFetor:
        MultiplayerModelType = AbilityMultiplayerModelType.MayBeRequestedByClientOrServerProcessOnServerPlaybackOnClients;
        BaseManaCost = 88;
        ManaCostTierType = TieredStatType.Mana_DoesNotChangeWithTier;
        BaseAttack = 10;
        AttackPowerTierType = TieredStatType.AttackPower_IncreasesWithTier;
        RelatedGameEntityType = GameEntityType.ClingingFetor;
        craftingCostsByTier = new MaterialType[5][];
        craftingCostsByTier[0] = new MaterialType[]{ MaterialType.PurpleDispersia, MaterialType.Clay };
        craftingCostsByTier[1] = new MaterialType[]{ MaterialType.Clay, MaterialType.EarthEssence };
        craftingCostsByTier[2] = new MaterialType[]{ MaterialType.Clay, MaterialType.EarthEssence };
        craftingCostsByTier[3] = new MaterialType[]{ MaterialType.Clay, MaterialType.EarthEssence };
        craftingCostsByTier[4] = new MaterialType[]{ MaterialType.Clay, MaterialType.EarthEssence };
        SetCraftingCostsAccordingToTier( craftingCostsByTier );
        Cooldowns = new AbilityTypeCooldownEntry[]{ AbilityTypeCooldownEntry.Create( CooldownType.PurpleOffensiveSpell, .75f ), AbilityTypeCooldownEntry.Create( CooldownType.OffensiveLongRangeSpell, .375f ) };
        SoundEffectOnUse = "ClingingFetorLaunch";
        CanBeCastFromWeaponViaSocketedGem = true;
        Element = MagicElement.PurpleEntropy;
        SoftOutlineStance = ActorImageStance.Magic;
        isLargeIconUsed = true;
        break;
      // BaseAttack is set to 0 even though attack is tiered, so it never enters the DPS report.
      // The single-slot crafting array holds only index 0.
      case AbilityType.FireFlare:
        MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients;
        BaseManaCost = 10;
        ManaCostTierType = TieredStatType.Mana_DoesNotChangeWithTier;
        BaseAttack = 0;
        AttackPowerTierType = TieredStatType.AttackPower_IncreasesWithTier;
        RelatedGameEntityType = GameEntityType.Flare;
        // A single slot, so only index 0 holds materials.
        craftingCostsByTier = new MaterialType[1][];
        craftingCostsByTier[0] = new MaterialType[]{ MaterialType.RedRuby };
        SetCraftingCostsAccordingToTier( craftingCostsByTier );
        Cooldowns = new AbilityTypeCooldownEntry[]{ AbilityTypeCooldownEntry.Create( CooldownType.LogisticalSpell, .75f ) };
        SoundEffectOnUse = "Fireball";
        CanBeCastFromWeaponViaSocketedGem = true;
        Element = MagicElement.RedFire;
        SoftOutlineStance = ActorImageStance.Magic;
        isLargeIconUsed = true;
        CanBeTriggeredByKeyBinds = new List<KeyBind>{ KeyBind.Ingame_UseFlare };
        break;
      case AbilityType.WarpFromMap:
        MultiplayerModelType = AbilityMultiplayerModelType.MayBeRequestedByClientOrServerProcessOnServerPlaybackOnClients;
        // Zero mana and no cooldown entries. The constructor also queues its chunk switch, so its
        // model must be one of the server-processed ones.
        BaseManaCost = 0;
        // Icons still load, but only the 32-pixel one because isLargeIconUsed is false. The name
        // falls back to the enum text, so BaseAbilityName becomes "WarpFromMap".
        Cooldowns = EmptyCooldownSet;
        Element = MagicElement.PurpleEntropy;
        SoftOutlineStance = ActorImageStance.Magic;
        CanQueueProcessChunkSwitchAbilityUse = true;
        isLargeIconUsed = false;
        hasAutoPopulatedDisplayName = false;
        hasAutoPopulatedDescription = false;
        break;
      case AbilityType.AddJustEnteredChunkInvincibility://used by the world map filler
      case AbilityType.AddJustEnteredChunkInvincibilityWithCooldown://like above, but with a cooldown, used for the filler when present on the map
        // The plain variant has no case in the inner switch below, so it keeps EmptyCooldownSet;
        // only the cooldown variant replaces it.
        MultiplayerModelType = AbilityMultiplayerModelType.MayBeRequestedByClientOrServerProcessOnServerPlaybackOnClients;
        BaseManaCost = 0;
        Cooldowns = EmptyCooldownSet;
        Element = MagicElement.PurpleEntropy;
        SoftOutlineStance = ActorImageStance.Magic;
        isLargeIconUsed = false;
        hasAutoPopulatedDisplayName = false;
        hasAutoPopulatedDescription = false;
        // Only the WithdrawFromTimeBeforeChunkTransition... variant with a cooldown replaces the
        // empty set assigned above, using a .6 second defensive cooldown.
        switch( BaseType ) {
          #region case AbilityType.AddJustEnteredChunkInvincibilityWithCooldown:
          case AbilityType.AddJustEnteredChunkInvincibilityWithCooldown:
            Cooldowns = new AbilityTypeCooldownEntry[]{ AbilityTypeCooldownEntry.Create( CooldownType.DefensiveSpell, .6f ) };
            break;
          #endregion
        }
        break;
      // Its cooldowns pair LogisticalSpell with TransmogrificationSpell, so the crafting cooldown
      // check, if it applies, is satisfied by the logistical entry. As a supply item it also looks
      // up a where-to-find text.
      case AbilityType.TogglePlayerBatScroll:
        MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients;
        BaseManaCost = 400;
        Cooldowns = new AbilityTypeCooldownEntry[]{ AbilityTypeCooldownEntry.Create( CooldownType.LogisticalSpell, 1.5f ), AbilityTypeCooldownEntry.Create( CooldownType.TransmogrificationSpell, 1.5f ) };
        SoundEffectOnUse = "SummonLargeAnimal";
        Element = MagicElement.YellowAir;
        SoftOutlineStance = ActorImageStance.Magic;
        IsConsideredASupplyItem = true;
        NumberOfLowPrioritySupplyItemsToHave = 2;
        PreventedByConditionTypes = new List<OngoingConditionType>{ OngoingConditionType.ForcedIntoPlayerBatForm_Mission };
        isLargeIconUsed = true;
        break;
      // Shares the bat scroll's sound and element, but has no mana cost, no cooldown entries, no
      // lookups and no supply role.
      case AbilityType.TurnPlayerIntoBatWithoutScroll:
        MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients;
        hasAutoPopulatedDisplayName = false;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        BaseManaCost = 0;
        Cooldowns = EmptyCooldownSet;
        SoundEffectOnUse = "SummonLargeAnimal";
        Element = MagicElement.YellowAir;
        SoftOutlineStance = ActorImageStance.Magic;
        break;
      // The minimal case: a model, EmptyCooldownSet and no lookups. Everything else keeps the
      // field defaults.
      case AbilityType.NonPlayerChangeForm:
        MultiplayerModelType = AbilityMultiplayerModelType.MayBeRequestedByClientOrServerProcessOnServerPlaybackOnClients;
        hasAutoPopulatedDisplayName = false;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        Cooldowns = EmptyCooldownSet;
        break;
      case AbilityType.TogglePlayerSnowsuit:
      case AbilityType.TogglePlayerHeatsuit:
      case AbilityType.PutOnPlayerSnowsuitNPC:
      case AbilityType.PutOnPlayerHeatsuitNPC:
      case AbilityType.TogglePlayerHeatsuitAdvanced:
        // All five suit types share a 2 second defensive cooldown. The inner switch then sets the
        // model, because these cases do not set it before.
        Cooldowns = new AbilityTypeCooldownEntry[]{ AbilityTypeCooldownEntry.Create( CooldownType.DefensiveSpell, 2f ) };
        // These shared values are assigned before the inner switch so that the NPC variants can
        // overwrite the sound with "ArmorOn"; placing them after the switch would undo that.
        SoundEffectOnUse = "ArmorOff";
        SoftOutlineStance = ActorImageStance.Hit;
        switch( BaseType ) {
          // The NPC variants are server-processed, skip the description lookup and play their
          // sound only on screen.
          case AbilityType.PutOnPlayerSnowsuitNPC:
          case AbilityType.PutOnPlayerHeatsuitNPC:
            MultiplayerModelType = AbilityMultiplayerModelType.MayBeRequestedByClientOrServerProcessOnServerPlaybackOnClients;
            hasAutoPopulatedDescription = false;
            SoundEffectMustBeOnscreenToPlay = true;
            SoundEffectOnUse = "ArmorOn";
            break;
          // The player toggles are preprocessed on the client, count as supplies with a
          // low-priority target of 1, and are blocked while bat form is forced for a mission.
          case AbilityType.TogglePlayerSnowsuit:
          case AbilityType.TogglePlayerHeatsuit:
          case AbilityType.TogglePlayerHeatsuitAdvanced:
            MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients;
            IsConsideredASupplyItem = true;
            NumberOfLowPrioritySupplyItemsToHave = 1;
            PreventedByConditionTypes = new List<OngoingConditionType>{ OngoingConditionType.ForcedIntoPlayerBatForm_Mission };
            break;
          case AbilityType.UseInfiniteAbilityObject:
            break;
          case AbilityType.PlayerEntityTakeAmbientHeatDamage:
          case AbilityType.PlayerEntityTakeAmbientColdDamage:
            break;
        }
        break;
      // BaseAttack stays 0, so its resend clamp depends on CanBeCrafted alone. Its hit, ShrinkHit,
      // uses a different model.
      case AbilityType.Shrink:
        MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients;
        RelatedGameEntityType = GameEntityType.ShrinkShot;
        BaseManaCost = 40;
        SetCraftingCostsForSingleTier( new MaterialType[]{ MaterialType.PurpleDispersia, MaterialType.PurpleDispersia } );
        Cooldowns = new AbilityTypeCooldownEntry[]{ AbilityTypeCooldownEntry.Create( CooldownType.LogisticalSpell, .75f ) };
        SoundEffectOnUse = "ShrinkSpell";
        Element = MagicElement.PurpleEntropy;
        SoftOutlineStance = ActorImageStance.Magic;
        isLargeIconUsed = true;
        break;
      // Shares the Shrink sound and element but costs 168 mana with a 1.88-second logistical
      // cooldown.
      case AbilityType.Seize:
        MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients;
        RelatedGameEntityType = GameEntityType.SeizeShot;
        BaseManaCost = 168;
        SetCraftingCostsForSingleTier( new MaterialType[]{ MaterialType.PurpleDispersia, MaterialType.CopperOre, MaterialType.CopperOre, MaterialType.CopperOre } );
        Cooldowns = new AbilityTypeCooldownEntry[]{ AbilityTypeCooldownEntry.Create( CooldownType.LogisticalSpell, 1.88f ) };
        SoundEffectOnUse = "ShrinkSpell";
        Element = MagicElement.PurpleEntropy;
        SoftOutlineStance = ActorImageStance.Magic;
        isLargeIconUsed = true;
        break;
      case AbilityType.AllyMissionBaseHealing:
      case AbilityType.IlariHealCharacter:
      case AbilityType.MinorHealFromAttractiveDrop:
      case AbilityType.MinorHealFromAttractiveDrop_HealingNonPlayerEntity:
        // The healing variants use their own BaseAttack instead of the entity's attack strength.
        ShouldSkipEntitysAttackStrength = true;
        hasAutoPopulatedIcons = false;
        // All four variants set a model and Cooldowns here. Only IlariHealCharacter and
        // AllyMissionBaseHealing keep their descriptions and use the full Heal pattern; the minor
        // heals use HealMinor and the "HealSpellMinor" sound.
        switch( BaseType ) {
          case AbilityType.IlariHealCharacter:
            MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients;
            Cooldowns = new AbilityTypeCooldownEntry[]{ AbilityTypeCooldownEntry.Create( CooldownType.ExternalSourceHealingSpell, .3f ) };
            SoundEffectOnUse = "HealSpell";
            AddNonSimEffectSpawningProfileListsFromParticlePattern( ParticlePattern.Heal );
            break;
          case AbilityType.AllyMissionBaseHealing:
            MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients;
            Cooldowns = new AbilityTypeCooldownEntry[]{ AbilityTypeCooldownEntry.Create( CooldownType.ExternalSourceHealingSpell, 2f ) };
            SoundEffectOnUse = "HealSpell";
            AddNonSimEffectSpawningProfileListsFromParticlePattern( ParticlePattern.Heal );
            break;
          case AbilityType.MinorHealFromAttractiveDrop:
            MultiplayerModelType = AbilityMultiplayerModelType.MayBeRequestedByClientOrServerProcessOnServerPlaybackOnClients;
            Cooldowns = EmptyCooldownSet;
            hasAutoPopulatedDescription = false;
            SoundEffectOnUse = "HealSpellMinor";
            AddNonSimEffectSpawningProfileListsFromParticlePattern( ParticlePattern.HealMinor );
            break;
          case AbilityType.MinorHealFromAttractiveDrop_HealingNonPlayerEntity:
            MultiplayerModelType = AbilityMultiplayerModelType.MayBeRequestedByClientOrServerProcessOnServerPlaybackOnClients;
            Cooldowns = EmptyCooldownSet;
            hasAutoPopulatedDescription = false;
            SoundEffectOnUse = "HealSpellMinor";
            AddNonSimEffectSpawningProfileListsFromParticlePattern( ParticlePattern.HealMinor );
            break;
        }
        // These lines run after the variant switch, so every healing variant starts at 45 before
        // the minor heals are lowered.
        GetsHealingStyleBonus = true;
        BaseAttack = 45;
        SoftOutlineStance = ActorImageStance.Magic;
        // IlariHealCharacter and AllyMissionBaseHealing use the preprocess model with BaseAttack
        // 45, so their resend window drops to .1. The minor heals are server-processed and keep .5
        // even with BaseAttack .5.
        switch( BaseType ) {
          case AbilityType.MinorHealFromAttractiveDrop:
          case AbilityType.MinorHealFromAttractiveDrop_HealingNonPlayerEntity:
            BaseAttack = .5f;//15% of max health... adds about 35 more health in testing... so 30 is more accurate... .5 to round up
            break;
        }         
        
        
        
        break;
      // ProcessOnClientOnly, so rejected-use messages are suppressed after the switch. Its
      // high-priority supply target is 32.
      case AbilityType.UpgradeStone:
        MultiplayerModelType = AbilityMultiplayerModelType.ProcessOnClientOnly;
        SoftOutlineStance = ActorImageStance.Magic;
        IsConsideredASupplyItem = true;
        NumberOfHighPrioritySupplyItemsToHave = 32;
        Cooldowns = EmptyCooldownSet;
        break;
      // Name and description fall back, so the name becomes the enum text such as
      // "UpgradeStone_UsedForHealth". The 32-pixel icon is still loaded because
      // hasAutoPopulatedIcons stays true.
      case AbilityType.UpgradeStone_UsedForHealth:
      case AbilityType.UpgradeStone_UsedForMagicalAttack:
      case AbilityType.UpgradeStone_UsedForMaxMana:
        MultiplayerModelType = AbilityMultiplayerModelType.MustBeRequestedByClientProcessOnServerPlaybackOnClients;
        SoftOutlineStance = ActorImageStance.Magic;
        SoftOutlineSpeed = 3f;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedDisplayName = false;
        Cooldowns = EmptyCooldownSet;
        break;
      // No SoftOutlineStance is assigned, so it keeps Standing, and BaseAttack stays 0. Its only
      // cooldown is a .5-second MovementSpell entry.
      case AbilityType.RideTheLightning:
        MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients;
        BaseManaCost = 54;
        // Mana cost of this spell decreases as its tier rises, starting from 54.
        ManaCostTierType = TieredStatType.Mana_DecreasesWithTier;
        craftingCostsByTier = new MaterialType[5][];
        craftingCostsByTier[0] = new MaterialType[]{ MaterialType.YellowCitrine, MaterialType.CopperIngot, MaterialType.IronIngot };
        craftingCostsByTier[1] = new MaterialType[]{ MaterialType.CometShard };
        craftingCostsByTier[2] = new MaterialType[]{ MaterialType.CometShard };
        craftingCostsByTier[3] = new MaterialType[]{ MaterialType.CometShard };
        craftingCostsByTier[4] = new MaterialType[]{ MaterialType.CometShard };
        SetCraftingCostsAccordingToTier( craftingCostsByTier );
        Cooldowns = new AbilityTypeCooldownEntry[]{ AbilityTypeCooldownEntry.Create( CooldownType.MovementSpell, .5f ) };
        SoundEffectOnUse = "RideTheLightning";
        CanBeTriggeredByDoubleJump = true;
        Element = MagicElement.YellowAir;
        isLargeIconUsed = true;
        RelatedOngoingConditionType = OngoingConditionType.RideTheLightning;
        break;
      // Requires RideTheLightning at tier 3 and shares its ongoing condition. Mana starts at 240
      // and falls with tier.
      case AbilityType.LightningRocket:
        MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients;
        CraftingPrerequsite = AbilityType.RideTheLightning;
        CraftingPrerequisiteTier = 3;
        BaseManaCost = 240;
        ManaCostTierType = TieredStatType.Mana_DecreasesWithTier;
        craftingCostsByTier = new MaterialType[5][];
        craftingCostsByTier[0] = new MaterialType[]{ MaterialType.YellowCitrine, MaterialType.CopperIngot, MaterialType.IronIngot, MaterialType.CometShard, MaterialType.DeepMagma };
        craftingCostsByTier[1] = new MaterialType[]{ MaterialType.CometShard, MaterialType.DeepMagma };
        craftingCostsByTier[2] = new MaterialType[]{ MaterialType.CometShard, MaterialType.DeepMagma };
        craftingCostsByTier[3] = new MaterialType[]{ MaterialType.CometShard, MaterialType.DeepMagma };
        craftingCostsByTier[4] = new MaterialType[]{ MaterialType.CometShard, MaterialType.DeepMagma };
        SetCraftingCostsAccordingToTier( craftingCostsByTier );
        Cooldowns = new AbilityTypeCooldownEntry[]{ AbilityTypeCooldownEntry.Create( CooldownType.MovementSpell, 1.5f ) };
        SoundEffectOnUse = "RideTheLightning";
        Element = MagicElement.YellowAir;
        isLargeIconUsed = true;
        RelatedOngoingConditionType = OngoingConditionType.RideTheLightning;
        break;
      case AbilityType.StormDash:
        MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients;
        // Same value as the field default. It is set here explicitly for this case.
        BaseManaCost = -1;
        // Triggered by double-tapping a direction. Its .3-second MovementSpell entry is the
        // shortest movement cooldown in this constructor.
        RelatedOngoingConditionType = OngoingConditionType.StormDash;
        craftingCostsByTier = new MaterialType[5][];//1-indexing
        craftingCostsByTier[1] = new MaterialType[]{ MaterialType.YellowCitrine, MaterialType.WelkinGel, MaterialType.Magma };
        craftingCostsByTier[2] = new MaterialType[]{ MaterialType.WelkinGel, MaterialType.Magma };
        craftingCostsByTier[3] = new MaterialType[]{ MaterialType.DeepMagma };
        craftingCostsByTier[4] = new MaterialType[]{ MaterialType.DeepMagma };
        SetCraftingCostsAccordingToTier( craftingCostsByTier );
        Cooldowns = new AbilityTypeCooldownEntry[]{ AbilityTypeCooldownEntry.Create( CooldownType.MovementSpell, .3f ) };
        SoundEffectOnUse = "Thunder";
        CanBeTriggeredByDoubleTapDirection = true;
        Element = MagicElement.YellowAir;
        isLargeIconUsed = true;
        break;
      // Single-tier crafting with two PurpleDispersia. BaseAttack stays 0 and no stance is set.
      case AbilityType.Miniature:
        MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients;
        BaseManaCost = 80;
        RelatedOngoingConditionType = OngoingConditionType.Miniature;
        SetCraftingCostsForSingleTier( new MaterialType[]{ MaterialType.PurpleDispersia, MaterialType.PurpleDispersia } );
        Cooldowns = new AbilityTypeCooldownEntry[]{ AbilityTypeCooldownEntry.Create( CooldownType.MovementSpell, .66f ) };
        SoundEffectOnUse = "Miniature";
        Element = MagicElement.PurpleEntropy;
        isLargeIconUsed = true;
        break;
      // The four shields differ only in element, tier-0 gem and ongoing condition. Zero mana keeps
      // them out of the DPS report, while BaseAttack 45 on a preprocess model cuts their resend
      // window to .1.
      case AbilityType.WaterShield:
        MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients;
        BaseManaCost = 0;
        BaseAttack = 45;
        AttackPowerTierType = TieredStatType.AttackPower_IncreasesWithTier;
        Element = MagicElement.BlueWater;
        craftingCostsByTier = new MaterialType[5][];
        craftingCostsByTier[0] = new MaterialType[]{ MaterialType.BlueSapphire, MaterialType.QuartzRock, MaterialType.Plum};
        craftingCostsByTier[1] = new MaterialType[]{ MaterialType.QuartzRock, MaterialType.Plum};
        craftingCostsByTier[2] = new MaterialType[]{ MaterialType.QuartzRock, MaterialType.Plum};
        craftingCostsByTier[3] = new MaterialType[]{ MaterialType.QuartzRock, MaterialType.Plum};
        craftingCostsByTier[4] = new MaterialType[]{ MaterialType.QuartzRock, MaterialType.Plum};
        SetCraftingCostsAccordingToTier( craftingCostsByTier );
        RelatedOngoingConditionType = OngoingConditionType.WaterShield;
        ShouldSkipEntitysAttackStrength = true;
        Cooldowns = new AbilityTypeCooldownEntry[]{ AbilityTypeCooldownEntry.Create( CooldownType.DefensiveSpell, .375f ) };
        SoundEffectOnUse = "FireHiss";
        isLargeIconUsed = true;
        CanBeTriggeredByKeyBinds = new List<KeyBind>{ KeyBind.Ingame_UseShield};
        break;
      // Same layout as WaterShield, with RedRuby in tier 0 and the FireShield condition.
      case AbilityType.FireShield:
        MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients;
        BaseManaCost = 0;
        BaseAttack = 45;
        AttackPowerTierType = TieredStatType.AttackPower_IncreasesWithTier;
        Element = MagicElement.RedFire;
        craftingCostsByTier = new MaterialType[5][];
        craftingCostsByTier[0] = new MaterialType[]{ MaterialType.RedRuby, MaterialType.QuartzRock, MaterialType.Plum};
        craftingCostsByTier[1] = new MaterialType[]{ MaterialType.QuartzRock, MaterialType.Plum};
        craftingCostsByTier[2] = new MaterialType[]{ MaterialType.QuartzRock, MaterialType.Plum};
        craftingCostsByTier[3] = new MaterialType[]{ MaterialType.QuartzRock, MaterialType.Plum};
        craftingCostsByTier[4] = new MaterialType[]{ MaterialType.QuartzRock, MaterialType.Plum};
        SetCraftingCostsAccordingToTier( craftingCostsByTier );
        RelatedOngoingConditionType = OngoingConditionType.FireShield;
        ShouldSkipEntitysAttackStrength = true;
        Cooldowns = new AbilityTypeCooldownEntry[]{ AbilityTypeCooldownEntry.Create( CooldownType.DefensiveSpell, .375f ) };
        SoundEffectOnUse = "FireHiss";
        isLargeIconUsed = true;
        CanBeTriggeredByKeyBinds = new List<KeyBind>{ KeyBind.Ingame_UseShield};
        break;
      // Same layout as WaterShield, with GreenJade in tier 0 and the EarthShield condition.
      case AbilityType.EarthShield:
        MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients;
        BaseManaCost = 0;
        BaseAttack = 45;
        AttackPowerTierType = TieredStatType.AttackPower_IncreasesWithTier;
        Element = MagicElement.GreenEarth;
        craftingCostsByTier = new MaterialType[5][];
        craftingCostsByTier[0] = new MaterialType[]{ MaterialType.GreenJade, MaterialType.QuartzRock, MaterialType.Plum};
        craftingCostsByTier[1] = new MaterialType[]{ MaterialType.QuartzRock, MaterialType.Plum};
        craftingCostsByTier[2] = new MaterialType[]{ MaterialType.QuartzRock, MaterialType.Plum};
        craftingCostsByTier[3] = new MaterialType[]{ MaterialType.QuartzRock, MaterialType.Plum};
        craftingCostsByTier[4] = new MaterialType[]{ MaterialType.QuartzRock, MaterialType.Plum};
        SetCraftingCostsAccordingToTier( craftingCostsByTier );
        RelatedOngoingConditionType = OngoingConditionType.EarthShield;
        ShouldSkipEntitysAttackStrength = true;
        Cooldowns = new AbilityTypeCooldownEntry[]{ AbilityTypeCooldownEntry.Create( CooldownType.DefensiveSpell, .375f ) };
        SoundEffectOnUse = "FireHiss";
        isLargeIconUsed = true;
        CanBeTriggeredByKeyBinds = new List<KeyBind>{ KeyBind.Ingame_UseShield};
        break;
      // Same layout as WaterShield, with YellowCitrine in tier 0 and the AirShield condition.
      case AbilityType.AirShield:
        MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients;
        BaseManaCost = 0;
        BaseAttack = 45;
        AttackPowerTierType = TieredStatType.AttackPower_IncreasesWithTier;
        Element = MagicElement.YellowAir;
        craftingCostsByTier = new MaterialType[5][];
        craftingCostsByTier[0] = new MaterialType[]{ MaterialType.YellowCitrine, MaterialType.QuartzRock, MaterialType.Plum};
        craftingCostsByTier[1] = new MaterialType[]{ MaterialType.QuartzRock, MaterialType.Plum};
        craftingCostsByTier[2] = new MaterialType[]{ MaterialType.QuartzRock, MaterialType.Plum};
        craftingCostsByTier[3] = new MaterialType[]{ MaterialType.QuartzRock, MaterialType.Plum};
        craftingCostsByTier[4] = new MaterialType[]{ MaterialType.QuartzRock, MaterialType.Plum};
        SetCraftingCostsAccordingToTier( craftingCostsByTier );
        RelatedOngoingConditionType = OngoingConditionType.AirShield;
        ShouldSkipEntitysAttackStrength = true;
        Cooldowns = new AbilityTypeCooldownEntry[]{ AbilityTypeCooldownEntry.Create( CooldownType.DefensiveSpell, .375f ) };
        SoundEffectOnUse = "FireHiss";
        isLargeIconUsed = true;
        CanBeTriggeredByKeyBinds = new List<KeyBind>{ KeyBind.Ingame_UseShield};
        break;
      case AbilityType.GlyphTransplantScroll:
        MultiplayerModelType = AbilityMultiplayerModelType.MustBeRequestedByClientProcessOnServerPlaybackOnClients;
        // The controlling entity ID may change, and macrogame consequences force all-client
        // processing in the checks below.
        CanResultInLocalPlayerAccountControllingEntityHavingDifferentID = true;
        CanHaveMacrogameConsequences = true;
        // Traced through the checks: the macrogame flag makes MustBeProcessedByAllClients true,
        // and MustBeRequestedByClient... is one of the three accepted models, so no assertion
        // fires. As a supply item it targets 2 high-priority and 10 low-priority copies.
        BaseManaCost = 200;
        Cooldowns = new AbilityTypeCooldownEntry[]{ AbilityTypeCooldownEntry.Create( CooldownType.LogisticalSpell, 2f ) };
        SoundEffectOnUse = "SummonLargeAnimal";
        isLargeIconUsed = true;
        IsUsedToTargetTalkingToNPC = true;
        IsConsideredASupplyItem = true;
        NumberOfHighPrioritySupplyItemsToHave = 2;
        NumberOfLowPrioritySupplyItemsToHave = 10;
        break;
      // Mana starts at 120 and falls with tier. It is triggered by Ingame_UseFlashOfLight, which
      // is merged into the shared key bind list at the end.
      case AbilityType.FlashOfLight:
        MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients;
        BaseManaCost = 120;
        ManaCostTierType = TieredStatType.Mana_DecreasesWithTier;
        craftingCostsByTier = new MaterialType[5][];
        craftingCostsByTier[0] = new MaterialType[]{ MaterialType.WhiteOpal, MaterialType.Coral };
        craftingCostsByTier[1] = new MaterialType[]{ MaterialType.Coral };
        craftingCostsByTier[2] = new MaterialType[]{ MaterialType.Coral };
        craftingCostsByTier[3] = new MaterialType[]{ MaterialType.Coral };
        craftingCostsByTier[4] = new MaterialType[]{ MaterialType.Coral };
        SetCraftingCostsAccordingToTier( craftingCostsByTier );
        Cooldowns = new AbilityTypeCooldownEntry[]{ AbilityTypeCooldownEntry.Create( CooldownType.LogisticalSpell, 2.25f ) };
        SoundEffectOnUse = "FlashOfLightSpell";
        Element = MagicElement.WhiteLight;
        SoftOutlineStance = ActorImageStance.Magic;
        isLargeIconUsed = true;
        CanBeTriggeredByKeyBinds = new List<KeyBind>{ KeyBind.Ingame_UseFlashOfLight };
        break;
      case AbilityType.Sunrise:
      case AbilityType.Nightfall:
        MultiplayerModelType = AbilityMultiplayerModelType.MayBeRequestedByClientOrServerProcessOnServerPlaybackOnClients;
        // The server-processed model chosen above satisfies the all-client check after the switch.
        MustBeProcessedByAllClients = true;
        MustBeUntargeted = true;
        BaseManaCost = 480;
        Cooldowns = new AbilityTypeCooldownEntry[]{ AbilityTypeCooldownEntry.Create( CooldownType.LogisticalSpell, 7.5f ) };
        Element = MagicElement.WhiteLight;
        SoftOutlineStance = ActorImageStance.Magic;
        isLargeIconUsed = true;
        // Only the sound and the crafting gems differ between the two; both cost 480 mana and
        // share a 7.5-second logistical cooldown.
        switch( BaseType ) {
          case AbilityType.Sunrise:
            SoundEffectOnUse = "Sunrise";
            SetCraftingCostsForSingleTier( new MaterialType[]{ MaterialType.WhiteOpal, MaterialType.Sunstone, MaterialType.Sunstone, MaterialType.Sunstone, MaterialType.Sunstone, MaterialType.Sunstone } );
            break;
          case AbilityType.Nightfall:
            SoundEffectOnUse = "Nightfall";
            SetCraftingCostsForSingleTier( new MaterialType[]{ MaterialType.WhiteOpal, MaterialType.Moonstone, MaterialType.Moonstone, MaterialType.Moonstone, MaterialType.Moonstone, MaterialType.Moonstone } );
            break;
        }
        break;
      // Requested only by the server, with no lookups. It skips the user's attack strength and
      // spawns the Heal pattern.
      case AbilityType.RegenOneTenthPerSecondPulse:
        MultiplayerModelType = AbilityMultiplayerModelType.MustBeRequestedByServerProcessOnServerPlaybackOnClients;
        hasAutoPopulatedDisplayName = false;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        ShouldSkipEntitysAttackStrength = true;
        Cooldowns = EmptyCooldownSet;
        AddNonSimEffectSpawningProfileListsFromParticlePattern( ParticlePattern.Heal );
        break;
      case AbilityType.GreenAmoebaAbsorbIntoGiantGreenAmoeba:
        MultiplayerModelType = AbilityMultiplayerModelType.MustBeRequestedByServerProcessOnServerPlaybackOnClients;
        DoesNotRequireTargetingPermissionNetworkingPurposes = true;
        hasAutoPopulatedDisplayName = false;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        Cooldowns = EmptyCooldownSet;
        // Cooldowns are bypassed entirely for this absorb, in addition to the empty set.
        ExplcitlyDoesNotCheckCooldowns = true;
        SelfDestructsUserImmediately = true;
        AddNonSimEffectSpawningProfileListsFromParticlePattern( ParticlePattern.Heal );//yeah, this could be "consume" but we are trying to streamline as much as possible
        break;
      // Keeps the name lookup but skips the description and icons.
      case AbilityType.SpawnEntityOutside:
        MultiplayerModelType = AbilityMultiplayerModelType.MustBeRequestedByServerProcessOnServerPlaybackOnClients;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        Cooldowns = EmptyCooldownSet;
        break;
      // Server-requested spawning with no lookups and no cooldown entries.
      case AbilityType.DoChunkMonsterSpawning:
      case AbilityType.SpawnMonstersAtPoint:
        MultiplayerModelType = AbilityMultiplayerModelType.MustBeRequestedByServerProcessOnServerPlaybackOnClients;
        hasAutoPopulatedDisplayName = false;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        Cooldowns = EmptyCooldownSet;
        break;
      // Same setup as the chunk spawning types above.
      case AbilityType.SpawnMagmaBlobOutsideIfNotInSwitchRoom:
      case AbilityType.UrbanPredatorSpawnExhaust:
        MultiplayerModelType = AbilityMultiplayerModelType.MustBeRequestedByServerProcessOnServerPlaybackOnClients;
        hasAutoPopulatedDisplayName = false;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        Cooldowns = EmptyCooldownSet;
        break;
      // Preprocessed with no BaseAttack, so its resend clamp depends on CanBeCrafted alone. The
      // name is still looked up.
      case AbilityType.StopUsingOngoingCondition:
        MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        Cooldowns = EmptyCooldownSet;
        break;
      // BaseAttack 1 on the preprocess model cuts its resend window to .1.
      case AbilityType.FireDamageOverTimePulse:
        MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        Cooldowns = EmptyCooldownSet;
        BaseAttack = 1;
        break;
      // Preprocessed with the name lookup kept and no cooldown entries.
      case AbilityType.TriggerExplorationOfPointOfInterest:
        MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        Cooldowns = EmptyCooldownSet;
        break;
      // Preprocessed on the client; no lookups.
      case AbilityType.RemoveJustEnteredChunkInvincibilityFromPlayerEntity:
        MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients;
        hasAutoPopulatedDisplayName = false;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        Cooldowns = EmptyCooldownSet;
        break;
      // The server-requested counterpart of the player version above.
      case AbilityType.RemoveInvincibilityFromNonPlayerEntity:
        MultiplayerModelType = AbilityMultiplayerModelType.MustBeRequestedByServerProcessOnServerPlaybackOnClients;
        hasAutoPopulatedDisplayName = false;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        Cooldowns = EmptyCooldownSet;
        break;
      // Preprocessed; the name is looked up but not the description or icons.
      case AbilityType.UntransformPlayer:
        MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        Cooldowns = EmptyCooldownSet;
        break;
      #endregion
      
      #region Monster Attacks
      case AbilityType.DefaultMonsterMeleeAttack:
      case AbilityType.ClingingFetorSuicidalMeleeAttack:
      case AbilityType.DraconiteMeleeAttack:
      case AbilityType.RaptorMeleeAttack:
      case AbilityType.MinorLivingFireSuicidalMeleeAttack:
      case AbilityType.RhinoMeleeAttack:
      case AbilityType.SkelebotMeleeAttackWithoutKnockback:
      case AbilityType.SkelebotMeleeAttackWithKnockback:
      case AbilityType.BatMeleeAttack:
      case AbilityType.FireBatMeleeAttack:
      case AbilityType.IceBatMeleeAttack:
      case AbilityType.VengefulGhostMeleeAttack:
      case AbilityType.VampireBatMeleeAttack:
      case AbilityType.DragonBreathMeleeAttack:
      case AbilityType.GiantSkelebotMeleeAttack:
      case AbilityType.EagleMeleeAttack:
      case AbilityType.ButterflyMeleeAttack:
      case AbilityType.ClawMeleeAttack:
      case AbilityType.TinyFairyMeleeAttackSelfDestruct:
      case AbilityType.FairyMeleeAttack:
      case AbilityType.SummonedTornadoMelee:
      case AbilityType.GoldBoomerangMeleeAttackHit:
      case AbilityType.BlueSilentMeleeAttackHit:
      case AbilityType.GreenSilentMeleeAttackHit:
      case AbilityType.RedSilentMeleeAttackHit:
      case AbilityType.WhiteSilentMeleeAttackHit:
      case AbilityType.PurpleSilentMeleeAttackHit:
      case AbilityType.YellowSilentMeleeAttackHit:
      case AbilityType.BlueSilentMeleeAttackHitWithKnockback:
      case AbilityType.GreenSilentMeleeAttackHitWithKnockback:
      case AbilityType.RedSilentMeleeAttackHitWithKnockback:
      case AbilityType.WhiteSilentMeleeAttackHitWithKnockback:
      case AbilityType.PurpleSilentMeleeAttackHitWithKnockback:
      case AbilityType.YellowSilentMeleeAttackHitWithKnockback:
        // Monster melee hits can be preprocessed on either client or server. All of them deal a
        // BaseAttack of 1 and use the basic hit particles.
        MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientOrServerPlaybackOnServerAndRemoteClients;
        IsMonsterMeleeAttackForNetworkingPurposes = true;
        hasAutoPopulatedDisplayName = false;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        Cooldowns = EmptyCooldownSet;
        BaseAttack = 1f;
        AddNonSimEffectSpawningProfileListsFromParticlePattern( ParticlePattern.BasicHit );
        SoftOutlineStance = ActorImageStance.Hit;
        // Variants without an inner case, such as DefaultMonsterMeleeAttack, keep no sound and
        // Element None. Nothing in this constructor separates the knockback variants of the silent
        // hits from the plain ones.
        switch( BaseType ) {
          case AbilityType.RhinoMeleeAttack:
            SoundEffectOnUse = "RhinoAttack";
            break;
          case AbilityType.RaptorMeleeAttack:
            SoundEffectOnUse = "Raptor";
            break;
          case AbilityType.DraconiteMeleeAttack:
            SoundEffectOnUse = "RaptorHit";
            break;
          case AbilityType.SkelebotMeleeAttackWithoutKnockback:
          case AbilityType.SkelebotMeleeAttackWithKnockback:
            SoundEffectOnUse = "SkelebotPhysicalAttack";
            break;
          case AbilityType.GiantSkelebotMeleeAttack:
            SoundEffectOnUse = "SkelebotPhysicalAttack";
            // The giant variant pushes much harder than the default rates of 2400 and 4800, but
            // with half the height offset.
            BaseKnockbackRate = 7000;
            SpellKnockbackRate = 9000;
            KnockbackHeightOffsetMultiplier = .5f;
            break;
          // Uses the giant skelebot's push rates, but doubles the height offset instead of halving
          // it, and sets no sound.
          case AbilityType.SummonedTornadoMelee:
            BaseKnockbackRate = 7000;
            SpellKnockbackRate = 9000;
            KnockbackHeightOffsetMultiplier = 2;
            Element = MagicElement.YellowAir;
            break;
          case AbilityType.BatMeleeAttack:
          case AbilityType.VampireBatMeleeAttack:
            SoundEffectOnUse = "BatAttack";
            break;
          case AbilityType.ButterflyMeleeAttack:
            SoundEffectOnUse = "ButterflyHit";
            break;
          // The suicidal variants destroy their user once the spawning profiles finish, not at
          // once.
          case AbilityType.ClingingFetorSuicidalMeleeAttack:
            SoundEffectOnUse = "ClingingFetorHit";
            Element = MagicElement.PurpleEntropy;
            SelfDestructsUserNonImmediately = true;
            break;
          case AbilityType.FireBatMeleeAttack:
            SoundEffectOnUse = "PlayerOnFire";
            Element = MagicElement.RedFire;
            break;
          case AbilityType.IceBatMeleeAttack:
            SoundEffectOnUse = "PlayerGetsIced";
            break;
          case AbilityType.VengefulGhostMeleeAttack:
            SoundEffectOnUse = "GhostAttack";
            Element = MagicElement.PurpleEntropy;
            break;
          case AbilityType.DragonBreathMeleeAttack:
            SoundEffectOnUse = "DragonBreath2";
            Element = MagicElement.RedFire;
            break;
          case AbilityType.MinorLivingFireSuicidalMeleeAttack:
            SoundEffectOnUse = "DragonBreath2";
            Element = MagicElement.RedFire;
            SelfDestructsUserNonImmediately = true;
            break;
          case AbilityType.EagleMeleeAttack:
            SoundEffectOnUse = "EagleCry";
            break;
          case AbilityType.ClawMeleeAttack:
            SoundEffectOnUse = "ClawAttack";
            break;
          case AbilityType.TinyFairyMeleeAttackSelfDestruct:
            SoundEffectOnUse = "FairyAttack";
            SelfDestructsUserNonImmediately = true;
            break;
          case AbilityType.FairyMeleeAttack:
            SoundEffectOnUse = "FairyAttack";
            break;
          case AbilityType.GoldBoomerangMeleeAttackHit:
            Element = MagicElement.YellowAir;
            SoundEffectOnUse = "BoomerangHit";
            break;
            
          // The silent hits only set an element, so they keep no sound.
          case AbilityType.BlueSilentMeleeAttackHit:
          case AbilityType.BlueSilentMeleeAttackHitWithKnockback:
            Element = MagicElement.BlueWater;
            break;
          case AbilityType.GreenSilentMeleeAttackHit:
          case AbilityType.GreenSilentMeleeAttackHitWithKnockback:
            Element = MagicElement.GreenEarth;
            break;
          case AbilityType.RedSilentMeleeAttackHit:
          case AbilityType.RedSilentMeleeAttackHitWithKnockback:
            Element = MagicElement.RedFire;
            break;
          case AbilityType.WhiteSilentMeleeAttackHit:
          case AbilityType.WhiteSilentMeleeAttackHitWithKnockback:
            Element = MagicElement.WhiteLight;
            break;
          case AbilityType.PurpleSilentMeleeAttackHit:
          case AbilityType.PurpleSilentMeleeAttackHitWithKnockback:
            Element = MagicElement.PurpleEntropy;
            break;
          case AbilityType.YellowSilentMeleeAttackHit:
          case AbilityType.YellowSilentMeleeAttackHitWithKnockback:
            Element = MagicElement.YellowAir;
            break;
        }
        break;
      // Preprocessed on the client even though it counts as a monster melee hit for networking.
      // BaseAttack 2.7 cuts its resend window to .1, and its only cooldown is a .33-second
      // HitByEnvironmentAbility entry.
      case AbilityType.StingingNettleTouch:
        MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients;
        IsMonsterMeleeAttackForNetworkingPurposes = true;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        Cooldowns = new AbilityTypeCooldownEntry[]{ AbilityTypeCooldownEntry.Create( CooldownType.HitByEnvironmentAbility, .33f ) };
        BaseAttack = 2.7f;
        AddNonSimEffectSpawningProfileListsFromParticlePattern( ParticlePattern.BasicHit );
        SoundEffectOnUse = "PlantStab2";
        break;
      // Client-requested and server-processed, so its very large BaseAttack does not trigger the
      // resend clamp.
      case AbilityType.DebugDestroy:
        MultiplayerModelType = AbilityMultiplayerModelType.MustBeRequestedByClientProcessOnServerPlaybackOnClients;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        Cooldowns = EmptyCooldownSet;
        BaseAttack = 999999;
        break;
          
          
      
      //for ranged monster attacks 
      case AbilityType.FlamePulse:
      case AbilityType.LightningCloudAttack:
      case AbilityType.MajorLivingFire:
      case AbilityType.SpewMiasmaBlob:
      case AbilityType.AllyMinionFireShot:
      case AbilityType.WaterCrossAttack:
      case AbilityType.WaveFanAttack:
      case AbilityType.NPCSniperShot:
      case AbilityType.MonsterCircleOfFire:
      case AbilityType.DragonBreath:
      case AbilityType.FireCrossAttack:
      case AbilityType.FireFanAttack:
      case AbilityType.TinyGreenFairySwarm:
      case AbilityType.TinyRedFairySwarm:
      case AbilityType.MinorLivingFire:
      case AbilityType.WaterDrillAttack:
      case AbilityType.MonsterMeteorShower:
      case AbilityType.SpawnIcePirateShot:
      case AbilityType.SmallFireballShrapnel:
      case AbilityType.UrbanPredatorFireGuidedMissile:
      case AbilityType.FirePlasmaBoltFanAttack:
      case AbilityType.UrbanCrawlerFireMainCannon:
      case AbilityType.UrbanCrawlerFlakTurretFireCanister:
      case AbilityType.UrbanCrawlerFlakTurretFireShrapnel:
      case AbilityType.UrbanCrawlerFlakCanisterSpawnShrapnel:
      case AbilityType.UrbanPredatorTopMissileBaySalvo:
      case AbilityType.GiantFireballShrapnel:
      case AbilityType.FireStormySineAttack:
      case AbilityType.GiantGreenAmoebaFireShrapnel:
      case AbilityType.GiantGreenAmoebaFireCanisters:
      case AbilityType.GiantGreenAmoebaShotCanisterSpawnShrapnel:
      case AbilityType.GreenAmoebaFireSingleShrapnel:
      case AbilityType.GiantGreenAmoebaSpawnGreenAmoebas:
      case AbilityType.FireLuminanceSineAttack:
      case AbilityType.FireMiasmaMissile:
      case AbilityType.SmallMiasmaShrapnel:
      case AbilityType.AllyMinionAirShot:
      case AbilityType.SpawnBlueWhaleSpawnSwarm:
      case AbilityType.SpawnBlackWhaleSpawnSwarm:
      case AbilityType.SpawnMeteorStormShot:
      case AbilityType.CreateFlareShrapnel:
      case AbilityType.AntiAirRoboticTowerFireGuidedMissile:
      case AbilityType.WaterSpinAttack:
      case AbilityType.FastWaterSpinAttack:
      case AbilityType.InsanityBurstCanisterSpawnShrapnel:
      case AbilityType.InsanityBurst:
        // The server-requested model means the resend clamp skips every ranged monster attack,
        // even with BaseAttack 1. A label added here without an inner case keeps the 1.5 delay,
        // Element None and no related entity.
        MultiplayerModelType = AbilityMultiplayerModelType.MustBeRequestedByServerProcessOnServerPlaybackOnClients;
        DoesNotRequireTargetingPermissionNetworkingPurposes = true;
        hasAutoPopulatedDisplayName = false;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        SoftOutlineStance = ActorImageStance.Magic;
        // Each ranged attack sets this delay, and it becomes the attack's only cooldown at the end
        // of this case. Cases that do not set it keep 1.5 seconds.
        float delay = 1.5f;
        // No inner case below changes this, so every ranged monster attack deals a BaseAttack of
        // 1.
        BaseAttack = 1f;
        switch( BaseType ) {
          #region basic attacks
          // The basic shots below differ only in sound, delay, telegraph time, element and spawned
          // entity.
          case AbilityType.NPCSniperShot:
            SoundEffectOnUse = "SkelebotSniperShot";
            delay =  1.5f;
            TelegraphingTime = 0f;
            Element = MagicElement.WhiteLight;
            RelatedGameEntityType = GameEntityType.NPCSniperShot;
            break;
          case AbilityType.AllyMinionAirShot:
            SoundEffectOnUse = "SkelebotSniperShot";
            delay =  1.5f;
            TelegraphingTime = 0f;
            Element = MagicElement.YellowAir;
            RelatedGameEntityType = GameEntityType.AllyMinionAirShot;
            break;
          case AbilityType.AllyMinionFireShot:
            SoundEffectOnUse = "SkelebotSniperShot";
            delay =  1.5f;
            TelegraphingTime = 0f;
            Element = MagicElement.RedFire;
            RelatedGameEntityType = GameEntityType.AllyMinionFireShot;
            break;
          case AbilityType.FlamePulse:
            SoundEffectOnUse = "SkelebotSniperShot";
            delay =  1f;
            TelegraphingTime = .5f;
            Element = MagicElement.RedFire;
            RelatedGameEntityType = GameEntityType.FlamePulse;
            break;
          case AbilityType.FireStormySineAttack:
            SoundEffectOnUse = "SkelebotSniperShot";
            delay =  1f;
            TelegraphingTime = .5f;
            Element = MagicElement.YellowAir;
            RelatedGameEntityType = GameEntityType.StormySineAttack;
            break;
          case AbilityType.FireLuminanceSineAttack:
            SoundEffectOnUse = "SkelebotSniperShot";
            delay =  1f;
            TelegraphingTime = .5f;
            Element = MagicElement.WhiteLight;
            RelatedGameEntityType = GameEntityType.LuminanceSineAttack;
            break;
          case AbilityType.SpewMiasmaBlob:
            SoundEffectOnUse = "";
            delay =  1f;
            TelegraphingTime = 0f;
            Element = MagicElement.PurpleEntropy;
            RelatedGameEntityType = GameEntityType.MiasmaBlob;
            break;
          // A 10-second delay becomes a 10-second cooldown, after a 2-second telegraph.
          case AbilityType.UrbanPredatorFireGuidedMissile:
            SoundEffectOnUse = "UrbanCrawlerCannon";
            delay = 10;
            TelegraphingTime = 2f;
            Element = MagicElement.RedFire;
            // Jammed prevents these guided shots from firing.
            PreventedByConditionTypes = new List<OngoingConditionType>{ OngoingConditionType.Jammed };
            RelatedGameEntityType = GameEntityType.UrbanPredatorMissile;
            break;
          case AbilityType.UrbanPredatorTopMissileBaySalvo:
            SoundEffectOnUse = "UrbanCrawlerCannon2";
            delay = 40;
            TelegraphingTime = 2f;
            Element = MagicElement.RedFire;
            PreventedByConditionTypes = new List<OngoingConditionType>{ OngoingConditionType.Jammed };
            RelatedGameEntityType = GameEntityType.UrbanPredatorMissile;
            break;
          case AbilityType.FireMiasmaMissile:
            SoundEffectOnUse = "MiasmaBlast";
            delay = 1.9f;
            TelegraphingTime = 0f;
            Element = MagicElement.PurpleEntropy;
            PreventedByConditionTypes = new List<OngoingConditionType>{ OngoingConditionType.Jammed };
            RelatedGameEntityType = GameEntityType.MiasmaMissile;
            break;
          case AbilityType.UrbanCrawlerFireMainCannon:
            SoundEffectOnUse = "UrbanCrawlerCannon";
            delay = 2.4f;
            TelegraphingTime = 0f;
            Element = MagicElement.BlueWater;
            RelatedGameEntityType = GameEntityType.UrbanCrawlerMainCannonShot;
            break;
          case AbilityType.UrbanCrawlerFlakTurretFireCanister:
            SoundEffectOnUse = "SkelebotSniperShot";
            delay = 1.9f;
            TelegraphingTime = 0f;
            Element = MagicElement.RedFire;
            PreventedByConditionTypes = new List<OngoingConditionType>{ OngoingConditionType.Jammed };
            RelatedGameEntityType = GameEntityType.UrbanCrawlerFlakCanister;
            break;
          case AbilityType.UrbanCrawlerFlakTurretFireShrapnel:
            SoundEffectOnUse = "UrbanCrawlerCannon2";
            delay = 1.9f;
            TelegraphingTime = 0f;
            Element = MagicElement.RedFire;
            PreventedByConditionTypes = new List<OngoingConditionType>{ OngoingConditionType.Jammed };
            RelatedGameEntityType = GameEntityType.UrbanCrawlerFlakShrapnel;
            break;
          case AbilityType.GiantGreenAmoebaFireCanisters:
            SoundEffectOnUse = "SkelebotSniperShot";
            delay = 4.8f;
            TelegraphingTime = 0f;
            Element = MagicElement.GreenEarth;
            PreventedByConditionTypes = new List<OngoingConditionType>{ OngoingConditionType.Jammed };
            RelatedGameEntityType = GameEntityType.GiantGreenAmoebaShotCanister;
            break;
          case AbilityType.GiantGreenAmoebaFireShrapnel:
            SoundEffectOnUse = "SkelebotSniperShot";
            delay = 1.9f;
            TelegraphingTime = 0f;
            Element = MagicElement.GreenEarth;
            PreventedByConditionTypes = new List<OngoingConditionType>{ OngoingConditionType.Jammed };
            RelatedGameEntityType = GameEntityType.GiantGreenAmoebaShotShrapnel;
            break;
          case AbilityType.GreenAmoebaFireSingleShrapnel:
            SoundEffectOnUse = "SkelebotSniperShot";
            delay = 1.9f;
            TelegraphingTime = 0f;
            Element = MagicElement.GreenEarth;
            PreventedByConditionTypes = new List<OngoingConditionType>{ OngoingConditionType.Jammed };
            RelatedGameEntityType = GameEntityType.GiantGreenAmoebaShotShrapnel;
            break;
          case AbilityType.LightningCloudAttack:
            SoundEffectOnUse = "EnergySpell";
            delay = 1.5f;
            TelegraphingTime = .3f;
            Element = MagicElement.WhiteLight;
            RelatedGameEntityType = GameEntityType.LightningCloudAttack;
            break;
          case AbilityType.WaterDrillAttack:
            SoundEffectOnUse = "TidalPulseHit";
            delay = 2;
            TelegraphingTime = .3f;
            Element = MagicElement.BlueWater;
            RelatedGameEntityType = GameEntityType.WaterDrillAttack;
            break;
          case AbilityType.FirePlasmaBoltFanAttack:
            SoundEffectOnUse = "Electric3";
            delay = 3f;
            TelegraphingTime = 1f;
            Element = MagicElement.WhiteLight;
            RelatedGameEntityType = GameEntityType.PlasmaBoltFanAttack;
            break;
          case AbilityType.WaterCrossAttack:
            SoundEffectOnUse = "TidalPulseHit";
            delay = 2f;
            TelegraphingTime = .5f;
            Element = MagicElement.BlueWater;
            RelatedGameEntityType = GameEntityType.WaterCrossAttack;
            break;
          case AbilityType.WaveFanAttack:
            SoundEffectOnUse = "TidalPulseHit";
            delay = 2f;
            TelegraphingTime = .5f;
            Element = MagicElement.BlueWater;
            RelatedGameEntityType = GameEntityType.WaveFanAttack;
            break;
          case AbilityType.FireCrossAttack:
            SoundEffectOnUse = "Fireball";
            delay = 1.5f;
            TelegraphingTime = .5f;
            Element = MagicElement.RedFire;
            RelatedGameEntityType = GameEntityType.FireCrossAttack;
            break;
          case AbilityType.FireFanAttack:
            SoundEffectOnUse = "Fireball";
            delay = 1f;
            TelegraphingTime = .3f;
            Element = MagicElement.RedFire;
            RelatedGameEntityType = GameEntityType.FireFanAttack;
            break;
          case AbilityType.GiantGreenAmoebaSpawnGreenAmoebas:
            SoundEffectOnUse = "Fireball";
            // Zero delay, and cooldowns are explicitly skipped, so spawning is limited only by the
            // calling code.
            delay = 0f;
            ExplcitlyDoesNotCheckCooldowns = true;
            TelegraphingTime = 0f;
            Element = MagicElement.GreenEarth;
            RelatedGameEntityType = GameEntityType.GreenAmoeba;
            break;
          case AbilityType.MonsterCircleOfFire:
            SoundEffectOnUse = "CircleOfFire";
            delay = 4;
            // Only attacks at a range of 300, give or take 10.
            OnlyAttacksIfRangeIs = 300;
            OnlyAttacksIfRangeIs_AllowedDeviance = 10;
            TelegraphingTime = .3f;
            Element = MagicElement.YellowAir;
            RelatedGameEntityType = GameEntityType.MonsterExplosiveBurst;
            break;
          case AbilityType.MonsterMeteorShower:
            SoundEffectOnUse = "LaunchMeteor";
            delay = 10;
            TelegraphingTime = 1f;
            OnlyAttacksIfRangeIs = 150;
            OnlyAttacksIfRangeIs_AllowedDeviance = 150;
            Element = MagicElement.RedFire;
            RelatedGameEntityType = GameEntityType.MonsterMeteor;
            break;
          // At 20 seconds, the longest delay here after the missile salvo.
          case AbilityType.DragonBreath:
            SoundEffectOnUse = "DragonBreath";
            delay = 20;
            TelegraphingTime = 1f;
            Element = MagicElement.YellowAir;
            RelatedGameEntityType = GameEntityType.DragonBreath;
            break;
          case AbilityType.MinorLivingFire:
            SoundEffectOnUse = "DragonBreath";
            delay = 1f;
            TelegraphingTime = 0f;
            Element = MagicElement.RedFire;
            RelatedGameEntityType = GameEntityType.MinorLivingFire;
            break;
          case AbilityType.MajorLivingFire:
            SoundEffectOnUse = "DragonBreath";
            delay = 18;
            TelegraphingTime = 1f;
            Element = MagicElement.RedFire;
            RelatedGameEntityType = GameEntityType.MajorLivingFire;
            break;
          case AbilityType.TinyGreenFairySwarm:
            SoundEffectOnUse = "FairyAttack2";
            delay = 7;
            TelegraphingTime = 1f;
            Element = MagicElement.GreenEarth;
            RelatedGameEntityType = GameEntityType.GreenFairyTiny;
            break;
          case AbilityType.TinyRedFairySwarm:
            SoundEffectOnUse = "FairyAttack2";
            delay = 7;
            TelegraphingTime = 1f;
            Element = MagicElement.RedFire;
            RelatedGameEntityType = GameEntityType.RedFairyTiny;
            break;
          case AbilityType.SpawnBlueWhaleSpawnSwarm:
            SoundEffectOnUse = "TidalPulseHit";
            delay = 7;
            TelegraphingTime = 1f;
            Element = MagicElement.BlueWater;
            RelatedGameEntityType = GameEntityType.WhaleBlueSpawn;
            break;
          case AbilityType.SpawnBlackWhaleSpawnSwarm:
            SoundEffectOnUse = "TidalPulseHit";
            delay = 7;
            TelegraphingTime = 1f;
            Element = MagicElement.BlueWater;
            RelatedGameEntityType = GameEntityType.WhaleBlackSpawn;
            break;
          case AbilityType.SpawnIcePirateShot:
            SoundEffectOnUse = "LaunchMeteor";
            delay = 1;
            TelegraphingTime = 1f;
            Element = MagicElement.BlueWater;
            RelatedGameEntityType = GameEntityType.IcePirateShot;
            break;
          // Aims at the nearest supply depot crate and counts toward the mission's environmental
          // shots.
          case AbilityType.SpawnMeteorStormShot:
            SoundEffectOnUse = "LaunchMeteor";
            delay = 1;
            TelegraphingTime = 1f;
            Element = MagicElement.RedFire;
            RelatedGameEntityType = GameEntityType.MeteorStormShot;
            AutoTargetsGameEntityType = GameEntityType.SupplyDepotMissionCrate;
            ContributesToMissionEnvironmentalShotsFiredCounter = true;
            break;
          
          
          case AbilityType.SmallFireballShrapnel:
            SoundEffectOnUse = "Fireball";
            delay = 1;
            TelegraphingTime = 0f;
            Element = MagicElement.RedFire;
            RelatedGameEntityType = GameEntityType.SmallFireballShrapnel;
            break;
          case AbilityType.SmallMiasmaShrapnel:
            SoundEffectOnUse = "MiasmaBlast";
            delay = 1;
            TelegraphingTime = 0f;
            Element = MagicElement.PurpleEntropy;
            RelatedGameEntityType = GameEntityType.SmallMiasmaShrapnel;
            break;
          case AbilityType.GiantFireballShrapnel:
            SoundEffectOnUse = "Fireball";
            delay = 1;
            TelegraphingTime = 0f;
            Element = MagicElement.RedFire;
            RelatedGameEntityType = GameEntityType.GiantFireballShrapnel;
            break;
          case AbilityType.UrbanCrawlerFlakCanisterSpawnShrapnel:
            SoundEffectOnUse = "Fireball";
            delay = 1;
            TelegraphingTime = 0f;
            Element = MagicElement.RedFire;
            RelatedGameEntityType = GameEntityType.UrbanCrawlerFlakShrapnel;
            break;
          case AbilityType.GiantGreenAmoebaShotCanisterSpawnShrapnel:
            SoundEffectOnUse = "Fireball";
            delay = 1;
            TelegraphingTime = 0f;
            Element = MagicElement.GreenEarth;
            RelatedGameEntityType = GameEntityType.GiantGreenAmoebaShotShrapnel;
            break;
          case AbilityType.CreateFlareShrapnel:
            SoundEffectOnUse = "Fireball";
            delay = 1f;
            TelegraphingTime = 0f;
            Element = MagicElement.RedFire;
            RelatedGameEntityType = GameEntityType.FlareShrapnel;
            break;
          case AbilityType.AntiAirRoboticTowerFireGuidedMissile:
            SoundEffectOnUse = "SmallExplosion";
            delay = 2f;
            TelegraphingTime = 0f;
            Element = MagicElement.RedFire;
            PreventedByConditionTypes = new List<OngoingConditionType>{ OngoingConditionType.Jammed };
            RelatedGameEntityType = GameEntityType.AntiAirMissile;
            break;
          case AbilityType.WaterSpinAttack:
            SoundEffectOnUse = "";
            delay = 2f;
            TelegraphingTime = 0f;
            Element = MagicElement.BlueWater;
            RelatedGameEntityType = GameEntityType.WaterSpinAttack;
            break;
          case AbilityType.FastWaterSpinAttack:
            SoundEffectOnUse = "";
            delay = 1.5f;
            TelegraphingTime = 0f;
            Element = MagicElement.BlueWater;
            RelatedGameEntityType = GameEntityType.FastWaterSpinAttack;
            break;
          #endregion
          
          #region new spawns for insanity system
          // A 4.8-second delay with a 2-second telegraph; Jammed prevents it.
          case AbilityType.InsanityBurst:
            SoundEffectOnUse = "SkelebotSniperShot";
            delay = 4.8f;
            TelegraphingTime = 2f;
            Element = MagicElement.PurpleEntropy;
            PreventedByConditionTypes = new List<OngoingConditionType>{ OngoingConditionType.Jammed };
            RelatedGameEntityType = GameEntityType.InsanityBurstCanister;
            break;
          // A 5-second delay and a 2-second telegraph, with no Jammed restriction.
          case AbilityType.InsanityBurstCanisterSpawnShrapnel:
            SoundEffectOnUse = "Fireball";
            delay = 5;
            TelegraphingTime = 2f;
            Element = MagicElement.PurpleEntropy;
            RelatedGameEntityType = GameEntityType.InsanityBurstShrapnel;
            break;
          #endregion
        }
        // Every ranged monster attack gets one logistical cooldown equal to its delay. For
        // example, UrbanPredatorTopMissileBaySalvo gets 40 seconds.
        Cooldowns = new AbilityTypeCooldownEntry[]{ AbilityTypeCooldownEntry.Create( CooldownType.LogisticalSpell, delay ) };//***NOT TOO NETWORK RISKY; IS CONTROLLED BY THE HANDLING ABILITY, UNLESS IT'S an attack from a player who already has the CooldownType.OffensiveLongRangeSpell, which will likely override it the majority of the time***//
        break;
      // Preprocessed with BaseAttack 1, so its window drops to .1. The trap destroys itself once
      // its spawning profiles finish.
      case AbilityType.BearTrapSnap:
        MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        SoundEffectOnUse = "BearTrap";
        Cooldowns = EmptyCooldownSet;
        BaseAttack = 1f;
        AddNonSimEffectSpawningProfileListsFromParticlePattern( ParticlePattern.BasicHit );
        SelfDestructsUserNonImmediately = true;
        break;
      
      
      
      
      
      #region Explosions associated with attacks
      //explosions associated with said attacks
      case AbilityType.CleftSmogletExplosion:
      case AbilityType.ShrinkHit:
      case AbilityType.FireballExplosion:
      case AbilityType.BlueSilentExplosionAttackHit:
      case AbilityType.EnergyOrbExplode:
      case AbilityType.BallLightningExplosion:
      case AbilityType.SeizeHit:
      case AbilityType.ForestRageExplosion:
      case AbilityType.BlueSilentExplosionAttackHitWithKnockback:
      case AbilityType.GreenSilentExplosionAttackHit:
      case AbilityType.GreenSilentExplosionAttackHitWithKnockback:
      case AbilityType.RedSilentExplosionAttackHit:
      case AbilityType.RedSilentExplosionAttackHitWithKnockback:
      case AbilityType.WhiteSilentExplosionAttackHit:
      case AbilityType.WhiteSilentExplosionAttackHitWithKnockback:
      case AbilityType.PurpleSilentExplosionAttackHit:
      case AbilityType.PurpleSilentExplosionAttackHitWithKnockback:
      case AbilityType.YellowSilentExplosionAttackHit:
      case AbilityType.YellowSilentExplosionAttackHitWithKnockback:
      case AbilityType.PlasmaBoltExplosion:
      case AbilityType.UrbanPredatorGuidedMissileHit:
      case AbilityType.UrbanCrawlerMainCannonShotHit:
      case AbilityType.UrbanCrawlerFlakShrapnelHit:
      case AbilityType.UrbanCrawlerFlakCanisterHit:
      case AbilityType.GiantGreenAmoebaShotCanisterHit:
      case AbilityType.GiantGreenAmoebaShotShrapnelHit:
      case AbilityType.MiasmaMissileHit:
      case AbilityType.AntiAirMissileHit:
      case AbilityType.InsanityBurstShrapnelHit:
      case AbilityType.InsanityBurstCanisterHit:
        // This group sets no model before the inner switch below. Every label must have an inner
        // case that sets one, or the NotSet check after the switch asserts and skips all lookups.
        hasAutoPopulatedDisplayName = false;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        Cooldowns = EmptyCooldownSet;
        BaseAttack = 1f;
        // Explosion hits destroy the projectile at once and shake nearby entities. Their model is
        // set per type in the switch below.
        SelfDestructsUserImmediately = true;
        ShouldTriggerNearbyShaking = true;
        switch( BaseType ) {
          case AbilityType.FireballExplosion:
            MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients;
            SoundEffectOnUse = "FireballExplode";
            Element = MagicElement.RedFire;
            break;
          case AbilityType.CleftSmogletExplosion:
            MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients;
            SoundEffectOnUse = "CleftSmogletHit";
            Element = MagicElement.PurpleEntropy;
            break;
          case AbilityType.UrbanCrawlerFlakShrapnelHit:
          case AbilityType.UrbanCrawlerFlakCanisterHit:
            MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientOrServerPlaybackOnServerAndRemoteClients;
            SoundEffectOnUse = "FireballExplode";
            Element = MagicElement.RedFire;
            break;
          case AbilityType.GiantGreenAmoebaShotCanisterHit:
          case AbilityType.GiantGreenAmoebaShotShrapnelHit:
            MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientOrServerPlaybackOnServerAndRemoteClients;
            SoundEffectOnUse = "ForestBlastHit";
            Element = MagicElement.GreenEarth;
            break;
          case AbilityType.UrbanCrawlerMainCannonShotHit:
            MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientOrServerPlaybackOnServerAndRemoteClients;
            SoundEffectOnUse = "ForestBlastHit";
            Element = MagicElement.GreenEarth;
            break;
          case AbilityType.ForestRageExplosion:
            MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients;
            SoundEffectOnUse = "ForestBlastHit";
            Element = MagicElement.GreenEarth;
            break;
          case AbilityType.BallLightningExplosion:
            MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients;
            SoundEffectOnUse = "BallLightningExplode";
            Element = MagicElement.YellowAir;
            break;
          case AbilityType.PlasmaBoltExplosion:
            MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients;
            SoundEffectOnUse = "BallLightningExplode";
            Element = MagicElement.WhiteLight;
            break;
          // The only explosion on a server-processed model, so its resend window stays .5 despite
          // BaseAttack 1.
          case AbilityType.ShrinkHit:
            MultiplayerModelType = AbilityMultiplayerModelType.MayBeRequestedByClientOrServerProcessOnServerPlaybackOnClients;
            SoundEffectOnUse = "ShrinkSpellHit";
            Element = MagicElement.PurpleEntropy;
            break;
          case AbilityType.SeizeHit:
            MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients;
            SoundEffectOnUse = "ShrinkSpellHit";
            Element = MagicElement.PurpleEntropy;
            break;
          // Treated as a monster melee hit for networking and may be preprocessed on either side.
          case AbilityType.MiasmaMissileHit:
            MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientOrServerPlaybackOnServerAndRemoteClients;
            IsMonsterMeleeAttackForNetworkingPurposes = true;
            SoundEffectOnUse = "MiasmaBlastHit";
            Element = MagicElement.PurpleEntropy;
            break;
          case AbilityType.EnergyOrbExplode:
            MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients;
            SoundEffectOnUse = "EnergySpellHit";
            Element = MagicElement.WhiteLight;
            break;
          case AbilityType.BlueSilentExplosionAttackHit:
          case AbilityType.BlueSilentExplosionAttackHitWithKnockback:
            MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientOrServerPlaybackOnServerAndRemoteClients;
            Element = MagicElement.BlueWater;
            break;
          case AbilityType.GreenSilentExplosionAttackHit:
          case AbilityType.GreenSilentExplosionAttackHitWithKnockback:
            MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientOrServerPlaybackOnServerAndRemoteClients;
            Element = MagicElement.GreenEarth;
            break;
          case AbilityType.RedSilentExplosionAttackHit:
          case AbilityType.RedSilentExplosionAttackHitWithKnockback:
            MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientOrServerPlaybackOnServerAndRemoteClients;
            Element = MagicElement.RedFire;
            break;
          case AbilityType.WhiteSilentExplosionAttackHit:
          case AbilityType.WhiteSilentExplosionAttackHitWithKnockback:
            MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientOrServerPlaybackOnServerAndRemoteClients;
            Element = MagicElement.WhiteLight;
            break;
          case AbilityType.PurpleSilentExplosionAttackHit:
          case AbilityType.PurpleSilentExplosionAttackHitWithKnockback:
            MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientOrServerPlaybackOnServerAndRemoteClients;
            Element = MagicElement.PurpleEntropy;
            break;
          case AbilityType.YellowSilentExplosionAttackHit:
          case AbilityType.YellowSilentExplosionAttackHitWithKnockback:
            MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientOrServerPlaybackOnServerAndRemoteClients;
            Element = MagicElement.YellowAir;
            break;
          case AbilityType.UrbanPredatorGuidedMissileHit:
          case AbilityType.AntiAirMissileHit://from the new turret type
            MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientOrServerPlaybackOnServerAndRemoteClients;
            IsMonsterMeleeAttackForNetworkingPurposes = true;
            SoundEffectOnUse = "FireballExplode";
            Element = MagicElement.RedFire;
            break;
          case AbilityType.InsanityBurstShrapnelHit://from the new turret type
          case AbilityType.InsanityBurstCanisterHit://from the new turret type
            MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientOrServerPlaybackOnServerAndRemoteClients;
            SoundEffectOnUse = "ForestBlastHit";
            Element = MagicElement.PurpleEntropy;
            break;
          case AbilityType.InsanityBurstCanisterSpawnShrapnel://not applicable, but only has to exist for the enums to enforce that each of the above as used properly
            break;
        }
        break;
      #endregion
      case AbilityType.EnergySlicePierce:
      case AbilityType.FlamePulseExplosion:
      case AbilityType.LightningCloudAttackExplosion:
      case AbilityType.TidalPulsePierce:
      case AbilityType.AllyMinionFireShotExplosion:
      case AbilityType.LaunchRockHit:
      case AbilityType.WaterCrossAttackPierce:
      case AbilityType.NPCSniperShotExplosion:
      case AbilityType.MagmaBlobTouch:
      case AbilityType.FlameoutPierce:
      case AbilityType.CreepingDeathPierce:
      case AbilityType.MiasmaBlobTouch:
      case AbilityType.IcicleLeaperTouch:
      case AbilityType.FireCrossAttackExplosion:
      case AbilityType.LaunchMeteorHit:
      case AbilityType.SplashBackPierce:
      case AbilityType.WaterDrillAttackExplosion:
      case AbilityType.MonsterMeteorHit:
      case AbilityType.IcePirateShotPierce:
      case AbilityType.UrbanPredatorExhaustHit:
      case AbilityType.PlasmaBoltFanAttackHit:
      case AbilityType.StormySineAttackHit:
      case AbilityType.LuminanceSineAttackHit:
      case AbilityType.AllyMinionAirShotExplosion:
      #region No Physical Explosions
      case AbilityType.BlueSilentPiercingAttackHit:
      case AbilityType.BlueSilentPiercingAttackHitWithKnockback:
      case AbilityType.GreenSilentPiercingAttackHit:
      case AbilityType.GreenSilentPiercingAttackHitWithKnockback:
      case AbilityType.RedSilentPiercingAttackHit:
      case AbilityType.RedSilentPiercingAttackHitWithKnockback:
      case AbilityType.WhiteSilentPiercingAttackHit:
      case AbilityType.WhiteSilentPiercingAttackHitWithKnockback:
      case AbilityType.PurpleSilentPiercingAttackHit:
      case AbilityType.PurpleSilentPiercingAttackHitWithKnockback:
      case AbilityType.YellowSilentPiercingAttackHit:
      case AbilityType.YellowSilentPiercingAttackHitWithKnockback:
      case AbilityType.LaunchIceBlockHit:
      case AbilityType.WaterSpinAttackHit:
      
      #endregion

        // Unlike the explosion group, this sets one preprocess model for every label up front, so
        // BaseAttack 1 always triggers the resend clamp and each piercing hit ends with a
        // .1-second window.
        MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients;
        hasAutoPopulatedDisplayName = false;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        SoundEffectOnUse = "EnergySpellHit";
        // Piercing hits only destroy the projectile when piercing is not allowed for the target.
        // Immediate self-destruct is kept off.
        SelfDestructsUserImmediatelyOnlyWhenPiercingIsNotAllowed = true;
        Cooldowns = EmptyCooldownSet;
        BaseAttack = 1f;
        SelfDestructsUserImmediately = false;
        ShouldTriggerNearbyShaking = true;
        // The silent piercing hits only set an element below, so they keep the "EnergySpellHit"
        // sound assigned above.
        switch( BaseType ) {
          case AbilityType.LaunchRockHit:
          case AbilityType.LaunchIceBlockHit:
            SoundEffectOnUse = "RockHit";
            Element = MagicElement.GreenEarth;
            // Both hits share the rock sound. Only the ice block changes its element from green to
            // blue.
            if( BaseType == AbilityType.LaunchIceBlockHit ) Element = MagicElement.BlueWater;
            break;
          case AbilityType.WaterSpinAttackHit:
          case AbilityType.TidalPulsePierce:
          case AbilityType.WaterCrossAttackPierce:
          case AbilityType.WaterDrillAttackExplosion:
            SoundEffectOnUse = "TidalPulseHit";
            Element = MagicElement.BlueWater;
            break;
          case AbilityType.SplashBackPierce:
            BaseKnockbackRate = 7000;
            // Uses a lower spell knockback rate than the default of 4800, while the base rate is
            // raised to 7000.
            SpellKnockbackRate = 5000;
            KnockbackHeightOffsetMultiplier = .5f;
            SoundEffectOnUse = "TidalPulseHit";
            Element = MagicElement.BlueWater;
            break;
          // Both count as monster melee hits for networking and use the ambient heat sound.
          case AbilityType.UrbanPredatorExhaustHit:
          case AbilityType.MagmaBlobTouch:
            SoundEffectOnUse = "AmbientHeatDamage";
            Element = MagicElement.RedFire;
            IsMonsterMeleeAttackForNetworkingPurposes = true;
            break;
          case AbilityType.IcicleLeaperTouch:
            SoundEffectOnUse = "Ice";
            Element = MagicElement.BlueWater;
            IsMonsterMeleeAttackForNetworkingPurposes = true;
            break;
          case AbilityType.MonsterMeteorHit:
          case AbilityType.LaunchMeteorHit:
            SoundEffectOnUse = "MeteorHit";
            Element = MagicElement.GreenEarth;
            break;
          case AbilityType.IcePirateShotPierce:
            SoundEffectOnUse = "MeteorHit";
            Element = MagicElement.BlueWater;
            break;
          case AbilityType.FlamePulseExplosion:
          case AbilityType.AllyMinionFireShotExplosion:
          case AbilityType.NPCSniperShotExplosion:
          case AbilityType.FireCrossAttackExplosion:
          case AbilityType.AllyMinionAirShotExplosion:
            SoundEffectOnUse = "FireballExplode";
            Element = MagicElement.RedFire;
            break;
          case AbilityType.FlameoutPierce:
            SoundEffectOnUse = "FireballExplode";
            Element = MagicElement.RedFire;
            break;
          case AbilityType.CreepingDeathPierce:
            SoundEffectOnUse = "MiasmaBlastHit";
            Element = MagicElement.PurpleEntropy;
            break;
          case AbilityType.MiasmaBlobTouch:
            SoundEffectOnUse = "GhostAttack";
            Element = MagicElement.PurpleEntropy;
            break;
          case AbilityType.EnergySlicePierce:
          case AbilityType.LightningCloudAttackExplosion:
          case AbilityType.LuminanceSineAttackHit:
          case AbilityType.PlasmaBoltFanAttackHit:
            SoundEffectOnUse = "EnergySpellHit";
            Element = MagicElement.WhiteLight;
            break;
          case AbilityType.StormySineAttackHit:
            SoundEffectOnUse = "EnergySpellHit";
            Element = MagicElement.YellowAir;
            break;
          case AbilityType.BlueSilentPiercingAttackHit:
          case AbilityType.BlueSilentPiercingAttackHitWithKnockback:
            Element = MagicElement.BlueWater;
            break;
          case AbilityType.GreenSilentPiercingAttackHit:
          case AbilityType.GreenSilentPiercingAttackHitWithKnockback:
            Element = MagicElement.GreenEarth;
            break;
          case AbilityType.RedSilentPiercingAttackHit:
          case AbilityType.RedSilentPiercingAttackHitWithKnockback:
            Element = MagicElement.RedFire;
            break;
          case AbilityType.WhiteSilentPiercingAttackHit:
          case AbilityType.WhiteSilentPiercingAttackHitWithKnockback:
            Element = MagicElement.WhiteLight;
            break;
          case AbilityType.PurpleSilentPiercingAttackHit:
          case AbilityType.PurpleSilentPiercingAttackHitWithKnockback:
            Element = MagicElement.PurpleEntropy;
            break;
          case AbilityType.YellowSilentPiercingAttackHit:
          case AbilityType.YellowSilentPiercingAttackHitWithKnockback:
            Element = MagicElement.YellowAir;
            break;
        }
        break;
      #endregion
      // Neither sets MustBeProcessedByAllClients or a macrogame flag, which keeps them clear of
      // the check that asserts on all-client processing combined with a queued chunk switch.
      case AbilityType.ExitToWorldMapSpell:
      case AbilityType.ElusionScroll:
        MultiplayerModelType = AbilityMultiplayerModelType.MayBeRequestedByClientOrServerProcessOnServerPlaybackOnClients;
        // Both can queue a chunk switch, so they must stay on a server-processed model.
        CanQueueProcessChunkSwitchAbilityUse = true;
        Cooldowns = new AbilityTypeCooldownEntry[]{ AbilityTypeCooldownEntry.Create( CooldownType.MovementSpell, .75f ) };
        Element = MagicElement.WhiteLight;
        SoftOutlineStance = ActorImageStance.Magic;
        switch( BaseType ) {
          case AbilityType.ExitToWorldMapSpell:
            BaseManaCost = 100;
            break;
          case AbilityType.ElusionScroll:
            BaseManaCost = 100;
            // Only the scroll version is a supply item and shows its inventory count on the
            // ability bar.
            ShouldDisplayInventoryQuantityOfAssociatedItemOnAbilityBar = true;
            IsConsideredASupplyItem = true;
            NumberOfLowPrioritySupplyItemsToHave = 2;
            break;
        }
        break;
      case AbilityType.DeployItem:
      case AbilityType.DeployMediumTrap:
        MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        SoundEffectOnUse = "PutDownItem";
        // Deploying ignores direct and directional targeting altogether.
        ShouldIgnoreDirectTargetingAndDirectionalTargeting = true;
        ShouldDisplayInventoryQuantityOfAssociatedItemOnAbilityBar = true;
        Element = MagicElement.WhiteLight;
        // DeployItem can be fired by two key binds, Ingame_UsePlatform and Ingame_UseCrate, and
        // both are merged into the shared list at the end. DeployMediumTrap has no key bind and a
        // 3-second cooldown.
        switch( BaseType ) {
          case AbilityType.DeployItem:
            Cooldowns = new AbilityTypeCooldownEntry[]{ AbilityTypeCooldownEntry.Create( CooldownType.LogisticalSpell, .5f ) };
            SoftOutlineStance = ActorImageStance.Magic;
            CanBeTriggeredByKeyBinds = new List<KeyBind>{ KeyBind.Ingame_UsePlatform, KeyBind.Ingame_UseCrate};
            break;
          case AbilityType.DeployMediumTrap:
            Cooldowns = new AbilityTypeCooldownEntry[]{ AbilityTypeCooldownEntry.Create( CooldownType.LogisticalSpell, 3f ) };
            SoftOutlineStance = ActorImageStance.Hit;
            break;
        }
        break;
      // NotApplicable passes the NotSet check. These set no all-client or chunk-switch flag, so
      // the later model checks never look at them.
      case AbilityType.UseSpellScroll:
      case AbilityType.UseSingleUseAbilityObject:
        MultiplayerModelType = AbilityMultiplayerModelType.NotApplicable;//intentionally; it ends up being sliced in the outer function into the thing it does, like Fireball or Summon Rhino, and thus should inherit from it
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        Cooldowns = EmptyCooldownSet;
        ShouldDisplayInventoryQuantityOfAssociatedItemOnAbilityBar = true;
        Element = MagicElement.WhiteLight;
        SoftOutlineStance = ActorImageStance.Magic;
        break;
      // Unlike the consumable objects above, this has a 1.5-second logistical cooldown and does
      // not show an inventory count.
      case AbilityType.UseInfiniteAbilityObject:
        MultiplayerModelType = AbilityMultiplayerModelType.NotApplicable;//intentionally; it ends up being sliced in the outer function into the thing it does, like Fireball or Summon Rhino, and thus should inherit from it
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        Cooldowns = new AbilityTypeCooldownEntry[]{ AbilityTypeCooldownEntry.Create( CooldownType.LogisticalSpell, 1.5f ) };
        ShouldDisplayInventoryQuantityOfAssociatedItemOnAbilityBar = false;
        Element = MagicElement.WhiteLight;
        SoftOutlineStance = ActorImageStance.Magic;
        break;
      // Client-requested and server-processed, with a .5-second logistical cooldown, an item count
      // on the bar and the "GrowSpell" sound.
      case AbilityType.UseGrowGem:
        MultiplayerModelType = AbilityMultiplayerModelType.MustBeRequestedByClientProcessOnServerPlaybackOnClients;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        SoundEffectOnUse = "GrowSpell";
        Cooldowns = new AbilityTypeCooldownEntry[]{ AbilityTypeCooldownEntry.Create( CooldownType.LogisticalSpell, .5f ) };
        ShouldDisplayInventoryQuantityOfAssociatedItemOnAbilityBar = true;
        Element = MagicElement.PurpleEntropy;
        SoftOutlineStance = ActorImageStance.Magic;
        break;
      // Has the fastest soft outline here, 12, and uses the Hit stance.
      case AbilityType.GetAllItemsFromContainer:
        MultiplayerModelType = AbilityMultiplayerModelType.MayBeRequestedByClientOrServerProcessOnServerPlaybackOnClients;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        SoundEffectOnUse = "PickUpItem";
        Cooldowns = EmptyCooldownSet;
        SoftOutlineStance = ActorImageStance.Hit;
        SoftOutlineSpeed = 12;
        break;
      // Preprocessed with BaseAttack 0, so only CanBeCrafted could clamp its resend window.
      case AbilityType.AbsorbAttractiveItems:
        MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        SoundEffectOnUse = "AbsorbAttractiveItem";
        Cooldowns = EmptyCooldownSet;
        break;
      // Server-processed, with no cooldown entries.
      case AbilityType.AbsorbEnchantContainer:
        MultiplayerModelType = AbilityMultiplayerModelType.MayBeRequestedByClientOrServerProcessOnServerPlaybackOnClients;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        SoundEffectOnUse = "Experience";
        Cooldowns = EmptyCooldownSet;
        break;
      case AbilityType.SwapItemsInSlots:
      case AbilityType.SwapItemFromEquipmentSlotToOrFromInventorySlot:
      case AbilityType.UnequipItemIntoInventory:
        MultiplayerModelType = AbilityMultiplayerModelType.MayBeRequestedByClientOrServerProcessOnServerPlaybackOnClients;
        // Inventory swaps are processed on the server and client separately and are not sent to
        // remote clients.
        ShouldNotBeSentToRemoteClients = true;
        hasAutoPopulatedDisplayName = false;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        SoundEffectOnUse = "TabChange";
        Cooldowns = EmptyCooldownSet;
        break;
      // Server-processed drops; unlike the swaps, these are still sent to remote clients.
      case AbilityType.DropItemFromSlot:
      case AbilityType.DropItemFromEquipmentSlot:
        MultiplayerModelType = AbilityMultiplayerModelType.MayBeRequestedByClientOrServerProcessOnServerPlaybackOnClients;
        hasAutoPopulatedDisplayName = false;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        SoundEffectOnUse = "PutDownItem";
        Cooldowns = EmptyCooldownSet;
        break;
      // Preprocessed, with no lookups and with rejected uses kept out of the logs.
      case AbilityType.WithdrawFromTimeBeforeChunkTransition:
        MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients;
        hasAutoPopulatedDisplayName = false;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        Cooldowns = EmptyCooldownSet;
        SuppressRejectedAbilityUseMessages = true;
        break;
      // Traced through the checks: it queues a chunk switch and sets no all-client flag, and its
      // MayBeRequested model is accepted, so no assertion fires.
      case AbilityType.ExitToWorldMapChunk:
        MultiplayerModelType = AbilityMultiplayerModelType.MayBeRequestedByClientOrServerProcessOnServerPlaybackOnClients;
        CanQueueProcessChunkSwitchAbilityUse = true;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        Cooldowns = EmptyCooldownSet;
        break;
      // Each of these queues a chunk switch on an accepted server-processed model and skips all
      // lookups.
      case AbilityType.EnterGroundLevelChunkOfCurrentRegion:
      case AbilityType.EnterGroundLevelChunkOfCurrentRegionWithoutFadeOut:
      case AbilityType.EnterFarthestGroundLevelChunkOfCurrentRegionWithoutFadeOut:
      case AbilityType.ExitToParentDungeonFromMission:
        MultiplayerModelType = AbilityMultiplayerModelType.MayBeRequestedByClientOrServerProcessOnServerPlaybackOnClients;
        CanQueueProcessChunkSwitchAbilityUse = true;
        hasAutoPopulatedDisplayName = false;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        Cooldowns = EmptyCooldownSet;
        break;
      // Same setup as the ground-level entries above.
      case AbilityType.EnterLinkedChunkThroughDoor:
      case AbilityType.EnterLinkedChunkViaOpenPassage:
      case AbilityType.EnterGroundLevelChunkMovingInward:
      case AbilityType.EnterGroundLevelChunkMovingOutward:
      case AbilityType.EnterOutermostChunkOfMissionDungeon:
      case AbilityType.EnterLinkedChunkViaWarpGate:
      case AbilityType.ExitToParentDungeonFromInterior:
        MultiplayerModelType = AbilityMultiplayerModelType.MayBeRequestedByClientOrServerProcessOnServerPlaybackOnClients;
        CanQueueProcessChunkSwitchAbilityUse = true;
        hasAutoPopulatedDisplayName = false;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        Cooldowns = EmptyCooldownSet;
        break;
      // They keep the name lookup but skip the description and icons.
      case AbilityType.SpawnInChunkFromInGame:
      case AbilityType.SpawnInChunkFromMainMenu:
      case AbilityType.SpawnInChunkWithoutTransitions:
        MultiplayerModelType = AbilityMultiplayerModelType.MayBeRequestedByClientOrServerProcessOnServerPlaybackOnClients;
        CanQueueProcessChunkSwitchAbilityUse = true;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        Cooldowns = EmptyCooldownSet;
        // Spawning into a chunk is only allowed from the world map.
        CanOnlyBeUsedFromWorldMap = true;
        break;
      // ProcessOnClientOnly, so rejected-use messages are suppressed automatically after the
      // switch.
      case AbilityType.WarpToOrigin:
        MultiplayerModelType = AbilityMultiplayerModelType.ProcessOnClientOnly;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        Cooldowns = EmptyCooldownSet;
        break;
      case AbilityType.AnnounceChangeInWorldMapPosition:
      case AbilityType.HeartbeatMessageWhilePlayerIsOnWorldMap:
        MultiplayerModelType = AbilityMultiplayerModelType.MayBeRequestedByClientOrServerProcessOnServerPlaybackOnClients;
        hasAutoPopulatedDisplayName = false;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        // Switches on RawType, which holds the same value as BaseType here.
        switch( RawType ) {
          case AbilityType.AnnounceChangeInWorldMapPosition:
            CountsAsAbilityThatKeepsTheWorldClockGoingIfUsedByPlayerEntity = true;
            break;
          case AbilityType.HeartbeatMessageWhilePlayerIsOnWorldMap:
            //!Doesn't matter at this point; we want to know who does this
            SuppressRejectedAbilityUseMessages = true;
            break;
        }
        Cooldowns = EmptyCooldownSet;
        break;
      // Queues a chunk switch on the MayBeRequested model and skips all lookups.
      case AbilityType.HandleStepOntoHostileTerrain:
        MultiplayerModelType = AbilityMultiplayerModelType.MayBeRequestedByClientOrServerProcessOnServerPlaybackOnClients;
        CanQueueProcessChunkSwitchAbilityUse = true;
        hasAutoPopulatedDisplayName = false;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        Cooldowns = EmptyCooldownSet;
        break;
      // Client-requested and server-processed; all four share the "Pause" sound.
      case AbilityType.PauseLocalChunk:
      case AbilityType.EnterWorldMapShip:
      case AbilityType.ExitWorldMapShip:
      case AbilityType.UnpauseLocalChunk:
        MultiplayerModelType = AbilityMultiplayerModelType.MustBeRequestedByClientProcessOnServerPlaybackOnClients;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        Cooldowns = EmptyCooldownSet;
        SoundEffectOnUse = "Pause";
        break;
      // The macrogame flag forces all-client processing, and the client-requested server model
      // satisfies that check.
      case AbilityType.FormNewTacticalUnit:
      case AbilityType.ChangeTacticalUnitRoster:
      case AbilityType.StartTacticalBattleAgainst:
      case AbilityType.ExecuteTacticalBattleMoveOrder:
      case AbilityType.ExecuteTacticalBattleAttackOrder:
      case AbilityType.ExecuteTacticalBattleEndTurnOrder:
        MultiplayerModelType = AbilityMultiplayerModelType.MustBeRequestedByClientProcessOnServerPlaybackOnClients;
        CanHaveMacrogameConsequences = true;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        Cooldowns = EmptyCooldownSet;
        break;
      // Same derivation as the tactical orders: macrogame consequences force all-client processing
      // on an accepted model.
      case AbilityType.DonateResourceToSettlement:
      case AbilityType.RenameSettlement:
      case AbilityType.RenameNPC:
        MultiplayerModelType = AbilityMultiplayerModelType.MustBeRequestedByClientProcessOnServerPlaybackOnClients;
        CanHaveMacrogameConsequences = true;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        Cooldowns = EmptyCooldownSet;
        break;
      // Macrogame consequences force all-client processing.
      case AbilityType.SetDifficultyLevels:
        MultiplayerModelType = AbilityMultiplayerModelType.MustBeRequestedByClientProcessOnServerPlaybackOnClients;
        CanHaveMacrogameConsequences = true;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        Cooldowns = EmptyCooldownSet;
        break;
      // Macrogame, server-processed, with the "TimePeriodUnlocked" sound.
      case AbilityType.DiscoverTimePeriod:
        MultiplayerModelType = AbilityMultiplayerModelType.MayBeRequestedByClientOrServerProcessOnServerPlaybackOnClients;
        CanHaveMacrogameConsequences = true;
        hasAutoPopulatedDisplayName = false;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        Cooldowns = EmptyCooldownSet;
        SoundEffectOnUse = "TimePeriodUnlocked";
        break;
      // Server-requested, with no lookups.
      case AbilityType.SpawnNonSimEffectsForEnvironmentalThreatAttackProfile:
        MultiplayerModelType = AbilityMultiplayerModelType.MustBeRequestedByServerProcessOnServerPlaybackOnClients;
        hasAutoPopulatedDisplayName = false;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        Cooldowns = EmptyCooldownSet;
        break;
      // Server-requested, with no lookups.
      case AbilityType.ProcessDeathInChunkConsequences:
        MultiplayerModelType = AbilityMultiplayerModelType.MustBeRequestedByServerProcessOnServerPlaybackOnClients;
        hasAutoPopulatedDisplayName = false;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        Cooldowns = EmptyCooldownSet;
        break;
      case AbilityType.ProcessChunkSwitch:
        MultiplayerModelType = AbilityMultiplayerModelType.MustBeRequestedByServerProcessOnServerPlaybackOnClients;
        // Being able to change the chunk forces all-client processing in the checks after the
        // switch.
        CanActuallyChangeWhichChunkAPlayerEntityIsIn = true;
        hasAutoPopulatedDisplayName = false;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        Cooldowns = EmptyCooldownSet;
        break;
      // Its chunk-change flag forces all-client processing, which the server-requested model
      // satisfies.
      case AbilityType.ProcessDisconnectionOfPlayerControllingEntity:
        MultiplayerModelType = AbilityMultiplayerModelType.MustBeRequestedByServerProcessOnServerPlaybackOnClients;
        CanActuallyChangeWhichChunkAPlayerEntityIsIn = true;
        hasAutoPopulatedDisplayName = false;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        Cooldowns = EmptyCooldownSet;
        break;
      // Combines an entity ID change with macrogame consequences on a client-requested server
      // model.
      case AbilityType.SelectNewCharacter:
        MultiplayerModelType = AbilityMultiplayerModelType.MustBeRequestedByClientProcessOnServerPlaybackOnClients;
        CanResultInLocalPlayerAccountControllingEntityHavingDifferentID = true;
        CanHaveMacrogameConsequences = true;
        hasAutoPopulatedDisplayName = false;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        Cooldowns = EmptyCooldownSet;
        break;
      // Sets MustBeProcessedByAllClients directly, on a server-requested model.
      case AbilityType.GrantCatchupInitialInventoryForNewPlayerInExistingWorld:
        MultiplayerModelType = AbilityMultiplayerModelType.MustBeRequestedByServerProcessOnServerPlaybackOnClients;
        MustBeProcessedByAllClients = true;
        hasAutoPopulatedDisplayName = false;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        Cooldowns = EmptyCooldownSet;
        break;
      // All of these are macrogame actions on the MayBeRequested model, with no lookups.
      case AbilityType.Macrogame_IssueStrategyMapOrder:
      case AbilityType.Macrogame_IssueCityMapOrder:
      case AbilityType.Macrogame_CreateWindShelter:
      case AbilityType.Macrogame_GainXPFromFlippingSwitch:
      case AbilityType.Macrogame_GainEnchantPointsFromCollectingEnchantPointsContainer:
      case AbilityType.Macrogame_MarkRareCommodityTowerAsNoLongerHavingRareCommodity:
      case AbilityType.Macrogame_GainXPFromKillingBoss:
      case AbilityType.Macrogame_FulfillRequestForEntityGeneration:
      case AbilityType.Macrogame_SpawnSingleNPCForNeutralIlariRoom:
      case AbilityType.Macrogame_MarkRegionAsScouted:
      case AbilityType.UseGuardianPower:
      case AbilityType.Macrogame_GainRareEnchant:
      case AbilityType.Macrogame_GainCatchupEnchant:
      case AbilityType.Macrogame_ResetMissionProgressState:
        MultiplayerModelType = AbilityMultiplayerModelType.MayBeRequestedByClientOrServerProcessOnServerPlaybackOnClients;
        CanHaveMacrogameConsequences = true;
        hasAutoPopulatedDisplayName = false;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        Cooldowns = EmptyCooldownSet;
        break;
      case AbilityType.Macrogame_ProcessPreDeathConsequences:
        MultiplayerModelType = AbilityMultiplayerModelType.MustBeRequestedByServerProcessOnServerPlaybackOnClients;
        CanHaveMacrogameConsequences = true;
        CanResultInLocalPlayerAccountControllingEntityHavingDifferentID = true;
        // Raising civilization progress also forces both macrogame consequences and a possible
        // chunk change after the switch.
        CanIncreaseCivilizationProgress = true;
        hasAutoPopulatedDisplayName = false;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        Cooldowns = EmptyCooldownSet;
        break;
      // Traced through the checks: civilization progress turns on the chunk-change flag, both
      // flags force MustBeProcessedByAllClients, and the MayBeRequested model passes.
      case AbilityType.AnnounceMissionSuccess:
      case AbilityType.AbandonMission:
      case AbilityType.AnnounceMissionFailure:
      case AbilityType.AnnounceMissionExpiration:
      case AbilityType.UpdateMissionRewardPowersList:
        MultiplayerModelType = AbilityMultiplayerModelType.MayBeRequestedByClientOrServerProcessOnServerPlaybackOnClients;
        CanIncreaseCivilizationProgress = true;
        CanHaveMacrogameConsequences = true;
        hasAutoPopulatedDisplayName = false;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        Cooldowns = EmptyCooldownSet;
        break;
      // Macrogame, server-processed, with no lookups.
      case AbilityType.GenerateSecretMissionForChunk:
        MultiplayerModelType = AbilityMultiplayerModelType.MayBeRequestedByClientOrServerProcessOnServerPlaybackOnClients;
        CanHaveMacrogameConsequences = true;
        hasAutoPopulatedDisplayName = false;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        Cooldowns = EmptyCooldownSet;
        break;
      // Also marks the use as targeting a talk with an NPC.
      case AbilityType.BeginRescueOfNPC:
        MultiplayerModelType = AbilityMultiplayerModelType.MayBeRequestedByClientOrServerProcessOnServerPlaybackOnClients;
        CanHaveMacrogameConsequences = true;
        IsUsedToTargetTalkingToNPC = true;
        hasAutoPopulatedDisplayName = false;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        Cooldowns = EmptyCooldownSet;
        break;
      // The same civilization-progress derivation as the mission announcements.
      case AbilityType.DevOnly_DirectlyModifyCivilizationProgress:
        MultiplayerModelType = AbilityMultiplayerModelType.MayBeRequestedByClientOrServerProcessOnServerPlaybackOnClients;
        CanIncreaseCivilizationProgress = true;
        CanHaveMacrogameConsequences = true;
        hasAutoPopulatedDisplayName = false;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        Cooldowns = EmptyCooldownSet;
        break;
      // Macrogame developer actions with no lookups.
      case AbilityType.DevOnly_DirectlyModifyTotalCollectedEnchantPoints:
      case AbilityType.DevOnly_CauseOverlordCoronary:
      case AbilityType.DevOnly_CauseLogicAneurism:
        MultiplayerModelType = AbilityMultiplayerModelType.MayBeRequestedByClientOrServerProcessOnServerPlaybackOnClients;
        CanHaveMacrogameConsequences = true;
        hasAutoPopulatedDisplayName = false;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        Cooldowns = EmptyCooldownSet;
        break;
      // Macrogame, with no lookups.
      case AbilityType.DevOnly_FindRandomClue:
        MultiplayerModelType = AbilityMultiplayerModelType.MayBeRequestedByClientOrServerProcessOnServerPlaybackOnClients;
        CanHaveMacrogameConsequences = true;
        hasAutoPopulatedDisplayName = false;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        Cooldowns = EmptyCooldownSet;
        break;
      // Macrogame, with no lookups.
      case AbilityType.FindRandomClueFromRoom:
        MultiplayerModelType = AbilityMultiplayerModelType.MayBeRequestedByClientOrServerProcessOnServerPlaybackOnClients;
        CanHaveMacrogameConsequences = true;
        hasAutoPopulatedDisplayName = false;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        Cooldowns = EmptyCooldownSet;
        break;
      case AbilityType.UpdateRegionInteriorDataWithNewChunkMetadata:
        MultiplayerModelType = AbilityMultiplayerModelType.MustBeRequestedByServerProcessOnServerPlaybackOnClients;
        // Only the generating side processes this itself; just the consequences go to remote
        // clients in the region.
        ShouldBeSentToAllPlayersInRegion = true;
        hasAutoPopulatedDisplayName = false;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        Cooldowns = EmptyCooldownSet;
        break;
      // Same setup as the chunk metadata update above.
      case AbilityType.UpdateRegionInteriorDataWithNewDungeonMetadata:
        MultiplayerModelType = AbilityMultiplayerModelType.MustBeRequestedByServerProcessOnServerPlaybackOnClients;
        ShouldBeSentToAllPlayersInRegion = true;
        hasAutoPopulatedDisplayName = false;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        Cooldowns = EmptyCooldownSet;
        break;
      // Sets MustBeProcessedByAllClients directly, on the MayBeRequested model.
      case AbilityType.UpdateWorldTime:
        MultiplayerModelType = AbilityMultiplayerModelType.MayBeRequestedByClientOrServerProcessOnServerPlaybackOnClients;
        MustBeProcessedByAllClients = true;
        hasAutoPopulatedDisplayName = false;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        Cooldowns = EmptyCooldownSet;
        break;
      case AbilityType.BeginTelegraphingForAbilityType:
        MultiplayerModelType = AbilityMultiplayerModelType.MustBeRequestedByServerProcessOnServerPlaybackOnClients;
        SuppressRejectedAbilityUseMessages = true;//so we don't assert after switching chunks... we trigger server-side so we don't have to stream telegraphing to the client
        // A TargetMissing result during playback is accepted here, because the target may have
        // left the chunk in the meantime.
        ResultTypesThatDoNotRepresentBugsIfPlaybackReturnsThemInsteadOfWhatGenerationReturned.Add( AbilityUseResultType.TargetMissing );//to catch people leaving chunks
        hasAutoPopulatedDisplayName = false;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        Cooldowns = EmptyCooldownSet;
        break;
      // Client-only, so its rejected uses are suppressed after the switch.
      case AbilityType.PlayExitCrossChunkEffectFromMainMenu:
        MultiplayerModelType = AbilityMultiplayerModelType.ProcessOnClientOnly;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        Cooldowns = EmptyCooldownSet;
        break;
      case AbilityType.QuitGame:
      case AbilityType.QuitGameAndExitToOS:
        MultiplayerModelType = AbilityMultiplayerModelType.ProcessOnClientOnly;
        // Quitting can change which entity the local account controls.
        CanResultInLocalPlayerAccountControllingEntityHavingDifferentID = true;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        Cooldowns = EmptyCooldownSet;
        break;
      // The name and icons are still looked up; only the description is skipped.
      case AbilityType.StartNewCharacterSelection:
        MultiplayerModelType = AbilityMultiplayerModelType.MayBeRequestedByClientOrServerProcessOnServerPlaybackOnClients;
        MustBeProcessedByAllClients = true;
        CanResultInLocalPlayerAccountControllingEntityHavingDifferentID = true;
        hasAutoPopulatedDescription = false;
        Cooldowns = EmptyCooldownSet;
        break;
      // A client-requested server action with a .66-second logistical cooldown.
      case AbilityType.RecreateDefunctChunk:
        MultiplayerModelType = AbilityMultiplayerModelType.MustBeRequestedByClientProcessOnServerPlaybackOnClients;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        Cooldowns = new AbilityTypeCooldownEntry[]{ AbilityTypeCooldownEntry.Create( CooldownType.LogisticalSpell, .66f ) };
        break;
      // Can change the controlling entity ID and share the .66-second logistical cooldown.
      case AbilityType.SwitchToGhostMode:
      case AbilityType.SwitchToNonGhostMode:
        MultiplayerModelType = AbilityMultiplayerModelType.MustBeRequestedByClientProcessOnServerPlaybackOnClients;
        CanResultInLocalPlayerAccountControllingEntityHavingDifferentID = true;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        Cooldowns = new AbilityTypeCooldownEntry[]{ AbilityTypeCooldownEntry.Create( CooldownType.LogisticalSpell, .66f ) };
        break;
      // Same cooldown as above, with the "BuildingConstruction" sound.
      case AbilityType.ConvertBuildingSiteToBuilding:
        MultiplayerModelType = AbilityMultiplayerModelType.MustBeRequestedByClientProcessOnServerPlaybackOnClients;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        Cooldowns = new AbilityTypeCooldownEntry[]{ AbilityTypeCooldownEntry.Create( CooldownType.LogisticalSpell, .66f ) };
        SoundEffectOnUse = "BuildingConstruction";
        break;
      // Same cooldown as above, with the "Locked" sound.
      case AbilityType.UnlockEntityFromPlayerInteraction:
        MultiplayerModelType = AbilityMultiplayerModelType.MustBeRequestedByClientProcessOnServerPlaybackOnClients;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        Cooldowns = new AbilityTypeCooldownEntry[]{ AbilityTypeCooldownEntry.Create( CooldownType.LogisticalSpell, .66f ) };
        SoundEffectOnUse = "Locked";
        break;
      // Client-requested, with no cooldown entries.
      case AbilityType.AbandonCharacter:
        MultiplayerModelType = AbilityMultiplayerModelType.MustBeRequestedByClientProcessOnServerPlaybackOnClients;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        Cooldowns = EmptyCooldownSet;
        break;
      #region damage causing abilities
      case AbilityType.PlayerEntityTakeFallingDamageOfMagnitude:
      case AbilityType.PlayerEntityTakeWaterDamage1Over60:
      case AbilityType.PlayerEntityTakeAmbientHeatDamage:
      case AbilityType.PlayerEntityTakeAmbientColdDamage:
      case AbilityType.PlayerEntityTakeLavaDamage1Over5:
      case AbilityType.NonPlayerEntityTakeWaterDamage1Over60:
      case AbilityType.NonPlayerEntityTakeLavaDamage1Over5:
        // Player-side damage is preprocessed on the client, while damage to non-player entities is
        // requested by the server.
        switch( RawType ) {
          case AbilityType.PlayerEntityTakeFallingDamageOfMagnitude:
          case AbilityType.PlayerEntityTakeWaterDamage1Over60:
          case AbilityType.PlayerEntityTakeAmbientHeatDamage:
          case AbilityType.PlayerEntityTakeAmbientColdDamage:
          case AbilityType.PlayerEntityTakeLavaDamage1Over5:
            MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients;
            break;
          case AbilityType.NonPlayerEntityTakeWaterDamage1Over60:
          case AbilityType.NonPlayerEntityTakeLavaDamage1Over5:
            MultiplayerModelType = AbilityMultiplayerModelType.MustBeRequestedByServerProcessOnServerPlaybackOnClients;
            break;
        }
        // The model is set only in the inner switch above. A label added to this group without an
        // inner case there would stay NotSet and assert.
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        Cooldowns = EmptyCooldownSet;
        // PlayerEntityTakeFallingDamageOfMagnitude has no case here, so it gets no sound and no
        // particle pattern.
        switch( BaseType ) {
          case AbilityType.PlayerEntityTakeWaterDamage1Over60:
          case AbilityType.NonPlayerEntityTakeWaterDamage1Over60:
            SoundEffectOnUse = "PlayerAcidBurn";
            // The damage sounds in this group only play while the effect is on screen.
            SoundEffectMustBeOnscreenToPlay = true;
            break;
          case AbilityType.PlayerEntityTakeAmbientColdDamage:
            SoundEffectOnUse = "AmbientColdDamage";
            SoundEffectMustBeOnscreenToPlay = true;
            AddNonSimEffectSpawningProfileListsFromParticlePattern( ParticlePattern.FrostSlowing );
            break;
          case AbilityType.PlayerEntityTakeAmbientHeatDamage:
            SoundEffectOnUse = "AmbientHeatDamage";
            SoundEffectMustBeOnscreenToPlay = true;
            AddNonSimEffectSpawningProfileListsFromParticlePattern( ParticlePattern.FireDamageOverTime );
            break;
          case AbilityType.PlayerEntityTakeLavaDamage1Over5:
          case AbilityType.NonPlayerEntityTakeLavaDamage1Over5:
            SoundEffectOnUse = "PlayerLavaBurn";
            SoundEffectMustBeOnscreenToPlay = true;
            AddNonSimEffectSpawningProfileListsFromParticlePattern( ParticlePattern.FireDamageOverTime );
            break;
        }
        break;
      #endregion
      #region crafting
      case AbilityType.PerformCraft:
        MultiplayerModelType = AbilityMultiplayerModelType.MustBeRequestedByClientProcessOnServerPlaybackOnClients;
        // Crafting must be processed by every client; the client-requested server model satisfies
        // the check after the switch.
        MustBeProcessedByAllClients = true;
        hasAutoPopulatedDisplayName = false;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        Cooldowns = EmptyCooldownSet;
        break;
      // Client-requested server actions, with no lookups.
      case AbilityType.ChangeGemInSocket:
      case AbilityType.PerformEquipKnown:
        MultiplayerModelType = AbilityMultiplayerModelType.MustBeRequestedByClientProcessOnServerPlaybackOnClients;
        hasAutoPopulatedDisplayName = false;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        Cooldowns = EmptyCooldownSet;
        break;
      #endregion
      #region Concentrations
      // Preprocessed, with no cooldown entries.
      case AbilityType.DischargeSpellCrest:
        MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        Cooldowns = EmptyCooldownSet;
        break;
      case AbilityType.BeginConcentratingOnSpellCrest:
        MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients;
        RelatedOngoingConditionType = OngoingConditionType.ConcentratingOnSpellCrest;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        // Starting concentration uses a one-second sustained-fire cooldown, while the pulse and
        // the interrupt have none.
        Cooldowns = new AbilityTypeCooldownEntry[]{ AbilityTypeCooldownEntry.Create( CooldownType.SustainedFireRangedWeapon, 1f ) };
        break;
      // Preprocessed; the pulse has no cooldown entries.
      case AbilityType.ContinuousFireSpellCrestPulse:
        MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        Cooldowns = EmptyCooldownSet;
        break;
      // Preprocessed, with no cooldown entries.
      case AbilityType.InterruptConcentratingOnSpellCrest:
        MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        Cooldowns = EmptyCooldownSet;
        break;
      #endregion
      #region DestructionTypes
      // Server-requested; destroys its user at once and keeps rejected uses out of the logs.
      case AbilityType.SelfDestructImmediatelyFromTimeToLiveExpiration:
        MultiplayerModelType = AbilityMultiplayerModelType.MustBeRequestedByServerProcessOnServerPlaybackOnClients;
        SuppressRejectedAbilityUseMessages = true;
        hasAutoPopulatedDisplayName = false;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        Cooldowns = EmptyCooldownSet;
        SelfDestructsUserImmediately = true;
        break;
      case AbilityType.SelfDestructImmediatelyWithoutExplosions:
        MultiplayerModelType = AbilityMultiplayerModelType.MustBeRequestedByServerProcessOnServerPlaybackOnClients;
        hasAutoPopulatedDisplayName = false;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        Cooldowns = EmptyCooldownSet;
        SelfDestructsUserImmediately = true;
        // Destroys the entity without explosions and without drops.
        ShouldShowExplosionsAndAllowDropsOnDeath = false;
        break;
      // Preprocessed; both destroy their user only after spawning profiles finish.
      case AbilityType.SelfDestructNonImmediately:
      case AbilityType.EntityStuckAndSelfDestructed:
        MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients;
        hasAutoPopulatedDisplayName = false;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        Cooldowns = EmptyCooldownSet;
        SelfDestructsUserNonImmediately = true;
        break;
      // Server-requested non-immediate self-destruct.
      case AbilityType.PostOutOfControlSelfDestruct:
        MultiplayerModelType = AbilityMultiplayerModelType.MustBeRequestedByServerProcessOnServerPlaybackOnClients;
        hasAutoPopulatedDisplayName = false;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        Cooldowns = EmptyCooldownSet;
        SelfDestructsUserNonImmediately = true;
        break;
      #endregion
      #region Etc.
      // Preprocessed; the name is still looked up.
      case AbilityType.BringBackIntoTime:
        MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        Cooldowns = EmptyCooldownSet;
        break;
      // Preprocessed, with no lookups.
      case AbilityType.ChangeActiveUsablesInventoryRow:
        MultiplayerModelType = AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients;
        hasAutoPopulatedDisplayName = false;
        hasAutoPopulatedDescription = false;
        hasAutoPopulatedIcons = false;
        Cooldowns = EmptyCooldownSet;
        break;
      #endregion
      
      
      default:
        // The assertion is followed by a return, so none of the derived flags, icons, texts or
        // registrations are produced for this type.
        ZenmevelDebugging.ProcessAssertionFailure( "AbilityTypeData::ctor: no switch case defined for AbilityType '" + RawType.ToString() + "'!" );
        return;
    }
    
    
    
    
    // Abilities that are played back from a client-side preprocess get a tighter resend window
    // when they can be crafted or deal damage. For example, Fireball (BaseAttack 24) has its
    // default of .5 seconds lowered to .1. Values already at or below .1 are kept as they are.
    switch( multiplayerModelType ) {
      case AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients:
      case AbilityMultiplayerModelType.PreprocessOnClientOrServerPlaybackOnServerAndRemoteClients:
        //Most of these will be upgradable attacks, but there are other random attacks here as well
        if( this.CanBeCrafted || this.BaseAttack > 0 ) {
          if( this.ResendThresholdInSeconds > .1f )
            this.ResendThresholdInSeconds = .1f;
        }
        break;
    }
    
    // These checks are chained. When the multiplayer model is still NotSet, or Cooldowns is still
    // null, only the assertion runs, and icons, names, recipes and key binds are never set up for
    // that type.
    if( multiplayerModelType == AbilityMultiplayerModelType.NotSet )
      ZenmevelDebugging.ProcessAssertionFailure( "AbilityTypeData::ctor:MultiplayerModelType not set for AbilityType." + RawType.ToString() );
    else if( Cooldowns == null )
      ZenmevelDebugging.ProcessAssertionFailure( "AbilityTypeData::ctor: Cooldowns not initialized for AbilityType '" + RawType.ToString() + "'!" );
    else {
      // Raising civilization progress always counts as a macrogame consequence and as a possible
      // chunk change. This must run before the next line so that it also forces
      // MustBeProcessedByAllClients.
      if( CanIncreaseCivilizationProgress ) {
        CanHaveMacrogameConsequences = true;
        CanActuallyChangeWhichChunkAPlayerEntityIsIn = true;
      }
    
      // Either flag forces processing on all clients, so a case never has to set
      // MustBeProcessedByAllClients by hand alongside them.
      if( CanHaveMacrogameConsequences || CanActuallyChangeWhichChunkAPlayerEntityIsIn ) MustBeProcessedByAllClients = true;
      
      // Processing on all clients and queueing a chunk switch are not supported together. This
      // check sees the derived value from the lines above, not just what the case set.
      if( MustBeProcessedByAllClients && CanQueueProcessChunkSwitchAbilityUse )
        ZenmevelDebugging.ProcessAssertionFailure( "AbilityTypeData::ctor: " + RawType.ToString() + " has both MustBeProcessedByAllClients and CanQueueProcessChunkSwitchAbilityUse; this is not supported by the current model, if it seems that it should be in this case please review model." );
      
      // Abilities that every client must process are only allowed with one of the three
      // server-processed models. Any preprocess or client-only model asserts here.
      if( MustBeProcessedByAllClients ) {
        // Sunrise sets MustBeProcessedByAllClients on the MayBeRequested model and passes. A
        // preprocess-model type reaching this check reaches the default branch instead; the
        // constructor still carries on after that assertion.
        switch( multiplayerModelType ) {
          case AbilityMultiplayerModelType.MustBeRequestedByServerProcessOnServerPlaybackOnClients:
          case AbilityMultiplayerModelType.MayBeRequestedByClientOrServerProcessOnServerPlaybackOnClients:
          case AbilityMultiplayerModelType.MustBeRequestedByClientProcessOnServerPlaybackOnClients:
            break;
          default:
            ZenmevelDebugging.ProcessAssertionFailure( "AbilityTypeData::ctor: " + RawType.ToString() + " has MustBeProcessedByAllClients but multiplayer model is not (prefix)ProcessOnServerEchoToClients." );
            break;
        }
      }
      // Queued chunk-switch abilities are held to the same three server-processed models.
      if( CanQueueProcessChunkSwitchAbilityUse ) {
        // ExitToWorldMapChunk, for example, queues on the MayBeRequested model and passes without
        // an assertion.
        switch( multiplayerModelType ) {
          case AbilityMultiplayerModelType.MustBeRequestedByServerProcessOnServerPlaybackOnClients:
          case AbilityMultiplayerModelType.MayBeRequestedByClientOrServerProcessOnServerPlaybackOnClients:
          case AbilityMultiplayerModelType.MustBeRequestedByClientProcessOnServerPlaybackOnClients:
            break;
          default:
            ZenmevelDebugging.ProcessAssertionFailure( "AbilityTypeData::ctor: " + RawType.ToString() + " has CanQueueProcessChunkSwitchAbilityUse but multiplayer model is not (prefix)ProcessOnServerEchoToClients." );
            break;
        }
      }
      
      
      // Client-only abilities never log their rejected uses, whatever their case set.
      if( multiplayerModelType == AbilityMultiplayerModelType.ProcessOnClientOnly )
        SuppressRejectedAbilityUseMessages = true;//We don't usually care about the messages in these cases, since it is local only at any rate
      
      // Icons are loaded from "AbilityIcons/" plus the enum name at 32 pixels. Types that use a
      // large icon also load the same name with a "Large" suffix at 256 pixels. Cases that clear
      // hasAutoPopulatedIcons leave Icon, IconAnimator and LargeIcon null.
      if( hasAutoPopulatedIcons ) {
        if( isLargeIconUsed ) {
          // For Fireball the two keys are "AbilityIcons/Fireball" and
          // "AbilityIcons/FireballLarge", because adding an enum value to a string uses its name.
          Icon = Game.Instance.LoadImage( "AbilityIcons/" + BaseType, 32, CompressionType.OptionalCompressed, UnityEngine.TextureWrapMode.Clamp, false );
          IconAnimator = OtherAnimator.Create( Icon );          
          LargeIcon = Game.Instance.LoadImage( "AbilityIcons/" + BaseType + "Large", 256, CompressionType.OptionalCompressed, UnityEngine.TextureWrapMode.Clamp, false );
        } else {
          // For a type such as WarpFromMap, only "AbilityIcons/WarpFromMap" is loaded, and
          // LargeIcon stays null.
          Icon = Game.Instance.LoadImage( "AbilityIcons/" + BaseType, 32, CompressionType.OptionalCompressed, UnityEngine.TextureWrapMode.Clamp, false );
          IconAnimator = OtherAnimator.Create( Icon );
        }
      }
      // Without a localized name, the display name falls back to the raw enum text, so
      // BaseAbilityName is never left empty by this step.
      if( hasAutoPopulatedDisplayName )
        BaseAbilityName = Language.Current.GetValue( "AbilityType_Name_" + BaseType.ToString() );
      else
        BaseAbilityName = BaseType.ToString();
      // Without a localized description, BaseAbilityDescription keeps its empty default.
      if( hasAutoPopulatedDescription )
        BaseAbilityDescription = Language.Current.GetValue( "AbilityType_Desc_" + BaseType.ToString() );
      // Only supply items look up a where-to-find text; for all other types it stays empty.
      if( IsConsideredASupplyItem )
        WhereToFindDescription = Language.Current.GetValue( "AbilityType_WhereToFind_" + BaseType.ToString() );
      // Every craftable type is added to AllCraftingRecipes, and then gets developer warnings for
      // combinations that do not fit together. These warnings do not stop the registration.
      if( CanBeCrafted ) {
        AllCraftingRecipes.Add( this );
        if( Element == MagicElement.None )
          ZenmevelDebugging.TellTheDeveloper( "No element selected for craftable spell: " + BaseAbilityName );
        // Cooldowns was already asserted non-null above, so this branch is only reached when that
        // assertion did not stop execution.
        if( Cooldowns == null)
          ZenmevelDebugging.TellTheDeveloper( "Blank cooldowns for craftable spell: " + BaseAbilityName );
        else {
          // A craftable spell needs at least one cooldown in an ability-owned category. External,
          // healing-source and transmogrification categories alone are not enough.
          bool foundValidCooldown = false;
          // Fireball shows how this works: its RedOffensiveSpell entry has no case, so the flag
          // stays false, and then the OffensiveLongRangeSpell entry sets it and the loop stops.
          for( int i = 0; i < Cooldowns.Length; i++ ) {
            switch( Cooldowns[i].CooldownType ) {
              case CooldownType.LogisticalSpell:
              case CooldownType.DefensiveSpell:
              case CooldownType.MovementSpell:
              case CooldownType.SummonSpell:
              case CooldownType.OffensiveAreaOfEffectSpell:
              case CooldownType.OffensiveMeleeSpell:
              case CooldownType.OffensiveLongRangeSpell:
                foundValidCooldown = true;
                break;
              case CooldownType.ExternalSourceHealingSpell:
              case CooldownType.ExternalSourceLogisticalSpell:
              case CooldownType.TransmogrificationSpell:
                break;
            }//Intentionally not showing any cooldowns that are not ability-owned, since those would only be related to gems and similar
            // Stops at the first ability-owned category found; the order of the entries does not
            // change the outcome.
            if( foundValidCooldown ) break;//By not showing external or eqipment sources, they will not prevent a given type from being crafted
          }
          // For example, a set made only of element categories and ExternalSourceHealingSpell
          // finishes the loop with the flag still false and raises this warning.
          if( !foundValidCooldown ) 
            ZenmevelDebugging.TellTheDeveloper( "No crafting-visible cooldown category set for craftable spell: " + BaseAbilityName );
        }
      }
      
      // Collects every key bind that can fire an ability directly into one shared list, adding
      // each bind only once. For example, the shield spells all use Ingame_UseShield, and it is
      // stored once.
      if( CanBeTriggeredByKeyBinds != null ) {
        // DeployItem adds two binds in one pass, Ingame_UsePlatform and Ingame_UseCrate, provided
        // neither is already in the shared list.
        for( int i = 0; i < CanBeTriggeredByKeyBinds.Count; i++ ) {
          if( !KeyBindsThatCanDirectlyTriggerAbilities.Contains( CanBeTriggeredByKeyBinds[i] ) )
            KeyBindsThatCanDirectlyTriggerAbilities.Add( CanBeTriggeredByKeyBinds[i] );
        }
      }
      
      // In developer mode only, writes one balance line per craftable damaging spell that costs
      // mana. The divisor is the longest base cooldown among its entries. Fireball example: 24
      // attack over max(.75, .375) gives 32 DPS, and 32 / 38 mana gives about 0.84 DPS per mana.
      if( CanBeCrafted && Cooldowns != null && BaseManaCost > 0 && BaseAttack > 0 && Game.Instance.IsDeveloperMode ) {
        // Starts at 0 and keeps the largest BaseAmountOfCooldownNotForInGameUse. For CircleOfFire
        // the entries 1.5, .75 and .75 give 1.5.
        float cooldown = 0;
        for( int i = 0; i < Cooldowns.Length; i++ ) {
          if( Cooldowns[i].BaseAmountOfCooldownNotForInGameUse > cooldown ) cooldown = Cooldowns[i].BaseAmountOfCooldownNotForInGameUse;
        }
        float dps = BaseAttack / cooldown;
        float dpsPerMana = dps / BaseManaCost;
        // Each line goes to the developer error file "DPS.txt", with the enum name first and then
        // DPS, DPS per mana, attack, mana and the cooldown used.
        Configuration.WriteToErrorFileSingleLine( "DPS.txt",
          RawType.ToString(),
          "  DPS: " + dps +
          "  DPSPerMana: " + dpsPerMana +
          "  Atk: " + BaseAttack +
          "  Mana: " + BaseManaCost +
          "  Cool: " + cooldown
          );
      }
    }
  }
}
