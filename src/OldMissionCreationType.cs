/// <summary>
/// Three mission creation sources; WorldMap comes first, so it is the zero default.
/// </summary>
public enum OldMissionCreationType
{
    WorldMap,
    Secret,
    GuardianPower
}
