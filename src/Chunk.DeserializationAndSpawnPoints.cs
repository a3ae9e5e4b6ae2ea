using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// The Chunk class is the main units of world streaming in GLEAM.  This contains an array of tiles
/// for which the chunk is subdivided.
/// </summary>
public partial class Chunk
{
    private static bool GetShouldEntityBeSerialized(GameEntity Entity, bool IsForSendingOverNetwork)
    {
        if (!IsForSendingOverNetwork)
        {

            if (Entity.GetIsConsideredAbsentFromChunk(AbsenteeType.FullSimulationChecking) || Entity.CurrentStamina <= 0) //we check the stamina on this because it *will* be un-absentified, but it's probably been missing long enough that it's fine for us to just completely lose it
                return false;

            if ((Entity.CharacterInstanceSubData == null || Entity.CharacterInstanceSubData.BossType == BossType.None))
            {
                if (!Entity.TypeData.IsSerializedToDisk)
                    return false;

                if (Entity.TypeData.Category == GameEntityCategory.Actor ) //we might want to change this criterion later, but the idea is that stationary NPCs need to be saved even though they don't necessarily stray to the overworld
                {
                    if (Entity.TypeData.ActorSubData.GetCanBeNPC(true, false))
                        return false;
                }
            }

            if (World.Instance.FindTacticalUnitContainingEntity(Entity.PrimaryKeyID) != null) //for the sake of simplicity, we'll not be saving anything that is in a tactical unit.  First of all, this could create data inconsistency, and secondly it's bad if there are dead players, and additionally it is just up for somebody else to save it if needed (if another player happens to go to the same place)
                return false;

        }
        if (World.Instance.GetPlayerControllingEntity(Entity) != null) //no matter what, we don't save players with this
            return false;

        return true;
    }

    public static Chunk DeserializeFrom(ZenmevelDeserializationBuffer InputBuffer, bool IsFromTheNetwork, out int DeserializedChunkDataVersion)
    {
        Chunk NewChunk = new Chunk(Game.Instance.ProcessMode != ProcessMode.MultiplayerClient ? false : IsFromTheNetwork);

        if (IsFromTheNetwork)
        {
            string compressedData = InputBuffer.ReadString();
            ZenmevelDeserializationBuffer DecompressedBuffer = ZenmevelDeserializationBuffer.Create(Compressor.DecompressStringGZip(compressedData, false));
            DeserializedChunkDataVersion = NewChunk.OverwriteWithStateFrom(DecompressedBuffer, true);
        }
        else
            DeserializedChunkDataVersion = NewChunk.OverwriteWithStateFrom(InputBuffer, false);

        return NewChunk;
    }

    // The return value here is the chunk data version.
    private int OverwriteWithStateFrom(ZenmevelDeserializationBuffer InputBuffer, bool IsFromTheNetwork)
    {
#if DEBUG
        if (ShouldBeDumpedFromMemory) ZenmevelDebugging.DebugBreakpointForDevOnly();
#endif
        if (ShouldBeDumpedFromMemory)
            ZenmevelDebugging.ProcessAssertionFailure("OverwriteWithStateFrom: this's ShouldBeDumpedFromMemory flag is set!");

        int OverwritingWithChunkDataVersion = 0;
        bool Done = false;
        while (!Done) //just so we can break out
        {
            int BufferOrdinal = InputBuffer.ReadInt32();
            switch (BufferOrdinal)
            {
                case -1:
                    Done = true;
                    break;

                case 1:
                    OverwritingWithChunkDataVersion = InputBuffer.ReadInt32();

                    break;

                case 2:
                    ChunkPrimaryKeyID = InputBuffer.ReadInt32();
                    CurrentWidthInTiles = InputBuffer.ReadInt32();
                    CurrentHeightInTiles = InputBuffer.ReadInt32();
                    CurrentWidthInPixels = CurrentWidthInTiles << 6;
                    CurrentHeightInPixels = CurrentHeightInTiles << 6;
                    RandomSeedForGeneratingNonSerializedStuff = InputBuffer.ReadInt32();
                    if (OverwritingWithChunkDataVersion < 9)
                        /*IsStairOrTeleporterChunk*/ InputBuffer.ReadBool();
                    RegionPrimaryKeyID = InputBuffer.ReadInt32();
                    if (OverwritingWithChunkDataVersion >= 3 && OverwritingWithChunkDataVersion < 9)
                        /*WorldScreenX*/InputBuffer.ReadInt32();
                    if (OverwritingWithChunkDataVersion >= 7 && OverwritingWithChunkDataVersion < 9)
                        /*WorldScreenY*/InputBuffer.ReadInt32();
                    if (OverwritingWithChunkDataVersion >= 4 && OverwritingWithChunkDataVersion < 9)
                        /*EnvironmentTypeID*/InputBuffer.ReadInt32();
                    if (OverwritingWithChunkDataVersion >= 5 && OverwritingWithChunkDataVersion < 11)
                        /*WeatherRowID*/InputBuffer.ReadInt32();
                    if (OverwritingWithChunkDataVersion >= 6)
                        LightAmountInt = InputBuffer.ReadInt32();

                    if (IsFromTheNetwork)
                    {
                        IsChunkSimulationPaused = InputBuffer.ReadBool();
                    }

                    Region = World.Instance.GetRegionByPrimaryKeyID( RegionPrimaryKeyID );

                    Tiles = new Tile[CurrentHeightInTiles][];
                    for (int i = 0; i < Tiles.Length; ++i)
                        Tiles[i] = new Tile[CurrentWidthInTiles];
                    break;

                case 3: //tiles
                    for (int r = 0; r < CurrentHeightInTiles; ++r)
                    {
                        for (int c = 0; c < CurrentWidthInTiles; ++c)
                        {
                            Tiles[r][c] = Tile.DeserializeFrom(InputBuffer, this, r, c, OverwritingWithChunkDataVersion);
                        }
                    }
                    HandleAllTileNonSerializedLinking();
                    break;

                case 4: //objects
                    GameEntities.Clear();
                    GameEntitiesByID.Clear();
                    GameEntitiesToRemove.Clear();
                    int entityCount = InputBuffer.ReadInt32();
                    if (entityCount <= 0)
                        break;
                    for (int i = 0; i < entityCount; ++i)
                    {
                        ZenmevelPoint GarbageFakePoint;
                        GameEntity NewEntity = GameEntity.DeserializeFrom(InputBuffer, this, IsFromTheNetwork, out GarbageFakePoint);
                    }
                    break;

                case 5: //DEPRECATED, was sim distance
                    break;

                case 6: //floating decorations
                    FloatingDecorationsBackground.Clear();
                    FloatingDecorationsForeground.Clear();
                    int decorationCount = InputBuffer.ReadInt32();
                    if (decorationCount <= 0)
                        break;
                    for (int i = 0; i < decorationCount; ++i)
                    {
                        FloatingDecoration NewFloatingDecoration = FloatingDecoration.DeserializeFrom(InputBuffer);
                        if (NewFloatingDecoration != null)
                        {
                            if (NewFloatingDecoration.TypeData.IsBackgroundFloatingDecoration)
                                FloatingDecorationsBackground.Add(NewFloatingDecoration);
                            else
                                FloatingDecorationsForeground.Add(NewFloatingDecoration);
                        }
                    }
                    break;

                case 7: //macrogame threats
                    MacrogameEnvironmentalThreats.Clear();
                    int threadCount = InputBuffer.ReadInt32();
                    for (int i = 0; i < threadCount; i++)
                        MacrogameEnvironmentalThreats.Add( ChunkEnvironmentalThreatData.Create( MacrogameEnvironmentalThreat.DeserializeFrom(InputBuffer, 99) ) );
                    break;

                case 8: //time since first play
                    LastRecordedNumberOfFullSecondsElapsedSinceFirstStarted = InputBuffer.ReadInt64();
                    break;

                case 9: //rising lava
                    RisingLavaTileLayerTypeData = TileLayerTypeData.Lookup[InputBuffer.ReadInt32()];
                    RisingLavaHeight = InputBuffer.ReadFloat();
                    break;
                default:
                    throw new Exception("Chunk.DeserializeFrom:unknown section ordinal " + BufferOrdinal +  "!");
            }
        }

        if (Game.Instance.ProcessMode != ProcessMode.MultiplayerClient || !IsFromTheNetwork)
        {
            NeedToPerformChunkLoadInitialization = true;
        }
        return OverwritingWithChunkDataVersion;
    }

    void UpgradeOldChunk( int WasChunkDataVersion )
    {
        if (WasChunkDataVersion < 13)
        {
            for (int i = 0; i < GameEntities.Count; ++i)
            {
                GameEntity Entity = GameEntities[i];
                if (Entity.TypeData.Type == GameEntityType.PotentialWindShelterSite)
                {
                    GameEntities.RemoveAt(i);
                    i--;
                    continue;
                }
            }
        }

        if (WasChunkDataVersion < 14)
        {
            for (int i = 0; i < GameEntities.Count; ++i)
            {
                GameEntity Entity = GameEntities[i];
                switch (Entity.TypeData.Type)
                {
                    case GameEntityType.MonsterLair:
                    case GameEntityType.MonsterLair2:
                        GameEntities.RemoveAt(i);
                        i--;
                        continue;
                }
            }
        }

        if (WasChunkDataVersion <= 14 && !GetShouldHaveStandardMonsterSpawners(false))
        {
            for (int i = 0; i < GameEntities.Count; ++i)
            {
                GameEntity Entity = GameEntities[i];
                switch ( Entity.TypeData.Type )
                {
                    case GameEntityType.MonsterNest:
                    case GameEntityType.MonsterNest2:
                    case GameEntityType.UnderwaterMonsterNest:
                    case GameEntityType.MonsterNestBird:
                    case GameEntityType.InvincibleMonsterNest:
                        //very important that these are destroyed rather than made absent, as they are all spawnpoints and we don't want any monsters spawning here
                        GameEntities.RemoveAt(i);
                        i--;
                        continue;
                }
            }
        }

        if (WasChunkDataVersion < 15)
        {
            for (int i = 0; i < GameEntities.Count; ++i)
            {
                GameEntity Entity = GameEntities[i];
                switch (Entity.TypeData.Type)
                {
                    case GameEntityType.SwampGrove1:
                    case GameEntityType.DesertSwampGrove1:
                    case GameEntityType.TunnelSwampGrove1:
                    case GameEntityType.SnowSwampGrove1:
                    case GameEntityType.SnowTreeBunch1:
                    case GameEntityType.SnowTreeBunch3:
                    case GameEntityType.SnowTreeBunch4:
                    case GameEntityType.SnowTreeBunch5:
                    case GameEntityType.SnowTreeBunch6:
                    case GameEntityType.SnowTreeBunch7:
                        GameEntities.RemoveAt(i);
                        i--;
                        continue;
                }
            }
        }

        if (WasChunkDataVersion < 16)
        {
            if (Metadata.DungeonNode.HasWarpGate)
            {
                ZenmevelPoint WarpGatePoint = GetRandomLocationAndTypeForWarpGate(out GameEntityType WarpGateType, Configuration.PermanentRandom);
                //if the chunk for some reason doesn't have space or isn't eligible for a warp gate, there's no reason to ever add one to it and never will be
                if (WarpGatePoint.X >= 0)
                {
                    ResultGenerationOnly_AddNewEntity(WarpGateType, WarpGatePoint, 1, Configuration.PermanentRandom);
                }
            }
        }

        if (WasChunkDataVersion < 17)
        {
            if (Metadata.DungeonNode.HasStash && Metadata.DungeonNode.DistanceFromDungeonExterior > 3)
            {
                ZenmevelPoint ExitPoint = GetRandomLocationForNewEntityOfType(GameEntityType.InteriorFastTravelExit,
                    FindLocationType.NonBossORNPC, CollisionFlags.None, PlayerCollisionType.None,
                    400,
                    true, SortMethod.Random, Override.None, Configuration.PermanentRandom);
                if (ExitPoint.X <= 0)
                    ExitPoint = GetRandomLocationForNewEntityOfType(GameEntityType.InteriorFastTravelExit,
                        FindLocationType.NonBossORNPC, CollisionFlags.None, PlayerCollisionType.None,
                        400,
                        false, SortMethod.Random, Override.ForceAbsolutelyAnywhere, Configuration.PermanentRandom);

                if (ExitPoint.X >= 0)
                {
                    ResultGenerationOnly_AddNewEntity(GameEntityType.InteriorFastTravelExit, ExitPoint, 1, Configuration.PermanentRandom);
                }
            }
        }
    }

    private void CombineCrossTileLayersFromUpperLeft()
    {
        if (Tiles == null) return;
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerServer) return; //multiplayer servers don't use chunks at all, so we don't need this to run here

        Tile FirstTile, OtherTile;
        Tile[] CurrentRowArray;

        int MaxColumns = 1;
        int MaxRows = 1;
        int CurColumns = 1;
        int CurRows = 0;
        int CurCol = 0;
        bool HasClaimedCell = false;

        for (int CurRow = 0; CurRow < CurrentHeightInTiles; CurRow++)
        {
            CurrentRowArray = Tiles[CurRow];
            for (int i2 = 0; i2 < CurrentWidthInTiles; i2++)
            {
                FirstTile = CurrentRowArray[i2];

                for (int LayerIndex = 0; LayerIndex < FirstTile.LayersThatCanIncludeNulls.Length; LayerIndex++)
                {
                    TileLayer FirstLayer = FirstTile.LayersThatCanIncludeNulls[LayerIndex];
                    if (FirstLayer == null) continue;
                    if (!FirstLayer.TypeData.UseAutomatedCrossTileLogic) continue;
                    if (FirstLayer.CrossTileData != null && FirstLayer.CrossTileData.ParentLayerColumn >= 0) continue; //so we're never handed something that already has something checked out

                    //If this is a non-root, then we can just skip it.  It's not even necessary to be marked as
                    //claimed here, as we run this later and everything will for sure have a root by then


                    MaxColumns = 1;
                    MaxRows = 1;
                    CurColumns = 1;
                    CurRows = CurRow;
                    CurCol = i2 + 1;
                    HasClaimedCell = false;
                    //figure out the max width; we need it to be rectangular on all sides
                    while (CurCol < CurrentWidthInTiles && MaxColumns < FirstLayer.TypeData.CrossTileMaxClaimColumns)
                    {
                        OtherTile = Tiles[CurRows][CurCol];
                        TileLayer OtherLayer = OtherTile.LayersThatCanIncludeNulls[LayerIndex];
                        if (OtherLayer == null || OtherLayer.TypeData.Type != FirstLayer.TypeData.Type || (OtherLayer.CrossTileData != null && OtherLayer.CrossTileData.ParentLayerColumn >= 0))
                            HasClaimedCell = false;
                        else
                        {
                            if (OtherLayer.CrossTileData == null)
                                OtherLayer.CrossTileData = new CrossTileLayerData();

                            OtherLayer.CrossTileData.ParentLayerIndex = LayerIndex;
                            OtherLayer.CrossTileData.ParentLayerColumn = i2;
                            OtherLayer.CrossTileData.ParentLayerRow = CurRow;
                            OtherLayer.CrossTileData.ParentLayer = FirstLayer;
                            MaxColumns++;
                            HasClaimedCell = true;
                        }
                        if (!HasClaimedCell)
                            break;

                        CurCol++;
                    }

                    //then we do any rows remaining
                    CurRows++; //we already handled the first one above
                    while (CurRows < CurrentHeightInTiles && MaxRows < FirstLayer.TypeData.CrossTileMaxClaimRows)
                    {
                        //first, make sure we're not overlapping something else in the row we're about to do below
                        //please note that we're NOT marking it as visited.  This is intentional, because if
                        //something got in the way of us wanting to claim it, then we can't know yet for sure
                        //that we won't run into that same situation again later for something else in the next row
                        CurCol = i2;
                        CurColumns = 1;
                        while (CurCol < CurrentWidthInTiles && CurColumns <= MaxColumns)
                        {
                            OtherTile = Tiles[CurRows][CurCol];

                            TileLayer OtherLayer = OtherTile.LayersThatCanIncludeNulls[LayerIndex];
                            if (OtherLayer == null || OtherLayer.TypeData.Type != FirstLayer.TypeData.Type || (OtherLayer.CrossTileData != null && OtherLayer.CrossTileData.ParentLayerColumn >= 0))
                                HasClaimedCell = false;
                            else
                            {
                                if (OtherLayer.CrossTileData == null)
                                    OtherLayer.CrossTileData = new CrossTileLayerData();

                                CurColumns++;
                                HasClaimedCell = true;
                            }
                            if (!HasClaimedCell)
                                break;

                            CurCol++;
                        }

                        //if we haven't claimed enough to get all the way over while being rectangular, just stop
                        if (CurColumns <= MaxColumns)
                            break;

                        //then we can actually do it for real
                        CurCol = i2;
                        CurColumns = 1;
                        while (CurCol < CurrentWidthInTiles && CurColumns <= MaxColumns)
                        {
                            HasClaimedCell = false;
                            OtherTile = Tiles[CurRows][CurCol];

                            TileLayer OtherLayer = OtherTile.LayersThatCanIncludeNulls[LayerIndex];
                            if (OtherLayer == null || OtherLayer.TypeData.Type != FirstLayer.TypeData.Type || (OtherLayer.CrossTileData != null && OtherLayer.CrossTileData.ParentLayerColumn >= 0))
                                HasClaimedCell = false;
                            else
                            {
                                if (OtherLayer.CrossTileData == null)
                                    OtherLayer.CrossTileData = new CrossTileLayerData();

                                OtherLayer.CrossTileData.ParentLayerIndex = LayerIndex;
                                OtherLayer.CrossTileData.ParentLayerColumn = i2;
                                OtherLayer.CrossTileData.ParentLayerRow = CurRow;
                                OtherLayer.CrossTileData.ParentLayer = FirstLayer;
                                CurColumns++;
                                HasClaimedCell = true;
                            }
                            if (!HasClaimedCell)
                                break;

                            CurCol++;
                        }

                        MaxRows++;
                        CurRows++;
                    }

                    //We always dirty at least one above, but if we didn't actually match with anything, that's okay
                    if (MaxColumns > 1 || MaxRows > 1)
                    {
                        if (FirstLayer.CrossTileData == null)
                            FirstLayer.CrossTileData = new CrossTileLayerData();
                        FirstLayer.CrossTileData.NumberOfCrossTileColumns = MaxColumns;
                        FirstLayer.CrossTileData.NumberOfCrossTileRows = MaxRows;
                    }
                }
            }
        }
    }

    public ZenmevelPoint GetRandomMonsterSpawnerToWarpToNonSim()
    {
        //for when we're removing a tactical unit from here, and don't want to force the use of a normal landing spot
        workingEntities.Clear();
        GameEntity entity = null;
        for (int i = 0; i < GameEntities.Count; ++i)
        {
            entity = GameEntities[i];
            if (entity.GetIsConsideredAbsentFromChunk(AbsenteeType.FullSimulationChecking))
                continue;
            //special note: in the lines below, I use "StandardForChunk" rather than using the non-sim-distance settings
            //this is specifically so that we can be sure that we only pull things that are actually being spawned FROM sim distance spawners
            //Therefore the actual sim distance spawner system handles gems, etc. generation for those spawns
            //The only downside is that now players could potentially save their game state on the very tile that something just came out of a sim-distance spawner.  I think that's okay, though, it just means it lingers for a minute.
            //The alternative would be to have to make every single monster spawner have a different settings for what it deposits per non sim distance spawn vs. what it deposits when spawning within sim distance
            //  That's not something we have the time for, at the moment

            //special note #2: do not use GameEntityListingType or TileListingType for this, as this is not the time to be checking whether a given tile
            //should mark things as off the map or not.
            else if (entity.TypeData.ActorSubData != null && entity.TypeData.ActorSubData.MonsterSpawnerType == MonsterSpawnerType.StandardForChunk && !entity.CalculateIsBeingSuppressed())
                workingEntities.Add(entity);
        }

        if (workingEntities.Count > 0) //if we've not got any monster spawners, then we don't really have anywhere to move to
        {
            entity = workingEntities[Configuration.PermanentRandom.Next(0, workingEntities.Count)];
            workingEntities.Clear();
            return entity.CurrentLocation;
        }
        return ZenmevelPoint.ZeroZeroPoint;
    }

    public static ZenmevelPoint ConvertPointIntoTileCoordinates(int X, int Y)
    {
        X = X >> 6; //we're dividing by 64
        Y = Y >> 6;

        return ZenmevelPoint.Create(X, Y);
    }

    public Tile GetTileAtTileCoordinate(int Col, int Row)
    {
        if (Col < 0 || Row < 0 || Col >= CurrentWidthInTiles || Row >= CurrentHeightInTiles)
            return null;

        return Tiles[Row][Col];
    }
    public Tile GetTileAtPoint(int X, int Y)
    {
        X = X >> 6; //we're dividing by 64
        Y = Y >> 6;

        if (X < 0 || Y < 0 || X >= CurrentWidthInTiles || Y >= CurrentHeightInTiles)
            return null;

        return Tiles[Y][X]; //note that we flip the axes here
    }

    public ZenmevelPoint FindGameEntityToSpawnAt(bool CanSeedAtDifficultyShrine, bool CanSeedAtWindShelter, bool CanSeedAtMissionEntrance, bool CanSeedAtMissionTeleporter, bool CanSeedAtWarpGate, AbilityUseResult Result)
    {
        if (!Result.IsBeingGeneratedByThisProcess)
        {
            throw new Exception("Chunk.FindOutdoorPointToSpawnAt called when !should be reading from Result.EnterChunkLocationX|Y instead");
        }

        GameEntity Entity = null;
        for ( int i = 0; i < GameEntities.Count; ++i )
        {
            Entity = GameEntities[i];
            if ( CanSeedAtDifficultyShrine && Entity.TypeData.Type == GameEntityType.DifficultyShrine )
            {
                return Entity.CurrentLocation;
            }
            if ( CanSeedAtMissionEntrance && Entity.TypeData.StaticObjectSubData != null && Entity.TypeData.StaticObjectSubData.IsDoorToMissionArea )
            {
                if (Entity.TypeData.GetEntranceDefinitionByIndex(0) != null)
                    return Entity.TypeData.GetEntranceDefinitionByIndex(0).GetSpawnPoint(Entity);
                else
                    return Entity.CurrentLocation;
            }
            if (CanSeedAtMissionTeleporter && Entity.TypeData.StaticObjectSubData != null && Entity.TypeData.StaticObjectSubData.IsMissionExit)
            {
                return Entity.CurrentLocation;
            }
            if (CanSeedAtWarpGate)
            {
                switch (Entity.TypeData.Type)
                {
                    case GameEntityType.WarpGateNoWater:
                    case GameEntityType.WarpGateWaterOrNon:
                    case GameEntityType.WarpGateWaterOnly:
                        return Entity.CurrentLocation;
                    case GameEntityType.InteriorFastTravelExit:
                        break;
                }
            }
            if (CanSeedAtWindShelter && Entity.TypeData.Type == GameEntityType.WindShelter)
            {

                EntranceDefinition Definition = Entity.TypeData.GetEntranceDefinitionByIndex( 0 );
                if (Definition != null)
                    return Definition.GetSpawnPoint(Entity);
            }
        }
        for (int i = 0; i < GameEntities.Count; ++i)
        {
            Entity = GameEntities[i];
            if (Entity.TypeData.StaticObjectSubData == null || !Entity.TypeData.StaticObjectSubData.IsInteriorSideEntrance ||
                (Entity.TypeData.StaticObjectSubData.EntranceDefinitions == null || Entity.TypeData.StaticObjectSubData.EntranceDefinitions.Length == 0))
                continue;
            else
            {
                EntranceDefinition Definition = Entity.TypeData.GetEntranceDefinitionByIndex( 0 );
                if (Definition != null)
                    return Definition.GetSpawnPoint(Entity);
            }
        }

        return ZenmevelPoint.ZeroZeroPoint;
    }
    public ZenmevelPoint FindOutdoorPointToSpawnAt(TileBehaviorType BehaviorTypeToLookFor, bool IsFirstCall, AbilityUseResult Result)
    {
        if (!Result.IsBeingGeneratedByThisProcess)
        {
            throw new Exception("Chunk.FindOutdoorPointToSpawnAt called when !should be reading from Result.EnterChunkLocationX|Y instead");
        }

        ZenmevelPoint Output = ZenmevelPoint.ZeroZeroPoint;

        Tile FoundTile = FindTileWithBehaviorType(BehaviorTypeToLookFor, 2);
        if (FoundTile != null)
            return FoundTile.CalculateBottomCenterPoint();

        if (IsFirstCall)
        {
            if (Output.X <= 0 && BehaviorTypeToLookFor != TileBehaviorType.OutdoorWorldMapEntrance)
                Output = FindOutdoorPointToSpawnAt(TileBehaviorType.OutdoorWorldMapEntrance, false, Result);

            if (Output.X <= 0 && BehaviorTypeToLookFor != TileBehaviorType.OutdoorCrossChunkOutward)
                Output = FindOutdoorPointToSpawnAt(TileBehaviorType.OutdoorCrossChunkOutward, false, Result);

            if (Output.X <= 0 && BehaviorTypeToLookFor != TileBehaviorType.OutdoorCrossChunkInward)
                Output = FindOutdoorPointToSpawnAt(TileBehaviorType.OutdoorCrossChunkInward, false, Result);

            if (Output.X <= 0 && BehaviorTypeToLookFor != TileBehaviorType.WindstormLostAt)
                Output = FindOutdoorPointToSpawnAt(TileBehaviorType.WindstormLostAt, false, Result);
            
            if ( Output.X > 0 )
            {
                return Output;
            }
        }
        else
            return Output;

        ZenmevelDebugging.TellTheDeveloper("Unable to find spawn point in FindOutdoorPointToSpawnAt!");
        Output = FindFallbackSpawnPoint();

        return Output;
    }

    public Tile FindTileWithBehaviorType(TileBehaviorType BehaviorTypeToLookFor, int DoNotSearchWithinNColumnsOfEitherEdge)
    {
        Tile Matched;
        for (int r = 0; r < CurrentHeightInTiles; r++)
        {
            for (int c = DoNotSearchWithinNColumnsOfEitherEdge; c < CurrentWidthInTiles - DoNotSearchWithinNColumnsOfEitherEdge; c++)
            {
                Matched = Tiles[r][c];
                if (Matched.BehaviorType == BehaviorTypeToLookFor)
                    return Matched;
            }
        }
        return null;
    }
    public ZenmevelPoint FindFallbackSpawnPoint()
    {
        ZenmevelPoint Output;
        Tile Matched;
        for ( int CurRow = 0; CurRow < CurrentHeightInTiles; CurRow++ )
        {
            for ( int CurCol = 2; CurCol < CurrentWidthInTiles - 2; CurCol++ )
            {
                Matched = Tiles[CurRow][CurCol];
                if (Matched.BehaviorType == TileBehaviorType.EntitySeedSurfaceAny || Matched.BehaviorType == TileBehaviorType.EntitySeedSurfaceOrUndergroundAny|| Matched.BehaviorType == TileBehaviorType.EntitySeedUndergroundAny)
                {
                    Output.X = Matched.ColumnInChunk * Tile.TILE_WIDTH_AND_HEIGHT_IN_PIXELS + 32;
                    Output.Y = Matched.RowInChunk * Tile.TILE_WIDTH_AND_HEIGHT_IN_PIXELS + 64;
                    return Output;
                }
            }
        }
        Output = ZenmevelPoint.Create(256, 256);

        ZenmevelDebugging.TellTheDeveloper("Unable to find spawn point in FindFallbackSpawnPoint!");
        return Output;
    }

    public int ColdSeverity
    {
        get
        {
            if (Region == null || Metadata == null)
                return 0;
            else if (Metadata.DungeonNode.GetIsMissionStagingAreaNode())
                return 0;
            else if (Metadata.DungeonNode.NodeType == DungeonNodeType.GroundLevelTest)
                return 0;
            else
            {
                MissionTypeData Data = Metadata.DungeonNode.Dungeon.GetRelatedMissionTypeData(Region);
                if (Data != null)
                {
                    switch (Data.Type)
                    {
                        case MissionType.LavaEscapeInterior: case MissionType.LavaEscapeUnderground:
                            return 0;
                    }
                    
                }

                bool TreatAsHarsher = Metadata.DungeonNode.Dungeon.IsUnderground && !(Metadata.CalculateCurrentTopSolidPlatformPercentageAmountForUndergroundsOnly(Region) > 0);
                if (TreatAsHarsher)
                    return Region.TypeData.ColdSeverityAfterTopSolidPlatformsRunOut;
                else
                    return Region.TypeData.ColdSeverityBeforeTopSolidPlatformsRunOut;
            }
        }
    }

    public int HeatSeverity
    {
        get
        {
            if (Region == null || Metadata == null)
                return 0;
            else if (Metadata.DungeonNode.GetIsMissionStagingAreaNode())
                return 0;
            else if (Metadata.DungeonNode.NodeType == DungeonNodeType.GroundLevelTest)
                return 0;
            else
            {
                MissionTypeData Data = Metadata.DungeonNode.Dungeon.GetRelatedMissionTypeData(Region);
                if (Data != null)
                {
                    switch (Data.Type)
                    {
                        case MissionType.LavaEscapeInterior: case MissionType.LavaEscapeUnderground:
                            return 100;
                    }

                }

                bool TreatAsHarsher = Metadata.DungeonNode.Dungeon.IsUnderground && !(Metadata.CalculateCurrentTopSolidPlatformPercentageAmountForUndergroundsOnly(Region) > 0);
                if (TreatAsHarsher)
                    return Region.TypeData.HeatSeverityAfterTopSolidPlatformsRunOut;
                else
                    return Region.TypeData.HeatSeverityBeforeTopSolidPlatformsRunOut;
            }
        }
    }

    public void HandleAllTileNonSerializedLinking()
    {
        if (Tiles == null) return;
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerServer) return; //multiplayer servers don't use chunks at all, so we don't need this to run here

        for ( int i = 0; i < CurrentHeightInTiles; i++ )
        {
            for (int j = 0; j < CurrentWidthInTiles; j++)
            {
                Tiles[i][j].SetCrossTileLayerNonSerializedData(Tiles);
            }
        }
        
    }

    #region RESULTS ONLY Adding entities

    public GameEntity ResultGenerationOnly_AddNewEntityRandom(ZenmevelPoint Location, float StartingScale, MersenneTwister Random, params GameEntityType[] Types)
    {
        return ResultGenerationOnly_AddNewEntity(Types[Random.Next(0, Types.Length)], Location, StartingScale, Random);
    }

    public GameEntity ResultGenerationOnly_AddNewEntity(GameEntityType Type, ZenmevelPoint Location, float StartingScale, MersenneTwister Random)
    {
        return ResultGenerationOnly_AddNewEntity(Type, Location, StartingScale, Random, null, GuardianPowerProfessionType.None);
    }

    public GameEntity ResultGenerationOnly_AddNewEntity(GameEntityType Type, ZenmevelPoint Location, float StartingScale, GuardianPowerProfessionType OverridingProfessionType, MersenneTwister Random)
    {
        return ResultGenerationOnly_AddNewEntity(Type, Location, StartingScale, Random, null, OverridingProfessionType);
    }

    public GameEntity ResultGenerationOnly_AddNewEntity(GameEntityType Type, ZenmevelPoint Location, float StartingScale, GameEntity CreatedBy, ActorFacingDirection Facing, ActorImageStance Stance, float MovementDX, float MovementDY, GameEntity HomingTarget, MersenneTwister Random)
    {
#if DEBUG
        if (ShouldBeDumpedFromMemory)   ZenmevelDebugging.DebugBreakpointForDevOnly();
#endif
        if (ShouldBeDumpedFromMemory)
            ZenmevelDebugging.ProcessAssertionFailure("ResultGenerationOnly_AddNewEntity: this's ShouldBeDumpedFromMemory flag is set!");
        GameEntity entity = ResultGenerationOnly_AddNewEntity(Type, Location, StartingScale, Random, CreatedBy, GuardianPowerProfessionType.None);
        if (entity.TypeData.Category == GameEntityCategory.Actor)
        {
            entity.ActorInstanceSubData.SetFacing(Facing, /*ItsBecauseThisThingJustCouldntDoTheThingItWasToldToDo*/true);
            entity.ActorInstanceSubData.Stance = Stance;
        }
        entity.ActorInstanceSubData.TargetMovementDeltaX = MovementDX;
        entity.ActorInstanceSubData.TargetMovementDeltaY = MovementDY;
        entity.ActorInstanceSubData.PursuingTarget = HomingTarget;
        entity.ActorInstanceSubData.IsLockedOntoChaseTargetUntilWeDie = true;
        entity.ActorInstanceSubData.IsCurrentlyHoming = true;
        return entity;
    }

    public GameEntity ResultGenerationOnly_AddNewEntity(GameEntityType Type, ZenmevelPoint Location, float StartingScale, MersenneTwister Random, GameEntity CreatedBy)
    {
        return ResultGenerationOnly_AddNewEntity(Type, Location, StartingScale, Random, CreatedBy, GuardianPowerProfessionType.None);
    }

    public GameEntity ResultGenerationOnly_AddNewEntity(GameEntityType Type, ZenmevelPoint Location, float StartingScale, MersenneTwister Random, GameEntity CreatedBy, GuardianPowerProfessionType OverridingProfessionType)
    {
#if DEBUG
        if (ShouldBeDumpedFromMemory)   ZenmevelDebugging.DebugBreakpointForDevOnly();
#endif
        if (ShouldBeDumpedFromMemory)
            ZenmevelDebugging.ProcessAssertionFailure("ResultGenerationOnly_AddNewEntity: this's ShouldBeDumpedFromMemory flag is set!");

        List<int> WhitelistedPlayers = GetWhitelistedPlayerAccountIDsForPickup_Helper(Type);

        GameEntity NewEntity = GameEntity.CreateNew(World.Instance.GetNextGameEntityPrimaryKeyID(Type), Type, Location, StartingScale, CreatedBy, this, OverridingProfessionType);
        World.debugging_GetNextGameEntityPrimaryKeyID = false;

        if (WhitelistedPlayers != null)
        {
            NewEntity.ActorInstanceSubData.WhitelistedPlayerAccountIDsForPickup = WhitelistedPlayers;
        }

        NewEntity.PreloadAllImages();

        
        NewEntity.SetStatsAndOverridingTierIfNeeded();

        if (NewEntity.TypeData.SubExtraPieces != null)
        {
            GameEntityType[] TypesForSub = NewEntity.TypeData.SubExtraPieces;
            for (int i = 0; i < TypesForSub.Length; i++)
            {
                GameEntityTypeData SubType = GameEntityTypeData.Lookup[(int)TypesForSub[i]];
                if (SubType.ThisExtraPieceChanceOfBeingAdded < 100 && SubType.ThisExtraPieceChanceOfBeingAdded <= Random.Next(0, 100))
                    continue;
                ChunkGenOnly_AddExtraPiece(NewEntity, SubType.Type, NewEntity.CurrentLocation, StartingScale, SubType.ThisExtraPieceLocationOffsetX, SubType.ThisExtraPieceLocationOffsetY, Random, CreatedBy);
            }
        }

        NewEntity.ConstructNonSerializedData( Random, NewEntity.CurrentChunk.RandomSeedForGeneratingNonSerializedStuff );

        if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerClient )
            switch (NewEntity.TypeData.Type)
            {
                case GameEntityType.WarpGateNoWater:
                case GameEntityType.WarpGateWaterOrNon:
                case GameEntityType.WarpGateWaterOnly:
                    if ( Metadata != null && Metadata.DungeonNode != null && !Metadata.DungeonNode.HasWarpGate )
                    {
                        Metadata.DungeonNode.HasWarpGate = true;
                        if (Region != null)
                            Region.MarkInteriorAsNeedingToBeSavedToDisk();
                    }
                    break;

                case GameEntityType.InteriorFastTravelExit:
                    break;
            }


        if (NewEntity.TypeData.ActorSubData != null)
            NewEntity.OverridingAttackPower = NewEntity.TypeData.ActorSubData.StartingOverridingAttackPower;

        return NewEntity;
    }

    private List<int> GetWhitelistedPlayerAccountIDsForPickup_Helper( GameEntityType Type )
    {
        List<int> ToReturn = null;
        GameEntityTypeData EntityType = GameEntityTypeData.Lookup[(int)Type];
        if (EntityType.Category == GameEntityCategory.Actor && EntityType.ActorSubData.ShouldUseWhitelistedPlayerAccountIDsForPickup)
        {
            for (int i = 0; i < World.Instance.AllPlayerAccounts.Count; ++i)
            {
                PlayerAccount account = World.Instance.AllPlayerAccounts[i];
                if (!account.IsConnected)
                    continue;
                if (account.CurrentlyControlledEntity == null)
                    continue;
                if (account.CurrentlyControlledEntity.CurrentChunk == null)
                    continue;
                if (account.CurrentlyControlledEntity.CurrentChunk.ChunkPrimaryKeyID != this.ChunkPrimaryKeyID)
                    continue;

                if (ToReturn == null)
                    ToReturn = new List<int>();
                ToReturn.Add(account.PlayerPrimaryKeyID);
            }

            if (ToReturn == null)
            {
                ZenmevelDebugging.ProcessAssertionFailure("ResultGenerationOnly_AddNewEntity: tried to add entity with ShouldUseWhitelistedPlayerAccountIDsForPickup, but found no player accounts in the chunk!");
            }
        }
        return ToReturn;
    }

    private void ChunkGenOnly_AddExtraPiece(GameEntity ParentEntity, GameEntityType ExtraPieceType, ZenmevelPoint NewEntityLocation, float StartingScale, int XAdjustment, int YAdjustment, MersenneTwister Random, GameEntity CreatedBy)
    {
        NewEntityLocation.X = NewEntityLocation.X + XAdjustment;
        NewEntityLocation.Y = NewEntityLocation.Y + YAdjustment;

        GameEntity ExtraPiece = ResultGenerationOnly_AddNewEntity(ExtraPieceType, NewEntityLocation, StartingScale, Random, CreatedBy);
        ExtraPiece.ParentEntity = ParentEntity;
    }
    #endregion
}
