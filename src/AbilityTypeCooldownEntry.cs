/*
 * Holds one base cooldown, in seconds, for a cooldown category and turns it into the value applied
 * to an entity. GetEffectiveCooldownFor starts from the base scaled by an actor's current AI
 * behaviour modifier. It then applies the entity's enchant multiplier when the category allows it,
 * and finally raises the result to the ability's resend threshold.
 */
using UnityEngine;

public class AbilityTypeCooldownEntry
{
    public CooldownType CooldownType;
    private float amountOfCooldown; //in earth seconds
    public float BaseAmountOfCooldownNotForInGameUse { get { return amountOfCooldown; } }

    public float WorkingFloat = -1f;
    private AbilityTypeCooldownEntry() { }
    public static AbilityTypeCooldownEntry Create(CooldownType CooldownType, float AmountOfCooldown)
    {
        return new AbilityTypeCooldownEntry()
        {
            CooldownType = CooldownType,
            amountOfCooldown = AmountOfCooldown,
        };
    }
    public float GetEffectiveCooldownFor(GameEntity Entity, AbilityTypeData AbilityTypeData)
    {
        float output = GetEffectiveCooldownForInner(Entity);
        if (Entity != null && Entity.CharacterInstanceSubData != null)
        {      
            if(this.CooldownType.GetIsAffectedByEnchantCooldownMultiplier())
                output *= Entity.GetEffectiveCooldownMultiplier();
        }

        // The resend threshold is a floor, not a replacement: a 0.5 s cooldown with a 1 s
        // threshold becomes 1 s. AbilityTypeData must not be null.
        if (AbilityTypeData.ResendThresholdInSeconds > output)
            output = AbilityTypeData.ResendThresholdInSeconds;

        return output;
    }
    private float GetEffectiveCooldownForInner(GameEntity Entity)
    {
        if (Entity != null && Entity.TypeData.Category == GameEntityCategory.Actor &&
            Entity.ActorInstanceSubData.aiCurrentBehavior != null && Entity.ActorInstanceSubData.aiCurrentBehavior.CooldownModifier != 1f)
            return this.amountOfCooldown * Entity.ActorInstanceSubData.aiCurrentBehavior.CooldownModifier;
        else return this.amountOfCooldown;
    }
}
