/// <summary>
/// Rarity tiers Common through Legendary are 0 to 4, and Length is 5.
/// </summary>
public enum EnchantRarity
{
	Common,
	Uncommon,
	Rare,
	Epic,
	Legendary,
	Length
}
