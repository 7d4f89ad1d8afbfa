/*
 * Runs the EBO scheme over a Row by Col zero-one grid stored row by row, with cell (r, c) at r *
 * Col + c. Migrate copies a habitat and, for each chosen column, rewrites one random cell with
 * Blend, taking it from the better of two or three other habitats. Adjust then rebalances that
 * column around the change. Evolve replaces a habitat only with a strictly better migrant, tracks
 * best, prints the best grid and Fit, and advances iter.
 */
using System;
using DraneTor.EvoAlg.BBO;

namespace DraneTor.EvoAlg.MZOProg
{
    public class MZO_EBOAlg<P, S> : EBOAlg<P, S, BoolVector, bool>
        where P : MZeroOneProgProblem<S>
        where S : VecSolution<BoolVector, bool>, new()
    {
        public MZO_EBOAlg()
            : base()
        {
        }
        public MZO_EBOAlg(P problem, int seed = 0)
            : base(problem, seed)
        {
            Factory = new MBoolVectorSolutionFactory<P, S>(problem, seed);
        }

        public override void SetFactory()
        {
            if (Problem == null)
                throw new ArgumentNullException("Please assign the problem instance before set the factory");
            this.Factory = new MBoolVectorSolutionFactory<P, S>(Problem, 0);
        }

        public override void SetParameters()
        {
            // Defaults are 50 habitats and an Immaturity of 0.7, which is the chance that Migrate
            // draws a third habitat to compete with the neighbour.
            size = 50;
            Immaturity = 0.7;
        }

        public override bool Blend(S sol, int d, S sol1, S sol2)
        {
            // Returns bit d of whichever of sol1 and sol2 has strictly lower Fit; on a tie, sol2's
            // bit wins.
            return sol1.Fit < sol2.Fit ? sol1.Content[d] : sol2.Content[d];
        }

        public override void Repair(S sol, int index, int d, bool olde)
        {
        }

        /// <summary>
        /// Rebalances column d after row i changed from olde to its current value. The work is done
        /// in place, and the same sol is returned.
        /// </summary>
        public S Adjust(S sol, bool olde, int d, int i)
        {
            bool newe = sol.Content[i * Problem.Col + d];
            if (newe)
            {
                // A cell newly set to true: the loop draws rows until it hits a true cell, which
                // must exist because row i is now true, and clears that cell. The cleared cell may
                // be row i itself, which undoes the change.
                if (!olde)
                {
                    int randk = Rand.Next(Problem.Row);
                    for (; !sol.Content[randk * Problem.Col + d] && randk != i; randk = Rand.Next(Problem.Row))
                        ;
                    sol.Content[randk * Problem.Col + d] = false;
                }
            }
            else
            {
                // A cell newly cleared: the row returned by RandomSelectIndex(Row, i) is set to
                // true, so the column regains a true.
                if (olde)
                {
                    int randk = RandomSelectIndex(Problem.Row, i);
                    sol.Content[randk * Problem.Col + d] = true;
                }
            }
            return sol;
        }

        public override S Migrate(S sol, int index)
        {
            var sol1 = new S { Content = sol.Content.Clone() };
            S sol2, sol3;
            // Column R is always processed, whatever the immrs[index] draw gives.
            int R = Rand.Next(Problem.Col);
            int nbrIndex;
            for (int i = 0; i < Problem.Col; i++)//picking i
            {
                // A neighbour is drawn for every column, with immrs as the roulette weights,
                // before that column's own migration test.
                nbrIndex = RouletteSelectNeighbor((s, ix) => immrs[ix], index);
                sol2 = pop[nbrIndex];
                if (Rand.NextDouble() < immrs[index] || R == i)
                {
                    int k = Rand.Next(Problem.Row);
                    bool oldv = sol1.Content[k * Problem.Col + i];
                    // With probability Immaturity, a third habitat is taken as the better of two
                    // picked by RandomSelectTwoIndicies. Both branches below then copy cell (k, i)
                    // from whichever of the neighbour and that pick has the lower Fit, taking the
                    // pick on a tie.
                    if (Rand.NextDouble() < Immaturity)
                    {
                        var tSol = RandomSelectTwoIndicies(pop.Length, index, nbrIndex);
                        sol3 = pop[tSol.Item1].Fit < pop[tSol.Item2].Fit ? pop[tSol.Item1] : pop[tSol.Item2];
                        if (sol3.Fit < sol2.Fit)
                        {
                            sol1.Content[k * Problem.Col + i] = Blend(sol, k * Problem.Col + i, sol3, sol2);
                            sol1 = Adjust(sol1, oldv, i, k);
                        }
                        else
                        {
                            sol1.Content[k * Problem.Col + i] = Blend(sol, k * Problem.Col + i, sol2, sol3);
                            sol1 = Adjust(sol1, oldv, i, k);
                        }
                    }
                    else
                    {
                        // Otherwise the cell comes from the original sol if it is strictly better
                        // than the neighbour, and from the neighbour if not.
                        sol1.Content[k * Problem.Col + i] = Blend(sol, k * Problem.Col + i, sol, sol2);
                        sol1 = Adjust(sol1, oldv, i, k);
                    }
                    Repair(sol1, index, i, oldv);
                }
            }
            // Unlike in MZO_BBOAlg, the migrant is always evaluated here.
            Evaluate(sol1);
            return sol1;
        }
        public override void Evolve()
        {
            for (int i = 0; i < pop.Length; i++)
            {
                var mSol = Migrate(pop[i], i);
                // A migrant replaces the habitat only with strictly lower Fit.
                if (mSol.Fit < pop[i].Fit)
                {
                    pop[i] = mSol;
                    if (pop[i].Fit < best.Fit)
                        best = pop[i];
                }
            }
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
