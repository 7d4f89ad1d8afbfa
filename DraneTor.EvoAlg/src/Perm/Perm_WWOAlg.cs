/*
 * Runs the WWO scheme of COMB_WWOAlg on permutations with the same reversal and swap moves as
 * Perm_NWWOAlg. It adds Reflect, which blends a solution with the current best through the static
 * ReflectFunc. ReflectFunc keeps a random subset of the guide's positions and fills the rest with
 * the solution's remaining values in the solution's own order. For permutation inputs, the result
 * is therefore a permutation.
 */
using System;
using DraneTor.EvoAlg.WWO;

namespace DraneTor.EvoAlg.Perm
{
    public class Perm_WWOAlg<P, S> : COMB_WWOAlg<P, S, PermVector, int>
        where P : PermProblem<S>
        where S : VecSolution<PermVector, int>, new()
    {
        public Perm_WWOAlg()
            : base()
        {
        }
        public Perm_WWOAlg(P problem, int seed = 0)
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
                int j = Rand.Next(d, Problem.Dimension);
                sol.Content.Reverse(d, j);
            }
            return 0;
        }
        public override double MoveB(S sol, int index, int d)
        {
            int j = RandomSelectIndex(Problem.Dimension, d);
            sol.Content.Swap(d, j);
            return 0;
        }
        public override S Reflect(S sol, int index)
        {
            return Perm_WWOAlg<P, S>.ReflectFunc(this, sol, index, best);
        }
        /// <summary>
        /// exSol is the guide, and Reflect passes best. A new, evaluated solution is returned, and
        /// neither input is changed.
        /// </summary>
        public static Func<EAlg<P, S, PermVector, int>, S, int, S, S> ReflectFunc =
            (alg, sol, index, exSol) =>
            {
                var mutant = new int[alg.Problem.Dimension];
                bool[] mutCheck = new bool[alg.Problem.Dimension];
                S newSol;
                // Each position keeps exSol's value with probability 1/2, and mutCheck marks that
                // value as used.
                for (int i = 0; i < alg.Problem.Dimension; i++)
                    if (alg.Rand.Next() % 2 == 0)
                    {
                        mutant[i] = exSol.Content[i];
                        mutCheck[mutant[i]] = true;
                    }

                // A position is open exactly when its exSol value was not kept. The open count
                // therefore equals the unmarked count, and vIndex never runs past the end of sol.
                // For example, with exSol = [4,3,2,1,0], sol = [0,1,2,3,4] and kept positions 0
                // and 2, open positions 1, 3 and 4 get 0, 1 and 3, giving [4,0,2,1,3].
                for (int i = 0, vIndex = 0; i < alg.Problem.Dimension; i++)
                    if (!mutCheck[exSol.Content[i]])
                    {
                        while (mutCheck[sol.Content[vIndex]]) vIndex++;
                        mutant[i] = sol.Content[vIndex++];
                    }

                // PermVector(int[]) copies mutant.
                newSol = new S { Content = new PermVector(mutant) };
                alg.Evaluate(newSol);
                return newSol;
            };

    }
}
