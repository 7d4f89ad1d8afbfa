/*
 * Runs the NWWO scheme of COMB_NWWOAlg on permutations and supplies two in-place moves at position
 * d. MoveP reverses the segment from d to a random later position, and MoveB swaps d with another
 * position.
 */
using System;
using DraneTor.EvoAlg.WWO;

namespace DraneTor.EvoAlg.Perm
{
    public class Perm_NWWOAlg<P, S> : COMB_NWWOAlg<P, S, PermVector, int>
        where P : PermProblem<S>
        where S : VecSolution<PermVector, int>, new()
    {
        public Perm_NWWOAlg()
            : base()
        {
        }
        public Perm_NWWOAlg(P problem, int seed = 0)
            : base(problem, seed)
        {
            Factory = new PermSolutionFactory<P, S>(problem, seed);
        }

        public override void SetFactory()
        {
            if (Problem == null)
                throw new ArgumentNullException("Please assign the problem instance before set the factory");
            this.Factory = new PermSolutionFactory<P, S>(Problem, 0);
        }

        public override double MoveP(S sol, int index, int d)
        {
            if (d < Problem.Dimension)
            {
                // j lies in [d, Dimension-1]. j = d leaves the vector unchanged, and a d at or
                // past Dimension does nothing.
                int j = Rand.Next(d, Problem.Dimension);
                sol.Content.Reverse(d, j);
            }
            // Both moves return 0, whatever they change.
            return 0;
        }
        public override double MoveB(S sol, int index, int d)
        {
            int j = RandomSelectIndex(Problem.Dimension, d);
            sol.Content.Swap(d, j);
            return 0;
        }
    }
}
