/*
 * Differential evolution. Evolve builds a trial for each member through DiffEvolve and keeps the
 * trial only when its fitness is strictly lower, updating best at once; Calculate does nothing.
 * Element arithmetic goes through Difference, Increase and Repair, which lets IntDiv_DEAlg run the
 * same loop on integer vectors.
 */
using System;

namespace DraneTor.EvoAlg.DE
{
    public abstract class DEAlg<P, S, R, e>: EAlg<P, S, R, e>
		where P : IProblem<S, R>
		where S : VecSolution<R, e>, new()
		where R : IVector<e>, ICloneable<R>
	{
		/// <summary>
		/// Scaling Factor
		/// </summary>
		public double ScalingF { get; set; }
		/// <summary>
		/// The chance that a dimension other than the forced one takes the mutant value.
		/// </summary>
		public double CrossRate { get; set; }

		public DEAlg(int seed = 0) : base(seed) { Name = "DE"; }

        public DEAlg(P problem, int seed = 0) : base(problem, seed) { Name = "DE"; }

		public override void SetParameters()
		{
			ScalingF = 0.5;
			CrossRate = 0.9;
		}
		public override void Calculate()
		{

		}

        public override void Evolve()
        {
            S newSol;
            for (int i = 0; i < pop.Length; ++i)
            {
                newSol = DiffEvolve(pop[i], i);
                if (newSol.Fit < pop[i].Fit)
                {
                    pop[i] = newSol;
                    if (pop[i].Fit < best.Fit)
                        best = pop[i];
                }
            }
            ++iter;
        }

        /// <summary>
        /// DE/rand/1 with binomial crossover on a clone of sol: dimension R is always crossed, the
        /// others with CrossRate, and each crossed one is repaired.
        /// </summary>
        public virtual S DiffEvolve(S sol, int index)
        {
            // Working on a clone leaves the parent untouched, because the parent stays in pop
            // whenever the trial loses.
            var child = new S { Content = sol.Content.Clone() };
            var r = RandomSelectThreeIndices(pop.Length, index);
            // Picking one dimension that is always crossed makes the trial differ from the parent
            // even when CrossRate draws reject every other dimension.
            int R = Rand.Next(Problem.Dimension);
            for (int d = 0; d < Problem.Dimension; d++)
            {
                if (R == d || Rand.NextDouble() < CrossRate)
                {
                    // Repair receives oldv so it can measure how far the value moved; the integer
                    // subclass forwards that change to the problem.
                    e oldv = child.Content[d];
                    // Example: base value 10 with donors 7 and 3 and ScalingF 0.5 gives
                    // Increase(10, 2.0).
                    child.Content[d] = Increase(pop[r.Item1].Content[d], ScalingF * Difference(pop[r.Item2].Content[d], pop[r.Item3].Content[d]));
                    Repair(child, index, d, oldv);
                }
            }
            // The trial is evaluated once, after all dimensions have been set and repaired.
            Evaluate(child);
            return child;
        }

        #region Abstract Methods

        public abstract double Difference(e pos1, e pos2);
        public abstract e Increase(e pos, double v);
        public abstract void Repair(S sol, int index, int d, e oldv);
        #endregion
    }
}
