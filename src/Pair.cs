/// <summary>
/// A value pair: copies are independent, so a changed pair must be written back to its list.
/// </summary>
public struct Pair<L, R>
{
	public L LeftItem;
	public R RightItem;

	public Pair( L LeftItem, R RightItem )
	{
		this.LeftItem = LeftItem;
		this.RightItem = RightItem;
	}

	public static Pair<L, R> Create( L LeftItem, R RightItem )
	{
		return new Pair<L, R>( LeftItem, RightItem );
	}
}

/// <summary>
/// A reference pair: changes made through any holder are seen by all.
/// </summary>
public class RefPair<L, R>
{
	public L LeftItem;
	public R RightItem;

	public RefPair( L LeftItem, R RightItem )
	{
		this.LeftItem = LeftItem;
		this.RightItem = RightItem;
	}

	public static RefPair<L, R> Create( L LeftItem, R RightItem )
	{
		return new RefPair<L, R>( LeftItem, RightItem );
	}
}
