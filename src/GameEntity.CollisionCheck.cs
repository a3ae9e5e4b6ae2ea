/*
 * Resolves the move an entity made since its last check against its current chunk. The target
 * position is tested against a bounding kill box, the chunk's tiles and any entities whose
 * footprints lie on the tiles it touches. It is then pushed back toward the previous position,
 * randomly bumped, or reverted. RunCollisionCheck then writes the settled location, runs melee,
 * explosion and pierce effects for the entities it touched, and may mark the entity for removal or
 * queue a self-destruct. It relies on state kept between calls: hasPendingCollisionCheck must be
 * set beforehand and is consumed on entry, and oldX/oldY hold the last settled position.
 * nextCollisionType chooses the kind of collision and is reset to SkipCollision at the end, so it
 * must be set again before each call that should collide.
 */
using System;
using System.Linq;

public partial class GameEntity
{
    //single tiles cannot cross chunk border, so scoping consular to the chunk
    public void RunCollisionCheck()
    {
        //safety check, was crashing on exit
        if ( !this.hasPendingCollisionCheck)
            return;
        // The flag is cleared before any of the early returns below, so a call that bails out on a
        // missing chunk, on playback or on absence still uses up the pending request.
        this.hasPendingCollisionCheck = false;
        // Without a chunk, its tile grid or its entity list there is nothing to test against;
        // returning here also skips the save of oldX/oldY and the reset of nextCollisionType at
        // the end.
        if ( this.CurrentChunk == null ||
                this.CurrentChunk.Tiles == null || this.CurrentChunk.GameEntities == null )
            return;

        //do not process if that is the case
        if ( this.GetRoleOfThisProcessInSimulatingThisEntity().GetMayPlayBackMovementUpdatesForThisEntity() )
            return;
        //do not process if we are absent from a chunk in this way -- hit by a collision at depth, or soemthing else
        if ( this.GetIsConsideredAbsentFromChunk( AbsenteeType.CollisionsWhereIShouldNotGoThroughSolidWallsAndStuff ) )
            return;

        //pre-calcs
        if ( this.TypeData.SkipsAllCollisionsFromSelf || ( this.StaticObjectInstanceSubData != null && this.StaticObjectInstanceSubData.SkipAllFurtherCollisionsOfThisWithOthers ) )
            this.nextCollisionType = CollisionType.SkipCollision;

        //this is here presently mostly to let us do some very light optimization to let corpses stop checking
        if ( this.StaticObjectInstanceSubData != null )
            this.StaticObjectInstanceSubData.SkipAllFurtherCollisionsOfThisWithOthers = true;

        // These flags are passed to IsValidToCollideWithOtherEntity for every candidate entity;
        // they stay None unless the switch below sets them.
        CollisionFlags flags = CollisionFlags.None;

        // Only a player character doing either world collision type gets the three ignore flags
        // combined; every other type and entity keeps None.
        switch ( this.nextCollisionType )
        {
            case CollisionType.WithWorldNoOverlap:
            case CollisionType.WithWorldFlexible:
                if ( this.PlayerCharacterInstanceSubData != null )
                    flags = CollisionFlags.IgnoreEntitiesThatAreHavingTheirMovementPlayedBack |
                       CollisionFlags.IgnoreCharactersWhenWeAreBothCharactersOrMonsters |
                       CollisionFlags.IgnoreMonstersWhenWeAreBothCharactersOrMonsters;
                break;
        }

        //super special case for player in particular. For some reason!
        if ( this.nextCollisionType == CollisionType.WithWorldNoOverlap )
        {
            // The flags above were chosen from the type before this conversion, so a player keeps
            // the ignore flags while the rest of the check runs as WithActor.
            if ( this.PlayerCharacterInstanceSubData != null )
                this.nextCollisionType = CollisionType.WithActor;
        }
        //locals
        double baseNextTryX = this.CurrentLocationF.X;
        double baseNextTryY = this.CurrentLocationF.Y;
        // By here nextCollisionType has been forced to SkipCollision for self-skipping types, and
        // for static objects on every call after their first, since their instance flag is set
        // true on each pass. A player's WithWorldNoOverlap has also become WithActor. The value
        // captured here fixes the type used for the first collision rectangle.
        CollisionType originalNextCollisionType = this.nextCollisionType;
        //since we could alter these later
        double nextTryX = baseNextTryX;
        // nextTryX/Y are the working position that pushes, bumps and kill-box corrections change;
        // baseNextTryX/Y keep where movement put the entity.
        double nextTryY = baseNextTryY;

        //if we have not moved, let's save ourselves trouble
        if ( baseNextTryX == this.oldX && baseNextTryY == this.oldY )
            return;

        // Each flag is true whenever that axis moved at all, whatever the other axis did; the
        // kill-box correction below only shifts an axis whose flag is set. The no-movement return
        // just above leaves oldX/oldY, nextCollisionType and the working lists untouched.
        bool xOnlyChanged = (baseNextTryX != this.oldX );
        bool yOnlyChanged = (baseNextTryY != this.oldY );
        bool xWasTheBiggerChange = Math.Abs(baseNextTryX - this.oldX ) > Math.Abs(baseNextTryY - this.oldY);
        // Math.Round with no mode rounds halves to the even integer, so 10.5 gives 10 and 11.5
        // gives 12; every pixel push below is clamped against these rounded old values.
        int oldXRounded = (int) Math.Round( this.oldX );
        int oldYRounded = (int) Math.Round( this.oldY );
        int nextTryXRounded = (int) Math.Round( baseNextTryX );
        int nextTryYRounded = (int) Math.Round( baseNextTryY );
        Tile[][] tiles = this.CurrentChunk.Tiles;
        // mainRect is the collision box at the uncorrected target; the kill-box test below uses
        // only this rectangle, so its X and Y corrections are both judged from the same box.
        ZenmevelRectangle mainRect = TypeData.GetCollisionRectangle( nextTryXRounded, nextTryYRounded, this.CurrentScaleSim,
                this.CurrentHeightOnlyScaleSim, originalNextCollisionType, CollisionFlavor.Regular );
        bool hitEdge = false;
        bool explodesOnCollision = false;
        bool onlyExplodesOnCollisionWithEntity = false;
        bool piercesOnCollision = false;
        bool onlyPiercesOnCollisionWithEntity = false;
        bool isPowerfulPiercing = false;

        // The five shot properties come only from actor type data; an entity of any other category
        // neither explodes nor pierces here.
        if ( this.TypeData.Category == GameEntityCategory.Actor )
        {
            explodesOnCollision = this.TypeData.ActorSubData.ExplodesOnCollision;
            onlyExplodesOnCollisionWithEntity = this.TypeData.ActorSubData.ExplodesOnCollisionWithEntityOnly;
            piercesOnCollision = this.TypeData.ActorSubData.PiercesOnCollision;
            onlyPiercesOnCollisionWithEntity = this.TypeData.ActorSubData.PiercesOnCollisionWithEntityOnly;
            isPowerfulPiercing = this.TypeData.ActorSubData.IsPowerfulPiercingShot;
        }

        // Both lists collect the entities touched during this call and are read after the loop by
        // the melee, explosion and pierce steps.
        workingEntitiesCollidedWith.Clear();
        workingExplosiveEntitiesCollidedWith.Clear();


        // These four values are used directly as pixel offsets for the kill box; zero leaves that
        // side on the chunk edge, and a negative value pulls it inward.
        int numTilesToExtendRestrictedMovementAreaByDueToGroundActors = 0;
        int numTilesToExtendUpBottomRestrictionDueToMonsters = 0;
        int numTilesToExtendRestrictedMovementAreaByDueToOffGroundPlaneKillboxActors = 0;
        int numTilesToPullBackTopBottomRestrictionDueToOffCharacterMonsters = 0;
        // The default box covers the whole chunk in pixels.
        ZenmevelRectangle staticKillBox = ZenmevelRectangle.Create( 0, 0, this.CurrentChunk.CurrentWidthInPixels, this.CurrentChunk.CurrentHeightInPixels );
        if ( nextCollisionType != CollisionType.SkipCollision )
        {
            // Inward offsets apply only in ground-level chunks; in any other chunk the kill box
            // stays the full chunk.
            if ( this.CurrentChunk.GetIsGroundLevelChunk() )
            {
                if ( this.TypeData.ActorSubData != null &&
                        ( this.TypeData.ActorSubData.MonsterScale > MonsterScale.None ||
                          this.TypeData.ActorSubData.GetCanBeNPC( false, false ) ) )
                {
                    // Monster-scale actors and actors that can be NPCs get their top edge pulled
                    // in by 128 and their bottom edge by 5.
                    numTilesToPullBackTopBottomRestrictionDueToOffCharacterMonsters = -128;
                    numTilesToExtendUpBottomRestrictionDueToMonsters = -5;
                }

                // Entities that must be visible to the player, and non-player characters, get both
                // side edges pulled in by 128. Actors that turn around at the chunk side are
                // exempt unless they are bosses.
                if ( ( this.TypeData.MustBeVisibleToPlayer ||
                        ( this.CharacterInstanceSubData != null && this.PlayerCharacterInstanceSubData == null )
                        ) &&
                        ( this.TypeData.ActorSubData == null ||
                          !this.TypeData.ActorSubData.TurnsAroundWhenOffSideOfGroundLevelChunk ||
                          (
                              this.CharacterInstanceSubData != null &&
                              this.CharacterInstanceSubData.BossType != BossType.None
                           )
                       )
                   )
                {
                    numTilesToExtendRestrictedMovementAreaByDueToOffGroundPlaneKillboxActors = -128;
                    numTilesToExtendRestrictedMovementAreaByDueToGroundActors = -128;
                }

                // Players get the top pulled in by 128 but keep the full bottom.
                if ( this.PlayerCharacterInstanceSubData != null )
                    numTilesToPullBackTopBottomRestrictionDueToOffCharacterMonsters = -128;
            }

            // The left edge ends at the negated ground-actor value and the right at width plus the
            // killbox-actor value, so each side moves in by its own offset. The top moves by the
            // pull-back value and the bottom by the monster value. Example, read as origin and
            // size like the default box above: a monster matching only the first rule, in a chunk
            // W by H, gets left 0, right W, top 128, bottom H - 5.
            staticKillBox = ZenmevelRectangle.Create( -numTilesToExtendRestrictedMovementAreaByDueToGroundActors,
                    -numTilesToPullBackTopBottomRestrictionDueToOffCharacterMonsters,
                    this.CurrentChunk.CurrentWidthInPixels + ( numTilesToExtendRestrictedMovementAreaByDueToGroundActors +
                                                               numTilesToExtendRestrictedMovementAreaByDueToOffGroundPlaneKillboxActors ),
                    this.CurrentChunk.CurrentHeightInPixels + ( numTilesToPullBackTopBottomRestrictionDueToOffCharacterMonsters +
                            numTilesToExtendUpBottomRestrictionDueToMonsters ) );

            // A box past the left edge is shifted right by the overrun, but only if X moved this
            // step; with left 128 and box X 120 the target moves 8 pixels right. Either way
            // hitEdge is set, which lets the effect handling after the loop run.
            if ( mainRect.X < staticKillBox.Left )
            {
                if ( xOnlyChanged )
                {
                    nextTryX = nextTryXRounded = nextTryXRounded + ( staticKillBox.Left - mainRect.X );
                }
                hitEdge = true;
            }
            else if ( mainRect.Right > staticKillBox.Right )
            {
                if ( xOnlyChanged )
                {
                    nextTryX = nextTryXRounded = nextTryXRounded - ( mainRect.Right - staticKillBox.Right );
                }
                hitEdge = true;
            }
            // The vertical check mirrors the horizontal one and is independent of it, so a box off
            // a corner can be corrected on both axes in one call.
            if ( mainRect.Y < staticKillBox.Top )
            {
                if ( yOnlyChanged )
                {
                    nextTryY = nextTryYRounded = nextTryYRounded + ( staticKillBox.Top - mainRect.Y );
                }
                hitEdge = true;
            }
            else if ( mainRect.Bottom > staticKillBox.Bottom )
            {
                if ( yOnlyChanged )
                {
                    nextTryY = nextTryYRounded = nextTryYRounded - ( mainRect.Bottom - staticKillBox.Bottom );
                }
                hitEdge = true;
            }
        }
        // Computed once per call and passed to every tile test below.
        PlayerCollisionType tilePlayerCollisionType = this.CalculatePlayerCollisionType();
        Tile hitTile = null;
        bool hitPierceStop = false;
        bool actuallyHitSomething = false;
        int intersectingTilesX1 = -1;
        int intersectingTilesX2 = -1;
        int intersectingTilesY1 = -1;
        int intersectingTilesY2 = -1;
        // Two limits bound the retry loop. attemptsForBackoff counts every pass and stops the loop
        // after NumberPositionRechecksAllowed passes, while remainingBackoffs is spent only by
        // tile or kill-box retries. With an allowance of zero the first pass stops at once, and
        // the entity is put back at its old position unless it is a shot carrying on.
        int remainingBackoffs = this.TypeData.NumberPositionRechecksAllowed;
        int attemptsForBackoff = 0;

        #region Main Collision
        //short circuit any other code if we're skipping collisions
        if ( this.nextCollisionType == CollisionType.SkipCollision )
        {
            // SkipCollision only rebuilds the box and clamps its tile range; no tile or entity is
            // tested and no stop is raised, so the position that movement produced is kept.
            mainRect = TypeData.GetCollisionRectangle( nextTryXRounded, nextTryYRounded, this.CurrentScaleSim,
                   this.CurrentHeightOnlyScaleSim, this.nextCollisionType, CollisionFlavor.Regular );
            //get the chunk X coords only once, so we don't have to recaclulate them below
            intersectingTilesX1 = mainRect.X >> 6;//divide by 64, because tiles are 64 pixels now
            intersectingTilesX2 = mainRect.Right >> 6;
            intersectingTilesY1 = mainRect.Y >> 6;
            intersectingTilesY2 = mainRect.Bottom >> 6;
            // Each index is clamped into the chunk's tile range so the grid lookups below cannot
            // go out of bounds.
            if ( intersectingTilesX1 < 0 )
                intersectingTilesX1 = 0;
            else if ( intersectingTilesX1 >= this.CurrentChunk.CurrentWidthInTiles )
                intersectingTilesX1 = this.CurrentChunk.CurrentWidthInTiles - 1;
            if ( intersectingTilesX2 < 0 )
                intersectingTilesX2 = 0;
            else if ( intersectingTilesX2 >= this.CurrentChunk.CurrentWidthInTiles )
                intersectingTilesX2 = this.CurrentChunk.CurrentWidthInTiles - 1;
            if ( intersectingTilesY1 < 0 )
                intersectingTilesY1 = 0;
            else if ( intersectingTilesY1 >= this.CurrentChunk.CurrentHeightInTiles )
                intersectingTilesY1 = this.CurrentChunk.CurrentHeightInTiles - 1;
            if ( intersectingTilesY2 < 0 )
                intersectingTilesY2 = 0;
            else if ( intersectingTilesY2 >= this.CurrentChunk.CurrentHeightInTiles )
                intersectingTilesY2 = this.CurrentChunk.CurrentHeightInTiles - 1;

            mainRect = TypeData.GetCollisionRectangle( nextTryXRounded, nextTryYRounded, this.CurrentScaleSim,
                   this.CurrentHeightOnlyScaleSim, this.nextCollisionType, CollisionFlavor.Regular );
        }
        else
        {
            // shouldRepeat asks for another pass at the adjusted position. shouldRemoteSaveRepeat
            // stays true when the cause was a tile or the kill box, and entity pushes clear it, so
            // those retry without spending a backoff or a random bump.
            bool shouldRepeat = true;
            bool shouldRemoteSaveRepeat = true;
            // isBackwardsX is true when moving toward larger X. isBackwardsY is also true when Y
            // did not change, so a vertical push on an unmoved axis subtracts, is clamped to the
            // old Y, and leaves Y where it was.
            bool isBackwardsX = nextTryX > this.oldX;
            bool isBackwardsY = nextTryY >= this.oldY;
            bool hasBumpedOnce = false;
            // minZ uses 100000000 as a not-set marker; IsValidToCollideWithOtherEntity may lower
            // it through ref to report a Y to place the entity at.
            int groundBumps = 0, minZ = 100000000;

            // Each pass rebuilds the box from the working position, scans tiles row by row and
            // stops at the first change, so later tiles are tested against the corrected position
            // on the next pass.
            while ( shouldRepeat && hitPierceStop == false )
            {
                attemptsForBackoff++;
                // The count is checked before any work, so an allowance of N runs at most N
                // passes.
                if ( attemptsForBackoff > this.TypeData.NumberPositionRechecksAllowed )
                {
                    hitPierceStop = true;
                    break;
                }
                // Cleared at the top so a pass that finds nothing ends the loop.
                shouldRepeat = false;

                //do it again, and reset this
                shouldRemoteSaveRepeat = true;

                // Rounding the working position each pass picks up pushes and random bumps from
                // the previous pass.
                nextTryXRounded = (int) Math.Round( nextTryX );
                nextTryYRounded = (int) Math.Round( nextTryY );
                mainRect = this.TypeData.GetCollisionRectangle( nextTryXRounded, nextTryYRounded, this.CurrentScaleSim,
                       this.CurrentHeightOnlyScaleSim, this.nextCollisionType, CollisionFlavor.Regular );
                intersectingTilesX1 = mainRect.X >> 6;//divide by 64, because tiles are 64 pixels now
                intersectingTilesX2 = mainRect.Right >> 6;
                intersectingTilesY1 = mainRect.Y >> 6;
                intersectingTilesY2 = mainRect.Bottom >> 6;
                if ( intersectingTilesX1 < 0 )
                    intersectingTilesX1 = 0;
                else if ( intersectingTilesX1 >= this.CurrentChunk.CurrentWidthInTiles )
                    intersectingTilesX1 = this.CurrentChunk.CurrentWidthInTiles - 1;
                if ( intersectingTilesX2 < 0 )
                    intersectingTilesX2 = 0;
                else if ( intersectingTilesX2 >= this.CurrentChunk.CurrentWidthInTiles )
                    intersectingTilesX2 = this.CurrentChunk.CurrentWidthInTiles - 1;
                if ( intersectingTilesY1 < 0 )
                    intersectingTilesY1 = 0;
                else if ( intersectingTilesY1 >= this.CurrentChunk.CurrentHeightInTiles )
                    intersectingTilesY1 = this.CurrentChunk.CurrentHeightInTiles - 1;
                if ( intersectingTilesY2 < 0 )
                    intersectingTilesY2 = 0;
                else if ( intersectingTilesY2 >= this.CurrentChunk.CurrentHeightInTiles )
                    intersectingTilesY2 = this.CurrentChunk.CurrentHeightInTiles - 1;
                // This box, at the current working position, is the one tested against the kill
                // box and the tiles during this pass.
                mainRect = this.TypeData.GetCollisionRectangle( nextTryXRounded, nextTryYRounded, this.CurrentScaleSim,
                       this.CurrentHeightOnlyScaleSim, this.nextCollisionType, CollisionFlavor.Regular );//rewcalculate since we may have changed our X or Y
                //generics
                AttackStance myStance = GetAttackStance();

                //colliding with other entities
                EntityCollisionCheckCycleNonSim++;
                // The pass counter wraps to zero after 20000000; each pass gets a new value, so
                // entities stamped in an earlier pass are tested again.
                if ( EntityCollisionCheckCycleNonSim > 20000000 )
                    EntityCollisionCheckCycleNonSim = 0;
                // Whether this process may start collisions from this entity; during chunk
                // generation it is treated as allowed.
                bool iShouldAskFirstForEntityCollisions = this.GetRoleOfThisProcessInSimulatingThisEntity().GetMayInitiateCollisionsByThisEntityAgainstOtherEntities() || MapGenerator.IsGeneratingChunk;

                // The ranges are already clamped, so the bounds checks inside only matter for a
                // chunk with zero rows or columns, where the clamp yields -1.
                for ( int y = intersectingTilesY1; y <= intersectingTilesY2; y++ )
                {
                    //if we're out of bounds of the chunk, do not check collisions for this tile
                    if ( y < 0 || y >= this.CurrentChunk.CurrentHeightInTiles )
                        continue;

                    //If we've already flagged that we need to recalculate, then bail
                    if ( shouldRepeat == true )
                        break;

                    for ( int x = intersectingTilesX1; x <= intersectingTilesX2; x++ )
                    {
                        //if we're out of bounds of the chunk, do not check collisions for this tile
                        if ( x < 0 || x >= this.CurrentChunk.CurrentWidthInTiles )
                            continue;

                        // The grid is indexed row first, as Tiles[y][x].
                        Tile tile = tiles[y][x];

                        //bound checking to YOU ARE RUNNING INTO A WALL
                        if ( mainRect.X < staticKillBox.Left )
                            shouldRepeat = true;
                        else if ( mainRect.Right > staticKillBox.Right )
                            shouldRepeat = true;
                        if ( mainRect.Y < staticKillBox.Top )
                            shouldRepeat = true;
                        else if ( mainRect.Bottom > staticKillBox.Bottom )
                            shouldRepeat = true;

                        // A box still outside the kill box moves nothing and only asks for a retry
                        // at the same position. Non-WithWorldNoOverlap entities then spend
                        // backoffs until the loop gives up and they are put back, while
                        // WithWorldNoOverlap entities are bumped instead.
                        if ( shouldRepeat )
                        {
                            // A piercer that may hit non-entities counts the edge as a hit, which
                            // later leads to its removal or self-destruct.
                            if ( ( piercesOnCollision && !onlyPiercesOnCollisionWithEntity ) )
                                actuallyHitSomething = true;
                            // The break leaves the column loop; the row loop then sees
                            // shouldRepeat and stops too.
                            break;
                        }

                        bool collidedWithTile = false;
                        bool pushOutVertically;

                        // The second argument enables tile behaviours only for WithWorldNoOverlap
                        // when the type does not skip them; pushOutVertically tells which axis to
                        // resolve first.
                        if ( tile.CollidesWithLayersForEntityType( this.TypeData.CollisionProfile, nextCollisionType == CollisionType.WithWorldNoOverlap && !TypeData.SkipsWithWorldFirstCollisionsWithTileBehaviors,
                                nextTryXRounded, nextTryYRounded, this.GetEffectiveCollisionWithActorHalfWidth(), this.GetEffectiveCollisionWithActorHeight(), this, nextCollisionType, tilePlayerCollisionType,
                                out pushOutVertically ) )
                        {
                            collidedWithTile = true;
                            hitTile = tile;
                            // While the chunk is still being generated, any tile overlap during
                            // WithWorldNoOverlap placement ends the loop at once. The entity is
                            // then marked for removal, and also put back unless it pierces or
                            // explodes.
                            if ( nextCollisionType == CollisionType.WithWorldNoOverlap &&
                                    !this.CurrentChunk.HasFinishedBeingGenerated )
                            {
                                shouldRepeat = true;
                                hitPierceStop = true;
                                actuallyHitSomething = true;
                                break;
                            }
                        }

                        if ( collidedWithTile )
                        {
                            bool checkAnyways;
                            // Only a non-negative result is used. The three branches below move to
                            // a smaller Y, accept an equal Y, or fall back to box pushes when
                            // checkAnyways is false; any other result leaves the position alone.
                            int newY = tile.CalculateCollisionYWithAngledCentralLayer( this.TypeData.CollisionProfile, nextTryXRounded, nextTryYRounded,
                                          this.TypeData.BaseCollisionWithActorHalfWidth, nextCollisionType, tilePlayerCollisionType, out checkAnyways );
                            // A smaller Y is taken as the new position and retried; with next Y
                            // 300 and a result of 288, the entity moves to 288.
                            if ( newY >= 0 && newY < nextTryYRounded )
                            {
                                nextTryY = nextTryYRounded = newY;
                                shouldRepeat = true;
                                if ( !this.CurrentChunk.HasRunFirstCycleSinceLoading && this.CurrentChunk.HasFinishedBeingGenerated )
                                    UnityEngine.Debug.Log( "Entity on ANGLED MAYBE moved on load! " + TypeData.TypeAsString + ": " + CurrentLocation + " ... " + nextTryXRounded + "," + nextTryYRounded + " ... " + tile.BoundsInWorldCoordinates + "\n\n" + tile.GetDebugInfo() );
                            }
                            else if ( newY >= 0 && newY == nextTryYRounded )
                            {
                                // An equal Y means the entity already sits at that height, so
                                // nothing moves and no retry is asked.
                                collidedWithTile = false;
                                if ( !this.CurrentChunk.HasRunFirstCycleSinceLoading && this.CurrentChunk.HasFinishedBeingGenerated )
                                    UnityEngine.Debug.Log( "Entity on ANGLED NOT moved on load! " + TypeData.TypeAsString + ": " + CurrentLocation + " ... " + nextTryXRounded + "," + nextTryYRounded + " ... " + tile.BoundsInWorldCoordinates + "\n\n" + tile.GetDebugInfo());
                            }
                            else if ( !checkAnyways )
                            {
                                //this is the realrect in world coords that we are going to intersect
                                ZenmevelRectangle intersect = mainRect.GetIntersectionWith( tile.BoundsInWorldCoordinates );

                                //push out vertically first, if the tile asks for that
                                if ( intersect.Height > 0 && intersect.Width > 0 && pushOutVertically )
                                {
                                    // A vertical push subtracts the overlap when moving toward
                                    // larger Y and adds it otherwise, clamped so it never passes
                                    // the old rounded Y. With old 200, next 210 and overlap 6 it
                                    // gives 204; overlap 15 would give 195 and is clamped to 200.
                                    if ( isBackwardsY )
                                    {
                                        newY = nextTryYRounded - intersect.Height;
                                        if ( newY < oldYRounded )
                                            newY = oldYRounded;
                                    }
                                    else
                                    {
                                        newY = nextTryYRounded + intersect.Height;
                                        if ( newY > oldYRounded )
                                            newY = oldYRounded;
                                    }
                                    if ( newY != nextTryYRounded )
                                    {
                                        // The box and overlap are rebuilt so the horizontal step
                                        // below sees the pushed box.
                                        nextTryY = nextTryYRounded = newY;
                                        shouldRepeat = true;
                                        //Make sure to recalc to avoid oddness here
                                        mainRect = this.TypeData.GetCollisionRectangle( nextTryXRounded, nextTryYRounded, this.CurrentScaleSim,
                                               this.CurrentHeightOnlyScaleSim, nextCollisionType, CollisionFlavor.Regular );
                                        intersect = mainRect.GetIntersectionWith( tile.BoundsInWorldCoordinates );
                                    }
                                }

                                //otherwise push out horizontally
                                if ( intersect.Width > 0 && intersect.Height > 0 && !pushOutVertically )
                                {
                                    // newY is reused to hold the candidate X, with the same rule
                                    // as the vertical push and the old rounded X as the limit; old
                                    // X 100, next 110 and overlap 4 give 106.
                                    if ( isBackwardsX )
                                    {
                                        newY = nextTryXRounded - intersect.Width;
                                        if ( newY < oldXRounded )
                                            newY = oldXRounded;
                                    }
                                    else
                                    {
                                        newY = nextTryXRounded + intersect.Width;
                                        if ( newY > oldXRounded )
                                            newY = oldXRounded;
                                    }
                                    //did we actually change? If so, save and make sure to change X on failed attempt
                                    if ( newY != nextTryXRounded )
                                    {
                                        nextTryX = nextTryXRounded = newY;
                                        shouldRepeat = true;
                                        //Make sure to recalc to avoid oddness here
                                        mainRect = this.TypeData.GetCollisionRectangle( nextTryXRounded, nextTryYRounded, this.CurrentScaleSim,
                                               this.CurrentHeightOnlyScaleSim, nextCollisionType, CollisionFlavor.Regular );
                                        intersect = mainRect.GetIntersectionWith( tile.BoundsInWorldCoordinates );
                                    }
                                }

                                //if we're still intersecting, adjust the Y
                                if ( intersect.Height > 0 && intersect.Width > 0 )
                                {
                                    // Any overlap left after both pushes is taken out vertically;
                                    // the box is not rebuilt here because the pass ends and the
                                    // next one starts from the new position.
                                    if ( isBackwardsY )
                                    {
                                        newY = nextTryYRounded - intersect.Height;
                                        if ( newY < oldYRounded )
                                            newY = oldYRounded;
                                    }
                                    else
                                    {
                                        newY = nextTryYRounded + intersect.Height;
                                        if ( newY > oldYRounded )
                                            newY = oldYRounded;
                                    }
                                    if ( newY != nextTryYRounded )
                                    {
                                        nextTryY = nextTryYRounded = newY;
                                        shouldRepeat = true;
                                    }
                                }
                            }
                            // Any tile push ends this pass and sets hitEdge, and a piercer that
                            // may hit non-entities counts it as a hit.
                            if ( shouldRepeat )
                            {
                                if ( !this.CurrentChunk.HasRunFirstCycleSinceLoading && this.CurrentChunk.HasFinishedBeingGenerated )
                                    UnityEngine.Debug.Log( "Entity on NOT ANGLE MAYBE moved on load! " + TypeData.TypeAsString + ": " + CurrentLocation + " ... " + nextTryXRounded + "," + nextTryYRounded + " ... " + tile.BoundsInWorldCoordinates + "\n\n" + tile.GetDebugInfo());

                                hitEdge = true;
                                if ( ( piercesOnCollision && !onlyPiercesOnCollisionWithEntity ) )
                                    actuallyHitSomething = true;
                                break;
                            }
                        }

                        //Colliding with other entities
                        //If this specific tile has entities on it
                        if ( tile.GameEntitiesWithCollisionFootprintOnThisTile != null )
                        {
                            //Loop through each entity for collisions
                            for ( int entityIndex = 0; entityIndex < tile.GameEntitiesWithCollisionFootprintOnThisTile.Count; entityIndex++ )
                            {
                                GameEntity entity = tile.GameEntitiesWithCollisionFootprintOnThisTile[entityIndex];
                                // An entity whose footprint spans several tiles sits in each
                                // tile's list; the cycle stamp makes sure it is tested only once
                                // per pass.
                                if ( entity.LastEntityToEntityCollisionCheckCycleNonSim == EntityCollisionCheckCycleNonSim )
                                    continue; //switching from break to continue for sharing of gameEntitiesWithCollisionFootprintOnThisTile
                                entity.LastEntityToEntityCollisionCheckCycleNonSim = EntityCollisionCheckCycleNonSim;
                                // Skipped when this process may not initiate a collision against
                                // that entity, except during chunk generation.
                                if ( !entity.GetRoleOfThisProcessInSimulatingThisEntity().GetMayInitiateCollisionsByAnEntityAgainstThisEntity( iShouldAskFirstForEntityCollisions, entity.TypeData.Type ) && !MapGenerator.IsGeneratingChunk )
                                    continue;

                                // Reset for each entity so a value reported by one entity is not
                                // applied to the next.
                                minZ = 100000000;
                                //First we check to see if a valid collision exists
                                if ( !this.IsValidToCollideWithOtherEntity( entity, ZenmevelPoint.Create( nextTryXRounded, nextTryYRounded ), true, nextCollisionType, flags, ref minZ ) )
                                    continue;

                                // A lowered minZ gets one added, and the entity is moved to it
                                // only if that is smaller than its Y and the two half-width spans
                                // overlap. With the other at X 500, half-width 30, and ours at
                                // 520, half-width 20: 540 >= 470 and 500 <= 530, so it is moved.
                                if ( minZ < 100000000 )
                                {
                                    int widthAllowed = entity.GetEffectiveCollisionWithActorHalfWidth();
                                    int ourEffectiveWidth = this.GetEffectiveCollisionWithActorHalfWidth();
                                    minZ++;
                                    if ( minZ < nextTryYRounded && nextTryXRounded + ourEffectiveWidth >= entity.CurrentLocation.X - widthAllowed && nextTryXRounded - ourEffectiveWidth <= entity.CurrentLocation.X + widthAllowed )
                                    {
                                        nextTryY = nextTryYRounded = minZ;
                                        minZ = 100000000;
                                        if ( this.ActorInstanceSubData != null )
                                        {
                                            // Only a positive Y movement rate is zeroed, so
                                            // movement toward smaller Y is kept.
                                            if ( this.ActorInstanceSubData.CurrentMovementRateY > 0 )
                                                this.ActorInstanceSubData.CurrentMovementRateY = 0;
                                        }
                                        shouldRepeat = true;
                                        // Entity pushes retry without spending a backoff or a
                                        // random bump.
                                        shouldRemoteSaveRepeat = false;
                                        mainRect = this.TypeData.GetCollisionRectangle( nextTryXRounded, nextTryYRounded, this.CurrentScaleSim,
                                               this.CurrentHeightOnlyScaleSim, nextCollisionType, CollisionFlavor.Regular );//rewcalculate since we may have changed our X or Y
                                    }
                                    else
                                        continue;
                                }
                                else
                                {
                                    //this is the core collision check -- what parts of the rect intersect the other entity
                                    ZenmevelRectangle intersection = GetCollisionIntersectionWithEntity( nextCollisionType, entity );

                                    //Let's do a check on X collision first, if a valid inter has been found
                                    if ( intersection.Width > 0 && intersection.Height > 0 )
                                    {
                                        // A shot that explodes or pierces always records a
                                        // destroyable entity as hit. That entity blocks the shot,
                                        // and is pushed against, only if its profile is a floor
                                        // and neither non-blocking flag applies to this shot;
                                        // otherwise the shot passes through without moving.
                                        bool skipDueToNonBlockingShot = false;
                                        if ( (explodesOnCollision || piercesOnCollision) && entity.TypeData.CanBeDestroyed )
                                        {
                                            hitEdge = true;
                                            if ( !workingEntitiesCollidedWith.Contains( entity ) )
                                                workingEntitiesCollidedWith.Add( entity );

                                            if ( entity.TypeData.CollisionProfile.IsFloor && !entity.TypeData.DoesNotBlockPiercingShotsWhenHitDespiteBeingForeground &&
                                                    ( !isPowerfulPiercing || !entity.TypeData.DoesNotBlockPowerfulPiercingShotsWhenHit ) )
                                            {
                                                if ( piercesOnCollision && !onlyPiercesOnCollisionWithEntity )
                                                    actuallyHitSomething = true;
                                            }
                                            else
                                                skipDueToNonBlockingShot = true;
                                        }

                                        if ( !skipDueToNonBlockingShot )
                                        {
                                            int newX;
                                            // Horizontal push away from the entity, clamped to the
                                            // old rounded X as with tiles.
                                            if ( isBackwardsX )
                                            {
                                                newX = nextTryXRounded - intersection.Width;
                                                if ( newX < oldXRounded )
                                                    newX = oldXRounded;
                                            }
                                            else
                                            {
                                                newX = nextTryXRounded + intersection.Width;
                                                if ( newX > oldXRounded )
                                                    newX = oldXRounded;
                                            }

                                            if ( newX != nextTryXRounded )
                                            {
                                                nextTryX = nextTryXRounded = newX;
                                                shouldRepeat = true;
                                                shouldRemoteSaveRepeat = false;
                                                mainRect = this.TypeData.GetCollisionRectangle( nextTryXRounded, nextTryYRounded, this.CurrentScaleSim,
                                                       this.CurrentHeightOnlyScaleSim, nextCollisionType, CollisionFlavor.Regular );//rewcalculate since we may have changed our X or Y
                                                // The intersection is asked for again after the
                                                // push, and that result decides whether the vertical
                                                // step runs.
                                                intersection = GetCollisionIntersectionWithEntity( nextCollisionType, entity );
                                            }
                                        }
                                    }

                                    //Then the Y collision
                                    if ( intersection.Height > 0 && intersection.Width > 0 )
                                    {
                                        // Same hit recording and blocking test as the horizontal
                                        // step; an entity already recorded there is not added
                                        // twice.
                                        bool skipDueToNonBlockingShot = false;
                                        if ( (explodesOnCollision || piercesOnCollision ) && entity.TypeData.CanBeDestroyed )
                                        {
                                            hitEdge = true;
                                            if ( !workingEntitiesCollidedWith.Contains( entity ) )
                                                workingEntitiesCollidedWith.Add( entity );

                                            if ( entity.TypeData.CollisionProfile.IsFloor && !entity.TypeData.DoesNotBlockPiercingShotsWhenHitDespiteBeingForeground &&
                                                    ( !isPowerfulPiercing || !entity.TypeData.DoesNotBlockPowerfulPiercingShotsWhenHit ) )
                                            {
                                                if ( piercesOnCollision && !onlyPiercesOnCollisionWithEntity )
                                                    actuallyHitSomething = true;
                                            }
                                            else
                                                skipDueToNonBlockingShot = true;
                                        }

                                        if ( !skipDueToNonBlockingShot )
                                        {
                                            int newY;
                                            // Moving toward larger Y puts the entity at the top of
                                            // the other entity's collision box rather than
                                            // subtracting the overlap, still clamped to the old
                                            // rounded Y; otherwise the overlap is added and
                                            // clamped.
                                            if ( isBackwardsY )
                                            {
                                                newY = entity.GetCollisionRectangle( nextCollisionType, CollisionFlavor.Regular ).Top;
                                                if ( newY < oldYRounded )
                                                    newY = oldYRounded;
                                            }
                                            else
                                            {
                                                newY = nextTryYRounded + intersection.Height;
                                                if ( newY > oldYRounded )
                                                    newY = oldYRounded;
                                            }
                                            if ( newY != nextTryYRounded )
                                            {
                                                nextTryY = nextTryYRounded = newY;
                                                shouldRepeat = true;
                                                shouldRemoteSaveRepeat = false;
                                            }
                                        }
                                    }
                                }
                                // After any entity push the entity is recorded and explosive
                                // actors also go into the explosive list; WithWorldNoOverlap stops
                                // at the first such entity.
                                if ( shouldRepeat )
                                {
                                    hitEdge = true;
                                    if ( piercesOnCollision && !onlyPiercesOnCollisionWithEntity )
                                    {
                                        if ( entity == null || !entity.TypeData.DoesNotBlockPiercingShotsWhenHitDespiteBeingForeground ||
                                            ( !isPowerfulPiercing || !entity.TypeData.DoesNotBlockPowerfulPiercingShotsWhenHit ) )
                                            actuallyHitSomething = true;
                                    }
                                    if ( !workingEntitiesCollidedWith.Contains( entity ) )
                                        workingEntitiesCollidedWith.Add( entity );

                                    if ( entity.TypeData.Category == GameEntityCategory.Actor &&
                                            entity.TypeData.ActorSubData.ExplodesOnCollision )
                                    {
                                        // Explosive entities recorded here are made to explode
                                        // against this entity after the loop, if this process may
                                        // request abilities.
                                        if ( !workingExplosiveEntitiesCollidedWith.Contains( entity ) )
                                            workingExplosiveEntitiesCollidedWith.Add( entity );
                                    }
                                    if ( nextCollisionType == CollisionType.WithWorldNoOverlap )
                                        break;//if we're WWNO, do not process other collisions
                                }
                            }
                        }
                        //only break when an actual change happens, so we can recalc
                        if ( shouldRepeat )
                            break;
                    }
                    //only break when an actual change happens, so we can recalc
                    if ( shouldRepeat )
                        break;
                }
                // Only retries caused by tiles or the kill box get here; entity pushes skip both
                // the random bump and the backoff count.
                if ( shouldRepeat && shouldRemoteSaveRepeat )
                {
                    // WithWorldNoOverlap placement looks for a free spot by bumping the working
                    // position.
                    if ( nextCollisionType == CollisionType.WithWorldNoOverlap )
                    {
                        //try a random different spot
                        if ( !hasBumpedOnce )
                        {
                            // The generator is seeded once per call from the sum of the rounded
                            // coordinates, so the same blocked spot gives the same bump sequence;
                            // X 300 and Y 200 seed 500.
                            workingRandomForDirections.ReinitializeWithSeed( nextTryXRounded + nextTryYRounded );
                            hasBumpedOnce = true;
                        }
                        // Ground actors that cannot fly only move toward smaller Y, and only on
                        // their first two bumps; later passes retry the same spot while still
                        // spending backoffs.
                        if ( this.TypeData.ActorSubData != null && !this.GetEffectiveCanFly( false ) )
                        {
                            groundBumps++;
                            if ( groundBumps < 3)
                                nextTryY -= workingRandomForDirections.Next( 20, 100 );
                        }
                        else if ( workingRandomForDirections.NextBool() )
                        {
                            // The first NextBool chooses a move on both axes, the second an X-only
                            // move, and otherwise Y only; each step is Next(20, 100) in a randomly
                            // chosen direction.
                            if ( workingRandomForDirections.NextBool() )
                                nextTryX -= workingRandomForDirections.Next( 20, 100 );
                            else
                                nextTryX += workingRandomForDirections.Next( 20, 100 );
                            if ( workingRandomForDirections.NextBool() )
                                nextTryY -= workingRandomForDirections.Next( 20, 100 );
                            else
                                nextTryY += workingRandomForDirections.Next( 20, 100 );
                        }
                        else if ( workingRandomForDirections.NextBool() )
                        {
                            if ( workingRandomForDirections.NextBool() )
                                nextTryX -= workingRandomForDirections.Next( 20, 100 );
                            else
                                nextTryX += workingRandomForDirections.Next( 20, 100 );
                        }
                        else
                        {
                            if ( workingRandomForDirections.NextBool() )
                                nextTryY -= workingRandomForDirections.Next( 20, 100 );
                            else
                                nextTryY += workingRandomForDirections.Next( 20, 100 );
                        }

                        //cut off anything that would nudge us out of the map
                        if ( nextTryX < staticKillBox.X )
                            nextTryX = staticKillBox.X + ( staticKillBox.X - nextTryX ) + ( staticKillBox.X - nextTryX ) + ( staticKillBox.X - nextTryX );
                        // A bump past a kill-box edge is reflected back inside at three times the
                        // overrun: with the X edge at 128 and a try of 100, the overrun 28 gives
                        // 128 + 84 = 212. The right and bottom edges mirror this.
                        if ( nextTryY < staticKillBox.Y )
                            nextTryY = staticKillBox.Y + ( staticKillBox.Y - nextTryY ) + ( staticKillBox.Y - nextTryY ) + ( staticKillBox.Y - nextTryY );
                        if ( nextTryX > staticKillBox.Right )
                            nextTryX = staticKillBox.Right - ( nextTryX - staticKillBox.Right ) - ( nextTryX - staticKillBox.Right ) - ( nextTryX - staticKillBox.Right );
                        if ( nextTryY > staticKillBox.Bottom )
                            nextTryY = staticKillBox.Bottom - ( nextTryY - staticKillBox.Bottom ) - ( nextTryY - staticKillBox.Bottom ) - ( nextTryY - staticKillBox.Bottom );

                        // Each bump spends a backoff. At zero the loop stops, and with nothing to
                        // carry on the entity is put back and removed unless it can be an NPC.
                        remainingBackoffs--;
                        if ( remainingBackoffs <= 0 )
                        {
                            hitPierceStop = true;
                            break;//stop trying
                        }
                    }
                    else if ( ( !explodesOnCollision || ( onlyExplodesOnCollisionWithEntity && workingEntitiesCollidedWith.Count == 0 ) ) &&
                            ( !piercesOnCollision || ( onlyPiercesOnCollisionWithEntity && workingEntitiesCollidedWith.Count == 0 ) ) )
                    {
                        //if we are not exploding or piercing our way through, only back off a limited number of times
                        remainingBackoffs--;
                        // Reached for other collision types only when the entity is not carrying
                        // on through hits: it is not a shot, or it is an entity-only shot that hit
                        // no entity. A shot that carries on keeps retrying without spending,
                        // bounded only by the pass limit.
                        if ( remainingBackoffs <= 0 )
                        {
                            hitPierceStop = true;
                            break;//stop trying
                        }
                    }
                }
            }
        }
        #endregion Main Collision

        // On the first update after a generated chunk loads, any correction made here recentres on
        // the directly controlled entity.
        if ( !this.CurrentChunk.HasRunFirstCycleSinceLoading && this.CurrentChunk.HasFinishedBeingGenerated &&
                (this.CurrentLocationF.X != nextTryX || this.CurrentLocationF.Y != nextTryY) )
        {
            //if an entity moved on load for some reason, we need to recalibrate
            //note that this is because they may have set some weird locations on creation that we didn't expect
            //this is actually very rare
            Game.Instance.CenterOnDirectlyControlledEntity();//try this to recenter
        }

        // Types flagged as unmovable by collision keep their position whatever the loop found; the
        // effects below still run.
        if ( !this.TypeData.CannotBeMovedAsResultOfCollision )
        {
            //if we gave up, and there is no pierce or explosion to carry on with, go back to where we were
            if ( hitPierceStop && ( !piercesOnCollision || ( onlyPiercesOnCollisionWithEntity && workingEntitiesCollidedWith.Count == 0 ) ) &&
                !(explodesOnCollision && (!onlyExplodesOnCollisionWithEntity || workingEntitiesCollidedWith.Count != 0 )) )
            {
                this.ActuallySetLocation( oldX, oldY );

                //Monsters will just remove themselves when they run into something hard
                if ( this.nextCollisionType == CollisionType.WithWorldNoOverlap &&
                      (this.TypeData.ActorSubData == null || !this.TypeData.ActorSubData.GetCanBeNPC( true, false ) ) )
                {
                    // With WithWorldNoOverlap, an entity that cannot be an NPC is removed after
                    // failing to find a spot.
                    this.DoNotDirectlyCall_SetToBeRemovedNow( true );
                }
            }
            else
            {
                //A more computationally friendly way of doing this
                if ( this.CurrentLocationF.X != nextTryX)
                {
                    // LastMovedX is set to this step's X change, while LastMovedY below adds this
                    // step's change to its current value.
                    if ( this.TypeData.Category == GameEntityCategory.Actor )
                        this.ActorInstanceSubData.LastMovedX = nextTryX - this.CurrentLocationF.X;
                    // Each axis is written separately and only when it changed.
                    this.ActuallySetLocationX( nextTryX );
                }
                if ( this.CurrentLocationF.Y != nextTryY )
                {
                    if ( this.TypeData.Category == GameEntityCategory.Actor )
                        this.ActorInstanceSubData.LastMovedY += nextTryY - this.CurrentLocationF.Y;
                    this.ActuallySetLocationY( nextTryY );
                }
            }
        }

        // hitEdge covers kill-box edges, tile pushes and entity hits; the effects below only run
        // when it is set.
        if ( hitEdge )
        {
            //call onEntityCollided events
            if ( workingEntitiesCollidedWith.Count > 0 )
            {
                for ( int i = 0; i < workingEntitiesCollidedWith.Count; i++ )
                {
                    // Each touched entity gets a melee attempt in both directions.
                    this.TryToMeleeOtherEntity( workingEntitiesCollidedWith[i] );
                    workingEntitiesCollidedWith[i].TryToMeleeOtherEntity( this );
                }
            }

            // An exploder with an explosion ability explodes against each touched entity. When
            // none was touched, which is allowed only if it is not entity-only, the ability is
            // queued with null as the second argument.
            if ( explodesOnCollision &&
                    (!onlyExplodesOnCollisionWithEntity || workingEntitiesCollidedWith.Count > 0 ) &&
                    this.TypeData.ActorSubData.AbilityToApplyOnExplosion != null )
            {
                // Ability uses are only requested when this process's role allows it; otherwise
                // touched entities get melee only.
                if ( this.GetRoleOfThisProcessInSimulatingThisEntity().GetMayRequestAbilityUsesForThisEntity() )
                {
                    for ( int i = 0; i < workingEntitiesCollidedWith.Count; i++ )
                        this.TryToExplodeAgainstOtherEntity( workingEntitiesCollidedWith[i] );

                    if ( workingEntitiesCollidedWith.Count == 0 )
                        this.CurrentChunk.QueueAbilityUse( QueuedAbilityUse.Create( this, null,
                                this.TypeData.ActorSubData.AbilityToApplyOnExplosion ) );
                }
            }
            // Piercers with a pierce ability pierce each touched entity and then may lose speed.
            if ( piercesOnCollision && this.TypeData.ActorSubData.AbilityToApplyOnPierce != null )
            {
                if ( this.GetRoleOfThisProcessInSimulatingThisEntity().GetMayRequestAbilityUsesForThisEntity() )
                {
                    for ( int i = 0; i < workingEntitiesCollidedWith.Count; i++ )
                        this.TryToPierceOtherEntity( workingEntitiesCollidedWith[i] );

                    if ( this.ActorInstanceSubData != null &&
                            this.TypeData.ActorSubData != null &&
                            this.TypeData.ActorSubData.MovementDegradationOnPierce != 0 )
                    {
                        // The target delta shrinks toward zero by MovementDegradationOnPierce, and
                        // if that crosses zero the result is halved. A delta of 10 with
                        // degradation 3 gives 7; a delta of -5 with degradation 8 gives 3, which
                        // is then halved.
                        if ( this.ActorInstanceSubData.TargetMovementDeltaX < 0 )
                        {
                            this.ActorInstanceSubData.TargetMovementDeltaX += this.TypeData.ActorSubData.MovementDegradationOnPierce;
                            //now make sure we didn't accidentally switch directions by doing it!
                            if ( this.ActorInstanceSubData.TargetMovementDeltaX > 0 )
                                this.ActorInstanceSubData.TargetMovementDeltaX /= 2;//just cut it in half weirdly
                        }
                        else if ( this.ActorInstanceSubData.TargetMovementDeltaX > 0 )
                        {
                            this.ActorInstanceSubData.TargetMovementDeltaX -= this.TypeData.ActorSubData.MovementDegradationOnPierce;
                            //now make sure we didn't accidentally switch directions by doing it!
                            if ( this.ActorInstanceSubData.TargetMovementDeltaX < 0 )
                                this.ActorInstanceSubData.TargetMovementDeltaX /= 2;//just cut it in half weirdly
                        }

                        // Y follows the same rule as X, independently.
                        if ( this.ActorInstanceSubData.TargetMovementDeltaY < 0 )
                        {
                            this.ActorInstanceSubData.TargetMovementDeltaY += this.TypeData.ActorSubData.MovementDegradationOnPierce;
                            //now make sure we didn't accidentally switch directions by doing it!
                            if ( this.ActorInstanceSubData.TargetMovementDeltaY > 0 )
                                this.ActorInstanceSubData.TargetMovementDeltaY /= 2;//just cut it in half weirdly
                        }
                        else if ( this.ActorInstanceSubData.TargetMovementDeltaY > 0 )
                        {
                            this.ActorInstanceSubData.TargetMovementDeltaY -= this.TypeData.ActorSubData.MovementDegradationOnPierce;
                            //now make sure we didn't accidentally switch directions by doing it!
                            if ( this.ActorInstanceSubData.TargetMovementDeltaY < 0 )
                                this.ActorInstanceSubData.TargetMovementDeltaY /= 2;//just cut it in half weirdly
                        }
                    }
                }
            }

            //Explosives cause even non-explosives to themselves explode out via this effect
            if ( workingExplosiveEntitiesCollidedWith.Count > 0 )
            {
                // Explosive entities that pushed this one explode against it, whether or not this
                // entity is a shot.
                if ( this.GetRoleOfThisProcessInSimulatingThisEntity().GetMayRequestAbilityUsesForThisEntity() )
                {
                    for ( int i = 0; i < workingExplosiveEntitiesCollidedWith.Count; i++ )
                        workingExplosiveEntitiesCollidedWith[i].TryToExplodeAgainstOtherEntity( this );
                }
            }
        }

        // A piercer that may hit non-entities and ran out of retries counts as having hit
        // something.
        if ( piercesOnCollision && !onlyPiercesOnCollisionWithEntity && hitPierceStop )
            actuallyHitSomething = true;

        if ( actuallyHitSomething )
        {
            // A hit removes WithWorldNoOverlap entities and non-actors at once.
            if ( this.nextCollisionType == CollisionType.WithWorldNoOverlap ||
                    this.TypeData.ActorSubData == null )
            {
                this.DoNotDirectlyCall_SetToBeRemovedNow( true );
            }
            else if ( this.GetRoleOfThisProcessInSimulatingThisEntity().GetMayRequestAbilityUsesForThisEntity() )
            {
                // Other actors queue one non-immediate self-destruct, unless removal is already
                // set, removal after shrinking is pending, or such a self-destruct is already
                // queued.
                if ( !this.DoNotSetDirectly_ToBeRemovedNow && !this.ToBeRemovedAfterShrinks &&
                        !Game.Instance.GetAreThereAnyPendingAbilityUsesForEntity( this, AbilityType.SelfDestructNonImmediately ) )
                {
                    this.CurrentChunk.QueueAbilityUse( QueuedAbilityUse.Create( this.PrimaryKeyID,
                            Ability.Create( AbilityType.SelfDestructNonImmediately ) ) );
                }

                // Same reduction as in the pierce block above, so a piercer that takes both paths
                // in one call loses speed twice.
                if ( this.ActorInstanceSubData != null && this.TypeData.ActorSubData != null &&
                        this.TypeData.ActorSubData.MovementDegradationOnPierce != 0 && piercesOnCollision )
                {
                    if ( this.ActorInstanceSubData.TargetMovementDeltaX < 0 )
                    {
                        this.ActorInstanceSubData.TargetMovementDeltaX += this.TypeData.ActorSubData.MovementDegradationOnPierce;
                        //now make sure we didn't accidentally switch directions by doing it!
                        if ( this.ActorInstanceSubData.TargetMovementDeltaX > 0 )
                            this.ActorInstanceSubData.TargetMovementDeltaX /= 2;//just cut it in half weirdly
                    }
                    else if ( this.ActorInstanceSubData.TargetMovementDeltaX > 0 )
                    {
                        this.ActorInstanceSubData.TargetMovementDeltaX -= this.TypeData.ActorSubData.MovementDegradationOnPierce;
                        //now make sure we didn't accidentally switch directions by doing it!
                        if ( this.ActorInstanceSubData.TargetMovementDeltaX < 0 )
                            this.ActorInstanceSubData.TargetMovementDeltaX /= 2;//just cut it in half weirdly
                    }

                    if ( this.ActorInstanceSubData.TargetMovementDeltaY < 0 )
                    {
                        this.ActorInstanceSubData.TargetMovementDeltaY += this.TypeData.ActorSubData.MovementDegradationOnPierce;
                        //now make sure we didn't accidentally switch directions by doing it!
                        if ( this.ActorInstanceSubData.TargetMovementDeltaY > 0 )
                            this.ActorInstanceSubData.TargetMovementDeltaY /= 2;//just cut it in half weirdly
                    }
                    else if ( this.ActorInstanceSubData.TargetMovementDeltaY > 0 )
                    {
                        this.ActorInstanceSubData.TargetMovementDeltaY -= this.TypeData.ActorSubData.MovementDegradationOnPierce;
                        //now make sure we didn't accidentally switch directions by doing it!
                        if ( this.ActorInstanceSubData.TargetMovementDeltaY < 0 )
                            this.ActorInstanceSubData.TargetMovementDeltaY /= 2;//just cut it in half weirdly
                    }
                }
            }
        }

        //process done, save and cleanup
        //Refresh P spart for its x and y
        this.RefreshSpatialPartitioning();
        // The settled position becomes the baseline for the next call's movement test and for the
        // clamps on its pushes.
        this.oldX = this.CurrentLocationF.X;
        this.oldY = this.CurrentLocationF.Y;
        // Resetting to SkipCollision means the next call does no collision unless a type is set
        // before it.
        this.nextCollisionType = CollisionType.SkipCollision;
        // Both lists are emptied so entities are not carried into the next call.
        workingEntitiesCollidedWith.Clear();
        workingExplosiveEntitiesCollidedWith.Clear();
    }
    /// <summary>
    /// The stance comes from the type's collision profile, so every instance of a type shares it.
    /// </summary>
    private AttackStance GetAttackStance()
    {
        return this.TypeData.CollisionProfile.AttackStance;
    }

    public bool GetIsHostileTo( GameEntity OtherEntity )
    {
        // Hostility is judged from this entity's stance toward the other's; a null OtherEntity
        // throws NullReferenceException.
        return GetIsHostileTo( OtherEntity.GetAttackStance() );
    }

    public bool GetIsHostileTo( AttackStance OtherStance )
    {
        // None and LovesEveryone are never hostile. HatesEveryone is hostile to every stance
        // except those two, another HatesEveryone included, and each team is hostile only to the
        // other team. The relation is not symmetric: HatesEveryone toward a player-team entity is
        // true, but the reverse is false.
        AttackStance myStance = GetAttackStance();
        switch ( myStance )
        {
            case AttackStance.None: return false;
            case AttackStance.LovesEveryone: return false;
            case AttackStance.HatesEveryone:
                switch(OtherStance)
                {
                    case AttackStance.None: return false;
                    case AttackStance.LovesEveryone: return false;
                    default: return true;
                }
            case AttackStance.IAmOnTheMonsterTeam:
                switch ( OtherStance )
                {
                    case AttackStance.None: return false;
                    case AttackStance.LovesEveryone: return false;
                    case AttackStance.IAmOnTheMonsterTeam: return false;
                    case AttackStance.IAmOnThePlayerTeam: return true;
                    default: return false;
                }
            case AttackStance.IAmOnThePlayerTeam:
                switch ( OtherStance )
                {
                    case AttackStance.None: return false;
                    case AttackStance.LovesEveryone: return false;
                    case AttackStance.IAmOnTheMonsterTeam: return true;
                    case AttackStance.IAmOnThePlayerTeam: return false;
                    default: return false;
                }
        }
        // Any stance not listed in the outer switch is never hostile.
        return false;
    }

    public bool CalculateIsThisAPlayerControlledEntity()
    {
        // Every account is scanned on each call, and entities are compared by primary key ID, so a
        // different object with the same ID still matches.
        for(int i = 0; i < World.Instance.AllPlayerAccounts.Count; i++ )
        {
            PlayerAccount player = World.Instance.AllPlayerAccounts[i];
            if ( player.CurrentlyControlledEntity != null && player.CurrentlyControlledEntity.PrimaryKeyID == this.PrimaryKeyID )
                return true;
        }
        return false;
    }
}
