/// <summary>
/// Damage from one source (or to one weakspot) summed over a short window, so that rapid hits are
/// reported as one message or popup instead of many.
/// </summary>
public class IncomingDamageResult
{
    public string DamageSource;
    public int WeakspotIndex = -1;
    public int NumberOfSources;
    public float TotalDamage;
    public float DamageBlockedByShield;
    public float GameTimeSinceFirstReported;
    public float GameTimeSinceLastReported;

    public IncomingDamageResult( string DamageSource )
    {
        this.DamageSource = DamageSource;
    }
}
