/*
 * Generational GA that makes one child per crossover. Calculate sets roulette weights from
 * fitness. Evolve fills each slot of a new population with a child of two roulette-picked parents
 * and may mutate it. It then swaps in the new population, rescans for worst and counts the
 * iteration.
 */
using System;

namespace DraneTor.EvoAlg.GA
{
    public abstract class SGA<P, S, R, e> : EAlg<P, S, R, e>
        where P : IProblem<S, R>
		where S : VecSolution<R, e>, new()
		where R : IVector<e>, ICloneable<R>
	{
        protected double[] pbs;
        public abstract S Mutate(S sol, int index);
        public abstract S Crossover(S sol1, S sol2);

        public double MutationRate { get; set; }

		public SGA() : base() { Name = "SGA"; }

        public SGA(P problem, int seed = 0) : base(problem, seed) { Name = "SGA"; }

		public override void SetParameters()
		{
			MutationRate = 0.2;
		}

        public override void InitPop()
		{
			base.InitPop();
			pbs = new double[size];
		}

        public override void Calculate()
        {
            // The weight is 1 for best and close to 0 for worst. Example: with best 0 and worst
            // 10, a member at 4 weighs about 0.6.
            double diff = worst.Fit - best.Fit + epsilon;
            for (int i = 0; i < pop.Length; ++i)
                pbs[i] = (worst.Fit - pop[i].Fit + epsilon) / diff;
        }

        public override void Evolve()
        {
            S[] npop = new S[pop.Length];
            Tuple<int, int> pCross;
            for (int i=0;i< npop.Length; ++i)
            {
                pCross = RouletteSelectTwo(pop, pbs, 0);
                // Both parents always come from the old pop.
                npop[i] = Crossover(pop[pCross.Item1], pop[pCross.Item2]);
                if (npop[i].Fit < best.Fit)
                    best = npop[i];
                else if (pop[i] != best && Rand.NextDouble() < MutationRate)
                    npop[i] = Mutate(npop[i], i);
            }

            pop = npop;

            // A full rescan is needed because every member changed. Best is updated only when a
            // child beats it, so an old best can outlive the generation it came from.
            worst = pop[0];
            for (int i = 1; i < pop.Length; ++i)
                if (pop[i].Fit > worst.Fit)
                    worst = pop[i];
            ++iter;
        }
    }
}
