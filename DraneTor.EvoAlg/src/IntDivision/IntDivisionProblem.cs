/*
 * Defines the integer division problem: split Total into Dimension integer parts. A vector is
 * feasible when its parts sum exactly to Total, and fitness is left to subclasses. RepairAt is the
 * shared repair the solvers call after a coordinate changes.
 */
using System.Linq;

namespace DraneTor.EvoAlg.IntDivision
{
    /// <summary>
    /// 整数区分问题的抽象基类
    /// </summary>
    public abstract class IntDivisionProblem<S> : IProblem<S,IntVector>
        where S : class,ISolution<IntVector>,new()
    {
        protected int total;
        public int Total { get { return total; } }

        protected int dimension;

        public int Dimension { get { return dimension; } }

        private double avg;
        public double Avg { get { return avg; } }

        public IntDivisionProblem(int total, int n)
        {
            this.total = total;
            this.dimension = n;
            this.avg = (double)total / n;
        }

        public abstract double Evaluate(IntVector vector);
        public virtual double Evaluate(S sol)
        {
            sol.Fit= Evaluate(sol.Content);
            return sol.Fit;
        }
        public virtual bool IsFeasible(IntVector vector)
        {
            return vector.Sum() == total;
        }

        /// <summary>
        /// Offsets a change of `change` units at coordinate d by moving the opposite way on
        /// coordinates drawn by alg.RandomSelectIndex(dimension, d), one unit per draw, and returns
        /// the per-coordinate adjustments. Example: parts [3,5,2] with d=0 raised from 3 to 5 give
        /// change 2, so two units are taken from the other parts.
        /// </summary>
        public virtual int[] RepairAt<P>(EAlg<P,S,IntVector,int> alg,VecSolution<IntVector,int> sol, int d, int change) 
            where P : IntDivisionProblem<S>
        {
            var changes = new int[dimension];
            while (change > 0)
            {
                var dd = alg.RandomSelectIndex(dimension, d);
                // Draws that land on a zero part are skipped, so decrements never push a part
                // below zero.
                if (sol.Content[dd] > 0)
                {
                    sol.Content[dd]--;
                    changes[dd]--;
                    change--;
                }
            }

            while (change < 0)
            {
                var dd = alg.RandomSelectIndex(dimension, d);
                sol.Content[dd]++;
                changes[dd]++;
                change++;
            }
            return changes;
        }
    }
}
