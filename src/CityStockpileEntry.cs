/*
 * One material type and quantity in a city stockpile. The entry is written to and read back from
 * the game's serialization buffers as two integers in the same order: material type first, then
 * quantity.
 */
using UnityEngine;
using System;

public class CityStockpileEntry {
    public MaterialType ResourceType;
    public int Quantity;

    private CityStockpileEntry() { }


    public static CityStockpileEntry Create() { //used for deserialization
        CityStockpileEntry ReturnValue = new CityStockpileEntry();
        return ReturnValue;
    }

    public void SerializeTo( ZenmevelSerializationBuffer Buffer ) {
        Buffer.Add( (int)this.ResourceType );
        Buffer.AddDelimiterAnd( this.Quantity );
    }
    public static CityStockpileEntry DeserializeFrom( ZenmevelDeserializationBuffer InputBuffer, int FromRegionSerializationVersion ) {
        CityStockpileEntry Entry = CityStockpileEntry.Create();
        Entry.ResourceType = (MaterialType)InputBuffer.ReadInt32();
        Entry.Quantity = InputBuffer.ReadInt32();
        return Entry;
    }
}
