/// <summary>
/// Placeholder kinds in a mission reward entry; None is 0.
/// </summary>
public enum MissionRewardEntryPlaceholderType
{
    None,
    NPC,
    WindShelter,
    ExplodedIcePiratePatrolShip,
}
