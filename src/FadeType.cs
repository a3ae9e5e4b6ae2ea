/// <summary>
/// Two fade modes: None is 0 and the default value, and Top is 1.
/// </summary>
public enum FadeType
{
	None,
	Top
}
