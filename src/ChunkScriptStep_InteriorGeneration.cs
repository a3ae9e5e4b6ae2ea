/*
 * Helpers for a procedural interior-generation step that works on a grid of cells in MapGrid, each
 * holding a ChunkScriptVariable tile kind, a GroupNumber and the scratch values WorkingInt and
 * WorkingBool. Cells are reached either by column and row through MapGridIndexesByRow or by
 * walking neighbour links from a starting cell, and both routes give null off the grid, so the
 * setters then do nothing. Writes can be forced or limited to cells still holding NotYetDefined.
 * Flood fills label contiguous regions into CellsByGroup, and breadth-first passes write step
 * distances into WorkingInt through the shared workingCells list.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class ChunkScriptStep_InteriorGeneration : ChunkScriptStep 
{
	// This step basically involves procedurally generating an interior
		
	// Variables specific to this step
	public ChunkScriptVariable NotYetDefined = null;
	/// <summary>
	/// Tile kinds that the helpers below test and write; each check compares a cell's Variable
	/// against these fields with ==, so a field left null matches cells whose Variable is null.
	/// </summary>
	public ChunkScriptVariable EntitySeedNonInteractiveOnly = null;
	public ChunkScriptVariable EntitySeedAny = null;
	public ChunkScriptVariable EntityAndGroundBGSeedNonInteractiveOnly = null;
	public ChunkScriptVariable EntityAndGroundBGSeedAny = null;				
	public ChunkScriptVariable Special1 = null;	
	public ChunkScriptVariable Special2 = null;		
	public ChunkScriptVariable Special3 = null;		
	public ChunkScriptVariable Special4 = null;		
	public ChunkScriptVariable Special5 = null;		
	public ChunkScriptVariable Special6 = null;		
	public ChunkScriptVariable Special7 = null;		
	public ChunkScriptVariable Special8 = null;		
	public ChunkScriptVariable Special9 = null;		
	public ChunkScriptVariable Special0 = null;	
	public ChunkScriptVariable WarpGate = null;	
	public ChunkScriptVariable BackgroundWall = null;	
	public ChunkScriptVariable BackgroundWallBlockedToBosses = null;					
	public ChunkScriptVariable Floor = null;		
	public ChunkScriptVariable FloorWithDoodads = null;		
	public ChunkScriptVariable FloorAngledWithStairs = null;			
	public ChunkScriptVariable GlassTransparent = null;	
	public ChunkScriptVariable GlassVisible = null;
	public ChunkScriptVariable Blocks = null;	
	public ChunkScriptVariable Crates = null;	
	public ChunkScriptVariable PuzzlePlanetRed = null;	
	public ChunkScriptVariable PuzzlePlanetBlue = null;	
	public ChunkScriptVariable Rubble = null;					
	public ChunkScriptVariable InteriorLadder = null;	
	public ChunkScriptVariable InteriorLadderWithNoBackground = null;	
	public ChunkScriptVariable InteriorDoorInward = null;	
	public ChunkScriptVariable InteriorDoorOutward = null;	
	public ChunkScriptVariable InteriorDoorToExterior = null;	
	public ChunkScriptVariable InteriorGoodieLocation = null;	
	public ChunkScriptVariable InteriorEntitySeedAny = null;	
	public ChunkScriptVariable InteriorHangingLamp = null;	
	public ChunkScriptVariable InteriorHangingTrap = null;	
	public ChunkScriptVariable InteriorSwitch = null;	
	public ChunkScriptVariable InteriorNPC = null;							
	public ChunkScriptVariable InteriorEXPPickupLocation = null;					
	public ChunkScriptVariable Ground = null;		
	public ChunkScriptVariable GroundWithPlants = null;
	public ChunkScriptVariable GroundWithCavernEdge = null;
	public ChunkScriptVariable AngledYesSeedGroundWithPlants = null;	
	public ChunkScriptVariable AngledYesSeedGroundWithCavernEdgeAndBackground = null;
	public ChunkScriptVariable AngledNoSeedGroundWithCavernEdgeAndBackground = null;
	public ChunkScriptVariable AngledYesSeedGroundWithCavernEdgeAndBackgroundCavernEdge = null;
	public ChunkScriptVariable AngledNoSeedGroundWithCavernEdgeAndBackgroundCavernEdge = null;	
	public ChunkScriptVariable OutdoorWorldMapEntrance = null;	
	public ChunkScriptVariable OutdoorCrossChunkInward = null;	
	public ChunkScriptVariable OutdoorCrossChunkOutward = null;
	public ChunkScriptVariable WindstormLostAtSky = null;
	public ChunkScriptVariable WindstormLostAtWithBackground = null;
	public ChunkScriptVariable GroundBackground = null;
	public ChunkScriptVariable GroundBackgroundBlockedToBosses = null;
	public ChunkScriptVariable GroundBackgroundWithCavernEdge = null;
	public ChunkScriptVariable GroundNotToDig = null;
	public ChunkScriptVariable UndergroundPassageIntraUp = null;	
	public ChunkScriptVariable UndergroundPassageIntraDown = null;	
	public ChunkScriptVariable UndergroundPassageInterOutward = null;	
	public ChunkScriptVariable UndergroundPassageInterInward = null;
	public ChunkScriptVariable UndergroundGoodieLocation = null;
	public ChunkScriptVariable SurfaceGoodieLocation = null;
	public ChunkScriptVariable WithinJumpingRange = null;
	public ChunkScriptVariable WaterOrLava = null;
	public ChunkScriptVariable WaterOrLavaInaccessible = null;
	public ChunkScriptVariable WaterOrLavaWithCavernEdge = null;	
	public ChunkScriptVariable UndergroundTopSolidPlatform = null;
	public ChunkScriptVariable WaterOrLavaTopSolidPlatform = null;				
	public ChunkScriptVariable SkyTopSolidPlatform = null;
	public ChunkScriptVariable SkyBlockedToBosses = null;

	// Variables for script step generation
	private ChunkScriptStamp stamp = null;
	
	// Methods for generation	
	
		// Miscellaneous
		private bool GetHasBeenDefined(int Col, int Row)
		{
			// Positions off the grid count as already defined, so callers that fill only undefined
			// cells treat the border as taken rather than failing.
			if (Col < 0 || Row < 0 || Col >= this.CurrentWidth || Row >= this.CurrentHeight) return true;
			// MapGridIndexesByRow holds the list index where each row starts, so the index is that
			// row start plus the column.
			int Index = this.MapGridIndexesByRow[Row] + Col;
			if (Index < 0 || Index >= this.MapGrid.Count) return true;
			return (this.MapGrid[Index].Variable != this.NotYetDefined);
		}
		public void CopyMapGridToOldAndCreateNewSize(int NewWidth, int NewHeight)
		{
			// The previous list is kept only by reference in oldMapGrid so GetOldTile can still
			// read it after the resize; the new grid is built by InitializeMapToCurrentSize from
			// the width and height set just before it.
			this.oldMapGrid = this.MapGrid;
			this.MapGrid = new System.Collections.Generic.List<ChunkScriptStampCell>();
			this.CurrentWidth = NewWidth;
			this.CurrentHeight = NewHeight;
			this.InitializeMapToCurrentSize();
		}
		private ChunkScriptStampCell GetOldTile(int Col, int Row, int OldWidth, int OldHeight)
		{
			if (Col < 0 || Row < 0 || Col >= OldWidth || Row >= OldHeight || this.oldMapGrid == null) return null;
			// Row-major indexing with the caller's OldWidth, because CurrentWidth already holds
			// the new size; for example, an old width of 10 gives column 3, row 2 the index 23.
			int Index = Row * OldWidth + Col;
			if (Index < 0 || Index >= this.oldMapGrid.Count) return null;
			return this.oldMapGrid[Index];
		}
		private bool DoesTileMatchGroupNumber(ChunkScriptStampCell StartingCell, int XOffset, int YOffset, int GroupNumber)
		{
			// Off-grid offsets give false rather than matching any group.
			ChunkScriptStampCell Cell = this.GetTile(StartingCell, XOffset, YOffset);
			if (Cell == null) return false;
			return (Cell.GroupNumber == GroupNumber);
		}
		
		// Tile retrieval and manipulation methods
		private ChunkScriptStampCell GetTileByIndex(int Col, int Row)
		{
			// Returns null for any column or row outside the current size, which the callers rely
			// on to skip writes and treat off-grid positions as non-matching.
			if (Col < 0 || Row < 0 || Col >= this.CurrentWidth || Row >= this.CurrentHeight) return null;
			int Index = this.MapGridIndexesByRow[Row] + Col;
			if (Index < 0 || Index >= this.MapGrid.Count) return null;
			return this.MapGrid[Index];
		}
		private ChunkScriptStampCell GetTile(ChunkScriptStampCell StartingCell, int XOffset, int YOffset)
		{
			// Walks neighbour links one step at a time, horizontally first and then vertically,
			// and returns null as soon as a step leaves the grid; an offset of (2, -1) moves two
			// cells right and then one up.
			if (StartingCell == null) return null;
			ChunkScriptStampCell Cell = StartingCell;
				
			while (XOffset < 0)
			{
				Cell = Cell.CellToLeft;
				XOffset++;
				if (Cell == null) return null;
			}
			while (XOffset > 0)
			{
				Cell = Cell.CellToRight;
				XOffset--;
				if (Cell == null) return null;
			}
			while (YOffset < 0)
			{
				Cell = Cell.CellAbove;
				YOffset++;
				if (Cell == null) return null;
			}
			while (YOffset > 0)
			{
				Cell = Cell.CellBelow;
				YOffset--;
				if (Cell == null) return null;
			}
			return Cell;
		}
		private void SetTileByIndex(int Col, int Row, ChunkScriptVariable Data)
		{
			// Forced write, replacing whatever the cell already holds.
			this.SetTileByIndex(Col, Row, Data, true);
		}
		private void SetTileByIndex(int Col, int Row, ChunkScriptVariable Data, bool DefinitelySet)
		{
			ChunkScriptStampCell Cell = this.GetTileByIndex(Col, Row);
			if (Cell == null) return;
			// When DefinitelySet is false, only cells still holding NotYetDefined are written, so
			// earlier placements survive.
			if (!DefinitelySet && Cell.Variable != this.NotYetDefined) return;
			Cell.Variable = Data;
		}
		private void SetTile(ChunkScriptStampCell StartingCell, int XOffset, int YOffset, ChunkScriptVariable Data)
		{
			this.SetTile(StartingCell, XOffset, YOffset, Data, true);
		}
		private void SetTile(ChunkScriptStampCell StartingCell, int XOffset, int YOffset, ChunkScriptVariable Data, bool DefinitelySet)
		{			
			// Off-grid targets are ignored without error.
			ChunkScriptStampCell Cell = this.GetTile(StartingCell, XOffset, YOffset);
			if (Cell == null) return;
			if (!DefinitelySet && Cell.Variable != this.NotYetDefined) return;
			Cell.Variable = Data;
		}
		private void SetTile(ChunkScriptStampCell Cell, ChunkScriptVariable Data)
		{
			this.SetTile(Cell, Data, true);
		}
		private void SetTile(ChunkScriptStampCell Cell, ChunkScriptVariable Data, bool DefinitelySet)
		{	
			// Same rule as the indexed setter: a non-forced write leaves any cell that is already
			// defined untouched.
			if (Cell == null) return;
			if (!DefinitelySet && Cell.Variable != this.NotYetDefined) return;
			Cell.Variable = Data;
		}
		private void SetTileToBackgroundWall(ChunkScriptStampCell Cell)
		{
			this.SetTile(Cell, this.BackgroundWall, true);
		}
		
		// Methods involving groups
		private bool TileInLineMatchesUntilGroupNumberChanges(ChunkScriptStampCell StartingCell, int XOffset, int YOffset, int ColChange, int RowChange, int GroupNumber, params ChunkScriptVariable[] DataTypes)
		{
			// Walks from the offset cell in the direction given by the signs of ColChange and
			// RowChange. It gives true on reaching a cell of a different non-negative group, and
			// false on leaving the grid or meeting a cell whose kind is not in DataTypes. Cells
			// with group -1 are not a boundary and only need to match a listed kind.
			bool AlreadyHasMatch = false;
			ChunkScriptStampCell Cell = this.GetTile(StartingCell, XOffset, YOffset);
			while (true)
			{
				AlreadyHasMatch = false;
				if (Cell == null) return false;
				// The first cell is tested too, so a start already inside another group gives true
				// at once.
				if (Cell.GroupNumber != GroupNumber && Cell.GroupNumber >= 0) return true;
				ChunkScriptVariable CheckVariable = Cell.Variable;
				for (int i = 0; i < DataTypes.Length; i++)
				{
					if (CheckVariable == DataTypes[i])
					{
						AlreadyHasMatch = true;
						break;
					}
				}
				if (!AlreadyHasMatch) return false;
				// Only the sign of each change counts, so the walk moves at most one cell per axis
				// each pass, and a diagonal walk moves both at once.
				if (ColChange > 0) Cell = Cell.CellToRight;
				else if (ColChange < 0) Cell = Cell.CellToLeft;
				if (RowChange > 0) Cell = Cell.CellBelow;
				else if (RowChange < 0) Cell = Cell.CellAbove;
			}
		}
		private ChunkScriptStampCell GetTopmostTileOfTypesInColumn(int Col, bool DisallowIfAtTopOfScreenOrHasMatchAbove, params ChunkScriptVariable[] DataTypes)
		{
			// Rows are scanned from row 0 downward. With the flag set, matches in the unbroken run
			// that starts at row 0 are skipped, and the first match after any non-matching row is
			// returned. For rows match, match, other, match the flag gives row 3; without it the
			// result is row 0.
			bool CloseToTop = true;
			for (int i = 0; i < this.CurrentHeight; i++)
			{
				if (this.TileMatchesByIndex(Col, i, DataTypes)) 
				{
					if (!DisallowIfAtTopOfScreenOrHasMatchAbove || !CloseToTop) 
					{
						return this.GetTileByIndex(Col, i);
					}
				}
				else CloseToTop = false;
			}
			// No qualifying tile in the column, including a column index outside the grid.
			return null;
		}
		private ChunkScriptStampCell GetTopmostTileNotOfTypesInColumn(int Col, params ChunkScriptVariable[] DataTypes)
		{
			for (int i = 0; i < this.CurrentHeight; i++)
			{
				// An off-grid column never matches, so the first row is taken and GetTileByIndex
				// returns null; an invalid column therefore gives null like a column made only of
				// listed kinds.
				if (!this.TileMatchesByIndex(Col, i, DataTypes)) return this.GetTileByIndex(Col, i);
			}
			return null;
		}
		private bool TileHasWorkingBoolAsFalse(ChunkScriptStampCell StartingCell, int XOffset, int YOffset)
		{
			ChunkScriptStampCell Cell = this.GetTile (StartingCell, XOffset, YOffset);
			// An off-grid offset gives false, so positions beyond the edge never count as
			// unmarked.
			if (Cell == null) return false;
			return !Cell.WorkingBool;
		}
		
		// Methods that check variables at certain cells
		private bool TileMatchesByIndex(int Col, int Row, params ChunkScriptVariable[] DataTypes)
		{
			// Off-grid positions count as non-matching here.
			return this.TileMatchesByIndex(Col, Row, false, DataTypes);
		}
		private bool TileMatchesByIndex(int Col, int Row, bool TreatOffChunkAsMatch, params ChunkScriptVariable[] DataTypes)
		{
			ChunkScriptStampCell Cell = this.GetTileByIndex(Col, Row);
			// TreatOffChunkAsMatch decides whether the grid edge behaves like a matching tile or a
			// non-matching one.
			if (Cell == null) return TreatOffChunkAsMatch;
			ChunkScriptVariable CheckVariable = Cell.Variable;
			for (int i = 0; i < DataTypes.Length; i++)
			{
				if (CheckVariable == DataTypes[i]) return true;
			}
			return false;		
		}
		private bool TileMatches(ChunkScriptStampCell Cell, params ChunkScriptVariable[] DataTypes)
		{
			// A missing cell, such as a neighbour link at the grid edge, never matches in this
			// overload.
			if (Cell == null) return false;
			ChunkScriptVariable CheckVariable = Cell.Variable;
			for (int i = 0; i < DataTypes.Length; i++)
			{
				if (CheckVariable == DataTypes[i]) return true;
			}
			return false;
		}
		private bool TileMatches(ChunkScriptStampCell Cell, bool TreatOffChunkAsMatch, params ChunkScriptVariable[] DataTypes)
		{
			if (Cell == null) return TreatOffChunkAsMatch;
			ChunkScriptVariable CheckVariable = Cell.Variable;
			for (int i = 0; i < DataTypes.Length; i++)
			{
				if (CheckVariable == DataTypes[i]) return true;
			}
			return false;
		}
		private bool TileMatches(ChunkScriptStampCell Cell, int XOffset, int YOffset, params ChunkScriptVariable[] DataTypes)
		{
			return this.TileMatches(Cell, XOffset, YOffset, false, DataTypes);
		}
		private bool TileMatches(ChunkScriptStampCell Cell, int XOffset, int YOffset, bool TreatOffChunkAsMatch, params ChunkScriptVariable[] DataTypes)
		{
			// Same neighbour walk as GetTile, but leaving the grid gives TreatOffChunkAsMatch
			// instead of null, so edge handling stays with the caller.
			if (Cell == null) return TreatOffChunkAsMatch;
			ChunkScriptStampCell OtherCell = Cell;
			while (XOffset < 0)
			{
				OtherCell = OtherCell.CellToLeft;
				XOffset++;
				if (OtherCell == null) return TreatOffChunkAsMatch;
			}
			while (XOffset > 0)
			{
				OtherCell = OtherCell.CellToRight;
				XOffset--;
				if (OtherCell == null) return TreatOffChunkAsMatch;
			}
			while (YOffset < 0)
			{
				OtherCell = OtherCell.CellAbove;
				YOffset++;
				if (OtherCell == null) return TreatOffChunkAsMatch;
			}
			while (YOffset > 0)
			{
				OtherCell = OtherCell.CellBelow;
				YOffset--;
				if (OtherCell == null) return TreatOffChunkAsMatch;
			}
			if (OtherCell == null) return TreatOffChunkAsMatch;
			ChunkScriptVariable CheckVariable = OtherCell.Variable;
			for (int i = 0; i < DataTypes.Length; i++)
			{
				if (CheckVariable == DataTypes[i]) return true;
			}
			return false;
		}
		private bool TileRangeAllMatches(int MinCol, int MaxCol, int MinRow, int MaxRow, params ChunkScriptVariable[] DataTypes)
		{
			// Bounds are inclusive and off-grid cells count as non-matching, so a range reaching
			// past the edge gives false; an empty range, such as MinRow above MaxRow, gives true.
			for (int Row = MinRow; Row <= MaxRow; Row++)
			{
				for (int Col = MinCol; Col <= MaxCol; Col++)
				{
					if (!this.TileMatchesByIndex(Col, Row, DataTypes)) return false;
				}
			}
			return true;
		}
		private bool TileRangeAnyMatches(int MinCol, int MaxCol, int MinRow, int MaxRow, params ChunkScriptVariable[] DataTypes)
		{
			// Inclusive bounds; an empty range or a range wholly off the grid gives false.
			for (int Row = MinRow; Row <= MaxRow; Row++)
			{
				for (int Col = MinCol; Col <= MaxCol; Col++)
				{
					if (this.TileMatchesByIndex(Col, Row, DataTypes)) return true;
				}
			}
			return false;
		}
		private bool TileAdjacentTo(ChunkScriptStampCell Cell, params ChunkScriptVariable[] DataTypes)
		{
			// Checks only the four orthogonal neighbours, and missing neighbours at the edge do
			// not match.
			if (Cell == null) return false;
			if (this.TileMatches (Cell.CellAbove, DataTypes)) return true;
			if (this.TileMatches (Cell.CellBelow, DataTypes)) return true;
			if (this.TileMatches (Cell.CellToLeft, DataTypes)) return true;
			if (this.TileMatches (Cell.CellToRight, DataTypes)) return true;
			return false;
		}
		private void FillMatchingTilesAdjacentToInWorkingCells2(ChunkScriptStampCell Cell, int MinX, int MaxX, int MinY, params ChunkScriptVariable[] DataTypes)
		{
			// The result replaces the contents of the shared workingCells2 list. Left and right
			// neighbours are taken only within MinX to MaxX inclusive, the neighbour above only
			// when its row is strictly greater than MinY, and the neighbour below with no row
			// bound beyond its existing.
			workingCells2.Clear();
			if (Cell.X - 1 >= MinX && this.TileMatches (Cell.CellToLeft, DataTypes)) workingCells2.Add (Cell.CellToLeft);
			if (Cell.X + 1 <= MaxX && this.TileMatches (Cell.CellToRight, DataTypes)) workingCells2.Add (Cell.CellToRight);
			if (Cell.Y - 1 > MinY && this.TileMatches (Cell.CellAbove, DataTypes)) workingCells2.Add (Cell.CellAbove);
			if (this.TileMatches (Cell.CellBelow, DataTypes)) workingCells2.Add (Cell.CellBelow);
		}
		private bool TileAdjacentToOnAllSides(ChunkScriptStampCell Cell, bool TreatOffChunkAsMatch, params ChunkScriptVariable[] DataTypes)
		{
			// Missing neighbours follow TreatOffChunkAsMatch, so with it set true a corner cell
			// can pass on the two in-grid sides alone.
			if (!this.TileMatches(Cell.CellAbove, TreatOffChunkAsMatch, DataTypes)) return false;
			if (!this.TileMatches(Cell.CellBelow, TreatOffChunkAsMatch, DataTypes)) return false;
			if (!this.TileMatches(Cell.CellToLeft, TreatOffChunkAsMatch, DataTypes)) return false;
			if (!this.TileMatches(Cell.CellToRight, TreatOffChunkAsMatch, DataTypes)) return false;
			return true;
		}
		private bool TileAdjacentToOnThreeSides(ChunkScriptStampCell Cell, bool TreatOffChunkAsMatch, params ChunkScriptVariable[] DataTypes)
		{
			// Counts mismatches among the four neighbours and stops at the second one, so the
			// result is true when three or all four neighbours match.
			int NumNotMatching = 0;
			if (!this.TileMatches(Cell.CellAbove, TreatOffChunkAsMatch, DataTypes)) NumNotMatching++;
			if (!this.TileMatches(Cell.CellBelow, TreatOffChunkAsMatch, DataTypes)) 
			{
				NumNotMatching++;
				if (NumNotMatching > 1) return false;
			}
			if (!this.TileMatches(Cell.CellToLeft, TreatOffChunkAsMatch, DataTypes)) 
			{
				NumNotMatching++;
				if (NumNotMatching > 1) return false;
			}
			if (!this.TileMatches(Cell.CellToRight, TreatOffChunkAsMatch, DataTypes)) 
			{
				NumNotMatching++;
				if (NumNotMatching > 1) return false;
			}
			return true;
		}
		
		// Methods that set variables at certain cells or sections by index
		public void SetColumn(int Col, ChunkScriptVariable Data)
		{
			// Forced writes down the whole column; a column outside the grid writes nothing.
			for (int i = 0; i < this.CurrentHeight; i++) this.SetTileByIndex(Col, i, Data);
		}
		public void SetColumnMirroredX(int Col, ChunkScriptVariable Data)
		{
			for (int i = 0; i < this.CurrentHeight; i++) this.SetTileMirroredX(Col, i, Data);
		}
		public void SetColumnBelowRow(int Col, int Row, ChunkScriptVariable Data, bool DefinitelySet)
		{
			// Covers Row itself and every row below it to the bottom.
			for (int i = Row; i < this.CurrentHeight; i++) this.SetTileByIndex(Col, i, Data, DefinitelySet);
		}
		public void SetColumnAboveRow(int Col, int Row, ChunkScriptVariable Data, bool DefinitelySet)
		{
			// Covers rows 0 to Row - 1, so Row itself is left unchanged.
			for (int i = 0; i < Row; i++) this.SetTileByIndex(Col, i, Data, DefinitelySet);
		}
		public void ReplaceAllTilesInColumn(int Col, ChunkScriptVariable DataToReplace, ChunkScriptVariable DataToSet, bool SkipCaringAboutMatches)
		{
			for (int i = 0; i < this.CurrentHeight; i++) 
			{
				// With SkipCaringAboutMatches true every cell in the column is overwritten
				// whatever it holds.
				if (SkipCaringAboutMatches || this.TileMatchesByIndex(Col, i, DataToReplace)) this.SetTileByIndex(Col, i, DataToSet, true);
			}
		}
		public void ReplaceAllTilesInRow(int Row, ChunkScriptVariable DataToReplace, ChunkScriptVariable DataToSet, bool SkipCaringAboutMatches)
		{
			for (int i = 0; i < this.CurrentWidth; i++) 
			{
				// Same rule as the column version, applied across the row's width.
				if (SkipCaringAboutMatches || this.TileMatchesByIndex(i, Row, DataToReplace)) this.SetTileByIndex(i, Row, DataToSet, true);
			}
		}
		public void SetAllTiles(ChunkScriptVariable Data)
		{
			ChunkScriptStampCell Cell;
			for (int i = 0; i < this.MapGrid.Count; i++) 
			{
				Cell = this.MapGrid[i];
				// Forced write into every cell of the grid, including cells already defined.
				this.SetTile(Cell, Data);
			}
		}
		public void SetRow(int Row, ChunkScriptVariable Data)
		{
			for (int i = 0; i < this.CurrentWidth; i++) this.SetTileByIndex(i, Row, Data);
		}
		public void SetTileMirroredXY(int Col, int Row, int YMirrorBottomOffset, ChunkScriptVariable Data, ChunkScriptVariable AlternateYData)
		{
			this.SetTileMirroredX(Col, Row, Data);
			// The vertical mirror row is CurrentHeight - 1 - Row - YMirrorBottomOffset; with a
			// height of 12, row 1 and an offset of 2 it is row 8. A null AlternateYData reuses
			// Data, and each row is also mirrored horizontally.
			this.SetTileMirroredX(Col, this.CurrentHeight - 1 - Row - YMirrorBottomOffset, AlternateYData == null ? Data : AlternateYData);
		}
		public void SetTileMirroredX(int Col, int Row, ChunkScriptVariable Data)
		{
			this.SetTileByIndex(Col, Row, Data);
			// Mirrors across the vertical centre; with a width of 10, column 2 pairs with column
			// 7. In an odd width the middle column pairs with itself.
			this.SetTileByIndex(this.CurrentWidth - 1 - Col, Row, Data);
		}
		public void SeedVerticalLine(int X, int StartY, int EndY, int OffsetXLeft, int OffsetXRight, ChunkScriptVariable Data)
		{
			// The ends may come in either order and both are included.
			int MinY = StartY < EndY ? StartY : EndY;
			int MaxY = StartY > EndY ? StartY : EndY;
			// Fills a rectangle, not a single line; X = 5 with offsets 1 and 2 covers columns 4 to
			// 7, and off-grid cells are skipped by the setter.
			for (int i = X - OffsetXLeft; i <= X + OffsetXRight; i++)
			{
				for (int j = MinY; j <= MaxY; j++)
				{
					this.SetTileByIndex(i, j, Data);	
				}
			}
		}
		private void ReplaceAllCellsOfXWithY(ChunkScriptVariable TypeToReplace, ChunkScriptVariable TypeToBecome)
		{
			ChunkScriptStampCell Cell;
			for (int i = 0; i < this.MapGrid.Count; i++)
			{
				Cell = this.MapGrid[i];
				// Replaces every cell of the grid holding TypeToReplace, without regard to group
				// or bounds.
				if (Cell.Variable == TypeToReplace) Cell.Variable = TypeToBecome;
			}
		}
		
		// Methods for linking cell coordinates and variables
		private void ClearAllTileGroups()
		{
			// -1 marks a cell as belonging to no group; the grouping and line-walk methods treat
			// any negative number this way.
			for (int i = 0; i < this.MapGrid.Count; i++) this.MapGrid[i].GroupNumber = -1;
			// Emptying the outer list makes SetContiguousTilesIntoGroups create fresh inner lists,
			// so earlier group lists are not reused.
			if (this.CellsByGroup != null) this.CellsByGroup.Clear();
		}
		private void SetContiguousTilesIntoGroups(params ChunkScriptVariable[] DataToMatch)
		{
			this.ClearAllTileGroups();
			if (this.CellsByGroup == null) this.CellsByGroup = new System.Collections.Generic.List<System.Collections.Generic.List<ChunkScriptStampCell>>();
			// Groups are numbered from 0 in the order their first cell appears in MapGrid, and
			// CellsByGroup[n] ends up listing the cells of group n. Cells of other kinds keep -1.
			int CurrentGroupNumber = 0;
			System.Collections.Generic.List<ChunkScriptStampCell> CurrentList;
			ChunkScriptStampCell Cell;
			for (int i = 0; i < this.MapGrid.Count; i++)
			{
				Cell = this.MapGrid[i];
				// Cells already labelled by an earlier flood fill are skipped, so each region is
				// labelled only once.
				if (Cell == null || Cell.GroupNumber >= 0) continue;
				for (int j = 0; j < DataToMatch.Length; j++)
				{
					if (DataToMatch[j] == Cell.Variable)
					{
						if (this.CellsByGroup.Count <= CurrentGroupNumber) this.CellsByGroup.Add(new System.Collections.Generic.List<ChunkScriptStampCell>());
						CurrentList = this.CellsByGroup[CurrentGroupNumber];
						this.AddCellAndAllMatchingAdjacentCellsToGroup(Cell, CurrentGroupNumber, CurrentList, DataToMatch);
						CurrentGroupNumber++;
						break;
					}
				}
			}
		}
		private void AddCellAndAllMatchingAdjacentCellsToGroup(ChunkScriptStampCell Cell, int CurrentGroupNumber, System.Collections.Generic.List<ChunkScriptStampCell> Cells, ChunkScriptVariable[] DataToMatch)
		{
			// The seed cell is labelled without a kind check, because the caller has already
			// matched it.
			if (Cell.GroupNumber >= 0) return;
			Cell.GroupNumber = CurrentGroupNumber;
			Cells.Add(Cell);
			int OldCellCount = 0;
			int LoopCounter = 0;
			// Cells doubles as a queue: LoopCounter keeps its place between passes, so each cell
			// expands its neighbours exactly once, and the loop ends when a pass adds nothing new.
			while (OldCellCount != Cells.Count) //keep looping until we can't find any new values
			{
				OldCellCount = Cells.Count;
				for (; LoopCounter < OldCellCount; LoopCounter++) 
				{
					this.AddCellAndAllMatchingAdjacentCellsToGroupInternal(Cells[LoopCounter], CurrentGroupNumber, Cells, DataToMatch);
				} 
			}
		}
		private void AddCellAndAllMatchingAdjacentCellsToGroupInternal(ChunkScriptStampCell Cell, int CurrentGroupNumber, System.Collections.Generic.List<ChunkScriptStampCell> Cells, ChunkScriptVariable[] DataToMatch)
		{
			// A neighbour is labelled as it is added, which keeps the same cell from being queued
			// twice.
			if (Cell.CellAbove != null && Cell.CellAbove.GroupNumber < 0 && this.TileMatches(Cell.CellAbove, DataToMatch)) 
			{
				Cell.CellAbove.GroupNumber = CurrentGroupNumber;
				Cells.Add(Cell.CellAbove);
			}
			if (Cell.CellBelow != null && Cell.CellBelow.GroupNumber < 0 && this.TileMatches(Cell.CellBelow, DataToMatch)) 
			{
				Cell.CellBelow.GroupNumber = CurrentGroupNumber;
				Cells.Add(Cell.CellBelow);
			}
			if (Cell.CellToLeft != null && Cell.CellToLeft.GroupNumber < 0 && this.TileMatches(Cell.CellToLeft, DataToMatch)) 
			{
				Cell.CellToLeft.GroupNumber = CurrentGroupNumber;
				Cells.Add(Cell.CellToLeft);
			}
			if (Cell.CellToRight != null && Cell.CellToRight.GroupNumber < 0 && this.TileMatches(Cell.CellToRight, DataToMatch)) 
			{
				Cell.CellToRight.GroupNumber = CurrentGroupNumber;
				Cells.Add(Cell.CellToRight);
			}
		}
		private bool SetStampCellDistanceFromCoordinate(ChunkScriptStampCell StartingCell, int XOffset, int YOffset, int Distance, System.Collections.Generic.List<ChunkScriptStampCell> CellsListToAddTo, params ChunkScriptVariable[] DataToMatch)
		{
			return this.SetStampCellDistanceFromCoordinate(this.GetTile(StartingCell, XOffset, YOffset), Distance, CellsListToAddTo, DataToMatch);
		}
		private bool SetStampCellDistanceFromCoordinate(ChunkScriptStampCell Cell, int Distance, System.Collections.Generic.List<ChunkScriptStampCell> CellsListToAddTo, params ChunkScriptVariable[] DataToMatch)
		{
			// Accepts a cell only when it exists, has no distance yet (WorkingInt below 0), has a
			// non-null Variable and matches one of the kinds; it then stores the distance and
			// queues the cell.
			if (Cell == null || Cell.WorkingInt >= 0 || Cell.Variable == null) return false;
			bool Matches = false;
			for (int i = 0; i < DataToMatch.Length; i++)
			{
				if (DataToMatch[i] == Cell.Variable) 
				{
					Matches = true;
					break;
				}
			}
			if (!Matches) return false;
			Cell.WorkingInt = Distance;
			CellsListToAddTo.Add(Cell);
			return true;
		}
		private void FindDistanceBetweenContiguousPoints(ChunkScriptStampCell StartingCell, bool ClearPriorWorkingInts, params ChunkScriptVariable[] DataToMatch)
		{	
			ChunkScriptStampCell Cell;
			int i;
			// Resets only non-negative values to -1. Without the reset, distances from an earlier
			// pass act as walls, because visited cells are never entered again.
			if (ClearPriorWorkingInts)
			{
				for (i = 0; i < this.MapGrid.Count; i++) 
				{
					Cell = this.MapGrid[i];
					if (Cell.WorkingInt >= 0) Cell.WorkingInt = -1;
				}
			}
			
			int CurrentDistance = 1;
			workingCells.Clear();
			// The start gets distance 0 whatever its kind; only the cells reached from it must
			// match DataToMatch.
			workingCells.Add(StartingCell);
			StartingCell.WorkingInt = 0;
			int WorkingCellsAdded = 1; // Just start at 1 and it'll be set to 0 if we somehow don't find anything
			while (WorkingCellsAdded > 0)
			{
				WorkingCellsAdded = 0;
				// Iterating backward over the count taken at the start of the pass removes exactly
				// the cells of the current ring, while neighbours appended during the pass stay
				// for the next one. Each pass therefore adds one ring: matching neighbours of the
				// start get 1, theirs 2, and so on. The loop ends with workingCells empty.
				for (i = workingCells.Count - 1; i >= 0; i--)
				{
					Cell = workingCells[i];
					workingCells.RemoveAt(i);
					if (this.SetStampCellDistanceFromCoordinate(Cell.CellAbove, CurrentDistance, workingCells, DataToMatch)) WorkingCellsAdded++;
					if (this.SetStampCellDistanceFromCoordinate(Cell.CellBelow, CurrentDistance, workingCells, DataToMatch)) WorkingCellsAdded++;
					if (this.SetStampCellDistanceFromCoordinate(Cell.CellToLeft, CurrentDistance, workingCells, DataToMatch)) WorkingCellsAdded++;
					if (this.SetStampCellDistanceFromCoordinate(Cell.CellToRight, CurrentDistance, workingCells, DataToMatch)) WorkingCellsAdded++;
				}
				CurrentDistance++;
			}
		}
		private void FindDistancesFromWorkingCells(params ChunkScriptVariable[] DataToMatch)
		{
			ChunkScriptStampCell Cell;
			int i;
			// Multi-source version of the search: every cell already in workingCells, for example
			// from FindAllTilesOfTypes, is a source at distance 0, whatever its kind.
			for (i = 0; i < workingCells.Count; i++) 
			{
				Cell = workingCells[i];
				Cell.WorkingInt = 0;
			}
			// Prior WorkingInt values are not cleared here, so any non-negative value left from an
			// earlier pass blocks that cell; callers must reset them first.
			int CurrentDistance = 1;
			int WorkingCellsAdded = 1;
			while (WorkingCellsAdded > 0)
			{
				WorkingCellsAdded = 0;
				// Same ring-by-ring pass as FindDistanceBetweenContiguousPoints, so each matching
				// cell ends with its step count to the nearest source.
				for (i = workingCells.Count - 1; i >= 0; i--)
				{
					Cell = workingCells[i];
					workingCells.RemoveAt(i);
					if (this.SetStampCellDistanceFromCoordinate(Cell.CellAbove, CurrentDistance, workingCells, DataToMatch)) WorkingCellsAdded++;
					if (this.SetStampCellDistanceFromCoordinate(Cell.CellBelow, CurrentDistance, workingCells, DataToMatch)) WorkingCellsAdded++;
					if (this.SetStampCellDistanceFromCoordinate(Cell.CellToLeft, CurrentDistance, workingCells, DataToMatch)) WorkingCellsAdded++;
					if (this.SetStampCellDistanceFromCoordinate(Cell.CellToRight, CurrentDistance, workingCells, DataToMatch)) WorkingCellsAdded++;
				}
				CurrentDistance++;		
			}
		}
		private void FindAllTilesOfTypes(params ChunkScriptVariable[] DataTypes)
		{
			// Replaces the contents of workingCells with the matching cells in MapGrid order,
			// ready for FindDistancesFromWorkingCells.
			workingCells.Clear();
			ChunkScriptStampCell Cell;
			for (int i = 0; i < this.MapGrid.Count; i++) 
			{
				Cell = this.MapGrid[i];
				if (this.TileMatches(Cell, DataTypes)) workingCells.Add(Cell); 
			}	
		}
}
