#pragma warning disable 1591

using UnityEngine;

/// <summary>
/// A floating text that measures and draws itself in world space. It doesn't interact with anything and simply exists to update and draw itself.
/// </summary>
public class NonSimFloatingText
{
    public Vector2 LocationCenter;
    public readonly string Text;
    public readonly BitmapFontType FontType;
    public readonly float CharacterSize;
    public Color Color;
    public DrawIn DrawIn = DrawIn.GameUnits;

    private float MovementSpeedY;
    private float TimeToLive;
    private DrawLayer Layer;

    #region Construction

    private NonSimFloatingText(string Text, BitmapFontType FontType, float CharacterSize, float MovementSpeedY, float TimeToLive, DrawLayer Layer)
    {
        this.Text = Text;
        this.FontType = FontType;
        this.CharacterSize = CharacterSize;
        this.MovementSpeedY = MovementSpeedY;
        this.TimeToLive = TimeToLive;
        this.Layer = Layer;
    }

    public static NonSimFloatingText Create(string Text, BitmapFontType FontType, float CharacterSize,
                                                float MovementSpeedY, float TimeToLive, DrawLayer Layer)
    {
        return new NonSimFloatingText(Text, FontType, CharacterSize, MovementSpeedY, TimeToLive, Layer);
    }

    #endregion

    private bool haveComputedSize = false;
    private ZenmevelSize computedSize = ZenmevelSize.ZeroZeroInstance;

    /// <summary>
    /// Measured once and cached on first use. Text and font are readonly, so the size stays valid.
    /// </summary>
    public ZenmevelSize GetSize(UnityRenderer R)
    {        
        if(!this.haveComputedSize)
        {
            this.computedSize = R.MeasureSpriteText(Text, this.FontType, this.CharacterSize);
            this.haveComputedSize = true;
        }
        return computedSize;
    }

    /// <returns>False if it should despawn now</returns>
    public bool UpdateNonSim()
    {
        // Positive MovementSpeedY moves the text up, since y is reduced. Movement is applied even
        // on the frame the text expires.
        this.LocationCenter.y -= this.MovementSpeedY * Game.Instance.GameDeltaTime;
        this.TimeToLive -= Game.Instance.GameDeltaTime;

        // Returns false once the lifetime reaches zero or below. A TimeToLive that is already zero
        // or less despawns on the first update.
        if(this.TimeToLive <= 0)
            return false;

        return true;
    }

    public void Render(UnityRenderer R)
    {
        ZenmevelSize size = this.GetSize(R);

        // The draw is centred on LocationCenter by subtracting half the measured size with a bit
        // shift. An odd width such as 15 subtracts 7.
        R.DrawSpriteText(this.Text,
                            Mathf.RoundToInt(this.LocationCenter.x - (size.Width >> 1)),
                            Mathf.RoundToInt(this.LocationCenter.y - (size.Height >> 1)),
                            this.CharacterSize,
                            this.Color,
                            this.FontType,
                            this.DrawIn,
                            this.Layer);
    }
}

/// <summary>
/// Because the NonSimFloatingText is so "dumb", it's important that you not use a cached instance of one every time you want to create
/// one. Instead, create these templates, and spawn a new NonSimFloatingText with the template's settings each time you want to use it.
/// </summary>
public class NonSimFloatingTextTemplate
{
    /// <summary>
    /// Only text, speed, lifetime and colour are kept. Font, size and layer are supplied when a
    /// NonSimFloatingText is created from this template.
    /// </summary>
    public readonly string TextToDisplayOnHit;
    public readonly float TextMovementSpeedY;
    public readonly float TextTimeToLive;
    public readonly Color TextColor;

    #region Construction

    private NonSimFloatingTextTemplate(string TextToDisplayOnHit, float TextMovementSpeedY, float TextTimeToLive,
                                        Color TextColor)
    {
        this.TextToDisplayOnHit = TextToDisplayOnHit;
        this.TextMovementSpeedY = TextMovementSpeedY;
        this.TextTimeToLive = TextTimeToLive;
        this.TextColor = TextColor;
    }

    public static NonSimFloatingTextTemplate Create(string TextToDisplayOnHit, float TextMovementSpeedY, float TextTimeToLive,
                                                        Color TextColor)
    {
        return new NonSimFloatingTextTemplate(TextToDisplayOnHit, TextMovementSpeedY, TextTimeToLive, TextColor);
    }

    #endregion
}
