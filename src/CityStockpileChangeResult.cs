/// <summary>
/// Holds one change to a settlement's stockpile of a material and writes or reads it as three
/// delimited integers: region ID, material type as its int value, and quantity. DeserializeFrom
/// must read the fields in the same order that SerializeTo writes them.
/// </summary>
public class CityStockpileChangeResult
{
    public int SettlementRegionID;
    public MaterialType ResourceType;
    public int Quantity;
    
    /// <summary>
    /// Private, so instances come only through Create.
    /// </summary>
    private CityStockpileChangeResult()
    {

    }

    public static CityStockpileChangeResult Create()
    {
        return new CityStockpileChangeResult();
    }

    public void SerializeTo( ZenmevelSerializationBuffer OutputBuffer )
    {
        OutputBuffer.Add( this.SettlementRegionID );
        OutputBuffer.AddDelimiterAnd( (int)this.ResourceType );
        OutputBuffer.AddDelimiterAnd( this.Quantity );
    }

    public static CityStockpileChangeResult DeserializeFrom( ZenmevelDeserializationBuffer InputBuffer )
    {
        CityStockpileChangeResult toReturn = CityStockpileChangeResult.Create();
        
        toReturn.SettlementRegionID = InputBuffer.ReadInt32();
        toReturn.ResourceType = (MaterialType)InputBuffer.ReadInt32();
        toReturn.Quantity = InputBuffer.ReadInt32();

        return toReturn;
    }
}
