using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

/// <summary>
/// Process-wide settings and small helpers: folders, log files, shared randomness, tier and
/// difficulty scaling, and time formatting.
/// </summary>
public static class Configuration
{
	public static MersenneTwister PermanentRandom = new MersenneTwister();

	/// <summary>
	/// The RuntimeData folder with a trailing '/', set by Game.LoadFirstCriticalData.
	/// </summary>
	public static string CurrentDirectory = "RuntimeData/";
	/// <summary>
	/// The folder holding RuntimeData, with a trailing '/'.
	/// </summary>
	public static string CurrentBaseDirectory = "";

	public static bool SimulateLatancy = false;

	public static readonly List<int> ValidVolumes = BuildValidVolumes();

	/// <summary>
	/// Index d holds every offset at exactly d steps of four-way movement; index 1 is the four
	/// cardinal neighbours.
	/// </summary>
	public static readonly List<ZenmevelPoint>[] FourCardinalAdjacencyArrays = BuildFourCardinalAdjacencyArrays( 20 );

	private const int MINIMUM_GOOD_SIZE_FOR_RANDOM_CHOICE = 10;
	private const string LOCAL_APPLICATION_DATA_SUBFOLDER = "Zenmevel";
	private const int WORLD_SECONDS_PER_DAY = 600;
	private const int WORLD_SECONDS_BEFORE_FIRST_DAY = 200;
	private const int DAYS_PER_SEASON = 10;
	private const int SEASONS_PER_YEAR = 4;
	private static readonly object fileWriteLock = new object();

	#region Folders and files
	/// <summary>
	/// This game's folder under the user's local application data, with a trailing '/'. It is
	/// created when missing.
	/// </summary>
	public static string GetLocalApplicationDataFolder()
	{
		string baseFolder = Environment.GetFolderPath( Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create );
		if ( string.IsNullOrEmpty( baseFolder ) )
			baseFolder = Path.GetTempPath();
		string folder = Path.Combine( baseFolder, LOCAL_APPLICATION_DATA_SUBFOLDER ).Replace( "\\", "/" ) + "/";
		if ( !Directory.Exists( folder ) )
			Directory.CreateDirectory( folder );
		return folder;
	}

	public static void AppendTextToFile( string FilePath, string Text )
	{
		lock ( fileWriteLock )
			File.AppendAllText( FilePath, Text );
	}

	/// <summary>
	/// Writes the text to a temporary file beside FilePath and only then puts it in FilePath's
	/// place, so a failed write leaves the old file as it was.
	/// </summary>
	public static void ReplaceFileWithText( string FilePath, string Text )
	{
		lock ( fileWriteLock )
		{
			File.WriteAllText( FilePath + ".tmp", Text );
			File.Move( FilePath + ".tmp", FilePath, true );
		}
	}

	/// <summary>
	/// Appends a dated entry to the named file in the local application data folder. Logging must
	/// never raise a new error, so failures are dropped.
	/// </summary>
	public static void WriteToErrorFile( string Filename, string Heading, string Message )
	{
		WriteToLogFile( Filename, "\r\n" + DateTime.Now + " " + Heading + "\r\n" + Message + "\r\n" );
	}

	public static void WriteToErrorFileSingleLine( string Filename, string Heading, string Message )
	{
		WriteToLogFile( Filename, Heading + ": " + Message + "\r\n" );
	}

	public static void WriteToInfoFile( string Filename, string Message )
	{
		WriteToLogFile( Filename, DateTime.Now + " " + Message + "\r\n" );
	}

	private static void WriteToLogFile( string Filename, string Text )
	{
		try
		{
			AppendTextToFile( Path.Combine( GetLocalApplicationDataFolder(), Filename ), Text );
		}
		catch ( Exception e )
		{
			UnityEngine.Debug.Log( "Could not write to " + Filename + ": " + e.Message );
		}
	}

	public static void CopyDirectory( string SourceDirectory, string DestinationDirectory, bool Recursive )
	{
		Directory.CreateDirectory( DestinationDirectory );
		foreach ( string file in Directory.GetFiles( SourceDirectory ) )
			File.Copy( file, Path.Combine( DestinationDirectory, Path.GetFileName( file ) ), true );
		if ( !Recursive )
			return;
		foreach ( string directory in Directory.GetDirectories( SourceDirectory ) )
			CopyDirectory( directory, Path.Combine( DestinationDirectory, Path.GetFileName( directory ) ), true );
	}

	/// <summary>
	/// True when the name can be used as a single folder or file name on any platform the game
	/// runs on.
	/// </summary>
	public static bool ValidateFilename( string Filename )
	{
		if ( string.IsNullOrEmpty( Filename ) || Filename.Trim().Length == 0 )
			return false;
		if ( Filename == "." || Filename == ".." || Filename.EndsWith( "." ) || Filename.EndsWith( " " ) )
			return false;
		const string forbidden = "<>:\"/\\|?*";
		foreach ( char c in Filename )
		{
			if ( c < 32 || forbidden.IndexOf( c ) >= 0 )
				return false;
		}
		return Filename.IndexOfAny( Path.GetInvalidFileNameChars() ) < 0;
	}
	#endregion

	#region Text values
	public static bool ReadBool( string Value )
	{
		if ( Value == null )
			return false;
		string trimmed = Value.Trim();
		return trimmed == "1" || trimmed.Equals( "true", StringComparison.OrdinalIgnoreCase );
	}

	public static string WriteBool( bool Value )
	{
		return Value ? "True" : "False";
	}

	/// <summary>
	/// "Cedar2" gives "Cedar"; a string without digits is returned whole.
	/// </summary>
	public static string GetStringUntilFirstNumber( string Value )
	{
		if ( Value == null )
			return null;
		for ( int i = 0; i < Value.Length; i++ )
		{
			if ( char.IsDigit( Value[i] ) )
				return Value.Substring( 0, i );
		}
		return Value;
	}
	#endregion

	#region Random choice
	public static void Randomize<T>( List<T> List, MersenneTwister Random )
	{
		for ( int i = List.Count - 1; i > 0; i-- )
		{
			int j = Random.Next( 0, i + 1 );
			T temp = List[i];
			List[i] = List[j];
			List[j] = temp;
		}
	}

	/// <summary>
	/// Repeats the whole list until it holds a good number of entries, so every entry keeps the
	/// same weight while small lists give varied draws.
	/// </summary>
	public static void ExpandListToMinimumGoodSizeForRandomChoice<T>( List<T> List )
	{
		int originalCount = List.Count;
		if ( originalCount <= 0 )
			return;
		while ( List.Count < MINIMUM_GOOD_SIZE_FOR_RANDOM_CHOICE )
		{
			for ( int i = 0; i < originalCount; i++ )
				List.Add( List[i] );
		}
	}

	private static List<int> BuildValidVolumes()
	{
		List<int> result = new List<int>();
		for ( int volume = 0; volume <= 100; volume += 5 )
			result.Add( volume );
		return result;
	}

	private static List<ZenmevelPoint>[] BuildFourCardinalAdjacencyArrays( int MaximumDistance )
	{
		List<ZenmevelPoint>[] result = new List<ZenmevelPoint>[MaximumDistance + 1];
		for ( int distance = 0; distance <= MaximumDistance; distance++ )
		{
			List<ZenmevelPoint> ring = new List<ZenmevelPoint>();
			if ( distance == 0 )
				ring.Add( ZenmevelPoint.Create( 0, 0 ) );
			else
			{
				ring.Add( ZenmevelPoint.Create( 0, -distance ) );
				ring.Add( ZenmevelPoint.Create( distance, 0 ) );
				ring.Add( ZenmevelPoint.Create( 0, distance ) );
				ring.Add( ZenmevelPoint.Create( -distance, 0 ) );
				for ( int x = 1; x < distance; x++ )
				{
					int y = distance - x;
					ring.Add( ZenmevelPoint.Create( x, -y ) );
					ring.Add( ZenmevelPoint.Create( x, y ) );
					ring.Add( ZenmevelPoint.Create( -x, y ) );
					ring.Add( ZenmevelPoint.Create( -x, -y ) );
				}
			}
			result[distance] = ring;
		}
		return result;
	}
	#endregion

	#region Difficulty and tier scaling
	/// <summary>
	/// The same steps the monster attack power uses: Hero is the baseline.
	/// </summary>
	public static float GetMonsterHealthMultiplierForCombatDifficulty( CombatDifficultyLevel Difficulty )
	{
		switch ( Difficulty )
		{
			case CombatDifficultyLevel.d1_Featherweight: return 0.1f;
			case CombatDifficultyLevel.d2_Apprentice: return 0.25f;
			case CombatDifficultyLevel.d3_Adept: return 0.5f;
			case CombatDifficultyLevel.d4_Skilled: return 0.75f;
			case CombatDifficultyLevel.d5_Hero: return 1f;
			case CombatDifficultyLevel.d6_MasterHero: return 1.5f;
			case CombatDifficultyLevel.d7_TheChosenOne: return 3f;
			default: return 1f;
		}
	}

	/// <summary>
	/// Each continent after the first makes monsters a quarter tougher. No continent gives 1.
	/// </summary>
	public static float GetMonsterHealthMultiplierForContinent( Continent Continent )
	{
		if ( Continent == null )
			return 1f;
		return 1f + 0.25f * Math.Max( 0, Continent.GetContinentNumber() - 1 );
	}

	public static float GetMonsterAttackPowerMultiplierForContinent( Continent Continent )
	{
		if ( Continent == null )
			return 1f;
		return 1f + 0.15f * Math.Max( 0, Continent.GetContinentNumber() - 1 );
	}

	/// <summary>
	/// Each tier above 1 scales a value by another half again: 1, 1.5, 2.25, 3.375, 5.06.
	/// </summary>
	public static float MultiplyForTier( float Value, int Tier )
	{
		if ( Tier <= 1 )
			return Value;
		return Value * (float)Math.Pow( 1.5, Tier - 1 );
	}

	public static float GetDamageForTier( float Damage, int Tier )
	{
		return MultiplyForTier( Damage, Tier );
	}

	/// <summary>
	/// Share of incoming damage that NPC characters take: continent tiers shield them from the
	/// stronger monsters there, and the shield is thinner at the harder difficulties. Tier 1 and
	/// below takes full damage.
	/// </summary>
	public static float GetCharacterIncomingDamageModifierForTier( int Tier, CombatDifficultyLevel Difficulty )
	{
		if ( Tier <= 1 )
			return 1f;
		float modifier = 1f / MultiplyForTier( 1f, Tier );
		switch ( Difficulty )
		{
			case CombatDifficultyLevel.d1_Featherweight: modifier *= 0.6f; break;
			case CombatDifficultyLevel.d2_Apprentice: modifier *= 0.75f; break;
			case CombatDifficultyLevel.d3_Adept: modifier *= 0.9f; break;
			case CombatDifficultyLevel.d6_MasterHero: modifier *= 1.15f; break;
			case CombatDifficultyLevel.d7_TheChosenOne: modifier *= 1.3f; break;
		}
		return Math.Min( 1f, modifier );
	}
	#endregion

	#region Time and date
	/// <summary>
	/// Writes a short span such as "45s", "2.5s", "3m 20s" or "1h 5m".
	/// </summary>
	public static void ToVerySmallTimespanString( ZenmevelCharacterDoubleBuffer Buffer, float Seconds )
	{
		if ( Seconds < 60f )
		{
			Buffer.Add( Seconds.ToString( "0.#" ) ).Add( 's' );
			return;
		}
		int totalSeconds = (int)Math.Round( Seconds );
		int hours = totalSeconds / 3600;
		int minutes = ( totalSeconds / 60 ) % 60;
		int seconds = totalSeconds % 60;
		if ( hours > 0 )
		{
			Buffer.Add( hours ).Add( 'h' );
			if ( minutes > 0 )
				Buffer.Add( ' ' ).Add( minutes ).Add( 'm' );
			return;
		}
		Buffer.Add( minutes ).Add( 'm' );
		if ( seconds > 0 )
			Buffer.Add( ' ' ).Add( seconds ).Add( 's' );
	}

	public static string ToTimeWithSecondsString( DateTime Time )
	{
		return Time.ToString( "HH:mm:ss" );
	}

	/// <summary>
	/// "m:ss", e.g. 125 seconds gives "2:05".
	/// </summary>
	public static string ToMinutesString( int Seconds )
	{
		if ( Seconds < 0 )
			Seconds = 0;
		return ( Seconds / 60 ) + ":" + ( Seconds % 60 ).ToString( "00" );
	}

	/// <summary>
	/// A fractional hour in [0, 24) on a twelve-hour clock, e.g. 13.5 gives "1:30 PM".
	/// </summary>
	public static string HourOfTheDayToFormattedString( float HourOfTheDay )
	{
		int totalMinutes = (int)( HourOfTheDay * 60f ) % ( 24 * 60 );
		if ( totalMinutes < 0 )
			totalMinutes += 24 * 60;
		int hour = totalMinutes / 60;
		int minute = totalMinutes % 60;
		int displayHour = hour % 12 == 0 ? 12 : hour % 12;
		return displayHour + ":" + minute.ToString( "00" ) + ( hour < 12 ? " AM" : " PM" );
	}

	/// <summary>
	/// A stamp usable in file names, e.g. "2024-03-05_14-07-09".
	/// </summary>
	public static string GetFormattedDateTimeStamp( DateTime Time )
	{
		return Time.ToString( "yyyy-MM-dd_HH-mm-ss" );
	}

	/// <summary>
	/// World time starts 200 seconds into day 1 and a day is 600 seconds; seasons of ten days run
	/// 1 to 4 and then the year turns.
	/// </summary>
	public static NodeDate SecondsToNodeDate( long WorldSeconds )
	{
		long dayIndex = ( WORLD_SECONDS_BEFORE_FIRST_DAY + WorldSeconds ) / WORLD_SECONDS_PER_DAY;
		if ( dayIndex < 0 )
			dayIndex = 0;
		NodeDate result = new NodeDate();
		result.DayOfSeason = (int)( dayIndex % DAYS_PER_SEASON ) + 1;
		result.Season = (int)( ( dayIndex / DAYS_PER_SEASON ) % SEASONS_PER_YEAR ) + 1;
		result.Year = (int)( dayIndex / ( DAYS_PER_SEASON * SEASONS_PER_YEAR ) ) + 1;
		return result;
	}

	public static int SecondsToCurrentSeason( long WorldSeconds )
	{
		return SecondsToNodeDate( WorldSeconds ).Season;
	}
	#endregion

	#region Records of old save versions
	// The layouts of these records, kept only by saves from long-gone versions, are not known to
	// this build. A save that still holds one is refused plainly instead of being misread.
	public static void DeserializeCityMapCell( ZenmevelDeserializationBuffer InputBuffer, int FromRegionSerializationVersion )
	{
		throw RecordOfOldVersion( "city map cell", "region", FromRegionSerializationVersion );
	}

	public static void DeserializeTrustEntry( ZenmevelDeserializationBuffer InputBuffer, int FromEntitySerializationVersion )
	{
		throw RecordOfOldVersion( "trust entry", "entity", FromEntitySerializationVersion );
	}

	public static void DeserializePersonalityTrait( ZenmevelDeserializationBuffer InputBuffer, int FromEntitySerializationVersion )
	{
		throw RecordOfOldVersion( "personality trait", "entity", FromEntitySerializationVersion );
	}

	public static void DeserializeHope( ZenmevelDeserializationBuffer InputBuffer, int FromEntitySerializationVersion )
	{
		throw RecordOfOldVersion( "hope", "entity", FromEntitySerializationVersion );
	}

	public static void DeserializeIlariData( ZenmevelDeserializationBuffer InputBuffer, int FromEntitySerializationVersion )
	{
		throw RecordOfOldVersion( "ilari data", "entity", FromEntitySerializationVersion );
	}

	public static void DeserializeOldResourceDeposit( ZenmevelDeserializationBuffer InputBuffer, int FromRegionSerializationVersion )
	{
		throw RecordOfOldVersion( "resource deposit", "region", FromRegionSerializationVersion );
	}

	public static void DeserializeTacticalBattlefield( ZenmevelDeserializationBuffer InputBuffer, int FromWorldSerializationVersion )
	{
		throw RecordOfOldVersion( "tactical battlefield", "world", FromWorldSerializationVersion );
	}

	public static void DeserializeTextScenario( ZenmevelDeserializationBuffer InputBuffer, int FromWorldSerializationVersion )
	{
		throw RecordOfOldVersion( "text scenario", "world", FromWorldSerializationVersion );
	}

	public static void DeserializeStoryWeb( ZenmevelDeserializationBuffer InputBuffer, int FromWorldSerializationVersion )
	{
		throw RecordOfOldVersion( "story web", "world", FromWorldSerializationVersion );
	}

	public static void DeserializeWorldEvent( ZenmevelDeserializationBuffer InputBuffer, int FromWorldSerializationVersion )
	{
		throw RecordOfOldVersion( "world event", "world", FromWorldSerializationVersion );
	}

	private static NotSupportedException RecordOfOldVersion( string RecordName, string DataName, int Version )
	{
		return new NotSupportedException( "This save holds a " + RecordName + " from " + DataName + " data version " + Version
			+ "; that record format is no longer supported, so the save cannot be loaded." );
	}
	#endregion
}
