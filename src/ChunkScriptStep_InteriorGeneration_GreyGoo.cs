/*
 * Finishing passes over a chunk's tile grid: each method walks every cell of MapGrid once and
 * rewrites tile types in place through SetTile, based on the cell's own type and its neighbours as
 * read by TileMatches and TileAdjacentTo. Together they mark ground and water borders against
 * undefined space, turn step-shaped ground corners into angled tiles, place entity seed markers
 * above floors, convert exposed passage and goodie cells, and drop runs of platforms beside ground
 * tops. Writes land in the same grid being scanned, so a cell rewritten earlier in a pass is seen
 * in its new type by later cells of that pass, and each pass sees whatever passes before it wrote.
 * As the file's own notes show, a Y offset of -1 is the tile above and +1 the tile below.
 */
using UnityEngine;

public partial class ChunkScriptStep_InteriorGeneration : ChunkScriptStep
{
    /// <summary>
    /// Gives ground cells that are not fully enclosed by ground a visible border, and gives
    /// background cells that border undefined space a background border. GroundWithPlants and
    /// GroundWithCavernEdge are both in the enclosure list, so a cell rewritten to either still
    /// counts as ground for its neighbours, and rewriting one cell does not expose the next.
    /// </summary>
    private void SeedCavernEdgesAlongAllRemainingGroundsAtVeryEnd()
	{
		ChunkScriptStampCell CurrentStampCell;
                
		for (int i = 0; i < MapGrid.Count; ++i) //go through every tile
		{
			CurrentStampCell = MapGrid[i];

            if (CurrentStampCell.Variable == Ground || CurrentStampCell.Variable == GroundNotToDig)
            {
                // Only cells with some side that is not plain, planted, bordered or not-to-dig
                // ground get a border; fully enclosed ground is left as it is.
                if (!TileAdjacentToOnAllSides(CurrentStampCell, true, Ground, GroundWithPlants, GroundWithCavernEdge, GroundNotToDig))
                {
                    // Planted ground needs open or entity-seeded space next to it and no water or
                    // lava beside it; ground touching water or lava, or bordering only other kinds
                    // of tile, gets the plain cavern edge instead. GroundNotToDig is rewritten by
                    // the same rule.
                    if (TileAdjacentTo(CurrentStampCell, NotYetDefined, EntitySeedAny, EntitySeedNonInteractiveOnly) && !TileAdjacentTo(CurrentStampCell, WaterOrLava))
                        SetTile(CurrentStampCell, GroundWithPlants, true);
                    else
                        SetTile(CurrentStampCell, GroundWithCavernEdge, true);
                }
            }
            else if (CurrentStampCell.Variable == GroundBackground)
            {
                // Only NotYetDefined counts here, so background that touches water or ground but
                // no undefined space stays plain GroundBackground.
                if (TileAdjacentTo(CurrentStampCell, NotYetDefined))
                {
                    SetTile(CurrentStampCell, GroundBackgroundWithCavernEdge, true);
                }
            }
		}
	}

    /// <summary>
    /// Marks the water or lava surface: a WaterOrLava cell touching NotYetDefined becomes the edged
    /// variant, while cells with no undefined neighbour are left unchanged.
    /// </summary>
    private void SeedWaterWithCavernEdgesAtTopOfWaterAtVeryEnd()
    {
        ChunkScriptStampCell CurrentStampCell;

        for (int i = 0; i < MapGrid.Count; ++i) //go through every tile
        {
            CurrentStampCell = MapGrid[i];

            if (CurrentStampCell.Variable == WaterOrLava && TileAdjacentTo(CurrentStampCell, NotYetDefined))
                SetTile(CurrentStampCell, WaterOrLavaWithCavernEdge, true);
        }
    }

    /// <summary>
    /// Turns a bordered ground cell into an upward angled tile where it forms a corner step: ground
    /// below, nothing ground-like above, and neighbours that are neither both ground-like nor both
    /// open. SeedAngledBottomGroundsAtVeryEnd and AddTopSolidPlatformsAtVeryEnd both list the
    /// AngledYes types written here as ground.
    /// </summary>
    private void SeedAngledTopGroundsAtVeryEnd()
    {
        ChunkScriptStampCell CurrentStampCell;

        for (int i = 0; i < MapGrid.Count; ++i) //go through every tile
        {
            CurrentStampCell = MapGrid[i];

            // Only columns 2 through CurrentWidth - 2 are considered. For a width of 20 that is X
            // = 2 to 18, so the side and diagonal neighbours checked below lie in columns 1 to 19.
            if (CurrentStampCell.X < 2
                || CurrentStampCell.X >= CurrentWidth - 1)
                continue;

            // The two side tests together require that the left and right neighbours are not both
            // ground-like and not both open. A cell with ground on the left and open background on
            // the right qualifies; a flat floor top or a lone pillar does not. Because the scan
            // writes in place, a neighbour already turned into an angled tile earlier in this pass
            // blocks the cell, which keeps two angles from sitting side by side.
            if (TileMatches(CurrentStampCell, GroundWithPlants, GroundWithCavernEdge) //only seed angles sticking up when the tile here is within ground
                && (!TileMatches(CurrentStampCell, 1, 0, GroundWithPlants, GroundWithCavernEdge, AngledYesSeedGroundWithPlants, AngledYesSeedGroundWithCavernEdgeAndBackground, AngledYesSeedGroundWithCavernEdgeAndBackgroundCavernEdge, Ground, GroundNotToDig) //only seed angles sticking up when the tiles to the right and left are not both within ground
                    || !TileMatches(CurrentStampCell, -1, 0, GroundWithPlants, GroundWithCavernEdge, AngledYesSeedGroundWithPlants, AngledYesSeedGroundWithCavernEdgeAndBackground, AngledYesSeedGroundWithCavernEdgeAndBackgroundCavernEdge, Ground, GroundNotToDig))
                && !TileMatches(CurrentStampCell, 0, -1, GroundWithPlants, GroundWithCavernEdge, AngledYesSeedGroundWithPlants, AngledYesSeedGroundWithCavernEdgeAndBackground, AngledYesSeedGroundWithCavernEdgeAndBackgroundCavernEdge, Ground, GroundNotToDig) //only seed angles sticking up when the tile above is not within ground
				&& !TileAdjacentTo(CurrentStampCell, UndergroundPassageInterInward, UndergroundPassageInterOutward, UndergroundPassageIntraDown, UndergroundPassageIntraUp, UndergroundGoodieLocation, OutdoorWorldMapEntrance, OutdoorCrossChunkInward, OutdoorCrossChunkOutward) //these wouldn't let us know that the above tiles are clear
				&& !TileMatches(CurrentStampCell, -1, -1, UndergroundPassageInterInward, UndergroundPassageInterOutward, UndergroundPassageIntraDown, UndergroundPassageIntraUp, UndergroundGoodieLocation) //DIAGONAL UP LEFT
				&& !TileMatches(CurrentStampCell, 1, -1, UndergroundPassageInterInward, UndergroundPassageInterOutward, UndergroundPassageIntraDown, UndergroundPassageIntraUp, UndergroundGoodieLocation) //DIAGONAL UP RIGHT
				&& TileMatches(CurrentStampCell, 0, 1, GroundWithPlants, GroundWithCavernEdge, Ground, GroundNotToDig) //Only seed angles sticking up when the tile below is within ground.
                && !TileMatches(CurrentStampCell, 1, 0, AngledYesSeedGroundWithPlants, AngledYesSeedGroundWithCavernEdgeAndBackground, AngledYesSeedGroundWithCavernEdgeAndBackgroundCavernEdge) //avoid this occuring next to angles sticking up to the right - for diamond shapes
                && !TileMatches(CurrentStampCell, -1, 0, AngledYesSeedGroundWithPlants, AngledYesSeedGroundWithCavernEdgeAndBackground, AngledYesSeedGroundWithCavernEdgeAndBackgroundCavernEdge) //avoid this occuring next to angles sticking up to the left - for diamond shapes
                && (!TileMatches(CurrentStampCell, 1, 0, NotYetDefined, GroundBackground, GroundBackgroundBlockedToBosses, GroundBackgroundWithCavernEdge, WaterOrLava, WaterOrLavaInaccessible) //only seed angles when the tiles to the right and left are not both open
                    || !TileMatches(CurrentStampCell, -1, 0, NotYetDefined, GroundBackground, GroundBackgroundBlockedToBosses, GroundBackgroundWithCavernEdge, WaterOrLava, WaterOrLavaInaccessible))
                )
			{
                // Planted ground keeps its plants on the angle. Otherwise the next condition reads
                // as "no open or seeded neighbour, or (water edges are not being seeded and water
                // or lava is adjacent)", because && binds tighter than ||. Only a cell with an
                // open or seeded neighbour, and either water edges being seeded or no water or
                // lava beside it, gets the cavern-edge variant.
                if (TileMatches(CurrentStampCell, GroundWithPlants)) //AngledYesSeedGroundWithPlants
                    SetTile(CurrentStampCell, AngledYesSeedGroundWithPlants, true);
                else
                {
                    //otherwise, use AngledYesSeedGroundWithCavernEdgeAndBackground, unless it is near cavern edges for AngledYesSeedGroundWithCavernEdgeAndBackgroundCavernEdge
                    if (!TileAdjacentTo(CurrentStampCell, NotYetDefined, EntitySeedNonInteractiveOnly, EntitySeedAny) || !ShouldSeedWaterWithCavernEdgesAtTopOfWater && TileAdjacentTo(CurrentStampCell, WaterOrLava))
                        SetTile(CurrentStampCell, AngledYesSeedGroundWithCavernEdgeAndBackground, true);
                    else
                        SetTile(CurrentStampCell, AngledYesSeedGroundWithCavernEdgeAndBackgroundCavernEdge, true);
                }

                continue;
			}
        }
    }

    /// <summary>
    /// Mirrors the upward pass for the underside of ground: a GroundWithCavernEdge cell with ground
    /// above, nothing ground-like below and a side step becomes a downward angled tile. Unlike the
    /// upward pass, it refuses any cell touching water or lava, and it treats both the AngledYes
    /// and AngledNo types as ground and as blocking neighbours.
    /// </summary>
    private void SeedAngledBottomGroundsAtVeryEnd()
    {
        ChunkScriptStampCell CurrentStampCell;

        for (int i = 0; i < MapGrid.Count; ++i) //go through every tile
        {
            CurrentStampCell = MapGrid[i];

            if (CurrentStampCell.X < 2
                || CurrentStampCell.X >= CurrentWidth - 1)
                continue;

            // Only GroundWithCavernEdge qualifies, so planted ground and plain Ground never get a
            // downward angle here. The tile above must be one of the four plain ground types, so a
            // cell directly under an angled tile is skipped.
            if (TileMatches(CurrentStampCell, GroundWithCavernEdge) //only seed angles sticking down when the tile here is within ground
                && (!TileMatches(CurrentStampCell, 1, 0, GroundWithCavernEdge, GroundWithPlants, AngledYesSeedGroundWithPlants, AngledYesSeedGroundWithCavernEdgeAndBackground, AngledNoSeedGroundWithCavernEdgeAndBackground, AngledYesSeedGroundWithCavernEdgeAndBackgroundCavernEdge, AngledNoSeedGroundWithCavernEdgeAndBackgroundCavernEdge, Ground, GroundNotToDig) //only seed angles sticking down when the tiles to the right and left are not both within ground
				    || !TileMatches(CurrentStampCell, -1, 0, GroundWithCavernEdge, GroundWithPlants, AngledYesSeedGroundWithPlants, AngledYesSeedGroundWithCavernEdgeAndBackground, AngledNoSeedGroundWithCavernEdgeAndBackground, AngledYesSeedGroundWithCavernEdgeAndBackgroundCavernEdge, AngledNoSeedGroundWithCavernEdgeAndBackgroundCavernEdge, Ground, GroundNotToDig))
				&& !TileMatches(CurrentStampCell, 0, 1, GroundWithCavernEdge, GroundWithPlants, AngledYesSeedGroundWithPlants, AngledYesSeedGroundWithCavernEdgeAndBackground, AngledNoSeedGroundWithCavernEdgeAndBackground, AngledYesSeedGroundWithCavernEdgeAndBackgroundCavernEdge, AngledNoSeedGroundWithCavernEdgeAndBackgroundCavernEdge, Ground, GroundNotToDig) //only seed angles sticking down when the tile below is not within ground
				&& !TileAdjacentTo(CurrentStampCell, WaterOrLava, UndergroundPassageInterInward, UndergroundPassageInterOutward, UndergroundPassageIntraDown, UndergroundPassageIntraUp, OutdoorWorldMapEntrance, OutdoorCrossChunkInward, OutdoorCrossChunkOutward, UndergroundGoodieLocation) //these wouldn't let us know that the below tiles are clear
                && TileMatches(CurrentStampCell, 0, -1, GroundWithPlants, GroundWithCavernEdge, Ground, GroundNotToDig) //only seed angles sticking down when the tile above is within ground
				&& !TileMatches(CurrentStampCell, 1, 0, AngledYesSeedGroundWithPlants, AngledYesSeedGroundWithCavernEdgeAndBackground, AngledNoSeedGroundWithCavernEdgeAndBackground, AngledYesSeedGroundWithCavernEdgeAndBackgroundCavernEdge, AngledNoSeedGroundWithCavernEdgeAndBackgroundCavernEdge) //avoid this occuring next to angles sticking up or down to the right - for diamond shapes
				&& !TileMatches(CurrentStampCell, -1, 0, AngledYesSeedGroundWithPlants, AngledYesSeedGroundWithCavernEdgeAndBackground, AngledNoSeedGroundWithCavernEdgeAndBackground, AngledYesSeedGroundWithCavernEdgeAndBackgroundCavernEdge, AngledNoSeedGroundWithCavernEdgeAndBackgroundCavernEdge) //avoid this occuring next to angles sticking up or down to the left - for diamond shapes
				&& (!TileMatches(CurrentStampCell, 1, 0, NotYetDefined, WaterOrLava, GroundBackground, GroundBackgroundBlockedToBosses, GroundBackgroundWithCavernEdge) //only seed angles when the tiles to the right and left are not both open
                    || !TileMatches(CurrentStampCell, -1, 0, NotYetDefined, WaterOrLava, GroundBackground, GroundBackgroundBlockedToBosses, GroundBackgroundWithCavernEdge))
				)
			{
				// An open or entity-seeded neighbour selects the variant with a cavern edge; any
				// other cell gets the background variant.
				if (TileAdjacentTo(CurrentStampCell, NotYetDefined, EntitySeedNonInteractiveOnly, EntitySeedAny))
					SetTile(CurrentStampCell, AngledNoSeedGroundWithCavernEdgeAndBackgroundCavernEdge, true);
				else
                    SetTile(CurrentStampCell, AngledNoSeedGroundWithCavernEdgeAndBackground, true);

                continue;
			}
        }
    }



    /// <summary>
    /// Marks spots where entities may be placed: an open cell standing directly on non-angled
    /// ground and away from passages. A cell whose lower neighbour is angled is skipped, so seeds
    /// sit only on flat ground.
    /// </summary>
    private void SeedEntityPlacementLocationsAtVeryEnd() //want to add entities
	{
		ChunkScriptStampCell CurrentStampCell;

		for (int i = 0; i < MapGrid.Count; ++i) //go through every tile
		{
			CurrentStampCell = MapGrid[i];

            // When SkipAllWaterCleanupSteps is false, the third type repeats NotYetDefined and
            // adds nothing, so only GroundBackground and NotYetDefined cells qualify. When it is
            // true, WaterOrLava cells qualify too.
            if (!TileMatches(CurrentStampCell, GroundBackground, NotYetDefined, SkipAllWaterCleanupSteps ? WaterOrLava : NotYetDefined)) 
                continue;

            if (!TileMatches(CurrentStampCell, 0, 1, AngledYesSeedGroundWithPlants, AngledYesSeedGroundWithCavernEdgeAndBackground, AngledNoSeedGroundWithCavernEdgeAndBackground, AngledYesSeedGroundWithCavernEdgeAndBackgroundCavernEdge, AngledNoSeedGroundWithCavernEdgeAndBackgroundCavernEdge)
                && TileMatches(CurrentStampCell, 0, 1, Ground, GroundWithPlants, GroundWithCavernEdge, GroundNotToDig)
                && !TileAdjacentTo(CurrentStampCell, UndergroundPassageInterInward, UndergroundPassageInterOutward, UndergroundPassageIntraDown, UndergroundPassageIntraUp))
			{
				// In an exterior chunk, the two outermost columns on each side (X < 2 or X >=
				// CurrentWidth - 2) get only non-interactive seeds. For a width of 20 those are X
				// = 0, 1, 18 and 19.
				if (IsExterior && (CurrentStampCell.X >= CurrentWidth - 2 || CurrentStampCell.X < 2))
					SetTile(CurrentStampCell, EntitySeedNonInteractiveOnly, true);
				else
				{
				    // Uses the same water switch as above. Background cells, and water or lava
				    // cells when water cleanup is skipped, take the combined entity-and-background
				    // seed, which leaves NotYetDefined cells to take EntitySeedAny.
				    if (TileMatches(CurrentStampCell, GroundBackground, SkipAllWaterCleanupSteps ? WaterOrLava : GroundBackground))
					    SetTile(CurrentStampCell, EntityAndGroundBGSeedAny, true);
                    else
                        SetTile(CurrentStampCell, EntitySeedAny, true);

                }
                continue;

            }
        }
    }

    /// <summary>
    /// Converts goodie locations and inward or downward passages that touch NotYetDefined into
    /// SurfaceGoodieLocation, and puts entity seeds on whichever sides are open.
    /// </summary>
    private void CleanUpEntityPlacementLocationsAndDoorsAtVeryEnd()
    {
        ChunkScriptStampCell CurrentStampCell;

        for (int i = 0; i < MapGrid.Count; ++i) //go through every tile
        {
            CurrentStampCell = MapGrid[i];

            if (!TileMatches(CurrentStampCell, UndergroundGoodieLocation, UndergroundPassageInterInward, UndergroundPassageIntraDown))
                continue;

            if (TileAdjacentTo(CurrentStampCell, NotYetDefined))
            {
                SetTile(CurrentStampCell, SurfaceGoodieLocation, true);
                // These side checks run after the cell itself is rewritten, but they read only the
                // neighbours. Each open left or right neighbour becomes EntitySeedAny, and a side
                // holding any other tile is left alone.
                if (TileMatches(CurrentStampCell, -1, 0, NotYetDefined))
                    SetTile(CurrentStampCell, -1, 0, EntitySeedAny, true);
                if (TileMatches(CurrentStampCell, 1, 0, NotYetDefined))
                    SetTile(CurrentStampCell, 1, 0, EntitySeedAny, true);
            }
        }
    }

    /// <summary>
    /// Drops vertical runs of UndergroundTopSolidPlatform tiles down from open cells beside the top
    /// corner of a ground mass. Each candidate cell is accepted at the configured percentage, using
    /// the supplied generator.
    /// </summary>
    private void AddTopSolidPlatformsAtVeryEnd(MersenneTwister Random)
    {
        // A percentage of zero or below skips the scan entirely, so no number is drawn from the
        // generator.
        if (PercentageOfTheTimeToSeedTopSolidPlatformsInUndergroundsOrExteriors <= 0) return;

        ChunkScriptStampCell CurrentStampCell;
        int j;


        for (int i = 0; i < MapGrid.Count; ++i) //go through every tile
        {
            CurrentStampCell = MapGrid[i];


            // The cell must be GroundBackground with a ground-like tile, angled types included, on
            // one side. Either the tile diagonally above that side must not be ground-like, or the
            // tile above this cell must be GroundBackgroundWithCavernEdge; this places the cell
            // beside the topmost tile of that ground.
            if (!TileMatches(CurrentStampCell, GroundBackground)
                || !(TileMatches(CurrentStampCell, -1, 0, Ground, GroundNotToDig, GroundWithCavernEdge, GroundWithPlants, AngledNoSeedGroundWithCavernEdgeAndBackground, AngledNoSeedGroundWithCavernEdgeAndBackgroundCavernEdge, AngledYesSeedGroundWithCavernEdgeAndBackground, AngledYesSeedGroundWithCavernEdgeAndBackgroundCavernEdge, AngledYesSeedGroundWithPlants) //only place platforms beside the top edge of a ground on the left
                        && (!TileMatches(CurrentStampCell, -1, -1, Ground, GroundNotToDig, GroundWithCavernEdge, GroundWithPlants, AngledNoSeedGroundWithCavernEdgeAndBackground, AngledNoSeedGroundWithCavernEdgeAndBackgroundCavernEdge, AngledYesSeedGroundWithCavernEdgeAndBackground, AngledYesSeedGroundWithCavernEdgeAndBackgroundCavernEdge, AngledYesSeedGroundWithPlants)
                            || TileMatches(CurrentStampCell, 0, -1, GroundBackgroundWithCavernEdge))
                    || TileMatches(CurrentStampCell, 1, 0, Ground, GroundNotToDig, GroundWithCavernEdge, GroundWithPlants, AngledNoSeedGroundWithCavernEdgeAndBackground, AngledNoSeedGroundWithCavernEdgeAndBackgroundCavernEdge, AngledYesSeedGroundWithCavernEdgeAndBackground, AngledYesSeedGroundWithCavernEdgeAndBackgroundCavernEdge, AngledYesSeedGroundWithPlants) //or on the right
                        && (!TileMatches(CurrentStampCell, 1, -1, Ground, GroundNotToDig, GroundWithCavernEdge, GroundWithPlants, AngledNoSeedGroundWithCavernEdgeAndBackground, AngledNoSeedGroundWithCavernEdgeAndBackgroundCavernEdge, AngledYesSeedGroundWithCavernEdgeAndBackground, AngledYesSeedGroundWithCavernEdgeAndBackgroundCavernEdge, AngledYesSeedGroundWithPlants)
                            || TileMatches(CurrentStampCell, 0, -1, GroundBackgroundWithCavernEdge))))

                continue;

            // The column must also be open above the cell and for three tiles below it, so a run
            // has room. At 100 or more every candidate is taken without drawing a number;
            // otherwise a setting of 30, for example, accepts the cell when the drawn value is
            // below 30.
            if (TileMatches(CurrentStampCell, 0, -1, GroundBackground, UndergroundTopSolidPlatform, GroundBackgroundWithCavernEdge)
                && TileMatches(CurrentStampCell, 0, 1, GroundBackground, UndergroundTopSolidPlatform)
                && TileMatches(CurrentStampCell, 0, 2, GroundBackground, UndergroundTopSolidPlatform)
                && TileMatches(CurrentStampCell, 0, 3, GroundBackground, UndergroundTopSolidPlatform)
                && (PercentageOfTheTimeToSeedTopSolidPlatformsInUndergroundsOrExteriors >= 100 || Random.Next(0, 100) < PercentageOfTheTimeToSeedTopSolidPlatformsInUndergroundsOrExteriors))
            {
                // The run extends while the current tile is GroundBackground and the one under it
                // is background or platform. It stops before a passage directly below, two below,
                // or diagonally below on either side. Example: with four GroundBackground tiles
                // under the cell and ground beneath those, j = 0 to 3 are filled, and the lowest
                // background tile stays open because its own lower neighbour is ground.
                for (j = 0; TileMatches(CurrentStampCell, 0, j, GroundBackground) && TileMatches(CurrentStampCell, 0, j + 1, GroundBackground, UndergroundTopSolidPlatform)
                    && !TileMatches(CurrentStampCell, 0, j + 1, UndergroundPassageInterInward, UndergroundPassageInterOutward, UndergroundPassageIntraDown, UndergroundPassageIntraUp)
                    && !TileMatches(CurrentStampCell, 0, j + 2, UndergroundPassageInterInward, UndergroundPassageInterOutward, UndergroundPassageIntraDown, UndergroundPassageIntraUp)
                    && !TileMatches(CurrentStampCell, -1, j + 1, UndergroundPassageInterInward, UndergroundPassageInterOutward, UndergroundPassageIntraDown, UndergroundPassageIntraUp)
                    && !TileMatches(CurrentStampCell, 1, j + 1, UndergroundPassageInterInward, UndergroundPassageInterOutward, UndergroundPassageIntraDown, UndergroundPassageIntraUp); j++)
                {
                    // Filled cells are no longer GroundBackground, so if the outer scan reaches
                    // them later they fail its first test and start no new run.
                    SetTile(CurrentStampCell, 0, j, UndergroundTopSolidPlatform, true);
                }

                continue;
            }
        }
    }
}
