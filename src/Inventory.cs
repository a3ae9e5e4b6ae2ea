/*
 * Stores items in four independent lists of ten-slot rows and routes every item to one of them by
 * its category. Store stacks onto a matching slot or fills the earliest empty one, adding a row
 * when neither exists, while GetCanHold applies a row cap to the on-hand lists only. The
 * point-based methods address an on-hand list by column X and row Y, and empty rows are removed
 * after each change. Searches scan rows top to bottom and slots left to right, so the first match
 * in that order wins. Serialization writes the lists in a fixed order that reading must follow.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class Inventory
{
    /// <summary>
    /// Width of every row; AddRowTo always builds rows of this length, so row.Length equals this
    /// value throughout the class.
    /// </summary>
    public const int NUMBER_OF_SLOTS_PER_ROW = 10;
    /// <summary>
    /// Number of row lists; the whole-inventory scans walk GetRowListByIndex from 0 up to this
    /// value minus one, which covers each of the four lists once.
    /// </summary>
    public const int NUMBER_OF_SLOT_ROW_LISTS = 4;
    /// <summary>
    /// Row cap that only GetCanHold applies, and only to the on-hand lists. It reuses the row
    /// width, so it is also 10; changing NUMBER_OF_SLOTS_PER_ROW changes this cap too.
    /// </summary>
    public const int MAXIMUM_ROWS_IN_ONHAND_ROWLIST = NUMBER_OF_SLOTS_PER_ROW;
    //Each inventory is just a list of rows
    public readonly List<InventorySlot[]> OnHandUsablesSlotRows = new List<InventorySlot[]>();
    /// <summary>
    /// The vault lists have no row cap: GetCanHold always accepts items bound for them.
    /// </summary>
    public readonly List<InventorySlot[]> VaultCommoditiesSlotRows = new List<InventorySlot[]>();
    public readonly List<InventorySlot[]> VaultSpellshapingGemsSlotRows = new List<InventorySlot[]>();
    public readonly List<InventorySlot[]> OnHandEnchantsSlotRows = new List<InventorySlot[]>();

    /// <summary>
    /// The same four lists in index order 0 to 3, matching GetRowListByIndex;
    /// FindPointWith(InventorySlot) walks them in this order.
    /// </summary>
    public readonly List<List<InventorySlot[]>> AllInventoryLists = new List<List<InventorySlot[]>>();

    /// <summary>
    /// Private, so instances come only from Create; the order of the Add calls fixes the list order
    /// in AllInventoryLists.
    /// </summary>
    private Inventory()
    {
      AllInventoryLists.Add( this.OnHandUsablesSlotRows );
      AllInventoryLists.Add( this.VaultCommoditiesSlotRows );
      AllInventoryLists.Add( this.VaultSpellshapingGemsSlotRows );
      AllInventoryLists.Add( this.OnHandEnchantsSlotRows );
    }

    /// <summary>
    /// Returns an inventory whose four lists have no rows yet; rows appear only through AddRowTo.
    /// </summary>
    public static Inventory Create()
    {
      Inventory a = new Inventory();
      return a;
    }

    /// <summary>
    /// Writes the four lists in a fixed order with a delimiter between them. DeserializeFrom reads
    /// them back in the same order, so the two must be changed together.
    /// </summary>
    public void SerializeTo( ZenmevelSerializationBuffer Buffer )
    {
      SerializeSlotRowListTo( Buffer, this.OnHandUsablesSlotRows );
      Buffer.AddDelimiter();
      SerializeSlotRowListTo( Buffer, this.VaultCommoditiesSlotRows );
      Buffer.AddDelimiter();
      SerializeSlotRowListTo( Buffer, this.VaultSpellshapingGemsSlotRows );
      Buffer.AddDelimiter();
      SerializeSlotRowListTo( Buffer, this.OnHandEnchantsSlotRows );
    }
    /// <summary>
    /// Writes the row count, then a delimiter followed by each slot's data. A list with 2 rows
    /// writes 2 and then 20 slot entries; an empty list writes only 0.
    /// </summary>
    private static void SerializeSlotRowListTo( ZenmevelSerializationBuffer Buffer, List<InventorySlot[]> RowList )
    {
      Buffer.Add( RowList.Count );
      for ( int i = 0; i < RowList.Count; i++ )
      {
        InventorySlot[] row = RowList[i];
        for ( int j = 0; j < row.Length; j++ )
        {
          Buffer.AddDelimiter();
          row[j].SerializeTo( Buffer );
        }
      }
    }

    /// <summary>
    /// Older data, with a version below 58, holds no enchants list, so that list is left with no
    /// rows rather than read from the buffer.
    /// </summary>
    public static Inventory DeserializeFrom( ZenmevelDeserializationBuffer InputBuffer, int FromEntitySerializationVersion )
    {
      Inventory a = Inventory.Create();
      DeserializeSlotRowListFrom( InputBuffer, FromEntitySerializationVersion, a, a.OnHandUsablesSlotRows );
      DeserializeSlotRowListFrom( InputBuffer, FromEntitySerializationVersion, a, a.VaultCommoditiesSlotRows );
      DeserializeSlotRowListFrom( InputBuffer, FromEntitySerializationVersion, a, a.VaultSpellshapingGemsSlotRows );

      if ( FromEntitySerializationVersion >= 58 )
        DeserializeSlotRowListFrom( InputBuffer, FromEntitySerializationVersion, a, a.OnHandEnchantsSlotRows );

      return a;
    }
    /// <summary>
    /// Needs RowList to start empty: row i is looked up by index right after being appended, so it
    /// is the new row only when no rows were there before. Rows are filled with freshly
    /// deserialized slots, which replace the empty slots AddRowTo created.
    /// </summary>
    private static void DeserializeSlotRowListFrom( ZenmevelDeserializationBuffer InputBuffer, int FromEntitySerializationVersion, Inventory Result, List<InventorySlot[]> RowList )
    {
      int rows = InputBuffer.ReadInt32();
      for ( int i = 0; i < rows; i++ )
      {
        Result.AddRowTo( RowList, -1 ); //just always put them at the end
        InventorySlot[] row = RowList[i];
        for ( int j = 0; j < row.Length; j++ )
        {
          row[j] = InventorySlot.DeserializeFrom( InputBuffer, FromEntitySerializationVersion );
        }
      }
    }

    /// <summary>
    /// Picks the row list by the item type's category; an unmapped category throws.
    /// </summary>
    public List<InventorySlot[]> GetRowListRelevantToItemTypeData( InventoryItemTypeData ItemTypeData )
    {
      return this.GetRowListRelevantToCategory( ItemTypeData.Category );
    }
    /// <summary>
    /// Each category maps to exactly one list. The default case throws rather than returning null,
    /// so a newly added category must be given a case here before any item of it is stored or
    /// queried.
    /// </summary>
    private List<InventorySlot[]> GetRowListRelevantToCategory( InventoryItemCategory Category )
    {
      switch ( Category )
      {
        case InventoryItemCategory.Deployable:
        case InventoryItemCategory.SpellGems:
        case InventoryItemCategory.GrowGems:
        case InventoryItemCategory.Crests:
        case InventoryItemCategory.SpellScrolls:
          return this.OnHandUsablesSlotRows;
        case InventoryItemCategory.Commodities:
        case InventoryItemCategory.PlaceableBuilding:
          return this.VaultCommoditiesSlotRows;
        case InventoryItemCategory.SpellshapingGems:
          return this.VaultSpellshapingGemsSlotRows;
        case InventoryItemCategory.Enchants:
          return this.OnHandEnchantsSlotRows;
        default:
          throw new Exception( "Inventory.GetRowListRelevantToCategory(): Item category '" + Category + "' has no defined case!" );
      }
    }

    /// <summary>
    /// True when the item would fit without going over a row cap.
    /// </summary>
    public bool GetCanHold( InventoryItem OtherItem )
    {
      List<InventorySlot[]> rows = this.GetRowListRelevantToItemTypeData( OtherItem.TypeData );
      // Vault lists grow without limit, so anything bound for them always fits.
      if ( rows == this.VaultCommoditiesSlotRows || rows == this.VaultSpellshapingGemsSlotRows ) return true;
      //go down the full list, return true if we hit one that can hold our item
      for ( int r = 0; r < rows.Count; r++ )
      {
        InventorySlot[] row = rows[r];
        for ( int x = 0; x < row.Length; x++ )
        {
          InventorySlot slot = row[x];
          // Any empty slot accepts the item, whatever its type.
          if ( slot.Item == null || slot.NumberOfItems <= 0 ) return true;
          if ( slot.GetCanHold( OtherItem ) )
            return true;
        }
      }
      //otherwise we can only fit it if there is room for another row
      return rows.Count < MAXIMUM_ROWS_IN_ONHAND_ROWLIST;
    }

    /// <summary>
    /// Places one item, preferring in order: a settlement stockpile for some materials, an existing
    /// stack, the earliest empty slot, then a new row. It never checks the row cap; only GetCanHold
    /// does.
    /// </summary>
    public void Store( InventoryItem OtherItem, GameEntity EntityToCheckForNeedingToPutItemInSettlementStockpileInstead )
    {
      if ( OtherItem.BaseMaterialType != MaterialType.None )
      {
        MaterialTypeData mtd = MaterialTypeData.Lookup[(int)OtherItem.BaseMaterialType];
        // Routing to the stockpile needs the material flag, a non-null entity and that entity's
        // PlayerCharacterInstanceSubData; otherwise the item goes to this inventory.
        if ( mtd.IsMaterialThatCanOnlyBePutInTheSettlementStockpileForCrafting && EntityToCheckForNeedingToPutItemInSettlementStockpileInstead != null && EntityToCheckForNeedingToPutItemInSettlementStockpileInstead.PlayerCharacterInstanceSubData != null )
        { //for materials, we need to auto-assign them to the settlement crafting materials stockpile
          // Deposits a quantity of 1 of the base material and returns, so the item is never added
          // to any slot.
          EntityToCheckForNeedingToPutItemInSettlementStockpileInstead.DepositItemInAppropriateSettlementStockpile( OtherItem.BaseMaterialType, 1 );
          return;
        }
      }
      List<InventorySlot[]> rows = this.GetRowListRelevantToItemTypeData(OtherItem.TypeData);
      InventorySlot firstAvailableSlot = null;
      //loop through our actual rows we have to deal with (e.g. we should NEVER auto-store a deployable into a commodity area or vice versa)
      for ( int r = 0; r < rows.Count; r++ )
      {
        InventorySlot[] row = rows[r];
        for ( int x = 0; x < row.Length; x++ )
        {
          InventorySlot slot = row[x];
          // Empty slots are only remembered here. A stack that can hold the item later in the scan
          // still wins over an earlier empty slot, which keeps like items together.
          if ( slot.Item == null || slot.NumberOfItems <= 0 )
          {
            if ( firstAvailableSlot == null )
            {
              firstAvailableSlot = slot;
            }
            continue;
          }
          if ( slot.GetCanHold( OtherItem ) )
          {
            slot.Store( OtherItem );
            return;
          }
        }
      }
      // No empty slot and no stack: a new row is appended and its first slot is used.
      if ( firstAvailableSlot == null )
      {
        this.AddRowTo( rows, -1 );
        firstAvailableSlot = rows[rows.Count - 1][0];
      }
      //store the item in the first available slot
      if ( firstAvailableSlot != null )
      {
        firstAvailableSlot.Store( OtherItem );
      }
    }

    /// <summary>
    /// Builds a row of NUMBER_OF_SLOTS_PER_ROW empty slots. A negative index or one at or past the
    /// end appends the row; any other index inserts it there and shifts the later rows down by one.
    /// </summary>
    public InventorySlot[] AddRowTo( List<InventorySlot[]> RowList, int InsertNewInventorySlotRowAtIndex )
    {
      InventorySlot[] newItems = new InventorySlot[NUMBER_OF_SLOTS_PER_ROW];
      for ( int i = 0; i < newItems.Length; i++ )
        newItems[i] = InventorySlot.Create( null, 0 );
      if ( InsertNewInventorySlotRowAtIndex < 0 || InsertNewInventorySlotRowAtIndex >= RowList.Count )
        RowList.Add( newItems );
      else
        RowList.Insert( InsertNewInventorySlotRowAtIndex, newItems );
      return newItems;
    }

    /// <summary>
    /// Sums counts over every slot in the item's list that the slot reports as interchangeable with
    /// it; a null item gives 0.
    /// </summary>
    public int GetAmountOfItem( InventoryItem InventoryItem )
    {
      if ( InventoryItem == null ) return 0;
      List<InventorySlot[]> rowList = this.GetRowListRelevantToItemTypeData( InventoryItem.TypeData );
      int toReturn = 0;
      for ( int i = 0; i < rowList.Count; i++ )
      {
        InventorySlot[] row = rowList[i];
        for ( int j = 0; j < row.Length; j++ )
        {
          InventorySlot otherSlot = row[j];
          if ( otherSlot.GetIsItemInterchangeableWith( InventoryItem ) )
          {
            toReturn += otherSlot.NumberOfItems;
          }
        }
      }
      return toReturn;
    }

    /// <summary>
    /// Matches on exact type and base material. The type decides which list is searched, so items
    /// of that type kept in another list are never counted.
    /// </summary>
    public int GetAmountOfItem( InventoryItemType ItemType, MaterialType MaterialType )
    {
      List<InventorySlot[]> rowList = this.GetRowListRelevantToItemTypeData( InventoryItemTypeData.Lookup[(int)ItemType] );
      int toReturn = 0;
      for ( int i = 0; i < rowList.Count; i++ )
      {
        InventorySlot[] row = rowList[i];
        for ( int j = 0; j < row.Length; j++ )
        {
          InventorySlot otherSlot = row[j];
          InventoryItem otherItem = otherSlot.Item;
          if ( otherItem == null ) continue;
          if ( otherItem.TypeData.Type != ItemType ) continue;
          if ( otherItem.BaseMaterialType != MaterialType ) continue;
          toReturn += otherSlot.NumberOfItems;
        }
      }
      return toReturn;
    }
    /// <summary>
    /// Looks only in the on-hand usables list and sums the stack counts of items whose ability
    /// equals AbilityType.
    /// </summary>
    public int GetAmountsOfItemsThatCanCastThisSpell( AbilityType AbilityType )
    {
      List<InventorySlot[]> rowList = this.OnHandUsablesSlotRows;
      int toReturn = 0;
      for ( int i = 0; i < rowList.Count; i++ )
      {
        InventorySlot[] row = rowList[i];
        for ( int j = 0; j < row.Length; j++ )
        {
          InventorySlot otherSlot = row[j];
          InventoryItem otherItem = otherSlot.Item;
          if ( otherItem == null ) continue;
          if ( otherItem.CanBeUsedToPerformAbility != AbilityType ) continue;
          toReturn += otherSlot.NumberOfItems;
        }
      }
      return toReturn;
    }
    /// <summary>
    /// Same scan, but matching on the entity type the item grows or deploys into.
    /// </summary>
    public int GetAmountsOfItemsThatCanCastThisSpell( GameEntityType EntityType )
    {
      List<InventorySlot[]> rowList = this.OnHandUsablesSlotRows;
      int toReturn = 0;
      for ( int i = 0; i < rowList.Count; i++ )
      {
        InventorySlot[] row = rowList[i];
        for ( int j = 0; j < row.Length; j++ )
        {
          InventorySlot otherSlot = row[j];
          InventoryItem otherItem = otherSlot.Item;
          if ( otherItem == null ) continue;
          if ( otherItem.GrowsOrDeploysInto != EntityType ) continue;
          toReturn += otherSlot.NumberOfItems;
        }
      }
      return toReturn;
    }

    /// <summary>
    /// Takes from the first interchangeable, non-empty slot in row-major order; returns null when
    /// there is none or the item is null.
    /// </summary>
    public InventoryItem WithdrawOneOfThisItem( InventoryItem InventoryItem )
    {
      if ( InventoryItem == null ) return null;
      List<InventorySlot[]> rowList = this.GetRowListRelevantToItemTypeData( InventoryItem.TypeData );
      for ( int i = 0; i < rowList.Count; i++ )
      {
        InventorySlot[] row = rowList[i];
        for ( int j = 0; j < row.Length; j++ )
        {
          InventorySlot otherSlot = row[j];
          if ( otherSlot.NumberOfItems > 0 && otherSlot.Item != null && otherSlot.Item.GetIsInterchangeableWith( InventoryItem, false ) )
            return otherSlot.Withdraw();
        }
      }
      return null;
    }
    /// <summary>
    /// Takes only from the given slot, and only when it holds an interchangeable item; it does not
    /// check which list the slot belongs to.
    /// </summary>
    public InventoryItem WithdrawOneOfThisItem( InventoryItem InventoryItem, InventorySlot RequiredSlot )
    {
      if ( InventoryItem == null || RequiredSlot == null ) return null;
      if ( RequiredSlot.NumberOfItems > 0 && RequiredSlot.Item != null && RequiredSlot.Item.GetIsInterchangeableWith( InventoryItem, false ) )
        return RequiredSlot.Withdraw();
      else
        return null;
    }

    /// <summary>
    /// Searches only the vault commodities list, whatever the category of ItemType.
    /// </summary>
    public InventoryItem WithdrawOneOfThisItem( InventoryItemType ItemType, MaterialType MaterialType )
    {
      List<InventorySlot[]> rowList = this.VaultCommoditiesSlotRows;
      for ( int i = 0; i < rowList.Count; i++ )
      {
        InventorySlot[] row = rowList[i];
        for ( int j = 0; j < row.Length; j++ )
        {
          InventorySlot otherSlot = row[j];
          InventoryItem otherItem = otherSlot.Item;
          if ( otherItem == null || otherSlot.NumberOfItems <= 0 ) continue;
          if ( otherItem.TypeData.Type != ItemType ) continue;
          if ( otherItem.BaseMaterialType != MaterialType ) continue;
          return otherSlot.Withdraw();
        }
      }
      return null;
    }
    /// <summary>
    /// Searches only the on-hand usables list for the first non-empty slot matching both type and
    /// ability.
    /// </summary>
    public InventoryItem WithdrawOneOfThisItem( InventoryItemType ItemType, AbilityType AbilityType )
    {
      List<InventorySlot[]> rowList = this.OnHandUsablesSlotRows;
      for ( int i = 0; i < rowList.Count; i++ )
      {
        InventorySlot[] row = rowList[i];
        for ( int j = 0; j < row.Length; j++ )
        {
          InventorySlot otherSlot = row[j];
          InventoryItem otherItem = otherSlot.Item;
          if ( otherItem == null || otherSlot.NumberOfItems <= 0 ) continue;
          if ( otherItem.TypeData.Type != ItemType ) continue;
          if ( otherItem.CanBeUsedToPerformAbility != AbilityType ) continue;
          return otherSlot.Withdraw();
        }
      }
      return null;
    }
    /// <summary>
    /// Returns the first usable item whose ability can be triggered by double jump, in row-major
    /// order; the item is returned, not its slot.
    /// </summary>
    public InventoryItem FindSlotWithCanBeTriggeredByDoubleJump()
    {
      List<InventorySlot[]> rowList = this.OnHandUsablesSlotRows;
      for ( int i = 0; i < rowList.Count; i++ )
      {
        InventorySlot[] row = rowList[i];
        for ( int j = 0; j < row.Length; j++ )
        {
          InventorySlot slot = row[j];
          InventoryItem item = slot.Item;
          if ( item == null || slot.NumberOfItems <= 0 ) continue;
          if ( item.CanBeUsedToPerformAbility == AbilityType.None ) continue;
					AbilityTypeData ability = AbilityTypeData.Lookup[(int)item.CanBeUsedToPerformAbility];
					if (ability.CanBeTriggeredByDoubleJump)
					{
						return item;
					}
        }
      }
      return null;
    }
    /// <summary>
    /// As above, for abilities triggered by a double-tapped direction.
    /// </summary>
    public InventoryItem FindSlotWithCanBeTriggeredByDoubleTapDirection()
    {
      List<InventorySlot[]> rowList = this.OnHandUsablesSlotRows;
      for ( int i = 0; i < rowList.Count; i++ )
      {
        InventorySlot[] row = rowList[i];
        for ( int j = 0; j < row.Length; j++ )
        {
          InventorySlot slot = row[j];
          InventoryItem item = slot.Item;
          if ( item == null || slot.NumberOfItems <= 0 ) continue;
          if ( item.CanBeUsedToPerformAbility == AbilityType.None ) continue;
					AbilityTypeData ability = AbilityTypeData.Lookup[(int)item.CanBeUsedToPerformAbility];
					if (ability.CanBeTriggeredByDoubleTapDirection)
					{
						return item;
					}
        }
      }
      return null;
    }

    /// <summary>
    /// As above, for abilities triggered by double-tapping down.
    /// </summary>
    public InventoryItem FindSlotWithCanBeTriggeredByDoubleTapDown()
    {
      List<InventorySlot[]> rowList = this.OnHandUsablesSlotRows;
      for ( int i = 0; i < rowList.Count; i++ )
      {
        InventorySlot[] row = rowList[i];
        for ( int j = 0; j < row.Length; j++ )
        {
          InventorySlot slot = row[j];
          InventoryItem item = slot.Item;
          if ( item == null || slot.NumberOfItems <= 0 ) continue;
          if ( item.CanBeUsedToPerformAbility == AbilityType.None ) continue;
					AbilityTypeData ability = AbilityTypeData.Lookup[(int)item.CanBeUsedToPerformAbility];
					if (ability.CanBeTriggeredByDoubleTapDown)
					{
						return item;
					}
        }
      }
      return null;
    }

    /// <summary>
    /// Unlike the double-tap searches, this one takes the ability from GetAssociatedAbility rather
    /// than from CanBeUsedToPerformAbility.
    /// </summary>
    public InventoryItem FindSlotWithCanBeTriggeredByKeyBind( KeyBind Bind )
    {
      List<InventorySlot[]> rowList = this.OnHandUsablesSlotRows;
      for ( int r = 0; r < rowList.Count; r++ )
      {
        InventorySlot[] row = rowList[r];
        for ( int j = 0; j < row.Length; j++ )
        {
          InventorySlot slot = row[j];
          InventoryItem item = slot.Item;
          if ( item == null || slot.NumberOfItems <= 0 ) continue;
          Ability ab = item.GetAssociatedAbility();
          if ( ab.TypeData.BaseType == AbilityType.None ) continue;
          AbilityTypeData ability = AbilityTypeData.Lookup[(int)ab.TypeData.BaseType];
          if ( ability.CanBeTriggeredByKeyBinds != null && ability.CanBeTriggeredByKeyBinds.Contains( Bind ) )
          {
            // A continue inside this switch continues the slot loop, so an item that fails the
            // deploy-target test is skipped and the scan moves to the next slot. Binds not listed
            // here accept the first matching item.
            switch ( Bind )
            { // some key binds only apply to items that deploy into a specific entity type
              case KeyBind.Ingame_UseCrate:
                if ( item.GrowsOrDeploysInto != GameEntityType.PlayerCrate )
                  continue;
                break;
              case KeyBind.Ingame_UsePlatform:
                if ( item.GrowsOrDeploysInto != GameEntityType.WoodPlatform )
                  continue;
                break;
            }
            return item;
          }
        }
      }
      return null;
    }
    /// <summary>
    /// Like the ability-based withdraw, but returns the slot and leaves its contents unchanged.
    /// </summary>
    public InventorySlot FindSlotWithOneOfThisItem( InventoryItemType ItemType, AbilityType AbilityType )
    {
      List<InventorySlot[]> rowList = this.OnHandUsablesSlotRows;
      for ( int i = 0; i < rowList.Count; i++ )
      {
        InventorySlot[] row = rowList[i];
        for ( int j = 0; j < row.Length; j++ )
        {
          InventorySlot otherSlot = row[j];
          InventoryItem otherItem = otherSlot.Item;
          if ( otherItem == null || otherSlot.NumberOfItems <= 0 ) continue;
          if ( otherItem.TypeData.Type != ItemType ) continue;
          if ( otherItem.CanBeUsedToPerformAbility != AbilityType ) continue;
          return otherSlot;
        }
      }
      return null;
    }

    /// <summary>
    /// Counts populated slots, not items. One slot holding a stack of 5 returns that item with the
    /// out value 5; a second populated slot anywhere returns null with the out value 0, and so does
    /// an empty inventory.
    /// </summary>
    public InventoryItem GetSingleItemInEntireInventoryOrNull( out int NumberOfItemsInSlot )
    {
      InventoryItem toReturn = null;
      NumberOfItemsInSlot = 0;
      int numberInThisSlot = 0;
      for ( int r = 0; r < NUMBER_OF_SLOT_ROW_LISTS; r++ )
      {
        List<InventorySlot[]> rowList = GetRowListByIndex( r );
        for ( int i = 0; i < rowList.Count; i++ )
        {
          InventorySlot[] row = rowList[i];
          for ( int j = 0; j < row.Length; j++ )
          {
            InventorySlot slot = row[j];
            if ( slot.Item == null || slot.NumberOfItems <= 0 ) continue;
            numberInThisSlot = slot.NumberOfItems;
            if ( toReturn != null ) return null;//if we had a previous entry
            toReturn = slot.Item;
          }
        }
      }
      NumberOfItemsInSlot = numberInThisSlot;
      return toReturn;
    }

    /// <summary>
    /// Any index past the third list returns the enchants list
    /// </summary>
    public List<InventorySlot[]> GetRowListByIndex( int ListIndex )
    {
      // Indexes 0 to 2 map in the order set by the constructor; every other value, negatives
      // included, yields the enchants list.
      if ( ListIndex == 0 )
        return this.OnHandUsablesSlotRows;
      else if ( ListIndex == 1 )
        return this.VaultCommoditiesSlotRows;
      else if ( ListIndex == 2 )
        return this.VaultSpellshapingGemsSlotRows;
      else
        return this.OnHandEnchantsSlotRows;
    }

    /// <summary>
    /// Walks all four lists, passing over the first NumberToSkip populated slots, then withdraws
    /// from the next slot reached. With NumberToSkip 2 and populated slots A, B, C, it withdraws
    /// from C.
    /// </summary>
    public InventoryItem WithdrawFirstItem( int NumberToSkip )
    {
      for ( int r = 0; r < NUMBER_OF_SLOT_ROW_LISTS; r++ )
      {
        List<InventorySlot[]> rowList = GetRowListByIndex( r );
        for ( int i = 0; i < rowList.Count; i++ )
        {
          InventorySlot[] row = rowList[i];
          for ( int j = 0; j < row.Length; j++ )
          {
            InventorySlot slot = row[j];
            if ( NumberToSkip > 0 )
            {
              // Only populated slots use up the skip count, so empty slots never shift the index.
              if ( slot.Item != null && slot.NumberOfItems > 0 )
                --NumberToSkip;
              continue;
            }
            // After skipping ends, empty slots are also reached here. Withdraw is called on them,
            // any leftover item reference in a slot with no count is cleared, and the scan goes on
            // until a withdraw returns an item.
            InventoryItem item = slot.Withdraw();
            if ( slot.NumberOfItems <= 0 )
              slot.Item = null;//extra check to make sure we're clear here
            if ( item != null )
            {
              if ( NumberToSkip > 0 )
                --NumberToSkip;
              else
                return item;
            }
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Counts every slot with a non-null item toward the index, even one whose count is zero, so an
    /// index here can land on a different slot than the same index in WithdrawFirstItem. With
    /// CreateClone the caller gets a copy, otherwise the stored instance.
    /// </summary>
    public InventoryItem GetItemAtIndex( int NumberToSkip, bool CreateClone )
    {
      for ( int r = 0; r < NUMBER_OF_SLOT_ROW_LISTS; r++ )
      {
        List<InventorySlot[]> rowList = GetRowListByIndex( r );
        for ( int i = 0; i < rowList.Count; i++ )
        {
          InventorySlot[] row = rowList[i];
          for ( int j = 0; j < row.Length; j++ )
          {
            InventorySlot slot = row[j];
            InventoryItem item = slot.Item;
            if ( item != null )
            {
              if ( NumberToSkip > 0 )
                --NumberToSkip;
              else
                return CreateClone ? item.CreateClone() : item;
            }
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Same indexing as GetItemAtIndex, but returns the slot.
    /// </summary>
    public InventorySlot GetItemSlotAtIndex( int NumberToSkip )
    {
      for ( int r = 0; r < NUMBER_OF_SLOT_ROW_LISTS; r++ )
      {
        List<InventorySlot[]> rowList = GetRowListByIndex( r );
        for ( int i = 0; i < rowList.Count; i++ )
        {
          InventorySlot[] row = rowList[i];
          for ( int j = 0; j < row.Length; j++ )
          {
            InventorySlot slot = row[j];
            InventoryItem item = slot.Item;
            if ( item != null )
            {
              if ( NumberToSkip > 0 )
                --NumberToSkip;
              else
                return slot;
            }
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Same indexing as GetItemAtIndex; returns 0 when the index runs past the last slot with an
    /// item.
    /// </summary>
    public int GetItemCountAtIndex( int NumberToSkip )
    {
      for ( int r = 0; r < NUMBER_OF_SLOT_ROW_LISTS; r++ )
      {
        List<InventorySlot[]> rowList = GetRowListByIndex( r );
        for ( int i = 0; i < rowList.Count; i++ )
        {
          InventorySlot[] row = rowList[i];
          for ( int j = 0; j < row.Length; j++ )
          {
            InventorySlot slot = row[j];
            InventoryItem item = slot.Item;
            if ( item != null )
            {
              if ( NumberToSkip > 0 )
                --NumberToSkip;
              else
                return slot.NumberOfItems;
            }
          }
        }
      }
      return 0;
    }

    /// <summary>
    /// Will search the ENTIRE inventory, and return true if anything was in there at all
    /// </summary>
    public bool GetHasAnyItems()
    {
      for ( int r = 0; r < NUMBER_OF_SLOT_ROW_LISTS; r++ )
      {
        List<InventorySlot[]> rowList = GetRowListByIndex( r );
        for ( int i = 0; i < rowList.Count; i++ )
        {
          InventorySlot[] row = rowList[i];
          for ( int j = 0; j < row.Length; j++ )
          {
            InventorySlot slot = row[j];
            if ( slot.Item == null || slot.NumberOfItems <= 0 ) continue;
            return true;
          }
        }
      }
      return false;
    }
    /// <summary>
    /// Sums counts of populated slots whose item type matches exactly, within the list that type
    /// maps to.
    /// </summary>
    public int GetCountOfItemWithType( InventoryItemType InventoryItemType )
    {
      List<InventorySlot[]> rowList = GetRowListRelevantToItemTypeData( InventoryItemTypeData.Lookup[(int)InventoryItemType] );
      int toReturn = 0;
      for ( int r = 0; r < rowList.Count; r++ )
      {
        InventorySlot[] row = rowList[r];
        for ( int i = 0; i < row.Length; i++ )
        {
          InventorySlot slot = row[i];
          if ( slot.Item == null || slot.NumberOfItems <= 0 ) continue;
          if ( slot.Item.TypeData.Type != InventoryItemType ) continue;
          toReturn += slot.NumberOfItems;
        }
      }
      return toReturn;
    }
    /// <summary>
    /// Narrows the type match to one ability as well.
    /// </summary>
    public int GetCountOfItemWithTypeAndAbilityType( InventoryItemType InventoryItemType, AbilityType AbilityType )
    {
      List<InventorySlot[]> rowList = GetRowListRelevantToItemTypeData( InventoryItemTypeData.Lookup[(int)InventoryItemType] );
      int toReturn = 0;
      for ( int r = 0; r < rowList.Count; r++ )
      {
        InventorySlot[] row = rowList[r];
        for ( int i = 0; i < row.Length; i++ )
        {
          InventorySlot slot = row[i];
          if ( slot.Item == null || slot.NumberOfItems <= 0 ) continue;
          if ( slot.Item.TypeData.Type != InventoryItemType ) continue;
          if ( slot.Item.CanBeUsedToPerformAbility != AbilityType ) continue;
          toReturn += slot.NumberOfItems;
        }
      }
      return toReturn;
    }
    /// <summary>
    /// Stops at the first slot matching both type and ability.
    /// </summary>
    public bool GetHasItemWithTypeAndAbilityType( InventoryItemType InventoryItemType, AbilityType AbilityType )
    {
      List<InventorySlot[]> rowList = GetRowListRelevantToItemTypeData( InventoryItemTypeData.Lookup[(int)InventoryItemType] );
      for ( int r = 0; r < rowList.Count; r++ )
      {
        InventorySlot[] row = rowList[r];
        for ( int i = 0; i < row.Length; i++ )
        {
          InventorySlot slot = row[i];
          if ( slot.Item == null || slot.NumberOfItems <= 0 ) continue;
          if ( slot.Item.TypeData.Type != InventoryItemType ) continue;
          if ( slot.Item.CanBeUsedToPerformAbility != AbilityType ) continue;
          return true;
        }
      }
      return false;
    }
    /// <summary>
    /// Stops at the first slot matching both type and base material.
    /// </summary>
    public bool GetHasItemWithTypeAndMaterialType( InventoryItemType InventoryItemType, MaterialType MaterialType )
    {
      List<InventorySlot[]> rowList = GetRowListRelevantToItemTypeData( InventoryItemTypeData.Lookup[(int)InventoryItemType] );
      for ( int r = 0; r < rowList.Count; r++ )
      {
        InventorySlot[] row = rowList[r];
        for ( int i = 0; i < row.Length; i++ )
        {
          InventorySlot slot = row[i];
          if ( slot.Item == null || slot.NumberOfItems <= 0 ) continue;
          if ( slot.Item.TypeData.Type != InventoryItemType ) continue;
          if ( slot.Item.BaseMaterialType != MaterialType ) continue;
          return true;
        }
      }
      return false;
    }
    public bool GetHasAnyItemInCategory( InventoryItemCategory Category )
    {
      List<InventorySlot[]> rowList = GetRowListRelevantToCategory( Category );
      if ( rowList == null ) return false;
      for ( int r = 0; r < rowList.Count; r++ )
      {
        InventorySlot[] row = rowList[r];
        for ( int i = 0; i < row.Length; i++ )
        {
          InventorySlot slot = row[i];
          if ( slot.Item == null || slot.NumberOfItems <= 0 ) continue;
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Matches by interchangeability, the same test the item-based withdraw uses; the item must not
    /// be null.
    /// </summary>
    public bool GetHasItemMatching( InventoryItem InventoryItem )
    {
      List<InventorySlot[]> rowList = this.GetRowListRelevantToItemTypeData( InventoryItem.TypeData );
      for ( int r = 0; r < rowList.Count; r++ )
      {
        InventorySlot[] row = rowList[r];
        for ( int i = 0; i < row.Length; i++ )
        {
          InventorySlot slot = row[i];
          if ( slot.Item == null || slot.NumberOfItems <= 0 ) continue;
          if ( !slot.Item.GetIsInterchangeableWith( InventoryItem, false ) ) continue;
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// The type only picks the list; the match itself is on ability alone, so the first item in
    /// that list with the ability is returned whatever its type. The stored instance is returned,
    /// not a copy.
    /// </summary>
    public InventoryItem FindActualItemReferenceFor( AbilityType Ability, InventoryItemType ItemType )
    {
      InventoryItemTypeData itd = InventoryItemTypeData.Lookup[(int)ItemType];
      List<InventorySlot[]> rowList = this.GetRowListRelevantToItemTypeData( itd );
      for ( int r = 0; r < rowList.Count; r++ )
      {
        InventorySlot[] row = rowList[r];
        for ( int i = 0; i < row.Length; i++ )
        {
          InventorySlot slot = row[i];
          if ( slot.NumberOfItems <= 0 || slot.Item == null ) continue;
          if ( slot.Item.CanBeUsedToPerformAbility == Ability )
          {
            return slot.Item;
          }
        }
      }
      return null;
    }
    /// <summary>
    /// Returns the stored instance that GetIsSameItemAs reports as the same item, letting callers
    /// holding a copy reach the live one.
    /// </summary>
    public InventoryItem FindActualItemReferenceFor( InventoryItem Item )
    {
      List<InventorySlot[]> rowList = this.GetRowListRelevantToItemTypeData( Item.TypeData );
      for ( int r = 0; r < rowList.Count; r++ )
      {
        InventorySlot[] row = rowList[r];
        for ( int i = 0; i < row.Length; i++ )
        {
          InventorySlot slot = row[i];
          if ( slot.NumberOfItems <= 0 || slot.Item == null ) continue;
          if ( slot.Item.GetIsSameItemAs( Item, false ) )
          {
            return slot.Item;
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Y may equal the row count, meaning one past the last row. Moving from a real slot to that
    /// spot creates the row the item lands in, while two such spots in one call do nothing. The
    /// origin row is fetched before any target row is inserted, and it is held by reference, so an
    /// insert that shifts indices does not change which slot is the origin.
    /// </summary>
    public void SwapUsableItemSlots( ZenmevelPoint OriginPoint, ZenmevelPoint TargetPoint, int InsertNewInventorySlotRowAtIndex, InventoryMode InventoryMode, GameEntity UsingEntity, AbilityUseResult Result )
    {
      List<InventorySlot[]> relevantRowList = GetRelevantRowList( InventoryMode );
      if ( OriginPoint.Y < 0 || OriginPoint.X < 0 || OriginPoint.Y > relevantRowList.Count || OriginPoint.Y > NUMBER_OF_SLOTS_PER_ROW || OriginPoint.X >= NUMBER_OF_SLOTS_PER_ROW )
        return;//no-op for out of bounds dumping
      // Both points on the nonexistent row would otherwise create two empty rows and swap empty
      // slots.
      if ( OriginPoint.Y == relevantRowList.Count && TargetPoint.Y == relevantRowList.Count )
        return;//no-op for going from one out of bounds to another out of bounds. But if you go from a real one to an out of bounds one, then this is how you end up generating the new row
      InventorySlot[] originRow;
      if ( OriginPoint.Y == relevantRowList.Count )
        originRow = this.AddRowTo( relevantRowList, InsertNewInventorySlotRowAtIndex );
      else
        originRow = relevantRowList[OriginPoint.Y];
      InventorySlot originSlot = originRow[OriginPoint.X];
      InventorySlot[] targetRow;
      if ( TargetPoint.Y == relevantRowList.Count )
        targetRow = this.AddRowTo( relevantRowList, InsertNewInventorySlotRowAtIndex );
      else
        targetRow = relevantRowList[TargetPoint.Y];
      InventorySlot targetSlot = targetRow[TargetPoint.X];
      //swap the items and counts of the two slots
      InventoryItem origin = targetSlot.Item;
      int originNumberOfItems = targetSlot.NumberOfItems;
      targetSlot.Item = originSlot.Item;
      targetSlot.NumberOfItems = originSlot.NumberOfItems;
      originSlot.Item = origin;
      originSlot.NumberOfItems = originNumberOfItems;
      // Rows left with nothing are removed, including an empty row this call created as the
      // origin, and the origin's old row once its last item moves out.
      this.CheckForAutoCollapse( relevantRowList );
    }

    /// <summary>
    /// Only Usables and Enchants map to a list; any other mode yields null, and the point-based
    /// methods that call this use the result without a null check.
    /// </summary>
    private List<InventorySlot[]> GetRelevantRowList( InventoryMode InventoryMode )
    {
      List<InventorySlot[]> toReturn = null;
      switch ( InventoryMode )
      {
        case InventoryMode.Usables:
          toReturn = this.OnHandUsablesSlotRows;
          break;
        case InventoryMode.Enchants:
          toReturn = this.OnHandEnchantsSlotRows;
          break;
      }
      return toReturn;
    }

    /// <summary>
    /// Drops NumberToDrop from one slot through the slot's own bag drop.
    /// </summary>
    public void DropItemFromSlot( ZenmevelPoint OriginPoint, InventoryMode InventoryMode, int NumberToDrop, GameEntity UsingEntity, AbilityUseResult Result )
    {
      // Reports a failed assertion but keeps going, so the drop still takes place.
      if ( !Result.IsBeingGeneratedByThisProcess )
        ZenmevelDebugging.ProcessAssertionFailure( "Inventory.DropItemFromSlot() called while !Result.IsBeingGeneratedByThisProcess" );
      List<InventorySlot[]> relevantRowList = GetRelevantRowList( InventoryMode );
      if ( OriginPoint.Y < 0 || OriginPoint.X < 0 || OriginPoint.Y > relevantRowList.Count || OriginPoint.Y > NUMBER_OF_SLOTS_PER_ROW || OriginPoint.X >= NUMBER_OF_SLOTS_PER_ROW )
        return;//no-op for out of bounds dumping
      // Unlike a swap, a drop cannot start from the nonexistent row one past the end.
      if ( OriginPoint.Y == relevantRowList.Count )
        return;//out of bounds!
      InventorySlot[] originRow = relevantRowList[OriginPoint.Y];
      InventorySlot originSlot = originRow[OriginPoint.X];
      originSlot.DropQuantityAsBag( UsingEntity, NumberToDrop, Result );
      // Rows are collapsed only when the slot was emptied; a partial drop keeps the layout.
      if ( originSlot.NumberOfItems <= 0 )
        this.CheckForAutoCollapse( relevantRowList );
    }
    /// <summary>
    /// Removes every row with no populated slot; it can leave the list with no rows at all.
    /// </summary>
    private void CheckForAutoCollapse( List<InventorySlot[]> RowList )
    {
      //remove every row that has nothing in it
      for ( int i = 0; i < RowList.Count; i++ )
      {
        InventorySlot[] row = RowList[i];
        // Despite its name, this flag turns true when a populated slot is found; rows where it
        // stays false are the ones removed.
        bool nothingInThisRow = false;
        for ( int j = 0; j < row.Length; j++ )
        {
          InventorySlot slot = row[j];
          if ( slot.Item != null && slot.NumberOfItems > 0 )
          {
            nothingInThisRow = true;
            break;
          }
        }
        if ( !nothingInThisRow )
        {
          RowList.RemoveAt( i );
          // Stepping back re-checks the index the next row moved into. Rows [empty, full, empty]
          // remove index 0, re-check the full row now at 0, then remove the last one, leaving
          // [full].
          --i;
        }
      }
    }

    /// <summary>
    /// Counts only the vault commodities list, matching exact type and base material.
    /// </summary>
    public int GetCountOfCraftingItemsMatching( InventoryItemType ItemType, MaterialType MaterialType )
    {
      int toReturn = 0;
      List<InventorySlot[]> rowList = this.VaultCommoditiesSlotRows;
      for ( int i = 0; i < rowList.Count; i++ )
      {
        InventorySlot[] row = rowList[i];
        for ( int j = 0; j < row.Length; j++ )
        {
          InventorySlot otherSlot = row[j];
          InventoryItem otherItem = otherSlot.Item;
          if ( otherItem == null || otherSlot.NumberOfItems <= 0 ) continue;
          if ( otherItem.TypeData.Type != ItemType ) continue;
          if ( otherItem.BaseMaterialType != MaterialType ) continue;
          toReturn += otherSlot.NumberOfItems;
        }
      }
      return toReturn;
    }

    /// <summary>
    /// Needs the point inside an existing row, with no one-past-the-end row here; rows are
    /// collapsed only when something was withdrawn.
    /// </summary>
    public InventoryItem WithdrawItemAtPoint( InventoryMode InventoryMode, ZenmevelPoint Point )
    {
      List<InventorySlot[]> rowList = this.GetRelevantRowList( InventoryMode );
      if ( Point.Y < 0 || Point.X < 0 ) return null;
      if ( !( Point.Y < rowList.Count ) ) return null;
      if ( !( Point.X < NUMBER_OF_SLOTS_PER_ROW ) ) return null;
      InventorySlot[] row = rowList[Point.Y];
      InventorySlot slot = row[Point.X];
      if ( slot == null ) return null;
      InventoryItem toReturn = slot.Withdraw();
      if ( toReturn != null )
        this.CheckForAutoCollapse( rowList );
      return toReturn;
    }
    public InventoryItem GetItemAtPoint( InventoryMode InventoryMode, ZenmevelPoint Point )
    {
      InventorySlot slot = GetSlotAtPoint( InventoryMode, Point );
      if ( slot == null ) return null;
      return slot.Item;
    }
    /// <summary>
    /// Same bounds as WithdrawItemAtPoint; returns null for any point outside the existing rows.
    /// </summary>
    public InventorySlot GetSlotAtPoint( InventoryMode InventoryMode, ZenmevelPoint Point )
    {
      List<InventorySlot[]> rowList = this.GetRelevantRowList( InventoryMode );
      if ( Point.Y < 0 || Point.X < 0 ) return null;
      if ( !( Point.Y < rowList.Count ) ) return null;
      if ( !( Point.X < NUMBER_OF_SLOTS_PER_ROW ) ) return null;
      InventorySlot[] row = rowList[Point.Y];
      InventorySlot slot = row[Point.X];
      return slot;
    }

    /// <summary>
    /// Finds a slot by reference across all four lists. The returned point is (column, row) within
    /// whichever list held the slot and does not say which list that was; (-1, -1) means the slot
    /// was not found.
    /// </summary>
    public ZenmevelPoint FindPointWith( InventorySlot Slot )
    {
      List<InventorySlot[]> rowList = null;
      for ( int l = 0; l < AllInventoryLists.Count; l++ )
      {
        rowList = AllInventoryLists[l];
        for ( int i = 0; i < rowList.Count; i++ )
        {
          InventorySlot[] row = rowList[i];
          for ( int j = 0; j < row.Length; j++ )
          {
            InventorySlot slot = row[j];
            if ( slot != Slot ) continue;
            return ZenmevelPoint.Create( j, i );
          }
        }
      }
      return ZenmevelPoint.Create( -1, -1 );
    }
    /// <summary>
    /// Returns the column and row of the first populated slot matching type and material in the
    /// mode's list, or (-1, -1).
    /// </summary>
    public ZenmevelPoint FindPointWith( InventoryMode InventoryMode, InventoryItemType ItemType, MaterialType Material )
    {
      List<InventorySlot[]> rowList = this.GetRelevantRowList( InventoryMode );
      for ( int i = 0; i < rowList.Count; i++ )
      {
        InventorySlot[] row = rowList[i];
        for ( int j = 0; j < row.Length; j++ )
        {
          InventorySlot slot = row[j];
          InventoryItem otherItem = slot.Item;
          if ( otherItem == null || slot.NumberOfItems <= 0 ) continue;
          if ( otherItem.TypeData.Type != ItemType ) continue;
          if ( otherItem.BaseMaterialType != Material ) continue;
          return ZenmevelPoint.Create( j, i );
        }
      }
      return ZenmevelPoint.Create( -1, -1 );
    }

    /// <summary>
    /// Counts populated slots in the usables list, not items: one stack of 20 counts as 1.
    /// </summary>
    public int GetNumberOfPopulatedUsablesSlots()
    {
      int toReturn = 0;
      List<InventorySlot[]> rowList = this.GetRelevantRowList( InventoryMode.Usables );
      for ( int r = 0; r < rowList.Count; r++ )
      {
        InventorySlot[] row = rowList[r];
        for ( int i = 0; i < row.Length; i++ )
        {
          InventorySlot slot = row[i];
          if ( slot.Item == null || slot.NumberOfItems <= 0 ) continue;
          ++toReturn;
        }
      }
      return toReturn;
    }
}
