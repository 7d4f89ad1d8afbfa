using System;
using DraneTor.EvoAlg;
using DraneTor.EvoAlg.DE;
namespace DraneTor.EvoAlg.IntProg
{
    /// <summary>
    /// The solver for Integer programming problem by using DE(Differential Evolution) Algorithm
    /// </summary>
    public class IP_DEAlg<P, S> : DEAlg<P,S, IntVector,int>
        where P : IntProgProblem<S>
        where S:VecSolution<IntVector,int>,new()
    {
        /// <summary>
        /// Default constructor
        /// This behaviour will call the virtual SetFactory method,
        /// so when contructing the algorithm explictly，it's essential to use the no-argument constructor first,
        /// ans then call the AssignProblem method,or using anothor constructor with argument of problem reference
        /// </summary>
        public IP_DEAlg() : base() { }
        /// <summary>
        /// Constructor with argument of problem reference.The constructor will assign it to the Problem property of the class,
        /// and call the SetFactory method 
        /// Use this method will also call SetFactory.
        /// </summary>
        public IP_DEAlg(P problem, int seed=0) : base(problem,seed) { Factory = new IntVectorSolutionFactory<P, S>(problem, seed); }


        /// <summary>
        /// Be careful to call after assignment of the problem by AssignProblem method or using the proper constructor
        /// </summary>
        public override void SetFactory()
        {
            if (Problem == null) throw new ArgumentNullException("Please assign the problem instance before set the factory");
            Factory = new IntVectorSolutionFactory<P,S>(Problem);
        }

        /// <summary>
        /// Difference and step are plain integer arithmetic. The moved position is rounded to the
        /// nearest integer.
        /// </summary>
        public override double Difference(int pos1, int pos2) { return pos1 - pos2; }

        public override int Increase(int pos, double v)
        {
            return (int)Math.Round(pos + v);
        }

        public override void Repair(S sol, int index, int d, int oldv)
        {
            // An out-of-range value is replaced with a fresh random value in [lower, upper), not
            // clamped.
            if (sol.Content[d] < Problem.Lowers[d] || sol.Content[d] >= Problem.Uppers[d])
                sol.Content[d] = Rand.Next(Problem.Lowers[d], Problem.Uppers[d]);
        }
    }
}
