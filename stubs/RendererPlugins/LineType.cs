// The line-drawing plug-in's LineType, moved here from src/ so that the plug-in's own signatures can name it.
/// <summary>
/// Continuous is 0 and the default.
/// </summary>
public enum LineType { Continuous, Discrete };
