/*
 * Lays out and draws a scrollable table of text and image cells. Rows, columns and cells set
 * NeedsSizeRecheck on the grid whenever their content or limits change, and the next RenderNonGUI
 * recomputes sizes: each row sizes its cells, then each column takes the widest cell. RenderNonGUI
 * then records divider positions and draws the background, scrollbar, dividers and visible rows,
 * storing each row's screen Y as it goes. OnInput reuses those stored positions, so hit testing
 * follows the last rendered frame. With FreezeFirstRow, row 0 ignores scrolling and is drawn last,
 * on top of the scrolled rows.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Rect=UnityEngine.Rect;

public class ZenmevelGrid : AbstractZenmevelControl
{
    /// <summary>
    /// Two half widths are added at each outer edge, so the frame adds 2 per side and 4 per axis to
    /// the content size.
    /// </summary>
    public const int GRID_BORDER_HALF_WIDTH = 1;
    public const int GRID_BORDER_WIDTH = 2;
    public const int GRID_COLUMN_DIVIDER_WIDTH = 1;
    public const int GRID_ROW_DIVIDER_WIDTH = 1;

    private BitmapFontType fontNormal = BitmapFontType.SommetBlackOutline;
    public BitmapFontType FontNormal { get { return fontNormal; } }
    private float fontNormalCharacterSize = 14f;
    public float FontNormalCharacterSize { get { return fontNormalCharacterSize; } }
    private BitmapFontType fontBold = BitmapFontType.SommetBlackOutline;
    public BitmapFontType FontBold { get { return fontBold; } }
    private float fontBoldCharacterSize = 14f;
    public float FontBoldCharacterSize { get { return fontBoldCharacterSize; } }

    public ZenmevelGridClickDelegate OverallClickDelegate = null;
    public ZenmevelGridMouseoverDelegate OverallMouseoverDelegate = null;
    /// <summary>
    /// Rebuilt by RecalculateSizes from the borders, the effective column widths and the row
    /// heights.
    /// </summary>
    private ZenmevelSize totalSize = ZenmevelSize.Create(0, 0);

    /// <summary>
    /// When true, row 0 stays at the top of the grid while the other rows scroll beneath it.
    /// </summary>
    public bool FreezeFirstRow = true;
    public bool DisableDrawingOfDividers = false;
    /// <summary>
    /// When true, RenderNonGUI enlarges the content size to fill the visible bounds when the cells
    /// are smaller.
    /// </summary>
    public bool UseDefinedBoundsEvenIfActualContentIsSmaller = true;

    public Sprite9PartMeshDefinition BackgroundStyle = Game.defPanelDarkness;

    public readonly List<ZenmevelGridColumnDefinition> ColumnDefinitions = new List<ZenmevelGridColumnDefinition>();
    public int TopOffsetY = 12;

    public ZenmevelScrollbarVertical VerticalScrollbar;
    public readonly List<ZenmevelGridRow> Rows = new List<ZenmevelGridRow>();

    /// <summary>
    /// Set by any change to cells, rows, columns or their limits, and checked at the start of
    /// RenderNonGUI.
    /// </summary>
    public bool NeedsSizeRecheck = false;

    public ZenmevelGrid()
    {
        VerticalScrollbar = new ZenmevelScrollbarVertical();
    }

    public ZenmevelGridColumnDefinition AddColumn()
    {
        // A column's index is its position in ColumnDefinitions, and each row reads its cell for
        // that column at the same index.
        ZenmevelGridColumnDefinition def = new ZenmevelGridColumnDefinition(ColumnDefinitions.Count, this);
        ColumnDefinitions.Add(def);
        NeedsSizeRecheck = true;
        return def;
    }

    public ZenmevelGridRow AddRow()
    {
        // Rows start empty, and cells are appended with the row's AddCell overloads in column
        // order.
        ZenmevelGridRow row = new ZenmevelGridRow(this);
        Rows.Add(row);
        NeedsSizeRecheck = true;
        return row;
    }

    /// <summary>
    /// Acts on every row from FirstRowToClear to the end. It either deletes those rows, or blanks
    /// their text, images and click delegates while keeping the cell objects, fonts and colours.
    /// </summary>
    public void ClearRowCellContents(int FirstRowToClear, bool ActuallyRemoveClearedRows)
    {
        for ( int rowIndex = FirstRowToClear; rowIndex < Rows.Count ; rowIndex++ )
        {
            if (ActuallyRemoveClearedRows)
            {
                Rows.RemoveAt(rowIndex);
                // Step back so the row that shifted down into this index is not skipped.
                rowIndex--;
            }
            else
            {
                ZenmevelGridRow row = Rows[rowIndex];
                for (int columnIndex = 0; columnIndex < ColumnDefinitions.Count; columnIndex++)
                {
                    // A row may hold fewer cells than there are columns, so missing cells are left
                    // alone.
                    if(row.Cells.Count > columnIndex)
                    {
                        ZenmevelGridCell cell = Rows[rowIndex].Cells[columnIndex];
                        cell.Text = "";
                        cell.ClearImages();
                        cell.ClickDelegate = null;
                    }
                }
            }
        }
        NeedsSizeRecheck = true;
    }

	/// <summary>
	/// Rows are sized before columns because the row pass recomputes each cell's width, and the
	/// column pass then takes the maximum of those widths. Example: columns of 100 and 50 give a
	/// width of 2 + 100 + 1 + 50 + 1 + 2 = 156. With no rows, or no cells in the first row, the
	/// size stays 0 by 0 and nothing is recalculated.
	/// </summary>
	private void RecalculateSizes()
	{
        totalSize.Width = 0;
        totalSize.Height = 0;
        if (Rows.Count == 0)
            return;
        if (Rows[0].Cells.Count == 0)
            return;

        //do the ypass  (rows)
        totalSize.Height += GRID_BORDER_HALF_WIDTH + GRID_BORDER_HALF_WIDTH;

        ZenmevelGridRow row;
        for (int rowIndex = 0; rowIndex < Rows.Count; rowIndex++)
		{
            row = Rows[rowIndex];
            row.RecalculateSizes(rowIndex);
            totalSize.Height += row.EffectiveHeight + GRID_ROW_DIVIDER_WIDTH;
        }
        totalSize.Height += GRID_BORDER_HALF_WIDTH + GRID_BORDER_HALF_WIDTH;

        //now do the xpass (columns)
        totalSize.Width += GRID_BORDER_HALF_WIDTH + GRID_BORDER_HALF_WIDTH;
        for (int columnIndex = 0; columnIndex < ColumnDefinitions.Count; columnIndex++)
        {
            ZenmevelGridColumnDefinition columnDef = ColumnDefinitions[columnIndex];
            columnDef.RecalculateSizes();
            totalSize.Width += columnDef.EffectiveWidth + GRID_COLUMN_DIVIDER_WIDTH;
        }
        totalSize.Width += GRID_BORDER_HALF_WIDTH + GRID_BORDER_HALF_WIDTH;
    }

    public override void OnPreShow()
    {
        VerticalScrollbar.OnPreShow();
    }

    public override void OnInput(Vector3 MousePositionFromTopLeft)
    {
        // Uses the bounds and row Y positions stored by the last RenderNonGUI, and skips rows
        // lying wholly above or below the visible rect.
        if(lastAdjustedScreenBounds.Contains(MousePositionFromTopLeft))
        {
            //do the ypass  (rows)
            ZenmevelGridRow row;
            for (int rowIndex = 0; rowIndex < Rows.Count; rowIndex++)
            {
                row = Rows[rowIndex];
                if (row.LastRowAdjustedY + row.EffectiveHeight < lastAdjustedScreenBounds.y ||
                    row.LastRowAdjustedY > lastAdjustedScreenBounds.yMax
                    )
                {
                    continue;
                }
                row.OnInput(rowIndex, MousePositionFromTopLeft, lastAdjustedScreenBounds);
            }
        }

        // The scrollbar receives input even when the mouse is outside the grid rect.
        VerticalScrollbar.OnInput(MousePositionFromTopLeft);
    }

    /// <summary>
    /// Content size computed in RenderNonGUI; its height sets how far the scrollbar can move.
    /// </summary>
    private ZenmevelSize lastOverallGridSize;
    /// <summary>
    /// Grid rect from the last render; OnInput and every row and cell placement use it.
    /// </summary>
    private Rect lastAdjustedScreenBounds;

    /// <summary>
    /// Offsets from the grid's top left to the bottom of each row and the right edge of each
    /// column, rebuilt on every render.
    /// </summary>
    private readonly List<float> rowDividerYCoordinates = new List<float>();
    private readonly List<float> columnDividerXCoordinates = new List<float>();
	public override void RenderNonGUI( UnityRenderer R, DrawLayer DrawLayer, Color DrawColor, Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft )
    {
        // Sizes must be current before the offsets below are derived from EffectiveWidth and
        // EffectiveHeight.
        if (NeedsSizeRecheck) RecalculateSizes();

        DelayedRenderer.RegisterControlForInputInLayer(DrawLayer, this);

        Rect r = GetBounds(ParentBounds);
        lastAdjustedScreenBounds = r;
        // All layout, hit testing and drawing inside the grid use this rect, which is 26 units
        // narrower than r; r is what the scrollbar receives.
        lastAdjustedScreenBounds.width -= 26f;

        rowDividerYCoordinates.Clear();
        columnDividerXCoordinates.Clear();

        lastOverallGridSize = ZenmevelSize.Create(0,0);
        if(ColumnDefinitions.Count > 0)
        {
            //do the xpass (columns)
            lastOverallGridSize.Width += GRID_BORDER_HALF_WIDTH + GRID_BORDER_HALF_WIDTH;
            ZenmevelGridColumnDefinition columnDef;
            // Example: column widths 100 and 50 record divider offsets 102 (2 of border plus 100)
            // and 153 (102 + 1 + 50).
            for( int columnIndex = 0; columnIndex < ColumnDefinitions.Count; columnIndex++ )
            {
                columnDef = ColumnDefinitions[columnIndex];
                lastOverallGridSize.Width += columnDef.EffectiveWidth;
                columnDividerXCoordinates.Add((float)lastOverallGridSize.Width);
                lastOverallGridSize.Width += GRID_COLUMN_DIVIDER_WIDTH;
            }
            lastOverallGridSize.Width += GRID_BORDER_HALF_WIDTH + GRID_BORDER_HALF_WIDTH;

            //do the ypass  (rows)
            lastOverallGridSize.Height += GRID_BORDER_HALF_WIDTH + GRID_BORDER_HALF_WIDTH;
            ZenmevelGridRow row;
            for (int rowIndex = 0; rowIndex < Rows.Count; rowIndex++)
            {
                row = Rows[rowIndex];
                lastOverallGridSize.Height += row.EffectiveHeight;
                rowDividerYCoordinates.Add((float)lastOverallGridSize.Height);
                lastOverallGridSize.Height += GRID_ROW_DIVIDER_WIDTH;
            }
            lastOverallGridSize.Height += GRID_BORDER_HALF_WIDTH + GRID_BORDER_HALF_WIDTH;

        }
        // Example: bounds 300 wide give a 274-wide rect. Content 156 wide is less than 248, so the
        // width becomes 248. Height is handled the same way.
        if (UseDefinedBoundsEvenIfActualContentIsSmaller)
        {
            if (lastOverallGridSize.Width < lastAdjustedScreenBounds.width - 26f)
                lastOverallGridSize.Width = Mathf.CeilToInt(lastAdjustedScreenBounds.width) - 26;
            if (lastOverallGridSize.Height < lastAdjustedScreenBounds.height - 26f)
                lastOverallGridSize.Height = Mathf.CeilToInt(lastAdjustedScreenBounds.height) - 26;
        }

        R.Draw9PartSprite(BackgroundStyle, Mathf.RoundToInt(lastAdjustedScreenBounds.x),
            Mathf.RoundToInt(lastAdjustedScreenBounds.y),
          Mathf.RoundToInt(lastAdjustedScreenBounds.width),
          Mathf.RoundToInt(lastAdjustedScreenBounds.height),
            true,  DrawIn.ScreenUnits, DrawColor, DrawLayer);

        // The scroll range is the content height minus the visible child height kept by the base
        // control.
        VerticalScrollbar.MaxScrollingOffset = (float)this.lastOverallGridSize.Height - this.childBounds.height;
        VerticalScrollbar.RenderNonGUI(R, DrawLayer, DrawColor, r, EffectiveScrollPosition, MousePositionFromTopLeft);

        //do the ypass  (rows)
        if (!DisableDrawingOfDividers)
        {
            float dim;
            for (int dividerIndex = 0; dividerIndex < rowDividerYCoordinates.Count; dividerIndex++)
            {
                float yOffset = rowDividerYCoordinates[dividerIndex];
                // With a frozen first row, the first divider stays fixed under that row and is
                // never culled, while the other dividers move with the scroll offset.
                if (FreezeFirstRow && dividerIndex == 0)
                {
                    dim = lastAdjustedScreenBounds.y + yOffset + 1;
                }
                else
                {
                    dim = lastAdjustedScreenBounds.y + yOffset + 1 - VerticalScrollbar.CurrentScrollingOffset;
                }

                if (FreezeFirstRow && dividerIndex == 0) { }
                else
                {
                    // Dividers above the rect are skipped. Because the offsets only increase, the
                    // first divider below the rect ends the loop.
                    if (dim + 1 < lastAdjustedScreenBounds.y)
                        continue;
                    if (dim - 1 > lastAdjustedScreenBounds.yMax)
                    {
                        break;
                    }
                }
                R.DrawLineHorizontal(Mathf.RoundToInt(lastAdjustedScreenBounds.x),
                                     Mathf.RoundToInt(lastAdjustedScreenBounds.xMax),
                                     Mathf.RoundToInt(dim),
                                     GRID_ROW_DIVIDER_WIDTH,
                                     ColorMath.A80Brown,
                                      DrawIn.ScreenUnits, DrawLayer);
            }

            // Column dividers do not scroll, and the first one past the right edge ends the loop.
            for (int dividerIndex = 0; dividerIndex < columnDividerXCoordinates.Count; dividerIndex++)
            {
                float xOffset = columnDividerXCoordinates[dividerIndex];
                float dimX = lastAdjustedScreenBounds.x + xOffset + 1;
                if (dimX + 1 < lastAdjustedScreenBounds.x)
                    continue;
                if (dimX - 1 > lastAdjustedScreenBounds.xMax)
                {
                    break;
                }
                R.DrawLineVertical(Mathf.RoundToInt(dimX), Mathf.RoundToInt(lastAdjustedScreenBounds.y),
                                   Mathf.RoundToInt(lastAdjustedScreenBounds.yMax),
                                   GRID_COLUMN_DIVIDER_WIDTH,
                                   ColorMath.A80Brown,
                                   DrawIn.ScreenUnits, DrawLayer);
            }
        }


        // Rows start at the top of the rect, shifted up by the scroll offset. A frozen row 0 still
        // takes up its height plus a divider, so row 1 begins beneath it.
        float currentYOffset = lastAdjustedScreenBounds.y - VerticalScrollbar.CurrentScrollingOffset;
        //add row 1 width, since we draw row1 on its own for when it's frozen
        if (FreezeFirstRow && Rows.Count > 0)
        {
            ZenmevelGridRow row = Rows[0];
            currentYOffset += row.EffectiveHeight + GRID_ROW_DIVIDER_WIDTH;
        }
        ZenmevelGridRow rowN;
        //and then continue on from the other rows after row 1
        for (int rowIndex = (FreezeFirstRow ? 1 : 0); rowIndex < Rows.Count; rowIndex++)
        {
            rowN = Rows[rowIndex];
            // Stored even for rows that are not drawn, because OnInput culls rows by this value.
            rowN.LastRowAdjustedY = currentYOffset;
            // Only rows that overlap the rect vertically are rendered; the row then culls its
            // cells horizontally.
            if (!(rowN.LastRowAdjustedY + rowN.EffectiveHeight < lastAdjustedScreenBounds.y ||
                rowN.LastRowAdjustedY > lastAdjustedScreenBounds.yMax)
                )
            {
                rowN.Render(R, rowIndex, lastAdjustedScreenBounds, DrawLayer, DrawColor);
            }
            currentYOffset += rowN.EffectiveHeight + GRID_ROW_DIVIDER_WIDTH;
        }
        //now, go back and do row 1 since we draw it LAST so it overlaps it all
        if (FreezeFirstRow && Rows.Count > 0)
        {
            ZenmevelGridRow row = Rows[0];
            // Pinned to the top whatever the scroll offset, so the row's input rects match where
            // it appears.
            row.LastRowAdjustedY = lastAdjustedScreenBounds.y;
            R.Draw9PartSprite(BackgroundStyle, Mathf.RoundToInt(lastAdjustedScreenBounds.x),
                Mathf.RoundToInt(lastAdjustedScreenBounds.y),
              Mathf.RoundToInt(lastAdjustedScreenBounds.width),
              Mathf.RoundToInt((float)row.EffectiveHeight),
                true,  DrawIn.ScreenUnits, DrawColor, DrawLayer);

            row.Render(R, 0, lastAdjustedScreenBounds, DrawLayer, DrawColor);
        }
	}

	/// <summary>
	/// Has no body; all drawing happens in RenderNonGUI.
	/// </summary>
	public override void Render( Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft )
	{
	}
}
