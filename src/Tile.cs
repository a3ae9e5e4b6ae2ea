/*
 * Represents one 64-pixel square cell of a chunk, with up to one TileLayer per layer function, a
 * behavior type, point-of-interest data and per-frame lighting and minimap state. Setting
 * BehaviorType with a chunk attached keeps the tile registered in the chunk's entity-seed lists,
 * so the constructor and DeserializeFrom both attach the chunk before the behavior is assigned,
 * and PerformPostDropToDiskLogic detaches the chunk first so later changes leave those lists
 * alone. SerializeTo and DeserializeFrom share one layout: layer count, layers, behavior type,
 * then an optional point-of-interest type. The collision methods test an entity box against this
 * tile's layers, an angled centre wall and seeding rules, and the minimap query checks the
 * entities whose collision footprint lies on the tile.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System;

public class Tile
{
    /// <summary>
    /// Side length of every tile in world pixels; all coordinate and bounds arithmetic in this
    /// class is a multiple or half of it (half is 32).
    /// </summary>
    public const int TILE_WIDTH_AND_HEIGHT_IN_PIXELS = 64;

    //lowest to highest Z
    public TileLayer[] LayersThatCanIncludeNulls = new TileLayer[(int)TileLayerFunction.Length];
    /// <summary>
    /// Backing field for BehaviorType. Write through the property while a chunk is attached so the
    /// chunk's seed lists stay in step; CalculateNumberOfContiguousTilesWithSameBehaviorType reads
    /// this field directly.
    /// </summary>
    TileBehaviorType behaviorType = TileBehaviorType.Normal;
    /// <summary>
    /// Written to and read from the serialized stream only when the behavior type is
    /// EntitySeedSurfaceAny, EntitySeedUndergroundAny or EntitySeedSurfaceOrUndergroundAny.
    /// </summary>
    public TilePointOfInterestType PointOfInterestType = TilePointOfInterestType.None;
    /// <summary>
    /// Column and row of another tile in the same chunk, read by GetPointOfInterestIsExplored;
    /// values outside the chunk make that check report the point as explored.
    /// </summary>
    public int PointOfInterestEntityCol;
    public int PointOfInterestEntityRow;
    public int DistanceToPointOfInterest;
    
    /// <summary>
    /// -1 until the constructor runs; afterwards these index this tile in
    /// CurrentChunk.Tiles[row][column].
    /// </summary>
    public int RowInChunk = -1;
    public int ColumnInChunk = -1;

    //only valid for chunk gen/working type purposes! this will be wrong at normal times.
    public int DistanceFromWorkingTilesNonSim = -1;
    /// <summary>
    /// Flag field; nothing in this class reads or sets it after initialisation.
    /// </summary>
    public bool HasLoggedErrorNonSim = false;

    //position info
    public int LeftInWorldCoordinates = -1;
    /// <summary>
    /// Filled by the constructor from the row and column and not changed afterwards, so
    /// BoundsInWorldCoordinates and these two values stay consistent.
    /// </summary>
    public int TopInWorldCoordinates = -1;
    /// <summary>
    /// Built once in the constructor as the 64x64 square at
    /// LeftInWorldCoordinates/TopInWorldCoordinates; the collision methods compare entity positions
    /// against its edges.
    /// </summary>
    public ZenmevelRectangle BoundsInWorldCoordinates;

    //Stateless, non-serialized data
    public int WorkingInt = -1;
    /// <summary>
    /// Created lazily by AddToGameEntitiesWithCollisionFootprintOnThisTile, so it stays null on
    /// tiles no entity has touched; readers check for null first.
    /// </summary>
    public List<GameEntity> GameEntitiesWithCollisionFootprintOnThisTile = null;
    /// <summary>
    /// Baseline answers for GetCountsAsBlockedOnMinimap; when true the entity scan for that mode is
    /// skipped.
    /// </summary>
    public bool BaseCountsAsBlockedOnMinimap = false;
    public bool BaseCountsAsLightShadingOnMinimap = false;
    public float MiddlingLightingModelLitAmount = 0.0f;
    public bool HasBeenLitThisFrame = false;
    public bool UsesLightingModel = false;
    /// <summary>
    /// Set by RecreateNonSerializedData to a value in 0..360 for tiles that take part in lighting;
    /// skipped tiles keep 0.
    /// </summary>
    public float LightingModelRotationDegrees = 0.0f;
    /// <summary>
    /// Decided in the constructor from the tile's row and column parity and its distance to the
    /// chunk edge.
    /// </summary>
    public bool IsSkippedForLightingPurposes = false;
    public Chunk CurrentChunk = null;
    /// <summary>
    /// Both stay -1 until CalculateNumberOfContiguousTilesWithSameBehaviorType fills them; -1 on
    /// the left count is the "not yet computed" marker.
    /// </summary>
    public int NumberOfContiguousTilesWithSameBehaviorTypeToLeft = -1;
    public int NumberOfContiguousTilesWithSameBehaviorTypeToRight = -1;


    /// <summary>
    /// World coordinates here come only from the row and column, so column 3, row 5 gives Left 192
    /// and Top 320; the chunk's own position does not enter the sum.
    /// </summary>
    public Tile(Chunk CurrentChunk, int RowInChunk, int ColumnInChunk)
    {
        this.CurrentChunk = CurrentChunk;
        this.RowInChunk = RowInChunk;
        this.ColumnInChunk = ColumnInChunk;
        this.LeftInWorldCoordinates = ColumnInChunk * Tile.TILE_WIDTH_AND_HEIGHT_IN_PIXELS;
        this.TopInWorldCoordinates = RowInChunk * Tile.TILE_WIDTH_AND_HEIGHT_IN_PIXELS;

        BoundsInWorldCoordinates = ZenmevelRectangle.Create(this.LeftInWorldCoordinates, this.TopInWorldCoordinates, Tile.TILE_WIDTH_AND_HEIGHT_IN_PIXELS, Tile.TILE_WIDTH_AND_HEIGHT_IN_PIXELS);

        // A tile whose row or column is odd is skipped for lighting, so in the interior only tiles
        // with both row and column even are lit, one in every 2x2 block.
        if ((this.RowInChunk % 2 != 0) || (this.ColumnInChunk % 2 != 0 ) )
            this.IsSkippedForLightingPurposes = true;

        if (IsSkippedForLightingPurposes)
        {
            // Tiles in the outer two rows or columns are never skipped. For a chunk 10 tiles wide,
            // column 9 is odd but 9 >= 10-2, so it stays lit.
            if (this.RowInChunk <= 1 ||
                this.ColumnInChunk <= 1 ||
                this.RowInChunk >= CurrentChunk.CurrentHeightInTiles-2 ||
                this.ColumnInChunk >= CurrentChunk.CurrentWidthInTiles-2)
                this.IsSkippedForLightingPurposes = false;
        }

        // Runs after the lighting decision because only tiles that are not skipped get a rotation.
        RecreateNonSerializedData();
    }
    /// <summary>
    /// The list is allocated on the first entity added; the same entity can be added twice, as
    /// nothing checks for duplicates.
    /// </summary>
    public void AddToGameEntitiesWithCollisionFootprintOnThisTile(GameEntity Entity)
    {
        if (this.GameEntitiesWithCollisionFootprintOnThisTile == null)
            this.GameEntitiesWithCollisionFootprintOnThisTile = new List<GameEntity>();
        this.GameEntitiesWithCollisionFootprintOnThisTile.Add(Entity);
    }
    /// <summary>
    /// List&lt;T&gt;.Remove drops only the first matching entry and does nothing if the entity is
    /// absent.
    /// </summary>
    public void RemoveFromGameEntitiesWithCollisionFootprintOnThisTile(GameEntity Entity)
    {
        this.GameEntitiesWithCollisionFootprintOnThisTile.Remove(Entity);
    }
    /// <summary>
    /// Detaches the tile from its chunk, entities and layers so the in-memory tile holds no live
    /// references once the chunk has been written out.
    /// </summary>
    public void PerformPostDropToDiskLogic()
    {
        //You must clear these on drop-to-disk
        CurrentChunk = null;
        // Walks backwards so each removal shortens the list behind the index rather than shifting
        // entries not yet visited.
        if (GameEntitiesWithCollisionFootprintOnThisTile != null)
        {
            for (int i = GameEntitiesWithCollisionFootprintOnThisTile.Count - 1; i >= 0; i--)
                RemoveFromGameEntitiesWithCollisionFootprintOnThisTile(GameEntitiesWithCollisionFootprintOnThisTile[i]);
        }

        // Each layer runs its own teardown before its slot is cleared, so afterwards every slot is
        // null and GetIsCompletelyEmpty returns true.
        for (int i = 0; i < LayersThatCanIncludeNulls.Length; i++)
        {
            TileLayer layer = LayersThatCanIncludeNulls[i];
            if (layer == null)
                continue;
            layer.PerformPostDropToDiskLogic();
            LayersThatCanIncludeNulls[i] = null;
        }
    }
    /// <summary>
    /// An empty slot reports DisplaySideType.Normal instead of failing, so callers can index any
    /// layer function without a null check.
    /// </summary>
    public DisplaySideType GetLayerDisplaySideTypeByIndex(int FunctionIndex)
    {
        TileLayer layer = LayersThatCanIncludeNulls[FunctionIndex];
        if (layer == null)
            return DisplaySideType.Normal;
        return layer.SideType;
    }
    public TileBehaviorType BehaviorType
    {
        get
        {   return behaviorType;    }
        // Changing the type moves the tile between the chunk's seed lists: first it is removed
        // from the lists of the old type, then the field is updated, then it is added to the lists
        // of the new type. With no chunk attached only the field changes.
        set
        {
            // Assigning the current value returns at once, so re-setting a type never touches the
            // chunk lists.
            if (this.behaviorType == value)
                return;

            // Every removal is guarded by Contains, so a tile that was never registered, such as
            // one whose type was set while detached, does not cause an error.
            if (CurrentChunk != null)
            {
                //we are potentially going to swap lists around, so remove this from the old
                switch (this.behaviorType)
                {
                    // Lists per old type: non-interactive surface or underground types sit only in
                    // the matching "All" list; the "Any" surface or underground types also sit in
                    // the interactive lists for their side and the combined interactive list;
                    // EntitySeedSurfaceOrUndergroundAny and the ten special goodie types sit in
                    // all five lists.
                    case TileBehaviorType.EntitySeedSurfaceNonInteractiveOnly:
                        if (CurrentChunk.entitySeedAllSurfaceTiles.Contains(this))
                            CurrentChunk.entitySeedAllSurfaceTiles.Remove(this);
                        break;
                    case TileBehaviorType.EntitySeedUndergroundNonInteractiveOnly:
                        if (CurrentChunk.entitySeedAllUndergroundTiles.Contains(this))
                            CurrentChunk.entitySeedAllUndergroundTiles.Remove(this);
                        break;
                    case TileBehaviorType.EntitySeedSurfaceAny:
                        if (CurrentChunk.entitySeedInteractiveSurfaceOrUndergroundTiles.Contains(this))
                            CurrentChunk.entitySeedInteractiveSurfaceOrUndergroundTiles.Remove(this);
                        if (CurrentChunk.entitySeedInteractiveSurfaceTiles.Contains(this))
                            CurrentChunk.entitySeedInteractiveSurfaceTiles.Remove(this);
                        if (CurrentChunk.entitySeedAllSurfaceTiles.Contains(this))
                            CurrentChunk.entitySeedAllSurfaceTiles.Remove(this);
                        break;
                    case TileBehaviorType.EntitySeedUndergroundAny:
                    case TileBehaviorType.EntitySeedUndergroundGoodies:
                    case TileBehaviorType.EntitySeedInteriorEXPPickup:
                        if (CurrentChunk.entitySeedInteractiveSurfaceOrUndergroundTiles.Contains(this))
                            CurrentChunk.entitySeedInteractiveSurfaceOrUndergroundTiles.Remove(this);
                        if (CurrentChunk.entitySeedInteractiveUndergroundTiles.Contains(this))
                            CurrentChunk.entitySeedInteractiveUndergroundTiles.Remove(this);
                        if (CurrentChunk.entitySeedAllUndergroundTiles.Contains(this))
                            CurrentChunk.entitySeedAllUndergroundTiles.Remove(this);
                        break;
                    case TileBehaviorType.EntitySeedSurfaceOrUndergroundAny:
                    case TileBehaviorType.EntitySpecialGoodie1:
                    case TileBehaviorType.EntitySpecialGoodie2:
                    case TileBehaviorType.EntitySpecialGoodie3:
                    case TileBehaviorType.EntitySpecialGoodie4:
                    case TileBehaviorType.EntitySpecialGoodie5:
                    case TileBehaviorType.EntitySpecialGoodie6:
                    case TileBehaviorType.EntitySpecialGoodie7:
                    case TileBehaviorType.EntitySpecialGoodie8:
                    case TileBehaviorType.EntitySpecialGoodie9:
                    case TileBehaviorType.EntitySpecialGoodie0:
                        if (CurrentChunk.entitySeedInteractiveSurfaceOrUndergroundTiles.Contains(this))
                            CurrentChunk.entitySeedInteractiveSurfaceOrUndergroundTiles.Remove(this);
                        if (CurrentChunk.entitySeedInteractiveSurfaceTiles.Contains(this))
                            CurrentChunk.entitySeedInteractiveSurfaceTiles.Remove(this);
                        if (CurrentChunk.entitySeedAllSurfaceTiles.Contains(this))
                            CurrentChunk.entitySeedAllSurfaceTiles.Remove(this);
                        if (CurrentChunk.entitySeedInteractiveUndergroundTiles.Contains(this))
                            CurrentChunk.entitySeedInteractiveUndergroundTiles.Remove(this);
                        if (CurrentChunk.entitySeedAllUndergroundTiles.Contains(this))
                            CurrentChunk.entitySeedAllUndergroundTiles.Remove(this);
                        break;
                    default:
                        break;
                }
                
                // Every seed or goodie type is also listed in
                // entitySeedAllSurfaceOrUndergroundTiles, so that list is cleared in a second
                // switch shared by all of them.
                switch (this.behaviorType)
                {
                    case TileBehaviorType.EntitySeedSurfaceNonInteractiveOnly:
                    case TileBehaviorType.EntitySeedSurfaceAny:
                    case TileBehaviorType.EntitySeedUndergroundNonInteractiveOnly:
                    case TileBehaviorType.EntitySeedUndergroundAny:
                    case TileBehaviorType.EntitySeedUndergroundGoodies:
                    case TileBehaviorType.EntitySeedInteriorEXPPickup:
                    case TileBehaviorType.EntitySeedSurfaceOrUndergroundAny:
                    case TileBehaviorType.EntitySpecialGoodie1:
                    case TileBehaviorType.EntitySpecialGoodie2:
                    case TileBehaviorType.EntitySpecialGoodie3:
                    case TileBehaviorType.EntitySpecialGoodie4:
                    case TileBehaviorType.EntitySpecialGoodie5:
                    case TileBehaviorType.EntitySpecialGoodie6:
                    case TileBehaviorType.EntitySpecialGoodie7:
                    case TileBehaviorType.EntitySpecialGoodie8:
                    case TileBehaviorType.EntitySpecialGoodie9:
                    case TileBehaviorType.EntitySpecialGoodie0:
                        if (CurrentChunk.entitySeedAllSurfaceOrUndergroundTiles.Contains(this))
                            CurrentChunk.entitySeedAllSurfaceOrUndergroundTiles.Remove(this);
                        break;
                }
            }

            // The field changes between the two passes so removal uses the old type's lists and
            // addition uses the new type's lists.
            this.behaviorType = value;

            if (CurrentChunk != null)
            {
                //now add this to the lists for the new type
                switch (behaviorType)
                {
                    // Each Add is guarded by Contains, so a tile appears at most once per list
                    // even if it was already present.
                    case TileBehaviorType.EntitySeedSurfaceNonInteractiveOnly:
                        if (!CurrentChunk.entitySeedAllSurfaceTiles.Contains(this))
                            CurrentChunk.entitySeedAllSurfaceTiles.Add(this);
                        break;
                    case TileBehaviorType.EntitySeedUndergroundNonInteractiveOnly:
                        if (!CurrentChunk.entitySeedAllUndergroundTiles.Contains(this))
                            CurrentChunk.entitySeedAllUndergroundTiles.Add(this);
                        break;
                    case TileBehaviorType.EntitySeedSurfaceAny:
                        if (!CurrentChunk.entitySeedInteractiveSurfaceOrUndergroundTiles.Contains(this))
                            CurrentChunk.entitySeedInteractiveSurfaceOrUndergroundTiles.Add(this);
                        if (!CurrentChunk.entitySeedInteractiveSurfaceTiles.Contains(this))
                            CurrentChunk.entitySeedInteractiveSurfaceTiles.Add(this);
                        if (!CurrentChunk.entitySeedAllSurfaceTiles.Contains(this))
                            CurrentChunk.entitySeedAllSurfaceTiles.Add(this);
                        break;
                    case TileBehaviorType.EntitySeedUndergroundAny:
                    case TileBehaviorType.EntitySeedUndergroundGoodies:
                    case TileBehaviorType.EntitySeedInteriorEXPPickup:
                        if (!CurrentChunk.entitySeedInteractiveSurfaceOrUndergroundTiles.Contains(this))
                            CurrentChunk.entitySeedInteractiveSurfaceOrUndergroundTiles.Add(this);
                        if (!CurrentChunk.entitySeedInteractiveUndergroundTiles.Contains(this))
                            CurrentChunk.entitySeedInteractiveUndergroundTiles.Add(this);
                        if (!CurrentChunk.entitySeedAllUndergroundTiles.Contains(this))
                            CurrentChunk.entitySeedAllUndergroundTiles.Add(this);
                        break;
                    case TileBehaviorType.EntitySeedSurfaceOrUndergroundAny:
                    case TileBehaviorType.EntitySpecialGoodie1:
                    case TileBehaviorType.EntitySpecialGoodie2:
                    case TileBehaviorType.EntitySpecialGoodie3:
                    case TileBehaviorType.EntitySpecialGoodie4:
                    case TileBehaviorType.EntitySpecialGoodie5:
                    case TileBehaviorType.EntitySpecialGoodie6:
                    case TileBehaviorType.EntitySpecialGoodie7:
                    case TileBehaviorType.EntitySpecialGoodie8:
                    case TileBehaviorType.EntitySpecialGoodie9:
                    case TileBehaviorType.EntitySpecialGoodie0:
                        if (!CurrentChunk.entitySeedInteractiveSurfaceOrUndergroundTiles.Contains(this))
                            CurrentChunk.entitySeedInteractiveSurfaceOrUndergroundTiles.Add(this);
                        if (!CurrentChunk.entitySeedInteractiveSurfaceTiles.Contains(this))
                            CurrentChunk.entitySeedInteractiveSurfaceTiles.Add(this);
                        if (!CurrentChunk.entitySeedAllSurfaceTiles.Contains(this))
                            CurrentChunk.entitySeedAllSurfaceTiles.Add(this);
                        if (!CurrentChunk.entitySeedInteractiveUndergroundTiles.Contains(this))
                            CurrentChunk.entitySeedInteractiveUndergroundTiles.Add(this);
                        if (!CurrentChunk.entitySeedAllUndergroundTiles.Contains(this))
                            CurrentChunk.entitySeedAllUndergroundTiles.Add(this);
                        break;
                    default:
                        break;
                }
                // Mirrors the removal pass: any seed or goodie type places the tile in the
                // combined list; Normal and the other types add nothing.
                switch (this.behaviorType)
                {
                    case TileBehaviorType.EntitySeedSurfaceNonInteractiveOnly:
                    case TileBehaviorType.EntitySeedSurfaceAny:
                    case TileBehaviorType.EntitySeedUndergroundNonInteractiveOnly:
                    case TileBehaviorType.EntitySeedUndergroundAny:
                    case TileBehaviorType.EntitySeedUndergroundGoodies:
                    case TileBehaviorType.EntitySeedInteriorEXPPickup:
                    case TileBehaviorType.EntitySeedSurfaceOrUndergroundAny:
                    case TileBehaviorType.EntitySpecialGoodie1:
                    case TileBehaviorType.EntitySpecialGoodie2:
                    case TileBehaviorType.EntitySpecialGoodie3:
                    case TileBehaviorType.EntitySpecialGoodie4:
                    case TileBehaviorType.EntitySpecialGoodie5:
                    case TileBehaviorType.EntitySpecialGoodie6:
                    case TileBehaviorType.EntitySpecialGoodie7:
                    case TileBehaviorType.EntitySpecialGoodie8:
                    case TileBehaviorType.EntitySpecialGoodie9:
                    case TileBehaviorType.EntitySpecialGoodie0:
                        if (!CurrentChunk.entitySeedAllSurfaceOrUndergroundTiles.Contains(this))
                            CurrentChunk.entitySeedAllSurfaceOrUndergroundTiles.Add(this);
                        break;
                }
            }


        }
    }
    /// <summary>
    /// X is the tile's horizontal centre and Y is the tile's bottom edge raised by the offset. Row
    /// 2 with offset 10 gives Y = 3*64 - 10 = 182.
    /// </summary>
    public ZenmevelPoint CalculateEntityLowerCentralSeedSpot(int OffsetAboveTileLevelWhenSeeding)
    {
        return ZenmevelPoint.Create(this.LeftInWorldCoordinates + (Tile.TILE_WIDTH_AND_HEIGHT_IN_PIXELS / 2),
                            ((RowInChunk + 1) * Tile.TILE_WIDTH_AND_HEIGHT_IN_PIXELS) - OffsetAboveTileLevelWhenSeeding);
    }
    /// <summary>
    /// Same centre X as the lower seed spot, but Y lies one pixel below the tile's top edge; row 2
    /// gives 129.
    /// </summary>
    public ZenmevelPoint CalculateEntityUpperCentralSeedSpot()
    {
        return ZenmevelPoint.Create(this.LeftInWorldCoordinates + (Tile.TILE_WIDTH_AND_HEIGHT_IN_PIXELS / 2),
            (RowInChunk * Tile.TILE_WIDTH_AND_HEIGHT_IN_PIXELS) + 1);
    }
    /// <summary>
    /// Answers one of two questions about this tile: light shading when the flag is true, blocked
    /// otherwise. Each mode first checks its base flag, then returns true at the first entity on
    /// the tile that qualifies, is not treated as absent from the chunk, has a collision rectangle
    /// that overlaps the tile and is being rendered.
    /// </summary>
    public bool GetCountsAsBlockedOnMinimap(bool CheckForLightShading)
    {
        if (CheckForLightShading)
        {
            if (BaseCountsAsLightShadingOnMinimap)
                return true;
            if (this.GameEntitiesWithCollisionFootprintOnThisTile != null)
            {
                for (int i = 0; i < GameEntitiesWithCollisionFootprintOnThisTile.Count; i++)
                {
                    GameEntity ent = GameEntitiesWithCollisionFootprintOnThisTile[i];
                    // In light-shading mode an entity qualifies if its type counts as light
                    // shading or if it is indestructible and counts as blocked; blocked mode
                    // accepts only the second kind.
                    if (ent.TypeData.CountsAsLightShadingOnMinimap ||
                        ( !ent.TypeData.CanBeDestroyed && ent.TypeData.CountsAsBlockedOnMinimapIfNotCanBeDestroyed ) )
                    {
                        // Uses the most pessimistic absence rule for the minimap, so an entity
                        // that may be gone is ignored.
                        if (ent.GetIsConsideredAbsentFromChunk(AbsenteeType.MostPessimisticForMinimap))
                            continue;
                        // The footprint list is not trusted alone: the entity's actual collision
                        // rectangle, built with the spell collision flavor in this mode, must
                        // still overlap this tile's 64x64 square.
                        if (!ent.TypeData.GetCollisionRectangle(ent.CurrentLocation.X, ent.CurrentLocation.Y, ent.CurrentScaleSim, ent.CurrentHeightOnlyScaleSim, CollisionType.WithActor, CollisionFlavor.EitherPartyIsASpell).IntersectsWith(ZenmevelRectangle.Create(this.LeftInWorldCoordinates, this.TopInWorldCoordinates, Tile.TILE_WIDTH_AND_HEIGHT_IN_PIXELS, Tile.TILE_WIDTH_AND_HEIGHT_IN_PIXELS)))
                            continue;
                        // Entities that are not being rendered are ignored, so hidden blockers
                        // leave the minimap clear.
                        if (!ent.GetShouldRender())
                            continue;
                        return true;
                    }
                }
            }
        }
        else
        {
            if (BaseCountsAsBlockedOnMinimap)
                return true;
            if (this.GameEntitiesWithCollisionFootprintOnThisTile != null)
            {
                for (int i = 0; i < GameEntitiesWithCollisionFootprintOnThisTile.Count; i++)
                {
                    GameEntity ent = GameEntitiesWithCollisionFootprintOnThisTile[i];
                    // Blocked mode uses the Regular collision flavor for the overlap test, whereas
                    // light-shading mode uses the spell flavor.
                    if ( !ent.TypeData.CanBeDestroyed && ent.TypeData.CountsAsBlockedOnMinimapIfNotCanBeDestroyed )
                    {
                        if (ent.GetIsConsideredAbsentFromChunk(AbsenteeType.MostPessimisticForMinimap))
                            continue;
                        if (!ent.TypeData.GetCollisionRectangle(ent.CurrentLocation.X, ent.CurrentLocation.Y, ent.CurrentScaleSim, ent.CurrentHeightOnlyScaleSim, CollisionType.WithActor, CollisionFlavor.Regular).IntersectsWith(ZenmevelRectangle.Create(this.LeftInWorldCoordinates, this.TopInWorldCoordinates, Tile.TILE_WIDTH_AND_HEIGHT_IN_PIXELS, Tile.TILE_WIDTH_AND_HEIGHT_IN_PIXELS)))
                            continue;
                        if (!ent.GetShouldRender())
                            continue;
                        return true;
                    }
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Counts how many tiles directly left and right of this one in the same chunk row share its
    /// behavior type, excluding the tile itself. With row types N N S S S N and this tile at column
    /// 3, both counts come out 1.
    /// </summary>
    public void CalculateNumberOfContiguousTilesWithSameBehaviorType()
    {
        // The result is cached: once the left count is 0 or more, later calls return immediately.
        if (NumberOfContiguousTilesWithSameBehaviorTypeToLeft >= 0)
            return;
        // With no chunk the counts stay -1, so a later call after a chunk is attached will still
        // compute them.
        if (CurrentChunk == null)
            return;

        // Both counts are reset to 0 before scanning so the loops below can simply increment them.
        this.NumberOfContiguousTilesWithSameBehaviorTypeToLeft = 0;
        this.NumberOfContiguousTilesWithSameBehaviorTypeToRight = 0;

        //check to the left
        {
            int op = -1;
            while (true)
            {
                // The left scan stops at column 0 or at the first tile with a different type.
                if (this.ColumnInChunk + op < 0)
                    break;
                Tile tile = CurrentChunk.Tiles[this.RowInChunk][this.ColumnInChunk + op];
                if (tile.behaviorType != this.behaviorType)
                    break;
                this.NumberOfContiguousTilesWithSameBehaviorTypeToLeft++;
                op--;
            }
        }
        //check to the right
        {
            int op = 1;
            while (true)
            {
                // The right scan stops at the chunk's current width or at the first tile with a
                // different type.
                if (this.ColumnInChunk + op >= CurrentChunk.CurrentWidthInTiles)
                    break;
                Tile tile = CurrentChunk.Tiles[this.RowInChunk][this.ColumnInChunk + op];
                if (tile.behaviorType != this.behaviorType)
                    break;
                this.NumberOfContiguousTilesWithSameBehaviorTypeToRight++;
                op++;
            }
        }
    }
    /// <summary>
    /// True when the referenced point-of-interest tile is not marked Unexplored. The check goes
    /// through the chunk passed in, not CurrentChunk, so it also works on a detached tile.
    /// </summary>
    public bool GetPointOfInterestIsExplored(Chunk C)
    {
        // Coordinates outside the chunk, including negative ones, are reported as explored rather
        // than read.
        if (this.PointOfInterestEntityCol < 0 ||
            this.PointOfInterestEntityRow < 0 ||
            this.PointOfInterestEntityCol >= C.CurrentWidthInTiles ||
            this.PointOfInterestEntityRow >= C.CurrentHeightInTiles)
            return true;
        return C.Tiles[this.PointOfInterestEntityRow][this.PointOfInterestEntityCol].PointOfInterestType != TilePointOfInterestType.Unexplored;
    }


    /// <summary>
    /// Returns true if the behavior type was changed or the layer needed updated, otherwise false
    /// </summary>
    public bool SetLayerTileType(TileLayerType TileType)
    {
        // TileLayerType values index the lookup table directly, so the enum value must be a valid
        // index into it.
        TileLayerTypeData typeData = TileLayerTypeData.Lookup[(int)TileType];

        // A DoNotAlterTilesFurther tile refuses the change unless the new layer type is flagged as
        // able to override that lock.
        if (this.BehaviorType == TileBehaviorType.DoNotAlterTilesFurther)
        {
            if (!typeData.CanOverrideDoNotAlterTilesFurther)
            {                
                return false;
            }
        }

        // Only a Normal tile takes the layer type's behavior type, and it goes through the
        // property so chunk seed lists update; a tile that already has another behavior keeps it.
        if (this.BehaviorType == TileBehaviorType.Normal)
            this.BehaviorType = typeData.TileBehaviorTypeToSet;

        // The layer type's function picks the slot, so a new type replaces whatever type sat in
        // the same function slot.
        TileLayer layer = LayersThatCanIncludeNulls[(int)typeData.LayerFunction];

        // An empty slot gets a fresh layer of type None before its real type is set below.
        if (layer == null)
        {
            layer = new TileLayer(this, TileLayerType.None);
            LayersThatCanIncludeNulls[(int)typeData.LayerFunction] = layer;
        }

        // Returns false when the slot already holds this type, even if the behavior type was set
        // just above.
        if (layer.TypeData.Type == TileType)
            return false;

        // Passes the type from the looked-up data, which matches TileType.
        layer.SetTileLayerType(typeData.Type, true);

        return true;
    }

    /// <summary>
    /// Returns true if the behavior type was changed or the layer needed updated, otherwise false
    /// </summary>
    public bool SetLayerTileType(TileLayerType TileType, bool MirrorOnXAxis, bool MirrorOnYAxis)
    {
        // Same steps as the one-argument overload, plus explicit mirroring when the layer type
        // actually changes.
        TileLayerTypeData typeData = TileLayerTypeData.Lookup[(int)TileType];

        if (this.BehaviorType == TileBehaviorType.DoNotAlterTilesFurther)
        {
            if (!typeData.CanOverrideDoNotAlterTilesFurther)
            {
                return false;
            }
        }

        if (this.BehaviorType == TileBehaviorType.Normal)
            this.BehaviorType = typeData.TileBehaviorTypeToSet;

        TileLayer layer = LayersThatCanIncludeNulls[(int)typeData.LayerFunction];

        if (layer == null)
        {
            layer = new TileLayer(this, TileLayerType.None);
            LayersThatCanIncludeNulls[(int)typeData.LayerFunction] = layer;
        }

        // When the type already matches, the method returns here and the layer's mirroring flags
        // are left as they were.
        if (layer.TypeData.Type == TileType)
            return false;

        layer.SetTileLayerType(typeData.Type, true);
        // The mirroring flags are set after SetTileLayerType and marked as overridden with
        // HaveOverridedMirroringFlags.
        layer.MirrorOnXAxis = MirrorOnXAxis;

        layer.MirrorOnYAxis = MirrorOnYAxis;
        layer.HaveOverridedMirroringFlags = true;

        return true;
    }

    /// <summary>
    /// Removes every layer unless the tile is locked with DoNotAlterTilesFurther; each slot goes
    /// through DrillOutLayer.
    /// </summary>
    public void DrillOutAllLayers()
    {
        if (this.BehaviorType == TileBehaviorType.DoNotAlterTilesFurther)
            return;

        for (int i = 0; i < LayersThatCanIncludeNulls.Length; i++)
        {
            TileLayer layer = LayersThatCanIncludeNulls[i];
            if (layer == null)
                continue;
            DrillOutLayer(layer);
        }
    }

    /// <summary>
    /// Removes layers in slots 0 to Index-1. Slots run from lowest to highest Z, so this clears
    /// everything under the given layer function and keeps that slot and all above it.
    /// </summary>
    public void DrillOutAllLayersBelow(int Index)
    {
        if (this.BehaviorType == TileBehaviorType.DoNotAlterTilesFurther)
            return;

        for (int i = 0; i < Index; i++)
        {
            TileLayer layer = LayersThatCanIncludeNulls[i];
            if (layer == null)
                continue;
            DrillOutLayer(layer);
        }
    }

    /// <summary>
    /// Index is a TileLayerFunction slot; DrillOutLayer handles an empty slot, so no null check is
    /// needed here.
    /// </summary>
    public void DrillOutLayerAtIndex(int Index)
    {
        if (this.BehaviorType == TileBehaviorType.DoNotAlterTilesFurther)
            return;
        DrillOutLayer(LayersThatCanIncludeNulls[Index]);
    }

    /// <summary>
    /// Static so any code holding only a TileLayer can remove it; the lock is checked on the
    /// layer's own tile, so the rule holds no matter which tile the caller started from.
    /// </summary>
    public static void DrillOutLayer(TileLayer layer)
    {
        // Null slots and layers of type None have nothing to remove.
        if (layer == null || layer.TypeData.Type == TileLayerType.None)
            return;
        if (layer.Tile.BehaviorType == TileBehaviorType.DoNotAlterTilesFurther)
            return;
        // The owning tile is read before the layer runs its teardown, and the slot to clear comes
        // from the layer's function.
        Tile t = layer.Tile;
        layer.PerformPostDropToDiskLogic();
        t.LayersThatCanIncludeNulls[(int)layer.TypeData.LayerFunction] = null;
    }

    /// <summary>
    /// Returns null for an empty slot; use GetLayerTypeData when a non-null answer is needed.
    /// </summary>
    public TileLayer GetLayerOrNull(TileLayerFunction Function)
    {
        return LayersThatCanIncludeNulls[(int)Function];
    }
    /// <summary>
    /// An empty slot yields the type data of TileLayerType.None, so callers always get a usable
    /// object.
    /// </summary>
    public TileLayerTypeData GetLayerTypeData(TileLayerFunction Function)
    {
        TileLayer layer = LayersThatCanIncludeNulls[(int)Function];
        if (layer == null)
            return TileLayerTypeData.Lookup[(int)TileLayerType.None];
        return layer.TypeData;
    }
    public TileLayerTypeData GetLayerTypeData(int FunctionIndex)
    {
        TileLayer layer = LayersThatCanIncludeNulls[FunctionIndex];
        if (layer == null)
            return TileLayerTypeData.Lookup[(int)TileLayerType.None];
        return layer.TypeData;
    }

    /// <summary>
    /// True as soon as any layer's shader is one of the two lighting-affecting shader types; an
    /// all-empty tile returns false.
    /// </summary>
    public bool GetHasLightEmittingTile()
    {
        for (int i = 0; i < LayersThatCanIncludeNulls.Length; i++)
        {
            TileLayer layer = LayersThatCanIncludeNulls[i];
            if (layer == null)
                continue;
            switch (layer.TypeData.ShaderType)
            {
                case ShaderType.AdditiveAffectsLighting:
                case ShaderType.NormalAffectsLighting:
                    return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Both null slots and layers of type None count as empty, so a tile with layers that were all
    /// reset to None is still empty.
    /// </summary>
    public bool GetIsCompletelyEmpty()
    {
        for (int i = 0; i < LayersThatCanIncludeNulls.Length; i++)
        {
            TileLayer layer = LayersThatCanIncludeNulls[i];
            if (layer == null)
                continue;
            if (layer.TypeData.Type != TileLayerType.None)
                return false;
        }
        return true;
    }
    /// <summary>
    /// True when every non-null layer is glass or sky; null slots are ignored, and a tile with no
    /// layers counts as empty.
    /// </summary>
    public bool GetIsEmptyForSkyPurposes()
    {
        for (int i = 0; i < LayersThatCanIncludeNulls.Length; i++)
        {
            TileLayer layer = LayersThatCanIncludeNulls[i];
            if (layer == null)
                continue;
            if (!LayersThatCanIncludeNulls[i].TypeData.IsGlassOrSky)
                return false;
        }
        return true;
    }

    /// <summary>
    /// Writes the layer count, then each non-empty layer, then the behavior type, then for three
    /// seed types the point-of-interest type. DeserializeFrom reads the same values in the same
    /// order, so any change here must be matched there.
    /// </summary>
    public void SerializeTo(ZenmevelSerializationBuffer Buffer)
    {
        //now write out if the serialized version is empty or not
        int layersSerializedCount = 0;
        // The count is taken in a separate pass because the reader needs it before the layers to
        // know how many to read.
        for (int i = 0; i < LayersThatCanIncludeNulls.Length; i++)
        {
            TileLayer layer = LayersThatCanIncludeNulls[i];
            // Uses TypeForSerialization, not TypeData.Type, to decide whether a layer is written;
            // the two passes use the same test so the count matches the layers that follow.
            if (layer != null && layer.TypeForSerialization != TileLayerType.None)
                layersSerializedCount++;
        }
        Buffer.Add(layersSerializedCount);
        for (int i = 0; i < LayersThatCanIncludeNulls.Length; i++)
        {
            TileLayer layer = LayersThatCanIncludeNulls[i];
            if (layer == null || layer.TypeForSerialization == TileLayerType.None)
                continue;
            // A delimiter comes before each layer's data, after the count.
            Buffer.AddDelimiter();
            layer.SerializeTo(Buffer);
        }

        //write out the behavior type
        Buffer.AddDelimiterAnd((int)this.BehaviorType);

        // These three types are the ones that carry a stored point-of-interest type; the reader
        // tests the same three.
        if (this.BehaviorType == TileBehaviorType.EntitySeedSurfaceAny ||
            this.BehaviorType == TileBehaviorType.EntitySeedUndergroundAny ||
            this.BehaviorType == TileBehaviorType.EntitySeedSurfaceOrUndergroundAny)
            Buffer.AddDelimiterAnd((int)this.PointOfInterestType);
    }
    /// <summary>
    /// The constructor applies first, so position, bounds and lighting choice come from
    /// RowInChunk/ColumnInChunk and CurrentChunk is attached before the behavior type is read.
    /// </summary>
    public static Tile DeserializeFrom(ZenmevelDeserializationBuffer InputBuffer, Chunk CurrentChunk, int RowInChunk, int ColumnInChunk, int DeserializationChunkDataVersion)
    {
        Tile t = new Tile(CurrentChunk, RowInChunk, ColumnInChunk);

        // Reads one type index per layer and lets the layer read the rest of its state, so the
        // layer's own serialized data must begin with its type index.
        int layersSerializedCount = InputBuffer.ReadInt32();
        for (int i = 0; i < layersSerializedCount; i++)
        {
            TileLayerTypeData type = TileLayerTypeData.Lookup[InputBuffer.ReadInt32()];
            // A layer is always built so its state is consumed from the buffer, but a None-type
            // layer is not stored in the tile.
            TileLayer layer = new TileLayer(t, TileLayerType.None);
            if (type.Type != TileLayerType.None)
                t.LayersThatCanIncludeNulls[(int)type.LayerFunction] = layer;
            // The chunk data version is passed through so the layer can read older layouts.
            layer.ReadStateString(type.Type, InputBuffer, DeserializationChunkDataVersion);
        }

        // Assigned through the property with the chunk already attached, so a loaded seed tile
        // registers itself in the chunk's seed lists.
        t.BehaviorType = (TileBehaviorType)InputBuffer.ReadInt32();

        if (t.BehaviorType == TileBehaviorType.EntitySeedSurfaceAny ||
            t.BehaviorType == TileBehaviorType.EntitySeedUndergroundAny ||
            t.BehaviorType == TileBehaviorType.EntitySeedSurfaceOrUndergroundAny)
            t.PointOfInterestType = (TilePointOfInterestType)InputBuffer.ReadInt32();

        // The constructor already ran this; the seed depends only on row and column, so the same
        // rotation results.
        t.RecreateNonSerializedData();
        return t;
    }

    /// <summary>
    /// One generator shared by all tiles. It is reseeded on every use, so a tile's rotation depends
    /// only on its position and not on the order tiles are created.
    /// </summary>
    private static MersenneTwister workingNonSerializedRandom = new MersenneTwister(0);
    private void RecreateNonSerializedData()
    {
        if (!this.IsSkippedForLightingPurposes)
        {
            // Seeded with row plus column, so tiles on the same anti-diagonal, such as (0,4) and
            // (2,2), get the same rotation.
            workingNonSerializedRandom.ReinitializeWithSeed(RowInChunk + ColumnInChunk);
            this.LightingModelRotationDegrees = workingNonSerializedRandom.NextFloat(0f, 360f);
        }
    }
    public void PreloadAllImages()
    {
        // A multiplayer server renders nothing, so loading images would be wasted work.
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerServer)
            return; //headless, do nothing!

        for (int i = 0; i < LayersThatCanIncludeNulls.Length; i++)
        {
            TileLayer layer = LayersThatCanIncludeNulls[i];
            if (layer == null)
                continue;
            layer.PreloadAllImages();
        }
    }

    /// <summary>
    /// Set by every render call and cleared only by DebugClearHasHadRenderCallFlags, so it shows
    /// whether the tile was drawn since the last clear.
    /// </summary>
    public bool HasHadRenderCall = false;
    
    /// <summary>
    /// Layers are drawn in slot order, from lowest to highest Z, so higher layers are painted over
    /// lower ones.
    /// </summary>
    public void RenderAllTileLayers(UnityRenderer R, int DrawCycleNonSim, int ChunkHeightInPixels, ZenmevelRectangle ViewportRectangleInWorldCoordinates)
    {
        this.HasHadRenderCall = true;

        for (int i = 0; i < LayersThatCanIncludeNulls.Length; i++)
        {
            TileLayer layer = LayersThatCanIncludeNulls[i];
            if (layer == null)
                continue;
            layer.Render(R, DrawCycleNonSim, ChunkHeightInPixels, ViewportRectangleInWorldCoordinates);
        }
    }

    /// <summary>
    /// This is wrapped in a try-catch because there were some null references, and we'd prefer to log a better message about it
    /// </summary>
    public void SetCrossTileLayerNonSerializedData(Tile[][] TileArray)
    {
        // For each layer with cross-tile data, links a child layer to its parent layer elsewhere
        // in TileArray and records the world origin of layers that span several tiles. Run it
        // after every tile in the array exists, since it reads other tiles' layer slots.
        for (int i = 0; i < LayersThatCanIncludeNulls.Length; i++ )
        {
            TileLayer layer = LayersThatCanIncludeNulls[i];
            // Layers without cross-tile data take no part in spanning and are skipped.
            if (layer == null || layer.CrossTileData == null)
                continue;
            // A negative row, column or index means the layer has no parent reference to resolve.
            if (layer.CrossTileData.ParentLayerRow >= 0 &&
                layer.CrossTileData.ParentLayerColumn >= 0 &&
                layer.CrossTileData.ParentLayerIndex >= 0)
            {
                try
                {
                    // On success ParentLayer points at the parent tile's layer in that slot, which
                    // may itself be null if the slot is empty.
                    layer.CrossTileData.ParentLayer = TileArray[layer.CrossTileData.ParentLayerRow][layer.CrossTileData.ParentLayerColumn].LayersThatCanIncludeNulls[layer.CrossTileData.ParentLayerIndex];
                }
                catch( Exception e )
                {
                    // Each dimension in the log shows -1 when its index was out of range, so the
                    // line tells which index failed; ParentLayer keeps its previous value.
                    int rowCount = TileArray.Length;
                    int colCount = -1, layerCount =-1;
                    if( layer.CrossTileData.ParentLayerRow >= 0 && layer.CrossTileData.ParentLayerRow < TileArray.Length)
                    {
                        colCount = TileArray[layer.CrossTileData.ParentLayerRow].Length;
                        if (layer.CrossTileData.ParentLayerColumn >= 0 && layer.CrossTileData.ParentLayerColumn < colCount)
                            layerCount = TileArray[layer.CrossTileData.ParentLayerRow][layer.CrossTileData.ParentLayerColumn].LayersThatCanIncludeNulls.Length;
                    }
                    Debug.Log(  layer.CrossTileData.ParentLayerRow + ":" + layer.CrossTileData.ParentLayerColumn + ":" +layer.CrossTileData.ParentLayerIndex + "<=" +
                                rowCount + ":" + colCount + ":" + layerCount + "\n" +
                                e.ToString());
                }
            }
            // A layer spanning at least one extra column or row is treated as the spanning origin
            // and records this tile's top-left world position.
            if (layer.CrossTileData.NumberOfCrossTileColumns > 0 ||
                layer.CrossTileData.NumberOfCrossTileRows > 0)
            {
                layer.CrossTileData.CrossTileX = this.LeftInWorldCoordinates;
                layer.CrossTileData.CrossTileY = this.TopInWorldCoordinates;
            }
        }
    }

    public static bool DebuggingDrawing = false;
    /// <summary>
    /// Builds a multi-line text dump of the behavior type, position and each non-empty layer, for
    /// inspection while debugging.
    /// </summary>
    public string GetDebugInfo()
    {
        StringBuilder sb = new StringBuilder();
        sb.Append("BehaviorType=" + this.BehaviorType).Append('\n');
        sb.Append("Col=" + this.ColumnInChunk).Append(";Row=" + this.RowInChunk);
        sb.Append("Left=" + this.LeftInWorldCoordinates).Append(";Top=" + this.TopInWorldCoordinates).Append('\n');
        // Used so that the blank-line separator goes between layer entries and not before the
        // first one.
        bool hasLoggedAlready = false;
        for (int i = 0; i < LayersThatCanIncludeNulls.Length; i++)
        {
            TileLayer layer = LayersThatCanIncludeNulls[i];
            if (layer == null || layer.TypeData.Type == TileLayerType.None)
                continue;
            if (hasLoggedAlready)
                sb.Append("\n\n");
            // The slot index is cast back to TileLayerFunction so the layer function's name is
            // printed.
            sb.Append("Layer" + (TileLayerFunction)i + ";Type=" + layer.TypeData.Type + ";SideType=" + layer.SideType.ToString() + ";BaseAnimator=");
            if (layer.BaseAnimator == null)
                sb.Append("null");
            else
                sb.Append(layer.BaseAnimator.BaseImageName);
            // Cross-tile data is printed as one of three cases: a parent reference (with the hash
            // of the resolved parent or "null"), spanning dimensions, or neither.
            if (layer.CrossTileData != null)
            {
                if (layer.CrossTileData.ParentLayerRow != -1 ||
                    layer.CrossTileData.ParentLayerColumn != -1 ||
                    layer.CrossTileData.ParentLayerIndex != -1)
                    sb.Append("\nParentLayerRow:" + layer.CrossTileData.ParentLayerRow + "|Col:" + layer.CrossTileData.ParentLayerColumn + "|Layer:" + layer.CrossTileData.ParentLayerIndex + "|RefHash:" + (layer.CrossTileData.ParentLayer == null ? "null" : layer.CrossTileData.ParentLayer.GetHashCode().ToString()));
                else if (layer.CrossTileData.NumberOfCrossTileColumns > 0 ||
                    layer.CrossTileData.NumberOfCrossTileRows > 0)
                    sb.Append("\nNumCTColumns|Rows:" + layer.CrossTileData.NumberOfCrossTileColumns + "|" + layer.CrossTileData.NumberOfCrossTileRows);
                else
                    sb.Append("\nCTNULL!");
            }
            hasLoggedAlready = true;
        }
        return sb.ToString();
    }

    /// <summary>
    /// Clears the flag set by RenderAllTileLayers so the next frame shows afresh which tiles get
    /// drawn.
    /// </summary>
    public void DebugClearHasHadRenderCallFlags()
    {
        this.HasHadRenderCall = false;
    }












    #region Collision
    /// <summary>
    /// Decides whether this tile's behavior type blocks an entity being seeded with the given
    /// profile. Two independent switches must both pass: the first sorts out surface against
    /// underground, the second interactive against non-interactive. Returns false only when neither
    /// switch returns true.
    /// </summary>
    public bool CollidesWithTileBehaviorType( CollisionProfile CollisionProfile )
    {
        switch (this.BehaviorType)
        {
            // EntitySeedSurfaceOrUndergroundAny and the special goodie types accept every seeding
            // type in this pass.
            case TileBehaviorType.EntitySeedSurfaceOrUndergroundAny:
            case TileBehaviorType.EntitySpecialGoodie1:
            case TileBehaviorType.EntitySpecialGoodie2:
            case TileBehaviorType.EntitySpecialGoodie3:
            case TileBehaviorType.EntitySpecialGoodie4:
            case TileBehaviorType.EntitySpecialGoodie5:
            case TileBehaviorType.EntitySpecialGoodie6:
            case TileBehaviorType.EntitySpecialGoodie7:
            case TileBehaviorType.EntitySpecialGoodie8:
            case TileBehaviorType.EntitySpecialGoodie9:
            case TileBehaviorType.EntitySpecialGoodie0:
                break;
            // Surface seed tiles block profiles that seed only underground.
            case TileBehaviorType.EntitySeedSurfaceNonInteractiveOnly:
            case TileBehaviorType.EntitySeedSurfaceAny:
                if (CollisionProfile.SeedingType == EntitySeedingType.InteractiveEntityUndergroundSeedSpotOnly ||
                    CollisionProfile.SeedingType == EntitySeedingType.AnyEntityUndergroundSeedSpot)
                    return true;
                break;
            // Underground and interior seed tiles block profiles that seed only on the surface.
            case TileBehaviorType.EntitySeedUndergroundNonInteractiveOnly:
            case TileBehaviorType.EntitySeedUndergroundAny:
            case TileBehaviorType.EntitySeedUndergroundGoodies:
            case TileBehaviorType.EntitySeedInteriorEXPPickup:
                if (CollisionProfile.SeedingType == EntitySeedingType.InteractiveEntitySurfaceSeedSpotOnly ||
                    CollisionProfile.SeedingType == EntitySeedingType.AnyEntitySurfaceSeedSpot)
                    return true;
                break;
            // Normal and any other non-seed type block every seeding type except
            // AbsolutelyAnywhere.
            default:
                if (CollisionProfile.SeedingType == EntitySeedingType.AbsolutelyAnywhere)
                { }
                else
                    return true;
                break;
        }
        // Example: EntitySeedSurfaceAny with InteractiveEntitySurfaceSeedSpotOnly passes the first
        // switch and the second, so the result is false (no collision).
        switch (this.BehaviorType)
        {
            // EntitySeedUndergroundGoodies and EntitySeedInteriorEXPPickup are not listed here, so
            // they reach the default branch and block every seeding type except
            // AbsolutelyAnywhere.
            case TileBehaviorType.EntitySeedUndergroundAny:
            case TileBehaviorType.EntitySeedSurfaceAny:
            case TileBehaviorType.EntitySeedSurfaceOrUndergroundAny:
            case TileBehaviorType.EntitySpecialGoodie1:
            case TileBehaviorType.EntitySpecialGoodie2:
            case TileBehaviorType.EntitySpecialGoodie3:
            case TileBehaviorType.EntitySpecialGoodie4:
            case TileBehaviorType.EntitySpecialGoodie5:
            case TileBehaviorType.EntitySpecialGoodie6:
            case TileBehaviorType.EntitySpecialGoodie7:
            case TileBehaviorType.EntitySpecialGoodie8:
            case TileBehaviorType.EntitySpecialGoodie9:
            case TileBehaviorType.EntitySpecialGoodie0:
                break;
            // Non-interactive seed tiles block the three interactive-only seeding types.
            case TileBehaviorType.EntitySeedSurfaceNonInteractiveOnly:
            case TileBehaviorType.EntitySeedUndergroundNonInteractiveOnly:
                if (CollisionProfile.SeedingType == EntitySeedingType.InteractiveEntitySurfaceOrUndergroundSeedSpotOnly ||
                    CollisionProfile.SeedingType == EntitySeedingType.InteractiveEntitySurfaceSeedSpotOnly ||
                    CollisionProfile.SeedingType == EntitySeedingType.InteractiveEntityUndergroundSeedSpotOnly)
                    return true;
                break;
            default:
                if (CollisionProfile.SeedingType == EntitySeedingType.AbsolutelyAnywhere)
                { }
                else
                    return true;
                break;
        }
        return false;
    }

    /// <summary>
    /// Overload for callers that don't need to know whether the hit was a top-solid collision.
    /// </summary>
    public bool CollidesWithLayersForEntityType(CollisionProfile CollisionProfile, bool CollideWithTileBehaviorType, int LocationX, int LocationY, int HalfWidth, int Height, GameEntity EntityThatCanBeFallingFromAbove, CollisionType CollisionType, PlayerCollisionType PlayerCollisionType)
    {
        bool throwaway;
        return CollidesWithLayersForEntityType(CollisionProfile, CollideWithTileBehaviorType, LocationX, LocationY, HalfWidth, Height, EntityThatCanBeFallingFromAbove, CollisionType, PlayerCollisionType, out throwaway);
    }

    /// <summary>
    /// The entity box runs from LocationY - Height up to its feet at LocationY and from LocationX -
    /// HalfWidth to LocationX + HalfWidth. Cheap bounds and angled-wall checks go first, then the
    /// behavior-type rule, then the per-layer test, and a top-solid hit can be cancelled for an
    /// entity moving toward larger Y.
    /// </summary>
    public bool CollidesWithLayersForEntityType(CollisionProfile CollisionProfile, bool CollideWithTileBehaviorType, int LocationX, int LocationY, int HalfWidth, int Height, GameEntity EntityThatCanBeFallingFromAbove, CollisionType CollisionType, PlayerCollisionType PlayerCollisionType, out bool IsTopSolidCollision)
    {
        // Cleared first so every early return reports a non-top-solid result.
        IsTopSolidCollision = false;

        #region First, check if we can even completely bypass the tile layer type checking because the entire thing collides
        // No vertical overlap with the tile means no collision at all.
        if (LocationY - Height > this.BoundsInWorldCoordinates.Bottom ||
            LocationY < this.BoundsInWorldCoordinates.Top)
            return false;

        // No horizontal overlap with the tile means no collision either.
        int x = LocationX - HalfWidth;
        int right = LocationX + HalfWidth;
        if (x > this.BoundsInWorldCoordinates.Right ||
            right < this.BoundsInWorldCoordinates.Left)
            return false;

        bool throwaway;
        // With an angled centre wall, the slope's surface Y is found for this horizontal span.
        TileLayer centerLayer = this.GetLayerOrNull(TileLayerFunction.CenterWalls);
        if (centerLayer != null && centerLayer.TypeData.UsesAngledCollisions)
        {
            // A result of -1 means no angled wall applies, which the following test excludes with
            // centralY >= 0.
            int centralY = this.CalculateCollisionYWithAngledCentralLayer(CollisionProfile, LocationX, LocationY, HalfWidth, CollisionType, PlayerCollisionType, out throwaway);
            if (centralY >= 0 && centralY > LocationY)
                return false; //if it is already too high up to collide with angled central walls, this is definitely also too high for any of the other walls since they are behind
        }

        // Behavior-type blocking applies only when requested and only when the entity's feet lie
        // inside the tile vertically.
        if (CollideWithTileBehaviorType && this.CollidesWithTileBehaviorType(CollisionProfile))
        {
            if (LocationY <= this.BoundsInWorldCoordinates.Bottom &&
                LocationY >= this.BoundsInWorldCoordinates.Top)
            {
                // The behavior-type hit stands unless an angled centre wall exists and the feet
                // are at or above its surface.
                int centralY = this.CalculateCollisionYWithAngledCentralLayer(CollisionProfile, LocationX, LocationY, HalfWidth, CollisionType, PlayerCollisionType, out throwaway);
                if (centralY < 0 || centralY < LocationY)
                    return true; //if it is too high to be obscured by an angled layer, then it definitely collides with the central walls layer despite that otherwise being behind
            }
        }
        #endregion

        bool isFallingFromAbove;
        // The entity decides whether it is coming down onto this tile from above, given its
        // position and the tile's top edge; this changes how layer profiles are matched.
        if (EntityThatCanBeFallingFromAbove != null && EntityThatCanBeFallingFromAbove.CalculateIsThisFallingFromAboveTile(LocationX, LocationY, BoundsInWorldCoordinates.Top))
            isFallingFromAbove = true;
        else
            isFallingFromAbove = false;

        // The inner test fills IsTopSolidCollision from the layer profile match.
        bool doesCollide = CollidesWithLayersForEntityTypeInner(CollisionProfile, LocationX, LocationY, HalfWidth, isFallingFromAbove, CollisionType, PlayerCollisionType, out IsTopSolidCollision);

        // A top-solid hit on an entity whose target vertical movement is positive (toward larger
        // Y) is dropped so the entity passes through; its falling start is reset to its current Y.
        if (doesCollide &&
            IsTopSolidCollision &&
            EntityThatCanBeFallingFromAbove != null &&
            EntityThatCanBeFallingFromAbove.ActorInstanceSubData != null &&
            EntityThatCanBeFallingFromAbove.ActorInstanceSubData.TargetMovementDeltaY > 0)
        {
            IsTopSolidCollision = false;
            EntityThatCanBeFallingFromAbove.ActorInstanceSubData.PointHasBeenFallingSince = EntityThatCanBeFallingFromAbove.CurrentLocation.Y;
            return false;
        }

        return doesCollide;
    }

    /// <summary>
    /// Returns the Y of an angled centre wall's surface under the entity's box, or -1 when the feet
    /// are below the tile, the wall is not angled, the profile does not collide with it, or the
    /// side type is neither angled kind. SkipNonAngledCollisions is true only when a slope value is
    /// returned.
    /// </summary>
    public int CalculateCollisionYWithAngledCentralLayer(CollisionProfile CollisionProfile, int LocationX, int LocationY, int HalfWidth, CollisionType CollisionType, PlayerCollisionType PlayerCollisionType, out bool SkipNonAngledCollisions)
    {
        SkipNonAngledCollisions = false;
        //Check quick bounds prior to checking center angled wall. If we are lower than the bounds, then no sense in continuing.
        if (LocationY > this.BoundsInWorldCoordinates.Bottom)
            return -1;

        // Only the CenterWalls slot is examined; angled layers in other slots are not handled
        // here.
        TileLayer layer = this.GetLayerOrNull(TileLayerFunction.CenterWalls);
        if (layer!=null && layer.TypeData.UsesAngledCollisions)
        {
            bool isThroughThatCanShootThrough;
            // The spell-related and falling flags are passed as false, so the slope only counts
            // for a plain collision match.
            if (CollisionProfile.CollidesWithLeastSpecific(layer.TypeData.CollisionProfile, layer.SideType, TileLayerFunction.CenterWalls, false, false, CollisionType, CollisionFlags.None, PlayerCollisionType, out isThroughThatCanShootThrough))
            {
                switch (layer.SideType)
                {
                    // NWAngled measures from the entity's right edge. With the right edge 16 px
                    // left of the tile's Right, heightReduction is 64 - 16 = 48 and the surface is
                    // 48 px up from Bottom.
                    case DisplaySideType.NWAngled:
                        SkipNonAngledCollisions = true;
                        int right = LocationX + HalfWidth;
                        int heightReduction = Tile.TILE_WIDTH_AND_HEIGHT_IN_PIXELS - (this.BoundsInWorldCoordinates.Right - right);
                        // When the right edge is past the tile's Right, the reduction is capped at
                        // the full 64, the tile's top.
                        if (heightReduction > Tile.TILE_WIDTH_AND_HEIGHT_IN_PIXELS)
                            heightReduction = Tile.TILE_WIDTH_AND_HEIGHT_IN_PIXELS;
                        return (this.BoundsInWorldCoordinates.Bottom - heightReduction);
                       
                    // NEAngled measures from the entity's left edge instead. A left edge 16 px
                    // right of the tile's Left gives heightReduction 48, and a left edge at or
                    // before Left caps it at 64.
                    case DisplaySideType.NEAngled:
                        SkipNonAngledCollisions = true;
                        int left = LocationX - HalfWidth;
                        heightReduction = Tile.TILE_WIDTH_AND_HEIGHT_IN_PIXELS - (left - this.BoundsInWorldCoordinates.Left);
                        if (heightReduction > Tile.TILE_WIDTH_AND_HEIGHT_IN_PIXELS)
                            heightReduction = Tile.TILE_WIDTH_AND_HEIGHT_IN_PIXELS;
                        return (this.BoundsInWorldCoordinates.Bottom - heightReduction);
                       
                }
            }
        }
        // Reached for no angled layer, no collision match, or a side type other than the two
        // angled ones.
        return -1;
    }

    /// <summary>
    /// Any colliding layer blocks, except an angled centre wall whose slope is at or below the
    /// entity's feet. An empty BG slot counts as water for profiles that collide with non-acid
    /// water.
    /// </summary>
    private bool CollidesWithLayersForEntityTypeInner(CollisionProfile CollisionProfile, int LocationX, int LocationY, int HalfWidth, bool IsFallingFromAbove, CollisionType CollisionType, PlayerCollisionType PlayerCollisionType, out bool IsTopSolidCollision)
    {
        // Each layer match overwrites this out value, so on a true result it comes from the layer
        // that matched.
        IsTopSolidCollision = false;

        TileLayer layer;
        // Stays true only if every slot is null or None; used for the empty-tile rule after the
        // loop.
        bool layersAreAllEmpty = true;

        // Layers are checked from lowest to highest Z and the first colliding layer returns true.
        for (int i = 0; i < LayersThatCanIncludeNulls.Length; i++)
        {
            layer = LayersThatCanIncludeNulls[i];

            if (layer == null || layer.TypeData.Type == TileLayerType.None)
            {
                if (i == (int)TileLayerFunction.BG &&
                     CollisionProfile.CollidesWithNonAcidWater )
                    return true;

                continue;
            }

            layersAreAllEmpty = false;

            // The non-angled collision rules come from the layer type's collision profile, matched
            // against the entity's profile.
            if (CollisionProfile.CollidesWithLeastSpecific(layer.TypeData.CollisionProfile, layer.SideType, layer.TypeData.LayerFunction, IsFallingFromAbove, false, CollisionType, CollisionFlags.None, PlayerCollisionType, out IsTopSolidCollision))
            {
                // For an angled centre wall, the match is ignored when the slope surface is at or
                // below the feet, so the loop goes on to the remaining layers.
                if (layer.TypeData.UsesAngledCollisions && i == (int)TileLayerFunction.CenterWalls)
                {
                    bool skip;
                    int centralY = this.CalculateCollisionYWithAngledCentralLayer(CollisionProfile, LocationX, LocationY, HalfWidth, CollisionType, PlayerCollisionType, out skip);
                    if (centralY >= 0 && centralY >= LocationY)
                    {
                        //The tile collides at this location, but it is also too high up to actually be blocked by that collision layer. Therefore: no collision.
                        continue;
                    }
                    else //This means there could be a higher collision point though non-angled layers. Return true immediately.
                    {
                        return true;
                    }
                }
                return true;
            }
        }

        #region Update based on world edges
        // A completely empty tile blocks profiles flagged to collide with such tiles, except in a
        // chunk whose dungeon node is GroundLevelTest; a tile with no chunk or metadata applies
        // the rule.
        if (this.CurrentChunk == null ||
            this.CurrentChunk.Metadata == null ||
            this.CurrentChunk.Metadata.DungeonNode.NodeType != DungeonNodeType.GroundLevelTest)
        {
            if (layersAreAllEmpty && CollisionProfile.CollidesWithCompletelyEmptyTiles)
                return true;
        }
        #endregion
        return false;
    }
    /// <summary>
    /// Position-free check against every non-empty layer using actor collision with no falling or
    /// angled handling. Unlike the full test, it ignores the empty-BG water rule and the empty-tile
    /// rule, so an empty tile returns false.
    /// </summary>
    public bool GetBasicWouldEntityCollideWithLayers(CollisionProfile CollisionProfile, PlayerCollisionType PlayerCollisionType)
    {

        // Required as an out argument but not used by this method.
        bool isTopSolidCollision = false;
        TileLayer layer;
        for (int i = 0; i < LayersThatCanIncludeNulls.Length; i++)
        {
            layer = LayersThatCanIncludeNulls[i];

            if (layer == null || layer.TypeData.Type == TileLayerType.None)
                continue;
            if (CollisionProfile.CollidesWithLeastSpecific(layer.TypeData.CollisionProfile, layer.SideType, layer.TypeData.LayerFunction, false, false, CollisionType.WithActor, CollisionFlags.None, PlayerCollisionType, out isTopSolidCollision))
                return true;
        }

        return false;
    }

    /// <summary>
    /// X is the tile's horizontal centre and Y is Top + 63, the bottom-most pixel row inside the
    /// tile; row 2 gives 191, one above CalculateEntityLowerCentralSeedSpot(0).
    /// </summary>
    public ZenmevelPoint CalculateBottomCenterPoint()
    {
        return ZenmevelPoint.Create(this.LeftInWorldCoordinates + (Tile.TILE_WIDTH_AND_HEIGHT_IN_PIXELS / 2), this.TopInWorldCoordinates + Tile.TILE_WIDTH_AND_HEIGHT_IN_PIXELS - 1 );
    }
    #endregion
}
