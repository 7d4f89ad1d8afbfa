/*
 * Specialises the EBO algorithm for real-valued vector solutions, where each dimension is bounded
 * by the problem's Lowers and Uppers. Blend builds one coordinate from three solutions, and Repair
 * resamples any coordinate that leaves its bounds. Static factory methods return named instances
 * wired to a ring or random topology. Overloads that take a problem also build the solution
 * factory from it.
 */
using DraneTor.EvoAlg;
using System;

namespace DraneTor.EvoAlg.BBO
{
    public class Num_EBOAlg<S> : EBOAlg<NumOptProblem<S>, S, Vector, double> where S : VecSolution<Vector, double>, new()
    {
        public Num_EBOAlg() { }
        public Num_EBOAlg(NumOptProblem<S> problem, int seed = 0) : base(problem, seed)
        { Factory = new VectorSolutionFactory<NumOptProblem<S>, S>(problem, seed); }
        /// <summary>
        /// The parameterless constructor leaves Factory unset, so Problem must be assigned before
        /// this is called; the factory here is seeded with 0, not with the algorithm's seed.
        /// </summary>
        public override void SetFactory()
        {
            if (Problem == null) throw new ArgumentNullException("Please assign the problem instance before set the factory");
            Factory = new VectorSolutionFactory<NumOptProblem<S>, S>(Problem, 0);

        }
        /// <summary>
        /// Coordinate d becomes sol1 plus a random fraction of the gap between sol2 and sol: with
        /// sol1=2, sol2=5, sol=3 and r=0.5 this gives 2+0.5*2=3.
        /// </summary>
        public override double Blend(S sol, int d, S sol1, S sol2)
        {
            return sol1.Content[d] + Rand.NextDouble() * (sol2.Content[d] - sol.Content[d]);
        }
        /// <summary>
        /// An out-of-bounds value is replaced by a uniform draw that starts at Lowers[d] and spans
        /// Ranges[d]; a value within bounds is left unchanged.
        /// </summary>
        public override void Repair(S sol, int index, int d, double oldv)
        {
            if (sol.Content[d] < Problem.Lowers[d] || sol.Content[d] > Problem.Uppers[d])
                sol.Content[d] = Problem.Lowers[d] + Rand.NextDouble() * Problem.Ranges[d];
        }
        #region Ring biogeography based optimization
        public static Num_EBOAlg<S> ERingBiogeoAlg()
        {
            Num_EBOAlg<S> alg = new Num_EBOAlg<S>();
            alg.Name = "RingEBO";
            alg.FunSetToplogy = SetRingTopology;
            return alg;
        }
        public static Num_EBOAlg<S> ERingBiogeoAlg(NumOptProblem<S> problem, int seed = 0)
        {
            Num_EBOAlg<S> alg = new Num_EBOAlg<S>(problem, seed);
            alg.Name = "RingEBO";
            alg.FunSetToplogy = SetRingTopology;
            return alg;
        }
        #endregion

        #region Random biogeography based optimization
        public static Num_EBOAlg<S> ERandBiogeoAlg(int kSize = 3)
        {
            Num_EBOAlg<S> alg = new Num_EBOAlg<S>() { Name = "RandEBO" };
            alg.FunSetToplogy = SetRandomTopology(alg.Rand, kSize);
            return alg;
        }
        public static Num_EBOAlg<S> ERandBiogeoAlg(NumOptProblem<S> problem, int kSize = 3, int seed = 0)
        {
            Num_EBOAlg<S> alg = new Num_EBOAlg<S>(problem, seed) { Name = "RandEBO" };
            alg.FunSetToplogy = SetRandomTopology(alg.Rand, kSize);
            return alg;
        }
        #endregion
    }
}
