/*
 * Real-vector GA that wires a VectorSolutionFactory and supplies the uniform-reset mutation. The
 * mutation is held in a static delegate, so the BBO and SGA classes reuse it with their own
 * algorithm instance.
 */
using System;

namespace DraneTor.EvoAlg.GA
{
    public class Num_GA<S>: GA<NumOptProblem<S>, S, Vector, double>
        where S : VecSolution<Vector, double>, new()
    {
        public Num_GA() : base() { }

        public Num_GA(NumOptProblem<S> problem, int seed = 0) : base(problem, seed)
        {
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
            return MutationFunc(this, sol, index);
        }

        #region Static Members

        /// <summary>
        /// Each dimension, with even chance, is redrawn uniformly between Lowers[i] and Uppers[i];
        /// for example, bounds -5 and 5 with draw 0.3 give -2. The input content is cloned, so the
        /// caller's solution keeps its values, and the new solution is evaluated before it is
        /// returned.
        /// </summary>
        public static Func<EAlg<NumOptProblem<S>, S, Vector, double>, S, int, S> MutationFunc = (alg, sol, index) => {
            Vector nc = sol.Content.Clone();
            for (int i = 0; i < alg.Problem.Dimension; ++i)
                if (alg.Rand.Next() % 2 == 0)
                    nc[i] = alg.Problem.Lowers[i] + alg.Rand.NextDouble() * (alg.Problem.Uppers[i] - alg.Problem.Lowers[i]);
            S newSol = new S { Content = nc };
            alg.Evaluate(newSol);
            return newSol;
        };

        #endregion
    }
}
