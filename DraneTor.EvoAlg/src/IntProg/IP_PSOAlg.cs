using System;
using DraneTor.EvoAlg.PSO;
namespace DraneTor.EvoAlg.IntProg
{
    /// <summary>
    /// The solver for Integer programming problem by using PSO(Particle Swarm Optimization) Algorithm
    /// </summary>
    public class IP_PSOAlg<P,S> : PSOAlg<P,S,IntVector,int>
        where P:IntProgProblem<S>
        where S:VecSolution<IntVector,int>,ICloneable<S>,new()
    {
        /// <summary>
        /// Default constructor
        /// This behaviour will call the virtual SetFactory method,
        /// so when contructing the algorithm explictly，it's essential to use the no-argument constructor first,
        /// ans then call the AssignProblem method,or using anothor constructor with argument of problem reference
        /// </summary>

        public IP_PSOAlg() : base() { }
        /// <summary>
        /// Constructor with argument of problem reference.The constructor will assign it to the Problem property of the class,
        /// and call the SetFactory method 
        /// Use this method will also call SetFactory.
        /// </summary>
        public IP_PSOAlg(P problem, int seed = 0) : base(problem,seed) { Factory = new IntVectorSolutionFactory<P, S>(problem, seed); }
        /// <summary>
        /// Be careful to call after assignment of the problem by AssignProblem method or using the proper constructor
        /// </summary>
        public override void SetFactory()
        {
            if (Problem == null) throw new ArgumentNullException("Please assign the problem instance before set the factory");
            Factory = new IntVectorSolutionFactory<P,S>(Problem);
        }
        public override double Difference(int pos1, int pos2)
        {
            return pos1 - pos2;

        }

        public override int Increase(int pos, double v)
        {
            return (int)Math.Round(pos + v);
        }

        /// <summary>
        /// An out-of-range value is clamped to [lower, upper-1], and its velocity is zeroed so it
        /// does not keep pushing past the bound.
        /// </summary>
        public override void Repair(S sol, int index, int d, int oldv)
        {
            if (sol.Content[d] < Problem.Lowers[d])
            {
                sol.Content[d] = Problem.Lowers[d];
                velocities[index][d] = 0;
            }
            else if (sol.Content[d] >= Problem.Uppers[d])
            {
                sol.Content[d] = Problem.Uppers[d] - 1;
                velocities[index][d] = 0;
            }
        }
    }
}
