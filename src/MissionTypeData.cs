/*
 * Builds one settings record per MissionType and answers questions about seeding missions of that
 * type. Initialize fills the static Lookup table once, creating each record through the
 * constructor, whose switch overrides the declared defaults: seeding permissions, unlock
 * conditions, dungeon generation style, condition lists and reward flags. The constructor then
 * reads the localized name and description. GetHasBeenUnlockedInCurrentWorld checks the record's
 * two unlock conditions against World.Instance. GetIsRegionEligibleForThisMissionType starts with
 * that check, then runs region, terrain and location checks, returning the first failure code or
 * Unknown when every check passes. GetIcon maps the type to a shared image.
 */
using System;
using System.Collections.Generic;
using Zenmevel.Universal;

public class MissionTypeData { 
	/// <summary>
	/// Indexed by (int)MissionType and sized by the Length sentinel, so every value from None up to
	/// but not including Length has a slot; slots stay null until Initialize fills them.
	/// </summary>
	public static MissionTypeData[] Lookup = new MissionTypeData[(int)MissionType.Length];
	/// <summary>
	/// Static so the test-override notice in the constructor is sent only once per process, not
	/// once per constructed type.
	/// </summary>
	private static bool hasWarnedOfTestSetup = false;

	public readonly MissionType Type;
	/// <summary>
	/// Set to Type at the start of the constructor. The LavaEscape, JourneyToPerfection,
	/// ScoutEscape and DraconiteDunk variants overwrite it with one member of their family, so all
	/// variants of a family carry the same value here.
	/// </summary>
	public MissionType TypeForUnlockComparisons;

	public InteriorGenerationData SpecializedInteriorGenerationData = null;
	
	public bool UsesRegionInteriorGenerationData = false;
	/// <summary>
	/// The name and description stay empty for the None and Length sentinels, because the
	/// constructor fills them only when ShouldRunDefaultInit is still true.
	/// </summary>
	public readonly string BaseName						= "";
	public readonly string BaseDescription				= "";
	/// <summary>
	/// No constructor case sets either flag, so both stay false for every type and the terrain
	/// checks near the end of GetIsRegionEligibleForThisMissionType reject every hostile or water
	/// region.
	/// </summary>
	public readonly bool MayBeSeededInHostileTerrain	= false;
	public readonly bool MayBeSeededInWaterTerrain		= false;
	public bool IsChunkMapToBeDisabled						= false;
	public bool CanSeedAsRescueMission					= false;
	/// <summary>
	/// The seeding flags start permissive. Each constructor case only clears the ones its type
	/// forbids, and StopAllRandomSeeding clears the two random ones together.
	/// </summary>
	public bool CanSeedRandomlyOnWorldMap				= true;
	public bool CanSeedRandomlyAsSecretMission			= true;
	public bool CanSeedAtSurface						= true;
	public bool CanSeedAtInterior						= true;
	public bool CanSeedAtUnderground					= true;
	/// <summary>
	/// None means no requirement, and GetHasBeenUnlockedInCurrentWorld skips the World lookup for
	/// it. The AtAll condition is checked for every caller, while the OnWorldMap condition is
	/// checked only when IsForSeedingOnWorldMap is true.
	/// </summary>
	public UnlockConditionType MustBeUnlockedByBeforeCanSeedAtAll		= UnlockConditionType.None;
	public UnlockConditionType MustBeUnlockedByBeforeCanSeedOnWorldMap	= UnlockConditionType.None;

	/// <summary>
	/// Guards Initialize so that later calls return at once instead of rebuilding Lookup.
	/// </summary>
	private static bool HasInitialized = false;
	/// <summary>
	/// Every real type is expected to replace None here; the constructor reports to the developer
	/// if the style is still None after default initialization.
	/// </summary>
	public readonly DungeonGenerationStyle RootDungeonGenerationStyle	= DungeonGenerationStyle.None;
	public readonly bool DeathMeansFailure								= false;
	/// <summary>
	/// Filled with Add in the constructor. readonly fixes only the list reference, so holders of a
	/// record can still change these lists' contents.
	/// </summary>
	public readonly List<OngoingConditionType> ConditionsAppliedToPlayersInsideMissionArea				= new List<OngoingConditionType>();
	public readonly List<OngoingConditionType> ConditionsAppliedToEnemyNonBossMonstersInsideMissionArea	= new List<OngoingConditionType>();
	public readonly List<OngoingConditionType> ConditionsAppliedToEnemyBossMonstersInsideMissionArea	= new List<OngoingConditionType>();
	public readonly List<OngoingConditionType> ConditionsAppliedToAlliedMinionsInsideMissionArea		= new List<OngoingConditionType>();
	public readonly bool DoNotApplyAutoConditionsInStagingArea									= false;
	public readonly bool DiminishesLightEmittingOngoingConditions								= false;
	public readonly bool ShouldNotGrantNonInherentRewards										= false;
	public readonly bool ShouldNotCauseCPIncrease												= false;
	public readonly bool ShouldNotAllowHealthDropsFromEnemies									= false;
	/// <summary>
	/// Empty for most types; Battleground adds HealingTouch and the three JourneyToPerfection
	/// variants add ClingingFetor.
	/// </summary>
	public readonly List<AbilityType> ForbiddenAbilityTypes										= new List<AbilityType>();
	/// <summary>
	/// Left empty except on the three ScoutEscape variants, which all set the same suffix.
	/// </summary>
	public readonly string DisplayPopupUponEntryLocaKeySuffix = "";

	/// <summary>
	/// Only RescueNPCInterior and RescueNPCUnderground set this to true.
	/// </summary>
	public readonly bool ShouldFinalizeOnFailOrAbandon									= false; //see functionality in MissionProgress.FinalizeMission and MissionProgress.AddMissionAbility for more on this

	public MissionTypeData( MissionType Type ) {
		this.Type = Type;
		this.TypeForUnlockComparisons = this.Type;
		// Cleared only for the None and Length sentinels. This skips the localization lookup and
		// the missing-style warning for them.
		bool ShouldRunDefaultInit = true;
		// Each case sets only the fields that differ from the declared defaults. A MissionType
		// member with no case falls to default, is reported, and keeps every default, including
		// RootDungeonGenerationStyle None.
		switch ( this.Type ) {
			case MissionType.None:
			case MissionType.Length:
				ShouldRunDefaultInit = false;
				// Sentinels get ImpossibleToUnlock so that GetHasBeenUnlockedInCurrentWorld goes
				// to World for them instead of passing them as unrestricted.
				this.MustBeUnlockedByBeforeCanSeedAtAll = UnlockConditionType.ImpossibleToUnlock;
				break;
			case MissionType.Deprecated_DoNotSeed_RareCommodity_BossTower:
				this.MustBeUnlockedByBeforeCanSeedAtAll = UnlockConditionType.ImpossibleToUnlock; //redundant
				this.RootDungeonGenerationStyle = DungeonGenerationStyle.BossTowerMission_GroundLevel;
				this.DeathMeansFailure = true;
				// Clearing random world-map and secret seeding leaves CanSeedAsRescueMission and
				// the CanSeedAt location flags untouched.
				this.StopAllRandomSeeding();
				break;
			case MissionType.Deprecated_DoNotSeed_RescueNPC_BossTower:
				this.MustBeUnlockedByBeforeCanSeedAtAll = UnlockConditionType.ImpossibleToUnlock; //redundant
				this.RootDungeonGenerationStyle = DungeonGenerationStyle.BossTowerMission_GroundLevel;
				this.DeathMeansFailure = true;
				this.StopAllRandomSeeding();
				break;
			case MissionType.Deprecated_DoNotSeed_BuildWindShelter_BossTower:
				this.MustBeUnlockedByBeforeCanSeedAtAll = UnlockConditionType.ImpossibleToUnlock; //redundant
				this.RootDungeonGenerationStyle = DungeonGenerationStyle.BossTowerMission_GroundLevel;
				this.DeathMeansFailure = true;
				this.StopAllRandomSeeding();
				break;
			case MissionType.Deprecated_DoNotSeed_RescueNPC_MutualBaseAttackBattleground:
				this.MustBeUnlockedByBeforeCanSeedAtAll = UnlockConditionType.ImpossibleToUnlock; //redundant
				this.RootDungeonGenerationStyle = DungeonGenerationStyle.MutualBaseAttackBattlegroundMission_GroundLevel;
				this.StopAllRandomSeeding();
				break;
			case MissionType.Deprecated_DoNotSeed_BuildWindShelter_MutualBaseAttackBattleground:
				this.MustBeUnlockedByBeforeCanSeedAtAll = UnlockConditionType.ImpossibleToUnlock; //redundant
				this.RootDungeonGenerationStyle = DungeonGenerationStyle.MutualBaseAttackBattlegroundMission_GroundLevel;
				this.StopAllRandomSeeding();
				break;
			case MissionType.StealthAssassinationInterior:
				this.MustBeUnlockedByBeforeCanSeedAtAll = UnlockConditionType.WinNumberOfMissions_2;
				this.RootDungeonGenerationStyle = DungeonGenerationStyle.InteriorStealthAssassinationMission;
				this.DeathMeansFailure = true;
				// Stealth variants give players an enemy-detection condition, make non-boss
				// enemies hit harder and make bosses take more damage. The interior and
				// underground cases add identical entries.
				this.ConditionsAppliedToPlayersInsideMissionArea.Add( OngoingConditionType.EnemyDetectionRangeReduction_Mission_80 );
				this.ConditionsAppliedToEnemyNonBossMonstersInsideMissionArea.Add( OngoingConditionType.OutgoingDamageIncrease_Mission_600 );
				this.ConditionsAppliedToEnemyBossMonstersInsideMissionArea.Add( OngoingConditionType.IncomingDamageIncrease_Mission_200 );
				this.DiminishesLightEmittingOngoingConditions = true;
				this.UsesRegionInteriorGenerationData = true;
				// Location-specific variants clear the CanSeedAt flags for the other two places,
				// leaving only their own location seedable; this case keeps only interior.
				this.CanSeedAtSurface = false;
				this.CanSeedAtUnderground = false;
				break;
			case MissionType.StealthAssassinationUnderground:
				this.MustBeUnlockedByBeforeCanSeedAtAll = UnlockConditionType.WinNumberOfMissions_2;
				this.RootDungeonGenerationStyle = DungeonGenerationStyle.UndergroundStealthAssassinationMission;
				this.DeathMeansFailure = true;
				this.ConditionsAppliedToPlayersInsideMissionArea.Add( OngoingConditionType.EnemyDetectionRangeReduction_Mission_80 );
				this.ConditionsAppliedToEnemyNonBossMonstersInsideMissionArea.Add( OngoingConditionType.OutgoingDamageIncrease_Mission_600 );
				this.ConditionsAppliedToEnemyBossMonstersInsideMissionArea.Add( OngoingConditionType.IncomingDamageIncrease_Mission_200 );
				this.DiminishesLightEmittingOngoingConditions = true;
				this.CanSeedAtInterior = false;
				this.CanSeedAtSurface = false;
				break;
			case MissionType.BuildWindShelter:
				this.RootDungeonGenerationStyle = DungeonGenerationStyle.BuildWindShelterMission_GroundLevel;
				this.DeathMeansFailure = true;
				this.ShouldNotGrantNonInherentRewards = true;
				this.ShouldNotCauseCPIncrease = true;
				this.StopAllRandomSeeding();
				break;
			case MissionType.RescueNPCInterior:
				this.RootDungeonGenerationStyle = DungeonGenerationStyle.InteriorNPCRescueMission;
				// The rescue variants turn off both random seeding paths and turn on
				// CanSeedAsRescueMission, so of the flags set here only rescue seeding stays
				// enabled.
				this.ShouldFinalizeOnFailOrAbandon = true;
				this.DeathMeansFailure = true;
				this.ShouldNotGrantNonInherentRewards = true;
				this.ShouldNotCauseCPIncrease = true;
				this.UsesRegionInteriorGenerationData = true;
				this.CanSeedRandomlyOnWorldMap = false;
				this.CanSeedRandomlyAsSecretMission = false;
				this.CanSeedAtSurface = false;
				this.CanSeedAtUnderground = false;
				this.CanSeedAsRescueMission = true;
				this.IsChunkMapToBeDisabled = true;
				break;
			case MissionType.RescueNPCUnderground:
				this.RootDungeonGenerationStyle = DungeonGenerationStyle.UndergroundNPCRescueMission;
				this.ShouldFinalizeOnFailOrAbandon = true;
				this.DeathMeansFailure = true;
				this.ShouldNotGrantNonInherentRewards = true;
				this.ShouldNotCauseCPIncrease = true;
				this.UsesRegionInteriorGenerationData = true;
				this.CanSeedRandomlyOnWorldMap = false;
				this.CanSeedRandomlyAsSecretMission = false;
				this.CanSeedAtSurface = false;
				this.CanSeedAtInterior = false;
				this.CanSeedAsRescueMission = true;
				this.IsChunkMapToBeDisabled = true;
				break;
			case MissionType.BossTower:
				this.RootDungeonGenerationStyle = DungeonGenerationStyle.BossTowerMission_GroundLevel;
				this.DeathMeansFailure = true;
				this.UsesRegionInteriorGenerationData = true;
				this.CanSeedAtInterior = false;
				this.CanSeedAtUnderground = false;
				break;
			case MissionType.Battleground:
				this.MustBeUnlockedByBeforeCanSeedAtAll = UnlockConditionType.WinNumberOfMissions_3;
				this.RootDungeonGenerationStyle = DungeonGenerationStyle.MutualBaseAttackBattlegroundMission_GroundLevel;
				// Battleground is the only case that blocks health drops, forbids an ability and
				// buffs allied minions; it leaves random world-map seeding on and clears secret
				// seeding.
				this.ShouldNotAllowHealthDropsFromEnemies = true;
				this.ConditionsAppliedToAlliedMinionsInsideMissionArea.Add( OngoingConditionType.ShotSpeedIncrease_Mission_150 );
				this.ConditionsAppliedToAlliedMinionsInsideMissionArea.Add( OngoingConditionType.ShotTimeToLiveDecrease_Mission_60 );
				this.CanSeedRandomlyAsSecretMission = false;
				this.CanSeedAtInterior = false;
				this.CanSeedAtUnderground = false;
				this.ForbiddenAbilityTypes.Add( AbilityType.HealingTouch );
				break;
			case MissionType.BossGangInterior:
				this.MustBeUnlockedByBeforeCanSeedAtAll = UnlockConditionType.WinNumberOfMissions_BossTower_10;
				this.RootDungeonGenerationStyle = DungeonGenerationStyle.InteriorBossGangMission;
				this.DeathMeansFailure = true;
				this.UsesRegionInteriorGenerationData = true;
				this.CanSeedAtSurface = false;
				this.CanSeedAtUnderground = false;
				break;
			case MissionType.BossGangUnderground:
				this.MustBeUnlockedByBeforeCanSeedAtAll = UnlockConditionType.WinNumberOfMissions_BossTower_10;
				this.RootDungeonGenerationStyle = DungeonGenerationStyle.UndergroundBossGangMission;
				this.DeathMeansFailure = true;
				this.UsesRegionInteriorGenerationData = true;
				this.CanSeedAtSurface = false;
				this.CanSeedAtInterior = false;
				break;
			case MissionType.LavaEscapeInterior:
				// Two gates apply. The AtAll condition must hold for any eligibility check, and
				// the OnWorldMap condition is added only for world-map-style creation, so this
				// type can pass for other creation types before it can be seeded on the world map.
				this.TypeForUnlockComparisons = MissionType.LavaEscapeInterior;
				this.MustBeUnlockedByBeforeCanSeedAtAll = UnlockConditionType.WinNumberOfMissions_Battleground_3;
				this.MustBeUnlockedByBeforeCanSeedOnWorldMap = UnlockConditionType.WinNumberOfMissions_LavaEscape_10;
				this.RootDungeonGenerationStyle = DungeonGenerationStyle.InteriorLavaEscapeMission;
				this.DeathMeansFailure = true;
				this.UsesRegionInteriorGenerationData = true;
				this.CanSeedAtSurface = false;
				this.CanSeedAtUnderground = false;
				this.IsChunkMapToBeDisabled = true;
				break;
			case MissionType.LavaEscapeUnderground:
				this.TypeForUnlockComparisons = MissionType.LavaEscapeInterior;
				this.MustBeUnlockedByBeforeCanSeedAtAll = UnlockConditionType.WinNumberOfMissions_Battleground_3;
				this.MustBeUnlockedByBeforeCanSeedOnWorldMap = UnlockConditionType.WinNumberOfMissions_LavaEscape_10;
				this.RootDungeonGenerationStyle = DungeonGenerationStyle.UndergroundLavaEscapeMission;
				this.DeathMeansFailure = true;
				this.UsesRegionInteriorGenerationData = true;
				this.CanSeedAtSurface = false;
				this.CanSeedAtInterior = false;
				this.IsChunkMapToBeDisabled = true;
				break;
			case MissionType.UmbraVortexUnderground:
				this.MustBeUnlockedByBeforeCanSeedAtAll = UnlockConditionType.WinNumberOfMissions_BossTower_3;
				this.MustBeUnlockedByBeforeCanSeedOnWorldMap = UnlockConditionType.UnlockedWhenContinentCountReaches_2;
				this.RootDungeonGenerationStyle = DungeonGenerationStyle.UndergroundUmbraVortexMission;
				this.DeathMeansFailure = true;
				this.UsesRegionInteriorGenerationData = true;
				this.CanSeedRandomlyOnWorldMap = true;
				this.CanSeedAtSurface = false;
				this.CanSeedAtInterior = false;
				break;
			case MissionType.SurfaceSupplyDepotMeteorStormMission:
				this.RootDungeonGenerationStyle = DungeonGenerationStyle.SupplyDepotMeteorStormMission_GroundLevel;
				this.MustBeUnlockedByBeforeCanSeedAtAll = UnlockConditionType.WinNumberOfMissions_6;
				this.CanSeedAtInterior = false;
				this.CanSeedAtUnderground = false;
				break;
			case MissionType.FixTheAnachronismsInterior:
				this.MustBeUnlockedByBeforeCanSeedAtAll = UnlockConditionType.WinNumberOfMissions_3;
				this.RootDungeonGenerationStyle = DungeonGenerationStyle.InteriorFixTheAnachronismsMission;
				this.DeathMeansFailure = true;
				this.UsesRegionInteriorGenerationData = true;
				this.CanSeedAtSurface = false;
				this.CanSeedAtUnderground = false;
				break;
			case MissionType.FixTheAnachronismsUnderground:
				this.MustBeUnlockedByBeforeCanSeedAtAll = UnlockConditionType.WinNumberOfMissions_3;
				this.RootDungeonGenerationStyle = DungeonGenerationStyle.UndergroundFixTheAnachronismsMission;
				this.DeathMeansFailure = true;
				this.UsesRegionInteriorGenerationData = true;
				this.CanSeedAtSurface = false;
				this.CanSeedAtInterior = false;
				break;
			// All three JourneyToPerfection members share this block for the unlock gates,
			// condition lists, forbidden ability and family comparison type. The nested switch
			// then picks the per-location generation style and seeding flags.
			case MissionType.JourneyToPerfectionSurface:
			case MissionType.JourneyToPerfectionInterior:
			case MissionType.JourneyToPerfectionUnderground:
				this.TypeForUnlockComparisons = MissionType.JourneyToPerfectionSurface;
				this.MustBeUnlockedByBeforeCanSeedAtAll = UnlockConditionType.WinNumberOfMissions_16;
				this.MustBeUnlockedByBeforeCanSeedOnWorldMap = UnlockConditionType.WinNumberOfMissions_JourneyToPerfection_5;
				this.UsesRegionInteriorGenerationData = true;
				this.ConditionsAppliedToPlayersInsideMissionArea.Add( OngoingConditionType.OutgoingDamageIncrease_Mission_10000 );
				this.ConditionsAppliedToEnemyNonBossMonstersInsideMissionArea.Add( OngoingConditionType.IncomingDamageIncrease_Mission_10000 );
				this.ConditionsAppliedToEnemyBossMonstersInsideMissionArea.Add( OngoingConditionType.IncomingDamageIncrease_Mission_10000 );
				this.IsChunkMapToBeDisabled = true;
				this.ForbiddenAbilityTypes.Add( AbilityType.ClingingFetor );
				// Re-switches on this.Type because the outer case matched three members; each
				// inner case mirrors the style and location pattern of the separate per-variant
				// cases elsewhere.
				switch (this.Type) {
					case MissionType.JourneyToPerfectionSurface:
						this.RootDungeonGenerationStyle = DungeonGenerationStyle.JourneyToPerfection_GroundLevel;
						this.CanSeedAtInterior = false;
						this.CanSeedAtUnderground = false;
						break;
					case MissionType.JourneyToPerfectionInterior:
						this.RootDungeonGenerationStyle = DungeonGenerationStyle.InteriorJourneyToPerfection;
						this.CanSeedAtSurface = false;
						this.CanSeedAtUnderground = false;						
						break;
					case MissionType.JourneyToPerfectionUnderground:
						this.RootDungeonGenerationStyle = DungeonGenerationStyle.UndergroundJourneyToPerfection;
						this.CanSeedAtSurface = false;
						this.CanSeedAtInterior = false;
						break;
				}
				break;
			case MissionType.ScoutEscapeSurface:
				this.TypeForUnlockComparisons = MissionType.ScoutEscapeSurface;
				this.RootDungeonGenerationStyle = DungeonGenerationStyle.ScoutEscape_GroundLevel;
				this.UsesRegionInteriorGenerationData = true;
				this.ConditionsAppliedToPlayersInsideMissionArea.Add( OngoingConditionType.ForcedIntoPlayerBatForm_Mission );
				// The forced bat-form condition is added to the player list, and
				// DoNotApplyAutoConditionsInStagingArea is set alongside it on all three
				// ScoutEscape variants.
				this.DoNotApplyAutoConditionsInStagingArea = true;
				this.DisplayPopupUponEntryLocaKeySuffix = "ScoutEscape";
				this.IsChunkMapToBeDisabled = true;
				this.CanSeedAtInterior = false;
				this.CanSeedAtUnderground = false;
				this.StopAllRandomSeeding();
				break;
			case MissionType.ScoutEscapeInterior:
				this.TypeForUnlockComparisons = MissionType.ScoutEscapeSurface;
				this.RootDungeonGenerationStyle = DungeonGenerationStyle.InteriorScoutEscape;
				this.UsesRegionInteriorGenerationData = true;
				this.ConditionsAppliedToPlayersInsideMissionArea.Add( OngoingConditionType.ForcedIntoPlayerBatForm_Mission );
				this.DoNotApplyAutoConditionsInStagingArea = true;
				this.DisplayPopupUponEntryLocaKeySuffix = "ScoutEscape";
				this.IsChunkMapToBeDisabled = true;
				this.CanSeedAtSurface = false;
				this.CanSeedAtUnderground = false;
				this.StopAllRandomSeeding();
				break;
			case MissionType.ScoutEscapeUnderground:
				this.TypeForUnlockComparisons = MissionType.ScoutEscapeSurface;
				this.RootDungeonGenerationStyle = DungeonGenerationStyle.UndergroundScoutEscape;
				this.UsesRegionInteriorGenerationData = true;
				this.ConditionsAppliedToPlayersInsideMissionArea.Add( OngoingConditionType.ForcedIntoPlayerBatForm_Mission );
				this.DoNotApplyAutoConditionsInStagingArea = true;
				this.DisplayPopupUponEntryLocaKeySuffix = "ScoutEscape";
				this.IsChunkMapToBeDisabled = true;
				this.CanSeedAtSurface = false;
				this.CanSeedAtInterior = false;
				this.StopAllRandomSeeding();
				break;
			case MissionType.DraconiteDunkSurface:
				this.TypeForUnlockComparisons = MissionType.DraconiteDunkSurface;
				this.RootDungeonGenerationStyle = DungeonGenerationStyle.DraconiteDunk_GroundLevel;
				this.UsesRegionInteriorGenerationData = true;
				this.CanSeedAtInterior = false;
				this.CanSeedAtUnderground = false;
				this.StopAllRandomSeeding();
				break;
			case MissionType.DraconiteDunkInterior:
				this.TypeForUnlockComparisons = MissionType.DraconiteDunkSurface;
				this.RootDungeonGenerationStyle = DungeonGenerationStyle.InteriorDraconiteDunk;
				this.UsesRegionInteriorGenerationData = true;
				this.CanSeedAtSurface = false;
				this.CanSeedAtUnderground = false;
				this.StopAllRandomSeeding();
				break;
			case MissionType.DraconiteDunkUnderground:
				this.TypeForUnlockComparisons = MissionType.DraconiteDunkSurface;
				this.RootDungeonGenerationStyle = DungeonGenerationStyle.UndergroundDraconiteDunk;
				this.UsesRegionInteriorGenerationData = true;
				this.CanSeedAtSurface = false;
				this.CanSeedAtInterior = false;
				this.StopAllRandomSeeding();
				break;
			case MissionType.SabotageIcePiratePatrolShip:
				// Uses the same generation style and reward flags as BuildWindShelter. Its
				// eligibility differs: it needs an environmental threat at the region's
				// coordinates, which is checked in GetIsRegionEligibleForThisMissionType.
				this.RootDungeonGenerationStyle = DungeonGenerationStyle.BuildWindShelterMission_GroundLevel;
				this.DeathMeansFailure = true;
				this.ShouldNotGrantNonInherentRewards = true;
				this.ShouldNotCauseCPIncrease = true;
				this.StopAllRandomSeeding();
				break;
			default:
				// Reports the missing case, then continues with default settings, so construction
				// still finishes and Lookup gets an entry.
				ZenmevelDebugging.TellTheDeveloper("MissionTypeData.ctor: no switch case defined for MissionType '" + this.Type.ToString() + "'!" );
				break;
				
		}

		// While Override is None the block is skipped. Set to a type, it makes
		// CanSeedRandomlyOnWorldMap true only on that type's record and false on all others, and
		// clears that type's two unlock conditions. It runs after the switch, so it replaces any
		// StopAllRandomSeeding result.
		MissionType Override = MissionType.None; //set to None for release builds, but to a specific type for testing
		if ( Override != MissionType.None ) { 
			this.CanSeedRandomlyOnWorldMap = this.Type == Override;
			if ( Override == this.Type ) {
				this.MustBeUnlockedByBeforeCanSeedAtAll = UnlockConditionType.None;
				this.MustBeUnlockedByBeforeCanSeedOnWorldMap = UnlockConditionType.None;
			}
			// The flag is static, so even though every record runs this block while Override is
			// set, only the first one sends the notice.
			if ( !hasWarnedOfTestSetup ) { 
				hasWarnedOfTestSetup = true;
				ZenmevelDebugging.TellTheDeveloper( "Note: only will spawn missions of type '" + Override + "' on world map!  If you're seeing this in a release build, the developers really messed up." );
			}
		}
		if ( ShouldRunDefaultInit ) { 
			// Keys are built from the enum name, so BossTower reads "Mission_Name_BossTower" and
			// "Mission_Desc_BossTower". Language.Current must be available before Initialize runs.
			this.BaseName = Language.Current.GetValueOnce( "Mission_Name_" + this.Type );
			this.BaseDescription = Language.Current.GetValueOnce( "Mission_Desc_" + this.Type );
			// Catches a case that set other fields but forgot the generation style, and a type
			// that fell through to default.
			if ( this.RootDungeonGenerationStyle == DungeonGenerationStyle.None )
				ZenmevelDebugging.TellTheDeveloper("MissionTypeData.ctor: no RootDungeonGenerationStyle defined for MissionType '" + this.Type.ToString() + "'!" );
		}
	}
	/// <summary>
	/// Used by cases that should appear only through non-random creation paths; only the two random
	/// flags are changed.
	/// </summary>
	private void StopAllRandomSeeding() {
		this.CanSeedRandomlyOnWorldMap = false;
		this.CanSeedRandomlyAsSecretMission = false;
	}
	/// <summary>
	/// Returns false on the first gate that is set and not unlocked in World.Instance. Example:
	/// LavaEscapeInterior with its AtAll condition unlocked but its OnWorldMap condition not
	/// unlocked returns true when called with false and false when called with true.
	/// </summary>
	public bool GetHasBeenUnlockedInCurrentWorld( bool IsForSeedingOnWorldMap ) {
		if ( this.MustBeUnlockedByBeforeCanSeedAtAll != UnlockConditionType.None &&
			!World.Instance.GetIsConditionUnlocked( this.MustBeUnlockedByBeforeCanSeedAtAll ) )
			return false;

		// The world-map gate applies only when the caller asks for world-map seeding; otherwise
		// the AtAll gate alone decides.
		if ( IsForSeedingOnWorldMap &&
			this.MustBeUnlockedByBeforeCanSeedOnWorldMap != UnlockConditionType.None &&
			!World.Instance.GetIsConditionUnlocked( this.MustBeUnlockedByBeforeCanSeedOnWorldMap ) )
			return false;

		return true;
	}

	/// <summary>
	/// Deprecated members share icons with their current counterparts. A type with no case is
	/// reported and gets a generic unit image rather than null.
	/// </summary>
	public GameImage GetIcon() {
		switch ( this.Type ) {
			case MissionType.Deprecated_DoNotSeed_RareCommodity_BossTower:
			case MissionType.Deprecated_DoNotSeed_RescueNPC_BossTower:
			case MissionType.Deprecated_DoNotSeed_BuildWindShelter_BossTower:
			case MissionType.BossTower:
				return MacrogameLocationTypeData.imgBossTower;
			case MissionType.BossGangInterior:
			case MissionType.BossGangUnderground:
				return MacrogameLocationTypeData.imgBossGang;
			case MissionType.LavaEscapeInterior:
			case MissionType.LavaEscapeUnderground:
				return MacrogameLocationTypeData.imgLavaEscape;
			case MissionType.UmbraVortexUnderground:
				return MacrogameLocationTypeData.imgUmbraVortex;
			case MissionType.SurfaceSupplyDepotMeteorStormMission:
				return MacrogameLocationTypeData.imgSupplyDepotMeteorStorm;
			case MissionType.FixTheAnachronismsInterior:
			case MissionType.FixTheAnachronismsUnderground:
				return MacrogameLocationTypeData.imgFixTheAnachronisms;
			case MissionType.JourneyToPerfectionSurface:
			case MissionType.JourneyToPerfectionInterior:
			case MissionType.JourneyToPerfectionUnderground:
				return MacrogameLocationTypeData.imgJourneyToPerfection;
			case MissionType.ScoutEscapeSurface:
			case MissionType.ScoutEscapeInterior:
			case MissionType.ScoutEscapeUnderground:
				return MacrogameLocationTypeData.imgScoutEscape;
			case MissionType.DraconiteDunkSurface:
			case MissionType.DraconiteDunkInterior:
			case MissionType.DraconiteDunkUnderground:
				return MacrogameLocationTypeData.imgDraconiteDunk;
			case MissionType.Deprecated_DoNotSeed_RescueNPC_MutualBaseAttackBattleground:
			case MissionType.Deprecated_DoNotSeed_BuildWindShelter_MutualBaseAttackBattleground:
			case MissionType.Battleground:
				return MacrogameLocationTypeData.imgBattlefield;
			case MissionType.StealthAssassinationInterior:
			case MissionType.StealthAssassinationUnderground:
				return MacrogameLocationTypeData.imgStealthAssassination;
			case MissionType.SabotageIcePiratePatrolShip:
				return MacrogameLocationTypeData.imgSabotageIcePiratePatrolShip;
			case MissionType.RescueNPCInterior:
			case MissionType.RescueNPCUnderground:
				return MacrogameLocationTypeData.imgNPC;
			case MissionType.BuildWindShelter:
				return MacrogameLocationTypeData.imgWindShelter;
			default:
				ZenmevelDebugging.TellTheDeveloper("GetIcon: no switch case defined for MissionType '" + this.Type.ToString() + "'!");
				return CommonStrategyAndCityMembers.imgHostileTacticalUnit;
		}
	}
	/// <summary>
	/// HasInitialized is set before the loop, so a second call returns at once even if the first
	/// call did not finish, and any slot it had not reached stays null.
	/// </summary>
	public static void Initialize() {
		if ( HasInitialized ) return;
		HasInitialized = true;

		// Type++ steps through integer values one by one, so every value from None up to Length
		// gets a record, and a value with no named member would go through the constructor's
		// default case.
		for ( MissionType Type = MissionType.None; Type < MissionType.Length; Type++ )
			Lookup[(int)Type] = new MissionTypeData( Type );
	}
	/// <summary>
	/// Runs checks in a fixed order and returns the code of the first that fails; Unknown means
	/// every check passed. Most checks come in pairs: the live test on Region, then a test on
	/// Result that repeats the same code when Result is supplied, not being generated by this
	/// process, and already holds that failure.
	/// </summary>
	public AbilityUseResultType GetIsRegionEligibleForThisMissionType( Region Region, int ForTier, MissionCreationType CreationType, AbilityUseResult Result ) {
		// CreationType values below GuardianPower count as world-map-style creation. The same comparison is
		// passed as IsForSeedingOnWorldMap, so the order of MissionCreationType members decides
		// which unlock conditions apply.
		if ( !this.GetHasBeenUnlockedInCurrentWorld( CreationType < MissionCreationType.GuardianPower ) )
			return AbilityUseResultType.FailedDueToMissionTypeNotYetUnlocked;
		// This reuse of a stored result is the pattern that follows each live check below, so a
		// failure already recorded in Result is reported again even if the live test passes now.
		if ( Result != null && !Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.FailedDueToMissionTypeNotYetUnlocked )
			return AbilityUseResultType.FailedDueToMissionTypeNotYetUnlocked;

		if ( Region.TypeData.Type == RegionType.DeepSeaPort ) //no missions in the deep sea port
			return AbilityUseResultType.FailedDueToTargetRegionNotOfEligibleType;
		if ( Result != null && !Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.FailedDueToTargetRegionNotOfEligibleType )
			return AbilityUseResultType.FailedDueToTargetRegionNotOfEligibleType;

		
		// Only world-map-style creation types are refused when the region already has an available
		// non-secret mission. GuardianPower and later creation types may add a mission alongside
		// it.
		if ( CreationType < MissionCreationType.GuardianPower ) {
			if ( Region.GetAvailableNonSecretMission() != null )
				return AbilityUseResultType.FailedDueToTargetRegionAlreadyHasAvailableMission;
			if ( Result != null && !Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.FailedDueToTargetRegionAlreadyHasAvailableMission )
				return AbilityUseResultType.FailedDueToTargetRegionAlreadyHasAvailableMission;
		}
		// Applies only to WorldMap itself, not to every type below GuardianPower. Wind-event
		// regions and ocean shallows stay closed until their game mechanic reports unlocked.
		if ( CreationType == MissionCreationType.WorldMap ) {
			if ( !GameMechanicTypeData.Lookup[(int)GameMechanicType.WorldMapMissionsInWindstorms].IsUnlockedCalculated &&
				 Region.GetIsHavingWindEvent() )
				return AbilityUseResultType.FailedDueToTargetRegionNotBeingEligibleForWorldMapMissionsUntilRelevantGameplayMechanicUnlocked;
			if ( !GameMechanicTypeData.Lookup[(int)GameMechanicType.WorldMapMissionsInOceanShallows].IsUnlockedCalculated &&
				 Region.TypeData.Type == RegionType.OceanShallows )
				return AbilityUseResultType.FailedDueToTargetRegionNotBeingEligibleForWorldMapMissionsUntilRelevantGameplayMechanicUnlocked;
		}

		// Type-specific requirements. The types listed with a bare break, like any type without a
		// case, add no requirement here.
		switch ( this.Type ) {
			case MissionType.Deprecated_DoNotSeed_RareCommodity_BossTower:
				// Draws a candidate material from Configuration.PermanentRandom for ForTier. Only
				// a None result fails; the drawn material is not kept.
				if ( Region.TypeData.GetRandomMaterialTypeForArcaneIngredients( Configuration.PermanentRandom, ForTier, CreationType == MissionCreationType.WorldMap ) == MaterialType.None )
					return AbilityUseResultType.FailedDueToTargetRegionNotHavingAnyEligibleRareCommodities;
				break;
			case MissionType.Deprecated_DoNotSeed_BuildWindShelter_BossTower:
			case MissionType.Deprecated_DoNotSeed_BuildWindShelter_MutualBaseAttackBattleground:
			case MissionType.BuildWindShelter:
				if ( !Region.TypeData.CanIncludeMacrogameLocations )
					return AbilityUseResultType.FailedDueToTargetRegionCannotHaveMacrogameLocations;
				if ( Result != null && !Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.FailedDueToTargetRegionCannotHaveMacrogameLocations )
					return AbilityUseResultType.FailedDueToTargetRegionCannotHaveMacrogameLocations;
				if ( !Region.TypeData.CanIncludeHumanUsableSites )
					return AbilityUseResultType.FailedDueToTargetRegionCannotHaveHumanUsableSites;
				if ( Result != null && !Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.FailedDueToTargetRegionCannotHaveHumanUsableSites )
					return AbilityUseResultType.FailedDueToTargetRegionCannotHaveHumanUsableSites;
				break;
			case MissionType.Deprecated_DoNotSeed_RescueNPC_BossTower:
			case MissionType.Deprecated_DoNotSeed_RescueNPC_MutualBaseAttackBattleground:
			case MissionType.RescueNPCInterior:
			case MissionType.RescueNPCUnderground:
				// A region type with no FromTimePeriod fails before the table lookup. Otherwise
				// the rescuable NPC list for that period must exist and be non-empty.
				if ( Region.TypeData.FromTimePeriod == TimePeriod.None )
					return AbilityUseResultType.FailedDueToNoSurvivorsCanEverBeInThatRegion; //we don't have an INTERIOR time period
				{ List<GameEntityType> TypesForThatTimePeriod = GameEntityTypeActorSubData.RescuableNPCTypesByTimePeriod[(int)Region.TypeData.FromTimePeriod];
					if ( TypesForThatTimePeriod == null || TypesForThatTimePeriod.Count <= 0 )
						return AbilityUseResultType.FailedDueToNoSurvivorsCanEverBeInThatRegion; //no NPCs to save in this time period
				}
				break;
			case MissionType.SabotageIcePiratePatrolShip:
				// Looks up the continent's environmental threat at the region's world-map
				// coordinates; a null result means no ship to sabotage there.
				if ( Region.SuperRegion.Continent.GetEnvironmentalThreatAt( Region.WorldMapCoordinateX, Region.WorldMapCoordinateY ) == null )
					return AbilityUseResultType.FailedDueToTargetRegionNotHavingAnIcePiratePatrolShip;
				break;
			case MissionType.StealthAssassinationInterior:
			case MissionType.StealthAssassinationUnderground:
			case MissionType.BossTower:
			case MissionType.Battleground:
				break;
		}

		// Because both terrain flags are false on every record, these two checks reject any
		// hostile or water region for all types.
		if ( !this.MayBeSeededInHostileTerrain && Region.TypeData.IsHostileTerrain )
			return AbilityUseResultType.FailedDueToTargetRegionBeingHostileTerrainAndMissionTypeNotAllowedInHostileTerrain;
		if ( Result != null && !Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.FailedDueToTargetRegionBeingHostileTerrainAndMissionTypeNotAllowedInHostileTerrain )
			return AbilityUseResultType.FailedDueToTargetRegionBeingHostileTerrainAndMissionTypeNotAllowedInHostileTerrain;

		if ( !this.MayBeSeededInWaterTerrain && Region.TypeData.IsWaterTerrain )
			return AbilityUseResultType.FailedDueToTargetRegionBeingWaterTerrainAndMissionTypeNotAllowedInWaterTerrain;
		if ( Result != null && !Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.FailedDueToTargetRegionBeingWaterTerrainAndMissionTypeNotAllowedInWaterTerrain )
			return AbilityUseResultType.FailedDueToTargetRegionBeingWaterTerrainAndMissionTypeNotAllowedInWaterTerrain;
		// A null location list skips every location check. Otherwise locations are scanned in
		// order, and the first one that breaks a rule decides the returned code.
		if ( Region.MacrogameLocations != null ) {
			MacrogameLocation Location;
			for ( int i = 0; i < Region.MacrogameLocations.Count; i++ ) {
				Location = Region.MacrogameLocations[i];
				switch ( this.Type ) {
					case MissionType.Deprecated_DoNotSeed_BuildWindShelter_BossTower:
					case MissionType.Deprecated_DoNotSeed_BuildWindShelter_MutualBaseAttackBattleground:
					case MissionType.BuildWindShelter:
						// Wind-shelter types may not share a region with an existing
						// HumanUsableSite.
						if ( Location.TypeData.Type == MacrogameLocationType.HumanUsableSite )
							return AbilityUseResultType.FailedDueToTargetRegionAlreadyHasHumanUsableSite;
						if ( Result != null && !Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.FailedDueToTargetRegionAlreadyHasHumanUsableSite )
							return AbilityUseResultType.FailedDueToTargetRegionAlreadyHasHumanUsableSite;
						break;
					case MissionType.Deprecated_DoNotSeed_RescueNPC_MutualBaseAttackBattleground:
						break;
				}

				// Only world-map-style creation is blocked by a location whose type forbids
				// non-secret missions in its region.
				if ( CreationType < MissionCreationType.GuardianPower ) {
					if ( Location.TypeData.DoesNotAllowNonSecretMissionsToBeSeededInSameRegion )
						return AbilityUseResultType.FailedDueToTargetRegionHavingMacrogameLocationThatDoesNotAllowSeedingOfMissions;
					if ( Result != null && !Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.FailedDueToTargetRegionHavingMacrogameLocationThatDoesNotAllowSeedingOfMissions )
						return AbilityUseResultType.FailedDueToTargetRegionHavingMacrogameLocationThatDoesNotAllowSeedingOfMissions;
				}
			}
		}

		return AbilityUseResultType.Unknown; //means we're eligible!
	}
}
