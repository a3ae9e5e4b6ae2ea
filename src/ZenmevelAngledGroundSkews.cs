/// <summary>
/// Holds four integer corner skews and applies them only when placing a quad's four vertices; the
/// bounding and offset hooks leave their arguments unchanged. Equality and hashing both use all
/// four skews, so equal instances hash alike.
/// </summary>
public class ZenmevelAngledGroundSkews : IZenmevelSkews
{
	public int NWYSkew = 0;
	public int SWYSkew = 0;
	public int NEYSkew = 0;
	public int SEYSkew = 0;

	public ZenmevelAngledGroundSkews( int NWYSkew, int SWYSkew, int NEYSkew, int SEYSkew )
	{
		this.NWYSkew = NWYSkew;
		this.SWYSkew = SWYSkew;
		this.NEYSkew = NEYSkew;
		this.SEYSkew = SEYSkew;
	}

	public override bool Equals(object obj)
	{
		// Only another ZenmevelAngledGroundSkews with all four equal skews counts as equal.
		if ( obj == null || !(obj is ZenmevelAngledGroundSkews) )
			return false;
		
		ZenmevelAngledGroundSkews asObj = (ZenmevelAngledGroundSkews)obj;
		return this.NWYSkew == asObj.NWYSkew &&
			this.SWYSkew == asObj.SWYSkew &&
			this.NEYSkew == asObj.NEYSkew &&
			this.SEYSkew == asObj.SEYSkew;
	}
	
	public override int GetHashCode()
	{
		unchecked
		{
			// Unchecked arithmetic lets the multiply-and-add chain wrap silently instead of
			// throwing on large skews.
			int hash = 17;
			hash = hash * 31 + this.NWYSkew;
			hash = hash * 31 + this.SWYSkew;
			hash = hash * 31 + this.NEYSkew;
			hash = hash * 31 + this.SEYSkew;
			return hash;
		}
	}

	public void CalculateSkews()
	{
	}

	public void SkewBoundingValues(ref float x, ref float y, ref float right, ref float bottom)
	{
		//nothing to do here!
	}

	public void SkewOffsetValues(ref int OffsetWest, ref int OffsetNorth, ref int OffsetEast, ref int OffsetSouth)
	{
		//nothing to do here!
	}

	public void SkewVertices(ref UnityEngine.Vector3[] vertices, float width, float height)
	{
		// Needs at least four vertices and overwrites all three coordinates of each. Index 0 is
		// top-left, 1 bottom-left, 2 bottom-right and 3 top-right, and each skew shifts its corner
		// diagonally. For example, width 10, height 5 and NWYSkew 2 put vertex 0 at (2, 3).
		vertices[0].x = 0 + this.NWYSkew;
		vertices[0].y = height - this.NWYSkew;
		vertices[0].z = 0;
		
		vertices[1].x = 0 - this.SWYSkew;
		vertices[1].y = 0 - this.SWYSkew;
		vertices[1].z = 0;
		
		vertices[2].x = 0 + width + this.SEYSkew;
		vertices[2].y = 0 - this.SEYSkew;
		vertices[2].z = 0;
		
		vertices[3].x = 0 + width - this.NEYSkew;
		vertices[3].y = height - this.NEYSkew;
		vertices[3].z = 0;
	}
}
