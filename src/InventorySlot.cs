/// <summary>
/// Holds one item plus a count of identical copies. Store and Withdraw add or remove one copy at a
/// time, and DropQuantityAsBag moves copies into a bag entity at the user's position. Every path
/// that lowers the count empties the slot (Item null, count 0) once the count is zero or below.
/// SerializeTo writes the item, or a '0' marker when the slot is empty, followed by the count.
/// DeserializeFrom reads them back in that same order.
/// </summary>
public class InventorySlot {
    public InventoryItem Item;

    public int NumberOfItems;

    #region creation and initialization
    private InventorySlot() { }
    public static InventorySlot Create( InventoryItem Item, int NumberOfItems ) {
      return new InventorySlot() { Item = Item, NumberOfItems = NumberOfItems };
    }
    #endregion creation and initialization
    #region misc methods
    /// <summary>
    /// An empty slot accepts any item; otherwise the held item's stacking rule decides.
    /// </summary>
    public bool GetCanHold( InventoryItem OtherItem ) {
      if ( Item == null ) return true;
      if ( !Item.GetCanStackWith( OtherItem ) ) return false;
      return true;
    }
    /// <summary>
    /// An empty slot matches only a null item.
    /// </summary>
    public bool GetIsItemInterchangeableWith( InventoryItem OtherItem ) {
      if ( this.Item == null )
        return OtherItem == null;
      else
        return this.Item.GetIsInterchangeableWith( OtherItem, false );
    }
    public void DropQuantityAsBag( GameEntity UsingEntity, int NumberToDrop, AbilityUseResult Result ) {
      // This only reports the assertion; execution continues either way.
      if ( !Result.IsBeingGeneratedByThisProcess ) ZenmevelDebugging.ProcessAssertionFailure( "InventorySlot.DropAllOf() called while !Result.IsBeingGeneratedByThisProcess" );

      if ( this.Item == null || this.NumberOfItems < 1 ) return;

      // Reuses a player bag already colliding with the user's actor rectangle before spawning a
      // new one.
      GameEntity bag = UsingEntity.CurrentChunk.GetSingleCollidingEntityOfType( UsingEntity.GetCollisionRectangle( CollisionType.WithActor, CollisionFlavor.Regular ), CollisionType.WithActor, InventoryItemTypeData.PlayerItemBags );
      if ( bag == null ) {
        ZenmevelPoint point = UsingEntity.CurrentLocation;
        // Picks one of the player bag types uniformly at random; the spawned entity is still
        // checked for null below.
        GameEntityType typeToSpawn = InventoryItemTypeData.PlayerItemBags[ Configuration.PermanentRandom.Next( 0, InventoryItemTypeData.PlayerItemBags.Length ) ];
        bag = UsingEntity.CurrentChunk.ResultGenerationOnly_AddNewEntity( typeToSpawn, point, 1, Configuration.PermanentRandom );
        Result.AddNewlySpawnedEntity( bag );
      }
      if ( bag != null ) {
        // Example: count 5 with NumberToDrop 3 gives three successful adds, leaving count 2. The
        // loop stops early if the bag refuses an item.
        for ( int i = 0; i < NumberToDrop && this.NumberOfItems > 0; i++ ) {
          if ( bag.AddItemToInventory( this.Item ) ) {
            this.NumberOfItems--;
          } else {
            break;
          }
        }
        if ( !( this.NumberOfItems > 0 ) ) {
          this.Item = null;
          this.NumberOfItems = 0;
        }
      }
    }
    #endregion misc methods

    #region storing/destroying items
    /// <summary>
    /// When the slot is occupied, OtherItem is neither compared nor kept; only the count rises.
    /// </summary>
    public void Store( InventoryItem OtherItem ) {
      if ( this.Item == null ) {
        this.Item = OtherItem;
        this.NumberOfItems = 1;
      } else
        this.NumberOfItems++;
    }

    /// <summary>
    /// The last copy hands out the stored instance itself; otherwise a clone is returned and the
    /// slot keeps its own instance.
    /// </summary>
    public InventoryItem Withdraw() {
      if ( this.Item == null ) {
        return null;
      } else if ( !( this.NumberOfItems > 0 ) ) {
        return null;
      } else if ( this.NumberOfItems == 1 ) {
        InventoryItem returnThis = this.Item;
        this.Item = null;
        this.NumberOfItems = 0;
        return returnThis;
      } else {
        this.NumberOfItems--;
        return this.Item.CreateClone();
      }
    }
    #endregion storing/destroying items

    #region saving and loading
    public void SerializeTo( ZenmevelSerializationBuffer Buffer ) {
      if ( this.Item == null )
        Buffer.Add( '0' );
      else
        this.Item.SerializeTo( Buffer );

      // The count always follows the item data, matching the read order in DeserializeFrom.
      Buffer.AddDelimiterAnd( this.NumberOfItems );
    }
    public static InventorySlot DeserializeFrom( ZenmevelDeserializationBuffer InputBuffer, int FromEntitySerializationVersion ) {
      InventoryItem item = InventoryItem.DeserializeFrom( InputBuffer, FromEntitySerializationVersion );
      int number = InputBuffer.ReadInt32();
      // Items of these two material types load as an empty slot, and their count is discarded.
      if ( item != null && item.BaseMaterialType != MaterialType.None ) {
        switch ( item.BaseMaterialType ) {
          case MaterialType.DeprecatedDoNotRemove_MemoryCrystal: return InventorySlot.Create( null, 0 );
          case MaterialType.Unused: return InventorySlot.Create( null, 0 );

        }
      }
      // A null item forces the count to 0, so an empty slot never carries a stray count.
      if ( item == null )
        number = 0;

      InventorySlot slot = InventorySlot.Create( item, number );
      return slot;
    }
    #endregion saving and loading
    #region from upgrade classes
    /// <summary>
    /// An overshoot is clamped: count 2 minus 5 gives -3, which becomes 0 and empties the slot.
    /// </summary>
    public void ForDropItemProcessing_ReduceByAmount( int Amount ) {
      this.NumberOfItems -= Amount;
      if ( !( this.NumberOfItems > 0 ) ) {
        this.NumberOfItems = 0;
        this.Item = null;
      }
    }

    public void FromUpgradOldWorldsMovingItemsToSettlementStockpile_Clear() {
      this.NumberOfItems = 0;
      this.Item = null;
    }
    #endregion from upgrade classes
}
