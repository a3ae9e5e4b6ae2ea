public class InteriorGenerationData
{
  public InteriorGenerationStyle[] InteriorStyleTypes = null;
  public DungeonGenerationData DungeonGeneration = null;
  public string InteriorChunkScriptType = "";
  public InteriorGenerationData(DungeonGenerationData DungeonGenData, string InteriorChunkScriptType)
  {
    DungeonGeneration = DungeonGenData;
    this.InteriorChunkScriptType = InteriorChunkScriptType;

    // The table has a fixed size of 146, so every InteriorMapType value cast to int must be below
    // 146 or the assignments below throw IndexOutOfRangeException.
    InteriorStyleTypes = new InteriorGenerationStyle[146];
    // Every slot starts as GenericSmallishRoom, so any map type not listed below falls back to
    // that style.
    for (int i = 0; i < InteriorStyleTypes.Length; i++)
      InteriorStyleTypes[i] = InteriorGenerationStyle.GenericSmallishRoom;

    // Several map types share one style here, for example all the BossRecovery entries and several
    // challenge rooms; if a key appears twice, the later assignment wins.
    InteriorStyleTypes[(int)InteriorMapType.LowAtriumKIND] = InteriorGenerationStyle.LowAtrium;
    InteriorStyleTypes[(int)InteriorMapType.Hallway] = InteriorGenerationStyle.Hallway;
    InteriorStyleTypes[(int)InteriorMapType.MinorLoreCenter] = InteriorGenerationStyle.FunkyInteriorWalls;
    InteriorStyleTypes[(int)InteriorMapType.FundingCache] = InteriorGenerationStyle.FunkyInteriorWalls;
    InteriorStyleTypes[(int)InteriorMapType.BasementKIND] = InteriorGenerationStyle.Basement;
    InteriorStyleTypes[(int)InteriorMapType.Attic] = InteriorGenerationStyle.Attic;
    InteriorStyleTypes[(int)InteriorMapType.SingleFloorStaircaseUp] = InteriorGenerationStyle.SingleFloorStaircaseUp;
    InteriorStyleTypes[(int)InteriorMapType.HugeStaircase] = InteriorGenerationStyle.HugeStaircaseDown;
    InteriorStyleTypes[(int)InteriorMapType.EvilRoom] = InteriorGenerationStyle.EvilRoom;
    InteriorStyleTypes[(int)InteriorMapType.MissionDispatcher] = InteriorGenerationStyle.FunkyInteriorWalls;

    InteriorStyleTypes[(int)InteriorMapType.BossGeneric] = InteriorGenerationStyle.GeneralBossRoom;
    InteriorStyleTypes[(int)InteriorMapType.MedBossObj] = InteriorGenerationStyle.GeneralBossRoom;
    InteriorStyleTypes[(int)InteriorMapType.MultiMedBossObj] = InteriorGenerationStyle.MultiBossRoom;
    InteriorStyleTypes[(int)InteriorMapType.InteriorForAnachronism] = InteriorGenerationStyle.InteriorForAnachronism;
    InteriorStyleTypes[(int)InteriorMapType.JourneyToPerfectionInterior] = InteriorGenerationStyle.InteriorJourneyToPerfection;
    InteriorStyleTypes[(int)InteriorMapType.JourneyToPerfectionIntroInterior] = InteriorGenerationStyle.InteriorJourneyToPerfection;
    InteriorStyleTypes[(int)InteriorMapType.LargeAtriumKIND] = InteriorGenerationStyle.LargeAtrium;

    InteriorStyleTypes[(int)InteriorMapType.BossRecoveryB] = InteriorGenerationStyle.GeneralBossRoom;
    InteriorStyleTypes[(int)InteriorMapType.BossRecoveryC] = InteriorGenerationStyle.GeneralBossRoom;
    InteriorStyleTypes[(int)InteriorMapType.BossRecoveryD] = InteriorGenerationStyle.GeneralBossRoom;
    InteriorStyleTypes[(int)InteriorMapType.OverlordBossObj] = InteriorGenerationStyle.OverlordBossRoom;
    InteriorStyleTypes[(int)InteriorMapType.MultiOverlordBossObj] = InteriorGenerationStyle.OverlordBossRoom;
    InteriorStyleTypes[(int)InteriorMapType.BossBridge] = InteriorGenerationStyle.FunkyInteriorWalls;
    InteriorStyleTypes[(int)InteriorMapType.ChallengeRoom1] = InteriorGenerationStyle.SwitchRoom;
    InteriorStyleTypes[(int)InteriorMapType.ChallengeRoom2] = InteriorGenerationStyle.FunkyInteriorWalls;
    InteriorStyleTypes[(int)InteriorMapType.ChallengeRoom3] = InteriorGenerationStyle.SwitchRoom;
    InteriorStyleTypes[(int)InteriorMapType.ChallengeRoomShrineA] = InteriorGenerationStyle.FunkyInteriorWalls;
    InteriorStyleTypes[(int)InteriorMapType.ChallengeRoom4] = InteriorGenerationStyle.SwitchRoom;
    InteriorStyleTypes[(int)InteriorMapType.ChallengeRoomShrineB] = InteriorGenerationStyle.FunkyInteriorWalls;
    InteriorStyleTypes[(int)InteriorMapType.ChallengeRoom5] = InteriorGenerationStyle.SwitchRoom;
    InteriorStyleTypes[(int)InteriorMapType.ChallengeRoomShrineC] = InteriorGenerationStyle.FunkyInteriorWalls;
    InteriorStyleTypes[(int)InteriorMapType.ChallengeRoom6] = InteriorGenerationStyle.SwitchRoom;
    InteriorStyleTypes[(int)InteriorMapType.ChallengeRoom7] = InteriorGenerationStyle.LargeAtrium;
    InteriorStyleTypes[(int)InteriorMapType.ChallengeRoomShrineAA] = InteriorGenerationStyle.FunkyInteriorWalls;
    InteriorStyleTypes[(int)InteriorMapType.MinorLoreCenterB] = InteriorGenerationStyle.FunkyInteriorWalls;
    InteriorStyleTypes[(int)InteriorMapType.ObsessionSwitchRoom] = InteriorGenerationStyle.EvilRoom;
    InteriorStyleTypes[(int)InteriorMapType.EvilMazeKIND] = InteriorGenerationStyle.EvilMaze;
    InteriorStyleTypes[(int)InteriorMapType.ObsessionSmallerMaze] = InteriorGenerationStyle.EvilMaze;
    InteriorStyleTypes[(int)InteriorMapType.HugeStaircaseB] = InteriorGenerationStyle.HugeStaircaseUp;
    InteriorStyleTypes[(int)InteriorMapType.HugeStaircaseC] = InteriorGenerationStyle.HugeStaircaseUp;
    InteriorStyleTypes[(int)InteriorMapType.ObsessionMazeStairA] = InteriorGenerationStyle.HugeStaircaseUp;
    InteriorStyleTypes[(int)InteriorMapType.ObsessionMazeStairB] = InteriorGenerationStyle.HugeStaircaseUp;
    InteriorStyleTypes[(int)InteriorMapType.ObsessionMazeStairC] = InteriorGenerationStyle.HugeStaircaseUp;
    InteriorStyleTypes[(int)InteriorMapType.ObsessionMazeStairD] = InteriorGenerationStyle.HugeStaircaseUp;
    InteriorStyleTypes[(int)InteriorMapType.ZTutorialFirstFloor] = InteriorGenerationStyle.ZTutorialAtriumTutorialBuildingA;
    InteriorStyleTypes[(int)InteriorMapType.ZTutorialSecondFloorBathroom] = InteriorGenerationStyle.ZTutorialLivingRoom1TutorialBuildingA;
    InteriorStyleTypes[(int)InteriorMapType.ZTutorialSecondFloorDiningLivingRoom] = InteriorGenerationStyle.ZTutorialLivingRoom2TutorialBuildingA;
    InteriorStyleTypes[(int)InteriorMapType.ZTutorialSecondFloorHallway] = InteriorGenerationStyle.ZTutorialLivingRoom3TutorialBuildingA;
    InteriorStyleTypes[(int)InteriorMapType.ZTutorialThirdFloorBedroomA] = InteriorGenerationStyle.ZTutorialBedroom1TutorialBuildingA;
    InteriorStyleTypes[(int)InteriorMapType.ZTutorialThirdFloorHallway] = InteriorGenerationStyle.ZTutorialBedroom2TutorialBuildingA;
    InteriorStyleTypes[(int)InteriorMapType.ZTutorialThirdFloorLoft] = InteriorGenerationStyle.ZTutorialBedroom3TutorialBuildingA;
    InteriorStyleTypes[(int)InteriorMapType.ZTutorialThirdFloorSmallBedroom] = InteriorGenerationStyle.ZTutorialBedroom4TutorialBuildingA;
    InteriorStyleTypes[(int)InteriorMapType.ZTutorialThirdFloorSmallBedroom2] = InteriorGenerationStyle.ZTutorialBedroom5TutorialBuildingA;
    InteriorStyleTypes[(int)InteriorMapType.ZTutorialThirdFloorSmallBedroom3] = InteriorGenerationStyle.ZTutorialBedroom6TutorialBuildingA;
    InteriorStyleTypes[(int)InteriorMapType.InteriorNPCRescue] = InteriorGenerationStyle.InteriorNPCRescue;
    InteriorStyleTypes[(int)InteriorMapType.InteriorLavaEscape] = InteriorGenerationStyle.InteriorLavaEscape;
    InteriorStyleTypes[(int)InteriorMapType.LargeAtriumOutwards1] = InteriorGenerationStyle.LargeAtrium;
    InteriorStyleTypes[(int)InteriorMapType.LargeRoomsMiscellaneous] = InteriorGenerationStyle.LargeRoomsMiscellaneous;
    InteriorStyleTypes[(int)InteriorMapType.InteriorHomebase] = InteriorGenerationStyle.LargeAtrium;
    InteriorStyleTypes[(int)InteriorMapType.LargeAtriumOutwards2] = InteriorGenerationStyle.LargeAtrium;
    InteriorStyleTypes[(int)InteriorMapType.LargeAtriumOutwards3] = InteriorGenerationStyle.LargeAtrium;
    InteriorStyleTypes[(int)InteriorMapType.InvulnarMystery1] = InteriorGenerationStyle.MysteryPuzzleRoom;
    InteriorStyleTypes[(int)InteriorMapType.InvulnarMystery2] = InteriorGenerationStyle.MysteryPuzzleRoom;
    InteriorStyleTypes[(int)InteriorMapType.InvulnarMystery3] = InteriorGenerationStyle.MysteryPuzzleRoom;
    InteriorStyleTypes[(int)InteriorMapType.InteriorWarpConsole] = InteriorGenerationStyle.ZInteriorWarpGate;
  }
  
  //this let's us add a stamp onto the given chunk script, specifically for interiors, so add some steps to activate the interior generation
  public void AddInteriorFloorplanScript(DungeonNode DungeonNode, Region Region, ChunkMetadata Metadata, ChunkPopulationScript Script)
  {
    // Rows and Columns are set to -1 before the steps are inserted; the stamp is flagged to size
    // the chunk to itself.
    Script.Rows = -1;
    Script.Columns = -1;

    //the sub-script could decide it wants to invoke one instead; 
    //probably won't be as consistent as we used to get with the ground-level interiors, but it was an acceptable trade-off
    Script.Steps.Insert(0, new ChunkScriptStep_InvokeTilesetScript());

    //all of the logic in here needs to factor in the destructibility of some node types
    int NumberOfChildNodes = DungeonNode.SubChunks.Count;
    // Only a node with a parent counts as above a screen exit, and a destroyed parent cancels that
    // below.
    bool IsAboveScreenExit = (DungeonNode.ParentNode != null);
    // Destroyed children are subtracted only when this node is itself destroyed; otherwise every
    // sub-chunk is counted.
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
    // Bees are present below ground level, in an underground dungeon, under an underground or
    // interior parent dungeon, or for a mission whose type diminishes light-emitting conditions;
    // the checks stop at the first match.
    if (DungeonNode.Floor < 0 || DungeonNode.Dungeon.IsUnderground)
      BeesArePresent = true;
    if (!BeesArePresent)
    {
      // Region is dereferenced here before the null check on Region further down.
      DungeonMetadata ParentDungeon = Region.FindDungeonByID(DungeonNode.Dungeon.ParentDungeonID);
      if (ParentDungeon != null && (ParentDungeon.IsUnderground || ParentDungeon.IsInterior))
        BeesArePresent = true;
    }
    if (!BeesArePresent && Region != null && Region.SuperRegion != null && Region.SuperRegion.Continent != null)
    {
      Mission m = Region.SuperRegion.Continent.GetMissionByID(DungeonNode.Dungeon.ParentMissionID);
      if (m != null && m.TypeData.DiminishesLightEmittingOngoingConditions) BeesArePresent = true;
    }

    ChunkScriptStep_InteriorGeneration addScript = new ChunkScriptStep_InteriorGeneration();
    addScript.GenerationStyle = ChunkMetadata.CalculateInteriorGenerationStyle(DungeonNode, Region);
    // The first two arguments are passed as -1, matching the unsized Rows and Columns above.
    addScript.SetVariablesFromInterior(-1, -1, NumberOfChildNodes, DungeonNode.IsExitChunk, IsAboveScreenExit, BeesArePresent, Game.Instance.DebugOutputOn);
    Script.Steps.Insert(1, addScript);

    //then stamp the actual interior floorplan to it
    ChunkScriptStep_PlaceStamp Stamp = new ChunkScriptStep_PlaceStamp();
    // The stamp is looked up by the fixed name "InteriorMap"; renaming that stamp breaks this
    // step.
    Stamp.StampName = "InteriorMap";
    Stamp.StartsAtChunk00 = true;
    Stamp.SizesChunkToSelf = true;
    Script.Steps.Insert(2, Stamp);

    Script.Steps.Insert(3, new ChunkScriptStep_InsertAnySpecialObjects());

    Script.Steps.Insert(4, new ChunkScriptStep_SeedGoodies());
  }
}
