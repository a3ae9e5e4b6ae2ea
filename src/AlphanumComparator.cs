/*
 * Orders strings so that runs of digits compare by numeric value and other text compares as
 * strings, which puts "file9" before "file10". Compare walks both strings in step. It cuts each
 * one into alternating digit and non-digit chunks using InChunk, and it returns at the first pair
 * of chunks that differ.
 */
using System;
using System.Collections.Generic;
using System.Text;

public class AlphanumComparator : IComparer<string>
{
    private enum ChunkType {Alphanumeric, Numeric};

    /// <summary>
    /// Returns true when ch is the same kind as otherCh, digit or non-digit, where otherCh is the
    /// first character of the chunk being built; a chunk therefore ends at the first change of
    /// kind.
    /// </summary>
    private bool InChunk(char ch, char otherCh)
    {
        ChunkType type = ChunkType.Alphanumeric;

        if (char.IsDigit(otherCh))
        {
            type = ChunkType.Numeric;
        }

        if ((type == ChunkType.Alphanumeric && char.IsDigit(ch))
            || (type == ChunkType.Numeric && !char.IsDigit(ch)))
        {
            return false;
        }

        return true;
    }

    public int Compare(string s1, string s2)
    {
        // A null on either side makes the pair compare as equal.
        if ( s1 == null || s2 == null )
        {
            return 0;
        }

        int thisMarker = 0, thisNumericChunk = 0;
        int thatMarker = 0, thatNumericChunk = 0;

        while ((thisMarker < s1.Length) || (thatMarker < s2.Length))
        {
            // This is reached only while every earlier chunk pair has tied, so the string that
            // runs out first sorts first: "ab" precedes "ab1".
            if (thisMarker >= s1.Length)
            {
                return -1;
            }
            else if (thatMarker >= s2.Length)
            {
                return 1;
            }
            char thisCh = s1[thisMarker];
            char thatCh = s2[thatMarker];

            StringBuilder thisChunk = new StringBuilder();
            StringBuilder thatChunk = new StringBuilder();

            // The first character is always taken, so each chunk holds at least one character
            // before thisChunk[0] is read below.
            while ((thisMarker < s1.Length) && (thisChunk.Length==0 || InChunk(thisCh, thisChunk[0])))
            {
                thisChunk.Append(thisCh);
                thisMarker++;

                if (thisMarker < s1.Length)
                {
                    thisCh = s1[thisMarker];
                }
            }

            while ((thatMarker < s2.Length) && (thatChunk.Length==0 || InChunk(thatCh, thatChunk[0])))
            {
                thatChunk.Append(thatCh);
                thatMarker++;

                if (thatMarker < s2.Length)
                {
                    thatCh = s2[thatMarker];
                }
            }

            int result = 0;
            // If both chunks contain numeric characters, sort them numerically
            if (char.IsDigit(thisChunk[0]) && char.IsDigit(thatChunk[0]))
            {
                // Digit runs compare by significant length, then digit by digit, so any length
                // works. Leading zeros compare as equal, so "007" ties with "7".
                string thisDigits = thisChunk.ToString().TrimStart('0');
                string thatDigits = thatChunk.ToString().TrimStart('0');
                // Example: "10" against "9" trims to lengths 2 and 1, giving a positive difference
                // and result 1. Equal lengths such as "12" and "19" fall back to ordinal digit
                // order, which gives a negative value.
                thisNumericChunk = thisDigits.Length != thatDigits.Length
                    ? thisDigits.Length - thatDigits.Length
                    : string.CompareOrdinal(thisDigits, thatDigits);
                // thatNumericChunk is always zero here, so only the sign of thisNumericChunk
                // decides the result.
                thatNumericChunk = 0;

                if (thisNumericChunk < thatNumericChunk)
                {
                    result = -1;
                }

                if (thisNumericChunk > thatNumericChunk)
                {
                    result = 1;
                }
            }
            else
            {
                // A digit chunk against a non-digit chunk, or two non-digit chunks, uses the
                // current culture's string comparison.
                result = thisChunk.ToString().CompareTo(thatChunk.ToString());
            }

            if (result != 0)
            {
                return result;
            }
        }

        return 0;
    }
}
