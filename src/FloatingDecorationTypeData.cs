/*
 * Builds one shared settings record for each floating decoration type and stores it in a static
 * table indexed by the enum's integer value. Initialize fills the table once and must run before
 * anything reads Lookup. The constructor sets each type's image, anchor, shader, mirroring
 * permissions, rotation-speed range and draw scale, then derives ScaledSize from them.
 * ParseFromString turns text into a type and falls back to None, with an on-screen and logged
 * message, when the text does not parse.
 */
using System;
using UnityEngine;

//all these primitives are per-FloatingDecorationType
//it is up to individual doodads to actually do stuff with these primitives though
public class FloatingDecorationTypeData
{
  public FloatingDecorationType Type;
  public AnchorLocation AnchorType = AnchorLocation.Down;
  public ShaderType Shader = ShaderType.Normal;
  public GameImage Image = null;
  public int UnscaledSize = 0;
  public int ScaledSize = 0;
  public float DrawScale = 1;
  public bool IsBackgroundFloatingDecoration = false;
  public bool ExistsInScreenCoordinates = false;
  public bool AllowedToRandomlyMirrorOnXAxis = false;
  public bool AllowedToRandomlyMirrorOnYAxis = false;
  public float MinRandomRotationSpeed = 0;
  public float MaxRandomRotationSpeed = 0;

  /// <summary>
  /// Sized by the Length sentinel, so every value from None up to Length minus one has a slot;
  /// slots stay null until Initialize runs.
  /// </summary>
  public static FloatingDecorationTypeData[] Lookup = new FloatingDecorationTypeData[(int)FloatingDecorationType.Length];
  private static bool HasInitialized = false;

  public static void Initialize()
  {
    // Later calls return at once, so existing entries and the images they loaded are kept rather
    // than rebuilt.
    if (HasInitialized)
      return;
    HasInitialized = true;

    // The loop stops before Length, so the sentinel itself gets no entry even though the
    // constructor accepts it.
    for ( FloatingDecorationType i = FloatingDecorationType.None; i < FloatingDecorationType.Length; i++ )
      Lookup[(int)i] = new FloatingDecorationTypeData( i );
  }

  public static FloatingDecorationType ParseFromString( string Value )
  {
    try
    {
      // The final true makes matching case-insensitive, so "cloudslava" and "CloudsLava" give the
      // same value.
      return (FloatingDecorationType)System.Enum.Parse( typeof( FloatingDecorationType ), Value, true );
    }
    catch
    {
      // Any failure to parse, including a null or empty string, ends here rather than propagating.
      ZenmevelGUIManager.Instance.AddLocalMessage( "Unknown FloatingDecorationType '" + Value + "'", ColorMath.LightRed );
      Debug.Log( "Unknown FloatingDecorationType '" + Value + "'" );
      return FloatingDecorationType.None;
    }
  }
  public FloatingDecorationTypeData( FloatingDecorationType Type )
  {
    this.Type = Type;
    float ScaleMultiplier = 1;
    switch ( this.Type )
    {
      case FloatingDecorationType.None:
      case FloatingDecorationType.Unused:
      case FloatingDecorationType.Unused2:
      // These values keep every default: no image, UnscaledSize 0, so ScaledSize also comes out 0.
      case FloatingDecorationType.Length:        break;
      case FloatingDecorationType.CloudsLava:
      case FloatingDecorationType.CloudsLavaGroundLevel:
        this.UnscaledSize           = 1024;   this.Image = Game.Instance.LoadImage( "FloatingDecorations/Clouds/CloudsLava", this.UnscaledSize, CompressionType.ForceCompressed, TextureWrapMode.Clamp );
        this.AnchorType             = AnchorLocation.Center;  this.Shader = ShaderType.Additive;
        this.ExistsInScreenCoordinates = true;
        this.AllowedToRandomlyMirrorOnXAxis = true;
        this.AllowedToRandomlyMirrorOnYAxis = true;
        this.MinRandomRotationSpeed = 0.25f;      this.MaxRandomRotationSpeed = 1.5f;       this.DrawScale = 1.5f;
        // The inner switch lets both lava types share the setup above; only the ground-level one
        // is marked as background.
        switch ( this.Type )
        {
          case FloatingDecorationType.CloudsLavaGroundLevel: this.IsBackgroundFloatingDecoration = true; break;
        }
        break;
      case FloatingDecorationType.CloudsVortex:
        this.UnscaledSize           = 512;    this.Image = Game.Instance.LoadImage( "FloatingDecorations/Clouds/CloudsVortex", this.UnscaledSize, CompressionType.ForceCompressed, TextureWrapMode.Clamp );
        this.AnchorType             = AnchorLocation.Center;  this.Shader = ShaderType.Additive;
        this.ExistsInScreenCoordinates = true;
        this.AllowedToRandomlyMirrorOnXAxis = true;
        this.AllowedToRandomlyMirrorOnYAxis = true;
        // ScaleMultiplier changes only the computed ScaledSize, not DrawScale itself.
        this.MinRandomRotationSpeed = 58;         this.MaxRandomRotationSpeed = 45;         this.DrawScale = 3;   this.IsBackgroundFloatingDecoration = true;   ScaleMultiplier = 0.9f;
        break;
      default:
        // Any new enum value needs its own case here, or Initialize throws when it reaches that
        // value.
        throw new Exception( "FloatingDecorationTypeData.ctor: no switch case defined for FloatingDecorationType '" + this.Type.ToString() + "'!" );
    }
    // Worked examples: lava is 1024 * 1.5 * 1 = 1536; vortex is 512 * 3 * 0.9 = 1382.4, rounded up
    // to 1383.
    this.ScaledSize = Mathf.CeilToInt( this.UnscaledSize * this.DrawScale * ScaleMultiplier );
  }
}
