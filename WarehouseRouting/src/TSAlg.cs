/*
 * Finds a low-cost picking order with a tabu search over adjacent swaps. GreedyPath builds a
 * nearest-neighbour start from the point pb, and Solve then calls Search repeatedly. Each Search
 * samples NbSize random adjacent swaps, prices them incrementally and applies the cheapest one,
 * unless its position is tabu and the swap would not lower the cost. The tabu list, the iteration
 * counter and the best solution are instance state shared by Solve and Search. Solve resets the
 * counter and overwrites best on each run, while the tabu list carries over.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WarehouseRouting
{
    public class TSAlg
    {
        private RectPathProblem problem;
        private int iter;
        /// <summary>
        /// Holds recently swapped path positions, not location ids, oldest first, trimmed to
        /// TabuLen in Search.
        /// </summary>
        private List<int> tabu;
        private Random rand;
        private RectPathSolution best;
        protected int cols;
        protected int rows;
        private LocationD pb;

        /// <summary>
        /// Problem Property
        /// </summary>
        public RectPathProblem Problem
        {
            get { return problem; }
        }
        
        /// <summary>
        /// Nb iterations
        /// </summary>
        public int Iters { get; set; }

        /// <summary>
        /// Neighborhood size
        /// </summary>
        public int NbSize { get; set; }

        /// <summary>
        /// Tabu size
        /// </summary>
        public int TabuLen { get; set; }
        
        /// <summary>
        /// Best Solution Property
        /// </summary>
        private RectPathSolution Best
        {
            get { return this.best; }
        }

        public int Cols
        {
            get { return cols; }
        }

        public int Rows
        {
            get { return rows; }
        }

        public LocationD Pb
        {
            get { return pb; }
        }

        /// <summary>
        /// TS constructor
        /// </summary>
        public TSAlg(RectPathProblem problem, int shelve_cols, int shelve_rows, LocationD pb, int iters = 100, int nbsize = 15, int tabulen = 10)
        {
            this.problem = problem;
            this.cols = shelve_cols;
            this.rows = shelve_rows;
            this.pb = pb;
            this.Iters = iters;
            this.NbSize = nbsize;
            this.TabuLen = tabulen;
            this.tabu = new List<int>(tabulen);
            // Seeds from the clock tick count truncated to int, so separate runs draw different
            // samples.
            this.rand = new Random((int)DateTime.Now.Ticks);
        }

        /// <summary>
        /// Greedy path method
        /// </summary>
        public RectPathSolution GreedyPath()
        {
            List<int> greedy = new List<int>(problem.Dimension);
            List<int> rest = new List<int>(problem.Dimension);
            int currentloc = 0;
            int nextPos = 0;

            // rest holds the permutation values not yet placed, and greedy holds the order built
            // so far.
            for (int i = 0; i < problem.Dimension; i++)
                rest.Add(i);
            
            double cst = 0;
            int indmin = 0;
            // Picks the value whose location is nearest pb in Manhattan distance, and the strict
            // comparison keeps the earliest one on ties. Reading rest[0] requires Dimension to be
            // at least one.
            double valmin = Math.Abs(problem.Locations[problem.InitP[rest[0]]].X - pb.X) + Math.Abs(problem.Locations[problem.InitP[rest[0]]].Y - pb.Y);

            for (int i = 1; i < problem.Dimension; ++i)
            {
                double val = Math.Abs(problem.Locations[problem.InitP[rest[i]]].X - pb.X) + Math.Abs(problem.Locations[problem.InitP[rest[i]]].Y - pb.Y);
                if (val < valmin)
                {
                    valmin = val;
                    indmin = i;
                }
            }

            cst += valmin;
            greedy.Add(rest[indmin]);
            rest.RemoveAt(indmin);

            // Each round appends the unplaced value closest to the last placed one and adds that
            // leg, so cst matches the path being built.
            while (greedy.Count < problem.Dimension)
            {
                currentloc = greedy[greedy.Count - 1];

                nextPos = 0;
                for (int i = 1; i < rest.Count; i++)
                {
                    if (problem.CostMatrix[problem.InitP[currentloc], problem.InitP[rest[i]]] <
                        problem.CostMatrix[problem.InitP[currentloc], problem.InitP[rest[nextPos]]])
                        nextPos = i;
                }

                cst += problem.CostMatrix[problem.InitP[currentloc], problem.InitP[rest[nextPos]]];
                currentloc = rest[nextPos];
                greedy.Add(currentloc);
                rest.RemoveAt(nextPos);
            }

            // Adds the same closing leg to (cols + 1, rows + 1) that Evaluate uses.
            cst += Math.Abs(cols + 1 - problem.Locations[problem.InitP[greedy[problem.Dimension-1]]].X) + Math.Abs(rows + 1 - problem.Locations[problem.InitP[greedy[problem.Dimension - 1]]].Y);
            return new RectPathSolution(greedy, cst);
        }

        /// <summary>
        /// Solving method
        /// </summary>
        public RectPathSolution Solve()
        {
            RectPathSolution current = GreedyPath();

            // best gets its own copy because Search changes current in place.
            best = current.Clone();


            // With three or fewer positions the greedy result is returned unchanged; the swap
            // pricing in Search also reads position r1 + 2.
            if (problem.Dimension > 3)
            {
                iter = 0;
                // The loop ends only because Search increments iter, so it runs Iters + 1 times.
                while (iter <= Iters)
                {
                    current = Search(current);
                }
            }

            return best;
        }

        /// <summary>
        /// Search method
        /// </summary>
        public RectPathSolution Search(RectPathSolution sol)
        {
            double cst;
            double mincst = Double.PositiveInfinity;
            // A placeholder position; when NbSize is positive, the first sample replaces it, since
            // any finite delta is below positive infinity.
            int tab = rand.Next(0, problem.Dimension - 1);

            for (int i = 0; i < NbSize; ++i)
            {
                // Random.Next excludes its upper bound, so r1 stays below the last position and
                // always has a right neighbour r2.
                int r1 = rand.Next(0, problem.Dimension - 1);
                int r0 = r1 - 1;
                int r2 = r1 + 1;

                // Each branch prices swapping r1 and r2 by removing and adding only the legs that
                // change, and the leg between the two swapped points cancels because distances are
                // symmetric. At r1 = 0, the start leg from pb changes instead of a left edge.
                if (r0 < 0)
                {
                    cst = -(Math.Abs(Problem.Locations[problem.InitP[sol.Path[r1]]].X - pb.X) + Math.Abs(Problem.Locations[problem.InitP[sol.Path[r1]]].Y - pb.Y));
                    cst += Math.Abs(Problem.Locations[problem.InitP[sol.Path[r2]]].X - pb.X) + Math.Abs(Problem.Locations[problem.InitP[sol.Path[r2]]].Y - pb.Y);
                    cst -= Problem.CostMatrix[problem.InitP[sol.Path[r2]], problem.InitP[sol.Path[r1 + 2]]];
                    cst += Problem.CostMatrix[problem.InitP[sol.Path[r1]], problem.InitP[sol.Path[r1 + 2]]];
                }
                else if (r2 == Problem.Dimension - 1)
                {
                    // When r2 is the last position, the closing leg to (cols + 1, rows + 1)
                    // changes instead of a right edge.
                    cst = -Problem.CostMatrix[problem.InitP[sol.Path[r0]], problem.InitP[sol.Path[r1]]];
                    cst += Problem.CostMatrix[problem.InitP[sol.Path[r0]], problem.InitP[sol.Path[r2]]];
                    cst -= Math.Abs(cols + 1 - Problem.Locations[problem.InitP[sol.Path[r2]]].X) + Math.Abs(rows + 1 - Problem.Locations[problem.InitP[sol.Path[r2]]].Y);
                    cst += Math.Abs(cols + 1 - Problem.Locations[problem.InitP[sol.Path[r1]]].X) + Math.Abs(rows + 1 - Problem.Locations[problem.InitP[sol.Path[r1]]].Y);
                }
                else
                {
                    // Interior case: for points a, b, c, d at positions r0 to r1 + 2, the new
                    // order a, c, b, d drops a–b and c–d and adds a–c and b–d.
                    cst = -Problem.CostMatrix[problem.InitP[sol.Path[r0]], problem.InitP[sol.Path[r1]]];
                    cst += Problem.CostMatrix[problem.InitP[sol.Path[r0]], problem.InitP[sol.Path[r2]]];
                    cst -= Problem.CostMatrix[problem.InitP[sol.Path[r2]], problem.InitP[sol.Path[r1 + 2]]];
                    cst += Problem.CostMatrix[problem.InitP[sol.Path[r1]], problem.InitP[sol.Path[r1 + 2]]];
                }

                if (cst < mincst)
                {
                    mincst = cst;
                    tab = r1;
                }
            }

            // An improving swap is taken even if its position is tabu, and a non-improving one
            // only if it is not tabu, which lets the search move out of local minima.
            if ((mincst < 0) || (!this.tabu.Contains(tab)))
            {
                sol.Swap(tab, tab + 1);

                tabu.Add(tab);

                // A first-in, first-out trim keeps at most TabuLen positions.
                if (tabu.Count > TabuLen)
                    tabu.RemoveAt(0);

                // Keeps Cost in step with the swapped path without a full re-evaluation.
                sol.Cost += mincst;
                if (sol.Cost < best.Cost)
                    this.best = sol.Clone();
            }

            // Counted even when no swap is made, so the loop in Solve always advances.
            this.iter++;
            return sol;
        }
    }
}
