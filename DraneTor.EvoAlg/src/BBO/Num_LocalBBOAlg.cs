/*
 * Specialises local-best blending BBO for real-valued vectors by supplying a two-solution blend,
 * delegating mutation to the GA mutation routine and building solutions through a vector factory.
 * Both constructors install a random topology of size 3 using the instance's Rand. The static
 * factory methods replace it with a ring, square or random topology and set Name. Overloads taking
 * a problem create the factory with the given seed. Parameterless ones need Problem set and
 * SetFactory called before the factory exists.
 */
using System;
using DraneTor.EvoAlg.GA;

namespace DraneTor.EvoAlg.BBO
{
    /// <summary>
    /// This is an implementation of local best BBO algorithm on vectors of double.
    /// </summary>
    /// <typeparam name="S">the type of solution</typeparam>
    /// <seealso cref="LocalBlendBBOAlg{P, S, R, E}" />
    public class Num_LocalBBOAlg<S> : LocalBlendBBOAlg<NumOptProblem<S>, S, Vector, double> where S : VecSolution<Vector, double>, new()
    {
        public Num_LocalBBOAlg() { FunSetToplogy = SetRandomTopology(this.Rand, 3); }
        public Num_LocalBBOAlg(NumOptProblem<S> problem, int seed = 0) : base(problem, seed)
        {
            FunSetToplogy = SetRandomTopology(this.Rand, 3);
            Factory = new VectorSolutionFactory<NumOptProblem<S>, S>(problem, seed);
        }
        /// <summary>
        /// The factory is seeded with 0 regardless of the seed the algorithm was built with; throws
        /// if Problem is still null.
        /// </summary>
        public override void SetFactory()
        {
            if (Problem == null) throw new ArgumentNullException("Please assign the problem instance before set the factory");
            Factory = new VectorSolutionFactory<NumOptProblem<S>, S>(Problem, 0);
        }
        /// <summary>
        /// A convex mix of the two values, so the result lies between them: values 1 and 3 with
        /// r=0.25 give 0.25*1+0.75*3=2.5. A result from two in-bounds inputs therefore stays in
        /// bounds.
        /// </summary>
        public override double Blend(S sol1, S sol2, int d)
        {
            double r = Rand.NextDouble();
            return r * sol1.Content[d] + (1d - r) * sol2.Content[d];
        }
        public override S Mutate(S sol, int index)
        {
            return Num_GA<S>.MutationFunc(this, sol, index);
        }
        #region Ring Local BBO
        /// <summary>
        /// The constructor's random topology is overwritten here, so only the ring topology takes
        /// effect.
        /// </summary>
        public static Num_LocalBBOAlg<S> LRingBBOAlg()
        {
            Num_LocalBBOAlg<S> alg = new Num_LocalBBOAlg<S>();
            alg.Name = "LRingBBO";
            alg.FunSetToplogy = SetRingTopology;
            return alg;
        }
        public static Num_LocalBBOAlg<S> LRingBBOAlg(NumOptProblem<S> problem, int seed = 0)
        {
            Num_LocalBBOAlg<S> alg = new Num_LocalBBOAlg<S>(problem, seed);
            alg.Name = "LRingBBO";
            alg.FunSetToplogy = SetRingTopology;
            return alg;
        }
        #endregion

        #region Square Local BBO
        public static Num_LocalBBOAlg<S> LSquareBBOAlg()
        {
            Num_LocalBBOAlg<S> alg = new Num_LocalBBOAlg<S>();
            alg.Name = "LSquareBBO";
            alg.FunSetToplogy = SetSquareTopology;
            return alg;
        }
        public static Num_LocalBBOAlg<S> LSquareBBOAlg(NumOptProblem<S> problem, int seed = 0)
        {
            Num_LocalBBOAlg<S> alg = new Num_LocalBBOAlg<S>(problem, seed);
            alg.Name = "LSquareBBO";
            alg.FunSetToplogy = SetSquareTopology;
            return alg;
        }
        #endregion

        #region Random Local BBO
        /// <summary>
        /// kSize goes to SetRandomTopology as its size, together with the algorithm's own Rand, so
        /// topology draws share the algorithm's generator.
        /// </summary>
        public static Num_LocalBBOAlg<S> LRandBBOAlg(int kSize = 3)
        {
            Num_LocalBBOAlg<S> alg = new Num_LocalBBOAlg<S>() { Name = "LRandBBO" };
            alg.FunSetToplogy = SetRandomTopology(alg.Rand, kSize);
            return alg;
        }
        public static Num_LocalBBOAlg<S> LRandBBOAlg(NumOptProblem<S> problem, int kSize = 3, int seed = 0)
        {
            Num_LocalBBOAlg<S> alg = new Num_LocalBBOAlg<S>(problem, seed) { Name = "LRandBBO" };
            alg.FunSetToplogy = SetRandomTopology(alg.Rand, kSize);
            return alg;
        }
        #endregion
    }
}
