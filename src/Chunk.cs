/*
 * Answers grid and content questions about one chunk: its tile grid, its entities and the dungeon
 * node its Metadata points to. FindDistancesFromTilesNonSim runs a breadth-first wave from one or
 * more ending tiles toward a starting tile and writes each reached tile's step count into
 * DistanceFromWorkingTilesNonSim. GetTileDistance and GetTileDistanceDiagonal then read those
 * counts back to pick the lowest-valued neighbour. The wave uses the static workingTiles and
 * workingTiles2 lists through SetTileDistance and SwapWorkingTileLists, so every chunk shares them
 * and two waves must not run at once. The other members scan GameEntities with an absentee filter,
 * or switch on the dungeon node type to pick flags, message keys and music.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class Chunk
{
	
	public const float SECONDS_TO_KEEP_ALIVE_AFTER_LAST_PLAYER_LEAVES = 5.0f;
	public const float MINIMUM_REMAINING_CHUNK_WIDE_ILLUMINATION_SECONDS_FOR_FULL_LIGHT = 3.0f;
	public const int CHUNK_SERIALIZATION_VERSION = 18;
	
	public int ChunkPrimaryKeyID;
	/// <summary>
	/// Jagged grid indexed as Tiles[row][column], so every lookup here is written Tiles[Y][X];
	/// InitializeTilesAndSize builds it.
	/// </summary>
	public Tile[][] Tiles;
    
    public static GameImage CurrentMinimapImage = null;
    public static int CurrentMinimapImageInnerWidth = 0;
    public static int CurrentMinimapImageInnerHeight = 0;
    
    /// <summary>
    /// Shared random source; SetMusicFromDungeon reseeds it with the dungeon ID before each use, so
    /// the music chosen for a given dungeon repeats from call to call.
    /// </summary>
    public static MersenneTwister workingRandom = new MersenneTwister();
	public static readonly List<GameEntity> workingEntities = new List<GameEntity>();
	/// <summary>
	/// Frontier lists for the breadth-first wave: workingTiles holds the ring being expanded and
	/// workingTiles2 collects the next ring. They are static, so all chunks share them.
	/// </summary>
	public static List<Tile> workingTiles = new List<Tile>();
	public static List<Tile> workingTiles2 = new List<Tile>();
	private static readonly List<Tile> tempTileResultList_Tiles = new List<Tile>();
    private static readonly List<GameEntity> tempGameEntityResultList_Entities = new List<GameEntity>();
	private static Color[] currentMinimapBaseTextureWithCurrentPOIStatus = null;
	public static List<Tile> TilesNearFocalPoint = new List<Tile>();
    
	private static int EntityCollisionCheckCycleNonSim = 0;
    private static MersenneTwister workingPopulationRandom = new MersenneTwister();
    
	public static GameEntityType[] LandMonsterNestTypes = new GameEntityType[] { GameEntityType.MonsterNest, GameEntityType.MonsterNest2, GameEntityType.MonsterNestBird };
	public static GameEntityType[] InvincibleLandMonsterNestTypes = new GameEntityType[] { GameEntityType.InvincibleMonsterNest };
	public static GameEntityType[] UnderwaterMonsterNestTypes = new GameEntityType[] { GameEntityType.UnderwaterMonsterNest };
	
	/// <summary>
	/// Maps a seeding type to one of the chunk's tile lists. Null comes back both for
	/// AbsolutelyAnywhere and for any value not listed, so callers must handle null.
	/// </summary>
	public List<Tile> GetTilesToSeedOnForSeedingType(EntitySeedingType SeedingType)
	{
		switch (SeedingType)
		{
		case EntitySeedingType.AbsolutelyAnywhere:
			return null;
		case EntitySeedingType.AnyEntitySurfaceOrUndergroundSeedSpot:
			return entitySeedAllSurfaceOrUndergroundTiles;
		case EntitySeedingType.AnyEntitySurfaceSeedSpot:
			return entitySeedAllSurfaceTiles;
		case EntitySeedingType.AnyEntityUndergroundSeedSpot:
			return entitySeedAllUndergroundTiles;
		case EntitySeedingType.InteractiveEntitySurfaceOrUndergroundSeedSpotOnly:
			return entitySeedInteractiveSurfaceOrUndergroundTiles;
		case EntitySeedingType.InteractiveEntitySurfaceSeedSpotOnly:
			return entitySeedInteractiveSurfaceTiles;
		case EntitySeedingType.InteractiveEntityUndergroundSeedSpotOnly:
			return entitySeedInteractiveUndergroundTiles;
		}
		return null;
	}
	
	/// <summary>
	/// Returns true when the wave grown outward from EndingTiles reaches StartingTile, and false
	/// when the wave dies out first. Ending tiles get distance 0 and each ring adds one, so a
	/// walker on StartingTile can step to ever lower values to reach an end tile. Example with no
	/// obstacles: an end tile at column 5 and a start at column 7 on the same row give column 5 = 0
	/// and column 6 = 1, and expanding column 6 touches column 7, so it returns true. StartingTile
	/// itself never receives a value.
	/// </summary>
	public bool FindDistancesFromTilesNonSim(GameEntity PathingEntity, GameEntity TargetEntity, Tile StartingTile, params Tile[] EndingTiles)
	{
		if (PathingEntity == null)
			return false;
		
		// Computed once, because the same collision type is tested against every tile below.
		PlayerCollisionType PathingType = PathingEntity.CalculatePlayerCollisionType();
		
		workingTiles.Clear();
		workingTiles2.Clear();

		// assign building distances
		Tile T;
		int RowLoop;
		int ColumnLoop;
		GameEntity entityOnThisTile;
		int entCounter = 0;
		for (RowLoop = 0; RowLoop < CurrentHeightInTiles; RowLoop++)
		{
			for (ColumnLoop = 0; ColumnLoop < CurrentWidthInTiles; ColumnLoop++)
			{
				T = Tiles[RowLoop][ColumnLoop];
                // -1 marks an open, unvisited tile and -1000 a blocked one. Both are negative, so
                // the readers' >= 0 test skips both, and SetTileDistance only claims tiles still
                // at -1.
                T.DistanceFromWorkingTilesNonSim = -1;
				if (T.GetBasicWouldEntityCollideWithLayers(PathingEntity.TypeData.CollisionProfile, PathingType))
                    T.DistanceFromWorkingTilesNonSim = -1000;
				else
				{
					if (T.GameEntitiesWithCollisionFootprintOnThisTile != null)
					{
						for (int i = 0; i < T.GameEntitiesWithCollisionFootprintOnThisTile.Count; ++i)
						{
							entityOnThisTile = T.GameEntitiesWithCollisionFootprintOnThisTile[i];
							// The pathing entity and the target are skipped so that neither blocks
							// its own path; otherwise a tile under the target could never be
							// entered.
							if (PathingEntity == entityOnThisTile)
								continue;
							if (TargetEntity == entityOnThisTile)
								continue;
							// entCounter is passed by ref and carries over across every tile and
							// entity in this scan.
							if (PathingEntity.IsValidToCollideWithOtherEntity(entityOnThisTile, entityOnThisTile.CurrentLocation, false, CollisionType.WithActor, CollisionFlags.None, ref entCounter))
							{
								T.DistanceFromWorkingTilesNonSim = -1000;
								// One colliding entity is enough to block the tile, so the rest of
								// that tile's list is not checked.
								break;
							}
						}
					}
				}
			}
		}

		workingTiles.Clear();
		workingTiles2.Clear();
		
		bool Done = false;
		int CurrentDistance = 0;
		// Every ending tile is seeded at distance 0. Tiles already marked -1000 are not seeded,
		// because SetTileDistance only claims -1 tiles. If an ending tile is the starting tile,
		// the search finishes at once and returns true.
		for (int i = 0; i < EndingTiles.Length; ++i)
		{
			T = EndingTiles[i];
			Done = SetTileDistance(T.ColumnInChunk, T.RowInChunk, StartingTile, CurrentDistance);
			if (Done)
				break;
		}
		
		// Moves the seeds into workingTiles and leaves workingTiles2 empty for ring 1.
		SwapWorkingTileLists();
		
		CurrentDistance++;
		
		// Ends when the start is reached or a ring adds no new tiles. An empty ring means
		// StartingTile is cut off, and the method returns false.
		while (workingTiles.Count != 0 && !Done)
		{
			
			for (int i = 0; i < workingTiles.Count; ++i)
			{
				T = workingTiles[i];
				// Only the four side neighbours are expanded, so distances count orthogonal steps;
				// diagonal moves are judged later by GetTileDistanceDiagonal.
				Done = SetTileDistance(T.ColumnInChunk - 1, T.RowInChunk, StartingTile, CurrentDistance);
				if (Done)
					break;
				Done = SetTileDistance(T.ColumnInChunk + 1, T.RowInChunk, StartingTile, CurrentDistance);
				if (Done)
					break;
				Done = SetTileDistance(T.ColumnInChunk, T.RowInChunk - 1, StartingTile, CurrentDistance);
				if (Done)
					break;
				Done = SetTileDistance(T.ColumnInChunk, T.RowInChunk + 1, StartingTile, CurrentDistance);
				if (Done)
					break;
			}
			
			if (Done)
				break;
			
			CurrentDistance++;
			SwapWorkingTileLists();
		}
		
		// The shared lists are emptied so they don't keep this chunk's tiles for the next caller;
		// the distances stay on the tiles for the readers.
		workingTiles.Clear();
		workingTiles2.Clear();
		
		return Done;
	}

    /// <summary>
    /// Returns the first match in GameEntities order, or null when none passes both the type and
    /// the absentee filter.
    /// </summary>
    public GameEntity FindFirstGameEntityOfType(GameEntityType Type, AbsenteeType AbsenteeType)
    {
        GameEntity e = null;

        for (int i = 0; i < GameEntities.Count; ++i)
        {
            e = GameEntities[i];
            if (e.TypeData.Type != Type)
                continue;
            if (e.GetIsConsideredAbsentFromChunk(AbsenteeType))
                continue;
            return e;
        }
        return null;
    }

    /// <summary>
    /// Returns the entity that matches Type and is not absent under AbsenteeType whose centre of
    /// mass is nearest to Point. Returns null if there is none.
    /// </summary>
    public GameEntity FindClosestGameEntityOfType(GameEntityType Type, ZenmevelPoint Point, AbsenteeType AbsenteeType)
    {
        GameEntity closest = null;
        int shortestDistanceFound = -1;
        for (int i = 0; i < GameEntities.Count; ++i)
        {
            GameEntity e = GameEntities[i];
            if (e.TypeData.Type != Type || e.GetIsConsideredAbsentFromChunk(AbsenteeType))
                continue;
            // This is an approximate distance, so a slightly farther entity can win when two are
            // near each other. On equal values the earlier entity is kept, because the comparison
            // is strict.
            int distance = Mat.ApproxDistanceBetweenPointsFast(Point, e.CalculateCenterOfMass(0));
            // The closest == null test accepts the first candidate whatever the -1 starting value
            // is.
            if (closest == null || distance < shortestDistanceFound)
            {
                closest = e;
                shortestDistanceFound = distance;
            }
        }
        return closest;
    }

    /// <summary>
    /// Counts entities of Type that are not absent under AbsenteeType; zero when none qualify.
    /// </summary>
    public int GetCountOfEntitiesOfType(GameEntityType Type, AbsenteeType AbsenteeType)
    {
        int ReturnValue = 0;
        GameEntity e = null;

        for (int i = 0; i < GameEntities.Count; ++i)
        {
            e = GameEntities[i];
            if (e.TypeData.Type != Type)
                continue;
            if (e.GetIsConsideredAbsentFromChunk(AbsenteeType))
                continue;
            ++ReturnValue;
        }
        return ReturnValue;
    }

    /// <summary>
    /// Called for one neighbour of a frontier tile. It returns true only when (X, Y) is the
    /// starting tile, and that check comes before the bounds test. Off-grid, null or already-valued
    /// tiles (an earlier ring's count or -1000) are left alone. Because only -1 tiles are claimed,
    /// each tile is queued at most once and gets the lowest ring number that reaches it.
    /// </summary>
    public bool SetTileDistance(int X, int Y, Tile StartingTile, int CurrentDistance)
	{
		if (StartingTile.RowInChunk == Y && StartingTile.ColumnInChunk == X)
			return true;
		if (X < 0 || X >= CurrentWidthInTiles || Y < 0 || Y >= CurrentHeightInTiles)
			return false;
		Tile T = Tiles[Y][X];
		if (T == null)
			return false;
        if (T.DistanceFromWorkingTilesNonSim != -1)
			return false;
		T.DistanceFromWorkingTilesNonSim = CurrentDistance;
		workingTiles2.Add(T);
		return false;
	}
	
	/// <summary>
	/// Promotes the next ring to current. It clears the list that now holds the old ring so the
	/// next round starts from an empty collector.
	/// </summary>
	public void SwapWorkingTileLists()
	{
		List<Tile> temp = workingTiles;
		workingTiles = workingTiles2;
		workingTiles2 = temp;
		workingTiles2.Clear();
	}
	
	/// <summary>
	/// Resolves tile layers whose type says to copy from a neighbour. Full passes repeat while any
	/// SetLayerTileType call returns true, capped at 1000 passes. Rows are scanned top to bottom,
	/// so a value taken from the row below can depend on a tile that is only settled later in the
	/// same pass; the extra passes let such values spread.
	/// </summary>
	public void HandleAnyChunkCellCopies()
	{
		Tile CurrentTile = null;
		TileLayer Layer;
		TileLayerTypeData TypeData;
		Tile T;
		bool Found;
		int AddedCount = 0;
		int loopCount = 0;
		
		// AddedCount is reset each pass; the loop stops on a pass in which no SetLayerTileType
		// call returned true, or after 1000 passes.
		do
		{
			AddedCount = 0;
			++loopCount;
			for (int RowLoop = 0; RowLoop < CurrentHeightInTiles; RowLoop++)
			{
				for (int ColumnLoop = 0; ColumnLoop < CurrentWidthInTiles; ColumnLoop++)
				{
					CurrentTile = Tiles[RowLoop][ColumnLoop];
					for (int i = 0; i < CurrentTile.LayersThatCanIncludeNulls.Length; ++i)
					{
						Layer = CurrentTile.LayersThatCanIncludeNulls[i];
						if (Layer == null)
							continue;
						switch (Layer.TypeData.Type)
						{
						// Row 0 has no row above, so the layer is left as it is there.
						case TileLayerType.CopyBGFromTileAbove:
							if (RowLoop <= 0)
								break;
							T = Tiles[RowLoop - 1][ColumnLoop];
							TypeData = T.GetLayerTypeData(TileLayerFunction.BG);
							if (CurrentTile.SetLayerTileType(TypeData.Type))
								++AddedCount;
							break;
						// The bottom row has no row below, so the layer is left as it is there.
						case TileLayerType.CopyBGFromTileBelow:
							if (RowLoop >= CurrentHeightInTiles - 1)
								break;
							T = Tiles[RowLoop + 1][ColumnLoop];
							TypeData = T.GetLayerTypeData(TileLayerFunction.BG);
							if (CurrentTile.SetLayerTileType(TypeData.Type))
								++AddedCount;
							break;
						// Tries above, then left, then right; the tile below is never tried. The
						// first neighbour whose BG type isn't None wins, even when
						// SetLayerTileType returns false for it.
						case TileLayerType.CopyBGFromFirstNonEmptySide:
							Found = false;
							if (RowLoop > 0)
							{
								T = Tiles[RowLoop - 1][ColumnLoop];
								TypeData = T.GetLayerTypeData(TileLayerFunction.BG);
								if (TypeData.Type != TileLayerType.None)
								{
									Found = true;
									if (CurrentTile.SetLayerTileType(TypeData.Type))
										++AddedCount;
								}
							}
							if (!Found && ColumnLoop > 0)
							{
								T = Tiles[RowLoop][ColumnLoop - 1];
								TypeData = T.GetLayerTypeData(TileLayerFunction.BG);
								if (TypeData.Type != TileLayerType.None)
								{
									Found = true;
									if (CurrentTile.SetLayerTileType(TypeData.Type))
										++AddedCount;
								}
							}
							if (!Found && ColumnLoop < CurrentWidthInTiles - 1)
							{
								T = Tiles[RowLoop][ColumnLoop + 1];
								TypeData = T.GetLayerTypeData(TileLayerFunction.BG);
								if (TypeData.Type != TileLayerType.None)
								{
									Found = true;
									if (CurrentTile.SetLayerTileType(TypeData.Type))
										++AddedCount;
								}
							}
							break;
						// A neighbour qualifies when its CenterWater layer has any WaterType other
						// than None. Order is above, then left, then right.
						case TileLayerType.CopyCenterWaterFromTileAboveIfWaterOrLava:
							Found = false;
							if (RowLoop > 0)
							{
								T = Tiles[RowLoop - 1][ColumnLoop];
								TypeData = T.GetLayerTypeData(TileLayerFunction.CenterWater);
								if (TypeData.CollisionProfile.WaterType != WaterType.None)
								{
									// Found is set only when SetLayerTileType returns true, so if
									// the value is not applied the next side is still tried,
									// unlike in the BG case above.
									if (CurrentTile.SetLayerTileType(TypeData.Type))
									{
										Found = true;
										++AddedCount;
									}
								}
							}
							if (!Found && ColumnLoop > 0)
							{
								T = Tiles[RowLoop][ColumnLoop - 1];
								TypeData = T.GetLayerTypeData(TileLayerFunction.CenterWater);
								if (TypeData.CollisionProfile.WaterType != WaterType.None)
								{
									if (CurrentTile.SetLayerTileType(TypeData.Type))
									{
										Found = true;
										++AddedCount;
									}
								}
							}
							if (!Found && ColumnLoop < CurrentWidthInTiles - 1)
							{
								T = Tiles[RowLoop][ColumnLoop + 1];
								TypeData = T.GetLayerTypeData(TileLayerFunction.CenterWater);
								if (TypeData.CollisionProfile.WaterType != WaterType.None)
								{
									if (CurrentTile.SetLayerTileType(TypeData.Type))
									{
										Found = true;
										++AddedCount;
									}
								}
							}
							break;
						}
					}
				}
			}
		}
		while (AddedCount > 0 && loopCount < 1000);
	}
	
	/// <summary>
	/// Reads the values left by FindDistancesFromTilesNonSim. It replaces lowestP when (X, Y) is on
	/// the grid and holds a non-negative distance below lowestPValue. The caller seeds lowestPValue
	/// high and calls this once per neighbour, keeping the best tile seen. Unvisited (-1) and
	/// blocked (-1000) tiles never win.
	/// </summary>
	public void GetTileDistance(int X, int Y, ref Tile lowestP, ref int lowestPValue)
	{
		if (X < 0 || X >= CurrentWidthInTiles || Y < 0 || Y >= CurrentHeightInTiles)
			return;
		Tile t = Tiles[Y][X];
        if (t.DistanceFromWorkingTilesNonSim >= 0 && t.DistanceFromWorkingTilesNonSim < lowestPValue)
		{
			lowestP = t;
            lowestPValue = t.DistanceFromWorkingTilesNonSim;
		}
	}
	
	/// <summary>
	/// Same as GetTileDistance, but the diagonal step from Source is also refused when a tile
	/// sharing that corner is off-grid or has no distance. Source is only read.
	/// </summary>
	public void GetTileDistanceDiagonal(int X, int Y, ref Tile lowestP, ref int lowestPValue, ref Tile Source)
	{
		if (X < 0 || X >= CurrentWidthInTiles || Y < 0 || Y >= CurrentHeightInTiles)
			return;
		Tile t = Tiles[Y][X];
        if (t.DistanceFromWorkingTilesNonSim >= 0 && t.DistanceFromWorkingTilesNonSim < lowestPValue)
        {
            if (!IsTileDistanceDiagonalBlocked(Source.ColumnInChunk, Source.RowInChunk, X, Y))
            {
                lowestP = t;
                lowestPValue = t.DistanceFromWorkingTilesNonSim;
            }
        }
	}
	
	/// <summary>
	/// Checks the two tiles beside both the source and the diagonal target: one in the source's
	/// column on the target's side and one in the source's row on the target's side. Example:
	/// source (4,4) and target (5,5) test (4,5) and (5,4). An off-grid tile, or a negative distance
	/// on either tile, counts as blocked. Equal rows or columns fall into the else branches, so
	/// this is meant for diagonal targets.
	/// </summary>
	public bool IsTileDistanceDiagonalBlocked(int SourceX, int SourceY, int TargetX, int TargetY)
	{
		int X1 = 3000;
		int Y1 = 3000;
		int X2 = 3000;
		int Y2 = 3000;
		if (SourceY < TargetY)
		{
			if (SourceX > TargetX)
			{
				X1 = SourceX;
				Y1 = SourceY + 1;
				X2 = SourceX - 1;
				Y2 = SourceY;
			}
			else
			{
				X1 = SourceX;
				Y1 = SourceY + 1;
				X2 = SourceX + 1;
				Y2 = SourceY;
			}
		}
		else
		{
			if (SourceX > TargetX)
			{
				X1 = SourceX;
				Y1 = SourceY - 1;
				X2 = SourceX - 1;
				Y2 = SourceY;
			}
			else
			{
				X1 = SourceX;
				Y1 = SourceY - 1;
				X2 = SourceX + 1;
				Y2 = SourceY;
			}
		}
		if (X1 < 0 || Y1 < 0 || X1 >= CurrentWidthInTiles || Y1 >= CurrentHeightInTiles)
			return true;
		if (X2 < 0 || Y2 < 0 || X2 >= CurrentWidthInTiles || Y2 >= CurrentHeightInTiles)
			return true;
        return Tiles[Y1][X1].DistanceFromWorkingTilesNonSim < 0 || Tiles[Y2][X2].DistanceFromWorkingTilesNonSim < 0;
	}
	
	/// <summary>
	/// A chunk is invalid when no tile lets this entity stand without colliding. The answer is
	/// cached on the first call, so later calls return it whichever entity they pass. A zero-sized
	/// grid is reported invalid before the cache is consulted.
	/// </summary>
	public bool CalculateChunkIsInvalid(GameEntity Entity)
	{
		if (CurrentWidthInTiles == 0 || CurrentHeightInTiles == 0)
			return true;
        if (hasCheckedIfChunkIsInvalid)
			return IsChunkIsInvalid;
		
		hasCheckedIfChunkIsInvalid = true;
		
        PlayerCollisionType PathingType = Entity.CalculatePlayerCollisionType();

        Tile T;
		for (int RowLoop = 0; RowLoop < CurrentHeightInTiles; RowLoop++)
		{
			for (int ColumnLoop = 0; ColumnLoop < CurrentWidthInTiles; ColumnLoop++)
			{
				T = Tiles[RowLoop][ColumnLoop];
				// The first passable tile settles the answer as valid, so the full scan happens
				// only for chunks with no passable tile.
				if (T.GetBasicWouldEntityCollideWithLayers(Entity.TypeData.CollisionProfile, PathingType) == false)
				{
					IsChunkIsInvalid = false;
					return false;
				}
			}
		}
		
		IsChunkIsInvalid = true;
		return true;
	}
	
    /// <summary>
    /// True for tutorial chunks and for the five node types listed; false when Metadata or its
    /// DungeonNode is missing.
    /// </summary>
    public bool IsUnderIlariProtection
    {
        get
        {
            if (Metadata == null)
            {
                return false;
            }
            if (Metadata.DungeonNode == null)
            {
                return false;
            }
            if (Metadata.DungeonNode.IsTutorialChunk)
            {
                return true;
            }
            switch (Metadata.DungeonNode.NodeType)
            {
                case DungeonNodeType.GroundLevelSettlement:
                case DungeonNodeType.GroundLevelPotentialWindshelter:
                case DungeonNodeType.GroundLevelTest:
                case DungeonNodeType.GroundLevelActualWindshelter:
                case DungeonNodeType.UndergroundNeutralIlariStone:
                    return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Requires both a rescue flag from this or the previous sim step and a containing mission;
    /// either one alone gives false.
    /// </summary>
    public bool GetIsNPCBeingRescuedHere()
    {
        if (HadNPCBeingRescuedLastSimStep || HadNPCBeingRescuedThisSimStep)
        {
            if (GetContainingMissionOrNull() != null)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Any missing link from Metadata to Dungeon gives false rather than throwing.
    /// </summary>
    public bool GetIsGroundLevelChunk()
    {
        if (Metadata == null)
        {
            return false;
        }
        if (Metadata.DungeonNode == null)
        {
            return false;
        }
        if (Metadata.DungeonNode.Dungeon == null)
        {
            return false;
        }
        return Metadata.DungeonNode.Dungeon.IsGroundLevel;
    }
    
    /// <summary>
    /// Counts how many ancestor dungeons lie above this one by following ParentDungeonID until it
    /// is negative or unknown to the Region, capped at 100 steps. Example: parent 7, whose parent
    /// is 3, whose parent is -1, gives 2. Only Metadata is null-checked; DungeonNode and Dungeon
    /// are expected to be set.
    /// </summary>
    public int CalculateDistanceFromGroundLevelDungeon()
    {
        if (Metadata == null)
        {
            return 0;
        }
        int ReturnValue = 0;
        int ParentID = Metadata.DungeonNode.Dungeon.ParentDungeonID;
        DungeonMetadata CurrentDungeon = null;
        int safetyCounter = 0;
        while (ParentID >= 0 && safetyCounter < 100)
        {
            CurrentDungeon = this.Region.FindDungeonByID(ParentID);
            if (CurrentDungeon == null)
            {
                break;
            }
            ReturnValue = ReturnValue + 1;
            ParentID = CurrentDungeon.ParentDungeonID;
            safetyCounter++;
        }
        return ReturnValue;
    }

    /// <summary>
    /// True whenever the message-key method returns a non-empty key, so the key method alone
    /// decides whether doors are locked.
    /// </summary>
    public bool CalculateAreUnexploredDoorsLocked()
    {
        return CalculateUnexploredDoorsLockedMessageType() != "";
    }

    /// <summary>
    /// Locked door and stairwell rooms give the door-locked key and boss rooms give the boss key.
    /// Rescue rooms give a key only while a rescue is active here; any other node gives an empty
    /// string.
    /// </summary>
    public string CalculateUnexploredDoorsLockedMessageType()
    {
        if (Metadata == null)
        {
            return "";
        }
        switch (Metadata.DungeonNode.NodeType)
        {
            case DungeonNodeType.InteriorLockedDoorRoom1:
            case DungeonNodeType.InteriorLockedDoorRoom2:
            case DungeonNodeType.InteriorLockedDoorRoom3:
            case DungeonNodeType.InteriorLockedDoorRoom4:
            case DungeonNodeType.InteriorLockedDoorRoom5:
            case DungeonNodeType.InteriorLockedDoorRoom6:
            case DungeonNodeType.InteriorLockedStairwellUp1:
            case DungeonNodeType.InteriorLockedStairwellUp2:
            case DungeonNodeType.InteriorLockedStairwellUp3:
            case DungeonNodeType.InteriorLockedStairwellUp4:
            case DungeonNodeType.InteriorLockedStairwellUp5:
            case DungeonNodeType.InteriorLockedStairwellUp6:
                return "MessageDoorLocked";
            case DungeonNodeType.GroundLevelOutdoorBoss:
            case DungeonNodeType.UndergroundBoss:
            case DungeonNodeType.UndergroundBossGangChamber:
            case DungeonNodeType.UndergroundStealthBoss:
            case DungeonNodeType.UndergroundUmbraVortexChamber:
            case DungeonNodeType.InteriorBossGangRoom:
            case DungeonNodeType.InteriorGeneralBoss:
            case DungeonNodeType.InteriorLieutenantBoss:
            case DungeonNodeType.InteriorOverlordBoss:
            case DungeonNodeType.InteriorStealthBoss:
                return "MessageEntranceBlockedByBoss";
            case DungeonNodeType.InteriorNPCRescueMission:
            case DungeonNodeType.UndergroundNPCRescueMission:
                if (GetIsNPCBeingRescuedHere())
                {
                    return "MessageEntranceBlockedBecauseRescuingNPC";
                }
                break;
        }
        return "";
    }

    /// <summary>
    /// True whenever the warp-gate message key is non-empty.
    /// </summary>
    public bool CalculateAreWarpGatesBlocked()
    {
        return CalculateWarpGatesBlockedMessageType() != "";
    }

    /// <summary>
    /// Same boss and rescue cases as the unexplored-door check, but without the locked door and
    /// stairwell rooms.
    /// </summary>
    public string CalculateWarpGatesBlockedMessageType()
    {
        if (Metadata == null)
        {
            return "";
        }
        switch (Metadata.DungeonNode.NodeType)
        {
            case DungeonNodeType.GroundLevelOutdoorBoss:
            case DungeonNodeType.UndergroundBoss:
            case DungeonNodeType.UndergroundBossGangChamber:
            case DungeonNodeType.UndergroundStealthBoss:
            case DungeonNodeType.UndergroundUmbraVortexChamber:
            case DungeonNodeType.InteriorBossGangRoom:
            case DungeonNodeType.InteriorGeneralBoss:
            case DungeonNodeType.InteriorLieutenantBoss:
            case DungeonNodeType.InteriorOverlordBoss:
            case DungeonNodeType.InteriorStealthBoss:
                return "MessageEntranceBlockedByBoss";
            case DungeonNodeType.InteriorNPCRescueMission:
            case DungeonNodeType.UndergroundNPCRescueMission:
                if (GetIsNPCBeingRescuedHere())
                {
                    return "MessageEntranceBlockedBecauseRescuingNPC";
                }
                break;
        }
        return "";
    }

    /// <summary>
    /// Only rescue nodes with an active rescue lock every door; all other nodes return false.
    /// </summary>
    public bool CalculateAreAllDoorsLocked()
    {
        if (Metadata == null)
        {
            return false;
        }
        switch (Metadata.DungeonNode.NodeType)
        {
            case DungeonNodeType.InteriorNPCRescueMission:
            case DungeonNodeType.UndergroundNPCRescueMission:
                if (GetIsNPCBeingRescuedHere())
                {
                    return true;
                }
                break;
        }
        return false;
    }
    
    /// <summary>
    /// Message key to pair with CalculateAreAllDoorsLocked; it uses the same rescue-only condition.
    /// </summary>
    public string CalculateAllDoorsLockedMessageType()
    {
        if (Metadata == null)
        {
            return "";
        }
        switch (Metadata.DungeonNode.NodeType)
        {
            case DungeonNodeType.InteriorNPCRescueMission:
            case DungeonNodeType.UndergroundNPCRescueMission:
                if (GetIsNPCBeingRescuedHere())
                {
                    return "MessageEntranceBlockedBecauseRescuingNPC";
                }
                break;
        }
        return "";
    }
    
    /// <summary>
    /// Returns true at the first entity that is present under full simulation checking and whose
    /// type data counts it as a switch.
    /// </summary>
    public bool CalculateIsAtLeastOneUnactivatedSwitchInChunk()
    {
        GameEntity e = null;
        for (int i = 0; i < GameEntities.Count; ++i)
        {
            e = GameEntities[i];
            if (e.GetIsConsideredAbsentFromChunk(AbsenteeType.FullSimulationChecking))
                continue;
            if (e.TypeData.CountsAsSwitchForSwitchRoom)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Counts spell actors. It uses the LessPessimisticForSimulationWaitsToHearFromServer absentee
    /// mode, while the other entity checks here use FullSimulationChecking.
    /// </summary>
    public int CalculateCountOfUnresolvedSpellsInChunk()
    {
        int ReturnValue = 0;
        GameEntity e = null;
        for (int i = 0; i < GameEntities.Count; ++i)
        {
            e = GameEntities[i];
            if (!e.TypeData.CollisionProfile.IsSpellActorForCollisions)
                continue;
            if (e.GetIsConsideredAbsentFromChunk(AbsenteeType.LessPessimisticForSimulationWaitsToHearFromServer))
                continue;
            ReturnValue = ReturnValue + 1;
        }
        return ReturnValue;
    }

    /// <summary>
    /// Stops at the first present red or blue puzzle planet.
    /// </summary>
    public bool CalculateIsAtLeastOnePuzzlePlanetInChunk()
    {
        GameEntity e = null;
        for (int i = 0; i < GameEntities.Count; ++i)
        {
            e = GameEntities[i];
            if (e.GetIsConsideredAbsentFromChunk(AbsenteeType.FullSimulationChecking))
                continue;
            switch (e.TypeData.Type)
            {
                case GameEntityType.PuzzlePlanetBlue:
                case GameEntityType.PuzzlePlanetRed:
                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// False while any spell is unresolved. Otherwise true only when exactly one colour is present.
    /// Examples: 3 red and 0 blue give true, 2 red and 1 blue give false, and no planets give
    /// false.
    /// </summary>
    public bool CalculateAreAllPuzzlePlanetsInChunkTheSameType()
    {
        int SpellCount = CalculateCountOfUnresolvedSpellsInChunk();
        if (SpellCount > 0)
        {
            return false;
        }
        int CountOfRed = 0;
        int CountOfBlue = 0;
        CalculateCountOfPuzzlePlanets(out CountOfRed, out CountOfBlue);
        if (CountOfRed == 0 && CountOfBlue > 0)
        {
            return true;
        }
        if (CountOfBlue == 0 && CountOfRed > 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Both counts start at zero and only present planets are counted, so other entity types leave
    /// them unchanged.
    /// </summary>
    public void CalculateCountOfPuzzlePlanets(out int CountOfRed, out int CountOfBlue)
    {
        CountOfRed = 0;
        CountOfBlue = 0;
        GameEntity e = null;
        for (int i = 0; i < GameEntities.Count; ++i)
        {
            e = GameEntities[i];
            if (e.GetIsConsideredAbsentFromChunk(AbsenteeType.FullSimulationChecking))
                continue;
            switch (e.TypeData.Type)
            {
                case GameEntityType.PuzzlePlanetRed:
                    CountOfRed = CountOfRed + 1;
                    break;
                case GameEntityType.PuzzlePlanetBlue:
                    CountOfBlue = CountOfBlue + 1;
                    break;
            }
        }
    }

    /// <summary>
    /// Only entities with character sub-data and a BossType other than None count.
    /// </summary>
    public bool CalculateIsAtLeastOneBossInChunk()
    {
        GameEntity e = null;
        for (int i = 0; i < GameEntities.Count; ++i)
        {
            e = GameEntities[i];
            if (e.GetIsConsideredAbsentFromChunk(AbsenteeType.FullSimulationChecking))
                continue;
            if (e.CharacterInstanceSubData == null)
                continue;
            if (e.CharacterInstanceSubData.BossType == BossType.None)
                continue;
            return true;
        }
        return false;
    }

    /// <summary>
    /// True at the first present entity of any of the six listed vein types.
    /// </summary>
    public bool CalculateContainsGemVein()
    {
        GameEntity e = null;
        for (int i = 0; i < GameEntities.Count; ++i)
        {
            e = GameEntities[i];
            if (e.GetIsConsideredAbsentFromChunk(AbsenteeType.FullSimulationChecking))
                continue;
            switch (e.TypeData.Type)
            {
                case GameEntityType.BlueSapphireVein:
                case GameEntityType.GreenJadeVein:
                case GameEntityType.PurpleDispersiaVein:
                case GameEntityType.RedRubyVein:
                case GameEntityType.WhiteOpalVein:
                case GameEntityType.YellowCitrineVein:
                    return true;
            }
        }
        return false;
    }

    public bool CalculateContainsWindShelter()
    {
        GameEntity e = null;
        for (int i = 0; i < GameEntities.Count; ++i)
        {
            e = GameEntities[i];
            if (e.GetIsConsideredAbsentFromChunk(AbsenteeType.FullSimulationChecking))
                continue;
            if (e.TypeData.Type == GameEntityType.WindShelter)
                return true;
        }
        return false;
    }
    
    /// <summary>
    /// Picks MusicFromDungeon from the dungeon node, and does nothing on a multiplayer server or
    /// without Metadata. Branches are tried in order: boss chunk, settlement, battleground, other
    /// ground level, interior, and finally underground. Reseeding first makes each random pick
    /// depend only on the dungeon ID.
    /// </summary>
    public void SetMusicFromDungeon()
    {
        if (Metadata == null)
        {
            return;
        }
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerServer)
        {
            return;
        }
        Chunk.workingRandom.ReinitializeWithSeed(Metadata.DungeonNode.Dungeon.DungeonID);
        if (Metadata.DungeonNode.IsBossChunk)
        {
            switch (Metadata.DungeonNode.NodeType)
            {
                case DungeonNodeType.InteriorOverlordBoss:
                    MusicFromDungeon = MusicTypeData.Lookup[(int)MusicType.OverlordBossBattle];
                    break;
                case DungeonNodeType.InteriorLieutenantBoss:
                    MusicFromDungeon = MusicTypeData.Lookup[(int)MusicType.LieutenantBattleTheme];
                    break;
                default:
                    if (Metadata.DungeonNode.Dungeon.IsUnderground)
                    {
                        MusicFromDungeon = MusicTypeData.UndergroundBossMusic[Chunk.workingRandom.Next(0, MusicTypeData.UndergroundBossMusic.Count)];
                    }
                    else if (Metadata.DungeonNode.Dungeon.IsInterior)
                    {
                        MusicFromDungeon = MusicTypeData.InteriorBossMusic[Chunk.workingRandom.Next(0, MusicTypeData.InteriorBossMusic.Count)];
                    }
                    else
                    {
                        MusicFromDungeon = MusicTypeData.SurfaceBossMusic[Chunk.workingRandom.Next(0, MusicTypeData.SurfaceBossMusic.Count)];
                    }
                    break;
            }
        }
        else if (Metadata.DungeonNode.NodeType == DungeonNodeType.GroundLevelSettlement)
        {
            // The easy theme plays only when the whole Region to Continent chain exists and the
            // continent has no overlord name; a missing link falls back to the settlement theme.
            if (Region != null && Region.SuperRegion != null && Region.SuperRegion.Continent != null && Region.SuperRegion.Continent.GetNameOfEvilOverlordOrNull() == null)
            {
                MusicFromDungeon = MusicTypeData.Lookup[(int)MusicType.EasyRockTheme];
            }
            else
            {
                MusicFromDungeon = MusicTypeData.Lookup[(int)MusicType.SettlementTheme];
            }
        }
        else if (Metadata.DungeonNode.NodeType == DungeonNodeType.GroundLevelMutualBaseAttackBattleground)
        {
            MusicFromDungeon = MusicTypeData.Lookup[(int)MusicType.BattlefieldTheme];
        }
        else if (GetIsGroundLevelChunk())
        {
            // Uses the region's surface list when it has one and Wilderness otherwise.
            if (Region.TypeData.MusicTypesSurface != null)
            {
                MusicFromDungeon = MusicTypeData.Lookup[(int)Region.TypeData.MusicTypesSurface[Chunk.workingRandom.Next(0, Region.TypeData.MusicTypesSurface.Length)]];
            }
            else
            {
                MusicFromDungeon = MusicTypeData.Lookup[(int)MusicType.Wilderness];
            }
        }
        else if (Metadata.DungeonNode.Dungeon.IsInterior)
        {
            if (Metadata.DungeonNode.HasBeenDestroyed)
            {
                MusicFromDungeon = MusicTypeData.Lookup[(int)MusicType.InteriorQuiet];
            }
            else
            {
                bool FoundValue = false;
                // The two maze styles override node-based music for interiors that are not
                // destroyed; FoundValue records that an override was applied.
                switch (Metadata.DungeonNode.Dungeon.Style)
                {
                    case DungeonGenerationStyle.InteriorEvilOverlordMazeWithMultipleWings:
                        MusicFromDungeon = MusicTypeData.Lookup[(int)MusicType.OverlordLairTheme2];
                        FoundValue = true;
                        break;
                    case DungeonGenerationStyle.InteriorEvilLieutenantMazeWithMultipleWings:
                        MusicFromDungeon = MusicTypeData.Lookup[(int)MusicType.OverlordLairTheme1];
                        FoundValue = true;
                        break;
                }
                if (FoundValue == false)
                {
                    switch (Metadata.DungeonNode.NodeType)
                    {
                        // Basements and down stairwells inside an interior take the region's
                        // underground music rather than its interior music.
                        case DungeonNodeType.InteriorBasement:
                        case DungeonNodeType.InteriorStairwellDown:
                            MusicFromDungeon = MusicTypeData.Lookup[(int)Region.TypeData.MusicTypesUnderground[Chunk.workingRandom.Next(0, Region.TypeData.MusicTypesUnderground.Length)]];
                            break;
                        default:
                            MusicFromDungeon = MusicTypeData.Lookup[(int)Region.TypeData.MusicTypesInterior[Chunk.workingRandom.Next(0, Region.TypeData.MusicTypesInterior.Length)]];
                            break;
                    }
                }
            }
        }
        else
        {
            MusicFromDungeon = MusicTypeData.Lookup[(int)Region.TypeData.MusicTypesUnderground[Chunk.workingRandom.Next(0, Region.TypeData.MusicTypesUnderground.Length)]];
        }
        // Tutorial chunks get the intro music when no usable music was chosen, or when the dungeon
        // is ground level with a negative ParentMissionTypeID. Other chunks keep what was chosen
        // above.
        if (MusicFromDungeon == null || MusicFromDungeon.Type == MusicType.None || (Metadata.DungeonNode.Dungeon.IsGroundLevel && Metadata.DungeonNode.Dungeon.ParentMissionTypeID < 0))
        {
            if (Metadata.DungeonNode.IsTutorialChunk)
            {
                MusicFromDungeon = MusicTypeData.Lookup[(int)MusicType.IntroMission];
            }
        }
    }

    /// <summary>
    /// Replaces the whole grid with new Tile objects, each given this chunk and its own row and
    /// column. Rows are the outer array, matching the Tiles[Y][X] indexing used above. Pixel size
    /// is tile count times the tile edge, so 10 tiles give 10 * TILE_WIDTH_AND_HEIGHT_IN_PIXELS.
    /// </summary>
    public void InitializeTilesAndSize(int Width, int Height)
    {
        CurrentWidthInTiles = Width;
        CurrentHeightInTiles = Height;
        CurrentWidthInPixels = Width * Tile.TILE_WIDTH_AND_HEIGHT_IN_PIXELS;
        CurrentHeightInPixels = Height * Tile.TILE_WIDTH_AND_HEIGHT_IN_PIXELS;
        Tiles = new Tile[CurrentHeightInTiles][];
        for (int RowLoop = 0; RowLoop < CurrentHeightInTiles; RowLoop++)
        {
            Tiles[RowLoop] = new Tile[CurrentWidthInTiles];
            for (int ColumnLoop = 0; ColumnLoop < CurrentWidthInTiles; ColumnLoop++)
                Tiles[RowLoop][ColumnLoop] = new Tile(this, RowLoop, ColumnLoop);
        }
    }
}
