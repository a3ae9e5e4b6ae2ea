/// <summary>
/// Ways to start a game; Normal is 0, so it is the default.
/// </summary>
public enum GameStartType
{
    Normal,
    SkipIntroMission,
    Expert_SecondContinent,
}
