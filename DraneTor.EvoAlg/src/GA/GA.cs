/*
 * Generational genetic algorithm that minimises fitness. Calculate turns fitness into roulette
 * weights, close to 1 at best and close to 0 at worst. Evolve fills a new population two slots at
 * a time with the children of roulette-picked parents and may mutate them. It then replaces pop
 * and refreshes worst. Calculate must run before each Evolve so that pbs matches the current
 * population.
 */
using System;

namespace DraneTor.EvoAlg.GA
{
    public abstract class GA<P, S, R, e> : EAlg<P, S, R, e>
        where P : IProblem<S, R>
		where S : VecSolution<R, e>, new()
		where R : IVector<e>, ICloneable<R>
	{
        protected double[] pbs;
        public abstract S Mutate(S sol, int index);
        public abstract Tuple<S, S> Crossover(S sol1, S sol2);

        public double MutationRate { get; set; }

		public GA() : base() { Name = "GA"; }

        public GA(P problem, int seed = 0) : base(problem, seed) { Name = "GA"; }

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
            // Example with best 1 and worst 5: a member at 2 weighs about 0.75. Epsilon keeps the
            // divisor nonzero and leaves the worst member a small weight.
            double diff = worst.Fit - best.Fit + epsilon;
            for (int i = 0; i < pop.Length; ++i)
                pbs[i] = (worst.Fit - pop[i].Fit + epsilon) / diff;
        }

        public override void Evolve()
        {
            S[] npop = new S[pop.Length];
            Tuple<int, int> pCross;
            Tuple<S, S> nsols;
            for (int i=0;i< npop.Length;)
            {
                // Parents are always drawn from the old pop, so children placed in npop never act
                // as parents in this generation.
                pCross = RouletteSelectTwo(pop, pbs, 0);
                nsols = Crossover(pop[pCross.Item1], pop[pCross.Item2]);
                npop[i] = nsols.Item1;
                // A child that beats best becomes best and is kept unmutated. Otherwise mutation
                // applies with probability MutationRate, and the guard compares the old member in
                // slot i with best.
                if (npop[i].Fit < best.Fit)
                    best = npop[i];
                else if (pop[i] != best && Rand.NextDouble() < MutationRate)
                    npop[i] = Mutate(npop[i], i);

                // The second child goes to the next slot; with an odd population size the last
                // pair has no slot for it.
                if (++i == npop.Length) break;
                npop[i] = nsols.Item2;
                if (npop[i].Fit < best.Fit)
                    best = npop[i];
                else if (pop[i] != best && Rand.NextDouble() < MutationRate)
                    npop[i] = Mutate(npop[i], i);

                ++i;
            }
            ++iter;
            // The old population is dropped here; best still refers to its own object even if that
            // object is no longer in pop.
            pop = npop;

            // Worst must be recomputed because children replaced every member.
            UpdateWorst();
        }
    }
}
