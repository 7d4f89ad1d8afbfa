/*
 * Models a warehouse picking route as a permutation problem. Each permutation value selects an
 * entry of initP, which selects a location. A route costs the Manhattan distance from the origin
 * to the first location, plus each leg between consecutive locations, plus the leg from the last
 * location to the corner (cols + 1, rows + 1). Distances are precomputed once in the constructor,
 * so Evaluate and TSAlg only index the matrix. RectPathSolution holds a concrete order and its
 * cost, and the caller keeps that cost in step after each Swap.
 */
using System;
using System.Linq;
using DraneTor.EvoAlg;
using DraneTor.EvoAlg.Perm;

namespace WarehouseRouting
{
    public struct Location
    {
        public int X { get; set; }
        public int Y { get; set; }

        public Location(int x, int y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// Widening to doubles loses no information, so this conversion is implicit.
        /// </summary>
        public static implicit operator LocationD(Location l)
        {
            return new LocationD(l.X, l.Y);
        }
    }

    public struct LocationD
    {
        public double X { get; set; }
        public double Y { get; set; }

        public LocationD(double x, double y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// Math.Round rounds halves to even by default, so 2.5 becomes 2 and 3.5 becomes 4; the
        /// cast is explicit because it can lose precision.
        /// </summary>
        public static explicit operator Location(LocationD l)
        {
            return new Location((int)Math.Round(l.X), (int)Math.Round(l.Y));
        }
    }

    public class RectPathProblem : PermProblem<VecSolution<PermVector, int>>
    {
        /// <summary>
        /// Indexed by location index, not by path position; the diagonal keeps its default zero.
        /// </summary>
        private double[,] matrix;
        private LocationD[] locations;
        protected int cols;
        protected int rows;
        /// <summary>
        /// Maps each permutation value to an index into locations, so every matrix or location
        /// lookup first goes through initP.
        /// </summary>
        protected int[] initP;

        public double[,] CostMatrix
        {
            get { return matrix; }
        }
        public LocationD[] Locations
        { 
            get { return locations; }
        }
        public int Cols
        {
            get { return cols;  }
        }
        public int Rows
        {
            get { return rows;  }
        }
        public int[] InitP
        {
            get { return initP;  }
        }
        public string Name { get; set; }

        public RectPathProblem(LocationD[] locations, int shelve_cols, int shelve_rows, int[] init_path) : base(init_path.Length)
        {
            this.locations = locations;
            this.dimension = init_path.Length;
            this.initP = init_path;
            this.cols = shelve_cols;
            this.rows = shelve_rows;
            matrix = new double[locations.Length, locations.Length];

            // Fills the whole square with Manhattan distances, for example (1,2) and (4,0) give 3
            // + 2 = 5. The matrix is symmetric, which the adjacent-swap delta in TSAlg.Search
            // depends on.
            for (int i = 0; i < locations.Length; i++)
            {
                for (int j = 0; j < locations.Length; j++)
                    if (i != j)
                        matrix[i, j] = Math.Abs(locations[i].X - locations[j].X) + Math.Abs(locations[i].Y - locations[j].Y);
            }
        }

        public override string ToString()
        {
            return Name;
        }

        public override double Evaluate(PermVector path)
        {
            if (path.Length != this.Dimension)
                throw new ArgumentException("dimension error");

            double cost = 0;
            
            // The start leg is measured from (0,0), so a first location at (3,4) adds 7.
            cost += locations[initP[path[0]]].X + locations[initP[path[0]]].Y;
            
            for (int i = 0; i < dimension - 1; i++)
                cost += matrix[initP[path[i]], initP[path[i + 1]]];
            
            // The closing leg runs to (cols + 1, rows + 1); with 5 columns and 3 rows, a last
            // location at (2,1) adds 4 + 3 = 7.
            cost += Math.Abs(cols + 1 - locations[initP[path[dimension - 1]]].X) + Math.Abs(rows + 1 - locations[initP[path[dimension - 1]]].Y);

            return cost;
        }
    }

    public class RectPathSolution
    {
        private int[] path;
        private double cost;

        /// <summary>
        /// Path Array Property
        /// </summary>
        public int[] Path
        {
            get { return path; }
        }

        public double Cost
        {
            get { return cost; }
            internal set { cost = value; }
        }

        public RectPathSolution(System.Collections.Generic.IEnumerable<int> points, double cost)
        {
            // ToArray gives each solution its own array, which keeps a Clone independent when Swap
            // later changes the original.
            path = points.ToArray();
            this.cost = cost;
        }

        /// <summary>
        /// Leaves path null, so Path and Swap are usable only on objects built with the other
        /// constructor.
        /// </summary>
        public RectPathSolution() { }

        /// <summary>
        /// Swap method
        /// </summary>
        public void Swap(int i, int j)
        {
            // Only the order changes and Cost is left as it is, so the caller must add the
            // matching delta, as TSAlg.Search does.
            int aux = path[i];
            path[i] = path[j];
            path[j] = aux;
        }

        /// <summary>
        /// Cloner method
        /// </summary>
        public RectPathSolution Clone()
        {
            return new RectPathSolution(this.path, this.cost);
        }
    }
}
