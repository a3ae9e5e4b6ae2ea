// Stands in for the line-drawing plug-in's Vector and VectorManager calls: they keep what is set on the lines and draw nothing.
using System.Collections.Generic;
using UnityEngine;

public static class Vector
{
	public static bool useOrthographicCamera;

	public static void SetCamera( bool useOrtho )
	{
		useOrthographicCamera = useOrtho;
	}

	public static void Active( VectorLine line, bool active )
	{
		line.active = active;
	}

	public static void DestroyLine( ref VectorLine line )
	{
		line = null;
	}

	public static void SetColorForLine( VectorLine line, int index, Color color )
	{
		line.lineColors[index] = color;
	}

	public static void SetHalfThicknessOfLine( VectorLine line, int index, float halfThickness )
	{
		line.halfThicknesses[index] = halfThickness;
	}

	public static void DrawLine( VectorLine line )
	{
		line.Build();
	}
}

public static class VectorManager
{
	private static readonly List<VectorLine> lines = new List<VectorLine>();
	private static readonly List<RefInt> objectNumbers = new List<RefInt>();

	/// <summary>
	/// The plug-in gives the object a mesh of the line's bounds for the engine's visibility tests; the stand-in has none.
	/// </summary>
	public static void SetupBoundsMesh( GameObject go, VectorLine line )
	{
	}

	public static void VisibilitySetup( Transform thisTransform, VectorLine line, out RefInt objectNum )
	{
		objectNum = new RefInt( lines.Count );
		lines.Add( line );
		objectNumbers.Add( objectNum );
	}

	/// <summary>
	/// The numbers of the lines after the removed one move down by one, so their holders keep pointing at them.
	/// </summary>
	public static void VisibilityRemove( int objectNumber )
	{
		if ( objectNumber < 0 || objectNumber >= lines.Count )
			return;
		lines.RemoveAt( objectNumber );
		objectNumbers.RemoveAt( objectNumber );
		for ( int i = objectNumber; i < objectNumbers.Count; i++ )
			objectNumbers[i].i = i;
	}

	public static void DrawArrayLine2( int objectNumber )
	{
		if ( lines[objectNumber] != null )
			Vector.DrawLine( lines[objectNumber] );
	}
}
