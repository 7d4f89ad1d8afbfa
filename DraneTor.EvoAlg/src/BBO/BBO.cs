/*
 * Biogeography-based optimisation that minimises fitness. Calculate turns each member's fitness
 * into an immigration rate, which grows with fitness, and an emigration rate, which shrinks with
 * it, both scaled by the spread between best and worst. Evolve then runs Migrate on every member
 * and keeps the result only when it is strictly fitter; otherwise a member other than best may be
 * replaced by Mutate. InitPop must size the rate arrays before Calculate fills them, and ImmRates
 * and EmRates expose them indexed like pop. BlendBBOAlg adds a per-dimension Blend and an optional
 * Repair hook.
 */
using System;

namespace DraneTor.EvoAlg.BBO
{
    public abstract class BBOAlg<P, S, R, e>: EAlg<P, S, R, e>
		where P : IProblem<S, R>
		where S : VecSolution<R, e>, new()
		where R : IVector<e>, ICloneable<R>
	{
        protected double[] immrs;
        protected double[] emrs;
        public abstract S Mutate(S sol, int index);
        public abstract S Migrate(S sol, int index);

        public double MutationRate { get; set; }

        public double[] ImmRates { get { return immrs; } }
        public double[] EmRates { get { return emrs; } }

        public BBOAlg() : base() { Name = "BBO"; }

        public BBOAlg(P problem, int seed = 0) : base(problem, seed) { Name = "BBO"; }

        public override void SetParameters()
		{
			Size = 50;
			MutationRate = 0.1;
		}

        public override void InitPop()
		{
			base.InitPop();
			immrs = new double[size];
			emrs = new double[size];
		}

        public override void Calculate()
        {
            // Epsilon keeps the divisor above zero when every member has the same fitness. Example
            // with best 2 and worst 6: a member at 3 gets immigration about 0.25 and emigration
            // about 0.75, so the best member emigrates most and immigrates least.
            double diff = worst.Fit - best.Fit + epsilon;
            for (int i = 0; i < pop.Length; ++i)
            {
                immrs[i] = (pop[i].Fit - best.Fit + epsilon) / diff;
                emrs[i] = (worst.Fit - pop[i].Fit + epsilon) / diff;
            }
        }

        public override void Evolve()
        {
            for (int i = 0; i < pop.Length; ++i)
            {
                S newSol = Migrate(pop[i], i);
                // Migration is greedy: only a strictly lower fitness replaces the member, and best
                // is refreshed at once within the same pass.
                if (newSol.Fit < pop[i].Fit)
                {
                    pop[i] = newSol;
                    if (pop[i].Fit < best.Fit)
                        best = pop[i];
                }
                else if (pop[i] != best && Rand.NextDouble() < MutationRate)
                {
                    // Mutation is kept without a fitness check, so it can make the member worse.
                    // The best member is excluded by the guard above, and worst is only ever
                    // raised here, never lowered.
                    pop[i] = Mutate(pop[i], i);
                    if (pop[i].Fit > worst.Fit)
                        worst = pop[i];
                }
            }
            ++iter;
        }
    }

    public abstract class BlendBBOAlg<P, S, R, e> : BBOAlg<P, S, R, e>
        where P : IProblem<S, R>
        where S : VecSolution<R, e>, new()
        where R : IVector<e>, ICloneable<R>
    {
        public BlendBBOAlg() : base() { Name = "BlendBBO"; }

        public BlendBBOAlg(P problem, int seed = 0) : base(problem, seed) { Name = "BlendBBO"; }

        #region Abstract Methods

        /// <summary>
        /// Returns the new value for dimension d, taken from the two given solutions.
        /// </summary>
        public abstract e Blend(S sol1, S sol2, int d);

        public virtual void Repair(S sol, int index, int d, e olde) { }
        #endregion
    }
}
