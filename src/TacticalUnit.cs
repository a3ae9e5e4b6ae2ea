/*
 * Groups a list of game entity IDs into one unit, tracks its region and battlefield position and
 * its per-turn flags, and registers new units with the World singleton. SerializeTo writes fields
 * in a fixed order that DeserializeFrom reads back, with version checks leaving newer fields at
 * their defaults for older saves. Region coordinates are cached from the World's region table:
 * SetRegionID refreshes them, except during initial deserialization, and the coordinate property
 * resolves them lazily while they still hold the sentinel. Entities count as alive when their
 * World descriptor reports positive stamina.
 */
using System.Collections.Generic;

public class TacticalUnit
{
    /// <summary>
    /// Sentinel meaning the region coordinates have not been resolved yet; the property tests only
    /// X against it.
    /// </summary>
    public const int DEFAULT_COORDINATE_VALUE = -9999999;
    public int TacticalUnitID;
    /// <summary>
    /// The reference is readonly but the contents are not, and order matters: GetFirstLivingUnit
    /// returns the earliest living entry, which supplies the leader name.
    /// </summary>
    public readonly List<long> GameEntityIDs = new List<long>();
    public int TacticalBattlefieldID = -1;
    public TacticalUnitWorldStatus WorldStatus;
    public int SuperRegionID;
    private int regionID;
    public string LeaderName = "";

    /// <summary>
    /// Starts at the sentinel so that the first read of the property triggers a region lookup.
    /// </summary>
    private ZenmevelPoint currentRegionWorldMapCoordinates = ZenmevelPoint.Create(DEFAULT_COORDINATE_VALUE, DEFAULT_COORDINATE_VALUE);

    public ZenmevelPoint CurrentRegionWorldMapCoordinates
    {
        get
        {
            // If the region lookup finds nothing, X stays at the sentinel, so each later read
            // repeats the lookup and returns the sentinel point.
            if (this.currentRegionWorldMapCoordinates.X == DEFAULT_COORDINATE_VALUE)
                EnsureCoordinatesAreOnRegion(false);

            return this.currentRegionWorldMapCoordinates;
        }
    }
    public ZenmevelPoint TacticalBattlefieldLocation;
    public bool HasMovedThisTurn;
    public bool HasAttackedThisTurn;
    public bool IsEvilOverlordUnit;
    public bool IsEvilLieutenantUnit;

    /// <summary>
    /// Instances come from CreateBrandNew, which also adds the unit to
    /// World.Instance.TacticalUnits, or from DeserializeFrom, which does not add it there.
    /// </summary>
    private TacticalUnit()
    {
    }

    #region Create / Destroy / Init
    public static TacticalUnit CreateBrandNew()
    {
        TacticalUnit newTacticalUnit = new TacticalUnit();
        newTacticalUnit.TacticalUnitID = World.Instance.GetNextTacticalUnitPrimaryKeyID();
        World.Instance.TacticalUnits.Add(newTacticalUnit);

        return newTacticalUnit;
    }

    #endregion

    #region I/O
    /// <summary>
    /// Write order must match the read order in DeserializeFrom, and the count goes before the IDs
    /// so the reader knows how many to read; cached coordinates are not written and are rebuilt
    /// from RegionID.
    /// </summary>
    public void SerializeTo(ZenmevelSerializationBuffer Buffer)
    {
        Buffer.Add(this.TacticalUnitID);

        Buffer.AddDelimiterAnd(this.GameEntityIDs.Count);
        for (int i = 0; i < this.GameEntityIDs.Count; i++)
            Buffer.AddDelimiterAnd(this.GameEntityIDs[i]);

        Buffer.AddDelimiterAnd((int)this.WorldStatus);
        Buffer.AddDelimiterAnd(this.SuperRegionID);
        Buffer.AddDelimiterAnd(this.RegionID);

        Buffer.AddDelimiterAnd(this.TacticalBattlefieldID);
        Buffer.AddDelimiterAnd(this.TacticalBattlefieldLocation.X);
        Buffer.AddDelimiterAnd(this.TacticalBattlefieldLocation.Y);
        Buffer.AddDelimiterAnd(this.HasMovedThisTurn);
        Buffer.AddDelimiterAnd(this.HasAttackedThisTurn);

        Buffer.AddDelimiterAnd(this.IsEvilOverlordUnit);
        Buffer.AddDelimiterAnd(this.IsEvilLieutenantUnit);
        Buffer.AddDelimiterAnd(this.LeaderName);
    }
    public static TacticalUnit DeserializeFrom(ZenmevelDeserializationBuffer InputBuffer, int FromWorldSerializationVersion, bool IsForInitialWorldSerialization)
    {
        TacticalUnit toReturn = new TacticalUnit();
        toReturn.TacticalUnitID = InputBuffer.ReadInt32();
        // Raises the World's last-used ID to at least this loaded ID, so it never sits below an ID
        // read from the save.
        if (toReturn.TacticalUnitID > World.Instance.GlobalLastTacticalUnitPrimaryKeyID)
            World.Instance.GlobalLastTacticalUnitPrimaryKeyID = toReturn.TacticalUnitID;

        int count = InputBuffer.ReadInt32();
        for (int i = 0; i < count; i++)
            toReturn.GameEntityIDs.Add(InputBuffer.ReadInt64());

        toReturn.WorldStatus = (TacticalUnitWorldStatus)InputBuffer.ReadInt32();
        toReturn.SuperRegionID = InputBuffer.ReadInt32();
        // Saves before version 25 have no region field, so the region is set to 1.
        if (FromWorldSerializationVersion >= 25)
            toReturn.SetRegionID(InputBuffer.ReadInt32(), IsForInitialWorldSerialization);
        else
            toReturn.SetRegionID(1, IsForInitialWorldSerialization);

        // For versions before 11 these keep their defaults: battlefield ID -1, a default location
        // and both turn flags false.
        if (FromWorldSerializationVersion >= 11)
        {
            toReturn.TacticalBattlefieldID = InputBuffer.ReadInt32();
            toReturn.TacticalBattlefieldLocation.X = InputBuffer.ReadInt32();
            toReturn.TacticalBattlefieldLocation.Y = InputBuffer.ReadInt32();
            toReturn.HasMovedThisTurn = InputBuffer.ReadBool();
            toReturn.HasAttackedThisTurn = InputBuffer.ReadBool();
        }

        if (FromWorldSerializationVersion >= 25)
        {
            toReturn.IsEvilOverlordUnit = InputBuffer.ReadBool();
            toReturn.IsEvilLieutenantUnit = InputBuffer.ReadBool();
        }

        // Saves before version 35 leave LeaderName as the empty string.
        if (FromWorldSerializationVersion >= 35)
        {
            toReturn.LeaderName = InputBuffer.ReadString();
        }

        return toReturn;
    }
    #endregion

    public int RegionID
    {
        get
        {
            return this.regionID;
        }
    }

    public void SetRegionID(int NewRegionID, bool IsForInitialWorldDeserialization)
    {
        this.regionID = NewRegionID;
        // With the flag true, the coordinates stay at the sentinel and are resolved on the first
        // read of CurrentRegionWorldMapCoordinates.
        EnsureCoordinatesAreOnRegion(IsForInitialWorldDeserialization);
    }
    private void EnsureCoordinatesAreOnRegion(bool IsForInitialWorldDeserialization)
    {
        if (!IsForInitialWorldDeserialization)
        {
            Region region = World.Instance.GetRegionByPrimaryKeyID(this.regionID);
            if (region != null)
            {
                this.currentRegionWorldMapCoordinates.X = region.WorldMapCoordinateX;
                this.currentRegionWorldMapCoordinates.Y = region.WorldMapCoordinateY;
            }
        }
    }

    public void PerformPostFormationInitialization()
    {
        // With no living entity, LeaderName keeps whatever value it already had.
        NPCStateDescriptor firstUnit = GetFirstLivingUnit();
        if (firstUnit == null || firstUnit.Entity == null)
            return;
        this.LeaderName = firstUnit.Entity.GetEffectiveEntityName();
    }

    public NPCStateDescriptor GetEntityForID( long ID )
    {
        return World.Instance.FindDescriptorForNPC( ID );
    }
    public bool GetHasLivingEntities()
    {
        for (int i = 0; i < this.GameEntityIDs.Count; i++)
        {
            NPCStateDescriptor descriptor = GetEntityForID(this.GameEntityIDs[i]);
            // Stops at the first living entity; for stamina values [0, 3] it returns true on the
            // second entry.
            if (descriptor.Entity.CurrentStamina > 0)
                return true;
        }
        return false;
    }
    public void Render(UnityRenderer Renderer, ZenmevelPoint TopLeftOfMap, 
                       int PhaseNumber)
    {
    }

    public NPCStateDescriptor GetFirstLivingUnit()
    {
        for (int i = 0; i < this.GameEntityIDs.Count; i++)
        {
            NPCStateDescriptor descriptor = GetEntityForID(this.GameEntityIDs[i]);
            if (descriptor.Entity.CurrentStamina > 0)
                return descriptor;
        }
        return null;
    }
    /// <summary>
    /// Finds the nearest settlement region the human player has entered, by Manhattan distance from
    /// this unit's region, and returns ZeroZeroPoint if there is none. Example: from (0,0), a
    /// region at (3,1) has distance 4 and one at (1,2) has distance 3, so the result is (1,2).
    /// </summary>
    public ZenmevelPoint GetTargetWorldMapCoordinates()
    {
        bool hasFoundValid = false;
        ZenmevelPoint closestPoint = ZenmevelPoint.ZeroZeroPoint;
        int closestDistance = 0;

        for (int i = 0; i < World.Instance.RegionsWithSettlements.Count; i++)
        {
            Region region = World.Instance.RegionsWithSettlements[i];
            if (!region.HasBeenEnteredByHumanPlayer)
                continue;

            int distance = Mat.ManhattanDistance(region.WorldMapCoordinateX, region.WorldMapCoordinateY,
                                                 this.CurrentRegionWorldMapCoordinates.X, this.CurrentRegionWorldMapCoordinates.Y);
            // The first entered region is always accepted, and after that the strict less-than
            // keeps the earlier region on ties.
            if ( !hasFoundValid ||
                 (distance < closestDistance) )
            {
                hasFoundValid = true;
                closestPoint.X = region.WorldMapCoordinateX;
                closestPoint.Y = region.WorldMapCoordinateY;
                closestDistance = distance;
            }
        }
        return closestPoint;
    }

    public void DoPreRemovalLogic()
    {
    }
}
