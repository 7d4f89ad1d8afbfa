/*
 * Integer NWWO for the division problem. The only move defined here is propagation: it changes one
 * dimension by a random amount and passes the signed change to the problem's RepairAt.
 */
using System;
using DraneTor.EvoAlg.WWO;

namespace DraneTor.EvoAlg.IntDivision
{
    public class IntDiv_NWWOAlg<P, S> : COMB_NWWOAlg<P, S, IntVector, int>
        where P : IntDivisionProblem<S>
        where S : VecSolution<IntVector, int>, new()
    {
        public IntDiv_NWWOAlg() : base() { }

        public IntDiv_NWWOAlg(P problem, int seed = 0) : base(problem, seed)
        {
            Factory = new IntDivisionSolutionFactory<P, S>(problem, seed);
        }

        public override void SetFactory()
        {
            if (Problem == null)
                throw new ArgumentNullException("Please assign the problem instance before set the factory");
            Factory = new IntDivisionSolutionFactory<P, S>(Problem);
        }

        public override double MoveP(S sol, int index, int d)
        {
            int bk = sol.Content[d];
            int move;
            // A positive value moves by 1 up to its own size, so a downward move never goes below
            // 0. Values above half of Total always move down; the others go either way with even
            // chance.
            if (sol.Content[d] > 0)
            {
                move = Rand.Next(1, sol.Content[d] + 1);
                if (sol.Content[d] > Problem.Total / 2 || Rand.Next() % 2 == 0)
                    move = -move;
            }
            else
                move = Rand.Next(1, (int)Math.Round(Problem.Avg * 2) + 1);
            sol.Content[d] += move;
            Problem.RepairAt(this, sol, d, sol.Content[d] - bk);
            // The method returns 0 whatever move was made.
            return 0;
        }

    }
}
