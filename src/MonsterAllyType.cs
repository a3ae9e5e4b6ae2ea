/// <summary>
/// Ally roles for a monster; None is 0, then Minion and Summon.
/// </summary>
public enum MonsterAllyType
{
    None,
    Minion,
    Summon,
}
