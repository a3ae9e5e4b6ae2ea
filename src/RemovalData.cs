/// <summary>
/// How an entity leaves its chunk: set on the entity when removal starts (at once or after it has
/// shrunk away) and read again when the removal is carried out and by the drop and death logic.
/// </summary>
public class RemovalData
{
    public readonly GameEntity Entity;
    public readonly bool ShouldTriggerExplosionAnimationsAndItemDrops;
    /// <summary>
    /// The entity is not dying but moving on to the world map, so no death consequences are queued.
    /// </summary>
    public readonly bool ShouldGoToWorldMap;

    public RemovalData( GameEntity Entity, bool ShouldTriggerExplosionAnimationsAndItemDrops, bool ShouldGoToWorldMap )
    {
        this.Entity = Entity;
        this.ShouldTriggerExplosionAnimationsAndItemDrops = ShouldTriggerExplosionAnimationsAndItemDrops;
        this.ShouldGoToWorldMap = ShouldGoToWorldMap;
    }

    public void ProcessRemovalNow( GameEntity Entity )
    {
        Entity.DoNotDirectlyCall_SetToBeRemovedNow( true );
    }
}
