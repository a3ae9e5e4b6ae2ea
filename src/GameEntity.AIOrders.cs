/*
 * Runs one AI step for an actor: it picks or keeps a behavior pattern, derives the effective AI
 * type, settles the chase target, chooses a ranged target and runs the telegraph countdown, then
 * works out a movement delta to queue. Results carry over between calls in ActorInstanceSubData
 * (behavior, PursuingTarget, FiringAtTarget, timers, path and wander point), so each call builds
 * on what the last one left. Stages are gated by this process's simulation role, so different
 * processes may run different parts of the same step. Movement leaves through
 * QueueMovementCommand, abilities through TryToBeginTelegraphingAbility, TryToUseAbility and
 * QueueAbilityUse, and many early returns skip every later stage for that call.
 */
using System;
using System.IO;
using ExcelLibrary.SpreadSheet;
using System.Linq;
using UnityEngine;

public partial class GameEntity {

    /// <summary>
    /// Advances several timers by Game.Instance.GameDeltaTime (behavior re-roll, telegraph
    /// countdown, path recheck, wander and jump timers), so running it more than once per tick ages
    /// them faster. Every early return below leaves stored targets and timers exactly as they were.
    /// </summary>
    public void CheckForAIOrders() {
        // Non-actors and actors lacking ActorInstanceSubData are skipped, since nearly every step
        // below reads or writes ActorInstanceSubData.
        if ( TypeData.Category != GameEntityCategory.Actor ) return;
        if ( ActorInstanceSubData == null ) return;

        // A type with no behavior patterns never acts, because everything after the pattern pick
        // needs a current behavior.
        if ( TypeData.ActorSubData.HasNoBehaviorPatterns ) return;
        // The pickup whitelist/blacklist test runs only when this process is not the multiplayer
        // server and the run is not at GameStart, and it checks the local player's account ID; an
        // excluded player means the whole AI step is skipped on this process.
        if ( TypeData.ActorSubData.UsesEitherWhitelistOrBlacklistForPickup && Game.Instance.ProcessMode != ProcessMode.MultiplayerServer && Game.Instance.RunStatus != RunStatus.GameStart && GetIsPlayerIDExcludedFromPickingThisUpByBlacklistOrWhitelist( Game.Instance.LocalPlayerAccount.PlayerPrimaryKeyID ) ) {
            //if you're excluded from picking this up, don't act like it can do whatever else it wants
            return;
        }

        //don't do AI in this case
        if ( this.GetIsDirectlyControlledByAnyPlayer() )
            return;

        // An entity counted as absent from its chunk for the NewAbilityUse absentee type gets no
        // AI this call.
        if ( this.GetIsConsideredAbsentFromChunk( AbsenteeType.NewAbilityUse ) )
            return;

        // On a process whose role may not propagate this entity's own movement updates, the method
        // returns here, so no targeting, attack or movement decision is made locally.
        if ( !GetRoleOfThisProcessInSimulatingThisEntity().GetMayPropogateOwnMovementUpdatesForThisEntity() )
            return;

        // isBoss is true for any BossType other than None and only feeds behavior selection;
        // isTrueBoss is set just for MicroBoss and MinibossThatActsLikeMicroBoss and drives the
        // AI-type remap below. entityCanFly is read once and reused for every flying decision in
        // this step.
        bool isBoss = false;
        bool isTrueBoss = false;
        bool entityCanFly = GetEffectiveCanFly( false );

        if ( this.CharacterInstanceSubData != null &&
                    this.CharacterInstanceSubData.BossType != BossType.None ) {
            isBoss = true;
            switch ( this.CharacterInstanceSubData.BossType ) {
                case BossType.MicroBoss:
                case BossType.MinibossThatActsLikeMicroBoss:
                    isTrueBoss = true;
                    break;
            }
        }

        //pick a new behavior pattern every so often
        if ( GetRoleOfThisProcessInSimulatingThisEntity().GetMayIssueNonMeleeAttackAICommandsForThisEntity() ) {
            // A re-roll happens when no behavior is stored or when the accumulated time already
            // exceeds 10 seconds; the check comes before the add, so with 0.5-second deltas the
            // stored value reaches 10.5 and the following call re-rolls. The timer resets on every
            // re-roll, even if GetRandomBehaviorPattern returns the same pattern.
            if ( this.ActorInstanceSubData.aiCurrentBehavior == null ||
                this.ActorInstanceSubData.aiTotalTimeSinceCurrentBehaviorWasDifferent > 10f ) {
                this.ActorInstanceSubData.aiTotalTimeSinceCurrentBehaviorWasDifferent = 0f;
                this.ActorInstanceSubData.aiCurrentBehavior = this.TypeData.ActorSubData.GetRandomBehaviorPattern( this.CurrentChunk, isBoss );
            } else
                this.ActorInstanceSubData.aiTotalTimeSinceCurrentBehaviorWasDifferent += Game.Instance.GameDeltaTime;
        }

        // With no behavior there is nothing to act on; this also covers a process that may not
        // pick a behavior and has none stored.
        if ( this.ActorInstanceSubData.aiCurrentBehavior == null )
            return;

        // aiType is a local copy, so the boss, battleground and NPC-rescue remaps change only this
        // call's effective type, never the stored behavior, and they are applied afresh on every
        // call. The rescue override comes last and wins over the other two.
        MonsterAIType aiType = this.ActorInstanceSubData.aiCurrentBehavior.AIType_DoNotReferenceDirectly;

        // True bosses with the listed types are remapped; otherwise, on a
        // GroundLevelMutualBaseAttackBattleground node, non-boss actors of at least Normal scale
        // that are not vengeful ghosts and whose MonsterAllyType is at most None become
        // EnemyBattleMinion.
        if ( isTrueBoss ) {
            switch ( aiType ) {
                //if it has an AI type that will freak out during death due to not having patrol movement, change those. 
                case MonsterAIType.NonPursuing:
                case MonsterAIType.UnchangingDirection:
                case MonsterAIType.NonMovementSetting:
                case MonsterAIType.LinearFlying:
                case MonsterAIType.LinearFlyingDiving:
                case MonsterAIType.StaysNearCreator:
                    // Small flyers become PathingFlying and everything else becomes Pursuing.
                    // Example: a flyer with height 48 and half-width 20 passes both limits and
                    // paths; one with height 80, or any non-flyer, becomes Pursuing. Types not
                    // listed keep their value.
                    if ( entityCanFly &&
                            TypeData.BaseCollisionWithActorHeight < 64 &&
                        TypeData.BaseCollisionWithActorHalfWidth < 32 ) //if it's really tall, don't set this
                        aiType = MonsterAIType.PathingFlying;
                    else
                        aiType = MonsterAIType.Pursuing;
                    break;
                case MonsterAIType.UnchangingDirectionWithOnGroundNonAttacker:
                    break;
                //no warning for these, because they're probably explicitly intentionally set that way for a reason that would not work with patrol movement
            }
        } else if ( this.CurrentChunk.Metadata.DungeonNode.NodeType == DungeonNodeType.GroundLevelMutualBaseAttackBattleground ) {
            //don't do mice and the like, just big things
            if ( this.TypeData.ActorSubData.MonsterScale >= MonsterScale.Normal &&
                    !this.TypeData.ActorSubData.IsVengefulGhost &&
                TypeData.ActorSubData.MonsterAllyType <= MonsterAllyType.None &&
                (   this.CharacterInstanceSubData == null ||
                    this.CharacterInstanceSubData.BossType == BossType.None ) )
                aiType = MonsterAIType.EnemyBattleMinion;
        }


        //check to see if we've been taken as an NPC.  if so, stop what we were doing and start following the player.
        if ( this.GetHasCondition( OngoingConditionType.IsNPCBeingRescued ) ) {
            // This override wins over both remaps above; the NPCPathingFollower case below then
            // clears the chase target and pathfinds after the nearest player.
            aiType = MonsterAIType.NPCPathingFollower;
        }

        //////////////////////////////////////
        //Figure out which chase target we're going for, if we're set up for that kind of chasing.
        bool doChaseDetermining = false;
        // This flag decides what happens when no determination runs: while it is true, the final
        // else-branch clears PursuingTarget and homing, and any case that keeps a target on
        // purpose sets it to false.
        bool mayNullOutChaseTarget = true;
        bool chaseBehavesLikeSightRange = false;
        // Only these AI types pick their own chase target; PursuingClosestHostileOnly also makes
        // the FollowsMonsters scan take the nearest candidate instead of a random one.
        switch ( aiType ) {
            case MonsterAIType.Pursuing:
            case MonsterAIType.PursuingOrStationaryNonAttacker:
            case MonsterAIType.LinearFlyingDiving:
            case MonsterAIType.PathingFlying:
            case MonsterAIType.StaysNearCreator:
                doChaseDetermining = true;
                break;
            case MonsterAIType.PursuingClosestHostileOnly:
                doChaseDetermining = true;
                chaseBehavesLikeSightRange = true;
                break;
            //All other types, such as those using FollowStance, will be considered
            //"uses preset targeting scheme" and will not try to do their own chase determining.
            //if they do, they will prevent themselves from doing their normal thing by
            //overriding the 'chase target' repeatedly.
        }

        // While TimeToLive is still above a positive NoTargetingUntilTimeToLiveLessThan, no target
        // is chosen. Example: with threshold 2, TimeToLive 5 blocks targeting and 1.5 allows it; a
        // threshold of 0 or less never blocks. mayNullOutChaseTarget stays true here, so a stored
        // target is cleared later unless a later case keeps it.
        if ( this.TypeData.ActorSubData.NoTargetingUntilTimeToLiveLessThan > 0f &&
            this.TypeData.ActorSubData.NoTargetingUntilTimeToLiveLessThan < this.ActorInstanceSubData.TimeToLive ) {
            doChaseDetermining = false;
        }

        // A stored target is kept: determination is skipped and mayNullOutChaseTarget is turned
        // off so the else-branch does not clear it, and the target carries over across calls until
        // some case clears it.
        if ( doChaseDetermining &&
            this.ActorInstanceSubData.PursuingTarget != null ) {
            //no need, we already HAVE one
            doChaseDetermining = false;
            mayNullOutChaseTarget = false;
        }

        //special-case: some entity instances should make no use of their chase target,
        //so don't do chase targeting for them.
        switch ( this.TypeData.Type ) {
            //the item drop attracts other entities itself, there's no reason for it to have a pursuit of its own
            case GameEntityType.ItemAttractiveDroppedOnDeath:
            // Both attractive drop types re-determine on every call. The lock and any previous
            // target are dropped, and because this runs after the TimeToLive and existing-target
            // checks, it overrides both for drops.
            case GameEntityType.MinorHealingAttractiveDrop:
                doChaseDetermining = true;
                mayNullOutChaseTarget = true;
                //just in case
                this.ActorInstanceSubData.IsLockedOntoChaseTargetUntilWeDie = false;
                this.ActorInstanceSubData.PursuingTarget = null;
                break;
        }

        switch ( aiType ) {
            // The follower takes no part in generic chase determination, and mayNullOutChaseTarget
            // is off so the player picked here survives to the movement stage. If no player
            // qualifies, PursuingTarget stays null.
            case MonsterAIType.NPCPathingFollower: {
                    //just don't do any kind of chase stuff.
                    doChaseDetermining = false;
                    mayNullOutChaseTarget = false;
                    this.ActorInstanceSubData.PursuingTarget = null;

                    //now special-case it to find the lowest player range
                    int shortestDistanceFound = -1;
                    // Players with no controlled entity, in another chunk, invincible this frame
                    // or absent by the most pessimistic targeting test are skipped.
                    for ( int i = 0; i < World.Instance.AllPlayerAccounts.Count; i++ ) {
                        PlayerAccount player = World.Instance.AllPlayerAccounts[i];
                        GameEntity playerEntity = player.CurrentlyControlledEntity;
                        if ( playerEntity == null ) //player is between entities
                            continue;
                        if ( playerEntity.CurrentChunk != this.CurrentChunk )
                            continue;
                        if ( playerEntity.ActorInstanceSubData.IsInvincibleThisFrame )
                            continue;
                        if ( playerEntity.GetIsConsideredAbsentFromChunk( AbsenteeType.MostPessimisticForTargeting ) )
                            continue;
                        int distance = Mat.ApproxDistanceBetweenPointsFast( this.CurrentLocation, playerEntity.CurrentLocation );
                        // The first eligible player is always taken because PursuingTarget was
                        // cleared above, so the -1 start value is never compared; after that only
                        // a strictly closer player replaces it. Example: distances 300 then 120
                        // end on the 120 player, and a later player also at 120 does not replace
                        // it.
                        if ( this.ActorInstanceSubData.PursuingTarget == null ||
                            distance < shortestDistanceFound ) {
                            //it is the closest we can see so far, so "target" it"
                            this.ActorInstanceSubData.PursuingTarget = playerEntity;
                            shortestDistanceFound = distance;
                        }
                    }

                }
                break;
        }

        //Update the chase target.
        GameEntity redTeamMissionBase = null;
        GameEntity blueTeamMissionBase = null;
        // redTeamMissionBase is the opposing base type (EnemyMissionBase for AllyBattleMinion,
        // AllyMissionBase for EnemyBattleMinion) and becomes the chase target; blueTeamMissionBase
        // is the base of the minion's own type and is used later by the atEnemyBase test. Both
        // lookups use the most pessimistic absentee test.
        switch ( aiType ) {
            case MonsterAIType.AllyBattleMinion:
            case MonsterAIType.EnemyBattleMinion:
                if ( aiType == MonsterAIType.AllyBattleMinion ) {
                    redTeamMissionBase = this.CurrentChunk.FindFirstGameEntityOfType(
                            GameEntityType.EnemyMissionBase,
                            AbsenteeType.MostPessimisticForTargeting );
                    blueTeamMissionBase = this.CurrentChunk.FindFirstGameEntityOfType(
                            GameEntityType.AllyMissionBase,
                            AbsenteeType.MostPessimisticForTargeting );
                } else {
                    redTeamMissionBase = this.CurrentChunk.FindFirstGameEntityOfType(
                            GameEntityType.AllyMissionBase,
                            AbsenteeType.MostPessimisticForTargeting );
                    blueTeamMissionBase = this.CurrentChunk.FindFirstGameEntityOfType(
                            GameEntityType.EnemyMissionBase,
                            AbsenteeType.MostPessimisticForTargeting );
                }

                // With no opposing base in the chunk, generic determination runs as a fallback;
                // but if a target is stored, from this call or an earlier one, the next check
                // turns determination off and protects that target from being cleared.
                if ( redTeamMissionBase != null ) {
                    this.ActorInstanceSubData.PursuingTarget = redTeamMissionBase;
                } else {
                    doChaseDetermining = true;
                }

                if ( this.ActorInstanceSubData.PursuingTarget != null ) {
                    doChaseDetermining = false;
                    mayNullOutChaseTarget = false;
                }

                break;
        }

        // Determination runs only when the entity may switch (not NeverSwitchesChaseTarget and not
        // locked until death) or has no target. PursuingTarget is cleared first, so a failed
        // search leaves it null instead of stale.
        if ( doChaseDetermining ) {
            if ( ( !this.TypeData.ActorSubData.NeverSwitchesChaseTarget &&
                !this.ActorInstanceSubData.IsLockedOntoChaseTargetUntilWeDie ) ||
                this.ActorInstanceSubData.PursuingTarget == null ) {

                this.ActorInstanceSubData.PursuingTarget = null;

                bool limitByRange = false;
                bool limitToXCoordinate = false;
                bool limitToTargetsMovingTowardsYCoordinate = false;
                bool seekLowestHealthTarget = false;

                // limitByRange and seekLowestHealthTarget depend only on the entity type, and
                // LinearFlyingDiving adds its moving-towards-Y restriction only to the default
                // follow-stance scan.
                switch ( this.TypeData.Type ) {
                    case GameEntityType.ItemAttractiveDroppedOnDeath:
                        limitByRange = true;
                        break;
                    case GameEntityType.MinorHealingAttractiveDrop:
                        seekLowestHealthTarget = true;
                        break;
                }

                bool mayOnlyChaseTargetsMovingTowardsYCoordinate = false;
                switch ( aiType ) {
                    case MonsterAIType.LinearFlyingDiving:
                        mayOnlyChaseTargetsMovingTowardsYCoordinate = true;
                        break;
                }

                // Healing drops go straight to the lowest-health player or NPC within 1000 and
                // skip the follow-stance scans; a null result leaves them without a target.
                if ( seekLowestHealthTarget ) {
                    //special case for pickups that want you grabbing for them
                    this.ActorInstanceSubData.PursuingTarget = this.FindLowestHealthPlayerOrNPCInRange( 1000 );
                } else if ( this.TypeData.CollisionProfile.FollowStance == FollowStance.FollowsAnyone ) {
                    //used by entities such as homing effects and classic boss summons, which follow whatever it sees first (and are a static danger otherwise)

                    this.workingPotentialPursuitTargets.Clear();
                    // workingPotentialPursuitTargets is a reused instance list and is cleared
                    // before each scan, so nothing carries over from earlier calls. The three
                    // scans differ only in which boolean flag they pass to
                    // AI_GetIsValidChaseTargetForEntitySimulatedByThisProcess, and each candidate
                    // must also pass AI_GetShouldPursueEntity.
                    GameEntity target = null;

                    for ( int i = 0; i < this.CurrentChunk.GameEntities.Count; i++ ) {
                        //iterate the game entities of this chunk
                        target = this.CurrentChunk.GameEntities[i];

                        if ( !target.AI_GetIsValidChaseTargetForEntitySimulatedByThisProcess(
                            limitByRange,
                            limitToXCoordinate,
                            limitToTargetsMovingTowardsYCoordinate,
                            true,
                            false,
                            false,
                            false,
                            this.ActorInstanceSubData.Facing,
                            this.CurrentLocation.X,
                            false,
                            this.CurrentChunk.ChunkPrimaryKeyID
                            ) ) {
                            continue;
                        }

                        if ( AI_GetShouldPursueEntity( target ) ) {
                            workingPotentialPursuitTargets.Add( target );
                        }

                    }

                    // One candidate is picked at random with an index from
                    // Configuration.PermanentRandom.Next(0, Count); with no candidates,
                    // PursuingTarget stays null from the clear above.
                    if ( this.workingPotentialPursuitTargets.Count > 0 ) {
                        this.ActorInstanceSubData.PursuingTarget =
                            this.workingPotentialPursuitTargets[
                            Configuration.PermanentRandom.Next( 0, this.workingPotentialPursuitTargets.Count )];

                        this.workingPotentialPursuitTargets.Clear();
                    }

                } else if ( this.TypeData.CollisionProfile.FollowStance == FollowStance.FollowsMonsters ) {

                    this.workingPotentialPursuitTargets.Clear();
                    GameEntity target = null;

                    for ( int i = 0; i < this.CurrentChunk.GameEntities.Count; i++ ) {
                        //iterate the game entities of this chunk
                        target = this.CurrentChunk.GameEntities[i];

                        if ( !target.AI_GetIsValidChaseTargetForEntitySimulatedByThisProcess(
                            limitByRange,
                            limitToXCoordinate,
                            limitToTargetsMovingTowardsYCoordinate,
                            false,
                            true,
                            false,
                            false,
                            this.ActorInstanceSubData.Facing,
                            this.CurrentLocation.X,
                            false,
                            this.CurrentChunk.ChunkPrimaryKeyID
                            ) ) {
                            continue;
                        }

                        if ( AI_GetShouldPursueEntity( target ) ) {
                            workingPotentialPursuitTargets.Add( target );
                        }

                    }

                    if ( this.workingPotentialPursuitTargets.Count > 0 ) {
                        // With chaseBehavesLikeSightRange set by PursuingClosestHostileOnly, the
                        // nearest candidate by approximate distance wins. The first one is always
                        // accepted because PursuingTarget was just cleared; later ones replace it
                        // only when strictly closer.
                        if ( chaseBehavesLikeSightRange ) {
                            //no randomness, just behaves like pursue closest
                            this.ActorInstanceSubData.PursuingTarget = null;
                            int shortestDistanceFound = -1;
                            for ( int i = 0; i < this.workingPotentialPursuitTargets.Count; i++ ) {
                                target = this.workingPotentialPursuitTargets[i];
                                int distance = Mat.ApproxDistanceBetweenPointsFast( this.CurrentLocation, target.CurrentLocation );
                                if ( this.ActorInstanceSubData.PursuingTarget == null ||
                                    distance < shortestDistanceFound ) {
                                    //it is the closest we can see so far, so "target" it"
                                    this.ActorInstanceSubData.PursuingTarget = target;
                                    shortestDistanceFound = distance;
                                }
                            }
                        } else {
                            this.ActorInstanceSubData.PursuingTarget =
                                this.workingPotentialPursuitTargets[
                                Configuration.PermanentRandom.Next( 0, this.workingPotentialPursuitTargets.Count )];

                            this.workingPotentialPursuitTargets.Clear();
                        }
                    }

                } else if ( this.TypeData.CollisionProfile.FollowStance == FollowStance.FollowsCreator ) {

                    // The creator is the first entity in this chunk whose PrimaryKeyID equals
                    // CreatedByEntityWithID; if the creator is not in this chunk, the target stays
                    // null.
                    GameEntity creator = null;
                    for ( int i = 0; i < this.CurrentChunk.GameEntities.Count; i++ ) {
                        creator = this.CurrentChunk.GameEntities[i];
                        if ( creator.PrimaryKeyID != this.CreatedByEntityWithID ) {
                            //not the primary creator, don't even consider it
                            continue;
                        }
                        this.ActorInstanceSubData.PursuingTarget = creator;
                        break;
                    }
                } else {

                    this.workingPotentialPursuitTargets.Clear();
                    GameEntity target = null;

                    for ( int i = 0; i < this.CurrentChunk.GameEntities.Count; i++ ) {
                        //iterate the game entities of this chunk
                        target = this.CurrentChunk.GameEntities[i];

                        // The default scan is the only one that also passes
                        // mayOnlyChaseTargetsMovingTowardsYCoordinate, which LinearFlyingDiving
                        // sets.
                        if ( !target.AI_GetIsValidChaseTargetForEntitySimulatedByThisProcess(
                            limitByRange,
                            limitToXCoordinate,
                            limitToTargetsMovingTowardsYCoordinate,
                            false,
                            false,
                            true,
                            mayOnlyChaseTargetsMovingTowardsYCoordinate,
                            this.ActorInstanceSubData.Facing,
                            this.CurrentLocation.X,
                            false,
                            this.CurrentChunk.ChunkPrimaryKeyID
                            ) ) {
                            continue;
                        }

                        if ( AI_GetShouldPursueEntity( target ) ) {
                            workingPotentialPursuitTargets.Add( target );
                        }

                    }

                    if ( this.workingPotentialPursuitTargets.Count > 0 ) {
                        this.ActorInstanceSubData.PursuingTarget =
                            this.workingPotentialPursuitTargets[
                            Configuration.PermanentRandom.Next( 0, this.workingPotentialPursuitTargets.Count )];

                        this.workingPotentialPursuitTargets.Clear();
                    }
                }
            }
        } else {
            //there's not supposed to be a chase target

            if ( mayNullOutChaseTarget ) {
                // Reached when no determination was wanted. The target is cleared, and homing
                // stopped with it, unless an earlier case (a stored target, the NPC follower, a
                // battle minion with a target) turned mayNullOutChaseTarget off.
                this.ActorInstanceSubData.PursuingTarget = null;
                this.ActorInstanceSubData.IsCurrentlyHoming = false;
            }
        }

        if ( this.ActorInstanceSubData.PursuingTarget != null ) {
            // Entities limited to one facing change after loading turn toward the target just
            // once, and HaveFacedChaseTarget blocks any later turn. A target at smaller X gives
            // West; an equal or larger X gives East.
            if ( this.TypeData.ActorSubData.CanOnlyChangeFacingOnceAfterDeserializationFromDisk &&
                !this.ActorInstanceSubData.HaveFacedChaseTarget ) {
                //face towards the chase target
                if ( this.CurrentLocation.X > this.ActorInstanceSubData.PursuingTarget.CurrentLocation.X )
                    this.ActorInstanceSubData.SetFacing( ActorFacingDirection.West, true );
                else
                    this.ActorInstanceSubData.SetFacing( ActorFacingDirection.East, true );
                this.ActorInstanceSubData.HaveFacedChaseTarget = true;
            }
        }
        
        //////////////////////////////////////
        //Now, check to see if we need to change our attack target.  We won't actually HAVE an attack target for a while.

        //First, check to see if we're supposed to be participling in attacking at all
        if ( GetRoleOfThisProcessInSimulatingThisEntity().GetMayIssueNonMeleeAttackAICommandsForThisEntity() ) {
            // A new firing target is chosen only while no telegraph is running and the behavior
            // has a ranged attack. FiringAtTarget is cleared first, so it stays null when no
            // candidate qualifies.
            if ( this.ActorInstanceSubData.aiCurrentBehavior != null &&
                this.ActorInstanceSubData.aiCurrentBehavior.RangedAttack != null &&
                this.ActorInstanceSubData.RemainingTelegraphingTime <= 0f ) { //don't try again right now if we're in mid-telegraph
                this.ActorInstanceSubData.FiringAtTarget = null;
                this.workingPotentialFiringTargets.Clear();

                bool mayAttackAnyoneGroundOrSky = false;
                // Monster-team and hates-everyone stances pass true for
                // mayAttackAnyoneGroundOrSky, while NonPursuingFiresAtSkyboundEnemiesOnly
                // restricts the search to targets in the air; both go to the firing-target
                // validity check together with the attack stance.
                switch ( this.TypeData.CollisionProfile.AttackStance ) {
                    case AttackStance.IAmOnTheMonsterTeam:
                    case AttackStance.HatesEveryone:
                        mayAttackAnyoneGroundOrSky = true;
                        break;
                }

                bool mayOnlyAttackTargetsInAir = false;
                switch ( aiType ) {
                    case MonsterAIType.NonPursuingFiresAtSkyboundEnemiesOnly:
                        mayOnlyAttackTargetsInAir = true;
                        break;
                }

                ZenmevelPoint centerOfMassHere = this.CalculateCenterOfMass( 0 );
                int rangeToUse = this.ActorInstanceSubData.aiCurrentBehavior.RangedFiringRange;
                // Any stamina loss that rounds to at least 1 switches to
                // RangedFiringRangeWhenDamaged; a loss of 0.4 rounds to 0 and keeps the normal
                // range.
                if ( Mathf.RoundToInt( this.lostStamina ) > 0 )
                    rangeToUse = this.ActorInstanceSubData.aiCurrentBehavior.RangedFiringRangeWhenDamaged;

                GameEntity target = null;

                for ( int i = 0; i < this.CurrentChunk.GameEntities.Count; i++ ) {
                    //iterate the game entities of this chunk
                    target = this.CurrentChunk.GameEntities[i];
                    // Unless the ranged attack is exempt, an entity is considered only if this
                    // process may request ability uses that target it.
                    if ( !this.ActorInstanceSubData.aiCurrentBehavior.RangedAttack.DoesNotRequireTargetingPermissionNetworkingPurposes &&
                        !target.GetRoleOfThisProcessInSimulatingThisEntity().GetMayRequestAbilityUsesTargetingThisEntity() )
                        continue; //don't target entities we don't request ability commands from

                    if ( !target.AI_GetIsValidTargetToFireAtForEntitySimulatedByThisProcess( mayAttackAnyoneGroundOrSky, mayOnlyAttackTargetsInAir, this.TypeData.CollisionProfile.AttackStance ) )
                        continue;

                    // The range is scaled per target by GetPursuitScaleForTarget and rounded, then
                    // compared between centers of mass. Example: range 500 with scale 1.5 gives
                    // 750, so a target 749 away qualifies and one 750 away does not.
                    int rangeToUseWithScale =
                        Mathf.RoundToInt( rangeToUse * this.GetPursuitScaleForTarget( target ) );

                    if ( Mat.ApproxDistanceBetweenPointsFast( centerOfMassHere,
                        target.CalculateCenterOfMass( 0 ), rangeToUseWithScale ) >= rangeToUseWithScale )
                        continue;

                    this.workingPotentialFiringTargets.Add( target );
                }

                // A random candidate becomes FiringAtTarget and telegraphing begins for the ranged
                // attack's type; the ability use shown in this method happens in the countdown
                // branch below.
                if ( this.workingPotentialFiringTargets.Count > 0 ) {
                    this.ActorInstanceSubData.FiringAtTarget =
                        this.workingPotentialFiringTargets[
                        Configuration.PermanentRandom.Next( 0, this.workingPotentialFiringTargets.Count )];
                    this.TryToBeginTelegraphingAbility(
                        this.ActorInstanceSubData.aiCurrentBehavior.RangedAttack.RawType,
                        this.ActorInstanceSubData.FiringAtTarget );
                    this.workingPotentialFiringTargets.Clear();
                }
            }

            // The countdown runs on game delta time and is clamped to 0 when it ends. The target
            // is looked up by ProvisionalTargetOfTelegraphedAbility in this chunk, falling back to
            // FiringAtTarget, and the ability is tried only if this process may request uses for
            // this entity and the target is exempt or allows it. The telegraph type and
            // provisional ID are reset to None and -1 either way.
            if ( this.ActorInstanceSubData.RemainingTelegraphingTime > 0f ) {
                //if we're telegraphing a ranged attack, and we're done
                this.ActorInstanceSubData.RemainingTelegraphingTime -= Game.Instance.GameDeltaTime;
                if ( this.ActorInstanceSubData.RemainingTelegraphingTime <= 0f ) {
                    this.ActorInstanceSubData.RemainingTelegraphingTime = 0f;

                    //should always be true, but just in case
                    if ( this.ActorInstanceSubData.IsTelegraphingForAbilityType != AbilityType.None ) {
                        if ( this.GetRoleOfThisProcessInSimulatingThisEntity().GetMayRequestAbilityUsesForThisEntity() ) {
                            GameEntity target = this.CurrentChunk.GetEntityByPrimaryKeyID( this.ActorInstanceSubData.ProvisionalTargetOfTelegraphedAbility );
                            if ( target == null ) target = this.ActorInstanceSubData.FiringAtTarget;
                            if ( target != null && ( AbilityTypeData.Lookup[(int)this.ActorInstanceSubData.IsTelegraphingForAbilityType].DoesNotRequireTargetingPermissionNetworkingPurposes || target.GetRoleOfThisProcessInSimulatingThisEntity().GetMayRequestAbilityUsesTargetingThisEntity() ) )
                                TryToUseAbility( Ability.Create( this.ActorInstanceSubData.IsTelegraphingForAbilityType ), target );
                        }
                        this.ActorInstanceSubData.IsTelegraphingForAbilityType = AbilityType.None;
                        this.ActorInstanceSubData.ProvisionalTargetOfTelegraphedAbility = -1;
                    }
                }
            }
        }

        // A trapped entity keeps its targets and attack state but gets no movement, and
        // LastMonsterAIType is updated only for entities that reach the movement stage.
        if ( ActorInstanceSubData.IsCurrentlyTrappedInInvalidPosition )
            return; //don't actually command any movement if we're not actually even in the chunk

        ActorInstanceSubData.LastMonsterAIType = aiType;

        // dx and dy hold the movement to queue. assignDx goes false for types that should not
        // steer horizontally toward the target and later only gates the jumps toward a higher
        // target. With no target, absDistanceX defaults to 100000, so the close-range tests below
        // (under 10 or under 200) fail.
        float dx = 0;
        float dy = 0;
        bool assignDx = true;

        float speed = this.GetEffectiveBaseMaximumMovementRate();
        int absDistanceX = 100000;
        if ( this.ActorInstanceSubData.PursuingTarget != null )
            absDistanceX = Math.Abs( this.CurrentLocation.X - this.ActorInstanceSubData.PursuingTarget.CurrentLocation.X );

        // doDY and dyy carry the diver's vertical speed. mayChangeDx false keeps the stored
        // TargetMovementDeltaX, dontStopChasingDistanceBased false selects edge-to-edge wandering
        // and straight horizontal speed, mustHomeOnTarget turns chasing into homing, and
        // shouldIssueMovement decides whether a command is queued at all.
        bool doDY = false;
        float dyy = 0f;

        bool mayChangeDx = true;
        bool doChaseTarget = false;
        bool dontStopChasingDistanceBased = true;
        bool mustHomeOnTarget = false;
        bool shouldIssueMovement = false;

        switch ( aiType ) {
            case MonsterAIType.Pursuing:
            case MonsterAIType.PursuingClosestHostileOnly:
                doChaseTarget = true;
                if ( this.ActorInstanceSubData.PursuingTarget != null ) {
                    // A pursuer stops steering and chasing while a non-flyer is within 10 pixels
                    // of its target on X, or during a poor angular turn. Example: a non-flyer at X
                    // 505 with its target at X 500 has a gap of 5, which is under 10, so it stops.
                    if ( ( absDistanceX < 10 && !entityCanFly ) ||
                        this.ActorInstanceSubData.SecondsRemainingForPoorAngularTurn > 0f ) {
                        assignDx = false;
                        doChaseTarget = false;
                    }
                }
                break;
            case MonsterAIType.StaysNearCreator:
                
                // While targeting is still blocked by the TimeToLive threshold, this type neither
                // chases nor steers, and doChaseTarget stays false.
                if ( TypeData.ActorSubData.NoTargetingUntilTimeToLiveLessThan > 0f &&
                                     TypeData.ActorSubData.NoTargetingUntilTimeToLiveLessThan < ActorInstanceSubData.TimeToLive )
                    break;

                doChaseTarget = true;
                // Touching the target (the two actor collision rectangles intersect) restarts the
                // poor-angular-turn period from SecondsRemainingForPoorAngularTurnAfterHit, and
                // for types that expire on return to their creator it sets TimeToLive to 0. Within
                // 200 pixels on X, or while the turn period runs, chasing stops; with no target,
                // the 100000 default keeps it chasing.
                if ( this.ActorInstanceSubData.PursuingTarget != null &&
                    this.GetCollisionRectangle( CollisionType.WithActor, CollisionFlavor.Regular ).IntersectsWith( this.ActorInstanceSubData.PursuingTarget.GetCollisionRectangle( CollisionType.WithActor, CollisionFlavor.Regular ) ) ) {
                    ActorInstanceSubData.SecondsDuringCurrentMaximumAngularTurn = 0f;
                    ActorInstanceSubData.SecondsRemainingForPoorAngularTurn = TypeData.ActorSubData.SecondsRemainingForPoorAngularTurnAfterHit;
                    if ( this.TypeData.ActorSubData.TimeToLiveExpiresWhenHasReturnedToCreator )
                        this.ActorInstanceSubData.TimeToLive = 0;
                }
                if ( ( absDistanceX < 200 ) ||
                    this.ActorInstanceSubData.SecondsRemainingForPoorAngularTurn > 0f ) {
                    assignDx = false;
                    doChaseTarget = false;
                }
                break;
            // When these types have no chase target, doChaseTarget makes them wander. The
            // UnchangingDirection variants reset the wander timer to 10000 on every call, so the
            // timer trigger for a new wander point never fires, though the other triggers still
            // can, and the on-ground variant moves only while standing on solid ground.
            case MonsterAIType.NonPursuing:
            case MonsterAIType.NonPursuingFiresAtSkyboundEnemiesOnly:
                doChaseTarget = true;
                assignDx = false;
                break;
            case MonsterAIType.UnchangingDirection:
                doChaseTarget = true;
                assignDx = false;
                this.ActorInstanceSubData.aiTimeRemainingBeforePickNextWanderPoint = 10000f;
                break;
            case MonsterAIType.UnchangingDirectionWithOnGroundNonAttacker:
                doChaseTarget = this.ActorInstanceSubData.IsStandingOnSolidGround;
                assignDx = false;
                this.ActorInstanceSubData.aiTimeRemainingBeforePickNextWanderPoint = 10000f;
                break;
            case MonsterAIType.LinearFlying:
                doChaseTarget = true;
                assignDx = false;
                mayChangeDx = false;
                dontStopChasingDistanceBased = false;
                this.ActorInstanceSubData.aiTimeRemainingBeforePickNextWanderPoint = 10000f;

                ZenmevelRectangle collRect = this.GetCollisionRectangle( CollisionType.WithActor, CollisionFlavor.Regular );
                // LinearFlying bounces: within 10 pixels of the left edge a negative
                // TargetMovementDeltaX is negated, and within 10 of the right edge a positive one
                // is. Because mayChangeDx is false, that stored delta becomes dx later, so this
                // flip is what turns the flyer around.
                if ( collRect.X <= 10 ) {
                    if ( ActorInstanceSubData.TargetMovementDeltaX < 0f ) {
                        ActorInstanceSubData.TargetMovementDeltaX *= -1f;
                    }
                } else if ( collRect.Right >= this.CurrentChunk.CurrentWidthInPixels - 10 ) {
                    if ( ActorInstanceSubData.TargetMovementDeltaX > 0f ) {
                        ActorInstanceSubData.TargetMovementDeltaX *= -1f;
                    }
                }
                break;
            case MonsterAIType.LinearFlyingDiving:
                doChaseTarget = true;
                this.ActorInstanceSubData.aiTimeRemainingBeforePickNextWanderPoint = 10000f;
                assignDx = false;
                mayChangeDx = false;
                dontStopChasingDistanceBased = false;
                doDY = true;

                if ( this.ActorInstanceSubData.PursuingTarget != null ) {
                    if ( this.ActorInstanceSubData.PursuingTarget.CurrentLocation.Y < this.CurrentLocation.Y ) {
                        // The diver's vertical speed is speed times
                        // OverridingDYYMovementMultiplier: negative when the target's Y is
                        // smaller, positive when it is larger, and 0 for equal Y or no target.
                        // Example: speed 200, multiplier 1.5 and a target with smaller Y give dyy
                        // of -300. The edge bouncing that follows matches LinearFlying.
                        dyy = -speed * this.TypeData.ActorSubData.OverridingDYYMovementMultiplier;
                    }
                    else if ( this.ActorInstanceSubData.PursuingTarget.CurrentLocation.Y > this.CurrentLocation.Y ) {
                        dyy = speed * this.TypeData.ActorSubData.OverridingDYYMovementMultiplier;
                    }
                }

                ZenmevelRectangle collRect2 = this.GetCollisionRectangle( CollisionType.WithActor, CollisionFlavor.Regular );
                if ( collRect2.X <= 10 ) {
                    if ( ActorInstanceSubData.TargetMovementDeltaX < 0f ) {
                        ActorInstanceSubData.TargetMovementDeltaX *= -1f;
                    }
                } else if ( collRect2.Right >= this.CurrentChunk.CurrentWidthInPixels - 10 ) {
                    if ( ActorInstanceSubData.TargetMovementDeltaX > 0f ) {
                        ActorInstanceSubData.TargetMovementDeltaX *= -1f;
                    }
                }

                break;
            case MonsterAIType.NonMovementSetting:
                // NonMovementSetting chases while the check-move flag is set; otherwise it chases
                // only when CalculateCanWalkOrJumpUpInTargetDirection reports that it cannot walk
                // or jump that way.
                if ( ActorInstanceSubData.aiNonMovementSettingMelee_MayDoCheckMoveUntilActuallyMoves ) {
                    doChaseTarget = true;
                } else {
                    doChaseTarget = !CalculateCanWalkOrJumpUpInTargetDirection();
                }
                assignDx = false;
                this.ActorInstanceSubData.aiTimeRemainingBeforePickNextWanderPoint = 10000f;
                break;
            case MonsterAIType.NPCGeneral:
                //don't wander far in jaunts, because they will despawn at like -4000 and never come back
                if ( this.CurrentChunk.Metadata.DungeonNode.Dungeon.ParentMissionTypeID < 0 ) {
                    if ( this.CurrentChunk.Metadata.DungeonNode.Dungeon.IsUnderground )
                        //don't bother doing anything
                        return;
                }
                bool isClosetToPlayer = false;
                // Looks for any eligible player (same chunk, not invincible this frame, not absent
                // for targeting) within 100 by Mat.VeryBasicWrongRange, and stops at the first one
                // found.
                for ( int i = 0; i < World.Instance.AllPlayerAccounts.Count; i++ ) {
                    PlayerAccount player = World.Instance.AllPlayerAccounts[i];
                    GameEntity playerEntity = player.CurrentlyControlledEntity;
                    if ( playerEntity == null ) //player is between entities
                        continue;
                    if ( playerEntity.CurrentChunk != this.CurrentChunk )
                        continue;
                    if ( playerEntity.ActorInstanceSubData.IsInvincibleThisFrame )
                        continue;
                    if ( playerEntity.GetIsConsideredAbsentFromChunk( AbsenteeType.MostPessimisticForTargeting ) )
                        continue;
                    if ( Mat.VeryBasicWrongRange( this.CurrentLocation, playerEntity.CurrentLocation ) <= 100 ) {
                        //if any player is within a certain range, don't do anything
                        isClosetToPlayer = true;
                        break;
                    }
                }

                // A nearby interactable entity or another colliding NPC cancels the stay-still
                // rule. Otherwise a close player sets speed to 0, which makes the chase stage
                // below queue a stop if the NPC is moving and then return.
                if ( isClosetToPlayer && this.GetCollidingEntityWithInteractionPossibility() != null ) {
                    //if something that we can interact with is in this range, allow this NPC to wander!
                    isClosetToPlayer = false;
                }
                if ( isClosetToPlayer && this.GetCollidingNPC( false, false ) != null ) {
                    //if another NPC is nearby, allow this one to wander
                    isClosetToPlayer = false;
                }

                if ( isClosetToPlayer )
                    speed = 0; //just stay still then

                doChaseTarget = true;
                break;
            case MonsterAIType.AllyBattleMinion:
            case MonsterAIType.EnemyBattleMinion:
                //special-case these two, because they shouldn't chase after the chase target like everything else does

                if ( this.CurrentChunk.Metadata.DungeonNode.NodeType != DungeonNodeType.GroundLevelMutualBaseAttackBattleground ) {
                    //this should never happen, but just in case who can trust AI settings
                    return;
                }

                // Minions with no base movement rate do nothing, and any others move at least 300
                // even if slower; a speed of 180, for example, becomes 300.
                if ( this.TypeData.ActorSubData.MaximumMovementRate <= 0f )
                    return; //don't do anything for the half straggler NPCs

                if ( speed < 300 )
                    speed = 300; //these are a bit boring unless they move

                // AllyBattleMinion judges hostility by the player-team stance and advances toward
                // larger X; EnemyBattleMinion uses the monster-team stance and advances toward
                // smaller X.
                AttackStance forwardAttackStance = AttackStance.IAmOnTheMonsterTeam;
                bool isAttackingRightSide = false;
                if ( aiType == MonsterAIType.AllyBattleMinion ) {
                    forwardAttackStance = AttackStance.IAmOnThePlayerTeam;
                    isAttackingRightSide = true;
                }

                // This is the X gap to the opposing base, or 0 when there is none, and a 0 gap
                // always counts as within range below.
                int distanceToChaseTarget =
                    redTeamMissionBase != null
                    ? Math.Abs( this.CurrentLocation.X - redTeamMissionBase.CurrentLocation.X )
                    : 0;

                // The move range is 400, lowered to any positive RangedFiringRange below that.
                // Example: a firing range of 250 gives 250; a base 240 away on X then sets the
                // stop flag and skips the enemy scan, while a base 600 away runs it.
                int rangeBeforeThisShouldMove = 400;
                if ( ActorInstanceSubData.aiCurrentBehavior.RangedFiringRange > 0 &&
                    ActorInstanceSubData.aiCurrentBehavior.RangedFiringRange < rangeBeforeThisShouldMove )
                    rangeBeforeThisShouldMove = ActorInstanceSubData.aiCurrentBehavior.RangedFiringRange;

                bool shouldStopCausePursuingMissionBaseAndNoEnemyNearby = distanceToChaseTarget <= rangeBeforeThisShouldMove;

                int ourCenterOfMassYPosition = this.CalculateCenterOfMass( 0 ).Y;
                bool thereAreEnemiesCloseToMe = false;
                if ( !shouldStopCausePursuingMissionBaseAndNoEnemyNearby ) {
                    // The enemy scan accepts actors that are present, destroyable, not Minor,
                    // hostile to the forward stance, ahead in the advancing direction and within
                    // the move range on X. Targets whose center-of-mass Y exceeds this entity's by
                    // more than 400 are skipped, and one match is enough.
                    for ( int i = 0; i < this.CurrentChunk.GameEntities.Count; i++ ) {
                        //iterate the game entities of this chunk
                        GameEntity target = this.CurrentChunk.GameEntities[i];
                        if ( target.TypeData.Category != GameEntityCategory.Actor )
                            continue;
                        if ( target.GetIsConsideredAbsentFromChunk( AbsenteeType.MostPessimisticForTargeting ) )
                            continue;
                        if ( !target.TypeData.CanBeDestroyed )
                            continue;
                        if ( target.TypeData.ActorSubData.MonsterScale == MonsterScale.Minor )
                            continue;
                        if ( Mathf.RoundToInt( target.CalculateCenterOfMass( 0 ).Y - this.CalculateCenterOfMass( 0 ).Y ) > 400 )
                            continue; //if too high up or down, ignore

                        if ( !target.GetIsHostileTo( forwardAttackStance ) )
                            continue;
                        if ( isAttackingRightSide && target.CurrentLocation.X <= this.CurrentLocation.X )
                            continue;
                        if ( !isAttackingRightSide && target.CurrentLocation.X >= this.CurrentLocation.X )
                            continue;
                        int effectiveRange = Math.Abs( this.CurrentLocation.X - target.CurrentLocation.X );
                        if ( effectiveRange > rangeBeforeThisShouldMove ) //already accounts for the closest one
                            continue;
                        thereAreEnemiesCloseToMe = true;
                        break;
                    }
                }

                // atEnemyBase is true when blueTeamMissionBase is missing, or, for allies, when
                // that base's X plus its half-width is at most this entity's X, or, for enemies,
                // when its X minus its half-width is at least this entity's X.
                bool atEnemyBase = false;
                if ( aiType == MonsterAIType.AllyBattleMinion ) {
                    if ( blueTeamMissionBase == null || blueTeamMissionBase.CurrentLocation.X + blueTeamMissionBase.TypeData.BaseCollisionWithActorHalfWidth <= this.CurrentLocation.X ) {
                        atEnemyBase = true;
                    }
                } else {
                    if ( blueTeamMissionBase == null || blueTeamMissionBase.CurrentLocation.X - blueTeamMissionBase.TypeData.BaseCollisionWithActorHalfWidth >= this.CurrentLocation.X ) {
                        atEnemyBase = true;
                    }
                }

                // A minion can stop only at the enemy base: it stops when the opposing base is
                // within range, and otherwise only when an enemy lies close ahead. Stopping queues
                // a zero move and returns, skipping the whole movement stage; otherwise it chases
                // PursuingTarget.
                bool stop = false;
                if ( atEnemyBase  ) {
                    stop = shouldStopCausePursuingMissionBaseAndNoEnemyNearby ? true : thereAreEnemiesCloseToMe;
                }

                if ( stop ) {
                    speed = 0;
                    doChaseTarget = false;
                    this.QueueMovementCommand( 0, 0 );
                    
                    return;
                } else {
                    doChaseTarget = true;
                    //just run to the opposing base!  too hard to do sensible short range targeting
                }

                break;
            case MonsterAIType.PathingFlying:
            case MonsterAIType.NPCPathingFollower:
                // Pathing types always issue movement. A new path is requested when the path is
                // missing or empty or the one-second recheck timer has run out, and only when
                // there is a target; otherwise the timer counts down, even with no target. For
                // followers the goal point is 20 lower in Y than the target's center of mass.
                shouldIssueMovement = true;

                if ( ( this.ActorInstanceSubData.PathToTargetEntity == null ||
                    this.ActorInstanceSubData.PathToTargetEntity.Count == 0 ||
                    this.ActorInstanceSubData.TimeSinceLastPathToTargetEntityCheck <= 0f ) &&
                    this.ActorInstanceSubData.PursuingTarget != null ) {
                    //Need to pathfind
                    ActorInstanceSubData.TimeSinceLastPathToTargetEntityCheck = 1f;
                    ZenmevelPoint myPoint = CalculateCenterOfMass( 0 );
                    ZenmevelPoint targetPoint = ActorInstanceSubData.PursuingTarget.CalculateCenterOfMass( 0 );
                    switch ( aiType ) {
                        case MonsterAIType.NPCPathingFollower:
                            //Don't go all the way to their chest. this will have them end up "touching" them.
                            targetPoint.Y -= 20;
                            break;
                    }
                    this.ActorInstanceSubData.FindShortestPathBetweenTilesNonSim(
                        this.CurrentChunk.GetTileAtPoint( myPoint.X, myPoint.Y ),
                        this.CurrentChunk.GetTileAtPoint( targetPoint.X, targetPoint.Y ),
                        this,
                        ActorInstanceSubData.PursuingTarget
                    );
                } else
                    ActorInstanceSubData.TimeSinceLastPathToTargetEntityCheck -= Game.Instance.GameDeltaTime;

                // With no usable path, or during a poor angular turn, the entity falls back to
                // homing directly on the target.
                if ( ( this.ActorInstanceSubData.PathToTargetEntity == null ||
                    this.ActorInstanceSubData.PathToTargetEntity.Count == 0 ) ||
                    ( this.ActorInstanceSubData.SecondsRemainingForPoorAngularTurn > 0f ) ) {
                    doChaseTarget = true;
                    mustHomeOnTarget = true;
                }

                // Following a path clears the lock and homing. A waypoint is the tile's top-left
                // corner plus 32 on each axis and is popped once the approximate distance is at
                // most 30, or at most 10 for the final one. Example: being 20 from an intermediate
                // waypoint pops it and steers toward the next, while 20 from the last waypoint
                // does not.
                if ( this.ActorInstanceSubData.PathToTargetEntity != null &&
                    this.ActorInstanceSubData.PathToTargetEntity.Count > 0 && this.ActorInstanceSubData.SecondsRemainingForPoorAngularTurn <= 0f ) {
                    this.ActorInstanceSubData.IsLockedOntoChaseTargetUntilWeDie = false;
                    this.ActorInstanceSubData.IsCurrentlyHoming = false;
                    Tile nextTile = ActorInstanceSubData.PathToTargetEntity[0];

                    int nextTileLeft = nextTile.LeftInWorldCoordinates + 32;
                    int nextTileTop = nextTile.TopInWorldCoordinates + 32;

                    ZenmevelPoint ourCenterOfMass = this.CalculateCenterOfMass( 0 );

                    if ( Mat.ApproxDistanceBetweenPointsFast(
                        nextTileLeft, nextTileTop,
                        ourCenterOfMass.X, ourCenterOfMass.Y, 30 ) <=
                        ( ActorInstanceSubData.PathToTargetEntity.Count <= 1
                            //if I'm on the end, have me head for it more closely than I normally would
                            ? 10
                             //else just use a slightly lazier threshold
                            : 30 ) ) {
                        ActorInstanceSubData.PathToTargetEntity.RemoveAt( 0 );
                        if ( ActorInstanceSubData.PathToTargetEntity.Count > 0 ) {
                            nextTile = ActorInstanceSubData.PathToTargetEntity[0];
                            nextTileLeft = nextTile.LeftInWorldCoordinates + 32;
                            nextTileTop = nextTile.TopInWorldCoordinates + 32;
                        } else
                            nextTile = null;
                    }
                    // Each axis independently gets full speed toward the waypoint, so a diagonal
                    // step uses speed on both axes and an exactly aligned axis gets 0. The
                    // waypoint also becomes the wander point, and if the last waypoint was just
                    // popped, dx and dy stay 0.
                    if ( nextTile != null ) {
                        if ( nextTileLeft < ourCenterOfMass.X )
                            dx = -speed;
                        else if ( nextTileLeft > ourCenterOfMass.X )
                            dx = speed;
                        else
                            dx = 0;

                        if ( nextTileTop < ourCenterOfMass.Y )
                            dy = -speed;
                        else if ( nextTileTop > ourCenterOfMass.Y )
                            dy = speed;
                        else
                            dy = 0;

                        ActorInstanceSubData.SetAIWanderPoint(
                            ZenmevelPoint.Create( nextTileLeft, nextTileTop ) );
                    }
                }

                break;
            case MonsterAIType.PursuingOrStationaryNonAttacker:
                // This type homes whenever it has a target. When AI_ShouldUseTouchRangeAbility
                // agrees, a use of firstTouchRangeAbility built from the target and this entity is
                // queued in the target's chunk. Without a target, homing stops and a zero move is
                // set, which is queued at the end only if it differs from the current movement
                // deltas.
                mustHomeOnTarget = true;
                doChaseTarget = ActorInstanceSubData.PursuingTarget != null;

                AbilityType firstTouchRangeAbility = AbilityType.None;
                switch ( TypeData.Type ) {
                    case GameEntityType.ItemAttractiveDroppedOnDeath:
                    case GameEntityType.MinorHealingAttractiveDrop:
                        firstTouchRangeAbility = AbilityType.None;
                        break;
                }

                if ( AI_ShouldUseTouchRangeAbility( ActorInstanceSubData.PursuingTarget, firstTouchRangeAbility ) ) {

                    //Use the hidden onad that picks up pickups to pick us up :)
                    ActorInstanceSubData.PursuingTarget.CurrentChunk.QueueAbilityUse(
                        QueuedAbilityUse.Create( ActorInstanceSubData.PursuingTarget, this, Ability.Create( firstTouchRangeAbility ) ) );
                }

                if ( ActorInstanceSubData.PursuingTarget == null ) {
                    ActorInstanceSubData.IsCurrentlyHoming = false;
                    shouldIssueMovement = true;
                    dx = 0;
                    dy = 0;
                }

                break;
            case MonsterAIType.ChangeForm:
                // ChangeForm tries NonPlayerChangeForm toward the behavior's ChangesIntoForm on
                // every call that reaches here, and it issues no movement of its own.
                QueuedAbilityUse changeFormAbilityUse = QueuedAbilityUse.Create( this.PrimaryKeyID, Ability.Create( AbilityType.NonPlayerChangeForm ) );
                changeFormAbilityUse.TargetEntityType = ActorInstanceSubData.aiCurrentBehavior.ChangesIntoForm;
                //Having a slight chance of a failure is fine here, because the monster will just try again later
                this.TryToUseAbility( changeFormAbilityUse );

                assignDx = false;
                doChaseTarget = false;
                break;
        }

        // Movement is allowed only when not guarding and not telegraphing, and, for types stopped
        // by action stances, not while the soft outline stance is Hit or Magic. When it is
        // disallowed, no movement command is queued this call.
        bool thingsThatCanPreventMovementAllowWeMove = !ActorInstanceSubData.aiIsGuarding && ActorInstanceSubData.RemainingTelegraphingTime <= 0f;
        if ( thingsThatCanPreventMovementAllowWeMove && this.TypeData.ActorSubData.IsStoppedFromMovingByActionStances ) {
            if ( this.ActorInstanceSubData.SoftOutlineStance == ActorImageStance.Hit ||
                this.ActorInstanceSubData.SoftOutlineStance == ActorImageStance.Magic )
                thingsThatCanPreventMovementAllowWeMove = false;
        }

        if ( thingsThatCanPreventMovementAllowWeMove ) {
            // Types that already asked to move (pathing, and the stationary non-attacker with no
            // target) keep that request; all others move only if they are chasing.
            if ( !shouldIssueMovement )
                shouldIssueMovement = doChaseTarget;
            if ( doChaseTarget ) {
                // A zero or negative speed stops an entity that is moving and ends the step, so no
                // jump is attempted either.
                if ( ( speed <= 0f ) ) {
                    if ( ActorInstanceSubData.TargetMovementDeltaX != 0f || ActorInstanceSubData.TargetMovementDeltaY != 0f ) {
                        //if we're currently moving, STOP
                        this.QueueMovementCommand( 0f, 0f );
                    }
                    return;
                }

                ZenmevelPoint targetPoint = this.CurrentLocation;
                float chaseSpeed;
                // With a target, movement aims at its center of mass at full speed; homing types
                // set IsCurrentlyHoming and suppress the direct movement command.
                if ( this.ActorInstanceSubData.PursuingTarget != null ) {
                    
                    targetPoint = this.ActorInstanceSubData.PursuingTarget.CalculateCenterOfMass( 0 );
                    chaseSpeed = speed;
                    if ( mustHomeOnTarget ) {
                        ActorInstanceSubData.IsCurrentlyHoming = true;
                        shouldIssueMovement = false; //Homing movement cannot use WASD movement simultaneously
                    }
                } else {
                    //make sure we are actually doing pointless movement in a pointless direction
                    if ( this.ActorInstanceSubData.aiBothLastLocation.X == this.CurrentLocation.X ||
                        this.ActorInstanceSubData.aiBothLastLocation.Y == this.CurrentLocation.Y ) {
                        this.ActorInstanceSubData.aiTimeSinceBothLocationWasDifferent += Game.Instance.GameDeltaTime;
                    } else {
                        this.ActorInstanceSubData.aiBothLastLocation = this.CurrentLocation;
                        this.ActorInstanceSubData.aiTimeSinceBothLocationWasDifferent = 0f;
                    }

                    if ( this.ActorInstanceSubData.aiOneLastLocation.X == this.CurrentLocation.X &&
                        this.ActorInstanceSubData.aiOneLastLocation.Y == this.CurrentLocation.Y ) {
                        this.ActorInstanceSubData.aiTimeSinceOneLocationWasDifferent += Game.Instance.GameDeltaTime;
                    } else {
                        this.ActorInstanceSubData.aiOneLastLocation = this.CurrentLocation;
                        this.ActorInstanceSubData.aiTimeSinceOneLocationWasDifferent = 0f;
                    }


                    // The wander timer counts down only while there is no target; types that set
                    // it to 10000 earlier in this call never reach 0 this way.
                    this.ActorInstanceSubData.aiTimeRemainingBeforePickNextWanderPoint -= Game.Instance.GameDeltaTime;

                    if ( entityCanFly ) {
                        //if flying
                        bool wanderPointShouldBeUpdated = false;
                        // A flyer picks a new wander point when the timer runs out, when it has
                        // been fully still or partly still longer than its MaxFlyingTime limits,
                        // or when the wander point is still (0,0).
                        if ( this.ActorInstanceSubData.aiTimeRemainingBeforePickNextWanderPoint <= 0f ) {
                            wanderPointShouldBeUpdated = true; //first check
                        } else if ( this.ActorInstanceSubData.aiTimeSinceOneLocationWasDifferent > this.TypeData.ActorSubData.MaxFlyingTimeBeforeOnePositionIsDifferent ) {
                            wanderPointShouldBeUpdated = true; //second check
                        } else if ( this.ActorInstanceSubData.aiTimeSinceBothLocationWasDifferent > this.TypeData.ActorSubData.MaxFlyingTimeBeforeBothPositionIsDifferent ) {
                            wanderPointShouldBeUpdated = true; //third check
                        } else if ( this.ActorInstanceSubData.aiWanderPoint.X == 0 && this.ActorInstanceSubData.aiWanderPoint.Y == 0 ) {
                            wanderPointShouldBeUpdated = true; //uninitted. shouldnt get here except for newly made things
                        }

                        if ( wanderPointShouldBeUpdated ) {
                            //Start a new move to wander to then!
                            int minLeft = 128;
                            int maxRight = this.CurrentChunk.CurrentWidthInPixels - 128;
                            int minTop = minLeft;
                            int maxBottom = this.CurrentChunk.CurrentHeightInPixels - 128;

                            ZenmevelPoint newPoint;

                            // Free flyers offset their position by between 1600 and 4000 pixels in
                            // X and between 200 and 400 in Y, each in a random direction, and the
                            // result is clamped to 128 pixels inside the chunk. Example: in a
                            // chunk 2000 wide, X 1500 plus 2000 gives 3500, which is clamped to
                            // 1872.
                            if ( dontStopChasingDistanceBased ) {
                                //start by making a random wander
                                newPoint = ZenmevelPoint.Create(
                                    CurrentLocation.X + ( Configuration.PermanentRandom.NextBool()
                                    ? Configuration.PermanentRandom.Next( 1600, 4000 )
                                    : -Configuration.PermanentRandom.Next( 1600, 4000 ) ),
                                    CurrentLocation.Y + ( Configuration.PermanentRandom.NextBool()
                                    ? Configuration.PermanentRandom.Next( 200, 400 )
                                    : -Configuration.PermanentRandom.Next( 200, 400 ) )
                                  );
                            } else {

                                //Special case for 'on one side or the other' of the screen near edges. Don't let them head for the middle then.
                                bool shouldAscendLeftSide = ActorInstanceSubData.TargetMovementDeltaX > 0f;
                                // Linear flyers instead aim across the chunk at their current Y:
                                // within 256 of the left edge (counting half-width) they aim at
                                // maxRight, and near the right edge at minLeft. Elsewhere a
                                // positive TargetMovementDeltaX aims at minLeft and any other
                                // value at maxRight, with a coin flip when the delta rounds to 0.
                                if ( Mathf.RoundToInt( ActorInstanceSubData.TargetMovementDeltaX ) == 0 ) shouldAscendLeftSide = Configuration.PermanentRandom.NextBool();
                                if ( this.CurrentLocation.X - this.TypeData.BaseCollisionWithActorHalfWidth < 256 ) {
                                    //We're clearly on the left side!  can only go right!
                                    newPoint =
                                        ZenmevelPoint.Create( maxRight, this.CurrentLocation.Y );
                                } else if ( this.CurrentLocation.X + this.TypeData.BaseCollisionWithActorHalfWidth > this.CurrentChunk.CurrentWidthInPixels - 256 ) {
                                    //We're clearly on the right side!  can only go left!
                                    newPoint =
                                        ZenmevelPoint.Create( minLeft, this.CurrentLocation.Y );
                                } else if ( shouldAscendLeftSide ) {
                                    newPoint =
                                        ZenmevelPoint.Create( minLeft, this.CurrentLocation.Y );
                                } else {
                                    newPoint =
                                        ZenmevelPoint.Create( maxRight, this.CurrentLocation.Y );
                                }
                            }


                            if ( newPoint.X < minLeft )
                                newPoint.X = minLeft;
                            if ( newPoint.X > maxRight )
                                newPoint.X = maxRight;

                            if ( newPoint.Y < minTop )
                                newPoint.Y = minTop;
                            if ( newPoint.Y > maxBottom )
                                newPoint.Y = maxBottom;

                            // If the point's tile is empty and no solid tile lies above it in its
                            // column, the first solid tile below sets the height. When the row gap
                            // is outside MinHeightInSkyToShootFor to MaxHeightInSkyToShootFor, a
                            // random row count in that range above the solid tile, times
                            // Tile.TILE_WIDTH_AND_HEIGHT_IN_PIXELS, is used if strictly between
                            // minTop and maxBottom. Example: point row 10, ground row 30, limits 3
                            // and 6: a gap of 20 is too big, and a draw of 4 gives row 26.
                            Tile tile = this.CurrentChunk.GetTileAtPoint( newPoint.X, newPoint.Y );

                            if ( tile != null &&
                                tile.GetIsCompletelyEmpty() ) {
                                //If this is just empty, we can prevent throwing it up too high into the air, and repeat-terraining it :)
                                bool hasTopSurface = false;
                                for ( int i = tile.RowInChunk - 1; i >= 0; i-- ) {
                                    Tile thisOne = this.CurrentChunk.GetTileAtTileCoordinate( tile.ColumnInChunk, i );
                                    if ( thisOne != null && !thisOne.GetIsCompletelyEmpty() ) {
                                        hasTopSurface = true;
                                        break;
                                    }
                                }

                                if ( !hasTopSurface ) {
                                    //if we didn't already have a surface above, try to find one down farther (since it was empty, it must be the case that it's good)
                                    for ( int i = tile.RowInChunk + 1; i < this.CurrentChunk.CurrentHeightInTiles; i++ ) {
                                        Tile thisOne = this.CurrentChunk.GetTileAtTileCoordinate( tile.ColumnInChunk, i );
                                        if ( thisOne != null && !thisOne.GetIsCompletelyEmpty() ) {
                                            //if this height is too high up, clamp it to stay lower
                                            if ( thisOne.RowInChunk - tile.RowInChunk > this.TypeData.ActorSubData.MaxHeightInSkyToShootFor ||
                                                thisOne.RowInChunk - tile.RowInChunk < this.TypeData.ActorSubData.MinHeightInSkyToShootFor ) {

                                                int newHeight = ( thisOne.RowInChunk -
                                                    Configuration.PermanentRandom.NextInclus(
                                                    this.TypeData.ActorSubData.MinHeightInSkyToShootFor,
                                                    this.TypeData.ActorSubData.MaxHeightInSkyToShootFor ) )
                                                    * Tile.TILE_WIDTH_AND_HEIGHT_IN_PIXELS;

                                                if ( newHeight > minTop &&
                                                    newHeight < maxBottom )
                                                    newPoint.Y = newHeight;
                                            }

                                            break;
                                        }
                                    }
                                }
                            }

                            this.ActorInstanceSubData.SetAIWanderPoint( newPoint );
                        }
                    } else {
                        //if not a flying entity 
                        bool atBound = false;
                        // A walker is at a bound when it cares about falling and cannot move
                        // forward without falling. Otherwise it is at a bound on ground-level
                        // dungeons when within 256 of either chunk edge (counting half-width), and
                        // in any case when it cannot walk or jump up in its target direction.
                        bool groundLevelNode = this.CurrentChunk != null && this.CurrentChunk.Metadata != null &&
                            this.CurrentChunk.Metadata.DungeonNode.Dungeon.IsGroundLevel;

                        if ( GetShouldCareAboutMovingForwardWithoutFalling() &&
                            !CalculateCanMoveForwardWithoutFalling() ) {
                            atBound = true;
                        } else {
                            if ( groundLevelNode ) {
                                if ( this.CurrentLocation.X - this.TypeData.BaseCollisionWithActorHalfWidth < 256 ) {
                                    atBound = true;
                                } else if ( this.CurrentLocation.X + this.TypeData.BaseCollisionWithActorHalfWidth > this.CurrentChunk.CurrentWidthInPixels - 256 ) {
                                    atBound = true;
                                }
                            }

                            if ( !atBound ) {
                                if ( !CalculateCanWalkOrJumpUpInTargetDirection() ) {
                                    atBound = true;
                                }
                            }
                        }

                        bool wanderPointShouldBeUpdated = false;
                        // Being at a bound forces a new wander point at once; otherwise the timer
                        // running out, standing still for more than 0.1 seconds of game time, or
                        // an unset (0,0) point triggers one.
                        if ( atBound ) {
                            //if we're about to walk off the edge, then just don't bother
                            wanderPointShouldBeUpdated = true;
                        } else if ( this.ActorInstanceSubData.aiTimeRemainingBeforePickNextWanderPoint <= 0f ) {
                            wanderPointShouldBeUpdated = true; //first check
                        } else if ( this.ActorInstanceSubData.aiTimeSinceOneLocationWasDifferent > 0.1f ) {
                            wanderPointShouldBeUpdated = true; //second check
                        } else if ( this.ActorInstanceSubData.aiWanderPoint.X == 0 && this.ActorInstanceSubData.aiWanderPoint.Y == 0 ) {
                            wanderPointShouldBeUpdated = true; //uninitted. shouldnt get here except for newly made things
                        }


                        if ( wanderPointShouldBeUpdated ) {
                            //Start a new move to wander to then!
                            int minLeft = 128;
                            int maxRight = this.CurrentChunk.CurrentWidthInPixels - 64 - 64;

                            ZenmevelPoint newPoint;
                            // Near an edge of a ground-level chunk the walker heads for the
                            // opposite limit, and elsewhere it picks a side at random; both limits
                            // sit 128 pixels in from the chunk edges.
                            if ( groundLevelNode && this.CurrentLocation.X - this.TypeData.BaseCollisionWithActorHalfWidth < 256 ) {
                                //We're close to the left edge, so only attempt to walk to the right!
                                newPoint =
                                   ZenmevelPoint.Create(
                                     maxRight,
                                     this.CurrentLocation.Y );

                            } else if ( groundLevelNode && this.CurrentLocation.X + this.TypeData.BaseCollisionWithActorHalfWidth > this.CurrentChunk.CurrentWidthInPixels - 256 ) {
                                //We're close to the right edge, so only attempt to walk to the left!
                                newPoint =
                                   ZenmevelPoint.Create(
                                     minLeft,
                                     this.CurrentLocation.Y );
                            } else {
                                //We're nowhere we need to be saved, so just pick a random spot
                                if ( Configuration.PermanentRandom.NextBool() )
                                    newPoint =
                                       ZenmevelPoint.Create(
                                         minLeft,
                                         this.CurrentLocation.Y );
                                else
                                    newPoint =
                                     ZenmevelPoint.Create( maxRight,
                                      this.CurrentLocation.Y );
                            }


                            this.ActorInstanceSubData.SetAIWanderPoint( newPoint );
                        }

                        //override this bit
                        this.ActorInstanceSubData.aiWanderPoint.Y = this.CurrentLocation.Y;

                    }

                    //either way, we want to update the pursuit point to the updated aiWanderPoint value
                    targetPoint = this.ActorInstanceSubData.aiWanderPoint;

                    // While wandering, NPC-capable entities in a chunk under
                    // IsUnderIlariProtection move at half speed unless their WindblownRate is
                    // non-zero; chasing a target always uses full speed.
                    if ( this.CurrentChunk.IsUnderIlariProtection &&
                        TypeData.ActorSubData.GetCanBeNPC( false, false ) &&
                        this.ActorInstanceSubData.WindblownRate == 0f )
                        chaseSpeed = speed * 0.5f;
                    else
                        chaseSpeed = speed;
                }
                //if we can fly, use a mix of stuff!  otherwise, just move right/left
                if ( !entityCanFly )
                    targetPoint.Y = this.CurrentLocation.Y;

                // For walkers differenceY is always 0 after the Y override, so they stop issuing
                // movement only when exactly at the target X.
                int differenceX = targetPoint.X - this.CurrentLocation.X;
                int differenceY = targetPoint.Y - this.CurrentLocation.Y;

                if ( differenceX == 0 && differenceY == 0 ) {
                    shouldIssueMovement = false; //just don't bother, cause we don't want to do anything with 0, 0
                }

                if ( shouldIssueMovement ) {
                    if ( this.ActorInstanceSubData.aiNonMovementSettingMelee_MayDoCheckMoveUntilActuallyMoves )
                        this.ActorInstanceSubData.aiNonMovementSettingMelee_MayDoCheckMoveUntilActuallyMoves = false; //just to prevent this from doing weird stuff if we ever go back to it
                    // Free flyers split chaseSpeed along the angle to the target point, so the
                    // movement vector has length chaseSpeed; at angle 0, dx is chaseSpeed and dy
                    // is 0. Walkers and linear flyers move at full chaseSpeed toward the target's
                    // side, taking the positive direction when X already matches, and the vertical
                    // part is then dropped for everyone but free flyers.
                    if ( entityCanFly && dontStopChasingDistanceBased ) {
                        //figure out the angle between my chase target and me, basically
                        double angle = Mat.AngleBetweenPointsRadiansDouble( this.CurrentLocation.X, this.CurrentLocation.Y, targetPoint.X, targetPoint.Y );
                        dx = (float)( chaseSpeed * System.Math.Cos( angle ) );
                        dy = (float)( chaseSpeed * System.Math.Sin( angle ) );
                    } else {
                        if ( differenceX < 0 )
                            dx = -chaseSpeed;
                        else
                            dx = chaseSpeed;
                    }
                }

                //override dy stuff
                if ( !entityCanFly || !dontStopChasingDistanceBased )
                    dy = 0;
            }

            // When mayChangeDx is false, a non-zero stored horizontal delta replaces whatever dx
            // was computed; LinearFlying relies on this together with its edge flips.
            if ( !mayChangeDx && this.ActorInstanceSubData.TargetMovementDeltaX != 0f ) {
                dx = this.ActorInstanceSubData.TargetMovementDeltaX;
            }

            // Divers feed dyy through SetMovementDesiredDeltaY; other entities that can jump may
            // instead send a jump request there using the negated maximum jump rate.
            if ( doDY )
                SetMovementDesiredDeltaY( ref shouldIssueMovement, ref dy, ref dx, dyy );
            else if ( GetEffectiveCanJump( false ) ) {
                // While the current jump is disabled but not all jumps are,
                // ElapsedDisabledJumpTime builds up. Once it passes
                // AmountOfTimeBetweenDoubleJumpsIfMonster, it resets, another jump is counted as
                // used, the jump timer restarts and reckless leaping ends.
                if ( GetIsCurrentJumpDisabled() && !GetAreAllJumpsDisabled() ) {
                    //wait a bit, then allow the next jump
                    this.ActorInstanceSubData.ElapsedDisabledJumpTime += Game.Instance.GameDeltaTime;
                    if ( this.ActorInstanceSubData.ElapsedDisabledJumpTime > this.TypeData.ActorSubData.AmountOfTimeBetweenDoubleJumpsIfMonster ) {
                        this.ActorInstanceSubData.ElapsedDisabledJumpTime = 0f;
                        this.ActorInstanceSubData.NumberOfJumpsUsed++;
                        this.ActorInstanceSubData.ElapsedJumpTimeThisJump = 0f;
                        this.ActorInstanceSubData.aiIsLeapingRecklessly = false;
                    }
                }

                // Only one branch is taken, in this order: reckless leaping; bouncing while the
                // horizontal delta is non-zero; a target with smaller Y within
                // JumpsWhenChasingHigherTargetThatIsWithinDistance on X; or, for entities with
                // 1000000 or more jumps, any target with smaller Y. The last two need assignDx and
                // no poor angular turn. Example: with a limit of 150, a target 120 away on X with
                // smaller Y triggers a jump.
                if ( !GetIsCurrentJumpDisabled() ) {
                    if ( this.ActorInstanceSubData.aiIsLeapingRecklessly )
                        SetMovementDesiredDeltaY( ref shouldIssueMovement, ref dy, ref dx, -GetEffectiveMaximumJumpRate() );
                    else if ( this.TypeData.ActorSubData.BouncesWhenMovingHorizontally && this.ActorInstanceSubData.TargetMovementDeltaX != 0f )
                        SetMovementDesiredDeltaY( ref shouldIssueMovement, ref dy, ref dx, -GetEffectiveMaximumJumpRate() );
                    else if ( this.TypeData.ActorSubData.JumpsWhenChasingHigherTargetThatIsWithinDistance > 0 &&
                        this.ActorInstanceSubData.SecondsRemainingForPoorAngularTurn <= 0f ) {
                        //jump after a higher target, but only when it is close enough
                        if ( this.ActorInstanceSubData.PursuingTarget != null && assignDx &&
                            this.ActorInstanceSubData.PursuingTarget.CurrentLocation.Y < this.CurrentLocation.Y ) {
                            absDistanceX = Math.Abs( this.CurrentLocation.X - this.ActorInstanceSubData.PursuingTarget.CurrentLocation.X );
                            if ( absDistanceX <= this.TypeData.ActorSubData.JumpsWhenChasingHigherTargetThatIsWithinDistance )
                                SetMovementDesiredDeltaY( ref shouldIssueMovement, ref dy, ref dx, -GetEffectiveMaximumJumpRate() );
                        }
                    } else if ( GetEffectiveMaxNumberOfJumps() >= 1000000 &&
                        this.ActorInstanceSubData.SecondsRemainingForPoorAngularTurn <= 0f ) {
                        if ( this.ActorInstanceSubData.PursuingTarget != null && assignDx &&
                            this.ActorInstanceSubData.PursuingTarget.CurrentLocation.Y < this.CurrentLocation.Y )
                            SetMovementDesiredDeltaY( ref shouldIssueMovement, ref dy, ref dx, -GetEffectiveMaximumJumpRate() );
                    }
                }
            }

            // A command is queued only when movement is wanted and dx or dy differs from the
            // current target deltas, so an unchanged heading sends nothing.
            if ( shouldIssueMovement &&
                ( this.ActorInstanceSubData.TargetMovementDeltaX != dx || this.ActorInstanceSubData.TargetMovementDeltaY != dy ) ) {
                this.QueueMovementCommand( dx, dy );
            }
        }
    }

}
