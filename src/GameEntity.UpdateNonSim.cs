/*
 * Runs the per-frame, display-only update of a game entity, plus helpers that decide how it is
 * drawn: flash colour, dark tint, minimap blip, draw layer and whether it renders at all.
 * UpdateNonSim ticks popup timers, intermittent sounds, ongoing conditions and the flash, then
 * branches on the entity category. Static objects get wind and explosion sway. Actors get outline,
 * slope tilt, squash, animation and footstep handling, and on the world map they get movement.
 * Each category branch adjusts a local rotation speed and its min/max bounds, and the shared tail
 * of the method applies them to AdditionalRotationDegrees. World-map movement calls
 * UpdateEntityWorldMapLocation when the rounded position changes; that method queues a network
 * announcement and recalculates map distances.
 */
using System;
using UnityEngine;

public partial class GameEntity
{
	#region NonSim
	/// <summary>
	/// IsFromWorldMap is true when the caller is the world-map view. In that case damage results,
	/// intermittent sounds, ongoing conditions and slope tilt are skipped, and world-map movement
	/// runs instead. The flash, rotation and animation parts run in both modes.
	/// </summary>
	public void UpdateNonSim(bool IsFromWorldMap)
	{
        // An entity counted as absent for display gets no update at all, so its flash, sway and
        // animation stay frozen at their last values until it is present again.
        if (GetIsConsideredAbsentFromChunk(AbsenteeType.Display))
        {
            return;
        }
        // Outside the world map, a paused chunk stops the whole update. World-map calls skip this
        // test entirely.
        if (!IsFromWorldMap && CurrentChunk != null && CurrentChunk.IsChunkSimulationPaused)
        {
            return;
        }
        if (!IsFromWorldMap)
        {
            ProcessMonsterDamageResults();
        }
        if (CharacterInstanceSubData != null)
        {
            // Both popup timers accumulate game time but stop once they reach 10, so each stays
            // between its start value and 10 plus one frame's delta instead of growing without
            // limit.
            if (CharacterInstanceSubData.GameDeltaTimeSinceLastDamagePopup < 10)
            {
                CharacterInstanceSubData.GameDeltaTimeSinceLastDamagePopup += Game.Instance.GameDeltaTime;
            }
            if (CharacterInstanceSubData.GameDeltaTimeSinceLastElementalResistancePopup < 10)
            {
                CharacterInstanceSubData.GameDeltaTimeSinceLastElementalResistancePopup += Game.Instance.GameDeltaTime;
            }
        }
        if (!IsFromWorldMap)
        {
            // The countdown only runs while the type has a sound list and GetShouldPlaySounds
            // allows sound, so time spent silent or offscreen does not bring the next sound
            // closer.
            if (!IsFromWorldMap && TypeData.IntermittentSoundEffects != null && GetShouldPlaySounds(false, true))
            {
                // When the countdown has run out, a new random wait is drawn from the type's min
                // and max, and one sound is picked at random. Next(0, Length) excludes Length, so
                // the index is always inside the array. With min 5 and max 15, the next sound
                // comes after a wait drawn from that range, measured in GameDeltaTime.
                if (TimeOnscreenUntilNextIntermittentSoundEffectNonSim <= 0)
                {
                    TimeOnscreenUntilNextIntermittentSoundEffectNonSim = Configuration.PermanentRandom.NextFloat(TypeData.MinTimeBetweenIntermittentSoundEffects, TypeData.MaxTimeBetweenIntermittentSoundEffects);
                    Game.Instance.PlaySound(TypeData.IntermittentSoundEffects[Configuration.PermanentRandom.Next(0, TypeData.IntermittentSoundEffects.Length)], SoundType.GeneralSound);
                }
                else if (TimeOnscreenUntilNextIntermittentSoundEffectNonSim > 1000)
                {
                    TimeOnscreenUntilNextIntermittentSoundEffectNonSim = Configuration.PermanentRandom.NextFloat(TypeData.MinTimeBetweenIntermittentSoundEffects, TypeData.MaxTimeBetweenIntermittentSoundEffects);
                }
                else
                {
                    TimeOnscreenUntilNextIntermittentSoundEffectNonSim -= Game.Instance.GameDeltaTime;
                }
            }
            if (OngoingConditions != null)
            {
                // Each ongoing condition gets its own display update with this entity passed in.
                // The loop reads Count on every pass.
                for (int i = 0; i < OngoingConditions.Count; i++)
                {
                    OngoingConditions[ i ].UpdateNonSim(this);
                }
            }
        }
        // The flash rises at 6 per second until it reaches 1, which takes about 0.17 s, and then
        // clears IsFlashingUp. It then falls at 2 per second back to 0, taking 0.5 s, and is
        // clamped so it never goes negative. GetEntityFlashColor turns the value into a crimson
        // overlay.
        if (IsFlashingUp)
        {
            FlashAmount += 6 * Game.Instance.GameDeltaTime;
            if (FlashAmount >= 1)
            {
                FlashAmount = 1;
                IsFlashingUp = false;
            }
        }
        else
        {
            if (FlashAmount > 0)
            {
                FlashAmount -= 2 * Game.Instance.GameDeltaTime;
            }
            if (FlashAmount < 0)
            {
                FlashAmount = 0;
            }
        }
        // These are working copies for this frame only. The category switch may raise the speed or
        // widen the bounds, and the tail of the method applies them. RotationSpeed itself only
        // changes when a bound reverses it.
        float rotationSpeedToUse = RotationSpeed;

        float rotationDegreesMaxToUse = TypeData.MaxAdditionalRandomRotationDegrees;
        float rotationDegreesMinToUse = TypeData.BaseRotationDegrees;
		switch ( TypeData.Category )
		{
            // Static objects only react when they already rotate (RotationSpeed is not 0). Wind
            // sets a fixed lean, and an explosion adds extra speed that decays over time.
            case GameEntityCategory.StaticObject:
                {
                    GameEntityInstanceStaticObjectSubData subData = StaticObjectInstanceSubData;
                    if (RotationSpeed != 0)
                    {
                        // The lean is reset every frame, so it lasts only while all the wind
                        // conditions below still hold.
                        subData.WindstormRotationDegrees = 0;
                        // The lean needs a windstorm amount on the type, a region having a wind
                        // event, a ground-level chunk and weather data. The direction comes from
                        // the windstorm data when there is any, otherwise from the weather itself,
                        // and blowing left gives the negative amount.
                        if (TypeData.StaticObjectSubData.AddedRotationDegreesDuringWindstorm > 0 && CurrentChunk != null && CurrentChunk.Region != null && CurrentChunk.Region.GetIsHavingWindEvent() && CurrentChunk.GetIsGroundLevelChunk() && CurrentChunk.Region.WeatherTypeData != null)
                        {
                            if (CurrentChunk.Region.WeatherTypeData.WindstormTypeData != null)
                            {
                                if (CurrentChunk.Region.WeatherTypeData.WindstormTypeData.IsBlowingToLeft)
                                {
                                    subData.WindstormRotationDegrees = -TypeData.StaticObjectSubData.AddedRotationDegreesDuringWindstorm;
                                }
                                else
                                {
                                    subData.WindstormRotationDegrees = TypeData.StaticObjectSubData.AddedRotationDegreesDuringWindstorm;
                                }
                            }
                            else
                            {
                                if (CurrentChunk.Region.WeatherTypeData.IsBlowingToLeft)
                                {
                                    subData.WindstormRotationDegrees = -TypeData.StaticObjectSubData.AddedRotationDegreesDuringWindstorm;
                                }
                                else
                                {
                                    subData.WindstormRotationDegrees = TypeData.StaticObjectSubData.AddedRotationDegreesDuringWindstorm;
                                }
                            }
                        }
                        // The extra speed is added in the direction the object is already turning,
                        // and only a tenth of it applies during wind. The bounds widen by a
                        // quarter of it on each side, and it decays by 3 per second down to 0.
                        // Example: extra 12 and RotationSpeed 5 give speed 17, with bounds widened
                        // by 3 each way. With wind the speed is 5 + 1.2, then multiplied by 10
                        // below, giving 62.
                        if (subData.ExplosionInducedExtraRotationSpeed != 0)
                        {
                            if (subData.WindstormRotationDegrees == 0)
                            {
                                if (RotationSpeed > 0)//moving clockwise?
                                {
                                    rotationSpeedToUse += subData.ExplosionInducedExtraRotationSpeed;
                                }
                                else if (RotationSpeed < 0)//moving counterclockwise?
                                {
                                    rotationSpeedToUse -= subData.ExplosionInducedExtraRotationSpeed;
                                }
                            }
                            else
                            {
                                if (RotationSpeed > 0)//moving clockwise?
                                {
                                    rotationSpeedToUse += subData.ExplosionInducedExtraRotationSpeed / 10f;
                                }
                                else if (RotationSpeed < 0)//moving counterclockwise?
                                {
                                    rotationSpeedToUse -= subData.ExplosionInducedExtraRotationSpeed / 10f;
                                }
                            }
                            float howFarToResistLastingMovement = (subData.ExplosionInducedExtraRotationSpeed / 4f);
                            rotationDegreesMaxToUse += howFarToResistLastingMovement;
                            rotationDegreesMinToUse -= howFarToResistLastingMovement;
                            subData.ExplosionInducedExtraRotationSpeed -= 3f * Game.Instance.GameDeltaTime;
                            if (subData.ExplosionInducedExtraRotationSpeed < 0)
                            {
                                subData.ExplosionInducedExtraRotationSpeed = 0;
                            }
                        }
                        // While a wind lean is active, the sway speed is multiplied by ten. This
                        // happens after the explosion share has been added.
                        if (subData.WindstormRotationDegrees != 0)
                        {
                            rotationSpeedToUse *= 10;
                        }
                    }
                    break;
                }
            case GameEntityCategory.Actor:
                {
                    // The actor branch handles the soft outline, the glyph-bearer offset,
                    // world-map movement, slope tilt and squash, animation frames and step sounds,
                    // in that order.
                    GameEntityInstanceActorSubData subData = ActorInstanceSubData;
                    // The outline scaler only advances while it is unfinished. On the frame it
                    // finishes, the outline stance returns to Standing. Outline rotation only
                    // builds up while the scaler is still running.
                    if (subData != null && subData.SoftOutlineScaler != null && !subData.SoftOutlineScaler.HasFinished)
                    {
                        subData.SoftOutlineScaler.Update();
                        if (subData.SoftOutlineScaler.HasFinished)
                        {
                            subData.SoftOutlineStance = ActorImageStance.Standing;
                        }
                        if (subData.SoftOutlineRotationSpeed != 0)
                        {
                            subData.SoftOutlineRotation += subData.SoftOutlineRotationSpeed * Game.Instance.GameDeltaTime;
                        }
                    }
                    // For player characters the glyph-bearer offset slides toward its target at
                    // 200 units per second and never overshoots. The target is (collision half
                    // width + 20) times the current scale, negated when facing East. Example: half
                    // width 30 at scale 1 gives a target of 50, or -50 when facing East, so
                    // turning around moves the offset across 100 units in 0.5 s.
                    if ( PlayerCharacterInstanceSubData != null )
                    {
                        float targetOffset = (TypeData.BaseCollisionWithActorHalfWidth + 20) * CurrentScaleSim;
                        if ( ActorInstanceSubData.Facing == ActorFacingDirection.East )
                        {
                            targetOffset = -targetOffset;
                        }
                        if ( PlayerCharacterInstanceSubData.LastOffsetXOfGlyphBearer < targetOffset )
                        {
                            PlayerCharacterInstanceSubData.LastOffsetXOfGlyphBearer += 200 * Game.Instance.GameDeltaTime;
                            if ( PlayerCharacterInstanceSubData.LastOffsetXOfGlyphBearer > targetOffset )
                            {
                                PlayerCharacterInstanceSubData.LastOffsetXOfGlyphBearer = targetOffset;
                            }
                        }
                        else if ( PlayerCharacterInstanceSubData.LastOffsetXOfGlyphBearer > targetOffset )
                        {
                            PlayerCharacterInstanceSubData.LastOffsetXOfGlyphBearer -= 200 * Game.Instance.GameDeltaTime;
                            if ( PlayerCharacterInstanceSubData.LastOffsetXOfGlyphBearer < targetOffset )
                            {
                                PlayerCharacterInstanceSubData.LastOffsetXOfGlyphBearer = targetOffset;
                            }
                        }
                    }

                    // On the world map an actor is shown in its Moving stance whenever its outline
                    // stance is Standing.
                    if ( IsFromWorldMap )
                    {
                        if ( subData.SoftOutlineStance == ActorImageStance.Standing )
                        {
                            ActorInstanceSubData.Stance = ActorImageStance.Moving;
                        }
                        if ( PlayerCharacterInstanceSubData != null )
                        {
                            // A multiplayer client sends a heartbeat ability for the entity it
                            // controls every 3 seconds of game time while on the world map. The
                            // timer lives on Game and is reset to 0 after each send.
                            if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerClient && PrimaryKeyID == Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID )
                            {
                                Game.Instance.SecondsSinceThisClientHasSentHeartbeatMessageToServerWhileOnWorldMap += Game.Instance.GameDeltaTime;
                                if ( Game.Instance.SecondsSinceThisClientHasSentHeartbeatMessageToServerWhileOnWorldMap >= 3 )
                                {
                                    QueuedAbilityUse message = QueuedAbilityUse.Create( PrimaryKeyID, Ability.Create( AbilityType.HeartbeatMessageWhilePlayerIsOnWorldMap ) );
                                    Game.Instance.QueueAbilityUse( message );
                                    Game.Instance.SecondsSinceThisClientHasSentHeartbeatMessageToServerWhileOnWorldMap = 0;
                                }
                            }
                            {
                                // Movement is applied only when one of the two non-sim speeds is
                                // nonzero. The step is speed times delta, and it is doubled while
                                // in a deep-sea ship.
                                if ( PlayerCharacterInstanceSubData.WorldMapMovementSpeedXNonSim != 0 ||
                                    PlayerCharacterInstanceSubData.WorldMapMovementSpeedYNonSim != 0 )
                                {
                                    float incX = Game.Instance.GameDeltaTime * PlayerCharacterInstanceSubData.WorldMapMovementSpeedXNonSim;
                                    float incY = Game.Instance.GameDeltaTime * PlayerCharacterInstanceSubData.WorldMapMovementSpeedYNonSim;
                                    PlayerWorldMapStatus status = PlayerCharacterInstanceSubData.WorldMapStatus;
                                    switch ( status )
                                    {
                                        case PlayerWorldMapStatus.InDeepSeaShip:
                                            incX *= 2f;
                                            incY *= 2f;
                                            break;

                                        default:
                                            break;
                                    }
                                    // The ship and canoe images are chosen with vertical movement
                                    // first: negative Y means north. A diagonal move therefore
                                    // shows the north or south ship and the NS canoe.
                                    if ( PlayerCharacterInstanceSubData.WorldMapMovementSpeedYNonSim < 0 )
                                    {
                                        PlayerCharacterInstanceSubData.LastWorldMapShipImageNonSim = RegionTypeData.imgShipNorth;
                                        PlayerCharacterInstanceSubData.LastWorldMapCanoeImageNonSim = RegionTypeData.imgCanoeNS;
                                    }
                                    else if ( PlayerCharacterInstanceSubData.WorldMapMovementSpeedYNonSim > 0 )
                                    {
                                        PlayerCharacterInstanceSubData.LastWorldMapShipImageNonSim = RegionTypeData.imgShipSouth;
                                        PlayerCharacterInstanceSubData.LastWorldMapCanoeImageNonSim = RegionTypeData.imgCanoeNS;
                                    }
                                    else if ( PlayerCharacterInstanceSubData.WorldMapMovementSpeedXNonSim < 0 )
                                    {
                                        PlayerCharacterInstanceSubData.LastWorldMapShipImageNonSim = RegionTypeData.imgShipWest;
                                        PlayerCharacterInstanceSubData.LastWorldMapCanoeImageNonSim = RegionTypeData.imgCanoeEW;
                                    }
                                    else if ( PlayerCharacterInstanceSubData.WorldMapMovementSpeedXNonSim > 0 )
                                    {
                                        PlayerCharacterInstanceSubData.LastWorldMapShipImageNonSim = RegionTypeData.imgShipEast;
                                        PlayerCharacterInstanceSubData.LastWorldMapCanoeImageNonSim = RegionTypeData.imgCanoeEW;
                                    }

                                    // The float draw position accumulates small steps, and the sim
                                    // point is its rounded value. Example: draw x 10.4 plus 0.3
                                    // gives 10.7, which rounds to 11, so the sim point moves.
                                    // Staying at 10.4 keeps it at 10.
                                    Vector2 newDraw = new Vector2(PlayerCharacterInstanceSubData.WorldMapLocationDrawNonSim.x + incX, PlayerCharacterInstanceSubData.WorldMapLocationDrawNonSim.y + incY);
                                    ZenmevelPoint newSimPoint = ZenmevelPoint.Create(Mathf.RoundToInt(newDraw.x), Mathf.RoundToInt(newDraw.y));

                                    // The step is accepted if the region at the new point can be
                                    // entered by this entity, or if there is no region there and
                                    // non-region space is allowed. If it is refused, the draw
                                    // position is left unchanged and the entity stays put.
                                    Region newRegion = World.Instance.FindRegionAtWorldMapLocation(newSimPoint);
                                    if (( newRegion != null && newRegion.GetCanBeEnteredBy(this) ) ||
                                        ( newRegion == null && GetIsAllowedToMoveIntoNonRegionSpaceOfWorldMap(newSimPoint) ))
                                    {
                                        { Region oldRegion = World.Instance.FindRegionAtWorldMapLocation( PlayerCharacterInstanceSubData.WorldMapLocationSim.X, PlayerCharacterInstanceSubData.WorldMapLocationSim.Y );
                                            // The old region is looked up from the sim location
                                            // before that location is updated. The ocean message
                                            // appears only when both regions exist, their types
                                            // differ and the new one is Ocean.
                                            if ( oldRegion != null && newRegion != null && oldRegion.TypeData.Type != newRegion.TypeData.Type )
                                            {
                                                if ( newRegion.TypeData.Type == RegionType.Ocean )
                                                {
                                                    PopUpOptOutDoNotWorryMessageIfLocalPlayer( OptOutType.PlayerJustEnteredOceanRegionOnWorldMap );
                                                }
                                            }
                                        }

                                        PlayerCharacterInstanceSubData.WorldMapLocationDrawNonSim = newDraw;
                                        // The sim location, its announcement and the distance
                                        // recalculation only change when the rounded point
                                        // changes, which is once per whole map unit and not every
                                        // frame.
                                        if ( newSimPoint != PlayerCharacterInstanceSubData.WorldMapLocationSim )
                                        {
                                            UpdateEntityWorldMapLocation( newSimPoint, false );
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // movementRate scales the animation speed and the return-to-upright tilt. It
                    // is 1 on the world map or when the type ignores speed. Otherwise it is
                    // |CurrentMovementRateX| divided by the maximum, so moving at 3 with a maximum
                    // of 6 animates at half speed, and standing still gives 0, which holds the
                    // frame.
                    float movementRate = 1;
                    if ( !TypeData.ActorSubData.AnimationsIgnoreSpeedPercent && TypeData.ActorSubData.MaximumMovementRate > 0 )
                    {
                        if ( !IsFromWorldMap )
                        {
                            movementRate = Mathf.Abs( ActorInstanceSubData.CurrentMovementRateX ) / TypeData.ActorSubData.MaximumMovementRate;
                        }
                    }
                    // The world map shows actors with no slope tilt and no squash.
                    if ( IsFromWorldMap )
                    {
                        ActorInstanceSubData.CurrentRotationFromStandingOnAngle = 0;
                        ActorInstanceSubData.AmountToOffsetImagesAndShrinkHeightY = 0;
                    }
                    else
                    {
                        // Both slope effects apply only to actors that cannot fly and are not
                        // immobile, and tilt also needs a nonzero angle. The ground side is only
                        // calculated when one of the two effects is needed.
                        bool shouldRotateToDisplayAngle = !GetEffectiveCanFly(false) && TypeData.ActorSubData.AngleToRotateWhenOnAngledSurface != 0 && !TypeData.CollisionProfile.IsImmobileObjectForCollisions;
                        bool shouldApplyDefaultTopLayerAnimationOffset = !GetEffectiveCanFly(false) && !TypeData.CollisionProfile.IsImmobileObjectForCollisions;
                        DisplaySideType sideStoodOn = DisplaySideType.None;
                        if (shouldRotateToDisplayAngle || shouldApplyDefaultTopLayerAnimationOffset)
                        {
                            //save the performance, only do this when we need it
                            sideStoodOn = CalculateAngleBeingStoodOn();
                        }
                        bool angledToUse = false;

                        if (shouldRotateToDisplayAngle)
                        {
                            float targetAngle = 0;
                            // With a negative angle, NW and NE are swapped so that the tilt
                            // mirrors. The cases below then use the swapped side.
                            if (TypeData.ActorSubData.AngleToRotateWhenOnAngledSurface < 0)
                            {
                                //flipping the set to handle characters who are negative, so that our grid paths get flipped
                                switch (sideStoodOn)
                                {
                                    case DisplaySideType.NWAngled:
                                        sideStoodOn = DisplaySideType.NEAngled;
                                        break;
                                    case DisplaySideType.NEAngled:
                                        sideStoodOn = DisplaySideType.NWAngled;
                                        break;
                                    default:
                                        break;
                                }
                            }

                            switch (sideStoodOn)
                            {
                                // On an NW slope the target is 360 minus the angle, or 360 plus a
                                // negative angle. Example: angle 20 gives 340. A current value
                                // below the target, such as 0, jumps to 360 (the same orientation)
                                // and then falls at 200 per second to 340, taking 0.1 s. This
                                // happens only while moving, and for negative angles only when
                                // facing West; otherwise the current tilt is held.
                                case DisplaySideType.NWAngled:
                                    {
                                        angledToUse = true;
                                        if (TypeData.ActorSubData.AngleToRotateWhenOnAngledSurface > 0 || ActorInstanceSubData.Facing == ActorFacingDirection.West)
                                        {
                                            if (ActorInstanceSubData.IsMoving)
                                            {
                                                if (TypeData.ActorSubData.AngleToRotateWhenOnAngledSurface > 0)
                                                {
                                                    targetAngle = 360 - TypeData.ActorSubData.AngleToRotateWhenOnAngledSurface;
                                                }
                                                else
                                                {
                                                    //can't use so many 360's when we're going in the negative direction
                                                    targetAngle = 360 + TypeData.ActorSubData.AngleToRotateWhenOnAngledSurface;
                                                }
                                                if (ActorInstanceSubData.CurrentRotationFromStandingOnAngle < targetAngle )
                                                {
                                                    //in this case, we WANT to invert through, since 359 - 5 is just as simple as doing things the reverse way
                                                    ActorInstanceSubData.CurrentRotationFromStandingOnAngle = 360;
                                                }
                                                if (ActorInstanceSubData.CurrentRotationFromStandingOnAngle > targetAngle)
                                                {
                                                    ActorInstanceSubData.CurrentRotationFromStandingOnAngle -= 200 * Game.Instance.GameDeltaTime;
                                                    if (ActorInstanceSubData.CurrentRotationFromStandingOnAngle < targetAngle)
                                                    {
                                                        ActorInstanceSubData.CurrentRotationFromStandingOnAngle = targetAngle;
                                                    }
                                                }
                                            }
                                        }
                                        break;
                                    }
                                // On an NE slope the target is the size of the angle. A current
                                // value above it, such as 340, is set to 0 and then rises at 200
                                // per second. Example: angle 20 goes from 0 to 20 in 0.1 s. As
                                // with NW, this only happens while moving, and for negative angles
                                // only when facing East.
                                case DisplaySideType.NEAngled:
                                    {
                                        angledToUse = true;
                                        if (TypeData.ActorSubData.AngleToRotateWhenOnAngledSurface > 0 || ActorInstanceSubData.Facing == ActorFacingDirection.East)
                                        {
                                            if (ActorInstanceSubData.IsMoving)
                                            {
                                                if (TypeData.ActorSubData.AngleToRotateWhenOnAngledSurface > 0)
                                                {
                                                    targetAngle = TypeData.ActorSubData.AngleToRotateWhenOnAngledSurface;
                                                }
                                                else
                                                {
                                                    //can't use so many 360's when we're going in the negative direction
                                                    targetAngle = -TypeData.ActorSubData.AngleToRotateWhenOnAngledSurface;
                                                }

                                                if (ActorInstanceSubData.CurrentRotationFromStandingOnAngle > targetAngle)
                                                {
                                                    ActorInstanceSubData.CurrentRotationFromStandingOnAngle = 0;
                                                }
                                                if (ActorInstanceSubData.CurrentRotationFromStandingOnAngle < targetAngle)
                                                {
                                                    ActorInstanceSubData.CurrentRotationFromStandingOnAngle += 200 * Game.Instance.GameDeltaTime;
                                                    if (ActorInstanceSubData.CurrentRotationFromStandingOnAngle > targetAngle)
                                                    {
                                                        ActorInstanceSubData.CurrentRotationFromStandingOnAngle = targetAngle;
                                                    }
                                                }
                                            }
                                        }
                                        break;
                                    }
                            }
                        }
                        // Off a slope, the tilt returns to 0 by the nearer side. Values above 180
                        // rise toward 360 and wrap to 0, and lower values fall to 0, at 100 times
                        // movementRate degrees per second. Example: 340 at rate 1 takes 0.2 s. An
                        // actor that is not moving snaps straight to 0. When angledToUse is true
                        // the tilt is held even if it was not updated.
                        if (!angledToUse && ActorInstanceSubData.CurrentRotationFromStandingOnAngle != 0)
                        {
                            //i'd really like there to be a nice simple closest-curve lerp here but whatever
                            if (ActorInstanceSubData.IsMoving)
                            {
                                //pick a direction and goose 'er
                                if (ActorInstanceSubData.CurrentRotationFromStandingOnAngle > 180)
                                {
                                    ActorInstanceSubData.CurrentRotationFromStandingOnAngle += 100 * Game.Instance.GameDeltaTime * movementRate;
                                    if (ActorInstanceSubData.CurrentRotationFromStandingOnAngle >= 360)
                                    {
                                        ActorInstanceSubData.CurrentRotationFromStandingOnAngle = 0;
                                    }
                                }
                                else
                                {
                                    ActorInstanceSubData.CurrentRotationFromStandingOnAngle -= 100 * Game.Instance.GameDeltaTime * movementRate;
                                    if (ActorInstanceSubData.CurrentRotationFromStandingOnAngle <= 0)
                                    {
                                        ActorInstanceSubData.CurrentRotationFromStandingOnAngle = 0;
                                    }
                                }
                            }
                            else
                            {
                                //if we're not going anywhere, go back to zero
                                ActorInstanceSubData.CurrentRotationFromStandingOnAngle = 0;
                            }
                        }
                        // On either angled side, the squash target is 30 and the value rises at
                        // 200 per second, taking 0.15 s from 0. Anywhere else it falls at the same
                        // rate back to 0. Both directions clamp at the target.
                        if (shouldApplyDefaultTopLayerAnimationOffset)
                        {
                            float targetAmountToShrink = 0;
                            bool applyRegardlessOfMovement = false;
                            switch (sideStoodOn)
                            {
                                case DisplaySideType.NWAngled:
                                case DisplaySideType.NEAngled:
                                    targetAmountToShrink = 30;
                                    applyRegardlessOfMovement = true;
                                    break;
                                default:
                                    break;
                            }
                            if (applyRegardlessOfMovement)
                            {
                                if (ActorInstanceSubData.AmountToOffsetImagesAndShrinkHeightY < targetAmountToShrink)
                                {
                                    ActorInstanceSubData.AmountToOffsetImagesAndShrinkHeightY += 200 * Game.Instance.GameDeltaTime;
                                    if (ActorInstanceSubData.AmountToOffsetImagesAndShrinkHeightY > targetAmountToShrink)
                                    {
                                        ActorInstanceSubData.AmountToOffsetImagesAndShrinkHeightY = targetAmountToShrink;
                                    }
                                }
                            }
                            else
                            {
                                if (ActorInstanceSubData.AmountToOffsetImagesAndShrinkHeightY > targetAmountToShrink)
                                {
                                    ActorInstanceSubData.AmountToOffsetImagesAndShrinkHeightY -= 200 * Game.Instance.GameDeltaTime;
                                    if (ActorInstanceSubData.AmountToOffsetImagesAndShrinkHeightY < targetAmountToShrink)
                                    {
                                        ActorInstanceSubData.AmountToOffsetImagesAndShrinkHeightY = targetAmountToShrink;
                                    }
                                }
                            }
                        }
                    }
                    // The animation counter is created on the first update from the type's image
                    // set. It uses the image set's speed, the range 0 to MaxFrame+1 and the
                    // up-and-down flag.
                    if (subData.AnimationCounter == null)
                    {
                        //The default animation speed for characters and such
                        subData.AnimationCounter = new Counter(TypeData.ActorSubData.ImageSet.AnimationSpeed, 0, TypeData.ActorSubData.ImageSet.MaxFrame+1, TypeData.ActorSubData.ImageSet.CountsUpAndDown);
                    }
                    // Frames advance unless the chunk is paused or, on the world map, the local
                    // player's map is paused locally. A missing local account, entity or player
                    // data counts as not paused.
                    if ((CurrentChunk == null || !CurrentChunk.IsChunkSimulationPaused)
                        && ( !IsFromWorldMap || Game.Instance.LocalPlayerAccount == null || Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity == null || Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData == null || !Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData.IsWorlMapLocallyPausedNonSim ) )
                    {
                        int oldIndex = subData.CurrentAnimationIndex;
                        // oldIndex is kept so that step sounds fire only on the frame where the
                        // index actually changes.
                        subData.CurrentAnimationIndex = subData.AnimationCounter.Update(movementRate);
                        //Note that we aren't playing sounds anyway in the menu, so there's no need to restrict this check
                        if (PlayerCharacterInstanceSubData != null && !IsFromWorldMap && Game.Instance.LocalPlayerAccount != null && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity == this && CurrentChunk != null && !GetEffectiveCanFly(false))
                        {
                            //if we're on the local player, and we're at ground level this frame
                            string groundType = "Ground";
                            if (CurrentChunk.Region != null)
                                groundType = CurrentChunk.Region.TypeData.GroundSoundType;
                            if (CurrentChunk.Metadata != null && CurrentChunk.Metadata.DungeonNode.Dungeon.IsInterior)
                            {
                                //if we're in an interior revert to wood
                                groundType = "Wood";
                            }
                            if (CurrentChunk.Metadata != null)
                            {
                                switch (CurrentChunk.Metadata.DungeonNode.NodeType)
                                {
                                    case DungeonNodeType.InteriorWarpGate:
                                        groundType = "Snow";
                                        break;
                                    default:
                                        break;
                                }
                            }
                            if ( CalculateIsInWater() != WaterType.None )
                            {
                                groundType = "ShallowWater";
                            }

                            // A right step plays on frame 7 and a left step on frame 18. They need
                            // the Moving stance, no StormDash and a non-empty ground type. Because
                            // the frame index must have changed, a frame held over several updates
                            // plays its step only once.
                            if (oldIndex != subData.CurrentAnimationIndex && subData.Stance == ActorImageStance.Moving && !GetHasCondition(OngoingConditionType.StormDash) && groundType != "")//not the first frame you're in the air
                            {
                                if (subData.CurrentAnimationIndex == 7)
                                {
                                    //we're using the global override because we don't need 3D sound for the local play, and because we're already in doSim
                                    Game.Instance.PlayInstantSound(groundType + "Step(R)", SoundType.GeneralSound, false);
                                }
                                else if (subData.CurrentAnimationIndex == 18)
                                {
                                    Game.Instance.PlayInstantSound(groundType + "Step(L)", SoundType.GeneralSound, false);
                                }
                            }
                            // A landing sound plays on a change from Jump or Fall to Standing or
                            // Moving, and on a change from Moving to Standing.
                            if (subData.PriorStance != subData.Stance && groundType != "")//and when you land, assuming you're on the ground after
                            {
                                switch (subData.PriorStance)
                                {
                                    case ActorImageStance.Jump:
                                    case ActorImageStance.Fall:
                                        switch (subData.Stance)
                                        {
                                            case ActorImageStance.Standing:
                                            case ActorImageStance.Moving:
                                                Game.Instance.PlayInstantSound("LandOn" + groundType, SoundType.GeneralSound, false);
                                                break;
                                            default:
                                                break;
                                        }
                                        break;
                                    case ActorImageStance.Moving:
                                        switch (subData.Stance)
                                        {
                                            case ActorImageStance.Standing:
                                                Game.Instance.PlayInstantSound("LandOn" + groundType, SoundType.GeneralSound, false);
                                                break;
                                        }
                                        break;
                                    default:
                                        break;
                                }
                            }
                        }
                        // PriorStance is only updated here, inside the non-paused block. While
                        // paused, a stance change is held and then checked once updates resume.
                        subData.PriorStance = subData.Stance;
                    }
                    break;
                }
        }


        // For pieces whose spin follows an actor parent, the speed is scaled by the parent's speed
        // as a fraction of its maximum. The parent's speed is made positive when the parent cannot
        // flip its image. The result then keeps at least the type's minimum size, with 0 counted
        // as positive. Example: RotationSpeed 90 with the parent at 3 of 6 gives 45, which rises
        // to 60 if the minimum is 60. A negative result is held at -60 or below.
        if (TypeData.RotationSpeedBasedOffParentMovementSpeed)
        {
            if (ParentEntity != null && ParentEntity.TypeData.Category == GameEntityCategory.Actor)
            {
                float units = ParentEntity.ActorInstanceSubData.CurrentMovementRateX;
                if (!ParentEntity.TypeData.ActorSubData.CanFlipImageBasedOnFacing && units < 0)
                {
                    units = -units;
                }
                float facDivide = units / ParentEntity.TypeData.ActorSubData.MaximumMovementRate;
                rotationSpeedToUse *= facDivide;
                if (rotationSpeedToUse >= 0)
                {
                    if (rotationSpeedToUse <= TypeData.ExtraPieceMinimumRotationSpeed)
                    {
                        rotationSpeedToUse = TypeData.ExtraPieceMinimumRotationSpeed;//to keep it moving slowly if the parent is slow
                    }
                }
                else
                {
                    if (rotationSpeedToUse >= -TypeData.ExtraPieceMinimumRotationSpeed)
                    {
                        rotationSpeedToUse = -TypeData.ExtraPieceMinimumRotationSpeed;//to keep it moving slowly if the parent is slow
                    }
                }
            }
        }
        // A piece with no parent, or whose parent cannot fly, gets no rotation this frame, but the
        // bound checks below still run.
        if (TypeData.NoRotationIfParentCannotFly)
        {
            bool parentCanNotFly = false;
            if (ParentEntity == null)
            {
                parentCanNotFly = true;
            }
            else
            {
                if (!ParentEntity.GetEffectiveCanFly(false))
                {
                    parentCanNotFly = true;
                }
            }
            if (parentCanNotFly)
            {
                rotationSpeedToUse = 0;
            }
        }
        // In bounded mode, reaching either bound clamps the angle and reverses the stored
        // RotationSpeed, which makes a back-and-forth sway. Example: base 0, maximum 10 and speed
        // 20 swing from 0 to 10 in 0.5 s and then back again. Explosion-widened bounds last only
        // for this frame.
        AdditionalRotationDegrees += rotationSpeedToUse * Game.Instance.GameDeltaTime;
        //flip rotation direction if we've hit our bounds, or cap off to max
        if (!TypeData.RotateThroughMaxInsteadOfReversing)
        {
            if (AdditionalRotationDegrees < rotationDegreesMinToUse)
            {
                AdditionalRotationDegrees = rotationDegreesMinToUse;
                RotationSpeed = -RotationSpeed;
            }
            if (AdditionalRotationDegrees > rotationDegreesMaxToUse)
            {
                AdditionalRotationDegrees = rotationDegreesMaxToUse;
                RotationSpeed = -RotationSpeed;
            }
        }
        else
        {
            // In wrap mode, passing the maximum resets to 0 and dropping below 0 jumps to the
            // maximum, giving a continuous spin within 0 to max. The minimum bound is not used
            // here.
            if (AdditionalRotationDegrees < 0)
            {
                AdditionalRotationDegrees = rotationDegreesMaxToUse;
            }
            if (AdditionalRotationDegrees > rotationDegreesMaxToUse)
            {
                AdditionalRotationDegrees = 0;
            }
        }
	}

	/// <summary>
	/// Needs player data. It stores the new sim location, queues an
	/// AnnounceChangeInWorldMapPosition ability carrying the point, and then recalculates world
	/// distances. The distances read the location after SetWorldMapLocation has stored it.
	/// </summary>
	public void UpdateEntityWorldMapLocation( ZenmevelPoint newLocation, bool SnapToCenter )
	{
		ZenmevelPoint old = PlayerCharacterInstanceSubData.WorldMapLocationSim;
		PlayerCharacterInstanceSubData.SetWorldMapLocation( newLocation, SnapToCenter );
		QueuedAbilityUse message = QueuedAbilityUse.Create( PrimaryKeyID, Ability.Create( AbilityType.AnnounceChangeInWorldMapPosition ) );
		message.TargetPoint = newLocation;
		Game.Instance.QueueAbilityUse( message );
        World.Instance.CalculateDistancesFromLocalCharacter( PlayerCharacterInstanceSubData.WorldMapLocationSim.X, PlayerCharacterInstanceSubData.WorldMapLocationSim.Y, 1 );
	}
    /// <summary>
    /// Any of these tests hides the blip: the type hides it, the scale is not positive, the entity
    /// is absent under the most pessimistic rule, or it is an item lockout whose item the local
    /// player already has. Otherwise the blip is drawn.
    /// </summary>
    public bool CalculateShouldMinimapBlipBeDrawn()
    {
        if ( !TypeData.ShowMinimapBlip )
        {
            return false;
        }
        if ( CurrentScaleSim <= 0 )
        {
            return false;
        }
        if ( GetIsConsideredAbsentFromChunk( AbsenteeType.MostPessimisticForMinimap ) )
        {
            return false;
        }
        if ( TypeData.ActorSubData != null && TypeData.ActorSubData.DrawsImageAsBackgroundWhenItemHeld != null && TypeData.ActorSubData.DrawsImageAsBackgroundWhenItemNotHeld != null )
        {
            //don't display the sword/equipment lockouts
            if ( GetDoesLocalPlayerAlreadyHaveItemNonSim() )
            {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// FlashAmount is clamped to 0..1, and the crimson alpha is that value times 0.8, so it never
    /// goes above 0.8. Example: 0.5 gives alpha 0.4.
    /// </summary>
    private Color GetEntityFlashColor()
    {
        float amount = FlashAmount;
        if (amount < 0)
            amount = 0;
        else if (amount > 1)
            amount = 1;
        return ColorMath.FromAlphaAndColor(ColorMath.Crimson, amount * 0.8f);
    }
    /// <summary>
    /// Only actors with a monster scale above 0, or spell actors, in a TheDeep region are tinted
    /// black. Every other case returns white.
    /// </summary>
    private Color GetEntityDiffuseColor()
    {
        //spells and monsters are drawn dark in the deep
        if (TypeData.ActorSubData != null && (TypeData.ActorSubData.MonsterScale > 0 || TypeData.CollisionProfile.IsSpellActorForCollisions))
        {
            if (CurrentChunk != null && CurrentChunk.Region != null)
            {
                switch (CurrentChunk.Region.TypeData.Type)
                {
                    case RegionType.TheDeep:
                        return ColorMath.Black;
                    default:
                        break;
                }
            }
        }
        return ColorMath.White;
    }
    /// <summary>
    /// Only standard chunk spawners that are not immune can be suppressed. Other types always
    /// return false.
    /// </summary>
    public bool CalculateIsBeingSuppressed()
    {
        if (TypeData.ActorSubData.MonsterSpawnerType == MonsterSpawnerType.StandardForChunk && !TypeData.ActorSubData.IsMonsterSpawnerThatIsImmuneToSuppression)
        {
            return CalculateIsNearMonsterSpawnerSuppressor();
        }
        return false;
    }
    /// <summary>
    /// Checks every entity in the current chunk that has a suppression range above 0, using that
    /// range both as the distance limit and as the third argument of the fast approximate distance.
    /// It returns on the first match, and gives false with no chunk or no actor data.
    /// </summary>
    public bool CalculateIsNearMonsterSpawnerSuppressor()
    {
        if (TypeData.ActorSubData != null && CurrentChunk != null)
        {
            for (int i = 0; i < CurrentChunk.GameEntities.Count; i++ )
            {
                GameEntity suppressor = CurrentChunk.GameEntities[ i ];
                if (suppressor.TypeData.SuppressesMonsterSpawnersAtRange > 0)
                {
                    if (Mat.ApproxDistanceBetweenPointsFast(CurrentLocation, suppressor.CurrentLocation, suppressor.TypeData.SuppressesMonsterSpawnersAtRange) <= suppressor.TypeData.SuppressesMonsterSpawnersAtRange)
                    {
                        return true;//don't do the entire list if we found one
                    }
                }
            }
        }
        return false;
    }
    #endregion

    #region Getters
	/// <summary>
	/// The layer comes from the type's draw depth, except that seized static objects always use
	/// NearCentral. Underlay is checked before overlay, so if both flags are true the underlay
	/// layer wins. Central shares one layer for regular and overlay drawing, and an unlisted depth
	/// falls back to DeepBackground1.
	/// </summary>
	public DrawLayer GetDrawLayer( bool IsUnderlay, bool IsOverlay )
    {
        GameEntityDepth ged = TypeData.EntityDrawDepth;
        if ( StaticObjectInstanceSubData != null && StaticObjectInstanceSubData.HasBeenSeized )
        {
            ged = GameEntityDepth.NearCentral;
        }

        switch ( ged )
        {
            case GameEntityDepth.DeepBackground1:
                if ( IsUnderlay )
                    return DrawLayer.Entities_DeepBackground1_Underlay;
                if ( IsOverlay )
                    return DrawLayer.Entities_DeepBackground1_Overlay;
                return DrawLayer.Entities_DeepBackground1;
            case GameEntityDepth.DeepBackground2:
                if ( IsUnderlay )
                    return DrawLayer.Entities_DeepBackground2_Underlay;
                if ( IsOverlay )
                    return DrawLayer.Entities_DeepBackground2_Overlay;
                return DrawLayer.Entities_DeepBackground2;
            case GameEntityDepth.NearBackground1:
                if ( IsUnderlay )
                    return DrawLayer.Entities_NearBackground1_Underlay;
                if ( IsOverlay )
                    return DrawLayer.Entities_NearBackground1_Overlay;
                return DrawLayer.Entities_NearBackground1;
            case GameEntityDepth.NearBackground2:
                if ( IsUnderlay )
                    return DrawLayer.Entities_NearBackground2_Underlay;
                if ( IsOverlay )
                    return DrawLayer.Entities_NearBackground2_Overlay;
                return DrawLayer.Entities_NearBackground2;
            case GameEntityDepth.NearBackground3:
                if ( IsUnderlay )
                    return DrawLayer.Entities_NearBackground3_Underlay;
                if ( IsOverlay )
                    return DrawLayer.Entities_NearBackground3_Overlay;
                return DrawLayer.Entities_NearBackground3;
            case GameEntityDepth.RearCentral:
                if ( IsUnderlay )
                    return DrawLayer.Entities_RearCentral_Underlay;
                if ( IsOverlay )
                    return DrawLayer.Entities_RearCentral_Overlay;
                return DrawLayer.Entities_RearCentral;
            case GameEntityDepth.Central:
                if ( IsUnderlay )
                    return DrawLayer.Entities_Central_Underlay;
                //note: regular alpha is the same for the overlay one for now
                if ( IsOverlay )
                    return DrawLayer.Entities_Central_RegularAndOverlay;
                return DrawLayer.Entities_Central_RegularAndOverlay;
            case GameEntityDepth.NearCentral:
                if ( IsUnderlay )
                    return DrawLayer.Entities_NearCentral_Underlay;
                if ( IsOverlay )
                    return DrawLayer.Entities_NearCentral_Overlay;
                return DrawLayer.Entities_NearCentral;
            case GameEntityDepth.Foreground:
                if ( IsUnderlay )
                    return DrawLayer.Entities_Foreground_Underlay;
                if ( IsOverlay )
                    return DrawLayer.Entities_Foreground_Overlay;
                return DrawLayer.Entities_Foreground;
            default:
                return DrawLayer.Entities_DeepBackground1;
        }
	}

	/// <summary>
	/// Checks run in order, and the first that fails hides the entity. Outside a normal chunk, only
	/// mission doors and mission-dependent objects are hidden. Inside one there are mission,
	/// spawner and multiplayer ownership checks. Last, the intermediate account-creation type is
	/// always hidden.
	/// </summary>
	public bool GetShouldRender()
    {
        if ( TypeData.DoNotRenderOrInteractAtAll )
        {
            return false;
        }

        if ( CurrentChunk == null || CurrentChunk == Game.Instance.MenuBackgroundChunk )
        {
            if ( TypeData.Category == GameEntityCategory.StaticObject && ( TypeData.StaticObjectSubData.IsDoorToMissionArea || TypeData.StaticObjectSubData.DoesNotRenderAtAllIfNoAvailableMissionInRegion ) )
            {
                return false;
            }
        }
        else
        {
            if ( TypeData.Category == GameEntityCategory.StaticObject )
            {
                if ( TypeData.StaticObjectSubData.IsDoorToMissionArea && !TypeData.StaticObjectSubData.IsDoorToSecretMissionArea && CurrentChunk.Region.GetAvailableNonSecretMission() == null )
                {
                    return false;
                }
                if ( TypeData.StaticObjectSubData.IsOneShotSecretMissionEntrance && CurrentChunk.GetSecretMissionOrNull() == null )
                {
                    return false;
                }
                if ( TypeData.StaticObjectSubData.DoesNotRenderAtAllIfNoAvailableMissionInRegion && GetMissionTypeDataIAmIn() == null )
                {
                    return false;
                }
            }
            if ( TypeData.Category == GameEntityCategory.Actor && TypeData.ActorSubData.MonsterSpawnerType == MonsterSpawnerType.StandardForChunk && !CurrentChunk.GetShouldHaveStandardMonsterSpawners( true ) )
            {
                return false;
            }
            if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerClient )
            {
                if ( TypeData.CollisionProfile.IsImmuneToMonstersForCollisions )
                {
                    // A stamp of 0 keeps the entity visible to everyone. Any other stamp must
                    // equal the local server slot + 1. Example: with slot 2, stamp 3 is shown and
                    // stamp 4 is hidden.
                    int stamp = World.Instance.GetStampFromGameEntityID( PrimaryKeyID );
                    if ( stamp != 0 && stamp != Game.Instance.LocalPlayerAccount.SlotOnServer + 1 )
                    {
                        //only render it for the local player
                        return false;
                    }
                }
            }
        }

        if ( TypeData.Type == GameEntityType.PlayerJustCreatedAccountIntermediateState )
        {
            return false;
        }
        return true;
    }
	#endregion
	
}
