using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// One of the Funky Rainbow Zenmevel Classes.
/// This one lets you build a "bag" or "pool" of random items
/// that you can then pull out of until the bag is empty; this lets you
/// get "random enough" things without necessarily having the variance that comes
/// from rolling two or more dice in a row. Note that putting an item into
/// this, AddItem, has a Count attached to it; remember that that Count item is multiplied
/// by FactionWeakness.ChanceWeighted if it's related to encounter variants. The recommendation
/// is to use 0.1 as an arbitrary "one unit" of weight when doing that, and build up from there.
/// </summary>
/// <typeparam name="T"></typeparam>
public class ZenmevelRandomDrawBag<T> //don't kill unreferenced declarations, we may use this!
{
    /// <summary>
    /// The total remainder available to draw.
    /// 
    /// EXTREMELY IMPORTANT: DO NOT MODIFY THIS LIST DIRECTLY FROM OUTSIDE OF THIS CLASS.
    /// </summary>
    private readonly List<RefPair<T, int>> internalList = new List<RefPair<T, int>>();

    /// <summary>
    /// Always equals the sum of every entry's count; every method that changes the list must update
    /// it too.
    /// </summary>
    private int totalCount = 0;

    private ZenmevelRandomDrawBag()
    {
    }

    public static ZenmevelRandomDrawBag<T> Create()
    {
        var toReturn = new ZenmevelRandomDrawBag<T>();
        return toReturn;
    }

    public void AddItem( T Item, int Count )
    {
        if ( Count <= 0 )
            return;
        var index = GetIndexOfItem( Item );
        if ( index >= 0 )
            internalList[index].RightItem += Count;
        else
            internalList.Add(RefPair<T, int>.Create(Item, Count));
        totalCount += Count;
    }

    public int InternalListSize
    {
        get
        {
            return internalList.Count;
        }
    }
    public T GetInternalListItemAtIndex( int Index )
    {
        return internalList[Index].LeftItem;
    }

    public void AddItems( int Count, params T[] Items )
    {
        for ( var i = 0; i < Items.Length; i++ )
            AddItem( Items[i], Count );
    }

    public void CopyFrom( ZenmevelRandomDrawBag<T> OtherBag )
    {
        Clear();
        for ( var i = 0; i < OtherBag.internalList.Count; i++ )
            internalList.Add( RefPair<T, int>.Create( OtherBag.internalList[i].LeftItem, OtherBag.internalList[i].RightItem ) );
        this.totalCount = OtherBag.totalCount;
    }

    /// <summary>
    /// Returns an item at random, replacing it such that it could get pulled again
    /// </summary>
    /// <param name="RandomToUse"></param>
    /// <returns></returns>
    public T PickRandomItemAndReplace( MersenneTwister RandomToUse )
    {
        if ( internalList.Count == 0 )
            return default( T );

        // Draws from 1 to totalCount inclusive, so each entry gets as many outcomes as its count. For
        // counts {A:2, B:3} and total 5, values 1 to 2 give A and 3 to 5 give B, so every
        // entry is weighted exactly by its count.
        var toPick = RandomToUse.NextWithInclusiveUpperBound( 1, totalCount );

        RefPair<T, int> thisItem;

        for ( var i = 0; i < internalList.Count; i++ )
        {
            thisItem = internalList[i];
            toPick -= thisItem.RightItem;
            if ( toPick <= 0 )
                return thisItem.LeftItem;
        }

        ZenmevelDebugging.ZenmevelDebugLog( "ZenmevelRandomDrawBag.PickRandomItemAndReplace did not pick an item, returning default value" );
        return default( T );
    }

    /// <summary>
    /// Returns an item at random without replacing it, such that it cannot get pulled again.
    /// </summary>
    /// <param name="RandomToUse"></param>
    /// <returns></returns>
    public T PickRandomItemAndDoNotReplace( MersenneTwister RandomToUse )
    {
        if ( internalList.Count == 0 )
            return default( T );

        var toPick = RandomToUse.NextWithInclusiveUpperBound( 1, totalCount );

        T toReturn;
        RefPair<T, int> thisItem;

        for ( var i = 0; i < internalList.Count; i++ )
        {
            thisItem = internalList[i];
            toPick -= thisItem.RightItem;
            if ( toPick <= 0 )
            {
                toReturn = thisItem.LeftItem;
                // Takes one unit from the entry; once it reaches zero the entry is removed so it
                // can never be drawn again.
                thisItem.RightItem--;
                totalCount--;
                if ( thisItem.RightItem <= 0 )
                    internalList.RemoveAt( i );
                return toReturn;
            }
        }

        ZenmevelDebugging.ZenmevelDebugLog( "ZenmevelRandomDrawBag.PickRandomItemAndDoNotReplace did not pick an item, returning default value" );
        return default( T );
    }

    public void Clear()
    {
        internalList.Clear();
        totalCount = 0;
    }
    public bool GetHasItems()
    {
        return totalCount > 0;
    }
    /// <summary>
    /// DOES NOT COUNT THE NUMBER OF THAT ITEM IS ON THE INTERNAL LIST
    /// 
    /// Returns -1 if the item isn't found due to some kind of error
    /// </summary>
    /// <param name="Item"></param>
    /// <returns></returns>
    public int GetIndexOfItem( T Item )
    {
        for ( var i = 0; i < internalList.Count; i++ )
        {
            // Calls Equals on the stored item, so a stored null item would throw here.
            if ( internalList[i].LeftItem.Equals( Item ) )
                return i;
        }
        return -1;
    }
    
    /// <summary>
    /// DOES NOT TAKE 1D6 OR ANYTHING, JUST CHECKS A CERTAIN INDEX
    /// </summary>
    /// <param name="Index"></param>
    /// <returns></returns>
    public T GetItemByIndex( int Index )
    {
        if ( Index < 0 || Index >= internalList.Count )
            return default( T );
        return internalList[Index].LeftItem;
    }
    
    /// <summary>
    /// AS OF THIS WRITING THIS JUST LOOPS ACROSS THE LIST AND USES .Equals
    /// ON EACH OBJECT.
    /// </summary>
    /// <param name="Item"></param>
    /// <returns></returns>
    public bool GetHasItem( T Item )
    {
        for ( var i = 0; i < internalList.Count; i++ )
        {
            if ( internalList[i].LeftItem.Equals( Item ) )
                return true;
        }
        return false;
    }

    public int GetTotalCountOfItemInListHasItem( T Item )
    {
        var toReturn = 0;
        RefPair<T, int> thisItem;
        for ( var i = 0; i < internalList.Count; i++ )
        {
            thisItem = internalList[i];
            if ( thisItem.LeftItem.Equals( Item ) )
                toReturn += thisItem.RightItem;
        }
        return toReturn;
    }

    public void RemoveAnyItemsMatching( T Item )
    {
        for ( var i = 0; i < internalList.Count; i++ )
        {
            if ( internalList[i].LeftItem.Equals( Item ) )
            {
                totalCount -= internalList[i].RightItem;
                internalList.RemoveAt( i );
                // Steps back after RemoveAt so the entry that moved into this slot is still
                // checked.
                i--;
            }
        }
    }
}
