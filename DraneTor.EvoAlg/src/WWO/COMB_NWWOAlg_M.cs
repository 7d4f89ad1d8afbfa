/*
 * Runs a water wave optimization over vector solutions where a lower Fit is better. InitPop must
 * run first: it evaluates the population, records best and worst, and allocates the wavelengths
 * that Calculate, Propagate and Evolve read. Evolve propagates each wave and keeps only strict
 * improvements. A new global best is further refined by Break, and the population then shrinks
 * toward SizeMin. With CanFitIncrement, Propagate and Break add the fit changes returned by MoveP
 * and MoveB instead of calling Evaluate.
 */
using DraneTor.Domain.Abstract;
using System;

namespace DraneTor.EvoAlg.WWO
{
    /// <summary>
    /// Combinatorial Water Wave Optimization Alg. - Mine - 
    /// </summary>
    public abstract class COMB_NWWOAlg_M<P, S, R, e> : SimWWOAlg<P, S, R, e> where P : IProblem<S,R> where S : VecSolution<R, e>, new() where R : IVector<e>, ICloneable<R>
    {
        /// <summary>
        ///  True => new found x_ij will be accepted, because the fit calculation of the new solutions is linear.
        /// </summary>
        public bool CanFitIncrement { get; set; }

        /// <summary>
        ///  If can't increment the fit value, then we can set the maximum evaluation.
        /// </summary>
        public int UpperIncSteps {get;set;}

        public COMB_NWWOAlg_M()
        {
            this.Name = "COMB_NWWO_M";
        }
        public COMB_NWWOAlg_M(P problem, int seed = 0) : base(problem, seed)
        {
            this.Name = "COMB_NWWO_M";
        }

        /// <summary>
        /// Initialize the solutions and fitness function
        /// Starting wavelength are L/2
        /// </summary>
        public override void InitPop()
        {
            // Best and worst both start at pop[0], so the else-if below never leaves worst unset.
            this.pop = this.Factory.CreatePop(this.size);
            Evaluate(pop[0]);
            this.worst = this.best = pop[0];
            this.iBest = this.iWorst = 0;
            for (int i = 1; i < size; i++)
            {
                Evaluate(pop[i]);
                if (pop[i].Fit < best.Fit)
                {
                    best = pop[i];
                    iBest = i;
                }
                else if (pop[i].Fit > worst.Fit)
                {
                    worst = pop[i];
                    iWorst = i;
                }
            }
            // Wavelengths
            wavelengths = new double[size];
            // Integer division: Dimension 7 gives a starting wavelength of 3.
            int half = Problem.Dimension / 2;
            for (int i = 0; i < size; i++)
            {
                wavelengths[i] = half; 
            }
        }

        public override void SetParameters()
        {
            base.SetParameters();
            // Runs after base.SetParameters so this value replaces any value set there.
            UpperIncSteps = 2;
        }

        /// <summary>
        ///  Set wavelengths 
        /// </summary>
        public override void Calculate()
        {
            // Epsilon keeps the divisor positive when all fits are equal.
            double diff = worst.Fit - best.Fit + epsilon;
            for (int i = 0; i < pop.Length; i++)
            {
                // The exponent runs from about 0 for the best to 1 for the worst. With Dimension
                // 10, best 0 and worst 10, fit 5 gives 10^0.5 ≈ 3.16, so worse waves take more
                // moves.
                wavelengths[i] = Math.Pow(Problem.Dimension,(pop[i].Fit - best.Fit + epsilon)/ diff);
            }
        }

        /// <summary>
        /// True => New f(x trial) will not be calculated.
        /// </summary>
        public virtual bool NoNewEva(S sol, int index)
        {
            // Incremental fit is used only for short waves; at the default UpperIncSteps of 2,
            // wavelength must be below 2.
            return CanFitIncrement && this.wavelengths[index] < UpperIncSteps;
        }

        /// <summary>
        /// Propagation of the wave - update of a solution -
        /// </summary>
        public override S Propagate(S sol, int index)
        {
            // The copy leaves sol untouched so Evolve can compare old and new fit.
            S s0 = new S()
            {
                Content = sol.Content.Clone(),
                Fit = sol.Fit,
            };
            S snew = s0;

            // Rand.Next excludes its upper bound, so k lies in 1..round(wavelength); wavelength
            // 3.16 gives k of 1, 2 or 3.
            int k = Rand.Next(1, (int)Math.Round(wavelengths[index]) + 1); // k = randi([1, round(lambda(k++))]);	           
            int[] idx = RandomSelectKIndicies(Problem.Dimension, k);
            // Sorting applies the moves in ascending dimension order.
            Array.Sort(idx);

            double newFit = 0;

            foreach (int d in idx)
            {
                // Moves accumulate on the same copy, and their returned fit changes are summed.
                newFit += MoveP(snew, index, d);
            }
            if (NoNewEva(sol, index))
                snew.Fit += newFit;
            else
                Evaluate(snew);
            return snew;
        }

        /// <summary>
        /// Breaking of the wave - update of a solution -
        /// </summary>
        /// <param name="times">Max times of trying "Break"</param>
        public override S Break(S sol, int index, int times)
        {
            // Caps the trials at half the dimension.
            if (times >= Problem.Dimension / 2)
            {
                times = Problem.Dimension / 2;
            }
            // This local shadows the best field; if no trial improves, sol itself is returned.
            S best = sol;

            int[] idx = RandomSelectKIndicies(Problem.Dimension, times);
            Array.Sort(idx);
            S st;
            double newFit;
            foreach (int d in idx)
            {
                // Each trial restarts from sol, so trials test single moves and do not build on
                // each other.
                st = new S()
                {
                    Content = sol.Content.Clone(),
                    Fit = sol.Fit,
                };
                newFit = MoveB(st, index, d);
                // Unlike Propagate, this ignores the wavelength limit of NoNewEva.
                if (CanFitIncrement)
                    st.Fit += newFit;
                else
                    Evaluate(st);
                if (st.Fit < best.Fit)
                {
                    best = st;
                }
            }
            return best;
        }
        
        /// <summary>
        /// Evolution of the water wave
        /// </summary>
        public override void Evolve()
        {
            for (int i = 0; i < this.pop.Length; i++)
            {
                var news = Propagate(this.pop[i], i);
                // Only a strict improvement replaces the current member.
                if (news.Fit < this.pop[i].Fit)
                {
                    this.pop[i] = news;
                    if (news.Fit < this.best.Fit)
                    {
                        // Update the wavelength                       
                        this.wavelengths[i] /= (this.best.Fit + epsilon);
                        // For positive fit, times is KLocal·(oldBest+ε)/(newFit+ε), truncated:
                        // KLocal 2, old best 10, new 5 gives about 4.
                        news = Break(news, i, news.Fit > 0 ? (int)(KLocal * (this.best.Fit + epsilon) / (news.Fit + epsilon)) : this.Problem.Dimension / 2);
                        this.pop[i] = news;
                        // The wavelength, first divided by the old best, is multiplied by this new
                        // best, so it scales by new/old: best 10 to 5 halves it.
                        this.best = this.pop[i];
                        this.iBest = i;
                        // Update the wavelength
                        this.wavelengths[i] *= (this.best.Fit + epsilon);
                    }
                }
            }
            // Worst is recomputed once, after all replacements.
            UpdateWorst();
            this.iter++;
            // Size falls linearly by progress: by nfe/nfes when nfes is set, else iter/iters. For
            // size 50, SizeMin 10 and 500 of 1000 evaluations, it rounds to 30.
            int newSize = (int)Math.Round(this.size - (nfes > 0 ? (double)(this.size - SizeMin) * (double)this.nfe / this.nfes : (double)(this.size - SizeMin) * (double)this.iter / this.iters));
            if (newSize < this.SizeMin)
            {
                newSize = this.SizeMin;
            }
            if (this.pop.Length > newSize)
                ReduceSize();
        }

    }
}
