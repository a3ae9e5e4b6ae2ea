/// <summary>
/// Message log sizes: Off is 0 and the default, then Normal and Full.
/// </summary>
public enum MessageLogScale
{
    Off,
    Normal,
    Full,
}
