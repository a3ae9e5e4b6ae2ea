/*
 * Smoothing passes over the chunk's tile map. Each private method scans every cell of MapGrid and
 * rewrites cells whose own tile and neighbouring tiles fit a pattern of tile-type fields, using
 * TileMatches, TileAdjacentTo and SetTile. Offsets are (dx, dy) from the cell; as the inline
 * comments read them, dy of -1 is the row above and 1 is the row below. Most methods repeat whole
 * sweeps until one sweep changes nothing, so a rewrite can expose a neighbour that the next sweep
 * catches. Edits land in place, so cells later in the same sweep already see them. The methods
 * share MapGrid, the tile-type fields and settings such as FloodWaterOrLava and
 * LowOverheadDistanceToClear.
 */
using System;
using System.Collections.Generic;

public partial class ChunkScriptStep_InteriorGeneration : ChunkScriptStep
{
    /// <summary>
    /// Deals with WaterOrLava cells that touch an open tile (GroundBackground, NotYetDefined,
    /// either top-solid platform or Crates) on the left, right or below. When FloodWaterOrLava is
    /// set and ForceClearInsteadOfFlood is false, the water spreads into those tiles. Otherwise the
    /// water cell itself is emptied to GroundBackground.
    /// </summary>
    private void ClearWaterTilesNextToAir(bool ForceClearInsteadOfFlood)
    {
        int NumTilesModified = 0;
        do
        {
            // Reset at the start of each sweep. The loop ends only after a full sweep finds
            // nothing to change, which can take as many sweeps as the longest chain of spreading
            // or draining.
            NumTilesModified = 0;
            for (int CellIndex = 0; CellIndex < MapGrid.Count; ++CellIndex)
            {
                ChunkScriptStampCell Cell = MapGrid[CellIndex];

                // See if this a candidate to replace with nothing
                if (TileMatches(Cell, WaterOrLava))
                {
                    // This cell is queued to be wiped out, but we're going to flood this mission,
                    // so look for air next to it instead of the queued nothing
                    if (FloodWaterOrLava && !ForceClearInsteadOfFlood)
                    {
                        // Flood mode: each open neighbour on the left, right or below becomes
                        // WaterOrLava. Because it then matches WaterOrLava itself, later sweeps
                        // carry the flood on. Upward is never tested, so no water is placed above
                        // the highest row that already held it.
                        if (TileMatches(Cell, -1, 0, GroundBackground, NotYetDefined, UndergroundTopSolidPlatform, SkyTopSolidPlatform, Crates))
                        {
                            SetTile(Cell, -1, 0, WaterOrLava, true);
                            NumTilesModified++;
                        }
                        if (TileMatches(Cell, 1, 0, GroundBackground, NotYetDefined, UndergroundTopSolidPlatform, SkyTopSolidPlatform, Crates))
                        {
                            SetTile(Cell, 1, 0, WaterOrLava, true);
                            NumTilesModified++;
                        }
                        if (TileMatches(Cell, 0, 1, GroundBackground, NotYetDefined, UndergroundTopSolidPlatform, SkyTopSolidPlatform, Crates))
                        {
                            SetTile(Cell, 0, 1, WaterOrLava, true);
                            NumTilesModified++;
                        }
                    }
                    else
                    {
                        // Drain mode: a water cell with an open neighbour on the left, right or
                        // below is emptied. The emptied cell is now GroundBackground, so on later
                        // sweeps the water beside it or directly above it qualifies too. For
                        // example, a pool three cells wide whose right end touches open space
                        // drains within one to three sweeps, depending on the order of MapGrid.
                        if (TileMatches(Cell, -1, 0, GroundBackground, NotYetDefined, UndergroundTopSolidPlatform, SkyTopSolidPlatform, Crates) ||
                            TileMatches(Cell, 1, 0, GroundBackground, NotYetDefined, UndergroundTopSolidPlatform, SkyTopSolidPlatform, Crates) ||
                            TileMatches(Cell, 0, 1, GroundBackground, NotYetDefined, UndergroundTopSolidPlatform, SkyTopSolidPlatform, Crates))
                        {
                            SetTile(Cell, GroundBackground, true);
                            NumTilesModified++;
                        }
                        else if (TileMatches(Cell, -1, 0, UndergroundGoodieLocation, UndergroundPassageInterInward, UndergroundPassageInterOutward, UndergroundPassageIntraDown, UndergroundPassageIntraUp) && !TileMatches(Cell, -2, 0, GroundBackground, NotYetDefined, UndergroundTopSolidPlatform, SkyTopSolidPlatform, Crates))
                        {
                            // Reached when no open-neighbour test held, but the left neighbour is
                            // a door, passage or goodie tile and the tile two to the left is not
                            // open. Water pressed against such a tile is drained even with nothing
                            // open beside it. The mirrored test on the right follows.
                            SetTile(Cell, GroundBackground, true);
                            NumTilesModified++;
                        }
                        else if (TileMatches(Cell, 1, 0, UndergroundGoodieLocation, UndergroundPassageInterInward, UndergroundPassageInterOutward, UndergroundPassageIntraDown, UndergroundPassageIntraUp) && !TileMatches(Cell, 2, 0, GroundBackground, NotYetDefined, UndergroundTopSolidPlatform, SkyTopSolidPlatform, Crates))
                        {
                            SetTile(Cell, GroundBackground, true);
                            NumTilesModified++;
                        }
                    }
                }
            }
        } while (NumTilesModified > 0);
    }

    /// <summary>
    /// Applies the same drain rule as the non-flood branch above, without the door cases, repeating
    /// until stable. The tile above is not tested, so water lying under open space stays. The check
    /// reads Cell.Variable directly instead of going through TileMatches.
    /// </summary>
    private void ClearWaterTilesNextToButNeverUnderAir()
    {
        int NumTilesModified = 0;
        do
        {
            NumTilesModified = 0;
            for (int CellIndex = 0; CellIndex < MapGrid.Count; ++CellIndex)
            {
                ChunkScriptStampCell Cell = MapGrid[CellIndex];

                // See if this a candidate to replace with nothing
                if (Cell.Variable == WaterOrLava)
                {
                    if (TileMatches(Cell, -1, 0, GroundBackground, NotYetDefined, UndergroundTopSolidPlatform, SkyTopSolidPlatform, Crates) ||
                        TileMatches(Cell, 1, 0, GroundBackground, NotYetDefined, UndergroundTopSolidPlatform, SkyTopSolidPlatform, Crates) ||
                        TileMatches(Cell, 0, 1, GroundBackground, NotYetDefined, UndergroundTopSolidPlatform, SkyTopSolidPlatform, Crates))
                    {
                        SetTile(Cell, GroundBackground, true);
                        NumTilesModified++;
                    }
                }
            }
        } while (NumTilesModified > 0);
    }

    /// <summary>
    /// Replaces Ground or GroundNotToDig cells with GroundBackground when TileAdjacentTo finds no
    /// Ground or GroundNotToDig next to them. Only cells with no solid neighbour qualify. A pair of
    /// touching solid cells never does, since each keeps the other as a neighbour.
    /// </summary>
    private void ClearGroundsNextToNothing()
    {
        int NumTilesModified = 0;
        do
        {
            NumTilesModified = 0;
            for (int CellIndex = 0; CellIndex < MapGrid.Count; ++CellIndex)
            {
                ChunkScriptStampCell Cell = MapGrid[CellIndex];

                // See if this a candidate to replace with nothing
                if (TileMatches(Cell, Ground, GroundNotToDig) && !TileAdjacentTo(Cell, Ground, GroundNotToDig))
                {
                    SetTile(Cell, GroundBackground, true);
                    NumTilesModified++;
                }
            }
        } while (NumTilesModified > 0);
    }

    /// <summary>
    /// First phase grows GroundBackground straight down. A NotYetDefined cell under
    /// GroundBackground, Ground or GroundNotToDig becomes GroundBackground, and sweeps repeat until
    /// each such undefined run is filled. For example, a column with Ground at y=3 and
    /// NotYetDefined from y=4 to y=9 ends with GroundBackground in all six cells.
    /// </summary>
    private void SeedGroundBackgroundUnderGroundsAndGroundBackgrounds(MersenneTwister Random)
    {
        int NumTilesModified = 0;
        do
        {
            NumTilesModified = 0;
            for (int CellIndex = 0; CellIndex < MapGrid.Count; ++CellIndex)
            {
                ChunkScriptStampCell Cell = MapGrid[CellIndex];

                // See if this a candidate to replace with ground background

                // and if it's NotYetDefined and has ground above
                if (TileMatches(Cell, NotYetDefined) && TileMatches(Cell, 0, -1, GroundBackground, Ground, GroundNotToDig))
                {
                    SetTile(Cell, GroundBackground, true);
                    NumTilesModified++;
                }
            }
        } while (NumTilesModified > 0);

        // Second phase is a single pass that roughens the sides. A GroundBackground cell with
        // NotYetDefined on its left or right returns to NotYetDefined when Random.Next(0, 100) is
        // below 40, which is true for 40 of its 100 possible results. An edit made earlier in the
        // pass can give a later neighbour an undefined side within this same pass.
        for (int CellIndex = 0; CellIndex < MapGrid.Count; ++CellIndex)
        {
            ChunkScriptStampCell Cell = MapGrid[CellIndex];
            
            // Probabilistically make a few groundbackgrounds NotYetDefined
            if (TileMatches(Cell, GroundBackground) && (TileMatches(Cell, -1, 0, NotYetDefined) || TileMatches(Cell, 1, 0, NotYetDefined)) && (Random.Next(0, 100) < 40))
            {
                SetTile(Cell, NotYetDefined, true);
                NumTilesModified++;
            }
        }
    }

    /// <summary>
    /// Returns GroundBackground to NotYetDefined when TileAdjacentToOnThreeSides reports
    /// NotYetDefined on three sides, for the false argument given. Because sweeps repeat, a
    /// one-cell-wide strip of background reaching into undefined space is peeled back from its tip
    /// over successive sweeps.
    /// </summary>
    private void CleanUpGroundBackgroundsBorderedOnThreeSidesBySky()
    {
        int NumTilesModified = 0;
        do
        {
            NumTilesModified = 0;
            for (int CellIndex = 0; CellIndex < MapGrid.Count; ++CellIndex)
            {
                ChunkScriptStampCell Cell = MapGrid[CellIndex];

                // See if it's groundbackground and bordered on three sides by NotYetDefined
                if (TileMatches(Cell, GroundBackground) && TileAdjacentToOnThreeSides(Cell, false, NotYetDefined))
                {
                    SetTile(Cell, NotYetDefined, true);
                    NumTilesModified++;
                }
            }
        } while (NumTilesModified > 0);
    }

    /// <summary>
    /// Every GroundBackground, GroundBackgroundBlockedToBosses and GroundBackgroundWithCavernEdge
    /// cell becomes NotYetDefined. The test looks at no neighbours, so the repeat sweep only
    /// confirms that nothing matching is left.
    /// </summary>
    private void ConvertAllGroundBackgroundsToSky()
    {
        int NumTilesModified = 0;
        do
        {
            NumTilesModified = 0;
            for (int CellIndex = 0; CellIndex < MapGrid.Count; ++CellIndex)
            {
                ChunkScriptStampCell Cell = MapGrid[CellIndex];
                if (TileMatches(Cell, GroundBackground, GroundBackgroundBlockedToBosses, GroundBackgroundWithCavernEdge))
                {
                    SetTile(Cell, NotYetDefined, true);
                    NumTilesModified++;
                }
            }
        } while (NumTilesModified > 0);
    }

    /// <summary>
    /// Works like ConvertAllGroundBackgroundsToSky, but the three background types and
    /// UndergroundTopSolidPlatform all become solid Ground.
    /// </summary>
    private void ConvertAllGroundBackgroundsToGround()
    {
        int NumTilesModified = 0;
        do
        {
            NumTilesModified = 0;
            for (int CellIndex = 0; CellIndex < MapGrid.Count; ++CellIndex)
            {
                ChunkScriptStampCell Cell = MapGrid[CellIndex];
                if (TileMatches(Cell, GroundBackground, GroundBackgroundBlockedToBosses, GroundBackgroundWithCavernEdge, UndergroundTopSolidPlatform))
                {
                    SetTile(Cell, Ground, true);
                    NumTilesModified++;
                }
            }
        } while (NumTilesModified > 0);
    }

    /// <summary>
    /// Removes ceilings that hang too low over a floor. A Ground cell with no Ground directly below
    /// is an overhead, and the inner loop tests the cells 2 to LowOverheadDistanceToClear + 1 below
    /// it. Take a distance of 3, a ceiling at y=10 and a floor at y=12: y=10 is cleared, then y=9
    /// and y=8 on later sweeps. It stops at y=7, whose tests reach only y=11, leaving an opening of
    /// four cells. A distance of 0 or less clears nothing.
    /// </summary>
    private void ClearLowOverheads()
    {
        int NumTilesModified = 0;
        bool FoundOverhead = false;
        do
        {
            NumTilesModified = 0;
            for (int CellIndex = 0; CellIndex < MapGrid.Count; ++CellIndex)
            {
                ChunkScriptStampCell Cell = MapGrid[CellIndex];
                // See if it's ground with no ground directly below
                if (TileMatches(Cell, Ground, GroundNotToDig) && !TileMatches(Cell, 0, 1, Ground, GroundNotToDig))
                {
                    // Reset for each candidate, so a hit found for an earlier cell does not carry
                    // over.
                    FoundOverhead = false;
                    for (int CheckDistance = 0; CheckDistance < LowOverheadDistanceToClear; ++CheckDistance)
                    {
                        if (TileMatches(Cell, 0, 2 + CheckDistance, Ground, GroundNotToDig))
                        {
                            FoundOverhead = true;
                            break; // break out of for (int CheckDistance = 0; CheckDistance < LowOverheadDistanceToClear; ++CheckDistance)
                        }
                    }
                    if (FoundOverhead)
                    {
                        // The opening takes the kind of open space it borders. SkyBlockedToBosses
                        // takes precedence over NotYetDefined, and GroundBackground is the
                        // fallback.
                        if (TileAdjacentTo(Cell, SkyBlockedToBosses))
                        {
                            SetTile(Cell, SkyBlockedToBosses, true);
                        }
                        else if (TileAdjacentTo(Cell, NotYetDefined))
                        {
                            SetTile(Cell, NotYetDefined, true);
                        }
                        else
                        {
                            SetTile(Cell, GroundBackground, true);
                        }
                        NumTilesModified++;
                    }
                }
            }
        } while (NumTilesModified > 0);
    }

    /// <summary>
    /// Clears a Ground cell with no Ground or GroundNotToDig to its left, right, below, below-left,
    /// below-right or above. A cell hanging straight under another solid cell never qualifies,
    /// because the tile above is tested. Only diagonal neighbours above may be solid.
    /// </summary>
    private void ClearDownwardGroundPoles()
    {
        int NumTilesModified = 0;
        do
        {
            NumTilesModified = 0;
            for (int CellIndex = 0; CellIndex < MapGrid.Count; ++CellIndex)
            {
                ChunkScriptStampCell Cell = MapGrid[CellIndex];
                if (TileMatches(Cell, Ground, GroundNotToDig) &&
                    !TileMatches(Cell, -1, 0, Ground, GroundNotToDig) &&
                    !TileMatches(Cell, 1, 0, Ground, GroundNotToDig) &&
                    !TileMatches(Cell, -1, 1, Ground, GroundNotToDig) &&
                    !TileMatches(Cell, 1, 1, Ground, GroundNotToDig) &&
                    !TileMatches(Cell, 0, 1, Ground, GroundNotToDig) &&
                    !TileMatches(Cell, 0, -1, Ground, GroundNotToDig)
                   )
                {
                    SetTile(Cell, GroundBackground, true);
                    NumTilesModified++;
                }
            }
        } while (NumTilesModified > 0);
    }

    /// <summary>
    /// Clears a one-wide post: a solid cell whose left and right tiles are neither solid nor
    /// water-type, with solid ground diagonally below on at least one side. Counting WaterOrLava
    /// and its top-solid platform as sides keeps ground that walls in water. For example, with a
    /// floor along y=10 and a post at (5,9), tiles (4,9) and (6,9) are open and (4,10) is Ground,
    /// so the post cell becomes GroundBackground.
    /// </summary>
    private void ClearUpwardGroundSpikes()
    {
        int NumTilesModified = 0;
        do
        {
            NumTilesModified = 0;
            for (int CellIndex = 0; CellIndex < MapGrid.Count; ++CellIndex)
            {
                ChunkScriptStampCell Cell = MapGrid[CellIndex];
                if (TileMatches(Cell, Ground, GroundNotToDig) &&
                    !TileMatches(Cell, -1, 0, Ground, GroundNotToDig, WaterOrLava, WaterOrLavaTopSolidPlatform) &&
                    !TileMatches(Cell, 1, 0, Ground, GroundNotToDig, WaterOrLava, WaterOrLavaTopSolidPlatform) &&
                    (
                        TileMatches(Cell, -1, 1, Ground, GroundNotToDig) ||
                        TileMatches(Cell, 1, 1, Ground, GroundNotToDig)
                    )
                   )
                {
                    SetTile(Cell, GroundBackground, true);
                    NumTilesModified++;
                }
            }
        } while (NumTilesModified > 0);
    }

    /// <summary>
    /// Fills a one-cell pit. An open cell (GroundBackground or NotYetDefined) with solid tiles on
    /// its left, right and below becomes Ground, unless a door, passage or goodie tile sits in any
    /// of the three cells above. After a fill, the cell above has ground beneath it. A one-wide
    /// shaft with solid walls is therefore filled upward over later sweeps until its sides open out
    /// or a door is reached.
    /// </summary>
    private void ClearTinyDipsInGroundUnlessUnderDoor()
    {
        int NumTilesModified = 0;
        do
        {
            NumTilesModified = 0;
            for (int CellIndex = 0; CellIndex < MapGrid.Count; ++CellIndex)
            {
                ChunkScriptStampCell Cell = MapGrid[CellIndex];

                // Look for ground background or NotYetDefined
                if (TileMatches(Cell, GroundBackground, NotYetDefined) &&
                    // with ground or ground not to dig below
                    TileMatches(Cell, 0, 1, Ground, GroundNotToDig) &&
                    // ground or ground not to dig to the left
                    TileMatches(Cell, -1, 0, Ground, GroundNotToDig) &&
                    // ground or ground not to dig to the right
                    TileMatches(Cell, 1, 0, Ground, GroundNotToDig) &&
                    // that isn't underneath any doors
                    (!TileMatches(Cell, -1, -1, UndergroundGoodieLocation, UndergroundPassageInterInward, UndergroundPassageInterOutward, UndergroundPassageIntraDown, UndergroundPassageIntraUp)) &&
                    (!TileMatches(Cell, 0, -1, UndergroundGoodieLocation, UndergroundPassageInterInward, UndergroundPassageInterOutward, UndergroundPassageIntraDown, UndergroundPassageIntraUp)) &&
                    (!TileMatches(Cell, 1, -1, UndergroundGoodieLocation, UndergroundPassageInterInward, UndergroundPassageInterOutward, UndergroundPassageIntraDown, UndergroundPassageIntraUp))
                   )
                {
                    SetTile(Cell, Ground, true);
                    NumTilesModified++;
                }
            }
        } while (NumTilesModified > 0);
    }

    /// <summary>
    /// Levels short bumps. The trigger is a solid cell that is open (GroundBackground,
    /// NotYetDefined or WaterOrLava) above and to its left, with solid ground below-left: the left
    /// end of a raised run on a floor. The bump is removed only when the tiles at offsets 2 to 4
    /// show it ends within four cells. Longer ridges stay, and door, passage or goodie tiles above
    /// the start block the change.
    /// </summary>
    private void ClearTinyHumpsInGroundUnlessUnderDoor()
    {
        int NumTilesModified = 0;
        do
        {
            NumTilesModified = 0;
            for (int CellIndex = 0; CellIndex < MapGrid.Count; ++CellIndex)
            {
                ChunkScriptStampCell Cell = MapGrid[CellIndex];
                // Look for ground or ground not to dig
                if (TileMatches(Cell, Ground, GroundNotToDig) &&
                    // with air or lava above
                    TileMatches(Cell, 0, -1, GroundBackground, NotYetDefined, WaterOrLava) &&
                    // with air or lava to the left
                    TileMatches(Cell, -1, 0, GroundBackground, NotYetDefined, WaterOrLava) &&
                    // with ground or ground not to dig below and to the left
                    TileMatches(Cell, -1, 1, Ground, GroundNotToDig) &&
                    // that isn't underneath any doors
                    (!TileMatches(Cell, -1, -1, UndergroundGoodieLocation, UndergroundPassageInterInward, UndergroundPassageInterOutward, UndergroundPassageIntraDown, UndergroundPassageIntraUp)) &&
                    (!TileMatches(Cell, 0, -1, UndergroundGoodieLocation, UndergroundPassageInterInward, UndergroundPassageInterOutward, UndergroundPassageIntraDown, UndergroundPassageIntraUp)) &&
                    (!TileMatches(Cell, 1, -1, UndergroundGoodieLocation, UndergroundPassageInterInward, UndergroundPassageInterOutward, UndergroundPassageIntraDown, UndergroundPassageIntraUp))
                   )
                {
                    // Handles a bump at most two cells wide, where the tile at offset 2 is already
                    // open. The cleared cells take the type found above the first cell:
                    // NotYetDefined, WaterOrLava, or otherwise GroundBackground.
                    if (TileMatches(Cell, 2, 0, GroundBackground, NotYetDefined, WaterOrLava))
                    {
                        if (TileMatches(Cell, 0, -1, NotYetDefined))
                        {
                            SetTile(Cell, NotYetDefined, true);
                            SetTile(Cell, 1, 0, NotYetDefined, true);
                        }
                        else if (TileMatches(Cell, 0, -1, WaterOrLava))
                        {
                            SetTile(Cell, WaterOrLava, true);
                            SetTile(Cell, 1, 0, WaterOrLava, true);
                        }
                        else
                        {
                            SetTile(Cell, GroundBackground, true);
                            SetTile(Cell, 1, 0, GroundBackground, true);
                        }
                        // Counts one per bump, however many cells changed. Any nonzero count
                        // forces another sweep.
                        NumTilesModified++;
                    }
                    else if (TileMatches(Cell, 2, 0, Ground, GroundNotToDig) && TileMatches(Cell, 2, -1, GroundBackground, NotYetDefined, WaterOrLava) && TileMatches(Cell, 3, 0, GroundBackground))
                    {
                        // Handles a bump three cells wide: cell 2 is solid with open space above
                        // it, and cell 3 is GroundBackground. NotYetDefined or water at cell 3
                        // does not satisfy this branch.
                        if (TileMatches(Cell, 0, -1, NotYetDefined))
                        {
                            SetTile(Cell, NotYetDefined, true);
                            SetTile(Cell, 1, 0, NotYetDefined, true);
                            SetTile(Cell, 2, 0, NotYetDefined, true);
                        }
                        else if (TileMatches(Cell, 0, -1, WaterOrLava))
                        {
                            SetTile(Cell, WaterOrLava, true);
                            SetTile(Cell, 1, 0, WaterOrLava, true);
                            SetTile(Cell, 2, 0, WaterOrLava, true);
                        }
                        else
                        {
                            SetTile(Cell, GroundBackground, true);
                            SetTile(Cell, 1, 0, GroundBackground, true);
                            SetTile(Cell, 2, 0, GroundBackground, true);
                        }
                        NumTilesModified++;
                    }
                    else if (TileMatches(Cell, 2, 0, Ground, GroundNotToDig) && TileMatches(Cell, 2, -1, GroundBackground, NotYetDefined, WaterOrLava) && TileMatches(Cell, 3, 0, Ground, GroundNotToDig) && TileMatches(Cell, 3, -1, GroundBackground, NotYetDefined, WaterOrLava) && TileMatches(Cell, 4, 0, GroundBackground))
                    {
                        // Handles a bump four cells wide: cells 2 and 3 are solid with open space
                        // above each, and cell 4 is GroundBackground.
                        if (TileMatches(Cell, 0, -1, NotYetDefined))
                        {
                            SetTile(Cell, NotYetDefined, true);
                            SetTile(Cell, 1, 0, NotYetDefined, true);
                            SetTile(Cell, 2, 0, NotYetDefined, true);
                            SetTile(Cell, 3, 0, NotYetDefined, true);
                        }
                        else if (TileMatches(Cell, 0, -1, WaterOrLava))
                        {
                            SetTile(Cell, WaterOrLava, true);
                            SetTile(Cell, 1, 0, WaterOrLava, true);
                            SetTile(Cell, 2, 0, WaterOrLava, true);
                            SetTile(Cell, 3, 0, WaterOrLava, true);
                        }
                        else
                        {
                            SetTile(Cell, GroundBackground, true);
                            SetTile(Cell, 1, 0, GroundBackground, true);
                            SetTile(Cell, 2, 0, GroundBackground, true);
                            SetTile(Cell, 3, 0, GroundBackground, true);
                        }
                        NumTilesModified++;
                    }
                }
            }
        } while (NumTilesModified > 0);
    }

    /// <summary>
    /// Single final pass that turns the top surface of solid ground into GroundWithPlants. It
    /// applies to a Ground or GroundNotToDig cell whose tile above is not solid, planted or water.
    /// Row 0 is skipped, so the dy -1 test always has a row to read. Any cell that TileAdjacentTo
    /// finds next to GroundBackground, a door, passage, goodie tile or water is also skipped.
    /// Because GroundWithPlants is among the types that fail the test above, a cell under a planted
    /// cell stays unplanted.
    /// </summary>
    private void SeedPlantsAlongTopsOfGroundAtVeryEnd()
    {
        for (int CellIndex = 0; CellIndex < MapGrid.Count; ++CellIndex)
        {
            ChunkScriptStampCell Cell = MapGrid[CellIndex];

            // Don't replace things adjacent to doors
            if ((Cell.Y >= 1) && !TileAdjacentTo(Cell, GroundBackground, UndergroundPassageInterInward, UndergroundPassageInterOutward, UndergroundPassageIntraDown, UndergroundPassageIntraUp, UndergroundGoodieLocation, WaterOrLava))
            {
                // This tile is ground and the tile above it is not ground or water
                if (((Cell.Variable == Ground) || (Cell.Variable == GroundNotToDig)) && !TileMatches(Cell, 0, -1, Ground, GroundWithPlants, GroundNotToDig, WaterOrLava))
                {
                    SetTile(Cell, GroundWithPlants, true);
                }
            }
        }
    }
}
