/*
 * Builds, lays out, sizes, positions and draws a window of GUI controls, and routes mouse and
 * keyboard input to it. Subclasses create their controls in SubclassInit through the Add* methods,
 * and each of those goes through AddControl, which places the control using cursor fields for
 * stacked columns, rows, vertical groups within rows and unioned areas. bounds is the content
 * rectangle and windowBoxBounds is that rectangle padded by 6 pixels on every side.
 * Render(Vector3) picks the window's origin and calls WindowFunctionCall, which records that
 * origin for the later Render(UnityRenderer) pass. PreShow runs Init once on first show, while
 * ShouldBeDrawnNextGUIFrame drives NeedsPreShow and the fade-in that UpdateNonSim advances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class AbstractZenmevelWindow
{
    #region Private constants
    /// <summary>
    /// Sentinel for the within-row cursors meaning no row is open; EndRow and
    /// ClearAndResetWindowContent put both cursors back to it.
    /// </summary>
    private const int INVALID_COORDINATE_VALUE = -999;
    #endregion

    #region Public constants
    /// <summary>
    /// Gap added after each automatically placed control; button sets and grids are also widened by
    /// 13 times this value, which is 26 pixels.
    /// </summary>
    public const int LAYOUT_PADDING = 2;
    public const int WINDOW_OVERFLOW = 22;
    public const int WINDOW_TOP_PADDING = 6;
    /// <summary>
    /// The four padding constants turn bounds into windowBoxBounds: a 100x50 content rectangle at
    /// (10,20) gives a box at (4,14) sized 112x62.
    /// </summary>
    public const int WINDOW_LEFT_PADDING = 6;
    public const int WINDOW_BOTTOM_PADDING = 6;
    public const int WINDOW_RIGHT_PADDING = 6;
    public const int TOOLTIP_Y_PADDING = 30;
    #endregion

    #region Private instance properties
    /// <summary>
    /// Measured size of ToolbarText, set to 0x0 whenever the text is empty; SetFromControls and
    /// both render passes read it.
    /// </summary>
    private ZenmevelSize toolbarSize;
    #endregion

    #region Protected instance properties
    /// <summary>
    /// Controls in the order they were added; both render passes walk this order, and
    /// StaggerControlsFromBottomBottomRight walks it in reverse.
    /// </summary>
    protected List<AbstractZenmevelControl> controls = new List<AbstractZenmevelControl>();
    protected List<ZenmevelButton> freestandingButtons = new List<ZenmevelButton>();
    /// <summary>
    /// Mouse position stored by Render(Vector3) and passed to each control in both render passes.
    /// </summary>
    private Vector3 lastMousePositionFromTopLeft;
    private bool shouldRepositionAutomaticallyWithChangeInControlSize;
    /// <summary>
    /// Content rectangle; SetSize, SetBounds, SetFromControls, CenterWindow and FillScreen change
    /// it, and Render(Vector3) copies its x and y back from windowBoxBounds.
    /// </summary>
    private Rect bounds = new Rect(0f, 0f, 0f, 0f);
    #endregion

    #region Public instance properties
    /// <summary>
    /// Origin of the next vertically stacked control, or of the next row when BeginRow is called;
    /// it starts at (0,0).
    /// </summary>
    protected int nextRowOfControlsXMin = 0;
    protected int nextRowOfControlsYMin = 0;
    /// <summary>
    /// Position of the next control inside an open row or vertical group; it holds -999 whenever no
    /// row is open.
    /// </summary>
    protected int nextControlWithinRowXMin = INVALID_COORDINATE_VALUE;
    protected int nextControlWithinRowYMin = INVALID_COORDINATE_VALUE;
    #endregion

    #region Public instance properties
    /// <summary>
    /// Alpha from 0 to 1 used for the background and every control; UpdateNonSim raises it while
    /// the window is drawn and zeroes it otherwise.
    /// </summary>
    public float FadeInAmount = 0f;
    /// <summary>
    /// Cap on the width that SetFromControls computes; a value of 0 or less applies no cap.
    /// </summary>
    protected int MaxAutosizeWidth = 0;
    #endregion

    #region Private instance properties
    private string toolbarText = "";
    #endregion

    #region Public instance properties
    public DrawLayer DrawLayer = DrawLayer.GUI_MainWindowsUnsorted;
    /// <summary>
    /// Right and bottom edges of the furthest controls placed so far; AddControl and the render
    /// passes only grow them, while the unioned-area methods restore them.
    /// </summary>
    private float controlXMax = 0f;
    private float controlYMax = 0f;
    public bool CanBeAutoClosed = true;
    public bool IsPopupAndShouldPreventOtherInput = false;
    public bool IsPaletteStyleWindow = false;
    public bool SkipsRenderDuringGameOverAnimations = false;
    public bool IsTooltipStyleWindow = false;
    public bool IsWindowBackgroundDrawn = true;
    public int CenteringOffsetX = 0;
    public bool IsCenteredDarkness = false;
    public bool ContainsTextbox = false;
    public bool AllowsTitleScreenWindowOpeningButtons = false;
    public bool ShouldConsumeMouseClicksWithinThemBeforeGameDoes = true;
    public bool AllowsSettingsButton = false;
    public bool IsInterruptWindow = false;
    public bool AllowsDragging = true;
    public bool SuppressesGameHUD = false;
    public bool ShouldDrawUnderlyingBox = true;
    public bool AllowsKeyboardNavigation = false;
    public bool DoesNotImpactOtherWindows = false;
    public bool CanReceiveMouseInput = true;
    public bool ShowsEvenWhenHasInterruptWindow = false;
    /// <summary>
    /// Backing field for ShouldBeDrawnNextGUIFrame.
    /// </summary>
    private bool isVisible = false;
    /// <summary>
    /// Raised by ShouldBeDrawnNextGUIFrame when the window goes from hidden to shown, and cleared
    /// by PreShow or by hiding.
    /// </summary>
    public bool NeedsPreShow = false;
    public bool WasDrawnLastNonInterruptRepaint = false;
    /// <summary>
    /// Set by PreShow after its first Init, so later PreShow calls skip Init;
    /// ClearAndResetWindowContent calls Init directly without touching it.
    /// </summary>
    private bool hasInitialized = false;
    #endregion

    #region Protected instance properties
    public BitmapFontType ToolbarTextFont = BitmapFontType.SommetBlackOutline;
    public float ToolbarTextCharacterSize = 16f;
    /// <summary>
    /// When false, AddControl places every control at (0,0) and leaves all layout cursors
    /// untouched, so the subclass must position the controls itself.
    /// </summary>
    protected bool autoLayoutEnabled = true;
    private bool addingControlsToRow = false;
    private bool addingControlsToVerticalGroupWithinRow = false;
    private int widthOfCurrentColumn = 0;
    /// <summary>
    /// Y that EndLayoutColumnAndStartAnother returns to when it opens a new column; it stays 0
    /// until EndLayoutHorizontalSectionAndStartAnother records a new top.
    /// </summary>
    private int nextRowOfControlsYMinAfterNextEndLayoutColumnAndStartAnother = 0;
    private int heightOfCurrentRow = 0;
    private int widthOfCurrentVerticalGroupWithinRow = 0;
    /// <summary>
    /// Snapshot that BeginUnionedArea takes of the vertical layout state; every alternate content
    /// block restarts from it.
    /// </summary>
    private float topOfUnionedArea_ControlYMax = 0f;
    private int topOfUnionedArea_NextRowOfControlsYMin = 0;
    private int topOfUnionedArea_NextControlWithinRowYMin = INVALID_COORDINATE_VALUE;
    private int topOfUnionedArea_WidthOfCurrentColumn = 0;
    private int topOfUnionedArea_HeightOfCurrentRow = 0;
    private int topOfUnionedArea_NextRowOfControlsYMinAfterNextEndLayoutColumnAndStartAnother = 0;
    /// <summary>
    /// Running maxima over every alternate in a unioned area; only ClearAndResetWindowContent
    /// zeroes them, so they carry from one unioned area into the next within a single build.
    /// </summary>
    private float bottomOfUnionedArea_ControlXMax = 0f;
    private float bottomOfUnionedArea_ControlYMax = 0f;
    private int bottomOfUnionedArea_NextRowOfControlsXMin = 0;
    private int bottomOfUnionedArea_NextRowOfControlsYMin = 0;
    private int bottomOfUnionedArea_NextControlWithinRowXMin = INVALID_COORDINATE_VALUE;
    private int bottomOfUnionedArea_NextControlWithinRowYMin = INVALID_COORDINATE_VALUE;
    private int bottomOfUnionedArea_WidthOfCurrentColumn = 0;
    private int bottomOfUnionedArea_HeightOfCurrentRow = 0;
    private int bottomOfUnionedArea_NextRowOfControlsYMinAfterNextEndLayoutColumnAndStartAnother = 0;
    /// <summary>
    /// When true, AddControl logs the layout cursors before placing each control and then the
    /// bounds it gave that control.
    /// </summary>
    protected bool OutputBoundsComputationDebug = false;
    #endregion

    #region Private instance properties
    /// <summary>
    /// True from a mouse-down inside this window's hit area until the next mouse-up; while it is
    /// set, OnInput keeps consuming mouse-down events.
    /// </summary>
    private bool IsMouseDown = false;
    #endregion

    #region Public instance properties
    /// <summary>
    /// Padded outer box around bounds; a width of -1 marks it as not yet computed, Render(Vector3)
    /// then rebuilds it from bounds, and CenterWindow resets it to that value.
    /// </summary>
    public Rect windowBoxBounds = new Rect(-1f, -1f, -1f, -1f);
    #endregion

    #region Protected instance properties
    protected Sprite9PartMeshDefinition OverrideBackgroundStyle = null;
    #endregion

    #region Private instance properties
    /// <summary>
    /// Cached result of SubclassPreRender; it is refreshed only on the last OnGUI call before a
    /// repaint, and every other call reuses it.
    /// </summary>
    private bool shouldRender = true;
    /// <summary>
    /// Origin given to the last WindowFunctionCall; Render(UnityRenderer) draws the toolbar text
    /// and culls controls against it, so it depends on a GUI pass having already run.
    /// </summary>
    private int LastWindowLeftX = 0;
    private int LastWindowTopY = 0;
    private bool ShouldSetFocusOnNextRender = false;
    #endregion

    #region Public instance properties
    /// <summary>
    /// When null, HandleKeyboardNavigation reports a key as unhandled unless CustomHandleKeyboard
    /// took it first.
    /// </summary>
    public WindowKeyNavigationMap KeyboardNavigationMap = null;
    /// <summary>
    /// When set, AddControl turns off mouse input on every control added from then on; controls
    /// already added keep their setting.
    /// </summary>
    public bool AllNewlyAddedControlsDoNotTakeMouseInput = false;
    #endregion

    /// <summary>
    /// Every window registers itself with the GUI manager on construction, so
    /// ZenmevelGUIManager.Instance must already exist before any window is created.
    /// </summary>
    protected AbstractZenmevelWindow()
    {
        ZenmevelGUIManager.Instance.AllWindows.Add(this);
    }

    #region Abstract functions
    /// <summary>
    /// Creates the window's controls; Init calls it after setting the within-row cursors, so
    /// controls added here go through the automatic layout.
    /// </summary>
    protected abstract void SubclassInit();

    protected abstract void SubclassReinitializeForNewGame();
    #endregion

    #region Public properties
    public Rect Bounds
    {
        get { return this.bounds; }
    }

    public int ToolbarHeight
    {
        get { return this.toolbarSize.Height; }
    }

    public int ToolbarWidth
    {
        get { return this.toolbarSize.Width; }
    }
    #endregion

    /// <summary>
    /// The within-row cursors start at 2, but the row cursor stays at 0, so a first vertically
    /// stacked control lands at (0,0) while a first row begins at the row cursor once BeginRow is
    /// called.
    /// </summary>
    public void Init()
    {
        this.nextControlWithinRowXMin = LAYOUT_PADDING;
        this.nextControlWithinRowYMin = LAYOUT_PADDING;
        this.SubclassInit();
    }

    /// <summary>
    /// Init runs here after the layout fields are reset, so the controls SubclassInit adds are
    /// placed and measured as on a first show.
    /// </summary>
    public void ClearAndResetWindowContent()
    {
        this.controls.Clear();
        this.freestandingButtons.Clear();
        this.controlXMax = 0f;
        this.controlYMax = 0f;
        this.nextRowOfControlsXMin = 0;
        this.nextRowOfControlsYMin = 0;
        this.nextControlWithinRowXMin = INVALID_COORDINATE_VALUE;
        this.nextControlWithinRowYMin = INVALID_COORDINATE_VALUE;
        this.addingControlsToRow = false;
        this.addingControlsToVerticalGroupWithinRow = false;
        this.widthOfCurrentColumn = 0;
        this.topOfUnionedArea_ControlYMax = 0f;
        this.topOfUnionedArea_NextRowOfControlsYMin = 0;
        this.topOfUnionedArea_NextControlWithinRowYMin = INVALID_COORDINATE_VALUE;
        this.topOfUnionedArea_WidthOfCurrentColumn = 0;
        this.topOfUnionedArea_HeightOfCurrentRow = 0;
        this.topOfUnionedArea_NextRowOfControlsYMinAfterNextEndLayoutColumnAndStartAnother = 0;
        this.bottomOfUnionedArea_ControlXMax = 0f;
        this.bottomOfUnionedArea_ControlYMax = 0f;
        this.bottomOfUnionedArea_NextRowOfControlsXMin = 0;
        this.bottomOfUnionedArea_NextRowOfControlsYMin = 0;
        this.bottomOfUnionedArea_NextControlWithinRowXMin = INVALID_COORDINATE_VALUE;
        this.bottomOfUnionedArea_NextControlWithinRowYMin = INVALID_COORDINATE_VALUE;
        this.bottomOfUnionedArea_WidthOfCurrentColumn = 0;
        this.bottomOfUnionedArea_HeightOfCurrentRow = 0;
        this.bottomOfUnionedArea_NextRowOfControlsYMinAfterNextEndLayoutColumnAndStartAnother = 0;
        this.Init();
    }

    public bool HasInitialized
    {
        get { return this.hasInitialized; }
    }

    /// <summary>
    /// Init runs only on the first show; after it, the subclass hook runs before each control's
    /// OnPreShow, so controls see any state the subclass sets here.
    /// </summary>
    public void PreShow()
    {
        if (!this.hasInitialized)
        {
            this.Init();
            this.hasInitialized = true;
        }
        this.NeedsPreShow = false;
        this.SubclassPreShow();
        for (int i = 0; i < this.controls.Count; i++)
            this.controls[i].OnPreShow();
    }

    #region Virtual functions
    protected virtual void SubclassPreShow()
    { }

    /// <summary>
    /// Returning false makes Render(Vector3) skip the window until the next
    /// last-OnGUI-before-repaint call asks again.
    /// </summary>
    protected virtual bool SubclassPreRender()
    {
        return true;
    }

    protected virtual void SubclassCustomRender(UnityRenderer R)
    {}

    protected virtual void SubclassPostRender()
    { }

    public virtual void PerformPreGUILogic()
    {
    }

    public void ReinitializeForNewGame()
    {
        this.SubclassReinitializeForNewGame();
    }
    #endregion

    #region Position/size functions
    protected void SetBounds(Rect Rectangle)
    {
        this.bounds = Rectangle;
    }
    protected void SetSize(int Width, int Height)
    {
        this.bounds = new Rect(0, 0, Width, Height);
    }

    /// <summary>
    /// Compares against rounded bounds, so a request for (10, 20) while bounds sit at (10.4, 20)
    /// returns early and leaves both bounds and windowBoxBounds untouched; otherwise
    /// windowBoxBounds is rebuilt around the new position.
    /// </summary>
    protected void SetPosition(float NewX, float NewY)
    {
        if (NewX == Mathf.RoundToInt(bounds.x) && NewY == Mathf.RoundToInt(bounds.y)) return;
        this.bounds = new Rect(NewX, NewY, bounds.width, bounds.height);
        this.windowBoxBounds = new Rect(this.bounds.x - WINDOW_LEFT_PADDING, this.bounds.y - WINDOW_TOP_PADDING, this.bounds.width + WINDOW_LEFT_PADDING + WINDOW_RIGHT_PADDING, this.bounds.height + WINDOW_TOP_PADDING + WINDOW_BOTTOM_PADDING);
    }

    /// <summary>
    /// Shifts the requested position just far enough to pull an overhanging side back inside
    /// PermittedRectangle, but never further than the space left on the opposite side; when the
    /// window is too big to fit on an axis, that axis is left unshifted.
    /// </summary>
    protected void SetPositionSuchThatWillRemainFullyWithinRectangle(int NewX, int NewY, ZenmevelRectangle PermittedRectangle)
    {
        ZenmevelRectangle ResultingRectangle = ZenmevelRectangle.Create(NewX, NewY, (int)bounds.width, (int)bounds.height);

        int XKerning = 0;
        int YKerning = 0;
        int LeftAmountUnderLeftEdge;
        int BottomEdgeAmountUnderLeftEdge;
        int RightAmountOverRightEdge;
        int RightEdgeAmountOverRightEdge;
        int TopAmountOverTopEdge;
        int TopEdgeAmountOverTopEdge;
        int BottomAmountOverBottomEdge;
        int RightEdgeAmountOverBottomEdge;

        // The left and right cases exclude each other, so at most one horizontal correction
        // applies, with the left overhang checked first.
        if (ResultingRectangle.X < PermittedRectangle.X)
        {//it's to the left
            LeftAmountUnderLeftEdge = PermittedRectangle.X - ResultingRectangle.X;
            if (LeftAmountUnderLeftEdge > 0) //it's outside the rectangle
            {
                // Room remaining between the window's right edge and the permitted right edge; for
                // example, a permitted X of 0 and Right of 100 with a window at X -20 and Right 30
                // gives an overhang of 20 and a room of 70, so XKerning becomes 20 and the window
                // sits at X 0.
                BottomEdgeAmountUnderLeftEdge = PermittedRectangle.Right - ResultingRectangle.Right;
                if (BottomEdgeAmountUnderLeftEdge > 0) //it is not to the right of the rectangle
                {
                    // Taking the smaller value keeps the shift from pushing the right edge past
                    // the permitted right edge; a room of 0 or less means the window already
                    // reaches that edge, and no shift is made.
                    if (LeftAmountUnderLeftEdge < BottomEdgeAmountUnderLeftEdge)
                        XKerning = LeftAmountUnderLeftEdge;
                    else
                        XKerning = BottomEdgeAmountUnderLeftEdge;
                }
            }
        }
        else if (ResultingRectangle.Right > PermittedRectangle.Right)
        {//it's to the right
            RightAmountOverRightEdge = ResultingRectangle.Right - PermittedRectangle.Right;
            if (RightAmountOverRightEdge > 0) //it's outside the rectangle
            {
                // Room between the permitted left edge and the window's left edge; the window
                // moves left by the overhang or by this room, whichever is smaller.
                RightEdgeAmountOverRightEdge = ResultingRectangle.X - PermittedRectangle.X;
                if (RightEdgeAmountOverRightEdge > 0) //it is not to the left of the rectangle
                {
                    if (RightAmountOverRightEdge < RightEdgeAmountOverRightEdge)
                        XKerning = -RightAmountOverRightEdge;
                    else
                        XKerning = -RightEdgeAmountOverRightEdge;
                }
            }
        }

        // The vertical axis follows the same rule, with the top taking the place of the left edge
        // and the bottom the place of the right edge.
        if (ResultingRectangle.Y < PermittedRectangle.Y)
        {//it's to the top
            TopAmountOverTopEdge = PermittedRectangle.Y - ResultingRectangle.Y;
            if (TopAmountOverTopEdge > 0) //it's outside the rectangle
            {
                TopEdgeAmountOverTopEdge = PermittedRectangle.Bottom - ResultingRectangle.Bottom;
                if (TopEdgeAmountOverTopEdge > 0) //it is not to the bottom of the rectangle
                {
                    if (TopAmountOverTopEdge < TopEdgeAmountOverTopEdge)
                        YKerning = TopAmountOverTopEdge;
                    else
                        YKerning = TopEdgeAmountOverTopEdge;
                }
            }
        }
        else if (ResultingRectangle.Bottom > PermittedRectangle.Bottom)
        {//it's to the bottom
            BottomAmountOverBottomEdge = ResultingRectangle.Bottom - PermittedRectangle.Bottom;
            if (BottomAmountOverBottomEdge > 0) //it's outside the rectangle
            {
                RightEdgeAmountOverBottomEdge = ResultingRectangle.Y - PermittedRectangle.Y;
                if (RightEdgeAmountOverBottomEdge > 0) //it is not to the top of the rectangle
                {
                    if (BottomAmountOverBottomEdge < RightEdgeAmountOverBottomEdge)
                        YKerning = -BottomAmountOverBottomEdge;
                    else
                        YKerning = -RightEdgeAmountOverBottomEdge;
                }
            }
        }

        // Both corrections are applied in a single SetPosition call, so windowBoxBounds is rebuilt
        // just once.
        SetPosition(NewX + XKerning, NewY + YKerning);
    }

    /// <summary>
    /// The unchanged x is cast to int before SetPosition, so any fractional part of bounds.x is
    /// dropped when only Y changes.
    /// </summary>
    public void SetY(int NewY)
    {
        if (NewY == Mathf.RoundToInt(bounds.y)) return;
        this.SetPosition((int)bounds.x, NewY);
    }

    public void SetX(int NewX)
    {
        if (NewX == Mathf.RoundToInt(bounds.x)) return;
        this.SetPosition(NewX, (int)bounds.y);
    }

    /// <summary>
    /// Keeps the position and rebuilds windowBoxBounds from bounds, which also replaces a -1
    /// sentinel box with real values.
    /// </summary>
    public void SetWidth(int NewWidth)
    {
        if (NewWidth == Mathf.RoundToInt(bounds.width)) return;
        bounds.width = NewWidth;
        this.windowBoxBounds = new Rect(this.bounds.x - WINDOW_LEFT_PADDING, this.bounds.y - WINDOW_TOP_PADDING, this.bounds.width + WINDOW_LEFT_PADDING + WINDOW_RIGHT_PADDING, this.bounds.height + WINDOW_TOP_PADDING + WINDOW_BOTTOM_PADDING);
    }

    public void SetHeight(int NewHeight)
    {
        if (NewHeight == Mathf.RoundToInt(bounds.height)) return;
        bounds.height = NewHeight;
        this.windowBoxBounds = new Rect(this.bounds.x - WINDOW_LEFT_PADDING, this.bounds.y - WINDOW_TOP_PADDING, this.bounds.width + WINDOW_LEFT_PADDING + WINDOW_RIGHT_PADDING, this.bounds.height + WINDOW_TOP_PADDING + WINDOW_BOTTOM_PADDING);
    }

    protected void SetFromControls()
    {
        SetFromControls(0, 0);
    }

    protected void SetFromControls(int ExtraWidth, int ExtraHeight)
    {
        SetFromControls(ExtraWidth, ExtraHeight, false);
    }
    /// <summary>
    /// The size comes from the largest child right and bottom edges, starting from the toolbar
    /// size, plus the extras; a toolbar of 80x20 with controls reaching 120 and 60 gives a width of
    /// 120 and a height of 60 + 20 = 80.
    /// </summary>
    protected void SetFromControls(int ExtraWidth, int ExtraHeight, bool OmitInvisibleControls)
    {
        float maxX = this.toolbarSize.Width;
        float maxY = this.toolbarSize.Height;

        int c = 0;
        while (c < this.controls.Count)
        {
            AbstractZenmevelControl control = this.controls[c];
            // With OmitInvisibleControls set, hidden controls add nothing to the size; otherwise
            // every control counts whether or not it is visible.
            if (OmitInvisibleControls && !control.IsVisible)
            {
            }
            else
            {
                if (control.childBounds.xMax > maxX)
                    maxX = control.childBounds.xMax;
                if (control.childBounds.yMax > maxY)
                    maxY = control.childBounds.yMax;
            }
            c++;
        }
        maxX += ExtraWidth;
        maxY += ExtraHeight;

        bounds.width = maxX;
        // The toolbar height is added below the controls because control coordinates do not
        // include it, and the render passes offset the drawing window by that height.
        bounds.height = maxY + this.toolbarSize.Height;
        // For example, a computed width of 500 with MaxAutosizeWidth 400 yields 400, even if some
        // controls then extend past the right edge.
        if (MaxAutosizeWidth > 0 && MaxAutosizeWidth < bounds.width)
            bounds.width = MaxAutosizeWidth;

        
        // Only a box that was already computed gets resized here; its x and y stay where they are,
        // so a window grows to the right and downward.
        if (windowBoxBounds.width > 0)
        {
            windowBoxBounds.width = bounds.width + WINDOW_LEFT_PADDING + WINDOW_RIGHT_PADDING;
            windowBoxBounds.height = bounds.height + WINDOW_TOP_PADDING + WINDOW_BOTTOM_PADDING;
        }
    }

    protected void CenterWindow()
    {
        // Centers the padded box on the screen: for a 1920x1080 screen and 400x300 content, x =
        // 960 - 200 - 6 = 754 and y = 540 - 150 - 6 = 384.
        bounds = new Rect(Game.Instance.ActualWidth / 2 - bounds.width / 2f - WINDOW_LEFT_PADDING, Game.Instance.ActualHeight / 2 - bounds.height / 2f - WINDOW_TOP_PADDING, bounds.width, bounds.height);
        // Resetting the box to the sentinel makes the next Render(Vector3) rebuild it around the
        // new centered bounds.
        if (windowBoxBounds.width > 0)
            windowBoxBounds = new Rect(-1, -1, -1, -1);
    }

    protected void FillScreen()
    {
        // Leaves windowBoxBounds as it was, so a box that was already computed keeps its old
        // position and size.
        bounds = new Rect(0f, 0f, Game.Instance.ActualWidth, Game.Instance.ActualHeight);
    }

    public string ToolbarText
    {
        get { return toolbarText; }
        set
        {
            // Skipping the work when the text is unchanged avoids measuring it again on every
            // assignment.
            if (toolbarText != value)
            {
                toolbarText = value;
                // An empty toolbar takes up no space, so SetFromControls and the render passes add
                // no toolbar height.
                if (value == "")
                {
                    toolbarSize.Width = 0;
                    toolbarSize.Height = 0;
                }
                else
                    toolbarSize = Game.Instance.renderer.MeasureSpriteText(toolbarText, ToolbarTextFont, ToolbarTextCharacterSize);
            }
        }
    }
    #endregion

    #region Provided layout functions
    /// <summary>
    /// Moves the row cursor right by the widest item in the finished column and back up to the
    /// stored top, so the next control begins a new column beside it.
    /// </summary>
    protected void EndLayoutColumnAndStartAnother()
    {
        this.nextRowOfControlsXMin += this.widthOfCurrentColumn;
        this.widthOfCurrentColumn = 0;
        this.nextRowOfControlsYMin = this.nextRowOfControlsYMinAfterNextEndLayoutColumnAndStartAnother;
    }

    /// <summary>
    /// Stores the current bottom as the top for later columns, then returns X to 0; after two
    /// side-by-side columns ending at Y 80 and Y 120, the call leaves the cursor at (0, 120),
    /// because the row cursor holds the bottom of the column still open when the call is made.
    /// </summary>
    protected void EndLayoutHorizontalSectionAndStartAnother()
    {
        this.nextRowOfControlsYMinAfterNextEndLayoutColumnAndStartAnother = this.nextRowOfControlsYMin;
        this.EndLayoutColumnAndStartAnother();
        this.nextRowOfControlsXMin = 0;
    }

    /// <summary>
    /// The row starts at the current row cursor; until EndRow runs, AddControl places controls side
    /// by side and leaves the row cursor where it is.
    /// </summary>
    public void BeginRow()
    {
        this.addingControlsToRow = true;
        this.heightOfCurrentRow = 0;
        this.nextControlWithinRowXMin = this.nextRowOfControlsXMin;
        this.nextControlWithinRowYMin = this.nextRowOfControlsYMin;
    }

    /// <summary>
    /// Moves below the row and widens the column to the row's span; a row started at (0,10) with
    /// controls 50x20 and 30x40 ends with the cursor at Y 52 and a column width of at least 84.
    /// </summary>
    public void EndRow()
    {
        this.addingControlsToRow = false;
        this.nextRowOfControlsYMin += this.heightOfCurrentRow;
        this.heightOfCurrentRow = 0;
        // The row's span is measured from the within-row X cursor, which already includes the
        // trailing padding of the last control.
        if (this.widthOfCurrentColumn < (this.nextControlWithinRowXMin - this.nextRowOfControlsXMin))
            this.widthOfCurrentColumn = (this.nextControlWithinRowXMin - this.nextRowOfControlsXMin);
        this.nextControlWithinRowXMin = INVALID_COORDINATE_VALUE;
        this.nextControlWithinRowYMin = INVALID_COORDINATE_VALUE;
    }

    /// <summary>
    /// Only meaningful between BeginRow and EndRow; AddControl checks the group flag only when a
    /// row is open.
    /// </summary>
    protected void BeginVerticalGroupWithinRow()
    {
        this.addingControlsToVerticalGroupWithinRow = true;
        this.widthOfCurrentVerticalGroupWithinRow = 0;
    }

    /// <summary>
    /// Steps right past the group's widest control and returns Y to the row's top, so the next
    /// control sits beside the group.
    /// </summary>
    protected void EndVerticalGroupWithinRow()
    {
        this.addingControlsToVerticalGroupWithinRow = false;
        this.nextControlWithinRowXMin += this.widthOfCurrentVerticalGroupWithinRow;
        this.widthOfCurrentVerticalGroupWithinRow = 0;
        this.nextControlWithinRowYMin = this.nextRowOfControlsYMin;
    }

    /// <summary>
    /// These four methods nudge a cursor by a signed amount and do not touch the tracked column
    /// widths or row heights.
    /// </summary>
    protected void KerningAdjustNextControlWithinRowYMin(int AmountToAdjustBy)
    {
        this.nextControlWithinRowYMin += AmountToAdjustBy;
    }
    public void KerningAdjustNextControlWithinRowXMin(int AmountToAdjustBy)
    {
        this.nextControlWithinRowXMin += AmountToAdjustBy;
    }
    protected void KerningAdjustNextRowOfControlsXMin(int AmountToAdjustBy)
    {
        this.nextRowOfControlsXMin += AmountToAdjustBy;
    }
    protected void KerningAdjustNextRowOfControlsYMin(int AmountToAdjustBy)
    {
        this.nextRowOfControlsYMin += AmountToAdjustBy;
    }

    /// <summary>
    /// Records the vertical layout state so that several alternate blocks of content can be laid
    /// out over the same area, for example different pages that occupy the same space.
    /// </summary>
    protected void BeginUnionedArea()
    {
        this.topOfUnionedArea_ControlYMax = this.controlYMax;
        this.topOfUnionedArea_NextRowOfControlsYMin = this.nextRowOfControlsYMin;
        this.topOfUnionedArea_NextControlWithinRowYMin = this.nextControlWithinRowYMin;
        this.topOfUnionedArea_WidthOfCurrentColumn = this.widthOfCurrentColumn;
        this.topOfUnionedArea_HeightOfCurrentRow = this.heightOfCurrentRow;
        this.topOfUnionedArea_NextRowOfControlsYMinAfterNextEndLayoutColumnAndStartAnother = this.nextRowOfControlsYMinAfterNextEndLayoutColumnAndStartAnother;
    }

    /// <summary>
    /// The finished alternate is first folded into the maxima, then the cursors are returned to the
    /// recorded top; the X cursors and controlXMax restart at 0 rather than being restored.
    /// </summary>
    protected void StartNewAlternateContentForUnionedArea()
    {
        this.UpdateBottomOfUnionedArea();

        this.controlXMax = 0f;
        this.controlYMax = this.topOfUnionedArea_ControlYMax;
        this.nextRowOfControlsXMin = 0;
        this.nextRowOfControlsYMin = this.topOfUnionedArea_NextRowOfControlsYMin;
        this.nextControlWithinRowXMin = 0;
        this.nextControlWithinRowYMin = this.topOfUnionedArea_NextControlWithinRowYMin;
        this.widthOfCurrentColumn = this.topOfUnionedArea_WidthOfCurrentColumn;
        this.heightOfCurrentRow = this.topOfUnionedArea_HeightOfCurrentRow;
        this.nextRowOfControlsYMinAfterNextEndLayoutColumnAndStartAnother = this.topOfUnionedArea_NextRowOfControlsYMinAfterNextEndLayoutColumnAndStartAnother;
    }

    /// <summary>
    /// Takes each value separately as a maximum, so the resulting state can combine the tallest
    /// alternate's Y with the widest alternate's column width.
    /// </summary>
    private void UpdateBottomOfUnionedArea()
    {
        if (this.bottomOfUnionedArea_ControlXMax < this.controlXMax)
            this.bottomOfUnionedArea_ControlXMax = this.controlXMax;
        if (this.bottomOfUnionedArea_ControlYMax < this.controlYMax)
            this.bottomOfUnionedArea_ControlYMax = this.controlYMax;
        if (this.bottomOfUnionedArea_NextRowOfControlsXMin < this.nextRowOfControlsXMin)
            this.bottomOfUnionedArea_NextRowOfControlsXMin = this.nextRowOfControlsXMin;
        if (this.bottomOfUnionedArea_NextRowOfControlsYMin < this.nextRowOfControlsYMin)
            this.bottomOfUnionedArea_NextRowOfControlsYMin = this.nextRowOfControlsYMin;
        if (this.bottomOfUnionedArea_NextControlWithinRowXMin < this.nextControlWithinRowXMin)
            this.bottomOfUnionedArea_NextControlWithinRowXMin = this.nextControlWithinRowXMin;
        if (this.bottomOfUnionedArea_NextControlWithinRowYMin < this.nextControlWithinRowYMin)
            this.bottomOfUnionedArea_NextControlWithinRowYMin = this.nextControlWithinRowYMin;
        if (this.bottomOfUnionedArea_WidthOfCurrentColumn < this.widthOfCurrentColumn)
            this.bottomOfUnionedArea_WidthOfCurrentColumn = this.widthOfCurrentColumn;
        if (this.bottomOfUnionedArea_HeightOfCurrentRow < this.heightOfCurrentRow)
            this.bottomOfUnionedArea_HeightOfCurrentRow = this.heightOfCurrentRow;
        if (this.bottomOfUnionedArea_NextRowOfControlsYMinAfterNextEndLayoutColumnAndStartAnother < this.nextRowOfControlsYMinAfterNextEndLayoutColumnAndStartAnother)
            this.bottomOfUnionedArea_NextRowOfControlsYMinAfterNextEndLayoutColumnAndStartAnother = this.nextRowOfControlsYMinAfterNextEndLayoutColumnAndStartAnother;
    }
    /// <summary>
    /// Folds in the last alternate, then continues the layout from the maxima, so later controls
    /// land below the tallest alternate.
    /// </summary>
    protected void EndUnionedArea()
    {
        this.UpdateBottomOfUnionedArea();

        this.controlXMax = 0f;
        this.controlYMax = this.bottomOfUnionedArea_ControlYMax;
        this.nextRowOfControlsXMin = 0;
        this.nextRowOfControlsYMin = this.bottomOfUnionedArea_NextRowOfControlsYMin;
        this.nextControlWithinRowXMin = 0;
        this.nextControlWithinRowYMin = this.bottomOfUnionedArea_NextControlWithinRowYMin;
        this.widthOfCurrentColumn = this.bottomOfUnionedArea_WidthOfCurrentColumn;
        this.heightOfCurrentRow = this.bottomOfUnionedArea_HeightOfCurrentRow;
        this.nextRowOfControlsYMinAfterNextEndLayoutColumnAndStartAnother = this.bottomOfUnionedArea_NextRowOfControlsYMinAfterNextEndLayoutColumnAndStartAnother;
    }
    #endregion

    #region Protected control const functions
    /// <summary>
    /// Places a control using the current layout mode, records its extents and applies the
    /// window-wide mouse rules; every Add* method ends here.
    /// </summary>
    private void AddControl(AbstractZenmevelControl ControlToAdd, int Width, int Height)
    {
        // Flags the window once any textbox is added; the flag is never cleared here, not even by
        // ClearAndResetWindowContent.
        if (ControlToAdd is ZenmevelTextbox) this.ContainsTextbox = true;
        if (OutputBoundsComputationDebug)
        {
            Debug.Log("Start");
            Debug.Log(this.nextRowOfControlsXMin);
            Debug.Log(this.nextRowOfControlsYMin);
            Debug.Log(this.nextControlWithinRowXMin);
            Debug.Log(this.nextControlWithinRowYMin);
        }
        int X;
        int Y;
        if (autoLayoutEnabled)
        {
            if (!this.addingControlsToRow)//vertical layout
            {
                // Outside a row, controls stack downward: a 100x20 control at (0,0) moves the
                // cursor to Y 22 and widens the column to at least 102.
                X = this.nextRowOfControlsXMin;
                Y = this.nextRowOfControlsYMin;
                this.nextRowOfControlsYMin += Height + LAYOUT_PADDING;
                if (this.widthOfCurrentColumn < (Width + LAYOUT_PADDING))
                    this.widthOfCurrentColumn = (Width + LAYOUT_PADDING);
            }
            else
            {
                if (!this.addingControlsToVerticalGroupWithinRow)//horizontal layout
                {
                    // In a row, controls flow right; the row height is the largest offset from the
                    // row top plus height plus padding, so a control nudged down by a Y kerning
                    // adjustment still fits inside the row.
                    X = this.nextControlWithinRowXMin;
                    Y = this.nextControlWithinRowYMin;
                    this.nextControlWithinRowXMin += Width + LAYOUT_PADDING;
                    if (this.heightOfCurrentRow < ((Y - this.nextRowOfControlsYMin) + Height + LAYOUT_PADDING))
                        this.heightOfCurrentRow = ((Y - nextRowOfControlsYMin) + Height + LAYOUT_PADDING);
                }
                else
                {
                    // Within a vertical group, controls stack downward at the same X; the group
                    // width tracks its widest control plus padding, and the row height here has no
                    // trailing padding added.
                    X = this.nextControlWithinRowXMin;
                    Y = this.nextControlWithinRowYMin;
                    this.nextControlWithinRowYMin += Height + LAYOUT_PADDING;
                    if (this.widthOfCurrentVerticalGroupWithinRow < (Width + LAYOUT_PADDING))
                        this.widthOfCurrentVerticalGroupWithinRow = (Width + LAYOUT_PADDING);
                    if (this.heightOfCurrentRow < ((Y - this.nextRowOfControlsYMin) + Height))
                        this.heightOfCurrentRow = ((Y - nextRowOfControlsYMin) + Height);
                }
            }
        }
        else
        {
            // With automatic layout off, no cursor moves, so the subclass must set each control's
            // position after adding it.
            X = 0;
            Y = 0;
        }
        Rect childBounds = new Rect(X, Y, Width, Height);
        if (OutputBoundsComputationDebug) Debug.Log(childBounds);
        ControlToAdd.SetBounds(childBounds);

        // Reads childBounds back from the control after SetBounds, so any adjustment the control
        // makes to its own bounds is what the window tracks.
        if (ControlToAdd.childBounds.xMax > this.controlXMax)
            this.controlXMax = ControlToAdd.childBounds.xMax;
        if (ControlToAdd.childBounds.yMax > this.controlYMax)
            this.controlYMax = ControlToAdd.childBounds.yMax;
        if (AllNewlyAddedControlsDoNotTakeMouseInput)
            ControlToAdd.CanReceiveMouseInput = false;
        this.controls.Add(ControlToAdd);
        // A window that takes no mouse input also turns it off on each control added while that is
        // so; a control added earlier keeps its setting.
        if (!this.CanReceiveMouseInput)
            ControlToAdd.CanReceiveMouseInput = false;
        if (OutputBoundsComputationDebug) Debug.Log("Stop");
    }
    #endregion

    #region Public control creation functions
    public ZenmevelLabel AddLabel(int Width, int Height, string Text)
    {
        ZenmevelLabel lbl = new ZenmevelLabel();
        lbl.SetText(Text, BitmapFontType.SommetLight, 14f);
        this.AddControl(lbl, Width, Height);
        return lbl;
    }
    public ZenmevelLabel AddLabel(int Width, int Height, string Text, BitmapFontType FontType, float CharacterSize)
    {
        ZenmevelLabel lbl = new ZenmevelLabel();
        lbl.SetText(Text, FontType, CharacterSize);
        this.AddControl(lbl, Width, Height);
        return lbl;
    }
    public ZenmevelLabel AddLabel(int Width, int Height, string Text, BitmapFontType FontType, float CharacterSize, bool CenterVertically)
    {
        ZenmevelLabel lbl = new ZenmevelLabel();
        lbl.CenterVertically = CenterVertically;
        lbl.SetText(Text, FontType, CharacterSize);
        this.AddControl(lbl, Width, Height);
        return lbl;
    }
    /// <summary>
    /// Width is the measured text width plus 6 and the height is fixed at 26, whatever the font
    /// size.
    /// </summary>
    public ZenmevelLabel AddAutosizedOneLineLabel(string Text)
    {
        ZenmevelLabel lbl = new ZenmevelLabel();
        lbl.SetText(Text, BitmapFontType.SommetLight, 14f);
        ZenmevelSize Size = lbl.GetTextSize();
        this.AddControl(lbl, Size.Width + 6, 26);
        return lbl;
    }
    public ZenmevelLabel AddAutosizedOneLineLabel(string Text, BitmapFontType FontType, float CharacterSize)
    {
        ZenmevelLabel lbl = new ZenmevelLabel();
        lbl.SetText(Text, FontType, CharacterSize);
        ZenmevelSize Size = lbl.GetTextSize();
        this.AddControl(lbl, Size.Width + 6, 26);
        return lbl;
    }
    public ZenmevelLabel AddAutosizedMultiLineLabel(string Text, BitmapFontType FontType, float CharacterSize, int MaximumWidth)
    {
        // Text is passed by reference, so the label receives the word-wrapped string that was
        // measured, and its size is that measurement plus 6 on each axis.
        ZenmevelSize Size = ZenmevelGUIManager.Instance.MeasureAndWordWrapSpriteTextViaRenderer(ref Text, FontType, CharacterSize, MaximumWidth);
        ZenmevelLabel lbl = new ZenmevelLabel();
        lbl.SetText(Text, FontType, CharacterSize);
        this.AddControl(lbl, Size.Width + 6, Size.Height + 6);
        return lbl;
    }
    public ZenmevelDoubleBufferedLabel AddDoubleBufferedLabel(int Width, int Height)
    {
        ZenmevelDoubleBufferedLabel lbl = new ZenmevelDoubleBufferedLabel();
        lbl.SetFontType(BitmapFontType.SommetLight, 14f);
        this.AddControl(lbl, Width, Height);
        return lbl;
    }
    public ZenmevelDoubleBufferedLabel AddDoubleBufferedLabel(int Width, int Height, BitmapFontType FontType, float CharacterSize)
    {
        ZenmevelDoubleBufferedLabel lbl = new ZenmevelDoubleBufferedLabel();
        lbl.SetFontType(FontType, CharacterSize);
        this.AddControl(lbl, Width, Height);
        return lbl;
    }
    public ZenmevelDoubleBufferedLabel AddDoubleBufferedLabel(int Width, int Height, BitmapFontType FontType, float CharacterSize, bool CenterVertically)
    {
        ZenmevelDoubleBufferedLabel lbl = new ZenmevelDoubleBufferedLabel();
        lbl.CenterVertically = CenterVertically;
        lbl.SetFontType(FontType, CharacterSize);
        this.AddControl(lbl, Width, Height);
        return lbl;
    }
    public ZenmevelTextbox AddTextbox(int Width, int Height, string InitialText)
    {
        ZenmevelTextbox tb = new ZenmevelTextbox();
        tb.SetText(InitialText);
        this.AddControl(tb, Width, Height);
        return tb;
    }
    public ZenmevelButton AddButton(int Width, int Height, string Text, ZenmevelButtonClickDelegate ClickDelegate)
    {
        ZenmevelButton btn = new ZenmevelButton();
        btn.SetText(Text);
        btn.SetClickDelegate(ClickDelegate);
        this.AddControl(btn, Width, Height);
        return btn;
    }
    public ZenmevelCraftingButton AddCraftingButton(int Width, int Height, string Text, ZenmevelButtonClickDelegate ClickDelegate)
    {
        ZenmevelCraftingButton btn = new ZenmevelCraftingButton();
        btn.MainText = Text;
        btn.SetClickDelegate(ClickDelegate);
        this.AddControl(btn, Width, Height);
        return btn;
    }
    public ZenmevelToggle AddToggle(int Width, int Height, string LabelText, ZenmevelToggleChangedDelegate ChangedDelegate)
    {
        ZenmevelToggle toggle = new ZenmevelToggle();
        toggle.SetLabelText(LabelText);
        toggle.SetChangedDelegate(ChangedDelegate);
        this.AddControl(toggle, Width, Height);
        return toggle;
    }
    public ZenmevelToggle AddSimpleToggle(ZenmevelToggleChangedDelegate ChangedDelegate)
    {
        ZenmevelToggle toggle = new ZenmevelToggle();
        toggle.SetLabelText("");
        toggle.SetChangedDelegate(ChangedDelegate);
        this.AddControl(toggle, 20, 20);
        return toggle;
    }
    public ZenmevelSingleSelectDropdown<ItemType> AddSingleSelect<ItemType>(int Width, int Height, IEnumerable<ItemType> Items, ZenmevelSingleSelectSelectionChangedDelegate<ItemType> SelectionChangedDelegate, ZenmevelSingleSelectItemDelegate<ItemType> ItemDelegate)
    {
        ZenmevelSingleSelectDropdown<ItemType> dropdown = new ZenmevelSingleSelectDropdown<ItemType>();
        dropdown.SetItems(Items);
        dropdown.SetSelectionChangedDelegate(SelectionChangedDelegate);
        dropdown.SetItemDelegate(ItemDelegate);
        // Height sets both the collapsed control's height and the height of each listed item.
        dropdown.SetHeightPerItem(Height);
        this.AddControl(dropdown, Width, Height);
        return dropdown;
    }
    public ZenmevelHorizontalSlider<ItemType> AddHorizontalSlider<ItemType>(int Width, int Height, int ValueDisplayWidth, IEnumerable<ItemType> Items, ZenmevelHorizontalSliderSelectionChangedDelegate<ItemType> SelectionChangedDelegate, ZenmevelHorizontalSliderItemDelegate<ItemType> ItemToStringDelegate)
    {
        ZenmevelHorizontalSlider<ItemType> slider = new ZenmevelHorizontalSlider<ItemType>();
        slider.SetItems(Items);
        slider.SetValueDisplayWidth(ValueDisplayWidth);
        slider.SetSelectionChangedDelegate(SelectionChangedDelegate);
        slider.SetItemDelegate(ItemToStringDelegate);
        this.AddControl(slider, Width, Height);
        return slider;
    }
    public ZenmevelButtonTextlineSet AddButtonTextlineSet(int Width, int Height, IEnumerable<TextLine> Items, ZenmevelButtonSetItemClicked<TextLine> ItemClickedDelegate)
    {
        // The set is made 26 pixels wider than requested before layout, so the column or row grows
        // by that amount too.
        Width += LAYOUT_PADDING * 13;
        ZenmevelButtonTextlineSet buttons = new ZenmevelButtonTextlineSet();
        buttons.SetItems(Items);
        buttons.SetItemClickedDelegate(ItemClickedDelegate);
        this.AddControl(buttons, Width, Height);
        return buttons;
    }
    public ZenmevelButtonToggleSet<ItemType> AddButtonToggleSet<ItemType>(int Width, int Height, ZenmevelSize SizePerItem, IEnumerable<ItemType> Items, ZenmevelButtonSetItemClicked<ItemType> ItemClickedDelegate, ZenmevelButtonSetItemToGUIContentDelegate<ItemType> ItemToGUIContentDelegate)
    {
        Width += LAYOUT_PADDING * 13;
        ZenmevelButtonToggleSet<ItemType> buttons = new ZenmevelButtonToggleSet<ItemType>();
        buttons.SetItems(Items);
        buttons.SetItemClickedDelegate(ItemClickedDelegate);
        buttons.SetItemToGUIContentDelegate(ItemToGUIContentDelegate);
        buttons.SetSizePerItem(SizePerItem);
        this.AddControl(buttons, Width, Height);
        return buttons;
    }
    public ZenmevelGrid AddZenmevelGrid(int Width, int Height)
    {
        Width += LAYOUT_PADDING * 13;
        ZenmevelGrid grid = new ZenmevelGrid();
        this.AddControl(grid, Width, Height);
        return grid;
    }
    #endregion

    #region Automatic layout of controls for standalone controls
    /// <summary>
    /// Repositions the existing controls as a diagonal stack ending at the bottom-right corner
    /// (Bottom, Right), spreading them up and to the left; only childBounds x and y change, not
    /// their sizes.
    /// </summary>
    protected void StaggerControlsFromBottomBottomRight(int Bottom, int Right, int UpperMin, int XSpacer, int YSpacer, int ControlWidth, int ControlHeight, bool UseMainMenuOffsets, bool GroupControlPairsOnSameRow, bool IgnoreInvisibleControls)
    {
        // An empty control list returns here, which also keeps the divisions by controls.Count
        // below from dividing by zero.
        if (controls.Count == 0)
            return;


        // Keeps the stack at least 160 pixels from the top and 5 pixels away from the right and
        // bottom edges of the screen.
        if (UpperMin < 160)
            UpperMin = 160;
        if (Bottom > Game.Instance.ActualHeight - 5)
            Bottom = Game.Instance.ActualHeight - 5;
        if (Right > Game.Instance.ActualWidth - 5)
            Right = Game.Instance.ActualWidth - 5;


        //first, validate if there's actually room for these close buttons
        int top = Right - ControlWidth - (controls.Count * XSpacer);
        // top holds an x coordinate; if the leftmost control would start left of 10, XSpacer
        // shrinks: with Right 300, ControlWidth 200, 5 controls and XSpacer 30, top is -50, so
        // XSpacer becomes 90 / 5 = 18 and top becomes 10.
        if (top < 10)
        {
            XSpacer = (Right - ControlWidth - 10) / controls.Count;
            top = Right - ControlWidth - (controls.Count * XSpacer);
            if (top < 10)
                top = 10;
        }

        //next, determine what to do with the vertical separation; first, we need to know the height of the close buttons
        int totalHeight = 0;
        float maxHeight = 0;
        bool FirstInColumnInPair = true;
        // Sums the heights of the controls; in pair mode each pair adds the taller of its two, and
        // an unpaired control at the end adds nothing.
        for (int c = 0; c < controls.Count; c++)
        {
            AbstractZenmevelControl control = controls[c];
            if (IgnoreInvisibleControls && !control.IsVisible)
            {
            }
            else
            {
                if (GroupControlPairsOnSameRow)
                {
                    if (FirstInColumnInPair)
                    {
                        maxHeight = control.childBounds.height;
                        FirstInColumnInPair = false;
                    }
                    else
                    {
                        if (maxHeight < control.childBounds.height)
                            maxHeight = control.childBounds.height;
                        totalHeight += Mathf.RoundToInt(maxHeight);
                        FirstInColumnInPair = true;
                    }
                }
                else
                {
                    totalHeight += Mathf.RoundToInt(control.childBounds.height);
                }
            }
        }


        //second, figure out how much vertical space to give; give each menu option the minimum height, and then give the rest as padding if it can find space for it
        int heightPer = (Bottom - UpperMin - totalHeight) / controls.Count;
        // Divides the spare vertical room by the count of all controls, including any skipped as
        // invisible, and YSpacer may only shrink to fit it.
        if (heightPer < 1)
            heightPer = 1;
        if (heightPer < YSpacer)
            YSpacer = heightPer;
        // In pair mode only one gap per pair is counted, and integer division drops the odd one
        // out.
        int totalLength = totalHeight + (YSpacer * ((GroupControlPairsOnSameRow) ? (controls.Count / 2) : controls.Count));
        if (totalLength < Bottom - UpperMin)
        {
            // Centers the stack within the span from UpperMin to Bottom: with Bottom 700, UpperMin
            // 200, total height 200, 5 controls and YSpacer 20, totalLength is 300, so Bottom
            // moves up by (500 - 300) / 2 = 100 to 600.
            Bottom -= ((Bottom - UpperMin) - totalLength) / 2;
        }

        // top becomes the x of the rightmost control and left serves as a moving y cursor that
        // starts at the bottom.
        top = Right - ControlWidth;
        int left = Bottom;
        AbstractZenmevelControl lastControl = null;
        FirstInColumnInPair = true;
        // Walks from the last control to the first, so the last control is placed lowest and
        // rightmost, and each earlier one steps up by its height plus YSpacer and left by XSpacer.
        for (int c = controls.Count - 1; c >= 0; c--)
        {
            AbstractZenmevelControl control = controls[c];
            if (IgnoreInvisibleControls && !control.IsVisible)
            {
            }
            else
            {
                if (GroupControlPairsOnSameRow)
                {
                    // The first control met in each pair sets the row's y from its own height; the
                    // second is placed to its right on the same y, offset by 6 plus the width of
                    // the first.
                    if (FirstInColumnInPair)
                    {
                        left -= Mathf.RoundToInt(control.childBounds.height);
                        control.childBounds.x = top;
                        control.childBounds.y = left;
                        FirstInColumnInPair = false;
                    }
                    else
                    {
                        if (lastControl == null)
                            control.childBounds.x = top;
                        else
                            control.childBounds.x = top + WINDOW_LEFT_PADDING + lastControl.childBounds.width;
                        control.childBounds.y = left;
                        top -= XSpacer;
                        left -= YSpacer;
                        FirstInColumnInPair = true;
                    }
                }
                else
                {
                    left -= Mathf.RoundToInt(control.childBounds.height);
                    control.childBounds.x = top;
                    control.childBounds.y = left;
                    top -= XSpacer;
                    left -= YSpacer;
                }
                lastControl = control;
            }
        }
    }

    #endregion

    /// <summary>
    /// Non-GUI drawing pass: runs the subclass's custom drawing, registers the window for input in
    /// its DrawLayer, draws the background panel, toolbar text and controls with the fade alpha,
    /// and can resize the window when controls grow.
    /// </summary>
    public void Render(UnityRenderer R)
    {
        this.SubclassCustomRender(Game.Instance.renderer);

        // Registration happens before any drawing, so input routing for the layer includes this
        // window even when all of its controls are culled.
        DelayedRenderer.RegisterControlForInputInLayer(this.DrawLayer, this);
        Color FadeInColor = ColorMath.FromAlphaAndColor(Color.white, FadeInAmount);

        if (this.ShouldDrawUnderlyingBox)
        {
            Sprite9PartMeshDefinition BackgroundPanelSprite = Game.defPanel;
            if (this.IsCenteredDarkness)
                BackgroundPanelSprite = Game.defPanelDarkness;
            else if (this.OverrideBackgroundStyle != null)
                BackgroundPanelSprite = this.OverrideBackgroundStyle;
            // The darkness panel overshoots every screen edge by 5 pixels so no border shows;
            // other windows draw the panel over their rounded bounds.
            if (this.IsCenteredDarkness)
                R.Draw9PartSprite(BackgroundPanelSprite, -5, -5, Game.Instance.ActualWidth + 10, Game.Instance.ActualHeight + 10, true, DrawIn.ScreenUnits, FadeInColor, DrawLayer);
            else
                R.Draw9PartSprite(BackgroundPanelSprite, Mathf.RoundToInt(bounds.x), Mathf.RoundToInt(bounds.y), Mathf.RoundToInt(bounds.width), Mathf.RoundToInt(bounds.height), true, DrawIn.ScreenUnits, FadeInColor, DrawLayer);
        }

        // Toolbar and control placement use the origin from the last WindowFunctionCall, not the
        // current bounds, so both passes draw controls at the same place.
        Rect toolbarBounds = new Rect(this.LastWindowLeftX, this.LastWindowTopY, bounds.width, toolbarSize.Height + WINDOW_TOP_PADDING);

        if (this.IsCenteredDarkness)
        {
            toolbarBounds.x += (windowBoxBounds.width + CenteringOffsetX - bounds.width) / 2;
            toolbarBounds.y += (windowBoxBounds.height - bounds.height) / 2;
        }
        if (this.IsWindowBackgroundDrawn)
        {
            if (toolbarText != "")
                ZenmevelGUIManager.Instance.DrawSpriteTextViaRenderer(toolbarBounds, toolbarText, ToolbarTextFont, ToolbarTextCharacterSize, true, true, this.DrawLayer);
        }

        Rect UnshiftedInnerWindow, window;
        UnshiftedInnerWindow = new Rect(this.LastWindowLeftX, this.LastWindowTopY, bounds.width, bounds.height);
        window = new Rect(this.LastWindowLeftX + WINDOW_LEFT_PADDING, this.LastWindowTopY + WINDOW_TOP_PADDING + toolbarSize.Height, bounds.width, bounds.height);

        if (this.IsCenteredDarkness)
        {
            window.x = (windowBoxBounds.width + CenteringOffsetX - bounds.width) / 2;
            window.y = (windowBoxBounds.height - bounds.height) / 2;
        }

        bool needsRepositioning = true;
        float oldControlXMax = this.controlXMax;
        float oldControlYMax = this.controlYMax;
        AbstractZenmevelControl control;
        Vector2 StartPosition = (Vector2)this.lastMousePositionFromTopLeft;
        Vector2 EndPosition = StartPosition;
        float ControlDrawOffsetY = 0;
        Rect ChildRectangle = new Rect(0, 0, 0, 0);
        Rect inner = window;
        Rect ControlTarget = new Rect(0, 0, 0, 0);
        for (int c = 0; c < this.controls.Count; c++)
        {
            control = this.controls[c];
            ChildRectangle.x = this.LastWindowLeftX + control.childBounds.x;
            ChildRectangle.y = this.LastWindowTopY + control.childBounds.y - ControlDrawOffsetY;
            ChildRectangle.width = control.childBounds.width;
            ChildRectangle.height = control.childBounds.height;
            // Controls are skipped when hidden or when they lie wholly outside the unpadded window
            // rectangle at that origin.
            if (control.IsVisible && DoRectanglesIntersect(UnshiftedInnerWindow, ChildRectangle))
            {
                control.LastDrawnInWindow = this;
                control.RenderNonGUI(R, this.DrawLayer, FadeInColor, inner, Vector2.zero, (Vector3)EndPosition);
                // Only growth of more than one pixel is recorded, so sub-pixel jitter in a
                // control's size does not trigger a resize.
                if ((control.childBounds.xMax - this.controlXMax) > 1)
                {
                    needsRepositioning = true;
                    this.controlXMax = control.childBounds.xMax;
                }
                if ((control.childBounds.yMax - this.controlYMax) > 1)
                {
                    needsRepositioning = true;
                    this.controlYMax = control.childBounds.yMax;
                }
            }
        }
        // Resizes to fit the controls, then shifts by half the growth to keep the window centered:
        // if controlXMax grows from 200 to 240, bounds.x moves left by 20.
        if (needsRepositioning && this.ShouldRepositionAutomaticallyWithChangeInControlSize)
        {
            SetFromControls();
            bounds.x -= ((controlXMax - oldControlXMax) / 2);
            bounds.y -= ((controlYMax - oldControlYMax) / 2);
        }
    }

    /// <summary>
    /// Claims mouse-down events that land within 30 pixels of the padded box, so the game beneath
    /// does not also react to them; hidden windows do nothing.
    /// </summary>
    public void OnInput(Vector3 MousePositionFromTopLeft)
    {
        if (!this.ShouldBeDrawnNextGUIFrame)
            return;

        bool MouseIsDownForThisWindow = false;
        // The hit area is windowBoxBounds grown by 30 pixels on every side, so a 112x62 box at
        // (4,14) accepts clicks from (-26,-16) to (146,106).
        Rect effectiveWindowBounds = new Rect(windowBoxBounds.x - 30, windowBoxBounds.y - 30, windowBoxBounds.width + 60, windowBoxBounds.height + 60);
        if (ZenmevelMouseInput.Instance.ExtendedUseEvent.isMouse && ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.MouseDown && !this.IsMouseDown)
            MouseIsDownForThisWindow = effectiveWindowBounds.Contains(MousePositionFromTopLeft);
        // A window that takes no mouse input never starts a press, though a press that is already
        // held still consumes events.
        MouseIsDownForThisWindow = (!this.CanReceiveMouseInput) ? false : MouseIsDownForThisWindow;
        if (MouseIsDownForThisWindow || this.IsMouseDown)
            ZenmevelMouseInput.Instance.ConsumeMouseDownEvent();
        if (MouseIsDownForThisWindow)
        {
            IsMouseDown = true;
            // Returning here skips the mouse-up check, which is reached only on a later call.
            return;
        }
        if (ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.MouseUp)
            IsMouseDown = false;
    }
    /// <summary>
    /// Raises FadeInAmount by 3 times GameDeltaTime per call while the window was drawn in the last
    /// repaint, so it reaches 1 after the deltas add up to about 0.34; otherwise the fade restarts
    /// from 0.
    /// </summary>
    public void UpdateNonSim()
    {
        if (this.WasDrawnLastNonInterruptRepaint)
        {
            if (this.FadeInAmount < 1)
            {
                this.FadeInAmount += 3f * Game.Instance.GameDeltaTime;
                if (this.FadeInAmount > 1)
                    this.FadeInAmount = 1;
            }
        }
        else
            this.FadeInAmount = 0;

        // The subclass receives the visibility flag rather than the fade state.
        this.SubclassUpdateNonSim(this.ShouldBeDrawnNextGUIFrame);
    }
    #region virtual functions
    public virtual void SubclassUpdateNonSim(bool ThisWindowShouldActuallyBeDrawing)
    {
    }
    public virtual void HandleKeyDown(KeyCode KeyCode, EventModifiers EventModifiers)
    {
    }
    #endregion
    /// <summary>
    /// Setting it true shows the window on the next GUI frame; reading it returns that same flag.
    /// </summary>
    public bool ShouldBeDrawnNextGUIFrame
    {
        get { return this.isVisible; }
        set
        {
            // Showing a non-palette window first calls HideAllWindows; the assignment to isVisible
            // comes last, so this window ends up with the value it was given.
            if (value && !this.IsPaletteStyleWindow)
                ZenmevelGUIManager.Instance.HideAllWindows();
            // NeedsPreShow is raised only on a hidden-to-shown change, so setting true again while
            // shown does not request a second PreShow.
            if (!value)
                this.NeedsPreShow = false;
            else if (!this.isVisible)
                this.NeedsPreShow = true;
            this.isVisible = value;
        }
    }
    /// <summary>
    /// GUI drawing pass: it decides where the window's padded box sits, draws through
    /// WindowFunctionCall, and marks the window as drawn so that fade-in can continue.
    /// </summary>
    public void Render(Vector3 MousePositionFromTopLeft)
    {
        if (this.ShouldSetFocusOnNextRender)
        {
            this.ShouldSetFocusOnNextRender = false;
        }
        this.lastMousePositionFromTopLeft = MousePositionFromTopLeft;
        // The subclass is asked only on the last OnGUI call before the repaint; earlier calls in
        // the same frame reuse the previous answer.
        if (Game.IsLastOnGUICallBeforeActualRepaint)
            this.shouldRender = this.SubclassPreRender();
        if (!shouldRender)
            return;
        // A darkness window is recentered each pass and uses the whole screen as its box, so its
        // controls are drawn from a screen origin of (0,0).
        if (this.IsCenteredDarkness)
        {
            this.CenterWindow();
            this.windowBoxBounds = new Rect(0, 0, Game.Instance.ActualWidth, Game.Instance.ActualHeight);
            WindowFunctionCall((int)windowBoxBounds.xMin, (int)windowBoxBounds.yMin);
            this.WasDrawnLastNonInterruptRepaint = true;
        }
        else if (this.IsWindowBackgroundDrawn)
        {
            // A width below zero is the not-yet-computed sentinel, which is rebuilt from the
            // current bounds before drawing.
            if (windowBoxBounds.width < 0)
            {
                this.windowBoxBounds = new Rect(this.bounds.x - WINDOW_LEFT_PADDING, this.bounds.y - WINDOW_TOP_PADDING, this.bounds.width + WINDOW_LEFT_PADDING + WINDOW_RIGHT_PADDING, this.bounds.height + WINDOW_TOP_PADDING + WINDOW_BOTTOM_PADDING);
            }
            WindowFunctionCall((int)windowBoxBounds.xMin, (int)windowBoxBounds.yMin);
            this.WasDrawnLastNonInterruptRepaint = true;
            // Copies the box position back into bounds, so windowBoxBounds decides where the
            // window is and bounds follows it.
            this.bounds.x = windowBoxBounds.x + WINDOW_LEFT_PADDING;
            this.bounds.y = windowBoxBounds.y + WINDOW_TOP_PADDING;
        }
        else
            WindowFunctionCall((int)windowBoxBounds.xMin, (int)windowBoxBounds.yMin);
    }

    #region derived-class-only properties
    protected bool ShouldRepositionAutomaticallyWithChangeInControlSize
    {
        get { return shouldRepositionAutomaticallyWithChangeInControlSize; }
        set { this.shouldRepositionAutomaticallyWithChangeInControlSize = value; }
    }
    #endregion

    #region Render loop

    /// <summary>
    /// Draws each visible control with control.Render at the given origin, tints GUI.color for
    /// fading, and records the origin that Render(UnityRenderer) later uses.
    /// </summary>
    public void WindowFunctionCall(int WindowLeftX, int WindowTopY)
    {
        // Returns before any state is recorded, so when there is no main camera both the origin
        // and SubclassPostRender are skipped.
        if (MainCameraLogic.Instance == null) return;

        float ControlDrawOffsetY = 0;
        this.LastWindowLeftX = WindowLeftX;
        this.LastWindowTopY = WindowTopY;
        // The tint is set only while fading, and the finally block always restores white so later
        // GUI drawing is not left faded.
        if (FadeInAmount < 1)
            GUI.color = ColorMath.FromAlphaAndColor(Color.white, FadeInAmount);

        try
        {
            Rect toolbarBounds = new Rect(WindowLeftX, WindowTopY, bounds.width, this.toolbarSize.Height + WINDOW_TOP_PADDING);

            if (this.IsCenteredDarkness)
            {
                toolbarBounds.x += (windowBoxBounds.width + CenteringOffsetX - bounds.width) / 2;
                toolbarBounds.y += (windowBoxBounds.height - bounds.height) / 2;
            }
            Rect UnshiftedInnerWindow, window;
            UnshiftedInnerWindow = new Rect(WindowLeftX, WindowTopY, bounds.width, bounds.height);
            // Controls are drawn inside a rectangle offset by the padding and the toolbar height,
            // while culling uses the unshifted rectangle.
            window = new Rect(WindowLeftX + WINDOW_LEFT_PADDING, WindowTopY + WINDOW_TOP_PADDING + this.toolbarSize.Height, bounds.width, bounds.height);

            if (this.IsCenteredDarkness)
            {
                window.x = (windowBoxBounds.width + CenteringOffsetX - bounds.width) / 2;
                window.y = (windowBoxBounds.height - bounds.height) / 2;
            }

            bool needsRepositioning = true;
            float oldControlXMax = this.controlXMax;
            float oldControlYMax = this.controlYMax;
            AbstractZenmevelControl control;
            Vector2 StartPosition = (Vector2)this.lastMousePositionFromTopLeft;
            Vector2 EndPosition = StartPosition;
            Rect ChildRectangle = new Rect(0, 0, 0, 0);
            Rect inner = window;
            Rect ControlTarget = new Rect(0, 0, 0, 0);
            for (int c = 0; c < this.controls.Count; c++)
            {
                control = this.controls[c];
                ChildRectangle.x = WindowLeftX + control.childBounds.x;
                ChildRectangle.y = WindowTopY + control.childBounds.y - ControlDrawOffsetY;
                ChildRectangle.width = control.childBounds.width;
                ChildRectangle.height = control.childBounds.height;
                // Same cull test and growth tracking as in Render(UnityRenderer), so whichever
                // pass sees a control grow first updates controlXMax and controlYMax.
                if (control.IsVisible && DoRectanglesIntersect(UnshiftedInnerWindow, ChildRectangle))
                {
                    control.LastDrawnInWindow = this;
                    control.Render(inner, Vector2.zero, (Vector3)EndPosition);
                    if ((control.childBounds.xMax - this.controlXMax) > 1)
                    {
                        needsRepositioning = true;
                        this.controlXMax = control.childBounds.xMax;
                    }
                    if ((control.childBounds.yMax - this.controlYMax) > 1)
                    {
                        needsRepositioning = true;
                        this.controlYMax = control.childBounds.yMax;
                    }
                }
            }
            // Same half-growth shift as the other pass; a window that grows by 40 pixels in height
            // moves up by 20.
            if (needsRepositioning && this.ShouldRepositionAutomaticallyWithChangeInControlSize)
            {
                SetFromControls();
                bounds.x -= (controlXMax - oldControlXMax) / 2;
                bounds.y -= (controlYMax - oldControlYMax) / 2;
            }

            if (this.IsWindowBackgroundDrawn && !this.IsCenteredDarkness && this.AllowsDragging)
            {
            }
        }
        finally
        {
            GUI.color = Color.white;
        }

        // Runs after the finally block, so an exception thrown while drawing the controls skips
        // it.
        this.SubclassPostRender();
    }

    /// <summary>
    /// Edges that only touch count as intersecting: a rectangle ending at x 100 and one starting at
    /// x 100 are treated as overlapping.
    /// </summary>
    private static bool DoRectanglesIntersect(Rect Rectangle1, Rect Rectangle2)
    {
        if (Rectangle1.xMax < Rectangle2.xMin || Rectangle2.xMax < Rectangle1.xMin)
            return false;
        else if (Rectangle1.yMax < Rectangle2.yMin || Rectangle2.yMax < Rectangle1.yMin)
            return false;
        else
            return true;
    }
    #endregion

    #region Derived-class-only command functions
    /// <summary>
    /// Only sets a flag, and the next Render(Vector3) clears it.
    /// </summary>
    public void SetFocus()
    {
        this.ShouldSetFocusOnNextRender = true;
    }
    #endregion

    /// <summary>
    /// While any dropdown is expanded, tooltips anchor to that dropdown's window rather than to
    /// this window's bounds.
    /// </summary>
    public int GetTooltipAnchorX()
    {
        if (ZenmevelGUIManager.Instance.ExpandedDropdown != null)
        {
            return (int)ZenmevelGUIManager.Instance.ExpandedDropdownWindowBounds.xMin;
        }
        else
        {
            return (int)this.Bounds.xMin;
        }
    }

    public int GetTooltipAnchorY()
    {
        if (ZenmevelGUIManager.Instance.ExpandedDropdown != null)
        {
            return (int)ZenmevelGUIManager.Instance.ExpandedDropdownWindowBounds.yMin;
        }
        else
        {
            return (int)this.Bounds.yMin;
        }
    }

    /// <summary>
    /// The subclass hook gets each key first; once a navigation map exists, every key counts as
    /// handled, including keys with no case below.
    /// </summary>
    public bool HandleKeyboardNavigation(KeyBind Bind)
    {
        if (this.CustomHandleKeyboard(Bind))
            return true;
        if (this.KeyboardNavigationMap == null)
            return false;

        switch (Bind)
        {
            case KeyBind.Menu_CursorDown:
                this.KeyboardNavigationMap.MoveCursorInDirection(WindowKeyNavigationDirection.Down);
                break;
            case KeyBind.Menu_CursorUp:
                this.KeyboardNavigationMap.MoveCursorInDirection(WindowKeyNavigationDirection.Up);
                break;
            case KeyBind.Menu_CursorLeft:
                this.KeyboardNavigationMap.MoveCursorInDirection(WindowKeyNavigationDirection.Left);
                break;
            case KeyBind.Menu_CursorRight:
                this.KeyboardNavigationMap.MoveCursorInDirection(WindowKeyNavigationDirection.Right);
                break;
            // Confirming does not activate anything here; it only records the current control on
            // the GUI manager.
            case KeyBind.Menu_ConfirmOrAction2:
                ZenmevelGUIManager.Instance.ControlLastReceivingKeyboardConfirmPress = this.KeyboardNavigationMap.GetCurrentControl();
                break;
        }
        return true;
    }
    protected virtual bool CustomHandleKeyboard(KeyBind Bind)
    {
        return false;
    }
}
