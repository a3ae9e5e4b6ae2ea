/// <summary>
/// Six professions, numbered 1 to 6, with None at 0 and Length at 7.
/// </summary>
public enum GuardianPowerProfessionType
{
    None = 0,
    Stonebinding = 1,
    Lumbermancy = 2,
    Aquaurgy = 3,
    Apothekinesis = 4,
    ForgicalArts = 5,
    Technozoology = 6,
    Length = 7,
}
