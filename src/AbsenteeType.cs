/// <summary>
/// Lists eleven kinds of check, numbered 0 to 10 in declaration order, with Display as the default
/// value.
/// </summary>
public enum AbsenteeType
{
    Display,
    CollisionsWhereOtherEntitiesShouldNotBeBlockedByMe,
    CollisionsWhereIShouldNotGoThroughSolidWallsAndStuff,
    FullSimulationChecking,
    NewAbilityUse,
    ExistingAbilityCompletions,
    HealthChangesAfterEntityIsDead,
    MostPessimisticForTargeting,
    MostPessimisticForLighting,
    LessPessimisticForSimulationWaitsToHearFromServer,
    MostPessimisticForMinimap
}
