/*
 * Builds one sky description for each SkyType and renders the active one as a base backdrop, a
 * tinted scrolling overlay, a sun or moon, a crossfade from the previous sky and a wind-storm
 * layer. Initialize fills Lookup by running the constructor once per enum value; each constructor
 * loads that type's images and adjusts its scroll and bob settings. SetRenderVariables copies
 * chunk and time data into static fields and marks the instance as CurrentSkyTypeData, and Render
 * draws from those statics. UpdateNonSim runs between draws, advancing the shared scroll offsets,
 * fade alphas and eased sun/moon height that the draw path reads and resets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Per-type images and tuning are instance fields, but scroll offsets, fade state and render
/// arguments are static, so every instance draws against one shared set of them.
/// </summary>
public class SkyTypeData
{
    public SkyType Type;

    /// <summary>
    /// Images come in pairs per time of day: slot 1 is drawn as the base backdrop and slot 2 over
    /// it as the tinted, shaded overlay. After the switch, an empty day or sunset slot 2 is filled
    /// with slot 1.
    /// </summary>
    public GameImage DayImage1;
    public GameImage DayImage2;

    public GameImage SunsetImage1;
    public GameImage SunsetImage2;

    public GameImage NightImage1;
    public GameImage NightImage2;

    /// <summary>
    /// Drawn over the sky while the static storm alpha is above zero. The constructor loads a
    /// default before the switch, and three types replace it with a thinner image.
    /// </summary>
    public GameImage WindstormOverlayImage;

    /// <summary>
    /// Filled only through SetAllowedWeatherTypes and may hold repeated entries. If it is still
    /// empty at the end of construction, a developer message is raised.
    /// </summary>
    public List<WeatherType> AllowedWeatherTypes = new List<WeatherType>();

    /// <summary>
    /// Bob, tint, shader and sun/moon visibility settings for one sky. The crossfade keeps a
    /// reference to the previous sky's instance so the old images are drawn with their own bob.
    /// </summary>
    private class SkyTypeExtraData
    {
        /// <summary>
        /// Amplitude in pixels of the sine bob on animated backdrops. CalculateYOffsetOfImage also
        /// makes the drawn height larger by twice this value, so the bob never exposes an edge.
        /// </summary>
        public int MaxOscillatingOffsetY = 60;
        /// <summary>
        /// Multiplies NonSimTime inside the sine, so at 0.1 one full bob cycle takes about 62.8
        /// seconds of non-sim time (2π / 0.1).
        /// </summary>
        public float OscillatingOffsetYSpeed = 0.1f;

        /// <summary>
        /// Used only by DrawSkyBackdropImage2, so only the overlay layer is tinted and blended this
        /// way. The base layer is always drawn white with the normal shader.
        /// </summary>
        public Color ColorToUseForAnimatedOverlay = ColorMath.WhiteHalfA;
        public ShaderType ShaderToUseForAnimatedOverlay = ShaderType.NormalImmuneToDiffuseOffsets;

        /// <summary>
        /// When a flag is true, the body is drawn between the base and overlay layers; when false,
        /// it is drawn after the overlay. With these defaults the moon sits under the overlay and
        /// the sun over it.
        /// </summary>
        public bool SunIsDrawnOnFirstDraw = false;
        public bool MoonIsDrawnOnFirstDraw = true;

        /// <summary>
        /// DrawSunOrMoon checks these before the draw-order flags, so a false value hides the body
        /// in both passes.
        /// </summary>
        public bool SunIsDrawnAtAll = true;
        public bool MoonIsDrawnAtAll = true;
    }
    /// <summary>
    /// One per instance. Its reference is compared in RenderStaticSky to detect that the sky
    /// changed even when the same image objects are reused.
    /// </summary>
    private SkyTypeExtraData ExtraData = new SkyTypeExtraData();

    /// <summary>
    /// Loads every image this type needs through Game.Instance.LoadImage. It also sets the allowed
    /// weather list and overrides scroll, bob, shader and visibility defaults, then fills empty
    /// overlay slots.
    /// </summary>
    public SkyTypeData( SkyType Type )
    {
        this.Type = Type;
        
        // Default storm layer for every type, loaded before the switch so even None keeps a
        // non-null overlay. JunkyardGreenClouds, LavaFlats and BlackRain replace it with the thin
        // variant.
        this.WindstormOverlayImage = Game.Instance.LoadImage( "Sky/WindstormOverlay",
                                                             1024,
                                                             CompressionType.OptionalCompressed, TextureWrapMode.Repeat );

        switch ( this.Type )
        {
            // None and any value without a case return here, before the fallbacks and checks after
            // the switch. All six sky images stay null; this also keeps the later NightImage1
            // assignment from dereferencing null.
            default:
            case SkyType.None:
                return;

            case SkyType.WarmAreaSunny:
                // Each type adds the left- and right-blowing variants of one weather transition,
                // one copy of each, giving a list of two.
                this.SetAllowedWeatherTypes( 1, WeatherType.SunnyBecomesRainLeft,
                                                WeatherType.SunnyBecomesRainRight );

                this.DayImage1 =     Game.Instance.LoadImage( "Sky/WarmAreaSunny_Day",
                                                             1024,
                                                             CompressionType.OptionalCompressed, TextureWrapMode.Repeat );
                this.SunsetImage1 =  Game.Instance.LoadImage( "Sky/WarmAreaSunny_Sunset",
                                                             1024,
                                                             CompressionType.OptionalCompressed, TextureWrapMode.Repeat );
                // GeneralNight is the base night layer for every type except LavaFlats and
                // BlackRain. After the switch it is marked as not UV-animated, so it neither
                // scrolls nor bobs in the base pass.
                this.NightImage1 =   Game.Instance.LoadImage( "Sky/GeneralNight",
                                                             1024,
                                                             CompressionType.OptionalCompressed, TextureWrapMode.Repeat );
                this.NightImage2 =   Game.Instance.LoadImage( "Sky/WarmAreaSunny_Night",
                                                             1024,
                                                             CompressionType.OptionalCompressed, TextureWrapMode.Repeat );
                
                // Shared X scroll advances 50 units per second of game delta for this sky instead
                // of the default 40, or 75 during a wind event.
                this.SkyUVXSpeedNonsim = 50f;
                break;

            // The two cases fall through to identical settings, so they differ only by their enum
            // value.
            case SkyType.IceAgeSky:
            case SkyType.ThawingSky:
                this.SetAllowedWeatherTypes( 1, WeatherType.SunnyBecomesSnowstormLeft,
                                                WeatherType.SunnyBecomesSnowstormRight );

                this.DayImage1 =     Game.Instance.LoadImage( "Sky/ColdAreaSunny_Day",
                                                             1024,
                                                             CompressionType.OptionalCompressed, TextureWrapMode.Repeat );
                this.SunsetImage1 =  Game.Instance.LoadImage( "Sky/ColdAreaSunny_Sunset",
                                                             1024,
                                                             CompressionType.OptionalCompressed, TextureWrapMode.Repeat );
                this.NightImage1 =   Game.Instance.LoadImage( "Sky/GeneralNight",
                                                             1024,
                                                             CompressionType.OptionalCompressed, TextureWrapMode.Repeat );
                this.NightImage2 =   Game.Instance.LoadImage( "Sky/ColdAreaSunny_Night",
                                                             1024,
                                                             CompressionType.OptionalCompressed, TextureWrapMode.Repeat );
                
                // Doubling the amplitude makes CalculateYOffsetOfImage draw animated layers 240
                // pixels taller than screen height plus margin, instead of 120.
                this.ExtraData.MaxOscillatingOffsetY = 120;
                this.SkyUVXSpeedNonsim = 30f;

                // A slower bob: one cycle takes about 104.7 seconds (2π / 0.06).
                this.ExtraData.OscillatingOffsetYSpeed = 0.06f;
                break;

            case SkyType.IceAgeSkyLightSnow:
            case SkyType.ThawingLightSnow:
                this.SetAllowedWeatherTypes( 1, WeatherType.LightSnowBecomesSnowstormLeft,
                                                WeatherType.LightSnowBecomesSnowstormRight );

                this.DayImage1 =     Game.Instance.LoadImage( "Sky/LightRain_Day",
                                                             1024,
                                                             CompressionType.OptionalCompressed, TextureWrapMode.Repeat );
                this.SunsetImage1 =  Game.Instance.LoadImage( "Sky/LightRain_Sunset",
                                                             1024,
                                                             CompressionType.OptionalCompressed, TextureWrapMode.Repeat );
                this.NightImage1 =   Game.Instance.LoadImage( "Sky/GeneralNight",
                                                             1024,
                                                             CompressionType.OptionalCompressed, TextureWrapMode.Repeat );
                this.NightImage2 =   Game.Instance.LoadImage( "Sky/LightRain_Night",
                                                             1024,
                                                             CompressionType.OptionalCompressed, TextureWrapMode.Repeat );

                // Turns on vertical scrolling at the default 22.5 units per second. For sky types
                // without it, UpdateNonSim forces the shared Y offset back to 0.
                this.CanUseSkyUVYSpeedNonsim = true;
                // The sun is hidden for this sky, while the moon still draws at night.
                this.ExtraData.SunIsDrawnAtAll = false;
                break;

            case SkyType.JunkyardGreenClouds:
                this.SetAllowedWeatherTypes( 1, WeatherType.LightRainBecomesRainLeft,
                                                WeatherType.LightRainBecomesRainRight );

                this.DayImage1 =     Game.Instance.LoadImage( "Sky/GreenClouds_Day",
                                                             1024,
                                                             CompressionType.OptionalCompressed, TextureWrapMode.Repeat );
                this.SunsetImage1 =  Game.Instance.LoadImage( "Sky/GreenClouds_Sunset",
                                                             1024,
                                                             CompressionType.OptionalCompressed, TextureWrapMode.Repeat );
                this.NightImage1 =   Game.Instance.LoadImage( "Sky/GeneralNight",
                                                             1024,
                                                             CompressionType.OptionalCompressed, TextureWrapMode.Repeat );
                this.NightImage2 =   Game.Instance.LoadImage( "Sky/GreenClouds_Night",
                                                             1024,
                                                             CompressionType.OptionalCompressed, TextureWrapMode.Repeat );
                this.CanUseSkyUVYSpeedNonsim = true;
                this.ExtraData.SunIsDrawnAtAll = false;
                this.ExtraData.MoonIsDrawnAtAll = false;
                // Replaces the default overlay loaded before the switch. The earlier image object
                // is simply no longer referenced by this instance.
                this.WindstormOverlayImage = Game.Instance.LoadImage( "Sky/WindstormOverlayThin",
                                                             1024,
                                                             CompressionType.OptionalCompressed, TextureWrapMode.Repeat );
                break;

            case SkyType.LavaFlats:
                this.SetAllowedWeatherTypes( 1, WeatherType.SunnyBecomesFirestormLeft,
                                                WeatherType.SunnyBecomesFirestormRight );

                // All four slots load the same path, so the sky does not change with the time of
                // day. No slot 2 is left null, so the fallbacks after the switch do nothing here.
                this.DayImage1 =     Game.Instance.LoadImage( "Sky/LavaFlats_Allhours",
                                                             1024,
                                                             CompressionType.OptionalCompressed, TextureWrapMode.Repeat );
                this.SunsetImage1 =  Game.Instance.LoadImage( "Sky/LavaFlats_Allhours",
                                                             1024,
                                                             CompressionType.OptionalCompressed, TextureWrapMode.Repeat );
                this.NightImage1 =   Game.Instance.LoadImage( "Sky/LavaFlats_Allhours",
                                                             1024,
                                                             CompressionType.OptionalCompressed, TextureWrapMode.Repeat );
                this.NightImage2 =   Game.Instance.LoadImage( "Sky/LavaFlats_Allhours",
                                                             1024,
                                                             CompressionType.OptionalCompressed, TextureWrapMode.Repeat );

                // Flip flags are passed to DrawImage by both backdrop draw methods. NightImage2
                // gets one, but NightImage1 does not.
                this.DayImage1.ExtraData_RememberToFlipY = true;
                this.SunsetImage1.ExtraData_RememberToFlipY = true;
                this.NightImage2.ExtraData_RememberToFlipY = true;

                this.ExtraData.MoonIsDrawnAtAll = false;
                // The overlay layer blends with PartialBlend instead of the default shader.
                this.ExtraData.ShaderToUseForAnimatedOverlay = ShaderType.PartialBlend;

                this.IsAlwaysBright = true;

                this.WindstormOverlayImage = Game.Instance.LoadImage( "Sky/WindstormOverlayThin",
                                                             1024,
                                                             CompressionType.OptionalCompressed, TextureWrapMode.Repeat );
                break;

            case SkyType.WarmAreaRainy:
                this.SetAllowedWeatherTypes( 1, WeatherType.LightRainBecomesRainLeft,
                                                WeatherType.LightRainBecomesRainRight );

                this.DayImage1 =     Game.Instance.LoadImage( "Sky/LightRain_Day",
                                                             1024,
                                                             CompressionType.OptionalCompressed, TextureWrapMode.Repeat );
                this.SunsetImage1 =  Game.Instance.LoadImage( "Sky/LightRain_Sunset",
                                                             1024,
                                                             CompressionType.OptionalCompressed, TextureWrapMode.Repeat );
                this.NightImage1 =   Game.Instance.LoadImage( "Sky/GeneralNight",
                                                             1024,
                                                             CompressionType.OptionalCompressed, TextureWrapMode.Repeat );
                this.NightImage2 =   Game.Instance.LoadImage( "Sky/LightRain_Night",
                                                             1024,
                                                             CompressionType.OptionalCompressed, TextureWrapMode.Repeat );

                this.ExtraData.SunIsDrawnAtAll = false;
                this.ExtraData.MoonIsDrawnAtAll = false;
                break;
                
            case SkyType.DesertBurning:
                this.SetAllowedWeatherTypes( 1, WeatherType.SunnyBecomesSandstormLeft,
                                                WeatherType.SunnyBecomesSandstormRight );

                this.DayImage1 =     Game.Instance.LoadImage( "Sky/DesertBurning_Day",
                                                             1024,
                                                             CompressionType.OptionalCompressed, TextureWrapMode.Repeat );
                this.SunsetImage1 =  Game.Instance.LoadImage( "Sky/DesertBurning_Sunset",
                                                             1024,
                                                             CompressionType.OptionalCompressed, TextureWrapMode.Repeat );
                // A separate sunset overlay, while DayImage2 is left null and later falls back to
                // DayImage1.
                this.SunsetImage2 =  Game.Instance.LoadImage( "Sky/DesertBurning_Sunset2",
                                                             1024,
                                                             CompressionType.OptionalCompressed, TextureWrapMode.Repeat );
                this.NightImage1 =   Game.Instance.LoadImage( "Sky/GeneralNight",
                                                             1024,
                                                             CompressionType.OptionalCompressed, TextureWrapMode.Repeat );
                this.NightImage2 =   Game.Instance.LoadImage( "Sky/DesertBurning_Night2",
                                                             1024,
                                                             CompressionType.OptionalCompressed, TextureWrapMode.Repeat );
                
                break;

            case SkyType.DesertBlowingSand:
                this.SetAllowedWeatherTypes( 1, WeatherType.BlowingSandBecomesSandstormLeft,
                                                WeatherType.BlowingSandBecomesSandstormRight );

                this.DayImage1 =     Game.Instance.LoadImage( "Sky/DesertBurning_Day",
                                                             1024,
                                                             CompressionType.OptionalCompressed, TextureWrapMode.Repeat );
                // This type has a separate overlay for day and for sunset, but its base images
                // match DesertBurning apart from the night overlay.
                this.DayImage2 =     Game.Instance.LoadImage( "Sky/DesertBlowing_Day2",
                                                             1024,
                                                             CompressionType.OptionalCompressed, TextureWrapMode.Repeat );
                this.SunsetImage1 =  Game.Instance.LoadImage( "Sky/DesertBurning_Sunset",
                                                             1024,
                                                             CompressionType.OptionalCompressed, TextureWrapMode.Repeat );
                this.SunsetImage2 =  Game.Instance.LoadImage( "Sky/DesertBlowing_Sunset2",
                                                             1024,
                                                             CompressionType.OptionalCompressed, TextureWrapMode.Repeat );
                this.NightImage1 =   Game.Instance.LoadImage( "Sky/GeneralNight",
                                                             1024,
                                                             CompressionType.OptionalCompressed, TextureWrapMode.Repeat );
                this.NightImage2 =   Game.Instance.LoadImage( "Sky/DesertBlowing_Night2",
                                                             1024,
                                                             CompressionType.OptionalCompressed, TextureWrapMode.Repeat );

                this.ExtraData.SunIsDrawnAtAll = false;
                break;

            case SkyType.BlackRain:
                this.SetAllowedWeatherTypes( 1, WeatherType.LightBlackRainBecomesBlackRainLeft,
                                                WeatherType.LightBlackRainBecomesBlackRainRight );

                this.DayImage1 =     Game.Instance.LoadImage( "Sky/BlackRain_Allhours",
                                                             1024,
                                                             CompressionType.OptionalCompressed, TextureWrapMode.Repeat );
                this.SunsetImage1 =  Game.Instance.LoadImage( "Sky/BlackRain_Allhours",
                                                             1024,
                                                             CompressionType.OptionalCompressed, TextureWrapMode.Repeat );
                 this.NightImage1 =   Game.Instance.LoadImage( "Sky/BlackRain_Allhours",
                                                             1024,
                                                             CompressionType.OptionalCompressed, TextureWrapMode.Repeat );
                this.NightImage2 =   Game.Instance.LoadImage( "Sky/BlackRain_Allhours",
                                                             1024,
                                                             CompressionType.OptionalCompressed, TextureWrapMode.Repeat );

                this.ExtraData.SunIsDrawnAtAll = false;
                this.ExtraData.MoonIsDrawnAtAll = false;

                this.IsAlwaysCompletelyDark = true;

                // The fastest scroll and bob in the switch: 120 units per second of X scroll,
                // 120-pixel amplitude and speed 0.3, giving a bob cycle of about 20.9 seconds.
                this.SkyUVXSpeedNonsim = 120f;
                this.ExtraData.MaxOscillatingOffsetY = 120;
                this.ExtraData.OscillatingOffsetYSpeed = 0.3f;

                // The overlay is added onto the base layer rather than drawn over it.
                this.ExtraData.ShaderToUseForAnimatedOverlay = ShaderType.Additive;

                this.WindstormOverlayImage = Game.Instance.LoadImage( "Sky/WindstormOverlayThin",
                                                             1024,
                                                             CompressionType.OptionalCompressed, TextureWrapMode.Repeat );
                break;
        }

        // Keeps the shared base night image still: DrawSkyBackdropImage1 gives it no bob and no
        // animated UV offset, and CalculateYOffsetOfImage gives it the smaller height.
        this.NightImage1.ExtraData_ValidForUVAnimation = false;

        // The overlay slots fall back to the base image object itself, so RenderStaticSky never
        // sees a null sky2 for day or sunset. Unload and preload then reach that object twice.
        if (this.DayImage2 == null)
            this.DayImage2 = this.DayImage1;
        if ( this.SunsetImage2 == null )
            this.SunsetImage2 = this.SunsetImage1;
        // NightImage2 gets no fallback. A missing one is only reported here, and RenderStaticSky
        // would still use it as sky2 at night.
        if ( this.NightImage2 == null )
            ZenmevelDebugging.TellTheDeveloper( "No NightImage2 defined for " + this.Type + "!" );

        // Catches a case that called SetAllowedWeatherTypes with nothing to add, or never called
        // it.
        if (this.AllowedWeatherTypes.Count == 0)
            ZenmevelDebugging.TellTheDeveloper("No sky types allowed for " + this.Type + "!");
    }

    /// <summary>
    /// Asks each non-null image to load if needed. The null checks let the None entry, whose sky
    /// images are all null, be passed through safely.
    /// </summary>
    public void PreloadAllImages()
    {
        if (DayImage1 != null) DayImage1.CheckIfNeedsToLoad();
        if (DayImage2 != null) DayImage2.CheckIfNeedsToLoad();
        if (SunsetImage1 != null) SunsetImage1.CheckIfNeedsToLoad();
        if (SunsetImage2 != null) SunsetImage2.CheckIfNeedsToLoad();
        if (NightImage1 != null) NightImage1.CheckIfNeedsToLoad();
        if (NightImage2 != null) NightImage2.CheckIfNeedsToLoad();
        if (WindstormOverlayImage != null) WindstormOverlayImage.CheckIfNeedsToLoad();
    }
    /// <summary>
    /// Mirror of PreloadAllImages. A slot that fell back to its slot 1 object gets UnloadTexture
    /// called on that object twice.
    /// </summary>
    public void UnloadAllImages()
    {
        if (DayImage1 != null) DayImage1.UnloadTexture();
        if (DayImage2 != null) DayImage2.UnloadTexture();
        if (SunsetImage1 != null) SunsetImage1.UnloadTexture();
        if (SunsetImage2 != null) SunsetImage2.UnloadTexture();
        if (NightImage1 != null) NightImage1.UnloadTexture();
        if (NightImage2 != null) NightImage2.UnloadTexture();
        if (WindstormOverlayImage != null) WindstormOverlayImage.UnloadTexture();
    }

    /// <summary>
    /// Adds each given weather type NumberToAdd times, keeping argument order. For example, (2, A,
    /// B) yields A, A, B, B. A NumberToAdd of zero or less adds nothing.
    /// </summary>
    private void SetAllowedWeatherTypes( int NumberToAdd, params WeatherType[] WeatherTypes )
    {
        for ( int i = 0; i < WeatherTypes.Length; i++ )
        {
            for ( int j = 0; j < NumberToAdd; j++ )
                this.AllowedWeatherTypes.Add( WeatherTypes[i] );
        }
    }

    #region Sky rendering

    /// <summary>
    /// Shared texture-space scroll offsets, kept within 0 to 1024 by UpdateNonSim. They carry over
    /// when the sky type changes, so the new sky continues from the old offset.
    /// </summary>
    public static float CurrentSkyUVXNonsim = 0f;
    public static float CurrentSkyUVYNonsim = 0f;
    public static float CurrentStormUVYNonsim = 0f;

    /// <summary>
    /// Both start null and nothing in this class assigns them, so they must be set before
    /// DrawSunOrMoon reaches a draw.
    /// </summary>
    public static GameImage imgSun = null;
    public static GameImage imgMoon = null;

    #region Fade in backdrop images

    /// <summary>
    /// Crossfade bookkeeping: the sky and the pair of images last fully settled, plus the alpha at
    /// which those images are drawn over a newly chosen sky.
    /// </summary>
    private static SkyTypeData skyTypeOfCurrentRenderedImage = null;
    private static SkyTypeData skyTypeOfLastRenderedImage = null;
    private static GameImage lastRenderedImage1 = null;
    private static GameImage lastRenderedImage2 = null;
    /// <summary>
    /// Previous sky's extra data. It is compared by reference to detect a sky change and is passed
    /// when redrawing the old backdrops.
    /// </summary>
    private static SkyTypeExtraData lastlastRenderedImageExtraData = null;
    /// <summary>
    /// Reset to 1 every frame the sky is unchanged and decreased by UpdateNonSim. When it reaches
    /// 0, the crossfade ends and the new sky becomes the last one.
    /// </summary>
    private static float alphaOfLastRenderedImage = 1f;
    /// <summary>
    /// Storm overlay alpha in 0 to 1, moving toward the target set by isStormAlphaIncreasing.
    /// </summary>
    private static float lastStormAlpha = 0f;
    private static bool isStormAlphaIncreasing = false;
    private static bool lastWasHavingWindEvent = false;
    /// <summary>
    /// Eased sun/moon height. GetScreenYForSunOrMoon writes the target and may snap to it, and
    /// UpdateNonSim moves the current value toward it.
    /// </summary>
    private static float LastSunOrMoonY = 0f;
    private static bool LastWasDrawingMoon = false;
    private static int LastDesiredSunOrMoonY = 0;

    /// <summary>
    /// Advances time-based sky state using game delta time. All of it is skipped while no sky has
    /// been drawn or while the crossfade alpha is spent.
    /// </summary>
    public static void UpdateNonSim( Chunk ForChunk )
    {
        // When the alpha reaches 0, this return lasts only until the next RenderStaticSky call.
        // That call fails its crossfade test, resets the alpha to 1 and records the current
        // images, so the updates resume.
        if ( lastRenderedImage1 == null || alphaOfLastRenderedImage <= 0f)
            return;

        // During asset loading or a cross-chunk exit, nothing advances, so scroll offsets and the
        // sun height freeze.
        if ( Game.Instance.WaitUntilAllAssetsAreLoadedBeforeTryingToDraw
          || Game.Instance.IsCrossChunkEffectExit )
            return;

        // Two fade speeds. Between images of the same sky type (for example day to sunset), the
        // alpha falls by delta/10, a ten-second fade. Between different sky types it falls by
        // delta, a one-second fade. Mid-fade, skyTypeOfLastRenderedImage still holds the old sky,
        // so this comparison sees the change.
        if ( skyTypeOfCurrentRenderedImage == skyTypeOfLastRenderedImage )
        {
            float f = Game.Instance.GameDeltaTime / 10f;
            // Zero delta would stall the same-type fade; the minimum step makes it finish even
            // with no game time passing.
            if ( f == 0f )
                f = 0.0001f;
            alphaOfLastRenderedImage -= f;
        }
        else
            alphaOfLastRenderedImage -= Game.Instance.GameDeltaTime;

        // Ramps at 2 per second, so the storm layer reaches full or zero alpha in half a second.
        // It is then clamped to the 0 to 1 range.
        if ( isStormAlphaIncreasing )
        {
            if ( lastStormAlpha < 1 )
                lastStormAlpha += 2 * Game.Instance.GameDeltaTime;
            if ( lastStormAlpha > 1 )
                lastStormAlpha = 1;
        }
        else
        {
           if ( lastStormAlpha > 0 )
                lastStormAlpha -= 2 * Game.Instance.GameDeltaTime;
            if ( lastStormAlpha < 0 )
                lastStormAlpha = 0;
        }

        // Horizontal scroll needs both a chunk for its region's wind state and a sky already drawn
        // for its speed.
        if ( ForChunk != null
          && skyTypeOfCurrentRenderedImage != null)
        {
            float f = skyTypeOfCurrentRenderedImage.SkyUVXSpeedNonsim;
            // Example: WarmAreaSunny at 50 becomes 75 during a wind event, and -75 if the region's
            // weather blows left.
            if ( ForChunk.Region.GetIsHavingWindEvent() )
                f *= 1.5f;
            if ( ForChunk.Region.WeatherTypeData != null
              && ForChunk.Region.WeatherTypeData.IsBlowingToLeft )
                f = -f;
            CurrentSkyUVXNonsim += f * Game.Instance.GameDeltaTime;

            // Wraps into 0 to 1024, presumably the width of the repeating texture. For example,
            // 1020 + 40 × 0.2 = 1028 wraps to 4. The loops also absorb steps larger than one wrap.
            while (CurrentSkyUVXNonsim < 0)
                CurrentSkyUVXNonsim += 1024;
            while (CurrentSkyUVXNonsim > 1024)
                CurrentSkyUVXNonsim -= 1024;

            // Vertical scroll uses the same wind multiplier and direction sign as the horizontal
            // scroll, but the sky's Y speed.
            if ( skyTypeOfCurrentRenderedImage.CanUseSkyUVYSpeedNonsim )
            {
                f = skyTypeOfCurrentRenderedImage.SkyUVYSpeedNonsim;
                if (ForChunk.Region.GetIsHavingWindEvent())
                    f *= 1.5f;
                if (ForChunk.Region.WeatherTypeData != null
                  && ForChunk.Region.WeatherTypeData.IsBlowingToLeft)
                    f = -f;
                CurrentSkyUVYNonsim += f * Game.Instance.GameDeltaTime;
                while (CurrentSkyUVYNonsim < 0)
                    CurrentSkyUVYNonsim += 1024;
                while (CurrentSkyUVYNonsim > 1024)
                    CurrentSkyUVYNonsim -= 1024;
            }
        }
        // Skies without vertical scroll draw at Y offset 0, and switching to one that has it
        // starts again from 0.
        if ( skyTypeOfCurrentRenderedImage != null
          && !skyTypeOfCurrentRenderedImage.CanUseSkyUVYSpeedNonsim)
            CurrentSkyUVYNonsim = 0;

        {
            // The storm layer scrolls down its texture at a fixed 15 units per second, whatever
            // the sky type or wind.
            float f = 15f;
            
            CurrentStormUVYNonsim += f * Game.Instance.GameDeltaTime;
            while (CurrentStormUVYNonsim < 0)
                CurrentStormUVYNonsim += 1024;
            while (CurrentStormUVYNonsim > 1024)
                CurrentStormUVYNonsim -= 1024;
        }

        // Eases toward the last target height. At game start the step is a fixed 13 per second.
        // Farther than one pixel away, the step is delta × gap (for example, gap 100 and delta
        // 0.016 moves 1.6 pixels), which slows as the gap closes. Within a pixel, the step is 2
        // per second.
        if (LastDesiredSunOrMoonY > LastSunOrMoonY)
        {
            if ( Game.Instance.RunStatus == RunStatus.GameStart )
                LastSunOrMoonY += Game.Instance.GameDeltaTime * 13;
            else if ( LastDesiredSunOrMoonY > LastSunOrMoonY + 1)
                LastSunOrMoonY += Game.Instance.GameDeltaTime * (LastDesiredSunOrMoonY - LastSunOrMoonY);
            else
                LastSunOrMoonY += Game.Instance.GameDeltaTime * 2;

            // Keeps the step from passing the target, which the fixed-rate branches could
            // otherwise do.
            if ( LastDesiredSunOrMoonY < LastSunOrMoonY )
                LastSunOrMoonY = LastDesiredSunOrMoonY;
        }
        else if (LastDesiredSunOrMoonY < LastSunOrMoonY)
        {
            // Mirror of the upward branch for a target above the current position on screen (a
            // smaller Y), with the same three step rules and the same no-overshoot clamp.
            if ( Game.Instance.RunStatus == RunStatus.GameStart )
                LastSunOrMoonY -= Game.Instance.GameDeltaTime * 13;
            else if ( LastDesiredSunOrMoonY < LastSunOrMoonY - 1)
                LastSunOrMoonY -= Game.Instance.GameDeltaTime * (LastSunOrMoonY - LastDesiredSunOrMoonY);
            else
                LastSunOrMoonY -= Game.Instance.GameDeltaTime * 2;

            if (LastDesiredSunOrMoonY > LastSunOrMoonY)
                LastSunOrMoonY = LastDesiredSunOrMoonY;
        }
    }

    #endregion

    /// <summary>
    /// Set by SetRenderVariables to the last sky that received real render data. None and Length
    /// never become current.
    /// </summary>
    public static SkyTypeData CurrentSkyTypeData;

    /// <summary>
    /// Render arguments captured by SetRenderVariables. They are static, so Render on any instance
    /// uses the values from the last SetRenderVariables call.
    /// </summary>
    private static bool m_IsHavingWindEvent;
    private static bool m_WeatherBlowingToLeft;
    private static int m_RegionID;
    private static int m_DistanceFromViewportLeftToChunkLeft;
    private static int m_DistanceFromViewportTopToChunkTop;
    private static int m_ChunkWidthInPixels;
    private static int m_ChunkHeightInPixels;
    private static float m_TimeOfDay;
    private static int m_CurrentSeason;

    /// <summary>
    /// Per-type scroll settings in texture units per second. They are read from the sky last drawn,
    /// through skyTypeOfCurrentRenderedImage, by UpdateNonSim.
    /// </summary>
    public bool CanUseSkyUVYSpeedNonsim = false;
    public float SkyUVYSpeedNonsim = 22.5f;
    public float SkyUVXSpeedNonsim = 40f;

    public bool IsAlwaysBright = false;
    public bool IsAlwaysCompletelyDark = false;

    /// <summary>
    /// Stores the frame's render inputs for Render and claims CurrentSkyTypeData. For None or
    /// Length, nothing is stored and the current sky stays as it was.
    /// </summary>
    public void SetRenderVariables( bool IsHavingWindEvent,
                                    bool WeatherBlowingToLeft,
                                    int RegionID,
                                    int DistanceFromViewportLeftToChunkLeft,
                                    int DistanceFromViewportTopToChunkTop,
                                    int ChunkWidthInPixels,
                                    int ChunkHeightInPixels,
                                    float TimeOfDay,
                                    int CurrentSeason )
    {
        switch ( Type )
        {
            case SkyType.None:
            case SkyType.Length:
                break;
            default:
                m_IsHavingWindEvent = IsHavingWindEvent;
                m_WeatherBlowingToLeft = WeatherBlowingToLeft;
                m_RegionID = RegionID;
                m_DistanceFromViewportLeftToChunkLeft = DistanceFromViewportLeftToChunkLeft;
                m_DistanceFromViewportTopToChunkTop = DistanceFromViewportTopToChunkTop;
                m_ChunkWidthInPixels = ChunkWidthInPixels;
                m_ChunkHeightInPixels = ChunkHeightInPixels;
                m_TimeOfDay = TimeOfDay;
                m_CurrentSeason = CurrentSeason;

                CurrentSkyTypeData = this;
                break;
        }
    }
    /// <summary>
    /// Draws this instance's images using the static values from the last SetRenderVariables, which
    /// may have come from a different instance.
    /// </summary>
    public void Render( UnityRenderer R )
    {
        this.RenderStaticSky( R,
                              m_IsHavingWindEvent,
                              m_DistanceFromViewportLeftToChunkLeft,
                              m_DistanceFromViewportTopToChunkTop, 
                              m_ChunkWidthInPixels,
                              m_ChunkHeightInPixels,
                              m_TimeOfDay, 
                              m_CurrentSeason );
    }

    /// <summary>
    /// Hour-based sunrise window start for seasons 1 to 3. Any other season value, including 0,
    /// uses the default branch. The four functions together give, for example, season 1: sunrise 6
    /// to 7, sunset 20 to 21.
    /// </summary>
    public static float SunriseStart( int CurrentSeason )
    {
        switch ( CurrentSeason )
        {
            case 1: return 6f;
            case 2: return 5.5f;
            case 3: return 6f;
            default: return 7f;
        }
    }
    /// <summary>
    /// End of the sunrise window. Before it, outside the window, the night images are chosen.
    /// </summary>
    public static float SunriseEnd( int CurrentSeason )
    {
        switch ( CurrentSeason )
        {
            case 1: return 7f;
            case 2: return 6f;
            case 3: return 7f;
            default: return 8f;
        }
    }
    /// <summary>
    /// Start of the sunset window. After it, outside the window, the night images are chosen.
    /// </summary>
    public static float SunsetStart( int CurrentSeason )
    {
        switch ( CurrentSeason )
        {
            case 1: return 20f;
            case 2: return 20.5f;
            case 3: return 19f;
            default: return 17f;
        }
    }
    /// <summary>
    /// End of the sunset window. After it, DrawSunOrMoon switches from sun to moon.
    /// </summary>
    public static float SunsetEnd( int CurrentSeason )
    {
        switch ( CurrentSeason )
        {
            case 1: return 21f;
            case 2: return 22f;
            case 3: return 20f;
            default: return 18f;
        }
    }

    /// <summary>
    /// Chooses images by time of day and draws them in layered order: base, body, overlay, body. It
    /// may then draw the previous sky's images fading over them, followed by the storm layer. It
    /// also updates the static crossfade and storm state that UpdateNonSim advances.
    /// </summary>
    private void RenderStaticSky( UnityRenderer R,
                                  bool IsHavingWindEvent,
                                  int DistanceFromViewportLeftToChunkLeft,
                                  int DistanceFromViewportTopToChunkTop, 
                                  int ChunkWidthInPixels,
                                  int ChunkHeightInPixels,
                                  float TimeOfDay,
                                  int CurrentSeason )
    {
        // Skipped entirely while the loading window is due, so no crossfade or storm state changes
        // that frame.
        if ( LoadingWindow.Instance.ShouldBeDrawnNextGUIFrame )
            return;

        // Set before any early return, so UpdateNonSim uses this sky's scroll speed even while its
        // textures are still loading.
        skyTypeOfCurrentRenderedImage = this;

        //By default, we render the day
        GameImage sky = DayImage1;
        GameImage sky2 = DayImage2;

        //But it could actually be sunset
        if (TimeOfDay >= SunriseStart(CurrentSeason) && TimeOfDay <= SunriseEnd(CurrentSeason)
            ||
            (TimeOfDay >= SunsetStart(CurrentSeason) && TimeOfDay <= SunsetEnd(CurrentSeason)))
        {
            // Either twilight window picks the sunset images. For example, in season 1 both 6.5
            // and 20.5 land here.
            sky = SunsetImage1;
            sky2 = SunsetImage2;
        }
        else if (TimeOfDay < SunriseEnd(CurrentSeason) || TimeOfDay > SunsetStart(CurrentSeason))
        {
            // Outside both windows, only times before sunrise or after sunset pass this test. For
            // example, in season 1, 5.0 and 22.0 are night, while 12.0 keeps the day images.
            sky = NightImage1;
            sky2 = NightImage2;
        }

        // If either texture is missing, both are queued unless already loading and nothing is
        // drawn this frame, including the storm layer. A sky type with null images would fail at
        // this access.
        if ( sky.Texture == null || sky2.Texture == null )
        {
            if ( !sky.IsCurrentlyLoading )
                sky.QueueForLoading();
            if (!sky2.IsCurrentlyLoading)
                sky2.QueueForLoading();
            return;
        }

        DistanceFromViewportTopToChunkTop -= 128;
        ChunkHeightInPixels -= 128;

        // Integer division: the backdrop moves one texture unit for every 12 pixels of viewport
        // offset. For example, 1200 gives 100 and 11 gives 0.
        int uvXBase = DistanceFromViewportLeftToChunkLeft / 12;

        // Each DrawSunOrMoon pass draws only if the body's draw-order flag matches its pass, so
        // each body appears once, either under or over the overlay.
        SkyTypeData.DrawSkyBackdropImage1( R,
                                           sky,
                                           uvXBase,
                                           ExtraData );
        SkyTypeData.DrawSunOrMoon( R,
                                   TimeOfDay,
                                   CurrentSeason,
                                   IsHavingWindEvent,
                                   ChunkWidthInPixels,
                                   ExtraData,
                                   true );
        SkyTypeData.DrawSkyBackdropImage2( R,
                                   sky2,
                                   uvXBase,
                                   ExtraData );
        SkyTypeData.DrawSunOrMoon( R,
                                   TimeOfDay,
                                   CurrentSeason,
                                   IsHavingWindEvent,
                                   ChunkWidthInPixels,
                                   ExtraData,
                                   false );
        // Redraws the previous images over the new ones while the alpha is positive. This happens
        // when either image object or the extra data reference changed, so a sunrise swap on the
        // same type also fades.
        if ( lastRenderedImage1 != null
          && ( lastRenderedImage1 != sky
            || lastRenderedImage2 != sky2
            || lastlastRenderedImageExtraData != ExtraData )
          && alphaOfLastRenderedImage > 0)
        {
            // With cross-chunk effects queued, the fade is cut. The next frame takes the else
            // branch and adopts the new sky at once.
            if ( Game.Instance.QueuedCrossChunkEffects.Count > 0 )
            {
                alphaOfLastRenderedImage = 0;
            }
            else
            {
                // The old layers go on top of the new ones at the fading alpha, so the old sky
                // seems to dissolve into the new.
                SkyTypeData.DrawSkyBackdropImage1( R,
                                                   lastRenderedImage1,
                                                   uvXBase,
                                                   lastlastRenderedImageExtraData,
                                                   alphaOfLastRenderedImage );
                SkyTypeData.DrawSunOrMoon( R,
                                           TimeOfDay,
                                           CurrentSeason,
                                           IsHavingWindEvent,
                                           ChunkWidthInPixels,
                                           ExtraData,
                                           true,
                                           alphaOfLastRenderedImage );
                SkyTypeData.DrawSkyBackdropImage2( R,
                                                   lastRenderedImage2,
                                                   uvXBase,
                                                   lastlastRenderedImageExtraData,
                                                   alphaOfLastRenderedImage );
                SkyTypeData.DrawSunOrMoon( R,
                                           TimeOfDay,
                                           CurrentSeason,
                                           IsHavingWindEvent,
                                           ChunkWidthInPixels,
                                           ExtraData,
                                           false,
                                           alphaOfLastRenderedImage );
            }
        }
        else
        {
            // Nothing to fade, or the fade has ended: the current images become the reference for
            // the next change, at full alpha.
            lastRenderedImage1 = sky;
            lastRenderedImage2 = sky2;
            lastlastRenderedImageExtraData = ExtraData;
            alphaOfLastRenderedImage = 1;
            skyTypeOfLastRenderedImage = this;
        }

        // The target direction for UpdateNonSim's storm ramp. The layer itself is drawn only while
        // some alpha remains, so it fades out after the wind stops.
        isStormAlphaIncreasing = IsHavingWindEvent;
        if ( lastStormAlpha > 0
          && !Game.Instance.GameSettings.DisableStaticSkyStormClouds)
        {
            int heightToDraw;
            // Passing false gives the storm layer the non-animated height, screen height plus 10
            // and at least 1024, independent of the bob amplitude.
            int yOffsetToUse = SkyTypeData.CalculateYOffsetOfImage( false,
                                                                    ExtraData,
                                                                    out heightToDraw );

            // Tiled in both axes and scrolled by the shared X offset and the storm Y offset,
            // across the full screen width.
            R.DrawImage( this.WindstormOverlayImage,
                         0,
                         yOffsetToUse,
                         ColorMath.FromAlphaAndColor( ColorMath.White,
                                                      lastStormAlpha ),
                         ShaderType.NormalImmuneToDiffuseOffsets,
                         0f,
                         0f,
                         false,
                         false,
                         -DistanceFromViewportLeftToChunkLeft / 12
                             + SkyTypeData.CurrentSkyUVXNonsim,
                         CurrentStormUVYNonsim,
                         Game.Instance.ActualWidth,
                         heightToDraw,
                         false,
                         UVUseType.ExtendedTiled,
                         DrawFrom.UpperLeftScreen,
                         AnchorLocation.Center,
                         ZenmevelPoint.ZeroZeroPoint,
                         null,
                         TileType.XY,
                         FadeType.None,
                         DrawLayer.SkyboxUnsorted );
        }

        // Stored after the sun/moon draws, so GetScreenYForSunOrMoon compares against the previous
        // frame's wind state and can snap the body when wind ends.
        lastWasHavingWindEvent = IsHavingWindEvent;
    }

    /// <summary>
    /// Draws the sun or moon for one of the two layering passes. It returns early during wind, for
    /// a body hidden on this sky, or when the pass does not match the body's draw-order flag.
    /// </summary>
    private static void DrawSunOrMoon( UnityRenderer R,
                                       float TimeOfDay,
                                       int CurrentSeason,
                                       bool IsHavingWindEvent,
                                       int ChunkWidthInPixels,
                                       SkyTypeExtraData ExtraData,
                                       bool IsFirstDraw,
                                       float AlphaToUse=1f)
    {
        if ( IsHavingWindEvent )
            return;

        // The moon is shown only outside both twilight windows' outer edges. During sunrise and
        // sunset the sun is still drawn, even though the sky images have switched to sunset.
        bool isDrawingMoon = TimeOfDay < SunriseStart( CurrentSeason )
                          || TimeOfDay > SunsetEnd( CurrentSeason );
        if ( isDrawingMoon )
        {
            if ( !ExtraData.MoonIsDrawnAtAll )
                return;

            // Each body is drawn in exactly one of the two passes: the pass whose IsFirstDraw
            // equals its flag.
            if ( ExtraData.MoonIsDrawnOnFirstDraw != IsFirstDraw )
                return;
        }
        else
        {
            if ( !ExtraData.SunIsDrawnAtAll )
                return;

            if ( ExtraData.SunIsDrawnOnFirstDraw != IsFirstDraw )
                return;
        }
        
        Color drawColor = ColorMath.White;
        if ( AlphaToUse < 1f )
            drawColor = ColorMath.FromAlphaAndColor( drawColor, AlphaToUse, true );

        // Both positions are computed on every drawing pass, and the Y call also updates the
        // shared easing target.
        int screenX = SkyTypeData.GetScreenXForSunOrMoon( ChunkWidthInPixels );
        int screenY = SkyTypeData.GetScreenYForSunOrMoon( TimeOfDay,
                                                          CurrentSeason,
                                                          IsHavingWindEvent,
                                                          isDrawingMoon );

        if ( isDrawingMoon )
        {
            R.DrawImage( imgMoon,
                                  screenX,
                                  screenY,
                                  ColorMath.White,
                                  ShaderType.NormalImmuneToDiffuseOffsets,
                                  0,
                                  0,
                                  DrawFrom: DrawFrom.CenterScreen,
                                  Layer: DrawLayer.SkyboxUnsorted );
        }
        else
        {
            // The sun pulses in size by ±3% with a sine of NonSimTime × 4, a cycle of about 1.57
            // seconds. The moon is drawn unscaled.
            R.DrawImageScaled( imgSun,
                                        screenX,
                                        screenY,
                                        ColorMath.White,
                                        ShaderType.NormalImmuneToDiffuseOffsets,
                                        0,
                                        0,
                                        1 + Mathf.Sin( Game.Instance.NonSimTime * 4 ) * .03f,
                                        DrawFrom: DrawFrom.CenterScreen,
                                        Layer: DrawLayer.SkyboxUnsorted );
        }
    }

    /// <summary>
    /// Draws the base layer tiled horizontally across the full screen width. Bob, horizontal scroll
    /// and vertical scroll apply only to images marked valid for UV animation; others are offset
    /// only by uvXBase.
    /// </summary>
    private static void DrawSkyBackdropImage1( UnityRenderer R, GameImage Image, float uvXBase,
                                               SkyTypeExtraData ExtraData, float AlphaToUse=1f )
    {
        Color drawColor = ColorMath.White;
        if ( AlphaToUse < 1f )
            drawColor = ColorMath.FromAlphaAndColor( drawColor, AlphaToUse, true );

        int heightToDraw;
        // The animation flag also selects the taller height, so bobbing images cover the screen at
        // both extremes of the sine.
        int yOffsetToUse = SkyTypeData.CalculateYOffsetOfImage( Image.ExtraData_ValidForUVAnimation,
                                                                ExtraData,
                                                                out heightToDraw );
        // The base layer bobs upward as the sine rises (offset minus amplitude × sine). Its UV X
        // is -uvXBase minus the shared scroll. For example, with uvXBase 100 and scroll 30 it is
        // -130.
        R.DrawImage( Image,
                                0,
                                yOffsetToUse
                                    - Mathf.RoundToInt( Image.ExtraData_ValidForUVAnimation ?
                                            ExtraData.MaxOscillatingOffsetY
                                          * Mathf.Sin( Game.Instance.NonSimTime
                                                     * ExtraData.OscillatingOffsetYSpeed )
                                          : 0 ),
                                drawColor,
                                ShaderType.NormalImmuneToDiffuseOffsets,
                                0f,
                                0f,
                                false,
                                Image.ExtraData_RememberToFlipY,
                                ( -uvXBase
                                  - (Image.ExtraData_ValidForUVAnimation ?
                                        CurrentSkyUVXNonsim
                                      : 0) ),
                                Image.ExtraData_ValidForUVAnimation ? -CurrentSkyUVYNonsim : 0,
                                Game.Instance.ActualWidth,
                                heightToDraw,
                                false,
                                UVUseType.ExtendedTiled,
                                DrawFrom.UpperLeftScreen,
                                AnchorLocation.Center,
                                ZenmevelPoint.ZeroZeroPoint,
                                null,
                                TileType.X,
                                FadeType.None,
                                DrawLayer.SkyboxUnsorted );
    }

    /// <summary>
    /// Draws the overlay with the sky's tint and shader. Unlike the base pass, it always applies
    /// the shared UV scroll and uses +uvXBase, so it moves against the base layer.
    /// </summary>
    private static void DrawSkyBackdropImage2( UnityRenderer R, GameImage Image, float uvXBase,
                                               SkyTypeExtraData ExtraData,  float AlphaToUse=1f )
    {
        // Starts from the overlay tint (half-alpha white by default). During a crossfade,
        // FromAlphaAndColor applies the fade alpha to it.
        Color drawColor = ExtraData.ColorToUseForAnimatedOverlay;
        if ( AlphaToUse < 1f )
            drawColor = ColorMath.FromAlphaAndColor( drawColor, AlphaToUse, true );

        int heightToDraw;
        int yOffsetToUse = SkyTypeData.CalculateYOffsetOfImage( Image.ExtraData_ValidForUVAnimation,
                                                                ExtraData,
                                                                out heightToDraw );
        // Bobs in opposite phase to the base layer (offset plus amplitude × sine) when the image
        // is animated. A 60-pixel amplitude therefore puts the layers up to 120 pixels apart.
        R.DrawImage( Image,
                                    0,
                                    yOffsetToUse + Mathf.RoundToInt( Image.ExtraData_ValidForUVAnimation ?
                                            ExtraData.MaxOscillatingOffsetY
                                          * Mathf.Sin( Game.Instance.NonSimTime
                                                     * ExtraData.OscillatingOffsetYSpeed )
                                          : 0 ),
                                    drawColor,
                                    ExtraData.ShaderToUseForAnimatedOverlay,
                                    0f,
                                    0f,
                                    true,
                                    Image.ExtraData_RememberToFlipY,
                                    ( uvXBase
                                      - CurrentSkyUVXNonsim ),
                                    CurrentSkyUVYNonsim,
                                    Game.Instance.ActualWidth,
                                    heightToDraw,
                                    false,
                                    UVUseType.ExtendedTiled,
                                    DrawFrom.UpperLeftScreen,
                                    AnchorLocation.Center,
                                    ZenmevelPoint.ZeroZeroPoint,
                                    null,
                                    TileType.X,
                                    FadeType.None,
                                    DrawLayer.SkyboxUnsorted );
    }

    /// <summary>
    /// Returns the top Y for a full-width backdrop and outputs its height, so the image covers the
    /// screen with margin for the bob. For example, at ActualHeight 1080 with amplitude 60 and
    /// animation on: the height is 1210, the offset is 1080 - 1210 - 60 = -190, and the final
    /// height is 1210 + 190 = 1400.
    /// </summary>
    private static int CalculateYOffsetOfImage( bool IsValidForUVAnimation, SkyTypeExtraData ExtraData,
        out int HeightToDraw )
    {
        HeightToDraw = Game.Instance.ActualHeight
                     + 10
                     + ( IsValidForUVAnimation ? ExtraData.MaxOscillatingOffsetY + ExtraData.MaxOscillatingOffsetY : 0 );

        // The minimum keeps short screens covered by at least 1024 pixels. For example, at 720
        // without animation: 730 becomes 1024, the offset is -304 and the height is 1328.
        if ( HeightToDraw < 1024 )
            HeightToDraw = 1024;

        // The top sits above the screen by the excess height, plus one more amplitude for animated
        // images, so the upward bob stays covered.
        int yOffsetToUse = Game.Instance.ActualHeight
                         - HeightToDraw
                         - ( IsValidForUVAnimation ? ExtraData.MaxOscillatingOffsetY : 0 );

        // Extends the height by the distance above the screen, so the image still reaches the
        // first height value's Y on screen.
        HeightToDraw = HeightToDraw - yOffsetToUse;

        return yOffsetToUse;
    }

    /// <summary>
    /// Places the body horizontally opposite to the camera's progress across the chunk, clamped 64
    /// pixels inside the viewport. For example, with chunk 5000, viewport 1920 and ViewportX 1232:
    /// 1232 / 3080 = 0.4, scaled by 0.5 is 0.2, inverted is 0.8, and 2070 × 0.8 gives 1656.
    /// </summary>
    public static int GetScreenXForSunOrMoon( int ChunkWidthInPixels )
    {
        int screenX = 0;
        int availableCameraWidth = ChunkWidthInPixels - Game.Instance.ViewportWidth;
        float percentAlongTheViewport = 0.5f;
        // When the chunk is no wider than the viewport, there is no camera travel and the position
        // stays at the middle value 0.5. That also avoids dividing by zero or a negative width.
        if ( availableCameraWidth > 0 )
            percentAlongTheViewport = (float)Game.Instance.ViewportX / availableCameraWidth;
        if ( percentAlongTheViewport > 1 )
            percentAlongTheViewport = 1;
        if ( percentAlongTheViewport < 0 )
            percentAlongTheViewport = 0;

        // Narrower chunks shrink the travel, so the body moves less. At 10000 pixels or wider, the
        // full 0 to 1 range is used.
        if ( ChunkWidthInPixels < 10000 )
            percentAlongTheViewport *= ((float)ChunkWidthInPixels) / 10000f;
        percentAlongTheViewport = 1f - percentAlongTheViewport;

        // The clamps after this apply even if the calculation is outside the viewport, so the
        // result always lies between 64 and ViewportWidth - 64 (or is ViewportWidth - 64 on a
        // viewport narrower than 128).
        screenX = Mathf.RoundToInt( ( Game.Instance.ActualWidth + 150 ) * percentAlongTheViewport );
        if ( screenX < 64 )
            screenX = 64;
        if ( screenX > Game.Instance.ViewportWidth - 64 )
            screenX = Game.Instance.ViewportWidth - 64;
        return screenX;
    }

    /// <summary>
    /// Sets the shared target height from the time of day and returns the eased current height. On
    /// a switch between sun and moon, a wind change, or queued cross-chunk effects after game
    /// start, the current height snaps straight to the target.
    /// </summary>
    public static int GetScreenYForSunOrMoon( float TimeOfDay, int CurrentSeason,
                                              bool IsHavingWindEvent, bool IsDrawingMoon )
    {
        float suncycle = 0;
        if ( IsDrawingMoon )
        {
            // The night spans SunsetEnd to the next day's SunriseStart, with early-morning times
            // shifted by 24. For example, in season 1 at 2.0: (26 - 21) / (30 - 21) gives about
            // 0.556. The moon's value climbs from 0 to 1 across the whole night.
            float sunset = SunsetEnd( CurrentSeason );
            float sunrise = 24f + SunriseStart( CurrentSeason );
            if ( TimeOfDay < sunset )
                TimeOfDay += 24f;
            suncycle = ( TimeOfDay - sunset ) / ( sunrise - sunset );
        }
        else
        {
            // The sun climbs from 0 at SunriseStart to 1 at the midpoint and falls back to 0 at
            // SunsetEnd. For example, in season 1 noon is 13.5, and 9.75 gives 3.75 / 7.5 = 0.5.
            float sunrise = SunriseStart( CurrentSeason );
            float sunset = SunsetEnd( CurrentSeason );
            float noonTime = sunrise + ( sunset - sunrise ) / 2;
            if ( TimeOfDay < noonTime )
                suncycle = ( TimeOfDay - sunrise ) / ( noonTime - sunrise );
            else
                suncycle = 1f - ( TimeOfDay - noonTime ) / ( sunset - noonTime );
        }

        // With parallax backgrounds on, the arc is lowered by 300 pixels of its range.
        int screenY = Game.Instance.ActualHeight;
        if ( !Game.Instance.GameSettings.DisableParallaxBackgrounds )
            screenY -= 300;
        // A cycle of 0 sits 128 pixels below the base and 1 sits 128 above the top. For example,
        // at 1080 with parallax on, the base is 780: 0 gives 908, 0.5 gives 390 and 1 gives -128.
        LastDesiredSunOrMoonY = screenY
                          + 128
                          - Mathf.RoundToInt( ( screenY + 256f ) * suncycle );

        // The && binds before the ||, so queued cross-chunk effects snap the body only outside
        // game start. A sun/moon switch or a wind change always snaps.
        if ( IsDrawingMoon != LastWasDrawingMoon 
          || Game.Instance.QueuedCrossChunkEffects.Count > 0
              && Game.Instance.RunStatus != RunStatus.GameStart
          || lastWasHavingWindEvent != IsHavingWindEvent)
        {
            LastSunOrMoonY = LastDesiredSunOrMoonY;
            LastWasDrawingMoon = IsDrawingMoon;
        }

        // Returns the eased value rather than the new target, so away from snaps the body glides
        // at UpdateNonSim's pace.
        return Mathf.RoundToInt( LastSunOrMoonY );
    }

    #endregion

    #region Class static

    /// <summary>
    /// Indexed by each SkyType's integer value, with one entry per value below Length.
    /// </summary>
    public static SkyTypeData[] Lookup = new SkyTypeData[(int)SkyType.Length];
    private static bool HasInitialized = false;

    /// <summary>
    /// Builds every entry once, which loads all sky images through LoadImage. Further calls return
    /// immediately, so Lookup is never rebuilt.
    /// </summary>
    public static void Initialize()
    {
        if ( HasInitialized )
            return;
        HasInitialized = true;

        // Covers None up to the value before Length. None gets an entry too, holding only the
        // storm overlay image.
        for ( SkyType downtype = SkyType.None;
              downtype < SkyType.Length;
              downtype += 1 )
        {
            SkyTypeData.Lookup[(int)downtype] = new SkyTypeData( downtype );
        }
    }

    #endregion
}
