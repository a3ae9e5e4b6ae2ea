/// <summary>
/// Ten roles numbered 0 to 9; NotYetComputed, at 0, is the default, and PrimarySimulation is 9.
/// </summary>
public enum EntitySimulationProcessRole
{
	NotYetComputed,
	DoNotSimulateAtAll,
	ProcessAsTargetOnly,
	ProcessMovementUpdatesOnly,
	ProcessMovementUpdatesAndAsTargetOnly,
	ProcessMovementUpdatesAndActorCollisionAndAsTargetOnly,
	SimulateAIAndTileCollisionOnly,
	SimulateAIAndTileCollisionAndAllowServerToIssueCommandsTargetingThisOnly,
	SecondarySimulation,
	PrimarySimulation
}
