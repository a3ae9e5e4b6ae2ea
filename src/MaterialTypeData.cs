/*
 * Builds one static data record per material enum value and holds it for lookup. Each record
 * carries the material's class, sort order, unlock condition, minimum drop tier, per-region drop
 * amounts, icon, and localized name and description. Initialize runs the constructor once for
 * every value, stores each record in Lookup by its integer value, and collects and sorts the
 * settlement stockpile materials; the constructor itself adds arcane ingredients to
 * AllArcaneIngredientTypes. The constructor reads RegionTypeData.Lookup, Language.Current and
 * Game.Instance, so those must be ready before Initialize runs. Query methods check the current
 * world's unlock state, and FillWorkingMaterialTypeDatas writes its result into one shared static
 * list.
 */
using System;
using System.Collections.Generic;

public class MaterialTypeData
{
		/// <summary>
		/// Enum value this record describes; it also indexes the icon animator arrays in
		/// GetStaticIcon and is the key searched for in region shard and vein lists.
		/// </summary>
		public MaterialType Type;
		/// <summary>
		/// Stays NotYetSet only if no constructor switch assigns a class; the constructor then
		/// reports the material to the developer.
		/// </summary>
		public MaterialClass Class = MaterialClass.NotYetSet;
		/// <summary>
		/// Localized display name, set only for types that get a name and description; placeholder
		/// types keep null here.
		/// </summary>
		private string Name;
		public string Description;
		/// <summary>
		/// Set by the constructor for the six gem types; it selects the RawGem icon source and adds
		/// the "found only in" region list to the description.
		/// </summary>
		public bool IsRawGem = false;
		public bool IsConsciousnessShard = false;
		/// <summary>
		/// In the shown code only tier orbs clear this flag.
		/// </summary>
		public bool IsAutomaticallyCopiedToHigherCraftingTiers = true;
		public bool IsUsedForSettlementCostsOnly = false;
		public bool IsUsedForCrafting = false;
		/// <summary>
		/// Below this tier GetArcaneIngredientUnlockAmountForRegionTypeAndTier returns 0; the
		/// arcane description also prints this tier, raised to at least 1.
		/// </summary>
		public int MinimumTierForBeingDropped = 0;
		/// <summary>
		/// None counts as always unlocked and ImpossibleToUnlock as never unlocked; any other
		/// condition is asked of the current world.
		/// </summary>
		public UnlockConditionType MustBeUnlockedBy = UnlockConditionType.None;
		/// <summary>
		/// When true, a locked material shows no unlock condition in its second line or
		/// description; in the shown code only tier orbs set it.
		/// </summary>
		public bool SuppressShowingUnlockConditionToPlayer = false;
		public bool IsTierOrb = false;
		public bool WorkingBool = false;
		public int WorkingInt = 0;
		/// <summary>
		/// The default of 10000 is larger than every value the constructor assigns (1 to 1200), so
		/// materials without a sort case come last after FillWorkingMaterialTypeDatas sorts.
		/// </summary>
		public int SortIndex = 10000;
		/// <summary>
		/// GetStaticIcon returns this before looking at any animator; only consciousness shards
		/// load one here.
		/// </summary>
		public IGameImage StaticAlternateIcon = null;
		/// <summary>
		/// Set for every material whose final class is CommonIngredient, ArcaneIngredient or
		/// BuildingMaterial; Initialize puts those records in the settlement stockpile list.
		/// </summary>
		public bool IsMaterialThatCanOnlyBePutInTheSettlementStockpileForCrafting = false;
		public bool LoadImagesImmediatelyAndNeverUnload = false;

		/// <summary>
		/// Amount used for any region not in the per-region list, and for all regions when the list
		/// is null; a value of 0 makes the description say there is no chance anywhere.
		/// </summary>
		public int BaseArcaneIngredientUnlockAmount = 5;
		/// <summary>
		/// Null until SetArcaneIngredientUnlocksByRegionType is called; after each call it is
		/// sorted by amount descending, then by region name.
		/// </summary>
		public List<RefPair<RegionTypeData, int>> ArcaneIngredientUnlocksByRegionType = null;
		/// <summary>
		/// Appends the given pairs, creating the list on the first call, and re-sorts the whole
		/// list. Example: Sunstone passes LavaFlats 30, JunkyardCrates 70, Desert 100, which end up
		/// ordered Desert 100, JunkyardCrates 70, LavaFlats 30. The sort reads each region's Name,
		/// so RegionTypeData.Lookup must already hold a record for every region passed.
		/// </summary>
		public void SetArcaneIngredientUnlocksByRegionType( params RefPair<RegionType, int>[] Refs )
		{
				if ( ArcaneIngredientUnlocksByRegionType == null )
						ArcaneIngredientUnlocksByRegionType = new List<RefPair<RegionTypeData, int>>();
				foreach ( RefPair<RegionType, int> a in Refs )
				{
						// Turns each region enum into its RegionTypeData record by integer index.
						ArcaneIngredientUnlocksByRegionType.Add( RefPair<RegionTypeData, int>.Create( RegionTypeData.Lookup[ (int)a.LeftItem ], a.RightItem ) );
				}
				// Higher amounts come first; equal amounts fall back to ascending region name.
				// Example: Moonstone's two 90 entries come first in name order, followed by its
				// two 50 entries in name order.
				ArcaneIngredientUnlocksByRegionType.Sort( delegate( RefPair<RegionTypeData, int> t1, RefPair<RegionTypeData, int> t2 )
				{
						int comparison = t2.RightItem.CompareTo( t1.RightItem );
						if ( comparison != 0 )
								return comparison;
						return t1.LeftItem.Name.CompareTo( t2.LeftItem.Name );
				} );
		}
		/// <summary>
		/// Returns 0 when the tier is below the minimum drop tier or the material is locked,
		/// otherwise the region's listed amount or the base amount. Example: Moonstone at tier 1
		/// gives 0; at tier 2 once unlocked it gives 90 in IceAgeSnowyPlains and the base 5 in
		/// Desert. An explicit 0 entry overrides the base, so Magma in IceAgeSnowyPlains gives 0
		/// and not 5.
		/// </summary>
		public int GetArcaneIngredientUnlockAmountForRegionTypeAndTier( RegionType RegionType, int ForTier )
		{
				if ( ForTier < MinimumTierForBeingDropped )
						return 0;
				if ( !this.GetHasBeenUnlockedInCurrentWorld() )
						return 0;
				if ( ArcaneIngredientUnlocksByRegionType == null )
						return BaseArcaneIngredientUnlockAmount;
				// Linear search in sorted order; the first entry whose region matches wins.
				foreach ( RefPair<RegionTypeData, int> a in ArcaneIngredientUnlocksByRegionType )
				{
						if ( a.LeftItem.Type == RegionType )
								return a.RightItem;
				}
				return BaseArcaneIngredientUnlockAmount;
		}
		/// <summary>
		/// Returns an empty list for non-shard materials. Otherwise it scans every region record,
		/// keeps regions whose shard list holds this type together with that type's total count
		/// there, and sorts them the same way as the arcane region list.
		/// </summary>
		public List<RefPair<RegionTypeData, int>> CalculateConsciousnessShardAmountsByRegionType()
		{
				List<RefPair<RegionTypeData, int>> amounts = new List<RefPair<RegionTypeData, int>>();
				if ( !IsConsciousnessShard )
						return amounts;
				RegionTypeData[] lookup = RegionTypeData.Lookup;
				for ( int i = 0; i < lookup.Length; i++ )
				{
						RegionTypeData regionTypeData = lookup[ i ];
						// Skips empty Lookup slots and regions that have no shard list.
						if ( regionTypeData != null && regionTypeData.ConsciousnessShards != null )
						{
								if ( regionTypeData.ConsciousnessShards.GetHasItem( this.Type ) )
										amounts.Add( new RefPair<RegionTypeData, int>( regionTypeData, regionTypeData.ConsciousnessShards.GetTotalCountOfItemInListHasItem( this.Type ) ) );
						}
				}
				amounts.Sort( delegate( RefPair<RegionTypeData, int> t1, RefPair<RegionTypeData, int> t2 )
				{
						int comparison = t2.RightItem.CompareTo( t1.RightItem );
						if ( comparison != 0 )
								return comparison;
						return t1.LeftItem.Name.CompareTo( t2.LeftItem.Name );
				} );
				return amounts;
		}
		/// <summary>
		/// Maps the gem to its vein entity type, then runs the same region scan and sort as the
		/// shard method over each region's gem veins. Returns an empty list for non-gems.
		/// </summary>
		public List<RefPair<RegionTypeData, int>> CalculateRawGemAmountsByRegionType()
		{
				List<RefPair<RegionTypeData, int>> amounts = new List<RefPair<RegionTypeData, int>>();
				if ( !IsRawGem )
						return amounts;
				// Stays None for a type that is not one of the six listed gems, and the scan then
				// searches for None.
				GameEntityType gameEntityType = GameEntityType.None;
				switch ( this.Type )
				{
						case MaterialType.RedRuby:
								gameEntityType = GameEntityType.RedRubyVein;
								break;
						case MaterialType.BlueSapphire:
								gameEntityType = GameEntityType.BlueSapphireVein;
								break;
						case MaterialType.YellowCitrine:
								gameEntityType = GameEntityType.YellowCitrineVein;
								break;
						case MaterialType.WhiteOpal:
								gameEntityType = GameEntityType.WhiteOpalVein;
								break;
						case MaterialType.GreenJade:
								gameEntityType = GameEntityType.GreenJadeVein;
								break;
						case MaterialType.PurpleDispersia:
								gameEntityType = GameEntityType.PurpleDispersiaVein;
								break;
				}
				RegionTypeData[] lookup = RegionTypeData.Lookup;
				for ( int i = 0; i < lookup.Length; i++ )
				{
						RegionTypeData regionTypeData = lookup[ i ];
						if ( regionTypeData != null && regionTypeData.GemVeins != null )
						{
								if ( regionTypeData.GemVeins.GetHasItem( gameEntityType ) )
										amounts.Add( new RefPair<RegionTypeData, int>( regionTypeData, regionTypeData.GemVeins.GetTotalCountOfItemInListHasItem( gameEntityType ) ) );
						}
				}
				amounts.Sort( delegate( RefPair<RegionTypeData, int> t1, RefPair<RegionTypeData, int> t2 )
				{
						int comparison = t2.RightItem.CompareTo( t1.RightItem );
						if ( comparison != 0 )
								return comparison;
						return t1.LeftItem.Name.CompareTo( t2.LeftItem.Name );
				} );
				return amounts;
		}
		/// <summary>
		/// Runs three switches in sequence: placeholder/gem/shard setup, then sort index and class,
		/// then unlock, tier and region data. Flags that depend on the final class come after the
		/// second switch, and the description comes last because it reads the fields set earlier.
		/// The steps cannot be reordered freely: the stockpile flag needs the final class, and the
		/// description needs the region list and minimum tier.
		/// </summary>
		public MaterialTypeData( MaterialType Type )
		{
				this.Type = Type;
				// Cleared for placeholder types, which then skip localization and keep a null Name
				// and Description.
				bool hasNameAndDescription = true;
				switch ( this.Type )
				{
						// Placeholder values get class None, so they avoid the NotYetSet warning
						// and stay out of the stockpile and arcane lists.
						case MaterialType.None:
						case MaterialType.DeprecatedDoNotRemove_MemoryCrystal:
						case MaterialType.Unused:
						case MaterialType.Length:
								hasNameAndDescription = false;
								this.Class = MaterialClass.None;
								break;
						case MaterialType.RedRuby:
						case MaterialType.BlueSapphire:
						case MaterialType.YellowCitrine:
						case MaterialType.WhiteOpal:
						case MaterialType.GreenJade:
						case MaterialType.PurpleDispersia:
								this.Class = MaterialClass.CommonIngredient;
								this.IsRawGem = true;
								break;
						// Shards load their own icon at construction, and their BuildingMaterial
						// class later also marks them as used for settlement costs only.
						case MaterialType.ConsciousnessShardYellow:
						case MaterialType.ConsciousnessShardPurple:
						case MaterialType.ConsciousnessShardGreen:
						case MaterialType.ConsciousnessShardRed:
						case MaterialType.ConsciousnessShardWhite:
						case MaterialType.ConsciousnessShardBlue:
								this.StaticAlternateIcon = Game.Instance.LoadImage( "ItemIcons/MaterialIcon_" + this.Type.ToString(), 32, CompressionType.OptionalCompressed, UnityEngine.TextureWrapMode.Clamp );
								this.Class = MaterialClass.BuildingMaterial;
								this.LoadImagesImmediatelyAndNeverUnload = true;
								this.IsConsciousnessShard = true;
								break;
				}
				// Sets SortIndex, and for most non-gem materials also the class. Gems and shards
				// keep the class from the first switch because they have no class assignment here.
				switch ( this.Type )
				{
						case MaterialType.RedRuby:
								this.SortIndex = 1;
								break;
						case MaterialType.WhiteOpal:
								this.SortIndex = 2;
								break;
						case MaterialType.GreenJade:
								this.SortIndex = 3;
								break;
						case MaterialType.BlueSapphire:
								this.SortIndex = 4;
								break;
						case MaterialType.YellowCitrine:
								this.SortIndex = 5;
								break;
						case MaterialType.PurpleDispersia:
								this.SortIndex = 6;
								break;
						// Tier orbs become arcane ingredients that can never be unlocked and hide
						// that condition; IsTierOrb keeps them out of the generic arcane
						// description.
						case MaterialType.Tier2Orb:
						case MaterialType.Tier3Orb:
						case MaterialType.Tier4Orb:
						case MaterialType.Tier5Orb:
								this.SortIndex = 10;
								this.IsAutomaticallyCopiedToHigherCraftingTiers = false;
								this.IsUsedForCrafting = true;
								this.Class = MaterialClass.ArcaneIngredient;
								this.MustBeUnlockedBy = UnlockConditionType.ImpossibleToUnlock;
								this.SuppressShowingUnlockConditionToPlayer = true;
								this.IsTierOrb = true;
								break;
						case MaterialType.Granite:
						case MaterialType.CedarLogs:
								this.SortIndex = 1200;
								this.Class = MaterialClass.BuildingMaterial;
								break;
						case MaterialType.QuartzRock:
						case MaterialType.CopperIngot:
						case MaterialType.IronIngot:
						case MaterialType.Coral:
						case MaterialType.Cherry:
						case MaterialType.Plum:
						case MaterialType.Walnut:
						case MaterialType.Lumber:
						case MaterialType.Clay:
						case MaterialType.IronOre:
						case MaterialType.CopperOre:
						case MaterialType.Linen:
								this.SortIndex = 400;
								this.Class = MaterialClass.CommonIngredient;
								break;
						case MaterialType.Paper:
						case MaterialType.Papyrus:
						case MaterialType.Books:
						case MaterialType.Furniture:
						case MaterialType.Moonstone:
						case MaterialType.Sunstone:
						case MaterialType.StoneBlock:
						case MaterialType.Pottery:
						case MaterialType.Brick:
						case MaterialType.Sand:
						case MaterialType.SteelIngot:
						case MaterialType.Glass:
						case MaterialType.CatsEye:
						case MaterialType.UmbraEmber:
						case MaterialType.EarthEssence:
						case MaterialType.Magma:
						case MaterialType.RainbowCarapace:
						case MaterialType.WelkinGel:
						case MaterialType.PyreGel:
						case MaterialType.SeaEssence:
						case MaterialType.Wheat:
						case MaterialType.Flax:
						case MaterialType.Broccoli:
						case MaterialType.LinenClothing:
						case MaterialType.DeepMagma:
						case MaterialType.OldGrowthExtract:
						case MaterialType.PlutoidShard:
						case MaterialType.CharredAmber:
						case MaterialType.DeepSeaEssence:
						case MaterialType.StoneTablet:
						case MaterialType.WhiteWitchHair:
						case MaterialType.Mud:
						case MaterialType.CometShard:
						case MaterialType.UmbraMicroVortex:
								this.SortIndex = 800;
								this.Class = MaterialClass.ArcaneIngredient;
								break;
				}
				// Must follow both class-setting switches so that it sees the final class.
				switch ( this.Class )
				{
						case MaterialClass.CommonIngredient:
						case MaterialClass.ArcaneIngredient:
						case MaterialClass.BuildingMaterial:
								this.IsMaterialThatCanOnlyBePutInTheSettlementStockpileForCrafting = true;
								break;
				}
				if ( this.Class == MaterialClass.BuildingMaterial )
						this.IsUsedForSettlementCostsOnly = true;
				// Assigns unlock conditions, drop tiers and region amounts. QuartzRock has an
				// empty case, so it keeps the default None and is always unlocked.
				switch ( this.Type )
				{
						case MaterialType.QuartzRock:
								break;
						case MaterialType.CopperOre:
								this.MustBeUnlockedBy = UnlockConditionType.ReachDepthInRegionType_Desert_2;
								break;
						case MaterialType.CopperIngot:
								this.MustBeUnlockedBy = UnlockConditionType.ReachDepthInRegionType_Desert_4;
								break;
						case MaterialType.Cherry:
								this.MustBeUnlockedBy = UnlockConditionType.DestroyAll_Grasslands_2;
								break;
						case MaterialType.IronOre:
								this.MustBeUnlockedBy = UnlockConditionType.ReachDepthInRegionType_SmallTown_2;
								break;
						case MaterialType.IronIngot:
								this.MustBeUnlockedBy = UnlockConditionType.ReachDepthInRegionType_SmallTown_4;
								break;
						case MaterialType.Plum:
								this.MustBeUnlockedBy = UnlockConditionType.DestroyAll_SmallTown_3;
								break;
						case MaterialType.Coral:
								this.MustBeUnlockedBy = UnlockConditionType.ReachDepthInRegionType_OceanShallows_3;
								break;
						case MaterialType.Clay:
								this.MustBeUnlockedBy = UnlockConditionType.FindStashIn_Townhouse_Tier1;
								break;
						case MaterialType.Lumber:
								this.MinimumTierForBeingDropped = 3;
								break;
						case MaterialType.Linen:
								this.MinimumTierForBeingDropped = 4;
								break;
						case MaterialType.Sunstone:
								this.MustBeUnlockedBy = UnlockConditionType.FindStashIn_Pyramid_Tier4;
								this.MinimumTierForBeingDropped = 3;
								this.SetArcaneIngredientUnlocksByRegionType( RefPair<RegionType, int>.Create( RegionType.LavaFlats, 30 ), RefPair<RegionType, int>.Create( RegionType.JunkyardCrates, 70 ), RefPair<RegionType, int>.Create( RegionType.Desert, 100 ) );
								break;
						case MaterialType.Moonstone:
								this.MustBeUnlockedBy = UnlockConditionType.FindStashIn_Pyramid_Tier3;
								this.MinimumTierForBeingDropped = 2;
								this.SetArcaneIngredientUnlocksByRegionType( RefPair<RegionType, int>.Create( RegionType.IceAgeSnowyPlains, 90 ), RefPair<RegionType, int>.Create( RegionType.IceAgeSnowyWoods, 90 ), RefPair<RegionType, int>.Create( RegionType.IceAgeThawingPlains, 50 ), RefPair<RegionType, int>.Create( RegionType.IceAgeThawingWoods, 50 ) );
								break;
						case MaterialType.CometShard:
								this.MustBeUnlockedBy = UnlockConditionType.UnlockedWhenContinentCountReaches_2;
								this.MinimumTierForBeingDropped = 3;
								this.SetArcaneIngredientUnlocksByRegionType( RefPair<RegionType, int>.Create( RegionType.IceAgeThawingWoods, 5 ), RefPair<RegionType, int>.Create( RegionType.Swamp, 100 ) );
								break;
						case MaterialType.Magma:
								// Explicit 0 entries sort last, override the base amount of 5 for
								// those regions, and are left out of the "best chances" text.
								this.SetArcaneIngredientUnlocksByRegionType( RefPair<RegionType, int>.Create( RegionType.IceAgeSnowyPlains, 0 ), RefPair<RegionType, int>.Create( RegionType.IceAgeSnowyWoods, 0 ), RefPair<RegionType, int>.Create( RegionType.IceAgeThawingPlains, 0 ), RefPair<RegionType, int>.Create( RegionType.IceAgeThawingWoods, 0 ), RefPair<RegionType, int>.Create( RegionType.LavaFlats, 100 ), RefPair<RegionType, int>.Create( RegionType.JunkyardCrates, 30 ), RefPair<RegionType, int>.Create( RegionType.Desert, 30 ) );
								break;
						case MaterialType.DeepMagma:
								this.MustBeUnlockedBy = UnlockConditionType.FindStashIn_LavaTower_Tier3;
								this.MinimumTierForBeingDropped = 3;
								this.SetArcaneIngredientUnlocksByRegionType( RefPair<RegionType, int>.Create( RegionType.IceAgeSnowyPlains, 0 ), RefPair<RegionType, int>.Create( RegionType.IceAgeSnowyWoods, 0 ), RefPair<RegionType, int>.Create( RegionType.IceAgeThawingPlains, 0 ), RefPair<RegionType, int>.Create( RegionType.IceAgeThawingWoods, 0 ), RefPair<RegionType, int>.Create( RegionType.LavaFlats, 100 ), RefPair<RegionType, int>.Create( RegionType.JunkyardCrates, 30 ), RefPair<RegionType, int>.Create( RegionType.Desert, 30 ) );
								break;
						case MaterialType.UmbraEmber:
								this.MinimumTierForBeingDropped = 2;
								this.SetArcaneIngredientUnlocksByRegionType( RefPair<RegionType, int>.Create( RegionType.Desert, 0 ), RefPair<RegionType, int>.Create( RegionType.TheDeep, 100 ), RefPair<RegionType, int>.Create( RegionType.LavaFlats, 30 ), RefPair<RegionType, int>.Create( RegionType.JunkyardCrates, 30 ) );
								break;
						case MaterialType.UmbraMicroVortex:
								this.MustBeUnlockedBy = UnlockConditionType.FindStashIn_DeepHouse_Tier5;
								this.MinimumTierForBeingDropped = 2;
								this.SetArcaneIngredientUnlocksByRegionType( RefPair<RegionType, int>.Create( RegionType.Desert, 0 ), RefPair<RegionType, int>.Create( RegionType.TheDeep, 100 ), RefPair<RegionType, int>.Create( RegionType.LavaFlats, 30 ), RefPair<RegionType, int>.Create( RegionType.JunkyardCrates, 30 ) );
								break;
						case MaterialType.SeaEssence:
								// With base 0, any region outside the three listed ones yields 0,
								// and the description uses the "no chance anywhere" line.
								this.BaseArcaneIngredientUnlockAmount = 0;
								this.MustBeUnlockedBy = UnlockConditionType.ReachDepthInRegionType_OceanShallows_3;
								this.SetArcaneIngredientUnlocksByRegionType( RefPair<RegionType, int>.Create( RegionType.OceanShallows, 100 ), RefPair<RegionType, int>.Create( RegionType.Ocean, 100 ), RefPair<RegionType, int>.Create( RegionType.Swamp, 30 ) );
								break;
						case MaterialType.EarthEssence:
								this.MustBeUnlockedBy = UnlockConditionType.ReachDepthInRegionType_EvergreenForest_2;
								this.SetArcaneIngredientUnlocksByRegionType( RefPair<RegionType, int>.Create( RegionType.Desert, 0 ), RefPair<RegionType, int>.Create( RegionType.LavaFlats, 0 ), RefPair<RegionType, int>.Create( RegionType.JunkyardCrates, 0 ), RefPair<RegionType, int>.Create( RegionType.TemperateForestDeciduous, 100 ), RefPair<RegionType, int>.Create( RegionType.TemperateForestEvergreen, 100 ), RefPair<RegionType, int>.Create( RegionType.Grasslands, 30 ), RefPair<RegionType, int>.Create( RegionType.GrasslandsWithTreeClumps, 30 ) );
								break;
						case MaterialType.OldGrowthExtract:
								this.MustBeUnlockedBy = UnlockConditionType.ReachDepthInRegionType_DeciduousForest_4;
								this.SetArcaneIngredientUnlocksByRegionType( RefPair<RegionType, int>.Create( RegionType.Desert, 0 ), RefPair<RegionType, int>.Create( RegionType.LavaFlats, 0 ), RefPair<RegionType, int>.Create( RegionType.JunkyardCrates, 0 ), RefPair<RegionType, int>.Create( RegionType.TemperateForestDeciduous, 100 ), RefPair<RegionType, int>.Create( RegionType.TemperateForestEvergreen, 100 ), RefPair<RegionType, int>.Create( RegionType.Grasslands, 30 ), RefPair<RegionType, int>.Create( RegionType.GrasslandsWithTreeClumps, 30 ) );
								break;
						case MaterialType.CatsEye:
								this.MustBeUnlockedBy = UnlockConditionType.FindStashIn_IceAgeBuilding_Tier4;
								this.SetArcaneIngredientUnlocksByRegionType( RefPair<RegionType, int>.Create( RegionType.IceAgeSnowyPlains, 0 ), RefPair<RegionType, int>.Create( RegionType.IceAgeSnowyWoods, 0 ), RefPair<RegionType, int>.Create( RegionType.IceAgeThawingPlains, 0 ), RefPair<RegionType, int>.Create( RegionType.IceAgeThawingWoods, 0 ), RefPair<RegionType, int>.Create( RegionType.TemperateForestDeciduous, 0 ), RefPair<RegionType, int>.Create( RegionType.TemperateForestEvergreen, 0 ), RefPair<RegionType, int>.Create( RegionType.Desert, 40 ), RefPair<RegionType, int>.Create( RegionType.LavaFlats, 40 ), RefPair<RegionType, int>.Create( RegionType.JunkyardCrates, 10 ), RefPair<RegionType, int>.Create( RegionType.Grasslands, 100 ), RefPair<RegionType, int>.Create( RegionType.GrasslandsWithTreeClumps, 100 ) );
								break;
						case MaterialType.WelkinGel:
								this.SetArcaneIngredientUnlocksByRegionType( RefPair<RegionType, int>.Create( RegionType.IceAgeSnowyPlains, 100 ), RefPair<RegionType, int>.Create( RegionType.IceAgeSnowyWoods, 100 ), RefPair<RegionType, int>.Create( RegionType.IceAgeThawingPlains, 100 ), RefPair<RegionType, int>.Create( RegionType.IceAgeThawingWoods, 100 ), RefPair<RegionType, int>.Create( RegionType.TemperateForestDeciduous, 0 ), RefPair<RegionType, int>.Create( RegionType.TemperateForestEvergreen, 0 ), RefPair<RegionType, int>.Create( RegionType.Desert, 0 ), RefPair<RegionType, int>.Create( RegionType.LavaFlats, 0 ), RefPair<RegionType, int>.Create( RegionType.JunkyardCrates, 0 ), RefPair<RegionType, int>.Create( RegionType.Grasslands, 20 ), RefPair<RegionType, int>.Create( RegionType.GrasslandsWithTreeClumps, 20 ) );
								break;
						case MaterialType.WhiteWitchHair:
								this.MustBeUnlockedBy = UnlockConditionType.UnlockedWhenContinentCountReaches_2;
								this.BaseArcaneIngredientUnlockAmount = 0;
								this.SetArcaneIngredientUnlocksByRegionType( RefPair<RegionType, int>.Create( RegionType.IceAgeSnowyPlains, 100 ), RefPair<RegionType, int>.Create( RegionType.IceAgeSnowyWoods, 100 ), RefPair<RegionType, int>.Create( RegionType.IceAgeThawingPlains, 20 ), RefPair<RegionType, int>.Create( RegionType.IceAgeThawingWoods, 20 ) );
								break;
						case MaterialType.CharredAmber:
								this.MustBeUnlockedBy = UnlockConditionType.DestroyAll_Desert_2;
								this.BaseArcaneIngredientUnlockAmount = 0;
								this.SetArcaneIngredientUnlocksByRegionType( RefPair<RegionType, int>.Create( RegionType.Swamp, 60 ), RefPair<RegionType, int>.Create( RegionType.Ocean, 60 ), RefPair<RegionType, int>.Create( RegionType.OceanShallows, 60 ), RefPair<RegionType, int>.Create( RegionType.Desert, 40 ), RefPair<RegionType, int>.Create( RegionType.Grasslands, 20 ), RefPair<RegionType, int>.Create( RegionType.GrasslandsWithTreeClumps, 20 ) );
								break;
						case MaterialType.Paper:
						case MaterialType.Papyrus:
						case MaterialType.Books:
						case MaterialType.Furniture:
						case MaterialType.StoneBlock:
						case MaterialType.Pottery:
						case MaterialType.Brick:
						case MaterialType.Sand:
						case MaterialType.SteelIngot:
						case MaterialType.Glass:
						case MaterialType.RainbowCarapace:
						case MaterialType.PyreGel:
						case MaterialType.Wheat:
						case MaterialType.Flax:
						case MaterialType.Broccoli:
						case MaterialType.LinenClothing:
						case MaterialType.PlutoidShard:
						case MaterialType.DeepSeaEssence:
						case MaterialType.StoneTablet:
						case MaterialType.Mud:
								// These materials are never unlocked, so the amount method returns
								// 0 for them, and FillWorkingMaterialTypeDatas can skip them on
								// request.
								this.MustBeUnlockedBy = UnlockConditionType.ImpossibleToUnlock;
								break;
				}
				if ( hasNameAndDescription )
				{
						// Localization keys are built from the enum name, so renaming an enum
						// value changes which text is looked up.
						this.Name = Language.Current.GetValue( "MaterialType_Name_" + this.Type.ToString() );
						string descriptionKey = "MaterialType_Desc_" + this.Type.ToString();
						// Non-orb arcane ingredients all share one template filled with name and
						// tier, so their per-material description key goes unused and is only
						// logged. Example: Sunstone formats tier 3, and Magma, whose minimum is 0,
						// formats tier 1.
						if ( this.Class == MaterialClass.ArcaneIngredient && !this.IsTierOrb )
						{
								Language.Current.LogUselessLocaKeyIfExists( descriptionKey );
								this.Description = string.Format( Language.Current.GetValue( "MaterialType_Desc_ArcaneIngredient" ), this.Name, ( this.MinimumTierForBeingDropped >= 1 ? this.MinimumTierForBeingDropped : 1 ) );
						}
						else
						{
								this.Description = Language.Current.GetValue( descriptionKey );
						}
						if ( this.Class == MaterialClass.ArcaneIngredient && !this.IsTierOrb )
						{
								this.Description += "\n";
								// Zero-chance entries sort last and are not named in this list,
								// since appending stops at the first of them.
								if ( this.ArcaneIngredientUnlocksByRegionType != null && this.ArcaneIngredientUnlocksByRegionType.Count > 0 )
								{
										this.Description += "\n";
										this.Description += Language.Current.GetValue( "MaterialType_BestChances" );
										int regionIndex = 0;
										// Because the list is sorted descending, stopping at the
										// first zero leaves out every zero entry. Example: Magma
										// lists LavaFlats, then Desert and JunkyardCrates (both
										// 30, in name order), and stops before its 0 entries.
										while ( regionIndex < this.ArcaneIngredientUnlocksByRegionType.Count && this.ArcaneIngredientUnlocksByRegionType[ regionIndex ].RightItem > 0 )
										{
												// The first region opens green; each later one
												// closes the previous color with white, adds a comma
												// and reopens green.
												if ( regionIndex == 0 )
												{
														this.Description += " [#26ff26]";
												}
												else
												{
														this.Description += "[#ffffff], [#26ff26]";
												}
												this.Description += this.ArcaneIngredientUnlocksByRegionType[ regionIndex ].LeftItem.Name;
												regionIndex++;
										}
										// Resets the color to white after the last region name.
										this.Description += "[#ffffff]";
								}
								this.Description += "\n";
								// A positive base amount means unlisted regions can still drop the
								// material, which picks the "low chance anywhere" line.
								if ( this.BaseArcaneIngredientUnlockAmount > 0 )
								{
										this.Description += Language.Current.GetValue( "MaterialType_LowChanceAnywhere" );
								}
								else
								{
										this.Description += Language.Current.GetValue( "MaterialType_NoChanceAnywhere" );
								}
						}
						if ( this.IsRawGem )
						{
								// Region data must already be loaded for this list to be filled;
								// if no region has the vein, only the header line is added.
								List<RefPair<RegionTypeData, int>> rawGemAmounts = this.CalculateRawGemAmountsByRegionType();
								this.Description += "\n\n";
								this.Description = this.Description + Language.Current.GetValue( "MaterialType_CanBeFoundOnlyIn" ) + "\n";
								int gemIndex = 0;
								while ( gemIndex < rawGemAmounts.Count )
								{
										RefPair<RegionTypeData, int> gemAmount = rawGemAmounts[ gemIndex ];
										if ( gemIndex > 0 )
										{
												this.Description += "[#ffffff], ";
										}
										// Regions whose total count is above 1 are shown green,
										// and a count of exactly 1 is shown yellow.
										if ( gemAmount.RightItem > 1 )
										{
												this.Description += "[#26ff26]";
										}
										else
										{
												this.Description += "[#fffc26]";
										}
										this.Description += gemAmount.LeftItem.Name;
										gemIndex++;
								}
								this.Description += "[#ffffff]";
						}
						if ( this.IsConsciousnessShard )
						{
								// Builds the same list as the gem branch, from each region's shard
								// lists instead of its vein lists.
								List<RefPair<RegionTypeData, int>> shardAmounts = this.CalculateConsciousnessShardAmountsByRegionType();
								this.Description += "\n\n";
								this.Description = this.Description + Language.Current.GetValue( "MaterialType_CanBeFoundOnlyIn" ) + "\n";
								int shardIndex = 0;
								while ( shardIndex < shardAmounts.Count )
								{
										RefPair<RegionTypeData, int> shardAmount = shardAmounts[ shardIndex ];
										if ( shardIndex > 0 )
										{
												this.Description += "[#ffffff], ";
										}
										if ( shardAmount.RightItem > 1 )
										{
												this.Description += "[#26ff26]";
										}
										else
										{
												this.Description += "[#fffc26]";
										}
										this.Description += shardAmount.LeftItem.Name;
										shardIndex++;
								}
								this.Description += "[#ffffff]";
						}
				}
				// Tier orbs are included here because their class is ArcaneIngredient; each
				// constructor call adds to this static list, so constructing a record outside
				// Initialize would add a second entry.
				if ( this.Class == MaterialClass.ArcaneIngredient )
						MaterialTypeData.AllArcaneIngredientTypes.Add( this );
				if ( this.Class == MaterialClass.NotYetSet )
						ZenmevelDebugging.TellTheDeveloper( "Class not yet set for material " + this.Type );
		}
		/// <summary>
		/// Decides None and ImpossibleToUnlock without touching the world; any other condition
		/// needs World.Instance, and in a test world it always counts as unlocked.
		/// </summary>
		public bool GetHasBeenUnlockedInCurrentWorld()
		{
				if ( this.MustBeUnlockedBy == UnlockConditionType.None )
						return true;
				if ( this.MustBeUnlockedBy == UnlockConditionType.ImpossibleToUnlock )
						return false;
				return World.Instance.IsTestWorld || World.Instance.GetIsConditionUnlocked( this.MustBeUnlockedBy );
		}

		/// <summary>
		/// Holds one entry per MaterialType value below Length, indexed by the enum's integer value;
		/// Initialize fills every slot, including None, Unused and Length, so callers iterating
		/// Lookup see those placeholder entries too.
		/// </summary>
		public static MaterialTypeData[] Lookup = new MaterialTypeData[ ( int )MaterialType.Length ];
		/// <summary>
		/// Filled by the constructor in enum order.
		/// </summary>
		public static readonly List<MaterialTypeData> AllArcaneIngredientTypes = new List<MaterialTypeData>();
		/// <summary>
		/// Filled and sorted once by Initialize; it holds only materials that have the stockpile
		/// flag.
		/// </summary>
		public static readonly List<MaterialTypeData> SettlementStockpileMaterialTypesSortedAlphabetically = new List<MaterialTypeData>();
		public static bool HasInitialized = false;
		/// <summary>
		/// Idempotent: the flag is set before the loop, so repeat calls return at once and records
		/// are never built twice.
		/// </summary>
		public static void Initialize()
		{
				if ( HasInitialized )
						return;
				HasInitialized = true;
				MaterialType materialType = MaterialType.None;
				// The loop bound must match the Lookup array size, MaterialType.Length.
				while ( materialType < MaterialType.Length )
				{
						// Each record is built from its own type alone, so enum order only affects
						// the order of entries in the static lists before sorting.
						MaterialTypeData materialTypeData = new MaterialTypeData( materialType );
						MaterialTypeData.Lookup[ ( int )materialType ] = materialTypeData;
						if ( materialTypeData.IsMaterialThatCanOnlyBePutInTheSettlementStockpileForCrafting )
								MaterialTypeData.SettlementStockpileMaterialTypesSortedAlphabetically.Add( materialTypeData );
						materialType++;
				}
				// false.CompareTo(true) is negative, so non-building materials sort before
				// building materials, and each group is ordered by localized name. Placeholder
				// types have class None and are never in this list, so a null Name never reaches
				// this comparison.
				MaterialTypeData.SettlementStockpileMaterialTypesSortedAlphabetically.Sort( delegate( MaterialTypeData LeftItem, MaterialTypeData RightItem )
				{
						int comparison = ( LeftItem.Class == MaterialClass.BuildingMaterial ).CompareTo( RightItem.Class == MaterialClass.BuildingMaterial );
						if ( comparison != 0 )
								return comparison;
						return LeftItem.Name.CompareTo( RightItem.Name );
				} );
		}
		/// <summary>
		/// Shared result buffer: each fill call clears it, so callers must read or copy it before
		/// the next call.
		/// </summary>
		public static List<MaterialTypeData> workingMaterialTypeDatas = new List<MaterialTypeData>();
		/// <summary>
		/// Filters Lookup into the working list and then sorts it by SortIndex. A Class of None
		/// means any class; a Lock value other than Locked or Unlocked applies no lock filter.
		/// </summary>
		public static void FillWorkingMaterialTypeDatas( MaterialClass Class, LockedStatus Lock, bool MustCurrentlyBeUsedForCrafting, bool SkipAnythingThatIsImpossibleToUnlock )
		{
				MaterialTypeData.workingMaterialTypeDatas.Clear();
				// Walks every slot, including placeholders, and dereferences each one, so
				// Initialize must have run first.
				for ( int index = 0; index < MaterialTypeData.Lookup.Length; index++ )
				{
						MaterialTypeData materialTypeData = MaterialTypeData.Lookup[ index ];
						if ( SkipAnythingThatIsImpossibleToUnlock && materialTypeData.MustBeUnlockedBy == UnlockConditionType.ImpossibleToUnlock )
								continue;
						if ( MustCurrentlyBeUsedForCrafting && !materialTypeData.IsUsedForCrafting )
								continue;
						if ( Class != MaterialClass.None && materialTypeData.Class != Class )
								continue;
						switch ( Lock )
						{
								case LockedStatus.Locked:
										if ( materialTypeData.GetHasBeenUnlockedInCurrentWorld() )
												continue;
										break;
								case LockedStatus.Unlocked:
										if ( !materialTypeData.GetHasBeenUnlockedInCurrentWorld() )
												continue;
										break;
						}
						MaterialTypeData.workingMaterialTypeDatas.Add( materialTypeData );
				}
				// Orders only by SortIndex. List.Sort is not stable, so materials with equal
				// indices (for example all the 800 entries) can come out in any order.
				MaterialTypeData.workingMaterialTypeDatas.Sort( delegate( MaterialTypeData t1, MaterialTypeData t2 )
				{
						return t1.SortIndex.CompareTo( t2.SortIndex );
				} );
		}
		public string GetMaterialName()
		{
				return this.Name;
		}
		/// <summary>
		/// A locked material whose condition is not suppressed shows the condition name in red.
		/// Otherwise, when an entity is given, it shows the settlement count, gray for zero or less
		/// and green above zero, formatted with thousands separators (12345 becomes "12,345"). With
		/// no entity and an unlocked material the result is empty.
		/// </summary>
		public string GetMaterialSecondLineDisplay( GameEntity EntityProvidingInventory )
		{
				string result = "";
				if ( !this.GetHasBeenUnlockedInCurrentWorld() && !this.SuppressShowingUnlockConditionToPlayer )
				{
						// Indexes UnlockConditionTypeData by the condition's integer value.
						UnlockConditionTypeData unlockConditionTypeData = UnlockConditionTypeData.Lookup[ ( int )this.MustBeUnlockedBy ];
						result = "[#ff2626]" + unlockConditionTypeData.GetName();
				}
				else if ( EntityProvidingInventory != null )
				{
						int countOfMaterialInRelevantSettlementInventory = EntityProvidingInventory.GetCountOfMaterialInRelevantSettlementInventory( this.Type );
						if ( countOfMaterialInRelevantSettlementInventory <= 0 )
								result = string.Format( Language.Current.GetValue( "MaterialCurrentlyHeldGray" ), countOfMaterialInRelevantSettlementInventory.ToString( "#,##0" ) );
						else
								result = string.Format( Language.Current.GetValue( "MaterialCurrentlyHeldGreen" ), countOfMaterialInRelevantSettlementInventory.ToString( "#,##0" ) );
				}
				return result;
		}
		/// <summary>
		/// Returns the stored description, and for a locked material whose condition is not
		/// suppressed appends a locked section with the condition's name in yellow and its
		/// description.
		/// </summary>
		public string GetMaterialDescription()
		{
				string description = this.Description;
				if ( !this.GetHasBeenUnlockedInCurrentWorld() && !this.SuppressShowingUnlockConditionToPlayer )
				{
						UnlockConditionTypeData unlockConditionTypeData = UnlockConditionTypeData.Lookup[ ( int )this.MustBeUnlockedBy ];
						description = description + "\n\n" + Language.Current.GetValue( "MaterialStatusLocked" ) + "   [#fffc26]" + unlockConditionTypeData.GetName() + "[#ffffff]\n" + unlockConditionTypeData.GetDescription( false );
				}
				return description;
		}
		/// <summary>
		/// Gems take their icon from the RawGem item type, other materials from Commodity, indexed
		/// by the material's enum value; returns null when no animator exists.
		/// </summary>
		public IGameImage GetStaticIcon()
		{
				// Consciousness shards return their preloaded icon here and never reach the
				// animator lookup.
				if ( this.StaticAlternateIcon != null )
						return this.StaticAlternateIcon;
				OtherAnimator otherAnimator = null;
				if ( this.IsRawGem )
				{
						otherAnimator = InventoryItemTypeData.Lookup[ ( int )InventoryItemType.RawGem ].IconAnimatorsByBaseMaterial[ ( int )this.Type ];
				}
				else
				{
						otherAnimator = InventoryItemTypeData.Lookup[ ( int )InventoryItemType.Commodity ].IconAnimatorsByBaseMaterial[ ( int )this.Type ];
				}
				if ( otherAnimator != null )
				{
						return otherAnimator.Image;
				}
				return null;
		}
}
