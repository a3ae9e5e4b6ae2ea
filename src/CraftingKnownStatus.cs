/*
 * Tier-knowledge states for crafting. Only the first member is numbered, at 0, so the rest count
 * up from it: Tier1IsCurrentlyBestTier is 1 and Tier5ReadyToBeLearned is 13.
 */
using Zenmevel.Universal;

    public enum CraftingKnownStatus
    {
        AnyAndEvenShowHidden = 0,
        Tier1IsCurrentlyBestTier,
        Tier2IsCurrentlyBestTier,
        Tier3IsCurrentlyBestTier,
        Tier4IsCurrentlyBestTier,
        Tier5IsCurrentlyBestTier,
        NoTiersKnown,
        AtLeastTier1Known,
        LessThanMaxTierIsKnown,
        Tier1ReadyToBeLearned,
        Tier2ReadyToBeLearned,
        Tier3ReadyToBeLearned,
        Tier4ReadyToBeLearned,
        Tier5ReadyToBeLearned,
        LessThanMaxTierIsKnownAndAllResourcesAreHeld
    }
