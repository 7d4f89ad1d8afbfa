/*
 * Builds a fixed catalogue of seventeen warehouse routing problems for testing. P01 comes from
 * inline arrays of start points, shelf coordinates and per-shelf demands. Every other problem
 * reads a shared start-point file chosen by vehicle count (5, 8 or 10 rows), plus its own demand
 * and shelf files. Three readers share one format: they skip to the NODE_COORD_SECTION line, then
 * read a fixed number of space-separated rows. Each file-backed problem is cached in its own
 * static field, and the Problems array collects all seventeen in order during static
 * initialisation, which depends on the order in which the fields are declared.
 */
using System;
using System.IO;

namespace WarehouseRouting
{
    /// <summary>
    /// Benchmark set P01 to P17; P01 is built inline, and the rest are loaded from files under lib
    /// on first access.
    /// </summary>
    class TestProblems
    {

        /// <summary>
        /// Start points for P01. Its two entries match the vehicle count of 2 passed as the sixth
        /// constructor argument, and every problem below also pairs that argument with the length
        /// of its start array.
        /// </summary>
        private static LocationD[] _Pbs01 =
        {
            new LocationD(0,0),
            new LocationD(0,1)
        };

        /// <summary>
        /// Shelf positions for P01. These arrays must stay declared above P01, because static
        /// fields initialise in text order and P01 would otherwise be built from null arrays.
        /// </summary>
        private static LocationD[] _ShelvesData01 =
        {
            new LocationD(6,4),
            new LocationD(5,4),
            new LocationD(4,6),
            new LocationD(6,6),
            new LocationD(7,1),
            new LocationD(8,1),
            new LocationD(7,6),
            new LocationD(4,4),
            new LocationD(3,1),
            new LocationD(1,5),
            new LocationD(1,6),
            new LocationD(4,3),
            new LocationD(2,2),
            new LocationD(5,1),
            new LocationD(2,5)
        };

        /// <summary>
        /// There is one demand per entry of _ShelvesData01, in the same order.
        /// </summary>
        private static int[] _demandsData01 =
        {
            5,  2,  4,  3,  4,  7,  6,  4,  6, 2, 6, 3, 6, 5, 6
        };

        /// <summary>
        /// The problem sizes of 8 by 6 cover every shelf in _ShelvesData01, whose X values fall in
        /// 1..8 and Y values in 1..6.
        /// </summary>
        public static WarehouseRoutingProblem P01 = new WarehouseRoutingProblem(8, 6, 50, 2, 1, 2, _Pbs01, _demandsData01, _ShelvesData01)
        { Name = "P01" };

        /// <summary>
        /// Reads size lines after the NODE_COORD_SECTION header, each as "id x y" separated by
        /// single spaces. A missing header makes ReadLine return null and loop forever; a short
        /// file makes Split throw on null.
        /// </summary>
        private static LocationD[] FromLibFile(string filename, int size)
        {
            // The result length is fixed by size rather than by the file, so rows after the first
            // size rows are never read.
            LocationD[] locate = new LocationD[size];

            // The @ prefix on filename is only verbatim-identifier syntax and leaves the path
            // unchanged. A relative path such as lib/5agvspb.txt resolves against the process's
            // current directory.
            StreamReader sr = new StreamReader(@filename);
            string line = sr.ReadLine();

            // Every line up to and including the header is consumed, so the loop ends with the
            // header itself read and the next ReadLine returns the first data row.
            while (line!= "NODE_COORD_SECTION")
            {
                line = sr.ReadLine();
            }

            for (int i = 0; i < size; i++)
            {
                line = sr.ReadLine();
                // For a row such as "3 12.5 40", numb is ["3", "12.5", "40"]. Field 0, the id, is
                // ignored, so rows land in the array by file order, not by id.
                string[] numb = line.Split(' ');
                // Double.Parse uses the current culture, so the decimal separator in the file must
                // match the machine's settings.
                locate[i] = new LocationD(Double.Parse(numb[1]), Double.Parse(numb[2]));
            }
            sr.Close();

            return locate;
        }

        /// <summary>
        /// Same layout as FromLibFile, but only the second field is kept, parsed as an integer
        /// demand.
        /// </summary>
        private static int[] FromLibFile_d(string filename, int size)
        {
            int[] locate = new int[size];

            StreamReader sr = new StreamReader(@filename);
            string line = sr.ReadLine();

            while (line != "NODE_COORD_SECTION")
            {
                line = sr.ReadLine();
            }

            for (int i = 0; i < size; i++)
            {
                line = sr.ReadLine();
                string[] numb = line.Split(' ');
                // For a row such as "3 7" the demand is 7. Any further fields are ignored, and a
                // non-integer value makes int.Parse throw FormatException.
                locate[i] = int.Parse(numb[1]);
            }

            sr.Close();
            return locate;
        }

        /// <summary>
        /// Same parsing as FromLibFile; it is used for the vehicle start points file.
        /// </summary>
        private static LocationD[] FromLibFile_s(string filename, int size)
        {
            // Each call allocates a new array, so problems that name the same start file, such as
            // lib/5agvspb.txt, get separate arrays with equal contents.
            LocationD[] locate = new LocationD[size];

            StreamReader sr = new StreamReader(@filename);
            string line = sr.ReadLine();

            while (line != "NODE_COORD_SECTION")
            {
                line = sr.ReadLine();
            }

            for (int i = 0; i < size; i++)
            {
                line = sr.ReadLine();
                string[] numb = line.Split(' ');
                locate[i] = new LocationD(Double.Parse(numb[1]), Double.Parse(numb[2]));
            }
            sr.Close();

            return locate;
        }

        /// <summary>
        /// Cache for P02; null means its files have not been read yet. This null initialiser runs
        /// before Problems is built because it is declared earlier. Declared after Problems, it
        /// would reset the cached value once Problems had filled it.
        /// </summary>
        private static WarehouseRoutingProblem _P02 = null;

        /// <summary>
        /// Built lazily on first access so the file is read once. Without locking, concurrent first
        /// calls could each build an instance.
        /// </summary>
        public static WarehouseRoutingProblem P02
        {
            get
            {
                // Both the demands file and the shelves file hold 50 rows, and the start file
                // holds 5, matching the vehicle count argument.
                if (_P02 == null)
                    _P02 = new WarehouseRoutingProblem(100, 100, 50, 2, 1, 5, FromLibFile_s("lib/5agvspb.txt", 5), 
                        FromLibFile_d("lib/P02/demandsP02.txt", 50), FromLibFile("lib/P02/shelvesP02.txt", 50)) { Name = "P02" };

                // After the first call this returns the same reference that the Problems array
                // holds.
                return _P02;
            }
        }

        private static WarehouseRoutingProblem _P03 = null;

        public static WarehouseRoutingProblem P03
        {
            get
            {
                // P03 uses the same first arguments and start file as P02 but reads only 30 demand
                // and shelf rows.
                if (_P03 == null)
                    _P03 = new WarehouseRoutingProblem(100, 100, 50, 2, 1, 5, FromLibFile_s("lib/5agvspb.txt", 5),
                        FromLibFile_d("lib/P03/demandsP03.txt", 30), FromLibFile("lib/P03/shelvesP03.txt", 30)) { Name = "P03" };

                return _P03;
            }
        }

        private static WarehouseRoutingProblem _P04 = null;

        public static WarehouseRoutingProblem P04
        {
            get
            {
                // From P04 on, the eight-row start file goes with a vehicle count of 8. In each
                // problem the start file's row count equals that argument.
                if (_P04 == null)
                    _P04 = new WarehouseRoutingProblem(100, 100, 50, 2, 1, 8, FromLibFile_s("lib/8agvspb.txt", 8),
                        FromLibFile_d("lib/P04/demandsP04.txt", 80), FromLibFile("lib/P04/shelvesP04.txt", 80)) { Name = "P04" };

                return _P04;
            }
        }

        private static WarehouseRoutingProblem _P05 = null;

        public static WarehouseRoutingProblem P05
        {
            get
            {
                if (_P05 == null)
                    _P05 = new WarehouseRoutingProblem(100, 100, 50, 2, 1, 8, FromLibFile_s("lib/8agvspb.txt", 8), 
                        FromLibFile_d("lib/P05/demandsP05.txt", 60), FromLibFile("lib/P05/shelvesP05.txt", 60)) { Name = "P05" };

                return _P05;
            }
        }

        private static WarehouseRoutingProblem _P06 = null;

        public static WarehouseRoutingProblem P06
        {
            get
            {
                // P06 reads ten start points and 100 shelves. In every problem the demand count
                // equals the shelf count, since both files are read with the same size.
                if (_P06 == null)
                    _P06 = new WarehouseRoutingProblem(100, 100, 50, 2, 1, 10, FromLibFile_s("lib/10agvspb.txt", 10),
                        FromLibFile_d("lib/P06/demandsP06.txt", 100), FromLibFile("lib/P06/shelvesP06.txt", 100)) { Name = "P06" };

                return _P06;
            }
        }

        private static WarehouseRoutingProblem _P07 = null;

        public static WarehouseRoutingProblem P07
        {
            get
            {
                // P07 raises the first two constructor arguments to 200 and keeps the rest as in
                // P06, with 120 shelves.
                if (_P07 == null)
                    _P07 = new WarehouseRoutingProblem(200, 200, 50, 2, 1, 10, FromLibFile_s("lib/10agvspb.txt", 10), 
                        FromLibFile_d("lib/P07/demandsP07.txt", 120), FromLibFile("lib/P07/shelvesP07.txt", 120)) { Name = "P07" };

                return _P07;
            }
        }

        private static WarehouseRoutingProblem _P08 = null;

        public static WarehouseRoutingProblem P08
        {
            get
            {
                // P08 to P11 use 50 for the first two arguments, the smallest setting among the
                // file-backed problems.
                if (_P08 == null)
                    _P08 = new WarehouseRoutingProblem(50, 50, 50, 2, 1, 5, FromLibFile_s("lib/5agvspb.txt", 5), 
                        FromLibFile_d("lib/P08/demandsP08.txt", 30), FromLibFile("lib/P08/shelvesP08.txt", 30)) { Name = "P08" };

                return _P08;
            }
        }

        private static WarehouseRoutingProblem _P09 = null;

        public static WarehouseRoutingProblem P09
        {
            get
            {
                if (_P09 == null)
                    _P09 = new WarehouseRoutingProblem(50, 50, 50, 2, 1, 5, FromLibFile_s("lib/5agvspb.txt", 5), 
                        FromLibFile_d("lib/P09/demandsP09.txt", 50), FromLibFile("lib/P09/shelvesP09.txt", 50)) { Name = "P09" };

                return _P09;
            }
        }

        private static WarehouseRoutingProblem _P10 = null;

        public static WarehouseRoutingProblem P10
        {
            get
            {
                if (_P10 == null)
                    _P10 = new WarehouseRoutingProblem(50, 50, 50, 2, 1, 8, FromLibFile_s("lib/8agvspb.txt", 8), 
                        FromLibFile_d("lib/P10/demandsP10.txt", 60), FromLibFile("lib/P10/shelvesP10.txt", 60)) { Name = "P10" };

                return _P10;
            }
        }

        private static WarehouseRoutingProblem _P11 = null;

        public static WarehouseRoutingProblem P11
        {
            get
            {
                if (_P11 == null)
                    _P11 = new WarehouseRoutingProblem(50, 50, 50, 2, 1, 8, FromLibFile_s("lib/8agvspb.txt", 8), 
                        FromLibFile_d("lib/P11/demandsP11.txt", 80), FromLibFile("lib/P11/shelvesP11.txt", 80)) { Name = "P11" };

                return _P11;
            }
        }

        private static WarehouseRoutingProblem _P12 = null;

        public static WarehouseRoutingProblem P12
        {
            get
            {
                // P12 reads 150 shelves, the largest row count of the set.
                if (_P12 == null)
                    _P12 = new WarehouseRoutingProblem(200, 200, 50, 2, 1, 10, FromLibFile_s("lib/10agvspb.txt", 10), 
                        FromLibFile_d("lib/P12/demandsP12.txt", 150), FromLibFile("lib/P12/shelvesP12.txt", 150)) { Name = "P12" };

                return _P12;
            }
        }

        private static WarehouseRoutingProblem _P13 = null;

        public static WarehouseRoutingProblem P13
        {
            get
            {
                // P13 to P17 return to 200 for the first two arguments, combined with 5 or 8
                // vehicles.
                if (_P13 == null)
                    _P13 = new WarehouseRoutingProblem(200, 200, 50, 2, 1, 5, FromLibFile_s("lib/5agvspb.txt", 5), 
                        FromLibFile_d("lib/P13/demandsP13.txt", 50), FromLibFile("lib/P13/shelvesP13.txt", 50)) { Name = "P13" };

                return _P13;
            }
        }

        private static WarehouseRoutingProblem _P14 = null;

        public static WarehouseRoutingProblem P14
        {
            get
            {
                if (_P14 == null)
                    _P14 = new WarehouseRoutingProblem(200, 200, 50, 2, 1, 5, FromLibFile_s("lib/5agvspb.txt", 5),
                        FromLibFile_d("lib/P14/demandsP14.txt", 30), FromLibFile("lib/P14/shelvesP14.txt", 30)) { Name = "P14" };

                return _P14;
            }
        }

        private static WarehouseRoutingProblem _P15 = null;

        public static WarehouseRoutingProblem P15
        {
            get
            {
                if (_P15 == null)
                    _P15 = new WarehouseRoutingProblem(200, 200, 50, 2, 1, 8, FromLibFile_s("lib/8agvspb.txt", 8), 
                        FromLibFile_d("lib/P15/demandsP15.txt", 60), FromLibFile("lib/P15/shelvesP15.txt", 60)) { Name = "P15" };

                return _P15;
            }
        }

        private static WarehouseRoutingProblem _P16 = null;

        public static WarehouseRoutingProblem P16
        {
            get
            {
                if (_P16 == null)
                    _P16 = new WarehouseRoutingProblem(200, 200, 50, 2, 1, 8, FromLibFile_s("lib/8agvspb.txt", 8), 
                        FromLibFile_d("lib/P16/demandsP16.txt", 80), FromLibFile("lib/P16/shelvesP16.txt", 80)) { Name = "P16" };

                return _P16;
            }
        }

        private static WarehouseRoutingProblem _P17 = null;

        public static WarehouseRoutingProblem P17
        {
            get
            {
                // P17 reads 100 shelves with the 200 setting and eight start points, and Problems
                // places it at index 16.
                if (_P17 == null)
                    _P17 = new WarehouseRoutingProblem(200, 200, 50, 2, 1, 8, FromLibFile_s("lib/8agvspb.txt", 8),
                        FromLibFile_d("lib/P17/demandsP17.txt", 100), FromLibFile("lib/P17/shelvesP17.txt", 100)) { Name = "P17" };

                return _P17;
            }
        }

        /// <summary>
        /// This static initialiser calls every getter, so all benchmark files are read when the
        /// class is first used, and any missing file fails the type initialiser.
        /// </summary>
        public static WarehouseRoutingProblem[] Problems = { P01, P02, P03, P04, P05, P06, P07, P08, P09, P10, P11, P12, P13, P14, P15, P16, P17 };
    }
}
