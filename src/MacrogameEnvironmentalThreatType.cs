/// <summary>
/// Macrogame threats: None is 0, two threats follow, and Length is 3.
/// </summary>
public enum MacrogameEnvironmentalThreatType
{
    None,
    IcePiratePatrolShip,
    MeteorStorm,
    Length
}
