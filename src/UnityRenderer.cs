/*
 * Turns requests to draw images, bitmap text, nine-part boxes and lines into placement matrices
 * and colours, then hands them to per-layer delayed render objects. Callers give coordinates with
 * the origin at the top left, and the code converts them to a y-up space by subtracting from
 * ActualHeight. The main DrawImage overload and DrawImageScaled follow the same path: drop
 * missing, loading or invisible input; move game units by the viewport; apply render scale and
 * colour tints; place the quad by its DrawFrom mode; cull it if it is off screen; rotate it about
 * an anchor; and fill the next free DelayedRenderer. Shared instance settings shape every call,
 * such as ActualHeight, RenderScale, the diffuse tints and the one-shot NextXScale/NextYScale.
 * Reset must run before drawing so that ActualHeight matches the game. While
 * UseMiddlingLightingModel is on, each image draw also raises or lowers light on nearby tiles and
 * entities through HandleMiddlingLightingModel.
 */
using System;
using System.IO;

using Zenmevel.Universal;
using UnityEngine;

using Debug = UnityEngine.Debug;

public class UnityRenderer
{
    /// <summary>
    /// Master switch checked by the image, nine-part and line methods: when false they return
    /// before anything is queued, and the bool-returning ones report false. The sprite-text methods
    /// do not check it.
    /// </summary>
    public bool ActuallyDrawImages = true;

    /// <summary>
    /// Set by callers and cleared by Reset; while true, every DrawImage and DrawImageScaled call
    /// that gets past culling also feeds the image's centre and size into
    /// HandleMiddlingLightingModel.
    /// </summary>
    public bool UseMiddlingLightingModel = false;

    /// <summary>
    /// Weakens DiffuseOffsets in ApplyDiffuseOffsets, which passes 1 - this value, so 0 keeps the
    /// full offset and 1 cancels it.
    /// </summary>
    public float DiffuseOffsetResistance = 0f;

    /// <summary>
    /// Screen height used to flip y for image and line placement. It stays 0 until Reset copies it
    /// from Game.Instance, so Reset must run before the first draw or positions are flipped about y
    /// = 0.
    /// </summary>
    public int ActualHeight = 0;
    /// <summary>
    /// Readonly and set only in the constructor: 0.5 on the Windows player, web player and editor,
    /// and 0 elsewhere. It is added to x and y of every queued image, text, nine-part and line
    /// position.
    /// </summary>
    public readonly float platformPixelOffset = 0f;

    /// <summary>
    /// Colour removed from draw tints by ApplyDiffuseOffsets while UseDiffuseOffset is true; that
    /// flag also decides whether HandleMiddlingLightingModel touches entities.
    /// </summary>
    public Color DiffuseOffsets = Color.black;
    public bool UseDiffuseOffset = false;

    /// <summary>
    /// Shared default line texture: DrawLineHorizontal and DrawLineVertical always use it, and
    /// DrawLineAngled uses it when no overriding image is given. While it is null those calls
    /// return false.
    /// </summary>
    public static GameImage imgLine = null;

    /// <summary>
    /// Multiplied into the tint of draws whose layer passes GetEffectiveUseDiffuseAlternative.
    /// Unity colour multiplication works per channel, so white leaves colours as they are.
    /// </summary>
    public bool BaseUseDiffuseAlternative = false;
    public Color DiffuseAlternative = Color.white;

    /// <summary>
    /// When UseRenderScale is set, positions, half sizes and line thickness are multiplied by
    /// RenderScale. Game-unit line endpoints are scaled by RenderScale even while it is off.
    /// </summary>
    public bool UseRenderScale = false;
    public float RenderScale = 1.0f;

    /// <summary>
    /// Read only by DrawImage, and it softens RenderScale to 1 - (1 - RenderScale) *
    /// RenderScaleMMultiplier. For example, RenderScale 0.8 with multiplier 0.5 gives 0.9;
    /// multiplier 0 gives 1 and multiplier 1 gives 0.8.
    /// </summary>
    public bool UseRenderScaleMultiplier = false;
    public float RenderScaleMMultiplier = 1.0f;

    /// <summary>
    /// One-shot extra scale factors for the next DrawImage call. A value of 0 or more is multiplied
    /// in and then reset to -1, and any negative value means none is pending. DrawImageScaled and
    /// the line methods neither read nor clear them.
    /// </summary>
    public float NextXScale = -1;
    public float NextYScale = -1;
    /// <summary>
    /// Passed as given to every queued render object; nothing here resets it, so it stays in force
    /// until a caller changes it.
    /// </summary>
    public float NextHueShift = 0;

    /// <summary>
    /// Copies the current screen height from the game and switches the middling lighting model off.
    /// Render scale, tints and pending one-shot scales are left unchanged.
    /// </summary>
    public void Reset()
    {
        ActualHeight = Game.Instance.ActualHeight;

        UseMiddlingLightingModel = false;
    }

    public UnityRenderer()
    {
        switch (Application.platform)
        {
            case RuntimePlatform.WindowsPlayer:
            case RuntimePlatform.WindowsWebPlayer:
            case RuntimePlatform.WindowsEditor:
                {
                    platformPixelOffset = 0.5f;
                    break;
                }
        }
    }

    #region Effective flags for use in Draw
    /// <summary>
    /// Layers from PreGUI_Lighting onward never take the alternative tint, so late screen
    /// effects keep their own colours.
    /// </summary>
    public bool GetEffectiveUseDiffuseAlternative(DrawLayer Layer)
    {
        if (!BaseUseDiffuseAlternative)
            return false;

        // The comparison uses DrawLayer's underlying values, so whether a layer gets the tint
        // depends on where it is declared relative to PreGUI_Lighting.
        if (Layer >= DrawLayer.PreGUI_Lighting)
            return false;

        return true;
    }
    #endregion

    #region HandleMiddlingLightingModel
    /// <summary>
    /// Raises, or with a negative AddStrength lowers, MiddlingLightingModelLitAmount on tiles whose
    /// centres lie within the image's larger dimension of its centre. While diffuse offsets are on,
    /// it also changes CurrentLightAmount on top-level entities. CenterX and CenterY arrive
    /// relative to the viewport and are turned into world units here. AddStrength is a per-second
    /// rate scaled by the game's delta time.
    /// </summary>
    public void HandleMiddlingLightingModel(ShaderType Shader, int CenterX, int CenterY, int ImageWidth, int ImageHeight, float AddStrength, float MaxToUse, Chunk ChunkToRender)
    {
        // Only the three lighting shader types affect light; any other shader returns at once.
        switch (Shader)
        {
            case ShaderType.AdditiveAffectsLighting:
            case ShaderType.NormalAffectsLighting:
            case ShaderType.InvisibleAffectsLighting: break;
            default: return;
        }


        // With no chunk supplied (DrawImage and DrawImageScaled always pass null), the chunk of
        // audio-visual relevance is used; if that is also null, nothing is lit.
        if (ChunkToRender == null)
            ChunkToRender = Game.Instance.GetChunkOfAudioVisualRelevance(true);
        if (ChunkToRender == null)
            return;

        // Adds the viewport back so the centre matches the world coordinates of tile corners and
        // entity centres.
        CenterX += Game.Instance.ViewportX;
        CenterY += Game.Instance.ViewportY;

        // Tiles are 64 units square, and the scan box reaches one image size of tiles on each side
        // of the centre tile. For a 100x50 image centred at (300, 200): TilesHorizontal = 2,
        // TilesVertical = 1 and the centre tile is (5, 3). Columns 3..7 and rows 2..4 are scanned
        // before clamping.
        int TilesHorizontal = Mathf.CeilToInt(((float)ImageWidth) / 64);
        int TilesVertical = Mathf.CeilToInt(((float)ImageHeight) / 64);

        int LeftTile = Mathf.RoundToInt(((float)CenterX) / 64);
        int AboveTile = Mathf.RoundToInt(((float)CenterY) / 64);

        LeftTile = LeftTile - TilesHorizontal;
        AboveTile = AboveTile - TilesVertical;
        int RightTile = LeftTile + TilesHorizontal + TilesHorizontal;
        int BelowTile = AboveTile + TilesVertical + TilesVertical;

        // Clamping keeps the Tiles[y][x] lookups in range. A box lying wholly outside the chunk
        // ends up with its start past its end, so the loops run zero times.
        if (LeftTile < 0)
            LeftTile = 0;
        if (AboveTile < 0)
            AboveTile = 0;
        if (RightTile >= ChunkToRender.CurrentWidthInTiles)
            RightTile = ChunkToRender.CurrentWidthInTiles - 1;
        if (BelowTile >= ChunkToRender.CurrentHeightInTiles)
            BelowTile = ChunkToRender.CurrentHeightInTiles - 1;

        // The larger image dimension is the lighting radius, so a 100x50 image reaches tiles whose
        // centres are within 100 units.
        int BiggerDim = (ImageWidth > ImageHeight ? ImageWidth : ImageHeight);

        // Per-frame amount: DrawImage passes 160 per second, which gives 2.56 for a 0.016 s frame.
        float AddStrengthDelta = AddStrength * Game.Instance.GameDeltaTime;
        for (int y = AboveTile; y <= BelowTile; y++)
        {
            for (int x = LeftTile; x <= RightTile; x++)
            {
                // Tiles are indexed by row first, then by column.
                Tile Tile = ChunkToRender.Tiles[y][x];
                // In a chunk with LightAmountInt of 100 or more, only tiles that use the lighting
                // model are changed.
                if (ChunkToRender.LightAmountInt >= 100 && !Tile.UsesLightingModel)
                    continue;
                if (Tile.IsSkippedForLightingPurposes)
                    continue;
                // A tile is brightened at most once per frame, however many lighting images
                // overlap it. Darkening passes are not stopped by this flag.
                if (Tile.HasBeenLitThisFrame && AddStrengthDelta > 0)
                    continue;

                // A tile is considered only if it can still move: below MaxToUse when adding, or
                // above 0 when removing.
                if (((AddStrengthDelta > 0f) ? (Tile.MiddlingLightingModelLitAmount < MaxToUse) : (Tile.MiddlingLightingModelLitAmount > 0f)))
                {
                    // Distance runs from the tile centre, 32 units in from its top-left corner, to
                    // the image centre.
                    if (Mat.ApproxDistanceBetweenPointsFast(Tile.LeftInWorldCoordinates + 32, Tile.TopInWorldCoordinates + 32, CenterX, CenterY, BiggerDim + 100) > BiggerDim)
                        continue;

                    // The result is clamped to 0..MaxToUse. With DrawImage's cap of 40 and 2.56
                    // per frame, a tile reaches the cap after 16 lit frames.
                    Tile.MiddlingLightingModelLitAmount += AddStrengthDelta;
                    if (Tile.MiddlingLightingModelLitAmount > MaxToUse)
                        Tile.MiddlingLightingModelLitAmount = MaxToUse;
                    if (Tile.MiddlingLightingModelLitAmount < 0)
                        Tile.MiddlingLightingModelLitAmount = 0;
                    // Only brightening marks the tile, which matches the skip above.
                    if (AddStrengthDelta > 0f)
                        Tile.HasBeenLitThisFrame = true;
                }
            }
        }

        // Entities change at a fixed 2 per second, and only the sign of AddStrength is used. At a
        // 0.016 s frame an entity gains or loses 0.032.
        if (UseDiffuseOffset)
        {
            const float LitPerSecond = 2f;

            float EntityAddStrength = LitPerSecond * Game.Instance.GameDeltaTime;
            if (AddStrength < 0f)
                EntityAddStrength = -EntityAddStrength;

            for (int i = 0; i < ChunkToRender.GameEntities.Count; i++)
            {
                GameEntity Entity = ChunkToRender.GameEntities[i];
                // Entities with a parent are skipped; only top-level entities change.
                if (Entity.ParentEntity != null)
                    continue;
                if (Entity.HasBeenLitThisFrame && EntityAddStrength > 0f)
                    continue;

                // Uses the entity's centre of mass and the same radius test as tiles. The light
                // amount is then clamped to 0..1, and as with tiles only brightening sets
                // HasBeenLitThisFrame.
                ZenmevelPoint Center = Entity.CalculateCenterOfMass(0);
                if (Mat.ApproxDistanceBetweenPointsFast(Center.X, Center.Y, CenterX, CenterY, BiggerDim + 100) > BiggerDim)
                    continue;

                Entity.CurrentLightAmount += EntityAddStrength;
                if (Entity.CurrentLightAmount > 1.0f)
                    Entity.CurrentLightAmount = 1.0f;
                if (Entity.CurrentLightAmount < 0f)
                    Entity.CurrentLightAmount = 0f;
                if (EntityAddStrength > 0)
                    Entity.HasBeenLitThisFrame = true;
            }
        }

    }
    #endregion

    #region DrawImage

    #region Debug Counting
    /// <summary>
    /// When true, each rejection in DrawImage logs a short code for the check that failed: a null
    /// image, b still loading, c drawing disabled, d no material, e no sprite, f too small, g
    /// culled. Debug_DisableCulling lets culled images draw while they are still logged.
    /// </summary>
    public static bool Debug_DrawImage = false;
    public static int Debug_NumberOfDrawImageCallsLastCycle = 0;
    public static int Debug_NumberOfDrawImageCallsToHonorThisCycle = 0;
    public static int Debug_NumberOfDrawImageCallsHonoredThisCycle = 0;
    public static bool Debug_DisableCulling = false;
    #endregion

    /// <summary>
    /// The convenience overloads fill in defaults for the rest: white tint, Normal shader, no
    /// rotation, flips or skews, Center anchor, zero rotation offset, XY tiling and no fade.
    /// Overloads without FlipX/FlipY use UVUseType.None, and those with flips use Basic.
    /// </summary>
    public bool DrawImage(IGameImage Img, int X, int Y, DrawFrom DrawFrom, DrawLayer Layer)
    {
        return DrawImage(Img, X, Y, Color.white, ShaderType.Normal, 0f, 0f, false, false, 0f, 0f, 0f, 0f, false, UVUseType.None, DrawFrom, AnchorLocation.Center, ZenmevelPoint.ZeroZeroPoint, null, TileType.XY, FadeType.None, Layer);
    }
    public bool DrawImage(IGameImage Img, int X, int Y, ShaderType ShaderType, float RotationDegrees, float ZRotationDegrees, DrawFrom DrawFrom, DrawLayer Layer)
    {
        return DrawImage(Img, X, Y, Color.white, ShaderType, RotationDegrees, ZRotationDegrees, false, false, 0f, 0f, 0f, 0f, false, UVUseType.None, DrawFrom, AnchorLocation.Center, ZenmevelPoint.ZeroZeroPoint, null, TileType.XY, FadeType.None, Layer);
    }
    public bool DrawImage(IGameImage Img, int X, int Y, Color DiffuseColor, ShaderType ShaderType, float RotationDegrees, float ZRotationDegrees, DrawFrom DrawFrom, DrawLayer Layer)
    {
        return DrawImage(Img, X, Y, DiffuseColor, ShaderType, RotationDegrees, ZRotationDegrees, false, false, 0f, 0f, 0f, 0f, false, UVUseType.None, DrawFrom, AnchorLocation.Center, ZenmevelPoint.ZeroZeroPoint, null, TileType.XY, FadeType.None, Layer);
    }
    public bool DrawImage(IGameImage Img, int X, int Y, Color DiffuseColor, ShaderType ShaderType, float RotationDegrees, float ZRotationDegrees, bool FlipX, bool FlipY, bool SkipEffectivePositioning, DrawFrom DrawFrom, DrawLayer Layer)
    {
        return DrawImage(Img, X, Y, DiffuseColor, ShaderType, RotationDegrees, ZRotationDegrees, FlipX, FlipY, 0f, 0f, 0f, 0f, SkipEffectivePositioning, UVUseType.Basic, DrawFrom, AnchorLocation.Center, ZenmevelPoint.ZeroZeroPoint, null, TileType.XY, FadeType.None, Layer);
    }
    public bool DrawImage(IGameImage Img, int X, int Y, Color DiffuseColor, ShaderType ShaderType, float RotationDegrees, float ZRotationDegrees, bool FlipX, bool FlipY, bool SkipEffectivePositioning, DrawFrom DrawFrom, IZenmevelSkews BasicSkews, DrawLayer Layer)
    {
        return DrawImage(Img, X, Y, DiffuseColor, ShaderType, RotationDegrees, ZRotationDegrees, FlipX, FlipY, 0f, 0f, 0f, 0f, SkipEffectivePositioning, UVUseType.Basic, DrawFrom, AnchorLocation.Center, ZenmevelPoint.ZeroZeroPoint, BasicSkews, TileType.XY, FadeType.None, Layer);
    }
    public bool DrawImage(IGameImage Img, int X, int Y, Color DiffuseColor, ShaderType ShaderType, float RotationDegrees, float ZRotationDegrees, bool FlipX, bool FlipY, bool SkipEffectivePositioning, DrawFrom DrawFrom, AnchorLocation Anchor, DrawLayer Layer)
    {
        return DrawImage(Img, X, Y, DiffuseColor, ShaderType, RotationDegrees, ZRotationDegrees, FlipX, FlipY, 0f, 0f, 0f, 0f, SkipEffectivePositioning, UVUseType.Basic, DrawFrom, Anchor, ZenmevelPoint.ZeroZeroPoint, null, TileType.XY, FadeType.None, Layer);
    }
    public bool DrawImage(IGameImage Img, int X, int Y, Color DiffuseColor, ShaderType ShaderType, float RotationDegrees, float ZRotationDegrees, bool FlipX, bool FlipY, bool SkipEffectivePositioning, DrawFrom DrawFrom, AnchorLocation Anchor, ZenmevelPoint RotationOffset, DrawLayer Layer)
    {
        return DrawImage(Img, X, Y, DiffuseColor, ShaderType, RotationDegrees, ZRotationDegrees, FlipX, FlipY, 0f, 0f, 0f, 0f, SkipEffectivePositioning, UVUseType.Basic, DrawFrom, Anchor, RotationOffset, null, TileType.XY, FadeType.None, Layer);
    }
    public bool DrawImage(IGameImage Img, int X, int Y, Color DiffuseColor, ShaderType ShaderType, float RotationDegrees, float ZRotationDegrees, bool FlipX, bool FlipY, bool SkipEffectivePositioning, DrawFrom DrawFrom, AnchorLocation Anchor, ZenmevelPoint RotationOffset, IZenmevelSkews BasicSkews, DrawLayer Layer)
    {
        return DrawImage(Img, X, Y, DiffuseColor, ShaderType, RotationDegrees, ZRotationDegrees, FlipX, FlipY, 0f, 0f, 0f, 0f, SkipEffectivePositioning, UVUseType.Basic, DrawFrom, Anchor, RotationOffset, BasicSkews, TileType.XY, FadeType.None, Layer);
    }
    /// <summary>
    /// Overloads that take UV offsets and draw sizes pass their UVUseType through; their other
    /// defaults match the shorter overloads.
    /// </summary>
    public bool DrawImage(IGameImage Img, int X, int Y, Color DiffuseColor, ShaderType ShaderType, float RotationDegrees, float ZRotationDegrees, bool FlipX, bool FlipY, float UVX, float UVY, float DrawWidth, float DrawHeight, bool SkipEffectivePositioning, UVUseType UVUseType, DrawFrom DrawFrom, DrawLayer Layer)
    {
        return DrawImage(Img, X, Y, DiffuseColor, ShaderType, RotationDegrees, ZRotationDegrees, FlipX, FlipY, UVX, UVY, DrawWidth, DrawHeight, SkipEffectivePositioning, UVUseType, DrawFrom, AnchorLocation.Center, ZenmevelPoint.ZeroZeroPoint, null, TileType.XY, FadeType.None, Layer);
    }
    public bool DrawImage(IGameImage Img, int X, int Y, Color DiffuseColor, ShaderType ShaderType, float RotationDegrees, float ZRotationDegrees, bool FlipX, bool FlipY, float UVX, float UVY, float DrawWidth, float DrawHeight, bool SkipEffectivePositioning, UVUseType UVUseType, DrawFrom DrawFrom, AnchorLocation Anchor, DrawLayer Layer)
    {
        return DrawImage(Img, X, Y, DiffuseColor, ShaderType, RotationDegrees, ZRotationDegrees, FlipX, FlipY, UVX, UVY, DrawWidth, DrawHeight, SkipEffectivePositioning, UVUseType, DrawFrom, Anchor, ZenmevelPoint.ZeroZeroPoint, null, TileType.XY, FadeType.None, Layer);
    }
    public bool DrawImage(IGameImage Img, int X, int Y, Color DiffuseColor, ShaderType ShaderType, float RotationDegrees, float ZRotationDegrees, bool FlipX, bool FlipY, float UVX, float UVY, float DrawWidth, float DrawHeight, bool SkipEffectivePositioning, UVUseType UVUseType, DrawFrom DrawFrom, AnchorLocation Anchor, ZenmevelPoint RotationOffset, IZenmevelSkews BasicSkews, DrawLayer Layer)
    {
        return DrawImage(Img, X, Y, DiffuseColor, ShaderType, RotationDegrees, ZRotationDegrees, FlipX, FlipY, UVX, UVY, DrawWidth, DrawHeight, SkipEffectivePositioning, UVUseType, DrawFrom, Anchor, RotationOffset, BasicSkews, TileType.XY, FadeType.None, Layer);
    }
    /// <summary>
    /// Returns false when nothing was queued, which covers a missing, loading or unrendered image,
    /// a transparent tint, a too-small size or culling. Returns true once a draw is queued, or when
    /// a DontDrawAtAll shader only applied lighting. X and Y use a top-left origin, in game units
    /// or screen units according to DrawFrom.
    /// </summary>
    public bool DrawImage(IGameImage Img, int X, int Y, Color DiffuseColor, ShaderType ShaderType, float RotationDegrees, float ZRotationDegrees, bool FlipX, bool FlipY, float UVX, float UVY, float DrawWidth, float DrawHeight, bool SkipEffectivePositioning, UVUseType UVUseType, DrawFrom DrawFrom, AnchorLocation Anchor, ZenmevelPoint RotationOffset, IZenmevelSkews BasicSkews, TileType TileType, FadeType FadeType, DrawLayer Layer)
    {
        if (Img == null)
        {
            if (Debug_DrawImage)
                Debug.Log("DrawImage:a");
            return false;
        }
        // While CheckIfNeedsToLoad reports true, the image is skipped for this call rather than
        // waited on.
        if (Img.CheckIfNeedsToLoad())
        {
            if (Debug_DrawImage)
                Debug.Log("DrawImage:b");
            return false;
        }
        if (!ActuallyDrawImages)
        {
            if (Debug_DrawImage)
                Debug.Log("DrawImage:c");
            return false;
        }            

        // The alternative tint is multiplied in before ApplyDiffuseOffsets subtracts the offsets;
        // DrawLineAngled and DrawLineHorizontal apply the two in the opposite order.
        if (GetEffectiveUseDiffuseAlternative(Layer))
            DiffuseColor *= DiffuseAlternative;

        // The shader enum is mapped to a final shader type, and the image must provide a material
        // for it.
        FinalShaderType FinalShaderType = GameImage.GetFinalShaderType(ShaderType);
        Material Material = Img.GetMaterial(FinalShaderType);
        if (Material == null)
        {
            if (Debug_DrawImage)
                Debug.Log("DrawImage:d");
            return false;
        }

        SpriteObject Sprite = Game.Instance.GetSpriteForImage(Img);
        if (Sprite == null)
        {
            if (Debug_DrawImage)
                Debug.Log("DrawImage:e");
            return false;
        }

        // The three game-unit modes become relative to the viewport here; screen modes are used as
        // given.
        switch (DrawFrom)
        {
            case DrawFrom.UpperLeftGameUnits:
            case DrawFrom.BottomCenterGameUnits:
            case DrawFrom.CenterGameUnits:
                {
                    X -= Game.Instance.ViewportX;
                    Y -= Game.Instance.ViewportY;
                    break;
                }
        }

        DiffuseColor = ApplyDiffuseOffsets(DiffuseColor, ShaderType);
        // Tints with alpha 0.01 or less are dropped. Because this comes before the lighting step,
        // such images also do no lighting.
        if (DiffuseColor.a <= 0.01f)
            return false;


        //Prefix for container positioning
        Vector3 scale;
        float ScaleX = 1.0f;
        float ScaleY = 1.0f;

        // Render scale also scales the draw position about the screen origin, so X 500 at an
        // effective scale of 0.9 becomes 450.
        if (UseRenderScale)
        {
            ScaleX = RenderScale;
            ScaleY = RenderScale;

            if (UseRenderScaleMultiplier)
            {
                ScaleX = 1.0f - (((1.0f - ScaleX) * RenderScaleMMultiplier));
                ScaleY = 1.0f - (((1.0f - ScaleY) * RenderScaleMMultiplier));
            }

            X = Mathf.RoundToInt(X * ScaleX);
            Y = Mathf.RoundToInt(Y * ScaleY);
        }

        // RescaleNow records whether the sprite's half sizes must be multiplied. A pending
        // one-shot scale turns it on and multiplies into the render scale: RenderScale 0.8 with
        // NextXScale 2 gives ScaleX 1.6. The pending value is then cleared.
        bool RescaleNow = UseRenderScale;
        if (NextXScale >= 0f)
        {
            RescaleNow = true;
            ScaleX *= NextXScale;
            NextXScale = -1;
        }
        if (NextYScale >= 0f)
        {
            RescaleNow = true;
            ScaleY *= NextYScale;
            NextYScale = -1;
        }
        // The same factors go into the TRS matrix, so the drawn quad matches the half sizes used
        // for placement and culling.
        scale = new Vector3(ScaleX,
                            ScaleY,
                            1f);

        //horizontal
        float fixedHalfHeight = Sprite.fixedHalfHeight;
        float fixedHalfWidth = Sprite.fixedHalfWidth;
        if (RescaleNow)
        {
            fixedHalfWidth *= ScaleX;
            fixedHalfHeight *= ScaleY;
        }

        // Images less than 2 units tall after scaling are rejected, with log code f.
        if (fixedHalfHeight < 1f)
        {
            if (Debug_DrawImage)
                Debug.Log("DrawImage:f");
            return false;
        }

        // For ExtendedTiled, the caller's DrawWidth and DrawHeight replace the sprite size. They
        // are halved so the steps below can still treat them as half sizes, so DrawWidth 300
        // becomes 150.
        if (UVUseType == UVUseType.ExtendedTiled)
        {
            //then halve these, as it is not based around the center of the image
            fixedHalfHeight = DrawHeight / 2.0f;
            if (RescaleNow)
                fixedHalfHeight *= ScaleY;

            fixedHalfWidth = DrawWidth / 2.0f;
            if (RescaleNow)
                fixedHalfWidth *= ScaleY;
        }

        // Skews are calculated once here, before SkewBoundingValues reads them for culling and the
        // renderer receives them.
        if (BasicSkews != null)
            BasicSkews.CalculateSkews();

        //third the position
        Vector3 position;
        // The position is the quad's corner with the lowest x and y in y-up space, and the quad
        // extends twice each half size from it. Take ActualHeight 600, half sizes 16 and 8, X 100
        // and Y 50: the centre modes give (84, 542), the bottom-centre modes (84, 550) and the
        // upper-left default (100, 534).
        switch (DrawFrom)
        {
            case DrawFrom.CenterScreen:
            case DrawFrom.CenterGameUnits:
                {
                    position = new Vector3(X - fixedHalfWidth,
                                           ActualHeight - Y - fixedHalfHeight,
                                           0f);
                    break;
                }
            case DrawFrom.BottomCenterScreen:
            case DrawFrom.BottomCenterGameUnits:
                {
                    position = new Vector3(X - fixedHalfWidth,
                                           ActualHeight - Y,
                                           0f);
                    break;
                }
            default:
                {
                    position = new Vector3(X,
                                           ActualHeight - Y - (fixedHalfHeight + fixedHalfHeight),
                                           0f);
                    break;
                }
        }


        // Culling runs only when the rotation is within 5 degrees of zero or at 355 and above. At
        // other angles the upright rectangle would not bound the rotated quad, so culling is
        // skipped.
        if (RotationDegrees >= 355f || (RotationDegrees <= 5 && RotationDegrees >= -5))
        {
            float CurrentOffX = position.x;
            float CurrentOffY = position.y;
            float CurrentMaxX = CurrentOffX + fixedHalfWidth + fixedHalfWidth;
            float CurrentMaxY = CurrentOffY + fixedHalfHeight + fixedHalfHeight;

            // Skews can widen or move the rectangle, so its bounds are adjusted before the
            // off-screen test.
            if (BasicSkews != null)
                BasicSkews.SkewBoundingValues(ref CurrentOffX, ref CurrentOffY,
                                              ref CurrentMaxX, ref CurrentMaxY);

            //double check the offsets now:
            //I think letting even things off very slightly cut off edges, like a super small sliver at the edge, is prob okay
            //in exchange for this optimization benefit.
            if (CurrentMaxX < 0 || CurrentMaxY < 0 ||
                CurrentOffX > Game.Instance.ActualWidth || CurrentOffY > Game.Instance.ActualHeight)
            {
                if (Debug_DrawImage)
                    Debug.Log("DrawImage:g:" + CurrentOffX + "," + CurrentOffY + "|" + CurrentMaxX + "," + CurrentMaxY + "|   " + X + "," + Y); 
                // An image is culled only when it lies wholly past one screen edge; images that
                // overlap the screen only in part still draw.
                if (!Debug_DisableCulling)
                    return false;
            }
        }


        // The platform offset is added after culling, so it never changes the visibility test.
        position.x += platformPixelOffset;
        position.y += platformPixelOffset;

        Quaternion rotation = Quaternion.identity;

        // Only positive angles rotate; zero and negative values leave the image upright. The angle
        // is negated before use, so a positive input becomes a negative rotation about the z axis.
        if (RotationDegrees > 0)
        {
            RotationDegrees = -RotationDegrees;
            // The pivot depends on the anchor. Down uses the bottom centre and Up the top centre,
            // both moved by RotationOffset. CenterLeft uses the middle of the right edge,
            // CenterRight the middle of the left edge, and Center or any other anchor the middle.
            // RotateAround moves the quad's corner around that pivot, so the image turns about the
            // pivot and not about its corner.
            switch (Anchor)
            {
                case AnchorLocation.Down:
                    {
                        rotation = RotateAround(new Vector3(position.x + fixedHalfWidth + RotationOffset.X, position.y + RotationOffset.Y, position.z), ref position, new Vector3(0f, 0f, 1f), ref RotationDegrees);
                        break;
                    }
                case AnchorLocation.Up:
                    {
                        rotation = RotateAround(new Vector3(position.x + fixedHalfWidth + RotationOffset.X, position.y + fixedHalfHeight + fixedHalfHeight + RotationOffset.Y, position.z), ref position, new Vector3(0f, 0f, 1f), ref RotationDegrees);
                        break;
                    }
                case AnchorLocation.CenterLeft:
                    {
                        rotation = RotateAround(new Vector3(position.x + fixedHalfWidth + fixedHalfWidth, position.y + fixedHalfHeight, position.z), ref position, new Vector3(0f, 0f, 1f), ref RotationDegrees);
                        break;
                    }
                case AnchorLocation.CenterRight:
                    {
                        rotation = RotateAround(new Vector3(position.x, position.y + fixedHalfHeight, position.z), ref position, new Vector3(0f, 0f, 1f), ref RotationDegrees);
                        break;
                    }
                case AnchorLocation.Center:
                default:
                    {
                        rotation = RotateAround(new Vector3(position.x + fixedHalfWidth, position.y + fixedHalfHeight, position.z), ref position, new Vector3(0f, 0f, 1f), ref RotationDegrees);
                        break;
                    }
            }
        }

        // Z rotation turns about the x axis through the quad's own corner, so the position stays
        // put and only the orientation tilts. It is combined with any z-axis rotation already set.
        if (ZRotationDegrees > 0)
        {
            ZRotationDegrees = -ZRotationDegrees;
            if (rotation != Quaternion.identity)
                rotation *= RotateAround(new Vector3(position.x + 0, position.y + 0, position.z), ref position, new Vector3(1f, 0f, 0f), ref ZRotationDegrees);
            else
                rotation = RotateAround(new Vector3(position.x + 0, position.y + 0, position.z), ref position, new Vector3(1f, 0f, 0f), ref ZRotationDegrees);
        }

        // The lighting centre is rebuilt from the viewport-relative, scaled X and Y, still with a
        // top-left origin. Centre modes use X and Y as they are, bottom-centre modes move up half
        // a height, and upper-left moves right and down by the half sizes. Each call lights at 160
        // per second up to 40.
        if (UseMiddlingLightingModel)
        {
            switch (DrawFrom)
            {
                case DrawFrom.CenterScreen:
                case DrawFrom.CenterGameUnits:
                    {
                        HandleMiddlingLightingModel(ShaderType, Mathf.RoundToInt(X), Mathf.RoundToInt(Y), Mathf.RoundToInt(fixedHalfWidth + fixedHalfWidth), Mathf.RoundToInt(fixedHalfHeight + fixedHalfHeight), 160, 40, null);
                        break;
                    }
                case DrawFrom.BottomCenterScreen:
                case DrawFrom.BottomCenterGameUnits:
                    {
                        HandleMiddlingLightingModel(ShaderType, Mathf.RoundToInt(X), Mathf.RoundToInt(Y - fixedHalfHeight), Mathf.RoundToInt(fixedHalfWidth + fixedHalfWidth), Mathf.RoundToInt(fixedHalfHeight + fixedHalfHeight), 160, 40, null);
                        break;
                    }
                default:
                    {
                        HandleMiddlingLightingModel(ShaderType, Mathf.RoundToInt(X + fixedHalfWidth), Mathf.RoundToInt(Y + fixedHalfHeight), Mathf.RoundToInt(fixedHalfWidth + fixedHalfWidth), Mathf.RoundToInt(fixedHalfHeight + fixedHalfHeight), 160, 40, null);
                        break;
                    }
            }
        }

        // Stops after lighting and reports success, so an image with this shader can light tiles
        // without being drawn.
        if (FinalShaderType == FinalShaderType.DontDrawAtAll)
            return true;

        // Unity's TRS applies scale first, then rotation, then translation.
        Matrix4x4 matrix = Matrix4x4.TRS(position, rotation, scale);

        // Takes the next free renderer for this layer and fills it with the image, material,
        // matrix, tint and hue shift.
        DelayedRenderer Renderer = DelayedRenderer.GetNextFree(Layer);

        // None passes no UV data and Basic adds flips and skews. Both Extended types pass the draw
        // size and UV offsets; ExtendedStretched forces TileType.None, while ExtendedTiled keeps
        // the caller's tiling.
        switch (UVUseType)
        {
            case UVUseType.None:
                {
                    Renderer.SetUVUseTypeNone(Img.ID, Img, FinalShaderType, Material, matrix, Sprite, DiffuseColor, NextHueShift);
                    break;
                }
            case UVUseType.Basic:
                {
                    Renderer.SetUVUseTypeBasic(Img.ID, Img, FinalShaderType, Material, matrix, Sprite, DiffuseColor, FlipX, FlipY, BasicSkews, NextHueShift);
                    break;
                }
            case UVUseType.ExtendedTiled:
                {
                    Renderer.SetUVUseTypeExtended(Img.ID, Img, FinalShaderType, Material, matrix, Sprite, DiffuseColor, FlipX, FlipY, BasicSkews, DrawWidth, DrawHeight, UVX, UVY, NextHueShift, TileType, FadeType);
                    break;
                }
            case UVUseType.ExtendedStretched:
                {
                    Renderer.SetUVUseTypeExtended(Img.ID, Img, FinalShaderType, Material, matrix, Sprite, DiffuseColor, FlipX, FlipY, BasicSkews, DrawWidth, DrawHeight, UVX, UVY, NextHueShift, TileType.None, FadeType);
                    break;
                }
        }

        return true;
    }

    /// <summary>
    /// Returns the tint unchanged for the two lighting shaders, NormalImmuneToDiffuseOffsets and
    /// the two inverse-additive shaders. For every other shader, while UseDiffuseOffset is on,
    /// DiffuseOffsets is subtracted with a weight of 1 - DiffuseOffsetResistance.
    /// </summary>
    public Color ApplyDiffuseOffsets(Color Diffuse, ShaderType Shader)
    {
        switch (Shader)
        {
            case ShaderType.AdditiveAffectsLighting:
            case ShaderType.NormalAffectsLighting:
            case ShaderType.NormalImmuneToDiffuseOffsets:
            case ShaderType.InverseAdditiveWithAlpha:
            case ShaderType.InverseAdditive:
                return Diffuse;
            default:
                if (UseDiffuseOffset)
                    return ColorMath.SubtractColors(Diffuse, DiffuseOffsets, 1f - DiffuseOffsetResistance);
                return Diffuse;
        }
    }

    /// <summary>
    /// Rotates position about point by angle degrees around axis, and returns the rotation for use
    /// in the matrix. Example: pivot (10, 0), position (0, 0) and angle -90 about z turn the offset
    /// (-10, 0) into (0, 10), so position ends at (10, 10). The angle is passed by ref but is not
    /// changed.
    /// </summary>
    Quaternion RotateAround(Vector3 point, ref Vector3 position, Vector3 axis, ref float angle)
    {
        Quaternion quat = Quaternion.AngleAxis(angle, axis);
        Vector3 vector = position - point;
        vector = (quat * vector);
        position = point + vector;
        return quat;
    }

    #endregion

    #region DrawImageScaled
    /// <summary>
    /// The shortest overload uses UVUseType.None with no flips, skews or rotation offset; the next
    /// uses Basic with the given rotation anchor.
    /// </summary>
    public bool DrawImageScaled(IGameImage Img, int X, int Y, Color DiffuseColor, ShaderType ShaderType, float RotationDegrees, float ZRotationDegrees, float Scale, DrawFrom DrawFrom, DrawLayer Layer)
    {
        return DrawImageScaled(Img, X, Y, DiffuseColor, ShaderType, RotationDegrees, ZRotationDegrees, Scale, false, false, false, UVUseType.None, DrawFrom, AnchorLocation.Center, ZenmevelPoint.ZeroZeroPoint, null, Layer);
    }
    public bool DrawImageScaled(IGameImage Img, int X, int Y, Color DiffuseColor, ShaderType ShaderType, float RotationDegrees, float ZRotationDegrees, float Scale, bool FlipX, bool FlipY, bool SkipEffectivePositioning, DrawFrom DrawFrom, AnchorLocation RotationAnchor, DrawLayer Layer)
    {
        return DrawImageScaled(Img, X, Y, DiffuseColor, ShaderType, RotationDegrees, ZRotationDegrees, Scale, FlipX, FlipY, SkipEffectivePositioning, UVUseType.Basic, DrawFrom, RotationAnchor, ZenmevelPoint.ZeroZeroPoint, null, Layer);
    }
    /// <summary>
    /// A Scale of exactly 1 goes straight to DrawImage, which also applies the render-scale
    /// multiplier and any pending one-shot scales. Other scales use the steps below, which apply
    /// plain RenderScale and leave NextXScale and NextYScale untouched.
    /// </summary>
    public bool DrawImageScaled(IGameImage Img, int X, int Y, Color DiffuseColor, ShaderType ShaderType, float RotationDegrees, float ZRotationDegrees, float Scale, bool FlipX, bool FlipY, bool SkipEffectivePositioning, UVUseType UVUseType, DrawFrom DrawFrom, AnchorLocation RotationAnchor, ZenmevelPoint RotationOffset, IZenmevelSkews BasicSkews, DrawLayer Layer)
    {
        if (Scale == 1f)
            return DrawImage(Img, X, Y, DiffuseColor, ShaderType, RotationDegrees, ZRotationDegrees, FlipX, FlipY, 0, 0, 0, 0, SkipEffectivePositioning, UVUseType, DrawFrom, RotationAnchor, RotationOffset, BasicSkews, Layer);

        if (Img == null)
            return false;
        if (Img.CheckIfNeedsToLoad())
            return false;
        if (!ActuallyDrawImages)
            return false;

        if (GetEffectiveUseDiffuseAlternative(Layer))
            DiffuseColor *= DiffuseAlternative;

        FinalShaderType FinalShaderType = GameImage.GetFinalShaderType(ShaderType);

        Material Material = Img.GetMaterial(FinalShaderType);
        if (Material == null)
            return false;

        SpriteObject Sprite = Game.Instance.GetSpriteForImage(Img);
        if (Sprite == null)
            return false;

        switch (DrawFrom)
        {
            case DrawFrom.UpperLeftGameUnits:
            case DrawFrom.BottomCenterGameUnits:
            case DrawFrom.CenterGameUnits:
                {
                    X -= Game.Instance.ViewportX;
                    Y -= Game.Instance.ViewportY;
                    break;
                }
        }
        DiffuseColor = ApplyDiffuseOffsets(DiffuseColor, ShaderType);
        if (DiffuseColor.a <= .01f)
            return false;

        //Prefix for container positioning
        Vector3 scale;
        // Scale is applied to the half sizes before render scale. A 32-wide sprite at Scale 2 with
        // RenderScale 0.5 ends with half width 16 and a matrix scale of 1.
        float fixedHalfWidth = Sprite.fixedHalfWidth * Scale;
        float fixedHalfHeight = Sprite.fixedHalfHeight * Scale;

        if (UseRenderScale)
        {
            fixedHalfWidth = fixedHalfWidth * RenderScale;
            fixedHalfHeight = fixedHalfHeight * RenderScale;
            X = Mathf.RoundToInt(X * RenderScale);
            Y = Mathf.RoundToInt(Y * RenderScale);
            scale = new Vector3(RenderScale * Scale, RenderScale * Scale, 1f);
        }
        else
        {
            scale = new Vector3(Scale, Scale, 1f);
        }

        if (BasicSkews != null)
            BasicSkews.CalculateSkews();

        // Placement uses the same DrawFrom rules as DrawImage, giving the quad's lower corner in
        // y-up space.
        Vector3 position;
        switch (DrawFrom)
        {
            case DrawFrom.CenterScreen:
            case DrawFrom.CenterGameUnits:
                {
                    position = new Vector3(X - fixedHalfWidth,
                                           ActualHeight - Y - fixedHalfHeight,
                                           0f);
                    break;
                }
            case DrawFrom.BottomCenterScreen:
            case DrawFrom.BottomCenterGameUnits:
                {
                    position = new Vector3(X - fixedHalfWidth,
                                           ActualHeight - Y,
                                           0f);
                    break;
                }
            default:
                {
                    position = new Vector3(X,
                                           ActualHeight - Y - (fixedHalfHeight + fixedHalfHeight),
                                           0f);
                    break;
                }
        }

        // Here the off-screen test runs at every rotation angle, and there is no minimum-height
        // rejection.
        float CurrentOffX = position.x;
        float CurrentOffY = position.y;
        float CurrentMaxX = CurrentOffX + fixedHalfWidth + fixedHalfWidth;
        float CurrentMaxY = CurrentOffY + fixedHalfHeight + fixedHalfHeight;

        if (BasicSkews != null)
            BasicSkews.SkewBoundingValues(ref CurrentOffX, ref CurrentOffY,
                                          ref CurrentMaxX, ref CurrentMaxY);

        //double check the offsets now:
        //I think letting even things off very slightly cut off edges, like a super small sliver at the edge, is prob okay
        //in exchange for this optimization benefit.
        if (CurrentMaxX < 0 || CurrentMaxY < 0 ||
            CurrentOffX > Game.Instance.ActualWidth || CurrentOffY > Game.Instance.ActualHeight)
        {
            if (Debug_DrawImage)
                Debug.Log("DrawImage:g:" + CurrentOffX + "," + CurrentOffY + "|" + CurrentMaxX + "," + CurrentMaxY + "|   " + X + "," + Y); 
            if (!Debug_DisableCulling)
                return false;
        }

        position.x += platformPixelOffset;
        position.y += platformPixelOffset;

        Quaternion rotation = Quaternion.identity;

        // Rotation, Z rotation and the lighting call follow DrawImage's rules, using the half
        // sizes scaled above.
        if (RotationDegrees > 0)
        {
            RotationDegrees = -RotationDegrees;
            switch (RotationAnchor)
            {
                case AnchorLocation.Down:
                    {
                        rotation = RotateAround(new Vector3(position.x + fixedHalfWidth + RotationOffset.X, position.y + RotationOffset.Y, position.z), ref position, new Vector3(0f, 0f, 1f), ref RotationDegrees);
                        break;
                    }
                case AnchorLocation.Up:
                    {
                        rotation = RotateAround(new Vector3(position.x + fixedHalfWidth + RotationOffset.X, position.y + fixedHalfHeight + fixedHalfHeight + RotationOffset.Y, position.z), ref position, new Vector3(0f, 0f, 1f), ref RotationDegrees);
                        break;
                    }
                case AnchorLocation.CenterLeft:
                    {
                        rotation = RotateAround(new Vector3(position.x + fixedHalfWidth + fixedHalfWidth, position.y + fixedHalfHeight, position.z), ref position, new Vector3(0f, 0f, 1f), ref RotationDegrees);
                        break;
                    }
                case AnchorLocation.CenterRight:
                    {
                        rotation = RotateAround(new Vector3(position.x, position.y + fixedHalfHeight, position.z), ref position, new Vector3(0f, 0f, 1f), ref RotationDegrees);
                        break;
                    }
                case AnchorLocation.Center:
                default:
                    {
                        rotation = RotateAround(new Vector3(position.x + fixedHalfWidth, position.y + fixedHalfHeight, position.z), ref position, new Vector3(0f, 0f, 1f), ref RotationDegrees);
                        break;
                    }
            }
        }

        if (ZRotationDegrees > 0)
        {
            ZRotationDegrees = -ZRotationDegrees;
            if (rotation != Quaternion.identity)
                rotation *= RotateAround(new Vector3(position.x + 0, position.y + 0, position.z), ref position, new Vector3(1f, 0f, 0f), ref ZRotationDegrees);
            else
                rotation = RotateAround(new Vector3(position.x + 0, position.y + 0, position.z), ref position, new Vector3(1f, 0f, 0f), ref ZRotationDegrees);
        }

        if (UseMiddlingLightingModel)
        {
            switch (DrawFrom)
            {
                case DrawFrom.CenterScreen:
                case DrawFrom.CenterGameUnits:
                    {
                        HandleMiddlingLightingModel(ShaderType, Mathf.RoundToInt(X), Mathf.RoundToInt(Y), Mathf.RoundToInt(fixedHalfWidth + fixedHalfWidth), Mathf.RoundToInt(fixedHalfHeight + fixedHalfHeight), 160, 40, null);
                        break;
                    }
                case DrawFrom.BottomCenterScreen:
                case DrawFrom.BottomCenterGameUnits:
                    {
                        HandleMiddlingLightingModel(ShaderType, Mathf.RoundToInt(X), Mathf.RoundToInt(Y - fixedHalfHeight), Mathf.RoundToInt(fixedHalfWidth + fixedHalfWidth), Mathf.RoundToInt(fixedHalfHeight + fixedHalfHeight), 160, 40, null);
                        break;
                    }
                default:
                    {
                        HandleMiddlingLightingModel(ShaderType, Mathf.RoundToInt(X + fixedHalfWidth), Mathf.RoundToInt(Y + fixedHalfHeight), Mathf.RoundToInt(fixedHalfWidth + fixedHalfWidth), Mathf.RoundToInt(fixedHalfHeight + fixedHalfHeight), 160, 40, null);
                        break;
                    }
            }
        }

        if (FinalShaderType == FinalShaderType.DontDrawAtAll)
            return true;

        Matrix4x4 matrix = Matrix4x4.TRS(position, rotation, scale);

        DelayedRenderer Renderer = DelayedRenderer.GetNextFree(Layer);
        switch (UVUseType)
        {
            case UVUseType.None:
                {
                    Renderer.SetUVUseTypeNone(Img.ID, Img, FinalShaderType, Material, matrix, Sprite, DiffuseColor, NextHueShift);
                    break;
                }
            case UVUseType.Basic:
                {
                    Renderer.SetUVUseTypeBasic(Img.ID, Img, FinalShaderType, Material, matrix, Sprite, DiffuseColor, FlipX, FlipY, BasicSkews, NextHueShift);
                    break;
                }
        }

        return true;
    }
    #endregion

    #region Text Handling
    /// <summary>
    /// Maps a font type to the matching style held by MainCameraLogic.Instance; a type not listed
    /// returns null.
    /// </summary>
    public static GUIStyle GetGUIStyle(FontType Type)
    {
        GUIStyle Style = null;
        switch (Type)
        {
            case FontType.LightNormal:
                {
                    Style = MainCameraLogic.Instance.StyleLightNormal;
                    break;
                }
            case FontType.LightNormalNowrap:
                {
                    Style = MainCameraLogic.Instance.StyleLightNormalNowrap;
                    break;
                }
            case FontType.LightSmall:
                {
                    Style = MainCameraLogic.Instance.StyleLightSmall;
                    break;
                }
            case FontType.BlackSemiSmall:
                {
                    Style = MainCameraLogic.Instance.StyleBlackSemiSmall;
                    break;
                }
            case FontType.BlackSemiTiny:
                {
                    Style = MainCameraLogic.Instance.StyleBlackSemiTiny;
                    break;
                }
            case FontType.ChatText:
                {
                    Style = MainCameraLogic.Instance.StyleChatText;
                    break;
                }
            case FontType.BlackSmall:
                {
                    Style = MainCameraLogic.Instance.StyleBlackSmall;
                    break;
                }
            case FontType.BlackTiny:
                {
                    Style = MainCameraLogic.Instance.StyleBlackTiny;
                    break;
                }
        }

        return Style;
    }

    /// <summary>
    /// Multiplies text alpha in both sprite-text methods while it is below 1; at 1 or more the
    /// colour is left alone.
    /// </summary>
    public float TextAlpha = 1f;

    /// <summary>
    /// The scale is CharacterSize divided by the font's native pixel size, so 24 over 32 gives
    /// 0.75. The measured width and height are rounded up to whole units, and a missing font gives
    /// a zero size.
    /// </summary>
    public ZenmevelSize MeasureSpriteText(string Text, BitmapFontType Type, float CharacterSize)
    {
        SpriteFont Font = SpriteFont.GetFont(Type);
        if (Font == null)
            return ZenmevelSize.ZeroZeroInstance;

        float Scale = CharacterSize / Font.PixelSize;
        float HeightResult;
        float WidthResult = Font.GetWidthAndHeight(Text, Scale, out HeightResult, true);

        return ZenmevelSize.Create(Mathf.CeilToInt(WidthResult), Mathf.CeilToInt(HeightResult));
    }

    /// <summary>
    /// Measures like MeasureSpriteText, but the font also word-wraps Text to MaxWidth. Text is
    /// passed by reference, so the caller gets back the wrapped string to draw.
    /// </summary>
    public ZenmevelSize MeasureAndWordWrapSpriteText(ref string Text, float MaxWidth, BitmapFontType Type, float CharacterSize)
    {
        SpriteFont Font = SpriteFont.GetFont(Type);
        if (Font == null)
            return ZenmevelSize.ZeroZeroInstance;

        float Scale = CharacterSize / Font.PixelSize;
        float HeightResult;
        float WidthResult = Font.GetWidthAndHeightAndWordwrap(ref Text, Scale, out HeightResult, true, MaxWidth);

        return ZenmevelSize.Create(Mathf.CeilToInt(WidthResult), Mathf.CeilToInt(HeightResult));
    }

    /// <summary>
    /// Forwards with KeepOnscreen off.
    /// </summary>
    public void DrawSpriteTextAutosized(string Text, int X, int Y, int MaxWidth, int PaddingX, int PaddingY, AnchorLocation Anchor, Color DiffuseColor, BitmapFontType Type, float CharacterSize, DrawIn DrawIn, NonWindowFadeDisplayType FadeType, Sprite9PartMeshDefinition Def, DrawLayer Layer)
    {
        DrawSpriteTextAutosized(Text, X, Y, MaxWidth, PaddingX, PaddingY, Anchor, DiffuseColor, Type, CharacterSize, DrawIn, FadeType, false, Def, Layer);
    }

    /// <summary>
    /// Measures and wraps the text, moves X and Y so the anchor lands on the given point, and can
    /// clamp the box onto the screen. It then queues the text and, when a nine-part definition is
    /// given, a padded background box around it.
    /// </summary>
    public void DrawSpriteTextAutosized(string Text, int X, int Y, int MaxWidth, int PaddingX, int PaddingY, AnchorLocation Anchor, Color DiffuseColor, BitmapFontType Type, float CharacterSize, DrawIn DrawIn, NonWindowFadeDisplayType FadeType, bool KeepOnscreen, Sprite9PartMeshDefinition Def, DrawLayer Layer)
    {
        // Game-unit positions are converted to screen units by the game's PointToCursor;
        // everything after this works in screen units.
        if (DrawIn == DrawIn.GameUnits)
        {
            ZenmevelPoint Point = Game.Instance.PointToCursor(X, Y);
            X = Point.X;
            Y = Point.Y;
        }

        ZenmevelSize Size = MeasureAndWordWrapSpriteText(ref Text, MaxWidth, Type, CharacterSize);
        // For Up anchors Y drops by the full height, so the given point becomes the text's bottom
        // edge. Centre and side anchors subtract half the height. Down anchors and any others keep
        // the point at the top edge.
        switch (Anchor)
        {
            case AnchorLocation.Up:
            case AnchorLocation.UpLeft:
            case AnchorLocation.UpRight:
                {
                    Y = Y - Size.Height;
                    break;
                }
            case AnchorLocation.Center:
            case AnchorLocation.Left:
            case AnchorLocation.Right:
            case AnchorLocation.CenterLeft:
            case AnchorLocation.CenterRight:
                {
                    Y = Y - (Size.Height / 2);
                    break;
                }
        }

        // Horizontal anchoring: with a 200x40 box at (400, 300) and the Center anchor, X becomes
        // 300 and Y 280. Left-side anchors keep X.
        switch (Anchor)
        {
            case AnchorLocation.CenterLeft:
                {
                    X = X - (Size.Width / 4);
                    break;
                }
            case AnchorLocation.Center:
            case AnchorLocation.Up:
            case AnchorLocation.Down:
                {
                    X = X - (Size.Width / 2);
                    break;
                }
            case AnchorLocation.CenterRight:
                {
                    X = X - ((Size.Width / 2) + (Size.Width / 4));
                    break;
                }
            case AnchorLocation.Right:
            case AnchorLocation.UpRight:
            case AnchorLocation.DownRight:
                {
                    X = X - Size.Width;
                    break;
                }
        }

        // The right and bottom edges are clamped first and the left and top last, so text wider or
        // taller than the screen ends up at 0.
        if (KeepOnscreen)
        {
            if (X + Size.Width > Game.Instance.ActualWidth)
                X = Game.Instance.ActualWidth - Size.Width;
            if (X < 0)
                X = 0;
            if (Y + Size.Height > Game.Instance.ActualHeight)
                Y = Game.Instance.ActualHeight - Size.Height;
            if (Y < 0)
                Y = 0;
        }

        // Skipped when wholly off screen, either starting past the right or bottom edge or ending
        // before the left or top edge.
        if (X > Game.Instance.ActualWidth || Y > Game.Instance.ActualHeight || X < -Size.Width || Y < -Size.Height)
            return;

        if (TextAlpha < 1f)
            DiffuseColor.a = DiffuseColor.a * TextAlpha;

        // The fade works on the colour already reduced by TextAlpha.
        DiffuseColor = NonWindowFadeDisplayTypeData.Fade(FadeType, DiffuseColor);

        float XOffset = X + platformPixelOffset;
        float YOffset = Y + platformPixelOffset;

        DelayedSpriteText RenderObject = DelayedSpriteText.GetNextFree(Layer);
        // The text was already wrapped, so it is queued with very large bounds and left alignment.
        RenderObject.SetTextToDisplay(Text, XOffset, YOffset, 100000, 100000, CharacterSize, DiffuseColor, Type, SpriteText.Alignment_Type.Left);

        // Padding grows the box on every side, so a 200x40 text with padding 10 and 5 gets a
        // 220x50 box that starts 10 left and 5 up. It is drawn in screen units because X and Y
        // were already converted, and AutoOffsetForBorders then adds the definition's borders.
        if (Def != null)
        {
            //Move the box up by the padding sizes
            X -= PaddingX;
            Y -= PaddingY;

            Size.Width = Size.Width + (PaddingX * 2);
            Size.Height = Size.Height + (PaddingY * 2);

            Draw9PartSprite(Def, X, Y, Size.Width, Size.Height, true, DrawIn.ScreenUnits, NonWindowFadeDisplayTypeData.Fade(FadeType, ColorMath.White), Layer);
        }
    }

    /// <summary>
    /// The short overloads use 10000 for width and height and left alignment.
    /// </summary>
    public void DrawSpriteText(string Text, int X, int Y, float CharacterSize, Color DiffuseColor, BitmapFontType Type, DrawIn DrawIn, DrawLayer Layer)
    {
        DrawSpriteText(Text, X, Y, 10000, 10000, CharacterSize, DiffuseColor, Type, SpriteText.Alignment_Type.Left, DrawIn, Layer);
    }
    public void DrawSpriteText(string Text, int X, int Y, int Width, int Height, float CharacterSize, Color DiffuseColor, BitmapFontType Type, DrawIn DrawIn, DrawLayer Layer)
    {
        DrawSpriteText(Text, X, Y, Width, Height, CharacterSize, DiffuseColor, Type, SpriteText.Alignment_Type.Left, DrawIn, Layer);
    }
    public void DrawSpriteText(string Text, int X, int Y, float CharacterSize, Color DiffuseColor, BitmapFontType Type, SpriteText.Alignment_Type Alignment, DrawIn DrawIn, DrawLayer Layer)
    {
        DrawSpriteText(Text, X, Y, 10000, 10000, CharacterSize, DiffuseColor, Type, Alignment, DrawIn, Layer);
    }
    /// <summary>
    /// Converts game units with PointToCursor, culls against the given Width and Height, applies
    /// TextAlpha and the platform offset, and queues the text without measuring or wrapping it.
    /// </summary>
    public void DrawSpriteText(string Text, int X, int Y, int Width, int Height, float CharacterSize, Color DiffuseColor, BitmapFontType Type, SpriteText.Alignment_Type Alignment, DrawIn DrawIn, DrawLayer Layer)
    {
        if (DrawIn == DrawIn.GameUnits)
        {
            ZenmevelPoint Point = Game.Instance.PointToCursor(X, Y);
            X = Point.X;
            Y = Point.Y;
        }

        if (X > Game.Instance.ActualWidth || Y > Game.Instance.ActualHeight || X < -Width || Y < -Height)
            return;

        if (TextAlpha < 1f)
            DiffuseColor.a = DiffuseColor.a * TextAlpha;

        float XOffset = X + platformPixelOffset;
        float YOffset = Y + platformPixelOffset;


        DelayedSpriteText RenderObject = DelayedSpriteText.GetNextFree(Layer);
        RenderObject.SetTextToDisplay(Text, XOffset, YOffset, Width, Height, CharacterSize, DiffuseColor, Type, Alignment);
    }
    #endregion

    #region Draw9PartSprite

    /// <summary>
    /// Queues a nine-part sprite for a box given by its top-left corner and size.
    /// </summary>
    public void Draw9PartSprite(Sprite9PartMeshDefinition Def, int X, int Y, int Width, int Height, bool AutoOffsetForBorders, DrawIn DrawIn, Color DiffuseColor, DrawLayer Layer)
    {
        if (Def == null || Def.Image == null)
            return;

        // A missing texture is queued for loading, unless loading already failed, and the box is
        // skipped for this call.
        if (Def.Image.Texture == null)
        {
            if(!Def.Image.FailedToLoad)
                Def.Image.QueueForLoading();
            return;
        }

        if (!ActuallyDrawImages)
            return;

        if(Def.Image.Texture.width <= 0 || Def.Image.Texture.height <= 0)
            return;

        // With AutoOffsetForBorders the given box is the inner area, and the borders are added
        // around it. Borders of 8 on each side turn X 100 and Width 200 into X 92 and Width 216.
        if(AutoOffsetForBorders)
        {
            X -= Def.BorderLeft;
            Y -= Def.BorderTop;
            Width += (Def.BorderLeft + Def.BorderRight);
            Height += (Def.BorderTop + Def.BorderBottom);
        }

        if (DrawIn == DrawIn.GameUnits)
        {
            ZenmevelPoint Point = Game.Instance.PointToCursor(X, Y);
            X = Point.X;
            Y = Point.Y;
        }

        // Flips Y to the box's bottom edge in y-up space: a 600-high screen with Y 50 and Height
        // 100 gives 450. This reads Game.Instance.ActualHeight directly, not the field set by
        // Reset.
        Y = Game.Instance.ActualHeight - (Y + Height);

        float XOffset = X + platformPixelOffset;
        float YOffset = Y + platformPixelOffset;

        Delayed9PartSprite RenderObject = Delayed9PartSprite.GetNextFree(Layer);
        RenderObject.Set9PartMeshToDisplay(Def, XOffset, YOffset, Width, Height, DiffuseColor);
    }
    #endregion

    #region Drawing Lines

    /// <summary>
    /// Short overloads use the Normal shader, the shared line image, no UV offsets and allow point
    /// flipping.
    /// </summary>
    public bool DrawLineAngled(float P1X, float P1Y, float P2X, float P2Y, float FullThickness, Color DiffuseColor, DrawIn DrawIn, DrawLayer Layer)
    {
        return DrawLineAngled(P1X, P1Y, P2X, P2Y, FullThickness, DiffuseColor, ShaderType.Normal, null, 0, 0, UVUseType.None, DrawIn, false, Layer);
    }
    public bool DrawLineAngled(float P1X, float P1Y, float P2X, float P2Y, float FullThickness, Color DiffuseColor, ShaderType ShaderType, GameImage OverridingImage, DrawIn DrawIn, DrawLayer Layer)
    {
        return DrawLineAngled(P1X, P1Y, P2X, P2Y, FullThickness, DiffuseColor, ShaderType, OverridingImage, 0, 0, UVUseType.None, DrawIn, false, Layer);
    }
    /// <summary>
    /// Draws a line of FullThickness between two points as one quad. The quad sits at the first
    /// point after a shift of half the thickness across the line, is rotated by the angle between
    /// the points and is stretched to their distance. Returns false when nothing is queued.
    /// </summary>
    public bool DrawLineAngled(float P1X, float P1Y, float P2X, float P2Y, float FullThickness, Color DiffuseColor, ShaderType ShaderType, GameImage OverridingImage, float UVX, float UVY, UVUseType UVUseType, DrawIn DrawIn, bool DisallowPointFlipping, DrawLayer Layer)
    {
        GameImage Img;
        if (OverridingImage != null)
            Img = OverridingImage;
        else
        {
            Img = imgLine;
        }

        if (Img == null)
            return false;
        // An unloaded texture is queued for loading unless it is already loading, and the line is
        // skipped for this call.
        if (Img.Texture == null)
        {
            if (!Img.IsCurrentlyLoading)
                Img.QueueForLoading();
            return false;
        }
        if (!ActuallyDrawImages)
            return false;

        FinalShaderType FinalShaderType = GameImage.GetFinalShaderType(ShaderType);
        Material Material = Img.GetMaterial(FinalShaderType);
        if (Material == null)
            return false;

        SpriteObject Sprite = Game.Instance.GetSpriteForImage(Img);
        if (Sprite == null)
            return false;

        if (DrawIn == DrawIn.GameUnits)
        {
            P1X -= Game.Instance.ViewportX;
            P1Y -= Game.Instance.ViewportY;
            P2X -= Game.Instance.ViewportX;
            P2Y -= Game.Instance.ViewportY;
        }

        // With render scale on, both points and the thickness are scaled. Game-unit lines have
        // their points scaled by RenderScale even while it is off, but their thickness is not
        // scaled.
        if(UseRenderScale)
        {
            FullThickness = FullThickness * RenderScale;
            P1X = P1X * RenderScale;
            P1Y = P1Y * RenderScale;
            P2X = P2X * RenderScale;
            P2Y = P2Y * RenderScale;
        }
        else if (DrawIn == DrawIn.GameUnits)
        {
            P1X = P1X * RenderScale;
            P1Y = P1Y * RenderScale;
            P2X = P2X * RenderScale;
            P2Y = P2Y * RenderScale;
        }

        // Lines thinner than 0.2 after scaling are dropped.
        if (FullThickness < 0.2)
            return false;

        DiffuseColor = ApplyDiffuseOffsets(DiffuseColor, ShaderType);

        //prefer going left to right
        if (!DisallowPointFlipping && (P1X < P2X || P1Y < P2Y))
        {
            // Points swap whenever the first is left of, or has a lower y than, the second, so (0,
            // 0) to (30, 40) becomes (30, 40) to (0, 0). The first point sets where the quad is
            // placed, so DisallowPointFlipping keeps the caller's order for that.
            float tempX = P2X;
            float tempY = P2Y;
            P2X = P1X;
            P2Y = P1Y;
            P1X = tempX;
            P1Y = tempY;
        }

        // Measured after flipping and before the shift. Both ends move by the same offset, so this
        // is also the drawn length.
        float Dist = (float)Mat.DistanceBetweenPointsD(P1X, P1Y, P2X, P2Y);

        //auto-hide near-vertical-or-horizontal lines that are exceedingly small
        if (Dist < 5)
            return false;

        // The shift is half the thickness along the unit vector (-deltaY, deltaX) / Dist. For P1
        // (30, 40), P2 (0, 0) and thickness 4: Dist is 50, nx = 2 × 0.8 = 1.6 and ny = 2 × -0.6 =
        // -1.2. Lines with deltaX 0 use (HalfThickness, 0), and lines with deltaY 0 use (0,
        // HalfThickness).
        float HalfThickness = FullThickness / 2.0f;

        float deltaX = P2X - P1X;
        float deltaY = P2Y - P1Y;

        float nx, ny;

        if (deltaX == 0) //up/down
        {
            nx = HalfThickness;
            ny = 0;
        }
        else if (deltaY == 0) //left/right
        {
            nx = 0;
            ny = HalfThickness;
        }
        else
        {
            float invLen = -deltaY / Dist;
            float TempNY = deltaX / Dist;

            nx = HalfThickness * invLen;
            ny = HalfThickness * TempNY;
        }

        // Both ends move by the same offset, so length and angle stay the same.
        P1X = P1X + nx;
        P1Y = P1Y + ny;

        P2X = P2X + nx;
        P2Y = P2Y + ny;

        // The angle is taken from the shifted points and negated. The pivot is the quad's own
        // position, so only the orientation changes.
        float angle = (float)Mat.AngleBetweenPointsDegreesDouble(P1X, P1Y, P2X, P2Y);
        Vector3 position = new Vector3(P1X,
                                       ActualHeight - P1Y,
                                       0f);
        position.x += platformPixelOffset;
        position.y += platformPixelOffset;

        Quaternion rotation = Quaternion.identity;

        angle = -angle;
        rotation = RotateAround(new Vector3(position.x, position.y, position.z), ref position, new Vector3(0f, 0f, 1f), ref angle);

        // Here the alternative tint is multiplied after the diffuse offsets.
        if (GetEffectiveUseDiffuseAlternative(Layer))
            DiffuseColor *= DiffuseAlternative;

        DelayedRenderer Renderer = DelayedRenderer.GetNextFree(Layer);

        // None stretches the image to the line's length and thickness, so a 64-wide image under a
        // 128-long line gets x scale 2. ExtendedTiled keeps x scale 1 and passes the length as
        // draw width. ExtendedStretched scales like None and passes the image's own size.
        switch (UVUseType)
        {
            case UVUseType.None:
                {
                    float ScaleX = Dist / Img.ImageWidth;
                    float ScaleY = FullThickness / Img.ImageHeight;
                    Matrix4x4 matrix = Matrix4x4.TRS(position, rotation, new Vector3(ScaleX, ScaleY, 1f));
                    Renderer.SetUVUseTypeNone(Img.ID, Img, FinalShaderType, Material, matrix, Sprite, DiffuseColor, NextHueShift);
                    break;
                }
            case UVUseType.ExtendedTiled:
                {
                    float ScaleY = FullThickness / Img.ImageHeight;
                    Matrix4x4 matrix = Matrix4x4.TRS(position, rotation, new Vector3(1f, ScaleY, 1f));
                    Renderer.SetUVUseTypeExtended(Img.ID, Img, FinalShaderType, Material, matrix, Sprite, DiffuseColor, false, false, null, Dist, Img.ImageHeight, UVX, UVY, NextHueShift, TileType.XY, FadeType.None);
                    break;
                }
            case UVUseType.ExtendedStretched:
                {
                    float ScaleX = Dist / Img.ImageWidth;
                    float ScaleY = FullThickness / Img.ImageHeight;
                    Matrix4x4 matrix = Matrix4x4.TRS(position, rotation, new Vector3(ScaleX, ScaleY, 1f));
                    Renderer.SetUVUseTypeExtended(Img.ID, Img, FinalShaderType, Material, matrix, Sprite, DiffuseColor, false, false, null, Img.ImageWidth, Img.ImageHeight, UVX, UVY, NextHueShift, TileType.XY, FadeType.None);
                    break;
                }
        }

        return true;
    }

    /// <summary>
    /// Short overload: Normal shader, and the alternative tint applies.
    /// </summary>
    public bool DrawLineHorizontal(int X1, int X2, int Y, float HalfThickness, Color DiffuseColor, DrawIn DrawIn, DrawLayer Layer)
    {
        return DrawLineHorizontal(X1, X2, Y, HalfThickness, DiffuseColor, ShaderType.Normal, DrawIn, false, Layer);
    }
    /// <summary>
    /// Draws an unrotated line from X1 to X2 at height Y. The x scale is (X2 - X1) shifted right by
    /// one, which is half the span rounded down: X1 10 and X2 111 give 50.
    /// </summary>
    public bool DrawLineHorizontal(int X1, int X2, int Y, float HalfThickness, Color DiffuseColor, ShaderType ShaderType, DrawIn DrawIn, bool IsImmuneToUseDiffuseAlternative, DrawLayer Layer)
    {
        GameImage Img = imgLine;
        if (Img == null)
            return false;
        if (Img.Texture == null)
        {
            if (!Img.IsCurrentlyLoading)
                Img.QueueForLoading();
            return false;
        }
        if (!ActuallyDrawImages)
            return false;

        if (DrawIn == DrawIn.GameUnits)
        {
            X1 -= Game.Instance.ViewportX;
            X2 -= Game.Instance.ViewportX;
            Y -= Game.Instance.ViewportY;
        }

        if (UseRenderScale)
        {
            HalfThickness = HalfThickness * RenderScale;
            X1 = Mathf.RoundToInt(X1 * RenderScale);
            X2 = Mathf.RoundToInt(X2 * RenderScale);
            Y = Mathf.RoundToInt(Y * RenderScale);
        }
        else if (DrawIn == DrawIn.GameUnits)
        {
            X1 = Mathf.RoundToInt(X1 * RenderScale);
            X2 = Mathf.RoundToInt(X2 * RenderScale);
            Y = Mathf.RoundToInt(Y * RenderScale);
        }

        // Culled when the line ends left of 0, lies wholly above 0, starts past the viewport width
        // or lies wholly below the viewport height. This uses ViewportWidth and ViewportHeight,
        // while image culling uses ActualWidth and ActualHeight.
        if (X2 < 0 || ((float)Y) + HalfThickness < 0f || X1 > Game.Instance.ViewportWidth || ((float)Y) - HalfThickness > Game.Instance.ViewportHeight)
            return false;

        FinalShaderType FinalShaderType = GameImage.GetFinalShaderType(ShaderType);
        Material Material = Img.GetMaterial(FinalShaderType);
        if (Material == null)
            return false;

        SpriteObject Sprite = Game.Instance.GetSpriteForImage(Img);
        if (Sprite == null)
            return false;

        DiffuseColor = ApplyDiffuseOffsets(DiffuseColor, ShaderType);

        // IsImmuneToUseDiffuseAlternative keeps the line's colour on layers that would otherwise
        // take the alternative tint.
        if (GetEffectiveUseDiffuseAlternative(Layer) && !IsImmuneToUseDiffuseAlternative)
            DiffuseColor *= DiffuseAlternative;

        // The quad's lower edge lies HalfThickness below the line in y-up space: ActualHeight 600,
        // Y 100 and HalfThickness 2 put it at y 498. The matrix uses the half span and
        // HalfThickness as its scales.
        Vector3 position = new Vector3(X1,
                                       ActualHeight - Y - HalfThickness,
                                       0f);
        position.x += platformPixelOffset;
        position.y += platformPixelOffset;

        Quaternion rotation = Quaternion.identity;

        Matrix4x4 matrix = Matrix4x4.TRS(position, rotation, new Vector3((X2 - X1) >> 1, HalfThickness, 1f));
        DelayedRenderer Renderer = DelayedRenderer.GetNextFree(Layer);
        Renderer.SetUVUseTypeNone(Img.ID, Img, FinalShaderType, Material, matrix, Sprite, DiffuseColor, NextHueShift);
        return true;
    }

    /// <summary>
    /// Short overload: Normal shader, with the extra flag off.
    /// </summary>
    public bool DrawLineVertical(int X, int Y1, int Y2, float HalfThickness, Color DiffuseColor, DrawIn DrawIn, DrawLayer Layer)
    {
        return DrawLineVertical(X, Y1, Y2, HalfThickness, DiffuseColor, ShaderType.Normal, DrawIn, false, Layer);
    }
    /// <summary>
    /// Vertical counterpart: the quad starts at X - HalfThickness and at the y-up position of Y2.
    /// Its scales are HalfThickness and half of Y2 - Y1, rounded down.
    /// </summary>
    public bool DrawLineVertical(int X, int Y1, int Y2, float HalfThickness, Color DiffuseColor, ShaderType ShaderType, DrawIn DrawIn, bool IsImmuneToOverallRotationsWithoutColorization, DrawLayer Layer)
    {
        GameImage Img = imgLine;
        if (Img == null)
            return false;
        if (Img.Texture == null)
        {
            if (!Img.IsCurrentlyLoading)
                Img.QueueForLoading();
            return false;
        }
        if (!ActuallyDrawImages)
            return false;

        if (DrawIn == DrawIn.GameUnits)
        {
            X -= Game.Instance.ViewportX;
            Y1 -= Game.Instance.ViewportY;
            Y2 -= Game.Instance.ViewportY;
        }

        if (UseRenderScale)
        {
            HalfThickness = HalfThickness * RenderScale;
            X = Mathf.RoundToInt(X * RenderScale);
            Y1 = Mathf.RoundToInt(Y1 * RenderScale);
            Y2 = Mathf.RoundToInt(Y2 * RenderScale);
        }
        else if (DrawIn == DrawIn.GameUnits)
        {
            X = Mathf.RoundToInt(X * RenderScale);
            Y1 = Mathf.RoundToInt(Y1 * RenderScale);
            Y2 = Mathf.RoundToInt(Y2 * RenderScale);
        }

        // Culled when the line lies wholly left of 0 or past the viewport width, ends above 0, or
        // starts below the viewport height.
        if ((float)X + HalfThickness < 0f || Y2 < 0 || (float)X - HalfThickness > Game.Instance.ViewportWidth || Y1 > Game.Instance.ViewportHeight)
            return false;

        FinalShaderType FinalShaderType = GameImage.GetFinalShaderType(ShaderType);
        Material Material = Img.GetMaterial(FinalShaderType);
        if (Material == null)
            return false;

        SpriteObject Sprite = Game.Instance.GetSpriteForImage(Img);
        if (Sprite == null)
            return false;

        // Only the alternative tint is applied here; this method does not call
        // ApplyDiffuseOffsets.
        if (GetEffectiveUseDiffuseAlternative(Layer))
            DiffuseColor *= DiffuseAlternative;

        Vector3 position = new Vector3((float)X - HalfThickness, (float)(ActualHeight - Y2), 0f);
        position.x += platformPixelOffset;
        position.y += platformPixelOffset;

        Quaternion rotation = Quaternion.identity;

        Matrix4x4 matrix = Matrix4x4.TRS(position, rotation, new Vector3(HalfThickness, (float)((Y2 - Y1) >> 1), 1f));
        DelayedRenderer Renderer = DelayedRenderer.GetNextFree(Layer);
        Renderer.SetUVUseTypeNone(Img.ID, Img, FinalShaderType, Material, matrix, Sprite, DiffuseColor, NextHueShift);
        return true;
    }

    /// <summary>
    /// Outlines a Rect in screen units on the DebugText layer with four white lines of half
    /// thickness 0.5. The horizontal lines run between the rect's x edges, and the vertical lines
    /// between its y edges.
    /// </summary>
    public void Debug_DrawUnityRect(Rect Rect)
    {
        DrawLineHorizontal(Mathf.RoundToInt(Rect.xMin), Mathf.RoundToInt(Rect.xMax), Mathf.RoundToInt(Rect.yMin), .5f, ColorMath.White, DrawIn.ScreenUnits, DrawLayer.DebugText);
        DrawLineHorizontal(Mathf.RoundToInt(Rect.xMin), Mathf.RoundToInt(Rect.xMax), Mathf.RoundToInt(Rect.yMax), .5f, ColorMath.White, DrawIn.ScreenUnits, DrawLayer.DebugText);
        DrawLineVertical(Mathf.RoundToInt(Rect.xMin), Mathf.RoundToInt(Rect.yMin), Mathf.RoundToInt(Rect.yMax), .5f, ColorMath.White, DrawIn.ScreenUnits, DrawLayer.DebugText);
        DrawLineVertical(Mathf.RoundToInt(Rect.xMax), Mathf.RoundToInt(Rect.yMin), Mathf.RoundToInt(Rect.yMax), .5f, ColorMath.White, DrawIn.ScreenUnits, DrawLayer.DebugText);
    }
    #endregion
}
