using System;
using UnityEngine;

/// <summary>
/// A flexible label class that can show definable text within a bounding box...
/// </summary>
public class ZenmevelDoubleBufferedLabel : AbstractZenmevelControl
{
    public bool ScrollToBottomOnNextDraw = false;
    private BitmapFontType fType;
    private float characterSize;
    public bool CenterHorizontally = false;
    public bool CenterVertically = false;
    private Rect innerRect;
    public Color InnerColor = ColorMath.MenuTextColor;
    private Rect lastAdjustedScreenBounds;

    /// <summary>
    /// Our character buffer may be modified as often as you'd like... but only use it while rendering this one label
    /// </summary>
    public ZenmevelCharacterDoubleBuffer Buffer = new ZenmevelCharacterDoubleBuffer();

    /// <summary>
    /// This is an OPTIONAL graphic.  If it has been set, it is drawn instead of the text
    /// </summary>
    IGameImage image = null;
    public int TextureOffsetX = 0;
    public int TextureOffsetY = 0;
    public ZenmevelPoint TextOffset = ZenmevelPoint.ZeroZeroPoint;
    public Sprite9PartMeshDefinition CustomBoxStyle = null;

    #region Constructor functions
    public void SetFontType( BitmapFontType NewFontType, float NewCharacterSize )
    {
        this.fType = NewFontType;

        this.characterSize = NewCharacterSize;
    }
    #endregion


    #region Get/set functions
    public BitmapFontType FontType { get { return fType; } }
    public float CharacterSize { get { return characterSize; } }

    public IGameImage GetImage()
    {
        return image;
    }

    public void SetImage( IGameImage NewImage )
    {
        this.image = NewImage;
    }
    #endregion

    #region Sizing lifecycle functions
    /// <summary>
    /// Sets the width of the control to fit the buffered string.
    /// </summary>
    public void SizeWidthToString()
    {
        if (Game.Instance.renderer == null) Game.Instance.renderer = new UnityRenderer();

        // Clears the buffer, so the measured string lives only in sizedStringToShow until
        // RenderNonGUI draws it once and then empties it.
        sizedStringToShow = Buffer.GetStringAndResetForNextUpdate();

        //NOTE: we discard Height here
        ZenmevelSize size = Game.Instance.renderer.MeasureSpriteText(sizedStringToShow, fType, characterSize);

        this.childBounds.width = size.Width;
    }

    public ZenmevelSize SizeTextLabel(Rect ParentBounds)
    {
        if (Game.Instance.renderer == null) Game.Instance.renderer = new UnityRenderer();

        //string to show will get applied in rendernongui... but we need to grab it here
        sizedStringToShow = Buffer.GetStringWithoutResettingForNextUpdate();

        // The wrap width is 20 less than the parent's width, e.g. a 500-wide parent wraps at 480.
        ZenmevelSize size = Game.Instance.renderer.MeasureAndWordWrapSpriteText(ref sizedStringToShow, (int)ParentBounds.width - 20, fType, characterSize);

        this.childBounds.width = size.Width;
        this.childBounds.height = size.Height;

        return size;
    }

    public ZenmevelSize SizeTextLabel(Rect ParentBounds, int MinWidth)
    {
        if (Game.Instance.renderer == null) Game.Instance.renderer = new UnityRenderer();

        //string to show will get applied in rendernongui... but we need to grab it here
        sizedStringToShow = Buffer.GetStringWithoutResettingForNextUpdate();

        ZenmevelSize size = Game.Instance.renderer.MeasureAndWordWrapSpriteText(ref sizedStringToShow, (int)ParentBounds.width - 20, fType, characterSize);
        // The minimum only widens the box; the wrapped text inside still breaks at the measured
        // width.
        if (size.Width < MinWidth)
            size.Width = MinWidth;

        this.childBounds.width = size.Width;
        this.childBounds.height = size.Height;

        return size;
    }

    public ZenmevelSize SizeTextLabel(int MinWidth, int MaxWidth)
    {
        if (Game.Instance.renderer == null) Game.Instance.renderer = new UnityRenderer();

        //string to show will get applied in rendernongui... but we need to grab it here
        sizedStringToShow = Buffer.GetStringWithoutResettingForNextUpdate();

        // Unlike the ParentBounds overloads, MaxWidth is used as given, without subtracting 20.
        ZenmevelSize size = Game.Instance.renderer.MeasureAndWordWrapSpriteText(ref sizedStringToShow, MaxWidth, fType, characterSize);
        if (size.Width < MinWidth)
            size.Width = MinWidth;

        this.childBounds.width = size.Width;
        this.childBounds.height = size.Height;

        return size;
    }

    public void SizeToString()
    {
        if (Game.Instance.renderer == null) Game.Instance.renderer = new UnityRenderer();

        sizedStringToShow = Buffer.GetStringAndResetForNextUpdate();

        ZenmevelSize size = Game.Instance.renderer.MeasureSpriteText(sizedStringToShow, fType, characterSize);

        this.childBounds.width = size.Width;
        this.childBounds.height = size.Height;
    }
    #endregion


    /// <summary>
    /// Nothing needed here
    /// </summary>
    public override void OnPreShow()
    {
        //nothing required here
    }

    /// <summary>
    /// Per usual, send any mouseovers you might have...
    /// </summary>
    public override void OnInput( Vector3 MousePositionFromTopLeft )
    {
        TryMouseoverEvent( lastAdjustedScreenBounds, MousePositionFromTopLeft, false );
    }



    string sizedStringToShow = "";
    /// <summary>
    /// Draws the label
    /// </summary>
    public override void RenderNonGUI( UnityRenderer R, DrawLayer DrawLayer, Color DrawColor, Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft )
    {
        // Registers for input before any early exit, so mouseover works even on a frame when
        // nothing is drawn.
        DelayedRenderer.RegisterControlForInputInLayer( DrawLayer, this );
        Rect adjustedScreenBounds = GetBounds( ParentBounds );
        // Kept so OnInput can test the mouse against the bounds from the latest draw.
        this.lastAdjustedScreenBounds = adjustedScreenBounds;
        innerRect = adjustedScreenBounds;

        if ( CustomBoxStyle != null )
            R.Draw9PartSprite( CustomBoxStyle, Mathf.RoundToInt( adjustedScreenBounds.x ), Mathf.RoundToInt( adjustedScreenBounds.y ),
                               Mathf.RoundToInt( adjustedScreenBounds.width ), Mathf.RoundToInt( adjustedScreenBounds.height ), true,
                               DrawIn.ScreenUnits,
                               DrawColor, DrawLayer );

        if ( image == null )
        {
            innerRect.x += TextOffset.X;
            innerRect.y += TextOffset.Y;
            innerRect.width += 10; //text has horizontal offset somehow

            //NOTE: if you call sizetolabel, nothing will end up going in the buffer to show
            //instead, the sizedStringToShow will be used to hold a value
            if ( sizedStringToShow != "" )
            {
                ZenmevelGUIManager.Instance.DrawSpriteTextViaRenderer( innerRect, sizedStringToShow, fType, characterSize, CenterHorizontally, CenterVertically, InnerColor, DrawLayer );
                sizedStringToShow = "";
            }
            else if ( !Buffer.GetIsEmpty() )
            {
                ZenmevelGUIManager.Instance.DrawSpriteTextViaRenderer( innerRect, Buffer.GetStringAndResetForNextUpdate(), fType, characterSize, CenterHorizontally, CenterVertically, InnerColor, DrawLayer );
            }
        }
        else
        {
            if ( CenterHorizontally )
                innerRect.x += ( innerRect.width - image.SpriteWidth ) / 2.0f;

            if ( CenterVertically )
                innerRect.y += ( innerRect.height - image.SpriteHeight ) / 2.0f;

            innerRect.x += TextureOffsetX;
            innerRect.y += TextureOffsetY;
            innerRect.height = image.SpriteHeight;
            innerRect.width = image.SpriteWidth;
            // Images are always drawn in white, whatever the values of InnerColor and DrawColor.
            Game.Instance.renderer.DrawImage( image, Mathf.RoundToInt( innerRect.x ), Mathf.RoundToInt( innerRect.y ), ColorMath.White, ShaderType.Normal, 0, 0, DrawFrom.UpperLeftScreen, DrawLayer );
        }
    }

    public override void Render( Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft ) { }
}
