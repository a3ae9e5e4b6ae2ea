/*
 * Static definitions of city management task types. Initialize builds one
 * CityManagementTaskTypeData for each CityManagementTaskType and stores it in Lookup at the enum's
 * integer index, and callers read entries from there. Each definition carries a flat list of base
 * material costs. GetAmountOfTypeRequired adds those costs to the construction or upgrade cost
 * read from CityStructureTypeData.Lookup, so that table must be filled before costs are asked for.
 * The cost and production entry types are small value holders that are filled only through their
 * Create methods.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CityManagementTaskTypeData {
    /// <summary>
    /// Indexed by (int)CityManagementTaskType; every slot stays null until Initialize runs.
    /// </summary>
    public static CityManagementTaskTypeData[] Lookup = new CityManagementTaskTypeData[(int)CityManagementTaskType.Length];
    private static bool HasInitialized = false;

    public CityManagementTaskType Type;
    public string Name;
    public bool ShouldBeShownOnTasksMenu = true;

    public readonly List<CityManagementTaskTypeBaseCostEntry> BaseCostEntries = new List<CityManagementTaskTypeBaseCostEntry>();
    public bool IsTurnAction = true;

    public bool CanBeStartedWithOnlyOneTimeUnit = false;

    public CityManagementTaskTypeData( CityManagementTaskType Type ) {
        this.Type = Type;

        bool UseName = true;
        switch ( this.Type ) {
            // None and Length are placeholders rather than real tasks, so they get no localized
            // name and are hidden from the tasks menu.
            case CityManagementTaskType.None: //starter
            case CityManagementTaskType.Length:
                UseName = false;
                this.ShouldBeShownOnTasksMenu = false;
                break;

            case CityManagementTaskType.BuildStructure:
                this.BaseCostEntries.Add( CityManagementTaskTypeBaseCostEntry.Create( MaterialType.ConsciousnessShardWhite, 5 ) );
                this.CanBeStartedWithOnlyOneTimeUnit = true;
                break;
            case CityManagementTaskType.DestroyStructure:
                this.BaseCostEntries.Add( CityManagementTaskTypeBaseCostEntry.Create( MaterialType.ConsciousnessShardRed, 5 ) );
                break;
            case CityManagementTaskType.UpgradeStructure:
                break;
            case CityManagementTaskType.ContinueConstructionOfStructure:
                this.CanBeStartedWithOnlyOneTimeUnit = true;
                break;
            case CityManagementTaskType.AssignNPCToStructure:
            case CityManagementTaskType.UnassignNPCFromStructure:
                this.IsTurnAction = false;
                break;
            // Any enum member without a case here makes the constructor throw, and Initialize with
            // it, so a new task type needs its own case.
            default: //add it above with the appropriate else clause
                throw new Exception("CityManagementTaskTypeData.ctor: no switch case defined for CityManagementTaskType '" + this.Type + "'!");
        }

        // The key is built from the enum member's name, so renaming a member changes which text is
        // looked up.
        if ( UseName ) Name = Language.Current.GetValue("CityManagementTaskType_Name_" + this.Type.ToString());
    }
    public static void Initialize() {
        if ( HasInitialized ) return;
        // The flag is set before the loop, so only the first call builds the table.
        HasInitialized = true;
        for( CityManagementTaskType i = CityManagementTaskType.None; i < CityManagementTaskType.Length; i++ )
            Lookup[(int)i] = new CityManagementTaskTypeData( i );
    }

    /// <summary>
    /// Adds the structure-specific cost to every matching base entry of this task; the structure
    /// cost counts only for BuildStructure and UpgradeStructure, and only when a structure type is
    /// given. For example, BuildStructure asking for ConsciousnessShardWhite returns the
    /// structure's construction amount of that material plus 5. DestroyStructure asking for
    /// ConsciousnessShardRed returns 5 whatever structure is passed.
    /// </summary>
    public int GetAmountOfTypeRequired( CityManagementSubData CityData, CityStructureType CityStructureType, MaterialType ResourceType ) {
        int Result = 0;

        if ( CityStructureType != global::CityStructureType.None ) {
            switch ( this.Type ) {
                case CityManagementTaskType.BuildStructure:
                    Result += CityStructureTypeData.Lookup[(int)CityStructureType].GetAmountOfTypeRequiredToConstruct( CityData, ResourceType );
                    break;
                case CityManagementTaskType.UpgradeStructure:
                    Result += CityStructureTypeData.Lookup[(int)CityStructureType].GetAmountOfTypeRequiredToUpgrade( CityData, ResourceType );
                    break;
            }
        }

        CityManagementTaskTypeBaseCostEntry Entry;
        for( int i = 0; i < this.BaseCostEntries.Count; i++ ) {
            Entry = this.BaseCostEntries[i];
            // Every matching entry is added, so two entries for one material both count.
            if ( Entry.MaterialType == ResourceType ) Result += Entry.Quantity;
        }
        return Result;
    }
}

public struct CityManagementTaskTypeBaseCostEntry {
    public MaterialType MaterialType;
    public int Quantity;

    /// <summary>
    /// Both fields are assigned so the struct local is fully assigned before it is returned.
    /// </summary>
    public static CityManagementTaskTypeBaseCostEntry Create( MaterialType MaterialType, int Quantity ) {
        CityManagementTaskTypeBaseCostEntry ReturnValue;
        ReturnValue.MaterialType = MaterialType;
        ReturnValue.Quantity = Quantity;
        return ReturnValue;
    }
}
public class CityManagementTaskTypeBaseProductionEntry {
    public MaterialType MaterialType;
    public int Quantity;
    public MaterialType ConsumedMaterialType;
    public int ConsumedQuantity;

    /// <summary>
    /// Private, so instances are made only through the Create overloads.
    /// </summary>
    private CityManagementTaskTypeBaseProductionEntry() { }

    //these can only be called to make the template classes; actual usage of an instance of this class is to simply read the 
    //existing ones
    public static CityManagementTaskTypeBaseProductionEntry Create( MaterialType MaterialType, int Quantity) { 
        // This overload leaves ConsumedMaterialType and ConsumedQuantity at their default values.
        CityManagementTaskTypeBaseProductionEntry ReturnValue = new CityManagementTaskTypeBaseProductionEntry(); 
        ReturnValue.MaterialType = MaterialType;
        ReturnValue.Quantity = Quantity;
        return ReturnValue;
    }
    public static CityManagementTaskTypeBaseProductionEntry Create(MaterialType MaterialType, int Quantity, MaterialType ConsumedMaterialType, int ConsumedQuantity ) {
        CityManagementTaskTypeBaseProductionEntry ReturnValue = new CityManagementTaskTypeBaseProductionEntry(); 
        ReturnValue.MaterialType = MaterialType;
        ReturnValue.Quantity = Quantity;
        ReturnValue.ConsumedMaterialType = ConsumedMaterialType;
        ReturnValue.ConsumedQuantity = ConsumedQuantity;
        return ReturnValue;
    }
}
