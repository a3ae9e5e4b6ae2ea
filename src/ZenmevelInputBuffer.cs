using System;
using System.Linq;
using UnityEngine;

/*
The ZenmevelInputBuffer allows delimited text to be read back through a primitive serialization system
*/
public class ZenmevelInputBuffer
{
	/// <summary>
	/// Read cursor into buffer; every read starts here and leaves it just past the delimiter that
	/// ended the value.
	/// </summary>
	private string buffer;
	private int nextDataIndex;


	private ZenmevelInputBuffer( string Input )
	{
		buffer = Input;
		nextDataIndex = 0;
	}
	public static ZenmevelInputBuffer Create( string Input )
	{
		return new ZenmevelInputBuffer( Input );
	}
	public void ClearAndSwitchTo( string Input )
	{
		this.buffer = Input;
		nextDataIndex = 0;
	}

	public int ReadInt32()
	{
		bool ignored;
		return TryReadInt32( out ignored, true );
	}
	/// <summary>
	/// Reads optional '-' then decimal digits, stopping at and consuming the first non-digit as the
	/// delimiter, so "12,-3," yields 12 then -3. Digits are accumulated in an int with no overflow
	/// check.
	/// </summary>
	public int TryReadInt32( out bool WasSuccessful, bool ThrowExceptionOnFailure )
	{
		if ( buffer.Length <= nextDataIndex )
		{
			if ( ThrowExceptionOnFailure )
				throw new FormatException( "TryReadInt32: Data.Length <= DataStringIndex" );
			WasSuccessful = false;
			return 0;
		}

		int result = 0;
		bool foundValidNumber = false;
		bool isNegative = false;

		// A lone "-" with no digits still advances past the sign before failing, so a retry would
		// start after it.
		if ( buffer[nextDataIndex] == '-' )
		{
			isNegative = true;
			nextDataIndex++;
		}

		while ( nextDataIndex < buffer.Length ) //we will exit out as required
		{
			char c = buffer[nextDataIndex];
			if ( c < '0' || c > '9' )
			{
				// Consuming the delimiter here is what lets consecutive reads skip separators
				// without a separate skip step.
				nextDataIndex++; //move it forward so that the next integer we read will be in the right spot
				break;
			}

			int num = c - '0';
			result *= 10;
			result += num;
			foundValidNumber = true;

			nextDataIndex++; //shift over one for the next test
		}

		// A non-digit at the start is consumed by the loop before this point, so the cursor has
		// still moved one character even on failure.
		if ( !foundValidNumber )
		{
			//garbage in! try with this number again next time
			//we can't move up nextDataIndex because it isn't just trailing garbage, it is a missing character now
			if ( ThrowExceptionOnFailure )
				throw new FormatException( "TryReadInt32: No Valid Integer Found" );
			WasSuccessful = false;
			return 0;
		}

		//we got a valid integer, so return it
		if ( isNegative )
			result = -result;

		WasSuccessful = true;
		
		return result;
	}
	
	public float ReadFloat()
	{
		bool ignored;
		return TryReadFloat( out ignored, true );
	}
	/// <summary>
	/// Parses the whole number as one integer and divides by ten per fractional digit at the end;
	/// "-3.25," accumulates 325, negates to -325, divides by 100 to give -3.25.
	/// </summary>
	public float TryReadFloat( out bool WasSuccessful, bool ThrowExceptionOnFailure )
	{
		if ( buffer.Length <= nextDataIndex )
		{
			if ( ThrowExceptionOnFailure )
				throw new FormatException( "TryReadFloat: Data.Length <= DataStringIndex" );
			WasSuccessful = false;
			return 0;
		}

		int result = 0;
		bool foundValidNumber = false;
		bool isNegative = false;

		if ( buffer[nextDataIndex] == '-' )
		{
			isNegative = true;
			nextDataIndex++;
		}

		char c;
		int num;

		//what we are going to do here is read in as a wholeeeee integer, and keep track of how many decimals there are; 
		//that way then we can do a division at the end
		int numDecimalCharacters = -1;
		int totalDecimalMultiple = 1;

		while ( nextDataIndex < buffer.Length ) //we will exit out as required
		{
			c = buffer[nextDataIndex];
			// The '.' is not a delimiter: it falls through to the shared increment instead of
			// breaking out.
			if ( c == '.' )
			{
				if ( numDecimalCharacters != -1 )
				{
					if ( ThrowExceptionOnFailure )
						throw new FormatException( "TryReadFloat: Multiple Decimals from \n" + buffer );
					WasSuccessful = false;
					return 0;
				}
				if ( !foundValidNumber )
				{
					if ( ThrowExceptionOnFailure )
						throw new FormatException( "TryReadFloat: Number Started With A Decimal \n" + buffer );
					WasSuccessful = false;
					return 0;
				}
				numDecimalCharacters = 0;
			}
			else
			{
				if ( c < '0' || c > '9' )
				{
					nextDataIndex++; //move it forward so that the next integer we read will be in the right spot
					break;
				}

				num = c - '0';
				result *= 10;
				result += num;
				foundValidNumber = true;

				// Only digits after the '.' scale the divisor, so "12.5" uses 10 and "12" uses 1.
				if ( numDecimalCharacters >= 0 )
					totalDecimalMultiple *= 10;
				if ( numDecimalCharacters != -1 )
					numDecimalCharacters++;
			}
			
			nextDataIndex++; //shift over one for the next test
		}

		if ( numDecimalCharacters == 0 )
		{
			if ( ThrowExceptionOnFailure )
				throw new FormatException( "TryReadFloat: Number Ended With A Decimal \n" + buffer );
			WasSuccessful = false;
			return 0;
		}

		if ( !foundValidNumber )
		{
			//garbage in! try with this number again next time
			//we can't move up nextDataIndex because it isn't just trailing garbage, it is a missing character now
			if ( ThrowExceptionOnFailure )
				throw new FormatException( "TryReadInt32: No Valid Integer Found \n" + buffer );
			WasSuccessful = false;
			return 0;
		}

		//we got a valid integer, so return it
		if ( isNegative )
			result = -result;

		float resultFinal = result;
		// A divisor of 1 means no fraction, so the integer value is returned unchanged.
		if ( totalDecimalMultiple > 1 )
		{
			resultFinal /= totalDecimalMultiple;
		}

		WasSuccessful = true;

		return resultFinal;
	}

	/// <summary>
	/// Accepts exactly 0 or 1 as written by the matching writer; any other integer throws even
	/// though it parsed.
	/// </summary>
	public bool ReadBool()
	{
		int val = ReadInt32();
		switch ( val )
		{
			case 0: return false;
			case 1: return true;
		}
		throw new FormatException( "ReadBool: Can Only Accept 0 or 1, found:" + val + " in:\n" + buffer );
	}


	public string Deprecated_GetInternalBuffer()
	{
		return buffer;
	}
	public string GetRemainingContentsAsSeparateString()
	{
		return buffer.Substring( nextDataIndex );
	}

	/// <summary>
	/// Single shared instance: each Acquire must be paired with one Release before the next
	/// Acquire, or it throws.
	/// </summary>
	public static ZenmevelInputBuffer AcquireTemporaryBuffer()
	{
		if ( !temporaryBufferIsAvailable )
			throw new Exception( "ZenmevelInputBuffer.AcquireTemporaryBuffer() called twice since last call to ReleaseTemporaryBuffer (if any)! Calling code needs to use a different instance." );
		temporaryBufferIsAvailable = false;
		return temporaryBuffer;
	}
	public static void ReleaseTemporaryBuffer()
	{
		if ( temporaryBufferIsAvailable )
			throw new Exception( "ZenmevelInputBuffer.ReleaseTemporaryBuffer() called twice since last call to AcquireTemporaryBuffer (or called before AcquireTemporaryBuffer was ever called)!" );
		temporaryBufferIsAvailable = true;
		// Dropping the string on release keeps the pooled instance from holding the last input
		// alive.
		temporaryBuffer.ClearAndSwitchTo( null );
	}

	private static readonly ZenmevelInputBuffer temporaryBuffer = Create( null );
	private static bool temporaryBufferIsAvailable = true;
	
}
