/*
 * Keeps one shared manager for the immediate-mode GUI: it tracks every registered window and
 * floating control, decides which are drawn and which gets keys, and answers hit tests for game
 * input. Each OnGUI pass runs DrawGUI, which snapshots the input event, draws visible windows,
 * runs the queued click delegate and lays out the tooltip from lines that windows added during
 * that pass. Render, called with the renderer, then draws windows, the fading central message and
 * the tooltip from what DrawGUI stored. UpdateNonSim runs outside OnGUI to tick windows and count
 * down the central message. Tooltip text, the expanded dropdown, the active textbox and the click
 * delegate are shared state that windows write and the manager consumes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The GUI side of Zenmevel's OnGUI use.
/// 
/// This singleton owns the list of all windows, the floating controls, the tooltip placement, 
/// the expanded dropdown and active textbox, the local message log, queued click delegates and 
/// the central screen message.
/// 
/// The basic way of using this is to derive a window from AbstractZenmevelWindow. From within that class' Render() 
/// method, you should use the helper methods found in here.
/// </summary>
public class ZenmevelGUIManager
{
  /// <summary>
  /// Created once by the static initializer; the private constructor below keeps other code from
  /// making a second manager.
  /// </summary>
  public static ZenmevelGUIManager Instance = new ZenmevelGUIManager();
  private ZenmevelGUIManager()
  {
  }

  #region Controls
  public const int SCROLLBAR_INNER_PADDING = 6;
  public const int SCROLLBAR_INNER_WIDTH = 14;
  /// <summary>
  /// Evaluates to 14 + 6 * 2 = 26: the bar plus padding on both sides.
  /// </summary>
  public const int SCROLLBAR_FULL_WIDTH = 14 + (SCROLLBAR_INNER_PADDING * 2);
  public const int SCROLLBAR_HEIGHT = 20;

  /// <summary>
  /// Used as the screen margin for dropdown tooltip space and for the side margins of the central
  /// message bar.
  /// </summary>
  public const int NECESSARY_SPACE_BETWEEN_SCREEN_EDGE_AND_WINDOW = 10;
  public const int NECESSARY_SPACE_BETWEEN_WINDOWS = 15;
  #endregion

  /// <summary>
  /// Font and size used by the AddLineToNextTooltip overloads that take no font.
  /// </summary>
  private const BitmapFontType DefaultTooltipFont = BitmapFontType.SommetBlackOutline;
  private const float DefaultTooltipCharacterSize = 13f;

  /// <summary>
  /// Result of the last tooltip wrap in DrawGUI; its width and height become the tooltip box size.
  /// </summary>
  private ZenmevelSize tooltipSize;

  /// <summary>
  /// Zenmevel uses this as an approximation of time, in str8 repaint TIME not just game time.
  /// This is used for doing various flashes and especially scrolling text displays in a uniform manner...
  /// Like, they don't need to scroll at a different rate when they're game-paused, etc., generally
  /// </summary>
  public float DeltaTimeSinceLastRepaint = 0f; 

  /// <summary>
  /// This is the last window that was shown.
  /// </summary>
  public AbstractZenmevelWindow LastShownWindow = null;

  /// <summary>
  /// These controls don't care whether a window has said it's shown or not.
  /// They will draw every GUI frame regardless.
  /// 
  /// For floating controls, you are required to handle each window's bounds manually for inputs.. 
  /// you shouldn't usually put controls here, it's intended for like HUD pieces which it might be stupid or overkill to make a window for.
  /// 
  /// SOFTWARE WARNING: it's much more efficient to add and remove the floating controls as needed, entirely, 
  /// than it is to just set IsVisible = false on them.
  /// </summary>
  public List<AbstractZenmevelControl> FloatingControls = new List<AbstractZenmevelControl>();

  /// <summary>
  /// All windows known to the manager.
  /// </summary>
  public List<AbstractZenmevelWindow> AllWindows = new List<AbstractZenmevelWindow>();



  /// <summary>
  /// There are several times that we might have a different skin when this OnGUI is called, and we want this to return.
  /// </summary>
  private GUISkin lastSkinSet = null;
  /// <summary>
  /// This method TRIES to ensure that all OnGUI() calls start off with the proper skin!
  /// 
  /// THIS IS THE ONLY METHOD ANYWHERE THAT SHOULD USE GUI.skin= !
  /// </summary>
  /// <param name="Skin"></param>
  public void EnsureSkinIsSet( GUISkin Skin )
  {
    // Checking GUI.skin as well as the cached value catches the case where the skin was changed
    // elsewhere since the last call.
    if ( lastSkinSet != Skin || GUI.skin != Skin )
    {
      GUI.skin = Skin;
      lastSkinSet = Skin;
    }
  }

  #region Windows + Modals
  /// <summary>
  /// This method is the mechanism by which you can show a game window.
  /// You can get the window in question from the global list AllWindows.
  /// </summary>
  /// <param name="Window"></param>
  public void ShowWindow( AbstractZenmevelWindow Window )
  {
    // A null window is ignored, so callers can pass a lookup result unchecked.
    if ( Window == null) return;
    Window.ShouldBeDrawnNextGUIFrame = true;
  }
  /// <summary>
  /// Shows the last shown window if there is one, and otherwise the given window.
  /// </summary>
  public void ShowLastShownWindowOrThis( AbstractZenmevelWindow Window )
  {
    // When a last shown window exists, the Window argument is ignored entirely.
    if ( LastShownWindow != null )
      LastShownWindow.ShouldBeDrawnNextGUIFrame = true;
    else
      Window.ShouldBeDrawnNextGUIFrame = true;
  }
  /// <summary>
  /// One saved set, not a stack: each push replaces what the previous push stored.
  /// </summary>
  private readonly List<AbstractZenmevelWindow> lastPushedWindowSet = new List<AbstractZenmevelWindow>();
  /// <summary>
  /// This method will cache the current visible windows so that they can be re-show after a modal closes.
  /// 
  /// WARNING: This does not work nested, only singly!
  /// Also: make sure that something will call PopAndShowLastPushedWindowSet, if you show a modal with this...
  /// </summary>
  public void PushCurrentVisibleWindowSet()
  {
    // Clearing here is why a second push before a pop loses the first set of windows.
    lastPushedWindowSet.Clear();
    for ( int i = 0; i < this.AllWindows.Count; i++ )
    {
      AbstractZenmevelWindow window = AllWindows[i];
      if ( window.ShouldBeDrawnNextGUIFrame )
        lastPushedWindowSet.Add( window );
    }
  }
  /// <summary>
  /// This method will re-show those windows popped by the above pusher method.
  /// </summary>
  public void PopAndShowLastPushedWindowSet()
  {
    // Each saved window goes through ShowWindow, and the set is cleared afterwards, so a second
    // pop shows nothing.
    for ( int i = 0; i < lastPushedWindowSet.Count; i++ )
    {
      AbstractZenmevelWindow window = lastPushedWindowSet[i];
      ShowWindow( window );
    }
    lastPushedWindowSet.Clear();
  }
  public void HideAllWindows()
  {
    // Passing false leaves windows whose CanBeAutoClosed is false open.
    HideAllWindows( false );
  }
  public void HideAllWindows( bool ReallyForceCloseEverything )
  {
    for ( int i = 0; i < this.AllWindows.Count; i++ )
    {
      AbstractZenmevelWindow window = AllWindows[i];
      // A visible window closes if it allows auto-closing or the caller forces everything closed.
      if ( window.ShouldBeDrawnNextGUIFrame && ( window.CanBeAutoClosed || ReallyForceCloseEverything ) )
        window.ShouldBeDrawnNextGUIFrame = false;
    }
    // The dropdown and textbox are dropped too, so neither stays active after the windows holding
    // them are hidden.
    CloseExpandedDropdownAndActiveTextbox();
  }
  public void HideAnyVisibleInterruptWindows()
  {
    for ( int i = 0; i < this.AllWindows.Count; i++ )
    {
      AbstractZenmevelWindow window = AllWindows[i];
      if ( window.ShouldBeDrawnNextGUIFrame && window.IsInterruptWindow )
        window.ShouldBeDrawnNextGUIFrame = false;
    }
  }
  /// <summary>
  /// True as soon as any visible window is a popup that blocks other input.
  /// </summary>
  public bool GetIsPopupBlockingOtherInput()
  {
    for ( int i = 0; i < this.AllWindows.Count; i++ )
    {
      AbstractZenmevelWindow window = AllWindows[i];
      if ( window.ShouldBeDrawnNextGUIFrame && window.IsPopupAndShouldPreventOtherInput )
        return true;
    }
    return false;
  }

  /// <summary>
  /// This returns the window that should be taking keyboard input.
  /// Only visible windows that allow keyboard navigation are considered. An interrupt window wins over 
  /// a non-interrupt window; otherwise the first candidate found is returned.
  /// </summary>
  /// <returns></returns>
  public AbstractZenmevelWindow GetWindowThatIsTakingKeyboardInput()
  {
    // Selection rule: the first visible keyboard-navigable window is taken, and is replaced only
    // by the first interrupt window found while the current pick is not an interrupt. With A
    // (plain), B (interrupt), C (interrupt) in list order, B wins.
    AbstractZenmevelWindow toConsider = null;
    for ( int i = 0; i < this.AllWindows.Count; i++ )
    {
      AbstractZenmevelWindow window = AllWindows[i];
      if ( window.ShouldBeDrawnNextGUIFrame && window.AllowsKeyboardNavigation )
      {
        if ( toConsider == null || ( !toConsider.IsInterruptWindow && window.IsInterruptWindow ) )
          toConsider = window;
        else if ( toConsider != null && toConsider.IsInterruptWindow && !window.IsInterruptWindow )
          continue;
        else
          continue;
      }
    }
    return toConsider;
  }
  /// <summary>
  /// If the given control is currently getting keyboard inputs inside the current window, returns true.
  /// </summary>
  /// <returns></returns>
  public bool GetDoesThisControlHaveKeyboardFocus( AbstractZenmevelControl Control )
  {
    // WindowTakingKeyboardInput is refreshed at the start of DrawGUI, so before the first DrawGUI
    // this is always false.
    if ( WindowTakingKeyboardInput == null )
      return false;
    // The navigation map decides which single control in the window holds focus; a window without
    // one logs and reports no focus.
    WindowKeyNavigationMap map = WindowTakingKeyboardInput.KeyboardNavigationMap;
    if (map == null)
    {
      Debug.Log("Missing keyboard navigation map! " + WindowTakingKeyboardInput.GetType());
      return false;
    }
    return ( map.GetCurrentControl() == Control );
  }

  /// <summary>
  /// Hide floating controls.
  /// </summary>
  public void HideFloatingControls()
  {
    // Only the shared flag changes; DrawGUI and GetIsPointWithinAShownWindow both check it.
    this.shouldShowFloatingControls = false;
  }
  /// <summary>
  /// Lets the floating controls be shown again.
  /// 
  /// Does not change the visibility of individual controls.
  /// </summary>
  public void ShowFloatingControls()
  {
    this.shouldShowFloatingControls = true;
  }

  /// <summary>
  /// Tooltip-style windows never count; each flag set to true lets windows with that property count
  /// as open as well.
  /// </summary>
  public bool GetHasOpenWindow( bool IncludePaletteStyleWindows, bool IncludeWindowsThatAllowTitleScreenWindowOpeningButtons, 
    bool IncludeWindwosThatAllowSettingsButton )
  {
    for ( int i = 0; i < this.AllWindows.Count; i++ )
    {
      AbstractZenmevelWindow window = AllWindows[i];
      if ( window.ShouldBeDrawnNextGUIFrame && !window.IsTooltipStyleWindow && 
        (IncludePaletteStyleWindows || !window.IsPaletteStyleWindow) &&
        (IncludeWindowsThatAllowTitleScreenWindowOpeningButtons || !window.AllowsTitleScreenWindowOpeningButtons) &&
        (IncludeWindwosThatAllowSettingsButton || !window.AllowsSettingsButton)
        )
        return true;
    }
    return false;
  }
  public bool GetHasOpenInterruptWindow()
  {
    for ( int i = 0; i < this.AllWindows.Count; i++ )
    {
      AbstractZenmevelWindow window = AllWindows[i];
      if ( window.ShouldBeDrawnNextGUIFrame && window.IsInterruptWindow )
        return true;
    }
    return false;
  }
  public bool GetHasOpenDarknessWindow()
  {
    for ( int i = 0; i < this.AllWindows.Count; i++ )
    {
      AbstractZenmevelWindow window = AllWindows[i];
      if ( window.ShouldBeDrawnNextGUIFrame && window.IsCenteredDarkness )
        return true;
    }
    return false;
  }
  public bool GetHasOpenTextboxWindow()
  {
    for ( int i = 0; i < this.AllWindows.Count; i++ )
    {
      AbstractZenmevelWindow window = AllWindows[i];
      if ( window.ShouldBeDrawnNextGUIFrame && window.ContainsTextbox )
        return true;
    }
    return false;
  }
  public bool GetHasOpenGameHUDSuppressingWindow()
  {
    for ( int i = 0; i < this.AllWindows.Count; i++ )
    {
      AbstractZenmevelWindow window = AllWindows[i];
      if ( window.ShouldBeDrawnNextGUIFrame && window.SuppressesGameHUD )
        return true;
    }
    return false;
  }
  /// <summary>
  /// Momentarily closes and reopens all the windows that should be drawn. 
  /// This is used to handle window scaling issues.
  /// </summary>
  public void ReOpenOpenWindows()
  {
    // Each visible window is switched off and straight back on, so its visibility is the same
    // afterwards.
    for ( int i = 0; i < this.AllWindows.Count; i++ )
    {
      AbstractZenmevelWindow window = AllWindows[i];
      if ( window.ShouldBeDrawnNextGUIFrame )
      {
        window.ShouldBeDrawnNextGUIFrame = false;
        window.ShouldBeDrawnNextGUIFrame = true;
      }
    }
  }
  #endregion

  /// <summary>
  /// This method lets any scripts that are doing the game logic see if the passed mouse point is within an OnGUI window.
  /// Use it to know if you should pass through a given mouse click or similar.
  /// 
  /// This is intentionally a cheap check as early as possible to return true (so that you can pass through clicks and the like)... 
  /// it does not do heavy logic for windows that don't want to consume clicks!!
  /// </summary>
  /// <param name="Point"></param>
  /// <returns></returns>
  public bool GetIsPointWithinAShownWindow( Vector2 Point )
  {
    // With all GUI rendering off, no point is inside a window, so every click goes to the game.
    if ( !ShouldRenderAnyGUI )
      return false;

    for ( int i = 0; i < this.AllWindows.Count; i++ )
    {
      AbstractZenmevelWindow window = AllWindows[i];
      if ( !window.ShouldBeDrawnNextGUIFrame )
        continue;
      // Windows that do not consume clicks are skipped without a bounds test, keeping the check
      // cheap.
      if ( window.ShouldConsumeMouseClicksWithinThemBeforeGameDoes )
      {
        if ( window.Bounds.Contains( Point ) )
          return true;
      }
    }

    // The expanded dropdown counts wherever it is, even if it hangs outside its owning window.
    if ( ExpandedDropdown != null && ExpandedDropdownWindowBounds.Contains( Point ) )
      return true;

    // Floating controls are tested last, and only while they are allowed to show.
    if ( !shouldShowFloatingControls )
      return false;

    for ( int i = 0; i < FloatingControls.Count; i++ )
    {
      AbstractZenmevelControl control = FloatingControls[i];
      if ( !control.IsVisible )
        continue;
      // Hit testing uses the control's childBounds, and hidden controls are skipped.
      if ( control.childBounds.Contains( Point ) )
        return true;
    }
    return false;
  }
  /// <summary>
  /// Converions of GetIsPointWithinAShownWindow to deal with an ZenmevelPoint.
  /// </summary>
  /// <param name="ZenmevelPoint"></param>
  /// <returns></returns>
  public bool GetIsZenmevelPointWithinAShownWindow( ZenmevelPoint ZenmevelPoint )
  {
    // The integer point is widened to floats and tested with the same rules as a screen point.
    return GetIsPointWithinAShownWindow( new Vector2( ZenmevelPoint.X, ZenmevelPoint.Y ) );
  }

  /// <summary>
  /// The Expanded dropdown is drawn in a separate window because it is possible that it could 
  /// need to be drawn from any control anywhere.
  /// You don't need to know much about processing this, it's just used for setting the tooltip code.
  /// </summary>
  public AbstractZenmevelControl ExpandedDropdown = null;
  /// <summary>
  /// This is the bounds of the entire expanded dropdown window, INCLUDING everything.
  /// </summary>
  public Rect ExpandedDropdownWindowBounds;
  public void CloseExpandedDropdownAndActiveTextbox()
  {
    // The timestamp moves only when a dropdown was actually open; Instance is the same object as
    // this.
    if (ExpandedDropdown != null)
      Instance.LastDropdownExpandedChangedTime = DateTime.Now;
    this.ExpandedDropdown = null;
    this.ActiveTextbox = null;
  }


  #region Tooltips
  /// <summary>
  /// This is the time, in real-world time, that the expanded dropdown was last closed.
  /// </summary>
  public DateTime LastDropdownExpandedChangedTime = DateTime.Now;

  public AbstractZenmevelControl ActiveTextbox = null;
  /// <summary>
  /// Will be TRUE is an expanded dropdown was drawn.
  /// 
  /// This is used in determining whether tooltips can be drawn: we don't want to show any tooltips when there's a dropdown 
  /// covering part of the screen!
  /// </summary>
  public bool RenderedExpandedDropdownLastFrame = false;

  /// <summary>
  /// Next fields collect tooltip lines during one DrawGUI pass; they are copied to the Current
  /// fields when a tooltip exists and reset at the end of the pass.
  /// </summary>
  private string NextToolTipText = "";
  private BitmapFontType NextToolTipFont = DefaultTooltipFont;
  private float NextToolTipCharacterSize = DefaultTooltipCharacterSize;
  private Color NextToolTipColor = ColorMath.White;
  private TooltipAnchoringType NextTooltipAnchoringType = TooltipAnchoringType.None;
  private int NextToolTipAnchorX = 0;
  private int NextToolTipAnchorY = 0;
  private int NextToolTipMaximumWidth = 0;

  /// <summary>
  /// Current fields are what Render draws; CurrentWrappedToolTipText is the copy with line breaks
  /// inserted by the word wrapper.
  /// </summary>
  private string CurrentToolTipText = ""; 
  private string CurrentWrappedToolTipText = "";
  private BitmapFontType CurrentToolTipFont = DefaultTooltipFont;
  private float CurrentToolTipCharacterSize = DefaultTooltipCharacterSize;
  private Color CurrentToolTipColor = ColorMath.White;
  private TooltipAnchoringType CurrentTooltipAnchoringType = TooltipAnchoringType.None;
  private int CurrentToolTipAnchorX = 0;
  private int CurrentToolTipAnchorY = 0;
  private int CurrentToolTipMaximumWidth = 0;


  /// <summary>
  /// Starts at -1 in every field until the first tooltip is laid out.
  /// </summary>
  private Rect tooltipWindowBoxBounds = new Rect( -1, -1, -1, -1 );//this one still uses Unity Rects because that's what the window management system requires

  private bool shouldDrawTooltip = false;

  /// <summary>
  /// While this is true, the dropdown branch in DrawGUI never snaps the tooltip beside an open
  /// dropdown.
  /// </summary>
  private static bool DISABLE_DROPDOWN_TOOLTIP_SNAPPING = true;

  public void AddLineToNextTooltip(string Line, TooltipLinePriorityType PriorityType)
  {
    // The short overloads pass a maximum width of 500, and any positive maximum overrides the
    // computed width in DrawGUI, so these tooltips wrap at 500 pixels.
    AddLineToNextTooltip(Line, DefaultTooltipFont, DefaultTooltipCharacterSize, ColorMath.White, PriorityType, 0, 0, TooltipAnchoringType.None, 500 );
  }
  public void AddLineToNextTooltip(string Line, TooltipLinePriorityType PriorityType, int AnchorX, int AnchorY)
  {
    AddLineToNextTooltip(Line, DefaultTooltipFont, DefaultTooltipCharacterSize, ColorMath.White, PriorityType, AnchorX, AnchorY, TooltipAnchoringType.None, 500);
  }
  public void AddLineToNextTooltip(string Line, Color Color, TooltipLinePriorityType PriorityType)
  {
    AddLineToNextTooltip(Line, DefaultTooltipFont, DefaultTooltipCharacterSize, Color, PriorityType, 0, 0, TooltipAnchoringType.None, 500 );
  }
  public void AddLineToNextTooltip( string Line, BitmapFontType Font, float CharacterSize, TooltipLinePriorityType PriorityType )
  {
    AddLineToNextTooltip( Line, Font, CharacterSize, ColorMath.White, PriorityType, 0, 0, TooltipAnchoringType.None, 500 );
  }
  public void AddLineToNextTooltip(string Line, BitmapFontType Font, float CharacterSize, TooltipLinePriorityType PriorityType, TooltipAnchoringType AnchoringType)
  {
    AddLineToNextTooltip(Line, Font, CharacterSize, ColorMath.White, PriorityType, 0, 0, AnchoringType, 500);
  }
  public void AddLineToNextTooltip(string Line, BitmapFontType Font, float CharacterSize, TooltipLinePriorityType PriorityType, int AnchorX, int AnchorY, TooltipAnchoringType AnchoringType,
                                   int MaximumWidth)
  {
    AddLineToNextTooltip(Line, Font, CharacterSize, ColorMath.White, PriorityType, AnchorX, AnchorY, AnchoringType, MaximumWidth );
  }

  /// <summary>
  /// Merge rule: for normal lines the first line in a pass wins and later ones are dropped;
  /// DropdownItem lines always append with a newline. A normal "A" then a dropdown "B" gives
  /// "A\nB".
  /// </summary>
  private void AddLineToNextTooltip(string Line, BitmapFontType Font, float CharacterSize, Color Color, TooltipLinePriorityType PriorityType, int AnchorX, int AnchorY, 
                                    TooltipAnchoringType AnchoringType, int MaximumWidth )
  {
    // A non-dropdown line is refused once any text is already queued for this pass.
    if ( PriorityType != TooltipLinePriorityType.DropdownItem && NextToolTipText != null && NextToolTipText != "" )
      return;
    // While a dropdown was drawn last pass, only dropdown item lines are accepted, so tooltips
    // from controls under it are suppressed.
    if ( PriorityType != TooltipLinePriorityType.DropdownItem && RenderedExpandedDropdownLastFrame )
      return;

    // An empty line is ignored and leaves the earlier styling untouched.
    if (Line == "")
      return;
    // Styling is not per line: the last accepted line's font, colour, anchor and width apply to
    // the whole tooltip.
    NextToolTipFont = Font;
    NextToolTipCharacterSize = CharacterSize;
    NextToolTipColor = Color;
    NextTooltipAnchoringType = AnchoringType;
    NextToolTipAnchorX = AnchorX;
    NextToolTipAnchorY = AnchorY;
    NextToolTipMaximumWidth = MaximumWidth;
    if ( NextToolTipText == null || NextToolTipText.Length == 0 )
    {
      NextToolTipText = Line;
    }
    else
    {
      NextToolTipText = NextToolTipText + "\n" + Line;
    }
  }
  /// <summary>
  /// Only space, newline and tab count as blank; an empty string returns false, and characters such
  /// as a carriage return count as content.
  /// </summary>
  private bool ContainsNonWhitespace(string text)
  {
    for (int i = 0; i < text.Length; i++)
      switch (text[i])
      {
        case ' ':
        case '\n':
        case '\t': break;
        default:
          return true;
      }
    return false;
  }
  #endregion Tooltips


  #region Spritetext rendering
  public void DrawSpriteTextViaRenderer( Rect Bounds, string Text, BitmapFontType FontType, float CharacterSize, bool CenterHorizontally, 
    bool CenterVertically, DrawLayer Layer )
  {
    DrawSpriteTextViaRenderer( Bounds, Text, FontType, CharacterSize, CenterHorizontally, CenterVertically, ColorMath.MenuTextColor, Layer );
  }
  public void DrawSpriteTextViaRenderer( Rect Bounds, string Text, BitmapFontType FontType, float CharacterSize, 
    bool CenterHorizontally, bool CenterVertically, Color Inner, DrawLayer Layer )
  {
    // Text is wrapped in place to the bounds width and measured, and that size drives the
    // centering below.
    ZenmevelSize size =  Game.Instance.renderer.MeasureAndWordWrapSpriteText( ref Text, Mathf.RoundToInt( Bounds.width ), FontType, CharacterSize );

    int x;
    // Centering example: Bounds x 100, width 200, text width 120 gives x = 100 + 80 / 2 = 140.
    if ( CenterHorizontally )
      x = (int)Mathf.Round( Bounds.x + (Bounds.width - size.Width)/2f);
    else
      x = (int)Mathf.Round( Bounds.x );
    int y;
    if ( CenterVertically )
      y = (int)Mathf.Round( Bounds.y + (Bounds.height - size.Height)/2f);
    else
      y = (int)Mathf.Round( Bounds.y );

    Game.Instance.renderer.DrawSpriteText( Text, x, y, Mathf.RoundToInt(Bounds.width), Mathf.RoundToInt(Bounds.height), CharacterSize, Inner, FontType, 
                                           SpriteText.Alignment_Type.Left, DrawIn.ScreenUnits, Layer );
  }
  public void DrawSpriteTextNowrapViaRenderer( Rect Bounds, string Text, BitmapFontType FontType, float CharacterSize, 
    bool CenterHorizontally, bool CenterVertically, DrawLayer Layer )
  {
    DrawSpriteTextNowrapViaRenderer( Bounds, Text, FontType, CharacterSize, CenterHorizontally, CenterVertically, ColorMath.MenuTextColor, Layer );
  }
  public void DrawSpriteTextNowrapViaRenderer( Rect Bounds, string Text, BitmapFontType FontType, float CharacterSize, 
    bool CenterHorizontally, bool CenterVertically, Color Inner, DrawLayer Layer )
  {
    // No wrapping happens here, so text wider than the bounds gets a negative offset: width 300
    // centred in x 100, width 200 starts at 50.
    ZenmevelSize size = Game.Instance.renderer.MeasureSpriteText( Text, FontType, CharacterSize );

    int x;
    if ( CenterHorizontally )
      x = (int)Mathf.Round( Bounds.x + ( Bounds.width - size.Width ) / 2f);
    else
      x = (int)Mathf.Round( Bounds.x );
    int y;
    if ( CenterVertically )
      y = (int)Mathf.Round( Bounds.y + ( Bounds.height - size.Height ) / 2f);
    else
      y = (int)Mathf.Round( Bounds.y );

    Game.Instance.renderer.DrawSpriteText( Text, x, y, Mathf.RoundToInt( Bounds.width ), Mathf.RoundToInt( Bounds.height ), CharacterSize, Inner, FontType, 
                                           SpriteText.Alignment_Type.Left, DrawIn.ScreenUnits, Layer );
  }
  public ZenmevelSize MeasureSpriteTextViaRenderer( string Text, BitmapFontType FontType, float CharacterSize )
  {
    return Game.Instance.renderer.MeasureSpriteText( Text, FontType, CharacterSize );
  }
  /// <summary>
  /// Passes MaxWidth before the font, matching the renderer's parameter order.
  /// </summary>
  public ZenmevelSize MeasureAndWordWrapSpriteTextViaRenderer( ref string Text, BitmapFontType FontType, float CharacterSize, int MaxWidth )
  {
    return Game.Instance.renderer.MeasureAndWordWrapSpriteText( ref Text, MaxWidth, FontType, CharacterSize );
  }
  #endregion

  #region Rendering
  /// <summary>
  /// When false, DrawGUI returns at once and hit tests report no window.
  /// </summary>
  public bool ShouldRenderAnyGUI = true;
  private bool shouldShowFloatingControls = true;

  /// <summary>
  /// Floating controls are always drawn with a zero scroll offset.
  /// </summary>
  private readonly Vector2 FloatingControlsScrollArea = new Vector2( 0f, 0f );
  public EventType InitialEventType = EventType.Ignore;
  public KeyCode InitialKeyCode = KeyCode.None;
  public char InitialCharacter = NoCharacterReceived;
  /// <summary>
  /// Marks an event with no typed character.
  /// </summary>
  public const char NoCharacterReceived = '\0';

  /// <summary>
  /// The window taking keyboard input, refreshed at the start of each DrawGUI call.
  /// </summary>
  public AbstractZenmevelWindow WindowTakingKeyboardInput = null;

  public AbstractZenmevelControl ControlLastReceivingKeyboardConfirmPress = null;

  /// <summary>
  /// OnGUI is run ~2/frame, the second of which is the repaint. Draw math will only work on the repaint GUI call: 
  /// so, if you want to set a variable in one window and use it in ANOTHER, you'll need to set it on the repaint 
  /// event, and then query it during the post-repaint event via a method that runs first, mopping it up...
  /// </summary>
  public void DrawGUI()
  {
    // Nothing below runs when GUI is off, including the tooltip reset and the queued click
    // delegate.
    if (!ShouldRenderAnyGUI)
      return;
    
    //initialize stuff
    InitialEventType = ZenmevelMouseInput.Instance.ExtendedUseEvent.type;
    // The event type, key and character are read before any window runs, so every window in this
    // pass can read the same values.
    InitialKeyCode = ZenmevelMouseInput.Instance.ExtendedUseEvent.keyCode;
    InitialCharacter = ZenmevelMouseInput.Instance.ExtendedUseEvent.character;
    this.WindowTakingKeyboardInput = this.GetWindowThatIsTakingKeyboardInput();

    // Reset on every pass and set again near the end only if tooltip text was queued.
    shouldDrawTooltip = false;
    Vector3 mousePoint = ZenmevelMouseInput.Instance.ExtendedUseEvent.mousePosition;
    bool hasOpenInterruptWindow = GetHasOpenInterruptWindow();



    // Floating controls are skipped while a darkness or interrupt window is open; otherwise each
    // visible one gets input, then renders inside full-screen bounds.
    if ( shouldShowFloatingControls && !GetHasOpenDarknessWindow() && !hasOpenInterruptWindow )
    {
      Rect windowBounds = new Rect( 0f,0f, Game.Instance.ActualWidth, Game.Instance.ActualHeight );
      for ( int i = 0; i < this.FloatingControls.Count; i++ )
      {
        AbstractZenmevelControl control = FloatingControls[i];
        if ( !control.IsVisible )
          continue;
        control.OnInput( mousePoint );
        control.Render( windowBounds, FloatingControlsScrollArea, mousePoint );
      }
    }

    // The shared pre-GUI work runs only on the last OnGUI call before the repaint, once per frame
    // rather than on every event.
    if ( Game.IsLastOnGUICallBeforeActualRepaint )
    {
      //pre-GUI logic that maybe happens to be running in many controls at once for performance concerns
      ServerMainDisplay.Instance.PerformPreGUILogic();
      LoadingWindow.Instance.PerformPreGUILogic();
      MessagesWindow.Instance.PerformPreGUILogic();
      ItemDescriptionWindow.Instance.PerformPreGUILogic();
      ItemNameOnlyWindow.Instance.PerformPreGUILogic();
      DungeonDescriptionWindow.Instance.PerformPreGUILogic();
      DungeonNodeDescriptionWindow.Instance.PerformPreGUILogic();
      ChangeDifficultyInterface.Instance.PerformPreGUILogic();
      RegionDetailWindow.Instance.PerformPreGUILogic();
      MissionDetailWindow.Instance.PerformPreGUILogic();
      RenameSettlementWindow.Instance.PerformPreGUILogic();
      RenameNPCWindow.Instance.PerformPreGUILogic();
      SettlementStockpileWindow.Instance.PerformPreGUILogic();
      CraftingCategoryMenu.Instance.PerformPreGUILogic();
      CraftingEquipKnownMenu.Instance.PerformPreGUILogic();
      CraftingCraftNewMenu.Instance.PerformPreGUILogic();
      CraftingItemDescriptionWindow.Instance.PerformPreGUILogic();
      ViewUnlocksMenu.Instance.PerformPreGUILogic();
      GuardianPowerInterface.Instance.PerformPreGUILogic();
      ViewCityStructuresWindow.Instance.PerformPreGUILogic();
      ViewCityNPCsWindow.Instance.PerformPreGUILogic();
      ViewContinentEventsWindow.Instance.PerformPreGUILogic();
      MainMenu.Instance.PerformPreGUILogic();
    }

    // The debug tile text goes in as a normal-priority line, so it is dropped if another normal
    // line was queued earlier in this pass.
    if ( Game.Instance.DebugOutputOn && Game.Instance.DebugTileWithMouseCursorOverIt != null )
      Instance.AddLineToNextTooltip( Game.Instance.DebugTileWithMouseCursorOverIt.GetDebugInfo(), TooltipLinePriorityType.Normal );

    //iterate on all windows
    for (int i = 0; i < this.AllWindows.Count; i++)
    {
      AbstractZenmevelWindow window = AllWindows[i];
      // On the frame's first call the flag resets, except while an interrupt window is open, so it
      // keeps whatever state it had before the interrupt appeared.
      if ( Game.IsFirstOnGUICallOfGUIFrame )
      {
        if ( !hasOpenInterruptWindow ) //so, if there's an open interrupt window, we don't actually want to set this
          window.WasDrawnLastNonInterruptRepaint = false;
      }
      // While an interrupt window is open, only interrupt windows and windows flagged to show
      // anyway are drawn.
      if ( window.ShouldBeDrawnNextGUIFrame && ( !hasOpenInterruptWindow || window.IsInterruptWindow
        || window.ShowsEvenWhenHasInterruptWindow
        ) )
      { //..I started to make this block conditional more complex, but lots of the effects aren't undone, so I'm keeping it to the simplest case
        if ( window.NeedsPreShow )
          window.PreShow();

        // Clamps keep at least 30 pixels of the window on screen: with a height of 720, a window
        // at y 800 is moved to 690.
        if ( window.Bounds.y < 0 )
          window.SetY( 0 );
        else if ( window.Bounds.y > Game.Instance.ActualHeight - 30 )
          window.SetY( Game.Instance.ActualHeight - 30 );

        if ( window.Bounds.x < 0 )
          window.SetX( 0 );
        else if ( window.Bounds.x > Game.Instance.ActualWidth - 30 )
          window.SetX( Game.Instance.ActualWidth - 30 );
        window.Render( mousePoint );
        
        // A key press is passed to each drawn window after that window renders, with its
        // modifiers.
        if ( ZenmevelMouseInput.Instance.ExtendedUseEvent.keyCode != KeyCode.None )
        {
          window.HandleKeyDown( ZenmevelMouseInput.Instance.ExtendedUseEvent.keyCode,
                                ZenmevelMouseInput.Instance.ExtendedUseEvent.modifiers );
        }
      }//end if visible
    }//end all window loop

    // The paused menu buffer is used only when windows queued no tooltip, and it is read without
    // resetting.
    if ( NextToolTipText == "" && GameEntity.PausedMenuBuffer.GetLength() > 0 )
    {
      AddLineToNextTooltip( GameEntity.PausedMenuBuffer.GetStringWithoutResettingForNextUpdate(), TooltipLinePriorityType.Normal );
    }

    //now do the tooltip things setup...

    //note: you need to ignore whether the window has an interrupt window, because this is a control drawn at the GUIManager layer, above all windows
    bool drawExpandedDropdown = ( this.ExpandedDropdown != null && ( !hasOpenInterruptWindow || ExpandedDropdown.LastDrawnInWindow.IsInterruptWindow ) );
    // Text made only of spaces, tabs or newlines counts as no tooltip.
    bool hasNextTooltip = NextToolTipText != null && ContainsNonWhitespace(NextToolTipText);
    // This flag is what AddLineToNextTooltip checks on the next pass to admit only dropdown lines.
    if ( drawExpandedDropdown )
      RenderedExpandedDropdownLastFrame = true;
    else
      RenderedExpandedDropdownLastFrame = false;
    if ( hasNextTooltip )
    {
      // The queued values are copied so Render has a stable set while the Next fields are cleared
      // at the end of this pass.
      CurrentToolTipText = NextToolTipText;
      CurrentToolTipFont = NextToolTipFont;
      CurrentToolTipCharacterSize = NextToolTipCharacterSize;
      CurrentToolTipColor = NextToolTipColor;
      CurrentTooltipAnchoringType = NextTooltipAnchoringType;
      CurrentToolTipAnchorX = NextToolTipAnchorX;
      CurrentToolTipAnchorY = NextToolTipAnchorY;
      CurrentToolTipMaximumWidth = NextToolTipMaximumWidth;

      // A renderer is created on demand because the wrapping below needs one.
      if ( Game.Instance.renderer == null )
        Game.Instance.renderer = new UnityRenderer();

      // An anchor of (0, 0) means "follow the mouse", so a tooltip cannot be anchored exactly at
      // the origin.
      bool specificTooltipPosition = ( CurrentToolTipAnchorX != 0 || CurrentToolTipAnchorY != 0 );
      bool idealToTheRightForExpandedDropdowns = true;
      int rightMostWidthForSpecificPass = -1;
      if ( !specificTooltipPosition )
      {
        bool useExpandedDropdown = false;
        Rect dropdownBounds = ZenmevelRectangle.UnityRect_Empty;
        if ( this.ExpandedDropdown != null && this.ExpandedDropdownWindowBounds.Contains( mousePoint ) )
        {
          if ( !DISABLE_DROPDOWN_TOOLTIP_SNAPPING )
          {
            useExpandedDropdown = true;
            dropdownBounds = this.ExpandedDropdownWindowBounds;
          }
        }
        if ( useExpandedDropdown )
        {
          specificTooltipPosition = true;

          // Space on each side of the dropdown, less the margin: with a 1280 width and the
          // dropdown spanning 300 to 500, the left has 290 and the right 770, so the tooltip goes
          // right.
          int spaceOnLeft = (int)dropdownBounds.x - NECESSARY_SPACE_BETWEEN_SCREEN_EDGE_AND_WINDOW;
          int spaceOnRight = Game.Instance.ActualWidth - NECESSARY_SPACE_BETWEEN_SCREEN_EDGE_AND_WINDOW
             - (int)dropdownBounds.xMax;
          if ( spaceOnRight > spaceOnLeft )
          {
            CurrentToolTipAnchorX = (int)dropdownBounds.xMax + 5;
            idealToTheRightForExpandedDropdowns = false;
            rightMostWidthForSpecificPass = spaceOnRight;
          }
          else
          {
            CurrentToolTipAnchorX = (int)dropdownBounds.x - 5;
            idealToTheRightForExpandedDropdowns = true;
            rightMostWidthForSpecificPass = spaceOnLeft;
          }
          CurrentToolTipAnchorY = (int)mousePoint.y;
        }
      }

      int tooltipWidth;
      if ( specificTooltipPosition )
      {
        // When the tooltip should end at the anchor, it starts 256 pixels left of it; the exact x
        // is fixed after measuring, at 795.
        if ( idealToTheRightForExpandedDropdowns )
          tooltipWindowBoxBounds.x = CurrentToolTipAnchorX - 250 - 6;
        else
          tooltipWindowBoxBounds.x = CurrentToolTipAnchorX;
        tooltipWindowBoxBounds.y = CurrentToolTipAnchorY + 30;

        tooltipWidth = 250;
        if ( rightMostWidthForSpecificPass >= 0 && tooltipWidth > rightMostWidthForSpecificPass )
          tooltipWidth = rightMostWidthForSpecificPass;

      }
      else //if we're not in an expanded dropdown tooltip position
      {
        // The box starts 6 pixels left of and 30 below the cursor.
        tooltipWindowBoxBounds.x = mousePoint.x - 6;
        tooltipWindowBoxBounds.y = mousePoint.y + 30;


        // Width is the space to the right edge less 12: a cursor at x 900 on a 1280-wide screen
        // gives 1280 - 894 - 12 = 374; at x 1200 it gives 74, raised to 250.
        tooltipWidth = Game.Instance.ActualWidth - Mathf.RoundToInt(tooltipWindowBoxBounds.x) - 6 - 6;
        if ( tooltipWidth < 250 )
          tooltipWidth = 250;
      }
      
      // Any positive maximum replaces the computed width and skips the widening passes below.
      if ( CurrentToolTipMaximumWidth > 0 )
        tooltipWidth = CurrentToolTipMaximumWidth;

      CurrentWrappedToolTipText = CurrentToolTipText;
      tooltipSize = 
        Game.Instance.renderer.MeasureAndWordWrapSpriteText( ref CurrentWrappedToolTipText, tooltipWidth, 
          CurrentToolTipFont, CurrentToolTipCharacterSize );
      // Tall tooltips are rewrapped wider, trying at most one of the widths 500, 400 and 300, and
      // never wider than the space beside a dropdown.
      if ( CurrentToolTipMaximumWidth <= 0 )
      {
        // Example: text wrapped at 250 that is 520 tall is rewrapped from the original unwrapped
        // text at 500.
        if ( tooltipSize.Height > 500 && tooltipWidth < 500 && ( 
          rightMostWidthForSpecificPass < 0 || rightMostWidthForSpecificPass >= 500 ) )
        {
          tooltipWidth = 500;
          CurrentWrappedToolTipText = CurrentToolTipText;
          tooltipSize = 
            Game.Instance.renderer.MeasureAndWordWrapSpriteText( ref CurrentWrappedToolTipText, tooltipWidth, 
              CurrentToolTipFont, CurrentToolTipCharacterSize );
        }
        else if ( tooltipSize.Height > 400 && tooltipWidth < 400 && ( 
          rightMostWidthForSpecificPass < 0 || rightMostWidthForSpecificPass >= 400 ) )
        {
          tooltipWidth = 400;
          CurrentWrappedToolTipText = CurrentToolTipText;
          tooltipSize = 
            Game.Instance.renderer.MeasureAndWordWrapSpriteText( ref CurrentWrappedToolTipText, tooltipWidth, 
              CurrentToolTipFont, CurrentToolTipCharacterSize );
        }
        else if ( tooltipSize.Height > 300 && tooltipWidth < 300 && ( 
          rightMostWidthForSpecificPass < 0 || rightMostWidthForSpecificPass >= 300 ) )
        {
          tooltipWidth = 300;
          CurrentWrappedToolTipText = CurrentToolTipText;
          tooltipSize = 
            Game.Instance.renderer.MeasureAndWordWrapSpriteText( ref CurrentWrappedToolTipText, tooltipWidth, 
              CurrentToolTipFont, CurrentToolTipCharacterSize );
        }
      }
      // The box takes exactly the measured text size; the panel is drawn on these bounds.
      tooltipWindowBoxBounds.width = tooltipSize.Width;
      tooltipWindowBoxBounds.height = tooltipSize.Height;

      if ( specificTooltipPosition )
      {
        if ( idealToTheRightForExpandedDropdowns )
        {
          // Now that the width is known, a box overrunning the anchor is pulled left so its right
          // edge sits on the anchor.
          if ( tooltipWindowBoxBounds.xMax > CurrentToolTipAnchorX )
            tooltipWindowBoxBounds.x = CurrentToolTipAnchorX - tooltipWindowBoxBounds.width;
        }
        else
        {
          //you don't need to do anything with the math for this, as it's anchored up against the left
        }

        // Upward anchoring puts the bottom of the box 30 pixels above the anchor.
        if ( CurrentTooltipAnchoringType == TooltipAnchoringType.Up )
          tooltipWindowBoxBounds.y = this.CurrentToolTipAnchorY - 30 - this.tooltipWindowBoxBounds.height;
      }
      else
      {
        // A box past the right edge is shifted left to end at the screen edge.
        if ( tooltipWindowBoxBounds.xMax > Game.Instance.ActualWidth )
          tooltipWindowBoxBounds.x = Game.Instance.ActualWidth - tooltipWindowBoxBounds.width;
        if ( CurrentTooltipAnchoringType == TooltipAnchoringType.Up )
          tooltipWindowBoxBounds.y -= ( tooltipWindowBoxBounds.height + 30 );
      }
      // Vertical clamping: push the box up to fit the screen bottom, then never above the top.
      if ( tooltipWindowBoxBounds.yMax > Game.Instance.ActualHeight )
        tooltipWindowBoxBounds.y = Game.Instance.ActualHeight - tooltipWindowBoxBounds.height;
      if ( tooltipWindowBoxBounds.y < 0f )
        tooltipWindowBoxBounds.y = 0f;

      // If clamping moved a mouse-following box up into the cursor, it flips to end 30 above the
      // cursor, or to 0. Cursor y 300, height 400, screen 720: y goes 330, then 320, then 300 - 30
      // - 400 < 0, so 0.
      if ( this.tooltipWindowBoxBounds.y < mousePoint.y + 30 && CurrentTooltipAnchoringType == TooltipAnchoringType.None )
      {
        float offsetY = mousePoint.y - 30 - tooltipWindowBoxBounds.height;
        if ( offsetY > 0 )
          tooltipWindowBoxBounds.y = offsetY;
        else
          tooltipWindowBoxBounds.y = 0;
      }

      // This anchoring overrides all placement above: the box sits at the right edge, centred
      // vertically.
      if ( CurrentTooltipAnchoringType == TooltipAnchoringType.RightEdgeOfTheScreenCenteredVertically )
      {
        tooltipWindowBoxBounds.x = Game.Instance.ActualWidth - tooltipWindowBoxBounds.width;
        tooltipWindowBoxBounds.y = (Game.Instance.ActualHeight >> 1) - tooltipWindowBoxBounds.height / 2;
      }
    }//end if next tooltip block

  

    // Queued text is cleared every pass, so windows must add their tooltip lines on every OnGUI
    // call.
    NextToolTipText = "";
    if ( hasNextTooltip )
      shouldDrawTooltip = true;


    // Reset on the pass before the repaint; the value grows between repaints.
    if ( Game.IsLastOnGUICallBeforeActualRepaint )
      DeltaTimeSinceLastRepaint = 0f;

    // Cleared even when the click throws, so that a click runs once.
    try
    {
      // The delegate runs after every window has drawn; finally clears it even when it throws, and
      // the exception still propagates.
      if ( queuedClickDelegate != null )
        queuedClickDelegate.Execute();
    }
    finally
    {
      ClearQueuedDelegates();
    }
  }

  /// <summary>
  /// This is called OUTSIDE of GUI.
  /// 
  /// It exists in case you need to do non-repaint updates in GUIs that shouldn't be bound 
  /// to Unity's OnGUI terrain.
  /// </summary>
  public void UpdateNonSim()
  {
    // Every registered window is ticked, shown or not.
    for ( int i = 0; i < AllWindows.Count; i++ )
    {
      AbstractZenmevelWindow window = AllWindows[i];
      window.UpdateNonSim();
    }

    // The message counts down by game delta time; on reaching zero it is reset fully, so Render
    // stops drawing it.
    if ( CentralScreenMessageRemainingSeconds > 0f )
    {
      CentralScreenMessageRemainingSeconds -= Game.Instance.GameDeltaTime;
      if ( CentralScreenMessageRemainingSeconds <= 0f )
      {
        CentralScreenMessageRemainingSeconds = 0f;
        CentralScreenMessageTotalSeconds = 0f;
        CentralScreenMessage = "";
      }
    }
  }//end UpdateNonSim

  /// <summary>
  /// Renders all rendered windows. Also renders tooltips, the current central screen message, etc.
  /// </summary>
  /// <param name="R"></param>
  public void Render( UnityRenderer R)
  {
    // Windows draw in list order, and only those marked to be drawn.
    for ( int i = 0; i < this.AllWindows.Count; i++ )
    {
      AbstractZenmevelWindow window = AllWindows[i];
      if ( !window.ShouldBeDrawnNextGUIFrame )
        continue;

      window.Render( R );
    }

    // Both totals must be positive, which also keeps the division below from dividing by zero.
    if ( CentralScreenMessageRemainingSeconds > 0 && CentralScreenMessageTotalSeconds > 0 )
    {
      // Fraction of time left, used as alpha: 3 of 4 seconds left gives 0.75, fading the bar and
      // text together.
      float amt = CentralScreenMessageRemainingSeconds / CentralScreenMessageTotalSeconds;

      string text = CentralScreenMessage;
      ZenmevelSize measure = Game.Instance.renderer.MeasureSpriteText( text, BitmapFontType.SommetBlackGradient, 32f );

      ZenmevelRectangle bounds = new ZenmevelRectangle();
      // Centred by halving with shifts: width 1280 and text 300 gives 640 - 150 = 490.
      bounds.X = ( Game.Instance.ActualWidth >> 1 ) - ( measure.Width >> 1 );
      bounds.Y = 200;
      bounds.Width = measure.Width;
      bounds.Height = measure.Height;
      ZenmevelRectangle barBounds = new ZenmevelRectangle();
      barBounds.X = ZenmevelGUIManager.NECESSARY_SPACE_BETWEEN_SCREEN_EDGE_AND_WINDOW;
      // Side margins of 10 each way give a width of 1280 - 20 = 1260 on a 1280-wide screen.
      barBounds.Width = Game.Instance.ActualWidth - (barBounds.X << 1);
      barBounds.Height = bounds.Height + ZenmevelGUIManager.SCROLLBAR_HEIGHT;
      // The bar is 20 pixels taller than the text and centred on the text's vertical centre.
      barBounds.Y = bounds.CenterY - ( barBounds.Height >> 1 );


      // Half the bar height is passed along with the bar's centre line.
      Game.Instance.renderer.DrawLineHorizontal( barBounds.Left, barBounds.Right, barBounds.CenterY, ( barBounds.Height >> 1 ),
                                                ColorMath.FromAlphaAndColor( ColorMath.Black, amt ), DrawIn.ScreenUnits, DrawLayer.GUI_TooltipBars );

      Game.Instance.renderer.DrawSpriteText( text, bounds.X, bounds.Y, 32f, ColorMath.FromAlphaAndColor( ColorMath.White, amt ),
                                                      BitmapFontType.SommetBlackGradient, DrawIn.ScreenUnits, DrawLayer.GUI_TooltipBars );
      

    }

    if (shouldDrawTooltip)
    {
      // The panel is drawn whenever DrawGUI found tooltip text; the text inside is drawn only if
      // non-blank.
      R.Draw9PartSprite( Game.defPanelTextWhite, Mathf.RoundToInt( this.tooltipWindowBoxBounds.x ), Mathf.RoundToInt( this.tooltipWindowBoxBounds.y ), 
        Mathf.RoundToInt( tooltipWindowBoxBounds.width ), Mathf.RoundToInt( tooltipWindowBoxBounds.height ), true, DrawIn.ScreenUnits, 
        ColorMath.White, DrawLayer.GUI_TooltipWindows );

      if (CurrentToolTipText != null && CurrentToolTipText != "" && ContainsNonWhitespace( CurrentToolTipText ))
      {
        Game.Instance.renderer.DrawSpriteText( CurrentWrappedToolTipText, Mathf.RoundToInt( this.tooltipWindowBoxBounds.x ), 
          Mathf.RoundToInt( this.tooltipWindowBoxBounds.y ), CurrentToolTipCharacterSize, CurrentToolTipColor, CurrentToolTipFont, DrawIn.ScreenUnits, DrawLayer.GUI_TooltipWindows );
      }
    }
  }//end Render
  #endregion

  #region Restarting
  public void ReinitializeForNewGame()
  {
    // The message log is cleared before windows reset, and every window ends hidden.
    this.LocalMessages.Clear();
    for ( int i = 0; i < this.AllWindows.Count; i++ )
    {
      AbstractZenmevelWindow window = this.AllWindows[i];
      window.ReinitializeForNewGame();
      window.ShouldBeDrawnNextGUIFrame = false;
    }
    // Dropdown and textbox state would otherwise survive into the new game.
    this.CloseExpandedDropdownAndActiveTextbox();
  }
  #endregion


  #region Messages
  public MessageLogScale CurrentMessageLogScale = MessageLogScale.Normal;

  /// <summary>
  /// This is intended to be a local-only log of things, rather than a doled-out and network-synced vector of game event news.
  /// 
  /// That will reside at the game entity level, even if the UI ends up being duplicative.
  /// </summary>
  public readonly List<TextLine> LocalMessages = new List<TextLine>();

  /// <summary>
  /// True while any line still has IsNew set.
  /// </summary>
  public bool HasNewMessage
  {
    get
    {
      for ( int i = 0; i < this.LocalMessages.Count; i++ )
      {
        TextLine textLine = this.LocalMessages[i];
        if ( textLine.IsNew )
          return true;
      }
      return false;
    }
  }

  public void AddLocalMessage( TextLine MessageTextLine )
  {
    // Each added line is marked new, which is what HasNewMessage reports.
    MessageTextLine.IsNew = true;
    if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerServer )
      Debug.Log( MessageTextLine.DrawnText );
    // The oldest lines at the end are dropped before the new line goes to index 0, so the list
    // keeps the newest first and holds at most 201 lines.
    while ( LocalMessages.Count > 200 )
      LocalMessages.RemoveAt( LocalMessages.Count - 1 );
    LocalMessages.Insert( 0, MessageTextLine );
  }

  public void AddLocalMessage( string MessageText, Color TextColor )
  {
    // Empty or null text adds nothing.
    if ( MessageText == "" || MessageText == null )
      return;

    // The timestamp is prefixed in grey, and the colour switches to white before the message.
    TextLine line = new TextLine( "[#999999]" + Configuration.ToTimeWithSecondsString( DateTime.Now ) + ":[#ffffff] "
      + MessageText, BitmapFontType.SommetLight, 14f, TextColor );
    AddLocalMessage( line );
  }
  #endregion

  #region Queued Click Delegates
  /// <summary>
  /// Only one click is held: a later Set call replaces any click queued earlier in the same pass.
  /// </summary>
  private ZenmevelQueuedClickDelegate queuedClickDelegate = null;
  public void SetClickDelegateToBeCalled( ZenmevelButtonClickDelegate Delegate )
  {
    // Each overload clears first, then wraps the delegate and its item so DrawGUI can run it later
    // with the same arguments.
    this.ClearQueuedDelegates();
    this.queuedClickDelegate = new ZenmevelQueuedButtonClickDelegate(Delegate);
  }
  public void SetClickDelegateToBeCalled<T>( ZenmevelButtonSetItemClicked<T> Delegate, T Item, bool IsDoubleClick)
  {
    this.ClearQueuedDelegates();
    this.queuedClickDelegate = new ZenmevelQueuedButtonSetItemClickDelegate<T>( Delegate, Item, IsDoubleClick );
  }
  public void SetClickDelegateToBeCalled<T>( ZenmevelSingleSelectSelectionChangedDelegate<T> Delegate, T Item)
  {
    this.ClearQueuedDelegates();
    this.queuedClickDelegate = new ZenmevelQueuedSingleSelectItemClickDelegate<T>( Delegate, Item );
  }
  private void ClearQueuedDelegates()
  {
    this.queuedClickDelegate = null;
  }

  /// <summary>
  /// Plays the interface click sound on request; nothing in this class calls it.
  /// </summary>
  public void PlayThatClickingSoundThatJalranoAlwaysAsksFor()
  {
    Game.Instance.PlaySound( "ButtonClick", SoundType.Interface );
  }
  public void PlayInputRejectedSound()
  {
    Game.Instance.PlaySound( "Buzz", SoundType.Interface );
  }
  #endregion

  #region Central Screen Message
  public void StartCentralScreenMessage( string Message, float SecondsToShow )
  {
    CentralScreenMessage = Message;
    // Total and remaining start equal, so the fade in Render begins at full opacity.
    CentralScreenMessageTotalSeconds = CentralScreenMessageRemainingSeconds = SecondsToShow;
  }
  /// <summary>
  /// UpdateNonSim counts this down and Render draws the message while it is above zero.
  /// </summary>
  float CentralScreenMessageRemainingSeconds = 0f;
  float CentralScreenMessageTotalSeconds = 0f;
  string CentralScreenMessage = "";
  #endregion
}
