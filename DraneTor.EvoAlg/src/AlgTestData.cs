/*
 * Runs an evolutionary algorithm many times on one problem and keeps a table of per-run results.
 * It also keeps the median, mean and sample standard deviation of each run's final best fitness.
 * Get drives the runs and fills the table and the statistics. ToString prints the table as text,
 * and WriteExcel copies it into an Excel worksheet through Office interop, adding summary formulas
 * beneath it. Row 0 of the table is a header and each later row is one run.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Excel;

namespace DraneTor.EvoAlg
{
    /// <summary>
    /// Get is the method that fills every field; an instance built directly with new has alg and
    /// data still null.
    /// </summary>
    public class AlgTestData<P, S, R, e> where P : IProblem<S, R>
                                    where S : class, ISolution<R>, new()
                                    where R : IVector<e>
    {
        private EAlg<P, S, R, e> alg;
        /// <summary>
        /// Row 0 holds headers (the budget, or the checkpoint positions) and row i + 1 holds run i;
        /// the last filled column of each run row is the count the solver returned through its out
        /// parameter.
        /// </summary>
        private object[,] data;

        /// <summary>
        /// Statistics over the final best Fit of each run; std divides by runs - 1, the sample
        /// form.
        /// </summary>
        private double median;
        private double meanBest;
        private double std;

        public EAlg<P, S, R, e> Algorithm
        {
            get
            { return alg; }
        }

        public object[,] Data
        {
            get
            { return data; }
        }

        public double Median
        {
            get
            { return median; }
        }
        public double MeanBest
        {
            get
            { return meanBest; }
        }
        public double Std
        {
            get
            { return std; }
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(alg.Name);
            // Run rows lose their trailing space and end in "ms", so their last value reads as a
            // time; the header row keeps its trailing space.
            for(var y = 0; y < data.GetLength(0); y++)
            {
                for (var x = 0; x < data.GetLength(1); x++)
                {
                    sb.Append(data[y, x]);
                    sb.Append(' ');
                }
                if(y > 0)
                {
                    sb.Remove(sb.Length - 1, 1);
                    sb.AppendLine("ms");
                }
                else
                    sb.AppendLine();
            }
            sb.Append("Median:"); sb.Append(median.ToString()); sb.Append(" Mean best:"); sb.Append(meanBest); sb.Append(" Std:"); sb.AppendLine(std.ToString());
            return sb.ToString();
        }

        public void WriteExcel(Worksheet sheet)
        {
            sheet.get_Range("A1").Value2 = alg.Name;
            // row counts the header row too, so run data sits in sheet rows 2..row and the summary
            // rows start at row + 1.
            int row = data.GetLength(0);
            int col = data.GetLength(1);
            string colEnd, colLast;

            // The table is written from column B, so its last column has number col + 1 (colEnd).
            // The column before it, number col, is colLast, which holds each run's final best or
            // last checkpoint. Example: col = 2 gives colEnd "C" and colLast "B".
            if (col < 26)
            {
                colEnd = ((char)(65 + col)).ToString();
                colLast = ((char)(65 + col - 1)).ToString();
            }
            else
            {
                // Two-letter names for column numbers col + 1 and col (26 is "Z"). For example,
                // col = 30 gives (30 / 26 = 1 → 'A') and (30 % 26 = 4 → 'E'), so "AE", and "AD".
                colEnd = string.Format("{0}{1}", (char)(64 + col / 26), (char)(65 + col % 26));
                if (col > 26)
                    colLast = string.Format("{0}{1}", (char)(64 + (col - 1) / 26), (char)(65 + (col - 1) % 26));
                else
                    colLast = "Z";
            }
            
            sheet.get_Range("A2").Value2 = "r1";
            // Excel autofill increments the trailing number, labelling the run rows r1, r2 and
            // onward down to sheet row row.
            sheet.get_Range("A2").AutoFill(sheet.get_Range("A2:A" + row), XlAutoFillType.xlFillDefault);
            string range = string.Format("B1:{1}{0}", row, colEnd);
            // B1 through colEnd on row row spans exactly data's row and column counts, so the
            // array lands cell for cell.
            sheet.get_Range(range).Value2 = data;

            sheet.get_Range("A" + (row + 1)).Value2 = "median";
            // The formula is entered once in column B, and FillRight copies it across to colEnd
            // with the column reference shifted, giving each column its own median.
            sheet.get_Range("B" + (row + 1)).Formula = string.Format("=MEDIAN(B2:B{0})", row);
            range = string.Format("B{0}:{1}{0}", row + 1, colEnd);
            sheet.get_Range(range).FillRight();

            sheet.get_Range("A" + (row + 2)).Value2 = "mean";
            sheet.get_Range("B" + (row + 2)).Formula = string.Format("=AVERAGE(B2:B{0})", row);
            range = string.Format("B{0}:{1}{0}", row + 2, colEnd);
            sheet.get_Range(range).FillRight();

            // if less than Excel 2010
            range = string.Format("{1}{0}", row + 3, colLast);
            // Standard deviation, max and min are written only in colLast, on rows row + 3 to row
            // + 5.
            if (double.Parse(sheet.Application.Version) <= 12)
                sheet.get_Range(range).Formula = string.Format("=STDEV({1}2:{1}{0})", row, colLast);
            else
                sheet.get_Range(range).Formula = string.Format("=STDEV.S({1}2:{1}{0})", row, colLast);
            range = string.Format("{1}{0}", row + 4, colLast);
            sheet.get_Range(range).Formula = string.Format("=MAX({1}2:{1}{0})", row, colLast);
            range = string.Format("{1}{0}", row + 5, colLast);
            sheet.get_Range(range).Formula = string.Format("=MIN({1}2:{1}{0})", row, colLast);
            range = string.Format("{0}:{0}", row + 1);
            // Bolds the whole median row of the sheet.
            sheet.get_Range(range).Font.Bold = true;
            range = string.Format("{2}{0}:{2}{1}", row + 1, row + 5, colLast);
            // Scientific number format for the five summary cells in colLast.
            sheet.get_Range(range).NumberFormat = "0.00E+00";
        }

        /// <summary>
        /// `upper` is an iteration budget, or an evaluation budget when byNfe is set. With interval
        /// 0, each row holds the final best and `num`, the run's time in ms. Otherwise each row
        /// holds checkpoint samples, then `num` in the column after them. Example: upper = 100 and
        /// interval = 10 give 12 columns, with headers 0..100 over the first 11.
        /// </summary>
        public static AlgTestData<P, S, R, e> Get(EAlg<P, S, R, e> alg, P problem, SolutionFactory<P, S, R> factory, 
                                        int runs, int upper, int interval = 10, bool byNfe = false)
        {
            AlgTestData<P, S, R, e> testdata = new AlgTestData<P, S, R, e>();
            testdata.alg = alg;
            // The same algorithm object serves every run, so its Problem and Factory are set once
            // here.
            alg.Problem = problem;
            alg.Factory = factory;

            double[] best = new double[runs];
            long num;
            S bests;
            if (interval == 0)
            {
                // Two columns per run: final best, then num; only the header cell [0, 0] is
                // filled.
                testdata.data = new object[runs + 1, 2];
                testdata.data[0, 0] = upper;
                for (int i = 0; i < runs; i++)
                {
                    // SetParameters runs before each solve and Reset after it, so each run starts
                    // with cleared best, counters and link matrix and a fresh clock-seeded Random.
                    alg.SetParameters();

                    if (!byNfe)
                        bests = alg.Solve(upper, out num);
                    else
                        bests = alg.SolveF(upper, out num);

                    best[i] = bests.Fit;
                    testdata.data[i + 1, 0] = best[i];
                    testdata.data[i + 1, 1] = num;
                    testdata.meanBest += best[i];

                    alg.Reset();
                }
            }
            else
            {
                testdata.data = new object[runs + 1, upper / interval + 2];
                int c;
                List<double> data;
                for (int i = 0; i < testdata.data.GetLength(1) - 1; i++)
                    testdata.data[0, i] = i * interval;
                for (int i = 0; i < runs; i++)
                {
                    alg.SetParameters();

                    if (!byNfe)
                        bests = alg.SolveAndWatch(upper, out num, out data, interval);
                    else
                        bests = alg.SolveFAndWatch(upper, 1e-8, out num, out data, interval);

                    best[i] = bests.Fit;
                    testdata.meanBest += best[i];

                    // The samples fill columns 0 to Count - 1 and num goes into the next column,
                    // Count.
                    for (c = 0; c < data.Count; c++)
                        testdata.data[i + 1, c] = data[c];
                    testdata.data[i + 1, c] = num;

                    alg.Reset();
                }
            }
            testdata.meanBest /= runs;
            for (int i = 0; i < runs; i++)
            {
                testdata.std += (best[i] - testdata.meanBest) * (best[i] - testdata.meanBest);
            }
            testdata.std = Math.Sqrt(testdata.std / (runs - 1));

            // Sorted ascending for the median. Example: runs = 4 averages best[1] and best[2], and
            // runs = 5 takes best[2].
            best = best.OrderBy(v => v).ToArray();
            if (runs % 2 == 0)
            {
                testdata.median = (best[runs / 2] + best[runs / 2 - 1]) / 2;
            }
            else
            {
                testdata.median = best[(runs - 1) / 2];
            }
            return testdata;

        }

    }

}
