/// <summary>
/// North is 0, East 1, South 2 and West 3; Length is 4.
/// </summary>
public enum FourDirection
{
	North,
	East,
	South,
	West,
	Length
}
