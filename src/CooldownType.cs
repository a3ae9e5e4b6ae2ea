using Zenmevel.Universal;

    public enum CooldownType
    {
        /// <summary>
        /// Zero means no cooldown category.
        /// </summary>
        None = 0,
        RedOffensiveSpell = 1,
        HealingSpell = 2,
        LogisticalSpell = 3,
        /// <summary>
        /// No cooldown is actually applied. The entry gives sustained ranged weapons a shared
        /// interruptability.
        /// </summary>
        SustainedFireRangedWeapon = 4, //no cooldown is actually applied, but this allows us to have a shared interruptability
        BlueOffensiveSpell = 5,
        YellowOffensiveSpell = 6,
        GreenOffensiveSpell = 7,
        WhiteOffensiveSpell = 8,
        PurpleOffensiveSpell = 9,

        DefensiveSpell = 10,
        /// <summary>
        /// Used for dashes, teleports and similar moves.
        /// </summary>
        MovementSpell = 11, //when you dash, teleport, etc.
        ExternalSourceHealingSpell = 12,
        ExternalSourceLogisticalSpell = 13,
        SummonSpell = 14,
        /// <summary>
        /// Values are explicit, so new types take the next number, 20.
        /// </summary>
        TransmogrificationSpell = 15, 
        OffensiveAreaOfEffectSpell = 16,
        OffensiveMeleeSpell = 17,
        OffensiveLongRangeSpell = 18,
        HitByEnvironmentAbility = 19, //was for when a particul ability hits you...but this actually proved messy and is incompletely implemented.  Recommend against using it.
    }
