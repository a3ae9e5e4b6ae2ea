/*
 * Handles what happens to game entities when they leave a chunk or stop existing, when explosions
 * hit them, when they change type, when they die and may leave a vengeful ghost, and when they
 * move between chunks. It also sends throttled entity updates from the server to nearby players,
 * and has helpers for tile position and tent spawning. Several methods take an AbilityUseResult
 * and work in one of two modes. The process that generates the result creates entities, events and
 * flags and records them in the Result. Every other process replays those records from the Result
 * in the same order, so both paths must consume the records in exactly the order they were added.
 */
using System;
using System.Collections.Generic;
using Zenmevel.Universal;
using ExcelLibrary;

/// <summary>
/// A GameEntity can be an actor (a creature or another thing that's mobile), or can be something else that people build inside a Map, such as a static object.
/// </summary>
public partial class GameEntity {
    /// <summary>
    /// Breaks this entity's links to the chunk's tiles, its path and its parent and child entities.
    /// Each tile under the collision footprint is told to drop this entity, so later tile lookups
    /// do not find it. Child entities only lose their ParentEntity link and are not removed
    /// themselves.
    /// </summary>
    public void PerformPreRemovalFromChunkLogic() {
        if ( this.TilesUnderCollisionFootprint != null ) {
            for ( int i = 0; i < this.TilesUnderCollisionFootprint.Count; i++ ) {
                this.TilesUnderCollisionFootprint[i].RemoveFromGameEntitiesWithCollisionFootprintOnThisTile( this );
            }
            // The footprint list is cleared only after the loop, because the loop reads it to find
            // each tile to notify.
            this.TilesUnderCollisionFootprint.Clear();
        }
        if ( this.ActorInstanceSubData != null ) {
            if ( this.ActorInstanceSubData.PathToTargetEntity != null )
                this.ActorInstanceSubData.PathToTargetEntity.Clear();
        }
        // Only this side of the link is cleared; the parent's own ChildEntities list is not
        // touched here.
        if ( this.ParentEntity != null ) this.ParentEntity = null;
        if ( this.ChildEntities != null ) {
            for ( int i = 0; i < this.ChildEntities.Count; i++ ) {
                GameEntity child = this.ChildEntities[i];
                if ( child != null )
                    child.ParentEntity = null;
            }
            // Every child was unlinked above, so clearing the list leaves no child still pointing
            // back at this entity.
            this.ChildEntities.Clear();
        }
    }

    /// <summary>
    /// Gives each ongoing condition the chance to undo its effect on this entity, passing the
    /// entity in, before the list is emptied. The list is cleared after the loop, so every
    /// condition gets its cleanup call.
    /// </summary>
    public void PerformPreRemovalFromExistenceLogic() {
        if ( this.OngoingConditions != null ) {
            for ( int i = 0; i < this.OngoingConditions.Count; i++ )
                this.OngoingConditions[i].PerformCleanupBeforeRemovalFromAffectedEntity( this );
            this.OngoingConditions.Clear();
        }
    }

    /// <summary>
    /// Uses this entity's explosion rectangle to find actor-collidable entities nearby and spins up
    /// the static objects among them that already rotate. It needs CurrentChunk and
    /// TypeData.ActorSubData to be non-null. Entities treated as absent for wall collisions, and
    /// static objects with RotationSpeed of zero, are skipped.
    /// </summary>
    public void MakeNearbyThingsShake() {
        ZenmevelRectangle rect = this.TypeData.GetCollisionRectangle( this.CurrentLocation.X, this.CurrentLocation.Y, this.CurrentScaleSim, this.CurrentHeightOnlyScaleSim, CollisionType.Explosion, CollisionFlavor.Regular );
        List<Tile> overlapped = this.CurrentChunk.GetAllTilesOverlappedByRectangle( rect );
        List<GameEntity> entities = this.CurrentChunk.GetAllEntitiesWhoseCollisionRectanglesOverlapRectangleOnly( rect, overlapped, CollisionType.WithActor );

        // The cap is four times the intensity. For example, intensity 5 gives 10 here and 20 after
        // the doubling below.
        float cap = this.TypeData.ActorSubData.ExplosionIntensity + this.TypeData.ActorSubData.ExplosionIntensity;
        //two more passes for the cap
        cap += cap;
        for ( int i = 0; i < entities.Count; i++  ) {
            GameEntity entity = entities[i];
            if ( entity.GetIsConsideredAbsentFromChunk( AbsenteeType.CollisionsWhereIShouldNotGoThroughSolidWallsAndStuff ) )
                continue;
            if ( entity.TypeData.Category == GameEntityCategory.StaticObject && entity.RotationSpeed != 0 ) {
                // Each explosion adds one intensity and the total is clamped to the cap. With
                // intensity 5 and cap 20, a stored 18 becomes 23 and is clamped to 20. A value
                // already at or above the cap is left as it is and is never lowered.
                if ( entity.StaticObjectInstanceSubData.ExplosionInducedExtraRotationSpeed < cap ) {
                    entity.StaticObjectInstanceSubData.ExplosionInducedExtraRotationSpeed += this.TypeData.ActorSubData.ExplosionIntensity;
                    if ( entity.StaticObjectInstanceSubData.ExplosionInducedExtraRotationSpeed > cap )
                        entity.StaticObjectInstanceSubData.ExplosionInducedExtraRotationSpeed = cap;
                }
            }
        }
        overlapped.Clear();
        entities.Clear();
    }

    /// <summary>
    /// Turns the player into a new entity of the target type instead of changing this one in place,
    /// then moves the selected state across according to the flags. Returns the new entity, or null
    /// after an assertion if no player controls this entity.
    /// </summary>
    public GameEntity PlayerEntityOnlyMetamorphoseInto(GameEntityType TypeToSwitchTo, bool CopyCharacterStats, bool RemoveJustEnteredChunkInvincibility, bool CopyInventory, bool CopyDetailedStats, AbilityUseResult Result) {
        ZenmevelPoint startPoint = this.CurrentLocation;
        PlayerAccount player = World.Instance.GetPlayerControllingEntity( this );
        if ( player == null ) {
            ZenmevelDebugging.ProcessAssertionFailure( "GameEntity.PlayerEntityOnlyMetamorphoseInto: called on entity with no corresponding player account!" );
            return null;
        }

        //first, let's change the type

        int PreviousPointX = this.PlayerCharacterInstanceSubData.WorldMapLocationSim.X;
        int PreviousPointY = this.PlayerCharacterInstanceSubData.WorldMapLocationSim.Y;


        GameEntity newPlayerEntity;
        // The generating process creates the entity through the player account and records it in
        // Result. A replaying process takes the next recorded entity from Result, adds it to this
        // chunk and binds it to the player. Both paths must run at the same point in the spawn
        // order.
        if (Result.IsBeingGeneratedByThisProcess) {
            player.WorldOwnerOnly_AssignNewEntity( TypeToSwitchTo, PreviousPointX, PreviousPointY, !CopyDetailedStats );
            newPlayerEntity = player.CurrentlyControlledEntity;
            Result.AddNewlySpawnedEntity( newPlayerEntity );
        } else {
            newPlayerEntity = Result.GetNextNewlySpawnedEntityAndAddThemToChunk( this.CurrentChunk );
            player.WorldOwnerOnly_AssignExistingEntity( newPlayerEntity );
        }

        // If this entity has no chunk, the new entity keeps whatever chunk and location its
        // creation gave it.
        if ( this.CurrentChunk != null ) {
            //need to set the start point; since InitializeAfterEntityDeSerialization will not get called
            newPlayerEntity.SetCurrentChunk( this.CurrentChunk, false, false ); //init not done; we don't want to do freewill check
            newPlayerEntity.SetCurrentLocation( startPoint, CollisionType.WithActor, false ); //init not done; we don't want to do anything to tiles
        }

        //copy over the inventory
        if ( CopyInventory ) {
            newPlayerEntity.Inventory = this.Inventory;
            newPlayerEntity.CharacterInstanceSubData.EquipmentSlots = this.CharacterInstanceSubData.EquipmentSlots;
        }
        if ( CopyDetailedStats ) {
            //anything stored on the us as entity
            newPlayerEntity.lostStamina = this.lostStamina;
            newPlayerEntity.lostMana = this.lostMana;
            //then anything stored on the subdata
            if ( newPlayerEntity.ActorInstanceSubData != null && this.ActorInstanceSubData != null ) {
                newPlayerEntity.ActorInstanceSubData = this.ActorInstanceSubData;
                this.ActorInstanceSubData = new GameEntityInstanceActorSubData( newPlayerEntity );
            }

            // This exists in the teleportation degree; we can drop down if we're teleporting to somewhere lower.
            if ( newPlayerEntity.GetEffectiveCollisionWithActorHeight() < this.GetEffectiveCollisionWithActorHeight() ) {
                newPlayerEntity.AddToCurrentLocation( 0, ( newPlayerEntity.GetEffectiveCollisionWithActorHeight() - this.GetEffectiveCollisionWithActorHeight() ) >> 1,
                    CollisionType.WithActor, MovementType.ActorMovement );
            }

            //then ongoing conditions, which need to be moved
            newPlayerEntity.OngoingConditions = this.OngoingConditions;
            this.OngoingConditions = new List<OngoingCondition>();
        }
        //reapply parts of the character data TO the instance
        if (this.CharacterInstanceSubData != null && newPlayerEntity.CharacterInstanceSubData != null) {
            if ( CopyCharacterStats ) {
                newPlayerEntity.CharacterInstanceSubData.MaxStamina = this.CharacterInstanceSubData.MaxStamina;
                newPlayerEntity.CharacterInstanceSubData.MaxHealthMultiplier = this.CharacterInstanceSubData.MaxHealthMultiplier;
                newPlayerEntity.CharacterInstanceSubData.MaxMana = this.CharacterInstanceSubData.MaxMana;
                newPlayerEntity.CharacterInstanceSubData.AttackPercentage = this.CharacterInstanceSubData.AttackPercentage;
                newPlayerEntity.CharacterInstanceSubData.PortraitIndex = this.CharacterInstanceSubData.PortraitIndex;
                newPlayerEntity.CharacterInstanceSubData.RandomSeed = this.CharacterInstanceSubData.RandomSeed;
            }
            newPlayerEntity.CharacterInstanceSubData.FirstName = this.CharacterInstanceSubData.FirstName;
            newPlayerEntity.CharacterInstanceSubData.NameCharacterSeparator = this.CharacterInstanceSubData.NameCharacterSeparator;
            newPlayerEntity.CharacterInstanceSubData.LastName = this.CharacterInstanceSubData.LastName;
            newPlayerEntity.CharacterInstanceSubData.TypeAsUntransformedCharacter = this.CharacterInstanceSubData.TypeAsUntransformedCharacter;
        }
        
        // Any old animation is dropped. If the two forms differ in whether they can fly, the jump
        // count and the jump timer are reset so a jump in progress does not carry over.
        if ( newPlayerEntity.ActorInstanceSubData != null ) {
            // we don't need the old animation, if any
            newPlayerEntity.ActorInstanceSubData.AnimationCounter = null;
            
            // if flying status changed, we want to terminate the old jump, if any
            if ( newPlayerEntity.GetEffectiveCanFly( false ) != this.GetEffectiveCanFly( false ) ) {
                newPlayerEntity.ActorInstanceSubData.NumberOfJumpsUsed = 0;
                newPlayerEntity.ActorInstanceSubData.ElapsedJumpTimeThisJump = 0;
            }
        }

        // Removes the invincibility condition only if the new entity actually has it.
        if ( RemoveJustEnteredChunkInvincibility ) {
            if ( newPlayerEntity.GetHasCondition( OngoingConditionType.JustEnteredChunkInvincibility ) )
                newPlayerEntity.RemoveAnyInstancesOfCondition( OngoingConditionType.JustEnteredChunkInvincibility );
        }
        
        return newPlayerEntity;
    }

    /// <summary>
    /// Changes the type of this same entity by swapping its TypeData. Flying ability is recorded
    /// before the swap, so the comparison below is between the old type and the new one. If flying
    /// ability changed, the jump state is reset.
    /// </summary>
    public void ActorEntityOnly_MetamorphoseInto_Replace( GameEntityType TypeToSwitchTo ) {
        GameEntityTypeData oldTypeData = this.TypeData;
        bool wasCanFly = this.GetEffectiveCanFly( false );
        
        // The lookup table is indexed by the integer value of the entity type.
        this.TypeData = GameEntityTypeData.Lookup[(int)TypeToSwitchTo];
        if ( this.ActorInstanceSubData != null ) {
            // we don't need the old animation, if any
            this.ActorInstanceSubData.AnimationCounter = null;
            
            // if flying status changed, we want to terminate the old jump, if any
            if ( wasCanFly != this.GetEffectiveCanFly( false ) ) {
                this.ActorInstanceSubData.NumberOfJumpsUsed = 0;
                this.ActorInstanceSubData.ElapsedJumpTimeThisJump = 0;
            }
        }
    }

    /// <summary>
    /// Replaces the type, restores stamina to its true maximum, then runs the shared cleanup. The
    /// cleanup must come after the replace, because it reads the new TypeData to pick the scale.
    /// </summary>
    public void NonPlayerActorEntityOnly_MetamorphoseOnDeath(GameEntityType TypeToSwitchTo) {
        this.ActorEntityOnly_MetamorphoseInto_Replace(TypeToSwitchTo);
        this.SetStaminaToTrueMax();
        this.ActorOnly_DoPostTypeDataSwitchCleanup();
    }
    
    /// <summary>
    /// Assumes ActorInstanceSubData is non-null. It clears the cached name, the current AI behavior
    /// and the animation, then picks a scale from the new type. A non-negative
    /// StartingScaleRegardlessOfCreatedBy wins. Otherwise a Shrink death effect gives 0.4, and in
    /// any other case the scale stays unchanged. For example, a starting scale of -1 with
    /// DeathEffect.Shrink gives 0.4.
    /// </summary>
    private void ActorOnly_DoPostTypeDataSwitchCleanup() {
        this.effectiveCharacterName = "";
        this.ActorInstanceSubData.aiCurrentBehavior = null;
        this.ActorInstanceSubData.AnimationCounter = null;
        
        if ( this.TypeData.StartingScaleRegardlessOfCreatedBy >= 0 )
            this.CurrentScaleSim = this.TypeData.StartingScaleRegardlessOfCreatedBy;
        else if ( this.TypeData.DeathEffect == DeathEffect.Shrink )
            this.CurrentScaleSim = 0.4f;
    }

    /// <summary>
    /// Same as the death path but keeps the current stamina: it swaps the type and then runs the
    /// shared cleanup.
    /// </summary>
    public void NonPlayerActorEntityOnly_MetamorphoseDueToChangeFormAbility( GameEntityType TypeToSwitchTo ) {
        this.ActorEntityOnly_MetamorphoseInto_Replace(TypeToSwitchTo);
        this.ActorOnly_DoPostTypeDataSwitchCleanup();
    }

    /// <summary>
    /// On an actor's death, handles mission consequences and the event log and decides whether a
    /// vengeful ghost appears. If the character has an untransformed type that differs from its
    /// current one, that type's data is used, so a transformed character dies as its original form.
    /// Types without actor subdata end here.
    /// </summary>
    public void ActorEntityOnly_CheckForSpawnVengefulGhost( AbilityUseResult Result ) {
        GameEntityTypeData useTypeData = this.TypeData;
        if ( this.CharacterInstanceSubData != null ) {
            if ( this.CharacterInstanceSubData.TypeAsUntransformedCharacter != GameEntityType.None
              && this.CharacterInstanceSubData.TypeAsUntransformedCharacter != useTypeData.Type ) { // for protection against the use of teams in future, which this checks for properly
                useTypeData = GameEntityTypeData.Lookup[ (int)this.CharacterInstanceSubData.TypeAsUntransformedCharacter ];
            }
        }
        if ( useTypeData.ActorSubData == null )
            return;

        // The generating process reads protection from the chunk and stores it in Result.
        // Replaying processes use the stored value, so all processes make the same choice.
        bool wasChunkUnderIlariProtection;
        if ( Result.IsBeingGeneratedByThisProcess ) {
            wasChunkUnderIlariProtection = this.CurrentChunk != null && this.CurrentChunk.IsUnderIlariProtection;
            Result.ChunkDiedInWasProtectedByIlari = wasChunkUnderIlariProtection;
        } else {
            wasChunkUnderIlariProtection = Result.ChunkDiedInWasProtectedByIlari;
        }

        Continent continent = this.GetContinentIAmOnEvenIfNotInChunk();
        
        // The mission, event-log and protection handling below runs only for types that pass this
        // NPC check. Other types go straight to the ghost check.
        if ( useTypeData.ActorSubData.GetCanBeNPC( true, true ) ) { //only true NPCs cause this, since otherwise we also also do an event log
            PlayerAccount player = this.GetAssociatedPlayerAccount();
            if ( player != null ) {
                if ( this.CurrentChunk != null && this.CurrentChunk.Region != null ) {
                    if ( this.CurrentChunk.Metadata != null ) {
                        // When Metadata exists, DungeonNode and Dungeon are dereferenced directly,
                        // so they must be present too. If the parent mission treats death as
                        // failure, only the primary simming process sends the failure message.
                        // Otherwise the player is set to respawn in that mission's area.
                        Mission potentialParent = continent.GetMissionByID( this.CurrentChunk.Metadata.DungeonNode.Dungeon.ParentMissionID );
                        if ( potentialParent != null ) {
                            if ( potentialParent.TypeData.DeathMeansFailure ) {
                                // only the simmer should end the mission, to prevent issues here
                                if ( World.Instance.GetShouldMacrogrameBePrimarySimmedByThisProcess() )
                                    potentialParent.SendMissionFailureAbilityMessage();
                            } else {
                                player.ShouldRespawnInAreaOfMissionID = potentialParent.MissionID;
                            }
                        }
                    }
                }
            }

            // The primary simming process creates the killed-entity event and records it in
            // Result, then adds it to the continent. Other processes add the next recorded event
            // instead. The event type is PlayerCharacterKilled when player-character subdata is
            // present and NPCKilled otherwise.
            if ( World.Instance.GetShouldMacrogrameBePrimarySimmedByThisProcess() ) {
                ContinentEvent eventLog = ContinentEvent.CreateKilledEntity( continent.ContinentPrimaryKeyID, this.PlayerCharacterInstanceSubData == null ? ContinentEventType.NPCKilled : ContinentEventType.PlayerCharacterKilled, World.Instance.WorldSecondForDateTimePurposes, this.GetEffectiveEntityName() );
                Result.AddNewEventLogEntryResult( eventLog );

                continent.AddContinentEvent( eventLog, false );
            } else {
                continent.AddContinentEvent( Result.GetNextNewEventLogEntryResult(), false );
            }
            
            // Protection cancels the ghost even if the type defines one. The avoided message
            // appears only on non-server processes whose local player is in this same chunk.
            if ( wasChunkUnderIlariProtection ) {
                if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerServer ) { //graphical effects do not happen on the server
                    if ( this.CurrentChunk != null && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk == this.CurrentChunk )
                        ZenmevelGUIManager.Instance.AddLocalMessage( string.Format( Language.Current.GetValue( "VengefulGhostAvoided" ), this.GetEffectiveEntityName() ), ColorMath.LightGreen );
                }
                return;
            }
        }

        //not an else as we may get a ghost below

        if ( useTypeData.ActorSubData.VengefulGhostTypeOnDeath == GameEntityType.None )
            return; //no extra spawn
        
        // From here on, useTypeData refers to the ghost's type rather than the dead entity's type.
        useTypeData = GameEntityTypeData.Lookup[ (int)useTypeData.ActorSubData.VengefulGhostTypeOnDeath ];
        
        // now here's the hard part; to generate the ghost

        ZenmevelPoint pointForDestination = this.CurrentLocation;
        GameEntity newEntity = null;
        // Only the primary simming process creates the ghost, and only when this entity still has
        // a chunk. With no chunk, no ghost is made and SpawnedAVengefulGhost is left unchanged.
        if ( World.Instance.GetShouldMacrogrameBePrimarySimmedByThisProcess() ) {
            if ( this.CurrentChunk == null ) {
                newEntity = null;
            } else {
                newEntity = this.CurrentChunk.ResultGenerationOnly_AddNewEntity( useTypeData.Type, pointForDestination, 1, Configuration.PermanentRandom );
                newEntity.SetCurrentChunk( this.CurrentChunk, false, false );
                newEntity.SetCurrentLocation( pointForDestination, CollisionType.WithActor, false );
                // The ghost's Y is shifted by half the height difference in either direction. For
                // example, a ghost 96 tall over a body 64 tall moves by (96 - 64) >> 1 = 16.
                if ( newEntity.GetEffectiveCollisionWithActorHeight() != this.GetEffectiveCollisionWithActorHeight() ) {
                    newEntity.AddToCurrentLocation( 0, ( newEntity.GetEffectiveCollisionWithActorHeight() - this.GetEffectiveCollisionWithActorHeight() ) >> 1,
                        CollisionType.WithActor, MovementType.ActorMovement );
                }
                // The ghost carries the dead character's name. Character subdata is created for it
                // if its type did not provide any.
                if ( this.CharacterInstanceSubData != null ) {
                    if ( newEntity.CharacterInstanceSubData == null )
                        newEntity.CharacterInstanceSubData = new GameEntityInstanceCharacterSubData();
                    newEntity.CharacterInstanceSubData.FirstName = this.CharacterInstanceSubData.FirstName;
                    newEntity.CharacterInstanceSubData.NameCharacterSeparator = this.CharacterInstanceSubData.NameCharacterSeparator;
                    newEntity.CharacterInstanceSubData.LastName = this.CharacterInstanceSubData.LastName;
                }

                newEntity.SetStatsAndOverridingTierIfNeeded();

                // This flag tells replaying processes that a spawned entity is waiting in Result
                // for them to consume.
                Result.SpawnedAVengefulGhost = true;
                Result.AddNewlySpawnedEntity( newEntity );
            }
        } else {
            // The replayed ghost is added to the chunk but not assigned to newEntity. The save
            // flag, post-processing and message below therefore run only on the primary simming
            // process.
            if ( Result.SpawnedAVengefulGhost ) {
                Result.GetNextNewlySpawnedEntityAndAddThemToChunk( this.CurrentChunk );
            }
        }

        if ( newEntity != null ) {
            Game.Instance.NeedToSaveWorldToDisk = true;

            newEntity.CreateNewPostProcessing( GuardianPowerProfessionType.None );

            if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerServer ) { //graphical effects do not happen on the server
                if ( this.CurrentChunk != null && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk == this.CurrentChunk )
                    ZenmevelGUIManager.Instance.AddLocalMessage( string.Format( Language.Current.GetValue( "VengefulGhostHasArisen" ), this.GetEffectiveEntityName() ), ColorMath.LightGreen );
            }
        }
    }

    /// <summary>
    /// Replaces a static object by running its first stage of removal and then spawning the target
    /// type at the same point. Chunk and point are captured before the removal call. The generating
    /// path creates exactly one entity. The replay path adds every remaining recorded spawn and
    /// returns the last one, or null if there are none.
    /// </summary>
    public GameEntity StaticEntityOnly_MetamorphoseInto( GameEntityType TypeToSwitchTo, AbilityUseResult Result ) {
        Chunk curChunk = this.CurrentChunk;
        ZenmevelPoint curPoint = this.CurrentLocation;
        this.ProcessFirstStageOfRemoval( new RemovalData( this, false, false ), true );
        
        GameEntity newlyCreated = null;
        if ( Result.IsBeingGeneratedByThisProcess ) {
            newlyCreated = curChunk.ResultGenerationOnly_AddNewEntity( TypeToSwitchTo, curPoint, 1, Configuration.PermanentRandom );
            Result.AddNewlySpawnedEntity( newlyCreated );
        } else {
            while ( Result.GetHasMoreNewlySpawnedEntities() )
                newlyCreated = Result.GetNextNewlySpawnedEntityAndAddThemToChunk( this.CurrentChunk );
        }
        return newlyCreated;
    }

    /// <summary>
    /// On a multiplayer server, keeps a status entry for each player whose entity is in the same
    /// chunk as this actor, and queues an update to a player when that entry is dirty and enough
    /// time has passed. The owner is the associated player account, or else the player controlling
    /// the entity that created this one. The owner gets no entries unless the type has a
    /// MonsterScale.
    /// </summary>
    private void CheckForNeedToUpdateClients() {
        if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerServer )
            return;
        //already certain we're a macrogame by SimulateTick
        if ( this.TypeData.Category != GameEntityCategory.Actor )
            return;
        if ( this.CurrentChunk == null )
            return;

        PlayerAccount ownerAccount = this.GetAssociatedPlayerAccount();
        if ( ownerAccount == null && this.CreatedByEntityWithID >= 0 )
            ownerAccount = World.Instance.GetPlayerControllingEntityID( this.CreatedByEntityWithID );

        // Assumes ActorInstanceSubData is non-null. The list is created lazily on the first player
        // that needs an entry.
        List<EntityClientUpdateStatusEntry> list = this.ActorInstanceSubData.UpdateStatusEntries;

        Chunk curChunk = this.CurrentChunk;
        ZenmevelPoint curPoint = this.CurrentLocation;
        //first, check for NEW players, and bind them
        for ( int i = 0; i < World.Instance.AllPlayerAccounts.Count; i++ ) {
            PlayerAccount player = World.Instance.AllPlayerAccounts[i];
            // In this first pass, chunks are matched by primary key ID, and an entry is added for
            // each relevant player who does not yet have one.
            if ( ownerAccount != null && player.PlayerPrimaryKeyID == ownerAccount.PlayerPrimaryKeyID 
                    && this.TypeData.ActorSubData.MonsterScale == MonsterScale.None )
                continue; //do not create status entries for entities you own that aren't MonsterScale!
            GameEntity playerEntity = player.CurrentlyControlledEntity;
            if ( playerEntity == null || playerEntity.CurrentChunk == null || playerEntity.CurrentChunk.ChunkPrimaryKeyID != curChunk.ChunkPrimaryKeyID )
                continue; //not relevant to this player

            bool doesntHaveEntry;
            if ( list == null ) {
                doesntHaveEntry = true;
                list = this.ActorInstanceSubData.UpdateStatusEntries = new List<EntityClientUpdateStatusEntry>(); //lazy create
            } else {
                bool found = false;
                // Entries are matched to players by PlayerAccount reference, so each account gets
                // at most one entry.
                for ( int j = 0; j < list.Count; j++ ) {
                    EntityClientUpdateStatusEntry oldEntry = list[j];
                    if ( oldEntry.PlayerAccount == player ) {
                        found = true;
                        break;
                    }
                }
                doesntHaveEntry = !found;
            }
            if ( doesntHaveEntry ) {
                list.Add( EntityClientUpdateStatusEntry.Create( player ) );
            }
        }

        if ( list == null )
            return;

        // This is only a starting value; it is overwritten for each entry.
        double effectiveMinLag = 0.1f;

        for ( int i = 0; i < list.Count; i++ ) {
            EntityClientUpdateStatusEntry entry = list[i];
            PlayerAccount playerWithEntriesInMyList = entry.PlayerAccount;
            // Time since the last send builds up on every tick whether or not anything is sent.
            entry.SecondsSinceVeryLastTransmit += Game.Instance.GameDeltaTime;
            if ( ownerAccount != null && playerWithEntriesInMyList.PlayerPrimaryKeyID == ownerAccount.PlayerPrimaryKeyID 
                    && this.TypeData.ActorSubData.MonsterScale == MonsterScale.None ) {
                // The entry is removed and the index stepped back, so the element that moved into
                // slot i is not skipped.
                list.RemoveAt( i );
                i--;
                continue; //do not create status entries for entities you own that aren't MonsterScale! ALSO do not allow existing ones to continue
            }
            GameEntity playerEntity = playerWithEntriesInMyList.CurrentlyControlledEntity;
            // This second pass compares chunks by reference, unlike the ID match used when entries
            // are added.
            if ( playerEntity == null || playerEntity.CurrentChunk == null || playerEntity.CurrentChunk != curChunk ) {
                list.RemoveAt( i );
                i--;
                continue; //not relevant to this player
            }

            // The player's round-trip time is used as the minimum gap between sends, with a floor
            // of 0.1 seconds. For example, 0.04 becomes 0.1 while 0.25 stays 0.25.
            effectiveMinLag = NetworkServerWrapper.Instance.GetRoundTripTimeByConnectionIndex( playerWithEntriesInMyList.CurrentConnectionIndex, 0 );
            if ( effectiveMinLag < 0.10f )
                effectiveMinLag = 0.10f;
            
            bool hasBeenDirtied = entry.CalculateHasBeenDirtiedSinceLastTransmit( this );

            // A dirty entry is sent once the gap is exceeded. The gap is 1 second when the range
            // value between this entity and the player's entity exceeds 3072, and the round-trip
            // floor otherwise. For example, at 0.3 seconds since the last send with a 0.25 round
            // trip, a near player is sent the update while a far one waits.
            bool shouldTransmit = hasBeenDirtied && (
                ( Mat.VeryBasicWrongRange(curPoint,playerEntity.CurrentLocation) > 3072 )
                ? entry.SecondsSinceVeryLastTransmit > 1
                : entry.SecondsSinceVeryLastTransmit > effectiveMinLag
            );
            if ( shouldTransmit ) {
                playerWithEntriesInMyList.QueueEntityUpdateFromServerToClient( this );
                // The interval that just ended is kept as the previous gap, the timer restarts,
                // and the location, facing, Y direction and behavior index sent are saved as the
                // entry's snapshot.
                entry.SecondsSinceNextToLastTransmit = entry.SecondsSinceVeryLastTransmit;
                entry.SecondsSinceVeryLastTransmit = 0;

                entry.LastLocation = this.CurrentLocation;
                entry.LastFacing = this.ActorInstanceSubData.Facing;
                entry.LastTargetYDirection = this.ActorInstanceSubData.CalculateTargetYDirection();
                entry.LastBehaviorPatternIndex = this.CalculateCurrentAIBehaviorIndex();
            }
        }
    }
    
    /// <summary>
    /// Returns true only for static objects whose entrance definition array covers the index. For
    /// example, with 2 definitions, indexes 0 and 1 are true while 2 and -1 are false.
    /// </summary>
    public bool GetHasEntranceIndex( int EntranceIndex ) {
        if ( this.TypeData.Category != GameEntityCategory.StaticObject
          || this.TypeData.StaticObjectSubData.EntranceDefinitions == null
          || EntranceIndex < 0
          || this.TypeData.StaticObjectSubData.EntranceDefinitions.Length <= EntranceIndex )
            return false;
        return true;
    }
    
    /// <summary>
    /// Queues a ProcessChunkSwitch ability for this entity and asserts that the ability being
    /// processed allows this. A null chunk means the world map: IDs of -1 and the zero point are
    /// used, and SpawnPoint is ignored.
    /// </summary>
    public void EnqueueSwitchToChunk( Chunk Chunk, ZenmevelPoint SpawnPoint ) {
        if ( Game.Instance.IsInAbilityDeserializationOrProcessing == null )
            ZenmevelDebugging.ProcessAssertionFailure( "GameEntity.EnqueueSwitchToChunk called while Game.Instance.IsInAbilityDeserializationOrProcessing == null!" );
        
        if ( !Game.Instance.IsInAbilityDeserializationOrProcessing.Ability.GetEffectiveTypeData().CanQueueProcessChunkSwitchAbilityUse )
            ZenmevelDebugging.ProcessAssertionFailure( "GameEntity.EnqueueSwitchToChunk called while !Game.Instance.IsInAbilityDeserializationOrProcessing.TypeData.CanQueueProcessChunkSwitchAbilityUse!" );

        QueuedAbilityUse queueUp = QueuedAbilityUse.Create( this.PrimaryKeyID, Ability.Create(AbilityType.ProcessChunkSwitch) );
        if ( Chunk == null ) { //going to world map
            queueUp.TargetRegionID = -1;
            queueUp.TargetChunkID = -1;
            queueUp.TargetPoint = ZenmevelPoint.ZeroZeroPoint;
        } else { //going to settlement
            queueUp.TargetRegionID = Chunk.RegionPrimaryKeyID;
            queueUp.TargetChunkID = Chunk.ChunkPrimaryKeyID;
            queueUp.TargetPoint = SpawnPoint;
        }
        
        Game.Instance.QueueAbilityUse( queueUp );
    }

    /// <summary>
    /// Moves this entity into the chunk, or onto the world map when Chunk is null, at SpawnPoint.
    /// Ability processing must allow chunk changes, except that a client may apply queued switches
    /// to other players' entities but never to its own local player.
    /// </summary>
    public void ActuallyPerformSwitchToChunk( Chunk Chunk, ZenmevelPoint SpawnPoint, AbilityUseResult Result ) {
        if ( Game.Instance.IsInAbilityDeserializationOrProcessing == null )
            ZenmevelDebugging.ProcessAssertionFailure( "GameEntity.ActuallyPerformSwitchToChunk called while Game.Instance.IsInAbilityDeserializationOrProcessing == null!" );
        
        if ( !Game.Instance.IsInAbilityDeserializationOrProcessing.Ability.GetEffectiveTypeData().CanActuallyChangeWhichChunkAPlayerEntityIsIn ) {
            switch ( Game.Instance.ProcessMode ) {
                case ProcessMode.SinglePlayer:
                case ProcessMode.MultiplayerServer:
                    ZenmevelDebugging.ProcessAssertionFailure( "GameEntity.ActuallyPerformSwitchToChunk called while !Game.Instance.IsInAbilityDeserializationOrProcessing.CanActuallyChangeWhichChunkAPlayerEntityIsIn in SinglePlayer/Server case." );
                    break;
                case ProcessMode.MultiplayerClient:
                    if ( !Game.Instance.IsInAbilityDeserializationOrProcessing.Ability.GetEffectiveTypeData().CanQueueProcessChunkSwitchAbilityUse ) {
                        ZenmevelDebugging.ProcessAssertionFailure( "GameEntity.ActuallyPerformSwitchToChunk called while !Game.Instance.IsInAbilityDeserializationOrProcessing.CanActuallyChangeWhichChunkAPlayerEntityIsIn and !CanQueueProcessChunkSwitchAbilityUse in Client case." );
                    } else {
                        //you can queue chunk switching for other players, but not locally :)
                        PlayerAccount ownerAccount = this.GetAssociatedPlayerAccount();
                        if ( ownerAccount != null && ownerAccount.PlayerPrimaryKeyID == Game.Instance.LocalPlayerAccount.PlayerPrimaryKeyID )
                            ZenmevelDebugging.ProcessAssertionFailure( "GameEntity.ActuallyPerformSwitchToChunk called while !Game.Instance.IsInAbilityDeserializationOrProcessing.CanActuallyChangeWhichChunkAPlayerEntityIsIn in Client case for local player entity." );
                    }
                    break;
            }
        }

        // The world-map flag and the chunk are set before the location, so the spawn point is
        // applied in the destination.
        this.SetIsOnWorldMap( Chunk == null, false );
        this.SetCurrentChunk( Chunk, true, false );
        this.SetCurrentLocation( SpawnPoint, CollisionType.WithWorldFlexible, true );
        // Pending removal, the shrink-to-remove flag, the preemptive death fade and stop flags are
        // cleared and the scale reset to 1, so an entity marked as dying or removed comes back
        // whole in its new place.
        this.DoNotDirectlyCall_SetToBeRemovedNow( false );
        this.CurrentScaleSim = 1;
        this.ToBeRemovedAfterShrinks = false;
        this.DoPreemptiveFadeoutDueToDetectedDeath = false;
        this.DoPreemptiveStopSimAndRenderDueToDetectedDeath = false;
        if ( World.Instance.GetShouldMacrogrameBePrimarySimmedByThisProcess()
          && this.CurrentChunk != null && World.Instance.GetPlayerControllingEntity( this ) != null ) {
            MacrogameLocation settlement = this.CurrentChunk.GetSettlement();
            if ( this.CurrentChunk.Metadata != null ) {
                // Only ground-level settlement nodes are recorded as the owner's last visited
                // settlement, and only on the primary simming process for a player-controlled
                // entity.
                switch ( this.CurrentChunk.Metadata.DungeonNode.NodeType ) {
                    case DungeonNodeType.GroundLevelSettlement:
                        PlayerAccount ownerAccount = this.GetAssociatedPlayerAccount();
                        if ( ownerAccount != null ) {
                            ownerAccount.LastVisitedSettlementRegionID = this.CurrentChunk.Region.RegionPrimaryKeyID;
                            ownerAccount.LastVisitedSettlementChunkID = this.CurrentChunk.ChunkPrimaryKeyID;
                            Game.Instance.NeedToSaveWorldToDisk = true;
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        if ( Result != null )
            UnlockConditionTypeData.LogEntryToChunk( this.CurrentChunk, Result );

        // The location check runs last, after the chunk and all flags have been set.
        if ( this.CurrentChunk != null ) {
            // for entities that managed to teleport outside the wall; we don't want to strand these avatars out there.
            this.FindValidLocationIfInvalidAndPlayer();
        }
    }

    /// <summary>
    /// Tiles are 64 units tall, so shifting right by 6 gives the row, clamped to the chunk's
    /// height. For example, Y = 200 gives row 3, and Y = -5 gives -1, which is clamped to 0.
    /// Requires CurrentChunk to be non-null.
    /// </summary>
    public int GetTileRow() {
        int actualRow = this.CurrentLocation.Y >> 6; //the same thing as dividing by 64, but faster
        if ( actualRow < 0 )
            actualRow = 0; //should never happen
        if ( actualRow >= this.CurrentChunk.CurrentHeightInTiles )
            actualRow = this.CurrentChunk.CurrentHeightInTiles - 1; //should never happen
        return actualRow;
    }

    /// <summary>
    /// Works like GetTileRow on X, clamped to the chunk's width in tiles.
    /// </summary>
    public int GetTileCol() {
        int actualCol = this.CurrentLocation.X >> 6; //the same thing as dividing by 64, but faster
        if ( actualCol < 0 )
            actualCol = 0; //should never happen
        if ( actualCol >= this.CurrentChunk.CurrentWidthInTiles )
            actualCol = this.CurrentChunk.CurrentWidthInTiles - 1; //should never happen
        return actualCol;
    }

    /// <summary>
    /// Looks up the tile under the entity and, if that tile names a point-of-interest tile with
    /// both coordinates non-negative, returns that other tile. Otherwise it returns null, and it
    /// also returns null when there is no chunk.
    /// </summary>
    public Tile GetCurrentPointOfInterest() {
        Tile nullTile = null;

        if ( this.CurrentChunk == null )
            return nullTile;

        int col = this.GetTileCol();
        int row = this.GetTileRow();
        Tile tile = this.CurrentChunk.Tiles[row][col];
        if ( tile == null || tile.PointOfInterestEntityCol < 0 || tile.PointOfInterestEntityRow < 0 )
            return null;

        return this.CurrentChunk.Tiles[tile.PointOfInterestEntityRow][tile.PointOfInterestEntityCol];
    }

    /// <summary>
    /// Adds one tent at the entity's location for entities with character subdata, picking the tent
    /// type from a single roll. Rolls below 40 give Tent, 40 to 79 give Tent2, 80 to 86 give Tent3,
    /// 87 to 93 give Tent4, and anything higher gives Tent5. For example, a roll of 85 gives Tent3.
    /// </summary>
    public void AddToExtraEntitiesToSpawnList( List<Pair<ZenmevelPoint, GameEntityType>> ListToPopulate, MersenneTwister Random ) {
        if ( CharacterInstanceSubData == null )
            return;

        int randomRollResult = Random.Next( 0, 101 );

        if ( randomRollResult < 40 ) {
            ListToPopulate.Add( Pair<ZenmevelPoint, GameEntityType>.Create( CurrentLocation, GameEntityType.Tent ) );
        } else if ( randomRollResult < 80 ) {
            ListToPopulate.Add( Pair<ZenmevelPoint, GameEntityType>.Create( CurrentLocation, GameEntityType.Tent2 ) );
        } else if ( randomRollResult < 87 ) {
            ListToPopulate.Add( Pair<ZenmevelPoint, GameEntityType>.Create( CurrentLocation, GameEntityType.Tent3 ) );
        } else if ( randomRollResult < 94 ) {
            ListToPopulate.Add( Pair<ZenmevelPoint, GameEntityType>.Create( CurrentLocation, GameEntityType.Tent4 ) );
        } else {
            ListToPopulate.Add( Pair<ZenmevelPoint, GameEntityType>.Create( CurrentLocation, GameEntityType.Tent5 ) );
        }
    }
}
