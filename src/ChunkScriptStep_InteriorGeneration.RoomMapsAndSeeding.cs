/*
 * Loads text room maps from disk and shapes a chunk's cell grid. It places door and goodie spots,
 * entity and lamp seeds, random ground profiles, platforms, water, and dug-out caverns. Every
 * method works on the shared MapGrid and the scratch lists workingCells and workingCells2, which
 * are cleared or refilled at the start of each use. Every random choice comes from the
 * MersenneTwister passed in, so the same seed and call order rebuild the same layout. Door
 * placement must run FindAllPotentialInteriorPassageLocations first, which SetInteriorPassages
 * does itself, because that step marks candidate cells before they are chosen or turned back into
 * wall.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public partial class ChunkScriptStep_InteriorGeneration : ChunkScriptStep
{
	/// <summary>
	/// Nulls the four neighbour links on every cell of the current and old grids so that no cell
	/// still points at another after cleanup. MapGrid itself keeps its cells, while oldMapGrid and
	/// CellsByGroup are emptied.
	/// </summary>
	public void CleanUpAllOldData()
	{
		workingCells.Clear();
		workingCells2.Clear();
		
		ChunkScriptStampCell cell;
		for (int index = 0; index < MapGrid.Count; index++)
		{
			cell = MapGrid[index];
			cell.CellAbove = null;
			cell.CellBelow = null;
			cell.CellToLeft = null;
			cell.CellToRight = null;
		}
		
		if (oldMapGrid != null)
		{
			for (int index = 0; index < oldMapGrid.Count; index++)
			{
				cell = oldMapGrid[index];
				cell.CellAbove = null;
				cell.CellBelow = null;
				cell.CellToLeft = null;
				cell.CellToRight = null;
			}
			oldMapGrid.Clear();
		}
		
		if (CellsByGroup != null)
			CellsByGroup.Clear();
	}

	private MersenneTwister InitializeRandom(int RandomSeed)
	{
		return new MersenneTwister(RandomSeed);
	}
	
	/// <summary>
	/// Picks one of the given folders by a uniform index draw, then loads a random map from it.
	/// </summary>
	private string[] LoadRoomMapFromList(MersenneTwister Random, params string[] FolderNames)
	{
		return LoadRoomMap(FolderNames[Random.Next(0, FolderNames.Length)], Random);
	}

	/// <summary>
	/// Returns null when the folder is missing or holds no .txt files, so callers must handle null.
	/// Unless SkipDoorsFolderAdditions is set, a door subfolder is chosen from the door count. For
	/// example, with 2 inward doors and a parent link the count is 3, giving "/Doors3" in exact
	/// mode and "/Doors5" otherwise.
	/// </summary>
	private string[] LoadRoomMap(string FolderName, MersenneTwister Random)
	{
		if (!SkipDoorsFolderAdditions)
		{
			int numberOfDoorsOnThisSize = NumberOfInteriorDoorsInward;
			if (HasLinkToInteriorParent) numberOfDoorsOnThisSize++;
			if (HasLinkToExteriorFromInterior) numberOfDoorsOnThisSize++;

			// The alternate name replaces FolderName entirely rather than being appended to it.
			if (ChooseDoorsFileExactlyEqualToNumberOfDoors)
				FolderName = FolderName + "/Doors" + numberOfDoorsOnThisSize;
			else if (numberOfDoorsOnThisSize <= 2 && AlternateIfOnlyTwoOrLessDoors != "")
				FolderName = AlternateIfOnlyTwoOrLessDoors;
			else
			{
				if (numberOfDoorsOnThisSize <= 5)
					FolderName += "/Doors5";
				else
					FolderName += "/Doors10";
			}
		}

		string containingFolder = GetFullPathTo("Logic/RoomMaps/" + FolderName);
		
		if (!Directory.Exists(containingFolder))
		{
			Debug.Log("Could not find directory " + containingFolder);
			return null;
		}
		
		string[] txtFiles = Directory.GetFiles(containingFolder, "*.txt");
		if (txtFiles.Length == 0)
		{
			Debug.Log("Could not find any txt files in " + containingFolder);
			return null;
		}
	
		string txtTouse = txtFiles[Random.Next(0, txtFiles.Length)];
		// Skips "RoomMaps" (8 characters) plus the following separator, so
		// ".../RoomMaps/Caves/Doors5/a.txt" sets the status to "Caves/Doors5/a.txt".
		int indexAfterRoomMaps = txtTouse.IndexOf("RoomMaps") + 9;
		if (indexAfterRoomMaps < txtTouse.Length)
			this.SetStatus(txtTouse.Substring(indexAfterRoomMaps));
		else
			this.SetStatus("");

		return System.IO.File.ReadAllLines(txtTouse);
	}

	/// <summary>
	/// Returns the file's lines, or null if the named file is absent under the Tutorial folder.
	/// </summary>
	private string[] LoadTutorialMap(string FileName, MersenneTwister Random)
	{
		string fullFilePath = GetFullPathTo("Logic/RoomMaps/Tutorial/" + FileName + ".txt");
		
		if (!System.IO.File.Exists(fullFilePath))
		{
			Debug.Log("Could not find file " + fullFilePath);
			return null;
		}
		
		return System.IO.File.ReadAllLines(fullFilePath);
	}

	/// <summary>
	/// Works in a single pass. An angled stairs tile becomes plain Floor when both its X neighbours
	/// are Floor or Blocks. It is then checked again at once, so it can end up as FloorWithDoodads
	/// in the same pass.
	/// </summary>
	private void ConvertFloorsIntoFinalFormat()
	{
		ChunkScriptStampCell cell;
		for (int index = 0; index < MapGrid.Count; index++)
		{
			cell = MapGrid[index];

			if (TileMatches(cell, FloorAngledWithStairs))
			{
				if (TileMatches(cell, -1, 0, Floor, Blocks) && TileMatches(cell, 1, 0, Floor, Blocks))
				{
					SetTile(cell, Floor, true);
				}
			}

			if (!TileMatches(cell, Floor)) continue;
			// A floor cell that is not surrounded by floor kinds gets doodads. FloorWithDoodads
			// counts as a floor kind, so cells converted earlier in the pass do not trigger
			// conversions in later ones.
			if (!TileAdjacentToOnAllSides(cell, true, Floor, FloorWithDoodads, FloorAngledWithStairs))
				SetTile(cell, FloorWithDoodads, true);
		}
	}
	
	/// <summary>
	/// Turns the marked candidates into exactly one outward or exterior door (SeedOutward), or into
	/// up to NumberOfInteriorDoorsInward inward doors or a single goodie spot. Every candidate left
	/// over is turned back into background wall.
	/// </summary>
	private void SetInteriorPassages(MersenneTwister Random, bool SeedOutward, bool IsForExterior)
	{
		FindAllPotentialInteriorPassageLocations();

		if (workingCells.Count <= 0)
			return;

		// The sort order decides what index 0 and the last index mean. With a leftmost or
		// rightmost rule the sort is by X and then Y, so index 0 has the smallest X. Otherwise it
		// is by Y and then X, so index 0 has the smallest Y.
		if (OutwardIntraDoorIndexMustBeLeftmost || OutwardIntraDoorIndexMustBeRightmost)
		{
			workingCells.Sort((v1, v2) =>
			{
                int compared = v1.X.CompareTo(v2.X);
				if (compared != 0) return compared;
				return (v1.Y.CompareTo(v2.Y));
			});
		}
		else
		{
			workingCells.Sort((v1, v2) =>
			{
				int compared = v1.Y.CompareTo(v2.Y);
				if (compared != 0) return compared;
				return (v1.X.CompareTo(v2.X));
			});
		}

		if (SeedOutward)
		{
			// This draw happens before any placement rule is checked, so the number of random
			// draws is the same whichever rule picks the index.
			int index = Random.Next(0, workingCells.Count);
			
			if (IsForExterior)
				workingCells[index].Variable = InteriorDoorToExterior;
			else
			{
				if (OutwardIntraDoorIndexMustBeHighest || OutwardIntraDoorIndexMustBeLeftmost)
					index = 0;
				else if (OutwardIntraDoorIndexMustBeLowest || OutwardIntraDoorIndexMustBeRightmost)
					index = workingCells.Count - 1;
				else if (OutwardIntraDoorIndexMustBeCentral)
				{
					// Finds the candidate with the smallest Manhattan distance to the grid centre,
					// and on ties keeps the earliest in sort order. For example, in a 20x10 grid
					// the centre is (10,5), and a cell at (12,4) scores 3.
					int centerX = CurrentWidth / 2;
                    int centerY = CurrentHeight / 2;
                    
                    ChunkScriptStampCell cell = null;
					int distanceFromCenter = 0;
					int smallestDistanceFromCenter = 100000;
					int indexOfSmallest = index;
					
					for (int indexSmallest = 0; indexSmallest < workingCells.Count; indexSmallest++)
					{
						cell = workingCells[indexSmallest];
						
						distanceFromCenter = System.Math.Abs(cell.X - centerX) + System.Math.Abs(cell.Y - centerY);
						
						if (distanceFromCenter < smallestDistanceFromCenter)
						{
							indexOfSmallest = indexSmallest;
							smallestDistanceFromCenter = distanceFromCenter;
						}
					}

					index = indexOfSmallest;
				}
				
				workingCells[index].Variable = InteriorDoorOutward;
			}
				
			// Only the chosen door leaves the list; every other candidate is reverted to wall
			// below.
			workingCells.RemoveAt(index);
			
			while (workingCells.Count > 0)
			{
				index = workingCells.Count - 1;
				ChunkScriptStampCell cell = workingCells[index];
				SetTileToBackgroundWall(cell);
				workingCells.RemoveAt(index);
			}
		}
		else
		{
			int numberOfInwardsRemaining = NumberOfInteriorDoorsInward;
			
			if (numberOfInwardsRemaining > 0)
			{
				int index;
				
				while (numberOfInwardsRemaining > 0 && workingCells.Count > 0)
				{
					index = Random.Next(0, workingCells.Count);
					
					// Removing a cell from the list spares it from the wall conversion below, so
					// it keeps the InteriorDoorInward mark set during the search. Fewer candidates
					// than requested simply yields fewer doors.
					workingCells.RemoveAt(index);
					
					--numberOfInwardsRemaining;
				}
			}
			else
			{
				// With no inward doors requested, one random candidate becomes the goodie location
				// instead.
				int index = Random.Next(0, workingCells.Count);
				workingCells[index].Variable = InteriorGoodieLocation;
				workingCells.RemoveAt(index);
			}
			
			while (workingCells.Count > 0)
			{
				int index = workingCells.Count - 1;
				ChunkScriptStampCell cell = workingCells[index];
				SetTileToBackgroundWall(cell);
				workingCells.RemoveAt(index);
			}
		}
	}
	
	/// <summary>
	/// Fills workingCells with cells that are wall-like and have a 3x3 wall-like block at Y offsets
	/// 0 to -2 around them, plus floor, blocks or crates in all three cells at Y+1. WaterOrLava
	/// also counts as wall-like only when OkayToSeedDoorsUnderwater is set; otherwise that slot
	/// repeats BackgroundWall. Each match is marked InteriorDoorInward immediately, and its old
	/// value is kept in WorkingVariable.
	/// </summary>
	private void FindAllPotentialInteriorPassageLocations()
	{
		workingCells.Clear();
		
		int maxY = 0;
		
		ChunkScriptStampCell cell;
		for (int index = 0; index < MapGrid.Count; index++)
		{
			cell = MapGrid[index];
			if (TileMatches(cell, BackgroundWall, BackgroundWallBlockedToBosses, OkayToSeedDoorsUnderwater ? WaterOrLava : BackgroundWall) &&
				TileMatches(cell, 0, 1, Floor, FloorWithDoodads, Blocks, Crates) &&
				TileMatches(cell, -1, 1, Floor, FloorWithDoodads, Blocks, Crates) &&
				TileMatches(cell, 1, 1, Floor, FloorWithDoodads, Blocks, Crates) &&
				TileMatches(cell, 0, -1, BackgroundWall, BackgroundWallBlockedToBosses, OkayToSeedDoorsUnderwater ? WaterOrLava : BackgroundWall) &&
				TileMatches(cell, 0, -2, BackgroundWall, BackgroundWallBlockedToBosses, OkayToSeedDoorsUnderwater ? WaterOrLava : BackgroundWall) &&
				TileMatches(cell, -1, 0, BackgroundWall, BackgroundWallBlockedToBosses, OkayToSeedDoorsUnderwater ? WaterOrLava : BackgroundWall) &&
				TileMatches(cell, -1, -1, BackgroundWall, BackgroundWallBlockedToBosses, OkayToSeedDoorsUnderwater ? WaterOrLava : BackgroundWall) &&
				TileMatches(cell, -1, -2, BackgroundWall, BackgroundWallBlockedToBosses, OkayToSeedDoorsUnderwater ? WaterOrLava : BackgroundWall) &&
				TileMatches(cell, 1, 0, BackgroundWall, BackgroundWallBlockedToBosses, OkayToSeedDoorsUnderwater ? WaterOrLava : BackgroundWall) &&
				TileMatches(cell, 1, -1, BackgroundWall, BackgroundWallBlockedToBosses, OkayToSeedDoorsUnderwater ? WaterOrLava : BackgroundWall) &&
				TileMatches(cell, 1, -2, BackgroundWall, BackgroundWallBlockedToBosses, OkayToSeedDoorsUnderwater ? WaterOrLava : BackgroundWall))
			{
				cell.WorkingVariable = cell.Variable;
				cell.Variable = InteriorDoorInward;
				workingCells.Add(cell);

				if (cell.Y > maxY)
					maxY = cell.Y;
			}
		}

		// The cutoff is measured from the largest candidate Y rather than from the grid size. For
		// example, with maxY 30 and distance 4, candidates with Y 27 to 30 are restored and
		// dropped. The loop runs backwards so that RemoveAt does not skip entries.
		if (MinDistanceForDoorsFromBottomOfChunk > 0)
		{
			int highestAllowed = maxY - MinDistanceForDoorsFromBottomOfChunk;
			for (int index = workingCells.Count - 1; index >= 0; index--)
			{
				if (workingCells[index].Y > highestAllowed)
				{
					cell = workingCells[index];
					cell.Variable = cell.WorkingVariable; // Undoing setting variable to InteriorDoorInward if removing
					workingCells.RemoveAt(index);
				}
			}
		}
	}
	
	/// <summary>
	/// Marks cells whose Y-1 and Y-2 cells are open (wall or undefined) and whose Y+1 cell is
	/// floor, blocks or rubble, and which are not next to any door. Wall cells get the interior
	/// seed and undefined cells get the general seed.
	/// </summary>
	private void SeedInteriorEntityPlacementLocations()
	{
		ChunkScriptStampCell cell;
		for (int index = 0; index < MapGrid.Count; index++)
		{
			cell = MapGrid[index];
			
			if (TileMatches(cell, BackgroundWall, NotYetDefined) &&
			    TileMatches(cell, 0, -1, BackgroundWall, NotYetDefined) &&
			    TileMatches(cell, 0, -2, BackgroundWall, NotYetDefined) &&
			    TileMatches(cell, 0, 1, Floor, FloorWithDoodads, Blocks, Rubble) &&
			    !TileAdjacentTo(cell, InteriorDoorInward, InteriorDoorOutward, InteriorDoorToExterior))
			{	
				if (TileMatches(cell, BackgroundWall))
					SetTile(cell, InteriorEntitySeedAny, true);
				else
					SetTile(cell, EntitySeedAny, true);
			}
		}
	}
	
	/// <summary>
	/// One tile kind is chosen for the whole call. In a SwitchRoom there is a 10% roll that turns
	/// every placement into a trap.
	/// </summary>
	private void SeedInteriorHangingLampLocations(MersenneTwister MapRandom, InteriorGenerationStyle InteriorStyle)
	{
		if (InteriorHangingLampsSeedEveryNumberOfTiles <= 0)
			return;

		ChunkScriptVariable placeHere = InteriorHangingLamp;
		if (InteriorStyle == InteriorGenerationStyle.SwitchRoom)
		{
			if (MapRandom.Next(0,100) < 10) // Chance of seeding traps
				placeHere = InteriorHangingTrap;
		}

		ChunkScriptStampCell cell;
		for (int index = 0; index < MapGrid.Count; index++)
		{
			cell = MapGrid[index];
			
			if (TileMatches(cell, BackgroundWall, BackgroundWallBlockedToBosses) &&
			    TileMatches(cell, 0, -1, Floor, FloorWithDoodads) &&
			    TileMatches(cell, -1, 0, BackgroundWall, BackgroundWallBlockedToBosses) &&
			    TileMatches(cell, 1, 0, BackgroundWall, BackgroundWallBlockedToBosses) &&
			    !TileRangeAnyMatches(cell.X - 1, cell.X + 1, cell.Y + 1, cell.Y + 3, InteriorDoorInward, InteriorDoorOutward, InteriorDoorToExterior) &&
			    !TileRangeAnyMatches(cell.X, cell.X, cell.Y + 1, cell.Y + 2, Crates) &&
			    !TileRangeAnyMatches(cell.X - this.InteriorHangingLampsSeedEveryNumberOfTiles, cell.X, cell.Y - 2, cell.Y + 2, InteriorHangingLamp, InteriorHangingTrap))
			{
				SetTile(cell, placeHere, true);
			}
		}
	}

	/// <summary>
	/// Builds a ground profile by random walk, one column at a time, filling each column from the
	/// current height with ground. Each step moves by 1 and is clamped to MinFilledY..MaxFilledY.
	/// ChanceOfKeepingLastDirection is the percent chance of not re-flipping the direction.
	/// </summary>
	private void SeedRandomHeightGround(int MinFilledY, int MaxFilledY, int PercentChanceOfPlateus, int MinWidthOfPlateu, int MaxWidthOfPlateau, int ChanceOfKeepingLastDirection, bool IsForGroundNotToDig, MersenneTwister Random)
	{
		int currentY = Random.Next(MinFilledY, MaxFilledY + 1);
		
		SetColumnBelowRow(0, currentY, IsForGroundNotToDig ? GroundNotToDig : Ground, true);
		
		bool up = true;
		// A value of -1 means no plateau. After a plateau roll of 3, the rolling column and the
		// next two share one height; stepping resumes at 0, and new rolls are allowed again only
		// at -1.
		int flatCountdown = -1;
		
		for (int countX = 1; countX < CurrentWidth; countX++)
		{
			if (!(flatCountdown < 0)) flatCountdown--;
			if (!(flatCountdown > 0))
			{
				if (!(Random.Next(0,100) < ChanceOfKeepingLastDirection))
					up = Random.NextBool();

				if (up)
					currentY++;
				else
					currentY--;
				
				if (currentY < MinFilledY)
					currentY = MinFilledY;
				if (currentY > MaxFilledY)
					currentY = MaxFilledY;
			}
			
			SetColumnBelowRow(countX, currentY, IsForGroundNotToDig ? GroundNotToDig : Ground, true);
			
			if (flatCountdown < 0)
			{
				if (Random.Next(0,100) < PercentChanceOfPlateus)
					flatCountdown = Random.Next(MinWidthOfPlateu, MaxWidthOfPlateau);
			}
		}
		
		// Cleanup of stray ground runs only for diggable ground, not for the not-to-dig layer.
		if (!IsForGroundNotToDig) RemoveGroundsNextToNothing();
	}
	
	/// <summary>
	/// Candidates are undefined cells outside the side margins. Each pick is removed from the list
	/// and checked again, because earlier platforms may already have filled it. A start cell needs
	/// undefined cells up to the clearance height in both Y directions, and each extension to +X
	/// needs the same for its column, including the row itself.
	/// </summary>
	private void SeedRandomPlatforms(int MinPlatformSize, int MaxPlatformSize, int MinNumberOfPlatforms, int MaxNumberOfPlatforms, int MinHeightThatMustBeClear, int MaxHeightThatMustBeClear, int MinDistanceFromSides, bool ClearPlatformsThatAreTooSmall, MersenneTwister Random)
	{
		workingCells.Clear();
		
		ChunkScriptStampCell cell;
		for (int index = 0; index < MapGrid.Count; index++)
		{
			cell = MapGrid[index];
			
			if (cell.X < MinDistanceFromSides || cell.X >= CurrentWidth - MinDistanceFromSides)
				continue;
			
			if (cell.Variable == NotYetDefined)
				workingCells.Add(cell);
		}
		
		int numberOfPlatformsToGenerate = Random.Next(MinNumberOfPlatforms, MaxNumberOfPlatforms);
		
		int numberOfBlocksPlatformRuns;
		int numberOfBlocksRequiredClear;
		bool isClear = false;
		
		while (numberOfPlatformsToGenerate > 0 && workingCells.Count > 0)
		{
			cell = workingCells[Random.Next(0, workingCells.Count)];
			workingCells.Remove(cell);
			if (cell.Variable != NotYetDefined)
				continue;
			
			numberOfBlocksPlatformRuns = Random.Next(MinPlatformSize, MaxPlatformSize);
			numberOfBlocksRequiredClear = Random.Next(MinHeightThatMustBeClear, MaxHeightThatMustBeClear);
			
			isClear = true;
			
			ChunkScriptStampCell checkCell;
			
			// Make sure placement start point is clear
			for (int checkIndex = 1; checkIndex <= numberOfBlocksRequiredClear; checkIndex++)
			{
				checkCell = GetTile(cell, 0, checkIndex);
				
				if (checkCell == null || checkCell.Variable != NotYetDefined)
				{
					isClear = false;
					break;
				}
				
				checkCell = GetTile(cell, 0, -checkIndex);
				
				if (checkCell == null || checkCell.Variable != NotYetDefined)
				{
					isClear = false;
					break;
				}
			}
			
			if (!isClear)
				continue;
			
			--numberOfPlatformsToGenerate;
			
			cell.Variable = Ground;
			workingCells2.Clear();
			workingCells2.Add(cell);
			
			for (int platformIndex = 1; platformIndex <= numberOfBlocksPlatformRuns; platformIndex++)
			{
				if (cell.X + platformIndex >= CurrentWidth - MinDistanceFromSides)
					break;
				
				isClear = true;
				
				// Check for platform and that above is clear
				for (int checkIndex = 0; checkIndex <= numberOfBlocksRequiredClear; checkIndex++)
				{
					checkCell = GetTile(cell, platformIndex, checkIndex);
					
					if (checkCell == null || checkCell.Variable != NotYetDefined)
					{
						isClear = false;
						break;
					}
					
					checkCell = GetTile(cell, platformIndex, -checkIndex);
					
					if (checkCell == null || checkCell.Variable != NotYetDefined)
					{
						isClear = false;
						break;
					}
				}
				
				if (!isClear)
					break;
				
				SetTile(cell, platformIndex, 0, Ground, true);
				workingCells2.Add(GetTile(cell, platformIndex, 0));
			}
			
			// The length counts the start cell, so with MinPlatformSize 3, a start plus one
			// extension (2 cells) is reverted to undefined and the platform count is restored.
			// Only the start cell has left the candidate list, so the reverted extension cells can
			// still be picked later.
			if (ClearPlatformsThatAreTooSmall && workingCells2.Count < MinPlatformSize)
			{
				++numberOfPlatformsToGenerate;
				
				for (int index = 0; index < workingCells2.Count; index ++)
					workingCells2[index].Variable = NotYetDefined;
				workingCells2.Clear();
			}
		}
	}

	/// <summary>
	/// Fills every column below CurrentY with WaterOrLava. The optional windstorm marker goes in
	/// the middle half of the width. For example, width 40 gives a draw between 10 and 30, and the
	/// marker is placed at row CurrentY - 1.
	/// </summary>
	private void SeedWaterBelow(int CurrentY, MersenneTwister Random)
	{
		for (int index = 0; index < CurrentWidth; index++)
			SetColumnBelowRow(index, CurrentY, WaterOrLava, true);
		
		if (SeedWindstormLostAtLocation)
		{
			int pillarOfWindstorm = CurrentWidth / 4;
			pillarOfWindstorm = Random.Next(pillarOfWindstorm, CurrentWidth - pillarOfWindstorm);
			
			this.SetTileByIndex(pillarOfWindstorm, CurrentY - 1, WindstormLostAtSky);
		}
	}

	/// <summary>
	/// Makes the border undiggable. It converts the outer ground columns and rows, lays a random
	/// not-to-dig band near the far edge with no plateaus and a coin flip per column, and adds
	/// ragged strips of random thickness starting three cells in from the left, right and Y-0
	/// edges.
	/// </summary>
	private void SeedCavernNotToDigEdges(int MinHeightToDig, int MaxHeightToDig, MersenneTwister Random)
	{
		ReplaceAllTilesInColumn(0, Ground, GroundNotToDig, IsUnderground);
		ReplaceAllTilesInColumn(1, Ground, GroundNotToDig, IsUnderground);
		ReplaceAllTilesInColumn(2, Ground, GroundNotToDig, IsUnderground);
		ReplaceAllTilesInRow(0, Ground, GroundNotToDig, IsUnderground);
		ReplaceAllTilesInRow(1, Ground, GroundNotToDig, IsUnderground);
		ReplaceAllTilesInRow(2, Ground, GroundNotToDig, IsUnderground);
		ReplaceAllTilesInColumn(CurrentWidth - 1, Ground, GroundNotToDig, IsUnderground);
		ReplaceAllTilesInColumn(CurrentWidth - 2, Ground, GroundNotToDig, IsUnderground);
		ReplaceAllTilesInColumn(CurrentWidth - 2, Ground, GroundNotToDig, IsUnderground);
		
		SeedRandomHeightGround(CurrentHeight - 6, CurrentHeight - 3, 0, 0, 0, 0, true, Random);
		
		int randomHeight = 0;
	
		for (int index = 0; index < CurrentWidth; index++)
		{
			randomHeight = Random.Next(MinHeightToDig, MaxHeightToDig);
			for (int curIndex = 3; curIndex < 3 + randomHeight; curIndex++)
				this.SetTileByIndex(index, curIndex, GroundNotToDig, true);
		}
		
		for (int index = 3; index < CurrentHeight; index++)
		{
			randomHeight = Random.Next(MinHeightToDig, MaxHeightToDig);
			for (int curIndex = 3; curIndex < 3 + randomHeight; curIndex++)
				this.SetTileByIndex(curIndex, index, GroundNotToDig, true);
			
			randomHeight = Random.Next(MinHeightToDig, MaxHeightToDig);
			for (int curIndex = CurrentWidth - 3 - randomHeight; curIndex < CurrentWidth; curIndex++)
				this.SetTileByIndex(curIndex, index, GroundNotToDig, true);
		}

		SetNotToDigTooSmallGroundSectionsBeforeSeeding();
	}

	/// <summary>
	/// Does nothing unless a sub-dungeon link exists or goodies must be seeded. It sets both
	/// connectivity flags for later steps, protects about eleven columns on each side, and lays a
	/// crust between the min and max offsets. The first dig uses the -1,-1 start passed to the
	/// inner diggers, and the narrow or fat shape is chosen by coin flip.
	/// </summary>
	private void SeedCavernsInGround(int MinNumberOfTilesToDigOut, int MaxNumberOfTilesToDigOut, int NumberOfExtraUndergroundTriesForStartingLocation, int PercentChanceOfSpawningDiggers, int ChanceForNonPlateuCrust, int MinHeightToDig, int MaxHeightToDig, int MinOffsetOfCrustFromBottom, int MaxOffsetOfCrustFromBottom, bool SeedMoreFromBottomInsteadOfTop, MersenneTwister Random)
	{
		if (!HasLinkToUndergroundSubDungeon && MinNumberGoodiesToSeed <= 0)
			return;

		ShouldInsureAllCavernsConnectedToSky = true;
		ShouldAlwaysFillInAnyUnconnectedUndergrounds = true;

		for (int index = 0; index <= 10; index++)
		{
			ReplaceAllTilesInColumn(index, Ground, GroundNotToDig, IsUnderground);
			ReplaceAllTilesInColumn(CurrentWidth - 1 - index, Ground, GroundNotToDig, IsUnderground);
		}

		numberOfTilesDug = 0;
		
		ReplaceAllTilesInColumn(0, Ground, GroundNotToDig, IsUnderground);
		ReplaceAllTilesInColumn(1, Ground, GroundNotToDig, IsUnderground);
		ReplaceAllTilesInColumn(2, Ground, GroundNotToDig, IsUnderground);
		ReplaceAllTilesInColumn(CurrentWidth - 1, Ground, GroundNotToDig, IsUnderground);
		ReplaceAllTilesInColumn(CurrentWidth - 2, Ground, GroundNotToDig, IsUnderground);
		ReplaceAllTilesInColumn(CurrentWidth - 2, Ground, GroundNotToDig, IsUnderground);
		
		SeedRandomHeightGround(CurrentHeight - MaxOffsetOfCrustFromBottom, CurrentHeight - MinOffsetOfCrustFromBottom, 0, 0, 0, 0, true, Random);
		
		CreateGroundCrustToAvoidCaverns(ChanceForNonPlateuCrust, MinHeightToDig, MaxHeightToDig, Random);

		SetNotToDigTooSmallGroundSectionsBeforeSeeding();

		int numberOfTilesToDigOut = Random.Next(MinNumberOfTilesToDigOut, MaxNumberOfTilesToDigOut);
		if (Random.NextBool())
			SeedCavernsInGroundInnerNarrow(numberOfTilesToDigOut, PercentChanceOfSpawningDiggers, -1, -1, Random);
		else
			SeedCavernsInGroundInnerFat(numberOfTilesToDigOut, PercentChanceOfSpawningDiggers, -1, -1, Random);
		
		// Extra tries continue only while numberOfTilesDug, reset above, stays below the target.
		// The bottom-first mode falls back to the adjacent-to-background search when it finds
		// nothing, and the method stops once no start cells remain.
		while (NumberOfExtraUndergroundTriesForStartingLocation > 0 && numberOfTilesDug < numberOfTilesToDigOut)
		{
			--NumberOfExtraUndergroundTriesForStartingLocation;
			
			if (SeedMoreFromBottomInsteadOfTop)
			{
				FindLowestGroundTilesNotAdjacentToGroundBackground();
				if (!(workingCells.Count > 0)) FindAllGroundTilesAdjacentToGroundBackground();
			}
			else
				FindAllGroundTilesAdjacentToGroundBackground();
			
			if (!(workingCells.Count > 0))
				return;
			
			ChunkScriptStampCell chosen = workingCells[Random.Next(0, workingCells.Count)];
			
			if (Random.NextBool())
				SeedCavernsInGroundInnerNarrow(numberOfTilesToDigOut, PercentChanceOfSpawningDiggers, chosen.X, chosen.Y, Random);
			else
				SeedCavernsInGroundInnerFat(numberOfTilesToDigOut, PercentChanceOfSpawningDiggers, chosen.X, chosen.Y, Random);
		}
	}

	/// <summary>
	/// Like SeedCavernsInGround but for fully underground chunks. The first narrow dig starts at a
	/// random point at least 6 cells from the low X and Y edges, and every extra try digs the fat
	/// shape.
	/// </summary>
	private void SeedUndergoundCavernsInGround(int MinNumberOfTilesToDigOut, int MaxNumberOfTilesToDigOut, int NumberOfExtraUndergroundTriesForStartingLocation, int PercentChanceOfSpawningDiggers, int MinHeightToDig, int MaxHeightToDig, MersenneTwister Random)
	{
		numberOfTilesDug = 0;
		
		SeedCavernNotToDigEdges(MinHeightToDig, MaxHeightToDig, Random);
		
		int numberOfTilesToDigOut = Random.Next(MinNumberOfTilesToDigOut, MaxNumberOfTilesToDigOut);
		SeedCavernsInGroundInnerNarrow(numberOfTilesToDigOut, PercentChanceOfSpawningDiggers, Random.Next(6, CurrentWidth - 6), Random.Next(6, CurrentHeight - 6), Random);

		while (NumberOfExtraUndergroundTriesForStartingLocation > 0 && numberOfTilesDug < numberOfTilesToDigOut)
		{
			--NumberOfExtraUndergroundTriesForStartingLocation;
			
			FindAllGroundTilesAdjacentToGroundBackground();
			if (!(workingCells.Count > 0))
				return;
			
			ChunkScriptStampCell chosen = workingCells[Random.Next(0, workingCells.Count)];
			
			SeedCavernsInGroundInnerFat(numberOfTilesToDigOut, PercentChanceOfSpawningDiggers, chosen.X, chosen.Y, Random);
		}
	}
}
