/*
 * Parses a string of delimited decimal integers, floats, 0/1 bools and length-prefixed strings
 * with one cursor. Every read moves the cursor past its value and the delimiter after it, so
 * values must be read in the order they were written. A single static instance is shared through
 * AcquireTemporaryBuffer and ReleaseTemporaryBuffer under a flag. Dispose releases it, so it can
 * sit in a using block.
 */
using System;


/// <summary>
/// Reads back what ZenmevelSerializationBuffer writes. Every read consumes the one delimiter
/// character that follows its value.
/// </summary>
public class ZenmevelDeserializationBuffer : IDisposable
	{
		/// <summary>
		/// The shared instance starts with no input. After acquiring it, callers give it text with
		/// ClearAndSwitchTo, and until then every read throws because the buffer is null.
		/// </summary>
		static readonly ZenmevelDeserializationBuffer temporaryBuffer = new ZenmevelDeserializationBuffer( null );
		static bool temporaryBufferIsAvailable = true;

		string buffer;
		int nextDataIndex;

		private ZenmevelDeserializationBuffer( string Input )
		{
			this.buffer = Input;
			this.nextDataIndex = 0;
		}

		public static ZenmevelDeserializationBuffer Create( string Input )
		{
			return new ZenmevelDeserializationBuffer( Input );
		}

		public void ClearAndSwitchTo( string Input )
		{
			this.buffer = Input;
			this.nextDataIndex = 0;
		}

		public int ReadInt32()
		{
			bool ignored;
			return this.TryReadInt32( out ignored, true );
		}

		public int TryReadInt32( out bool WasSuccessful, bool ThrowExceptionOnFailure )
		{
			long result = this.TryReadInt64( out WasSuccessful, ThrowExceptionOnFailure );
			return (int)result;
		}

		public long ReadInt64()
		{
			bool ignored;
			return this.TryReadInt64( out ignored, true );
		}

		private long TryReadInt64( out bool WasSuccessful, bool ThrowExceptionOnFailure )
		{
			WasSuccessful = false;
			if ( this.buffer == null || this.buffer.Length <= this.nextDataIndex )
			{
				if ( ThrowExceptionOnFailure )
					throw new FormatException( "ZenmevelDeserializationBuffer: read past the end of the buffer" );
				return 0;
			}
			bool isNegative = false;
			// The digit loop also consumes the first non-digit, which is the delimiter. On "12,34"
			// it reads 1 and 2, eats the comma and leaves the cursor on 3. At the end of the text
			// no delimiter is needed.
			if ( this.buffer[this.nextDataIndex] == '-' )
			{
				isNegative = true;
				this.nextDataIndex++;
			}
			long result = 0;
			bool foundDigit = false;
			while ( this.nextDataIndex < this.buffer.Length )
			{
				char c = this.buffer[this.nextDataIndex++];
				if ( c < '0' || c > '9' )
					break;
				result = result * 10 + ( c - '0' );
				foundDigit = true;
			}
			if ( !foundDigit )
			{
				if ( ThrowExceptionOnFailure )
					throw new FormatException( "ZenmevelDeserializationBuffer: no valid integer found at index " + this.nextDataIndex );
				return 0;
			}
			WasSuccessful = true;
			return isNegative ? -result : result;
		}

		/// <summary>
		/// The writer stores floor(value) and the fraction times 10000 without zero padding, so the
		/// two integers are read separately: "1.500" is 1.05 and "-2.7500" is -1.25.
		/// </summary>
		public float ReadFloat()
		{
			int wholeNumber = this.ReadInt32();
			// The character ReadInt32 just consumed is the delimiter, so a '.' there means a
			// fraction follows. The second read then consumes the delimiter after the fraction.
			if ( this.nextDataIndex <= 0 || this.buffer[this.nextDataIndex - 1] != '.' )
				return wholeNumber;
			int partOfNumber = this.ReadInt32();
			return wholeNumber + ( partOfNumber / 10000f );
		}

		public bool ReadBool()
		{
			int val = this.ReadInt32();
			switch ( val )
			{
				case 0: return false;
				case 1: return true;
			}
			throw new FormatException( "ZenmevelDeserializationBuffer.ReadBool: can only accept 0 or 1, found " + val );
		}

		public string ReadString()
		{
			// ReadInt32 consumes the length's own delimiter. Then exactly that many characters are
			// taken raw, so they may contain delimiters: "5,a,b,c," yields "a,b,c". One delimiter
			// is skipped if text remains. A length of 0 or less consumes nothing more.
			int length = this.ReadInt32();
			if ( length <= 0 )
				return string.Empty;
			if ( this.nextDataIndex + length > this.buffer.Length )
				throw new FormatException( "ZenmevelDeserializationBuffer.ReadString: length " + length + " runs past the end of the buffer" );
			string result = this.buffer.Substring( this.nextDataIndex, length );
			this.nextDataIndex += length;
			if ( this.nextDataIndex < this.buffer.Length )
				this.nextDataIndex++;
			return result;
		}

		public string DebugOnly_GetRemainingContentsAsSeparateString()
		{
			if ( this.buffer == null || this.nextDataIndex >= this.buffer.Length )
				return string.Empty;
			return this.buffer.Substring( this.nextDataIndex );
		}

		public static ZenmevelDeserializationBuffer AcquireTemporaryBuffer()
		{
			// A second acquire sets the flag back and drops the buffer's input before throwing, so
			// the next AcquireTemporaryBuffer call succeeds.
			if ( !temporaryBufferIsAvailable )
			{
				ReleaseTemporaryBuffer();
				throw new Exception( "ZenmevelDeserializationBuffer.AcquireTemporaryBuffer() called twice since last call to ReleaseTemporaryBuffer (if any)! Calling code needs to use a different instance." );
			}
			temporaryBufferIsAvailable = false;
			return temporaryBuffer;
		}

		public static void ReleaseTemporaryBuffer()
		{
			if ( temporaryBufferIsAvailable )
				throw new Exception( "ZenmevelDeserializationBuffer.ReleaseTemporaryBuffer() called twice since last call to AcquireTemporaryBuffer (or called before AcquireTemporaryBuffer was ever called)!" );
			temporaryBufferIsAvailable = true;
			temporaryBuffer.ClearAndSwitchTo( null );
		}

		public void Dispose()
		{
			// Only the shared instance, and only while it is held, does anything here. A second
			// Dispose finds the flag already set and returns instead of throwing.
			if ( this == temporaryBuffer && !temporaryBufferIsAvailable )
				ReleaseTemporaryBuffer();
		}
	}
