/*
 * A clickable on/off box with a text label. RenderNonGUI draws the image that matches the state,
 * records the drawn bounds and registers the control for input. OnInput hit-tests later clicks
 * against those stored bounds. A hit flips the state and asks the changed delegate, which can
 * reject the change and revert it.
 */
using UnityEngine;
using System;

/// <summary>
/// Same basic concept as an AbstractZenmevelButton, but with different visuals
/// </summary>
public class ZenmevelToggle : AbstractZenmevelControl
{
    /// <summary>
    /// Set by RenderNonGUI, so before the first render, clicks are tested against an empty Rect.
    /// </summary>
    private Rect lastAdjustedScreenBounds;
    
    private bool isOn = false;
    private string labelText = "";
    
    /// <summary>
    /// Returning false rejects the new state.
    /// </summary>
    private ZenmevelToggleChangedDelegate changedDelegate = null;

    /// <summary>
    /// Set on a hit and cleared on mouse-up; while it is set, further mouse-downs do not count and
    /// mouse events are consumed. OnPreShow clears it.
    /// </summary>
    private bool IsMouseDown = false;

    public ZenmevelToggle()
    {

    }

    public void SetIsOn( bool NewValue )
    {
        this.isOn = NewValue;
    }
    public bool GetIsOn()
    {
        return this.isOn;
    }


    public void SetLabelText( String NewLabelText )
    {
        this.labelText = NewLabelText;
    }

    public void SetChangedDelegate( ZenmevelToggleChangedDelegate NewChangedDelegate )
    {
        this.changedDelegate = NewChangedDelegate;
    }

    public override void OnPreShow()
    {
        IsMouseDown = false;
    }

    public override void OnInput(Vector3 MousePositionFromTopLeft)
    {
        if (!IsVisible)
            return;

        bool hasHitButton = false;
        if (ZenmevelMouseInput.Instance.ExtendedUseEvent.isMouse && ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.MouseDown && !IsMouseDown)
            hasHitButton = this.lastAdjustedScreenBounds.Contains( MousePositionFromTopLeft );

        hasHitButton = this.CanReceiveMouseInput ? hasHitButton : false;
        // A keyboard confirm counts as a click only once, because the manager's field is cleared,
        // and it is still blocked when the control is disabled.
        if (ZenmevelGUIManager.Instance.ControlLastReceivingKeyboardConfirmPress == this)
        {
            hasHitButton = true;
            ZenmevelGUIManager.Instance.ControlLastReceivingKeyboardConfirmPress = null;
        }

        hasHitButton = this.IsEnabled ? hasHitButton : false;

        if (hasHitButton || IsMouseDown)
            ZenmevelMouseInput.Instance.ConsumeMouseDownEvent();

        if (hasHitButton)
        {
            IsMouseDown = true;
            // From off: if the delegate returns false, the state goes back to off with the Buzz
            // sound; if it returns true or there is no delegate, the state stays on with the click
            // sound.
            this.isOn = !this.isOn;
            bool success = false;

            if (changedDelegate != null)
            {
                if (!changedDelegate(this.isOn))
                {
                    success = true;
                    this.isOn = !this.isOn;
                    Game.Instance.PlaySound( "Buzz", SoundType.Interface );
                }
            }
            if (!success)
                Game.Instance.PlaySound( "ButtonClick", SoundType.Interface );
        }
        else
            if (ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.MouseUp)
                IsMouseDown = false;
        this.TryMouseoverEvent(this.lastAdjustedScreenBounds, MousePositionFromTopLeft, this.CanReceiveMouseInput && IsEnabled);
    }

    public override void RenderNonGUI(UnityRenderer R, DrawLayer DrawLayer, Color DrawColor, Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft)
    {
        DelayedRenderer.RegisterControlForInputInLayer(DrawLayer, this);

        Rect ScreenRect = this.GetBounds(ParentBounds);
        this.lastAdjustedScreenBounds = ScreenRect;

        //we don't account for a pressed button, because there isn't one

        R.DrawImage(this.isOn ? Game.guiToggleOn : Game.guiToggle, Mathf.RoundToInt(ScreenRect.x), Mathf.RoundToInt(ScreenRect.y),
            DrawFrom.UpperLeftScreen, DrawLayer);

        // The label is drawn 20 px to the right of the box's left edge, at size 14, tinted by
        // DrawColor.
        if (this.labelText != null && this.labelText != "")
        {
            R.DrawSpriteText(
                this.labelText,
                Mathf.RoundToInt(ScreenRect.x + 20),
                Mathf.RoundToInt(ScreenRect.y),
                14,
                ColorMath.MenuTextColor * DrawColor,
                BitmapFontType.SommetLight,
                DrawIn.ScreenUnits,
                DrawLayer
            );
        }
    }

    /// <summary>
    /// Empty: all drawing for this control happens in RenderNonGUI.
    /// </summary>
    public override void Render(Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft)
    {
    }
}
