/// <summary>
/// Locked-state filter values; Any is 0, so it is the default.
/// </summary>
public enum LockedStatus {
    Any, Unlocked, Locked
};
