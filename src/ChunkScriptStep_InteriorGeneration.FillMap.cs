/*
 * Builds the tile grid for one generated map from an InteriorGenerationStyle and a seed, then
 * hands the grid to the cleanup passes. It first reads exterior and underground mode from the
 * prefix of the style's enum name and resets every per-style tuning field to a default. One switch
 * then does one of four things: loads a text layout into RowsForMap, copies a grid carved by a
 * RoguelikeMapper, grows terrain in place with the Seed, BuildUp and DigWorm helpers, or loads a
 * tutorial layout. When RowsForMap is filled, its characters are turned into tiles after the
 * switch, and the tile chosen for each character depends on the exterior and underground flags.
 * All random choices come from one MersenneTwister made from RandomSeed, so a style and seed
 * rebuild the same map only while the order of draws stays the same.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class ChunkScriptStep_InteriorGeneration : ChunkScriptStep
{
	/// <summary>
	/// Every case creates Rand exactly once from RandomSeed before its first draw. The compiler
	/// needs that assignment on every path because Rand is read again after the switch for
	/// mirroring and both cleanups.
	/// </summary>
	public void FillMap(InteriorGenerationStyle InteriorStyle,int RandomSeed)
	{
		SetStatus ("");

		// The enum name drives both mode detection and, for Exterior and Underground styles, the
		// map size, so renaming a member changes how its map is built.
		string StyleString = InteriorStyle.ToString ();

		// The match is case-insensitive and culture-invariant and looks only at the leading word.
		// For example, ExteriorOcean_256_70 sets IsExterior and UndergroundClean_100_100 sets
		// IsUnderground.
		IsExterior = StyleString.StartsWith ("Exterior", System.StringComparison.InvariantCultureIgnoreCase);
		IsUnderground = StyleString.StartsWith ("Underground", System.StringComparison.InvariantCultureIgnoreCase);
		string[] DimensionsString;
		if ( IsExterior || IsUnderground )
		{//need to initialize map to proper size here, that way if any methods below call GetTileByXY at a bad location they don't read from no mans land
			// Names with these prefixes must follow Word_Width_Height. ExteriorGrasslands_256_55
			// splits into ExteriorGrasslands, 256 and 55, giving a grid 256 wide and 55 high. A
			// name with fewer than three parts throws on the index, and a non-numeric part makes
			// Convert.ToInt32 throw a FormatException.
			DimensionsString = StyleString.Split ('_');
			this.CurrentWidth = System.Convert.ToInt32 (DimensionsString [1]);
			this.CurrentHeight = System.Convert.ToInt32 (DimensionsString [2]);
			this.InitializeMapToCurrentSize();
		}
		// The Outdoor and Cavern prefixes switch the flags on only after the size parsing above,
		// so these styles need no size in their names. They get their size later from a loaded
		// layout, from a mapper, or from explicit CurrentWidth and CurrentHeight values in their
		// own case.
		if ( IsExterior==false && StyleString.StartsWith ("Outdoor", System.StringComparison.InvariantCultureIgnoreCase) )
		{
			IsExterior = true;
		}
		if ( IsUnderground==false && StyleString.StartsWith ("Cavern", System.StringComparison.InvariantCultureIgnoreCase) )
		{//don't check deep cavern because underground must be true too!
			IsUnderground = true;
		}


		// The tuning fields live on the instance, and the switch below overrides only the ones a
		// style needs. Resetting them here means that anything a case leaves alone keeps these
		// defaults, not values left over from an earlier call.
		SkipPlantCoverOnGrounds = false;
		SeedUndergroundPassageUp = false;
		StripGroundsNextToNothing = true;
		MinNumberGoodiesToSeed = 0;
		MaxNumberGoodiesToSeed = 0;
		AlwaysPullUndergroundPassagesFromTop50Percent = false;
		SkipClearUselessGroundBackgroundSections = false;
		SeedExtraWaterOrLavaP1 = false;
		SeedExtraWaterOrLavaP2 = false;
		FloodWaterOrLava = false;
		FloodWaterIntoInterior = false;
		OkayToSeedDoorsUnderwater = false;
		// This is evaluated after the Outdoor check, so Outdoor styles get true as well. The
		// procedural underground cases below set it back to false.
		SeedWindstormLostAtLocation = IsExterior;
		SealEntranceToParent = false;
		ExtraChanceOfDiggingDownward = 0;
		LowOverheadDistanceToClear = 5;
		ClearBitsOfGroundSmallerThan = 5;
		PercentChanceOfClearingSmallGroundBackgroundSection = 30;
		ShouldConsiderGroundBackgroundSmallWhenSmallerThan = 60;
		ShouldConsiderGroundBackgroundTinyWhenSmallerThan = 8;
		AlternateIfOnlyTwoOrLessDoors = "";
		OutwardIntraDoorIndexMustBeCentral = false;
		OutwardIntraDoorIndexMustBeLowest = false;
		OutwardIntraDoorIndexMustBeRightmost = false;
		OutwardIntraDoorIndexMustBeHighest = false;
		OutwardIntraDoorIndexMustBeLeftmost = false;
		ChooseDoorsFileExactlyEqualToNumberOfDoors = false;
		ClearInteriorLowOverheadsWherePossible = false;
		ConvertBackgroundTilesUnderCratesIntoCrates = false;
		ConvertTooShortHallwayPiecesToCrates = false;
		SkipAllWaterCleanupSteps = false;
		SkipDoorsFolderAdditions = false;
		TurnEveryGroundBackgroundTileIntoWater = false;
		IsTutorial = false;
		IsLoadedFromExternalFile = false;
		DoBasicClearingOfPassagesDespiteLoadingFromExternalFile = false;
		SkipAddingUndergroundTopSolidPlatforms = false;
		SkipSeedingAnyWaterInUnderground = false;
		SkipSeedingUndergroundGoodies = false;
		ShouldSeedExtraInteriorLaddersNextToLadders = false;
		ShouldConvertAllGroundBackgroundsToSky = false;
		ShouldConvertAllGroundBackgroundsToGround = false;
		ShouldInsureAllCavernsConnectedToSky = false;
		ShouldAlwaysFillInAnyUnconnectedUndergrounds = false;
		ShouldSmoothOutAllUndergroundSectionsToSurface = false;
		ShouldRebuildGroundUnderEntranceAndExit = false;
		ShouldClearAnyOubliettes = false;
		ShouldSeedGroundBackgroundUnderGroundsAndGroundBackgrounds = true;
		ShouldStripOutAllGroundBackgroundsBeforeReSeedingUnderOverhangs = false;
		ShouldSkipSeedingAllUndergroundPassages = false;
		ShouldSeedWaterWithCavernEdgesAtTopOfWater = true;
		ShouldSmoothRebuiltGroundUnderEntranceAndExit = false;
		DisallowEastWallCuts = false;
		DisallowSouthWallCuts = false;
		ShouldClearLaddersNextToNonWalls = false;
		// This default and any value a case sets are replaced after the switch whenever the
		// overriding field holds zero or more.
		PercentageOfTheTimeToSeedTopSolidPlatformsInUndergroundsOrExteriors = 100;//100 is default
		PercentageOfTheTimeToSeedTopSolidPlatformsInSkyExteriors = 0;
		MinDistanceForInteriorEXPPickups = 40;//40 is default
		HallwaysAreConsideredTooShortIfLessThan = 4;
		MinDistanceForDoorsFromBottomOfChunk = 0;


		bool IsRightSideFacingAsDefault = true;//if it's false the map char grid always reads left to right. If true map char grid reads right to left when the flip seed is found to be true!
		// Declared without a value. Each case assigns it once, and that assignment is what lets
		// the mirroring and cleanup calls after the switch read it.
		MersenneTwister Rand;
		bool ShouldFlipHorizontally;
		// Stays null for styles that build their grid directly. The character translation block
		// after the switch runs only when a case has put at least one row here.
		string[] RowsForMap = null;
		switch ( InteriorStyle )
		{
			case InteriorGenerationStyle.LowAtrium:
			case InteriorGenerationStyle.LargeAtrium:
			case InteriorGenerationStyle.Hallway:
			case InteriorGenerationStyle.GenericSmallishRoom:
			case InteriorGenerationStyle.FunkyInteriorWalls:
				// These five styles pass their own enum name to LoadRoomMap. They also lower the
				// short-hallway threshold from the default 4 to 3.
				Rand = InitializeRandom (RandomSeed);
				RowsForMap = this.LoadRoomMap (InteriorStyle.ToString (), Rand);
				HallwaysAreConsideredTooShortIfLessThan = 3;
				break;
			case InteriorGenerationStyle.LargeRoomsMiscellaneous:
				Rand = InitializeRandom (RandomSeed);
				// Instead of a single style folder, this case passes four fixed layout paths,
				// three Doors10 entries and GeneralBossRoom, and turns on
				// SkipDoorsFolderAdditions.
				SkipDoorsFolderAdditions = true;
				RowsForMap = this.LoadRoomMapFromList (Rand, new string[] { "LargeAtrium/Doors10", "LowAtrium/Doors10", "FunkyInteriorWalls/Doors10", "GeneralBossRoom" });
				break;
			case InteriorGenerationStyle.CavernGenericSmallishRoom:
				Rand = InitializeRandom (RandomSeed);
				// Reuses the GenericSmallishRoom layout. The Cavern prefix has already set
				// IsUnderground, so after the switch its characters become ground tiles rather
				// than floors.
				RowsForMap = this.LoadRoomMap ("GenericSmallishRoom", Rand);
				//new rules required for caverns!
				this.SkipAllWaterCleanupSteps = true;
				this.SkipClearUselessGroundBackgroundSections = true;
				this.StripGroundsNextToNothing = false;
				// These cavern rooms are marked as loaded from an external file but still get
				// basic passage clearing through the next flag.
				this.IsLoadedFromExternalFile = true;
				this.DoBasicClearingOfPassagesDespiteLoadingFromExternalFile = true;
				this.SkipAddingUndergroundTopSolidPlatforms = true;
				this.SkipSeedingAnyWaterInUnderground = true;
				this.SkipSeedingUndergroundGoodies = true;
				this.SeedUndergroundPassageUp = true;
				break;
			case InteriorGenerationStyle.CavernLargeAtrium:
				Rand = InitializeRandom (RandomSeed);
				RowsForMap = this.LoadRoomMap ("LargeAtrium", Rand);
				//new rules required for caverns!
				this.SkipAllWaterCleanupSteps = true;
				this.SkipClearUselessGroundBackgroundSections = true;
				this.StripGroundsNextToNothing = false;
				this.IsLoadedFromExternalFile = true;
				this.DoBasicClearingOfPassagesDespiteLoadingFromExternalFile = true;
				this.SkipAddingUndergroundTopSolidPlatforms = true;
				this.SkipSeedingAnyWaterInUnderground = true;
				this.SkipSeedingUndergroundGoodies = true;
				this.SeedUndergroundPassageUp = true;
				break;
			// Unlike the other cavern room cases, this one leaves SkipSeedingAnyWaterInUnderground
			// and SkipSeedingUndergroundGoodies at their false defaults, so water and goodies can
			// still be seeded.
			case InteriorGenerationStyle.CavernLargeRoomsMiscellaneous:
				Rand = InitializeRandom (RandomSeed);
				SkipDoorsFolderAdditions = true;
				RowsForMap = this.LoadRoomMapFromList (Rand, new string[] { "LargeAtrium/Doors10", "LowAtrium/Doors10", "FunkyInteriorWalls/Doors10", "GeneralBossRoom" });
				//new rules required for caverns!
				this.SkipAllWaterCleanupSteps = true;
				this.SkipClearUselessGroundBackgroundSections = true;
				this.StripGroundsNextToNothing = false;
				this.IsLoadedFromExternalFile = true;
				this.DoBasicClearingOfPassagesDespiteLoadingFromExternalFile = true;
				this.SkipAddingUndergroundTopSolidPlatforms = true;
				this.SeedUndergroundPassageUp = true;
				break;
			case InteriorGenerationStyle.CavernVortexBattleRoom:
				Rand = InitializeRandom (RandomSeed);
				SkipDoorsFolderAdditions = true;
				// The layout name VortexBattleRoom differs from the style name, so the Cavern
				// prefix is the only reason this map is treated as underground.
				RowsForMap = this.LoadRoomMap ("VortexBattleRoom", Rand);
				//new rules required for caverns!
				this.SkipAllWaterCleanupSteps = true;
				this.SkipClearUselessGroundBackgroundSections = true;
				this.StripGroundsNextToNothing = false;
				this.IsLoadedFromExternalFile = true;
				this.DoBasicClearingOfPassagesDespiteLoadingFromExternalFile = true;
				this.SkipAddingUndergroundTopSolidPlatforms = true;
				this.SkipSeedingAnyWaterInUnderground = true;
				this.SkipSeedingUndergroundGoodies = true;
				this.SeedUndergroundPassageUp = true;
				break;
			// The up staircase asks for the lowest outward door index and the down staircase for
			// the highest. Both store the same solitary layout name in
			// AlternateIfOnlyTwoOrLessDoors.
			case InteriorGenerationStyle.SingleFloorStaircaseUp:
				Rand = InitializeRandom (RandomSeed);
				AlternateIfOnlyTwoOrLessDoors = "SingleFloorStaircaseUpDownSolitary";
				OutwardIntraDoorIndexMustBeLowest = true;
				RowsForMap = this.LoadRoomMap (InteriorStyle.ToString (), Rand);
				HallwaysAreConsideredTooShortIfLessThan = 3;
				break;
			case InteriorGenerationStyle.SingleFloorStaircaseDown:
				Rand = InitializeRandom (RandomSeed);
				AlternateIfOnlyTwoOrLessDoors = "SingleFloorStaircaseUpDownSolitary";
				OutwardIntraDoorIndexMustBeHighest = true;
				RowsForMap = this.LoadRoomMap (InteriorStyle.ToString (), Rand);
				HallwaysAreConsideredTooShortIfLessThan = 3;
				break;
			// Same pattern as the single-floor pair, using HugeStaircaseUpDownSolitary as the
			// alternate layout.
			case InteriorGenerationStyle.HugeStaircaseUp:
				Rand = InitializeRandom (RandomSeed);
				AlternateIfOnlyTwoOrLessDoors = "HugeStaircaseUpDownSolitary";
				OutwardIntraDoorIndexMustBeLowest = true;
				RowsForMap = this.LoadRoomMap (InteriorStyle.ToString (), Rand);
				HallwaysAreConsideredTooShortIfLessThan = 3;
				break;
			case InteriorGenerationStyle.HugeStaircaseDown:
				Rand = InitializeRandom (RandomSeed);
				AlternateIfOnlyTwoOrLessDoors = "HugeStaircaseUpDownSolitary";
				OutwardIntraDoorIndexMustBeHighest = true;
				RowsForMap = this.LoadRoomMap (InteriorStyle.ToString (), Rand);
				HallwaysAreConsideredTooShortIfLessThan = 3;
				break;
			case InteriorGenerationStyle.Destroyed:
				Rand = InitializeRandom (RandomSeed);
				// ChooseDoorsFileExactlyEqualToNumberOfDoors is set only by this style in this
				// method.
				this.ChooseDoorsFileExactlyEqualToNumberOfDoors = true;
				RowsForMap = this.LoadRoomMap (InteriorStyle.ToString (), Rand);
				HallwaysAreConsideredTooShortIfLessThan = 3;
				break;
			case InteriorGenerationStyle.GeneralBossRoom:
			case InteriorGenerationStyle.OverlordBossRoom:
				Rand = InitializeRandom (RandomSeed);
				SkipDoorsFolderAdditions = true;
				RowsForMap = this.LoadRoomMap (InteriorStyle.ToString (), Rand);
				HallwaysAreConsideredTooShortIfLessThan = 3;
				break;
			// Shares the GeneralBossRoom layout but raises the too-short hallway threshold to 8,
			// floods water into the interior, allows doors under water and skips every water
			// cleanup step.
			case InteriorGenerationStyle.GeneralBossRoomUnderwater:
				Rand = InitializeRandom (RandomSeed);
				SkipDoorsFolderAdditions = true;
				RowsForMap = this.LoadRoomMap ("GeneralBossRoom", Rand);
				this.HallwaysAreConsideredTooShortIfLessThan = 8;
				this.FloodWaterIntoInterior = true;
				this.OkayToSeedDoorsUnderwater = true;
				this.SkipAllWaterCleanupSteps = true;
				break;
			// The Outdoor prefix has made IsExterior true. This layout is therefore translated
			// with exterior tiles, InteriorCleanup is skipped, and ExteriorCleanup runs after the
			// switch.
			case InteriorGenerationStyle.OutdoorBossArena:
			case InteriorGenerationStyle.OutdoorBossArenaHardToTraverse:
				Rand = InitializeRandom (RandomSeed);
				SkipDoorsFolderAdditions = true;
				RowsForMap = this.LoadRoomMap (InteriorStyle.ToString (), Rand);
				//new rules required for hollow room!
				this.SkipAllWaterCleanupSteps = true;
				this.SkipClearUselessGroundBackgroundSections = true;
				this.StripGroundsNextToNothing = false;
				this.IsLoadedFromExternalFile = true;
				break;
			case InteriorGenerationStyle.MultiBossRoom:
				Rand = InitializeRandom (RandomSeed);
				SkipDoorsFolderAdditions = true;
				RowsForMap = this.LoadRoomMap (InteriorStyle.ToString (), Rand);
				HallwaysAreConsideredTooShortIfLessThan = 3;
				break;
			// Unlike most cavern rooms, this case does not turn on
			// DoBasicClearingOfPassagesDespiteLoadingFromExternalFile, so that field stays false.
			case InteriorGenerationStyle.CavernMultiBossRoom:
				Rand = InitializeRandom (RandomSeed);
				SkipDoorsFolderAdditions = true;
				RowsForMap = this.LoadRoomMap ("MultiBossRoom", Rand);
				//new rules required for caverns!
				this.SkipAllWaterCleanupSteps = true;
				this.SkipClearUselessGroundBackgroundSections = true;
				this.StripGroundsNextToNothing = false;
				this.IsLoadedFromExternalFile = true;
				this.SkipAddingUndergroundTopSolidPlatforms = true;
				this.SkipSeedingAnyWaterInUnderground = true;
				this.SkipSeedingUndergroundGoodies = true;
				this.SeedUndergroundPassageUp = true;
				break;
			case InteriorGenerationStyle.MysteryPuzzleRoom:
				Rand = InitializeRandom (RandomSeed);
				SkipDoorsFolderAdditions = true;
				RowsForMap = this.LoadRoomMap (InteriorStyle.ToString (), Rand);
				HallwaysAreConsideredTooShortIfLessThan = 3;
				break;
			// These styles carve their grid with a RoguelikeMapper over the closed template set
			// instead of loading a layout. RowsForMap stays null, so they run their own connection
			// and cleanup steps at the end of this case.
			case InteriorGenerationStyle.EvilRoom:
			case InteriorGenerationStyle.EvilMaze:
			case InteriorGenerationStyle.Attic:
			case InteriorGenerationStyle.Basement:
			case InteriorGenerationStyle.SwitchRoom:
			case InteriorGenerationStyle.InteriorNPCRescue:
			case InteriorGenerationStyle.CavernNPCRescue:
			case InteriorGenerationStyle.InteriorLavaEscape:
			case InteriorGenerationStyle.CavernLavaEscape:
			case InteriorGenerationStyle.InteriorJourneyToPerfection:
				// This is the base EXP pickup spacing for the group. InteriorLavaEscape,
				// CavernLavaEscape, InteriorNPCRescue and CavernNPCRescue raise it to 120, and
				// InteriorJourneyToPerfection sets it to 40.
				MinDistanceForInteriorEXPPickups = 30;
				Rand = InitializeRandom (RandomSeed);
				List<RoomTemplate> QuickTemplates_Closed = GetClosedTemplates();
				int NewWidth = 40;
				int NewHeight = 40;
				this.ClearInteriorLowOverheadsWherePossible = true;
				switch( InteriorStyle )
				{
					case InteriorGenerationStyle.Attic:
						// Width is drawn before height, and both come from the shared Rand.
						// Swapping the two calls changes the map for the same seed, even though
						// the bounds stay the same.
						NewWidth = Rand.NextWithInclusiveUpperBound (50, 70);
						NewHeight = Rand.NextWithInclusiveUpperBound (10, 15);
						HallwaysAreConsideredTooShortIfLessThan = 3;
						this.ClearInteriorLowOverheadsWherePossible = true;
						this.ConvertTooShortHallwayPiecesToCrates = true;
						this.ConvertBackgroundTilesUnderCratesIntoCrates = true;
						break;
					case InteriorGenerationStyle.Basement:
						NewWidth = Rand.NextWithInclusiveUpperBound (100, 150);
						NewHeight = Rand.NextWithInclusiveUpperBound (15, 20);
						HallwaysAreConsideredTooShortIfLessThan = 3;
						this.ClearInteriorLowOverheadsWherePossible = true;
						this.ConvertTooShortHallwayPiecesToCrates = true;
						this.ConvertBackgroundTilesUnderCratesIntoCrates = true;
						break;
					case InteriorGenerationStyle.EvilRoom:
						NewWidth = Rand.NextWithInclusiveUpperBound (30, 50);
						NewHeight = Rand.NextWithInclusiveUpperBound (30, 50);
						break;
					case InteriorGenerationStyle.EvilMaze:
						NewWidth = Rand.NextWithInclusiveUpperBound (80, 150);
						NewHeight = Rand.NextWithInclusiveUpperBound (80, 150);
						break;
					case InteriorGenerationStyle.SwitchRoom:
						NewWidth = Rand.NextWithInclusiveUpperBound (15, 20);
						NewHeight = Rand.NextWithInclusiveUpperBound (50, 70);
						this.OutwardIntraDoorIndexMustBeLowest = true;
						break;
					// The lava escape pair is tall and narrow. Both variants forbid east and south
					// wall cuts, ask for the lowest outward door index, and keep doors at least 10
					// from the bottom through MinDistanceForDoorsFromBottomOfChunk.
					case InteriorGenerationStyle.InteriorLavaEscape:
						NewWidth = Rand.NextWithInclusiveUpperBound (80, 95);
						NewHeight = Rand.NextWithInclusiveUpperBound (158, 190);
						this.OutwardIntraDoorIndexMustBeLowest = true;
						this.ShouldSeedExtraInteriorLaddersNextToLadders = true;
						this.DisallowEastWallCuts = true;
						this.DisallowSouthWallCuts = true;
						this.ShouldClearLaddersNextToNonWalls = true;
                        this.MinDistanceForInteriorEXPPickups = 120;
                        this.MinDistanceForDoorsFromBottomOfChunk = 10;
						break;
					// The Cavern prefix has already made IsUnderground true. This map is therefore
					// written with ground tiles, connected as caverns after the copy loop, and
					// passed to ExteriorCleanup after the switch.
					case InteriorGenerationStyle.CavernLavaEscape:
						NewWidth = Rand.NextWithInclusiveUpperBound (80, 95);
						NewHeight = Rand.NextWithInclusiveUpperBound (158, 190);
						this.OutwardIntraDoorIndexMustBeLowest = true;
						this.MinDistanceForInteriorEXPPickups = 120;
						this.SkipAllWaterCleanupSteps = true;
						this.IsLoadedFromExternalFile = true;
						this.DisallowEastWallCuts = true;
						this.DisallowSouthWallCuts = true;
						this.ShouldClearLaddersNextToNonWalls = true;
						this.SkipSeedingAnyWaterInUnderground = true;
						this.SeedUndergroundPassageUp = true;
						this.MinDistanceForDoorsFromBottomOfChunk = 10;
						this.MinNumberGoodiesToSeed = 3;
						this.MaxNumberGoodiesToSeed = 10;
						break;
					case InteriorGenerationStyle.InteriorJourneyToPerfection:
						NewWidth = Rand.NextWithInclusiveUpperBound (40, 55);
						NewHeight = Rand.NextWithInclusiveUpperBound (180, 195);
						this.OutwardIntraDoorIndexMustBeLowest = true;
						this.ShouldSeedExtraInteriorLaddersNextToLadders = true;
						this.DisallowEastWallCuts = true;
						this.DisallowSouthWallCuts = true;
						this.ShouldClearLaddersNextToNonWalls = true;
						this.MinDistanceForInteriorEXPPickups = 40;
						this.MinDistanceForDoorsFromBottomOfChunk = 10;
						break;
					// A long low strip, 400 to 450 by 15 to 20, whose outward door must be the
					// leftmost.
					case InteriorGenerationStyle.InteriorNPCRescue:
						NewWidth = Rand.NextWithInclusiveUpperBound (400, 450);
						NewHeight = Rand.NextWithInclusiveUpperBound (15, 20);
						this.OutwardIntraDoorIndexMustBeLeftmost = true;
						this.MinDistanceForInteriorEXPPickups = 120;
						break;
					// The reverse shape, 30 to 40 wide and 258 to 290 tall, whose outward door
					// must be the highest.
					case InteriorGenerationStyle.CavernNPCRescue:
						NewWidth = Rand.NextWithInclusiveUpperBound (30, 40);
						NewHeight = Rand.NextWithInclusiveUpperBound (258, 290);
						this.OutwardIntraDoorIndexMustBeHighest = true;
						this.MinDistanceForInteriorEXPPickups = 120;
						this.SkipAllWaterCleanupSteps = true;
						this.IsLoadedFromExternalFile = true;
						this.DoBasicClearingOfPassagesDespiteLoadingFromExternalFile = true;
						this.SkipAddingUndergroundTopSolidPlatforms = true;
						this.SeedUndergroundPassageUp = true;
						this.MinNumberGoodiesToSeed = 3;
						this.MaxNumberGoodiesToSeed = 10;
						break;
				}
				// The fixed ' ' and 1 sit in the positions where the open-template case below
				// passes ClosedChar and ClosedCharSize. For that case the size becomes 2.
				RoguelikeMapper Mapper = new RoguelikeMapper ( NewWidth, NewHeight, ' ', 1, QuickTemplates_Closed);
				// GenerateCoordinates receives the shared Rand, so every draw made later in this
				// call depends on what happens inside it.
				Mapper.GenerateCoordinates (Rand);
				// The grid is sized from the mapper's own Width and Height rather than from
				// NewWidth and NewHeight. That keeps the copy loop inside the bounds the mapper
				// reports for CodedCoordinates.
				this.CurrentWidth = Mapper.Width;
				this.CurrentHeight = Mapper.Height;
				this.InitializeMapToCurrentSize ();
				// The flip is drawn after the mapper has run. When it is true, each row is read
				// mirrored: with Width 40, the tile at x = 0 comes from column 39 and the tile at
				// x = 39 from column 0.
				ShouldFlipHorizontally = Rand.NextBool ();
				for (int PassageY = 0; PassageY < Mapper.Height; PassageY++)
				{
					for (int PassageX = 0; PassageX < Mapper.Width; PassageX++)
					{
						char PassageChar;
						if ( ShouldFlipHorizontally)
						{
							PassageChar = Mapper.CodedCoordinates [PassageY] [Mapper.Width - 1 - PassageX];
						}
						else
						{
							PassageChar = Mapper.CodedCoordinates [PassageY] [PassageX];
						}

						// Characters without their own case fall into the G branch, so any unknown
						// code becomes Ground or Floor, the same as a closed cell.
						switch (PassageChar)
						{
							case 'F'://open
								// Of this group, only CavernNPCRescue and CavernLavaEscape arrive
								// here with IsUnderground true, through their Cavern prefix. Every
								// other style writes indoor tiles.
								if ( IsUnderground)
									this.SetTileByIndex (PassageX, PassageY, Ground);
								else
									this.SetTileByIndex (PassageX, PassageY, Floor);
								break;
							case 'f':
								if ( IsUnderground)
									this.SetTileByIndex (PassageX, PassageY, Ground);
								else
									this.SetTileByIndex (PassageX, PassageY, FloorAngledWithStairs);
								break;
							case 'H':
								if ( IsUnderground)
									this.SetTileByIndex (PassageX, PassageY, UndergroundTopSolidPlatform);
								else
									this.SetTileByIndex (PassageX, PassageY, InteriorLadder);
								break;
							case ',':
								if ( IsUnderground)
									this.SetTileByIndex (PassageX, PassageY, GroundBackground);
								else
									this.SetTileByIndex (PassageX, PassageY, BackgroundWall);
								break;
							case 'G'://closed
							default:
								if ( IsUnderground)
									this.SetTileByIndex (PassageX, PassageY, Ground);
								else
									this.SetTileByIndex (PassageX, PassageY, Floor);
								break;
						}
					}
				}
				// Underground grids get their edges seeded before sub-caverns are joined. Indoor
				// grids are joined as rooms, get ladders extended under existing ladders, and run
				// InteriorCleanup here, because the translation block after the switch never runs
				// for them.
				if ( IsUnderground)
				{
					SeedCavernNotToDigEdges (2, 4, Rand);
					this.CutInternalPassagesToConnectallSubCaverns (Rand);
				}
				else
				{
					this.CutInternalPassagesToConnectallSubRooms (Rand);
					this.SeedInteriorLaddersUnderAllInteriorLadders ();
					this.InteriorCleanup (Rand, InteriorStyle);
				}
				break;
			// Works like the group above but uses the open template set. The inner switch handles
			// only this style, so the 40 by 40 size and the ' ' and 1 values are replaced.
			case InteriorGenerationStyle.InteriorForAnachronism:
				MinDistanceForInteriorEXPPickups = 30;
				Rand = InitializeRandom (RandomSeed);
				List<RoomTemplate> QuickTemplates_Open = GetOpenTemplates();
				int NewFloawed_Width = 40;
				int NewFloawed_Height = 40;
				this.ClearInteriorLowOverheadsWherePossible = true;
				// ClosedChar and ClosedCharSize start as ' ' and 1, the same values the
				// closed-template mapper gets, and become ' ' and 2 for this style.
				char ClosedChar = ' ';
				int ClosedCharSize = 1;
				switch( InteriorStyle )
				{
					case InteriorGenerationStyle.InteriorForAnachronism:
						NewFloawed_Width = Rand.NextWithInclusiveUpperBound (80, 100);
						NewFloawed_Height = Rand.NextWithInclusiveUpperBound (80, 100);
						MinDistanceForInteriorEXPPickups = 120;
						this.IsLoadedFromExternalFile = true;
						ClosedChar = ' ';
						ClosedCharSize = 2;
						break;
				}

				RoguelikeMapper MapperFloawed = new RoguelikeMapper ( NewFloawed_Width, NewFloawed_Height, ClosedChar, ClosedCharSize, QuickTemplates_Open);
				MapperFloawed.GenerateCoordinates (Rand);
				this.CurrentWidth = MapperFloawed.Width;
				this.CurrentHeight = MapperFloawed.Height;
				this.InitializeMapToCurrentSize ();
				ShouldFlipHorizontally = Rand.NextBool ();
				for (int PassageY = 0; PassageY < MapperFloawed.Height; PassageY++)
				{
					for (int PassageX = 0; PassageX < MapperFloawed.Width; PassageX++)
					{
						char PassageChar;
						if ( ShouldFlipHorizontally)
						{
							PassageChar = MapperFloawed.CodedCoordinates [PassageY] [MapperFloawed.Width - 1 - PassageX];
						}
						else
						{
							PassageChar = MapperFloawed.CodedCoordinates [PassageY] [PassageX];
						}

						// This mapping adds C for crates, and its fallback differs from the
						// closed-template case. G and unknown codes become GroundBackground or
						// BackgroundWall, not solid Ground or Floor.
						switch (PassageChar)
						{
							case 'F'://open
								if ( IsUnderground)
									this.SetTileByIndex (PassageX, PassageY, Ground);
								else
									this.SetTileByIndex (PassageX, PassageY, Floor);
								break;
							case 'f':
								if ( IsUnderground)
									this.SetTileByIndex (PassageX, PassageY, Ground);
								else
									this.SetTileByIndex (PassageX, PassageY, FloorAngledWithStairs);
								break;
							case 'H':
								if ( IsUnderground)
									this.SetTileByIndex (PassageX, PassageY, UndergroundTopSolidPlatform);
								else
									this.SetTileByIndex (PassageX, PassageY, InteriorLadder);
								break;
							case ',':
								if ( IsUnderground)
									this.SetTileByIndex (PassageX, PassageY, GroundBackground);
								else
									this.SetTileByIndex (PassageX, PassageY, BackgroundWall);
								break;
							case 'C':
								this.SetTileByIndex (PassageX, PassageY, Crates);
								break;
							case 'G'://closed
							default:
								if ( IsUnderground)
									this.SetTileByIndex (PassageX, PassageY, GroundBackground);
								else
									this.SetTileByIndex (PassageX, PassageY, BackgroundWall);
								break;
						}

					}
				}
				if ( IsUnderground)
				{
					SeedCavernNotToDigEdges (2, 4, Rand);
					this.CutInternalPassagesToConnectallSubCaverns (Rand);
				}
				else
				{
					this.CutInternalPassagesToConnectallSubRooms (Rand);
					this.SeedInteriorLaddersUnderAllInteriorLadders ();
					this.InteriorCleanup (Rand, InteriorStyle);
				}
				break;
			// Exterior styles start with a grid already sized from their names, 160 by 80 here,
			// and build terrain in place. No RowsForMap is set, so only ExteriorCleanup follows
			// the switch.
			case InteriorGenerationStyle.ExteriorIceAge_160_80:
				Rand = InitializeRandom (RandomSeed);
				this.SeedRandomHeightGround (24, 55, 1, 6, 28, 20, false, Rand);
				this.MinNumberGoodiesToSeed = 1;
				this.MaxNumberGoodiesToSeed = 4;
				// The same arguments are passed three times. Each call continues the shared Rand
				// sequence, so each pass gets fresh draws rather than repeating the one before.
				this.SeedCavernsInGround (200, 2000, 10, 2, 95, 2, 5, 1, 3, false, Rand);
				this.SeedCavernsInGround (200, 2000, 10, 2, 95, 2, 5, 1, 3, false, Rand);
				this.SeedCavernsInGround (200, 2000, 10, 2, 95, 2, 5, 1, 3, false, Rand);
				// The obstacle step runs only when Next(0, 100) returns a value below 70. The draw
				// is made either way, but whether the call runs can shift every later draw,
				// including the entrance position.
				if ( Rand.Next (0, 100) < 70)
					this.BuildUpMultipleRandomObstacle (3, 6, 100, 140, 0, 0, 8, Rand);
				this.SeedEntranceAtTopEdgeOfGround (10, 30, 5, 10, Rand);
				this.AlwaysPullUndergroundPassagesFromTop50Percent = true;
				this.SkipClearUselessGroundBackgroundSections = true;
				this.SkipSeedingAnyWaterInUnderground = true;
				this.ClearBitsOfGroundSmallerThan = 20;
				break;
			// The thawing variant converts all ground backgrounds to sky and raises
			// ClearBitsOfGroundSmallerThan to 80, where the plain ice age style uses 20.
			case InteriorGenerationStyle.ExteriorIceAgeThawing_160_80:
				Rand = InitializeRandom (RandomSeed);
				this.SeedRandomHeightGround (20, 65, 10, 4, 8, 70, false, Rand);
				this.MinNumberGoodiesToSeed = 2;
				this.MaxNumberGoodiesToSeed = 4;
				this.SeedCavernsInGround (1000, 2000, 30, 2, 70, 3, 8, 1, 3, false, Rand);
				this.SeedCavernsInGround (1000, 2000, 30, 2, 70, 3, 8, 1, 3, false, Rand);
				this.SeedCavernsInGround (1000, 2000, 30, 2, 70, 3, 8, 1, 3, false, Rand);
				if ( Rand.Next (0, 100) < 30)
					this.BuildUpMultipleRandomObstacle (1, 12, 60, 240, 0, 0, 8, Rand);
				this.SeedEntranceAtTopEdgeOfGround (10, 30, 5, 10, Rand);
				this.AlwaysPullUndergroundPassagesFromTop50Percent = true;
				this.SkipClearUselessGroundBackgroundSections = true;
				this.SkipSeedingAnyWaterInUnderground = true;
				this.SkipSeedingUndergroundGoodies = true;
				this.ShouldConvertAllGroundBackgroundsToSky = true;
				this.ClearBitsOfGroundSmallerThan = 80;
				break;
			// Five optional cavern passes with falling odds: 60, 30, 30, 10 and 10. Each condition
			// draws from Rand even when its call is skipped.
			case InteriorGenerationStyle.ExteriorGrasslands_256_55:
				Rand = InitializeRandom (RandomSeed);
				this.SeedRandomHeightGround (35, 40, 1, 25, 38, 0, false, Rand);
				this.MinNumberGoodiesToSeed = 1;
				this.MaxNumberGoodiesToSeed = 3;
				if ( Rand.Next (0, 100) < 60)
					this.SeedCavernsInGround (200, 2000, 10, 2, 80, 1, 2, 1, 2, false, Rand);
				if ( Rand.Next (0, 100) < 30)
					this.SeedCavernsInGround (200, 2000, 10, 2, 80, 1, 2, 1, 2, false, Rand);
				if ( Rand.Next (0, 100) < 30)
					this.SeedCavernsInGround (200, 2000, 10, 2, 80, 1, 2, 1, 2, false, Rand);
				if ( Rand.Next (0, 100) < 10)
					this.SeedCavernsInGround (200, 2000, 10, 2, 80, 1, 2, 1, 2, false, Rand);
				if ( Rand.Next (0, 100) < 10)
					this.SeedCavernsInGround (200, 2000, 10, 2, 80, 1, 2, 1, 2, false, Rand);
				if ( Rand.Next (0, 100) < 30)
					this.BuildUpMultipleRandomObstacle (6, 12, 60, 80, 0, 0, 8, Rand);
				this.SeedEntranceAtTopEdgeOfGround (3, 5, 5, 10, Rand);
				// When the draw is below 80, the map floods and its water cleanup is skipped.
				// Otherwise both flags keep their false defaults.
				if ( Rand.Next (0, 100) < 80)
				{
					this.FloodWaterOrLava = true;
					this.SkipAllWaterCleanupSteps = true;
				}
				this.SkipClearUselessGroundBackgroundSections = true;
				this.ShouldSmoothOutAllUndergroundSectionsToSurface = true;
				this.ShouldRebuildGroundUnderEntranceAndExit = true;
				this.ShouldSmoothRebuiltGroundUnderEntranceAndExit = true;
				this.ShouldSkipSeedingAllUndergroundPassages = true;
				this.ShouldClearAnyOubliettes = true;
				break;
			// This style and the next two only shape terrain and place an entrance. Every tuning
			// field keeps the default set at the top.
			case InteriorGenerationStyle.ExteriorSettlement_140_25:
				Rand = InitializeRandom (RandomSeed);
				this.SeedRandomHeightGround (23, 24, 70, 12, 16, 0, false, Rand);
				this.SeedEntranceAtTopEdgeOfGround (3, 5, 5, 10, Rand);
				break;
			case InteriorGenerationStyle.ExteriorEvilBuildingExterior_100_60:
				Rand = InitializeRandom (RandomSeed);
				this.SeedRandomHeightGround (50, 55, 40, 33, 34, 0, false, Rand);
				this.SeedEntranceAtTopEdgeOfGround (3, 5, 5, 10, Rand);
				break;
			case InteriorGenerationStyle.ExteriorBoss_50_50:
				Rand = InitializeRandom (RandomSeed);
				this.SeedRandomHeightGround (40, 45, 70, 12, 16, 0, false, Rand);
				this.SeedEntranceAtTopEdgeOfGround (3, 5, 5, 10, Rand);
				break;
			case InteriorGenerationStyle.ExteriorJunkyard_256_100:
				Rand = InitializeRandom (RandomSeed);
				this.SeedRandomHeightGround (10, 45, 2, 15, 25, 50, false, Rand);
				this.SeedEntranceAtTopEdgeOfGround (10, 30, 5, 10, Rand);
				this.MinNumberGoodiesToSeed = 5;
				this.MaxNumberGoodiesToSeed = 8;
				this.SeedCavernsInGround (1000, 2000, 40, 4, 50, 8, 20, 3, 6, false, Rand);
				this.SeedCavernsInGround (1000, 2000, 40, 4, 50, 8, 20, 3, 6, false, Rand);
				this.SeedCavernsInGround (1000, 2000, 40, 4, 50, 8, 20, 3, 6, false, Rand);
				this.SeedCavernsInGround (1000, 2000, 40, 4, 50, 8, 20, 3, 6, false, Rand);
				// The junkyard pulls underground passages from the top half and lowers the
				// overhead clearing distance to 2.
				this.AlwaysPullUndergroundPassagesFromTop50Percent = true;
				this.SkipClearUselessGroundBackgroundSections = true;
				this.LowOverheadDistanceToClear = 2;
				break;
			case InteriorGenerationStyle.ExteriorSmallTown_200_80:
				Rand = InitializeRandom (RandomSeed);
				this.SeedRandomHeightGround (20, 25, 60, 10, 35, 5, false, Rand);
				this.SeedEntranceAtTopEdgeOfGround (3, 5, 5, 10, Rand);
				this.MinNumberGoodiesToSeed = 3;
				this.MaxNumberGoodiesToSeed = 8;
				this.SeedCavernsInGround (6000, 14000, 40, 8, 80, 8, 20, 3, 6, false, Rand);
				this.AlwaysPullUndergroundPassagesFromTop50Percent = true;
				break;
			case InteriorGenerationStyle.ExteriorLavaFlats_200_44:
				Rand = InitializeRandom (RandomSeed);
				this.SeedRandomHeightGround (34, 38, 1, 7, 14, 75, false, Rand);
				this.MinNumberGoodiesToSeed = 8;
				this.MaxNumberGoodiesToSeed = 14;
				//wider cavern
				if ( Rand.Next (0, 100) < 90)
					this.SeedCavernsInGround (200, 2000, 10, 2, 80, 1, 2, 1, 2, false, Rand);
				if ( Rand.Next (0, 100) < 60)
					this.SeedCavernsInGround (200, 2000, 10, 2, 80, 1, 2, 1, 2, false, Rand);
				if ( Rand.Next (0, 100) < 60)
					this.SeedCavernsInGround (200, 2000, 10, 2, 80, 1, 2, 1, 2, false, Rand);
				if ( Rand.Next (0, 100) < 30)
					this.SeedCavernsInGround (200, 2000, 10, 2, 80, 1, 2, 1, 2, false, Rand);
				if ( Rand.Next (0, 100) < 30)
					this.SeedCavernsInGround (200, 2000, 10, 2, 80, 1, 2, 1, 2, false, Rand);
				if ( Rand.Next (0, 100) < 70)
					this.BuildUpMultipleRandomObstacle (1, 12, 60, 180, 0, 0, 8, Rand);
				this.SeedEntranceAtTopEdgeOfGround (10, 30, 5, 10, Rand);
				// Lava flats turn on both extra water-or-lava passes and flooding, and set
				// top-solid platform seeding to 0 percent, which the override after the switch can
				// still replace.
				this.StripGroundsNextToNothing = false;
				this.FloodWaterOrLava = true;
				this.SkipAllWaterCleanupSteps = true;
				this.SeedExtraWaterOrLavaP1 = true;
				this.SeedExtraWaterOrLavaP2 = true;
				this.SkipClearUselessGroundBackgroundSections = true;
				this.ShouldSmoothOutAllUndergroundSectionsToSurface = true;
				this.ShouldRebuildGroundUnderEntranceAndExit = true;
				this.LowOverheadDistanceToClear = 2;
				this.ShouldSkipSeedingAllUndergroundPassages = true;
				this.PercentageOfTheTimeToSeedTopSolidPlatformsInUndergroundsOrExteriors = 0;
				break;
			case InteriorGenerationStyle.ExteriorOceanShallows_256_140:
				Rand = InitializeRandom (RandomSeed);
				this.SeedRandomHeightGround (80, 95, 0, 0, 0, 75, false, Rand);
				this.MinNumberGoodiesToSeed = 3;
				this.MaxNumberGoodiesToSeed = 5;
				//wider cavern
				this.SeedCavernsInGround (8000, 12000, 80, 8, 40, 10, 20, 3, 6, false, Rand);
				// Here the obstacles come after the caverns, in five optional passes gated at 90,
				// 70, 30, 30 and 30.
				if ( Rand.Next (0, 100) < 90)
					this.BuildUpMultipleRandomObstacle (1, 12, 60, 180, 0, 0, 8, Rand);
				if ( Rand.Next (0, 100) < 70)
					this.BuildUpMultipleRandomObstacle (1, 12, 60, 180, 0, 0, 8, Rand);
				if ( Rand.Next (0, 100) < 30)
					this.BuildUpMultipleRandomObstacle (1, 12, 60, 180, 0, 0, 8, Rand);
				if ( Rand.Next (0, 100) < 30)
					this.BuildUpMultipleRandomObstacle (1, 12, 60, 180, 0, 0, 8, Rand);
				if ( Rand.Next (0, 100) < 30)
					this.BuildUpMultipleRandomObstacle (1, 12, 60, 180, 0, 0, 8, Rand);
				this.SeedEntranceAtTopEdgeOfGround (10, 30, 5, 10, Rand);
				this.SeedExtraWaterOrLavaP1 = true;
				this.FloodWaterOrLava = true;
				this.OkayToSeedDoorsUnderwater = true;
				this.SkipAllWaterCleanupSteps = true;
				this.TurnEveryGroundBackgroundTileIntoWater = true;
				this.SkipClearUselessGroundBackgroundSections = true;
				this.LowOverheadDistanceToClear = 8;
				this.PercentageOfTheTimeToSeedTopSolidPlatformsInUndergroundsOrExteriors = 0;
				break;
			case InteriorGenerationStyle.ExteriorOceanShallowsBoss_140_100:
				Rand = InitializeRandom (RandomSeed);
				this.SeedRandomHeightGround (10, 15, 0, 0, 0, 75, false, Rand);
				this.SeedEntranceAtTopEdgeOfGround (10, 30, 5, 10, Rand);
				this.MinNumberGoodiesToSeed = 3;
				this.MaxNumberGoodiesToSeed = 5;
				//wider cavern
				this.SeedCavernsInGround (4000, 6000, 80, 8, 40, 10, 20, 3, 6, false, Rand);
				this.SeedExtraWaterOrLavaP1 = true;
				this.FloodWaterOrLava = true;
				this.OkayToSeedDoorsUnderwater = true;
				this.SkipAllWaterCleanupSteps = true;
				this.TurnEveryGroundBackgroundTileIntoWater = true;
				this.LowOverheadDistanceToClear = 18;
				this.SkipClearUselessGroundBackgroundSections = true;
				this.PercentageOfTheTimeToSeedTopSolidPlatformsInUndergroundsOrExteriors = 0;
				break;
			case InteriorGenerationStyle.ExteriorOcean_256_70:
				Rand = InitializeRandom (RandomSeed);
				// Water is seeded before the ground. SeedRandomHeightGround in this case is the
				// only call to it in this method passed true as its seventh argument.
				this.SeedWaterBelow (10, Rand); //start with water below
				this.SeedRandomHeightGround (50, 65, 0, 0, 0, 75, true, Rand);
				this.SeedEntranceAtTopEdgeOfGround (10, 30, 5, 10, Rand);
				this.MinNumberGoodiesToSeed = 5;
				this.MaxNumberGoodiesToSeed = 8;
				this.OkayToSeedDoorsUnderwater = true;
				this.SkipAllWaterCleanupSteps = true;
				// This is the only style that turns off
				// ShouldSeedWaterWithCavernEdgesAtTopOfWater.
				this.ShouldSeedWaterWithCavernEdgesAtTopOfWater = false;
				this.SkipClearUselessGroundBackgroundSections = true;
				this.PercentageOfTheTimeToSeedTopSolidPlatformsInUndergroundsOrExteriors = 0;
				break;
			case InteriorGenerationStyle.ExteriorSwamp_256_80:
				Rand = InitializeRandom (RandomSeed);
				this.SeedRandomHeightGround (10, 45, 0, 0, 0, 30, false, Rand);
				this.SeedEntranceAtTopEdgeOfGround (10, 30, 5, 10, Rand);
				this.MinNumberGoodiesToSeed = 3;
				this.MaxNumberGoodiesToSeed = 5;
				//wider cavern
				this.SeedCavernsInGround (1000, 2000, 80, 8, 30, 4, 8, 3, 6, false, Rand);
				this.SeedCavernsInGround (1000, 2000, 80, 8, 30, 4, 8, 3, 6, false, Rand);
				this.SeedCavernsInGround (2000, 2000, 80, 8, 30, 4, 8, 3, 6, false, Rand);
				this.SkipClearUselessGroundBackgroundSections = true;
				this.StripGroundsNextToNothing = false;
				this.SeedExtraWaterOrLavaP1 = true;
				this.FloodWaterOrLava = true;
				this.OkayToSeedDoorsUnderwater = true;
				// Only the swamp strips every ground background before reseeding them under
				// overhangs.
				this.ShouldStripOutAllGroundBackgroundsBeforeReSeedingUnderOverhangs = true;
				this.ShouldClearAnyOubliettes = false;
				break;
			case InteriorGenerationStyle.ExteriorTheDeep_128_256:
				Rand = InitializeRandom (RandomSeed);
				this.SeedRandomHeightGround (10, 30, 0, 0, 0, 90, false, Rand);
				this.SeedEntranceAtTopEdgeOfGround (10, 30, 5, 10, Rand);
				this.ExtraChanceOfDiggingDownward = 30; //30
				this.MinNumberGoodiesToSeed = 8;
				this.MaxNumberGoodiesToSeed = 12;
				// ExtraChanceOfDiggingDownward is raised from 0 only here, and this style's
				// SeedCavernsInGround call is the only one passed true just before Rand.
				this.PercentageOfTheTimeToSeedTopSolidPlatformsInUndergroundsOrExteriors = 60;
				//wider cavern
				this.SeedCavernsInGround (8000, 14000, 80, 12, 40, 40, 40, 3, 6, true, Rand);
				break;
			case InteriorGenerationStyle.ExteriorDarkForest_256_25:
				Rand = InitializeRandom (RandomSeed);
				// The dark forest pair raises platform seeding in sky exteriors to 40 percent and
				// stops seeding ground background under grounds. The advanced variant adds
				// obstacles and places its entrance after them, so the two can place entrances
				// differently for one seed.
				this.SeedRandomHeightGround (15, 19, 70, 3, 20, 40, false, Rand);
				this.SeedEntranceAtTopEdgeOfGround (210, 240, 5, 10, Rand);
				this.SeedRandomPlatforms (3, 8, 150, 200, 5, 12, 0, false, Rand);
				this.LowOverheadDistanceToClear = 3;
				this.PercentageOfTheTimeToSeedTopSolidPlatformsInSkyExteriors = 40;
				this.ShouldSeedGroundBackgroundUnderGroundsAndGroundBackgrounds = false;
				break;
			case InteriorGenerationStyle.ExteriorAdvancedDarkForest_256_90:
				Rand = InitializeRandom (RandomSeed);
				this.SeedRandomHeightGround (15, 19, 70, 3, 20, 40, false, Rand);
				this.SeedRandomPlatforms (3, 8, 150, 200, 5, 12, 0, false, Rand);
				this.BuildUpMultipleRandomObstacle (4, 20, 60, 180, 0, 0, 8, Rand);
				this.SeedEntranceAtTopEdgeOfGround (210, 240, 5, 10, Rand);
				this.LowOverheadDistanceToClear = 3;
				this.PercentageOfTheTimeToSeedTopSolidPlatformsInSkyExteriors = 40;
				this.ShouldSeedGroundBackgroundUnderGroundsAndGroundBackgrounds = false;
				break;
			case InteriorGenerationStyle.ExteriorDesert_256_128:
				Rand = InitializeRandom (RandomSeed);
				this.SeedRandomHeightGround (20, 30, 20, 25, 30, 10, false, Rand);
				this.SeedEntranceAtTopEdgeOfGround (10, 30, 5, 10, Rand);
				this.MinNumberGoodiesToSeed = 5;
				this.MaxNumberGoodiesToSeed = 12;
				this.SeedCavernsInGround (1500, 2500, 80, 8, 70, 3, 8, 3, 6, false, Rand);
				break;
			case InteriorGenerationStyle.ExteriorMissionStagingArea_34_25:
				Rand = InitializeRandom (RandomSeed);
				//very flat only
				this.SeedRandomHeightGround (18, 20, 70, 12, 16, 0, false, Rand);
				// SealEntranceToParent is set only by this style.
				this.SealEntranceToParent = true;
				//entrance to parent
				this.SeedEntranceAtTopEdgeOfGround (3, 5, 4, 6, Rand);
				break;
			case InteriorGenerationStyle.ExteriorBattleground_256_40:
				Rand = InitializeRandom (RandomSeed);
				this.SeedRandomHeightGround (18, 35, 70, 5, 5, 0, false, Rand);
				// FlattenBothSidesOfMap takes no Rand, so it adds no draws between the ground and
				// the entrance.
				this.FlattenBothSidesOfMap (24, true);
				//entrance to parent
				this.SeedEntranceAtTopEdgeOfGround (3, 5, 4, 6, Rand);
				break;
			case InteriorGenerationStyle.ExteriorSupplyDepot_140_100:
				Rand = InitializeRandom (RandomSeed);
				this.SeedRandomHeightGround (88, 90, 70, 12, 16, 0, false, Rand);
				this.BuildUpMultipleRandomObstacle (1, 3, 50, 60, 0, 0, 8, Rand);
				//entrance to parent
				this.SeedEntranceAtTopEdgeOfGround (3, 5, 4, 6, Rand);
				break;
			case InteriorGenerationStyle.ExteriorJourneyToPerfection_512_120:
				Rand = InitializeRandom (RandomSeed);
				this.SeedRandomHeightGround (80, 115, 4, 3, 5, 0, false, Rand);
				this.BuildUpMultipleRandomObstacle (30, 56, 60, 340, 0, 0, 8, Rand);
				//entrance to parent
				this.SeedEntranceAtTopEdgeOfGround (3, 5, 4, 6, Rand);
				// Zeroing ClearBitsOfGroundSmallerThan and both background thresholds, together
				// with filling in unconnected undergrounds, is shared with DraconiteDunk below.
				this.ShouldSeedGroundBackgroundUnderGroundsAndGroundBackgrounds = true;
				this.ClearBitsOfGroundSmallerThan = 0;
				this.PercentChanceOfClearingSmallGroundBackgroundSection = 00;
				this.ShouldConsiderGroundBackgroundTinyWhenSmallerThan = 00;
				this.ShouldAlwaysFillInAnyUnconnectedUndergrounds = true;
				break;
			case InteriorGenerationStyle.ExteriorDraconiteDunk_256_120:
				// These two flags are not among the fields reset at the top, so for every other
				// style they keep whatever value they already had.
				this.IsLastChunkOnGroundLevel = true;
				this.IsWorldMapOnLeft = true;
				Rand = InitializeRandom (RandomSeed);
				this.SeedRandomHeightGround (80, 115, 4, 3, 5, 0, false, Rand);
				this.BuildUpMultipleRandomObstacle (4, 8, 300, 640, 0, 0, 8, Rand);
				//entrance to parent
				this.SeedEntranceAtTopEdgeOfGround (3, 5, 4, 6, Rand);
				this.ShouldSeedGroundBackgroundUnderGroundsAndGroundBackgrounds = true;
				this.ClearBitsOfGroundSmallerThan = 0;
				this.PercentChanceOfClearingSmallGroundBackgroundSection = 00;
				this.ShouldConsiderGroundBackgroundTinyWhenSmallerThan = 00;
				this.ShouldAlwaysFillInAnyUnconnectedUndergrounds = true;
				// DraconiteDunk also converts every ground background to ground.
				this.ShouldConvertAllGroundBackgroundsToGround = true;
				break;
			// Tutorial layouts come from LoadTutorialMap and are never mirrored. With
			// IsRightSideFacingAsDefault false, the && after the switch skips Rand.NextBool
			// entirely.
			case InteriorGenerationStyle.ZTutorial1:
			case InteriorGenerationStyle.ZTutorial2:
			case InteriorGenerationStyle.ZTutorial3:
			case InteriorGenerationStyle.ZTutorial4:
			case InteriorGenerationStyle.ZTutorial5:
			case InteriorGenerationStyle.ZTutorial6:
			case InteriorGenerationStyle.ZTutorial7:
				Rand = InitializeRandom (RandomSeed);
				RowsForMap = this.LoadTutorialMap (InteriorStyle.ToString (), Rand);
				IsRightSideFacingAsDefault = false;
				// These seven are forced into exterior mode. Their characters are translated with
				// exterior tiles, InteriorCleanup is skipped, and ExteriorCleanup runs.
				IsInterior = false;
				IsExterior = true;
				IsTutorial = true; // this is true ALL the time!
				break;
			case InteriorGenerationStyle.ZTutorialAtriumTutorialBuildingA:
			case InteriorGenerationStyle.ZTutorialLivingRoom1TutorialBuildingA:
			case InteriorGenerationStyle.ZTutorialLivingRoom2TutorialBuildingA:
			case InteriorGenerationStyle.ZTutorialLivingRoom3TutorialBuildingA:
			case InteriorGenerationStyle.ZTutorialBedroom1TutorialBuildingA:
			case InteriorGenerationStyle.ZTutorialBedroom2TutorialBuildingA:
			case InteriorGenerationStyle.ZTutorialBedroom3TutorialBuildingA:
			case InteriorGenerationStyle.ZTutorialBedroom4TutorialBuildingA:
			case InteriorGenerationStyle.ZTutorialBedroom5TutorialBuildingA:
			case InteriorGenerationStyle.ZTutorialBedroom6TutorialBuildingA:
				// Tutorial building rooms leave both mode flags false, so they are translated as
				// interiors and get only InteriorCleanup.
				Rand = InitializeRandom (RandomSeed);
				RowsForMap = this.LoadTutorialMap (InteriorStyle.ToString (), Rand);
				IsTutorial = true;
				IsRightSideFacingAsDefault = false;
				break;
			case InteriorGenerationStyle.ZUndergroundTutorial1:
			case InteriorGenerationStyle.ZUndergroundTutorial2:
			case InteriorGenerationStyle.ZUndergroundTutorial3:
			case InteriorGenerationStyle.ZUndergroundTutorial4:
			case InteriorGenerationStyle.ZUndergroundTutorial5:
			case InteriorGenerationStyle.ZUndergroundTutorial6:
			case InteriorGenerationStyle.ZUndergroundTutorial7:
				Rand = InitializeRandom (RandomSeed);
				// Underground tutorials set IsUnderground but leave IsExterior false. After
				// translation they run InteriorCleanup and then ExteriorCleanup.
				RowsForMap = this.LoadTutorialMap (InteriorStyle.ToString (), Rand);
				IsRightSideFacingAsDefault = false;
				IsInterior = false;
				IsUnderground = true;
				IsTutorial = true;
				break;
			case InteriorGenerationStyle.ZInteriorWarpGate:
				Rand = InitializeRandom (RandomSeed);
				SkipDoorsFolderAdditions = true;
				// Loads the WarpGate layout with tutorial mode on. Any 'S' character in a layout
				// becomes the WarpGate tile during translation.
				RowsForMap = this.LoadRoomMap ("WarpGate", Rand);
				IsTutorial = true;
				break;
			case InteriorGenerationStyle.UndergroundClean_100_100:
			case InteriorGenerationStyle.UndergroundDirty_100_100:
			case InteriorGenerationStyle.UndergroundUnderwaterClean_100_100:
			case InteriorGenerationStyle.UndergroundUnderwaterClean_200_200:
			case InteriorGenerationStyle.UndergroundBossClean_200_200:
				// The Underground_ names have already sized the grid, to 100 by 100 or 200 by 200.
				// The all-zero height call runs first, then one cavern call whose first two values
				// come from MajorBottom and MajorRange.
				SkipPlantCoverOnGrounds = true;
				Rand = InitializeRandom (RandomSeed);
				SeedRandomHeightGround (0, 0, 0, 0, 0, 0, false, Rand);
				SeedUndergroundPassageUp = true;
				SkipClearUselessGroundBackgroundSections = true;
				SeedWindstormLostAtLocation = false;
				this.LowOverheadDistanceToClear = 3;
				this.MinNumberGoodiesToSeed = 2;
				this.MaxNumberGoodiesToSeed = 7;
				// These are the defaults used by the clean and dirty 100 by 100 styles. The larger
				// underwater map raises them to 3000 and 6000, and the boss map sets them to 1500
				// and 2000.
				int MajorBottom = 1000;
				int MajorRange = 3000;
				switch( InteriorStyle )
				{
					case InteriorGenerationStyle.UndergroundDirty_100_100:
						this.StripGroundsNextToNothing = false;
						break;
					case InteriorGenerationStyle.UndergroundUnderwaterClean_100_100:
						this.SkipAllWaterCleanupSteps = true;
						// The underwater variants fill every ground background with water, skip
						// top-solid platforms and clear a larger overhead distance: 18 at 100 by
						// 100 and 28 at 200 by 200.
						this.TurnEveryGroundBackgroundTileIntoWater = true;
						this.SkipAddingUndergroundTopSolidPlatforms = true;
						this.LowOverheadDistanceToClear = 18;
						break;
					case InteriorGenerationStyle.UndergroundUnderwaterClean_200_200:
						this.SkipAllWaterCleanupSteps = true;
						this.TurnEveryGroundBackgroundTileIntoWater = true;
						this.SkipAddingUndergroundTopSolidPlatforms = true;
						this.LowOverheadDistanceToClear = 28;
						MajorBottom = 3000;
						MajorRange = 6000;
						break;
					case InteriorGenerationStyle.UndergroundBossClean_200_200:
						this.SkipAddingUndergroundTopSolidPlatforms = true;
						this.LowOverheadDistanceToClear = 8;
						MajorBottom = 1500;
						MajorRange = 2000;
						break;
				}
				this.SeedUndergoundCavernsInGround (MajorBottom, MajorRange, 10, 8, 3, 8, Rand);
				break;
			case InteriorGenerationStyle.CavernJourneyToPerfection:
			case InteriorGenerationStyle.CavernForAnachronism:
			case InteriorGenerationStyle.UndergroundOceanShallows_200_100:
				SkipPlantCoverOnGrounds = true;
				// MajorBottom and MajorRange are the locals declared in the previous case. Switch
				// sections share one scope, so they are reused here and assigned before they are
				// read.
				MajorBottom = 1000;
				MajorRange = 3000;
				int MajorWormLength = 4000;
				int CircleMakerTurnDegrees = 100;
				int CircleMakerRandom = 100;
				int ExtraWorms = 3;
				switch (InteriorStyle)
				{
					case InteriorGenerationStyle.CavernForAnachronism:
						this.SkipAddingUndergroundTopSolidPlatforms = true;
						MajorBottom = 3000;
						MajorRange = 4000;
						MajorWormLength = 100000;
						this.MinNumberGoodiesToSeed = 0; //none in anachronism
						this.MaxNumberGoodiesToSeed = 0;
						this.LowOverheadDistanceToClear = 3;
						// CavernForAnachronism has no size in its name, so this case sets 200 by
						// 200 and initializes the grid itself before any ground is seeded.
						this.CurrentWidth = 200;
						this.CurrentHeight = 200;
						CircleMakerRandom = 10;
						this.SkipSeedingAnyWaterInUnderground = true;
						this.InitializeMapToCurrentSize ();
						break;
					case InteriorGenerationStyle.CavernJourneyToPerfection:
						this.SkipAddingUndergroundTopSolidPlatforms = true;
						MajorBottom = 18000;
						MajorRange = 20000;
						MajorWormLength = 100000;
						this.MinNumberGoodiesToSeed = 0;
						this.MaxNumberGoodiesToSeed = 0;
						this.LowOverheadDistanceToClear = 3;
						// A 1400 by 40 strip whose outward door must be the rightmost.
						this.CurrentWidth = 1400;
						this.CurrentHeight = 40;
						CircleMakerRandom = 10;
						ExtraWorms = 2;
						this.OutwardIntraDoorIndexMustBeRightmost = true;
						this.InitializeMapToCurrentSize ();
						break;
					case InteriorGenerationStyle.UndergroundOceanShallows_200_100:
						this.SkipAddingUndergroundTopSolidPlatforms = true;
						this.FloodWaterOrLava = true;
						MajorBottom = 3000;
						MajorRange = 4000;
						MajorWormLength = 100000;
						this.MinNumberGoodiesToSeed = 0;
						this.MaxNumberGoodiesToSeed = 0;
						this.LowOverheadDistanceToClear = 3;
						CircleMakerRandom = 10;
						// UndergroundOceanShallows_200_100 was already sized to 200 by 100 from
						// its name, so this initializes it again at the same size.
						this.InitializeMapToCurrentSize ();
						// These replace the zeros written a few lines above, so this style ends up
						// seeding goodies with a minimum of 2 and a maximum of 7.
						this.MinNumberGoodiesToSeed = 2; //2 or 3
						this.MaxNumberGoodiesToSeed = 7; //9 is too much with open caves - clusters drown!
						break;
					case InteriorGenerationStyle.ExteriorAdvancedDarkForest_256_90:
						break;
				}

				// Rand is created only after the inner switch, which draws nothing, so the worm
				// tunnels start from the first value of the seeded sequence.
				Rand = InitializeRandom (RandomSeed);
				SeedRandomHeightGround (0, 0, 0, 0, 0, 0, false, Rand);
				SeedUndergroundPassageUp = true;
				SkipClearUselessGroundBackgroundSections = true;
				SeedWindstormLostAtLocation = false;
				// Every style here lowers CircleMakerRandom to 10, only CavernJourneyToPerfection
				// lowers ExtraWorms to 2, and CircleMakerTurnDegrees stays 100.
				this.DigWormTunnelsInGround (MajorBottom, MajorRange, MajorWormLength, CircleMakerTurnDegrees, CircleMakerRandom, 4, 8, ExtraWorms, Rand);
				break;
			default:
				Rand = InitializeRandom (RandomSeed);
				// Unhandled styles fall back to the GenericSmallishRoom layout and log the style
				// name, so generation still produces a map.
				RowsForMap = this.LoadRoomMap ("GenericSmallishRoom", Rand);
				UnityEngine.Debug.Log ("No map logic defined for " + InteriorStyle + "!");
				break;
		}
		// A negative value means no override. Zero or more replaces whatever the case chose: for
		// example, an override of 0 cancels the 60 that ExteriorTheDeep_128_256 sets.
		if ( OverridingPercentageOfTheTimeToSeedTopSolidPlatformsInUndergroundsOrExteriors >= 0)
		{
			PercentageOfTheTimeToSeedTopSolidPlatformsInUndergroundsOrExteriors = OverridingPercentageOfTheTimeToSeedTopSolidPlatformsInUndergroundsOrExteriors;
		}

		if ( RowsForMap != null && RowsForMap.Length > 0 )
		{
			// Width comes from the first row, and height counts every row of that same length.
			// With rows of lengths 30, 30, 30 and 12, the grid is 30 by 3.
			this.CurrentWidth = RowsForMap [0].Length;
			this.CurrentHeight = 0;
			for ( int i = 0; i < RowsForMap.Length; i++ )
			{
				if ( RowsForMap [i].Length == this.CurrentWidth )
					this.CurrentHeight++;
			}
			this.InitializeMapToCurrentSize ();
			// Mirroring is drawn only when IsRightSideFacingAsDefault is true. Because && skips
			// Rand.NextBool otherwise, tutorial maps reach cleanup with one draw fewer.
			ShouldFlipHorizontally = IsRightSideFacingAsDefault && Rand.NextBool ();

			for ( int y = 0; y < this.CurrentHeight; y++ )
			{
				string CurrentRow = RowsForMap [y];
				// Rows are read by index up to CurrentHeight. A row of another width is logged and
				// skipped, so this loop leaves that grid row untouched.
				if ( CurrentRow.Length != this.CurrentWidth )
				{
					UnityEngine.Debug.Log ("currentRow.Length != this.CurrentWidth!" + CurrentRow.Length + "," + CurrentWidth);
					continue;
				}
				for ( int x = 0; x < this.CurrentWidth; x++ )
				{
					char CurrentCharacter;
					if ( ShouldFlipHorizontally)
					{
						// Mirrored read: with width 30, x = 0 takes character 29 and x = 29 takes
						// character 0. The layout flips left to right while y stays the same.
						CurrentCharacter = CurrentRow [CurrentWidth - 1 - x];
					}
					else
					{
						CurrentCharacter = CurrentRow [x];
					}
					// The solid characters f, F, '.', B and R all become GroundNotToDig outside
					// interiors, so exterior and underground layouts lose the stair, floor, block
					// and rubble distinctions.
					switch( CurrentCharacter )
					{
						case 'f':
							if ( IsExterior || IsUnderground)
							{//symmetry reasons, GetTileByIndex never returns null when in bounds!
								this.SetTileByIndex (x, y, GroundNotToDig);
							}
							else
							{
								this.SetTileByIndex (x, y, FloorAngledWithStairs);
							}
							break;
						case 'F':
							if ( IsExterior || IsUnderground )
							{//symmetry reasons, GetTileByIndex never returns null when in bounds!
								this.SetTileByIndex (x, y, GroundNotToDig);
							}
							else
							{
								this.SetTileByIndex (x, y, Floor);
							}
							break;
						case '.':
							if ( IsExterior || IsUnderground )
							{//symmetry reasons, GetTileByIndex never returns null when in bounds!
								this.SetTileByIndex (x, y, GroundNotToDig);
							}
							else
							{
								this.SetTileByIndex (x, y, Floor);
							}
							break;
						case 'B':
							if ( IsExterior || IsUnderground )
							{//symmetry reasons, GetTileByIndex never returns null when in bounds!
								this.SetTileByIndex (x, y, GroundNotToDig);
							}
							else
							{
								this.SetTileByIndex (x, y, Blocks);
							}
							break;
						case 'C':
							// Crates, the digits, S and W map to the same tile in every mode.
							this.SetTileByIndex (x, y, Crates);
							break;
						case 'R':
							if ( IsExterior || IsUnderground )
							{//symmetry reasons, GetTileByIndex never returns null when in bounds!
								this.SetTileByIndex (x, y, GroundNotToDig);
							}
							else
							{
								this.SetTileByIndex (x, y, Rubble);
							}
							break;
						case 'H':
							// This chooses by IsInterior rather than by the exterior and
							// underground flags the other cases use. Whenever IsInterior is false,
							// the ladder character becomes UndergroundTopSolidPlatform.
							if ( IsInterior)
								this.SetTileByIndex (x, y, InteriorLadder);
							else
								this.SetTileByIndex (x, y, UndergroundTopSolidPlatform);
							break;
						case ',':
							if ( IsExterior || IsUnderground)
							{//symmetry reasons, GetTileByIndex never returns null when in bounds
								this.SetTileByIndex (x, y, GroundBackground);
							}
							else
							{
								this.SetTileByIndex (x, y, BackgroundWall);
							}
							break;
						case '+':
							// '+' has three outcomes: sky, ground background or background wall,
							// each in its blocked-to-bosses form.
							if ( IsExterior)
								this.SetTileByIndex (x, y, SkyBlockedToBosses);
							else if ( IsUnderground )
								this.SetTileByIndex (x, y, GroundBackgroundBlockedToBosses);
							else
								this.SetTileByIndex (x, y, BackgroundWallBlockedToBosses);
							break;
						case '-':
							// '-' becomes GroundNotToDig underground, and SkyBlockedToBosses in
							// both exteriors and interiors.
							if ( IsUnderground )
							{
								this.SetTileByIndex (x, y, GroundNotToDig);
							}
							else
							{
								this.SetTileByIndex (x, y, SkyBlockedToBosses);
							}
							break;
						case '1':
							this.SetTileByIndex (x, y, Special1);
							break;
						case '2':
							this.SetTileByIndex (x, y, Special2);
							break;
						case '3':
							this.SetTileByIndex (x, y, Special3);
							break;
						case '4':
							this.SetTileByIndex (x, y, Special4);
							break;
						case '5':
							this.SetTileByIndex (x, y, Special5);
							break;
						case '6':
							this.SetTileByIndex (x, y, Special6);
							break;
						case '7':
							this.SetTileByIndex (x, y, Special7);
							break;
						case '8':
							this.SetTileByIndex (x, y, Special8);
							break;
						case '9':
							this.SetTileByIndex (x, y, Special9);
							break;
						case '0':
							this.SetTileByIndex (x, y, Special0);
							break;
						case 'S':
							this.SetTileByIndex (x, y, WarpGate);
							break;
						case '[':
							// '[' becomes GroundBackground underground and NotYetDefined
							// everywhere else, exteriors included.
							if ( IsUnderground )
								this.SetTileByIndex (x, y, GroundBackground);
							else
								this.SetTileByIndex (x, y, NotYetDefined);
							break;
						case 'W':
							this.SetTileByIndex (x, y, WaterOrLava);
							break;
						default:
							// Any other character, a space included, becomes the open background
							// for the current mode.
							if ( IsExterior || IsUnderground)
							{
								this.SetTileByIndex (x, y, GroundBackground);
							}
							else
							{
								this.SetTileByIndex (x, y, BackgroundWall);
							}
							break;
					}
				}
			}
			// Runs for every loaded layout that is not exterior, which includes underground ones.
			// Those also reach ExteriorCleanup below, after this step.
			if ( IsExterior == false )
				this.InteriorCleanup (Rand, InteriorStyle);
		}
		// Runs after every branch, loaded or procedural, whenever either flag is set.
		if ( IsExterior || IsUnderground )
			this.ExteriorCleanup (Rand, InteriorStyle);
		// Called on every path as the final step, after whichever cleanups ran.
		this.CleanUpAllOldData ();
	}
}
