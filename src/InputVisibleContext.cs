/// <summary>
/// Contexts in which inputs are shown; Length counts the six members.
/// </summary>
public enum InputVisibleContext
{
    UtilityAnytime,
    InGameGeneral,
    InGameAbilities,
    OnKeyboardNavigableMenu,
    InVisualizerMode,
    CurrentlyHidden,
    Length
};
