/*
 * Reshapes the interior tile grid and then places special spots in it. Each clean-up method sweeps
 * every cell of MapGrid, tests the cell and neighbours at fixed X/Y offsets against tile sets, and
 * rewrites tiles with SetTile. It repeats whole sweeps until one changes nothing, so a rewrite can
 * set up further matches. The placement methods share the workingCells and workingCells2 lists:
 * FindAllTilesOfTypes fills workingCells, candidates are copied to workingCells2, and
 * FindDistanceBetweenContiguousPoints leaves a WorkingInt on cells that is read to pick the
 * farthest candidate.
 */
using System;

public partial class ChunkScriptStep_InteriorGeneration : ChunkScriptStep
{
    /// <summary>
    /// A "wall-like" tile here is BackgroundWall, BackgroundWallBlockedToBosses, InteriorLadder or
    /// Crates; the filler is Crates when ConvertTooShortHallwayPiecesToCrates is set, else
    /// BackgroundWall. A floor cell capped by a short run of wall-like tiles toward negative Y
    /// either has that run lengthened by one or has the floor cell itself filled.
    /// </summary>
    void ClearTooShortHallways()
    {
        // Below 3 the method does nothing; at 3 the one- and two-tile patterns run, and from 4 up
        // the three-tile pattern runs too.
        if (this.HallwaysAreConsideredTooShortIfLessThan < 3) return;

        // The sweep restarts after any change, because filling one tile can complete a pattern at
        // a cell already passed in this sweep.
        var changedCount = 0;
        do
        {
            changedCount = 0;
            ChunkScriptStampCell cell;
            for (var i = 0; i < MapGrid.Count; i++) {
                cell = MapGrid[i];

                #region Remove single-wide EAST 'blunt-ends'
                // Floor with exactly one wall-like tile at Y-1 and a tile at Y-2 that is not
                // wall-like.
                if (TileMatches(cell, Floor, FloorAngledWithStairs) &&
                    TileMatches(cell, 0, -1, BackgroundWall, BackgroundWallBlockedToBosses, InteriorLadder, Crates) &&
                    !TileMatches(cell, 0, -2, BackgroundWall, BackgroundWallBlockedToBosses, InteriorLadder, Crates))
                {
                    // Example: cell at Y=8 is floor, Y=7 wall, Y=6 open, and Y=5 is floor,
                    // wall-like or Rubble; Y=6 is filled, so the run becomes two tall and the
                    // double-wide pattern takes over on the next sweep.
                    if (cell.Y >= 5 && TileMatches(cell, 0, -3, Floor, FloorAngledWithStairs, BackgroundWall, BackgroundWallBlockedToBosses, InteriorLadder, Crates, Rubble))
                    {
                        //just to deal with some weird cases
                        SetTile(cell, 0, -2, ConvertTooShortHallwayPiecesToCrates ? Crates : BackgroundWall, true);
                        changedCount++;
                    }
                    else if (TileMatches(cell, 0, 1, Floor, FloorAngledWithStairs, BackgroundWall, BackgroundWallBlockedToBosses, InteriorLadder, Crates))
                    {
                        // When Y+1 is floor or wall-like the floor cell itself is filled, so the
                        // short run now reaches it.
                        SetTile(cell, ConvertTooShortHallwayPiecesToCrates ? Crates : BackgroundWall, true);
                        changedCount++;
                    }
                }
                #endregion Remove single-wide EAST 'blunt-ends'

                #region Remove double-wide EAST 'blunt-ends'
                // Same idea one tile longer: wall-like at Y-1 and Y-2, not at Y-3; the lengthening
                // branch needs Y of at least 6 to look at Y-4.
                if (TileMatches(cell, Floor, FloorAngledWithStairs) &&
                    TileMatches(cell, 0, -1, BackgroundWall, BackgroundWallBlockedToBosses, InteriorLadder, Crates) &&
                    TileMatches(cell, 0, -2, BackgroundWall, BackgroundWallBlockedToBosses, InteriorLadder, Crates) &&
                    !TileMatches(cell, 0, -3, BackgroundWall, BackgroundWallBlockedToBosses, InteriorLadder, Crates))
                {
                    if (cell.Y >= 6 && TileMatches(cell, 0, -4, Floor, FloorAngledWithStairs, BackgroundWall, BackgroundWallBlockedToBosses, InteriorLadder, Crates, Rubble))
                    {
                        //just to deal with some weird cases
                        SetTile(cell, 0, -3, ConvertTooShortHallwayPiecesToCrates ? Crates : BackgroundWall, true);
                        changedCount++;
                    }
                    else if (TileMatches(cell, 0, 1, Floor, FloorAngledWithStairs, BackgroundWall, BackgroundWallBlockedToBosses, InteriorLadder, Crates))
                    {
                        SetTile(cell, ConvertTooShortHallwayPiecesToCrates ? Crates : BackgroundWall, true);
                        changedCount++;

                        // After filling the cell, each side neighbour with the same
                        // floor-under-wall-like shape is filled as well, so the stub is removed
                        // across its width.
                        if (TileMatches(cell, -1, 0, Floor, FloorAngledWithStairs) &&
                            TileMatches(cell, -1, -1, BackgroundWall, BackgroundWallBlockedToBosses, InteriorLadder, Crates) &&
                            TileMatches(cell, -1, 1, Floor, FloorAngledWithStairs, BackgroundWall, BackgroundWallBlockedToBosses, InteriorLadder, Crates))
                        {
                            SetTile(cell, -1, 0, ConvertTooShortHallwayPiecesToCrates ? Crates : BackgroundWall, true);
                            changedCount++;
                        }
                        if (TileMatches(cell, 1, 0, Floor, FloorAngledWithStairs) &&
                            TileMatches(cell, 1, -1, BackgroundWall, BackgroundWallBlockedToBosses, InteriorLadder, Crates) &&
                            TileMatches(cell, 1, 1, Floor, FloorAngledWithStairs, BackgroundWall, BackgroundWallBlockedToBosses, InteriorLadder, Crates))
                        {
                            SetTile(cell, 1, 0, ConvertTooShortHallwayPiecesToCrates ? Crates : BackgroundWall, true);
                            changedCount++;
                        }
                    }
                }
                #endregion Remove double-wide EAST 'blunt-ends'

                #region Remove double-wide WEST 'blunt-ends'
                // Three wall-like tiles at Y-1 to Y-3 with Y-4 not wall-like; this pattern only
                // runs when the threshold is 4 or more.
                if (this.HallwaysAreConsideredTooShortIfLessThan >= 4 &&
                    TileMatches(cell, Floor, FloorAngledWithStairs) &&
                    TileMatches(cell, 0, -1, BackgroundWall, BackgroundWallBlockedToBosses, InteriorLadder, Crates) &&
                    TileMatches(cell, 0, -2, BackgroundWall, BackgroundWallBlockedToBosses, InteriorLadder, Crates) &&
                    TileMatches(cell, 0, -3, BackgroundWall, BackgroundWallBlockedToBosses, InteriorLadder, Crates) &&
                    !TileMatches(cell, 0, -4, BackgroundWall, BackgroundWallBlockedToBosses, InteriorLadder, Crates))
                {
                    if (cell.Y >= 7 && TileMatches(cell, 0, -5, Floor, FloorAngledWithStairs, BackgroundWall, BackgroundWallBlockedToBosses, InteriorLadder, Crates, Rubble))
                    {
                        //just to deal with some weird cases
                        SetTile(cell, 0, -4, ConvertTooShortHallwayPiecesToCrates ? Crates : BackgroundWall, true);
                        changedCount++;
                    }
                    else if (TileMatches(cell, 0, 1, Floor, FloorAngledWithStairs, BackgroundWall, BackgroundWallBlockedToBosses, InteriorLadder, Crates))
                    {
                        SetTile(cell, ConvertTooShortHallwayPiecesToCrates ? Crates : BackgroundWall, true);
                        changedCount++;

                        if (TileMatches(cell, -1, 0, Floor, FloorAngledWithStairs) &&
                            TileMatches(cell, -1, -1, BackgroundWall, BackgroundWallBlockedToBosses, InteriorLadder, Crates) &&
                            TileMatches(cell, -1, 1, Floor, FloorAngledWithStairs, BackgroundWall, BackgroundWallBlockedToBosses, InteriorLadder, Crates))
                        {
                            SetTile(cell, -1, 0, ConvertTooShortHallwayPiecesToCrates ? Crates : BackgroundWall, true);
                            changedCount++;
                        }
                        if (TileMatches(cell, 1, 0, Floor, FloorAngledWithStairs) &&
                            TileMatches(cell, 1, -1, BackgroundWall, BackgroundWallBlockedToBosses, InteriorLadder, Crates) &&
                            TileMatches(cell, 1, 1, Floor, FloorAngledWithStairs, BackgroundWall, BackgroundWallBlockedToBosses, InteriorLadder, Crates))
                        {
                            SetTile(cell, 1, 0, ConvertTooShortHallwayPiecesToCrates ? Crates : BackgroundWall, true);
                            changedCount++;
                        }
                    }
                }
                #endregion Remove double-wide WEST 'blunt-ends'
            }
        }
        while (changedCount > 0);
    }

    /// <summary>
    /// For a wall-like cell with floor at Y+1, converts a floor tile beside or diagonally beside
    /// the cell, toward negative Y, into BackgroundWall, regardless of the crates setting.
    /// </summary>
    void ClearTooNarrowSideHolesInInteriorFloors()
    {
        var changedCount = 0;
        do
        {
            changedCount = 0;
            ChunkScriptStampCell cell;
            for (var i = 0; i < MapGrid.Count; i++)
            {
                cell = MapGrid[i];
                // The test requires the cell to be wall-like and the tile at Y+1 to be floor or
                // angled stairs.
                if (TileMatches(cell, BackgroundWall, BackgroundWallBlockedToBosses, InteriorLadder, Crates) &&
                    TileMatches(cell, 0, 1, Floor, FloorAngledWithStairs))
                {
                    // The four checks form an else-if chain: left at Y-1, right at Y-1, left at
                    // Y-2, right at Y-2; per cell per sweep only the first match is filled, and
                    // later sweeps pick up the rest.
                    if (TileMatches(cell, -1, 0, BackgroundWall, BackgroundWallBlockedToBosses, InteriorLadder, Crates) &&
                        TileMatches(cell, -1, -1, Floor, FloorAngledWithStairs))
                    {
                        SetTile(cell, -1, -1, BackgroundWall, true);
                        changedCount++;
                    }
                    else if (TileMatches(cell, 1, 0, BackgroundWall, BackgroundWallBlockedToBosses, InteriorLadder, Crates) &&
                        TileMatches(cell, 1, -1, Floor, FloorAngledWithStairs))
                    {
                        SetTile(cell, 1, -1, BackgroundWall, true);
                        changedCount++;
                    }
                    else if (TileMatches(cell, -1, -1, BackgroundWall, BackgroundWallBlockedToBosses, InteriorLadder, Crates) &&
                        TileMatches(cell, -1, -2, Floor, FloorAngledWithStairs))
                    {
                        SetTile(cell, -1, -2, BackgroundWall, true);
                        changedCount++;
                    }
                    else if (TileMatches(cell, 1, -1, BackgroundWall, BackgroundWallBlockedToBosses, InteriorLadder, Crates) &&
                        TileMatches(cell, 1, -2, Floor, FloorAngledWithStairs))
                    {
                        SetTile(cell, 1, -2, BackgroundWall, true);
                        changedCount++;
                    }
                }
            }
        }
        while (changedCount > 0);
    }

    /// <summary>
    /// Finds a gap exactly two tiles tall of wall or ladder (Crates do not count) between solid
    /// tiles at Y-1 and Y+2, and opens one bounding tile to BackgroundWall so the gap grows.
    /// </summary>
    void ClearInteriorLowOverheads()
    {
        var changedCount = 0;
        do
        {
            changedCount = 0;
            ChunkScriptStampCell cell;
            for (var i = 0; i < MapGrid.Count; i++) {
                cell = MapGrid[i];
                if (TileMatches(cell, BackgroundWall, BackgroundWallBlockedToBosses, InteriorLadder) &&
                    TileMatches(cell, 0, 1, BackgroundWall, BackgroundWallBlockedToBosses, InteriorLadder) &&
                    TileMatches(cell, 0, 2, Floor, FloorAngledWithStairs, Blocks, Rubble, InteriorLadder) &&
                    TileMatches(cell, 0, -1, Floor, FloorAngledWithStairs, Blocks, Rubble))
                {
                    // Example: floor at Y-2 and Y-1, wall at Y and Y+1, floor at Y+2; Y-1 becomes
                    // wall, giving a three-tall gap, and no cell in it matches again because a
                    // wall now sits where a solid tile is required.
                    if (TileMatches(cell, 0, -2, Floor, FloorAngledWithStairs, Blocks, Rubble))
                    {
                        SetTile(cell, 0, -1, BackgroundWall, true);
                        changedCount++;
                    }
                    else if (TileMatches(cell, 0, 3, Floor, FloorAngledWithStairs, Blocks, Rubble))
                    {
                        // Tried only when Y-2 is not solid; opening Y+2 requires Y+3 to be solid
                        // so that a solid tile still bounds the gap there.
                        SetTile(cell, 0, 2, BackgroundWall, true);
                        changedCount++;
                    }
                }
            }
        }
        while (changedCount > 0);
    }

    /// <summary>
    /// A BackgroundWall or InteriorLadder cell next to Crates at Y-1 or Y+1 becomes Crates;
    /// repeated sweeps spread crates through the whole vertical run of such tiles touching a crate.
    /// BackgroundWallBlockedToBosses stops the spread.
    /// </summary>
    void SeedCratesUnderCratesInside()
    {
        var changedCount = 0;
        do
        {
            changedCount = 0;
            ChunkScriptStampCell cell;
            for (var i = 0; i < MapGrid.Count; i++)
            {
                cell = MapGrid[i];
                if (TileMatches(cell, BackgroundWall, InteriorLadder) &&
                    (TileMatches(cell, 0, -1, Crates) || TileMatches(cell, 0, 1, Crates)))
                {
                    SetTile(cell, Crates, true);
                    changedCount++;
                }
            }
        }
        while (changedCount > 0);
    }

    /// <summary>
    /// Angled stairs at Y-1 of a wall or ladder cell become BackgroundWall; the new wall then
    /// exposes any stairs at Y-2 on the next sweep, so a column of stairs is cleared step by step.
    /// </summary>
    void ClearAngledStairsOverNothing()
    {
        var changedCount = 0;
        do
        {
            changedCount = 0;
            ChunkScriptStampCell cell;
            for (var i = 0; i < MapGrid.Count; i++) {
                cell = MapGrid[i];
                if (TileMatches(cell, BackgroundWall, BackgroundWallBlockedToBosses, InteriorLadder) &&
                    TileMatches(cell, 0, -1, FloorAngledWithStairs))
                {
                    SetTile(cell, 0, -1, BackgroundWall, true);
                    changedCount++;
                }
            }
        }
        while (changedCount > 0);
    }

    /// <summary>
    /// Puts the InteriorSwitch on the entity seed farthest from the door, then turns hanging traps
    /// and lamps reachable from the switch, at its row or lower Y, into BackgroundWall.
    /// </summary>
    void SeedInteriorSwitchLocationAtVeryEnd(MersenneTwister Random)
    {
        FindAllTilesOfTypes(InteriorDoorOutward);
        if (workingCells.Count == 0)
        {
            FindAllTilesOfTypes(InteriorDoorInward);
            if (workingCells.Count == 0) return;
        }
        // Outward doors are preferred; only when there are none are inward doors used, and the
        // first cell found is the start of the distance search.
        var doorCell = workingCells[0];
        FindAllTilesOfTypes(InteriorEntitySeedAny);
        if (workingCells.Count == 0)
        {
            FindAllTilesOfTypes(EntitySeedAny);
        }
        if (workingCells.Count == 0) return;

        workingCells2.Clear();
        // The candidate seeds are kept in workingCells2, and after the search each candidate's
        // distance is read from its WorkingInt.
        for (var i = 0; i < workingCells.Count; i++) workingCells2.Add(workingCells[i]);

        // The listed tile types are passed to the search together with the door as its start.
        FindDistanceBetweenContiguousPoints(doorCell, true,
            InteriorEntitySeedAny, InteriorLadder,
            InteriorDoorInward, InteriorDoorOutward, InteriorDoorToExterior, InteriorGoodieLocation,
            BackgroundWall, BackgroundWallBlockedToBosses, EntitySeedAny);

        var longest = 0;
        ChunkScriptStampCell longestCell = null;
        // The scan runs from the last index with a strict greater-than, so on ties the highest
        // index wins: WorkingInts [0, 7, 3, 7] pick index 3, and a WorkingInt of 0 or below is
        // never picked.
        for (var i = workingCells2.Count - 1; i >= 0; i--)
        {
            var temp = workingCells2[i].WorkingInt;
            if (temp > 0)
            {
                if (temp > longest)
                {
                    longest = temp;
                    longestCell = workingCells2[i];
                }
            }
        }
        workingCells2.Clear();
        if (longestCell == null) return;

        // The switch tile is written before the second search, and InteriorSwitch is among the
        // types passed to that search.
        longestCell.Variable = InteriorSwitch;

        // Without any hanging trap or lamp the method ends here, with the switch already placed.
        FindAllTilesOfTypes(InteriorHangingTrap, InteriorHangingLamp);
        if (workingCells.Count == 0) return;
        workingCells2.Clear();
        for (var i = 0; i < workingCells.Count; i++) workingCells2.Add(workingCells[i]);

        FindDistanceBetweenContiguousPoints(longestCell, true, InteriorSwitch, InteriorEntitySeedAny, InteriorHangingLamp, InteriorHangingTrap, BackgroundWall, BackgroundWallBlockedToBosses);
        ChunkScriptStampCell cell = null;
        for (var i = workingCells2.Count - 1; i >= 0; i--)
        {
            cell = workingCells2[i];
            // Only traps or lamps with a positive distance from the switch and a Y no greater than
            // the switch's Y are replaced.
            if (cell.WorkingInt > 0 && cell.Y <= longestCell.Y)
            {
                cell.Variable = BackgroundWall;
            }
        }
        workingCells2.Clear();
    }

    /// <summary>
    /// Same farthest-seed-from-door selection as the switch placement, but it writes InteriorNPC
    /// and then empties both shared lists.
    /// </summary>
    void SeedInteriorNPCRescueLocationAtVeryEnd(MersenneTwister Random)
    {
        FindAllTilesOfTypes(InteriorDoorOutward);
        if (workingCells.Count == 0)
        {
            FindAllTilesOfTypes(InteriorDoorInward);
            if (workingCells.Count == 0) return;
        }
        var doorCell = workingCells[0];
        FindAllTilesOfTypes(InteriorEntitySeedAny);
        if (workingCells.Count == 0)
        {
            FindAllTilesOfTypes(EntitySeedAny);
        }
        if (workingCells.Count == 0) return;

        workingCells2.Clear();
        for (var i = 0; i < workingCells.Count; i++) workingCells2.Add(workingCells[i]);

        FindDistanceBetweenContiguousPoints(doorCell, true,
            InteriorEntitySeedAny, InteriorLadder,
            InteriorDoorInward, InteriorDoorOutward, InteriorDoorToExterior, InteriorGoodieLocation,
            BackgroundWall, BackgroundWallBlockedToBosses, EntitySeedAny);

        var longest = 0;
        ChunkScriptStampCell longestCell = null;
        for (var i = workingCells2.Count - 1; i >= 0; i--)
        {
            var temp = workingCells2[i].WorkingInt;
            if (temp > 0)
            {
                if (temp > longest)
                {
                    longest = temp;
                    longestCell = workingCells2[i];
                }
            }
        }
        workingCells2.Clear();
        if (longestCell == null) return;

        longestCell.Variable = InteriorNPC;

        workingCells.Clear();
        workingCells2.Clear();
    }

    /// <summary>
    /// Tries seeds from highest Y to lowest and puts the NPC on the first one not adjacent to water
    /// or lava, then calls ClearAnyWaterLowerThanThisY with that Y and GroundBackground; if every
    /// seed touches water or lava, nothing is placed.
    /// </summary>
    void SeedUndergroundNPCRescueLocationAtVeryBottom(MersenneTwister Random)
    {
        FindAllTilesOfTypes(EntitySeedAny, InteriorEntitySeedAny, EntityAndGroundBGSeedAny);
        if (workingCells.Count == 0) return;
        // Descending sort by Y, so workingCells[0] holds the largest Y.
        workingCells.Sort((v1, v2) => v2.Y.CompareTo(v1.Y));
        for (var i = 0; i < workingCells.Count; i++)
        {
            var cell = workingCells[i];
            if (TileAdjacentTo(cell, WaterOrLava, WaterOrLavaTopSolidPlatform)) { }
            else
            {
                cell.Variable = InteriorNPC;
                this.ClearAnyWaterLowerThanThisY(cell.Y, this.GroundBackground);
                break;
            }
        }
        workingCells.Clear();
    }

    /// <summary>
    /// Tries seeds from lowest Y upward and places InteriorSwitch on the first one that is not
    /// adjacent to water or lava and has GroundBackground at both Y-1 and Y-2; if none qualifies,
    /// nothing is placed.
    /// </summary>
    void SeedUndergroundSwitchLocationAtVeryTop(MersenneTwister Random)
    {
        FindAllTilesOfTypes(EntitySeedAny, InteriorEntitySeedAny, EntityAndGroundBGSeedAny);
        if (workingCells.Count == 0) return;
        workingCells.Sort((v1, v2) => v1.Y.CompareTo(v2.Y));
        for (var i = 0; i < workingCells.Count; i++)
        {
            var cell = workingCells[i];
            // Seeds touching water or lava are skipped by the empty branch, and the loop moves on
            // to the next Y.
            if (TileAdjacentTo(cell, WaterOrLava, WaterOrLavaTopSolidPlatform)) { }
            else if (
                TileMatches(cell, 0, -1, GroundBackground) &&
                TileMatches(cell, 0, -2, GroundBackground))
            {
                cell.Variable = InteriorSwitch;
                break;
            }
        }
        workingCells.Clear();
    }
}
