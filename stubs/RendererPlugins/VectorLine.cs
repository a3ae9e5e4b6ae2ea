// Stands in for the line-drawing plug-in's VectorLine: keeps its points, per-segment colours and widths and builds its mesh data; nothing is drawn.
using System;
using UnityEngine;

public class VectorLine
{
	public string name;
	public Vector2[] points2;
	public Vector3[] lineVertices;
	public Color[] lineColors;
	public float[] halfThicknesses;
	public LineType lineType;
	public bool active = true;
	public Mesh mesh = new Mesh();

	public VectorLine( string name, Vector2[] points, Color color, float width, LineType lineType )
	{
		this.name = name;
		this.points2 = points;
		this.lineType = lineType;
		int segments = this.SegmentCount;
		this.lineColors = new Color[segments];
		this.halfThicknesses = new float[segments];
		for ( int i = 0; i < segments; i++ )
		{
			this.lineColors[i] = color;
			this.halfThicknesses[i] = width / 2;
		}
		this.lineVertices = new Vector3[segments * 4];
	}

	/// <summary>
	/// Discrete lines join points in pairs; continuous ones join each point to the next.
	/// </summary>
	public int SegmentCount
	{
		get { return this.lineType == LineType.Discrete ? this.points2.Length / 2 : Math.Max( 0, this.points2.Length - 1 ); }
	}

	/// <summary>
	/// Each segment becomes a quad of four vertices, offset from its ends by its half thickness.
	/// </summary>
	internal void Build()
	{
		int segments = this.SegmentCount;
		Color[] colors = new Color[segments * 4];
		int[] triangles = new int[segments * 6];
		for ( int s = 0; s < segments; s++ )
		{
			Vector2 a = this.points2[this.lineType == LineType.Discrete ? s * 2 : s];
			Vector2 b = this.points2[this.lineType == LineType.Discrete ? s * 2 + 1 : s + 1];
			float dx = b.x - a.x;
			float dy = b.y - a.y;
			float length = (float)Math.Sqrt( dx * dx + dy * dy );
			float half = this.halfThicknesses[s];
			float nx = length == 0 ? 0 : -dy / length * half;
			float ny = length == 0 ? half : dx / length * half;
			this.lineVertices[s * 4 + 0] = new Vector3( a.x + nx, a.y + ny, 0 );
			this.lineVertices[s * 4 + 1] = new Vector3( a.x - nx, a.y - ny, 0 );
			this.lineVertices[s * 4 + 2] = new Vector3( b.x + nx, b.y + ny, 0 );
			this.lineVertices[s * 4 + 3] = new Vector3( b.x - nx, b.y - ny, 0 );
			for ( int v = 0; v < 4; v++ )
				colors[s * 4 + v] = this.lineColors[s];
			int[] quad = { 0, 2, 1, 2, 3, 1 };
			for ( int t = 0; t < 6; t++ )
				triangles[s * 6 + t] = s * 4 + quad[t];
		}
		this.mesh.vertices = this.lineVertices;
		this.mesh.colors = colors;
		this.mesh.triangles = triangles;
	}

	/// <summary>
	/// Hands lineVertices, after they were moved in place, to the mesh again.
	/// </summary>
	public void UpdateForNewVertexPositions()
	{
		this.mesh.vertices = this.lineVertices;
	}
}
