/*
 * Advances one chunk of the world per tick and keeps its tiles in shape. ProcessSimStep runs the
 * simulation side: monster spawn budgeting, player-driven halting, entity sim steps and delayed
 * removal, environmental threat shots, dungeon lava and mission checks. Work that must happen
 * later is queued through QueueAbilityUse, which tags it with this chunk and region before passing
 * it to the game-wide queue. UpdateNonSim runs the visual side each frame and drops effects and
 * floating texts once they report they are done. The remaining methods do one-off tile passes
 * (water fill, background cleanup, point-of-interest distances, seeded finalization), per-chunk
 * network fan-out, and clearing of the static scratch lists shared by all chunks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class Chunk {
    //runs one simulation step for everything in the chunk
    public void ProcessSimStep() {
    	// Every public entry point here starts with this check, so a chunk marked for unloading is
    	// reported if anything still drives it.
    	if ( this.ShouldBeDumpedFromMemory ) ZenmevelDebugging.ProcessAssertionFailure( "ProcessSimStep: this's ShouldBeDumpedFromMemory flag is set!" );
        if (this.GetShouldSeedEnemiesInChunk()) {
            // When spawners are not wanted or the chunk is paused, control drops to the cull
            // branch below instead.
            if ( this.GetShouldHaveStandardMonsterSpawners(true) && !IsChunkSimulationPaused ) {
                //do up to one every second
                if ( LastRecordedNumberOfFullSecondsElapsedSinceFirstStarted < World.Instance.WorldSecondForDateTimePurposes ) {
                    // The history works as a sliding window. After 30 samples, each new second
                    // queues a spawn ability and then drops the oldest entry, leaving 29. Trace:
                    // seconds 1 to 30 fill it, second 30 queues with second 1's budget, second 31
                    // queues with second 2's, so the magnitude always lags the newest sample by 29
                    // seconds.
                    this.PopulationUsedBudgetHistory.Add( this.GetCurrentlyConsumedPopulationBudget() );
                    if ( this.PopulationUsedBudgetHistory.Count >= 30 ) {
                        //our goal is to figure out, generally, how far behind we are, via the budget.
                        QueuedAbilityUse setupAbility =  QueuedAbilityUse.Create(-1, Ability.Create( AbilityType.DoChunkMonsterSpawning ));
                        setupAbility.Magnitude = PopulationUsedBudgetHistory[0];
                        this.QueueAbilityUse( setupAbility );
                        this.PopulationUsedBudgetHistory.RemoveAt(0);
                    }
                }
            } else {
                //once 250 seconds have passed since the last record, cull the monsters in here
                if ( World.Instance.WorldSecondForDateTimePurposes - LastRecordedNumberOfFullSecondsElapsedSinceFirstStarted >= 250 ) {
                    QueuedAbilityUse setupAbility =  QueuedAbilityUse.Create(-1, Ability.Create( AbilityType.DoChunkMonsterSpawning ));
                    setupAbility.Magnitude = -1; //no cap; just cull them all
                    this.QueueAbilityUse( setupAbility );
                }
            }
            // Stamped on both branches so the once-per-second sampling and the 250-second gap both
            // measure from this step.
            LastRecordedNumberOfFullSecondsElapsedSinceFirstStarted = World.Instance.WorldSecondForDateTimePurposes;
        }
    	GameEntity entity;
        // While paused, none of the entity, threat, lava or region work below runs. Only pending
        // direct-control input is discarded.
        if ( IsChunkSimulationPaused ) {
            // A dedicated server has no local keyboard state to clear.
            if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerServer ) {
                //clear any direct controller keys that are waiting
                for ( int i = 0; i < Game.Instance.DirectControlKeyBindsWaitingForHandlingSinceInitialKeyPress.Length; i++ )
                    Game.Instance.DirectControlKeyBindsWaitingForHandlingSinceInitialKeyPress[i] = InputSource.None;
            }
        } else {
	        this.HasRunSimStepSinceLastSave = true;
            // A zero load second marks a chunk whose load was deferred. Its load time is restamped
            // here on the first unpaused step, so the 10-second grace below starts now.
            if ( this.WorldGameSecondAtLoad == 0 ) //if it was deferred loaded, then we need to reset this
                this.WorldGameSecondAtLoad = World.Instance.WorldSecondActuallyPlayed;

            this.HasRunFirstCycleSinceLoading = true;
            this.HadNPCBeingRescuedLastSimStep = this.HadNPCBeingRescuedThisSimStep;

            // Illumination counts down in game seconds and is clamped at zero. The darkness alpha
            // is 1 minus remaining/3, so 3 seconds left gives 0 (no darkness), 1.5 gives 0.5, and
            // 0 gives full darkness again.
            if ( this.RemainingChunkWideIlluminationSeconds > 0 ) {
                RemainingChunkWideIlluminationSeconds -= Game.Instance.GameDeltaTime;
                if ( RemainingChunkWideIlluminationSeconds < 0 ) RemainingChunkWideIlluminationSeconds = 0;
                DarknessAlphaMultiplier = 1f-(RemainingChunkWideIlluminationSeconds / 3f);
                DarknessDiffuseColor = ColorMath.FromAlphaAndColor( ColorMath.White, DarknessAlphaMultiplier );
            } else {
                DarknessAlphaMultiplier = 1f;
                DarknessDiffuseColor = ColorMath.White;
            }

            // The halt starts as true only once more than 10 played seconds have passed since
            // load. The loop below clears it if any living, present player character is found. So
            // within the first 10 seconds non-players are never halted.
            this.IsChunkSimulationHaltedForNonPlayersDueToNoLivingPlayers = World.Instance.WorldSecondActuallyPlayed - WorldGameSecondAtLoad > 10;
            // First pass over actors only: it works out the halt flag and gives every actor its AI
            // orders and visit time, halted or not, before any entity takes its sim step.
            for ( int i = 0; i < this.GameEntities.Count; i++ ) {
                entity = this.GameEntities[i];
                if ( entity.TypeData.Category != GameEntityCategory.Actor ) continue;
                if ( entity.PlayerCharacterInstanceSubData != null && !entity.GetIsConsideredAbsentFromChunk( AbsenteeType.FullSimulationChecking ) &&
                     entity.CurrentStamina > 0 && entity.TypeData.Type != GameEntityType.PlayerBonesGamePaused )
                    this.IsChunkSimulationHaltedForNonPlayersDueToNoLivingPlayers = false;
                entity.CheckForAIOrders();
                entity.SetChunkLastVisitedTime( this );
            }

            // Local direct controls are applied after AI orders and before entity sim steps, so
            // player input counts in this same step. A server has no local player account to
            // process.
            if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerServer ) {
                Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.ProcessChangesFromDirectControlsForLocalPlayer();
            }

            // Second pass: every entity, not only actors, gets death bookkeeping, removal
            // scheduling and its own sim step.
            bool shouldBeRemoved;
            for (int i = 0; i < this.GameEntities.Count; i++) {
                entity = this.GameEntities[i];
                // Under the halt, non-player entities are frozen entirely, and that includes their
                // death timers.
                if ( this.IsChunkSimulationHaltedForNonPlayersDueToNoLivingPlayers && entity.PlayerCharacterInstanceSubData == null ) continue;
                // A negative value means the death timer has not started. Once it is zero or more,
                // it gains game time each step and drives the 30-second removal below.
                if ( entity.SecondsSinceDeathByProcessedByServer >= 0 ) entity.SecondsSinceDeathByProcessedByServer += Game.Instance.GameDeltaTime;
                // Death consequences are queued at most once per death. The step must not be a
                // client, and the entity must be flagged for removal, not heading to the world
                // map, with its death timer unstarted. If either consequence ability is already
                // pending for it, the later steps skip it, so queuing is not repeated every step.
                if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerClient &&
                     ( entity.DoNotSetDirectly_ToBeRemovedNow || entity.ToBeRemovedAfterShrinks ) &&
                     ( entity.CurrentRemovalData == null || !entity.CurrentRemovalData.ShouldGoToWorldMap ) && //we don't want any of that when going to the world map, be sure to escape
                     entity.SecondsSinceDeathByProcessedByServer < 0 &&
                     !Game.Instance.GetAreThereAnyPendingAbilityUsesForEntity( entity, AbilityType.ProcessDeathInChunkConsequences, AbilityType.Macrogame_ProcessPreDeathConsequences ) ) {
                    // Pre-death consequences go to the game-wide queue, targeted at this region,
                    // only for entities tied to a player account or an NPC descriptor. Everything
                    // else gets only the in-chunk consequences.
                    if ( entity.GetAssociatedPlayerAccount() != null || //always do it for players
                         World.Instance.FindDescriptorForNPC( entity.PrimaryKeyID ) != null ) { //always do it for NPCs to be safe
                        QueuedAbilityUse preDeathAbility =  QueuedAbilityUse.Create(entity.PrimaryKeyID, Ability.Create( AbilityType.Macrogame_ProcessPreDeathConsequences  ));
                        preDeathAbility.TargetRegionID = this.RegionPrimaryKeyID;
                        Game.Instance.QueueAbilityUse( preDeathAbility );
                    }

                    // This is queued on the entity's own current chunk, which carries that chunk's
                    // ID as execution context.
                    entity.CurrentChunk.QueueAbilityUse( QueuedAbilityUse.Create(entity.PrimaryKeyID, Ability.Create( AbilityType.ProcessDeathInChunkConsequences  )) );
                }
                // A flagged entity is skipped from simulation and put on the removal list once its
                // death timer reaches 30 seconds or it is only moving to the world map. Until then
                // it keeps simulating. Contains keeps the list free of duplicates across steps.
                if ( entity.DoNotSetDirectly_ToBeRemovedNow ) {
                    shouldBeRemoved = entity.GetIsOnlyMovingToWorldMapCalculated();
                    if ( entity.SecondsSinceDeathByProcessedByServer >= 30f || shouldBeRemoved ) {
                        //it's just going to be removed either way, skip processing it!
                        if ( !GameEntitiesToRemove.Contains( entity ) )
                            GameEntitiesToRemove.Add( entity );
                        continue;
                    }
                }
                entity.ProcessSimStep();

                //update the point that was entered the chunk record
                if ( entity.ActorInstanceSubData != null )
                    entity.ActorInstanceSubData.FirstSimmedPointThisSession = entity.CurrentLocation;
            }

            // This is the shared removal list itself, not a copy, so entries are removed from it
            // in place. Entries that are not due yet (under 30 seconds and not world-map bound)
            // stay for a later step.
            var toRemove = GameEntitiesToRemove;
            for ( int i = 0; i < toRemove.Count; i++ ) {
                entity = toRemove[i];
                // Due entries split two ways. Ordinary ones leave the chunk, the ID lookup and
                // existence. World-map travellers have their removal flags, fade flags and scale
                // reset and their chunk set to null instead.
                shouldBeRemoved = entity.GetIsOnlyMovingToWorldMapCalculated();
                if ( entity.SecondsSinceDeathByProcessedByServer < 30f && !shouldBeRemoved )
                    continue;
                
                entity.PerformPreRemovalFromChunkLogic();
                if ( !shouldBeRemoved ) {
                    this.GameEntities.Remove( entity );

                    if ( GameEntitiesByID.ContainsKey( entity.PrimaryKeyID ) ) 
                        GameEntitiesByID.Remove( entity.PrimaryKeyID );

                    entity.PerformPreRemovalFromExistenceLogic();
                } else {
                    //put it back, basically
                    entity.DoNotSetDirectly_ToBeRemovedNow = false;
                    entity.CurrentScaleSim = 1f;
                    entity.ToBeRemovedAfterShrinks = false;
                    entity.DoPreemptiveFadeoutDueToDetectedDeath = false;
                    entity.DoPreemptiveStopSimAndRenderDueToDetectedDeath = false;
                    entity.SetCurrentChunk(null, false, false);
                }
                // Clears the non-sim target if it points at the entity being dropped, so targeting
                // does not keep referring to it.
                if ( entity == Game.Instance.NonSim_DirectlyTargettedEntity )
                    Game.Instance.NonSim_DirectlyTargettedEntity = null;
                entity.CurrentRemovalData = null;
                // Stepping the index back after RemoveAt keeps the next entry from being skipped.
                toRemove.RemoveAt( i );
                i--;
            }


            // Environmental threats are skipped on multiplayer clients. Each threat alternates
            // between counting down its reload and waiting out a triggered profile's delay before
            // spawning shots.
            if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerClient ) {
                // workingEntities is a static scratch list shared by all chunks, so it is cleared
                // before and after each use here.
                workingEntities.Clear();
                for ( int i = 0; i < this.MacrogameEnvironmentalThreats.Count; i++ ) {
                    ChunkEnvironmentalThreatData threatData = this.MacrogameEnvironmentalThreats[i];
                    //if the threat only triggers while the mission's environmental shot counter is below a limit,
                    //then skip the rest of the loop once that counter has reached the limit
                    if ( threatData.Threat.TypeData.OnlyTriggersIfInMissionWithEnvironmentalShotsCounterBelow > 0 ) {
                        Mission mission = this.GetContainingMissionOrNull();
                        if ( mission == null || mission.NumberOfMissionRelatedEnvironmentalAttackProfileEntriesTriggered >= threatData.Threat.TypeData.OnlyTriggersIfInMissionWithEnvironmentalShotsCounterBelow )
                            continue;
                    }


                    // Reload keeps ticking even while a profile is pending. The new reload is
                    // added rather than assigned, so overshoot carries over: at -0.02 with a
                    // profile reload of 5, the next countdown starts at 4.98.
                    threatData.RemainingReloadSeconds -= Game.Instance.GameDeltaTime;
                    // A new trigger needs an expired reload and no profile in flight. A pending
                    // profile therefore delays the next trigger until its shots have spawned.
                    if ( threatData.RemainingReloadSeconds <= 0 && threatData.TriggeredProfile == null ) {
                        //we are set to trigger an environmental shot
                        EnvironmentalThreatAttackProfile newProfile = threatData.Threat.TypeData.AttackProfiles.PickRandomItemAndReplace( Configuration.PermanentRandom );
                        threatData.TriggeredProfile = newProfile;
                        threatData.RemainingSecondsUntilProfileSpawns = newProfile.NumberOfSecondsBetweenTriggerAndSpawn;
                        threatData.RemainingReloadSeconds += newProfile.NumberOfSecondsBetweenTriggerAndReloaded;

                        //run any on-trigger non-sim effects
                        if ( threatData.TriggeredProfile.OnTriggerNonSimEffectProfiles.Count > 0 ) {
                            QueuedAbilityUse setupAbility =  QueuedAbilityUse.Create(
                                    -1, Ability.Create( AbilityType.SpawnNonSimEffectsForEnvironmentalThreatAttackProfile  )
                                );
                            setupAbility.TargetMacrogameEnvironmentalThreatID = threatData.Threat.MacrogameEnvironmentalThreatID;
                            // The profile is passed as its index in the threat type's profile
                            // list, together with the threat ID, rather than as an object.
                            setupAbility.EnvironmentalThreatAttackProfileIndex = threatData.Threat.TypeData.AttackProfiles.GetIndexOfItem( newProfile );
                            this.QueueAbilityUse( setupAbility );
                        }
                    } else if ( threatData.TriggeredProfile != null ) {
                        //we have an environmental shot going, and it is reaching a delayed spawn point
                        threatData.RemainingSecondsUntilProfileSpawns -= Game.Instance.GameDeltaTime;
                        // Once the spawn delay expires, a horizontal origin is chosen, every entry
                        // of the profile is queued as a vertical shot there, and the profile is
                        // cleared so the reload can trigger again.
                        if ( threatData.RemainingSecondsUntilProfileSpawns <= 0 ) {
                            int originPointX;
                            // Player-team actors are the candidates here. One is picked at random,
                            // and its X is shifted by a random amount of up to 1200 in either
                            // direction.
                            if ( threatData.TriggeredProfile.SpawnsShotsNearPlayerXCoordinates ) {
                                //pick a random player to spawn things near, and get their X coord
                                workingEntities.Clear();
                                for ( int k = 0; k < this.GameEntities.Count; k++ ) {
                                    entity = this.GameEntities[k];
                                    if ( entity.TypeData.Category != GameEntityCategory.Actor ) continue;
                                    if ( entity.TypeData.CollisionProfile.AttackStance != AttackStance.IAmOnThePlayerTeam ) continue;
                                    workingEntities.Add( entity );
                                }
                                // This continue skips the rest of the threat loop body, so the
                                // profile stays set with its countdown at or below zero. The spawn
                                // is retried on the next step once a player-team actor is present.
                                if ( workingEntities.Count <= 0 ) continue;
                                GameEntity randomPlayerCharacter = workingEntities[ Configuration.PermanentRandom.Next( 0, workingEntities.Count ) ];
                                originPointX = randomPlayerCharacter.CurrentLocation.X;
                                int randomInclusiveOffsetInTiles = Configuration.PermanentRandom.Next(0, 1200);
                                if ( Configuration.PermanentRandom.NextBool() ) randomInclusiveOffsetInTiles = -randomInclusiveOffsetInTiles;
                                originPointX += randomInclusiveOffsetInTiles;
                                workingEntities.Clear();
                            } else {
                                //spawn it anywhere in the middle part of the level
                                if ( CurrentWidthInTiles < 12 )
                                    originPointX = this.CurrentWidthInPixels >> 1;
                                else
                                	originPointX = Configuration.PermanentRandom.Next( 6, this.CurrentWidthInTiles-6 ) << 6;
                            }
                            //queue each entry of the profile
                            for ( int k = 0; k < threatData.TriggeredProfile.Entries.Count; k++ ) {
                            	EnvironmentalThreatAttackProfileEntry entry = threatData.TriggeredProfile.Entries[k];
                                QueuedAbilityUse setupAbility =  QueuedAbilityUse.Create(
                                        -1, Ability.Create( entry.AbilityType )
                                    );
                                // Each shot runs straight down from Y 300 to the last pixel row at
                                // the chosen X, with the threat type's base magnitude.
                                setupAbility.OriginPoint.Y = 300;
                                setupAbility.OriginPoint.X = originPointX;
                                setupAbility.TargetPoint.X = setupAbility.OriginPoint.X;
                                setupAbility.TargetPoint.Y = this.CurrentHeightInPixels - 1;
                                setupAbility.FloatMagnitude = threatData.Threat.TypeData.BaseShotMagnitude;
                                this.QueueAbilityUse( setupAbility );
                                // The roll is compared against the chance out of 100, so a chance
                                // of 25 passes on draws 0 to 24. The optional single monster is
                                // placed 100 to the right of and 300 below the shot origin.
                                if ( threatData.Threat.TypeData.ChanceOutOf100OfSpawningMonsterAtShotSpawnPoint > 0 &&
                                     Configuration.PermanentRandom.Next(0, 100) < threatData.Threat.TypeData.ChanceOutOf100OfSpawningMonsterAtShotSpawnPoint ) {
                                    //also do a random monster spawn, offset from the shot's origin
                                    QueuedAbilityUse monsterAbility =  QueuedAbilityUse.Create(
                                            -1, Ability.Create( AbilityType.SpawnMonstersAtPoint )
                                        );
                                    monsterAbility.Magnitude = 1;
                                    monsterAbility.TargetPoint = setupAbility.OriginPoint;
                                    monsterAbility.TargetPoint.Y += 300;
                                    monsterAbility.TargetPoint.X += 100;
                                    this.QueueAbilityUse( monsterAbility );
                                }
                            }
                            threatData.TriggeredProfile = null;
                        }
                    }
                }
            }


            // Only chunks with metadata do the dungeon work. The node type is checked, the parent
            // mission's completion is checked every step, and rising lava is advanced.
            if ( this.Metadata != null ) {
                Metadata.DungeonNode.CheckIfCurrentDungeonNodeTypeNeedsToChange( this.Region, this );

                // Lava rises at the world's rate only while the mission exists, the chunk has a
                // rising-lava layer and the rate is positive. In every other case a positive
                // height falls at that same rate and is clamped at zero. For example, with rate 2
                // and delta 0.5, height 10 becomes 9.
                bool doNotTickDownLava = false;
                Mission matchingMission = this.Region.SuperRegion.Continent.GetMissionByID( this.Metadata.DungeonNode.Dungeon.ParentMissionID );
                if ( matchingMission != null ) {
                    //keep checking until we find out that the mission is complete
                    matchingMission.CheckForMissionCompletion( this );
                    if ( RisingLavaTileLayerTypeData != null ) {
                        float riseRate = World.Instance.GetRateOfLavaRise();
                        if ( riseRate > 0 ) {
                            doNotTickDownLava = true;
                            this.RisingLavaHeight += (Game.Instance.GameDeltaTime * riseRate);
                        }
                    }
                }


                if ( !doNotTickDownLava && RisingLavaHeight > 0 ) {
                    //go back down
                    float riseRate = World.Instance.GetRateOfLavaRise();
                    RisingLavaHeight -= (Game.Instance.GameDeltaTime * riseRate);
                    if ( RisingLavaHeight < 0 ) RisingLavaHeight = 0;
                }
            }

            // When the region's interior data reports that it cleared dungeons not belonging to
            // the active mission, the region is flagged for saving so the change reaches disk.
            if ( this.Region != null ) {
                RegionInteriorData data = this.Region.GetInteriorData();
                if ( data != null )
                    if ( data.ClearAnyDungeonsNotFromActiveMission( this.Region ) )
                        this.Region.MarkAsNeedingToBeSavedToDisk();
            }
        }
    }

    /// <summary>
    /// Shorthand for the normal case, where the ability is not being used to resolve a stuck
    /// entity.
    /// </summary>
    public void QueueAbilityUse( QueuedAbilityUse QueuedAbilityUse ) {
        this.QueueAbilityUse( QueuedAbilityUse, false );
    }
    /// <summary>
    /// Tags the ability with this chunk and region as its execution context, then hands it to the
    /// game-wide queue.
    /// </summary>
    public void QueueAbilityUse( QueuedAbilityUse QueuedAbilityUse, bool IsToResolveBeingStuckInInvalidChunk ) {
    	if ( this.ShouldBeDumpedFromMemory ) ZenmevelDebugging.ProcessAssertionFailure( "Chunk.QueueAbilityUse: this's ShouldBeDumpedFromMemory flag is set!" );
        // Abilities that all clients must process, or that go to every player in the region, are
        // reported and get -1 for both context IDs instead of this chunk's. They are still queued.
        if ( QueuedAbilityUse.Ability.GetEffectiveTypeData().MustBeProcessedByAllClients ) {
            ZenmevelDebugging.ProcessAssertionFailure( "Chunk.QueueAbilityUse: ability type " + QueuedAbilityUse.Ability.TypeData.RawType + " is MustBeProcessedByAllClients, not applying chunk context" );
            QueuedAbilityUse.ExecutionContextChunkID = -1;
            QueuedAbilityUse.ExecutionContextRegionID = -1;
        } else if ( QueuedAbilityUse.Ability.GetEffectiveTypeData().ShouldBeSentToAllPlayersInRegion ) {
            ZenmevelDebugging.ProcessAssertionFailure( "Chunk.QueueAbilityUse: ability type " + QueuedAbilityUse.Ability.TypeData.RawType + " is ShouldBeSentToAllPlayersInRegion, not applying chunk context" );
            QueuedAbilityUse.ExecutionContextChunkID = -1;
            QueuedAbilityUse.ExecutionContextRegionID = -1;
        } else {
            QueuedAbilityUse.ExecutionContextChunkID = this.ChunkPrimaryKeyID;
            QueuedAbilityUse.ExecutionContextRegionID = this.Region.RegionPrimaryKeyID;
        }
        // The stuck-resolution flag is passed through to the game queue unchanged.
        Game.Instance.QueueAbilityUse( QueuedAbilityUse, IsToResolveBeingStuckInInvalidChunk );
    }

    /// <summary>
    /// Per-frame visual update. While the simulation is paused, entities, effects and floating
    /// texts are frozen, but floating decorations, weather and the minimap still update.
    /// </summary>
    public void UpdateNonSim() {
    	if ( this.ShouldBeDumpedFromMemory ) ZenmevelDebugging.ProcessAssertionFailure( "UpdateNonSim: this's ShouldBeDumpedFromMemory flag is set!" );
        GameEntity entity;
        if (!IsChunkSimulationPaused) {
            // The gauge is rebuilt from zero only when unpaused, so a paused chunk keeps its last
            // count. Each entity present for the minimap adds 1 if it is static or an actor that
            // cannot move, plus 1 if its blip is drawn, so one entity can add up to 2.
            LastImmobileOrBlipObjectGaugeNonSim = 0;
            for (int i = 0; i < GameEntities.Count; i++) {
                entity = GameEntities[i];
                // Non-players frozen by the no-living-players halt get no visual update either,
                // which matches the sim step.
                if ( this.IsChunkSimulationHaltedForNonPlayersDueToNoLivingPlayers && entity.PlayerCharacterInstanceSubData == null ) continue;
                entity.UpdateNonSim( false );
                if ( !entity.GetIsConsideredAbsentFromChunk( AbsenteeType.MostPessimisticForMinimap ) ) {
                    if ( entity.TypeData.StaticObjectSubData != null ||
                             ( entity.TypeData.ActorSubData != null && entity.TypeData.ActorSubData.MaximumMovementRate <= 0 ) ) {
                        LastImmobileOrBlipObjectGaugeNonSim += 1;
                    }
                    if ( entity.CalculateShouldMinimapBlipBeDrawn() ) LastImmobileOrBlipObjectGaugeNonSim += 1;
                }
            }
        }
        int width = CurrentWidthInPixels;
        int height = CurrentHeightInPixels;

        int counter;
        counter = 0;
        // Decorations are never removed here. Both layers update every frame with the chunk's
        // pixel size.
        while ( counter < this.FloatingDecorationsBackground.Count ) {
            this.FloatingDecorationsBackground[counter].UpdateNonSim( width, height );
            counter++;
        }
        counter = 0;
        while ( counter < this.FloatingDecorationsForeground.Count ) {
            this.FloatingDecorationsForeground[counter].UpdateNonSim( width, height );
            counter++;
        }


        NonSimEffect effect;
        if (!IsChunkSimulationPaused) {
            counter = 0;
            // The four effect layers and the floating texts share one pattern. An update returning
            // false means the item is finished and it is removed. The counter is decremented and
            // then incremented, so the item that moved into that slot is not skipped.
            while ( counter < this.NonSimEffectsBetweenParallax1And2.Count ) {
                effect = this.NonSimEffectsBetweenParallax1And2[counter];
                if ( !effect.UpdateNonSim( width, height ) ) {
                    this.NonSimEffectsBetweenParallax1And2.RemoveAt( counter );
                    counter--;
                }
                counter++;
            }

            counter = 0;
            while ( counter < this.NonSimEffectsBackground.Count ) {
                effect = this.NonSimEffectsBackground[counter];
                if ( !effect.UpdateNonSim( width, height ) ) {
                    this.NonSimEffectsBackground.RemoveAt( counter );
                    counter--;
                }
                counter++;
            }

            counter = 0;
            while ( counter < this.NonSimEffectsPreCentral.Count ) {
                effect = this.NonSimEffectsPreCentral[counter];
                if ( !effect.UpdateNonSim( width, height ) ) {
                    this.NonSimEffectsPreCentral.RemoveAt( counter );
                    counter--;
                }
                counter++;
            }

            counter = 0;
            while ( counter < this.NonSimEffectsPreForeground.Count ) {
                effect = this.NonSimEffectsPreForeground[counter];
                if ( !effect.UpdateNonSim( width, height ) ) {
                    this.NonSimEffectsPreForeground.RemoveAt( counter );
                    counter--;
                }
                counter++;
            }

            NonSimFloatingText floatingText;
            counter = 0;
            while ( counter < NonSimFloatingTexts.Count ) {
                floatingText = NonSimFloatingTexts[counter];
                if ( !floatingText.UpdateNonSim() ) {
                    NonSimFloatingTexts.RemoveAt( counter );
                    counter--;
                }
                counter++;
            }
        }


        // Weather is updated only for the chunk holding the local player's controlled entity
        // (outside the game-start state) or for the menu background chunk, so it runs for at most
        // those chunks.
        if ( this.Region != null ) {
            if ( Game.Instance.RunStatus != RunStatus.GameStart && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk == this )
                this.Region.WeatherTypeData.UpdateNonSim( this );
            else if ( Game.Instance.MenuBackgroundChunk == this )
                this.Region.WeatherTypeData.UpdateNonSim( this );
        }

        // The minimap texture is rebuilt only when the point-of-interest flag asks for it.
        if ( IsMinimapPOIStatusUpdateNeededNonSim )
            this.UpdateMinimapBaseTextureWithCurrentPOIStatus();
    }

    #region Lifecycle
    //used when switching chunks to destroy any existing stuff
    public static void PerformPreChunkSwitchReinitialization() {
        // Chunk switching currently only needs the static scratch lists emptied, so no results
        // from a previous chunk leak into the next.
        Chunk.ClearAllWorkingLists();
    }
    
    /// <summary>
    /// These lists are static and shared by every chunk. Any method that fills one must not rely on
    /// it surviving a call into another that clears it.
    /// </summary>
    public static void ClearAllWorkingLists() {
        Chunk.tempTileResultList_Tiles.Clear();
        Chunk.tempGameEntityResultList_Entities.Clear();
        Chunk.workingEntities.Clear();
        Chunk.workingTiles.Clear();
        Chunk.workingTiles2.Clear();
    }
    #endregion Lifecycle

    #region Start/End States
    /// <summary>
    /// Prepares the chunk's bottom edge as a landing floor and entry point.
    /// </summary>
    public void MakeBottomOfChunkAccessible() {
        Tile tile;
        //make the bottom solid for the purpose of telling processing to land you after dropping in
        for ( int i = this.CurrentHeightInTiles-1; i > this.CurrentHeightInTiles-2; i-- ) {
            for ( int j = 0; j < this.CurrentWidthInTiles; j++) {
                tile = this.Tiles[i][j];
                tile.SetLayerTileType( TileLayerType.Snow3 );
            }
        }
        //make the bottom row a normal entity seed zone, not the special one it otherwise has so that it can get monsters
        for ( int j = 0; j < this.CurrentWidthInTiles; j++) {
            // On the row above the floor, open tiles (no centre walls) from column 2 up to width
            // minus 3 become ordinary seed zones. For a width of 20 that is columns 2 to 17.
            tile = this.Tiles[this.CurrentHeightInTiles-2][j];
            if ( tile.GetLayerTypeData(TileLayerFunction.CenterWalls).Type == TileLayerType.None ) {
                if ( j >= 2 && j < this.CurrentWidthInTiles-2 )
                    tile.BehaviorType = TileBehaviorType.EntitySeedSurfaceOrUndergroundAny;
            }
        }
        // Applied last, so column 2 of that row ends up as the world map entrance whatever the
        // seed-zone pass set there.
        Tiles[this.CurrentHeightInTiles-2][2].BehaviorType = TileBehaviorType.OutdoorWorldMapEntrance;
    }
    #endregion Start/End States

    #region Updating Tiers and Water And So On
    //for seamless chunk serialization, need to run this when any of its parent SuperRegions regenerate (eg when tiers change).
    public void CheckEntityOverridingTiers()
    {
        // Without a region or super-region, entities are left untouched.
        if (this.Region == null || this.Region.SuperRegion == null)
            return;
        //check regions, and reset if needed
        GameEntity entity;
        for (int i = 0; i < GameEntities.Count; i++)
        {
            entity = GameEntities[i];
            entity.SetStatsAndOverridingTierIfNeeded();
        }
    }

    /// <summary>
    /// Repeats full top-to-bottom scans until a scan floods nothing. Each flood turns an empty,
    /// wall-free tile into water, so the flooded area only grows and the loop stops once no such
    /// neighbour remains.
    /// </summary>
    public void SpreadOutWaterIfNeeded() {
    	Tile tile, other, otherLeft, otherRight;
        TileLayer waterLayer, bgLayer;
        int numberOfTilesFlooded;
        //we will continue to make checks while at least one tile was flooded in an iteration
        do 
        {
            numberOfTilesFlooded = 0;
            //iterate across all rows
            for ( int i = 0; i < this.CurrentHeightInTiles; i++ ) {
                //iterate every element in the row
                for (int j = 0; j < this.CurrentWidthInTiles; j++) {
                	tile = this.Tiles[i][j];
                    if ( tile == null ) continue;
                    waterLayer = tile.GetLayerOrNull(TileLayerFunction.CenterWater);
                    // Only tiles whose centre water layer has an actual water type spread.
                    if ( waterLayer == null || waterLayer.TypeData.CollisionProfile.WaterType == WaterType.None ) continue;
                    // Flooding the tile below happens during the same scan, and lower rows come
                    // later in it, so water falls down an open column in a single pass. Sideways
                    // spread to the left is picked up only on a later pass.
                    if ( i+1 < this.CurrentHeightInTiles ) other = this.Tiles[i+1][j]; else other = null;
                    if ( j-1 > 0 ) otherLeft = this.Tiles[i][j-1]; else otherLeft = null;
                    if ( j+1 < this.CurrentWidthInTiles ) otherRight = this.Tiles[i][j+1]; else otherRight = null;
                    //Tile below this one is empty and doesn't have front walls
                    if ( other != null ) {
                        // A tile receives water only when it has neither centre walls nor any
                        // centre water already, so existing water of another type is never
                        // overwritten.
                        if ( other.GetLayerTypeData(TileLayerFunction.CenterWalls).Type == TileLayerType.None &&
                             other.GetLayerTypeData(TileLayerFunction.CenterWater).Type == TileLayerType.None ) {
                            other.SetLayerTileType( waterLayer.TypeData.Type );
                            numberOfTilesFlooded++;
                        }
                    }
                    // The sideways checks also compare against the source's water type before
                    // testing for empty, and fill with the source tile's water type.
                    if ( otherLeft != null && otherLeft.GetLayerTypeData(TileLayerFunction.CenterWater).Type != waterLayer.TypeData.Type ) {
                        if ( otherLeft.GetLayerTypeData(TileLayerFunction.CenterWalls).Type == TileLayerType.None &&
                             otherLeft.GetLayerTypeData(TileLayerFunction.CenterWater).Type == TileLayerType.None ) {
                            otherLeft.SetLayerTileType( waterLayer.TypeData.Type );
                            numberOfTilesFlooded++;
                        }
                    }
                    if ( otherRight != null && otherRight.GetLayerTypeData(TileLayerFunction.CenterWater).Type != waterLayer.TypeData.Type ) {
                        if ( otherRight.GetLayerTypeData(TileLayerFunction.CenterWalls).Type == TileLayerType.None &&
                             otherRight.GetLayerTypeData(TileLayerFunction.CenterWater).Type == TileLayerType.None ) {
                            otherRight.SetLayerTileType( waterLayer.TypeData.Type );
                            numberOfTilesFlooded++;
                        }
                    }
                }
            }
        } while ( numberOfTilesFlooded > 0 );
    }
    

    /// <summary>
    /// Repeats full scans until one pass changes nothing. Each pass drills out layer 0 of any tile
    /// that has a background but is exposed to a neighbour with no background and no centre walls,
    /// and logs each change as a local message.
    /// </summary>
    public void ClearInvalidBackgroundTiles() {
        ZenmevelGUIManager.Instance.AddLocalMessage( "----------------------------- drill out start -----------------------------", ColorMath.LightRed );
        Tile tile, top, bottom, left, right;
        int numberOfTilesModified = 0;
        TileLayerTypeData typeData;
        bool testBackground;
        //we will continue to make checks while at least one tile was modified in an iteration
        do 
        {
            numberOfTilesModified = 0;
            //iterate across all rows
            for ( int i = 0; i < this.CurrentHeightInTiles; i++ ) {
                //iterate every element in the row
                for (int j = 0; j < this.CurrentWidthInTiles; j++) {
                	tile = this.Tiles[i][j];
                    if ( tile == null ) continue;
                    testBackground = true;

                    // Tiles without a background have nothing to drill. Tiles whose forward
                    // background is present and opaque are left alone.
                    typeData = tile.GetLayerTypeData(TileLayerFunction.BG);
                    if ( typeData.Type == TileLayerType.None ) continue;

                    typeData = tile.GetLayerTypeData(TileLayerFunction.BGForward);
                    if ( typeData.Type != TileLayerType.None && typeData.IsOpaque ) continue;

                    //only check the tile above if the forward background is not top-solid-only
                    testBackground = !typeData.CollisionProfile.IsTopSolidOnly;

                    typeData = tile.GetLayerTypeData(TileLayerFunction.CenterWater);
                    // Tiles holding water are skipped, unless the water type is the one that
                    // copies from above.
                    if ( typeData.Type != TileLayerType.None && typeData.Type != TileLayerType.CopyCenterWaterFromTileAboveIfWaterOrLava ) continue;


                    if ( testBackground ) {
                        if ( i-1 >= 0 ) top = this.Tiles[i-1][j]; else top = null;
                    } else {
                        top = null;
                    }
                    if ( i+1 < this.CurrentHeightInTiles ) bottom = this.Tiles[i+1][j]; else bottom = null;
                    if ( j-1 >= 0 ) left = this.Tiles[i][j-1]; else left = null;
                    if ( j+1 < this.CurrentWidthInTiles ) right = this.Tiles[i][j+1]; else right = null;

                    // Neighbours are checked in the order top, bottom, left, right. The first one
                    // that exposes the tile causes a single drill and moves on to the next tile.
                    if ( top != null ) {
                        if ( top.GetLayerTypeData(TileLayerFunction.BG).Type == TileLayerType.None &&
                             top.GetLayerTypeData(TileLayerFunction.CenterWalls).Type == TileLayerType.None ) {
                            tile.DrillOutLayerAtIndex( 0 );
                            numberOfTilesModified++;
                            ZenmevelGUIManager.Instance.AddLocalMessage( "drill out BG from top: " + tile.ColumnInChunk + "," + tile.RowInChunk + " ... " +
                                                                       top.GetLayerTypeData(TileLayerFunction.BG).Type + "," + top.GetLayerTypeData(TileLayerFunction.CenterWalls).Type,
                                                                       ColorMath.White );
                            continue;
                        }
                    }

                    if ( bottom != null ) {
                        if ( bottom.GetLayerTypeData(TileLayerFunction.BG).Type == TileLayerType.None &&
                             bottom.GetLayerTypeData(TileLayerFunction.CenterWalls).Type == TileLayerType.None ) {
                            tile.DrillOutLayerAtIndex( 0 );
                            numberOfTilesModified++;
                            ZenmevelGUIManager.Instance.AddLocalMessage( "drill out BG from below: " + tile.ColumnInChunk + "," + tile.RowInChunk,
                                                                       ColorMath.White );
                            continue;
                        }
                    }
                    if ( left != null ) {
                        if ( left.GetLayerTypeData(TileLayerFunction.BG).Type == TileLayerType.None &&
                             left.GetLayerTypeData(TileLayerFunction.CenterWalls).Type == TileLayerType.None ) {
                            tile.DrillOutLayerAtIndex( 0 );
                            numberOfTilesModified++;
                            ZenmevelGUIManager.Instance.AddLocalMessage( "drill out BG from left: " + tile.ColumnInChunk + "," + tile.RowInChunk,
                                                                       ColorMath.White );
                            continue;
                        }
                    }
                    if ( right != null ) {
                        if ( right.GetLayerTypeData(TileLayerFunction.BG).Type == TileLayerType.None &&
                             right.GetLayerTypeData(TileLayerFunction.CenterWalls).Type == TileLayerType.None ) {
                            tile.DrillOutLayerAtIndex( 0 );
                            numberOfTilesModified++;
                            ZenmevelGUIManager.Instance.AddLocalMessage( "drill out BG from right: " + tile.ColumnInChunk + "," + tile.RowInChunk,
                                                                       ColorMath.White );
                            continue;
                        }
                    }
                }
            }
        } while ( numberOfTilesModified > 0 );
    }
    #endregion Updating Tiers and Water And So On

    #region Methods related to actual network resyncing

    //this basically just forwards the message onto all players who are in this chunk. Since duplicate connections are not possible,
    //this will not send a duplicate copy. You should pass a buffer that can be suitably recieved.
    public void ServerOnlySendToAllPlayersInChunk( NetworkMessageType NetworkMessageType, ZenmevelSerializationBuffer OutputBuffer ) {
    	// Sends the buffer once to each connected account whose controlled entity is currently in
    	// this chunk. Disconnected accounts have a negative connection index.
    	if ( this.ShouldBeDumpedFromMemory ) ZenmevelDebugging.ProcessAssertionFailure( "ServerOnlySendToAllPlayersInChunk: this's ShouldBeDumpedFromMemory flag is set!" );
    	PlayerAccount account;
        for ( int i = 0; i < World.Instance.AllPlayerAccounts.Count; i++ ) {
            account = World.Instance.AllPlayerAccounts[i];
            if ( account.CurrentConnectionIndex < 0 ) continue;
            if ( account.CurrentlyControlledEntity == null || account.CurrentlyControlledEntity.CurrentChunk != this ) continue;

            account.ServerOnlySendMessageToThisAccount( NetworkMessageType, OutputBuffer );
        }
    }
    //this basically just forwards the message onto all players who are in this chunk. Since duplicate connections are not possible,
    //this will not send a duplicate copy. You should pass a buffer that can be suitably recieved.
    public void ServerOnlySendToAllPlayersInChunkExcept( NetworkMessageType NetworkMessageType, ZenmevelSerializationBuffer OutputBuffer, params int[] ConnectionIndexesToExclude ) {
    	// Same fan-out as above, also skipping any account whose connection index is in the
    	// exclusion list. A null list excludes nobody, and calling with no extra arguments passes
    	// an empty array.
    	if ( this.ShouldBeDumpedFromMemory ) ZenmevelDebugging.ProcessAssertionFailure( "ServerOnlySendToAllPlayersInChunkExcept: this's ShouldBeDumpedFromMemory flag is set!" );
    	PlayerAccount account;
        for ( int i = 0; i < World.Instance.AllPlayerAccounts.Count; i++ ) {
            account = World.Instance.AllPlayerAccounts[i];
            if ( account.CurrentConnectionIndex < 0 ) continue;
            if ( account.CurrentlyControlledEntity == null || account.CurrentlyControlledEntity.CurrentChunk != this ) continue;
            if ( ConnectionIndexesToExclude != null && ZenmevelArrayMethods.Contains( ConnectionIndexesToExclude, account.CurrentConnectionIndex ) ) continue;

            account.ServerOnlySendMessageToThisAccount( NetworkMessageType, OutputBuffer );
        }
    }
    #endregion Methods related to actual network resyncing

    /// <summary>
    /// Gives every tile the column, row and approximate distance of its nearest point-of-interest
    /// tile. If the chunk has no such tile, all three stay -1.
    /// </summary>
    private void InitializeTilePOIAssociations() {
        Tile tile;
        //null does not mean uninitialized, null means that you need to go up/down because
        //there's no relevant object here
        for ( int i = 0; i < this.CurrentHeightInTiles; i++ ) {
            for ( int j = 0; j < this.CurrentWidthInTiles; j++) {
                tile = this.Tiles[i][j];
                tile.PointOfInterestEntityCol = -1;
                tile.PointOfInterestEntityRow = -1;
                tile.DistanceToPointOfInterest = -1;
            }
        }


        Tile other;
        int distance;
        // Every point-of-interest tile is compared with every tile, so a 40 by 30 chunk (1200
        // tiles) runs the inner body 1,440,000 times.
        for ( int row = 0; row < this.CurrentHeightInTiles; row++ ) {
            for (int col = 0; col < this.CurrentWidthInTiles; col++) {
                for ( int i = 0; i < this.CurrentHeightInTiles; i++ ) {
                    for ( int j = 0; j < this.CurrentWidthInTiles; j++) {
                        tile = this.Tiles[row][col];
                        if ( tile.PointOfInterestType == TilePointOfInterestType.None )
                            continue;
                        other = this.Tiles[i][j];
                        distance = Mat.ApproxDistanceBetweenPointsFast( tile.ColumnInChunk, tile.RowInChunk,
                                                                        j, i );
                        // The comparison is strictly less, so on equal distances the point scanned
                        // first in row-major order keeps the tile.
                        if ( other.DistanceToPointOfInterest == -1 || other.DistanceToPointOfInterest > distance ) {
                            other.DistanceToPointOfInterest = distance;
                            other.PointOfInterestEntityCol = tile.ColumnInChunk;
                            other.PointOfInterestEntityRow = tile.RowInChunk;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Finalizes every non-null tile layer with a random generator seeded only from this chunk's
    /// IDs and size, so the same chunk gets the same result on every run.
    /// </summary>
    private void ProcedurallyFinalizeChunkBasedOnPlatformingDifficulty() {
        if ( this.Metadata == null || this.Metadata.DungeonNode == null || this.Tiles == null ) return;

        // Interior dungeon chunks that are not boss chunks are the only ones treated as
        // non-building, and former boss chunks count as buildings even then.
        bool isBuilding = !( this.Metadata.DungeonNode.Dungeon.IsInterior && !this.Metadata.DungeonNode.IsBossChunk ) || this.Metadata.DungeonNode.IsFormerBossChunk;
        // The seed is a plain sum, for example chunk 5 with 40 by 30 tiles in region 7 gives 82.
        int combinedValue = this.ChunkPrimaryKeyID + CurrentWidthInTiles + CurrentHeightInTiles + RegionPrimaryKeyID;
        // workingRandom is reseeded here and then consumed in row, column and layer order.
        // Changing that order changes which layers get which random values.
        workingRandom.ReinitializeWithSeed( combinedValue );

        Tile tile;
        TileLayer layer;
        for ( int i = 0; i < this.CurrentHeightInTiles; i++ ) {
            for (int j = 0; j < this.CurrentWidthInTiles; j++) {
                tile = this.Tiles[i][j];
                for ( int k = 0; k < tile.LayersThatCanIncludeNulls.Length; k++ ) {
                    layer = tile.LayersThatCanIncludeNulls[k];
                    if ( layer != null )
                        layer.ProcedurallyFinalizeBasedOnPlatformingDifficulty( isBuilding, workingRandom );
                }
            }
        }
    }
}
