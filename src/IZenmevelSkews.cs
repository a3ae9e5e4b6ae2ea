using UnityEngine;

/// <summary>
/// The skew interface provides a mechanism for skewing a renderer to make Mode 6 pixelation.
/// </summary>
/// 
// CALLING SEQUENCE:
// SkewVertices(ref vertices,width,height);
// mesh.vertices = vertices;  // Update the mesh before getting the bounds.
// SkewBoundingValues(bounds.left,bounds.top,bounds.right,bounds.bottom);
// ... calculate row and column using skewed bounds.
// SkewOffsetValues(west,north,east,south);

public interface IZenmevelSkews
{
    //Mesh setup. Pass your verts and distances.
    //Use the distances for the BEFORE skew. How big you want the quad in the world.
    void SkewVertices(ref Vector3[] vertices, float width, float height);


    //Call this after verices have been updated, and before GetSpriteRowAndCol
    void SkewBoundingValues(ref float x, ref float y, ref float right, ref float bottom);
    /// <summary>
    /// Last step of the calling sequence above, after row and column come from the skewed bounds;
    /// all four are adjusted in place.
    /// </summary>
    void SkewOffsetValues(ref int OffsetWest, ref int OffsetNorth, ref int OffsetEast, ref int OffsetSouth); 

    void CalculateSkews();
}
