/// <summary>
/// Declares visual effect kinds and the draw layers they can sit on; effect kinds end in a Length
/// counter, while layers have none.
/// </summary>
public enum NonSimEffectType
{
    None,
    DeathExplosion,
    Dots,
    FireDedicatedGlow,
    ExplosionDusty,
    ExplosionDustyNoDust,
    ExplosionDustyNoExplosion,
    Fire,
    FireGasBlue,
    FireGold,
    FireRedSpark,
    Teleport,
    Hit,
    HitB,
    Magic,
    MagicDedicatedGlow,
    Sparkle,
    SparkleDedicatedGlow,
    PointOfInterestGlow,
    UnderlyingDarkness,
    IcyBurn,
    CastSpell,
    SunFlare,
    Heal,
    ElectricSpinSparks,
    FireTouch,
    HealMagicPoints,
    WaterSplash,
    IceA,
    BallOfLight,
    MiasmaRing,
    MiasmaRing2,
    MiasmaRing3,
    LightWaveSpin,
    FireB,
    WaterShield,
    FireShield,
    EarthShield,
    AirShield,
    FireGoldOrange,
    InvincibilityLightning,
    GlyphBearer,
    WaterSpell,
    InsectSlash,
    IceShardTiny,
    IceShardShatter,
    LightningSpear,
    EnemyDrop,
    GlitterRainbow,
    WarpGate,
    WarpGate2,
    LeafySpell,
    LightPulse,
    MagicZip,
    BlackSmoke,

    /// <summary>
    /// Length is 55 because None is 0 and BlackSmoke is 54, so it counts every effect kind; members
    /// added after it would fall outside that count.
    /// </summary>
    Length
}
/// <summary>
/// BetweenParallax1And2 is first, so it is zero and the default layer.
/// </summary>
public enum NonSimEffectLevel
{
    BetweenParallax1And2,
    Background,
    PreCentral,
    PreForeground
}
