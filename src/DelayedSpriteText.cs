using UnityEngine;

/// <summary>
/// Pooled per-frame record of a text draw, the text sibling of Delayed9PartSprite. Each entry owns
/// one SpriteText that it updates and draws when its layer is rendered.
/// </summary>
public class DelayedSpriteText
{
  public string Text = "";
  public int DelayedIndex = 0;
  private float X;
  private float Y;
  private int Width;
  private int Height;
  private float CharacterSize;
  private Color DiffuseColor;
  private BitmapFontType FontType;
  private SpriteText.Alignment_Type Alignment;
  private SpriteText spriteText;

  public DelayedSpriteText(int DelayedIndex)
  {
    this.DelayedIndex = DelayedIndex;
  }

  public static DelayedSpriteText GetNextFree(DrawLayer Layer)
  {
    return DelayedRenderer.listsByDrawLayer[(int) Layer].GetNextFreeDelayedSpriteText();
  }

  public void SetTextToDisplay(string Text, float X, float Y, int Width, int Height, float CharacterSize, Color DiffuseColor, BitmapFontType FontType, SpriteText.Alignment_Type Alignment)
  {
    this.Text = Text;
    this.X = X;
    this.Y = Y;
    this.Width = Width;
    this.Height = Height;
    this.CharacterSize = CharacterSize;
    this.DiffuseColor = DiffuseColor;
    this.FontType = FontType;
    this.Alignment = Alignment;
  }

  /// <summary>
  /// Empty entries and ones wholly off screen are skipped. ZIndex orders the text among the
  /// layer's other draws.
  /// </summary>
  public void Render(int ZIndex, int RenderQueue, bool UseDrawMeshNow)
  {
    if (string.IsNullOrEmpty(this.Text) || SpriteFont.GetFont(this.FontType) == null)
      return;
    if (this.X > Game.Instance.ActualWidth || this.Y > Game.Instance.ActualHeight || this.X + this.Width < 0 || this.Y + this.Height < 0)
      return;
    if (this.spriteText == null)
      this.spriteText = new GameObject("DelayedSpriteText" + this.DelayedIndex).AddComponent<SpriteText>();
    this.spriteText.maxWidth = this.Width;
    this.spriteText.SetCharacterSize(this.CharacterSize);
    this.spriteText.SetColor(this.DiffuseColor);
    this.spriteText.SetAlignment(this.Alignment);
    this.spriteText.Text = this.Text;
    this.spriteText.transform.position = new Vector3(this.X, this.Y, ZIndex);
  }
}
