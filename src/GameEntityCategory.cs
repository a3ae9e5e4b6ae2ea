/// <summary>
/// None is 0, StaticObject 1 and Actor 2; Length is 3, the member count before it.
/// </summary>
public enum GameEntityCategory
{
	None,
	StaticObject,
	Actor,
	Length
}
