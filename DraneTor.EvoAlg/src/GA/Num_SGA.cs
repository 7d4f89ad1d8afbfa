/*
 * Real-vector SGA in which arithmetic crossover makes one child from two parents and mutation is
 * the shared uniform-reset delegate from Num_GA.
 */
using System;

namespace DraneTor.EvoAlg.GA
{
    public class Num_SGA<S> : SGA<NumOptProblem<S>, S, Vector, double>
        where S : VecSolution<Vector, double>, new()
    {
        public Num_SGA() : base() { }

        public Num_SGA(NumOptProblem<S> problem, int seed = 0) : base(problem, seed)
        {
            Factory = new VectorSolutionFactory<NumOptProblem<S>, S>(problem, seed);
        }

        public override void SetFactory()
        {
            if (Problem == null)
                throw new ArgumentNullException("Please assign the problem instance before set the factory");
            Factory = new VectorSolutionFactory<NumOptProblem<S>, S>(Problem);
        }

        public override S Crossover(S sol1, S sol2)
        {
            int dim = sol1.Content.Length;
            // CreateEmpty provides a solution whose Content is then written element by element.
            S sol = Factory.CreateEmpty();
            // A single weight for all dimensions puts the child on the segment between the two
            // parents. Example: rnd 0.5 with values 2 and 6 gives 4.
            double rnd = Rand.NextDouble();
            for (int i = 0; i < dim; ++i)
                sol.Content[i] = rnd * sol1.Content[i] + (1 - rnd) * sol2.Content[i];
            Evaluate(sol);
            return sol;
        }

        public override S Mutate(S sol, int index)
        {
            return Num_GA<S>.MutationFunc(this, sol, index);
        }
    }
}
