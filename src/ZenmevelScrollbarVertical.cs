/*
 * Draws a vertical scrollbar track and thumb near the right edge of the parent bounds, and lets
 * the user drag the thumb to set CurrentScrollingOffset within 0 to MaxScrollingOffset.
 * RenderNonGUI records the input hit rectangle and the thumb's travel length, and OnInput relies
 * on both, so dragging works only after a render with a positive maximum offset. Two helpers let a
 * scrolling container decide whether an element near the visible area's edges is drawn at all and
 * how strongly it fades. Render is empty; all drawing happens in RenderNonGUI.
 */
using System;
using UnityEngine;

public class ZenmevelScrollbarVertical : AbstractZenmevelControl
{
    public bool IsMouseDown = false;
    public float CurrentScrollingOffset = 0f;
    public float MaxScrollingOffset = 0f;
    public bool DidRenderOnLastAttempt = false;
    private Vector3 dragStartMousePositionFromTopLeft;
    private float dragStartCurrentScrollingOffset;
    private float lastMaxThumbOffset = 0f;
    private Rect lastAdjustedScreenBoundsForInput;

    public ZenmevelScrollbarVertical() : base() {
        // Fixed width 2 and top inset 6; x and height are recomputed from the parent on each
        // render.
        childBounds.width = 2f;
        childBounds.y = 6f;
    }

    public override void OnPreShow() {
        IsMouseDown = false;
    }

    public override void OnInput( Vector3 MousePositionFromTopLeft ) {
        if ( !IsEnabled || !IsVisible ) return;
        // Nothing to scroll, so no drag can start.
        if ( MaxScrollingOffset <= 0 ) return;
        // A drag starts only on a mouse-down inside the widened hit rectangle stored by the last
        // render.
        if ( ZenmevelMouseInput.Instance.ExtendedUseEvent.isMouse && ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.MouseDown && !IsMouseDown && lastAdjustedScreenBoundsForInput.Contains( MousePositionFromTopLeft ) ) {
            IsMouseDown = true;
            dragStartMousePositionFromTopLeft = MousePositionFromTopLeft;
            dragStartCurrentScrollingOffset = CurrentScrollingOffset;
        }
        if ( ZenmevelMouseInput.Instance.ExtendedUseEvent.isMouse && ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.MouseUp && IsMouseDown ) IsMouseDown = false;
        if ( IsMouseDown ) {
            float yDiff = MousePositionFromTopLeft.y - dragStartMousePositionFromTopLeft.y;
            // Mouse travel is scaled by content offset over thumb travel. With lastMaxThumbOffset
            // 100 and MaxScrollingOffset 400, moving 25 px down adds 100 to the offset recorded
            // when the drag began.
            CurrentScrollingOffset = dragStartCurrentScrollingOffset + ( yDiff * 1f ) / lastMaxThumbOffset * MaxScrollingOffset;
            if ( CurrentScrollingOffset < 0 ) CurrentScrollingOffset = 0;
            if ( CurrentScrollingOffset > MaxScrollingOffset ) CurrentScrollingOffset = MaxScrollingOffset;
            // The mouse-down event is consumed on every frame of a drag.
            ZenmevelMouseInput.Instance.ConsumeMouseDownEvent();
        }
    }

    public override void RenderNonGUI( UnityRenderer R, DrawLayer DrawLayer, Color DrawColor, Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft ) {
        DidRenderOnLastAttempt = false;
        if ( !IsEnabled || !IsVisible ) return;
        // The offset is clamped before the early return, so it stays in range even when the bar is
        // not drawn.
        if ( CurrentScrollingOffset > MaxScrollingOffset ) CurrentScrollingOffset = MaxScrollingOffset;
        if ( CurrentScrollingOffset < 0 ) CurrentScrollingOffset = 0;
        if ( MaxScrollingOffset <= 0 || ParentBounds.height <= 0 ) return;

        // Places the track 6 px in from the parent's right edge, inset 6 px at both top and
        // bottom.
        childBounds.x = ( ParentBounds.width - childBounds.width ) - 6f;
        childBounds.height = ParentBounds.height - 6f - 6f;

        Rect finalBounds = GetBounds( ParentBounds );
        lastAdjustedScreenBoundsForInput = finalBounds;
        // The hit rectangle reaches 6 px past each side, which makes the narrow bar easier to
        // grab.
        lastAdjustedScreenBoundsForInput.x -= 6f;
        lastAdjustedScreenBoundsForInput.width += 6f + 6f;

        R.Draw9PartSprite( Game.defVerticalScrollbar, Mathf.RoundToInt( finalBounds.x ), Mathf.RoundToInt( finalBounds.y ), Mathf.RoundToInt( finalBounds.width ), Mathf.RoundToInt( finalBounds.height ), true, DrawIn.ScreenUnits, DrawColor, DrawLayer );

        finalBounds.y += 1f;
        finalBounds.height -= 1f + 1f;
        finalBounds.width -= 1f;

        // The thumb's share of the track is the visible height over visible plus hidden height:
        // parent height 200 and MaxScrollingOffset 600 give 0.25, a quarter of the track.
        float thumbLengthPercentage = ParentBounds.height / ( MaxScrollingOffset + ParentBounds.height );
        float thumbHeight = finalBounds.height * thumbLengthPercentage;
        lastMaxThumbOffset = finalBounds.height - thumbHeight;
        // The thumb sits in proportion to the offset, at the bottom of its travel when the offset
        // equals MaxScrollingOffset.
        float thumbOffsetFromTopOfScrollbar = lastMaxThumbOffset * ( CurrentScrollingOffset / MaxScrollingOffset );
        if ( thumbOffsetFromTopOfScrollbar > lastMaxThumbOffset ) thumbOffsetFromTopOfScrollbar = lastMaxThumbOffset;
        R.Draw9PartSprite( Game.defVerticalScrollbarThumb, Mathf.RoundToInt( finalBounds.x ), Mathf.RoundToInt( finalBounds.y + thumbOffsetFromTopOfScrollbar ), Mathf.RoundToInt( finalBounds.width ), Mathf.RoundToInt( thumbHeight ), true, DrawIn.ScreenUnits, DrawColor, DrawLayer );

        DidRenderOnLastAttempt = true;
    }

    public bool CalculateShouldDrawElementAtAll( float buttonRectY, float HalfHeight, float MinScrollingAreaY, float MaxScrollingAreaY ) {
        // True when the span from buttonRectY - HalfHeight to buttonRectY + HalfHeight overlaps
        // the open interval from MinScrollingAreaY to MaxScrollingAreaY.
        return ( ( buttonRectY + HalfHeight ) > MinScrollingAreaY && ( buttonRectY - HalfHeight ) < MaxScrollingAreaY );
    }

    public float CalculateFadeColorAlpha( float buttonRectY, float HalfHeight, float MinScrollingAreaY, float MaxScrollingAreaY ) {
        // Alpha fades linearly over HalfHeight past an edge. At the top, with HalfHeight 10, Min
        // 100 and y 95, it is (10 - 5) / 10 = 0.5. At the bottom the span is y to y + 2 *
        // HalfHeight, so with Max 300 and y 285 it also gives 0.5.
        if ( buttonRectY < MinScrollingAreaY )
            return ( HalfHeight - ( MinScrollingAreaY - buttonRectY ) ) / HalfHeight;
        else if ( buttonRectY + HalfHeight + HalfHeight > MaxScrollingAreaY )
            return ( HalfHeight - ( ( buttonRectY + HalfHeight + HalfHeight ) - MaxScrollingAreaY ) ) / HalfHeight;
        else
            return 1f;
    }

    public override void Render( Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft ) {
    }
}
