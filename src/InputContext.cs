/// <summary>
/// Contexts an input can apply in; Length counts the six members.
/// </summary>
public enum InputContext {
    UtilityAnytime,
    InGame,
    InGameEvenWhileOnKeyboardNavigableMenu,
    OnKeyboardNavigableMenu,
    InVisualizerMode,
    InGameOrOnMultiplayerServer,
    Length
} ;
