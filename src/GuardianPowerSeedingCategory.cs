/// <summary>
/// Categories for seeding guardian powers, explicitly numbered 0 to 3.
/// </summary>
public enum GuardianPowerSeedingCategory
{
    None = 0,
    Strategic = 1,
    CityBuilding = 2,
    TemporaryContinentWideBuff = 3,
}
