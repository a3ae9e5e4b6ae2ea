/*
 * Holds one drawable layer of a tile: its layer type, mirroring and rotation, the animator it
 * draws, and an optional link to a group of tiles drawn as one. After load,
 * ConstructNonSerializedData looks at neighbouring tiles in the chunk to pick a side type, and
 * picks an animator from it. Render then runs each frame. It prefers the cross-tile path, where
 * one parent layer draws the whole group, and falls back to drawing just this tile, then draws any
 * north overlay. Only the saved type and a mirroring code are serialized. The effective type can
 * differ from the saved one, and LastDrawCycleNonSim keeps a layer from being drawn twice in one
 * cycle.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TileLayer
{
  /// <summary>
  /// Null for layers outside a multi-tile group. When it is set, a non-null ParentLayer means the
  /// parent draws the whole group for this layer; a null ParentLayer means this layer draws the
  /// group itself.
  /// </summary>
  public CrossTileLayerData CrossTileData = null;
  public Tile Tile = null;   //inherited from the tile in the constructor, so we don't need to save it in our binary state
  public bool MirrorOnXAxis = false;
  /// <summary>
  /// Only ConstructNonSerializedData sets it, when the type asks for it and the tile to the left is
  /// unlike this one.
  /// </summary>
  public bool MirrorOverlayOnXAxis = false;  //NOT serialized -- we can generate/compute this
  public bool MirrorOnYAxis = false;

  //DO NOT SET THESE FOLLOWING TWO VARIABLES DIRECTLY.  Instead, call SetTileLayerType.
  private TileLayerType typeForSerializationDoNotSetDirectly = TileLayerType.None;
  private TileLayerTypeData effectiveTypeDataDoNotSetDirectly = null;
  /// <summary>
  /// This is the type SerializeTo writes, which can differ from TypeData.Type after procedural
  /// finalization.
  /// </summary>
  public TileLayerType TypeForSerialization
  {
    get
    {
      return this.typeForSerializationDoNotSetDirectly;
    }
  }
  /// <summary>
  /// Rendering and construction dereference this without a null check, so TileLayerTypeData.Lookup
  /// must be filled before any layer is built.
  /// </summary>
  public TileLayerTypeData TypeData
  {
    get
    {
      return this.effectiveTypeDataDoNotSetDirectly;
    }
  }
  /// <summary>
  /// Chosen in ConstructNonSerializedData; when null, RenderBaseOnly draws nothing and
  /// RenderCrossTileLayer skips drawing.
  /// </summary>
  public OtherAnimator BaseAnimator = null;  //this gets determined programmatically after load, we don't need to save it

  /// <summary>
  /// Set to 90 or 270 for sideways side types so that north-facing art can be reused for east and
  /// west edges.
  /// </summary>
  public float BaseRotationDegrees = 0;

  /// <summary>
  /// When true, SerializeTo stores the X/Y mirror flags as codes 1 to 3; when false it stores 0,
  /// and ReadStateString leaves the flags alone.
  /// </summary>
  public bool HaveOverridedMirroringFlags = false;
  /// <summary>
  /// Starts at Normal; ConstructNonSerializedData overwrites it from the tile or from its
  /// neighbours.
  /// </summary>
  public DisplaySideType SideType = DisplaySideType.Normal;

  /// <summary>
  /// Draw cycle of the last draw. Render and RenderCrossTileLayer skip when it matches, and group
  /// members stamp their parent's value after drawing through it.
  /// </summary>
  private int LastDrawCycleNonSim = -1;
  public TileLayer( Tile Tile, TileLayerType Type )
  {
    this.Tile = Tile;
    // Passing true keeps the saved type and the effective type equal from the start.
    this.SetTileLayerType( Type, true );
  }
  public void SetTileLayerType( TileLayerType TypeToSet, bool ChangeTypeForSerialization )
  {
    // With false the saved type stays as it was, which lets procedural removal hide a layer while
    // keeping the saved value.
    if ( ChangeTypeForSerialization )
      this.typeForSerializationDoNotSetDirectly = TypeToSet;
    // The enum's integer value indexes the shared lookup, so every type used must have an entry
    // there.
    this.effectiveTypeDataDoNotSetDirectly = TileLayerTypeData.Lookup[(int)TypeToSet];
  }
  public void ProcedurallyFinalizeBasedOnPlatformingDifficulty( bool ShouldRemoveAnyPlatforms, MersenneTwister Random )
  {
    // Only layers whose collision profile is top-solid-only can be removed, and only when the
    // caller asks for it.
    if ( this.TypeData.CollisionProfile.IsTopSolidOnly && ShouldRemoveAnyPlatforms )
    {
      // The roll is compared against a per-difficulty threshold. For example, with Threshold 20 a
      // roll of 19 removes the layer and a roll of 20 keeps it.
      int Roll = Random.Next( 0, 100 );
      // Any difficulty value not listed below leaves Threshold at 0, so no roll of 0 or more
      // removes the layer.
      int Threshold = 0;
      switch ( World.Instance.PlatformingDifficulty )
      {
        case PlatformingDifficultyLevel.d1_IHaveNoDesireToBeTheGuy:             Threshold = 5; break;
        case PlatformingDifficultyLevel.d2_IAmAfraidOfHeights:                  Threshold = 10; break;
        case PlatformingDifficultyLevel.d3_ICanJumpThankYou:                    Threshold = 20; break;
        case PlatformingDifficultyLevel.d4_TheyMistakeMeForACertainPlumber:     Threshold = 60; break;
        case PlatformingDifficultyLevel.d5_IAmNotTheGuyButIAmClose:             Threshold = 80; break;
        case PlatformingDifficultyLevel.d6_IAmAlreadyTheGuy:                    Threshold = 95; break;
      }
      if ( Roll < Threshold )
      {
        // The saved type is kept, so this removal is not written by SerializeTo; only the drawn
        // and collided type becomes None.
        this.SetTileLayerType( TileLayerType.None, false );
      }
    }
  }


  public void PreloadAllImages()
  {
    // A multiplayer server loads no images at all.
    if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerServer )
      return;
    if ( this.BaseAnimator != null )
      this.BaseAnimator.PreloadAllImages();
    if ( this.TypeData != null )
      this.TypeData.PreloadAllImages();
  }
  /// <summary>
  /// Draws this layer once per draw cycle. It tries the cross-tile group first, then a one-tile
  /// cross-tile draw, then a plain base draw, and always tries the overlay afterward.
  /// </summary>
  public void Render( UnityRenderer R, int DrawCycleNonSim, int ChunkHeightInPixels, ZenmevelRectangle ViewportRectangleInWorldCoordinates )
  {
    if ( this.TypeData.Type == TileLayerType.None )
      return;

    if ( DrawCycleNonSim == this.LastDrawCycleNonSim )
      return; //there are some cases where we seem to end up here twice - this protects us

    bool RenderedSomething = false;
    //we're optimized for cases where being in a cross tile only happens in the top and bottom layers
    if ( this.CrossTileData != null )
    {
      if ( this.CrossTileData.ParentLayer != null )
      {
        if ( this.CrossTileData.ParentLayer.RenderCrossTileLayer( R, DrawCycleNonSim, ChunkHeightInPixels, ViewportRectangleInWorldCoordinates ) )
          RenderedSomething = true;
        this.CrossTileData.ParentLayer.LastDrawCycleNonSim = DrawCycleNonSim;
      }
      else
      {
        // No parent means this layer is the group's root and draws the group's full rectangle
        // itself.
        if ( this.RenderCrossTileLayer( R, DrawCycleNonSim, ChunkHeightInPixels, ViewportRectangleInWorldCoordinates ) )
          RenderedSomething = true;
      }
    }
    // Reached when there is no group, or when RenderCrossTileLayer returned false after an
    // exception.
    if ( RenderedSomething == false )
    {
      // A cross-tile type with no group data draws itself as a single 64-by-64 area through the
      // same code.
      if ( this.TypeData.UseCrossTileLogic || this.TypeData.UseAutomatedCrossTileLogic )
      {
        if ( this.RenderCrossTileLayer( R, DrawCycleNonSim, ChunkHeightInPixels, ViewportRectangleInWorldCoordinates ) )
          RenderedSomething = true;
      }
      if ( RenderedSomething == false )
      {
        // Last resort: draws only this tile's base image.
        this.RenderBaseOnly( R, ViewportRectangleInWorldCoordinates );
        RenderedSomething = true;
      }
    }

    // The overlay is tried whichever path drew the base.
    this.RenderOverlayIfExists( R, ViewportRectangleInWorldCoordinates );

    // Stamped only after drawing, so the early return above affects only later calls in the same
    // cycle.
    this.LastDrawCycleNonSim = DrawCycleNonSim;
  }
  /// <summary>
  /// Draws this tile's base image and any always-on overlay, either tiled across the 64-unit cell
  /// or as a plain sprite with skews.
  /// </summary>
  private void RenderBaseOnly( UnityRenderer R, ZenmevelRectangle ViewportRectangleInWorldCoordinates )
  {
    if ( this.BaseAnimator != null )
    {
      IGameImage Image = this.BaseAnimator.Image;
      // If the image is still loading, nothing is drawn this cycle; Render still stamps the cycle,
      // so the next try comes in a later cycle.
      if ( Image.CheckIfNeedsToLoad() )
      {
        if ( Tile.DebuggingDrawing )
          Debug.Log( "unable to render base, still waiting on image" );
        return;
      }
      if ( Tile.DebuggingDrawing )
        Debug.Log( "rendering base" );
      bool XFlip = this.MirrorOnXAxis;
      bool YFlip = this.MirrorOnYAxis;
      float ImageRotation = this.BaseRotationDegrees;

      // A tile is 64 world units square, matching the shift by 6 used in RenderCrossTileLayer.
      int DefaultSize = 64;
      int SpriteWidth = Image.SpriteWidth;
      int SpriteHeight = Image.SpriteHeight;
      //in cases where you CAN do this with image mapping, don't
      if ( ( SpriteWidth < DefaultSize || SpriteHeight < DefaultSize || ( ( SpriteWidth > DefaultSize || SpriteHeight > DefaultSize ) && Image.WrapMode == TextureWrapMode.Repeat ) || this.TypeData.UseCrossTileLogic || this.TypeData.UsesUVAnimation ) && this.TypeData.ImageSkews == null )
      {
        float UVX = 0;
        float UVY = 0;
        int X = this.Tile.LeftInWorldCoordinates;
        int Y = this.Tile.TopInWorldCoordinates;
        int W = DefaultSize;
        int H = DefaultSize;

        // The cell is clipped to the viewport, so only its visible part is drawn.
        if ( this.TypeData.UseCrossTileLogic )
        {
          ZenmevelRectangle Clipped = ViewportRectangleInWorldCoordinates.GetIntersectionWith( ZenmevelRectangle.Create( X, Y, W, H ) );
          // A fully off-screen cell also skips the overlay, because this returns before it.
          if ( Clipped.Width == 0 || Clipped.Height == 0 )
            return; //skipping the whole thing

          if ( this.TypeData.CrossTileIsAlignedToChunk0X )
          {
            // Starting one unit to the left and widening by one, with UVX set to the negated X,
            // lines the texture up with world X 0 whatever part of the cell is visible.
            X = Clipped.X - 1;
            UVX = -X;
            W = Clipped.Width + 1;
          }
          if ( this.TypeData.CrossTileIsAlignedToChunk0Y )
          {
            Y = Clipped.Y;
            UVY = Game.Instance.ActualHeight - Clipped.Bottom; //this is an upside-down flip, because Y is inverted to make it easy to cross-tile from the bottom
            H = Clipped.Height;
          }
        }
        // Centres the sprite on the cell when it is bigger. For example, W 64 and SpriteWidth 100
        // move X left by (100 - 64) >> 1 = 18 and set W to 100.
        if ( this.TypeData.CrossTileSizeUpToImageIfWouldDrawSmaller )
        {
          if ( W < SpriteWidth )
          {
            X = X - ( SpriteWidth - W >> 1 );
            W = SpriteWidth;
          }
          if ( H < SpriteHeight )
          {
            Y = Y - ( SpriteHeight - H >> 1 );
            H = SpriteHeight;
          }
        }
        // Animation and global offsets are added after alignment, so scrolling is relative to the
        // aligned origin.
        UVX += this.TypeData.UVAnimationX + this.TypeData.GlobalUVOffsetX;
        UVY += this.TypeData.UVAnimationY + this.TypeData.GlobalUVOffsetY;
        // HSV is set before every draw call, because each draw may follow another layer's
        // settings.
        this.TypeData.SetHSVIfNeeded( R );
        R.DrawImage( Image, X + this.TypeData.DrawOffsetX, Y + this.TypeData.DrawOffsetY, this.TypeData.DiffuseColor, this.TypeData.ShaderType,
          ImageRotation, 0, XFlip, YFlip, UVX, UVY, W, H, false, UVUseType.ExtendedTiled, DrawFrom.UpperLeftGameUnits,
          AnchorLocation.UpLeft,
          this.TypeData.GetDrawLayer( false, false ) );

        // The overlay reuses the same rectangle. It uses its own X mirror flag, is never flipped
        // on Y, and scrolls only by the overlay animation offsets.
        if ( this.TypeData.OverlayAlwaysImage != null )
        {
          Image = this.TypeData.OverlayAlwaysImage;
          this.TypeData.SetHSVIfNeeded( R );
          R.DrawImage( Image, X + this.TypeData.DrawOffsetX, Y + this.TypeData.DrawOffsetY, this.TypeData.DiffuseColor, this.TypeData.ShaderType,
            ImageRotation, 0, this.MirrorOverlayOnXAxis, false, this.TypeData.UVAnimationXOverlay, this.TypeData.UVAnimationYOverlay, W, H, false, UVUseType.ExtendedTiled, DrawFrom.UpperLeftGameUnits,
            AnchorLocation.UpLeft,
            this.TypeData.GetDrawLayer( true, false ) );
        }
      }
      else
      {
        //simple
        this.TypeData.SetHSVIfNeeded( R );
        // The plain branch draws the sprite at its natural size at the tile's top-left corner plus
        // the draw offset, with the type's skews.
        R.DrawImage( Image, this.Tile.LeftInWorldCoordinates + this.TypeData.DrawOffsetX, this.Tile.TopInWorldCoordinates + this.TypeData.DrawOffsetY, this.TypeData.DiffuseColor,
          this.TypeData.ShaderType, ImageRotation, 0, XFlip, YFlip, false, DrawFrom.UpperLeftGameUnits, this.TypeData.ImageSkews,
          this.TypeData.GetDrawLayer( false, false ) );

        if ( this.TypeData.OverlayAlwaysImage != null )
        {
          Image = this.TypeData.OverlayAlwaysImage;
          this.TypeData.SetHSVIfNeeded( R );
          R.DrawImage( Image, this.Tile.LeftInWorldCoordinates + this.TypeData.DrawOffsetX, this.Tile.TopInWorldCoordinates + this.TypeData.DrawOffsetY, this.TypeData.DiffuseColor,
            this.TypeData.ShaderType, ImageRotation, 0, this.MirrorOverlayOnXAxis, false, false, DrawFrom.UpperLeftGameUnits, this.TypeData.ImageSkews,
            this.TypeData.GetDrawLayer( true, false ) );
        }
      }
    }
  }
  /// <summary>
  /// Only side types with an exposed north edge get an overlay, and only the first north overlay
  /// animator is used.
  /// </summary>
  private void RenderOverlayIfExists( UnityRenderer R, ZenmevelRectangle ViewportRectangleInWorldCoordinates )
  {
    OtherAnimator Anim = null;
    switch ( this.SideType )
    {
      case DisplaySideType.N:
      case DisplaySideType.NW:
      case DisplaySideType.NE:
      case DisplaySideType.NWE:
      case DisplaySideType.NWS:
      case DisplaySideType.NES:
      case DisplaySideType.NS:
        if ( this.TypeData.OverlayNorthAnimators != null && this.TypeData.OverlayNorthAnimators.Count > 0 )
          Anim = this.TypeData.OverlayNorthAnimators[0];
        break;
    }
    if ( Anim == null )
      return;

    IGameImage Image = Anim.Image;
    // A still-loading overlay is skipped this cycle without affecting the base draw.
    if ( Image.CheckIfNeedsToLoad() )
    {
      if ( Tile.DebuggingDrawing )
        Debug.Log( "unable to render overlay, still waiting on image" );
      return;
    }
    if ( Tile.DebuggingDrawing )
      Debug.Log( "rendering overlay" );
    this.TypeData.SetHSVIfNeeded( R );
    // The overlay is drawn at the sprite's own size, unrotated and unmirrored, at the overlay draw
    // offsets.
    R.DrawImage( Image, this.Tile.LeftInWorldCoordinates + this.TypeData.OverlayDrawOffsetX, this.Tile.TopInWorldCoordinates + this.TypeData.OverlayDrawOffsetY, this.TypeData.DiffuseColor,
      this.TypeData.ShaderType, 0, 0, false, false, this.TypeData.UVAnimationXOverlay, this.TypeData.UVAnimationYOverlay, Image.SpriteWidth, Image.SpriteHeight, false, UVUseType.ExtendedTiled, DrawFrom.UpperLeftGameUnits,
      this.TypeData.GetDrawLayer( true, false ) );
  }

  /// <summary>
  /// Draws the whole group, or this tile alone, as one rectangle. It returns true when it handled
  /// the layer, whether it drew or skipped on purpose, and false only after an exception; false
  /// makes Render fall back to the base-only draw.
  /// </summary>
  private bool RenderCrossTileLayer( UnityRenderer R, int DrawCycleNonSim, int ChunkHeightInPixels, ZenmevelRectangle ViewportRectangleInWorldCoordinates )
  {
    try
    {

      // Already drawn this cycle, usually through another member of the same group.
      if ( DrawCycleNonSim == this.LastDrawCycleNonSim )
        return true; //mark it "good enough"

      if ( this.Tile == null )
        return true; //sometimes when we get deconstructed this can happen

      //the default is simply this tile
      int X = this.Tile.LeftInWorldCoordinates;
      int Y = this.Tile.TopInWorldCoordinates;
      int W = 64;
      int H = 64;
      // Group size is used only when both counts are positive. For example, 3 columns and 2 rows
      // give W 192 and H 128; a count of 1 leaves 64.
      if ( this.CrossTileData != null && this.CrossTileData.NumberOfCrossTileColumns > 0 && this.CrossTileData.NumberOfCrossTileRows > 0 )
      {
        //but if we're cross-tile, we draw everything at once
        X = this.CrossTileData.CrossTileX;
        Y = this.CrossTileData.CrossTileY;
        if ( this.CrossTileData.NumberOfCrossTileColumns > 1 )
          W = this.CrossTileData.NumberOfCrossTileColumns << 6;
        if ( this.CrossTileData.NumberOfCrossTileRows > 1 )
          H = this.CrossTileData.NumberOfCrossTileRows << 6;
      }
      // The rectangle is built before the draw offsets are added, so visibility is tested against
      // the unshifted area.
      ZenmevelRectangle ContainingRect = ZenmevelRectangle.Create( X, Y, W, H ); //going above or below the left
      if ( Game.Instance.DebugShowCTLTileLayerInfo )
      {ContainingRect.Width--; ContainingRect.Height--; } //make it tighter, so we can see the layer lines a bit better
      X += this.TypeData.DrawOffsetX;
      Y += this.TypeData.DrawOffsetY;

      if ( ViewportRectangleInWorldCoordinates.IntersectsWith( ContainingRect ) == false )
        return true; //do not draw this one, it is off-screen

      // Returning true here also keeps Render from falling back to a base-only draw, which would
      // find no animator either.
      if ( this.BaseAnimator == null || this.BaseAnimator.Image == null )
        return true; //do not draw

      IGameImage Image = this.BaseAnimator.Image;
      if ( Image.CheckIfNeedsToLoad() )
        return true; //do not draw

      if ( this.TypeData.CrossTileSizeUpToImageIfWouldDrawSmaller )
      {
        int SpriteWidth = Image.SpriteWidth;
        int SpriteHeight = Image.SpriteHeight;
        // Same centring as in RenderBaseOnly: a sprite larger than the area is centred on it and
        // drawn at full size.
        if ( W < SpriteWidth )
        {
          X = X - ( SpriteWidth - W >> 1 );
          W = SpriteWidth;
        }
        if ( H < SpriteHeight )
        {
          Y = Y - ( SpriteHeight - H >> 1 );
          H = SpriteHeight;
        }
      }
      if ( Image.WrapMode == TextureWrapMode.Repeat )
      {
        //setup UV for repeating in places where it aligns to chunk 0
        float UVX = 0;
        float UVY = 0;
        // Aligns the texture to world X 0. In C# the remainder keeps the dividend's sign, so X 200
        // with a 128-wide sprite gives -200 % 128 = -72.
        if ( this.TypeData.CrossTileIsAlignedToChunk0X )
          UVX = -X % Image.SpriteWidth;
        // Vertical alignment is measured from the bottom edge, Y + H, so rows line up from the
        // bottom.
        if ( this.TypeData.CrossTileIsAlignedToChunk0Y )
          UVY = -( Y + H ) % Image.SpriteHeight;

        if ( this.TypeData.ViewportCenterXGetsAddedToUVX )
          UVX -= ViewportRectangleInWorldCoordinates.CenterX >> 3;

        UVX += this.TypeData.UVAnimationX + this.TypeData.GlobalUVOffsetX;
        UVY += this.TypeData.UVAnimationY + this.TypeData.GlobalUVOffsetY;

        //handling angle skew for certain types
        IZenmevelSkews AngledSkews = null;
        // Only the four angled side types get a skew; every other side type passes null.
        if ( this.TypeData.UseGroundAngledSkew )
        {
          switch ( this.SideType )
          {
            //these do not mirror, so we have to mirror these not in the actual unity drawing code but in this
            //alternate skew layer
            case DisplaySideType.NWAngled: AngledSkews = TileLayerTypeData.AngledGroundNWSkew; break;
            case DisplaySideType.NEAngled: AngledSkews = TileLayerTypeData.AngledGroundNESkew; break;
            case DisplaySideType.SWAngled: AngledSkews = TileLayerTypeData.AngledGroundSWSkew; break;
            case DisplaySideType.SEAngled: AngledSkews = TileLayerTypeData.AngledGroundSESkew; break;
          }
        }
        //actually do the drawing
        if ( this.TypeData.DrawsWithWaterUVOffsets )
        {
          //make the vertex colors subtly shimmer
          this.TypeData.SetHSVIfNeeded( R );
          // Sine waves make brightness wobble by up to 0.1, and make the UVs drift by up to 40
          // units in X and 10 in Y, at different rates driven by non-sim time.
          R.DrawImage( Image, X, Y, ColorMath.AdjustBrightness( this.TypeData.DiffuseColor, Mathf.Sin( Game.Instance.NonSimTime * 5f ) * 0.1f ), this.TypeData.ShaderType,
            0, 0, this.MirrorOnXAxis, this.MirrorOnYAxis, UVX + Mathf.Sin( Game.Instance.NonSimTime * 0.5f ) * 40, UVY + Mathf.Sin( Game.Instance.NonSimTime * 0.2f ) * -10, W, H, false, UVUseType.ExtendedTiled, DrawFrom.UpperLeftGameUnits,
            AnchorLocation.Center, ZenmevelPoint.ZeroZeroPoint, AngledSkews,
            this.TypeData.GetDrawLayer( false, false ) );
        }
        else
        {
          //this is the primary one we will ever need: it draws both the base layer and the mirror in just one strip of vertices
          //(thus only requiring one batch break between layers of different images, which are generally going to be next to each other)
          this.TypeData.SetHSVIfNeeded( R );
          R.DrawImage( Image, X, Y, this.TypeData.DiffuseColor, this.TypeData.ShaderType,
            0, 0, this.MirrorOnXAxis, this.MirrorOnYAxis, UVX, UVY, W, H, false, UVUseType.ExtendedTiled, DrawFrom.UpperLeftGameUnits,
            AnchorLocation.Center, ZenmevelPoint.ZeroZeroPoint, AngledSkews,
            this.TypeData.GetDrawLayer( false, false ) );
        }

        // If an alignment flag is off, the base's UV value carries over, including its animation,
        // global and viewport terms, and the overlay animation is added on top. If it is on, the
        // value is recomputed against the overlay sprite's own size.
        if ( this.TypeData.OverlayAlwaysImage != null )
        {
          Image = this.TypeData.OverlayAlwaysImage;
          if ( this.TypeData.CrossTileIsAlignedToChunk0X )
            UVX = -X % Image.SpriteWidth;
          if ( this.TypeData.CrossTileIsAlignedToChunk0Y )
            UVY = -( Y + H ) % Image.SpriteHeight;
          UVX += this.TypeData.UVAnimationXOverlay;
          UVY += this.TypeData.UVAnimationYOverlay;
          // Sine drift is added only when its amplitude is positive, so 0 turns it off.
          if ( this.TypeData.UVAnimationSineOffsetXOverlay > 0 )
            UVX += Mathf.Sin( Game.Instance.NonSimTime * this.TypeData.UVAnimationSineSpeedXOverlay ) * this.TypeData.UVAnimationSineOffsetXOverlay;
          if ( this.TypeData.UVAnimationSineOffsetYOverlay > 0 )
            UVY += Mathf.Sin( Game.Instance.NonSimTime * this.TypeData.UVAnimationSineSpeedYOverlay ) * this.TypeData.UVAnimationSineOffsetYOverlay;
          this.TypeData.SetHSVIfNeeded( R );
          // This overlay draw uses the overlay shader type rather than the base one.
          R.DrawImage( Image, X, Y, this.TypeData.DiffuseColor, this.TypeData.OverlayShaderType,
            0, 0, this.MirrorOverlayOnXAxis, false, UVX, UVY, W, H, false, UVUseType.ExtendedTiled, DrawFrom.UpperLeftGameUnits,
            AnchorLocation.Center, ZenmevelPoint.ZeroZeroPoint, AngledSkews,
            this.TypeData.GetDrawLayer( true, false ) );
        }
      }
      else
      {
        //this is the old method, don't allow repeats
        this.TypeData.SetHSVIfNeeded( R );
        // Without repeat, the sprite is drawn once at its natural size at the rectangle's corner
        // plus the draw offsets; the offset X and Y computed above are not used here.
        R.DrawImage( Image, ContainingRect.X + this.TypeData.DrawOffsetX, ContainingRect.Y + this.TypeData.DrawOffsetY, this.TypeData.DiffuseColor, this.TypeData.ShaderType,
          0, 0, this.MirrorOnXAxis, this.MirrorOnYAxis, false, DrawFrom.UpperLeftGameUnits, this.TypeData.ImageSkews,
          this.TypeData.GetDrawLayer( false, false ) );

        if ( this.TypeData.OverlayAlwaysImage != null )
        {
          Image = this.TypeData.OverlayAlwaysImage;
          this.TypeData.SetHSVIfNeeded( R );
          R.DrawImage( Image, ContainingRect.X + this.TypeData.DrawOffsetX, ContainingRect.Y + this.TypeData.DrawOffsetY, this.TypeData.DiffuseColor, this.TypeData.ShaderType,
            0, 0, this.MirrorOverlayOnXAxis, false, false, DrawFrom.UpperLeftGameUnits, this.TypeData.ImageSkews,
            this.TypeData.GetDrawLayer( true, false ) );
        }
      }

      return true;
    }
    catch ( Exception e )
    {
      // Only the first exception for each tile is reported; later ones are swallowed, and false
      // still triggers the fallback draw.
      if ( this.Tile != null && this.Tile.HasLoggedErrorNonSim == false )
      {
        ZenmevelDebugging.TellTheDeveloper( e.ToString() );
        this.Tile.HasLoggedErrorNonSim = true;
      }
    }
    return false;
  }
  /// <summary>
  /// Writes the saved type, and for any saved type other than None a mirroring code from 0 to 3.
  /// ReadStateString reads these back in the same order.
  /// </summary>
  public void SerializeTo( ZenmevelSerializationBuffer Buffer )
  {
    Buffer.Add( (int)this.typeForSerializationDoNotSetDirectly );
    TileLayerTypeData TypeDataCheck = this.TypeData;
    // The None check uses the saved type's data, so a platform hidden by procedural removal still
    // writes its mirroring code.
    if ( this.typeForSerializationDoNotSetDirectly != TypeDataCheck.Type )
      TypeDataCheck = TileLayerTypeData.Lookup[(int)this.typeForSerializationDoNotSetDirectly];
    if ( TypeDataCheck.Type != TileLayerType.None )
    {
      //this is super-hacky.  We won't use this in all cases.  And even when we do, we don't need all four options (none, x only, y only, both).  However, we have to maintain compat with this format if we also don't want to nuke everyone's saves
      //if we should not randomize, we test for the two impossible options
      if ( this.HaveOverridedMirroringFlags == false )
        Buffer.AddDelimiterAnd(0); //do not randomize
      else if ( this.MirrorOnXAxis && this.MirrorOnYAxis == false )
        Buffer.AddDelimiterAnd(1); //x only flip
      else if ( this.MirrorOnXAxis == false && this.MirrorOnYAxis )
        Buffer.AddDelimiterAnd(2); //y only flip
      else if ( this.MirrorOnXAxis && this.MirrorOnYAxis )
        Buffer.AddDelimiterAnd(3); //both flip
      else
        Buffer.AddDelimiterAnd(0); //do not randomize, should never actually happen, but need it for the switch to calm down
    }
  }
  /// <summary>
  /// The caller has already read the type. For non-None types this reads the mirroring code: 1
  /// gives X only, 2 Y only, 3 both, and 0 leaves both flags unchanged for
  /// ConstructNonSerializedData to set.
  /// </summary>
  public void ReadStateString( TileLayerType TileLayerType, ZenmevelDeserializationBuffer InputBuffer, int DeserializationChunkDataVersion )
  {
    if ( TileLayerType != global::TileLayerType.None )
    {
      this.SetTileLayerType( TileLayerType, true );

      int ReadInt = InputBuffer.ReadInt32();
      this.HaveOverridedMirroringFlags = ReadInt > 0;
      if ( this.HaveOverridedMirroringFlags )
      {
        this.MirrorOnXAxis = ReadInt == 1 || ReadInt == 3;
        this.MirrorOnYAxis = ReadInt == 2 || ReadInt == 3;
      }

      // Chunk data older than version 18 holds two optional records that are read and thrown away:
      // a flag followed by three ints, then a flag followed by two ints. Skipping them keeps the
      // buffer aligned for the next field.
      if ( DeserializationChunkDataVersion < 18 )
      {
        //if there was a platform redirection, skip it
        if ( InputBuffer.ReadBool() )
        {
          InputBuffer.ReadInt32();
          InputBuffer.ReadInt32();
          InputBuffer.ReadInt32();
        }

        if ( InputBuffer.ReadBool() ) //has cross tile data
        {
          InputBuffer.ReadInt32();
          InputBuffer.ReadInt32();
        }
      }
    }
  }
  /// <summary>
  /// Drops the references to the tile and to the group link. After this, RenderCrossTileLayer
  /// returns at its null-tile check.
  /// </summary>
  public void PerformPostDropToDiskLogic()
  {
    this.Tile = null;
    if ( this.CrossTileData != null )
    {
      this.CrossTileData.ParentLayer = null;
      this.CrossTileData = null;
    }
  }
  /// <summary>
  /// Rebuilds the data that is not saved, in a fixed order: side type from the tile or its
  /// neighbours, then an animator chosen by side type, then the angled override. Each NextBool or
  /// Next call advances the shared generator, so reordering these calls changes every later random
  /// pick.
  /// </summary>
  public void ConstructNonSerializedData( MersenneTwister RandomForPickingDoodadsAndSuch, Tile[][] TileArray, int ChunkWidthInTiles, int ChunkHeightInTiles )
  {
    if ( this.TypeData.UsesDisplaySideType == true )
    {
      int ColumnInChunk = this.Tile.ColumnInChunk;
      int RowInChunk = this.Tile.RowInChunk;
      // This index chooses which of the tile's layers is compared with each neighbour's layer at
      // the same index.
      int TileLayer = (int)this.TypeData.UsesDisplaySideTypeOf;

      DisplaySideType TileDisplaySideType = this.Tile.GetLayerDisplaySideTypeByIndex( TileLayer );
      if ( TileDisplaySideType != DisplaySideType.Normal )
        this.SideType = TileDisplaySideType; //the tile generator has given us a very specific type and told us not to determine it -- this is because it's a leftward type rather than needing to be self-sensing.  Just use it
      else
      {
        TileLayerTypeData MasterLayer = this.Tile.GetLayerTypeData( TileLayer ); //when we're checking for adjacency, compare against the tile's master layer, not our own type
        // A side counts as exposed when the neighbour's layer does not match this tile's master
        // layer. A neighbour outside the chunk counts as not exposed, so a tile in row 0 never has
        // TileAbove set.
        bool TileAbove       = RowInChunk > 0                      && TileArray[RowInChunk-1][ColumnInChunk].GetLayerTypeData(TileLayer).GetMatchesType(MasterLayer) == false;
        bool TileBelow       = RowInChunk < ChunkHeightInTiles-1   && TileArray[RowInChunk+1][ColumnInChunk].GetLayerTypeData(TileLayer).GetMatchesType(MasterLayer) == false;
        bool TileLeft        = ColumnInChunk > 0                   && TileArray[RowInChunk][ColumnInChunk-1].GetLayerTypeData(TileLayer).GetMatchesType(MasterLayer) == false;
        bool TileRight       = ColumnInChunk < ChunkWidthInTiles-1 && TileArray[RowInChunk][ColumnInChunk+1].GetLayerTypeData(TileLayer).GetMatchesType(MasterLayer) == false;

        // The letters in each result name the exposed sides. For example, above and left exposed
        // with right and below not exposed gives NW. All four exposed gives Normal, and none
        // exposed gives None.
        if ( TileAbove )
        {
          if ( TileRight )
          {
            if ( TileLeft )
            {
              if ( TileBelow )
                this.SideType = DisplaySideType.Normal;
              else
                this.SideType = DisplaySideType.NWE;
            }
            else
            {
              if ( TileBelow )
                this.SideType = DisplaySideType.NES;
              else
                this.SideType = DisplaySideType.NE;
            }
          }
          else
          {
            if ( TileLeft )
            {
              if ( TileBelow )
                this.SideType = DisplaySideType.NWS;
              else
                this.SideType = DisplaySideType.NW;
            }
            else
            {
              if ( TileBelow )
                this.SideType = DisplaySideType.NS;
              else
                this.SideType = DisplaySideType.N;
            }
          }
        }
        else
        {
          if ( TileRight )
          {
            if ( TileLeft )
            {
              if ( TileBelow )
                this.SideType = DisplaySideType.SWE;
              else
                this.SideType = DisplaySideType.EW;
            }
            else
            {
              if ( TileBelow )
                this.SideType = DisplaySideType.SE;
              else
                this.SideType = DisplaySideType.E;
            }
          }
          else
          {
            if ( TileLeft )
            {
              if ( TileBelow )
                this.SideType = DisplaySideType.SW;
              else
                this.SideType = DisplaySideType.W;
            }
            else
            {
              if ( TileBelow )
                this.SideType = DisplaySideType.S;
              else
                this.SideType = DisplaySideType.None;
            }
          }
        }
      }
    }
    //determine the layer
    if ( this.TypeData.SetsMainAnimatorFromSideType == false )
    {
      //this is the less advanced method which only sets a main animator, usually a static decoration
      if ( this.TypeData.BaseCenterAnimators != null && this.TypeData.BaseCenterAnimators.Count > 0 )
        this.BaseAnimator = this.TypeData.BaseCenterAnimators[RandomForPickingDoodadsAndSuch.Next( 0, this.TypeData.BaseCenterAnimators.Count )];
    }
    else
    {
      //more advanced method, based on side type

      this.BaseAnimator = null; //reset, in case we crossed from true back to false
      // Each case picks which animator list to draw from and how to mirror or rotate it. Values
      // set here replace any mirror flags restored from the save.
      List<OtherAnimator> BaseAnimators = null;
      switch ( this.SideType )
      {
        case DisplaySideType.Normal:
          BaseAnimators = this.TypeData.BaseCenterAnimators;
          // For Normal, random X mirroring happens only for types that use side types.
          if ( this.TypeData.UsesDisplaySideType == true )
            this.MirrorOnXAxis = RandomForPickingDoodadsAndSuch.NextBool();
        break;
        case DisplaySideType.N:
          // N, S, E and W all reuse north art: S flips it vertically, while E and W rotate it by
          // 90 and 270 degrees.
          BaseAnimators     = this.TypeData.BaseNorthAnimators;       this.MirrorOnXAxis = RandomForPickingDoodadsAndSuch.NextBool();
        break;
        case DisplaySideType.S:
          BaseAnimators     = this.TypeData.BaseNorthAnimators;       this.MirrorOnYAxis = true; this.MirrorOnXAxis = RandomForPickingDoodadsAndSuch.NextBool();
        break;
        case DisplaySideType.E:
          BaseAnimators     = this.TypeData.BaseNorthAnimators;       this.MirrorOnXAxis = RandomForPickingDoodadsAndSuch.NextBool(); this.BaseRotationDegrees = 90;
        break;
        case DisplaySideType.W:
          BaseAnimators     = this.TypeData.BaseNorthAnimators;       this.MirrorOnXAxis = RandomForPickingDoodadsAndSuch.NextBool(); this.BaseRotationDegrees = 270;
        break;
        case DisplaySideType.NW:
          // The four corners reuse north-west art through fixed flips, with no random choice.
          BaseAnimators     = this.TypeData.BaseNorthWestAnimators;
        break;
        case DisplaySideType.NE:
          BaseAnimators     = this.TypeData.BaseNorthWestAnimators;   this.MirrorOnXAxis = true;
        break;
        case DisplaySideType.SW:
          BaseAnimators     = this.TypeData.BaseNorthWestAnimators;   this.MirrorOnYAxis = true;
        break;
        case DisplaySideType.SE:
          BaseAnimators     = this.TypeData.BaseNorthWestAnimators;   this.MirrorOnYAxis = true; this.MirrorOnXAxis = true;
        break;
        case DisplaySideType.NWE:
          // Three-sided art: SWE flips it vertically, and NWS and NES rotate it sideways.
          BaseAnimators     = this.TypeData.BaseNorthWestEastAnimators; this.MirrorOnXAxis = RandomForPickingDoodadsAndSuch.NextBool();
        break;
        case DisplaySideType.SWE:
          BaseAnimators     = this.TypeData.BaseNorthWestEastAnimators; this.MirrorOnXAxis = RandomForPickingDoodadsAndSuch.NextBool(); this.MirrorOnYAxis = true;
        break;
        case DisplaySideType.NWS:
          BaseAnimators     = this.TypeData.BaseNorthWestEastAnimators; this.MirrorOnXAxis = RandomForPickingDoodadsAndSuch.NextBool(); this.BaseRotationDegrees = 270;
        break;
        case DisplaySideType.NES:
          BaseAnimators     = this.TypeData.BaseNorthWestEastAnimators; this.MirrorOnXAxis = RandomForPickingDoodadsAndSuch.NextBool(); this.BaseRotationDegrees = 90;
        break;
        case DisplaySideType.NS:
          // Art for two opposite sides. Both flips are random, and EW rotates it by 90 degrees.
          BaseAnimators     = this.TypeData.BaseNorthSouthAnimators;    this.MirrorOnXAxis = RandomForPickingDoodadsAndSuch.NextBool(); this.MirrorOnYAxis = RandomForPickingDoodadsAndSuch.NextBool();
        break;
        case DisplaySideType.EW:
          BaseAnimators     = this.TypeData.BaseNorthSouthAnimators;    this.MirrorOnXAxis = RandomForPickingDoodadsAndSuch.NextBool(); this.MirrorOnYAxis = RandomForPickingDoodadsAndSuch.NextBool(); this.BaseRotationDegrees = 90;
        break;
        case DisplaySideType.NWAngled:
          // Angled cases are reached only when SideType was already angled on entry, for example
          // from the tile generator. The angled type set further down does not change the animator
          // chosen in this same call.
          BaseAnimators     = this.TypeData.BaseNorthWestAngledAnimators;
        break;
        case DisplaySideType.NEAngled:
          BaseAnimators     = this.TypeData.BaseNorthWestAngledAnimators;   this.MirrorOnXAxis = true;
        break;
        case DisplaySideType.SWAngled:
          BaseAnimators     = this.TypeData.BaseNorthWestAngledAnimators;   this.MirrorOnYAxis = true;
        break;
        case DisplaySideType.SEAngled:
          BaseAnimators     = this.TypeData.BaseNorthWestAngledAnimators;   this.MirrorOnYAxis = true; this.MirrorOnXAxis = true;
        break;
      }
      // Side types with no case here, such as None, leave the list null, so BaseAnimator stays
      // null.
      if ( BaseAnimators != null && BaseAnimators.Count > 0 )
        this.BaseAnimator = BaseAnimators[RandomForPickingDoodadsAndSuch.Next( 0, BaseAnimators.Count )];
    }

    //handling specialized angle skews, in cases where they apply only to specific side types
    if ( this.TypeData.UseGroundAngledSkew || this.TypeData.MirrorOnXIfHasUnlikeTileToLeft || this.TypeData.MirrorOverlayOnXIfHasUnlikeTileToLeft )
    {
      int ColumnInChunk = this.Tile.ColumnInChunk;
      int RowInChunk = this.Tile.RowInChunk;
      int LayerIndex = (int)this.TypeData.LayerFunction;
      TileLayerTypeData MasterLayer = this.Tile.GetLayerTypeData( LayerIndex ); //when we're checking for adjacency, compare against the tile's master layer, not our own type
      bool TileAbove = RowInChunk > 0                      && TileArray[RowInChunk - 1][ColumnInChunk].GetLayerTypeData( LayerIndex ).GetMatchesType( MasterLayer ) == false;
      bool TileLeft   = ColumnInChunk > 0                    && TileArray[RowInChunk][ColumnInChunk - 1].GetLayerTypeData( LayerIndex ).GetMatchesType( MasterLayer ) == false;

      // For example, above exposed and left not exposed gives NEAngled; neither exposed gives
      // SEAngled.
      if ( TileAbove )
      {
        //N
        if ( TileLeft )
        {
          //NW
          this.SideType = DisplaySideType.NWAngled;
        }
        else
        {
          //NE
          this.SideType = DisplaySideType.NEAngled;
        }
      }
      else
      {
        //S
        if ( TileLeft )
        {
          //SW
          this.SideType = DisplaySideType.SWAngled;
        }
        else
        {
          //SE
          this.SideType = DisplaySideType.SEAngled;
        }
      }
      // These flags are only ever set to true here, never cleared, so a true value from earlier
      // stays.
      if ( TileLeft )
      {
        //shared logic for all cases with tile left
        if ( this.TypeData.MirrorOnXIfHasUnlikeTileToLeft )
          this.MirrorOnXAxis = true;
        if ( this.TypeData.MirrorOverlayOnXIfHasUnlikeTileToLeft )
          this.MirrorOverlayOnXAxis = true;
      }
    }
  }
}

/// <summary>
/// Describes a group of tiles drawn as one rectangle: the layer that draws it and the group's
/// extent.
/// </summary>
public class CrossTileLayerData
{
  /// <summary>
  /// Chunk column, chunk row and layer index of the parent layer; each defaults to -1.
  /// </summary>
  public int    ParentLayerColumn = -1;
  public int    ParentLayerRow = -1;
  public int    ParentLayerIndex = -1;

  /// <summary>
  /// When null, the layer that owns this data draws the group itself, as Render shows.
  /// </summary>
  public TileLayer  ParentLayer = null;

  /// <summary>
  /// RenderCrossTileLayer uses these only when both are above zero, and multiplies each by 64 when
  /// it is above 1.
  /// </summary>
  public int NumberOfCrossTileRows = 0;
  public int NumberOfCrossTileColumns = 0;
  /// <summary>
  /// World-coordinate top-left corner of the whole group, used as the draw origin in place of the
  /// tile's own corner.
  /// </summary>
  public int CrossTileX = 0;
  public int CrossTileY = 0;
}
