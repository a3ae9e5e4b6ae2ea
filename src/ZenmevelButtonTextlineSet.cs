/*
 * A scrollable list of text lines with optional click and mouseover callbacks. All drawing happens
 * in RenderNonGUI. Each pass lays the rows out top to bottom, draws the visible ones with a fade
 * near the edges, and records each row's on-screen hit rectangle and the total content height.
 * OnInput reuses the bounds saved by the last render to route clicks to rows, so input follows the
 * previous frame's layout. Likewise, the scrollbar's range comes from the content height measured
 * on the previous render.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Zenmevel.Universal;

/// <summary>
/// A version of ZenmevelButtonTextlineDisplay that has no box, just text that may or may not have click events.
/// </summary>
public class ZenmevelButtonTextlineSet : AbstractZenmevelControl {
    public ZenmevelScrollbarVertical Scrollbar;
    /// <summary>
    /// Time of the last click that hit a row. A second click within 0.3 seconds is passed on as a
    /// double click.
    /// </summary>
    private float lastClicked;

    /// <summary>
    /// Bounds saved by the latest RenderNonGUI, which OnInput uses to test clicks.
    /// </summary>
    private Rect lastAdjustedScreenBounds;


    private List<TextLine> items = new List<TextLine>();

    public bool CenterTextHorizontally = true;
    public bool CenterTextVertically = false;
    public bool CenterSecondaryTextHorizontally = true;
    public bool CenterSecondaryTextVertically = true;

    public Vector2 ImageOffset = new Vector2( 0f, 0f );
    public Vector2 TextOffset = new Vector2( 0f, 0f );
    public Vector2 SecondaryTextOffset = new Vector2( 0f, 0f );
    public bool NeverShowScrollbar = false;
    public bool ScrollToBottomOnNextDraw = false;
    private ZenmevelButtonSetItemClicked<TextLine> itemClickedDelegate = null;
    private ZenmevelButtonSetItemMouseoverDelegate<TextLine> itemMouseoverDelegate = null;
    /// <summary>
    /// Set by ResetScrollPosition and consumed on the next render, so the reset only takes effect
    /// when the scrollbar is next drawn.
    /// </summary>
    private bool resetScrollPositionNext = false;
    public int TopOffsetY = 12;
    /// <summary>
    /// When nonzero, this replaces the height of rows that have no text, so blank spacer lines can
    /// differ from the font height.
    /// </summary>
    public int OverridingHeightForEmptyLines = 0;

    /// <summary>
    /// The bottom of the laid-out content plus a second TopOffsetY. It is measured on each render
    /// and used on the next render as the scrollbar's content height.
    /// </summary>
    public float LastMaxInnerY = 0f;


    public ZenmevelButtonTextlineSet() {
        Scrollbar = new ZenmevelScrollbarVertical();
    }

    public void SetItems( IEnumerable<TextLine> Items ) {
        items.Clear();
        if ( Items != null )
            items.AddRange( Items );
    }
    public List<TextLine> GetItems() {
        return items;
    }
    public void AddItem( TextLine NewItem ) {
        items.Add( NewItem );
    }
    public void ClearItems() {
        items.Clear();
    }

    /// <summary>
    /// Removes the specified item from the list.  This does not update the Scrollbar!
    /// </summary>
    public void RemoveItem( TextLine ItemToRemove ) {
        // List.Remove drops only the first equal entry, so a line added twice still remains once.
        if ( items.Contains( ItemToRemove ) )
            items.Remove( ItemToRemove );
    }


    public void SetItemClickedDelegate( ZenmevelButtonSetItemClicked<TextLine> NewItemClickedDelegate ) {
        itemClickedDelegate = NewItemClickedDelegate;
    }
    public void SetItemMouseoverDelegate( ZenmevelButtonSetItemMouseoverDelegate<TextLine> NewItemMouseoverDelegate ) {
        itemMouseoverDelegate = NewItemMouseoverDelegate;
    }
    public void ResetScrollPosition() {
        resetScrollPositionNext = true;
    }

    #region on pre show & On Input
    public override void OnPreShow() {
        Scrollbar.OnPreShow();
    }

    public override void OnInput( Vector3 MousePositionFromTopLeft ) {
        // Clicks are handled only on mouse-down inside the control, and only when a click callback
        // is set. The scrollbar still receives input either way unless it is hidden.
        if ( CanReceiveMouseInput && IsEnabled && ZenmevelMouseInput.Instance.ExtendedUseEvent.isMouse && itemClickedDelegate != null &&
             ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.MouseDown && 
             this.lastAdjustedScreenBounds.Contains( MousePositionFromTopLeft ) ) {

            bool ShouldDoubleClick = false;
            if ( Time.time - this.lastClicked < 0.3f )
                ShouldDoubleClick = true;

            bool ShouldSwallowClickEvenIfFalse = false;

            // Every row whose saved bounds contain the mouse gets the callback queued, so
            // overlapping rows each receive it. lastClicked moves only when some row was hit, so a
            // click on empty space cannot start a double click.
            foreach ( TextLine item in this.items ) {
                if ( item.LastAdjustedScreenBounds.Contains( MousePositionFromTopLeft ) ) {
                    ShouldSwallowClickEvenIfFalse = true;
                    ZenmevelGUIManager.Instance.SetClickDelegateToBeCalled( itemClickedDelegate, item, ShouldDoubleClick );
                }
            }
            if ( ShouldSwallowClickEvenIfFalse )
                this.lastClicked = Time.time;
        }

        if ( !this.NeverShowScrollbar )
            this.Scrollbar.OnInput( MousePositionFromTopLeft );
    }
    #endregion

    #region Render
    public override void RenderNonGUI( UnityRenderer R, DrawLayer DrawLayer, Color DrawColor, Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft ) {
        DelayedRenderer.RegisterControlForInputInLayer( DrawLayer, this );

        Rect adjustedScreenBounds = GetBounds( ParentBounds );
        this.lastAdjustedScreenBounds = adjustedScreenBounds;
        bool isMouseInBounds = lastAdjustedScreenBounds.Contains( MousePositionFromTopLeft );

        // If we don't show a scrollbar at all, then just outset
        // the inner bounds to the size of the actual bounds.
        float masterChildYTop = 0f;
        float childXLeft = 0f;

        // Scroll-to-bottom is applied before the reset, so if both are requested for the same
        // frame, the reset wins.
        if ( !NeverShowScrollbar ) {
            if ( this.ScrollToBottomOnNextDraw ) {
                this.Scrollbar.CurrentScrollingOffset = this.Scrollbar.MaxScrollingOffset;
                this.ScrollToBottomOnNextDraw = false;
            }

            if ( this.resetScrollPositionNext ) {
                this.Scrollbar.CurrentScrollingOffset = 0f;
                this.resetScrollPositionNext = false;
            }

            // this.childBounds is the control's own member, not the loop local of the same name
            // below. For example, content 500 high in a child area 300 high gives a scroll range
            // of 200.
            this.Scrollbar.MaxScrollingOffset = this.LastMaxInnerY - this.childBounds.height;

            this.Scrollbar.RenderNonGUI( R, DrawLayer, DrawColor, this.lastAdjustedScreenBounds, EffectiveScrollPosition, MousePositionFromTopLeft );
        } else {
            // Without a scrollbar, rows use absolute screen coordinates. With one, rows start at
            // zero and the control's origin is added per row below.
            childXLeft = adjustedScreenBounds.x;
            masterChildYTop = adjustedScreenBounds.y;
        }

        masterChildYTop += this.TopOffsetY;

        float childYTop = masterChildYTop;

        // Rows always leave 26 units free at the right, whether or not the scrollbar is shown.
        float childWidth = adjustedScreenBounds.width - 26f;

        this.LastMaxInnerY = 0f;

        // The visible band runs from below the top offset to the control's bottom edge. The
        // scrollbar helpers use it to cull and fade rows.
        float minYForShowing = adjustedScreenBounds.y + this.TopOffsetY;
        float maxYForShowing = adjustedScreenBounds.yMax;
        int renderedLines = 0;
        Color fadeColor = ColorMath.White;
        foreach ( TextLine rowInfo in this.items ) {
            int heightToUse;
            // Rows with text always use their measured height; only empty rows can take the
            // override.
            if ( rowInfo.DrawnText != null && rowInfo.DrawnText.Length > 0 )
                heightToUse = rowInfo.TextSize.Height;
            else {
                if ( this.OverridingHeightForEmptyLines != 0 )
                    heightToUse = this.OverridingHeightForEmptyLines;
                else
                    heightToUse = rowInfo.TextSize.Height;
            }

            Rect childBounds = this.NeverShowScrollbar ? new Rect( childXLeft, childYTop, childWidth, heightToUse ) :
                new Rect( adjustedScreenBounds.x + childXLeft, adjustedScreenBounds.y + childYTop, childWidth, heightToUse );

            // After the loop this holds the bottom of the last row. In scrollbar mode it is
            // unscrolled and relative to the control.
            this.LastMaxInnerY = childYTop + childBounds.height;

            if ( rowInfo.DrawnText != null && rowInfo.DrawnText != "" ) {
                float spriteX = childBounds.xMin + this.TextOffset.x;
                float spriteY = childBounds.yMin + this.TextOffset.y;

                // Scrolling shifts only where text is drawn and hit-tested. Layout positions stay
                // unscrolled, so the measured content height does not change with the scroll
                // position.
                if ( !this.NeverShowScrollbar )
                    spriteY -= this.Scrollbar.CurrentScrollingOffset;

                // The fade zone is half the row height, capped at 18. For example, a 60-high
                // multiline row fades over 18 rather than 30.
                float ySizeOfRectForFade = childBounds.height / 2f;
                if ( ySizeOfRectForFade > 18f )
                    ySizeOfRectForFade = 18f; //just don't make it too high for multiline things                
                if ( this.Scrollbar.CalculateShouldDrawElementAtAll( spriteY, ySizeOfRectForFade, minYForShowing, maxYForShowing ) ) {
                    fadeColor.a = this.Scrollbar.CalculateFadeColorAlpha( spriteY, ySizeOfRectForFade, minYForShowing, maxYForShowing );
                    ZenmevelGUIManager.Instance.DrawSpriteTextViaRenderer( new Rect( spriteX, spriteY + 0f, childBounds.width + 10, childBounds.height + 0f ), rowInfo.DrawnText,
                                                                rowInfo.DrawnFontType, rowInfo.DrawnFontCharacterSize, this.CenterTextHorizontally, this.CenterTextVertically, rowInfo.InnerColor * DrawColor * fadeColor, DrawLayer );
                }
            }

            renderedLines++;
            childYTop += childBounds.height;

            // The hit rectangle is shifted by the same scroll as the text, so clicks and
            // mouseovers match what is drawn. It is stored for every row, including empty and
            // culled ones.
            Rect hitBounds = childBounds;
            if ( !this.NeverShowScrollbar )
                hitBounds.y -= this.Scrollbar.CurrentScrollingOffset;
            rowInfo.LastAdjustedScreenBounds = hitBounds;
            // Mouseover fires during rendering, once per render for each hovered row.
            if ( this.CanReceiveMouseInput && isMouseInBounds && itemMouseoverDelegate != null ) {
                if ( hitBounds.Contains( MousePositionFromTopLeft ) )
                    itemMouseoverDelegate( rowInfo );
            }
        }
        // This adds TopOffsetY again as bottom padding. For example, three 20-high rows with
        // TopOffsetY 12 give 12 + 60 + 12 = 84 when the scrollbar is shown.
        this.LastMaxInnerY += this.TopOffsetY;
    }

    /// <summary>
    /// Left empty, because RenderNonGUI does all the drawing and sets the row hit bounds.
    /// </summary>
    public override void Render( Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft ) {
        //We actually draw in RenderNonGUI            
    }
    #endregion
}
