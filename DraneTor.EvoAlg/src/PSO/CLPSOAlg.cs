/*
 * Comprehensive-learning PSO velocity update: in each dimension a particle follows either its own
 * personal best or the fitter of two randomly picked personal bests. The chance of keeping its own
 * best is fixed per particle in InitPop.
 */
using System;

namespace DraneTor.EvoAlg.PSO
{
    public abstract class CLPSOAlg<P, S, R, e> : PSOAlg<P, S, R, e>
        where P : IProblem<S, R>
        where S : VecSolution<R, e>, ICloneable<S>, new()
        where R : IVector<e>, ICloneable<R>
    {
        /// <summary>
        /// Per-particle probability of learning from its own personal best, indexed like pop.
        /// </summary>
        protected double[] pc;

        public CLPSOAlg() : base() { Name = "CLPSO"; }
        public CLPSOAlg(P problem, int seed = 0) : base(problem, seed) { Name = "CLPSO"; }

        public override void SetParameters()
        {
            base.SetParameters();
            CRate1 = 1.49445;
        }

        public override void InitPop()
        {
            base.InitPop();
            pc = new double[Size];
            // Exponential ramp from 0.05 at index 0 to 0.5 at index Size-1; e.g. with Size 11,
            // index 5 gets 0.05 + 0.45*(e^5-1)/(e^10-1), about 0.053.
            for (int i = 0; i < Size; i++)
                pc[i] = 0.05 + 0.45 * (Math.Exp(10 * ((double)i / (Size - 1))) - 1) / (Math.Exp(10) - 1);
        }
        public override void AdjustVelocity(S sol, int index)
        {
            bool hasCL = false;
            for (int i = 0; i < Problem.Dimension; i++)
            {
                S teacher;
                if (Rand.NextDouble() < pc[index]) 
                    teacher = pbests[index];
                else
                {
                    hasCL = true;
                    var ts = RandomSelectTwoIndicies(pop.Length, index);
                    // The two-way tournament keeps the lower Fit; on a tie the second pick is
                    // taken.
                    teacher = pbests[ts.Item1].Fit < pbests[ts.Item2].Fit ? pbests[ts.Item1] : pbests[ts.Item2];
                }
                velocities[index][i] = wInertia * velocities[index][i] +
                    Rand.NextDouble() * CRate1 * Difference(teacher.Content[i], sol.Content[i]);
            }
            // If every dimension used the particle's own best, one random dimension also gets a
            // pull toward a current member, on top of the update it already got.
            if (!hasCL)
            {
                int si = Rand.Next(Problem.Dimension);
                velocities[index][si] = wInertia * velocities[index][si] +
                    Rand.NextDouble() * CRate1 * Difference(pop[RandomSelectIndex(pop.Length, index)].Content[si], sol.Content[si]);
            }
        }
    }
}
