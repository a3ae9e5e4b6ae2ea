/*
 * A placed city structure that holds only a reference to its shared CityStructureTypeData, so
 * serializing it stores just the type's integer value.
 */
using UnityEngine;
using System;

public class CityStructure {
    public CityStructureTypeData TypeData;
        
    private CityStructure() { }

    public static CityStructure CreateBrandNew(CityStructureType Type) {
        CityStructure ReturnValue = CityStructure.Create(Type);
        //no further logic on creation presently
        ReturnValue.TypeData = CityStructureTypeData.Lookup[(int)Type];
        return ReturnValue;
    }
    private static CityStructure Create( CityStructureType Type ) {
        return new CityStructure() { TypeData = CityStructureTypeData.Lookup[(int)Type] };
    }

    public void SerializeTo( ZenmevelSerializationBuffer Buffer ) {
        Buffer.Add( (int)this.TypeData.Type );
    }
    public static CityStructure DeserializeFrom( ZenmevelDeserializationBuffer InputBuffer, int FromRegionSerializationVersion ) {
        CityStructureType Type = (CityStructureType)InputBuffer.ReadInt32();
        // A stored None stands for no structure and yields null.
        if ( Type == CityStructureType.None ) return null;
        CityStructure Structure = Create( Type );

        // Older saves carry extra fields after the type, which are read and discarded so the
        // buffer position stays aligned. For version 31, for example, that is two ints, a count N
        // followed by N longs, one more int and a string.
        if ( FromRegionSerializationVersion < 50 ) { //deprecated storage
            InputBuffer.ReadInt32();
            InputBuffer.ReadInt32();

            if ( FromRegionSerializationVersion >= 29 ) {
                int numResearchIDs = InputBuffer.ReadInt32();
                for ( int i = 0; i < numResearchIDs; i++ )
                    InputBuffer.ReadInt64();
            }
            if ( FromRegionSerializationVersion >= 30 ) InputBuffer.ReadInt32();
            if ( FromRegionSerializationVersion >= 31 ) InputBuffer.ReadString();
            if ( FromRegionSerializationVersion >= 33 ) InputBuffer.ReadInt32();
        }

        return Structure;
    }
}
