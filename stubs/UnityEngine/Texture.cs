// Stand-in for the engine's Texture and Texture2D: keep their size, settings and pixels; nothing is uploaded or drawn.
namespace UnityEngine
{
	public class Texture : Object
	{
		public int width;
		public int height;
		public FilterMode filterMode = FilterMode.Bilinear;
		public TextureWrapMode wrapMode = TextureWrapMode.Repeat;
		public int anisoLevel = 1;
		public float mipMapBias;
	}

	public class Texture2D : Texture
	{
		public TextureFormat format;
		private Color[] pixels;

		public Texture2D( int width, int height ) : this( width, height, TextureFormat.ARGB32, true )
		{
		}

		public Texture2D( int width, int height, TextureFormat format, bool mipmap )
		{
			this.width = width;
			this.height = height;
			this.format = format;
		}

		public Color[] GetPixels()
		{
			Color[] copy = new Color[width * height];
			if ( pixels != null )
				System.Array.Copy( pixels, copy, System.Math.Min( pixels.Length, copy.Length ) );
			return copy;
		}

		public void SetPixels( Color[] colors )
		{
			pixels = new Color[width * height];
			System.Array.Copy( colors, pixels, System.Math.Min( colors.Length, pixels.Length ) );
		}

		public void Apply()
		{
		}

		public void Compress( bool highQuality )
		{
		}

		/// <summary>
		/// Takes the size from a PNG header; other data leaves the texture as it was. The pixels are
		/// not decoded and read as blank.
		/// </summary>
		public bool LoadImage( byte[] data )
		{
			if ( data == null || data.Length < 24 || data[0] != 0x89 || data[1] != (byte)'P' || data[2] != (byte)'N' || data[3] != (byte)'G' )
				return false;
			width = ( data[16] << 24 ) | ( data[17] << 16 ) | ( data[18] << 8 ) | data[19];
			height = ( data[20] << 24 ) | ( data[21] << 16 ) | ( data[22] << 8 ) | data[23];
			format = TextureFormat.ARGB32;
			pixels = null;
			return true;
		}
	}
}
