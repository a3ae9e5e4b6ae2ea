/// <summary>
/// Macrogame location kinds; the two deprecated entries keep VortexPylon at 6.
/// </summary>
public enum MacrogameLocationType
{
    None,
    EvilOutpost,
    HumanUsableSite,
    EvilOverlord,

    DeprecatedDoNotRemove_RareCommodityDungeon,
    DeprecatedDoNotRemove_ConsciousnessNode,

    VortexPylon,

    OceanBuoy,

    Length
}
