/*
 * Runs the BBO scheme on permutations. Migrate works position by position: it takes the value a
 * roulette-chosen neighbour holds at that position and swaps it into place, so the copy stays a
 * permutation. Mutate reuses Perm_GA's segment-reversal MutationFunc with MutationRate, and Evolve
 * is not overridden here.
 */
using System;
using DraneTor.EvoAlg.BBO;

namespace DraneTor.EvoAlg.Perm
{
    public class Perm_BBOAlg<P, S> : BBOAlg<P, S, PermVector, int>
        where P : PermProblem<S>
        where S : VecSolution<PermVector, int>, new()
    {
        public Perm_BBOAlg()
            : base()
        {
        }
        public Perm_BBOAlg(P problem, int seed = 0)
            : base(problem, seed)
        {
            this.Factory = new PermSolutionFactory<P, S>(problem, seed);
        }
        public override void SetFactory()
        {
            if (Problem == null)
                throw new ArgumentNullException("Please assign the problem instance before set the factory");
            this.Factory = new PermSolutionFactory<P, S>(Problem, 0);
        }
        /// <summary>
        /// Returns a modified copy and leaves sol unchanged.
        /// </summary>
        public override S Migrate(S sol, int index)
        {
            bool improved = false;

            var sol1 = new S();
            sol1.Content = sol.Content.Clone();
            sol1.Fit = sol.Fit;

            for (int i = 0; i < Problem.Dimension; i++)
            {
                if (Rand.NextDouble() < immrs[index])
                {
                    int nbrIndex = RouletteSelect(pop, index, emrs);
                    // Each migrating position draws its own neighbour, with emrs as the roulette
                    // weights.
                    int val = pop[nbrIndex].Content[i];
                    int posInSol = sol1.Content.IndexOf(val);
                    // The swap is skipped when val is already at i, and when it would exchange the
                    // first and last positions.
                    if (i != posInSol && !(i == 0 && posInSol == pop[nbrIndex].Content.Length - 1)
                        && !(posInSol == 0 && i == pop[nbrIndex].Content.Length - 1))
                        sol1.Content.Swap(i, posInSol);
                    // improved is set even when no swap happened, so the copy is re-evaluated in
                    // that case too.
                    if (!improved) improved = true;
                }
            }
            if (improved)
                Evaluate(sol1);
            return sol1;
        }

        public override S Mutate(S sol, int index)
        {
            return Perm_GA<P, S>.MutationFunc(this, sol, index, MutationRate);
        }

    }
}
