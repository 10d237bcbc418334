// Stand-in for Excel's interop assembly (Microsoft.Office.Interop.Excel). Excel is the host
// program the Excel Writer drives and it cannot run here; this keeps the same namespace and only
// the members the writer calls, and does the work on an xlsx workbook through ClosedXML. A workbook
// saved in the Excel 97-2003 format is written through NPOI.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using ClosedXML.Excel;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlInsertShiftDirection
    {
        xlShiftDown = -4121,
        xlShiftToRight = -4161
    }

    public enum XlFileFormat
    {
        xlOpenXMLWorkbook = 51,
        xlExcel8 = 56
    }

    public enum XlSaveAsAccessMode
    {
        xlNoChange = 1
    }

    public class Application
    {
        private readonly Workbooks workbooks = new Workbooks();

        public bool DisplayAlerts { get; set; }

        public Workbooks Workbooks
        {
            get { return workbooks; }
        }

        public Workbook ActiveWorkbook
        {
            get { return workbooks.Open.Count > 0 ? workbooks.Open[workbooks.Open.Count - 1] : null; }
        }

        /// <summary>Ends the program: every workbook still open is closed unsaved.</summary>
        public void Quit()
        {
            while (workbooks.Open.Count > 0)
            {
                workbooks.Open[0].Close(false, Type.Missing, Type.Missing);
            }
        }
    }

    public class ApplicationClass : Application
    {
    }

    public class Workbooks
    {
        internal readonly List<Workbook> Open = new List<Workbook>();

        /// <summary>A new workbook, which like Excel's holds one sheet.</summary>
        public Workbook Add(object Template)
        {
            Workbook book = new Workbook(this);
            Open.Add(book);
            return book;
        }
    }

    public class Workbook
    {
        private readonly Workbooks owner;
        private readonly XLWorkbook book = new XLWorkbook();

        internal Workbook(Workbooks owner)
        {
            this.owner = owner;
            book.Worksheets.Add("Sheet1");
            Worksheets = new Sheets(book);
        }

        public Sheets Worksheets { get; private set; }

        /// <summary>
        /// Writes the workbook to the path as given, whatever its extension: as an Excel 97-2003
        /// workbook for xlExcel8, else as xlsx.
        /// </summary>
        public void SaveAs(object Filename, object FileFormat, object Password, object WriteResPassword,
            object ReadOnlyRecommended, object CreateBackup, XlSaveAsAccessMode AccessMode,
            object ConflictResolution, object AddToMru, object TextCodepage, object TextVisualLayout, object Local)
        {
            using (FileStream stream = new FileStream((string)Filename, FileMode.Create))
            {
                if (XlFileFormat.xlExcel8.Equals(FileFormat)) SaveAsXls(stream);
                else book.SaveAs(stream);
            }
        }

        /// <summary>Copies every sheet's values and number formats into an Excel 97-2003 workbook.</summary>
        private void SaveAsXls(Stream stream)
        {
            HSSFWorkbook xls = new HSSFWorkbook();
            Dictionary<string, ICellStyle> styles = new Dictionary<string, ICellStyle>();
            foreach (IXLWorksheet sheet in book.Worksheets)
            {
                ISheet copy = xls.CreateSheet(sheet.Name);
                foreach (IXLCell cell in sheet.CellsUsed())
                {
                    IRow row = copy.GetRow(cell.Address.RowNumber - 1) ?? copy.CreateRow(cell.Address.RowNumber - 1);
                    ICell target = row.CreateCell(cell.Address.ColumnNumber - 1);
                    if (cell.DataType == XLDataType.Number) target.SetCellValue(cell.GetDouble());
                    else if (cell.DataType == XLDataType.DateTime) target.SetCellValue(cell.GetDateTime());
                    else target.SetCellValue(cell.GetString());
                    string format = cell.Style.NumberFormat.Format;
                    if (format == "") continue;
                    if (!styles.ContainsKey(format))
                    {
                        styles[format] = xls.CreateCellStyle();
                        styles[format].DataFormat = xls.CreateDataFormat().GetFormat(format);
                    }
                    target.CellStyle = styles[format];
                }
            }
            xls.Write(stream);
        }

        public void Close(object SaveChanges, object Filename, object RouteWorkbook)
        {
            owner.Open.Remove(this);
            book.Dispose();
        }
    }

    public class Sheets
    {
        private readonly XLWorkbook book;

        internal Sheets(XLWorkbook book)
        {
            this.book = book;
        }

        /// <summary>The sheet at a position counted from 1.</summary>
        public object this[object Index]
        {
            get { return new Worksheet(book.Worksheet(Convert.ToInt32(Index))); }
        }

        /// <summary>Adds a sheet after the sheet given as After, or else in front.</summary>
        public object Add(object Before, object After, object Count, object Type)
        {
            Worksheet after = After as Worksheet;
            int position = after != null ? after.Sheet.Position + 1 : 1;
            int number = book.Worksheets.Count + 1;
            while (book.Worksheets.Contains("Sheet" + number)) number++;
            return new Worksheet(book.Worksheets.Add("Sheet" + number, position));
        }
    }

    public class Worksheet
    {
        internal readonly IXLWorksheet Sheet;

        internal Worksheet(IXLWorksheet sheet)
        {
            Sheet = sheet;
        }

        public string Name
        {
            get { return Sheet.Name; }
            set { Sheet.Name = value; }
        }

        public Range Cells
        {
            get { return new Range(Sheet, 1, 1, Range.Extent.Cell); }
        }

        /// <summary>The range of the cell named by its A1 address; the writer names one cell.</summary>
        public Range get_Range(object Cell1, object Cell2)
        {
            IXLCell cell = Sheet.Cell((string)Cell1);
            return new Range(Sheet, cell.Address.RowNumber, cell.Address.ColumnNumber, Range.Extent.Cell);
        }
    }

    public class Range
    {
        internal enum Extent { Cell, Row, Column }

        private readonly IXLWorksheet sheet;
        private readonly int row;
        private readonly int column;
        private readonly Extent extent;

        internal Range(IXLWorksheet sheet, int row, int column, Extent extent)
        {
            this.sheet = sheet;
            this.row = row;
            this.column = column;
            this.extent = extent;
        }

        /// <summary>The cell at [row, column] counted from this range's first cell; setting it sets its value.</summary>
        public object this[object RowIndex, object ColumnIndex]
        {
            get { return new Range(sheet, row + Convert.ToInt32(RowIndex) - 1, column + Convert.ToInt32(ColumnIndex) - 1, Extent.Cell); }
            set { Write(sheet.Cell(row + Convert.ToInt32(RowIndex) - 1, column + Convert.ToInt32(ColumnIndex) - 1), value); }
        }

        public Range EntireRow
        {
            get { return new Range(sheet, row, 1, Extent.Row); }
        }

        public Range EntireColumn
        {
            get { return new Range(sheet, 1, column, Extent.Column); }
        }

        /// <summary>Inserts a row above this one (rows shift down) or a column before it (columns shift right).</summary>
        public object Insert(object Shift, object CopyOrigin)
        {
            if (extent == Extent.Column) sheet.Column(column).InsertColumnsBefore(1);
            else sheet.Row(row).InsertRowsAbove(1);
            return true;
        }

        /// <summary>Deletes this row (rows below shift up) or column (columns to the right shift left).</summary>
        public object Delete(object Shift)
        {
            if (extent == Extent.Column) sheet.Column(column).Delete();
            else sheet.Row(row).Delete();
            return true;
        }

        public object NumberFormat
        {
            get { return Style().NumberFormat.Format; }
            set { Style().NumberFormat.Format = (string)value; }
        }

        /// <summary>The value as Excel stores it: a date as its serial number, null for an empty cell.</summary>
        public object Value2
        {
            get
            {
                object value = get_Value(Type.Missing);
                if (value is DateTime) return ((DateTime)value).ToOADate();
                return value;
            }
        }

        /// <summary>A DateTime for a date, a double for a number, the text, or null for an empty cell.</summary>
        public object get_Value(object RangeValueDataType = null)
        {
            IXLCell cell = sheet.Cell(row, column);
            if (cell.IsEmpty()) return null;
            switch (cell.DataType)
            {
                case XLDataType.DateTime: return cell.GetDateTime();
                case XLDataType.Number: return cell.GetDouble();
                default: return cell.GetString();
            }
        }

        private IXLStyle Style()
        {
            if (extent == Extent.Column) return sheet.Column(column).Style;
            if (extent == Extent.Row) return sheet.Row(row).Style;
            return sheet.Cell(row, column).Style;
        }

        /// <summary>Stores a value as Excel does: a string that reads as a number as a number.</summary>
        private static void Write(IXLCell cell, object value)
        {
            double number;
            if (value == null || "".Equals(value))
                cell.Clear(XLClearOptions.Contents);
            else if (value is DateTime)
                cell.SetValue((DateTime)value);
            else if (value is string && !double.TryParse((string)value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                cell.SetValue((string)value);
            else
                cell.SetValue(Convert.ToDouble(value, CultureInfo.InvariantCulture));
        }
    }
}
