/// <summary>
/// One way an entity may drop items on death: a count rolled between the minimum and maximum, each
/// drop drawn from Drops.
/// </summary>
public class DropPattern
{
    public readonly ZenmevelRandomDrawBag<InventoryItem> Drops = ZenmevelRandomDrawBag<InventoryItem>.Create();
    public readonly int MinimumNumberOfDrops;
    public readonly int MaximumNumberOfDrops;

    public DropPattern( int MinimumNumberOfDrops, int MaximumNumberOfDrops )
    {
        this.MinimumNumberOfDrops = MinimumNumberOfDrops;
        this.MaximumNumberOfDrops = MaximumNumberOfDrops;
    }
}
