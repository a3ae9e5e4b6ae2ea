/*
 * A GUI button control that draws itself and turns mouse or keyboard-confirm presses into queued
 * click delegates. RenderNonGUI draws, in order: a nine-part background, the underlay, the middle
 * image, the main text, the overlay image and the overlay text. It also stores the screen bounds
 * that OnInput later hit-tests against, so clicks only register after at least one render. Text
 * layout is cached in draw offsets, where an X of -100000 marks them stale. The setters reset that
 * marker, and the next render measures again. The click delegate is handed to ZenmevelGUIManager
 * to call, not invoked here.
 */
using System;
using UnityEngine;

public class ZenmevelButton : AbstractZenmevelControl
{
    /// <summary>
    /// Declared with new, these constants hide same-named members of the base control for code that
    /// reaches them through this type.
    /// </summary>
    public new const int DEFAULT_TAB_WIDTH = 140;
    public new const int DEFAULT_TAB_HEIGHT = 26;
    public new const int DEFAULT_LINE_HEIGHT = 26;

    public new const int DEFAULT_FULL_BUTTON_WIDTH = 190;
    public new const int DEFAULT_FULL_BUTTON_HEIGHT = 40;

    public const int FREESTANDING_SPACER_X = 45;
    public const int FREESTANDING_SPACER_Y = 15;

    public const int FREESTANDING_LARGE_WIDTH = 200;
    public const int FREESTANDING_LARGE_HEIGHT = 60;

    public const int FREESTANDING_SMALL_WIDTH = 134;
    public const int FREESTANDING_SMALL_HEIGHT = 44;

    private String text = null;
    /// <summary>
    /// Filled by RenderNonGUI with the wrapped form of text, and only read while
    /// IsMainTextWordWrapped is true.
    /// </summary>
    private String wordWrappedText = null;

    public IGameImage UnderlayImage;
    public IGameImage UnderlayImageToUseWhenHighlighted;

    public IGameImage MiddleImage;

    public IGameImage OverlayImage;
    public IGameImage OverlayImageToUseWhenHighlighted;
    
    private String overlayText = "";

    public Color OverlayTextColor = ColorMath.MenuTextColor;
    public ZenmevelPoint OverlayTextOffset = ZenmevelPoint.Create(0, 0);

    /// <summary>
    /// An X of -100000 means the overlay text must be measured and centred again on the next
    /// render.
    /// </summary>
    private ZenmevelPoint OverlayFontDrawOffset = ZenmevelPoint.Create(-100000, -100000);
    private ZenmevelSize OverlayTextSize = ZenmevelSize.Create(0, 0);

    public BitmapFontType OverlayFontType = BitmapFontType.SommetBlackOutline;
    public float OverlayCharacterSize = 14f;

    public ZenmevelPoint UnderlayImageOffset = ZenmevelPoint.Create(0, 0);
    public ZenmevelPoint UnderlayImageToUseWhenHighlightedOffset = ZenmevelPoint.Create(0, 0);

    public Boolean IsMiddleImageCentered = true;
    public ZenmevelPoint MiddleImageOffset = ZenmevelPoint.Create(0, 0);

    public ZenmevelPoint OverlayImageOffset = ZenmevelPoint.Create(0, 0);
    public Boolean OverlayImageCenterBeforeOffset = false;

    public Boolean SkipAllDrawing = false;
    public Boolean IsMainTextWordWrapped = false;

    public Color DiffuseColor = Color.white;

    /// <summary>
    /// The highlighted style is used while the button has keyboard focus, and the unselected style
    /// otherwise.
    /// </summary>
    public Sprite9PartMeshDefinition SelectedStyle = Game.defButtonHighlighted;
    public Sprite9PartMeshDefinition UnselectedStyle = Game.defButton;

    public Color TextColor = ColorMath.MenuTextColor;
    public ZenmevelPoint TextOffset = ZenmevelPoint.Create(0, 0);
    public Boolean IsMainTextCentered = true;

    private ZenmevelPoint FontDrawOffset = ZenmevelPoint.Create(-100000, -100000);
    private ZenmevelSize TextSize = ZenmevelSize.Create(0, 0);

    public BitmapFontType FontType = BitmapFontType.SommetBlackOutline;
    public Single CharacterSize = 14f;

    /// <summary>
    /// Selects the repeat branch of OnInput, which ignores keyboard confirm and plays no sound.
    /// </summary>
    public Boolean IsRepeatButton = false;
    /// <summary>
    /// Set on a press. While true, the mouse-down test below refuses to start another press.
    /// </summary>
    public Boolean IsMouseDown = false;
    private ZenmevelButtonClickDelegate clickDelegate = null;
    public Boolean OmitActualButtonAndMouseSupport = false;

    public ZenmevelButton()
        : base()
    {

    }

    /// <summary>
    /// Resets the cached offset so the next render measures again with the new font and size.
    /// </summary>
    public void SetFont( BitmapFontType NewFontType, float NewCharacterSize )
    {
        this.FontType = NewFontType;
        this.CharacterSize = NewCharacterSize;

        this.FontDrawOffset = ZenmevelPoint.Create(-100000, -100000);
    }
    public String GetText()
    {
        return this.text;
    }
    /// <summary>
    /// Resetting the offset also clears the cached wrap, so the next render wraps the new text.
    /// </summary>
    public void SetText( String NewText )
    {
        this.text = NewText;

        this.FontDrawOffset = ZenmevelPoint.Create(-100000, -100000);
    }
    public void SetOverlayText(String NewText)
    {
        this.overlayText = NewText;

        this.OverlayFontDrawOffset = ZenmevelPoint.Create(-100000, -100000);
    }
    public void RevertTextColorToDefault()
    {
        this.TextColor = ColorMath.AlmostWhite;
    }
    /// <summary>
    /// Clears any press left over from the last time the button was shown, so the first mouse down
    /// can start a new one.
    /// </summary>
    public override void OnPreShow()
    {
        this.IsMouseDown = false;
    }
    /// <summary>
    /// Decides whether this input frame starts a press, consumes the mouse event if so, queues the
    /// click delegate, and finally reports the mouseover state.
    /// </summary>
    public override void OnInput( Vector3 MousePositionFromTopLeft )
    {
        Boolean MouseWouldStart;

        // Repeat buttons respond only to a fresh mouse down inside the last rendered bounds.
        if ( this.IsRepeatButton )
        {
            MouseWouldStart = false;
            if (!this.OmitActualButtonAndMouseSupport)
            {
                if (ZenmevelMouseInput.Instance.ExtendedUseEvent.isMouse &&
                    //tap OK for this check, since we don't return unless the mouse is down
                    ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.mouseDown
                    && !IsMouseDown)
                    MouseWouldStart = lastAdjustedScreenBounds.Contains(MousePositionFromTopLeft);
            }

            //for buttons, when you are not enabled, we don't consume the event
            //both because we want hotkeyed buttons to do nothing, and because
            //we definitely would like the hotkey priority system on later to run (between the command layer and
            //the actual world layer)
            MouseWouldStart = IsEnabled && CanReceiveMouseInput && MouseWouldStart;

            if ( MouseWouldStart )
            {
                //consume the event, so nothing beneath has a chance at it afterward
                ZenmevelMouseInput.Instance.ConsumeMouseDownEvent();

                IsMouseDown = true;
                if ( this.clickDelegate  != null )
                {
                    ZenmevelGUIManager.Instance.SetClickDelegateToBeCalled( this.clickDelegate );
                }

                // If the event's type reads as used after consuming, the press is released at
                // once, so the next mouse down can fire again.
                if (ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.used)
                {
                    IsMouseDown = false;
                }
            }
        }
        else
        {
            // The non-repeat path also accepts a keyboard confirm and gives sound feedback.
            MouseWouldStart = false;

            if (!this.OmitActualButtonAndMouseSupport)
            {
                if (ZenmevelMouseInput.Instance.ExtendedUseEvent.isMouse &&
                    //tap OK for this check, since we don't return unless the mouse is down
                    ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.mouseDown
                    && !IsMouseDown)
                    MouseWouldStart = lastAdjustedScreenBounds.Contains(MousePositionFromTopLeft);
            }

            MouseWouldStart = CanReceiveMouseInput && MouseWouldStart;

            // A keyboard confirm aimed at this button counts as a press even without the mouse.
            // Clearing the field makes it fire only once. It still goes through the IsEnabled
            // check that follows.
            if (ZenmevelGUIManager.Instance.ControlLastReceivingKeyboardConfirmPress == this)
            {
                MouseWouldStart = true;
                ZenmevelGUIManager.Instance.ControlLastReceivingKeyboardConfirmPress = null;
            }

            if ( IsEnabled == false )
                MouseWouldStart = false;

            // The event is also consumed while the button is held, so controls beneath it don't
            // receive it during the press.
            if (MouseWouldStart || IsMouseDown )
            {
                ZenmevelMouseInput.Instance.ConsumeMouseDownEvent();
            }
            if (MouseWouldStart)
            {
                IsMouseDown = true;

                // With no delegate set, the press plays Buzz instead of ButtonClick and queues
                // nothing.
                if (this.clickDelegate != null)
                {
                    Game.Instance.PlaySound("ButtonClick", SoundType.Interface);
                    ZenmevelGUIManager.Instance.SetClickDelegateToBeCalled(this.clickDelegate);
                }
                else
                    Game.Instance.PlaySound("Buzz", SoundType.Interface);
            }
            else if ( ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.mouseUp )
            {
                IsMouseDown = false;
            }
        }

        // Reported as clickable only when the button takes mouse input, is enabled and has a
        // delegate.
        TryMouseoverEvent( lastAdjustedScreenBounds, MousePositionFromTopLeft, CanReceiveMouseInput && IsEnabled && clickDelegate != null);
    }

    /// <summary>
    /// Holds the screen bounds from the most recent render. It stays a zero-sized default Rect
    /// until the first render, so Contains finds no hit before then.
    /// </summary>
    Rect lastAdjustedScreenBounds = default( Rect );

    public override void RenderNonGUI( UnityRenderer R, DrawLayer DrawLayer, Color DrawColor, Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft )
    {
        if ( SkipAllDrawing )
            return;

        // White is skipped because multiplying by it would leave the colour unchanged.
        if ( DiffuseColor != Color.white )
            DrawColor *= DiffuseColor;

        // Registration happens on every render, which ties input handling to the layer the button
        // was drawn in.
        DelayedRenderer.RegisterControlForInputInLayer(DrawLayer, this);

        Rect AdjustedScreenBounds = this.GetBounds( ParentBounds );

        this.lastAdjustedScreenBounds = AdjustedScreenBounds;

        Boolean Highlighted;
        // Highlighting follows keyboard focus only. Mouse hover does not change the style.
        if (ZenmevelGUIManager.Instance.GetDoesThisControlHaveKeyboardFocus(this))
            Highlighted = true;
        else
            Highlighted = false;
        Sprite9PartMeshDefinition Style = ((Highlighted) ? this.SelectedStyle : this.UnselectedStyle);

        // A null style skips the background while the images and text are still drawn.
        if ( Style != null )
            R.Draw9PartSprite(Style, 
                Mathf.RoundToInt(AdjustedScreenBounds.x), 
                Mathf.RoundToInt(AdjustedScreenBounds.y), 
                Mathf.RoundToInt(AdjustedScreenBounds.width),
                Mathf.RoundToInt(AdjustedScreenBounds.height), 
                true, DrawIn.ScreenUnits, DrawColor, DrawLayer);

        IGameImage Underlay;
        ZenmevelPoint UnderlayOffset;

        if ( Highlighted )
        {
            Underlay = UnderlayImageToUseWhenHighlighted;
            UnderlayOffset = UnderlayImageToUseWhenHighlightedOffset;
        }
        else
        {
            Underlay = UnderlayImage;
            UnderlayOffset = UnderlayImageOffset;
        }

        float x, y;
        if ( Underlay != null )
        {
            x = UnderlayOffset.X;
            y = UnderlayOffset.Y;

            //DO NOT MOVE
            //
            //we specifically have the control instead of the child bounds here, because we're drawing
            //inside the control space
            Game.Instance.renderer.DrawImage(
                Underlay, 
                Mathf.RoundToInt(AdjustedScreenBounds.x + x), 
                Mathf.RoundToInt(AdjustedScreenBounds.y + y),
                DrawFrom.UpperLeftScreen, DrawLayer);
        }

        if ( MiddleImage != null )
        {
            // Centring uses childBounds, but the position is added to AdjustedScreenBounds. For
            // example, a child width of 100 and a sprite width of 40 give x=30 before
            // MiddleImageOffset.
            x = ( this.IsMiddleImageCentered ? ( this.childBounds.width / 2f ) - ( MiddleImage.SpriteWidth / 2 ) : 0 ) + MiddleImageOffset.X;
            y = (this.IsMiddleImageCentered ? (this.childBounds.height / 2f) - (MiddleImage.SpriteHeight / 2) : 0) + MiddleImageOffset.Y;
            Game.Instance.renderer.DrawImage(MiddleImage, 
                Mathf.RoundToInt(AdjustedScreenBounds.x + x),
                Mathf.RoundToInt(AdjustedScreenBounds.y + y),
                DrawFrom.UpperLeftScreen, DrawLayer);
        }

        String Text;

        if (this.text != null && this.text.Length > 0)
        {
            Text = this.IsMainTextWordWrapped ? this.wordWrappedText : this.text;
            // Measuring runs only when the offset is stale, after SetText, SetFont or on the first
            // render.
            if ( this.FontDrawOffset.X == -100000 )
            {
                if ( this.IsMainTextWordWrapped )
                {
                    //restore it to the unwrapped text
                    Text = this.text;
                    //wrap the text
                   
                    //We subtract 10 on the right and 10 on the left, so that the TextOffset is relative to things
                    this.TextSize = Game.Instance.renderer.MeasureAndWordWrapSpriteText( ref Text,
                        Mathf.RoundToInt(AdjustedScreenBounds.width) - 20,
                        this.FontType, this.CharacterSize );

                    this.wordWrappedText = Text;
                    // Vertical centring always applies, and horizontal centring only when
                    // IsMainTextCentered is set. Because TextOffset is subtracted here and added
                    // again at draw time, the net shift is half of it: width 190, text 90 and
                    // offset 10 give 45+10, so 55.
                    this.FontDrawOffset = ZenmevelPoint.Create(
                        this.IsMainTextCentered ? (Int32)Mathf.Round((this.childBounds.width - this.TextOffset.X - this.TextSize.Width) / 2f) : 0,
                        (Int32)Mathf.Round((this.childBounds.height - this.TextOffset.Y - this.TextSize.Height) / 2f));
                }
                else
                {
                    // The unwrapped text is measured as one run, using the same centring formula
                    // as the wrapped case.
                    this.TextSize = Game.Instance.renderer.MeasureSpriteText( Text, this.FontType, this.CharacterSize );

                    this.FontDrawOffset = ZenmevelPoint.Create(
                        this.IsMainTextCentered ? (Int32)Mathf.Round((this.childBounds.width - this.TextOffset.X - this.TextSize.Width) / 2f) : 0, 
                        (Int32)Mathf.Round((this.childBounds.height - this.TextOffset.Y - this.TextSize.Height) / 2f));
                }
            }
            Game.Instance.renderer.DrawSpriteText(Text,
                (Int32)Mathf.Round(AdjustedScreenBounds.x + this.FontDrawOffset.X + this.TextOffset.X),
                (Int32)Mathf.Round(AdjustedScreenBounds.y + this.FontDrawOffset.Y + this.TextOffset.Y),
                this.CharacterSize, this.TextColor, this.FontType, DrawIn.ScreenUnits, DrawLayer);
        }

        IGameImage Overlay = this.OverlayImage;
        // Falls back to the normal overlay when no highlighted overlay is set.
        if ( Highlighted && OverlayImageToUseWhenHighlighted != null )
            Overlay = OverlayImageToUseWhenHighlighted;
        if ( Overlay != null )
        {
            x = OverlayImageOffset.X;
            y = OverlayImageOffset.Y;

            // Centres on childBounds first, then applies OverlayImageOffset on top.
            if (this.OverlayImageCenterBeforeOffset)
            {
                x += (this.childBounds.width / 2f) - (Overlay.SpriteWidth / 2);
                y += (this.childBounds.height / 2f) - (Overlay.SpriteHeight / 2);
            }

            //DO NOT MOVE
            //
            //we specifically have the control instead of the child bounds here, because we're drawing
            //inside the control space
            Game.Instance.renderer.DrawImage(Overlay, 
                Mathf.RoundToInt(AdjustedScreenBounds.x + x), 
                Mathf.RoundToInt(AdjustedScreenBounds.y + y),
                DrawFrom.UpperLeftScreen, DrawLayer);
        }

        if (this.overlayText != null && this.overlayText.Length > 0)
        {
            Text = this.overlayText;
            // Overlay text is always centred on both axes. OverlayTextOffset is added only at draw
            // time, so it shifts the text by its full amount.
            if (this.OverlayFontDrawOffset.X == -100000)
            {
                this.OverlayTextSize = Game.Instance.renderer.MeasureSpriteText(Text, this.OverlayFontType, this.OverlayCharacterSize);

                this.OverlayFontDrawOffset = ZenmevelPoint.Create(
                    (Int32)Mathf.Round((this.childBounds.width - this.OverlayTextSize.Width) / 2f), 
                    (Int32)Mathf.Round((this.childBounds.height - this.OverlayTextSize.Height) / 2f));
            }
            Game.Instance.renderer.DrawSpriteText(Text, (Int32)Mathf.Round(AdjustedScreenBounds.x + this.OverlayFontDrawOffset.X + this.OverlayTextOffset.X), (Int32)Mathf.Round(AdjustedScreenBounds.y + this.OverlayFontDrawOffset.Y + this.OverlayTextOffset.Y), this.OverlayCharacterSize, this.OverlayTextColor, this.OverlayFontType, DrawIn.ScreenUnits, DrawLayer);
        }
    }

    /// <summary>
    /// Passing null makes non-repeat presses buzz and stops the mouseover from reporting the button
    /// as clickable.
    /// </summary>
    public void SetClickDelegate(ZenmevelButtonClickDelegate NewClickDelegate)
    {
        this.clickDelegate = NewClickDelegate;
    }

    /// <summary>
    /// Does nothing. All drawing for this control happens in RenderNonGUI.
    /// </summary>
    public override void Render( Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft )
    {
        return;
    }
}
