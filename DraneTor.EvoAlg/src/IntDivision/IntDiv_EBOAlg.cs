/*
 * Integer EBO for the division problem. Blend starts from sol1's value and moves by a random share
 * of the gap between sol2 and sol. Repair redraws out-of-range values and forwards the net change
 * to the problem's RepairAt.
 */
using System;

using DraneTor.EvoAlg.BBO;

namespace DraneTor.EvoAlg.IntDivision
{
    public class IntDiv_EBOAlg<P, S> : EBOAlg<P, S, IntVector, int>
        where P : IntDivisionProblem<S>
        where S : VecSolution<IntVector, int>, new()
    {
        public IntDiv_EBOAlg() : base() { }

        public IntDiv_EBOAlg(P problem, int seed = 0) : base(problem, seed)
        {
            Factory = new IntDivisionSolutionFactory<P, S>(problem, seed);
        }

        public override void SetFactory()
        {
            if (Problem == null)
                throw new ArgumentNullException("Please assign the problem instance before set the factory");
            Factory = new IntDivisionSolutionFactory<P, S>(Problem);
        }


        public override int Blend(S sol, int d, S sol1, S sol2)
        {
            // Example: sol1 4, sol 5, sol2 9 and draw 0.5 give 4 + 2 = 6. The result can fall
            // outside 0 to Total, which is the range Repair checks.
            return sol1.Content[d] + (int)Math.Round(Rand.NextDouble() * (sol2.Content[d] - sol.Content[d]));
        }

        public override void Repair(S sol, int index, int d, int olde)
        {
            // A value outside 0 to Total is redrawn uniformly from 0 to twice Avg rounded,
            // inclusive.
            if (sol.Content[d] < 0 || sol.Content[d] > Problem.Total)
                sol.Content[d] = Rand.Next(0, (int)Math.Round(2 * Problem.Avg) + 1);
            int dMeterage = sol.Content[d] - olde;
            if (dMeterage != 0)
                Problem.RepairAt(this, sol, d, dMeterage);
        }
    }
}
