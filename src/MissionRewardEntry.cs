/// <summary>
/// Describes one mission reward as a quantity of one kind: a material, a guardian power or a
/// placeholder. The private constructor forces creation through the Create overloads, each of which
/// sets one kind plus Quantity and leaves the other two kinds at None.
/// </summary>
public class MissionRewardEntry
{
	public int Quantity;
	public MaterialType ResourceType = MaterialType.None;
	public GuardianPowerType PowerType = GuardianPowerType.None;
	public MissionRewardEntryPlaceholderType PlaceholderType = MissionRewardEntryPlaceholderType.None;

	private MissionRewardEntry()
	{
	}

	public static MissionRewardEntry Create( MaterialType ResourceType, int Quantity ) => new MissionRewardEntry
	{
		ResourceType = ResourceType,
		Quantity = Quantity
	};

	public static MissionRewardEntry Create( GuardianPowerType PowerType, int Quantity ) => new MissionRewardEntry
	{
		PowerType = PowerType,
		Quantity = Quantity
	};

	public static MissionRewardEntry Create( MissionRewardEntryPlaceholderType PlaceholderType, int Quantity ) => new MissionRewardEntry
	{
		PlaceholderType = PlaceholderType,
		Quantity = Quantity
	};
}
