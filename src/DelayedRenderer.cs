/*
 * Queues sprite, text, nine-part sprite and vector-line draws in per-layer pools during a frame,
 * then renders them in layer order. ResetUsage readies one DrawLayerData per DrawLayer and rewinds
 * the shared material pool. Callers take pooled DelayedRenderer instances through GetNextFree,
 * fill them with a SetUVUseType method, and may register input controls and line batches in a
 * layer. SortToOptimize can reorder each layer, and RunInputForAll hands the mouse position to
 * controls from the top layer down. RenderAll draws in two passes: queued Graphics.DrawMesh calls
 * for layers below BELOW_MOUSECURSORONLY, and immediate DrawMeshNow calls for layers above it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DelayedRenderer {
  #region statics
  /// <summary>
  /// Starting depth for the queued pass. RenderAll resets CurrentZIndex to this, and each queued
  /// mesh, text or nine-part sprite lowers it by 5, so the third such draw of a frame sits at
  /// 49990.
  /// </summary>
  public const int MaxZIndex = 50000;
  /// <summary>
  /// One slot per DrawLayer value, indexed by the enum's integer. Slots stay null until ResetUsage
  /// fills them, so GetNextFree and the Register methods dereference null if called before the
  /// first ResetUsage.
  /// </summary>
  public static DrawLayerData[] listsByDrawLayer = new DrawLayerData[(int)DrawLayer.Length];
  /// <summary>
  /// Existing DrawLayerData objects are kept and only reset, so their pooled renderers are reused
  /// across frames. The normal-material pool and the nine-part sprite index are also rewound, so
  /// the next frame's requests start again from slot 0.
  /// </summary>
  public static void ResetUsage() {
    for ( int i = 0; i < listsByDrawLayer.Length; i++ ) {
      DrawLayerData d = listsByDrawLayer[i];
      if ( d == null )
        listsByDrawLayer[i] = d = new DrawLayerData( (DrawLayer)i );
      else
        d.Reset();
    }

    CurrentMatNormalIndex = -1;
    Delayed9PartSprite.CurrentSprite9PartIndex = -1;
    SpriteObjectList.ResetAll();
  }

  public static int CurrentMatNormalIndex = -1;
  static List<Material> matNormals = new List<Material>();
  /// <summary>
  /// Hands out materials from a pool that grows on demand. Each call advances CurrentMatNormalIndex
  /// and reuses a material made in an earlier frame if that slot exists; otherwise it clones
  /// ssNormal. Three calls in a frame use slots 0, 1 and 2. Returns null without advancing when
  /// ssNormal is unset.
  /// </summary>
  public static Material GetNextMatNormal() {
    if ( Game.Instance.ssNormal == null ) return null;

    CurrentMatNormalIndex++;
    if ( CurrentMatNormalIndex < matNormals.Count )
      return matNormals[CurrentMatNormalIndex];

    Material result = new Material( Game.Instance.ssNormal );
    matNormals.Add( result );
    return result;
  }

  /// <summary>
  /// Builds the source text of a fixed-function ShaderLab transparent shader whose name and render
  /// queue both carry Value; for example, Value 7 gives queue Transparent+7. The shader blends by
  /// source alpha, writes no depth, uses no lighting, and multiplies the texture by the vertex
  /// color.
  /// </summary>
  public static string GetSpriteShaderMainOfIndex(int Value ) {
    System.Text.StringBuilder builder = new System.Text.StringBuilder();
    builder.Append("Shader \"Sprite Shader Main Index ").Append(Value).AppendLine(" \" { ");
		builder.AppendLine("Properties { _MainTex (\"Base (RGB) Trans (A)\", 2D) = \"white\" {} }");
    builder.AppendLine("Category { ");
    builder.Append("Tags {\"Queue\"=\"Transparent+").Append(Value).AppendLine("\" \"IgnoreProjector\"=\"True\" \"RenderType\"=\"Transparent\"}");
		builder.AppendLine("ZWrite Off");
		builder.AppendLine("Lighting Off");
    builder.AppendLine("Alphatest Greater 0");
    builder.AppendLine("Blend SrcAlpha OneMinusSrcAlpha");
    builder.AppendLine("SubShader {");
    builder.AppendLine("Pass {");
    builder.AppendLine("ColorMaterial AmbientAndDiffuse");
    builder.AppendLine("SetTexture [_MainTex] {");
    builder.AppendLine("Combine texture * primary, texture * primary");
    builder.AppendLine("}");
    builder.AppendLine("}");
    builder.AppendLine("}");
		builder.AppendLine("}");
    builder.AppendLine("}");
    return builder.ToString();
  }

  /// <summary>
  /// What counts as free is decided by the layer's DrawLayerData pool.
  /// </summary>
  public static DelayedRenderer GetNextFree(DrawLayer Layer ) {
    return listsByDrawLayer[(int)Layer].GetNextFreeDelayedRenderer();
  }

  /// <summary>
  /// Appends to the layer's list that RunInputForAll walks; a control registered twice gets the
  /// input twice.
  /// </summary>
  public static void RegisterControlForInputInLayer(DrawLayer Layer, AbstractZenmevelControl c ) {
    listsByDrawLayer[(int)Layer].ControlsForInput.Add( c );
  }
  public static void RegisterControlForInputInLayer(DrawLayer Layer, AbstractZenmevelWindow c ) {
    listsByDrawLayer[(int)Layer].WindowsForInput.Add( c );
  }

  /// <summary>
  /// Line batches added here are drawn by RenderAll with DrawMeshNow, in whichever pass reaches
  /// their layer.
  /// </summary>
  public static void RegisterLineBatchForDrawingInLayer(DrawLayer Layer, ZenmevelVectorLineBatch lb ) {
    listsByDrawLayer[(int)Layer].LineBatches.Add( lb );
  }

  /// <summary>
  /// Layers are walked from the highest enum value down. Within a layer, controls go from last
  /// registered to first, then windows likewise, so later items on higher layers see the position
  /// first. Nothing runs when there is no extended use event.
  /// </summary>
  public static void RunInputForAll() {
    if ( ZenmevelMouseInput.Instance.ExtendedUseEvent == null )
      return;

    Vector3 MousePosition = ZenmevelMouseInput.Instance.ExtendedUseEvent.mousePosition;

    for ( int i = listsByDrawLayer.Length - 1; i >= 0; i-- ) {
      DrawLayerData d = listsByDrawLayer[i];
      if ( d == null )
        continue;
      for ( int j = d.ControlsForInput.Count - 1; j >= 0; j-- )
        d.ControlsForInput[j].OnInput( MousePosition );
      for ( int j = d.WindowsForInput.Count - 1; j >= 0; j-- )
        d.WindowsForInput[j].OnInput( MousePosition );
    }
  }

  /// <summary>
  /// Each layer sorts only its own contents; nothing moves between layers, since layer order alone
  /// sets draw order in RenderAll.
  /// </summary>
  public static void SortToOptimize() {
    for ( int i = 0; i < listsByDrawLayer.Length; i++ ) {
      DrawLayerData d = listsByDrawLayer[i];
      if ( d == null )
        continue;
      d.SortToOptimize();
    }
  }

  /// <summary>
  /// Clears the cursor and cursor underlay layers before the cursor is queued again, so the
  /// cursor is drawn only once per frame.
  /// </summary>
  public static void RepositionMouseCursor() {
    if ( listsByDrawLayer == null ) return;
    DrawLayerData d = listsByDrawLayer[(int)DrawLayer.MouseCursorOnly];
    if ( d == null ) return;
    // Both cursor layers are emptied on every call past this point, even when the method later
    // returns without queueing, so no cursor from an earlier queueing remains.
    d.Reset();

    d = listsByDrawLayer[(int)DrawLayer.MouseCursorUnderlayOnly];
    if ( d != null ) d.Reset();

    if ( Game.Instance.GameSettings == null ) return;
    if ( Game.Instance.renderer == null ) return;

    IGameImage underlay = null;
    IGameImage sprite;
    // Hovering a clickable element selects the second cursor with no underlay. Otherwise the
    // underlay shows unless at game start, on a multiplayer server, or when the controlled entity
    // has no chunk or is on the world map.
    if ( Game.Instance.MouseCursorWasOverClickableElementSinceLastCheck ) {
      // These returns come before the hover flag is cleared, so it stays set until a call gets
      // past them.
      if ( Game.animMouseCursor2 == null ) return;
      sprite = Game.animMouseCursor2.Image;
    } else {
      if ( Game.animMouseCursor == null ) return;
      sprite = Game.animMouseCursor.Image;

      if ( Game.animMouseCursorUnderlay != null )
        underlay = Game.animMouseCursorUnderlay.Image;
      if ( Game.Instance.RunStatus == RunStatus.GameStart || Game.Instance.ProcessMode == ProcessMode.MultiplayerServer )
        underlay = null;//no wormhole at the main menu
      else if ( Game.Instance.LocalPlayerAccount != null && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity != null ) {
        if ( Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk == null ||
             ( Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData != null &&
               Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData.IsOnWorldMap_DoNotSetDirectly ) )
          underlay = null; //dont show on hyperspace or while on world map, either
      }
    }
    Game.Instance.MouseCursorWasOverClickableElementSinceLastCheck = false; //code will set this during the render, now

    if ( sprite == null ) return;

    // Turning the custom cursor off forces the OS cursor on and writes that into the settings.
    if ( Game.Instance.GameSettings.DisableCustomMouseCursor &&
         !Game.Instance.GameSettings.UseOSMouseCursor )
      Game.Instance.GameSettings.UseOSMouseCursor = true;

    // showCursor is assigned only when it differs from the setting.
    if ( Screen.showCursor != Game.Instance.GameSettings.UseOSMouseCursor )
      Screen.showCursor = Game.Instance.GameSettings.UseOSMouseCursor;

    if ( Game.Instance.GameSettings.DisableCustomMouseCursor ) return; //don't draw it!

    if ( ZenmevelGUIManager.Instance.ActiveTextbox != null )
      return; //if we're in a textbox, don't hijack the display for the mouse cursor

    ZenmevelPoint mousePoint = ZenmevelMouseInput.Instance.ScreenPoint;

    // Stores the time of the last cursor movement for the idle check below.
    if ( Game.lastCursorPoint != mousePoint ) {
      Game.lastCursorPoint = mousePoint;
      Game.lastCursorMovedTime = DateTime.Now;
    }

    // The cursor is queued if it moved within the last 15 seconds or the mouse was the last input
    // source. With another input source active and the mouse still for 15 s, nothing is queued.
    if ( (DateTime.Now - Game.lastCursorMovedTime).TotalMilliseconds < 15000 ||
         Game.Instance.NonSim_LastUsedInputSource == InputSource.Mouse ) {
      float f;
      if ( underlay != null && Game.Instance.GameSettings != null && Game.Instance.GameSettings.CursorUnderlayScaleIndex > 0 ) {
        // The scale index counts tenths: index 5 gives half size, index 10 full size, and 0 skips
        // the underlay.
        f = Game.Instance.GameSettings.CursorUnderlayScaleIndex * 0.10f;
        // Both images are drawn centred on the mouse point, each in its own layer, with the
        // underlay layer holding the underlay.
        Game.Instance.renderer.DrawImageScaled( underlay, mousePoint.X, mousePoint.Y, ColorMath.White, ShaderType.NormalImmuneToDiffuseOffsets, 0, 0, f, DrawFrom.CenterScreen, DrawLayer.MouseCursorUnderlayOnly );
      }
      Game.Instance.renderer.DrawImage( sprite, mousePoint.X, mousePoint.Y, ShaderType.NormalImmuneToDiffuseOffsets, 0, 0, DrawFrom.CenterScreen, DrawLayer.MouseCursorOnly );
    }
  }


  /// <summary>
  /// Counters for the last DrawMeshNow pass; RenderAll zeros them only when starting that pass.
  /// </summary>
  public static int LastDirect_MaterialSetCount = 0;
  public static int LastDirect_RendererCount = 0;
  /// <summary>
  /// Counters for the last queued DrawMesh pass, zeroed only when that pass starts.
  /// </summary>
  public static int LastIndirect_RendererCount = 0;

  public static int LastDirect_TextCount = 0;
  public static int LastIndirect_TextCount = 0;

  public static int LastExtraDrawCallCount = 0;
  /// <summary>
  /// Shared by RenderAll and instance Render; only queued draws, texts and nine-part sprites lower
  /// it.
  /// </summary>
  static int CurrentZIndex = 0;
  static int CurrentZIndexSubtraction = 5;
  /// <summary>
  /// Render queue handed to texts. RenderAll starts it at 1 and raises it before each layer and
  /// before each layer's line batch, renderer and text groups.
  /// </summary>
  static int CurrentRenderQueue = 1;
	/// <summary>
	/// With UseDrawMeshNow it draws only layers above BELOW_MOUSECURSORONLY immediately; without
	/// it, it queues layers below that marker and stops at the marker, so the marker layer itself
	/// is drawn by neither. Within a layer the order is nine-part sprites, line batches, base
	/// renderers, then texts.
	/// </summary>
	public static void RenderAll(bool UseDrawMeshNow) {
    CurrentZIndex = MaxZIndex;
    CurrentRenderQueue = 1;
    if ( UseDrawMeshNow ) {
      LastDirect_MaterialSetCount = 0;
      LastDirect_RendererCount = 0;
      LastDirect_TextCount = 0;
    } else {
      LastIndirect_RendererCount = 0;
      LastIndirect_TextCount = 0;
    }

    // Clearing the cached ID to -1 makes the first DrawMeshNow renderer with any other ID set its
    // material pass.
    LastGameImageIDForDrawMeshNow = -1;
    LastShaderTypeForDrawMeshNow = FinalShaderType.PartialBlend;
    for ( int i = 0; i < listsByDrawLayer.Length; i++ ) {
      DrawLayerData d = listsByDrawLayer[i];
      if ( d == null ) continue;
      // Raised before the skip checks, so layers the current pass skips still advance the queue by
      // one.
      CurrentRenderQueue++;
      DrawLayer dl = (DrawLayer)i;
      if ( UseDrawMeshNow ) {
        if ( dl <= DrawLayer.BELOW_MOUSECURSORONLY ) continue;
      } else {
        if ( dl >= DrawLayer.BELOW_MOUSECURSORONLY ) return;
      }

      // Nine-part sprites always draw through DrawMeshNow, even in the queued pass; the debug text
      // below flags them when they appear in a layer the queued pass handles. Each one still
      // lowers CurrentZIndex.
      if ( d.Sprite9Parts.Count > 0 ) {
        LastShaderTypeForDrawMeshNow = FinalShaderType.PartialBlend;
        LastGameImageIDForDrawMeshNow = -1;
        
        for ( int j = 0; j < d.Sprite9Parts.Count; j++ ) {
          Delayed9PartSprite different = d.Sprite9Parts[j];
          LastDirect_RendererCount++;
          different.RenderUseDrawMeshNow();
          CurrentZIndex -= CurrentZIndexSubtraction;
        }

        if ( dl < DrawLayer.BELOW_MOUSECURSORONLY )
          Game.Instance.DebugText = "Sprite9Parts at layer " + dl + " -- these will flicker!";
      }

      CurrentRenderQueue++;
      // Line batches also always use DrawMeshNow, and they do not change CurrentZIndex.
      if ( d.LineBatches.Count > 0 ) {
        for ( int j = 0; j < d.LineBatches.Count; j++ ) {
          ZenmevelVectorLineBatch batch = d.LineBatches[j];
          RenderVectorLineBatchViaDrawMeshNow( batch );
        }

        if ( dl < DrawLayer.BELOW_MOUSECURSORONLY )
          Game.Instance.DebugText = "LineBatches at layer " + dl + " -- these will flicker!";
      }


      CurrentRenderQueue++;

      // Line batches set their own pooled material's pass, so the cache is cleared to make the
      // next base renderer set its own pass.
      LastShaderTypeForDrawMeshNow = FinalShaderType.PartialBlend;
      LastGameImageIDForDrawMeshNow = -1;
      for ( int j = 0; j < d.BaseRenderers.Count; j++ ) {
        DelayedRenderer r = d.BaseRenderers[j];
        // Renderers marked not to draw stay in the list and are skipped here.
        if ( !r.ShouldBeDrawn )
          continue;
        if ( r.Material == null ) {
          Debug.Log( "null material!" );
          continue;
        }
        // Render uses this parameter for DrawMesh and its own Material field for DrawMeshNow; here
        // both are the same object.
        r.Render( r.Material, UseDrawMeshNow );
      }

      CurrentRenderQueue++;

      // lastUsedTextIndex marks the last text used this frame, and -1 means none. Entries past it
      // are pooled leftovers and are not rendered.
      if ( d.BaseTexts.Count > 0 && d.lastUsedTextIndex >= 0 ) {
        LastShaderTypeForDrawMeshNow = FinalShaderType.PartialBlend;
        LastGameImageIDForDrawMeshNow = -1;
        for ( int j = 0; j < d.BaseTexts.Count; j++ ) {
          if ( j > d.lastUsedTextIndex ) {
            break;
          }
          DelayedSpriteText d1 = d.BaseTexts[j];
          // Each text gets the current depth and render queue, then lowers the depth by 5, like a
          // queued mesh.
          d1.Render( CurrentZIndex, CurrentRenderQueue, UseDrawMeshNow );
          CurrentZIndex -= CurrentZIndexSubtraction;
        }
      }
    }
	}
  #endregion
  #region sorting
  /// <summary>
  /// Comparison-style sorter: drawn renderers go before undrawn ones, then ascending GameImageID,
  /// then ascending FinalShaderType unless either image skips shader sorting. Last comes DrawIndex,
  /// ascending, or descending when dr1's image inverts it. Grouping equal image and shader lets
  /// Render skip repeated SetPass calls in DrawMeshNow mode. For example, drawn IDs 3 and 7 return
  /// -1, so 3 goes first.
  /// </summary>
  public static int DelayedRendererSorterNormal(DelayedRenderer dr1, DelayedRenderer dr2 ) {
    if ( !dr1.ShouldBeDrawn ) {
      if ( !dr2.ShouldBeDrawn )
        return 0;
      else
        return 1;
    } else if ( !dr2.ShouldBeDrawn ) {
      if ( !dr1.ShouldBeDrawn )
        return 0;
      else
        return -1;
    }

    if ( dr1.GameImageID < dr2.GameImageID )
      return -1;
    else if ( dr1.GameImageID > dr2.GameImageID )
      return 1;

    if ( !dr1.ShouldSkipSortingBasedOnShader && !dr2.ShouldSkipSortingBasedOnShader ) {
      if ( dr1.FinalShaderType < dr2.FinalShaderType )
        return -1;
      else if ( dr1.FinalShaderType > dr2.FinalShaderType )
        return 1;
    }

    if ( dr1.ShouldInvertSortingBasedOnDrawOrder ) {
      if ( dr1.DrawIndex < dr2.DrawIndex )
        return 1;
      else if ( dr1.DrawIndex > dr2.DrawIndex )
        return -1;
    } else {
      if ( dr1.DrawIndex < dr2.DrawIndex )
        return -1;
      else if ( dr1.DrawIndex > dr2.DrawIndex )
        return 1;
    }

    return 0;
  }


  /// <summary>
  /// Same order as the normal sorter without the shader-type step.
  /// </summary>
  public static int DelayedRendererSorterNoShader(DelayedRenderer dr1, DelayedRenderer dr2 ) {
    if ( !dr1.ShouldBeDrawn ) {
      if ( !dr2.ShouldBeDrawn )
        return 0;
      else
        return 1;
    } else if ( !dr2.ShouldBeDrawn ) {
      if ( !dr1.ShouldBeDrawn )
        return 0;
      else
        return -1;
    }

    if ( dr1.GameImageID < dr2.GameImageID )
      return -1;
    else if ( dr1.GameImageID > dr2.GameImageID )
      return 1;

    if ( dr1.ShouldInvertSortingBasedOnDrawOrder ) {
      if ( dr1.DrawIndex < dr2.DrawIndex )
        return 1;
      else if ( dr1.DrawIndex > dr2.DrawIndex )
        return -1;
    } else {
      if ( dr1.DrawIndex < dr2.DrawIndex )
        return -1;
      else if ( dr1.DrawIndex > dr2.DrawIndex )
        return 1;
    }

    return 0;
  }
  #endregion
  #region instance

  public bool ShouldBeDrawn = false;
  /// <summary>
  /// Default order key, used when the caller sets no DrawIndex.
  /// </summary>
  public int DrawIndex = 1000000;
  int GameImageID;
  IGameImage Image;
  bool ShouldSkipSortingBasedOnShader = false;
  bool ShouldInvertSortingBasedOnDrawOrder = false;
  /// <summary>
  /// Set when the image is a GameImageIndexer; Basic mode then passes it to the SpriteObject for
  /// UVs.
  /// </summary>
  public GameImageIndexer Indexer;
  UVUseType UVUseType = UVUseType.None;
  TileType TileType = TileType.XY;
  FadeType FadeType = FadeType.None;
  FinalShaderType FinalShaderType;
  /// <summary>
  /// Render changes this material's color and _HueShift in DrawMeshNow mode.
  /// </summary>
  Material Material;
  /// <summary>
  /// In the queued pass, Render multiplies the depth offset into this field itself, and the
  /// SetUVUseType methods overwrite it.
  /// </summary>
  Matrix4x4 Matrix;
  SpriteObject SpriteObject;
  Color DiffuseColor;
  bool FlipX = false;
  bool FlipY = false;
  IZenmevelSkews BasicSkews;
  float DrawWidth = 0;
  float DrawHeight = 0;
  float UVX = 0;
  float UVY = 0;
  float HueShift;
  bool SetsHSV;

  /// <summary>
  /// PREFER_DR_1 is if this one is better
  /// </summary>
  const int PREFER_DR_1 = -1;
  /// <summary>
  /// PREFER_DR_2 is if that one is better
  /// </summary>
  const int PREFER_DR_2 = 1;
  /// <summary>
  /// PREFER_NEITHER_DR is if they are the same
  /// </summary>
  const int PREFER_NEITHER_DR = 0;

  public DelayedRenderer() { }

  /// <summary>
  /// Clears references, the image ID, the shader and the UV mode. ShouldBeDrawn, DrawIndex, color,
  /// flips, sizes, matrix and hue stay as they were, and the SetUVUseType methods refill those.
  /// Clearing Indexer matters because the SetUVUseType methods only ever assign it, never null it.
  /// </summary>
  public void Reset() {
    GameImageID = 0;
    Image = null;
    Indexer = null;
    FinalShaderType = FinalShaderType.Normal;
    Material = null;
    SpriteObject = null;
    BasicSkews = null;
    UVUseType = UVUseType.None;
  }

  /// <summary>
  /// Image must be non-null, since its sorting flags are read at once. Indexed images switch to
  /// Basic mode so the indexer is applied. BasicSkews is not set here and keeps its previous value.
  /// </summary>
  public void SetUVUseTypeNone( int GameImageID, IGameImage Image, FinalShaderType FinalShaderType, Material Material, Matrix4x4 Matrix, SpriteObject SpriteObject, Color DiffuseColor, float HueShift ) {
    this.UVUseType = UVUseType.None;
    this.GameImageID = GameImageID;
    this.Image = Image;
    this.ShouldSkipSortingBasedOnShader = this.Image.ShouldSkipSortingBasedOnShader;
    this.ShouldInvertSortingBasedOnDrawOrder = this.Image.ShouldInvertSortingBasedOnDrawOrder;
    this.FinalShaderType = FinalShaderType;
    this.Material = Material;
    this.Matrix = Matrix;
    this.SpriteObject = SpriteObject;
    this.DiffuseColor = DiffuseColor;
    this.FlipX = false;
    this.FlipY = false;
    this.HueShift = HueShift;

    if ( this.Image is GameImageIndexer ) {
      this.Indexer = (GameImageIndexer)this.Image;
      this.UVUseType = UVUseType.Basic;
    }

    // HSV shader types carry a per-renderer hue, so SetsHSV makes Render push HueShift. In
    // DrawMeshNow mode it also sets the pass for every such renderer.
    switch ( FinalShaderType ) {
      case FinalShaderType.HSV:
      case FinalShaderType.HSVAdditive:
        this.SetsHSV = true;
        break;
      default:
        this.SetsHSV = false;
        break;
    }
  }
  /// <summary>
  /// For a non-indexed image, Indexer keeps whatever Reset or an earlier call left.
  /// </summary>
  public void SetUVUseTypeBasic(int GameImageID, IGameImage Image, FinalShaderType FinalShaderType, Material Material, Matrix4x4 Matrix, SpriteObject SpriteObject, Color DiffuseColor, bool FlipX, bool FlipY, IZenmevelSkews BasicSkews, float HueShift ) {
    this.UVUseType = UVUseType.Basic;
    this.GameImageID = GameImageID;
    this.Image = Image;
    this.ShouldSkipSortingBasedOnShader = this.Image.ShouldSkipSortingBasedOnShader;
    this.ShouldInvertSortingBasedOnDrawOrder = this.Image.ShouldInvertSortingBasedOnDrawOrder;
    this.FinalShaderType = FinalShaderType;
    this.Material = Material;
    this.Matrix = Matrix;
    this.SpriteObject = SpriteObject;
    this.DiffuseColor = DiffuseColor;
    this.FlipX = FlipX;
    this.FlipY = FlipY;
    this.BasicSkews = BasicSkews;
    this.HueShift = HueShift;

    if ( this.Image is GameImageIndexer )
      this.Indexer = (GameImageIndexer)this.Image;

    switch ( FinalShaderType ) {
      case FinalShaderType.HSV:
      case FinalShaderType.HSVAdditive:
        this.SetsHSV = true;
        break;
      default:
        this.SetsHSV = false;
        break;
    }
  }
  /// <summary>
  /// If the image is a GameImageIndexer, the mode falls back to Basic. The stored width, height, UV
  /// offsets, tile and fade values are then not read by Render.
  /// </summary>
  public void SetUVUseTypeExtended(int GameImageID, IGameImage Image, FinalShaderType FinalShaderType, Material Material, Matrix4x4 Matrix, SpriteObject SpriteObject, Color DiffuseColor, bool FlipX, bool FlipY, IZenmevelSkews BasicSkews, float DrawWidth, float DrawHeight, float UVX, float UVY, float HueShift, TileType TileType, FadeType FadeType ) {
    this.UVUseType = UVUseType.ExtendedTiled;
    this.GameImageID = GameImageID;
    this.Image = Image;
    this.ShouldSkipSortingBasedOnShader = this.Image.ShouldSkipSortingBasedOnShader;
    this.ShouldInvertSortingBasedOnDrawOrder = this.Image.ShouldInvertSortingBasedOnDrawOrder;
    this.FinalShaderType = FinalShaderType;
    this.Material = Material;
    this.Matrix = Matrix;
    this.SpriteObject = SpriteObject;
    this.DiffuseColor = DiffuseColor;
    this.FlipX = FlipX;
    this.FlipY = FlipY;
    this.BasicSkews = BasicSkews;
    this.DrawWidth = DrawWidth;
    this.DrawHeight = DrawHeight;
    this.UVX = UVX;
    this.UVY = UVY;
    this.HueShift = HueShift;
    this.TileType = TileType;
    this.FadeType = FadeType;

    if ( this.Image is GameImageIndexer ) {
      this.Indexer = (GameImageIndexer)this.Image;
      this.UVUseType = UVUseType.Basic;
    }

    switch ( FinalShaderType ) {
      case FinalShaderType.HSV:
      case FinalShaderType.HSVAdditive:
        this.SetsHSV = true;
        break;
      default:
        this.SetsHSV = false;
        break;
    }
  }

  #endregion

  /// <summary>
  /// Cache of the image and shader type whose pass the last DrawMeshNow draw set. RenderAll clears
  /// it whenever other draws may have changed the active pass.
  /// </summary>
  public static int LastGameImageIDForDrawMeshNow = -1;
  public static FinalShaderType LastShaderTypeForDrawMeshNow = FinalShaderType.PartialBlend;

  /// <summary>
  /// Returns without drawing when the batch has no mesh or no normal material exists. Each call
  /// takes a fresh pooled material, so n batches use n slots until the next ResetUsage. The mesh is
  /// drawn at the origin with no rotation.
  /// </summary>
  public static void RenderVectorLineBatchViaDrawMeshNow(ZenmevelVectorLineBatch Line ) {
    if ( Line.vectorsObject == null || Line.vectorsObject.mesh == null )
      return; //nothing to see here
    Material toUse = GetNextMatNormal();
    if ( toUse == null ) return;
    toUse.SetPass(0);

    Graphics.DrawMeshNow(Line.vectorsObject.mesh, Vector3.zero, Quaternion.identity );
  }

  /// <summary>
  /// One block shared by all queued draws; it is cleared before each use so one renderer's color or
  /// hue does not carry into the next.
  /// </summary>
  public static MaterialPropertyBlock ReusablePropertyBlock = new MaterialPropertyBlock();
  public void Render(Material Mat, bool UseDrawMeshNow) {
    if ( Mat == null )
      return;

    // Inverse additive shaders take their tint from the material color, so their vertex color is
    // white.
    Color chosenDiffuse = DiffuseColor;
    switch ( FinalShaderType ) {
      case FinalShaderType.InverseAdditive:
      case FinalShaderType.InverseAdditiveWithAlpha:
        chosenDiffuse = Color.white;
        break;
    }

    Mesh mesh = null;
    switch ( UVUseType ) {
      case UVUseType.None:
        SpriteObject.InitMeshNone();
        mesh = SpriteObject.MeshNone;
        SpriteObject.SetColorMeshNone( chosenDiffuse );
        break;
      case UVUseType.Basic:
        SpriteObject.InitMeshBasic();
        // UVs are rebuilt when the flips changed, or whenever an indexer is set now or was set on
        // this SpriteObject's last use; indexed images therefore rebuild UVs on every draw.
        if ( SpriteObject.BasicFlipX != FlipX ||
             SpriteObject.BasicFlipY != FlipY ||
             SpriteObject.BasicIndexer != null ||
             Indexer != null ) {
          SpriteObject.BasicFlipX = FlipX;
          SpriteObject.BasicFlipY = FlipY;
          SpriteObject.BasicIndexer = Indexer;

          SpriteObject.SetUVsMeshBasic();
        }
        // Size is recalculated when only one side has skews, or when both have skews that differ
        // by Equals.
        if ( ( SpriteObject.BasicSkews == null ) != ( BasicSkews == null ) ||
             ( BasicSkews != null && !BasicSkews.Equals( SpriteObject.BasicSkews ) ) ) {
          SpriteObject.BasicSkews = BasicSkews;
          SpriteObject.CalcSizeMeshBasic();
        }
        SpriteObject.SetColorMeshBasic( chosenDiffuse );
        mesh = SpriteObject.MeshBasic;
        break;
      case UVUseType.ExtendedTiled:
        // Extended mode pushes every parameter and rebuilds UVs, with color, and size on each
        // draw, with no change check.
        SpriteObject.InitMeshExtended();
        SpriteObject.ExtendedDrawWidth = DrawWidth;
        SpriteObject.ExtendedDrawHeight = DrawHeight;
        SpriteObject.ExtendedUVX = UVX;
        SpriteObject.ExtendedUVY = UVY;
        SpriteObject.ExtendedFlipX = FlipX;
        SpriteObject.ExtendedFlipY = FlipY;
        SpriteObject.ExtendedTileType = TileType;
        SpriteObject.ExtendedFadeType = FadeType;

        SpriteObject.SetUVsMeshExtended( chosenDiffuse );

        SpriteObject.BasicSkews = BasicSkews;
        SpriteObject.CalcSizeMeshExtended();

        mesh = SpriteObject.MeshExtended;
        break;
    }

    if ( mesh == null ) {
      Debug.Log( "null mesh!" );
      return;
    }

    if ( UseDrawMeshNow ) {
      // The pass is set only when the image or shader type differs from the previous DrawMeshNow
      // draw, or for every HSV draw. For example, sorted IDs 4, 4, 9 with one shader need two
      // SetPass calls.
      if ( GameImageID != LastGameImageIDForDrawMeshNow || FinalShaderType != LastShaderTypeForDrawMeshNow ||
           this.SetsHSV ) {
        LastGameImageIDForDrawMeshNow = GameImageID;
        LastShaderTypeForDrawMeshNow = FinalShaderType;
        switch ( FinalShaderType ) {
          case FinalShaderType.InverseAdditive:
          case FinalShaderType.InverseAdditiveWithAlpha:
            // The color is applied when SetPass activates the pass, then set back to white so the
            // shared material does not keep the tint.
            Material.color = DiffuseColor;
            break;
          default:
            Material.color = Color.white;
            break;
        }
        if ( this.SetsHSV )
          Material.SetFloat( "_HueShift", this.HueShift );
        Material.SetPass(0);
        Material.color = Color.white;
        LastDirect_MaterialSetCount++;
      }
      Graphics.DrawMeshNow(mesh, Matrix );
      LastDirect_RendererCount++;
    } else {
      // Post-multiplying puts the depth offset in the matrix's local space. With no rotation or
      // scale, the first queued mesh lands at z 50000 and the next at 49995.
      Matrix = Matrix * Matrix4x4.TRS( new Vector3( 0, 0, CurrentZIndex ), Quaternion.identity, Vector3.one );

      ReusablePropertyBlock.Clear();
      switch ( FinalShaderType ) {
        case FinalShaderType.InverseAdditive:
        case FinalShaderType.InverseAdditiveWithAlpha:
          ReusablePropertyBlock.AddColor( "_Color", DiffuseColor );
          break;
      }
      if ( this.SetsHSV )
        ReusablePropertyBlock.AddFloat( "_HueShift", this.HueShift );

      UnityEngine.Graphics.DrawMesh( mesh, Matrix, Mat, 0, null, 0, ReusablePropertyBlock );
      // Lowered only for queued draws; DrawMeshNow draws get no depth offset.
      CurrentZIndex -= CurrentZIndexSubtraction;
      LastIndirect_RendererCount++;
    }
	}
}
