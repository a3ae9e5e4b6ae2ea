/*
 * Holds one dungeon's saved description and the work done on it. The style decides whether it
 * counts as ground level or underground; any other style counts as interior. During generation,
 * the nested creation helper builds a tree of nodes into DungeonNodeList. Map layout sizes and
 * places dungeons recursively through the region's dungeon list, using ParentDungeonID links. Warp
 * gate flags are then assigned per node, and SerializeTo and DeserializeFrom must keep the same
 * field order. After loading, ProcessAfterDeserializationLogic runs each node's own setup, then
 * removes side links that still point at destroyed nodes.
 */
using System;
using System.IO;
using System.Collections.Generic;

public class DungeonMetadata {
public const int DefaultWidth = 15;
public const int DefaultHeight = 15;
public DungeonGenerationStyle Style;
public int MapRandomSeed;
public GameEntityType BaseContainingEntityType;
public bool IsGroundLevel { get { return GetIsGroundLevelDungeonNode( Style ); } }
/// <summary>
/// Returns the same answer as the one-argument overload. When asked, it also warns if a style that
/// is not in the underground list has a name containing "underground" or "cavern", so a newly added
/// style missing from the switch gets reported.
/// </summary>
public static bool GetIsUndergroundDungeonNode(DungeonGenerationStyle Style, bool EmitDebuggingMessages) {
	bool Toret = GetIsUndergroundDungeonNode( Style );
	if ( EmitDebuggingMessages && !Toret ) {
		string StyleAsString = Style.ToString().ToLower(); //using camel case for these is painful for detection, so make everything lowercase
		if ( StyleAsString.Contains( "underground" ) || StyleAsString.Contains( "cavern" ) )
			ZenmevelDebugging.TellTheDeveloper( Style + " should probably be an underground DungeonGenerationStyle and is not." );
	}
	return Toret;
}
/// <summary>
/// The switch is the only source of truth for underground styles: a style not listed here returns
/// false, and unless it is ground level, IsInterior will treat it as an interior.
/// </summary>
public static bool GetIsUndergroundDungeonNode(DungeonGenerationStyle Style) {
	switch( Style ) {
		case DungeonGenerationStyle.UndergroundHeavyBranching:
		case DungeonGenerationStyle.UndergroundMostlyLinear:
		case DungeonGenerationStyle.UndergroundTutorialA:
		case DungeonGenerationStyle.UndergroundStealthAssassinationMission:
		case DungeonGenerationStyle.UndergroundNPCRescueMission:
		case DungeonGenerationStyle.UndergroundBossGangMission:
		case DungeonGenerationStyle.UndergroundLavaEscapeMission:
		case DungeonGenerationStyle.UndergroundUmbraVortexMission:
		case DungeonGenerationStyle.UndergroundFixTheAnachronismsMission:
		case DungeonGenerationStyle.UndergroundJourneyToPerfection:
		case DungeonGenerationStyle.UndergroundScoutEscape:
		case DungeonGenerationStyle.UndergroundDraconiteDunk:
			return true;
	}
	return false;
}
/// <summary>
/// Ground-level counterpart of the underground check. When asked, it warns if an unlisted style's
/// name contains "groundlevel" or "surface".
/// </summary>
public static bool GetIsGroundLevelDungeonNode(DungeonGenerationStyle Style, bool EmitDebuggingMessages) {
	bool Toret = GetIsGroundLevelDungeonNode( Style );
	if ( EmitDebuggingMessages && !Toret ) {
		string StyleAsString = Style.ToString().ToLower(); //using camel case for these is painful for detection, so make everything lowercase
		if ( StyleAsString.Contains( "groundlevel" ) || StyleAsString.Contains( "surface" ) )
			ZenmevelDebugging.TellTheDeveloper( Style + " should probably be a ground level DungeonGenerationStyle and is not." );
	}
	return Toret;
}
/// <summary>
/// Every ground-level style must be listed here, or IsGroundLevel, IsInterior, layout, colouring
/// and warp gate placement will all treat it as something else.
/// </summary>
public static bool GetIsGroundLevelDungeonNode(DungeonGenerationStyle Style) {
	switch( Style ) {
		case DungeonGenerationStyle.StandardGroundLevelFromLeft:
		case DungeonGenerationStyle.StandardGroundLevelFromRight:
		case DungeonGenerationStyle.TestGroundLevel:
		case DungeonGenerationStyle.OriginRegionGroundLevelFromRight:
		case DungeonGenerationStyle.BossTowerMission_GroundLevel:
		case DungeonGenerationStyle.MutualBaseAttackBattlegroundMission_GroundLevel:
		case DungeonGenerationStyle.BuildWindShelterMission_GroundLevel:
		case DungeonGenerationStyle.SupplyDepotMeteorStormMission_GroundLevel:
		case DungeonGenerationStyle.JourneyToPerfection_GroundLevel:
		case DungeonGenerationStyle.ScoutEscape_GroundLevel:
		case DungeonGenerationStyle.DraconiteDunk_GroundLevel:
			return true;
	}
	return false;
}
/// <summary>
/// Interior is a fallback rather than a list, so any style in neither switch, including
/// WarpGateInterior or an unrecognised value, reports true here.
/// </summary>
public bool IsInterior { get {
	if ( IsGroundLevel ) return false;
	if ( IsUnderground ) return false;
	return true;
} }
public bool IsUnderground { get { return GetIsUndergroundDungeonNode( Style ); } }
#region Save Data

/// <summary>
/// The fields in this region are the ones written by SerializeTo. ParentDungeonID -1 means no
/// parent dungeon, and the mission IDs use -1 for none.
/// </summary>
public int DungeonID = 0;
public int DungeonDepth = 0;
public int ParentDungeonID = -1;
public FourDirection ParentDirection = FourDirection.Length;
public long ContainingGameEntityID = -1L;
public List<DungeonNode> DungeonNodeList = new List<DungeonNode>();
public string TilesetFilename = "";
public int ParentMissionID = -1;
public int ParentMissionTypeID = -1;
#endregion

#region Region
/// <summary>
/// Region-style bounds; nothing in this type's own methods updates them, since layout grows the
/// Region's bounds instead.
/// </summary>
public int MinX = 0, MaxX = 0;
public int MinY = 0, MaxY = 0;
#endregion

#region Creation data
/// <summary>
/// Only set when the constructor is asked for it, so generation helpers are unavailable on loaded
/// dungeons (the private constructor leaves this null).
/// </summary>
public DungeonMetadataCreationData CreationData = null;
/// <summary>
/// Generation-time state for building the node tree. LastHubChunk is a stack of nodes that new
/// chunks can branch from. Its top is both the parent that AddAndLinkToLastHubChunk links to and
/// the node whose depth gates further additions.
/// </summary>
public class DungeonMetadataCreationData {
	public DungeonMetadata Dungeon;
	public Stack<DungeonNode> LastHubChunk = new Stack<DungeonNode>();
	public DungeonNode LastChunk = null;
	public DungeonNode NextToLastChunk = null;

	public int CurrentlyAddingToFloor = 0;
	public int CurrentlyAddingToTilesetIndex = 0;
	public int MaxTilesetIndex = 0;
	/// <summary>
	/// Once the hub on top of the stack has DepthOnThisFloor at or above this value, both
	/// hub-adding methods return null instead of a node.
	/// </summary>
	public int MaxDepthPerFloor = 15;

	public int NextNodeID = 1;

	public DungeonMetadataCreationData(DungeonMetadata Dungeon) {
		this.Dungeon = Dungeon;
	}
	
	/// <summary> Call this when a new tileset segment is beginning </summary>
	public void PopHubAndResetTilesetIndex() {
		// Pop followed by Peek needs at least two hubs on the stack; Stack.Peek throws
		// InvalidOperationException when empty. The tileset index returns to the hub now on top,
		// so later chunks continue that hub's segment.
		LastHubChunk.Pop();
		CurrentlyAddingToTilesetIndex = LastHubChunk.Peek().TilesetIndex;
	}
	
	/// <summary> Call this when a new tileset segment is beginning </summary>
	public void IncrementTilesetIndex() {
		// Tileset indices only grow. For example, with MaxTilesetIndex at 2, this makes both
		// values 3, so chunks added next start a fresh segment that no earlier segment shares.
		MaxTilesetIndex++;
		CurrentlyAddingToTilesetIndex = MaxTilesetIndex;
	}
	
	/// <summary> Returns a new hub chunk ready for building. Or returns null if we are at max depth (if LastHubChunk has anything on it, it has maximum depth) </summary>
	public DungeonNode AddHubChunk ( DungeonNodeType NodeType ) {
		// The depth check is skipped when the stack is empty, so the first hub can always be
		// added.
		if ( LastHubChunk.Count > 0 )
			if ( LastHubChunk.Peek().DepthOnThisFloor >= MaxDepthPerFloor )
				return null;
		// The new hub is not linked to any parent, so it keeps DistanceFromDungeonExterior 1 and
		// works as a root of the tree.
		DungeonNode Toret = AddChunk( NodeType );
		LastHubChunk.Push( Toret );
		
		return Toret;
	}

	/// <summary> Returns a new hub chunk ready for building. Or returns null if we are at max depth (if LastHubChunk has anything on it, it has maximum depth) </summary>
	public DungeonNode AddAndLinkToLastHubChunk ( DungeonNodeType NodeType, bool IsNewHubChunk ) {
		// Unlike AddHubChunk, this needs at least one hub already on the stack, because the Peek
		// below throws on an empty stack.
		if ( LastHubChunk.Count > 0 )
			if ( LastHubChunk.Peek().DepthOnThisFloor >= MaxDepthPerFloor )
				return null;
		DungeonNode Toret = AddChunk( NodeType );
		LinkChunks( Toret, LastHubChunk.Peek() );
		// With IsNewHubChunk false, the node is linked as a leaf but later chunks keep branching
		// from the same hub.
		if ( IsNewHubChunk )
			LastHubChunk.Push( Toret );
		
		return Toret;
	}

	/// <summary> Returns a new unlinked chunk ready for building, but does not make it a possible hub to build off again </summary>
	public DungeonNode AddChunk ( DungeonNodeType NodeType ) {
		// Shifts the previous last chunk back one slot, so callers can reach the two most recently
		// created nodes whatever their hub status.
		NextToLastChunk = LastChunk;
		LastChunk = DungeonNode.CreateInitial( Dungeon, NodeType );
		// Starts at 1; LinkChunks then adds the parent's distance, so an unlinked node sits one
		// step from the exterior.
		LastChunk.DistanceFromDungeonExterior = 1;
		LastChunk.Floor = CurrentlyAddingToFloor;
		LastChunk.TilesetIndex = CurrentlyAddingToTilesetIndex;
		// Appending keeps creation order, so the first node ever added is DungeonNodeList[0],
		// which layout and warp gate code treat as the head.
		Dungeon.DungeonNodeList.Add( LastChunk );
		return LastChunk;
	}
	
	public void LinkChunks( DungeonNode ChildChunk, DungeonNode ParentChunk ) {
		ChildChunk.ParentNode = ParentChunk;
		// Distance accumulates down the tree: a parent at distance 3 gives a fresh child 1 + 3 =
		// 4. Calling this twice for the same child would add the parent's distance again.
		ChildChunk.DistanceFromDungeonExterior += ParentChunk.DistanceFromDungeonExterior;
		ParentChunk.SubChunks.Add( ChildChunk );
	}
}
#endregion

#region Display Data
public int DrawX = 0;
public int DrawY = 0;
public int DrawWidth = DungeonMetadata.DefaultWidth;
public int DrawHeight = DungeonMetadata.DefaultHeight;
public int ExtraDrawWidthFromChildren = 0;
#endregion

public bool ParentMissionHasFlaggedThisAsNoLongerNeeded = false;
	
/// <summary>
/// Used by DeserializeFrom. It leaves Style at its default and CreationData null; every field is
/// filled from the buffer afterwards.
/// </summary>
private DungeonMetadata() { //empty constructor for saving and loading
}

public DungeonMetadata ( int DungeonID, DungeonGenerationStyle Style, int RandomSeed, bool CreateCreationData ) {
	this.DungeonID = DungeonID;
	this.Style = Style;
	this.MapRandomSeed = RandomSeed;
	if ( CreateCreationData )
		this.CreationData = new DungeonMetadataCreationData( this );
}

/// <summary>
/// With the in-game style, each node first gets a fixed size of 8 by 15, and its width is
/// multiplied on ground-level dungeons (multiplier 3 gives 24). The head node then sizes and places
/// the whole node tree from the origin. The list must hold at least one node for
/// DungeonNodeList[0].
/// </summary>
public void CalculateDrawData( bool UseIngameStyle, int DrawWidthMultiplierForSurface ) {
	if ( DungeonNodeList.Count < 0 ) return; //just here to eliminate a warning
	
	bool IsGroundLevel;
	DungeonNode Current;

	if ( UseIngameStyle ) {
		IsGroundLevel = this.IsGroundLevel;
		int Width = 8;
		for( int i = 0; i < DungeonNodeList.Count; i++ ) {
			Current = DungeonNodeList[i];
			Current.DrawWidth = Width;
			Current.DrawHeight = 15;
			if ( IsGroundLevel )
				Current.DrawWidth *= DrawWidthMultiplierForSurface;
		}
	}
	
	// The head node is taken to be the tree root, since AddChunk appends the first node created
	// first.
	DungeonNode HeadNode = DungeonNodeList[0];

	HeadNode.CalculateWidthAndHeight( this, UseIngameStyle );
	HeadNode.CalculatePositionRelativeToParent( this, 0, 0 ); //this will set the positions relative to LEFT, which is important
}

 /// <summary>
 /// Linear search that returns the first node with a matching NodeID, or null when none matches.
 /// </summary>
 public DungeonNode FindNodeByID( int NodeID ) {
		 DungeonNode Current;
		 for( int i = 0; i < DungeonNodeList.Count; i++ ) {
			 Current = DungeonNodeList[i];
			 if ( Current.NodeID == NodeID )
				 return Current;
			}
		 return null;
}

 /// <summary>
 /// Returns the first node whose SubDungeonIDs contains the ID, or null.
 /// </summary>
 public DungeonNode FindNodeBySubDungeonID( int SubDungeonID ) {
		 DungeonNode Current;
		 for( int i = 0; i < DungeonNodeList.Count; i++ ) {
			 Current = DungeonNodeList[i];
			 if ( Current.SubDungeonIDs.Count > 0 && Current.SubDungeonIDs.Contains( SubDungeonID ) )
				 return Current;
			}
		 return null;
}
/// <summary>
/// With MustBeGenerated, a node whose ChunkID is negative is skipped, so only nodes that already
/// have a chunk are returned.
/// </summary>
public DungeonNode FindFirstNodeByType ( DungeonNodeType NodeType, bool MustBeGenerated ) {
	for( int i = 0; i < DungeonNodeList.Count; i++ ) {
		DungeonNode Current = DungeonNodeList[i];
		if ( Current.NodeType == NodeType && ( !MustBeGenerated || Current.ChunkID >= 0 ) )
			return Current;
	}
	return null;
}
public void AddWarpGateFlags() {
	//So the purpose of this is to add warp gates to certain unimportant feature rooms, mostly to improve
	//generation speed, but also to ease some late-game bottlenecks.

	
	if ( DungeonNodeList == null || DungeonNodeList.Count <= 0 )
		return;

	// Any dungeon tied to a mission gets no flags at all; DeserializeFrom likewise clears loaded
	// flags on mission dungeons.
	if ( ParentMissionID >= 0 )
		return; //mission spots don't get them

	//this adds the initial handful of warpgates, or the major ones, so to speak

	for ( int i = 0; i < DungeonNodeList.Count; i++ ) {
		DungeonNode Current = DungeonNodeList[i];
		// Type-based flags are applied first, so the HasWarpGate checks in the random passes below
		// skip nodes that are already flagged.
		Current.AddWarpGateFlagBasedOnType();
	}

	if ( IsGroundLevel ) {
		// Only the outermost ground-level dungeon gets a gate on its head node; ground-level
		// dungeons with a parent get only the type-based ones.
		if ( DungeonNodeList.Count >= 1 )
			if ( ParentDungeonID < 0 ) //root
				DungeonNodeList[0].HasWarpGate = true;
	} else if ( IsInterior ) {
		//first, make any dead ends on the paths to bosses have warp gates
		DungeonNode Current;
		for( int i = 0; i < DungeonNodeList.Count; i++ ) {
			Current = DungeonNodeList[i];
			switch( Current.NodeType ) {
				case DungeonNodeType.InteriorLieutenantBoss:
				case DungeonNodeType.InteriorLieutenantDestroyedBoss:
				case DungeonNodeType.InteriorOverlordBoss:
				case DungeonNodeType.InteriorOverlordDestroyedBoss:
				case DungeonNodeType.InteriorSwitchRoom1:
				case DungeonNodeType.InteriorSwitchRoom2:
				case DungeonNodeType.InteriorSwitchRoom3:
				case DungeonNodeType.InteriorSwitchRoom4:
				case DungeonNodeType.InteriorSwitchRoom5:
				case DungeonNodeType.InteriorSwitchRoom6:
					// go up until we find a non-boss parent
					DungeonNode cur = Current;
					// Walks toward the root and flags the first ancestor, other than the room
					// itself, that is not a boss node. For example, switch room, then boss room,
					// then corridor: the corridor is flagged. A qualifying ancestor with no parent
					// of its own ends the loop before it is tested, so the root is never flagged
					// here.
					while ( cur.ParentNode != null ) {
						if ( cur != Current && ! cur.GetIsLivingOrDeadBossNode() ) {
							cur.HasWarpGate = true;
							break;
						}
						cur = cur.ParentNode;
						if ( cur == null )
							break;
					}
					break;
				default:
					//nothing special here
					break;
			}
		}

		//next, the big ones will get a big warp gate
		bool BigOne = false;
		// Only the two multi-wing maze styles get the single gate guaranteed on a first-level
		// branch.
		switch( Style ) {
			case DungeonGenerationStyle.InteriorEvilLieutenantMazeWithMultipleWings:
			case DungeonGenerationStyle.InteriorEvilOverlordMazeWithMultipleWings:
				BigOne = true;
				break;
		}
		if ( DungeonNodeList.Count < 1 )
			BigOne = false;
		if ( BigOne ) {
			tempList_eligibleNodeIDs.Clear();
			// Only direct children of the head node are candidates, which puts the gate at the
			// entrance of one wing.
			for ( int i = 0; i < DungeonNodeList[0].SubChunks.Count; i++ ) {
				Current = DungeonNodeList[0].SubChunks[i];
				if ( Current.HasBeenDestroyed ) continue;
				if ( Current.GetIsLivingOrDeadBossNode() ) continue;
				if ( Current.HasStash ) continue;
				if ( Current.HasWarpGate ) continue;
				tempList_eligibleNodeIDs.AddItem( Current.NodeID, 1 );
			}
			//now, we will now absolutely have at least one warp gate, either from the below loop or from setting the root as having one
			if ( ! tempList_eligibleNodeIDs.GetHasItems() )
				DungeonNodeList[0].HasWarpGate = true;
			else {
				// A single draw is made, so replacement does not matter. If the ID lookup fails,
				// no gate is placed in this pass.
				Current = FindNodeByID( tempList_eligibleNodeIDs.PickRandomItemAndReplace( Configuration.PermanentRandom ) );
				if ( Current != null )
					Current.HasWarpGate = true;
			}
			tempList_eligibleNodeIDs.Clear();
		}

		//next, random other ones. One for every 10
		int numberOfRandomChunksForAWarpGate;
		// Multi-wing mazes get no random extras. Other interiors get one per ten surviving nodes,
		// rounded down: 27 live nodes give 27 / 10 = 2, and 9 give none.
		switch( Style ) {
			case DungeonGenerationStyle.InteriorEvilLieutenantMazeWithMultipleWings:
			case DungeonGenerationStyle.InteriorEvilOverlordMazeWithMultipleWings:
				numberOfRandomChunksForAWarpGate = 0;
				break;
			default:
				numberOfRandomChunksForAWarpGate = 0;
				int total = 0;
				for ( int i = 0; i < DungeonNodeList.Count; i++ ) {
					Current = DungeonNodeList[i];
					if ( Current.HasBeenDestroyed ) continue;
					total += 1;
				}
				numberOfRandomChunksForAWarpGate = total / 10;
				break;
		}
		if ( numberOfRandomChunksForAWarpGate > 0 ) {
			tempList_eligibleNodeIDs.Clear();
			for ( int i = 0; i < DungeonNodeList.Count; i++ ) {
				Current = DungeonNodeList[i];
				// The head node at index 0 is never a random candidate, nor are destroyed, boss,
				// stash or already flagged nodes.
				if ( i == 0 ) continue;
				if ( Current.HasBeenDestroyed ) continue;
				if ( Current.GetIsLivingOrDeadBossNode() ) continue;
				if ( Current.HasStash ) continue;
				if ( Current.HasWarpGate ) continue;
				tempList_eligibleNodeIDs.AddItem( Current.NodeID, 1 );
			}
			
			// Stops early when the bag runs out, so fewer gates than requested may be placed. A
			// failed ID lookup repeats the iteration instead of using up a gate.
			for ( int i = 0; i < numberOfRandomChunksForAWarpGate; i++ ) {
				if ( ! tempList_eligibleNodeIDs.GetHasItems() )
					break; //we're out of eligible chunks, I guess
				Current = FindNodeByID( tempList_eligibleNodeIDs.PickRandomItemAndDoNotReplace( Configuration.PermanentRandom ) );
				if ( Current != null )
					Current.HasWarpGate = true;
				else
					i -= 1; //sure there's a chance the eternal loop could get me, but this would have to be a major bug
			}
			tempList_eligibleNodeIDs.Clear();
		}
	} else if ( IsUnderground ) {
		//first, make any dead ends on the paths to movement portals have warp gates
		DungeonNode Current;
		for( int i = 0; i < DungeonNodeList.Count; i++ ) {
			Current = DungeonNodeList[i];
			switch( Current.NodeType ) {
				// Same upward walk as the interior boss case, starting from each link into a
				// sub-dungeon.
				case DungeonNodeType.UndergroundLinkToSubDungeon:
					// go up until we find a non-boss parent
					DungeonNode cur = Current;
					while ( cur.ParentNode != null ) {
						if ( cur != Current && ! cur.GetIsLivingOrDeadBossNode() ) {
							cur.HasWarpGate = true;
							break;
						}
						cur = cur.ParentNode;
						if ( cur == null )
							break;
					}
					break;
				default:
					//nothing special here
					break;
			}
		}

		//next, random other ones. One for every 8
		int numberOfRandomChunksForAWarpGate;
		// Unlike the interior pass, this counts every node, destroyed ones included: 20 nodes give
		// 20 / 8 = 2 random gates.
		numberOfRandomChunksForAWarpGate = DungeonNodeList.Count / 8;
		if ( numberOfRandomChunksForAWarpGate > 0 ) {
			tempList_eligibleNodeIDs.Clear();
			// Eligibility here excludes only index 0, boss nodes and already flagged nodes;
			// destroyed and stash nodes can be picked.
			for ( int i = 0; i < DungeonNodeList.Count; i++ ) {
				Current = DungeonNodeList[i];
				if ( i == 0 ) continue;
				if ( Current.GetIsLivingOrDeadBossNode() ) continue;
				if ( Current.HasWarpGate ) continue;
				tempList_eligibleNodeIDs.AddItem( Current.NodeID, 1 );
			}
			
			for ( int i = 0; i < numberOfRandomChunksForAWarpGate; i++ ) {
				if ( ! tempList_eligibleNodeIDs.GetHasItems() )
					break; //we're out of eligible chunks, I guess
				Current = FindNodeByID( tempList_eligibleNodeIDs.PickRandomItemAndDoNotReplace( Configuration.PermanentRandom ) );
				if ( Current != null )
					Current.HasWarpGate = true;
				else
					i -= 1; //sure there's a chance the eternal loop could get me, but this would have to be a major bug
			}
			tempList_eligibleNodeIDs.Clear();
		}

	}
}
/// <summary>
/// Shared by every instance and every call, which is why each use clears it both before filling it
/// and after drawing from it.
/// </summary>
private static readonly ZenmevelRandomDrawBag< int > tempList_eligibleNodeIDs = ZenmevelRandomDrawBag<int>.Create();

/// <summary>
/// Only the warp gate interior style is hidden from the map; GetNumberOfVectorsNeededForDrawing
/// relies on this.
/// </summary>
public bool ShouldBeDrawn { get {
	switch( Style ) {
		case DungeonGenerationStyle.WarpGateInterior:
			return false;
	}
	return true;
} }
/// <summary>
/// Needs both a non-negative mission ID and a region; otherwise, or when the continent has no such
/// mission, the result is null.
/// </summary>
public Mission GetRelatedMission( Region ForRegion ) {
	if ( this.ParentMissionID >= 0 && ForRegion != null ) {
		Mission result = ForRegion.SuperRegion.Continent.GetMissionByID( this.ParentMissionID );
		return result;
	}
	return null;
}
public MissionTypeData GetRelatedMissionTypeData( Region ForRegion ) {
	MissionTypeData m = null;
	// Type ID 0 is treated like none, and the bounds check keeps a stale ID from indexing past the
	// lookup table.
	if ( this.ParentMissionTypeID > 0 && this.ParentMissionTypeID < MissionTypeData.Lookup.Length )
		m = MissionTypeData.Lookup[ this.ParentMissionTypeID ];
	// The dungeon's mission is used only when the stored type ID gave nothing.
	if ( m == null && this.ParentMissionID >= 0 && ForRegion != null ) {
		Mission results = ForRegion.SuperRegion.Continent.GetMissionByID( this.ParentMissionID );
		if ( results != null )
			m = results.TypeData;
	}
	return m;
}
/// <summary>
/// The interior test uses ForDungeon, while the mission and entity lookups use this dungeon's own
/// fields. Mission data wins first with its specialised data, then with the region's standard data
/// for missions. If it offers neither, the containing entity type's interior data is used.
/// </summary>
public InteriorGenerationData GetEffectiveInteriorGenerationData( Region ForRegion, DungeonMetadata ForDungeon ) {
	if ( ! ForDungeon.IsInterior ) return null; //not an interior
	MissionTypeData data = this.GetRelatedMissionTypeData( ForRegion );
	if ( data != null ) { //if this is related to a mission, use the mission data from that instead, or the region couldn't have possibly overridden it
		if ( data.SpecializedInteriorGenerationData != null )
			return data.SpecializedInteriorGenerationData;
		if ( data.UsesRegionInteriorGenerationData )
			return ForRegion.TypeData.StandardInteriorGenerationDataForMissions;
	}
	GameEntityTypeData entityData = GameEntityTypeData.Lookup[ (int)this.BaseContainingEntityType ];
	if ( entityData != null && entityData.StaticObjectSubData != null && entityData.StaticObjectSubData.InteriorGen != null )
		return entityData.StaticObjectSubData.InteriorGen;
	return null;
}
public bool GetIsOutermostDungeonOfMission( int MissionID, Region FromRegion ) {
	if ( ParentMissionID != MissionID ) return false;
	// A parent ID of zero or less is treated as having no parent, as is a parent the region cannot
	// find. Otherwise this is outermost only when the parent belongs to a different mission.
	if ( ParentDungeonID <= 0 ) return true;
	DungeonMetadata parent = FromRegion.FindDungeonByID( ParentDungeonID );
	if ( parent == null ) return true;
	return ( parent.ParentMissionID != MissionID );
}
/// <summary>
/// Reads children's DrawWidth and ExtraDrawWidthFromChildren without recursing, so children must be
/// sized before their parents. DrawWidth only grows here, never shrinks, and the two height temps
/// are never raised, so DrawHeight keeps its value.
/// </summary>
public void CalculateWidthAndHeight( Region CurrentRegion ) {
	int HorizontalWidth = 0;
	int VerticalWidth = 0;
	int HorizontalTempHeight = 0;
	int VerticalTempHeight = 0;
	ExtraDrawWidthFromChildren = 0;

	DungeonMetadata child = null;
	for ( int i = 0; i < CurrentRegion.GetInteriorData().DungeonMetadatas.Count; i++ ) {
		child = CurrentRegion.GetInteriorData().DungeonMetadatas[i];
		if ( child.ParentDungeonID != this.DungeonID ) continue;
		if ( child.IsInterior ) {
			if ( IsGroundLevel ) {
				// Interior children of a ground-level dungeon sit side by side with a 2-unit gap:
				// two children of width 15 give 15 + 2 + 15 = 32, widening this dungeon to 32.
				if ( HorizontalWidth > 0 )
					HorizontalWidth += 2;
				HorizontalWidth += child.DrawWidth + child.ExtraDrawWidthFromChildren;
			} else {
				// Interior children of other dungeons are placed off to the right instead, so they
				// add to the extra width (2 + width + their own extra) rather than to DrawWidth.
				ExtraDrawWidthFromChildren += ( 2 + child.DrawWidth + child.ExtraDrawWidthFromChildren );
			}
		} else if ( child.IsUnderground ) {
			// Underground children are laid out in a row below with the same 2-unit gaps, and that
			// row can widen this dungeon too.
			if ( VerticalWidth > 0 )
				VerticalWidth += 2;
			VerticalWidth += child.DrawWidth + child.ExtraDrawWidthFromChildren;
		}
	}
	if ( HorizontalWidth > DrawWidth )
		DrawWidth = HorizontalWidth;
	if ( VerticalWidth > DrawWidth )
		DrawWidth = VerticalWidth;
	if ( HorizontalTempHeight > DrawHeight )
		DrawHeight = HorizontalTempHeight;
	if ( VerticalTempHeight > DrawHeight )
		DrawHeight = VerticalTempHeight;
}

/// <summary>
/// Places this dungeon, then recursively places its direct children, so one call on a top-level
/// dungeon places its whole subtree. The region's bounds only expand, so they hold whatever they
/// held before plus the extents visited here.
/// </summary>
public void CalculatePositionRelativeToParent( Region CurrentRegion, int ParentXAndOffset, int ParentYAndOffset ) {
	DrawX = ParentXAndOffset;
	DrawY = ParentYAndOffset;

	if ( CurrentRegion.MinX > DrawX ) CurrentRegion.MinX = DrawX;
	if ( CurrentRegion.MinY > DrawY ) CurrentRegion.MinY = DrawY;
	if ( CurrentRegion.MaxX < DrawX + DrawWidth ) CurrentRegion.MaxX = DrawX + DrawWidth;
	if ( CurrentRegion.MaxY < DrawY + DrawHeight ) CurrentRegion.MaxY = DrawY + DrawHeight;
	
	DungeonMetadata child = null;
	int IncrementToApplyToWestChildren = 0;
	int IncrementToApplyToSouthChildren = 0;
	// The side run is an offset that starts 2 units past this area's right edge. The call below
	// adds it to DrawX.
	int RunningSideCountForFlippingPlacementSideways = this.DrawWidth + 2;
	RegionInteriorData d = CurrentRegion.GetInteriorData();
	for ( int i = 0; i < d.DungeonMetadatas.Count; i++ ) {
		child = d.DungeonMetadatas[i];
		if ( child.ParentDungeonID != this.DungeonID ) continue;
		if ( child.IsInterior ) {
			if ( IsGroundLevel ) {
				// Interior children of a ground-level dungeon go above it, offset by this
				// dungeon's height plus 2, and run rightward in steps of child width + 2.
				child.CalculatePositionRelativeToParent( CurrentRegion, this.DrawX + IncrementToApplyToWestChildren, this.DrawY - this.DrawHeight - 2 );
				IncrementToApplyToWestChildren += child.DrawWidth + 2;
			} else {
				child.CalculatePositionRelativeToParent( CurrentRegion, this.DrawX + RunningSideCountForFlippingPlacementSideways, this.DrawY );
				RunningSideCountForFlippingPlacementSideways += ( child.DrawWidth + 2 );
			}
		} else if ( child.IsUnderground ) {
			// Underground children go below; their vertical offset uses the child's own height
			// plus 2, and they run rightward like the children above.
			child.CalculatePositionRelativeToParent( CurrentRegion, this.DrawX + IncrementToApplyToSouthChildren, this.DrawY + child.DrawHeight + 2 );
			IncrementToApplyToSouthChildren += child.DrawWidth + 2;
		}
	}
}

/// <summary>
/// The 2 matches the two AddVector calls in AddVectorsForDrawingAtScreenCoordinates; hidden
/// dungeons add none.
/// </summary>
public int GetNumberOfVectorsNeededForDrawing() {
	if ( this.ShouldBeDrawn )
		return 2;
	return 0;
}
public void AddVectorsForDrawingAtScreenCoordinates( int X, int Y, ZenmevelVectorLineBatch VectorLineBatch ) {
	UnityEngine.Color Outer = ColorMath.Black;
	UnityEngine.Color Inner = ColorMath.White;
	// Ground level is green, or purple when tied to a mission type. Interior is red for the listed
	// boss and rescue styles, otherwise light blue. Underground is brown, and the black-and-white
	// defaults remain for anything else.
	if ( IsGroundLevel ) {
		if ( this.ParentMissionTypeID < 0 ) {
			Outer = ColorMath.MapDarkGreenOuter;
			Inner = ColorMath.MapDarkGreenInner;
		} else {
			Outer = ColorMath.MapPurpleOuter;
			Inner = ColorMath.MapPurpleInner;
		}
	} else if ( IsInterior ) {
		switch( this.Style ) {
			case DungeonGenerationStyle.InteriorBossTower:
			case DungeonGenerationStyle.InteriorEvilLieutenantMazeWithMultipleWings:
			case DungeonGenerationStyle.InteriorEvilOverlordMazeWithMultipleWings:
			case DungeonGenerationStyle.InteriorNPCRescueMission:
			case DungeonGenerationStyle.UndergroundNPCRescueMission:
				Outer = ColorMath.MapRedOuter;
				Inner = ColorMath.MapRedInner;
				break; //boss area
			default:
				Outer = ColorMath.MapLightBlueOuter;
				Inner = ColorMath.MapLightBlueInner;
				break;
		}
	} else if ( IsUnderground ) {
		Outer = ColorMath.MapBrownOuter;
		Inner = ColorMath.MapBrownInner;
	}

	// Each area is drawn as one horizontal vector through its vertical middle: height 15 gives
	// midpoint 7. The outer vector reaches one unit further on each side and is given 8 instead of
	// 7. It is added first, and the inner one follows over it.
	int Midpoint = DrawHeight >> 1;
	
	VectorLineBatch.AddVector( X - 1, Y + Midpoint, X + DrawWidth + 1, Y + Midpoint, Midpoint + 1, Outer,
		DrawIn.ScreenUnits);
	VectorLineBatch.AddVector( X, Y + Midpoint, X + DrawWidth, Y + Midpoint, Midpoint, Inner,
		DrawIn.ScreenUnits);
}
/// <summary>
/// True when any node already has that chunk ID; nodes with negative IDs match only a negative
/// query.
/// </summary>
bool GetContainsChunkID( int ChunkID ) {
	for( int i = 0; i < DungeonNodeList.Count; i++ )
		if ( DungeonNodeList[i].ChunkID == ChunkID )
			return true;
	return false;
}
/// <summary>
/// Writes a heading for the dungeon kind, adding the containing entity's name for interiors, then a
/// description line. After that it lists other players whose saved position is a chunk of this
/// dungeon in the local player's current region.
/// </summary>
public void WriteStatisticsToBuffer( ZenmevelCharacterBuffer Buffer ) {
	GameEntityTypeData Data;
	if ( IsGroundLevel ) {
		Buffer.Add( ColorMath.YellowString ).Add( Language.Current.GetValue( "DungeonType_GroundLevel" ) ).Add( "\n" );
	} else if ( IsInterior ) {
		Buffer.Add( ColorMath.YellowString ).Add( Language.Current.GetValue( "DungeonType_Interior" ) );
		if ( BaseContainingEntityType != GameEntityType.None ) {
			Data = GameEntityTypeData.Lookup[ (int)this.BaseContainingEntityType ];
			Buffer.Add( " - " ).Add( Data.Name );
		}
		Buffer.Add( "\n" );
	} else if ( IsUnderground ) {
		Buffer.Add( ColorMath.YellowString ).Add( Language.Current.GetValue( "DungeonType_Underground" ) ).Add( "\n" );
	} else {
		Buffer.Add( ColorMath.YellowString ).Add( "Unknown type" ).Add( "\n" );
	}
	Buffer.Add( ColorMath.WhiteString ).Add( Language.Current.GetValue( "Dungeon_Description" ) ).Add( "\n" );

	bool AppendedSomething = false;

	if( Game.Instance.LocalPlayerAccount != null &&
		Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk != null &&
		Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk.Region != null ) {
		
		PlayerAccount account;
		DungeonNode node;
		for( int i = 0; i < World.Instance.AllPlayerAccounts.Count; i++ ) {
			account = World.Instance.AllPlayerAccounts[i];
			if ( account == Game.Instance.LocalPlayerAccount ) continue;
			if ( account.CurrentlyControlledEntity == null ) continue;
			// Cheap saved-ID checks run before the region comparison and the activity flag.
			if ( account.SavedRegionID < 0 ) continue; //don't bother actually checking them, saving our login speed

			if ( account.SavedChunkID < 0 ) continue;
			if ( account.SavedRegionID != Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk.Region.RegionPrimaryKeyID ) continue;
			if ( !account.ServerSaysThisPlayerAccountIsActiveNonSim ) continue;
			for( int j = 0; j < DungeonNodeList.Count; j++ ) {
				node = DungeonNodeList[j];
				if ( account.SavedChunkID == node.ChunkID ) {
					// The header line is written only once, before the first matching player. The
					// break after each name keeps a player from being listed twice.
					if ( ! AppendedSomething ) {
						AppendedSomething = true;
						Buffer.Add( ColorMath.WhiteString ).Add( Language.Current.GetValue( "OtherPlayersCurrentlyHere" ) ).Add( "\n" );
					}
					Buffer.Add( ColorMath.WhiteString ).Add( account.GetNameForShowingToOtherPlayers() ).Add( "\n" );
					break;
				}
			}
		}
	}
}
/// <summary>
/// Renames matching node types in place and leaves every other node field unchanged.
/// </summary>
public void ConvertAllNodesOfTypeToType( DungeonNodeType Type1, DungeonNodeType Type2 ) {
	DungeonNode Current;
	for ( int i = 0; i < DungeonNodeList.Count; i++ ) {
		Current = DungeonNodeList[i];
		if ( Current.NodeType == Type1 )
			Current.NodeType = Type2;
	}
}

public void CopyDataFrom( DungeonMetadata Other ) {
	// Only merges data for the same dungeon ID; any other source is ignored without error.
	if ( this.DungeonID != Other.DungeonID ) return;

	this.BaseContainingEntityType = Other.BaseContainingEntityType;
	this.ContainingGameEntityID = Other.ContainingGameEntityID;
	this.DungeonDepth = Other.DungeonDepth;
	
	DungeonNode myNode, otherNode;
	for ( int i = 0; i < Other.DungeonNodeList.Count; i++ ) {
		otherNode = Other.DungeonNodeList[i];
		// Nodes are matched by NodeID. A new node is added as Other's instance itself, so both
		// dungeons then share that object. Nodes only this dungeon has are kept, and draw
		// positions and CreationData are left untouched.
		myNode = this.FindNodeByID( otherNode.NodeID );
		if ( myNode == null )
			this.DungeonNodeList.Add( otherNode );
		else
			myNode.CopyDataFrom( otherNode );
	}

	this.ExtraDrawWidthFromChildren = Other.ExtraDrawWidthFromChildren;
	this.MapRandomSeed = Other.MapRandomSeed;
	this.ParentDirection = Other.ParentDirection;
	this.ParentDungeonID = Other.ParentDungeonID;
	this.ParentMissionID = Other.ParentMissionID;
	this.ParentMissionTypeID = Other.ParentMissionTypeID;
	this.Style = Other.Style;
	this.TilesetFilename = Other.TilesetFilename;
}

 /// <summary>
 /// The field order here must match DeserializeFrom exactly. The node count is written before the
 /// nodes so the reader knows how many to read, and each node follows a delimiter.
 /// </summary>
 public void SerializeTo( ZenmevelSerializationBuffer Buffer ) {
	 Buffer.Add( this.DungeonID );
	 Buffer.AddDelimiterAnd( this.ParentDungeonID );
	 Buffer.AddDelimiterAnd( (int)this.Style );
	 Buffer.AddDelimiterAnd( (int)this.ParentDirection );
	 Buffer.AddDelimiterAnd( this.MapRandomSeed );
	 Buffer.AddDelimiterAnd( this.ContainingGameEntityID );
	 Buffer.AddDelimiterAnd( (int)this.BaseContainingEntityType );
	 Buffer.AddDelimiterAnd( this.TilesetFilename );
	 Buffer.AddDelimiterAnd( DungeonDepth );
	 Buffer.AddDelimiterAnd( ParentMissionID );
	 Buffer.AddDelimiterAnd( ParentMissionTypeID );
	 Buffer.AddDelimiterAnd( this.DungeonNodeList.Count );
	 
	 for ( int i = 0; i < this.DungeonNodeList.Count; i++ ) {
		 Buffer.AddDelimiter();
		 this.DungeonNodeList[i].SerializeTo( Buffer );
	 }
 }
 
 public static DungeonMetadata DeserializeFrom( ZenmevelDeserializationBuffer InputBuffer, bool IsFromNetwork, int FromRegionSerializationVersion ) {
	 DungeonMetadata Toret = new DungeonMetadata();
	 Toret.DungeonID = InputBuffer.ReadInt32();
	 Toret.ParentDungeonID = InputBuffer.ReadInt32();
	 Toret.Style = (DungeonGenerationStyle)InputBuffer.ReadInt32();
	 Toret.ParentDirection = (FourDirection)InputBuffer.ReadInt32();
	 Toret.MapRandomSeed = InputBuffer.ReadInt32();
	 Toret.ContainingGameEntityID = InputBuffer.ReadInt64();
	 Toret.BaseContainingEntityType = (GameEntityType)InputBuffer.ReadInt32();
	 Toret.TilesetFilename = InputBuffer.ReadString();
	 // Older region data lacks these fields, so they keep their defaults: depth 0 and both mission
	 // IDs -1. A literal like 024 is plain decimal 24 in C#.
	 if ( FromRegionSerializationVersion >= 024 )
		 Toret.DungeonDepth = InputBuffer.ReadInt32();
	 if ( FromRegionSerializationVersion >= 039 )
		 Toret.ParentMissionID = InputBuffer.ReadInt32();
	 if ( FromRegionSerializationVersion >= 048 )
		 Toret.ParentMissionTypeID = InputBuffer.ReadInt32();
	 int NodeCount = InputBuffer.ReadInt32();
	 DungeonNode node;
	 for ( int i = 0; i < NodeCount; i++ ) {
		 node = DungeonNode.DeserializeFrom( InputBuffer, IsFromNetwork, FromRegionSerializationVersion );
		 // Nodes of mission dungeons, detected by either mission field, come back without warp
		 // gates, in line with AddWarpGateFlags skipping them.
		 if ( Toret.ParentMissionTypeID > 0 || Toret.ParentMissionID >= 0 )
			 node.HasWarpGate = false;
		 Toret.DungeonNodeList.Add( node );
	 }
	 return Toret;
 }
 /// <summary>
 /// Each node must be processed before cleanup, since the cleanup walks the side links the nodes
 /// hold.
 /// </summary>
 public void ProcessAfterDeserializationLogic( Region ParentRegion ) {
	 for( int i = 0; i < this.DungeonNodeList.Count; i++ )
		 this.DungeonNodeList[i].ProcessAfterDeserializationLogic( this, ParentRegion );
	 this.CleanupAfterCreationOrDeserialization();
 }
 /// <summary>
 /// For each destroyed node, removes it from both side-link lists of every node it links to or
 /// from, and empties its own lists. Afterwards no surviving node refers to it through side links.
 /// A null node list is skipped.
 /// </summary>
 public void CleanupAfterCreationOrDeserialization() {
	 if ( this.DungeonNodeList != null ) {
		 //cleanup after bad state things that happened due to a bug two releases ago... CAN be removed later, but just leaving in beta seems logical
		 DungeonNode Current, CurrentFrom;
		 for ( int i = 0; i < DungeonNodeList.Count; i++ ) {
			 Current = DungeonNodeList[i];
			 if ( Current.HasBeenDestroyed ) {
				 if ( Current.SideLinksFrom != null ) {
					 // Iterating backwards keeps the remaining indices valid while the list
					 // shrinks by one entry per pass.
					 for ( int j = Current.SideLinksFrom.Count - 1; j >= 0; j-- ) {
						 CurrentFrom = Current.SideLinksFrom[j];
						 if ( CurrentFrom.SideLinksTo != null && CurrentFrom.SideLinksTo.Contains( Current ) )
							 CurrentFrom.SideLinksTo.Remove( Current );
						 if ( CurrentFrom.SideLinksFrom != null && CurrentFrom.SideLinksFrom.Contains( Current ) )
							 CurrentFrom.SideLinksFrom.Remove( Current );
						 Current.SideLinksFrom.Remove( CurrentFrom );
					 }
				 }
				 if ( Current.SideLinksTo != null ) {
					 for ( int j = Current.SideLinksTo.Count - 1; j >= 0; j-- ) {
						 CurrentFrom = Current.SideLinksTo[j];
						 if ( CurrentFrom.SideLinksFrom != null && CurrentFrom.SideLinksFrom.Contains( Current ) )
							 CurrentFrom.SideLinksFrom.Remove( Current );
						 if ( CurrentFrom.SideLinksTo != null && CurrentFrom.SideLinksTo.Contains( Current ) )
							 CurrentFrom.SideLinksTo.Remove( Current );
						 Current.SideLinksTo.Remove( CurrentFrom );
					 }
				 }
			 }
		 }
	 }
 }
}
