using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

/// <summary>
/// Bitmap font metrics, one per BitmapFontType, read from RuntimeData/Fonts/&lt;BitmapFontType&gt;.txt.
/// The file holds "pixelsize N", an optional "lineheight N", and one "charcode width" line per
/// character, widths in pixels at the native size; '#' starts a comment. A character the file
/// lacks is measured at half the pixel size.
/// </summary>
public class SpriteFont
{
	private const float DEFAULT_PIXEL_SIZE = 32f;

	private static SpriteFont[] fontsByType = new SpriteFont[(int)BitmapFontType.Length];

	public readonly BitmapFontType Type;
	public float PixelSize = DEFAULT_PIXEL_SIZE;
	public float LineHeight = DEFAULT_PIXEL_SIZE;
	private readonly Dictionary<char, float> characterWidths = new Dictionary<char, float>();

	private SpriteFont( BitmapFontType Type )
	{
		this.Type = Type;
	}

	public static void Initialize()
	{
		for ( int i = 1; i < (int)BitmapFontType.Length; i++ )
			fontsByType[i] = LoadFromDisk( (BitmapFontType)i );
	}

	public static SpriteFont GetFont( BitmapFontType Type )
	{
		if ( Type <= BitmapFontType.None || Type >= BitmapFontType.Length )
			return null;
		return fontsByType[(int)Type];
	}

	private static SpriteFont LoadFromDisk( BitmapFontType Type )
	{
		SpriteFont font = new SpriteFont( Type );
		string filePath = Configuration.CurrentDirectory + "Fonts/" + Type + ".txt";
		if ( !File.Exists( filePath ) )
		{
			Configuration.WriteToErrorFile( "FontErrors.txt", "Missing font file", filePath );
			return font;
		}
		bool hasLineHeight = false;
		string[] lines = File.ReadAllLines( filePath );
		for ( int i = 0; i < lines.Length; i++ )
		{
			string line = lines[i];
			int commentStart = line.IndexOf( '#' );
			if ( commentStart >= 0 )
				line = line.Substring( 0, commentStart );
			string[] parts = line.Split( new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries );
			if ( parts.Length < 2 )
				continue;
			float value;
			if ( !float.TryParse( parts[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value ) )
			{
				Configuration.WriteToErrorFile( "FontErrors.txt", "Bad line " + ( i + 1 ), filePath + ": " + lines[i] );
				continue;
			}
			int charCode;
			if ( parts[0] == "pixelsize" )
				font.PixelSize = value;
			else if ( parts[0] == "lineheight" )
			{
				font.LineHeight = value;
				hasLineHeight = true;
			}
			else if ( int.TryParse( parts[0], out charCode ) && charCode >= 0 && charCode <= char.MaxValue )
				font.characterWidths[(char)charCode] = value;
			else
				Configuration.WriteToErrorFile( "FontErrors.txt", "Bad line " + ( i + 1 ), filePath + ": " + lines[i] );
		}
		if ( font.PixelSize <= 0 )
			font.PixelSize = DEFAULT_PIXEL_SIZE;
		if ( !hasLineHeight )
			font.LineHeight = font.PixelSize;
		return font;
	}

	private float GetCharacterWidth( char C )
	{
		float width;
		if ( this.characterWidths.TryGetValue( C, out width ) )
			return width;
		return this.PixelSize / 2f;
	}

	/// <summary>
	/// The length of a "[#rrggbb]" colour tag starting at Index, or 0 when none starts there.
	/// </summary>
	private static int GetColorTagLength( string Text, int Index )
	{
		if ( Text[Index] != '[' || Index + 1 >= Text.Length || Text[Index + 1] != '#' )
			return 0;
		int close = Text.IndexOf( ']', Index + 2 );
		if ( close < 0 || close - Index > 10 )
			return 0;
		return close - Index + 1;
	}

	/// <summary>
	/// Returns the width of the widest line at the given scale and puts the height of all lines in
	/// Height. With ParseColorTags, "[#rrggbb]" tags take no room.
	/// </summary>
	public float GetWidthAndHeight( string Text, float Scale, out float Height, bool ParseColorTags )
	{
		Height = 0f;
		if ( string.IsNullOrEmpty( Text ) )
			return 0f;
		float widest = 0f;
		float lineWidth = 0f;
		int lineCount = 1;
		for ( int i = 0; i < Text.Length; i++ )
		{
			char c = Text[i];
			if ( c == '\n' )
			{
				widest = Math.Max( widest, lineWidth );
				lineWidth = 0f;
				lineCount++;
				continue;
			}
			if ( c == '\r' )
				continue;
			if ( ParseColorTags )
			{
				int tagLength = GetColorTagLength( Text, i );
				if ( tagLength > 0 )
				{
					i += tagLength - 1;
					continue;
				}
			}
			lineWidth += this.GetCharacterWidth( c );
		}
		widest = Math.Max( widest, lineWidth );
		Height = lineCount * this.LineHeight * Scale;
		return widest * Scale;
	}

	/// <summary>
	/// Breaks Text into lines no wider than MaxWidth (at spaces where it can, inside a word only
	/// when the word alone is too wide), then measures it as GetWidthAndHeight does.
	/// </summary>
	public float GetWidthAndHeightAndWordwrap( ref string Text, float Scale, out float Height, bool ParseColorTags, float MaxWidth )
	{
		if ( string.IsNullOrEmpty( Text ) || MaxWidth <= 0f || Scale <= 0f )
			return this.GetWidthAndHeight( Text, Scale, out Height, ParseColorTags );

		float maxNativeWidth = MaxWidth / Scale;
		StringBuilder result = new StringBuilder( Text.Length + 8 );
		float lineWidth = 0f;
		int lastSpaceInResult = -1;
		float widthAtLastSpace = 0f;
		for ( int i = 0; i < Text.Length; i++ )
		{
			char c = Text[i];
			if ( c == '\n' )
			{
				result.Append( c );
				lineWidth = 0f;
				lastSpaceInResult = -1;
				continue;
			}
			if ( ParseColorTags )
			{
				int tagLength = GetColorTagLength( Text, i );
				if ( tagLength > 0 )
				{
					result.Append( Text, i, tagLength );
					i += tagLength - 1;
					continue;
				}
			}
			if ( c == '\r' )
			{
				result.Append( c );
				continue;
			}
			float charWidth = this.GetCharacterWidth( c );
			if ( c == ' ' )
			{
				lastSpaceInResult = result.Length;
				widthAtLastSpace = lineWidth + charWidth;
				result.Append( c );
				lineWidth += charWidth;
				continue;
			}
			if ( lineWidth + charWidth > maxNativeWidth && lineWidth > 0f )
			{
				if ( lastSpaceInResult >= 0 )
				{
					result[lastSpaceInResult] = '\n';
					lineWidth -= widthAtLastSpace;
					lastSpaceInResult = -1;
				}
				if ( lineWidth + charWidth > maxNativeWidth && lineWidth > 0f )
				{
					result.Append( '\n' );
					lineWidth = 0f;
				}
			}
			result.Append( c );
			lineWidth += charWidth;
		}
		Text = result.ToString();
		return this.GetWidthAndHeight( Text, Scale, out Height, ParseColorTags );
	}
}
