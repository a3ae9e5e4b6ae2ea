/*
 * Keeps a settlement's city state in three lists: built structures, material stockpile entries,
 * and guardian power scrolls stored one list element per scroll. SerializeTo writes each list as a
 * count followed by its items. DeserializeFrom reads them back in the same order, using the save
 * version to skip a legacy city map and to leave out lists older saves lack. Materials used for
 * crafting are tracked differently from other materials. Their stockpile entries are never
 * reduced. Instead, spending is recorded on the player account for the continent whose settlement
 * matches the parent settlement, and GetAmountInStockpile subtracts that spending.
 */
using System;
using System.Collections.Generic;

using Zenmevel.Universal;
using UnityEngine;

public class CityManagementSubData {    
    public readonly List<CityStructure> Structures = new List<CityStructure>();
    private readonly List<CityStockpileEntry> StockpileEntries = new List<CityStockpileEntry>();
    /// <summary>
    /// Duplicates are how quantity is stored here: three scrolls of one power are three equal
    /// elements.
    /// </summary>
    public readonly List<GuardianPowerType> StoredGuardianPowerScrolls = new List<GuardianPowerType>();
    
    /// <summary>
    /// Needed by ExecuteCityOrder to find the region and by the continent lookup to match
    /// settlement IDs.
    /// </summary>
    public readonly MacrogameLocation SettlementParentData = null;
        
    private CityManagementSubData( MacrogameLocation ParentSettlement ) {
        this.SettlementParentData = ParentSettlement;
    }

    public static CityManagementSubData Create(MacrogameLocation ParentSettlement ) {
        CityManagementSubData R = new CityManagementSubData(ParentSettlement);
        return R;
    }

    /// <summary>
    /// The write order must match DeserializeFrom: structure count and structures, then stockpile
    /// count and entries, then scroll count and each scroll as its int value.
    /// </summary>
    public void SerializeTo(ZenmevelSerializationBuffer Buffer) {
        Buffer.AddDelimiterAnd( this.Structures.Count );

        for ( int i = 0; i < this.Structures.Count; i++ ) {
            Buffer.AddDelimiter();
            this.Structures[i].SerializeTo(Buffer);
        }
        Buffer.AddDelimiterAnd( this.StockpileEntries.Count );
        for ( int i = 0; i < this.StockpileEntries.Count; i++ ) {
            Buffer.AddDelimiter();
            this.StockpileEntries[i].SerializeTo(Buffer);
        }
        Buffer.AddDelimiterAnd( this.StoredGuardianPowerScrolls.Count );
        for ( int i = 0; i < this.StoredGuardianPowerScrolls.Count; i++ )
            Buffer.AddDelimiterAnd( (int)this.StoredGuardianPowerScrolls[i] );
    }
    public static CityManagementSubData DeserializeFrom(ZenmevelDeserializationBuffer InputBuffer, int FromRegionSerializationVersion, MacrogameLocation ParentSettlement) {
        CityManagementSubData R = new CityManagementSubData(ParentSettlement);
        int Count;
        // Saves below version 50 stored a square city map. Each of its CityMapSize × CityMapSize
        // cells is read and discarded only to move the buffer past it, so a size of 3 consumes 9
        // cells.
        if ( FromRegionSerializationVersion < 50 ) {
            int CityMapSize = InputBuffer.ReadInt32();
            for ( int x = 0; x < CityMapSize; x++ ) {
                for ( int y = 0; y < CityMapSize; y++ )
                    Configuration.DeserializeCityMapCell( InputBuffer, FromRegionSerializationVersion );
            }
        }

        Count = InputBuffer.ReadInt32();
        for ( int i = 0; i < Count; i++ )
            R.AddObject( CityStructure.DeserializeFrom( InputBuffer, FromRegionSerializationVersion ) );

        // Stockpile entries exist only from version 28 onward, and scrolls only from 41. Older
        // saves load with these lists empty.
        if ( FromRegionSerializationVersion >= 28 ) {
            Count = InputBuffer.ReadInt32();
            for ( int i = 0; i < Count; i++ )
                R.StockpileEntries.Add( CityStockpileEntry.DeserializeFrom( InputBuffer, FromRegionSerializationVersion ) );
        }
        if ( FromRegionSerializationVersion >= 41 ) {
            Count = InputBuffer.ReadInt32();
            for ( int i = 0; i < Count; i++ ) {
                GuardianPowerTypeData TypeData = GuardianPowerTypeData.Lookup[ InputBuffer.ReadInt32() ];
                // Skipped scrolls are consumed from the buffer but not kept, so the loaded scroll
                // count can be lower than the count that was read.
                if ( TypeData.IsNotValidPower || TypeData.IsDevOnlyPower )
                    continue; //on an older save, this would be a "helm of fortitude" which used to be a thing, and is now gone
                R.StoredGuardianPowerScrolls.Add( TypeData.Type );
            }
        }
        return R;
    }
    
    /// <summary>
    /// Adds to the first entry of the same material, and a negative quantity subtracts. For
    /// example, an entry of 5 plus -7 gives -2, and the entry is removed. A zero quantity does
    /// nothing. If no entry matches, a new entry is created with whatever quantity was given.
    /// </summary>
    public void AddToStockpile( MaterialType ResourceType, int Quantity ) {
        if ( Quantity == 0 )
            return;
        
        for ( int i = 0; i < this.StockpileEntries.Count; i++ ) {
            CityStockpileEntry Entry = this.StockpileEntries[i];
            if (Entry.ResourceType != ResourceType)
                continue;
            Entry.Quantity += Quantity;
            if ( Entry.Quantity <= 0 ) //yes, this can be negative if they used the majority to build something
                this.StockpileEntries.RemoveAt( i );
            return;
        }

        CityStockpileEntry NewEntry = CityStockpileEntry.Create();
        NewEntry.ResourceType = ResourceType;
        NewEntry.Quantity = Quantity;
        this.StockpileEntries.Add( NewEntry );
    }

    /// <summary>
    /// Sums every entry of the material. For crafting materials it then subtracts what this player
    /// has spent on the settlement's continent, so 10 stocked with 4 spent returns 6, and spending
    /// above the stock returns a negative number.
    /// </summary>
    public int GetAmountInStockpile(PlayerAccount ForPlayerAccount, MaterialType ResourceType) {
        int AmountTotal = 0;
        for ( int i = 0; i < this.StockpileEntries.Count; i++ ) {
            CityStockpileEntry Entry = this.StockpileEntries[i];
            if (Entry.ResourceType != ResourceType)
                continue;
            
            AmountTotal += Entry.Quantity;
        }

        MaterialTypeData TypeData = MaterialTypeData.Lookup[ (int)ResourceType ];
        if ( TypeData.IsUsedForCrafting )
            AmountTotal -= ForPlayerAccount.GetAmountSpentOfCraftingMaterialTypeOnContinent( ResourceType, this.GetParentContinentForSettlement() );

        return AmountTotal;
    }
    /// <summary>
    /// Scans every continent for the one whose settlement shares the parent settlement's location
    /// ID. Returns null when none matches or when a continent has no settlement.
    /// </summary>
    private Continent GetParentContinentForSettlement() {
        int SettlementID = this.SettlementParentData.MacrogameLocationID;
        for ( int i = 0; i < World.Instance.AllContinents.Count; i++ ) {
            Continent C = World.Instance.AllContinents[i];
            MacrogameLocation CurrentSettlement = C.GetSettlement();
            if ( CurrentSettlement == null ) continue;
            if ( CurrentSettlement.MacrogameLocationID != SettlementID )
                continue;
            return C;
        }
        return null;
    }

    /// <summary>
    /// Counts the duplicate elements of one power type, since each element is one scroll.
    /// </summary>
    public int GetAmountInStockpile( GuardianPowerType GuardianPowerType) {
        int Count = 0;
        for ( int i = 0; i < this.StoredGuardianPowerScrolls.Count; i++ ) {
            if (this.StoredGuardianPowerScrolls[i] == GuardianPowerType)
                Count++;
        }
        return Count;
    }

    /// <summary>
    /// Crafting materials leave the entries untouched and add the full quantity to the player's
    /// spent tally for this continent, which GetAmountInStockpile later subtracts. Other materials
    /// are drawn from matching entries in list order.
    /// </summary>
    public void RemoveFromStockpile( PlayerAccount ForPlayerAccount, MaterialType ResourceType, int Quantity ) {
        int AmountNeeded = Quantity;

        MaterialTypeData TypeData = MaterialTypeData.Lookup[ (int)ResourceType ];
        if ( TypeData.IsUsedForCrafting ) {
            ForPlayerAccount.AddToAmountSpentOfCraftingMaterialTypeOnContinent( ResourceType, this.GetParentContinentForSettlement(), Quantity );
        } else {
            for ( int i = 0; i < this.StockpileEntries.Count; i++ ) {
                CityStockpileEntry Entry = this.StockpileEntries[i];
                if ( Entry.ResourceType != ResourceType )
                    continue;

                // Takes the smaller of what is still needed and what the entry holds. For example,
                // needing 7 from entries of 5 and 4 empties and removes the first, then leaves 2
                // in the second.
                int AmountToUse = AmountNeeded;
                if ( AmountToUse > Entry.Quantity )
                    AmountToUse = Entry.Quantity;
                Entry.Quantity -= AmountToUse;

                if ( Entry.Quantity <= 0 ) {
                    this.StockpileEntries.RemoveAt( i );
                    // Removing the entry shifts the next one into slot i, so the index steps back
                    // to avoid skipping it.
                    i--;
                }

                AmountNeeded -= AmountToUse;
            }
        }
    }

    public void AddObject(CityStructure NewObject) {
        this.Structures.Add(NewObject);
    }

    public void RemoveObject(CityStructure Object) {
        this.Structures.Remove(Object);
    }
    /// <summary>
    /// First checks that the settlement data and its region exist. It also returns the same failure
    /// when a result produced elsewhere already records it. In the switch, only BuildStructure
    /// changes state, by adding a newly created structure of the queued type. Every path that
    /// reaches the end marks the region and the world for saving and returns Unknown.
    /// </summary>
    public AbilityUseResultType ExecuteCityOrder( GameEntity UsingEntity, QueuedAbilityUse QueuedAbilityUse, AbilityUseResult Result ) {
        if ( SettlementParentData == null ) //shouldn't happen, but if it did, we shouldn't throw an exception in here as a total edge case
            return AbilityUseResultType.FailedDueToCityDataNotHavingParentSettlementData;
        // Result.IsBeingGeneratedByThisProcess separates results computed here from results
        // supplied from elsewhere. A supplied result that already holds this failure is echoed
        // even though the settlement data is present here.
        if ( !Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.FailedDueToCityDataNotHavingParentSettlementData )
            return AbilityUseResultType.FailedDueToCityDataNotHavingParentSettlementData;
        Region R = SettlementParentData.CalculateRegion();
        if ( R == null )
            return AbilityUseResultType.FailedDueToParentSettlementNotHavingRegion;
        if ( !Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.FailedDueToParentSettlementNotHavingRegion )
            return AbilityUseResultType.FailedDueToParentSettlementNotHavingRegion;

        CityManagementTaskTypeData TaskTypeData = CityManagementTaskTypeData.Lookup[ (int)QueuedAbilityUse.CityManagementOrderTaskType ];

        switch ( QueuedAbilityUse.CityManagementOrderTaskType ) {
        case CityManagementTaskType.BuildStructure:
            CityStructureTypeData StructTypeData = CityStructureTypeData.Lookup[ (int)QueuedAbilityUse.CityStructureType ];
            CityStructure NewStructure = CityStructure.CreateBrandNew(QueuedAbilityUse.CityStructureType);
            this.AddObject(NewStructure);

            break;
        case CityManagementTaskType.DestroyStructure:
            break;
        case CityManagementTaskType.UpgradeStructure:
            break;
        case CityManagementTaskType.ContinueConstructionOfStructure:
            break;
        case CityManagementTaskType.AssignNPCToStructure:
            break;
        case CityManagementTaskType.UnassignNPCFromStructure:
            break;
        }

        // Runs after every task type, including the ones that change nothing, so both the region
        // and the world are always flagged for saving once this point is reached.
        R.MarkAsNeedingToBeSavedToDisk();
        World.Instance.MarkAsNeedingToBeSavedToDisk();
        return AbilityUseResultType.Unknown;
    }

    /// <summary>
    /// Returns true at the first structure that matches any listed type. Returns false when there
    /// are no structures or no types are given.
    /// </summary>
    public bool GetHasStructureOfOneOfTheseTypes( params CityStructureType[] StructureTypes ) {
        for ( int i = 0; i < this.Structures.Count; i++ ) {
            CityStructure Structure = this.Structures[i];
            for ( int j = 0; j < StructureTypes.Length; j++ ) {
                if ( Structure.TypeData.Type == StructureTypes[j] )
                    return true;
            }
        }
        return false;
    }

    public bool GetHasAtLeastOneGuardianPowerScrollOfType( GuardianPowerType PowerType ) {
        for ( int i = 0; i < this.StoredGuardianPowerScrolls.Count; i++ ) {
            if ( this.StoredGuardianPowerScrolls[i] == PowerType )
                return true;
        }
        return false;
    }
    /// <summary>
    /// Removes only the first matching scroll and does nothing when there is none.
    /// </summary>
    public void RemoveOneGuardianPowerScrollOfType( GuardianPowerType PowerType ) {
        for ( int i = 0; i < this.StoredGuardianPowerScrolls.Count; i++ ) {
            if ( this.StoredGuardianPowerScrolls[i] == PowerType ) {
                this.StoredGuardianPowerScrolls.RemoveAt( i );
                return;
            }
        }
    }

    /// <summary>
    /// Appends Quantity copies of the power, so zero or a negative quantity adds nothing.
    /// </summary>
    public void AddToStockpile( GuardianPowerType PowerType, int Quantity ) {
        for ( int i = 0; i < Quantity; i++ )
            this.StoredGuardianPowerScrolls.Add( PowerType );
    }

    /// <summary>
    /// Counts only structures whose type is produced by some guardian power, skipping those whose
    /// producing power is None.
    /// </summary>
    public int GetTotalNumberOfStatisticsEligibleStructures() {
        int Count = 0;
        for ( int i = 0; i < this.Structures.Count; i++ ) {
            CityStructure Struct = this.Structures[i];
            if ( Struct.TypeData.GetGuardianPowerTypeThatProducesThis() == GuardianPowerType.None ) continue;
            Count++;
        }
        return Count;
    }
}
