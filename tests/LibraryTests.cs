using System;
using System.Linq;
using DraneTor.EvoAlg;
using DraneTor.EvoAlg.DE;
using DraneTor.EvoAlg.IntDivision;
using DraneTor.EvoAlg.IntProg;
using DraneTor.EvoAlg.Perm;
using DraneTor.EvoAlg.PSO;
using DraneTor.EvoAlg.WWO;
using DraneTor.EvoAlg.ZOProg;
using Xunit;

namespace ScientificComputing.Tests
{
    using NumSol = VecSolution<Vector, double>;
    using IntSol = VecSolution<IntVector, int>;
    using PermSol = VecSolution<PermVector, int>;
    using BoolSol = VecSolution<BoolVector, bool>;

    /// <summary>
    /// Parts of a total: the closer to an even split the better. Notes any evaluated vector whose
    /// parts do not sum to Total.
    /// </summary>
    public class EvenSplit : IntDivisionProblem<IntSol>
    {
        public bool AllFeasible = true;
        public EvenSplit() : base(20, 5) { }
        public override double Evaluate(IntVector vector)
        {
            AllFeasible &= IsFeasible(vector);
            return vector.Sum(v => (v - 4) * (v - 4));
        }
    }

    /// <summary>
    /// Distance from the identity ordering. Notes any evaluated vector that is no permutation.
    /// </summary>
    public class Unsort : PermProblem<PermSol>
    {
        public bool AllFeasible = true;
        public Unsort() : base(6) { }
        public override double Evaluate(PermVector p)
        {
            AllFeasible &= IsFeasible(p);
            return Enumerable.Range(0, Dimension).Sum(i => Math.Abs(p[i] - i));
        }
    }

    /// <summary>
    /// Counts the zeros of a bit vector.
    /// </summary>
    public class OneMax : ZeroOneProgProblem<BoolSol>
    {
        public OneMax() { dimension = 12; Func = x => x.Count(b => !b); }
    }

    public class LibraryTests
    {
        /// <summary>
        /// Two runs of four iterations, sampled every two: each run row holds the samples at
        /// iterations 0, 2 and 4 and then the time; the best never gets worse than the random start.
        /// </summary>
        static void Run<P, S, R, E>(EAlg<P, S, R, E> alg, P problem, SolutionFactory<P, S, R> factory)
            where P : IProblem<S, R> where S : class, ISolution<R>, new() where R : IVector<E>
        {
            var data = AlgTestData<P, S, R, E>.Get(alg, problem, factory, 2, 4, 2);
            Assert.Equal(new object[] { 0, 2, 4, null }, Enumerable.Range(0, 4).Select(c => data.Data[0, c]));
            for (int run = 1; run <= 2; run++)
            {
                var samples = Enumerable.Range(0, 3).Select(c => (double)data.Data[run, c]).ToArray();
                Assert.True(samples[0] >= samples[1] && samples[1] >= samples[2], alg.Name);
                Assert.IsType<long>(data.Data[run, 3]);
            }
            Assert.False(double.IsNaN(data.Median) || double.IsNaN(data.MeanBest) || double.IsNaN(data.Std), alg.Name);
            Assert.StartsWith(alg.Name, data.ToString());
        }

        [Fact]
        public void NumericAlgorithmsRun()
        {
            var problem = new NumOptProblem<NumSol>(x => x.Sum(v => (v - 0.5) * (v - 0.5)), 4, "Sphere");
            var factory = new VectorSolutionFactory<NumOptProblem<NumSol>, NumSol>(problem);
            Run(new Num_DEAlg<NumSol>(), problem, factory);
            Run(new Num_PSOAlg<NumSol>(), problem, factory);
            Run(new Num_CLPSOAlg<NumSol>(), problem, factory);
            Run(new Num_WWOAlg<NumSol>(), problem, factory);
            Run(new Num_VarWWOAlg<NumSol>(), problem, factory);
            Run(new Num_SimWWOAlg<NumSol>(), problem, factory);
            Run(new Num_DWWOAlg<NumSol>(), problem, factory);
        }

        [Fact]
        public void IntegerProgrammingAlgorithmsRun()
        {
            var problem = new IntProgProblem<IntSol>(4, 0, 10) { Func = x => x.Sum(v => (v - 3) * (v - 3)) };
            var factory = new IntVectorSolutionFactory<IntProgProblem<IntSol>, IntSol>(problem);
            Run(new IP_DEAlg<IntProgProblem<IntSol>, IntSol>(), problem, factory);
            Run(new IP_PSOAlg<IntProgProblem<IntSol>, IntSol>(), problem, factory);
            Run(new IP_WWOAlg<IntProgProblem<IntSol>, IntSol>(), problem, factory);
        }

        [Fact]
        public void IntegerDivisionAlgorithmsKeepTheTotal()
        {
            var problem = new EvenSplit();
            var factory = new IntDivisionSolutionFactory<EvenSplit, IntSol>(problem);
            Run(new IntDiv_BBOAlg<EvenSplit, IntSol>(), problem, factory);
            Run(new IntDiv_CLPSOAlg<EvenSplit, IntSol>(), problem, factory);
            Run(new IntDiv_DEAlg<EvenSplit, IntSol>(), problem, factory);
            Run(new IntDiv_GA<EvenSplit, IntSol>(), problem, factory);
            Run(new IntDiv_NWWOAlg<EvenSplit, IntSol>(), problem, factory);
            Run(new IntDiv_NumWWOAlg<EvenSplit, IntSol>(), problem, factory);
            Run(new IntDiv_PSOAlg<EvenSplit, IntSol>(), problem, factory);
            Run(new IntDiv_WWOAlg<EvenSplit, IntSol>(), problem, factory);
            Assert.True(problem.AllFeasible);
        }

        [Fact]
        public void PermutationAlgorithmsKeepPermutations()
        {
            var problem = new Unsort();
            var factory = new PermSolutionFactory<Unsort, PermSol>(problem);
            Run(new Perm_BBOAlg<Unsort, PermSol>(), problem, factory);
            Run(new Perm_GA<Unsort, PermSol>(), problem, factory);
            Run(new Perm_LocalBBOAlg<Unsort, PermSol>(), problem, factory);
            Run(new Perm_WWOAlg<Unsort, PermSol>(), problem, factory);
            Run(new Perm_NWWOAlg<Unsort, PermSol>(), problem, factory);
            Run(new NMPermAlg<Unsort, PermSol, Num_PSOAlg<NumSol>>(problem), problem, factory);
            Assert.True(problem.AllFeasible);
        }

        [Fact]
        public void ZeroOneAlgorithmsRun()
        {
            var problem = new OneMax();
            var factory = new BoolVectorSolutionFactory<OneMax, BoolSol>(problem);
            Run(new ZO_DEAlg<OneMax, BoolSol>(), problem, factory);
            Run(new ZO_PSOAlg<OneMax, BoolSol>(), problem, factory);
            Run(new ZO_WWOAlg<OneMax, BoolSol>(), problem, factory);
            Run(new ZO_NWWOAlg<OneMax, BoolSol>(), problem, factory);
        }

        [Theory]
        [InlineData(3)]
        [InlineData(4)]
        public void SummaryIsMedianMeanAndSampleStdOfTheRunBests(int runs)
        {
            var problem = new NumOptProblem<NumSol>(x => x.Sum(v => (v - 0.5) * (v - 0.5)), 4);
            var data = AlgTestData<NumOptProblem<NumSol>, NumSol, Vector, double>.Get(new Num_DEAlg<NumSol>(), problem,
                new VectorSolutionFactory<NumOptProblem<NumSol>, NumSol>(problem), runs, 3, 0);
            var bests = Enumerable.Range(1, runs).Select(r => (double)data.Data[r, 0]).ToArray();
            var sorted = bests.OrderBy(b => b).ToArray();
            double median = runs % 2 == 1 ? sorted[runs / 2] : (sorted[runs / 2 - 1] + sorted[runs / 2]) / 2;
            double mean = bests.Average();
            Assert.Equal(3, data.Data[0, 0]);
            Assert.All(Enumerable.Range(1, runs), r => Assert.IsType<long>(data.Data[r, 1]));
            Assert.Equal(median, data.Median, 12);
            Assert.Equal(mean, data.MeanBest, 12);
            Assert.Equal(Math.Sqrt(bests.Sum(b => (b - mean) * (b - mean)) / (runs - 1)), data.Std, 12);
        }

        [Fact]
        public void ProgressByEvaluationsSamplesEachIntervalThenTheCount()
        {
            var problem = new NumOptProblem<NumSol>(x => x.Sum(v => (v - 0.5) * (v - 0.5)), 4);
            var data = AlgTestData<NumOptProblem<NumSol>, NumSol, Vector, double>.Get(new Num_DEAlg<NumSol>(), problem,
                new VectorSolutionFactory<NumOptProblem<NumSol>, NumSol>(problem), 2, 600, 50, true);
            Assert.Equal(Enumerable.Range(0, 13).Select(c => (object)(c * 50)).Append(null), Enumerable.Range(0, 14).Select(c => data.Data[0, c]));
            for (int run = 1; run <= 2; run++)
            {
                Assert.All(Enumerable.Range(0, 13), c => Assert.IsType<double>(data.Data[run, c]));
                Assert.InRange((long)data.Data[run, 13], 1, 600);
            }
        }
    }
}
