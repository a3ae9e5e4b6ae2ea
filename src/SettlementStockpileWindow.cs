/*
 * A singleton window lists the materials in the local player's settlement stockpile in a
 * three-column grid of icon, name and amount, with a centred close button. Show opens the window
 * and fills the grid; if no settlement can be found, or no material has a positive amount, it
 * closes again and shows a popup. Row 0 of the grid is the header. stockpileData holds each data
 * row's material in the same order, one position lower, for the mouseover tooltips.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SettlementStockpileWindow : AbstractZenmevelWindow
{
    public static SettlementStockpileWindow Instance = new SettlementStockpileWindow();

    private const int GRID_HEIGHT = 395;

    private ZenmevelButton closeButton = null;
    private ZenmevelGrid stockpileEntryGrid = null;

    /// <summary>
    /// stockpileData[i] is the material shown in grid row i + 1.
    /// </summary>
    private readonly List<MaterialType> stockpileData = new List<MaterialType>();

    protected override void SubclassReinitializeForNewGame()
    {
        // Keeps the header row and clears only the data rows.
        if (this.stockpileEntryGrid != null)
            this.stockpileEntryGrid.ClearRowCellContents(1, true);
        this.stockpileData.Clear();
    }

    private SettlementStockpileWindow()
    {
        this.AllowsDragging = false;
        this.IsWindowBackgroundDrawn = true;
    }

    protected override void SubclassInit()
    {
        this.ToolbarText = Language.Current.GetValue("SettlementStockpile_Header");

        const int ICON_WIDTH = 36;
        const int MATERIAL_NAME_WIDTH = 250;
        const int MATERIAL_COUNT_WIDTH = 100;
        // The columns and their 2-pixel gaps total 390 pixels.
        const int GRID_WIDTH = ICON_WIDTH + 2 + MATERIAL_NAME_WIDTH + 2 + MATERIAL_COUNT_WIDTH;

        this.stockpileEntryGrid = AddZenmevelGrid(GRID_WIDTH, GRID_HEIGHT);
        this.stockpileEntryGrid.OverallMouseoverDelegate = this.StockpileGridOverallMouseoverHandler;


        ZenmevelGridRow headerRow = this.stockpileEntryGrid.AddRow();
        headerRow.MinimumHeight = 20;
        headerRow.MaximumHeight = 60;

        headerRow.AddCell(Language.Current.GetValue("SettlementStockpile_MaterialIcon"), true);
        ZenmevelGridColumnDefinition column = this.stockpileEntryGrid.AddColumn();
        column.MinimumWidth = ICON_WIDTH;
        column.MaximumWidth = ICON_WIDTH;

        ZenmevelGridCell cell = headerRow.AddCell(Language.Current.GetValue("SettlementStockpile_MaterialName"), true);
        column = this.stockpileEntryGrid.AddColumn();
        column.MinimumWidth = MATERIAL_NAME_WIDTH;
        column.MaximumWidth = MATERIAL_NAME_WIDTH;

        cell = headerRow.AddCell(Language.Current.GetValue("SettlementStockpile_MaterialCount"), true);
        column = this.stockpileEntryGrid.AddColumn();
        column.MinimumWidth = MATERIAL_COUNT_WIDTH;
        column.MaximumWidth = MATERIAL_COUNT_WIDTH;


        this.closeButton = this.AddButton(100, 40,
          Language.Current.GetValue("Close"),
          delegate
          {
              this.Close();
          });
        this.SetFromControls();
        // Centred after SetFromControls, so Bounds already reflects the laid-out width.
        this.closeButton.childBounds.x = Bounds.width / 2f - closeButton.childBounds.width / 2f;
    }

    #region Regular Window Functions and Fields

    public override void PerformPreGUILogic()
    {
    }

    protected override bool SubclassPreRender()
    {
        base.SubclassPreRender();
        this.SetFromControls();
        this.CenterWindow();
        return true;
    }

    #endregion Regular Window Functions and Fields

    #region Custom Functions

    public void Show()
    {
        // Ignored while the window is already open, so the grid is not rebuilt by a repeat call.
        if (!this.ShouldBeDrawnNextGUIFrame)
        {
            if (!this.HasInitialized)
                this.PreShow();
            this.ShouldBeDrawnNextGUIFrame = true;

            if (!PopulateGrid())
            {
                this.Close();
                Popup.Instance.Show(Language.Current.GetValue("CannotOpenSettlementStockpileWindow_Header"), Language.Current.GetValue("CannotOpenSettlementStockpileWindow_Explanation"), false, OptOutType.None);
            }
        }
    }

    public void Close()
    {
        this.ReinitializeForNewGame();
        this.ShouldBeDrawnNextGUIFrame = false;
    }

    /// <summary>
    /// Rebuilds the data rows and returns false when there is no account, continent, settlement or
    /// city data, or when no material has a positive amount.
    /// </summary>
    private bool PopulateGrid()
    {
        this.stockpileEntryGrid.ClearRowCellContents(1, true);//clear out cells from rows 1 through n so we avoid disposing and realloc cost
        this.stockpileData.Clear();

        if (Game.Instance.LocalPlayerAccount == null)
            return false;

        Continent continent = Game.Instance.LocalPlayerAccount.GetLocalContinentEvenIfNotInChunk();
        if (continent == null)
            return false;

        MacrogameLocation settlement = continent.GetSettlement();
        if (settlement == null || settlement.CitySubData == null)
            return false;

        for (int i = 0; i < MaterialTypeData.SettlementStockpileMaterialTypesSortedAlphabetically.Count; i++)
        {
            MaterialTypeData checkData = MaterialTypeData.SettlementStockpileMaterialTypesSortedAlphabetically[i];
            // Materials with zero or negative amounts are skipped, so neither the grid nor
            // stockpileData gets an entry for them.
            int amountInStockpile = settlement.CitySubData.GetAmountInStockpile(Game.Instance.LocalPlayerAccount, checkData.Type);
            if (amountInStockpile <= 0)
                continue;

            this.stockpileData.Add(checkData.Type);
            ZenmevelGridRow row = this.stockpileEntryGrid.AddRow();
            row.MinimumHeight = 20;
            row.MaximumHeight = 200;
            IGameImage image = checkData.GetStaticIcon();
            if (image == null)
                image = CommonStrategyAndCityMembers.imgHostileTacticalUnit;
            ZenmevelGridCell cell = row.AddCell(image);
            cell = row.AddCell(checkData.GetMaterialName(), false);
            // For example, 12345 is shown as "12,345".
            cell = row.AddCell(amountInStockpile.ToString("#,##0"), false);
        }


        // More than one row means at least one material row was added after the header.
        return this.stockpileEntryGrid.Rows.Count > 1;
    }

    private void StockpileGridOverallMouseoverHandler(int RowIndex, int ColumnIndex)
    {
        // Skips the header row. For example, row 3 maps to stockpileData[2].
        if (RowIndex == 0)
            return;

        int correctedIndex = RowIndex - 1;
        if (correctedIndex < 0 || correctedIndex >= this.stockpileData.Count)
            return;

        MaterialType material = this.stockpileData[correctedIndex];
        MaterialTypeData materialData = MaterialTypeData.Lookup[(int)material];
        ZenmevelGUIManager.Instance.AddLineToNextTooltip(materialData.Description, TooltipLinePriorityType.Normal);
    }

    #endregion

    #region Input

    protected override bool CustomHandleKeyboard(KeyBind Bind)
    {
        if (Bind == KeyBind.Menu_Cancel)
        {
            this.Close();
            return true;
        }
        return false;
    }

    #endregion Input
}
