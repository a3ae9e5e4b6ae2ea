/*
 * Builds the interior map as a grid of stamp cells sized to CurrentWidth by CurrentHeight, kept
 * both as per-row lists in stamp.Cells and as one flat row-major MapGrid, then links each cell to
 * its four neighbours. It also turns entity and layer strings into chunk script variables, and
 * joins partial paths onto the configured directory.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class ChunkScriptStep_InteriorGeneration : ChunkScriptStep
{
	private void InitializeMapToCurrentSize()
	{
		// All three collections are cleared first so they stay the same size; otherwise the new
		// cells would be appended after the old map.
		stamp.Cells.Clear();
		MapGrid.Clear();
		MapGridIndexesByRow.Clear();
		for (int y = 0; y < CurrentHeight; ++y)
		{
			List<ChunkScriptStampCell> list = new List<ChunkScriptStampCell>();
			stamp.Cells.Add(list);
			// Records where each row starts in MapGrid; for example, a width of 5 gives 0, 5 and
			// 10 for rows 0 to 2.
			MapGridIndexesByRow.Add(y * CurrentWidth);
			for (int x = 0; x < CurrentWidth; ++x)
			{
				ChunkScriptStampCell globalVariable = ChunkScriptStampCell.Create(NotYetDefined, x, y);
				list.Add(globalVariable);
				MapGrid.Add(globalVariable);
			}
		}
		// Neighbours can only be linked once every cell exists
		for (int index = 0; index < MapGrid.Count; ++index)
		{
			ChunkScriptStampCell cell = MapGrid[index];
			cell.CellAbove = GetTileByIndex(cell.X, cell.Y - 1);
			cell.CellBelow = GetTileByIndex(cell.X, cell.Y + 1);
			cell.CellToLeft = GetTileByIndex(cell.X - 1, cell.Y);
			cell.CellToRight = GetTileByIndex(cell.X + 1, cell.Y);
		}
	}

	/// <summary>
	/// These lists are static, so a single set is shared by every instance of this class.
	/// </summary>
	private static List<ChunkScriptStampCell> workingCells = new List<ChunkScriptStampCell>();
	private static List<RoomTemplate> templates_Closed = new List<RoomTemplate>();
	private static List<RoomTemplate> templates_Open = new List<RoomTemplate>();
	private static List<ChunkScriptStampCell> diggers = new List<ChunkScriptStampCell>();
	private static List<ChunkScriptStampCell> workingCells2 = new List<ChunkScriptStampCell>();

	private ChunkScriptVariable SetNonContextVariable(Chunk Chunk, string EntityPossibilitiesString, TileBehaviorType BehaviorType, params string[] LayerPossibilitiesStrings)
	{
		// Same as the full overload, with nothing appended to the layer selection.
		return SetNonContextVariable(Chunk, EntityPossibilitiesString, "", BehaviorType, LayerPossibilitiesStrings);
	}
	private ChunkScriptVariable SetNonContextVariable(Chunk Chunk, string EntityPossibilitiesString, string AppendToEndOfLayerSelection, TileBehaviorType BehaviorType, params string[] LayerPossibilitiesStrings)
	{
		ChunkScriptVariable variable = ChunkScriptVariable.Create(' ', null, null, 0, 100);
		List<ChunkScriptLayerPossibility> tempLayerPossibilities;
		List<List<ChunkScriptLayerPossibility>> layers = new List<List<ChunkScriptLayerPossibility>>();
		foreach (string layerString in LayerPossibilitiesStrings)
		{
			// Null or empty layer strings are skipped, so the variable can end up with fewer
			// layers than strings passed, and later layers move down an index.
			if (layerString != null && layerString != "")
			{
				tempLayerPossibilities = new List<ChunkScriptLayerPossibility>();
				layers.Add(tempLayerPossibilities);
				ChunkScript.ParseCommaDelimitedStringIntoLayerPossibilitiesList(layerString, tempLayerPossibilities);
			}
		}
		List<ChunkScriptEntityPossibility> entities = new List<ChunkScriptEntityPossibility>();
		// Entity possibilities are parsed against the chunk's effective tier.
		ChunkScript.ParseCommaDelimitedStringIntoEntityPossibilitiesList(EntityPossibilitiesString, entities, Chunk.GetEffectiveChunkTier());
		variable.LayerPossibilities = layers;
		variable.EntityPossibilities = entities;
		variable.BehaviorType = BehaviorType;
		variable.AppendToEndOfLayerSelection = AppendToEndOfLayerSelection;
		return variable;
	}

	public string GetFullPathTo(string PartialPath)
	{
		// Plain concatenation with no separator added, so either CurrentDirectory must end with
		// one or PartialPath must begin with one.
		return Configuration.CurrentDirectory + PartialPath;
	}

	private void SetStatus(string Text)
	{
	}
}
