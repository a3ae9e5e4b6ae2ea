/// <summary>
/// Four mission outcomes; Success is 0, so it is the default.
/// </summary>
public enum MissionConclusionType
{
    Success, Failure, Abandonment, Expiration
}
