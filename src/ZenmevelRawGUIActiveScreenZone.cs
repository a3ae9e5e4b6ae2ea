/// <summary>
/// A rectangle on screen that can take mouse events. It is created through Create and added to or
/// removed from the manager through Enable and Disable.
/// </summary>
public class ZenmevelRawGUIActiveScreenZone
{
    #region fields and properties
    //public delegates
    public ZenmevelRectangle ScreenRectangle = ZenmevelRectangle.AllZerosInstance;
    public RawGUIMouseEventHandler HandleMouseEventDelegate = null;
    public RawGUIMouseEventHandler HandleLackOfMouseEventDelegate = null; //called when the mouse is in an otherwise-enabled-but-not-active screen zone

    public bool ForMouseCursorPurposes_CanBeClicked = false; //used to know when the mouse should show as a hand icon

    //for use by code
    private bool IsEnabled = false; //kept track of -- allow for not talking to the manager if not necessary
    private bool NeedsMark = false;
    public bool MouseCursorWasInThisZoneSinceLastForget = false; //automatically cleared

    //for flexible info exchange
    public int RelatedEntityID = -1;
    public bool RelatedBool = false;

    //debug
    public string DebugName = "";
    public UnityEngine.Color DebugOverrideColor = ColorMath.Transparent;
    #endregion

    #region init and reinit
    private ZenmevelRawGUIActiveScreenZone(
        string DebugName,
        bool ForMouseCursorPurposes_CanBeClicked)
    {
        this.DebugName = DebugName;
        this.ForMouseCursorPurposes_CanBeClicked = ForMouseCursorPurposes_CanBeClicked;
    }
    
    public static ZenmevelRawGUIActiveScreenZone Create(
        string DebugName,
        bool ForMouseCursorPurposes_CanBeClicked)
    {
        ZenmevelRawGUIActiveScreenZone ToReturn = new ZenmevelRawGUIActiveScreenZone(
            DebugName,
            ForMouseCursorPurposes_CanBeClicked);

        return ToReturn;
    }
    #endregion

    #region enable and disable
    //basically just marks mouse listeners as enabled in the ListenerManager
    public void Enable()
    {
        // Enable clears a pending mark even when the zone is already enabled. This lets a zone
        // that is enabled again during a frame survive the next Sweep.
        NeedsMark = false;
        // The local flag skips the manager's list lookup when the state is not changing.
        if (IsEnabled)
            return;

        IsEnabled = true;
        ZenmevelRawGUIManager.Instance.EnableActiveScreenZone(this);
    }

    public void Disable()
    {
        if (!IsEnabled)
            return;

        IsEnabled = false;
        ZenmevelRawGUIManager.Instance.DisableActiveScreenZone(this);
    }
    #endregion

    #region Mark and Sweep
    /// <summary>
    /// Marking asks for the zone to be disabled at the next Sweep unless Enable is called first.
    /// </summary>
    public void Mark()
    {
        NeedsMark = true;
    }

    /// <summary>
    /// Returns true only when this call disabled the zone. NeedsMark stays set afterwards, so later
    /// sweeps keep returning true until Enable clears it.
    /// </summary>
    public bool Sweep()
    {
	    if (NeedsMark)
	    {
		    Disable();
		    return true;
	    }
	    else
		    return false;
    }
    #endregion

    public void ForgetHadEvent()
    {
        MouseCursorWasInThisZoneSinceLastForget = false;
    }

    /// <summary>
    /// Ignores disabled zones even though the lookup still holds them. An empty collection returns
    /// false.
    /// </summary>
    public static bool CollectionContainsPoint<T>(ZenmevelSparseLookup<T, ZenmevelRawGUIActiveScreenZone> Collection, ZenmevelPoint ScreenPoint)
    {
	    int count = Collection.GetPairCount();
        ZenmevelRawGUIActiveScreenZone Zone;
	    for (int i = 0; i < count; i++)
	    {
		    Zone = Collection.GetPairByIndex(i).Value;
		    if (!Zone.IsEnabled)
			    continue;

		    if (Zone.ScreenRectangle.ContainsPoint(ScreenPoint))
			    return true;
	    }

	    return false;
    }
}
