using System;
using UnityEngine;

/// <summary>
/// Display data for each DungeonNodeType: the names shown on the dungeon map and on doors, the
/// description, and the door icons. Built once by Initialize and read through Lookup by the
/// enum's integer value.
/// </summary>
public class DungeonNodeTypeData
{
	public DungeonNodeType Type;
	public string NameForMap;
	public string NameForDoors;
	public string Description;
	public GameImage DoorIcon;
	public GameImage DoorIconIfParentNode;

	public static GameImage DestroyedIcon = null;
	public static readonly DungeonNodeTypeData[] Lookup = new DungeonNodeTypeData[(int)DungeonNodeType.Length];
	private static bool HasInitialized = false;

	public DungeonNodeTypeData( DungeonNodeType Type )
	{
		this.Type = Type;
		string typeName = Type.ToString();
		this.NameForMap = Language.Current.GetValue( "DungeonNodeType_NameForMap_" + typeName );
		this.NameForDoors = Language.Current.GetValue( "DungeonNodeType_NameForDoors_" + typeName );
		this.Description = Language.Current.GetValue( "DungeonNodeType_Description_" + typeName );
		// Icons are "DungeonNodeIcons/<Type>" and "DungeonNodeIcons/<Type>_Parent"; they load when first drawn.
		this.DoorIcon = Game.Instance.LoadImage( "DungeonNodeIcons/" + typeName, 64, CompressionType.None, TextureWrapMode.Clamp );
		this.DoorIconIfParentNode = Game.Instance.LoadImage( "DungeonNodeIcons/" + typeName + "_Parent", 64, CompressionType.None, TextureWrapMode.Clamp );
	}

	public static void Initialize()
	{
		if ( HasInitialized )
			return;
		HasInitialized = true;
		DestroyedIcon = Game.Instance.LoadImage( "DungeonNodeIcons/Destroyed", 64, CompressionType.None, TextureWrapMode.Clamp );
		for ( DungeonNodeType type = (DungeonNodeType)0; type < DungeonNodeType.Length; type++ )
			Lookup[(int)type] = new DungeonNodeTypeData( type );
	}

	/// <summary>
	/// Matching ignores case; an unknown name is reported and gives Length, which callers skip.
	/// </summary>
	public static DungeonNodeType ParseFromString( string Value )
	{
		DungeonNodeType result;
		if ( Enum.TryParse( Value, true, out result ) && Enum.IsDefined( typeof( DungeonNodeType ), result ) && result != DungeonNodeType.Length )
			return result;
		ZenmevelDebugging.TellTheDeveloper( "Unknown DungeonNodeType '" + Value + "'" );
		return DungeonNodeType.Length;
	}
}
