/// <summary>
/// What the server last sent one player about one entity, and when, so that entity updates go out
/// only when something changed and no more often than that player's lag allows.
/// </summary>
public class EntityClientUpdateStatusEntry
{
    public PlayerAccount PlayerAccount;
    public float SecondsSinceVeryLastTransmit;
    public float SecondsSinceNextToLastTransmit = 1f;
    public ZenmevelPoint LastLocation;
    public ActorFacingDirection LastFacing;
    public int LastTargetYDirection;
    /// <summary>
    /// Starts below any real index (-1 means no behaviour), so a new entry always counts as dirtied.
    /// </summary>
    public int LastBehaviorPatternIndex = -2;

    private EntityClientUpdateStatusEntry() { }
    public static EntityClientUpdateStatusEntry Create( PlayerAccount PlayerAccount )
    {
        return new EntityClientUpdateStatusEntry()
        {
            PlayerAccount = PlayerAccount,
        };
    }

    public bool CalculateHasBeenDirtiedSinceLastTransmit( GameEntity Entity )
    {
        return LastLocation != Entity.CurrentLocation
            || LastFacing != Entity.ActorInstanceSubData.Facing
            || LastTargetYDirection != Entity.ActorInstanceSubData.CalculateTargetYDirection()
            || LastBehaviorPatternIndex != Entity.CalculateCurrentAIBehaviorIndex();
    }
}
