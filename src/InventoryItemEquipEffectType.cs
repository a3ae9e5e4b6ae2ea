/// <summary>
/// Decreases cover max health and magical stats only; physical attack and defense have no decrease.
/// </summary>
public enum InventoryItemEquipEffectType
{
    None,
    IncreaseMaxHealth,
    IncreasePhysicalAttack,
    IncreasePhysicalDefense,
    IncreaseMagicalAttack,
    IncreaseMagicalDefense,
    IncreaseMagicalCastingSpeed,
    SplitsSpell,            //This changes the config but doesn't change any of the values.
    IncreasesDamageWhenOvercharged,
    AddsHomingToSpell,
    AllowsOvercharge,       //This may change the config, but it doesn't change any values
    RequiresCharge,         //This may change the config, but it doesn't change any values
    ReducesChargeRate,
    FiresContinuously,      //This may change the config, but doesn't change any values
    DecreaseMaxHealth,
    DecreaseMagicalAttack,
    DecreaseMagicalDefense,
    DecreaseMagicalCastingSpeed,
    /// <summary>
    /// Currently 18, counting None.
    /// </summary>
    Length,
}
