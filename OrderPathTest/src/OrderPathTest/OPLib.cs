/*
 * Loads the test instances for the order-selection problem from text files and hands each out as a
 * lazily built, cached OrderSelection. Each instance pairs a square cost matrix, read by
 * FromMatrixFile after its EDGE_WEIGHT_SECTION marker, with an order list, read by FromLibFile
 * after its NODE_COORD_SECTION marker, plus the shared points array. The paths are relative, so
 * they resolve against the process working directory. The first read of a property pays for both
 * file reads; later reads return the same object, so state an instance gathers, such as its best
 * fields, carries over between callers.
 */
using System;

namespace OrderPathTest
{
    public static class OPLib
    {
        #region 欄位
        /// <summary>
        /// Cache for each instance; a field stays null until its property is first read, and
        /// nothing here resets it afterwards.
        /// </summary>
        private static OrderSelection _P12_O25;
        private static OrderSelection _P24_O25, _P24_O50;
        private static OrderSelection _P36_O25, _P36_O50;
        private static OrderSelection _P48_O50;
        private static OrderSelection _P128_O100;
        private static OrderSelection _P80_O100;
        #endregion
        #region 私有方法
        // 讀取指定檔名的size x size矩陣檔案，傳回一個二維陣列用於表示該矩陣，其中size代表矩陣的行數和列數
        private static double[,] FromMatrixFile(string filename, int size)
        {
            double[,] matrix = new double[size, size];
            System.IO.StreamReader sr = new System.IO.StreamReader(filename);
            string line = sr.ReadLine();
            string[] datas;
            // Skips header lines until one equals the marker exactly, so the marker line must
            // carry nothing else, not even surrounding spaces.
            while (line != "EDGE_WEIGHT_SECTION")
                line = sr.ReadLine();
            // Reads exactly size rows after the marker. Each row fills columns 0 up to its field
            // count minus one, so a row may hold at most size tab-separated fields, and cells it
            // does not reach keep their default 0.
            for (int r = 0; r < size; r++ )
            {
                line = sr.ReadLine().Trim();// Read 會有最前面兩格空白，用 Trim 把它去掉
                datas = line.Split('\t');// dos 系統下的 文字檔 換行是用 換行字元和CR字元，最後會有一個CR字元要去掉(用Trim)。在Unix 系統下的文字檔換行是用一個換行字元就可以，所以就不用Trim。
                for (int c = 0; c < datas.Length; c++)
                    matrix[r, c] = Double.Parse(datas[c].Trim());
            }
            sr.Close();
            return matrix;
        }
        /// <summary>
        /// Reads size orders from the tab-separated lines after the NODE_COORD_SECTION marker,
        /// which is matched exactly as in FromMatrixFile.
        /// </summary>
        private static Order[] FromLibFile(string filename, int size)
        {
            Order[] orders = new Order[size];
            System.IO.StreamReader sr = new System.IO.StreamReader(filename);
            string line = sr.ReadLine();
            string[] datas;
            while (line != "NODE_COORD_SECTION")
                line = sr.ReadLine();
            for (int i = 0; i < size; i++)
            {
                line = sr.ReadLine();
                datas = line.Split('\t');
                // Field 0 is skipped; fields 1 and 2 each become a new Point for the pick and send
                // side, and fields 3 to 5 go to the Order constructor as one int and two doubles.
                // Orders that share a point number therefore hold distinct Point objects, which is
                // why OrderSelection.Evaluate groups points and orders by ID.
                orders[i] = new Order(new Point(Int32.Parse(datas[1])), new Point(Int32.Parse(datas[2])), Int32.Parse(datas[3]), Double.Parse(datas[4]), Double.Parse(datas[5]));

            }
            sr.Close();
            return orders;
        }
        #endregion

        //打开matrix集和orders集生成OPProb和Points

        #region 測試算例
        public static OrderSelection P12O25
        {
            
            get
            {
                // Builds the instance on first read. The matrix file fixes the cost table size and
                // the order file the order count, so this yields a 12 x 12 matrix and 25 orders,
                // the latter becoming the OrderSelection dimension. The object initializer runs
                // after the constructor, so its Name replaces the default the constructor sets.
                if (_P12_O25 == null)
                    _P12_O25 = new OrderSelection(FromMatrixFile("../../TestProblems/mat12.txt", 12), points, FromLibFile("../../TestProblems/12p_25o.txt", 25))
                    { Name = "P12_O25" };
                return _P12_O25;
            }
        }

        public static OrderSelection P24O25
        {
            get
            {
                // P24O50 reads the same mat24.txt, but each property parses it on its own, so the
                // two instances hold separate matrices.
                if (_P24_O25 == null)
                    _P24_O25 = new OrderSelection(FromMatrixFile("../../TestProblems/mat24.txt", 24), points, FromLibFile("../../TestProblems/24p_25o.txt", 25))
                    { Name = "P24_O25" };
                return _P24_O25;
            }
        }
        public static OrderSelection P24O50
        {
            get
            {                
                if (_P24_O50 == null)
                    _P24_O50 = new OrderSelection(FromMatrixFile("../../TestProblems/mat24.txt", 24), points, FromLibFile("../../TestProblems/24p_50o.txt", 50))
                    { Name = "P24_O50" };
                return _P24_O50;
            }
        }
        public static OrderSelection P36O25
        {
            get
            {
                if (_P36_O25 == null)
                    _P36_O25 = new OrderSelection(FromMatrixFile("../../TestProblems/mat36.txt", 36), points, FromLibFile("../../TestProblems/36p_25o.txt", 25))
                    { Name = "P36_O25" };
                return _P36_O25;
            }
        }
        public static OrderSelection P36O50
        {
            get
            {
                if (_P36_O50 == null)
                    _P36_O50 = new OrderSelection(FromMatrixFile("../../TestProblems/mat36.txt", 36), points, FromLibFile("../../TestProblems/36p_50o.txt", 50))
                    { Name = "P36_O50" };
                return _P36_O50;
            }
        }
        public static OrderSelection P48O50
        {
            get
            {
                if (_P48_O50 == null)
                    _P48_O50 = new OrderSelection(FromMatrixFile("../../TestProblems/mat48.txt", 48), points, FromLibFile("../../TestProblems/48p_50o.txt", 50))
                    { Name = "P48_O50" };
                return _P48_O50;
            }
        }
        
        public static OrderSelection P128O100
        {
            get
            {
                
                if (_P128_O100 == null)
                    _P128_O100 = new OrderSelection(FromMatrixFile("../../TestProblems/mat128.txt", 128), points, FromLibFile("../../TestProblems/128p_100o_2.txt", 100))
                    { Name = "P128_O100" };                
                return _P128_O100;
            }
        }

        public static OrderSelection P80O100
        {
            get
            {
                if (_P80_O100 == null)
                    _P80_O100 = new OrderSelection(FromMatrixFile("../../TestProblems/mat80.txt", 80), points, FromLibFile("../../TestProblems/80p_100o.txt", 100))
                    { Name = "P80_O100" };
                return _P80_O100;
            }
        }

        #endregion

        /// <summary>
        /// Shared by every instance: entry i is new Point(i), for i from 0 to 128.
        /// OrderSelection.Evaluate puts points[0] at the head of each problem's point list and
        /// reassigns its Orders on every call, so that object carries the orders of the latest
        /// evaluation of any instance. Though declared below the properties, it is set during
        /// static initialization, before any getter runs.
        /// </summary>
        private static Point[] points = new Point[] { 
            new Point(0),new Point(1),new Point(2),new Point(3),new Point(4),new Point(5),new Point(6),new Point(7),new Point(8),new Point(9),new Point(10),new Point(11),new Point(12),new Point(13),new Point(14),new Point(15),new Point(16),new Point(17),new Point(18),new Point(19),new Point(20),new Point(21),new Point(22),new Point(23),new Point(24),new Point(25),new Point(26),new Point(27),new Point(28),new Point(29),new Point(30),new Point(31),new Point(32),new Point(33),new Point(34),new Point(35),new Point(36),new Point(37),new Point(38),new Point(39),new Point(40),new Point(41),new Point(42),new Point(43),new Point(44),new Point(45),new Point(46),new Point(47),new Point(48),new Point(49),new Point(50),new Point(51),new Point(52),new Point(53),new Point(54),new Point(55),new Point(56),new Point(57),new Point(58),new Point(59),new Point(60),new Point(61),new Point(62),new Point(63),new Point(64),new Point(65),new Point(66),new Point(67),new Point(68),new Point(69),new Point(70),new Point(71),new Point(72),new Point(73),new Point(74),new Point(75),new Point(76),new Point(77),new Point(78),new Point(79),new Point(80),new Point(81),new Point(82),new Point(83),new Point(84),new Point(85),new Point(86),new Point(87),new Point(88),new Point(89),new Point(90),new Point(91),new Point(92),new Point(93),new Point(94),new Point(95),new Point(96),new Point(97),new Point(98),new Point(99),new Point(100),new Point(101),new Point(102),new Point(103),new Point(104),new Point(105),new Point(106),new Point(107),new Point(108),new Point(109),new Point(110),new Point(111),new Point(112),new Point(113),new Point(114),new Point(115),new Point(116),new Point(117),new Point(118),new Point(119),new Point(120),new Point(121),new Point(122),new Point(123),new Point(124),new Point(125),new Point(126),new Point(127),new Point(128)
        };
    }

}
