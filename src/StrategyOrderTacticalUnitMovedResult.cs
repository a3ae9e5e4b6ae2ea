/// <summary>
/// Describes one tactical unit's move from its old map coordinates and region to new ones. It
/// serializes the move as seven delimited integers: unit ID, old X, old Y, old region, new X, new
/// Y, new region. DeserializeFrom reads them back in that same order, and instances come only from
/// Create because the constructor is private.
/// </summary>
public class StrategyOrderTacticalUnitMovedResult
{
    public int TacticalUnitID;
    public ZenmevelPoint OldWorldMapCoordinates;
    public int OldRegionID;
    public ZenmevelPoint NewWorldMapCoordinates;
    public int NewRegionID;

    private StrategyOrderTacticalUnitMovedResult()
    {

    }

    public static StrategyOrderTacticalUnitMovedResult Create()
    {
        return new StrategyOrderTacticalUnitMovedResult();
    }

    public void SerializeTo( ZenmevelSerializationBuffer OutputBuffer )
    {
        // The first value has no leading delimiter and every later one does. MacrogameResult
        // relies on this when it writes a delimiter before each item.
        OutputBuffer.Add( this.TacticalUnitID );
        // Each point is flattened into separate X and Y integers instead of being written as one
        // value.
        OutputBuffer.AddDelimiterAnd( this.OldWorldMapCoordinates.X );
        OutputBuffer.AddDelimiterAnd( this.OldWorldMapCoordinates.Y );
        OutputBuffer.AddDelimiterAnd( this.OldRegionID );
        OutputBuffer.AddDelimiterAnd( this.NewWorldMapCoordinates.X );
        OutputBuffer.AddDelimiterAnd( this.NewWorldMapCoordinates.Y );
        OutputBuffer.AddDelimiterAnd( this.NewRegionID );
    }

    public static StrategyOrderTacticalUnitMovedResult DeserializeFrom( ZenmevelDeserializationBuffer InputBuffer )
    {
        StrategyOrderTacticalUnitMovedResult toReturn = StrategyOrderTacticalUnitMovedResult.Create();
        toReturn.TacticalUnitID = InputBuffer.ReadInt32();
        toReturn.OldWorldMapCoordinates.X = InputBuffer.ReadInt32();
        toReturn.OldWorldMapCoordinates.Y = InputBuffer.ReadInt32();
        toReturn.OldRegionID = InputBuffer.ReadInt32();
        toReturn.NewWorldMapCoordinates.X = InputBuffer.ReadInt32();
        toReturn.NewWorldMapCoordinates.Y = InputBuffer.ReadInt32();
        toReturn.NewRegionID = InputBuffer.ReadInt32();
        return toReturn;
    }
}
