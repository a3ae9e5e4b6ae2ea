/// <summary>
/// Six elements, numbered 1 to 6 after None; Length is 7.
/// </summary>
public enum MagicElement
{
    None,

    RedFire,
    GreenEarth,
    BlueWater,
    YellowAir,
    WhiteLight,
    PurpleEntropy,
    Length,
}
