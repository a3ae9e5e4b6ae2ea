/*
 * Fills a Width by Height character grid with rooms copied from character templates, then paints
 * an 'F' frame around its edges. GenerateCoordinates clears the grid and builds it in horizontal
 * lanes from top to bottom. For each lane it picks templates that fit the remaining width and
 * height, spreads the leftover width as padding, drops shorter rooms by a random amount, and
 * copies each room, sometimes mirrored. The templates are shared objects whose use counts and
 * try-hard flags are changed while picking, so they are used up across lanes and across calls.
 * ToString renders the grid one text line per row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

public class RoguelikeMapper
{
    /// <summary>
    /// Output grid indexed [y][x], with Height rows of Width chars, allocated by the constructor;
    /// it holds default chars until ClearCodedCoordinates or GenerateCoordinates runs.
    /// </summary>
    public char[][] CodedCoordinates = null;

    public List<RoomTemplate> RoomTemplates = null;
    public int Width = 0;
    public int Height = 0;

    /// <summary>
    /// Thickness in cells of the 'F' frame painted over the grid edges after the rooms are placed;
    /// 0 or less skips the frame.
    /// </summary>
    public int FloorBorderSize = 2;

    /// <summary>
    /// Fill character for every cell that no room covers.
    /// </summary>
    public char ClearTo = ' ';

    public RoguelikeMapper( int Width, int Height, char ClearTo, int FloorBorderSize, List<RoomTemplate> RoomTemplates )
    {
        this.Width = Width;
        this.Height = Height;
        this.RoomTemplates = RoomTemplates;
        this.ClearTo = ClearTo;
        this.FloorBorderSize = FloorBorderSize;

        CodedCoordinates = new char[this.Height][];
        for ( int y = 0; y < this.Height; y++ )
            CodedCoordinates[y] = new char[this.Width];
    }

    public void ClearCodedCoordinates()
    {
        for ( int y = 0; y < Height; y++ )
        {
            for ( int x = 0; x < Width; x++ )
                CodedCoordinates[y][x] = ClearTo;
        }
    }

    /// <summary>
    /// Scratch lists reused for each lane: the templates still allowed, and the rooms picked for
    /// the current lane.
    /// </summary>
    private List<RoomTemplate> workingRoomPossibilities = new List<RoomTemplate>();
    private List<RoomToApply> workingRooms = new List<RoomToApply>();

    /// <summary>
    /// Walks backward so that RemoveAt does not skip the element that slides into the freed index.
    /// Drops templates that are wider than Width, taller than Height, or have no uses left; the
    /// parameters shadow the fields with the same names.
    /// </summary>
    public void RemoveWorkingRoomPossibilitiesAboveWidthOrUseCount( int Width, int Height )
    {
        RoomTemplate workingRoom;
        for ( int i = workingRoomPossibilities.Count - 1; i >= 0; i-- )
        {
            workingRoom = workingRoomPossibilities[i];
            if ( workingRoom.Width > Width || workingRoom.Height > Height ||
                workingRoom.RemainingTimesCanBeUsed <= 0)
                workingRoomPossibilities.RemoveAt( i );
        }
    }

    public void GenerateCoordinates( MersenneTwister MapRandom )
    {
        int maxRoomHeight = 0;
        int maxRoomWidth = 0;
        ClearCodedCoordinates();
        RoomTemplate tempRoom;
        for ( int i = 0; i < RoomTemplates.Count; i++ )
        {
            tempRoom = RoomTemplates[i];
            if ( tempRoom.Width > maxRoomWidth )
                maxRoomWidth = tempRoom.Width;
            if ( tempRoom.Height > maxRoomHeight )
                maxRoomHeight = tempRoom.Height;
        }

        var widthLeft = 0;
        var widthUsed = 0;
        var heightUsed = 0;
        var maxHeightForThisLane = 0;
        char charToUse;
        RoomToApply roomToApply;


        RoomTemplate workingRoom;
        int roomPadding, thisHeightUsed;

        // Each pass builds one lane whose height is that of its tallest room; lanes stack with no
        // gap until heightUsed reaches Height or no template fits.
        while( heightUsed < this.Height )
        {
            widthLeft = this.Width;
            maxHeightForThisLane = 0;
            workingRooms.Clear();
            workingRoomPossibilities.Clear();
            // Candidates restart from every template for each lane; the use-count filter then
            // removes the exhausted ones.
            workingRoomPossibilities.AddRange( RoomTemplates );

            while ( workingRoomPossibilities.Count > 0 )
            {
                // Rechecked before every pick because widthLeft shrinks with each room, so the
                // lane keeps filling until no remaining template is narrow enough.
                RemoveWorkingRoomPossibilitiesAboveWidthOrUseCount( widthLeft, this.Height - heightUsed );
                if (workingRoomPossibilities.Count <= 0)
                    break;

                roomToApply = null;
                for ( var i = 0; i < workingRoomPossibilities.Count; i++ )
                {
                    workingRoom = workingRoomPossibilities[i];
                    // A try-hard room is forced once this lane reaches near the bottom. For
                    // example, with Height 40, heightUsed 30, and a room 8 tall with bottom
                    // padding 2, 8+2+30 = 40 >= 40, so that room is taken instead of a random
                    // pick.
                    if ( workingRoom.TryHardToUseAtLeastOnce &&
                        ( maxHeightForThisLane + workingRoom.TryHardToUseAtLeastOnceBottomPadding + heightUsed >= this.Height ||
                        workingRoom.Height + workingRoom.TryHardToUseAtLeastOnceBottomPadding + heightUsed >= this.Height ) )
                    {
                        //not putting something up here could make it to big to place later
                        roomToApply = new RoomToApply( workingRoom );
                        break;
                    }
                }

                if ( roomToApply == null )
                    roomToApply = new RoomToApply( workingRoomPossibilities[MapRandom.Next( 0, workingRoomPossibilities.Count )] );
                // These writes change the shared RoomTemplate objects, so the use counts and the
                // cleared try-hard flag carry over to later lanes and later GenerateCoordinates
                // calls.
                roomToApply.Template.RemainingTimesCanBeUsed--;
                roomToApply.Template.TryHardToUseAtLeastOnce = false;
                workingRooms.Add(roomToApply);

                widthLeft -= roomToApply.Template.Width;

                if ( roomToApply.Template.Height > maxHeightForThisLane )
                    maxHeightForThisLane = roomToApply.Template.Height;
            }

            // No template fits the remaining space, so the rows below stay ClearTo apart from the
            // border.
            if ( workingRooms.Count == 0 )
                break;

            // The list order after these calls becomes the left-to-right order of rooms in the
            // lane.
            Configuration.Randomize( workingRooms, MapRandom );
            Configuration.Randomize( workingRooms, MapRandom );
            Configuration.Randomize( workingRooms, MapRandom );

            // Hands out the leftover width in steps of 1 or 2 (the same exclusive upper bound of
            // Next used for the indices above), clamped so it ends at exactly zero: a widthLeft of
            // 3 gets 2, then a clamped 1.
            while ( widthLeft > 0 )
            {
                roomToApply = workingRooms[MapRandom.Next( 0, workingRooms.Count )];
                roomPadding = MapRandom.Next( 1, 3 );
                if ( roomPadding > widthLeft )
                    roomPadding = widthLeft;
                if ( MapRandom.NextBool() )
                    roomToApply.PaddingToLeft += roomPadding;
                else
                    roomToApply.PaddingToRight += roomPadding;
                widthLeft -= roomPadding;
            }

            widthUsed = 0;
            for ( var i = 0; i < workingRooms.Count; i++ )
            {
                roomToApply = workingRooms[i];

                // A shorter room drops by a random offset inside the lane: in a lane 10 tall, a
                // room 7 tall gets an offset of 0 to 2.
                thisHeightUsed = heightUsed;
                if ( roomToApply.Template.Height < maxHeightForThisLane )
                    thisHeightUsed += MapRandom.Next( 0, maxHeightForThisLane - roomToApply.Template.Height );

                // widthUsed is the running x cursor; left padding comes before the room and right
                // padding after it.
                widthUsed += roomToApply.PaddingToLeft;
                if ( MapRandom.NextBool() ) //switch horizontal, keep so the mirror works
                {
                    for ( var y = 0; y < roomToApply.Template.Height; y++ )
                    {
                        // Stops rows that would fall below the grid.
                        if ( thisHeightUsed + y >= this.Height )
                            break;
                        for ( var x = 0; x < roomToApply.Template.Width; x++ )
                        {
                            if ( widthUsed + x >= this.Width )
                                break;
                            // Reads columns from the right edge; row 0's length equals the
                            // template Width because the template constructor rejects uneven rows.
                            charToUse = roomToApply.Template.CodedCoordinates[y][roomToApply.Template.CodedCoordinates[0].Length - 1 - x];
                            this.CodedCoordinates[thisHeightUsed + y][widthUsed + x] = charToUse;
                        }
                    }
                }
                else
                {
                    for ( var y = 0; y < roomToApply.Template.Height; y++ )
                    {
                        // Same clipping as the mirrored branch, at both grid edges.
                        if ( thisHeightUsed + y >= this.Height )
                            break;
                        for ( var x = 0; x < roomToApply.Template.Width; x++ )
                        {
                            if ( widthUsed + x >= this.Width )
                                break;
                            charToUse = roomToApply.Template.CodedCoordinates[y][x];
                            this.CodedCoordinates[thisHeightUsed + y][widthUsed + x] = charToUse;
                        }
                    }
                }

                widthUsed += roomToApply.Template.Width + roomToApply.PaddingToRight;
            }

            // The next lane starts right under the tallest room of this one.
            heightUsed += maxHeightForThisLane;
        }

        // Painted last, so the frame overwrites any room cells beneath it; the four passes cover
        // the left columns, top rows, right columns and bottom rows.
        if ( this.FloorBorderSize > 0 )
        {
            for ( var x = 0; x < this.FloorBorderSize; x++ )
            {
                for ( var y = 0; y < this.Height; y++ )
                {
                    this.CodedCoordinates[y][x] = 'F';
                }
            }
            for ( var x = 0; x < this.Width; x++ )
            {
                for ( var y = 0; y < this.FloorBorderSize; y++ )
                {
                    this.CodedCoordinates[y][x] = 'F';
                }
            }
            for ( var x = this.Width - this.FloorBorderSize; x < this.Width; x++ )
            {
                for ( var y = 0; y < this.Height; y++ )
                {
                    this.CodedCoordinates[y][x] = 'F';
                }
            }
            for ( var x = 0; x < this.Width; x++ )
            {
                for ( int y = this.Height - this.FloorBorderSize; y < this.Height; y++ )
                {
                    this.CodedCoordinates[y][x] = 'F';
                }
            }
        }
    }

    public override string ToString()
    {
        // The capacity counts cells only; the line breaks from AppendLine grow the buffer past it.
        StringBuilder toReturn = new StringBuilder( this.Width * this.Height );
        for ( int y = 0; y < this.Height; y++ )
        {
            for ( int x = 0; x < this.Width; x++ )
            {
                toReturn.Append( CodedCoordinates[y][x] );
            }
            toReturn.AppendLine();
        }
        return toReturn.ToString();
    }
}

/// <summary>
/// One placement of a shared template; a fresh instance per pick lets the same template appear
/// twice in a lane with separate padding.
/// </summary>
public class RoomToApply
{
    public RoomTemplate Template = null;
    public int PaddingToLeft = 0;
    public int PaddingToRight = 0;

    public RoomToApply( RoomTemplate Template )
    {
        this.Template = Template;
    }
}

public class RoomTemplate
{
    public int RemainingTimesCanBeUsed;
    public bool TryHardToUseAtLeastOnce;
    /// <summary>
    /// Defaults to 100 uses and no try-hard placement.
    /// </summary>
    public RoomTemplate( params string[] Rows ) : this( 100, false, Rows )
    {
    }

    public char[][] CodedCoordinates = null;
    public int Height = 0;
    public int Width = 0;
    public int TryHardToUseAtLeastOnceBottomPadding = 0;

    public RoomTemplate(int NumberTimesCanBeUsed, bool TryHardToUseAtLeastOnce, params string[] Rows )
    {
        this.RemainingTimesCanBeUsed = NumberTimesCanBeUsed;
        this.TryHardToUseAtLeastOnce = TryHardToUseAtLeastOnce;
        Height = Rows.Length;
        // A quarter of the height, truncated: 10 rows give 2, 3 rows give 0.
        this.TryHardToUseAtLeastOnceBottomPadding = ( int )( this.Height / 4f );
        // Width comes from Rows[0], so at least one row is needed; every other row must match this
        // width or the constructor throws.
        Width = Rows[0].Length;
        var OtherWidth = 0;

        for ( var j = 0; j < Rows.Length; j++ )
        {
            OtherWidth = Rows[j].Length;
            if ( OtherWidth != Width )
                throw new Exception("Invalid Room template definition!");
        }

        this.CodedCoordinates = new char[this.Height][];

        char[] thisLine;
        string thisRow;

        for ( var y = 0; y < Height; y++ )
        {
            this.CodedCoordinates[y] = thisLine = new char[Width];
            thisRow = Rows[y];
            
            for ( var x = 0; x < this.Width; x++ )
            {
                if ( x < thisRow.Length )
                    thisLine[x] = thisRow[x];
                else
                    thisLine[x] = ' ';
            }
        }
    }
}
