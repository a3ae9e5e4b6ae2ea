/*
 * Base class for GUI controls: it stores a rectangle relative to a parent, visibility, enable and
 * mouse-input flags, and an optional mouseover callback, and leaves showing, input and drawing to
 * subclasses through abstract hooks. GetBounds turns the stored rectangle into absolute
 * coordinates by offsetting it from the parent's top-left corner. TryMouseoverEvent hit-tests the
 * mouse against absolute bounds and also yields to any expanded dropdown popup that belongs to
 * another control.
 */
using System;
using UnityEngine;

public abstract class AbstractZenmevelControl
{
  public AbstractZenmevelWindow LastDrawnInWindow = null;
  /// <summary>
  /// Position is relative to the parent's top-left corner; only GetBounds converts it to absolute
  /// coordinates.
  /// </summary>
  public Rect childBounds = new Rect( 0f, 0f, 0f, 0f );
  /// <summary>
  /// -1 means no limit; the dropdown popup clips its height so its bottom edge stays at this Y.
  /// </summary>
  public int RestrictExpandedDropdownToBeAboveThisY = -1;
  public bool IsVisible = true;
  public bool IsEnabled = true;
  public bool CanReceiveMouseInput = true;

  private ZenmevelControlMouseoverDelegate mouseoverDelegate = null;

  protected AbstractZenmevelControl( )
  {
  }

  public void SetBounds( Rect NewBounds )
  {
    this.childBounds = NewBounds;
  }
  public void SetWidth( float NewWidth )
  {
    this.childBounds.width = NewWidth;
  }
  public void SetHeight( float NewHeight )
  {
    this.childBounds.height = NewHeight;
  }
  protected Rect GetBounds( Rect ParentZenmevelRectangle )
  {
    // Only the position is offset, not the size: with the parent at (100,50), a child rect of
    // (10,20,80,30) becomes (110,70,80,30).
    return new Rect( ParentZenmevelRectangle.xMin + this.childBounds.xMin,
                     ParentZenmevelRectangle.yMin + this.childBounds.yMin,
                     this.childBounds.width,
                     this.childBounds.height );
  }

  public void SetMouseoverDelegate( ZenmevelControlMouseoverDelegate NewMouseoverDelegate )
  {
    this.mouseoverDelegate = NewMouseoverDelegate;
  }
  protected bool TryMouseoverEvent( Rect AbsoluteControlBounds, Vector3 MousePositionFromTopLeft, bool CountAsClickableElement )
  {
    // Returns false when the mouse is outside the bounds, or when another control's expanded
    // dropdown covers the mouse, so controls under a popup do not react to hovering.
    if ( !AbsoluteControlBounds.Contains( MousePositionFromTopLeft ) )
      return false;
    else if ( ZenmevelGUIManager.Instance.ExpandedDropdown != null
              && ZenmevelGUIManager.Instance.ExpandedDropdown
                 != this
              && ZenmevelGUIManager.Instance.ExpandedDropdownWindowBounds.Contains( MousePositionFromTopLeft ) )
    {
      //don't do ANY mouseover event if we're behind a different window's panel
      return false;
    }
    else
    {
      // On a hit the result is true whether or not a delegate is set; the clickable flag is raised
      // only when the caller asks for it.
      if ( CountAsClickableElement )
        Game.Instance.MouseCursorWasOverClickableElementSinceLastCheck =
          true;
      if ( this.mouseoverDelegate == null )
        return true;
      else
      {
        this.mouseoverDelegate();
        return true;
      }
    }
  }

  public abstract void OnPreShow( );
  public abstract void OnInput( Vector3 MousePositionFromTopLeft );
  public abstract void Render( Rect ParentZenmevelRectangle,
                               Vector2 EffectiveScrollPosition,
                               Vector3 MousePositionFromTopLeft );

  public abstract void RenderNonGUI( UnityRenderer R,
                                     DrawLayer DrawLayer,
                                     Color DrawColor,
                                     Rect ParentBounds,
                                     Vector2 EffectiveScrollPosition,
                                     Vector3 MousePositionFromTopLeft );
}
