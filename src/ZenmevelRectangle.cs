using Lidgren.Network;
using UnityEngine;

/// <summary>
/// This is a class that represents a region in integer space.  It also features numerous methods attached to it for performing common work with it.
/// </summary>
public struct ZenmevelRectangle
{ //everything below in this file is because you can't constructors on structs unless they're parameterized - if you try to add a default constructor you straight up get a complier error
    public static ZenmevelRectangle Create(int X, int Y, int Width, int Height)
    { //this is just here for consistency's sake, since it has the format of all the other things named Create
        ZenmevelRectangle result;
        result.X = X;
        result.Y = Y;
        result.Width = Width;
        result.Height = Height;
        return result;
    }
    public static ZenmevelRectangle Create(Rect UnityRect)
    { //this is just here for consistency's sake, since it has the format of all the other things named Create
        // The int casts truncate toward zero, so 2.7 becomes 2 and -1.5 becomes -1, and fractional
        // widths are cut the same way.
        return ZenmevelRectangle.Create((int)UnityRect.x, (int)UnityRect.y, (int)UnityRect.width, (int)UnityRect.height);
    }
    /// <summary>
    /// This has the same value GetIntersectionWith returns when two rectangles do not overlap.
    /// </summary>
    public static ZenmevelRectangle AllZerosInstance = ZenmevelRectangle.Create(0, 0, 0, 0);
    //end defaults

    #region members
    public int X;
    public int Y;
    public int Width;
    public int Height;
    #endregion members

    #region helper properties
    public ZenmevelPoint CalculateCenterPoint()
    {
        ZenmevelPoint result;
        // The shift halves and rounds down. Width 5 gives X+2, and a negative width of -5 gives
        //
        result.X = this.X + (this.Width >> 1);
        result.Y = this.Y + (this.Height >> 1);
        return result;
    }
    /// <summary>
    /// Calculates a point at the very center of the bottom edge of this rectangle
    /// (PLUS an optional YOffset, lower on the screen if positive, higher if negative)
    /// </summary>
    public ZenmevelPoint CalculateBottomCenterPoint(int ExtraYOffset)
    {
        ZenmevelPoint result;
        result.X = this.X + (this.Width >> 1);
        result.Y = this.Y + this.Height + ExtraYOffset;
        return result;
    }
    /// <summary>
    /// Calculates a point at the very center of the top edge of this rectangle
    /// </summary>
    public ZenmevelPoint CalculateTopCenterPoint()
    {
        ZenmevelPoint result;
        result.X = this.X + (this.Width >> 1);
        result.Y = this.Y;
        return result;
    }
    public int Right
    {
        get
        {
            return X + Width;
        }
    }
    public int Left
    {
        get
        {
            return X;
        }
    }
    public int Bottom
    {
        get
        {
            return Y + Height;
        }
    }
    public int Top
    {
        get
        {
            return Y;
        }
    }
    public int CenterY
    {
        get
        {
            return Y + (Height >> 1);
        }
    }
    public int CenterX
    {
        get
        {
            return X + (Width >> 1);
        }
    }
    #endregion helper properties

    public bool ContainsPoint(int X, int Y)
    {
        // Right and Bottom count as inside, so with X=0 and Width=10 the point X=10 is contained.
        // A rectangle with zero or negative size never contains any point.
        if (X < Left)
            return false;
        else if (X > Right)
            return false;
        else if (Y < Top)
            return false;
        else if (Y > Bottom)
            return false;
        else if (!(Width > 0))
            return false;
        else if (!(Height > 0))
            return false;
        return true;
    }
    public bool ContainsPoint(ZenmevelPoint ZenmevelPoint)
    {
        return ContainsPoint(ZenmevelPoint.X, ZenmevelPoint.Y);
    }
    public bool IntersectsWith(ZenmevelRectangle Rect)
    {
        ZenmevelRectangle Intersection = GetIntersectionWith(Rect);
        // Rectangles that only share an edge give a zero-size intersection and so do not
        // intersect.
        return Intersection.Width > 0 && Intersection.Height > 0;
    }
    private bool BasicIntersectionTest(ZenmevelRectangle Rect)
    {
        // The comparisons are strict, so edge-touching rectangles fail here.
        if (!(Rect.X < Right))
            return false;
        else if (!(Rect.Right > X))
            return false;
        else if (!(Rect.Y < Bottom))
            return false;
        else if (!(Rect.Bottom > Y))
            return false;
        return true;
    }
    public ZenmevelRectangle GetIntersectionWith(ZenmevelRectangle Rect)
    {
        ZenmevelRectangle Intersection = new ZenmevelRectangle();
        if (!BasicIntersectionTest(Rect))
        {
            Intersection.X = 0;
            Intersection.Y = 0;
            Intersection.Width = 0;
            Intersection.Height = 0;
            return Intersection;
        }
        Intersection.X = X > Rect.X ? X : Rect.X;
        Intersection.Y = Y > Rect.Y ? Y : Rect.Y;
        // For example, (0,0,10,10) and (5,5,10,10) give (5,5,5,5).
        Intersection.Width = (Right < Rect.Right ? Right : Rect.Right) - Intersection.X;
        Intersection.Height = (Bottom < Rect.Bottom ? Bottom : Rect.Bottom) - Intersection.Y;
        return Intersection;
    }
    public ZenmevelRectangle GetUnionWith(ZenmevelRectangle Other)
    {
        // Zero-size rectangles are not skipped. Joining (5,5,2,2) with AllZerosInstance gives
        // (0,0,7,7).
        int unionX = X < Other.X ? X : Other.X;
        int unionY = Y < Other.Y ? Y : Other.Y;
        int unionRight = Right > Other.Right ? Right : Other.Right;
        int unionBottom = Bottom > Other.Bottom ? Bottom : Other.Bottom;
        ZenmevelRectangle Union;
        Union.X = unionX;
        Union.Y = unionY;
        Union.Width = unionRight - unionX;
        Union.Height = unionBottom - unionY;
        return Union;
    }
    public ZenmevelRectangle ExtendHorizontallyToCoverAreaOf(ZenmevelRectangle Other)
    {
        int unionX = X < Other.X ? X : Other.X;
        int unionRight = Right > Other.Right ? Right : Other.Right;
        ZenmevelRectangle Union;
        Union.X = unionX;
        Union.Y = Y;
        Union.Width = unionRight - unionX;
        Union.Height = Height;
        return Union;
    }
    //returns an X offset (that could be zero) that is the value you'd need to change this rectangle by in order for it to overlap with OtherRectangle... but optionally doesn't try to shift it so far as to have the entire right set of edges completely internalized by the left's
    public int GetXOffsetNeededToHaveHorizontalOverlapWith(ZenmevelRectangle Other, int AmountOfRequiredOverlap)
    {
        // This rectangle starts left of Other, so the result is zero or positive. For example,
        // with Left 0, Right 10, Other.Left 20 and overlap 3, it returns 23-10=13. The else branch
        // returns zero or a negative shift.
        if (Left <= Other.Left)
        {
            int AdjustmentNeeded = Other.Left + AmountOfRequiredOverlap;
            if (Right < AdjustmentNeeded)
                return AdjustmentNeeded - Right;
            return 0;
        }
        else
        {
            int AdjustmentNeeded = Other.Right - AmountOfRequiredOverlap;
            if (Left > AdjustmentNeeded)
                return AdjustmentNeeded - Left;
            return 0;
        }
    }
    public int GetYOffsetNeededToHaveVerticalOverlapWith(ZenmevelRectangle Other, int AmountOfRequiredOverlap)
    {
        // This mirrors the horizontal version, with Top and Bottom in place of Left and Right. A
        // positive result moves this rectangle down.
        if (Top <= Other.Top)
        {
            int AdjustmentNeeded = Other.Top + AmountOfRequiredOverlap;
            if (Bottom < AdjustmentNeeded)
                return AdjustmentNeeded - Bottom;
            return 0;
        }
        else
        {
            int AdjustmentNeeded = Other.Bottom - AmountOfRequiredOverlap;
            if (Top > AdjustmentNeeded)
                return AdjustmentNeeded - Top;
            return 0;
        }
    }
    public bool Equals(ZenmevelRectangle Other)
    {
        if (X != Other.X)
            return false;
        else if (Y != Other.Y)
            return false;
        else if (Width != Other.Width)
            return false;
        else if (Height != Other.Height)
            return false;
        return true;
    }

    public override string ToString()
    {
        // The output shows the top-left corner, the bottom-right corner, then the size.
        return "{(" + X + "," + Y + "),(" + (X + Width) + "," + (Y + Height) + "),(W" + Width + ",H" + Height + ")}";
    }


    public static bool UnityRect_Intersects(Rect Rectangle1, Rect Rectangle2)
    {
        // These tests are inclusive, so edge-touching rectangles count as intersecting here,
        // unlike with BasicIntersectionTest. They then produce a zero-width or zero-height
        // intersection.
        if (Rectangle2.x > Rectangle1.xMax)
            return false;
        if (Rectangle2.xMax < Rectangle1.x)
            return false;
        if (Rectangle2.y > Rectangle1.yMax)
            return false;
        if (Rectangle2.yMax < Rectangle1.y)
            return false;
        return true;
    }
    public static Rect UnityRect_GetIntersection(Rect Rectangle1, Rect Rectangle2)
    {
        if (!UnityRect_Intersects(Rectangle1, Rectangle2))
            return UnityRect_Empty;
        Rect Intersection = new Rect();
        // x and y must be set before xMax and yMax, because the xMax and yMax setters compute
        // width and height from the current x and y.
        Intersection.x = Rectangle1.x;
        if (Intersection.x < Rectangle2.x) Intersection.x = Rectangle2.x;
        Intersection.y = Rectangle1.y;
        if (Intersection.y < Rectangle2.y) Intersection.y = Rectangle2.y;
        Intersection.xMax = Rectangle1.xMax;
        if (Intersection.xMax > Rectangle2.xMax) Intersection.xMax = Rectangle2.xMax;
        Intersection.yMax = Rectangle1.yMax;
        if (Intersection.yMax > Rectangle2.yMax) Intersection.yMax = Rectangle2.yMax;
        return Intersection;
    }
    public static readonly Rect UnityRect_Empty = new Rect(0, 0, 0, 0);
    public static Rect UnityRect_FromZenmevelRectangle(ZenmevelRectangle Rectangle)
    {
        Rect hmm = UnityRect_Empty;
        hmm.x = Rectangle.X;
        hmm.y = Rectangle.Y;
        hmm.width = Rectangle.Width;
        hmm.height = Rectangle.Height;
        return hmm;
    }
    public static ZenmevelRectangle FromUnityRect( Rect UnityRect )
    {
        ZenmevelRectangle hmm = new ZenmevelRectangle();
        // This gives the same result as Create(Rect), including truncation toward zero.
        hmm.X = (int)UnityRect.x;
        hmm.Y = (int)UnityRect.y;
        hmm.Width = (int)UnityRect.width;
        hmm.Height = (int)UnityRect.height;
        return hmm;
    }

    public static Rect UnityRect_Union(Rect Left, Rect Right)
    {
        // As with GetUnionWith, an empty rectangle at the origin still pulls the union out to
        // (0,0).
        float unionX = Left.x < Right.x ? Left.x : Right.x;
        float unionY = Left.y < Right.y ? Left.y : Right.y;
        float unionRight = Left.xMax > Right.xMax ? Left.xMax : Right.xMax;
        float unionBottom = Left.yMax > Right.yMax ? Left.yMax : Right.yMax;
        Rect Union = UnityRect_Empty;
        Union.x = unionX;
        Union.y = unionY;
        Union.width = unionRight - unionX;
        Union.height = unionBottom - unionY;
        return Union;
    }

}
