/*
 * Works on the chunk's cell grid, where each cell's Variable holds a tile kind and Y grows
 * downward, since floors are checked at Y+1. It finds open 3x3 pockets on solid floor and chooses
 * among them: one becomes the chunk's passage, some go back to open background or water, and the
 * rest become goodie or inward-door spots. The other routines tidy the result. They group
 * contiguous tiles through SetContiguousTilesIntoGroups and CellsByGroup, then fill, solidify or
 * reopen each group, flood pits, stop water draining diagonally, and stack spaced-out crate
 * pyramids. Cells share the scratch lists workingCells and workingCells2 and the WorkingBool and
 * WorkingInt fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public partial class ChunkScriptStep_InteriorGeneration : ChunkScriptStep
{
    /// <summary>
    /// Gets every candidate from FindAllPotentialUndergroundPassageLocations, each one pre-marked
    /// IntraDown. In the first branch it picks a single passage cell, reverts some cells to open
    /// tiles and turns the rest into goodie spots. In the second branch it leaves
    /// NumberOfInteriorDoorsInward cells marked IntraDown and makes the others goodie spots or open
    /// tiles.
    /// </summary>
    private void SetUndergroundPassages(MersenneTwister Random, bool SeedIntraDungeon, bool SeedUp)
    {
        // intradungeon passages lead to a new point in the same dungeon
        // interdungeon passages lead to a new dungeon, either up or down

        FindAllPotentialUndergroundPassageLocations();

        // With no candidates nothing is marked, and the grid keeps whatever the search left.
        if (workingCells.Count <= 0)
            return;

        // sort the underground passages based on OutwardIntraDoorIndex

        if (OutwardIntraDoorIndexMustBeLeftmost || OutwardIntraDoorIndexMustBeRightmost)
        {
            // X-major order puts the leftmost column first, with ties broken by the higher row, so
            // index 0 and the last index serve the leftmost and rightmost constraints below.
            workingCells.Sort(delegate(ChunkScriptStampCell v1, ChunkScriptStampCell v2)
            {
                int ret = v1.X.CompareTo(v2.X);
                if (ret != 0)
                    return ret;
                return v1.Y.CompareTo(v2.Y);
            });
        }
        else
        {
            // Y-major order puts the highest row (smallest Y) first, so index 0 is the highest
            // candidate and the last index is the lowest.
            workingCells.Sort(delegate(ChunkScriptStampCell v1, ChunkScriptStampCell v2)
            {
                int ret = v1.Y.CompareTo(v2.Y);
                if (ret != 0)
                    return ret;
                return v1.X.CompareTo(v2.X);
            });
        }

        if (SeedUp || (!SeedIntraDungeon))
        {
            // the final exit tops out at the last 10% of the list (near the top of the chunk)

            int i = workingCells.Count / 10;
            if (SeedUp)
                i = Random.Next(0, i + 1);
            else
                i = Random.Next(workingCells.Count - i, workingCells.Count);

            // A placement constraint overrides the random pick; index 0 is the highest or leftmost
            // cell depending on which sort ran.
            if (OutwardIntraDoorIndexMustBeHighest || OutwardIntraDoorIndexMustBeLeftmost)
                i = 0;
            else if (OutwardIntraDoorIndexMustBeLowest || OutwardIntraDoorIndexMustBeRightmost)
                i = workingCells.Count - 1;
            else if (OutwardIntraDoorIndexMustBeCentral)
            {
                // Picks the candidate with the smallest Manhattan distance to the grid centre;
                // with width 20 and height 10 the centre is (10,5), and a cell at (12,4) scores 3.
                int cx = CurrentWidth / 2;
                int cy = CurrentHeight / 2;

                ChunkScriptStampCell c = null;
                int distance = 0;
                int smallestDistance = 100000;
                int bestOption = i;
                for (int j = 0; j < workingCells.Count; j++)
                {
                    c = workingCells[j];
                    distance = Math.Abs(c.X - cx) + Math.Abs(c.Y - cy);
                    // The strict comparison keeps the earliest of equally close cells in sort
                    // order; 100000 just acts as a starting maximum.
                    if (distance < smallestDistance)
                    {
                        bestOption = j;
                        smallestDistance = distance;
                    }
                }

                i = bestOption;
            }


            // Clamps an index equal to Count, which the range Next(Count, Count) can allow when
            // fewer than 10 cells make i zero.
            if (i >= workingCells.Count)
                i = workingCells.Count - 1;

            // SeedIntraDungeon reaches this branch only together with SeedUp, so an intra passage
            // always takes the upward marker.
            if (SeedIntraDungeon)
                workingCells[i].Variable = UndergroundPassageIntraUp;
            else
            {
                if (SeedUp)
                    workingCells[i].Variable = UndergroundPassageInterOutward;
                else
                    workingCells[i].Variable = UndergroundPassageInterInward;
            }

            // Removing the chosen cell keeps the goodie loops below from overwriting its marker.
            workingCells.RemoveAt(i);


            int numberToSeed = 0;

            // Zero goodies means every remaining candidate is reverted by the loop below.
            if ((MaxNumberGoodiesToSeed > 0) && !SkipSeedingUndergroundGoodies)
                numberToSeed = Random.Next(MinNumberGoodiesToSeed, MaxNumberGoodiesToSeed);

            // seed goodies
            ChunkScriptStampCell c2;
            bool top50Percent = true;
            // Draws random cells until numberToSeed remain, and each one drawn loses its passage
            // marker. It becomes water when water sits directly above it, so pools stay
            // continuous, and open background otherwise.
            while (numberToSeed < workingCells.Count)
            {
                // Draws alternate between the front half of the sorted list and the whole list, so
                // removals lean toward higher or leftward cells. Unless AlwaysPull is set, this
                // holds only while 30 or more cells remain. For example, with 40 cells the first
                // draw covers indices 0 to 19 and the next covers 0 to 39.
                if (top50Percent && (workingCells.Count >= (AlwaysPullUndergroundPassagesFromTop50Percent ? 5 : 30)))
                    i = Random.Next(0, workingCells.Count / 2);
                else
                    i = Random.Next(0, workingCells.Count);

                if (!AlwaysPullUndergroundPassagesFromTop50Percent)
                    top50Percent = !top50Percent;

                c2 = workingCells[i];
                if (TileMatches(c2, 0, -1, WaterOrLava))
                    c2.Variable = WaterOrLava;
                else
                    c2.Variable = GroundBackground;

                workingCells.RemoveAt(i);
            }

            // Every survivor becomes a goodie spot; taking from the end avoids shifting the list.
            while (workingCells.Count > 0)
            {
                i = workingCells.Count - 1;
                c2 = workingCells[i];
                c2.Variable = UndergroundGoodieLocation;
                workingCells.RemoveAt(i);
            }
        }
        
        else
        {
            // not bothering to even try to do the intradungeon passages here

            int i;
            // Adding the inward door count makes the loop below stop with goodies plus doors left,
            // and the next loop trims that to the door count.
            int numberToSeed = 0;

            if ((MaxNumberGoodiesToSeed > 0) && !SkipSeedingUndergroundGoodies)
                numberToSeed = Random.Next(MinNumberGoodiesToSeed, MaxNumberGoodiesToSeed);

            // seed goodies
            numberToSeed += NumberOfInteriorDoorsInward;

            ChunkScriptStampCell c2;
            bool top50Percent = true;
            // Same reverting rule as the upward branch, including water inheritance and half-list
            // alternation.
            while (numberToSeed < workingCells.Count)
            {
                if (top50Percent && (workingCells.Count >= (AlwaysPullUndergroundPassagesFromTop50Percent ? 5 : 30)))
                    i = Random.Next(0, workingCells.Count / 2);
                else
                    i = Random.Next(0, workingCells.Count);

                if (!AlwaysPullUndergroundPassagesFromTop50Percent)
                    top50Percent = !top50Percent;

                c2 = workingCells[i];
                if (TileMatches(c2, 0, -1, WaterOrLava))
                    c2.Variable = WaterOrLava;
                else
                    c2.Variable = GroundBackground;

                workingCells.RemoveAt(i);
            }

            // Cells drawn at random become goodie locations until NumberOfInteriorDoorsInward
            // cells remain; those are still marked IntraDown.
            while (NumberOfInteriorDoorsInward < workingCells.Count)
            {
                i = Random.Next(0, workingCells.Count);

                c2 = workingCells[i];
                c2.Variable = UndergroundGoodieLocation;

                workingCells.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// A candidate is a cell that is open in a block three wide and three high (cell row plus two
    /// above), with all three cells below it Ground or GroundNotToDig. Open means background, or
    /// water too when OkayToSeedDoorsUnderwater is set.
    /// </summary>
    private void FindAllPotentialUndergroundPassageLocations()
    {
        int i;
        // WorkingBool flags accepted cells. Because the scan checks the left neighbour's flag, two
        // horizontally adjacent cells are never both accepted.
        for (i = 0; i < MapGrid.Count; i++)
            MapGrid[i].WorkingBool = false;

        workingCells.Clear();

        // lowestY ends as the largest Y, meaning the deepest candidate, since Y grows downward.
        int lowestY = 0;

        ChunkScriptStampCell c;
        for (i = 0; i < MapGrid.Count; i++)
        {
            c = MapGrid[i];
            if (
                    TileMatches(c, GroundBackground, (OkayToSeedDoorsUnderwater ? WaterOrLava : GroundBackground)) &&
                    TileHasWorkingBoolAsFalse(c, 0, 0) &&
                    TileHasWorkingBoolAsFalse(c, -1, 0) &&
                    TileHasWorkingBoolAsFalse(c, +1, 0) &&
                    TileMatches(c, 0, +1, Ground, GroundNotToDig) &&
                    TileMatches(c, -1, +1, Ground, GroundNotToDig) &&
                    TileMatches(c, +1, +1, Ground, GroundNotToDig) &&
                    TileMatches(c, 0, -1, GroundBackground, (OkayToSeedDoorsUnderwater ? WaterOrLava : GroundBackground)) &&
                    TileMatches(c, 0, -2, GroundBackground, (OkayToSeedDoorsUnderwater ? WaterOrLava : GroundBackground)) &&
                    TileMatches(c, -1, +0, GroundBackground, (OkayToSeedDoorsUnderwater ? WaterOrLava : GroundBackground)) &&
                    TileMatches(c, -1, -1, GroundBackground, (OkayToSeedDoorsUnderwater ? WaterOrLava : GroundBackground)) &&
                    TileMatches(c, -1, -2, GroundBackground, (OkayToSeedDoorsUnderwater ? WaterOrLava : GroundBackground)) &&
                    TileMatches(c, +1, +0, GroundBackground, (OkayToSeedDoorsUnderwater ? WaterOrLava : GroundBackground)) &&
                    TileMatches(c, +1, -1, GroundBackground, (OkayToSeedDoorsUnderwater ? WaterOrLava : GroundBackground)) &&
                    TileMatches(c, +1, -2, GroundBackground, (OkayToSeedDoorsUnderwater ? WaterOrLava : GroundBackground))
                )
            {
                c.WorkingBool = true;
                workingCells.Add(c);

                if (c.Y > lowestY)
                    lowestY = c.Y;
            }
        }

        // The cut is measured from the deepest candidate found, not from the grid's last row. With
        // lowestY 50 and a minimum of 8, only cells with Y up to 42 survive.
        if (MinDistanceForDoorsFromBottomOfChunk > 0)
        {
            int pointAtWhichWeCut = lowestY - MinDistanceForDoorsFromBottomOfChunk;
            // Iterating backward lets RemoveAt run without skipping entries.
            for (i = workingCells.Count - 1; i >= 0; i--)
            {
                if (workingCells[i].Y > pointAtWhichWeCut)
                    workingCells.RemoveAt(i);
            }
        }

        // Every survivor is pre-marked IntraDown; SetUndergroundPassages then re-marks or reverts
        // most of them.
        for (i = workingCells.Count - 1; i >= 0; i--)
            workingCells[i].Variable = UndergroundPassageIntraDown;
    }

    /// <summary>
    /// Any contiguous Ground region under 400 cells is re-tagged GroundNotToDig. The candidate
    /// search still accepts that tag as floor, and MarkAllJumpingExtentsAgainstGroundBackgrounds
    /// treats it as floor too.
    /// </summary>
    private void SetNotToDigTooSmallGroundSectionsBeforeSeeding()
    {
        SetContiguousTilesIntoGroups(Ground);

        // A null group list means grouping produced nothing, so no cells change.
        if (CellsByGroup == null)
            return;

        List<ChunkScriptStampCell> cells;
        ChunkScriptStampCell c;
        for (int i = 0; i < CellsByGroup.Count; i++)
        {
            cells = CellsByGroup[i];
            if (cells.Count < 400)
            {
                for (int j = 0; j < cells.Count; j++)
                {
                    c = cells[j];
                    c.Variable = GroundNotToDig;
                }
            }
        }

        ClearAllTileGroups();
    }

    private void ClearUselessGroundBackgroundSections()
    {
        // Groups open space together with passage and goodie markers and water, so a region counts
        // as one piece even where a marker or pool splits it.
        SetContiguousTilesIntoGroups(
            UndergroundPassageInterInward, UndergroundPassageInterOutward, UndergroundPassageIntraDown,
            UndergroundPassageIntraUp, UndergroundGoodieLocation, GroundBackground, WaterOrLava);

        if (CellsByGroup == null)
            return;

        bool found = false;

        List<ChunkScriptStampCell> cells;
        ChunkScriptStampCell c;
        for (int i = 0; i < CellsByGroup.Count; i++)
        {
            found = false;

            cells = CellsByGroup[i];
            for (int j = 0; j < cells.Count; j++)
            {
                c = cells[j];
                if (c.Variable == UndergroundPassageInterInward ||
                    c.Variable == UndergroundPassageInterOutward ||
                    c.Variable == UndergroundPassageIntraDown ||
                    c.Variable == UndergroundPassageIntraUp ||
                    c.Variable == UndergroundGoodieLocation)
                {
                    found = true;
                    break;
                }
            }

            // A region with no passage or goodie cell is unreachable from them, so it is filled in
            // as solid Ground.
            if (!found)
            {
                for (int j = 0; j < cells.Count; j++)
                {
                    c = cells[j];
                    c.Variable = Ground;
                }
            }
        }

        ClearAllTileGroups();
    }

    /// <summary>
    /// Same region test as ClearUselessGroundBackgroundSections, but regions without a passage or
    /// goodie cell are filled with WaterOrLava instead of Ground.
    /// </summary>
    private void FloodUselessGroundBackgroundSections()
    {
        SetContiguousTilesIntoGroups(
            UndergroundPassageInterInward, UndergroundPassageInterOutward, UndergroundPassageIntraDown,
            UndergroundPassageIntraUp, UndergroundGoodieLocation, GroundBackground, WaterOrLava);

        if (CellsByGroup == null)
            return;

        bool found = false;

        List<ChunkScriptStampCell> cells;
        ChunkScriptStampCell c;
        for (int i = 0; i < CellsByGroup.Count; i++)
        {
            found = false;

            cells = CellsByGroup[i];
            for (int j = 0; j < cells.Count; j++)
            {
                c = cells[j];
                if (c.Variable == UndergroundPassageInterInward ||
                    c.Variable == UndergroundPassageInterOutward ||
                    c.Variable == UndergroundPassageIntraDown ||
                    c.Variable == UndergroundPassageIntraUp ||
                    c.Variable == UndergroundGoodieLocation)
                {
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                for (int j = 0; j < cells.Count; j++)
                {
                    c = cells[j];
                    c.Variable = WaterOrLava;
                }
            }
        }

        ClearAllTileGroups();
    }

    private void SeedWaterIntoInescapableHoles()
    {
        // Extra reach above floors comes from SeedExtraWaterOrLavaP1, and a fifth cell
        // additionally needs FloodWaterOrLava. The marked cells become the groups tested below.
        MarkAllJumpingExtentsAgainstGroundBackgrounds(SeedExtraWaterOrLavaP1, FloodWaterOrLava);

        SetContiguousTilesIntoGroups(WithinJumpingRange);
        
        if (CellsByGroup == null)
            return;

        bool healthy = false;
        bool seemsToLeakMiddle = false;
        List<ChunkScriptStampCell> cells;
        ChunkScriptStampCell c;

        int edgesX;
        int edgesX2;

        for (int i = 0; i < CellsByGroup.Count; i++)
        {
            healthy = false;
            cells = CellsByGroup[i];

            // Sentinels for the minimum and maximum X seen in the group; the scan stops updating
            // them once the group proves healthy, which is fine because they are then unused.
            edgesX = 100000;
            edgesX2 = 0;

            for (int j = 0; j < cells.Count; j++)
            {
                c = cells[j];
                // A group touching a passage, NPC or goodie marker, as TileAdjacentTo judges it,
                // is kept open.
                if (TileAdjacentTo(c, UndergroundPassageInterInward, UndergroundPassageInterOutward, UndergroundPassageIntraDown, UndergroundPassageIntraUp, InteriorNPC,
                    InteriorGoodieLocation, UndergroundGoodieLocation))
                {
                    healthy = true;
                    break;
                }

                if (c.X < edgesX)
                    edgesX = c.X;
                if (c.X > edgesX2)
                    edgesX2 = c.X;
            
            }

            seemsToLeakMiddle = false;
            if (!healthy)
            {
                for (int j = 0; j < cells.Count; j++)
                {
                    c = cells[j];
                    // A group whose leftmost or rightmost cell opens sideways onto background is
                    // treated as leaking into wider space. With SeedExtraWaterOrLavaP2 set, that
                    // cell also needs water in both of the two cells above it.
                    if (c.X == edgesX)
                    {
                        if (TileMatches(c, -1, 0, GroundBackground) &&
                            ((!SeedExtraWaterOrLavaP2) || (TileMatches(c, 0, -1, WaterOrLava) && TileMatches(c, 0, -2, WaterOrLava))))
                        {
                            seemsToLeakMiddle = true;
                            break;
                        }
                    }

                    if (c.X == edgesX2)
                    {
                        if (TileMatches(c, 1, 0, GroundBackground) &&
                            ((!SeedExtraWaterOrLavaP2) || (TileMatches(c, 0, -1, WaterOrLava) && TileMatches(c, 0, -2, WaterOrLava))))
                        {
                            seemsToLeakMiddle = true;
                            break;
                        }
                    }
                }
            }

            // Each grouped cell is rewritten, so the temporary WithinJumpingRange marker does not
            // remain on any grouped cell. Groups that are connected or leaking reopen, and every
            // other group becomes a pool.
            if (seemsToLeakMiddle || healthy)
            {
                for (int j = 0; j < cells.Count; j++)
                {
                    c = cells[j];
                    c.Variable = GroundBackground;
                }
            }
            else
            {
                for (int j = 0; j < cells.Count; j++)
                {
                    c = cells[j];
                    c.Variable = WaterOrLava;
                }
            }
        }

        ClearAllTileGroups();
    }

    /// <summary>
    /// Water with open background diagonally below on either side is turned into Ground. For
    /// example, water at (5,3) with background at (4,4) becomes Ground. Passes repeat until one
    /// converts nothing.
    /// </summary>
    private void FixWaterThatMightLeakOutThroughCracks()
    {
        int cleared = 0;
        do
        {
            cleared = 0;

            ChunkScriptStampCell c;
            for (int i = 0; i < MapGrid.Count; i++)
            {
                c = MapGrid[i];
                if (c.Variable == WaterOrLava &&
                    (TileMatches(c, -1, +1, GroundBackground) ||
                      TileMatches(c, +1, +1, GroundBackground)))
                {
                    c.Variable = Ground;
                    cleared++;
                }
            }
        } while (cleared > 0);
    }

    /// <summary>
    /// Every GroundBackground cell becomes WaterOrLava in the first pass; the next pass finds none
    /// and the loop ends.
    /// </summary>
    private void ConvertAllGroundBackgroundIntoWaterOrLava()
    {
        int converted = 0;
        do
        {
            converted = 0;

            ChunkScriptStampCell c;
            for (int i = 0; i < MapGrid.Count; i++)
            {
                c = MapGrid[i];
                if (c.Variable == GroundBackground)
                {
                    c.Variable = WaterOrLava;
                    converted++;
                }
            }
        } while (converted > 0);
    }

    /// <summary>
    /// Candidate spots are empty or entity-seed cells resting on Ground or GroundWithPlants, at
    /// least MinOffsetXFromSides from each side. They must also pass the TileRangeAllMatches check
    /// over columns j-10 to j+10 and rows 0 to i-2.
    /// </summary>
    private void SeedCratePiles(int TotalCratesToSeed, int MinHeightOfStacks, int MaxHeightOfStacks, int MinOffsetXFromSides, MersenneTwister Random)
    {
        workingCells2.Clear();

        for (int i = 0; i < CurrentHeight; i++)
        {
            for (int j = MinOffsetXFromSides; j < (CurrentWidth - MinOffsetXFromSides); j++)
            {
                if (TileMatchesByIndex(j, i, Ground, GroundWithPlants) &&
                    TileMatchesByIndex(j, i - 1, NotYetDefined, EntitySeedAny, EntitySeedNonInteractiveOnly) &&
                    TileRangeAllMatches(j - 10, j + 10, 0, i - 2, NotYetDefined))
                    workingCells2.Add(GetTileByIndex(j, i - 1));
            }
        }

        // we now have all potential seeding locations

        int nCratesSeeded = 0;
        int currentHeight = 0;
        int distanceToSearchForStacks = 0;
        int currentIndex = 0;
        ChunkScriptStampCell c;
        int numberToConsiderAsTopTen = 0;
        while ((nCratesSeeded < TotalCratesToSeed) && (workingCells2.Count > 0))
        {
            // The first pile goes on a random spot. Each later pile goes on a spot far from
            // existing crates, picked from the top tenth of candidates ranked by distance.
            if (nCratesSeeded == 0)
                c = workingCells2[Random.Next(0, workingCells2.Count)];
            else
            {
                // Distances are recomputed from scratch before each pile, with WorkingInt reset to
                // -1. The search is seeded with every Crates cell, and the sort below reads the
                // result through WorkingInt.
                for (int i = 0; i < MapGrid.Count; i++)
                    MapGrid[i].WorkingInt = -1;

                workingCells.Clear();
                for (int i = 0; i < MapGrid.Count; i++)
                {
                    c = MapGrid[i];
                    if (c.Variable == Crates)
                        workingCells.Add(c);
                }

                // find distance from already seeded crates and select from the top 10% of results
                FindDistancesFromWorkingCells(Crates, NotYetDefined, EntitySeedAny, EntitySeedNonInteractiveOnly);
                workingCells2.Sort(delegate(ChunkScriptStampCell v1, ChunkScriptStampCell v2)
                {
                    return v2.WorkingInt.CompareTo(v1.WorkingInt);
                });

                // The pool is a tenth of the candidates but at least 2 and at most the count. So
                // 35 candidates give 3, 12 give 2, and a single candidate gives 1.
                numberToConsiderAsTopTen = workingCells2.Count / 10;
                if (numberToConsiderAsTopTen < 2)
                    numberToConsiderAsTopTen = 2;
                if (numberToConsiderAsTopTen > workingCells2.Count)
                    numberToConsiderAsTopTen = workingCells2.Count;

                c = workingCells2[Random.Next(0, numberToConsiderAsTopTen)];

            }

            // Removing the spot keeps it from being chosen as a pile centre again.
            workingCells2.Remove(c);

            currentHeight = Random.Next(MinHeightOfStacks, MaxHeightOfStacks);

            TryToSeedStackOfCratesAtLocation(c.X, c.Y, currentHeight, ref nCratesSeeded, TotalCratesToSeed);
            if (nCratesSeeded >= TotalCratesToSeed)
                return;

            // Builds a pyramid by shrinking stacks outward. A height of 3 gives 3 crates at X, 2
            // at X-1 and X+1, and 1 at X-2 and X+2, for up to 9 crates, but any column whose base
            // fails the checks is skipped.
            currentIndex = 1;
            currentHeight = currentHeight - 1;
            while (currentHeight > 0)
            {
                TryToSeedStackOfCratesAtLocation(c.X - currentIndex, c.Y, currentHeight, ref nCratesSeeded, TotalCratesToSeed);
                TryToSeedStackOfCratesAtLocation(c.X + currentIndex, c.Y, currentHeight, ref nCratesSeeded, TotalCratesToSeed);
                if (nCratesSeeded >= TotalCratesToSeed)
                    return;

                currentIndex++;
                currentHeight--;
            }
        }
    }

    /// <summary>
    /// Stacks crates upward (decreasing Y) from an empty cell on solid floor. It stops at the
    /// requested height, at the first occupied cell, or when the shared counter reaches the total.
    /// </summary>
    private void TryToSeedStackOfCratesAtLocation(int X, int Y, int HeightToSeed, ref int TotalCratesSeeded, int TotalCratesToSeed)
    {
        if (!(TileMatchesByIndex(X, Y + 1, Ground, GroundWithPlants) && TileMatchesByIndex(X, Y, NotYetDefined, EntitySeedAny, EntitySeedNonInteractiveOnly)))
            return;

        for (int i = Y; i > Y - HeightToSeed; i--)
        {
            if (!TileMatchesByIndex(X, i, NotYetDefined, EntitySeedAny, EntitySeedNonInteractiveOnly))
                return;

            SetTileByIndex(X, i, Crates, true);
            TotalCratesSeeded++;

            if (TotalCratesSeeded >= TotalCratesToSeed)
                return;
        }
    }

    /// <summary>
    /// Marks up to three open cells above each solid floor cell, with a fourth when AddFourthLevel
    /// is set and a fifth when both flags are set. Marking stops at the first cell that is not
    /// background.
    /// </summary>
    private void MarkAllJumpingExtentsAgainstGroundBackgrounds(bool AddFourthLevel, bool AddFifthLevel)
    {
        ChunkScriptStampCell c;
        for (int i = 0; i < MapGrid.Count; i++)
        {
            c = MapGrid[i];

            if (TileMatches(c, Ground, GroundNotToDig))
            {
                if (TileMatches(c, 0, -1, GroundBackground))
                {
                    SetTile(c, 0, -1, WithinJumpingRange, true);

                    if (TileMatches(c, 0, -2, GroundBackground))
                    {
                        SetTile(c, 0, -2, WithinJumpingRange, true);

                        if (TileMatches(c, 0, -3, GroundBackground))
                        {
                            SetTile(c, 0, -3, WithinJumpingRange, true);

                            if (AddFourthLevel && TileMatches(c, 0, -4, GroundBackground))
                            {
                                SetTile(c, 0, -4, WithinJumpingRange, true);

                                if (AddFifthLevel && TileMatches(c, 0, -5, GroundBackground))
                                {
                                    SetTile(c, 0, -5, WithinJumpingRange, true);
                                }
                            }
                        }
                    }
                }
            }
            else if (TileMatches(c, UndergroundPassageInterInward, UndergroundPassageInterOutward, UndergroundPassageIntraDown,
                UndergroundPassageIntraUp, UndergroundGoodieLocation))
            {
                // Passage and goodie cells are themselves the lowest open cell of their pocket, so
                // their reach starts one level shorter: two, three or four cells.
                if (TileMatches(c, 0, -1, GroundBackground))
                {
                    SetTile(c, 0, -1, WithinJumpingRange, true);

                    if (TileMatches(c, 0, -2, GroundBackground))
                    {
                        SetTile(c, 0, -2, WithinJumpingRange, true);

                        if (AddFourthLevel && TileMatches(c, 0, -3, GroundBackground))
                        {
                            SetTile(c, 0, -3, WithinJumpingRange, true);

                            if (AddFifthLevel && TileMatches(c, 0, -4, GroundBackground))
                            {
                                SetTile(c, 0, -4, WithinJumpingRange, true);
                            }
                        }
                    }
                }
            }
        }
    }

    private void ClearUndergroundTilesNextToAir()
    {
        // sort of a clean-up step

        int cleared = 0;

        // Decides how open cells bordering undefined space are absorbed. Sideways mode needs
        // undefined on both sides, or undefined below; otherwise one undefined side or below is
        // enough.
        bool sideways = HasLinkToUndergroundSubDungeon;

        do
        {
            cleared = 0;

            ChunkScriptStampCell c;
            for (int i = 0; i < MapGrid.Count; i++)
            {
                c = MapGrid[i];
                if (TileMatches(c, GroundBackground, WaterOrLava))
                {
                    if (sideways)
                    {
                        if (TileMatches(c, -1, 0, NotYetDefined) && TileMatches(c, 1, 0, NotYetDefined))
                        {
                            c.Variable = NotYetDefined;
                            cleared++;
                        } else if (TileMatches(c, 0, 1, NotYetDefined))
                        {
                            c.Variable = NotYetDefined;
                            cleared++;
                        }
                    }
                    else
                    {
                        if (TileMatches(c, -1, 0, NotYetDefined) || TileMatches(c, 1, 0, NotYetDefined) || TileMatches(c, 0, 1, NotYetDefined))
                        {
                            c.Variable = NotYetDefined;
                            cleared++;
                        }
                        else if (TileMatches(c, 0, -1, NotYetDefined) && TileMatches(c, GroundBackground) && !TileMatches(c, 0, 1, GroundBackground))
                        {
                            c.Variable = NotYetDefined;
                            cleared++;
                        }
                    }

                    // Water left with undefined space above becomes background, which the next
                    // pass may then absorb. Passes repeat until nothing changes.
                    if (!SkipAllWaterCleanupSteps && (c.Variable == WaterOrLava) && (TileMatches(c, 0, -1, NotYetDefined)))
                    {
                        c.Variable = GroundBackground;
                        cleared++;
                    }
                    
                }
            }
        } while (cleared > 0);
    }
}
