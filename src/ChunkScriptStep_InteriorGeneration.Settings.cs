/*
 * Holds the settings flags, chunk size and link context for an interior generation step, along
 * with several finishing passes that edit the cell grid. The SetVariablesFrom methods record
 * width, height and whether the chunk is an interior, exterior or underground one. The passes then
 * read that size, mainly through CurrentWidth and CurrentHeight. Most passes fill the shared
 * workingCells list with FindAllTilesOfTypes, work through it and clear it afterwards, because the
 * next pass reuses the same list. EXP pickup seeding also keeps its candidates in workingCells2,
 * so that its repeated searches can overwrite workingCells without losing them.
 */
using System;
using System.Collections.Generic;
using System.Xml;

#region ChunkScriptStep_InteriorGeneration
public partial class ChunkScriptStep_InteriorGeneration : ChunkScriptStep {
    //this is kind of a wrapper step for a slew of other ones, so this guy also has a crazy elaborate constructor

    public InteriorGenerationStyle CurrentDefault = InteriorGenerationStyle.CavernNPCRescue;

    bool SkipPlantCoverOnGrounds = false;
    bool SeedUndergroundPassageUp = false;
    bool StripGroundsNextToNothing = true;
    int MinNumberGoodiesToSeed = 0;
    int MaxNumberGoodiesToSeed = 0;
    bool AlwaysPullUndergroundPassagesFromTop50Percent = false;
    bool SkipClearUselessGroundBackgroundSections = false;
    bool SeedExtraWaterOrLavaP1 = false;
    bool SeedExtraWaterOrLavaP2 = false;
    bool FloodWaterOrLava = false;
    bool FloodWaterIntoInterior = false;
    bool OkayToSeedDoorsUnderwater = false;
    bool SeedWindstormLostAtLocation = false;
    bool SealEntranceToParent = false;
    int ExtraChanceOfDiggingDownward = 0; //out of 25
    int LowOverheadDistanceToClear = 5;

    int ClearBitsOfGroundSmallerThan = 5;
    int PercentChanceOfClearingSmallGroundBackgroundSection = 30;

    int ShouldConsiderGroundBackgroundSmallWhenSmallerThan = 60;
    int ShouldConsiderGroundBackgroundTinyWhenSmallerThan = 8;

    bool IsExterior = false;
    bool IsUnderground = false;
    bool OutwardIntraDoorIndexMustBeCentral = false;
    bool OutwardIntraDoorIndexMustBeLowest = false;
    bool OutwardIntraDoorIndexMustBeRightmost = false;
    bool OutwardIntraDoorIndexMustBeHighest = false;
    bool OutwardIntraDoorIndexMustBeLeftmost = false;

    bool ChooseDoorsFileExactlyEqualToNumberOfDoors = false;
    bool ClearInteriorLowOverheadsWherePossible = false;
    bool ConvertBackgroundTilesUnderCratesIntoCrates = false;
    bool ConvertTooShortHallwayPiecesToCrates = false;
    bool SkipAllWaterCleanupSteps = false;
    bool SkipDoorsFolderAdditions = false;
    bool TurnEveryGroundBackgroundTileIntoWater = false;
    bool IsTutorial = false;

    bool IsLoadedFromExternalFile = false;
    bool DoBasicClearingOfPassagesDespiteLoadingFromExternalFile = false;
    bool SkipAddingUndergroundTopSolidPlatforms = false;
    bool SkipSeedingAnyWaterInUnderground = false;
    bool SkipSeedingUndergroundGoodies = false;
    bool ShouldSeedExtraInteriorLaddersNextToLadders = false;
    bool ShouldConvertAllGroundBackgroundsToSky = false;
    bool ShouldConvertAllGroundBackgroundsToGround = false;
    bool ShouldInsureAllCavernsConnectedToSky = false;
    bool ShouldAlwaysFillInAnyUnconnectedUndergrounds = false;
    bool ShouldSmoothOutAllUndergroundSectionsToSurface = false;
    bool ShouldRebuildGroundUnderEntranceAndExit = false;
    bool ShouldClearAnyOubliettes = false;
    bool ShouldSeedGroundBackgroundUnderGroundsAndGroundBackgrounds = true;
    bool ShouldStripOutAllGroundBackgroundsBeforeReSeedingUnderOverhangs = false;
    bool ShouldSmoothRebuiltGroundUnderEntranceAndExit = false;
    bool ShouldSkipSeedingAllUndergroundPassages = false;
    bool ShouldSeedWaterWithCavernEdgesAtTopOfWater = true;
    bool DisallowEastWallCuts = false;
    bool DisallowSouthWallCuts = false;
    bool ShouldClearLaddersNextToNonWalls = false;

    int PercentageOfTheTimeToSeedTopSolidPlatformsInUndergroundsOrExteriors = 100; //AKA "LOTS O' PLATFORMS"
    int PercentageOfTheTimeToSeedTopSolidPlatformsInSkyExteriors = 0;
    int MinDistanceForInteriorEXPPickups = 40;

    int HallwaysAreConsideredTooShortIfLessThan = 4;

    int MinDistanceForDoorsFromBottomOfChunk = 0;

    string AlternateIfOnlyTwoOrLessDoors = "";

    //This is set by the various Step scripts themselves to tell processes below how big this thing is
    int CurrentWidth = 64;
    int CurrentHeight = 64;
    bool IsInterior = true;
    int NumberOfInteriorDoorsInward = 1;
    bool IsWorldMapOnLeft = false;
    bool ExitsToWorldMapOrParentDungeon = false;
    bool IsLastChunkOnGroundLevel = false;
    bool HasLinkToUndergroundSubDungeon;
    bool HasLinkToInteriorParent;
    bool HasLinkToExteriorFromInterior;
    bool IsBelowGroundLevel;

    int InteriorHangingLampsSeedEveryNumberOfTiles = 6;
    /// <summary>
    /// Defaults to -1 and is only replaced by SetVariablesFromUnderground, which copies the
    /// caller's TopSolidPlatformPercentage into it.
    /// </summary>
    int OverridingPercentageOfTheTimeToSeedTopSolidPlatformsInUndergroundsOrExteriors = -1;

    /// <summary>
    /// Turns a crate-defined puzzle area into red and blue puzzle planets. It needs at least 80
    /// crate cells and at least one crate with crates on all four sides. If either check fails, it
    /// reports to the developer and returns with every crate left as it was.
    /// </summary>
    private void SwapInPuzzlePlanetsForCrates(MersenneTwister Random) {

        FindAllTilesOfTypes(Crates);
        if (workingCells.Count < 80) {
            ZenmevelDebugging.TellTheDeveloper("Invalid puzzle room definition!  Only " + workingCells.Count + " crates defined, and 80 are required.");
            return;
        }

        bool foundOne = false;
        for (int i = 0; i < workingCells.Count; i++) {
            ChunkScriptStampCell cell = workingCells[i];
            if (TileAdjacentToOnAllSides(cell, false, Crates)) {
                foundOne = true;
                break;
            }
        }

        if (!foundOne) {
            ZenmevelDebugging.TellTheDeveloper("Invalid puzzle room definition!  At least one crate must be surrounded on all 4 sides by other crates!");
            return;
        }

        //at this point we should be good go to
        int number = workingCells.Count / 2;
        // Every crate becomes blue first, so the random pass below only has to choose which cells
        // turn red.
        for (int i = 0; i < workingCells.Count; i++) {
            ChunkScriptStampCell cell = workingCells[i];
            cell.Variable = PuzzlePlanetBlue;
        }
        // Each chosen cell is removed from the list, so no cell can be picked twice and exactly
        // number cells become red.
        while (workingCells.Count > 0 && number > 0) {
            ChunkScriptStampCell cell = workingCells[Random.Next(0, workingCells.Count)];
            cell.Variable = PuzzlePlanetRed;
            number--;
            workingCells.Remove(cell);
        }
        // The list must be cleared here because other passes fill workingCells and read it.
        workingCells.Clear();
    }

    
    /// <summary>
    /// Places at most one interior switch. It takes the entity seed cell with the smallest Y whose
    /// two tiles at Y-1 and Y-2 are both background wall. Cells touching water or lava are skipped.
    /// If no cell qualifies, no switch is placed.
    /// </summary>
    private void SeedInteriorSwitchLocationAtVeryTop(MersenneTwister Random) {
        FindAllTilesOfTypes( EntitySeedAny, InteriorEntitySeedAny, EntityAndGroundBGSeedAny);
        if (workingCells.Count == 0)
            return;

        // Sorting by ascending Y makes the loop reach the topmost candidates first. List.Sort is
        // not stable, so candidates in the same row come out in no fixed order.
        workingCells.Sort(delegate(ChunkScriptStampCell v1, ChunkScriptStampCell v2) {
            return v1.Y.CompareTo(v2.Y);
        });

        //find the first location from the top that is a background wall two over
        for (int i = 0; i < workingCells.Count; i++) {
            ChunkScriptStampCell cell = workingCells[i];

            if (TileAdjacentTo(cell, WaterOrLava, WaterOrLavaTopSolidPlatform))
                continue;
            
            //if there's background wall two above us, set it to a switch and stop
            if (TileMatches(cell, 0, -1, BackgroundWall) &&
                TileMatches(cell, 0, -2, BackgroundWall)) {
                cell.Variable = InteriorSwitch;
                break;
            }
        }

        workingCells.Clear();
    }

    /// <summary>
    /// Scans every row from StartingY down to the last row and replaces each water or lava tile,
    /// including water/lava top platforms, with VariableToSet. If StartingY is at or past
    /// CurrentHeight, nothing changes.
    /// </summary>
    private void ClearAnyWaterLowerThanThisY(int StartingY, ChunkScriptVariable VariableToSet) {
        for (int y = StartingY; y < CurrentHeight; y++) {
            for (int x = 0; x < CurrentWidth; x++) {
                if ( TileMatchesByIndex(x, y, WaterOrLava, WaterOrLavaTopSolidPlatform)) {
                    SetTileByIndex(x, y, VariableToSet, true);
                }
            }
        }
    }

    /// <summary>
    /// Interior entity seeds are the preferred candidates. Plain entity seeds are used only when no
    /// interior seeds exist at all.
    /// </summary>
    private void SeedInteriorEXPPickupsAtVeryEnd(MersenneTwister Random) {
        FindAllTilesOfTypes(InteriorEntitySeedAny); 
        if (workingCells.Count == 0)
            FindAllTilesOfTypes(EntitySeedAny); //try the backup
        if (workingCells.Count == 0)
            return;

        //the FindAllTiles was filling workingCells, so we need to copy those into workingCells2 before it gets reused
        workingCells2.Clear();
        for (int i = 0; i < workingCells.Count; i++) {
            workingCells2.Add(workingCells[i]);
        }
        workingCells.Clear();

        // Each successful placement raises the counter, so at most 101 pickups get placed before
        // the loop returns.
        int exitsLastCheckedPlacements = 0;
        while (SeedInteriorEXPPickupsAtVeryEndInner(Random)) {
            if (++exitsLastCheckedPlacements > 100)
                return; //bad stuff happenned
        }
    }

    /// <summary>
    /// Places one EXP pickup and returns true if it found a spot. The distance sources are doors,
    /// the switch and pickups placed earlier. Because of that, each new pickup lands as far as
    /// possible from everything already seeded.
    /// </summary>
    private bool SeedInteriorEXPPickupsAtVeryEndInner(MersenneTwister Random) {
        FindAllTilesOfTypes(InteriorDoorOutward, InteriorDoorInward, InteriorSwitch, InteriorDoorToExterior, InteriorEXPPickupLocation);
        if (workingCells.Count == 0)
            return false; //no switch, oh well

        //clear all working tiles for FindDistancesFromWorkingCells
        for (int i = 0; i < MapGrid.Count; i++) {
            MapGrid[i].WorkingInt = -1;
        }

        FindDistancesFromWorkingCells(InteriorEntitySeedAny, InteriorSwitch, 
            InteriorDoorToExterior, InteriorHangingLamp,
            InteriorHangingTrap, InteriorLadder,
            InteriorDoorInward, InteriorDoorOutward, 
            InteriorDoorToExterior, InteriorGoodieLocation,
            BackgroundWall, BackgroundWallBlockedToBosses, EntitySeedAny);

        int highestDistance = 0;
        ChunkScriptStampCell bestCell = null;
        //now find the EXP location with the highest working int
        for (int i = workingCells2.Count - 1; i >= 0; i--) {
            ChunkScriptStampCell cell = workingCells2[i];
            if (cell.Variable != InteriorEntitySeedAny &&
                cell.Variable != EntitySeedAny)
                continue;

            int dist = cell.WorkingInt;
            // A distance of 0 or less means the fill never reached the cell, or left it at its
            // reset value, so it cannot be used.
            if (dist <= 0)
                continue; //unreachable location
            if (dist > highestDistance) {
                highestDistance = dist;
                bestCell = workingCells2[i];
            }
        }
        // With the default minimum of 40, a farthest reachable candidate at distance 35 ends the
        // seeding, even if candidates remain.
        if (bestCell == null || highestDistance < MinDistanceForInteriorEXPPickups)
            return false; //didn't find the max distance
        bestCell.Variable = InteriorEXPPickupLocation;
        return true;
    }

    List<ChunkScriptStampCell> oldMapGrid = null;
    int numberOfTilesDug = 0;

    public List<List<ChunkScriptStampCell>> CellsByGroup = null;

    public InteriorGenerationStyle GenerationStyle = InteriorGenerationStyle.None;
    /// <summary>
    /// A flat list of every cell in the chunk. Distance passes reset it and read from it through
    /// each cell's WorkingInt.
    /// </summary>
    public List<ChunkScriptStampCell> MapGrid = new List<ChunkScriptStampCell>();
    public List<int> MapGridIndexesByRow = new List<int>();

    /// <summary>
    /// Sets up the underground case. IsUnderground is set and IsInterior is cleared, and
    /// IsBelowGroundLevel is forced to true. The platform percentage goes into the overriding
    /// field. The optional log line starts with "U", followed by the arguments separated by commas.
    /// </summary>
    public void SetVariablesFromUnderground(int Width, int Height, int NumberOfInteriorDoorsInward, bool ExitsToWorldMapOrParentDungeon, int TopSolidPlatformPercentage,
            bool HasLinkToUndergroundSubDungeon, bool LogDebug) {
        CurrentWidth = Width;
        CurrentHeight = Height;
        IsInterior = false;
        IsUnderground = true;

        this.NumberOfInteriorDoorsInward = NumberOfInteriorDoorsInward;
        this.ExitsToWorldMapOrParentDungeon = ExitsToWorldMapOrParentDungeon;
        this.OverridingPercentageOfTheTimeToSeedTopSolidPlatformsInUndergroundsOrExteriors = TopSolidPlatformPercentage;
        this.HasLinkToUndergroundSubDungeon = HasLinkToUndergroundSubDungeon;

        IsBelowGroundLevel = true; // underground
        if (LogDebug)
            UnityEngine.Debug.Log("U," + Width + "," + Height + "," + NumberOfInteriorDoorsInward + "," +
                ExitsToWorldMapOrParentDungeon + "," + TopSolidPlatformPercentage + "," + HasLinkToUndergroundSubDungeon);
    }

    /// <summary>
    /// Sets up the exterior case. It leaves IsBelowGroundLevel, the link to an interior parent and
    /// the overriding platform percentage alone, so those keep whatever earlier calls or field
    /// defaults set. The log line starts with "E".
    /// </summary>
    public void SetVariablesFromExterior(int Width, int Height, 
        int NumberOfInteriorDoorsInward, bool ExitsToWorldMapOrParentDungeon,
        bool IsLastChunkOnGroundLevel, bool IsWorldMapOnLeft,
        bool HasLinkToUndergroundSubDungeon, bool LogDebug) {
        CurrentWidth = Width;
        CurrentHeight = Height;
        IsInterior = false;
        IsUnderground = false;

        this.NumberOfInteriorDoorsInward = NumberOfInteriorDoorsInward;
        this.ExitsToWorldMapOrParentDungeon = ExitsToWorldMapOrParentDungeon;
        this.IsLastChunkOnGroundLevel = IsLastChunkOnGroundLevel;
        this.IsWorldMapOnLeft = IsWorldMapOnLeft;
        this.HasLinkToUndergroundSubDungeon = HasLinkToUndergroundSubDungeon;
        if (LogDebug)
            UnityEngine.Debug.Log("E," + Width + "," + Height + "," + NumberOfInteriorDoorsInward + "," +
                ExitsToWorldMapOrParentDungeon + "," + IsLastChunkOnGroundLevel + "," + IsWorldMapOnLeft + "," + HasLinkToUndergroundSubDungeon);
    }

    /// <summary>
    /// Sets up the interior case. It is the only setup that records a link to an exterior or to an
    /// interior parent, and it takes IsBelowGroundLevel from the caller. The log line starts with
    /// "I".
    /// </summary>
    public void SetVariablesFromInterior(int Width, int Height, int NumberOfInteriorDoorsInward,
        bool HasLinkToExteriorFromInterior,
        bool HasLinkToInteriorParent, bool IsBelowGroundLevel,
        bool LogDebug) {


        CurrentWidth = Width;
        CurrentHeight = Height;
        IsInterior = true;
        IsUnderground = false;
        this.NumberOfInteriorDoorsInward = NumberOfInteriorDoorsInward;

        this.HasLinkToExteriorFromInterior = HasLinkToExteriorFromInterior;
        this.HasLinkToInteriorParent = HasLinkToInteriorParent;
        this.IsBelowGroundLevel = IsBelowGroundLevel;

        if (LogDebug)
            UnityEngine.Debug.Log("I," + Width + "," + Height + "," + NumberOfInteriorDoorsInward + "," +
                HasLinkToExteriorFromInterior + "," + HasLinkToInteriorParent + "," + IsBelowGroundLevel);
    }
    public override void ReadFromNode(Region Region, DungeonMetadata Dungeon, XmlNode Node) {
    }
}
#endregion
