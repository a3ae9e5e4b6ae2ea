/// <summary>
/// Monster size classes, from None (0) through Large (3).
/// </summary>
public enum MonsterScale
{
    None,
    Minor,
    Normal,
    Large,
}
