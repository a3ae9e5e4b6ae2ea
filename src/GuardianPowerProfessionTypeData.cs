/*
 * Builds a static table of per-profession data, indexed by the numeric value of
 * GuardianPowerProfessionType. Initialize fills the table once. Each entry records the building
 * needed for tier 3 and the localized name and performer-adjective strings. GuardianPowerCostEntry
 * is a small value type that pairs a material with a quantity.
 */
using System;

/// <summary>
/// 
/// TYPE DATA
/// 
/// </summary>
public class GuardianPowerProfessionTypeData
{
    /// <summary>
    /// Has one slot per enum value below Length, read as Lookup[(int)Type]. Every slot stays null
    /// until Initialize runs.
    /// </summary>
    public static GuardianPowerProfessionTypeData[] Lookup = new GuardianPowerProfessionTypeData[ (int)GuardianPowerProfessionType.Length ];
    private static bool HasInitialized = false;
    public static void Initialize()
    {
        // Later calls return at once, so the entries are built only once per process.
        if ( HasInitialized ) return;
        HasInitialized = true;
        // The loop starts at None, so Lookup[0] holds an entry with no building and a null Name.
        for ( GuardianPowerProfessionType Type = GuardianPowerProfessionType.None; Type < GuardianPowerProfessionType.Length; Type++ )
            Lookup[(int)Type] = new GuardianPowerProfessionTypeData( Type );
    }

    public GuardianPowerProfessionType Type;

    public string Name;
    public string PerformerAdjective;
    public CityStructureType BuildingRequiredForTier3;

    public GuardianPowerProfessionTypeData( GuardianPowerProfessionType Type )
    {
        this.Type = Type;
        bool GetNameStuff = true;
        switch ( this.Type )
        {
            // Length is never reached by the Initialize loop, but both sentinels skip the language
            // lookups. Their Name and PerformerAdjective stay null.
            case GuardianPowerProfessionType.None:
            case GuardianPowerProfessionType.Length:
                GetNameStuff = false;
                break;
            case GuardianPowerProfessionType.Stonebinding:
                BuildingRequiredForTier3 = CityStructureType.StonebinderTriTower;
                break;
            case GuardianPowerProfessionType.Lumbermancy:
                BuildingRequiredForTier3 = CityStructureType.LumbermancyFocalStation;
                break;
            case GuardianPowerProfessionType.Aquaurgy:
                BuildingRequiredForTier3 = CityStructureType.AquaurgistsWell;
                break;
            case GuardianPowerProfessionType.Apothekinesis:
                BuildingRequiredForTier3 = CityStructureType.ApothekinesisTower;
                break;
            case GuardianPowerProfessionType.ForgicalArts:
                BuildingRequiredForTier3 = CityStructureType.ForgicalArtsWorkshop;
                break;
            case GuardianPowerProfessionType.Technozoology:
                BuildingRequiredForTier3 = CityStructureType.CenterForTechnozoologicalism;
                break;
            // A new enum value with no case here makes Initialize throw, which stops the whole
            // table from being filled.
            default:
                throw new Exception("GuardianPowerProfessionTypeData.ctor: no switch case defined for GuardianPowerProfessionType '" + this.Type.ToString() + "'!");
        }
        if ( GetNameStuff )
        {
            // The key is built from the enum name. For example, Stonebinding reads
            // "GuardianPowerProfessionType_Name_Stonebinding".
            this.Name = Language.Current.GetValue( "GuardianPowerProfessionType_Name_" + this.Type.ToString() );
            this.PerformerAdjective = Language.Current.GetValue( "GuardianPowerProfessionType_PerformerAdjective_" + this.Type.ToString() );
        }
    }
    /// <summary>
    /// Returns null for the None entry, since its name is never looked up.
    /// </summary>
    public string GetSummary()
    {
        return this.Name;
    }
}

public struct GuardianPowerCostEntry
{
    public MaterialType MaterialType;
    public int Quantity;

    /// <summary>
    /// Copies both values as given; a zero or negative quantity is accepted unchanged.
    /// </summary>
    public static GuardianPowerCostEntry Create( MaterialType MaterialType, int Quantity )
    {
        GuardianPowerCostEntry result;
        result.MaterialType = MaterialType;
        result.Quantity = Quantity;
        return result;
    }
}
