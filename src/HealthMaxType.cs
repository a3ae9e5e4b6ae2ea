/// <summary>
/// Two max-health modes; Normal is 0, so it is the default.
/// </summary>
public enum HealthMaxType
{
    Normal,
    NoBonusesOrMultipliers,
}
