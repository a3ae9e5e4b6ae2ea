/// <summary>
/// Material kinds, numbered implicitly from None = 0. Unused and the deprecated entry keep later
/// values in place, and Length is 67.
/// </summary>
public enum MaterialType {
    None, 

    /// <summary>
    /// The gem colours run red, blue, yellow, white, green, purple, which is not MagicElement's
    /// order. RedRuby = 1 matches RedFire = 1, but BlueSapphire = 2 does not match BlueWater = 3.
    /// </summary>
    RedRuby, BlueSapphire, YellowCitrine, WhiteOpal, GreenJade, PurpleDispersia, 
    

    QuartzRock,
    CopperIngot, IronIngot,
    Coral,
    Granite, CedarLogs, Cherry, Plum, Walnut, DeprecatedDoNotRemove_MemoryCrystal, Unused,

    ConsciousnessShardYellow,
    ConsciousnessShardPurple,
    ConsciousnessShardGreen,
    ConsciousnessShardRed,
    ConsciousnessShardWhite,
    ConsciousnessShardBlue,

    Lumber,
    Paper, Papyrus, Books,
    Furniture,

    Moonstone, Sunstone,

    StoneBlock, Clay, Pottery, Brick, Sand,
    IronOre, CopperOre, SteelIngot,
    Glass,

    CatsEye,

    UmbraEmber,
    EarthEssence,
    Magma,
    RainbowCarapace,
    WelkinGel,
    PyreGel,
    SeaEssence,

    Wheat,
    Flax,
    Broccoli,
    Linen,
    LinenClothing,
    DeepMagma,
    OldGrowthExtract,
    PlutoidShard,
    CharredAmber,
    DeepSeaEssence,
    StoneTablet,
    WhiteWitchHair,

    Tier2Orb,
    Tier3Orb,
    Tier4Orb,
    Tier5Orb,
    Mud,

    CometShard, UmbraMicroVortex,

    Length,
};
