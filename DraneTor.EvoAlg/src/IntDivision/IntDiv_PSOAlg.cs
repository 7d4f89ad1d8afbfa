using System;
using System.Linq;
using DraneTor.EvoAlg.PSO;

namespace DraneTor.EvoAlg.IntDivision
{
    /// <summary>
    /// Particle swarm for integer division problems; coordinate steps are rounded to whole units
    /// and repaired to keep the total.
    /// </summary>
    public class IntDiv_PSOAlg<P, S> : PSOAlg<P, S, IntVector, int>
        where P : IntDivisionProblem<S>
        where S : VecSolution<IntVector, int>, ICloneable<S>, new()
    {
        public IntDiv_PSOAlg() : base() { }

        public IntDiv_PSOAlg(P problem, int seed = 0) : base(problem, seed)
        {
            Factory = new IntDivisionSolutionFactory<P, S>(problem, seed);
        }

        public override void SetFactory()
        {
            if (Problem == null)
                throw new ArgumentNullException("Please assign the problem instance before set the factory");
            Factory = new IntDivisionSolutionFactory<P, S>(Problem);
        }

        public override double Difference(int pos1, int pos2)
        {
            return pos1 - pos2;
        }

        public override int Increase(int pos, double v)
        {
            return pos + (int)Math.Round(v);
        }

        public override void Repair(S sol, int index, int d, int oldv)
        {
            // The clamp ceiling is the largest of the old value, the global best and the
            // particle's best at d.
            int max = Math.Max(oldv, Math.Max(best.Content[d], pbests[index].Content[d]));
            if (sol.Content[d] < 0)
            {
                sol.Content[d] = 0;
                // Zeroing the velocity stops the particle from pressing against the bound again.
                velocities[index][d] = 0;
            }
            else if (sol.Content[d] > max)
            {
                sol.Content[d] = max;
                velocities[index][d] = 0;
            }
            // Only a nonzero net change triggers repair of the other parts.
            int dMeterage = sol.Content[d] - oldv;
            if (dMeterage != 0)
                Problem.RepairAt(this, sol, d, dMeterage);
        }
    }
}
