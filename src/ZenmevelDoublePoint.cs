/*
 * Mutable pair of double coordinates with value equality, an "(X,Y)" string form, and a helper
 * that moves Y by half a height.
 */
using UnityEngine;

public struct ZenmevelDoublePoint {

    public double X;
    public double Y;

    public static ZenmevelDoublePoint Create( double X, double Y )
    {
        ZenmevelDoublePoint point;
        point.X = X;
        point.Y = Y;
        return point;
    }
    
    public static ZenmevelDoublePoint ZeroZeroPoint = ZenmevelDoublePoint.Create( 0, 0 );

    public override bool Equals( System.Object obj )
    {
        if ( obj == null || !( obj is ZenmevelDoublePoint ) )
            return false;
        ZenmevelDoublePoint other = (ZenmevelDoublePoint)obj;

        // Uses exact double equality, so values that differ only by rounding compare unequal.
        return ( this.X == other.X && this.Y == other.Y );
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    public static bool operator == ( ZenmevelDoublePoint one, ZenmevelDoublePoint other )
    {
        return ( one.X == other.X && one.Y == other.Y );
    }

    public static bool operator != ( ZenmevelDoublePoint one, ZenmevelDoublePoint other )
    {
        return ( one.X != other.X || one.Y != other.Y );
    }

    public ZenmevelDoublePoint CalculateCenterOfMass( int HeightToCenterOn ) {
        // Adds half the height rounded down by the right shift, so 7 adds 3 and -7 adds -4; when
        // called on a variable, that variable changes as well as the returned copy.
        this.Y += HeightToCenterOn >> 1;
        return this;
    }

    public override string ToString()
    {
        return "(" + this.X.ToString() + "," + this.Y.ToString() + ")";
    }
    
}
