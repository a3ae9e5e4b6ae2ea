/*
 * Owns one grid row's cells, sizes the row from them and passes input and drawing on to them.
 * RecalculateSizes sizes every cell and takes the tallest, clamped to the row limits. Render
 * places each cell's rect from the column widths and the LastRowAdjustedY set by the grid, and
 * OnInput hit tests against those rects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ZenmevelGridRow
{
    /// <summary>
    /// A cell's position in this list is its column index.
    /// </summary>
    public readonly List<ZenmevelGridCell> Cells = new List<ZenmevelGridCell>();
    public readonly ZenmevelGrid Table;
    /// <summary>
    /// Screen Y of the row's top from the last grid render; the grid sets it before the row is
    /// drawn or culled.
    /// </summary>
    public float LastRowAdjustedY = 0;
    private int minimumHeight = 0;
    public int MinimumHeight
    {
        get
        {
            return minimumHeight;
        }
        set
        {
            if (minimumHeight == value)
                return;
            Table.NeedsSizeRecheck = true;
            minimumHeight = value;
        }
    }
    /// <summary>
    /// Taller content is cut to this height, 500 by default.
    /// </summary>
    private int maximumHeight = 500;
    public int MaximumHeight
    {
        get
        {
            return maximumHeight;
        }
        set
        {
            if (maximumHeight == value)
                return;
            Table.NeedsSizeRecheck = true;
            maximumHeight = value;
        }
    }
    private int effectiveHeight = 0;
    public int EffectiveHeight
    {
        get
        {
            return effectiveHeight;
        }
    }
    public ZenmevelGridRow(ZenmevelGrid Table)
    {
        this.Table = Table;
    }

    public ZenmevelGridCell AddCell(string Text, BitmapFontType FontType, float FontSize)
    {
        Table.NeedsSizeRecheck = true;
        ZenmevelGridCell cell = new ZenmevelGridCell(Table, Text, FontType, FontSize);
        Cells.Add(cell);
        return cell;
    }

    public ZenmevelGridCell AddCell(string Text, bool IsBold)
    {
        Table.NeedsSizeRecheck = true;
        ZenmevelGridCell cell = new ZenmevelGridCell(Table, Text, IsBold);
        Cells.Add(cell);
        return cell;
    }

    public ZenmevelGridCell AddCell(IGameImage Image)
    {
        Table.NeedsSizeRecheck = true;
        ZenmevelGridCell cell = new ZenmevelGridCell(Table, Image);
        Cells.Add(cell);
        return cell;
    }

    /// <summary>
    /// Recalculating every cell here is what brings cell widths up to date for the column pass the
    /// grid runs next. The maximum is applied after the minimum.
    /// </summary>
    public void RecalculateSizes(int RowIndex)
    {
        effectiveHeight = 0;
        ZenmevelGridCell cell;
        for (int columnIndex = 0; columnIndex < Cells.Count; columnIndex++)
        {
            cell = Cells[columnIndex];
            cell.RecalculateSize(RowIndex, columnIndex);
            if (effectiveHeight < cell.EffectiveHeight)
                effectiveHeight = cell.EffectiveHeight;
        }
    
        //now that we know the actual max height in the row, inflate or deflate according to your specified mins and maxes
        if (effectiveHeight < minimumHeight)
            effectiveHeight = minimumHeight;
        if (effectiveHeight > maximumHeight)
            effectiveHeight = maximumHeight;
    }

    public void OnInput(int RowIndex, Vector3 MousePositionFromTopLeft, Rect TableBounds)
    {
        ZenmevelGridCell cell;
        // Cells is read at every column definition's index, so the row needs a cell for each
        // column.
        for (int columnIndex = 0; columnIndex < Table.ColumnDefinitions.Count; columnIndex++)
        {
            cell = Cells[columnIndex];
            // Cells that were not fully drawn last frame cannot be hovered or clicked.
            if (!cell.LastDidRender)
                continue;
            if (cell != null && cell.LastAdjustedRect.Contains(MousePositionFromTopLeft))
            {
                // The grid's mouseover delegate fires before the cell's click handling.
                if (Table.OverallMouseoverDelegate != null)
                    Table.OverallMouseoverDelegate(RowIndex, columnIndex);

                cell.OnInput(RowIndex, columnIndex);
            }
        }
    }

    /// <summary>
    /// Walks the columns left to right, advancing by each column's effective width plus a divider.
    /// A cell is drawn only when its whole rect lies inside TableBounds, and drawing stops once the
    /// next column would start at or past the right edge.
    /// </summary>
    public void Render(UnityRenderer R, int RowIndex, Rect TableBounds, DrawLayer DrawLayer, Color DrawColor)
    {
        float dim = TableBounds.x;
        ZenmevelGridCell cell;
        ZenmevelGridColumnDefinition columnDef;
        for (int columnIndex = 0; columnIndex < Table.ColumnDefinitions.Count; columnIndex++)
        {
            cell = Cells[columnIndex];
            columnDef = Table.ColumnDefinitions[columnIndex];
            if (cell != null)
            {
                // The half border insets cells inside the frame. Widths come from the column and
                // heights from the row, so every cell in a row lines up.
                cell.LastAdjustedRect.x = dim + ZenmevelGrid.GRID_BORDER_HALF_WIDTH;
                cell.LastAdjustedRect.y = LastRowAdjustedY;
                cell.LastAdjustedRect.width = columnDef.EffectiveWidth;
                cell.LastAdjustedRect.height = EffectiveHeight;

                if (cell.LastAdjustedRect.xMax <= TableBounds.xMax &&
                    cell.LastAdjustedRect.x >= TableBounds.x &&
                    cell.LastAdjustedRect.yMax <= TableBounds.yMax &&
                    cell.LastAdjustedRect.y >= TableBounds.y
                    )
                {
                    cell.LastDidRender = true;
                    cell.Render(R, RowIndex, columnIndex, DrawLayer, DrawColor);
                }
                else
                {
                    cell.LastDidRender = false;
                }
            }
            dim += columnDef.EffectiveWidth + ZenmevelGrid.GRID_COLUMN_DIVIDER_WIDTH;

            if (dim >= TableBounds.xMax)
                return;
        }
    }
}
