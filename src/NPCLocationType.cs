/// <summary>
/// Enumerates where an NPC currently is, including dead and migration states.
/// </summary>
public enum NPCLocationType
{
    InChunk,
    WillMigrateFromChunkWhenDroppedToDisk,
    WillMigrateToChunkOnNextLoad,
    Dead,
    InTacticalUnitSpace,
    InTextScenarioSpace
}
