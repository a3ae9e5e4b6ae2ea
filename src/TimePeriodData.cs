/// <summary>
/// Display data per TimePeriod, indexed by (int)TimePeriod. Names come from the current language
/// each time they are read, so they follow a language change.
/// </summary>
public class TimePeriodData
{
	public static readonly TimePeriodData[] Lookup = BuildLookup();

	public readonly TimePeriod Type;

	private TimePeriodData( TimePeriod Type )
	{
		this.Type = Type;
	}

	public string Name
	{
		get { return Language.Current.GetValue( "TimePeriod_Name_" + this.Type ); }
	}

	public string ShortName
	{
		get { return Language.Current.GetValue( "TimePeriod_ShortName_" + this.Type ); }
	}

	private static TimePeriodData[] BuildLookup()
	{
		TimePeriodData[] result = new TimePeriodData[(int)TimePeriod.Length];
		for ( int i = 0; i < result.Length; i++ )
			result[i] = new TimePeriodData( (TimePeriod)i );
		return result;
	}
}
