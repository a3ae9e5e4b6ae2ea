/*
 * Holds the late steps that tidy an interior map grid after its layout exists.
 * CutInternalPassagesToConnectallSubRooms repeatedly regroups contiguous tiles and cuts one ladder
 * shaft or two-row opening per iteration until one group remains or progress stalls.
 * InteriorCleanup then runs a fixed sequence of grid fixes, passage setup and placement seeding,
 * where each step sees the tiles left by the ones before it. Most fix-up methods rescan MapGrid in
 * a do/while loop until a full scan changes nothing, so one change can trigger others within the
 * same call.
 */
using System.Collections.Generic;

public partial class ChunkScriptStep_InteriorGeneration : ChunkScriptStep
{
	#region Code

	/// <summary>
	/// Each outer iteration makes at most one cut. It scans the groups in order, tries a random
	/// direction and random cells, and stops at the first cut. A North or South cut turns Floor or
	/// FloorAngledWithStairs into InteriorLadder. An East or West cut turns a two-row strip of
	/// those floor tiles into BackgroundWall.
	/// </summary>
	private void CutInternalPassagesToConnectallSubRooms(MersenneTwister MapRandom)
	{
		// The loop condition reads CellsByGroup.Count, so the list must exist.
		if (CellsByGroup == null) { CellsByGroup = new List<List<ChunkScriptStampCell>>(); }

		// NumIterations caps the loop at 400 iterations. NumNotChanged counts consecutive
		// iterations with no cut and ends the loop at 5; any cut resets it to zero.
		int NumIterations = 0;
		int NumNotChanged = 0;

		do
		{
			NumIterations++;

			// Regrouping first makes GroupNumber reflect the cut made in the previous iteration.
			SetContiguousTilesIntoGroups(BackgroundWall, BackgroundWallBlockedToBosses, InteriorLadder);

			List<ChunkScriptStampCell> Cells;
			ChunkScriptStampCell CurCell;
			FourDirection DirectionToCheck, StartDirection;
			bool FoundChange;
			int i, j;

			StartDirection = FourDirection.North;
			DirectionToCheck = FourDirection.North;
			FoundChange = false;

			for (i = 0; i < CellsByGroup.Count; i++)
			{
				Cells = CellsByGroup[i];
				if (Cells == null) { continue; }

				DirectionToCheck = (FourDirection)MapRandom.Next(0, 4);
				StartDirection = DirectionToCheck;
				FoundChange = false;

				while (!FoundChange)
				{
					// Clears the visited marks, so every cell is a candidate again for the new
					// direction.
					for (j = 0; j < Cells.Count; j++) { Cells[j].WorkingBool = false; }

					CurCell = FindNextUnusedCellInGroup(Cells, MapRandom.Next(0, Cells.Count));
					while (CurCell != null)
					{
						switch (DirectionToCheck)
						{
							case FourDirection.North:
								// The cell needs a same-group neighbour at (1,0) or (-1,0). The
								// line from (0,-1) stepping (0,-1) must also pass the floor check
								// up to the group change. Negative y is up, since South uses
								// CellBelow with (0,1).
								if ((DoesTileMatchGroupNumber(CurCell, 1, 0, CurCell.GroupNumber) == true || DoesTileMatchGroupNumber(CurCell, -1, 0, CurCell.GroupNumber) == true)
									&& TileInLineMatchesUntilGroupNumberChanges(CurCell, 0, -1, 0, -1, CurCell.GroupNumber, Floor, FloorAngledWithStairs) == true)
								{
									FoundChange = true;

									// The shaft climbs through floor tiles until it reaches a
									// non-floor tile or the grid edge. Each step also turns the
									// left neighbour into ladder if it is floor, otherwise the
									// right one, so the shaft is two tiles wide where possible.
									ChunkScriptStampCell CurLadderCell = CurCell.CellAbove;
									while (CurLadderCell != null && TileMatches(CurLadderCell, Floor, FloorAngledWithStairs))
									{
										CurLadderCell.Variable = InteriorLadder;
										if (CurLadderCell.CellToLeft != null && TileMatches(CurLadderCell.CellToLeft, Floor, FloorAngledWithStairs) == true) { CurLadderCell.CellToLeft.Variable = InteriorLadder; }
										else if (CurLadderCell.CellToRight != null && TileMatches(CurLadderCell.CellToRight, Floor, FloorAngledWithStairs) == true) { CurLadderCell.CellToRight.Variable = InteriorLadder; }
										CurLadderCell = CurLadderCell.CellAbove;
									}
								}
								break;


							case FourDirection.South:
								// Only this direction is skipped; the rotation then moves on to
								// the next one.
								if (DisallowSouthWallCuts) { break; }

								if ((DoesTileMatchGroupNumber(CurCell, 1, 0, CurCell.GroupNumber) == true || DoesTileMatchGroupNumber(CurCell, -1, 0, CurCell.GroupNumber) == true)
									&& TileInLineMatchesUntilGroupNumberChanges(CurCell, 0, 1, 0, 1, CurCell.GroupNumber, Floor, FloorAngledWithStairs) == true)
								{
									FoundChange = true;

									ChunkScriptStampCell CurLadderCell = CurCell.CellBelow;
									while (CurLadderCell != null && TileMatches(CurLadderCell, Floor, FloorAngledWithStairs))
									{
										CurLadderCell.Variable = InteriorLadder;
										if (CurLadderCell.CellToLeft != null && TileMatches(CurLadderCell.CellToLeft, Floor, FloorAngledWithStairs) == true) { CurLadderCell.CellToLeft.Variable = InteriorLadder; }
										else if (CurLadderCell.CellToRight != null && TileMatches(CurLadderCell.CellToRight, Floor, FloorAngledWithStairs) == true) { CurLadderCell.CellToRight.Variable = InteriorLadder; }
										CurLadderCell = CurLadderCell.CellBelow;
									}
								}
								break;


							case FourDirection.East:
								if (DisallowEastWallCuts) { break; }

								// The opening is two rows tall, so both the cell's row and the row
								// at (0,1) must pass the line check. The same-group neighbour is
								// looked for above or below instead of beside.
								if ((DoesTileMatchGroupNumber(CurCell, 0, 1, CurCell.GroupNumber) == true || DoesTileMatchGroupNumber(CurCell, 0, -1, CurCell.GroupNumber) == true)
									&& TileInLineMatchesUntilGroupNumberChanges(CurCell, 1, 0, 1, 0, CurCell.GroupNumber, Floor, FloorAngledWithStairs) == true
									&& TileInLineMatchesUntilGroupNumberChanges(CurCell, 1, 1, 1, 0, CurCell.GroupNumber, Floor, FloorAngledWithStairs) == true)
								{
									FoundChange = true;

									ChunkScriptStampCell CurWallCell = CurCell.CellToRight;
									// The cut stops when either row stops being floor, which keeps
									// the two rows the same length.
									while (CurWallCell != null && TileMatches(CurWallCell, Floor, FloorAngledWithStairs) && TileMatches(CurWallCell, 0, 1, Floor, FloorAngledWithStairs))
									{
										CurWallCell.Variable = BackgroundWall;
										GetTile(CurWallCell, 0, 1).Variable = BackgroundWall;
										CurWallCell = CurWallCell.CellToRight;
									}
								}
								break;


							case FourDirection.West:
								if ((DoesTileMatchGroupNumber(CurCell, 0, 1, CurCell.GroupNumber) == true || DoesTileMatchGroupNumber(CurCell, 0, -1, CurCell.GroupNumber) == true)
									&& TileInLineMatchesUntilGroupNumberChanges(CurCell, -1, 0, -1, 0, CurCell.GroupNumber, Floor, FloorAngledWithStairs) == true
									&& TileInLineMatchesUntilGroupNumberChanges(CurCell, -1, 1, -1, 0, CurCell.GroupNumber, Floor, FloorAngledWithStairs) == true)
								{
									FoundChange = true;

									ChunkScriptStampCell CurWallCell = CurCell.CellToLeft;
									while (CurWallCell != null && TileMatches(CurWallCell, Floor, FloorAngledWithStairs) && TileMatches(CurWallCell, 0, 1, Floor, FloorAngledWithStairs))
									{
										CurWallCell.Variable = BackgroundWall;
										GetTile(CurWallCell, 0, 1).Variable = BackgroundWall;
										CurWallCell = CurWallCell.CellToLeft;
									}
								}
								break;
						}

						if (FoundChange) { break; }

						CurCell.WorkingBool = true;
						CurCell = FindNextUnusedCellInGroup(Cells, MapRandom.Next(0, Cells.Count));
					}

					if (FoundChange) { break; }

					// FourDirection.Length acts as the end marker and wraps back to North.
					DirectionToCheck++;
					if (DirectionToCheck == FourDirection.Length) { DirectionToCheck = FourDirection.North; }
					if (DirectionToCheck == StartDirection) { break; }
				}

				if (FoundChange) { break; }
			}

			if (FoundChange) { NumNotChanged = 0; }
			else { NumNotChanged++; }

			// Regrouping here lets the while condition judge the group count after this
			// iteration's cut.
			SetContiguousTilesIntoGroups(BackgroundWall, BackgroundWallBlockedToBosses, InteriorLadder);

		} while (CellsByGroup.Count > 1 && NumIterations < 400 && NumNotChanged < 5);


		// The grouping data is used only by this method's loop and is cleared before returning.
		ClearAllTileGroups();
	}



	/// <summary>
	/// Extends every ladder one tile at a time at offset (0,1) until it meets background wall, a
	/// ladder or the map's edge. Each pass adds one cell, so the loop repeats until a full scan
	/// changes nothing.
	/// </summary>
	private void SeedInteriorLaddersUnderAllInteriorLadders()
	{
		int Delta;
		do
		{
			Delta = 0;

			foreach (ChunkScriptStampCell CurCell in MapGrid)
			{
				if (TileMatches(CurCell, InteriorLadder) && TileMatches(CurCell, 0, 1, true, BackgroundWall, BackgroundWallBlockedToBosses, InteriorLadder) == false) { SetTile(CurCell, 0, 1, InteriorLadder, true); Delta++; }
			}
		} while (Delta > 0);
	}


	/// <summary>
	/// Scans from Index to the end and then from 0 up to Index, returning the first unvisited cell,
	/// or null once all are visited. For example, Count 5 and Index 3 give the order 3, 4, 0, 1, 2.
	/// </summary>
	private ChunkScriptStampCell FindNextUnusedCellInGroup(List<ChunkScriptStampCell> Cells, int Index)
	{
		ChunkScriptStampCell CurCell;

		for (int i = Index; i < Cells.Count; i++)
		{
			CurCell = Cells[i];
			if (CurCell.WorkingBool == false) { return CurCell; }
		}

		for (int i = 0; i < Index; i++)
		{
			CurCell = Cells[i];
			if (CurCell.WorkingBool == false) { return CurCell; }
		}

		return null;
	}


	/// <summary>
	/// For tutorial maps only ConvertFloorsIntoFinalFormat, SeedInteriorEntityPlacementLocations
	/// and ConvertBadStaircasesIntoFloors run. The order matters because each step tests tile types
	/// written by earlier steps.
	/// </summary>
	private void InteriorCleanup(MersenneTwister MapRandom, InteriorGenerationStyle InteriorStyle)
	{
		if (IsTutorial == false)
		{
			CleanUpInteriorSkiesIfBelowGroundLevel();
			ClearTooShortHallways();
			if (ConvertBackgroundTilesUnderCratesIntoCrates == true) { SeedCratesUnderCratesInside(); }
			if (ClearInteriorLowOverheadsWherePossible == true) { ClearInteriorLowOverheads(); }
			ClearTooNarrowSideHolesInInteriorFloors();
			ClearAngledStairsOverNothing();
			ClearStaircasesNotNextToAnything();
			ClearStaircasesNextToTooMuch();
			if (ShouldSeedExtraInteriorLaddersNextToLadders == true) { SeedExtraInteriorLaddersNextToLadders(); }
			if (ShouldClearLaddersNextToNonWalls == true) { ClearLaddersNextToNonWalls(); }
			ClearDoubledInteriorLaddersUnderOtherLadders();
			if (FloodWaterIntoInterior == true) { ConvertWallsAndAirIntoWater(); }
			ConvertInvalidInteriorLaddersIntoLaddersWithNoBackground();
			ConvertInvalidSkyIntoBackgroundWalls();
			ConvertIsolatedSkyIntoGlass();
			ConvertIsolatedWaterIntoWaterBehindGlass();
		}

		ConvertFloorsIntoFinalFormat();

		if (IsTutorial == false)
		{
			// Parent and exterior passages are set before the general pass, which is always made
			// on non-tutorial maps.
			if (HasLinkToInteriorParent == true) { SetInteriorPassages(MapRandom, true, false); }
			if (HasLinkToExteriorFromInterior == true) { SetInteriorPassages(MapRandom, true, true); }
			SetInteriorPassages(MapRandom, false, false);

			// Flooding runs again so tiles written by SetInteriorPassages are also converted.
			if (FloodWaterIntoInterior == true) { ConvertWallsAndAirIntoWater(); }
		}


		SeedInteriorEntityPlacementLocations();

		if (IsTutorial == false)
		{
			SeedInteriorHangingLampLocations(MapRandom, InteriorStyle);

			switch (InteriorStyle)
			{
				case InteriorGenerationStyle.SwitchRoom: SeedInteriorSwitchLocationAtVeryEnd(MapRandom); break;
				case InteriorGenerationStyle.InteriorNPCRescue: SeedInteriorNPCRescueLocationAtVeryEnd(MapRandom); SeedInteriorNPCRescueLocationAtVeryEnd(MapRandom); SeedInteriorNPCRescueLocationAtVeryEnd(MapRandom); break;
				case InteriorGenerationStyle.MysteryPuzzleRoom: SwapInPuzzlePlanetsForCrates(MapRandom); break;
			}

			SeedInteriorEXPPickupsAtVeryEnd(MapRandom);
		}

		// Runs last on every map. Any FloorAngledWithStairs left without Floor or FloorWithDoodads
		// at (0,1) becomes FloorWithDoodads.
		ConvertBadStaircasesIntoFloors();
	}


	private void ConvertBadStaircasesIntoFloors()
	{
		int Delta;
		do
		{
			Delta = 0;

			foreach (ChunkScriptStampCell CurCell in MapGrid)
			{
				if (TileMatches(CurCell, FloorAngledWithStairs) && TileMatches(CurCell, 0, 1, Floor, FloorWithDoodads) == false)
				{
					SetTile(CurCell, FloorWithDoodads, true); Delta++;
				}
			}

		} while (Delta > 0);
	}


	/// <summary>
	/// A staircase touching NotYetDefined becomes Floor. Otherwise, a staircase with no Floor at
	/// (-1,0) or (1,0) becomes BackgroundWall. Rescanning lets one removal strand the next
	/// staircase in a run.
	/// </summary>
	private void ClearStaircasesNotNextToAnything()
	{
		int Delta;
		do
		{
			Delta = 0;

			foreach (ChunkScriptStampCell CurCell in MapGrid)
			{
				if (TileMatches(CurCell, FloorAngledWithStairs) == false) { continue; }

				if (TileAdjacentTo(CurCell, NotYetDefined) == true)
				{
					SetTile(CurCell, Floor, true); Delta++; continue;
				}

				if (TileMatches(CurCell, FloorAngledWithStairs) && TileMatches(CurCell, -1, 0, Floor) == false && TileMatches(CurCell, 1, 0, Floor) == false)
				{
					SetTile(CurCell, BackgroundWall, true); Delta++; continue;
				}
			}

		} while (Delta > 0);
	}


	/// <summary>
	/// A lone ladder gains a partner so ladders end up two wide. The partner goes at (-1,0) when X
	/// is above 2, otherwise at (1,0); at X = 2 it goes right. A new partner satisfies the test, so
	/// the loop settles after one addition per lone ladder.
	/// </summary>
	private void SeedExtraInteriorLaddersNextToLadders()
	{
		int Delta;
		do
		{
			Delta = 0;

			foreach (ChunkScriptStampCell CurCell in MapGrid)
			{
				if (TileMatches(CurCell, InteriorLadder) == false) { continue; }

				if (TileMatches(CurCell, -1, 0, InteriorLadder) == false && TileMatches(CurCell, 1, 0, InteriorLadder) == false)
				{
					if (CurCell.X > 2) { SetTile(CurCell, -1, 0, InteriorLadder, true); }
					else { SetTile(CurCell, 1, 0, InteriorLadder, true); }
					Delta++;
				}
			}

		} while (Delta > 0);
	}


	/// <summary>
	/// The first two rules remove interior ladders that have no Floor beside them, or that have a
	/// side which is neither ladder nor Floor. The third rule trims UndergroundTopSolidPlatform on
	/// non-interior maps. Removal cascades: in the row Floor, Ladder, Ladder, Wall the right ladder
	/// goes first, and the next scan removes the left ladder because its right side is now
	/// BackgroundWall.
	/// </summary>
	private void ClearLaddersNextToNonWalls()
	{
		int Delta;
		do
		{
			Delta = 0;

			foreach (ChunkScriptStampCell CurCell in MapGrid)
			{
				if ((IsInterior == true
					&& TileMatches(CurCell, InteriorLadder) == true
					&& (TileMatches(CurCell, -1, 0, Floor) == false
					&& TileMatches(CurCell, 1, 0, Floor) == false)))
				{
					SetTile(CurCell, BackgroundWall, true); Delta++; continue;
				}

				if (IsInterior == true
					&& TileMatches(CurCell, InteriorLadder) == true
					&& (TileMatches(CurCell, -1, 0, InteriorLadder, Floor) == false
					|| TileMatches(CurCell, 1, 0, InteriorLadder, Floor) == false))
				{
					SetTile(CurCell, BackgroundWall, true); Delta++; continue;
				}

				if (IsInterior == false
					&& TileMatches(CurCell, UndergroundTopSolidPlatform) == true
					&& (TileMatches(CurCell, -1, 0, UndergroundTopSolidPlatform, Ground, GroundNotToDig, GroundWithCavernEdge, GroundWithPlants) == false
					|| TileMatches(CurCell, 1, 0, UndergroundTopSolidPlatform, Ground, GroundNotToDig, GroundWithCavernEdge, GroundWithPlants) == false))
				{
					SetTile(CurCell, GroundBackground, true); Delta++; continue;
				}
			}

		} while (Delta > 0);
	}


	private void ClearDoubledInteriorLaddersUnderOtherLadders()
	{
		int Delta;

		// Removal cascades down a column. A three-high column with no side ladders loses its top
		// cell on each scan until the whole column is gone.
		do
		{
			Delta = 0;

			foreach (ChunkScriptStampCell CurCell2 in MapGrid)
			{
				// First pass keeps only ladder cells that have a ladder above or a ladder beside
				// them. The top cell of a column survives only if a neighbour in its row is a
				// ladder.
				if (TileMatches(CurCell2, InteriorLadder) == true && TileMatches(CurCell2.CellAbove, InteriorLadder) == false && TileMatches(CurCell2.CellToLeft, InteriorLadder) == false && TileMatches(CurCell2.CellToRight, InteriorLadder) == false)
				{
					SetTile(CurCell2, BackgroundWall, true); Delta++;
				}
			}

		} while (Delta > 0);


		// Second pass removes a ladder of a pair once its partner has gone, leaving no ladder on
		// either side of it. It repeats until a full scan changes nothing.
		do
		{
			Delta = 0;

			foreach (ChunkScriptStampCell CurCell2 in MapGrid)
			{
				if (TileMatches(CurCell2, InteriorLadder) == true && TileMatches(CurCell2.CellToLeft, InteriorLadder) == false && TileMatches(CurCell2.CellToRight, InteriorLadder) == false)
				{
					SetTile(CurCell2, BackgroundWall, true); Delta++;
				}
			}

		} while (Delta > 0);
	}

	#endregion
}
