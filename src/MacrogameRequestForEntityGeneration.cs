/*
 * Holds one entity-generation request, its type and a version number, built only through Create
 * and persisted as two delimited ints.
 */
using System;
using System.Xml.Serialization;

public class MacrogameRequestForEntityGeneration { //a "mostly-dumb" data container class
   public MacrogameRequestForEntityGenerationType Type;
   public int GameVersionRequestWasCreatedIn;

   private MacrogameRequestForEntityGeneration() { }
   public static MacrogameRequestForEntityGeneration Create() {
      MacrogameRequestForEntityGeneration MRFEG = new MacrogameRequestForEntityGeneration();
      // Every new request carries 1000; DeserializeFrom restores whatever number was stored.
      MRFEG.GameVersionRequestWasCreatedIn = 1000; //no longer matters what this is
      return MRFEG;
   }
   /// <summary>
   /// Type is written as its int value first and the version second, matching the read order in
   /// DeserializeFrom.
   /// </summary>
   public void SerializeTo( ZenmevelSerializationBuffer Buffer ) {
      Buffer.Add( (int)Type );
      Buffer.AddDelimiterAnd( this.GameVersionRequestWasCreatedIn );
   }
   public static MacrogameRequestForEntityGeneration DeserializeFrom( ZenmevelDeserializationBuffer InputBuffer, int FromRegionSerializationVersion ) {
      MacrogameRequestForEntityGeneration Data = new MacrogameRequestForEntityGeneration();
      Data.Type = (MacrogameRequestForEntityGenerationType)InputBuffer.ReadInt32();
      Data.GameVersionRequestWasCreatedIn = InputBuffer.ReadInt32();
      return Data;
   }
}
