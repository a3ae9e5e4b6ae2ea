/// <summary>
/// Per-instance data of a static object. The seized flag is the only part that GameEntity saves;
/// the mirroring is rebuilt from the entity ID by ConstructNonSerializedData, and the rest is
/// transient state of the current session.
/// </summary>
public class GameEntityInstanceStaticObjectSubData
{
    public bool HasBeenSeized = false;
    public bool MirrorOnXAxis = false;
    public bool MirrorOnYAxis = false;

    /// <summary>
    /// Set once the entity has been placed from a save, so it no longer pushes against others.
    /// </summary>
    public bool SkipAllFurtherCollisionsOfThisWithOthers = false;

    public float ExplosionInducedExtraRotationSpeed = 0f;
    public float WindstormRotationDegrees = 0f;

    public GameEntityInstanceStaticObjectSubData( GameEntity Entity )
    {
    }
}
