/*
 * Produces the MT19937 sequence. A seed fills a 624-word state, and NextUInt32 regenerates the
 * whole state once every word has been read, then tempers each word it returns. Every public
 * method builds its value from those 32-bit outputs, and the ranged ones do so through NextDouble.
 * ReinitializeWithSeed restarts the sequence at any time.
 */
using System;

/// <summary>
/// MT19937 pseudo-random generator. The same seed always gives the same sequence, which world
/// generation relies on. Upper bounds are exclusive like System.Random except where the name says
/// inclusive.
/// </summary>
public class MersenneTwister
{
	const int N = 624;
	const int M = 397;
	const uint MATRIX_A = 0x9908b0dfU;
	const uint UPPER_MASK = 0x80000000U;
	const uint LOWER_MASK = 0x7fffffffU;

	/// <summary>
	/// Every unseeded constructor increments this counter, so two instances made within the same
	/// TickCount value XOR in different amounts and get different seeds.
	/// </summary>
	static int unseededInstanceCount = 0;

	readonly uint[] mt = new uint[N];
	int mti;

	public MersenneTwister()
		: this( Environment.TickCount ^ ( ++unseededInstanceCount * 7919 ) )
	{
	}

	public MersenneTwister( int Seed )
	{
		this.ReinitializeWithSeed( Seed );
	}

	public void ReinitializeWithSeed( int Seed )
	{
		// The int seed is reinterpreted as uint, so -1 starts the state at 0xFFFFFFFF. The loop
		// leaves mti at N, which makes the first NextUInt32 call regenerate the whole state before
		// reading it.
		this.mt[0] = (uint)Seed;
		for ( this.mti = 1; this.mti < N; this.mti++ )
			this.mt[this.mti] = 1812433253U * ( this.mt[this.mti - 1] ^ ( this.mt[this.mti - 1] >> 30 ) ) + (uint)this.mti;
	}

	private uint NextUInt32()
	{
		uint y;
		if ( this.mti >= N )
		{
			int kk;
			for ( kk = 0; kk < N - M; kk++ )
			{
				y = ( this.mt[kk] & UPPER_MASK ) | ( this.mt[kk + 1] & LOWER_MASK );
				this.mt[kk] = this.mt[kk + M] ^ ( y >> 1 ) ^ ( ( y & 1U ) * MATRIX_A );
			}
			// For the last M-1 words, kk+M would run past the end. kk+(M-N) reaches back instead
			// to front words that the first loop has already replaced, and the final word pairs
			// with mt[0].
			for ( ; kk < N - 1; kk++ )
			{
				y = ( this.mt[kk] & UPPER_MASK ) | ( this.mt[kk + 1] & LOWER_MASK );
				this.mt[kk] = this.mt[kk + ( M - N )] ^ ( y >> 1 ) ^ ( ( y & 1U ) * MATRIX_A );
			}
			y = ( this.mt[N - 1] & UPPER_MASK ) | ( this.mt[0] & LOWER_MASK );
			this.mt[N - 1] = this.mt[M - 1] ^ ( y >> 1 ) ^ ( ( y & 1U ) * MATRIX_A );
			this.mti = 0;
		}
		y = this.mt[this.mti++];
		y ^= y >> 11;
		y ^= ( y << 7 ) & 0x9d2c5680U;
		y ^= ( y << 15 ) & 0xefc60000U;
		y ^= y >> 18;
		return y;
	}

	/// <summary>
	/// A double in [0, 1) with 53 bits of randomness.
	/// </summary>
	public double NextDouble()
	{
		// a keeps 27 bits and b keeps 26, so a*2^26+b is a 53-bit integer. Dividing it by 2^53
		// gives at most (2^53-1)/2^53, which stays below 1.
		uint a = this.NextUInt32() >> 5;
		uint b = this.NextUInt32() >> 6;
		return ( a * 67108864.0 + b ) * ( 1.0 / 9007199254740992.0 );
	}

	public int Next()
	{
		return (int)( this.NextUInt32() >> 1 ) % int.MaxValue;
	}

	public int Next( int MaxValue )
	{
		return this.Next( 0, MaxValue );
	}

	/// <summary>
	/// In [MinValue, MaxValue); returns MinValue when the range is empty.
	/// </summary>
	public int Next( int MinValue, int MaxValue )
	{
		if ( MaxValue <= MinValue )
			return MinValue;
		long range = (long)MaxValue - MinValue;
		return (int)( MinValue + (long)( this.NextDouble() * range ) );
	}

	public int NextWithInclusiveUpperBound( int MinValue, int MaxValue )
	{
		if ( MaxValue <= MinValue )
			return MinValue;
		// Adding one to the width makes MaxValue reachable. For (1, 6) the product floors to 0..5,
		// so the result is 1..6.
		return (int)( MinValue + (long)( this.NextDouble() * ( (long)MaxValue - MinValue + 1 ) ) );
	}

	public int NextInclus( int MinValue, int MaxValue )
	{
		return this.NextWithInclusiveUpperBound( MinValue, MaxValue );
	}

	public float NextFloat( float MinValue, float MaxValue )
	{
		if ( MaxValue <= MinValue )
			return MinValue;
		return MinValue + (float)( this.NextDouble() * ( MaxValue - MinValue ) );
	}

	public bool NextBool()
	{
		return ( this.NextUInt32() & 0x80000000U ) != 0;
	}
}
