/*
 * Holds a named grid of stamp cells, stored as rows indexed by Y and then by X. Create sets only
 * the name, and Cells stays null until a caller assigns it. CleanupAfterAllUseIsDone unlinks each
 * cell's four neighbour links and empties every row and then the grid, so it must run only after
 * nothing else reads the cells.
 */
using System;
using System.Collections.Generic;

public class ChunkScriptStamp
{
    //XML specified
    public String StampName = null;
    public List<List<ChunkScriptStampCell>> Cells = null;

    private ChunkScriptStamp()
    {

    }

    public static ChunkScriptStamp Create( String StampName )
    {
        return new ChunkScriptStamp()
        {
            StampName = StampName
        };
    }

    /// <summary>
    /// Requires Cells to be set, since its Count is read at once. Null rows are skipped, but every
    /// cell inside a non-null row is dereferenced.
    /// </summary>
    public void CleanupAfterAllUseIsDone()
    {
        List<ChunkScriptStampCell> row;
        ChunkScriptStampCell cell;
        for ( int y = 0; y < this.Cells.Count; y++ )
        {
            row = this.Cells[y];
            if ( row != null )
            {
                for ( int x = 0; x < row.Count; x++ )
                {
                    cell = row[ x ];

                    cell.CellAbove = null;
                    cell.CellBelow = null;
                    cell.CellToLeft = null;
                    cell.CellToRight = null;
                }
                row.Clear();
            }
        }
        this.Cells.Clear();
    }
}
