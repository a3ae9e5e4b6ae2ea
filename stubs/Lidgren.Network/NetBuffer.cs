// Stands in for the Lidgren.Network NetBuffer: a growable byte buffer that is written and read in the same order.
using System;
using System.Net;
using System.Text;

namespace Lidgren.Network
{
	public sealed class NetBuffer
	{
		internal byte[] Data = new byte[32];
		internal int LengthBytes;
		private int position;

		public void Write( byte Value )
		{
			this.EnsureRoom( 1 );
			this.Data[this.LengthBytes++] = Value;
		}

		/// <summary>
		/// A 7-bit variable length byte count followed by the UTF-8 bytes.
		/// </summary>
		public void Write( string Value )
		{
			byte[] bytes = Encoding.UTF8.GetBytes( Value ?? "" );
			uint length = (uint)bytes.Length;
			while ( length >= 0x80 )
			{
				this.Write( (byte)( length | 0x80 ) );
				length >>= 7;
			}
			this.Write( (byte)length );
			this.Write( bytes, 0, bytes.Length );
		}

		internal void Write( byte[] Source, int Offset, int Count )
		{
			this.EnsureRoom( Count );
			Buffer.BlockCopy( Source, Offset, this.Data, this.LengthBytes, Count );
			this.LengthBytes += Count;
		}

		internal void Write( uint Value )
		{
			for ( int i = 0; i < 4; i++ )
				this.Write( (byte)( Value >> ( i * 8 ) ) );
		}

		internal void Write( double Value )
		{
			long bits = BitConverter.DoubleToInt64Bits( Value );
			this.Write( (uint)bits );
			this.Write( (uint)( bits >> 32 ) );
		}

		internal void Write( IPEndPoint EndPoint )
		{
			byte[] address = EndPoint.Address.GetAddressBytes();
			this.Write( (byte)address.Length );
			this.Write( address, 0, address.Length );
			this.Write( (byte)( EndPoint.Port & 0xFF ) );
			this.Write( (byte)( EndPoint.Port >> 8 ) );
		}

		public byte ReadByte()
		{
			if ( this.position >= this.LengthBytes )
				throw new NetException( "Tried to read past the end of the buffer" );
			return this.Data[this.position++];
		}

		public string ReadString()
		{
			uint length = 0;
			int shift = 0;
			byte b;
			do
			{
				b = this.ReadByte();
				length |= (uint)( b & 0x7F ) << shift;
				shift += 7;
			} while ( ( b & 0x80 ) != 0 && shift < 35 );
			byte[] bytes = this.ReadBytes( (int)length );
			return Encoding.UTF8.GetString( bytes );
		}

		public IPEndPoint ReadIPEndPoint()
		{
			byte[] address = this.ReadBytes( this.ReadByte() );
			int port = this.ReadByte() | ( this.ReadByte() << 8 );
			return new IPEndPoint( new IPAddress( address ), port );
		}

		internal uint ReadUInt32()
		{
			uint value = 0;
			for ( int i = 0; i < 4; i++ )
				value |= (uint)this.ReadByte() << ( i * 8 );
			return value;
		}

		internal double ReadDouble()
		{
			long low = this.ReadUInt32();
			long high = this.ReadUInt32();
			return BitConverter.Int64BitsToDouble( low | ( high << 32 ) );
		}

		internal byte[] ReadBytes( int Count )
		{
			if ( Count < 0 || this.position + Count > this.LengthBytes )
				throw new NetException( "Tried to read past the end of the buffer" );
			byte[] result = new byte[Count];
			Buffer.BlockCopy( this.Data, this.position, result, 0, Count );
			this.position += Count;
			return result;
		}

		internal byte[] ReadRemaining()
		{
			return this.ReadBytes( this.LengthBytes - this.position );
		}

		internal void Reset( byte[] Source, int Count )
		{
			this.LengthBytes = 0;
			this.position = 0;
			this.Write( Source, 0, Count );
		}

		private void EnsureRoom( int Count )
		{
			if ( this.LengthBytes + Count <= this.Data.Length )
				return;
			Array.Resize( ref this.Data, Math.Max( this.Data.Length * 2, this.LengthBytes + Count ) );
		}
	}
}
