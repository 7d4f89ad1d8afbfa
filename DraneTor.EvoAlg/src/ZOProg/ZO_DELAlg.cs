/*
 * Specializes DEAlg for 0-1 vectors by supplying a bool-vector factory and bit arithmetic; Repair
 * is empty, so no one-count bounds apply here.
 */
using System;

namespace DraneTor.EvoAlg.ZOProg
{
    public class ZO_DELAlg<P, S> : DE.DEAlg<P, S, BoolVector, bool>
        where P : ZeroOneProgProblem<S>
        where S : VecSolution<BoolVector, bool>, new()
    {
        /// <summary>
        /// default constructor
        /// </summary>
        public ZO_DELAlg() : base() { }

        /// <summary>
        /// constructor1
        /// </summary>
        /// <param name="problem">problem instance</param>
        /// <param name="seed">random seed</param>
        public ZO_DELAlg(P problem, int seed = 0) : base(problem, seed)
        {
            Factory = new BoolVectorSolutionFactory<P, S>(problem, seed);
        }

        public override void SetFactory()
        {
            if (Problem == null) throw new ArgumentNullException("Please assign the problem instance before set the factory");
            Factory = new BoolVectorSolutionFactory<P, S>(Problem);
        }

        public override double Difference(bool pos1, bool pos2)
        {
            // Acts as pos1 minus pos2 with true as 1: true and false give 1; false and true give
            // -1.
            if (pos1) return pos2 ? 0 : 1;
            else return pos2 ? -1 : 0;
        }

        public override bool Increase(bool pos, double v)
        {
            // Flips only when v points away from pos by at least 0.5: false with 0.7 becomes true,
            // and true with -0.4 stays true.
            if (pos && v < -0.5 || !pos && v >= 0.5) return !pos;
            else return pos;
        }

        public override void Repair(S sol, int index, int d, bool oldv) { }
    }
}
