/*
 * Holds one column's width limits and computes its effective width from the widest cell in that
 * column across all rows. Changing a limit marks the grid for relayout.
 */
using UnityEngine;

public class ZenmevelGridColumnDefinition
{
    public readonly ZenmevelGrid Table;
    public readonly int ColumnIndex;
    private int minimumWidth = 0;
    public int MinimumWidth
    {
        get
        {
            return minimumWidth;
        }
        set
        {
            if (minimumWidth == value)
                return;
            Table.NeedsSizeRecheck = true;
            minimumWidth = value;
        }
    }
    private int maximumWidth = 0;
    public int MaximumWidth
    {
        get
        {
            return maximumWidth;
        }
        set
        {
            if (maximumWidth == value)
                return;
            Table.NeedsSizeRecheck = true;
            maximumWidth = value;
        }
    }
    private int paddingWidth = 0;
    public int PaddingWidth
    {
        get
        {
            return paddingWidth;
        }
        set
        {
            if (paddingWidth == value)
                return;
            Table.NeedsSizeRecheck = true;
            paddingWidth = value;
        }
    }
    private int effectiveWidth = 0;
    public int EffectiveWidth
    {
        get
        {
            return effectiveWidth;
        }
    }
    public ZenmevelGridColumnDefinition(int ColumnIndex, ZenmevelGrid Table)
    {
        this.Table = Table;
        this.ColumnIndex = ColumnIndex;
    }

    /// <summary>
    /// Rows with fewer cells are ignored. The minimum is applied first, then the padding is added,
    /// then the maximum caps the result. Example: widest cell 80, minimum 100, padding 10 and
    /// maximum 105 give 105. With the default MaximumWidth of 0, the width is clamped to 0.
    /// </summary>
    public void RecalculateSizes()
    {
        effectiveWidth = 0;
        ZenmevelGridCell cell;
        ZenmevelGridRow row;
        for ( int rowIndex = 0; rowIndex < Table.Rows.Count; rowIndex++ )
        {
            row = Table.Rows[rowIndex];
            if (row.Cells.Count > ColumnIndex)
            {
                cell = row.Cells[ColumnIndex];
                if (effectiveWidth < cell.EffectiveWidth)
                    effectiveWidth = cell.EffectiveWidth;
            }
        }
        //now that we know the actual max width in the column, inflate or deflate according to your specified mins and maxes
        if (effectiveWidth < minimumWidth)
            effectiveWidth = minimumWidth;

        effectiveWidth += paddingWidth;

        if (effectiveWidth > maximumWidth)
            effectiveWidth = maximumWidth;
    }
}
