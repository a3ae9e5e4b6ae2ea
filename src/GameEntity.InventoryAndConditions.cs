/*
 * Handles an entity's combat-log damage reports, its inventory, death drops, ongoing conditions
 * and the first step of its removal. Damage reports either merge into a per-weakspot queue on a
 * monster, which ProcessMonsterDamageResults later turns into rate-limited floating numbers, or
 * into game-wide results keyed by source name for the locally controlled character. Inventory
 * methods create the inventory lazily and share one static scratch list for transfer totals, so
 * TransferAllInventoryTo clears that list before and after use. Death drops run in two modes: the
 * process generating an AbilityUseResult rolls the drops and records them on it, and other
 * processes replay the recorded entities.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// This effectively is an instance of a GameEntityType
/// </summary>
public partial class GameEntity
{
    /// <summary>
    /// Entry point for damage reporting. It does nothing on a multiplayer server, for a null
    /// ability, or when the recorded consequence shows no damage and no shield absorption. It then
    /// hands the same consequence to both the monster and the local-character reporters, and each
    /// of them filters for itself.
    /// </summary>
    public void ReportOnDamageDealt(Ability Ability, GameEntity EntityUsingAbility, int WeakspotIndex, AbilityUseResult Result)
    {
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerServer)
            return;
        if (Ability == null)
            return;

        // The accumulated consequence is read once here and passed down, so both reporters see
        // identical numbers.
        RecordedDamageConsequence AccumulatedConsequence = Result.GetRecordedDamageConsequence();
        if (AccumulatedConsequence.DamageOrHealingDoneToTarget + AccumulatedConsequence.DamageAbsorbedByShield <= 0)
            return; //we need both checks in case of full mitigation and no shield, but we can short-circuit by checking both at once here.
        // Healing abilities listed here end the report before either reporter runs, so they never
        // reach the monster popups or the local results.
        switch (Ability.TypeData.RawType)
        {
            case AbilityType.IlariHealCharacter:
            case AbilityType.HealingTouch:
            case AbilityType.MinorHealFromAttractiveDrop:
            case AbilityType.MinorHealFromAttractiveDrop_HealingNonPlayerEntity:
            case AbilityType.AllyMissionBaseHealing:
                //never report on any of these for the combat log
                return;
        }

        // Both calls run for every report. The monster reporter only acts when CalculateIsMonster
        // is true, and the local reporter only acts when this entity is the locally controlled
        // player character.
        ReportOnDamageDealtIfMonster(Ability, AccumulatedConsequence, EntityUsingAbility, WeakspotIndex, Result);
        ReportOnDamageDealtIfLocalEntity(Ability, AccumulatedConsequence, EntityUsingAbility, Result);
    }
    /// <summary>
    /// Adds the shield-absorbed and dealt amounts into the queued result for the struck weakspot.
    /// Only positive parts are added, so a consequence of 0 damage and 20 absorbed raises only
    /// DamageBlockedByShield by 20.
    /// </summary>
    private void ReportOnDamageDealtIfMonster(Ability Ability, RecordedDamageConsequence consequence, GameEntity EntityUsingAbility, int WeakspotIndex, AbilityUseResult Result)
    {
        if (!CalculateIsMonster())
            return;

        string sourceString = "";
        if (EntityUsingAbility != null && EntityUsingAbility != this)
            sourceString = EntityUsingAbility.GetEffectiveEntityName();
        if (sourceString == null || sourceString == "")
            sourceString = Ability.TypeData.BaseAbilityName;
        // Hits on the same weakspot merge into one queued entry. A fresh entry is created only
        // when no queued entry has this index.
        IncomingDamageResult result = FindOrCreateDamageResultForDefiniteDamageToMonster(WeakspotIndex);

        if (consequence.DamageAbsorbedByShield > 0)
            result.DamageBlockedByShield += consequence.DamageAbsorbedByShield;
        if (consequence.DamageOrHealingDoneToTarget > 0)
            result.TotalDamage += consequence.DamageOrHealingDoneToTarget;
    }

    /// <summary>
    /// Records damage taken by the locally controlled player character into game-wide results
    /// grouped by a source name.
    /// </summary>
    private void ReportOnDamageDealtIfLocalEntity(Ability Ability, RecordedDamageConsequence consequence, GameEntity EntityUsingAbility, AbilityUseResult Result)
    {
        if (PlayerCharacterInstanceSubData == null || Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity != this)
            return;

        // The source name is the attacker's effective name. It falls back to the ability's base
        // name when the attacker is null, is this entity, or has a null or empty name, so
        // self-inflicted damage is grouped under the ability.
        string sourceString = "";
        if (EntityUsingAbility != null && EntityUsingAbility != this)
            sourceString = EntityUsingAbility.GetEffectiveEntityName();
        if (sourceString==null || sourceString=="")
            sourceString = Ability.TypeData.BaseAbilityName;
        
        // Hits from sources with the same name share one result object, so repeated hits add up
        // instead of making new entries.
        IncomingDamageResult result = Game.Instance.FindOrCreateDamageResultForDefiniteDamage(sourceString);
        
        if (consequence.DamageAbsorbedByShield > 0)
            result.DamageBlockedByShield += consequence.DamageAbsorbedByShield;
        if (consequence.DamageOrHealingDoneToTarget > 0)
            result.TotalDamage += consequence.DamageOrHealingDoneToTarget;

    }
    /// <summary>
    /// Returns false for anything without actor data, any ally, anything without character data, or
    /// an actor with no monster scale that is no spawner.
    /// </summary>
    public bool CalculateIsMonster() //Use to decide on anything BUT the combat log, because the combat log uses a set list of monster "types", burned in from the start, to tailor it
    {
        // An entity counts as a monster only if it has actor data, a MonsterAllyType of zero or
        // less, and character instance data. It must also have either a monster scale above None
        // or a spawner type above None; having one of the two is enough.
        if (TypeData.ActorSubData == null || TypeData.ActorSubData.MonsterAllyType > 0 || CharacterInstanceSubData == null || (TypeData.ActorSubData.MonsterScale <= MonsterScale.None && TypeData.ActorSubData.MonsterSpawnerType <= MonsterSpawnerType.None)) //note: this is intentionally similar to the logic in ShouldBecomeAllied, on MBCharacterEntityShared
            return false;

        return true;
    }

    /// <summary>
    /// Returns null for non-monsters, so callers must only use the result after the
    /// CalculateIsMonster check, as ReportOnDamageDealtIfMonster does. For a match it resets
    /// GameTimeSinceLastReported, which delays the popup while hits keep coming, and increments
    /// NumberOfSources.
    /// </summary>
    public IncomingDamageResult FindOrCreateDamageResultForDefiniteDamageToMonster(int WeakspotIndex)
    {
        if (!CalculateIsMonster())
            return null;

        if (CharacterInstanceSubData.MonsterIncomingDamageResultQueue != null)
        {
            for (int i = 0; i < CharacterInstanceSubData.MonsterIncomingDamageResultQueue.Count; i++)
            {
                IncomingDamageResult result = CharacterInstanceSubData.MonsterIncomingDamageResultQueue[i];
                if (result.WeakspotIndex == WeakspotIndex)
                {
                    result.GameTimeSinceLastReported = 0f;
                    result.NumberOfSources++;
                    return result;
                }
            }
        }

        // The queue is created lazily on first use, and ProcessMonsterDamageResults returns early
        // while it is still null.
        if (CharacterInstanceSubData.MonsterIncomingDamageResultQueue == null)
            CharacterInstanceSubData.MonsterIncomingDamageResultQueue = new List<IncomingDamageResult>();

        // New entries start with an empty label and one source. Their timers start from whatever
        // IncomingDamageResult sets, and ProcessMonsterDamageResults advances them.
        IncomingDamageResult newResult = new IncomingDamageResult("");
        newResult.NumberOfSources = 1;
        newResult.WeakspotIndex = WeakspotIndex;
        CharacterInstanceSubData.MonsterIncomingDamageResultQueue.Add(newResult);

        return newResult;
    }
    
    /// <summary>
    /// Turns queued monster damage results into floating text. Client-side only, like the reporting
    /// that fills the queue.
    /// </summary>
    public void ProcessMonsterDamageResults()
    {
        if (CharacterInstanceSubData == null || CharacterInstanceSubData.MonsterIncomingDamageResultQueue == null)
            return;
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerServer)
            return;

        // Walking backwards lets RemoveAt(i) drop a shown entry without skipping the next one.
        for (int i = CharacterInstanceSubData.MonsterIncomingDamageResultQueue.Count-1; i >= 0; i--)
        {
            IncomingDamageResult result = CharacterInstanceSubData.MonsterIncomingDamageResultQueue[i];
            // Both timers advance for every entry on every call, even while the popup gate below
            // holds output back, so held entries keep ageing toward the 1.5 second limit.
            result.GameTimeSinceFirstReported += Game.Instance.GameDeltaTime;
            result.GameTimeSinceLastReported += Game.Instance.GameDeltaTime;

            // The gate is per entity. The popup timer is reset to 0 after a popup is shown, so at
            // most one entry turns into a popup per call, and the rest wait for a later call after
            // the timer has passed 0.8.
            if (CharacterInstanceSubData.GameDeltaTimeSinceLastDamagePopup < 0.8f)
                continue; //don't spam them

            //has nothing been reported in a little bit of time, is there lots of time, or is the monster about to die and despawn? effectively we
            //want to avoid spam but always report information
            if (result.GameTimeSinceLastReported > 0.5f || result.GameTimeSinceFirstReported > 1.5f
                || ToBeRemovedAfterShrinks || DoNotSetDirectly_ToBeRemovedNow)
            {
                //okay, make the text
                string displayText = string.Format(Language.Current.GetValue("DamagePopup"), result.TotalDamage.ToString("#,##0.#"));
                // A non-negative weakspot index places the text at that weakspot, and a weakspot
                // type may supply its own format string.
                if (result.WeakspotIndex >= 0)
                {
                    Weakspot activeWeakspot = null;
                    if (TypeData.ActorSubData == null || TypeData.ActorSubData.Weakspots == null || TypeData.ActorSubData.Weakspots.Count <= result.WeakspotIndex || result.WeakspotIndex < 0)
                    {
                        //huh?
                    }
                    else
                        activeWeakspot = TypeData.ActorSubData.Weakspots[result.WeakspotIndex];
                    
                    // The replacement text is used only when the weakspot was found and its
                    // replacement string is not empty. Otherwise the localized default built above
                    // stays.
                    if (activeWeakspot != null && activeWeakspot.TypeData.ReplacementDamageText != "")
                        displayText = string.Format(activeWeakspot.TypeData.ReplacementDamageText, result.TotalDamage.ToString("#,##0.#"));


                    
                    // The size 12 and the 3 passed here match the non-weakspot branch, so both
                    // kinds of popup look the same apart from where they appear.
                    CreateFloatingTextForMinorEventAtWeakspot(displayText, ColorMath.White, 12f, 3f, result.WeakspotIndex);
                }
                else
                    CreateFloatingTextForMinorEvent(displayText, ColorMath.White, 12f, 3f);
                

                // Removing the entry and zeroing the popup timer together end this entry's report
                // and start the 0.8 second quiet period.
                CharacterInstanceSubData.MonsterIncomingDamageResultQueue.RemoveAt(i);
                CharacterInstanceSubData.GameDeltaTimeSinceLastDamagePopup = 0f;
            }
        }
        
    }

    
    /// <summary>
    /// Bosses other than vengeful ghost actors get a forced tier: 5 for Overlord and 4 for
    /// Lieutenant. Other boss types keep their tier. The short-circuit means ActorSubData is only
    /// read when the category is Actor.
    /// </summary>
    public void SetStatsAndOverridingTierIfNeeded() //sets full health etc, and also does per-tier stat buffs, which should not be done for player characters or some other entities (like ivor)
    {
        if (TypeData.Category != GameEntityCategory.Actor || TypeData.ActorSubData.IsVengefulGhost == false)
        {
            if (CharacterInstanceSubData != null && CharacterInstanceSubData.BossType != BossType.None)
            {
                switch (CharacterInstanceSubData.BossType)
                {
                    case BossType.Overlord:
                        // Writing only on change leaves the field alone when it already holds the
                        // target tier.
                        if (ActorInstanceSubData.OverridingTier != 5)
                            ActorInstanceSubData.OverridingTier = 5;
                        break;
                    case BossType.Lieutenant:
                        if (ActorInstanceSubData.OverridingTier != 4)
                            ActorInstanceSubData.OverridingTier = 4;
                        break;
                }
            }
        }
        // The tier is written before the allocation calls below, so they run with it already in
        // place. Stat allocations need character data, while non-stat allocations run for every
        // entity.
        if (CharacterInstanceSubData != null)
            CharacterInstanceSubData.ProcedurallyApplyStatAllocations(this);
        ProcedurallyApplyNonStatAllocations();
    }

    /// <summary>
    /// Convenience overload that never discards duplicates.
    /// </summary>
    public bool AddItemToInventory(InventoryItem Item)
    {
        return AddItemToInventory(Item, false);
    }
    /// <summary>
    /// Returns false for a null item or one the inventory cannot hold. It returns true both when
    /// the item is stored and when it is dropped as a duplicate, so a true result does not
    /// guarantee the inventory grew.
    /// </summary>
    public bool AddItemToInventory(InventoryItem Item, bool AllowDiscardingOfDuplicates)
    {
        if (Item == null)
            return false;

        // Entities without an inventory get one on their first item.
        if (Inventory == null)
            Inventory = global::Inventory.Create();

        if (!Inventory.GetCanHold(Item))
            return false;

        if (AllowDiscardingOfDuplicates && ShouldDiscardAsDuplicate(Item))
            return true; //we return true as leaving this false would send back logic that this is less cool than it actually is

        // The item is stored before the hint checks run, so the slot-count check below already
        // includes it.
        Inventory.Store(Item, this);

        // The opt-out hints only appear after game start, off the server, and only when the
        // receiving entity is the one the local player controls and it is inside a chunk.
        if (Game.Instance.RunStatus != RunStatus.GameStart && Game.Instance.ProcessMode != ProcessMode.MultiplayerServer && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity != null
            && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID == this.PrimaryKeyID
            && CurrentChunk != null)
        {
            // Picking up a spell gem whose ability has an offensive long-range cooldown while in a
            // settlement, stash room or intro mission triggers a hint.
            if (CurrentChunk.GetIsSettlementOrStashRoomOrIsPartOfIntroMission()
                && Item.TypeData.Type == InventoryItemType.SpellGem && AbilityTypeData.Lookup[(int)Item.CanBeUsedToPerformAbility].GetHasCooldownOfType(CooldownType.OffensiveLongRangeSpell))
            {
                PopUpOptOutDoNotWorryMessageIfLocalPlayer(OptOutType.PlayerJustPickedUpLongRangeSpellInIntroMissionOrSettlement);
            }

            // The second hint fires once the populated usable slots reach 11 or more in those same
            // places. It is checked again on every later pickup there, and whether it repeats is
            // left to the opt-out popup.
            if (CurrentChunk.GetIsSettlementOrStashRoomOrIsPartOfIntroMission()
                && Inventory.GetNumberOfPopulatedUsablesSlots() >= 11 )
            {
                PopUpOptOutDoNotWorryMessageIfLocalPlayer(OptOutType.PlayerJustGot11thOrMoreInventorySlotInIntroMissionOrSettlementOrStashRoom);
            }
        }
        return true;
    }

    /// <summary>
    /// Materials that can only go into the settlement stockpile are never treated as duplicates.
    /// Other items are duplicates if any occupied inventory slot or any equipped item says so
    /// through its own GetShouldDiscardAsDuplicate.
    /// </summary>
    public bool ShouldDiscardAsDuplicate(InventoryItem OtherItem)
    { //will return true if this entity already has such an item, according to the item's own logic
        if (OtherItem.BaseMaterialType != MaterialType.None)
        {
            MaterialTypeData materialTypeData = MaterialTypeData.Lookup[(int)OtherItem.BaseMaterialType];
            if (materialTypeData.IsMaterialThatCanOnlyBePutInTheSettlementStockpileForCrafting)
                return false;
        }

        if (Inventory != null)
        {
            // Only the inventory rows relevant to the item's type data are searched, not the whole
            // inventory.
            List<InventorySlot[]> rows = Inventory.GetRowListRelevantToItemTypeData(OtherItem.TypeData);

            for (int i = 0; i < rows.Count; i++)
            {
                InventorySlot[] row = rows[i];
                for (int j = 0; j < row.Length; j++)
                {
                    InventorySlot Slot = row[j];
                    // Empty slots and slots with a count of zero or less are skipped, so a
                    // leftover item reference with no count cannot mark a duplicate.
                    if (Slot.Item == null || Slot.NumberOfItems <= 0)
                        continue;

                    if (Slot.Item.GetShouldDiscardAsDuplicate(OtherItem))
                        return true;
                }
            }
        }
        // Equipped items are checked as well as carried ones, so an item equipped elsewhere still
        // blocks a duplicate pickup.
        if (CharacterInstanceSubData != null && CharacterInstanceSubData.EquipmentSlots != null)
        {
            for (int i = 0; i < CharacterInstanceSubData.EquipmentSlots.Length; i++ )
            {
                EquipmentSlot slot = CharacterInstanceSubData.EquipmentSlots[i];
                if (slot == null || slot.EquippedItem == null)
                    continue;
                if (slot.EquippedItem.GetShouldDiscardAsDuplicate(OtherItem))
                    return true; //we can just return true because we're never going to be considering switching an item in an inventory with a different item equipped.
                //This was messing up the state clone checker when we were comparing inventories because we returned false after seeing one version of a duplicate (not equipped) but not the other (equipped)
            }
        }

        return false;
    }

    /// <summary>
    /// Each count and removal overload below treats a missing inventory as empty: it returns 0,
    /// false or null, or does nothing.
    /// </summary>
    public int GetAmountOfItemInInventory(InventoryItem InventoryItem)
    {
        if (Inventory == null)
            return 0;

        return Inventory.GetAmountOfItem(InventoryItem);
    }

    public int GetAmountOfItemInInventory(InventoryItemType ItemType, MaterialType MaterialType)
    {
        if (Inventory == null)
            return 0;

        return Inventory.GetAmountOfItem(ItemType, MaterialType);
    }
    public bool GetHasAnyItemsInInventory()
    {
        if (Inventory == null)
            return false;

        return Inventory.GetHasAnyItems();
    }

    public void RemoveOneOfThisItemFromInventory(InventoryItem InventoryItem)
    {
        if (Inventory == null)
            return;

        Inventory.WithdrawOneOfThisItem(InventoryItem);
    }

    /// <summary>
    /// Unlike the first overload, this one returns the withdrawn item and limits the withdrawal to
    /// the given slot.
    /// </summary>
    public InventoryItem RemoveOneOfThisItemFromInventory(InventoryItem InventoryItem, InventorySlot RequiredSlot)
    {
        if (Inventory == null)
            return null;

        return Inventory.WithdrawOneOfThisItem(InventoryItem, RequiredSlot);
    }

    public InventoryItem RemoveOneOfThisItemFromInventory(InventoryItemType InventoryItemType, MaterialType MaterialType)
    {
        if (Inventory == null)
            return null;

        return Inventory.WithdrawOneOfThisItem(InventoryItemType, MaterialType);
    }


    /// <summary>
    /// The return value is whether everything was transferred. If true, there was nothing left over here, otherwise there was and the caller should deal with that.
    /// </summary>
    /// <param name="Destination">Who should get it</param>
    public bool TransferAllInventoryTo(GameEntity Destination, bool ShowMessages, string CharacterName, bool InventoryCanNeverBeReduced, bool UsesEitherWhitelistOrBlacklistForPickup, bool AllowDiscardingOfDuplicates)
    {
        // An entity with no inventory has nothing left over, so this counts as a full transfer.
        if (Inventory == null)
            return true;

        // The static scratch list collects per-item totals for the pickup messages. It is cleared
        // here and at the end so totals from another transfer never leak in.
        tempInventoryTransferQuantities.Clear();

        InventoryItem item;
        int inventoryIndexIfAnyInfiniteItem = 0;
        // When either flag is set, items are copied without being withdrawn, so the source is
        // never emptied and the result starts as false. A plain transfer starts at true and drops
        // to false as soon as one item is refused.
        bool returnValue = !InventoryCanNeverBeReduced && !UsesEitherWhitelistOrBlacklistForPickup;
        // Caps the loop at 10000 items taken, as a stop for inventories that keep returning items.
        int breakingFailsafe = 0;
        while(true)
        {
            // In copy mode the index walks through the items one by one. In withdraw mode the
            // first item is withdrawn from the current index, so the index only moves past items
            // that were refused and put back.
            item = InventoryCanNeverBeReduced || UsesEitherWhitelistOrBlacklistForPickup
                ? Inventory.GetItemAtIndex(inventoryIndexIfAnyInfiniteItem, true)
                : Inventory.WithdrawFirstItem(inventoryIndexIfAnyInfiniteItem);
            if (item == null || breakingFailsafe >= 10000)
                break;
            breakingFailsafe += 1;
            // The destination inventory is created lazily, like the one in AddItemToInventory.
            if (Destination.Inventory == null)
                Destination.Inventory = global::Inventory.Create();

            if (Destination.Inventory.GetCanHold(item))
            {
                if (InventoryCanNeverBeReduced || UsesEitherWhitelistOrBlacklistForPickup)
                {
                    // In copy mode the whole stack count at this index is copied, one
                    // AddItemToInventory call per unit. Only additions that returned true are
                    // counted for the messages.
                    int amountToProceedWith = Inventory.GetItemCountAtIndex(inventoryIndexIfAnyInfiniteItem);
                    //boss scrolls, especially the upgraded ones, just insta-fill the inventory, which is more than slightly dumb,
                    //so this is making us only get the extra count from them if we don't already have one,
                    //because in that case our quantity will be one more than their quantity.
                    if (InventoryCanNeverBeReduced)
                        amountToProceedWith -= Destination.Inventory.GetAmountOfItem(item);

                    for (int i = 0; i < amountToProceedWith; i++)
                        if (Destination.AddItemToInventory(item, AllowDiscardingOfDuplicates))
                            AddToTempItemQuantityHelper(item);
                    // The index advances after each item in copy mode, since nothing is withdrawn
                    // and the same index would return the same item again.
                    inventoryIndexIfAnyInfiniteItem += 1;
                }
                else
                {
                    // In withdraw mode the item has already left the source, and it is counted
                    // once whatever AddItemToInventory returns.
                    Destination.AddItemToInventory(item, AllowDiscardingOfDuplicates);
                    AddToTempItemQuantityHelper(item);
                }
            }
            else
            {
                if (!InventoryCanNeverBeReduced && !UsesEitherWhitelistOrBlacklistForPickup)
                    AddItemToInventory(item); //put it back
                inventoryIndexIfAnyInfiniteItem += 1;
                returnValue = false;
            }
        }

        // Each entry in the scratch list is one group of interchangeable items with its
        // transferred count. Each entry with a count above zero gets a chat-style message when
        // ShowMessages is set.
        for (int i = 0; i < tempInventoryTransferQuantities.Count; i++)
        {
            Pair<InventoryItem, int> pair = tempInventoryTransferQuantities[i];
            if (pair.RightItem > 0 && pair.LeftItem != null)
            {
                if (ShowMessages)
                {
                    // The message takes the character name, the item name, the count just
                    // transferred and the destination's new total. That total comes from the
                    // settlement stockpile for materials that can only be stored there.
                    ZenmevelGUIManager.Instance.AddLocalMessage(
                        string.Format(Language.Current.GetValue("PickUpItem")
                            , CharacterName
                            , pair.LeftItem.GetItemName()
                            , pair.RightItem
                            , Destination.GetTotalOfThisItemAvailableToThisPlayer(pair.LeftItem)), ColorMath.White);

                    //now we want to show a floating text version of this message at the very least, since we ahve the data handy
                    if (i == 0)
                    {
                        string floatingMessage;
                        if (tempInventoryTransferQuantities.Count == 1)
                        {
                            floatingMessage = string.Format(
                                Language.Current.GetValue("PickUpItemFloatingText")
                                , pair.LeftItem.GetItemName()
                                , pair.RightItem);
                        }
                        else
                        {
                            // With several entries, the counts are summed and the label says
                            // consciousness shards only when every entry is one of the six shard
                            // colours. For example, 3 yellow and 2 blue shards show 5 shards, and
                            // adding 1 other item shows 6 various items.
                            bool anyNonconsciousnessStoneItems = false;
                            int totalItemCount = 0;
                            for (int j = 0; j < tempInventoryTransferQuantities.Count; j++)
                            {
                                Pair<InventoryItem, int> subPair = tempInventoryTransferQuantities[j];
                                if (subPair.RightItem > 0 && subPair.LeftItem != null)
                                {
                                    switch (subPair.LeftItem.BaseMaterialType)
                                    {
                                        case MaterialType.ConsciousnessShardYellow:
                                        case MaterialType.ConsciousnessShardPurple:
                                        case MaterialType.ConsciousnessShardGreen:
                                        case MaterialType.ConsciousnessShardRed:
                                        case MaterialType.ConsciousnessShardWhite:
                                        case MaterialType.ConsciousnessShardBlue:
                                            //do nothing
                                            break;
                                        default:
                                            anyNonconsciousnessStoneItems = true;
                                            break;
                                    }
                                    totalItemCount += subPair.RightItem;
                                }
                            }

                            floatingMessage = string.Format(
                                Language.Current.GetValue("PickUpItemFloatingText")
                                , Language.Current.GetValue(anyNonconsciousnessStoneItems ? "PickUpFloatingItemName_VariousItems" : "PickUpFloatingItemName_ConsciousnessShards")
                                , totalItemCount);
                        }
                        // The floating text appears over the destination, slightly larger than the
                        // damage popups and for 2.5.
                        Destination.CreateFloatingTextForMinorEvent(floatingMessage, ColorMath.White, 14f, 2.50f);
                    }
                }
            }
            
        }
        // Cleared again so no stale counts stay in the shared static list between calls.
        tempInventoryTransferQuantities.Clear();

        return returnValue;
    }

    /// <summary>
    /// Adds one to the count of the first entry whose item is interchangeable with this one, or
    /// starts a new entry with a count of 1. Because matching uses interchangeability, equal but
    /// separate item objects share one count.
    /// </summary>
    private static void AddToTempItemQuantityHelper(InventoryItem baseItem)
    {     
        bool found = false;
        for (int i = 0; i < tempInventoryTransferQuantities.Count; i++)
        {
            var pair = tempInventoryTransferQuantities[i];
            if (pair.LeftItem.GetIsInterchangeableWith(baseItem, false))
            {
                found = true;
                pair.RightItem += 1;
                // The modified copy is stored back at index i, which keeps the count when Pair is
                // a value type.
                tempInventoryTransferQuantities[i] = pair;
                break;
            }
        }

        if (!found)
            tempInventoryTransferQuantities.Add(Pair<InventoryItem, int>.Create(baseItem, 1));
    }

    //this is for floating text purposes on transfers, as such we don't need a low-alloc
    //version and a regular version, since we only want one instance anyway.
    private int GetTotalOfThisItemAvailableToThisPlayer(InventoryItem Item)
    {
        // Returns 0 for a null item. Stockpile-only materials are counted from the relevant
        // settlement inventory, and every other item from this entity's own inventory.
        if (Item == null)
            return 0;

        if (Item.BaseMaterialType != MaterialType.None && MaterialTypeData.Lookup[(int)Item.BaseMaterialType].IsMaterialThatCanOnlyBePutInTheSettlementStockpileForCrafting)
        {
            return GetCountOfMaterialInRelevantSettlementInventory(Item.BaseMaterialType);
        }
        else
        {
            int totalCount = GetAmountOfItemInInventory(Item);
            return totalCount;
        }
    }

    /// <summary>
    /// Spawns death drops around this entity in its chunk. The generating process decides and
    /// records them on the result, and other processes replay exactly the recorded entities at the
    /// recorded spots, so all sides agree. Player characters and entities outside a chunk drop
    /// nothing.
    /// </summary>
    public void CheckForDroppingItemsOnDeath(AbilityUseResult Result)
    {
        if (CurrentChunk == null)
            return;
        if (PlayerCharacterInstanceSubData != null)
            return; //Don't drop items for player characters for now

        GameEntityType deathDropType;
        // Only the generating process applies the kill rules. A non-boss that no player sim has
        // damaged drops nothing, and removal data can veto drops.
        if (Result.IsBeingGeneratedByThisProcess)
        {
            if (HasBeenDamagedByAnyPlayerSim == false)
            {
                if (CharacterInstanceSubData == null || CharacterInstanceSubData.BossType == BossType.None)
                    return; //seemingly not killed by a player character. Wouldn't want environmental explosions to cause boss drops, for example
            }

            if (CurrentRemovalData != null && CurrentRemovalData.ShouldTriggerExplosionAnimationsAndItemDrops == false)
                return; //seemingly killed in some way that means we should not treat it as if it died for death drops

            deathDropType = TypeData.DeathDropsType;
            // The chosen drop type is stored on the result so the playback branch reads the same
            // type instead of looking it up again.
            Result.RandomlySelectedItemDropType = deathDropType;
        }
        else
            deathDropType = Result.RandomlySelectedItemDropType;
        
        // GameEntityType.None means this entity has no death drop, in both generation and
        // playback.
        if (deathDropType == GameEntityType.None)
            return;

        GameEntity dropped;
        ZenmevelPoint valueToUse;

        if (Result.IsBeingGeneratedByThisProcess)
        {
            // Health drops are suppressed in dungeons whose parent mission type forbids health
            // drops from enemies. A ParentMissionTypeID of 0 or less skips that lookup.
            if (deathDropType == GameEntityType.MinorHealingAttractiveDrop)
            {
                if (CurrentChunk != null && CurrentChunk.Metadata.DungeonNode.Dungeon.ParentMissionTypeID > 0)
                {
                    MissionTypeData mTypeData = MissionTypeData.Lookup[CurrentChunk.Metadata.DungeonNode.Dungeon.ParentMissionTypeID];
                    if (mTypeData.ShouldNotAllowHealthDropsFromEnemies)
                        return; //don't do anything
                }
            }
            
            //layouts of emplacements and stuff makes it impossible
            //to do equal chances for all the points all around it,
            //but doing this is likely to be better than not trying
            ZenmevelRectangle collisionRect = GetCollisionRectangle(CollisionType.WithActor, CollisionFlavor.Regular);

            //the trap on emplacements was that with only a light solid coll, it wouldn't count, so it
            //would project into the box, as the bounds check only used half-height. So now we push it up.

            collisionRect.Height -= 10; 

            List<InventoryItem> specificItemDropsOrNull = null;
            int minorQuantityToDrop = 0;
            // For every type except SmallChest, each specific item gets its own drop entity. A
            // SmallChest puts all its items into the first entity it creates.
            bool treatAsSingleEntity = TypeData.Type != GameEntityType.SmallChest;
            switch (deathDropType)
            {
                case GameEntityType.MinorHealingAttractiveDrop:
                    // Health drop count example: a roll of 10 with a multiplier of 1.5 rounds to
                    // 15, and a Lieutenant then multiplies that by 6 to give 90 separate drop
                    // entities. The type multiplier is always applied before the boss factor.
                    minorQuantityToDrop = Configuration.PermanentRandom.NextInclus(6, 14);

                    if (TypeData.ActorSubData != null && TypeData.ActorSubData.HealthDropQuantityMultiplier != 1f)
                        minorQuantityToDrop = Mathf.RoundToInt(minorQuantityToDrop * TypeData.ActorSubData.HealthDropQuantityMultiplier);

                    if (CharacterInstanceSubData != null && CharacterInstanceSubData.BossType != BossType.None)
                    {
                        switch (CharacterInstanceSubData.BossType)
                        {
                            case BossType.MicroBoss:
                                minorQuantityToDrop *= 2;
                                break;
                            case BossType.Miniboss:
                            case BossType.MinibossThatActsLikeMicroBoss:
                                minorQuantityToDrop *= 3;
                                break;
                            case BossType.Lieutenant:
                                minorQuantityToDrop *= 6;
                                break;
                            case BossType.Overlord:
                                minorQuantityToDrop *= 12;
                                break;
                        }
                    }
                    break;
                default:
                    // Any other drop type gets its contents from
                    // GetOnDeathDropsForNonPlayerEntity. A null list from there falls into the
                    // per-count branch below with a count of zero, so nothing is spawned.
                    specificItemDropsOrNull = GetOnDeathDropsForNonPlayerEntity(Result);
                    break;
            }


            if (specificItemDropsOrNull == null)
            {
                for (int i = 0; i < minorQuantityToDrop; i++)
                {
                    // Each health drop is placed at its own random point inside the trimmed
                    // collision rectangle, using the same random source as the rest of the drop
                    // rolls.
                    valueToUse = ZenmevelPoint.Create(Configuration.PermanentRandom.Next(collisionRect.X, collisionRect.Right), Configuration.PermanentRandom.Next(collisionRect.Y, collisionRect.Bottom));

                    dropped = CurrentChunk.ResultGenerationOnly_AddNewEntity(deathDropType, valueToUse, 1f, Configuration.PermanentRandom);
                    Result.AddDroppedItemEntity(dropped, dropped.CurrentLocation);
                }
            }
            else
            {
                dropped = null;
                for (int i = 0; i < specificItemDropsOrNull.Count; i++)
                {
                    valueToUse = ZenmevelPoint.Create(Configuration.PermanentRandom.Next(collisionRect.X, collisionRect.Right), Configuration.PermanentRandom.Next(collisionRect.Y, collisionRect.Bottom));
                    // The i == 0 and null checks make sure an entity exists before the first
                    // AddItemToInventory. After that, a SmallChest reuses it for later items.
                    if (treatAsSingleEntity || i == 0 || dropped == null)
                    {
                        dropped = CurrentChunk.ResultGenerationOnly_AddNewEntity(deathDropType, valueToUse, 1f, Configuration.PermanentRandom);
                        Result.AddDroppedItemEntity(dropped, dropped.CurrentLocation);
                    }
                    dropped.AddItemToInventory(specificItemDropsOrNull[i]);
                }
            }

            // Lieutenants add 1 rare enchant container and Overlords add 3. These come on top of
            // the drops above and are placed the same way.
            if (CharacterInstanceSubData != null)
            {
                int numberOfRareContainersToDrop = 0;
                switch (CharacterInstanceSubData.BossType)
                {
                    case BossType.Lieutenant:
                        numberOfRareContainersToDrop = 1;
                        break;
                    case BossType.Overlord:
                        numberOfRareContainersToDrop = 3;
                        break;
                }

                for (int i = 0; i < numberOfRareContainersToDrop; i++)
                {
                    valueToUse = ZenmevelPoint.Create(Configuration.PermanentRandom.Next(collisionRect.X, collisionRect.Right), Configuration.PermanentRandom.Next(collisionRect.Y, collisionRect.Bottom));
                    dropped = CurrentChunk.ResultGenerationOnly_AddNewEntity(GameEntityType.RareEnchantContainer, valueToUse, 1f, Configuration.PermanentRandom);
                    Result.AddDroppedItemEntity(dropped, dropped.CurrentLocation);
                }
            }
        }
        else
        {
            // Playback pulls each recorded entity with its location until the result returns null,
            // adds it to the chunk as an existing entity and snaps it to the recorded point.
            dropped = Result.GetNextDroppedItemEntityOrNullIfLastEntity(out valueToUse);
            while (dropped != null)
            {
                CurrentChunk.ResultPlaybackOnly_AddExistingEntity(dropped);
                dropped.AcceptLocationCorrectionFromNetwork(valueToUse.X, valueToUse.Y);
                dropped = Result.GetNextDroppedItemEntityOrNullIfLastEntity(out valueToUse);
            }
        }
    }

    /// <summary>
    /// Builds the item list for a death drop on the generating process. Other processes get a copy
    /// of the list the result recorded. Every generated item is also registered on the result so
    /// playback can reproduce it.
    /// </summary>
    private List<InventoryItem> GetOnDeathDropsForNonPlayerEntity(AbilityUseResult Result)
    {
        if (Result.IsBeingGeneratedByThisProcess)
        {
            // An actor that is outside a chunk gives null, meaning no item list. Non-actors can
            // still produce items without a chunk.
            if (TypeData.ActorSubData != null) //sometimes characters don't need the Chunk, i.e. the respawn points
            {
                if (CurrentChunk == null)
                    return null;
            }
        }
        if (Result.IsBeingGeneratedByThisProcess)
        {
            List<InventoryItem> list = null;

            InventoryItem tempItem;
            int i;
            // Every non-null entry in AlwaysDropsOnDeath is cloned and both recorded and listed,
            // so the type's template items are never handed out directly.
            if (TypeData.AlwaysDropsOnDeath != null)
            {
                for (i = 0; i < TypeData.AlwaysDropsOnDeath.Count; i++)
                {
                    tempItem = TypeData.AlwaysDropsOnDeath[i];
                    if (tempItem != null)
                    {
                        tempItem = tempItem.CreateClone();
                        Result.AddNewlyGeneratedItem(tempItem);
                        if (list == null)
                            list = new List<InventoryItem>();
                        list.Add(tempItem);
                    }
                }
            }

            if (TypeData.RandomlyDropsOnDeath != null)
            {
                // One drop pattern is picked at random. If the pick is null, bosses get up to 100
                // more tries while non-bosses give up at once.
                DropPattern pattern = TypeData.RandomlyDropsOnDeath.PickRandomItemAndReplace(Configuration.PermanentRandom);
                BossType bossTypeOrNone = (CharacterInstanceSubData != null ? CharacterInstanceSubData.BossType : BossType.None);

                if (pattern == null)
                {
                    int bigCounter = bossTypeOrNone != BossType.None ? 100 : 0; //paranoid but let's be safe
                    while (pattern == null && bigCounter > 0)
                    {
                        //try again
                        pattern = TypeData.RandomlyDropsOnDeath.PickRandomItemAndReplace(Configuration.PermanentRandom);
                        bigCounter -= 1;
                    }
                }

                if (pattern != null)
                {
                    // Quantity capping example: an Overlord rolling 8 gets 96, which is raised to
                    // 3000, then capped at 200 with a multiplier of round(3000/200) = 15. That
                    // makes 200 picks, each listed 15 times. A Miniboss rolling 41 is capped at
                    // 40, and its multiplier of round(1.025) = 1 is raised to 2, giving 80
                    // entries.
                    int quantityToDrop = Configuration.PermanentRandom.NextInclus(pattern.MinimumNumberOfDrops, pattern.MaximumNumberOfDrops);
                    //if it's a spell book, there's a cap as a fallback if we somehow get a weird one with hundreds of possible drops,
                    //or we screw up its settings. Certainly in the case of expert monsters boss monsters as this was written, but better
                    //for it to be general.

                    int maxValueForQuantityToDrop = 20;
                    int multiplierForReportedDropQuantityIfCap = 1;
                    // Only bosses get retries, up to 100 in total for the whole drop rather than
                    // 100 per pick, when the item table returns null.
                    int fallBackCounter = 0;
                    switch (bossTypeOrNone)
                    {
                        case BossType.MicroBoss:
                            quantityToDrop *= 25;
                            fallBackCounter = 100;
                            break;
                        case BossType.Miniboss:
                        case BossType.MinibossThatActsLikeMicroBoss:
                            maxValueForQuantityToDrop = 40; //there are only 3 minibosses, so it doesn't really matter, but a higher number may make sense in the future
                            fallBackCounter = 100;
                            break;
                        case BossType.Lieutenant:
                            quantityToDrop *= 4;
                            maxValueForQuantityToDrop = 80;
                            fallBackCounter = 100;
                            break;
                        case BossType.Overlord:
                            quantityToDrop *= 12;
                            if (quantityToDrop < 3000)
                                quantityToDrop = 3000; //0.1% title is 3k. Arguably this is extremely silly
                            maxValueForQuantityToDrop = 200;
                            fallBackCounter = 100;
                            break;
                    }

                    if (quantityToDrop > maxValueForQuantityToDrop)
                    {
                        multiplierForReportedDropQuantityIfCap = Mathf.RoundToInt((float)quantityToDrop / (float)maxValueForQuantityToDrop);
                        if (multiplierForReportedDropQuantityIfCap < 2)
                            multiplierForReportedDropQuantityIfCap = 2;
                        quantityToDrop = maxValueForQuantityToDrop;
                    }

                    for (i = 0; i < quantityToDrop; i++)
                    {
                        tempItem = pattern.Drops.PickRandomItemAndReplace(Configuration.PermanentRandom);
                        while (tempItem == null && fallBackCounter > 0)
                        {
                            tempItem = pattern.Drops.PickRandomItemAndReplace(Configuration.PermanentRandom);
                            fallBackCounter -= 1;
                        }
                        if (tempItem != null)
                        {
                            // One clone is made per pick, and that same clone object is recorded
                            // and listed multiplier times, not cloned again for each copy.
                            tempItem = tempItem.CreateClone();
                            for (int j = 0; j < multiplierForReportedDropQuantityIfCap; j++)
                            {
                                Result.AddNewlyGeneratedItem(tempItem);
                                if (list == null)
                                    list = new List<InventoryItem>();
                                list.Add(tempItem);
                            }
                        }
                    }
                }
            }

            return list;
        }
        else
            return Result.GetCopyOfItemsToDropListOrNull();
    }

    /// <summary>
    /// Adds a condition following its type's stacking rule, matched on TypeForStacking. NoStacking
    /// keeps the existing one, ExtendDuration passes the new one to the existing one,
    /// ReplaceOldEffect removes every match first, and CreateSeparateEffect always adds. Null is
    /// ignored.
    /// </summary>
    public void AddOngoingCondition(OngoingCondition NewCondition)
    {
        if (NewCondition == null)
            return;

        if (OngoingConditions == null)
            OngoingConditions = new List<OngoingCondition>();

        int i;
        switch (NewCondition.TypeData.StackingType)
        {
            case OngoingConditionStackingType.NoStacking:
                for (i = 0; i < OngoingConditions.Count; i++)
                {
                    // Only the first match matters for the first two rules, because they return as
                    // soon as it is found.
                    if (OngoingConditions[i].TypeData.TypeForStacking == NewCondition.TypeData.TypeForStacking)
                    {
                        //This condition already exists, and cannot replace it or
                        //make another copy, so just do nothing
                        return;
                    }
                }
                break;
            case OngoingConditionStackingType.ExtendDuration:
                for (i = 0; i < OngoingConditions.Count; i++)
                {
                    if (OngoingConditions[i].TypeData.TypeForStacking == NewCondition.TypeData.TypeForStacking)
                    {
                        //This condition already exists, and should instead be passed the new one, to extend its duration
                        OngoingConditions[i].ExtendDurationWith(NewCondition);
                        return;
                    }
                }
                break;
            case OngoingConditionStackingType.ReplaceOldEffect:
                for (i = 0; i < OngoingConditions.Count; i++)
                {
                    OngoingCondition OldCondition = OngoingConditions[i];
                    if (OldCondition.TypeData.TypeForStacking == NewCondition.TypeData.TypeForStacking)
                    {
                        // Each match is removed from the list before its cleanup runs, and i--
                        // keeps the index on the element that shifted into this slot. The old
                        // effects are gone even if the new condition later declines to be added.
                        OngoingConditions.RemoveAt(i);
                        OldCondition.PerformCleanupBeforeRemovalFromAffectedEntity(this);
                        i--;
                    }
                }
                break;
            case OngoingConditionStackingType.CreateSeparateEffect:
                break;
        }


         
        // The new condition joins the list only if its own added logic returns true. It is added
        // after that logic has run against this entity.
        if (NewCondition.ProcessConditionAddedLogic(this))
            OngoingConditions.Add(NewCondition);
    }

    /// <summary>
    /// Removes every condition with this exact type, matched on TypeData.Type rather than the
    /// stacking type. Each one is taken out of the list before its cleanup, and i-- compensates for
    /// the shift.
    /// </summary>
    public void RemoveAnyInstancesOfCondition(OngoingConditionType OngoingConditionType)
    {
        if (OngoingConditions == null)
            return;

        OngoingCondition cond;
        for (int i = 0; i < OngoingConditions.Count; i++)
        {
            cond = OngoingConditions[i];
            if (cond.TypeData.Type == OngoingConditionType)
            {
                OngoingConditions.RemoveAt(i);
                cond.PerformCleanupBeforeRemovalFromAffectedEntity(this);
                i--;
            }
        }
    }

    /// <summary>
    /// Returns true on the first condition whose type matches. GetCondition below uses the same
    /// search and returns that first instance.
    /// </summary>
    public bool GetHasCondition(OngoingConditionType OngoingConditionType)
    {
        if (OngoingConditions == null)
            return false;

        OngoingCondition cond;
        for (int i = 0; i < OngoingConditions.Count; i++)
        {
            cond = OngoingConditions[i];
            if (cond.TypeData.Type == OngoingConditionType)
            {
                return true;
            }
        }

        return false;
    }

    public OngoingCondition GetCondition(OngoingConditionType OngoingConditionType)
    {
        if (OngoingConditions == null)
            return null;

        OngoingCondition cond;
        for (int i = 0; i < OngoingConditions.Count; i++)
        {
            cond = OngoingConditions[i];
            if (cond.TypeData.Type == OngoingConditionType)
            {
                return cond;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the first condition, in list order, that matches any of the given types, so the
    /// order of the arguments does not set priority. Null or empty arguments give null.
    /// </summary>
    public OngoingCondition GetConditionFromList(params OngoingConditionType[] OngoingConditionTypes)
    {
        if (OngoingConditions == null)
            return null;

        if (OngoingConditionTypes == null)
            return null;

        OngoingCondition cond;
        for (int i = 0; i < OngoingConditions.Count; i++)
        {
            cond = OngoingConditions[i];
            for (int j = 0; j < OngoingConditionTypes.Length; j++)
            {
                if (cond.TypeData.Type == OngoingConditionTypes[j])
                    return cond;
            }
        }

        return null;
    }

    /// <summary>
    /// Removes every condition flagged as harmful to the entity it affects, with the same
    /// remove-then-cleanup order and i-- adjustment as RemoveAnyInstancesOfCondition.
    /// </summary>
    public void RemoveAnyHarmfulConditions()
    {
        if (OngoingConditions == null)
            return;

        OngoingCondition cond;
        for (int i = 0; i < OngoingConditions.Count; i++)
        {
            cond = OngoingConditions[i];
            if (cond.TypeData.IsHarmfulEffectToSelfEntity)
            {
                OngoingConditions.RemoveAt(i);
                cond.PerformCleanupBeforeRemovalFromAffectedEntity(this);
                i--;
            }
        }
    }

    public bool GetHasAnyHarmfulConditions()
    {
        if (OngoingConditions == null)
            return false;

        OngoingCondition cond;
        for (int i = 0; i < OngoingConditions.Count; i++)
        {
            cond = OngoingConditions[i];
            if (cond.TypeData.IsHarmfulEffectToSelfEntity)
            {
                return true;
            }
        }

        return false;
    }



    /// <summary>
    /// Starts removal once: an entity already shrinking or marked for immediate removal is left
    /// alone. It may spawn on-death effects, records the removal data that
    /// CheckForDroppingItemsOnDeath reads, then removes the entity at once or marks it to shrink
    /// first.
    /// </summary>
    public void ProcessFirstStageOfRemoval(RemovalData Data, bool RemoveImmediately)
    {
        if (ToBeRemovedAfterShrinks || DoNotSetDirectly_ToBeRemovedNow)
            return;
        if (Data.ShouldTriggerExplosionAnimationsAndItemDrops && TypeData.OnDeathNonSimEffectSpawningProfiles != null)
        {
            // On a multiplayer client after game start, entities immune to monsters for collisions
            // only play death effects if their ID stamp is 0 or equals the local server slot plus
            // one.
            if (Game.Instance.ProcessMode == ProcessMode.MultiplayerClient && Game.Instance.RunStatus != RunStatus.GameStart)
            {
                //in multiplayer, players will be given the boss spawners locally since they're immune to monsters,
                //but this will also mean they have boss death animations played, which we don't want for things we are not the server for
                bool shouldContinue = true;
                if (TypeData.CollisionProfile.IsImmuneToMonstersForCollisions)
                {
                    int stamp = World.Instance.GetStampFromGameEntityID(this.PrimaryKeyID);
                    if (stamp != 0 && stamp != Game.Instance.LocalPlayerAccount.SlotOnServer + 1) //local player's slot +1, to correspond to the server, and make 0 special, to mean nothing in particular
                        shouldContinue = false;
                }

                if (shouldContinue)
                {
                    // The duration starts at 10000 and is passed by reference through every
                    // profile in turn, so each CreateEffect call sees what the previous one left
                    // there.
                    float actualDurationSet = 10000f;

                    NonSimEffectSpawningProfile profile;
                    for (int i = 0; i < TypeData.OnDeathNonSimEffectSpawningProfiles.Count; i++)
                    {
                        profile = TypeData.OnDeathNonSimEffectSpawningProfiles[i];
                        // Profiles that stay relative to the entity are attached at a zero offset,
                        // and the others are spawned in the chunk at the entity's current
                        // location.
                        if (profile.ShouldStayRelativeToEntity)
                            profile.CreateEffect(this, ZenmevelPoint.Create(0,0), 0f, 0f, ref actualDurationSet);
                        else
                            profile.CreateEffect(CurrentChunk, this, CurrentLocation, 0f, 0f, ref actualDurationSet);
                    }
                }
            }
            else
            {
                //other multiplayer clients, or the server, or single player
                float actualDurationSet = 10000f;

                NonSimEffectSpawningProfile profile;
                for (int i = 0; i < TypeData.OnDeathNonSimEffectSpawningProfiles.Count; i++)
                {
                    profile = TypeData.OnDeathNonSimEffectSpawningProfiles[i];
                    if (profile.ShouldStayRelativeToEntity)
                        profile.CreateEffect(this, ZenmevelPoint.Create(0,0), 0f, 0f, ref actualDurationSet);
                    else
                        profile.CreateEffect(CurrentChunk, this, CurrentLocation, 0f, 0f, ref actualDurationSet);                    
                }
            }
        }

        // The removal data is stored before either path, so drop logic and later removal steps can
        // read it even when removal happens right away.
        CurrentRemovalData = Data;
        if (RemoveImmediately)
            Data.ProcessRemovalNow(this);
        else
        {
            //start shrink and get ready
            ToBeRemovedAfterShrinks = true;
        }
    }
    
    /// <summary>
    /// Keeps the chunk's removal list in step with the flag: setting it adds this entity once, and
    /// clearing it takes the entity out. Setting the value it already has does nothing. Any change
    /// also clears the shrink flag and both early-death flags.
    /// </summary>
    public void DoNotDirectlyCall_SetToBeRemovedNow(bool NewValue)
    {
        if (DoNotSetDirectly_ToBeRemovedNow == NewValue)
            return;

        if (CurrentChunk != null)
        {
            if (NewValue)
            {
                // The Contains check stops the entity from being listed twice when the flag is
                // toggled off and on outside this method.
                if (!CurrentChunk.GameEntitiesToRemove.Contains(this))
                    CurrentChunk.GameEntitiesToRemove.Add(this);
            }
            else
            {
                CurrentChunk.GameEntitiesToRemove.Remove(this);
            }
        }

        DoNotSetDirectly_ToBeRemovedNow = NewValue;
        ToBeRemovedAfterShrinks = false;
        DoPreemptiveFadeoutDueToDetectedDeath = false;
        DoPreemptiveStopSimAndRenderDueToDetectedDeath = false;
    }
}
