// Stand-in for the spreadsheet program's automation interface (Microsoft.Office.Interop.Excel), with only the
// members the spreadsheet parser calls. It does the work in process on the NPOI package: .xls (BIFF8) and
// .xlsx/.xlsm (Office Open XML) workbooks are read and written; .xlsb is not supported and fails to open.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Office.Core;
using NPOI.SS.UserModel;
using NPOI.SS.Util;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlPlatform
    {
        xlMacintosh = 1,
        xlWindows = 2,
        xlMSDOS = 3,
    }

    /// <summary>The spreadsheet program: its open workbooks.</summary>
    public class Application
    {
        readonly Workbooks _workbooks = new Workbooks();

        public bool Visible { get; set; }

        public LanguageSettings LanguageSettings { get; } = new LanguageSettings();

        public Workbooks Workbooks => _workbooks;

        /// <summary>Ends the program: workbooks still open are closed without saving.</summary>
        public void Quit()
        {
            foreach (Workbook workbook in _workbooks.OpenBooks.ToArray())
                workbook.Close(false, "", false);
        }
    }

    public class ApplicationClass : Application
    {
    }

    public class Workbooks
    {
        internal List<Workbook> OpenBooks { get; } = new List<Workbook>();

        /// <summary>Opens the workbook file (.xls, .xlsx or .xlsm); the other arguments of the automation call
        /// (links, passwords, platform, ...) have no meaning here.</summary>
        public Workbook Open(object Filename, object UpdateLinks, object ReadOnly, object Format, object Password,
            object WriteResPassword, object IgnoreReadOnlyRecommended, object Origin, object Delimiter, object Editable,
            object Notify, object Converter, object AddToMru, object Local, object CorruptLoad)
        {
            string path = Path.GetFullPath((string)Filename);
            IWorkbook book;
            using (MemoryStream stream = new MemoryStream(File.ReadAllBytes(path)))
                book = WorkbookFactory.Create(stream);
            Workbook workbook = new Workbook(this, book, path, Convert.ToBoolean(ReadOnly));
            OpenBooks.Add(workbook);
            return workbook;
        }
    }

    public class Workbook
    {
        readonly Workbooks _owner;
        readonly bool _readOnly;

        internal Workbook(Workbooks owner, IWorkbook book, string path, bool readOnly)
        {
            _owner = owner;
            Book = book;
            FullName = path;
            _readOnly = readOnly;
            Worksheets = new Sheets(this);
        }

        internal IWorkbook Book { get; }

        public string FullName { get; }

        public Sheets Worksheets { get; }

        /// <summary>Writes the workbook back to its file.</summary>
        public void Save()
        {
            if (_readOnly)
                throw new IOException(FullName + " is open read-only");
            using (MemoryStream stream = new MemoryStream())
            {
                Book.Write(stream, true);
                File.WriteAllBytes(FullName, stream.ToArray());
            }
        }

        public void Close(object SaveChanges, object Filename, object RouteWorkbook)
        {
            if (!_owner.OpenBooks.Contains(this))
                return;
            if (SaveChanges is bool && (bool)SaveChanges)
                Save();
            _owner.OpenBooks.Remove(this);
            Book.Close();
        }
    }

    /// <summary>The worksheets of a workbook, by name or 1-based number.</summary>
    public class Sheets
    {
        readonly Workbook _workbook;

        internal Sheets(Workbook workbook)
        {
            _workbook = workbook;
        }

        public object this[object Index]
        {
            get
            {
                ISheet sheet = Index is string
                    ? _workbook.Book.GetSheet((string)Index)
                    : _workbook.Book.GetSheetAt(Convert.ToInt32(Index) - 1);
                if (sheet == null)
                    throw new ArgumentException("No worksheet " + Index);
                return new Worksheet(_workbook, sheet);
            }
        }
    }

    public class Worksheet
    {
        internal Worksheet(Workbook workbook, ISheet sheet)
        {
            Workbook = workbook;
            Sheet = sheet;
        }

        internal Workbook Workbook { get; }
        internal ISheet Sheet { get; }

        /// <summary>All cells of the sheet, addressed by 1-based row and column.</summary>
        public Range Cells => new Range(this, 0, 0, Workbook.Book.SpreadsheetVersion.LastRowIndex, Workbook.Book.SpreadsheetVersion.LastColumnIndex);

        /// <summary>The cells from Cell1 to Cell2, each an A1 reference such as "C7".</summary>
        public Range get_Range(object Cell1, object Cell2)
        {
            CellReference first = Reference(Cell1);
            CellReference last = Cell2 == null ? first : Reference(Cell2);
            return new Range(this, Math.Min(first.Row, last.Row), Math.Min(first.Col, last.Col), Math.Max(first.Row, last.Row), Math.Max(first.Col, last.Col));
        }

        static CellReference Reference(object cell)
        {
            string text = Convert.ToString(cell, CultureInfo.InvariantCulture);
            if (!Regex.IsMatch(text, "^\\$?[A-Za-z]{1,3}\\$?[0-9]+$"))
                throw new ArgumentException("Not a cell reference: " + text);
            return new CellReference(text.ToUpperInvariant());
        }
    }

    /// <summary>A rectangle of cells (0-based bounds inside).</summary>
    public class Range
    {
        readonly Worksheet _sheet;
        readonly int _row1, _col1, _row2, _col2;

        internal Range(Worksheet sheet, int row1, int col1, int row2, int col2)
        {
            _sheet = sheet;
            _row1 = row1;
            _col1 = col1;
            _row2 = row2;
            _col2 = col2;
        }

        public int Count => (_row2 - _row1 + 1) * (_col2 - _col1 + 1);

        /// <summary>The merged area the first cell belongs to, else the cell itself.</summary>
        public Range MergeArea
        {
            get
            {
                for (int i = 0; i < _sheet.Sheet.NumMergedRegions; i++)
                {
                    CellRangeAddress region = _sheet.Sheet.GetMergedRegion(i);
                    if (region.IsInRange(_row1, _col1))
                        return new Range(_sheet, region.FirstRow, region.FirstColumn, region.LastRow, region.LastColumn);
                }
                return new Range(_sheet, _row1, _col1, _row1, _col1);
            }
        }

        ICell FirstCell => _sheet.Sheet.GetRow(_row1)?.GetCell(_col1);

        /// <summary>The first cell's value: a double for numbers and dates, a string, a bool, an error code, or
        /// null for an empty cell; a formula gives its last calculated result.</summary>
        public object Value2
        {
            get
            {
                ICell cell = FirstCell;
                if (cell == null)
                    return null;
                CellType type = cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType;
                switch (type)
                {
                    case CellType.Numeric:
                        return cell.NumericCellValue;
                    case CellType.String:
                        string text = cell.StringCellValue;
                        return text.Length == 0 && cell.CellType != CellType.Formula ? null : text;
                    case CellType.Boolean:
                        return cell.BooleanCellValue;
                    case CellType.Error:
                        return (int)cell.ErrorCellValue;
                    default:
                        return null;
                }
            }
        }

        /// <summary>The first cell's value as it is shown, formatted with its number format in the thread's
        /// culture ("" for an empty cell).</summary>
        public object Text
        {
            get
            {
                ICell cell = FirstCell;
                if (cell == null)
                    return "";
                DataFormatter formatter = new DataFormatter(CultureInfo.CurrentCulture);
                if (cell.CellType != CellType.Formula)
                    return formatter.FormatCellValue(cell);
                switch (cell.CachedFormulaResultType)
                {
                    case CellType.Numeric:
                        return formatter.FormatRawCellContents(cell.NumericCellValue, cell.CellStyle.DataFormat, cell.CellStyle.GetDataFormatString());
                    case CellType.String:
                        return cell.StringCellValue;
                    case CellType.Boolean:
                        return cell.BooleanCellValue ? "TRUE" : "FALSE";
                    case CellType.Error:
                        return FormulaError.ForInt(cell.ErrorCellValue).String;
                    default:
                        return "";
                }
            }
        }

        /// <summary>Sets the value of the cell at a 1-based row and column inside the range, read as typed in:
        /// a leading apostrophe keeps the rest as text, a leading '=' makes a formula, a number in the thread's
        /// culture a number, "" empties the cell; anything else is text.</summary>
        public object this[object RowIndex, object ColumnIndex]
        {
            set
            {
                int row = _row1 + Convert.ToInt32(RowIndex) - 1;
                int col = _col1 + Convert.ToInt32(ColumnIndex) - 1;
                IRow sheetRow = _sheet.Sheet.GetRow(row) ?? _sheet.Sheet.CreateRow(row);
                ICell cell = sheetRow.GetCell(col) ?? sheetRow.CreateCell(col);
                string text = Convert.ToString(value, CultureInfo.CurrentCulture) ?? "";
                double number;
                if (text.StartsWith("'"))
                    cell.SetCellValue(text.Substring(1));
                else if (text.StartsWith("=") && text.Length > 1)
                    cell.SetCellFormula(text.Substring(1));
                else if (text.Length == 0)
                    cell.SetBlank();
                else if (double.TryParse(text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out number))
                    cell.SetCellValue(number);
                else
                    cell.SetCellValue(text);
            }
        }
    }
}
