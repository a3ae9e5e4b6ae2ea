/*
 * Pairs a click callback with the arguments it needs so it can be stored now and invoked later
 * through one parameterless Execute call. Each subclass captures its delegate and values in the
 * constructor and passes them unchanged when Execute runs.
 */
using System;

public abstract class ZenmevelQueuedClickDelegate
{
    public abstract void Execute();
}
public class ZenmevelQueuedButtonClickDelegate : ZenmevelQueuedClickDelegate {
    /// <summary>
    /// Not null-checked, so a null delegate only fails when Execute is called.
    /// </summary>
    private ZenmevelButtonClickDelegate Delegate;

    public ZenmevelQueuedButtonClickDelegate(ZenmevelButtonClickDelegate Delegate)
    {
        this.Delegate = Delegate;
    }
    public override void Execute() 
    {
        Delegate();
    }
}
public class ZenmevelQueuedButtonSetItemClickDelegate<T> : ZenmevelQueuedClickDelegate
{
    private ZenmevelButtonSetItemClicked<T> Delegate;
    /// <summary>
    /// Item and the double-click flag are fixed at construction, so Execute reports the values
    /// passed then rather than any later state.
    /// </summary>
    private T Item;
    private bool IsDoubleClick;
    public ZenmevelQueuedButtonSetItemClickDelegate(ZenmevelButtonSetItemClicked<T> Delegate, T Item, bool IsDoubleClick)  
    {
        this.Delegate = Delegate;
        this.Item = Item;
        this.IsDoubleClick = IsDoubleClick;
    }
    public override void Execute() 
    {
        Delegate(Item, IsDoubleClick);
    }
}
public class ZenmevelQueuedSingleSelectItemClickDelegate<T> : ZenmevelQueuedClickDelegate
{
    private ZenmevelSingleSelectSelectionChangedDelegate<T> Delegate;
    private T Item;
    public ZenmevelQueuedSingleSelectItemClickDelegate(ZenmevelSingleSelectSelectionChangedDelegate<T> Delegate, T Item) 
    {
        this.Delegate = Delegate;
        this.Item = Item;
    }
    /// <summary>
    /// Delivers the captured item to the selection-changed callback.
    /// </summary>
    public override void Execute() 
    {
        Delegate(Item);
    }
}
