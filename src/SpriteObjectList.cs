/*
 * Pools SpriteObjects of one fixed size so they can be handed out again instead of rebuilt. Each
 * list registers itself in a static registry when constructed, and ResetAll rewinds every
 * registered list at once.
 */
using System.Collections.Generic;

public class SpriteObjectList
{
	private static List<SpriteObjectList> RegisteredSpriteObjectLists = new List<SpriteObjectList>();

	private int FixedWidth;
	private int FixedHalfWidth;
	private int FixedHeight;
	private int FixedHalfHeight;

	private int CurrentSpriteObjectIndex = -1;
	private List<SpriteObject> snObjects = new List<SpriteObject>();
	public SpriteObjectList( int FixedWidth, int FixedHalfWidth, int FixedHeight, int FixedHalfHeight )
	{
		this.FixedWidth = FixedWidth;
		this.FixedHalfWidth = FixedHalfWidth;
		this.FixedHeight = FixedHeight;
		this.FixedHalfHeight = FixedHalfHeight;
		RegisteredSpriteObjectLists.Add( this );
	}

	public SpriteObject GetNextSpriteObject()
	{
		// Objects are handed out in order. Once the cursor passes the pool, a new object is
		// created and kept, so a pool grows to the largest number of requests made between resets
		// and never shrinks.
		CurrentSpriteObjectIndex++;
		if ( CurrentSpriteObjectIndex < snObjects.Count )
			return snObjects[ CurrentSpriteObjectIndex ];
		SpriteObject snObject = new SpriteObject( FixedWidth, FixedHalfWidth, FixedHeight, FixedHalfHeight );
		snObjects.Add( snObject );
		return snObject;
	}

	public static void ResetAll()
	{
		for ( int i = 0; i < RegisteredSpriteObjectLists.Count; i++ )
		{
			// Rewinding does not clear the pool, so the next request returns the first object
			// again with its meshes and settings from earlier use.
			RegisteredSpriteObjectLists[ i ].CurrentSpriteObjectIndex = -1;
		}
	}
}
