/*
 * Keeps two growing pools for nine-part sprites, so drawing them each frame reuses objects instead
 * of allocating new ones. The first pool holds deferred draw requests; the second holds the meshes
 * built from them. GetNextFree hands out the next request, clears it and appends it to the chosen
 * draw layer's list in DelayedRenderer. Set9PartMeshToDisplay then fills it in, and
 * RenderUseDrawMeshNow later takes a mesh from the second pool and draws it at once. Each pool
 * grows only when its cursor passes the end, so both cursors have to be set back to -1 between
 * passes. ResetUsage does this for the request pool, while CurrentSprite9PartIndex is public and
 * is not reset anywhere in this class.
 */
using System.Collections.Generic;
using UnityEngine;

public class Delayed9PartSprite
{
  private Sprite9PartMeshDefinition Def;
  private float X;
  private float Y;
  private int Width;
  private int Height;
  private Color DiffuseColor;
  /// <summary>
  /// Cursor into baseList for the current pass; -1 means no request has been handed out yet.
  /// </summary>
  private static int lastUsedIndex = -1;
  private static List<Delayed9PartSprite> baseList = new List<Delayed9PartSprite>();

  public static void ResetUsage()
  {
    Delayed9PartSprite.lastUsedIndex = -1;
  }

  public static Delayed9PartSprite GetNextFree(DrawLayer Layer)
  {
    // The pool grows by exactly one entry when the cursor reaches its end, so each entry's
    // DelayedIndex equals its position in baseList.
    ++Delayed9PartSprite.lastUsedIndex;
    if (Delayed9PartSprite.lastUsedIndex >= Delayed9PartSprite.baseList.Count)
    {
      Delayed9PartSprite Sprite = new Delayed9PartSprite(Delayed9PartSprite.lastUsedIndex);
      Delayed9PartSprite.baseList.Add(Sprite);
    }
    Delayed9PartSprite delayed9PartSprite = Delayed9PartSprite.baseList[Delayed9PartSprite.lastUsedIndex];
    // Clearing Def means a request that is handed out but never filled is skipped by
    // RenderUseDrawMeshNow.
    delayed9PartSprite.Def = null;
    DelayedRenderer.listsByDrawLayer[(int) Layer].Sprite9Parts.Add(delayed9PartSprite);
    return delayed9PartSprite;
  }

  public int DelayedIndex = 0;

  public Delayed9PartSprite(int DelayedIndex)
  {
    this.DelayedIndex = DelayedIndex;
  }

  public void Set9PartMeshToDisplay(Sprite9PartMeshDefinition Def, float X, float Y, int Width, int Height, Color DiffuseColor)
  {
    this.Def = Def;
    this.X = X;
    this.Y = Y;
    this.Width = Width;
    this.Height = Height;
    this.DiffuseColor = DiffuseColor;
  }

  /// <summary>
  /// Cursor into sn9Parts; -1 means no mesh has been taken yet.
  /// </summary>
  public static int CurrentSprite9PartIndex = -1;
  private static List<Sprite9PartMesh> sn9Parts = new List<Sprite9PartMesh>();

  public static Sprite9PartMesh GetNextSprite9PartMesh()
  {
    ++Delayed9PartSprite.CurrentSprite9PartIndex;
    if (Delayed9PartSprite.CurrentSprite9PartIndex < Delayed9PartSprite.sn9Parts.Count)
      return Delayed9PartSprite.sn9Parts[Delayed9PartSprite.CurrentSprite9PartIndex];
    Sprite9PartMesh sprite9PartMesh = new Sprite9PartMesh();
    Delayed9PartSprite.sn9Parts.Add(sprite9PartMesh);
    return sprite9PartMesh;
  }

  public void RenderUseDrawMeshNow()
  {
    // Skips unfilled requests and culls rectangles lying wholly off screen; e.g. X = -50 with
    // Width = 40 gives a right edge of -10, which is below 0, so nothing is drawn and no mesh is
    // used.
    if (this.Def == null || (double) this.X > (double) Game.Instance.ActualWidth || ((double) this.Y > (double) Game.Instance.ActualHeight || (double) this.X + (double) this.Width < 0.0) || ((double) this.Y + (double) this.Height < 0.0))
      return;
    // The mesh slot is taken before the image checks below, so a request whose image or texture is
    // missing still uses up one pooled mesh.
    Sprite9PartMesh sprite9PartMesh = Delayed9PartSprite.GetNextSprite9PartMesh();
    sprite9PartMesh.SetFromDefinition(this.Def, this.DiffuseColor, this.X + (float) this.Def.OffsetX, this.Y - (float) this.Def.OffsetY, this.Width, this.Height);
    if (this.Def.Image == null || !(this.Def.Image.Texture != null))
      return;
    Material material = this.Def.Image.GetMaterial(FinalShaderType.Normal);
    if (material == null)
      return;
    // The material pass is set only when this image differs from the last one drawn this way, so a
    // run of sprites sharing one image binds it once; each switch is counted in
    // LastDirect_MaterialSetCount.
    if ((long) this.Def.Image.ID != (long) DelayedRenderer.LastGameImageIDForDrawMeshNow)
    {
      this.Def.Image.GetMaterial(FinalShaderType.Normal).SetPass(0);
      ++DelayedRenderer.LastDirect_MaterialSetCount;
    }
    Graphics.DrawMeshNow(sprite9PartMesh.mesh, Vector3.zero, Quaternion.identity);
    // The ID is recorded only after a real draw, so returns above leave the last bound image
    // unchanged.
    DelayedRenderer.LastGameImageIDForDrawMeshNow = this.Def.Image.ID;
  }
}
