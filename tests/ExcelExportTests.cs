/*
 * Drives Excel through COM interop to write the result of a short differential-evolution run, then
 * reads the saved workbook back with ClosedXML and checks its cells, formulas and styles. Export
 * is the one path into the workbook: it runs AlgTestData.Get, has WriteExcel fill the only sheet,
 * saves the book to a unique temporary file, closes Excel, and reopens the file. The two tests
 * call it with different run counts and sampling intervals. Between them they pin down where the
 * run rows, the header values and the summary rows land.
 */
using System;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using DraneTor.EvoAlg;
using DraneTor.EvoAlg.DE;
using Microsoft.Office.Interop.Excel;
using Xunit;

namespace ScientificComputing.Tests
{
    using NumSol = VecSolution<Vector, double>;

    public class ExcelExportTests
    {
        /// <summary>
        /// A run of Get on a small numeric problem, written by WriteExcel into a workbook that is
        /// saved as the export buttons save it, and opened again.
        /// </summary>
        static IXLWorksheet Export(int runs, int upper, int interval, out AlgTestData<NumOptProblem<NumSol>, NumSol, Vector, double> data)
        {
            // The objective is the squared distance from 0.5 in each of 3 coordinates, so a point
            // at (0.5, 0.5, 0.5) scores 0.
            var problem = new NumOptProblem<NumSol>(x => x.Sum(v => (v - 0.5) * (v - 0.5)), 3);
            data = AlgTestData<NumOptProblem<NumSol>, NumSol, Vector, double>.Get(new Num_DEAlg<NumSol>(), problem,
                new VectorSolutionFactory<NumOptProblem<NumSol>, NumSol>(problem), runs, upper, interval);
            var excel = new Application();
            // With a single sheet in the new book, Sheets[1] is the only sheet WriteExcel fills
            // and the only one the reopened file can hold.
            excel.SheetsInNewWorkbook = 1;
            var book = excel.Workbooks.Add(Type.Missing);
            data.WriteExcel((Worksheet)book.Sheets[1]);
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");
            book.SaveAs(file);
            book.Close();
            excel.Quit();
            var sheet = new XLWorkbook(file).Worksheet(1);
            File.Delete(file);
            return sheet;
        }

        [Fact]
        public void WritesTheRunsAndTheirSummaryFormulas()
        {
            // Three runs, upper 5 and interval 0 give one sample column. B1 holds the header 5,
            // rows 2 to 4 hold runs r1 to r3 with their best in B and their time in C, and the
            // summary starts at row 5, which is runs plus 2.
            var sheet = Export(3, 5, 0, out var data);
            Assert.Equal("DE", sheet.Cell("A1").GetText());
            Assert.Equal(new[] { "r1", "r2", "r3" }, new[] { "A2", "A3", "A4" }.Select(a => sheet.Cell(a).GetText()));
            Assert.Equal(5, sheet.Cell("B1").GetDouble());
            for (int run = 1; run <= 3; run++)
            {
                // A saved cell keeps 15 significant digits.
                Assert.Equal((double)data.Data[run, 0], sheet.Cell(run + 1, 2).GetDouble(), 1e-12 * (double)data.Data[run, 0]);
                Assert.Equal((long)data.Data[run, 1], sheet.Cell(run + 1, 3).GetDouble());
            }
            Assert.Equal("median", sheet.Cell("A5").GetText());
            Assert.Equal("MEDIAN(B2:B4)", sheet.Cell("B5").FormulaA1);
            Assert.Equal("MEDIAN(C2:C4)", sheet.Cell("C5").FormulaA1);
            Assert.Equal("AVERAGE(C2:C4)", sheet.Cell("C6").FormulaA1);
            // A saved file may store STDEV.S with a function prefix in front of its name, so only
            // the end of the formula is compared.
            Assert.EndsWith("STDEV.S(B2:B4)", sheet.Cell("B7").FormulaA1);
            Assert.Equal("MAX(B2:B4)", sheet.Cell("B8").FormulaA1);
            Assert.Equal("MIN(B2:B4)", sheet.Cell("B9").FormulaA1);
            Assert.True(sheet.Cell("C5").Style.Font.Bold);
            // B9 is the MIN row of the best column, and it must carry both the bold summary style
            // and a scientific number format.
            Assert.Equal("0.00E+00", sheet.Cell("B9").Style.NumberFormat.Format);
        }

        [Fact]
        public void PutsTheStatisticsUnderTheLastProgressColumn()
        {
            // 26 samples (iterations 0..25) and the time: columns B to AB.
            var sheet = Export(2, 25, 1, out var data);
            // With two runs the summary starts at row 4, one row higher than with three runs.
            // AVERAGE of the time column is then on row 5, STDEV.S on row 6, MAX on row 7 and MIN
            // on row 8. The last sample of run 2, Data[2,25], sits in AA3, and its time,
            // Data[2,26], sits in AB3.
            Assert.Equal(25, sheet.Cell("AA1").GetDouble());
            Assert.True(sheet.Cell("AB1").IsEmpty());
            Assert.Equal((double)data.Data[2, 25], sheet.Cell("AA3").GetDouble(), 1e-12 * (double)data.Data[2, 25]);
            Assert.Equal((long)data.Data[2, 26], sheet.Cell("AB3").GetDouble());
            Assert.Equal("AVERAGE(AB2:AB3)", sheet.Cell("AB5").FormulaA1);
            Assert.EndsWith("STDEV.S(AA2:AA3)", sheet.Cell("AA6").FormulaA1);
            Assert.Equal("MAX(AA2:AA3)", sheet.Cell("AA7").FormulaA1);
            Assert.Equal("MIN(AA2:AA3)", sheet.Cell("AA8").FormulaA1);
        }
    }
}
