/// <summary>
/// Spawner kinds, per chunk or individual; None is 0.
/// </summary>
public enum MonsterSpawnerType
{
    None,
    StandardForChunk,
    SpecializedIndividual,
}
