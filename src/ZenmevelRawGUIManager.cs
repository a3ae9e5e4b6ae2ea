/// <summary>
/// Keeps the registry of enabled mouse screen zones and next-mouse-up listeners, and dispatches
/// mouse input to them in the order they were enabled. Zones and listeners add and remove
/// themselves through the enable and disable methods here, which ignore duplicates and absent
/// entries, so each object is listed at most once. LetZonesProcessMouseInput lets the first
/// containing zone whose handler returns true consume the event while still notifying every other
/// zone. It also records the last zone hit so the debug drawing can highlight it.
/// </summary>
public class ZenmevelRawGUIManager
{
    /// <summary>
    /// Single shared instance; the constructor is private.
    /// </summary>
    public static ZenmevelRawGUIManager Instance = new ZenmevelRawGUIManager();

    public bool DebugDisplayOn = false;

    private readonly System.Collections.Generic.List<ZenmevelRawGUIActiveScreenZone> EnabledActiveScreenZones = new System.Collections.Generic.List<ZenmevelRawGUIActiveScreenZone>();
    private readonly System.Collections.Generic.List<ZenmevelRawGUINextMouseUpListener> EnabledNextMouseUpListeners = new System.Collections.Generic.List<ZenmevelRawGUINextMouseUpListener>();

    public int DebugPhase = 1;


    private ZenmevelRawGUIManager()
    {
    }

    /// <summary>
    /// The Contains check keeps a zone listed once even if enabled twice; enable order is the order
    /// in which zones are tried for input and drawn.
    /// </summary>
    public void EnableActiveScreenZone(ZenmevelRawGUIActiveScreenZone Zone)
    {
        if (!EnabledActiveScreenZones.Contains(Zone))
            EnabledActiveScreenZones.Add(Zone);
    }

    /// <summary>
    /// Removing a zone that isn't listed does nothing.
    /// </summary>
    public void DisableActiveScreenZone(ZenmevelRawGUIActiveScreenZone Zone)
    {
        if (EnabledActiveScreenZones.Contains(Zone))
            EnabledActiveScreenZones.Remove(Zone);
    }

    /// <summary>
    /// Same duplicate rule as for zones; enable order decides which listener gets the first chance
    /// at a mouse up.
    /// </summary>
    public void EnableNextMouseUpListener(ZenmevelRawGUINextMouseUpListener Listener)
    {
        if (!EnabledNextMouseUpListeners.Contains(Listener))
            EnabledNextMouseUpListeners.Add(Listener);
    }

    public void DisableNextMouseUpListener(ZenmevelRawGUINextMouseUpListener Listener)
    {
        if (EnabledNextMouseUpListeners.Contains(Listener))
            EnabledNextMouseUpListeners.Remove(Listener);
    }

    /// <summary>
    /// Resets the chunk HUD and both maps for a new game; the zone and listener lists are left as
    /// they are.
    /// </summary>
    public void ReinitializeForNewGame()
    {
        ChunkNonGUIHUD.ReinitializeForNewGame();
        DungeonMap.Instance.ReinitializeForNewGame(true);
        RegionMap.Instance.ReinitializeForNewGame(true);
    }

    /// <summary>
    /// Listeners are asked in enable order; the first delegate that returns true consumes the mouse
    /// up and later ones are not called. Returns false if none consumes it or none is enabled.
    /// </summary>
    public bool LetNextMouseUpListenersProcessMouseUp(ZenmevelMouseInput MouseInput)
    {
        ZenmevelRawGUINextMouseUpListener Listener;
        for (int i = 0; i < EnabledNextMouseUpListeners.Count; i++)
        {
            Listener = EnabledNextMouseUpListeners[i];
            if (Listener.Delegate(MouseInput))
                return true; //get out now - this mouse up was consumed
        }
        return false;
    }
    
    /// <summary>
    /// Every enabled zone is visited on each call. After the first containing zone's handler
    /// returns true, later containing zones only get their lack-of-event handler, as zones outside
    /// the point do. E.g. with overlapping zones A then B, if A returns true, B's lack handler
    /// runs; if A returns false, B's own handler runs.
    /// </summary>
    public bool LetZonesProcessMouseInput(ZenmevelMouseInput MouseInput)
    {
	    ZenmevelPoint screenPoint = MouseInput.ScreenPoint;
	    bool flag = false;
        ZenmevelRawGUIActiveScreenZone Zone;
	    for (int i = 0; i < EnabledActiveScreenZones.Count; i++)
	    {
		    Zone = EnabledActiveScreenZones[i];
            if (Zone.ScreenRectangle.ContainsPoint(screenPoint))
            {
                lastTriggeredZone = Zone; //debug
                Zone.MouseCursorWasInThisZoneSinceLastForget = true;
                if (!flag //not already handled
                    && Zone.HandleMouseEventDelegate != null)
                {
                    // The clickable-cursor flag is set before the handler runs, whether or not the
                    // handler consumes the event.
                    if (Zone.ForMouseCursorPurposes_CanBeClicked)
				        Game.Instance.MouseCursorWasOverClickableElementSinceLastCheck = true;
				    flag = Zone.HandleMouseEventDelegate(MouseInput);
			    }
                else if (Zone.HandleLackOfMouseEventDelegate != null)
                    Zone.HandleLackOfMouseEventDelegate(MouseInput);
		    }
            else
            {
                if (Zone.HandleLackOfMouseEventDelegate != null)
				    Zone.HandleLackOfMouseEventDelegate(MouseInput);
            }
        }

	    return flag;
    }

    /// <summary>
    /// Read only by the debug drawing; holds the last zone that contained the point, not
    /// necessarily the one that consumed the event.
    /// </summary>
    private ZenmevelRawGUIActiveScreenZone lastTriggeredZone = null;
    /// <summary>
    /// Outlines each enabled zone with four half-unit lines in screen units on the debug text layer
    /// and labels it at its top-left corner, the last-hit zone in light red and the rest in light
    /// green.
    /// </summary>
    public void DrawAllEnabledScreenZones(UnityRenderer R)
    {
	    ZenmevelRawGUIActiveScreenZone Zone;
        UnityEngine.Color color;
	    for (int i = 0; i < EnabledActiveScreenZones.Count; i++)
	    {
            Zone = EnabledActiveScreenZones[i];
            if (Zone == lastTriggeredZone)
                color = ColorMath.LightRed;
            else
                color = ColorMath.LightGreen;

            R.DrawLineHorizontal(Zone.ScreenRectangle.Left, Zone.ScreenRectangle.Right, Zone.ScreenRectangle.Top, 0.5f, color, DrawIn.ScreenUnits, DrawLayer.DebugText);
            R.DrawLineHorizontal(Zone.ScreenRectangle.Left, Zone.ScreenRectangle.Right, Zone.ScreenRectangle.Bottom, 0.5f, color, DrawIn.ScreenUnits, DrawLayer.DebugText);
            R.DrawLineVertical(Zone.ScreenRectangle.Left, Zone.ScreenRectangle.Top, Zone.ScreenRectangle.Bottom, 0.5f, color, DrawIn.ScreenUnits, DrawLayer.DebugText);
            R.DrawLineVertical(Zone.ScreenRectangle.Right, Zone.ScreenRectangle.Top, Zone.ScreenRectangle.Bottom, 0.5f, color, DrawIn.ScreenUnits, DrawLayer.DebugText);
            R.DrawSpriteText(Zone.DebugName, Zone.ScreenRectangle.Left, Zone.ScreenRectangle.Top, 11f, color, BitmapFontType.SommetBlackOutline, DrawIn.ScreenUnits, DrawLayer.DebugText);
        }
    }

    /// <summary>
    /// Does nothing unless the given phase matches DebugPhase; when debug output is on, it logs the
    /// name and rectangle.
    /// </summary>
    public void AddDebugDisplayRectangle(ZenmevelRectangle Rectangle, string DebugName, UnityEngine.Color Color, int DebugPhase)
    {
        if (this.DebugPhase != DebugPhase) return;
	    if (Game.Instance.DebugOutputOn)
		    UnityEngine.Debug.Log("AddDebugDisplayRectangle:" + DebugName + ":" + Rectangle);

        ZenmevelRawGUIActiveScreenZone Zone = ZenmevelRawGUIActiveScreenZone.Create("Debug:" + DebugName, false);
        Zone.ScreenRectangle = Rectangle;
        Zone.DebugOverrideColor = Color;
    }

    /// <summary>
    /// Converts the Unity rectangle and forwards to the overload above.
    /// </summary>
    public void AddDebugDisplayRectangle(UnityEngine.Rect Rectangle, string DebugName, UnityEngine.Color Color, int DebugPhase)
    {
        this.AddDebugDisplayRectangle(ZenmevelRectangle.Create(Rectangle), DebugName, Color, DebugPhase);
    }
}
