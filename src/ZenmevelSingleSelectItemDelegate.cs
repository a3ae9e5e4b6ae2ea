/*
 * Single-select callbacks: one maps an item to an object, one reports an item mouseover, and one
 * reports a new selection.
 */
using Zenmevel.Universal;

    public delegate object ZenmevelSingleSelectItemDelegate<ItemType>( ItemType Item );
    public delegate void ZenmevelSingleSelectItemMouseoverDelegate<ItemType>(ItemType Item);
    public delegate void ZenmevelSingleSelectSelectionChangedDelegate<ItemType>(ItemType NewSelection);
