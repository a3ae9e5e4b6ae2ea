/// <summary>
/// Item kinds, numbered implicitly from None = 0. General items run up to SingleUseAbilityObject at
/// 13, and enchants follow from JumpIncreasingEnchant at 14 up to HeadSeekerEnchant at 50, with
/// Length at 51.
/// </summary>
public enum InventoryItemType
{
    None,

    DeployableItem,
    Commodity,
    SpellGem,
    GrowGem,
    AugmentGem,
    RawGem,
    /// <summary>
    /// The deprecated members still hold 7 and 11. Since numbering is implicit, deleting either one
    /// would shift every later value down by one.
    /// </summary>
    DeprecatedDoNotRemove_RawGemDust,
    Crest,
    SpellshapingGem,
    SpellScroll,
    DeprecatedDoNotRemove_PlaceableBuildingItem,
    InfiniteAbilityObject,
    SingleUseAbilityObject,

    //Enchants
    JumpIncreasingEnchant,
    MovementIncreasingEnchant,
    OutgoingDamageIncreasingEnchant,
    ManaCostReducingEnchant,
    ShotSpeedIncreasingEnchant,
    CooldownDecreasingEnchant,
    LightEmittingEnchant,
    IncomingDamageDecreasingEnchant,
    /// <summary>
    /// These six enchants, and the six seekers from RedFireSeekerEnchant onward, follow
    /// MagicElement's colour order.
    /// </summary>
    OutgoingRedFireDamageIncreasingEnchant,
    OutgoingGreenEarthDamageIncreasingEnchant,
    OutgoingBlueWaterDamageIncreasingEnchant,
    OutgoingYellowAirDamageIncreasingEnchant,
    OutgoingWhiteLightDamageIncreasingEnchant,
    OutgoingPurpleEntropyDamageIncreasingEnchant,
    MidsizeLightEmittingEnchant,
    AcidGillsEnchant,
    FeatherweightEnchant,
    StoneLegsEnchant,
    MinorCloakOfShadowsEnchant,
    Diluter2Enchant,
    Diluter3Enchant,
    Diluter4Enchant,
    RedFireSeekerEnchant,
    GreenEarthSeekerEnchant,
    BlueWaterSeekerEnchant,
    YellowAirSeekerEnchant,
    WhiteLightSeekerEnchant,
    PurpleEntropySeekerEnchant,
    PowerslideEnchant,
    DoubleJumpEnchant,
    TripleJumpEnchant,
    RisktakerEnchant,
    TorsoSeekerEnchant,
    LegsSeekerEnchant,
    RightArmSeekerEnchant,
    LeftArmSeekerEnchant,
    HeadSeekerEnchant,

    Length,
}
