/*
 * Maps keyboard navigation in a window onto a grid of cells, stored as rows of columns, each cell
 * holding a control and a shunting direction. AddControl stamps a control over a rectangle of
 * cells. Only the rectangle's top-left cell is a landing spot; the other cells shunt Left along
 * the first row and Up below it, which leads back to that cell. MoveCursorInDirection steps the
 * cursor, wrapping at the edges, until it reaches a different visible control, then follows shunts
 * to that control's anchor. Whenever either cursor coordinate is -1, the cursor falls back to the
 * default cell.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WindowKeyNavigationMap {
    private readonly List<List<WindowKeyNavigationMapEntry>> ControlsByPosition = new List<List<WindowKeyNavigationMapEntry>>();
    /// <summary>
    /// Set by AddControl for a control flagged as default. These stay -1 until then, which makes
    /// every lookup return nothing.
    /// </summary>
    private int DefaultColumn = -1, DefaultRow = -1;

    /// <summary>
    /// The cursor position. A value of -1 in either coordinate means unset.
    /// </summary>
    private int CurrentColumn = -1, CurrentRow = -1;

    private WindowKeyNavigationMap() {
    }

    public static WindowKeyNavigationMap Create() {
        WindowKeyNavigationMap ToReturn = new WindowKeyNavigationMap();
        return ToReturn;
    }

    /// <summary>
    /// Returns the current control, moving back to the default position if needed.
    /// If there's no possible current control, returns null.
    /// </summary>
    /// <returns></returns>
    public AbstractZenmevelControl GetCurrentControl() {
        // An unset cursor is moved to the default cell before reading. If there is no default
        // either, null is returned.
        if ( this.CurrentColumn == -1 || this.CurrentRow == -1 ) {
            //Reset to the default
            this.CurrentColumn = this.DefaultColumn;
            this.CurrentRow = this.DefaultRow;
        }
        if ( this.CurrentColumn == -1 || this.CurrentRow == -1 ) {
            return null;
        }
        // A cell whose entry has no control yields null, and the navigation loops treat that as an
        // empty cell to keep moving through.
        return this.ControlsByPosition[this.CurrentRow][this.CurrentColumn].Control;
    }

    /// <summary>
    /// Uses the same fallback to the default cell as GetCurrentControl, but reports the cell's
    /// shunt instead of its control.
    /// </summary>
    private WindowKeyNavigationDirection GetCurrentShuntingDirection() {
        if ( this.CurrentColumn == -1 || this.CurrentRow == -1 ) {
            //Reset to the default
            this.CurrentColumn = this.DefaultColumn;
            this.CurrentRow = this.DefaultRow;
        }
        if ( this.CurrentColumn == -1 || this.CurrentRow == -1 ) {
            return WindowKeyNavigationDirection.None;
        }
        return this.ControlsByPosition[CurrentRow][CurrentColumn].ShuntingDirection;
    }

    public void MoveCursorInDirection( WindowKeyNavigationDirection Direction ) {
        if ( this.CurrentColumn == -1 || this.CurrentRow == -1 ) {
            //Reset to the default
            this.CurrentColumn = this.DefaultColumn;
            this.CurrentRow = this.DefaultRow;
        }
        if ( this.CurrentColumn == -1 || this.CurrentRow == -1 ) {
            return;
        }

        // The starting control is recorded so that stepping into another cell of the same
        // multi-cell control does not count as having moved.
        AbstractZenmevelControl initialControl = this.GetCurrentControl();
        int initialRow = this.CurrentRow;
        int initialColumn = this.CurrentColumn;
        //First, move in the requested direction.
        WindowKeyNavigationDirection direction = Direction;
        AbstractZenmevelControl foundControl = null;
        // One budget of 100 steps is shared by the stepping loop and the shunting loop below.
        int preventInfiniteLoops = 100;
        // Keeps stepping while the cell is empty, belongs to the starting control, or holds a
        // hidden control. For example, in the single row A, B(hidden), C, moving Right from A
        // passes B and stops on C. Because of wraparound, a row with no other visible control
        // would circle forever without the budget.
        while ( foundControl == null || foundControl == initialControl || foundControl.IsVisible == false ) {
            this.GetResultingPosition( direction, ref this.CurrentRow, ref this.CurrentColumn );
            foundControl = this.GetCurrentControl();
            preventInfiniteLoops--;
            if ( preventInfiniteLoops <= 0 )
                break;
        }

        //Then follow any shunting directions
        direction = this.GetCurrentShuntingDirection();
        while ( direction != WindowKeyNavigationDirection.None ) {
            this.GetResultingPosition( direction, ref this.CurrentRow, ref this.CurrentColumn );
            WindowKeyNavigationDirection newDirection = this.GetCurrentShuntingDirection();
            // A further shunt replaces the direction. If the new cell has no shunt and no control,
            // the previous direction is kept and stepping continues. The loop ends on a cell with
            // no shunt that holds a control.
            if ( newDirection != WindowKeyNavigationDirection.None )
                direction = newDirection;
            else {
                if ( this.GetCurrentControl() != null )
                    break;
            }
            preventInfiniteLoops--;
            if ( preventInfiniteLoops <= 0 )
                break;
        }

        // If the moves end on an empty cell, the cursor returns to where it started.
        if ( this.GetCurrentControl() == null ) {
            this.CurrentRow = initialRow;
            this.CurrentColumn = initialColumn;
        }
    }

    /// <summary>
    /// Moves one cell with wraparound, so Up from row 0 lands on the last row. Columns wrap by row
    /// 0's width, which AddControl keeps equal across all rows.
    /// </summary>
    private void GetResultingPosition( WindowKeyNavigationDirection Direction, ref int FromRow, ref int FromColumn ) {
        switch ( Direction ) {
            case WindowKeyNavigationDirection.None:
                //Nothing to do, there's no shunt
                break;
            case WindowKeyNavigationDirection.Up:
                FromRow--;
                if ( FromRow < 0 )
                    FromRow = this.ControlsByPosition.Count - 1;
                break;
            case WindowKeyNavigationDirection.Right:
                FromColumn++;
                if ( FromColumn >= this.ControlsByPosition[0].Count )
                    FromColumn = 0;
                break;
            case WindowKeyNavigationDirection.Down:
                FromRow++;
                if ( FromRow >= this.ControlsByPosition.Count )
                    FromRow = 0;
                break;
            case WindowKeyNavigationDirection.Left:
                FromColumn--;
                if ( FromColumn < 0 )
                    FromColumn = this.ControlsByPosition[0].Count - 1;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// A zero row or column count throws. For example, a control placed at column 1, row 0,
    /// spanning 2 columns and 2 rows gets anchor (1,0), a Left shunt at (2,0), and Up shunts at
    /// (1,1) and (2,1). Moving Up from (2,1) reaches (2,0), then shunts Left to (1,0).
    /// </summary>
    public void AddControl( AbstractZenmevelControl Control, int StartingColumn, int StartingRow, int NumberOfColumns, int NumberOfRows, bool IsDefaultControl ) {
        if ( NumberOfRows == 0 || NumberOfColumns == 0 )
            throw new ArgumentException( "<= 0 rows or columns" );
        int endingRow = StartingRow + NumberOfRows - 1;
        int endingColumn = StartingColumn + NumberOfColumns - 1;

        // Adds rows until the control's last row exists.
        while ( this.ControlsByPosition.Count <= endingRow )
            this.ControlsByPosition.Add( new List<WindowKeyNavigationMapEntry>() );
        List<WindowKeyNavigationMapEntry> list;
        for ( int y = 0; y < this.ControlsByPosition.Count; y++ ) {
            list = this.ControlsByPosition[y];
            // Pads every row with empty entries until it reaches the control's last column and row
            // 0's width. Row 0 is padded first, so all rows end up the same width.
            while ( list.Count <= endingColumn || list.Count < this.ControlsByPosition[0].Count )
                list.Add( WindowKeyNavigationMapEntry.EmptyInstance );
        }

        // The first cell visited is the rectangle's top-left, which becomes the control's anchor.
        bool firstSpotMade = true;

        for ( int y = StartingRow; y <= endingRow; y++ ) {
            list = this.ControlsByPosition[y];
            for ( int x = StartingColumn; x <= endingColumn; x++ ) {
                WindowKeyNavigationMapEntry data;
                // Each cell is assigned a whole new entry, so placing a control over cells that
                // are already filled replaces the earlier control there.
                data.Control = Control;

                if ( firstSpotMade ) {
                    data.ShuntingDirection = WindowKeyNavigationDirection.None;
                    // If several default controls are added, the last one added sets the default.
                    if ( IsDefaultControl ) {
                        this.DefaultRow = y;
                        this.DefaultColumn = x;
                    }
                    firstSpotMade = false;
                }
                else {
                    //Perform left-up shunting, ignoring a first row thing
                    if ( y == StartingRow )
                        data.ShuntingDirection = WindowKeyNavigationDirection.Left;
                    else
                        data.ShuntingDirection = WindowKeyNavigationDirection.Up;
                }

                list[x] = data;
            }
        }
    }

    /// <summary>
    /// Stores the value as given. Passing -1 makes the next lookup fall back to the default cell.
    /// </summary>
    public void SetColumnManually( int NewColumn ) {
        this.CurrentColumn = NewColumn;
    }
    public void SetRowManually( int NewRow ) {
        this.CurrentRow = NewRow;
    }

    /// <summary>
    /// Logs one text line per row: '*' for an anchor, an arrow for each shunt direction, '_' for an
    /// empty cell, and '?' for an empty cell that still has a shunt.
    /// </summary>
    public void DebugLogState() {
        ZenmevelCharacterBuffer buffer = new ZenmevelCharacterBuffer();
        List<WindowKeyNavigationMapEntry> list;
        WindowKeyNavigationMapEntry entry;
        for ( int y = 0; y < this.ControlsByPosition.Count; y++ ) {
            list = this.ControlsByPosition[y];
            for ( int x = 0; x < list.Count; x++ ) {
                entry = list[x];
                if ( entry.Control != null ) {
                    //There is a control here!
                    switch ( entry.ShuntingDirection ) {
                        case WindowKeyNavigationDirection.None:
                            buffer.Add( '*' );
                            break;
                        case WindowKeyNavigationDirection.Up:
                            buffer.Add( '^' );
                            break;
                        case WindowKeyNavigationDirection.Right:
                            buffer.Add( '>' );
                            break;
                        case WindowKeyNavigationDirection.Down:
                            buffer.Add( 'v' );
                            break;
                        case WindowKeyNavigationDirection.Left:
                            buffer.Add( '<' );
                            break;
                    }
                }
                else {
                    //No control here
                    if ( entry.ShuntingDirection == WindowKeyNavigationDirection.None )
                        buffer.Add( '_' );
                    else
                        buffer.Add( '?' );
                }
            }
            buffer.Add( '\n' );
        }
        UnityEngine.Debug.Log( buffer.ToString() );
    }
}
