/// <summary>
/// Tracks one cooldown type's remaining time and the highest remaining time since the last clear.
/// Create is the only way to build one, and it starts both times at the given length.
/// </summary>
public class CooldownListEntry
{
    public CooldownType CooldownType;
    public float RemainingCooldownUntilNextClear;
    public float HighestRemainingCooldownSinceLastClear;

    private CooldownListEntry() { }
    public static CooldownListEntry Create( CooldownType CooldownType, float CooldownLength )
    {
        return new CooldownListEntry()
        {
            CooldownType = CooldownType,
            RemainingCooldownUntilNextClear = CooldownLength,
            HighestRemainingCooldownSinceLastClear = CooldownLength,
        };
    }
}
