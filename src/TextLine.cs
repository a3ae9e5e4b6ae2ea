/*
 * Holds one line of bitmap-font text together with its colour, display-timing flags, mouseover and
 * click callbacks, and a measured size. Both constructors and SetDrawnText compute TextSize the
 * same way. Empty text gets a fixed size of 0 by 24. Otherwise the renderer measures the text,
 * word-wrapping it to MaxTextWidth when that is positive, and vertical padding is then added.
 */
using System;
using UnityEngine;

public class TextLine
{
    /// <summary>
    /// With padding at zero, the Height additions below add nothing. A positive value would pad
    /// each line at the top and bottom.
    /// </summary>
    public const int TextPadding = 0;
    public const int TextPadding2x = TextPadding * 2;

    public string DrawnText;
    public BitmapFontType DrawnFontType;
    public float DrawnFontCharacterSize;
    public Color InnerColor;
    /// <summary>
    /// The first constructor keeps this default of 750, so it always wraps. The second constructor
    /// takes a width, and a value of zero or less there measures without wrapping.
    /// </summary>
    public int MaxTextWidth = 750;
    public bool IsNew = false;
    public bool IsDisplayUntilSet = false;
    /// <summary>
    /// Initialized to the moment the line is constructed.
    /// </summary>
    public DateTime DisplayUntil = DateTime.Now;
    public ZenmevelSize TextSize;
    public Rect LastAdjustedScreenBounds;

    public ZenmevelControlMouseoverDelegate MouseoverDelegate = null;
    public ZenmevelButtonClickDelegate ClickDelegate = null;

    public TextLine( string DrawnText, BitmapFontType DrawnFontType, float DrawnFontCharacterSize, Color InnerColor )
    {
        this.DrawnText = DrawnText;
        this.DrawnFontType = DrawnFontType;
        this.DrawnFontCharacterSize = DrawnFontCharacterSize;
        this.InnerColor = InnerColor;

        // Empty text skips the renderer and reserves 24 units of height, so a blank line still
        // takes up space.
        if (this.DrawnText == "")
        {
            this.TextSize = ZenmevelSize.Create( 0, 24 );
        }
        else
        {
            // The text is passed by ref, so this call can rewrite DrawnText. The returned size
            // belongs to the text as stored afterward.
            if ( this.MaxTextWidth > 0 )
                this.TextSize = Game.Instance.renderer.MeasureAndWordWrapSpriteText( ref this.DrawnText, this.MaxTextWidth, this.DrawnFontType, this.DrawnFontCharacterSize );
            else
                this.TextSize = Game.Instance.renderer.MeasureSpriteText( this.DrawnText, this.DrawnFontType, this.DrawnFontCharacterSize );
        }

        // Padding is added after measuring, so TextSize covers the text plus both margins.
        this.TextSize.Height += TextPadding2x;
    }

    public TextLine( string DrawnText, BitmapFontType DrawnFontType, float DrawnFontCharacterSize, Color InnerColor, int MaxTextWidth )
    {
        this.DrawnText = DrawnText;
        this.DrawnFontType = DrawnFontType;
        this.DrawnFontCharacterSize = DrawnFontCharacterSize;
        this.InnerColor = InnerColor;
        this.MaxTextWidth = MaxTextWidth;

        if ( this.DrawnText == "" )
        {
            this.TextSize = ZenmevelSize.Create( 0, 24 );
        }
        else
        {
            if ( this.MaxTextWidth > 0 )
                this.TextSize = Game.Instance.renderer.MeasureAndWordWrapSpriteText( ref this.DrawnText, this.MaxTextWidth, this.DrawnFontType, this.DrawnFontCharacterSize );
            else
                this.TextSize = Game.Instance.renderer.MeasureSpriteText( this.DrawnText, this.DrawnFontType, this.DrawnFontCharacterSize );
        }


        this.TextSize.Height += TextPadding2x;
    }

    public void SetDrawnText( string NewText )
    {
        // The comparison is against the stored text, which may have been rewritten by wrapping.
        // Passing the caller's original unwrapped string again can therefore still trigger a new
        // measurement.
        if ( this.DrawnText == NewText )
            return;
        this.DrawnText = NewText;

        if ( this.DrawnText == "" )
        {
            this.TextSize = ZenmevelSize.Create( 0, 24 );
        }
        else
        {
            // The current MaxTextWidth, font and character size are used here. Changing those
            // fields on their own does not resize the line until the text itself changes.
            if ( this.MaxTextWidth > 0 )
                this.TextSize = Game.Instance.renderer.MeasureAndWordWrapSpriteText( ref this.DrawnText, this.MaxTextWidth, this.DrawnFontType, this.DrawnFontCharacterSize );
            else
                this.TextSize = Game.Instance.renderer.MeasureSpriteText( this.DrawnText, this.DrawnFontType, this.DrawnFontCharacterSize );
        }

        this.TextSize.Height += TextPadding2x;
    }
}
