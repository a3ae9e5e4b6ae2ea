/*
 * Works out ground contact, falling risk, water, slopes and ability damage for a game entity,
 * mostly by looking up tiles or running collision queries on the entity's current chunk. The AI
 * gate GetShouldCareAboutMovingForwardWithoutFalling decides whether
 * CalculateCanMoveForwardWithoutFalling should run. That method probes ahead of the entity and
 * treats acid or lava as a fall unless the type is immune. Standing state is recomputed into
 * ActorInstanceSubData and read back by the fall probes and by the no-top-solid variant, so those
 * see whatever ReCalculateIsStandingOnSolidGround last stored.
 * ProcessBeingSubjectToStandardAbility either generates a damage outcome and records it into an
 * AbilityUseResult, or replays a recorded outcome, so both paths end with matching stamina and
 * shield state. It then hands off to ProcessPotentialDeathAfterBeingSubjectToAbility.
 */
using UnityEngine;
using Lidgren.Network;
using System;

public partial class GameEntity
{
    /// <summary>
    /// Marks the entity for an early visual fade once death is detected. Passing true also halts
    /// simulation and rendering at once and collapses its sim scale to zero.
    /// </summary>
    private void DoPreemptiveVisualFadeOutAfterDetectingDeath( bool StopSimAndRenderImmediately )
    {
        this.DoPreemptiveFadeoutDueToDetectedDeath = true;
        if ( StopSimAndRenderImmediately )
        {
            this.DoPreemptiveStopSimAndRenderDueToDetectedDeath = true;
            // A sim scale of 0 makes the entity shrink to nothing on the same frame rather than
            // fading gradually.
            this.CurrentScaleSim = 0;
        }
    }
    #region Utility Functions
    #region Read/Write Accessors
    /// <summary>
    /// Returns true only for non-player actors whose type asks for fall avoidance and that nothing
    /// currently exempts. CalculateCanMoveForwardWithoutFalling reads ActorSubData without a null
    /// check, so it relies on this gate having returned true first.
    /// </summary>
    private bool GetShouldCareAboutMovingForwardWithoutFalling()
    {
        if ( this.PlayerCharacterInstanceSubData != null )
            return false;
        if ( this.TypeData.ActorSubData == null )
            return false;
        if ( this.TypeData.ActorSubData.AIAvoidsFallingType == AIAvoidsFallingType.NoAvoidance )
            return false;
        // An ongoing condition can switch avoidance off for now without changing the type data.
        if ( this.GetHasOngoingConditionThatSupressesFallingAvoidance() )
            return false;
        // A jump count of a million or more counts as effectively unlimited here, so the entity
        // never needs to avoid a drop.
        if ( this.GetEffectiveMaxNumberOfJumps() >= 1000000 )
            return false;
        return true;
    }
    private bool CalculateCanMoveForwardWithoutFalling()
    {
        // AvoidsAllFalls treats any missing ground ahead as a fall. AvoidsGreaterThanTilesCanJump
        // only reports a drop deeper than the entity could climb back. Any other value,
        // NoAvoidance included, reports that moving forward is fine.
        switch ( this.TypeData.ActorSubData.AIAvoidsFallingType )
        {
            case AIAvoidsFallingType.AvoidsAllFalls:
                return this.GetCanMoveForwardWithoutFalling_AllFalls();
            case AIAvoidsFallingType.AvoidsGreaterThanTilesCanJump:
                return this.GetCanMoveForwardWithoutFalling_GreaterThanTilesCanJump();
            default:
                return true;
        }
    }
    /// <summary>
    /// Takes the feet position, nudges it 10 px down and moves it to the leading edge by the
    /// collision half width, then converts it to tile coordinates. It checks that tile and the one
    /// below it: solid means true, harmful water without immunity means false, and two open tiles
    /// mean false. Example: feet at (300, 640), half width 20, moving right gives (320, 650), which
    /// becomes tile (5, 10); tiles (5, 10) and (5, 11) are then checked.
    /// </summary>
    private bool GetCanMoveForwardWithoutFalling_AllFalls()
    {
        // Returns true both here and in the sister method, so an airborne actor is never stopped
        // by these probes.
        if ( !this.ActorInstanceSubData.IsStandingOnSolidGround )
            return true; //can't determine much of anything if we are in the air, so don't try
        ZenmevelPoint forwardCheckPoint = this.CurrentLocation;
        forwardCheckPoint.Y += 10; //introduce a wee bit of lenience
        // A target delta of exactly zero takes the else branch and probes the left edge.
        if ( this.ActorInstanceSubData.TargetMovementDeltaX > 0 )
            forwardCheckPoint.X += this.TypeData.BaseCollisionWithActorHalfWidth;
        else
            forwardCheckPoint.X -= this.TypeData.BaseCollisionWithActorHalfWidth;
        // Two rows cover the row at the feet plus one below, so a drop of a single tile still
        // counts as having ground ahead.
        int initialCheckCount = 2;
        // From here on X and Y are tile indices, so the Y++ at the bottom of the loop steps down
        // exactly one tile.
        forwardCheckPoint = Chunk.ConvertPointIntoTileCoordinates( forwardCheckPoint.X, forwardCheckPoint.Y );

        CollisionProfile collisionMask = this.TypeData.CollisionProfile;
        PlayerCollisionType playerCollisionType = this.CalculatePlayerCollisionType();
        Tile curTile = null;
        bool foundCollidingLayer = false;

        while ( initialCheckCount > 0 ) //just two checks only
        {
            curTile = this.CurrentChunk.GetTileAtTileCoordinate( forwardCheckPoint.X, forwardCheckPoint.Y );
            // A null tile means no collision test runs on that pass, and foundCollidingLayer keeps
            // the value from the previous pass.
            if (curTile != null)
            {
                foundCollidingLayer = curTile.GetBasicWouldEntityCollideWithLayers( collisionMask, playerCollisionType );
            }
            if ( foundCollidingLayer )
            {
                return true;
            }
            else
            {
                if ( curTile != null )
                {
                    // The water layer is only checked when the tile is not solid. Acid or lava
                    // ends the probe at once for non-immune types, and any other water type moves
                    // on to the next row.
                    switch ( curTile.GetLayerTypeData( TileLayerFunction.CenterWater ).CollisionProfile.WaterType)
                    {
                        case WaterType.AcidWater:
                            if ( !this.TypeData.ActorSubData.IsImmuneToAcidWater )
                                return false;
                            break;
                        case WaterType.Lava:
                            if ( !this.TypeData.ActorSubData.IsImmuneToLava )
                                return false;
                            break;
                    }
                }
            }
            forwardCheckPoint.Y++;
            initialCheckCount--;
        }
        // Neither row gave solid footing, so the actor would step into a drop.
        return false;
    }
    /// <summary>
    /// Allows drops up to the actor's jump height plus an extra margin, and reports false only when
    /// no footing exists within that many rows ahead. The probe sits 2 px beyond the collision half
    /// width, slightly farther out than in the all-falls variant.
    /// </summary>
    private bool GetCanMoveForwardWithoutFalling_GreaterThanTilesCanJump()
    {
        if ( !this.ActorInstanceSubData.IsStandingOnSolidGround )
            return true; //can't determine much of anything if we are in the air, so don't try
        //if we are not moving left or right, then dont bother
        if ( Mathf.RoundToInt( this.ActorInstanceSubData.TargetMovementDeltaX ) == 0 )
            return true;

        ZenmevelPoint forwardCheckPoint = this.CurrentLocation;
        forwardCheckPoint.Y += 10; //introduce a wee bit of lenience
        if ( this.ActorInstanceSubData.TargetMovementDeltaX > 0 )
            forwardCheckPoint.X += this.TypeData.BaseCollisionWithActorHalfWidth + 2;
        else
            forwardCheckPoint.X -= this.TypeData.BaseCollisionWithActorHalfWidth + 2;

        // Example: 2 rows jump height plus 1 extra row gives 3 rows probed. A sum of zero or less
        // is raised to 1, so at least the row at the feet is always checked.
        int checkCount = this.TypeData.ActorSubData.NumberOfTilesHighToCheckForCanJump + this.TypeData.ActorSubData.NumberOfTilesExtraCheckingForFallingAvoidance;
        if ( checkCount < 1 )
            checkCount = 1;

        // A half width above 31 means the entity is over 62 px wide, wider than one 64 px tile.
        // Such entities use the full entity collision query at pixel positions, and narrower ones
        // use the single-tile lookup in the else branch.
        if ( this.TypeData.BaseCollisionWithActorHalfWidth > 31 )
        {
            while ( checkCount > 0 )
            {
                // Any invalid-location flag means something solid is there, which counts as
                // footing. The flags skip other characters and monsters, so a crowd ahead is not
                // mistaken for ground.
                if ( this.CurrentChunk.GetIsValidLocationForExistingEntity( this, forwardCheckPoint, true, CollisionType.WithActor,
                    CollisionFlags.IgnoreCharactersWhenWeAreBothCharactersOrMonsters | CollisionFlags.IgnoreMonstersWhenWeAreBothCharactersOrMonsters, false )
                >  InvalidLocationTypeFlags.None ) //just needs to detect any collision at all: important is that this WILL detect walls, even in the default case
                {
                    return true;
                }
                else
                {
                    // This overload samples half the entity's collision height above the probe
                    // point, and also reports lava when the chunk's rising lava has covered the
                    // entity.
                    switch ( this.CalculateIsInWater( forwardCheckPoint ) )
                    {
                        case WaterType.AcidWater:
                            if ( !this.TypeData.ActorSubData.IsImmuneToAcidWater )
                                return false;
                            break;
                        case WaterType.Lava:
                            if ( !this.TypeData.ActorSubData.IsImmuneToLava )
                                return false;
                            break;
                    }
                }
                // Y grows downward in this file, because subtracting 64 elsewhere moves up a tile.
                // Adding 64 here moves the probe one tile lower for the next row.
                forwardCheckPoint.Y += 64; //check up too
                checkCount--;
            }
        }
        else
        {
            // Narrow entities repeat the tile-based scan from the all-falls probe, but over
            // checkCount rows instead of two.
            forwardCheckPoint = Chunk.ConvertPointIntoTileCoordinates( forwardCheckPoint.X, forwardCheckPoint.Y );

            CollisionProfile collisionMask = this.TypeData.CollisionProfile;
            PlayerCollisionType playerCollisionType = this.CalculatePlayerCollisionType();
            Tile curTile = null;
            bool foundCollidingLayer = false;

            while ( checkCount > 0 )
            {
                curTile = this.CurrentChunk.GetTileAtTileCoordinate( forwardCheckPoint.X, forwardCheckPoint.Y );
                if (curTile != null)
                {
                    foundCollidingLayer = curTile.GetBasicWouldEntityCollideWithLayers( collisionMask, playerCollisionType );
                }
                if ( foundCollidingLayer )
                {
                    return true;
                }
                else
                {
                    if ( curTile != null )
                    {
                        switch ( curTile.GetLayerTypeData( TileLayerFunction.CenterWater ).CollisionProfile.WaterType)
                        {
                            case WaterType.AcidWater:
                                if ( !this.TypeData.ActorSubData.IsImmuneToAcidWater )
                                    return false;
                                break;
                            case WaterType.Lava:
                                if ( !this.TypeData.ActorSubData.IsImmuneToLava )
                                    return false;
                                break;
                        }
                    }
                }
                forwardCheckPoint.Y++;
                checkCount--;
            }
        }
        // Every probed row was open or held harmless water, so the drop is deeper than allowed.
        return false;
    }
    #endregion
    #region SetTileBased
    /// <summary>
    /// Returns true when the tile at the entity's position, or the tile just below it, is ground or
    /// floor, or when an angled tile sits at either spot. Positions outside the chunk, or a missing
    /// chunk, give false. An angled first tile skips the ground check and returns true through the
    /// final line.
    /// </summary>
    public bool CalculateIsAboveGroundWhereShouldNotShowFalling()
    {
        ZenmevelPoint currentLocation = CurrentLocation;
        // Shifting right by 6 divides by the 64 px tile size. Example: position (130, 200) maps to
        // tile (2, 3). Negative coordinates give negative indices, which the bounds check rejects.
        int tileX = currentLocation.X >> 6;
        int tileY = currentLocation.Y >> 6;

        if ( CurrentChunk == null || tileX < 0 || tileY < 0
            || tileX >= CurrentChunk.CurrentWidthInTiles || tileY >= CurrentChunk.CurrentHeightInTiles )
            return false;

        TileLayerTypeData centerLayer = CurrentChunk.Tiles[tileY][tileX].GetLayerTypeData(TileLayerFunction.CenterWalls);
        if ( !centerLayer.CollisionProfile.IsAngled )
        {
            if ( centerLayer.CollisionProfile.IsGround || centerLayer.CollisionProfile.IsFloor )
                return true;

            // Looks one row down, because an entity resting exactly on a tile boundary falls into
            // the empty tile above its ground.
            tileY++;
            if ( tileY >= CurrentChunk.CurrentHeightInTiles )
                return false;
            centerLayer = CurrentChunk.Tiles[tileY][tileX].GetLayerTypeData(TileLayerFunction.CenterWalls);
            if ( centerLayer.CollisionProfile.IsGround || centerLayer.CollisionProfile.IsFloor )
                return true;
        }
        // Here centerLayer is the first tile if that tile was angled, otherwise the tile below, so
        // an angled tile under a flat empty one still returns true.
        return centerLayer.CollisionProfile.IsAngled;
    }
    /// <summary>
    /// FourDirection.Length serves as the "not blown" result. Wind only acts on actors in a
    /// ground-level chunk whose region has weather data and an active wind event, and only when the
    /// entity is not immune. The push direction comes from the weather's IsBlowingToLeft flag.
    /// </summary>
    private FourDirection CalculateIsBeingBlownInWindstorm()
    {
        if ( this.TypeData.ActorSubData == null )
            return FourDirection.Length; //default is no
        if ( this.CurrentChunk == null || this.CurrentChunk.Region == null || this.CurrentChunk.Region.WeatherTypeData == null )
            return FourDirection.Length;
        if ( !this.CurrentChunk.GetIsGroundLevelChunk() )
            return FourDirection.Length;
        if ( !this.CurrentChunk.Region.GetIsHavingWindEvent() )
            return FourDirection.Length;
        if ( this.GetEffectiveIsImmuneToWindstorms() )
            return FourDirection.Length;
        if ( this.CurrentChunk.Region.WeatherTypeData.IsBlowingToLeft )
            return FourDirection.West;
        else
            return FourDirection.East;
    }
    #endregion
    private WaterType CalculateIsInWater()
    {
        return this.CalculateIsInWater( this.CurrentLocation );
    }
    /// <summary>
    /// YOffset is in pixels and is added to Y, so positive values sample lower.
    /// </summary>
    private WaterType CalculateIsInWater( int YOffset )
    {
        ZenmevelPoint workPoint = this.CurrentLocation;
        workPoint.Y += YOffset;
        return this.CalculateIsInWater( workPoint );
    }
    /// <summary>
    /// Core water test. Rising lava is measured up from the bottom of the chunk. Example: chunk
    /// height 2048 with lava height 300 puts the lava surface at Y 1748, so an entity at Y 1800 is
    /// in lava. This test uses the entity's own float position, whatever point was passed in.
    /// </summary>
    private WaterType CalculateIsInWater( ZenmevelPoint LocationToCheckFrom )
    {
        if ( this.CurrentChunk != null
             && this.CurrentChunk.RisingLavaHeight > 0 )
        {
            if ( this.CurrentLocationF.Y > this.CurrentChunk.CurrentHeightInPixels - this.CurrentChunk.RisingLavaHeight )
                return WaterType.Lava;
        }
        // Samples at mid-body: with a collision height of 96, the point is moved 48 px up from the
        // given location before converting to tiles.
        int checkY = this.GetEffectiveCollisionWithActorHeight() >> 1;
        ZenmevelPoint workPoint = LocationToCheckFrom;
        workPoint.Y -= checkY;
        int x = workPoint.X >> 6;
        int y = workPoint.Y >> 6;
        // A missing chunk or an out-of-bounds tile reports no water instead of indexing outside
        // the tile array.
        if ( this.CurrentChunk == null || x < 0 || y < 0
            || x >= this.CurrentChunk.CurrentWidthInTiles || y >= this.CurrentChunk.CurrentHeightInTiles )
            return WaterType.None;
        TileLayerTypeData centerLayer = CurrentChunk.Tiles[y][x].GetLayerTypeData(TileLayerFunction.CenterWater);
        return centerLayer.CollisionProfile.WaterType;
    }

    /// <summary>
    /// Probes at the exact X, then 10 px right, then 10 px left, and returns the first slope found.
    /// An entity whose centre has just passed the edge of a slope still counts as on it.
    /// </summary>
    private DisplaySideType CalculateAngleBeingStoodOn()
    {
        DisplaySideType check = this.CalculateAngleBeingStoodOnInner( 0 );
        if ( check != DisplaySideType.None )
            return check; //early exit: it'll always favor the angle we're actually on

        check = this.CalculateAngleBeingStoodOnInner( 10 );
        if ( check != DisplaySideType.None )
            return check;

        check = this.CalculateAngleBeingStoodOnInner( -10 );
        return check;
    }
    /// <summary>
    /// Returns NWAngled or NEAngled when the entity is on such a slope at the given X offset, or
    /// None. Flying entities and missing type, chunk or actor data always give None.
    /// </summary>
    private DisplaySideType CalculateAngleBeingStoodOnInner( int XOffset )
    {
        if ( this.TypeData.ActorSubData == null )
            return DisplaySideType.None;
        if ( this.GetEffectiveCanFly( false ) )
            return DisplaySideType.None;
        if ( this.CurrentChunk == null )
            return DisplaySideType.None;
        if ( this.ActorInstanceSubData == null )
            return DisplaySideType.None;
        ZenmevelPoint currentLocation = this.CurrentLocation;
        int tileX = (currentLocation.X + XOffset) >> 6;
        int tileY = currentLocation.Y >> 6;

        if ( tileX < 0 || tileY < 0
            || tileX >= this.CurrentChunk.CurrentWidthInTiles || tileY >= this.CurrentChunk.CurrentHeightInTiles )
            return DisplaySideType.None;

        TileLayer centerLayer = this.CurrentChunk.Tiles[tileY][tileX].GetLayerOrNull( TileLayerFunction.CenterWalls );
        if ( centerLayer != null && centerLayer.TypeData.CollisionProfile.IsAngled )
        {
            // Only the two north-facing angled sides count. Any other angled side falls through to
            // the check of the tile below.
            switch ( centerLayer.SideType )
            {
                case DisplaySideType.NWAngled:
                case DisplaySideType.NEAngled:
                    return centerLayer.SideType;
            }
        }

        // Top-solid-capable entities only look at the row containing a point 10 px below the feet,
        // and only when that row differs from the current one. Example: Y 630 is row 9, and 640 is
        // row 10, so row 10 is checked; Y 600 gives row 9 twice, so the result is None. Other
        // entities always check the next row.
        if ( this.TypeData.CollisionProfile.CanCollideWithTopSolid )
        {
            int topSolidTileY = (currentLocation.Y + 10) >> 6;
            if ( topSolidTileY == tileY )
                return DisplaySideType.None;
            tileY = topSolidTileY;
        }
        else
            tileY++;
        // The lower bound matters too, since the top-solid row is taken from a shifted coordinate.
        if ( tileY >= this.CurrentChunk.CurrentHeightInTiles || tileY < 0 )
            return DisplaySideType.None;
        centerLayer = this.CurrentChunk.Tiles[tileY][tileX].GetLayerOrNull( TileLayerFunction.CenterWalls );
        if ( centerLayer == null || !centerLayer.TypeData.CollisionProfile.IsAngled )
            return DisplaySideType.None;

        switch ( centerLayer.SideType )
        {
            case DisplaySideType.NWAngled:
            case DisplaySideType.NEAngled:
                return centerLayer.SideType;
        }

        return DisplaySideType.None;
    }
    /// <summary>
    /// Uses the actor collision rectangle in its spell-collision flavour. With no chunk there is
    /// nothing to overlap, so the result is false.
    /// </summary>
    public bool CalculateIsTouchingAtLeastOneBackgroundTile()
    {
        if ( this.CurrentChunk == null )
            return false;
        return this.CurrentChunk.GetDoesRectangleOverlapAnyBackgroundTiles( this.GetCollisionRectangle( CollisionType.WithActor, CollisionFlavor.EitherPartyIsASpell ) );
    }
    public bool CalculateIsTouchingAnythingOtherThanSky()
    {
        if ( this.CurrentChunk == null )
            return false;
        return this.CurrentChunk.GetDoesRectangleOverlapAnyNonEmptyTiles( this.GetCollisionRectangle( CollisionType.WithActor, CollisionFlavor.EitherPartyIsASpell ) );
    }
    public bool CalculateIsStandingOnSolidGroundForRemovalPurposes()
    {
        // An entity outside any chunk, or over a point with no tile, is treated as grounded, so
        // neither case marks it for removal.
        if ( this.CurrentChunk == null )
            return true; //default to true if there is no chunk

        ZenmevelPoint currentLocation = this.CurrentLocation;
        // One pixel below the feet lands inside the tile being stood on even when the feet sit
        // exactly on a tile boundary.
        currentLocation.Y += 1;

        Tile curTile = this.CurrentChunk.GetTileAtPoint( currentLocation.X, currentLocation.Y );
        if ( curTile == null )
            return true;
        TileLayerTypeData centerLayer = curTile.GetLayerTypeData( TileLayerFunction.CenterWalls );

        // Only the orthogonal floor or ground flags count. Angled tiles are not accepted here.
        if ( centerLayer.CollisionProfile.IsFloor || centerLayer.CollisionProfile.IsGround )
            return true; //if the tile orthogonally below us is something we can land on, then fine

        return false; //all other cases are invalid, including the case where we're on a phantom
    }
    /// <summary>
    /// Detects contact by testing whether the position 1 px below the feet is blocked; any
    /// invalid-location flag counts as contact. Contact is only reported as standing after it has
    /// lasted AmountOfTimeMustBeOnSolidGroundBeforeJumping seconds. Example: a 0.25 s wait with 0.1
    /// s frames gives false, false, then true on the third frame, since 0.3 is not below 0.25.
    /// Leaving the ground resets the timer to 0.
    /// </summary>
    public void ReCalculateIsStandingOnSolidGround()
    {
        if ( this.ActorInstanceSubData == null )
            return;
        ZenmevelPoint originalPoint = this.CurrentLocation;
        originalPoint.Y += 1; //check slightly onto what we're standing on: important, because otherwise we break down when we're right on the line
        bool newIsStanding = this.CurrentChunk.GetIsValidLocationForExistingEntity( this, originalPoint, true, CollisionType.WithActor,
            CollisionFlags.None, true )
            > InvalidLocationTypeFlags.None;
        #region Based on Jump Wait Time
        if ( newIsStanding )
        {
            this.ActorInstanceSubData.SecondsHasBeenTouchingSolidGround += Game.Instance.GameDeltaTime;
            if ( this.ActorInstanceSubData.SecondsHasBeenTouchingSolidGround < this.TypeData.ActorSubData.AmountOfTimeMustBeOnSolidGroundBeforeJumping )
                newIsStanding = false;
        }
        else
            this.ActorInstanceSubData.SecondsHasBeenTouchingSolidGround = 0;
        #endregion

        // Both flags below are only set while the delayed standing result is true, so an actor
        // touching ground for less than the wait time has not yet landed as far as jumping is
        // concerned.
        this.ActorInstanceSubData.IsStandingOnSolidGround = newIsStanding;
        if ( newIsStanding )
        {
            this.ActorInstanceSubData.HasEverTouchedGround = true;
            this.ActorInstanceSubData.HasTouchedGroundSinceLastSecondaryJump = true;
        }
    }
    /// <summary>
    /// Same check with top-solid platforms excluded, which matters only for player characters.
    /// Other actors copy the regular result. A player that is not standing cannot be standing
    /// without top-solids either, so the collision query is skipped. IsStandingOnSolidGround is
    /// read here, so its current value decides both shortcuts.
    /// </summary>
    public void ReCalculateIsStandingOnSolidGroundNoTopSolidAllowed()
    {
        if ( this.ActorInstanceSubData == null )
            return;
        if ( this.PlayerCharacterInstanceSubData == null )
        {
            this.ActorInstanceSubData.IsStandingOnSolidGroundNoTopSolidAllowed = this.ActorInstanceSubData.IsStandingOnSolidGround;
            return;
        }
        if ( !this.ActorInstanceSubData.IsStandingOnSolidGround )
        {
            this.ActorInstanceSubData.IsStandingOnSolidGroundNoTopSolidAllowed = false;
            return;
        }
        ZenmevelPoint originalPoint = this.CurrentLocation;
        originalPoint.Y += 1; //check slightly onto what we're standing on: important, because otherwise we break down when we're right on the line
        bool newIsStanding = this.CurrentChunk.GetIsValidLocationForExistingEntity( this, originalPoint, true, CollisionType.WithActor,
            CollisionFlags.None, false ) //false means don't count topsolids as valid ground if asked for topsolid handling
            > InvalidLocationTypeFlags.None;
        this.ActorInstanceSubData.IsStandingOnSolidGroundNoTopSolidAllowed = newIsStanding;
    }
    /// <summary>
    /// True when the entity can step 1 px toward its facing direction, or when the same step
    /// succeeds after rising row by row. Each row is 69 px, a tile plus a 5 px buffer. Example: a
    /// jump height of 2 tests the positions 69 and 138 px higher. Here, equality with None means
    /// the spot is free.
    /// </summary>
    private bool CalculateCanWalkOrJumpUpInTargetDirection()
    {
        if ( this.CurrentChunk.Tiles == null )
            return false;
        int dummyIgnoreLocation = 0;
        ZenmevelPoint originalPoint = this.CurrentLocation;
        // Any facing other than East, West included, probes to the left.
        if ( this.ActorInstanceSubData.Facing == ActorFacingDirection.East )
            originalPoint.X += 1;
        else
            originalPoint.X -= 1;
        if ( this.CurrentChunk.GetIsValidLocationForExistingEntity( this, originalPoint, true, CollisionType.WithActor,
            CollisionFlags.None, true, ref dummyIgnoreLocation ) == InvalidLocationTypeFlags.None ) //default: let's see if we can just walk
            return true;

        if ( this.TypeData.ActorSubData.NumberOfTilesHighToCheckForCanJump <= 0 )
            return false; //nothing past the first level for folks that don't jump

        for ( int i = 0; i < this.TypeData.ActorSubData.NumberOfTilesHighToCheckForCanJump; i++ )
        {
            originalPoint.Y -= 69; //check up, with a bit of buffer
            if ( this.CurrentChunk.GetIsValidLocationForExistingEntity( this, originalPoint, true, CollisionType.WithActor,
                CollisionFlags.None, true, ref dummyIgnoreLocation ) == InvalidLocationTypeFlags.None )
                return true;
        }
        return false;
    }

    /// <summary>
    /// True when the way ahead, 5 px in the direction of current movement, is free either at the
    /// current height or within the jump height plus 2 rows above it. Example: a jump height of 1
    /// tests 64, 128 and 192 px higher. A character or monster blocking at the current height
    /// always gives false. Other blockers are dropped and the upward probes continue.
    /// </summary>
    private bool CalculateCanJumpUp()
    {
        // A CurrentMovementRateX of zero means no direction to probe, and the answer is false even
        // when nothing blocks.
        if ( this.ActorInstanceSubData.CurrentMovementRateX == 0 ) //if we're not *moving* in a direction, we're not worried about whether that direction is clear
            return false;

        ZenmevelPoint originalPoint = this.CurrentLocation;
        if ( this.ActorInstanceSubData.CurrentMovementRateX > 0 )
            originalPoint.X += 5; //slight bit of wiggle room
        else
            originalPoint.X -= 5; //slight bit of wiggle room
        GameEntity alternateResult = null;
        if (this.CurrentChunk.GetIsValidLocationForExistingEntity( this, originalPoint, true, CollisionType.WithActor,
            CollisionFlags.None, true, out alternateResult ) == InvalidLocationTypeFlags.None) //default: let's see if we can walk already
            return true;

        if ( alternateResult != null )
        {
            if ( alternateResult.TypeData.CollisionProfile.IsCharacterOrMonsterForCollisions )
                return false; //always prefer characters as a potential blocker for jumps

            //otherwise, for normal situations, release the entity and forget about it, since we genuinely don't care about it
            alternateResult = null;
        }

        for ( int i = 0; i < this.TypeData.ActorSubData.NumberOfTilesHighToCheckForCanJump + 2; i++ ) //+2 tiles extra for doing this: it's generically lenient
        {
            originalPoint.Y -= 64; //check up one tile

            if ( this.CurrentChunk.GetIsValidLocationForExistingEntity( this, originalPoint, true, CollisionType.WithActor,
                CollisionFlags.None, true, out alternateResult ) == InvalidLocationTypeFlags.None )
                return true;
            if ( alternateResult != null )
            {
                // Higher up, a character or monster only blocks when its PrimaryKeyID is lower
                // than this entity's. Ones with a higher ID are ignored, unlike the first probe,
                // where any character or monster blocks.
                if ( alternateResult.TypeData.CollisionProfile.IsCharacterOrMonsterForCollisions
                    && alternateResult.PrimaryKeyID < this.PrimaryKeyID )
                    return false; //always prefer characters as a potential blocker for jumps
                //otherwise, for normal situations, release the entity and forget about it, since we genuinely don't care about it
                alternateResult = null;
            }
        }
        return false;
    }

    /// <summary>
    /// Checks each of the NumberOfTiles positions above the entity, one tile apart, and returns
    /// false as soon as one is blocked. A count of zero or less checks nothing and returns true.
    /// </summary>
    private bool CalculateIsValidSpaceForMeForNumberOfTilesAbove( int NumberOfTiles )
    {
        ZenmevelPoint checkPoint = CurrentLocation;
        for ( int i = 0; i < NumberOfTiles; i++ )
        {
            checkPoint.Y -= 64; //check one tile above our current location
            if ( this.CurrentChunk.GetIsValidLocationForExistingEntity( this, checkPoint, true, CollisionType.WithActor,
                CollisionFlags.IgnoreCharactersWhenWeAreBothCharactersOrMonsters | CollisionFlags.IgnoreMonstersWhenWeAreBothCharactersOrMonsters, false ) //note that neither of these ignore players, but they DO ignore other terms, so it's basically only checking for walls
                > InvalidLocationTypeFlags.None )
                return false;
        }
        return true;
    }

    /// <summary>
    /// Spawns NumberToApply effects from the profile. The facing multiplier is 1 for east-facing
    /// actors, -1 for west-facing ones, and 0 for any other facing or for non-actors. Effects that
    /// stay relative to the entity get a zero offset. The others get the chunk and the position
    /// captured before the loop, so every copy starts from the same point.
    /// </summary>
    public void ApplyNonSimEffectSpawningProfile( NonSimEffectSpawningProfile Profile, int NumberToApply )
    {
        ZenmevelPoint initialPoint = this.CurrentLocation;
        float facingMultiplier = 0;
        float angleMod = 0;
        if ( this.TypeData.Category == GameEntityCategory.Actor )
        {
            switch ( this.ActorInstanceSubData.Facing )
            {
                case ActorFacingDirection.East:
                    facingMultiplier = 1;
                    break;
                case ActorFacingDirection.West:
                    facingMultiplier = -1;
                    break;
                default:
                    break;
            }
        }
        for ( int i = 0; i < NumberToApply; i++ )
        {
            // Reset to 10000 before each call, because the callee receives it by ref and may
            // change it.
            float timeToDie = 10000;
            if ( Profile.ShouldStayRelativeToEntity )
                Profile.CreateEffect( this, ZenmevelPoint.Create( 0, 0 ), facingMultiplier, angleMod, ref timeToDie );
            else
                Profile.CreateEffect( this.CurrentChunk, this, initialPoint, facingMultiplier, angleMod, ref timeToDie );
        }
    }

    /// <summary>
    /// Returns the per-step accumulators that ongoing conditions feed back to neutral values.
    /// Move-speed multipliers go back to 100 percent, additive percentage totals and added jumps to
    /// 0, condition-granted immunities and abilities to false, and the scale cap to 1. Per-element
    /// arrays are zeroed in place when they exist.
    /// </summary>
    public void ResetPerStepOngoingConditionEffects()
    {
        if ( this.ActorInstanceSubData != null )
        {
            this.ActorInstanceSubData.BonusPositiveMoveSpeedMultiplierPercentFromOngoingConditions = 100;
            this.ActorInstanceSubData.BonusNegativeMoveSpeedMultiplierPercentFromOngoingConditions = 100;
        }
        if ( this.CharacterInstanceSubData != null )
        {
            this.CharacterInstanceSubData.TotalIncomingDamageModifierPercentFromOngoingConditions = 0;
            this.CharacterInstanceSubData.CurrentExtraYVelocityFromOngoingConditions = 0;
            this.CharacterInstanceSubData.TotalJumpModifierPercentFromOngoingConditions = 0;

            this.CharacterInstanceSubData.TotalOutgoingDamageModifierPercentFromOngoingConditions = 0;
            if ( this.CharacterInstanceSubData.TotalOutgoingDamageModifierPercentByElementFromOngoingConditions != null )
                for ( int i = 0; i < this.CharacterInstanceSubData.TotalOutgoingDamageModifierPercentByElementFromOngoingConditions.Length; i++ )
                    this.CharacterInstanceSubData.TotalOutgoingDamageModifierPercentByElementFromOngoingConditions[i] = 0;
            this.CharacterInstanceSubData.TotalManaCostModifierPercentFromOngoingConditions = 0;
            this.CharacterInstanceSubData.TotalShotSpeedModifierPercentFromOngoingConditions = 0;
            this.CharacterInstanceSubData.TotalShotTimeToLiveModifierPercentFromOngoingConditions = 0;
            this.CharacterInstanceSubData.TotalCooldownModifierPercentFromOngoingConditions = 0;
            this.CharacterInstanceSubData.TotalEnemyDetectionRangeModifierPercentFromOngoingConditions = 0;
            this.CharacterInstanceSubData.TotalFallingVelocityModifierPercentFromOngoingConditions = 0;

            this.CharacterInstanceSubData.IsEntityImmuneToAcidWaterFromOngoingConditions = false;
            this.CharacterInstanceSubData.IsEntityImmuneToFallingDamageFromOngoingConditions = false;
            this.CharacterInstanceSubData.IsEntityAbleToPowerslideFromOngoingConditions = false;
            this.CharacterInstanceSubData.IsEntityImmuneToWindstormsFromOngoingConditions = false;
            this.CharacterInstanceSubData.IsEntityAGoodSwimerFromOngoingConditions = false;
            this.CharacterInstanceSubData.TotalAddedJumpsFromOngoingConditions = 0;
            this.CharacterInstanceSubData.MaximumScaleSimFromOngoingConditions = 1f;
        }
        if (this.BonusElementalModifiersFromOngoingConditions != null)
        {
            for (int i = 0; i < this.BonusElementalModifiersFromOngoingConditions.Length; i++)
                this.BonusElementalModifiersFromOngoingConditions[i] = 0;
        }
    }
    #endregion

    //all of this stuff is sim-relevant, and so must be deterministic and universal
    #region Effect Manager Functions (Methods called by non-sim things)
    /// <summary>
    /// NOTE: The only _dangerous_ thing here is that it does get called for AI to determine whether targets are hostile, and it propagates those hostilities //but that's it
    /// </summary>
    public void ProcessBeingSubjectToStandardAbility( Ability Ability, GameEntity EntityUsingAbility, bool WasThisEntityAlreadyDeadBeforeAbility,
        int AffectedWeakspotIndex,
        AbilityUseResult Result )
    {
        // ShrinkHit and SeizeHit have their own effects. Every other ability type is handled as
        // damage through the default branch.
        switch ( Ability.TypeData.BaseType )
        {
            #region ShrinkHit
            // Turns a shrinkable entity into a dropped GrowGem item tied to its type and then
            // removes the entity. The generating process creates the dropped entity and records it
            // with its location. A replaying process takes the next recorded entity and places it
            // at the recorded point, so both end with the same entity.
            case AbilityType.ShrinkHit:
                if ( this.TypeData.CollisionProfile.CanBeShrunkOrSiezed ) //don't be able to zap things without that flag set
                {
                    InventoryItem newItem = InventoryItem.CreateEntityTypeRelated( InventoryItemType.GrowGem, this.TypeData.Type );
                    GameEntity droppedItemEntity;
                    ZenmevelPoint spawnPoint;
                    if ( Result.IsBeingGeneratedByThisProcess )
                    {
                        //we need to figure out WHERE exactly to drop the gem
                        spawnPoint = this.CurrentLocation;
                        // Raises the spawn point by the full collision height, so the item appears
                        // at about the entity's top rather than at its feet.
                        spawnPoint.Y -= this.GetEffectiveCollisionWithActorHeight();//move the orb up so it's at about our height
                        //create the new 'entity'
                        droppedItemEntity = this.CurrentChunk.ResultGenerationOnly_AddNewEntity( GameEntityType.ItemDroppedOnDeath, spawnPoint, 1f, Configuration.PermanentRandom );
                        //save off info about the effect so that it can be played on the other clients
                        Result.AddDroppedItemEntity( droppedItemEntity, droppedItemEntity.CurrentLocation );
                    }
                    else
                    {
                        // Recorded entities come back in creation order, so playback must consume
                        // them in the same sequence as generation.
                        droppedItemEntity = Result.GetNextDroppedItemEntityOrNullIfLastEntity( out spawnPoint );
                        //NOTE: this will generate a bit of additional stuff inside the chunk!
                        this.CurrentChunk.ResultPlaybackOnly_AddExistingEntity( droppedItemEntity );
                        //move it to the right place where it needs to be
                        droppedItemEntity.AcceptLocationCorrectionFromNetwork( spawnPoint.X, spawnPoint.Y );
                    }
                    // Runs on both paths, so the item is added only after the dropped entity
                    // exists in the chunk.
                    droppedItemEntity.AddItemToInventory( newItem );
                    //actually remove the old entity
                    this.ProcessFirstStageOfRemoval( new RemovalData( this, false, false ), false );
                    //no further processing so that we don't deal damage to ourself: that happens automatically because we are victim
                }
                break;
            #endregion
            #region SeizeHit
            case AbilityType.SeizeHit:
                // A seize only flags static objects. Actors with the flag are not changed here.
                if ( this.TypeData.CollisionProfile.CanBeShrunkOrSiezed )
                {
                    if ( this.StaticObjectInstanceSubData != null )
                        this.StaticObjectInstanceSubData.HasBeenSeized = true;
                }
                break;
            #endregion
            default:
                #region DestructableEntity
                // Entity types that cannot be destroyed ignore damage-type abilities entirely,
                // including weakspot effects and death checks.
                if ( this.TypeData.CanBeDestroyed )
                {
                    #region Check Weakspot
                    Weakspot weakspot = null;
                    // A negative index means no weakspot was hit. An index is only honoured for
                    // actors and only when it falls within the weakspot list.
                    if ( AffectedWeakspotIndex >= 0 ) //only inside here will it care
                    {
                        if ( this.TypeData.Category == GameEntityCategory.Actor )
                        {
                            if ( AffectedWeakspotIndex < this.TypeData.ActorSubData.Weakspots.Count )
                                weakspot = this.TypeData.ActorSubData.Weakspots[AffectedWeakspotIndex];
                        }
                    }
                    //even if we have a weakspot, if it's not the right element, then it can't be affected
                    if ( weakspot != null )
                    {
                        // A weakspot with element None reacts to any ability. Otherwise the
                        // ability's element must match, or the hit counts as a plain body hit.
                        if ( weakspot.TypeData.TriggeredByElement != MagicElement.None
                            && Ability.TypeData.Element != weakspot.TypeData.TriggeredByElement )
                            weakspot = null;
                    }
                    #endregion

                    #region Special hacks for types of attack
                    bool isLifesteal = false;
                    bool isRunoff = false;
                    switch ( Ability.TypeData.BaseType )
                    {
                        case AbilityType.VampireBatMeleeAttack:
                            isLifesteal = true;
                            break;
                        case AbilityType.FireDamageOverTimePulse:
                            isRunoff = true;
                            break;
                        default:
                            break;
                    }
                    #endregion

                    #region Find Attacker
                    // Resolves the entity that created the ability user, by ID. Its only use here
                    // is deciding whether a player caused the damage.
                    GameEntity pawnControllingAttack = null;
                    if ( EntityUsingAbility != null
                        && EntityUsingAbility.CreatedByEntityWithID >= 0
                        && this.CurrentChunk != null )
                        pawnControllingAttack = this.CurrentChunk.GetEntityByPrimaryKeyID( EntityUsingAbility.CreatedByEntityWithID );
                    #endregion

                    int incomingElementalMod = 0;
                    float difference;

                    // The generating process computes damage and writes it into Result. Other
                    // processes replay the recorded numbers, so nothing random or local affects
                    // the outcome on their side.
                    if ( Result.IsBeingGeneratedByThisProcess )
                    {
                        #region Calculate actual damage
                        float magnitude = 0;
                        if ( isRunoff )
                        {
                            // Runoff damage depends on difficulty and is then scaled by the chunk
                            // tier. A difficulty not listed keeps 1.6. The result never drops
                            // below 0.01.
                            magnitude = 1.6f; //sure, do the same damage as a fire attack, so that runoffs have consistency
                            switch ( World.Instance.CombatDifficulty )
                            {
                                case CombatDifficultyLevel.d1_Featherweight: magnitude = 0.55f; break;
                                case CombatDifficultyLevel.d2_Apprentice: magnitude = 1.1f; break;
                                case CombatDifficultyLevel.d3_Adept: magnitude = 1.6f; break;
                                case CombatDifficultyLevel.d4_Skilled: magnitude = 2f; break;
                                case CombatDifficultyLevel.d5_Hero: magnitude = 2.2f; break;
                                case CombatDifficultyLevel.d6_MasterHero: magnitude = 2.7f; break;
                                case CombatDifficultyLevel.d7_TheChosenOne: magnitude = 3.3f; break;
                            }
                            magnitude = Configuration.GetDamageForTier( magnitude, this.CurrentChunk.GetEffectiveChunkTier() );
                            if ( magnitude < 0.01f ) magnitude = 0.01f;
                        }
                        else
                        {
                            // The attack strength source is the ability user first, then the
                            // current chunk, then the continent. With none of them, magnitude
                            // stays 0 and is raised to the 0.01 floor.
                            if ( EntityUsingAbility != null )
                                magnitude = Ability.TypeData.GetEffectiveAttackStrengthForEntity( EntityUsingAbility, -1 );
                            else if ( this.CurrentChunk != null )
                                magnitude = Ability.TypeData.GetEffectiveAttackStrengthForChunk( this.CurrentChunk );
                            else if (this.GetContinentIAmOnEvenIfNotInChunk() != null)//we're in the secret continent or something
                                magnitude = Ability.TypeData.GetEffectiveAttackStrengthForContinent( this.GetContinentIAmOnEvenIfNotInChunk() );
                            if ( magnitude < 0.01f ) magnitude = 0.01f;
                        }
                        // Because of the floor, this only skips hits at exactly 0.01. Those skip
                        // incoming-damage modifiers, and incomingElementalMod stays 0.
                        if ( magnitude > 0.01f )//no use doing this if you already have 0 damage coming in
                        {
                            magnitude = this.CalculateEffectiveIncomingDamage( magnitude, Ability.TypeData.Element, false, out incomingElementalMod );
                            if ( magnitude < 0.01f ) magnitude = 0.01f;
                        }
                        if ( weakspot != null )
                        {
                            // DamageMultiplierTimes100 is a percentage: 150 gives 1.5 times the
                            // damage. It is applied after the 0.01 floor.
                            if ( weakspot.TypeData.DamageMultiplierTimes100 != 100 )
                                magnitude *= ( weakspot.TypeData.DamageMultiplierTimes100 / 100f );
                        }
                        // Invincibility zeroes the damage but still records a hit, so the weakspot
                        // and death handling below still run.
                        if ( this.ActorInstanceSubData != null && this.ActorInstanceSubData.IsInvincibleThisFrame )
                            magnitude = 0; //you're still hittable by certain abilities
                        #endregion

                        #region Shields
                        int reducedDamage;
                        OngoingConditionType conditionTypeForFirstShield;
                        if ( magnitude > 0 )
                        {
                            // Only a WaterShield absorbs damage. It takes the smaller of its power
                            // and the damage rounded up. Example: power 10 against 4.2 absorbs 5
                            // and leaves power 5. Power 3 against 7.5 absorbs 3, is removed at 0,
                            // and lets 4.5 through.
                            OngoingCondition shield1 = this.GetOngoingConditionOfTypeForStackingOrNull( OngoingConditionType.WaterShield );
                            if ( shield1 != null )
                            {
                                conditionTypeForFirstShield = shield1.TypeData.Type;
                                reducedDamage = shield1.CurrentPower;
                                if ( reducedDamage > magnitude )
                                    reducedDamage = Mathf.CeilToInt( magnitude );
                                shield1.CurrentPower -= reducedDamage;
                                if ( shield1.CurrentPower <= 0 )
                                    this.RemoveAnyInstancesOfCondition( shield1.TypeData.Type );
                            }
                            else
                            {
                                conditionTypeForFirstShield = OngoingConditionType.None;
                                reducedDamage = 0;
                            }
                        }
                        else
                        {
                            conditionTypeForFirstShield = OngoingConditionType.None;
                            reducedDamage = 0;
                        }
                        #endregion

                        // The difference is read from stamina before and after the change. It
                        // reflects what AddToStamina actually applied, not the amount requested.
                        float oldStamina = this.CurrentStamina;
                        float postShieldMagnitude = magnitude - reducedDamage;
                        if ( postShieldMagnitude < 0 )
                            postShieldMagnitude = 0;
                        
                        this.AddToStamina( -postShieldMagnitude);
                        difference = oldStamina - this.CurrentStamina;
                        // Lifesteal heals the attacker by exactly the stamina the target lost.
                        if ( isLifesteal && EntityUsingAbility != null )
                            EntityUsingAbility.AddToStamina( difference );

                        // Records the damage before shields plus the absorbed amount and shield
                        // type, so playback can apply both parts itself. The two booleans record
                        // whether the target ended at zero or at full stamina.
                        Result.RecordDamageDoneToTarget( magnitude, this.CurrentStamina <= 0, this.GetLostStamina() <= 0, reducedDamage, conditionTypeForFirstShield, incomingElementalMod );
                        // Any nonzero change counts as player damage when a player character used
                        // the ability directly, or created the entity that did.
                        if ( difference != 0 && ( ( EntityUsingAbility != null && EntityUsingAbility.PlayerCharacterInstanceSubData != null )
                            || ( pawnControllingAttack != null && pawnControllingAttack.PlayerCharacterInstanceSubData != null ) ) )
                            this.HasBeenDamagedByAnyPlayerSim = true;
                    }
                    else
                    {
                        #region Playback Only

                        // Playback reduces the recorded shield by the recorded absorption, then
                        // applies damage minus absorption, floored at 0. It forces stamina to zero
                        // or to full when the record says so, which keeps the end state matching
                        // the generating side even if local stamina differed.
                        RecordedDamageConsequence recordedDamage = Result.GetRecordedDamageConsequence();
                        incomingElementalMod = recordedDamage.ElementalMultiplierModifier;
                        #region Shields
                        if ( recordedDamage.ShieldTypeDoingTheAbsorbing != OngoingConditionType.None )//that'll be a Shield
                        {
                            OngoingCondition shield1 = this.GetOngoingConditionOfTypeForStackingOrNull( recordedDamage.ShieldTypeDoingTheAbsorbing );
                            if ( shield1 != null )
                            {
                                shield1.CurrentPower -= recordedDamage.DamageAbsorbedByShield;
                                if ( shield1.CurrentPower <= 0 )
                                    this.RemoveAnyInstancesOfCondition( shield1.TypeData.Type );
                            }
                        }
                        #endregion

                        difference = recordedDamage.DamageOrHealingDoneToTarget - recordedDamage.DamageAbsorbedByShield;
                        if ( difference < 0 )
                            difference = 0;
                        this.FromChunkOwner_AddToStamina( -difference );
                        if ( isLifesteal && EntityUsingAbility != null )
                            EntityUsingAbility.FromChunkOwner_AddToStamina( difference );
                        if ( difference != 0 && ( ( EntityUsingAbility != null && EntityUsingAbility.PlayerCharacterInstanceSubData != null )
                            || ( pawnControllingAttack != null && pawnControllingAttack.PlayerCharacterInstanceSubData != null ) ) )
                            this.HasBeenDamagedByAnyPlayerSim = true;

                        if ( recordedDamage.TargetHadLessThanOrEqualToZeroHealthAfterChange )
                            this.SetStaminaToZero();
                        if ( recordedDamage.TargetHadMaxHealthAfterChange )
                            this.SetStaminaToTrueMax();

                        #endregion
                    }
                    // Weakspot effects run on both paths. A condition goes to the parent entity
                    // when the weakspot asks for that and a parent exists, otherwise to this
                    // entity.
                    if ( weakspot != null )
                    {
                        if ( weakspot.TypeData.OngoingConditionTypeToApply != OngoingConditionType.None )
                        {
                            OngoingCondition ongo = OngoingCondition.Create( weakspot.TypeData.OngoingConditionTypeToApply );
                            if ( weakspot.TypeData.ApplyOngoingConditionToParentEntityInsteadOfSelf && this.ParentEntity != null )
                                this.ParentEntity.AddOngoingCondition( ongo );
                            else
                                this.AddOngoingCondition( ongo );
                        }
                        // A follow-up ability is only queued when real damage got through. Its
                        // magnitude is the damage rounded up, so 3.2 becomes 4.
                        if ( weakspot.TypeData.AbilityToUseWhenDamaged != AbilityType.None
                            && difference > 0 )
                        {
                            QueuedAbilityUse use = QueuedAbilityUse.Create( this.PrimaryKeyID, global::Ability.Create( weakspot.TypeData.AbilityToUseWhenDamaged ) );
                            use.Magnitude = Mathf.CeilToInt( difference );
                            this.CurrentChunk.QueueAbilityUse( use );
                        }
                        //create a floating damage number, maybe
                        weakspot.CreateFloatingTextForHit( this );
                    }
                    // Elemental popups are limited to at most one per second of game time. A
                    // negative modifier shows as resistance with the sign flipped to a positive
                    // number, and a positive one shows as extra damage. Both reset the
                    // damage-popup timer as well.
                    if (this.CharacterInstanceSubData != null 
                        && this.CharacterInstanceSubData.GameDeltaTimeSinceLastElementalResistancePopup > 1f)
                    {
                        if (incomingElementalMod < 0)
                        {
                            this.CreateFloatingTextForMinorEvent( string.Format(
                                Language.Current.GetValue("ElementalResistanceFloatingText"),
                                -incomingElementalMod ), ColorMath.White, 13f );
                            this.CharacterInstanceSubData.GameDeltaTimeSinceLastDamagePopup = 0;//make it *really* take care not to overlap with previous.
                            this.CharacterInstanceSubData.GameDeltaTimeSinceLastElementalResistancePopup = 0;
                        }
                        else if (incomingElementalMod > 0)
                        {
                            this.CreateFloatingTextForMinorEvent(string.Format(
                                Language.Current.GetValue("ElementalExtraDamageFloatingText"),
                                incomingElementalMod ), ColorMath.White, 10f );
                            this.CharacterInstanceSubData.GameDeltaTimeSinceLastDamagePopup = 0;//make it *really* take care not to overlap with previous.
                            this.CharacterInstanceSubData.GameDeltaTimeSinceLastElementalResistancePopup = 0;
                        }
                    }
                    // The hit sound plays only on a non-server process, for the entity the local
                    // player controls. Next with the array length as its exclusive upper bound
                    // picks any entry.
                    if ( this.TypeData.ActorSubData != null
                        && this.PlayerCharacterInstanceSubData != null
                        && Game.Instance.ProcessMode != ProcessMode.MultiplayerServer && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity == this )
                    {
                        if ( this.TypeData.ActorSubData.HitDamageSoundEffects != null )
                        {
                            string randomSlap = this.TypeData.ActorSubData.HitDamageSoundEffects[Configuration.PermanentRandom.Next( 0, this.TypeData.ActorSubData.HitDamageSoundEffects.Length )];
                            Game.Instance.PlayInstantSound( randomSlap, SoundType.GeneralSound, false );
                        }
                    }
                    // Shows a one-time opt-out hint to the local player after they hit a hostile,
                    // non-special monster with something it resists, but only inside the intro
                    // mission.
                    if ( incomingElementalMod < 0 && Game.Instance.ProcessMode != ProcessMode.MultiplayerServer //doesn't matter for the server
                        && this.TypeData.ActorSubData != null
                        && this.GetIsHostileTo( AttackStance.IAmOnThePlayerTeam )
                        && this.TypeData.ActorSubData != null
                        && this.TypeData.ActorSubData.MonsterScale >= MonsterScale.Minor //exclude special mon and global boss
                        && this.CurrentChunk != null && this.CurrentChunk.GetIsPartOfIntroMission() )
                    {
                        Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PopUpOptOutDoNotWorryMessageIfLocalPlayer( OptOutType.PlayerJustHitAMonsterWithSomethingItHadResistanceAgainstInIntroMission );
                    }
                    // Every damaging hit on a destructible entity, including a zero-damage one,
                    // goes through the shared death check.
                    this.ProcessPotentialDeathAfterBeingSubjectToAbility(EntityUsingAbility);
                }
                #endregion
                break;
        }
    }

    /// <summary>
    /// <para>Meant to be a common path whereby we check to see if we are actually dead and process that. Not really a great idea to discuss it externally.</para>
    /// </summary>
    public void ProcessPotentialDeathAfterBeingSubjectToAbility( GameEntity EntityUsingAbility )
    {
        // Death is any stamina at or below zero. Sounds play first on non-server processes, then
        // removal starts with the second RemovalData flag set to true, unlike the removal after a
        // shrink.
        if ( this.CurrentStamina <= 0 )
        {
            #region Play Sounds
            if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerServer )
            {
                // Falls back to the ability user itself when it has no creator, or when its
                // creator is no longer in the chunk.
                GameEntity pawnControllingAttack = EntityUsingAbility;
                if ( EntityUsingAbility != null
                    && EntityUsingAbility.CreatedByEntityWithID >= 0
                    && this.CurrentChunk.GameEntitiesByID.ContainsKey(EntityUsingAbility.CreatedByEntityWithID))
                    pawnControllingAttack = this.CurrentChunk.GameEntitiesByID[ EntityUsingAbility.CreatedByEntityWithID ];
                // The kill sound needs a victim with a MonsterScale above None and a killer that
                // can count as an NPC and should play sounds. Otherwise a dying player character
                // plays its own death sound, if it should play sounds.
                if ( this.TypeData.ActorSubData != null
                    && this.TypeData.ActorSubData.MonsterScale > MonsterScale.None //do not play for smallfries
                    && pawnControllingAttack != null
                    && pawnControllingAttack.TypeData.ActorSubData != null
                    && pawnControllingAttack.TypeData.ActorSubData.GetCanBeNPC( true, true )//forcibly treat NPC statuses as NPCs, otherwise mobs that come from them don't play the sound
                    && pawnControllingAttack.GetShouldPlaySounds(false,true))
                    Game.Instance.PlaySound( "EnemyKill", SoundType.GeneralSound );
                else if ( this.PlayerCharacterInstanceSubData != null && this.GetShouldPlaySounds(false,false) )
                    Game.Instance.PlaySound( "PlayerDied", SoundType.GeneralSound );
            }
            #endregion
            this.ProcessFirstStageOfRemoval( new RemovalData( this, true, false ), false );
        }
    }
    #endregion
}
