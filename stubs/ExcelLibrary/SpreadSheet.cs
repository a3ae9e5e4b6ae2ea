// Stands in for the ExcelLibrary spreadsheet classes; Workbook.Save writes a real .xls file through NPOI.
using System.Collections.Generic;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;

namespace ExcelLibrary.SpreadSheet
{
	public class Workbook
	{
		public List<Worksheet> Worksheets = new List<Worksheet>();

		public void Save( string FileName )
		{
			HSSFWorkbook workbook = new HSSFWorkbook();
			foreach ( Worksheet worksheet in this.Worksheets )
			{
				ISheet sheet = workbook.CreateSheet( WorkbookUtil.CreateSafeSheetName( string.IsNullOrEmpty( worksheet.Name ) ? "Sheet" + ( workbook.NumberOfSheets + 1 ) : worksheet.Name ) );
				foreach ( KeyValuePair<(int Row, int Column), Cell> pair in worksheet.Cells.Items )
				{
					IRow row = sheet.GetRow( pair.Key.Row ) ?? sheet.CreateRow( pair.Key.Row );
					// Every value is stored as a text cell through ToString, so numbers reach the
					// file as strings. ExcelLibrary, unlike this stub, writes numeric values as
					// number cells.
					if ( pair.Value != null && pair.Value.Value != null )
						row.CreateCell( pair.Key.Column ).SetCellValue( pair.Value.Value.ToString() );
				}
			}
			if ( workbook.NumberOfSheets == 0 )
				workbook.CreateSheet( "Sheet1" );
			using ( FileStream stream = new FileStream( FileName, FileMode.Create, FileAccess.Write ) )
				workbook.Write( stream );
		}
	}

	public class Worksheet
	{
		public string Name;
		public CellCollection Cells = new CellCollection();

		public Worksheet( string Name )
		{
			this.Name = Name;
		}
	}

	public class CellCollection
	{
		internal readonly SortedDictionary<(int Row, int Column), Cell> Items = new SortedDictionary<(int Row, int Column), Cell>();

		public Cell this[int Row, int Column]
		{
			get
			{
				Cell cell;
				return this.Items.TryGetValue( ( Row, Column ), out cell ) ? cell : null;
			}
			set { this.Items[( Row, Column )] = value; }
		}
	}

	public class Cell
	{
		public object Value;

		public Cell( object Value )
		{
			this.Value = Value;
		}
	}
}
