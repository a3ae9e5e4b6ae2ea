/// <summary>
/// Toggles for game mechanics, numbered implicitly from None = 0 in declaration order, with Length
/// = 28 one past the last member.
/// </summary>
public enum GameMechanicType
{
    None,
    Skill4And5GuardianPowerScrolls,
    EnvironmentalThreats,
    MissionsPerContinent_3,
    MissionsPerContinent_4,
    MissionsPerContinent_5,
    MissionsPerContinent_6,
    MissionsPerContinent_7,
    GuardianPowerScrolls,

    WorldMapMissionsInWindstorms,
    WorldMapMissionsInOceanShallows,
    UmbraVortex_EnemiesGetInfiniteJumps,
    UmbraVortex_FiveEnemiesPer,
    UmbraVortex_EightEnemiesPer,
    UmbraVortex_TenEnemiesPer,
    /// <summary>
    /// MissionsPerContinent_8 is 15, not 8, because the _3 to _7 run sits at 3 to 7 and other
    /// members come between, so no single offset turns any of these values into a mission count.
    /// </summary>
    MissionsPerContinent_8,
    MissionsPerContinent_9,
    MissionsPerContinent_10,
    MissionsPerContinent_11,
    MissionsPerContinent_12,
    MissionsPerContinent_13,
    MissionsPerContinent_14,
    MissionsPerContinent_15,
    MissionsPerContinent_16,
    MissionsPerContinent_17,
    MissionsPerContinent_18,
    MissionsPerContinent_19,
    MissionsPerContinent_20,

    Length,
}
