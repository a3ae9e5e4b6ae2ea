/*
 * Late tile-rewriting passes on the chunk grid. Two passes add vertical top-solid platform
 * columns, in water or lava or in undefined sky cells, beside the top edge of ground. One turns a
 * single entity seed cell, part way out from the first outdoor entrance, into a lost-windstorm
 * spawn. One keeps cutting straight rock passages between contiguous groups of open tiles until
 * the groups merge or progress stalls. The windstorm pass shares the workingCells and
 * workingCells2 lists that FindAllTilesOfTypes fills, while the passage cutter rebuilds
 * CellsByGroup before each attempt, marks tried cells with WorkingBool and clears all groups when
 * it finishes.
 */
using System.Collections.Generic;

public partial class ChunkScriptStep_InteriorGeneration : ChunkScriptStep {

    /// <summary>
    /// Turns downward runs of water or lava into WaterOrLavaTopSolidPlatform, starting one row
    /// below the top surface of ground that sits directly left or right of the column.
    /// </summary>
    void AddUnderwaterTopSolidPlatformsAtVeryEnd(MersenneTwister Random)
    {
        // A percentage of zero or less turns the pass off before the grid is scanned.
        if (PercentageOfTheTimeToSeedTopSolidPlatformsInUndergroundsOrExteriors <= 0)
            return;


        int totalHeight = 0;

        foreach (var v in MapGrid)
        {
            // Both v and the cell above it must be liquid, so a column only starts under open
            // liquid and never under a ceiling.
            if (!TileMatches(v, WaterOrLava) || !TileMatches(v, 0, -1, WaterOrLava))
                continue;
            // && binds tighter than ||, so this reads as two cases: the upper-left cell is ground
            // with no ground above it, or the same holds on the right. The side ground's top row
            // must therefore be exactly one row above v.
            if (!(TileMatches(v, -1, -1, Ground, GroundNotToDig, GroundWithCavernEdge, GroundWithPlants,
                AngledNoSeedGroundWithCavernEdgeAndBackground, AngledNoSeedGroundWithCavernEdgeAndBackgroundCavernEdge,
                AngledYesSeedGroundWithCavernEdgeAndBackground, AngledYesSeedGroundWithCavernEdgeAndBackgroundCavernEdge,
                AngledYesSeedGroundWithPlants)
                && !TileMatches(v, -1, -2, Ground, GroundNotToDig, GroundWithCavernEdge, GroundWithPlants,
                AngledNoSeedGroundWithCavernEdgeAndBackground, AngledNoSeedGroundWithCavernEdgeAndBackgroundCavernEdge,
                AngledYesSeedGroundWithCavernEdgeAndBackground, AngledYesSeedGroundWithCavernEdgeAndBackgroundCavernEdge,
                AngledYesSeedGroundWithPlants)
                || TileMatches(v, 1, -1, Ground, GroundNotToDig, GroundWithCavernEdge, GroundWithPlants,
                AngledNoSeedGroundWithCavernEdgeAndBackground, AngledNoSeedGroundWithCavernEdgeAndBackgroundCavernEdge,
                AngledYesSeedGroundWithCavernEdgeAndBackground, AngledYesSeedGroundWithCavernEdgeAndBackgroundCavernEdge,
                AngledYesSeedGroundWithPlants)
                && !TileMatches(v, 1, -2, Ground, GroundNotToDig, GroundWithCavernEdge, GroundWithPlants,
                AngledNoSeedGroundWithCavernEdgeAndBackground, AngledNoSeedGroundWithCavernEdgeAndBackgroundCavernEdge,
                AngledYesSeedGroundWithCavernEdgeAndBackground, AngledYesSeedGroundWithCavernEdgeAndBackgroundCavernEdge,
                AngledYesSeedGroundWithPlants))
                )
                continue;

            // Requires three more liquid or platform cells below v, so every candidate has at
            // least four such cells from v downward.
            if (!TileMatches(v, 0, -1, WaterOrLava) || !TileMatches(v, 0, 1, WaterOrLava, WaterOrLavaTopSolidPlatform)
                || !TileMatches(v, 0, 2, WaterOrLava, WaterOrLavaTopSolidPlatform)
                || !TileMatches(v, 0, 3, WaterOrLava, WaterOrLavaTopSolidPlatform))
                continue;

            // Values of 100 or more skip the roll. Otherwise Random.Next(0, 100) yields 0 to 99,
            // so a value of 30 lets the cell through on rolls 0 to 29, about 30 percent of the
            // time.
            if (PercentageOfTheTimeToSeedTopSolidPlatformsInUndergroundsOrExteriors < 100)
                if (Random.Next(0, 100) >= PercentageOfTheTimeToSeedTopSolidPlatformsInUndergroundsOrExteriors)
                    continue;




            // The fill walks down from v while the current cell is liquid and the one below it is
            // liquid or platform. With liquid in rows 0 to 5 and ground in row 6, rows 0 to 4 are
            // converted and row 5 stays liquid. Converted cells no longer match WaterOrLava, so
            // later visits to them fail the first test.
            totalHeight = 0;
            for (; TileMatches(v, 0, totalHeight, WaterOrLava)
                && TileMatches(v, 0, totalHeight + 1, WaterOrLava, WaterOrLavaTopSolidPlatform); totalHeight++) // heightCriteria
            {
                SetTile(v, 0, totalHeight, WaterOrLavaTopSolidPlatform, true);
            }
        }
    }

    /// <summary>
    /// Sky counterpart of the underwater pass: NotYetDefined takes the place of liquid and
    /// SkyTopSolidPlatform is the result, with its own percentage.
    /// </summary>
    void AddSkyTopSolidPlatformsAtVeryEnd(MersenneTwister Random)
    {
        if (PercentageOfTheTimeToSeedTopSolidPlatformsInSkyExteriors <= 0)
            return;

        int totalHeight = 0;

        foreach (var v in MapGrid)
        {
            if (!TileMatches(v, NotYetDefined))
                continue;
            // Unlike the underwater test, the side ground here is level with v and has no ground
            // above it, so the column starts beside the top row of the neighbouring ground.
            if (!(TileMatches(v, -1, 0, Ground, GroundNotToDig, GroundWithCavernEdge, GroundWithPlants,
                AngledNoSeedGroundWithCavernEdgeAndBackground, AngledNoSeedGroundWithCavernEdgeAndBackgroundCavernEdge,
                AngledYesSeedGroundWithCavernEdgeAndBackground, AngledYesSeedGroundWithCavernEdgeAndBackgroundCavernEdge,
                AngledYesSeedGroundWithPlants)
                && !TileMatches(v, -1, -1, Ground, GroundNotToDig, GroundWithCavernEdge, GroundWithPlants,
                AngledNoSeedGroundWithCavernEdgeAndBackground, AngledNoSeedGroundWithCavernEdgeAndBackgroundCavernEdge,
                AngledYesSeedGroundWithCavernEdgeAndBackground, AngledYesSeedGroundWithCavernEdgeAndBackgroundCavernEdge,
                AngledYesSeedGroundWithPlants)
                || TileMatches(v, 1, 0, Ground, GroundNotToDig, GroundWithCavernEdge, GroundWithPlants,
                AngledNoSeedGroundWithCavernEdgeAndBackground, AngledNoSeedGroundWithCavernEdgeAndBackgroundCavernEdge,
                AngledYesSeedGroundWithCavernEdgeAndBackground, AngledYesSeedGroundWithCavernEdgeAndBackgroundCavernEdge,
                AngledYesSeedGroundWithPlants)
                && !TileMatches(v, 1, -1, Ground, GroundNotToDig, GroundWithCavernEdge, GroundWithPlants,
                AngledNoSeedGroundWithCavernEdgeAndBackground, AngledNoSeedGroundWithCavernEdgeAndBackgroundCavernEdge,
                AngledYesSeedGroundWithCavernEdgeAndBackground, AngledYesSeedGroundWithCavernEdgeAndBackgroundCavernEdge,
                AngledYesSeedGroundWithPlants))
                )
                continue;

            // The cell above must be open, and the three cells below must be open or already
            // platform.
            if (!TileMatches(v, 0, -1, NotYetDefined) || !TileMatches(v, 0, 1, NotYetDefined, SkyTopSolidPlatform)
                || !TileMatches(v, 0, 2, NotYetDefined, SkyTopSolidPlatform)
                || !TileMatches(v, 0, 3, NotYetDefined, SkyTopSolidPlatform))
                continue;

            if (PercentageOfTheTimeToSeedTopSolidPlatformsInSkyExteriors < 100)
                if (Random.Next(0, 100) >= PercentageOfTheTimeToSeedTopSolidPlatformsInSkyExteriors)
                    continue;




            totalHeight = 0;
            // Same fill rule as the underwater pass: the last open cell above a non-open,
            // non-platform tile stays NotYetDefined.
            for (; TileMatches(v, 0, totalHeight, NotYetDefined)
                && TileMatches(v, 0, totalHeight + 1, NotYetDefined, SkyTopSolidPlatform); totalHeight++) // heightCriteria
            {
                SetTile(v, 0, totalHeight, SkyTopSolidPlatform, true);
            }
        }
    }

    /// <summary>
    /// Picks one entity seed cell reachable from the outdoor entrance and at least half way along
    /// the range of reached distances, then retypes it as a lost-windstorm location.
    /// </summary>
    void SeedWindstormLostAtLocationAtVeryEnd(MersenneTwister Random)
    {
        ChunkScriptStampCell cellToSpawnLostWindstorm;

        // The first entrance or cross-chunk tile in workingCells becomes the distance origin, so
        // which one is picked follows FindAllTilesOfTypes' ordering.
        FindAllTilesOfTypes(OutdoorWorldMapEntrance, OutdoorCrossChunkInward, OutdoorCrossChunkOutward);
        if (workingCells.Count == 0)
            return;
        cellToSpawnLostWindstorm = workingCells[0];

        // Seeds that allow a ground background are preferred; EntitySeedAny cells are used only
        // when none of those exist.
        FindAllTilesOfTypes(EntityAndGroundBGSeedAny);
        if (workingCells.Count == 0)
            FindAllTilesOfTypes(EntitySeedAny);
        if (workingCells.Count == 0)
            return;
        // The candidates are copied out because workingCells is the list that each
        // FindAllTilesOfTypes call refills.
        workingCells2.Clear();
        int i = 0;
        for (; i < workingCells.Count; i++)
            workingCells2.Add(workingCells[i]);

        // Distances from the origin are read back from each candidate's WorkingInt, over a walk
        // limited to the listed open, passage, entrance and seed types. When FloodWaterOrLava is
        // set, liquid becomes walkable; otherwise GroundBackground is simply listed twice.
        FindDistanceBetweenContiguousPoints(cellToSpawnLostWindstorm, true,
            NotYetDefined, GroundBackground, GroundBackgroundWithCavernEdge, GroundBackgroundBlockedToBosses, FloodWaterOrLava ? WaterOrLava : GroundBackground,
            UndergroundPassageInterInward, UndergroundPassageInterOutward, UndergroundPassageIntraDown, UndergroundPassageIntraUp, UndergroundGoodieLocation,
            EntityAndGroundBGSeedAny, EntitySeedAny,
            OutdoorWorldMapEntrance, OutdoorCrossChunkInward, OutdoorCrossChunkOutward,
            EntitySeedNonInteractiveOnly, EntityAndGroundBGSeedNonInteractiveOnly);

        int maxDistance = 0;
        // A start value that any real distance falls below.
        int minDistance = 100000;
        int dist;
        for (i = workingCells2.Count - 1; i >= 0; i--)
        {
            dist = workingCells2[i].WorkingInt;
            // Candidates with no positive distance are dropped and take no part in the minimum or
            // maximum.
            if (dist <= 0)
            {
                workingCells2.RemoveAt(i);
                continue;
            }
            if (dist > maxDistance)
                maxDistance = dist;
            if (dist < minDistance)
                minDistance = dist;
        }

        if (workingCells2.Count == 0)
            return;

        // The midpoint of the reached range: a minimum of 4 and a maximum of 20 give 4 + 16 / 2 =
        // 12. Integer division rounds down, so the target never exceeds maxDistance.
        int targetDistance = minDistance + (maxDistance - minDistance) / 2;
        if (targetDistance > maxDistance)
            targetDistance = maxDistance;
        // When the maximum equals the minimum or is one more, the target equals the minimum and
        // nothing is culled. With 4 and 20, only candidates at distance 12 or more remain.
        if (targetDistance > minDistance) // cull out entity spots close to the entrance
        {
            for (i = workingCells2.Count - 1; i >= 0; i--)
            {
                if (workingCells2[i].WorkingInt < targetDistance)
                    workingCells2.RemoveAt(i);
            }
        }

        if (workingCells2.Count == 0)
            return;
        // The upper bound of Random.Next is exclusive, so the index is always valid for the
        // non-empty list.
        var cell = workingCells2[Random.Next(0, workingCells2.Count)];

        // Seeds of the background kind get the background variant; EntitySeedAny fallbacks get the
        // sky variant.
        if (cell.Variable == EntityAndGroundBGSeedAny)
            cell.Variable = WindstormLostAtWithBackground;
        else
            cell.Variable = WindstormLostAtSky;

        // Emptied so the candidates do not linger for later users of the shared list.
        workingCells2.Clear();

    }

    /// <summary>
    /// Repeatedly joins separate groups of open background and platform tiles by digging a straight
    /// passage out of one group through Ground or GroundNotToDig, one passage per iteration.
    /// </summary>
    void CutInternalPassagesToConnectallSubCaverns(MersenneTwister MapRandom)
    {
        // Created on first use; SetContiguousTilesIntoGroups fills it.
        if (CellsByGroup == null)
            CellsByGroup = new List<List<ChunkScriptStampCell>>();

        int iterations = 0;
        int succeedingIterations = 0;

        do
        {
            iterations++;

            // Regrouped on every pass because the previous cut may have merged two groups.
            SetContiguousTilesIntoGroups(GroundBackground, GroundBackgroundBlockedToBosses, UndergroundTopSolidPlatform);

            #region ComeToTheLightStillInAlienShapePOE
            FourDirection initialDirection = FourDirection.North;
            FourDirection currentDirection = initialDirection;
            bool lightComing = false;
            ChunkScriptStampCell lightCell = null;

            List<ChunkScriptStampCell> comingFromTheDirtAliveIntoTheLightPOE;

            // Groups are tried in list order, and the first successful cut ends the scan, so each
            // iteration digs at most one passage.
            for (int i = 0; i < CellsByGroup.Count; i++)
            {
                comingFromTheDirtAliveIntoTheLightPOE = CellsByGroup[i];
                if (comingFromTheDirtAliveIntoTheLightPOE == null)
                    continue;

                // A random start direction; all four are tried in turn before the group is given
                // up.
                initialDirection = (FourDirection)MapRandom.Next(0, 4);
                currentDirection = initialDirection;

                lightComing = false;

                while (!lightComing)
                {
                    // WorkingBool is reset for each direction so that every cell is retried with
                    // the new direction.
                    for (int j = 0; j < comingFromTheDirtAliveIntoTheLightPOE.Count; j++)
                        comingFromTheDirtAliveIntoTheLightPOE[j].WorkingBool = false;
                    // The random index seeds FindNextUnusedCellInGroup, and the inner loop ends
                    // when it returns null.
                    var incoming = FindNextUnusedCellInGroup(comingFromTheDirtAliveIntoTheLightPOE, MapRandom.Next(0, comingFromTheDirtAliveIntoTheLightPOE.Count));
                    while (incoming != null)
                    {
                        switch (currentDirection)
                        {
                            case FourDirection.North:
                                // A cell qualifies only if its left or right neighbour is in the
                                // same group, which makes the opening at least two wide, and if
                                // the rock straight above passes
                                // TileInLineMatchesUntilGroupNumberChanges for this group.
                                if (GetTile(incoming, 1, 0).GroupNumber != incoming.GroupNumber // north to the light
                                    && GetTile(incoming, -1, 0).GroupNumber != incoming.GroupNumber
                                        || !TileInLineMatchesUntilGroupNumberChanges(incoming, 0, -1, 0, -1, incoming.GroupNumber, Ground, GroundNotToDig))
                                    break;
                                lightComing = true;
                                lightCell = GetTile(incoming, 0, -1);
                                // Digs upward until the first non-ground tile. The cell and its
                                // left neighbour are always cleared, the second cell to the left
                                // with 20 percent chance and the right neighbour with 60 percent,
                                // so the shaft is 2 to 4 cells wide.
                                while (lightCell != null && TileMatches(lightCell, Ground, GroundNotToDig))
                                {
                                    lightCell.Variable = GroundBackground;
                                    if (lightCell.CellToLeft != null)
                                    {
                                        lightCell.CellToLeft.Variable = GroundBackground;
                                        if (lightCell.CellToLeft.CellToLeft != null && MapRandom.Next(0, 100) < 20)
                                            lightCell.CellToLeft.CellToLeft.Variable = GroundBackground;
                                    }
                                    if (lightCell.CellToRight != null && MapRandom.Next(0, 100) < 60)
                                        lightCell.CellToRight.Variable = GroundBackground;
                                    lightCell = lightCell.CellAbove;
                                }
                                break;
                            case FourDirection.East:
                                // With this flag set, eastward cuts never happen and the scan
                                // moves on to the next direction.
                                if (DisallowEastWallCuts)
                                    break;
                                // Needs a same-group cell above or below, and both v's row and the
                                // row beneath it must pass the line test, so the tunnel is two
                                // cells high.
                                if (GetTile(incoming, 0, 1).GroupNumber != incoming.GroupNumber
                                        && GetTile(incoming, 0, -1).GroupNumber != incoming.GroupNumber
                                    || !TileInLineMatchesUntilGroupNumberChanges(incoming, 1, 0, 1, 0, incoming.GroupNumber, Ground, GroundNotToDig)
                                    || !TileInLineMatchesUntilGroupNumberChanges(incoming, 1, 1, 1, 0, incoming.GroupNumber, Ground, GroundNotToDig))
                                    break;
                                lightComing = true;
                                lightCell = GetTile(incoming, 1, 0);
                                // Each step clears a two-high column and moves right; it stops as
                                // soon as either cell is not ground.
                                while (lightCell != null && TileMatches(lightCell, Ground, GroundNotToDig) && TileMatches(lightCell.CellBelow, Ground, GroundNotToDig))
                                {
                                    lightCell.Variable = GroundBackground;
                                    if (lightCell.CellBelow != null)
                                        lightCell.CellBelow.Variable = GroundBackground;
                                    lightCell = lightCell.CellToRight;
                                }
                                break;
                            case FourDirection.West:
                                // The west cut mirrors east: the same side-cell test and two rows
                                // of rock that both reach another group, walking left.
                                if (GetTile(incoming, 0, 1).GroupNumber != incoming.GroupNumber
                                        && GetTile(incoming, 0, -1).GroupNumber != incoming.GroupNumber
                                    || !TileInLineMatchesUntilGroupNumberChanges(incoming, -1, 0, -1, 0, incoming.GroupNumber, Ground, GroundNotToDig)
                                    || !TileInLineMatchesUntilGroupNumberChanges(incoming, -1, 1, -1, 0, incoming.GroupNumber, Ground, GroundNotToDig))
                                    break;
                                lightComing = true;
                                lightCell = GetTile(incoming, -1, 0);
                                while (lightCell != null && TileMatches(lightCell, Ground, GroundNotToDig) && TileMatches(lightCell.CellBelow, Ground, GroundNotToDig))
                                {
                                    lightCell.Variable = GroundBackground;
                                    if (lightCell.CellBelow != null)
                                        lightCell.CellBelow.Variable = GroundBackground;
                                    lightCell = lightCell.CellToLeft;
                                }
                                break;
                            case FourDirection.South:
                                // With this flag set, southward cuts never happen.
                                if (DisallowSouthWallCuts)
                                    break;
                                // The same qualifying test as north, checking the rock line below
                                // instead of above.
                                if (GetTile(incoming, 1, 0).GroupNumber != incoming.GroupNumber // south to the light
                                    && GetTile(incoming, -1, 0).GroupNumber != incoming.GroupNumber
                                        || !TileInLineMatchesUntilGroupNumberChanges(incoming, 0, 1, 0, 1, incoming.GroupNumber, Ground, GroundNotToDig))
                                    break;
                                lightComing = true;
                                lightCell = GetTile(incoming, 0, 1);
                                // Digs downward with the same random widening as the north shaft.
                                while (lightCell != null && TileMatches(lightCell, Ground, GroundNotToDig))
                                {
                                    lightCell.Variable = GroundBackground;
                                    if (lightCell.CellToLeft != null)
                                    {
                                        lightCell.CellToLeft.Variable = GroundBackground;
                                        if (lightCell.CellToLeft.CellToLeft != null && MapRandom.Next(0, 100) < 20)
                                            lightCell.CellToLeft.CellToLeft.Variable = GroundBackground;
                                    }
                                    if (lightCell.CellToRight != null && MapRandom.Next(0, 100) < 60)
                                        lightCell.CellToRight.Variable = GroundBackground;
                                    lightCell = lightCell.CellBelow;
                                }
                                break;
                        }

                        // A successful cut leaves the cell loop here, and then the direction and
                        // group loops below.
                        if (lightComing)
                            break;

                        // Marks the cell as tried so FindNextUnusedCellInGroup moves on to another
                        // one.
                        incoming.WorkingBool = true;
                        incoming = FindNextUnusedCellInGroup(comingFromTheDirtAliveIntoTheLightPOE, MapRandom.Next(0, comingFromTheDirtAliveIntoTheLightPOE.Count));
                    }
                    if (lightComing)
                        break;

                    // Advances through the enum and wraps at FourDirection.Length. Arriving back
                    // at the start direction means the group has no cut left, and the scan moves
                    // to the next group.
                    currentDirection++;
                    if (currentDirection == FourDirection.Length)
                        currentDirection = FourDirection.North;
                    if (currentDirection == initialDirection)
                        break;

                }
                if (lightComing)
                    break;
            }

            #endregion

            // Counts consecutive iterations without a cut; any cut resets the count.
            if (lightComing)
                succeedingIterations = 0;
            else
                succeedingIterations++;

            // Regrouped after the attempt so the loop condition sees the current number of groups.
            SetContiguousTilesIntoGroups(GroundBackground, GroundBackgroundBlockedToBosses, UndergroundTopSolidPlatform);

        } while (CellsByGroup.Count > 1 && iterations < 400 && succeedingIterations < 5);
        // Reached when one group remains, after 400 iterations, or after 5 iterations in a row
        // without a cut; the group data is then cleared.
        ClearAllTileGroups();
    }
}
