/*
 * Builds the per-type ability lookup and holds the crafting, cost and tooltip logic that reads it.
 * Initialize fills Lookup with one AbilityTypeData per AbilityType and gathers supply items; other
 * code then indexes Lookup by casting the enum to int. Crafting runs from
 * FillWorkingCraftingRecipeData, which filters AllCraftingRecipes into workingCraftingRecipeData
 * for display, through CanCraftingBePerformed and GetNumberOfMissingCraftingMaterials, which check
 * settlement stock for the next tier, to PerformCraftBy, which withdraws materials and raises the
 * continent tier. Tooltip text is written into character buffers by combining the mana, cooldown,
 * attack-strength and duration helpers. Several methods reuse scratch state (WorkingInt,
 * WorkingFloat, a static buffer), so calls into them must not overlap.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;

/// <summary>
/// Stores data about types of abilities, and covers creating the static Lookup for it.
/// </summary>
public partial class AbilityTypeData
{

    /// <summary>
    /// Lazily filled cache of one Ability per type, indexed by (int)AbilityType; see
    /// GetNonSimReferenceInstanceFor.
    /// </summary>
    private static readonly Ability[] NonSimReferenceInstances = new Ability[(int)AbilityType.Length];
    /// <summary>
    /// Indexed by (int)AbilityType, so every enum value below Length has a slot; slots stay null
    /// until Initialize runs.
    /// </summary>
    public static AbilityTypeData[] Lookup = new AbilityTypeData[(int)AbilityType.Length];
    /// <summary>
    /// Filled by Initialize with each type whose IsConsideredASupplyItem is true, in enum order.
    /// </summary>
    public readonly static List<AbilityTypeData> SupplyItems = new List<AbilityTypeData>( 2000 );
    /// <summary>
    /// Guards Initialize so the lookup is built once; it is never reset here.
    /// </summary>
    private static bool HasInitialized = false;
    /// <summary>
    /// Shared zero-length array, so callers that need an empty cooldown set need not allocate one
    /// each time.
    /// </summary>
    private static readonly AbilityTypeCooldownEntry[] EmptyCooldownSet = new AbilityTypeCooldownEntry[0];
    public static readonly List<KeyBind> KeyBindsThatCanDirectlyTriggerAbilities = new List<KeyBind>();

    public static void Initialize()
    {
        // A second call returns at once, so Lookup and SupplyItems are never filled twice and
        // SupplyItems never gets duplicates.
        if ( HasInitialized )
            return;
        // The flag is set before the loop, so a call to Initialize made while the loop is
        // constructing entries returns early instead of starting a second pass.
        HasInitialized = true;

        AbilityType index=AbilityType.None;
        // One entry per AbilityType value from None up to 381.
        while ( index < AbilityType.Length )
        {
            // Each constructor gets its own enum value, so Lookup[(int)x].BaseType-style lookups
            // line up with the index.
            AbilityTypeData data = new AbilityTypeData( index );
            Lookup[(int)index] = data;
            // Supply items are collected in the same pass, so SupplyItems keeps the enum order of
            // AbilityType.
            if ( data.IsConsideredASupplyItem )
                SupplyItems.Add( data );

            index++;
        }
    }
    /// <summary>
    /// Warms image data for everything this ability can show: trigger effect profiles, the related
    /// ongoing condition, the related entity type and its own icon. Each source is optional and
    /// skipped when null or None.
    /// </summary>
    public void PreloadAllImages()
    {
        if ( this.OnTriggerNonSimEffectSpawningProfiles != null )
        {
            for ( int i = 0; i < this.OnTriggerNonSimEffectSpawningProfiles.Count; i++ )
                this.OnTriggerNonSimEffectSpawningProfiles[i].TypeData.PreloadAllImages();
        }
        // None means no related condition, so no lookup is done and no index 0 entry is touched.
        if ( this.RelatedOngoingConditionType != OngoingConditionType.None )
            OngoingConditionTypeData.Lookup[(int)this.RelatedOngoingConditionType].PreloadAllImages();
        if ( this.RelatedGameEntityType != GameEntityType.None )
            GameEntityTypeData.Lookup[(int)this.RelatedGameEntityType].PreloadAllImages();
        // The icon is only asked to load if needed, so repeated calls do not reload it.
        if ( this.Icon != null )
            this.Icon.CheckIfNeedsToLoad();
    }
    /// <summary>
    /// Only the trigger effect profiles are visited here; the condition, entity type and icon
    /// loaded by PreloadAllImages are left alone.
    /// </summary>
    public void UnloadAllImages()
    {
        if ( this.OnTriggerNonSimEffectSpawningProfiles != null )
        {
            for ( int i = 0; i < this.OnTriggerNonSimEffectSpawningProfiles.Count; i++ )
                this.OnTriggerNonSimEffectSpawningProfiles[i].TypeData.UnloadAllImages();
        }
    }

    /// <summary>
    /// Adopts a particle pattern's effect profiles as this ability's trigger profiles. An unknown
    /// pattern (null entry) leaves the current list unchanged.
    /// </summary>
    public void AddNonSimEffectSpawningProfileListsFromParticlePattern( ParticlePattern Pattern )
    {
        ParticlePatternData patternData = ParticlePatternData.Lookup[(int)Pattern];
        if ( patternData == null )
            return;
        // The field takes the pattern's list object itself, not a copy, so both refer to the same
        // List.
        this.OnTriggerNonSimEffectSpawningProfiles = patternData.OnTriggerNonSimEffectSpawningProfiles;
        // Falls back to the per-frame profiles when the pattern has no trigger profiles, null or
        // empty; the result may still be null if both are missing.
        if ( this.OnTriggerNonSimEffectSpawningProfiles == null || this.OnTriggerNonSimEffectSpawningProfiles.Count == 0 )
            this.OnTriggerNonSimEffectSpawningProfiles = patternData.PerFrameNonSimEffectSpawningProfiles;
    }

    /// <summary>
    /// Mana cost for a tier, scaled by the user's multiplier when a user is given. Example: tier
    /// cost 50 with multiplier 0.9 gives Mathf.RoundToInt(45) = 45; with 1.25 it gives 62.5, which
    /// RoundToInt rounds to the even value 62.
    /// </summary>
    public int GetManaCost( int Tier, bool GetForDisplay, GameEntity UsingEntity )
    {
        int toReturn = this.GetManaCostInner( Tier, GetForDisplay );
        if ( UsingEntity != null )
            toReturn = Mathf.RoundToInt( toReturn * UsingEntity.GetEffectiveManaCostMultiplier() );
        return toReturn;
    }
    /// <summary>
    /// Tier-based cost before any entity multiplier. Tier 0 is treated like tier 1; tiers above 5
    /// report to the developer and cost 0.
    /// </summary>
    private int GetManaCostInner( int Tier, bool GetForDisplay )
    {
        // A zero or negative base cost means the ability is free to cast; for display the raw
        // value is passed on, and WriteAbilityStatisticsToBuffer hides the mana line when that
        // value is negative.
        if ( this.BaseManaCost <= 0 )
        {
            if ( GetForDisplay )
                return BaseManaCost;
            else
                return 0;
        }

        int baseValue = BaseManaCost;
        switch ( this.ManaCostTierType )
        {
            case TieredStatType.Mana_DoesNotChangeWithTier: //none
                return baseValue;
            // Each tier multiplies the base by roughly two thirds of the previous tier's factor.
            // Example: base 100 gives 100, 67, 44, 30, 20 for tiers 1 to 5.
            case TieredStatType.Mana_DecreasesWithTier:
                switch ( Tier )
                {
                    case 0:
                    case 1: return baseValue;
                    case 2: return Mathf.RoundToInt( baseValue * 0.667f );
                    case 3: return Mathf.RoundToInt( baseValue * 0.444f );
                    case 4: return Mathf.RoundToInt( baseValue * 0.296f );
                    case 5: return Mathf.RoundToInt( baseValue * 0.197f );
                    default:
                        ZenmevelDebugging.TellTheDeveloper( "SetTieredStatFromBase called when tier was invalid (" + Tier + ") for ability : " + this.BaseAbilityName );
                        return 0;
                }
        }

        // Any ManaCostTierType not handled above, including the attack-power kinds, yields a cost
        // of 0.
        return 0;
    }

    /// <summary>
    /// Duration of the ability's effect per tier, only defined for three types; all others return
    /// 0, which makes the tooltip skip the effect-lasts line.
    /// </summary>
    public float GetEffectiveSecondsEffectLasts( int Tier )
    {
        switch ( this.BaseType )
        {
            case AbilityType.RideTheLightning:
                // Example: tier 1 gives 0.4 seconds, tier 5 gives 0.4 + 0.02 * 4 = 0.48.
                return 0.4f + ( 0.02f * ( Tier - 1 ) );

            case AbilityType.LightningRocket: //2 sec to 4 sec for the cooking
                // Example: tier 1 gives 2 seconds, tier 5 gives 2 + 0.5 * 4 = 4.
                return 2 + ( 0.5f * ( Tier - 1 ) );

            case AbilityType.FlashOfLight: //10 sec to 50 sec
                // Example: tier 1 gives 10 seconds, tier 5 gives 50; tier 0 gives 0 and so hides
                // the line.
                return 10 * Tier;
        }

        return 0;
    }

    /// <summary>
    /// Widens the allowed range deviance on easier difficulties. Example with a stored deviance of
    /// 10: d1 gives 30, d2 gives 30 * 2 / 3 = 20, d3 gives 20, d4 and d5 give 20 * 2 / 3 = 13 by
    /// integer division, and d6, d7 or any other value give 10.
    /// </summary>
    public int CalculateMonsterOnlyAttacksIfRangeIs_AllowedDeviance()
    {
        switch ( World.Instance.CombatDifficulty )
        {
            case CombatDifficultyLevel.d1_Featherweight:
                return this.OnlyAttacksIfRangeIs_AllowedDeviance * 3;
            case CombatDifficultyLevel.d2_Apprentice:
                return ( this.OnlyAttacksIfRangeIs_AllowedDeviance * 3 ) * 2 / 3;
            case CombatDifficultyLevel.d3_Adept:
                return this.OnlyAttacksIfRangeIs_AllowedDeviance * 2;
            case CombatDifficultyLevel.d4_Skilled:
            case CombatDifficultyLevel.d5_Hero:
                return ( this.OnlyAttacksIfRangeIs_AllowedDeviance * 2 ) * 2 / 3;
            case CombatDifficultyLevel.d6_MasterHero:
            case CombatDifficultyLevel.d7_TheChosenOne:
            default:
                return this.OnlyAttacksIfRangeIs_AllowedDeviance;
        }
    }

    /// <summary>
    /// Single-player runs are not expected to read this; the getter reports an assertion failure
    /// then still returns the stored value.
    /// </summary>
    public AbilityMultiplayerModelType MultiplayerModelType
    {
        get
        {
            if ( Game.Instance.ProcessMode == ProcessMode.SinglePlayer )
                ZenmevelDebugging.ProcessAssertionFailure( "AbilityTypeData.MultiplayerModelType_get called while Game.Instance.ProcessMode == ProcessMode.SinglePlayer!" );
            return this.multiplayerModelType;
        }
        // Write-once: setting it again, or setting it to NotSet, reports an assertion failure, but
        // the assignment below still happens.
        set
        {
            if ( this.multiplayerModelType != AbilityMultiplayerModelType.NotSet )
                ZenmevelDebugging.ProcessAssertionFailure( "AbilityTypeData.MultiplayerModelType_set called while multiplayerModelType != AbilityMultiplayerModelType.NotSet!" );
            if ( value == AbilityMultiplayerModelType.NotSet )
                ZenmevelDebugging.ProcessAssertionFailure( "AbilityTypeData.MultiplayerModelType_set called with value == AbilityMultiplayerModelType.NotSet!" );
            this.multiplayerModelType = value;
        }
    }

    /// <summary>
    /// Writes up to three parts of a crafting tooltip; each buffer is optional and a null buffer
    /// skips its part. The title gets the tier's name plus the maximum tier, the description gets
    /// text and statistics for ForTier, and the details buffer gets knowledge and prerequisite
    /// notes for the locally controlled entity.
    /// </summary>
    public void WriteCraftingDescriptionTo( ZenmevelCharacterDoubleBuffer DescriptionBuffer, ZenmevelCharacterDoubleBuffer TitleBuffer, bool DrawForEquipMenu, ZenmevelCharacterDoubleBuffer CraftingDetailsBuffer, int ForTier, bool OmitLeadingNewLine )
    {
        if ( TitleBuffer != null )
        {
            TitleBuffer.Add( this.GetAbilityName( ForTier ) );
            TitleBuffer.Add( "      [#999999](" ).Add( Language.Current.GetValue( "Crafting_MaxTier" ) ).Add( ": " ).Add( this.GetHighestPossibleTier() ).Add( ")" );
        }

        if ( DescriptionBuffer != null )
        {
            if( !OmitLeadingNewLine )
                DescriptionBuffer.Add( "\n\n" );
            string description = this.GetAbilityDescription();
            if ( description != "" )
            {
                DescriptionBuffer.Add( description )
                    .Add( '\n' );
            }

            // Passes true for OmitLeadingNewLine because the spacing before the description was
            // already handled above.
            this.WriteAbilityStatisticsToBuffer( DescriptionBuffer, null, ForTier, true );
        }

        if ( CraftingDetailsBuffer != null )
        {
            // Knowledge is checked for the local player's controlled entity, so this part needs a
            // local player account with an entity.
            if ( !this.GetAreAllTiersKnownOnContinent( Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity ) )
            {
                // The not-yet-known note is only for the equip menu, and only when no tier at all
                // is known; partial knowledge shows nothing here.
                if ( DrawForEquipMenu && !this.GetIsAnyTierKnownOnContinent( Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity ) )
                    CraftingDetailsBuffer.Add( '\n' ).Add( Language.Current.GetValue( "Crafting_NotYetKnown" ) );
                if ( !this.GetHasPrerequisiteBeenUnlockedOnContinent_NonSim() )
                {
                    // Names the prerequisite at the prerequisite tier, using the static Lookup, so
                    // Initialize must have run.
                    AbilityTypeData prereq = AbilityTypeData.Lookup[(int)this.CraftingPrerequsite];
                    CraftingDetailsBuffer.Add( '\n' ).Add( Language.Current.GetValue( "Crafting_MissingPrerequisite" ) ).Add( ": " ).Add( prereq.GetAbilityName( this.CraftingPrerequisiteTier ) );
                }
            }
            else
            {
                // When every tier is known, the crafting menu says so; the equip menu shows
                // nothing.
                if ( !DrawForEquipMenu )
                    CraftingDetailsBuffer.Add( '\n' ).Add( '\n' ).Add( Language.Current.GetValue( "Crafting_AlreadyKnown" ) );
            }
        }

    }

    /// <summary>
    /// Shared scratch buffer for GetCraftingDescription; it is cleared at the start of each call,
    /// so overlapping calls would mix their text.
    /// </summary>
    private static ZenmevelCharacterDoubleBuffer craftingRecipeBuffer = new ZenmevelCharacterDoubleBuffer();
    /// <summary>
    /// Builds plain tooltip text: description, statistics for ForTier, then the recipe as material
    /// names joined with " + ". A material listed twice in the costs is named twice.
    /// </summary>
    public string GetCraftingDescription( int ForTier )
    {
        craftingRecipeBuffer.Clear();
        string description = this.GetAbilityDescription();
        if ( description != "" )
        {
            craftingRecipeBuffer.Add( description )
                .Add( '\n' );
        }

        this.WriteAbilityStatisticsToBuffer( craftingRecipeBuffer, null, ForTier, true );

        craftingRecipeBuffer.Add( '\n' ).Add( '\n' ).Add( Language.Current.GetValue( "CraftingRecipe" ) ).Add( "    " );
        List<MaterialTypeData> costs = this.GetCraftingCostsForTier( ForTier );
        // With no costs for the tier, the recipe label is still written with nothing after it.
        if ( costs != null )
        {
            for ( int i = 0; i < costs.Count; i++ )
            {
                if ( i > 0 )
                    craftingRecipeBuffer.Add( " + " );
                craftingRecipeBuffer.Add( costs[i].GetMaterialName() );
            }
        }
        
        return craftingRecipeBuffer.GetStringAndResetForNextUpdate();
    }

    /// <summary>
    /// Full set of craftable types that FillWorkingCraftingRecipeData filters; nothing in this file
    /// adds to it.
    /// </summary>
    public static List<AbilityTypeData> AllCraftingRecipes = new List<AbilityTypeData>( 1000 );
    /// <summary>
    /// Result list of FillWorkingCraftingRecipeData, cleared and refilled on every call.
    /// </summary>
    public static List<AbilityTypeData> workingCraftingRecipeData = new List<AbilityTypeData>( 1000 );
    /// <summary>
    /// Rebuilds workingCraftingRecipeData from AllCraftingRecipes by applying the known-status,
    /// material, cooldown and element filters, then sorts by name. Each filter set to None (or
    /// AnyAndEvenShowHidden for status) lets every recipe through that filter.
    /// </summary>
    public static void FillWorkingCraftingRecipeData( CraftingKnownStatus KnownStatus, MaterialType MaterialType, CooldownType Cooldown, MagicElement Element, int AmountToAddToCurrentTier )
    {
        workingCraftingRecipeData.Clear();
        string playerSpellBarBuildProspectivePreviewHeader = "";

        bool hit = false;

        AbilityTypeData data;
        List<MaterialTypeData> materials;
        int tier, prospectiveTier, highestTier;
        highestTier = prospectiveTier = tier = -1;
        for ( int i = 0; i < AllCraftingRecipes.Count; i++ )
        {
            data = AllCraftingRecipes[i];
            highestTier = data.GetHighestPossibleTier();
            tier = data.GetTierOnLocalClientContinent_NonSim();
            // The tier a craft would reach next, clamped to 1..highest. Example: unknown (-1 or 0)
            // gives 1; known tier 3 of 5 gives 4; tier 5 of 5 stays at 5.
            prospectiveTier = tier + 1;
            if ( prospectiveTier < 1 )
                prospectiveTier = 1;
            if ( prospectiveTier > highestTier )
                prospectiveTier = highestTier;

            //Ok, first check that all crafting materials have been unlocked
            if ( tier < 1 && KnownStatus != CraftingKnownStatus.AnyAndEvenShowHidden && !data.GetHaveAllCraftingMaterialsBeenUnlocked( prospectiveTier ) )
                continue;

            //Now check filters
            if ( MaterialType != MaterialType.None )
            {
                // The material filter looks at the costs of the next tier, not the known one, so a
                // material used only at a lower tier does not match.
                materials = data.GetCraftingCostsForTier( prospectiveTier );
                if ( materials == null )
                    continue;
                hit = false;
                for ( int k = 0; k < materials.Count; k++ )
                {
                    if ( materials[k].Type == MaterialType )
                    {
                        hit = true;
                        break;
                    }
                }
                if ( !hit )
                    continue;
            }

            if ( Cooldown != CooldownType.None )
            {
                // A recipe with no cooldown array cannot match a cooldown filter and is skipped.
                if ( data.Cooldowns == null )
                    continue;
                hit = false;
                for ( int k = 0; k < data.Cooldowns.Length; k++ )
                {
                    if ( data.Cooldowns[k].CooldownType == Cooldown )
                    {
                        hit = true;
                        break;
                    }
                }
                if ( !hit )
                    continue;
            }

            if ( Element != MagicElement.None )
            {
                if ( data.Element != Element )
                    continue;
            }

            if ( KnownStatus != CraftingKnownStatus.AnyAndEvenShowHidden )
            {
                switch ( KnownStatus )
                {
                    case CraftingKnownStatus.NoTiersKnown:
                        // Tier 0 or below counts as unknown, so this keeps recipes with no tier
                        // learned.
                        if ( tier > 0 )
                            continue;
                        break;
                    case CraftingKnownStatus.AtLeastTier1Known:
                        if ( tier <= 0 )
                            continue;
                        break;
                    case CraftingKnownStatus.Tier1IsCurrentlyBestTier:
                        if ( tier != 1 )
                            continue;
                        break;
                    case CraftingKnownStatus.Tier2IsCurrentlyBestTier:
                        if ( tier != 2 )
                            continue;
                        break;
                    case CraftingKnownStatus.Tier3IsCurrentlyBestTier:
                        if ( tier != 3 )
                            continue;
                        break;
                    case CraftingKnownStatus.Tier4IsCurrentlyBestTier:
                        if ( tier != 4 )
                            continue;
                        break;
                    case CraftingKnownStatus.Tier5IsCurrentlyBestTier:
                        if ( tier != 5 )
                            continue;
                        break;
                    case CraftingKnownStatus.LessThanMaxTierIsKnown:
                        // At the maximum tier there is nothing left to learn, so such recipes drop
                        // out.
                        if ( tier == highestTier )
                            continue;
                        break;
                    case CraftingKnownStatus.LessThanMaxTierIsKnownAndAllResourcesAreHeld:
                        if ( tier == highestTier )
                            continue;
                        // In trial mode only tiers 1 and 2 can be crafted, so a next tier above 2
                        // is dropped; this matches the limit in PerformCraftBy.
                        if ( Game.Instance.IsTrialModeEffective && tier+1 > 2 )
                            continue;
                        if ( !data.GetHasPrerequisiteBeenUnlockedOnContinent_NonSim() )
                            continue;
                        // The material check uses the local player's controlled entity and its
                        // settlement inventory; it is run last because it scans stock.
                        if (!data.CanCraftingBePerformed( Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity ) )
                            continue;
                        break;
                    case CraftingKnownStatus.Tier1ReadyToBeLearned:
                        // Same test as NoTiersKnown: anything with a tier above 0 is dropped.
                        if ( tier > 0 )
                            continue;
                        break;
                    case CraftingKnownStatus.Tier2ReadyToBeLearned:
                        // Needs exactly tier 1 known and a higher tier to exist; the next cases
                        // follow the same pattern for tiers 3 to 5.
                        if ( tier != 1 || highestTier == tier )
                            continue;
                        break;
                    case CraftingKnownStatus.Tier3ReadyToBeLearned:
                        if ( tier != 2 || highestTier == tier )
                            continue;
                        break;
                    case CraftingKnownStatus.Tier4ReadyToBeLearned:
                        if ( tier != 3 || highestTier == tier )
                            continue;
                        break;
                    case CraftingKnownStatus.Tier5ReadyToBeLearned:
                        if ( tier != 4 || highestTier == tier )
                            continue;
                        break;
                }
            }

            playerSpellBarBuildProspectivePreviewHeader = data.GetAbilityName( data.GetTierOnLocalClientContinent_NonSim() + AmountToAddToCurrentTier );

            workingCraftingRecipeData.Add( data );
        }

        // Sorts alphabetically by BaseAbilityName using culture-aware string comparison; both
        // branches return the comparison result, so names that compare equal give 0 and List.Sort
        // may put them in any order.
        workingCraftingRecipeData.Sort( delegate(AbilityTypeData t1, AbilityTypeData t2) 
            {
                int result = t1.BaseAbilityName.CompareTo( t2.BaseAbilityName );
                if ( result != 0 )
                    return result;
                else
                    return result;
            } );
    }

    /// <summary>
    /// True when every material of the tier is unlocked in the current world or is flagged to hide
    /// its unlock condition. A tier with no cost list counts as unlocked.
    /// </summary>
    public bool GetHaveAllCraftingMaterialsBeenUnlocked( int ForTier )
    {
        List<MaterialTypeData> materialsRaw = this.GetCraftingCostsForTier( ForTier );
        if ( materialsRaw == null )
            return true;

        // WorkingInt is a shared scratch counter on each material object; it is reset first so
        // leftover counts from other calls do not leak in.
        for ( int i = 0; i < materialsRaw.Count; i++ )
            materialsRaw[i].WorkingInt = 0;
        // Counting per entry turns repeated entries of the same material object into a required
        // quantity. Example: costs Iron, Iron, Wood give Iron 2 and Wood 1.
        for ( int i = 0; i < materialsRaw.Count; i++ )
            materialsRaw[i].WorkingInt++;

        for ( int i = 0; i < materialsRaw.Count; i++ )
        {
            MaterialTypeData material = materialsRaw[i];
            // A material already handled earlier in the list has been reset to 0 below, so
            // duplicates are checked only once.
            if ( material.WorkingInt <= 0 )
                continue;

            if ( !material.SuppressShowingUnlockConditionToPlayer && !material.GetHasBeenUnlockedInCurrentWorld() )
                return false;

            // Resetting here marks the material done; an early return leaves the remaining
            // counters set, which the next caller clears with its own reset pass.
            material.WorkingInt = 0;
        }

        return true;
    }

    /// <summary>
    /// Checks that the entity's settlement inventory can pay for the next tier. Order matters: no
    /// continent or a missing prerequisite fails first, a test world then passes without checking
    /// stock, and otherwise every required quantity must be held. The entity must not be null.
    /// </summary>
    public bool CanCraftingBePerformed( GameEntity EntityProvidingInventory )
    {
        Continent continent = EntityProvidingInventory.GetContinentIAmOnEvenIfNotInChunk();
        if ( continent == null )
            return false;

        if ( !this.GetHasPrerequisiteBeenUnlockedOnContinent( EntityProvidingInventory ) )
            return false;

        if ( World.Instance.IsTestWorld )
            return true;

        // Same next-tier clamp as FillWorkingCraftingRecipeData: unknown becomes 1, and a maxed
        // ability checks its highest tier's costs again.
        int tier = this.GetTierOnContinent( EntityProvidingInventory ) + 1;
        if ( tier < 1 )
            tier = 1;
        if ( tier > this.GetHighestPossibleTier() )
            tier = this.GetHighestPossibleTier();


        List<MaterialTypeData> materialsRaw = this.GetCraftingCostsForTier( tier );
        // A tier with no cost list cannot be crafted outside a test world.
        if ( materialsRaw == null )
            return false;

        // Same reset-and-count pass as GetHaveAllCraftingMaterialsBeenUnlocked, turning duplicate
        // entries into needed quantities.
        for ( int i = 0; i < materialsRaw.Count; i++ )
            materialsRaw[i].WorkingInt = 0;
        for ( int i = 0; i < materialsRaw.Count; i++ )
            materialsRaw[i].WorkingInt++;

        for ( int i = 0; i < materialsRaw.Count; i++ )
        {
            MaterialTypeData material = materialsRaw[i];
            if ( material.WorkingInt <= 0 )
                continue;

            int before = EntityProvidingInventory.GetCountOfMaterialInRelevantSettlementInventory( material.Type );
            // Example: Iron needs 2, stock 1, so the craft fails at once without checking the
            // other materials.
            if ( before < material.WorkingInt )
                return false;
            material.WorkingInt = 0;
        }

        return true;
    }
    /// <summary>
    /// Sums how many material units the settlement is short for the next tier, using the same tier
    /// clamp and counting as CanCraftingBePerformed. No continent, a test world or a tier without
    /// costs gives 0; the prerequisite is not checked here.
    /// </summary>
    public int GetNumberOfMissingCraftingMaterials( GameEntity EntityProvidingInventory )
    {
        Continent continent = EntityProvidingInventory.GetContinentIAmOnEvenIfNotInChunk();
        if ( continent == null )
            return 0;

        if ( World.Instance.IsTestWorld )
            return 0;

        int tier = this.GetTierOnContinent( EntityProvidingInventory ) + 1;
        if ( tier < 1 )
            tier = 1;
        if ( tier > this.GetHighestPossibleTier() )
            tier = this.GetHighestPossibleTier();


        List<MaterialTypeData> materialsRaw = this.GetCraftingCostsForTier( tier );
        if ( materialsRaw == null )
            return 0;

        for ( int i = 0; i < materialsRaw.Count; i++ )
            materialsRaw[i].WorkingInt = 0;
        for ( int i = 0; i < materialsRaw.Count; i++ )
            materialsRaw[i].WorkingInt++;

        int totalWeAreShort = 0;

        for ( int i = 0; i < materialsRaw.Count; i++ )
        {
            MaterialTypeData material = materialsRaw[i];
            if ( material.WorkingInt <= 0 )
                continue;

            int before = EntityProvidingInventory.GetCountOfMaterialInRelevantSettlementInventory( material.Type );
            // Example: Iron needs 2 with 0 held adds 2, Wood needs 1 with 1 held adds 0, so the
            // total is 2.
            if ( before < material.WorkingInt )
                totalWeAreShort += material.WorkingInt - before;
            material.WorkingInt = 0;
        }

        return totalWeAreShort;
    }
    /// <summary>
    /// Crafts exactly the next tier: it validates, withdraws one unit per cost entry, records the
    /// new tier on the continent for the owning account, marks the world for saving and gives a
    /// spell gem when the entity holds nothing that can cast this ability. Any failed check returns
    /// false before anything is changed.
    /// </summary>
    public bool PerformCraftBy( GameEntity EntityProvidingInventory, int DesiredTier )
    {
        if ( !this.CanCraftingBePerformed( EntityProvidingInventory ) )
            return false;

        // An entity without a player account cannot own learned tiers, so crafting stops here.
        PlayerAccount owningAccount = EntityProvidingInventory.GetAssociatedPlayerAccount();
        if ( owningAccount == null )
            return false;

        Continent continent = EntityProvidingInventory.GetContinentIAmOnEvenIfNotInChunk();
        if ( continent == null )
            return false;

        //check tier stuff
        int tier = this.GetTierOnContinent( EntityProvidingInventory );
        if ( tier < 0 )
            tier = 0;
        // Only the next tier can be crafted. Example: known tier 2 allows DesiredTier 3 only;
        // unknown (-1 clamped to 0) allows only 1.
        if ( DesiredTier != tier + 1 )
            return false;
        if ( DesiredTier > this.GetHighestPossibleTier() )
            return false;
        if ( Game.Instance.IsTrialModeEffective )
        {
            if ( DesiredTier > 2 )
                return false;
        }

        // Costs are taken for DesiredTier, which after the checks above equals the tier
        // CanCraftingBePerformed just verified.
        List<MaterialTypeData> materialsRaw = this.GetCraftingCostsForTier( DesiredTier );
        if ( materialsRaw == null )
        {
            // In a test world a tier without costs is still granted, just with nothing withdrawn.
            if ( !World.Instance.IsTestWorld )
                return false;
        }
        else
        {
            // One withdrawal per list entry, so a material listed twice is taken twice, matching
            // the quantity counting used in the checks.
            for ( int i = 0; i < materialsRaw.Count; i++ )
                EntityProvidingInventory.WithdrawOneOfMaterialFromRelevantSettlementInventory( materialsRaw[i].Type );
        }

        continent.SetAvailableTierForAbilityType( EntityProvidingInventory.GetAssociatedPlayerAccount(), this.RawType, DesiredTier );
        World.Instance.MarkAsNeedingToBeSavedToDisk();
        // Only creates a gem when no item in the inventory can cast this spell already, so
        // repeated tier-ups do not stack gems.
        if ( EntityProvidingInventory.Inventory.GetAmountsOfItemsThatCanCastThisSpell( this.RawType ) <= 0 ) //only make a spell gem if they don't already have one
        {
            InventoryItem createdItem = InventoryItem.CreateAbilityRelated( global::InventoryItemType.SpellGem, this.RawType );
            EntityProvidingInventory.AddItemToInventory( createdItem );
        }

        return true;
    }

    /// <summary>
    /// Appends the stats block for a tooltip: mana cost, mana per second, grouped cooldowns,
    /// magical power with damage per second and per mana, and effect duration. The current known
    /// tier (at least 1) is compared with ForTier, and when ForTier is higher a changed value is
    /// shown as "old =&gt; new". Cooldowns must be non-null, since its length is read directly.
    /// </summary>
    public void WriteAbilityStatisticsToBuffer( ZenmevelCharacterDoubleBuffer Buffer, AbilityTypeCooldownEntry[] RelatedItemCooldowns, int ForTier, bool OmitLeadingNewLine )
    {
        int tier = this.GetTierOnLocalClientContinent_NonSim();
        if ( tier < 1 )
            tier = 1;
        
        if( !OmitLeadingNewLine )
            Buffer.Add( '\n' );

        // The local entity is used for multipliers only while a game is running on a client;
        // otherwise the helpers get null and use their no-entity paths.
        GameEntity testEntity = null;
        if ( Game.Instance.RunStatus != RunStatus.GameStart && Game.Instance.ProcessMode != ProcessMode.MultiplayerServer && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity != null )
            testEntity = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity;

        // Asks for the display value, so a negative base cost comes back negative and the line is
        // skipped, while a free ability shows 0.
        int manaCost = this.GetManaCost( ForTier, true, testEntity );
        if ( manaCost >= 0 )
            Buffer.Add( "\n[#999999]" ).Add( Language.Current.GetValue( "ManaCost" ) ).Add( "[#ffffff]" ).Add( manaCost );

        if ( this.RelatedOngoingConditionType != OngoingConditionType.None )
        {
            OngoingConditionTypeData cond = OngoingConditionTypeData.Lookup[(int)this.RelatedOngoingConditionType];
            if ( cond.GetEffectiveManaCostLastsForSecondsAtBaseline( ForTier, null ) > 0 )
            {
                // Example: a condition lasting 5 seconds gives ceil(250 / 5 + 250 / 3) =
                // ceil(133.33) = 134.
                int currentDPS = Mathf.CeilToInt( 250f / cond.GetEffectiveManaCostLastsForSecondsAtBaseline( tier, null ) + 250f / 3f );
                Buffer.Add( "\n[#999999]" ).Add( Language.Current.GetValue( "ManaCostPerSecond" ) ).Add( "[#ffffff]" ).Add( currentDPS );
                if ( ForTier > tier )
                {
                    // The next-tier value is shown only if it differs after rounding up, so a tiny
                    // change does not print "x => x".
                    int newDPS = Mathf.CeilToInt( 250f / cond.GetEffectiveManaCostLastsForSecondsAtBaseline( ForTier, null ) + 250f / 3f );
                    if ( newDPS != currentDPS )
                        Buffer.Add( " => " ).Add( newDPS );
                }
            }

        }

        float cooldownMax = 0;
        AbilityTypeCooldownEntry cooldown;
        for ( int i = 0; i < this.Cooldowns.Length; i++ )
        {
            cooldown = this.Cooldowns[i];
            // Own cooldowns are rounded to two decimals so nearly equal values compare equal in
            // the grouping loop below and land in one group.
            cooldown.WorkingFloat = (float)System.Math.Round( cooldown.GetEffectiveCooldownFor( testEntity, this ), 2 );
            if ( cooldown.WorkingFloat > cooldownMax )
                cooldownMax = cooldown.WorkingFloat;
        }

        if ( RelatedItemCooldowns != null )
        {
            for ( int i = 0; i < RelatedItemCooldowns.Length; i++ )
            {
                cooldown = RelatedItemCooldowns[i];
                // Item cooldowns are compared as computed, without the rounding used above.
                cooldown.WorkingFloat = cooldown.GetEffectiveCooldownFor( testEntity, this );
                if ( cooldown.WorkingFloat > cooldownMax )
                    cooldownMax = cooldown.WorkingFloat;
            }
        }

        // Prints cooldowns in descending order of duration, one group per distinct value. Each
        // pass prints every cooldown equal to the current value, marks it -1 so it is not printed
        // again, and records the largest remaining value as the next target. The loop ends when
        // nothing positive is left, so zero cooldowns are never shown. Example: A 1.5, B 1.5, C
        // 0.75 prints "1.5: A, B" then "0.75: C".
        float nextMaxBelow = cooldownMax;
        float nextMaxBelowLastValue = 0;
        bool first = true;
        bool firstEver = true;
        for ( ; nextMaxBelow > 0; nextMaxBelow = nextMaxBelowLastValue )
        {
            nextMaxBelowLastValue = 0;
            first = true;
            for ( int i = 0; i < this.Cooldowns.Length; i++ )
            {
                cooldown = this.Cooldowns[i];
                if ( cooldown.WorkingFloat == nextMaxBelow )
                {
                    // The heading is written once, before the first group printed from either
                    // cooldown array.
                    if ( firstEver )
                    {
                        Buffer.Add( "\n[#999999]" ).Add( Language.Current.GetValue( "CharacterMenu_Items_BaseCooldown" ) ).Add( ":" );
                        firstEver = false;
                    }
                    if ( first )
                    {
                        // Format "0.0#" keeps one to two decimals: 2 prints as 2.0 and 0.75 as
                        // 0.75.
                        Buffer.Add( " [#fffc26]" ).Add( cooldown.WorkingFloat.ToString( "0.0#" ) ).Add( ": [#ffffff]" );
                        first = false;
                    }
                    else
                        Buffer.Add( ", " );
                    cooldown.WorkingFloat = -1;
                    Buffer.Add( Language.Current.GetValue( "CooldownType_Name_" + cooldown.CooldownType ) );
                }
                else
                {
                    if ( cooldown.WorkingFloat > nextMaxBelowLastValue )
                        nextMaxBelowLastValue = cooldown.WorkingFloat;
                }
            }

            // Item cooldowns join the same groups as the ability's own, so equal values from both
            // arrays share one label.
            if ( RelatedItemCooldowns != null )
            {
                for ( int i = 0; i < RelatedItemCooldowns.Length; i++ )
                {
                    cooldown = RelatedItemCooldowns[i];
                    if ( cooldown.WorkingFloat == nextMaxBelow )
                    {
                        if ( firstEver )
                        {
                            Buffer.Add( "\n[#999999]" ).Add( Language.Current.GetValue( "CharacterMenu_Items_BaseCooldown" ) ).Add( ":" );
                            firstEver = false;
                        }
                        if ( first )
                        {
                            Buffer.Add( " [#fffc26]" ).Add( cooldown.WorkingFloat.ToString( "0.0#" ) ).Add( ": [#ffffff]" );
                            first = false;
                        }
                        else
                            Buffer.Add( ", " );
                        cooldown.WorkingFloat = -1;
                        Buffer.Add( Language.Current.GetValue( "CooldownType_Name_" + cooldown.CooldownType ) );
                    }
                    else
                    {
                        if ( cooldown.WorkingFloat > nextMaxBelowLastValue )
                            nextMaxBelowLastValue = cooldown.WorkingFloat;
                    }
                }
            }
        }

        string descriptor = "";
        if ( this.Element != MagicElement.None )
        {
            MagicElementData data = MagicElementData.Lookup[(int)this.Element];
            descriptor = data.Name;
        }

        // Strength is computed for the current known tier; the next tier's strength is only
        // calculated when ForTier is higher.
        float effectiveAttackStrength = this.GetEffectiveAttackStrengthForEntity( testEntity, tier );
        if ( effectiveAttackStrength > 0 )
        {
            Buffer.Add( "\n[#999999]" ).Add( Language.Current.GetValue( "CharacterMenu_Items_MagicalPower" ) ).Add( ": [#ffffff]" ).Add( effectiveAttackStrength.ToString( "#,##0.#" ) );

            float effectiveAttackStrengthNext = effectiveAttackStrength;
            if ( ForTier > tier )
            {
                effectiveAttackStrengthNext = this.GetEffectiveAttackStrengthForEntity( testEntity, ForTier );
                if ( effectiveAttackStrengthNext != effectiveAttackStrength )
                    Buffer.Add( " => " ).Add( effectiveAttackStrengthNext.ToString( "#,##0.#" ) );
            }


            if ( descriptor != "" )
                Buffer.Add( " " ).Add( descriptor );

            if ( cooldownMax > 0 )
            {
                // Damage per second divides by the longest cooldown. Example: strength 300 with
                // longest cooldown 1.5 gives 200.
                float dps = effectiveAttackStrength / cooldownMax;
                Buffer.Add( "\n[#999999]" ).Add( Language.Current.GetValue( "CharacterMenu_Items_DamagePerSecond" ) ).Add( ": [#ffffff]" ).Add( ( dps ).ToString( "#,##0.#" ) );

                if ( effectiveAttackStrengthNext != effectiveAttackStrength )
                {
                    float dpsafter = effectiveAttackStrengthNext / cooldownMax;
                    if ( dpsafter != dps )
                        Buffer.Add( " => " ).Add( ( dpsafter ).ToString( "#,##0.#" ) );
                }

                if ( manaCost > 0 )
                {
                    // Example: strength 300 with mana cost 20 gives 15 damage per mana; the
                    // next-tier value reuses the same mana cost.
                    float dpm = effectiveAttackStrength / manaCost;
                    Buffer.Add( "[#999999], " ).Add( Language.Current.GetValue( "CharacterMenu_Items_DamagePerMana" ) ).Add( ": [#ffffff]" ).Add( ( dpm ).ToString( "#,##0.#" ) );
                    if ( effectiveAttackStrengthNext != effectiveAttackStrength )
                    {
                        float dpmafter = effectiveAttackStrengthNext / manaCost;
                        if ( dpmafter != dpm )
                            Buffer.Add( " => " ).Add( ( dpmafter ).ToString( "#,##0.#" ) );
                    }
                }
            }
        }

        // Only the three types with a duration in GetEffectiveSecondsEffectLasts reach this block;
        // others return 0.
        float baseSecondsTimeEffectLasts = this.GetEffectiveSecondsEffectLasts( tier );
        if ( baseSecondsTimeEffectLasts > 0 )
        {
            Buffer.Add( "\n[#999999]" ).Add( Language.Current.GetValue( "CharacterMenu_Items_EffectLasts" ) ).Add( ": [#ffffff]" );
            Configuration.ToVerySmallTimespanString( Buffer, baseSecondsTimeEffectLasts );
            if ( ForTier > tier )
            {
                float nextSecondsTimeEffectLasts = this.GetEffectiveSecondsEffectLasts( ForTier );
                if ( nextSecondsTimeEffectLasts != baseSecondsTimeEffectLasts )
                {
                    Buffer.Add( " => " );
                    Configuration.ToVerySmallTimespanString( Buffer, nextSecondsTimeEffectLasts );
                }
            }
        }
    }

    /// <summary>
    /// Returns one shared Ability per type, created on first request and reused after, so every
    /// caller gets the same instance.
    /// </summary>
    public static Ability GetNonSimReferenceInstanceFor( AbilityType AbilityType )
    {
        if ( AbilityTypeData.NonSimReferenceInstances[(int)AbilityType] == null )
            AbilityTypeData.NonSimReferenceInstances[(int)AbilityType] = Ability.Create( AbilityType );

        return AbilityTypeData.NonSimReferenceInstances[(int)AbilityType];
    }

    /// <summary>
    /// Base attack scaled by the tier table and healing bonus, with no entity multipliers.
    /// </summary>
    public float GetEffectiveAttackStrengthFromTier( int ForTierOfChunkOrContinent )
    {
        float baseValue = this.BaseAttack;
        return GetAttackStrengthMultiplierByTier( baseValue, ForTierOfChunkOrContinent );
    }
    
    public float GetEffectiveAttackStrengthForChunk( Chunk ForChunk )
    {
        // Reports a null chunk and returns 1 rather than throwing, so callers get a small usable
        // value.
        if ( ForChunk == null ) //still does happen
        {
            ZenmevelDebugging.TellTheDeveloper( "Null chunk passed to GetEffectiveAttackStrengthForChunk! " + this.RawType );
            return 1;
        }

        return this.GetEffectiveAttackStrengthFromTier( ForChunk.GetEffectiveChunkTier() );
    }

    /// <summary>
    /// Same as the chunk version, but the tier comes from the continent's current tier.
    /// </summary>
    public float GetEffectiveAttackStrengthForContinent( Continent ForContinent )
    {
        if ( ForContinent == null ) //still does happen
        {
            ZenmevelDebugging.TellTheDeveloper( "Null continent passed to GetEffectiveAttackStrengthForContinent! " + this.RawType );
            return 1;
        }

        return this.GetEffectiveAttackStrengthFromTier( ForContinent.GetCurrentContinentTier() );
    }

    /// <summary>
    /// Tier 1 leaves the tier table unchanged, so this is the base attack with only the healing
    /// bonus applied.
    /// </summary>
    public float GetFlatEffectiveAttackStrength()
    {
        return this.GetEffectiveAttackStrengthFromTier( 1 );
    }

    /// <summary>
    /// Attack strength for a specific user. A null entity gives 1. Unless the ability skips the
    /// entity's strength, a positive override power is returned as is, bypassing tier, element and
    /// behavior scaling. A negative tier is resolved from the entity: monsters use their chunk tier
    /// (1 with no chunk) and players use their continent tier (0 without an account).
    /// </summary>
    public float GetEffectiveAttackStrengthForEntity( GameEntity EntityUsingAbility, int ForTierOfSpell )
    {
        if ( EntityUsingAbility == null ) //still does happen
        {
            ZenmevelDebugging.TellTheDeveloper( "Null entity passed to GetEffectiveAttackStrengthForEntity! " + this.RawType );
            return 1;
        }

        float AttackPercentageForEntity = 1.0f;
        if ( !this.ShouldSkipEntitysAttackStrength )
        {
            if ( EntityUsingAbility.OverridingAttackPower > 0 )
                return EntityUsingAbility.OverridingAttackPower;

            // The entity's strength percentage multiplies the tier-scaled base; when skipped it
            // stays 1.
            AttackPercentageForEntity = EntityUsingAbility.GetEffectiveAttackStrengthPercentage( 0 );
        }
        if ( ForTierOfSpell < 0 )
        {
            if ( EntityUsingAbility.PlayerCharacterInstanceSubData == null )
            {
                if ( EntityUsingAbility.CurrentChunk != null )
                    ForTierOfSpell = EntityUsingAbility.CurrentChunk.GetEffectiveChunkTier();
                else
                    ForTierOfSpell = 1;
            }
            else
            {
                PlayerAccount pa = EntityUsingAbility.GetAssociatedPlayerAccount();
                if ( pa != null )
                    ForTierOfSpell = this.GetTierOnContinent( pa, pa.GetLocalContinentEvenIfNotInChunk() );
                else
                    ForTierOfSpell = 0;
            }
        }

        //also handle healing here
        float AttackStrengthMultFromTier = GetAttackStrengthMultiplierByTier( BaseAttack, ForTierOfSpell );
        float effectiveAttackPower = AttackStrengthMultFromTier * AttackPercentageForEntity;
        // The element multiplier lets entities deal more or less of this ability's element.
        if ( EntityUsingAbility != null )
            effectiveAttackPower *= EntityUsingAbility.GetEffectiveOutgoingDamageMultiplierForElement( this.Element );

        // Only non-player actors with behavior patterns get the pattern power bonus.
        if ( EntityUsingAbility.TypeData.ActorSubData != null && EntityUsingAbility.TypeData.ActorSubData.BehaviorPatterns != null &&
            EntityUsingAbility.PlayerCharacterInstanceSubData == null )
        {
            float extra = 1.0f;
            BehaviorPattern pattern;
            // Takes the highest melee or ranged power among patterns using this ability. Because
            // the start is 1.0, powers below 1 never reduce damage. Example: patterns with 1.5 and
            // 2 give a multiplier of 2.
            for ( int i = 0; i < EntityUsingAbility.TypeData.ActorSubData.BehaviorPatterns.Count; i++ )
            {
                pattern = EntityUsingAbility.TypeData.ActorSubData.BehaviorPatterns[i];
                if ( pattern.MeleeAttack != null && pattern.MeleeAttack.RawType == this.RawType )
                {
                    if ( pattern.MeleeAttackPower > extra )
                        extra = pattern.MeleeAttackPower;
                }
                if ( pattern.RangedAttack != null && pattern.RangedAttack.RawType == this.RawType )
                {
                    if ( pattern.RangedAttackPower > extra )
                        extra = pattern.RangedAttackPower;
                }
            }
            effectiveAttackPower *= extra;
        }
        return effectiveAttackPower;
    }

    /// <summary>
    /// Returns the scaled amount, not a multiplier. Attack tiers grow by about 1.5 times per step;
    /// tiers outside 1 to 10, including 0, leave the amount unchanged. Example: base 40 at tier 3
    /// gives 90.
    /// </summary>
    private float GetAttackStrengthMultiplierByTier( float amount, int ForTier )
    {
        switch ( this.AttackPowerTierType )
        {
            case TieredStatType.AttackPower_DoesNotChangeWithTier:
                break;
            case TieredStatType.AttackPower_IncreasesWithTier:
                switch ( ForTier )
                {
                    case 1: break;
                    case 2: amount *= 1.5f; break;
                    case 3: amount *= 2.25f; break;
                    case 4: amount *= 3.375f; break;
                    case 5: amount *= 5.063f; break;
                    case 6: amount *= 7.5945f; break;
                    case 7: amount *= 11.3916f; break;
                    case 8: amount *= 17.0876f; break;
                    case 9: amount *= 25.6314f; break;
                    case 10: amount *= 38.4472f; break;
                }
                break;
        }

        // Healing-style abilities are then scaled by difficulty, from 5 times on d1 down to 0.6
        // times on d7, with d5 unchanged. Example: 90 on d1 gives 450.
        if ( this.GetsHealingStyleBonus )
        {
            switch ( World.Instance.CombatDifficulty )
            {
                case CombatDifficultyLevel.d1_Featherweight:
                    amount *= 5f;
                    break;
                case CombatDifficultyLevel.d2_Apprentice:
                    amount *= 3f;
                    break;
                case CombatDifficultyLevel.d3_Adept:
                    amount *= 2f;
                    break;
                case CombatDifficultyLevel.d4_Skilled:
                    amount *= 1.5f;
                    break;
                case CombatDifficultyLevel.d5_Hero:
                    break;
                case CombatDifficultyLevel.d6_MasterHero:
                    amount *= 0.8f;
                    break;
                case CombatDifficultyLevel.d7_TheChosenOne:
                    amount *= 0.6f;
                    break;
            }
        }

        return amount;
    }

    /// <summary>
    /// Linear search over this ability's cooldowns; Cooldowns must be non-null.
    /// </summary>
    public bool GetHasCooldownOfType( CooldownType CooldownType )
    {
        AbilityTypeCooldownEntry cooldown;
        for ( int i = 0; i < this.Cooldowns.Length; i++ )
        {
            cooldown = this.Cooldowns[i];
            if ( cooldown.CooldownType == CooldownType )
                return true;
        }
        return false;
    }

    /// <summary>
    /// Chooses how a stat scales with tier; the mana kinds are read by GetManaCostInner and the
    /// attack kinds by GetAttackStrengthMultiplierByTier.
    /// </summary>
    private enum TieredStatType
    {
        Mana_DoesNotChangeWithTier,
        Mana_DecreasesWithTier,

        AttackPower_IncreasesWithTier,
        AttackPower_DoesNotChangeWithTier,
    }
}
