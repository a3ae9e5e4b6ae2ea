/// <summary>
/// Fading message display kinds; the trailing Length equals eight, the member count.
/// </summary>
public enum NonWindowFadeDisplayType
{
    MessageNPC,
    MessageDeadCharacter,
    MessageFoundBag,
    MessageEntrance,
    DebugText,
    EscapeMenuPlayerStats,
    MainMenuDefaultControls,
    DialogueNPC,
    Length
}
