/*
 * Represents one environmental threat placed on the world map, with its type data, an ID and map
 * coordinates. CreateBrandNew takes the next ID from the world and leaves the coordinates for the
 * caller to set. SerializeTo and DeserializeFrom write and read the type, ID, X and Y in that
 * order.
 */
using Zenmevel.Universal;

public class MacrogameEnvironmentalThreat {
    public MacrogameEnvironmentalThreatTypeData TypeData;
    public int MacrogameEnvironmentalThreatID;
    public ZenmevelPoint WorldMapCoordinates;

    private MacrogameEnvironmentalThreat() {}
    public static MacrogameEnvironmentalThreat CreateBrandNew( MacrogameEnvironmentalThreatType Type ) {
        MacrogameEnvironmentalThreat R = new MacrogameEnvironmentalThreat();
        // Only brand-new threats draw a key from the world counter; DeserializeFrom restores the
        // saved ID instead.
        R.MacrogameEnvironmentalThreatID = World.Instance.GetNextMacrogameEnvironmentalThreatPrimaryKeyID();
        R.TypeData = MacrogameEnvironmentalThreatTypeData.Lookup[(int)Type];
        return R;
    }

    public void SerializeTo(ZenmevelSerializationBuffer Buffer) {
        Buffer.Add( (int)this.TypeData.Type );
        Buffer.AddDelimiterAnd( this.MacrogameEnvironmentalThreatID );
        Buffer.AddDelimiterAnd( this.WorldMapCoordinates.X );
        Buffer.AddDelimiterAnd( this.WorldMapCoordinates.Y );
    }
    public static MacrogameEnvironmentalThreat DeserializeFrom(ZenmevelDeserializationBuffer InputBuffer, int FromWorldSerializationVersion) {
        MacrogameEnvironmentalThreat R = new MacrogameEnvironmentalThreat();
        R.TypeData = MacrogameEnvironmentalThreatTypeData.Lookup[InputBuffer.ReadInt32() ];
        R.MacrogameEnvironmentalThreatID = InputBuffer.ReadInt32();
        R.WorldMapCoordinates.X = InputBuffer.ReadInt32();
        R.WorldMapCoordinates.Y = InputBuffer.ReadInt32();
        return R;
    }

    /// <summary>
    /// Skips preloading when there is no type data or the type has no animator, as happens for the
    /// meteor storm.
    /// </summary>
    public void PreloadAllImages() {
        if ( this.TypeData != null ) {
            if ( this.TypeData.Animator != null )
                this.TypeData.Animator.PreloadAllImages();
        }
    }
}
