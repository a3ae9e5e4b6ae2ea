/*
 * Builds an in-memory table of rows of text cells and writes it out as a spreadsheet file with one
 * worksheet. Callers fill an ExcelDataTable through AddRow and AddCell, then pass it to
 * ExportExcel, which places each cell at its row and position index and saves.
 */
using ExcelLibrary;
using ExcelLibrary.SpreadSheet;
using System.IO;
using System.Collections.Generic;

public class ExcelExport
{
    public static void ExportExcel(string FileName, ExcelDataTable Table)
    {
        // An empty table returns before the delete, so an existing file at that path is left
        // untouched.
        if (Table.Rows.Count == 0) return;
        if (File.Exists(FileName))
            File.Delete(FileName);
        Workbook workBook = new Workbook();
        Worksheet workSheet = new Worksheet(Table.TableName);
        ushort iRow = 0;
        ushort iColumn = 0;
        foreach (ExcelDataRow row in Table.Rows)
        {
            // The column resets for each row, so rows of different lengths all start at column
            // zero.
            iColumn = 0;
            foreach (ExcelDataCell cell in row.Cells)
            {
                // Only the text is written; for example, the second cell of the first row lands at
                // [0,1].
                workSheet.Cells[iRow, iColumn] = new Cell(cell.Text);
                iColumn++;
            }
            iRow++;
        }
        workBook.Worksheets.Add(workSheet);
        workBook.Save(FileName);
    }
}

public class ExcelDataTable
{
    public List<ExcelDataRow> Rows = new List<ExcelDataRow>();
    public string TableName;

    public ExcelDataRow AddRow()
    {
        ExcelDataRow NewDataRow = new ExcelDataRow();
        Rows.Add(NewDataRow);
        return NewDataRow;
    }
}
public class ExcelDataRow
{
    public List<ExcelDataCell> Cells = new List<ExcelDataCell>();

    public ExcelDataCell AddCell(string Text, string Style)
    {
        ExcelDataCell NewExcelDataCell = new ExcelDataCell(Text, Style);
        Cells.Add(NewExcelDataCell);
        return NewExcelDataCell;
    }
}
public class ExcelDataCell
{
    public string Text;
    public string Style;
    public ExcelDataCell(string Text, string Style)
    {
        this.Text = Text;
        this.Style = Style;
    }
}
