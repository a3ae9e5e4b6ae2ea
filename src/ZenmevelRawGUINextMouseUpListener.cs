/// <summary>
/// A one-shot listener only in name: nothing here disables it after it fires, so it keeps being
/// asked until Disable is called.
/// </summary>
public class ZenmevelRawGUINextMouseUpListener
{
    public RawGUIMouseEventHandler Delegate = null;

    #region fields and properties
    //kept track of -- allow for not talking to the manager if not necessary
    private bool IsEnabled = false;
    #endregion

    #region enable and disable
    //basically just marks mouse listeners as enabled in the ListenerManager
    public void Enable()
    {
        // The local flag skips the manager's list lookup when the state is not changing.
        if (IsEnabled)
            return;

        IsEnabled = true;
        ZenmevelRawGUIManager.Instance.EnableNextMouseUpListener(this);
    }

    public void Disable()
    {
        if (!IsEnabled)
            return;

        IsEnabled = false;
        ZenmevelRawGUIManager.Instance.DisableNextMouseUpListener(this);
    }
    #endregion
}
