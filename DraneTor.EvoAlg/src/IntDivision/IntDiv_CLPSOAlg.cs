/*
 * Comprehensive-learning PSO on integer vectors. Positions move by rounded velocity steps. Repair
 * clamps each changed dimension between 0 and a per-particle ceiling and zeroes the velocity on a
 * clamp. It then passes the dimension and the signed net change to the problem's RepairAt.
 */
using System;
using System.Linq;

using DraneTor.EvoAlg.PSO;

namespace DraneTor.EvoAlg.IntDivision
{
    public class IntDiv_CLPSOAlg<P, S> : CLPSOAlg<P, S, IntVector, int>
        where P : IntDivisionProblem<S>
        where S : VecSolution<IntVector, int>, ICloneable<S>, new()
    {
        public IntDiv_CLPSOAlg() : base() { }

        public IntDiv_CLPSOAlg(P problem, int seed = 0) : base(problem, seed)
        {
            Factory = new IntDivisionSolutionFactory<P, S>(problem, seed);
        }

        public override void SetFactory()
        {
            if (Problem == null)
                throw new ArgumentNullException("Please assign the problem instance before set the factory");
            Factory = new IntDivisionSolutionFactory<P, S>(Problem);
        }

        public override double Difference(int pos1, int pos2)
        {
            return pos1 - pos2;
        }

        public override int Increase(int pos, double v)
        {
            // Math.Round rounds halves to even by default, so a step of 2.5 adds 2 and a step of
            // 3.5 adds 4.
            return pos + (int)Math.Round(v);
        }

        public override void Repair(S sol, int index, int d, int oldv)
        {
            // The ceiling is the largest of the old value, the global best's value and this
            // particle's personal best in d. Example: old 3, best 5 and pbest 4 cap the value at
            // 5. Clamping also zeroes the velocity in d, so the next step starts from rest.
            int max = Math.Max(oldv, Math.Max(best.Content[d], pbests[index].Content[d]));
            if (sol.Content[d] < 0)
            {
                sol.Content[d] = 0;
                velocities[index][d] = 0;
            }
            else if (sol.Content[d] > max)
            {
                sol.Content[d] = max;
                velocities[index][d] = 0;
            }
            int dMeterage = sol.Content[d] - oldv;
            // When the clamp restores the old value, nothing is passed to the problem.
            if (dMeterage != 0)
                Problem.RepairAt(this, sol, d, dMeterage);
        }
    }
}
