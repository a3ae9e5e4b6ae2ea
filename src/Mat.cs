using System;
using System.Collections.Generic;

/// <summary>
/// Geometry helpers in game units, where Y grows downward: angles run from the first point to the
/// second, 0 toward +X and 90 degrees toward +Y.
/// </summary>
public static class Mat
{
	public static readonly FInt One = new FInt { RawValue = FInt.OneRaw };

	public static double AngleBetweenPointsRadiansDouble( double X1, double Y1, double X2, double Y2 )
	{
		return Math.Atan2( Y2 - Y1, X2 - X1 );
	}

	public static double AngleBetweenPointsRadiansDouble( ZenmevelPoint From, ZenmevelPoint To )
	{
		return AngleBetweenPointsRadiansDouble( From.X, From.Y, To.X, To.Y );
	}

	public static double AngleBetweenPointsDegreesDouble( double X1, double Y1, double X2, double Y2 )
	{
		return AngleBetweenPointsRadiansDouble( X1, Y1, X2, Y2 ) * 180.0 / Math.PI;
	}

	public static double DistanceBetweenPointsD( double X1, double Y1, double X2, double Y2 )
	{
		double dx = X2 - X1;
		double dy = Y2 - Y1;
		return Math.Sqrt( dx * dx + dy * dy );
	}

	public static int DistanceBetweenPoints( int X1, int Y1, int X2, int Y2 )
	{
		return (int)DistanceBetweenPointsD( X1, Y1, X2, Y2 );
	}

	public static int ManhattanDistance( int X1, int Y1, int X2, int Y2 )
	{
		return Math.Abs( X2 - X1 ) + Math.Abs( Y2 - Y1 );
	}

	public static int ManhattanDistance( ZenmevelPoint A, ZenmevelPoint B )
	{
		return ManhattanDistance( A.X, A.Y, B.X, B.Y );
	}

	/// <summary>
	/// The larger of the two axis distances: a cheap range check that is never more than the true
	/// distance.
	/// </summary>
	public static int VeryBasicWrongRange( ZenmevelPoint A, ZenmevelPoint B )
	{
		int dx = Math.Abs( B.X - A.X );
		int dy = Math.Abs( B.Y - A.Y );
		return dx > dy ? dx : dy;
	}

	public static int ApproxDistanceBetweenPointsFast( int X1, int Y1, int X2, int Y2 )
	{
		return ApproxDistanceBetweenPointsFast( X1, Y1, X2, Y2, -1 );
	}

	/// <summary>
	/// When either axis alone is already past Cap (and Cap is not negative), that axis distance is
	/// returned without the square root; it is above Cap, which is all such callers test.
	/// </summary>
	public static int ApproxDistanceBetweenPointsFast( int X1, int Y1, int X2, int Y2, int Cap )
	{
		int dx = Math.Abs( X2 - X1 );
		int dy = Math.Abs( Y2 - Y1 );
		if ( Cap >= 0 && ( dx > Cap || dy > Cap ) )
			return dx > dy ? dx : dy;
		return (int)Math.Sqrt( (double)dx * dx + (double)dy * dy );
	}

	public static int ApproxDistanceBetweenPointsFast( ZenmevelPoint A, ZenmevelPoint B )
	{
		return ApproxDistanceBetweenPointsFast( A.X, A.Y, B.X, B.Y, -1 );
	}

	public static int ApproxDistanceBetweenPointsFast( ZenmevelPoint A, ZenmevelPoint B, int Cap )
	{
		return ApproxDistanceBetweenPointsFast( A.X, A.Y, B.X, B.Y, Cap );
	}

	public static ZenmevelPoint GetPointFromCircleCenterD( ZenmevelPoint Center, int Radius, double AngleDegrees )
	{
		double radians = AngleDegrees * Math.PI / 180.0;
		return ZenmevelPoint.Create( Center.X + (int)Math.Round( Radius * Math.Cos( radians ) ),
									 Center.Y + (int)Math.Round( Radius * Math.Sin( radians ) ) );
	}

	/// <summary>
	/// The point Distance units from From toward To (past To when Distance is longer).
	/// </summary>
	public static ZenmevelPoint GetPointOnLine( ZenmevelPoint From, ZenmevelPoint To, int Distance )
	{
		double length = DistanceBetweenPointsD( From.X, From.Y, To.X, To.Y );
		if ( length <= 0 )
			return From;
		double f = Distance / length;
		return ZenmevelPoint.Create( From.X + (int)Math.Round( ( To.X - From.X ) * f ),
									 From.Y + (int)Math.Round( ( To.Y - From.Y ) * f ) );
	}

	/// <summary>
	/// Adds to Output every grid point on the straight line between the two ends (Bresenham), not
	/// the ends themselves.
	/// </summary>
	public static void GetAllPointsOnLineExcludingEndpoints( int X1, int Y1, int X2, int Y2, List<ZenmevelPoint> Output )
	{
		int dx = Math.Abs( X2 - X1 );
		int dy = -Math.Abs( Y2 - Y1 );
		int stepX = X1 < X2 ? 1 : -1;
		int stepY = Y1 < Y2 ? 1 : -1;
		int error = dx + dy;
		int x = X1;
		int y = Y1;
		while ( true )
		{
			int doubled = error * 2;
			if ( doubled >= dy )
			{
				if ( x == X2 ) break;
				error += dy;
				x += stepX;
			}
			if ( doubled <= dx )
			{
				if ( y == Y2 ) break;
				error += dx;
				y += stepY;
			}
			if ( x == X2 && y == Y2 ) break;
			Output.Add( ZenmevelPoint.Create( x, y ) );
		}
	}

	/// <summary>
	/// The unset point is 0,0, as ZenmevelPoint.ZeroZeroPoint.
	/// </summary>
	public static bool IsPointEmpty( ZenmevelPoint Point )
	{
		return Point.X == 0 && Point.Y == 0;
	}

	/// <summary>
	/// Shortens a move from From by Delta so that it stops at To instead of passing it.
	/// </summary>
	public static double ClampMovement( double From, double To, double Delta )
	{
		double gap = To - From;
		if ( Delta > 0 && gap >= 0 && Delta > gap )
			return gap;
		if ( Delta < 0 && gap <= 0 && Delta < gap )
			return gap;
		return Delta;
	}

	/// <summary>
	/// Where to draw something at screen point X,Y on a parallax layer that moves by the given
	/// factors relative to the view: the offset from the screen centre is scaled by the factors.
	/// </summary>
	public static ZenmevelPoint ConvertDesiredScreenPointToParallaxPoint( float FactorX, float FactorY, int X, int Y )
	{
		int centerX = Game.Instance.ActualWidth / 2;
		int centerY = Game.Instance.ActualHeight / 2;
		return ZenmevelPoint.Create( centerX + (int)Math.Round( ( X - centerX ) * FactorX ),
									 centerY + (int)Math.Round( ( Y - centerY ) * FactorY ) );
	}
}
