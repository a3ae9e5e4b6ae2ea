/*
 * Builds delimited serialization text in a growable char array, appending ints, longs, floats,
 * bools, chars and length-prefixed strings by its own digit loops. Each Add returns the buffer so
 * calls can chain, and AddDelimiterAnd puts a comma before the value. Before writing, each method
 * reserves room through ResizeForAdditionalLength, which grows the array by powers of two and
 * copies the old contents. One shared static instance is lent out by AcquireTemporaryBuffer and
 * must be handed back through ReleaseTemporaryBuffer or Dispose before it can be acquired again.
 */
using System;


public class ZenmevelSerializationBuffer : IDisposable
	{
		/**
		 * 2,147,483,648 is 10 chars long, let's do 16 to be safe.
		 */
		const int MAX_CHARACTER_LENGTH_OF_32_BIT_INT = 16;
		/// <summary>
		/// This is the room reserved for one long; the longest long, including its sign, is 20
		/// characters.
		/// </summary>
		const int MAX_CHARACTER_LENGTH_OF_64_BIT_INT = 32;
		
		/// <summary>
		/// This is a shared scratch instance; temporaryBufferIsAvailable records whether a caller
		/// currently holds it.
		/// </summary>
		static readonly ZenmevelSerializationBuffer temporaryBuffer = new ZenmevelSerializationBuffer();
		static bool temporaryBufferIsAvailable = true;
		
		char[] buffer;
		int indexOfNextCharacter;

		/// <summary>
		/// Digits are written into these arrays in reverse order and then copied out back to front;
		/// each instance has its own pair.
		/// </summary>
		char[] temporaryInt32ReadingArray = new char[MAX_CHARACTER_LENGTH_OF_32_BIT_INT];
		char[] temporaryInt64ReadingArray = new char[MAX_CHARACTER_LENGTH_OF_64_BIT_INT];

		public ZenmevelSerializationBuffer()
		{
			this.buffer = new char[512];
			this.indexOfNextCharacter = 0;
		}
		
		//delimiters
        #region AddDelimiter
        public ZenmevelSerializationBuffer AddDelimiter()
        {
            return this.Add(',');
        }
        public ZenmevelSerializationBuffer AddNewLineDelimiter()
        {
            return this.Add('\n');
        }

        public ZenmevelSerializationBuffer AddDelimiterAnd(int Item)
        {
            return this.Add(',').Add(Item);
        }
        public ZenmevelSerializationBuffer AddDelimiterAnd(long Item)
        {
            return this.Add(',').Add(Item);
        }
        public ZenmevelSerializationBuffer AddDelimiterAnd(bool Item)
        {
            return this.Add(',').Add(Item);
        }
        public ZenmevelSerializationBuffer AddDelimiterAnd(float Item)
        {
            return this.Add(',').Add(Item);
        }
        public ZenmevelSerializationBuffer AddDelimiterAnd(char Item)
        {
            return this.Add(',').Add(Item);
        }
        public ZenmevelSerializationBuffer AddDelimiterAnd(string Item)
        {
            return this.Add(',').Add(Item);
        }
        #endregion

        //all of the objects and ranges
        #region Add
        public ZenmevelSerializationBuffer Add(int Item)
        {
            // Room is reserved before any digit is written, so the loop below never checks bounds
            // itself.
            if (this.indexOfNextCharacter + MAX_CHARACTER_LENGTH_OF_32_BIT_INT >= this.buffer.Length)
                this.ResizeForAdditionalLength(MAX_CHARACTER_LENGTH_OF_32_BIT_INT);


            // Example: -42 writes '-', then puts digits 2 and 4 into the scratch array; these are
            // copied back to front to give "-42".
            if (Item == 0)
                this.buffer[this.indexOfNextCharacter++] = '0';
            else
            {
                if (Item < 0)
                {
                    this.buffer[this.indexOfNextCharacter++] = '-';
                    Item = -Item;
                }
                int writePointer = 0;
                while (Item > 0)
                {
                    char intChar;
                    switch (Item % 10)
                    {
                        case 0: intChar = '0'; break;
                        case 1: intChar = '1'; break;
                        case 2: intChar = '2'; break;
                        case 3: intChar = '3'; break;
                        case 4: intChar = '4'; break;
                        case 5: intChar = '5'; break;
                        case 6: intChar = '6'; break;
                        case 7: intChar = '7'; break;
                        case 8: intChar = '8'; break;
                        case 9: intChar = '9'; break;
                        default: intChar = '0'; break;
                    }
                    this.temporaryInt32ReadingArray[writePointer++] = intChar;
                    Item = Item / 10;
                }

                for (int i = writePointer - 1; i >= 0; i--)
                    this.buffer[this.indexOfNextCharacter++] = this.temporaryInt32ReadingArray[i];
            }
            return this;
        }

        public ZenmevelSerializationBuffer Add(long Item)
        {
            if (this.indexOfNextCharacter + MAX_CHARACTER_LENGTH_OF_64_BIT_INT >= this.buffer.Length)
                this.ResizeForAdditionalLength(MAX_CHARACTER_LENGTH_OF_64_BIT_INT);

            if (Item == 0L)
                this.buffer[this.indexOfNextCharacter++] = '0';
            else
            {
                if (Item < 0L)
                {
                    this.buffer[this.indexOfNextCharacter++] = '-';
                    Item = -Item;
                }
                int writePointer = 0;
                
				while (Item > 0)
                {
					char intChar;
					long pointerToCheckSwitch = Item % 10L;
					switch ( pointerToCheckSwitch )
					{
						case 0: intChar = '0'; break;
						case 1: intChar = '1'; break;
						case 2: intChar = '2'; break;
						case 3: intChar = '3'; break;
						case 4: intChar = '4'; break;
						case 5: intChar = '5'; break;
						case 6: intChar = '6'; break;
						case 7: intChar = '7'; break;
						case 8: intChar = '8'; break;
						case 9: intChar = '9'; break;
						default: intChar = '0'; break;
					}
                    this.temporaryInt64ReadingArray[writePointer++] = intChar;
                    Item = Item / 10L;
                }

                for (int i = writePointer - 1; i >= 0; i--)
                    this.buffer[this.indexOfNextCharacter++] = this.temporaryInt64ReadingArray[i];
            }
            return this;
        }

        public ZenmevelSerializationBuffer Add( float Item )
        {
            return this.Add( Item, 4 );
        }
        public ZenmevelSerializationBuffer Add( float Item, int NumberOfPlacesAfterTheDecimal )
        {
            // Only four decimal places are supported; any other count throws before anything is
            // written.
            switch ( NumberOfPlacesAfterTheDecimal )
            {
                case 4:
                    //fine.
                    break;
                default:
                    throw new Exception("ZenmevelCharacterBuffer.Add(float,NumberOfPlacesAfterTheDecimal) called with NumberOfPlacesAfterTheDecimal != 4; if you want numbers other than 4 supported, add the support ;)" );
            }
            // The value is split into its floor and the remaining fraction times 10000, rounded.
            // For 3.25 that gives 3 and 2500, written as "3.2500".
            float floored = UnityEngine.Mathf.Floor( Item );

            int wholeNumber = UnityEngine.Mathf.RoundToInt( floored );
            int partOfNumber = UnityEngine.Mathf.RoundToInt( ( Item - floored ) * (float)10000 );

            this.Add( wholeNumber ).Add( '.' ).Add( partOfNumber );

            return this;
        }

        public ZenmevelSerializationBuffer Add(char Item)
        {
            if (this.indexOfNextCharacter + 1 >= this.buffer.Length)
                this.ResizeForAdditionalLength(1);

            this.buffer[this.indexOfNextCharacter++] = Item;
            return this;
        }

        public ZenmevelSerializationBuffer Add( bool Item )
        {
            return this.Add( Item ? '1' : '0' );
        }

        /**
		 * A null or empty Item is written as a single '0'.
		 */
        public ZenmevelSerializationBuffer Add(string Item)
        {
			if (Item == null || Item.Length <= 0)
				return this.Add( '0' );

            int lengthOfItem = Item.Length;
            // "abc" is written as "3,abc": the length, a comma, then the characters unchanged.
            this.Add(lengthOfItem).AddDelimiter();

            return this.AddRaw( Item );
        }

        /**
         * Fails if the arguments are null.
		 * Dumps a simple string into this buffer, exactly as it is with no changes.
         */
        public ZenmevelSerializationBuffer AddRaw(string RawString)
        {
            int lengthOfRawString = RawString.Length;
            if (this.indexOfNextCharacter + lengthOfRawString >= this.buffer.Length)
                this.ResizeForAdditionalLength(lengthOfRawString);

            for (int i = 0; i < lengthOfRawString; i++)
                this.buffer[this.indexOfNextCharacter++] = RawString[i];

            return this;
        }
        #endregion

        //buffer manipulation prep
        private void ResizeForAdditionalLength(int NeedsToAccomodateThisMuchMore)
        {
			// Starts at one doubling and adds more until the new length exceeds what is needed.
			// Example: with length 512, 500 used and 16 more needed, 516 is below 1024, so the
			// array becomes 1024. Needing 600 more gives 1100, which takes 2048.
			int doublingsNeeded = 1;
			while ( this.indexOfNextCharacter + NeedsToAccomodateThisMuchMore >= ( this.buffer.Length << doublingsNeeded ) ) 
				doublingsNeeded++;

			this.ResizeTo( this.buffer.Length << doublingsNeeded );
		}
        private void ResizeTo(int NewSize)
        {
            // Forces a full collection before allocating when the runtime reports more than 500 MB
            // in use.
            if (System.GC.GetTotalMemory(false) > 500L * 1048576L) // 500 MB
                System.GC.Collect();

            char[] newBuffer = new char[NewSize];
            // Copies the whole old array, including any characters past indexOfNextCharacter.
            for (int i = 0; i < this.buffer.Length; i++)
                newBuffer[i] = this.buffer[i];

            this.buffer = newBuffer;
        }

        //getting results
        public override string ToString()
        {
            // Only the written part becomes the string; the array keeps its size for reuse.
            return new string(this.buffer, 0, this.indexOfNextCharacter);
        }

		public void Clear()
        {
			// Only the write position resets; old characters stay in the array and still show
			// through the DebugOnly methods.
			this.indexOfNextCharacter = 0;
        }

		public bool GetIsEmpty() 
		{
			return this.indexOfNextCharacter == 0;
		}
		
		public int GetLength() 
		{
			return this.indexOfNextCharacter;
		}
		
		public string DebugOnly_GetStringAfterLength( int Length )
		{
			int lengthOfBuffer = this.buffer.Length;
			// Reads from Length to the end of the whole array, not to the write position, so stale
			// characters from earlier contents appear too.
			int remainingLength = lengthOfBuffer - Length;
			if ( remainingLength <= 0 )
				return "";
			return new string(this.buffer, Length, remainingLength );
		}

		public string DebugOnly_GetInternalBuffer()
		{
			// Returns every slot of the array, including unused and stale ones.
			return new string( this.buffer );
		}
		
        public static ZenmevelSerializationBuffer AcquireTemporaryBuffer()
		{
			// A second acquire first releases the buffer, which clears it and marks it free, and
			// then throws, so the current holder's contents are lost.
			if (!temporaryBufferIsAvailable)
			{
				ReleaseTemporaryBuffer();
				throw new Exception("ZenmevelSerializationBuffer.AcquireTemporaryBuffer() called twice since last call to ReleaseTemporaryBuffer (if any)! Calling code needs to use a different instance.");
			}
			temporaryBufferIsAvailable = false;
			return temporaryBuffer;
		}

		public static void ReleaseTemporaryBuffer()
		{
			// Releasing when the buffer is not held throws. A successful release clears the
			// contents, so the next holder starts empty.
			if ( temporaryBufferIsAvailable )
				throw new Exception( "ZenmevelSerializationBuffer.ReleaseTemporaryBuffer() called twice since last call to AcquireTemporaryBuffer (or called before AcquireTemporaryBuffer was ever called)!" );

			temporaryBufferIsAvailable = true;
			// Discard the buffer.
			temporaryBuffer.Clear();
		}

		public void Dispose()
		{
			// Releases only the shared instance, and only while it is held, so a using block
			// around AcquireTemporaryBuffer hands the buffer back. For any other instance this
			// does nothing.
			if ( this == temporaryBuffer && !temporaryBufferIsAvailable )
				ReleaseTemporaryBuffer();
		}
	}
