/// <summary>
/// One entry of a layer list in a chunk script: a direct layer type, or the name of a layer type
/// group or of a tileset to draw from.
/// </summary>
public struct ChunkScriptLayerPossibility
{
	public TileLayerType LayerType;
	public string GroupName;
	public string TilesetName;

	/// <summary>
	/// Resolution order: group name, then tileset name, then the direct type. A name that can't be
	/// resolved gives None. A non-empty AppendToEndOfLayerSelection is added to the name of the
	/// drawn type, which picks its partner type (for example an angled variant).
	/// </summary>
	public TileLayerType DrawTypeOutOfBag( ChunkScriptContext Context, MersenneTwister Random, string AppendToEndOfLayerSelection )
	{
		TileLayerType result = LayerType;
		if ( GroupName != null )
		{
			ChunkScriptLayerTypeGroup Template = Context.GetLayerTypeGroupByName( this.GroupName );
			if ( Template == null )
			{
				UnityEngine.Debug.Log( "Unknown group name '" + this.GroupName + "'" );
				ZenmevelGUIManager.Instance.AddLocalMessage( "Unknown group name '" + this.GroupName + "'", ColorMath.LightRed );
				return TileLayerType.None;
			}
			result = Template.DrawTypeOutOfBag( Context, Random );
		}
		else if ( TilesetName != null )
		{
			ChunkScriptTileset Tileset = Context.GetTilesetByName( this.TilesetName );
			if ( Tileset == null || Tileset.LayerPossibilities == null || Tileset.LayerPossibilities.Count == 0 )
				return TileLayerType.None;
			result = Tileset.LayerPossibilities[ Random.Next( 0, Tileset.LayerPossibilities.Count ) ].DrawTypeOutOfBag( Context, Random, "" );
		}

		if ( result != TileLayerType.None && !string.IsNullOrEmpty( AppendToEndOfLayerSelection ) )
			result = TileLayerTypeData.ParseFromString( result.ToString() + AppendToEndOfLayerSelection );
		return result;
	}
}
