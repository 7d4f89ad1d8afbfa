/*
 * Adapts water wave optimization to a flat boolean vector of Row by Col entries, where entry (r,
 * c) sits at r * Col + c and lower Fit is better. MoveP moves a column's set bit from one row to
 * another. Propagate applies MoveP to random columns, Break tries several single-column MoveB
 * moves and keeps the best, and Reflect builds a child column by column from the current solution
 * and best. Evolve runs these for each member, rescales wavelengths, and then shrinks the
 * population toward SizeMin.
 */
using System;
using DraneTor.EvoAlg.WWO;
using DraneTor.EvoAlg;
using DraneTor.EvoAlg.IntDivision;
namespace DraneTor.EvoAlg.MZOProg
{
    /// <summary>
    /// WWO Algorithm for Mzero One Programming
    /// </summary>
    public class MZO_WWOAlg<P, S> : COMB_WWOAlg<P, S, BoolVector, bool>
        where P : MZeroOneProgProblem<S>
        where S : VecSolution<BoolVector, bool>, new()
    {
        public MZO_WWOAlg() : base() { }

        /// <summary>
        /// The seeded constructor passes its seed to the factory, while SetFactory builds one
        /// without a seed.
        /// </summary>
        public MZO_WWOAlg(P problem, int seed = 0) : base(problem, seed)
        {
            Factory = new MBoolVectorSolutionFactory<P, S>(problem, seed);
        }
        public override void SetFactory()
        {
            if (Problem == null) throw new ArgumentNullException("Please assign the problem instance before set the factory");
            Factory = new MBoolVectorSolutionFactory<P, S>(Problem);
        }

        /// <summary>
        /// This returns 0 because it gives no fitness delta, so callers must evaluate to learn the
        /// effect.
        /// </summary>
        public override double MoveP(S sol, int index, int d)
        {
            // If sentRow holds the column's bit, that bit moves to another random row. Otherwise
            // the row holding it is found, cleared, and sentRow is set in its place.
            int sentRow = Rand.Next(Problem.Row);
            if (sol.Content[sentRow * Problem.Col + d])
            {
                int recRow = RandomSelectIndex(Problem.Row, sentRow);
                sol.Content[recRow * Problem.Col + d] = true;
                sol.Content[sentRow * Problem.Col + d] = !sol.Content[sentRow * Problem.Col + d];
            }
            else
            {
                int recRow = RandomSelectIndex(Problem.Row, sentRow);
                // This ends only if column d has a set bit in some row other than sentRow.
                while (!sol.Content[recRow * Problem.Col + d])
                    recRow = RandomSelectIndex(Problem.Row, sentRow);
                sol.Content[recRow * Problem.Col + d] = false;
                sol.Content[sentRow * Problem.Col + d] = !sol.Content[sentRow * Problem.Col + d];
            }
            return 0;
        }

        public override S Propagate(S sol, int index)
        {
            S ns = new S() { Content = sol.Content.Clone(), Fit = sol.Fit };
            bool dev = false;
            double fchange = 0;

            // Here the wavelength acts as a per-column probability of a move, unlike the count
            // used in the NWWO variant.
            for (int j = 0; j < Problem.Col; j++)
                if (Rand.NextDouble() < wavelengths[index])
                {
                    fchange += MoveP(ns, index, j);
                    if (!dev) dev = true;
                }
            // Fit is only recomputed when at least one column moved.
            if (dev)
            {
                // fchange is a sum of MoveP results, all 0, so this path leaves ns.Fit equal to
                // the Fit copied from sol.
                if (NoNewEva(sol, index)) ns.Fit += fchange;
                else Evaluate(ns);
            }
            return ns;
        }

        public override S Break(S sol, int index, int times)
        {
            // Break moves are capped at Col/2 with integer division. For example, Col = 7 allows
            // at most 3.
            if (times >= Problem.Col / 2) times = Problem.Col / 2;

            S best = sol;
            var opList = RandomSelectKIndicies(Problem.Col, times);
            Array.Sort(opList);

            foreach (int chosenDim in opList)
            {
                // Each candidate starts from sol and not from the best so far, so moves never
                // stack. Only the single best one-column change is kept.
                S ns = new S() { Content = sol.Content.Clone(), Fit = sol.Fit };
                double diff = MoveB(ns, index, chosenDim);
                if (CanFitIncrement) ns.Fit += diff;
                else Evaluate(ns);
                if (ns.Fit < best.Fit) best = ns;
            }
            return best;
        }

        public override S Reflect(S sol, int index)
        {
            bool[] vec = new bool[Problem.Dimension];
            for (int j = 0; j < Problem.Col; j++)
            {
                // A whole column is copied from either the current solution or best, so each
                // column keeps its single set bit.
                if (Rand.Next() % 2 == 0) for (int n = 0; n < Problem.Row; n++) vec[n * Problem.Col + j] = sol.Content[n * Problem.Col + j];
                else for (int n = 0; n < Problem.Row; n++) vec[n * Problem.Col + j] = best.Content[n * Problem.Col + j];
            }
            var ns = new S() { Content = vec };
            Evaluate(ns);
            return ns;
        }

        public override void Evolve()
        {
            for (int i = 0; i < pop.Length; i++)
            {
                var newSol = Propagate(pop[i], i);
                if (newSol.Fit < pop[i].Fit)
                {
                    pop[i] = newSol;
                    this.waveheights[i] = this.HeightMax;
                    if (newSol.Fit < best.Fit)
                    {
                        // Dividing by the old best fitness and later multiplying by the new one
                        // scales the wavelength by their ratio.
                        this.wavelengths[i] /= best.Fit + epsilon;
                        // For example, with KLocal = 6, an old best of 12 and a new Fit of 9,
                        // ignoring epsilon, this requests (int)(6 * 12 / 9) = 8 moves before the
                        // Col/2 cap in Break applies.
                        pop[i] = newSol = Break(newSol, i, newSol.Fit > 0 ? (int)(KLocal * (best.Fit + epsilon) / (newSol.Fit + epsilon)) : Problem.Col / 2);
                        best = newSol;
                        this.iBest = i;
                        this.wavelengths[i] *= best.Fit + epsilon;
                    }
                }
                else
                {
                    // The best member never reflects. Other members reflect once their wave height
                    // has dropped to zero.
                    if (pop[i] != best && (--this.waveheights[i]) == 0)
                    {
                        // The wavelength is rescaled by the ratio of the new fitness to the old
                        // fitness around the reflection.
                        this.wavelengths[i] /= pop[i].Fit + epsilon;
                        pop[i] = Reflect(pop[i], i);
                        this.wavelengths[i] *= pop[i].Fit + epsilon;
                        this.waveheights[i] = this.HeightMax;
                        if (pop[i].Fit < best.Fit)
                        {
                            best = pop[i];
                            this.iBest = i;
                        }
                    }
                }
            }
            UpdateWorst();
            // Each generation prints the evaluation count, the best bit vector as 0 and 1, and its
            // fitness.
            Console.Write(nfe + ": best allocation: \n");
            foreach (bool bit in best.Content)
            {
                if (bit == false) Console.Write(0 + " ");
                else Console.Write(1 + " ");
            }
            Console.WriteLine("\n best picking time =" + best.Fit);
            iter++;
            // The target size falls linearly. For example, with size 50 and SizeMin 10, halfway
            // through the evaluation budget it is 30. ReduceSize is called at most once per
            // generation when the population is larger than the target.
            int newSize = (int)Math.Round(size - (nfes > 0 ? (size - SizeMin) * (double)nfe / nfes :
                (size - SizeMin) * (double)iter / iters));
            if (newSize < SizeMin) newSize = SizeMin;
            if (pop.Length > newSize) ReduceSize();
        }
    }
}
