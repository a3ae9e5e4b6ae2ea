/// <summary>
/// Holds a table mapping dungeon node types to interior generation styles, and prepends the steps
/// that turn a chunk script into an interior floorplan. The constructor fills the table with
/// GenericSmallishRoom, then overrides specific node types with dedicated styles; an entry assigned
/// twice keeps its last value. AddInteriorFloorplanScript counts live child nodes and works out the
/// exit and darkness flags from the node, its dungeon, the region and the mission. It then inserts
/// five steps at the front of the given script in a fixed order. It takes the style from
/// ChunkMetadata.CalculateInteriorGenerationStyle rather than from the table itself.
/// </summary>
public class InteriorGenerationData
{
  /// <summary>
  /// Indexed by the node type cast to int; an entry not overridden in the constructor stays
  /// GenericSmallishRoom.
  /// </summary>
  public InteriorGenerationStyle[] InteriorStyleTypes = null;
  public DungeonGenerationData DungeonGeneration = null;
  public string InteriorChunkScriptType = "";
  public InteriorGenerationData(DungeonGenerationData DungeonGenData, string InteriorChunkScriptType)
  {
    DungeonGeneration = DungeonGenData;
    this.InteriorChunkScriptType = InteriorChunkScriptType;

    // The table has a fixed size of 146, so every DungeonNodeType value cast to int must be below
    // 146 or the assignments below throw IndexOutOfRangeException.
    InteriorStyleTypes = new InteriorGenerationStyle[146];
    // Filling every slot first means any node type without a line below resolves to the generic
    // room rather than default(InteriorGenerationStyle).
    for (int i = 0; i < InteriorStyleTypes.Length; i++)
      InteriorStyleTypes[i] = InteriorGenerationStyle.GenericSmallishRoom;

    InteriorStyleTypes[(int)DungeonNodeType.InteriorAtrium] = InteriorGenerationStyle.LowAtrium;
    InteriorStyleTypes[(int)DungeonNodeType.InteriorHallway] = InteriorGenerationStyle.Hallway;
    InteriorStyleTypes[(int)DungeonNodeType.InteriorHomeLibrary] = InteriorGenerationStyle.FunkyInteriorWalls;
    InteriorStyleTypes[(int)DungeonNodeType.InteriorHomeStudy] = InteriorGenerationStyle.FunkyInteriorWalls;
    InteriorStyleTypes[(int)DungeonNodeType.InteriorBasement] = InteriorGenerationStyle.Basement;
    InteriorStyleTypes[(int)DungeonNodeType.InteriorAttic] = InteriorGenerationStyle.Attic;
    InteriorStyleTypes[(int)DungeonNodeType.InteriorStairwellUp] = InteriorGenerationStyle.SingleFloorStaircaseUp;
    InteriorStyleTypes[(int)DungeonNodeType.InteriorStairwellDown] = InteriorGenerationStyle.HugeStaircaseDown;
    InteriorStyleTypes[(int)DungeonNodeType.InteriorGeneralEvilRoom] = InteriorGenerationStyle.EvilRoom;
    InteriorStyleTypes[(int)DungeonNodeType.InteriorOffice] = InteriorGenerationStyle.FunkyInteriorWalls;

    // Live boss rooms share GeneralBossRoom, except the gang room, which gets MultiBossRoom.
    InteriorStyleTypes[(int)DungeonNodeType.InteriorGeneralBoss] = InteriorGenerationStyle.GeneralBossRoom;
    InteriorStyleTypes[(int)DungeonNodeType.InteriorLieutenantBoss] = InteriorGenerationStyle.GeneralBossRoom;
    InteriorStyleTypes[(int)DungeonNodeType.InteriorBossGangRoom] = InteriorGenerationStyle.MultiBossRoom;
    InteriorStyleTypes[(int)DungeonNodeType.InteriorFixTheAnachronismsRoom] = InteriorGenerationStyle.InteriorForAnachronism;
    InteriorStyleTypes[(int)DungeonNodeType.InteriorJourneyToPerfection] = InteriorGenerationStyle.InteriorJourneyToPerfection;
    InteriorStyleTypes[(int)DungeonNodeType.InteriorJourneyToPerfection] = InteriorGenerationStyle.InteriorJourneyToPerfection;
    InteriorStyleTypes[(int)DungeonNodeType.InteriorGeneralPublicRoom] = InteriorGenerationStyle.LargeAtrium;

    // Destroyed boss rooms, including the destroyed overlord, fall back to GeneralBossRoom, while
    // the live overlord and stealth bosses use OverlordBossRoom.
    InteriorStyleTypes[(int)DungeonNodeType.InteriorGeneralDestroyedBoss] = InteriorGenerationStyle.GeneralBossRoom;
    InteriorStyleTypes[(int)DungeonNodeType.InteriorLieutenantDestroyedBoss] = InteriorGenerationStyle.GeneralBossRoom;
    InteriorStyleTypes[(int)DungeonNodeType.InteriorOverlordDestroyedBoss] = InteriorGenerationStyle.GeneralBossRoom;
    InteriorStyleTypes[(int)DungeonNodeType.InteriorOverlordBoss] = InteriorGenerationStyle.OverlordBossRoom;
    InteriorStyleTypes[(int)DungeonNodeType.InteriorStealthBoss] = InteriorGenerationStyle.OverlordBossRoom;
    InteriorStyleTypes[(int)DungeonNodeType.InteriorFormerLockedRoom] = InteriorGenerationStyle.FunkyInteriorWalls;
    // Switch rooms 1 to 5 use SwitchRoom and their locked door rooms use FunkyInteriorWalls;
    // switch room 6 is mapped to LargeAtrium instead.
    InteriorStyleTypes[(int)DungeonNodeType.InteriorSwitchRoom1] = InteriorGenerationStyle.SwitchRoom;
    InteriorStyleTypes[(int)DungeonNodeType.InteriorLockedDoorRoom1] = InteriorGenerationStyle.FunkyInteriorWalls;
    InteriorStyleTypes[(int)DungeonNodeType.InteriorSwitchRoom2] = InteriorGenerationStyle.SwitchRoom;
    InteriorStyleTypes[(int)DungeonNodeType.InteriorLockedDoorRoom2] = InteriorGenerationStyle.FunkyInteriorWalls;
    InteriorStyleTypes[(int)DungeonNodeType.InteriorSwitchRoom3] = InteriorGenerationStyle.SwitchRoom;
    InteriorStyleTypes[(int)DungeonNodeType.InteriorLockedDoorRoom3] = InteriorGenerationStyle.FunkyInteriorWalls;
    InteriorStyleTypes[(int)DungeonNodeType.InteriorSwitchRoom4] = InteriorGenerationStyle.SwitchRoom;
    InteriorStyleTypes[(int)DungeonNodeType.InteriorLockedDoorRoom4] = InteriorGenerationStyle.FunkyInteriorWalls;
    InteriorStyleTypes[(int)DungeonNodeType.InteriorSwitchRoom5] = InteriorGenerationStyle.SwitchRoom;
    InteriorStyleTypes[(int)DungeonNodeType.InteriorSwitchRoom6] = InteriorGenerationStyle.LargeAtrium;
    InteriorStyleTypes[(int)DungeonNodeType.InteriorLockedDoorRoom5] = InteriorGenerationStyle.FunkyInteriorWalls;
    InteriorStyleTypes[(int)DungeonNodeType.InteriorLockedDoorRoom6] = InteriorGenerationStyle.FunkyInteriorWalls;
    InteriorStyleTypes[(int)DungeonNodeType.InteriorGiantEvilRoom] = InteriorGenerationStyle.EvilRoom;
    InteriorStyleTypes[(int)DungeonNodeType.InteriorGeneralMazeRoom] = InteriorGenerationStyle.EvilMaze;
    InteriorStyleTypes[(int)DungeonNodeType.InteriorGeneralMazeRoom] = InteriorGenerationStyle.EvilMaze;
    // Every locked upward stairwell uses HugeStaircaseUp, unlike the plain upward stairwell, which
    // uses SingleFloorStaircaseUp.
    InteriorStyleTypes[(int)DungeonNodeType.InteriorLockedStairwellUp1] = InteriorGenerationStyle.HugeStaircaseUp;
    InteriorStyleTypes[(int)DungeonNodeType.InteriorLockedStairwellUp2] = InteriorGenerationStyle.HugeStaircaseUp;
    InteriorStyleTypes[(int)DungeonNodeType.InteriorLockedStairwellUp3] = InteriorGenerationStyle.HugeStaircaseUp;
    InteriorStyleTypes[(int)DungeonNodeType.InteriorLockedStairwellUp4] = InteriorGenerationStyle.HugeStaircaseUp;
    InteriorStyleTypes[(int)DungeonNodeType.InteriorLockedStairwellUp5] = InteriorGenerationStyle.HugeStaircaseUp;
    InteriorStyleTypes[(int)DungeonNodeType.InteriorLockedStairwellUp6] = InteriorGenerationStyle.HugeStaircaseUp;
    // Each tutorial building room maps to its own dedicated style, one per room.
    InteriorStyleTypes[(int)DungeonNodeType.InteriorAtriumTutorialBuildingA] = InteriorGenerationStyle.ZTutorialAtriumTutorialBuildingA;
    InteriorStyleTypes[(int)DungeonNodeType.InteriorLivingRoom1TutorialBuildingA] = InteriorGenerationStyle.ZTutorialLivingRoom1TutorialBuildingA;
    InteriorStyleTypes[(int)DungeonNodeType.InteriorLivingRoom2TutorialBuildingA] = InteriorGenerationStyle.ZTutorialLivingRoom2TutorialBuildingA;
    InteriorStyleTypes[(int)DungeonNodeType.InteriorLivingRoom3TutorialBuildingA] = InteriorGenerationStyle.ZTutorialLivingRoom3TutorialBuildingA;
    InteriorStyleTypes[(int)DungeonNodeType.InteriorBedroom1TutorialBuildingA] = InteriorGenerationStyle.ZTutorialBedroom1TutorialBuildingA;
    InteriorStyleTypes[(int)DungeonNodeType.InteriorBedroom2TutorialBuildingA] = InteriorGenerationStyle.ZTutorialBedroom2TutorialBuildingA;
    InteriorStyleTypes[(int)DungeonNodeType.InteriorBedroom3TutorialBuildingA] = InteriorGenerationStyle.ZTutorialBedroom3TutorialBuildingA;
    InteriorStyleTypes[(int)DungeonNodeType.InteriorBedroom4TutorialBuildingA] = InteriorGenerationStyle.ZTutorialBedroom4TutorialBuildingA;
    InteriorStyleTypes[(int)DungeonNodeType.InteriorBedroom5TutorialBuildingA] = InteriorGenerationStyle.ZTutorialBedroom5TutorialBuildingA;
    InteriorStyleTypes[(int)DungeonNodeType.InteriorBedroom6TutorialBuildingA] = InteriorGenerationStyle.ZTutorialBedroom6TutorialBuildingA;
    InteriorStyleTypes[(int)DungeonNodeType.InteriorNPCRescueMission] = InteriorGenerationStyle.InteriorNPCRescue;
    InteriorStyleTypes[(int)DungeonNodeType.InteriorLavaEscapeRoom] = InteriorGenerationStyle.InteriorLavaEscape;
    // Several large gathering rooms reuse LargeAtrium.
    InteriorStyleTypes[(int)DungeonNodeType.InteriorCafeteria] = InteriorGenerationStyle.LargeAtrium;
    InteriorStyleTypes[(int)DungeonNodeType.InteriorLargeRoomsMiscellaneous] = InteriorGenerationStyle.LargeRoomsMiscellaneous;
    InteriorStyleTypes[(int)DungeonNodeType.InteriorMissionStagingArea] = InteriorGenerationStyle.LargeAtrium;
    InteriorStyleTypes[(int)DungeonNodeType.InteriorConferenceRoom] = InteriorGenerationStyle.LargeAtrium;
    InteriorStyleTypes[(int)DungeonNodeType.InteriorCubicleArea] = InteriorGenerationStyle.LargeAtrium;
    // All three mystery puzzle states, incomplete, complete and empty, share one style.
    InteriorStyleTypes[(int)DungeonNodeType.InteriorMysteryPuzzleRoomIncomplete] = InteriorGenerationStyle.MysteryPuzzleRoom;
    InteriorStyleTypes[(int)DungeonNodeType.InteriorMysteryPuzzleRoomComplete] = InteriorGenerationStyle.MysteryPuzzleRoom;
    InteriorStyleTypes[(int)DungeonNodeType.InteriorMysteryPuzzleRoomEmpty] = InteriorGenerationStyle.MysteryPuzzleRoom;
    InteriorStyleTypes[(int)DungeonNodeType.InteriorWarpGate] = InteriorGenerationStyle.ZInteriorWarpGate;
  }
  
  //this let's us add a stamp onto the given chunk script, specifically for interiors, so add some steps to activate the interior generation
  public void AddInteriorFloorplanScript(DungeonNode DungeonNode, Region Region, ChunkMetadata Metadata, ChunkPopulationScript Script)
  {
    // Rows and Columns are reset to -1, the same value passed as the first two arguments to
    // SetVariablesFromInterior below.
    Script.Rows = -1;
    Script.Columns = -1;

    //the sub-script could decide it wants to invoke one instead; 
    //probably won't be as consistent as we used to get with the ground-level interiors, but it was an acceptable trade-off
    Script.Steps.Insert(0, new ChunkScriptStep_InvokeTilesetScript());

    //all of the logic in here needs to factor in the destructibility of some node types
    int NumberOfChildNodes = DungeonNode.SubChunks.Count;
    // Any node with a parent counts as above a screen exit, unless both this node and its parent
    // are destroyed.
    bool IsAboveScreenExit = (DungeonNode.ParentNode != null);
    if (DungeonNode.HasBeenDestroyed)
    {
      if (DungeonNode.ParentNode != null && DungeonNode.ParentNode.HasBeenDestroyed)
        IsAboveScreenExit = false;
      for (int i = 0; i < DungeonNode.SubChunks.Count; i++)
      {
        if (DungeonNode.SubChunks[i].HasBeenDestroyed)
          NumberOfChildNodes--;
      }
    }

    bool BeesArePresent = false;
    // Darkness is decided by three checks in turn, each skipped once an earlier one sets the flag:
    // a negative floor or underground dungeon, then an underground or interior parent dungeon,
    // then a parent mission whose type diminishes light-emitting conditions.
    if (DungeonNode.Floor < 0 || DungeonNode.Dungeon.IsUnderground)
      BeesArePresent = true;
    if (!BeesArePresent && Region != null)
    {
      // The parent dungeon lookup needs a Region, so it is skipped when Region is null.
      DungeonMetadata ParentDungeon = Region.FindDungeonByID(DungeonNode.Dungeon.ParentDungeonID);
      if (ParentDungeon != null && (ParentDungeon.IsUnderground || ParentDungeon.IsInterior))
        BeesArePresent = true;
    }
    // The mission lookup needs the whole Region, SuperRegion and Continent chain; any null link
    // leaves the flag as it was.
    if (!BeesArePresent && Region != null && Region.SuperRegion != null && Region.SuperRegion.Continent != null)
    {
      Mission m = Region.SuperRegion.Continent.GetMissionByID(DungeonNode.Dungeon.ParentMissionID);
      if (m != null && m.TypeData.DiminishesLightEmittingOngoingConditions) BeesArePresent = true;
    }

    ChunkScriptStep_InteriorGeneration addScript = new ChunkScriptStep_InteriorGeneration();
    // The style comes from ChunkMetadata rather than from InteriorStyleTypes in this object.
    addScript.GenerationStyle = ChunkMetadata.CalculateInteriorGenerationStyle(DungeonNode, Region);
    // The child count and exit flags computed above are handed over here, along with the game's
    // debug output setting.
    addScript.SetVariablesFromInterior(-1, -1, NumberOfChildNodes, DungeonNode.IsExitChunk, IsAboveScreenExit, BeesArePresent, Game.Instance.DebugOutputOn);
    Script.Steps.Insert(1, addScript);

    //then stamp the actual interior floorplan to it
    ChunkScriptStep_PlaceStamp Stamp = new ChunkScriptStep_PlaceStamp();
    // The stamp is identified by the name InteriorMap.
    Stamp.StampName = "InteriorMap";
    Stamp.StartsAtChunk00 = true;
    Stamp.SizesChunkToSelf = true;
    Script.Steps.Insert(2, Stamp);

    // Special objects and goodies come after the stamp, in positions 3 and 4.
    Script.Steps.Insert(3, new ChunkScriptStep_InsertAnySpecialObjects());

    Script.Steps.Insert(4, new ChunkScriptStep_SeedGoodies());
  }
}
