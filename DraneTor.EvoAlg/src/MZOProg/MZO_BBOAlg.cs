/*
 * Runs the BBO scheme over a Row by Col zero-one grid stored row by row, so cell (r, c) sits at r
 * * Col + c. Evolve visits each habitat, builds a migrated copy with Migrate and keeps it only if
 * its Fit is strictly lower. A habitat that did not improve and is not the best may instead be
 * replaced by a mutant from MZO_GA's shared MutationFunc. Lower Fit is better throughout, and each
 * generation ends by printing the best grid and its Fit.
 */
using System;
using DraneTor.EvoAlg.BBO;

namespace DraneTor.EvoAlg.MZOProg
{
    public class MZO_BBOAlg<P, S> : BBOAlg<P, S, BoolVector, bool>
        where P : MZeroOneProgProblem<S>
        where S : VecSolution<BoolVector, bool>, new()
    {
        public MZO_BBOAlg()
            : base()
        {
        }
        public MZO_BBOAlg(P problem, int seed = 0)
            : base(problem, seed)
        {
            // The factory is seeded with the caller's seed here, while SetFactory rebuilds it with
            // seed 0.
            Factory = new MBoolVectorSolutionFactory<P, S>(problem, seed);
        }

        public override void SetFactory()
        {
            // SetFactory must run after Problem is assigned, because the factory reads the
            // problem's sizes.
            if (Problem == null)
                throw new ArgumentNullException("Please assign the problem instance before set the factory");
            this.Factory = new MBoolVectorSolutionFactory<P, S>(Problem, 0);
        }

        /// <summary>
        /// Returns a new solution and leaves sol unchanged. Each column j is one unit of migration:
        /// with probability immrs[index], a neighbour is picked by roulette over emrs and its whole
        /// column replaces this one.
        /// </summary>
        public override S Migrate(S sol, int index)
        {
            var sol1 = new S();
            sol1.Content = sol.Content.Clone();
            // Copying Fit lets the copy be returned without re-evaluation when no column migrates.
            sol1.Fit = sol.Fit;

            bool improved = false;
            for (int j = 0; j < Problem.Col; j++)//picking i
            {
                if (Rand.NextDouble() < immrs[index])
                {
                    int nbrIndex = RouletteSelect(pop, index, emrs);
                    // With Row = 3 and Col = 4, column 1 occupies indices 1, 5 and 9, and all
                    // three come from the same neighbour, so a migrated column is never mixed from
                    // two sources.
                    for (int i = 0; i < Problem.Row; i++)
                        sol1.Content[i * Problem.Col + j] = pop[nbrIndex].Content[i * Problem.Col + j];
                    if (!improved) improved = true;
                }

            }
            // Evaluation is skipped when nothing migrated, which saves one fitness call.
            if (improved) Evaluate(sol1);
            return sol1;
        }

        public override S Mutate(S sol, int index)
        {
            return MZO_GA<P, S>.MutationFunc(this, sol, index);
        }

        public override void Evolve()
        {
            for (int i = 0; i < pop.Length; i++)
            {
                var mSol = Migrate(pop[i], i);
                // The comparison is strict, so a migrant with equal Fit is discarded.
                if (mSol.Fit < pop[i].Fit)
                {
                    pop[i] = mSol;
                    if (pop[i].Fit < best.Fit)
                        best = pop[i];
                }
                else if (pop[i] != best && Rand.NextDouble() < MutationRate)
                {
                    // This line is reached only when migration did not improve habitat i and i is
                    // not the current best. The mutant replaces it whatever its Fit, and worst is
                    // only ever raised here, never lowered.
                    pop[i] = Mutate(pop[i], i);
                    if (pop[i].Fit > worst.Fit) worst = pop[i];
                }
            }
            // Prints progress: nfe, then the grid as space-separated 0s and 1s, then the best Fit.
            Console.Write(nfe + ": best allocation: \n");
            foreach (bool x in best.Content)
            {
                if (x) Console.Write(1 + " ");
                else Console.Write(0 + " ");
            }
            Console.WriteLine("\n best picking time =" + best.Fit);
            iter++;
        }
    }
}
