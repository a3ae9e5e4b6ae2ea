/*
 * Post-processing passes that rewrite tile values in MapGrid according to each cell's neighbours.
 * Most methods sweep the whole grid, test cells with TileMatches or TileAdjacentTo, rewrite them
 * with SetTile, and repeat until a full sweep changes nothing, so one conversion can enable
 * another in a later sweep. The group-based methods call SetContiguousTilesIntoGroups, read the
 * shared CellsByGroup lists, and write Cell.Variable directly. All but one path then call
 * ClearAllTileGroups, so the next grouping call starts from empty group state.
 */
using System.Collections.Generic;

public partial class ChunkScriptStep_InteriorGeneration : ChunkScriptStep
{
    /// <summary>
    /// Runs two fixed-point passes. The first removes ladders that have Floor or WaterOrLava at
    /// offset (0,1), (0,2) or (0,3), and removes top-solid platforms that have any ground kind or
    /// water at those offsets. The second removes ladders or platforms that have another tile of
    /// the same kind within two cells horizontally, unless a directly adjacent horizontal cell is
    /// floor (for ladders) or ground (for platforms).
    /// </summary>
    void ClearExcessLadders()
    {
        // first pass
        int numberOfMatches = 0;
        ChunkScriptStampCell Cell;

        do
        {
            // Reset for every sweep; the do-while stops only after a sweep in which no cell was
            // rewritten.
            numberOfMatches = 0;
            for (int i = 0; i < MapGrid.Count; i++)
            {
                Cell = MapGrid[i];

                if (TileMatches(Cell, InteriorLadder) == true && (TileMatches(Cell, 0, 1, Floor, WaterOrLava) == true || TileMatches(Cell, 0, 2, Floor, WaterOrLava) == true || TileMatches(Cell, 0, 3, Floor, WaterOrLava) == true))
                {
                    // A removed ladder always becomes BackgroundWall, while a removed platform
                    // below takes a sky value from its surroundings.
                    SetTile(Cell, BackgroundWall);
                    numberOfMatches++;
                }
                else if (TileMatches(Cell, UndergroundTopSolidPlatform) == true && (TileMatches(Cell, 0, 1, Ground, GroundNotToDig, GroundWithCavernEdge, GroundWithPlants, WaterOrLava) == true || TileMatches(Cell, 0, 2, Ground, GroundNotToDig, GroundWithCavernEdge, GroundWithPlants, WaterOrLava) == true || TileMatches(Cell, 0, 3, Ground, GroundNotToDig, GroundWithCavernEdge, GroundWithPlants, WaterOrLava) == true))
                {
                    // The replacement copies an adjacent sky-type value, testing NotYetDefined
                    // before SkyBlockedToBosses, and falls back to GroundBackground when neither
                    // is adjacent.
                    if (TileAdjacentTo(Cell, NotYetDefined) == true)
                        SetTile(Cell, NotYetDefined);
                    else if (TileAdjacentTo(Cell, SkyBlockedToBosses) == true)
                        SetTile(Cell, SkyBlockedToBosses);
                    else
                        SetTile(Cell, GroundBackground);
                    numberOfMatches++;
                }
            }
        } while (numberOfMatches > 0);

        // second pass
        do
        {
            numberOfMatches = 0;
            for (int i = 0; i < MapGrid.Count; i++)
            {
                Cell = MapGrid[i];

                // A ladder is kept if Floor or WaterOrLava sits directly left or right of it, even
                // when other ladders are within two cells.
                if (TileMatches(Cell, InteriorLadder) == true && TileMatches(Cell, 1, 0, Floor, WaterOrLava) == false && TileMatches(Cell, -1, 0, Floor, WaterOrLava) == false && (TileMatches(Cell, 1, 0, InteriorLadder) == true || TileMatches(Cell, 2, 0, InteriorLadder) == true || TileMatches(Cell, -1, 0, InteriorLadder) == true || TileMatches(Cell, -2, 0, InteriorLadder) == true))
                {
                    if (TileAdjacentTo(Cell, NotYetDefined) == true)
                        SetTile(Cell, NotYetDefined);
                    else if (TileAdjacentTo(Cell, SkyBlockedToBosses) == true)
                        SetTile(Cell, SkyBlockedToBosses);
                    else
                        SetTile(Cell, GroundBackground);
                    numberOfMatches++;
                }
                else if (TileMatches(Cell, UndergroundTopSolidPlatform) == true && TileMatches(Cell, 1, 0, Ground, GroundNotToDig, GroundWithCavernEdge, GroundWithPlants, WaterOrLava) == false && TileMatches(Cell, -1, 0, Ground, GroundNotToDig, GroundWithCavernEdge, GroundWithPlants, WaterOrLava) == false && (TileMatches(Cell, 1, 0, UndergroundTopSolidPlatform) == true || TileMatches(Cell, 2, 0, UndergroundTopSolidPlatform) == true || TileMatches(Cell, -1, 0, UndergroundTopSolidPlatform) == true || TileMatches(Cell, -2, 0, UndergroundTopSolidPlatform) == true))
                {
                    if (TileAdjacentTo(Cell, NotYetDefined) == true)
                        SetTile(Cell, NotYetDefined);
                    else if (TileAdjacentTo(Cell, SkyBlockedToBosses) == true)
                        SetTile(Cell, SkyBlockedToBosses);
                    else
                        SetTile(Cell, GroundBackground);
                    numberOfMatches++;
                }
            }
        } while (numberOfMatches > 0);
    }

    /// <summary>
    /// Floods the interior: background walls, undefined sky and hanging lamps become WaterOrLava,
    /// and ladders become the water platform tile.
    /// </summary>
    void ConvertWallsAndAirIntoWater()
    {
        int numberOfMatches = 0;
        ChunkScriptStampCell Cell;

        // convert all interior walls (including those treated as air) to water walls
        do
        {
            numberOfMatches = 0;
            for (int i = 0; i < MapGrid.Count; i++)
            {
                Cell = MapGrid[i];

                // The test looks at the cell alone and the output values never match it again, so
                // the second sweep finds nothing and ends the loop.
                if (TileMatches(Cell, BackgroundWall, NotYetDefined, InteriorHangingLamp) == true)
                {
                    SetTile(Cell, WaterOrLava);
                    numberOfMatches++;
                }
                else if (TileMatches(Cell, InteriorLadder) == true)
                {
                    SetTile(Cell, WaterOrLavaTopSolidPlatform);
                    numberOfMatches++;
                }
            }
        } while (numberOfMatches > 0);
    }

    /// <summary>
    /// Marks ladders that have NotYetDefined or SkyBlockedToBosses directly left or right (offset
    /// ±1,0) as InteriorLadderWithNoBackground.
    /// </summary>
    void ConvertInvalidInteriorLaddersIntoLaddersWithNoBackground()
    {
        int numberOfMatches = 0;
        ChunkScriptStampCell Cell;

        do
        {
            numberOfMatches = 0;
            for (int i = 0; i < MapGrid.Count; i++)
            {
                Cell = MapGrid[i];

                if (TileMatches(Cell, InteriorLadder) == true && (TileMatches(Cell, -1, 0, NotYetDefined, SkyBlockedToBosses) == true || TileMatches(Cell, 1, 0, NotYetDefined, SkyBlockedToBosses) == true))
                {
                    SetTile(Cell, InteriorLadderWithNoBackground);
                    numberOfMatches++;
                }
            }
        } while (numberOfMatches > 0);
    }

    void ConvertInvalidUndergroundTopSolidIntoLaddersWithNoBackground()
    {
        int numberOfMatches = 0;
        ChunkScriptStampCell Cell;

        do
        {
            numberOfMatches = 0;
            for (int i = 0; i < MapGrid.Count; i++)
            {
                Cell = MapGrid[i];

                // SkyTopSolidPlatform counts both as a trigger and as the result, so conversion
                // spreads along a row. Example: platforms at x=0..3 with sky at x=-1 convert x=0,
                // then x=1 sees x=0, and so on until all four are SkyTopSolidPlatform.
                if (TileMatches(Cell, UndergroundTopSolidPlatform, InteriorLadder) == true && (TileMatches(Cell, -1, 0, NotYetDefined, SkyBlockedToBosses, SkyTopSolidPlatform) == true || TileMatches(Cell, 1, 0, NotYetDefined, SkyBlockedToBosses, SkyTopSolidPlatform) == true || TileMatches(Cell, 0, 1, NotYetDefined, SkyBlockedToBosses, SkyTopSolidPlatform) == true))
                {
                    SetTile(Cell, SkyTopSolidPlatform);
                    numberOfMatches++;
                }
            }
        } while (numberOfMatches > 0);
    }

    /// <summary>
    /// Turns cavern-edge ground that touches open sky or a sky platform into surface plant ground.
    /// </summary>
    void ConvertInvalidUndergroundCavernEdgesIntoSurfacePlantEdges()
    {
        int numberOfMatches = 0;
        ChunkScriptStampCell Cell;

        do
        {
            numberOfMatches = 0;
            for (int i = 0; i < MapGrid.Count; i++)
            {
                Cell = MapGrid[i];

                if (TileMatches(Cell, GroundWithCavernEdge, AngledNoSeedGroundWithCavernEdgeAndBackground, AngledNoSeedGroundWithCavernEdgeAndBackgroundCavernEdge, AngledYesSeedGroundWithCavernEdgeAndBackground, AngledYesSeedGroundWithCavernEdgeAndBackgroundCavernEdge) == true && TileAdjacentTo(Cell, NotYetDefined, SkyBlockedToBosses, SkyTopSolidPlatform) == true)
                {
                    // Plain GroundWithCavernEdge becomes GroundWithPlants. Each of the four angled
                    // variants, seeded or not, becomes AngledYesSeedGroundWithPlants.
                    if (TileMatches(Cell, GroundWithCavernEdge) == true)
                    {
                        SetTile(Cell, GroundWithPlants);
                        numberOfMatches++;
                    }
                    else
                    {
                        SetTile(Cell, AngledYesSeedGroundWithPlants);
                        numberOfMatches++;
                    }
                }
            }
        }
        while (numberOfMatches > 0);

    }

    /// <summary>
    /// Turns sky cells and background-less ladders into their interior counterparts when they sit
    /// next to interior walls or lamps, or have an InteriorLadder directly left or right.
    /// </summary>
    void ConvertInvalidSkyIntoBackgroundWalls()
    {
        int numberOfMatches = 0;
        ChunkScriptStampCell Cell;

        do
        {
            numberOfMatches = 0;
            for (int i = 0; i < MapGrid.Count; i++)
            {
                Cell = MapGrid[i];

                if (TileMatches(Cell, NotYetDefined, SkyBlockedToBosses, InteriorLadderWithNoBackground) == true)
                {
                    // The results (BackgroundWall, BackgroundWallBlockedToBosses, InteriorLadder)
                    // are themselves triggers, so a sky region touching the interior is filled
                    // outward sweep by sweep.
                    if (TileAdjacentTo(Cell, BackgroundWall, BackgroundWallBlockedToBosses, InteriorHangingLamp) == true)
                    {
                        if (TileMatches(Cell, NotYetDefined) == true)
                            SetTile(Cell, BackgroundWall);
                        else if (TileMatches(Cell, InteriorLadderWithNoBackground) == true)
                            SetTile(Cell, InteriorLadder);
                        else
                            SetTile(Cell, BackgroundWallBlockedToBosses);
                        numberOfMatches++;
                    }
                    else if (TileMatches(Cell, -1, 0, InteriorLadder) == true || TileMatches(Cell, 1, 0, InteriorLadder) == true)
                    {
                        if (TileMatches(Cell, NotYetDefined) == true)
                            SetTile(Cell, BackgroundWall);
                        else if (TileMatches(Cell, InteriorLadderWithNoBackground) == true)
                            SetTile(Cell, InteriorLadder);
                        else
                            SetTile(Cell, BackgroundWallBlockedToBosses);
                        numberOfMatches++;
                    }
                }
            }
        } while (numberOfMatches > 0);
    }

    /// <summary>
    /// Finds connected regions of sky and turns each region that touches no interior, crate or
    /// water tile into glass.
    /// </summary>
    void ConvertIsolatedSkyIntoGlass()
    {
        ChunkScriptStampCell Cell;

        List<ChunkScriptStampCell> Group;

        bool tileIsPressureSurrounded;

        // Fills CellsByGroup with the connected regions of NotYetDefined and SkyBlockedToBosses
        // cells.
        SetContiguousTilesIntoGroups(NotYetDefined, SkyBlockedToBosses);

        // A null list is treated as having no groups, but the group state is still cleared before
        // returning.
        if (CellsByGroup == null)
        {
            ClearAllTileGroups();
            return;
        }

        tileIsPressureSurrounded = false;
        for (int counter = 0; counter < CellsByGroup.Count; counter++)
        {
            Group = CellsByGroup[counter];
            tileIsPressureSurrounded = false;

            for (int counter1 = 0; counter1 < Group.Count; counter1++)
            {
                Cell = Group[counter1];

                // One adjacent interior, crate or water cell is enough to leave the whole group
                // unchanged, so the scan stops at the first hit.
                if (TileAdjacentTo(Cell, BackgroundWall, BackgroundWallBlockedToBosses, InteriorHangingLamp, InteriorLadderWithNoBackground, InteriorLadder, Crates, WaterOrLava, WaterOrLavaTopSolidPlatform) == true)
                {
                    tileIsPressureSurrounded = true;
                    break;
                }
            }

            if (tileIsPressureSurrounded == true)
                continue;

            for (int counter1 = 0; counter1 < Group.Count; counter1++)
            {
                Cell = Group[counter1];

                // The size threshold is strict. Example: a 71-cell group becomes GlassTransparent,
                // and a group of exactly 70 becomes GlassVisible.
                if (Group.Count > 70) // if group has more than 70 tiles, it's large enough to be given one single "inaccessible glass block"
                    Cell.Variable = GlassTransparent;
                else
                    Cell.Variable = GlassVisible;

            }
        }
        ClearAllTileGroups();
    }

    /// <summary>
    /// Marks each connected body of WaterOrLava that touches no interior, crate, water platform or
    /// sky tile as WaterOrLavaInaccessible.
    /// </summary>
    void ConvertIsolatedWaterIntoWaterBehindGlass()
    {
        ChunkScriptStampCell Cell;

        List<ChunkScriptStampCell> Group;

        bool tileIsPressureSurrounded;

        SetContiguousTilesIntoGroups(WaterOrLava);

        if (CellsByGroup == null)
        {
            ClearAllTileGroups();
            return;
        }

        tileIsPressureSurrounded = false;
        for (int counter = 0; counter < CellsByGroup.Count; counter++)
        {
            Group = CellsByGroup[counter];
            tileIsPressureSurrounded = false;

            for (int counter1 = 0; counter1 < Group.Count; counter1++)
            {
                Cell = Group[counter1];

                // Unlike the glass pass, this neighbour list includes the sky values and leaves
                // out WaterOrLava, which is the grouped value itself.
                if (TileAdjacentTo(Cell, BackgroundWall, BackgroundWallBlockedToBosses, InteriorHangingLamp, InteriorLadderWithNoBackground, InteriorLadder, Crates, WaterOrLavaTopSolidPlatform, NotYetDefined, SkyBlockedToBosses) == true)
                {
                    tileIsPressureSurrounded = true;
                    break;
                }
            }

            if (tileIsPressureSurrounded == true)
                continue;

            for (int counter1 = 0; counter1 < Group.Count; counter1++)
            {
                Cell = Group[counter1];

                Cell.Variable = WaterOrLavaInaccessible;
            }
        }
        ClearAllTileGroups();
    }

    /// <summary>
    /// Turns a stair tile into Floor when it has Floor directly on both horizontal sides.
    /// </summary>
    void ClearStaircasesNextToTooMuch()
    {
        int numberOfMatches = 0;
        ChunkScriptStampCell Cell;

        do
        {
            numberOfMatches = 0;
            for (int i = 0; i < MapGrid.Count; i++)
            {
                Cell = MapGrid[i];

                // A converted stair had Floor on both sides, so it cannot complete the pair for a
                // neighbouring stair. Example: two adjacent stairs between floors are both kept,
                // and the second sweep changes nothing.
                if (TileMatches(Cell, FloorAngledWithStairs) == true && TileMatches(Cell, -1, 0, Floor) == true && TileMatches(Cell, 1, 0, Floor) == true)
                {
                    SetTile(Cell, Floor);
                    numberOfMatches++;
                }
            }
        } while (numberOfMatches > 0);
    }

    /// <summary>
    /// Below ground level, rewrites each connected region of sky, ladders, stairs, walls, water and
    /// crates according to what the region holds.
    /// </summary>
    void CleanUpInteriorSkiesIfBelowGroundLevel()
    {
        if (IsBelowGroundLevel == false)
            return;

        SetContiguousTilesIntoGroups(NotYetDefined, SkyBlockedToBosses, InteriorLadder, FloorAngledWithStairs, BackgroundWall, BackgroundWallBlockedToBosses, WaterOrLava, Crates);

        // This early return happens before any ClearAllTileGroups call.
        if (CellsByGroup == null)
            return;

        List<ChunkScriptStampCell> Group;

        ChunkScriptStampCell Cell;

        bool groupTouchesNonSkyTile = false;

        for (int counter = 0; counter < CellsByGroup.Count; counter++)
        {
            Group = CellsByGroup[counter];
            groupTouchesNonSkyTile = false;

            for (int counter1 = 0; counter1 < Group.Count; counter1++)
            {
                Cell = Group[counter1];
                // This checks whether the group itself holds a non-sky member, not the cells next
                // to the group.
                if (Cell.Variable != NotYetDefined && Cell.Variable != SkyBlockedToBosses)
                {
                    groupTouchesNonSkyTile = true;
                    break;
                }
            }


            for (int counter1 = 0; counter1 < Group.Count; counter1++)
            {
                Cell = Group[counter1];

                // Only the sky members of a group are rewritten; ladders, walls, water and crates
                // in the group keep their values.
                if (Cell.Variable != NotYetDefined && Cell.Variable != SkyBlockedToBosses)
                    continue;

                // Sky in a mixed group becomes wall, with SkyBlockedToBosses keeping its
                // boss-blocking form. A group made only of sky is filled with Floor.
                if (groupTouchesNonSkyTile == true)
                {
                    if (Cell.Variable == SkyBlockedToBosses)
                        Cell.Variable = BackgroundWallBlockedToBosses;
                    else
                        Cell.Variable = BackgroundWall;
                }
                else
                    Cell.Variable = Floor;
            }
        }
        ClearAllTileGroups();
    }
}
