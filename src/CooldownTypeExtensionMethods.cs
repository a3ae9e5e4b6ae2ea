/// <summary>
/// Decides whether the enchant cooldown multiplier applies to a cooldown category, as
/// AbilityTypeCooldownEntry.GetEffectiveCooldownFor uses it. Fourteen spell categories return true.
/// Sustained-fire weapons, external-source healing and logistical spells, transmogrification and
/// environment hits return false. Any other value is reported to the developer through
/// ZenmevelDebugging and returns false, so an unlisted category stays unscaled.
/// </summary>
public static class CooldownTypeExtensionMethods
{
    public static bool GetIsAffectedByEnchantCooldownMultiplier(this CooldownType CooldownType)
    {
        switch (CooldownType)
        {
            case CooldownType.RedOffensiveSpell:
            case CooldownType.HealingSpell:
            case CooldownType.LogisticalSpell:
            case CooldownType.BlueOffensiveSpell:
            case CooldownType.YellowOffensiveSpell:
            case CooldownType.GreenOffensiveSpell:
            case CooldownType.WhiteOffensiveSpell:
            case CooldownType.PurpleOffensiveSpell:
            case CooldownType.DefensiveSpell:
            case CooldownType.MovementSpell:
            case CooldownType.SummonSpell:
            case CooldownType.OffensiveAreaOfEffectSpell:
            case CooldownType.OffensiveMeleeSpell:
            case CooldownType.OffensiveLongRangeSpell:
                return true;

            case CooldownType.SustainedFireRangedWeapon:
            case CooldownType.ExternalSourceHealingSpell:
            case CooldownType.ExternalSourceLogisticalSpell:
            case CooldownType.TransmogrificationSpell:
            case CooldownType.HitByEnvironmentAbility:
                return false;

            default:
                ZenmevelDebugging.TellTheDeveloper("CooldownType.GetIsAffectedByEnchantCooldownMultiplier: unexpected CooldownType." + CooldownType);
                return false;
        }
    }
}
