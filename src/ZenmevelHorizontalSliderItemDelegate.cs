/*
 * Slider callbacks: one turns an item into a string, the other reports a new selection.
 */
using Zenmevel.Universal;

    public delegate string ZenmevelHorizontalSliderItemDelegate<ItemType>(ItemType Item);
    public delegate void ZenmevelHorizontalSliderSelectionChangedDelegate<ItemType>(ItemType NewSelection);
