/// <summary>
/// Answers, for one EntitySimulationProcessRole, whether this process may request abilities,
/// generate condition pulses, play back or propagate movement, start collisions, or play back and
/// issue AI commands for an entity. Each method is a switch that names every role explicitly. A
/// role added to the enum but left out of a method falls to the default. NotYetComputed and any
/// unlisted value are reported through ZenmevelDebugging.ProcessAssertionFailure and answer false,
/// so a role should be computed before any of these are asked. The methods share no state and can
/// be called in any order.
/// </summary>
public static class EntitySimulationProcessRoleExtensionMethods
{
    /// <summary>
    /// Returns true for six roles and false for DoNotSimulateAtAll, ProcessMovementUpdatesOnly and
    /// SimulateAIAndTileCollisionOnly. This is the only method here that answers differently for
    /// SimulateAIAndTileCollisionOnly and
    /// SimulateAIAndTileCollisionAndAllowServerToIssueCommandsTargetingThisOnly: the latter is true
    /// here and matches the former everywhere else.
    /// </summary>
    public static bool GetMayRequestAbilityUsesTargetingThisEntity(this EntitySimulationProcessRole Role)
    {
        switch (Role)
        {
            case EntitySimulationProcessRole.DoNotSimulateAtAll:
            case EntitySimulationProcessRole.ProcessMovementUpdatesOnly:
            case EntitySimulationProcessRole.SimulateAIAndTileCollisionOnly: return false;

            case EntitySimulationProcessRole.ProcessAsTargetOnly:
            case EntitySimulationProcessRole.ProcessMovementUpdatesAndAsTargetOnly:
            case EntitySimulationProcessRole.ProcessMovementUpdatesAndActorCollisionAndAsTargetOnly:
            case EntitySimulationProcessRole.SimulateAIAndTileCollisionAndAllowServerToIssueCommandsTargetingThisOnly:
            case EntitySimulationProcessRole.SecondarySimulation:
            case EntitySimulationProcessRole.PrimarySimulation: return true;

            case EntitySimulationProcessRole.NotYetComputed:
            default: ZenmevelDebugging.ProcessAssertionFailure("EntitySimulationProcessRoleExtensionMethods.GetMayRequestAbilityUsesTargetingThisEntity: unexpected Role: " + Role); return false;
        }
    }
    /// <summary>
    /// True for the two SimulateAI roles, SecondarySimulation and PrimarySimulation. This is
    /// exactly the set for which GetMayPropogateOwnMovementUpdatesForThisEntity answers true, so
    /// any role that may request abilities for the entity also propagates its movement.
    /// </summary>
    public static bool GetMayRequestAbilityUsesForThisEntity(this EntitySimulationProcessRole Role)
    {
        switch (Role)
        {
            case EntitySimulationProcessRole.SimulateAIAndTileCollisionOnly:
            case EntitySimulationProcessRole.SimulateAIAndTileCollisionAndAllowServerToIssueCommandsTargetingThisOnly:
            case EntitySimulationProcessRole.SecondarySimulation:
            case EntitySimulationProcessRole.PrimarySimulation: return true;

            case EntitySimulationProcessRole.DoNotSimulateAtAll:
            case EntitySimulationProcessRole.ProcessAsTargetOnly:
            case EntitySimulationProcessRole.ProcessMovementUpdatesOnly:
            case EntitySimulationProcessRole.ProcessMovementUpdatesAndAsTargetOnly:
            case EntitySimulationProcessRole.ProcessMovementUpdatesAndActorCollisionAndAsTargetOnly: return false;

            case EntitySimulationProcessRole.NotYetComputed:
            default: ZenmevelDebugging.ProcessAssertionFailure("EntitySimulationProcessRoleExtensionMethods.GetMayRequestAbilityUsesTargetingThisEntity: unexpected Role: " + Role); return false;
        }
    }
    /// <summary>
    /// Same as GetMayRequestAbilityUsesForThisEntity except that SecondarySimulation answers false,
    /// leaving the two SimulateAI roles and PrimarySimulation.
    /// GetMayIssueNonMeleeAttackAICommandsForThisEntity answers true for the same three roles.
    /// </summary>
    public static bool GetMayGenerateOngoingConditionPulsesForThisEntity(this EntitySimulationProcessRole Role)
    {
        switch (Role)
        {
            case EntitySimulationProcessRole.SimulateAIAndTileCollisionOnly:
            case EntitySimulationProcessRole.SimulateAIAndTileCollisionAndAllowServerToIssueCommandsTargetingThisOnly:
            case EntitySimulationProcessRole.PrimarySimulation: return true;

            case EntitySimulationProcessRole.DoNotSimulateAtAll:
            case EntitySimulationProcessRole.ProcessAsTargetOnly:
            case EntitySimulationProcessRole.ProcessMovementUpdatesOnly:
            case EntitySimulationProcessRole.ProcessMovementUpdatesAndAsTargetOnly:
            case EntitySimulationProcessRole.ProcessMovementUpdatesAndActorCollisionAndAsTargetOnly:
            case EntitySimulationProcessRole.SecondarySimulation: return false;

            case EntitySimulationProcessRole.NotYetComputed:
            default: ZenmevelDebugging.ProcessAssertionFailure("EntitySimulationProcessRoleExtensionMethods.GetMayRequestAbilityUsesTargetingThisEntity: unexpected Role: " + Role); return false;
        }
    }
    /// <summary>
    /// True only for the three ProcessMovementUpdates roles. Its true set never overlaps that of
    /// GetMayPropogateOwnMovementUpdatesForThisEntity, so no computed role both plays back and
    /// propagates movement. DoNotSimulateAtAll and ProcessAsTargetOnly do neither.
    /// </summary>
    public static bool GetMayPlayBackMovementUpdatesForThisEntity(this EntitySimulationProcessRole Role)
    {
        switch (Role)
        {
            case EntitySimulationProcessRole.ProcessMovementUpdatesOnly:
            case EntitySimulationProcessRole.ProcessMovementUpdatesAndAsTargetOnly:
            case EntitySimulationProcessRole.ProcessMovementUpdatesAndActorCollisionAndAsTargetOnly: return true;

            case EntitySimulationProcessRole.DoNotSimulateAtAll:
            case EntitySimulationProcessRole.ProcessAsTargetOnly:
            case EntitySimulationProcessRole.SimulateAIAndTileCollisionOnly:
            case EntitySimulationProcessRole.SimulateAIAndTileCollisionAndAllowServerToIssueCommandsTargetingThisOnly:
            case EntitySimulationProcessRole.SecondarySimulation:
            case EntitySimulationProcessRole.PrimarySimulation: return false;

            case EntitySimulationProcessRole.NotYetComputed:
            default: ZenmevelDebugging.ProcessAssertionFailure("EntitySimulationProcessRoleExtensionMethods.GetMayRequestAbilityUsesTargetingThisEntity: unexpected Role: " + Role); return false;
        }
    }
    /// <summary>
    /// True for both SimulateAI roles, SecondarySimulation and PrimarySimulation, the complement of
    /// the playback method above among all roles except DoNotSimulateAtAll and ProcessAsTargetOnly.
    /// </summary>
    public static bool GetMayPropogateOwnMovementUpdatesForThisEntity(this EntitySimulationProcessRole Role)
    {
        switch (Role)
        {
            case EntitySimulationProcessRole.SimulateAIAndTileCollisionOnly:
            case EntitySimulationProcessRole.SimulateAIAndTileCollisionAndAllowServerToIssueCommandsTargetingThisOnly:
            case EntitySimulationProcessRole.SecondarySimulation:
            case EntitySimulationProcessRole.PrimarySimulation: return true;

            case EntitySimulationProcessRole.DoNotSimulateAtAll:
            case EntitySimulationProcessRole.ProcessAsTargetOnly:
            case EntitySimulationProcessRole.ProcessMovementUpdatesOnly:
            case EntitySimulationProcessRole.ProcessMovementUpdatesAndAsTargetOnly:
            case EntitySimulationProcessRole.ProcessMovementUpdatesAndActorCollisionAndAsTargetOnly: return false;

            case EntitySimulationProcessRole.NotYetComputed:
            default: ZenmevelDebugging.ProcessAssertionFailure("EntitySimulationProcessRoleExtensionMethods.GetMayRequestAbilityUsesTargetingThisEntity: unexpected Role: " + Role); return false;
        }
    }
    /// <summary>
    /// True for ProcessMovementUpdatesAndActorCollisionAndAsTargetOnly, SecondarySimulation and
    /// PrimarySimulation. Both SimulateAI roles answer false despite TileCollision in their names.
    /// GetMayIssueMeleeAttackAICommandsForThisEntity uses this same set.
    /// </summary>
    public static bool GetMayInitiateCollisionsByThisEntityAgainstOtherEntities(this EntitySimulationProcessRole Role)
    {
        switch (Role)
        {
            case EntitySimulationProcessRole.ProcessMovementUpdatesAndActorCollisionAndAsTargetOnly:
            case EntitySimulationProcessRole.SecondarySimulation:
            case EntitySimulationProcessRole.PrimarySimulation: return true;

            case EntitySimulationProcessRole.DoNotSimulateAtAll:
            case EntitySimulationProcessRole.ProcessAsTargetOnly:
            case EntitySimulationProcessRole.ProcessMovementUpdatesOnly:
            case EntitySimulationProcessRole.ProcessMovementUpdatesAndAsTargetOnly:
            case EntitySimulationProcessRole.SimulateAIAndTileCollisionOnly:
            case EntitySimulationProcessRole.SimulateAIAndTileCollisionAndAllowServerToIssueCommandsTargetingThisOnly: return false;

            case EntitySimulationProcessRole.NotYetComputed:
            default: ZenmevelDebugging.ProcessAssertionFailure("EntitySimulationProcessRoleExtensionMethods.GetMayRequestAbilityUsesTargetingThisEntity: unexpected Role: " + Role); return false;
        }
    }
    /// <summary>
    /// Role is this entity's role, and the flag says whether this process may start collisions for
    /// the other entity. The two flag values use different tables, and only the false case looks at
    /// ThisEntityType.
    /// </summary>
    public static bool GetMayInitiateCollisionsByAnEntityAgainstThisEntity(this EntitySimulationProcessRole Role, bool ThisProcessCanInitiateCollisionsForTheOtherEntity, GameEntityType ThisEntityType)
    {
        // When this process cannot start the other entity's collisions, only a WoodPlatform can be
        // collided against, under any computed role except DoNotSimulateAtAll. Example: Role
        // ProcessMovementUpdatesOnly with a WoodPlatform gives true here but false in the branch
        // below.
        if (!ThisProcessCanInitiateCollisionsForTheOtherEntity)
        {
            switch (Role)
            {
                case EntitySimulationProcessRole.DoNotSimulateAtAll: return false;

                case EntitySimulationProcessRole.ProcessAsTargetOnly:
                case EntitySimulationProcessRole.ProcessMovementUpdatesOnly:
                case EntitySimulationProcessRole.ProcessMovementUpdatesAndAsTargetOnly:
                case EntitySimulationProcessRole.ProcessMovementUpdatesAndActorCollisionAndAsTargetOnly:
                case EntitySimulationProcessRole.SimulateAIAndTileCollisionOnly:
                case EntitySimulationProcessRole.SimulateAIAndTileCollisionAndAllowServerToIssueCommandsTargetingThisOnly:
                case EntitySimulationProcessRole.SecondarySimulation:
                case EntitySimulationProcessRole.PrimarySimulation:
                    switch (ThisEntityType)
                    {
                        case GameEntityType.WoodPlatform: return true;
                        default: return false;
                    }

                case EntitySimulationProcessRole.NotYetComputed:
                default: ZenmevelDebugging.ProcessAssertionFailure("EntitySimulationProcessRoleExtensionMethods.GetMayRequestAbilityUsesTargetingThisEntity: unexpected Role: " + Role); return false;
            }
        }
        else //ThisProcessCanInitiateCollisionsForTheOtherEntity == true)
        {
            // When this process can start the other entity's collisions, the entity type is
            // ignored. True comes from the three roles with AsTarget in their names plus
            // SecondarySimulation and PrimarySimulation.
            // SimulateAIAndTileCollisionAndAllowServerToIssueCommandsTargetingThisOnly answers
            // false here, though GetMayRequestAbilityUsesTargetingThisEntity answers true for it.
            switch (Role)
            {
                case EntitySimulationProcessRole.ProcessAsTargetOnly:
                case EntitySimulationProcessRole.ProcessMovementUpdatesAndAsTargetOnly:
                case EntitySimulationProcessRole.ProcessMovementUpdatesAndActorCollisionAndAsTargetOnly:
                case EntitySimulationProcessRole.SecondarySimulation:
                case EntitySimulationProcessRole.PrimarySimulation: return true;

                case EntitySimulationProcessRole.DoNotSimulateAtAll:
                case EntitySimulationProcessRole.ProcessMovementUpdatesOnly:
                case EntitySimulationProcessRole.SimulateAIAndTileCollisionOnly:
                case EntitySimulationProcessRole.SimulateAIAndTileCollisionAndAllowServerToIssueCommandsTargetingThisOnly:
                    return false;

                case EntitySimulationProcessRole.NotYetComputed:
                default: ZenmevelDebugging.ProcessAssertionFailure("EntitySimulationProcessRoleExtensionMethods.GetMayRequestAbilityUsesTargetingThisEntity: unexpected Role: " + Role); return false;
            }
        }
    }
    /// <summary>
    /// The true set is exactly the union of the sets for
    /// GetMayIssueMeleeAttackAICommandsForThisEntity and
    /// GetMayIssueNonMeleeAttackAICommandsForThisEntity, so any role that may issue either kind of
    /// attack command may also play AI commands back. DoNotSimulateAtAll, ProcessAsTargetOnly and
    /// the two ProcessMovementUpdates roles without ActorCollision answer false.
    /// </summary>
    public static bool GetMayPlaybackAICommandsForThisEntity(this EntitySimulationProcessRole Role)
    {
        switch (Role)
        {
            case EntitySimulationProcessRole.ProcessMovementUpdatesAndActorCollisionAndAsTargetOnly:
            case EntitySimulationProcessRole.SimulateAIAndTileCollisionOnly:
            case EntitySimulationProcessRole.SimulateAIAndTileCollisionAndAllowServerToIssueCommandsTargetingThisOnly:
            case EntitySimulationProcessRole.SecondarySimulation:
            case EntitySimulationProcessRole.PrimarySimulation: return true;

            case EntitySimulationProcessRole.DoNotSimulateAtAll:
            case EntitySimulationProcessRole.ProcessAsTargetOnly:
            case EntitySimulationProcessRole.ProcessMovementUpdatesOnly:
            case EntitySimulationProcessRole.ProcessMovementUpdatesAndAsTargetOnly:  return false;

            case EntitySimulationProcessRole.NotYetComputed:
            default: ZenmevelDebugging.ProcessAssertionFailure("EntitySimulationProcessRoleExtensionMethods.GetMayRequestAbilityUsesTargetingThisEntity: unexpected Role: " + Role); return false;
        }
    }   
    /// <summary>
    /// Same set as GetMayGenerateOngoingConditionPulsesForThisEntity. Compared with the melee
    /// method below, the SimulateAI roles gain non-melee commands, while SecondarySimulation and
    /// the actor-collision movement role lose them. PrimarySimulation alone is allowed both kinds.
    /// </summary>
    public static bool GetMayIssueNonMeleeAttackAICommandsForThisEntity(this EntitySimulationProcessRole Role)
    {
        switch (Role)
        {
            case EntitySimulationProcessRole.SimulateAIAndTileCollisionOnly:
            case EntitySimulationProcessRole.SimulateAIAndTileCollisionAndAllowServerToIssueCommandsTargetingThisOnly:
            case EntitySimulationProcessRole.PrimarySimulation: return true;

            case EntitySimulationProcessRole.DoNotSimulateAtAll:
            case EntitySimulationProcessRole.ProcessAsTargetOnly:
            case EntitySimulationProcessRole.ProcessMovementUpdatesOnly:
            case EntitySimulationProcessRole.ProcessMovementUpdatesAndAsTargetOnly:
            case EntitySimulationProcessRole.ProcessMovementUpdatesAndActorCollisionAndAsTargetOnly:
            case EntitySimulationProcessRole.SecondarySimulation: return false;

            case EntitySimulationProcessRole.NotYetComputed:
            default: ZenmevelDebugging.ProcessAssertionFailure("EntitySimulationProcessRoleExtensionMethods.GetMayRequestAbilityUsesTargetingThisEntity: unexpected Role: " + Role); return false;
        }
    }   
    /// <summary>
    /// Same set as GetMayInitiateCollisionsByThisEntityAgainstOtherEntities, so melee attack
    /// commands are allowed only for roles that may also start this entity's collisions.
    /// </summary>
    public static bool GetMayIssueMeleeAttackAICommandsForThisEntity(this EntitySimulationProcessRole Role)
    {
        switch (Role)
        {
            case EntitySimulationProcessRole.ProcessMovementUpdatesAndActorCollisionAndAsTargetOnly:
            case EntitySimulationProcessRole.SecondarySimulation:
            case EntitySimulationProcessRole.PrimarySimulation: return true;

            case EntitySimulationProcessRole.DoNotSimulateAtAll:
            case EntitySimulationProcessRole.ProcessAsTargetOnly:
            case EntitySimulationProcessRole.ProcessMovementUpdatesOnly:
            case EntitySimulationProcessRole.ProcessMovementUpdatesAndAsTargetOnly:
            case EntitySimulationProcessRole.SimulateAIAndTileCollisionOnly:
            case EntitySimulationProcessRole.SimulateAIAndTileCollisionAndAllowServerToIssueCommandsTargetingThisOnly: return false;

            case EntitySimulationProcessRole.NotYetComputed:
            default: ZenmevelDebugging.ProcessAssertionFailure("EntitySimulationProcessRoleExtensionMethods.GetMayRequestAbilityUsesTargetingThisEntity: unexpected Role: " + Role); return false;
        }
    }   
    /// <summary>
    /// Only PrimarySimulation answers true. SecondarySimulation, which may issue melee attack
    /// commands, may not issue these abilities.
    /// </summary>
    public static bool GetMayIssueTouchingStaticObjectAbilitiesForThisEntity(this EntitySimulationProcessRole Role)
    {
        switch (Role)
        {
            case EntitySimulationProcessRole.PrimarySimulation: return true;

            case EntitySimulationProcessRole.DoNotSimulateAtAll:
            case EntitySimulationProcessRole.ProcessAsTargetOnly:
            case EntitySimulationProcessRole.ProcessMovementUpdatesOnly:
            case EntitySimulationProcessRole.ProcessMovementUpdatesAndAsTargetOnly:
            case EntitySimulationProcessRole.ProcessMovementUpdatesAndActorCollisionAndAsTargetOnly:
            case EntitySimulationProcessRole.SimulateAIAndTileCollisionOnly:
            case EntitySimulationProcessRole.SimulateAIAndTileCollisionAndAllowServerToIssueCommandsTargetingThisOnly:
            case EntitySimulationProcessRole.SecondarySimulation: return false;

            case EntitySimulationProcessRole.NotYetComputed:
            default: ZenmevelDebugging.ProcessAssertionFailure("EntitySimulationProcessRoleExtensionMethods.GetMayRequestAbilityUsesTargetingThisEntity: unexpected Role: " + Role); return false;
        }
    }   
    /// <summary>
    /// Like the method above, true only for PrimarySimulation. Every other computed role answers
    /// false without asserting.
    /// </summary>
    public static bool GetMayInitiateTimeToLifeShorteningAbilityChanges(this EntitySimulationProcessRole Role)
    {
        switch (Role)
        {
            case EntitySimulationProcessRole.PrimarySimulation: return true;

            case EntitySimulationProcessRole.DoNotSimulateAtAll:
            case EntitySimulationProcessRole.ProcessAsTargetOnly:
            case EntitySimulationProcessRole.ProcessMovementUpdatesOnly:
            case EntitySimulationProcessRole.ProcessMovementUpdatesAndAsTargetOnly:
            case EntitySimulationProcessRole.ProcessMovementUpdatesAndActorCollisionAndAsTargetOnly:
            case EntitySimulationProcessRole.SimulateAIAndTileCollisionOnly:
            case EntitySimulationProcessRole.SimulateAIAndTileCollisionAndAllowServerToIssueCommandsTargetingThisOnly:
            case EntitySimulationProcessRole.SecondarySimulation: return false;

            case EntitySimulationProcessRole.NotYetComputed:
            default: ZenmevelDebugging.ProcessAssertionFailure("EntitySimulationProcessRoleExtensionMethods.GetMayRequestAbilityUsesTargetingThisEntity: unexpected Role: " + Role); return false;
        }
    }
}
