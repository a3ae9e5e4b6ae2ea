/// <summary>
/// This will be a pretty simple list, which will create a new array in its constructor and then just track integers to put in or get out as indexes and things.  It will also, by its nature, discard items once a new thing is put in that would push it beyond the end
/// </summary>
public class PoolList<ItemType> where ItemType : class  {
    /// <summary>
    /// The ring buffer keeps one slot empty, so at most maximumSize - 1 items are held at once;
    /// with maximumSize 4 the count tops out at 3.
    /// </summary>
    private ItemType[] internalArray;
    private int maximumValidIndex;
    private int indexOfFirstValidItem; //in the set representing what we're currently handing out, what one was first put in?
    private int indexToPutNextItem; //This is where our current returns will be stored, next time

    /// <summary>
    /// Local caches to reduce garbage collection
    /// </summary>
    private int AddItem_firstValidItemIndexAtBeginningOfMethodCall, 
        GetAndRemoveItem_indexToPutNextItemAtBeginningOfMethodCall;
    /// <summary>
    /// The slot just read is not cleared, so the array keeps a reference to a handed-out item until
    /// that slot is written again.
    /// </summary>
    private ItemType GetAndRemoveItem_result;


    /// <summary>
    /// This function initializes the pool list.  It does not allocate anything really, save for an empty array of the given maximum size (resizing is not going to ever be supported)
    /// </summary>
    public PoolList( int maximumSize ) {
	    //first, at the very least, we need to make the array so that we never crash in our functions; we only need a minimum size of 2 to function at all
	    if ( maximumSize < 2 )
		    maximumSize = 2;
	    // Values below 2 are raised to 2, so the array always has at least one usable slot plus
	    // the empty one.
	    internalArray = new ItemType[maximumSize];
        maximumValidIndex = maximumSize - 1;
	    indexOfFirstValidItem = 0;
	    indexToPutNextItem = 0;
    }



    /// <summary>
    /// Adds an item to this pool list.  This does NOT cause the object to be put into the list, it is simply a pool list into which objects are put, where they then become a queue that you can dole out objects out of repeatedly, and it just recycles around.
    /// </summary>
    public void AddItem( ItemType item ) {
        // Full means the write index sits just behind the read index, counting the wrap from the
        // last slot back to 0. When full, the new item is silently dropped rather than overwriting
        // the oldest one.
        AddItem_firstValidItemIndexAtBeginningOfMethodCall = indexOfFirstValidItem;
	    //we check to see if we're roughly already full, if so immediately bail out: too many of something in one frame, basically
	    if ( ( indexToPutNextItem == AddItem_firstValidItemIndexAtBeginningOfMethodCall - 1 ) ||
		    ( ( indexToPutNextItem == maximumValidIndex ) && ( AddItem_firstValidItemIndexAtBeginningOfMethodCall == 0 ) ) ) {
	    } else {
		    //if it will make sense to put it in, then put it in, and increment the ptr
		    internalArray[indexToPutNextItem] = item;
		    // Wraps the write index from the last slot back to 0 instead of running past the end
		    // of the array.
		    if ( indexToPutNextItem == maximumValidIndex )
			    indexToPutNextItem = 0;
		    else
			    indexToPutNextItem++;
	    }
    }


    /// <summary>
    /// Gets an item out of this pool list.
    /// </summary>
    public ItemType GetAndRemoveItem() {
        // Equal indexes always mean empty, since AddItem never lets the write index catch up to
        // the read index from behind.
        GetAndRemoveItem_indexToPutNextItemAtBeginningOfMethodCall = indexToPutNextItem;
        //check to see if we're already empty (again, frame level), in which case we just bail out
	    if ( GetAndRemoveItem_indexToPutNextItemAtBeginningOfMethodCall == indexOfFirstValidItem )
            return null;
        else {
		    //now, we get the first valid item as what we're trying to dole out to the caller
		    GetAndRemoveItem_result = internalArray[indexOfFirstValidItem];

		    //now, we advance the index of first valid item, without regard to what the indexToPutNextItem is, since if it is equal to this new location, we'll be empty (no valid items)
		    if ( indexOfFirstValidItem == maximumValidIndex )
			    indexOfFirstValidItem = 0;
		    else
			    indexOfFirstValidItem++;
            //now, we are done!
            return GetAndRemoveItem_result;
	    }
    }

    public int Debug_PoolItemCount {
        get {
            // For example, with 5 slots, first valid index 3 and next put index 1, the wrapped
            // count is (4 + 1 - 3) + 1 = 3.
            if ( indexOfFirstValidItem == indexToPutNextItem ) //Empty!
                return 0;
            else if ( indexOfFirstValidItem < indexToPutNextItem )
                return indexToPutNextItem - indexOfFirstValidItem;
            else //indexOfFirstValidItem > indexToPutNextItem
                return ( maximumValidIndex + 1 - indexOfFirstValidItem ) + indexToPutNextItem;
        }
    }

}
