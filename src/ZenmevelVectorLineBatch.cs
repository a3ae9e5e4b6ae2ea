/*
 * Gathers many line segments into one VectorLine so they can be drawn together. The caller runs
 * StartDefiningVectors to reserve two points per expected line, then calls AddVector for each
 * segment. AddVector flips Y to a bottom-origin system and sets that line's color and
 * half-thickness. EndAddingVectors draws the batch, and Clear destroys the line and resets the
 * tracked bounds. Every instance joins a static list when it is constructed, and MinX and MaxY
 * track the smallest x and the largest flipped y added.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ZenmevelVectorLineBatch
{
  public VectorLine vectorsObject = null;
  /// <summary>
  /// Index of the next line; line n occupies points 2n and 2n+1.
  /// </summary>
  private int numberOfVectorsAlreadyDefined = 0;
  public DrawLayer DrawLayer = global::DrawLayer.BottommostHiddenJunkUnsorted;
  /// <summary>
  /// Sentinel starting values, which Clear restores, so the first added point always replaces them.
  /// </summary>
  public int MinX = 100000;
  public int MaxY = 0;

  /// <summary>
  /// Filled by the private constructor, so every batch made through Create lands here.
  /// </summary>
  public static List<ZenmevelVectorLineBatch> lineBatches = new List<ZenmevelVectorLineBatch>();

  private ZenmevelVectorLineBatch( DrawLayer DrawLayer )
  {
    this.DrawLayer = DrawLayer;
    lineBatches.Add( this );
  }

  public static ZenmevelVectorLineBatch Create( DrawLayer DrawLayer )
  {
    return new ZenmevelVectorLineBatch( DrawLayer );
  }
  public bool AddVector( int X1, int Y1, int X2, int Y2, float HalfThickness, Color DiffuseColor, DrawIn DrawIn )
  {
    return this.AddVector( X1, Y1, X2, Y2, HalfThickness, DiffuseColor, ShaderType.Normal, DrawIn, false );
  }
  private bool AddVector( int X1, int Y1, int X2, int Y2, float HalfThickness, Color DiffuseColor, ShaderType ShaderType, DrawIn DrawIn, bool IsImmuneToOverallRotationsWithoutColorization )
  {
    // Only screen units are accepted; GameUnits throws before anything is written.
    if ( DrawIn == DrawIn.GameUnits )
    {
      throw new Exception( "AddVector does not support drawing in GameUnits right now; need to work out how Y-flipping works there, since normally the vector stuff wants to start from the bottom of the screen not the top." );
    }
    // Converts top-left Y to bottom-origin Y: on a 1080-high screen, Y=100 becomes 980.
    Y1 = Game.Instance.ActualHeight - Y1;
    Y2 = Game.Instance.ActualHeight - Y2;

    int AdjustedLine = this.numberOfVectorsAlreadyDefined * 2;

    // Requires StartDefiningVectors first. With N expected lines the array holds 2N points, so the
    // last allowed line, N-1, writes index 2N-1, and one line more throws.
    if ( AdjustedLine + 1 >= vectorsObject.points2.Length )
    {
      throw new Exception( "AddVector:insufficient point array size! ReinitializeVectors was not called with a high enough number of lines." );
    }

    vectorsObject.points2[ AdjustedLine + 0 ].x = X1;
    vectorsObject.points2[ AdjustedLine + 0 ].y = Y1;

    vectorsObject.points2[ AdjustedLine + 1 ].x = X2;
    vectorsObject.points2[ AdjustedLine + 1 ].y = Y2;

    Vector.SetColorForLine( this.vectorsObject, this.numberOfVectorsAlreadyDefined, DiffuseColor );
    Vector.SetHalfThicknessOfLine( this.vectorsObject, this.numberOfVectorsAlreadyDefined, HalfThickness );

    this.numberOfVectorsAlreadyDefined++;

    // Bounds use the stored coordinates, so MaxY is a flipped value and matches the smallest Y in
    // top-left terms.
    if ( X1 < MinX ) MinX = X1;
    if ( X2 < MinX ) MinX = X2;
    if ( Y1 > MaxY ) MaxY = Y1;
    if ( Y2 > MaxY ) MaxY = Y2;

    return true;
  }

  /// <summary>
  /// True if we have at least one line defined
  /// </summary>
  public bool GetHasVectorsDefined( )
  {
    return this.numberOfVectorsAlreadyDefined > 0;
  }

  public void Clear( )
  {
    // Destroys and drops the line but leaves the line counter alone; StartDefiningVectors resets
    // it.
    if ( this.vectorsObject != null )
    {
      Vector.DestroyLine( ref this.vectorsObject );
      this.vectorsObject = null;
    }
    this.MinX = 100000;
    this.MaxY = 0;
  }
  public void StartDefiningVectors( int ExpectedNumberOfLines )
  {
    // Two zeroed points per expected line; with the Discrete line type each consecutive pair
    // becomes a separate segment.
    Vector2[] pointsArray = new Vector2[ExpectedNumberOfLines * 2];
    for ( int i = 0; i < pointsArray.Length; i++ )
      pointsArray[i] = new Vector2( 0, 0 );
    this.vectorsObject = new VectorLine( "ZenmevelVectorLineBatch.vectorsObject",
                                         pointsArray,
                                         ColorMath.White,
                                        5,
                                         LineType.Discrete );
    // Starting a new definition overwrites any earlier vectorsObject without destroying it, so
    // Clear must come first to release it.
    this.numberOfVectorsAlreadyDefined = 0;
  }

  public void EndAddingVectors( )
  {
    Vector.DrawLine( vectorsObject );
  }

  /// <summary>
  /// This actually physically moves all the points; it's not a shader or anything, it's an in-place edit
  /// It also updates any calculation values for tracking mouse coordinates and other things
  /// </summary>
  public void MoveAllPointsBy( int X, int Y )
  {
    // Every point moves, used or not. Y is subtracted because points are stored bottom-origin, so
    // a positive Y moves the lines down the screen.
    for ( int i = 0; i < this.vectorsObject.points2.Length; i++ )
    {
      this.vectorsObject.points2[i].x += X;
      this.vectorsObject.points2[i].y -= Y;
    }
    for ( int i = 0; i < this.vectorsObject.lineVertices.Length; i++ )
    {
      this.vectorsObject.lineVertices[i].x += X;
      this.vectorsObject.lineVertices[i].y -= Y;
    }
    this.vectorsObject.UpdateForNewVertexPositions();
    // The tracked bounds shift the same way as the points, so they stay consistent with the moved
    // lines.
    this.MinX += X;
    this.MaxY -= Y;
  }
}
