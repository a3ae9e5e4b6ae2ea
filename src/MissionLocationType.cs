/// <summary>
/// Mission settings; Unspecified is 0 and the default, then Surface, Interior and Underground.
/// </summary>
public enum MissionLocationType
{
    Unspecified,
    Surface,
    Interior,
    Underground,
}
