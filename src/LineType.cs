/// <summary>
/// Continuous is 0 and the default.
/// </summary>
public enum LineType { Continuous, Discrete };
