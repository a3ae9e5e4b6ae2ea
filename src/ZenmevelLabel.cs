/*
 * GUI label control that draws an optional nine-part box, then text, then an optional image, all
 * through the renderer's delayed non-GUI path. Text, font and size are stored together by SetText,
 * and the sizing helpers measure the text or image to set the control's size. RenderNonGUI
 * registers the control for input and stores its screen bounds, which OnInput then uses for
 * mouseover. Render is empty, so all drawing goes through RenderNonGUI.
 */
using UnityEngine;

public class ZenmevelLabel : AbstractZenmevelControl
{
  private string text;
  private BitmapFontType fType;
  private float characterSize;
  public Rect innerRect;
  public bool ScrollToBottomOnNextDraw;
  public bool CenterHorizontally;
  public bool CenterVertically;
  public Color InnerColor;
  public IGameImage Image;
  public int TextureOffsetX;
  public int TextureOffsetY;
  public bool ShouldDrawTextEvenWhenImageNotNull;
  public Sprite9PartMeshDefinition CustomBoxStyle;
  public bool UseTextureScale;
  public float TextureScale;
  public float AllowedOverflowWidthBuffer;
  private Rect lastAdjustedScreenBounds;

  public ZenmevelLabel()
  {
    this.ScrollToBottomOnNextDraw = false;
    this.CenterHorizontally = false;
    this.CenterVertically = false;
    this.InnerColor = ColorMath.MenuTextColor;
    this.Image = null;
    this.TextureOffsetX = 0;
    this.TextureOffsetY = 0;
    this.ShouldDrawTextEvenWhenImageNotNull = false;
    this.CustomBoxStyle = null;
    this.UseTextureScale = false;
    this.TextureScale = 1f;
    this.AllowedOverflowWidthBuffer = 10f;
  }

  /// <summary>
  /// Keeps the current font and size; before any three-argument call these are the field defaults.
  /// </summary>
  public void SetText(string NewText)
  {
    this.SetText(NewText, this.fType, this.characterSize);
  }

  public void SetText(string NewText, BitmapFontType FType, float CharacterSize)
  {
    this.text = NewText;
    this.fType = FType;
    this.characterSize = CharacterSize;
  }

  public void SetSizeToText()
  {
    ZenmevelSize zenmevelSize = Game.Instance.renderer.MeasureSpriteText(this.text, this.fType, this.characterSize);
    this.SetWidth(zenmevelSize.Width);
    this.SetHeight(zenmevelSize.Height);
  }

  public void SetHeightToTextAndWordWrap()
  {
    // The text is word-wrapped in place to the current width, and only the height is then updated.
    this.SetHeight(Game.Instance.renderer.MeasureAndWordWrapSpriteText(ref this.text, this.childBounds.width, this.fType, this.characterSize).Height);
  }

  public string GetText()
  {
    return this.text;
  }

  public BitmapFontType FontType
  {
    get
    {
      return this.fType;
    }
  }

  public float CharacterSize
  {
    get
    {
      return this.characterSize;
    }
  }

  public ZenmevelSize GetTextSize()
  {
    return ZenmevelGUIManager.Instance.MeasureSpriteTextViaRenderer(this.text, this.fType, this.characterSize);
  }

  public void AutosizeToImage()
  {
    // With no image the control collapses to zero size.
    if (this.Image == null)
    {
      this.childBounds.width = 0.0f;
      this.childBounds.height = 0.0f;
    }
    else
    {
      this.childBounds.width = (float) this.Image.SpriteWidth;
      this.childBounds.height = (float) this.Image.SpriteHeight;
    }
  }

  public override void OnPreShow()
  {
  }

  public override void OnInput(Vector3 MousePositionFromTopLeft)
  {
    // Uses the bounds stored by the last RenderNonGUI, so before the first render they are an
    // empty rect.
    this.TryMouseoverEvent(this.lastAdjustedScreenBounds, MousePositionFromTopLeft, false);
  }

  public override void RenderNonGUI(UnityRenderer R, DrawLayer DrawLayer, Color DrawColor, Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft)
  {
    DelayedRenderer.RegisterControlForInputInLayer(DrawLayer, this);
    Rect bounds = this.GetBounds(ParentBounds);
    this.lastAdjustedScreenBounds = bounds;
    if (this.CustomBoxStyle != null)
      R.Draw9PartSprite(this.CustomBoxStyle, Mathf.RoundToInt(bounds.x), Mathf.RoundToInt(bounds.y), Mathf.RoundToInt(bounds.width), Mathf.RoundToInt(bounds.height), true, DrawIn.ScreenUnits, DrawColor, DrawLayer);
    this.innerRect = bounds;
    // Text is drawn when there is no image, or when the flag asks for both.
    if (this.Image == null || this.ShouldDrawTextEvenWhenImageNotNull)
    {
      if (!string.IsNullOrEmpty(this.text))
      {
        // The rectangle is widened by the buffer (10 by default), so text may reach that far past
        // the right edge. The widened rectangle is also what the image centering below uses: width
        // 100 with a 40 px sprite gives an x offset of (110 - 40) / 2 = 35.
        this.innerRect.width += this.AllowedOverflowWidthBuffer;
        ZenmevelGUIManager.Instance.DrawSpriteTextViaRenderer(this.innerRect, this.text, this.fType, this.characterSize, this.CenterHorizontally, this.CenterVertically, this.InnerColor, DrawLayer);
      }
    }
    if (this.Image == null)
      return;
    // spriteWidth and width hold the sprite's width and height, both multiplied by TextureScale
    // when it is enabled.
    float spriteWidth = (float) this.Image.SpriteWidth;
    float width = (float) this.Image.SpriteHeight;
    if (this.UseTextureScale)
    {
      width *= this.TextureScale;
      spriteWidth *= this.TextureScale;
    }
    // Centering uses the sprite's own size, so a 60 px sprite in a 100 px rectangle shifts by 20
    // px; a sprite larger than the rectangle gives a negative shift.
    if (this.CenterHorizontally)
      this.innerRect.x += (float) (((double) this.innerRect.width - (double) spriteWidth) / 2.0);
    if (this.CenterVertically)
      this.innerRect.y += (float) (((double) this.innerRect.height - (double) width) / 2.0);
    // The offsets are added after centering, so they nudge the centered position.
    this.innerRect.x += (float) this.TextureOffsetX;
    this.innerRect.y += (float) this.TextureOffsetY;
    // After this, innerRect is the image's drawn rectangle, which is left in the public field.
    this.innerRect.width = spriteWidth;
    this.innerRect.height = width;
    // The scaled draw takes only the scale factor, while the unscaled draw is given the sprite's
    // width and height explicitly.
    if (this.UseTextureScale)
      Game.Instance.renderer.DrawImageScaled(this.Image, Mathf.RoundToInt(this.innerRect.x), Mathf.RoundToInt(this.innerRect.y), ColorMath.White, ShaderType.Normal, 0.0f, 0.0f, this.TextureScale, DrawFrom.UpperLeftScreen, DrawLayer);
    else
      Game.Instance.renderer.DrawImage(this.Image, Mathf.RoundToInt(this.innerRect.x), Mathf.RoundToInt(this.innerRect.y), ColorMath.White, ShaderType.Normal, 0.0f, 0.0f, false, false, 0.0f, 0.0f, this.innerRect.width, this.innerRect.height, false, UVUseType.ExtendedTiled, DrawFrom.UpperLeftScreen, DrawLayer);
  }

  public override void Render(Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft)
  {
  }
}
