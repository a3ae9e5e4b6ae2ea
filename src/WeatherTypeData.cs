/*
 * Builds the rendering and audio settings for each weather type and drives them each frame. The
 * constructor's switch fills layered scrolling images, per-layer UV scroll speeds, ambient track
 * names, flip flags and the mirrored counterpart type. Initialize creates one instance per enum
 * value in the static Lookup, then links each entry to the entry for its windstorm type. At
 * runtime UpdateNonSim advances and wraps each layer's UV offsets, Render draws the layers offset
 * by the viewport center, and EnsureAmbientTrackPlaying picks and manages the shared ambient
 * track. When the chunk's region reports a wind event and a windstorm entry is linked, those
 * calls, plus preload and unload, hand off to that entry.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;


public class WeatherTypeData
{
    public WeatherType Type;
    /// <summary>
    /// Left as None by the windstorm cases themselves, so hand-off to a windstorm entry goes one
    /// level deep and stops there.
    /// </summary>
    public WeatherType WindstormType;
    /// <summary>
    /// Filled only by Initialize's second pass. It stays null before Initialize runs and for
    /// entries whose WindstormType is None.
    /// </summary>
    public WeatherTypeData WindstormTypeData; // convenience reference to WindstormType's WeatherTypeData

    /// <summary>
    /// Types that set no name keep the empty value, and EnsureAmbientTrackPlaying then returns
    /// false because no track is chosen.
    /// </summary>
    public string AmbientTrackName = "";
    public string AmbientMuffledTrackName = "";

    /// <summary>
    /// Each index b is one drawn layer and lines up with UVXSpeeds, UVYSpeeds, UVXs and UVYs. The
    /// speed arrays therefore need at least Images.Count entries. Types with no images leave the
    /// speed arrays null, which is harmless because the update and render loops run zero times.
    /// </summary>
    public List<GameImage> Images = new List<GameImage>();
    public float[] UVXSpeeds;
    public float[] UVYSpeeds;
    /// <summary>
    /// Accumulated scroll offsets in texture pixels, kept between 0 and the texture width by
    /// UpdateNonSim. They start at zero.
    /// </summary>
    public float[] UVXs;
    public float[] UVYs;

    /// <summary>
    /// Set by each Windstorm...Right case, which reuses the Left case's art and negative X speeds
    /// unchanged. The flip is passed to DrawImage and changes how the viewport offset is applied in
    /// Render.
    /// </summary>
    public bool IsXFlipped = false;
    public bool IsYFlipped = false;
    /// <summary>
    /// Set by each ...Left case and by no ...Right case.
    /// </summary>
    public bool IsBlowingToLeft = false;

    /// <summary>
    /// Every named case points to its other-direction twin, and that twin points back.
    /// </summary>
    public WeatherType OppositeDirectionEquivalent = WeatherType.None;

    public ShaderType ShaderType = ShaderType.Normal;

    public WeatherTypeData(WeatherType Type)
    {
        // variable initialization is injected before this point

        this.Type = Type;

        // Default link. None, Length and every Windstorm case keep it.
        WindstormType = WeatherType.None;

        switch (this.Type)
        {
            // These produce an entry with no images, tracks or storm link, so every Lookup slot
            // Initialize fills holds a usable object.
            case WeatherType.None:
            case WeatherType.Length:
                break;
            // The Sunny cases set only the storm link and direction. With no images or track names
            // they draw and play nothing until a wind event routes calls to the linked windstorm
            // entry.
            case WeatherType.SunnyBecomesRainLeft:

                WindstormType = WeatherType.WindstormRainLeft;

                IsBlowingToLeft = true;
                OppositeDirectionEquivalent = WeatherType.SunnyBecomesRainRight;
                break;
            case WeatherType.SunnyBecomesRainRight:

                WindstormType = WeatherType.WindstormRainRight;

                OppositeDirectionEquivalent = WeatherType.SunnyBecomesRainLeft;
                break;
            case WeatherType.SunnyBecomesSandstormLeft:

                WindstormType = WeatherType.WindstormSandstormLeft;

                IsBlowingToLeft = true;
                OppositeDirectionEquivalent = WeatherType.SunnyBecomesSandstormRight;
                break;
            case WeatherType.SunnyBecomesSandstormRight:

                WindstormType = WeatherType.WindstormSandstormRight;

                OppositeDirectionEquivalent = WeatherType.SunnyBecomesSandstormLeft;
                break;

            case WeatherType.SunnyBecomesSnowstormLeft:

                WindstormType = WeatherType.WindstormSnowstormLeft;

                IsBlowingToLeft = true;
                OppositeDirectionEquivalent = WeatherType.SunnyBecomesSnowstormRight;
                break;
            case WeatherType.SunnyBecomesSnowstormRight:

                WindstormType = WeatherType.WindstormSnowstormRight;

                OppositeDirectionEquivalent = WeatherType.SunnyBecomesSnowstormLeft;
                break;

            case WeatherType.SunnyBecomesFirestormLeft:

                WindstormType = WeatherType.WindstormFirestormLeft;

                IsBlowingToLeft = true;
                OppositeDirectionEquivalent = WeatherType.SunnyBecomesFirestormRight;
                break;
            case WeatherType.SunnyBecomesFirestormRight:

                WindstormType = WeatherType.WindstormFirestormRight;

                OppositeDirectionEquivalent = WeatherType.SunnyBecomesFirestormLeft;
                break;

            case WeatherType.LightRainBecomesRainLeft:

                WindstormType = WeatherType.WindstormRainLeft;

                // The same art is loaded twice as two layers. The different speeds make the copies
                // drift apart: with 0.5 s of game time, layer 0 moves 10 px in X and 200 px in Y,
                // while layer 1 moves 5 px and 150 px.
                AddImages(512, new string[] { "LightRain", "LightRain" });
                SetUVXSpeeds(new float[] { 20f, 10f });
                SetUVYSpeeds(new float[] { 400f, 300f });

                AmbientTrackName = "LightRain";
                AmbientMuffledTrackName = "LightRainMuffled";

                IsBlowingToLeft = true;
                OppositeDirectionEquivalent = WeatherType.LightRainBecomesRainRight;
                break;
            case WeatherType.LightRainBecomesRainRight:

                WindstormType = WeatherType.WindstormRainRight;

                AddImages(512, new string[] { "LightRain", "LightRain" });
                SetUVXSpeeds(new float[] { 20f, 10f });
                SetUVYSpeeds(new float[] { 400f, 300f });

                AmbientTrackName = "LightRain";
                AmbientMuffledTrackName = "LightRainMuffled";

                OppositeDirectionEquivalent = WeatherType.LightRainBecomesRainLeft;
                break;

            case WeatherType.LightBlackRainBecomesBlackRainLeft:

                WindstormType = WeatherType.WindstormBlackRainLeft;

                AddImages(512, new string[] { "LightBlackRain", "LightBlackRain" });
                SetUVXSpeeds(new float[] { 20f, 10f });
                SetUVYSpeeds(new float[] { 400f, 300f });

                AmbientTrackName = "LightRain";
                AmbientMuffledTrackName = "LightRainMuffled";

                IsBlowingToLeft = true;
                OppositeDirectionEquivalent = WeatherType.LightBlackRainBecomesBlackRainRight;
                break;
            case WeatherType.LightBlackRainBecomesBlackRainRight:

                WindstormType = WeatherType.WindstormBlackRainRight;

                AddImages(512, new string[] { "LightBlackRain", "LightBlackRain" });
                SetUVXSpeeds(new float[] { 20f, 10f });
                SetUVYSpeeds(new float[] { 400f, 300f });

                AmbientTrackName = "LightRain";
                AmbientMuffledTrackName = "LightRainMuffled";

                OppositeDirectionEquivalent = WeatherType.LightBlackRainBecomesBlackRainLeft;
                break;


            case WeatherType.LightSnowBecomesSnowstormLeft:

                WindstormType = WeatherType.WindstormSnowstormLeft;

                // The snow variants use much smaller Y speeds than light rain (100/50 against
                // 400/300), so the layers fall more slowly.
                AddImages(512, new string[] { "Snow2", "Snow2" });
                SetUVXSpeeds(new float[] { 20f, 10f });
                SetUVYSpeeds(new float[] { 100f, 50f });

                IsBlowingToLeft = true;
                OppositeDirectionEquivalent = WeatherType.LightSnowBecomesSnowstormRight;

                break;
            case WeatherType.LightSnowBecomesSnowstormRight:

                WindstormType = WeatherType.WindstormSnowstormRight;

                AddImages(512, new string[] { "Snow2", "Snow2" });
                SetUVXSpeeds(new float[] { 20f, 10f });
                SetUVYSpeeds(new float[] { 100f, 50f });

                OppositeDirectionEquivalent = WeatherType.LightSnowBecomesSnowstormLeft;

                break;

            case WeatherType.BlowingSandBecomesSandstormLeft:

                WindstormType = WeatherType.WindstormSandstormLeft;

                AddImages(512, new string[] { "Sand3", "Sand3" });
                // Three speeds are given for two images. Only the first two are read, because
                // UpdateNonSim loops over Images.Count.
                SetUVXSpeeds(new float[] { -300f, -350f, -250f });
                SetUVYSpeeds(new float[] { 40f, -40f, 80f });

                AmbientTrackName = "LightWind";
                AmbientMuffledTrackName = "LightWindMuffled";

                IsBlowingToLeft = true;
                OppositeDirectionEquivalent = WeatherType.BlowingSandBecomesSandstormRight;
                break;
            case WeatherType.BlowingSandBecomesSandstormRight:

                WindstormType = WeatherType.WindstormSandstormRight;

                AddImages(512, new string[] { "Sand3", "Sand3" });
                SetUVXSpeeds(new float[] { -300f, -350f, -250f });
                SetUVYSpeeds(new float[] { 40f, -40f, 80f });

                AmbientTrackName = "LightWind";
                AmbientMuffledTrackName = "LightWindMuffled";

                OppositeDirectionEquivalent = WeatherType.BlowingSandBecomesSandstormLeft;
                break;


            case WeatherType.WindstormRainLeft:

                // X and Y speeds have equal magnitude, so each layer scrolls diagonally. The Right
                // twin copies these numbers and differs only by IsXFlipped.
                AddImages(512, new string[] { "DarkDrivingRain", "LightDrivingRain" });
                SetUVXSpeeds(new float[] { -800, -700 });
                SetUVYSpeeds(new float[] { 800, 700 });

                AmbientTrackName = "WindyRain";
                AmbientMuffledTrackName = "WindyRainMuffled";

                IsBlowingToLeft = true;
                OppositeDirectionEquivalent = WeatherType.WindstormRainRight;
                break;
            case WeatherType.WindstormRainRight:

                AddImages(512, new string[] { "DarkDrivingRain", "LightDrivingRain" });
                SetUVXSpeeds(new float[] { -800, -700 });
                SetUVYSpeeds(new float[] { 800, 700 });

                IsXFlipped = true;

                AmbientTrackName = "WindyRain";
                AmbientMuffledTrackName = "WindyRainMuffled";

                OppositeDirectionEquivalent = WeatherType.WindstormRainLeft;
                break;

            case WeatherType.WindstormBlackRainLeft:
                AddImages(512, new string[] { "DarkBlackDrivingRain", "LightBlackDrivingRain" });
                SetUVXSpeeds(new float[] { -800, -700 });
                SetUVYSpeeds(new float[] { 800, 700 });

                AmbientTrackName = "WindyRain";
                AmbientMuffledTrackName = "WindyRainMuffled";

                OppositeDirectionEquivalent = WeatherType.WindstormBlackRainRight;
                IsBlowingToLeft = true;
                break;
            case WeatherType.WindstormBlackRainRight:
                AddImages(512, new string[] { "DarkBlackDrivingRain", "LightBlackDrivingRain" });
                SetUVXSpeeds(new float[] { -800, -700 });
                SetUVYSpeeds(new float[] { 800, 700 });

                IsXFlipped = true;

                AmbientTrackName = "WindyRain";
                AmbientMuffledTrackName = "WindyRainMuffled";

                OppositeDirectionEquivalent = WeatherType.WindstormBlackRainLeft;
                break;


            case WeatherType.WindstormSnowstormLeft:

                // Three layers here, so all three DisableWeatherPrecipitation settings in Render
                // apply.
                AddImages(512, new string[] { "Snow", "Snow2", "Snow2" });
                SetUVXSpeeds(new float[] { -1300, -1200, -1400 });
                SetUVYSpeeds(new float[] { 100, 50, 100 });

                AmbientTrackName = "HowlingWind";
                AmbientMuffledTrackName = "HowlingWindMuffled";

                IsBlowingToLeft = true;
                OppositeDirectionEquivalent = WeatherType.WindstormSnowstormRight;
                break;
            case WeatherType.WindstormSnowstormRight:

                AddImages(512, new string[] { "Snow", "Snow2", "Snow2" });
                SetUVXSpeeds(new float[] { -1300, -1200, -1400 });
                SetUVYSpeeds(new float[] { 100, 50, 100 });

                IsXFlipped = true;

                AmbientTrackName = "HowlingWind";
                AmbientMuffledTrackName = "HowlingWindMuffled";

                OppositeDirectionEquivalent = WeatherType.WindstormSnowstormLeft;
                break;
            case WeatherType.WindstormFirestormLeft:

                AddImages(512, new string[] { "Ash", "Ash2", "Ash2" });
                SetUVXSpeeds(new float[] { -1300, -1200, -1400 });
                SetUVYSpeeds(new float[] { 100, 50, 100 });

                AmbientTrackName = "HowlingWind";
                AmbientMuffledTrackName = "HowlingWindMuffled";

                IsBlowingToLeft = true;
                OppositeDirectionEquivalent = WeatherType.WindstormFirestormRight;
                break;
            case WeatherType.WindstormFirestormRight:

                AddImages(512, new string[] { "Ash", "Ash2", "Ash2" });
                SetUVXSpeeds(new float[] { -1300, -1200, -1400 });
                SetUVYSpeeds(new float[] { 100, 50, 100 });

                IsXFlipped = true;

                AmbientTrackName = "HowlingWind";
                AmbientMuffledTrackName = "HowlingWindMuffled";

                OppositeDirectionEquivalent = WeatherType.WindstormFirestormLeft;
                break;


            case WeatherType.WindstormSandstormLeft:

                AddImages(512, new string[] { "Sand", "Sand2" });
                SetUVXSpeeds(new float[] { -1200, -1000 });
                // A zero-filled array: the sand layers scroll horizontally only.
                SetUVYSpeeds(new float[2]);

                AmbientTrackName = "HowlingWind";
                AmbientMuffledTrackName = "HowlingWindMuffled";

                IsBlowingToLeft = true;
                OppositeDirectionEquivalent = WeatherType.WindstormSandstormRight;
                break;
            case WeatherType.WindstormSandstormRight:

                AddImages(512, new string[] { "Sand", "Sand2" });
                SetUVXSpeeds(new float[] { -1200, -1000 });
                SetUVYSpeeds(new float[2]);

                IsXFlipped = true;

                AmbientTrackName = "HowlingWind";
                AmbientMuffledTrackName = "HowlingWindMuffled";

                OppositeDirectionEquivalent = WeatherType.WindstormSandstormLeft;
                break;

            default:
                // Any WeatherType value without a case throws here, so adding an enum value
                // without a case makes Initialize fail.
                throw new System.Exception("SkyTypeData.ctor: no switch case defined for SkyType '" + this.Type + "'!");
        }

        // Allocated after the switch so the sizes match the layers actually added. Both start at
        // zero.
        UVXs = new float[Images.Count];
        UVYs = new float[Images.Count];

        // Applied to every layer loaded by the switch.
        for (int ImageIndex = 0; ImageIndex < Images.Count; ImageIndex++)
            Images[ImageIndex].IsImmuneToOverallRotations = true;
    }

    /// <summary>
    /// Each call appends. Paths are prefixed "Weather/", and Repeat wrap lets UV offsets past the
    /// texture edge tile the image.
    /// </summary>
    void AddImages(int ImageSize, params string[] WeatherImageNames)
    {
        for (int i = 0; i < WeatherImageNames.Length; i++)
        {
            Images.Add(Game.Instance.LoadImage("Weather/" + WeatherImageNames[i], ImageSize, CompressionType.None,
            TextureWrapMode.Repeat, false));
        }
    }

    /// <summary>
    /// Keeps the array reference passed in. Each caller passes a fresh array literal, so no two
    /// types share one.
    /// </summary>
    void SetUVXSpeeds(params float[] Speeds)
    {
        UVXSpeeds = Speeds;
    }

    void SetUVYSpeeds(params float[] Speeds)
    {
        UVYSpeeds = Speeds;
    }

    /// <summary>
    /// Queues only images with no texture that are not already loading, so repeated calls don't
    /// queue twice. It then recurses into the linked windstorm entry, so its layers are queued as
    /// well.
    /// </summary>
    public void PreloadAllImages()
    {
        if (Images != null)
        {
            for (int ImageIndex = 0; ImageIndex < Images.Count; ImageIndex++)
            {
                var Image = Images[ImageIndex];
                if ((Image != null) && (Image.Texture == null) && !Image.IsCurrentlyLoading)
                    Image.QueueForLoading();
            }
        }

        if (WindstormTypeData != null)
            WindstormTypeData.PreloadAllImages();
    }

    /// <summary>
    /// The cascade unloads the linked windstorm entry's images. Several entries share one windstorm
    /// entry (for example, both SunnyBecomesRainLeft and LightRainBecomesRainLeft link to
    /// WindstormRainLeft), so this also affects the others.
    /// </summary>
    public void UnloadAllImages()
    {
        if (Images != null)
        {
            for (int ImageIndex = 0; ImageIndex < Images.Count; ImageIndex++)
            {
                var Image = Images[ImageIndex];
                if (Image != null)
                    Image.UnloadTexture();
            }
        }

        if (WindstormTypeData != null)
            WindstormTypeData.UnloadAllImages();
    }

    /// <summary>
    /// Returns true whenever a track name is chosen, even if creating the track is put off. During
    /// a wind event with a linked storm, it returns the storm entry's result instead.
    /// </summary>
    public bool EnsureAmbientTrackPlaying(Chunk Chunk)
    {

        if (Chunk.Region != null && Chunk.Region.GetIsHavingWindEvent())
        {

            if (WindstormTypeData != null)
                return WindstormTypeData.EnsureAmbientTrackPlaying(Chunk);
        }

        String DesiredAmbientTrackPartialFilename = "";

        // The full track plays on ground-level chunks, except settlement nodes, which get it only
        // during a wind event.
        if (Chunk.GetIsGroundLevelChunk() && (Chunk.Metadata.DungeonNode.NodeType != DungeonNodeType.GroundLevelSettlement || Chunk.Region.GetIsHavingWindEvent()))
            DesiredAmbientTrackPartialFilename = AmbientTrackName;
        else
        {
            // Otherwise the muffled track plays when the distance is above 1 and the dungeon is
            // not underground. In any other case the name stays empty and the method returns
            // false.
            if (Chunk.CalculateDistanceFromGroundLevelDungeon() > 1 && !Chunk.Metadata.DungeonNode.Dungeon.IsUnderground)
                DesiredAmbientTrackPartialFilename = AmbientMuffledTrackName;
        }

        if (DesiredAmbientTrackPartialFilename != "")
        {
            // A different track is destroyed and cleared first, so the null check below creates
            // the replacement.
            if ((Game.Instance.currentAmbientTrack != null) && (Game.Instance.currentAmbientTrack.PartialFilename != DesiredAmbientTrackPartialFilename))
            {
                Game.Instance.currentAmbientTrack.Destroy();
                Game.Instance.currentAmbientTrack = null;
            }

            if (Game.Instance.currentAmbientTrack == null)
            {

				// Creation waits while 12 or more requests are in progress. currentAmbientTrack
				// then stays null, and a later call retries.
				if (Game.Instance.inProgressWWWs.Count < 12)
				{
					Game.Instance.currentAmbientTrack = new GameAmbientTrack(DesiredAmbientTrackPartialFilename, 0.2f
						, FadeInIncrement:0.005f);
				}
            }

            if (Game.Instance.currentAmbientTrack != null)
            {
                // The track plays only when no multi-stage process is running. Otherwise it is
                // paused, with FadeInPercent 0.2.
                if (Game.Instance.CurrentMultiStageProcess == MultiStageProcessType.None)
                    Game.Instance.currentAmbientTrack.EnsurePlaying();
                else
                    Game.Instance.currentAmbientTrack.Pause(FadeInPercent:0.2f);
            }

            return true;
        }

        else
            return false;
    }

    /// <summary>
    /// Advances the scroll offsets by speed times GameDeltaTime. During a wind event with a linked
    /// storm, only the storm entry advances, so this entry's offsets stay frozen.
    /// </summary>
    public void UpdateNonSim(Chunk Chunk)
    {

        if (Chunk.Region != null && Chunk.Region.GetIsHavingWindEvent())
        {
            if (WindstormTypeData != null)
            {
                WindstormTypeData.UpdateNonSim(Chunk);
                return;
            }
        }

        for (int b = 0; b < Images.Count; ++b)
        {
            var Image = Images[b];
            // Layers whose texture hasn't loaded yet keep their offsets unchanged.
            if (Image.Texture == null)
                continue;

            float ImageWidth = Image.Texture.width;

            float UVX = UVXs[b];
            float UVY = UVYs[b];

            // Example: a speed of -800 with a delta of 0.016 moves UVX by -12.8 this frame.
            UVX += UVXSpeeds[b] * Game.Instance.GameDeltaTime;
            UVY += UVYSpeeds[b] * Game.Instance.GameDeltaTime;

            // Width is also used to wrap Y. Loops rather than one subtraction handle a step larger
            // than one width. Example: UVX -12.8 with width 512 becomes 499.2.
            if (ImageWidth > 0)
            {
                while (UVX < 0)
                    UVX += ImageWidth; // ImageWidth == global width of a weather image, because theyre all 512
                while (UVX > ImageWidth)
                    UVX -= ImageWidth;
                while (UVY < 0)
                    UVY += ImageWidth;
                while (UVY > ImageWidth)
                    UVY -= ImageWidth;
            }

            UVXs[b] = UVX;
            UVYs[b] = UVY;
        }
    }

    /// <summary>
    /// Skips chunks that are not ground level, and settlement chunks unless the region has a wind
    /// event. Only then can a wind event hand drawing to the windstorm entry.
    /// </summary>
    public void Render(UnityRenderer R, Region Region, Chunk Chunk)
    {

        if (!Chunk.GetIsGroundLevelChunk() || (
        Chunk.Metadata.DungeonNode.NodeType == DungeonNodeType.GroundLevelSettlement && !Region.GetIsHavingWindEvent()))
            return;

        if (Region != null && Region.GetIsHavingWindEvent())
        {
            if (WindstormTypeData != null)
            {
                WindstormTypeData.Render(R, Region, Chunk);
                return;
            }
        }


        for (int b = 0; b < Images.Count; ++b)
        {
            var Image = Images[b];

            float UVX;
            float UVY;

            // The viewport center shifts each layer's UV origin. A flipped layer adds the center
            // instead of subtracting it, matching the mirrored texture passed to DrawImage.
            if (IsXFlipped)
                UVX = UVXs[b] + Game.Instance.ViewportCenterX;
            else
                UVX = UVXs[b] - Game.Instance.ViewportCenterX;

            if (IsYFlipped)
                UVY = UVYs[b] + Game.Instance.ViewportCenterY;
            else
                UVY = UVYs[b] - Game.Instance.ViewportCenterY;


            // Layers 0, 1 and 2 can each be turned off by their own setting. A layer index above 2
            // has no setting and is always drawn.
            if (b == 0 && Game.Instance.GameSettings.DisableWeatherPrecipitation1)
            { }
            else if (b == 1 && Game.Instance.GameSettings.DisableWeatherPrecipitation2)
            { }
            else if (b == 2 && Game.Instance.GameSettings.DisableWeatherPrecipitation3)
            { }
            else
                R.DrawImage(Image, -1, -1, ColorMath.White, ShaderType,
                  0f, 0f, IsXFlipped, IsYFlipped,
                  UVX, UVY, Game.Instance.ActualWidth + 2, Game.Instance.ActualHeight + 2,
                  false, UVUseType.ExtendedTiled, DrawFrom.UpperLeftScreen,
                  AnchorLocation.Center, DrawLayer.Weather_Foreground);
        }
    }

    /// <summary>
    /// Indexed by (int)WeatherType and sized to Length, so each enum value below Length has a slot.
    /// </summary>
    public static WeatherTypeData[] Lookup = new WeatherTypeData[(int)WeatherType.Length];
    static bool HasInitialized = false;

    /// <summary>
    /// Only the first call does work. Every constructor loads images through Game.Instance, so that
    /// must exist before this runs.
    /// </summary>
    public static void Initialize()
    {
        if (HasInitialized)
            return;
        HasInitialized = true;

        // All entries are built first, so the linking pass below finds its target wherever it sits
        // in the enum order.
        for (WeatherType WT = WeatherType.None; WT < WeatherType.Length; ++WT)
            Lookup[(int)WT] = new WeatherTypeData(WT);

        foreach (var SkyTypeData in Lookup)
        {
            if (SkyTypeData.WindstormType != WeatherType.None)
                SkyTypeData.WindstormTypeData = Lookup[(int)SkyTypeData.WindstormType];
        }
    }
}
