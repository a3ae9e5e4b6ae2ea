/// <summary>
/// Material classes; NotYetSet, not None, is 0 and so the default.
/// </summary>
public enum MaterialClass
{
    NotYetSet,
    None,
    CommonIngredient,
    ArcaneIngredient,
    BuildingMaterial,

    Length,
}
