/// <summary>
/// Minimap sizes, from Off (0, the default) up to Full (3).
/// </summary>
public enum MinimapScale
{
    Off,
    Normal,
    Double,
    Full,
}
