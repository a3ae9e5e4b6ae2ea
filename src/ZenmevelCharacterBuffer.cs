using System;
using UnityEngine;

public class ZenmevelCharacterBuffer {
    /// <summary>
    /// A 32-bit int is at most 11 characters, so 16 leaves room for the sign and digits. The space
    /// check happens before anything is written.
    /// </summary>
    private const int MAX_CHARACTER_LENGTH_OF_32_BIT_INT = 16; //this is the maximum string length of a base 10 32-bit signed int, like what .ToString() spits out; 12 is completely fine, but we pad a little
    private const int MAX_CHARACTER_LENGTH_OF_64_BIT_INT = 32; //this is the maximum string length of a base 10 64-bit signed long, like what .ToString() spits out; 24 is completely fine, but we pad a little

    private static readonly ZenmevelCharacterBuffer temporaryBuffer = new ZenmevelCharacterBuffer();
    private static bool temporaryBufferIsAvailable = true;

    private char[] buffer;
    private int indexOfNextCharacter;

    //temporary caches so we don't waste memory re-allocating these at a rate of several hundred a second
    private char[] temporaryIntReadingArray = new char[MAX_CHARACTER_LENGTH_OF_32_BIT_INT];
    private char[] temporaryInt64ReadingArray = new char[MAX_CHARACTER_LENGTH_OF_64_BIT_INT];
    
    public ZenmevelCharacterBuffer() {
        buffer = new char[512];
        indexOfNextCharacter = 0;
    }








    public ZenmevelCharacterBuffer Add( int Item ) {
        // Room is reserved for the longest possible number up front, so the digit loops below
        // never need to check bounds.
        if (indexOfNextCharacter + MAX_CHARACTER_LENGTH_OF_32_BIT_INT >= buffer.Length)
            ResizeForAdditionalLength( MAX_CHARACTER_LENGTH_OF_32_BIT_INT );
        if (Item == 0) {
            buffer[indexOfNextCharacter++] = '0';
        } else {
            if (Item < 0) {
                buffer[indexOfNextCharacter++] = '-';
                // For int.MinValue, negating leaves it negative, so the loop below is skipped and
                // only "-" gets written. The long overload has the same case with long.MinValue.
                Item = -Item;
            }
            // Digits are collected least significant first and then copied out in reverse. For
            // example, 407 is collected as '7','0','4' and written as "407".
            int tempAdd = 0;
            while (Item > 0) {
                char toAdd;
                switch (Item % 10) {
                    case 0: toAdd = '0'; break;
                    case 1: toAdd = '1'; break;
                    case 2: toAdd = '2'; break;
                    case 3: toAdd = '3'; break;
                    case 4: toAdd = '4'; break;
                    case 5: toAdd = '5'; break;
                    case 6: toAdd = '6'; break;
                    case 7: toAdd = '7'; break;
                    case 8: toAdd = '8'; break;
                    case 9: toAdd = '9'; break;
                    default: toAdd = '0'; break;
                }
                temporaryIntReadingArray[tempAdd++] = toAdd;
                Item /= 10;
            }
            tempAdd--;
            while (tempAdd >= 0) {
                buffer[indexOfNextCharacter++] = temporaryIntReadingArray[tempAdd];
                tempAdd--;
            }
        }
        return this;
    }









    public ZenmevelCharacterBuffer Add( long Item ) {
        if ( indexOfNextCharacter + MAX_CHARACTER_LENGTH_OF_64_BIT_INT >= buffer.Length )
            ResizeForAdditionalLength( MAX_CHARACTER_LENGTH_OF_64_BIT_INT );
        if ( Item == 0 ) {
            buffer[indexOfNextCharacter++] = '0';
        } else {
            if ( Item < 0 ) {
                buffer[indexOfNextCharacter++] = '-';
                Item = -Item;
            }
            int tempAdd = 0;
            while ( Item > 0 ) {
                char toAdd;
                long l = ( Item % 10);
                switch (l) {
                    case 0: toAdd = '0'; break;
                    case 1: toAdd = '1'; break;
                    case 2: toAdd = '2'; break;
                    case 3: toAdd = '3'; break;
                    case 4: toAdd = '4'; break;
                    case 5: toAdd = '5'; break;
                    case 6: toAdd = '6'; break;
                    case 7: toAdd = '7'; break;
                    case 8: toAdd = '8'; break;
                    case 9: toAdd = '9'; break;
                    default: toAdd = '0'; break;
                }
                temporaryInt64ReadingArray[tempAdd++] = toAdd;
                Item /= 10;
            }
            tempAdd--;
            while ( tempAdd >= 0 ) {
                buffer[indexOfNextCharacter++] = temporaryInt64ReadingArray[tempAdd];
                tempAdd--;
            }
        }
        return this;
    }












    public ZenmevelCharacterBuffer Add( float Item ) {
        return Add( Item, 4 );
    }
	private ZenmevelCharacterBuffer Add( float Item, int NumberOfPlacesAfterTheDecimal ) {
        switch ( NumberOfPlacesAfterTheDecimal ) {
            case 4: {
                if ( Item < 0 ) {
                    Add( '-' );
                    Item = -Item;
                }
                float temp = Mathf.Floor( Item );
                int leftOfDecimal = Mathf.RoundToInt( temp );
				// The fraction is scaled to a whole number and padded with leading zeros, so
				// 1.05 comes out as "1.0500". Negative values are written as a sign followed by
				// the magnitude, so -1.25 becomes "-1.2500".
				int rightOfDecimal = Mathf.RoundToInt( ( Item - temp ) * 10000 );
				
				// Rounding can turn the fractional part into 10000, as with 2.99999, so it is
				// carried into the whole part, giving "3.0000".
				if ( rightOfDecimal >= 10000 ) {
					leftOfDecimal++;
					rightOfDecimal -= 10000;
				}
				Add( leftOfDecimal ).Add( '.' );
				if ( rightOfDecimal < 1000 ) Add( '0' );
				if ( rightOfDecimal < 100 ) Add( '0' );
				if ( rightOfDecimal < 10 ) Add( '0' );
				Add( rightOfDecimal );
                return this;
            }
            default:
                // Only 4 places are handled; the public overload always passes 4.
                throw new System.Exception("ZenmevelCharacterBuffer.Add(float,NumberOfPlacesAfterTheDecimal) called with NumberOfPlacesAfterTheDecimal != 4 or 2; if you want numbers other than 4 or 2 supported, add the support ;)");
        }
    }












    public ZenmevelCharacterBuffer Add( string Item ) {
        int length = Item.Length;
        // The >= comparison keeps at least one spare slot after the written text.
        if ( indexOfNextCharacter + length >= buffer.Length )
            ResizeForAdditionalLength( length );
        for ( int i = 0; i < length; i++ ) {
            buffer[indexOfNextCharacter++] = Item[i];
        }
        return this;
    }











    public ZenmevelCharacterBuffer Add( char Item ) {
        if ( indexOfNextCharacter + 1 >= buffer.Length )
            ResizeForAdditionalLength( 1 );
        buffer[indexOfNextCharacter++] = Item;
        return this;
    }






    public ZenmevelCharacterBuffer Add( bool Item ) {
        return Add(Item ? '1' : '0');
    }









    public void Prepend( string Item ) {
        int length = Item.Length;
        if ( indexOfNextCharacter + length >= buffer.Length )
            ResizeForAdditionalLength( length );

        // The existing text is shifted right, starting from the end, so that no character is
        // overwritten before it has been moved.
        int i = indexOfNextCharacter - 1;

        while ( i >= 0 ) {
            buffer[i+length] = buffer[i];
            i--;
        }

        indexOfNextCharacter += length;

        i = 0;

        while ( i < length ) {
            buffer[i] = Item[i];
            i++;
        }
    }



    private void ResizeForAdditionalLength( int NeedsToAccomodateThisMuchMore ) {
        int oldlength = 1;
        // The buffer keeps doubling until it fits. For example, with 512 characters and needing
        // 600 more from index 500, 1024 is still too small and 2048 is used.
        while ( indexOfNextCharacter + NeedsToAccomodateThisMuchMore >= ( buffer.Length << oldlength ) )
            oldlength++;
        ResizeTo( buffer.Length << oldlength );
    }





    private void ResizeTo( int NewSize ) {
        // Once the managed heap goes over 500 MB, a full collection is forced before the new array
        // is allocated.
        if ( GC.GetTotalMemory( false ) > 500 * 1024 * 1024 )
            GC.Collect();
        char[] newBuffer = new char[NewSize];
        for ( int i = 0; i < buffer.Length; i++ )
            newBuffer[i] = buffer[i];
        buffer = newBuffer;
    }




    public override string ToString() {
        // This allocates a new string each time it is called.
        return new string(buffer, 0, indexOfNextCharacter);
    }



    /// <summary>
    /// Sets the internal index down to the beginning.
    /// NOTE : this does not actually erase the previous buffer contents, they will be re-used!
    /// </summary>
	public void Clear() {
        // Only the index is reset; the old characters stay in the array, which is why
        // GetInternalBuffer readers must stop at GetLength.
        indexOfNextCharacter = 0;
    }


	public bool GetIsEmpty() {
		return indexOfNextCharacter == 0;
	}


    /// <summary>
    /// Gets the length of the character string that is actually being output when ToString is called
    /// </summary>
	public int GetLength() {
		return indexOfNextCharacter;
	}

    /// <summary>
    /// Gets the actual internal char buffer.  Use at your own risk, since this buffer is constantly re-used.
    /// </summary>
	public char[] GetInternalBuffer() {
		return buffer;
	}




    /// <summary>
    /// Get a temporary allocation of a buffer, which you need to Clear() once you are done with it, and which you should NOT call ToString on, since that will leak memory.
    /// </summary>
    public static ZenmevelCharacterBuffer AcquireTemporaryBuffer() {
        if ( !temporaryBufferIsAvailable ) {
            // The buffer is released before throwing, so the next acquire succeeds even though
            // this one failed.
            ReleaseTemporaryBuffer(); //because it's funny :)
            throw new Exception( "ZenmevelCharacterBuffer.AcquireTemporaryBuffer() called twice since last call to ReleaseTemporaryBuffer (if any)! Calling code needs to use a different instance." );
        }
        temporaryBufferIsAvailable = false;
        return temporaryBuffer;
    }




    /// <summary>
    /// Release the temporary allocation of buffer; this will make it available to another caller.
    /// </summary>
    public static void ReleaseTemporaryBuffer() {
        if ( temporaryBufferIsAvailable )
            throw new Exception( "ZenmevelCharacterBuffer.ReleaseTemporaryBuffer() called twice since last call to AcquireTemporaryBuffer (or called before AcquireTemporaryBuffer was ever called)!" );
        temporaryBufferIsAvailable = true;
        // Releasing clears the shared buffer, so anything a caller still holds from it should be
        // treated as stale.
        temporaryBuffer.Clear();
    }
}
