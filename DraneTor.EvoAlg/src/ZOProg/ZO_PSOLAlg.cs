using System;
using System.Collections.Generic;
using System.Linq;

namespace DraneTor.EvoAlg.ZOProg
{
    /// <summary>
    /// Binary particle swarm whose moved positions are repaired to hold between 10 and 20 ones.
    /// </summary>
    public class ZO_PSOLAlg<P, S> : PSO.PSOAlg<P, S, BoolVector, bool>
        where P : ZeroOneProgProblem<S>
        where S : VecSolution<BoolVector, bool>, ICloneable<S>, new()
    {
        /// <summary>
        /// default constructor
        /// </summary>
        public ZO_PSOLAlg() { }

        /// <summary>
        /// constructor1
        /// </summary>
        /// <param name="problem">problem instance</param>
        /// <param name="seed">random seed</param>
        public ZO_PSOLAlg(P problem, int seed = 0) : base(problem, seed)
        {
            // The factory must exist before InitPop creates particles.
            Factory = new BoolVectorSolutionFactory<P, S>(problem, seed);
        }

        public override void SetFactory()
        {
            if (Problem == null) throw new ArgumentNullException("Please assign the problem instance before set the factory");
            Factory = new BoolVectorSolutionFactory<P, S>(Problem);
        }

        public override void InitPop()
        {
            pop = Factory.CreatePop(size, 10, 20);
            Evaluate(pop[0]);
            best = worst = pop[0];
            iBest = iWorst = 0;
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
            obest = best.Fit;
            // A copy, as Evolve keeps it, so that moving pop[iBest] leaves the best found alone.
            best = ((ICloneable<S>)best).Clone();
            // One velocity per particle with Dimension entries, matching the per-dimension update
            // in Move.
            velocities = new Vector[size];
            pbests = new S[size];
            for (int i = 0; i < size; ++i)
            {
                velocities[i] = new Vector(Problem.Dimension);
                // Personal bests are clones, so moving a particle does not change its stored best.
                pbests[i] = ((ICloneable<S>)pop[i]).Clone();
            }
        }

        /// <summary>
        /// Implement required by PSOAlg
        /// </summary>
        /// <param name="pos1"></param>
        /// <param name="pos2"></param>
        /// <returns></returns>
        public override double Difference(bool pos1, bool pos2)
        {
            // Maps a pair of bits to -1, 0 or 1, the signed direction from pos2 to pos1.
            if (pos1) return pos2 ? 0 : 1;
            else return pos2 ? -1 : 0;
        }

        /// <summary>
        /// Implement required by PSOAlg
        /// </summary>
        /// <param name="pos"></param>
        /// <param name="v"></param>
        /// <returns></returns>
        public override bool Increase(bool pos, double v)
        {
            // A bit flips only when the velocity points away from it by at least 0.5.
            if (pos && v < -0.5 || !pos && v >= 0.5) return !pos;
            else return pos;
        }

        /// <summary>
        /// Implement required by PSOAlg
        /// </summary>
        /// <param name="sol"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public override S Move(S sol, int index)
        {
            // The velocity is updated before any bit moves, so all dimensions use the new values.
            AdjustVelocity(sol, index);
            for (int d = 0; d < Problem.Dimension; ++d)
            {
                bool oldv = sol.Content[d];
                // Move changes sol in place, so the particle in the population is altered
                // directly.
                sol.Content[d] = Increase(sol.Content[d], velocities[index][d]);
                Repair(sol, index, d, oldv);
            }

            //repair in cast that false the restriction
            int newDim = CalOneDim(sol);
            // Repair runs after all dimensions move, so the limit is enforced once per move.
            if (newDim > 20)
            {
                sol = DecOneDim(sol, newDim - 20);
            }
            else if (newDim < 10)
            {
                sol = IncOneDim(sol, 10 - newDim);
            }
            //Evaluate newSol
            Evaluate(sol);
            return sol;
        }

        /// <summary>
        /// Repair the newsol in case the number of '1' less than 10
        /// </summary>
        /// <param name="sol">new sol</param>
        /// <param name="num">Number of '1' to add</param>
        /// <returns>The repaired solution</returns>
        public S IncOneDim(S sol, int num)
        {
            //List to store the 0-position index
            List<int> ind = new List<int>();
            // Collects the zero positions so num distinct ones can be switched on.
            for (int i = 0; i < Problem.Dimension; i++)
            {
                if (sol.Content[i] == false)
                {
                    ind.Add(i);
                }
            }
            //select num indices
            int[] selected = RandomSelectKIndicies(ind.Count, num);
            for (int i = 0; i < selected.Length; ++i)
                sol.Content[ind[selected[i]]] = !sol.Content[ind[selected[i]]];
            return sol;
        }

        /// <summary>
        /// Repair the new pos in case the number of '1' more than 20
        /// </summary>
        /// <param name="sol">new pos</param>
        /// <param name="num">Number of '1' to remove</param>
        /// <returns>The repaired solution</returns>
        public S DecOneDim(S sol, int num)
        {
            //List to store the 1-position index
            List<int> ind = new List<int>(num + 20);
            // Callers pass num as count minus 20, so exactly num plus 20 positions are listed.
            for (int i = 0; i < Problem.Dimension; i++)
            {
                if (sol.Content[i] == true)
                {
                    ind.Add(i);
                }
            }
            //select num indices
            int[] selected = RandomSelectKIndicies(num + 20, num);
            for (int i = 0; i < selected.Length; ++i)
                sol.Content[ind[selected[i]]] = !sol.Content[ind[selected[i]]];
            return sol;
        }

        /// <summary>
        /// Compute the number of '1' of the solution
        /// </summary>
        /// <param name="sol">the solution need to be compute</param>
        /// <returns>the number of '1'</returns>
        public int CalOneDim(S sol)
        {
            int cnt = 0;
            for (int i = 0; i < Problem.Dimension; ++i)
            {
                if (sol.Content[i] == true)
                {
                    cnt++;
                }
            }
            return cnt;
        }

        /// <summary>
        /// Left empty; the one-count repair is done in Move after the loop.
        /// </summary>
        public override void Repair(S sol, int index, int d, bool oldv) { }
    }
}
