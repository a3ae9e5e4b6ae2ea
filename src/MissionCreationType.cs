/// <summary>
/// Sources a mission can come from; Invalid is 0, the default.
/// </summary>
public enum MissionCreationType
{
    Invalid,
    WorldMap,
    GuardianPower,
    SecretGeneral,
    SecretRescue,
}
