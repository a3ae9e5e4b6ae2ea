/*
 * Static definitions for every CityStructureType. Initialize builds them once into Lookup at the
 * enum's integer index, then adjusts them from an optional configuration file on disk. The
 * constructor sorts types into three groups: placeholders and deprecated types that get no text; a
 * primary group with its own menu icons and BackgroundPrimary art; and a personality group with
 * BackgroundPersonality art, NPC selection and unlock conditions. Cost lookups, tile rectangles
 * and capacities are read from a single definition. SaveAllExternalConfigurationDataToDisk and
 * ReadAllExternalConfigurationDataFromDisk share one file layout, in which ParallaxDistance is the
 * only value stored per type.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

public class CityStructureTypeData {
    /// <summary>
    /// Indexed by (int)CityStructureType; slots stay null until Initialize runs. CityStructure and
    /// CityManagementTaskTypeData read it directly by index.
    /// </summary>
    public static CityStructureTypeData[] Lookup = new CityStructureTypeData[(int)CityStructureType.Length];
    private static bool HasInitialized = false;

    public CityStructureType Type;
    public string Name;
    public string Description;
    /// <summary>
    /// Used as both width and height by GetRectangleInTileCoordinates; both building groups set it
    /// to 1, and every other type keeps 0.
    /// </summary>
    public int SideLengthInTiles;
    public CityStructureType CanUpgradeToType;
    /// <summary>
    /// Default used when no external configuration file exists; the file read during Initialize
    /// overwrites it per type.
    /// </summary>
    public int ParallaxDistance = 500;

    public GameImage MenuIcon = null;
    
    /// <summary>
    /// Read by GetResidentCapacity and GetWorkerCapacity to give a capacity of 1 or 0.
    /// </summary>
    public bool IsResidenceStructure = false;
    public bool IsWorkStructure = false;
    public bool IsObstacle = false;
    public bool IsDestructible = false;
    public bool CanBeBuiltDirectly = false;

    /// <summary>
    /// Both building groups set this to 1; the salvage and upgrade times stay at 0 for every type.
    /// </summary>
    public int TimeUnitsRequiredToConstruct = 0;
    public int TimeUnitsRequiredToSalvage = 0;
    public int TimeUnitsRequiredToUpgrade = 0; //IE, to go from this one to the next one

    /// <summary>
    /// Read by GetAmountOfTypeRequiredToConstruct, where only the first entry for a material is
    /// used.
    /// </summary>
    public readonly List<CityManagementTaskTypeBaseCostEntry> BaseConstructionCostEntries = new List<CityManagementTaskTypeBaseCostEntry>();
    public readonly List<CityManagementTaskTypeBaseProductionEntry> BaseProductionEntries = new List<CityManagementTaskTypeBaseProductionEntry>();

    public readonly List<CityManagementTaskTypeBaseProductionEntry> BaseSalvageEntries = new List<CityManagementTaskTypeBaseProductionEntry>();

    /// <summary>
    /// Read by GetAmountOfTypeRequiredToUpgrade with the same first-match rule.
    /// </summary>
    public readonly List<CityManagementTaskTypeBaseCostEntry> BaseUpgradeCostEntries = new List<CityManagementTaskTypeBaseCostEntry>();
    
    public GameImage SettlementParallaxBackgroundImage = null;

    /// <summary>
    /// Stays None unless the personality group below assigns a condition.
    /// </summary>
    public UnlockConditionType MustBeUnlockedBy = UnlockConditionType.None;

    public bool MayBeSelectedAsDesiredBuildingByNPC = false;

    public bool HasBobbingMotion = false;
    public bool IsFloatingAboveCity = false;

    /// <summary>
    /// Default layer; many types in the constructor move themselves to a closer or further-back
    /// layer.
    /// </summary>
    public DrawLayer Layer = DrawLayer.BackgroundSettlementStructures_Normal;


    public CityStructureTypeData( CityStructureType Type ) {
        this.Type = Type;

        bool UseName = true;


        switch ( this.Type ) {
            // These members get no name or description and keep every default. Because MenuIcon
            // stays null, they still receive the fallback icon at the end of the constructor.
            // Saved structures store their type as an integer, so a save naming a deprecated type
            // still finds a definition in Lookup.
            case CityStructureType.None: //starter
            case CityStructureType.Deprecated_DoNotRemove_House:
            case CityStructureType.Deprecated_DoNotRemove_Farm:
            case CityStructureType.Deprecated_DoNotRemove_WoodcuttersGuild:
            case CityStructureType.Deprecated_DoNotRemove_LumberMill:
            case CityStructureType.Deprecated_DoNotRemove_Tree:
            case CityStructureType.Deprecated_DoNotRemove_Grave:
            case CityStructureType.Deprecated_DoNotRemove_Library:
            case CityStructureType.Deprecated_DoNotRemove_Warehouse:
            case CityStructureType.Deprecated_DoNotRemove_Well:
            case CityStructureType.Deprecated_DoNotRemove_HouseII:
            case CityStructureType.Deprecated_DoNotRemove_HouseIII:
            case CityStructureType.Deprecated_DoNotRemove_HouseIV:
            case CityStructureType.Deprecated_DoNotRemove_HouseV:
            case CityStructureType.Deprecated_DoNotRemove_GravePlot:
            case CityStructureType.Deprecated_DoNotRemove_QuarriersGuild:
            case CityStructureType.Deprecated_DoNotRemove_StonecuttingShop:
            case CityStructureType.Deprecated_DoNotRemove_FurnitureShop:
            case CityStructureType.Deprecated_DoNotRemove_Boulder:
            case CityStructureType.Length:
                UseName = false;
                break;

            // Primary group: one tile, one time unit to construct, buildable directly, and
            // background art from BackgroundPrimary named after the enum member. Each type also
            // gets its own menu icon and, for most, a layer, chosen in the inner switch.
            case CityStructureType.ApothekinesisTower:
            case CityStructureType.AquaurgistsWell:
            case CityStructureType.CenterForTechnozoologicalism:
            case CityStructureType.ForgicalArtsWorkshop:
            case CityStructureType.LumbermancyFocalStation:
            case CityStructureType.StonebinderTriTower:
            case CityStructureType.ResidentialAndStorageTower:
                SideLengthInTiles = 1;

                this.TimeUnitsRequiredToConstruct = 1;

                this.CanBeBuiltDirectly = true;

                this.SettlementParallaxBackgroundImage = Game.Instance.LoadImage("Buildings/Settlement/BackgroundPrimary/" + this.Type, 1024, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                switch ( this.Type) {
                    case CityStructureType.ApothekinesisTower:
                        this.MenuIcon = Game.Instance.LoadImage("GuardianPowerIcons/BuildApothekinesisTower", 64, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
                        break;
                    case CityStructureType.AquaurgistsWell:
                        this.Layer = DrawLayer.BackgroundSettlementStructures_Closer;
                        this.MenuIcon = Game.Instance.LoadImage("GuardianPowerIcons/BuildAquaurgistsWell", 64, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
                        break;
                    case CityStructureType.CenterForTechnozoologicalism:
                        this.Layer = DrawLayer.BackgroundSettlementStructures_FurtherBack;
                        this.MenuIcon = Game.Instance.LoadImage("GuardianPowerIcons/BuildCenterForTechnozoologicalism", 64, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
                        break;
                    case CityStructureType.ForgicalArtsWorkshop:
                        this.Layer = DrawLayer.BackgroundSettlementStructures_FurtherBack;
                        this.MenuIcon = Game.Instance.LoadImage("GuardianPowerIcons/BuildForgicalArtsWorkshop", 64, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
                        break;
                    case CityStructureType.LumbermancyFocalStation:
                        this.Layer = DrawLayer.BackgroundSettlementStructures_FurtherBack;
                        this.MenuIcon = Game.Instance.LoadImage("GuardianPowerIcons/BuildLumbermancyFocalStation", 64, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
                        break;
                    case CityStructureType.StonebinderTriTower:
                        this.Layer = DrawLayer.BackgroundSettlementStructures_FurtherBack;
                        this.MenuIcon = Game.Instance.LoadImage("GuardianPowerIcons/BuildStonebinderTriTower", 64, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
                        break;
                    case CityStructureType.ResidentialAndStorageTower:
                        this.MenuIcon = Game.Instance.LoadImage("GuardianPowerIcons/BuildResidentialAndStorageTower", 64, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
                        break;
                }
                break;

            // Personality group: the same size, build time and direct building as the primary
            // group, plus BackgroundPersonality art and eligibility as an NPC's desired building.
            // None of these types sets MenuIcon, so every one gets the fallback icon.
            case CityStructureType.BankingSkyscraper:
            case CityStructureType.DecorativeLighthouse:
            case CityStructureType.TownBell:
            case CityStructureType.AncientGate:
            case CityStructureType.CityHall:
            case CityStructureType.Telescope:
            case CityStructureType.UnfinishedBridge:
            case CityStructureType.SmallPagoda:
            case CityStructureType.Chateau:
            case CityStructureType.AcidWaterDerrick:
            case CityStructureType.MedievalStyleRaisedPersonalLodgings:
            case CityStructureType.TimeOfMagicStylePersonalLodgings:
            case CityStructureType.LargePagoda:
            case CityStructureType.DesertGate:
            case CityStructureType.SkelebotWatchtower:
            case CityStructureType.ContemporaryOffices:
            case CityStructureType.CoastalCafe:
            case CityStructureType.Castle:
            case CityStructureType.TimeOfMagicFocalTower:
            case CityStructureType.AbandonedSkelebotFactory:
            case CityStructureType.SkyscraperWalledGarden:
            case CityStructureType.AncientDesertTower:
            case CityStructureType.ContemporaryWatchtower:
            case CityStructureType.ContemporaryWarehouseWatchtowerCombo:
            case CityStructureType.MedievalBellTower:
            case CityStructureType.AncientMausoleum:
            case CityStructureType.StratosphericCitadel:
            case CityStructureType.GroundedSchooner:
            case CityStructureType.AncientWoodScaffold:
            case CityStructureType.GroundedShip:
                SideLengthInTiles = 1;

                this.TimeUnitsRequiredToConstruct = 1;

                this.CanBeBuiltDirectly = true;

                this.SettlementParallaxBackgroundImage = Game.Instance.LoadImage("Buildings/Settlement/BackgroundPersonality/" + this.Type, 1024, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                this.MayBeSelectedAsDesiredBuildingByNPC = true;

                // Default condition, replaced in the inner switch for types that need three or
                // four continents, a kill count or a depth reached.
                this.MustBeUnlockedBy = UnlockConditionType.UnlockedWhenContinentCountReaches_2;
                switch ( this.Type) {
                    case CityStructureType.BankingSkyscraper:
                        this.Layer = DrawLayer.BackgroundSettlementStructures_FurtherBack;
                        break;
                    case CityStructureType.DecorativeLighthouse:
                        break;
                    case CityStructureType.TownBell:
                        this.Layer = DrawLayer.BackgroundSettlementStructures_ExtremelyClose;
                        break;
                    case CityStructureType.AncientGate:
                        this.Layer = DrawLayer.BackgroundSettlementStructures_Closer;
                        break;
                    case CityStructureType.CityHall:
                        this.Layer = DrawLayer.BackgroundSettlementStructures_Closer;
                        break;
                    case CityStructureType.Telescope:
                        this.Layer = DrawLayer.BackgroundSettlementStructures_Closer;
                        this.MustBeUnlockedBy = UnlockConditionType.UnlockedWhenContinentCountReaches_3;
                        break;
                    case CityStructureType.UnfinishedBridge:
                        this.MustBeUnlockedBy = UnlockConditionType.KillEnemy_UrbanCrawler_30_Tier5;
                        break;
                    case CityStructureType.SmallPagoda:
                        this.Layer = DrawLayer.BackgroundSettlementStructures_ExtremelyClose;
                        this.MustBeUnlockedBy = UnlockConditionType.UnlockedWhenContinentCountReaches_3;
                        break;
                    case CityStructureType.Chateau:
                        this.MustBeUnlockedBy = UnlockConditionType.UnlockedWhenContinentCountReaches_3;
                        break;
                    case CityStructureType.AcidWaterDerrick:
                        break;
                    case CityStructureType.MedievalStyleRaisedPersonalLodgings:
                        this.MustBeUnlockedBy = UnlockConditionType.UnlockedWhenContinentCountReaches_3;
                        break;
                    case CityStructureType.TimeOfMagicStylePersonalLodgings:
                        this.Layer = DrawLayer.BackgroundSettlementStructures_Closer;
                        this.MustBeUnlockedBy = UnlockConditionType.UnlockedWhenContinentCountReaches_3;
                        break;
                    case CityStructureType.LargePagoda:
                        this.MustBeUnlockedBy = UnlockConditionType.UnlockedWhenContinentCountReaches_4;
                        break;
                    case CityStructureType.DesertGate:
                        this.Layer = DrawLayer.BackgroundSettlementStructures_Closer;
                        this.MustBeUnlockedBy = UnlockConditionType.UnlockedWhenContinentCountReaches_3;
                        break;
                    case CityStructureType.SkelebotWatchtower:
                        this.Layer = DrawLayer.BackgroundSettlementStructures_ExtremelyClose;
                        this.MustBeUnlockedBy = UnlockConditionType.KillEnemy_SkelebotSniper_150;
                        break;
                    case CityStructureType.ContemporaryOffices:
                        this.Layer = DrawLayer.BackgroundSettlementStructures_Closer;
                        break;
                    case CityStructureType.CoastalCafe:
                        this.Layer = DrawLayer.BackgroundSettlementStructures_Closer;
                        break;
                    case CityStructureType.Castle:
                        this.MustBeUnlockedBy = UnlockConditionType.KillEnemy_Utahraptor_100;
                        break;
                    case CityStructureType.TimeOfMagicFocalTower:
                        this.MustBeUnlockedBy = UnlockConditionType.UnlockedWhenContinentCountReaches_3;
                        break;
                    case CityStructureType.AbandonedSkelebotFactory:
                        this.Layer = DrawLayer.BackgroundSettlementStructures_FurtherBack;
                        this.MustBeUnlockedBy = UnlockConditionType.UnlockedWhenContinentCountReaches_4;
                        break;
                    case CityStructureType.SkyscraperWalledGarden:
                        this.Layer = DrawLayer.BackgroundSettlementStructures_FurtherBack;
                        break;
                    case CityStructureType.AncientDesertTower:
                        this.Layer = DrawLayer.BackgroundSettlementStructures_FurtherBack;
                        this.MustBeUnlockedBy = UnlockConditionType.UnlockedWhenContinentCountReaches_4;
                        break;
                    case CityStructureType.ContemporaryWatchtower:
                        this.Layer = DrawLayer.BackgroundSettlementStructures_Closer;
                        this.MustBeUnlockedBy = UnlockConditionType.UnlockedWhenContinentCountReaches_4;
                        break;
                    case CityStructureType.ContemporaryWarehouseWatchtowerCombo:
                        this.MustBeUnlockedBy = UnlockConditionType.UnlockedWhenContinentCountReaches_4;
                        break;
                    case CityStructureType.MedievalBellTower:
                        this.MustBeUnlockedBy = UnlockConditionType.UnlockedWhenContinentCountReaches_4;
                        break;
                    case CityStructureType.AncientMausoleum:
                        this.Layer = DrawLayer.BackgroundSettlementStructures_ExtremelyClose;
                        this.MustBeUnlockedBy = UnlockConditionType.UnlockedWhenContinentCountReaches_4;
                        break;
                    case CityStructureType.StratosphericCitadel:
                        // The only type that floats above the city, bobs, and sits behind the
                        // first parallax layer.
                        this.Layer = DrawLayer.BackgroundSettlementStructures_BehindParallax1;
                        this.IsFloatingAboveCity = true;
                        this.HasBobbingMotion = true;
                        this.MustBeUnlockedBy = UnlockConditionType.ReachDepthInRegionType_Swamp_10;
                        break;
                    case CityStructureType.GroundedSchooner:
                        break;
                    case CityStructureType.AncientWoodScaffold:
                        this.Layer = DrawLayer.BackgroundSettlementStructures_ExtremelyClose;
                        this.MustBeUnlockedBy = UnlockConditionType.UnlockedWhenContinentCountReaches_3;
                        break;
                    case CityStructureType.GroundedShip:
                        break;
                }
                break;
            // Any enum member without a case makes the constructor, and so Initialize, throw; a
            // new structure type needs a case in one of the groups.
            default: //add it above with the appropriate else clause
                throw new Exception("CityStructureTypeData.ctor: no switch case defined for CityStructureType '" + this.Type + "'!");
        }

        if ( UseName ) {
            // Keys are built from the enum member name, so renaming a member changes which text is
            // looked up.
            Name = Language.Current.GetValueOnce("CityStructureType_Name_" + this.Type.ToString());
            Description = Language.Current.GetValueOnce("CityStructureType_Description_" + this.Type.ToString());
            // Personality-group types get the shared PersonalityStructure text appended after a
            // blank line.
            if ( this.MayBeSelectedAsDesiredBuildingByNPC ) Description = Description + "\n\n" + Language.Current.GetValue( "PersonalityStructure" );
        }

        // Applies to every type that did not set its own icon: the placeholders, the deprecated
        // types and the whole personality group.
        if ( MenuIcon == null ) MenuIcon = Game.Instance.LoadImage("GuardianPowerIcons/BuildPersonalityBuilding", 64, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
    }
    public static void Initialize() {
        if ( HasInitialized ) return;
        // Set before the table is filled, so later calls return at once.
        HasInitialized = true;
        for( CityStructureType i = CityStructureType.None; i < CityStructureType.Length; i++ )
            Lookup[(int)i] = new CityStructureTypeData( i );

        // Runs after the loop because it writes into existing Lookup entries by index.
        ReadAllExternalConfigurationDataFromDisk();
    }

    /// <summary>
    /// Returns the quantity of the first entry for ResourceType, or 0 if there is none. Unlike the
    /// task-level sum, a second entry for the same material is ignored.
    /// </summary>
    public int GetAmountOfTypeRequiredToConstruct( CityManagementSubData CityData, MaterialType ResourceType ) {
        CityManagementTaskTypeBaseCostEntry Entry;
        for( int i = 0; i < this.BaseConstructionCostEntries.Count; i++ ) {
            Entry = this.BaseConstructionCostEntries[i];
            if ( Entry.MaterialType == ResourceType )
                return Entry.Quantity;
        }
        return 0;
    }

    /// <summary>
    /// The same first-match lookup, over BaseUpgradeCostEntries; CityManagementTaskTypeData uses it
    /// for UpgradeStructure costs.
    /// </summary>
    public int GetAmountOfTypeRequiredToUpgrade(CityManagementSubData CityData, MaterialType ResourceType) {
        CityManagementTaskTypeBaseCostEntry Entry;
        for( int i = 0; i < this.BaseUpgradeCostEntries.Count; i++ ) {
            Entry = this.BaseUpgradeCostEntries[i];
            if ( Entry.MaterialType == ResourceType )
                return Entry.Quantity;
        }
        return 0;
    }

    /// <summary>
    /// Builds a square anchored at Location with side SideLengthInTiles. For Location (3, 7) and a
    /// side of 1, the result is X 3, Y 7, Width 1, Height 1.
    /// </summary>
    public ZenmevelRectangle GetRectangleInTileCoordinates( ZenmevelPoint Location ) { //note that this is a convenience function that does not currently include support for left/right/down/up!
        ZenmevelRectangle ReturnValue;
        ReturnValue.X = Location.X;
        ReturnValue.Y = Location.Y;
        ReturnValue.Width = SideLengthInTiles;
        ReturnValue.Height = SideLengthInTiles;
        return ReturnValue;
    }

    /// <summary>
    /// One resident for residence structures and none otherwise; GetWorkerCapacity follows the same
    /// rule with IsWorkStructure.
    /// </summary>
    public int GetResidentCapacity() {
        if ( IsResidenceStructure ) return 1;
        return 0;
    }
    public int GetWorkerCapacity() {
        if ( IsWorkStructure ) return 1;
        return 0;
    }

    /// <summary>
    /// Only the parallax background texture is released; MenuIcon is left as is.
    /// </summary>
    public void UnloadAllImages() {
        if ( this.SettlementParallaxBackgroundImage != null ) this.SettlementParallaxBackgroundImage.UnloadTexture();
    }

    /// <summary>
    /// Written first in the file and handed to DeserializeExternalConfigurationDataFrom as its
    /// version.
    /// </summary>
    private const int EXTERNAL_CONFIGURATION_DATA_SERIALIZATION_VERSION = 9;
    /// <summary>
    /// Writes the version and the entry count. Then, each on a new line, it writes every Lookup
    /// entry's type, ParallaxDistance and name, in that order.
    /// </summary>
    public static void SaveAllExternalConfigurationDataToDisk() {
        ZenmevelSerializationBuffer Buffer = new ZenmevelSerializationBuffer();
        Buffer.Add( CityStructureTypeData.EXTERNAL_CONFIGURATION_DATA_SERIALIZATION_VERSION );
        Buffer.AddDelimiterAnd( CityStructureTypeData.Lookup.Length );
        // Every slot is serialized, so this must run after Initialize has filled Lookup.
        for ( int i = 0; i < CityStructureTypeData.Lookup.Length; i++ ) {
            Buffer.AddNewLineDelimiter();
            CityStructureTypeData.Lookup[i].SerializeExternalConfigurationDataTo( Buffer );
        }


        string Directory = Configuration.CurrentDirectory + "Configuration/";
        if ( !System.IO.Directory.Exists( Directory ) )
            System.IO.Directory.CreateDirectory( Directory );

        string Path = Directory + "CityStructureTypeDataExternalConfiguration.dat";

        string BackupPath = Directory + "CityStructureTypeDataExternalConfiguration.bak";

        // Any older backup is deleted and the current file is renamed to the .bak path, leaving no
        // file at Path. The append below therefore starts a new file instead of adding to the old
        // contents.
        if ( System.IO.File.Exists( Path ) ) {
            if ( System.IO.File.Exists( BackupPath ) ) System.IO.File.Delete( BackupPath );
            if ( !System.IO.File.Exists( BackupPath ) )
                System.IO.File.Move( Path, BackupPath ); //creates backup copy
            if ( System.IO.File.Exists( Path ) ) System.IO.File.Delete( Path );
        }
        // A failure is logged and reported through ZenmevelDebugging rather than thrown, so the
        // caller carries on and the in-memory values stay unchanged.
        try {
            Configuration.AppendTextToFile( Path, Buffer.ToString() );
        }catch( System.Exception e ) {
            Debug.Log( e );
            ZenmevelDebugging.ProcessAssertionFailure( "Unable to save CityStructureTypeData external config data!" );
        }
    }
    /// <summary>
    /// A missing directory or file leaves every ParallaxDistance at the value the constructor gave
    /// it.
    /// </summary>
    private static void ReadAllExternalConfigurationDataFromDisk() {
        string Directory = Configuration.CurrentDirectory + "Configuration/";
        if ( !System.IO.Directory.Exists( Directory ) ) return; //nothing to read, so stop

        string Path = Directory + "CityStructureTypeDataExternalConfiguration.dat";
        if ( !System.IO.File.Exists( Path ) ) return; //nothing to read, so stop

        // The temporary buffer must be handed back, so the release sits in finally and runs even
        // if reading throws.
        ZenmevelDeserializationBuffer InputBuffer = ZenmevelDeserializationBuffer.AcquireTemporaryBuffer();
        try {
            InputBuffer.ClearAndSwitchTo( File.ReadAllText( Path ) );
            int Version = InputBuffer.ReadInt32();
            int NumDataEntries = InputBuffer.ReadInt32();
            for ( int i = 0; i < NumDataEntries; i++ ) {
                // Each entry begins with the type's integer index, which selects the Lookup slot
                // that reads the rest of the entry.
                int Index = InputBuffer.ReadInt32();
                if ( Index < 0 || Index >= CityStructureTypeData.Lookup.Length ) continue;
                CityStructureTypeData Data = CityStructureTypeData.Lookup[Index];
                Data.DeserializeExternalConfigurationDataFrom( InputBuffer, Version );
            }
        } finally {
            ZenmevelDeserializationBuffer.ReleaseTemporaryBuffer();
        }
    }
    /// <summary>
    /// The layout must mirror the read side: the read loop consumes the index written first, and
    /// DeserializeExternalConfigurationDataFrom reads ParallaxDistance and then the name string.
    /// </summary>
    private void SerializeExternalConfigurationDataTo( ZenmevelSerializationBuffer Buffer ) {
        Buffer.Add( (int)Type );
        Buffer.AddDelimiterAnd( ParallaxDistance );
        Buffer.AddDelimiterAnd( Type.ToString() ); //note: this one is just for readability in the file; it is not read back when deserializing
    }
    private void DeserializeExternalConfigurationDataFrom( ZenmevelDeserializationBuffer InputBuffer, int DeserializationVersion ) {
        // Reads the fields that follow the index, in the order they were written.
        ParallaxDistance = InputBuffer.ReadInt32();
        InputBuffer.ReadString();
    }

    /// <summary>
    /// Writes the localized name, a newline, then the description, which for personality types
    /// already ends with the shared text.
    /// </summary>
    public void WriteDescriptionForViewCityStructuresWindowTooltip(ZenmevelCharacterDoubleBuffer Buffer) {
        Buffer.Add( this.Name );
        Buffer.Add( '\n' ).Add( this.Description );
    }

    /// <summary>
    /// Walks guardian power types from DeprecatedDoNotRemove_ExtendContinentLifetime_Minor up to
    /// Length and returns the first whose ProducesStructure equals this type. It returns
    /// GuardianPowerType.None when no type matches, and needs GuardianPowerTypeData.Lookup to be
    /// filled first.
    /// </summary>
    public GuardianPowerType GetGuardianPowerTypeThatProducesThis() {
        GuardianPowerTypeData Data;
        for ( GuardianPowerType i = GuardianPowerType.DeprecatedDoNotRemove_ExtendContinentLifetime_Minor; i < GuardianPowerType.Length; i++ ) {
            Data = GuardianPowerTypeData.Lookup[(int)i];
            if ( Data.ProducesStructure != this.Type ) continue;

            return i;
        }
        return GuardianPowerType.None;
    }
}
