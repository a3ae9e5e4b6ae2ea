/// <summary>
/// Values are positional like AbilityType: append new members just before Length and never delete or
/// reorder one, or stored conditions decode as different ones. A name of the form
/// Effect_Origin_Mark (for example OutgoingDamageIncrease_Mission_600) is read by
/// OngoingConditionTypeData as an enchant-style effect of that magnitude.
/// </summary>
public enum OngoingConditionType
{
    None,
    Unused1,
    Unused2,
    Unused3,
    Unused4,
    RegenOneTenthPerSecond,
    EnemyMissionBaseGeneratesEntitiesOverTime,
    AllyMissionBaseGeneratesEntitiesOverTime,
    GeneratesMagmaBlobsIfNotInSwitchRoom,
    GeneratesUrbanPredatorExhaust,
    FireDamageOverTime,
    ForcedIntoPlayerBatForm_Mission,
    UrbanCrawlerOutOfControl,
    RideTheLightning,
    StormDash,
    Miniature,
    EmitLight,
    WaterShield,
    FireShield,
    EarthShield,
    AirShield,
    FrostSlowing,
    VisuallyFlamingPreForegroundNonSim,
    VisuallyIcyPreForegroundNonSim,
    VisuallyEsperLightningNonSim,
    JustEnteredChunkInvincibility,
    ConcentratingOnSpellCrest,
    Jammed,
    GravityWell,
    IsNPCBeingRescued,
    RunePushback,
    LightEmittingEnchant_Torso_1,
    EnemyDetectionRangeReduction_Mission_80,
    OutgoingDamageIncrease_Mission_600,
    IncomingDamageIncrease_Mission_200,
    OutgoingDamageIncrease_Mission_10000,
    IncomingDamageIncrease_Mission_10000,
    ShotSpeedIncrease_Mission_150,
    ShotTimeToLiveDecrease_Mission_60,
    Length,
}
