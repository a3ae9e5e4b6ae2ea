using System;

/// <summary>
/// Per-frame text builder. It reuses the last string it returned when the content has not changed,
/// which avoids an allocation.
/// </summary>
public class ZenmevelCharacterDoubleBuffer
	{
		/**
		 * This should probably be calculated based on the GetMaxIntegerCharacterLength or whatever,
		 * but this is a big templating nightmare, so I'm just putting constants in. Note that
		 * in C#, 2,147,483,648 is 10 characters long, so in a worstcase scenario of needing
		 * a "-" at the beginning, we need use a maximum of 11 characters. Let's just put 16.	
		 */
		 private const int MAX_CHARACTER_LENGTH_OF_32_BIT_INT = 16;
		
		 private const int MAX_CHARACTER_LENGTH_OF_TIME_IN_SECONDS = 16;
		
		private char[] buffer;
		private int indexOfNextCharacter;
		private char[] temporaryIntReadingArray = new char[MAX_CHARACTER_LENGTH_OF_32_BIT_INT];

		private string lastToStringResult = "";

		public ZenmevelCharacterDoubleBuffer()
        {
            this.buffer = new char[32];
            this.indexOfNextCharacter = 0;
        }

        //all of the types
        public ZenmevelCharacterDoubleBuffer Add(int Item)
		{
			return this.Add( Item, ZenmevelCharacterBufferIntSpecialFormat.None );
		}

		public ZenmevelCharacterDoubleBuffer Add(string Item)
		{
			int lengthOfItem = Item.Length;
			if ( this.indexOfNextCharacter + lengthOfItem >= this.buffer.Length )
				this.ResizeForAdditionalLength( lengthOfItem );

			for (int i = 0; i < lengthOfItem; i++)
				this.buffer[this.indexOfNextCharacter++] = Item[i];

			return this;
		}
		/**
		* Adds at most MaximumNumberOfCharacters characters of Item.
		* Used for debug messages.
		*/
		public ZenmevelCharacterDoubleBuffer Add(string Item, int MaximumNumberOfCharacters)
		{
			int lengthOfItem = Item.Length;
			if (lengthOfItem > MaximumNumberOfCharacters)
				lengthOfItem = MaximumNumberOfCharacters;

			if (this.indexOfNextCharacter + lengthOfItem >= this.buffer.Length)
				this.ResizeForAdditionalLength(lengthOfItem);

			for (int i = 0; i < lengthOfItem; i++)
				this.buffer[this.indexOfNextCharacter++] = Item[i];

			return this;
		}

		public ZenmevelCharacterDoubleBuffer Add( int Item, ZenmevelCharacterBufferIntSpecialFormat Format )
		{
			switch ( Format )
			{
				case ZenmevelCharacterBufferIntSpecialFormat.None:
				case ZenmevelCharacterBufferIntSpecialFormat.ThousandsCommas:
					bool commas = Format == ZenmevelCharacterBufferIntSpecialFormat.ThousandsCommas;
                    // Up to three separators fit in 32-bit magnitudes: 2,147,483,647.
                    int lengthWithCommas = MAX_CHARACTER_LENGTH_OF_32_BIT_INT + (commas ? 3 : 0); //room for up to three thousands separators
					if (indexOfNextCharacter + lengthWithCommas >= buffer.Length )
						ResizeForAdditionalLength( lengthWithCommas );


					if ( Item == 0)
						buffer[indexOfNextCharacter++] = '0';
					else
					{
						if ( Item < 0 )
						{
							buffer[indexOfNextCharacter++] = '-';
							Item = -Item;
						}
						int writePointer = 0;
						int commaCounter = 0;
						while (Item > 0)
						{
							char intChar;
							switch ( Item % 10 )
							{
								case 0:		intChar = '0';	break;
								case 1:		intChar = '1';	break;
								case 2:		intChar = '2';	break;
								case 3:		intChar = '3';	break;
								case 4:		intChar = '4';	break;
								case 5:		intChar = '5';	break;
								case 6:		intChar = '6';	break;
								case 7:		intChar = '7';	break;
								case 8:		intChar = '8';	break;
								case 9:		intChar = '9';	break;
								default:	intChar = '0'; break;
							}
							// A separator goes in before every fourth, seventh and tenth digit
							// counted from the right. Example: 1234567 becomes "1,234,567".
							switch ( commas ? commaCounter : 0 )
							{
								case 3:
								case 6:
								case 9:
									this.temporaryIntReadingArray[writePointer++] = ',';
									break;
								default:
									break;
							}
							this.temporaryIntReadingArray[writePointer++] = intChar;
							commaCounter++;
							Item = Item / 10;
						}

                        for (int i = writePointer - 1; i >= 0; i--)
                            this.buffer[this.indexOfNextCharacter++] = this.temporaryIntReadingArray[i];
					}
					break;
				// Negative inputs are not handled here. Example: 3725 gives "1:02:05" and 125
				// gives "02:05".
				case ZenmevelCharacterBufferIntSpecialFormat.Timespan_HH_MM_SS:
					const int MAX_CHARACTER_LENGTH_IN_SECONDS = 16; //we may as well do the safe thing...though realistically this is more like 6, except it's your stupid fault for passing in an int as seconds and not a float with a minutes/hours parameter
					if ( this.indexOfNextCharacter + MAX_CHARACTER_LENGTH_IN_SECONDS >= this.buffer.Length )
						this.ResizeForAdditionalLength( MAX_CHARACTER_LENGTH_IN_SECONDS );

					int seconds = ( Item % 60 );
					Item = Item / 60;

					//we print MM:SS unless hours is 1 or more, then we print HH:MM:SS

					int minutes = ( Item % 60 );
					Item = Item / 60;

					int hours = Item;

					if ( hours > 0 )
					{
						// Hours are not padded, and each Add reserves its own space.
						this.Add(hours);
						this.buffer[ this.indexOfNextCharacter++ ] = ':';
					}
					
					if ( minutes < 10 )
						this.buffer[ this.indexOfNextCharacter++ ] = '0';
					this.Add(minutes, ZenmevelCharacterBufferIntSpecialFormat.None);
					
					this.buffer[ this.indexOfNextCharacter++ ] = ':';

					if ( seconds < 10 )
						this.buffer[ this.indexOfNextCharacter++ ] = '0';
					this.Add(seconds, ZenmevelCharacterBufferIntSpecialFormat.None);
					
					break;
				default:
					break;
			}
			return this;
		}

        public ZenmevelCharacterDoubleBuffer Add(char Item)
        {
            if (this.indexOfNextCharacter + 1 >= this.buffer.Length)
                this.ResizeForAdditionalLength(1);

            this.buffer[this.indexOfNextCharacter++] = Item;
            return this;
        }

        public ZenmevelCharacterDoubleBuffer Add(ZenmevelCharacterDoubleBuffer OtherBuffer)
        {
            int lengthOfOtherBuffer = OtherBuffer.GetLength();
            if (this.indexOfNextCharacter + lengthOfOtherBuffer >= this.buffer.Length)
                this.ResizeForAdditionalLength(lengthOfOtherBuffer);

            for (int i = 0; i < lengthOfOtherBuffer; i++)
                this.buffer[this.indexOfNextCharacter++] = OtherBuffer.buffer[i];

            return this;
        }

        /**
		 * Unlike the other Add variations, this one inserts the text in at the beginning of
		 * the string, pushing the rest of the string down by (Item.Length). Note that it does no
		 * quote handling.
		 */
        public void Prepend(string Item)
        {
			int lengthOfItem = Item.Length;
			if ( this.indexOfNextCharacter + lengthOfItem >= this.buffer.Length )
				this.ResizeForAdditionalLength( lengthOfItem );
			
			//start at the end, as far back as we need, and shove allsorts down
			for (int i = this.indexOfNextCharacter - 1; i >= 0; i--)
			{
				this.buffer[i + lengthOfItem] = this.buffer[i];
			}
			this.indexOfNextCharacter += lengthOfItem;
			//now insert the new thing at the front
			for (int i = 0; i < lengthOfItem; i++)
			{
				this.buffer[i] = Item[i];
			}
		}

		//underlying methods
		private void ResizeForAdditionalLength(int NeedsToAccomodateThisMuchMore)
		{
			int doublingsNeeded = 1;
			while ( this.indexOfNextCharacter + NeedsToAccomodateThisMuchMore >= ( this.buffer.Length << doublingsNeeded ) ) 
				doublingsNeeded++;

			this.ResizeTo( this.buffer.Length << doublingsNeeded );
		}
		private void ResizeTo(int NewSize)
		{
			if (System.GC.GetTotalMemory(false) > 500L * 1048576L) // 500 MB
				System.GC.Collect();

			char[] newBuffer = new char[NewSize];
			for (int i = 0; i < this.buffer.Length; i++)
				newBuffer[i] = this.buffer[i];

			this.buffer = newBuffer;
		}

		public string GetStringAndResetForNextUpdate()
		{
			int lengthOfNewBuffer = this.indexOfNextCharacter;
			// If the content matches the previous result character for character, the same string
			// instance is returned with no allocation.
			if (lengthOfNewBuffer == this.lastToStringResult.Length)
			{
				for (int i = 0; i < lengthOfNewBuffer; i++)
				{
					if (this.buffer[i] != this.lastToStringResult[i])
					{
						this.lastToStringResult = new string(this.buffer, 0, this.indexOfNextCharacter);
						this.indexOfNextCharacter = 0;
						return this.lastToStringResult;
					}
				}
				//they are the same memory, so we can save the cost
				this.indexOfNextCharacter = 0;
				return this.lastToStringResult;
			}
			else
			{
				// Always returns the shared empty literal for an empty buffer.
				if (lengthOfNewBuffer == 0)
					this.lastToStringResult = "";
				else
					this.lastToStringResult = new string(this.buffer, 0, this.indexOfNextCharacter);
				this.indexOfNextCharacter = 0;
				return this.lastToStringResult;
			}
		}
		
		public string GetStringWithoutResettingForNextUpdate()
		{
			int lengthOfNewBuffer = this.indexOfNextCharacter;
			if (lengthOfNewBuffer == this.lastToStringResult.Length)
			{
				for (int i = 0; i < lengthOfNewBuffer; i++)
				{
					if (this.buffer[i] != this.lastToStringResult[i])
					{
						this.lastToStringResult = new string(this.buffer, 0, this.indexOfNextCharacter);
						return this.lastToStringResult;
					}
				}
				//they are the same memory, so we can save the cost
				return this.lastToStringResult;
			}
			else
			{
				if (lengthOfNewBuffer == 0)
					this.lastToStringResult = "";
				else
					this.lastToStringResult = new string(this.buffer, 0, this.indexOfNextCharacter);
				return this.lastToStringResult;
			}
		}
		public void EnsureResetForNextUpdate()
        {
			this.indexOfNextCharacter = 0;
        }
		public void Clear()
		{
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
		/// <summary>
		/// The live array, which can be longer than GetLength. It is replaced on every resize, so
		/// callers must not keep it.
		/// </summary>
		public char[] GetInternalBuffer()
		{
			return this.buffer;
		}
	}
