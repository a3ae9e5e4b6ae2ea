/// <summary>
/// A date on the world's calendar: day of the season, season 1 to 4 (spring to winter) and year,
/// all counted from 1.
/// </summary>
public class NodeDate
{
	private static readonly string[] seasonNames = { "Spring", "Summer", "Autumn", "Winter" };

	public int DayOfSeason = 1;
	public int Season = 1;
	public int Year = 1;

	/// <summary>
	/// For example "Day 3 of Summer, Year 2".
	/// </summary>
	public string GetFormattedAsString()
	{
		string seasonName = Season >= 1 && Season <= seasonNames.Length ? seasonNames[Season - 1] : Season.ToString();
		return "Day " + DayOfSeason + " of " + seasonName + ", Year " + Year;
	}
}
