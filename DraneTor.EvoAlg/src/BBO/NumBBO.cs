/*
 * Concrete BBO classes for real-valued vectors. Both classes wire a VectorSolutionFactory to the
 * problem and reuse the genetic algorithm's uniform-reset mutation, and Num_BlendBBOAlg also
 * supplies an arithmetic blend per dimension. The parameterless constructors leave the factory
 * unset, so SetFactory must be called once Problem is assigned.
 */
using System;
using DraneTor.EvoAlg.GA;

namespace DraneTor.EvoAlg.BBO
{
    public class Num_BBOAlg<S>: BBOAlg<NumOptProblem<S>, S, Vector, double>
        where S : VecSolution<Vector, double>, new()
    {
        public Num_BBOAlg() : base() { }

        public Num_BBOAlg(NumOptProblem<S> problem, int seed = 0) : base(problem, seed)
        {
            // The seeded constructor passes seed on to the factory; SetFactory builds it from the
            // problem alone.
            Factory = new VectorSolutionFactory<NumOptProblem<S>, S>(problem, seed);
        }

        public override void SetFactory()
        {
            if (Problem == null)
                throw new ArgumentNullException("Please assign the problem instance before set the factory");
            Factory = new VectorSolutionFactory<NumOptProblem<S>, S>(Problem);
        }

        public override S Mutate(S sol, int index)
        {
            // The shared delegate receives this algorithm, which supplies Problem bounds, Rand and
            // Evaluate.
            return Num_GA<S>.MutationFunc(this, sol, index);
        }
    }

    public class Num_BlendBBOAlg<S>: BlendBBOAlg<NumOptProblem<S>, S, Vector, double>
        where S : VecSolution<Vector, double>, new()
    {
        public Num_BlendBBOAlg() : base() { }

        public Num_BlendBBOAlg(NumOptProblem<S> problem, int seed = 0) : base(problem, seed)
        {
            Factory = new VectorSolutionFactory<NumOptProblem<S>, S>(problem, seed);
        }

        public override void SetFactory()
        {
            if (Problem == null)
                throw new ArgumentNullException("Please assign the problem instance before set the factory");
            Factory = new VectorSolutionFactory<NumOptProblem<S>, S>(Problem);
        }

        public override double Blend(S sol1, S sol2, int d)
        {
            // One random weight r in [0,1) is drawn per call, so the result always lies between
            // the two values. Example: r 0.25 with values 4 and 8 gives 1 + 6 = 7.
            double r = Rand.NextDouble();
            return r * sol1.Content[d] + (1 - r) * sol2.Content[d];
        }

        public override S Mutate(S sol, int index)
        {
            return Num_GA<S>.MutationFunc(this, sol, index);
        }
    }
}
