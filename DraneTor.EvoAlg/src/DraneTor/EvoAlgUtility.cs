/*
 * Static helpers: random extensions for Gaussian samples and uniform draws between two bounds,
 * clamping for ints and doubles, and Excel output through COM interop. ExportToExcel starts a
 * hidden Excel instance, writes one array, saves it and releases the COM objects in a finally
 * block. The WriteLine overloads share the static _row and _col cursor, so successive calls can
 * place blocks side by side; none of them advances _row.
 */
using Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using _Excel = Microsoft.Office.Interop.Excel;

namespace DraneTor
{
    public static class EvoAlgUtility
    {
        public static double NextGaussian(this Random r, double mean = 0, double stddev = 1)
        {
            // Subtracting from 1 maps [0,1) to (0,1], which keeps Math.Log(u1) finite; the
            // Box–Muller transform then turns the two uniforms into a standard normal value.
            double u1 = 1.0 - r.NextDouble(); //uniform(0,1] random doubles
            double u2 = 1.0 - r.NextDouble();
            double randStdNormal = Math.Sqrt(-2.0 * Math.Log(u1)) * Math.Sin(2.0 * Math.PI * u2); //random normal(0,1)
            double randNormal = mean + stddev * randStdNormal; //random normal(mean,stdDev^2)

            return randNormal;
        }
        /// <summary>
        /// Clamps v into [v0, v1]: Range(5, 0, 3) gives 3 and Range(-1, 0, 3) gives 0.
        /// </summary>
        public static double Range(double v, double v0, double v1)
        {
            return v > v0 ? (v < v1 ? v : v1) : v0;
        }
        public static int Range(int v, int v0, int v1)
        {
            return v > v0 ? (v < v1 ? v : v1) : v0;
        }

        /// <summary>
        /// Draws from [min, max) of the two bounds, which may come in either order: (7, 3) gives 3
        /// to 6. Equal bounds return that bound, since Next(0) is 0.
        /// </summary>
        public static int RandomInterval(this Random r, int i0, int i1)
        {
            return r.Next(Math.Abs(i0 - i1)) + Math.Min(i0, i1);
        }
        public static double RandomInterval(this Random r, double i0, double i1)
        {
            return r.NextDouble() * Math.Abs(i0 - i1) + Math.Min(i0, i1);
        }
        public static void ExportToExcel<T>(this T[] mat, string file,
            List<List<string>> colors = null, int startRow = 0, int startCol = 0) where T : IConvertible
        {
            // An empty array throws before any Excel process is started.
            if (mat.Length == 0) throw new Exception("The record is empty, nothing to write");
            _Excel.Application excelApp = null;
            _Excel.Workbook workBook = null;
            try
            {
                excelApp = new _Excel.Application();
                excelApp.Visible = false;
                excelApp.SheetsInNewWorkbook = 1;
                workBook = excelApp.Workbooks.Add(Type.Missing);
                _Worksheet workSheet = (_Worksheet)workBook.Sheets[1];
                for (int j = 0; j < mat.Length; j++)
                {
                    workSheet.Cells[startRow + j][startCol].Value2 = mat[j];
                }

                workBook.SaveAs(file);
                workBook.Close();
                excelApp.Quit();
            }
            finally
            {
                // These calls run even when SaveAs fails, so the COM references are still
                // released; ReleaseCOM skips a workbook left null by an earlier failure.
                ReleaseCOM(workBook);
                ReleaseCOM(excelApp);
            }
        }
        public static void ReleaseCOM(object obj)
        {
            if (obj != null) SafeCOM(() => Marshal.FinalReleaseComObject(obj));
        }

        /// <summary>
        /// Swallows any exception from the action, prints its message, then blocks on Console.Read
        /// until input arrives.
        /// </summary>
        public static void SafeCOM(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                Console.Read();
            }
        }
        /// <summary>
        /// Shared cursor for the WriteLine overloads; a title goes in the row above _row.
        /// </summary>
        public static int _row = 2, _col = 0, chartStartRow = 37;
        public static int _span = 12;

        public static void WriteLine(this double[] arr, _Excel._Worksheet worksheet, bool title = false, string tag = "", int span = 0)
        {
            if (title)
            {
                worksheet.Cells[_row - 1][_col] = tag;
                Font font = worksheet.Cells[_row - 1][_col].Font;
                font.Bold = true;
            }
            for (int i = 0; i < arr.Length; i++)
            {
                worksheet.Cells[_row][_col + i] = arr[i];
            }
            // Any nonzero span moves the cursor by the fixed _span of 12 columns, not by span
            // itself; zero leaves the cursor in place.
            _col += span == 0 ? 0 : _span;
        }
        public static void WriteLine(this int[] arr, _Excel._Worksheet worksheet, bool title = false, string tag = "", int span = 0)
        {
            if (title)
            {
                worksheet.Cells[_row - 1][_col] = tag;
                Font font = worksheet.Cells[_row - 1][_col].Font;
                font.Bold = true;
            }
            for (int i = 0; i < arr.Length; i++)
            {
                worksheet.Cells[_row][_col + i] = arr[i];
            }
            _col += span == 0 ? 0 : _span;
        }
        public static void WriteLine(this int arr, _Excel._Worksheet worksheet, bool title = false, string tag = "", int span = 0)
        {
            if (title)
            {
                worksheet.Cells[_row - 1][_col] = tag;
                Font font = worksheet.Cells[_row - 1][_col].Font;
                font.Bold = true;
            }
            worksheet.Cells[_row][_col] = arr;
            _col += span == 0 ? 0 : _span;
        }

        public static void FillDownToRow(this Range range, int toRow)
        {
            // range.Cells[toRow, 1] counts from the range's own top-left cell, so toRow is
            // relative to the range, not a sheet row number.
            range.AutoFill(range.Worksheet.Range[range.Cells[1, 1], range.Cells[toRow, 1]], XlAutoFillType.xlFillDefault);
        }

        public static void FillRightToCol(this Range range, int toCol)
        {
            range.AutoFill(range.Worksheet.Range[range.Cells[1, 1], range.Cells[1, toCol]], XlAutoFillType.xlFillDefault);
        }
    }
}
