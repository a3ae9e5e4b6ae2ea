/// <summary>
/// Mission kinds, numbered implicitly. The five deprecated entries hold 1 to 5, so later kinds keep
/// their values; for example, StealthAssassinationInterior stays 6.
/// </summary>
public enum MissionType
{
    None,
    Deprecated_DoNotSeed_RareCommodity_BossTower,
    Deprecated_DoNotSeed_RescueNPC_BossTower,
    Deprecated_DoNotSeed_BuildWindShelter_BossTower,
    Deprecated_DoNotSeed_RescueNPC_MutualBaseAttackBattleground,
    Deprecated_DoNotSeed_BuildWindShelter_MutualBaseAttackBattleground,
    /// <summary>
    /// Several kinds come as consecutive Interior, Underground or Surface variants, such as
    /// LavaEscapeInterior at 15 and LavaEscapeUnderground at 16.
    /// </summary>
    StealthAssassinationInterior,
    StealthAssassinationUnderground,
    BuildWindShelter,
    RescueNPCInterior,
    BossTower,
    Battleground,
    RescueNPCUnderground,
    BossGangInterior,
    BossGangUnderground,
    LavaEscapeInterior,
    LavaEscapeUnderground,
    UmbraVortexUnderground,
    SurfaceSupplyDepotMeteorStormMission,
    FixTheAnachronismsInterior,
    FixTheAnachronismsUnderground,
    JourneyToPerfectionSurface,
    JourneyToPerfectionInterior,
    JourneyToPerfectionUnderground,
    ScoutEscapeSurface,
    ScoutEscapeInterior,
    ScoutEscapeUnderground,
    DraconiteDunkSurface,
    DraconiteDunkInterior,
    DraconiteDunkUnderground,
    
    SabotageIcePiratePatrolShip,
    Length,
}
