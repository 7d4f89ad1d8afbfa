/*
 * Solves a permutation problem with a continuous optimizer A through random keys: A searches real
 * vectors of the problem's dimension, and each vector is scored by ranking its entries into a
 * permutation and evaluating that. Lifecycle calls are forwarded to A, while this class keeps the
 * decoded best and copies A's evaluation count.
 */
using System;
using System.Linq;

namespace DraneTor.EvoAlg.Perm
{
    public class NMPermAlg<P, S, A> : EAlg<P, S, PermVector, int>
        where P : PermProblem<S>
        where S : VecSolution<PermVector, int>, new()
        where A : EAlg<NumOptProblem<VecSolution<Vector, double>>, VecSolution<Vector, double>, Vector, double>, new()
    {
        private A alg;
        public A NumAlg { get { return alg; } }
        /// <summary>
        /// Objective given to the inner numeric problem; every evaluation decodes first.
        /// </summary>
        private double EvaluateVector(Vector v)
        {
            PermVector pv = VectorMapPerm(v);
            return this.Problem.Evaluate(pv);
        }
        /// <summary>
        /// Each position gets the rank of its value among all entries. Array.IndexOf on the sorted
        /// copy gives equal values the same rank, and the second loop spreads each tie group over
        /// consecutive ranks in position order. Example: v = [0.3, 0.1, 0.3] sorts to [0.1, 0.3,
        /// 0.3], giving [1, 0, 1], then [1, 0, 2].
        /// </summary>
        public static PermVector VectorMapPerm(Vector v)
        {
            int dim = v.Length;
            double[] vItems = v.ToArray();
            Array.Sort(vItems);
            PermVector p = new PermVector(dim, false);
            for (int i = 0; i < dim; i++)
                p[i] = Array.IndexOf(vItems, v[i]);
            for (int i = 0; i < dim;)
            {
                int count = 0;
                for (int j = 0; j < dim; j++)
                    if (p[j] == i)
                        p[j] += count++;
                // A tie group of size count starting at rank i fills ranks i to i+count-1, so the
                // next distinct value's first rank is i+count.
                i += count;
            }
            return p;
        }
        public NMPermAlg(int seed = 0) : base(seed)
        {
            // The inner algorithm shares this instance's random generator.
            this.alg = new A() { Rand = Rand };
            Name = "NM" + alg.Name;
        }
        public NMPermAlg(P problem, int seed = 0) : base(problem, seed)
        {
            this.alg = new A() { Rand = Rand };
            Name = "NM" + alg.Name;
            // With the parameterless constructor these are only built when SetFactory runs after
            // Problem is assigned.
            alg.Problem = new NumOptProblem<VecSolution<Vector, double>>(EvaluateVector, Problem.Dimension);
            alg.Factory = new VectorSolutionFactory<NumOptProblem<VecSolution<Vector, double>>, VecSolution<Vector, double>>(alg.Problem, seed);
        }
        public override void SetFactory()
        {
            if (this.Problem == null)
                throw new ArgumentNullException("Please assign the problem instance before set the factory");
            alg.Problem = new NumOptProblem<VecSolution<Vector, double>>(EvaluateVector, Problem.Dimension);
            // Unlike the constructor, this factory is seeded with 0.
            alg.Factory = new VectorSolutionFactory<NumOptProblem<VecSolution<Vector, double>>, VecSolution<Vector, double>>(alg.Problem, 0);
        }
        public override void SetParameters()
        {
            alg.SetParameters();
        }
        public override void InitPop()
        {
            alg.InitPop();
            // best stores the decoded permutation with the fitness A reported, so no extra
            // evaluation is spent.
            best = new S() { Content = VectorMapPerm(alg.Best.Content) };
            best.Fit = alg.Best.Fit;
        }
        public override void Calculate()
        {
            alg.Calculate();
        }
        public override void Evolve()
        {
            alg.Evolve();
            // Evaluations happen inside A, so its count is copied after each step.
            nfe = alg.Nfe;
            iter++;
            // Strict comparison: an equal fitness keeps the earlier permutation.
            if (alg.Best.Fit < best.Fit)
            {
                best = new S() { Content = VectorMapPerm(alg.Best.Content) };
                best.Fit = alg.Best.Fit;
            }
        }
        public override void Reset()
        {
            base.Reset();
            // Both this instance and A are cleared, so a later run starts over in both.
            alg.Reset();
        }
        public override S Solve(int iters)
        {
            // A gets the same iteration budget before base.Solve runs the loop.
            alg.Iters = iters;
            return base.Solve(iters);
        }
    }
}
