/// <summary>
/// Two movement kinds; WorldSetup is 0, so it is the default.
/// </summary>
public enum MovementType
{
    WorldSetup,
    ActorMovement,
}
