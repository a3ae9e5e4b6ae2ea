/// <summary>
/// Pairs an ongoing condition type with the world second it lasts until. Instances come only from
/// Create, and GetRemainingWorldSeconds subtracts the world's current date-time second, which goes
/// negative once the condition has expired.
/// </summary>
public class ContinentWideOngoingConditionEntry
{
    public OngoingConditionType ConditionType;
    public long WillExistUntilWorldSecond;

    private ContinentWideOngoingConditionEntry()
    {

    }

    public static ContinentWideOngoingConditionEntry Create( OngoingConditionType ConditionType,
        long WillExistUntilWorldSecond )
    {
        return new ContinentWideOngoingConditionEntry()
        {
            ConditionType = ConditionType,
            WillExistUntilWorldSecond = WillExistUntilWorldSecond
        };
    }

    public float GetRemainingWorldSeconds()
    {
        return (float)(this.WillExistUntilWorldSecond - World.Instance.WorldSecondForDateTimePurposes);
    }
}
