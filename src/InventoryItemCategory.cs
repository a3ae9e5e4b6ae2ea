/// <summary>
/// Item groupings, from None (0) through PlaceableBuilding (9), with Length at 10.
/// </summary>
public enum InventoryItemCategory
{
    None,
    Commodities,
    Deployable,
    SpellGems,
    GrowGems,
    Enchants,
    Crests,
    SpellshapingGems,
    SpellScrolls,
    PlaceableBuilding,
    Length,
}
