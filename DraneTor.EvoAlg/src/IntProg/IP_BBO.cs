/*
 * Adapts BBOAlg to integer-vector problems by supplying an integer-vector solution factory. The
 * seeded constructor builds that factory at once; after the parameterless constructor, Problem
 * must be assigned before SetFactory is called.
 */
using System;

namespace DraneTor.EvoAlg.IntProg
{
    internal class IP_BBO<P, S> : BBO.BBOAlg<P, S, IntVector, int>
        where P : IntProgProblem<S>
        where S : VecSolution<IntVector, int>, new()
    {
        /// <summary>
        /// default constructor
        /// </summary>
        public IP_BBO() { }

        /// <summary>
        /// constructor1
        /// </summary>
        /// <param name="problem">problem instance</param>
        /// <param name="seed">random seed</param>
        public IP_BBO(P problem, int seed = 0) : base(problem, seed)
        {
            // The factory receives the same seed that is passed to the base constructor.
            Factory = new IntVectorSolutionFactory<P, S>(problem, seed);
        }

        public override void SetFactory()
        {
            // The parameterless path has no problem yet, so the factory can only be built once
            // Problem is set; this factory gets no seed.
            if (Problem == null) throw new ArgumentNullException("Please assign the problem instance before set the factory");
            Factory = new IntVectorSolutionFactory<P, S>(Problem);
        }
    }
}
