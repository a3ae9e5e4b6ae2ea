/// <summary>
/// Integer 2D point with value equality, conversions to and from Unity's Vector2 (truncating floats
/// toward zero on the way in), and helpers that shift Y in place.
/// </summary>
public struct ZenmevelPoint
{
	public int X;
	public int Y;
	public override bool Equals( object obj )
	{
		if ( obj == null || !( obj is ZenmevelPoint ) )
			return false;
		ZenmevelPoint other = (ZenmevelPoint)obj;
		return ( this.X == other.X ) && ( this.Y == other.Y );
	}
	public override int GetHashCode()
	{
		return base.GetHashCode();
	}
	public static bool operator ==( ZenmevelPoint one, ZenmevelPoint other )
	{
		return ( one.X == other.X ) && ( one.Y == other.Y );
	}
	public static bool operator !=( ZenmevelPoint one, ZenmevelPoint other )
	{
		return !( ( one.X == other.X ) && ( one.Y == other.Y ) );
	}
	/// <summary>
	/// Adds half of HeightToCenterOn to this point's own Y and returns the changed point, so a
	/// height of 7 adds 3.
	/// </summary>
	public ZenmevelPoint CalculateCenterOfMass( int HeightToCenterOn )
	{
		Y += HeightToCenterOn >> 1;
		return this;
	}
	public override string ToString()
	{
		return "(" + X + "," + Y + ")";
	}
	public UnityEngine.Vector2 ToVector2()
	{
		UnityEngine.Vector2 toReturn;
		toReturn.x = (float)X;
		toReturn.y = (float)Y;
		return toReturn;
	}
	/// <summary>
	/// Rounds Y up to a multiple of 64 and then subtracts one, so 100 becomes 127, 64 becomes 63
	/// and -10 becomes -1.
	/// </summary>
	public void SnapYToTileOffset()
	{
		int offset = Y >> 6;
		int calc = offset << 6;
		if ( calc < Y )
			calc += 64;
		Y = calc - 1;
	}

		public static ZenmevelPoint FromUnityVector2( UnityEngine.Vector2 UnityVector )
		{
			ZenmevelPoint toReturn;
			toReturn.X = (int) UnityVector.x;
			toReturn.Y = (int) UnityVector.y;
			return toReturn;
		}

    public static ZenmevelPoint ZeroZeroPoint = Create(0, 0);

    public static ZenmevelPoint Create(int X, int Y)
    {
        ZenmevelPoint toReturn;
        toReturn.X = X;
        toReturn.Y = Y;
        return toReturn;
	}
}
