/*
 * Runs binary particle swarm optimization on the same row-major Row by Col boolean grid, with each
 * cell treated as one velocity dimension. Each iteration, Shift updates a particle's velocities,
 * changes one random cell per column through Increase, patches that column and evaluates. Evolve
 * then copies improvements into the personal and global bests; lower fitness is better.
 */
using System;
using DraneTor.EvoAlg.IntProg;
using DraneTor.EvoAlg;
using DraneTor.EvoAlg.PSO;
namespace DraneTor.EvoAlg.MZOProg
{
    /// <summary>
    /// Particle swarm optimization for MZero One Programming.
    /// </summary>
    public class MZO_PSOAlg<P, S> : PSOAlg<P, S, BoolVector, bool>
        where P : MZeroOneProgProblem<S>
        where S : VecSolution<BoolVector, bool>, ICloneable<S>, new()
    {
        public MZO_PSOAlg() : base() { }

        public MZO_PSOAlg(P problem, int seed = 0):base(problem,seed)
        {
            Factory = new MBoolVectorSolutionFactory<P, S>(problem, seed);
        }
        
        public override void SetFactory()
        {
            if (Problem == null) throw new ArgumentNullException("Please assign the problem instance before set the factory");
            Factory = new MBoolVectorSolutionFactory<P, S>(Problem);
        }
        public override void SetParameters()
        {
            // Sets every value without calling the base: 50 particles, WMax 0.9 with the starting
            // inertia equal to it, WMin 0.4, and both acceleration coefficients 2.
            size = 50;
            wInertia = WMax = 0.9;
            WMin = 0.4;
            CRate1 = CRate2 = 2;
        }

        public override double Difference(bool pos1, bool pos2)
        {
            // Booleans act as 1 and 0: true minus false is 1, false minus true is -1, and equal
            // values give 0.
            if (!pos1) return pos2 ? -1 : 0;
            else return pos2 ? 0 : 1;
        }

        public override bool Increase(bool pos, double v)
        {
            // A velocity of at least 0.5 turns false to true, and one below -0.5 turns true to
            // false. For example, false with 0.7 becomes true, while true with 0.7 stays true.
            if (pos && v < -0.5 || !pos && v >= 0.5) return !pos;
            return pos;
        }

        public override void Repair(S sol, int index, int d, bool oldv) { }


        /// <summary>
        /// Every entry of the velocity row is updated, with Difference taken at the same flat
        /// index.
        /// </summary>
        public virtual  void AdjustV(S sol, int index)
        {
            for (int j = 0; j < Problem.Dimension; j++)
            {
                velocities[index][j] = wInertia * velocities[index][j] +
                    Rand.NextDouble() * CRate1 * Difference(pbests[index].Content[j], sol.Content[j])
                    + Rand.NextDouble() * CRate2 * Difference(best.Content[j], sol.Content[j]);
            }
        }

        public S Shift(S sol, int index)
        {
            AdjustV(sol, index);
            for (int j = 0; j < Problem.Col; j++)
            {
                var Required = Rand.Next(Problem.Row);
                bool oldv = sol.Content[Required * Problem.Col + j];
                sol.Content[Required * Problem.Col + j] = Increase(sol.Content[Required * Problem.Col + j], velocities[index][Required * Problem.Col + j]);
                // If a true cell turned false, another random row in this column is set true. If a
                // false cell turned true, the whole column is cleared and only that cell is set
                // true again.
                if (oldv)
                {
                    if (!sol.Content[Required * Problem.Col + j])
                    {
                        var i = Rand.Next(Problem.Row);
                        while (i == Required) i = Rand.Next(Problem.Row);
                        sol.Content[i * Problem.Col + j] = true;
                    }
                    
                }
                else
                {
                    if (sol.Content[Required * Problem.Col + j])
                    {
                        for (int n = 0; n < Problem.Row; n++)
                        {
                            if (sol.Content[n * Problem.Col + j]) sol.Content[n * Problem.Col + j] = false;
                        }
                        sol.Content[Required * Problem.Col + j] = true;
                    }
                }
                Repair(sol, index, j, oldv);
            }

            Evaluate(sol);
            return sol;
        }

        public override void Evolve()
        {
            for (int i = 0; i < this.pop.Length; i++)
            {
                Shift(this.pop[i], i);
                if (this.pop[i].Fit < this.pbests[i].Fit)
                {
                    // Clones are stored because Shift changes pop[i] in place, which would
                    // otherwise alter the saved bests.
                    this.pbests[i] = ((ICloneable<S>)this.pop[i]).Clone();
                    if (this.pop[i].Fit < this.best.Fit) this.best = ((ICloneable<S>)this.pop[i]).Clone();

                }
            }

            this.iter++;
        }


    }
}
