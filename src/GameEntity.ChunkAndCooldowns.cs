using System;
using System.Collections.Generic;
using Zenmevel.Universal;

public partial class GameEntity
{
    #region Effective Tiers
    /// <summary>
    /// This is the tier the NPC should use for its stats. It is calculated dynamically, and some actors don't have a tier at all, and therefore won't be using it </summary>
    public int GetEffectiveTier()
    {
        // Entities with no actor instance data, ones that can be NPCs, and player characters
        // always use tier 1 here.
        if ( ActorInstanceSubData == null || TypeData.ActorSubData.GetCanBeNPC( true, true ) || PlayerCharacterInstanceSubData != null )
            return 1;

        if ( TypeData.ActorSubData.MonsterAllyType == MonsterAllyType.Summon )
        {
            //we expect OverridingTier to be set for this
            if ( ActorInstanceSubData.OverridingTier > 1 ) return ActorInstanceSubData.OverridingTier;
            else return 1;
        }
        else if ( TypeData.ActorSubData.MonsterAllyType == MonsterAllyType.Minion
                || TypeData.ActorSubData.GetCanBeNPC( false, false ) )
        {
            // Minions and the other NPC-capable actors follow the continent tier, even when not
            // currently inside a chunk.
            Continent continent = this.GetContinentIAmOnEvenIfNotInChunk();
            if ( continent != null )
                return continent.GetCurrentContinentTier();
            else
                return 1;
        }
        else
        {
            // Counts as a monster if it has a spawner type, a nonzero monster scale, or is a
            // monster spell.
            bool isMonster = ( TypeData.ActorSubData.MonsterSpawnerType > 0 || TypeData.ActorSubData.MonsterScale != 0 || TypeData.ActorSubData.IsMonsterSpell );
            if ( !isMonster )
            {
                //if it's not a monster, only an overriding tier can lift it above tier 1
                if ( ActorInstanceSubData.OverridingTier > 1 ) return ActorInstanceSubData.OverridingTier;
                else return 1;
            }
            // An entity with no chunk is treated as standing in a tier 1 chunk.
            int chunkTier = ( CurrentChunk == null ) ? 1 : CurrentChunk.GetEffectiveChunkTier();
            // The stronger of the override and the chunk tier wins. For example, an override of 5
            // in a tier 3 chunk gives 5, and an override of 2 in the same chunk gives 3.
            if ( ActorInstanceSubData.OverridingTier > chunkTier )
            {
                //if we're stronger than the chunk, choose that tier. You take the strongest.
                return ActorInstanceSubData.OverridingTier;
            }
            return chunkTier;
        }
    }    

    private float MultiplyStatValueForEffectiveTier( float Value )
    {
        int tier = this.GetEffectiveTier();
        // Tiers of 1 or below leave the value unscaled and never call the tier multiplier.
        if ( tier <= 1 ) return Value;
        return Configuration.MultiplyForTier( Value, tier );
    }

    
    /// <summary> Remember to set this to a valid value first for MaximumBaseScaleSim. </summary>
    public float GetEffectiveMaxScaleSim()
    {
        if ( this.CharacterInstanceSubData == null ) return this.MaximumBaseScaleSim;
        // The result is the lower of the base cap and the cap imposed by ongoing conditions, so
        // conditions can only shrink the maximum.
        if ( this.CharacterInstanceSubData.MaximumScaleSimFromOngoingConditions < this.MaximumBaseScaleSim )
             return this.CharacterInstanceSubData.MaximumScaleSimFromOngoingConditions;
        return this.MaximumBaseScaleSim;
    }
    #endregion

    #region bonus element modifiers
    public int GetBonusElementalModifierFromOngoingConditions( MagicElement Element )
    {
        // A missing array means no condition has added a bonus yet, so every element reads as 0.
        if ( this.BonusElementalModifiersFromOngoingConditions == null ) return 0;
        return this.BonusElementalModifiersFromOngoingConditions[ (int)Element ];
    }

    public void AddToBonusElementalModifierFromOngoingConditions( MagicElement Element, int Value )
    {
        if ( this.BonusElementalModifiersFromOngoingConditions == null )
            this.BonusElementalModifiersFromOngoingConditions = new int[(int)MagicElement.Length];
        this.BonusElementalModifiersFromOngoingConditions[(int)Element] += Value; 
    }
    #endregion

    #region absence
    /// <summary> This is fairly straightfoward, but a lot of code needs to check it, so we want to make sure we handle absenteeism and such consistently. </summary>
    public bool GetIsConsideredAbsentFromChunk( AbsenteeType AbsenteeType )
    {
        switch ( AbsenteeType )
        {
            #region
            // These two kinds return before the shared checks below, so the entity is never
            // considered absent for them, even while being removed or not yet appeared.
            case AbsenteeType.CollisionsWhereIShouldNotGoThroughSolidWallsAndStuff:
            case AbsenteeType.ExistingAbilityCompletions:
                return false;
            #endregion
            #region
            case AbsenteeType.Display:
                // The locally controlled entity is never hidden for display outside the server and
                // the game-start state, because it drives what the chunk shows.
                if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerServer && Game.Instance.RunStatus != RunStatus.GameStart && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity == this )
                {
                    //never hide the entity that will display the chunk during normal sim and render!
                    return false;
                }
                // A detected death with the entity shrunk to zero or below hides it immediately,
                // ahead of server confirmation.
                if ( this.DoPreemptiveFadeoutDueToDetectedDeath && this.CurrentScaleSim <= 0f )
                    return true;
                break;
            #endregion
            #region CollisionsWhereOtherEntitiesShouldNotBeBlockedByMe
            case AbsenteeType.CollisionsWhereOtherEntitiesShouldNotBeBlockedByMe:
                 if ( this.DoPreemptiveFadeoutDueToDetectedDeath && this.CurrentScaleSim <= 0f )
                    return true;
                     break; 
            #endregion
            #region
            case AbsenteeType.FullSimulationChecking:
            case AbsenteeType.MostPessimisticForTargeting:
            case AbsenteeType.MostPessimisticForMinimap:
                if ( this.DoPreemptiveFadeoutDueToDetectedDeath && this.CurrentScaleSim <= 0f )
                    return true;
                // A value of 0 or more means the server has processed the death, and -1 or below
                // means it has not.
                if ( this.SecondsSinceDeathByProcessedByServer >= 0 )
                    return true;
                break;
            #endregion
            #region
            case AbsenteeType.LessPessimisticForSimulationWaitsToHearFromServer:
                if ( this.SecondsSinceDeathByProcessedByServer >= 0 )
                    return true;
                break;
            #endregion
        }
        // The remaining checks are shared by every kind reached through a break, including any
        // kind not listed in the switch.
        if ( this.DoNotSetDirectly_ToBeRemovedNow || ToBeRemovedAfterShrinks ) return true;
        if ( this.IsPulledOutOfTime ) return true;
        if ( this.ActorInstanceSubData != null && ActorInstanceSubData.TimeLeftBeforeAppearing > 0f )
            return true;
        // A child is absent whenever its parent is absent under the same kind, and this is checked
        // recursively up the chain.
        if ( parentEntity != null && parentEntity.GetIsConsideredAbsentFromChunk( AbsenteeType )  )
            return true;
        if ( this.DoPreemptiveStopSimAndRenderDueToDetectedDeath )
            return true;
        return false;
    } 
    #endregion

    #region Resend Thresholds
    public struct ResendThresholdEntry
    {
        public Ability Ability;
        public float RemainingTimeUntilResendIsAllowed;
    }
    public bool GetHasRemainingResendThresholdGreaterThanZero( Ability Ability )
    {
        if ( ResendThresholds == null ) return false;
        ResendThresholdEntry resendThresholdEntry;
        for ( int i = 0; i < ResendThresholds.Count; i++ )
        {
            resendThresholdEntry = ResendThresholds[ i ];

            // Any matching entry with time left blocks a resend. Since expired entries are pruned
            // each update, an entry's mere presence usually means it is blocking.
            if ( resendThresholdEntry.Ability.GetIsSameAbilityAs( Ability )
                && resendThresholdEntry.RemainingTimeUntilResendIsAllowed > 0f )
            {
                //if we find one that's matching, and it's greater than zero, then return true
                return true;//this means it's not ready yet
            }
        }
        return false;
    }
    private void UpdateResendThresholds()
    {
        if ( ResendThresholds == null ) return;
        ResendThresholdEntry resendThresholdEntry;
        for ( int i = 0; i < ResendThresholds.Count; i++ )
        {
            resendThresholdEntry = ResendThresholds[ i ];
            // The entry is a struct, so the decremented copy must be written back, or the
            // countdown would be lost.
            resendThresholdEntry.RemainingTimeUntilResendIsAllowed = resendThresholdEntry.RemainingTimeUntilResendIsAllowed - Game.Instance.GameDeltaTime;//then count down the time
            //and re-write it... because it's a struct
            ResendThresholds[ i ] = resendThresholdEntry;
            // Expired entries are dropped, and i steps back so the next entry, now at index i, is
            // still processed.
            if ( resendThresholdEntry.RemainingTimeUntilResendIsAllowed <= 0f )
            {
                //if it's less than zero, then get rid of it because it's no longer relevant in any way
                ResendThresholds.RemoveAt( i );
                i--; //allow for the removal to be processed on this list
            }
        }
    }
    public void StartResendThresholdFor( Ability Ability )
    {
        if ( ResendThresholds == null ) ResendThresholds = new List<ResendThresholdEntry>();
        float resendThreshold = Ability.TypeData.ResendThresholdInSeconds;
        // A threshold of zero or less means the ability has no resend limit, so no entry is made.
        if ( resendThreshold <= 0f ) return;//do nothing
        ResendThresholdEntry resendThresholdEntry;//reuse for less GC
        for ( int i = 0; i < ResendThresholds.Count; i++ )
        {
            resendThresholdEntry = ResendThresholds[ i ];
            // Only one entry per ability is kept. A restart keeps the longer of the remaining and
            // new threshold, so a shorter resend never cuts the wait.
            if ( resendThresholdEntry.Ability.GetIsSameAbilityAs( Ability ) )
            {
                //if we already have one for this ability, reset it to the higher of the two and return

                if ( resendThresholdEntry.RemainingTimeUntilResendIsAllowed < resendThreshold )
                {
                    resendThresholdEntry.RemainingTimeUntilResendIsAllowed = resendThreshold;
                    ResendThresholds[ i ] = resendThresholdEntry;//have to re-write it, since it's a struct
                                                                 //no other fields need updating
                }
                return;
            }
        }
        resendThresholdEntry.Ability = Ability;
        resendThresholdEntry.RemainingTimeUntilResendIsAllowed = resendThreshold;
        ResendThresholds.Add( resendThresholdEntry );
    } 
    #endregion

    #region CurrentChunk
    public Chunk CurrentChunk
    {
        get
        {
            return this.currentChunk;
        }
    }
    public void SetCurrentChunk( Chunk NewChunk, bool UseCrossChunkFadesAndLoadingIfNeeded, bool FadeInOnly )
    {
        // Re-setting the same chunk is a no-op, so the cleanup, hints and invincibility below
        // don't repeat.
        if ( currentChunk == NewChunk ) return;

        if ( this.ActorInstanceSubData != null )
        {
            this.ActorInstanceSubData.PointHasBeenFallingSince = -1;
            this.RemoveAnyInstancesOfCondition( OngoingConditionType.StormDash );
            this.RemoveAnyInstancesOfCondition( OngoingConditionType.RideTheLightning );
        }
        // The spatial partitioning point is reset so the next partition update treats this as a
        // fresh placement.
        this.lastSpatialPartitioningPoint = ZenmevelPoint.ZeroZeroPoint;

        if ( currentChunk != null )
        {
            if ( currentChunk.ShouldBeDumpedFromMemory )
                ZenmevelDebugging.ProcessAssertionFailure( "SetCurrentChunk: currentChunk's ShouldBeDumpedFromMemory flag is set!" );

            currentChunk.GameEntities.Remove( this );
            // The ID map entry is removed only when present.
            if ( currentChunk.GameEntitiesByID.ContainsKey( this.PrimaryKeyID ) )
                currentChunk.GameEntitiesByID.Remove( this.PrimaryKeyID );
        }

        // Fades, loading and hints only happen on a client for the locally controlled entity after
        // game start, and only when the caller asks for them.
        if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerServer
                && Game.Instance.RunStatus != RunStatus.GameStart
                && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity == this
                && UseCrossChunkFadesAndLoadingIfNeeded )
        {
            Game.Instance.WaitUntilAllAssetsAreLoadedBeforeTryingToDraw = true;
            // Only effects that are not already fading out are dropped. A fade-out in progress is
            // kept so the transition finishes.
            for ( int i = 0; i < Game.Instance.QueuedCrossChunkEffects.Count; i++ )
            {
                //remove prior queued effects. Not going to be any time for them to become relevant
                if ( !Game.Instance.QueuedCrossChunkEffects[ i ].IsFadingOut )
                {
                    Game.Instance.QueuedCrossChunkEffects.RemoveAt( i );
                    i--;//decrement so we handle removal
                }
            }
            Game.Instance.QueuedCrossChunkEffects.Add( new CrossChunkEffect( NewChunk, false ) );

            // This hint fires only when the new chunk is above the continent tier and also above
            // the chunk being left. Coming from no chunk counts as rising.
            if ( NewChunk != null
                    && NewChunk.Region != null
                    && NewChunk.Region.SuperRegion != null
                    && NewChunk.Region.SuperRegion.Continent != null
                    && NewChunk.GetEffectiveChunkTier() > NewChunk.Region.SuperRegion.Continent.GetCurrentContinentTier()
                    && ( this.currentChunk == null || this.currentChunk.GetEffectiveChunkTier() < NewChunk.GetEffectiveChunkTier() ) )
            {
                this.PopUpOptOutDoNotWorryMessageIfLocalPlayer( OptOutType.PlayerJustEnteredOfHigherTierThanContinentAndHigherTierThanPreviousChunk );
            }
            // The windstorm hint fires only when arriving from no chunk, which is the world map or
            // initial placement.
            if ( this.currentChunk == null && NewChunk != null && NewChunk.Region != null && NewChunk.Region.GetIsHavingWindEvent() )
            {
                this.PopUpOptOutDoNotWorryMessageIfLocalPlayer( OptOutType.PlayerJustEnteredRegionWithAWindstorm );
            }
            if ( NewChunk != null && NewChunk.Metadata != null && NewChunk.Metadata.DungeonNode.NodeType == DungeonNodeType.GroundLevelSettlement )
            {
                this.PopUpOptOutDoNotWorryMessageIfLocalPlayer( OptOutType.PlayerJustEnteredASettlement );
            }
            if ( NewChunk != null && NewChunk.CalculateIsCompletelyDarkRoomForLocalPlayerNonSim() )
            {
                this.PopUpOptOutDoNotWorryMessageIfLocalPlayer( OptOutType.PlayerJustEnteredCompletelyDarkRoomWithNoLightEnchant );
            }
            if ( NewChunk != null
                    && NewChunk.Metadata != null
                    && NewChunk.Metadata.DungeonNode.GetIsMissionStagingAreaNode() )
            {
                Mission mission = null;
                if ( NewChunk.Region != null && NewChunk.Region.SuperRegion != null && NewChunk.Region.SuperRegion.Continent != null )
                    mission = NewChunk.Region.SuperRegion.Continent.GetMissionByID( NewChunk.Metadata.DungeonNode.Dungeon.ParentMissionID );
                if ( mission != null )
                {
                    if ( mission.CreationType == MissionCreationType.SecretGeneral )
                        this.PopUpOptOutDoNotWorryMessageIfLocalPlayer( OptOutType.PlayerJustEnteredSecretMissionArea );
                    else
                        this.PopUpOptOutDoNotWorryMessageIfLocalPlayer( OptOutType.PlayerJustEnteredMissionArea );

                    if ( mission.TypeData.DisplayPopupUponEntryLocaKeySuffix != "" )
                        Popup.Instance.Show(
                            Language.Current.GetValue( "MissionPopup_Header_" + mission.TypeData.DisplayPopupUponEntryLocaKeySuffix ),
                            Language.Current.GetValue( "MissionPopup_Explanation_" + mission.TypeData.DisplayPopupUponEntryLocaKeySuffix ),
                                        false,//popup_InformationOnly
                                        OptOutType.None );//opt out type
                }
            }
            // The interior hint fires once per dungeon: when entering an interior from outside, or
            // from a different dungeon, and only when the dungeon belongs to no mission.
            if ( NewChunk != null && NewChunk.Metadata != null
                && NewChunk.Metadata.DungeonNode.Dungeon.IsInterior
                && ( currentChunk == null
                    || currentChunk.Metadata == null
                    || currentChunk.Metadata.DungeonNode.Dungeon.DungeonID != NewChunk.Metadata.DungeonNode.Dungeon.DungeonID )
                && NewChunk.Metadata.DungeonNode.Dungeon.ParentMissionTypeID <= 0 )
            {
                bool isSpecial = false;
                switch ( NewChunk.Metadata.DungeonNode.Dungeon.Style )
                {
                    case DungeonGenerationStyle.InteriorEvilLieutenantMazeWithMultipleWings:
                    case DungeonGenerationStyle.InteriorEvilOverlordMazeWithMultipleWings:
                    case DungeonGenerationStyle.WarpGateInterior:
                        isSpecial = true;
                  break;
                }

                if ( !isSpecial )
                {
                    //if it's a default dungeon, explain it, because we're a lot less likely to have designed something there on purpose
                    this.PopUpOptOutDoNotWorryMessageIfLocalPlayer( OptOutType.PlayerJustEnteredInteriorThatIsNotLieutenantOrOverlord );
                }
            }
            // With a null NewChunk, this hint relies on the world-map flag already being set
            // before this call.
            if ( NewChunk == null && this.PlayerCharacterInstanceSubData != null && this.PlayerCharacterInstanceSubData.IsOnWorldMap_DoNotSetDirectly )
            {
                //entering the world map... keep in mind that this occurs really often, because we are always switching back and forth between entering interiors and W/E tiles
                this.PopUpOptOutDoNotWorryMessageIfLocalPlayer( OptOutType.PlayerJustEnteredWorldMap );
            }
            if ( NewChunk != null && NewChunk.Metadata != null )
            {
                // Transient player states during character creation would otherwise count as chunk
                // entries in the statistics.
                switch ( Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.TypeData.Type )
                {
                    //all of the below can get triggered when creating new players, so we want to ignore them
                    case GameEntityType.PlayerBonesGameNotYetPaused:
                    case GameEntityType.PlayerJustCreatedAccountIntermediateState:
                    case GameEntityType.PlayerBonesGamePaused:
                        break;
                    default:
                        StatisticSet.RecordChunkEntry( NewChunk.Metadata.DungeonNode.NodeType );
                        break;
                }
            }
        } 
        

        

        if ( NewChunk != null )
        {
            if ( NewChunk.ShouldBeDumpedFromMemory )
                ZenmevelDebugging.ProcessAssertionFailure( "SetCurrentChunk: NewChunk's ShouldBeDumpedFromMemory flag is set!" );
            // Wind and knockback are zeroed because their direction and rate belong to the old
            // chunk's space.
            if ( this.ActorInstanceSubData != null )
            {
                this.ActorInstanceSubData.WindblownRate = 0f;
                //it's fine to clear out the knockback rate if an actor travels between chunks, since they'd be pretty far
                //away from each other.
                this.ActorInstanceSubData.KnockbackAngle = 0f;
                this.ActorInstanceSubData.KnockbackRate = 0f;
            }
            // The flag is cleared so the new chunk registers a sim step before its next save.
            NewChunk.HasRunSimStepSinceLastSave = false;
            this.AddJustEnteredChunkInvincibilityIfPlayer( NewChunk );
            
            // This must stay after AddJustEnteredChunkInvincibilityIfPlayer, which reads the
            // previous visit time for NewChunk. Stamping the time first would make the elapsed
            // time about zero, so invincibility would never be granted.
            this.SetChunkLastVisitedTime( NewChunk );
            NewChunk.GameEntities.Add( this );
            // A duplicate ID is reported and not added. The entity is still in GameEntities, so
            // the two collections can disagree.
            if ( NewChunk.GameEntitiesByID.ContainsKey( this.PrimaryKeyID ) )
                ZenmevelDebugging.ProcessAssertionFailure( "Error in SetCurrentChunk: tried to add entity with ID that is already present! " + this.TypeData.Type + ":" + this.PrimaryKeyID );
            else
                NewChunk.GameEntitiesByID.Add( this.PrimaryKeyID, this );
            // Entering any chunk always leaves the world map.
            this.SetIsOnWorldMap( false, FadeInOnly );//always default to false, so that we won't be on world map if we're entering a chunk
        }

        // Any chunk change by a player-controlled entity marks the world for saving.
        if ( World.Instance.GetPlayerControllingEntity( this ) != null )
            Game.Instance.NeedToSaveWorldToDisk = true;

        if ( this.CharacterInstanceSubData != null && this.CharacterInstanceSubData.CurrentDialogue != null )
        {
            // The dialogue is bound to the chunk, so it is cleared on every change, including a
            // change to null.
            this.CharacterInstanceSubData.CurrentDialogue.Clear(); //config needs to be cleared any time the chunk changes
        }
        // currentChunk is assigned this late on purpose. The hint checks above compare the old
        // chunk (currentChunk) against NewChunk, for example for tier, windstorm and same-dungeon
        // checks, so assigning it earlier would break those comparisons.
        this.currentChunk = NewChunk;

        // Images are preloaded only for the locally controlled entity on a client, after
        // currentChunk points at the new chunk.
        if ( currentChunk != null && Game.Instance.ProcessMode != ProcessMode.MultiplayerServer && Game.Instance.RunStatus != RunStatus.GameStart && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity == this )
        {
            if ( currentChunk != null )
                currentChunk.PreloadChunkImages();
            this.PreloadAllImages();
        }
    }

    
    public bool CalculateIsCurrentlyAllowedToWarp()
    {
        // No chunk, which is the case on the world map, means warping is never allowed.
        if ( this.CurrentChunk == null ) return false;
        if ( this.CurrentChunk.Metadata.DungeonNode.NodeType == DungeonNodeType.InteriorWarpGate )
            return true;
        if ( GetCollidingEntityOfType( GameEntityType.WarpGateNoWater, GameEntityType.WarpGateWaterOrNon, GameEntityType.WarpGateWaterOnly ) != null )
            return true;
        return false;
    }
    public void AddJustEnteredChunkInvincibilityIfPlayer( Chunk NewChunk )
    {
        // Only player characters that can be NPCs go on. Their movement and jumps are reset on
        // every entry.
        if ( this.PlayerCharacterInstanceSubData == null || this.TypeData.ActorSubData == null || !this.TypeData.ActorSubData.GetCanBeNPC( true, true ) )
            return;

        this.ActorInstanceSubData.CurrentMovementRateX = 0f;
        this.ActorInstanceSubData.CurrentMovementRateY = 0f;
        //reset movement just in case
        this.ActorInstanceSubData.NumberOfJumpsUsed = 0;
        this.ActorInstanceSubData.TargetMovementDeltaY = 0f;
        this.ActorInstanceSubData.TargetMovementDeltaX = 0f;

        PlayerAccount PlayerAccount = this.GetAssociatedPlayerAccount();
        if ( PlayerAccount == null ) return;
        // On a multiplayer client, only the local player's own entity gets the condition, and
        // never during game start.
        if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerClient )
        {
            if ( Game.Instance.RunStatus == RunStatus.GameStart ) return;
            if ( PlayerAccount.PlayerPrimaryKeyID != Game.Instance.LocalPlayerAccount.PlayerPrimaryKeyID ) return;
        }
        // Any existing protection is cleared first, so a quick re-entry within 10 seconds ends up
        // with none.
        this.RemoveAnyInstancesOfCondition( OngoingConditionType.JustEnteredChunkInvincibility );

        switch ( this.TypeData.Type )
        {
            // Ghost and bones players never get entry protection.
            case GameEntityType.PlayerGhost:
            case GameEntityType.PlayerBonesGameNotYetPaused:
            case GameEntityType.PlayerBonesGamePaused:
                break;
            default:
                // The protection is only granted when this chunk was last visited more than 10
                // seconds ago. An unknown chunk reports a time one day back, so a first visit
                // always qualifies, while quickly bouncing back into a chunk does not.
                if ( ( DateTime.Now - this.GetChunkLastVisitedTime( NewChunk ) ).TotalSeconds > 10 )//this check is when we go back to a chunk, to decide if we even want to display
                {
                    if ( !this.GetHasCondition( OngoingConditionType.JustEnteredChunkInvincibility ) )
                        this.AddOngoingCondition( OngoingCondition.Create( OngoingConditionType.JustEnteredChunkInvincibility ) );
                }
                break;
        }
    }

    public DateTime GetChunkLastVisitedTime( Chunk C )
    {
        if ( this.PlayerCharacterInstanceSubData == null || this.TypeData.ActorSubData == null || !this.TypeData.ActorSubData.GetCanBeNPC( true, true ) || C == null )
            return DateTime.Now.AddDays( -1 ); //if we're not prepared for this entity to have a chunk visited time, just return a day ago

        int chunkID = C.ChunkPrimaryKeyID;
        int count = this.PlayerCharacterInstanceSubData.ChunkLastVisitedTimes.Count;
        Pair<int, DateTime> ChunkDatePair;
        for ( int i = 0; i < count; i++ )
        {
            ChunkDatePair = this.PlayerCharacterInstanceSubData.ChunkLastVisitedTimes[ i ];
            if ( ChunkDatePair.LeftItem == chunkID )
                return ChunkDatePair.RightItem;
        }
        return DateTime.Now.AddDays( -1 );//if we can't find it, just assume that it was a day ago
    }

    public void SetChunkLastVisitedTime( Chunk C )
    {
        if ( this.PlayerCharacterInstanceSubData == null || this.TypeData.ActorSubData == null || !this.TypeData.ActorSubData.GetCanBeNPC( true, true ) )
            return; //do nothing, since this entity has no last visited times

        int chunkID = C.ChunkPrimaryKeyID;
        //Remove entries that are stale
        Pair<int, DateTime> ChunkDatePair;
        for ( int i = 0; i < this.PlayerCharacterInstanceSubData.ChunkLastVisitedTimes.Count; i++ )
        {
            ChunkDatePair = this.PlayerCharacterInstanceSubData.ChunkLastVisitedTimes[ i ];
            // Entries for other chunks older than 10 seconds are pruned, since only the 10-second
            // window in AddJustEnteredChunkInvincibilityIfPlayer ever reads them. The entry for
            // this chunk is kept so it can be refreshed below.
            if ( ChunkDatePair.LeftItem != chunkID
                && ( DateTime.Now - ChunkDatePair.RightItem ).TotalSeconds > 10 )
            {
                this.PlayerCharacterInstanceSubData.ChunkLastVisitedTimes.RemoveAt( i );
                i--;
            }
        }
        for ( int i = 0; i < this.PlayerCharacterInstanceSubData.ChunkLastVisitedTimes.Count; i++ )
        {
            ChunkDatePair = this.PlayerCharacterInstanceSubData.ChunkLastVisitedTimes[ i ];
            if ( ChunkDatePair.LeftItem == chunkID )
            {
                ChunkDatePair.RightItem = DateTime.Now;
                this.PlayerCharacterInstanceSubData.ChunkLastVisitedTimes[ i ] = ChunkDatePair;
                return;
            } //rewrite it with the newer version
        }
        //Otherwise... add it
        this.PlayerCharacterInstanceSubData.ChunkLastVisitedTimes.Add( Pair<int, DateTime>.Create( chunkID, DateTime.Now ) );
    }
    #endregion

    public void SetIsOnWorldMap( bool ShouldGoToWorldMap, bool FadeInOnly )
    {
        if ( this.PlayerCharacterInstanceSubData == null ) return;
        this.PlayerCharacterInstanceSubData.IsOnWorldMap_DoNotSetDirectly = ShouldGoToWorldMap;

        if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerServer
                && Game.Instance.RunStatus != RunStatus.GameStart
                && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity == this
                && ShouldGoToWorldMap )
        {
            Game.Instance.WaitUntilAllAssetsAreLoadedBeforeTryingToDraw = true;
            for ( int i = 0; i < Game.Instance.QueuedCrossChunkEffects.Count; i++ )
            {
                //remove prior queued effects. Not going to be any time for them to become relevant
                if ( !Game.Instance.QueuedCrossChunkEffects[ i ].IsFadingOut )
                {
                    Game.Instance.QueuedCrossChunkEffects.RemoveAt( i );
                    i--;//decrement so we handle removal
                }
            }
            // A null target means the world map. The full fade is used rather than fade-in only.
            Game.Instance.QueuedCrossChunkEffects.Add( new CrossChunkEffect( null, false ) ); //null, so we go to the world map... and no fadeInOnly... because we want the full thing on the face reveal
        }

        if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerServer
                && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity == this
                && ShouldGoToWorldMap )
        {
            //if we're entering the world map, we want to unload all the crap that we have loaded in

            Game.Instance.ShouldUnloadImagesOnNextWorldMapLoad = true; //this will be checked later, not directly called, so that we have a better shot at avoiding hits
        }
    }

    #region Cooldowns
    public bool GetIsStillOnCooldown( AbilityTypeData AbilityTypeData )
    {
        if ( AbilityTypeData == null || AbilityTypeData.Cooldowns == null ) return false;
        if ( ActorInstanceSubData == null || ActorInstanceSubData.Cooldowns == null ) return false;

        AbilityTypeCooldownEntry Cooldown;
        CooldownListEntry CooldownListEntry;
        for ( int i = 0; i < AbilityTypeData.Cooldowns.Length; i++ )
        {
            Cooldown = AbilityTypeData.Cooldowns[ i ];
            for ( int j = 0; j < this.ActorInstanceSubData.Cooldowns.Count; j++ )
            {
                CooldownListEntry = this.ActorInstanceSubData.Cooldowns[ j ];
                if ( CooldownListEntry.CooldownType == Cooldown.CooldownType )
                {
                    // Any matching type with time left blocks the ability.
                    if ( CooldownListEntry.RemainingCooldownUntilNextClear > 0 )
                        return true;
                }
            }
        }
        return false;
    }

    public bool GetIsStillOnCooldown( Ability BaseAbility )
    {
        CooldownListEntry Entry = this.GetMostSignificantCooldownEntry( BaseAbility );
        if ( Entry == null ) return false;
        return Entry.RemainingCooldownUntilNextClear > 0;
    }

    /// <summary> This takes the base ability, because of item-specific cooldowns, etc. It will automatically find any cooldowns on the item, the ability, on the related ability for a spell scroll or relic, or on the full-recharge base ability for a single-use item. </summary>
    public float GetCooldownPercentageFor( Ability BaseAbility )
    {
        //given an AbilityTypeData and the ParentEntity... 
        //we want to find the entry in this.Cooldowns that matches 
        if ( ActorInstanceSubData == null || ActorInstanceSubData.Cooldowns == null ) return 1f;
        CooldownListEntry Entry = this.GetMostSignificantCooldownEntry( BaseAbility );
        if ( Entry != null )
        {
            // This is the fraction of the cooldown still remaining. For example, 3s remaining out
            // of a highest of 6s since the last clear gives 0.5. A null entry yields 1f, which the
            // caller treats as full.
            return Entry.RemainingCooldownUntilNextClear / Entry.HighestRemainingCooldownSinceLastClear;
        } //full, if no cooldown
        else
            return 1f;
    }

    /// <summary> This takes the base ability, because of item-specific cooldowns, etc. It will automatically find any cooldowns on the item, the ability, on the related ability for a spell scroll or relic, or on the full-recharge base ability for a single-use item. </summary>
    public CooldownListEntry GetMostSignificantCooldownEntry( Ability BaseAbility )
    {
        //given an AbilityTypeData and the ParentEntity... 
        //we want to find the entry in this.Cooldowns that matches 
        if ( ActorInstanceSubData == null || ActorInstanceSubData.Cooldowns == null ) return null;
        // Abilities flagged to skip cooldowns report none, so they are never blocked or shown as
        // cooling.
        if ( BaseAbility.TypeData.ExplcitlyDoesNotCheckCooldowns ) return null;
        CooldownListEntry FoundEntry = null;
        AbilityTypeCooldownEntry TypeEntryCooldown;
        CooldownListEntry CurrentEntryCooldown;
        for ( int i = 0; i < BaseAbility.TypeData.Cooldowns.Length; i++ )
        {
            TypeEntryCooldown = BaseAbility.TypeData.Cooldowns[ i ];
            for ( int j = 0; j < ActorInstanceSubData.Cooldowns.Count; j++ )
            {
                CurrentEntryCooldown = ActorInstanceSubData.Cooldowns[ j ];
                if ( CurrentEntryCooldown.CooldownType == TypeEntryCooldown.CooldownType )
                {
                    // Among all matching cooldown types from every source, the entry with the most
                    // remaining time wins. That is what the UI and GetIsStillOnCooldown treat as
                    // the blocking cooldown.
                    if ( FoundEntry == null || FoundEntry.RemainingCooldownUntilNextClear < CurrentEntryCooldown.RemainingCooldownUntilNextClear )
                    {
                        FoundEntry = CurrentEntryCooldown;
                    }
                }
            }
        }
        if ( BaseAbility.RelatedItem != null )
        {
            Ability ItemsAbility = BaseAbility.RelatedItem.GetAssociatedAbility();
            // When the item's own ability is the base ability, its cooldowns were already scanned
            // above, so scanning them again is skipped.
            if ( ItemsAbility != BaseAbility )
            {
                for ( int i = 0; i < ItemsAbility.TypeData.Cooldowns.Length; i++ )
                {
                    TypeEntryCooldown = ItemsAbility.TypeData.Cooldowns[ i ];
                    for ( int j = 0; j < ActorInstanceSubData.Cooldowns.Count; j++ )
                    {
                        CurrentEntryCooldown = ActorInstanceSubData.Cooldowns[ j ];
                        if ( CurrentEntryCooldown.CooldownType == TypeEntryCooldown.CooldownType )
                        {
                            if ( FoundEntry == null || FoundEntry.RemainingCooldownUntilNextClear < CurrentEntryCooldown.RemainingCooldownUntilNextClear )
                            {
                                FoundEntry = CurrentEntryCooldown;
                            }
                        }
                    }
                }
            }
            // Scrolls and ability objects also share the cooldowns of the ability they perform,
            // looked up through its reference instance.
            if ( ( BaseAbility.TypeData.BaseType == AbilityType.UseSpellScroll
                    || BaseAbility.TypeData.BaseType == AbilityType.UseInfiniteAbilityObject
                    || BaseAbility.TypeData.BaseType == AbilityType.UseSingleUseAbilityObject )
                    && BaseAbility.RelatedItem.CanBeUsedToPerformAbility != AbilityType.None )
            {
                ItemsAbility = AbilityTypeData.GetNonSimReferenceInstanceFor( BaseAbility.RelatedItem.CanBeUsedToPerformAbility );
                for ( int i = 0; i < ItemsAbility.TypeData.Cooldowns.Length; i++ )
                {
                    TypeEntryCooldown = ItemsAbility.TypeData.Cooldowns[ i ];
                    for ( int j = 0; j < ActorInstanceSubData.Cooldowns.Count; j++ )
                    {
                        CurrentEntryCooldown = ActorInstanceSubData.Cooldowns[ j ];
                        if ( CurrentEntryCooldown.CooldownType == TypeEntryCooldown.CooldownType )
                        {
                            if ( FoundEntry == null || FoundEntry.RemainingCooldownUntilNextClear < CurrentEntryCooldown.RemainingCooldownUntilNextClear )
                            {
                                FoundEntry = CurrentEntryCooldown;
                            }
                        }
                    }
                }
            }
            if ( BaseAbility.RelatedItem.TypeData.ItemSpecificCooldowns != null )
            {
                //this can check cooldowns for a base ItemTypeData, not just for the actual item, because we have item-specific cooldowns
                for ( int i = 0; i < BaseAbility.RelatedItem.TypeData.ItemSpecificCooldowns.Length; i++ )
                {
                    TypeEntryCooldown = BaseAbility.RelatedItem.TypeData.ItemSpecificCooldowns[ i ];
                    for ( int j = 0; j < ActorInstanceSubData.Cooldowns.Count; j++ )
                    {
                        CurrentEntryCooldown = ActorInstanceSubData.Cooldowns[ j ];
                        if ( CurrentEntryCooldown.CooldownType == TypeEntryCooldown.CooldownType )
                        {
                            if ( FoundEntry == null || FoundEntry.RemainingCooldownUntilNextClear < CurrentEntryCooldown.RemainingCooldownUntilNextClear )
                            {
                                FoundEntry = CurrentEntryCooldown;
                            }
                        }
                    }
                }
            }
        }
        return FoundEntry;
    }

    public void UpdateCooldowns()
    {
        if ( ActorInstanceSubData == null || ActorInstanceSubData.Cooldowns == null ) return;
        CooldownListEntry CurrentEntry;
        for ( int i = 0; i < ActorInstanceSubData.Cooldowns.Count; i++ )
        {
            // CooldownListEntry is written back after the change, which also covers it being a
            // value type.
            CurrentEntry = ActorInstanceSubData.Cooldowns[ i ];
            CurrentEntry.RemainingCooldownUntilNextClear -= Game.Instance.GameDeltaTime;//then count down the time
            ActorInstanceSubData.Cooldowns[ i ] = CurrentEntry;
            // Expired entries are removed and i steps back so the element shifted into slot i is
            // not skipped. A zero or negative entry therefore never reaches the percentage
            // division.
            if ( CurrentEntry.RemainingCooldownUntilNextClear <= 0 )
            {
                //if it's less than zero, then get rid of it because it's no longer relevant in any way
                ActorInstanceSubData.Cooldowns.RemoveAt( i );
                i--; //allow for the removal to be processed on this list
            }
        }
    }

    public void StartCooldownFor( Ability Ability, float CooldownMultiplier )
    {
        if ( ActorInstanceSubData == null ) return;
        if ( ActorInstanceSubData.Cooldowns == null ) ActorInstanceSubData.Cooldowns = new List<CooldownListEntry>();

        // Flagged abilities never start cooldowns, matching GetMostSignificantCooldownEntry, which
        // never reports any for them.
        if ( Ability.TypeData.ExplcitlyDoesNotCheckCooldowns ) return;

        float Value;
        AbilityTypeCooldownEntry Cooldown;
        for ( int i = 0; i < Ability.TypeData.Cooldowns.Length; i++ )
        {
            Cooldown = Ability.TypeData.Cooldowns[ i ];
            Value = Cooldown.GetEffectiveCooldownFor( this, Ability.TypeData );
            // Zero or negative lengths are skipped, so they never create an entry that would be
            // removed on the next update anyway.
            if ( Value <= 0 ) continue; //Skip empty ones
            this.StartCooldownFor( Cooldown.CooldownType, Value * CooldownMultiplier );


        }
        if ( Ability.RelatedItem != null && Ability.RelatedItem.TypeData.ItemSpecificCooldowns != null )
        {
            for ( int i = 0; i < Ability.RelatedItem.TypeData.ItemSpecificCooldowns.Length; i++ )
            {
                Cooldown = Ability.RelatedItem.TypeData.ItemSpecificCooldowns[ i ];
                Value = Cooldown.GetEffectiveCooldownFor( this, Ability.TypeData );
                if ( Value <= 0 ) continue; //Skip empty ones
                this.StartCooldownFor( Cooldown.CooldownType, Value * CooldownMultiplier );
            }
        }
    }

    public void StartCooldownFor( CooldownType CooldownType, float CooldownLength )
    {
        bool isNPC = this.TypeData.ActorSubData != null && this.TypeData.ActorSubData.GetCanBeNPC( true, true );
        // The difficulty multipliers apply only to non-NPC entities. For example, a 4s cooldown
        // becomes 14s on Featherweight, 5s on Skilled, 4s on Hero and 2.4s on The Chosen One.
        if ( !isNPC )
        {
            switch ( World.Instance.CombatDifficulty )
            {
                case CombatDifficultyLevel.d1_Featherweight:
                    CooldownLength *= 3.5f; //!IMPORTANT To avoid player cooldown abuse!
                    break;
                case CombatDifficultyLevel.d2_Apprentice:
                    CooldownLength *= 2.5f; //!IMPORTANT To avoid player cooldown abuse!
                    break;
                case CombatDifficultyLevel.d3_Adept:
                    CooldownLength *= 1.5f; //!IMPORTANT To avoid player cooldown abuse!
                    break;
                case CombatDifficultyLevel.d4_Skilled:
                    CooldownLength *= 1.25f; //!IMPORTANT To avoid player cooldown abuse!
                    break;
                case CombatDifficultyLevel.d5_Hero:
                    break;//no changes from base
                case CombatDifficultyLevel.d6_MasterHero:
                    CooldownLength *= 0.8f;
                    break;
                case CombatDifficultyLevel.d7_TheChosenOne:
                    CooldownLength *= 0.6f;
                    break;
            }

        }
        bool FoundMatch = false;
        CooldownListEntry CurrentEntry;
        for ( int i = 0; i < ActorInstanceSubData.Cooldowns.Count; i++ )
        {
            CurrentEntry = ActorInstanceSubData.Cooldowns[ i ];
            if ( CurrentEntry.CooldownType == CooldownType )
            {
                // An existing cooldown is only ever raised, never shortened. The highest value is
                // tracked so GetCooldownPercentageFor has a denominator that doesn't shrink while
                // counting down.
                if ( CurrentEntry.RemainingCooldownUntilNextClear < CooldownLength )
                {
                    CurrentEntry.RemainingCooldownUntilNextClear = CooldownLength; //overwrite since it's higher
                    if ( CurrentEntry.HighestRemainingCooldownSinceLastClear < CooldownLength )
                        CurrentEntry.HighestRemainingCooldownSinceLastClear = CooldownLength; //also keep track of the highest value since the last check, for calculations in any ultimate UI
                }
                // The loop keeps scanning after a match, so every duplicate entry of the same type
                // is raised, not only the first.
                FoundMatch = true;
            }
        }
        // A new entry is added only when no entry of this type exists, which keeps one entry per
        // type in normal use.
        if ( !FoundMatch )
        {
            ActorInstanceSubData.Cooldowns.Add( CooldownListEntry.Create( CooldownType, CooldownLength ) );
        }
    }
    #endregion

    #region Starting Time To Live
    public float CalculateStartingTimeToLive( Chunk ForChunk )
    {
        // Non-actors return -1 as the starting time to live.
        if ( TypeData.ActorSubData == null ) return -1f;
        float Result = TypeData.ActorSubData.StartingTimeToLive;
        if ( ForChunk != null )
        {
            // The overrides are checked in priority order: small interior, then underground or
            // large interior, then surface. Only a positive override replaces the base value.
            if ( TypeData.ActorSubData.StartingTimeToLiveOverride_SmallInterior > 0 && ForChunk.CalculateIsSmallInterior() )
                Result = TypeData.ActorSubData.StartingTimeToLiveOverride_SmallInterior;
            else if ( TypeData.ActorSubData.StartingTimeToLiveOverride_UndergroundOrLargeInterior > 0 && ForChunk.CalculateIsUndergroundOrLargeInterior() )
                Result = TypeData.ActorSubData.StartingTimeToLiveOverride_UndergroundOrLargeInterior;
            else if ( TypeData.ActorSubData.StartingTimeToLiveOverride_Surface > 0 && ForChunk.Metadata.DungeonNode.Dungeon.IsGroundLevel )
                Result = TypeData.ActorSubData.StartingTimeToLiveOverride_Surface;
        }

        return Result;
    }
    #endregion
}
