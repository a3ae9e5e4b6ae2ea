/*
 * Translates a player's held and freshly pressed keys into world-map movement and one-shot
 * abilities, and answers AI questions about pursuit range, friendly-fire immunity, melee cooldowns
 * and whether to flee or pursue. The world-map handler stops early for non-player entities, paused
 * maps, open GUI windows, entities pulled out of time and entities not fully loaded. Only after
 * those checks does it reset the movement speeds and read the keybinds. Pursuit range is built in
 * three steps: AI_GetBasePursuitRange supplies a base value, GetPursuitScaleForTarget scales it,
 * and GetEffectivePursuitRangeForTarget applies the floors; AI_GetShouldPursueEntity then compares
 * the result against a distance. The melee cooldown list in ActorInstanceSubData is shared:
 * LogMeleeOrPierceAgainstOtherEntity writes records, and GetCanMeleeOrPierceOtherEntity refuses
 * any target that has one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public partial class GameEntity
{
    /// <summary>
    /// Reads continuous movement keys into the world-map speed fields, then consumes one-shot
    /// presses for ghost mode and for entering or exiting. Any early return leaves the speed fields
    /// and the waiting presses as they were.
    /// </summary>
    public void ProcessChangesFromDirectControlsForWorldMap()
    {
        // not valid
        if (TypeData.Category != GameEntityCategory.Actor || PlayerCharacterInstanceSubData == null)
            return;
        // Only a player character standing on the world map, with the map not locally paused, gets
        // past this point.
        if (!PlayerCharacterInstanceSubData.IsOnWorldMap_DoNotSetDirectly || PlayerCharacterInstanceSubData.IsWorlMapLocallyPausedNonSim)
            return;

        //this is a valid execution frame... but we purposefully get a relatively late start, to give GUI windows time to rectify themselves
        if (SettingsMenu.Instance.ShouldBeDrawnNextGUIFrame ||
            InputBindingsMenu.Instance.ShouldBeDrawnNextGUIFrame ||
            EditInputBindingWindow.Instance.ShouldBeDrawnNextGUIFrame ||
            EscapeMenu.Instance.ShouldBeDrawnNextGUIFrame ||
            ChatPopup.Instance.ShouldBeDrawnNextGUIFrame ||
            ReferenceMenu.Instance.ShouldBeDrawnNextGUIFrame ||
            CraftingCategoryMenu.Instance.ShouldBeDrawnNextGUIFrame ||
            CraftingEquipKnownMenu.Instance.ShouldBeDrawnNextGUIFrame ||
            CraftingCraftNewMenu.Instance.ShouldBeDrawnNextGUIFrame ||
            ViewUnlocksMenu.Instance.ShouldBeDrawnNextGUIFrame ||
            SettlementStockpileWindow.Instance.ShouldBeDrawnNextGUIFrame )
        {
            // Because this return comes before any press is cleared, key presses made while a
            // window is opening stay in the waiting array and are handled on a later call.
            return;
        }

        // An entity pulled out of time cannot act, so its only action here is to ask to be brought
        // back.
        if ( IsPulledOutOfTime)
        {
            // Each condition guards against a duplicate or premature request: no cross-chunk
            // effects may be queued, the entity must not be marked for removal, it must have no
            // chunk and no pending ability uses, and this process must be allowed to request
            // abilities for it.
            if (Game.Instance.QueuedCrossChunkEffects.Count <= 0 &&
                    !ToBeRemovedAfterShrinks &&
                    !DoNotSetDirectly_ToBeRemovedNow &&
                    this.CurrentChunk == null &&
                    !Game.Instance.GetAreThereAnyPendingAbilityUsesForEntity(this) &&
                    this.GetRoleOfThisProcessInSimulatingThisEntity().GetMayRequestAbilityUsesForThisEntity())
            {
                Game.Instance.QueueAbilityUse(QueuedAbilityUse.Create(this.PrimaryKeyID, Ability.Create(AbilityType.BringBackIntoTime)));
            }
            // Returns whether or not the request was queued, so no input is read while out of
            // time.
            return;
        }

        // make sure we're fully loaded in
        if (this.GetIsConsideredAbsentFromChunk(AbsenteeType.NewAbilityUse))
            return;

        // Assigned only in the ship branch below; the confirm handler looks the region up again.
        Region currentRegion;

        if (PlayerCharacterInstanceSubData.WorldMapStatus == PlayerWorldMapStatus.InDeepSeaShip)
        {
            // A player in a deep-sea ship is forced out when the region under it refuses entry.
            currentRegion = World.Instance.FindRegionAtWorldMapLocation(PlayerCharacterInstanceSubData.WorldMapLocationSim);

            //check to see if we need to start issuing a forced exit
            if (currentRegion != null && !currentRegion.GetCanBeEnteredBy(this))
            {
                //don't queue up multiple forced exit abilities
                if (!Game.Instance.GetAreThereAnyPendingAbilityUsesForEntity(this, AbilityType.ExitWorldMapShip))
                    Game.Instance.QueueAbilityUse(QueuedAbilityUse.Create(this.PrimaryKeyID, Ability.Create(AbilityType.ExitWorldMapShip)));
                // Returning here also skips the speed reset below, so the speeds from the previous
                // call are left in place.
                return;
            }

        }

        //first the immediate continuous stuff
        PlayerCharacterInstanceSubData.WorldMapMovementSpeedYNonSim = 0;
        // Both axes are zeroed first, so releasing every key stops movement on this call.
        PlayerCharacterInstanceSubData.WorldMapMovementSpeedXNonSim = 0;
        // Up is checked before Down, so Up wins when both are held; negative Y means up.
        if (Game.Instance.ActiveKeyBinds[(int)KeyBind.Ingame_Up] != InputSource.None)
            PlayerCharacterInstanceSubData.WorldMapMovementSpeedYNonSim = -4;
        else if (Game.Instance.ActiveKeyBinds[(int)KeyBind.Ingame_Down] != InputSource.None)
            PlayerCharacterInstanceSubData.WorldMapMovementSpeedYNonSim = 4;
        // Right wins over Left. For example, holding Up and Right together gives X = 4 and Y = -4.
        if (Game.Instance.ActiveKeyBinds[(int)KeyBind.Ingame_Right] != InputSource.None)
            PlayerCharacterInstanceSubData.WorldMapMovementSpeedXNonSim = 4;
        else if (Game.Instance.ActiveKeyBinds[(int)KeyBind.Ingame_Left] != InputSource.None)
            PlayerCharacterInstanceSubData.WorldMapMovementSpeedXNonSim = -4;


        //now see what the player may be asking for with one-time abilities
        if ( Game.Instance.DirectControlKeyBindsWaitingForHandlingSinceInitialKeyPress[(int)KeyBind.SwitchToGhostMode_UKB1] != InputSource.None)
        {
            //just spam ignored errors, I guess
            TryToUseAbility(Ability.Create(AbilityType.SwitchToGhostMode), null);
        }
        // Not an else branch, so pressing both ghost keys tries to switch into ghost mode and then
        // back out on the same call.
        if (Game.Instance.DirectControlKeyBindsWaitingForHandlingSinceInitialKeyPress[(int)KeyBind.SwitchToNonGhostMode_UKB1] != InputSource.None)
        {
            //just spam ignored errors, I guess
            TryToUseAbility(Ability.Create(AbilityType.SwitchToNonGhostMode), null);
        }
        // Clearing both presses consumes them, so each press is tried once even if its ability
        // fails; without this, the ability would be retried on every call.
        Game.Instance.DirectControlKeyBindsWaitingForHandlingSinceInitialKeyPress[(int)KeyBind.SwitchToGhostMode_UKB1] = InputSource.None;
        Game.Instance.DirectControlKeyBindsWaitingForHandlingSinceInitialKeyPress[(int)KeyBind.SwitchToNonGhostMode_UKB1] = InputSource.None;

        //not any continuous abilities, so go ahead and handle entering/exiting
        if (Game.Instance.DirectControlKeyBindsWaitingForHandlingSinceInitialKeyPress[(int)KeyBind.Ingame_ConfirmOrAction2] != InputSource.None)
        {
            // The press is consumed before the movement check, so a confirm made while moving is
            // discarded rather than deferred.
            Game.Instance.DirectControlKeyBindsWaitingForHandlingSinceInitialKeyPress[(int)KeyBind.Ingame_ConfirmOrAction2] = InputSource.None;

            //if we're not moving, attempt to auto-enter a chunk
            if (PlayerCharacterInstanceSubData.WorldMapMovementSpeedXNonSim == 0
             && PlayerCharacterInstanceSubData.WorldMapMovementSpeedYNonSim == 0)
            {
                // Looked up again because the earlier lookup ran only for players in a ship.
                currentRegion = World.Instance.FindRegionAtWorldMapLocation(PlayerCharacterInstanceSubData.WorldMapLocationSim);

                if ( currentRegion != null )
                {
                    // Regions flagged this way replace the default chunk entry with a
                    // type-specific action.
                    if (currentRegion.TypeData.TakesAlternateActionWhenPlayerTriesToEnter)
                    {
                        switch (currentRegion.TypeData.Type)
                        {
                            // At a port, Normal status boards the ship and any other status leaves
                            // it.
                            case RegionType.DeepSeaPort:
                                //we're outside of the ship, so enter it if we're on the dock
                                if (PlayerCharacterInstanceSubData.WorldMapStatus == PlayerWorldMapStatus.Normal)
                                    TryToUseAbility(Ability.Create(AbilityType.EnterWorldMapShip), null);
                                else
                                    TryToUseAbility(Ability.Create(AbilityType.ExitWorldMapShip), null);
                                // Other region types with the flag match no case, so pressing
                                // confirm on them does nothing.
                                break;
                        }
                    }
                    else
                    {
                        //just check for the default abilities
                        if (PlayerCharacterInstanceSubData.WorldMapStatus == PlayerWorldMapStatus.Normal)
                            TryToUseChunkTransitionAbility(AbilityType.EnterGroundLevelChunkOfCurrentRegion, null, -1, -1, false, false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns 1 when already pursuing this target, or when damaged and at least Large scale;
    /// &amp;&amp; binds tighter than ||, so pursuing alone is enough. Bosses also get 1. Every
    /// other case uses the target's detection multiplier.
    /// </summary>
    public float GetPursuitScaleForTarget(GameEntity PursuitTargetEntity)
    {
        bool isAlreadyPursuing = this.ActorInstanceSubData.PursuingTarget == PursuitTargetEntity;
        // Counts as damaged only once the lost stamina rounds to at least 1, so a loss of 0.3 does
        // not count.
        bool isDamaged = UnityEngine.Mathf.RoundToInt(lostStamina) > 0;

        if (isAlreadyPursuing || isDamaged && TypeData.ActorSubData.MonsterScale >= MonsterScale.Large)
            return 1; //no modifier

        //Boss maintain their usual potency, to discourage abusing bosses as bait
        if (this.CharacterInstanceSubData != null && this.CharacterInstanceSubData.BossType != BossType.None)
            return 1;

        return PursuitTargetEntity.GetEffectiveEnemyDetectionRangeMultiplier();
    }
    /// <summary>
    /// Requires ActorInstanceSubData to be non-null, since it is read without a check;
    /// AI_GetShouldPursueEntity checks it before calling.
    /// </summary>
    public int GetEffectivePursuitRangeForTarget(GameEntity PursuitTargetEntity, bool CanUseFiringRangeIfLargerThanPursuitRange)
    {
        bool isAlreadyPursuing = this.ActorInstanceSubData.PursuingTarget == PursuitTargetEntity;
        int pursuitRange = AI_GetBasePursuitRange(isAlreadyPursuing);
        bool isDamaged = UnityEngine.Mathf.RoundToInt(lostStamina) > 0;

        float multiplier = GetPursuitScaleForTarget(PursuitTargetEntity);

        // For example, a base of 3000 scaled by 0.5 gives 1500.
        pursuitRange = UnityEngine.Mathf.RoundToInt(pursuitRange * multiplier);

        // The range never falls below the entity's own collision height.
        if (pursuitRange < TypeData.BaseCollisionWithActorHeight)
            pursuitRange = TypeData.BaseCollisionWithActorHeight;
        // The range also never falls below the full collision width; a half-width of 40 raises
        // anything under 80 to 80.
        if (pursuitRange < TypeData.BaseCollisionWithActorHalfWidth + TypeData.BaseCollisionWithActorHalfWidth)
            pursuitRange = TypeData.BaseCollisionWithActorHalfWidth + TypeData.BaseCollisionWithActorHalfWidth;

        if (this.CharacterInstanceSubData != null && this.CharacterInstanceSubData.BossType != BossType.None)
        {
            switch (this.CharacterInstanceSubData.BossType)
            {
                // Micro bosses get minimum ranges. Damage takes precedence over pursuit: a damaged
                // boss is floored at 20000 even when it is already pursuing.
                case BossType.MicroBoss:
                case BossType.MinibossThatActsLikeMicroBoss:
                    //Micro bosses get overrides to their values to make your run worthwhile even if you fail.
                    if (isDamaged)
                    {
                        if (pursuitRange < 20000)
                            pursuitRange = 20000;
                    }
                    else if (isAlreadyPursuing)
                    {
                        if (pursuitRange < 10000)
                            pursuitRange = 10000;
                    }
                    else
                    {
                        if (pursuitRange < 5000)
                            pursuitRange = 5000;
                    }
                    // Other boss types keep the range computed above.
                    break;
            }
        }

        // The firing range is scaled by the same multiplier and replaces the pursuit range only
        // when larger. For example, a firing range of 4000 at 0.5 gives 2000, which beats a
        // pursuit range of 1500.
        if (CanUseFiringRangeIfLargerThanPursuitRange && this.ActorInstanceSubData.aiCurrentBehavior != null)
        {
            int rangedFiringRange = this.ActorInstanceSubData.aiCurrentBehavior.RangedFiringRange;
            if (isDamaged)
                rangedFiringRange = this.ActorInstanceSubData.aiCurrentBehavior.RangedFiringRangeWhenDamaged;

            rangedFiringRange = UnityEngine.Mathf.RoundToInt(rangedFiringRange * multiplier);

            if (rangedFiringRange > pursuitRange)
                pursuitRange = rangedFiringRange;
        }

        return pursuitRange;
    }
    /// <summary>
    /// Passes false, so firing range never widens the range used for this pursue decision.
    /// </summary>
    public bool AI_GetShouldPursueEntity(GameEntity PursuitTargetEntity)
    {
        if (PursuitTargetEntity == null || this.ActorInstanceSubData == null)
            return false;

        int pursuitRange = GetEffectivePursuitRangeForTarget(PursuitTargetEntity, false);
        if (pursuitRange <= 0)
            return false;

        // Pursuit is allowed when the distance is within the range, inclusive.
        return Mat.VeryBasicWrongRange(this.CurrentLocation, PursuitTargetEntity.CurrentLocation) <= pursuitRange;
    }
    /// <summary>
    /// Uses the stop range when this target is already being pursued and the start range otherwise,
    /// with a separate pair for damaged actors. Returns 0 when there is no behavior, though the
    /// collision floors later raise that value.
    /// </summary>
    private int AI_GetBasePursuitRange(bool IsAlreadyTargetingThisTarget)
    {
        if (this.ActorInstanceSubData == null || this.ActorInstanceSubData.aiCurrentBehavior == null)
            return 0;

        bool isDamaged = UnityEngine.Mathf.RoundToInt(lostStamina) > 0;

        if (isDamaged)
        {
            if (IsAlreadyTargetingThisTarget)
                return this.ActorInstanceSubData.aiCurrentBehavior.PursuitStopRangeWhenDamaged;
            else
                return this.ActorInstanceSubData.aiCurrentBehavior.PursuitStartRangeWhenDamaged;
        }
        else
        {
            if (IsAlreadyTargetingThisTarget)
                return this.ActorInstanceSubData.aiCurrentBehavior.PursuitStopRange;
            else
                return this.ActorInstanceSubData.aiCurrentBehavior.PursuitStartRange;
        }
    }

    /// <summary>
    /// Immunity is considered only when one party is a spell actor and the other is a static
    /// object; every other pairing returns false.
    /// </summary>
    public bool GetIsOtherEntityImmuneToFriendlyFireFromMe(GameEntity Target)
    {
        if (Target == null)
            return false;

        if ((this.TypeData.CollisionProfile.IsSpellActorForCollisions && Target.TypeData.CollisionProfile.IsStaticObjectForCollisions) ||
            (Target.TypeData.CollisionProfile.IsSpellActorForCollisions && this.TypeData.CollisionProfile.IsStaticObjectForCollisions))
        {
            //determine based on how much each things loves
            switch (Target.TypeData.CollisionProfile.AttackStance)
            {
                // A target that loves everyone is immune to anything.
                case AttackStance.LovesEveryone:
                    return true;

                // A monster-team target is immune to monster-team sources and to sources that love
                // everyone.
                case AttackStance.IAmOnTheMonsterTeam:
                    switch (this.TypeData.CollisionProfile.AttackStance)
                    {
                        case AttackStance.IAmOnTheMonsterTeam:
                        case AttackStance.LovesEveryone:
                            return true;
                    }
                    // Mismatched stances break out of the switch and fall through to false.
                    break;
                case AttackStance.IAmOnThePlayerTeam:
                    switch (this.TypeData.CollisionProfile.AttackStance)
                    {
                        case AttackStance.IAmOnThePlayerTeam:
                        case AttackStance.LovesEveryone:
                            return true;
                    }
                    break;
            }
        }

        return false;
    }

    /// <summary>
    /// Refuses null targets and any target with an active cooldown record from this entity.
    /// </summary>
    public bool GetCanMeleeOrPierceOtherEntity(GameEntity Target)
    {
        if (Target == null || this.ActorInstanceSubData == null)
            return false;
        //as NOTED in the Factory Method, while the request will be accepted on the server and re-communicated to clients,
        //because the player thinks they will still be able to hit this target, it's better to obfuscate the request on the server entirely
        //that will at least leave the player in the same state they were in before they sent off the original command
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerServer &&
            Target.PlayerCharacterInstanceSubData != null)
            return false;

        //immediate opt-outs
        if (this.ActorInstanceSubData.GameEntityIDsDamageCooldowns == null)
            return true;

        RefPair<long, float> cooldownRecord;
        // Any matching record denies the hit; the stored time is not examined here.
        for ( int i = 0; i < this.ActorInstanceSubData.GameEntityIDsDamageCooldowns.Count; i++ )
        {
            cooldownRecord = this.ActorInstanceSubData.GameEntityIDsDamageCooldowns[i];
            if ( cooldownRecord.LeftItem == Target.PrimaryKeyID )
            {
                //this indicates an invulnerbility period! Deny the request
                return false;
            }
        }

        return true;
    }
    /// <summary>
    /// Records a cooldown against the target. The list is created on first use, and there is one
    /// record per target ID.
    /// </summary>
    public void LogMeleeOrPierceAgainstOtherEntity(GameEntity Target, float AmountOfTimeToLog)
    {
        if (Target == null || this.ActorInstanceSubData == null)
            return;

        if (this.ActorInstanceSubData.GameEntityIDsDamageCooldowns == null)
            this.ActorInstanceSubData.GameEntityIDsDamageCooldowns = new System.Collections.Generic.List<RefPair<long, float>>();

        RefPair<long, float> cooldownRecord;
        for ( int i = 0; i < this.ActorInstanceSubData.GameEntityIDsDamageCooldowns.Count; i++ )
        {
            cooldownRecord = this.ActorInstanceSubData.GameEntityIDsDamageCooldowns[i];
            if ( cooldownRecord.LeftItem == Target.PrimaryKeyID )
            {
                // Keeps the longer of the two times. For example, an existing 0.5 with a new 0.3
                // stays 0.5, while a new 0.8 becomes 0.8.
                if (AmountOfTimeToLog > cooldownRecord.RightItem)
                    cooldownRecord.RightItem = AmountOfTimeToLog;

                return;
            }
        }

        // Only reached when no record exists for this target.
        this.ActorInstanceSubData.GameEntityIDsDamageCooldowns.Add(new RefPair<long, float>(Target.PrimaryKeyID, AmountOfTimeToLog));
    }

    /// <summary>
    /// Returns true only when this process may issue melee commands, targeting permission is
    /// granted or waived for this ability, and the two actor collision rectangles overlap.
    /// </summary>
    public bool AI_ShouldUseTouchRangeAbility(GameEntity Target, AbilityType TouchRangeAbility)
    {
        if (Target == null || TouchRangeAbility == AbilityType.None)
            return false;

        if (!this.GetRoleOfThisProcessInSimulatingThisEntity().GetMayIssueMeleeAttackAICommandsForThisEntity())
            return false;
        // Abilities flagged as not needing targeting permission skip the check on the target's
        // side.
        if (!AbilityTypeData.Lookup[(int)TouchRangeAbility].DoesNotRequireTargetingPermissionNetworkingPurposes &&
            !Target.GetRoleOfThisProcessInSimulatingThisEntity().GetMayRequestAbilityUsesTargetingThisEntity())
            return false;

        if (this.GetCollisionRectangle(CollisionType.WithActor, CollisionFlavor.EitherPartyIsASpell).IntersectsWith(
                Target.GetCollisionRectangle(CollisionType.WithActor, CollisionFlavor.EitherPartyIsASpell)))
            return true;

        return false;
    }

    /// <summary>
    /// Fleeing is suggested only for the two flee actions, and only on a process allowed to issue
    /// non-melee AI commands.
    /// </summary>
    public bool AI_ShouldFlee(AIAction Action)
    {
        if (!this.GetRoleOfThisProcessInSimulatingThisEntity().GetMayIssueNonMeleeAttackAICommandsForThisEntity())
            return false;

        switch (Action)
        {
            case AIAction.Flee:
            case AIAction.FireRangedAndFlee:
                return true;
        }
        return false;
    }
    /// <summary>
    /// Mirrors AI_ShouldFlee for the two pursue actions.
    /// </summary>
    public bool AI_ShouldPursue(AIAction Action)
    {
        if (!this.GetRoleOfThisProcessInSimulatingThisEntity().GetMayIssueNonMeleeAttackAICommandsForThisEntity())
            return false;

        switch (Action)
        {
            case AIAction.Pursue:
            case AIAction.FireRangedAndPursue:
                return true;
        }
        return false;
    }
}
