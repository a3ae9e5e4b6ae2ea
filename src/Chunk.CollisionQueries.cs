/*
 * Answers collision questions for a chunk: whether an existing entity may move to a point, whether
 * a new entity type may be placed at one, and which nearby entity of a given kind a rectangle
 * touches. The two location checks first reject points outside the chunk's pixel bounds and gather
 * the tiles under the collision rectangle. They then test the tile layers and the entities whose
 * collision footprints are registered on those tiles, and share the
 * EntityCollisionCheckCycleNonSim counter so each entity is tested once per query. The lookup
 * methods scan the chunk's GameEntities list directly, skip entities considered absent, and return
 * one match or null. The last pair marks an Unexplored point of interest on the nearest seedable
 * tile, using each tile's WorkingInt as scratch state.
 */
using System;
using System.Collections.Generic;

public partial class Chunk {
   #region Handling getting information about what is valid, what is invalid
   /// <summary>
   /// Returns flags rather than a bool so a caller can tell a tile hit from an entity hit. Both
   /// flags can be set together only when CollisionFlags includes
   /// KeepsCheckingEvenAfterFoundEntityToCollideWith. LowestTopSolidY is handed through to
   /// IsValidToCollideWithOtherEntity, which may update it for each blocking candidate. An entity
   /// with a parent is reported valid as soon as it passes the bottom check.
   /// </summary>
   public InvalidLocationTypeFlags GetIsValidLocationForExistingEntity(GameEntity Entity, ZenmevelPoint ProposedLocation, bool CanBeSeededOnInacessible, CollisionType Collision, CollisionFlags CollisionFlags, bool CanBeFallingFromAbove, ref int LowestTopSolidY, out GameEntity EntityCollidedWith) {
      EntityCollidedWith = null;

      // The same pixel height bounds the anchor point here and the rectangle's bottom further
      // down.
      int heightBelowBottom = this.CurrentHeightInPixels;
      //do not allow any entity to go lower than the bottom of the screen
      if (ProposedLocation.Y > heightBelowBottom)
         return InvalidLocationTypeFlags.CollidedWithTiles;

      //do not allow entities with a parent attachment to theoretically collide with a tile... that can screw up their animation system
      //in bafflingly weird ways
      if (Entity.ParentEntity != null)
         return InvalidLocationTypeFlags.None;

      PlayerCollisionType playerCollisionType = Entity.CalculatePlayerCollisionType();

      //first, check the bounds of the overall screen
      ZenmevelRectangle collisionRectangle;
      CollisionProfile collisionProfile = Entity.TypeData.CollisionProfile;
      // The rectangle uses the entity's current scales at the proposed point, and both the bounds
      // checks and the tile lookup below depend on it.
      collisionRectangle = Entity.TypeData.GetCollisionRectangle(ProposedLocation.X, ProposedLocation.Y, Entity.CurrentScaleSim, Entity.CurrentHeightOnlyScaleSim, Collision, CollisionFlavor.Regular);

      int rightEdgeInFinalPixels = this.CurrentWidthInPixels;
      // The right edge test uses >=, so a rectangle whose Right equals the chunk width already
      // counts as outside.
      if (collisionRectangle.X < 0) return InvalidLocationTypeFlags.CollidedWithTiles;
      if (collisionRectangle.Right >= rightEdgeInFinalPixels) return InvalidLocationTypeFlags.CollidedWithTiles;

      //don't let players go up higher than the top 2 tile rows
      if (collisionRectangle.Y < (Entity.PlayerCharacterInstanceSubData != null && this.GetIsGroundLevelChunk() ? 128 : 0)) return InvalidLocationTypeFlags.CollidedWithTiles;
      // The anchor test above uses > while this one uses >=, so an anchor exactly on the bottom
      // passes the first test but its rectangle still has to end above the bottom.
      if (collisionRectangle.Bottom >= heightBelowBottom) return InvalidLocationTypeFlags.CollidedWithTiles;

      //then, check the tiles in the chunk
      List<Tile> tilesToCheck = this.GetAllTilesOverlappedByRectangle(collisionRectangle);

      //also check the other entities in the chunk
      EntityCollisionCheckCycleNonSim++;
      // Each query bumps the shared counter and stamps every visited entity with it, so an entity
      // whose footprint covers several of these tiles is tested only once; the counter is wrapped
      // to 0 to keep it bounded.
      if (EntityCollisionCheckCycleNonSim > 20000000)
         EntityCollisionCheckCycleNonSim = 0;

      InvalidLocationTypeFlags result = InvalidLocationTypeFlags.None;

      // Entities are checked before tiles, so an entity hit normally returns without any tile
      // test.
      for (int i = 0; i < tilesToCheck.Count; i++) {
         Tile tile = tilesToCheck[i];
         List<GameEntity> entities = tile.GameEntitiesWithCollisionFootprintOnThisTile;
         if (entities == null) continue;

         for (int j = 0; j < entities.Count; j++) {
            GameEntity entity = entities[j];
            // The stamp is set before the self, absent and child skips, so skipped entities are
            // not revisited on later tiles either.
            if (entity.LastChunkToEntityCollisionCheckCycleNonSim == EntityCollisionCheckCycleNonSim)
               continue;
            entity.LastChunkToEntityCollisionCheckCycleNonSim = EntityCollisionCheckCycleNonSim;

            if (entity == Entity) continue;
            if (entity.GetIsConsideredAbsentFromChunk(AbsenteeType.CollisionsWhereOtherEntitiesShouldNotBeBlockedByMe))
               continue;
            // Entities attached to the moving entity never block it.
            if (entity.ParentEntity == Entity) continue;
            // The intersection is taken at the proposed location, not at the entity's current one.
            ZenmevelRectangle potentiallyCollidingRectangle = Entity.GetCollisionIntersectionWithEntity(ProposedLocation, Collision, entity);

            // Both a positive width and a positive height are needed to count as an overlap here,
            // as in the helpers below.
            if (potentiallyCollidingRectangle.Width > 0 && potentiallyCollidingRectangle.Height > 0) {
               // Overlap alone does not block; the pair rule decides, and it is always asked with
               // WithActor whatever Collision was passed in.
               if (Entity.IsValidToCollideWithOtherEntity(entity, ProposedLocation, CanBeFallingFromAbove, CollisionType.WithActor, CollisionFlags, ref LowestTopSolidY)) {
                  EntityCollidedWith = entity;
                  // global:: is needed because the parameter named CollisionFlags hides the enum
                  // type's name inside this method.
                  if ((CollisionFlags & global::CollisionFlags.KeepsCheckingEvenAfterFoundEntityToCollideWith) != global::CollisionFlags.KeepsCheckingEvenAfterFoundEntityToCollideWith)
                     return InvalidLocationTypeFlags.CollidedWithEntity;

                  // The break leaves only this tile's loop; the remaining tiles are still scanned,
                  // so EntityCollidedWith ends as the last blocking entity found, and later
                  // candidates may still update LowestTopSolidY.
                  result |= InvalidLocationTypeFlags.CollidedWithEntity;
                  break;
               }
            }
         }
      }

      for (int i = 0; i < tilesToCheck.Count; i++) {
         Tile tile = tilesToCheck[i];
         // The tile test uses the effective half width and height rather than the rectangle, and
         // passes the entity only when it may be falling from above, otherwise null.
         if (tile.CollidesWithLayersForEntityType(collisionProfile, false, ProposedLocation.X, ProposedLocation.Y, Entity.GetEffectiveCollisionWithActorHalfWidth(), Entity.GetEffectiveCollisionWithActorHeight(), CanBeFallingFromAbove ? Entity : null, CollisionType.WithActor, playerCollisionType)) {
            result |= InvalidLocationTypeFlags.CollidedWithTiles;
            return result;
         }
      }

      // None when nothing blocked, or CollidedWithEntity when the keep-checking path found an
      // entity but no tile hit.
      return result;
   }


   /// <summary>
   /// These overloads pick the world collision type from the type data: types without ActorSubData
   /// test WithWorldNoOverlap, actors test WithActor. They default to skipping no entity and to scale 1
   /// where none is given.
   /// </summary>
   public bool GetIsValidLocationForNewEntity(GameEntityTypeData TypeData, ZenmevelPoint ProposedLocation, bool CanBeSeededOnInacessible, CollisionType Collision, float ScaleToCheck) {
      CollisionType WithWorldType = TypeData.ActorSubData == null ? CollisionType.WithWorldNoOverlap : CollisionType.WithActor;
      return GetIsValidLocationForNewEntity(TypeData, ProposedLocation, CanBeSeededOnInacessible, Collision, null, true, WithWorldType, true, ScaleToCheck);
   }
   public bool GetIsValidLocationForNewEntity(GameEntityTypeData TypeData, ZenmevelPoint ProposedLocation, bool CanBeSeededOnInacessible, CollisionType Collision) {
      CollisionType WithWorldType = TypeData.ActorSubData == null ? CollisionType.WithWorldNoOverlap : CollisionType.WithActor;
      return GetIsValidLocationForNewEntity(TypeData, ProposedLocation, CanBeSeededOnInacessible, Collision, null, true, WithWorldType, true, 1f);
   }
   public bool GetIsValidLocationForNewEntity(GameEntityTypeData TypeData, ZenmevelPoint ProposedLocation, bool CanBeSeededOnInacessible, CollisionType Collision, GameEntity EntityToSkipCollisionsWith, bool CollidesWithEntitiesCreatedByEntityToSkip) {
      CollisionType WithWorldType = TypeData.ActorSubData == null ? CollisionType.WithWorldNoOverlap : CollisionType.WithActor;
      return GetIsValidLocationForNewEntity(TypeData, ProposedLocation, CanBeSeededOnInacessible, Collision, EntityToSkipCollisionsWith, CollidesWithEntitiesCreatedByEntityToSkip, WithWorldType, true, 1f);
   }

   /// <summary>
   /// Checks a type that has no instance yet, so sizes come from the type data and the height-only
   /// scale is fixed at 1. Tiles are tested before entities, and any single blocking tile or entity
   /// makes the result false.
   /// </summary>
   public bool GetIsValidLocationForNewEntity(GameEntityTypeData TypeData, ZenmevelPoint ProposedLocation, bool CanBeSeededOnInacessible, CollisionType Collision, GameEntity EntityToSkipCollisionsWith, bool CollidesWithEntitiesCreatedByEntityToSkip, CollisionType WithWorldType, bool CollideWithTileBehaviorType, float ScaleToCheck) {
      int heightBelowBottom = CurrentHeightInPixels;
      //do not allow any entity to go lower than the bottom of the screen
      if (ProposedLocation.Y > heightBelowBottom)
         return false;

      // A margin of 128 pixels is kept from both side edges on ground-level chunks; with a half
      // width of 40, X = 160 gives a left edge of 120, which is at or below 128, so the spot is
      // rejected.
      if (TypeData.MustBeVisibleToPlayer && GetIsGroundLevelChunk()) {
         if (ProposedLocation.X - TypeData.BaseCollisionWithActorHalfWidth <= 128)
            return false;
         if (ProposedLocation.X + TypeData.BaseCollisionWithActorHalfWidth >= CurrentWidthInPixels - 128)
            return false;
      }

      ZenmevelRectangle collisionRectangle;
      CollisionProfile collisionProfile = TypeData.CollisionProfile;
      collisionRectangle = TypeData.GetCollisionRectangle(ProposedLocation.X, ProposedLocation.Y, ScaleToCheck, 1f, Collision, CollisionFlavor.Regular);

      //first, check the tiles in the chunk
      List<Tile> tilesToCheck = GetAllTilesOverlappedByRectangle(collisionRectangle);
      // CollideWithTileBehaviorType is passed on so the caller decides whether tile behavior
      // counts. The tile test uses the unscaled base half width and height, while the tiles to
      // test were picked with the rectangle scaled by ScaleToCheck.
      for (int i = 0; i < tilesToCheck.Count; i++) {
         Tile tile = tilesToCheck[i];
         if (tile.CollidesWithLayersForEntityType(collisionProfile, CollideWithTileBehaviorType, ProposedLocation.X, ProposedLocation.Y, TypeData.BaseCollisionWithActorHalfWidth, TypeData.BaseCollisionWithActorHeight, null, WithWorldType, PlayerCollisionType.None)) {
            return false;
         }
      }


      //also check the other entities in the chunk
      EntityCollisionCheckCycleNonSim++;
      // Same shared counter as in the method above; each query increments it first, so stamps left
      // by any earlier query never match.
      if (EntityCollisionCheckCycleNonSim > 20000000)
         EntityCollisionCheckCycleNonSim = 0;

      for (int i = 0; i < tilesToCheck.Count; i++) {
         Tile tile = tilesToCheck[i];
         List<GameEntity> entities = tile.GameEntitiesWithCollisionFootprintOnThisTile;
         if (entities == null) continue;

         for (int j = 0; j < entities.Count; j++) {
            GameEntity entity = entities[j];
            if (entity.LastChunkToEntityCollisionCheckCycleNonSim == EntityCollisionCheckCycleNonSim)
               continue;
            entity.LastChunkToEntityCollisionCheckCycleNonSim = EntityCollisionCheckCycleNonSim;

            // The skip entity itself is always ignored; when
            // CollidesWithEntitiesCreatedByEntityToSkip is false, entities whose
            // CreatedByEntityWithID equals its PrimaryKeyID are ignored too.
            if (EntityToSkipCollisionsWith != null) {
               if (entity == EntityToSkipCollisionsWith) continue;
               if (!CollidesWithEntitiesCreatedByEntityToSkip)
                  if (entity.CreatedByEntityWithID == EntityToSkipCollisionsWith.PrimaryKeyID) continue;
            }
            // A quick pair test that rules entities out before their rectangle is built.
            if (!entity.GetIsThereAnyChanceOfIntersectionBetweenThisEntityAndAnotherEntityType(ProposedLocation, TypeData))
               continue;
            if (entity.GetIsConsideredAbsentFromChunk(AbsenteeType.CollisionsWhereOtherEntitiesShouldNotBeBlockedByMe))
               continue;
            // Spell-actor types are never blocked by characters or monsters here.
            if (entity.TypeData.CollisionProfile.IsCharacterOrMonsterForCollisions && TypeData.CollisionProfile.IsSpellActorForCollisions)
               continue;
            // The other entity's rectangle is taken at its current location, with the same
            // Collision type as the new one.
            if (!collisionRectangle.IntersectsWith(entity.GetCollisionRectangle(Collision, CollisionFlavor.Regular)))
               continue;

            // The entity's effective collision depth is passed, while the new type uses its base
            // depth from the type data.
            if (TypeData.CollidesWith(entity.TypeData, TypeData.EntityCollisionDepth, entity.EffectiveEntityCollisionDepth, false, false, WithWorldType, CollisionFlags.None, PlayerCollisionType.None))
               return false;
         }
      }


      return true;
   }

   /// <summary>
   /// Returns the first entity in GameEntities order whose type is listed; an empty type list
   /// matches nothing and gives null. Absence is judged with FullSimulationChecking here, unlike in
   /// the location checks.
   /// </summary>
   public GameEntity GetSingleCollidingEntityOfType(ZenmevelRectangle CollisionRectangle, CollisionType CollisionType, params GameEntityType[] GameEntityTypes) {
      for (int i = 0; i < this.GameEntities.Count; i++) {
         GameEntity Entity = this.GameEntities[i];
         bool needsAdd = false;
         for (int j = 0; j < GameEntityTypes.Length; j++) {
            if (Entity.TypeData.Type == GameEntityTypes[j]) {
               needsAdd = true;
               break;
            }
         }
         if (!needsAdd)
            continue;
         if (Entity.GetIsConsideredAbsentFromChunk(AbsenteeType.FullSimulationChecking)) continue;
         if (!Entity.GetCollisionRectangle(CollisionType, CollisionFlavor.Regular).IntersectsWith(CollisionRectangle))
            continue;
         return Entity;
      }

      return null;
   }

   /// <summary>
   /// Returns the shared tempGameEntityResultList_Entities, cleared at the start of each call, so a
   /// caller must finish with or copy it before the next call. The backward scan puts matches in
   /// reverse GameEntities order.
   /// </summary>
   public List<GameEntity> GetAllCollidingEntitiesOfType(ZenmevelRectangle CollisionRectangle, CollisionType CollisionType, params GameEntityType[] GameEntityTypes) {
      List<GameEntity> placeToPut = tempGameEntityResultList_Entities;
      placeToPut.Clear();

      GameEntity Entity;
      bool needsAdd = true;
      for (int i = GameEntities.Count - 1; i >= 0; i--) {
         Entity = GameEntities[i];
         needsAdd = false;
         for (int j = 0; j < GameEntityTypes.Length; j++) {
            if (Entity.TypeData.Type == GameEntityTypes[j]) {
               needsAdd = true;
               break;
            }
         }
         if (!needsAdd)
            continue;
         if (needsAdd && Entity.GetIsConsideredAbsentFromChunk(AbsenteeType.FullSimulationChecking)) needsAdd = false;
         if (needsAdd && !Entity.GetCollisionRectangle(CollisionType, CollisionFlavor.Regular).IntersectsWith(CollisionRectangle)) needsAdd = false;
         if (needsAdd) placeToPut.Add(Entity);
      }
      return placeToPut;
   }

   /// <summary>
   /// A negative IDThatNPCMustBeLowerThan turns the ID filter off; with 100, entities with
   /// PrimaryKeyID 100 or above are skipped. Player characters never match.
   /// </summary>
   public GameEntity GetCollidingNPC(ZenmevelRectangle CollisionRectangle, bool MustBeGuardianStone, bool MustBeStandingStill, long IDThatNPCMustBeLowerThan) {
      for (int i = 0; i < this.GameEntities.Count; i++) {
         GameEntity Entity = this.GameEntities[i];
         if (IDThatNPCMustBeLowerThan >= 0) {
            if (Entity.PrimaryKeyID >= IDThatNPCMustBeLowerThan)
               continue;
         }
         if (Entity.TypeData.Category != GameEntityCategory.Actor)
            continue;
         if (!Entity.TypeData.ActorSubData.GetCanBeNPC(false, false))
            continue;
         if (Entity.GetIsConsideredAbsentFromChunk(AbsenteeType.FullSimulationChecking)) continue;
         if (Entity.PlayerCharacterInstanceSubData != null) continue;
         if (MustBeGuardianStone) {
            if (Entity.TypeData.Category != GameEntityCategory.Actor || !Entity.TypeData.ActorSubData.IsGuardianStone)
               continue;
         }
         // Only the horizontal movement rate is checked, and entities without ActorInstanceSubData
         // pass this test.
         if (MustBeStandingStill) {
            if (Entity.ActorInstanceSubData != null)
               if (Entity.ActorInstanceSubData.CurrentMovementRateX != 0)
                  continue;
         }
         // Uses the EitherPartyIsASpell rectangle flavor, and an intersection needs positive width
         // and height, so rectangles that only share an edge do not count.
         ZenmevelRectangle intersectionRect = CollisionRectangle.GetIntersectionWith(Entity.GetCollisionRectangle(CollisionType.WithActor, CollisionFlavor.EitherPartyIsASpell));
         if (intersectionRect.Width <= 0 || intersectionRect.Height <= 0)
            continue;
         return Entity;
      }

      return null;
   }

   /// <summary>
   /// Forward scan; returns the first actor with a healing ability whose rectangle overlaps the
   /// given entity's, using that entity's own intersection helper.
   /// </summary>
   public GameEntity GetCollidingHealer(GameEntity EntityToFindFor) {
      for (int i = 0; i < this.GameEntities.Count; i++) {
         GameEntity Entity = this.GameEntities[i];
         if (Entity.TypeData.ActorSubData == null || Entity.TypeData.ActorSubData.HealingAbilityAppliedToCollidingPlayers == AbilityType.None)
            continue;
         if (Entity.GetIsConsideredAbsentFromChunk(AbsenteeType.FullSimulationChecking)) continue;
         ZenmevelRectangle intersectionRect = EntityToFindFor.GetCollisionIntersectionWithEntity(CollisionType.WithActor, Entity);
         if (intersectionRect.Width <= 0 || intersectionRect.Height <= 0)
            continue;
         return Entity;
      }

      return null;
   }


   public GameEntity GetCollidingMessageObject(ZenmevelRectangle CollisionRectangle, GameEntity EntityToExclude) {
      // Backward scan, so among overlapping actors with a message the one latest in GameEntities
      // wins; EntityToExclude and player characters are skipped.
      for (int i = this.GameEntities.Count - 1; i >= 0; i--) {
         GameEntity Entity = this.GameEntities[i];
         if (Entity.ActorInstanceSubData == null || Entity.ActorInstanceSubData.MessageToShow == "")
            continue;
         if (Entity.GetIsConsideredAbsentFromChunk(AbsenteeType.FullSimulationChecking) || Entity == EntityToExclude) continue;
         if (!Entity.GetCollisionRectangle(CollisionType.WithActor, CollisionFlavor.Regular).IntersectsWith(CollisionRectangle))
            continue;
         if (Entity.PlayerCharacterInstanceSubData != null) continue;
         return Entity;
      }

      return null;
   }

   /// <summary>
   /// Backward scan returning the last listed, present, non-player entity of a listed type that
   /// overlaps. Mission doors are hidden while the region offers no non-secret mission, but secret
   /// mission doors stay.
   /// </summary>
   public GameEntity GetCollidingEntityOfType(ZenmevelRectangle CollisionRectangle, GameEntity EntityToExclude, params GameEntityType[] EntityTypes) {
      bool hasMatch = false;
      for (int i = this.GameEntities.Count - 1; i >= 0; i--) {
         GameEntity Entity = this.GameEntities[i];
         if (Entity.GetIsConsideredAbsentFromChunk(AbsenteeType.FullSimulationChecking) || Entity == EntityToExclude)
            continue;

         if (Entity.TypeData.DoNotRenderOrInteractAtAll) continue;
         //skip stuff like distant mountains
         if (Entity.TypeData.Category == GameEntityCategory.StaticObject && Entity.TypeData.StaticObjectSubData.IsDoorToMissionArea && !Entity.TypeData.StaticObjectSubData.IsDoorToSecretMissionArea && this.Region.GetAvailableNonSecretMission() == null) continue;
         // Reset for each entity before its type is matched.
         hasMatch = false;
         for (int j = 0; j < EntityTypes.Length; j++) {
            if (EntityTypes[j] == Entity.TypeData.Type) {
               hasMatch = true;
               break;
            }
         }

         if (!hasMatch)
            continue;

         if (!Entity.GetCollisionRectangle(CollisionType.WithActor, CollisionFlavor.Regular).IntersectsWith(CollisionRectangle))
            continue;

         if (Entity.PlayerCharacterInstanceSubData != null) continue;
         return Entity;
      }

      return null;
   }

   public GameEntity GetCollidingEntityWithInteractionPossibility(ZenmevelRectangle CollisionRectangle, GameEntity EntityToExclude, PlayerInteractionInterfaceType RequiredInteractionType) {
      for (int i = this.GameEntities.Count - 1; i >= 0; i--) {
         GameEntity Entity = this.GameEntities[i];
         // An entity qualifies through an interaction interface, a placeable building it can
         // receive, or a transform on interaction; it is skipped only when all three are None.
         if (Entity.TypeData.PlayerInteractionInterfaceType == PlayerInteractionInterfaceType.None)
            if (Entity.TypeData.CanReceivePlaceableBuilding == GameEntityType.None)
               if (Entity.TypeData.TransformsIntoUponPlayerInteraction == GameEntityType.None)
                  continue;
         if (Entity.GetIsConsideredAbsentFromChunk(AbsenteeType.FullSimulationChecking) || Entity == EntityToExclude)
            continue;

         if (Entity.TypeData.DoNotRenderOrInteractAtAll) continue;
         //skip stuff like distant mountains
         if (Entity.TypeData.Category == GameEntityCategory.StaticObject && Entity.TypeData.StaticObjectSubData.IsDoorToMissionArea && !Entity.TypeData.StaticObjectSubData.IsDoorToSecretMissionArea && this.Region.GetAvailableNonSecretMission() == null) continue;

         // None means any interaction type; otherwise the interface must match exactly, so
         // entities that qualify only through buildings or transforms are left out.
         if (RequiredInteractionType != PlayerInteractionInterfaceType.None && Entity.TypeData.PlayerInteractionInterfaceType != RequiredInteractionType) continue;

         if (!Entity.GetCollisionRectangle(CollisionType.WithActor, CollisionFlavor.Regular).IntersectsWith(CollisionRectangle))
            continue;

         if (Entity.PlayerCharacterInstanceSubData != null) continue;
         return Entity;
      }

      return null;
   }

   /// <summary>
   /// Ordinary entrances are tried first, and mission doors only when none is found. The index is
   /// the position in that entity's EntranceDefinitions, or -1 when nothing matches.
   /// </summary>
   public GameEntity GetCollidingEntrance(ZenmevelRectangle CollisionRectangle, out int CollidingEntranceIndex) {
      GameEntity result = GetCollidingEntranceInner(CollisionRectangle, false, out CollidingEntranceIndex);
      if (result == null)
         result = GetCollidingEntranceInner(CollisionRectangle, true, out CollidingEntranceIndex);
      return result;
   }
   /// <summary>
   /// Forward scan over present, rendered static objects that have entrance definitions; the first
   /// overlapping footprint wins.
   /// </summary>
   private GameEntity GetCollidingEntranceInner(ZenmevelRectangle CollisionRectangle, bool CanBeMissionEntrance, out int CollidingEntranceIndex) {
      for (int i = 0; i < this.GameEntities.Count; i++) {
         GameEntity Entity = this.GameEntities[i];
         if (Entity.TypeData.Category != GameEntityCategory.StaticObject)
            continue;
         if (Entity.TypeData.StaticObjectSubData.EntranceDefinitions == null) continue;
         if (Entity.GetIsConsideredAbsentFromChunk(AbsenteeType.FullSimulationChecking)) continue;
         if (!CanBeMissionEntrance)
            if (Entity.TypeData.StaticObjectSubData.IsDoorToMissionArea || Entity.TypeData.StaticObjectSubData.IsDoorToSecretMissionArea)
               continue;
         if (!Entity.GetShouldRender()) continue;

         // Footprints are stored relative to the entity, so the query is moved into its local
         // space: a query at (300, 500) against an entity at (250, 450) is compared as (50, 50).
         ZenmevelRectangle flippedRect = CollisionRectangle;
         flippedRect.X -= Entity.CurrentLocation.X;
         flippedRect.Y -= Entity.CurrentLocation.Y;

         for (int j = 0; j < Entity.TypeData.StaticObjectSubData.EntranceDefinitions.Length; j++) {
            EntranceDefinition Definition = Entity.TypeData.StaticObjectSubData.EntranceDefinitions[j];
            if (Definition.RelativeFootprint.IntersectsWith(flippedRect)) {
               CollidingEntranceIndex = j;
               return Entity;
            }
         }
      }

      CollidingEntranceIndex = -1;
      return null;
   }

   /// <summary>
   /// X &gt;&gt; 6 divides by 64 rounding down, so negative pixels give negative tile indices,
   /// which the bounds check rejects. X maps to the column and Y to the row.
   /// </summary>
   public void SetUnexploredPointOfInterestAsCloseAsPossibleToCoordinate(int X, int Y) {
      SetUnexploredPointOfInterestAsCloseAsPossibleToRowCol(X >> 6, Y >> 6);
   }

   /// <summary>
   /// Does nothing when out of range. A tile qualifies when it has no point of interest and one of
   /// the three seed behavior types, and the start tile is tried before any search.
   /// </summary>
   public void SetUnexploredPointOfInterestAsCloseAsPossibleToRowCol(int Col, int Row) {
      if (Col < 0 || Row < 0 || Col >= CurrentWidthInTiles || Row >= CurrentHeightInTiles) return;

      Tile tile = Tiles[Row][Col];
      if (tile.PointOfInterestType == TilePointOfInterestType.None && (tile.BehaviorType == TileBehaviorType.EntitySeedSurfaceAny || tile.BehaviorType == TileBehaviorType.EntitySeedUndergroundAny || tile.BehaviorType == TileBehaviorType.EntitySeedSurfaceOrUndergroundAny)) {
         tile.PointOfInterestType = TilePointOfInterestType.Unexplored;
         return;
      }

      //Search in an expanding set of concentric bands about the given spot; bands expand outward until we find one with
      //no valid search result anywhere on it (which necessarily is the edge of the map by definition)
      for (int i = 0; i < CurrentHeightInTiles; i++)
         for (int j = 0; j < CurrentWidthInTiles; j++)
            Tiles[i][j].WorkingInt = -1;
      // WorkingInt of -1 means not yet reached and 0 means reached; only the start tile begins
      // reached.
      tile.WorkingInt = 0;
      
      // Counts tiles newly reached in a pass; when a pass reaches none, every tile connected to
      // the start has been tried and the method ends without marking anything.
      int noResultsCount = 0;
      do {
         noResultsCount = 0;
         
         // The longer side becomes the outer loop; apart from scan order the two branches are the
         // same.
         if (CurrentWidthInTiles >= CurrentHeightInTiles) {
            for (int iw = 0; iw < CurrentWidthInTiles; iw++) {
               for (int ih = 0; ih < CurrentHeightInTiles; ih++) {
                  tile = Tiles[ih][iw];
                  if (tile.WorkingInt >= 0)
                     continue;
                  //as soon as any of these fail, we want to go to the next loop iteration
                  if ((ih > 0 && Tiles[ih - 1][iw].WorkingInt >= 0) ||
                      (iw > 0 && Tiles[ih][iw - 1].WorkingInt >= 0) ||
                      (ih < CurrentHeightInTiles - 1 && Tiles[ih + 1][iw].WorkingInt >= 0) ||
                      (iw < CurrentWidthInTiles - 1 && Tiles[ih][iw + 1].WorkingInt >= 0)) {
                     // Marks take effect at once, so later tiles in the same pass can be reached
                     // through this one; a pass can spread far along the scan direction, and the
                     // tile chosen is the first candidate reached in scan order.
                     tile.WorkingInt = 0;  //might as well set it to skip a maybe-pointless check in a future loop
                     ++noResultsCount;
                     if (tile.PointOfInterestType == TilePointOfInterestType.None && (tile.BehaviorType == TileBehaviorType.EntitySeedSurfaceAny || tile.BehaviorType == TileBehaviorType.EntitySeedUndergroundAny || tile.BehaviorType == TileBehaviorType.EntitySeedSurfaceOrUndergroundAny)) {
                        tile.PointOfInterestType = TilePointOfInterestType.Unexplored;
                        return;
                     }
                  }
               }
            }
         } else {
            for (int ih = 0; ih < CurrentHeightInTiles; ih++) {
               for (int iw = 0; iw < CurrentWidthInTiles; iw++) {
                  tile = Tiles[ih][iw];
                  if (tile.WorkingInt >= 0)
                     continue;
                  //as soon as any of these fail, we want to go to the next loop iteration
                  if ((ih > 0 && Tiles[ih - 1][iw].WorkingInt >= 0) ||
                      (iw > 0 && Tiles[ih][iw - 1].WorkingInt >= 0) ||
                      (ih < CurrentHeightInTiles - 1 && Tiles[ih + 1][iw].WorkingInt >= 0) ||
                      (iw < CurrentWidthInTiles - 1 && Tiles[ih][iw + 1].WorkingInt >= 0)) {
                     tile.WorkingInt = 0;  //might as well set it to skip a maybe-pointless check in a future loop
                     ++noResultsCount;
                     if (tile.PointOfInterestType == TilePointOfInterestType.None && (tile.BehaviorType == TileBehaviorType.EntitySeedSurfaceAny || tile.BehaviorType == TileBehaviorType.EntitySeedUndergroundAny || tile.BehaviorType == TileBehaviorType.EntitySeedSurfaceOrUndergroundAny)) {
                        tile.PointOfInterestType = TilePointOfInterestType.Unexplored;
                        return;
                     }
                  }
               }
            }
         }
      } while (noResultsCount > 0);
   }

   #endregion
}
