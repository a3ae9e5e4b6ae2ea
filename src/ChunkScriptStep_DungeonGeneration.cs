/*
 * Builds one dungeon's node graph from a generation style: Execute makes a fresh DungeonMetadata
 * with a new key and random seed, then sends the style to the ground-level, underground or
 * interior builder, and finally adds warp gate flags to every node. The ground-level and
 * underground builders queue node types in workingNodeTypes, swap special types onto random plain
 * slots with PlaceOnRandomPlainNode, and usually hand the list to AddWorkingNodeTypesAsChain,
 * which links it and empties it. The interior builder adds chunks and links them to their hallways
 * and floor entrances directly. Static helpers map styles to node types, with
 * DungeonNodeType.Length meaning none.
 */
using System.Collections.Generic;

/// <summary>
/// Lays out the nodes (chunks) of one dungeon for a generation style: the ground level of a region,
/// an underground dungeon, or the interior of a building, mission areas included. Set the public
/// fields, call Execute, and take CurrentDungeon. Node 0 is the exit back to the world map or to
/// the parent dungeon; every other node hangs off the one before it or off a hallway. Nodes get
/// their warp gates here; mission dungeons have theirs taken off again by their creator.
/// </summary>
public class ChunkScriptStep_DungeonGeneration
{
	/// <summary>
	/// Replaced by a default instance in Execute when null; of the builders, only the interior one
	/// reads it.
	/// </summary>
	public DungeonGenerationData GenData = null;
	public bool RegionHasSettlement = false;
	public bool RegionHasOverlordKeep = false;
	public bool RegionHasEvilOutpost = false;
	/// <summary>
	/// A floor, not an exact count: the builders raise it until every special node has a slot of
	/// its own.
	/// </summary>
	public int BaseNumberOfChunksToSeed = 1;
	public int BaseNumberOfSubDungeons = 0;
	/// <summary>
	/// Replaced on every Execute, so callers must read it before the next call.
	/// </summary>
	public DungeonMetadata CurrentDungeon = null;

	/// <summary>
	/// The CreationData of CurrentDungeon, cached so the builders add and link chunks to it.
	/// </summary>
	private DungeonMetadata.DungeonMetadataCreationData creation;
	/// <summary>
	/// Reused across Execute calls, so every builder path must leave it empty, either through
	/// AddWorkingNodeTypesAsChain or by clearing it itself.
	/// </summary>
	private readonly List<DungeonNodeType> workingNodeTypes = new List<DungeonNodeType>();

	public void Execute( DungeonGenerationStyle Style )
	{
		if ( this.GenData == null )
			this.GenData = new DungeonGenerationData();
		// Next(0, int.MaxValue) keeps the seed non-negative.
		this.CurrentDungeon = new DungeonMetadata( World.Instance.GetNextDungeonPrimaryKeyID(), Style, Configuration.PermanentRandom.Next( 0, int.MaxValue ), true );
		this.creation = this.CurrentDungeon.CreationData;

		string styleName = Style.ToString();
		// A style counts as ground level if the metadata check or either name test matches; only
		// otherwise is the underground check asked, and every remaining style is built as an
		// interior.
		if ( DungeonMetadata.GetIsGroundLevelDungeonNode( Style ) || styleName.Contains( "GroundLevel" ) || styleName.StartsWith( "Tiling" ) )
			BuildGroundLevel( Style, styleName );
		else if ( DungeonMetadata.GetIsUndergroundDungeonNode( Style ) )
			BuildUnderground( Style );
		else
			BuildInterior( Style );
		// Runs after the builder has returned, so every node it added gets its flags.
		this.CurrentDungeon.AddWarpGateFlags();
	}

	/// <summary>
	/// Adds the types in workingNodeTypes as a chain, each node the child of the one before.
	/// </summary>
	private void AddWorkingNodeTypesAsChain()
	{
		// One more than the node count, e.g. the seven tutorial nodes give 8; the list must hold
		// at least one type, or the index below throws.
		this.creation.MaxDepthPerFloor = this.workingNodeTypes.Count + 1;
		this.creation.AddHubChunk( this.workingNodeTypes[0] );
		for ( int i = 1; i < this.workingNodeTypes.Count; i++ )
			this.creation.AddAndLinkToLastHubChunk( this.workingNodeTypes[i], true );
		this.workingNodeTypes.Clear();
	}

	/// <summary>
	/// Puts the type on a random node after the first that is still a plain one, if any.
	/// </summary>
	private void PlaceOnRandomPlainNode( DungeonNodeType Type, DungeonNodeType PlainType )
	{
		// Picks a start slot in 1..Count-1; with a single node, Next(1, 2) still returns 1 instead
		// of asking for an empty range.
		int start = Configuration.PermanentRandom.Next( 1, this.workingNodeTypes.Count > 1 ? this.workingNodeTypes.Count : 2 );
		// With a single node, Count - 1 is 0, so the loop never runs and nothing is placed or
		// divided by zero.
		for ( int i = 0; i < this.workingNodeTypes.Count - 1; i++ )
		{
			// Walks slots 1..Count-1 once each, wrapping from the start, so node 0 is never
			// chosen; with Count 5 and start 3, the order is 3, 4, 1, 2.
			int index = 1 + ( start - 1 + i ) % ( this.workingNodeTypes.Count - 1 );
			// Slots already holding a special are skipped; if no plain slot is left, the type is
			// silently not placed.
			if ( this.workingNodeTypes[index] != PlainType )
				continue;
			this.workingNodeTypes[index] = Type;
			return;
		}
	}

	private void BuildGroundLevel( DungeonGenerationStyle Style, string StyleName )
	{
		DungeonNodeType missionNode = GetGroundLevelMissionNodeType( Style );
		// Mission ground levels start from the left, as their styles say.
		this.CurrentDungeon.ParentDirection = StyleName.Contains( "FromLeft" ) || missionNode != DungeonNodeType.Length ? FourDirection.West : FourDirection.East;
		if ( missionNode != DungeonNodeType.Length )
		{
			// The staging area becomes node 0, the exit, and the mission node is chained after it.
			this.workingNodeTypes.Add( DungeonNodeType.GroundLevelMissionStagingArea );
			this.workingNodeTypes.Add( missionNode );
		}
		else if ( Style == DungeonGenerationStyle.OriginRegionGroundLevelFromRight || StyleName.Contains( "Tutorial" ) )
		{
			this.workingNodeTypes.Add( DungeonNodeType.GroundLevelTutorial1 );
			this.workingNodeTypes.Add( DungeonNodeType.GroundLevelTutorial2 );
			this.workingNodeTypes.Add( DungeonNodeType.GroundLevelTutorial3 );
			this.workingNodeTypes.Add( DungeonNodeType.GroundLevelTutorial4 );
			this.workingNodeTypes.Add( DungeonNodeType.GroundLevelTutorial5 );
			this.workingNodeTypes.Add( DungeonNodeType.GroundLevelTutorial6 );
			this.workingNodeTypes.Add( DungeonNodeType.GroundLevelTutorial7 );
		}
		else
		{
			// Each special needs its own slot after node 0: an overlord keep, an evil outpost and
			// two sub-dungeons make 4, so a seed of 3 is raised to a count of 5.
			int specials = ( this.RegionHasOverlordKeep ? 1 : 0 ) + ( this.RegionHasEvilOutpost ? 1 : 0 ) + this.BaseNumberOfSubDungeons;
			int count = this.BaseNumberOfChunksToSeed;
			if ( count < specials + 1 )
				count = specials + 1;
			DungeonNodeType plain = Style == DungeonGenerationStyle.TestGroundLevel ? DungeonNodeType.GroundLevelTest : DungeonNodeType.GroundLevelNormal;
			for ( int i = 0; i < count; i++ )
				this.workingNodeTypes.Add( plain );
			// Node 0 is never picked by PlaceOnRandomPlainNode, so the settlement can't be
			// overwritten by a special.
			if ( this.RegionHasSettlement )
				this.workingNodeTypes[0] = DungeonNodeType.GroundLevelSettlement;
			if ( this.RegionHasOverlordKeep )
				PlaceOnRandomPlainNode( DungeonNodeType.GroundLevelOverlordKeep, plain );
			if ( this.RegionHasEvilOutpost )
				PlaceOnRandomPlainNode( DungeonNodeType.GroundLevelEvilOutpost, plain );
			for ( int i = 0; i < this.BaseNumberOfSubDungeons; i++ )
				PlaceOnRandomPlainNode( DungeonNodeType.GroundLevelLinkToSubDungeon, plain );
			// The outdoor boss is placed last and only takes a leftover plain slot: in the count-5
			// example above, slots 1 to 4 all hold specials, so no boss is placed.
			if ( count >= 3 )
				PlaceOnRandomPlainNode( DungeonNodeType.GroundLevelOutdoorBoss, plain );
		}
		AddWorkingNodeTypesAsChain();
	}

	/// <summary>
	/// The node where a ground-level mission takes place, or Length for styles that are no mission.
	/// </summary>
	private static DungeonNodeType GetGroundLevelMissionNodeType( DungeonGenerationStyle Style )
	{
		switch ( Style )
		{
			case DungeonGenerationStyle.BossTowerMission_GroundLevel: return DungeonNodeType.GroundLevelBossTower;
			case DungeonGenerationStyle.MutualBaseAttackBattlegroundMission_GroundLevel: return DungeonNodeType.GroundLevelMutualBaseAttackBattleground;
			case DungeonGenerationStyle.BuildWindShelterMission_GroundLevel: return DungeonNodeType.GroundLevelPotentialWindshelter;
			case DungeonGenerationStyle.SupplyDepotMeteorStormMission_GroundLevel: return DungeonNodeType.GroundLevelSupplyDepotMeteorStormArea;
			case DungeonGenerationStyle.JourneyToPerfection_GroundLevel: return DungeonNodeType.GroundLevelJourneyToPerfection;
			case DungeonGenerationStyle.ScoutEscape_GroundLevel: return DungeonNodeType.GroundLevelScoutEscape;
			case DungeonGenerationStyle.DraconiteDunk_GroundLevel: return DungeonNodeType.GroundLevelDraconiteDunk;
			default: return DungeonNodeType.Length;
		}
	}

	private void BuildUnderground( DungeonGenerationStyle Style )
	{
		// Below its parent, where the region map draws undergrounds.
		this.CurrentDungeon.ParentDirection = FourDirection.North;
		// Length means the style is no mission.
		DungeonNodeType missionNode = DungeonNodeType.Length;
		switch ( Style )
		{
			case DungeonGenerationStyle.UndergroundTutorialA:
				this.workingNodeTypes.Add( DungeonNodeType.UndergroundTutorial1 );
				this.workingNodeTypes.Add( DungeonNodeType.UndergroundTutorial2 );
				this.workingNodeTypes.Add( DungeonNodeType.UndergroundTutorial3 );
				this.workingNodeTypes.Add( DungeonNodeType.UndergroundTutorial4 );
				this.workingNodeTypes.Add( DungeonNodeType.UndergroundTutorial5 );
				this.workingNodeTypes.Add( DungeonNodeType.UndergroundTutorial6 );
				this.workingNodeTypes.Add( DungeonNodeType.UndergroundTutorial7 );
				// Tutorials are a fixed chain of seven nodes.
				AddWorkingNodeTypesAsChain();
				return;
			case DungeonGenerationStyle.UndergroundStealthAssassinationMission: missionNode = DungeonNodeType.UndergroundStealthBoss; break;
			case DungeonGenerationStyle.UndergroundNPCRescueMission: missionNode = DungeonNodeType.UndergroundNPCRescueMission; break;
			case DungeonGenerationStyle.UndergroundBossGangMission: missionNode = DungeonNodeType.UndergroundBossGangChamber; break;
			case DungeonGenerationStyle.UndergroundLavaEscapeMission: missionNode = DungeonNodeType.UndergroundLavaEscapeChamber; break;
			case DungeonGenerationStyle.UndergroundUmbraVortexMission: missionNode = DungeonNodeType.UndergroundUmbraVortexChamber; break;
			case DungeonGenerationStyle.UndergroundFixTheAnachronismsMission: missionNode = DungeonNodeType.UndergroundFixTheAnachronismsChamber; break;
			case DungeonGenerationStyle.UndergroundJourneyToPerfection: missionNode = DungeonNodeType.UndergroundJourneyToPerfection; break;
			case DungeonGenerationStyle.UndergroundScoutEscape: missionNode = DungeonNodeType.UndergroundScoutEscape; break;
			case DungeonGenerationStyle.UndergroundDraconiteDunk: missionNode = DungeonNodeType.UndergroundDraconiteDunk; break;
		}
		// The staging area becomes node 0 and the mission chamber is its only child.
		if ( missionNode != DungeonNodeType.Length )
		{
			this.workingNodeTypes.Add( DungeonNodeType.UndergroundMissionStagingArea );
			this.workingNodeTypes.Add( missionNode );
			AddWorkingNodeTypesAsChain();
			return;
		}

		// The minimum reserves node 0, the boss and one slot per sub-dungeon: two sub-dungeons
		// with a seed of 3 give 4 nodes, e.g. normal, link, link, boss.
		int count = this.BaseNumberOfChunksToSeed;
		if ( count < this.BaseNumberOfSubDungeons + 2 )
			count = this.BaseNumberOfSubDungeons + 2;
		for ( int i = 0; i < count; i++ )
			this.workingNodeTypes.Add( DungeonNodeType.UndergroundNormal );
		// The boss is always the last type queued; being no longer plain, its slot is skipped by
		// the placements below.
		this.workingNodeTypes[count - 1] = DungeonNodeType.UndergroundBoss;
		for ( int i = 0; i < this.BaseNumberOfSubDungeons; i++ )
			PlaceOnRandomPlainNode( DungeonNodeType.UndergroundLinkToSubDungeon, DungeonNodeType.UndergroundNormal );
		// Linear styles, and layouts too small to branch, are built as a plain chain instead.
		if ( Style == DungeonGenerationStyle.UndergroundMostlyLinear || count < 4 )
		{
			AddWorkingNodeTypesAsChain();
			return;
		}
		// Heavy branching: every node after the first hangs off a random earlier one.
		this.creation.MaxDepthPerFloor = count + 1;
		// Holds every node added so far, so each new node can pick a parent among them.
		List<DungeonNode> added = new List<DungeonNode>();
		added.Add( this.creation.AddHubChunk( this.workingNodeTypes[0] ) );
		for ( int i = 1; i < count; i++ )
		{
			DungeonNode node = this.creation.AddChunk( this.workingNodeTypes[i] );
			// The parent is drawn from all earlier nodes, so the result is a tree rooted at node
			// 0, and the boss may sit at any depth.
			this.creation.LinkChunks( node, added[ Configuration.PermanentRandom.Next( 0, added.Count ) ] );
			added.Add( node );
		}
		// This path bypasses AddWorkingNodeTypesAsChain, so it must empty the list itself.
		this.workingNodeTypes.Clear();
	}

	private void BuildInterior( DungeonGenerationStyle Style )
	{
		// Above its parent, where the region map draws interiors.
		this.CurrentDungeon.ParentDirection = FourDirection.South;
		this.creation.MaxDepthPerFloor = 1000;
		switch ( Style )
		{
			// A warp gate interior is a single hub chunk and returns before GenData is read or a
			// stash is marked.
			case DungeonGenerationStyle.WarpGateInterior:
				this.creation.AddHubChunk( DungeonNodeType.InteriorWarpGate );
				return;
			case DungeonGenerationStyle.IceAgeBridgeHouseTutorialA:
				// Every tutorial room links straight to the atrium, not to each other.
				DungeonNode atrium = this.creation.AddHubChunk( DungeonNodeType.InteriorAtriumTutorialBuildingA );
				AddRooms( atrium, DungeonNodeType.InteriorLivingRoom1TutorialBuildingA, DungeonNodeType.InteriorLivingRoom2TutorialBuildingA, DungeonNodeType.InteriorLivingRoom3TutorialBuildingA,
					DungeonNodeType.InteriorBedroom1TutorialBuildingA, DungeonNodeType.InteriorBedroom2TutorialBuildingA, DungeonNodeType.InteriorBedroom3TutorialBuildingA,
					DungeonNodeType.InteriorBedroom4TutorialBuildingA, DungeonNodeType.InteriorBedroom5TutorialBuildingA, DungeonNodeType.InteriorBedroom6TutorialBuildingA );
				return;
		}

		DungeonNodeType missionRoom = GetInteriorMissionRoomType( Style );
		if ( missionRoom != DungeonNodeType.Length )
		{
			// Mission interiors are just a staging hub with the mission room as its only child.
			DungeonNode staging = this.creation.AddHubChunk( DungeonNodeType.InteriorMissionStagingArea );
			AddRooms( staging, missionRoom );
			return;
		}

		DungeonNodeType[] roomTypes = GetInteriorRoomTypes( Style );
		// Zero or negative floor counts fall back to one floor.
		int floors = this.GenData.InteriorFloors > 0 ? this.GenData.InteriorFloors : 1;
		DungeonNode floorEntrance = this.creation.AddHubChunk( DungeonNodeType.InteriorAtrium );
		// RollInRange never returns less than 1, so every floor gets a hallway, and by the time
		// lastHallway is read again it always holds a hallway.
		DungeonNode lastHallway = floorEntrance;
		for ( int floor = 0; floor < floors; floor++ )
		{
			// Set before the floor's chunks are added, so they are assigned to this floor.
			this.creation.CurrentlyAddingToFloor = floor;
			if ( floor > 0 )
			{
				// Each upper floor is entered by a stairwell hung off the previous floor's last
				// hallway; with two floors, floor 1's stairwell links to floor 0's final hallway.
				floorEntrance = this.creation.AddChunk( DungeonNodeType.InteriorStairwellUp );
				this.creation.LinkChunks( floorEntrance, lastHallway );
			}
			// An unset range gives one hallway per floor; later, an unset room range gives two
			// rooms per hallway.
			int halls = RollInRange( this.GenData.MinInteriorHallsPerFloor, this.GenData.MaxInteriorHallsPerFloor, 1 );
			for ( int hall = 0; hall < halls; hall++ )
			{
				lastHallway = this.creation.AddChunk( DungeonNodeType.InteriorHallway );
				this.creation.LinkChunks( lastHallway, floorEntrance );
				int rooms = RollInRange( this.GenData.MinInteriorRoomsPerHall, this.GenData.MaxInteriorRoomsPerHall, 2 );
				for ( int room = 0; room < rooms; room++ )
					AddRooms( lastHallway, roomTypes[ Configuration.PermanentRandom.Next( 0, roomTypes.Length ) ] );
			}
		}
		// The stash room is the one farthest in: the last room of the top floor's last hallway.
		this.CurrentDungeon.DungeonNodeList[ this.CurrentDungeon.DungeonNodeList.Count - 1 ].HasStash = true;

		// The boss room is added after the stash is marked, so it never takes the stash, and it
		// hangs off the top floor's last hallway.
		DungeonNodeType boss = GetInteriorBossType( Style );
		if ( boss != DungeonNodeType.Length )
			AddRooms( lastHallway, boss );
	}

	/// <summary>
	/// Each type becomes a new chunk linked directly to Parent; sibling rooms are not linked to
	/// each other.
	/// </summary>
	private void AddRooms( DungeonNode Parent, params DungeonNodeType[] Types )
	{
		for ( int i = 0; i < Types.Length; i++ )
		{
			DungeonNode room = this.creation.AddChunk( Types[i] );
			this.creation.LinkChunks( room, Parent );
		}
	}

	/// <summary>
	/// A roll between Min and Max inclusive; -1 (not set) in either falls back to Default.
	/// </summary>
	private static int RollInRange( int Min, int Max, int Default )
	{
		// A negative bound in either position means the range is unset, and the caller's default
		// is used without rolling.
		if ( Min < 0 || Max < 0 )
			return Default;
		// A reversed range collapses to Min: Min 3 with Max 1 always gives 3.
		if ( Max < Min )
			Max = Min;
		int result = Configuration.PermanentRandom.NextInclus( Min, Max );
		// Results below 1 are raised to 1, so Min 0 with Max 2 yields 1 for rolls of 0 and 1,
		// making 1 twice as likely as 2.
		return result < 1 ? 1 : result;
	}

	/// <summary>
	/// Styles that are not interior missions return Length, and the caller goes on to the standard
	/// floors-and-hallways layout.
	/// </summary>
	private static DungeonNodeType GetInteriorMissionRoomType( DungeonGenerationStyle Style )
	{
		switch ( Style )
		{
			case DungeonGenerationStyle.InteriorNPCRescueMission: return DungeonNodeType.InteriorNPCRescueMission;
			case DungeonGenerationStyle.InteriorStealthAssassinationMission: return DungeonNodeType.InteriorStealthBoss;
			case DungeonGenerationStyle.InteriorBossGangMission: return DungeonNodeType.InteriorBossGangRoom;
			case DungeonGenerationStyle.InteriorLavaEscapeMission: return DungeonNodeType.InteriorLavaEscapeRoom;
			case DungeonGenerationStyle.InteriorFixTheAnachronismsMission: return DungeonNodeType.InteriorFixTheAnachronismsRoom;
			case DungeonGenerationStyle.InteriorJourneyToPerfection: return DungeonNodeType.InteriorJourneyToPerfection;
			case DungeonGenerationStyle.InteriorScoutEscape: return DungeonNodeType.InteriorScoutEscape;
			case DungeonGenerationStyle.InteriorDraconiteDunk: return DungeonNodeType.InteriorDraconiteDunk;
			default: return DungeonNodeType.Length;
		}
	}

	/// <summary>
	/// Styles not listed get no boss room.
	/// </summary>
	private static DungeonNodeType GetInteriorBossType( DungeonGenerationStyle Style )
	{
		switch ( Style )
		{
			case DungeonGenerationStyle.InteriorBossTower:
			case DungeonGenerationStyle.InteriorGeneralEvilBuilding:
				return DungeonNodeType.InteriorGeneralBoss;
			case DungeonGenerationStyle.InteriorEvilLieutenantMazeWithMultipleWings:
				return DungeonNodeType.InteriorLieutenantBoss;
			case DungeonGenerationStyle.InteriorEvilOverlordMazeWithMultipleWings:
				return DungeonNodeType.InteriorOverlordBoss;
			default:
				return DungeonNodeType.Length;
		}
	}

	/// <summary>
	/// The default list also serves InteriorGeneralPublicBuilding, the style assigned by default
	/// below.
	/// </summary>
	private static DungeonNodeType[] GetInteriorRoomTypes( DungeonGenerationStyle Style )
	{
		switch ( Style )
		{
			case DungeonGenerationStyle.InteriorHome:
				return new DungeonNodeType[] { DungeonNodeType.InteriorKitchen, DungeonNodeType.InteriorLivingRoom, DungeonNodeType.InteriorBedroom, DungeonNodeType.InteriorMasterBedroom,
					DungeonNodeType.InteriorHomeBathroom, DungeonNodeType.InteriorDen, DungeonNodeType.InteriorHomeLibrary, DungeonNodeType.InteriorHomeStudy };
			case DungeonGenerationStyle.InteriorApartments:
				return new DungeonNodeType[] { DungeonNodeType.InteriorKitchen, DungeonNodeType.InteriorLivingRoom, DungeonNodeType.InteriorBedroom, DungeonNodeType.InteriorHomeHalfBathroom };
			case DungeonGenerationStyle.InteriorLargeInn:
				return new DungeonNodeType[] { DungeonNodeType.InteriorHotelRoom, DungeonNodeType.InteriorCafeteria, DungeonNodeType.InteriorVendingMachineArea };
			case DungeonGenerationStyle.InteriorOfficeBuilding:
				return new DungeonNodeType[] { DungeonNodeType.InteriorOffice, DungeonNodeType.InteriorCubicleArea, DungeonNodeType.InteriorConferenceRoom,
					DungeonNodeType.InteriorPrivateOffice, DungeonNodeType.InteriorComputerRoom, DungeonNodeType.InteriorPublicMensRoom, DungeonNodeType.InteriorPublicWomensRoom };
			case DungeonGenerationStyle.InteriorSmallSingleRoomOutbuilding:
				return new DungeonNodeType[] { DungeonNodeType.InteriorUtilityRoom };
			case DungeonGenerationStyle.InteriorBossTower:
			case DungeonGenerationStyle.InteriorGeneralEvilBuilding:
				return new DungeonNodeType[] { DungeonNodeType.InteriorGeneralEvilRoom, DungeonNodeType.InteriorGiantEvilRoom };
			case DungeonGenerationStyle.InteriorGeneralPublicMaze:
			case DungeonGenerationStyle.InteriorEvilLieutenantMazeWithMultipleWings:
			case DungeonGenerationStyle.InteriorEvilOverlordMazeWithMultipleWings:
				return new DungeonNodeType[] { DungeonNodeType.InteriorGeneralMazeRoom, DungeonNodeType.InteriorGeneralEvilRoom };
			default:
				return new DungeonNodeType[] { DungeonNodeType.InteriorGeneralPublicRoom, DungeonNodeType.InteriorLargeRoomsMiscellaneous, DungeonNodeType.InteriorPublicSingleOccupancyToilet };
		}
	}

	/// <summary>
	/// The interior layout of a building entity type: its generation style and the number of
	/// floors, hallways and rooms.
	/// </summary>
	public static DungeonGenerationData CreateDungeonGenerationDataFromGameEntityType( GameEntityType Type )
	{
		DungeonGenerationData data = new DungeonGenerationData();
		switch ( Type )
		{
			case GameEntityType.DesertHouse:
			case GameEntityType.DesertHouse2:
			case GameEntityType.DesertHut:
			case GameEntityType.DesertHut2:
			case GameEntityType.WoodHouse:
			case GameEntityType.WoodHouse2:
			case GameEntityType.WoodHouseDeep:
			case GameEntityType.WoodHouseDeep2:
			case GameEntityType.AngledHouse:
			case GameEntityType.AngledHouse2:
				data.GenerationStyle = DungeonGenerationStyle.InteriorHome;
				data.SetInteriorGenerationHallsAndFloors( 0, 1, 1, 1, 1, 2, 4 );
				break;
			case GameEntityType.IceAgeBuilding:
			case GameEntityType.IceAgeBuilding2:
			case GameEntityType.ThawingBuilding2:
			case GameEntityType.ThawingBuilding3:
				data.GenerationStyle = DungeonGenerationStyle.InteriorApartments;
				data.SetInteriorGenerationHallsAndFloors( 0, 2, 2, 1, 2, 2, 4 );
				break;
			case GameEntityType.IceAgeBuilding3:
			case GameEntityType.IceAgeBuilding4:
			case GameEntityType.IceAgeBuilding5:
			case GameEntityType.IceAgeBuilding6:
			case GameEntityType.ThawingBuilding:
			case GameEntityType.ThawingBuilding4:
				data.GenerationStyle = DungeonGenerationStyle.InteriorOfficeBuilding;
				data.SetInteriorGenerationHallsAndFloors( 0, 2, 2, 1, 2, 2, 4 );
				break;
			case GameEntityType.Pyramid:
			case GameEntityType.LavaTower:
			case GameEntityType.LavaTower2:
			case GameEntityType.LavaTower3:
				data.GenerationStyle = DungeonGenerationStyle.InteriorGeneralEvilBuilding;
				data.SetInteriorGenerationHallsAndFloors( 0, 1, 2, 1, 2, 2, 3 );
				break;
			case GameEntityType.IceAgeBridgeHouseTutorialA:
				// Tutorial and warp gate interiors set no halls or floors, since their builder
				// paths return before GenData is read.
				data.GenerationStyle = DungeonGenerationStyle.IceAgeBridgeHouseTutorialA;
				break;
			case GameEntityType.WarpGateNoWater:
			case GameEntityType.WarpGateWaterOrNon:
			case GameEntityType.WarpGateWaterOnly:
				data.GenerationStyle = DungeonGenerationStyle.WarpGateInterior;
				break;
			case GameEntityType.DesertBuilding:
			case GameEntityType.DesertBuilding2:
			case GameEntityType.DesertBuilding3:
			case GameEntityType.WindmillBase:
				data.GenerationStyle = DungeonGenerationStyle.InteriorSmallSingleRoomOutbuilding;
				data.SetInteriorGenerationHallsAndFloors( 0, 0, 1, 1, 1, 1, 1 );
				break;
			default:
				// This style is in neither the room-type nor the boss switch, so it gets the
				// default room list and no boss.
				data.GenerationStyle = DungeonGenerationStyle.InteriorGeneralPublicBuilding;
				data.SetInteriorGenerationHallsAndFloors( 0, 1, 1, 1, 2, 2, 3 );
				break;
		}
		return data;
	}
}
