/// <summary>
/// Migration seeding modes; Normal is 0, so it is the default.
/// </summary>
public enum MigrationType
{
    Normal,
    SeedFromRegionTypeOnContinentThatIsFromTheLocalTimePeriod,
    SeedFromRegionTypesOnContinentThatIsNotFromTheLocalTimePeriod
}
