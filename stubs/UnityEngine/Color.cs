// Stand-in for the engine's Color: RGBA with float channels from 0 to 1.
namespace UnityEngine
{
	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color( float r, float g, float b, float a )
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public Color( float r, float g, float b )
			: this( r, g, b, 1f )
		{
		}

		public static Color white { get { return new Color( 1f, 1f, 1f, 1f ); } }
		public static Color black { get { return new Color( 0f, 0f, 0f, 1f ); } }
		public static Color gray { get { return new Color( 0.5f, 0.5f, 0.5f, 1f ); } }
		public static Color blue { get { return new Color( 0f, 0f, 1f, 1f ); } }

		public static Color Lerp( Color a, Color b, float t )
		{
			t = t < 0f ? 0f : ( t > 1f ? 1f : t );
			return new Color( a.r + ( b.r - a.r ) * t, a.g + ( b.g - a.g ) * t, a.b + ( b.b - a.b ) * t, a.a + ( b.a - a.a ) * t );
		}

		public static Color operator *( Color a, Color b ) { return new Color( a.r * b.r, a.g * b.g, a.b * b.b, a.a * b.a ); }
		/// <summary>
		/// Compares channels exactly here, unlike Unity, which counts two colors as equal when
		/// their squared distance as four-component vectors is below a tiny epsilon.
		/// </summary>
		public static bool operator ==( Color a, Color b ) { return a.r == b.r && a.g == b.g && a.b == b.b && a.a == b.a; }
		public static bool operator !=( Color a, Color b ) { return !( a == b ); }

		public override bool Equals( object other ) { return other is Color && this == (Color)other; }
		public override int GetHashCode() { return r.GetHashCode() ^ ( g.GetHashCode() << 2 ) ^ ( b.GetHashCode() >> 2 ) ^ ( a.GetHashCode() >> 1 ); }
		public override string ToString() { return "RGBA(" + r.ToString( "F3" ) + ", " + g.ToString( "F3" ) + ", " + b.ToString( "F3" ) + ", " + a.ToString( "F3" ) + ")"; }
	}
}
