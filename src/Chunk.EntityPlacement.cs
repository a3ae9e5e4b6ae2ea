/*
 * Handles placement and lookup for one chunk's tile grid and entities. It registers entities
 * restored during result playback, finds tiles under a rectangle, finds entities whose collision
 * rectangles overlap one, decides whether the chunk is fully dark for the local player, and seeds
 * the starting world events. The largest part is the randomized search for a spawn point (warp
 * gates and general entities), which can draw its candidates from a focal-point cache filled
 * beforehand. Several query methods return shared scratch lists (tempTileResultList_Tiles,
 * tempGameEntityResultList_Entities) that the next call clears. workingTiles is shared scratch,
 * and TilesNearFocalPoint is used and then emptied by the next location search.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public partial class Chunk
{
    /// <summary>
    /// Attaches an entity that already has a primary key to this chunk. It asserts the chunk is not
    /// flagged for dumping and rejects non-positive IDs. It then assigns the chunk, preloads images
    /// and builds the non-serialized data from the chunk's seed. The last call reads
    /// NewEntity.CurrentChunk, so it relies on the chunk assignment just above it.
    /// </summary>
    public void ResultPlaybackOnly_AddExistingEntity( GameEntity NewEntity )
    {
        if ( ShouldBeDumpedFromMemory )
            ZenmevelDebugging.ProcessAssertionFailure( "ResultPlaybackOnly_AddExistingEntity: this's ShouldBeDumpedFromMemory flag is set!" );

        // IDs of zero or below are logged to an info file and then thrown, so the failing value is
        // recorded even if the exception is caught.
        if ( NewEntity.PrimaryKeyID <= 0 )
        {
            Configuration.WriteToInfoFile( "NegativeOneInvestigation.txt", "ResultPlaybackOnly_AddExistingEntity:" + NewEntity.PrimaryKeyID );
            throw new Exception( "ResultPlaybackOnly_AddExistingEntity:" + NewEntity.PrimaryKeyID );
        }

        NewEntity.SetCurrentChunk( this, false, false );

        NewEntity.PreloadAllImages();
        NewEntity.ConstructNonSerializedData( Configuration.PermanentRandom, NewEntity.CurrentChunk.RandomSeedForGeneratingNonSerializedStuff );
    }

    /// <summary>
    /// Returns null when the ID is not in GameEntitiesByID. It asserts (but still proceeds) if the
    /// chunk is flagged for dumping.
    /// </summary>
    public GameEntity GetEntityByPrimaryKeyID( long PrimaryKeyID )
    {
        if ( ShouldBeDumpedFromMemory )
            ZenmevelDebugging.ProcessAssertionFailure( "GetEntityByPrimaryKeyID: this's ShouldBeDumpedFromMemory flag is set!" );

        if ( GameEntitiesByID.ContainsKey( PrimaryKeyID ) )
            return GameEntitiesByID[PrimaryKeyID];
        else
            return null;
    }

    /// <summary>
    /// The returned list is the shared tempTileResultList_Tiles, cleared on every call. Callers
    /// must finish with it before calling again. A chunk with no Tiles yields that empty list.
    /// </summary>
    public List<Tile> GetAllTilesOverlappedByRectangle( ZenmevelRectangle Rectangle )
    {
        List<Tile> toReturn = tempTileResultList_Tiles;
        toReturn.Clear();
        if ( this.Tiles == null )
            return toReturn;

        // Shifting right by 6 divides by the 64-pixel tile size, rounding down. For X=100 and
        // Right=200 the columns are 1 to 3 (100>>6=1, 200>>6=3).
        int startingColumn = Rectangle.X >> 6;
        int endingColumn = Rectangle.Right >> 6;
        int startingRow = Rectangle.Y >> 6;
        int endingRow = Rectangle.Bottom >> 6;

        // Each index is clamped into the grid. X=-500 gives -8, which becomes column 0, so a
        // rectangle off the edge still maps to edge tiles. The IntersectsWith test below drops
        // them if they are not actually touched.
        if ( startingColumn < 0 )
            startingColumn = 0;
        else if ( startingColumn >= CurrentWidthInTiles )
            startingColumn = CurrentWidthInTiles - 1;

        if ( endingColumn < 0 )
            endingColumn = 0;
        else if ( endingColumn >= CurrentWidthInTiles )
            endingColumn = CurrentWidthInTiles - 1;

        if ( startingRow < 0 )
            startingRow = 0;
        else if ( startingRow >= CurrentHeightInTiles )
            startingRow = CurrentHeightInTiles - 1;

        if ( endingRow < 0 )
            endingRow = 0;
        else if ( endingRow >= CurrentHeightInTiles )
            endingRow = CurrentHeightInTiles - 1;

        Tile tile;

        for ( int Y = startingRow; Y <= endingRow; Y++ )
        {
            for ( int X = startingColumn; X <= endingColumn; X++ )
            {
                // The grid is indexed row first, then column.
                tile = this.Tiles[Y][X];

                // The coarse index range can include a tile the rectangle only reaches at an edge
                // or not at all. The exact bounds test filters those out.
                if ( !Rectangle.IntersectsWith( tile.BoundsInWorldCoordinates ) )
                    continue;

                toReturn.Add( tile );
            }
        }

        return toReturn;
    }

    /// <summary>
    /// Same range computation as GetAllTilesOverlappedByRectangle, but it returns on the first tile
    /// that has a BG layer and intersects, so it allocates and fills no list.
    /// </summary>
    public bool GetDoesRectangleOverlapAnyBackgroundTiles( ZenmevelRectangle Rectangle )
    {
        if ( this.Tiles == null )
            return false;

        int startingColumn = Rectangle.X >> 6;
        int endingColumn = Rectangle.Right >> 6;
        int startingRow = Rectangle.Y >> 6;
        int endingRow = Rectangle.Bottom >> 6;

        if ( startingColumn < 0 )
            startingColumn = 0;
        else if ( startingColumn >= CurrentWidthInTiles )
            startingColumn = CurrentWidthInTiles - 1;

        if ( endingColumn < 0 )
            endingColumn = 0;
        else if ( endingColumn >= CurrentWidthInTiles )
            endingColumn = CurrentWidthInTiles - 1;

        if ( startingRow < 0 )
            startingRow = 0;
        else if ( startingRow >= CurrentHeightInTiles )
            startingRow = CurrentHeightInTiles - 1;

        if ( endingRow < 0 )
            endingRow = 0;
        else if ( endingRow >= CurrentHeightInTiles )
            endingRow = CurrentHeightInTiles - 1;

        //process the BG tiles next
        Tile tile;
        TileLayerTypeData layerData;

        for ( int Y = startingRow; Y <= endingRow; Y++ )
        {
            for ( int X = startingColumn; X <= endingColumn; X++ )
            {
                tile = Tiles[Y][X];

                // The cheap layer check runs before the rectangle test, so tiles without a BG
                // layer never pay for the intersection.
                layerData = tile.GetLayerTypeData( TileLayerFunction.BG );
                if ( layerData.Type == TileLayerType.None )
                    continue;

                if ( !Rectangle.IntersectsWith( tile.BoundsInWorldCoordinates ) )
                    continue;

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns true on the first intersecting tile that is not completely empty, in any layer. It
    /// returns false when Tiles is null or nothing matches.
    /// </summary>
    public bool GetDoesRectangleOverlapAnyNonEmptyTiles( ZenmevelRectangle Rectangle )
    {
        if ( this.Tiles == null )
            return false;

        int startingColumn = Rectangle.X >> 6;
        int endingColumn = Rectangle.Right >> 6;
        int startingRow = Rectangle.Y >> 6;
        int endingRow = Rectangle.Bottom >> 6;

        if ( startingColumn < 0 )
            startingColumn = 0;
        else if ( startingColumn >= CurrentWidthInTiles )
            startingColumn = CurrentWidthInTiles-1;

        if ( endingColumn < 0 )
            endingColumn = 0;
        else if ( endingColumn >= CurrentWidthInTiles )
            endingColumn = CurrentWidthInTiles - 1;

        if ( startingRow < 0 )
            startingRow = 0;
        else if ( startingRow >= CurrentHeightInTiles )
            startingRow = CurrentHeightInTiles - 1;

        if ( endingRow < 0 )
            endingRow = 0;
        else if ( endingRow >= CurrentHeightInTiles )
            endingRow = CurrentHeightInTiles - 1;

        Tile tile;

        for ( int Y = startingRow; Y <= endingRow; Y++ )
        {
            for ( int X = startingColumn; X <= endingColumn; X++ )
            {
                tile = this.Tiles[Y][X];

                if ( tile.GetIsCompletelyEmpty() )
                    continue;

                if ( !Rectangle.IntersectsWith( tile.BoundsInWorldCoordinates ) )
                    continue;

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Finds entities whose Regular collision rectangle for CollisionType intersects the search
    /// rectangle. It looks only at entities listed in the footprint lists of TilesToSearch. The
    /// result is the shared tempGameEntityResultList_Entities, which
    /// GetAllEntitiesWhoseCollisionRectanglesOverlapRectangleOnly also reuses.
    /// </summary>
    public List<GameEntity> GetAllEntitiesWhoseCollisionRectanglesOverlap( ZenmevelRectangle SearchingEntityRectangle, ZenmevelPoint SearchingEntityPoint, GameEntityTypeData SearchingEntityTypeData, List<Tile> TilesToSearch, CollisionType CollisionType )
    {
        // Each call takes a new cycle number, wrapping to 0 after 20,000,000. Stamping visited
        // entities with it lets an entity that spans several tiles be evaluated once per call,
        // without clearing flags afterwards.
        EntityCollisionCheckCycleNonSim++;
        if ( EntityCollisionCheckCycleNonSim > 20000000 )
            EntityCollisionCheckCycleNonSim = 0;
        List<GameEntity> toReturn = tempGameEntityResultList_Entities;
        toReturn.Clear();

        Tile tile;
        GameEntity otherEntity;

        for ( int I = 0; I < TilesToSearch.Count; I++ )
        {
            tile = TilesToSearch[I];

            if ( tile.GameEntitiesWithCollisionFootprintOnThisTile == null )
                continue;

            for ( int J = 0; J < tile.GameEntitiesWithCollisionFootprintOnThisTile.Count; J++ )
            {
                otherEntity = tile.GameEntitiesWithCollisionFootprintOnThisTile[J];

                // The entity was already seen through an earlier tile in this call.
                if ( otherEntity.LastChunkToEntityCollisionCheckCycleNonSim == EntityCollisionCheckCycleNonSim )
                    continue;
                otherEntity.LastChunkToEntityCollisionCheckCycleNonSim = EntityCollisionCheckCycleNonSim;

                // A type-level pre-filter that uses the searcher's point and type data. It is
                // checked before the more specific rectangle test.
                if ( !otherEntity.GetIsThereAnyChanceOfIntersectionBetweenThisEntityAndAnotherEntityType( SearchingEntityPoint, SearchingEntityTypeData ) )
                    continue;

                // Entities counted as absent for blocking purposes are never reported as
                // overlapping.
                if ( otherEntity.GetIsConsideredAbsentFromChunk( AbsenteeType.CollisionsWhereOtherEntitiesShouldNotBeBlockedByMe ) )
                    continue;

                if ( SearchingEntityRectangle.IntersectsWith( otherEntity.GetCollisionRectangle( CollisionType, CollisionFlavor.Regular ) ) )
                {
                    // The cycle stamp already keeps repeats out, so this linear Contains only
                    // reports to the developer if a duplicate still reaches this point.
                    if ( toReturn.Contains( otherEntity ) )
                        ZenmevelDebugging.TellTheDeveloper( "Entity would be added twice in GetAllEntitiesWhoseCollisionRectanglesOverlap!" );
                    else
                        toReturn.Add( otherEntity );
                }
            }
        }

        return toReturn;
    }

    /// <summary>
    /// Same walk as the method above, minus the type-based pre-filter, for callers that only have a
    /// rectangle. It shares the same cycle counter and result list.
    /// </summary>
    public List<GameEntity> GetAllEntitiesWhoseCollisionRectanglesOverlapRectangleOnly( ZenmevelRectangle SearchingEntityRectangle, List<Tile> TilesToSearch, CollisionType CollisionType )
    {
        EntityCollisionCheckCycleNonSim++;
        if ( EntityCollisionCheckCycleNonSim > 20000000 )
            EntityCollisionCheckCycleNonSim = 0;
        List<GameEntity> toReturn = tempGameEntityResultList_Entities;
        toReturn.Clear();

        Tile tile;
        GameEntity otherEntity;

        for ( int I = 0; I < TilesToSearch.Count; I++ )
        {
            tile = TilesToSearch[I];

            if ( tile.GameEntitiesWithCollisionFootprintOnThisTile == null )
                continue;

            for ( int J = 0; J < tile.GameEntitiesWithCollisionFootprintOnThisTile.Count; J++ )
            {
                otherEntity = tile.GameEntitiesWithCollisionFootprintOnThisTile[J];

                if ( otherEntity.LastChunkToEntityCollisionCheckCycleNonSim == EntityCollisionCheckCycleNonSim )
                    continue;
                otherEntity.LastChunkToEntityCollisionCheckCycleNonSim = EntityCollisionCheckCycleNonSim;

                if ( otherEntity.GetIsConsideredAbsentFromChunk( AbsenteeType.CollisionsWhereOtherEntitiesShouldNotBeBlockedByMe ) )
                    continue;

                if ( SearchingEntityRectangle.IntersectsWith( otherEntity.GetCollisionRectangle( CollisionType, CollisionFlavor.Regular ) ) )
                {
                    if ( toReturn.Contains( otherEntity ) )
                        ZenmevelDebugging.TellTheDeveloper( "Entity would be added twice in GetAllEntitiesWhoseCollisionRectanglesOverlap!" );
                    else
                        toReturn.Add( otherEntity );
                }
            }
        }

        return toReturn;
    }

    /// <summary>
    /// Returns true only when nothing lights the chunk. It returns false on a server, at game
    /// start, with no controlled entity, or when the player has a light-emitting enchant, any tile
    /// is sky-empty or light-emitting, or any entity has a positive light intensity. The tile scan
    /// covers the whole grid and assumes Tiles is populated.
    /// </summary>
    public bool CalculateIsCompletelyDarkRoomForLocalPlayerNonSim()
    {
        if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerServer ) //servers don't use sight for anything aside from directions, for now
            return false;
        if ( Game.Instance.RunStatus == RunStatus.GameStart )
            return false;

        GameEntity playerChar = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity;
        if ( playerChar == null )
            return false;

        // Any light-emitting condition on the player ends the check immediately, before the full
        // grid scan.
        OngoingCondition condition;
        if ( playerChar.OngoingConditions != null )
        {
            for ( int I = 0; I < playerChar.OngoingConditions.Count; I++ )
            {
                condition = playerChar.OngoingConditions[I];
                if ( condition.TypeData.IsLightEmittingEnchant )
                    return false;
            }
        }

        Tile tile;
        for ( int Y = 0; Y < CurrentHeightInTiles; Y++ )
        {
            for ( int X = 0; X < CurrentWidthInTiles; X++ )
            {
                tile = Tiles[Y][X];
                
                //note that there is NO WAY to have blue skies in here, because
                //we won't generate that without absolutely nothing remotely in
                //the sky sections.
                if ( tile.GetIsEmptyForSkyPurposes() )
                    return false;

                if ( tile.GetHasLightEmittingTile() )
                    return false;
            }
        }

        // Every entity in the chunk is checked, not just visible ones. A single light source with
        // intensity above 0 makes the room not dark.
        for ( int I = 0; I < GameEntities.Count; I++ )
        {
            if ( GameEntities[I].TypeData.LightSourceIntensity > 0 )
                return false;
        }

        return true;
    }

    /// <summary>
    /// Runs the one-time seeding of starting world events for the whole world. It does so only from
    /// a chunk in the region at world map 0,0 whose dungeon node is a ground-level settlement or
    /// test node. Every earlier check returns quietly; only a multiplayer server reaching the
    /// seeding step throws.
    /// </summary>
    public void CheckForSeedInitialWorldEvents()
    {
        if ( this.Region == null )
            return;
        if ( World.Instance.HasSeededInitialWorldEvents ) //if this flag is on, do nothing
            return;
        if ( this.Region.WorldMapCoordinateX != 0 || this.Region.WorldMapCoordinateY != 0 ) //NOTE: if you change this to be something else, remember that you have to special-case the world map being uninitialized!
            return;

        if ( Metadata == null || Metadata.DungeonNode == null )
            return;
        if ( Metadata.DungeonNode.NodeType != DungeonNodeType.GroundLevelSettlement && Metadata.DungeonNode.NodeType != DungeonNodeType.GroundLevelTest ) //to keep consistent results at core 0,0
            return;

        if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerServer )
            throw new Exception( "Error: server trying to run a world that has not had its initial world event seeding yet, not MP-safe; initial world needs to be created and run in single player at least until that point before it can be run in multiplayer." );

        // The seeded flag and the save request are set before the events are added, so the world
        // is marked as seeded and due for saving from this point on.
        World.Instance.HasSeededInitialWorldEvents = true;
        Game.Instance.NeedToSaveWorldToDisk = true;

        World.Instance.AddDefaultStartingWorldEvents();
    }

    /// <summary>
    /// Picks a spawn point and gate type for a warp gate. It tries up to four searches of 400 tries
    /// each: the environment-specific type in a normal spot, the same type anywhere, then
    /// WarpGateWaterOrNon in a normal spot, then WaterOrNon anywhere. Dungeons with a parent
    /// mission (ID of 0 or more) get (-1,-1) and type None.
    /// </summary>
    public ZenmevelPoint GetRandomLocationAndTypeForWarpGate( out GameEntityType GateEntityType, MersenneTwister Random )
    {
        GateEntityType = GameEntityType.None;
        if ( Metadata.DungeonNode.Dungeon.ParentMissionID >= 0 )
            return ZenmevelPoint.Create( -1, -1 );

        // Only the Ocean and OceanShallows region types mark the area as water.
        bool shouldNotPlaceInTheWater = false;
        switch ( Region.TypeData.Type )
        {
            case RegionType.Ocean:
            case RegionType.OceanShallows:
                shouldNotPlaceInTheWater = true;
                break;
        }

        // Interior dungeons inside ocean regions still get the no-water gate.
        if ( shouldNotPlaceInTheWater && !Metadata.DungeonNode.Dungeon.IsInterior )
            GateEntityType = GameEntityType.WarpGateWaterOnly;
        else
            GateEntityType = GameEntityType.WarpGateNoWater;
        
        //try in a regular spot
        ZenmevelPoint result = GetRandomLocationForNewEntityOfType( GateEntityType, FindLocationType.NonBossORNPC, CollisionFlags.None, PlayerCollisionType.None, 400, true, SortMethod.Random, Override.None, Random );
        // Success is tested as X > 0. The failure result is (-1,-1), and a point with X of 0 would
        // also count as a failure.
        if ( result.X > 0 )
            return result;

        //and then in a bad spot if the first try doesn't work
        result = GetRandomLocationForNewEntityOfType( GateEntityType, FindLocationType.NonBossORNPC, CollisionFlags.None, PlayerCollisionType.None, 400, false, SortMethod.Random, Override.ForceAbsolutelyAnywhere, Random );
        if ( result.X > 0 )
            return result;

        //if we get here... First see if we should swap the gate type entirely
        if ( GateEntityType != GameEntityType.WarpGateWaterOrNon )
            GateEntityType = GameEntityType.WarpGateWaterOrNon;

        //try in a regular spot
        result = GetRandomLocationForNewEntityOfType( GateEntityType, FindLocationType.NonBossORNPC, CollisionFlags.None, PlayerCollisionType.None, 400, true, SortMethod.Random, Override.None, Random );
        if ( result.X > 0 )
            return result;

        //and then in a bad spot if the first try doesn't work
        result = GetRandomLocationForNewEntityOfType( GateEntityType, FindLocationType.NonBossORNPC, CollisionFlags.None, PlayerCollisionType.None, 400, false, SortMethod.Random, Override.ForceAbsolutelyAnywhere, Random );
        if ( result.X > 0 )
            return result;

        // Reaching here means all four searches failed. GateEntityType is left as
        // WarpGateWaterOrNon, so callers must judge success from the returned point.
        return result; //invalid
    }

    /// <summary>
    /// Convenience overload for callers with no preferred spot. ZeroZeroPoint fails the core
    /// overload's StartingLocation.X &gt; 0 test, so random scatter never tries a given start. The
    /// collision rectangle comes from the type at origin and scale 1 for its starting collision
    /// type.
    /// </summary>
    public ZenmevelPoint GetRandomLocationForNewEntityOfType( GameEntityType GameEntityType, FindLocationType FindType, CollisionFlags CollisionFlags, PlayerCollisionType PlayerCollisionType, int NumberOfTriesAllowed, bool CollideWithTileBehaviorTypes, SortMethod SortMethod, Override Override, MersenneTwister Random )
    {
        GameEntityTypeData gameEntityTypeData = GameEntityTypeData.Lookup[(int)GameEntityType];
        CollisionType collisionType = gameEntityTypeData.WithWorldStartingCollisionType;
        SeedAvailability seedAvailability = SeedAvailability.AccessibleOnly;
        // Once the chunk has finished generating, inaccessible tiles become eligible. During
        // generation only accessible ones are.
        if ( this.HasFinishedBeingGenerated )
            seedAvailability = SeedAvailability.CanBeSeededOnInaccessible;

        return GetRandomLocationForNewEntityOfType( 
            gameEntityTypeData.GetCollisionRectangle( 0, 0, 1f, 1f, collisionType, CollisionFlavor.Regular ),
            gameEntityTypeData,
            seedAvailability,
            FindType,
            ZenmevelPoint.ZeroZeroPoint,
            collisionType,
            CollisionFlags,
            PlayerCollisionType,
            NumberOfTriesAllowed,
            CollideWithTileBehaviorTypes,
            SortMethod,
            Override,
            Random );
    }

    /// <summary>
    /// Same as the overload above, but passes the caller's StartingLocation. The core search tries
    /// it once, and only in random-scatter mode.
    /// </summary>
    public ZenmevelPoint GetRandomLocationForNewEntityOfType( GameEntityType GameEntityType, FindLocationType FindType, ZenmevelPoint StartingLocation, CollisionFlags CollisionFlags, PlayerCollisionType PlayerCollisionType, int NumberOfTriesAllowed, bool CollideWithTileBehaviorTypes, SortMethod SortMethod, Override Override, MersenneTwister Random )
    {
        GameEntityTypeData gameEntityTypeData = GameEntityTypeData.Lookup[(int)GameEntityType]; 
        CollisionType collisionType = gameEntityTypeData.WithWorldStartingCollisionType;
        SeedAvailability seedAvailability = SeedAvailability.AccessibleOnly;
        if ( this.HasFinishedBeingGenerated )
            seedAvailability = SeedAvailability.CanBeSeededOnInaccessible;

        return GetRandomLocationForNewEntityOfType( 
            gameEntityTypeData.GetCollisionRectangle( 0, 0, 1f, 1f, collisionType, CollisionFlavor.Regular ),
            gameEntityTypeData,
            seedAvailability,
            FindType,
            StartingLocation,
            collisionType,
            CollisionFlags,
            PlayerCollisionType,
            NumberOfTriesAllowed,
            CollideWithTileBehaviorTypes,
            SortMethod,
            Override,
            Random );
    }

    /// <summary>
    /// Core spawn search. It enforces the per-chunk cap, builds candidate tiles from the focal
    /// cache or the seeding type's tile list, and drops tiles too narrow for the entity. It orders
    /// the candidates by SortMethod and then tests proposals against chunk margins, tile collisions
    /// and entity collisions. It returns the first passing point, or (-1,-1).
    /// </summary>
    public ZenmevelPoint GetRandomLocationForNewEntityOfType( ZenmevelRectangle CollisionRectangle, GameEntityTypeData TypeData, SeedAvailability SeedAvailability, FindLocationType FindType, ZenmevelPoint StartingLocation, CollisionType Collision, CollisionFlags CollisionFlags, PlayerCollisionType PlayerCollisionType, int NumberOfTriesAllowed, bool CollideWithTileBehaviorTypes, SortMethod SortMethod, Override Override, MersenneTwister Random )
    {
        StartingLocation.SnapYToTileOffset();
        // With MaxNumberPerChunk = 2, finding the second existing entity of this type brings the
        // count to 2 and the search fails at once.
        if ( TypeData.MaxNumberPerChunk > 0 ) //if this thing has a limit, just check the chunk's current count to make sure we aren't past it
        {
            int count = 0;
            for ( int I = 0; I < GameEntities.Count; I++ )
            {
                if ( GameEntities[I].TypeData.Type == TypeData.Type )
                {
                    count++;
                    if ( count >= TypeData.MaxNumberPerChunk )
                        return ZenmevelPoint.Create( -1, -1 );
                }
            }
        }

        // Half the collision width is used to center the rectangle on the proposed X. A width of
        // 100 gives 50.
        int entityMidpoint = CollisionRectangle.Width >> 1;

        ZenmevelRectangle testingRectangle;
        List<Tile> localTiles;
        Tile tile;
        List<GameEntity> localEntities;
        GameEntity localEntity;
        bool result;

        CollisionType playerCollisionType = TypeData.WithWorldStartingCollisionType;
        // ForceAbsolutelyAnywhere replaces the type's own seeding type, which changes both the
        // tile list used and whether StartingLocation is honored.
        EntitySeedingType localSeedingType = ( Override == Override.ForceAbsolutelyAnywhere ) ? ( EntitySeedingType.AbsolutelyAnywhere ) : ( TypeData.CollisionProfile.SeedingType );
        // workingTiles is shared scratch, also used by FillContiguousSeedReadyTilesNearFocalPoint,
        // so it is rebuilt from scratch here.
        workingTiles.Clear();

        //use the cache this time
        if ( TilesNearFocalPoint.Count > 0 )
        {
            Tile localTile;
            for ( int I = 0; I < TilesNearFocalPoint.Count; I++ )
            {
                localTile = TilesNearFocalPoint[I];
                if ( localTile.CurrentChunk != this )
                    continue;
                workingTiles.Add( localTile );
            }

            TilesNearFocalPoint.Clear();
        }
        else
        {
            // A null list leaves workingTiles empty, which leads to random scatter. A non-null but
            // empty list means no eligible tile, so the search fails immediately.
            List<Tile> allowedTiles = GetTilesToSeedOnForSeedingType( localSeedingType );
            if ( allowedTiles != null )
            {
                Tile localTile;
                for ( int I = 0; I < allowedTiles.Count; I++ )
                {
                    localTile = allowedTiles[I];
                    workingTiles.Add( localTile );
                }

                if ( workingTiles.Count <= 0 )
                    return ZenmevelPoint.Create( -1, -1 );
            }
        }

        //also: if we're going to restrict it moving around too much, let's make sure there's
        //enough space for it in the first place
        int entityWidthInTiles = entityMidpoint - 32; entityWidthInTiles = entityWidthInTiles >> 6;
        // Records whether candidates existed before the width filter. If the filter removes all of
        // them, the loop condition is already false and the method returns (-1,-1) rather than
        // scattering.
        bool originalWorkingTilesCountGreaterThanZero = workingTiles.Count > 0;
        // Reverse order keeps RemoveAt from skipping the element that shifts into the removed
        // slot.
        for ( int I = workingTiles.Count - 1; I >= 0; I-- )
        {
            tile = workingTiles[I];
            // The contiguous counts are recalculated here before being read, so values left over
            // from earlier calls are not relied on.
            tile.CalculateNumberOfContiguousTilesWithSameBehaviorType();
            if ( tile.NumberOfContiguousTilesWithSameBehaviorTypeToLeft < entityWidthInTiles )
                workingTiles.RemoveAt( I );
            else if ( tile.NumberOfContiguousTilesWithSameBehaviorTypeToRight < entityWidthInTiles )
                workingTiles.RemoveAt( I );
        }

        //so now, we should have a list of all tiles; if the list is empty, we want to just
        //go ahead and do a random scatter approach instead, as before
        if ( workingTiles.Count > 0 )
        {
            //well, if we got this far, that means that this type does have a restraining of some kind
            //so let's sort this appropriately now
            Configuration.Randomize( workingTiles, Configuration.PermanentRandom );
            // The shuffle runs first so that tiles tied on row or column come out in varied order
            // after sorting. A larger RowInChunk is lower on screen. SortMethods not listed keep
            // the shuffled order.
            switch ( SortMethod )
            {
                case SortMethod.LowestAvailable:
                    //highest Y, so lowest
                    workingTiles.Sort( ( t1, t2 ) => { return t2.RowInChunk.CompareTo( t1.RowInChunk ); } );
                    break;
                case SortMethod.HighestAvailable:
                    //lowest Y, so highest
                    workingTiles.Sort( ( t1, t2 ) => { return t1.RowInChunk.CompareTo( t2.RowInChunk ); } );
                    break;
                case SortMethod.LeftmostAvailable:
                case SortMethod.LeftmostThird:
                case SortMethod.CenterMovingLeft:
                    //lowest X
                    workingTiles.Sort( ( t1, t2 ) => { return t1.ColumnInChunk.CompareTo( t2.ColumnInChunk ); } );
                    break;
                case SortMethod.RightmostAvailable:
                case SortMethod.RightmostThird:
                case SortMethod.CenterMovingRight:
                    //highest X
                    workingTiles.Sort( ( t1, t2 ) => { return t2.ColumnInChunk.CompareTo( t1.ColumnInChunk ); } );
                    break;
            }
        }

        int rightmost = 0;
        int leftmost = 0;
        int topmost = 0;
        int bottommost = 0;

        // For entities that must be visible and for boss or NPC placement in ground-level
        // dungeons, topmost and leftmost become -128 and rightmost is reduced by 128. For a
        // 2048-pixel-wide chunk, rightmost becomes 1920.
        if ( ( TypeData.MustBeVisibleToPlayer || FindType == FindLocationType.ForBossORNPC ) && this.Metadata.DungeonNode.Dungeon.IsGroundLevel )
        {
            topmost -= 128;
            rightmost -= 128;
            leftmost -= 128;
        }

        rightmost = this.CurrentWidthInPixels + rightmost;
        bottommost = this.CurrentHeightInPixels + bottommost;

        ZenmevelPoint ProposedLocation;
        int cycle = 0;
        // Tries continue while any remain and either the search is in scatter mode (no candidates
        // from the start) or tile candidates are left.
        while ( NumberOfTriesAllowed > 0 && ( originalWorkingTilesCountGreaterThanZero == false || workingTiles.Count > 0 ) )
        {
            // Picks a candidate index by SortMethod. The extreme methods take index 0 of the
            // sorted list. The center methods take the middle, which is index 4 of 9. The thirds
            // draw from the first third, and any other method draws at random from the whole list.
            if ( workingTiles.Count > 0 ) //if this isn't the first time through, we need to rule out the tile we failed on at the bottom of the function
            {
                //the order of these matters, because we're going to remove what we select later!
                switch ( SortMethod )
                {
                    case SortMethod.LowestAvailable:
                    case SortMethod.HighestAvailable:
                    case SortMethod.LeftmostAvailable:
                    case SortMethod.RightmostAvailable:
                        cycle = 0;
                        break;
                    case SortMethod.CenterMovingLeft:
                    case SortMethod.CenterMovingRight:
                        cycle = workingTiles.Count / 2;
                        break;
                    case SortMethod.LeftmostThird:
                    case SortMethod.RightmostThird:
                        cycle = Random.Next( 0, workingTiles.Count / 3 );
                        break;
                    default:
                        cycle = Random.Next( 0, workingTiles.Count );
                        break;
                }

                tile = workingTiles[cycle];
                // The chosen tile is removed, so each candidate is tried at most once, and the
                // attempt also uses up one try.
                workingTiles.RemoveAt( cycle );

                // X is random within the tile's horizontal bounds. Y is the tile's lower central
                // seed spot, which is snapped to the tile offset afterwards.
                ProposedLocation = ZenmevelPoint.Create( Random.Next( tile.BoundsInWorldCoordinates.Left, tile.BoundsInWorldCoordinates.Right ), tile.CalculateEntityLowerCentralSeedSpot( 1 ).Y );
            }
            else
            {
                // Every candidate tile has been tried, so there is no fallback to random scatter.
                if ( originalWorkingTilesCountGreaterThanZero )
                    return ZenmevelPoint.Create( -1, -1 );
                // A given StartingLocation is tried only once, then zeroed so later tries pick
                // random points anywhere in the chunk. AbsolutelyAnywhere seeding ignores it.
                if ( StartingLocation.X > 0 && localSeedingType != EntitySeedingType.AbsolutelyAnywhere )
                {
                    ProposedLocation = StartingLocation;
                    StartingLocation = ZenmevelPoint.ZeroZeroPoint;
                }
                else
                    ProposedLocation = ZenmevelPoint.Create( Random.Next( 0, CurrentWidthInPixels ), Random.Next( 0, CurrentHeightInPixels ) );
            }

            ProposedLocation.SnapYToTileOffset();

            // The proposal is the bottom-center of the rectangle. For a point (500, 640) with
            // width 100 and height 80, the rectangle is X 450, Y 560.
            testingRectangle = CollisionRectangle; //its Width, Height, and Radius stays the same
            testingRectangle.X = ProposedLocation.X - entityMidpoint;
            testingRectangle.Y = ProposedLocation.Y - testingRectangle.Height;

            // localTiles is the shared tile result list. The entity query below reads it but fills
            // a different shared list, so it stays intact through this attempt.
            localTiles = GetAllTilesOverlappedByRectangle( testingRectangle );

            // result means the proposal is blocked. Leaving the chunk area defined by the four
            // margins blocks it before any tile or entity check.
            result = false;
            if ( testingRectangle.X < leftmost )
                result = true;
            else if ( testingRectangle.Right > rightmost )
                result = true;
            if ( testingRectangle.Y < topmost )
                result = true;
            else if ( testingRectangle.Bottom > bottommost )
                result = true;

            if ( !result )
            {
                // Any overlapped tile whose layers collide with the entity's profile at this point
                // rejects the proposal.
                for ( int J = 0; J < localTiles.Count; J++ )
                {
                    tile = localTiles[J];
                    //also ensure we aren't IN a wall
                    if ( tile.CollidesWithLayersForEntityType( TypeData.CollisionProfile, CollideWithTileBehaviorTypes, ProposedLocation.X, ProposedLocation.Y, entityMidpoint, CollisionRectangle.Height, null, playerCollisionType, PlayerCollisionType ) )
                    {
                        result = true;
                        break;
                    }
                }
            }

            if ( !result )
            {
                // Entities are first gathered by rectangle overlap. Only those whose type pairing
                // actually collides, as decided by CollidesWith with the given flags, block the
                // spot.
                localEntities = GetAllEntitiesWhoseCollisionRectanglesOverlap( testingRectangle, ProposedLocation, TypeData, localTiles, Collision );

                for ( int J = 0; J < localEntities.Count; J++ )
                {
                    localEntity = localEntities[J];

                    //this checks if they'll collide, taking Enemies type collision into account
                    result = TypeData.CollidesWith( localEntity.TypeData, GameEntityDepth.Unknown, GameEntityDepth.Unknown, false, false, playerCollisionType, CollisionFlags, PlayerCollisionType );
                    if ( result )
                        break;
                }

                if ( !result ) //then we win!
                {
                    return ProposedLocation;
                }

            }
            // Every failed proposal costs one try, including those rejected only by the chunk
            // margins.
            NumberOfTriesAllowed--;
        }

        // Tries ran out or candidates were exhausted.
        return ZenmevelPoint.Create( -1, -1 ); //invalid
    }

    /// <summary>
    /// Fills TilesNearFocalPoint for the next location search. It grows a run of seedable tiles
    /// outwards from the tile under Point. Only tiles in the same row and exactly one column apart
    /// count as adjacent, so the result is a single horizontal run.
    /// </summary>
    public void FillContiguousSeedReadyTilesNearFocalPoint( ZenmevelPoint Point, EntitySeedingType SeedingType )
    {
        List<Tile> tileRefList = GetTilesToSeedOnForSeedingType( SeedingType );
        TilesNearFocalPoint.Clear();

        int X = Point.X >> 6;
        int Y = Point.Y >> 6;
        if ( X < 0 || Y < 0 || X >= this.CurrentWidthInTiles || Y >= this.CurrentHeightInTiles )
            return;
        Tile Starting = this.Tiles[Y][X];

        // A point off the chunk, a tile that cannot be seeded, or a seeding type with no tile list
        // (seeding anywhere) leaves the focal list empty.
        if ( tileRefList == null || !tileRefList.Contains( Starting ) )
            return;

        //first, let's fill a whole list with our candidate spots that are adjacent to put if accepted
        workingTiles.Clear();
        // The candidate pool is every seedable tile except the start. Tiles are moved out of it as
        // they are added to the run.
        for ( int I = 0; I < tileRefList.Count; I++ )
        {
            Tile localTile = tileRefList[I];
            if ( localTile == Starting )
                continue;
            workingTiles.Add( localTile );
        }

        //Add the starting tile to the output
        TilesNearFocalPoint.Add( Starting );
        //and proceed as follows:
        int loops = 0;
        // Caps the outward passes at 1000 in case the loop keeps finding tiles.
        int safetyValve = 0;
        bool shouldContinue = false;

        do
        {
            loops = 0;
            for ( int I = TilesNearFocalPoint.Count - 1; I >= 0; I-- ) //go in reverse order, so that we're trying to build outwards from the earliest, which should be overall best
            {
                //iterate through the output new list, for each one of those we need to check
                //for any new results in our working list
                Starting = TilesNearFocalPoint[I];

                // For seedable columns 3, 4, 5 and 7 in one row with the start at 4, the first
                // pass adds 5 then 3. The second pass adds nothing, because 7 is not adjacent to
                // 5, so the run is 4, 5, 3.
                for ( int J = workingTiles.Count - 1; J >= 0; J-- ) //this has to be done in reverse order, since we're removing things as we go
                {
                    Tile workingTile = workingTiles[J];

                    if ( workingTile.RowInChunk != Starting.RowInChunk )
                        continue;
                    if ( !( workingTile.ColumnInChunk == Starting.ColumnInChunk - 1 || workingTile.ColumnInChunk == Starting.ColumnInChunk + 1 ) )
                        continue;

                    workingTiles.RemoveAt( J );
                    TilesNearFocalPoint.Add( workingTile );
                    loops++;
                }
            }

            safetyValve++;

            // Stops after a pass that adds no tile. Tiles added during a pass are only expanded on
            // the next pass, because the outer index starts from the count taken at the pass's
            // start.
            shouldContinue = loops > 0 && safetyValve < 1000;
        }
        while ( shouldContinue ); //keep going until we don't get a result

        // Empties the shared scratch list, leaving only the results in TilesNearFocalPoint.
        workingTiles.Clear();
    }

    /// <summary>
    /// Fills TilesNearFocalPoint with every in-grid tile in a box around Point's tile that is in
    /// the seeding list. Unlike the contiguous version, a null list admits every tile. The upper
    /// bounds are exclusive: tile (10,4) with offsets 2 and 1 covers columns 8 to 11 and rows 3 to
    /// 4. Offsets of 0 add nothing.
    /// </summary>
    public void FillBoundedSeedReadyTilesNearFocalPoint( ZenmevelPoint Point, EntitySeedingType SeedingType, int MaxColOffset, int MaxRowOffset )
    {
        List<Tile> tileRefList = GetTilesToSeedOnForSeedingType( SeedingType );
        TilesNearFocalPoint.Clear();

        int X = Point.X >> 6;
        int Y = Point.Y >> 6;

        Tile Starting;
        for ( int loopX = X - MaxColOffset; loopX < X + MaxColOffset; loopX++ )
        {
            for ( int loopY = Y - MaxRowOffset; loopY < Y + MaxRowOffset; loopY++ )
            {
                if ( loopX < 0 || loopY < 0 || loopX >= this.CurrentWidthInTiles || loopY >= this.CurrentHeightInTiles )
                    continue;
                Starting = this.Tiles[loopY][loopX];

                if ( tileRefList == null || tileRefList.Contains( Starting ) )
                    TilesNearFocalPoint.Add( Starting );
            }
        }
    }

    /// <summary>
    /// Walks from ProposedStart toward ProposedEnd, moving each axis by DistancePerStep and
    /// clamping at the end. It returns the last point before the first proposal that
    /// GetIsValidLocationForNewEntity rejects. From (0,0) to (100,0) with step 30, if 90 is invalid
    /// it returns 60. The start itself is never validated.
    /// </summary>
    public ZenmevelPoint FindValidLocationForNewEntityBetweenPoints( GameEntityTypeData TypeData, ZenmevelPoint ProposedStart, ZenmevelPoint ProposedEnd, int DistancePerStep, bool CanBeSeededOnInacessible, CollisionType Collision, bool DoInTwoSteps )
    {
        ZenmevelPoint toReturn = ZenmevelPoint.ZeroZeroPoint;

        ZenmevelPoint proposed = ProposedStart;
        int count = 0;
        do
        {
            count++;
            
            toReturn = proposed;
            // Reaching the end returns the end point itself.
            if ( toReturn.X == ProposedEnd.X && toReturn.Y == ProposedEnd.Y )
            {
                break; //can't go any further
            }

            // X and Y step independently, so when the remaining distances differ the path runs
            // diagonally and then straight along the longer axis.
            if ( proposed.X < ProposedEnd.X )
            {
                proposed.X += DistancePerStep;
                if ( proposed.X > ProposedEnd.X )
                    proposed.X = ProposedEnd.X;
            }
            else if ( proposed.X > ProposedEnd.X )
            {
                proposed.X -= DistancePerStep;
                if ( proposed.X < ProposedEnd.X )
                    proposed.X = ProposedEnd.X;
            }
            if ( proposed.Y < ProposedEnd.Y )
            {
                proposed.Y += DistancePerStep;
                if ( proposed.Y > ProposedEnd.Y )
                    proposed.Y = ProposedEnd.Y;
            }
            else if ( proposed.Y > ProposedEnd.Y )
            {
                proposed.Y -= DistancePerStep;
                if ( proposed.Y < ProposedEnd.Y )
                    proposed.Y = ProposedEnd.Y;
            }

            // Caps the walk at 31 points. A DistancePerStep of 0 never moves, so it ends here and
            // returns the start.
            if ( count > 30 )
            {
                break; //just in case a bug overlooked something
            }
        }
        while ( GetIsValidLocationForNewEntity( TypeData, proposed, CanBeSeededOnInacessible, Collision ) );

        return toReturn;
    }


    /// <summary>
    /// Beware of calling this in a loop over the same GameEntity, because this every time instantiates a temp EntityType adjustment and collision profile, so that it can test if the location is valid!
    /// </summary>
    public InvalidLocationTypeFlags GetIsValidLocationForExistingEntity( GameEntity Entity, ZenmevelPoint ProposedLocation, bool CanBeSeededOnInacessible, CollisionType Collision, CollisionFlags CollisionFlags, bool CanBeFallingFromAbove )
    {
        // Forwards to the full overload, discarding the lowest top solid Y and the collided
        // entity.
        int temp = 0;
        GameEntity tempEntity;
        InvalidLocationTypeFlags result = GetIsValidLocationForExistingEntity( Entity, ProposedLocation, CanBeSeededOnInacessible, Collision, CollisionFlags, CanBeFallingFromAbove, ref temp, out tempEntity );
        return result;
    }

    /// <summary>
    /// Variant that also reports which entity blocked the location.
    /// </summary>
    public InvalidLocationTypeFlags GetIsValidLocationForExistingEntity( GameEntity Entity, ZenmevelPoint ProposedLocation, bool CanBeSeededOnInacessible, CollisionType Collision, CollisionFlags CollisionFlags, bool CanBeFallingFromAbove, out GameEntity EntityCollidedWith )
    {
        // The lowest-top-solid-Y output is discarded here.
        int temp = 0;
        InvalidLocationTypeFlags result = GetIsValidLocationForExistingEntity( Entity, ProposedLocation, CanBeSeededOnInacessible, Collision, CollisionFlags, CanBeFallingFromAbove, ref temp, out EntityCollidedWith );
        return result;
    }

    /// <summary>
    /// Variant that also reports the lowest top solid Y through the ref argument.
    /// </summary>
    public InvalidLocationTypeFlags GetIsValidLocationForExistingEntity( GameEntity Entity, ZenmevelPoint ProposedLocation, bool CanBeSeededOnInacessible, CollisionType Collision, CollisionFlags CollisionFlags, bool CanBeFallingFromAbove, ref int LowestTopSolidY )
    {
        // The collided-entity output is discarded here.
        GameEntity tempEntity;
        InvalidLocationTypeFlags result = GetIsValidLocationForExistingEntity( Entity, ProposedLocation, CanBeSeededOnInacessible, Collision, CollisionFlags, CanBeFallingFromAbove, ref LowestTopSolidY, out tempEntity );
        return result;
    }
}
