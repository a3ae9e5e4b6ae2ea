using System.Collections.Generic;

/// <summary>
/// A named list of layer possibilities that chunk scripts refer to as Group_Name.
/// </summary>
public class ChunkScriptLayerTypeGroup
{
	public string GroupName;
	public List<ChunkScriptLayerPossibility> LayerPossibilities = null;
	public int ExtraRandomRange;

	private ChunkScriptLayerTypeGroup() { }
	public static ChunkScriptLayerTypeGroup Create( string GroupName, List<ChunkScriptLayerPossibility> LayerPossibilities, int ExtraRandomRange )
	{
		ChunkScriptLayerTypeGroup toReturn = new ChunkScriptLayerTypeGroup();
		toReturn.GroupName = GroupName;
		toReturn.LayerPossibilities = LayerPossibilities;
		toReturn.ExtraRandomRange = ExtraRandomRange;
		return toReturn;
	}
	/// <summary>
	/// Like ChunkScriptEntityTypeGroup: draws from Count + ExtraRandomRange slots, and any index past
	/// the real entries yields None.
	/// </summary>
	public TileLayerType DrawTypeOutOfBag( ChunkScriptContext Context, MersenneTwister Random )
	{
		int count = this.LayerPossibilities == null ? 0 : this.LayerPossibilities.Count;
		int numToDraw = Random.Next( 0, count + ExtraRandomRange );
		if ( numToDraw < count )
			return this.LayerPossibilities[ numToDraw ].DrawTypeOutOfBag( Context, Random, "" );
		return TileLayerType.None;
	}
}
