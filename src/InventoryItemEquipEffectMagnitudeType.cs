/// <summary>
/// Three effect strengths: Weak is 0, the default, and Strong is 2.
/// </summary>
public enum InventoryItemEquipEffectMagnitudeType
{
    Weak,
    Normal,
    Strong,
}
