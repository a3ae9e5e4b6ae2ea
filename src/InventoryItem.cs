/*
 * Represents one inventory item instance as a pointer to shared type data plus per-instance
 * details: an ability it can perform, an entity it grows or deploys into, equip effects, gem
 * sockets holding other items, a base material and a list of enchant conditions. Items are built
 * only through the static Create methods, which look up the type data and fill in the one extra
 * detail each variant needs. SerializeTo and DeserializeFrom handle the same fields in the same
 * order, and the reader branches on a save version number and remaps retired types and abilities.
 * Socketed gems are themselves InventoryItem instances, so magnitudes, bonus stats, comparison,
 * ability search and statistics text all recurse into sockets. GetAssociatedAbility builds and
 * caches the item's ability on first use, and naming and icon lookup both start from that result.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class InventoryItem {
    /// <summary>
    /// Shared, per-type data; TypeData.Type is the item's identity in serialization and comparison,
    /// and its flags decide which optional blocks are written and read.
    /// </summary>
    public InventoryItemTypeData TypeData;
	/// <summary>
	/// None means the item performs no ability; for spell gems this value is also the ability
	/// GetAssociatedAbility builds.
	/// </summary>
	public AbilityType CanBeUsedToPerformAbility = AbilityType.None;
    public GameEntityType GrowsOrDeploysInto = GameEntityType.None;

    /// <summary>
    /// Created lazily by AddEquipEffect, so null and an empty list both mean "no effects", and the
    /// comparisons treat them alike.
    /// </summary>
    private List<InventoryItemEquipEffect> EquipEffects = null;
    /// <summary>
    /// Each socket may hold a gem item or be empty; the list itself stays null until the first
    /// AddGemSocket call.
    /// </summary>
    public List<ItemGemSocket> GemSockets = null;
    public MaterialType BaseMaterialType = MaterialType.None;
    /// <summary>
    /// Only created when there is at least one condition, so GetRarityNicheImage can use null to
    /// mean the item is not an enchant.
    /// </summary>
    public List<OngoingConditionType> EnchantActualConditionTypes = null;//this is an actual instance List, so.... not the _Reials, which are read only

    /// <summary>
    /// Private so that every instance goes through a Create method and always has TypeData set.
    /// </summary>
    private InventoryItem() { }

    /// <summary>
    /// Every other field keeps its declared default; no null check is made on TypeData.
    /// </summary>
    public static InventoryItem Create(
                InventoryItemTypeData TypeData) {
        InventoryItem New = new InventoryItem();
        New.TypeData = TypeData;
        return New;
    }
    /// <summary>
    /// Out-of-range values, negatives included, return null instead of throwing, so callers and the
    /// factories below must handle a null item.
    /// </summary>
    public static InventoryItem Create(InventoryItemType Type) {
        if (Type < 0 || Type >= InventoryItemType.Length) return null;
        return Create(InventoryItemTypeData.Lookup[(int)Type]);
    }

    public static InventoryItem CreateEnchant(InventoryItemType EnchantType) {
        if (EnchantType < 0 || EnchantType >= InventoryItemType.Length) return null;
        InventoryItem NewItem = Create(InventoryItemTypeData.Lookup[(int)EnchantType]);
        //if we have automatic OngoingConditionTypes, add those in here.
        //otherwise, they are chosen separately.
        if (NewItem.TypeData.EnchantGeneration_MandatoryOngoingConditionTypes.Count > 0) {
            // Copied element by element so that later edits to the item's list never change the
            // shared type data list.
            NewItem.EnchantActualConditionTypes = new List<OngoingConditionType>();
            for (int i = 0; i < NewItem.TypeData.EnchantGeneration_MandatoryOngoingConditionTypes.Count; i++)
                NewItem.EnchantActualConditionTypes.Add(NewItem.TypeData.EnchantGeneration_MandatoryOngoingConditionTypes[i]);
        }
        return NewItem;
    }

    /// <summary>
    /// Type is used directly as an index rather than going through the range-checked overload, so
    /// it must already be a valid item type.
    /// </summary>
    public static InventoryItem CreateWithBaseMaterial(InventoryItemType Type, MaterialType BaseMaterialType) {
        InventoryItem NewItem = Create(InventoryItemTypeData.Lookup[(int)Type]);
        if (NewItem != null)
            NewItem.BaseMaterialType = BaseMaterialType;
        return NewItem;
    }

	public static InventoryItem CreateAbilityRelated(InventoryItemType Type, AbilityType AbilityType) {
		InventoryItem NewItem = Create(Type);
		if (NewItem != null)
			NewItem.CanBeUsedToPerformAbility = AbilityType;
		return NewItem;
	}

    public static InventoryItem CreateEntityTypeRelated(InventoryItemType Type, GameEntityType GameEntityType) {
        InventoryItem NewItem = Create(Type);
        if (NewItem != null)
            NewItem.GrowsOrDeploysInto = GameEntityType;
        return NewItem;
    }

    /// <summary>
    /// Copies type, ability, deploy target, effects, conditions and material; the cached ability is
    /// not copied, so the clone builds its own on first use.
    /// </summary>
    public InventoryItem CreateClone() {
        InventoryItem Clone = Create(TypeData);
        Clone.CanBeUsedToPerformAbility = CanBeUsedToPerformAbility;
        Clone.GrowsOrDeploysInto = GrowsOrDeploysInto;

        if (EquipEffects is object) {
            for (int i = 0; i < EquipEffects.Count; i++) {
                InventoryItemEquipEffect Effect = EquipEffects[i];
                Clone.AddEquipEffect(Effect.Type, Effect.MagnitudeType);
            }
        }
        // Only a non-empty list is copied, so an empty list on the source becomes null on the
        // clone; GetIsSameItemAs treats the two as equal.
        if (EnchantActualConditionTypes is object) {
            if (EnchantActualConditionTypes.Count > 0) {
                Clone.EnchantActualConditionTypes = new List<OngoingConditionType>();
                for (int i = 0; i < EnchantActualConditionTypes.Count; i++)
                    Clone.EnchantActualConditionTypes.Add(EnchantActualConditionTypes[i]);
            }
        }

        // Preserves the number of sockets so the clone has the same slots, but the gems themselves
        // are not carried over.
        if (GemSockets is object) {
            for (int i = 0; i < GemSockets.Count; i++) {
                Clone.AddGemSocket(null);//empty sockets will come out empty
            }
        }

        Clone.BaseMaterialType = BaseMaterialType;

        return Clone;
    }

    /// <summary>
    /// Field order here must match the read order in DeserializeFrom: type, ability, entity,
    /// optional effects, optional sockets, material, then optional conditions; the optional blocks
    /// are gated by the same TypeData flags the reader checks.
    /// </summary>
    public void SerializeTo(ZenmevelSerializationBuffer Buffer) {
        Buffer.Add((int)TypeData.Type)
		      .AddDelimiterAnd((int)CanBeUsedToPerformAbility)
              .AddDelimiterAnd((int)GrowsOrDeploysInto);
        
        // The effect block is written as a count followed by type and magnitude pairs, so an item
        // with effects of types A and B writes 2, A, magA, B, magB.
        if (TypeData.IsEquippable || TypeData.CanUseSpellGemInSocket || TypeData.CanHaveSockets) {
            if (EquipEffects is null)
                Buffer.AddDelimiterAnd('0');
            else {
                Buffer.AddDelimiterAnd(EquipEffects.Count);
                for (int i = 0; i < EquipEffects.Count; i++) {
                    InventoryItemEquipEffect Effect = EquipEffects[i];
                    Buffer.AddDelimiterAnd((int)Effect.Type);
                    Buffer.AddDelimiterAnd((int)Effect.MagnitudeType);
                }
            }
        }
        if (TypeData.CanHaveSockets) {
            if (GemSockets is null)
                Buffer.AddDelimiterAnd('0');
            else {
                // Each socket becomes a delimiter followed by either an empty marker or a full
                // nested item written by this same method, so sockets can nest to any depth.
                Buffer.AddDelimiterAnd(GemSockets.Count);
                for (int i = 0; i < GemSockets.Count; i++) {
                    ItemGemSocket Gem = GemSockets[i];
                    Buffer.AddDelimiter();
                    if (Gem.SocketedGem is null)
                        Buffer.Add('0');
                    else
                        Gem.SocketedGem.SerializeTo(Buffer);
                }
            }
        }
        // Always written, whatever the type flags, which is why the reader reads it
        // unconditionally from version 5.
        Buffer.AddDelimiterAnd((int)BaseMaterialType);//added this in a lot later

        // Conditions are only written for equippable types, and the reader only expects them for
        // equippable types from version 57.
        if (TypeData.IsEquippable) {
            if (EnchantActualConditionTypes is null)
                Buffer.AddDelimiterAnd(0);
            else {
                Buffer.AddDelimiterAnd(EnchantActualConditionTypes.Count);
                for (int i = 0; i < EnchantActualConditionTypes.Count; i++)
                    Buffer.AddDelimiterAnd((int)EnchantActualConditionTypes[i]);
            }
        }
    }

    /// <summary>
    /// Reads the fixed fields, remaps retired entities, abilities and item types, builds the item
    /// through the matching factory, then reads the optional blocks gated by type flags and
    /// FromEntitySerializationVersion. Returns null for a None type, an out-of-range type or a
    /// retired item.
    /// </summary>
    public static InventoryItem DeserializeFrom(ZenmevelDeserializationBuffer InputBuffer, int FromEntitySerializationVersion) {
        InventoryItemType Type = (InventoryItemType)InputBuffer.ReadInt32();
        // Only the type value is consumed here; inside the socket loop below, a null result leaves
        // that socket empty.
        if (Type == InventoryItemType.None) return null;

        AbilityType CanBeUsedToPerformAbility = (AbilityType)InputBuffer.ReadInt32();

        GameEntityType EntityType = (GameEntityType)InputBuffer.ReadInt32();
        // Saved entity targets that no longer exist are mapped to current ones; WoodPlatform maps
        // to itself and so stays unchanged.
        switch (EntityType) {
            case GameEntityType.WoodCrate2:
                EntityType = GameEntityType.PlayerCrate; break;
            case GameEntityType.DeprecatedDoNotRemove_WoodPlatformLarge:
            case GameEntityType.DeprecatedDoNotRemove_WoodPlatformSmall:
                EntityType = GameEntityType.WoodPlatform; break;
            case GameEntityType.WoodPlatform:
                EntityType = GameEntityType.WoodPlatform; break;
        }
        // MarkAsNull drops the item only at the very end, after all of its fields have been read.
        // MarkAsIsNicheEnchant marks converted light-emitting items, which skip the effect, socket
        // and condition blocks and instead receive their type's mandatory conditions.
        bool MarkAsNull = false;
        bool MarkAsIsNicheEnchant = false;
        // The ability value can override the saved item type; for example,
        // DeprecatedDoNotRemove_IceBurstScroll becomes a SpellGem carrying IceBurst.
        switch (CanBeUsedToPerformAbility) {
            // UpgradeStone forces SingleUseAbilityObject whatever item type was saved, and the
            // retired heal scroll is converted into the same item.
            case AbilityType.DeprecatedDoNotRemove_HealScroll: Type = InventoryItemType.SingleUseAbilityObject; CanBeUsedToPerformAbility = AbilityType.UpgradeStone; break;
            case AbilityType.UpgradeStone:                     Type = InventoryItemType.SingleUseAbilityObject; break;

            case AbilityType.DeprecatedDoNotRemove_SummonRhinoScroll: Type = InventoryItemType.SpellGem; CanBeUsedToPerformAbility = AbilityType.SummonRhino; break;

            case AbilityType.DeprecatedDoNotRemove_RestoreMagicPointsScroll: MarkAsNull = true; break;
            case AbilityType.DeprecatedDoNotRemove_MagicPotion: MarkAsNull = true; break;
            case AbilityType.DeprecatedDoNotRemove_BookOfOutfitting: MarkAsNull = true; break;
            case AbilityType.DeprecatedDoNotRemove_WarpScroll: MarkAsNull = true; break;
            case AbilityType.DeprecatedDoNotRemove_DecoyFireworksScroll: MarkAsNull = true; break;
            case AbilityType.DeprecatedDoNotRemove_WarpPotion: MarkAsNull = true; break;
            case AbilityType.DeprecatedDoNotRemove_BookOfCrests: MarkAsNull = true; break;
            case AbilityType.DeprecatedDoNotRemove_BookOfEnchanting: MarkAsNull = true; break;
            case AbilityType.DeprecatedDoNotRemove_BookOfSpellcasting: MarkAsNull = true; break;
            case AbilityType.DeprecatedDoNotRemove_BookOfSpellscribing: MarkAsNull = true; break;
            case AbilityType.DeprecatedDoNotRemove_BookOfSpellshaping: MarkAsNull = true; break;

            // The ability is cleared because the item becomes a plain enchant type; it is then
            // built with Create(Type) further down.
            case AbilityType.DeprecatedDoNotRemove_EmitLightScroll: Type = InventoryItemType.MidsizeLightEmittingEnchant; CanBeUsedToPerformAbility = AbilityType.None; MarkAsIsNicheEnchant = true; break;
            case AbilityType.DeprecatedDoNotRemove_StormDash3: Type = InventoryItemType.SpellGem; CanBeUsedToPerformAbility = AbilityType.StormDash; break;

            case AbilityType.DeprecatedDoNotRemove_IceBurstScroll: Type = InventoryItemType.SpellGem; CanBeUsedToPerformAbility = AbilityType.IceBurst; break;
            case AbilityType.DeprecatedDoNotRemove_InsectOrbScroll: Type = InventoryItemType.SpellGem; CanBeUsedToPerformAbility = AbilityType.InsectOrb; break;
            case AbilityType.DeprecatedDoNotRemove_EmitLight: Type = InventoryItemType.MidsizeLightEmittingEnchant; CanBeUsedToPerformAbility = AbilityType.None; MarkAsIsNicheEnchant = true; break;
            case AbilityType.DeprecatedDoNotRemove_LightningRocketScroll: Type = InventoryItemType.SpellGem; CanBeUsedToPerformAbility = AbilityType.LightningRocket; break;
        }
        // Retired item types are still read in full, so the buffer stays in step, and are
        // discarded at the end.
        switch (Type) {
            case InventoryItemType.DeprecatedDoNotRemove_RawGemDust: //these types are no longer in the game
            case InventoryItemType.DeprecatedDoNotRemove_PlaceableBuildingItem:
                MarkAsNull = true;
                break;
        }
        InventoryItem NewItem;
        // Each factory sets only one of the two extra fields, so an item read with both an entity
        // and an ability keeps only the entity.
        if (EntityType != GameEntityType.None)
            NewItem = CreateEntityTypeRelated(Type, EntityType);
        else if (!MarkAsIsNicheEnchant)
            NewItem = CreateAbilityRelated(Type, CanBeUsedToPerformAbility);
        else 
            NewItem = Create(Type);
        // The factories return null when the remapped type is out of range.
        if (NewItem is null) return null;

        if (!MarkAsIsNicheEnchant) {

            // Equippable types have an effect block at every version, while spell-gem-socket and
            // socketable types only have one from version 16.
            if (NewItem.TypeData.IsEquippable ||
                ((NewItem.TypeData.CanUseSpellGemInSocket || NewItem.TypeData.CanHaveSockets) && FromEntitySerializationVersion >= 16)) {
                int Count = InputBuffer.ReadInt32();
                // From version 16 each effect is stored as a type and a magnitude; before that
                // only the type was stored, and the existing comment below covers the magnitude
                // used in that case.
                if (FromEntitySerializationVersion > 15) {
                    for (int i = 0; i < Count; i++)
                        NewItem.AddEquipEffect((InventoryItemEquipEffectType)InputBuffer.ReadInt32(), (InventoryItemEquipEffectMagnitudeType)InputBuffer.ReadInt32());
                } else {
                    for (int i = 0; i < Count; i++) //pre16, all effects were weak
                        NewItem.AddEquipEffect((InventoryItemEquipEffectType)InputBuffer.ReadInt32(), InventoryItemEquipEffectMagnitudeType.Weak);
                }
            }

            // Sockets are present from version 4, and each one is a full nested item read
            // recursively with the same version number.
            if (NewItem.TypeData.CanHaveSockets && FromEntitySerializationVersion >= 4) {
                int SocketCount = InputBuffer.ReadInt32();
                for (int i = 0; i < SocketCount; i++)
                    NewItem.AddGemSocket(DeserializeFrom(InputBuffer, FromEntitySerializationVersion));
            }
        }

        // Saves before version 5 have no material, so BaseMaterialType stays None for them.
        if (FromEntitySerializationVersion >= 5)
            NewItem.BaseMaterialType = (MaterialType)InputBuffer.ReadInt32();

        // Versions 16 through 45 store one extra value after the material; it is read and ignored
        // so the reads after it stay aligned.
        if (FromEntitySerializationVersion >= 16 && FromEntitySerializationVersion < 46)
            InputBuffer.ReadInt32();//get rid of tier

        if (!MarkAsIsNicheEnchant) {
            if (FromEntitySerializationVersion>=57) {//added conditions to enchants
                // A count of 0 leaves the list null, which matches items that never had
                // conditions.
                if (NewItem.TypeData.IsEquippable) {
                    int EnchantActualConditionTypesCount = InputBuffer.ReadInt32();
                    if (EnchantActualConditionTypesCount > 0) {
                        NewItem.EnchantActualConditionTypes = new List<OngoingConditionType>();
                        for (int i = 0; i < EnchantActualConditionTypesCount; i++)
                            NewItem.EnchantActualConditionTypes.Add((OngoingConditionType)InputBuffer.ReadInt32());
                    }
                }
            }
        }

        // Converted light-emitting items get the mandatory conditions of their new type appended,
        // the same way CreateEnchant fills them in.
        if (MarkAsIsNicheEnchant) {
            if (NewItem.TypeData.EnchantGeneration_MandatoryOngoingConditionTypes.Count > 0) {
                if (NewItem.EnchantActualConditionTypes is null)
                    NewItem.EnchantActualConditionTypes = new List<OngoingConditionType>();

                for (int i = 0; i < NewItem.TypeData.EnchantGeneration_MandatoryOngoingConditionTypes.Count; i++)
                    NewItem.EnchantActualConditionTypes.Add(NewItem.TypeData.EnchantGeneration_MandatoryOngoingConditionTypes[i]);
            }
        }

        // Applied last so a dropped item still consumes all of its fields; a retired gem inside a
        // socket therefore comes back as an empty socket without misaligning its parent.
        return MarkAsNull ? null : NewItem;
    }

    /// <summary>
    /// Normal writes everything. ForSocketedGemDisplay drops the "when equipped" headers so a gem's
    /// lines sit under its parent's socket heading. ForDisplayingCrestOnSocketingInterface omits
    /// the socket list.
    /// </summary>
    public enum WriteStatisticsToBufferType {
        Normal,
        ForSocketedGemDisplay,
        ForDisplayingCrestOnSocketingInterface,
    }

    /// <summary>
    /// Covers only the ability and the deploy target; socketed gems are not preloaded by this call.
    /// </summary>
    public void PreloadAllImages() {
		if ( CanBeUsedToPerformAbility != AbilityType.None )
			AbilityTypeData.Lookup[(int)CanBeUsedToPerformAbility].PreloadAllImages();

        if ( GrowsOrDeploysInto != GameEntityType.None )
            GameEntityTypeData.Lookup[(int)GrowsOrDeploysInto].PreloadAllImages();
    }

    /// <summary>
    /// Effects are appended in call order, and that order matters to GetIsSameItemAs.
    /// </summary>
    public void AddEquipEffect(InventoryItemEquipEffectType Type, InventoryItemEquipEffectMagnitudeType MagnitudeType) {
        if (EquipEffects is null)
            EquipEffects = new List<InventoryItemEquipEffect>();
        EquipEffects.Add(InventoryItemEquipEffect.Create(Type, MagnitudeType));
    }
    /// <summary>
    /// Adds every matching effect on this item to the totals of all socketed gems; for example, own
    /// effects worth 2 and 3 plus a gem worth 1 give 6.
    /// </summary>
    public int GetEquipEffectMagnitude(InventoryItemEquipEffectType Type) {
        int Total = GetSocketedGemEquipEffectMagnitude(Type);

        if (EquipEffects is object) {
            for (int i = 0; i < EquipEffects.Count; i++) {
                InventoryItemEquipEffect Effect = EquipEffects[i];
                if (Effect.Type == Type)
                    Total += Effect.GetEffectiveIntegerMagnitude();
            }
        }

        return Total;
    }
    /// <summary>
    /// Produces the same sum as GetEquipEffectMagnitude, and it is the version
    /// GetSocketedGemEquipEffectMagnitude calls on each gem.
    /// </summary>
    public int GetEffectMagnitude(InventoryItemEquipEffectType Type) {
        int Total = GetSocketedGemEquipEffectMagnitude(Type);

        if (EquipEffects is object) {
            for (int i = 0; i < EquipEffects.Count; i++) {
                InventoryItemEquipEffect Effect = EquipEffects[i];
                if (Effect.Type == Type)
                    Total += Effect.GetEffectiveIntegerMagnitude();
            }
        }

        return Total;
    }
    /// <summary>
    /// IsAddingInsteadOfRemoving picks the direction; the call goes to every own effect, then to
    /// each occupied socket's gem, which recurses into that gem's own sockets.
    /// </summary>
    public void UpdateBonusStats(GameEntityInstanceCharacterSubData CharacterSubData, bool IsAddingInsteadOfRemoving) {
        if ( EquipEffects is object ) {
            for ( int i = 0; i < EquipEffects.Count; i++ ) {//this gets called only once when items are equipped, or socketing effects adjusted (not each sim frame)
                EquipEffects[i].UpdateBonusStats( CharacterSubData, IsAddingInsteadOfRemoving );
            }
        }

        if ( GemSockets is object ) {
            for ( int i = 0; i < GemSockets.Count; i++ ) {
                ItemGemSocket Socket = GemSockets[i];
                if ( Socket.SocketedGem is null ) continue;
                GemSockets[ i ].SocketedGem.UpdateBonusStats( CharacterSubData, IsAddingInsteadOfRemoving );
            }
        }
    }

    /// <summary>
    /// Passing null creates an empty socket, which CreateClone relies on.
    /// </summary>
    public void AddGemSocket(InventoryItem SocketedGem) {
        if (GemSockets is null)
            GemSockets = new List<ItemGemSocket>();
        ItemGemSocket Socket = ItemGemSocket.Create();
        Socket.SocketedGem = SocketedGem;
        GemSockets.Add(Socket);
    }


    /// <summary>
    /// Returns 0 when there are no sockets; only direct gems are visited, but each gem's total
    /// already includes its own sockets.
    /// </summary>
    public int GetSocketedGemEquipEffectMagnitude(InventoryItemEquipEffectType Type) {
        if (GemSockets is null) return 0;

        int Total = 0;
        for (int i = 0; i < GemSockets.Count; i++) {
            ItemGemSocket Socket = GemSockets[i];
            if (Socket.SocketedGem is object)
                Total += Socket.SocketedGem.GetEffectMagnitude(Type);
        }
        return Total;
    }

    /// <summary>
    /// Returns the first socketed gem ability whose type data allows casting from a weapon; empty
    /// sockets, ability-less gems and other gem abilities are skipped, and null means none was
    /// found.
    /// </summary>
    public Ability GetSocketedAbility() {
        if (GemSockets is null) return null;

        for (int i = 0; i < GemSockets.Count; i++) {
            InventoryItem Gem = GemSockets[i].SocketedGem;
            if (Gem is null || Gem.CanBeUsedToPerformAbility == AbilityType.None) continue;

            Ability GotAbility = Gem.GetAssociatedAbility();
            if (GotAbility.TypeData.CanBeCastFromWeaponViaSocketedGem)
                return GotAbility;
        }
        return null;
    }

	/// <summary>
	/// Filled on the first GetAssociatedAbility call and kept afterwards, so later changes to the
	/// item type, ability or deploy target are not reflected in it.
	/// </summary>
	private Ability stored_Ability = null;

    /// <summary>
    /// Only infinite ability objects and enchants are discarded as duplicates, and only when they
    /// match under the non-stacking comparison.
    /// </summary>
    public bool GetShouldDiscardAsDuplicate(InventoryItem OtherItem) {
        if ( GetIsSameItemAs(OtherItem, false) == false ) return false;

        if ( TypeData.Type == InventoryItemType.InfiniteAbilityObject )
            return true;
        if ( TypeData.Category == InventoryItemCategory.Enchants )
            return true;

        return false;
    }
    /// <summary>
    /// Stacking is refused when either item is an infinite ability object or a spell gem, or has at
    /// least one socket; a null OtherItem passes these checks.
    /// </summary>
    private bool GetCanStackWithFirstCheck( InventoryItem OtherItem ) {
        if ( TypeData.Type == InventoryItemType.InfiniteAbilityObject ||
             OtherItem is object && OtherItem.TypeData.Type == InventoryItemType.InfiniteAbilityObject )
            return false;

        if ( TypeData.Type == InventoryItemType.SpellGem ||
             OtherItem is object && OtherItem.TypeData.Type == InventoryItemType.SpellGem )
            return false;

        if ( ( GemSockets is object && GemSockets.Count > 0 ) ||
             ( OtherItem is object && OtherItem.GemSockets is object && OtherItem.GemSockets.Count > 0 ) )
            return false;

        return true;
    }
    /// <summary>
    /// For a null OtherItem the first check passes, but GetIsSameItemAs then returns false.
    /// </summary>
    public bool GetCanStackWith(InventoryItem OtherItem) {
        if ( GetCanStackWithFirstCheck(OtherItem) == false )
            return false;
        return GetIsSameItemAs(OtherItem, false);
    }
    public bool GetIsInterchangeableWith(InventoryItem OtherItem, bool ItemsCountAsDifferentIfCannotStack) {
        return GetIsSameItemAs(OtherItem, ItemsCountAsDifferentIfCannotStack);
    }
    /// <summary>
    /// Compares the cheap scalar fields first, then socket presence, the optional stacking rule,
    /// socket contents recursively, equip effects in order, and conditions in order. Null and empty
    /// lists count as equal, but the same effects stored in a different order count as different.
    /// </summary>
    public bool GetIsSameItemAs(InventoryItem OtherItem, bool ItemsCountAsDifferentIfCannotStack) {
        if ( OtherItem is null ) return false;

        if ( TypeData.Type != OtherItem.TypeData.Type )
            return false;
        if ( CanBeUsedToPerformAbility != OtherItem.CanBeUsedToPerformAbility )
            return false;
        if ( GrowsOrDeploysInto != OtherItem.GrowsOrDeploysInto )
            return false;
        if ( BaseMaterialType != OtherItem.BaseMaterialType )
            return false;

        bool ThisHasAnySockets = GemSockets is object && GemSockets.Count > 0;
        bool OtherHasAnySockets = OtherItem.GemSockets is object && OtherItem.GemSockets.Count > 0;
        if ( ThisHasAnySockets != OtherHasAnySockets )
            return false;

        // When the flag is set, items that cannot stack are never interchangeable; for example,
        // two identical spell gems give false here.
        if ( ItemsCountAsDifferentIfCannotStack == true &&
             GetCanStackWithFirstCheck( OtherItem ) == false )
            return false;

        if ( ThisHasAnySockets ) {
            if ( GemSockets.Count != OtherItem.GemSockets.Count ) return false;
            for ( int i = 0; i < GemSockets.Count; i++ ) {
                ItemGemSocket ThisSocket = GemSockets[ i ];
                ItemGemSocket OtherSocket = OtherItem.GemSockets[ i ];
                if ( ( ThisSocket.SocketedGem is null ) != ( OtherSocket.SocketedGem is null ) )
                    return false;

                // The flag is passed down so that socketed gems follow the same stacking rule.
                if ( ThisSocket.SocketedGem is object && ThisSocket.SocketedGem.GetIsSameItemAs( OtherSocket.SocketedGem, ItemsCountAsDifferentIfCannotStack ) == false ) {
                    return false;
                }
            }
        }

        bool ThisHasAnyEquipEffects = EquipEffects is object && EquipEffects.Count > 0;
        bool OtherHasAnyEquipEffects = OtherItem.EquipEffects is object && OtherItem.EquipEffects.Count > 0;
        if ( ThisHasAnyEquipEffects != OtherHasAnyEquipEffects )
            return false;

        if ( ThisHasAnyEquipEffects ) {
            if ( EquipEffects.Count != OtherItem.EquipEffects.Count ) return false;
            for ( int i = 0; i < EquipEffects.Count; i++ ) {
                InventoryItemEquipEffect ThisEffect = EquipEffects[ i ];
                InventoryItemEquipEffect OtherEffect = OtherItem.EquipEffects[ i ];
                if ( ThisEffect.Type != OtherEffect.Type )
                    return false;
                if ( ThisEffect.MagnitudeType != OtherEffect.MagnitudeType )
                    return false;
            }
        }

        bool ThisHasAnyEnchantActualConditionTypes = EnchantActualConditionTypes is object && EnchantActualConditionTypes.Count > 0;
        bool OtherHasAnyEnchantActualConditionTypes = OtherItem.EnchantActualConditionTypes is object && OtherItem.EnchantActualConditionTypes.Count > 0;
        if ( ThisHasAnyEnchantActualConditionTypes != OtherHasAnyEnchantActualConditionTypes )
            return false;

        if ( ThisHasAnyEnchantActualConditionTypes ) {
            if ( EnchantActualConditionTypes.Count != OtherItem.EnchantActualConditionTypes.Count ) return false;
            for ( int i = 0; i < EnchantActualConditionTypes.Count; i++ ) {
                if ( EnchantActualConditionTypes[ i ] != OtherItem.EnchantActualConditionTypes[ i ] )
                    return false;
            }
        }

        return true;
    }

    /// <summary>
    /// The result depends on the item type; deployables take their deployment ability from the
    /// target entity, so GrowsOrDeploysInto must be a valid lookup index. A null result is not
    /// stored, so types with no ability go through the switch again on every call.
    /// </summary>
    public Ability GetAssociatedAbility() {
        if ( stored_Ability is null ) {
            switch ( TypeData.Type ) {
                case InventoryItemType.DeployableItem:
                    GameEntityTypeData GrowsIntoData = GameEntityTypeData.Lookup[ (int)GrowsOrDeploysInto ];
                    stored_Ability = Ability.CreateItemRelated(GrowsIntoData.DeploymentMethod, this);
                    break;
                case InventoryItemType.SpellScroll:        stored_Ability = Ability.CreateItemRelated(AbilityType.UseSpellScroll,              this); break;
                case InventoryItemType.InfiniteAbilityObject: stored_Ability = Ability.CreateItemRelated(AbilityType.UseInfiniteAbilityObject, this); break;
                case InventoryItemType.SingleUseAbilityObject: stored_Ability = Ability.CreateItemRelated(AbilityType.UseSingleUseAbilityObject, this); break;
                case InventoryItemType.SpellGem:           stored_Ability = Ability.CreateItemRelated(CanBeUsedToPerformAbility, this); break;
                case InventoryItemType.GrowGem:            stored_Ability = Ability.CreateItemRelated(AbilityType.UseGrowGem, this); break;
                case InventoryItemType.Crest:              stored_Ability = Ability.CreateItemRelated(AbilityType.BeginConcentratingOnSpellCrest, this); break;
                default:                                   stored_Ability = null; break;
            }
		}

        return stored_Ability;
    }
    /// <summary>
    /// Abilities for using a scroll or an ability object are replaced by the reference instance of
    /// the specific ability, so the shown name belongs to the spell and not to the generic "use"
    /// action. The tier comes from the local client's continent.
    /// </summary>
    public string GetItemName() {
        Ability CreateAbility = GetAssociatedAbility();
        if ( CreateAbility is object &&
             ( CreateAbility.TypeData.BaseType == AbilityType.UseSpellScroll ||
               CreateAbility.TypeData.BaseType == AbilityType.UseInfiniteAbilityObject ||
               CreateAbility.TypeData.BaseType == AbilityType.UseSingleUseAbilityObject ) &&
             CanBeUsedToPerformAbility != AbilityType.None ) {
            CreateAbility = AbilityTypeData.GetNonSimReferenceInstanceFor( CanBeUsedToPerformAbility );
        }

        if (CreateAbility is object) {
            string Name = CreateAbility.TypeData.GetAbilityName( CreateAbility.TypeData.GetTierOnLocalClientContinent_NonSim() );

            switch ( TypeData.Type ) {
                // Grow gems and deployables append the target entity's name after the ability
                // name, each part in its own color tag.
                case InventoryItemType.GrowGem:            Name = "[#999999]" + Name + ":[#fffc26] " + GameEntityTypeData.Lookup[(int)GrowsOrDeploysInto].Name + "[#ffffff]"; break;
                case InventoryItemType.DeployableItem:     Name = "[#999999]" + Name + ":[#fffc26] " + GameEntityTypeData.Lookup[(int)GrowsOrDeploysInto].Name + "[#ffffff]"; break;
                default: Name = "[#fffc26]" + Name + "[#ffffff]"; break;
            }

            return Name;
        } else {
            string Name;
            // When a material is set, TypeData.Name is used as a format string, and the material
            // name fills its placeholder.
            if (BaseMaterialType == MaterialType.None)
                Name = TypeData.Name;
            else
				Name = string.Format( TypeData.Name, MaterialTypeData.Lookup[ (int)BaseMaterialType ].GetMaterialName() );

            // Rarities without a case below get no color wrapper, so their name is returned plain.
            EnchantRarity ItemRarity = TypeData.GetEffectiveEnchantRarity(EnchantActualConditionTypes);
            string ColorBeforeTag = null;
            switch (ItemRarity) {
                case EnchantRarity.Uncommon: ColorBeforeTag = ColorMath.RarityGreenString; break;
                case EnchantRarity.Rare: ColorBeforeTag = ColorMath.RarityBlueString; break;
                case EnchantRarity.Epic: ColorBeforeTag = ColorMath.RarityPurpleString; break;
                case EnchantRarity.Legendary: ColorBeforeTag = ColorMath.RarityOrangeString; break;
            }
            if (ColorBeforeTag is object)
                Name = ColorBeforeTag + Name + ColorMath.WhiteString;
                        
            return Name;
        }
    }
    /// <summary>
    /// Writes the name, then, when full, either the material description or, for items with no
    /// material, the ability or deployable entity description; the material case replaces the
    /// type-based one.
    /// </summary>
    public void GetItemDescription(ZenmevelCharacterBuffer Buffer, bool IncludeFullDescription) {
        Buffer.Add(GetItemName());
        if (IncludeFullDescription) {
            if (BaseMaterialType == MaterialType.None) {
                switch (TypeData.Type) {
                    case InventoryItemType.SpellGem:
                    case InventoryItemType.SpellScroll:
                    case InventoryItemType.InfiniteAbilityObject:
                    case InventoryItemType.SingleUseAbilityObject:
                        Buffer.Add("\n\n").Add(AbilityTypeData.Lookup[(int)CanBeUsedToPerformAbility].GetAbilityDescription());
                        break;
                    case InventoryItemType.DeployableItem: Buffer.Add("\n\n").Add(GameEntityTypeData.Lookup[ (int)GrowsOrDeploysInto ].EntityDescriptionForCraftingAndInventory); break;
                }
            } else {
                Buffer.Add("\n\n").Add(MaterialTypeData.Lookup[(int)BaseMaterialType].GetMaterialDescription());
            }
        }
    }

    static readonly ZenmevelCharacterDoubleBuffer tempBuffer_WriteStatisticsToTextLineList = new ZenmevelCharacterDoubleBuffer();
    /// <summary>
    /// Writes the name and description, the quantity, ability statistics, equip effects, condition
    /// lines and then sockets, calling itself for each socketed gem.
    /// </summary>
    public void WriteItemStatisticsToBuffer( 
            ZenmevelCharacterDoubleBuffer Buffer, 
            InventoryItem.WriteStatisticsToBufferType DisplayType, 
            int ForTier, 
            int Quantity,
            bool AddNewlineAtStart
            ) {
        {//item description and name block
            // The temporary buffer is released in finally, so it is returned even if building the
            // description throws.
            ZenmevelCharacterBuffer FullDescription = ZenmevelCharacterBuffer.AcquireTemporaryBuffer();
            try {
                GetItemDescription( FullDescription, true );
                if ( AddNewlineAtStart )
					Buffer.Add('\n');
                Buffer.Add( FullDescription.ToString() );
            } finally {
                ZenmevelCharacterBuffer.ReleaseTemporaryBuffer();
            }
        }
        // A Quantity of 0 writes nothing; 3 appends " (x3)".
        if ( Quantity != 0 )
            Buffer.Add( " (x" ).Add( Quantity ).Add( ')' );

        Ability CreateAbility = GetAssociatedAbility();
        if ( CreateAbility is object ) {
            // A specific ability's statistics come from its reference instance, while cooldowns
            // always come from the related item's type data when there is one.
            if ( CanBeUsedToPerformAbility != AbilityType.None ) {
                Ability NonSimReferenceAbility = AbilityTypeData.GetNonSimReferenceInstanceFor( CanBeUsedToPerformAbility );
                NonSimReferenceAbility.TypeData.WriteAbilityStatisticsToBuffer( Buffer, CreateAbility.RelatedItem is object ? CreateAbility.RelatedItem.TypeData.ItemSpecificCooldowns : null , ForTier, false );
            } else {
                CreateAbility.TypeData.WriteAbilityStatisticsToBuffer( Buffer, CreateAbility.RelatedItem is object ? CreateAbility.RelatedItem.TypeData.ItemSpecificCooldowns : null, ForTier, false );
            }
        }

        if (EquipEffects is object && EquipEffects.Count > 0) {
            // Gem displays skip this header so that their effect lines follow the parent's socket
            // label directly.
            if (DisplayType != WriteStatisticsToBufferType.ForSocketedGemDisplay)
                Buffer.Add("\n\n").Add(Language.Current.GetValue("ItemStatistics_WhenEquipped"));
            for (int i = 0; i < EquipEffects.Count; i++) {
                InventoryItemEquipEffect Effect = EquipEffects[i];

                // Localization keys are built from the enum names, so renaming an effect or
                // magnitude value changes which text is looked up.
                Buffer.Add('\n').Add(Language.Current.GetValue("InventoryItemEquipEffectType_Name_" + Effect.Type));

                if (Effect.GetShouldDisplayMagnitude())
                    Buffer.Add(" (").Add(Language.Current.GetValue("InventoryItemEquipEffectMagnitudeType_Name_" + Effect.MagnitudeType)).Add(')');
            }
        }
        //Condition-based effect block
        if (EnchantActualConditionTypes is object && EnchantActualConditionTypes.Count > 0) {
            if ( DisplayType != WriteStatisticsToBufferType.ForSocketedGemDisplay ) {
                Buffer.Add("\n\n");
                Buffer.Add( Language.Current.GetValue( "ItemStatistics_WhenEquipped" ) );
                // The slot suffix is only added when the type can go in a specific slot.
                if (TypeData.MayBeEquippedInSlotType != EquipmentSlotType.None ) {
                    Buffer.Add( ' ' );
                    Buffer.Add( Language.Current.GetValue( "InSlot_" + TypeData.MayBeEquippedInSlotType ) );
                    Buffer.Add( ':' );
                }
            }
            for ( int i = 0; i < EnchantActualConditionTypes.Count; i++ ) {
                OngoingConditionTypeData CondData = OngoingConditionTypeData.Lookup[ ( int )EnchantActualConditionTypes[ i ] ];
                // Each condition writes its own line and is given the whole list, so its text can
                // depend on the other conditions.
                CondData.EnchantOnly_WriteDescriptionToBuffer( Buffer, EnchantActualConditionTypes );
            }
        }

        // Sockets are numbered from 1; each gem is written with quantity 0 and a leading newline.
        if ( DisplayType != WriteStatisticsToBufferType.ForDisplayingCrestOnSocketingInterface ) {
            if ( GemSockets is object && GemSockets.Count > 0 ) {
                Buffer.Add( "\n\n" ).Add( Language.Current.GetValue( "ItemStatistics_Sockets" ) );
                for ( int i = 0; i < GemSockets.Count; i++ ) {
                    InventoryItem SocketedGem = GemSockets[ i ].SocketedGem;
                    Buffer.Add( "\n\n" ).Add( Language.Current.GetValue( "ItemStatistics_Socket" ) ).Add( ' ' ).Add( i + 1 ).Add( ':' );
                    if ( SocketedGem is null )
                        Buffer.Add( ' ' ).Add( Language.Current.GetValue( "Socket_Empty" ) );
                    else
                        SocketedGem.WriteItemStatisticsToBuffer( Buffer, WriteStatisticsToBufferType.ForSocketedGemDisplay, ForTier, 0, true );
                }
            }
        }
    }

    /// <summary>
    /// Searches this item and then, recursively, every socketed gem, so a match at any depth
    /// returns true.
    /// </summary>
    public bool GetHasItemWithTypeAndAbilityType(InventoryItemType ItemType, AbilityType AbilityType) {
        if (TypeData.Type == ItemType && CanBeUsedToPerformAbility == AbilityType)
            return true;

        if (GemSockets is object) {
            for (int i = 0; i < GemSockets.Count; i++) {
                InventoryItem Gem = GemSockets[i].SocketedGem;
                if (Gem is null) continue;

                if (Gem.GetHasItemWithTypeAndAbilityType(ItemType, AbilityType))
                    return true;
            }
        }
        return false;
    }


    /// <summary>
    /// Scaling is not allowed here, so a deployable that becomes a static object yields null.
    /// </summary>
    public IGameImage GetIconAnimatorImage() {
        return GetIconAnimatorImage( false, out bool MustBeScaled );
    }
    /// <summary>
    /// Uses the specific ability's icon when there is one; otherwise it falls back to the deploy
    /// target's animator or deployable icon, or to the related item's own animator. MustBeScaled is
    /// only set to true when the static object's first animator image is returned.
    /// </summary>
    public IGameImage GetIconAnimatorImage(bool AllowMustBeScaled, out bool MustBeScaled) {
        Ability CreateAbility = GetAssociatedAbility();
        Ability NonSimReferenceAbility = CreateAbility;
        MustBeScaled = false;

        if ( CreateAbility is object &&
             ( CreateAbility.TypeData.BaseType == AbilityType.UseSpellScroll ||
               CreateAbility.TypeData.BaseType == AbilityType.UseInfiniteAbilityObject ||
               CreateAbility.TypeData.BaseType == AbilityType.UseSingleUseAbilityObject ) &&
             CanBeUsedToPerformAbility != AbilityType.None ) {
            NonSimReferenceAbility = AbilityTypeData.GetNonSimReferenceInstanceFor( CanBeUsedToPerformAbility );
        }

        // Items with no ability use their own animator image; if there is none, execution falls
        // through to the final null.
        if (CreateAbility is null) {//a non-spell scroll
            OtherAnimator Anim = GetIconAnimatorInterior();
            if (Anim is object)
                return Anim.Image;//If nobody specifies an icon, then we get the old images
        } else {//this was created by an ability, so let's work off of that
            if (NonSimReferenceAbility.TypeData.Icon is object) {
                return NonSimReferenceAbility.TypeData.Icon;
            } else {
                if ( CreateAbility.RelatedItem is object ) {
                    if ( CreateAbility.RelatedItem.GrowsOrDeploysInto != GameEntityType.None ) {
                        GameEntityTypeData Data = GameEntityTypeData.Lookup[ ( int )CreateAbility.RelatedItem.GrowsOrDeploysInto ];
                        if ( Data.Category == GameEntityCategory.StaticObject ) {//these ones want to scale it to fit kinda better
                            if ( AllowMustBeScaled ) {
                                MustBeScaled = true;
                                // The first animator's image of the static object is returned, and
                                // MustBeScaled tells the caller to scale it to fit.
                                return Data.StaticObjectSubData.Animators[ 0 ].Image;
                            } else {//just give up for now, and default to ceiling icon
                                return null;
                            }
                        } else {
                            return GameEntityTypeData.Lookup[ ( int )CreateAbility.RelatedItem.GrowsOrDeploysInto ].DeployableIcon;
                        }
                    } else {
                        OtherAnimator Anim = CreateAbility.RelatedItem.GetIconAnimatorInterior();
                        if ( Anim is object )
                            return CreateAbility.RelatedItem.GetIconAnimatorInterior().Image;//this was created by an item that was created by a recipe, where we want the item icon specifically.
                    }
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Prefers the icon animator of the specific ability (resolved the same way as in GetItemName),
    /// and otherwise uses the type's animator for the item's base material, indexed with None
    /// included.
    /// </summary>
    private OtherAnimator GetIconAnimatorInterior() {
        Ability CreateAbility = GetAssociatedAbility();
        if ( CreateAbility is object &&
             ( CreateAbility.TypeData.BaseType == AbilityType.UseSpellScroll ||
               CreateAbility.TypeData.BaseType == AbilityType.UseInfiniteAbilityObject ||
               CreateAbility.TypeData.BaseType == AbilityType.UseSingleUseAbilityObject ) &&
             CanBeUsedToPerformAbility != AbilityType.None ) {
            CreateAbility = AbilityTypeData.GetNonSimReferenceInstanceFor( CanBeUsedToPerformAbility );
        }

        if (CreateAbility is object ) {
            if (CreateAbility.TypeData.IconAnimator is object) return CreateAbility.TypeData.IconAnimator;
        }
        return TypeData.IconAnimatorsByBaseMaterial[(int)BaseMaterialType];
    }


    public IGameImage GetRarityNicheImage() {
        if (EnchantActualConditionTypes is null) return null;//this being null immediately means this isn't an enchant at all

        // The rarity value is used directly as the index into the per-rarity icon array.
        EnchantRarity Rarity = GetRarity();
        return InventoryItemTypeData.RarityNicheIconByRarity[(int)Rarity];
    }
    /// <summary>
    /// The result is worked out from the type data together with this item's own condition list,
    /// which may be null.
    /// </summary>
    public EnchantRarity GetRarity() {
        return TypeData.GetEffectiveEnchantRarity(EnchantActualConditionTypes);
    }
}
