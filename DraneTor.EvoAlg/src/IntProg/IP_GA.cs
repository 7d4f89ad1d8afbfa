using System;
using DraneTor.EvoAlg.IntDivision;
using DraneTor.EvoAlg.GA;

namespace DraneTor.EvoAlg.IntProg
{
    /// <summary>
    /// The solver for Integer programming problem by using Genetic Algorithm
    /// </summary>
    public class IP_GA<P, S> : GA<P,S,IntVector,int>
        where P : IntProgProblem<S>
        where S:VecSolution<IntVector,int>,new()
    {
        /// <summary>
        /// Default constructor
        /// This behaviour will call the virtual SetFactory method,
        /// so when contructing the algorithm explictly，it's essential to use the no-argument constructor first,
        /// ans then call the AssignProblem method,or using anothor constructor with argument of problem reference
        /// </summary>

        public IP_GA() : base() { }
        /// <summary>
        /// Constructor with argument of problem reference.The constructor will assign it to the Problem property of the class,
        /// and call the SetFactory method 
        /// Use this method will also call SetFactory.
        /// </summary>
        public IP_GA(P problem, int seed = 0) : base(problem,seed) { Factory = new IntVectorSolutionFactory<P, S>(problem, seed); }

        /// <summary>
        /// Be careful to call after assignment of the problem by AssignProblem method or using the proper constructor
        /// </summary>
        public override void SetFactory()
        {
            if (Problem == null) throw new ArgumentNullException("Please assign the problem instance before set the factory");
            Factory = new IntVectorSolutionFactory<P,S>(Problem);
        }

        public override S Mutate(S sol, int index)
        {
            return MutationFunc(this, sol, index);
        }

        /// <summary>
        /// This is static so other algorithms can reuse it. Each gene is redrawn with probability
        /// one half, and the result is evaluated before it is returned.
        /// </summary>
        public static Func<EAlg<P, S, IntVector, int>, S, int, S> MutationFunc = (alg, sol, index) =>
        {
            // Create the new one
            var ns = new S() { Content = sol.Content.Clone() };
            for (int j = 0; j < alg.Problem.Dimension; j++)
                if (alg.Rand.Next() % 2==0) ns.Content[j] = alg.Rand.Next(alg.Problem.Lowers[j], alg.Problem.Uppers[j]);
            alg.Evaluate(ns);
            return ns;
        };
    }
}
