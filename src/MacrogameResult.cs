/*
 * Collects the outcomes of one macrogame step in three lazily created lists: unit moves, NPC IDs
 * killed by pillaging, and settlement stockpile changes. Producers fill it through the Add
 * methods. SerializeTo writes each list as a count followed by its items in a fixed order, and
 * DeserializeFrom reads them back in that same order. Consumers then drain it with the GetNext
 * methods, which return items first in, first out and remove them.
 */
using System.Collections.Generic;

public class MacrogameResult
{
    /// <summary>
    /// Each list stays null until its first Add, so every reader below checks for null before
    /// touching it.
    /// </summary>
    private List<StrategyOrderTacticalUnitMovedResult> TacticalUnitMovedResults = null;
    private List<long> NPCIDsKilledByPillaging = null;
    private List<CityStockpileChangeResult> CityStockpileChangeResults = null;

    private MacrogameResult()
    {
    }

    public static MacrogameResult Create()
    {
        return new MacrogameResult();
    }

    //GOOD EXAMPLE OF MAKING A COMPLICATED OBJECT SERIALIZE
    public void SerializeTo( ZenmevelSerializationBuffer OutputBuffer )
    {
        //0
        if ( this.TacticalUnitMovedResults == null )
            OutputBuffer.Add( '0' );
        else
        {
            // The count comes first so that DeserializeFrom knows how many items to read. Each
            // item then follows its own delimiter and writes its own fields.
            OutputBuffer.Add( this.TacticalUnitMovedResults.Count );
            for ( int i = 0; i < this.TacticalUnitMovedResults.Count; i++ )
            {
                OutputBuffer.AddDelimiter(); //ok to do it this way, because these are variable length objects
                this.TacticalUnitMovedResults[i].SerializeTo( OutputBuffer );
            }
        }
        //1
        if ( this.NPCIDsKilledByPillaging == null )
            OutputBuffer.AddDelimiterAnd( '0' );
        else
        {
            // Every section after the first begins with a delimiter, because the first count was
            // written without one. NPC IDs are written as plain longs, one per delimiter.
            OutputBuffer.AddDelimiterAnd( this.NPCIDsKilledByPillaging.Count );
            for ( int i = 0; i < this.NPCIDsKilledByPillaging.Count; i++ )
                OutputBuffer.AddDelimiterAnd( this.NPCIDsKilledByPillaging[i] ); //just adding a straight number
        }
        //2
        if ( this.CityStockpileChangeResults == null )
            OutputBuffer.AddDelimiterAnd( 0 );
        else
        {
            // Example: two stockpile changes write the count 2 and then two groups of three
            // integers, seven values in all.
            OutputBuffer.AddDelimiterAnd( this.CityStockpileChangeResults.Count );
            for ( int i = 0; i < this.CityStockpileChangeResults.Count; i++ )
            {
                OutputBuffer.AddDelimiter(); //ok to do it this way, because these are variable length objects
                this.CityStockpileChangeResults[i].SerializeTo( OutputBuffer );
            }
        }
    }

    //GOOD EXAMPLE OF DESERIALIZING A COMPLICATED OBJECT
    public static MacrogameResult DeserializeFrom( ZenmevelDeserializationBuffer InputBuffer )
    {
        MacrogameResult toReturn = MacrogameResult.Create();

        // Sections must be read in the order they were written: moves, then pillaged NPC IDs, then
        // stockpile changes. Reading them in another order would misalign every later field. A
        // count of zero leaves that list null, because the Add methods are never called.
        int count = InputBuffer.ReadInt32();
        for ( int i=0;i<count;i++ )
            toReturn.AddTacticalUnitMovedResult( StrategyOrderTacticalUnitMovedResult.DeserializeFrom( InputBuffer ) );

        count = InputBuffer.ReadInt32();
        for ( int i = 0; i < count; i++ )
            toReturn.AddNPCIDKilledByPillaging( InputBuffer.ReadInt64() );

        count = InputBuffer.ReadInt32();
        for ( int i = 0; i < count; i++ )
            toReturn.AddCityStockpileChangeResult( CityStockpileChangeResult.DeserializeFrom( InputBuffer ) );

        return toReturn;
    }

    //GOOD EXAMPLE OF A LIST, with ADD and GET methods
    public void AddTacticalUnitMovedResult( StrategyOrderTacticalUnitMovedResult Item )
    {
        // The list is created on first use, which is the same lazy pattern the other Add methods
        // use.
        if ( this.TacticalUnitMovedResults == null )
            this.TacticalUnitMovedResults = new List<StrategyOrderTacticalUnitMovedResult>();

        this.TacticalUnitMovedResults.Add( Item );
    }

    /// <summary>
    /// Returns the oldest move and removes it, or returns null once the list is empty. RemoveAt(0)
    /// shifts the remaining items down. Because each call removes an item, serializing after
    /// draining writes only the items that are left.
    /// </summary>
    public StrategyOrderTacticalUnitMovedResult GetNextTacticalUnitMovedResult()
    {
        if ( this.TacticalUnitMovedResults == null || this.TacticalUnitMovedResults.Count <= 0 )
            return null;

        StrategyOrderTacticalUnitMovedResult toReturn = this.TacticalUnitMovedResults[0];
        this.TacticalUnitMovedResults.RemoveAt( 0 );
        return toReturn;
    }

    //GOOD EXAMPLE OF A SIMPLE ADD method

    public void AddNPCIDKilledByPillaging( long NPCEntityID )
    {
        if ( this.NPCIDsKilledByPillaging == null )
            this.NPCIDsKilledByPillaging = new List<long>();

        this.NPCIDsKilledByPillaging.Add( NPCEntityID );
    }

    //GOOD EXAMPLE OF A SIMPLE GET method
    public long GetNextNPCIDKilledByPillaging()
    {
        // Returns -1 when the list is null or empty. Otherwise it removes and returns the oldest
        // ID.
        if ( this.NPCIDsKilledByPillaging == null || this.NPCIDsKilledByPillaging.Count <= 0 )
            return -1;

        long toReturn = this.NPCIDsKilledByPillaging[0];
        this.NPCIDsKilledByPillaging.RemoveAt( 0 );
        return toReturn;
    }


    //GOOD EXAMPLE OF A SIMPLE CREATOR method, where you take objects, integers, floats, etc. as input, and put a new object into a list

    public void AddCityStockpileChangeResult( int SettlementRegionID, MaterialType ResourceType, int Quantity )
    {
        // Builds the result from plain values and passes it to the private overload. Outside code
        // can add a stockpile change only this way.
        CityStockpileChangeResult newResult = CityStockpileChangeResult.Create();
        newResult.SettlementRegionID = SettlementRegionID;
        newResult.ResourceType = ResourceType;
        newResult.Quantity = Quantity;
        
        this.AddCityStockpileChangeResult( newResult );
    }

    //GOOD EXAMPLE OF A SIMPLE ADD method
    private void AddCityStockpileChangeResult( CityStockpileChangeResult Item )
    {
        // DeserializeFrom also calls this private overload with the objects it reads.
        if ( this.CityStockpileChangeResults == null )
            this.CityStockpileChangeResults = new List<CityStockpileChangeResult>();

        this.CityStockpileChangeResults.Add( Item );
    }

    //GOOD EXAMPLE OF A SIMPLE GET method
    public CityStockpileChangeResult GetNextCityStockpileChangeResult()
    {
        // Removes and returns the oldest change first in, first out, the same way as the other
        // GetNext methods.
        if ( this.CityStockpileChangeResults == null || this.CityStockpileChangeResults.Count <= 0 )
            return null;

        CityStockpileChangeResult toReturn = this.CityStockpileChangeResults[0];
        this.CityStockpileChangeResults.RemoveAt( 0 );
        return toReturn;
    }
}
