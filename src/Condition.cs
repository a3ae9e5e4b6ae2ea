/// <summary>
/// Declares a callback taking old and new string values, plus condition stacking modes.
/// </summary>
public delegate void OnChangeDelegate(string OldValue, string NewValue);
public enum OngoingConditionStackingType
{
    NoStacking,
    ExtendDuration,
    CreateSeparateEffect,
    ReplaceOldEffect
}
