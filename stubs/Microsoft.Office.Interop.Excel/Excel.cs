// Stand-in for Excel's interop assembly (Microsoft.Office.Interop.Excel), which no registry here
// serves and whose Excel is on no machine: only the members that this project calls. It holds a
// workbook of cells and saves it as a real .xlsx through ClosedXML.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlAutoFillType
    {
        xlFillDefault = 0
    }

    public class Application
    {
        private readonly List<Workbook> open = new List<Workbook>();

        public bool Visible { get; set; }
        public int SheetsInNewWorkbook { get; set; } = 1;
        public Workbooks Workbooks { get { return new Workbooks(this); } }
        /// <summary>
        /// A fixed version string in this stub; the interop property reports the installed Excel's
        /// version.
        /// </summary>
        public string Version { get { return "16.0"; } }

        internal Workbook Add()
        {
            var workbook = new Workbook(this, SheetsInNewWorkbook);
            open.Add(workbook);
            return workbook;
        }

        internal void Closed(Workbook workbook)
        {
            open.Remove(workbook);
        }

        public void Quit()
        {
            foreach (var workbook in open.ToArray())
                workbook.Close();
        }
    }

    public class Workbooks
    {
        private readonly Application application;

        internal Workbooks(Application application)
        {
            this.application = application;
        }

        /// <summary>
        /// Template is ignored in this stub, so every workbook starts with SheetsInNewWorkbook
        /// blank sheets; real Excel builds the workbook from a template file or type when one is
        /// passed.
        /// </summary>
        public Workbook Add(object Template)
        {
            return application.Add();
        }
    }

    public class Workbook
    {
        private readonly Application application;
        private readonly XLWorkbook book = new XLWorkbook();

        public Sheets Sheets { get; }

        internal Workbook(Application application, int sheets)
        {
            this.application = application;
            var list = new List<Worksheet>();
            for (int i = 1; i <= sheets; i++)
                list.Add(new Worksheet(application, book.AddWorksheet("Sheet" + i)));
            Sheets = new Sheets(list);
        }

        public void SaveAs(object Filename)
        {
            book.SaveAs((string)Filename);
        }

        public void Close()
        {
            book.Dispose();
            application.Closed(this);
        }
    }

    public class Sheets
    {
        private readonly List<Worksheet> sheets;

        internal Sheets(List<Worksheet> sheets)
        {
            this.sheets = sheets;
        }

        /// <summary>
        /// One-based, as in Excel.
        /// </summary>
        public object this[object Index]
        {
            // Only a one-based number works in this stub; Excel's Sheets also accepts a sheet
            // name, which here fails in Convert.ToInt32.
            get { return sheets[Convert.ToInt32(Index) - 1]; }
        }
    }

    public class _Worksheet
    {
        internal const int MaxRows = 1048576, MaxColumns = 16384;
        internal readonly IXLWorksheet Sheet;

        public Application Application { get; }
        public Range Cells { get { return new Range(this, 1, 1, MaxRows, MaxColumns); } }
        public WorksheetRange Range { get { return new WorksheetRange(this); } }

        internal _Worksheet(Application application, IXLWorksheet sheet)
        {
            Application = application;
            Sheet = sheet;
        }

        /// <summary>
        /// An A1 address ("A1", "B1:C11", "12:12"), or the box spanning two cells or ranges.
        /// </summary>
        public Range get_Range(object Cell1, object Cell2 = null)
        {
            Range first = Cell1 as Range ?? Of(Sheet.Range((string)Cell1));
            if (Cell2 == null) return first;
            Range second = Cell2 as Range ?? Of(Sheet.Range((string)Cell2));
            return new Range(this, Math.Min(first.Row, second.Row), Math.Min(first.Column, second.Column),
                Math.Max(first.LastRow, second.LastRow), Math.Max(first.LastColumn, second.LastColumn));
        }

        private Range Of(IXLRange range)
        {
            var address = range.RangeAddress;
            return new Range(this, address.FirstAddress.RowNumber, address.FirstAddress.ColumnNumber,
                address.LastAddress.RowNumber, address.LastAddress.ColumnNumber);
        }
    }

    public class Worksheet : _Worksheet
    {
        internal Worksheet(Application application, IXLWorksheet sheet) : base(application, sheet) { }
    }

    /// <summary>
    /// The indexed property Worksheet.Range[Cell1, Cell2].
    /// </summary>
    public class WorksheetRange
    {
        private readonly _Worksheet sheet;

        internal WorksheetRange(_Worksheet sheet)
        {
            this.sheet = sheet;
        }

        public Range this[object Cell1, object Cell2 = null]
        {
            get { return sheet.get_Range(Cell1, Cell2); }
        }
    }

    public class Range
    {
        private static readonly Regex Series = new Regex(@"^(.*?)(\d+)$");
        private readonly _Worksheet sheet;
        internal readonly int Row, Column, LastRow, LastColumn;

        internal Range(_Worksheet sheet, int row, int column, int lastRow, int lastColumn)
        {
            this.sheet = sheet;
            Row = row;
            Column = column;
            LastRow = lastRow;
            LastColumn = lastColumn;
        }

        public Worksheet Worksheet { get { return (Worksheet)sheet; } }
        public Range Cells { get { return this; } }
        public Font Font { get { return new Font(XL.Style.Font); } }

        private IXLRange XL { get { return sheet.Sheet.Range(Row, Column, LastRow, LastColumn); } }

        /// <summary>
        /// Item(row, column) counts from this range's top left cell, from 1. Item(n) alone counts
        /// across the range's columns, then down; past a one-column range it goes on down.
        /// </summary>
        public dynamic this[object RowIndex, object ColumnIndex = null]
        {
            get
            {
                int r = Convert.ToInt32(RowIndex) - 1, c;
                if (ColumnIndex != null)
                    c = Convert.ToInt32(ColumnIndex) - 1;
                else
                {
                    int width = LastColumn - Column + 1;
                    c = ((r % width) + width) % width;
                    r = (r - c) / width;
                }
                return new Range(sheet, Row + r, Column + c, Row + r, Column + c);
            }
            set { ((Range)this[RowIndex, ColumnIndex]).Value2 = value; }
        }

        /// <summary>
        /// A single value goes into every cell; a two-dimensional array fills the block from the
        /// top left cell.
        /// </summary>
        public object Value2
        {
            // The whole array is written from the top left cell whatever this range's size; Excel
            // fills exactly the range, dropping extra elements and writing #N/A where the array is
            // smaller.
            set
            {
                var block = value as Array;
                if (block != null && block.Rank == 2)
                {
                    for (int r = 0; r < block.GetLength(0); r++)
                        for (int c = 0; c < block.GetLength(1); c++)
                            sheet.Sheet.Cell(Row + r, Column + c).Value =
                                XLCellValue.FromObject(block.GetValue(r + block.GetLowerBound(0), c + block.GetLowerBound(1)));
                }
                else
                    XL.Value = XLCellValue.FromObject(value);
            }
        }

        public object Formula
        {
            set { XL.FormulaA1 = (string)value; }
        }

        public object NumberFormat
        {
            set { XL.Style.NumberFormat.Format = (string)value; }
        }

        /// <summary>
        /// Copies each row's first cell into the rest of the row; relative references move along.
        /// </summary>
        public object FillRight()
        {
            for (int r = Row; r <= LastRow; r++)
                for (int c = Column + 1; c <= LastColumn; c++)
                    Copy(sheet.Sheet.Cell(r, Column), sheet.Sheet.Cell(r, c), 0);
            return true;
        }

        /// <summary>
        /// Fills Destination from this range's first cell: formulas are copied with their relative
        /// references moved, a text ending in a number goes on as a series (r1, r2, ...), any other
        /// value is copied.
        /// </summary>
        public object AutoFill(Range Destination, XlAutoFillType Type = XlAutoFillType.xlFillDefault)
        {
            var source = sheet.Sheet.Cell(Row, Column);
            for (int r = Destination.Row; r <= Destination.LastRow; r++)
                for (int c = Destination.Column; c <= Destination.LastColumn; c++)
                    if (r != Row || c != Column)
                        Copy(source, sheet.Sheet.Cell(r, c), r - Row + c - Column);
            return true;
        }

        private static void Copy(IXLCell source, IXLCell target, int step)
        {
            Match series;
            if (source.HasFormula)
                target.FormulaR1C1 = source.FormulaR1C1;
            else if (step != 0 && source.Value.IsText && (series = Series.Match(source.Value.GetText())).Success)
                target.Value = series.Groups[1].Value + (long.Parse(series.Groups[2].Value) + step);
            else
                target.Value = source.Value;
        }
    }

    public class Font
    {
        private readonly IXLFont font;

        internal Font(IXLFont font)
        {
            this.font = font;
        }

        public object Bold
        {
            set { font.Bold = (bool)value; }
        }
    }
}
