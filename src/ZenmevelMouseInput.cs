using UnityEngine;

//This is a simple class that just temporarily holds a mouse location. Unity keeps track of its own Input internally, but in SOME cases it can be lost
//and we want to explicitly keep track of it when we need it.
public class ZenmevelMouseInput {
    private ZenmevelMouseInput() { }
    public static readonly ZenmevelMouseInput Instance = new ZenmevelMouseInput();

    private Event OriginalEvent = null;
    public EventType OriginalEventType = EventType.Ignore;
    private Event extendedUseEvent = null;
    public Event ExtendedUseEvent { get {
            return Event.current;
        } }

    public ZenmevelPoint ScreenPoint = ZenmevelPoint.Create(0, 0);
    public ZenmevelPoint WorldPoint = ZenmevelPoint.Create(0, 0);
    public bool InsideGUIWindow = false;

    public bool IsUnhandledLeftMouseDownFirstEvent = false;
    public bool IsUnhandledLeftMouseDownOngoingEvent = false;

    public bool IsUnhandledRightMouseDownFirstEvent = false;
    public bool IsUnhandledRightMouseDownOngoingEvent = false;

    public bool IsMouseUpEvent = false;


    /// <summary>
    /// Needs UpdateMouseLocationFromGUI to have run at least once, because OriginalEvent starts as
    /// null. When the swap bind has any input source, buttons 0 and 1 trade places, and middle
    /// stays as it is.
    /// </summary>
    public ClickType GetOriginalEventClickType() {
        if (Game.Instance.ActiveKeyBinds[(int)KeyBind.SwapLeftAndRightMouseButtons] == InputSource.None) {
            switch (OriginalEvent.button) {
                case 0: return ClickType.Left;
                case 1: return ClickType.Right;
                case 2: return ClickType.Middle;
                default: return ClickType.Unrecognized;
            }
        } else {
            switch (OriginalEvent.button) {
                case 0: return ClickType.Right;
                case 1: return ClickType.Left;
                case 2: return ClickType.Middle;
                default: return ClickType.Unrecognized;
            }
        }
    }

    public void UpdateWorldPointFromScreenPoint() {
        WorldPoint = Game.Instance.PointFromCursor(ScreenPoint);
    }

    public void UpdateMouseLocationFromUpdate() {
        //update our own variable for savekeeping
        int X = Mathf.RoundToInt(Input.mousePosition.x);
        // Unity's Input.mousePosition counts Y up from the bottom, while ScreenPoint counts down
        // from the top, so Y is flipped against the game's height. With a height of 1080, a raw Y
        // of 1000 becomes 80.
        int Y = Game.Instance.ActualHeight - Mathf.RoundToInt(Input.mousePosition.y);
        // On the macOS players an exact (0,0) reading is taken as bogus and dropped, so the old
        // position is kept. A real click in the top-left pixel is lost on those platforms.
        switch (Application.platform) {
            case RuntimePlatform.OSXEditor:
            case RuntimePlatform.OSXPlayer:
            case RuntimePlatform.OSXWebPlayer:
            case RuntimePlatform.OSXDashboardPlayer:
                //definitely get rid of it if it's an arbitrary zero
                if (X == 0 && Y == 0)
                    return;
                break;
            default:
                break;
        }
        if (Y < 0) Y = ScreenPoint.Y; //this seems to happen if the user is in another window, like Chrome; in that case, hold the old position instead of leaving us off screen
        // WorldPoint and InsideGUIWindow are only touched when the cursor actually moves.
        // InsideGUIWindow is only ever set to true here, never cleared, so something else has to
        // reset it.
        if (ScreenPoint.X != X || ScreenPoint.Y != Y) {
            ScreenPoint.X = X;
            ScreenPoint.Y = Y;
            WorldPoint = Game.Instance.PointFromCursor(ScreenPoint);
            if (ZenmevelGUIManager.Instance.GetIsZenmevelPointWithinAShownWindow(ScreenPoint))
                InsideGUIWindow = true;
        }
    }

    public void UpdateMouseLocationFromGUI() {
        // The event is copied rather than referenced because Event.current is reused by Unity. GUI
        // code also changes its type to Used, and the copy keeps the type as it first arrived.
        OriginalEvent = new Event(Event.current);
        OriginalEventType = OriginalEvent.type;

        extendedUseEvent = new Event(Event.current);
        

        // The position is refreshed before the click flags are set, so code reading a click also
        // sees the cursor spot of that same event.
        UpdateMouseLocationFromUpdate();

        // The "First" flags and IsMouseUpEvent only last for one GUI event. The "Ongoing" flags
        // stay set until a matching MouseUp or ConsumeMouseDownEvent clears them.
        IsUnhandledLeftMouseDownFirstEvent = false;
        IsUnhandledRightMouseDownFirstEvent = false;
        IsMouseUpEvent = false;

        switch (OriginalEventType) {
            case EventType.MouseDown:
                // Raw button numbers are used here, so these flags ignore the swap-click key bind.
                // GetOriginalEventClickType is the one that applies it.
                if (OriginalEvent.button == 0) {
                    IsUnhandledLeftMouseDownFirstEvent = true;
                    IsUnhandledLeftMouseDownOngoingEvent = true;
                } else if (OriginalEvent.button == 1) {
                    IsUnhandledRightMouseDownFirstEvent = true;
                    IsUnhandledRightMouseDownOngoingEvent = true;
                }

                break;

            case EventType.MouseUp:
                // IsMouseUpEvent is set for any button, middle included. Only buttons 0 and 1 end
                // an ongoing press.
                IsMouseUpEvent = true;
                if (OriginalEvent.button == 0) {
                    IsUnhandledLeftMouseDownOngoingEvent = false;
                } else if (OriginalEvent.button == 1) {
                    IsUnhandledRightMouseDownOngoingEvent = false;
                }

                break;
        }
    }

    public override string ToString() {
        return "ScreenPoint: " + ScreenPoint + 
            "\nWorldPoint: " + WorldPoint;
    }

    /// <summary>
    /// GUI CODE ONLY! Use it to intercept a mouse press during an OnGUI case when you need to
    /// </summary>
    public void ConsumeMouseDownEvent() {
        if (Event.current.type == EventType.MouseDown) {
            Event.current.type = EventType.Used;
        }
        // The GUI manager's stored copy of the event type is also marked Used, so that checks made
        // against the initial type later in the frame also see the press as consumed.
        if (ZenmevelGUIManager.Instance.InitialEventType == EventType.MouseDown)
            ZenmevelGUIManager.Instance.InitialEventType = EventType.Used;
        
        InsideGUIWindow = true;
        
        IsUnhandledLeftMouseDownFirstEvent = false;
        IsUnhandledLeftMouseDownOngoingEvent = false;
        IsUnhandledRightMouseDownFirstEvent = false;
        IsUnhandledRightMouseDownOngoingEvent = false;
    }

    /// <summary>
    /// GUI CODE ONLY! Use it to intercept a mouse down event and get whether it's Left, Right, or Middle if you need to
    /// </summary>
    /// <returns></returns>
    public ClickType ForGUI_GetClickType() {
        if (Game.Instance.ActiveKeyBinds[(int)KeyBind.SwapLeftAndRightMouseButtons] == InputSource.None) {
            switch (Event.current.button) {
                case 0: return ClickType.Left;
                case 1: return ClickType.Right;
                case 2: return ClickType.Middle;
                default: return ClickType.Unrecognized;
            }
        } else {
            switch (Event.current.button) {
                case 0: return ClickType.Right;
                case 1: return ClickType.Left;
                case 2: return ClickType.Middle;
                default: return ClickType.Unrecognized;
            }
        }
    }
}
