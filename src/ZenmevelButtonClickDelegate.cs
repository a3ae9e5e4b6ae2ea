/*
 * Button callbacks: a plain click, an item click with a double-click flag, an item mouseover, and
 * an item converted to ZenmevelGUIContent.
 */
using Zenmevel.Universal;

    public delegate void ZenmevelButtonClickDelegate();
    public delegate void ZenmevelButtonSetItemClicked<ItemType>( ItemType ClickedItem, bool IsDoubleClick );
    public delegate void ZenmevelButtonSetItemMouseoverDelegate<ItemType>(ItemType Item);
    public delegate ZenmevelGUIContent ZenmevelButtonSetItemToGUIContentDelegate<ItemType>(ItemType Item);
