using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stores data about the types of inventory items, and builds the static Lookup for them, one entry
/// per InventoryItemType. Names come from the language file ("InventoryItemType_Name_" plus the
/// type); icons from "ItemIcons/" plus the type, and for commodities and raw gems from the icon of
/// each material.
/// </summary>
public class InventoryItemTypeData
{
    public static InventoryItemTypeData[] Lookup = new InventoryItemTypeData[ (int)InventoryItemType.Length ];
    private static bool HasInitialized = false;

    /// <summary>
    /// Bag entities that dropped items go into; the drop picks one of them at random, so this is
    /// never empty.
    /// </summary>
    public static readonly GameEntityType[] PlayerItemBags = new GameEntityType[] { GameEntityType.PlayerItemBag, GameEntityType.PlayerItemBagB, GameEntityType.PlayerItemBagC };
    public static readonly GameEntityType[] FirstPassSettlementEntityTypes = new GameEntityType[] { GameEntityType.DifficultyShrine };
    public static readonly GameEntityType[] SecondPassSettlementEntityTypes = new GameEntityType[0];
    public static readonly GameEntityType[] PrimaryWorkbenchEntityTypes = new GameEntityType[] { GameEntityType.WorkbenchSpellgem };
    public static readonly GameEntityType[] SecondaryWorkbenchEntityTypes = new GameEntityType[0];
    /// <summary>
    /// Item types the supplies menu recommends keeping: those with a high or low priority count.
    /// </summary>
    public static readonly List<InventoryItemTypeData> SupplyItems = new List<InventoryItemTypeData>();
    /// <summary>
    /// The corner mark drawn on an enchant's icon, per EnchantRarity; Common has none.
    /// </summary>
    public static readonly IGameImage[] RarityNicheIconByRarity = new IGameImage[ (int)EnchantRarity.Length ];

    public readonly InventoryItemType Type;
    public InventoryItemCategory Category = InventoryItemCategory.None;
    /// <summary>
    /// For commodities and raw gems this is a format string that takes the material's name.
    /// </summary>
    public string Name = "";
    public GameImage BaseIcon = null;
    public OtherAnimator[] IconAnimatorsByBaseMaterial = null;

    public bool IsEquippable = false;
    public EquipmentSlotType MayBeEquippedInSlotType = EquipmentSlotType.None;
    public bool CanHaveSockets = false;
    public bool CanUseSpellGemInSocket = false;
    public bool ShouldDisplayInventoryQuantityOfAssociatedItemOnAbilityBar = false;
    public AbilityTypeCooldownEntry[] ItemSpecificCooldowns = null;

    public UnlockConditionType MustBeUnlockedBy = UnlockConditionType.None;
    public int ChanceOutOf100OfBeingAvailableWhenEligible = 100;

    public readonly List<OngoingConditionType> EnchantGeneration_MandatoryOngoingConditionTypes = new List<OngoingConditionType>();
    public readonly List<OngoingConditionType> EnchantGeneration_NormalOptionalOngoingConditionTypes = new List<OngoingConditionType>();
    public readonly List<OngoingConditionType> EnchantGeneration_EliteOptionalOngoingConditionTypes = new List<OngoingConditionType>();
    /// <summary>
    /// Index 1 is the base quality; each tier above it allows one more bonus effect. The entry at a
    /// tier is the condition that unlocks it (None: always available).
    /// </summary>
    private UnlockConditionType[] QualityTierUnlocks = new UnlockConditionType[] { UnlockConditionType.None, UnlockConditionType.None };

    public int NumberOfHighPrioritySupplyItemsToHave = 0;
    public int NumberOfLowPrioritySupplyItemsToHave = 0;
    public string SupplyDescription = "";

    public InventoryItemTypeData( InventoryItemType Type )
    {
        this.Type = Type;
        switch ( Type )
        {
            case InventoryItemType.None:
                return;
            case InventoryItemType.DeployableItem:
                Category = InventoryItemCategory.Deployable;
                ShouldDisplayInventoryQuantityOfAssociatedItemOnAbilityBar = true;
                break;
            case InventoryItemType.Commodity:
            case InventoryItemType.RawGem:
            case InventoryItemType.DeprecatedDoNotRemove_RawGemDust:
            case InventoryItemType.AugmentGem:
                Category = InventoryItemCategory.Commodities;
                break;
            case InventoryItemType.SpellGem:
                Category = InventoryItemCategory.SpellGems;
                CanHaveSockets = true;
                CanUseSpellGemInSocket = true;
                break;
            case InventoryItemType.GrowGem:
                Category = InventoryItemCategory.GrowGems;
                ShouldDisplayInventoryQuantityOfAssociatedItemOnAbilityBar = true;
                break;
            case InventoryItemType.Crest:
                Category = InventoryItemCategory.Crests;
                CanHaveSockets = true;
                break;
            case InventoryItemType.SpellshapingGem:
                Category = InventoryItemCategory.SpellshapingGems;
                break;
            case InventoryItemType.SpellScroll:
            case InventoryItemType.SingleUseAbilityObject:
                Category = InventoryItemCategory.SpellScrolls;
                ShouldDisplayInventoryQuantityOfAssociatedItemOnAbilityBar = true;
                break;
            case InventoryItemType.InfiniteAbilityObject:
                Category = InventoryItemCategory.SpellScrolls;
                break;
            case InventoryItemType.DeprecatedDoNotRemove_PlaceableBuildingItem:
                Category = InventoryItemCategory.PlaceableBuilding;
                break;
            default:
                SetEnchant( GetEnchantSlot( Type ) );
                break;
        }

        Name = Language.Current.GetValue( "InventoryItemType_Name_" + Type );
        if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerServer )
            BaseIcon = Game.Instance.LoadImage( "ItemIcons/" + Type, 32, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );

        IconAnimatorsByBaseMaterial = new OtherAnimator[ (int)MaterialType.Length ];
        bool iconPerMaterial = Type == InventoryItemType.Commodity || Type == InventoryItemType.RawGem;
        OtherAnimator baseAnimator = BaseIcon == null ? null : OtherAnimator.Create( BaseIcon );
        for ( int i = 0; i < IconAnimatorsByBaseMaterial.Length; i++ )
        {
            if ( iconPerMaterial && i != (int)MaterialType.None && Game.Instance.ProcessMode != ProcessMode.MultiplayerServer )
                IconAnimatorsByBaseMaterial[ i ] = OtherAnimator.Create( Game.Instance.LoadImage( "ItemIcons/MaterialIcon_" + (MaterialType)i, 32, CompressionType.OptionalCompressed, TextureWrapMode.Clamp ) );
            else
                IconAnimatorsByBaseMaterial[ i ] = baseAnimator;
        }
    }

    private void SetEnchant( EquipmentSlotType Slot )
    {
        Category = InventoryItemCategory.Enchants;
        IsEquippable = true;
        MayBeEquippedInSlotType = Slot;
        switch ( Type )
        {
            case InventoryItemType.LightEmittingEnchant:
            case InventoryItemType.MidsizeLightEmittingEnchant:
                EnchantGeneration_MandatoryOngoingConditionTypes.Add( OngoingConditionType.LightEmittingEnchant_Torso_1 );
                break;
            case InventoryItemType.OutgoingDamageIncreasingEnchant:
                EnchantGeneration_MandatoryOngoingConditionTypes.Add( OngoingConditionType.OutgoingDamageIncrease_RightArm_10 );
                break;
        }
        if ( Type == InventoryItemType.LightEmittingEnchant )
        {
            NumberOfHighPrioritySupplyItemsToHave = 1;
            SupplyDescription = Language.Current.GetValue( "InventoryItemType_SupplyDesc_" + Type );
        }
    }

    /// <summary>
    /// Seekers name their slot; otherwise movement enchants go on the legs, outgoing-damage and shot
    /// enchants on the right arm, magic and detection enchants on the head, the risk taker on the
    /// left arm, and protection and light on the torso.
    /// </summary>
    private static EquipmentSlotType GetEnchantSlot( InventoryItemType Type )
    {
        switch ( Type )
        {
            case InventoryItemType.JumpIncreasingEnchant:
            case InventoryItemType.MovementIncreasingEnchant:
            case InventoryItemType.FeatherweightEnchant:
            case InventoryItemType.StoneLegsEnchant:
            case InventoryItemType.PowerslideEnchant:
            case InventoryItemType.DoubleJumpEnchant:
            case InventoryItemType.TripleJumpEnchant:
            case InventoryItemType.LegsSeekerEnchant:
                return EquipmentSlotType.Legs;
            case InventoryItemType.OutgoingDamageIncreasingEnchant:
            case InventoryItemType.ShotSpeedIncreasingEnchant:
            case InventoryItemType.OutgoingRedFireDamageIncreasingEnchant:
            case InventoryItemType.OutgoingGreenEarthDamageIncreasingEnchant:
            case InventoryItemType.OutgoingBlueWaterDamageIncreasingEnchant:
            case InventoryItemType.OutgoingYellowAirDamageIncreasingEnchant:
            case InventoryItemType.OutgoingWhiteLightDamageIncreasingEnchant:
            case InventoryItemType.OutgoingPurpleEntropyDamageIncreasingEnchant:
            case InventoryItemType.RightArmSeekerEnchant:
                return EquipmentSlotType.RightArm;
            case InventoryItemType.RisktakerEnchant:
            case InventoryItemType.LeftArmSeekerEnchant:
                return EquipmentSlotType.LeftArm;
            case InventoryItemType.ManaCostReducingEnchant:
            case InventoryItemType.CooldownDecreasingEnchant:
            case InventoryItemType.MinorCloakOfShadowsEnchant:
            case InventoryItemType.Diluter2Enchant:
            case InventoryItemType.Diluter3Enchant:
            case InventoryItemType.Diluter4Enchant:
            case InventoryItemType.RedFireSeekerEnchant:
            case InventoryItemType.GreenEarthSeekerEnchant:
            case InventoryItemType.BlueWaterSeekerEnchant:
            case InventoryItemType.YellowAirSeekerEnchant:
            case InventoryItemType.WhiteLightSeekerEnchant:
            case InventoryItemType.PurpleEntropySeekerEnchant:
            case InventoryItemType.HeadSeekerEnchant:
                return EquipmentSlotType.Head;
            default:
                return EquipmentSlotType.Torso;
        }
    }

    public static void Initialize()
    {
        if ( HasInitialized )
            return;
        HasInitialized = true;
        for ( InventoryItemType type = InventoryItemType.None; type < InventoryItemType.Length; type++ )
        {
            InventoryItemTypeData data = new InventoryItemTypeData( type );
            Lookup[ (int)type ] = data;
            if ( data.NumberOfHighPrioritySupplyItemsToHave > 0 || data.NumberOfLowPrioritySupplyItemsToHave > 0 )
                SupplyItems.Add( data );
        }
        if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerServer )
        {
            for ( EnchantRarity rarity = EnchantRarity.Uncommon; rarity < EnchantRarity.Length; rarity++ )
                RarityNicheIconByRarity[ (int)rarity ] = Game.Instance.LoadImage( "ItemIcons/RarityNiche_" + rarity, 32, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
        }
    }

    /// <summary>
    /// Advances animated item icons. Does nothing before Initialize or on a multiplayer server.
    /// </summary>
    public static void UpdateAnimators()
    {
        if ( !HasInitialized || Game.Instance.ProcessMode == ProcessMode.MultiplayerServer )
            return;
        for ( int i = 0; i < Lookup.Length; i++ )
        {
            OtherAnimator[] animators = Lookup[ i ].IconAnimatorsByBaseMaterial;
            if ( animators == null )
                continue;
            OtherAnimator last = null;
            for ( int j = 0; j < animators.Length; j++ )
            {
                if ( animators[ j ] == null || animators[ j ] == last )
                    continue;
                last = animators[ j ];
                last.UpdateNonSim();
            }
        }
    }

    public int GetEffectiveChanceOutOf100OfBeingAvailableWhenEligible( PlayerAccount ForPlayerAccount )
    {
        return ChanceOutOf100OfBeingAvailableWhenEligible;
    }

    public int GetMaxQualityTier()
    {
        return QualityTierUnlocks.Length - 1;
    }

    /// <summary>
    /// The highest quality tier whose unlock has happened, counting up from the base tier and
    /// stopping at the first locked one.
    /// </summary>
    public int GetEffectiveQualityTierFor( PlayerAccount ForPlayerAccount )
    {
        int tier = 1;
        while ( tier < GetMaxQualityTier()
            && ( QualityTierUnlocks[ tier + 1 ] == UnlockConditionType.None || World.Instance.GetIsConditionUnlocked( QualityTierUnlocks[ tier + 1 ] ) ) )
            tier++;
        return tier;
    }

    /// <summary>
    /// The quality tier that the given condition unlocks, or 0 when it unlocks none.
    /// </summary>
    public int GetQualityTierThatRequiresUnlock( UnlockConditionType Condition )
    {
        if ( Condition == UnlockConditionType.None )
            return 0;
        for ( int tier = 1; tier < QualityTierUnlocks.Length; tier++ )
        {
            if ( QualityTierUnlocks[ tier ] == Condition )
                return tier;
        }
        return 0;
    }

    /// <summary>
    /// Rarity grows with the bonus effects beyond the mandatory ones: none is Common, then
    /// Uncommon, Rare and Epic; any elite effect makes it Legendary.
    /// </summary>
    public EnchantRarity GetEffectiveEnchantRarity( List<OngoingConditionType> ActualConditionTypes )
    {
        if ( ActualConditionTypes == null )
            return EnchantRarity.Common;
        int bonusEffects = 0;
        for ( int i = 0; i < ActualConditionTypes.Count; i++ )
        {
            OngoingConditionType condition = ActualConditionTypes[ i ];
            if ( EnchantGeneration_EliteOptionalOngoingConditionTypes.Contains( condition ) )
                return EnchantRarity.Legendary;
            if ( !EnchantGeneration_MandatoryOngoingConditionTypes.Contains( condition ) )
                bonusEffects++;
        }
        if ( bonusEffects >= 3 )
            return EnchantRarity.Epic;
        return (EnchantRarity)bonusEffects;
    }
}
