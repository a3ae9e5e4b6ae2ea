using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Instructions to the ChunkScriptInterpreter for performing a step of
/// interior dungeon generation
/// </summary>
public partial class ChunkScriptStep_InteriorGeneration : ChunkScriptStep
{
    /// <summary>
    /// Only call this after ClearBitsOfGroundSmallerThan has been called
    /// </summary>
    private void CreateGroundCrustToAvoidCaverns(int ChanceForNonPlateuCrust,
        int MinHeightToDig, int MaxHeightToDig, MersenneTwister Random)
    {
        ChunkScriptStampCell cell;

        // if ground to air transition has an air or discontinuity,
        // generate variable height ground so explorer doesn't get
        // confused by nothing between the ground and top of screen
        int RandomSurfaceLevel = 0;
        for (int Column = 0; Column < MapGrid.Count; Column++)
        {
            cell = MapGrid[Column];
            if (cell.Variable == Ground)
            {
                // Only surface ground tiles with nothing solid directly above are crusted.
                if (!TileMatches(cell, 0, -1, Ground, GroundNotToDig))
                {
                    // A neighbour that is solid but itself has open space above is a step in the
                    // surface, and a crust is always added there; flat tops are crusted only by
                    // ChanceForNonPlateuCrust percent.
                    if ((TileMatches(cell, -1, 0, Ground, GroundNotToDig) &&
                        !TileMatches(cell, -1, -1, Ground, GroundNotToDig)) ||
                        (TileMatches(cell, 1, 0, Ground, GroundNotToDig) &&
                        !TileMatches(cell, 1, -1, Ground, GroundNotToDig)))
                    {
                        // The upper bound is exclusive, hence + 1, so heights range from
                        // MinHeightToDig to MaxHeightToDig inclusive; with 0 as the minimum, a
                        // draw of 0 adds no crust.
                        RandomSurfaceLevel = Random.Next(MinHeightToDig, MaxHeightToDig + 1);
                        // Offsets are positive, so the crust is laid from this tile downward as
                        // GroundNotToDig rather than built upward.
                        for (int i = 0; i < RandomSurfaceLevel; i++) SetTile(cell, 0, i, GroundNotToDig);
                    }
                    else
                    {
                        if (Random.Next(0, 100) < ChanceForNonPlateuCrust)
                        {
                            RandomSurfaceLevel = Random.Next(MinHeightToDig, MaxHeightToDig + 1);
                            for (int i = 0; i < RandomSurfaceLevel; i++) SetTile(cell, 0, i, GroundNotToDig);
                        }
                    }
                }
            }
        } 
    }

    private void InsureAllCavernsConnectedToSky(MersenneTwister Random)
    {
        if (!ShouldInsureAllCavernsConnectedToSky) return;

        ChunkScriptStampCell cell;
        ChunkScriptStampCell CellAbove;
        List<ChunkScriptStampCell> Group;

        SetContiguousTilesIntoGroups(NotYetDefined, GroundBackground);
        int IterationsLeftBeforeGivingUp = 10;
        int IterationsOnColumnLeftBeforeGivingUp = 100;
        bool Skip = false;
        // Groups are rebuilt after every change, so the loop stops when only one open group
        // remains or after 10 attempts; a group that cannot be connected may be filled with Ground
        // and so removed from the next grouping.
        while (CellsByGroup != null && CellsByGroup.Count > 1 && IterationsLeftBeforeGivingUp > 0)
        {
            // Index 1 is taken as the first cavern because group 0 is assumed to be the open-air
            // group; if that ordering does not hold, the sky group itself could be dug from or
            // filled.
            Group = CellsByGroup[1]; // assume first group is a non-open-air group
            cell = Group[Random.Next(0, Group.Count)]; // randomly pick cell in group

            IterationsOnColumnLeftBeforeGivingUp = 100;
            Skip = false;
            // Columns within 3 tiles of either edge are rejected; a group lying entirely in those
            // columns exhausts the 100 retries and is filled in below.
            while (cell.X <= 3 || cell.X >= CurrentWidth - 3) // avoid hole choice at worldmap edge
            {
                cell = Group[Random.Next(0, Group.Count)];
                IterationsOnColumnLeftBeforeGivingUp--;
                if (!(IterationsOnColumnLeftBeforeGivingUp > 0))
                {
                    // give up, and skip this group
                    Skip = true;
                    break;
                }
            }
            if (Skip)
            {
                // Filling the group with Ground removes it from the next grouping, so the outer
                // loop still makes progress.
                for (int i = 0; i < Group.Count; i++) Group[i].Variable = Ground;
            }
            else
            {
                // Walks from the row just above the chosen cell up to row 0, converting solid
                // tiles to background until it reaches the map edge, an undefined cell, or an open
                // cell belonging to a different group.
                for (int i = cell.Y - 1; i >= 0; i--)
                {
                    // for best appearance, this choice maybe should not be random,
                    // and instead determined by factors like average width of caverns,
                    // so that: cavernA -> cavernB, only an end or apex connection 
                    CellAbove = GetTile(cell, 0, i - cell.Y); // climb upward one at a time along column

                    if (CellAbove == null || CellAbove.Variable == null) break;
                    else if (CellAbove.Variable == NotYetDefined || CellAbove.Variable == GroundBackground)
                    {
                        // stop once an open cell of another group is reached
                        if (CellAbove.GroupNumber != cell.GroupNumber) break;
                    }
                    else
                    {
                        // else make cavern ground into background as we go upwards
                        CellAbove.Variable = GroundBackground;

                        // since sky can't touch a diagonal tile, need to remove adjacent ground tile if present
                        if (CellAbove.CellToRight != null && (CellAbove.CellToRight.Variable == Ground || CellAbove.CellToRight.Variable == GroundNotToDig))
                            CellAbove.CellToRight.Variable = GroundBackground;
                        else if (CellAbove.CellToLeft != null && (CellAbove.CellToLeft.Variable == Ground || CellAbove.CellToLeft.Variable == GroundNotToDig))
                            CellAbove.CellToLeft.Variable = GroundBackground;
                    }
                }
            }

            ClearAllTileGroups();
            SetContiguousTilesIntoGroups(NotYetDefined, GroundBackground);

            IterationsLeftBeforeGivingUp--;
        }
        ClearAllTileGroups();
    }

    private void FillInAnyRemainingUnconnectedCavernsToSky()
    {
        if (!ShouldAlwaysFillInAnyUnconnectedUndergrounds) return;

        // This check runs before the grouping below, so it returns early whenever groups were left
        // cleared by an earlier step.
        if (CellsByGroup == null) return;

        SetContiguousTilesIntoGroups(NotYetDefined, GroundBackground);
        List<ChunkScriptStampCell> Group;
        // Every open group except index 0 is filled with Ground, so any cavern still unconnected
        // after InsureAllCavernsConnectedToSky is sealed.
        for (int i = 1; i < CellsByGroup.Count; i++) // skip main group
        {
            Group = CellsByGroup[i];
            for (int j = 0; j < Group.Count; j++) Group[j].Variable = Ground;
        }
        ClearAllTileGroups();
    }

    private void ClearTooSmallBitsOfGround()
    {
        if (ClearBitsOfGroundSmallerThan <= 0) return;

        // must include chains like Ground | GroundNotToDig | Ground
        SetContiguousTilesIntoGroups(Ground, GroundNotToDig, GroundWithCavernEdge, GroundWithPlants);

        if (CellsByGroup == null) return;

        List<ChunkScriptStampCell> Group;
        ChunkScriptStampCell cell;
        for (int i = 0; i < CellsByGroup.Count; i++)
        {
            Group = CellsByGroup[i];
            // Groups with fewer cells than the threshold are removed; for example with a threshold
            // of 4, a 3-cell chunk of ground is cleared and a 4-cell one is kept.
            if (Group.Count < ClearBitsOfGroundSmallerThan)
            {
                for (int j = 0; j < Group.Count; j++)
                {
                    cell = Group[j];
                    if (ShouldConvertAllGroundBackgroundsToSky) cell.Variable = NotYetDefined;
                    else cell.Variable = GroundBackground;
                }
            }
        }
        ClearAllTileGroups();
    }

    private void ClearTooSmallBitsOfGroundBackground(MersenneTwister Random)
    {
        if ((PercentChanceOfClearingSmallGroundBackgroundSection <= 0 || // i.e. 75
            ShouldConsiderGroundBackgroundSmallWhenSmallerThan <= 0) &&  // i.e. 10
            ShouldConsiderGroundBackgroundTinyWhenSmallerThan <= 0)      // i.e. 5
            return;

        SetContiguousTilesIntoGroups(GroundBackground);

        if (CellsByGroup == null) return;

        List<ChunkScriptStampCell> Group;
        ChunkScriptStampCell cell;
        for (int i = 0; i < CellsByGroup.Count; i++)
        {
            Group = CellsByGroup[i];
            // Tiny groups are always cleared; small groups, at or above the tiny threshold but
            // below the small one, are cleared only with
            // PercentChanceOfClearingSmallGroundBackgroundSection odds, e.g. 75 means
            // Random.Next(0, 100) < 75.
            if (Group.Count < ShouldConsiderGroundBackgroundTinyWhenSmallerThan)
            {
                for (int j = 0; j < Group.Count; j++)
                {
                    cell = Group[j];
                    cell.Variable = NotYetDefined;
                }
            }
            else if (Group.Count < ShouldConsiderGroundBackgroundSmallWhenSmallerThan &&
                Random.Next(0, 100) < PercentChanceOfClearingSmallGroundBackgroundSection)
            {
                for (int j = 0; j < Group.Count; j++)
                {
                    cell = Group[j];
                    cell.Variable = NotYetDefined;
                }
            }
        }
        ClearAllTileGroups();
    }

    /// <summary>
    /// This eliminates underhang, which is not so much a "cave" or even "cavern" as it allows
    /// the ground to pretend it is a cave system
    /// </summary>
    private void SmoothOutAllUndergroundSectionsToSurface()
    {
        int Count = 0;
        ChunkScriptStampCell cell;

        do
        {
            Count = 0;

            for (int i = 0; i < MapGrid.Count; i++)
            {
                cell = MapGrid[i];
                // A solid tile beside background has up to three solid tiles above it dug out per
                // pass; the loop repeats until a pass changes nothing, so the overhang is cut all
                // the way up to the surface.
                if (TileMatches(cell, Ground, GroundNotToDig) && // actual underground portion isn't background or top-most solid platform
                    (TileMatches(cell, -1, 0, GroundBackground) || TileMatches(cell, 1, 0, GroundBackground)))
                {
                    if (TileMatches(cell, 0, -1, Ground, GroundNotToDig))
                    {
                        SetTile(cell, 0, -1, GroundBackground);
                        Count++;
                    }
                    if (TileMatches(cell, 0, -2, Ground, GroundNotToDig))
                    {
                        SetTile(cell, 0, -2, GroundBackground);
                        Count++;
                    }
                    if (TileMatches(cell, 0, -3, Ground, GroundNotToDig))
                    {
                        SetTile(cell, 0, -3, GroundBackground);
                        Count++;
                    }
                }
            }
        }
        while (Count > 0);
    }

    /// <summary>
    /// This is to compensate for a possible deep entrance cavern, through which
    /// the player could have exited ChunkOldDown
    /// </summary>
    private void RebuildGroundUnderEntranceAndExit()
    {
        int Count = 0;

        // left edge entrance or cross-chunk transition to re-seal ground under
        int Column = 0;
        ///note: assumes IsWorldMapOnLeft
        int EndColumn = 5;

        // Despite the name, this returns the first matching row found scanning from row 0, i.e.
        // the smallest Y in the first column that has a match, which is the topmost transition
        // tile.
        int HighestY = FindLowestMatchingTileYInColumns(Column, EndColumn,
            OutdoorCrossChunkInward, OutdoorCrossChunkOutward, OutdoorWorldMapEntrance);

        // The body only ever writes GroundNotToDig, so the second pass finds nothing to change and
        // the loop runs at most twice.
        do
        {
            Count = 0;

            for (int row = HighestY+1; row < CurrentHeight; row++) // plus 1 to avoid removing the transition tile
            {
                // Columns 0 to 4 are sealed here, wider than the 0 to EndColumn range searched for
                // the transition tile only by coincidence of both being five.
                for (int i = 0; i < 5; i++)
                {
                    if (!TileMatchesByIndex(i, row, Ground, GroundNotToDig))
                    {
                        SetTileByIndex(i, row, GroundNotToDig);
                        Count++;
                    }
                }
            }
        }
        while (Count > 0);

        if (ShouldSmoothRebuiltGroundUnderEntranceAndExit) // this is after hole-wideners of CleanGroundHoles
        {
            int Index = 4; // go near Entrance
            // Each pass moves one column further inward and one row lower, so the rebuilt ground
            // forms a one-tile-per-column slope away from the entrance instead of a sheer wall;
            // the loop ends once the row passes CurrentHeight.
            while (HighestY < CurrentHeight)
            {
                HighestY++;
                // Index starts at 4 and is incremented before use, so the slope begins at column
                // 5, just past the five columns sealed above.
                Index++;
                do
                {
                    Count = 0;

                    for (int row = HighestY + 1; row < CurrentHeight; row++) // plus 1 to avoid removing the transition tile
                    {
                        if (!TileMatchesByIndex(Index, row, Ground, GroundNotToDig))
                        {
                            SetTileByIndex(Index, row, GroundNotToDig);
                            Count++;
                        }
                    }
                }
                while (Count > 0);
            }
        }

        // right edge exit/cross-chunk transition to re-seal ground under
        ///note: assumes IsWorldMapOnLeft
        Column = CurrentWidth - 5;
        EndColumn = CurrentWidth - 1;

        HighestY = FindLowestMatchingTileYInColumns(Column, EndColumn,
            OutdoorCrossChunkInward, OutdoorCrossChunkOutward, OutdoorWorldMapEntrance);

        do
        {
            Count = 0;

            for (int row = HighestY + 1; row < CurrentHeight; row++) // plus 1 to avoid removing the transition tile
            {
                // The last five columns, CurrentWidth - 5 to CurrentWidth - 1, matching the
                // searched range.
                for (int i = CurrentWidth-5; i < CurrentWidth; i++)
                {
                    if (!TileMatchesByIndex(i, row, Ground, GroundNotToDig))
                    {
                        SetTileByIndex(i, row, GroundNotToDig);
                        Count++;
                    }
                }
            }
        }
        while (Count > 0);

        if (ShouldSmoothRebuiltGroundUnderEntranceAndExit) // this is after hole-wideners of CleanGroundHoles
        {
            int Index = CurrentWidth - 5; // go near Entrance
            while (HighestY < CurrentHeight)
            {
                HighestY++;
                // Mirrors the left side: starting at CurrentWidth - 5 and decrementing first, the
                // slope begins at CurrentWidth - 6, just inside the five sealed columns.
                Index--;
                do
                {
                    Count = 0;

                    for (int row = HighestY + 1; row < CurrentHeight; row++) // plus 1 to avoid removing the transition tile
                    {
                        if (!TileMatchesByIndex(Index, row, Ground, GroundNotToDig))
                        {
                            SetTileByIndex(Index, row, GroundNotToDig);
                            Count++;
                        }
                    }
                }
                while (Count > 0);
            }
        }
    }

    private void ClearTooShortHolesInGround()
    {
        int Count = 0;
        ChunkScriptStampCell cell;
        do
        {
            Count = 0;

            for (int i = 0; i < MapGrid.Count; i++)
            {
                cell = MapGrid[i];
                // A one-tall background gap between solid tiles is heightened, downward if the
                // floor is diggable, otherwise upward.
                if (TileMatches(cell, GroundBackground) && TileMatches(cell, 0, -1, Ground, GroundNotToDig) &&
                    TileMatches(cell, 0, 1, Ground, GroundNotToDig))
                {
                    // GroundNotToDig below is left intact so no opening is made through protected
                    // floor.
                    if (!TileMatches(cell, 0, 1, GroundNotToDig)) // avoid 'down' exits
                    {
                        SetTile(cell, 0, 1, GroundBackground);
                        Count++;
                    }
                    else
                    {
                        SetTile(cell, 0, -1, GroundBackground);
                        Count++;
                    }
                }
            }
        }
        while (Count > 0);
    }

    private void ClearAnyOubliettes()
    {
        int Count = 0;
        ChunkScriptStampCell cell;
        do
        {
            Count = 0;

            for (int i = 0; i < MapGrid.Count; i++)
            {
                cell = MapGrid[i];
                // A one-wide vertical shaft is filled solid, and the repeat lets filling climb
                // until no such cell remains, which can seal the whole shaft.
                if (TileMatches(cell, GroundBackground, WaterOrLava, NotYetDefined) && TileMatches(cell, -1, 0, Ground, GroundNotToDig) &&
                    TileMatches(cell, 1, 0, Ground, GroundNotToDig))
                {
                    {
                        SetTile(cell, GroundNotToDig);
                        Count++;
                    }
                }
            }
        }
        while (Count > 0);
    }

    private void ClearTooNarrowSideHolesInGround()
    {
        int Count = 0;
        ChunkScriptStampCell cell;
        do
        {
            Count = 0;

            for (int i = 0; i < MapGrid.Count; i++)
            {
                cell = MapGrid[i];
                if (TileMatches(cell, GroundBackground) && TileMatches(cell, 0, 1, Ground, GroundNotToDig))
                {
                    // Catches a background cell with background to one side but solid ground above
                    // that neighbour, a passage only one tile tall at the side; it is opened
                    // downward when allowed, otherwise the tile above the neighbour is dug out.
                    if (TileMatches(cell, -1, 0, GroundBackground) && TileMatches(cell, -1, -1, Ground, GroundNotToDig))
                    {
                        if (!TileMatches(cell, 0, 1, GroundNotToDig)) // avoid 'down' exits
                        {
                            SetTile(cell, 0, 1, GroundBackground);
                            Count++;
                        }
                        else
                        {
                            SetTile(cell, -1, -1, GroundBackground);
                            Count++;
                        }
                    }
                    else if (TileMatches(cell, 1, 0, GroundBackground) && TileMatches(cell, 1, -1, Ground, GroundNotToDig))
                    {
                        if (!TileMatches(cell, 0, 1, GroundNotToDig)) // avoid 'down' exits
                        {
                            SetTile(cell, 0, 1, GroundBackground);
                            Count++;
                        }
                        else
                        {
                            SetTile(cell, 1, -1, GroundBackground);
                            Count++;
                        }
                    }
                }
            }
        }
        while (Count > 0);
    }

    private int FindLowestMatchingTileYInColumns(int StartColumn, int EndColumn,
        params ChunkScriptVariable[] DataTypes)
    {
        // Careful this function depends on CurrentHeight
        for (int Column = StartColumn; Column <= EndColumn; Column++)
        {
            for (int Row = 0; Row < CurrentHeight; Row++)
            {
                if (TileMatchesByIndex(Column, Row, DataTypes)) return Row;
            }
        }
        // Sentinel for "no transition tile found": it exceeds any CurrentHeight, so callers
        // looping from HighestY+1 to CurrentHeight do nothing and the while loops guarded by
        // HighestY < CurrentHeight never start.
        return 10000000;
    }
    
    /// <summary>
    /// Scans for 1 wide holes of background or platform with ground on both
    /// sides, then randomly picks one side and changes it to background,
    /// making the hole at least 2 wide.
    /// </summary>
    private void WidenTooSmallHolesInGround(MersenneTwister Random)
    {
        int Count = 0;
        ChunkScriptStampCell cell;
        do
        {
            Count = 0;

            for (int i = 0; i < MapGrid.Count; i++)
            {
                cell = MapGrid[i];
                if (TileMatches(cell, GroundBackground, UndergroundTopSolidPlatform) &&
                    (TileMatches(cell, 1, 0, Ground, GroundNotToDig) &&
                    TileMatches(cell, -1, 0, Ground, GroundNotToDig)))
                {
                    // The side is chosen at random, and the loop repeats until no one-wide hole
                    // remains, since widening can leave a new one-wide hole beside it.
                    if (Random.NextBool())
                    {
                        SetTile(cell, -1, 0, GroundBackground);
                        Count++;
                    }
                    else
                    {
                        SetTile(cell, 1, 0, GroundBackground);
                        Count++;
                    }
                }
            }
        }
        while (Count > 0);
    }

    // Note: this is sort of an error-prone choke-point, because it expects the
    // intended opening is at the index 0 side. Making it slightly wider would
    // be well worthwhile. It must be a 2-wide opening, else the xml screen edge flow-ctrl
    // need fancier calculations

    /// <summary>
    /// Based on what side of the screen the worldmap is located at, determines the
    /// topmost ground, and cuts back any material either above, or in the MinWidthOpposingCliff
    /// down to surface.
    /// </summary>
    private void SeedEntranceAtTopEdgeOfGround(
        int MinHeightOfOpposingCliff, int MaxHeightOfOpposingCliff,
        int MinWidthOfOpposingCliff, int MaxWidthOfOpposingCliff, MersenneTwister Random)
    {
        int Start = 0;
        int End = 0;
        ChunkScriptStampCell cell1, cell2;

        if (IsWorldMapOnLeft)
        {
            cell1 = GetTopmostTileOfTypesInColumn
                (2, true, Ground, GroundNotToDig, WaterOrLava); // index 2 is not 'tile 3', indexs start at 0

            // also seal the right portion of the screen when this is a Ground-level dungeon (aka Kirin Ruins)
            cell2 = GetTopmostTileOfTypesInColumn
                (CurrentWidth - 3, true, Ground, GroundNotToDig, WaterOrLava);
            if (cell1 == null || cell2 == null) return;

            // Everything left of the entrance column is levelled to the entrance surface height:
            // open above, undiggable below.
            for (int i = cell1.X; i >= 0; i--)
            {
                SetColumnAboveRow(i, cell1.Y, NotYetDefined, true);
                SetColumnBelowRow(i, cell1.Y, GroundNotToDig, true);
            }

            if (SealEntranceToParent)
            {
                Start = 0;
                // The extra 2 keeps the cliff from covering the 2-wide entrance columns' index
                // offset; Random.Next excludes the max, so the width is 2 + Min to 2 + Max - 1.
                End = 2 + Random.Next(MinWidthOfOpposingCliff, MaxWidthOfOpposingCliff);

                int RandomSurfaceLevel = 10000;
                for (int i = Start; i < End; i++)
                {
                    cell1 = GetTopmostTileOfTypesInColumn(i, true, Ground, GroundNotToDig);
                    if (cell1 == null) continue;
                    if (cell1.Y < RandomSurfaceLevel) RandomSurfaceLevel = cell1.Y;
                }

                // Fills in a higher plateau behind where the world map will go,
                // so that no possible entrance back into the chunk exists getting
                // around the world map
                for (int i = Start; i < End; i++)
                {
                    // Columns are filled solid to the top and then made undiggable, so no route
                    // exists around the world map; RandomSurfaceLevel computed above does not
                    // affect this result.
                    for(int j = 0; j < CurrentHeight; j++)
                    {
                       SetTileByIndex(i, j, Ground);
                    }
                    ReplaceAllTilesInColumn(i, Ground, GroundNotToDig, false);
                }
            }
            else SetTile(cell1, 0, -1, ExitsToWorldMapOrParentDungeon ?
                OutdoorWorldMapEntrance : OutdoorCrossChunkOutward);

            if (IsLastChunkOnGroundLevel)
            {
                Start = CurrentWidth - 2 - Random.Next(MinWidthOfOpposingCliff, MaxWidthOfOpposingCliff);
                End = CurrentWidth;
            }
            else
            {
                for (int i = cell2.X; i < CurrentWidth; i++)
                {
                    SetColumnAboveRow(i, cell2.Y, NotYetDefined, true);
                    SetColumnBelowRow(i, cell2.Y, GroundNotToDig, true);
                }
                // The marker goes one row above the topmost surface tile.
                SetTile(cell2, 0, -1, OutdoorCrossChunkInward);
                return;
            }
        }
        else
        {
            cell1 = GetTopmostTileOfTypesInColumn
                (CurrentWidth - 3, true, Ground, GroundNotToDig, WaterOrLava);
            cell2 = GetTopmostTileOfTypesInColumn
                (2, true, Ground, GroundNotToDig, WaterOrLava);
            if (cell1 == null || cell2 == null) return;

            for (int i = cell1.X; i < CurrentWidth ; i++)
            {
                SetColumnAboveRow(i, cell1.Y, NotYetDefined, true);
                SetColumnBelowRow(i, cell1.Y, GroundNotToDig, true);
            }

            if (SealEntranceToParent)
            {
                Start = CurrentWidth - 2 - Random.Next(MinWidthOfOpposingCliff, MaxWidthOfOpposingCliff);
                End = CurrentWidth;

                int RandomSurfaceLevel = 10000;
                for (int i = Start; i < End; i++)
                {
                    cell1 = GetTopmostTileOfTypesInColumn(i, true, Ground, GroundNotToDig);
                    if (cell1 == null) continue;
                    if (cell1.Y < RandomSurfaceLevel) RandomSurfaceLevel = cell1.Y;
                }

                for (int i = Start; i < End; i++)
                {
                    for (int j = 0; j < CurrentHeight; j++)
                    {
                        SetTileByIndex(i, j, Ground);
                    }
                    ReplaceAllTilesInColumn(i, Ground, GroundNotToDig, false);
                }
            }
            else SetTile(cell1, 0, -1, ExitsToWorldMapOrParentDungeon ?
                OutdoorWorldMapEntrance : OutdoorCrossChunkOutward);

            if (IsLastChunkOnGroundLevel)
            {
                Start = 0;
                End = 2 + Random.Next(MinWidthOfOpposingCliff, MaxWidthOfOpposingCliff);
            }
            else
            {
                for (int i = cell2.X; i >= 0; i--)
                {
                    SetColumnAboveRow(i, cell2.Y, NotYetDefined, true);
                    SetColumnBelowRow(i, cell2.Y, GroundNotToDig, true);
                }
                SetTile(cell2, 0, -1, OutdoorCrossChunkInward);
                return;
            }
        }

        // This level is computed but the filling below uses the full column height regardless.
        int ParamRandomSurfaceLevel = 10000;
        for (int i = Start; i < End; i++)
        {
            cell1 = GetTopmostTileOfTypesInColumn(i, true, Ground, GroundNotToDig);
            if (cell1 == null) continue;
            if (cell1.Y < ParamRandomSurfaceLevel) ParamRandomSurfaceLevel = cell1.Y;
        }

        for (int i = Start; i < End; i++)
        {
            for (int j = 0; j < CurrentHeight; j++)
            {
                SetTileByIndex(i, j, Ground); // assumes anything higher than the entrance will get swallowed up
            }
            ReplaceAllTilesInColumn(i, Ground, GroundNotToDig, false);
        }
    }

    /// <summary>
    /// If there are no entrances or open sky on this chunk, fall-back to provide one (or two) at the top.
    /// </summary>
    private void SeedEntranceAtTopEdgeOfGroundIfMissing()
    {
        // note: search radius is simply the result of testing, so adjust when simplifying or revising search!
        ChunkScriptStampCell cell1, cell2;
        if (IsWorldMapOnLeft)
        {
            cell1 = GetTopmostTileOfTypesInColumn(2, true, Ground, GroundNotToDig, WaterOrLava); // index 2 is not 'tile 3', indexs start at 0
            cell2 = GetTopmostTileOfTypesInColumn(CurrentWidth - 3, true, Ground, GroundNotToDig, WaterOrLava);
            if (cell1 != null) SetTile(cell1, 0, -1, ExitsToWorldMapOrParentDungeon ?
                OutdoorWorldMapEntrance : OutdoorCrossChunkOutward);

            // The last chunk on ground level gets no inward transition, since no further chunk
            // follows.
            if (cell2 != null && !IsLastChunkOnGroundLevel) SetTile(cell2, 0, -1, OutdoorCrossChunkInward);
        }
        else
        {
            cell1 = GetTopmostTileOfTypesInColumn(CurrentWidth - 3, true, Ground, GroundNotToDig, WaterOrLava);
            cell2 = GetTopmostTileOfTypesInColumn(2, true, Ground, GroundNotToDig, WaterOrLava);
            if (cell1 != null) SetTile(cell1, 0, -1, ExitsToWorldMapOrParentDungeon ?
                OutdoorWorldMapEntrance : OutdoorCrossChunkOutward);
            if (cell2 != null && !IsLastChunkOnGroundLevel) SetTile(cell2, 0, -1, OutdoorCrossChunkInward);
        }
    }
}
