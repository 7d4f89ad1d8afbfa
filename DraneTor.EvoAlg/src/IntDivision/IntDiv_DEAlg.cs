/*
 * Integer DE for the division problem. Differences and steps use integer arithmetic with rounding.
 * Repair replaces an out-of-range value with a random one and passes the net change to the
 * problem's RepairAt.
 */
using System;

using DraneTor.EvoAlg.DE;

namespace DraneTor.EvoAlg.IntDivision
{
    public class IntDiv_DEAlg<P, S> : DEAlg<P, S, IntVector, int>
        where P : IntDivisionProblem<S>
        where S : VecSolution<IntVector, int>, new()
    {
        public IntDiv_DEAlg(int seed = 0) : base(seed) { }

        public IntDiv_DEAlg(P problem, int seed = 0) : base(problem, seed)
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
            return pos + (int)Math.Round(v);
        }

        public override void Repair(S sol, int index, int d, int olde)
        {
            // The valid range is 0 to Total. A value outside it is redrawn from 0 to twice Avg
            // rounded, inclusive; for example, Avg 3.4 gives 0 to 7.
            if (sol.Content[d] < 0 || sol.Content[d] > Problem.Total)
                sol.Content[d] = Rand.Next(0, (int)Math.Round(2* Problem.Avg) + 1);
            // The change is measured against olde, the value before DE wrote to d, not against the
            // redrawn value's origin.
            int dMeterage = sol.Content[d] - olde;
            if (dMeterage != 0)
                Problem.RepairAt(this, sol, d, dMeterage);
        }
    }
}
