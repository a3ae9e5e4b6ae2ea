/*
 * Sets up the per-type data for static world objects such as trees, bushes, props, mineral veins,
 * fences, buildings, passages, doors and map markers, and builds interior dungeons for buildings
 * on request. InitializeType takes a GameEntityTypeData, and its Type selects one branch of a
 * large switch. Each branch writes collision, seeding, drop, sound and light settings into that
 * shared TypeData and into this object's own fields, and picks an image Path and an AnimatorDict
 * size. After the switch, the size decides whether one image or several numbered pieces are loaded
 * into Animators. It also fills in default collision extents when the branch left them at zero.
 * Branches that call SetInteriorFloorplanScript leave InteriorGen set, and CreateInteriorDungeon
 * needs it; without it that method returns null.
 */
using System;
using System.IO;
using Zenmevel.Universal;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// InitializeType writes per-type settings into two places, the instance fields below and the
/// GameEntityTypeData it is given. A branch may set either one, so a maintainer looking for a
/// setting has to check both. Code that reads these fields sees the values fixed by the branch
/// matching the type.
/// </summary>
public class GameEntityTypeStaticObjectSubData {
	/// <summary>
	/// A static field, so every instance shares this one generator. It starts with seed 0, and
	/// CreateInteriorDungeon reseeds it from the containing entity's ID on each call, which changes
	/// its state for all instances at once.
	/// </summary>
	private static MersenneTwister workingRandom = new MersenneTwister( 0 );

	/// <summary>
	/// Filled at the end of InitializeType. It holds one entry for the single-image sizes (d32
	/// through d1024) and NumPerRow entries for the multi-piece sizes. It stays null when Path is
	/// empty, when AnimatorDict is None, or when an assertion returns early.
	/// </summary>
	public OtherAnimator[] Animators;
	public int CanHouseThisManyNPCs;
	public int LaborRequiredToBuild;

	/// <summary>
	/// None until a branch picks a size. The value sets the square image size used for loading and
	/// for the default collision extents; d256, for example, gives 256. If it is still None after
	/// the switch, no image is loaded.
	/// </summary>
	public AnimatorDict AnimatorDict = AnimatorDict.None;
	/// <summary>
	/// Loaded only in the interior door, lever door and key door branch. It uses a 128-pixel image
	/// from the Passages/Doors/Destroyed folder, named the same way as the intact door image.
	/// </summary>
	public GameImage DestroyedDoorImage = null;
	/// <summary>
	/// Set to 5 for every tree type in the tree branch. All other types keep 0.
	/// </summary>
	public int AddedRotationDegreesDuringWindstorm = 0;

	/// <summary>
	/// Of the four flip flags, only AllowedToRandomlyFlipHorizontally is changed by InitializeType,
	/// and only for the VentPipeIceAge pair. The rest keep their false initializers.
	/// </summary>
	public bool AllowedToRandomlyFlipHorizontally = false;
	public bool AllowedToRandomlyFlipVertically = false;
	public bool AlwaysFlipHorizontally = false;
	public bool AlwaysFlipVertically = false;

	/// <summary>
	/// InitializeType changes this only for SupplyDepotMissionCrate, which gets
	/// NormalAffectsLighting. Every other type keeps Normal.
	/// </summary>
	public ShaderType Shader = ShaderType.Normal;
	/// <summary>
	/// Stays null until AddResourceRequiredToBuild creates the list on its first call. Readers have
	/// to handle the null case.
	/// </summary>
	public List<BuildingResourceRequirementEntry> ResourcesRequiredToBuild = null;
	/// <summary>
	/// True for the interior, lever and key door types. The ToExterior doors switch it back to
	/// false and use EntranceIconToAlwaysDraw instead.
	/// </summary>
	public bool ShouldDrawEntranceIconBasedOnNodeType = false;
	public GameImage EntranceIconToAlwaysDraw = null;
	public bool UseIceAgeHue = false;
	/// <summary>
	/// The initializer value, EnterLinkedChunkThroughDoor, is kept by the interior, lever and key
	/// door types because that branch never assigns it. Holes, vents, arches, tunnels and mission
	/// entrances switch it to EnterLinkedChunkViaOpenPassage. Warp gates use
	/// EnterLinkedChunkViaWarpGate, and the wind shelter uses ExitToWorldMapChunk.
	/// </summary>
	public AbilityType EntranceAbilityType = AbilityType.EnterLinkedChunkThroughDoor;
	/// <summary>
	/// All three mission-entrance types set IsDoorToMissionArea. Only the two secret ones add
	/// IsDoorToSecretMissionArea, and only the one-shot one also sets
	/// IsOneShotSecretMissionEntrance.
	/// </summary>
	public bool IsDoorToMissionArea = false;
	public bool IsDoorToSecretMissionArea = false;
	public bool IsOneShotSecretMissionEntrance = false;
	/// <summary>
	/// Set only for MissionExit and MissionVictoryExitActivated, the same two types that get the
	/// MissionExit interaction interface.
	/// </summary>
	public bool IsMissionExit = false;
	/// <summary>
	/// Set only for MissionExplanationSign.
	/// </summary>
	public bool DoesNotRenderAtAllIfNoAvailableMissionInRegion = false;
	/// <summary>
	/// Set only for the three StingingNettles types, which use StingingNettleTouch. Every other
	/// type keeps None.
	/// </summary>
	public AbilityType TouchingPlayersUseThisOnThemselves = AbilityType.None;
	/// <summary>
	/// True by default. Only BoilerTank sets it to false.
	/// </summary>
	public bool MayBeSeededInSmallishChunks = true;
	/// <summary>
	/// For the hole and vent types in the overflow and From/To groups, exactly one of these two
	/// flags is set: Up/To variants are entrances and every other member is an exit. For doors,
	/// arches and warp-gate exits, only the entrance flag may be set.
	/// </summary>
	public bool IsInteriorSideEntrance = false;
	public bool IsInteriorSideExit = false;
	/// <summary>
	/// Set by the stone arch doors, TunnelEntranceDown and the eight HoleOverflowInter types. None
	/// of the other passage types set it.
	/// </summary>
	public bool UsesRegionUndergroundPopulationScripts = false;
	/// <summary>
	/// Stays None unless a passage, door, warp-gate exit or wind shelter branch assigns it. For
	/// example, TunnelEntranceDown and the HoleOverflowInter types never set it.
	/// </summary>
	public DoorType DoorType = DoorType.None;
	public EntranceDefinition[] EntranceDefinitions = null;
	/// <summary>
	/// Created only by SetInteriorFloorplanScript. CreateInteriorDungeon reads it and returns null
	/// when it is null.
	/// </summary>
	public InteriorGenerationData InteriorGen = null;

	/// <summary>
	/// This only ever sets a hue shift; it never clears one. When UseIceAgeHue is false,
	/// R.NextHueShift is left at whatever value it already had.
	/// </summary>
	public void SetHSVIfNeeded( UnityRenderer R ) {
		if ( this.UseIceAgeHue )
			R.NextHueShift = TileLayerTypeData.IceAgeHue;
	}

	/// <summary>
	/// This has to run before Animators, InteriorGen or the per-type flags are read. The body has
	/// three phases. First it writes defaults shared by all types. Then one switch branch per type
	/// group writes common settings and an inner switch refines them per type. Last comes the
	/// image-loading and collision-extent code after the switch. An unknown type fails an assertion
	/// and returns before any image loads. Later assignments override earlier ones, so the order of
	/// lines inside a branch matters.
	/// </summary>
	public void InitializeType(GameEntityTypeData TypeData) {
		// This is only the starting seeding mode. Many branches replace it, and
		// SetInteriorFloorplanScript sets InteractiveEntitySurfaceOrUndergroundSeedSpotOnly for
		// every building that has an interior.
		TypeData.CollisionProfile.SeedingType = EntitySeedingType.AnyEntitySurfaceOrUndergroundSeedSpot;
		TypeData.CollisionProfile.IsStaticObjectForCollisions = true;
		// The name passes through Configuration.GetStringUntilFirstNumber here. Several branches
		// later overwrite it with a fixed shared name such as Crate, Tent, HoleSideLink or
		// DoorInteriorDown, so many types map to one name.
		TypeData.StringToLoadTypeName = Configuration.GetStringUntilFirstNumber( TypeData.StringToLoadTypeName );
		TypeData.StartingScaleWhenCreatedByNotNull = 0;
		// This is the baseline stamina. The doodad branch raises it to 56 before applying per-type
		// multipliers. The underground-object branch does not reset it, so CardboardCrate halves
		// 45 to 22.5.
		TypeData.InherentMaxStamina = 45f;
		// These are the image-loading inputs the branches fill in. An empty Path skips image
		// loading entirely. NumFrames is never changed, so every image list loads one frame.
		// NumPerRow only matters for the multi-piece AnimatorDict sizes, and it must be above 1
		// for them.
		string Path = "";
		CompressionType Compression = CompressionType.OptionalCompressed;
		int NumFrames = 1;
		int NumPerRow = 1;
		// Each group of case labels runs one shared block of settings and then an inner switch on
		// the same Type for per-type paths and exceptions. Groups end with break, so no settings
		// leak from one group into another.
		switch ( TypeData.Type ) {
			#region trees
			// Every tree type shares the block at the end of this label list: destructible,
			// collides with acid water and lava, surface-seeded, swaying in wind. The inner switch
			// then sets the image folder and size and any log or fruit drop.
			case GameEntityType.Cedar:
			case GameEntityType.Cherry:
			case GameEntityType.Maple:
			case GameEntityType.MapleRed:
			case GameEntityType.MapleYellow:
			case GameEntityType.Birch:
			case GameEntityType.WinterTamarack:
			case GameEntityType.WinterColoradoBlueSpruce:
			case GameEntityType.WinterColoradoBlueSpruceTall:
			case GameEntityType.AshMountain:
			case GameEntityType.AshMountainWinter:
			case GameEntityType.AshMountainWinterShrub:
			case GameEntityType.BalsamPoplarAutumn:
			case GameEntityType.BalsamPoplarAutumnB:
			case GameEntityType.BalsamPoplarAutumnC:
			case GameEntityType.CedarWinter:
			case GameEntityType.CedarWinterTall:
			case GameEntityType.WinterTamarackSnowy:
			case GameEntityType.CherrySnowy:
			case GameEntityType.AshMountainWinterShrubSnowy:
			case GameEntityType.AshMountainWinterSnowy:
			case GameEntityType.DeadTree:
			case GameEntityType.AshMountainWinterShrubLava:
			case GameEntityType.AshMountainWinterShrubBurnt:
			case GameEntityType.GnarlyTree:
			case GameEntityType.GnarlyTree2:
			case GameEntityType.GnarlyTreeDeep:
			case GameEntityType.GnarlyTreeDeep2:
			case GameEntityType.PlumTree:
			case GameEntityType.PlumTree2:
			case GameEntityType.WalnutAutumn:
			case GameEntityType.PineTree:
			case GameEntityType.SwampGrove1:
			case GameEntityType.DesertSwampGrove1:
			case GameEntityType.TunnelSwampGrove1:
			case GameEntityType.SnowSwampGrove1:
			case GameEntityType.SnowTreeBunch1:
			case GameEntityType.SnowTreeBunch3:
			case GameEntityType.SnowTreeBunch4:
			case GameEntityType.SnowTreeBunch5:
			case GameEntityType.SnowTreeBunch6:
			case GameEntityType.SnowTreeBunch7:
				// These nonzero extents (height 20, half-width 10) mean the default extents
				// computed from the image size after the switch are skipped for trees.
				TypeData.BaseCollisionWithActorHeight = 20;
				TypeData.BaseCollisionWithActorHalfWidth = 10;
				// Trees use a world-collision offset of 60, bushes 5, and most props, veins and
				// fixed structures 0.
				TypeData.SetBaseCollisionWithWorldOffset(60);
				TypeData.CanBeDestroyed = true;
				TypeData.MinimumScaleMultiplier = 0.5f;
				TypeData.CollisionProfile.CanBeShrunkOrSiezed = true;
			    TypeData.CountsAsLightShadingOnMinimap = true;
				// This narrows seeding to surface spots. DeadTree, GnarlyTreeDeep and
				// GnarlyTreeDeep2 set it back to surface-or-underground in the inner switch.
				TypeData.CollisionProfile.SeedingType = EntitySeedingType.AnyEntitySurfaceSeedSpot;
				TypeData.SoundToPlayOnDeath = "TreeCollapses";
				TypeData.AddNonSimEffectSpawningProfileListsFromParticlePattern( ParticlePattern.ObjectDustyExplosion );
				TypeData.SetBaseViewportCullingDistance( 1024 );
				this.AddedRotationDegreesDuringWindstorm = 5;
				// The sway uses a base of -2 degrees plus up to 4 extra degrees at speeds between
				// 0.25 and 0.5. The gnarly trees override these with calmer values (-1, 2, 0.15 to
				// 0.2).
				TypeData.BaseRotationDegrees = -2;
				TypeData.MaxAdditionalRandomRotationDegrees = 4f;
				TypeData.MinRandomRotationSpeed = 0.25f;
				TypeData.MaxRandomRotationSpeed = 0.5f;
				TypeData.CollisionProfile.CollidesWithAcidWater = true;
				TypeData.CollisionProfile.CollidesWithLava = true;
				// Because trees seed on surface spots, this flag stays set. It is cleared after
				// the switch only for types that seed AbsolutelyAnywhere.
				TypeData.SelfDestructsIfNotStandingOnSolidGround = true;

				// Most Paths are a folder plus the enum name. Cedar, for example, gives
				// Trees/Cedar/Cedar, so the image file must be named after the enum value.
				// Renaming an enum member breaks its image load.
				switch ( TypeData.Type ) {
					case GameEntityType.Cedar:
						Path = "Trees/Cedar/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d512;
						// One CedarLogs commodity pickup is dropped on death. The three cedar
						// types each repeat this same call.
						TypeData.AddAlwaysDropsOnDeath( 1, GameEntityType.ItemPickupThatDoesNotUseWhitelistOrBlacklist,
															InventoryItem.CreateWithBaseMaterial( InventoryItemType.Commodity, MaterialType.CedarLogs ) );
					break;

					case GameEntityType.CedarWinter:
						Path = "Trees/Cedar/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d512;
						TypeData.AddAlwaysDropsOnDeath( 1, GameEntityType.ItemPickupThatDoesNotUseWhitelistOrBlacklist,
															InventoryItem.CreateWithBaseMaterial( InventoryItemType.Commodity, MaterialType.CedarLogs ) );
					break;

					case GameEntityType.CedarWinterTall:
						Path = "Trees/Cedar/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d512;
						TypeData.AddAlwaysDropsOnDeath( 1, GameEntityType.ItemPickupThatDoesNotUseWhitelistOrBlacklist,
															InventoryItem.CreateWithBaseMaterial( InventoryItemType.Commodity, MaterialType.CedarLogs ) );
					break;

					// Cherry and CherrySnowy share one image folder and drop one Cherry item. Both
					// use the smaller 256 size.
					case GameEntityType.Cherry:
					case GameEntityType.CherrySnowy:
						Path = "Trees/Cherry/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d256;
						TypeData.AddAlwaysDropsOnDeath( 1, GameEntityType.ItemPickupThatDoesNotUseWhitelistOrBlacklist,
															InventoryItem.CreateWithBaseMaterial( InventoryItemType.Commodity, MaterialType.Cherry ) );
					break;
					// The maple, birch, tamarack, spruce, ash and poplar types set only a path and
					// a size, so they drop nothing on death.
					case GameEntityType.Maple:
					case GameEntityType.MapleYellow:
						Path = "Trees/Maple/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d256;
					break;
					case GameEntityType.MapleRed:
						Path = "Trees/Maple/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d512;
					break;
					case GameEntityType.Birch:
						Path = "Trees/Birch/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d512;
					break;
					case GameEntityType.WinterTamarack:
					case GameEntityType.WinterTamarackSnowy:
						Path = "Trees/WinterTamarack/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d1024;
					break;
					case GameEntityType.WinterColoradoBlueSpruce:
						Path = "Trees/WinterColoradoBlueSpruce/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d512;
					break;
					case GameEntityType.WinterColoradoBlueSpruceTall:
						Path = "Trees/WinterColoradoBlueSpruce/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d512;
					break;
					case GameEntityType.AshMountain:
						Path = "Trees/Ash/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d512;
					break;
					case GameEntityType.AshMountainWinter:
					case GameEntityType.AshMountainWinterSnowy:
						Path = "Trees/Ash/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d512;
					break;
					case GameEntityType.AshMountainWinterShrub:
					case GameEntityType.AshMountainWinterShrubSnowy:
					case GameEntityType.AshMountainWinterShrubLava:
					case GameEntityType.AshMountainWinterShrubBurnt:
						Path = "Trees/Ash/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d256;
					break;
					case GameEntityType.BalsamPoplarAutumn:
					case GameEntityType.BalsamPoplarAutumnB:
					case GameEntityType.BalsamPoplarAutumnC:
						Path = "Trees/BalsamPoplarAutumn/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d512;
					break;
					// Gnarly trees sway less than the common tree values. The Deep variant alone
					// goes back to surface-or-underground seeding.
					case GameEntityType.GnarlyTree:
					case GameEntityType.GnarlyTreeDeep:
						TypeData.BaseRotationDegrees = -1;
						TypeData.MaxAdditionalRandomRotationDegrees = 2f;
						TypeData.MinRandomRotationSpeed = 0.15f;
						TypeData.MaxRandomRotationSpeed = 0.2f;
						Path = "Trees/Gnarly/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d512;
						if ( TypeData.Type == GameEntityType.GnarlyTreeDeep )
							TypeData.CollisionProfile.SeedingType = EntitySeedingType.AnyEntitySurfaceOrUndergroundSeedSpot;
					break;
					case GameEntityType.GnarlyTree2:
					case GameEntityType.GnarlyTreeDeep2:
						TypeData.BaseRotationDegrees = -1;
						TypeData.MaxAdditionalRandomRotationDegrees = 2f;
						TypeData.MinRandomRotationSpeed = 0.15f;
						TypeData.MaxRandomRotationSpeed = 0.2f;
						Path = "Trees/Gnarly/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d512;
						if ( TypeData.Type == GameEntityType.GnarlyTreeDeep2 )
							TypeData.CollisionProfile.SeedingType = EntitySeedingType.AnyEntitySurfaceOrUndergroundSeedSpot;
					break;
					// The plum trees use fixed file names instead of the enum name. PlumTree loads
					// Trees/Plum/Plum and PlumTree2 loads Trees/Plum/Plum2.
					case GameEntityType.PlumTree:
						Path = "Trees/Plum/Plum";
						AnimatorDict = AnimatorDict.d256;
						TypeData.AddAlwaysDropsOnDeath( 1, GameEntityType.ItemPickupThatDoesNotUseWhitelistOrBlacklist,
															InventoryItem.CreateWithBaseMaterial( InventoryItemType.Commodity, MaterialType.Plum ) );
					break;
					case GameEntityType.PlumTree2:
						Path = "Trees/Plum/Plum2";
						AnimatorDict = AnimatorDict.d256;
						TypeData.AddAlwaysDropsOnDeath( 1, GameEntityType.ItemPickupThatDoesNotUseWhitelistOrBlacklist,
															InventoryItem.CreateWithBaseMaterial( InventoryItemType.Commodity, MaterialType.Plum ) );
					break;
					case GameEntityType.WalnutAutumn:
						Path = "Trees/Walnut/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d512;
						TypeData.AddAlwaysDropsOnDeath( 1, GameEntityType.ItemPickupThatDoesNotUseWhitelistOrBlacklist,
															InventoryItem.CreateWithBaseMaterial( InventoryItemType.Commodity, MaterialType.Walnut ) );
					break;
					// DeadTree is the only non-gnarly tree that goes back to
					// surface-or-underground seeding.
					case GameEntityType.DeadTree:
						Path = "Trees/Dead/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d256;
						TypeData.CollisionProfile.SeedingType = EntitySeedingType.AnyEntitySurfaceOrUndergroundSeedSpot;
					break;
					case GameEntityType.PineTree:
						Path = "Trees/Pine/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d512;
					break;
					// Every grove and snow tree bunch loads from the shared Groves folder at the
					// largest single size, 1024.
					case GameEntityType.SwampGrove1:
					case GameEntityType.DesertSwampGrove1:
					case GameEntityType.TunnelSwampGrove1:
					case GameEntityType.SnowSwampGrove1:
					case GameEntityType.SnowTreeBunch1:
					case GameEntityType.SnowTreeBunch3:
					case GameEntityType.SnowTreeBunch4:
					case GameEntityType.SnowTreeBunch5:
					case GameEntityType.SnowTreeBunch6:
					case GameEntityType.SnowTreeBunch7:
						Path = "Trees/Groves/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d1024;
					break;
				}
			break;
			#endregion
			#region bushes
			// Bushes, mushrooms and ground plants share a block much like the tree block. The
			// differences are a world offset of 5, a NearBackground1 depth and the BushCollapses
			// death sound. The inner switch moves many of them to underground-only seeding and
			// NearCentral depth.
			case GameEntityType.BushesBirchSnow:
			case GameEntityType.FuzzyTwins:
			case GameEntityType.FuzzyTwins2:
			case GameEntityType.FuzzyTwins3:
			case GameEntityType.ForsythiaBush:
			case GameEntityType.ForsythiaBushSnowy:
			case GameEntityType.ForsythiaBushGreen:
			case GameEntityType.YellowMushroom3:
			case GameEntityType.YellowMushroom2:
			case GameEntityType.YellowMushroom:
			case GameEntityType.BrownMushroom3:
			case GameEntityType.BrownMushroom2:
			case GameEntityType.BrownMushroom:
			case GameEntityType.OrangeMushroom3:
			case GameEntityType.OrangeMushroom2:
			case GameEntityType.OrangeMushroom:
			case GameEntityType.RedMushroom3:
			case GameEntityType.RedMushroom2:
			case GameEntityType.RedMushroom:
			case GameEntityType.CyanMushroom:
			case GameEntityType.PurpleMushroom:
			case GameEntityType.ChromaPalm3:
			case GameEntityType.ChromaPalm2:
			case GameEntityType.ChromaPalm:
			case GameEntityType.ChameleonsCarrot2:
			case GameEntityType.ChameleonsCarrot:
			case GameEntityType.BushesBirchSnow2:
			case GameEntityType.MegaSpore:
			case GameEntityType.MegaSpore2:
			case GameEntityType.MegaSpore3:
			case GameEntityType.BushesBirchSnow3:
			case GameEntityType.BushesBirch:
			case GameEntityType.BushesBirch2:
			case GameEntityType.BushesBirch3:
			case GameEntityType.BushesBirchBrown:
			case GameEntityType.BushesBirchBrown2:
			case GameEntityType.BushesBirchBrown3:
			case GameEntityType.BushesBirchDeep:
			case GameEntityType.BushesBirchDeep2:
			case GameEntityType.BushesBirchDeep3:
			case GameEntityType.Shadbush:
			case GameEntityType.Shadbush2:
			case GameEntityType.ShadbushDesert:
			case GameEntityType.ShadbushDesert2:
			case GameEntityType.ShadbushSnow:
			case GameEntityType.ShadbushSnow2:
			case GameEntityType.Mussafa:
			case GameEntityType.Mussafa2:
			case GameEntityType.Mussafa3:
			case GameEntityType.OvergrownStump:
			case GameEntityType.OvergrownStump2:
			case GameEntityType.OvergrownStump3:
			case GameEntityType.Pikaka:
			case GameEntityType.Pikaka2:
			case GameEntityType.Pikaka3:
			case GameEntityType.RedBottleFern:
			case GameEntityType.RedBottleFern2:
			case GameEntityType.RedBottleFern3:
			case GameEntityType.WhiteMushroom:
			case GameEntityType.WhiteMushroom2:
			case GameEntityType.WhiteMushroom3:
			case GameEntityType.StingingNettles:
			case GameEntityType.StingingNettles2:
			case GameEntityType.StingingNettles3:
			case GameEntityType.Shrub:
			case GameEntityType.BlueFungus:
			case GameEntityType.BurningMoss:
			case GameEntityType.GlueVines:
			case GameEntityType.NastyVirus:
				TypeData.BaseCollisionWithActorHeight = 20;
				TypeData.BaseCollisionWithActorHalfWidth = 10;
				TypeData.SetBaseCollisionWithWorldOffset(5);
				TypeData.CanBeDestroyed = true;
				TypeData.CollisionProfile.CanBeShrunkOrSiezed = true;
			    TypeData.CountsAsLightShadingOnMinimap = true;
				TypeData.SoundToPlayOnDeath = "BushCollapses";
				TypeData.AddNonSimEffectSpawningProfileListsFromParticlePattern( ParticlePattern.ObjectDustyExplosion );
				TypeData.SetBaseViewportCullingDistance( 1024 );
				// NearBackground1 is only the default for this group. Carrots, palms, twins,
				// spores, Mussafa, stumps, Pikaka and ferns move to NearCentral in the inner
				// switch.
				TypeData.EntityCollisionDepth = GameEntityDepth.NearBackground1;
				TypeData.CollisionProfile.SeedingType = EntitySeedingType.AnyEntitySurfaceSeedSpot;
				TypeData.MinimumScaleMultiplier = 0.5f;
				TypeData.BaseRotationDegrees = -2;
				TypeData.MaxAdditionalRandomRotationDegrees = 4f;
				TypeData.MinRandomRotationSpeed = 0.25f;
				TypeData.MaxRandomRotationSpeed = 0.5f;
				TypeData.CollisionProfile.CollidesWithAcidWater = true;
				TypeData.CollisionProfile.CollidesWithLava = true;
				TypeData.SelfDestructsIfNotStandingOnSolidGround = true;

				switch ( TypeData.Type ) {
					#region forsythia
					case GameEntityType.ForsythiaBush:
					case GameEntityType.ForsythiaBushSnowy:
					case GameEntityType.ForsythiaBushGreen:
						Path = "Bushes/ForsythiaBush/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d128;
					break;
					#endregion

					#region birch
					case GameEntityType.BushesBirchSnow:
					case GameEntityType.BushesBirchSnow2:
					case GameEntityType.BushesBirchSnow3:
					case GameEntityType.BushesBirch:
					case GameEntityType.BushesBirch2:
					case GameEntityType.BushesBirch3:
					case GameEntityType.BushesBirchBrown:
					case GameEntityType.BushesBirchBrown2:
					case GameEntityType.BushesBirchBrown3:
					case GameEntityType.BushesBirchDeep:
					case GameEntityType.BushesBirchDeep2:
					case GameEntityType.BushesBirchDeep3:
						Path = "Bushes/BushesBirch/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d256;
					break;
					#endregion

					#region shadbush
					case GameEntityType.Shadbush:
					case GameEntityType.Shadbush2:
					case GameEntityType.ShadbushDesert:
					case GameEntityType.ShadbushDesert2:
					case GameEntityType.ShadbushSnow:
					case GameEntityType.ShadbushSnow2:
						Path = "Bushes/Shadbush/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d128;
					break;
					#endregion

					#region chameleon's carrot
					// The carrot, palm, spore, twin, Mussafa, Pikaka, fern and colored or white
					// mushroom groups switch to underground-only seeding. Forsythia, birch,
					// shadbush, stump, nettle and the last shrub group stay surface-seeded.
					case GameEntityType.ChameleonsCarrot2:
					case GameEntityType.ChameleonsCarrot:
						Path = "Bushes/ChameleonsCarrot/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d256;
						TypeData.EntityCollisionDepth = GameEntityDepth.NearCentral;
						TypeData.CollisionProfile.SeedingType = EntitySeedingType.AnyEntityUndergroundSeedSpot;
					break;
					#endregion

					#region chroma palm
					case GameEntityType.ChromaPalm3:
					case GameEntityType.ChromaPalm2:
					case GameEntityType.ChromaPalm:
						Path = "Bushes/ChromaPalm/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d256;
						TypeData.EntityCollisionDepth = GameEntityDepth.NearCentral;
						TypeData.CollisionProfile.SeedingType = EntitySeedingType.AnyEntityUndergroundSeedSpot;
					break;
					#endregion

					#region colored (shroom) mushrooms
					// Colored mushrooms in one folder use different sizes per variant. RedMushroom
					// and RedMushroom2 use 256 while RedMushroom3 uses 128, and BrownMushroom3 and
					// OrangeMushroom3 use 256 while the other browns and oranges use 128. Each
					// size must match its image file.
					case GameEntityType.YellowMushroom3:
					case GameEntityType.YellowMushroom2:
					case GameEntityType.YellowMushroom:
					case GameEntityType.RedMushroom2:
					case GameEntityType.RedMushroom:
					case GameEntityType.CyanMushroom:
					case GameEntityType.PurpleMushroom:
						Path = "Bushes/ColoredMushrooms/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d256;
						TypeData.CollisionProfile.SeedingType = EntitySeedingType.AnyEntityUndergroundSeedSpot;
					break;
					case GameEntityType.BrownMushroom2:
					case GameEntityType.BrownMushroom:
					case GameEntityType.RedMushroom3:
						Path = "Bushes/ColoredMushrooms/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d128;
						TypeData.CollisionProfile.SeedingType = EntitySeedingType.AnyEntityUndergroundSeedSpot;
					break;
					case GameEntityType.BrownMushroom3:
					case GameEntityType.OrangeMushroom3:
						Path = "Bushes/ColoredMushrooms/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d256;
						TypeData.CollisionProfile.SeedingType = EntitySeedingType.AnyEntityUndergroundSeedSpot;
					break;
					case GameEntityType.OrangeMushroom2:
					case GameEntityType.OrangeMushroom:
						Path = "Bushes/ColoredMushrooms/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d128;
						TypeData.CollisionProfile.SeedingType = EntitySeedingType.AnyEntityUndergroundSeedSpot;
					break;
					#endregion

					#region fuzzytwins
					case GameEntityType.FuzzyTwins:
					case GameEntityType.FuzzyTwins2:
					case GameEntityType.FuzzyTwins3:
						Path = "Bushes/FuzzyTwins/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d256;
						TypeData.EntityCollisionDepth = GameEntityDepth.NearCentral;
						TypeData.CollisionProfile.SeedingType = EntitySeedingType.AnyEntityUndergroundSeedSpot;
						// Fuzzy twins need the KillEnemy_Amoebas_100 unlock. MegaSpore needs an
						// unlock, but MegaSpore2 and MegaSpore3 do not.
						TypeData.MustBeUnlockedBy = UnlockConditionType.KillEnemy_Amoebas_100;
						break;
					#endregion

					#region MegaSpore
					case GameEntityType.MegaSpore:
						Path = "Bushes/MegaSpore/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d256;
						TypeData.EntityCollisionDepth = GameEntityDepth.NearCentral;
						TypeData.CollisionProfile.SeedingType = EntitySeedingType.AnyEntityUndergroundSeedSpot;
						TypeData.MustBeUnlockedBy = UnlockConditionType.KillEnemy_Eagles_10;
						break;
					case GameEntityType.MegaSpore2:
					case GameEntityType.MegaSpore3:
						Path = "Bushes/MegaSpore/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d128;
						TypeData.EntityCollisionDepth = GameEntityDepth.NearCentral;
						TypeData.CollisionProfile.SeedingType = EntitySeedingType.AnyEntityUndergroundSeedSpot;
						break;
					#endregion

					#region Mussafa
					case GameEntityType.Mussafa:
					case GameEntityType.Mussafa2:
					case GameEntityType.Mussafa3:
						Path = "Bushes/Mussafa/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d256;
						TypeData.EntityCollisionDepth = GameEntityDepth.NearCentral;
						TypeData.CollisionProfile.SeedingType = EntitySeedingType.AnyEntityUndergroundSeedSpot;
						TypeData.MustBeUnlockedBy = UnlockConditionType.KillEnemy_Skelebots_80;
						break;
					#endregion

					#region OvergrownStump
					// Overgrown stumps change depth only, so they keep the surface seeding from
					// the common bush block.
					case GameEntityType.OvergrownStump:
					case GameEntityType.OvergrownStump2:
					case GameEntityType.OvergrownStump3:
						Path = "Bushes/OvergrownStump/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d512;
						TypeData.EntityCollisionDepth = GameEntityDepth.NearCentral;
						break;
					#endregion

					#region Pikaka
					case GameEntityType.Pikaka:
					case GameEntityType.Pikaka2:
					case GameEntityType.Pikaka3:
						Path = "Bushes/Pikaka/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d512;
						TypeData.EntityCollisionDepth = GameEntityDepth.NearCentral;
						TypeData.CollisionProfile.SeedingType = EntitySeedingType.AnyEntityUndergroundSeedSpot;
						TypeData.MustBeUnlockedBy = UnlockConditionType.KillEnemy_Skelebots_80;
						break;
					#endregion

					#region RedBottleFern
					case GameEntityType.RedBottleFern:
					case GameEntityType.RedBottleFern2:
						Path = "Bushes/RedBottleFern/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d256;
						TypeData.EntityCollisionDepth = GameEntityDepth.NearCentral;
						TypeData.CollisionProfile.SeedingType = EntitySeedingType.AnyEntityUndergroundSeedSpot;
						TypeData.MustBeUnlockedBy = UnlockConditionType.KillEnemy_Skelebots_80;
						break;
					case GameEntityType.RedBottleFern3:
						Path = "Bushes/RedBottleFern/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d128;
						TypeData.EntityCollisionDepth = GameEntityDepth.NearCentral;
						TypeData.CollisionProfile.SeedingType = EntitySeedingType.AnyEntityUndergroundSeedSpot;
						TypeData.MustBeUnlockedBy = UnlockConditionType.KillEnemy_Skelebots_80;
						break;
					#endregion

					#region white mushrooms
					case GameEntityType.WhiteMushroom:
					case GameEntityType.WhiteMushroom2:
					case GameEntityType.WhiteMushroom3:
						Path = "Bushes/WhiteMushrooms/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d128;
						TypeData.CollisionProfile.SeedingType = EntitySeedingType.AnyEntityUndergroundSeedSpot;
					break;
					#endregion

					#region stinging nettles
					case GameEntityType.StingingNettles:
					case GameEntityType.StingingNettles2:
					case GameEntityType.StingingNettles3:
						Path = "Bushes/StingingNettles/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d128;
						// Touching nettles makes players apply StingingNettleTouch to themselves.
						// The nettles are also the only bushes flagged to show in the unlock list
						// even though they are static objects.
						TouchingPlayersUseThisOnThemselves = AbilityType.StingingNettleTouch;
						TypeData.MustBeUnlockedBy = UnlockConditionType.KillEnemy_Bats_50;
						TypeData.ShouldBeDisplayedInUnlockListEvenIfStaticObject = true;
						break;
					#endregion
					case GameEntityType.Shrub:
					case GameEntityType.BlueFungus:
					case GameEntityType.BurningMoss:
					case GameEntityType.GlueVines:
					case GameEntityType.NastyVirus:
						// The folder and the file both use the enum name. Shrub, for example,
						// loads Bushes/Shrub/Shrub.
						Path = "Bushes/" + TypeData.Type + "/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d128;
					break;
				}
			break;
			#endregion
			#region doodads
			// Destructible props and furniture share SetDefaultBehaviorDestructibleGeneralObject,
			// a default size of 512, a world offset of 0, stamina 56 and acid and lava collision.
			// The inner switch sets folder, size, depth, death sound and drops per type.
			case GameEntityType.BrokenMailboxFancy:
			case GameEntityType.Sandbags:
			case GameEntityType.Sandbags2:
			case GameEntityType.Sandbags3:
			case GameEntityType.Swingset:
			case GameEntityType.TrashBags:
			case GameEntityType.TrashBags2:
			case GameEntityType.TrashBags3:
			case GameEntityType.LavaPost:
			case GameEntityType.Cart2:
			case GameEntityType.Cart:
			case GameEntityType.BoilerTank:
			case GameEntityType.Beehive:
			case GameEntityType.TrashCan:
			case GameEntityType.TrashCan2:
			case GameEntityType.TrashCan3:
			case GameEntityType.TrashCan5:
			case GameEntityType.BarrelMossy:
			case GameEntityType.BarrelMossy2:
			case GameEntityType.PropaneGrill:
			case GameEntityType.ShippingContainerBlue:
			case GameEntityType.ShippingContainerBlue2:
			case GameEntityType.ShippingContainerOrange:
			case GameEntityType.ShippingContainerOrange2:
			case GameEntityType.ShippingContainerGreen:
			case GameEntityType.ShippingContainerGreen2:
			case GameEntityType.TelephonePole:
			case GameEntityType.TelephonePole2:
			case GameEntityType.TotemPole:
			case GameEntityType.UndergroundFlags:
			case GameEntityType.UndergroundFlags2:
			case GameEntityType.WaterCask:
			case GameEntityType.WaterTank:
			case GameEntityType.WireCrate:
			case GameEntityType.WoodenBench:
			case GameEntityType.WoodenWinch:
			case GameEntityType.StallSpice:
			case GameEntityType.StallMeat:
			case GameEntityType.StallFruit:
			case GameEntityType.StallFish:
			case GameEntityType.StallBread:
			case GameEntityType.Bookcase:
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
			case GameEntityType.Armchair:
			case GameEntityType.Armchair2:
			case GameEntityType.Bathtub:
			case GameEntityType.Bathtub2:
			case GameEntityType.Bed:
			case GameEntityType.Bed2:
			case GameEntityType.CandleSconce:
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
			case GameEntityType.EvilLooseStones:
			case GameEntityType.RockyEarth:
			case GameEntityType.CrateRubble:
			case GameEntityType.ElectricPole01:
			case GameEntityType.ElectricPole02:
			case GameEntityType.SignpostTrafficLight:
			case GameEntityType.PlayerCar:
			case GameEntityType.SecurityCamera:
			case GameEntityType.CastleWindow1:
			case GameEntityType.WoodTableSmall:
			case GameEntityType.WoodTableLarge:
			case GameEntityType.MonsterLair:
			case GameEntityType.MonsterLair2:
				SetDefaultBehaviorDestructibleGeneralObject( TypeData );
				AnimatorDict = AnimatorDict.d512;
				TypeData.CollisionProfile.CanBeShrunkOrSiezed = true;
				TypeData.SetBaseCollisionWithWorldOffset(0);
				// 56 is the doodad base stamina before the inner multipliers. Sandbags and rubble
				// give 168, carts 224, BoilerTank 336 and WaterTank 560.
				TypeData.InherentMaxStamina = 56f;
				TypeData.CollisionProfile.CollidesWithAcidWater = true;
				TypeData.CollisionProfile.CollidesWithLava = true;
				TypeData.SelfDestructsIfNotStandingOnSolidGround = true;
				switch ( TypeData.Type ) {
					#region broken mailbox fancy
					// BrokenMailboxFancy sets its own metal death sound. Types with no
					// SoundToPlayOnDeath line in this group, such as sandbags, rubble, trash bags
					// and monster lairs, keep whatever TypeData already holds.
					case GameEntityType.BrokenMailboxFancy:
						TypeData.SoundToPlayOnDeath = "MetalObjectCollapses";
						Path = "Objects/Mailboxes/MailboxFancy";
						AnimatorDict = AnimatorDict.d128;
						TypeData.EntityCollisionDepth = GameEntityDepth.NearCentral;
						TypeData.CollisionProfile.SeedingType = EntitySeedingType.AnyEntitySurfaceSeedSpot;
					break;
					#endregion
					#region sandbags
					case GameEntityType.Sandbags:
					case GameEntityType.Sandbags3:
						Path = "Objects/Sandbags/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d256;
						TypeData.EntityCollisionDepth = GameEntityDepth.NearCentral;
						// Sandbags and Sandbags3 use 256 while Sandbags2 uses 128. All three
						// triple the stamina of 56 to 168.
						TypeData.InherentMaxStamina *= 3f;
					break;
					case GameEntityType.Sandbags2:
						Path = "Objects/Sandbags/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d128;
						TypeData.EntityCollisionDepth = GameEntityDepth.NearCentral;
						TypeData.InherentMaxStamina *= 3f;
					break;
					#endregion
					// Rubble types share one folder and the same triple stamina as sandbags.
					case GameEntityType.EvilLooseStones:
					case GameEntityType.RockyEarth:
					case GameEntityType.CrateRubble:
						Path = "Objects/Rubble/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d256;
						TypeData.EntityCollisionDepth = GameEntityDepth.NearCentral;
						TypeData.InherentMaxStamina *= 3f;
					break;
					#region swingset
					case GameEntityType.Swingset:
						TypeData.SoundToPlayOnDeath = "MetalObjectCollapses";
						Path = "Objects/Playground/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d256;
						TypeData.EntityCollisionDepth = GameEntityDepth.NearBackground1;
					break;
					#endregion
					#region TrashBags
					case GameEntityType.TrashBags:
					case GameEntityType.TrashBags2:
					case GameEntityType.TrashBags3:
						Path = "Objects/Trash/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d128;
						TypeData.EntityCollisionDepth = GameEntityDepth.NearCentral;
						// Trash bags need an unlock from EagleDivers kills.
						TypeData.MustBeUnlockedBy = UnlockConditionType.KillEnemy_EagleDivers_10;
					break;
					#endregion
					#region LavaPost
					case GameEntityType.LavaPost:
						TypeData.SoundToPlayOnDeath = "WoodObjectCollapses";
						Path = "Objects/Posts/LavaPost";
						AnimatorDict = AnimatorDict.d256;
						TypeData.EntityCollisionDepth = GameEntityDepth.NearCentral;
						// LavaPost is the only doodad with underground-only seeding.
						TypeData.CollisionProfile.SeedingType = EntitySeedingType.AnyEntityUndergroundSeedSpot;
					break;
					#endregion
					#region Beehive
					case GameEntityType.Beehive:
						TypeData.SoundToPlayOnDeath = "WoodObjectCollapses";
						Path = "Objects/Agricultural/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d128;
						TypeData.EntityCollisionDepth = GameEntityDepth.NearBackground1;
						TypeData.CollisionProfile.SeedingType = EntitySeedingType.AnyEntitySurfaceSeedSpot;
					break;
					#endregion
					case GameEntityType.MonsterLair:
					case GameEntityType.MonsterLair2:
						Path = "Objects/MonsterLairs/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d256;
						TypeData.EntityCollisionDepth = GameEntityDepth.NearBackground1;
					break;
					#region Cart
					// PlayerCar shares the cart folder and settings, including four times the
					// stamina, 224.
					case GameEntityType.Cart2:
					case GameEntityType.Cart:
					case GameEntityType.PlayerCar:
						TypeData.SoundToPlayOnDeath = "WoodObjectCollapses";
						Path = "Objects/Agricultural/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d256;
						TypeData.EntityCollisionDepth = GameEntityDepth.NearCentral;
						TypeData.CollisionProfile.SeedingType = EntitySeedingType.AnyEntitySurfaceSeedSpot;
						TypeData.InherentMaxStamina *= 4;
					break;
					#endregion
					#region BoilerTank
					case GameEntityType.BoilerTank:
						// BoilerTank releases GiantFireballShrapnel on death, drops a CopperIngot,
						// is kept out of smallish chunks and has six times the stamina (336).
						TypeData.DeathShrapnelAbility = AbilityType.GiantFireballShrapnel;
						TypeData.SoundToPlayOnDeath = "MetalObjectCollapses";
						Path = "Objects/Tanks/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d512;
						TypeData.EntityCollisionDepth = GameEntityDepth.DeepBackground1;
						this.MayBeSeededInSmallishChunks = false;
						TypeData.AddAlwaysDropsOnDeath( 1, GameEntityType.ItemPickupThatDoesNotUseWhitelistOrBlacklist,
															InventoryItem.CreateWithBaseMaterial( InventoryItemType.Commodity, MaterialType.CopperIngot ) );
						TypeData.InherentMaxStamina *= 6;
					break;
					#endregion
					#region ShippingContainers
					// The shipping containers set no size of their own, so they keep the 512 set
					// by the doodad block. They also switch acid water and lava collision back off
					// after the block turned both on.
					case GameEntityType.ShippingContainerBlue:
					case GameEntityType.ShippingContainerBlue2:
					case GameEntityType.ShippingContainerOrange:
					case GameEntityType.ShippingContainerOrange2:
					case GameEntityType.ShippingContainerGreen:
					case GameEntityType.ShippingContainerGreen2:
						TypeData.SoundToPlayOnDeath = "MetalObjectCollapses";
						TypeData.CountsAsLightShadingOnMinimap = true;
						Path = "Objects/ShippingContainers/" + TypeData.Type;
						TypeData.EntityCollisionDepth = GameEntityDepth.DeepBackground1;
						TypeData.AddAlwaysDropsOnDeath( 1, GameEntityType.ItemPickupThatDoesNotUseWhitelistOrBlacklist,
															InventoryItem.CreateWithBaseMaterial( InventoryItemType.Commodity, MaterialType.IronIngot ) );
						TypeData.CollisionProfile.CollidesWithAcidWater = false;
						TypeData.CollisionProfile.CollidesWithLava = false;
					break;
					#endregion
					#region TrashCans
					case GameEntityType.TrashCan:
					case GameEntityType.TrashCan2:
					case GameEntityType.TrashCan3:
					case GameEntityType.TrashCan5:
					case GameEntityType.TrashCan6:
					case GameEntityType.TrashCan7:
					case GameEntityType.TrashCan8:
						TypeData.SoundToPlayOnDeath = "MetalObjectCollapses";
						Path = "Objects/TrashCans/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d128;
						TypeData.EntityCollisionDepth = GameEntityDepth.NearBackground1;
						TypeData.CollisionProfile.SeedingType = EntitySeedingType.AnyEntitySurfaceSeedSpot;
					break;
					#endregion
					#region Barrels
					case GameEntityType.BarrelMossy:
					case GameEntityType.BarrelMossy2:
						// Mossy barrels release SmallFireballShrapnel at magnitude 22. Wooden
						// barrels drop Lumber instead.
						TypeData.DeathShrapnelAbility = AbilityType.SmallFireballShrapnel;
						TypeData.DeathShrapnelMagnitude = 22;
						TypeData.SoundToPlayOnDeath = "MetalObjectCollapses";
						Path = "Objects/Barrels/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d128;
						TypeData.EntityCollisionDepth = GameEntityDepth.NearCentral;
					break;
					#endregion
					#region BarrelsWooden
					case GameEntityType.BarrelWooden:
					case GameEntityType.BarrelWooden2:
						TypeData.SoundToPlayOnDeath = "WoodObjectCollapses";
						Path = "Objects/Barrels/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d128;
						TypeData.EntityCollisionDepth = GameEntityDepth.NearCentral;
						TypeData.AddAlwaysDropsOnDeath( 1, GameEntityType.ItemPickupThatDoesNotUseWhitelistOrBlacklist,
															InventoryItem.CreateWithBaseMaterial( InventoryItemType.Commodity, MaterialType.Lumber ) );
					break;
					#endregion
					#region WoodenWinch
					case GameEntityType.WoodenWinch:
						TypeData.SoundToPlayOnDeath = "WoodObjectCollapses";
						Path = "Objects/Agricultural/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d256;
						TypeData.EntityCollisionDepth = GameEntityDepth.NearCentral;
						TypeData.CollisionProfile.SeedingType = EntitySeedingType.AnyEntitySurfaceSeedSpot;
					break;
					#endregion
					#region WaterTank
					case GameEntityType.WaterTank:
						TypeData.SoundToPlayOnDeath = "MetalObjectCollapses";
						Path = "Objects/Tanks/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d512;
						TypeData.EntityCollisionDepth = GameEntityDepth.DeepBackground1;
						TypeData.InherentMaxStamina *= 10;
					break;
					#endregion
					#region WaterCask
					case GameEntityType.WaterCask:
						TypeData.SoundToPlayOnDeath = "WoodObjectCollapses";
						Path = "Objects/Tanks/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d128;
						TypeData.EntityCollisionDepth = GameEntityDepth.NearCentral;
					break;
					#endregion
					#region WaterBottle
					case GameEntityType.WaterBottle:
						TypeData.SoundToPlayOnDeath = "WoodObjectCollapses";
						Path = "Objects/InteriorHome/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d128;
						TypeData.EntityCollisionDepth = GameEntityDepth.NearCentral;
					break;
					#endregion
					#region WireCrate
					case GameEntityType.WireCrate:
						TypeData.SoundToPlayOnDeath = "WoodObjectCollapses";
						Path = "Objects/Crates/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d128;
						TypeData.EntityCollisionDepth = GameEntityDepth.NearCentral;
					break;
					#endregion
					#region TorchLamp
					case GameEntityType.TorchLamp:
						Path = "Objects/InteriorHome/" + TypeData.Type;
						TypeData.SoundToPlayOnDeath = "MetalObjectCollapses";
						// TorchLamp emits light at intensity 1.5 and also collides with completely
						// empty tiles.
						TypeData.LightSourceIntensity = 1.5f;
						AnimatorDict = AnimatorDict.d128;
						TypeData.EntityCollisionDepth = GameEntityDepth.NearCentral;
						TypeData.CollisionProfile.CollidesWithCompletelyEmptyTiles = true;
					break;
					#endregion
					#region UndergroundFlags
					// These flags seed AbsolutelyAnywhere. As a result, the check after the switch
					// clears SelfDestructsIfNotStandingOnSolidGround for them, even though the
					// doodad block set it.
					case GameEntityType.UndergroundFlags:
					case GameEntityType.UndergroundFlags2:
						Path = "Objects/Flags/" + TypeData.Type;
						TypeData.CollisionProfile.CollidesWithCompletelyEmptyTiles = true;
						AnimatorDict = AnimatorDict.d512;
						TypeData.EntityCollisionDepth = GameEntityDepth.DeepBackground1;
						TypeData.CollisionProfile.SeedingType = EntitySeedingType.AbsolutelyAnywhere;
						TypeData.AddAlwaysDropsOnDeath( 1, GameEntityType.ItemPickupThatDoesNotUseWhitelistOrBlacklist,
															InventoryItem.CreateWithBaseMaterial( InventoryItemType.Commodity, MaterialType.Linen ) );
					break;
					#endregion
					#region WallHangings
					// Wall hangings share one folder, deep background depth, collision with empty
					// tiles and anywhere-seeding. The last two are what let them sit on walls.
					// SecurityCamera and CastleWindow1 are grouped here too.
					case GameEntityType.Clock:
					case GameEntityType.Clock2:
					case GameEntityType.Clock3:
					case GameEntityType.Clock4:
					case GameEntityType.Clock5:
					case GameEntityType.Clock6:
					case GameEntityType.Clock7:
					case GameEntityType.Clock8:
					case GameEntityType.CookingUtensils:
					case GameEntityType.Mask:
					case GameEntityType.Painting:
					case GameEntityType.SecurityCamera:
					case GameEntityType.CastleWindow1:
						Path = "Objects/InteriorWallHangings/" + TypeData.Type;
						TypeData.SoundToPlayOnDeath = "WoodObjectCollapses";
						AnimatorDict = AnimatorDict.d128;
						TypeData.EntityCollisionDepth = GameEntityDepth.DeepBackground1;
						TypeData.CollisionProfile.CollidesWithCompletelyEmptyTiles = true;
						TypeData.CollisionProfile.SeedingType = EntitySeedingType.AbsolutelyAnywhere;
					break;
					#endregion
					#region CandleSconce
					// Sconces and wall lamps are wall hangings that also emit light at 1.5 and use
					// the metal death sound.
					case GameEntityType.CandleSconce:
					case GameEntityType.WallSconce:
					case GameEntityType.WallLamp:
					case GameEntityType.WallLamp2:
					case GameEntityType.WallSconce2:
						Path = "Objects/InteriorWallHangings/" + TypeData.Type;
						TypeData.SoundToPlayOnDeath = "MetalObjectCollapses";
						TypeData.LightSourceIntensity = 1.5f;
						AnimatorDict = AnimatorDict.d128;
						TypeData.EntityCollisionDepth = GameEntityDepth.DeepBackground1;
						TypeData.CollisionProfile.CollidesWithCompletelyEmptyTiles = true;
						TypeData.CollisionProfile.SeedingType = EntitySeedingType.AbsolutelyAnywhere;
					break;
					#endregion
					#region WoodenBench
					case GameEntityType.WoodenBench:
					case GameEntityType.WoodenBench2:
					case GameEntityType.WoodenBench3:
					case GameEntityType.WoodenBench4:
						TypeData.SoundToPlayOnDeath = "WoodObjectCollapses";
						Path = "Objects/Gazebos/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d256;
						TypeData.EntityCollisionDepth = GameEntityDepth.NearBackground1;
						TypeData.CollisionProfile.SeedingType = EntitySeedingType.AnyEntitySurfaceSeedSpot;
						TypeData.AddAlwaysDropsOnDeath( 1, GameEntityType.ItemPickupThatDoesNotUseWhitelistOrBlacklist,
															InventoryItem.CreateWithBaseMaterial( InventoryItemType.Commodity, MaterialType.Lumber ) );
					break;
					#endregion
					#region TelephonePole
					// Poles and the traffic-light signpost share the ModernEquipment folder, the
					// DeepBackground2 depth, surface seeding and a Lumber drop.
					case GameEntityType.TelephonePole:
					case GameEntityType.TelephonePole2:
					case GameEntityType.ElectricPole01:
					case GameEntityType.ElectricPole02:
					case GameEntityType.SignpostTrafficLight:
						TypeData.SoundToPlayOnDeath = "WoodObjectCollapses";
						Path = "Objects/ModernEquipment/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d256;
						TypeData.EntityCollisionDepth = GameEntityDepth.DeepBackground2;
						TypeData.CollisionProfile.SeedingType = EntitySeedingType.AnyEntitySurfaceSeedSpot;
						TypeData.AddAlwaysDropsOnDeath( 1, GameEntityType.ItemPickupThatDoesNotUseWhitelistOrBlacklist,
															InventoryItem.CreateWithBaseMaterial( InventoryItemType.Commodity, MaterialType.Lumber ) );
					break;
					#endregion
					#region Podium
					case GameEntityType.Podium:
					case GameEntityType.Podium2:
						TypeData.SoundToPlayOnDeath = "WoodObjectCollapses";
						Path = "Objects/ModernEquipment/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d256;
						TypeData.EntityCollisionDepth = GameEntityDepth.DeepBackground2;
						TypeData.AddAlwaysDropsOnDeath( 1, GameEntityType.ItemPickupThatDoesNotUseWhitelistOrBlacklist,
															InventoryItem.CreateWithBaseMaterial( InventoryItemType.Commodity, MaterialType.Lumber ) );
					break;
					#endregion

					#region RoadCone
					// RoadCone, the vases and MarbleStand use the smallest prop size, 64.
					case GameEntityType.RoadCone:
						TypeData.SoundToPlayOnDeath = "StoneObjectCollapses";
						Path = "Objects/ModernEquipment/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d64;
						TypeData.EntityCollisionDepth = GameEntityDepth.DeepBackground2;
					break;
					#endregion
					#region Vase
					// Vases drop one Clay item and use the stone death sound.
					case GameEntityType.Vase:
					case GameEntityType.Vase2:
					case GameEntityType.Vase3:
					case GameEntityType.Vase4:
					case GameEntityType.Vase5:
					case GameEntityType.Vase6:
						TypeData.SoundToPlayOnDeath = "StoneObjectCollapses";
						Path = "Objects/Vases/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d64;
						TypeData.EntityCollisionDepth = GameEntityDepth.NearBackground1;
						TypeData.AddAlwaysDropsOnDeath( 1, GameEntityType.ItemPickupThatDoesNotUseWhitelistOrBlacklist,
															InventoryItem.CreateWithBaseMaterial( InventoryItemType.Commodity, MaterialType.Clay ) );
					break;
					#endregion
					#region MarbleStand
					case GameEntityType.MarbleStand:
						TypeData.SoundToPlayOnDeath = "StoneObjectCollapses";
						Path = "Objects/Statues/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d64;
						TypeData.EntityCollisionDepth = GameEntityDepth.DeepBackground2;
					break;
					#endregion
					#region Grill
					case GameEntityType.PropaneGrill:
						TypeData.SoundToPlayOnDeath = "MetalObjectCollapses";
						Path = "Objects/OutdoorHome/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d256;
						TypeData.EntityCollisionDepth = GameEntityDepth.NearBackground1;
						TypeData.CollisionProfile.SeedingType = EntitySeedingType.AnyEntitySurfaceSeedSpot;
					break;
					#endregion
					#region CookingPot
					case GameEntityType.CookingPot:
						TypeData.SoundToPlayOnDeath = "WoodObjectCollapses";
						Path = "Objects/OutdoorHome/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d256;
						TypeData.EntityCollisionDepth = GameEntityDepth.NearBackground1;
					break;
					#endregion
					#region TotemPole
					case GameEntityType.TotemPole:
						TypeData.SoundToPlayOnDeath = "WoodObjectCollapses";
						Path = "Objects/Statues/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d128;
						TypeData.EntityCollisionDepth = GameEntityDepth.NearBackground1;
						TypeData.AddAlwaysDropsOnDeath( 1, GameEntityType.ItemPickupThatDoesNotUseWhitelistOrBlacklist,
															InventoryItem.CreateWithBaseMaterial( InventoryItemType.Commodity, MaterialType.Lumber ) );
					break;
					#endregion
					#region Stalls
					case GameEntityType.StallSpice:
					case GameEntityType.StallMeat:
					case GameEntityType.StallFruit:
					case GameEntityType.StallFish:
					case GameEntityType.StallBread:
						TypeData.SoundToPlayOnDeath = "WoodObjectCollapses";
						Path = "Objects/Stalls/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d256;
						TypeData.EntityCollisionDepth = GameEntityDepth.NearBackground1;
					break;
					#endregion
					#region OfficeLamp
					// OfficeLamp's light intensity of 2.5 is brighter than the 1.5 used by the
					// other lamp props.
					case GameEntityType.OfficeLamp:
						TypeData.SoundToPlayOnDeath = "MetalObjectCollapses";
						Path = "Objects/InteriorHome/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d256;
						TypeData.EntityCollisionDepth = GameEntityDepth.DeepBackground1;
						TypeData.LightSourceIntensity = 2.5f;
					break;
					#endregion
					#region FuturisticTable
					case GameEntityType.FuturisticTable:
					case GameEntityType.FuturisticBed:
					case GameEntityType.FuturisticBed2:
						TypeData.SoundToPlayOnDeath = "MetalObjectCollapses";
						Path = "Objects/InteriorHome/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d256;
						TypeData.EntityCollisionDepth = GameEntityDepth.DeepBackground1;
					break;
					#endregion
					#region Wooden Furniture - 256
					// Larger wooden furniture uses 256 and smaller pieces 128. The two lists must
					// match the image sizes on disk.
					case GameEntityType.Bookcase:
					case GameEntityType.RoundTable2:
					case GameEntityType.TableAndChairs:
					case GameEntityType.FourPostBed:
					case GameEntityType.WoodenPicnicTable:
					case GameEntityType.WoodenPicnicTable2:
					case GameEntityType.DeskWithHutch:
					case GameEntityType.DeskWithHutch2:
					case GameEntityType.FourPostBed2:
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
					case GameEntityType.HallTable:
					case GameEntityType.Nightstand:
					case GameEntityType.Nightstand2:
					case GameEntityType.VictorianDresser:
					case GameEntityType.VictorianDresser2:
					case GameEntityType.Bed:
					case GameEntityType.Bed2:
					case GameEntityType.CoffeeTable:
					case GameEntityType.FuturisticCouch:
					case GameEntityType.FuturisticCouch2:
					case GameEntityType.FuturisticLoveseat:
					case GameEntityType.FuturisticTable4:
					case GameEntityType.FuturisticWoodenTable:
					case GameEntityType.FuturisticWoodenTable2:
					case GameEntityType.RoundTable3:
					case GameEntityType.Nightstand3:
					case GameEntityType.WoodTableLarge:
						TypeData.SoundToPlayOnDeath = "WoodObjectCollapses";
						Path = "Objects/InteriorHome/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d256;
						TypeData.EntityCollisionDepth = GameEntityDepth.DeepBackground1;
					break;
					#endregion
					#region Wooden Furniture - 128
					case GameEntityType.SmallTable:
					case GameEntityType.RoundBackChair:
					case GameEntityType.FuturisticBarstool:
					case GameEntityType.Plunger:
					case GameEntityType.RoundTable:
					case GameEntityType.DonutChair:
					case GameEntityType.DonutChair2:
					case GameEntityType.VictorianEndtable:
					case GameEntityType.VictorianEndtable2:
					case GameEntityType.MedievalChair:
					case GameEntityType.MedievalChair2:
					case GameEntityType.GrandfatherClock:
					case GameEntityType.Armchair:
					case GameEntityType.Armchair2:
					case GameEntityType.Armchair3:
					case GameEntityType.Armchair4:
					case GameEntityType.MedievalChair3:
					case GameEntityType.MedievalChair4:
					case GameEntityType.WoodTableSmall:
						TypeData.SoundToPlayOnDeath = "WoodObjectCollapses";
						Path = "Objects/InteriorHome/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d128;
						TypeData.EntityCollisionDepth = GameEntityDepth.DeepBackground1;
					break;
					#endregion
					#region Metal Furniture
					case GameEntityType.FuturisticOfficeChair:
					case GameEntityType.FuturisticOfficeChair2:
					case GameEntityType.FuturisticOfficeChair3:
					case GameEntityType.FuturisticOfficeChair4:
					case GameEntityType.FilingCabnet:
					case GameEntityType.FilingCabnet2:
					case GameEntityType.FuturisticArmchair:
					case GameEntityType.FuturisticArmchair2:
					case GameEntityType.FuturisticBarstool2:
					case GameEntityType.FuturisticRockingChair:
					case GameEntityType.FuturisticRockingChair2:
					case GameEntityType.FuturisticTable2:
					case GameEntityType.FuturisticTable3:
					case GameEntityType.Oven:
					case GameEntityType.Oven2:
					case GameEntityType.TowelBar:
					case GameEntityType.Bathtub:
					case GameEntityType.Bathtub2:
					case GameEntityType.FuturisticToilet:
					case GameEntityType.FuturisticToilet2:
					case GameEntityType.Bathtub3:
					case GameEntityType.Bathtub4:
					case GameEntityType.FuturisticOfficeChair5:
					case GameEntityType.Washer:
					case GameEntityType.Washer2:
						TypeData.SoundToPlayOnDeath = "MetalObjectCollapses";
						Path = "Objects/InteriorHome/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d128;
						TypeData.EntityCollisionDepth = GameEntityDepth.DeepBackground1;
					break;
					#endregion
					#region Television
					case GameEntityType.Television:
					case GameEntityType.Television2:
					case GameEntityType.Television3:
						TypeData.SoundToPlayOnDeath = "MetalObjectCollapses";
						Path = "Objects/ModernEquipment/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d128;
						TypeData.EntityCollisionDepth = GameEntityDepth.DeepBackground1;
					break;
					#endregion
					#region Other Metal Furniture
					case GameEntityType.Hydrant:
					case GameEntityType.Lockers:
					case GameEntityType.LongPipe:
						TypeData.SoundToPlayOnDeath = "MetalObjectCollapses";
						Path = "Objects/ModernEquipment/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d128;
						TypeData.EntityCollisionDepth = GameEntityDepth.DeepBackground1;
					break;
					#endregion
					#region Toilet
					case GameEntityType.Toilet:
					case GameEntityType.Toilet2:
						TypeData.SoundToPlayOnDeath = "StoneObjectCollapses";
						Path = "Objects/InteriorHome/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d128;
						TypeData.EntityCollisionDepth = GameEntityDepth.DeepBackground1;
					break;
					#endregion
					#region SmallChest
					case GameEntityType.SmallChest:
						TypeData.SoundToPlayOnDeath = "WoodObjectCollapses";
						Path = "Objects/InteriorHome/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d128;
						TypeData.EntityCollisionDepth = GameEntityDepth.DeepBackground1;
						// SmallChest passes 10 and 12 with the six consciousness shard materials
						// to AddNonMonsterDeathDropTypes, in place of the single
						// AddAlwaysDropsOnDeath entries other props use.
						TypeData.AddNonMonsterDeathDropTypes( 10, 12,
							MaterialType.ConsciousnessShardRed,
							MaterialType.ConsciousnessShardBlue,
							MaterialType.ConsciousnessShardGreen,
							MaterialType.ConsciousnessShardWhite,
							MaterialType.ConsciousnessShardYellow,
							MaterialType.ConsciousnessShardPurple);
					break;
					#endregion
				}
			break;
			#endregion
			#region underground objects
			// Fences, hanging lights and crates are destructible, with a default size of 128 and
			// world offset 0. Unlike doodads, this block sets no stamina, acid, lava or
			// self-destruct flags, so the earlier values stay.
			case GameEntityType.UndergroundFence:
			case GameEntityType.UndergroundFence2:
			case GameEntityType.ChainLamp:
			case GameEntityType.Chandelier:
			case GameEntityType.Chandelier2:
			case GameEntityType.ChineseLantern:
			case GameEntityType.ChineseLantern2:
			case GameEntityType.ChineseLantern3:
			case GameEntityType.ChineseLantern4:
			case GameEntityType.HangingLamp:
			case GameEntityType.WoodCrate:
			case GameEntityType.WoodCrate2:
			case GameEntityType.MetalCrate:
			case GameEntityType.MetalCrate2:
			case GameEntityType.CeilingFan:
			case GameEntityType.CeilingFan2:
			case GameEntityType.CardboardCrate:
			case GameEntityType.SupplyDepotMissionCrate:
				SetDefaultBehaviorDestructibleGeneralObject( TypeData );
				AnimatorDict = AnimatorDict.d128;
				TypeData.SetBaseCollisionWithWorldOffset(0);
				switch ( TypeData.Type ) {
					#region Underground fences
					case GameEntityType.UndergroundFence:
					case GameEntityType.UndergroundFence2:
						Path = "Objects/Fences/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d256;
						TypeData.EntityCollisionDepth = GameEntityDepth.DeepBackground2;
						TypeData.CollisionProfile.CollidesWithAcidWater = true;
						TypeData.CollisionProfile.CollidesWithLava = true;
					break;
					#endregion
					#region Chain Lamp
					// Hanging lights anchor their rotation at the top and are seeded from the top
					// of the cell, so they swing from a ceiling. They also skip collisions from
					// themselves and seed anywhere.
					case GameEntityType.ChainLamp:
						TypeData.CountsAsLightShadingOnMinimap = true;
						TypeData.CollisionProfile.SeedingType = EntitySeedingType.AbsolutelyAnywhere;
						TypeData.SkipsAllCollisionsFromSelf = true;
						Path = "Objects/CeilingLighting/" + TypeData.Type;
						TypeData.EntityCollisionDepth = GameEntityDepth.DeepBackground1;
						TypeData.LightSourceIntensity = 2.5f;
						TypeData.RotationAnchorType = AnchorLocation.Up;
						TypeData.BaseRotationDegrees = -3;
						TypeData.MaxAdditionalRandomRotationDegrees = 6f;
						TypeData.MinRandomRotationSpeed = 0.5f;
						TypeData.MaxRandomRotationSpeed = 1f;
						TypeData.IsSeededFromTopOfCell = true;
					break;
					#endregion
					#region Hanging Lamp
					case GameEntityType.HangingLamp:
						TypeData.CountsAsLightShadingOnMinimap = true;
						TypeData.CollisionProfile.SeedingType = EntitySeedingType.AbsolutelyAnywhere;
						TypeData.SkipsAllCollisionsFromSelf = true;
						Path = "Objects/CeilingLighting/" + TypeData.Type;
						TypeData.EntityCollisionDepth = GameEntityDepth.DeepBackground1;
						TypeData.LightSourceIntensity = 2.5f;
						TypeData.RotationAnchorType = AnchorLocation.Up;
						TypeData.BaseRotationDegrees = -3;
						TypeData.MaxAdditionalRandomRotationDegrees = 6f;
						TypeData.MinRandomRotationSpeed = 0.5f;
						TypeData.MaxRandomRotationSpeed = 1f;
						TypeData.IsSeededFromTopOfCell = true;
					break;
					#endregion
					#region Chandelier
					// Chandeliers and Chinese lanterns are the brightest hanging lights at 3.5.
					// They need an unlock from IceBat kills.
					case GameEntityType.Chandelier:
					case GameEntityType.Chandelier2:
					case GameEntityType.ChineseLantern:
					case GameEntityType.ChineseLantern2:
					case GameEntityType.ChineseLantern3:
					case GameEntityType.ChineseLantern4:
						TypeData.CountsAsLightShadingOnMinimap = true;
						TypeData.CollisionProfile.SeedingType = EntitySeedingType.AbsolutelyAnywhere;
						TypeData.SkipsAllCollisionsFromSelf = true;
						Path = "Objects/CeilingLighting/" + TypeData.Type;
						TypeData.EntityCollisionDepth = GameEntityDepth.DeepBackground1;
						TypeData.LightSourceIntensity = 3.5f;
						TypeData.RotationAnchorType = AnchorLocation.Up;
						TypeData.BaseRotationDegrees = -3;
						TypeData.MaxAdditionalRandomRotationDegrees = 6f;
						TypeData.MinRandomRotationSpeed = 0.5f;
						TypeData.MaxRandomRotationSpeed = 1f;
						TypeData.IsSeededFromTopOfCell = true;
						TypeData.MustBeUnlockedBy = UnlockConditionType.KillEnemy_IceBat_200;
					break;
					#endregion
					#region WoodCrates
					case GameEntityType.WoodCrate:
						TypeData.StringToLoadTypeName = "Crate"; //to reduce typing of SpawnCrate(Config.GameEntityType) for everything, all three crates point to the same image
						TypeData.SoundToPlayOnDeath = "WoodObjectCollapses";
						Path = "Objects/Crates/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d64;
						TypeData.EntityCollisionDepth = GameEntityDepth.Central;
						TypeData.EntityDrawDepth = GameEntityDepth.NearCentral;
						TypeData.CollisionProfile.SeedingType = EntitySeedingType.AbsolutelyAnywhere;
						TypeData.CollisionProfile.IsFloor = true; //to help with pathing
						TypeData.CollisionProfile.IsGround = true; //to help with pathing
						// Together with IsFloor and IsGround, this lets the crate act as standing
						// ground once placed. Collisions are skipped only while it is being
						// created.
						TypeData.SkipsAllCollisionsWhenCreatedOnly = true;
						TypeData.CountsAsLightShadingOnMinimap = true;
						TypeData.OffsetAboveTileLevelWhenSeeding = 0;
						TypeData.DoesNotBlockPowerfulPiercingShotsWhenHit = true;
					break;
					case GameEntityType.WoodCrate2:
						TypeData.StringToLoadTypeName = "Crate"; //to reduce typing of SpawnCrate(Config.GameEntityType) for everything, all three crates point to the same image
						TypeData.SoundToPlayOnDeath = "WoodObjectCollapses";
						Path = "Objects/Crates/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d64;
						TypeData.EntityCollisionDepth = GameEntityDepth.Central;
						TypeData.EntityDrawDepth = GameEntityDepth.NearCentral;
						TypeData.CollisionProfile.SeedingType = EntitySeedingType.AbsolutelyAnywhere;
						TypeData.CollisionProfile.IsFloor = true; //to help with pathing
						TypeData.CollisionProfile.IsGround = true; //to help with pathing
						TypeData.SkipsAllCollisionsWhenCreatedOnly = true;
						TypeData.OffsetAboveTileLevelWhenSeeding = 0;
						TypeData.CountsAsLightShadingOnMinimap = true;
						TypeData.DoesNotBlockPowerfulPiercingShotsWhenHit = true;
						// This block applies to the WoodCrate2 type. It gives that crate a
						// crafting description, a deployment offset of -120, a white soft outline,
						// and immunity of characters and monsters to it during world collisions.
						if (TypeData.Type == GameEntityType.WoodCrate2)
						{
							TypeData.SetEntityDescriptionForCraftingAndInventory = true;
							TypeData.DeploymentHeightOffset = -120;
							TypeData.DeploymentSoftOutlineColor = ColorMath.White;
							TypeData.CollisionProfile.IsImmuneToCharactersAndMonstersForCollisionsWithWorldOnly = true;
						}
					break;
					#endregion
					#region PlainCrates
					case GameEntityType.MetalCrate:
					case GameEntityType.MetalCrate2:
						TypeData.StringToLoadTypeName = "Crate"; //to reduce typing of SpawnCrate(Config.GameEntityType) for everything, all three crates point to the same image
						TypeData.SoundToPlayOnDeath = "MetalObjectCollapses";
						Path = "Objects/Crates/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d64;
						TypeData.EntityCollisionDepth = GameEntityDepth.Central;
						TypeData.EntityDrawDepth = GameEntityDepth.NearCentral;
						TypeData.CollisionProfile.SeedingType = EntitySeedingType.AbsolutelyAnywhere;
						TypeData.CollisionProfile.IsFloor = true; //to help with pathing
						TypeData.CollisionProfile.IsGround = true; //to help with pathing
						TypeData.SkipsAllCollisionsWhenCreatedOnly = true;
						TypeData.CountsAsLightShadingOnMinimap = true;
						TypeData.OffsetAboveTileLevelWhenSeeding = 0;
						TypeData.DoesNotBlockPowerfulPiercingShotsWhenHit = true;
					break;
					#endregion
					#region Fans
					case GameEntityType.CeilingFan:
					case GameEntityType.CeilingFan2:
						TypeData.CountsAsLightShadingOnMinimap = true;
						TypeData.CollisionProfile.SeedingType = EntitySeedingType.AbsolutelyAnywhere;
						TypeData.SkipsAllCollisionsFromSelf = true;
						Path = "Objects/CeilingLighting/" + TypeData.Type;
						TypeData.EntityCollisionDepth = GameEntityDepth.DeepBackground1;
						TypeData.LightSourceIntensity = 1.5f;
						TypeData.RotationAnchorType = AnchorLocation.Up;
						TypeData.BaseRotationDegrees = -1;
						TypeData.MaxAdditionalRandomRotationDegrees = 2f;
						TypeData.MinRandomRotationSpeed = 0.5f;
						TypeData.MaxRandomRotationSpeed = 1f;
						TypeData.IsSeededFromTopOfCell = true;
					break;
					#endregion
					case GameEntityType.CardboardCrate:
						TypeData.SoundToPlayOnDeath = "WoodObjectCollapses";
						Path = "Objects/Crates/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d64;
						// This halves the baseline 45 inherited from the top of the method,
						// leaving 22.5, because this branch never sets the doodad value of 56.
						TypeData.InherentMaxStamina /= 2;
						TypeData.EntityCollisionDepth = GameEntityDepth.Central;
						TypeData.EntityDrawDepth = GameEntityDepth.NearCentral;
						TypeData.CollisionProfile.SeedingType = EntitySeedingType.AbsolutelyAnywhere;
						TypeData.CollisionProfile.IsFloor = true; //to help with pathing
						TypeData.CollisionProfile.IsGround = true; //to help with pathing
						TypeData.SkipsAllCollisionsWhenCreatedOnly = true;
						TypeData.CountsAsLightShadingOnMinimap = true;
						TypeData.OffsetAboveTileLevelWhenSeeding = 0;
						// CardboardCrate is the only crate that also lets ordinary piercing shots
						// pass; the other crates let only powerful piercing shots through.
						TypeData.DoesNotBlockPiercingShotsWhenHitDespiteBeingForeground = true;
						TypeData.DoesNotBlockPowerfulPiercingShotsWhenHit = true;
					break;
					case GameEntityType.SupplyDepotMissionCrate:
						TypeData.SoundToPlayOnDeath = "WoodObjectCollapses";
						Path = "Objects/Crates/SupplyCrate";
						AnimatorDict = AnimatorDict.d64;
						// The supply crate has fixed stamina 1792 and does not heal when loaded
						// from disk, so damage carries over between saves. It is on the player
						// team and shows an allied minimap blip.
						TypeData.InherentMaxStamina = 1792;
						TypeData.ShouldNotHealWhenDeserializingFromDisk = true;
						TypeData.EntityCollisionDepth = GameEntityDepth.Central;
						TypeData.EntityDrawDepth = GameEntityDepth.NearCentral;
						TypeData.CollisionProfile.SeedingType = EntitySeedingType.AbsolutelyAnywhere;
						TypeData.CollisionProfile.IsFloor = true; //to help with pathing
						TypeData.CollisionProfile.IsGround = true; //to help with pathing
						TypeData.CollisionProfile.AttackStance = AttackStance.IAmOnThePlayerTeam;
						TypeData.SkipsAllCollisionsWhenCreatedOnly = true;
						TypeData.OffsetAboveTileLevelWhenSeeding = 0;
						TypeData.CountsAsLightShadingOnMinimap = true;
						TypeData.MinimapBlipColor = ChunkNonGUIHUD.AlliedPlayerColor; //on the theory that you're trying to get it to the player...though I guess there might be a difficulty where it just gets stolen
						TypeData.ShowMinimapBlip = true;
						this.Shader = ShaderType.NormalAffectsLighting;
						TypeData.DoesNotBlockPowerfulPiercingShotsWhenHit = true;
					break;
				}
			break;
			#endregion
			#region mineral vein
			// Mineral veins and outcrops are destructible goodies seeded only at interactive
			// underground spots. They clear top-solid tiles behind themselves and show a
			// goodie-colored minimap blip. The first inner switch sets path and depth, and the
			// second sets the drop.
			case GameEntityType.BlueSapphireVein:
			case GameEntityType.GreenJadeVein:
			case GameEntityType.PurpleDispersiaVein:
			case GameEntityType.RedRubyVein:
			case GameEntityType.WhiteOpalVein:
			case GameEntityType.YellowCitrineVein:
			case GameEntityType.CopperVein:
			case GameEntityType.CoralOutcrop:
			case GameEntityType.GraniteOutcrop:
			case GameEntityType.IronVein:
			case GameEntityType.QuartzRockOutcrop:
				TypeData.SoundToPlayOnDeath = "StoneObjectCollapses";
				SetDefaultBehaviorDestructibleGeneralObject( TypeData );
				AnimatorDict = AnimatorDict.d128;
				// Every vein starts as a goodie. The six gem veins turn this off again in the next
				// switch, so only the commodity veins and outcrops stay goodies.
				TypeData.IsSeededAsGoodie = true;
				TypeData.CollisionProfile.CanBeShrunkOrSiezed = false;
				TypeData.SetBaseCollisionWithWorldOffset(0);
			    TypeData.CountsAsLightShadingOnMinimap = true;
				TypeData.CollisionProfile.SeedingType = EntitySeedingType.InteractiveEntityUndergroundSeedSpotOnly;
				TypeData.SkipsWithWorldFirstCollisionsWithTileBehaviors = true;
				TypeData.CollisionProfile.CollidesWithTopSolidDuringWorldSeedingOnly = false;
				TypeData.ClearsAnyTopSolidTilesBehindSelf = true;
				TypeData.ShowMinimapBlip = true;
				TypeData.MinimapBlipColor = ChunkNonGUIHUD.GoodieColor;
				TypeData.SelfDestructsIfNotStandingOnSolidGround = true;

				switch ( TypeData.Type ) {
					case GameEntityType.BlueSapphireVein:
					case GameEntityType.GreenJadeVein:
					case GameEntityType.PurpleDispersiaVein:
					case GameEntityType.RedRubyVein:
					case GameEntityType.WhiteOpalVein:
					case GameEntityType.YellowCitrineVein:
						TypeData.IsSeededAsGoodie = false;
						Path = "Gems/" + TypeData.Type;
						TypeData.EntityCollisionDepth = GameEntityDepth.NearCentral;
						TypeData.LightSourceIntensity = 1f;
					break;
					case GameEntityType.CopperVein:
					case GameEntityType.CoralOutcrop:
					case GameEntityType.GraniteOutcrop:
					case GameEntityType.IronVein:
					case GameEntityType.QuartzRockOutcrop:
						Path = "Commodities/" + TypeData.Type;
						TypeData.EntityCollisionDepth = GameEntityDepth.NearCentral;
					break;
				}

				// Drops are kept in a second switch apart from the image paths. Gem veins drop two
				// RawGem items, and commodity veins and outcrops drop one Commodity.
				switch ( TypeData.Type ) {
					case GameEntityType.BlueSapphireVein:
						TypeData.AddAlwaysDropsOnDeath( 2, GameEntityType.ItemPickupThatDoesNotUseWhitelistOrBlacklist,
															InventoryItem.CreateWithBaseMaterial( InventoryItemType.RawGem, MaterialType.BlueSapphire ) );
					break;
					case GameEntityType.GreenJadeVein:
						TypeData.AddAlwaysDropsOnDeath( 2, GameEntityType.ItemPickupThatDoesNotUseWhitelistOrBlacklist,
															InventoryItem.CreateWithBaseMaterial( InventoryItemType.RawGem, MaterialType.GreenJade ) );
					break;
					case GameEntityType.PurpleDispersiaVein:
						TypeData.AddAlwaysDropsOnDeath( 2, GameEntityType.ItemPickupThatDoesNotUseWhitelistOrBlacklist,
															InventoryItem.CreateWithBaseMaterial( InventoryItemType.RawGem, MaterialType.PurpleDispersia ) );
					break;
					case GameEntityType.RedRubyVein:
						TypeData.AddAlwaysDropsOnDeath( 2, GameEntityType.ItemPickupThatDoesNotUseWhitelistOrBlacklist,
															InventoryItem.CreateWithBaseMaterial( InventoryItemType.RawGem, MaterialType.RedRuby ) );
					break;
					case GameEntityType.WhiteOpalVein:
						TypeData.AddAlwaysDropsOnDeath( 2, GameEntityType.ItemPickupThatDoesNotUseWhitelistOrBlacklist,
															InventoryItem.CreateWithBaseMaterial( InventoryItemType.RawGem, MaterialType.WhiteOpal ) );
					break;
					case GameEntityType.YellowCitrineVein:
						TypeData.AddAlwaysDropsOnDeath( 2, GameEntityType.ItemPickupThatDoesNotUseWhitelistOrBlacklist,
															InventoryItem.CreateWithBaseMaterial( InventoryItemType.RawGem, MaterialType.YellowCitrine ) );
					break;
					case GameEntityType.CopperVein:
						TypeData.AddAlwaysDropsOnDeath( 1, GameEntityType.ItemPickupThatDoesNotUseWhitelistOrBlacklist,
															InventoryItem.CreateWithBaseMaterial( InventoryItemType.Commodity, MaterialType.CopperOre ) );
					break;
					case GameEntityType.CoralOutcrop:
						TypeData.AddAlwaysDropsOnDeath( 1, GameEntityType.ItemPickupThatDoesNotUseWhitelistOrBlacklist,
															InventoryItem.CreateWithBaseMaterial( InventoryItemType.Commodity, MaterialType.Coral ) );
					break;
					case GameEntityType.GraniteOutcrop:
						TypeData.AddAlwaysDropsOnDeath( 1, GameEntityType.ItemPickupThatDoesNotUseWhitelistOrBlacklist,
															InventoryItem.CreateWithBaseMaterial( InventoryItemType.Commodity, MaterialType.Granite ) );
					break;
					case GameEntityType.IronVein:
						TypeData.AddAlwaysDropsOnDeath( 1, GameEntityType.ItemPickupThatDoesNotUseWhitelistOrBlacklist,
															InventoryItem.CreateWithBaseMaterial( InventoryItemType.Commodity, MaterialType.IronOre ) );
					break;
					case GameEntityType.QuartzRockOutcrop:
						TypeData.AddAlwaysDropsOnDeath( 1, GameEntityType.ItemPickupThatDoesNotUseWhitelistOrBlacklist,
															InventoryItem.CreateWithBaseMaterial( InventoryItemType.Commodity, MaterialType.QuartzRock ) );
					break;
				}
			break;
			#endregion
			#region roads
			// Fixed structures, fences, walls, statues, tents and posts cannot be destroyed and
			// start at DeepBackground1 depth. This block sets no size, so each inner case must set
			// AnimatorDict or no image is loaded.
			case GameEntityType.FancyFenceFragment:
			case GameEntityType.FossilIceAge:
			case GameEntityType.FossilIceAge2:
			case GameEntityType.FossilIceAge3:
			case GameEntityType.ColumnMarble2:
			case GameEntityType.ColumnMarble:
			case GameEntityType.AncientLionStatue4:
			case GameEntityType.DistantFactoryStack:
			case GameEntityType.DistantFactoryStack2:
			case GameEntityType.AncientLionStatue:
			case GameEntityType.AncientLionStatue2:
			case GameEntityType.AncientLionStatue3:
			case GameEntityType.VentPipeIceAge:
			case GameEntityType.VentPipeIceAge2:
			case GameEntityType.WoodFence:
			case GameEntityType.WoodFence2:
			case GameEntityType.OldGazebo:
			case GameEntityType.RockArch:
			case GameEntityType.RockArch2:
			case GameEntityType.ShortStoneWall:
			case GameEntityType.ShortStoneWall2:
			case GameEntityType.StoneAndMetalGate:
			case GameEntityType.UndergroundBalcony:
			case GameEntityType.UndergroundFenceFragment:
			case GameEntityType.UndergroundFenceFragment2:
			case GameEntityType.UndergroundLamppost:
			case GameEntityType.UndergroundLamppost2:
			case GameEntityType.Tent:
			case GameEntityType.Tent2:
			case GameEntityType.Tent3:
			case GameEntityType.Tent4:
			case GameEntityType.Tent5:
			case GameEntityType.Fireplace:
			case GameEntityType.IceAgeFence:
			case GameEntityType.IceAgeStreetLamp:
			case GameEntityType.Wall:
			case GameEntityType.BasicWall:
			case GameEntityType.BasicSquishWall:
			case GameEntityType.BasicWallShootThrough:
			case GameEntityType.BasicSquishWallShootThrough:
			case GameEntityType.WoodWall:
			case GameEntityType.WoodSquishWall:
			case GameEntityType.WoodWallShootThrough:
			case GameEntityType.WoodSquishWallShootThrough:
			case GameEntityType.WoodParallax:
			case GameEntityType.CastleWall1:
			case GameEntityType.UndergroundBridge:
			case GameEntityType.WoodenScaffold:
			case GameEntityType.RopeFence:
			case GameEntityType.WoodCabinFence:
			case GameEntityType.BrickFence:
			case GameEntityType.PlaceholderHidingFence:
			case GameEntityType.VerticalPlaceholderHidingFence:
			case GameEntityType.PostSquare:
			case GameEntityType.PostSquareOverhang:
			case GameEntityType.PostCross:
			case GameEntityType.PostPlus:
				TypeData.EntityCollisionDepth = GameEntityDepth.DeepBackground1;
				TypeData.SetBaseCollisionWithWorldOffset(0);
				TypeData.CanBeDestroyed = false;
				TypeData.SelfDestructsIfNotStandingOnSolidGround = true;
				switch ( TypeData.Type ) {
					#region DistantFactoryStack
					case GameEntityType.DistantFactoryStack:
					case GameEntityType.DistantFactoryStack2:
						Path = "Objects/DistantFactoryStack/" + TypeData.Type;
						// The 1PerRow size with NumPerRow 2 makes the loader read two 1024 pieces,
						// DistantFactoryStack_1 and _2. The final step can then raise the culling
						// distance to 2048.
						AnimatorDict = AnimatorDict.d1024_1PerRow;
						NumPerRow = 2;
						TypeData.CollisionProfile.SeedingType = EntitySeedingType.AnyEntitySurfaceSeedSpot;
						TypeData.MustBeUnlockedBy = UnlockConditionType.KillEnemy_SkelebotCenturion_30;
						TypeData.CollisionProfile.CollidesWithAcidWater = true;
						TypeData.CollisionProfile.CollidesWithLava = true;
					break;
					#endregion
					#region VentPipe
					case GameEntityType.VentPipeIceAge:
					case GameEntityType.VentPipeIceAge2:
						Path = "Objects/VentPipes/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d128;
						TypeData.EntityCollisionDepth = GameEntityDepth.NearBackground1;
						// VentPipeIceAge and VentPipeIceAge2 are the only types in this method
						// that allow random horizontal flipping.
						this.AllowedToRandomlyFlipHorizontally = true;
					break;
					#endregion
					#region Fossils
					case GameEntityType.FossilIceAge:
					case GameEntityType.FossilIceAge2:
					case GameEntityType.FossilIceAge3:
						Path = "Objects/Fossils/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d1024;
						// Fossils unlock when the continent count reaches 2 rather than through a
						// kill count.
						TypeData.MustBeUnlockedBy = UnlockConditionType.UnlockedWhenContinentCountReaches_2;
					break;
					#endregion
					#region stone statues
					case GameEntityType.AncientLionStatue4:
					case GameEntityType.AncientLionStatue:
					case GameEntityType.AncientLionStatue2:
					case GameEntityType.AncientLionStatue3:
						Path = "Objects/Statues/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d256;
					break;
					#endregion
					#region Columns
					case GameEntityType.ColumnMarble2:
					case GameEntityType.ColumnMarble:
						Path = "Objects/Columns/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d128;
						TypeData.EntityCollisionDepth = GameEntityDepth.NearCentral;
						TypeData.CollisionProfile.SeedingType = EntitySeedingType.AnyEntityUndergroundSeedSpot;
						TypeData.MustBeUnlockedBy = UnlockConditionType.KillEnemy_SkelebotSniper_30_Tier5;
					break;
					#endregion
					#region rock arch
					case GameEntityType.RockArch:
					case GameEntityType.RockArch2:
						Path = "Objects/Arches/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d1024;
						TypeData.MustBeUnlockedBy = UnlockConditionType.KillEnemy_SkelebotCenturion_30;
					break;
					#endregion
					#region Fences
					case GameEntityType.FancyFenceFragment:
					case GameEntityType.WoodFence2:
					case GameEntityType.StoneAndMetalGate:
					case GameEntityType.IceAgeFence:
					case GameEntityType.RopeFence:
					case GameEntityType.WoodCabinFence:
					case GameEntityType.BrickFence:
					// The hiding placeholder fences load from the same Fences folder and at the
					// same 256 size as real fences.
					case GameEntityType.PlaceholderHidingFence:
					case GameEntityType.VerticalPlaceholderHidingFence:
						Path = "Objects/Fences/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d256;
						TypeData.EntityCollisionDepth = GameEntityDepth.DeepBackground2;
					break;
					case GameEntityType.ShortStoneWall2:
					case GameEntityType.ShortStoneWall:
					case GameEntityType.UndergroundBalcony:
					case GameEntityType.WoodFence:
					case GameEntityType.Wall:
					case GameEntityType.BasicWall:
					case GameEntityType.BasicSquishWall:
					case GameEntityType.BasicWallShootThrough:
					case GameEntityType.BasicSquishWallShootThrough:
					case GameEntityType.WoodWall:
					case GameEntityType.WoodSquishWall:
					case GameEntityType.WoodWallShootThrough:
					case GameEntityType.WoodSquishWallShootThrough:
					case GameEntityType.WoodParallax:
					case GameEntityType.CastleWall1:
					case GameEntityType.UndergroundBridge:
					case GameEntityType.WoodenScaffold:
						Path = "Objects/Fences/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d512;
						TypeData.EntityCollisionDepth = GameEntityDepth.DeepBackground2;
					break;
					case GameEntityType.UndergroundFenceFragment:
					case GameEntityType.UndergroundFenceFragment2:
						Path = "Objects/Fences/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d512;
						TypeData.EntityCollisionDepth = GameEntityDepth.NearCentral;
					break;
					#endregion
					case GameEntityType.PostSquare:
					case GameEntityType.PostSquareOverhang:
					case GameEntityType.PostCross:
					case GameEntityType.PostPlus:
						Path = "Objects/Posts/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d256;
						TypeData.EntityCollisionDepth = GameEntityDepth.NearCentral;
					break;
					#region Old Gazebo
					case GameEntityType.OldGazebo:
						Path = "Objects/Gazebos/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d512;
						TypeData.CollisionProfile.SeedingType = EntitySeedingType.AnyEntitySurfaceSeedSpot;
						TypeData.MustBeUnlockedBy = UnlockConditionType.KillEnemy_WaterEsper_60;
						TypeData.CollisionProfile.CollidesWithAcidWater = true;
						TypeData.CollisionProfile.CollidesWithLava = true;
					break;
					#endregion
					#region Lampposts
					case GameEntityType.UndergroundLamppost:
					case GameEntityType.UndergroundLamppost2:
					case GameEntityType.IceAgeStreetLamp:
						Path = "Objects/Posts/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d256;
						TypeData.EntityCollisionDepth = GameEntityDepth.NearCentral;
						TypeData.LightSourceIntensity = 3.5f;
						TypeData.CollisionProfile.CollidesWithAcidWater = true;
						TypeData.CollisionProfile.CollidesWithLava = true;
					break;
					#endregion
					#region Tents
					case GameEntityType.Tent:
					case GameEntityType.Tent2:
					case GameEntityType.Tent3:
					case GameEntityType.Tent4:
					case GameEntityType.Tent5:
						Path = "Objects/Tents/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d256;
						TypeData.EntityCollisionDepth = GameEntityDepth.NearBackground2;
						// All five tents share the name Tent while keeping separate image files.
						TypeData.StringToLoadTypeName = "Tent";
						TypeData.CollisionProfile.CollidesWithAcidWater = true;
						TypeData.CollisionProfile.CollidesWithLava = true;
					break;
					#endregion
					#region Fireplace
					case GameEntityType.Fireplace:
						Path = "Objects/InteriorHome/" + TypeData.Type;
						AnimatorDict = AnimatorDict.d256;
						TypeData.EntityCollisionDepth = GameEntityDepth.DeepBackground1;
						TypeData.CollisionProfile.CollidesWithAcidWater = true;
						TypeData.CollisionProfile.CollidesWithLava = true;
					break;
					#endregion
				}
			break;
			#endregion
			#region bldgs
			// Buildings set no CanBeDestroyed flag here. Most call SetInteriorFloorplanScript,
			// which creates InteriorGen and overrides seeding and acid and lava collision. The
			// script name chooses the interior layout.
			case GameEntityType.DesertHouse:
				TypeData.SetBaseViewportCullingDistance( 1024 );
				AnimatorDict = AnimatorDict.d1024;
				Path = "Buildings/Desert/" + TypeData.Type;
				this.SetInteriorFloorplanScript( TypeData, "DesertHouse" );
			break;
			case GameEntityType.DesertHouse2:
			case GameEntityType.DesertHut:
			case GameEntityType.DesertBuilding2:
				TypeData.SetBaseViewportCullingDistance( 1024 );
				Path = "Buildings/Desert/" + TypeData.Type;
				AnimatorDict = AnimatorDict.d1024;
				switch (TypeData.Type) {
					case GameEntityType.DesertHouse2:
						this.SetInteriorFloorplanScript( TypeData, "DesertHouse" );
						// This line depends on SetInteriorFloorplanScript having just run.
						// InteriorGen is null before that call, so moving the index line above it
						// would fail.
						this.InteriorGen.InteriorStyleTypes[(int)DungeonNodeType.InteriorStairwellDown] = InteriorGenerationStyle.HugeStaircaseDown;
					break;
					case GameEntityType.DesertBuilding2:
						this.SetInteriorFloorplanScript( TypeData, "DesertShop" );
					break;
					case GameEntityType.DesertHut:
						this.SetInteriorFloorplanScript( TypeData, "DesertHouse" );
					break;
				}
			break;
			case GameEntityType.DesertBuilding3:
			case GameEntityType.DesertHut2:
			case GameEntityType.DesertBuilding:
				TypeData.SetBaseViewportCullingDistance( 512 );
				AnimatorDict = AnimatorDict.d512;
				Path = "Buildings/Desert/" + TypeData.Type;
				switch (TypeData.Type) {
					case GameEntityType.DesertBuilding:
						this.SetInteriorFloorplanScript( TypeData, "DesertShop" );
					break;
					case GameEntityType.DesertBuilding3:
						this.SetInteriorFloorplanScript( TypeData, "DesertShrine" );
					break;
					case GameEntityType.DesertHut2:
						this.SetInteriorFloorplanScript( TypeData, "DesertHouse" );
					break;
				}
			break;
			case GameEntityType.Pyramid:
				TypeData.SetBaseViewportCullingDistance( 2048 );
				Path = "Buildings/Desert/" + TypeData.Type;
				// The 2PerRow size maps to a piece size of 2048 after the switch. With NumPerRow
				// 2, this loads Pyramid_1 and Pyramid_2, and the culling distance can rise from
				// 2048 to 2048 times 2, which is 4096.
				AnimatorDict = AnimatorDict.d1024_2PerRow;
				NumPerRow = 2;
				this.SetInteriorFloorplanScript( TypeData, "DesertPyramid" );
			break;
			case GameEntityType.LavaTower:
				TypeData.SetBaseViewportCullingDistance( 1024 );
				AnimatorDict = AnimatorDict.d512_1PerRow;
				NumPerRow = 2;
				Path = "Buildings/Lava/" + TypeData.Type;
				this.SetInteriorFloorplanScript( TypeData, "LavaTower" );
			break;
			case GameEntityType.LavaTower3:
			case GameEntityType.LavaTower2:
				// LavaTower2 and LavaTower3 count as LavaTower for unlock checks. The second Path
				// assignment is the one that takes effect, so the image is read from the Lava
				// folder.
				TypeData.TypeForUnlockComparisons = GameEntityType.LavaTower;
				TypeData.SetBaseViewportCullingDistance( 1024 );
				Path = "Buildings/Desert/" + TypeData.Type;
				AnimatorDict = AnimatorDict.d1024_1PerRow;
				NumPerRow = 2;
				Path = "Buildings/Lava/" + TypeData.Type;
				this.SetInteriorFloorplanScript( TypeData, "LavaTower" );
			break;
			case GameEntityType.WindmillBase:
				TypeData.SetBaseViewportCullingDistance( 1024 );
				// The windmill base names the turbine as its extra piece. The turbine has its own
				// case below, marked IsExtraPiece.
				TypeData.SubExtraPieces = new GameEntityType[1] { GameEntityType.WindmillTurbine };
				Path = "Buildings/Rural/" + TypeData.Type;
				AnimatorDict = AnimatorDict.d1024;
				this.SetInteriorFloorplanScript( TypeData, "Windmill" );
			break;
			case GameEntityType.WindmillTurbine:
				TypeData.IsExtraPiece = true;
				TypeData.RotationAnchorType = AnchorLocation.Center;
				TypeData.SetBaseViewportCullingDistance( 1024 );
				// The turbine takes no collisions at all. It spins around its center, with
				// rotation allowed up to 359.9 degrees and carrying on past the maximum instead of
				// reversing, at 10 to 20 per the speed fields, with a creak sound every 3 to 6.1
				// seconds.
				TypeData.CollisionProfile.IsImmuneToAllCollisions = true;
				TypeData.SkipsAllCollisionsFromSelf = true;
				TypeData.EntityCollisionDepth = GameEntityDepth.DeepBackground2;
				Path = "Buildings/Rural/" + TypeData.Type;
				AnimatorDict = AnimatorDict.d1024;
				TypeData.IntermittentSoundEffects = new string[4] { "WindmillCreak1", "WindmillCreak2", "WindmillCreak3", "WindmillCreak4" };
				TypeData.MinTimeBetweenIntermittentSoundEffects = 3f;
				TypeData.MaxTimeBetweenIntermittentSoundEffects = 6.1f;
				TypeData.MaxAdditionalRandomRotationDegrees = 359.9f;
				TypeData.RotateThroughMaxInsteadOfReversing = true;
				TypeData.MinRandomRotationSpeed = 10;
				TypeData.MaxRandomRotationSpeed = 20;
			break;
			case GameEntityType.WoodHouse:
			case GameEntityType.WoodHouseDeep:
				Path = "Buildings/Rural/" + TypeData.Type;
				AnimatorDict = AnimatorDict.d512;
				switch (TypeData.Type) {
					case GameEntityType.WoodHouse:
						this.SetInteriorFloorplanScript( TypeData, "RuralHome" );
					break;
					case GameEntityType.WoodHouseDeep:
						this.SetInteriorFloorplanScript( TypeData, "TheDeepHome" );
					break;
				}
			break;
			case GameEntityType.WoodHouse2:
			case GameEntityType.WoodHouseDeep2:
				TypeData.SetBaseViewportCullingDistance( 1024 );
				Path = "Buildings/Rural/" + TypeData.Type;
				AnimatorDict = AnimatorDict.d1024;
				switch (TypeData.Type) {
					case GameEntityType.WoodHouse2:
						this.SetInteriorFloorplanScript( TypeData, "RuralHome" );
					break;
					case GameEntityType.WoodHouseDeep2:
						this.SetInteriorFloorplanScript( TypeData, "TheDeepHome" );
						TypeData.TypeForUnlockComparisons = GameEntityType.WoodHouseDeep;
					break;
				}
			break;
			case GameEntityType.IceAgeBuilding:
				TypeData.SetBaseViewportCullingDistance( 1024 );
				Path = "Buildings/IceAge/" + TypeData.Type;
				AnimatorDict = AnimatorDict.d1024;
				this.SetInteriorFloorplanScript( TypeData, "IceAgeApartments" );
			break;
			case GameEntityType.IceAgeBuilding2:
				TypeData.TypeForUnlockComparisons = GameEntityType.IceAgeBuilding;
				TypeData.SetBaseViewportCullingDistance( 1024 );
				Path = "Buildings/IceAge/" + TypeData.Type;
				AnimatorDict = AnimatorDict.d1024;
				this.SetInteriorFloorplanScript( TypeData, "IceAgeApartments" );
			break;
			case GameEntityType.IceAgeBuilding3:
				TypeData.TypeForUnlockComparisons = GameEntityType.IceAgeBuilding;
				TypeData.SetBaseViewportCullingDistance( 1024 );
				Path = "Buildings/IceAge/" + TypeData.Type;
				AnimatorDict = AnimatorDict.d1024;
				this.SetInteriorFloorplanScript( TypeData, "IceAgeOfficeBuilding" );
			break;
			case GameEntityType.IceAgeBuilding4:
				TypeData.TypeForUnlockComparisons = GameEntityType.IceAgeBuilding;
				TypeData.SetBaseViewportCullingDistance( 1024 );
				Path = "Buildings/IceAge/" + TypeData.Type;
				AnimatorDict = AnimatorDict.d1024_2PerRow;
				NumPerRow = 2;
				this.SetInteriorFloorplanScript( TypeData, "IceAgeOfficeBuilding" );
			break;
			case GameEntityType.IceAgeBuilding5:
				TypeData.TypeForUnlockComparisons = GameEntityType.IceAgeBuilding;
				TypeData.SetBaseViewportCullingDistance( 1024 );
				Path = "Buildings/IceAge/" + TypeData.Type;
				AnimatorDict = AnimatorDict.d1024;
				this.SetInteriorFloorplanScript( TypeData, "IceAgeScienceBuilding" );
			break;
			case GameEntityType.IceAgeBuilding6:
				TypeData.TypeForUnlockComparisons = GameEntityType.IceAgeBuilding;
				TypeData.SetBaseViewportCullingDistance( 1024 );
				Path = "Buildings/IceAge/" + TypeData.Type;
				AnimatorDict = AnimatorDict.d1024;
				this.SetInteriorFloorplanScript( TypeData, "IceAgeScienceBuilding" );
			break;
			case GameEntityType.IceAgeBridgeHouseTutorialA:
				TypeData.SkipsAllCollisionsWhenCreatedOnly = true;
				TypeData.SetBaseViewportCullingDistance( 1024 );
				TypeData.StringToLoadTypeName = "IceAgeBridgeHouse";
				Path = "Buildings/IceAge/IceAgeBridgeHouse";
				AnimatorDict = AnimatorDict.d1024;
				this.SetInteriorFloorplanScript( TypeData, "IceAgeApartments" );
			break;
			case GameEntityType.ThawingBuilding:
			case GameEntityType.ThawingBuilding2:
			case GameEntityType.ThawingBuilding3:
				TypeData.SetBaseViewportCullingDistance( 1024 );
				Path = "Buildings/IceAge/" + TypeData.Type;
				AnimatorDict = AnimatorDict.d512_1PerRow;
				NumPerRow = 2;
				switch (TypeData.Type) {
					case GameEntityType.ThawingBuilding:
						this.SetInteriorFloorplanScript( TypeData, "ThawingMilitaryBuilding" );
					break;
					case GameEntityType.ThawingBuilding2:
						this.SetInteriorFloorplanScript( TypeData, "ThawingApartments" );
					break;
					case GameEntityType.ThawingBuilding3:
						this.SetInteriorFloorplanScript( TypeData, "ThawingApartments" );
					break;
				}
			break;
			case GameEntityType.ThawingBuilding4:
				TypeData.SetBaseViewportCullingDistance( 1024 );
				Path = "Buildings/IceAge/" + TypeData.Type;
				AnimatorDict = AnimatorDict.d1024_2PerRow;
				NumPerRow = 2;
				this.SetInteriorFloorplanScript( TypeData, "ThawingMilitaryBuilding" );
			break;
			case GameEntityType.AngledHouse:
				Path = "Buildings/SmallTown/" + TypeData.Type;
				AnimatorDict = AnimatorDict.d1024;
				this.SetInteriorFloorplanScript( TypeData, "SmallTownHome" );
			break;
			case GameEntityType.AngledHouse2:
				Path = "Buildings/SmallTown/" + TypeData.Type;
				AnimatorDict = AnimatorDict.d1024;
				this.SetInteriorFloorplanScript( TypeData, "SmallTownHome" );
			break;
			case GameEntityType.SmallStand3:
				Path = "Buildings/SmallTown/" + TypeData.Type;
				AnimatorDict = AnimatorDict.d256;
				this.SetInteriorFloorplanScript( TypeData, "WoodOutbuilding" );
			break;
			case GameEntityType.ModernRuins:
				Path = "Buildings/Ruins/" + TypeData.Type;
				AnimatorDict = AnimatorDict.d512;
				this.SetInteriorFloorplanScript( TypeData, "ModernRuinsWarehouse" );
			break;
			case GameEntityType.ModernRuins2:
				Path = "Buildings/Ruins/" + TypeData.Type;
				AnimatorDict = AnimatorDict.d512;
				this.SetInteriorFloorplanScript( TypeData, "ModernRuinsWarehouse" );
			break;
			case GameEntityType.ModernRuins3:
				Path = "Buildings/Ruins/" + TypeData.Type;
				AnimatorDict = AnimatorDict.d1024;
				this.SetInteriorFloorplanScript( TypeData, "ModernRuinsWarehouse" );
			break;
            case GameEntityType.ModernRuins4:
            case GameEntityType.ModernRuins5:
				Path = "Buildings/Ruins/" + TypeData.Type;
				AnimatorDict = AnimatorDict.d512;
				this.SetInteriorFloorplanScript( TypeData, "ModernRuinsApartments" );
			break;
			case GameEntityType.RamshackleRuralHouse:
			case GameEntityType.RamshackleRuralHouse2:
			case GameEntityType.RamshackleRuralHouse3:
				Path = "Buildings/Ruins/" + TypeData.Type;
				AnimatorDict = AnimatorDict.d1024;
				this.SetInteriorFloorplanScript( TypeData, "RuralRuinsHouse" );
			break;
			case GameEntityType.LogCabinLodge:
				Path = "Buildings/Rural/" + TypeData.Type;
				AnimatorDict = AnimatorDict.d1024_2PerRow;
				NumPerRow = 2;
				this.SetInteriorFloorplanScript( TypeData, "RuralLargeInn" );
			break;
			case GameEntityType.LogCabinLodge2:
				Path = "Buildings/Rural/" + TypeData.Type;
				AnimatorDict = AnimatorDict.d1024_2PerRow;
				NumPerRow = 2;
				this.SetInteriorFloorplanScript( TypeData, "RuralLargeInn" );
			break;
			case GameEntityType.LogCabinLodge3:
				Path = "Buildings/Rural/" + TypeData.Type;
				AnimatorDict = AnimatorDict.d1024_2PerRow;
				NumPerRow = 2;
				this.SetInteriorFloorplanScript( TypeData, "RuralLargeInn" );
			break;
			case GameEntityType.LogCabinLodge4:
				Path = "Buildings/Rural/" + TypeData.Type;
				AnimatorDict = AnimatorDict.d1024_2PerRow;
				NumPerRow = 2;
				this.SetInteriorFloorplanScript( TypeData, "RuralLargeInn" );
			break;
			case GameEntityType.CountryCottage2:
			case GameEntityType.CountryCottage:
				Path = "Buildings/Rural/" + TypeData.Type;
				AnimatorDict = AnimatorDict.d1024;
				this.SetInteriorFloorplanScript( TypeData, "RuralHome" );
			break;
			case GameEntityType.StiltsHouse:
			case GameEntityType.StiltsHouse2:
				Path = "Buildings/Rural/" + TypeData.Type;
				AnimatorDict = AnimatorDict.d1024;
				this.SetInteriorFloorplanScript( TypeData, "RuralHome" );
			break;
			case GameEntityType.FarloHouse4:
			case GameEntityType.FarloHouse5:
				Path = "Buildings/Medieval/" + TypeData.Type;
				AnimatorDict = AnimatorDict.d1024;
				this.SetInteriorFloorplanScript( TypeData, "RuralHome" );
			break;
			case GameEntityType.OldShed:
				Path = "Buildings/Rural/" + TypeData.Type;
				AnimatorDict = AnimatorDict.d512;
				this.SetInteriorFloorplanScript( TypeData, "WoodOutbuilding" );
			break;
			case GameEntityType.OldShed2:
				Path = "Buildings/Rural/" + TypeData.Type;
				AnimatorDict = AnimatorDict.d512;
				this.SetInteriorFloorplanScript( TypeData, "WoodOutbuilding" );
			break;
			case GameEntityType.OldShed3:
				Path = "Buildings/Rural/" + TypeData.Type;
				AnimatorDict = AnimatorDict.d512;
				this.SetInteriorFloorplanScript( TypeData, "WoodOutbuilding" );
			break;
			case GameEntityType.OldShed4:
				Path = "Buildings/Rural/" + TypeData.Type;
				AnimatorDict = AnimatorDict.d512;
				this.SetInteriorFloorplanScript( TypeData, "WoodOutbuilding" );
			break;
			case GameEntityType.RuralStorageBuilding2:
				Path = "Buildings/Rural/" + TypeData.Type;
				AnimatorDict = AnimatorDict.d512;
				this.SetInteriorFloorplanScript( TypeData, "WoodOutbuilding" );
			break;
			case GameEntityType.RuralStorageBuilding4:
				Path = "Buildings/Rural/" + TypeData.Type;
				AnimatorDict = AnimatorDict.d512;
				this.SetInteriorFloorplanScript( TypeData, "WoodOutbuilding" );
			break;
			case GameEntityType.Shack:
				Path = "Buildings/Junkyard/" + TypeData.Type;
				AnimatorDict = AnimatorDict.d512;
				this.SetInteriorFloorplanScript( TypeData, "RuralRuinsHouse" );
			break;
			case GameEntityType.Shack2:
			case GameEntityType.LavaShack2:
				AnimatorDict = AnimatorDict.d512;
				switch (TypeData.Type) {
					case GameEntityType.Shack2:
						Path = "Buildings/Junkyard/" + TypeData.Type;
						this.SetInteriorFloorplanScript( TypeData, "RuralRuinsHouse" );
					break;
					case GameEntityType.LavaShack2:
						Path = "Buildings/Lava/" + TypeData.Type;
						this.SetInteriorFloorplanScript( TypeData, "LavaHouse" );
					break;
				}
			break;
			case GameEntityType.Shack3:
				Path = "Buildings/Junkyard/" + TypeData.Type;
				AnimatorDict = AnimatorDict.d512;
				this.SetInteriorFloorplanScript( TypeData, "RuralRuinsHouse" );
			break;
			case GameEntityType.Shack4:
				Path = "Buildings/Junkyard/" + TypeData.Type;
				AnimatorDict = AnimatorDict.d512;
				this.SetInteriorFloorplanScript( TypeData, "RuralRuinsHouse" );
			break;
			case GameEntityType.Townhouse:
				Path = "Buildings/SmallTown/" + TypeData.Type;
				AnimatorDict = AnimatorDict.d1024_2PerRow;
				NumPerRow = 2;
				// Townhouse is a multi-piece size, and the multi-piece loader always uses
				// CompressionType.None, so setting it here has no further effect. On Townhouse3,
				// which uses the single 1024 size, the same line does change how the image loads.
				Compression = CompressionType.None;
				this.SetInteriorFloorplanScript( TypeData, "SmallTownHome" );
			break;
			case GameEntityType.Townhouse2:
				TypeData.TypeForUnlockComparisons = GameEntityType.Townhouse;
				Path = "Buildings/SmallTown/" + TypeData.Type;
				AnimatorDict = AnimatorDict.d1024_2PerRow;
				NumPerRow = 2;
				this.SetInteriorFloorplanScript( TypeData, "SmallTownHome" );
			break;
			case GameEntityType.Townhouse3:
				TypeData.TypeForUnlockComparisons = GameEntityType.Townhouse;
				Path = "Buildings/SmallTown/" + TypeData.Type;
				AnimatorDict = AnimatorDict.d1024;
				Compression = CompressionType.None;
				this.SetInteriorFloorplanScript( TypeData, "SmallTownHome" );
			break;
			case GameEntityType.Townhouse4:
				TypeData.TypeForUnlockComparisons = GameEntityType.Townhouse;
				Path = "Buildings/SmallTown/" + TypeData.Type;
				AnimatorDict = AnimatorDict.d1024_2PerRow;
				NumPerRow = 2;
				Compression = CompressionType.None;
				this.SetInteriorFloorplanScript( TypeData, "SmallTownHome" );
			break;
			case GameEntityType.DarkGatehouse:
			case GameEntityType.UndergroundHide:
			case GameEntityType.UndergroundHide2:
			case GameEntityType.UndergroundOutbuilding:
			case GameEntityType.UndergroundOutbuilding2:
				Path = "Buildings/Underground/" + TypeData.Type;
				AnimatorDict = AnimatorDict.d512;
				switch (TypeData.Type) {
					case GameEntityType.DarkGatehouse:
						this.SetInteriorFloorplanScript( TypeData, "DarkTower" );
					break;
					case GameEntityType.UndergroundHide:
					case GameEntityType.UndergroundHide2:
						this.SetInteriorFloorplanScript( TypeData, "HuntersHide" );
					break;
					case GameEntityType.UndergroundOutbuilding:
					case GameEntityType.UndergroundOutbuilding2:
						this.SetInteriorFloorplanScript( TypeData, "UndergroundHouse" );
					break;
				}
			break;
			case GameEntityType.EvilOutpost:
			case GameEntityType.EvilOverlordKeep:
			case GameEntityType.RareCommodityTower:
				Path = "Buildings/Evil/" + TypeData.Type;
				AnimatorDict = AnimatorDict.d1024;
				this.SetInteriorFloorplanScript( TypeData, "DarkTower" );
				// The inner switch overrides the 1024 size set just above. EvilOverlordKeep loads
				// four 2048 pieces, _1 to _4, for a culling candidate of 8192. EvilOutpost loads
				// two 1024 pieces and RareCommodityTower two 512 pieces.
				switch (TypeData.Type) {
					case GameEntityType.EvilOutpost:
						AnimatorDict = AnimatorDict.d1024_1PerRow;
						NumPerRow = 2;
					break;
					case GameEntityType.EvilOverlordKeep:
						AnimatorDict = AnimatorDict.d1024_2PerRow;
						NumPerRow = 4;
					break;
					case GameEntityType.RareCommodityTower:
						AnimatorDict = AnimatorDict.d512_1PerRow;
						NumPerRow = 2;
					break;
				}
			break;
			case GameEntityType.UndergroundHouse:
				Path = "Buildings/Underground/" + TypeData.Type;
				AnimatorDict = AnimatorDict.d1024;
				this.SetInteriorFloorplanScript( TypeData, "UndergroundHouse" );
			break;
			#endregion
			#region passages
			// The stone arch pair links dungeons (InterDungeon) and uses the region's underground
			// population scripts. Only the Up variant is an interior-side entrance. Both share one
			// image path regardless of direction.
			case GameEntityType.DoorStoneArchDown:
			case GameEntityType.DoorStoneArchUp:
				this.EntranceAbilityType = AbilityType.EnterLinkedChunkViaOpenPassage;
				this.UsesRegionUndergroundPopulationScripts = true;
				this.DoorType = DoorType.InterDungeon;
				TypeData.CollisionProfile.CollidesWithTopSolidDuringWorldSeedingOnly = false;
				TypeData.CountsAsBlockedOnMinimapIfNotCanBeDestroyed = false;
			    TypeData.CountsAsLightShadingOnMinimap = true;
				TypeData.SkipsAllCollisionsFromSelf = true;
				TypeData.CollisionProfile.IsImmuneToNonSpellActorsForCollisions = true;
				TypeData.CollisionProfile.IsImmuneToSpellActorsForCollisions = true;
				TypeData.CollisionProfile.SeedingType = EntitySeedingType.InteractiveEntityUndergroundSeedSpotOnly;
				TypeData.SkipsWithWorldFirstCollisionsWithTileBehaviors = true;
				Path = "Passages/Doors/DoorStoneArch";
				AnimatorDict = AnimatorDict.d256;
				switch ( TypeData.Type ) {
					case GameEntityType.DoorStoneArchUp:
						this.IsInteriorSideEntrance = true;
					break;
				}
			break;
			// Underground holes link within one dungeon. Unlike the stone arch, they keep the
			// top-solid seeding default and do not skip collisions from themselves.
			case GameEntityType.DoorUndergroundHoleDown:
			case GameEntityType.DoorUndergroundHoleUp:
				this.EntranceAbilityType = AbilityType.EnterLinkedChunkViaOpenPassage;
				this.DoorType = DoorType.IntraDungeon;
				TypeData.CountsAsBlockedOnMinimapIfNotCanBeDestroyed = false;
			    TypeData.CountsAsLightShadingOnMinimap = true;
				TypeData.CollisionProfile.IsImmuneToNonSpellActorsForCollisions = true;
				TypeData.CollisionProfile.IsImmuneToSpellActorsForCollisions = true;
				TypeData.CollisionProfile.SeedingType = EntitySeedingType.InteractiveEntityUndergroundSeedSpotOnly;
				TypeData.SkipsWithWorldFirstCollisionsWithTileBehaviors = true;
				Path = "Passages/Doors/DoorUndergroundHole";
				AnimatorDict = AnimatorDict.d256;
				switch ( TypeData.Type ) {
					case GameEntityType.DoorUndergroundHoleUp:
						this.IsInteriorSideEntrance = true;
					break;
				}
			break;
			// The tunnel entrance sets no DoorType, so it keeps None. It seeds at interactive
			// surface or underground spots.
			case GameEntityType.TunnelEntranceDown:
				this.EntranceAbilityType = AbilityType.EnterLinkedChunkViaOpenPassage;
				this.UsesRegionUndergroundPopulationScripts = true;
				TypeData.CountsAsBlockedOnMinimapIfNotCanBeDestroyed = false;
			    TypeData.CountsAsLightShadingOnMinimap = true;
				TypeData.CollisionProfile.IsImmuneToNonSpellActorsForCollisions = true;
				TypeData.CollisionProfile.IsImmuneToSpellActorsForCollisions = true;
				TypeData.CollisionProfile.SeedingType = EntitySeedingType.InteractiveEntitySurfaceOrUndergroundSeedSpotOnly;
				TypeData.SkipsWithWorldFirstCollisionsWithTileBehaviors = true;
				TypeData.CollisionProfile.CollidesWithAcidWater = true;
				TypeData.CollisionProfile.CollidesWithLava = true;
				Path = "Passages/TunnelEntrances/TunnelEntrance";
				AnimatorDict = AnimatorDict.d256;
				TypeData.EntityCollisionDepth = GameEntityDepth.NearCentral;
			break;
			case GameEntityType.Hole3OverflowInterDown:
			case GameEntityType.Hole3OverflowInterUp:
			case GameEntityType.Hole4OverflowInterDown:
			case GameEntityType.Hole4OverflowInterUp:
			case GameEntityType.HoleOverflowInterDown:
			case GameEntityType.HoleOverflowInterUp:
			case GameEntityType.Hole2OverflowInterDown:
			case GameEntityType.Hole2OverflowInterUp:
				this.EntranceAbilityType = AbilityType.EnterLinkedChunkViaOpenPassage;
				this.UsesRegionUndergroundPopulationScripts = true;
				TypeData.CountsAsBlockedOnMinimapIfNotCanBeDestroyed = false;
			    TypeData.CountsAsLightShadingOnMinimap = true;
				TypeData.CollisionProfile.IsImmuneToNonSpellActorsForCollisions = true;
				TypeData.CollisionProfile.IsImmuneToSpellActorsForCollisions = true;
				TypeData.CollisionProfile.SeedingType = EntitySeedingType.AbsolutelyAnywhere;
				TypeData.SkipsWithWorldFirstCollisionsWithTileBehaviors = true;
				// The strip calls run in order. Hole3OverflowInterUp becomes Hole3Up after the
				// first, then Hole3, so the path is Passages/Holes/Hole3. The Up and Down forms
				// share one image.
				Path = "Passages/Holes/" + TypeData.Type.ToString().Replace( "OverflowInter", "" ).Replace( "Up", "" ).Replace( "Down", "" );
				AnimatorDict = AnimatorDict.d256;
				switch ( TypeData.Type ) {
					case GameEntityType.Hole3OverflowInterUp:
					case GameEntityType.Hole4OverflowInterUp:
					case GameEntityType.HoleOverflowInterUp:
					case GameEntityType.Hole2OverflowInterUp:
						this.IsInteriorSideEntrance = true;
						TypeData.StringToLoadTypeName = "HoleOverflowInterUp";
					break;
					// Every member not listed as Up, including HoleOverflowInterDown and
					// Hole3OverflowInterDown, reaches this default and shares the down name. None
					// of them is marked as an interior-side exit.
					case GameEntityType.Hole4OverflowInterDown:
					case GameEntityType.Hole2OverflowInterDown:
					default:
						TypeData.StringToLoadTypeName = "HoleOverflowInterDown";
					break;
				}
			break;
			//the different color / style of the holes & vents, like "VentBlack OverflowDown"
			case GameEntityType.HoleOverflowDown:
			case GameEntityType.HoleOverflowUp:
			case GameEntityType.Hole2OverflowDown:
			case GameEntityType.Hole2OverflowUp:
			case GameEntityType.Hole3OverflowDown:
			case GameEntityType.Hole3OverflowUp:
			case GameEntityType.Hole4OverflowDown:
			case GameEntityType.Hole4OverflowUp:
			case GameEntityType.VentBlackOverflowDown:
			case GameEntityType.VentBlackOverflowUp:
			case GameEntityType.VentBlueOverflowDown:
			case GameEntityType.VentBlueOverflowUp:
			case GameEntityType.VentBlue2OverflowDown:
			case GameEntityType.VentBlue2OverflowUp:
			case GameEntityType.VentBrownOverflowDown:
			case GameEntityType.VentBrownOverflowUp:
			case GameEntityType.VentFadedBrownOverflowDown:
			case GameEntityType.VentFadedBrownOverflowUp:
			case GameEntityType.VentGrayOverflowDown:
			case GameEntityType.VentGrayOverflowUp:
			case GameEntityType.VentGreenOverflowDown:
			case GameEntityType.VentGreenOverflowUp:
			case GameEntityType.VentLightGrayOverflowDown:
			case GameEntityType.VentLightGrayOverflowUp:
			case GameEntityType.VentShinyOverflowDown:
			case GameEntityType.VentShinyOverflowUp:
			case GameEntityType.VentVeryWhiteOverflowDown:
			case GameEntityType.VentVeryWhiteOverflowUp:
			case GameEntityType.VentWhiteOverflowDown:
			case GameEntityType.VentWhiteOverflowUp:
				// Overflow holes and vents link within a dungeon, seed anywhere, and collide with
				// empty tiles, acid water, lava and all layers.
				this.EntranceAbilityType = AbilityType.EnterLinkedChunkViaOpenPassage;
				this.DoorType = DoorType.IntraDungeon;
				TypeData.CountsAsBlockedOnMinimapIfNotCanBeDestroyed = false;
			    TypeData.CountsAsLightShadingOnMinimap = true;
				TypeData.CollisionProfile.IsImmuneToNonSpellActorsForCollisions = true;
				TypeData.CollisionProfile.IsImmuneToSpellActorsForCollisions = true;
				TypeData.CollisionProfile.SeedingType = EntitySeedingType.AbsolutelyAnywhere;
				TypeData.SkipsWithWorldFirstCollisionsWithTileBehaviors = true;
				TypeData.CollisionProfile.CollidesWithCompletelyEmptyTiles = true;
				TypeData.CollisionProfile.CollidesWithAcidWater = true;
				TypeData.CollisionProfile.CollidesWithLava = true;
				TypeData.CollisionProfile.CollidesWithAllLayers = true;
				switch ( TypeData.Type ) {
					//up types are interior entrances
					case GameEntityType.HoleOverflowUp:
					case GameEntityType.Hole2OverflowUp:
					case GameEntityType.Hole3OverflowUp:
					case GameEntityType.Hole4OverflowUp:
					case GameEntityType.VentBlackOverflowUp:
					case GameEntityType.VentBlueOverflowUp:
					case GameEntityType.VentBlue2OverflowUp:
					case GameEntityType.VentBrownOverflowUp:
					case GameEntityType.VentFadedBrownOverflowUp:
					case GameEntityType.VentGrayOverflowUp:
					case GameEntityType.VentGreenOverflowUp:
					case GameEntityType.VentLightGrayOverflowUp:
					case GameEntityType.VentShinyOverflowUp:
					case GameEntityType.VentVeryWhiteOverflowUp:
					case GameEntityType.VentWhiteOverflowUp:
						this.IsInteriorSideEntrance = true;
					break;
					//down types are interior exits
					default:
						this.IsInteriorSideExit = true;
					break;
				}
				switch ( TypeData.Type ) {
					case GameEntityType.HoleOverflowDown:
					case GameEntityType.HoleOverflowUp:
					case GameEntityType.Hole2OverflowDown:
					case GameEntityType.Hole2OverflowUp:
					case GameEntityType.Hole3OverflowDown:
					case GameEntityType.Hole3OverflowUp:
					case GameEntityType.Hole4OverflowDown:
					case GameEntityType.Hole4OverflowUp:
						// This reads IsInteriorSideEntrance, so it relies on the switch just above
						// having set it. Swapping the two switches would give every type the down
						// name.
						if ( this.IsInteriorSideEntrance )
							TypeData.StringToLoadTypeName = "HoleOverflowUp";
						else
							TypeData.StringToLoadTypeName = "HoleOverflowDown";
						// For example, Hole2OverflowDown becomes Hole2Down after removing
						// Overflow, then Hole2, giving Passages/Holes/Hole2. VentBlue2OverflowUp
						// gives Passages/Vents/VentBlue2.
						Path = "Passages/Holes/" + TypeData.Type.ToString().Replace( "Overflow", "" ).Replace( "Up", "" ).Replace( "Down", "" );
					break;
					default:
						if ( this.IsInteriorSideEntrance )
							TypeData.StringToLoadTypeName = "VentOverflowUp";
						else
							TypeData.StringToLoadTypeName = "VentOverflowDown";
						Path = "Passages/Vents/" + TypeData.Type.ToString().Replace( "Overflow", "" ).Replace( "Up", "" ).Replace( "Down", "" );
					break;
				}
				AnimatorDict = AnimatorDict.d256;
			break;
			case GameEntityType.HoleFrom:
			case GameEntityType.HoleTo:
			case GameEntityType.Hole2From:
			case GameEntityType.Hole2To:
			case GameEntityType.Hole3From:
			case GameEntityType.Hole3To:
			case GameEntityType.Hole4From:
			case GameEntityType.Hole4To:
			case GameEntityType.VentBlackFrom:
			case GameEntityType.VentBlackTo:
			case GameEntityType.VentBlueFrom:
			case GameEntityType.VentBlueTo:
			case GameEntityType.VentBlue2From:
			case GameEntityType.VentBlue2To:
			case GameEntityType.VentBrownFrom:
			case GameEntityType.VentBrownTo:
			case GameEntityType.VentFadedBrownFrom:
			case GameEntityType.VentFadedBrownTo:
			case GameEntityType.VentGrayFrom:
			case GameEntityType.VentGrayTo:
			case GameEntityType.VentGreenFrom:
			case GameEntityType.VentGreenTo:
			case GameEntityType.VentLightGrayFrom:
			case GameEntityType.VentLightGrayTo:
			case GameEntityType.VentShinyFrom:
			case GameEntityType.VentShinyTo:
			case GameEntityType.VentVeryWhiteFrom:
			case GameEntityType.VentVeryWhiteTo:
			case GameEntityType.VentWhiteFrom:
			case GameEntityType.VentWhiteTo:
			case GameEntityType.Hole:
			case GameEntityType.Hole2:
				// From/To holes and vents, plus Hole and Hole2, are side links. They seed anywhere
				// and collide with acid and lava, but unlike the overflow group they do not
				// collide with empty tiles or all layers.
				this.EntranceAbilityType = AbilityType.EnterLinkedChunkViaOpenPassage;
				this.DoorType = DoorType.SideLink;
				TypeData.CountsAsBlockedOnMinimapIfNotCanBeDestroyed = false;
			    TypeData.CountsAsLightShadingOnMinimap = true;
				TypeData.CollisionProfile.IsImmuneToNonSpellActorsForCollisions = true;
				TypeData.CollisionProfile.IsImmuneToSpellActorsForCollisions = true;
				TypeData.CollisionProfile.SeedingType = EntitySeedingType.AbsolutelyAnywhere;
				TypeData.SkipsWithWorldFirstCollisionsWithTileBehaviors = true;
				TypeData.CollisionProfile.CollidesWithAcidWater = true;
				TypeData.CollisionProfile.CollidesWithLava = true;
				switch ( TypeData.Type ) {
					case GameEntityType.HoleFrom:
					case GameEntityType.HoleTo:
					case GameEntityType.Hole2From:
					case GameEntityType.Hole2To:
					case GameEntityType.Hole3From:
					case GameEntityType.Hole3To:
					case GameEntityType.Hole4From:
					case GameEntityType.Hole4To:
					case GameEntityType.Hole:
					case GameEntityType.Hole2:
						TypeData.StringToLoadTypeName = "HoleSideLink";
						// HoleTo loses nothing to the From removal, then loses To, giving
						// Passages/Holes/Hole. VentGreenFrom gives Passages/Vents/VentGreen.
						Path = "Passages/Holes/" + TypeData.Type.ToString().Replace( "From", "" ).Replace( "To", "" );
					break;
					default:
						TypeData.StringToLoadTypeName = "VentSideLink";
						Path = "Passages/Vents/" + TypeData.Type.ToString().Replace( "From", "" ).Replace( "To", "" );
					break;
				}
				AnimatorDict = AnimatorDict.d256;
				// To variants are interior-side entrances. Every other member, including Hole and
				// Hole2, is marked as an exit.
				switch ( TypeData.Type ) {
					//up types are interior entrances
					case GameEntityType.HoleTo:
					case GameEntityType.Hole2To:
					case GameEntityType.Hole3To:
					case GameEntityType.Hole4To:
					case GameEntityType.VentBlackTo:
					case GameEntityType.VentBlueTo:
					case GameEntityType.VentBlue2To:
					case GameEntityType.VentBrownTo:
					case GameEntityType.VentFadedBrownTo:
					case GameEntityType.VentGrayTo:
					case GameEntityType.VentGreenTo:
					case GameEntityType.VentLightGrayTo:
					case GameEntityType.VentShinyTo:
					case GameEntityType.VentVeryWhiteTo:
					case GameEntityType.VentWhiteTo:
						this.IsInteriorSideEntrance = true;
					break;
					//down types are interior exits
					default:
						this.IsInteriorSideExit = true;
					break;
				}
			break;
			case GameEntityType.DoorInteriorBossDown:
			case GameEntityType.DoorInteriorBossUp:
			case GameEntityType.DoorInteriorBoss2Down:
			case GameEntityType.DoorInteriorBoss2Up:
			case GameEntityType.DoorInteriorBoss3Down:
			case GameEntityType.DoorInteriorBoss3Up:
			case GameEntityType.DoorInteriorBoss4Down:
			case GameEntityType.DoorInteriorBoss4Up:
			case GameEntityType.DoorInteriorBoss5Down:
			case GameEntityType.DoorInteriorBoss5Up:
			case GameEntityType.DoorInteriorBoss6Down:
			case GameEntityType.DoorInteriorBoss6Up:
			case GameEntityType.DoorInteriorMetalDown:
			case GameEntityType.DoorInteriorMetalUp:
			case GameEntityType.DoorInteriorMetal2Down:
			case GameEntityType.DoorInteriorMetal2Up:
			case GameEntityType.DoorInteriorMetal3Down:
			case GameEntityType.DoorInteriorMetal3Up:
			case GameEntityType.DoorInteriorMetal4Down:
			case GameEntityType.DoorInteriorMetal4Up:
			case GameEntityType.DoorInteriorMetal5Down:
			case GameEntityType.DoorInteriorMetal5Up:
			case GameEntityType.DoorInteriorMetal6Down:
			case GameEntityType.DoorInteriorMetal6Up:
			case GameEntityType.DoorInteriorMetal7Down:
			case GameEntityType.DoorInteriorMetal7Up:
			case GameEntityType.DoorInteriorMetal8Down:
			case GameEntityType.DoorInteriorMetal8Up:
			case GameEntityType.DoorInteriorMetal9Down:
			case GameEntityType.DoorInteriorMetal9Up:
			case GameEntityType.DoorInteriorMetal10Down:
			case GameEntityType.DoorInteriorMetal10Up:
			case GameEntityType.DoorInteriorWhiteDown:
			case GameEntityType.DoorInteriorWhiteUp:
			case GameEntityType.DoorInteriorWhite2Down:
			case GameEntityType.DoorInteriorWhite2Up:
			case GameEntityType.DoorInteriorWhite3Down:
			case GameEntityType.DoorInteriorWhite3Up:
			case GameEntityType.DoorInteriorWoodDown:
			case GameEntityType.DoorInteriorWoodUp:
			case GameEntityType.DoorInteriorWood2Down:
			case GameEntityType.DoorInteriorWood2Up:
			case GameEntityType.DoorInteriorWood3Down:
			case GameEntityType.DoorInteriorWood3Up:
			case GameEntityType.DoorInteriorWood4Down:
			case GameEntityType.DoorInteriorWood4Up:
			case GameEntityType.DoorInteriorWood5Down:
			case GameEntityType.DoorInteriorWood5Up:
			case GameEntityType.DoorInteriorWood6Down:
			case GameEntityType.DoorInteriorWood6Up:
			case GameEntityType.DoorInteriorWood7Down:
			case GameEntityType.DoorInteriorWood7Up:
			case GameEntityType.DoorInteriorWood8Down:
			case GameEntityType.DoorInteriorWood8Up:
			case GameEntityType.DoorInteriorWood9Down:
			case GameEntityType.DoorInteriorWood9Up:
			case GameEntityType.DoorInteriorBossToExterior:
			case GameEntityType.DoorInteriorBoss2ToExterior:
			case GameEntityType.DoorInteriorBoss3ToExterior:
			case GameEntityType.DoorInteriorBoss4ToExterior:
			case GameEntityType.DoorInteriorBoss5ToExterior:
			case GameEntityType.DoorInteriorBoss6ToExterior:
			case GameEntityType.DoorInteriorMetalToExterior:
			case GameEntityType.DoorInteriorMetal2ToExterior:
			case GameEntityType.DoorInteriorMetal3ToExterior:
			case GameEntityType.DoorInteriorMetal4ToExterior:
			case GameEntityType.DoorInteriorMetal5ToExterior:
			case GameEntityType.DoorInteriorMetal6ToExterior:
			case GameEntityType.DoorInteriorMetal7ToExterior:
			case GameEntityType.DoorInteriorMetal8ToExterior:
			case GameEntityType.DoorInteriorMetal9ToExterior:
			case GameEntityType.DoorInteriorMetal10ToExterior:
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
			case GameEntityType.SingleLeverDoor:
			case GameEntityType.DoubleLeverDoor:
			case GameEntityType.TripleLeverDoor:
			case GameEntityType.QuadLeverDoor:
			case GameEntityType.RedKeyDoor:
			case GameEntityType.OrangeKeyDoor:
			case GameEntityType.YellowKeyDoor:
			case GameEntityType.GreenKeyDoor:
			case GameEntityType.PurpleKeyDoor:
				// Interior, lever and key doors keep the default EnterLinkedChunkThroughDoor
				// ability, because this branch never assigns EntranceAbilityType. They draw an
				// entrance icon chosen from the node type.
				this.DoorType = DoorType.IntraDungeon;
				TypeData.CountsAsBlockedOnMinimapIfNotCanBeDestroyed = false;
			    TypeData.CountsAsLightShadingOnMinimap = true;
				TypeData.CollisionProfile.IsImmuneToNonSpellActorsForCollisions = true;
				TypeData.CollisionProfile.IsImmuneToSpellActorsForCollisions = true;
				TypeData.SkipsWithWorldFirstCollisionsWithTileBehaviors = true;
				this.ShouldDrawEntranceIconBasedOnNodeType = true;
				TypeData.SkipsAllCollisionsFromSelf = true;
				// The strip calls turn DoorInteriorMetal3Up into DoorInteriorMetal3 and
				// DoorInteriorWood2ToExterior into DoorInteriorWood2. Lever and key door names
				// pass through unchanged.
				Path = TypeData.Type.ToString().Replace( "Down", "" ).Replace( "Up", "" ).Replace( "ToExterior", "" );
				// The destroyed image is loaded while Path still holds only the bare name. The
				// next line adds the Passages/Doors prefix, so the two lines must stay in this
				// order.
				this.DestroyedDoorImage = Game.Instance.LoadImage( "Passages/Doors/Destroyed/" + Path, 128, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
				Path = "Passages/Doors/" + Path;
				AnimatorDict = AnimatorDict.d128;
				switch ( TypeData.Type ) {
					case GameEntityType.DoorInteriorBossUp:
					case GameEntityType.DoorInteriorBoss2Up:
					case GameEntityType.DoorInteriorBoss3Up:
					case GameEntityType.DoorInteriorBoss4Up:
					case GameEntityType.DoorInteriorBoss5Up:
					case GameEntityType.DoorInteriorBoss6Up:
					case GameEntityType.DoorInteriorMetalUp:
					case GameEntityType.DoorInteriorMetal2Up:
					case GameEntityType.DoorInteriorMetal3Up:
					case GameEntityType.DoorInteriorMetal4Up:
					case GameEntityType.DoorInteriorMetal5Up:
					case GameEntityType.DoorInteriorMetal6Up:
					case GameEntityType.DoorInteriorMetal7Up:
					case GameEntityType.DoorInteriorMetal8Up:
					case GameEntityType.DoorInteriorMetal9Up:
					case GameEntityType.DoorInteriorMetal10Up:
					case GameEntityType.DoorInteriorWhiteUp:
					case GameEntityType.DoorInteriorWhite2Up:
					case GameEntityType.DoorInteriorWhite3Up:
					case GameEntityType.DoorInteriorWoodUp:
					case GameEntityType.DoorInteriorWood2Up:
					case GameEntityType.DoorInteriorWood3Up:
					case GameEntityType.DoorInteriorWood4Up:
					case GameEntityType.DoorInteriorWood5Up:
					case GameEntityType.DoorInteriorWood6Up:
					case GameEntityType.DoorInteriorWood7Up:
					case GameEntityType.DoorInteriorWood8Up:
					case GameEntityType.DoorInteriorWood9Up:
						this.IsInteriorSideEntrance = true;
						TypeData.StringToLoadTypeName = "DoorInteriorUp";
					break;
					case GameEntityType.DoorInteriorBossToExterior:
					case GameEntityType.DoorInteriorBoss2ToExterior:
					case GameEntityType.DoorInteriorBoss3ToExterior:
					case GameEntityType.DoorInteriorBoss4ToExterior:
					case GameEntityType.DoorInteriorBoss5ToExterior:
					case GameEntityType.DoorInteriorBoss6ToExterior:
					case GameEntityType.DoorInteriorMetalToExterior:
					case GameEntityType.DoorInteriorMetal2ToExterior:
					case GameEntityType.DoorInteriorMetal3ToExterior:
					case GameEntityType.DoorInteriorMetal4ToExterior:
					case GameEntityType.DoorInteriorMetal5ToExterior:
					case GameEntityType.DoorInteriorMetal6ToExterior:
					case GameEntityType.DoorInteriorMetal7ToExterior:
					case GameEntityType.DoorInteriorMetal8ToExterior:
					case GameEntityType.DoorInteriorMetal9ToExterior:
					case GameEntityType.DoorInteriorMetal10ToExterior:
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
						// ToExterior doors override the branch defaults. They link dungeons, count
						// as interior-side entrances, and always draw the ExitDungeon icon instead
						// of a node-type icon.
						this.DoorType = DoorType.InterDungeon;
						this.IsInteriorSideEntrance = true;
						this.ShouldDrawEntranceIconBasedOnNodeType = false;
						this.EntranceIconToAlwaysDraw = Game.Instance.LoadImage( "Passages/DoorIcons/ExitDungeon", 64, CompressionType.None, TextureWrapMode.Clamp, true );
						TypeData.StringToLoadTypeName = "DoorToOutside";
					break;
					default:
						TypeData.StringToLoadTypeName = "DoorInteriorDown";
					break;
				}
			break;
			// The empty Path means no image is loaded, so Animators stays null. The post-switch
			// extents then come out as 0.
			case GameEntityType.DoorInteriorWarpGateToExterior:
				this.DoorType = DoorType.InterDungeon;
				TypeData.CountsAsBlockedOnMinimapIfNotCanBeDestroyed = false;
			    TypeData.CountsAsLightShadingOnMinimap = true;
				TypeData.CollisionProfile.IsImmuneToNonSpellActorsForCollisions = true;
				TypeData.CollisionProfile.IsImmuneToSpellActorsForCollisions = true;
				TypeData.SkipsWithWorldFirstCollisionsWithTileBehaviors = true;
				this.ShouldDrawEntranceIconBasedOnNodeType = false;
				TypeData.SkipsAllCollisionsFromSelf = true;
				Path = "";
				AnimatorDict = AnimatorDict.d128;
				this.EntranceAbilityType = AbilityType.EnterLinkedChunkViaWarpGate;
				this.IsInteriorSideEntrance = true;
				TypeData.StringToLoadTypeName = "WarpGateToOutside";
				TypeData.AddNonSimEffectSpawningProfileListsFromParticlePattern( ParticlePattern.WarpGate );
			break;
			//mission entrance
			case GameEntityType.MissionEntranceBrokenGate:
			case GameEntityType.MissionEntranceBrokenDoor:
			case GameEntityType.SecretMissionEntrance:
			case GameEntityType.OneShotSecretMissionEntrance:
				this.EntranceAbilityType = AbilityType.EnterLinkedChunkViaOpenPassage;
				this.DoorType = DoorType.InterDungeon;
				this.IsDoorToMissionArea = true;
				TypeData.EntityDrawDepth = GameEntityDepth.NearBackground2;
				TypeData.StringToLoadTypeName = "MissionEntrancePortal";
				TypeData.CollisionProfile.CollidesWithTopSolidDuringWorldSeedingOnly = false;
				TypeData.CountsAsBlockedOnMinimapIfNotCanBeDestroyed = false;
			    TypeData.CountsAsLightShadingOnMinimap = true;
				TypeData.SkipsAllCollisionsFromSelf = true;
				TypeData.CollisionProfile.IsImmuneToNonSpellActorsForCollisions = true;
				TypeData.CollisionProfile.IsImmuneToSpellActorsForCollisions = true;
				TypeData.CollisionProfile.SeedingType = EntitySeedingType.InteractiveEntitySurfaceSeedSpotOnly;
				TypeData.SkipsWithWorldFirstCollisionsWithTileBehaviors = true;
				switch ( TypeData.Type ) {
					case GameEntityType.MissionEntranceBrokenGate:
						Path = "Buildings/Underground/BrokenGate";
						AnimatorDict = AnimatorDict.d256;
					break;
					case GameEntityType.MissionEntranceBrokenDoor:
						Path = "Buildings/Underground/BrokenDoor";
						AnimatorDict = AnimatorDict.d256;
					break;
					case GameEntityType.SecretMissionEntrance:
						Path = "Items/SecretMissionEntrance";
						AnimatorDict = AnimatorDict.d128;
						this.IsDoorToSecretMissionArea = true;
						TypeData.CollisionProfile.SeedingType = EntitySeedingType.InteractiveEntitySurfaceOrUndergroundSeedSpotOnly;
					break;
					case GameEntityType.OneShotSecretMissionEntrance:
						TypeData.StringToLoadTypeName = "OneShotMissionEntrancePortal";
						Path = "Items/SecretMissionEntrance";
						AnimatorDict = AnimatorDict.d128;
						this.IsDoorToSecretMissionArea = true;
						this.IsOneShotSecretMissionEntrance = true;
						TypeData.CollisionProfile.SeedingType = EntitySeedingType.InteractiveEntitySurfaceOrUndergroundSeedSpotOnly;
					break;
				}
			break;
			#endregion
			#region stationary workbenches
			// Workbench types stay in the switch under deprecated names. All of them are
			// indestructible and show a workbench blip, but only WorkbenchSpellgem gets a crafting
			// interface.
			case GameEntityType.DeprecatedDoNotRemove_WorkbenchMemoryArchive:
			case GameEntityType.DeprecatedDoNotRemove_WorkbenchOutfitter:
			case GameEntityType.DeprecatedDoNotRemove_WorkbenchCrestsmith:
			case GameEntityType.DeprecatedDoNotRemove_WorkbenchDisenchant:
			case GameEntityType.DeprecatedDoNotRemove_WorkbenchEnchant:
			case GameEntityType.DeprecatedDoNotRemove_WorkbenchScrollmaker:
			case GameEntityType.DeprecatedDoNotRemove_WorkbenchSocketing:
			case GameEntityType.WorkbenchSpellgem:
			case GameEntityType.DeprecatedDoNotRemove_WorkbenchSpellshaping:
				Path = "Objects/Workbenches/" + TypeData.Type;
				AnimatorDict = AnimatorDict.d256;
				TypeData.MustBeVisibleToPlayer = true;
				TypeData.CanBeDestroyed = false;
				TypeData.CollisionProfile.IsImmuneToNonSpellActorsForCollisionsExceptDuringWithWorld = true;
				TypeData.CollisionProfile.IsImmuneToSpellActorsForCollisions = true;
				TypeData.SetBaseCollisionWithWorldOffset(0);
				TypeData.ShowMinimapBlip = true;
				TypeData.MinimapBlipColor = ChunkNonGUIHUD.WorkbenchColor;
				TypeData.EntityCollisionDepth = GameEntityDepth.DeepBackground1;
				TypeData.EntityDrawDepth = GameEntityDepth.NearBackground2;
				switch ( TypeData.Type ) {
					case GameEntityType.WorkbenchSpellgem:
						TypeData.PlayerInteractionInterfaceType = PlayerInteractionInterfaceType.CraftingInterface_Spellgem;
					break;
				}
			break;
			#endregion
			#region covered bridge
			case GameEntityType.CoveredBridge:
				Path = "Buildings/Settlement/" + TypeData.Type;
				AnimatorDict = AnimatorDict.d512;
				Compression = CompressionType.None;
				TypeData.EntityDrawDepth = GameEntityDepth.NearBackground2;
				// CoveredBridge still gets an image path and size, but it is flagged not to render
				// or interact at all.
				TypeData.DoNotRenderOrInteractAtAll = true;
			break;
			#endregion
			#region difficulty shrine
			case GameEntityType.DifficultyShrine:
				Path = "Buildings/Settlement/" + TypeData.Type;
				AnimatorDict = AnimatorDict.d128;
				Compression = CompressionType.None;
				TypeData.EntityDrawDepth = GameEntityDepth.NearBackground2;
				TypeData.PlayerInteractionInterfaceType = PlayerInteractionInterfaceType.ChangeDifficultyInterface;
			break;
			#endregion
			#region wind shelter
			case GameEntityType.PotentialWindShelterSite:
				Path			= "Buildings/Settlement/" + TypeData.Type;
				AnimatorDict	= AnimatorDict.d1024;
				Compression		= CompressionType.None;
				TypeData.EntityDrawDepth = GameEntityDepth.NearBackground2;
				// The site names WindShelter as the building that can be placed on it.
				TypeData.CanReceivePlaceableBuilding = GameEntityType.WindShelter;
			break;
			case GameEntityType.WindShelter:
				Path			= "Buildings/Settlement/" + TypeData.Type;
				AnimatorDict	= AnimatorDict.d1024;
				Compression		= CompressionType.None;
				TypeData.EntityDrawDepth = GameEntityDepth.NearBackground2;
				TypeData.SubExtraPieces = new GameEntityType[1] { GameEntityType.WindShelterTurbine };
				// The shelter exits to a world-map chunk and names WindShelterTurbine as its extra
				// piece.
				this.DoorType = DoorType.WorldMapExit;
				TypeData.SkipsAllCollisionsWhenCreatedOnly = true;
				this.EntranceAbilityType = AbilityType.ExitToWorldMapChunk;
			break;
			case GameEntityType.WindShelterTurbine:
				TypeData.IsExtraPiece = true;
				TypeData.RotationAnchorType = AnchorLocation.Center;
				TypeData.SetBaseViewportCullingDistance( 1024 );
				TypeData.CollisionProfile.IsImmuneToAllCollisions = true;
				TypeData.SkipsAllCollisionsFromSelf = true;
				TypeData.EntityDrawDepth = GameEntityDepth.NearBackground3;
				Path = "Buildings/Settlement/" + TypeData.Type;
				AnimatorDict = AnimatorDict.d1024;
				TypeData.IntermittentSoundEffects = new string[4] { "WindmillCreak1", "WindmillCreak2", "WindmillCreak3", "WindmillCreak4" };
				TypeData.MinTimeBetweenIntermittentSoundEffects = 3f;
				TypeData.MaxTimeBetweenIntermittentSoundEffects = 6.1f;
				TypeData.MaxAdditionalRandomRotationDegrees = 359.9f;
				TypeData.RotateThroughMaxInsteadOfReversing = true;
				// This turbine spins at 90 to 91, far faster than the windmill turbine's 10 to 20,
				// and draws at NearBackground3.
				TypeData.MinRandomRotationSpeed = 90;
				TypeData.MaxRandomRotationSpeed = 91;
			break;
			#endregion
			#region single tile blocker
			// Blockers and backgrounds set size 128 but no Path, so no image loads and sizeSquared
			// stays 0. If BaseCollisionWithActorHeight is still 0, the post-switch default gives
			// them zero extents.
			case GameEntityType.InvisibleSingleTileNearBackground2Blocker:
			case GameEntityType.Background:
			case GameEntityType.BackgroundBlocker:
			case GameEntityType.PlanetTile:
			case GameEntityType.InvisibleWall:
			case GameEntityType.InvisibleSquishWall:
				TypeData.EntityCollisionDepth = GameEntityDepth.DeepBackground1;
				AnimatorDict = AnimatorDict.d128;
				TypeData.IsVisibleToPauseMenuHover = false;
			break;
			#endregion
			#region npc placement
			case GameEntityType.InvisibleNPCSeedSpot:
			case GameEntityType.InitialSpawnPoint:
			case GameEntityType.DeploymentSpawnPoint:
			case GameEntityType.SecretSpot:
			case GameEntityType.TriangleSpot:
				// Marker spots likewise set a size without a Path. They are hidden from pause-menu
				// hover, skip collisions during creation and seed anywhere.
				AnimatorDict = AnimatorDict.d32;
				TypeData.IsVisibleToPauseMenuHover = false;
				TypeData.SkipsAllCollisionsWhenCreatedOnly = true;
				TypeData.CollisionProfile.SeedingType = EntitySeedingType.AbsolutelyAnywhere;
			break;
			#endregion
			#region switches
			case GameEntityType.Switch:
			case GameEntityType.SwitchActivated:
			case GameEntityType.DungeonKeyLargeGem:
			case GameEntityType.DungeonKeySmallGem:
			case GameEntityType.PlayerHouseKey:
			case GameEntityType.DungeonKeyMedallion:
				Path = "Items/" + TypeData.Type;
				AnimatorDict = AnimatorDict.d32;
				Compression = CompressionType.None;
				TypeData.EntityCollisionDepth = GameEntityDepth.DeepBackground1;
				TypeData.EntityDrawDepth = GameEntityDepth.NearBackground2;
				TypeData.SkipsAllCollisionsWhenCreatedOnly = true;
				switch ( TypeData.Type ) {
					case GameEntityType.Switch:
						TypeData.CountsAsSwitchForSwitchRoom = true;
						// Pulling a Switch turns it into SwitchActivated through
						// UnlockEntityFromPlayerInteraction. The switch room counts only the
						// unactivated type.
						TypeData.TransformsIntoUponPlayerInteraction = GameEntityType.SwitchActivated;
						TypeData.MessageToShowAboutTransformationUponPlayerInteraction = "PressConfirmToPullTheLever";
						TypeData.AbilityTypeToUseWhenTransforming = AbilityType.UnlockEntityFromPlayerInteraction;
						TypeData.ShowMinimapBlip = true;
						TypeData.ShowHalfSizeMinimapBlip = true;
						TypeData.MinimapBlipColor = ChunkNonGUIHUD.WorkbenchColor;
					break;
				}
			break;
			#endregion
			#region mission fast travel
			case GameEntityType.MissionExit:
			case GameEntityType.MissionVictoryExitActivated:
			case GameEntityType.MissionVictoryExitUnactivated:
			case GameEntityType.BasicExit:
			case GameEntityType.BasicExitNonActing:
				Path = "Items/" + TypeData.Type;
				AnimatorDict = AnimatorDict.d128;
				Compression = CompressionType.None;
				TypeData.EntityCollisionDepth = GameEntityDepth.DeepBackground1;
				TypeData.EntityDrawDepth = GameEntityDepth.NearBackground2;
				TypeData.SkipsAllCollisionsWhenCreatedOnly = true;
				switch ( TypeData.Type ) {
					case GameEntityType.MissionExit:
					case GameEntityType.MissionVictoryExitActivated:
						TypeData.PlayerInteractionInterfaceType = PlayerInteractionInterfaceType.MissionExit;
						this.IsMissionExit = true;
					break;
					case GameEntityType.MissionVictoryExitUnactivated:
						TypeData.CountsAsSwitchForSwitchRoom = true;
						// The unactivated victory exit turns into MissionVictoryExitActivated,
						// which the earlier case gives the MissionExit interface and flag.
						TypeData.TransformsIntoUponPlayerInteraction = GameEntityType.MissionVictoryExitActivated;
						TypeData.MessageToShowAboutTransformationUponPlayerInteraction = "PressConfirmToWinTheMission";
						TypeData.AbilityTypeToUseWhenTransforming = AbilityType.UnlockEntityFromPlayerInteraction;
					break;
				}
				TypeData.CollisionProfile.CollidesWithAcidWater = true;
				TypeData.CollisionProfile.CollidesWithLava = true;
				TypeData.ShowMinimapBlip = true;
				TypeData.ShowHalfSizeMinimapBlip = true;
				TypeData.MinimapBlipColor = ChunkNonGUIHUD.WorkbenchColor;
			break;
			case GameEntityType.MissionExplanationSign:
				Path = "Items/" + TypeData.Type;
				AnimatorDict = AnimatorDict.d128;
				Compression = CompressionType.None;
				TypeData.EntityCollisionDepth = GameEntityDepth.DeepBackground1;
				TypeData.EntityDrawDepth = GameEntityDepth.NearBackground2;
				TypeData.SkipsAllCollisionsWhenCreatedOnly = true;
				TypeData.CollisionProfile.CollidesWithAcidWater = true;
				TypeData.CollisionProfile.CollidesWithLava = true;
				DoesNotRenderAtAllIfNoAvailableMissionInRegion = true;
				TypeData.PlayerInteractionInterfaceType = PlayerInteractionInterfaceType.ViewMissionDetails;
			break;
			#endregion
			#region warp gate
			case GameEntityType.WarpGateNoWater:
			case GameEntityType.WarpGateWaterOrNon:
			case GameEntityType.WarpGateWaterOnly:
				// Warp gates load no image from Path. SetInteriorFloorplanScript gives them a
				// WarpGateInterior layout and sets acid and lava collision.
				Path = "";
				AnimatorDict = AnimatorDict.d512;
				Compression = CompressionType.None;
				TypeData.EntityCollisionDepth = GameEntityDepth.DeepBackground1;
				TypeData.EntityDrawDepth = GameEntityDepth.NearBackground2;
				TypeData.SkipsAllCollisionsWhenCreatedOnly = true;
				this.SetInteriorFloorplanScript( TypeData, "WarpGateInterior" );
				// The order matters. The floorplan call turned acid collision on, this line turns
				// it off, and WarpGateNoWater alone turns it back on. WarpGateWaterOnly also
				// replaces the floorplan seeding with AbsolutelyAnywhere.
				TypeData.CollisionProfile.CollidesWithAcidWater = false;
				switch ( TypeData.Type ) {
					case GameEntityType.WarpGateNoWater:
						TypeData.CollisionProfile.CollidesWithAcidWater = true;
					break;
					case GameEntityType.WarpGateWaterOnly:
						TypeData.CollisionProfile.CollidesWithNonAcidWater = true;
						TypeData.CollisionProfile.SeedingType = EntitySeedingType.AbsolutelyAnywhere;
					break;
				}
				this.EntranceAbilityType = AbilityType.EnterLinkedChunkViaWarpGate;
				TypeData.CollisionProfile.CollidesWithLava = true;
				TypeData.ShowMinimapBlip = true;
				TypeData.ShowHalfSizeMinimapBlip = true;
				TypeData.MinimapBlipColor = ChunkNonGUIHUD.WorkbenchColor;
				TypeData.AddNonSimEffectSpawningProfileListsFromParticlePattern( ParticlePattern.WarpGate );
			break;
			#endregion
			#region interior fast travel exit
			case GameEntityType.InteriorFastTravelExit:
				Path = "Items/MissionExit";
				AnimatorDict = AnimatorDict.d128;
				Compression = CompressionType.None;
				TypeData.EntityDrawDepth = GameEntityDepth.NearBackground2;
				TypeData.SkipsAllCollisionsWhenCreatedOnly = true;
				TypeData.PlayerInteractionInterfaceType = PlayerInteractionInterfaceType.InteriorFastTravelExit;
				TypeData.CollisionProfile.CollidesWithAcidWater = true;
				TypeData.CollisionProfile.CollidesWithLava = true;
				TypeData.ShowMinimapBlip = true;
				TypeData.ShowHalfSizeMinimapBlip = true;
				TypeData.MinimapBlipColor = ChunkNonGUIHUD.WorkbenchColor;
			break;
			#endregion
			default:
				// An unknown type fails an assertion and returns. The image loading and default
				// extents below never run, so Animators stays null.
				ZenmevelDebugging.ProcessAssertionFailure( "GameEntityTypeStaticObjectSubData.ctor: no switch case defined for GameEntityType '" + TypeData.Type.ToString() + "'!" );
				return;
		}
		// Stays 0 whenever the image block is skipped, which makes the default collision extents
		// below 0.
		int sizeSquared = 0;
		// Both an image path and a size are needed. Types with an empty Path, such as warp gates
		// and markers, skip everything up to the extents step.
		if (Path != "" && AnimatorDict != AnimatorDict.None) {
			//first load the main image
			bool isSimpleAnimatorDict = false;
			int AnimationNumPerRow = 0;
			// This maps each size to a square pixel size and to single or multi-piece loading.
			// d256, for example, gives 256 and loads a single image.
			switch (AnimatorDict) {
				case AnimatorDict.d32:
					isSimpleAnimatorDict = true;
					sizeSquared = 32;
				break;
                case AnimatorDict.d64:
					isSimpleAnimatorDict = true;
					sizeSquared = 64;
				break;
                case AnimatorDict.d128:
					isSimpleAnimatorDict = true;
					sizeSquared = 128;
				break;
                case AnimatorDict.d256:
					isSimpleAnimatorDict = true;
					sizeSquared = 256;
				break;
                case AnimatorDict.d512:
					isSimpleAnimatorDict = true;
					sizeSquared = 512;
				break;
                case AnimatorDict.d1024:
					isSimpleAnimatorDict = true;
					sizeSquared = 1024;
				break;
				// Here the piece size is 2048 with two per row, unlike the 1PerRow sizes, which
				// keep the number in their name.
				case AnimatorDict.d1024_2PerRow:
					sizeSquared = 2048;
					AnimationNumPerRow = 2;
				break;
				case AnimatorDict.d512_1PerRow:
					sizeSquared = 512;
					AnimationNumPerRow = 1;
				break;
				case AnimatorDict.d1024_1PerRow:
					sizeSquared = 1024;
					AnimationNumPerRow = 1;
				break;
				// A size with no mapping fails an assertion and returns before SelfDestructs is
				// adjusted or anything is loaded.
				default:
                ZenmevelDebugging.ProcessAssertionFailure( "Invalid AnimatorDict specified for " + TypeData.Type + " (" + this.AnimatorDict + ")!" );
                    return;
			}

			// A type seeded anywhere cannot also self-destruct off solid ground, so the flag is
			// cleared. This happens only for types that reach image loading.
			if ( TypeData.SelfDestructsIfNotStandingOnSolidGround && TypeData.CollisionProfile.SeedingType == EntitySeedingType.AbsolutelyAnywhere )
				TypeData.SelfDestructsIfNotStandingOnSolidGround = false;

			if ( isSimpleAnimatorDict ) {
				// Single-image sizes load one list at Path using the Compression chosen by the
				// branch, and create one animator with the same settings.
				Game.Instance.LoadImageListUsingNewNamingConvention( Path, 1, NumFrames, sizeSquared, false, Compression, TextureWrapMode.Clamp );
				this.Animators = new OtherAnimator[] { OtherAnimator.Create(Path,NumFrames,Compression,TextureWrapMode.Clamp,0,SpriteDict.None,false) };
			} else {
				//now load the extra pieces, if more than one
				if ( NumPerRow <= 1 ) {
					// A multi-piece size needs at least two pieces. With NumPerRow left at 1, the
					// assertion fires and Animators stays null.
					ZenmevelDebugging.ProcessAssertionFailure( "Only one animator specified for " + TypeData.Type + " with " + this.AnimatorDict + "!" );
					return;
				}
				int animationIndex = 0;
				int extraItemCountUsed = 0;
				this.Animators = new OtherAnimator[NumPerRow];
				// Pieces are numbered from 1, so the files must be named Path_1 through Path_N.
				// Each piece loads with CompressionType.None regardless of the branch's
				// Compression.
				for ( int i = 1; i <= NumPerRow; i++ ) {
					Game.Instance.LoadImageListUsingNewNamingConvention( Path + "_" + i, 1, NumFrames, sizeSquared, false, CompressionType.None, TextureWrapMode.Clamp );
					this.Animators[i-1] = OtherAnimator.Create(Path + "_" + i,NumFrames,CompressionType.None,TextureWrapMode.Clamp,0,SpriteDict.None,false);
					// The counter wraps every AnimationNumPerRow pieces. With two per row and four
					// pieces, sizeSquared is added on the first and third, giving 4096 at 2048
					// each.
					if ( extraItemCountUsed == 0 )
						animationIndex += sizeSquared;
					extraItemCountUsed++;
					if ( extraItemCountUsed >= AnimationNumPerRow )
						extraItemCountUsed = 0;
				}
			}
		}
			
		// Only types whose branch left the height at 0 get extents from the image size. For a d128
		// prop, the half-width is 64 and the height is also 64.
		if ( TypeData.BaseCollisionWithActorHeight == 0 ) {
			TypeData.BaseCollisionWithActorHalfWidth = sizeSquared >> 1;
			TypeData.BaseCollisionWithActorHeight = TypeData.BaseCollisionWithActorHalfWidth;
			if ( this.Animators != null && this.Animators.Length > 1 ) { //anything with multiple image components is likely bigger than the default blickmagnitude
				// Multi-piece culling uses the piece size times the piece count. The Pyramid gives
				// 2048 times 2, which is 4096, and that value replaces the culling distance only
				// when the north distance is below it.
				int viewportCullingDistance = sizeSquared * this.Animators.Length;
				if ( TypeData.ViewportCullingDistanceNorth < viewportCullingDistance )
					TypeData.SetBaseViewportCullingDistance( viewportCullingDistance );
			}
		}
	}

	/// <summary>
	/// This creates InteriorGen from dungeon generation data built for this entity type and the
	/// named layout script. It forces interactive surface-or-underground seeding and acid and lava
	/// collision, overriding values a branch set before the call. Branches can still override
	/// afterward, as warp gates do.
	/// </summary>
	private void SetInteriorFloorplanScript( GameEntityTypeData TypeData, string InteriorChunkScriptType ) {
		DungeonGenerationData DungGenData = ChunkScriptStep_DungeonGeneration.CreateDungeonGenerationDataFromGameEntityType( TypeData.Type );
		this.InteriorGen = new InteriorGenerationData( DungGenData, InteriorChunkScriptType );
		TypeData.CollisionProfile.SeedingType = EntitySeedingType.InteractiveEntitySurfaceOrUndergroundSeedSpotOnly;
		TypeData.CollisionProfile.CollidesWithAcidWater = true;
		TypeData.CollisionProfile.CollidesWithLava = true;
	}

	/// <summary>
	/// Returns null when the type has no interior generation data or the script produces no
	/// dungeon. Otherwise the new dungeon is tagged with its containing entity, cleaned up, added
	/// to the region's list and linked as a child of ParentDungeonNode, and the region is marked
	/// for saving. ParentDungeonNode and its Dungeon must be non-null.
	/// </summary>
	public DungeonMetadata CreateInteriorDungeon( long ContainingGameEntityID, GameEntityType ContainingEntityType, Region ParentRegion, DungeonNode ParentDungeonNode) {
		if ( this.InteriorGen == null || this.InteriorGen.DungeonGeneration == null )
			return null;
		// The cast to int keeps only the low 32 bits of the ID, so IDs that differ only above
		// those bits give the same seed.
		workingRandom.ReinitializeWithSeed( (int)ContainingGameEntityID );
		ChunkScriptStep_DungeonGeneration DungeonScript = new ChunkScriptStep_DungeonGeneration();
		DungeonScript.GenData = this.InteriorGen.DungeonGeneration;
		// The script runs using the generation style stored in the interior data. Its result is
		// read from CurrentDungeon, which may be null.
		DungeonScript.Execute( this.InteriorGen.DungeonGeneration.GenerationStyle );
		if ( DungeonScript.CurrentDungeon != null ) {
			DungeonScript.CurrentDungeon.ContainingGameEntityID = ContainingGameEntityID;
			DungeonScript.CurrentDungeon.BaseContainingEntityType = ContainingEntityType;
			// Cleanup runs after the ID and entity type are set and before the dungeon is added to
			// the region's list.
			DungeonScript.CurrentDungeon.CleanupAfterCreationOrDeserialization();
			ParentRegion.GetInteriorData().DungeonMetadatas.Add( DungeonScript.CurrentDungeon );
			// The child gets the same DungeonDepth as its parent, not one more. Its ID is also
			// recorded in the parent node's SubDungeonIDs.
			DungeonScript.CurrentDungeon.ParentDungeonID = ParentDungeonNode.Dungeon.DungeonID;
			DungeonScript.CurrentDungeon.DungeonDepth = ParentDungeonNode.Dungeon.DungeonDepth;
			ParentDungeonNode.SubDungeonIDs.Add( DungeonScript.CurrentDungeon.DungeonID );
			// Mission IDs are copied only when the parent's value is 0 or more, so a negative
			// parent value leaves the child's own value in place.
			if ( ParentDungeonNode.Dungeon.ParentMissionID >= 0 )
				DungeonScript.CurrentDungeon.ParentMissionID = ParentDungeonNode.Dungeon.ParentMissionID;
			if ( ParentDungeonNode.Dungeon.ParentMissionTypeID >= 0 )
				DungeonScript.CurrentDungeon.ParentMissionTypeID = ParentDungeonNode.Dungeon.ParentMissionTypeID;

			// The region is marked for saving only when a dungeon was created.
			ParentRegion.MarkInteriorAsNeedingToBeSavedToDisk();
			return DungeonScript.CurrentDungeon;
		}
		return null;
	}
	
	/// <summary>
	/// This is the base the doodad, underground-object and vein branches share: destructible, a
	/// dusty burst effect, and a culling distance of 1024. Branches call it before their own
	/// settings so that their own settings win.
	/// </summary>
	private void SetDefaultBehaviorDestructibleGeneralObject( GameEntityTypeData TypeData ) {
		TypeData.CanBeDestroyed = true;
		TypeData.AddNonSimEffectSpawningProfileListsFromParticlePattern( ParticlePattern.ObjectDustyExplosion );
		TypeData.SetBaseViewportCullingDistance( 1024 );
	}

	/// <summary>
	/// Creates the list on the first call and appends on every call, so the same entry added twice
	/// appears twice.
	/// </summary>
	private void AddResourceRequiredToBuild( BuildingResourceRequirementEntry BuildingResourceRequirementEntry ) {
		if ( this.ResourcesRequiredToBuild == null )
			this.ResourcesRequiredToBuild = new List<BuildingResourceRequirementEntry>();
		this.ResourcesRequiredToBuild.Add( BuildingResourceRequirementEntry );
	}
}
