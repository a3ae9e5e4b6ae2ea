/*
 * Builds and updates Unity quad meshes for sprites in three forms. The plain form has full 0–1
 * UVs. The basic form can pick one cell of an indexed atlas and flip it. The extended form tiles
 * and scrolls its UVs across a draw size and can fade its corner colours. Each InitMesh method
 * creates its mesh once and then fills it through the matching SetUVs and CalcSize methods, which
 * callers may run again to change it. All three forms share one set of scratch arrays, so each Set
 * or Calc call rewrites them before assigning them to its own mesh.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpriteObject
{
	public static List<SpriteObject> AllSpriteObjects = new List<SpriteObject>();

	//section for meshes and assigned data, filters, materials, renderers
	public Mesh MeshNone = null;             //no UV
	public Mesh MeshBasic = null;            //XYZ / UVW, Index x/y + Percent X/Y
	public Mesh MeshExtended = null;         //XYZ / UVW + 4 Colors

	//data for extended mesh-- vars
	public float ExtendedUVX;
	public float ExtendedUVY;
	public float ExtendedDrawWidth = 0;
	public float ExtendedDrawHeight = 0;
	public bool ExtendedFlipX = false;
	public bool ExtendedFlipY = false;
	public TileType ExtendedTileType = TileType.XY;
	public FadeType ExtendedFadeType = FadeType.None;

	//basic mesh
	public bool BasicFlipX = false;
	public bool BasicFlipY = false;
	public GameImageIndexer BasicIndexer = null;
	public IZenmevelSkews BasicSkews = null;

	//temp arrays (shared between all versions)
	protected Vector3[] vertices = new Vector3[4];
	protected Vector2[] uvs = new Vector2[4];
	protected Color[] colors = new Color[4];
	protected int[] faces = new int[6];

	public int fixedWidth = 0;
	public int fixedHalfWidth = 0;
	public int fixedHeight = 0;
	public int fixedHalfHeight = 0;

	public SpriteObject( int FixedWidth, int FixedHalfWidth, int FixedHeight, int FixedHalfHeight )
	{
		fixedWidth = FixedWidth;
		fixedHalfWidth = FixedHalfWidth;
		fixedHeight = FixedHeight;
		fixedHalfHeight = FixedHalfHeight;
		// The extended draw size starts equal to the sprite size, so drawScale stays 1 and the
		// extended mesh shows exactly one tile until a caller changes it.
		ExtendedDrawWidth = fixedWidth;
		ExtendedDrawHeight = fixedHeight;

		// The two triangles (0,3,1) and (3,2,1) cover the quad whose corners CalcSize places at 0
		// = top-left (0,H), 1 = origin (0,0), 2 = bottom-right (W,0) and 3 = top-right (W,H).
		faces[0] = 0;
		faces[1] = 3;
		faces[2] = 1;
		faces[3] = 3;
		faces[4] = 2;
		faces[5] = 1;
	}
	public void InitMeshNone()
	{
		// Repeated calls are no-ops, so setting flips, indexer or skews after this needs an
		// explicit SetUVs or CalcSize call to take effect.
		if ( MeshNone != null )
		{
			return;
		}
		MeshNone = new Mesh();
		MeshNone.Clear();
		MeshNone.vertices = vertices;
		MeshNone.uv = uvs;
		MeshNone.normals = new Vector3[ 4 ];
		MeshNone.triangles = faces;
		SetUVsMeshNone();
		MeshNone.triangles = faces;
		MeshNone.Optimize();
		CalcSizeMeshNone();
	}
	public void InitMeshBasic()
	{
		if ( MeshBasic != null )
		{
			return;
		}

		MeshBasic = new Mesh();
		MeshBasic.Clear();
		MeshBasic.vertices = vertices;
		MeshBasic.uv = uvs;
		MeshBasic.normals = new Vector3[ 4 ];
		MeshBasic.triangles = faces;
		SetUVsMeshBasic();
		MeshBasic.triangles = faces;
		MeshBasic.Optimize();
		CalcSizeMeshBasic();
	}
	public void InitMeshExtended()
	{
		if ( MeshExtended != null )
		{
			return;
		}
		MeshExtended = new Mesh();
		MeshExtended.Clear();
		MeshExtended.vertices = vertices;
		MeshExtended.uv = uvs;
		MeshExtended.normals = new Vector3[ 4 ];
		MeshExtended.triangles = faces;

		SetUVsMeshExtended( ColorMath.White ); //use white as default; we will pass in colors later at render time

		MeshExtended.triangles = faces;
		MeshExtended.Optimize();
		CalcSizeMeshExtended();
	}

	//none
	public void SetUVsMeshNone()
	{
		// With no flipping, corners 0 and 3 get v = 1 and corners 1 and 2 get v = 0, mapping the
		// whole texture upright onto the quad.
		int r0 = 0;
		int r1 = 1;
		int r2 = 2;
		int r3 = 3;

		int i0 = 0;
		int i1 = 1;
		int i2 = 2;
		int i3 = 3;

		uvs[r0].x = 0f;
		uvs[i0].y = 1f;

		uvs[r1].x = 0f;
		uvs[i1].y = 0f;

		uvs[r2].x = 1f;
		uvs[i2].y = 0f;

		uvs[r3].x = 1f;
		uvs[i3].y = 1f;

		MeshNone.uv = uvs;
	}
	public void SetColorMeshNone( Color Diffuse )
	{
		// Every corner gets the same colour. This must follow InitMeshNone, because MeshNone is
		// null before it.
		colors[0] = Diffuse;
		colors[1] = Diffuse;
		colors[2] = Diffuse;
		colors[3] = Diffuse;
		MeshNone.colors = colors;
	}
	public void CalcSizeMeshNone()
	{
		float quadW = this.fixedWidth;
		float quadH = this.fixedHeight;

		vertices[ 0 ].x = 0;
		vertices[ 0 ].y = quadH;
		vertices[ 0 ].z = 0;

		vertices[ 1 ].x = 0;
		vertices[ 1 ].y = 0;
		vertices[ 1 ].z = 0;

		vertices[ 2 ].x = quadW;
		vertices[ 2 ].y = 0;
		vertices[ 2 ].z = 0;

		vertices[ 3 ].x = quadW;
		vertices[ 3 ].y = quadH;
		vertices[ 3 ].z = 0;

		MeshNone.vertices = vertices;
		MeshNone.RecalculateBounds();
	}
	//basic
	public void SetUVsMeshBasic()
	{
		int r0, r1, r2, r3, i0, i1, i2, i3;
		if ( BasicIndexer == null ) //unindexed
		{
			// A flip swaps which corner pairs receive each coordinate. With BasicFlipX, u = 0 goes
			// to corners 2 and 3 on the right and u = 1 goes to corners 0 and 1 on the left,
			// mirroring the image. BasicFlipY does the same vertically through the i indices.
			r0 = BasicFlipX ? 2 : 0;
			r1 = BasicFlipX ? 3 : 1;
			r2 = BasicFlipX ? 0 : 2;
			r3 = BasicFlipX ? 1 : 3;

			i0 = BasicFlipY ? 2 : 0;
			i1 = BasicFlipY ? 3 : 1;
			i2 = BasicFlipY ? 0 : 2;
			i3 = BasicFlipY ? 1 : 3;

			uvs[ r0 ].x = 0f;
			uvs[ i0 ].y = 1f;

			uvs[ r1 ].x = 0f;
			uvs[ i1 ].y = 0f;

			uvs[ r2 ].x = 1f;
			uvs[ i2 ].y = 0f;

			uvs[ r3 ].x = 1f;
			uvs[ i3 ].y = 1f;
		}
		else //indexed
		{
			r0 = BasicFlipX ? 2 : 0;
			r1 = BasicFlipX ? 3 : 1;
			r2 = BasicFlipX ? 0 : 2;
			r3 = BasicFlipX ? 1 : 3;

			i0 = BasicFlipY ? 2 : 0;
			i1 = BasicFlipY ? 3 : 1;
			i2 = BasicFlipY ? 0 : 2;
			i3 = BasicFlipY ? 1 : 3;

			// The cell rectangle in UV space is the index times the cell fraction. For example,
			// with Draw_IndexX 2 and Draw_WidthPercentage 0.25, u runs from 0.5 to 0.75.
			float percentX = BasicIndexer.Draw_WidthPercentage;
			float percentY = BasicIndexer.Draw_HeightPercentage;
			float indexedX = BasicIndexer.Draw_IndexX * percentX;
			float indexedY = BasicIndexer.Draw_IndexY * percentY;
			float indexedX2 = indexedX + percentX;
			float indexedY2 = indexedY + percentY;

			uvs[ r0 ].x = indexedX;
			uvs[ i0 ].y = indexedY2;

			uvs[ r1 ].x = indexedX;
			uvs[ i1 ].y = indexedY;

			uvs[ r2 ].x = indexedX2;
			uvs[ i2 ].y = indexedY;

			uvs[ r3 ].x = indexedX2;
			uvs[ i3 ].y = indexedY2;
		}
		MeshBasic.uv = uvs;
	}
	public void SetColorMeshBasic( Color Diffuse )
	{
		colors[0] = Diffuse;
		colors[1] = Diffuse;
		colors[2] = Diffuse;
		colors[3] = Diffuse;
		MeshBasic.colors = colors;
	}
	public void CalcSizeMeshBasic()
	{
		float quadW = this.fixedWidth;
		float quadH = this.fixedHeight;

		// When skews are set they fill the four corners from the width and height instead of the
		// flat rectangle below. CalcSizeMeshExtended uses the same object.
		if ( BasicSkews != null )
		{
			BasicSkews.SkewVertices( ref vertices, quadW, quadH );
		}
		else
		{
			vertices[ 0 ].x = 0;
			vertices[ 0 ].y = quadH;
			vertices[ 0 ].z = 0;

			vertices[ 1 ].x = 0;
			vertices[ 1 ].y = 0;
			vertices[ 1 ].z = 0;

			vertices[ 2 ].x = quadW;
			vertices[ 2 ].y = 0;
			vertices[ 2 ].z = 0;

			vertices[ 3 ].x = quadW;
			vertices[ 3 ].y = quadH;
			vertices[ 3 ].z = 0;
		}

		MeshBasic.vertices = vertices;
		MeshBasic.RecalculateBounds();
	}

	//extended
	public void SetUVsMeshExtended( Color Diffuse )
	{
		//tile type
		float drawScaleX = 1;
		float drawScaleY = 1;
		switch ( ExtendedTileType )
		{
			case TileType.XY: //do both
				if ( ExtendedDrawWidth != fixedWidth )
					drawScaleX = ExtendedDrawWidth / ( (float)fixedWidth );
				if ( ExtendedDrawHeight != fixedHeight )
					drawScaleY = ExtendedDrawHeight / ( (float)fixedHeight );
				break;
			case TileType.X: //only do X
				if ( ExtendedDrawWidth != fixedWidth )
					drawScaleX = ExtendedDrawWidth / ( (float)fixedWidth );
				break;
			case TileType.Y: //only do Y
				if ( ExtendedDrawHeight != fixedHeight )
					drawScaleY = ExtendedDrawHeight / ( (float)fixedHeight );
				break;
		}

		//offset
		while ( ExtendedUVX > fixedWidth )
			ExtendedUVX -= fixedWidth;
		while ( ExtendedUVY > fixedHeight )
			ExtendedUVY -= fixedHeight;
		float extendedOffsetX = 0f;
		float extendedOffsetY = 0f;
		// X and Y offsets are derived differently. With a size of 32 and a scroll of 8, the X
		// offset is (32 - 8) / 32 = 0.75 and the Y offset is 8 / 32 = 0.25. With drawScaleX 3, u
		// then spans 0.75 to 3.75, still three tiles wide.
		if ( ExtendedUVX != 0 )
		{
			if ( ExtendedUVX == fixedWidth )
				extendedOffsetX = 1f;
			else
				extendedOffsetX = ( fixedWidth - ExtendedUVX ) / fixedWidth;
		}
		if ( ExtendedUVY != 0 )
		{
			if ( ExtendedUVY == fixedHeight )
				extendedOffsetY = 1f;
			else
				extendedOffsetY = ( ExtendedUVY ) / fixedHeight;
		}
		drawScaleX += extendedOffsetX; //you need to shift it to get the full range
		drawScaleY += extendedOffsetY; //you need to shift it to get the full range

		int r0 = ExtendedFlipX ? 2 : 0;
		int r1 = ExtendedFlipX ? 3 : 1;
		int r2 = ExtendedFlipX ? 0 : 2;
		int r3 = ExtendedFlipX ? 1 : 3;

		int i0 = ExtendedFlipY ? 2 : 0;
		int i1 = ExtendedFlipY ? 3 : 1;
		int i2 = ExtendedFlipY ? 0 : 2;
		int i3 = ExtendedFlipY ? 1 : 3;

		uvs[ r0 ].x = extendedOffsetX;
		uvs[ i0 ].y = drawScaleY;

		uvs[ r1 ].x = extendedOffsetX;
		uvs[ i1 ].y = extendedOffsetY;
		
		uvs[ r2 ].x = drawScaleX;
		uvs[ i2 ].y = extendedOffsetY;

		uvs[ r3 ].x = drawScaleX;
		uvs[ i3 ].y = drawScaleY;

		MeshExtended.uv = uvs;

		//coloring is done here because it is based on direction
		switch ( ExtendedFadeType )
		{
			case FadeType.None: //below is the same whether you are flipping or not... because you're just coloring the thing
				colors[ r0 ] = Diffuse;
				colors[ r1 ] = Diffuse;
				colors[ r2 ] = Diffuse;
				colors[ r3 ] = Diffuse;
				break;
			// Fades corners 0 and 3 (top in the unflipped layout) to transparent; the indices
			// follow the Y flip, so the faded edge moves with flipping.
			case FadeType.Top:  //these pretty much have to change with the flips
				colors[ i0 ] = ColorMath.Transparent;
				colors[ i1 ] = Diffuse;
				colors[ i2 ] = Diffuse;
				colors[ i3 ] = ColorMath.Transparent;
				break;
		}

		// Fade types other than the two handled leave the colours array as the last call wrote it,
		// and those colours are what get assigned here.
		MeshExtended.colors = colors;	
	}
	public void CalcSizeMeshExtended()
	{
		// Unlike the other two forms, the extended quad is sized by the draw size rather than the
		// fixed sprite size, so it grows while its UVs tile.
		float quadW = ExtendedDrawWidth;
		float quadH = ExtendedDrawHeight;

		if ( BasicSkews != null )
		{
			BasicSkews.SkewVertices( ref vertices, quadW, quadH );
		}
		else
		{
			vertices[ 0 ].x = 0;
			vertices[ 0 ].y = quadH;
			vertices[ 0 ].z = 0;

			vertices[ 1 ].x = 0;
			vertices[ 1 ].y = 0;
			vertices[ 1 ].z = 0;

			vertices[ 2 ].x = quadW;
			vertices[ 2 ].y = 0;
			vertices[ 2 ].z = 0;

			vertices[ 3 ].x = quadW;
			vertices[ 3 ].y = quadH;
			vertices[ 3 ].z = 0;
		}

		MeshExtended.vertices = vertices;
		MeshExtended.RecalculateBounds();
	}

}
