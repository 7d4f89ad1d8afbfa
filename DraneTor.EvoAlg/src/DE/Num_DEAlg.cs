/*
 * Supplies the double arithmetic and bound repair that DEAlg's DE/rand/1 step needs, so each
 * crossed coordinate becomes a + ScalingF·(b − c) from three other members and is then redrawn if
 * it leaves its bounds.
 */
using System;

namespace DraneTor.EvoAlg.DE
{
    /// <summary>
    /// Differential evolution for bounded numeric problems.
    /// </summary>
    public class Num_DEAlg<S>: DEAlg<NumOptProblem<S>, S, Vector, double>
        where S : VecSolution<Vector, double>, new()
    { 
        /// <summary>
        /// Leaves Problem and Factory unset; assign Problem and call SetFactory before solving.
        /// </summary>
        public Num_DEAlg(int seed = 0) : base(seed) { }

        public Num_DEAlg(NumOptProblem<S> problem, int seed = 0) : base(problem, seed)
        {
            Factory = new VectorSolutionFactory<NumOptProblem<S>, S>(problem, seed);
        }

        public override void SetFactory()
        {
            if (Problem == null)
                throw new ArgumentNullException("Please assign the problem instance before set the factory");
            Factory = new VectorSolutionFactory<NumOptProblem<S>, S>(Problem);
        }

        /// <summary>
        /// Example with ScalingF 0.5: members at 1, 4 and 2 give Increase(1, 0.5 × Difference(4,
        /// 2)) = 2.
        /// </summary>
        public override double Difference(double pos1, double pos2)
        {
            return pos1 - pos2;
        }

        public override double Increase(double pos, double v)
        {
            return pos + v;
        }

        public override void Repair(S sol, int index, int d, double oldv)
        {
            // Out-of-bounds coordinates are redrawn uniformly in their range instead of clamped,
            // which avoids piling up on the bounds.
            if (sol.Content[d] < Problem.Lowers[d] || sol.Content[d] > Problem.Uppers[d])
                sol.Content[d] = Problem.Lowers[d] + Rand.NextDouble() * Problem.Ranges[d];
        }
    }
}
