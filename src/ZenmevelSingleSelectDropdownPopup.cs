/*
 * Popup list for a single-select dropdown. RenderNonGUI sizes and places the popup against the
 * owning dropdown's last screen bounds, clips it to the screen and to an optional Y limit, and
 * publishes the covered area to the GUI manager. It then draws the background, the scrollbar, an
 * optional clear row and one row per item, and records each row's rectangle. OnInput hit-tests
 * against those recorded rectangles, so input works from the previous render's layout, and items
 * with no rectangle yet are ignored. Choosing an item or clearing updates the dropdown, queues its
 * change delegate, closes the popup and consumes the mouse-down.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ZenmevelSingleSelectDropdownPopup<ItemType> : AbstractZenmevelControl
{
  private List<ItemType> items;
  private ZenmevelSingleSelectDropdown<ItemType> Dropdown;
  private ZenmevelScrollbarVertical Scrollbar;
  private int maxPossibleHeight;
  private Rect popupBounds;
  private Rect clearButtonRect;
  /// <summary>
  /// Indexed like items and filled by RenderNonGUI; the list grows as needed but is never
  /// shortened.
  /// </summary>
  private List<Rect> itemLastRects = new List<Rect>();

  public ZenmevelSingleSelectDropdownPopup( ZenmevelSingleSelectDropdown<ItemType> Dropdown,
                                         List<ItemType> items )
  {
    this.Dropdown = Dropdown;
    this.items = items;
    this.Scrollbar = new ZenmevelScrollbarVertical();
  }

  public override void OnPreShow( )
  {
    this.Scrollbar.OnPreShow();
  }
  public override void OnInput( Vector3 MousePositionFromTopLeft )
  {
    // The scrollbar gets input even when the mouse is outside the popup; nothing else does.
    this.Scrollbar.OnInput( MousePositionFromTopLeft );
    if ( !this.popupBounds.Contains( MousePositionFromTopLeft ) )
      return;

    // Clicks are handled only on mouse-down. The clear row is checked first because it sits above
    // the item rows.
    if ( ZenmevelMouseInput.Instance.ExtendedUseEvent.type
              == EventType.MouseDown )
    {
      // Clearing passes default(ItemType) to the change delegate: null for reference types, 0 for
      // int.
      if ( this.clearButtonRect.Contains( MousePositionFromTopLeft ) )
      {
        Dropdown.ClearSelectedItem();
        if ( Dropdown.selectionChangedDelegate != null )
          ZenmevelGUIManager.Instance.SetClickDelegateToBeCalled( Dropdown.selectionChangedDelegate,
                                                               default(
                                                                 ItemType ) );
        // Closing the popup and then consuming the event keeps the click from reaching controls
        // underneath.
        ZenmevelGUIManager.Instance
                       .CloseExpandedDropdownAndActiveTextbox();
        ZenmevelMouseInput.Instance.ConsumeMouseDownEvent();
        Game.Instance.PlaySound( "ButtonClick", SoundType.Interface );
        return;
      }

      for ( int i = 0; i < this.items.Count; i++ )
      {
        ItemType SelectedItem = this.items[i];
        // Items added since the last render have no rectangle yet, so they are skipped rather than
        // indexed out of range.
        if ( itemLastRects.Count <= i )
          continue;
        Rect SelectedItemRect = this.itemLastRects[i];

        //are we in the window?
        if ( SelectedItemRect.Contains( MousePositionFromTopLeft ) )
        {
          //alright, select this item, close the window, and consume + return
          this.Dropdown.SetSelectedItem( SelectedItem );
          if ( this.Dropdown.selectionChangedDelegate != null )
            ZenmevelGUIManager.Instance
                           .SetClickDelegateToBeCalled( this.Dropdown.selectionChangedDelegate,
                                                       SelectedItem );
          ZenmevelGUIManager.Instance
                         .CloseExpandedDropdownAndActiveTextbox();
          ZenmevelMouseInput.Instance.ConsumeMouseDownEvent();
          Game.Instance.PlaySound( "ButtonClick", SoundType.Interface );
          return;
        }
      }
    }

    //cover mouseovers for the entire thing
    if ( this.Dropdown.itemMouseoverDelegate != null )
    {
      // The item delegate runs for every item whose recorded rectangle contains the mouse, and it
      // runs on every input call, not only on clicks.
      for ( int i = 0; i < this.items.Count; i++ )
      {
        ItemType NewItem = this.items[i];
        if ( itemLastRects.Count <= i )
          continue;
        Rect ItemRect = this.itemLastRects[i];
        if ( ItemRect.Contains( MousePositionFromTopLeft ) )
          this.Dropdown.itemMouseoverDelegate( NewItem );
      }
    }

    // Any mouse-down inside the popup that hit no row is still swallowed.
    if ( ZenmevelMouseInput.Instance.ExtendedUseEvent.isMouse
         && ZenmevelMouseInput.Instance.ExtendedUseEvent.type
              == EventType.MouseDown )
      ZenmevelMouseInput.Instance.ConsumeMouseDownEvent(); //so that they can't click things on the window that's behind us; this prevents unexpected actions
  }
  public override void
    RenderNonGUI( UnityRenderer R, DrawLayer DrawLayer, Color DrawColor, Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft )
  {
    // Registration with the draw layer happens on every render, before any layout.
    DelayedRenderer.RegisterControlForInputInLayer( DrawLayer, this );

    // The full content height is heightPerItem times the item count, plus one row for the clear
    // button: 24 per row with 10 items and a clear row gives 264.
    int borderPixels = 12;
    //at the moment, we just measure from the top left corner, and draw only as far down as we have room
    //we do however check the width as well
    maxPossibleHeight = ( Dropdown.heightPerItem * this.items.Count )
                        + ( Dropdown.IncludeClearingButtonInDropdown
                              ? Dropdown.heightPerItem
                              : 0 );
    // The popup starts as a copy of the dropdown's screen rect, then takes the content height, and
    // its width grows by 26 plus AmountToAddToPopupWidth.
    this.popupBounds = this.Dropdown.lastAdjustedScreenBounds;
    this.popupBounds.height = maxPossibleHeight;
    this.popupBounds.width += ( 18 + 8 ) + Dropdown.AmountToAddToPopupWidth;

    // Content taller than the screen minus 30 is capped first; the placement steps below may
    // shrink it further.
    if ( this.popupBounds.height > Game.Instance.ActualHeight - 30 )
    {
      //if it's hugely too high, drop it down as much as possible
      this.popupBounds.height = Game.Instance.ActualHeight - 30;
    }

    //now, first try to fit it below the main element
    int availableHeightBelowMainElement = Game.Instance.ActualHeight
                                          - (
                                            (int)Dropdown
                                              .lastAdjustedScreenBounds
                                              .yMax + borderPixels );
    //and above it
    int availableHeightAboveMainElement = (int)Dropdown
                                            .lastAdjustedScreenBounds.yMin
                                          - borderPixels;

    // With a 1080 screen, a dropdown spanning 870 to 900 and 264 of content: below is
    // 1080-(900+12)=168 and above is 870-12=858. The popup does not fit below, so it goes above at
    // 870-12-264=594.
    if ( this.popupBounds.height < availableHeightBelowMainElement )
    {
      this.popupBounds.y = ( Dropdown.lastAdjustedScreenBounds.yMax
                             + borderPixels );
    }
    else if ( this.popupBounds.height
              < availableHeightAboveMainElement )
    {
      this.popupBounds.y = ( Dropdown.lastAdjustedScreenBounds.yMin
                             - borderPixels
                             - this.popupBounds.height );
    }
    else
    {
      //or, we'll fit it where there's more space and just cut it off as needed
      if ( availableHeightBelowMainElement
           > availableHeightAboveMainElement )
      {
        // When neither side fits, the popup goes below and its height is cut to end 12 above the
        // screen's bottom edge.
        this.popupBounds.y = ( Dropdown.lastAdjustedScreenBounds.yMax
                               + borderPixels );

        this.popupBounds.height = Game.Instance.ActualHeight - borderPixels
                                  - this.popupBounds.yMin;
      }
      else
      {
        // The above case starts at y=12 and runs down to the dropdown's top edge.
        this.popupBounds.y = borderPixels;
        this.popupBounds.height = Dropdown.lastAdjustedScreenBounds
                                          .yMin
                                  - borderPixels;
      }
    }

    // A popup running past the right edge is shifted left so its right edge meets the screen edge.
    if ( this.popupBounds.xMax > Game.Instance.ActualWidth )
    {
      this.popupBounds.x = Game.Instance.ActualWidth - this.popupBounds.width;
    }

    //ok...now that we've calculated things, there's one last wrinkle; if we are in the bottom half of the screen, we would normally expand down. But we [might] have a specific limiter to not go too big due to big controls right below. This fixes it if there's an out-of-bounds condition for that
    if ( this.RestrictExpandedDropdownToBeAboveThisY != -1 )
    {
      // Only the height changes, so the bottom edge lands exactly on the limit while y stays put.
      if ( this.popupBounds.yMax
           > this.RestrictExpandedDropdownToBeAboveThisY )
      {
        this.popupBounds.height = this.RestrictExpandedDropdownToBeAboveThisY
                                  - this.popupBounds.y;
      }
    }

    // Publishes the popup grown by 6 on every side; TryMouseoverEvent in other controls ignores
    // the mouse inside it. The background drawn next is 20 narrower when the scrollbar did not
    // render on its last attempt, which is the previous frame's state.
    ZenmevelGUIManager.Instance
                   .ExpandedDropdownWindowBounds = new Rect( this.popupBounds.x
                                                             - 6f,
                                                             this.popupBounds
                                                                 .y - 6f,
                                                             this.popupBounds
                                                                 .width
                                                             + 12f,
                                                             this.popupBounds
                                                                 .height
                                                             + 12f );

    //draw the bg first
    R.Draw9PartSprite( Game.defPanelTextWhite,
                       Mathf.RoundToInt( this.popupBounds.x ),
                       Mathf.RoundToInt( this.popupBounds.y ),
                       Mathf.RoundToInt( this.popupBounds.width - ( this.Scrollbar.DidRenderOnLastAttempt ? 0 : 20 ) ),
                       Mathf.RoundToInt( this.popupBounds.height ),
                       true,                            DrawIn.ScreenUnits,
                       DrawColor,                       DrawLayer );
    
    // Scroll range is content height minus visible height: 264 of content in 168 of space gives
    // 96. It is zero or negative when everything fits.
    this.Scrollbar.MaxScrollingOffset = maxPossibleHeight - this.popupBounds.height;
    this.Scrollbar.RenderNonGUI( R, DrawLayer, DrawColor, this.popupBounds, Vector2.zero, MousePositionFromTopLeft );
    // Rows are 20 narrower than the popup, so they sit beside the space left for the scrollbar.
    Rect EntryRect = this.popupBounds;
    EntryRect.width -= 20;

    //now the loop, drawing highlights if they fall in our rect
    float boundsYMin = this.popupBounds.y;
    // These edges are fixed before the rows are laid out, and every row's visibility and alpha are
    // judged against them.
    float boundsYMax = this.popupBounds.yMax;
    float HalfOfOneHeight = Dropdown.heightPerItem / 2f;
    // Each row's y is the popup's y plus this running offset minus the scroll offset, so scrolling
    // shifts every row up together.
    float runningYOffset = 0f;
    object ElementAsItem;
    GameImage ElementAsImage = null;
    GameImage[] ElementAsMultiImage = null;
    Rect ElementBounds;
    Color calculatedDrawColor = ColorMath.White;

    // The clear row always takes the first slot, and the item rows follow below it.
    if ( Dropdown.IncludeClearingButtonInDropdown )
    {
      //draw the "clear selection" button, if applicable
      ElementBounds = new Rect( this.popupBounds.x,
                                this.popupBounds.y + runningYOffset
                                                   - this.Scrollbar
                                                       .CurrentScrollingOffset,
                                EntryRect.width,
                                Dropdown.heightPerItem );
      // The clear rectangle is stored even when the row is scrolled out of view, so OnInput can
      // still hit it there.
      clearButtonRect = ElementBounds;
      // The scrollbar decides from the row's y, half a row height and the bounds whether to draw
      // the row at all; its alpha is then multiplied into the draw color.
      if ( this.Scrollbar.CalculateShouldDrawElementAtAll( ElementBounds
                                                             .y,
                                                           HalfOfOneHeight,
                                                           boundsYMin,
                                                           boundsYMax ) )
      {
        calculatedDrawColor.a = this.Scrollbar
                                    .CalculateFadeColorAlpha( ElementBounds
                                                                .y,
                                                              HalfOfOneHeight,
                                                              boundsYMin,
                                                              boundsYMax );
        
        R.Draw9PartSprite( Game.defSingleSelectEntry,
                           Mathf.RoundToInt( ElementBounds.x ),
                           Mathf.RoundToInt( ElementBounds.y ),
                           Mathf.RoundToInt( ElementBounds.width ),
                           Mathf.RoundToInt( ElementBounds.height ),
                           true,                            DrawIn.ScreenUnits,
                           DrawColor * calculatedDrawColor, DrawLayer );
        ZenmevelGUIManager.Instance
                       .DrawSpriteTextNowrapViaRenderer( ElementBounds,
                                                         Language.Current
                                                                 .GetValue( "ClearSelection" ),
                                                         BitmapFontType
                                                           .SommetBlackOutline,
                                                         13f,
                                                         true,
                                                         true,
                                                         DrawColor
                                                         * calculatedDrawColor,
                                                         DrawLayer );
      }
      // The offset advances even for rows that are not drawn, so the positions of later rows do
      // not depend on visibility.
      runningYOffset += ElementBounds.height;
    }


    // Counts up with i and serves as the key into ItemTextColors.
    int itemID = -1;
    for ( int i = 0; i < this.items.Count; i++ )
    {
      ItemType SelectedItem = this.items[i];
      
      ElementAsItem = null;
      ElementAsImage = null;
      ElementAsMultiImage = null;
      itemID++;
      // Without an item delegate the row text is ToString(), and a null item gets no text. A
      // delegate may return a GameImage, a GameImage array or a string; any other type draws only
      // the row background.
      if ( Dropdown.itemDelegate == null )
        ElementAsItem = SelectedItem == null ? null : SelectedItem.ToString();
      else
      {
        ElementAsItem = Dropdown.itemDelegate( SelectedItem );
        if ( ElementAsItem is GameImage )
          ElementAsImage = (GameImage)ElementAsItem;
        else if ( ElementAsItem is GameImage[] )
          ElementAsMultiImage = (GameImage[])ElementAsItem;
      }
      
      ElementBounds = new Rect( this.popupBounds.x,
                                this.popupBounds.y + runningYOffset
                                                    - this.Scrollbar
                                                        .CurrentScrollingOffset,
                                EntryRect.width,
                                Dropdown.heightPerItem );
      
      // Every row's rectangle is recorded whether or not it is drawn; OnInput relies on these.
      if ( itemLastRects.Count <= i )
        itemLastRects.Add( ElementBounds ); 
      else
        itemLastRects[i] = ElementBounds;

      if ( this.Scrollbar.CalculateShouldDrawElementAtAll( ElementBounds
                                                             .y,
                                                           HalfOfOneHeight,
                                                           boundsYMin,
                                                           boundsYMax ) )
      {
        calculatedDrawColor.a = this.Scrollbar
                                    .CalculateFadeColorAlpha( ElementBounds
                                                                .y,
                                                              HalfOfOneHeight,
                                                              boundsYMin,
                                                              boundsYMax );

        R.Draw9PartSprite( Game.defSingleSelectEntry,
                           Mathf.RoundToInt( ElementBounds.x ),
                           Mathf.RoundToInt( ElementBounds.y ),
                           Mathf.RoundToInt( ElementBounds.width ),
                           Mathf.RoundToInt( ElementBounds.height ),
                           true,                            DrawIn.ScreenUnits,
                           DrawColor * calculatedDrawColor, DrawLayer );
        //add the item image, if applicable
        if ( ElementAsImage != null )
          Game.Instance
              .renderer
              .DrawImage( ElementAsImage,
                          Mathf.RoundToInt( ElementBounds.xMin + 2f
                                            + Dropdown
                                                .InternalContentDrawingOffsetX ),
                          Mathf.RoundToInt( ElementBounds.yMin + 2f
                                            + Dropdown
                                                .InternalContentDrawingOffsetY ),
                          DrawColor * calculatedDrawColor, ShaderType.Normal, 0, 0, DrawFrom.UpperLeftScreen,
                          DrawLayer );
        else if ( ElementAsMultiImage != null )
        {
          // Multiple images are placed left to right, each advancing by its texture width; an
          // image with a null texture does not move the next one.
          float runningImageCount = ElementBounds.xMin + 2f;
          foreach ( GameImage img in ElementAsMultiImage )
          {
            Game.Instance
                .renderer
                .DrawImage( img,
                            Mathf.RoundToInt( runningImageCount ),
                            Mathf.RoundToInt( ElementBounds.yMin + 2f ),
                            DrawColor * calculatedDrawColor,
                            ShaderType.Normal,
                            0,
                            0,
                            DrawFrom.UpperLeftScreen,
                            DrawLayer );
            if ( img.Texture != null )
              runningImageCount += img.Texture.width;
          }
        }
        //and then the text, if appropriate
        if ( ElementAsItem is string )
        {
          // A per-index color from ItemTextColors overrides the default menu text color; it is
          // then multiplied by the draw color and the fade alpha.
          Color toUse = ColorMath.MenuTextColor;
          if ( this.Dropdown.ItemTextColors != null )
            if ( this.Dropdown.ItemTextColors.ContainsKey( itemID ) )
              toUse = this.Dropdown.ItemTextColors[itemID];
              
          ZenmevelGUIManager.Instance
                         .DrawSpriteTextNowrapViaRenderer( ElementBounds,
                                                           ElementAsItem
                                                             .ToString(),
                                                           BitmapFontType
                                                             .SommetBlackOutline,
                                                           13f,
                                                           true,
                                                           true,                toUse * DrawColor * calculatedDrawColor,
                                                           DrawLayer );
        }
      }
      runningYOffset += ElementBounds.height;
    }
  }
  /// <summary>
  /// Intentionally empty: all drawing for this popup happens in RenderNonGUI.
  /// </summary>
  public override void Render( Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft )
  {
  }
}
