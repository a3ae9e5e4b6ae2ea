/// <summary>
/// Collision size classes, from None (0) through Giant (4).
/// </summary>
public enum MonsterCollisionScale
{
    None,
    Minor,
    Normal,
    Large,
    Giant,
}
