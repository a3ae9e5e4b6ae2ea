/*
 * Stores one glyph's atlas rectangle, offsets, advance and kerning amounts keyed by the previous
 * character id.
 */
using System.Collections.Generic;
using UnityEngine;


public class SpriteChar
{
    public int id;
    public Rect UVs; //position and size of character
    public float xOffset;
    public float yOffset;
    public float xAdvance;
    public Dictionary<int, float> kernings;
    public Dictionary<int, float> origKernings;



    /// <summary>
    /// Returns 0 when there is no table or no entry for prevChar.
    /// </summary>
    public float GetKerning( int prevChar )
    {
        if ( this.kernings == null ) return 0;

        float toReturn = 0f;
        this.kernings.TryGetValue( prevChar, out toReturn );
        return toReturn;
    }
}
