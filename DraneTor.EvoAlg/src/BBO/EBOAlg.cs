/*
 * Localized BBO whose Evolve only migrates: each member is replaced by Migrate's result when that
 * result has strictly lower fitness, and Mutate is unsupported. Calculate first refreshes the
 * rates and neighbour sums through the base. It then lowers Immaturity linearly from 0.7 towards
 * 0.4 as nfe nears nfes, or, when nfes is not positive, as iter nears iters.
 */
using System;

namespace DraneTor.EvoAlg.BBO
{
    public abstract class EBOAlg<P, S, R, e>: LocalBBOAlg<P, S, R, e>
        where P : IProblem<S, R>
        where S : VecSolution<R, e>, new()
        where R : IVector<e>, ICloneable<R>
    {
        public double Immaturity { get; set; }

        public EBOAlg() : base() { Name = "EBO"; }

        public EBOAlg(P problem, int seed = 0) : base(problem, seed) { Name = "EBO"; }

        public override void SetParameters()
		{
			Immaturity = 0.7;
		}

        public override void Calculate()
        {
            base.Calculate();
            // Example: nfe 500 of nfes 1000 gives 0.7 - 0.15 = 0.55. With both counts zero,
            // Immaturity keeps its previous value.
            if (nfes > 0)
                Immaturity = 0.7 - 0.3 * nfe / nfes;
            else if (iters > 0)
                Immaturity = 0.7 - 0.3 * iter / iters;

        }

        public override S Mutate(S sol, int index)
        {
            throw new NotSupportedException();
        }

        public override void Evolve()
        {
            for (int i = 0; i < pop.Length; ++i)
            {
                S newSol = Migrate(pop[i], i);
                if (newSol.Fit < pop[i].Fit)
                {
                    pop[i] = newSol;
                    if (pop[i].Fit < best.Fit)
                        best = pop[i];
                }
            }

            ++iter;
        }

        #region Abstract Methods

        /// <summary>
        /// Takes the target sol plus two other solutions and returns the new value for dimension d.
        /// </summary>
        public abstract e Blend(S sol, int d, S sol1, S sol2);

        public abstract void Repair(S sol, int index, int d, e oldv);
        #endregion
    }
}
